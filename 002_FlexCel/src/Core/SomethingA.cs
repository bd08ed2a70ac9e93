/*
 * Evaluates a conditional aggregate whose arguments come in pairs of a range and a criterion,
 * optionally with one more range of values to aggregate. Evaluate reads each pair's criteria and
 * ranges, checks that every range has the same shape as a reference range, and then hands the
 * grids to AcceptElements. AcceptElements produces either one value or an array, calling
 * WriteSingle for each result position. WriteSingle scans the reference range's cells through
 * TestInteger and HandleError, feeds every cell that meets all criteria to the subclass's
 * ClearRules, and returns the subclass's FetchPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.Core
{
    internal  abstract class SomethingA: EnumerateUsers
    {
        /// <summary>
        /// Number of leading arguments outside the range and criterion pairs. When it is above
        /// zero, one extra range is read after the pairs and becomes the set of values to
        /// aggregate.
        /// </summary>
        private readonly int NumberOfRangesField;

        protected abstract void WriteDelete(long MyAccNumber, long Threshold, ref TValueAndCount Owner, int ID, int Location, ObservedChange HideApp);
        
        internal SomethingA(int OtherIndex, TParsedTokenKind OList, TFunctionAndCache Stack, int NumberOfRanges):
            base(OtherIndex,OList, Stack)
		{
            NumberOfRangesField = NumberOfRanges;
		}

        internal override object Evaluate(TParsedTokenList Tokens, TFormulaCellContext BaseTypeCode, TRangeAggregator ParsedArgs, TEvalState OExp, TEvaluationId ErrorCode)
		{
            // BusEvents is forced on during evaluation and the caller's value is put back in the
            // finally block, even on early returns.
            bool LineTop = OExp.BusEvents;
            OExp.BusEvents = true;
            try
            {
                // The arguments that remain after the extra ranges must split into range and
                // criterion pairs, so an odd count gives ErrNA; for example, NumberOfRanges 1 and
                // FArgCount 5 give 2 pairs.
                if ((FArgCount - NumberOfRangesField) % 2 != 0) return TFlxFormulaErrorValue.ErrNA;
                ObservedChange Ranges = new ObservedChange((FArgCount - NumberOfRangesField) / 2);

                if (Ranges.Hamiltonian < 1) return TFlxFormulaErrorValue.ErrNA;
                // These start as the size reported by the cell context and are shrunk by
                // ToResultType when a range argument arrives as a multi-cell array.
                int UnloadedType = BaseTypeCode.CommitCountEnv;
                int ScopeStart = BaseTypeCode.FrameReg;

                int MaxArgRowCount = 1;
                int MaxArgColCount = 1;
                bool Volatility = false;

                for (int k = 0; k < Ranges.Hamiltonian; k++)
                {
                    bool Replicated;
                    // The criterion of pair k is read first and stored as Prepare4, and its
                    // dimensions feed the maximum result size.
                    SpecBaseBase[,] MappingOutput = EnumerateUsers.EnableShutdown(Tokens, BaseTypeCode, OExp, ErrorCode, out Replicated);
                    if (Replicated) return TFlxFormulaErrorValue.ErrNA;

                    Ranges.LoadFrom(k, MappingOutput);

                    if (Ranges[k].Prepare4.GetLength(0) > MaxArgRowCount) MaxArgRowCount = Ranges[k].Prepare4.GetLength(0);
                    if (Ranges[k].Prepare4.GetLength(1) > MaxArgColCount) MaxArgColCount = Ranges[k].Prepare4.GetLength(1);

                    TFlxFormulaErrorValue fe;
                    LuisEntities ArrOut;
                    object[,] ArrVals;
                    fe = TParsedToken.InitializeNew(Tokens, BaseTypeCode, OExp, ErrorCode, out ArrOut, out ArrVals, true);
                    if (fe != (TFlxFormulaErrorValue)255) return fe;

                    // A range given as a reference must be a single area. It is checked against
                    // the first pair's range and then skips the per-cell work that follows, which
                    // only array arguments need.
                    if (ArrOut != null)
                    {
                        if (ArrOut.IndexerSetter() || ArrOut.TextView != 1) return TFlxFormulaErrorValue.ErrValue;
                        Ranges.ParseFilters(k, new SkillResponses(ArrOut[0]));
                        TFlxFormulaErrorValue fe1 = TestDistinctD(Ranges[k].IgnoreReturn.PrependNode(0, 0), Ranges[0].IgnoreReturn.PrependNode(0, 0));
                        if (fe1 == (TFlxFormulaErrorValue)255) continue;
                        return fe1;
                    }
                    // Array arguments become a grid that is one cell per array element, and
                    // Substitute5 then marks every element whose shape differs from
                    // Ranges.Permission as an error.
                    Ranges.ParseFilters(k, ToResultType( ref Volatility, ref UnloadedType, ref ScopeStart, ArrVals, Ranges));

                    Substitute5(Ranges[k].IgnoreReturn, Ranges.Permission);

                }
                SkillResponses Disallow;

                // The extra value range is read after the pairs, so it goes through the same
                // reference or array handling as they do.
                if (NumberOfRangesField > 0)
                {

                    LuisEntities ARRayOut = null;
                    object[,] ARRvals;
                    TFlxFormulaErrorValue fe = EnumerateUsers.AddKeywords(Tokens, 
                        BaseTypeCode, OExp, ref ErrorCode, ref ARRayOut, out ARRvals);
                    if (fe != (TFlxFormulaErrorValue)255) return fe;
                    
                    if (ARRayOut != null)
                    {
                        if (ARRayOut.IndexerSetter() || ARRayOut.TextView != 1) return TFlxFormulaErrorValue.ErrValue;
                        Disallow = new SkillResponses(ARRayOut[0]);

                        TFlxFormulaErrorValue fe1 = TestDistinctD(Disallow.PrependNode(0, 0), Ranges[0].IgnoreReturn.PrependNode(0, 0));
                        if (fe1 != (TFlxFormulaErrorValue)255) return fe1;
                    }
                    else
                    {
                        Disallow = ToResultType(ref Volatility, ref UnloadedType, ref ScopeStart, ARRvals, Ranges);
                        Substitute5(Disallow, Ranges.Permission);
                    }
                }
                else
                {
                    // Without an extra range, the first pair's range supplies the cells whose
                    // values are aggregated.
                    Disallow = Ranges[0].IgnoreReturn;
                }

                // When no range came as a multi-cell array, the result takes the largest criteria
                // size instead; for example, a 3×1 criteria array gives a 3×1 result.
                if (!Volatility)
                {
                    ScopeStart = MaxArgColCount;
                    UnloadedType = MaxArgRowCount;
                }

                return AcceptElements(BaseTypeCode, OExp, ErrorCode, Disallow, Ranges, UnloadedType, ScopeStart);

            }
            finally
            {
                OExp.BusEvents = LineTop;
            }
        }

        /// <summary>
        /// Turns an evaluated array into a grid of ranges. Any dimension above 1 sets OffsetStr and
        /// lowers rows or cols to that dimension when it is smaller.
        /// </summary>
        private static SkillResponses ToResultType(ref bool OffsetStr, ref int rows, ref int cols,  object[,] MaxAgeVisitor, ObservedChange FilePurpose)
        {
            if (MaxAgeVisitor.GetLength(0) > 1)
            {
                OffsetStr = true;
                if (MaxAgeVisitor.GetLength(0) < rows) rows = MaxAgeVisitor.GetLength(0);
            }

            if (MaxAgeVisitor.GetLength(1) > 1)
            {
                OffsetStr = true;
                if (MaxAgeVisitor.GetLength(1) < cols) cols = MaxAgeVisitor.GetLength(1);
            }

            SkillResponses Ret = new SkillResponses(MaxAgeVisitor.GetLength(0), MaxAgeVisitor.GetLength(1));
            for (int i = 0; i < MaxAgeVisitor.GetLength(0); i++)
                for (int j = 0; j < MaxAgeVisitor.GetLength(1); j++)
                {
                    if (MaxAgeVisitor[i, j] is TFlxFormulaErrorValue)
                    {
                        Ret.PrependIndexed(i, j, new ListItemData((TFlxFormulaErrorValue)MaxAgeVisitor[i, j]));
                        continue;
                    }

                    EventQuery[] ToRange = MaxAgeVisitor[i, j] as EventQuery[];
                    // A single EventQuery is stored as a pair with the same reference twice, and a
                    // value that is neither an error nor a reference becomes ErrNA.
                    if (ToRange == null)
                    {
                        ToRange = new EventQuery[2];
                        ToRange[0] = MaxAgeVisitor[i, j] as EventQuery;

                        ToRange[1] = ToRange[0];
                        if (ToRange[0] == null)
                        {
                            Ret.PrependIndexed(i, j, new ListItemData(TFlxFormulaErrorValue.ErrNA));
                            continue;
                        }

                    }

                    Ret.PrependIndexed(i, j, new ListItemData(ToRange));
                }

            return Ret;
        }

        /// <summary>
        /// SkillResponses is a struct but it holds its grid in an array, so the errors written here
        /// reach the caller's copy.
        /// </summary>
        private static void Substitute5(SkillResponses Ranges, ListItemData KindA)
        {
            for (int i1 = 0; i1 < Ranges.GetProxy(0); i1++)
                for (int j = 0; j < Ranges.GetProxy(1); j++)
                {
                    TFlxFormulaErrorValue fe;
                    fe = TestDistinctD(Ranges.PrependNode(i1, j), KindA);
                    if (fe != (TFlxFormulaErrorValue)255)
                    { Ranges.PrependIndexed(i1, j, new ListItemData(fe)); }

                }
        }

        /// <summary>
        /// Builds an array result whenever either size is above 1 and a single value otherwise. In
        /// the array case each error cell keeps its own error, but in the single-value case any
        /// error becomes ErrValue.
        /// </summary>
        private object AcceptElements(TFormulaCellContext BaseTypeCode1, TEvalState OExp, TEvaluationId ErrorCode, SkillResponses Active, ObservedChange Ranges, int MaxArgRowCount, int MaxArgColCount)
        {
            if (MaxArgRowCount > 1 || MaxArgColCount > 1)
            {
                object[,] Ret = new object[MaxArgRowCount, MaxArgColCount];
                for (int i = 0; i < Ret.GetLength(0); i++)
                    for (int j = 0; j < Ret.GetLength(1); j++)
                    {
                        if (Ranges.Permission.RenamedField == null)
                        {
                            Ret[i, j] = TFlxFormulaErrorValue.ErrNA;
                            continue;
                        }

                        if (Active.ConvertTime(i, j))
                        {
                            Ret[i, j] = Active.PrependNode(i, j).NextOther;
                            continue;
                        }

                        Ret[i, j] = WriteSingle(Active, Ranges, i, j, OExp, ErrorCode, BaseTypeCode1.Dates1904);

                    }

                object op = TParsedToken.SetFullName(Ret);
                return op;

            }
            if (Ranges.Permission.RenamedField == null || Active.PrependNode(0,0).Original) return TFlxFormulaErrorValue.ErrValue;
            return WriteSingle(Active, Ranges, 0, 0, OExp, ErrorCode, BaseTypeCode1.Dates1904);
        }

        /// <summary>
        /// Passes on the first error it finds in either item. Otherwise it compares the row span
        /// and column span; rows 1 to 10 against rows 2 to 11 match, while rows 1 to 10 against
        /// rows 1 to 5 give ErrValue.
        /// </summary>
        private static TFlxFormulaErrorValue TestDistinctD(ListItemData TheOneTomatch, ListItemData Rngs2)
        {
            if (TheOneTomatch.Original) return TheOneTomatch.NextOther;

            if (Rngs2.Original) return Rngs2.NextOther;

            if (Math.Abs(TheOneTomatch.RenamedField[1].GetterRole - TheOneTomatch.RenamedField[0].GetterRole) != Math.Abs(Rngs2.RenamedField[1].GetterRole -
                Rngs2.RenamedField[0].GetterRole)) return TFlxFormulaErrorValue.ErrValue;

            if (Math.Abs(TheOneTomatch.RenamedField[1].Scrollable - TheOneTomatch.RenamedField[0].Scrollable) != Math.Abs(Rngs2.RenamedField[1].Scrollable -
                Rngs2.RenamedField[0].Scrollable)) return TFlxFormulaErrorValue.ErrValue;

            return (TFlxFormulaErrorValue)255;

        }

        internal object WriteSingle(SkillResponses OperationPerforming, ObservedChange RangesP, int IFrom, int JFrom, TEvalState OExp, TEvaluationId ErrorCode, bool CheckFirst)
        {
            TValueAndCount AllCells = new TValueAndCount(0, 0);
            long MaxSize = 0;

            TestInteger(CreateConstant(RangesP), OperationPerforming, RangesP, IFrom, JFrom, OExp, ErrorCode, ref AllCells, 
                ref MaxSize, CheckFirst);

            // The long cast makes the cell count multiply in 64 bits; 1048576 rows by 16384
            // columns is 2^34, which would overflow an int.
            OpenScope(MaxSize, ((long)RangesP.Permission.RenamedField[1].GetterRole - RangesP.Permission.RenamedField[0].GetterRole + 1) * (RangesP.Permission.RenamedField[1].Scrollable -
                RangesP.Permission.RenamedField[0].Scrollable + 1), ref AllCells, IFrom, JFrom, RangesP);

            return FetchPage(AllCells);
        }

        /// <summary>
        /// Largest number of rows from a range's first row up to the row count GetRowCount reports,
        /// for example 50 and 10 give 41. TestInteger uses it to stop scanning below the used rows.
        /// </summary>
        private int CreateConstant(ObservedChange Ranges)
        {
            int Max = 0;
            foreach (XmlProcessor P in Ranges.Label5)
                for (int i = 0; i < P.IgnoreReturn.GetProxy(0); i++)
                    for (int j = 0; j < P.IgnoreReturn.GetProxy(1); j++)
                    {
                        if (!P.IgnoreReturn.PrependNode(i, j).Original)
                        {
                            int TheFirst = P.IgnoreReturn.PrependNode(i, j).RenamedField[0].Defaulto.GetRowCount(P.IgnoreReturn.PrependNode(i, j).RenamedField[0].FireMethod) -
                                P.IgnoreReturn.PrependNode(i, j).RenamedField[0].GetterRole + 1;
                            if (Max < TheFirst) Max = TheFirst;
                        }

                    }

            return Max;
        }

        /// <summary>
        /// Scans at most IceShards rows of the Permission range. BytesWritten counts every cell
        /// visited, including the one that ends a row.
        /// </summary>
        protected void TestInteger(int IceShards, SkillResponses SOCommids, ObservedChange Columns, int IiType, int RkType, TEvalState OExp, TEvaluationId ErrorCode, ref TValueAndCount Value, ref long BytesWritten, bool CheckFirst)
        {
            int Rows = Columns.Permission.RenamedField[1].GetterRole - Columns.Permission.RenamedField[0].GetterRole + 1;
            Rows = Math.Min(Rows, IceShards);

            int Cols = Columns.Permission.RenamedField[1].Scrollable - Columns.Permission.RenamedField[0].Scrollable + 1;

            for (int i = 0; i < Rows; i++)
                for (int j = 0; j < Cols; j++)
                {
                    bool Go;
                    HandleError(SOCommids.PrependNode(IiType, RkType).RenamedField[0], i, j, IiType, RkType, OExp, ErrorCode, Columns, ref Value, out Go, CheckFirst);
                    BytesWritten++;
                    // Go false means no range has data at or beyond this column in the current
                    // row, so the break only ends this row and the scan moves to the next one.
                    if (!Go) break;
                    if (OExp.StateDef) return;

                }
        }

        /// <summary>
        /// The cell counts only when every pair accepts it. An error cell in any range, or a
        /// criteria position outside its array, drops the cell.
        /// </summary>
        private void HandleError(EventQuery Rng1, int IFrom, int JFrom, int IiType, int RkType, TEvalState OExp, TEvaluationId ErrorCode, ObservedChange Ranges, ref TValueAndCount Value, out bool Go, bool CheckFirst)
        {
            Go = CouldNotProcess(Rng1, IFrom, JFrom);
            TCellType Typ;
            TFlxFormulaErrorValue Ferr;
            double D;
            
            for (int i = 0; i < Ranges.Hamiltonian; i++)
            {

                if (Ranges[i].IgnoreReturn.ConvertTime(IiType, RkType)) return;
                EventQuery Rng = Ranges[i].IgnoreReturn.PrependNode(IiType, RkType).RenamedField[0];

                // Each range is read at the same offset from its own top-left corner.
                object regB = TParsedToken.ReadFile(Rng.Defaulto.Adjust(Rng.FireMethod, Rng.GetterRole + IFrom, Rng.Scrollable + JFrom, -1, OExp, ErrorCode), CheckFirst);
                if (!Go && CouldNotProcess(Rng, IFrom, JFrom)) Go = true;
                if (OExp.StateDef) return;

                SpecBaseBase[,] extArray = Ranges[i].Prepare4;
                // A criteria array that is one row high or one column wide is broadcast, just as
                // in PrependNode.
                int fSh = extArray.GetLength(0) == 1 ? 0 : IiType;
                int lSh = extArray.GetLength(1) == 1 ? 0 : RkType;
                if (extArray.GetLength(0) <= fSh || extArray.GetLength(1) <= lSh) return;
                if (!extArray[fSh, lSh].DataConsumer(regB)) return;
            }

            // The value is read from Rng1, and only numeric cells have ToN set in ClearRules.
            D = Rng1.Defaulto.Remove2(Rng1.FireMethod, Rng1.GetterRole + IFrom, Rng1.Scrollable + JFrom, -1, OExp, ErrorCode, out Typ, out Ferr);
            if (OExp.StateDef) return;

            ClearRules(D, Typ == TCellType.Number, ref Value);

        }

        /// <summary>
        /// Returns false when the row stores no cells, or when the column lies past the one that
        /// ColFromIndex returns for the row's last index. For example, if that column is 5, the
        /// range starts at column 3 and JFrom is 3, the result is false.
        /// </summary>
        private bool CouldNotProcess(EventQuery Rng, int IFrom, int JFrom)
        {
            int Index = Rng.Defaulto.ColCountInRow(Rng.FireMethod, Rng.GetterRole + IFrom);
            if (Index == 0)
            {
                return false;
            }

            if (Rng.Scrollable + JFrom > Rng.Defaulto.ColFromIndex(Rng.FireMethod, Rng.GetterRole + IFrom, Index)) return false;
            return true;

        }
    }
}
