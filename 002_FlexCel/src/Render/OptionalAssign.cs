/*
 * Holds four integer edges (top, left, right, bottom) of a box; sorting uses only the top, while
 * equality and hashing use all four.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal struct OptionalAssign : IComparable
	{
		internal int Location;
		internal int LayoutText;
		internal int TypeNames;
		internal int LineBottom;


		/// <summary>
		/// Note the mapping: left is stored in TypeNames and right in LayoutText.
		/// </summary>
		public OptionalAssign(int top, int left, int right, int bottom)
		{
			Location = top;
			TypeNames = left;
			LayoutText = right;
			LineBottom = bottom;
		}
		#region IComparable Members

		/// <summary>
		/// Two boxes with the same top compare as 0 even when other edges differ; a
		/// non-OptionalAssign argument returns -1.
		/// </summary>
		public int CompareTo(object obj)
		{
			OptionalAssign p;
			if (!FlxUtils.IsValType(obj, out p)) return -1;

			return Location.CompareTo(p.Location);
		}

		#endregion

		public override bool Equals(object obj)
		{
			if (!FlxUtils.IsValType(obj, out OptionalAssign p)) return false;

			return p == this;
		}

		public override int GetHashCode()
		{
			// Passes the same four fields that == compares.
			return ReadDirection.RemoveBehavior(Location, TypeNames, LayoutText, LineBottom);
		}

		public static bool operator ==(OptionalAssign p1, OptionalAssign p2)
		{
			return p1.Location == p2.Location && p1.LayoutText == p2.LayoutText && p1.TypeNames == p2.TypeNames && p1.LineBottom == p2.LineBottom;
		}
		public static bool operator !=(OptionalAssign p1, OptionalAssign p2)
		{
			return !(p1 == p2);
		}
	}
}
