using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Melvimex.ExtensionMethods
{
    /// <summary>
    /// this class contain the cool trick. We use Extension Method (new in .NET 3)
    /// </summary>
    public static class IEnumerableExtenders
    {
        /// <summary>
        /// Sorts object that the IEnumerable type contains
        /// </summary>
        /// <typeparam name="T">Object type in the IEnumerable list</typeparam>
        /// <param name="list">Passed in IEnumerable list</param>
        /// <param name="sortExpression">Property name optionally followed by the sort order, for example "id desc"</param>
        /// <returns>Returns the sorted IEnumerable list</returns>
        public static IEnumerable<T> Sort<T>(this IEnumerable<T> list, string sortExpression)
        {
            // A null or empty expression returns the list unsorted. So does a leading space,
            // because parts[0] is then empty.
            sortExpression = sortExpression ?? "";
            string[] parts = sortExpression.Split(' ');
            SortOrderType sortOrder = SortOrderType.Ascending;
            string propertyName = "";

            // reading sorting order, for example "id asc" here 
            // part0 = name of property, part1 = order 

            if (parts.Length > 0 && parts[0] != "")
            {
                // try to find  property name and order 
                propertyName = parts[0];
                if (parts.Length > 1)
                {
                    // Any second word containing "esc" in any case, such as "desc" or
                    // "DESCENDING", sorts descending. Anything else sorts ascending, and words
                    // after the second are ignored.
                    if (parts[1].ToLower().Contains("esc"))
                    {
                        sortOrder = SortOrderType.Descending;
                    }
                }

                return list.Sort(propertyName, sortOrder);
            }
            else
            {
                return list;
            }
        }

        /// <summary>
        /// Sorts an item based on the is list items and the sort order and sort order type
        /// </summary>
        /// <typeparam name="T">Object type in the IEnumerable list</typeparam>
        /// <param name="list">passed in IEnumerable list to sort</param>
        /// <param name="property"> property in the collection to be sorted upon</param>
        /// <param name="order">The sort Order of the sorting performed (ascending|descending)</param>
        /// <returns>Sorted IEnumerable list</returns>
        public static IEnumerable<T> Sort<T>(this IEnumerable<T> list, string property, SortOrderType order)
        {

            // The lookup is case-sensitive and finds public properties only, so "Id" and "id" are
            // different names.
            PropertyInfo prop = typeof(T).GetProperty(property);

            if (prop == null)
            {
                throw new ArgumentException("No property '" + property +
                "' in + " + typeof(T).Name + "'");
            }

            return list.Sort(prop, order);
        }

        /// <summary>
        /// Sorts the list by the value of the given property
        /// </summary>
        /// <typeparam name="T">Object type in the IEnumerable list</typeparam>
        /// <param name="list">passed in IEnumerable list to sort</param>
        /// <param name="prop">The property info object used to sort based upon</param>
        /// <param name="order">The sort Order of the sorting performed (ascending|descending)</param>
        /// <returns>Sorted IEnumerable list</returns>
        public static IEnumerable<T> Sort<T>(this IEnumerable<T> list, PropertyInfo prop, SortOrderType order)
        {
            // Sorting is deferred until enumeration, and it is stable for equal keys. Values are
            // compared with the default object comparer, so they must implement IComparable or
            // enumeration throws. Nulls sort first when ascending.
            if (order == SortOrderType.Descending)
                return list.OrderByDescending(x => prop.GetValue(x, null));
            else
                return list.OrderBy(x => prop.GetValue(x, null));
        }
    }
}
