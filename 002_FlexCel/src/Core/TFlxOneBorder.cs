using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// One side of the border of a cell: its line style and color. It is a value type, so copies are independent.
/// </summary>
public struct TFlxOneBorder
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
	/// True when both sides have the same style and color.
	/// </summary>
	public static bool operator ==(TFlxOneBorder b1, TFlxOneBorder b2)
	{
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
		if (!(obj is TFlxOneBorder)) return false;
		return this == (TFlxOneBorder)obj;
	}

	/// <summary>
	/// Hash of the style and color.
	/// </summary>
	public override int GetHashCode()
	{
		return ((int)Style * 397) ^ Color.GetHashCode();
	}
}
