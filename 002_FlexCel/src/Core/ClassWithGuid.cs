/*
 * Function token that shifts a long value by a signed bit count: left for zero or positive counts,
 * right for negative ones.
 */
namespace FlexCel.Core
{
    internal class ClassWithGuid : FormInput
    {
        internal ClassWithGuid(TParsedTokenKind OpenImpl, TFunctionAndCache PInvokeInfo)
            : base(OpenImpl, PInvokeInfo, -53, 53, 0, 0xffffffffffff, true, false)
        {
        }


        protected override object CreateMessage(long FieldType, long Mapped3)
        {
            // The count comes first, so (2, 5) gives 20 and (-1, 5) gives 2.
            if (FieldType < 0) return Mapped3 >> (int)-FieldType;
            return Mapped3 << (int)FieldType;
        }
    }
}
