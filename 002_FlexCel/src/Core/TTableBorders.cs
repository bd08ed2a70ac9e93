namespace FlexCel.Core
{
	/// <summary>
	/// Specifies a group of borders that surround an Html table.
	/// </summary>
	public struct TTableBorders
	{
		/// <summary>
		/// Left border of the table.
		/// </summary>
		public TFlxOneBorder Left;

		/// <summary>
		/// Top border of the table.
		/// </summary>
		public TFlxOneBorder Top;

		/// <summary>
		/// Right border of the table.
		/// </summary>
		public TFlxOneBorder Right;

		/// <summary>
		/// Bottom border of the table.
		/// </summary>
		public TFlxOneBorder Bottom;

		/// <summary>
		/// Internal vertical borders.
		/// </summary>
		public TFlxOneBorder InsideVertical;

		/// <summary>
		/// Internal horizontal borders.
		/// </summary>
		public TFlxOneBorder InsideHorizontal;
		
		///<summary>
		/// Initializes all the borders in the cell.
		///</summary>
		public TTableBorders(TFlxOneBorder aLeft, TFlxOneBorder aTop, TFlxOneBorder aRight, TFlxOneBorder aBottom, TFlxOneBorder aInsideVertical, TFlxOneBorder aInsideHorizontal)
		{
			Left = aLeft;
			Top = aTop;
			Right = aRight;
			Bottom = aBottom;
			InsideVertical = aInsideVertical;
			InsideHorizontal = aInsideHorizontal;
		}

		///<summary>
		/// Compare two identical types of struct and determined whether the first one is equal to the second.
		///</summary>
		public static bool operator == (TTableBorders o1, TTableBorders o2)
		{
			// Equal only when all six borders match, inside borders included.
			return o1.Left == o2.Left && o1.Top == o2.Top && o1.Right == o2.Right && o1.Bottom == o2.Bottom &&
				o1.InsideVertical == o2.InsideVertical && o1.InsideHorizontal == o2.InsideHorizontal;

		}

		///<summary>
		/// Compare two identical types of struct and determined whether the first one is different from the second.
		///</summary>
		public static bool operator != (TTableBorders o1, TTableBorders o2)
		{
			return !(o1 == o2);
		}
		
		///<summary>
		/// Indicates whether this instance and a specified TTableBorders are equal.
		///</summary>
		public override bool Equals(object obj)
		{
			if (!(obj is TTableBorders)) return false;
			// Delegates to the == operator so Equals and == always agree.
			return (TTableBorders)obj == this;
		}
		
		///<summary> 
		/// Returns the hash code for this instance.
		///</summary>
		public override int GetHashCode() 
		{
			// The hash combines the same six borders that == compares, so equal values hash alike.
			return HashCombiner.Substitute5(Left.GetHashCode(), Top.GetHashCode(), Right.GetHashCode(), Bottom.GetHashCode(), InsideVertical.GetHashCode(), InsideHorizontal.GetHashCode());
		}
	}
}
