/*
 * Plain holder of three integer fields, with no behaviour of its own.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class InvertType
    {
        public int FirstToSecond;
        public int ExcludeDays;
        public int GoodXri;
    }
}
