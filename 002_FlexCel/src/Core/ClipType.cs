/*
 * Declares three values from 0 to 2, and Postcode, at 0, is the default value.
 */
namespace FlexCel.Core
{
    internal enum ClipType
    {
        Postcode = 0,
        ForceJson = 1,
        EndObject = 2
    }
}
