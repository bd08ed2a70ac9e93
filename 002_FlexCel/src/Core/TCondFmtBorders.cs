#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Represents the borders of a Conditional formatting rule.
/// </summary>
/// <threadsafety static="true" instance="false" />
public struct TCondFmtBorders
{
	/// <summary>
	/// Left border of the Conditional Formatting rule.
	/// </summary>
	public TFlxOneBorder Left;

	/// <summary>
	/// Top border of the Conditional Formatting rule.
	/// </summary>
	public TFlxOneBorder Top;

	/// <summary>
	/// Right border of the Conditional Formatting rule.
	/// </summary>
	public TFlxOneBorder Right;

	/// <summary>
	/// Bottom border of the Conditional Formatting rule.
	/// </summary>
	public TFlxOneBorder Bottom;

	/// <summary>
	/// Creates a new <see cref="T:FlexCel.Core.TCondFmtBorders" /> struct and set its properties to the desired values.
	/// </summary>
	/// <param name="aLeft">Left border of the new struct.</param>
	/// <param name="aTop">Top border of the new struct.</param>
	/// <param name="aRight">Right border of the new struct.</param>
	/// <param name="aBottom">Bottom border of the new struct.</param>
	public TCondFmtBorders(TFlxOneBorder aLeft, TFlxOneBorder aTop, TFlxOneBorder aRight, TFlxOneBorder aBottom)
	{
		Left = aLeft;
		Top = aTop;
		Right = aRight;
		Bottom = aBottom;
	}

	/// <summary>
	/// Compares two TCondFmtBorders.
	/// </summary>
	public static bool operator ==(TCondFmtBorders o1, TCondFmtBorders o2)
	{
		// Equality uses the border type's == on each side, and the hash below uses the same four
		// sides.
		if (o1.Left == o2.Left && o1.Top == o2.Top && o1.Right == o2.Right)
		{
			return o1.Bottom == o2.Bottom;
		}
		return false;
	}

	public static bool operator !=(TCondFmtBorders o1, TCondFmtBorders o2)
	{
		return !(o1 == o2);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is TCondFmtBorders))
		{
			return false;
		}
		return (TCondFmtBorders)obj == this;
	}

	public override int GetHashCode()
	{
		return HashCombiner.OnBeginClose(Left.GetHashCode(), Top.GetHashCode(), Right.GetHashCode(), Bottom.GetHashCode());
	}
}
