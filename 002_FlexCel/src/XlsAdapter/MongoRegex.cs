/*
 * Forwards its id, byte block and BindingInit argument to HexFixture and adds no behaviour.
 */
namespace FlexCel.XlsAdapter
{
        internal class MongoRegex : HexFixture
        {
            internal MongoRegex(int StatusId, byte[] Supported, BindingInit CamelCaseText)
                : base(StatusId, Supported, CamelCaseText)
            {
            }
        }
}
