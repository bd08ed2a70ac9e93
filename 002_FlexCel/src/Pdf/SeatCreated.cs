/*
 * Internal enumeration of four members, numbered 0 to 3 by default.
 */
namespace FlexCel.Pdf
{
    internal enum SeatCreated
    {
SubmitButton, Boundary, ConversionDict, InsertionIndex
    }
}
