/*
 * Evaluates four formula functions that read their arguments from the evaluation stack as
 * references or in-memory arrays. Three of them call a ScriptBundle lambda per element: ModelType
 * calls it position by position across several arguments, Authentication folds one array into a
 * single accumulated value, and TableUtilities keeps every intermediate accumulation in an array
 * shaped like its input. Source1 instead keeps the rows or columns of a source array whose entries
 * in a one-row or one-column include array are true. Any error from reading an argument is
 * returned at once. Around every lambda call the parameters go to
 * workbook.VersionField.NullSafeTrim first, and GetSessionID is called afterwards in a finally
 * block.
 */
using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Calls the lambda once for each position shared by all array arguments and returns an array
    /// as large as the largest argument, with ErrNA wherever some argument has no value.
    /// </summary>
    internal sealed class ModelType : TFunctionToken
    {
        internal ModelType(int argCount, TParsedTokenKind token, TFunctionAndCache functionData) : base(argCount, token, functionData)
        {
        }

        internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext cellAddress, TRangeAggregator calcState, TEvalState workbook, TEvaluationId calcStack)
        {
            // The lambda is read from the stack before any array argument; anything other than a
            // ScriptBundle makes the result ErrValue.
            ScriptBundle lambda = stack.EvaluateNext(cellAddress, workbook, calcStack) as ScriptBundle;
            if (lambda == null)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
            // Every argument except the lambda becomes an array. ArgCount counts the lambda
            // too, so it is left out of the size.
            FooViewModel[] arguments = new FooViewModel[checked(ArgCount - 1)];
            int maxColumns = 0;
            int maxRows = 0;
            int minColumns = -1;
            int minRows = -1;
            // Fills the argument slots from the last one down to the first, tracking the largest
            // and smallest row and column counts across all arguments.
            for (int argIndex = checked(unchecked(arguments.Length) - 1); argIndex >= 0; argIndex = checked(argIndex - 1))
            {
                int columnCount = 0;
                int rowCount = 0;
                // GetStackValue supplies either two corner references (EmSize and TargetHost) or
                // an in-memory array (MissingLog); any returned value other than 255 is passed
                // back unchanged as the result.
                TFlxFormulaErrorValue error = TParsedToken.GetStackValue(stack, cellAddress, workbook, calcStack, out arguments[argIndex].EmSize, out arguments[argIndex].TargetHost, out arguments[argIndex].MissingLog, TFlxFormulaErrorValue.ErrValue, true, false, false);
                if (error != (TFlxFormulaErrorValue)255)
                {
                    return error;
                }
                if (arguments[argIndex].EmSize != null)
                {
                    // Both corners must agree on FireMethod; if they differ the argument is
                    // rejected with ErrValue.
                    if (arguments[argIndex].EmSize.FireMethod != arguments[argIndex].TargetHost.FireMethod)
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }
                    // Size is the inclusive distance between the corners, in either order:
                    // GetterRole values of 7 and 3 give 7 - 3 + 1 = 5 rows, and Scrollable works
                    // the same way for columns.
                    rowCount = checked(Math.Abs(arguments[argIndex].TargetHost.GetterRole - arguments[argIndex].EmSize.GetterRole) + 1);
                    columnCount = checked(Math.Abs(arguments[argIndex].TargetHost.Scrollable - arguments[argIndex].EmSize.Scrollable) + 1);
                }
                else if (arguments[argIndex].MissingLog != null)
                {
                    rowCount = arguments[argIndex].MissingLog.GetLength(0);
                    columnCount = arguments[argIndex].MissingLog.GetLength(1);
                }
                else
                {
                    // An argument that is neither a reference pair nor an array cannot be walked,
                    // so the whole call fails.
                    return TFlxFormulaErrorValue.ErrValue;
                }
                if (rowCount > maxRows)
                {
                    maxRows = rowCount;
                }
                if (columnCount > maxColumns)
                {
                    maxColumns = columnCount;
                }
                // minRows and minColumns start at -1 so that the first argument read always sets
                // them.
                if (minRows < 0 || rowCount < minRows)
                {
                    minRows = rowCount;
                }
                if (minColumns < 0 || columnCount < minColumns)
                {
                    minColumns = columnCount;
                }
            }
            // Reached when only the lambda was passed, because the loop then never runs, or when
            // every argument has zero rows or zero columns.
            if (maxRows == 0 || maxColumns == 0)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
            object[,] result = new object[maxRows, maxColumns];
            for (int row = 0; row < maxRows; row = checked(row + 1))
            {
                for (int col = 0; col < maxColumns; col = checked(col + 1))
                {
                    // Only positions inside every argument get a lambda call. Example: arguments
                    // of 2x3 and 4x1 give a 4x3 result with minRows 2 and minColumns 1, so only
                    // (0,0) and (1,0) are computed and the other ten cells hold ErrNA.
                    if (row >= minRows || col >= minColumns)
                    {
                        result[row, col] = TFlxFormulaErrorValue.ErrNA;
                    }
                    else
                    {
                        // A fresh parameter array is built for each cell, holding each argument's
                        // value at this row and column in argument-slot order.
                        GetCommand[] parameters = new GetCommand[arguments.Length];
                        for (int paramIndex = 0; paramIndex < arguments.Length; paramIndex = checked(paramIndex + 1))
                        {
                            parameters[paramIndex] = new GetCommand(null, IsUpperCase(workbook, calcStack, arguments[paramIndex].MissingLog, arguments[paramIndex].EmSize, arguments[paramIndex].TargetHost, row, col));
                        }
                        // The parameters go to NullSafeTrim before ResolvePrefix runs the lambda,
                        // and GetSessionID sits in finally so it is called even when the lambda
                        // throws.
                        workbook.VersionField.NullSafeTrim(parameters);
                        try
                        {
                            result[row, col] = TParsedToken.Answer(lambda.ResolvePrefix(cellAddress, calcState, workbook, calcStack));
                        }
                        finally
                        {
                            workbook.VersionField.GetSessionID();
                        }
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Folds one array or range into a single value by calling the lambda with the running
    /// accumulator and each element in row-major order.
    /// </summary>
    internal sealed class Authentication : TFunctionToken
    {
        internal Authentication(int argCount, TParsedTokenKind token, TFunctionAndCache functionData) : base(argCount, token, functionData)
        {
        }

        internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext cellAddress, TRangeAggregator calcState, TEvalState workbook, TEvaluationId calcStack)
        {
            ScriptBundle lambda = stack.EvaluateNext(cellAddress, workbook, calcStack) as ScriptBundle;
            if (lambda == null)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
            object[,] array1;
            TCellRef type1;
            TCellRef type2;
            object accumulator;
            // The array is read before the initial accumulator, which is taken from the next stack
            // entry as-is, so it may be a TMissingArg.
            TFlxFormulaErrorValue error = TParsedToken.GetStackValue(stack, cellAddress, workbook, calcStack, out type1, out type2, out array1, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (error != (TFlxFormulaErrorValue)255)
            {
                return error;
            }
            accumulator = stack.EvaluateNext(cellAddress, workbook, calcStack);
            int columnCount;
            int rowCount;
            object value;
            // IsInReplace2 works out the row and column counts from either the references or the
            // array; when it returns false, the value it gives out is the result.
            if (!TParsedToken.IsInReplace2(type1, type2, array1, out rowCount, out columnCount, out value))
            {
                return value;
            }
            for (int row = 0; row < rowCount; row = checked(row + 1))
            {
                for (int col = 0; col < columnCount; col = checked(col + 1))
                {
                    // A missing initial value is seeded from the first element, which then skips
                    // the lambda: for elements 1, 2, 3 the lambda runs twice, on (1, 2) and then
                    // on that result with 3.
                    if (accumulator is TMissingArg && row == 0 && col == 0)
                    {
                        accumulator = IsUpperCase(workbook, calcStack, array1, type1, type2, row, col);
                    }
                    else
                    {
                        // The lambda receives two parameters, the accumulator first and the
                        // current element second; the NullSafeTrim and GetSessionID pairing
                        // matches ModelType.
                        GetCommand[] parameters = new GetCommand[2];
                        parameters[0] = new GetCommand(null, accumulator);
                        parameters[1] = new GetCommand(null, IsUpperCase(workbook, calcStack, array1, type1, type2, row, col));
                        workbook.VersionField.NullSafeTrim(parameters);
                        try
                        {
                            accumulator = TParsedToken.Answer(lambda.ResolvePrefix(cellAddress, calcState, workbook, calcStack));
                        }
                        finally
                        {
                            workbook.VersionField.GetSessionID();
                        }
                    }
                }
            }
            // With a missing initial value and a single element, this is that element unchanged,
            // because no lambda call takes place.
            return accumulator;
        }
    }

    /// <summary>
    /// Runs the same fold as Authentication but records the accumulator after every element,
    /// returning an array with the input's shape.
    /// </summary>
    internal sealed class TableUtilities : TFunctionToken
    {
        internal TableUtilities(int argCount, TParsedTokenKind token, TFunctionAndCache functionData) : base(argCount, token, functionData)
        {
        }

        internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext cellAddress, TRangeAggregator calcState, TEvalState workbook, TEvaluationId calcStack)
        {
            ScriptBundle lambda = stack.EvaluateNext(cellAddress, workbook, calcStack) as ScriptBundle;
            if (lambda == null)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
            object[,] array1;
            TCellRef type1;
            TCellRef type2;
            object accumulator;
            TFlxFormulaErrorValue error = TParsedToken.GetStackValue(stack, cellAddress, workbook, calcStack, out type1, out type2, out array1, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (error != (TFlxFormulaErrorValue)255)
            {
                return error;
            }
            accumulator = stack.EvaluateNext(cellAddress, workbook, calcStack);
            int columnCount;
            int rowCount;
            object value;
            if (!TParsedToken.IsInReplace2(type1, type2, array1, out rowCount, out columnCount, out value))
            {
                return value;
            }
            // One output slot per element visited, in the same row and column positions as the
            // input.
            object[,] objects = new object[rowCount, columnCount];
            for (int row = 0; row < rowCount; row = checked(row + 1))
            {
                for (int col = 0; col < columnCount; col = checked(col + 1))
                {
                    if (accumulator is TMissingArg && row == 0 && col == 0)
                    {
                        accumulator = IsUpperCase(workbook, calcStack, array1, type1, type2, row, col);
                    }
                    else
                    {
                        GetCommand[] parameters = new GetCommand[2];
                        parameters[0] = new GetCommand(null, accumulator);
                        parameters[1] = new GetCommand(null, IsUpperCase(workbook, calcStack, array1, type1, type2, row, col));
                        workbook.VersionField.NullSafeTrim(parameters);
                        try
                        {
                            accumulator = TParsedToken.Answer(lambda.ResolvePrefix(cellAddress, calcState, workbook, calcStack));
                        }
                        finally
                        {
                            workbook.VersionField.GetSessionID();
                        }
                    }
                    // Stored after every element, including the seeded one, so with a missing
                    // initial value cell (0,0) holds the first element itself.
                    objects[row, col] = accumulator;
                }
            }
            return objects;
        }
    }

    /// <summary>
    /// Returns the rows or columns of a source array whose matching entries in a single-row or
    /// single-column include array are true.
    /// </summary>
    internal sealed class Source1 : TFunctionToken
    {
        internal Source1(int argCount, TParsedTokenKind token, TFunctionAndCache functionData) : base(argCount, token, functionData)
        {
        }

        internal override object Evaluate(TParsedTokenList stack, TFormulaCellContext cellAddress, TRangeAggregator calcState, TEvalState workbook, TEvaluationId calcStack)
        {
            // ifEmpty is read only when there are more than two arguments, and before the include
            // and source arrays; when it is absent or missing it defaults to ErrCalc.
            object ifEmpty = TFlxFormulaErrorValue.ErrCalc;
            if (ArgCount > 2)
            {
                ifEmpty = stack.EvaluateNext(cellAddress, workbook, calcStack);
                if (ifEmpty is TMissingArg)
                {
                    ifEmpty = TFlxFormulaErrorValue.ErrCalc;
                }
            }
            object[,] includeArray;
            TCellRef type1;
            TCellRef type2;
            TFlxFormulaErrorValue error = TParsedToken.GetStackValue(stack, cellAddress, workbook, calcStack, out type1, out type2, out includeArray, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (error != (TFlxFormulaErrorValue)255)
            {
                return error;
            }
            int includeColumns;
            int includeRows;
            object value;
            if (!TParsedToken.IsInReplace2(type1, type2, includeArray, out includeRows, out includeColumns, out value))
            {
                return value;
            }
            object[,] sourceArray;
            TCellRef type3;
            TCellRef type4;
            TFlxFormulaErrorValue error2 = TParsedToken.GetStackValue(stack, cellAddress, workbook, calcStack, out type3, out type4, out sourceArray, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (error2 != (TFlxFormulaErrorValue)255)
            {
                return error2;
            }
            int sourceColumns;
            int sourceRows;
            object value2;
            if (!TParsedToken.IsInReplace2(type3, type4, sourceArray, out sourceRows, out sourceColumns, out value2))
            {
                return value2;
            }
            // The include array must be one row or one column; a 2x2 include fails with ErrValue.
            if (includeRows != 1 && includeColumns != 1)
            {
                return TFlxFormulaErrorValue.ErrValue;
            }
            bool byRows;
            // A one-row include selects columns and must be as wide as the source, except a single
            // include cell against a one-row source, which selects that row.
            if (includeRows == 1)
            {
                if (sourceRows == 1 && includeColumns == 1)
                {
                    byRows = true;
                }
                else
                {
                    if (includeColumns != sourceColumns)
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }
                    byRows = false;
                }
            }
            else if (sourceColumns == 1 && includeRows == 1)
            {
                byRows = false;
            }
            else
            {
                // Otherwise the include is one column and must have as many rows as the source,
                // and it selects rows.
                if (includeRows != sourceRows)
                {
                    return TFlxFormulaErrorValue.ErrValue;
                }
                byRows = true;
            }
            // list collects the indices of kept rows or columns in ascending order; its capacity
            // is the include array's length.
            System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>(Math.Max(includeRows, includeColumns));
            for (int row = 0; row < includeRows; row = checked(row + 1))
            {
                for (int col = 0; col < includeColumns; col = checked(col + 1))
                {
                    object includeValue = IsUpperCase(workbook, calcStack, includeArray, type1, type2, row, col);
                    // An error in any include cell ends the whole call with that error, and a
                    // value that UpdateSeats cannot turn into a boolean gives ErrValue.
                    if (includeValue is TFlxFormulaErrorValue)
                    {
                        return includeValue;
                    }
                    bool include;
                    if (!TParsedToken.UpdateSeats(includeValue, out include))
                    {
                        return TFlxFormulaErrorValue.ErrValue;
                    }
                    if (include)
                    {
                        // Example: an include column of TRUE, FALSE, TRUE over a 3x2 source stores
                        // rows 0 and 2.
                        list.Add(byRows ? row : col);
                    }
                }
            }
            // When nothing is selected the result is ifEmpty rather than an empty array.
            if (list.Count == 0)
            {
                return ifEmpty;
            }
            // Selected rows keep every source column and selected columns keep every source row;
            // the example above gives a 2x2 result built from source rows 0 and 2.
            object[,] result = byRows ? new object[list.Count, sourceColumns] : new object[sourceRows, list.Count];
            for (int index = 0; index < list.Count; index = checked(index + 1))
            {
                if (byRows)
                {
                    for (int col = 0; col < sourceColumns; col = checked(col + 1))
                    {
                        object cellValue = IsUpperCase(workbook, calcStack, sourceArray, type3, type4, list[index], col);
                        result[index, col] = cellValue;
                    }
                }
                else
                {
                    for (int row = 0; row < sourceRows; row = checked(row + 1))
                    {
                        object cellValue2 = IsUpperCase(workbook, calcStack, sourceArray, type3, type4, row, list[index]);
                        result[row, index] = cellValue2;
                    }
                }
            }
            return result;
        }
    }
}
