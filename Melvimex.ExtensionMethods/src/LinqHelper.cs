using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Reflection;

namespace Melvimex.ExtensionMethods
{
    /// <summary>
    /// Method class to use strongly typed acess to the LINQ To Sql entities 
    /// </summary>
    /// <typeparam name="TDataContext">This is the LINQ to DataContext object for the project</typeparam>
    public class LinqHelper<TDataContext> where TDataContext : DataContext
    {
        /// <summary>
        /// When it is not set, the data context's parameterless constructor gives the connection;
        /// it is read only when a new context is built, so a change affects later calls only.
        /// </summary>
        private string connectionString;
        public string ConnectionString { set { connectionString = value; } }

        /// <summary>
        /// Gets a new DataContext for you. You can pass in a connection string if you like or let it use the default
        /// </summary>
        /// <returns>DataContext instance</returns>
        internal TDataContext GetDbContext()
        {
            // create a data context for the connection string passed in
            if (!string.IsNullOrEmpty(this.connectionString))
            {
                // Get the appropriate connection string
                var cs = typeof(TDataContext).GetConstructor(new Type[] { typeof(string) });
                return (TDataContext)cs.Invoke(new object[] { this.connectionString });
            }
            else
            {
                // the data context's own default connection
                return (TDataContext)Activator.CreateInstance(typeof(TDataContext));
            }            
        }
        #region Select Methods

        /// <summary>
        /// Selects a single DataContext object based on the primary key passed in
        /// </summary>
        /// <typeparam name="TTable">DataContext Object</typeparam>
        /// <param name="id">Primary Key (int as string eg: "1")</param>
        /// <returns>Entity DataContext Object for the TTable passed in</returns>
        public TTable Select<TTable>(string id) where TTable : class
        {
            using (var context = GetDbContext())
            {
                var table = context.GetTable<TTable>();
                var mapping = table.Context.Mapping;
                var dataMembers = mapping.GetMetaType(typeof(TTable)).DataMembers;
                // Single throws InvalidOperationException when the entity maps no primary key or more
                // than one key member.
                string pk = dataMembers.Single(m => m.IsPrimaryKey).Name;

                // The filter runs in memory after AsEnumerable, over every row of the table. Keys are
                // compared as text: an int key 1 matches id "1". SingleOrDefault returns null when
                // nothing matches.
                return (from t in table.AsEnumerable()
                        where t.GetType().GetProperty(pk).GetValue(t, null).ToString() == id.ToString()
                        select t).SingleOrDefault();
            }
        }

        /// <summary>
        /// Gets the full Table of items in this entity
        /// </summary>
        /// <typeparam name="TTable">The entity to get items from</typeparam>
        /// <returns>Returns a List of entities of all items from the table requested</returns>
        public IList<TTable> Select<TTable>() where TTable : class
        {
            var context = GetDbContext();
            return context.GetTable<TTable>().ToList();
        }
         
        
        /// <summary>
        /// gets table list with paging support
        /// </summary>
        /// <typeparam name="TTable">The type of entitiy to get</typeparam>
        /// <param name="pageNumber">Page number to return</param>
        /// <param name="pageSize">Number of items to return per page</param>
        /// <returns>List of items stored in a PagedList object for extended paging support</returns>
        public PagedList<TTable> Select<TTable>(int pageNumber, int pageSize) where TTable : class
        {
            // since this is paged we'll close the connecttion
            using (var context = GetDbContext())
            {
                var table = context.GetTable<TTable>();

                // Count runs as its own query, so TotalRecords covers the whole table, not just
                // the page returned.
                int totalRecords = table.Count();
                // pageNumber is zero based. For example, pageNumber 2 and pageSize 10 skip 20 rows
                // and take rows 21 to 30. All rows are loaded by ToList before Skip and Take run.
                IEnumerable<TTable> results = table.Select(r => r).ToList().Skip(pageNumber * pageSize).Take(pageSize);
                PagedList<TTable> pagedList = new PagedList<TTable>()
                {
                    TotalRecords = totalRecords,
                    Results = results.ToList(),
                    PageNumber = pageNumber,
                    PageSize = pageSize
                };

                return pagedList; 
            }
        }

        #endregion
        #region Misc Methods

        /// <summary>
        /// get primray key type for a DataContext entity
        /// </summary>
        /// <typeparam name="TTable">DataContext Entity</typeparam>
        /// <returns>The type of the primary key</returns>
        public Type GetPrimaryKeyType<TTable>() where TTable : class
        {
            var context = GetDbContext();
            Table<TTable> table = context.GetTable<TTable>();
            var mapping = table.Context.Mapping;
            var dataMembers = mapping.GetMetaType(typeof(TTable)).DataMembers;
            // Same single-key rule as Select. For an int key this returns typeof(int).
            return dataMembers.Single(m => m.IsPrimaryKey).Type;
        }

        /// <summary>
        /// Get the name if the primary key
        /// </summary>
        /// <typeparam name="TTable">DataContect Entity</typeparam>
        /// <returns>Name of the primary key</returns>
        public string GetPrimaryKeyName<TTable>() where TTable : class
        {
            var context = GetDbContext();
            Table<TTable> table = context.GetTable<TTable>();
            var mapping = table.Context.Mapping;
            var dataMembers = mapping.GetMetaType(typeof(TTable)).DataMembers;
            // This is the mapped member name, which can differ from the database column name.
            return dataMembers.Single(m => m.IsPrimaryKey).Name;
        }

        #endregion

        #region CRUD Methods
        
