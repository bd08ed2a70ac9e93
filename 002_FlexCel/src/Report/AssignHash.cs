/*
 * Defines a table with no columns that reports only a row count. AssignHash stores the count given
 * to its constructor, and each CreateState call hands it to a new FeedPage. FeedPage's RowCount
 * returns that count, every value read yields null, and moving does nothing.
 */
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class AssignHash: VirtualDataTable
	{
		internal int Creating;

		public AssignHash(string aTableName, VirtualDataTable aCreatedBy, int aRowCount): base(aTableName, aCreatedBy)
		{
			Creating = aRowCount;
		}

		public override CultureInfo Locale
		{
			// Uses the current culture of the calling thread.
			get {return CultureInfo.CurrentCulture;}
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			// Sort and links are ignored, so every state gets the same fixed row count.
			return new FeedPage(this, Creating);
		}

		#region Schema
		public override int ColumnCount
		{
			get {return 0;}
		}

		public override int GetColumn(string columnName)
		{
			// Any column name is rejected, consistent with ColumnCount being 0.
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnName);
			return 0;
		}

		public override string GetColumnName(int columnIndex)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
			return string.Empty;
		}
		#endregion
	}

	internal class FeedPage: VirtualDataTableState
	{
		private int FRowCount;

		public FeedPage(VirtualDataTable aTableData, int aRowCount): base(aTableData)
		{
			FRowCount = aRowCount;
		}

		public override int RowCount
		{
			get {return FRowCount;}
		}

		public override object GetValue(int column)
		{
			// There are no columns, so value reads return null for any row.
			return null;
		}
		public override object GetValue(int row, int column)
		{
			return null;
		}
		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
}
