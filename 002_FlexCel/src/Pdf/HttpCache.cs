/*
 * Matches entries from a two-level WithContainer table. AuthRequest.Normalize turns the item at
 * position 0 into a row index, and that row's entries are tried in stored order. The first entry
 * whose HandleGrouping succeeds goes to FromInt64 with the Matches it reports. PopulateList,
 * SetVersion and VisitSpan build the table, in that order.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class HttpCache: Asserts
	{
		private WithContainer[][] RootType;

		internal void PopulateList(int BaseCodec)
		{
			RootType = new WithContainer[BaseCodec][];
		}

		internal void SetVersion(int ModifierTokens, int AstNodes)
		{
			RootType[ModifierTokens] = new WithContainer[AstNodes];
		}

		internal void VisitSpan(int ADouble, int PersistIfNull, ushort[] MaxForwards, ushort TypeUnderTest)
		{
			RootType[ADouble][PersistIfNull] = new WithContainer(MaxForwards, TypeUnderTest);
		}

		public override bool NotReachable(IconBarMargin SafeMode, TypeCast DBUserName, int LocalIndex, Int32Enum EndDate, ushort InSendBytes)
		{
			int res = AuthRequest.Normalize(SafeMode.StaleQueries(0));
			if (res < 0 || res >= RootType.Length) return false;

			WithContainer[] Sc = RootType[res];
			for (int i = 0; i < Sc.Length; i++)
			{
				int Matches;
				if (Sc[i].HandleGrouping(SafeMode, 1, EndDate, InSendBytes, out Matches))
				{
					SafeMode.FromInt64(0, Matches, Sc[i].Csharp3.Length + 1, Sc[i].Helper, EndDate, InSendBytes);
					return true;
				}
			}
			return false;
		}
	}
}
