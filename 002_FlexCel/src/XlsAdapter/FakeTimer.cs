/*
 * Exposes a record buffer as four single raw bytes at offsets 0 to 3, a long read with
 * SetTextLength at offset 4, and an int read with RenderZoomIn at offset 28.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;



internal class FakeTimer : AccountStrings
{
    internal FakeTimer(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}
    
    internal byte SerializerType
    {
        get{return ConsumerId[0];}
    }

    internal byte SyncingFolder
    {
        get{return ConsumerId[1];}
    }

    internal byte LongValue
    {
        get{return ConsumerId[2];}
    }

    internal byte IsAllDay
    {
        get{return ConsumerId[3];}
    }

    internal long Metrics
    {
        get{return SetTextLength(4);}
    }

    internal int FixedInstances
    {
        get{return RenderZoomIn(28);}
    }


}

}
