/*
 * Formula tokens are evaluated against a parsed token list whose read position is saved with
 * AssignTest and restored with FillProperties. HealthDTO is a named token that evaluates to its
 * own name. SsaBlock binds HealthDTO parameter names through fc.VersionField and evaluates the
 * body in the context returned by XorOperator. ChunkedCons does the same for name/value pairs.
 * LocalSym picks one cell out of a range using the row or column of the current context. BadJob1
 * and ImageTag join their arguments into one array, vertically and horizontally, and fill short
 * rows or columns with #N/A.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Token that carries a name and a flag. It evaluates to the name string and is written out
    /// with a prefix or brackets that depend on the flag.
    /// </summary>
    internal sealed class HealthDTO: TParsedToken
    {
        /// <summary>
        /// Name and flag are set once in the constructor and never change, which lets TestNoLock
        /// copy the token by building a new one from the same two values.
        /// </summary>
        private readonly string IpJson;
        private readonly bool MainClass;

        internal HealthDTO(string name, bool currentSchemas):base(0)
        {
            this.IpJson = name;
            this.MainClass = currentSchemas;
        }

        internal string Name{get {return IpJson;}}
        internal bool CurrentSchemas { get { return MainClass; } }

        /// <summary>
        /// Evaluation ignores the list and the context and returns the stored name unchanged.
        /// </summary>
        internal override object Evaluate(TParsedTokenList c, TFormulaCellContext f, TRangeAggregator custom, TEvalState ftype, TEvaluationId errors)
        {
			return IpJson;
        }

        /// <summary>
        /// Equality check. The base comparison must pass first, and then the other token must also
        /// be a HealthDTO with an identical name (case-sensitive string ==) and the same flag.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken e)
        {
            if(!base.GetCursorPos(e)) return false;
            HealthDTO c = e as HealthDTO;
            if(c == null) return false;
            return c.Name == Name && c.CurrentSchemas == CurrentSchemas;
        }

        internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.ErrorConst;}}
        internal override TParsedTokenKind CommandNames {get {return TParsedTokenKind.LambdaParamDef;}}
        internal override TParsedTokenKind CacheManager { get { return TParsedTokenKind.LambdaParamDef; } }


        /// <summary>
        /// Returns a new HealthDTO with the same name and flag, so the copy compares equal under
        /// GetCursorPos.
        /// </summary>
        internal override TParsedToken TestNoLock()
        {
            return new HealthDTO(Name, CurrentSchemas);
        }

        /// <summary>
        /// Builds the written form of the name. When dd is true, the prefix is "_xlop." if the flag
        /// is set and "_xlpm." if not. Otherwise a flagged name is bracketed only when other is
        /// also true. For example, name x with the flag set, dd false and other true gives "[x]";
        /// with other false it gives "x".
        /// </summary>
        public string SetHotkey(bool dd, bool other)
        {
            if(dd)
            {
                if(CurrentSchemas)
                    return "_xlop." + Name;
                else
                    return "_xlpm." + Name;
            }

            if(CurrentSchemas && other)
                return "[" + Name + "]";

            return Name;
        }
    }
    /// <summary>
    /// Function token whose last argument is a body and whose earlier arguments must be HealthDTO
    /// parameter names. TestFirst checks and binds them, JsonInput2 then evaluates the body, and
    /// ParseJsonDate copies the token span.
    /// </summary>
    internal class SsaBlock:TFunctionToken
    {
		#region RVA
		internal SsaBlock
			(int size, TParsedTokenKind type, TFunctionAndCache position):base (size, type, position)
		{
		}
		#endregion

        #region Inherited
        /// <summary>
        /// Does not run the body. It moves the cursor one past the current position and, if
        /// rows.Retrieve() succeeds, returns a ScriptBundle built on the list at that position. If
        /// Retrieve fails, it returns #N/A.
        /// </summary>
        internal override object Evaluate(TParsedTokenList rows, TFormulaCellContext cols, TRangeAggregator custom, TEvalState ftype, TEvaluationId errors)
        {
            int o7 = rows.AssignTest() + 1;
            rows.FillProperties(o7);
            if (!rows.Retrieve()) return TFlxFormulaErrorValue.ErrNA;
            return new ScriptBundle(rows, o7, ftype.VersionField);
        }
        #endregion

        /// <summary>
        /// Returns (TFlxFormulaErrorValue)255 when every check passes and all names are bound.
        /// Callers treat any other value as an error to return. The finally block puts the cursor
        /// back where it was whatever the outcome.
        /// </summary>
        internal TFlxFormulaErrorValue TestFirst(TParsedTokenList rv, TFormulaCellContext cols, TRangeAggregator custom, TEvalState fc, TEvaluationId r)
        {
            int top = rv.AssignTest();
            try
            {
                // A zero HttpContext on VersionField stops evaluation with #CALC! before any token
                // is read.
                if(fc.VersionField.HttpContext == 0) return TFlxFormulaErrorValue.ErrCalc;

                // More values than declared parameters gives #VALUE. The last argument is the
                // body, so there are ArgCount - 1 parameters.
                if(fc.VersionField.DefineCtor() > ArgCount - 1) return TFlxFormulaErrorValue.ErrValue;

                // The body comes first in reading order, so it is skipped once before the
                // parameter names are read.
                rv.TestOneInt64();
                HealthDTO[] cols2 = new HealthDTO[ArgCount - 1];
                int currentSubColumns = 0;
                // Names are read from the last slot down, so cols2 ends up in parameter order. Any
                // token that is not a HealthDTO makes the whole call #N/A.
                for (int i = ArgCount - 2; i >= 0; i--)
                {
                    HealthDTO e = rv.DispatchRead() as HealthDTO;
                    if (e == null) return TFlxFormulaErrorValue.ErrNA;
                    cols2[i] = e;
                    if (e.CurrentSchemas) currentSubColumns++;
                }

                // Flagged parameters count as optional. For example, with 3 parameters of which 1
                // is flagged, 2 supplied values pass (2 + 1 = 3), but 1 value gives 1 + 1 < 3 and
                // returns #VALUE.
                if (fc.VersionField.DefineCtor() + currentSubColumns < ArgCount - 1) return TFlxFormulaErrorValue.ErrValue;
                for (int i = 0; i < cols2.Length; i++)
                {
                    // Each name is bound in parameter order along with its index and flag, and
                    // only after both count checks have passed.
                    fc.VersionField.ScavengeChunks(i, cols2[i].Name, cols2[i].CurrentSchemas);
                }
            }
            finally
            {
                // Restoring top here is what lets JsonInput2 start evaluating at the body.
                rv.FillProperties(top);
            }
            return (TFlxFormulaErrorValue)255;
        }


        /// <summary>
        /// Evaluates the token as a call. TestFirst validates and binds the parameters first, and
        /// the body is then evaluated from the restored cursor with a context marked CurrentSearch.
        /// </summary>
        internal object JsonInput2(TParsedTokenList rv, TFormulaCellContext cols, TRangeAggregator custom, TEvalState fc, TEvaluationId r)
        {
            TFlxFormulaErrorValue e = TestFirst(rv, cols, custom, fc, r);
            if (e != (TFlxFormulaErrorValue)255) return e;

            // The body runs in the context returned by XorOperator with CurrentSearch set. The
            // cols object passed in is not changed directly here.
            TFormulaCellContext a = cols.XorOperator();
            a.CurrentSearch = true;
            return rv.EvaluateNext(a, fc, r); 
        }

        /// <summary>
        /// Produces copies of the tokens from the first parameter name through to the current top.
        /// SparkleShare tokens are rebuilt with the set of parameter names and every other token
        /// goes through TestNoLock.
        /// </summary>
        public TParsedToken[] ParseJsonDate(TParsedTokenList rv, TypePattern names)
        {
            // The name set ignores case, so parameters differing only in case count as one entry.
            HashSet<string> commands = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            int top = rv.AssignTest();
            rv.TestOneInt64();

            for (int i = ArgCount - 2; i >= 0; i--)
            {
                HealthDTO e = rv.DispatchRead() as HealthDTO;
                // If any parameter slot is not a HealthDTO, the method returns at once and the
                // cursor is not restored to top.
                if (e == null) return ValidateResult.GetStringIndex<TParsedToken>();
                commands.Add(e.Name);
            }
            // start is the position after every parameter name has been read. It is the low end of
            // the span, and the cursor then goes back to top.
            int start = rv.AssignTest();
            rv.FillProperties(top);

            // The span is inclusive at both ends. For example, top 10 and start 6 give a 5-token
            // array holding positions 6 through 10 at indexes 0 through 4.
            TParsedToken[] res = new TParsedToken[top - start + 1];
            for (int i = start; i <= top; i++)
            {
                TParsedToken toAdd = rv.FillFromStatic(i);
                // SparkleShare tokens are rebuilt against the collected names and the names
                // argument. All other tokens are copied with TestNoLock.
                SparkleShare b = toAdd as SparkleShare;
                if (b != null)
                    res[i - start] = b.MinimumMaximum(commands, names);
                else
                res[i - start] = toAdd.TestNoLock();
            }
            return res;
        }
    }
    /// <summary>
    /// Function token whose arguments are name/value pairs followed by one calculation. Each pair
    /// is evaluated into a GetCommand, and the calculation is then evaluated with those pairs
    /// registered on VersionField.
    /// </summary>
    internal class ChunkedCons : TFunctionToken
    {
		#region RVA
		internal ChunkedCons
			(int size, TParsedTokenKind type, TFunctionAndCache position):base (size, type, position)
		{
		}
		#endregion

        #region Inherited
        internal override object Evaluate(TParsedTokenList rows, TFormulaCellContext cols, TRangeAggregator custom, TEvalState ftype, TEvaluationId errors)
        {
            // Records ArgCount positions, one before each TestOneInt64 call. The later steps jump
            // back to them to evaluate single arguments in any order.
            int[] keyOnGuiThread = new int[ArgCount];
            for (int i = 0; i < keyOnGuiThread.Length; i++)
            {
                keyOnGuiThread[i] = rows.AssignTest();
                rows.TestOneInt64();
            }

            // workbookCount is the position after all arguments. The cursor is restored to it on
            // both the success path and the empty-name path.
            int workbookCount = rows.AssignTest();
            // The arguments come as name/value pairs followed by one final calculation, so there
            // are (ArgCount - 1) / 2 pairs.
            GetCommand[] gListIsTypeFunction = new GetCommand[(ArgCount - 1) / 2];
            // The array is handed over before it is filled, and pairs are written into it in
            // place. The GetSessionID call in finally runs even when a pair fails.
            ftype.VersionField.NullSafeTrim(gListIsTypeFunction);
            try
            {
                int outer = keyOnGuiThread.Length - 1;

                // Positions are consumed from the highest index down, name first and then value.
                // With ArgCount 5 there are 2 pairs: [1] takes its name from position 4 and its
                // value from position 3, and [0] takes them from positions 2 and 1.
                for (int i = gListIsTypeFunction.Length - 1; i >= 0; i--)
                {
                    rows.FillProperties(keyOnGuiThread[outer]);
                    outer--;
                    string pattern = rows.EvaluateNext(cols, ftype, errors) as string;
                    // A name that is not a string, or is empty, gives #N/A. The cursor is restored
                    // first so the caller resumes after the arguments.
                    if (string.IsNullOrEmpty(pattern)) { rows.FillProperties(workbookCount); return TFlxFormulaErrorValue.ErrNA; }


                    rows.FillProperties(keyOnGuiThread[outer]);
                    outer--;
                    // The value is evaluated through MyTable.NonceElement and then converted by
                    // GetValidators, using the context's Dates1904 setting.
                    object actionHistory = TParsedToken.GetValidators(rows.EvaluateNextWith(cols, MyTable.NonceElement, ftype, errors), true, cols.Dates1904);
                    gListIsTypeFunction[i] = new GetCommand(pattern, actionHistory);
                }

                // Position 0 holds the final calculation. It is evaluated only after every pair
                // has been stored.
                rows.FillProperties(keyOnGuiThread[0]);

                TFormulaCellContext of = cols.XorOperator();
                of.CurrentSearch = true;
                object errResult2 = rows.EvaluateNext(of, ftype, errors);

                // Restores the cursor past all arguments so the caller continues after this
                // function. Without it, the cursor would be left inside the calculation.
                rows.FillProperties(workbookCount);

                return errResult2;
            }
            finally
            {
               ftype.VersionField.GetSessionID();
            }
        }
        #endregion
    }

    /// <summary>
    /// Function token that reduces its argument to one value. A range must lie on one sheet and one
    /// FireMethod layer and be a single cell, column or row. A column is indexed by the context's
    /// Emails + 1 and a row by its TestRead + 1.
    /// </summary>
    internal class LocalSym : TFunctionToken
    {
		#region RVA
		internal LocalSym
			(int size, TParsedTokenKind type, TFunctionAndCache position):base (size, type, position)
		{
		}
		#endregion

        #region Inherited
        /// <summary>
        /// SetFontFamily returns either two range corners or an array. A (TFlxFormulaErrorValue)255
        /// result means it succeeded, and any other value is returned as the error.
        /// </summary>
        internal override object Evaluate(TParsedTokenList rows, TFormulaCellContext cols, TRangeAggregator custom, TEvalState ftype, TEvaluationId errors)
        {
            TCellRef defaultMultipleLineCaption = null;
            TCellRef defaultRunAll = null;
            object[,] plateCustomizer = null;
			TFlxFormulaErrorValue eMessages = SetFontFamily(rows, cols, ftype, errors, out defaultMultipleLineCaption, out defaultRunAll, out plateCustomizer, TFlxFormulaErrorValue.ErrValue, true);
            if (eMessages != (TFlxFormulaErrorValue)255) return eMessages;


            if (defaultMultipleLineCaption != null)
            {
                // Both corners must share Defaulto and FireMethod, or the result is #REF!.
                if (defaultMultipleLineCaption.Defaulto != defaultRunAll.Defaulto || defaultMultipleLineCaption.FireMethod != defaultRunAll.FireMethod)
                    return TFlxFormulaErrorValue.ErrRef;

                // Equal Scrollable values mean a single column. If the GetterRole values are equal
                // as well, the range is a single cell and its value is returned directly.
                if (defaultMultipleLineCaption.Scrollable == defaultRunAll.Scrollable)
                {
                    if (defaultMultipleLineCaption.GetterRole == defaultRunAll.GetterRole)
                        return defaultMultipleLineCaption.Defaulto.Adjust(defaultMultipleLineCaption.FireMethod, defaultMultipleLineCaption.GetterRole, defaultMultipleLineCaption.Scrollable, -1, ftype, errors);

                    // The row comes from the context. For example, a column spanning GetterRole 5
                    // to 10 with Emails 6 gives s = 7, which is inside the span, so row 7 is read.
                    // Emails 10 gives s = 11 and #VALUE.
                    int s = cols.Emails + 1;
                    if (s < defaultMultipleLineCaption.GetterRole || s > defaultRunAll.GetterRole) return TFlxFormulaErrorValue.ErrValue;

                    return defaultMultipleLineCaption.Defaulto.Adjust(defaultMultipleLineCaption.FireMethod, s, defaultMultipleLineCaption.Scrollable, -1, ftype, errors);
                }
                else
                {
                    // A range that varies in Scrollable must be a single row. Its column is taken
                    // from TestRead + 1 and checked against the Scrollable bounds. A range that
                    // varies in both directions gives #VALUE.
                    if (defaultMultipleLineCaption.GetterRole == defaultRunAll.GetterRole)
                    {
                        int s = cols.TestRead + 1;
                        if (s < defaultMultipleLineCaption.Scrollable || s > defaultRunAll.Scrollable) return TFlxFormulaErrorValue.ErrValue;
                        return defaultMultipleLineCaption.Defaulto.Adjust(defaultMultipleLineCaption.FireMethod, defaultMultipleLineCaption.GetterRole, s, -1, ftype, errors);
                    }
                    else
                        return TFlxFormulaErrorValue.ErrValue;
                }
            }
            else if (plateCustomizer != null && plateCustomizer.GetLength(0) > 0 && plateCustomizer.GetLength(1) > 0)
            {
                return plateCustomizer[0, 0];
            }

            return TFlxFormulaErrorValue.ErrRef;
        }

        /// <summary>
        /// Makes the same selection as Evaluate but returns a TCellRef to the chosen cell instead
        /// of its value. There is no array case here, so arrays end in #REF!.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList rows, TFormulaCellContext cols, TEvalState ftype, TEvaluationId errors)
        {
            TCellRef defaultMultipleLineCaption = null;
            TCellRef defaultRunAll = null;
            object[,] plateCustomizer = null;
            TFlxFormulaErrorValue eMessages = SetFontFamily(rows, cols, ftype, errors, out defaultMultipleLineCaption, out defaultRunAll, out plateCustomizer, TFlxFormulaErrorValue.ErrValue, true);
            if (eMessages != (TFlxFormulaErrorValue)255) return eMessages;

            if (defaultMultipleLineCaption != null)
            {
                if (defaultMultipleLineCaption.Defaulto != defaultRunAll.Defaulto || defaultMultipleLineCaption.FireMethod != defaultRunAll.FireMethod)
                    return TFlxFormulaErrorValue.ErrRef;

                if (defaultMultipleLineCaption.Scrollable == defaultRunAll.Scrollable)
                {
                    if (defaultMultipleLineCaption.GetterRole == defaultRunAll.GetterRole)
                    {
                        // For a single-cell range the first corner itself is returned, and
                        // MapDefined is set on the evaluation state.
                        ftype.MapDefined = true;
                        return defaultMultipleLineCaption;
                    }

                    int s = cols.Emails + 1;
                    if (s < defaultMultipleLineCaption.GetterRole || s > defaultRunAll.GetterRole) return TFlxFormulaErrorValue.ErrValue;

                    // A new reference is built on the same Defaulto and FireMethod, with the row
                    // taken from the context.
                    return new TCellRef(defaultMultipleLineCaption.Defaulto, defaultMultipleLineCaption.FireMethod, s, defaultMultipleLineCaption.Scrollable);
                }
                else
                {
                    if (defaultMultipleLineCaption.GetterRole == defaultRunAll.GetterRole)
                    {
                        int s = cols.TestRead + 1;
                        if (s < defaultMultipleLineCaption.Scrollable || s > defaultRunAll.Scrollable) return TFlxFormulaErrorValue.ErrValue;
                        // MapDefined is set on the evaluation state here too, before the reference
                        // to the chosen column is returned.
                        ftype.MapDefined = true;
                        return new TCellRef(defaultMultipleLineCaption.Defaulto, defaultMultipleLineCaption.FireMethod, defaultMultipleLineCaption.GetterRole, s);
                    }
                    else
                        return TFlxFormulaErrorValue.ErrValue;
                }
            }

            return TFlxFormulaErrorValue.ErrRef;
        }
        #endregion
    }

    /// <summary>
    /// Stacks its arguments vertically into one array. The width is the widest argument, the height
    /// is the sum of all argument heights, and rows narrower than the result are filled with #N/A.
    /// </summary>
    internal class BadJob1: TFunctionToken
    {
		#region RVA
		internal BadJob1
			(int size, TParsedTokenKind type, TFunctionAndCache position):base (size, type, position)
		{
		}
		#endregion

        #region Inherited
        internal override object Evaluate(TParsedTokenList rows, TFormulaCellContext cols, TRangeAggregator custom, TEvalState ftype, TEvaluationId errors)
        {
            // These are parallel arrays indexed by argument. Each slot holds either a pair of
            // range corners or an array, as set by GetStackValue.
            object[][,] plateCustomizer = new object[ArgCount][,];
            TCellRef[] charEnds = new TCellRef[ArgCount];
            TCellRef[] defaultRun99 = new TCellRef[ArgCount];

            int fc = 0; //rows
            int c = 0; //cols
            for (int i = 0; i < ArgCount; i++)
            {
                // Any error from GetStackValue is returned at once. Anything other than
                // (TFlxFormulaErrorValue)255 counts as an error.
                TFlxFormulaErrorValue eMessages2 = GetStackValue(rows, cols, ftype, errors, out charEnds[i], out defaultRun99[i], out plateCustomizer[i], TFlxFormulaErrorValue.ErrRef, true, true, false);
                if (eMessages2 != (TFlxFormulaErrorValue)255) return eMessages2;
                
                if (charEnds[i] != null)
                {
                    if (charEnds[i].Defaulto != defaultRun99[i].Defaulto) return TFlxFormulaErrorValue.ErrRef;

                    // Width is the column count of the widest argument. For example, a range over
                    // Scrollable 3 to 7 is 5 columns wide.
                    int rc = Math.Abs(charEnds[i].Scrollable - defaultRun99[i].Scrollable) + 1;
                    if (rc > c) c = rc;

                    // Each FireMethod layer is stacked under the previous one, so its rows
                    // multiply. For example, rows 2 to 5 over 3 layers give 4 * 3 = 12 rows.
                    int rows2 = Math.Abs(charEnds[i].GetterRole - defaultRun99[i].GetterRole) + 1;
                    if (charEnds[i].FireMethod != defaultRun99[i].FireMethod) rows2 *= Math.Abs(charEnds[i].FireMethod - defaultRun99[i].FireMethod) + 1;

                    fc += rows2;
                }
                else if (plateCustomizer[i] != null)
                {
                    // An array holding only a single missing argument is rejected with #VALUE
                    // rather than stacked.
                    if (plateCustomizer[i].GetLength(0) == 1 && plateCustomizer[i].GetLength(1) == 1 && (plateCustomizer[i][0, 0] is TMissingArg))  return TFlxFormulaErrorValue.ErrValue;

                    fc += plateCustomizer[i].GetLength(0);
                    if (plateCustomizer[i].GetLength(1) > c) c = plateCustomizer[i].GetLength(1);
                }
                else
                {
					return TFlxFormulaErrorValue.ErrValue;
                }
            }

            // An empty result gives #N/A instead of a zero-sized array.
            if (c <= 0 || fc <= 0) return TFlxFormulaErrorValue.ErrNA;

            object[,] aliasObject = new object[fc, c];

            int cRow = 0;
            // The fill runs i from ArgCount - 1 down to 0, so the argument read last in the first
            // loop lands at the top. cRow tracks the next free row.
            for (int i = ArgCount - 1; i >= 0; i--)
            {
                if (plateCustomizer[i] != null)
                {
                    for (int t = 0; t < plateCustomizer[i].GetLength(0); t++)
                    {
                        for (int t2 = 0; t2 < plateCustomizer[i].GetLength(1); t2++)
                        {
                            aliasObject[cRow + t, t2] = plateCustomizer[i][t, t2];
                        }
                        // Array rows narrower than the result are filled to width c with #N/A.
                        for (int t2 = plateCustomizer[i].GetLength(1); t2 < c; t2++)
                        {
                            aliasObject[cRow + t, t2] = TFlxFormulaErrorValue.ErrNA;
                        }

                    }
                    cRow += plateCustomizer[i].GetLength(0);
                }
                else if (charEnds[i] != null)
                {
                    // Range cells are copied layer by layer, from the lowest FireMethod to the
                    // highest, each with its rows in ascending order. This makes the copy
                    // independent of which corner is smaller.
                    int from57 = Math.Min(charEnds[i].FireMethod, defaultRun99[i].FireMethod);
                    int to = Math.Max(charEnds[i].FireMethod, defaultRun99[i].FireMethod);
                    for (int s = from57; s <= to; s++)
                    {
                        int minCol = Math.Min(charEnds[i].Scrollable, defaultRun99[i].Scrollable);
                        int maxCol = Math.Max(charEnds[i].Scrollable, defaultRun99[i].Scrollable);
                        int minRow = Math.Min(charEnds[i].GetterRole, defaultRun99[i].GetterRole);
                        int maxRow = Math.Max(charEnds[i].GetterRole, defaultRun99[i].GetterRole);

                        for (int t = minRow; t <= maxRow; t++)
                        {
                            for (int t2 = minCol; t2 <= maxCol; t2++)
                            {
                                // Checked arithmetic makes an index overflow throw
                                // OverflowException instead of writing to a wrapped-around index.
                                checked
                                {
                                    aliasObject[cRow + t - minRow, t2 - minCol] = charEnds[i].Defaulto.Adjust(s, t, t2, -1, ftype, errors);
                                }
                            }
                            // Range rows narrower than the result are filled to width c with #N/A.
                            for (int  t2 = checked(maxCol - minCol + 1); t2 < c; t2++)
                            {
                                aliasObject[cRow + t - minRow, t2] = TFlxFormulaErrorValue.ErrNA;
                            }
                            
                        }
                        // Each layer advances cRow by its row count, which matches the layer
                        // multiplication used when sizing.
                        cRow += maxRow - minRow + 1;
                    }
                    
                }
            }

            return aliasObject;
        }
        #endregion
    }

    /// <summary>
    /// Same approach as BadJob1 with rows and columns swapped. Arguments sit side by side, the
    /// height is the tallest argument, the width is the sum of all widths, and short columns are
    /// filled with #N/A.
    /// </summary>
    internal class ImageTag: TFunctionToken
    {
		#region RVA
		internal ImageTag
			(int size, TParsedTokenKind type, TFunctionAndCache position):base (size, type, position)
		{
		}
		#endregion

        #region Inherited
        internal override object Evaluate(TParsedTokenList rows, TFormulaCellContext cols, TRangeAggregator custom, TEvalState ftype, TEvaluationId errors)
        {
            object[][,] plateCustomizer = new object[ArgCount][,];
            TCellRef[] charEnds = new TCellRef[ArgCount];
            TCellRef[] defaultRun99 = new TCellRef[ArgCount];

            int fc = 0; //rows
            int c = 0; //cols
            for (int i = 0; i < ArgCount; i++)
            {
                TFlxFormulaErrorValue eMessages2 = GetStackValue(rows, cols, ftype, errors, out charEnds[i], out defaultRun99[i], out plateCustomizer[i], TFlxFormulaErrorValue.ErrRef, true, true, false);
                if (eMessages2 != (TFlxFormulaErrorValue)255) return eMessages2;
                
                if (charEnds[i] != null)
                {
                    if (charEnds[i].Defaulto != defaultRun99[i].Defaulto) return TFlxFormulaErrorValue.ErrRef;

                    // Height is the row count of the tallest argument.
                    int rc = Math.Abs(charEnds[i].GetterRole - defaultRun99[i].GetterRole) + 1;
                    if (rc > fc) fc = rc;

                    // Layers are placed side by side here, so they multiply columns. For example,
                    // Scrollable 1 to 2 over 3 FireMethod values adds 6 columns.
                    int rows2 = Math.Abs(charEnds[i].Scrollable - defaultRun99[i].Scrollable) + 1;
                    if (charEnds[i].FireMethod != defaultRun99[i].FireMethod) rows2 *= Math.Abs(charEnds[i].FireMethod - defaultRun99[i].FireMethod) + 1;

                    c += rows2;
                }
                else if (plateCustomizer[i] != null)
                {
                    if (plateCustomizer[i].GetLength(0) == 1 && plateCustomizer[i].GetLength(1) == 1 && (plateCustomizer[i][0, 0] is TMissingArg))  return TFlxFormulaErrorValue.ErrValue;

                    // An array adds its column count to the width and can raise the height.
                    c += plateCustomizer[i].GetLength(1);
                    if (plateCustomizer[i].GetLength(0) > fc) fc = plateCustomizer[i].GetLength(0);
                }
                else
                {
					return TFlxFormulaErrorValue.ErrValue;
                }
            }

            if (c <= 0 || fc <= 0) return TFlxFormulaErrorValue.ErrNA;

            // fc is the row count and c is the column count. cRow in the fill below counts
            // columns, not rows.
            object[,] aliasObject = new object[fc, c];

            int cRow = 0;
            for (int i = ArgCount - 1; i >= 0; i--)
            {
                if (plateCustomizer[i] != null)
                {
                    // Array columns are copied one at a time, and cells below the array's own
                    // height are set to #N/A.
                    for (int t = 0; t < plateCustomizer[i].GetLength(1); t++)
                    {
                        for (int t2 = 0; t2 < plateCustomizer[i].GetLength(0); t2++)
                        {
                            aliasObject[t2, cRow + t] = plateCustomizer[i][t2, t];
                        }
                        for (int t2 = plateCustomizer[i].GetLength(0); t2 < fc; t2++)
                        {
                            aliasObject[t2, cRow + t] = TFlxFormulaErrorValue.ErrNA;
                        }

                    }
                    cRow += plateCustomizer[i].GetLength(1);
                }
                else if (charEnds[i] != null)
                {
                    int from57 = Math.Min(charEnds[i].FireMethod, defaultRun99[i].FireMethod);
                    int to = Math.Max(charEnds[i].FireMethod, defaultRun99[i].FireMethod);
                    for (int s = from57; s <= to; s++)
                    {
                        int minCol = Math.Min(charEnds[i].Scrollable, defaultRun99[i].Scrollable);
                        int maxCol = Math.Max(charEnds[i].Scrollable, defaultRun99[i].Scrollable);
                        int minRow = Math.Min(charEnds[i].GetterRole, defaultRun99[i].GetterRole);
                        int maxRow = Math.Max(charEnds[i].GetterRole, defaultRun99[i].GetterRole);

                        // For each layer, range columns are copied in order, with each column's
                        // rows read through Adjust. Cells below the range height are filled with
                        // #N/A.
                        for (int t = minCol; t <= maxCol; t++)
                        {
                            for (int t2 = minRow; t2 <= maxRow; t2++)
                            {
                                checked
                                {
                                    aliasObject[t2 - minRow, cRow + t - minCol] = charEnds[i].Defaulto.Adjust(s, t2, t, -1, ftype, errors);
                                }
                            }
                            for (int  t2 = checked(maxRow - minRow + 1); t2 < fc; t2++)
                            {
                                aliasObject[t2, cRow + t - minCol] = TFlxFormulaErrorValue.ErrNA;
                            }
                            
                        }
                        // Each layer advances the column cursor by its own width, which matches
                        // the column multiplication used when sizing.
                        cRow += maxCol - minCol + 1;
                    }
                    
                }
            }

            return aliasObject;
        }
        #endregion
    }
}
