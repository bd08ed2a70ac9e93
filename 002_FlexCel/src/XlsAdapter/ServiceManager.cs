/*
 * Adds nothing to NumberExpr; its constructor passes bof, data and workbookGlobals straight
 * through.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    class ServiceManager : NumberExpr
    {
        internal ServiceManager(int bof, byte[] data, BindingInit workbookGlobals)
            : base(bof, data, workbookGlobals)
        {

        }

    }
}
