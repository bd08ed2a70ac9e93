using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// The borders of a cell: the four sides, the diagonal line and which diagonals are drawn. Borders are copied
/// with <see cref="Clone"/> (a deep copy) and compared by value.
/// </summary>
public class TFlxBorders : ICloneable
{
	#region Fields
	/// <summary>
	/// Left side.
	/// </summary>
	public TFlxOneBorder Left;

	/// <summary>
	/// Right side.
	/// </summary>
	public TFlxOneBorder Right;

	/// <summary>
	/// Top side.
	/// </summary>
	public TFlxOneBorder Top;

	/// <summary>
	/// Bottom side.
	/// </summary>
	public TFlxOneBorder Bottom;

	/// <summary>
	/// Style and color of the diagonal lines.
	/// </summary>
	public TFlxOneBorder Diagonal;

	/// <summary>
	/// Which diagonal lines are drawn.
	/// </summary>
	public TFlxDiagonalBorder DiagonalStyle;
	#endregion

	/// <summary>
	/// Creates borders with no lines.
	/// </summary>
	public TFlxBorders()
	{
		Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
		Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
		Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
		Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
		Diagonal = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
		DiagonalStyle = TFlxDiagonalBorder.None;
	}

	/// <summary>
	/// Sets the four sides (not the diagonal) to the same style and color.
	/// </summary>
	public void SetAllBorders(TFlxBorderStyle aStyle, TExcelColor aColor)
	{
		Left = new TFlxOneBorder(aStyle, aColor);
		Right = new TFlxOneBorder(aStyle, aColor);
		Top = new TFlxOneBorder(aStyle, aColor);
		Bottom = new TFlxOneBorder(aStyle, aColor);
	}

	/// <summary>
	/// True when some side or diagonal has a line.
	/// </summary>
	public bool HasBorders
	{
		get
		{
			return HasLine(Left) || HasLine(Right) || HasLine(Top) || HasLine(Bottom)
				|| (DiagonalStyle != TFlxDiagonalBorder.None && HasLine(Diagonal));
		}
	}

	private static bool HasLine(TFlxOneBorder b)
	{
		return b != null && b.Style != TFlxBorderStyle.None;
	}

	/// <summary>
	/// Returns a copy with its own sides.
	/// </summary>
	public object Clone()
	{
		TFlxBorders Result = (TFlxBorders)MemberwiseClone();
		if (Left != null) Result.Left = (TFlxOneBorder)Left.Clone();
		if (Right != null) Result.Right = (TFlxOneBorder)Right.Clone();
		if (Top != null) Result.Top = (TFlxOneBorder)Top.Clone();
		if (Bottom != null) Result.Bottom = (TFlxOneBorder)Bottom.Clone();
		if (Diagonal != null) Result.Diagonal = (TFlxOneBorder)Diagonal.Clone();
		return Result;
	}

	/// <summary>
	/// True when obj has the same sides, diagonal and diagonal style.
	/// </summary>
	public override bool Equals(object obj)
	{
		TFlxBorders b = obj as TFlxBorders;
		if (b == null) return false;
		return Left == b.Left && Right == b.Right && Top == b.Top && Bottom == b.Bottom
			&& Diagonal == b.Diagonal && DiagonalStyle == b.DiagonalStyle;
	}

	/// <summary>
	/// Hash of the sides.
	/// </summary>
	public override int GetHashCode()
	{
		unchecked
		{
			int h = Hash(Left);
			h = h * 397 ^ Hash(Right);
			h = h * 397 ^ Hash(Top);
			h = h * 397 ^ Hash(Bottom);
			h = h * 397 ^ Hash(Diagonal);
			return h * 397 ^ (int)DiagonalStyle;
		}
	}

	private static int Hash(TFlxOneBorder b)
	{
		return b == null ? 0 : b.GetHashCode();
	}
}
