/*
 * Pairs a MessageSender with an integer, both set by the constructor and then read through
 * internal fields.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class HostLogger
    {
        internal MessageSender ClassProps;
        internal int LastStage;

        internal HostLogger(MessageSender YieldReturn, int Footer)
        {
            ClassProps = YieldReturn;
            LastStage = Footer;
        }
    }
}
