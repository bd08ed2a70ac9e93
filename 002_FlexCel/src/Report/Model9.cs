/*
 * Report codes in two bands, 0 to 5 and 1000 to 1001, declared out of numeric order.
 */
namespace FlexCel.Report
{
    internal enum Model9
    {
        UInteger = 1000,
        ShiftLeft = 2,
        YySindex = 4,
        ClassSize = 3,
        ArrowRole = 5,
        FileExtension = 0,
        First = 1,
        ILVariable = 1001
    }
}
