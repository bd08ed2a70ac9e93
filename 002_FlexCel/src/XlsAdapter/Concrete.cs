/*
 * Exposes four read-only int properties, each passing a fixed argument (0, 2, 4 or 6) to the
 * inherited RenderZoomIn; the constructor only forwards its arguments to AccountStrings.
 */
#pragma warning disable CS1591

namespace FlexCel.XlsAdapter
{
	internal class Concrete : AccountStrings
	{
        internal Concrete(int SpaRoom11, byte[] TextLines, OptionValue ConfigLock)
            : base(SpaRoom11, TextLines, ConfigLock)
        {
        }

        internal int SimpleValue { get { return RenderZoomIn(0);} }
        internal int Inventory { get { return RenderZoomIn(2);} }
        internal int SecretColumn { get { return RenderZoomIn(4);} }
        internal int ReadState { get { return RenderZoomIn(6);} }
    }
}
