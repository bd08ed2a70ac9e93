/*
 * Evaluates spreadsheet functions that build arrays from ranges or array literals. Each Evaluate
 * takes its arguments from the token list starting with the last one. A range comes back either as
 * a start and end cell reference or as an object[,], and the result is an object[,] or an error
 * value. SomeEndpoint, BigInt and JoinRec call a DropTarget argument repeatedly: they set its
 * inputs with VersionField.NullSafeTrim and clear them with GetSessionID in a finally block.
 * QValue keeps the rows or columns picked by a boolean range. DataDirectory reorders a range using
 * keys that its two subclasses build from sort arguments.
 */
using System;
using System.Linq;

namespace FlexCel.Core
{
    /// <summary>
    /// Function definition
    /// </summary>
    internal abstract class SomeEndpoint: TFunctionToken
    {
        internal SomeEndpoint(int usQualityHint, TParsedTokenKind ulDefaultSize, TFunctionAndCache tmAdvance): base(usQualityHint, ulDefaultSize, tmAdvance)
        {
        }

        /// <summary>
        /// Calls the DropTarget once per input row. For row i, Compensate builds that row's values
        /// and NullSafeTrim passes them in. The DropTarget is then resolved, and NoGrouping stores
        /// the single value at position i of the array made by AbortCopy.
        /// </summary>
        internal override object Evaluate(TParsedTokenList context, TFormulaCellContext token, TRangeAggregator performance, TEvalState configuration, TEvaluationId statistics)
        {
            // The last argument is popped first, so this is the function to call; any other value
            // gives ErrValue.
            DropTarget rng = context.EvaluateNext(token, configuration, statistics) as DropTarget;
            if (rng == null) return TFlxFormulaErrorValue.ErrValue;

            object[,] ranges;
            TCellRef col0, row0;
            TFlxFormulaErrorValue Result = TParsedToken.GetStackValue(context, token, configuration, statistics, out col0, out row0, out ranges, TFlxFormulaErrorValue.ErrRef, true, true, false);
            // Only the value 255 lets evaluation go on; any other value from GetStackValue becomes
            // the function's result. A cell reference sets col0 and row0, and an array sets
            // ranges.
            if (Result != (TFlxFormulaErrorValue)255) return Result;

            int nCols;
            int nRows;
            object err;
            // Gets the row and column count of whichever form was read; on failure its error
            // object is returned.
            if (!TParsedToken.IsInReplace2(col0, row0, ranges, out nRows, out nCols, out err)) return err;

            object[,] results = AbortCopy(nRows, nCols);

            // The loop runs over the longer dimension of the result. With BigInt's nRows by 1
            // array this is nRows in both branches: a 1 by 1 result gives 1, and a 4 by 1 result
            // gives 4.
            int l = results.GetLength(0) == 1 ? results.GetLength(1) : results.GetLength(0);
            for (int i = 0; i < l; i++)
            {
#pragma warning disable 0618
                // Passes one row as the only input of the DropTarget. Warning 0618 (use of an
                // obsolete member) is silenced around these VersionField calls.
                configuration.VersionField.NullSafeTrim(new GetCommand[] { new GetCommand(null, Compensate(token, configuration, statistics, col0, row0, ranges, i)) });
                try
                {
                    object keyValues = TParsedToken.Answer(rng.ResolvePrefix(token, performance, configuration, statistics));
                    // Each call must produce a single value; an array result makes the whole
                    // function return ErrCalc.
                    if (keyValues is object[,]) return TFlxFormulaErrorValue.ErrCalc;
                    NoGrouping(results, i, keyValues);
                }
                finally
                {
                    // Because this is in finally, it follows every NullSafeTrim, even when the
                    // check above returns early or ResolvePrefix throws.
                    configuration.VersionField.GetSessionID();
                }
#pragma warning restore 0618
            }

            return results;
        }

        /// <summary>
        /// Creates the result array for an nRows by nCols input; its shape sets the loop length in
        /// Evaluate.
        /// </summary>
        protected abstract object[,] AbortCopy(int nRows, int nCols);

        /// <summary>
        /// Returns the value passed to the DropTarget for index i of the input, read from content
        /// when it is an array or from the referenced cells otherwise.
        /// </summary>
        protected abstract object Compensate(TFormulaCellContext context, TEvalState performance, TEvaluationId configuration, TCellRef col0, TCellRef row0, object[,] content, int i);
        /// <summary>
        /// Stores one DropTarget result at index pos of results.
        /// </summary>
        protected abstract void NoGrouping(object[,] results, int pos, object value);

    }

