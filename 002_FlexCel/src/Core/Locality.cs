/*
 * Declares six values from 0 to 5, and EXTERN, at 0, is the default value.
 */
namespace FlexCel.Core
{
    internal enum Locality
    {
        EXTERN = 0,
        CloudAnonSync = 1,
        StateLoaded = 2,
        JScript = 3,
        Isconst = 4,
        Signal = 5
    }
}
