/*
 * Small mutable class pairing a string with a flag, both set by its constructor.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class SampleWcf2
    {
        public string ExcExpr;
        public bool Nternal;
        public SampleWcf2(string aExcExpr, bool aNternal)
        {
            ExcExpr = aExcExpr;
            Nternal = aNternal;
        }
    }
}
