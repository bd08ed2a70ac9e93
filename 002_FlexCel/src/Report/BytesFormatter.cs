/*
 * A data-table state that only reports a row count fixed at construction; it holds no data, so
 * every cell read yields null and moving between rows does nothing.
 */
namespace FlexCel.Report
{
	#region VirtualDataTableEnumerator
	internal class BytesFormatter: VirtualDataTableState
	{
		private int Ensures;

		public BytesFormatter(VirtualDataTable SendCallbacks, int DummyDataTable) : base(SendCallbacks)
		{
			Ensures = DummyDataTable;
		}

		#region Abstract Members
		public override int RowCount
		{
			get { return Ensures; }
		}

		public override object GetValue(int InlineResults)
		{
			return null;
		}

		public override object GetValue(int EscapeChar, int Address)
		{
			return null;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
		#endregion
	}
	#endregion //VirtualDataTableEnumerator
}
