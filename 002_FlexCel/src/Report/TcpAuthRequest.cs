/*
 * A one-column table whose only column is the row-position column. Its ExtensionBase state returns
 * 1-based row numbers. With no FileUtil attached, the row count is the fixed Implements value.
 * Otherwise it is the number of SplitCount-sized groups in the FileUtil total, cached per
 * Position. Also holds TheGetMethod, a state with a set row count and only null values, and
 * EllipseTool, which lists TPositionAndName items.
 */
using System;
using System.Globalization;

namespace FlexCel.Report
{
	#region Mock Classes
	internal class TcpAuthRequest: VirtualDataTable
	{
		#region Private Fields
        internal string InputBus;
        internal FileUtil DoNothing;
        internal int LastPartition;
        public int Implements;
		#endregion

		#region Public Methods
        public TcpAuthRequest(string aTableName, VirtualDataTable aCreatedBy, string aText, int aNumber): base(aTableName, aCreatedBy)
        {
            InputBus = aText;
            LastPartition = aNumber;
		}

        /// <summary>
        /// The constructor does not set DoNothing, so it must be assigned before Locale is read.
        /// </summary>
        public override CultureInfo Locale {get {return DoNothing.DataPath;}}
        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink) {return new ExtensionBase(this);}

        public override int ColumnCount {get {return 1;}}
       
        public override int GetColumn(string columnName)
        {
            // The name match ignores case under the current culture.
            if (string.Equals(columnName, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase)) return 0;
            return -1;
        }

        /// <summary>
        /// Any column index returns the same name, since there is only one column.
        /// </summary>
        public override string GetColumnName(int columnIndex) { return ReportTag.StrRowPosColumn; }
        public override string GetColumnCaption(int columnIndex) { return ReportTag.StrRowPosColumn; }
		#endregion
	}
	#endregion
    #region ExtensionBase
    internal class ExtensionBase : VirtualDataTableState
    {
        private int LastPosition;
        private int CachedRowCount;

        public ExtensionBase(VirtualDataTable aTableData)
            : base(aTableData)
        {
            LastPosition = -1;
        }

        public override int RowCount
        {
            get
            {
                if (AstNodes == null) return ((TcpAuthRequest)TableData).Implements;
                // The count is recalculated only when Position has moved. MoveMasterRecord sets
                // LastPosition to -1 to force a recalculation.
                if (LastPosition != Position)
                {
                    int totalRows = AstNodes.TestRgb();
                    int linkCount = AstNodes.TotalItems.SplitCount;
                    // A non-positive total or split count gives zero rows and avoids dividing by
                    // zero.
                    if (totalRows <= 0 || linkCount <= 0) CachedRowCount = 0;
                    else CachedRowCount = IsAlive(totalRows, linkCount);
                    LastPosition = Position;
                }

                return CachedRowCount;
            }
        }

        /// <summary>
        /// This is ceiling division: 11 rows with split 5 give 10/5+1 = 3, and 10 rows give 9/5+1 =
        /// 2.
        /// </summary>
        internal static int IsAlive(int totalRows, int splitCount)
        {
            return (totalRows - 1) / splitCount + 1;
        }

        /// <summary>
        /// Row numbers are 1-based: Position 0 yields 1.
        /// </summary>
        public override object GetValue(int column) { return Position + 1; }
        public override object GetValue(int row, int column) { return row + 1; }

        public override void MoveFirst() { }
        public override void MoveNext() { }

        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            LastPosition = -1;
        }

        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            // Links are ignored; the filtered count equals RowCount.
            return RowCount;
        }

        /// <summary>
        /// These accessors read fields of the owning table and assume TableData is a
        /// TcpAuthRequest.
        /// </summary>
        internal FileUtil AstNodes {get{return ((TcpAuthRequest)TableData).DoNothing;}}
        internal string TagSet { get { return ((TcpAuthRequest)TableData).InputBus; } }
        internal int ClassOrder { get { return ((TcpAuthRequest)TableData).LastPartition; } }
    }
    #endregion
	#region Data Classes
    internal class TheGetMethod : VirtualDataTableState
    {
        private int Count;
        public TheGetMethod(VirtualDataTable aTableData, int aCount)
            : base(aTableData)
        {
            Count = aCount;
        }

        public override int RowCount { get { return Count; } }
        public override object GetValue(int column) { return null; }
        public override object GetValue(int row, int column) { return null; }
        public override void MoveFirst() { }
        public override void MoveNext() { }
    }
	#endregion


    internal class EllipseTool : VirtualDataTableState
    {
        private TPositionAndName[] Items;

        public EllipseTool(VirtualDataTable aTableData, TPositionAndName[] aItems) : base(aTableData)
        {
            Items = aItems;
        }
        public override int RowCount
        {
            get { return Items.Length; }
        }
        public override object GetValue(int column)
        {
            switch (column)
            {
                // Column 0 is the 0-based position here, unlike ExtensionBase, which counts from
                // 1. Column 1 is the item's Name, and any other column gives null.
                case 0: return Position;
                case 1: return Items[Position].Name;
                default: return null;
            }
        }

        public override object GetValue(int row, int column)
        {
            switch (column)
            {
                case 0: return row;
                case 1: return Items[row].Name;
                default: return null;
            }
        }

        public override void MoveFirst() { }
        public override void MoveNext() { }
    }

}
