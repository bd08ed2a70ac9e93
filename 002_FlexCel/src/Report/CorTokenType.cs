/*
 * Inserts a horizontal page break below the tag's row, shifted by the row offset, when an output
 * workbook exists, then runs the base evaluation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class CorTokenType: TTagValue
    {
        internal CorTokenType(string headerText, TOneCellValue footerText):
            base(headerText, TValueType.HPageBreak, -1)
        {
        }

        protected override void DoEvaluate(int row, int col, int rowOffset, int colOffset, TReportValue values)
        {
            if (values.Xls != null)
                checked
                {
                    // A tag on row 5 with rowOffset 2 puts the break at row 8.
                    values.Xls.InsertHPageBreak(row + 1 + rowOffset, true);
                }
                
            base.DoEvaluate(row, col, rowOffset, colOffset, values);
        }
    }
}
