/*
 * Exposes the columns of another table as rows of a two-column table, Position and Name. One
 * constructor snapshots the source's column indexes and names, and the other takes an existing
 * array as is. Each state is a MvxFullBinding over that array. FilterData runs a row filter as a
 * linq expression over the TPositionAndName items and stores the matching items in a new table of
 * the same kind.
 */
using System.Globalization;
using System.Linq;
using FlexCel.Core;
using System.Linq.Expressions;

namespace FlexCel.Report
{
/// <summary>
/// A VirtualDataTable listing the position and name of each column of another table.
/// </summary>
internal class SuperClassA: VirtualDataTable
   {
	internal TPositionAndName[] HasMeta;

	public SuperClassA(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable aSourceTable): base(aTableName, aCreatedBy)
		{
		// Taken once at construction; columns added to the source afterwards are not seen.
		// Example: a source with columns A and B yields (0,"A") and (1,"B").
		HasMeta = new TPositionAndName[aSourceTable.ColumnCount];
		for (int A = 0; A < HasMeta.Length; A++)
			{
			HasMeta[A] = new TPositionAndName(A, aSourceTable.GetColumnName(A));
			}
		}
	public SuperClassA(string aTableName, VirtualDataTable aCreatedBy, TPositionAndName[] aColumns): base(aTableName, aCreatedBy)
		{
		HasMeta = aColumns;
		}

	public override CultureInfo Locale { get {return CultureInfo.CurrentCulture;}}

	public override FlexCel.Report.VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{
		return new MvxFullBinding(this, HasMeta);
		}


	public override int ColumnCount
		{
		get
			{
			return 2;
			}
		}

	public override int GetColumn(string aName)
		{
		// Matching ignores case, so "NAME" and "name" both resolve to column 1.
		switch (aName.ToLowerInvariant())
			{
			case "position": return 0;
			case "name": return 1;
			}
		FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aName);
		return 0;
		}

	public override string GetColumnName(int aColumnIndex)
		{
		switch (aColumnIndex)
			{
			case 0: return "Position";
			case 1: return "Name";
			}
		FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnIndex);
		return string.Empty;
		}

	public override string GetColumnCaption(int aColumnIndex)
		{
		switch (aColumnIndex)
			{
			case 0: return "Position";
			case 1: return "Name";
			}
		FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnIndex);
		return string.Empty;
		}

	public override VirtualDataTable FilterData(string aNewDataName, string aRowFilter)
		{
		// With no filter, the new table shares the same array rather than a copy.
		if (aRowFilter == null)
            return new SuperClassA(aNewDataName, this, HasMeta);

        RealOutput<TPositionAndName> Op = new RealOutput<TPositionAndName>(aRowFilter, new TLinqFieldDefinitions<TPositionAndName>(), TableName);
        // The resulting delegate is applied to the array as a queryable, and ToArray fixes the
        // matching items into a new array.
        var Op2 = Op.RaiseEvents();

        return new SuperClassA(aNewDataName, this, Op2(HasMeta.AsQueryable()).ToArray());
		}
	}
}
