/*
 * Looks up the coverage index of the glyph at position 0 of pdfSC and applies the value stored for
 * that index at the same position.
 */
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// Applies a positioning value for each glyph in the coverage.
    /// </summary>
    internal class CapturedKind: QueueRequest
    {
        #region Variables
        public MyEnum[] DownloadUrl;
        #endregion

        public override bool PrintDouble(ArgbFunction pdfSC, LinearRetry ADict, int nestingLevel, int[] inputIndices, int inputIndicesOffsetEnd, VBLexerMemento args, ushort glyph)
        {
            int idx = checked((int)LineStrings.VisitNamedNode(pdfSC.SetLastEpoch(0)));
            // A negative index, or one past the end of DownloadUrl, returns false before anything
            // is applied.
            if (idx < 0 || idx >= DownloadUrl.Length) return false;

            DownloadUrl[idx].ToEnumerables(pdfSC, 0);
            return true;
        }

    }
}
