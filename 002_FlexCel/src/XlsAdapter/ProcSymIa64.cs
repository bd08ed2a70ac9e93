/*
 * One read-write int property over SomeController: CaretOffset reads through RenderZoomIn(0) and
 * writes through VerifyFormat(0, value), so both accessors use the same argument.
 */
#pragma warning disable CS1591

namespace FlexCel.XlsAdapter
{
    internal class ProcSymIa64 : SomeController
    {
		internal ProcSymIa64(int LBraceToken, byte[] MethodInfos, OptionValue EmptyTemplate)
            : base(LBraceToken, MethodInfos, EmptyTemplate)
        {
        }

        internal int CaretOffset
        {
            get
            {
                return RenderZoomIn(0);
            }
            set
            {
                VerifyFormat(0, value);
            }
        }
    }
}
