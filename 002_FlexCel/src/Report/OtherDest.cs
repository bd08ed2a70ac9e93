/*
 * Presents a list of column positions and names as a table with two fields, Position and Name. One
 * constructor takes a snapshot of every column of baseTable; the other takes an existing array and
 * is used by FilterData. States are CShellLink instances over vals, so column 0 yields the row
 * index while column 1 yields the stored Name.
 */
using System;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class OtherDest: VirtualDataTable
	{
		internal TPositionAndName[] vals;
		public OtherDest(string tableName, VirtualDataTable equalFieldDefTable, VirtualDataTable baseTable) : base(tableName, equalFieldDefTable)
		{
			// The names are read once here, so later changes to baseTable's columns are not
			// reflected.
			vals = new TPositionAndName[baseTable.ColumnCount];
			for (int i = 0; i < vals.Length; i++)
			{
				vals[i] = new TPositionAndName(i, baseTable.GetColumnName(i));
			}
		}

		public OtherDest(string tableName, VirtualDataTable equalFieldDefTable, TPositionAndName[] theVals) : base(tableName, equalFieldDefTable)
		{
			vals = theVals;
		}

		#region Abstract methods
		public override System.Globalization.CultureInfo Locale
		{
			get { return System.Globalization.CultureInfo.CurrentCulture; }
		}

		public override VirtualDataTableState  CreateState(string scriptName, TMasterDetailLink[] masterDetailProperties, TSplitLink joinedTableName)
		{
			return new CShellLink(this, vals);
		}

		public override int ColumnCount {get {return 2;} }
	

		public override int GetColumn(string columnName)
		{
			// Matching ignores case, so "NAME" and "name" both map to 1; any other name raises
			// ErrInvalidColumn.
			switch (columnName.ToLowerInvariant())
			{
				case "position":
					return 0;
				case "name":
					return 1;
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

		public override VirtualDataTable FilterData(string newTableName, string condition)
		{
			// A null condition returns a new table that shares the same vals array.
			if (condition == null) return new OtherDest(newTableName, this, vals);

			// Otherwise the condition is parsed against TPositionAndName with fresh field
			// definitions, run over vals, and the matches are copied into a new array. Each entry
			// keeps its stored position, but states number the rows from 0 again. For example,
			// keeping only entry 3 yields row 0.
			NullAstNode<TPositionAndName> root = new NullAstNode<TPositionAndName>(condition, new TLinqFieldDefinitions<TPositionAndName>(), TableName);
			var q = root.EndOfLine3();
			return new OtherDest(newTableName, this, q(vals.AsQueryable()).ToArray());
		}
		#endregion
	}
}
