/*
 * ToBytes returns the inherited RenderZoomIn(0); the constructor forwards its three arguments
 * unchanged to AccountStrings.
 */
namespace FlexCel.XlsAdapter
{
    internal class DetachCommand : AccountStrings
    {
        internal DetachCommand(int MatchCase, byte[] AdapterType, OptionValue InitLocals)
            : base(MatchCase, AdapterType, InitLocals)
        {
        }

        internal int ToBytes() { return RenderZoomIn(0); }
    }
}
