/*
 * Writes a line followed by a newline through LeafEnumerate.VisitChoice.
 */
namespace FlexCel.Pdf
{
    internal static class TextNode
    {
        public static void TestInc(Widget1 sw, string line)
        {
            LeafEnumerate.VisitChoice(sw, line);
        }
    }
}
