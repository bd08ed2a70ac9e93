/*
 * Seven render states numbered 0 through 6; ShowAllMembers is the zero default.
 */
namespace FlexCel.Render
{
    internal enum GrandParent
    {
        ShowAllMembers = 0,
        EventAction = 1,
        FINALLY = 2,
        ZeroDate = 3,
        Ifaces = 4,
        BrokerRaw = 5,
        StatementStart = 6
    }
}
