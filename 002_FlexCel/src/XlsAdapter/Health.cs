/*
 * Health is a GuidList that adds nothing and passes its three constructor arguments to the base
 * unchanged.
 */
using FlexCel.Core;
using FlexCel.Charts;


namespace FlexCel.XlsAdapter
{
    internal class Health: GuidList
    {
        internal Health(int LBraceToken, byte[] SafePaths, TriggerWrapper OnceOnly)
            : base(LBraceToken, SafePaths, OnceOnly)
        {
        }
    }
}
