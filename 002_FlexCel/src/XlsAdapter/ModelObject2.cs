/*
 * Exposes one read-write integer whose getter uses CreateMatch and whose setter uses
 * TestDistinctId, both at offset 0.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ModelObject2: SourceFoo
    {
        internal ModelObject2(int FooBar, byte[] SortDirection, BindingInit InLock)
            : base(FooBar, SortDirection, InLock)
        {
        }
        internal int IsIterator
		{
			get{return CreateMatch(0);}
			set{TestDistinctId(0, value);}
		}
    }
}
