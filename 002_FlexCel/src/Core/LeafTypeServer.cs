using FlexCel.Core;

namespace FlexCel.Core
{
	internal class LeafTypeServer: FakeChrome
    {
        #region Constructors

        internal LeafTypeServer(int hashMethod, ProxyDetector distribution, JsonFormatter methodNotSupported)
            : base(hashMethod, distribution, methodNotSupported, 0, true, false)
        {
        }

        #endregion

        #region Public Methods
        internal override object SendPhone(SetChannel channel, Selector selector, BecomeMaster master, SQLiteCommand command, SimpleObject state)
        {
            // The base is built with 0, true, false and the evaluation passes true.
            return AddWhitespace(channel, selector, Pattern.MaxLength, command, state, true);
        }

        #endregion
    }
}
