/*
 * Exposes a column list as a two-column table of Position and Name. One constructor reads every
 * column name of a source table together with its index, and the other takes a prepared array.
 * CreateState passes the array to a DisabledOption state. FilterData runs a row filter over the
 * array through a LINQ query and returns a new QueueMonitor built on the result.
 */
using System;
using FlexCel.Core;
using System.Linq;
using System.Globalization;

namespace FlexCel.Report
{
	internal class QueueMonitor: VirtualDataTable
	{
		internal TPositionAndName[] BuffLength;

		public QueueMonitor(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable aSource): 
			base(aTableName, aCreatedBy)
		{
			BuffLength = new TPositionAndName[aSource.ColumnCount];
			for (int i = 0; i < BuffLength.Length; i++)
			{
				// Positions are the source column indexes, so a source with columns X and Y gives
				// (0, X) and (1, Y).
				BuffLength[i] = new TPositionAndName(i, aSource.GetColumnName(i));
			}

		}

		public QueueMonitor(string aTableName, VirtualDataTable aCreatedBy, TPositionAndName[] aColumns): 
			base(aTableName, aCreatedBy)
		{
			BuffLength = aColumns;
		}

		#region Methods
		
		public override CultureInfo Locale
		{
			get
			{
				return System.Globalization.CultureInfo.CurrentCulture;
			}
		}


		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new DisabledOption(this, BuffLength);
		}
		#endregion

		#region Scheme

		public override int ColumnCount
		{
			get {return 2;}
		}


		public override int GetColumn(string columnName)
		{
			// Lower-casing makes the lookup case-insensitive, and a null name throws from
			// ToLowerInvariant.
			switch (columnName.ToLowerInvariant())
			{
				case "position": return 0;
				case "name": return 1;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnName);
					return 0;
			}
		}

		public override string GetColumnName(int columnIndex)
		{
			switch (columnIndex)
			{
				case 0: return "Position";
				case 1: return "Name";

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
					return string.Empty;
			}
		}

		public override string GetColumnCaption(int columnIndex)
		{
			switch (columnIndex)
			{
				case 0: return "Position";
				case 1: return "Name";

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
					return string.Empty;
			}
		}
		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			// A null filter keeps every entry, and the new table shares the same array.
			if (rowFilter == null) return new QueueMonitor(newDataName, this, BuffLength);

			// The filter text is turned into a query function over TPositionAndName fields, with
			// TableName passed along.
			Consumer<TPositionAndName> ed = new Consumer<TPositionAndName>(rowFilter, new TLinqFieldDefinitions<TPositionAndName>(), TableName);
			Func<IQueryable<TPositionAndName>, IQueryable<TPositionAndName>> Fn = ed.GetTaskAsync();

			// The function is applied to the array as an IQueryable, and the matching entries are
			// copied into a new array.
			return new QueueMonitor(newDataName, this, Fn(BuffLength.AsQueryable()).ToArray());
		}
		
		#endregion
	}
}
