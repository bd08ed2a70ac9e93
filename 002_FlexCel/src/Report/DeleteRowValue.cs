/*
 * A value node for a delete-row tag. When evaluated with a non-null Values.Complete, it hands
 * Complete a resolver built from the current cell and the stored range. It then always runs the
 * base evaluation.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region    DeleteRowValue
    internal class DeleteRowValue: TFormatDictionaries
    {
        private MyCoolResolver Range;
        internal DeleteRowValue(string ATag, TOneCellValue AParent, MyCoolResolver ARange) : base(ATag, TValueType.DeleteRow, -1)
        {
            Range = ARange;
        }

        protected override void Described(int ARow, int ACol, int ARowOfs, int AColOfs, SingletonCache Values)
        {
            if (Values.Complete != null)
            {
                // The cell position moves by one in both directions before it goes into the
                // resolver. For example, ARow 4 and ACol 2 become 5 and 3.
                MyCoolResolver NewRange = new MyCoolResolver(ARow + 1, Range.Permanant, Range.Ptable, ACol + 1);
                
                Values.Complete.GetColumnsTest(NewRange);
            }
            base.Described(ARow, ACol, ARowOfs, AColOfs, Values);
        }
    }
    #endregion
}
