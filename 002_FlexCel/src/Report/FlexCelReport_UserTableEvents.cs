namespace FlexCel.Report
{
	#region External Tables
	/// <summary>
	/// Contains information needed to process a user defined external table.
	/// </summary>
	public class UserTableEventArgs : System.EventArgs
	{
		/// <summary>
		/// Both values are fixed at construction, and a handler can read but not change them.
		/// </summary>
		private readonly string aTableName;
		private readonly string aParameters;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="aTableName"></param>
		/// <param name="aParameters"></param>
		///<exclude/>
		public UserTableEventArgs(string aTableName, string aParameters)
		{
			this.aTableName = aTableName;
			this.aParameters = aParameters;
		}

		/// <summary>
		/// Name of the table to bind the file to.
		/// </summary>
		public string TableName
		{
			get { return aTableName; }
		}

		/// <summary>
		/// A comma separated list of parameters to included in the external table definition.
		/// </summary>
		public string Parameters
		{
			// Returned as one string; splitting on commas is left to the handler, and null passes
			// through unchanged.
			get { return aParameters; }
		}
	}

	/// <summary>
	/// Contains information needed to load a user defined external table when rendering the file.
	/// </summary>
	public class LoadTableEventArgs : System.EventArgs
	{
		/// <summary>
		/// Fixed at construction like in UserTableEventArgs; only the table name is carried.
		/// </summary>
		private readonly string aTableName;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="aTableName"></param>
		///<exclude/>
		public LoadTableEventArgs(string aTableName)
		{
			this.aTableName = aTableName;
		}

		/// <summary>
		/// Name of the table being processed.
		/// </summary>
		public string TableName
		{
			get { return aTableName; }
		}
	}
	#endregion //External Tables
}
