#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Defines how a cell font should look.
/// </summary>
public struct TCondFmtFont
{
	/// <summary>
	/// Sets the size of the font in 20th of a point. That is, if size20 = 300 then the font size is 15pt.
	/// </summary>
	/// <remarks>
	/// If Size20 = -1 this setting is ignored.
	/// </remarks>
	public int Size20;

	/// <summary>
	/// Color of the font.
	/// </summary>
	public TExcelColor Color;

	/// <summary>
	/// Can be used to make the font bold and/or italic.
	/// </summary>
	public TFlxFontStyles Style;

	/// <summary>
	/// Underline style of the cell.
	/// </summary>
	public TFlxUnderline Underline;

	/// <summary>
	/// Creates a new <see cref="T:FlexCel.Core.TCondFmtFont" /> value.
	/// </summary>
	/// <param name="aSize20">Size of the font in 20th of a point. That is, if size20 = 300 then the font size is 15pt.  If Size20 = -1 this setting is ignored.</param>
	/// <param name="aColor">Color of the font.</param>
	/// <param name="aStyle">Can be used to make the font bold and/or italic.</param>
	/// <param name="aUnderline">Underline style of the cell.</param>
	public TCondFmtFont(int aSize20, TExcelColor aColor, TFlxFontStyles aStyle, TFlxUnderline aUnderline)
	{
		Size20 = aSize20;
		Color = aColor;
		Style = aStyle;
		Underline = aUnderline;
	}

	public static bool operator ==(TCondFmtFont o1, TCondFmtFont o2)
	{
		// Color is compared with the colour type's == operator. A Size20 of -1 is compared as a
		// value like any other.
		if (o1.Size20 == o2.Size20 && o1.Color == o2.Color && o1.Style == o2.Style)
		{
			return o1.Underline == o2.Underline;
		}
		return false;
	}

	public static bool operator !=(TCondFmtFont o1, TCondFmtFont o2)
	{
		return !(o1 == o2);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is TCondFmtFont))
		{
			return false;
		}
		return (TCondFmtFont)obj == this;
	}

	public override int GetHashCode()
	{
		// Hash uses the same four fields as ==.
		return HashCombiner.ValidateFloat(Size20, Color, Style, Underline);
	}
}
