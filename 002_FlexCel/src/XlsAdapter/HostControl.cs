/*
 * Adds nothing to IsPartial; the constructor passes its three arguments unchanged to the base
 * constructor.
 */
using System.Drawing.Drawing2D;

using FlexCel.Core;
namespace FlexCel.XlsAdapter

{
    internal class HostControl : IsPartial

    {
        internal HostControl(int PositionTagger, byte[] PoolCount, Candidate PropertyMapped)
            : base(PositionTagger, PoolCount, PropertyMapped)
        { }
    }
}
