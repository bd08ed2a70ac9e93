/*
 * Maps a 16-bit value through a sorted array of ranges. TestFreeze binary-searches with
 * MatchResult for the range containing the value and returns that range's base plus the offset
 * into it, or -1 when no range contains it. IsBaseMethod sizes the array, and CallReadValue must
 * fill every slot in sorted order.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;
    using FlexCel.Core;
    #endregion

    #region Class MvxTraceTrace

    internal class MvxTraceTrace : AssignableExpr
    {
        private MvxDebugTrace[] SassCompiler;
        public void IsBaseMethod(int HtmlAttributes) { SassCompiler = new MvxDebugTrace[HtmlAttributes]; }

        public override int TestFreeze(UInt16 UnsavedValue)
        {
            MvxDebugTrace searchElement = new MvxDebugTrace(UnsavedValue, UnsavedValue, 0);

            int pos = Array.BinarySearch(SassCompiler, searchElement, MatchResult.MultiThread);
            if (pos < 0) return -1;

            // Example: a range with IsDateTime 10 and NonPublic 100 maps 13 to 100 + 13 - 10 =
            // 103.
            return SassCompiler[pos].NonPublic + UnsavedValue - SassCompiler[pos].IsDateTime;
        }
        internal void CallReadValue(int SecretColumn, UInt16 ContentMD5, UInt16 NumberToTake, UInt16 ConsumedData) { SassCompiler[SecretColumn] = new MvxDebugTrace(ContentMD5, NumberToTake, ConsumedData); }
    }
    #endregion
}
