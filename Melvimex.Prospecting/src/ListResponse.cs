namespace Melvimex.Prospecting
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// List Response Object
	/// </summary>
	[Serializable]
	public class ListResponse<T>
	{
		/// <summary>
		/// Total records.
		/// </summary>
		private int totalRecords;

		/// <summary>
		/// The items in this response.
		/// </summary>
		private List<T> items;

		/// <summary>
		/// Gets or sets the total records.
		/// </summary>
		/// <value>
		/// The total records.
		/// </value>
		public int TotalRecords
		{
			// TotalRecords is the full count across all pages and is set on its own, so it can
			// differ from Items.Count when Items holds a single page.
			get { return totalRecords; }
			set { totalRecords = value; }
		}

		/// <summary>
		/// Gets or sets the items.
		/// </summary>
		/// <value>
		/// The items.
		/// </value>
		public List<T> Items
		{
			// Items is never initialised here, so it stays null until a caller assigns a list.
			get { return items; }
			set { items = value; }
		}
	}
}
