/*
 * Value type compared by content: two values are equal when NewEnd matches and the Verify arrays
 * have the same length with pairwise equal TableQuery items, in order. The hash mixes NewEnd's
 * hash with a hash over those items.
 */
using FlexCel.Core;
using FlexCel.Pdf;


namespace FlexCel.Render
{
	internal struct Expando
	{
		public TableQuery NewEnd;
		public TableQuery[] Verify;

		static public bool operator == (Expando v1, Expando v2)
		{
			if (v1.NewEnd != v2.NewEnd) return false;
			// Verify must be non-null on both sides for this length check.
			if (v1.Verify.Length != v2.Verify.Length) return false;
			for (int i = 0; i < v1.Verify.Length; i++)
			{
				if (v1.Verify[i] != v2.Verify[i]) return false;
			}
			return true;
		}

		static public bool operator != (Expando v1, Expando v2)
		{
			return !(v1 == v2); 
		}

		public override bool Equals(object obj)
		{
			if (!(obj is Expando)) return false;
			return (Expando)obj == this; 
		}

		public override int GetHashCode()
		{
			// The array items are hashed directly, so the hash takes the item values from it.
			object[] hashItems = new object[Verify.Length];
			System.Array.Copy(Verify, hashItems, Verify.Length);
			return PaymentItem.ToInputAsync(new int[2]{NewEnd.GetHashCode(), PaymentItem.TestAsDateTime(hashItems)});
		}

	}
}
