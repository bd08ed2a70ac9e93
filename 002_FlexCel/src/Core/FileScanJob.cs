/*
 * Counts the numeric cells in a workbook range, or the doubles in an array, and wraps the count in
 * a SomeRegistry whose value is 0. The range count is cached in the workbook's SearchForNode under
 * a key built from the bounds and the evaluation state, so a repeated lookup that hits returns the
 * stored registry without rescanning. TestQRTZNET152 joins two partial counts and passes errors
 * through.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
    [SuppressMessage("Design", "CA1034:DoNotNestTypes", Scope = "type", Target = "FlexCel.Core.FileScanJob")]
    class FileScanJob : TRangeAggregator
    {
        /// <summary>
        /// This is a shared instance; the class keeps no fields, so one object serves all callers.
        /// </summary>
        internal static readonly FileScanJob CygwinPath = new FileScanJob();

        internal override object HasModifierKey(TFormulaCellContext HasWarnings, int Values6, int ConceptId, int RelSeqPos, int Param2, int OptionValues, int Person, TEvalState JoinIdentifier, TEvaluationId OfficeLocation)
        {
            const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

            SendRunnerPage(ref Values6, ref ConceptId, ref RelSeqPos, ref Param2, ref OptionValues, ref Person);
            
            SomeRegistry res = null;

            GeoNearResult key = new GeoNearResult(Values6, ConceptId, RelSeqPos, Param2, OptionValues, Person, JoinIdentifier);
            // When SetMin returns true, the cached registry is returned at once and no cells are
            // scanned.
            if (HasWarnings.Workbook.SearchForNode.SetMin(TableType.MotionUtil, key, out res))
                return res;

            long cnt = 0;
                
            for (int r = Values6; r <= ConceptId; r++)
            {
                int rCnt = HasWarnings.Workbook.GetRowCount(r);
                for (int row = RelSeqPos; row <= OptionValues; row++)
                {
                    if (row > rCnt) break;

                    if (JoinIdentifier.FirstUpper && HasWarnings.Workbook.GetRowHidden(r, row)) continue;

                    for (int i = HasWarnings.Workbook.ColToIndex(r, row, Person); i > 0; i--)
                    {
                        int col = HasWarnings.Workbook.ColFromIndex(r, row, i);
                        if (col > Person || col == 0) continue;

                        if (col < Param2) break;
                        TCellType cType;
                        TFlxFormulaErrorValue err;
                        HasWarnings.Workbook.SimpleIntTest(r, row, col, i, JoinIdentifier, OfficeLocation, out cType, out err);
                        if (err != NoError)
                        {
                            // Error cells are skipped when StartingTime is set; otherwise they go
                            // on to the checks below.
                            if (JoinIdentifier.StartingTime) continue;
                        }

                        // With Queues set, the first cell that reaches this point makes the whole
                        // result ErrNA, returned before anything is cached.
                        if (JoinIdentifier.Queues) return TFlxFormulaErrorValue.ErrNA;

                        if (cType != TCellType.Number) continue;

                        // Only Number cells are counted; a range holding 5, "x" and 7 gives a
                        // count of 2.
                        cnt++;
                    }
                }
            }

            res = new SomeRegistry(0, cnt);
            // The new registry is stored under the same key, so later lookups with that key find
            // it.
            HasWarnings.Workbook.SearchForNode.OnGotFocus(TableType.MotionUtil, key, res);
            return res;
        }

        internal override object TestQRTZNET152(object AddMethod, object IsInternal, bool SqlFilter)
        {
            // Errors take precedence, first argument first. A null side counts as empty and the
            // other is returned; any other non-registry value gives ErrValue, and two registries
            // are joined by GetBackend.
            if (AddMethod is TFlxFormulaErrorValue) return AddMethod;
            if (IsInternal is TFlxFormulaErrorValue) return IsInternal;

            var o1 = AddMethod as SomeRegistry;
            var o2 = IsInternal as SomeRegistry;

            if (o1 == null)
            {
                if (AddMethod == null) return o2;
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (o2 == null)
            {
                if (IsInternal == null) return o1;
                return TFlxFormulaErrorValue.ErrValue;
            }
         
            return o1.GetBackend(o2);
        }

        internal override object AddIncludeFile(object[,] DelegateType)
        {
            SomeRegistry r  = new SomeRegistry(0, 0);
            for (int i = 0; i < DelegateType.GetLength(0); i++)
            {
                for (int j = 0; j < DelegateType.GetLength(1); j++)
                {
                    // Only doubles are counted here; errors and other values in the array are
                    // ignored, unlike in the cell scan.
                    if (DelegateType[i, j] is double)
                    {
                        r.Count++;
                    }
                }
            }

            return r;
        }
    }
}
