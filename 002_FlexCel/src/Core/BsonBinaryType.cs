/*
 * Internal enumeration whose six members carry explicit values zero through five.
 */
namespace FlexCel.Core
{
    internal enum BsonBinaryType
    {
        TrimToByte = 0,
        OldBinary = 1,
        DecimalType = 2,
        Localizer = 3,
        IsPressed = 4,
        BadSignature = 5,
    }
}
