/*
 * Pairs a ResourceName with an int, both stored once by the constructor and read directly.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class NullProcessor
    {
        internal ResourceName Chain1;
        internal int Original;

        internal NullProcessor(ResourceName Exporter, int ClrNamespace)
        {
            Chain1 = Exporter;
            Original = ClrNamespace;
        }
    }
}
