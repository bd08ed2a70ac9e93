/*
 * Five named values with default numbering, 0 through 4.
 */
namespace FlexCel.Render
{
    internal enum StopHost
    {
        CbThunk,
        Unlocked,
        Overridable,
        SignedExpiry,
        InterfaceImpl,
    };

}
