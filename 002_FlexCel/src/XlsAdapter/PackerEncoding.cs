/*
 * Extends TCellRangeRecord with one extra internal integer field.
 */
using System.Linq.Expressions;

namespace FlexCel.XlsAdapter
{
    internal class PackerEncoding : TCellRangeRecord
    {
        internal int mad77b7403b224760ba09a7e20f984d2d;
    }
}
