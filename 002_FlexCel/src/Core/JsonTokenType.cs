namespace FlexCel.Core
{
	/// <summary>
	/// Byte-array comparer usable as both a dictionary key comparer and a sort comparer.
	/// </summary>
	internal class JsonTokenType : System.Collections.Generic.EqualityComparer<byte[]>, System.Collections.Generic.IComparer<byte[]>
	{
		public override bool Equals(byte[] x, byte[] y)
		{
			if (x == null)
			{
				return y == null;
			}
			else
			{
				// A non-null x against a null y returns false here, matching the null handling in
				// Compare.
				if (y == null) return false;
			}

			return FlxUtils.CompareMem(x, y);
		}

		public override int GetHashCode(byte[] obj)
		{
			int hash = 0;
			for (int i = 0; i < obj.Length; i++)
				hash = (hash * 31) ^ obj[i];
			return hash;
		}

		public int Compare(byte[] x, byte[] y)
		{
			if (x == null)
			{
				// Null sorts before any non-null array.
				return (y == null ? 0 : -1);
			}
			else
			{
				if (y == null) return 1;
			}

			return LittleEndian.CompareBytes(x, y);
		}
	}
}
