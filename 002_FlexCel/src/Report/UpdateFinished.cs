using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// State for the row-position table. The value of a row is its 1-based index.
    /// </summary>
    internal class UpdateFinished: VirtualDataTableState
    {
        #region Variables
        private int VbDemo1;
        private int Bundles;
        #endregion

        public UpdateFinished(VirtualDataTable SecondRow) : base(SecondRow)
        {
			VbDemo1 = -1;
	    }
		
		
		/// <summary>
		/// Number of rows for this table.
		/// </summary>
		public override int RowCount
		{
			get
			{
				// Without a linked object, the fixed count stored on the table is used.
				if (TypeMaps == null) return ((NameVariables)TableData).BodyBlock;

				// The count is cached per position and recomputed only when the position changes
				// or a master record moves.
				if (VbDemo1 != Position)
				{
					int addcount = TypeMaps.AddToLog();
					int splitcount = TypeMaps.NLength.SplitCount;
					if (addcount <= 0 || splitcount <= 0)
					{
						Bundles = 0;
					}
					else
					{
						Bundles = MDCTest1(addcount, splitcount);
					}
					VbDemo1 = Position;
				}
				return Bundles;
			}
		}
		#region Utils

        /// <summary>
        /// Ceiling division, valid for positive values. For example, 10 items split by 3 give
        /// (9/3)+1 = 4.
        /// </summary>
        internal static int MDCTest1(int CreatedProject, int DevAddr)
		{
			return (CreatedProject - 1)/DevAddr + 1;
		}
		#endregion Utils

        /// <summary>
        /// Gets the value of a column in the current row.
        /// </summary>
        /// <param name="I">Column Index to retrieve.</param>
        /// <returns>Value of the column.</returns>
        public override object GetValue(int I)
        {
            return Position + 1;
        }

        /// <summary>
        /// Gets the value of a column in the specified row.
        /// </summary>
        /// <param name="RecNo">Row to retrieve the value, 0 based.</param>
        /// <param name="C">Column Index to retrieve.</param>
        /// <returns>Value of the column.</returns>
        public override object GetValue(int RecNo, int C)
        {
            return RecNo + 1;
        }

        public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		public override void MoveMasterRecord(TMasterDetailLink[] MasterIndexLinks, TSplitLink Split)
		{
			// Resetting the cached position forces the row count to be recomputed.
			VbDemo1 = -1;
		}

		public override int FilteredRowCount(TMasterDetailLink[] TimeStamp)
		{
			return RowCount;
		}
		
		internal BuiltinTypes TypeMaps
		{
			get
			{
				return ((NameVariables)TableData).NextPosition;
			}
		}

        internal string SelectedThread
        {
            get
            {
                return ((NameVariables)TableData).PublicLink;
            }
        }

        internal int OpenFailed
        {
            get
            {
                return ((NameVariables)TableData).ChunkLower;
            }
        }

    }
}
