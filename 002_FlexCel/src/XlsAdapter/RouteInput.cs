/*
 * Exposes one read-only integer, Statuses, taken from CreateMatch at offset 0, over SourceFoo's
 * data.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class RouteInput : SourceFoo
    {
        internal RouteInput(int IsFromFile, byte[] AllValues, BindingInit Subtotal)
            : base(IsFromFile, AllValues, Subtotal)
        {
        }

        internal int Statuses
        {
            get { return CreateMatch(0); }
        }
    }
}
