/*
 * Evaluates a formula function built from argument pairs, each pair coupling a criterion with a
 * range, plus HttpForm extra arguments. The pair ranges are checked for matching shape. A cell is
 * handed to the subclass only when the cells at the same offset in every range satisfy their
 * criteria. Evaluate gathers the arguments into an ObservedChange, and MakeCodedRID turns the
 * result into a scalar or an array. For each result position, WriteSingle runs AddField, which
 * walks the cells through GetTypedValue, then calls OpenScope and FetchPage. Subclasses supply
 * ClearRules, OpenScope and FetchPage, and all of them update one TValueAndCount per result
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.Core
{
    /// <summary>
    /// Base class for functions whose argument count is HttpForm plus an even number of pair
    /// arguments; CaseStatement, Assumes, DisposableLazy and NestedEnum pass 1, and SassCompiler
    /// passes 0.
    /// </summary>
    internal abstract class BsonInfo: ArrayChunk 
	{
        /// <summary>
        /// WriteSingle calls this after the scan with the number of cells visited, the cell count
        /// of the VideoGreeting range, the running total, the result position and the parameters,
        /// so a subclass can account for cells the scan never reached.
        /// </summary>
        protected abstract void OpenScope(long EngineVersion, long PackageGroupId, ref TValueAndCount FixImageUrls, int IncludeLibrary, int SitemapSchema, ObservedChange HyperLink);
        /// <summary>
        /// Number of arguments outside the pairs; when it is above zero, the aggregated range is
        /// read separately and an error found in it becomes the result.
        /// </summary>
        private readonly int HttpForm;

        internal BsonInfo(int MinLevel, TParsedTokenKind ZipCode, TFunctionAndCache ConferenceId, int ReadWriteProp):
            base(MinLevel, ZipCode, ConferenceId)
        {
            HttpForm = ReadWriteProp;
        }

        internal override object Evaluate(TParsedTokenList Nnl, TFormulaCellContext Rtd, TRangeAggregator ActionConfig, TEvalState AQuotedName, TEvaluationId ARecord)
        {
            // BusEvents is forced true for the whole evaluation, and the caller's value is put
            // back in the finally block, also on every early return.
            bool oldBF = AQuotedName.BusEvents;
            AQuotedName.BusEvents = true;
            try
            {
				// Example: HttpForm 1 with five arguments leaves four, which makes two pairs; with
				// four arguments the remainder of three is odd and gives #N/A.
				if ((FArgCount - HttpForm) % 2 != 0) return TFlxFormulaErrorValue.ErrNA; //#N/A, sintax error.
				ObservedChange BlesserParameters = new ObservedChange((FArgCount - HttpForm) / 2);
				int ParamCount = BlesserParameters.CorEval2;
				
				if (ParamCount < 1) return TFlxFormulaErrorValue.ErrNA; //#N/A, sintax error.

				
				// cRow and cCol start from the cell context and are kept only when ToSteps reports
				// a multi-row or multi-column reference array; otherwise MaxRows and MaxCols
				// replace them below.
				int cRow = Rtd.VariableName;
				int cCol = Rtd.AzureFederated;
				//this is a new boolean flag to test if we have continue because data is smaller than the condition range or smaller than the source range.
				bool DoSubtotals;
				//Test all arguments
                SkillResponses ConditionResult;

				int MaxRows=1;
				int MaxCols=1;
				DoSubtotals = false;
				for (int i = 0; i<ParamCount; i++)
				{
					bool bArgIsCellRef;
					//Test arg on range 1 and ref to allow array expressions also
					SpecBaseBase[,] cr = GetVenueAsync(Nnl, Rtd, AQuotedName, ARecord, out bArgIsCellRef);
					// A criterion that comes as a cell reference ends the call with #N/A.
					if (bArgIsCellRef) return TFlxFormulaErrorValue.ErrNA;
                    BlesserParameters.FindOne(i, cr);	
		            ParserService BooleanRange1;
                    object[,] RefValues1;
					// MaxRows and MaxCols track the largest criterion array, so a 3x1 criterion
					// gives a 3x1 result unless a reference array set DoSubtotals.
					if (BlesserParameters[i].NullableRoleId.GetLength(0) > MaxRows) MaxRows = BlesserParameters[i].NullableRoleId.GetLength(0);
					if (BlesserParameters[i].NullableRoleId.GetLength(1) > MaxCols) MaxCols = BlesserParameters[i].NullableRoleId.GetLength(1);

					// The pair's range arrives either as one ParserService range or as an array of
					// reference values; an error while reading it ends the evaluation.
					TFlxFormulaErrorValue err = TParsedToken.DecompileNodes(Nnl, Rtd, AQuotedName, ARecord, out BooleanRange1, out RefValues1, true);
					if (err != TFlxFormulaErrorValue.Undefined) return err;

					if (BooleanRange1 != null)
					{
						// A single range must be a single area, and its shape is compared with the
						// first pair's range, so pair 0 is compared with itself.
						if (BooleanRange1.IsStaticResult() || BooleanRange1.PaddingLeft != 1) return TFlxFormulaErrorValue.ErrValue; //result too big.
						BlesserParameters.TestArgb(i, new SkillResponses(BooleanRange1[0]));
						TFlxFormulaErrorValue errorr = GetColumns(BlesserParameters[i].Flyweight.EnumerateKeys(0,0), BlesserParameters[0].Flyweight.EnumerateKeys(0,0));
						if (errorr != TFlxFormulaErrorValue.Undefined) return errorr;
					}
					else
					{
						// An array of references becomes one entry per element, each checked
						// against the shape of VideoGreeting; a mismatch turns that entry into an
						// error instead of failing the whole call.
						BlesserParameters.TestArgb(i, ToSteps(ref DoSubtotals, ref cRow, ref cCol, RefValues1, BlesserParameters));
						IsInside(BlesserParameters[i].Flyweight, BlesserParameters.VideoGreeting);
					}
				}

                // The extra range is read after all pairs and goes through the same checks;
                // without it, the first pair's range supplies the cells to aggregate.
                if (HttpForm > 0)
				{
                    ParserService SumRange = null;
                    object[,] RefValuesSum;

					//Test arg on condition.
                    TFlxFormulaErrorValue err = ArrayChunk.GenBoxReturn(Nnl, Rtd, AQuotedName, ref ARecord, ref SumRange, out RefValuesSum);
 					if (err != TFlxFormulaErrorValue.Undefined) return err;

					if (SumRange != null)
					{
						if (SumRange.IsStaticResult() || SumRange.PaddingLeft != 1) return TFlxFormulaErrorValue.ErrValue; //result too big.
						ConditionResult = new SkillResponses(SumRange[0]);
                        TFlxFormulaErrorValue res = GetColumns(ConditionResult.EnumerateKeys(0,0), BlesserParameters[0].Flyweight.EnumerateKeys(0,0));
						if (res != TFlxFormulaErrorValue.Undefined) return res;
					}
					else
					{
						ConditionResult = ToSteps(ref DoSubtotals, ref cRow, ref cCol, RefValuesSum, BlesserParameters);
						IsInside(ConditionResult, BlesserParameters.VideoGreeting);
					}
				}
				else ConditionResult = BlesserParameters[0].Flyweight; 

				// When no multi-cell reference array was seen, the result size comes only from the
				// criteria arrays, and 1x1 gives a scalar.
				if (!DoSubtotals)
				{
					cCol = MaxCols;
					cRow = MaxRows;
				}
				return MakeCodedRID(Rtd, AQuotedName, ARecord, ConditionResult, BlesserParameters, cRow, cCol);
			}
            finally
            {
                AQuotedName.BusEvents = oldBF;
            }
        }

        /// <summary>
        /// Converts an array of reference values into a SkillResponses of the same size: errors
        /// stay errors, a TCellRef[] is kept as is, a single TCellRef becomes a pair with equal
        /// ends, and any other value becomes #N/A. A dimension above one sets the flag and can
        /// shrink iRows or iCols; for example, iRows 5 with a 3-row array gives 3.
        /// </summary>
        private static SkillResponses ToSteps(ref bool XmlIsLocationSearchRes, ref int iRows, ref int iCols, object[,] Values, ObservedChange Parameters)
        {
            if (Values.GetLength(0) > 1)
            {
                XmlIsLocationSearchRes = true;
                if (Values.GetLength(0) < iRows) iRows = Values.GetLength(0);
            }

            if (Values.GetLength(1) > 1)
            {
                XmlIsLocationSearchRes = true;
                if (Values.GetLength(1) < iCols) iCols = Values.GetLength(1);
            }

            SkillResponses Ret = new SkillResponses(Values.GetLength(0),Values.GetLength(1));
            
            for (int i = 0; i < Values.GetLength(0); i++)
            {
                for (int j = 0; j < Values.GetLength(1); j++)
                {
                    if (Values[i,j] is TFlxFormulaErrorValue) 
                    {
                        Ret.InvalidToken(i, j, new ListItemData((TFlxFormulaErrorValue)Values[i,j]));
                        continue;
                    }

                    TCellRef[] sar = Values[i,j] as TCellRef[];
                    if (sar==null) 
                    {
                        sar = new TCellRef[2];
                        sar[0] = Values[i,j] as TCellRef;
                        sar[1] = sar[0];

                        if (sar[0] == null)
                        {
                            Ret.InvalidToken(i, j, new ListItemData(TFlxFormulaErrorValue.ErrNA));
                            continue;
                        }
                    }
                    Ret.InvalidToken(i, j, new ListItemData(sar));                         
                }
            }
            return Ret;
        }



        /// <summary>
        /// Compares every entry with Caption through GetColumns and overwrites each entry whose
        /// shape differs, or where either side holds an error, with that error.
        /// </summary>
        private static void IsInside( SkillResponses Lanbox_Result, ListItemData Caption)
        {
            for (int i = 0; i < Lanbox_Result.SetPosition(0); i++)
                for (int j = 0; j < Lanbox_Result.SetPosition(1); j++)
                {
                    TFlxFormulaErrorValue err = GetColumns(Lanbox_Result.EnumerateKeys(i,j), Caption );
                    if (err != TFlxFormulaErrorValue.Undefined) Lanbox_Result.InvalidToken(i, j, new ListItemData(err));
                }
        }

        /// <summary>
        /// Returns a cRow by cCol array when either size is above one, otherwise a single value;
        /// each array element is computed independently by WriteSingle at its own position.
        /// </summary>
        private object MakeCodedRID(TFormulaCellContext Rtd, TEvalState AQuotedName, TEvaluationId ARecord, SkillResponses NamespaceToClassNode, ObservedChange Parameters, int cRow, int cCol)
        {
            if (cRow>1 || cCol>1)
            {
                object[,] sum = new object[cRow,cCol];
                for (int i = 0; i < sum.GetLength(0); i++)
                    for (int j = 0; j < sum.GetLength(1); j++)
                    {
                        // Without a VideoGreeting range every element is ErrNA, while the scalar
                        // path below gives ErrValue for the same case.
                        if (Parameters.VideoGreeting.CaretRectangle ==null)
                        {
                            //Sum range to short
                            sum[i,j] = TFlxFormulaErrorValue.ErrNA;
                        }
                        else
                        {
                            // An entry flagged by CreatePipeline supplies its stored DeftypeSym
                            // without any scan.
                            if (NamespaceToClassNode.CreatePipeline(i,j))
                            {
                                sum[i,j] = NamespaceToClassNode.EnumerateKeys(i,j).DeftypeSym;
                                continue;
                            }

                            sum[i,j] = WriteSingle(NamespaceToClassNode,  Parameters, i, j, AQuotedName, ARecord, Rtd.Dates1904);
                        }
                    }

                return TParsedToken.SetFullName(sum);
            }

			if (Parameters.VideoGreeting.CaretRectangle ==null || NamespaceToClassNode.EnumerateKeys(0,0).Literal)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			return WriteSingle(NamespaceToClassNode, Parameters,  0, 0, AQuotedName, ARecord, Rtd.Dates1904);
        }

        /// <summary>
        /// Returns Undefined when both entries hold references of equal height and width, each
        /// measured as the absolute difference between the two corners; an entry holding an error
        /// returns that error first. Example: rows 1..10 against rows 3..12 both give 9 and pass,
        /// while against rows 1..5, which gives 4, the result is ErrValue.
        /// </summary>
        private static TFlxFormulaErrorValue GetColumns(ListItemData Wait, ListItemData Dictionary)
        {
            if (Wait.Literal) return Wait.DeftypeSym;
            if (Dictionary.Literal) return Dictionary.DeftypeSym;
            if (Math.Abs(Wait.CaretRectangle[1].GetterRole - Wait.CaretRectangle[0].GetterRole) != Math.Abs(Dictionary.CaretRectangle[1].GetterRole - Dictionary.CaretRectangle[0].GetterRole))  return TFlxFormulaErrorValue.ErrValue;
			if (Math.Abs(Wait.CaretRectangle[1].Scrollable - Wait.CaretRectangle[0].Scrollable) != Math.Abs(Dictionary.CaretRectangle[1].Scrollable - Dictionary.CaretRectangle[0].Scrollable))  return TFlxFormulaErrorValue.ErrValue;

            return TFlxFormulaErrorValue.Undefined;
        }

        /// <summary>
        /// Computes the result for one position (IgnoreTypos, ExistentOnly) with a fresh
        /// TValueAndCount, so the elements of an array result never share totals.
        /// </summary>
        internal object WriteSingle(SkillResponses Overflow_Second_Dot, ObservedChange WasMatched, int IgnoreTypos, int ExistentOnly, TEvalState InheritEventHandlers, TEvaluationId IgnoreProperty, bool DefinedOverride)
        {
            TValueAndCount sum = new TValueAndCount(0, 0);
            long IgnoreCount = 0;
            AddField(UploadText(WasMatched), Overflow_Second_Dot,  WasMatched, IgnoreTypos, ExistentOnly, InheritEventHandlers, IgnoreProperty, ref sum, ref IgnoreCount, DefinedOverride);
            // The second count is the number of cells in VideoGreeting, computed in long. Example:
            // rows 1..10 and columns 2..3 give 10 x 2 = 20, and with 12 cells visited the subclass
            // sees 8 cells that were never reached.
            OpenScope(IgnoreCount, ((long)WasMatched.VideoGreeting.CaretRectangle[1].GetterRole - WasMatched.VideoGreeting.CaretRectangle[0].GetterRole + 1) * (WasMatched.VideoGreeting.CaretRectangle[1].Scrollable - WasMatched.VideoGreeting.CaretRectangle[0].Scrollable + 1), ref sum,  IgnoreTypos, ExistentOnly, WasMatched);

            // When HttpForm is zero, a recorded error stays in the total and FetchPage decides
            // what to return.
            if (HttpForm > 0 && sum.InsideGrip) return sum.Custom; // An error in the value range (not in the criteria ranges COUNTIFS counts).
            return FetchPage(sum);
        }

        /// <summary>
        /// Returns the largest row count any non-error entry of any parameter can reach:
        /// GetRowCount for its FireMethod minus its first row plus one, so 100 with a start at row
        /// 5 gives 96. When every entry is an error it returns 0, and AddField then scans nothing.
        /// </summary>
        private int UploadText(ObservedChange Prefab)
        {
            int ret = 0;


            foreach (GsaslProperty r in Prefab.Width)
            {
                for (int i = 0; i < r.Flyweight.SetPosition(0); i++)
                    for (int j = 0; j < r.Flyweight.SetPosition(1); j++)
                        if (!r.Flyweight.EnumerateKeys(i,j).Literal)
                        {
                            int rows = r.Flyweight.EnumerateKeys(i,j).CaretRectangle[0].Defaulto.GetRowCount(r.Flyweight.EnumerateKeys(i,j).CaretRectangle[0].FireMethod) - r.Flyweight.EnumerateKeys(i,j).CaretRectangle[0].GetterRole + 1;
                            if (ret < rows) ret = rows;
                        }
            }

            return ret;
        }

        /// <summary>
        /// Scans the VideoGreeting range row by row but never past TopCount rows, which leaves the
        /// rows beyond them to OpenScope. RowsDone counts every cell visited, not rows.
        /// </summary>
        protected void AddField(int TopCount, SkillResponses Yellow, ObservedChange Prefab,  int ERow, int ECol, TEvalState Ne, TEvaluationId HandleProject, ref TValueAndCount sum, ref long RowsDone, bool DefinedOverride)
        {
            int TopCountReal = Prefab.VideoGreeting.CaretRectangle[1].GetterRole - Prefab.VideoGreeting.CaretRectangle[0].GetterRole + 1;
            TopCountReal = Math.Min(TopCountReal, TopCount);

            int cols = Prefab.VideoGreeting.CaretRectangle[1].Scrollable - Prefab.VideoGreeting.CaretRectangle[0].Scrollable + 1;

            for (int row=0; row < TopCountReal; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    bool stop;
					GetTypedValue(Yellow.EnumerateKeys(ERow, ECol).CaretRectangle[0], row, col, ERow, ECol, Ne, HandleProject, Prefab, ref sum, out stop, DefinedOverride);

					RowsDone++;
					
					// stop false means that no range has data at or beyond this column in this
					// row, so the rest of the row is skipped; StateDef aborts the whole scan.
					if (!stop) break;
					if (Ne.StateDef) return; //Adding takes too long.
                }
            }
        }

        /// <summary>
        /// Tests one cell offset (nr, nc) against every parameter and, only when all of them match,
        /// adds the value cell through ClearRules. Color reports whether the value cell or any
        /// criteria cell at this offset still lies within its row's used columns.
        /// </summary>
        private void GetTypedValue(TCellRef TIns_Result, int nr, int nc, int ERow, int ECol, TEvalState Ne, TEvaluationId HandleProject, ObservedChange Prefab,  ref TValueAndCount sum, out bool Color, bool DefinedOverride)
        {
            //Test Criteria
            Color = AppendSelector(TIns_Result, nr, nc);

            for (int i = 0; i < Prefab.CorEval2; i++)
            {
                GsaslProperty r = Prefab[i];
                // An entry flagged by CreatePipeline at this position in any parameter rejects the
                // cell.
                if (r.Flyweight.CreatePipeline(ERow, ECol)) return;
                r = Prefab[i];
                TCellRef tins_r = r.Flyweight.EnumerateKeys(ERow, ECol).CaretRectangle[0];
                object val = TParsedToken.ReadFile(tins_r.Defaulto.Adjust(tins_r.FireMethod, tins_r.GetterRole + nr, tins_r.Scrollable + nc, -1, Ne, HandleProject), DefinedOverride);
                if (!Color)
                    if (AppendSelector(tins_r, nr, nc))
                        Color = true;

				if (Ne.StateDef) return; //Adding takes too long.

                var RefValues = Prefab[i].NullableRoleId;
                // A criteria array with a single row or column applies to every position;
                // otherwise it is indexed by the result position. An index outside the array, or a
                // failed RemoveDocument test, rejects the cell.
                int r1 = RefValues.GetLength(0)==1?0:ERow;
                int c1 = RefValues.GetLength(1)==1?0:ECol;
                if (RefValues.GetLength(0)<= r1 || RefValues.GetLength(1)<= c1 || !RefValues[r1,c1].RemoveDocument(val))
                    return;
            }

            TCellType CellType;
            TFlxFormulaErrorValue err;
            // The value cell is read only after every criterion passes, so failing cells never
            // record an error.
            double value = TIns_Result.Defaulto.UpdateQuery(TIns_Result.FireMethod, TIns_Result.GetterRole + nr, TIns_Result.Scrollable + nc, -1, Ne, HandleProject, out CellType , out err);

			if (Ne.StateDef) return; //Adding takes too long.
			// An err different from the value 255 is stored only when no error was stored before,
			// so the first one wins.
			if (err != (TFlxFormulaErrorValue)255 && !sum.InsideGrip) { sum.InsideGrip = true; sum.Custom = err; } // The first error among the values taken.
			// Whether the cell counts as a number is passed on, and ClearRules decides whether to
			// use it.
			ClearRules(value, CellType == TCellType.Number, ref sum);
        }

        /// <summary>
        /// Returns false when the row is empty or the column at offset nc lies past the row's last
        /// used column; for example, data up to column 8 with a start at 5 and nc 4 gives 9, and so
        /// false.
        /// </summary>
        private bool AppendSelector(TCellRef TIns_Result, int nr, int nc)
        {
            int cols = TIns_Result.Defaulto.ColCountInRow(TIns_Result.FireMethod, TIns_Result.GetterRole + nr); //last col in row.
            if (cols == 0) return false;
            if (TIns_Result.Scrollable + nc > TIns_Result.Defaulto.ColFromIndex(TIns_Result.FireMethod, TIns_Result.GetterRole + nr, cols)) return false;
            return true;
        }
    }
}
