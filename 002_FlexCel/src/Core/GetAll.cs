/*
 * Raises the first whole-number argument to the second with Math.Pow, so 2 and 10 give 1024 as a
 * double.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class GetAll : HeapNode
    {
        internal GetAll(TParsedTokenKind Supported, TFunctionAndCache CacheKey) : base(Supported, CacheKey) { }
        protected override object TestOneAddress(long CanRead, long RightMost)
        {
            return Math.Pow(CanRead, RightMost);
        }
    }
}
