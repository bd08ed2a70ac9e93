/*
 * Exposes seven read-only int fields of a record buffer, read with RenderZoomIn at offsets 0
 * through 12 in steps of 2. None of them can be written through this class.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;
using FlexCel.Render;



internal class CatchClause : AccountStrings
{
    internal CatchClause(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}

    internal int HasBeenSeeked
    {
        get{return RenderZoomIn(0);}
    }

    internal int InLock
    {
        get{return RenderZoomIn(2);}
    }

    internal int Converted
    {
        get{return RenderZoomIn(4);}
    }

    internal int CurrentTokens
    {
        get{return RenderZoomIn(6);}
    }

    internal int Myself
    {
        get{return RenderZoomIn(8);}
    }

    internal int DbProvider
    {
        get{return RenderZoomIn(10);}
    }

    internal int IsPublic
    {
        get{return RenderZoomIn(12);}
    }

}

}
