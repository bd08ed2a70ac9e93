/*
 * Exposes one read-only int field at offset 0 of a record buffer.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;
using FlexCel.Render;



internal class Updated : AccountStrings
{
    internal Updated(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}

    internal int WorkerThreads
    {
        get{return RenderZoomIn(0);}
    }
        

}

}
