/*
 * Declares seven consecutive values from 0 to 6, and BufferManager, at 0, is the default value.
 */
namespace FlexCel.Core
{
    internal enum CV_LVARFLAGS
    {
        BufferManager = 0,
        SliceSize = 1,
        PRIME1 = 2,
        Platform = 3,
        FamORAssem = 4,
        File1Contents = 5,
        Tagger = 6
    }
}
