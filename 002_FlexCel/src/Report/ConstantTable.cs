/*
 * Describes a data table with no columns whose rows come from a SettingsObject state built around
 * one stored integer. The column count is zero, so every column lookup by name or index reports
 * ErrInvalidColumn, and the locale is the current thread's culture.
 */
#pragma warning disable 1591

using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ConstantTable: VirtualDataTable
	{
		/// <summary>
		/// Passed unchanged to each state that CreateState builds; set only by the constructor.
		/// </summary>
		internal int LastPartition;
		public ConstantTable(string LogOnText, VirtualDataTable NavPage2, int ExtraData)
			:base(LogOnText, NavPage2)
		{
			LastPartition = ExtraData;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get { return System.Globalization.CultureInfo.CurrentCulture; ; }
		}

		public override VirtualDataTableState CreateState(string Artist, TMasterDetailLink[] IsOther, TSplitLink IdentityInsert)
		{
			return new FlexCel.Core.SettingsObject(this, LastPartition);
		}

		#region Methods
		public override int ColumnCount
		{
			get { return 0; }
		}

		public override int GetColumn(string ClassSize)
		{
			// With zero columns no name can be valid, so every lookup reports an invalid column;
			// the return after the call is there only so the method compiles.
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ClassSize);
			return 0;
		}

		public override string GetColumnName(int NotRequired)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, NotRequired);
			return string.Empty;
		}

		public override string GetColumnCaption(int HasImage)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, HasImage);
			return string.Empty;
		}
		#endregion
	}
}
