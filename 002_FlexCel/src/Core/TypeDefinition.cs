/*
 * Finds the 1-based position of a value in a one-row or one-column range or array, using an exact
 * or a sorted comparison chosen by a match-type number (0, positive or negative). Evaluate reads
 * the optional match type, the search source and the lookup value. When the lookup value or the
 * match type is an array, it repeats the search per element and returns an array of positions.
 * GetFileHash scans a reference along its longer side, and when Param2.Identifier is present it
 * uses it to answer or shorten the scan from stored results and to record values it reads.
 * VarWrapsVar scans an in-memory array. Both rely on TParsedToken.GetResource to compare each item
 * with the value.
 */
using System;

namespace FlexCel.Core
{
    internal class TypeDefinition: TFunctionToken
    {
        internal TypeDefinition(int TitleCaps, TParsedTokenKind SensorReading, TFunctionAndCache FalseStatement) : base(TitleCaps, SensorReading, FalseStatement) { }

        /// <summary>
        /// Only called with error values. Errors from the match-type argument pass through, except
        /// ErrValue, which is reported as ErrRef.
        /// </summary>
        private static object ToExpression(object StateReason)
        {
            if ((TFlxFormulaErrorValue)StateReason == TFlxFormulaErrorValue.ErrValue) return TFlxFormulaErrorValue.ErrRef;
            return StateReason;
        }

        internal override object Evaluate(TParsedTokenList BodyEnd, TFormulaCellContext ReadBufferFull, TRangeAggregator Statuses, TEvalState SecurePassword, TEvaluationId ReplaceBanner)
        {
            // The match type defaults to 1 when only two arguments are given.
            int Token = 1;
            object[,] Vs = null;
            object[,] Ls = null;

            if (FArgCount > 2)
            {
                object ExpressionProvider = BodyEnd.EvaluateNext(ReadBufferFull, SecurePassword, ReplaceBanner);
                if (ExpressionProvider is TFlxFormulaErrorValue) return ToExpression(ExpressionProvider);

                TFlxFormulaErrorValue Msg;
                // The match type may itself be an array (Vs). Otherwise it is converted to an int.
                if (!TParsedToken.IsBaseProperty(ExpressionProvider, out Vs))
                {
                    if (!TParsedToken.SpecTestSub(ExpressionProvider, out Token, out Msg)) return Msg;
                }
            }
		
			TCellRef Action;
			TCellRef Part;
			object[,] Index;
			TFlxFormulaErrorValue R = TParsedToken.SetFontFamily(BodyEnd, ReadBufferFull, SecurePassword, ReplaceBanner, out Action, out Part, out Index, TFlxFormulaErrorValue.ErrNA, true);
			if (R != (TFlxFormulaErrorValue)255) return R;
            if (Action != null)
            {
                // A search range whose corners differ in Defaulto or FireMethod gives ErrRef.
                if (Action.Defaulto != Part.Defaulto || Action.FireMethod != Part.FireMethod) return TFlxFormulaErrorValue.ErrRef;
            }

            object PrevIsTextRun = BodyEnd.EvaluateNext(ReadBufferFull, SecurePassword, ReplaceBanner);
            if (PrevIsTextRun is TFlxFormulaErrorValue) return PrevIsTextRun;

            // Array mode applies when either the lookup value or the match type is an array. Both
            // are passed through SetFontFamily with their scalar as fallback, ReadFromFile must
            // accept the pair or the result is ErrNA, and AuthCodePrompt sizes the result.
            if (TParsedToken.IsBaseProperty(PrevIsTextRun, out Ls) || Vs != null)
            {
				TParsedToken.SetFontFamily(ref Vs, Token);
				TParsedToken.SetFontFamily(ref Ls, PrevIsTextRun);
				if (!TParsedToken.ReadFromFile(Ls, Vs)) return TFlxFormulaErrorValue.ErrNA;
				
				object[,] Rs = TParsedToken.AuthCodePrompt(Ls, Vs);
				if (Index != null)
				{
					for (int i = 0; i < Rs.GetLength(0); i++)
						for (int j = 0; j < Rs.GetLength(1); j++)
						{
							// Each cell takes its own lookup value and match type. An error in
							// either one is stored in that cell rather than failing the whole
							// result.
							PrevIsTextRun = TParsedToken.EnumDiff(Ls, i, j);
							if (PrevIsTextRun is TFlxFormulaErrorValue)
							{
								Rs[i, j] = PrevIsTextRun;
								continue;
							}


							object Ys = TParsedToken.EnumDiff(Vs, i, j);
							if (Ys is TFlxFormulaErrorValue) 
							{
								Rs[i, j] = Ys;
								continue;
							}

							TFlxFormulaErrorValue Yu;
							// Token is overwritten per cell, so the scalar match type read earlier
							// no longer applies once this loop runs.
							if (!TParsedToken.SpecTestSub(Ys, out Token, out Yu))
							{
								Rs[i,j] = Yu;
								continue;
							}

							Rs[i, j] = TParsedToken.ReadFile(VarWrapsVar(Index, PrevIsTextRun, Token, ReadBufferFull.Dates1904), ReadBufferFull.Dates1904);
						}

				}
				else
				{
					// Same per-cell steps as the loop above, but searching the reference through
					// GetFileHash instead of the array.
					for (int i = 0; i < Rs.GetLength(0); i++)
						for (int j = 0; j < Rs.GetLength(1); j++)
						{
							PrevIsTextRun = TParsedToken.EnumDiff(Ls, i, j);
							if (PrevIsTextRun is TFlxFormulaErrorValue)
							{
								Rs[i, j] = PrevIsTextRun;
								continue;
							}


							object Ys = TParsedToken.EnumDiff(Vs, i, j);
							if (Ys is TFlxFormulaErrorValue) 
							{
								Rs[i, j] = Ys;
								continue;
							}

							TFlxFormulaErrorValue Yu;
							if (!TParsedToken.SpecTestSub(Ys, out Token, out Yu))
							{
								Rs[i,j] = Yu;
								continue;
							}

							Rs[i, j] = TParsedToken.ReadFile(GetFileHash(Action.Defaulto, Action.FireMethod, Action.GetterRole, Action.Scrollable, Part.GetterRole, Part.Scrollable, PrevIsTextRun, Token, SecurePassword, ReplaceBanner, false), ReadBufferFull.Dates1904);
						}

				}

				return TParsedToken.SetFullName(Rs);
            }
			else
			{
                // Scalar mode returns the position or error from the array or reference search
                // directly.
                if (Index != null) return VarWrapsVar(Index, PrevIsTextRun, Token, ReadBufferFull.Dates1904);
                return GetFileHash(Action.Defaulto, Action.FireMethod, Action.GetterRole, Action.Scrollable, Part.GetterRole, Part.Scrollable, PrevIsTextRun, Token, SecurePassword, ReplaceBanner, false);
			}
        }

