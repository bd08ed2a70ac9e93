using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Which parts of a cell format follow its parent style. When a part is linked, changing the style changes the cells
/// that use it.
/// </summary>
public class TLinkedStyle : ICloneable
{
	#region Properties
	/// <summary>
	/// When true (the default), the linked parts are worked out from the format: a part is linked when it is the
	/// same as in the parent style. When false the Linked* values are used as they are.
	/// </summary>
	public bool AutomaticChoose { get; set; } = true;

	/// <summary>
	/// The number format follows the style.
	/// </summary>
	public bool LinkedNumericFormat { get; set; } = true;

	/// <summary>
	/// The font follows the style.
	/// </summary>
	public bool LinkedFont { get; set; } = true;

	/// <summary>
	/// The alignment follows the style.
	/// </summary>
	public bool LinkedAlignment { get; set; } = true;

	/// <summary>
	/// The borders follow the style.
	/// </summary>
	public bool LinkedBorder { get; set; } = true;

	/// <summary>
	/// The fill follows the style.
	/// </summary>
	public bool LinkedFill { get; set; } = true;

	/// <summary>
	/// The protection (locked and hidden) follows the style.
	/// </summary>
	public bool LinkedProtection { get; set; } = true;
	#endregion

	#region Copy and compare
	/// <summary>
	/// Copies every value of another instance into this one.
	/// </summary>
	public void Assign(TLinkedStyle source)
	{
		AutomaticChoose = source.AutomaticChoose;
		LinkedNumericFormat = source.LinkedNumericFormat;
		LinkedFont = source.LinkedFont;
		LinkedAlignment = source.LinkedAlignment;
		LinkedBorder = source.LinkedBorder;
		LinkedFill = source.LinkedFill;
		LinkedProtection = source.LinkedProtection;
	}

	/// <summary>
	/// True when other holds the same values. A null other is never the same.
	/// </summary>
	public bool SameData(TLinkedStyle other)
	{
		if (other == null) return false;
		return AutomaticChoose == other.AutomaticChoose && LinkedNumericFormat == other.LinkedNumericFormat
			&& LinkedFont == other.LinkedFont && LinkedAlignment == other.LinkedAlignment && LinkedBorder == other.LinkedBorder
			&& LinkedFill == other.LinkedFill && LinkedProtection == other.LinkedProtection;
	}

	/// <summary>
	/// Returns a copy.
	/// </summary>
	public object Clone()
	{
		return MemberwiseClone();
	}

	/// <summary>
	/// True when obj is a TLinkedStyle with the same values.
	/// </summary>
	public override bool Equals(object obj)
	{
		return SameData(obj as TLinkedStyle);
	}

	/// <summary>
	/// Hash of the values.
	/// </summary>
	public override int GetHashCode()
	{
		int h = AutomaticChoose ? 1 : 0;
		if (LinkedNumericFormat) h |= 2;
		if (LinkedFont) h |= 4;
		if (LinkedAlignment) h |= 8;
		if (LinkedBorder) h |= 16;
		if (LinkedFill) h |= 32;
		if (LinkedProtection) h |= 64;
		return h;
	}
	#endregion
}
