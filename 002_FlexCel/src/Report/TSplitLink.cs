namespace FlexCel.Report
{
	/// <summary>
	/// Links the detail of a SPLIT table to it: the detail shows only the block of
	/// <see cref="SplitCount"/> records that the current record of <see cref="ParentDataSource"/>
	/// stands for. Record n of the split table is the block that starts at record n * SplitCount.
	/// </summary>
	public class TSplitLink
	{
		private readonly VirtualDataTableState FParentDataSource;
		private readonly int FSplitCount;

		/// <summary>
		/// Creates a new link.
		/// </summary>
		/// <param name="aParentDataSource">State of the split table.</param>
		/// <param name="aSplitCount">Number of records in each block.</param>
		public TSplitLink(VirtualDataTableState aParentDataSource, int aSplitCount)
		{
			FParentDataSource = aParentDataSource;
			FSplitCount = aSplitCount;
		}

		/// <summary>
		/// State of the split table.
		/// </summary>
		public VirtualDataTableState ParentDataSource
		{
			get { return FParentDataSource; }
		}

		/// <summary>
		/// Number of records in each block.
		/// </summary>
		public int SplitCount
		{
			get { return FSplitCount; }
		}
	}
}
