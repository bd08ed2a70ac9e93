namespace FlexCel.Report
{
	/// <summary>
	/// Relates a detail table to one of its masters: the detail shows only the records whose
	/// <see cref="ChildFieldName"/> holds the value that the current record of the master holds
	/// in <see cref="ParentField"/>.
	/// </summary>
	public class TMasterDetailLink
	{
		private readonly VirtualDataTableState FParentDataSource;
		private readonly int FParentField;
		private readonly string FChildFieldName;

		/// <summary>
		/// Creates a new link.
		/// </summary>
		/// <param name="aParentDataSource">State of the master table, on its current record.</param>
		/// <param name="aParentField">Column of the master.</param>
		/// <param name="aChildFieldName">Name of the column of the detail, or null when the
		/// relation has no columns.</param>
		public TMasterDetailLink(VirtualDataTableState aParentDataSource, int aParentField, string aChildFieldName)
		{
			FParentDataSource = aParentDataSource;
			FParentField = aParentField;
			FChildFieldName = aChildFieldName;
		}

		/// <summary>
		/// State of the master table, on its current record.
		/// </summary>
		public VirtualDataTableState ParentDataSource
		{
			get { return FParentDataSource; }
		}

		/// <summary>
		/// Column of the master whose value the detail records must hold.
		/// </summary>
		public int ParentField
		{
			get { return FParentField; }
		}

		/// <summary>
		/// Name of the column of the detail that must hold the value of the master.
		/// </summary>
		public string ChildFieldName
		{
			get { return FChildFieldName; }
		}
	}
}
