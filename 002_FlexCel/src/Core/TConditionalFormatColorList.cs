/*
 * Holds an ordered list of colors whose equality depends on both contents and order. Clone and
 * CopyFrom add the same items again through Add, and the indexer reads them back.
 */
using System.Collections.Generic;


#nullable disable
namespace FlexCel.Core;

public class TConditionalFormatColorList
{
	private readonly List<TExcelColor> Items = new List<TExcelColor>();

	public int Count => Items.Count;

	/// <summary>
	/// Creates a copy of this <see cref="T:FlexCel.Core.TConditionalFormatColorList" />.
	/// </summary>
	/// <returns>A copy of this <see cref="T:FlexCel.Core.TConditionalFormatColorList" />.</returns>
	public TConditionalFormatColorList Clone()
	{
		// The new list is separate, so adding to or clearing one list does not change the other.
		TConditionalFormatColorList tConditionalFormatColorList = new TConditionalFormatColorList();
		for (int i = 0; i < Items.Count; i = checked(i + 1))
		{
			tConditionalFormatColorList.Add(Items[i]);
		}
		return tConditionalFormatColorList;
	}

	/// <summary>
	/// Clears this list first, so earlier contents are replaced rather than merged.
	/// </summary>
	public void CopyFrom(TConditionalFormatColorList other)
	{
		Items.Clear();
		for (int i = 0; i < other.Items.Count; i = checked(i + 1))
		{
			Add(other[i]);
		}
	}

	public override bool Equals(object obj)
	{
		TConditionalFormatColorList tConditionalFormatColorList = obj as TConditionalFormatColorList;
		if (tConditionalFormatColorList == null)
		{
			return false;
		}
		if (tConditionalFormatColorList.Count != Count)
		{
			return false;
		}
		// Compares item by item in order, so the same colors in a different order are not equal.
		for (int i = 0; i < tConditionalFormatColorList.Count; i = checked(i + 1))
		{
			if (Items[i] != tConditionalFormatColorList.Items[i])
			{
				return false;
			}
		}
		return true;
	}

	public override int GetHashCode()
	{
		// Hashes the item count, so lists that compare equal always hash the same.
		return Count.GetHashCode();
	}

	public void Add(TExcelColor color)
	{
		Items.Add(color);
	}

	public void Clear()
	{
		Items.Clear();
	}

	public TExcelColor this[int index] => Items[index];
}
