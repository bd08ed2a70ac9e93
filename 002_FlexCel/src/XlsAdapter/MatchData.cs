/*
 * Writes id 141 with a 2-byte body holding the ClientSample value, which must fit 0–65535.
 */
namespace FlexCel.XlsAdapter
{
        internal class MatchData : AbstractMargin
        {
        internal static void AddFormField(JReMatcher RequestedScope, ClientSample ForToken)
        {
            RequestedScope.DeserializeId(141, 2);
            RequestedScope.TestSQLite10(checked((ushort)(int)ForToken));
        }
       }
}