		/// <summary>
		/// True unless an exact search (TokenScope 0) is given a string that AppendType accepts.
		/// When false, GetFileHash scans from the first cell without asking Identifier where to
		/// resume.
		/// </summary>
		private static bool InsertFirst(int TokenScope, string AverageRating)
		{
			return TokenScope != 0 || !TParsedToken.AppendType(AverageRating);
		}


        internal static object GetFileHash(ExcelFile Param2, int ScriptEngine, int EmittedEvents, int CreatedType, int ForToken, int DecimalValue, object PaintBrushes, int Scores, TEvalState CellEditor, TEvaluationId OtherValue, bool IsRejected)
		{
            int r1 = 0;
            int r2 = 0;
            // r1 and r2 are placeholders for the first two bounds. Only the other four are used
            // afterwards.
            TParsedToken.SendRunnerPage(ref r1, ref r2, ref EmittedEvents, ref CreatedType, ref ForToken, ref DecimalValue);

			// Unless IsRejected is set, a search range spanning several rows and several columns
			// gives ErrNA.
			if (!IsRejected && EmittedEvents != ForToken && CreatedType != DecimalValue)
			{
				return TFlxFormulaErrorValue.ErrNA;
			}

            // The longer side is scanned, with ties going to the EmittedEvents..ForToken side.
            // first and last bound the loop, and positions are counted from first. Example: bounds
            // 2..6 by 4..4 scan 2 to 6, so the cell at 4 is position 3.
            bool Using0 = (ForToken - EmittedEvents) >= (DecimalValue - CreatedType);
            int first = Using0? EmittedEvents: CreatedType;
            int last = Using0 ? ForToken : DecimalValue;

			if (first - 1 > last) return TFlxFormulaErrorValue.ErrRef;

            object PaintBrushes1900 = TParsedToken.ReadFile(PaintBrushes, Param2.OptionsDates1904);

            string PaintBrushesString = PaintBrushes as string;
            bool IsExpired = TParsedToken.AppendType(PaintBrushesString);
            
            int Token;
			// A hit in Identifier.AsNumber returns the stored position directly, converted to
			// 1-based.
			if (Param2.Identifier != null && Param2.Identifier.AsNumber(ScriptEngine, EmittedEvents, CreatedType, ForToken, DecimalValue, PaintBrushes1900, false, out Token))
			{
				return Token - first + 1;
			}

            if (Scores != 0 && Param2.Identifier != null)
            {
                Param2.Identifier.SquarePositive(ScriptEngine, EmittedEvents, CreatedType, ForToken, DecimalValue, false);
            }

			int lastResult = first;
			int lastS = -1;
			int fStart = first;

            // ParseBool returns an index lastResult. The scan resumes after it, and only cells
            // past it are later passed to ConstantName. For sorted searches, CreateSnapshot also
            // supplies lastS, the fallback position used when no candidate is found.
            if (Param2.Identifier != null && InsertFirst(Scores, PaintBrushesString))
            {
                lastResult = Param2.Identifier.ParseBool(ScriptEngine, EmittedEvents, CreatedType, ForToken, DecimalValue, false, first - 1);
                fStart = lastResult + 1;

                if (Scores == -1)
                {
                    Param2.Identifier.CreateSnapshot(ScriptEngine, EmittedEvents, CreatedType, ForToken, DecimalValue, false, PaintBrushes1900, true, out lastS);
                }
                else if (Scores == 1)
                {
                    Param2.Identifier.CreateSnapshot(ScriptEngine, EmittedEvents, CreatedType, ForToken, DecimalValue, false, PaintBrushes1900, false, out lastS);
                }
            }

