/*
 * Holds a RefSym together with an integer, both fixed at construction and exposed as fields.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class AnnotationList
    {
        internal RefSym VanityUriSsl;
        internal int FaultBlock;

        internal AnnotationList(RefSym BasePath, int Bindings)
        {
            VanityUriSsl = BasePath;
            FaultBlock = Bindings;
        }
    }
}
