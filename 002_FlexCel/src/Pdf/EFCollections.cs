/*
 * Gives each name an explicit number except String2, which follows EntityTooLarge and so is 8205;
 * Nothing, written as 0x17D2, equals 6098.
 */
namespace FlexCel.Pdf
{
    internal enum EFCollections : int
    {
        EntityTooLarge = 8204,
        String2,
        StreamNotFound = 6042,
        MaxKey = 6070,
        /// <summary>
        /// 6081 + 5 is a constant expression, so ViewedSegment is 6086, five above AutoMappers.
        /// </summary>
        ViewedSegment = 6081 + 5,
        AutoMappers = 6081,
        Nothing = 0x17D2
    }
}
