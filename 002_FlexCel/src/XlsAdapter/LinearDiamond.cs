/*
 * Decodes four independent flag bits (0x1, 0x2, 0x10 and 0x20) from the value at offset 0 of a
 * record buffer. Each property reads the value again, so a later change to the buffer shows up on
 * the next read.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;
using FlexCel.Render;


internal class LinearDiamond : AccountStrings
{
    internal LinearDiamond(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}

    

    internal bool DoubleNull
    {
        get{return (RenderZoomIn(0) & 0x0001) !=0; }
    }

    internal bool RequestCount
    {
        get{return (RenderZoomIn(0) & 0x0002) !=0; }
    }

    internal bool Percent
    {
        get{return (RenderZoomIn(0) & 0x0010) !=0; }
    }

    internal bool BuildingEngine
    {
        get{return (RenderZoomIn(0) & 0x0020) !=0; }
    }
}

}
