/*
 * Writes id 130 with a 2-byte body holding 1 for true and 0 for false.
 */
namespace FlexCel.XlsAdapter
{
        internal class VectorReader : VBDemo
        {
            internal static void TestRegex(JReMatcher RecurringId, bool TheString1)
        {
            RecurringId.DeserializeId(130, 2);

            if (TheString1) RecurringId.TestSQLite10(1);
            else RecurringId.TestSQLite10(0);
        }

        }
}
