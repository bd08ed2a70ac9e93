/*
 * Subclass of HexFixture that adds nothing; its constructor forwards every argument.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    class NumberExpr : HexFixture
    {
            internal NumberExpr(int bof, byte[] data, BindingInit workbookGlobals) : base(bof, data, workbookGlobals)
        {
        }
    }
}
