namespace FlexCel.Core
{
    internal enum AdHocHandler
    {
        LockErr, ComboMap, FnRest, GrayOut, IListGeneric, Newval, CallGetter, IndexRebuild
    }
}
