using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// The format that a standard conditional format rule (cell value, formula, top N, text...) applies to the cells
/// where it is true. Each Apply* value says which parts of the format are applied; the rest of the cell format
/// stays as it is.
/// </summary>
///<seealso cref="TConditionalFormatDef"/>
///<seealso cref="TConditionalFormatDefDataBar"/>
///<seealso cref="TConditionalFormatDefColorScale"/>
///<seealso cref="TConditionalFormatDefIconSet"/>
public class TConditionalFormatDefStandard : TConditionalFormatDef
{
	#region Fields
	/// <summary>
	/// Which parts of <see cref="Font"/> are applied.
	/// </summary>
	public TCondFmtApplyFont ApplyFont;

	/// <summary>
	/// Font parts to apply.
	/// </summary>
	public TCondFmtFont Font;

	/// <summary>
	/// Which sides of <see cref="Borders"/> are applied.
	/// </summary>
	public TCondFmtApplyBorders ApplyBorders;

	/// <summary>
	/// Borders to apply.
	/// </summary>
	public TCondFmtBorders Borders;

	/// <summary>
	/// Which parts of <see cref="Fill"/> are applied.
	/// </summary>
	public TCondFmtApplyFill ApplyFill;

	/// <summary>
	/// Fill to apply.
	/// </summary>
	public TFlxFillPattern Fill;

	/// <summary>
	/// True when <see cref="NumericFormat"/> is applied.
	/// </summary>
	public bool ApplyNumericFormat;

	/// <summary>
	/// Number format to apply, as "0.00".
	/// </summary>
	public string NumericFormat;
	#endregion

	#region Blocks
	/// <summary>
	/// Some part of the font is applied.
	/// </summary>
	public bool HasFontBlock => !ApplyFont.IsEmpty;

	/// <summary>
	/// Some side of the borders is applied.
	/// </summary>
	public bool HasBorderBlock => !ApplyBorders.IsEmpty;

	/// <summary>
	/// Some part of the fill is applied.
	/// </summary>
	public bool HasPatternBlock => !ApplyFill.IsEmpty;

	/// <summary>
	/// The rule applies some format.
	/// </summary>
	public bool HasFormat => HasFontBlock || HasBorderBlock || HasPatternBlock || ApplyNumericFormat;

	/// <summary>
	/// The left border is applied. Same as <see cref="ApplyBorders"/>.Left.
	/// </summary>
	public bool ApplyBorderLeft
	{
		get { return ApplyBorders.Left; }
		set { ApplyBorders.Left = value; }
	}

	/// <summary>
	/// The right border is applied. Same as <see cref="ApplyBorders"/>.Right.
	/// </summary>
	public bool ApplyBorderRight
	{
		get { return ApplyBorders.Right; }
		set { ApplyBorders.Right = value; }
	}

	/// <summary>
	/// The top border is applied. Same as <see cref="ApplyBorders"/>.Top.
	/// </summary>
	public bool ApplyBorderTop
	{
		get { return ApplyBorders.Top; }
		set { ApplyBorders.Top = value; }
	}

	/// <summary>
	/// The bottom border is applied. Same as <see cref="ApplyBorders"/>.Bottom.
	/// </summary>
	public bool ApplyBorderBottom
	{
		get { return ApplyBorders.Bottom; }
		set { ApplyBorders.Bottom = value; }
	}

	/// <summary>
	/// The fill pattern is applied. Same as <see cref="ApplyFill"/>.Pattern.
	/// </summary>
	public bool ApplyPatternStyle
	{
		get { return ApplyFill.Pattern; }
		set { ApplyFill.Pattern = value; }
	}

	/// <summary>
	/// The pattern color of the fill is applied. Same as <see cref="ApplyFill"/>.FgColor.
	/// </summary>
	public bool ApplyPatternFg
	{
		get { return ApplyFill.FgColor; }
		set { ApplyFill.FgColor = value; }
	}

	/// <summary>
	/// The background color of the fill is applied. Same as <see cref="ApplyFill"/>.BgColor.
	/// </summary>
	public bool ApplyPatternBg
	{
		get { return ApplyFill.BgColor; }
		set { ApplyFill.BgColor = value; }
	}

	/// <summary>
	/// The font size is applied. Same as <see cref="ApplyFont"/>.Size20.
	/// </summary>
	public bool ApplyFontSize20
	{
		get { return ApplyFont.Size20; }
		set { ApplyFont.Size20 = value; }
	}

	/// <summary>
	/// The font color is applied. Same as <see cref="ApplyFont"/>.Color.
	/// </summary>
	public bool ApplyFontColor
	{
		get { return ApplyFont.Color; }
		set { ApplyFont.Color = value; }
	}

	/// <summary>
	/// Bold and italic are applied. Same as <see cref="ApplyFont"/>.BoldAndItalic.
	/// </summary>
	public bool ApplyFontStyleBoldAndItalic
	{
		get { return ApplyFont.BoldAndItalic; }
		set { ApplyFont.BoldAndItalic = value; }
	}

	/// <summary>
	/// Strike out is applied. Same as <see cref="ApplyFont"/>.Strikeout.
	/// </summary>
	public bool ApplyFontStyleStrikeout
	{
		get { return ApplyFont.Strikeout; }
		set { ApplyFont.Strikeout = value; }
	}

	/// <summary>
	/// Subscript and superscript are applied. Same as <see cref="ApplyFont"/>.SubSuperscript.
	/// </summary>
	public bool ApplyFontStyleSubSuperscript
	{
		get { return ApplyFont.SubSuperscript; }
		set { ApplyFont.SubSuperscript = value; }
	}

