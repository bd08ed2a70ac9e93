/*
 * Exposes two long values read with SetTextLength at offsets 0 and 4 of a record buffer.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;
using FlexCel.Render;

internal class IndexHelper : AccountStrings
{
    internal IndexHelper(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}
    internal long LastDocument{get{return SetTextLength(0);}}
    internal long OnlyInB{get{return SetTextLength(4);}}
    
}

}
