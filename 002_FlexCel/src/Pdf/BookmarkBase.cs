/*
 * Working state for WriteDelegate's steps: the source text, the span being processed, and the
 * reordered output.
 */
using System.Text;
namespace FlexCel.Pdf
{
    internal class BookmarkBase
    {
        public string UsingClauses;
        internal SqlBuilder HscalespinRed;
        internal StringBuilder EmailPrompt;
    }
}
