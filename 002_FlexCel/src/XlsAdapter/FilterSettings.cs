/*
 * Forwards its id, byte block and BindingInit argument to HexFixture and adds no behaviour.
 */
namespace FlexCel.XlsAdapter
{
        internal class FilterSettings : HexFixture
        {
            internal FilterSettings(int KbQuestion, byte[] AsBsonDocument, BindingInit HttpSource)
                : base(KbQuestion, AsBsonDocument, HttpSource)
            {
            }
        }
}
