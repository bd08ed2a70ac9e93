/*
 * Exposes one read-only int field at offset 0 of a record buffer.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;
using FlexCel.Render;



internal class QueryScript : AccountStrings
{
    internal QueryScript(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}

    internal int TaskIndexes
    {
        get{return RenderZoomIn(0);}
    }

}

}
