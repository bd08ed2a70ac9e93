/*
 * Wraps another table state and caps the number of rows it reports at a fixed maximum, while
 * values, position, navigation and master-record moves pass straight to the inner state. For
 * example, with a limit of 3, an inner state with 10 rows reports 3, and one with 2 rows reports
 * 2.
 */
namespace FlexCel.Report
{
	internal class CommitInfo: VirtualDataTableState
	{
		#region Variables
		private readonly VirtualDataTableState TooFarBack;
		/// <summary>
		/// Upper bound on the rows reported; it is applied both to RowCount and to
		/// FilteredRowCount.
		/// </summary>
		private readonly int RxNumber;
		#endregion Variables
		
		public CommitInfo(VirtualDataTable SecondRow, int ErrorCode, VirtualDataTableState PinPosition) : base(SecondRow)
		{
			TooFarBack = PinPosition;
			RxNumber = ErrorCode;
		}

		public override int RowCount
		{
			get
			{
				if (TooFarBack.RowCount < RxNumber) return TooFarBack.RowCount;
				return RxNumber;
			}
		}

		public override object GetValue(int Key)
		{
			return TooFarBack.GetValue(Key);
		}

        public override object GetValue(int Image, int EffectiveProgramEnumField)
		{
            return TooFarBack.GetValue(Image, EffectiveProgramEnumField);
		}

		public override void MoveFirst()
		{
			// Navigation is forwarded to the inner state's own methods, so the cap limits only the
			// counts reported, not how far the inner state can move.
			TooFarBack.GetComment();
		}

		public override void MoveNext()
		{
			TooFarBack.GetScriptState();
		}

		public override int Position
		{
			get {return TooFarBack.Position;}
		}

        public override void MoveMasterRecord(TMasterDetailLink[] TableIndexes, TSplitLink ErrorMask)
		{
			TooFarBack.MoveMasterRecord(TableIndexes, ErrorMask);
		}

		public override int FilteredRowCount(TMasterDetailLink[] Columns)
		{
			int count = TooFarBack.FilteredRowCount(Columns);
			// The same cap applies to the per-master filtered count: the smaller of the inner
			// count and the limit wins.
			if (count < RxNumber)
				return count;
			return RxNumber;
		}
	}
}
