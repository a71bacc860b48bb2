namespace Melvimex.ExtensionMethods
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Holds methods which extends the Enum class for use with enumerators
    /// </summary>
    public static class EnumExtenders
    {
        public static string Description(this Enum value)
        {
            try
            {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                return attributes.Length > 0 ? attributes[0].Description : value.ToString();
            }
            catch
            {
                return value.ToString();
            }
        }
    }

    /// <summary>
    /// Enum list item class.
    /// </summary>
    /// <typeparam name="T">The underlying enum type.</typeparam>
    [Serializable]
    public class EnumListItem<T> where T : struct
    {
        private T value;
        private string text;

        /// <summary>
        /// Gets or sets the value of the enum.
        /// </summary>
        public T Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Gets or sets the text of the enum.
        /// </summary>
        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        /// <summary>
        /// Gets the value as an int.
        /// </summary>
        public int ValueInt
        {
            get { return Convert.ToInt32(this.Value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumListItem&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <param name="text">The text.</param>
        public EnumListItem(T val, string text)
        {
            this.Value = val;
            this.Text = text;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.Text;
        }
    }

    /// <summary>
    /// An enum list class.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class EnumList<T> : List<EnumListItem<T>> where T : struct
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumList&lt;T&gt;"/> class.
        /// </summary>
        public EnumList()
            : this(true)
        {
        }

        /// <summary>
        /// Finds the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public T FindValue(string value)
        {
            return this.Where(v => v.Value.ToString() == value).Select(v => v.Value).FirstOrDefault();
        }

        /// <summary>
        /// Finds a value.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <returns></returns>
        public T FindDescription(string description)
        {
            return this.Where(v => v.Text == description).Select(v => v.Value).FirstOrDefault();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumList&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="sortAlpha">if set to <c>true</c> the list will be sorted alphatetcially.</param>
        public EnumList(bool sortAlpha)
        {
            if (typeof(T).IsEnum)
            {
                bool isFlags = false;
                foreach (Attribute a in Attribute.GetCustomAttributes(typeof(T)))
                {
                    if (a is FlagsAttribute)
                    {
                        isFlags = true;
                        break;
                    }
                }

                foreach (var val in Enum.GetValues(typeof(T)))
                {
                    Enum e = val as Enum;
                    string text = e.Description();
                    EnumListItem<T> item = new EnumListItem<T>((T)val, text);

                    if (!isFlags || (isFlags && item.ValueInt > 0))
                    {
                        this.Add(item);
                    }
                }

                if (sortAlpha)
                {
                    this.Sort((item1, item2) => item1.Text.CompareTo(item2.Text));
                }
            }
        }
    }
}
