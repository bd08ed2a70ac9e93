/*
 * Supplies a single-column table whose only column is ReportTag.StrRowPosColumn. Its state is a
 * SectionAuto and its locale comes from ReceivePort.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	#region SingleNode

	internal class SingleVNode : VirtualDataTable
	{
        internal string SecondNameEnum;
        [Borrower]
        internal DockObject ReceivePort;
        internal int ForceDefault;
        public int RidOfField;

		public SingleVNode(string tableName, VirtualDataTable createdBy, string name, int count) : base(tableName, createdBy) 
		{
		    SecondNameEnum = name;
		    ForceDefault = count;
		}
		
		public override CultureInfo Locale
		{
			get {return ReceivePort.BodyOnly;}
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new SectionAuto(this);
		}

		public override int ColumnCount
		{
			get {return 1;}
		}

		public override int GetColumn(string columnName)
		{
			// The column name is matched ignoring case. Any other name gives -1.
			if (string.Equals(columnName, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return 0;
			return -1;
		}

		public override string GetColumnName(int columnIndex)
		{
			// There is only one column, so every index returns its name.
			return ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return ReportTag.StrRowPosColumn;
		}
	
}
	#endregion //SingleNode
}
