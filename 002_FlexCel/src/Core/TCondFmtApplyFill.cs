#nullable disable
namespace FlexCel.Core;

/// <summary>
/// All flags that determine what properties of the conditional fill will be applied on overlapping cells.
/// </summary>
/// <seealso cref="T:FlexCel.Core.TCondFmtApplyFont" />
/// <seealso cref="T:FlexCel.Core.TCondFmtApplyBorders" />
public struct TCondFmtApplyFill
{
	private bool FPattern;

	private bool FFgColor;

	private bool FBgColor;

	public bool Pattern
	{
		get
		{
			return FPattern;
		}
		set
		{
			FPattern = value;
		}
	}

	public bool FgColor
	{
		get
		{
			return FFgColor;
		}
		set
		{
			FFgColor = value;
		}
	}

	public bool BgColor
	{
		get
		{
			return FBgColor;
		}
		set
		{
			FBgColor = value;
		}
	}

	/// <summary>
	/// True only when no fill property is to be applied.
	/// </summary>
	public bool IsEmpty
	{
		get
		{
			if (!FPattern && !FFgColor)
			{
				return !FBgColor;
			}
			return false;
		}
	}

	/// <summary>
	/// Creates a new <see cref="T:FlexCel.Core.TCondFmtApplyFill" /> struct and sets all its values to the value of <paramref name="AllTrue" />.
	/// </summary>
	/// <param name="AllTrue">Value of all the properties of the struct.</param>
	public TCondFmtApplyFill(bool AllTrue)
	{
		// Clears all fields first, as the compiler requires in a struct constructor before fields
		// are set.
		this = default(TCondFmtApplyFill);
		FPattern = AllTrue;
		FFgColor = AllTrue;
		FBgColor = AllTrue;
	}

	/// <summary>
	/// Creates a new <see cref="T:FlexCel.Core.TCondFmtApplyFill" /> struct and sets each of the  properties to the desired values.
	/// </summary>
	/// <param name="aStyle"><see cref="P:FlexCel.Core.TCondFmtApplyFill.Pattern" /> property of the struct.</param>
	/// <param name="aFgColor"><see cref="P:FlexCel.Core.TCondFmtApplyFill.FgColor" /> property of the struct.</param>
	/// <param name="aBgColor"><see cref="P:FlexCel.Core.TCondFmtApplyFill.BgColor" /> property of the struct.</param>
	public TCondFmtApplyFill(bool aStyle, bool aFgColor, bool aBgColor)
	{
		this = default(TCondFmtApplyFill);
		FPattern = aStyle;
		FFgColor = aFgColor;
		FBgColor = aBgColor;
	}

	public static bool operator ==(TCondFmtApplyFill o1, TCondFmtApplyFill o2)
	{
		// Compares by field for each of the three flags; the getter FgColor returns the same
		// field.
		if (o1.FPattern == o2.FPattern && o1.FgColor == o2.FFgColor)
		{
			return o1.FBgColor == o2.FBgColor;
		}
		return false;
	}

	public static bool operator !=(TCondFmtApplyFill o1, TCondFmtApplyFill o2)
	{
		return !(o1 == o2);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is TCondFmtApplyFill))
		{
			return false;
		}
		return (TCondFmtApplyFill)obj == this;
	}

	public override int GetHashCode()
	{
		// Hash uses the same three flags as ==.
		return HashCombiner.ValidateFloat(FPattern, FFgColor, FBgColor);
	}
}
