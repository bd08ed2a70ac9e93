namespace FlexCel.Report
{
	/// <summary>
	/// An implementation of a VirtualDataTableState with no data. Can act as a fancy RowCount command.
	/// </summary>
	internal class ScenarioBase: VirtualDataTableState
	{
		/// <summary>
		/// Reports a row count without any data; every value read returns null.
		/// </summary>
		private int RowCountValue;

		public ScenarioBase(VirtualDataTable Owner, int RowCount)
			: base(Owner)
		{
			RowCountValue = RowCount;
		}

		public override int RowCount
		{
            get { return RowCountValue; }
		}
		
		public override object GetValue(int Col)
		{
			return null;
		}

		public override object GetValue(int Row, int Col)
		{
			return null;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
}
