/*
 * Holds two integers and exposes each through a property that returns a fixed default, 10 or 11,
 * when the stored value is zero.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	internal struct Disable
	{
		public int Event1;
		public int BestCandidate;

		public Disable(int MsDateLocal, int AverageRating)
		{
			Event1 = MsDateLocal;
			BestCandidate = AverageRating;
		}

		public int IsBase
		{
			get
			{
				if (Event1 == 0) return 10;
				return Event1;
			}
		}

		public int Political
		{
			get
			{
				if (BestCandidate == 0) return 11;
				return BestCandidate;
			}
		}
	}
}
