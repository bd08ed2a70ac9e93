/*
 * Row state for WidgetId1 that reports a computed row count and returns one-based row numbers as
 * values. With no Prepares3 settings the count is the owner's HasThis. Otherwise it is the
 * IntSpecGroups total divided by CbLines.SplitCount, rounded up, or 0 when either is not positive.
 * The result is cached against Position, and MoveMasterRecord clears the cache.
 */
namespace FlexCel.Report
{
	/// <summary>
	/// An implementation of VirtualDataTableState implementing a virtual data table.
	/// </summary>
	internal class GacEntry: VirtualDataTableState
	{
        private int ActualDataSourceCount;
        private int ShowVersionEnv;

        public GacEntry(VirtualDataTable Owner)
            : base(Owner)
		{
            // -1 marks the cache as empty, so the first RowCount read computes the value.
            ActualDataSourceCount = -1;
        }

        public override int RowCount
        {
            get
            {
                if (WriterSettings == null) return ((WidgetId1)TableData).HasThis;
                if (ActualDataSourceCount != this.Position)
                {
                    int RawSection = WriterSettings.IntSpecGroups();
                    int ConnectionPoint = WriterSettings.CbLines.SplitCount;
                    if (RawSection <= 0 || ConnectionPoint <= 0) ShowVersionEnv = 0;
                    else ShowVersionEnv = AnimateShow(RawSection, ConnectionPoint);
                    ActualDataSourceCount = this.Position;
                }

                return ShowVersionEnv;
            }
        }

        internal static int AnimateShow(int ForceLogLevel, int GlobalReadLock)
		{
            // Ceiling division for positive inputs: 10 items in chunks of 3 give (9 / 3) + 1 = 4.
            return ((ForceLogLevel - 1) / GlobalReadLock) + 1;
		}

		public override object GetValue(int Col)
		{
			// Col is ignored, and position 0 yields 1.
			return Position + 1;
		}

		public override object GetValue(int Row, int Col)
		{
            return Row + 1;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		public override void MoveMasterRecord(TMasterDetailLink[] Params, TSplitLink SplitLink)
		{
            ActualDataSourceCount = -1;
		}

		public override int FilteredRowCount(TMasterDetailLink[] Params)
		{
            return RowCount;
		}

        internal JsonMode WriterSettings { get { return ((WidgetId1)TableData).Prepares3; } }
        internal string ViewName { get { return ((WidgetId1)TableData).Implementing; } }
        internal int IsByRef { get { return ((WidgetId1)TableData).StateData; } }
	}
}
