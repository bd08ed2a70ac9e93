/*
 * Evaluates a function argument over every cell of a range while carrying an accumulator, and
 * returns an array of the range's size. Each cell of that array holds the accumulator after that
 * cell, filled in row-major order. EvaluateNext yields the FnExpr first, then the range, then the
 * starting value. For each cell, VersionField.NullSafeTrim binds the accumulator and the cell
 * value as the expression's two parameters, the expression is resolved, and GetSessionID releases
 * the binding.
 */
namespace FlexCel.Core
{
    internal sealed class CV_CFL_FPKG: TFunctionToken
    {
        internal CV_CFL_FPKG(int YesterdayLower, TParsedTokenKind AppDomainID, TFunctionAndCache IsVector)
            : base(YesterdayLower, AppDomainID, IsVector)
        {
        }

        internal override object Evaluate(TParsedTokenList Slider, TFormulaCellContext SkipDbVerify, TRangeAggregator IsoDateUtc, TEvalState IsEditable, TEvaluationId IsSynchronized)
        {
            FnExpr ExprItem2;
            // Any first argument that is not an FnExpr gives ErrValue.
            if ((ExprItem2 = Slider.EvaluateNext(SkipDbVerify, IsEditable, IsSynchronized) as FnExpr) == null) { return TFlxFormulaErrorValue.ErrValue; }

            object[,] Range2;
            int MaxRow2;
            int MaxCol2;
            TCellRef Range2Region;
            TCellRef FullRange2Region;
            object AccumulatedValue;

            TFlxFormulaErrorValue RangeError = TParsedToken.GetStackValue(Slider, SkipDbVerify, IsEditable, IsSynchronized, out Range2Region, out FullRange2Region, out Range2, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if (RangeError != (TFlxFormulaErrorValue)255)
            {
                return RangeError;
            }
            AccumulatedValue = Slider.EvaluateNext(SkipDbVerify, IsEditable, IsSynchronized);

            object SizeResult;
            if (!TParsedToken.IsInReplace2(Range2Region, FullRange2Region, Range2, out MaxRow2, out MaxCol2, out SizeResult))
            {
                return SizeResult;
            }

            object[,] result = new object[MaxRow2, MaxCol2];

            for (int i = 0; i < MaxRow2; i++)
            {
                for (int j = 0; j < MaxCol2; j++)
                {
                    // When the starting value is ServiceAdded, the first cell seeds the
                    // accumulator directly and the expression is not called. For example, values
                    // 1,2,3 with an adding expression give 1,3,6, while a start of 10 gives
                    // 11,13,16.
                    if (!(AccumulatedValue is ServiceAdded) || (i != 0 || j != 0))
                    {
                        GetCommand ProperType0 = new GetCommand(null, AccumulatedValue);
                        GetCommand ProperType1 = new GetCommand(null, AddToLog(IsEditable, IsSynchronized, Range2, Range2Region, FullRange2Region, i, j));
                        GetCommand[] assignment = new GetCommand[] { ProperType0, ProperType1 };

                        IsEditable.VersionField.NullSafeTrim(assignment);
                        // The finally block matches each NullSafeTrim with a GetSessionID even
                        // when resolving the expression throws.
                        try
                        {
                            AccumulatedValue = TParsedToken.Answer(ExprItem2.ResolvePrefix(SkipDbVerify, IsoDateUtc, IsEditable, IsSynchronized));
                        }
                        finally
                        {
                            IsEditable.VersionField.GetSessionID();
                        }
                    }
                    else
                    {
                        AccumulatedValue = AddToLog(IsEditable, IsSynchronized, Range2, Range2Region, FullRange2Region, i, j);
                    }

                    result[i, j] = AccumulatedValue;
                }
            }

            return result;
        }
    }
}
