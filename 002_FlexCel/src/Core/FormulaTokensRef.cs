/*
 * Implements three formula tokens that read their arguments by moving a shared cursor backwards
 * through the token list. OptionalNode compares one value with a series of candidate expressions
 * and evaluates only the result paired with the first match, or a default when one is present.
 * Array values are matched cell by cell. SchemaScope reports whether a referenced cell, or each
 * cell of a two-corner range, holds a formula. ServiceEvents shifts and resizes a base reference
 * by row and column offsets. It then either reads the cell values or hands the new range to a row
 * aggregator, and it can also return the shifted range as a reference.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Core
{
    internal sealed class OptionalNode : TFunctionToken
    {
        internal OptionalNode(int index, TParsedTokenKind mod, TFunctionAndCache save) : base(index, mod, save) { }
        
        /// <summary>
        /// Evaluate and ReadResolution both go through FormatDocument. Only the flag differs, and
        /// it chooses whether the picked result is evaluated as a value or resolved as a reference.
        /// </summary>
        internal override object Evaluate(TParsedTokenList exec, TFormulaCellContext context, TRangeAggregator rowResults, TEvalState culture, TEvaluationId locale)
        {
            return FormatDocument(exec, context, rowResults, culture, locale, false);
        }

        private object FormatDocument(TParsedTokenList exec, TFormulaCellContext context, TRangeAggregator rowResults, TEvalState culture, TEvaluationId locale, bool isIF)
        {
            bool hasError;
            // Setting supplies the token positions of the arguments. The last entry is the value
            // to match, and the entries below it come in pairs of candidate then result.
            // Argument[0] is left over as a default only when the count is even.
            int[] Argument = Setting(exec, out hasError);

            if(hasError) return TFlxFormulaErrorValue.ErrNA;

            int res = Argument.Length-1;
            exec.FillProperties(Argument[res]);
            
            object refVal = exec.EvaluateNext(context, culture, locale);

            if (refVal is TFlxFormulaErrorValue) return refVal;
            // An empty value is matched as false.
            if (refVal == null) refVal = false;

            object[,] rng;
            // A value that does not read as an array takes the scalar path; arrays are matched one
            // cell at a time.
            if (!TParsedToken.BinaryRead(refVal, out rng))	return AddHwndHook(exec, context, rowResults, culture, locale, Argument, res, ref refVal, isIF);
            return SetMaxAge(exec, context, rowResults, culture, locale, Argument, res, ref refVal, ref rng, isIF);
        }

        /// <summary>
        /// Walks i down by two from the entry below the value: Argument[i] is a candidate and
        /// Argument[i-1] is its result. With six entries the candidates are 4 and 2, and entry 0 is
        /// evaluated as the default. With five entries the candidates are 3 and 1, no default is
        /// reached, and no match gives #N/A.
        /// </summary>
        private static object AddHwndHook(TParsedTokenList exec, TFormulaCellContext context, TRangeAggregator rowResults, TEvalState culture, TEvaluationId locale, int[] Argument, int valueToCheck, ref object rval, bool isIF)
        {
            for (int i = valueToCheck-1; i>= 0; i-=2)
            {
                exec.FillProperties(Argument[i]); 
                object res =  exec.EvaluateNext(context, culture, locale);

                // Reaching entry 0 means no candidate matched, so its value is the default and is
                // returned as it is, even when it is an error.
                if (i == 0) return res;

                if (res is TFlxFormulaErrorValue) return res;
                object cond = ChunkFooter.NDCTest(GetMappers(rval, res));

                // A comparison that yields neither true nor false, such as an error, ends the
                // search with that value.
                if (!(cond is bool)) return cond;
                if ((bool) cond)
                {
                    exec.FillProperties(Argument[i-1]);
                    object r2 = isIF?exec.TestMonthShift(context, culture, locale): exec.EvaluateNextWith(context, rowResults, culture, locale);
                    // The cursor is left on the lowest argument position, so reading continues
                    // before every result expression that was not evaluated.
                    exec.FillProperties(Argument[0]);
                    return r2;
                }
            }

            return TFlxFormulaErrorValue.ErrNA;
        }

        /// <summary>
        /// OnMouseClick compares the two values. An int result is a completed comparison: 0 becomes
        /// true and any other int becomes false. Results that are not ints, such as errors, are
        /// passed through unchanged.
        /// </summary>
        private static object GetMappers(object lo, object ro)
        {
            object result = TParsedToken.OnMouseClick(lo, ro);

            if (!(result is int)) return result;
            return (int)result == 0;
        }

        private static object SetMaxAge(TParsedTokenList exec, TFormulaCellContext context, TRangeAggregator rowResults, TEvalState culture, TEvaluationId locale, int[] Argument, int valueToCheck, ref object rval, ref object[,] rvals, bool isIF)
        {
            // Every cell starts as #N/A, which is what a cell keeps if no pair ever matches it.
            object[,] res = new object[rvals.GetLength(0), rvals.GetLength(1)];
            bool[,] resolved = new bool[rvals.GetLength(0), rvals.GetLength(1)];

            // resolvedCount counts the cells still open. For a 2 by 3 array it starts at 6, and
            // the method returns as soon as it reaches 0, without reading further candidates.
            int resolvedCount = rvals.GetLength(0) * rvals.GetLength(1);
            for (int i = 0; i < res.GetLength(0); i++)
            {
                for (int j = 0; j < res.GetLength(1); j++)
                {
                    res[i,j] = TFlxFormulaErrorValue.ErrNA;
                }
            }

            for (int k = valueToCheck-1; k >= 0; k-=2)
            {
                exec.FillProperties(Argument[k]);

                object[,] tmpRval;
                if (k>0)
                {
                    rval = exec.EvaluateNext(context, culture, locale);
                    if (rval is TFlxFormulaErrorValue) return rval;
                    
                    exec.FillProperties(Argument[k-1]); 
                    // After the candidate is read, the cursor moves to its result expression, so
                    // the lazy evaluation below reads the result and not the candidate.
                    tmpRval = EndFile(rval);
                }
                else
                {
                    // For the default entry, the value array is compared with itself, each cell
                    // against its own value, and the cursor is already on the default.
                    tmpRval = rvals;
                }

                object val = null;
                bool valResolved = false;

                for (int i = 0; i < res.GetLength(0); i++)
                {
                    for (int j = 0; j < res.GetLength(1); j++)
                    {
                        if (!resolved[i,j])
                        {
                            // A cell is tested only while it is still open, so a pair that matched
                            // it earlier in the walk keeps priority over later pairs.
                            object cond = ChunkFooter.NDCTest(GetMappers(TParsedToken.EnumDiff(rvals, i, j), TParsedToken.EnumDiff(tmpRval, i, j)));
                            if (cond is bool)
                            {
                                if ((bool) cond)
                                {
                                    // The result expression is evaluated at most once per pair, at
                                    // the first matching cell, and the value is reused for every
                                    // other cell that pair matches.
                                    if (!valResolved)
                                    {
                                        valResolved = true;
                                        val = isIF? exec.TestMonthShift(context, culture, locale): exec.EvaluateNextWith(context, rowResults, culture, locale);
                                    }
                                    object[,] v = val as object[,];
                                    // An array result supplies its own cell (i,j); a scalar result
                                    // is copied into every matching cell.
                                    if (v != null) res[i,j] = TParsedToken.EnumDiff(v, i, j);
                                    else res[i,j] = val;
                                    
                                    resolved[i,j] = true;
                                    resolvedCount--;

                                    if (resolvedCount <= 0) return TParsedToken.SetFullName(res);
                                }
                            }
                            else
                            {
                                // A comparison that is not a boolean closes the cell with its
                                // #N/A.
                                resolved[i,j] = true;
                                resolvedCount--;
                                if (resolvedCount <= 0) return TParsedToken.SetFullName(res);
                            }
                        }
                    }
                }
			}

            return TParsedToken.SetFullName(res);
        }

        /// <summary>
        /// Casts the evaluated candidate to a two-dimensional array and passes both to
        /// TParsedToken.UseIfValid, which can set the array from the original value, so the
        /// per-cell comparison can index it with EnumDiff.
        /// </summary>
        private static object[,] EndFile(object UseExplict)
        {
            object[,] a = UseExplict as object[,];
            TParsedToken.UseIfValid(ref a, UseExplict);
            return a;
        }

        /// <summary>
        /// Matches the same way as Evaluate, but reads the chosen result as a reference through
        /// TestMonthShift, using the NextPos aggregator.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList exec, TFormulaCellContext context, TEvalState culture, TEvaluationId locale)
        {
            return FormatDocument(exec, context, ContinueType.NextPos, culture, locale, true);
        }
    }

    /// <summary>
    /// Takes one argument, read as a reference. It returns a boolean for a single cell, or an array
    /// of booleans for a range, telling whether each cell holds a formula.
    /// </summary>
    internal sealed class SchemaScope : TFunctionToken
    {
        internal SchemaScope(TParsedTokenKind mod, TFunctionAndCache save) : base(1, mod, save) {}

        internal override object Evaluate(TParsedTokenList exec, TFormulaCellContext context, TRangeAggregator rowResults, TEvalState culture, TEvaluationId locale)
        {
            object refVal= exec.TestMonthShift(context, culture, locale);

			SubDestination rng = refVal as SubDestination;
			if (rng != null) return RadioToggle(rng);

			SubDestination[] rngs = refVal as SubDestination[];
					
			// A range comes as two corners, and both must lie in the same workbook and on the same
			// sheet, otherwise #NAME? is returned.
			if (rngs != null && rngs.Length == 2)
			{
				if (rngs[0].TypesEmitted  != rngs[1].TypesEmitted ||
					rngs[0].FireMethod != rngs[1].FireMethod)
				{
                    return TFlxFormulaErrorValue.ErrName;  //invalid ref
				}

			    int sht1 = rngs[0].FireMethod;
				int sht2 = rngs[1].FireMethod;
				int row1 = rngs[0].GetterRole;
				int row2 = rngs[1].GetterRole;
				int col1 = rngs[0].Scrollable;
				int col2 = rngs[1].Scrollable;

				// The corners pass through GetStoryboard before sizing. The result has row2-row1+1
				// rows and col2-col1+1 columns, so rows 2 to 4 and columns 1 to 2 give a 3 by 2
				// array whose [0,0] is row 2, column 1.
				TParsedToken.GetStoryboard(ref sht1, ref sht2, ref row1, ref col1, ref row2, ref col2);

				object[,] result = new object[row2-row1+1, col2-col1+1];
				// One SubDestination is reused for every cell; only its row and column are changed
				// before each check.
				SubDestination r1 = new SubDestination(rngs[0].TypesEmitted, sht1, 0, 0);
				for (int i = row1; i <= row2; i++)
				{
					for (int j = col1; j <= col2; j++)
					{
						r1.GetterRole = i;
						r1.Scrollable = j;
						result[i - row1, j - col1] = RadioToggle(r1);
					}
				}

				return result;
			}

            return TFlxFormulaErrorValue.ErrName;  //invalid ref
        }

		private static object RadioToggle(SubDestination rng)
		{
			// A reference with no workbook never counts as a formula.
			if(rng.TypesEmitted == null) return false;
			int xfi = -1;
            // Only the type of the cell value is tested; the format index returned through xfi is
            // ignored.
            return rng.TypesEmitted.GetCellValue(rng.FireMethod, rng.GetterRole, rng.Scrollable, ref xfi) is TFormula;
        }
    }

    /// <summary>
    /// Shifts a base reference by a row offset and a column offset, and can optionally give it a
    /// new height and width.
    /// </summary>
    internal class ServiceEvents : TFunctionToken
    {
        internal ServiceEvents(int tokenKind, TParsedTokenKind kind,TFunctionAndCache args) : base(tokenKind, kind, args) { }

        /// <summary>
        /// Reads the arguments backwards from the token list: width when there are more than four
        /// arguments, height when there are more than three, then the column offset, the row offset
        /// and finally the base reference. It returns null on success and fills the out and ref
        /// values with the shifted range; otherwise it returns the error to report.
        /// </summary>
        private object AddBeforeStart(TParsedTokenList exec, TFormulaCellContext context, TEvalState culture, TEvaluationId locale, out ExcelFile refWorkbook, out ExcelFile workBook, 
            ref int sheetRef_1, ref int sheet_1, ref int top_1, ref int left_1, ref int bottom_1, ref int right_1)
        {
            refWorkbook = null;
            workBook = null;

            TFlxFormulaErrorValue res;

            int width = 0;
            if(FArgCount > 4) 
            {
                object tmpOffset1 = exec.EvaluateNext(context, culture, locale);
                if (tmpOffset1 is TFlxFormulaErrorValue) return tmpOffset1;

                // A Forwarder argument leaves width at 0, which later keeps the base reference's
                // width. An explicit 0 gives #REF!.
                if (!(tmpOffset1 is Forwarder))
                {
                    if (!TParsedToken.SpecTestSub(tmpOffset1, out width, out res)) return res;
                    if (width == 0) return TFlxFormulaErrorValue.ErrRef;
                }
            }


            int height = 0;
            if (FArgCount > 3)
            {
                object tmpOffset1 = exec.EvaluateNext(context, culture, locale);
                if (tmpOffset1 is TFlxFormulaErrorValue) return tmpOffset1;

                if (!(tmpOffset1 is Forwarder))
                {
                    if (!TParsedToken.SpecTestSub(tmpOffset1, out height, out res)) return res;
                    if (height == 0) return TFlxFormulaErrorValue.ErrRef;
                }
            }

            object arg1 = exec.EvaluateNext(context, culture, locale);
            if (arg1  is TFlxFormulaErrorValue) return arg1;
            
            object[,] arg1TRef = arg1 as object[,];
            // An offset given as an array uses only its top-left cell.
            if (arg1TRef != null && arg1TRef.GetLength(0) > 0 && arg1TRef.GetLength(1) > 0) arg1 = arg1TRef[0,0];

            int cols;
            if (!TParsedToken.SpecTestSub(arg1, out cols, out res)) return res;

            object arg2 = exec.EvaluateNext(context, culture, locale);
            if (arg2 is TFlxFormulaErrorValue) return arg2;

            object[,] arg2TRef = arg2 as object[,];
            if (arg2TRef != null && arg2TRef.GetLength(0) > 0 && arg2TRef.GetLength(1) > 0) arg2 = arg2TRef[0,0];

            int rows;
            if (!TParsedToken.SpecTestSub(arg2 , out rows, out res)) return res;

            // A negative width counts leftwards and ends at the shifted column. With cols 0 and
            // width -3, cols becomes -2 and width 3, so the range covers the base column and the
            // two columns to its left.
            if (width < 0)
            {
                cols += width+1;
                width = Math.Abs(width);
            }

            if (height < 0)
            {
                rows += height+1;
                height = Math.Abs(height);
            }


            SubDestination r1, r2;
            object[,] AccessPath;

            TFlxFormulaErrorValue err = TParsedToken.GetProcessID(exec, context, culture, locale, out r1, out r2, out AccessPath, false);
		    // GetProcessID reads the base reference into the corners r1 and r2; any result other
		    // than 255 is returned as the error.
		    if (err != (TFlxFormulaErrorValue) 255) return err;

            top_1                = r1.GetterRole    + rows;

            // Each shifted edge must lie between 1 and the matching FlxConsts maximum plus one;
            // anything outside that gives #REF!.
            if (top_1 < 1 || top_1 > FlxConsts.Max_Rows + 1)        return  TFlxFormulaErrorValue.ErrRef;

            left_1          =  r1.Scrollable   + cols; 

            if (left_1 < 1 || left_1 > FlxConsts.Max_Columns + 1)        return  TFlxFormulaErrorValue.ErrRef;

            bottom_1             = r2.GetterRole   + rows;
            // When a height is given, the bottom is measured from the new top. Without one, the
            // base reference's bottom is shifted by the same row offset.
            if (height != 0) bottom_1 = top_1  + height - 1;
            if (bottom_1 < 1 || bottom_1 > FlxConsts.Max_Rows + 1)        return  TFlxFormulaErrorValue.ErrRef;

            right_1              = r2.Scrollable    + cols;
            if (width != 0) right_1 = left_1 + width - 1;
            if (right_1 < 1 || right_1 > FlxConsts.Max_Columns + 1)        return  TFlxFormulaErrorValue.ErrRef;

            refWorkbook = r1.TypesEmitted;
            workBook = r2.TypesEmitted;
            sheetRef_1 = r1.FireMethod;
            sheet_1 =  r2.FireMethod;

            return null;
        }

        internal override object Evaluate(TParsedTokenList exec, TFormulaCellContext context, TRangeAggregator rowResults, TEvalState culture, TEvaluationId locale)
        {
			ExcelFile refWorkbook1;
			ExcelFile workBook1;
			int sheetRef_1 = 0;
			int sheet_1 = 0;
			int left_1 = 0;
			int top_1 = 0;
			int right_1 = 0;
			int bottom_1 = 0;
			object err = AddBeforeStart(exec, context, culture, locale, out refWorkbook1, out workBook1, 
				ref sheetRef_1, ref sheet_1 , ref top_1, ref left_1, ref bottom_1, ref  right_1);
			if (err != null) return err;
			
			// A range whose corners lie in two different workbooks gives #VALUE!.
			if (refWorkbook1 != workBook1) return TFlxFormulaErrorValue.ErrValue;

			// In this mode the values are read straight into an array, and the range must lie on a
			// single sheet.
			if (context.ReuseSlot)
			{
				if (sheetRef_1 != sheet_1) return TFlxFormulaErrorValue.ErrValue;
				TParsedToken.GetStoryboard(ref sheetRef_1, ref sheet_1, ref top_1, ref left_1, ref bottom_1, ref right_1);
				
				object[,] res = new object[bottom_1-top_1 + 1, right_1-left_1 + 1];
				for (int i = 0; i < res.GetLength(0); i++)
				{
					for (int j = 0; j < res.GetLength(1); j++)
					{
						res[i,j] = refWorkbook1.Adjust(sheetRef_1, top_1 + i, left_1 + j, -1, culture, locale);
                        // When BufferWriter is set on the state after a read, evaluation stops
                        // with #N/A.
                        if (culture.BufferWriter) return TFlxFormulaErrorValue.ErrNA;
					}
				}

				
				return TParsedToken.SetFullName(res);
			}
			// Otherwise, a copy of the context is pointed at the shifted sheet and workbook and
			// handed, with the range, to the caller's row aggregator.
			TFormulaCellContext newContext = context.BuildAttribute();
			newContext.UnquotedString = sheetRef_1;
			newContext.MapVirtualKey(refWorkbook1);
			return rowResults.TestDistinctS(newContext, sheetRef_1, sheet_1, top_1, left_1, bottom_1, right_1, culture, locale);
		}

		
		internal override object ReadResolution(TParsedTokenList exec, TFormulaCellContext context, TEvalState culture, TEvaluationId locale)
        {
			ExcelFile refWorkbook1;
			ExcelFile workBook1;
			int sheetRef_1= 0;
			int sheet_1= 0;
			int left_1= 0;
			int top_1= 0;
			int right_1= 0;
			int bottom_1= 0;
			
			object err = AddBeforeStart(exec, context, culture, locale, out refWorkbook1, out workBook1, 
				ref sheetRef_1, ref sheet_1 , ref top_1, ref left_1, ref bottom_1, ref  right_1);
			if (err != null) return err;

			// A one-cell result is returned as a single SubDestination. Anything else is returned
			// as its two corners, each keeping its own workbook and sheet.
			if (refWorkbook1 == workBook1 && sheetRef_1 == sheet_1 && top_1 == bottom_1 && left_1 == right_1)
                return new SubDestination(refWorkbook1, sheetRef_1, top_1, left_1);

			return new SubDestination[] {new SubDestination(refWorkbook1, sheetRef_1, top_1, left_1),
								  new SubDestination(workBook1, sheet_1, bottom_1, right_1)};		
		}
    }
}
