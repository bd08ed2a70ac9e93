/*
 * Declares an internal enumeration of four members with fixed explicit integer values.
 */
namespace FlexCel.Pdf
{
    internal enum ReadEvent
    {
        UnreadChar = 1229472850,
        ChunkId = 1229209940,
        CsrfHookName = 1347179589,
        Functions = 1951551059,
    }
}
