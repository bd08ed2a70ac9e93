/*
 * Thin BsonException subtype whose only constructor passes its three arguments unchanged to the
 * base.
 */
namespace FlexCel.XlsAdapter
{
    internal class GetImage : BsonException
    {
        internal GetImage(int nameForTest, byte[] testUTFUsing, MongoGridFS destinationVersion)
            :
            base(nameForTest, testUTFUsing, destinationVersion)
        {
        }
    }
}
