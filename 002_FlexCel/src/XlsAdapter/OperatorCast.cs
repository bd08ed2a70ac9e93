/*
 * Adds only one read-only integer to SourceFoo, the result of CreateMatch at offset 0, with no
 * setter.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class OperatorCast : SourceFoo
    {
        internal OperatorCast(int SqlFilter, byte[] MenuCategory, BindingInit PageBytes)
            : base(SqlFilter, MenuCategory, PageBytes)
        {
        }

        internal int IsInt32
        {
            get { return CreateMatch(0); }
        }
    }
}
