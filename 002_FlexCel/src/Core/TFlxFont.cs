using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// A font of a cell or a run of rich text. Fonts are copied with <see cref="Clone"/> and compared by value.
/// </summary>
public class TFlxFont : ICloneable
{
	#region Fields
	private string FName;
	private int FSize20;
	private TExcelColor FColor;
	private TFlxFontStyles FStyle;
	private TFlxUnderline FUnderline;
	private byte FFamily;
	private byte FCharSet;
	private TFontScheme FScheme;
	#endregion

	#region Constructors
	/// <summary>
	/// Creates the default font: Arial, 10 points, automatic color.
	/// </summary>
	public TFlxFont() : this("Arial", 200, TExcelColor.Automatic, TFlxFontStyles.None, TFlxUnderline.None, 0, 0, TFontScheme.None)
	{
	}

	/// <summary>
	/// Creates a font with a name, a size in twentieths of a point and a color.
	/// </summary>
	public TFlxFont(string aName, int aSize20, TExcelColor aColor) : this(aName, aSize20, aColor, TFlxFontStyles.None, TFlxUnderline.None, 0, 0, TFontScheme.None)
	{
	}

	/// <summary>
	/// Creates a font with all its parts.
	/// </summary>
	public TFlxFont(string aName, int aSize20, TExcelColor aColor, TFlxFontStyles aStyle, TFlxUnderline aUnderline, byte aFamily, byte aCharSet, TFontScheme aScheme)
	{
		FName = aName;
		FSize20 = aSize20;
		FColor = aColor;
		FStyle = aStyle;
		FUnderline = aUnderline;
		FFamily = aFamily;
		FCharSet = aCharSet;
		FScheme = aScheme;
	}
	#endregion

	#region Properties
	/// <summary>
	/// Name of the font, as "Arial".
	/// </summary>
	public string Name { get { return FName; } set { FName = value; } }

	/// <summary>
	/// Size of the font in twentieths of a point (200 is 10 points).
	/// </summary>
	public int Size20 { get { return FSize20; } set { FSize20 = value; } }

	/// <summary>
	/// Color of the font.
	/// </summary>
	public TExcelColor Color { get { return FColor; } set { FColor = value; } }

	/// <summary>
	/// Styles of the font, such as bold or italic.
	/// </summary>
	public TFlxFontStyles Style { get { return FStyle; } set { FStyle = value; } }

	/// <summary>
	/// Underline of the font.
	/// </summary>
	public TFlxUnderline Underline { get { return FUnderline; } set { FUnderline = value; } }

	/// <summary>
	/// Font family (0 for none, 1 roman, 2 swiss, 3 modern, 4 script, 5 decorative).
	/// </summary>
	public byte Family { get { return FFamily; } set { FFamily = value; } }

	/// <summary>
	/// Character set of the font.
	/// </summary>
	public byte CharSet { get { return FCharSet; } set { FCharSet = value; } }

	/// <summary>
	/// Theme font that this font follows.
	/// </summary>
	public TFontScheme Scheme { get { return FScheme; } set { FScheme = value; } }
	#endregion

	#region Copy and compare
	/// <summary>
	/// Returns a copy of the font.
	/// </summary>
	public object Clone()
	{
		return MemberwiseClone();
	}

	/// <summary>
	/// Copies every part of another font into this one.
	/// </summary>
	public void CopyFrom(TFlxFont aFont)
	{
		FName = aFont.FName;
		FSize20 = aFont.FSize20;
		FColor = aFont.FColor;
		FStyle = aFont.FStyle;
		FUnderline = aFont.FUnderline;
		FFamily = aFont.FFamily;
		FCharSet = aFont.FCharSet;
		FScheme = aFont.FScheme;
	}

	/// <summary>
	/// Copies every part of this font into another one.
	/// </summary>
	public void CopyTo(TFlxFont aFont)
	{
		aFont.CopyFrom(this);
	}

	/// <summary>
	/// True when obj is a font with the same parts. Names are compared ignoring case, as Excel does.
	/// </summary>
	public override bool Equals(object obj)
	{
		TFlxFont f = obj as TFlxFont;
		if (f == null) return false;
		return String.Equals(FName, f.FName, StringComparison.OrdinalIgnoreCase) && FSize20 == f.FSize20 && FColor == f.FColor
			&& FStyle == f.FStyle && FUnderline == f.FUnderline && FFamily == f.FFamily && FCharSet == f.FCharSet && FScheme == f.FScheme;
	}

	/// <summary>
	/// Hash of the parts.
	/// </summary>
	public override int GetHashCode()
	{
		unchecked
		{
			int h = FName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(FName);
			h = h * 397 ^ FSize20;
			h = h * 397 ^ FColor.GetHashCode();
			h = h * 397 ^ (int)FStyle;
			return h * 397 ^ (int)FUnderline;
		}
	}
	#endregion
}
