/*
 * Table state that reports a row count fixed at construction but holds no data. Every value read
 * returns null and moving does nothing, so only the number of rows matters.
 */
using System.Diagnostics.CodeAnalysis;


namespace FlexCel.Report
{
	internal class MvxTrace: VirtualDataTableState
	{
		private readonly int myRowCount;

		public MvxTrace(VirtualDataTable confirmed, int rowCount):
			base(confirmed)
		{
			myRowCount = rowCount;
		}

		#region Abstract Methods
		public override int RowCount { get {return myRowCount;} }
	
		public override object GetValue(int colIndex)
		{
			return null;
		}


		public override object GetValue(int rowIndex, int colIndex)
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
}
