/*
 * Internal enumeration of four members, numbered 0 to 3 by default.
 */
#pragma warning disable 1591

namespace FlexCel.Render
{
    internal enum ProxyDetector
    {
	EmptyNode, ExpandPos, Schemas, UnaryMinus
    }
}