    /// <summary>
    /// Function definition
    /// </summary>
    internal sealed class BigInt : SomeEndpoint
    {
        internal BigInt(int usQualityHint, TParsedTokenKind ulDefaultSize, TFunctionAndCache tmAdvance)
            : base(usQualityHint, ulDefaultSize, tmAdvance)
        {
        }

        /// <summary>
        /// One result per input row, in a single column.
        /// </summary>
        protected override object[,] AbortCopy(int nRows, int nCols)
        {
            return new object[nRows, 1];
        }

        /// <summary>
        /// Builds a 1 by n array holding row i of the input. For an array literal the row is
        /// copied; for a reference it is read cell by cell, starting at col0's row plus i.
        /// </summary>
        protected override object Compensate(TFormulaCellContext context, TEvalState performance, TEvaluationId configuration, TCellRef col0, TCellRef row0, object[,] content, int i)
        {
            if (content != null)
            {
                object[,] res = new object[1, content.GetLength(1)];
                for (int j = 0; j < content.GetLength(1); j++) res[0, j] = content[i, j];
                return res;
            }

            // The width comes from the two corners. For example, col0 at column 2 and row0 at
            // column 4 give 3 columns, and i = 1 reads the second row of the range.
            int nCols = row0.Scrollable - col0.Scrollable + 1;
            object[,] results = new object[1, nCols];
            for (int j = 0; j < nCols; j++)
            {
                object res = col0.Defaulto.Adjust(col0.FireMethod, col0.GetterRole + i, col0.Scrollable + j, -1, performance, configuration);
                results[0, j] = res;
            }

            return results;
        }
        /// <summary>
        /// pos is the row, because results has a single column.
        /// </summary>
        protected override void NoGrouping(object[,] results, int pos, object value)
        {
            results[pos, 0] = value;
        }
    }

    /// <summary>
    /// Function definition
    /// </summary>
    internal sealed class JoinRec : TFunctionToken
    {
        internal JoinRec(int usQualityHint, TParsedTokenKind ulDefaultSize, TFunctionAndCache tmAdvance)
            : base(usQualityHint, ulDefaultSize, tmAdvance)
        {
        }

        /// <summary>
        /// Fills an array sized to the largest of the argument arrays. For each cell it calls the
        /// DropTarget with the matching element of every argument array as its inputs.
        /// </summary>
        internal override object Evaluate(TParsedTokenList context, TFormulaCellContext token, TRangeAggregator performance, TEvalState configuration, TEvaluationId statistics)
        {
            DropTarget rng = context.EvaluateNext(token, configuration, statistics) as DropTarget;
            if (rng == null) return TFlxFormulaErrorValue.ErrValue;

            // One entry per argument except the DropTarget.
            SelectionMode[] options = new SelectionMode[this.ArgCount - 1];

            int maxCols = 0;
            int maxRows = 0;
            int minCols = -1;
            int minRows = -1;

            // Runs backwards because arguments come off the token list last first, so options[0]
            // ends up holding the first argument.
            for (int i = options.Length - 1; i >= 0; i--)
            {
                int nCols = 0;
                int nRows = 0;

                TFlxFormulaErrorValue Result = TParsedToken.GetStackValue(context, token, configuration, statistics, out options[i].First32Mask, out options[i].MD5Hash, out options[i].VarType, TFlxFormulaErrorValue.ErrValue, true, false, false);
                if (Result != (TFlxFormulaErrorValue)255) return Result;


                if (options[i].First32Mask != null)
                {
                    // Both corners must share FireMethod, else ErrValue. The size uses absolute
                    // differences, so the corners may come in either order.
                    if (options[i].First32Mask.FireMethod != options[i].MD5Hash.FireMethod) return TFlxFormulaErrorValue.ErrValue;
                    nRows = Math.Abs(options[i].MD5Hash.GetterRole - options[i].First32Mask.GetterRole) + 1;
                    nCols = Math.Abs(options[i].MD5Hash.Scrollable - options[i].First32Mask.Scrollable) + 1;
                }
                else if (options[i].VarType != null)
                {
                    nRows = options[i].VarType.GetLength(0);
                    nCols = options[i].VarType.GetLength(1);
                }
                else
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }

                // Tracks both the largest and the smallest size. minRows and minCols start at -1
                // so that the first argument sets them.
                if (nRows > maxRows) maxRows = nRows;
                if (nCols > maxCols) maxCols = nCols;
                if (minRows < 0 || nRows < minRows) minRows = nRows;
                if (minCols < 0 || nCols < minCols) minCols = nCols;

            }

            // An argument with zero rows or columns would make the result empty, and that is
            // reported as ErrValue.
            if (maxRows == 0 || maxCols == 0) return TFlxFormulaErrorValue.ErrValue;

            object[,] results = new object[maxRows, maxCols];

