using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// One side of the border of a cell: its line style and color. Sides compare by value.
/// </summary>
public class TFlxOneBorder : ICloneable
{
	/// <summary>
	/// Line style.
	/// </summary>
	public TFlxBorderStyle Style;

	/// <summary>
	/// Line color.
	/// </summary>
	public TExcelColor Color;

	/// <summary>
	/// Creates a border side.
	/// </summary>
	public TFlxOneBorder(TFlxBorderStyle aStyle, TExcelColor aColor)
	{
		Style = aStyle;
		Color = aColor;
	}

	/// <summary>
	/// Returns a copy.
	/// </summary>
	public object Clone()
	{
		return MemberwiseClone();
	}

	/// <summary>
	/// True when both sides have the same style and color, or both are null.
	/// </summary>
	public static bool operator ==(TFlxOneBorder b1, TFlxOneBorder b2)
	{
		if (object.ReferenceEquals(b1, b2)) return true;
		if ((object)b1 == null || (object)b2 == null) return false;
		return b1.Style == b2.Style && b1.Color == b2.Color;
	}

	/// <summary>
	/// True when the sides differ in style or color.
	/// </summary>
	public static bool operator !=(TFlxOneBorder b1, TFlxOneBorder b2)
	{
		return !(b1 == b2);
	}

	/// <summary>
	/// True when obj is a border side with the same style and color.
	/// </summary>
	public override bool Equals(object obj)
	{
		return this == (obj as TFlxOneBorder);
	}

	/// <summary>
	/// Hash of the style and color.
	/// </summary>
	public override int GetHashCode()
	{
		return ((int)Style * 397) ^ Color.GetHashCode();
	}
}
