/*
 * Tests a rule of three ushort sequences around RoutePrefixUrl: Parse64 forward from it,
 * MinCharacters backward, and StringEqual after the Parse64 match. Items flagged by
 * Permissions.TestAddSet are stepped over. When DateTime1 is set, each item is first mapped
 * through the ShortConstant for its sequence.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	class InvertIfAction
	{
		public ushort[] MinCharacters, Parse64, StringEqual;
		public LeafProc[] KeywordTable;

		internal bool ReadBinaryData(IconBarMargin ResolvedLinkTo, int RoutePrefixUrl, ShortConstant HasYield, ShortConstant Exponent, ShortConstant EntityId, bool DateTime1, Int32Enum Permissions, ushort InvalidSlug, out int Master)
		{
			Master = 0;

			// Fails early when even a match with no skipped items would not fit.
			if (ResolvedLinkTo.Positive(RoutePrefixUrl + Parse64.Length - 1)) return false;

			int index = 0;
			int pos = RoutePrefixUrl - 1;
			while (index < Parse64.Length)
			{
				pos++;
				if (ResolvedLinkTo.Positive(pos)) return false; 

                ushort cha = ResolvedLinkTo.StaleQueries(pos);
				// A flagged item advances pos but not index, so a match can span more positions
				// than it has items.
				if (!Permissions.TestAddSet(cha, InvalidSlug))
				{
					if (DateTime1)
					{
						if (Exponent == null) return false;
						cha = Exponent.VisitAccessor(cha);
					}
					if (Parse64[index] != cha)
						return false;
					index++;
				}
			}

			if (MinCharacters != null)
			{
				index = 0;
				// posBack is decremented before first use, so this scan starts two positions
				// before RoutePrefixUrl. Position RoutePrefixUrl - 1 is read by no scan.
				int posBack = RoutePrefixUrl - 1;
				while (index < MinCharacters.Length)
				{
					posBack--;
					if (ResolvedLinkTo.Positive(posBack)) return false;

					ushort cha = ResolvedLinkTo.StaleQueries(posBack);

					if (!Permissions.TestAddSet(cha, InvalidSlug))
					{
						if (DateTime1)
						{
							if (HasYield == null) return false;
							cha = HasYield.VisitAccessor(cha);
						}
						if (MinCharacters[index] != cha)
							return false;
						index++;
					}
				}
			}

			if (StringEqual != null)
			{
				if (ResolvedLinkTo.Positive(RoutePrefixUrl + Parse64.Length + StringEqual.Length - 1)) return false;

				int pos1 = pos;
				index = 0;
				while (index < StringEqual.Length)
				{
					pos1++;
					if (ResolvedLinkTo.Positive(pos1)) return false;

					ushort cha = ResolvedLinkTo.StaleQueries(pos1);

					if (!Permissions.TestAddSet(cha, InvalidSlug))
					{
						if (DateTime1)
						{
							if (EntityId == null) return false;
							cha = EntityId.VisitAccessor(cha);
						}
						if (StringEqual[index] != cha)
							return false;
						index++;
					}
				}
			}

			// With RoutePrefixUrl 5, two Parse64 items and none skipped, pos ends at 6 and Master
			// is 3, counting positions 4 to 6.
			Master = pos - RoutePrefixUrl + 2; //One for the -1 we have to start at -2, and one because lens should be incremented by one corresponding to the current char.
			return true;
		}
	}
}
