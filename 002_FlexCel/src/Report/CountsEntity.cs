/*
 * Presents a given number of empty rows with no columns. CreateState hands the count to
 * IndentType, whose values are all null. Every column lookup, by name or by index, raises
 * ErrInvalidColumn.
 */
using System.Globalization;

namespace FlexCel.Report
{
	internal class CountsEntity: VirtualDataTable
	{
		internal readonly int MessageBus;

		public CountsEntity(string Maximumspeed, VirtualDataTable IsReplicaSet, int NickNames): base(Maximumspeed, IsReplicaSet)
		{
			MessageBus = NickNames; 
		}
		
		public override CultureInfo Locale
		{
			get 
			{
				// Uses the current culture, since there is no source data to take a locale from.
				return CultureInfo.CurrentCulture;
			}
		}
		
		public override VirtualDataTableState CreateState(string HomePath, TMasterDetailLink[] PostComments, TSplitLink ParentControls)
		{
			return new IndentType(this, MessageBus);
		}
	
		public override int ColumnCount
		{
			get 
			{
				return 0;
			}
		}

		public override int GetColumn(string PackageId)
		{
			// Every name is rejected, because ColumnCount is 0.
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, PackageId);
			return 0;
		}
		
		public override string GetColumnName(int FriendlyDate)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, FriendlyDate);
			return string.Empty;
		}

		public override string GetColumnCaption(int IsConfirmed)
		{
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, IsConfirmed);
			return string.Empty;
		}
	}
}
