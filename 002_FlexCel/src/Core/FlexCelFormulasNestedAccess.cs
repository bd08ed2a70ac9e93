/*
 * Defines the function-call tokens of the formula evaluator and how they are cached and evaluated.
 * BinderTarget holds the token kind, the argument count and the function's shared FloatLiteral. It
 * registers itself and each clone with a changed kind in a TTokenCache, so equal tokens can be
 * reused. LambdaMethod evaluates numeric functions; when any argument is an array, it computes the
 * function cell by cell into an array result. SeatsReserved does the same for one string argument,
 * and DestinationFoo stands for a function that cannot be computed.
 */
using System;

namespace FlexCel.Core
{
    internal abstract class BinderTarget:TParsedToken
    {
        /// <summary>
        /// Current token kind. SelectCalendar changes it in place on this instance, whereas
        /// ForController returns a different token.
        /// </summary>
        private TParsedTokenKind RpAssociations;
        /// <summary>
        /// Shared with other tokens, not owned. GetCursorPos compares it by reference, and its
        /// VerticalOffset is part of the cache key.
        /// </summary>
        [Borrower] protected FloatLiteral BaseUriList;

        protected BinderTarget(int CurrentNode, TParsedTokenKind Callstack, TFunctionAndCache RequestUri):base(CurrentNode)
        {
            this.RpAssociations = Callstack;
            this.BaseUriList = RequestUri.FtrCtr;

            // When a cache is supplied, the new token is registered under its VerticalOffset, kind
            // and argument count, so that ForController can find it later.
            if (RequestUri.Identification != null) //for copies
                RequestUri.Identification.SendHelpPage(RequestUri.FtrCtr.VerticalOffset, Callstack, CurrentNode, this);
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return RpAssociations;
            }
        }

        internal override void SelectCalendar(TParsedTokenKind PreviousChar)
        {
            RpAssociations = PreviousChar;
        }

        /// <summary>
        /// Returns a token of the requested kind without changing this one. If the kind already
        /// matches, it returns itself. Otherwise it returns a cached token for the same
        /// VerticalOffset, kind and argument count. Failing that, it makes a shallow clone with the
        /// new kind, which still shares BaseUriList, and adds that clone to the cache.
        /// </summary>
        internal override TParsedToken ForController(TParsedTokenKind AsBsonMaxKey, TTokenCache FilterStart)
        {
            if (AsBsonMaxKey == this.RpAssociations) return this;
            BinderTarget ret;

            if (FilterStart.CollapseText(BaseUriList.VerticalOffset, AsBsonMaxKey, this.FArgCount, out ret))
                return ret;
            ret = (BinderTarget)MemberwiseClone();
            ret.RpAssociations = AsBsonMaxKey;

            FilterStart.SendHelpPage(BaseUriList.VerticalOffset, AsBsonMaxKey, this.FArgCount, ret);

            return ret;
        }

        internal override TParsedToken TestNoLock()
        {
            return this;
        }

        internal FloatLiteral BuildNodeData()
        {
            return BaseUriList;
        }