			int GoodResult = 0;
			for (int i = fStart; i <= last; i++)
			{
                // Cells are read through Adjust along the chosen side. Null cells are skipped.
                object Loc = Using0? Param2.Adjust(ScriptEngine, i, CreatedType, -1, CellEditor, OtherValue): Param2.Adjust(ScriptEngine, EmittedEvents, i, -1, CellEditor, OtherValue);
				if (Loc != null)
				{
                    object LocationValue = TParsedToken.ReadFile(Loc, Param2.OptionsDates1904);

					if (Param2.Identifier != null && i > lastResult)
					{
						Param2.Identifier.ConstantName(ScriptEngine, EmittedEvents, CreatedType, ForToken, DecimalValue, false, i, LocationValue, i, Scores != 0);
					}

					TFlxFormulaErrorValue Res1;
                    // GetResource compares the cell with the lookup value. CurRes 0 counts as a
                    // match for exact search, and a Res1 other than 255 makes the cell be skipped.
                    int CurRes = TParsedToken.GetResource(LocationValue, PaintBrushes1900, PaintBrushesString, IsExpired, Scores == 0, true, out Res1);
					if (Res1 == (TFlxFormulaErrorValue)255)
					{
						if (CurRes == 0 && Scores == 0) return i - first + 1;
						// In a sorted search, a cell on the far side of the value ends the scan
						// with the last candidate. Example: with match type 1 and CurRes values
						// -1, -1, +1 at positions 1, 2, 3, GoodResult is 2 when position 3 stops
						// the scan, so 2 is returned.
						if (Scores > 0 && CurRes > 0 || Scores < 0 && CurRes < 0)
						{
							if (GoodResult > 0) return GoodResult;
							if (lastS != -1) return lastS - first + 1;
							return TFlxFormulaErrorValue.ErrNA;
						}
						// Any other comparable cell becomes the latest candidate.
						GoodResult = i - first + 1;
					}
				}
			}

			// When a sorted scan runs off the end, the last candidate is returned only if
			// GetCharAt accepts that cell against the original lookup value. Otherwise the result
			// is lastS or ErrNA.
			if (GoodResult > 0 && Scores != 0)
			{
				if (TParsedToken.GetCharAt(Using0? Param2.Adjust(ScriptEngine, EmittedEvents + GoodResult - 1, CreatedType, -1, CellEditor, OtherValue): Param2.Adjust(ScriptEngine, EmittedEvents, CreatedType + GoodResult - 1, -1, CellEditor, OtherValue), PaintBrushes)) 
				{
					return GoodResult;
				}
			}
			if (lastS != -1) return lastS - first + 1;

			return TFlxFormulaErrorValue.ErrNA;
		}




		internal static object VarWrapsVar(object[,] StopOnEof, object FlipHorizontal, int Counter2, bool Bibliography)
		{

			// Only one-row or one-column arrays are searched. A one-row array, including 1x1, is
			// scanned along dimension 1, and anything taller along dimension 0.
			if (StopOnEof.GetLength(0) > 1 && StopOnEof.GetLength(1) > 1) return TFlxFormulaErrorValue.ErrNA;

			int Dimension = StopOnEof.GetLength(0) <= 1? 1: 0;
			
            object PaintBrushes1900 = TParsedToken.ReadFile(FlipHorizontal, Bibliography);
            string PaintBrushesString = FlipHorizontal as string;
            bool IsExpired = TParsedToken.AppendType(PaintBrushesString);

            for (int i = 0; i < StopOnEof.GetLength(Dimension); i++)
			{
                TFlxFormulaErrorValue Res1;
				int CurRes = Dimension == 0? TParsedToken.GetResource(TParsedToken.ReadFile(StopOnEof[i, 0], Bibliography), PaintBrushes1900, PaintBrushesString, IsExpired, Counter2 == 0, true, out Res1): TParsedToken.GetResource(TParsedToken.ReadFile(StopOnEof[0, i], Bibliography), PaintBrushes1900, PaintBrushesString, IsExpired, Counter2 == 0, true, out Res1);
				if (Res1 == (TFlxFormulaErrorValue)255)
				{
					// Exact search returns the first equal item. Sorted search returns i, which is
					// the 1-based position of the previous item, when item i passes the value, or
					// ErrNA if that is the first item.
					if (CurRes == 0 && Counter2 == 0) return i + 1;
					if (Counter2 > 0 && CurRes > 0 || Counter2 < 0 && CurRes < 0)
					{
						if (i > 0) return i;
						return TFlxFormulaErrorValue.ErrNA;
					}
				}
			}
			// For sorted match with no cell past the value, the last position is returned, also
			// for a 1-element array.
			if (Counter2 != 0 && StopOnEof.GetLength(Dimension) > 0) return StopOnEof.GetLength(Dimension);
			return TFlxFormulaErrorValue.ErrNA;
		}



    }
}
