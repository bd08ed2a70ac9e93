/*
 * Exposes fields of a record buffer: two values read with SetTextLength at offsets 0 and 4 and
 * cast to int, four read with RenderZoomIn at 8, 10, 12 and 14, and one flag bit from byte 10.
 * PosMap uses WatermarkColor, ResultPaths and TopBlock to build chart fill options and the
 * rounded-corners setting.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;
using FlexCel.Render;



internal class AttachCommand : AccountStrings
{
    internal AttachCommand(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}

    internal int WatermarkColor
    {
        get{return (int)SetTextLength(0);}
    }

    internal int CacheKey
    {
        get{return (int)SetTextLength(4);}
    }

    internal int ResultPaths
    {
        get{return RenderZoomIn(8);}
    }

    internal int SaveAll
    {
        get{return RenderZoomIn(10);}
    }

    internal int BlobName
    {
        get{return RenderZoomIn(12);}
    }

    internal int AdjustSubject
    {
        get{return RenderZoomIn(14);}
    }

    internal bool TopBlock
    {
        // Tests bit 0x2 of the raw byte at offset 10 directly, not the value RenderZoomIn returns
        // for that offset.
        get{return (ConsumerId[10] & 0x2) != 0;}
    }

}

}