            for (int r = 0; r < maxRows; r++)
            {
                for (int c = 0; c < maxCols; c++)
                {
                    // Cells beyond the smallest argument get ErrNA without calling the DropTarget.
                    // For example, arguments of 2 by 3 and 3 by 1 give a 3 by 3 result with a
                    // minimum of 2 by 1, so only (0,0) and (1,0) are computed.
                    if (r >= minRows || c >= minCols)
                    {
                        results[r, c] = TFlxFormulaErrorValue.ErrNA;
                        continue;
                    }
#pragma warning disable 0618
                    // ToArray runs the Select at once, so every input uses the current r and c,
                    // and the inputs keep the argument order.
                    configuration.VersionField.NullSafeTrim(options.Select(v => new GetCommand(null, BinaryWrite(configuration, statistics, v.VarType, v.First32Mask, v.MD5Hash, r, c))).ToArray());
                    try
                    {
                        results[r, c] = TParsedToken.Answer(rng.ResolvePrefix(token, performance, configuration, statistics));
                    }
                    finally
                    {
                        // Runs after every NullSafeTrim, even if ResolvePrefix throws.
                        configuration.VersionField.GetSessionID();
                    }
#pragma warning restore 0618

                }
            }

            return results;
        }
    }

    /// <summary>
    /// Function definition
    /// </summary>
    internal sealed class QValue : TFunctionToken
    {
        internal QValue(int usQualityHint, TParsedTokenKind ulDefaultSize, TFunctionAndCache tmAdvance)
            : base(usQualityHint, ulDefaultSize, tmAdvance)
        {
        }

        /// <summary>
        /// Keeps the rows or columns of the data argument where the matching entry of the include
        /// argument is true. When none is true, it returns an optional fallback.
        /// </summary>
        internal override object Evaluate(TParsedTokenList context, TFormulaCellContext token, TRangeAggregator performance, TEvalState configuration, TEvaluationId statistics)
        {
            // Without a third argument, an empty selection returns ErrCalc; a ValueParser fallback
            // is treated the same way.
            object defaultresult = TFlxFormulaErrorValue.ErrCalc;
            if (this.ArgCount > 2)
            {
                defaultresult = context.EvaluateNext(token, configuration, statistics);
                if (defaultresult is ValueParser) defaultresult = TFlxFormulaErrorValue.ErrCalc;
            }

            object[,] ranges;
            TCellRef col0, row0;
            // Popped right after the fallback, this first range is the include argument; item
            // below holds the data.
            TFlxFormulaErrorValue Result = TParsedToken.GetStackValue(context, token, configuration, statistics, out col0, out row0, out ranges, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (Result != (TFlxFormulaErrorValue)255) return Result;

            int nCols;
            int nRows;
            object err;
            if (!TParsedToken.IsInReplace2(col0, row0, ranges, out nRows, out nCols, out err)) return err;

            object[,] item;
            TCellRef condCol0, condRow0;
            TFlxFormulaErrorValue Result2 = TParsedToken.GetStackValue(context, token, configuration, statistics, out condCol0, out condRow0, out item, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (Result2 != (TFlxFormulaErrorValue)255) return Result2;

            int nCondCols;
            int nCondRows;

            if (!TParsedToken.IsInReplace2(condCol0, condRow0, item, out nCondRows, out nCondCols, out err)) return err;

            // The include range must be a single row or a single column.
            if (nRows != 1 && nCols != 1) return TFlxFormulaErrorValue.ErrValue;

            bool vLookup;
            // vLookup true selects data rows and false selects data columns. An include range of 3
            // by 1 with data of 3 by 4 takes the else branch and matches rows, so vLookup is true.
            // An include range of 1 by 4 with data of 2 by 4 matches columns.
            if (nRows == 1)
            {
                if (nCondRows == 1 && nCols == 1) vLookup = true;
                else if (nCols == nCondCols) vLookup = false;
                else return TFlxFormulaErrorValue.ErrValue;
            }
            else
            {
                if (nCondCols == 1 && nRows == 1) vLookup = false;
                else if (nRows == nCondRows) vLookup = true;
                else return TFlxFormulaErrorValue.ErrValue;
            }

            // Holds the data row or column indices to keep, in the order they are found.
            var indexes = new System.Collections.Generic.List<int>(Math.Max(nRows, nCols));
            for (int r = 0; r < nRows; r++)
            {
                for (int c = 0; c < nCols; c++)
                {
                    object eVal = BinaryWrite(configuration, statistics, ranges, col0, row0, r, c);
                    if (eVal is TFlxFormulaErrorValue) return eVal;
                    bool isValid;
                    if (!TParsedToken.UpdateSeats(eVal, out isValid)) return TFlxFormulaErrorValue.ErrValue;
                    // An error in the include range is returned at once. An entry that can't be
                    // read as a boolean gives ErrValue.
                    if (isValid) indexes.Add(vLookup ? r : c);
                }
            }

            if (indexes.Count == 0) return defaultresult;

            // Kept rows keep the data width, and kept columns keep the data height. For example,
            // keeping rows 0 and 2 of a 3 by 4 data range gives a 2 by 4 result.
            object[,] result = vLookup ? new object[indexes.Count, nCondCols] : new object[nCondRows, indexes.Count];

            for (int j = 0; j < indexes.Count; j++)
            {
                if (vLookup) for (int c = 0; c < nCondCols; c++)
                    {
                        // Copies each kept row from the data argument.
                        object eVal = BinaryWrite(configuration, statistics, item, condCol0, condRow0, indexes[j], c);
                        result[j, c] = eVal;
                    }
                else
                    for (int k = 0; k < nCondRows; k++)
                    {
                        // Copies each kept column from the data argument.
                        object eVal = BinaryWrite(configuration, statistics, item, condCol0, condRow0, k, indexes[j]);
                        result[k, j] = eVal;
                    }

            }

            return result;

        }
    }

    /// <summary>
    /// Function definition
    /// </summary>
    internal abstract class DataDirectory : TFunctionToken
    {
        internal DataDirectory(int usQualityHint, TParsedTokenKind ulDefaultSize, TFunctionAndCache tmAdvance)
            : base(usQualityHint, ulDefaultSize, tmAdvance)
        {
        }

        /// <summary>
        /// Reorders the rows or columns of the base range. HasDocs reads the other arguments, and
        /// Configuration builds one ImageActions per row or column. That array is passed to
        /// MvxSetup.WriteRawData. The copy loops then treat each entry's position as the result
        /// position and its Hscale as the source index.
        /// </summary>
        internal override object Evaluate(TParsedTokenList context, TFormulaCellContext token, TRangeAggregator performance, TEvalState configuration, TEvaluationId statistics)
        {
            bool OrderRange;
            TSortOrder[] sorting;
            int[] keys;
            Refund[] ranges;

            // HasDocs returns null when all its arguments are accepted, or the error to return
            // otherwise.
            object err = HasDocs(context, token, configuration, statistics, out OrderRange, out sorting, out keys, out ranges);
            if (err != null) return err;

            object[,] baseRanges;
            TCellRef col0, row0;
            TFlxFormulaErrorValue Result = TParsedToken.GetStackValue(context, token, configuration, statistics, out col0, out row0, out baseRanges, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (Result != (TFlxFormulaErrorValue)255) return Result;

            int baseRows;
            int baseCols;
            if (!TParsedToken.IsInReplace2(col0, row0, baseRanges, out baseRows, out baseCols, out err)) return err;

            // When OrderRange is true, columns are ordered, so there is one entry per column;
            // otherwise there is one per row.
            ImageActions[] baseOR = new ImageActions[OrderRange ? baseCols : baseRows];

            err = Configuration(token, configuration, statistics, col0, OrderRange, baseOR, row0, keys, sorting, baseRanges, ranges);
            if (err != null) return err;

            MvxSetup.WriteRawData(baseOR);

            //Create and fill result array.
            object[,] results = new object[baseRows, baseCols];

            // With neither a reference nor an array, the result stays filled with null.
            if (col0 != null)
            {
                if (OrderRange) CreateIterator(results, token, configuration, statistics, baseOR, col0, row0);
                else TranslateAny(results, token, configuration, statistics, baseOR, col0, row0);
            }
            else if (baseRanges != null)
            {
                if (OrderRange) TryGetRecord(results, baseOR, baseRanges);
                else MergeChild(results, baseOR, baseRanges);
            }

            return results;
        }

        /// <summary>
        /// Result row r is source row baseOR[r].Hscale, with all columns unchanged.
        /// </summary>
        private void MergeChild(object[,] results, ImageActions[] baseOR, object[,] baseRanges)
        {
            for (int r = 0; r < baseRanges.GetLength(0); r++)
            {
                for (int c = 0; c < baseRanges.GetLength(1); c++)
                {
                    results[r, c] = baseRanges[baseOR[r].Hscale, c];
                }
            }
        }

        /// <summary>
        /// Result column c is source column baseOR[c].Hscale, with all rows unchanged.
        /// </summary>
        private void TryGetRecord(object[,] results, ImageActions[] baseOR, object[,] baseRanges)
        {
            for (int r = 0; r < baseRanges.GetLength(0); r++)
            {
                for (int c = 0; c < baseRanges.GetLength(1); c++)
                {
                    results[r, c] = baseRanges[r, baseOR[c].Hscale];
                }
            }
        }
        /// <summary>
        /// Same as MergeChild, but it reads the referenced cells. Offsets are relative to col0, so
        /// Hscale 2 on a range starting at row 10 reads row 12.
        /// </summary>
        private void TranslateAny(object[,] results, TFormulaCellContext token, TEvalState performance, TEvaluationId configuration, ImageActions[] baseOR, TCellRef col0, TCellRef row0)
        {
            for (int r = 0; r < row0.GetterRole - col0.GetterRole + 1; r++)
            {
                for (int c = 0; c < row0.Scrollable - col0.Scrollable + 1; c++)
                {
                    results[r, c] =
                        col0.Defaulto.Adjust(col0.FireMethod, col0.GetterRole + baseOR[r].Hscale, col0.Scrollable + c, -1, performance, configuration);
                }
            }
        }

        /// <summary>
        /// Column counterpart of TranslateAny.
        /// </summary>
        private void CreateIterator(object[,] results, TFormulaCellContext token, TEvalState performance, TEvaluationId configuration, ImageActions[] baseOR, TCellRef col0, TCellRef row0)
        {
            for (int r = 0; r < row0.GetterRole - col0.GetterRole + 1; r++)
            {
                for (int c = 0; c < row0.Scrollable - col0.Scrollable + 1; c++)
                {
                    results[r, c] =
                        col0.Defaulto.Adjust(col0.FireMethod, col0.GetterRole + r, col0.Scrollable + baseOR[c].Hscale, -1, performance, configuration);
                }
            }
        }

        /// <summary>
        /// Reads a list of integers from a scalar, a single column or a single row, and passes each
        /// item with its index to ApplyRule. SetLength is called only for arrays, so a scalar fills
        /// index 0 of the caller's one-element default. It returns 255 when done, or the first
        /// error found.
        /// </summary>
        protected TFlxFormulaErrorValue FindAnyTeam(object Values, Action<int> SetLength, Func<int, int, bool> ApplyRule)
        {
            // A ValueParser leaves the caller's defaults untouched.
            if (Values is ValueParser) return (TFlxFormulaErrorValue)255;
            if (Values is object[,] sortRef)
            {
                // With more than one row, the array must have exactly one column; otherwise row 0
                // is read across its columns.
                if (sortRef.GetLength(0) > 1)
                {
                    if (sortRef.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrValue;
                    SetLength(sortRef.GetLength(0));
                    for (int i = 0; i < sortRef.GetLength(0); i++)
                    {
                        if (!TParsedToken.SpecTestSub(sortRef[i, 0], out int iOrder, out TFlxFormulaErrorValue sortError)) return sortError;
                        if (!ApplyRule(i, iOrder)) return TFlxFormulaErrorValue.ErrValue;
                    }
                }
                else
                {
                    SetLength(sortRef.GetLength(1));
                    for (int i = 0; i < sortRef.GetLength(1); i++)
                    {
                        if (!TParsedToken.SpecTestSub(sortRef[0, i], out int iOrder, out TFlxFormulaErrorValue sortError)) return sortError;
                        if (!ApplyRule(i, iOrder)) return TFlxFormulaErrorValue.ErrValue;
                    }
                }
            }
            else
            {
                if (!TParsedToken.SpecTestSub(Values, out int iOrder, out TFlxFormulaErrorValue sortError)) return sortError;
                if (!ApplyRule(0, iOrder)) return TFlxFormulaErrorValue.ErrValue;
            }
            return (TFlxFormulaErrorValue)255;
        }

        /// <summary>
        /// Only -1 gives Descending. Callers reject values other than -1 and 1 before calling this.
        /// </summary>
        protected TSortOrder TestOneAddress(int IsConfigurable)
        {
            return IsConfigurable == -1 ? TSortOrder.Descending : TSortOrder.Ascending;
        }

        /// <summary>
        /// Reads the arguments after the base range into a direction flag, sort orders, key indices
        /// and by-ranges. Returns null on success or an error value.
        /// </summary>
        protected abstract object HasDocs(TParsedTokenList AccessField, TFormulaCellContext Field, TEvalState Expr, TEvaluationId QualifiedName, out bool StringB, out TSortOrder[] RouteType, out int[] LChevronToken, out Refund[] Translate);

        /// <summary>
        /// Fills the ImageActions array from the base range, given either by its two corners or as
        /// an array. Returns null or an error value.
        /// </summary>
        protected abstract object Configuration(TFormulaCellContext Property2, TEvalState Lowercase, TEvaluationId TraceOutput, TCellRef Visible, bool IsFixed, ImageActions[] IsDecrement, TCellRef EventLog, int[] EmptyGuid, TSortOrder[] DocComment, object[,] MyName, Refund[] Plugin);

    }

    /// <summary>
    /// Function definition
    /// </summary>
    internal sealed class Log4NetLogger : DataDirectory
    {
        internal Log4NetLogger(int usQualityHint, TParsedTokenKind ulDefaultSize, TFunctionAndCache tmAdvance)
            : base(usQualityHint, ulDefaultSize, tmAdvance)
        {
        }

        /// <summary>
        /// Arguments are popped last first: a direction flag, then the sort orders, then the
        /// 1-based keys. The defaults are ordering rows, a single key of 1 and a single sort order.
        /// </summary>
        protected override object HasDocs(TParsedTokenList context, TFormulaCellContext token, TEvalState performance, TEvaluationId configuration, out bool OrderRange, out TSortOrder[] sorting, out int[] keys, out Refund[] ranges)
        {
            keys = null;
            ranges = null;
            sorting = null;
            OrderRange = false;

            if (this.ArgCount > 3)
            {
                object OO = context.EvaluateNext(token, performance, configuration);
                if (OO is TFlxFormulaErrorValue) return OO;
                // A missing (null) or ValueParser flag keeps row ordering; any other value must
                // convert to a boolean.
                if (OO != null && !(OO is ValueParser))
                {
                    if (!TParsedToken.UpdateSeats(OO, out OrderRange)) return TFlxFormulaErrorValue.ErrValue;
                }
            }

            var sortingArrayBuilder = new TSortOrder[1];
            if (this.ArgCount > 2)
            {
                //Read sorting
                object o5 = context.EvaluateNext(token, performance, configuration);
                if (o5 is TFlxFormulaErrorValue) return o5;
                TFlxFormulaErrorValue sortErr = FindAnyTeam(o5, len => sortingArrayBuilder = new TSortOrder[len], (i, iOrder) =>
                {
                    // Only 1 and -1 are accepted; anything else gives ErrValue.
                    if (iOrder != -1 && iOrder != 1) return false;
                    sortingArrayBuilder[i] = TestOneAddress(iOrder);
                    return true;
                });
                if (sortErr != (TFlxFormulaErrorValue)255) return sortErr;
            }
            sorting = sortingArrayBuilder;
            int[] keysBuilder = new int[] { 1 };
            if (this.ArgCount > 1)
            {
                //Read id
                object o3 = context.EvaluateNext(token, performance, configuration);
                if (o3 is TFlxFormulaErrorValue) return o3;
                TFlxFormulaErrorValue idErr = FindAnyTeam(o3, len => keysBuilder = new int[len], (i, idValue) =>
                {
                    // Keys are 1-based. The upper bound is checked later against the size of the
                    // range.
                    if (idValue <= 0) return false;
                    keysBuilder[i] = idValue;
                    return true;
                });
                if (idErr != (TFlxFormulaErrorValue)255) return idErr;
            }
            keys = keysBuilder;

            // A single order applies to every key, so keys {2, 3} with orders {Descending} become
            // {Descending, Descending}.
            if (sorting.Length == 1 && keys.Length > 1)
            {
                TSortOrder copyorder = sorting[0];
                sorting = new TSortOrder[keys.Length];
                for (int i = 0; i < sorting.Length; i++) sorting[i] = copyorder;
            }

            // Otherwise the counts must match; for example, 2 orders with 3 keys give ErrValue.
            if (sorting.Length != keys.Length) return TFlxFormulaErrorValue.ErrValue;

            return null;
        }

        /// <summary>
        /// Picks the builder by source form (reference or array) and direction. A key outside the
        /// range gives ErrValue, and a missing source gives ErrNA.
        /// </summary>
        protected override object Configuration(TFormulaCellContext Property2, TEvalState Lowercase, TEvaluationId TraceOutput, TCellRef Visible, bool IsFixed, ImageActions[] IsDecrement, TCellRef EventLog, int[] EmptyGuid, TSortOrder[] DocComment, object[,] MyName, Refund[] Plugin)
        {
            if (Visible != null)
            {
                if (IsFixed)
                {
                    if (!AddBaseTypes(Property2, Lowercase, TraceOutput, IsDecrement, Visible, EventLog, EmptyGuid, DocComment)) return TFlxFormulaErrorValue.ErrValue;
                }
                else
                {
                    if (!GetExtensions(Property2, Lowercase, TraceOutput, IsDecrement, Visible, EventLog, EmptyGuid, DocComment)) return TFlxFormulaErrorValue.ErrValue;
                }
            }
            else if (MyName != null)
            {
                if (IsFixed)
                {
                    if (!DoSecondPhase(IsDecrement, MyName, EmptyGuid, DocComment, Property2.Workbook.OptionsDates1904)) return TFlxFormulaErrorValue.ErrValue;
                }
                else
                {
                    if (!CopyFile(IsDecrement, MyName, EmptyGuid, DocComment, Property2.Workbook.OptionsDates1904)) return TFlxFormulaErrorValue.ErrValue;
                }
            }
            else
            {
                return TFlxFormulaErrorValue.ErrNA;
            }
            return null;
        }

        /// <summary>
        /// Builds one ImageActions per row, holding that row's values at the key columns. For a
        /// range in columns 3 to 6, key 2 reads column 4. The stored index is relative to the
        /// range's first row.
        /// </summary>
        private static bool GetExtensions(TFormulaCellContext CurrentUser, TEvalState AttendeeCount, TEvaluationId TableEndpoint, ImageActions[] Provenance, TCellRef AlphaBlending, TCellRef IntValues, int[] IsWildcard, TSortOrder[] IpAddress)
        {
            for (int r = AlphaBlending.GetterRole; r <= IntValues.GetterRole; r++)
            {
                var values = new object[IsWildcard.Length];
                for (int c = 0; c < IsWildcard.Length; c++)
                {
                    // Each key must lie within the range width. The check runs inside the row
                    // loop, so a bad key fails on the first row.
                    if (IsWildcard[c] <= 0 || IsWildcard[c] > IntValues.Scrollable - AlphaBlending.Scrollable + 1) return false;
                    values[c] = AlphaBlending.Defaulto.Adjust(AlphaBlending.FireMethod, r, AlphaBlending.Scrollable + IsWildcard[c] - 1, -1, AttendeeCount, TableEndpoint);
                }
                Provenance[r - AlphaBlending.GetterRole] = new ImageActions(r - AlphaBlending.GetterRole, values, IpAddress, null, CurrentUser.Workbook.OptionsDates1904);
            }
            return true;
        }

        /// <summary>
        /// Column counterpart of GetExtensions: one entry per column, with the keys picking rows of
        /// the range.
        /// </summary>
        private static bool AddBaseTypes(TFormulaCellContext CatchToken, TEvalState Durable, TEvaluationId IsReplicaSet, ImageActions[] Ellipsis, TCellRef SomeProp, TCellRef QBitCount, int[] SqlFilter, TSortOrder[] WhiteSpaceText)
        {
            for (int c = SomeProp.Scrollable; c <= QBitCount.Scrollable; c++)
            {
                var values = new object[SqlFilter.Length];
                for (int i = 0; i < SqlFilter.Length; i++)
                {
                    if (SqlFilter[i] <= 0 || SqlFilter[i] > QBitCount.GetterRole - SomeProp.GetterRole + 1) return false;
                    values[i] = SomeProp.Defaulto.Adjust(SomeProp.FireMethod, SomeProp.GetterRole + SqlFilter[i] - 1, c, -1, Durable, IsReplicaSet);
                }
                Ellipsis[c - SomeProp.Scrollable] = new ImageActions(c - SomeProp.Scrollable, values, WhiteSpaceText, null, CatchToken.Workbook.OptionsDates1904);
            }
            return true;
        }

        /// <summary>
        /// Array form of GetExtensions: one entry per array row, with values taken at the key
        /// columns, where key 1 is column index 0.
        /// </summary>
        private static bool CopyFile(ImageActions[] Probability, object[,] IDoWork, int[] AsLocalTime, TSortOrder[] CurrentView, bool ItemChanged)
        {
            for (int r = 0; r < IDoWork.GetLength(0); r++)
            {
                var values = new object[AsLocalTime.Length];
                for (int c = 0; c < AsLocalTime.Length; c++)
                {
                    if (AsLocalTime[c] <= 0 || AsLocalTime[c] > IDoWork.GetLength(1)) return false;
                    values[c] = IDoWork[r, AsLocalTime[c] - 1];
                }
                Probability[r] = new ImageActions(r, values, CurrentView, null, ItemChanged);
            }
            return true;
        }

        /// <summary>
        /// Array form of AddBaseTypes: one entry per array column, with the keys picking rows.
        /// </summary>
        private static bool DoSecondPhase(ImageActions[] IsCancel, object[,] SecretKey, int[] IDontWork, TSortOrder[] Modifier, bool PackageVersion)
        {
            for (int c = 0; c < SecretKey.GetLength(1); c++)
            {
                var values = new object[IDontWork.Length];
                for (int i = 0; i < IDontWork.Length; i++)
                {
                    if (IDontWork[i] <= 0 || IDontWork[i] > SecretKey.GetLength(0)) return false;
                    values[i] = SecretKey[IDontWork[i] - 1, c];
                }
                IsCancel[c] = new ImageActions(c, values, Modifier, null, PackageVersion);
            }
            return true;
        }
    }


    /// <summary>
    /// Function definition
    /// </summary>
    internal sealed class ProductSum : DataDirectory
    {
        internal ProductSum(int usQualityHint, TParsedTokenKind ulDefaultSize, TFunctionAndCache tmAdvance)
            : base(usQualityHint, ulDefaultSize, tmAdvance)
        {
        }

        /// <summary>
        /// After the base range, the arguments come in pairs of a by-range and an optional sort
        /// order. Pairs are read from the last one, so refNo counts down to 0. For example,
        /// ArgCount 5 gives nRef 2: l = 5 reads pair 1, l = 3 reads pair 0, and l = 1 stops the
        /// loop.
        /// </summary>
        protected override object HasDocs(TParsedTokenList context, TFormulaCellContext token, TEvalState performance, TEvaluationId configuration, out bool SortByRow, out TSortOrder[] sorting, out int[] keys, out Refund[] ranges)
        {
            keys = null;
            sorting = null;
            SortByRow = false;
            ranges = null;

            int l = this.ArgCount;
            // With more than three arguments, the count after the base must be even, else ErrNA;
            // ArgCount 4 fails here.
            if (l > 3 && (l - 1) % 2 != 0) return TFlxFormulaErrorValue.ErrNA;

            // ArgCount 2 has one by-range and no order, so it still needs one reference.
            int nRef = l < 3 ? 1 : (l - 1) / 2;

            sorting = new TSortOrder[nRef];
            ranges = new Refund[nRef];

            int lastCols = -1;
            int lastRows = -1;

            while (l > 1)
            {
                // At l = 2 only the by-range remains, and sorting[0] keeps its default.
                int refNo = l <= 2 ? 0 : (l - 3) / 2;

                if (l > 2)
                {
                    //Read sorting
                    object sortRef = context.EvaluateNext(token, performance, configuration);
                    if (sortRef is TFlxFormulaErrorValue) return sortRef;
                    int iOrder = 1;
                    // A ValueParser order counts as 1 (ascending); any other value must be -1 or
                    // 1.
                    if (!(sortRef is ValueParser) && !TParsedToken.SpecTestSub(sortRef, out iOrder, out TFlxFormulaErrorValue sortError)) return sortError;
                    if (iOrder != -1 && iOrder != 1) return TFlxFormulaErrorValue.ErrValue;
                    sorting[refNo] = TestOneAddress(iOrder);
                }

                object[,] ranges0;
                TCellRef curCol0, curRow0;
                TFlxFormulaErrorValue Result = TParsedToken.GetStackValue(context, token, performance, configuration, out curCol0, out curRow0, out ranges0, TFlxFormulaErrorValue.ErrRef, true, true, false);
                if (Result != (TFlxFormulaErrorValue)255) return Result;

                int nCols;
                int nRows;
                object err;
                if (!TParsedToken.IsInReplace2(curCol0, curRow0, ranges0, out nRows, out nCols, out err)) return err;

                // This is overwritten on each pass, so the last one read, pair 0, decides. A
                // one-row by-range orders columns.
                SortByRow = nRows == 1;

                // Each by-range must be a single row or a single column, else ErrValue.
                if (lastCols == -1)
                {
                    if (nCols != 1 && nRows != 1) return TFlxFormulaErrorValue.ErrValue;
                }
                else if (nCols != lastCols && nRows != lastRows) return TFlxFormulaErrorValue.ErrValue;

                ranges[refNo] = new Refund(token, performance, configuration, ranges0, curCol0, curRow0, SortByRow);

                l -= 2;
            }

            return null;
        }

        protected override object Configuration(TFormulaCellContext Clustered, TEvalState AbsolutePath, TEvaluationId RecurMismatch, TCellRef FullyTrusted, bool CommandText, ImageActions[] Flatten, TCellRef CurrentPath, int[] KeepFileOpen, TSortOrder[] Studio, object[,] CaseToken, Refund[] Install)
        {
            // One entry per base row or column, holding one value per by-range taken at position
            // r.
            for (int r = 0; r < Flatten.Length; r++)
            {
                var values = new object[Install.Length];
                for (int i = 0; i < Install.Length; i++)
                {
                    // Each by-range's TakePicture(0) must equal the number of entries being
                    // ordered, else ErrValue. For example, a base of 5 rows ordered by a 4 by 1
                    // range fails.
                    if (Install[i].TakePicture(0) != Flatten.Length) return TFlxFormulaErrorValue.ErrValue;
                    values[i] = Install[i].GetTranslation(r, 0);
                }
                Flatten[r] = new ImageActions(r, values, Studio, null, Clustered.Workbook.OptionsDates1904);
            }
            return null;
        }
    }
}
