/*
 * Inserts a vertical page break in the output sheet just right of the current column, shifted by
 * the column offset, then lets the base class finish.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class PartialClass: NodeList
    {
        internal PartialClass(string name, TOneCellValue valueList)
            : base(name, TValueType.VPageBreak, -1)
        {
        }

        protected override void MarkAsChanged(int row, int col, int rowOffset, int colOffset, IndexedNode result)
        {
            if (result.AllUpper != null)
                result.AllUpper.InsertVPageBreak(checked(col + 1 + colOffset), true);
            
            base.MarkAsChanged(row, col, rowOffset, colOffset, result);
        }    
    }
}
