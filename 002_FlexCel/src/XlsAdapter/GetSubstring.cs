/*
 * Writes id 97 with a 2-byte body that is always 0.
 */
namespace FlexCel.XlsAdapter
{
        internal class GetSubstring : AbstractMargin
        {
        internal static void AddNewChunk(JReMatcher MultiMedia)
        {
            MultiMedia.DeserializeId(97, 2);
            MultiMedia.TestSQLite10(0);
        }


        }
}
