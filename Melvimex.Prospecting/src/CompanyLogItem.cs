namespace Melvimex.Prospecting
{
	using System;

	/// <summary>
	/// Company's hiring log entry
	/// </summary>
	[Serializable]
	public class CompanyLogItem
	{
		/// <summary>
		/// The log timestamp
		/// </summary>
		private DateTime timestamp;
		/// <summary>
		/// The username of whom the action was performed
		/// </summary>
		private string userName;
		/// <summary>
		/// The action taken
		/// </summary>
		private string action;

		/// <summary>
		/// Creates a new instance of the <see cref="CompanyLogItem"/> class.
		/// </summary>
		public CompanyLogItem()
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="CompanyLogItem"/> class.
		/// </summary>
		/// <param name="userName">The username of whom the action was performed.</param>
		/// <param name="action">The action taken.</param>
		public CompanyLogItem(string userName, string action)
		{
			// The timestamp is local server time from DateTime.Now, not UTC, so entries written on
			// servers in different time zones don't compare directly.
			this.timestamp = DateTime.Now;
			this.userName = userName;
			this.action = action;
		}

		/// <summary>
		/// Gets or sets the log item timestamp.
		/// </summary>
		/// <value>
		/// The log item timestamp.
		/// </value>
		public DateTime Timestamp
		{
			// The parameterless constructor leaves this at DateTime.MinValue; only the
			// two-argument constructor stamps the current time.
			get { return timestamp; }
			set { timestamp = value; }
		}

		/// <summary>
		/// The username of whom the action was performed.
		/// </summary>
		/// <value>
		/// The username of whom the action was performed.
		/// </value>
		public string UserName
		{
			get { return userName; }
			set { userName = value; }
		}

		/// <summary>
		/// The action taken.
		/// </summary>
		/// <value>
		/// The action taken.
		/// </value>
		public string Action
		{
			get { return action; }
			set { action = value; }
		}
	}
}
