/*
 * Writes id 157 with a 2-byte body holding Remaining; values outside 0–65535 throw.
 */
namespace FlexCel.XlsAdapter
{
        internal class OAuthStrings : AbstractMargin
        {
        internal static void RemoveByName(JReMatcher Stylizer, int Remaining)
        {
            Stylizer.DeserializeId(157, 2);
            Stylizer.TestSQLite10(checked((ushort)Remaining));
        }

        }
}
