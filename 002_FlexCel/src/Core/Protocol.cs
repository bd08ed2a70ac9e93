/*
 * Single shared ModelBind instance, TypeOperand, built with 1 and reporting WrappedCommand; its
 * result is the negated first value, and the second is ignored.
 */
#pragma warning disable 1591 

namespace FlexCel.Core 
{
    internal sealed class Protocol : ModelBind
    {
        private Protocol()
            : base(1)
        { }

        internal override StringSeq EndOffset
        {
            get { return StringSeq.WrappedCommand; }
        }

        protected override object MakeShort(double Value1, double Value2)
        {
            return -Value1;
        }

        internal static readonly Protocol TypeOperand = new Protocol();
    }
}
#pragma warning restore 1591 
