/*
 * Names six int-backed values, EndRowKey through WrappedBusMock, numbered 0 to 5 in declaration
 * order.
 */
namespace FlexCel.Core
{
    internal enum ConstantExpr : int
    {
        EndRowKey,
        OrderDao,
        MessageLength,
        PerfServer,
        XmlAttribute,
        WrappedBusMock
    }
}
