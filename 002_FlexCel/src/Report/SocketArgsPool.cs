/*
 * Three named values, zero to two; the default value is UseMetadata.
 */
namespace FlexCel.Report
{
    internal enum SocketArgsPool
    {
        UseMetadata = 0,
        ISeqSym = 1,
        LazyGrid = 2,
    }
}
