/*
 * Wraps one AXUtilities instance created by the constructor. LoadDefault builds a fresh OrderType
 * whose instance is filled from this one through Compute, leaving this object unchanged.
 * TestTryParse forwards with a fixed zero.
 */
namespace FlexCel.XlsAdapter
{
    internal class OrderType
    {

        internal AXUtilities UriNoScheme;
        public OrderType()
        {
            UriNoScheme = new AXUtilities();
        }

        internal OrderType LoadDefault(DomainBase Matching)
        {
            OrderType newTraceLog = new OrderType();
            newTraceLog.UriNoScheme.Compute(UriNoScheme, Matching);
            return newTraceLog;
        }

        internal void TestTryParse(DictionaryKey KnownKeys, AstBuilder XmlEncode)
        {
            UriNoScheme.ScrollToEnd(KnownKeys, XmlEncode, 0);
        }

        internal int OnMoveCaret()
        {
            // HandleColumn is cast to int, so callers get the int form of whatever type it has.
            return (int)UriNoScheme.HandleColumn;
        }
    }
    }
