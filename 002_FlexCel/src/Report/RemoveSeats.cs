/*
 * Provides a single virtual column, named by ReportTag.StrRowPosColumn, whose value is a 1-based
 * row position. The table stores a text, an integer and a SparkleFolder, and its MONITORINFO state
 * reads them back by casting TableData. The row count is FloatingWindow when Rotate90CW is null;
 * otherwise it is the number of blocks of SplitCount rows needed to cover InsertItemsAt() rows,
 * cached until Position changes or a new master record arrives.
 */
#pragma warning disable 1591

using System;
using System.Globalization;

namespace FlexCel.Report
{
    /// <summary>
    /// This is a data table proxy that adds a rowpos to a given data table. It is used internally by array tables or maps.
    /// </summary>
    internal class RemoveSeats : VirtualDataTable
    {
        internal string NullHandle;
        internal SparkleFolder Rotate90CW;
        internal int PostLiteral;
        /// <summary>
        /// The row count reported when Rotate90CW is null.
        /// </summary>
        public int FloatingWindow;
        public RemoveSeats(string KeyUpdates, VirtualDataTable ContextInfo, string GroupHeight, int SendFailureIn): base(KeyUpdates, ContextInfo)
        {
            NullHandle = GroupHeight;
            PostLiteral = SendFailureIn;
        }

        public override CultureInfo Locale
        {
            get { return Rotate90CW.OpenFileImpl; }
        }

        public override VirtualDataTableState CreateState(string NextInChain, TMasterDetailLink[] ParentControl, TSplitLink OrderDate)
        {
            return new MONITORINFO(this);
        }

        #region Methods
        public override int ColumnCount
        {
            get { return 1; }
        }

        public override int GetColumn(string CountChanged)
        {
            // Only the row-position name matches, ignoring case under the current culture; the
            // single column is ordinal 0.
            if (string.Equals(CountChanged, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase)) return 0;
            return -1;
        }

        public override string GetColumnName(int IsSane)
        {
            // Every index returns the same name, since there is only one column.
            return ReportTag.StrRowPosColumn;
        }

        public override string GetColumnCaption(int MenuIcon)
        {
            return ReportTag.StrRowPosColumn;
        }

        #endregion        
    }

    internal class MONITORINFO : VirtualDataTableState
    {
        /// <summary>
        /// The Position for which Sequence was last computed; -1 marks the cached value as stale.
        /// </summary>
        private int Midpoints;
        private int Sequence;

        public MONITORINFO(VirtualDataTable CorEval2)
            : base(CorEval2)
        {
            Midpoints = -1;
        }

        public override int RowCount
        {
            get
            {
                if (AdditionalKeys == null) return ((RemoveSeats)TableData).FloatingWindow;
                if (Midpoints != Position)
                {
                    int Rows = AdditionalKeys.InsertItemsAt();
                    int bs = AdditionalKeys.StringUpper.SplitCount;
                    // Zero or negative inputs give 0 and avoid a division by zero. Example: 10
                    // rows in blocks of 3 give (10 - 1) / 3 + 1 = 4 blocks.
                    if (Rows <= 0 || bs <= 0) Sequence = 0;
                    else Sequence = ToArray(Rows, bs);

                    Midpoints = Position;
                }
                return Sequence;
            }
        }

        /// <summary>
        /// Ceiling division for positive values: 6 and 3 give 5 / 3 + 1 = 2.
        /// </summary>
        internal static int ToArray(int UserHeaders, int IsSerializable)
        {
            return (UserHeaders - 1) / IsSerializable + 1;
        }

        public override object GetValue(int MaxVersion)
        {
            // Values are 1-based, so Position 0 gives 1.
            return Position + 1;
        }

        public override object GetValue(int Models, int PropertyChain)
        {
            // The same rule applied to an explicit row; the column argument is ignored.
            return Models + 1;
        }

        #region Methods
        /// <summary>
        /// MoveFirst and MoveNext leave this state unchanged.
        /// </summary>
        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }


        public override void MoveMasterRecord(TMasterDetailLink[] SizeOfToken, TSplitLink Int32Property)
        {
            // A new master record makes the cached count stale, so the next RowCount recomputes
            // it.
            Midpoints = -1;
        }

        public override int FilteredRowCount(TMasterDetailLink[] NextLine)
        {
            return RowCount;
        }
        #endregion

        /// <summary>
        /// These accessors cast TableData to RemoveSeats, so any other table type throws
        /// InvalidCastException here.
        /// </summary>
        internal SparkleFolder AdditionalKeys
        {
            get { return ((RemoveSeats)TableData).Rotate90CW; }
        }

        internal string WatermarkColor
        {
            get { return ((RemoveSeats)TableData).NullHandle; }
        }

        internal int HasWarnings
        {
            get { return ((RemoveSeats)TableData).PostLiteral; }
        }
	
    }
}
