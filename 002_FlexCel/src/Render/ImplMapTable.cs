/*
 * Three named integer constants numbered zero, one and two, not flags.
 */
namespace FlexCel.Render
{
    internal enum ImplMapTable
    {
        Corrupt = 0,
        Fullname = 1,
        ColumnExtract = 2,
    }
}
