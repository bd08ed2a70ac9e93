/*
 * A table with no columns and a fixed row count given at construction; CreateState passes that
 * count to BasePaintBrush, whose rows hold no values. Locale is the current culture, and every
 * column lookup, name or caption request raises an invalid-column error.
 */
using System.Globalization;

namespace FlexCel.Report
{
	internal class TcpCommand : VirtualDataTable
	{
		/// <summary>
		/// Row count passed to the constructor and handed to each new state.
		/// </summary>
		internal readonly int ClassOrStruct;

		public TcpCommand(string aTableName, VirtualDataTable aCreatedBy, int aRowCount) :base(aTableName, aCreatedBy)
		{
			ClassOrStruct = aRowCount;
		}

		public override CultureInfo Locale
		{
			get
			{
				return CultureInfo.CurrentCulture;
			}
		}

		public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{
			return new BasePaintBrush(this, ClassOrStruct);
		}

		public override int ColumnCount
		{
			get
			{
				return 0;
			}
		}

		public override int GetColumn(string aName)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, aName);
			return 0;
		}

		public override string GetColumnName(int aColumn)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, aColumn);
			return string.Empty;
		}

		public override string GetColumnCaption(int aColumn)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, aColumn);
			return string.Empty;
		}
	}
}
