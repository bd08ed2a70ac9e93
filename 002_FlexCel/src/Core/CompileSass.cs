/*
 * Evaluates a cell against the range that Workbook.GetWhatIfTable returns for the two stored
 * indices plus one. The two optional addresses returned with that range are recorded in a new
 * evaluation state. Depending on those addresses, one or two input values are read from the
 * workbook. A final workbook evaluation then runs at a position chosen from the range's corner or
 * the current cell, using the new state. If no range is found the result is #N/A; a range whose
 * Top is zero or less gives #REF!.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal class CompileSass : HomeAddress
    {
        internal Int32 CorAppDomain;
        internal Int32 ReadLocalTime;


        internal CompileSass(Int32 IsInvalid, Int32 ExpectedUser) : base(0)
        {
            CorAppDomain = IsInvalid;
            ReadLocalTime = ExpectedUser;
        }


        internal override TParsedTokenKind TypeMap { get { return TParsedTokenKind.Stopped; } }
        internal override bool RepeatSimple(HomeAddress Executor)
        {
            if (!base.RepeatSimple(Executor)) return false;
            CompileSass Sej = Executor as CompileSass;
            if (Sej == null) return false;

            if (Sej.CorAppDomain != CorAppDomain || Sej.ReadLocalTime != ReadLocalTime) return false;

            return true;
        }

        internal override object Evaluate(TParsedTokenList Interfaces, TFormulaCellContext PlaParent, TRangeAggregator CurrentView, TEvalState Server, TEvaluationId TagCacheData)
        {
            TEvalState newFr = Server.CheckModifier();

            // Stores the current cell one-based. CaptureRaw + 1 fills the row slot and Conditional
            // + 1 the column slot, matching how the Adjust calls below use them.
            newFr.CaseBlocks = PlaParent.CaptureRaw + 1;
            newFr.CurveR = PlaParent.Conditional + 1;
            newFr.Iscarded = PlaParent.Sheet;
            TCellAddress minimum;
            TCellAddress maximum;
            TXlsCellRange cr = PlaParent.Workbook.GetWhatIfTable(PlaParent.Sheet, CorAppDomain + 1, ReadLocalTime + 1, out minimum, out maximum);
            if (cr == null) return TFlxFormulaErrorValue.ErrNA;

            // A missing address is stored as row 0 and column 0. SeqToTypeArray on each pair then
            // picks the branches below.
            if (minimum != null)
            {
                newFr.SharedCache.NestedScope = minimum.Row;
                newFr.SharedCache.MaxAge = minimum.Col;
            }
            else
            {
                newFr.SharedCache.NestedScope = 0;
                newFr.SharedCache.MaxAge = 0;
            }

            if (maximum != null)
            {
                newFr.Coral.NestedScope = maximum.Row;
                newFr.Coral.MaxAge = maximum.Col;
            }
            else
            {
                newFr.Coral.NestedScope = 0;
                newFr.Coral.MaxAge = 0;
            }

            if (cr.Top <= 0) return TFlxFormulaErrorValue.ErrRef;

            // MB and MC are the row just above the range and the column just left of it. Example:
            // Top 5 and Left 3 give MB 4 and MC 2.
            int MB = cr.Top - 1;
            int MC = cr.Left - 1;
            int yzst, yzsc;
            // When SharedCache reports true, the column comes from the current cell and OutputBus
            // stays null. Otherwise the column becomes MC, and OutputBus holds the result of
            // evaluating row MB at the current cell's column + 1.
            if (newFr.SharedCache.SeqToTypeArray())
            {
                yzst = PlaParent.Conditional + 1;
                newFr.OutputBus = null;
            }
            else
            {
                yzst = MC;
                newFr.OutputBus = PlaParent.Workbook.Adjust(PlaParent.Sheet, MB, PlaParent.Conditional + 1, -1, Server, TagCacheData);
            }

            // The same choice is made for rows through Coral: either the current row + 1, or MB
            // with MockModule2 holding the value at the current row + 1 and column MC.
            if (newFr.Coral.SeqToTypeArray())
            {
                yzsc = PlaParent.CaptureRaw + 1;
                newFr.MockModule2 = null;
            }
            else
            {
                yzsc = MB;
                newFr.MockModule2 = PlaParent.Workbook.Adjust(PlaParent.Sheet, PlaParent.CaptureRaw + 1, MC, -1, Server, TagCacheData);
            }

            // Only this last call receives newFr; the two input reads above run with the caller's
            // state Server.
            return PlaParent.Workbook.Adjust(PlaParent.Sheet, yzsc, yzst, -1, newFr, TagCacheData);
        }
    }
}
