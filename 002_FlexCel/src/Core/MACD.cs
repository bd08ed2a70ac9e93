/*
 * Implements worksheet-function tokens for the formula evaluator. NormalBlendOp and its two
 * subclasses compute variance and standard deviation in two passes over the same arguments.
 * StatusForDto and its subclasses apply bitwise and shift operations to two integer values, either
 * once or cell by cell over arrays. MvxRestRequest binds argument values into a frame on the
 * evaluation state, evaluates a body and then pops the frame. NullableValues resolves a workbook
 * name to an expression, a user-defined function or an error, and guards against runaway recursion
 * with a per-instance counter.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
    /// <summary>
    /// Calculates the variance of the numeric values, dividing the sum of squared deviations by the count minus the given offset.
    /// </summary>
    internal class NormalBlendOp : CStringId
    {
        /// <summary>
        /// Amount subtracted from the value count before dividing: 0 divides by n, 1 divides by n -
        /// 1.
        /// </summary>
        private readonly int PrettyPrinter;

        protected NormalBlendOp(TParsedTokenKind node1, TFunctionAndCache node2, int node4) : base(node1, node2)
        {
            PrettyPrinter = node4;
        }

        /// <summary>
        /// Called once per argument value during CalcNewSizes. Error values are returned so the
        /// walk stops with that error, and values that are not doubles are skipped. When
        /// ThrowOnStop is set, the value is counted and summed. Otherwise its squared distance from
        /// the mean stored in FormatterCtor is added to RealmHost.
        /// </summary>
        protected override object GetFieldSig(object nodeName1, BaseAuto nodeName2)
        {
            if (nodeName1 is TFlxFormulaErrorValue) return nodeName1;
            HttpEntity unixEpoch = nodeName2 as HttpEntity;
            if (nodeName1 is double)
            {
                if (unixEpoch.ThrowOnStop)
                {
                    unixEpoch.SpecialName++;
                    unixEpoch.Nominator += (double)nodeName1;
                }
                else
                {
                    var startIndex = (double)nodeName1 - unixEpoch.FormatterCtor;
                    unixEpoch.RealmHost += startIndex * startIndex;
                    

                }
            }
            return null;

        }

        /// <summary>
        /// Runs the argument walk twice over the same tokens. For values 2, 4 and 6, the first pass
        /// gives count 3 and sum 12, so the mean is 4. The second pass adds 4 + 0 + 4 = 8, which
        /// returns 8 / 2 = 4 with an offset of 1, or 8 / 3 with an offset of 0.
        /// </summary>
        internal override object Evaluate(TParsedTokenList result, TFormulaCellContext node1, TRangeAggregator node2, TEvalState node3, TEvaluationId node5)
        {
            HttpEntity waitTypes = new();

            // Saves the token-list position so the second pass can rewind and read the same
            // arguments again.
            int elementSize = result.AssignTest();
            object error = CalcNewSizes(result, waitTypes, node1, node3, node5);
            if (error != null) return error;

            // A single value with offset 1, or no values at all, leaves a zero or negative
            // divisor, so #DIV/0! is returned instead of dividing.
            if ((waitTypes.SpecialName - PrettyPrinter) <= 0)
                return TFlxFormulaErrorValue.ErrDiv0;

            waitTypes.FormatterCtor = waitTypes.Nominator / waitTypes.SpecialName;
            waitTypes.RealmHost = 0;
            // Switching the flag makes GetFieldSig accumulate squared deviations rather than count
            // and sum on the second pass.
            waitTypes.ThrowOnStop = false;
            result.FillProperties(elementSize);

            error = CalcNewSizes(result, waitTypes, node1, node3, node5);
            if (error != null) return error;

            return waitTypes.RealmHost / (waitTypes.SpecialName - PrettyPrinter);
        }
    }

    /// <summary>
    /// Calculates the variance of the values.
    /// </summary>
    internal sealed class SByteEnum : NormalBlendOp
    {
        internal SByteEnum(TParsedTokenKind knownType, TFunctionAndCache endMarker, int observationThreshold) : base(knownType, endMarker, observationThreshold)
        {
        }
    }

    /// <summary>
    /// Calculates the standard deviation of the values, as the square root of the variance.
    /// </summary>
    internal sealed class AliasContext : NormalBlendOp
    {
        internal AliasContext(TParsedTokenKind previousMetadata, TFunctionAndCache fieldSig, int prettyPrinter) : base(previousMetadata, fieldSig, prettyPrinter)
        {
        }

        /// <summary>
        /// Errors from the variance, such as #DIV/0!, pass through unchanged. Only a numeric
        /// variance gets its square root taken.
        /// </summary>
        internal override object Evaluate(TParsedTokenList tracing, TFormulaCellContext node1, TRangeAggregator node2, TEvalState node3, TEvaluationId node5)
        {
            object result = base.Evaluate(tracing, node1, node2, node3, node5);

            if (result is double) return Math.Sqrt((double)result);
            return result;
        }
    }

    internal sealed class SetHeaderValue : TFunctionToken
    {
        internal SetHeaderValue(int assignTest, TParsedTokenKind node2, TFunctionAndCache node3)
            : base(assignTest, node2, node3)
        {
        }

        /// <summary>
        /// With more than one argument, the value evaluated first is kept and returned, but the
        /// later one is still evaluated so that its error, if any, wins. With a single argument,
        /// that argument's value is returned.
        /// </summary>
        internal override object Evaluate(TParsedTokenList uriParser, TFormulaCellContext node1, TRangeAggregator node2, TEvalState node3, TEvaluationId node5)
        {
            object sourceText = null;
            object init;
            if (FArgCount > 1)
            {
                var endPosition = uriParser.EvaluateNext(node1, node3, node5);
                if (endPosition is TFlxFormulaErrorValue) return endPosition;

                sourceText = endPosition;
            }

            init = uriParser.EvaluateNext(node1, node3, node5);
            if (init is TFlxFormulaErrorValue) return init;

            return FArgCount > 1 ? sourceText : init;
        }
    }

    /// <summary>
    /// Shared evaluation for two-argument integer functions. Each value is read with its own flag
    /// and pair of limits. Scalars go straight to FindSeatType, while arrays are combined element
    /// by element into an array result.
    /// </summary>
    internal abstract class StatusForDto : TFunctionToken
    {
        protected abstract object FindSeatType(long nodeName1, long nodeName2);

        /// <summary>
        /// 2^48 - 1, the largest value allowed for the operands of the bitwise functions and for
        /// the value being shifted.
        /// </summary>
        internal const long BlockElement = 0x0000FFFFFFFFFFFF;
        /// <summary>
        /// Limits are paired per value: the first value gets startIndex and position, and the
        /// second gets endPosition and hasValue. The flags are paired the same way.
        /// </summary>
        internal StatusForDto(TParsedTokenKind nodeName1, TFunctionAndCache previousMetadata, long startIndex, long position, long endPosition, long hasValue, bool inputElement, bool asyncStateMachine) : base(2, nodeName1, previousMetadata)
        {
            IsDropped = new[] { startIndex, endPosition };
            RowComparer = new[] { position, hasValue };
            CountryLabel = new[] { inputElement, asyncStateMachine };
        }

        /// <summary>
        /// Index 0 applies to the first value read and index 1 to the second. IsDropped holds each
        /// value's first limit, RowComparer its second limit, and CountryLabel its flag.
        /// </summary>
        internal long[] RowComparer;

        internal long[] IsDropped;
        internal bool[] CountryLabel;

        internal override object Evaluate(TParsedTokenList nodeName1, TFormulaCellContext nodeName2, TRangeAggregator nodeName3, TEvalState nodeName4, TEvaluationId nodeName6)
        {
            object[][,] errorResult = new object[2][,];

            long startIndex = 0;
            var error = TParsedToken.IsEndToken(nodeName1, nodeName2, nodeName4, nodeName6, CountryLabel[0], IsDropped[0], RowComparer[0], ref startIndex, out errorResult[0]);
            if (error != null) return error;

            long endPosition = 0;
            error = TParsedToken.IsEndToken(nodeName1, nodeName2, nodeName4, nodeName6, CountryLabel[1], IsDropped[1], RowComparer[1], ref endPosition, out errorResult[1]);
            if (error != null) return error;

            // If either value came back as an array, DualIdentifier sizes the result from both
            // arrays and the scalar values, starting from 1 by 1.
            if (errorResult[0] != null || errorResult[1] != null)
            {
                int num1 = 1; int num2 = 1;
                TParsedToken.DualIdentifier(ref errorResult[0], ref errorResult[1], startIndex, endPosition, ref num1, ref num2);
                var numRead = new[] { startIndex, endPosition };
                var result = new object[num1, num2];

                for (int i = 0; i < result.GetLength(0); i++)
                    for (int j = 0; j < result.GetLength(1); j++)
                    {
                        bool aliasPrefix = true;
                        for (int k = 0; k < errorResult.Length; k++)
                            if (!TParsedToken.OverloadName(CountryLabel[k], IsDropped[k], RowComparer[k], ref result, ref errorResult[k], i, j, out numRead[k]))
                            {
                                aliasPrefix = false;
                                break;
                            }

                        // If an element fails the check for either argument, the operation is not
                        // applied to that cell and its value comes from OverloadName. Results are
                        // doubles, which SUM, MAX or COUNT take as numbers from an array (a long they skip).
                        if (aliasPrefix)
                            result[i, j] = Convert.ToDouble(FindSeatType(numRead[0], numRead[1]));
                    }

                // FindSeatType returns either a long or a double, so each result is converted to
                // double before it is stored or returned.
                return TParsedToken.SetFullName(result);

            }
            else
                return Convert.ToDouble(FindSeatType(startIndex, endPosition));

        }
    }

    internal class EchoModule : StatusForDto
    {
        internal EchoModule(TParsedTokenKind nodeName1, TFunctionAndCache nodeName2) : base(nodeName1, nodeName2, 0, BlockElement, 0, BlockElement, false, false)
        {
        }

        /// <summary>
        /// Bitwise AND of the two values. For example, 12 &amp; 10 gives 8.
        /// </summary>
        protected override object FindSeatType(long number1, long number2)
        {
            return number1 & number2;
        }
    }

    internal class Yammer : StatusForDto
    {
        internal Yammer(TParsedTokenKind nodeName1, TFunctionAndCache nodeName2) : base(nodeName1, nodeName2, 0, BlockElement, 0, BlockElement, false, false)
        {
        }

        /// <summary>
        /// Bitwise OR of the two values. For example, 12 | 10 gives 14.
        /// </summary>
        protected override object FindSeatType(long number1, long number2)
        {
            return number1 | number2;
        }
    }

    internal class IdMap1 : StatusForDto
    {
        internal IdMap1(TParsedTokenKind nodeName1, TFunctionAndCache nodeName2) : base(nodeName1, nodeName2, 0, BlockElement, 0, BlockElement, false, false)
        {
        }

        /// <summary>
        /// Bitwise XOR of the two values. For example, 12 ^ 10 gives 6.
        /// </summary>
        protected override object FindSeatType(long number1, long number2)
        {
            return number1 ^ number2;
        }
    }

    internal class TypeNameList : StatusForDto
    {
        /// <summary>
        /// The first value is the shift amount, limited to -53..53 and read with its flag set. The
        /// second value is the number being shifted, limited to 0..BlockElement.
        /// </summary>
        internal TypeNameList(TParsedTokenKind nodeName1, TFunctionAndCache nodeName2) : base(nodeName1, nodeName2, -53, 53, 0, BlockElement, true, false)
        {
        }

        protected override object FindSeatType(long number1, long number2)
        {
            // A negative amount shifts the other way. An amount of 3 turns 1 into 8, and -3 turns
            // 8 into 1. A left shift multiplies by a power of two, as a 64-bit shift would drop bits.
            if (number1 < 0) return number2 >> (int)(0 - number1);
            return number2 * Math.Pow(2, number1);
        }
    }

    internal class Outline : StatusForDto
    {
        internal Outline(TParsedTokenKind nodeName1, TFunctionAndCache nodeName2) : base(nodeName1, nodeName2, -53, 53, 0, BlockElement, true, false)
        {
        }

        /// <summary>
        /// The mirror image of TypeNameList. An amount of 2 turns 12 into 3, and -2 turns 3 into 12
        /// by multiplying by a power of two.
        /// </summary>
        protected override object FindSeatType(long number1, long number2)
        {
            if (number1 < 0) return number2 * Math.Pow(2, -number1);
            return number2 >> (int)number1;
        }
    }

    internal sealed class MvxRestRequest : TFunctionToken
    {
        internal MvxRestRequest(int assignTest, TParsedTokenKind nodeName1, TFunctionAndCache nodeName2)
            : base(assignTest, nodeName1, nodeName2)
        {
        }

        internal override object Evaluate(TParsedTokenList nodeName1, TFormulaCellContext nodeName2, TRangeAggregator nodeName3, TEvalState nodeName4, TEvaluationId nodeName6)
        {
            return CreateChannel(nodeName1, nodeName2, nodeName3, nodeName4, nodeName6, false);
        }

        /// <summary>
        /// Shared by Evaluate and ReadResolution. The last argument is the body, and the ones
        /// before it become the values of a frame pushed onto VersionField. The body is evaluated
        /// with that frame in place and the frame is popped afterwards. acceptedHeader is true on
        /// the reference path, where values are read with TestMonthShift.
        /// </summary>
        private object CreateChannel(TParsedTokenList tracing, TFormulaCellContext node1, TRangeAggregator node2, TEvalState node3, TEvaluationId node5, bool acceptedHeader)
        {
            // HttpContext is the current frame depth. Once it passes the configured limit, #NUM!
            // is returned instead of nesting deeper.
            if (node3.VersionField.HttpContext > FlexCelConfig.MaxLambdaRecursion)// Don't evaluate recursive lambdas
                return TFlxFormulaErrorValue.ErrNum;

            if (FArgCount < 1)
                return TFlxFormulaErrorValue.ErrNA;

            // One slot for each argument except the body, which is the last argument.
            GetCommand[] entry = new GetCommand[FArgCount - 1];
            object result;

            // Filled from the highest index down. Each value is read at a saved position, the list
            // is rewound there and then advanced with Retrieve. If Retrieve fails, the call gives
            // #N/A.
            for (int index = FArgCount - 2; index >= 0; index--)
            {
                int position = tracing.AssignTest();
                object parseFormulathis;


                if (acceptedHeader)
                    parseFormulathis = tracing.TestMonthShift(node1, node3, node5);
                else
                    parseFormulathis = TParsedToken.GetValidators(tracing.EvaluateNextWith(node1, MyTable.NonceElement, node3, node5), true, node1.Dates1904);

                entry[index] = new GetCommand(null, parseFormulathis);

                tracing.FillProperties(position);

                if (!tracing.Retrieve())
                    return TFlxFormulaErrorValue.ErrNA;
            }


            // The depth is recorded before pushing so that it can be compared once the frame is
            // popped.
            int lastImportUniqueness = node3.VersionField.HttpContext;
            node3.VersionField.NullSafeTrim(entry);
            try
            {
                var goo = tracing.DelayAction();
                // readOnly is true only when the body token reports, through LoadPublicKey, that
                // its name resolves to a global function.
                bool readOnly = goo != null && goo.LoadPublicKey(node1);
                result = tracing.EvaluateNext(node1, node3, node5);

                // On the reference path, a body that resolves to a global function yields its
                // error or #REF!.
                if (acceptedHeader & readOnly)
                {
                    if (result is TFlxFormulaErrorValue) return result;
                    return TFlxFormulaErrorValue.ErrRef;
                }

                if (result is ScriptBundle)
                    result = ((ScriptBundle)result).ResolvePrefix(node1, node2, node3, node5);
                else if (!readOnly && !(result is TFlxFormulaErrorValue))
                {
                    if (goo is NullableValues)
                        {
                            result = TFlxFormulaErrorValue.ErrRef;
                        }
                    else
                    result = TFlxFormulaErrorValue.ErrValue; //Do not allow returning simple values as things like INDIRECT("A1") would be allowed otherwise (as a formula itself).
                }
            }
            finally
            {
                // The pop sits in finally so that the frame depth is restored even if evaluating
                // the body throws.
                node3.VersionField.GetSessionID();
            }

            if (result is TFlxFormulaErrorValue) return result;

            // A depth that differs from the one saved before the push means frames were left
            // unbalanced, so the result is rejected with #VALUE!.
            if (lastImportUniqueness != node3.VersionField.HttpContext) return TFlxFormulaErrorValue.ErrValue;

            return result;


        }

        internal override object ReadResolution(TParsedTokenList nodeName1, TFormulaCellContext nodeName2, TEvalState nodeName4, TEvaluationId nodeName6)
        {
            // Reference evaluation: ContinueType.NextPos is passed as the aggregator and values
            // are read in reference mode.
            return CreateChannel(nodeName1, nodeName2, ContinueType.NextPos, nodeName4, nodeName6, true);
        }
    }

    /// <summary>
    /// Token for a name. Ldflda is the index handed to Workbook.IsRelativePath, which returns the
    /// name's expression together with flags that decide how the name is evaluated.
    /// </summary>
    internal class NullableValues : TParsedToken
    {
        internal int Ldflda;
        private TParsedTokenKind NoAttributes;

        /// <summary>
        /// Nesting counter for this token instance. It is raised around each Evaluate and
        /// ReadResolution call and checked against MaxLambdaRecursion.
        /// </summary>
        private int TokenProvider;

        internal NullableValues(TParsedTokenKind node1, int edmMaxLength) : base(0)
        {
            NoAttributes = node1;
            Ldflda = edmMaxLength;
        }

        internal override TParsedTokenKind TokenKind => NoAttributes;

        /// <summary>
        /// Changes the token kind in place and returns the same instance rather than a copy.
        /// </summary>
        internal override TParsedToken ForController(TParsedTokenKind accumulatedSource, TTokenCache context)
        {
            NoAttributes = accumulatedSource;
            return this;
        }

        /// <summary>
        /// Records the unsupported-formula condition on the context and yields #NAME!.
        /// </summary>
        protected object GetScore(TFormulaCellContext tg, TUnsupportedFormulaErrorType ut, string stg)
        {
            tg.ListIterations(ut, stg);
            return TFlxFormulaErrorValue.ErrName;
        }

        /// <summary>
        /// Calls a user-defined function with the values of the current frame as its arguments.
        /// Without a frame, when the depth is 0, it yields #NAME!. The row and column passed in
        /// TUdfEventArgs are the context's offsets plus 1. Both finally blocks run even if the
        /// function throws, so OnFileActivity is called and the active sheet is put back.
        /// </summary>
        protected object WordFromBlank(string callParameter2, TFormulaCellContext tracing, TEvalState ftg, TEvaluationId node5)
        {
            if (ftg.VersionField.HttpContext == 0) return TFlxFormulaErrorValue.ErrName;

            object[] attributeValue = ftg.VersionField.DivideBySize(tracing.Dates1904);
            int activeSheet = tracing.Workbook.ActiveSheet;
            try
            {
                tracing.Workbook.MakeShort(ftg, node5);

                try
                {
                    return TryAddRule(tracing.Workbook, ftg, node5, tracing.Workbook.EvaluateUserDefinedFunction(callParameter2,
                        new TUdfEventArgs(tracing.Workbook, tracing.Sheet, tracing.Emails + 1 + tracing.MissingType, tracing.TestRead + 1 + tracing.PendingSend),
                        attributeValue), tracing.Dates1904);
                }
                finally
                {
                    tracing.Workbook.OnFileActivity();
                }
            }
            finally
            {
                tracing.Workbook.ActiveSheet = activeSheet;
            }
        }

        /// <summary>
        /// An empty file name means the current workbook. Otherwise the workbook comes from
        /// IsGlobal, and a null result is rejected by the caller.
        /// </summary>
        private static ExcelFile TestHttp(ExcelFile currentFile, TXls3DRange range)
        {
            if (string.IsNullOrEmpty(range.FileName)) return currentFile;
            return currentFile.IsGlobal(range.FileName);
        }

        [return: Alias("TFormulaValue")]
        private object TryAddRule(ExcelFile currentFile, TEvalState reader, TEvaluationId opCtx, object rangeResponse, bool enumsAsStrings)
        {
            TXls3DRange range = rangeResponse as TXls3DRange;
            if (range != null)
            {
                if (range.IsOneCell && string.IsNullOrEmpty(range.FileName))
                    return currentFile.Adjust(range.Sheet1, range.Top, range.Left, -1, reader, opCtx);

                // Ranges that span more than one sheet cannot be returned as a single array, so
                // they give #VALUE!.
                if (range.Sheet1 != range.Sheet2) return TFlxFormulaErrorValue.ErrValue;
                ExcelFile fileToUse = TestHttp(currentFile, range);
                if (fileToUse == null) return TFlxFormulaErrorValue.ErrValue;

                object[,] result = new object[range.Bottom - range.Top + 1, range.Right - range.Left + 1];

                for (int i = range.Top; i <= range.Bottom; i++)
                    for (int j = range.Left; j <= range.Right; j++)
                    {
                        result[i - range.Top, j - range.Left] = fileToUse.Adjust(range.Sheet1, i, j, -1, reader, opCtx);
                    }

                return result;
            }
            return TParsedToken.GetValidators(rangeResponse, false, enumsAsStrings);
        }

        internal override bool LoadPublicKey(TFormulaCellContext tg)
        {
            bool isGlobal;
            tg.Workbook.IsRelativePath(Ldflda, out _, out isGlobal, out _);
            return isGlobal;
        }

        /// <summary>
        /// Returns true only when the name has a non-empty expression for the caller to evaluate.
        /// Every other case returns false with the final value in result2: #N/A when touchCount is
        /// set, a user-defined function call or #NAME! for global names, and #NAME! for external
        /// references or empty expressions.
        /// </summary>
        protected virtual bool DetectNetFx(TParsedTokenList tracing, TFormulaCellContext reader, TRangeAggregator callDicMap, out object result2, out TParsedTokenList expression, TEvalState node3, TEvaluationId context)
        {
            expression = reader.Workbook.IsRelativePath(Ldflda, out string cpRange, out bool isGlobal, out bool touchCount);

            if (touchCount)
            {
                result2 = TFlxFormulaErrorValue.ErrNA;
                return false;
            }

            if (cpRange != null)
            {
                if (isGlobal)
                {

                    // A global name that the workbook does not define as a function is reported as
                    // a missing function.
                    if (!reader.Workbook.IsDefinedFunction(cpRange))
                    {
                        result2 = GetScore(reader, TUnsupportedFormulaErrorType.MissingFunction, cpRange);
                        return false;
                    }

                    result2 = WordFromBlank(cpRange, reader, node3, context);
                    return false;
                }

                result2 = GetScore(reader, TUnsupportedFormulaErrorType.ExternalReference, cpRange);
                return false;
            }


            if (expression == null || expression.IsEmpty)
            {
                result2 = TFlxFormulaErrorValue.ErrName;
                return false;
            }

            result2 = null;
            return true;
        }

        /// <summary>
        /// Evaluates the name's expression. The increment and decrement of TokenProvider are paired
        /// in try/finally, so an exception cannot leave the counter raised and block later
        /// evaluations.
        /// </summary>
        internal override object Evaluate(TParsedTokenList tracing, TFormulaCellContext node1, TRangeAggregator callDicMap, TEvalState node3, TEvaluationId node5)
        {
            if (TokenProvider > FlexCelConfig.MaxLambdaRecursion)// Don't evaluate recursive lambdas
            {
                node1.ListIterations(TUnsupportedFormulaErrorType.CircularReference, string.Empty);
                return TFlxFormulaErrorValue.ErrName;
            }

            TokenProvider++;
            try
            {
                TParsedTokenList expression;
                object result2;
                if (!DetectNetFx(tracing, node1, callDicMap, out result2, out expression, node3, node5)) return result2;

                return expression.ReplaceChar1(node1, callDicMap, node3, node5);
            }

            finally
            {
                TokenProvider--;
            }
        }


        /// <summary>
        /// Same guard and resolution as Evaluate, but the expression is evaluated as a reference
        /// through DoNotLog, using ContinueType.NextPos as the aggregator.
        /// </summary>
        internal override object ReadResolution(TParsedTokenList nodeName1, TFormulaCellContext nodeName2, TEvalState nodeName4, TEvaluationId nodeName6)
        {
            if (TokenProvider > FlexCelConfig.MaxLambdaRecursion)// Don't evaluate recursive lambdas
            {
                nodeName2.ListIterations(TUnsupportedFormulaErrorType.CircularReference, string.Empty);
                return TFlxFormulaErrorValue.ErrName;
            }

            TokenProvider++;
            try
            {
                TParsedTokenList expression;
                object result2;
                if (!DetectNetFx(nodeName1, nodeName2, ContinueType.NextPos, out result2, out expression, nodeName4, nodeName6)) return result2;
                return expression.DoNotLog(nodeName2, nodeName4, nodeName6);
            }
            finally
            {
                TokenProvider--;
            }

        }

        /// <summary>
        /// Two name tokens match only if the base comparison passes, the other token is also a
        /// NullableValues, and both the name index and the token kind are equal.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken x2)
        {
            if (!base.GetCursorPos(x2)) return false;

            NullableValues y = x2 as NullableValues;
            if (y == null) return false;

            if (y.Ldflda != Ldflda || y.NoAttributes != NoAttributes) return false;

            return true;
        }
    }
}
