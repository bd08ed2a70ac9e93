using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// The format of a cell or a style: font, borders, fill, number format, alignment and protection. Formats are copied
/// with <see cref="Clone"/> (a deep copy) and compared by value.
/// </summary>
public class TFlxFormat : ICloneable
{
	#region Fields
	/// <summary>
	/// Font of the cell.
	/// </summary>
	public TFlxFont Font;

	/// <summary>
	/// Borders of the cell.
	/// </summary>
	public TFlxBorders Borders;

	/// <summary>
	/// Number format, as "0.00" or "dd/mm/yyyy". Empty for the general format.
	/// </summary>
	public string Format;

	/// <summary>
	/// Fill of the cell.
	/// </summary>
	public TFlxFillPattern FillPattern;

	/// <summary>
	/// Horizontal alignment.
	/// </summary>
	public THFlxAlignment HAlignment;

	/// <summary>
	/// Vertical alignment.
	/// </summary>
	public TVFlxAlignment VAlignment;

	/// <summary>
	/// The cell can't be changed when the sheet is protected.
	/// </summary>
	public bool Locked;

	/// <summary>
	/// The formula of the cell is hidden when the sheet is protected.
	/// </summary>
	public bool Hidden;

	/// <summary>
	/// Name of the style this format is based on. Null means the Normal style.
	/// </summary>
	public string ParentStyle;

	/// <summary>
	/// Which parts of this format follow <see cref="ParentStyle"/>.
	/// </summary>
	public TLinkedStyle LinkedStyle;

	/// <summary>
	/// The text wraps to more lines when it doesn't fit the cell.
	/// </summary>
	public bool WrapText;

	/// <summary>
	/// The text shrinks to fit the cell.
	/// </summary>
	public bool ShrinkToFit;

	/// <summary>
	/// Rotation of the text: 0 to 90 are degrees counterclockwise, 91 to 180 are 1 to 90 degrees clockwise and
	/// 255 is vertical text.
	/// </summary>
	public int Rotation;

	/// <summary>
	/// Indentation of the text, in steps of about the width of a character.
	/// </summary>
	public byte Indent;

	/// <summary>
	/// Reading order of the text.
	/// </summary>
	public TFlxReadingOrder ReadingOrder;

	/// <summary>
	/// The cell was written with a Lotus 1-2-3 prefix character.
	/// </summary>
	public bool Lotus123Prefix;

	/// <summary>
	/// True when this is the format of a style, false when it is the format of a cell.
	/// </summary>
	public bool IsStyle;
	#endregion

	#region Constructors
	/// <summary>
	/// Creates a format with the default font, no borders, no fill, general number format and locked cells.
	/// </summary>
	public TFlxFormat()
	{
		Font = new TFlxFont();
		Borders = new TFlxBorders();
		Format = String.Empty;
		FillPattern.Pattern = TFlxPatternStyle.None;
		FillPattern.FgColor = TExcelColor.Automatic;
		FillPattern.BgColor = TExcelColor.Automatic;
		HAlignment = THFlxAlignment.general;
		VAlignment = TVFlxAlignment.bottom;
		Locked = true;
		LinkedStyle = new TLinkedStyle();
		ReadingOrder = TFlxReadingOrder.Context;
	}

	/// <summary>
	/// Creates the default cell format of an Excel 2007 or newer file: the minor (body) font of the theme at
	/// 11 points, with the dark text color of the theme.
	/// </summary>
	public static TFlxFormat CreateStandard2007()
	{
		TFlxFormat Result = new TFlxFormat();
		Result.Font = new TFlxFont("Calibri", 220, TExcelColor.FromTheme(TThemeColor.Foreground1, 0), TFlxFontStyles.None, TFlxUnderline.None, 2, 0, TFontScheme.Minor);
		return Result;
	}
	#endregion

	#region Properties
	/// <summary>
	/// <see cref="ParentStyle"/>, or the name of the Normal style when it is null.
	/// </summary>
	public string NotNullParentStyle => ParentStyle ?? NormalStyleName;

