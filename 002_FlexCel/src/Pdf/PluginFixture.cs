/*
 * Abstract lookup from a ushort to an int, where callers treat a negative result as no match.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal abstract class PluginFixture
    {
        public abstract int AddNamespaces(ushort PointerRank);
    }
}