        /// <summary>
        /// Equal only with the same kind, the same argument count and the very same FloatLiteral
        /// instance; two identical but separate FloatLiteral objects compare unequal.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken CurrentVal)
        {
            var o = CurrentVal as BinderTarget;
            if (o == null) return false;

            if (o.RpAssociations != RpAssociations || o.FArgCount != FArgCount || !ReferenceEquals(o.BaseUriList, BaseUriList))
                return false;

            return true;
        }
    }

    internal abstract class LambdaMethod : BinderTarget
    {
        protected LambdaMethod(int DotToken, TParsedTokenKind Counter2, TFunctionAndCache GameObject)
            : base(DotToken, Counter2, GameObject)
        {
        }

        /// <summary>
        /// Numeric evaluation with FArgCount arguments. CommonMethods may preset arr before the
        /// reads. CreateBundle then fills arr[i] with a scalar or T[i] with an array, and any
        /// non-null return from it is returned at once. The flag err only records that some
        /// argument was an array, which switches to cell-by-cell evaluation.
        /// </summary>
        internal override object Evaluate(TParsedTokenList AdditionalKeys, TFormulaCellContext TodayLower, TRangeAggregator Customers, TEvalState Initializer, TEvaluationId HasChildren)
        {
            double[] arr = new double[FArgCount];
            object[][,] T = new object[FArgCount][,];
            CommonMethods(ref arr);

            bool err = false;

            for (int i = 0; i < FArgCount; i++)
            {
                var ret = CreateBundle(AdditionalKeys, TodayLower, Initializer, HasChildren, ref arr[i], out T[i]);
                if (ret != null) return ret;
                if (T[i] != null) err = true;
            }

            // Array mode: Rows and Cols start at 1 and are adjusted by MakeLevelsAuto over each
            // adjacent pair of arguments. In scalar mode (the else branch), ParseNew runs once
            // with no catch, so its exceptions reach the caller.
            if (err)
            {
                int Rows = 1;
                int Cols = 1;

                for (int i = 0; i < FArgCount - 1; i++)
                {
                    checked
                    {
                        MakeLevelsAuto(ref T[i], ref T[i + 1], arr[i], arr[i + 1], ref Rows, ref Cols);
                    }
                }

                object[,] ret3 = new object[Rows, Cols];
                for (int i = 0; i < ret3.GetLength(0); i++)
                    for (int j = 0; j < ret3.GetLength(1); j++)
                    {
                        bool skipit = false;
                        // Loads each argument's value for this cell into arr[k]. BlobTypeHeader
                        // also receives the result array by reference, and a false return skips
                        // ParseNew for this cell.
                        for (int k = 0; k < FArgCount; k++)
                        {
                            if (!BlobTypeHeader(ref ret3, ref T[k], i, j, out arr[k], TodayLower.Dates1904))
                            {
                                skipit = true;
                                break;
                            }
                        }

                        if (!skipit)
                        {
                            // Exceptions become per-cell errors, so one bad cell does not fail the
                            // whole array. OverflowException must stay ahead of
                            // ArithmeticException, from which it derives. Other
                            // ArithmeticException types, such as DivideByZeroException, give
                            // #VALUE!.
                            try
                            {
                                ret3[i, j] = ParseNew(arr, TodayLower.Dates1904);
                            }
                            catch (FlexCelException)
                            {
                                ret3[i, j] = TFlxFormulaErrorValue.ErrNA;
                            }
                            catch (FormatException)
                            {
                                ret3[i, j] = TFlxFormulaErrorValue.ErrValue;
                            }
                            catch (OverflowException)
                            {
                                ret3[i, j] = TFlxFormulaErrorValue.ErrNum;
                            }
                            catch (ArithmeticException)
                            {
                                ret3[i, j] = TFlxFormulaErrorValue.ErrValue;
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                ret3[i, j] = TFlxFormulaErrorValue.ErrNum;
                            }
                        }
                    }

                return SetFullName(ret3);
            }
            else
                return ParseNew(arr, TodayLower.Dates1904);
        }

        /// <summary>
        /// Computes the function from one value per argument. In array mode, the same array
        /// instance is refilled for every cell.
        /// </summary>
        protected abstract object ParseNew(double[] TokenResponse, bool AddedItems);

        /// <summary>
        /// Hook for presetting argument values before they are read; without an override, they stay
        /// at zero.
        /// </summary>
        protected virtual void CommonMethods(ref double[] LowerDashes) { }
    }


    internal abstract class SeatsReserved : BinderTarget
    {
        protected SeatsReserved(TParsedTokenKind LastModified, TFunctionAndCache OAuthChannel)
            : base(1, LastModified, OAuthChannel)
        {
        }

        /// <summary>
        /// EndClearPages reads the single argument either into Key or into the array T, and any
        /// non-null return is an early result. With an array, SendPlotPoints fetches each cell's
        /// string, which is evaluated with the same exception-to-error mapping as LambdaMethod;
        /// cells where it returns false are not computed here. Without an array, GetSetPublic runs
        /// once and its exceptions are not caught.
        /// </summary>
        internal override object Evaluate(TParsedTokenList DateTimeValue, TFormulaCellContext FaultedReason, TRangeAggregator Timezone, TEvalState EndColumn, TEvaluationId LocalTime)
        {
            string Key = string.Empty;
            object[,] T;
            var ret = EndClearPages(DateTimeValue, FaultedReason, EndColumn, LocalTime, ref Key, out T);
            if (ret != null) return ret;

            if (T != null)
            {
                object[,] ret3 = new object[T.GetLength(0), T.GetLength(1)];
                for (int i = 0; i < ret3.GetLength(0); i++)
                    for (int j = 0; j < ret3.GetLength(1); j++)
                    {
                        if (SendPlotPoints(ref ret3, ref T, i, j, out Key))
                        {
                            try
                            {
                                ret3[i, j] = GetSetPublic(Key, FaultedReason.Dates1904);
                            }
                            catch (FlexCelException)
                            {
                                ret3[i, j] = TFlxFormulaErrorValue.ErrNA;
                            }
                            catch (FormatException)
                            {
                                ret3[i, j] = TFlxFormulaErrorValue.ErrValue;
                            }
                            catch (OverflowException)
                            {
                                ret3[i, j] = TFlxFormulaErrorValue.ErrNum;
                            }
                            catch (ArithmeticException)
                            {
                                ret3[i, j] = TFlxFormulaErrorValue.ErrValue;
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                ret3[i, j] = TFlxFormulaErrorValue.ErrNum;
                            }
                        }
                    }

                return SetFullName(ret3);
            }
            else
                return GetSetPublic(Key, FaultedReason.Dates1904);
        }

        protected abstract object GetSetPublic(string InfoMessages, bool WriterList);
    }


    /// <summary>
    /// Evaluating records a MissingFunction entry with the function's name, or the text Unknown
    /// Function when the name is null, and yields #N/A.
    /// </summary>
    internal sealed class DestinationFoo : BinderTarget
    {
        internal DestinationFoo(int PropertyMapped, TParsedTokenKind Studio, TFunctionAndCache FileID)
            : base(PropertyMapped, Studio, FileID)
        {
        }

        internal override object Evaluate(TParsedTokenList WriteEncoding, TFormulaCellContext StepRanges, TRangeAggregator FooValueBar, TEvalState BodyHandler, TEvaluationId MultipleEntry)
        {
            string method = ((BaseUriList.CultureService != null) ? BaseUriList.CultureService : "Unknown Function");
            StepRanges.GetMethod(TUnsupportedFormulaErrorType.MissingFunction, method);
            return TFlxFormulaErrorValue.ErrNA;
        }
    }
}
