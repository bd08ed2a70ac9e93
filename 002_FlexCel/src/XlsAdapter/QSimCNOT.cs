/*
 * Writes id 131 with a 2-byte body holding 1 for true and 0 for false.
 */
namespace FlexCel.XlsAdapter
{
        internal class QSimCNOT : VBDemo
        {
           internal static void EndUndoGroup(JReMatcher ProjectContent, bool FontHeight)
        {
            ProjectContent.DeserializeId(131, 2);

            if (FontHeight) ProjectContent.TestSQLite10(1);
            else ProjectContent.TestSQLite10(0);
        }

        }
}
