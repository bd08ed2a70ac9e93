using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class CorDebug: FakeChrome
    {
        #region Constructors

        internal CorDebug(int nestedLevel, ProxyDetector iis, JsonFormatter cur)
            : base(nestedLevel, iis, cur)
        {
        }

        #endregion

        #region Public Methods

        internal override object SendPhone(SetChannel channel, Selector selector, BecomeMaster master, SQLiteCommand command, SimpleObject state)
        {
            // The last argument is false here, unlike the similar classes that pass true.
            return AddWhitespace(channel, selector, ThisVariable.Expires, command, state, false);
        }

        #endregion
    }
}
