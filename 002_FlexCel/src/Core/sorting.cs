using System;
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Core
{

/// <summary>
/// Used when sorting data. It stores every sorting column as object, along with a row reference.
/// </summary>
internal class SortRecord: IComparable<SortRecord>
{

	internal int Row;
	internal object[] Keys;
	private readonly TSortOrder[] SortOrder;
	internal IComparer Comparer;

	/// <summary>
	/// Creates a new <see cref="SortRecord"/>.
	/// </summary>
	/// <param name="aRow">Identifies the row on the database.</param>
	/// <param name="aKeys">Each column to sort by.</param>
	/// <param name="aSortOrder">Colum sorting direction.</param>
	/// <param name="aComparer">Custom sorting. Null if default.</param>
	/// <param name="aDatabaseBased">Is it database based?</param>
	internal SortRecord(int aRow, object[] aKeys, TSortOrder[] aSortOrder, IComparer aComparer, bool aDatabaseBased)
	{
		Row = aRow;
		Keys = aKeys;
		this.SortOrder = aSortOrder;
		// A null comparer falls back to the shared untyped comparer, picking the database instance
		// when requested.
		if (aComparer == null)
		{
			if (aDatabaseBased) Comparer = UntypedComparer.DatabaseInstance;
			else Comparer = UntypedComparer.Instance;
		}
		else Comparer = aComparer;
	}

	#region IComparable Members

	public int CompareTo(SortRecord other)
	{
		if (other == null) return 1;
		// Records with more keys sort after records with fewer, before any key is compared.
		if (Keys.Length > other.Keys.Length) return 1;
		if (Keys.Length < other.Keys.Length) return -1;
		for (int i = 0; i < Keys.Length; i++)
		{
			int res = Comparer.Compare(Keys[i], other.Keys[i]);
			// Descending flips the sign only when both keys are non-null, so null keys stay last
			// in either direction.
			if (Keys[i] != null && other.Keys[i] != null && SortOrder != null && i < SortOrder.Length && SortOrder[i] == TSortOrder.Descending) res = 0 - res;
			if (res != 0) return res;
		}

		return 0;
	}

	#endregion

}

/// <summary>
/// Represents a <see cref="List{SortRecord}"/>.
/// </summary>
internal class SortRecordList: List<SortRecord>
{
}

/// <summary>
/// Compares untyped objects. It understands strings, numeric and date types, skipping lower/uppercase and number strings.
/// </summary>
internal class UntypedComparer: IComparer
{
	internal static readonly UntypedComparer Instance = new UntypedComparer(false);
	internal static readonly UntypedComparer DatabaseInstance = new UntypedComparer(true);
	/// <summary>
	/// Value 255 marks the absence of an error from IsSame.
	/// </summary>
	private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;
	private readonly bool DatabaseBased;

	internal UntypedComparer(bool aDatabaseBased)
		: base()
	{
		this.DatabaseBased = aDatabaseBased;
	}
#region IComparer Members

	public int Compare(object x, object y)
	{
		// Both values are converted first so the null and error checks see the converted forms.
		x = TExcelTypes.ConvertToAllowedObject(x, DatabaseBased);
		y = TExcelTypes.ConvertToAllowedObject(y, DatabaseBased);

		// Nulls sort after every other value, and two nulls are equal.
		if (x == null)
		{
			if (y == null) return 0;
			return 1;
		}
		if (y == null) return -1;

		// Error values sort after any non-null value that is not an error.
		if (x is TFlxFormulaErrorValue)
		{
			// Two error values are ordered by their underlying numeric value.
			if (y is TFlxFormulaErrorValue) return ((int)x).CompareTo((int)y);
			return 1;
		}

		if (y is TFlxFormulaErrorValue) return -1;

		TFlxFormulaErrorValue err;
		int ret = TParsedToken.IsSame(x, y, out err);
		// When IsSame reports an error, the values are treated as equal rather than failing the
		// sort.
		if (err == NoError) return ret;
		return 0;
	}

	#endregion
}
}
