/*
 * Names seven consecutive integer values, 0 to 6, in one enum.
 */
namespace FlexCel.Render
{
    internal enum SpinLock2
    {
        ConfigsDescr = 0,
        ProcID = 1,
        StreamNotFound = 2,
        RequestContext = 3,
        Background = 4,
        Separators = 5,
        H0123Terms = 6
    }
}
