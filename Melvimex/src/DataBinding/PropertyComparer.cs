namespace Melvimex.DataBinding
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;

	/// <summary>
	/// Compares two items by the value of one property, in the given direction. Nulls sort first
	/// when ascending.
	/// </summary>
	public class PropertyComparer<T> : IComparer<T>
	{
		private readonly PropertyDescriptor property;
		private readonly ListSortDirection direction;

		public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
		{
			this.property = property;
			this.direction = direction;
		}

		public int Compare(T x, T y)
		{
			int result = Comparer.Default.Compare(property.GetValue(x), property.GetValue(y));
			return direction == ListSortDirection.Ascending ? result : -result;
		}
	}
}
