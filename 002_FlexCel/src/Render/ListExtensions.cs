/*
 * Three-member render enumeration with values zero to two; BigIntOps.ReadInt32 takes one as its
 * mode.
 */
namespace FlexCel.Render
{
    internal enum ListExtensions
    {
        SomeProp = 0,
        Intrusive = 1,
        NameComparer = 2,
    }
}
