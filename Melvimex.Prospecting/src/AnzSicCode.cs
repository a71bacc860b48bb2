/*
 * Maps one row of the AnzSicCodes table for LINQ to SQL. Each column property stores into its
 * private field. Only when the value really changes does it raise PropertyChanging before the
 * write and PropertyChanged after it, which is how a DataContext tracking the object learns that
 * it is about to be modified and what changed.
 */
namespace Melvimex.Prospecting
{
    using System;
    using System.ComponentModel;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
	#pragma warning disable 1591
    /// <summary>
    /// LINQ to SQL entity for one ANZSIC industry code in the AnzSicCodes table; a code with a
    /// Category is a top-level one.
    /// </summary>
    [Serializable]
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.AnzSicCodes")]
    public class AnzSicCode : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private int _ID;
        private string _Code;
        private string _Category;
        private bool _IsBottomLevel;
        private string _Description;
    
        /// <summary>
        /// The database assigns this identity on insert, and AutoSync.OnInsert copies it back into
        /// the object after SubmitChanges, so a new object holds 0 until then.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public int ID
        {
            get
            {
                return this._ID;
            }
            set
            {
                if ((this._ID != value))
                {
                    // PropertyChanging is raised before the field is written so that a tracking
                    // DataContext can still read the old value. Assigning an equal value raises
                    // neither event.
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Code", DbType="NVarChar(10) NOT NULL", CanBeNull=false)]
        public string Code
        {
            get
            {
                return this._Code;
            }
            set
            {
                if ((this._Code != value))
                {
                    this.SendPropertyChanging();
                    this._Code = value;
                    this.SendPropertyChanged("Code");
                }
            }
        }
        
        /// <summary>
        /// This is the only string column here without CanBeNull=false, so a null value is stored
        /// as NULL.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Category", DbType="NVarChar(250)")]
        public string Category
        {
            get
            {
                return this._Category;
            }
            set
            {
                if ((this._Category != value))
                {
                    this.SendPropertyChanging();
                    this._Category = value;
                    this.SendPropertyChanged("Category");
                }
            }
        }
        
        /// <summary>
        /// Bit NOT NULL maps onto a plain bool, so unlike Category this column has no null state.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsBottomLevel", DbType="Bit NOT NULL")]
        public bool IsBottomLevel
        {
            get
            {
                return this._IsBottomLevel;
            }
            set
            {
                if ((this._IsBottomLevel != value))
                {
                    this.SendPropertyChanging();
                    this._IsBottomLevel = value;
                    this.SendPropertyChanged("IsBottomLevel");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if ((this._Description != value))
                {
                    this.SendPropertyChanging();
                    this._Description = value;
                    this.SendPropertyChanged("Description");
                }
            }
        }
        
        public event PropertyChangingEventHandler PropertyChanging;
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                // A fresh argument object is built on every call. It names no property, so a
                // handler cannot tell from it which column is about to change.
                this.PropertyChanging(this, new PropertyChangingEventArgs(String.Empty));
            }
        }
        
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                // Carries the name of the property just written, for example "Code" after Code
                // changes.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
	#pragma warning restore 1591
}
