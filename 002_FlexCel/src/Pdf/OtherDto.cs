/*
 * Four named integer constants with fixed explicit values for the PDF code.
 */
namespace FlexCel.Pdf
{
    internal enum OtherDto
    {
        PostButton = 1229472850,
        LastCall = 1229209940,
        Midpoints = 1347179589,
        OpenListType = 1951551059,
    }
}
