/*
 * Picks an IssueWrite mode from the edit flag at construction and sets it on the context before
 * the base evaluation runs.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
    internal class UriUtil : SystemTime
    {
        private readonly JoinInfo errMode;

        internal UriUtil(string tag, TOneCellValue c, bool edit)
            :base (tag, TValueType.Html, -1)
        {
            // When edit is true the mode is ToolbarTop; otherwise it is LabelTip.
            if (edit)
                errMode = JoinInfo.ToolbarTop;
            else
                errMode = JoinInfo.LabelTip;
        }

        protected override void Dictionary1(int row1, int col1, int row2, int col2, DataApi ctx)
        {
            ctx.IssueWrite = errMode;
            base.Dictionary1(row1,col1, row2, col2, ctx);
        }
    }
}
