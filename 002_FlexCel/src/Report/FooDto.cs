/*
 * Inserts a horizontal page break in the output sheet just below the current row, shifted by the
 * row offset, then lets the base class finish.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class FooDto: NodeList
    {
        internal FooDto(string name, TOneCellValue valueList)
            : base(name, TValueType.HPageBreak, -1)
        {
        }

        protected override void MarkAsChanged(int row, int col, int rowOffset, int colOffset, IndexedNode result)
        {
            if (result.AllUpper != null)
                result.AllUpper.InsertHPageBreak(checked(row + 1 + rowOffset), true);
            
            base.MarkAsChanged(row, col, rowOffset, colOffset, result);
        }
    }
}
