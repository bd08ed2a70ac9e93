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
	/// The left border is applied.
	/// </summary>
	public bool ApplyBorderLeft => ApplyBorders.Left;

	/// <summary>
	/// The right border is applied.
	/// </summary>
	public bool ApplyBorderRight => ApplyBorders.Right;

	/// <summary>
	/// The top border is applied.
	/// </summary>
	public bool ApplyBorderTop => ApplyBorders.Top;

	/// <summary>
	/// The bottom border is applied.
	/// </summary>
	public bool ApplyBorderBottom => ApplyBorders.Bottom;

	/// <summary>
	/// The fill pattern is applied.
	/// </summary>
	public bool ApplyPatternStyle => ApplyFill.Pattern;

	/// <summary>
	/// The pattern color of the fill is applied.
	/// </summary>
	public bool ApplyPatternFg => ApplyFill.FgColor;

	/// <summary>
	/// The background color of the fill is applied.
	/// </summary>
	public bool ApplyPatternBg => ApplyFill.BgColor;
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
