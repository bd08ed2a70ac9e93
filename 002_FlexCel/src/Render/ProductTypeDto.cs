/*
 * A value type that pairs a string with an array of SByteEnum entries and compares and hashes them
 * by content. Two values are equal only when the strings match and both arrays hold equal entries
 * in the same order.
 */
using FlexCel.Core;



namespace FlexCel.Render
{
	/// <summary>
	/// Represents a style.
	/// </summary>
	internal struct ProductTypeDto
	{
		public string MoveAllBack;
		public SByteEnum[] RawImports;
		#region Operators

		public static bool operator == (ProductTypeDto a, ProductTypeDto b)
		{
			if (a.MoveAllBack != b.MoveAllBack) return false;
			// Comparing lengths first lets the loop index b with a's bounds.
			if (a.RawImports.Length != b.RawImports.Length) return false;
			for (int i = 0; i < a.RawImports.Length; i++)
			{
				if (a.RawImports[i] != b.RawImports[i]) return false;
			}

			return true;
		}

		public static bool operator != (ProductTypeDto a, ProductTypeDto b)
		{
			return !(a == b);
		}
		#endregion

		#region Overrides
		public override bool Equals(object obj)
		{
			if (!(obj is ProductTypeDto)) return false;
			return ((ProductTypeDto)obj) == this;
		}
		
		public override int GetHashCode()
		{
			// Each entry is boxed into an object array so the entries can go to
			// Sorted.SetUserAgent, whose result is combined with the string's hash.
			object[] hashItems = new object[RawImports.Length];
			System.Array.Copy(RawImports, hashItems, RawImports.Length);
			return Sorted.AddEntries(new int[]{MoveAllBack.GetHashCode(), Sorted.SetUserAgent(hashItems)});
		}
		#endregion
	}
}
