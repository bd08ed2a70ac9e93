/*
 * Single-column table whose only column is named ReportTag.StrRowPosColumn. Its rows come from
 * GacEntry, which reads Implementing, Prepares3, StateData and HasThis from this object. The
 * constructor does not set Prepares3, and while it is null, GacEntry uses HasThis as the row
 * count.
 */
using System;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// A virtual class implementing a virtual datatable
	/// </summary>
	internal class WidgetId1: VirtualDataTable
	{
		internal string Implementing;
        internal JsonMode Prepares3;
		internal int StateData;
		public int HasThis;

        public WidgetId1(string Document, VirtualDataTable LastFormat, string This, int WrappedError)
            : base(Document, LastFormat)
		{
            Implementing = This;
            StateData = WrappedError;
        }

		public override CultureInfo Locale
		{
            get { return Prepares3.CreatedType; }
		}

        public override VirtualDataTableState CreateState(string Last, TMasterDetailLink[] Param, TSplitLink SplitLink)
		{
            return new GacEntry(this);
		}

		#region IVirtualDataTable Members

		public override int ColumnCount
		{
			get { return 1; }
		}

		public override int GetColumn(string Column)
		{
			// The name is matched ignoring case in the current culture, and any other name returns
			// -1 instead of throwing.
			if (string.Equals(Column, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase)) return 0;
			return -1;
		}

		public override string GetColumnName(int Col)
		{
			return ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int Col)
		{
			return ReportTag.StrRowPosColumn;
		}
		#endregion
	}
}
