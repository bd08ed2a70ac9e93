/*
 * Returns the font of the "Normal" entry in StringA, using entry 0 when the lookup is out of range
 * and font 0 when StringA is empty.
 */
#pragma warning disable 1591

namespace FlexCel.XlsAdapter    
{
    partial class OwinHttpWriter: NonceRow
    {
        public FlexCel.Core.TFlxFont ExistingEvent()
        {
            int pos = Authenticator.BindInt64("Normal");

            if (pos < 0 || pos >= StringA.Numerator)
            {
                pos = 0;
            }

            int i = StringA.Numerator == 0 ? 0 : StringA[pos].RecurringId;
            return WrappedTarget.GetFont(i);
        }
    }
}
