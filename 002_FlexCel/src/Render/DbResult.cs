/*
 * An internal enum with three members, numbered zero to two.
 */
namespace FlexCel.Render
{
    internal enum DbResult 
    {
        NodePool = 0,
        ProbingMode = 1,
        ParseButton = 2
    }
}
