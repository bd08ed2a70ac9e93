/*
 * Holds an ordered list of conditional format value objects that ignores null items. Equality and
 * hashing both follow the items in order. Clone copies each item, while CopyFrom shares the same
 * item instances.
 */
using System;
using System.Collections.Generic;


#nullable disable
namespace FlexCel.Core;

public class TConditionalFormatValueList
{
	private readonly List<TConditionalFormatValueObject> Items = new List<TConditionalFormatValueObject>();

	public int Count => Items.Count;

	/// <summary>
	/// Creates a copy of this <see cref="T:FlexCel.Core.TConditionalFormatValueList" />.
	/// </summary>
	/// <returns>A copy of this <see cref="T:FlexCel.Core.TConditionalFormatValueList" />.</returns>
	public TConditionalFormatValueList Clone()
	{
		// Each item is cloned, so changing an item in the copy leaves this list's items unchanged.
		TConditionalFormatValueList tConditionalFormatValueList = new TConditionalFormatValueList();
		for (int i = 0; i < Items.Count; i = checked(i + 1))
		{
			tConditionalFormatValueList.Add(Items[i].Clone());
		}
		return tConditionalFormatValueList;
	}

	public override bool Equals(object obj)
	{
		TConditionalFormatValueList tConditionalFormatValueList = obj as TConditionalFormatValueList;
		if (tConditionalFormatValueList == null)
		{
			return false;
		}
		if (tConditionalFormatValueList.Count != Count)
		{
			return false;
		}
		for (int i = 0; i < tConditionalFormatValueList.Count; i = checked(i + 1))
		{
			// Uses the items' own Equals, so objects with the same fields match even when they are
			// different instances.
			if (!object.Equals(Items[i], tConditionalFormatValueList.Items[i]))
			{
				return false;
			}
		}
		return true;
	}

	public override int GetHashCode()
	{
		// Combines the item hashes in order, matching how Equals compares contents.
		unchecked
		{
			int hash = Items.Count;
			for (int i = 0; i < Items.Count; i++)
			{
				hash = hash * 31 + Items[i].GetHashCode();
			}
			return hash;
		}
	}

	/// <summary>
	/// Null values are dropped, so Count and the indexes cover only non-null items.
	/// </summary>
	public void Add(TConditionalFormatValueObject cfvo)
	{
		if (cfvo != null)
		{
			Items.Add(cfvo);
		}
	}

	public TConditionalFormatValueObject this[int index] => Items[index];

	/// <summary>
	/// A null other leaves this list unchanged. Otherwise the items of other are added as the same
	/// instances, unlike Clone, so later edits to an item show in both lists.
	/// </summary>
	public void CopyFrom(TConditionalFormatValueList other)
	{
		if (other != null && other.Items != null)
		{
			Items.Clear();
			for (int i = 0; i < other.Count; i = checked(i + 1))
			{
				Items.Add(other.Items[i]);
			}
		}
	}

    public void Clear()
    {
        Items.Clear();
    }
}
