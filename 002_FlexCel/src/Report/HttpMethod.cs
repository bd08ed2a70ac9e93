/*
 * Supplies a table with no columns whose states report a fixed number of rows, MaxRows, and return
 * null for every value. The movement calls do nothing, so every row looks the same. Asking for any
 * column index, name or caption goes to FlxMessages.ThrowException with ErrInvalidColumn.
 */
using System;
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// A table without columns that has n empty rows.
	/// </summary>
	internal class HttpMethod: VirtualDataTable
	{
		internal int MaxRows;

		public HttpMethod(string friendID, VirtualDataTable containedIn, int maxRows)
			: base(friendID, containedIn)
		{
			this.MaxRows = maxRows;
		}

        public override System.Globalization.CultureInfo Locale
        {
        	get
			{
				// There is no data to take a culture from, so the current culture is used.
				return System.Globalization.CultureInfo.CurrentCulture;
			}
        }

        public override VirtualDataTableState CreateState(string filter, TMasterDetailLink[] detailInfo, TSplitLink splitInfo)
        {
        	return new Selector(this, MaxRows);
        }

        public override int ColumnCount
        {
        	get { return 0; }
        }

        public override int GetColumn(string column)
        {
            // No column can match, since ColumnCount is 0.
            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, column);
        	return 0;
        }

        public override string GetColumnName(int i)
        {
            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, i);
        	return string.Empty;
        }

        public override string GetColumnCaption(int i)
        {
            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, i);
            return String.Empty;
        }
	}

	internal class Selector : VirtualDataTableState
	{
		private int FRowCount;

		public Selector(VirtualDataTable table, int rowCount):base(table)
		{
			this.FRowCount = rowCount;
		}

		public override int RowCount
		{
			get { return FRowCount; }
		}

		/// <summary>
		/// Every row is empty, so any column index gives null.
		/// </summary>
		public override object GetValue(int columnIndex)
		{
			return null;
		}

		/// <summary>
		/// There is no cursor to move, so RowCount alone decides how many rows appear: MaxRows 4
		/// gives four empty rows.
		/// </summary>
		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		public override void MoveToRecord(int index)
		{
		}
	}

}
