/*
 * Int enum whose nonzero values are the four-character names in the trailing comments, packed as
 * big-endian ASCII.
 */
namespace FlexCel.Pdf
{
    internal enum StubHandler
    {
        FromType = 0,
        TypesEmitted = 0x49484452, // IHDR
        RxArrayMember = 0x49444154, // IDAT
        UrlRegex = 0x504C5445, // PLTE
        NotADateTime = 0x74524E53, // tRNS
        TextEffects = 0x70485973, // pHYs
    }
}
