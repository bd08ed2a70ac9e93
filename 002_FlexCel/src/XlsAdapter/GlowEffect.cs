/*
 * Record wrapper over BsonTypeMapper. PublicKeyToken reads the int at offset 0, and IntProperty
 * builds a rectangle from four values at offsets 2, 6, 10 and 14.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class GlowEffect : BsonTypeMapper
{
    internal GlowEffect(int IsRecurContext, byte[] JumpOrigins, ResolveResult AddAccessor)
        : base(IsRecurContext, JumpOrigins, AddAccessor)
    {
    }

    internal int PublicKeyToken
    {
        get
        {
            return RemoveTrigger(0);
        }
    }

    internal TChartRelativeRectangle IntProperty
    {
        get
        {
            // Position uses Edge mode and size uses Factor mode; each stored value is divided by
            // 4000, so a stored 2000 becomes 0.5.
            return new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor,
                FilterMessages(2) / 4000.0,
                FilterMessages(6) / 4000.0,
                FilterMessages(10) / 4000.0,
                FilterMessages(14) / 4000.0);
        }
    }
}
