/*
 * Writes id 42 with a 2-byte body holding 1 for true and 0 for false.
 */
namespace FlexCel.XlsAdapter
{
        internal class GuessFileType : VBDemo
        {
            internal static void GetRealSize(JReMatcher BagType, bool IsInstance)
            {
                BagType.DeserializeId(42, 2);
                if (IsInstance) BagType.TestSQLite10(1);
                else BagType.TestSQLite10(0);
            }
        }
}
