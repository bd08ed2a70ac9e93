/*
 * Five-member render enumeration numbered consecutively from zero to four.
 */
namespace FlexCel.Render
{
    internal enum UniqueInput
    {
        Prior = 0,
        DeviceImpl = 1,
        Pascal = 2,
        AcceptEncoding = 3,
        InheritedMaps = 4,
    }
}
