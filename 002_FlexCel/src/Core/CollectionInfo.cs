/*
 * Evaluates a two-argument formula function that keeps the second value evaluated unless it is an
 * error, falling back to the first. When the second value is an array, each error element inside
 * it is replaced in place by an element of the first value, or by the whole first value when that
 * is not an array.
 */
namespace FlexCel.Core
{
    internal sealed class CollectionInfo : TFunctionToken
    {
        internal CollectionInfo(TParsedTokenKind TheItems, TFunctionAndCache ProcessName)
            : base(2, TheItems, ProcessName)
        {
        }

        /// <summary>
        /// The first value is evaluated, the list position is saved, and the second is evaluated;
        /// then the saved position is restored and Retrieve is called before the values are
        /// combined. Example: first {{5,6}}, second {{1,#DIV/0!}}: cell (0,0) keeps 1, and cell
        /// (0,1) gets what EnumDiff takes from {{5,6}} at row 0, column 1.
        /// </summary>
        internal override object Evaluate(TParsedTokenList DefaultKey, TFormulaCellContext Member5, TRangeAggregator Squirrel, TEvalState IsSerializable, TEvaluationId IsEventBus)
        {
            object result= DefaultKey.EvaluateNext(Member5, IsSerializable, IsEventBus);
            int ans = DefaultKey.AssignTest();
            object defValue= DefaultKey.EvaluateNext(Member5, IsSerializable, IsEventBus);
            DefaultKey.FillProperties(ans);
            DefaultKey.Retrieve();

            object[,] real_newDefValue =  defValue as object[,];
            object[,] real_result = result as object[,];
            if (real_newDefValue != null)
            {
                for (int i = 0; i < real_newDefValue.GetLength(0); i++)
                {
                    for (int j = 0; j < real_newDefValue.GetLength(1); j++)
                    {
                        if (real_newDefValue[i,j] is TFlxFormulaErrorValue)
                        {
                            if (real_result != null)
                            {
                                real_newDefValue[i, j] = TParsedToken.EnumDiff(real_result, i, j);
                            }
                            else
                            {
                                real_newDefValue[i, j] = result;
                            }
                        }
                    }
                }
            }
            // A scalar error as the second value yields the first value unchanged, even if that is
            // itself an error.
            if (defValue is TFlxFormulaErrorValue) return result;
            return defValue;
        }
    }
}
