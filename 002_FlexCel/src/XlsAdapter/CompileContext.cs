/*
 * Exposes one int field at offset 0 of a record buffer, readable and writable.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;
using FlexCel.Render;






internal class CompileContext : AccountStrings
{
    internal CompileContext(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}

    internal int FixedToken
    {
        get{return RenderZoomIn(0);}
        set{VerifyFormat(0, value);}
    }


}

}
