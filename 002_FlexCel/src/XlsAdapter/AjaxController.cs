/*
 * Exposes two views of a record buffer through the inherited readers: one value from position 0,
 * and a chart rectangle built from four stored values.
 */
namespace FlexCel.XlsAdapter
{
using System.Diagnostics.CodeAnalysis;

using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;

internal class AjaxController : AccountStrings
{
    internal AjaxController(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}

    internal int Between
    {
        get{return RenderZoomIn(0);}
    }

    internal TChartRelativeRectangle Mapped3
    {
        get
        {
            // The first two sides use Edge mode and the last two Factor mode, and each stored
            // value is scaled by 1/4000, so a stored 1000 becomes 0.25.
            return new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor, PutDefault(2) / 4000.0, PutDefault(6) / 4000.0, PutDefault(10) / 4000.0, PutDefault(14) / 4000.0);
        }
    }

}

}
