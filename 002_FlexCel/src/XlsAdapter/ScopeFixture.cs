/*
 * Wraps a ToplevelBlock with one stored offset. It reads a packed value and builds a TwistData
 * action, both at positions measured from that offset.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ScopeFixture : ToplevelBlock
    {
        readonly int Backward;
        internal ScopeFixture(int InLock, byte[] Values1, int WithTheSubject, TFormulaChain ParentTreeView)
            : base(InLock, Values1, ParentTreeView)
        {
            Backward = WithTheSubject;
        }

        internal int HasYield
        {
            get
            {
                checked
                {
                    // Reads the value at offset + 2, drops its lowest bit and keeps the next 19
                    // bits; checked makes an overflowing offset + 2 throw.
                    return (Calculate(Backward + 2) >> 1) & 0x7ffff;
                }
            }
        }

        internal TwistData CountedWrap()
        {
            checked
            {
                TwistData ret = new TwistData(0x201, true, true, false, true);
                ret.AddAction(this, Backward + 12);
                return ret;
            }
        }
    }
}
