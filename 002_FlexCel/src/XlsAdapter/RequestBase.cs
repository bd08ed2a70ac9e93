/*
 * Writes id 132 with a 2-byte body that is 1 when SmallInteger is true and 0 otherwise.
 */
namespace FlexCel.XlsAdapter
{
        internal class RequestBase : VBDemo
        {
            internal static void GetAllUsers(JReMatcher TranslationKey, bool SmallInteger)
            {
                TranslationKey.DeserializeId(132, 2);

                if (SmallInteger) TranslationKey.TestSQLite10(1);
                else TranslationKey.TestSQLite10(0);
            }
        }
}
