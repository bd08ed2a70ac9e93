/*
 * Adds no members of its own and passes all three constructor arguments unchanged to SourceFoo.
 */
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.XlsAdapter
{
    internal class ArrayMapper : SourceFoo
    {
        internal ArrayMapper(int IsCancel, byte[] RealObject, BindingInit VisualColumn)
            : base(IsCancel, RealObject, VisualColumn)
        {
        }
    }
}
