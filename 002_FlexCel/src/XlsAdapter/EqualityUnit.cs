/*
 * Writes id 153 with a 2-byte body holding WrittenEvents; because of the checked cast, values
 * outside 0–65535 throw.
 */
namespace FlexCel.XlsAdapter
{
        internal  class EqualityUnit : AbstractMargin
        {
            internal static void MethodCallTest(JReMatcher AccessCode, int WrittenEvents)
            {
                AccessCode.DeserializeId(153, 2);
                AccessCode.TestSQLite10(checked((ushort)WrittenEvents));
            }
        }
}
