/*
 * Function token that combines two long arguments with a bitwise AND; everything else comes from
 * FormInput, configured by the constants passed to its constructor.
 */
namespace FlexCel.Core
{
    internal class ArraySeq_short : FormInput
    {
        internal ArraySeq_short(TParsedTokenKind Expired, TFunctionAndCache Endtime)
            : base(Expired, Endtime, 0, 0xffffffffffff, 0, 0xffffffffffff, false, false)
        {
        }


        protected override object CreateMessage(long TodayLower, long BaseURI)
        {
            // For example, 12 and 10 give 8.
            return TodayLower & BaseURI;
        }
    }
}
