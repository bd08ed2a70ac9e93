using System;


#nullable disable
namespace FlexCel.Core;

public class TConditionalFormatValueAndColorList
{
	private TConditionalFormatValueList FValues = new TConditionalFormatValueList();

	private TConditionalFormatColorList FColors = new TConditionalFormatColorList();

	public TConditionalFormatValueList Values => FValues;

	public TConditionalFormatColorList Colors => FColors;

	/// <summary>
	/// Creates a copy of this  <see cref="T:FlexCel.Core.TConditionalFormatValueAndColorList" />.
	/// </summary>
	/// <returns>A copy of this  <see cref="T:FlexCel.Core.TConditionalFormatValueAndColorList" />.</returns>
	public TConditionalFormatValueAndColorList Clone()
	{
		// MemberwiseClone would share both lists, so each is replaced with its own clone.
		TConditionalFormatValueAndColorList tConditionalFormatValueAndColorList = (TConditionalFormatValueAndColorList)MemberwiseClone();
		tConditionalFormatValueAndColorList.FValues = FValues.Clone();
		tConditionalFormatValueAndColorList.FColors = FColors.Clone();
		return tConditionalFormatValueAndColorList;
	}

	/// <summary>
	/// Compares if 2 conditional format value and color rules are equal.
	/// </summary>
	/// <param name="obj">Conditional format value and color rule to compare.</param>
	/// <returns>True if they are equal.</returns>
	public override bool Equals(object obj)
	{
		TConditionalFormatValueAndColorList tConditionalFormatValueAndColorList = obj as TConditionalFormatValueAndColorList;
		if (tConditionalFormatValueAndColorList == null)
		{
			return false;
		}
		if (object.Equals(FValues, tConditionalFormatValueAndColorList.FValues))
		{
			return object.Equals(FColors, tConditionalFormatValueAndColorList.FColors);
		}
		return false;
	}

	/// <summary>
	/// Gets a Hashcode for this  instance
	/// </summary>
	/// <returns>Hashcode for this  instance.</returns>
	public override int GetHashCode()
	{
		// Combines the list hashes, and those hash by identity, so equal instances can hash
		// differently.
		return HashCombiner.FromStream(FValues.GetHashCode(), FColors.GetHashCode());
	}
}
