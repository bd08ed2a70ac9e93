using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Fill of a cell: its pattern, the pattern (foreground) and background colors, and the gradient when the pattern is
/// <see cref="TFlxPatternStyle.Gradient"/>. It is a value type; only the gradient is shared by copies.
/// </summary>
public struct TFlxFillPattern
{
	/// <summary>
	/// Pattern of the fill.
	/// </summary>
	public TFlxPatternStyle Pattern;

	/// <summary>
	/// Color of the pattern. For a solid fill this is the fill color.
	/// </summary>
	public TExcelColor FgColor;

	/// <summary>
	/// Background color of the pattern.
	/// </summary>
	public TExcelColor BgColor;

	/// <summary>
	/// Gradient of the fill, used when <see cref="Pattern"/> is Gradient. Null for other patterns.
	/// </summary>
	public TExcelGradient Gradient;

	/// <summary>
	/// Returns a copy of the fill.
	/// </summary>
	public TFlxFillPattern Clone()
	{
		return this;
	}

	/// <summary>
	/// True when both fills have the same pattern, colors and gradient.
	/// </summary>
	public static bool operator ==(TFlxFillPattern f1, TFlxFillPattern f2)
	{
		return f1.Pattern == f2.Pattern && f1.FgColor == f2.FgColor && f1.BgColor == f2.BgColor && object.Equals(f1.Gradient, f2.Gradient);
	}

	/// <summary>
	/// True when the fills differ.
	/// </summary>
	public static bool operator !=(TFlxFillPattern f1, TFlxFillPattern f2)
	{
		return !(f1 == f2);
	}

	/// <summary>
	/// True when obj is a fill equal to this one.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (!(obj is TFlxFillPattern)) return false;
		return this == (TFlxFillPattern)obj;
	}

	/// <summary>
	/// Hash of the pattern and colors.
	/// </summary>
	public override int GetHashCode()
	{
		unchecked
		{
			return (((int)Pattern * 397) ^ FgColor.GetHashCode()) * 397 ^ BgColor.GetHashCode();
		}
	}
}
