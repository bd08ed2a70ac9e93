/*
 * Names three int-backed values: Constructed is 0, ArgNamesCache is 1 and NodeStack is 2.
 */
namespace FlexCel.Core
{
    internal enum Refund : int
    {
        Constructed,
        ArgNamesCache,
        NodeStack
    }
}
