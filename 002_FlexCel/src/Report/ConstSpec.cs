/*
 * Row state for a one-column table whose values are 1-based row numbers. The row count is either a
 * fixed number stored on the table, or the number of groups needed to split a source's records
 * into blocks of a set size. That count is cached against Position, and the cache is cleared
 * whenever the master record moves.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ConstSpec: VirtualDataTableState
	{
		private int UsrQuoveng;
		private int DecodeReplaceData;
		
		public ConstSpec(VirtualDataTable CanICreate):
			base(CanICreate)
		{
			// -1 forces the first RowCount read to compute the count.
			UsrQuoveng = -1;
		}

        public override int RowCount
        {
            get
            {
                // Without a source, the table's fixed row count is used as is.
                if (IsStartTag == null) return ((OAuthToken)TableData).StatePressed;

                if (UsrQuoveng != Position)
                {
                    int Count = IsStartTag.SeqCountWorks();
                    int Size = IsStartTag.FubuRequest.SplitCount;

                    // Zero records or a non-positive group size gives zero rows, which also keeps
                    // EnsureIndexes from dividing by zero.
                    if (Count <= 0 || Size <= 0) DecodeReplaceData = 0;
                    else DecodeReplaceData = EnsureIndexes(Count, Size);

                    UsrQuoveng = Position;
                }
                return DecodeReplaceData;
            }
        }

        /// <summary>
        /// Ceiling division for count and size of at least 1: count 10 and size 3 give (9 / 3) + 1
        /// = 4, and count 9 gives (8 / 3) + 1 = 3.
        /// </summary>
        internal static int EnsureIndexes(int count, int size)
		{
			return ((count - 1) / size) + 1;
		}

		/// <summary>
		/// Returns the current row's 1-based number, whatever column is asked for.
		/// </summary>
		public override object GetValue(int index)
		{
			return Position + 1;
		}

        public override object GetValue(int index, int LogFile)
        {
            // Here the row is given directly, so row index 0 reads as 1.
            return index + 1;
        }

        public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		public override void MoveMasterRecord(TMasterDetailLink[] MasterLink, TSplitLink Group)
		{
			// Clears the cached count so the next RowCount read recomputes it for the new master
			// record.
			UsrQuoveng = -1;
		}

		public override int FilteredRowCount(TMasterDetailLink[] Link)
		{
			return RowCount;
		}

        internal MvxBinding IsStartTag
        {
            get
            {
                return ((OAuthToken)TableData).StateValid;
            }
        }

        internal string ResultUrl
        {
            get
            {
                return ((OAuthToken)TableData).NewPosition;
            }
        }

        internal int ColumnName
        {
            get
            {
                return ((OAuthToken)TableData).TheHttpRequest;
            }
        }
	}
}
