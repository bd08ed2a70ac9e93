/*
 * Inserts a vertical page break right of the tag's column, shifted by the column offset, when an
 * output workbook exists, then runs the base evaluation.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class HelperResult: TTagValue
    {
        internal HelperResult(string headerText, TOneCellValue footerText):
            base(headerText, TValueType.VPageBreak, -1)
        {
        }

        protected override void DoEvaluate(int row, int col, int rowOffset, int colOffset, TReportValue values)
        {
            if (values.Xls != null)
                checked
                {
                    // A tag in column 3 with colOffset 1 puts the break at column 5.
                    values.Xls.InsertVPageBreak(col + 1 + colOffset, true);
                }
                
            base.DoEvaluate(row, col, rowOffset, colOffset, values);
        }

    }
}
