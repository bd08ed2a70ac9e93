/*
 * Gives read and write access to nine int fields of a record buffer, laid out at offsets 0 through
 * 16 in steps of 2. Each getter reads with RenderZoomIn and each setter writes with VerifyFormat
 * at the same offset.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;
using FlexCel.Render;



internal class BreakOrigin : AccountStrings
{
    internal BreakOrigin(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}

    /// <summary>
    /// The getter and setter of each property must name the same offset. If one changes without the
    /// other, written values are not the ones read back.
    /// </summary>
    internal int OpenWindows
    {
        get{return RenderZoomIn(0);}
        set{VerifyFormat(0, value);}
    }
    
    internal int Friends
    {
        get{return RenderZoomIn(2);}
        set{VerifyFormat(2, value);}
    }

    internal int CustomerÆøå
    {
        get{return RenderZoomIn(4);}
        set{VerifyFormat(4, value);}
    }

    internal int FavoriteNumber
    {
        get{return RenderZoomIn(6);}
        set{VerifyFormat(6, value);}
    }

    internal int AsBsonDocument
    {
        get{return RenderZoomIn(8);}
        set{VerifyFormat(8, value);}
    }

    internal int MarginSize
    {
        get{return RenderZoomIn(10);}
        set{VerifyFormat(10, value);}
    }

    internal int UserMapper
    {
        get{return RenderZoomIn(12);}
        set{VerifyFormat(12, value);}
    }

    internal int RootVisual
    {
        get{return RenderZoomIn(14);}
        set{VerifyFormat(14, value);}
    }

    internal int NumberToTake
    {
        get{return RenderZoomIn(16);}
        set{VerifyFormat(16, value);}
    }

}

}
