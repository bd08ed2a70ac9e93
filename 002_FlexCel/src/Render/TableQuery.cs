/*
 * Pairs a string with an ordered array of ViewInput entries and compares them by value. The
 * strings must be equal and the arrays must match item by item, so the same entries in a different
 * order count as different.
 */
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	internal struct TableQuery
	{
		public string LambdaStart;
		public ViewInput[] HasErrors;

		static public bool operator == (TableQuery ConfirmUrl, TableQuery GrandParent)
		{
			if (ConfirmUrl.LambdaStart != GrandParent.LambdaStart) return false;
			// HasErrors must be set on both sides; a length mismatch ends the comparison before
			// any item is read.
			if (ConfirmUrl.HasErrors.Length != GrandParent.HasErrors.Length) return false;
			for (int i = 0; i < ConfirmUrl.HasErrors.Length; i++)
			{
				if (ConfirmUrl.HasErrors[i] != GrandParent.HasErrors[i]) return false;
			}
			return true;
		}

		static public bool operator != (TableQuery ConfirmUrl, TableQuery GrandParent)
		{
			return !(ConfirmUrl == GrandParent); 
		}

		public override bool Equals(object obj)
		{
			if (!(obj is TableQuery)) return false;
			return (TableQuery)obj == this; 
		}

		public override int GetHashCode()
		{
			// LambdaStart must not be null, or GetHashCode throws. The attributes are hashed one
			// by one, so equal attribute lists give equal hashes.
			object[] hashItems = new object[HasErrors.Length];
			System.Array.Copy(HasErrors, hashItems, HasErrors.Length);
			return PaymentItem.ToInputAsync(new int[2]{LambdaStart.GetHashCode(), PaymentItem.TestAsDateTime(hashItems)});
		}

	}
}