        /// <summary>
        /// Inserts an item into the database
        /// </summary>
        /// <typeparam name="TTable">Entity that is</typeparam>
        /// <param name="item">item to insert</param>
        /// <returns>The inserted item returned for any recently updated records (like primary keys or for returning by ref)</returns>
        public TTable Insert<TTable>(TTable item) where TTable : class
        {
            using (var context = GetDbContext())
            {
                Table<TTable> table = context.GetTable<TTable>();

                table.InsertOnSubmit(item);
                context.SubmitChanges();
            }

            // The same instance is returned so that values written back to it on submit, such as
            // generated keys, reach the caller.
            return item;
        }

        /// <summary>
        /// Updates the DataContext object that is created
        /// </summary>
        /// <typeparam name="TTable">DataContext Object</typeparam>
        /// <param name="item">Entity to Update</param>
        /// <returns>The modified object</returns>
        public TTable Update<TTable>(TTable item) where TTable : class
        {
            // TTable needs a public parameterless constructor. Only column values are copied to
            // this new object, so it carries no state from the context that loaded the item.
            object updatedItem = Activator.CreateInstance(typeof(TTable), null);

            // using reflection copy the new object's properties to the existing object
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);

            // Check for any properties that should be ignored
            LinqUpdateIgnoreAttribute attr = item.GetType().GetCustomAttributes(true).Where(o => o is LinqUpdateIgnoreAttribute).FirstOrDefault() as LinqUpdateIgnoreAttribute;
            // Names are matched against property names with case-sensitive string equality.
            // Ignored properties take their stored values, so the update leaves them as they are.
            string[] propertiesToIgnore = attr == null ? null : attr.IgnoreProperties;
            TTable stored = propertiesToIgnore == null ? null : Select<TTable>(properties[GetPrimaryKeyName<TTable>()].GetValue(item).ToString());

            foreach (PropertyDescriptor property in properties)
            {
                // Only properties marked ColumnAttribute are copied, so association and unmapped
                // properties are left out.
                if (property.Attributes[typeof(ColumnAttribute)] != null)
                {
                    if (propertiesToIgnore == null || !propertiesToIgnore.Contains(property.Name))
                    {
                        var itemValue = property.GetValue(item);
                        property.SetValue(updatedItem, itemValue);
                    }
                    else
                    {
                        property.SetValue(updatedItem, property.GetValue(stored));
                    }
                }
            }

            // update the item with the new values
            using (var context = GetDbContext())
            {
                Table<TTable> table = context.GetTable<TTable>();
                // Attaching as modified without original values requires the entity to declare a
                // version member, or to have no update check on its members. Otherwise Attach throws.
                table.Attach((TTable)updatedItem, true);

                context.SubmitChanges();
            }

            return (TTable)updatedItem;
        }

        /// <summary>
        /// Deletes a specific item from the table
        /// </summary>
        /// <typeparam name="TTable">The type of the DataEntity</typeparam>
        /// <param name="item">Item to delete</param>
        public void Delete<TTable>(TTable item) where TTable : class
        {
            Type type = item.GetType();
            // The copy is built the same way as in Update, but ignore attributes are not applied
            // here.
            object deleteObj = Activator.CreateInstance(type, null);

            // Add the Column properties ot the newly created object
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
            foreach (PropertyDescriptor property in properties)
            {
                if (property.Attributes[typeof(ColumnAttribute)] != null)
                {
                    var itemValue = property.GetValue(item);
                    property.SetValue(deleteObj, itemValue);
                }
            }

            var context = GetDbContext();
            var table = context.GetTable<TTable>();
            // DeleteOnSubmit needs the entity tracked by this context, so it is attached first.
            // The same version or update-check rule as in Update applies.
            table.Attach((TTable)deleteObj, true);
            table.DeleteOnSubmit((TTable)deleteObj);
            context.SubmitChanges();
        }

        #endregion
    }

    /// <summary>
    /// For storing paging information along with list results
    /// </summary>
    public class PagedList<T> where T : class
    {
        private List<T> _results;

        public List<T> Results { get { return _results; } set { _results = value; } }

        /// <summary>
        /// Total Records in data store
        /// </summary>
        private int _totalRecords;
        public int TotalRecords { get { return _totalRecords; } set { _totalRecords = value; } }

        /// <summary>
        /// Size of each page
        /// </summary>
        private int _pageSize;
        public int PageSize { get { return _pageSize; } set { _pageSize = value; } }

        /// <summary>
        /// Page number to retrieve
        /// </summary>
        private int _pageNumber;
        public int PageNumber { get { return _pageNumber; } set { _pageNumber = value; } }

        /// <summary>
        /// Returns number of total pages from the total results and the size of each page
        /// </summary>
        public int TotalPages
        {
            get
            {
                // This rounds up to whole pages. For example, 25 records at size 10: 25/10 = 2,
                // rem = 2.5, so the result is 3. For 20 records, 2 equals 2.0, so the result stays
                // 2. A PageSize of 0 throws DivideByZeroException.
                var  totalPages = TotalRecords / PageSize;
                var rem = (float)TotalRecords / (float)PageSize;
                return totalPages >= rem ? totalPages : totalPages + 1;
            }
        }
    }


    /// <summary>
    /// Attribute used to ignore properties in the object when passed into the <see cref="LinqHelper{TDataContext}.Update{TTable}(TTable)"/> method
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LinqUpdateIgnoreAttribute : Attribute
    {
        private string[] _ignoreProperties;
        public string[] IgnoreProperties { get { return _ignoreProperties; } set { _ignoreProperties = value; } }

        /// <summary>
        /// Names given here are compared with PropertyDescriptor names in Update. The attribute is
        /// read only from the entity class itself.
        /// </summary>
        public LinqUpdateIgnoreAttribute(params string[] ignoreProperties)
        {
            this.IgnoreProperties = ignoreProperties;
        }
    }
}
