/*
 * Record holding a list of text runs, each a first-character position and a font index. It copies
 * itself with its bytes passed through FromHex.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Qtz205Job : FeedElement
	{
		internal Qtz205Job(int ID, byte[] buff, TFormulaChain data): base(ID, buff, data)
		{

		}

		internal TRTFRun[] CreateTextNode()
		{
			int n = Calculate(0);
			// A zero or negative count gives null, not an empty array.
			if (n <= 0) return null;

			TRTFRun[] ret = new TRTFRun[n];
			int pos = 2; //Datalen
			// With a count of 2, the first run is read from offsets 2 and 4 and the second from 6
			// and 8.
			for (int j = 0; j < ret.Length; j = checked(j + 1))
			{
				ret[j].FirstChar = Calculate(pos);
				pos = checked(pos + 2);
				ret[j].FontIndex = Calculate(pos);
				pos = checked(pos + 2);
			}
			return ret;
		}

		internal override SetUpFixture MarkType(CachedMethods IsNewSlot, HorzJoinRec CapturedScopes)
		{
			Qtz205Job ret = (Qtz205Job)base.MarkType(IsNewSlot, CapturedScopes);
			MongoIndex DataOffset = CapturedScopes.AppDomains;
			MongoIndex ObjectsIncr = CapturedScopes.UpperCase;
			FromHex(2, 4, DataOffset, ObjectsIncr, TextConvert, ref ret.TextConvert);
			return ret;
		}

	}
}
