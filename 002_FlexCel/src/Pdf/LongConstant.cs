/*
 * Abstract HeartbeatInfo subtype adding nothing; its constructor just forwards both arguments to
 * the base.
 */
namespace FlexCel.Pdf {
    internal abstract class LongConstant : HeartbeatInfo
    {
        protected LongConstant(int DumbName, TPdfToken NumberToLimit) : base(DumbName, NumberToLimit)
        {
        }
    }
}
