/*
 * Captures, at construction time, the current values of an object's public properties, keyed by
 * PropertyInfo, so they can be read back later through PropertyBag.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Melvimex.DataBinding
{
    internal class EditableObjectHistoryItem
    {
        Dictionary<PropertyInfo, object> propertyBag;

        public EditableObjectHistoryItem(object source)
        {
            InitPropertyBag(source);
        }

        private void InitPropertyBag(object source)
        {
            // user properties params
            propertyBag = new Dictionary<PropertyInfo, object>();

            Type type = source.GetType();
            foreach (PropertyInfo propertyInfo in type.GetProperties())
            {
                // Only properties that are both readable and writable are recorded, so each stored
                // value could be written back with SetValue.
                if (propertyInfo.CanWrite && propertyInfo.CanRead)
                {
                    propertyBag.Add(propertyInfo, propertyInfo.GetValue(source, null));
                }
             }

        }

        public Dictionary<PropertyInfo, object> PropertyBag
        {
            get { return propertyBag; }
        }
    }

}
