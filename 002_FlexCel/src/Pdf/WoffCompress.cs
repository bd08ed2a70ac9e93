/*
 * Something tells whether a value is to be skipped: ExternalIpEnv maps it to a class, and only
 * BadFormat, LineFeed and NotResponded can answer true, when bit 2, 4 or 8 of the flags is set.
 * For example, flags 6 skip the first two classes. With no mapper, nothing is skipped. ViewModel3
 * creates its shared tables at construction.
 */
namespace FlexCel.Pdf
{
    internal class NotNullAdapter
    {
        public MainDialog ExternalIpEnv;

        public bool Something(ushort CustomMapper, ushort InfoMessages)
        {
            if (ExternalIpEnv == null) return false;
            switch ((FilterComparer)ExternalIpEnv.GetPrecision(CustomMapper))
            {
                case FilterComparer.CancelMessage: return false;
                case FilterComparer.BadFormat: return (InfoMessages & 2) != 0;
                case FilterComparer.LineFeed: return (InfoMessages & 4) != 0;
                case FilterComparer.NotResponded: return (InfoMessages & 8) != 0;
                case FilterComparer.IsConstant: return false;
                default: return false;
            }

        }

        internal bool CalculateMode(ushort Rotate180)
        {
            if (ExternalIpEnv == null) return false;
            return (ExternalIpEnv.GetPrecision(Rotate180) == 3);
        }
    }
    internal abstract class ViewModel3
    {

        public VNodeInfo Disposable = new VNodeInfo();
        public AXmlParser Friction = new AXmlParser();
        public ArrayForeach Scales = new ArrayForeach();
    }
}
