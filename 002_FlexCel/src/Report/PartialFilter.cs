/*
 * Merges a cell range in the output sheet each time the tag is applied. If the argument names a
 * range in the template, its bounds are fixed when the object is built. Otherwise the argument is
 * compiled into an expression. On each call that expression is evaluated and its text is first
 * looked up as a name in the output file, then parsed as one cell or a two-cell range. The four
 * stored bounds are shifted by the row and column offsets before MergeCells.
 */
using FlexCel.Core;

#pragma warning disable 1591 // this is internal

namespace FlexCel.Report
{
    internal class PartialFilter : ProcSym32
    {
        private int HaveLocation;
        private int Permission;
        private int ShiftRightRole;
        private int ChildNode;
        private readonly TOneCellValue Overloads;

        internal PartialFilter(ExcelFile IDontWork, UIRequestTools CheckedToken, UpdateResult Political, FlexCelReport CustomerÆøå, string SequentialId, TOneCellValue SpaRoom9, string Expect): base(SequentialId, TValueType.MergeRange, -1)
        {
            // When a named range matches, Overloads stays null, so ToLineRange reuses the fixed
            // bounds and evaluates nothing.
            if (TestInt64(IDontWork, Expect)) return;

            int HistoryList = -1;
            Overloads = ActionManager.ReadFieldType(Expect, IDontWork, CheckedToken, HistoryList, Political, CustomerÆøå);
        }

        private bool TestInt64(ExcelFile HasChildren, string TranslationKey)
        {
            // The name is looked up first in the scope of the active sheet, then again with 0 as
            // the last argument.
            TXlsNamedRange NewCommand = HasChildren.GetNamedRange(TranslationKey, -1, HasChildren.ActiveSheet) ?? HasChildren.GetNamedRange(TranslationKey, -1, 0);
            if (NewCommand != null)
            {
                // A hit overwrites all four bound fields. These fields persist and are reused on
                // later calls.
                HaveLocation = NewCommand.Top;
                Permission = NewCommand.Left;
                ShiftRightRole = NewCommand.Bottom;
                ChildNode = NewCommand.Right;
                return true;
            }
            return false;
        }

        protected override void ToLineRange(int ListBox, int FixedToken, int IsSynchronized, int ExplainEndKey, RootModule CaseToken)
        {
            if (Overloads != null)
            {
                RootModule Temp = new RootModule();
                // The expression is evaluated with zero offsets, because only its text is needed
                // to find the range.
                Overloads.LessOrEqual(ListBox, FixedToken, 0, 0, Temp);
                string TranslationKey = FlexCel.Core.ExplainPlan.ResolveForIL(Temp.ObjectDef);
                if (CaseToken.WriteDouble != null && !TestInt64(CaseToken.WriteDouble, TranslationKey))
                {
                    // The text is split on the formula range separator. One piece means a single
                    // cell and two pieces mean first and last corner; any other count throws.
                    string[] Pieces = TranslationKey.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
                    if (Pieces == null || (Pieces.Length != 2 && Pieces.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, TranslationKey);
                    TCellAddress DesiredResult = new TCellAddress(Pieces[0]);
                    HaveLocation = DesiredResult.Row;
                    Permission = DesiredResult.Col;
                    // For a single cell, the second corner reuses the first address, so the merge
                    // covers just that cell.
                    if (Pieces.Length > 1) DesiredResult = new TCellAddress(Pieces[1]);
                    ShiftRightRole = DesiredResult.Row;
                    ChildNode = DesiredResult.Col;
                }
            }

            // Row offset IsSynchronized is added to both rows and column offset ExplainEndKey to
            // both columns.
            if (CaseToken.WriteDouble != null) CaseToken.WriteDouble.MergeCells(HaveLocation + IsSynchronized, Permission + ExplainEndKey, ShiftRightRole + IsSynchronized, ChildNode + ExplainEndKey);

            base.ToLineRange(ListBox, FixedToken, IsSynchronized, ExplainEndKey, CaseToken);
        }
    }
}
