#nullable disable
namespace FlexCel.Core;

/// <summary>
/// All flags that determine what fonts properties of the conditional format will be applied on overlapping cells.
/// </summary>
/// <seealso cref="T:FlexCel.Core.TCondFmtApplyFill" />
/// <seealso cref="T:FlexCel.Core.TCondFmtApplyBorders" />
public struct TCondFmtApplyFont
{
	private bool FSize20;

	private bool FColor;

	private bool FBoldAndItalic;

	private bool FStrikeout;

	private bool FSubSuperscript;

	private bool FUnderline;

	public bool Size20
	{
		get
		{
			return FSize20;
		}
		set
		{
			FSize20 = value;
		}
	}

	public bool Color
	{
		get
		{
			return FColor;
		}
		set
		{
			FColor = value;
		}
	}

	public bool BoldAndItalic
	{
		get
		{
			return FBoldAndItalic;
		}
		set
		{
			FBoldAndItalic = value;
		}
	}

	public bool Strikeout
	{
		get
		{
			return FStrikeout;
		}
		set
		{
			FStrikeout = value;
		}
	}

	public bool SubSuperscript
	{
		get
		{
			return FSubSuperscript;
		}
		set
		{
			FSubSuperscript = value;
		}
	}

	public bool Underline
	{
		get
		{
			return FUnderline;
		}
		set
		{
			FUnderline = value;
		}
	}

	public bool IsEmpty
	{
		get
		{
			// True only when none of the six font properties is to be applied.
			if (!Size20 && !FBoldAndItalic && !FColor && !FStrikeout && !FSubSuperscript)
			{
				return !FUnderline;
			}
			return false;
		}
	}

	/// <summary>
	/// Creates a new <see cref="T:FlexCel.Core.TCondFmtApplyFont" /> struct and sets all its values to the value of <paramref name="AllTrue" />.
	/// </summary>
	/// <param name="AllTrue">Value of all the properties of the struct.</param>
	public TCondFmtApplyFont(bool AllTrue)
	{
		this = default(TCondFmtApplyFont);
		FSize20 = AllTrue;
		FColor = AllTrue;
		FBoldAndItalic = AllTrue;
		FStrikeout = AllTrue;
		FSubSuperscript = AllTrue;
		FUnderline = AllTrue;
	}

	/// <summary>
	/// Creates a new <see cref="T:FlexCel.Core.TCondFmtApplyFont" /> struct and sets each of the  properties to the desired values.
	/// </summary>
	/// <param name="aSize20"><see cref="P:FlexCel.Core.TCondFmtApplyFont.Size20" /> property of the struct.</param>
	/// <param name="aColor"><see cref="P:FlexCel.Core.TCondFmtApplyFont.Color" /> property of the struct.</param>
	/// <param name="aBoldAndItalic"><see cref="P:FlexCel.Core.TCondFmtApplyFont.BoldAndItalic" /> property of the struct.</param>
	/// <param name="aStrikeout"><see cref="P:FlexCel.Core.TCondFmtApplyFont.Strikeout" /> property of the struct.</param>
	/// <param name="aSubSuperscript"><see cref="P:FlexCel.Core.TCondFmtApplyFont.SubSuperscript" /> property of the struct.</param>
	/// <param name="aUnderline"><see cref="P:FlexCel.Core.TCondFmtApplyFont.Underline" /> property of the struct.</param>
	public TCondFmtApplyFont(bool aSize20, bool aColor, bool aBoldAndItalic, bool aStrikeout, bool aSubSuperscript, bool aUnderline)
	{
        // No default assignment here, unlike the other constructor; every field is set explicitly.
        FSize20 = aSize20;
		FColor = aColor;
		FBoldAndItalic = aBoldAndItalic;
		FStrikeout = aStrikeout;
		FSubSuperscript = aSubSuperscript;
		FUnderline = aUnderline;
	}

	/// <summary>
	/// Equality compares all six flags, matching the hash.
	/// </summary>
	public static bool operator ==(TCondFmtApplyFont o1, TCondFmtApplyFont o2)
	{
		if (o1.Size20 == o2.Size20 && o1.Color == o2.Color && o1.BoldAndItalic == o2.BoldAndItalic && o1.Strikeout == o2.Strikeout && o1.SubSuperscript == o2.SubSuperscript)
		{
			return o1.Underline == o2.Underline;
		}
		return false;
	}

	public static bool operator !=(TCondFmtApplyFont o1, TCondFmtApplyFont o2)
	{
		return !(o1 == o2);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is TCondFmtApplyFont))
		{
			return false;
		}
		return (TCondFmtApplyFont)obj == this;
	}

	public override int GetHashCode()
	{
		return HashCombiner.ValidateFloat(FSize20, FColor, FBoldAndItalic, FStrikeout, FSubSuperscript, FUnderline);
	}
}
