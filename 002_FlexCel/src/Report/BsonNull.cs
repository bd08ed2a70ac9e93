/*
 * Presents the columns of another table as a two-column table, Position and Name, with one row per
 * source column. The first constructor copies the source's column indices and names into Slots.
 * The second takes a ready Slots array, which is how FilterData returns narrowed tables.
 * CreateState hands Slots to the row state, so each derived table reads its own list.
 */
using System;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// An implementation of a VirtualDataTable that returns the positions and names of the columns of another table.
	/// </summary>
    internal class BsonNull : VirtualDataTable
	{
		internal TPositionAndName[] Slots;

		public BsonNull(string This, VirtualDataTable Ancestor, VirtualDataTable Retarget)
			: base(This, Ancestor)
		{
            Slots = new TPositionAndName[Retarget.ColumnCount];
            for (int i = 0; i < Slots.Length; i++)
            {
                // Position is the zero-based index in Retarget, so a source with columns A and B
                // gives the slots (0, A) and (1, B).
                Slots[i] = new TPositionAndName(i, Retarget.GetColumnName(i));
            }
		}

		public BsonNull(string This, VirtualDataTable Parent, TPositionAndName[] Processed)
            : base(This, Parent)
		{
		    // The array is kept as given, not copied, so a table made by FilterData with a null
		    // filter shares its parent's array.
		    Slots = Processed;
		}

		public override CultureInfo Locale
		{
			get { return CultureInfo.CurrentCulture; }
		}

		public override VirtualDataTableState CreateState(string Result, TMasterDetailLink[] Params,
			TSplitLink Extrainfo)
		{
            return new MyLogger(this, Slots);
		}

		#region IVirtualDataTable Members

		public override int ColumnCount
		{
			get { return 2; }
		}

		public override int GetColumn(string ColumnName)
		{
			// Lower-casing makes the match case-insensitive, so "POSITION" returns 0; any other
			// name goes to ThrowException.
			switch (ColumnName.ToLowerInvariant())
			{
                case "position":
					return 0;
                case "name":
					return 1;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnName);
					return 0;
			}
		}

		public override string GetColumnName(int Col)
		{
			switch (Col)
			{
                case 0:
                    return "Position";
                case 1:
					return "Name";
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Col);
					return string.Empty;
			}
		}

		public override string GetColumnCaption(int Col)
		{
			switch (Col)
			{
                case 0:
                    return "Position";
                case 1:
					return "Name";
				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Col);
					return string.Empty;
			}
		}
		#region Filtering


		public override VirtualDataTable FilterData(string Name, string Filter)
		{
			if (Filter == null) return new BsonNull(Name, this, Slots);
			// A non-null filter is parsed as an expression over TPositionAndName fields, and the
			// resulting function is applied to Slots as a queryable. ToArray fixes the matches, so
			// the new table keeps its own list.
			MapExpr<TPositionAndName> Expr = new MapExpr<TPositionAndName>(Filter, new TLinqFieldDefinitions<TPositionAndName>(), TableName);
			Func<IQueryable<TPositionAndName>, IQueryable<TPositionAndName>> q = Expr.CountChunks();
			return new BsonNull(Name, this, q.Invoke(Slots.AsQueryable()).ToArray());
		}
		#endregion

		#endregion
	}
}
