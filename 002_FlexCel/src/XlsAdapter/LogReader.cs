/*
 * Maintains two CryptoService collections. Every item passed to AssociateDH goes into the first,
 * and only items whose GetDirectories returns true also go into the second. GetAlias applies
 * TestRgbPercent to the first collection and, when asked, to the second, so callers pass
 * alsoSecondary to match where the item was added. Counts and indexed reads are exposed for each
 * collection. SendEof renumbers only the first collection.
 */
namespace FlexCel.XlsAdapter
{
    internal class LogReader
    {
        readonly CryptoService ApiKey = new CryptoService();
        readonly CryptoService HasFieldRVA = new CryptoService();
        public void AssociateDH(TShapeOptionsRecord item)
        {
            ApiKey.Containing(item);
            if (item.GetDirectories())
            {
                HasFieldRVA.Containing(item);
            }
        }

        public void GetAlias(TShapeOptionsRecord item, bool alsoSecondary)
        {
            ApiKey.TestRgbPercent(item);
            if (alsoSecondary)
            {
                HasFieldRVA.TestRgbPercent(item);
            }
        }

        public int f4087f53fc05f4121bb8c7d10c2a2b40d
        {
            get { return ApiKey.ya0c1b7a44c604f8cba45d13a10f6b763; }
        }

        public int if1d49c6ce70a4c008e64bd92063b0aa1
        {
            get { return HasFieldRVA.ya0c1b7a44c604f8cba45d13a10f6b763; }
        }

        public TShapeOptionsRecord ChunkedSend(int index)
        {
            return HasFieldRVA[index];
        }

        public TShapeOptionsRecord RemoveApiKey(int index)
        {
            return ApiKey[index];
        }

        public void SendEof()
        {
            ApiKey.HttpHeadAsync();
        }
    }
}
