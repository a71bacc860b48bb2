/*
 * Extends BindingList<T> with in-place sorting by a property of T, reached either through the
 * binding framework's ApplySortCore or by name through Sort, plus helpers to build, bulk-add and
 * filter. The sort state lives in three fields that the Core overrides report back. Every sort
 * attempt ends with a Reset notification so bound views redraw.
 */
namespace Melvimex.DataBinding
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;

	[Serializable]
	public class SortableBindingList<T> : BindingList<T>
	{
		bool isSorted;
		ListSortDirection sortDirection;
		/// <summary>
		/// The descriptor is excluded from serialization, so a deserialized list reports a null
		/// SortPropertyCore while direction and the sorted flag come back.
		/// </summary>
		[NonSerialized]
		PropertyDescriptor sortProperty;

		public SortableBindingList()
		{
			sortDirection = ListSortDirection.Ascending;
		}
		protected override bool SupportsSortingCore
		{
			get { return true; }
		}
		protected override ListSortDirection SortDirectionCore
		{
			get { return sortDirection; }
		}
		protected override PropertyDescriptor SortPropertyCore
		{
			get { return sortProperty; }
		}
		protected override bool IsSortedCore
		{
			get { return isSorted; }
		}
		protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
		{
			// Sorting reorders the backing list directly; if it is not a List<T>, or no property
			// was given, nothing moves and the list is marked unsorted.
			List<T> items = this.Items as List<T>;
			if (items != null && property != null)
			{
				sortDirection = direction;
				sortProperty = property;
				PropertyComparer<T> pc = new PropertyComparer<T>(property, direction);
				items.Sort(pc as IComparer<T>);
				isSorted = true;
			}
			else
			{
				isSorted = false;
			}
			// Raised on both branches, so even a failed sort tells bound controls to reload every
			// row.
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}
		/// <summary>
		/// Only the flag is cleared; items keep their current order.
		/// </summary>
		protected override void RemoveSortCore()
		{
			isSorted = false;
		}

		public void Sort(string property, ListSortDirection direction)
		{
			var prop = FindPropertyDescriptor(property);
			ApplySortCore(prop, direction);
		}

		private PropertyDescriptor FindPropertyDescriptor(string property)
		{
			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(T));
			PropertyDescriptor pd = null;
			if (pdc != null)
			{
				// Matching ignores case, so "price" finds Price; an unknown name yields null,
				// which ApplySortCore treats as unsorted.
				pd = pdc.Find(property, true);
			}
			return pd;
		}

		public static SortableBindingList<T> FromList(List<T> value)
		{
			SortableBindingList<T> retVal = new SortableBindingList<T>();
			if (value != null)
			{
				foreach (var t in value)
				{
					retVal.Add(t);
				}
			}
			return retVal;
		}
		public static SortableBindingList<T> FromArray(T[] objects)
		{
			SortableBindingList<T> retVal = new SortableBindingList<T>();
			if (objects != null)
			{
				foreach (var t in objects)
				{
					retVal.Add(t);
				}
			}
			return retVal;
		}

		public void Add(List<T> items)
		{
			foreach (var t in items)
				base.Add(t);
		}

		public void Add(T[] items)
		{
			foreach (var t in items)
				base.Add(t);
		}

		/// <summary>
		/// Items are tested lazily, as the result is enumerated.
		/// </summary>
		public IEnumerable<T> Filter(Func<T, bool> predicate)
		{
			foreach (T obj in this.Items)
			{
				if (predicate(obj))
				{
					yield return obj;
				}
			}
			yield break;
		}
	}
}
