/*
 * Explicit values zero to five plus 1000 and 1001, declared out of numeric order.
 */
namespace FlexCel.Report
{
    internal enum Log4NetLogger
    {
        NameDefault = 1000,
        FileContents = 2,
        Rankdir = 4,
        InNsSym = 3,
        Replace = 5,
        AddAccessor = 0,
        WriteRes = 1,
        UncheckedFunc = 1001,
    }
}
