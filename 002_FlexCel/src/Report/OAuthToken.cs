/*
 * A one-column virtual table whose only column is the row-position column. Its fields hold a
 * value, a column number, a source and a fixed row count, which ConstSpec reads to produce row
 * numbers.
 */
using System;
using FlexCel.Core;
using System.Globalization;


namespace FlexCel.Report
{
	internal  class OAuthToken: VirtualDataTable
	{
        internal string NewPosition;
        internal MvxBinding StateValid;
        internal int TheHttpRequest;
		public int StatePressed;

        public OAuthToken(string aName, VirtualDataTable aDataTable, string aValue, int aColumn)
			: base(aName, aDataTable)
		{
            NewPosition = aValue;
            TheHttpRequest = aColumn;
        }

        public override System.Globalization.CultureInfo Locale
        {
            get
            {
                // StateValid is not set by the constructor; it must be assigned before Locale is
                // read.
                return StateValid.RecentData;
            }
        }

		public override VirtualDataTableState CreateState(string serializationName, TMasterDetailLink[] selects, TSplitLink reports)
		{
			return new ConstSpec(this);
		}

		public override int ColumnCount
		{
			get
			{
				return 1;
			}
		}

		public override int GetColumn(string name)
		{
			// The name lookup ignores case under the current culture; any other name gives -1.
			if (string.Equals(name, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase)) return 0;
			return -1;
		}

		public override string GetColumnName(int Index)
		{
			// Every index returns the same name, since there is only one column.
			return ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int Index)
		{
			return ReportTag.StrRowPosColumn;
		}
	}
}
