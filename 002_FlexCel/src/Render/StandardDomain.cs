/*
 * Pairs an integer with an array of doubles and leaves both fields publicly writable.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct StandardDomain
    {
        public int Manager;
        public double[] ISeqSym;

        public StandardDomain(int IsCSSHack, double[] IsSentinel)
        {
            Manager = IsCSSHack;
            ISeqSym = IsSentinel;
        }
    }
}
