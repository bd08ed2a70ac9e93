/*
 * Value struct holding two ushort fields, both zero by default.
 */
namespace FlexCel.Pdf
{
	internal struct RoutingState
    {
        public ushort LoopWhile;
        public ushort ColonRole;
	}
}
