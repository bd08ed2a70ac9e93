/*
 * Small value type with a settable flag, a read-only counter and a read-only flag; LogUnformatted
 * returns a copy with the last flag replaced, and CtorNull returns a copy with the counter raised
 * by one.
 */
namespace FlexCel.Core
{
	internal struct ArraySeq_byte
	{
		internal bool UpperBounds;
		internal readonly int LoginName;
        internal readonly bool SnTokenRidMap;

		internal ArraySeq_byte(bool DisplayText, int InSendBytes, bool IndentXml)
		{
			UpperBounds = DisplayText;
			LoginName = InSendBytes;
            SnTokenRidMap = IndentXml;
		}

        internal ArraySeq_byte LogUnformatted(bool NewRangeStart)
        {
            return new ArraySeq_byte(UpperBounds, LoginName, NewRangeStart);
        }

        internal ArraySeq_byte CtorNull()
        {
            return new ArraySeq_byte(UpperBounds, LoginName + 1, SnTokenRidMap);
        }
	}
}
