/*
 * Adds nothing to AccountStrings; MarkerBookmark, ProcSymIa64, RangeSlider, TcpService and others
 * here derive from it.
 */
#pragma warning disable CS1591



namespace FlexCel.XlsAdapter
{
    internal class SomeController : AccountStrings
    {
		internal SomeController(int FooDependency, byte[] OldPassword, OptionValue LayoutNames)
            : base(FooDependency, OldPassword, LayoutNames)
        {
        }
    }
}