	/// <summary>
	/// True when the text of the cell goes to more than one line: when <see cref="WrapText"/> is set, or when the
	/// horizontal or vertical alignment is justify or distributed, which wrap the text too.
	/// </summary>
	public bool WillWrap => WrapText || HAlignment == THFlxAlignment.justify || HAlignment == THFlxAlignment.distributed
		|| VAlignment == TVFlxAlignment.justify || VAlignment == TVFlxAlignment.distributed;

	/// <summary>
	/// Name of the style that formats are based on when they name none.
	/// </summary>
	public const string NormalStyleName = "Normal";
	#endregion

	#region Copy and compare
	/// <summary>
	/// Returns a copy with its own font, borders and linked style.
	/// </summary>
	public object Clone()
	{
		TFlxFormat Result = (TFlxFormat)MemberwiseClone();
		if (Font != null) Result.Font = (TFlxFont)Font.Clone();
		if (Borders != null) Result.Borders = (TFlxBorders)Borders.Clone();
		if (LinkedStyle != null) Result.LinkedStyle = (TLinkedStyle)LinkedStyle.Clone();
		return Result;
	}

	/// <summary>
	/// True when obj is a format with the same parts.
	/// </summary>
	public override bool Equals(object obj)
	{
		TFlxFormat f = obj as TFlxFormat;
		if (f == null) return false;
		return object.Equals(Font, f.Font) && object.Equals(Borders, f.Borders) && String.Equals(Format ?? String.Empty, f.Format ?? String.Empty)
			&& FillPattern == f.FillPattern && HAlignment == f.HAlignment && VAlignment == f.VAlignment
			&& Locked == f.Locked && Hidden == f.Hidden && NotNullParentStyle == f.NotNullParentStyle && object.Equals(LinkedStyle, f.LinkedStyle)
			&& WrapText == f.WrapText && ShrinkToFit == f.ShrinkToFit && Rotation == f.Rotation && Indent == f.Indent
			&& ReadingOrder == f.ReadingOrder && Lotus123Prefix == f.Lotus123Prefix && IsStyle == f.IsStyle;
	}

	/// <summary>
	/// Hash of the main parts.
	/// </summary>
	public override int GetHashCode()
	{
		unchecked
		{
			int h = Font == null ? 0 : Font.GetHashCode();
			h = h * 397 ^ (Borders == null ? 0 : Borders.GetHashCode());
			h = h * 397 ^ (Format ?? String.Empty).GetHashCode();
			h = h * 397 ^ FillPattern.GetHashCode();
			h = h * 397 ^ ((int)HAlignment << 4 | (int)VAlignment);
			return h * 397 ^ Rotation;
		}
	}
	#endregion

	#region Copy between workbooks
	/// <summary>
	/// Prepares a format read from sourceWorkbook to be added to destWorkbook: colors given as an
	/// index into the source palette become the colors that palette shows, so the format looks the
	/// same under the palette of the other workbook.
	/// </summary>
	internal void Dependencies(ExcelFile sourceWorkbook, ExcelFile destWorkbook)
	{
		if (sourceWorkbook == null || ReferenceEquals(sourceWorkbook, destWorkbook)) return;

		if (Font != null) Font.Color = ResolveIndexedColor(sourceWorkbook, Font.Color);
		if (Borders != null)
		{
			ResolveIndexedColor(sourceWorkbook, Borders.Left);
			ResolveIndexedColor(sourceWorkbook, Borders.Right);
			ResolveIndexedColor(sourceWorkbook, Borders.Top);
			ResolveIndexedColor(sourceWorkbook, Borders.Bottom);
			ResolveIndexedColor(sourceWorkbook, Borders.Diagonal);
		}
		FillPattern.FgColor = ResolveIndexedColor(sourceWorkbook, FillPattern.FgColor);
		FillPattern.BgColor = ResolveIndexedColor(sourceWorkbook, FillPattern.BgColor);
	}

	private static void ResolveIndexedColor(IFlexCelPalette palette, TFlxOneBorder border)
	{
		if (border != null) border.Color = ResolveIndexedColor(palette, border.Color);
	}

	private static TExcelColor ResolveIndexedColor(IFlexCelPalette palette, TExcelColor color)
	{
		if (color.ColorType != TColorType.Indexed) return color;
		return color.ToColor(palette);
	}
	#endregion
}
