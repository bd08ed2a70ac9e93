/*
 * Public enumeration of eight named values, numbered zero to seven by default.
 */
namespace FlexCel.Core
{
    public enum AdHocHandler
    {
        LockErr, ComboMap, FnRest, GrayOut, IListGeneric, Newval, CallGetter, IndexRebuild
    }
}
