/*
 * Declares an enum whose values are listed out of order: 0 through 5, plus 1000 and 1001.
 */
using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal enum MimeType
    {
        TestChunk = 1000,
        HashVal = 2,
        PhysicalPath = 4,
        TokenProvider = 3,
        PutPointer = 5,
        InvalidBlockId = 0,
        VersionString = 1,
        SignOutFunc = 1001,
    }
}
