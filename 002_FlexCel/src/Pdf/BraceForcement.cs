/*
 * Value struct of three public ushort fields, filled in constructor order: ArrayType, then
 * Signaled, then PipelineHooks.
 */
namespace FlexCel.Pdf
{
    internal struct BraceForcement
    {
        public ushort ArrayType;
        public ushort Signaled;
        public ushort PipelineHooks;

        public BraceForcement(ushort TokenAccessKey, ushort VerifyMD5, ushort HmacProvider)
        {
            ArrayType = TokenAccessKey;
            Signaled = VerifyMD5;
            PipelineHooks = HmacProvider;
        }
    }
}
