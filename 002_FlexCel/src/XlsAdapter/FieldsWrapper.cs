/*
 * Writes id 43 with a 2-byte body that is 1 when ReadAs is true and 0 otherwise.
 */
namespace FlexCel.XlsAdapter
{
        internal class FieldsWrapper : VBDemo
        {
            internal static void PrintByteArray(JReMatcher NumberReturned, bool ReadAs)
            {
                NumberReturned.DeserializeId(43, 2);
                if (ReadAs) NumberReturned.TestSQLite10(1);
                else NumberReturned.TestSQLite10(0);
            }
        }
}
