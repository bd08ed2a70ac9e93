/*
 * Four report cases numbered 0 to 3; FieldLayouts is the default.
 */
namespace FlexCel.Report
{
    internal enum InMemoryBus
    {
        FieldLayouts = 0,
        Isinst = 1,
        TcpPortEnv = 2,
        EnabledName = 3
    }
}
