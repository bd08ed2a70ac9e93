using FlexCel.Core;

namespace FlexCel.Core
{
    internal class ConfirmOrder : FakeChrome
    {
        #region Constructors

        internal ConfirmOrder(int startingLine, ProxyDetector page, JsonFormatter id)
            : base(startingLine, page, id)
        {
        }

        #endregion

        #region Public Methods
        internal override object SendPhone(SetChannel channel, Selector selector, BecomeMaster master, SQLiteCommand command, SimpleObject state)
        {
            // Passes true as the final flag to the shared evaluation routine.
            return AddWhitespace(channel, selector, StringCrypto.BytesReceived, command, state, true);
        }

        #endregion
    }
}