	/// <summary>
	/// The underline is applied. Same as <see cref="ApplyFont"/>.Underline.
	/// </summary>
	public bool ApplyFontUnderline
	{
		get { return ApplyFont.Underline; }
		set { ApplyFont.Underline = value; }
	}

	/// <summary>
	/// Font size to apply, in twentieths of a point. Same as <see cref="Font"/>.Size20.
	/// </summary>
	public int FontSize20
	{
		get { return Font.Size20; }
		set { Font.Size20 = value; }
	}

	/// <summary>
	/// Font color to apply. Same as <see cref="Font"/>.Color.
	/// </summary>
	public TExcelColor FontColor
	{
		get { return Font.Color; }
		set { Font.Color = value; }
	}

	/// <summary>
	/// Font styles to apply. Same as <see cref="Font"/>.Style.
	/// </summary>
	public TFlxFontStyles FontStyle
	{
		get { return Font.Style; }
		set { Font.Style = value; }
	}

	/// <summary>
	/// Underline to apply. Same as <see cref="Font"/>.Underline.
	/// </summary>
	public TFlxUnderline FontUnderline
	{
		get { return Font.Underline; }
		set { Font.Underline = value; }
	}

	/// <summary>
	/// Left border to apply. Same as <see cref="Borders"/>.Left.
	/// </summary>
	public TFlxOneBorder BorderLeft
	{
		get { return Borders.Left; }
		set { Borders.Left = value; }
	}

	/// <summary>
	/// Right border to apply. Same as <see cref="Borders"/>.Right.
	/// </summary>
	public TFlxOneBorder BorderRight
	{
		get { return Borders.Right; }
		set { Borders.Right = value; }
	}

	/// <summary>
	/// Top border to apply. Same as <see cref="Borders"/>.Top.
	/// </summary>
	public TFlxOneBorder BorderTop
	{
		get { return Borders.Top; }
		set { Borders.Top = value; }
	}

	/// <summary>
	/// Bottom border to apply. Same as <see cref="Borders"/>.Bottom.
	/// </summary>
	public TFlxOneBorder BorderBottom
	{
		get { return Borders.Bottom; }
		set { Borders.Bottom = value; }
	}

	/// <summary>
	/// Fill pattern to apply. Same as <see cref="Fill"/>.Pattern.
	/// </summary>
	public TFlxPatternStyle PatternStyle
	{
		get { return Fill.Pattern; }
		set { Fill.Pattern = value; }
	}

	/// <summary>
	/// Pattern color of the fill to apply. Same as <see cref="Fill"/>.FgColor.
	/// </summary>
	public TExcelColor PatternFgColor
	{
		get { return Fill.FgColor; }
		set { Fill.FgColor = value; }
	}

	/// <summary>
	/// Background color of the fill to apply. Same as <see cref="Fill"/>.BgColor.
	/// </summary>
	public TExcelColor PatternBgColor
	{
		get { return Fill.BgColor; }
		set { Fill.BgColor = value; }
	}
	#endregion

	#region Validation, copy and compare
	/// <summary>
	/// A standard format has no invalid combination: every mix of applied parts is a valid format.
	/// </summary>
	public override CondFmtError CheckIsValid()
	{
		return CondFmtError.NoError;
	}

	/// <summary>
	/// Creates a copy of this definition. Every part is a value, so the copy is independent except for the
	/// border sides, which are copied too.
	/// </summary>
	public override TConditionalFormatDef Clone()
	{
		TConditionalFormatDefStandard Result = (TConditionalFormatDefStandard)MemberwiseClone();
		Result.Borders = new TCondFmtBorders(CloneSide(Borders.Left), CloneSide(Borders.Top), CloneSide(Borders.Right), CloneSide(Borders.Bottom));
		return Result;
	}

	private static TFlxOneBorder CloneSide(TFlxOneBorder b)
	{
		return b == null ? null : (TFlxOneBorder)b.Clone();
	}

	/// <summary>
	/// True when obj is a standard definition that applies the same parts with the same values. Parts that are not
	/// applied are not compared.
	/// </summary>
	public override bool Equals(object obj)
	{
		TConditionalFormatDefStandard o = obj as TConditionalFormatDefStandard;
		if (o == null) return false;
		if (ApplyFont != o.ApplyFont || (HasFontBlock && Font != o.Font)) return false;
		if (ApplyBorders != o.ApplyBorders || (HasBorderBlock && Borders != o.Borders)) return false;
		if (ApplyFill != o.ApplyFill || (HasPatternBlock && Fill != o.Fill)) return false;
		if (ApplyNumericFormat != o.ApplyNumericFormat || (ApplyNumericFormat && NumericFormat != o.NumericFormat)) return false;
		return true;
	}

	/// <summary>
	/// Hash of the applied parts.
	/// </summary>
	public override int GetHashCode()
	{
		unchecked
		{
			int h = ApplyFont.GetHashCode();
			h = h * 397 ^ ApplyBorders.GetHashCode();
			h = h * 397 ^ ApplyFill.GetHashCode();
			if (HasFontBlock) h = h * 397 ^ Font.GetHashCode();
			if (HasPatternBlock) h = h * 397 ^ Fill.GetHashCode();
			if (ApplyNumericFormat && NumericFormat != null) h = h * 397 ^ NumericFormat.GetHashCode();
			return h;
		}
	}
	#endregion
}
