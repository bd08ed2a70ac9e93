/*
 * Virtual table with two columns, Position and Name, whose rows list the columns of another table.
 * Its rows are either built from the source table's column names or taken from an array passed in.
 * Filtering runs a LINQ expression over that array and wraps the result in a new instance.
 */
using System;
using System.Globalization;
using System.Linq;
using FlexCel.Core; 

namespace FlexCel.Report
{
	internal class OpenIdLogin : VirtualDataTable
	{
		/// <summary>
		/// Rows of this table, one per described column; filtering may drop some of them.
		/// </summary>
		internal TPositionAndName[] EventB;
		
		#region Contructors
		public OpenIdLogin(string name, VirtualDataTable virtualDataTable, VirtualDataTable sourceTable):
            base(name, virtualDataTable)
		{
			// Row i holds column index i and that column's name in sourceTable.
			EventB = new TPositionAndName[sourceTable.ColumnCount];
			for (int i = 0; i < EventB.Length; i++)
			{
				EventB[i] = new TPositionAndName(i, sourceTable.GetColumnName(i));
			}
		}

		public OpenIdLogin(string name, VirtualDataTable virtualDataTable, TPositionAndName[] aData): 
            base(name, virtualDataTable)
		{
			EventB = aData; 
		}
		#endregion

        public override CultureInfo Locale
		{
			get
			{
				return CultureInfo.CurrentCulture;
			}
		}

		/// <summary>
		/// The order and master/detail arguments are not used; the state reads the row array
		/// directly.
		/// </summary>
		public override VirtualDataTableState CreateState(string filter, TMasterDetailLink[] masterFields, TSplitLink detailFields)
		{			
			return new VNodeState(this, EventB);
		}

		public override int ColumnCount
		{
			get 
			{
				return 2;
			}
		}

		public override int GetColumn(string fieldName)
		{
			// Matching is case-insensitive because of ToLowerInvariant. Any other name goes to
			// FlxMessages.ThrowException with ErrInvalidColumn.
			switch(fieldName.ToLowerInvariant())
			{
				case "position": return 0;
				case "name": return 1;
				default: FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, fieldName); return 0;
			}
		}

		public override string GetColumnName(int fieldNumber)
		{
			switch(fieldNumber)
			{
				case 0: return "Position";
				case 1: return "Name";
				default: FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, fieldNumber); return string.Empty;
			}
		}
		
		public override string GetColumnCaption(int fieldNumber)
		{
			switch(fieldNumber)
			{
				case 0: return "Position";
				case 1: return "Name";
				default: FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, fieldNumber); return string.Empty;
			}
		}

		public override VirtualDataTable FilterData(string newName, string linqFilter)
		{
			// With no filter, the new table shares this table's row array.
			if (linqFilter == null) return new OpenIdLogin(newName, this, EventB);
			var columnMapper = new SomethingC<TPositionAndName>(linqFilter, new TLinqFieldDefinitions<TPositionAndName>(), TableName);
			// The filter text becomes a function over IQueryable of rows. It is applied to EventB,
			// and the result is copied into a new array by ToArray.
			Func<IQueryable<TPositionAndName>, IQueryable<TPositionAndName>> columnMapping = columnMapper.ResolveDbPath();

			return new OpenIdLogin(newName, this, columnMapping(EventB.AsQueryable()).ToArray());
		}
	}
}
