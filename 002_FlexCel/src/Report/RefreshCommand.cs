/*
 * Declares RefreshCommand, three sequential codes numbered 0 to 2.
 */
namespace FlexCel.Report
{
    internal enum RefreshCommand
    {
        TypesGoHere = 0x0,
        CollectionType = 0x1,
        Field3 = 0x2
    }
}
