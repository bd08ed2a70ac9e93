/*
 * Overrides ReadOperand to return false for every workbook and cell position.
 */
namespace FlexCel.Core
{
    internal class GotoOrigin : SuperKlass
    {
        internal override bool ReadOperand(ExcelFile xls, TEvalState settings, TEvaluationId missing, int rowPos, int colPos)
        {
            return false;
        }
    }
}
