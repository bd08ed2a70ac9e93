#nullable disable
namespace FlexCel.Core;

/// <summary>
/// All flags that determine what borders of the conditional format will be applied on overlapping cells. Combine these to modify only some borders and keep the
/// others from other conditional formats.
/// </summary>
/// <seealso cref="T:FlexCel.Core.TCondFmtApplyFont" />
/// <seealso cref="T:FlexCel.Core.TCondFmtApplyFill" />
public struct TCondFmtApplyBorders
{
	private bool FLeft;

	private bool FTop;

	private bool FRight;

	private bool FBottom;

	public bool Left
	{
		get
		{
			return FLeft;
		}
		set
		{
			FLeft = value;
		}
	}

	public bool Top
	{
		get
		{
			return FTop;
		}
		set
		{
			FTop = value;
		}
	}

	public bool Right
	{
		get
		{
			return FRight;
		}
		set
		{
			FRight = value;
		}
	}

	public bool Bottom
	{
		get
		{
			return FBottom;
		}
		set
		{
			FBottom = value;
		}
	}

	/// <summary>
	/// True only when none of the four borders is to be applied.
	/// </summary>
	public bool IsEmpty
	{
		get
		{
			if (!FLeft && !FRight && !FTop)
			{
				return !FBottom;
			}
			return false;
		}
	}

	/// <summary>
	/// Creates a new <see cref="T:FlexCel.Core.TCondFmtApplyBorders" /> struct and sets all its values to the value of <paramref name="AllTrue" />.
	/// </summary>
	/// <param name="AllTrue">Value of all the properties of the struct.</param>
	public TCondFmtApplyBorders(bool AllTrue)
	{
		this = default(TCondFmtApplyBorders);
        FLeft = AllTrue;
		FTop = AllTrue;
		FRight = AllTrue;
		FBottom = AllTrue;
	}

	/// <summary>
	/// Creates a new <see cref="T:FlexCel.Core.TCondFmtApplyBorders" /> struct and sets each of the properties to the desired values.
	/// </summary>
	public TCondFmtApplyBorders(bool aLeft, bool aTop, bool aRight, bool aBottom)
	{
		this = default(TCondFmtApplyBorders);
        FLeft = aLeft;
		FTop = aTop;
		FRight = aRight;
		FBottom = aBottom;
	}

	/// <summary>
	/// Equality compares all four flags, matching the hash below.
	/// </summary>
	public static bool operator ==(TCondFmtApplyBorders o1, TCondFmtApplyBorders o2)
	{
		if (o1.Left == o2.Left && o1.Top == o2.Top && o1.Right == o2.Right)
		{
			return o1.Bottom == o2.Bottom;
		}
		return false;
	}

	public static bool operator !=(TCondFmtApplyBorders o1, TCondFmtApplyBorders o2)
	{
		return !(o1 == o2);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is TCondFmtApplyBorders))
		{
			return false;
		}
		return (TCondFmtApplyBorders)obj == this;
	}

	public override int GetHashCode()
	{
		return HashCombiner.ValidateFloat(FLeft, FTop, FRight, FBottom);
	}
}
