/*
 * Computes an interpolated position within the values held in an HttpService, for a fraction
 * argument that may also be an array. Evaluate passes the two construction flags to
 * GetStartOffset. GetStartOffset reads the fraction with GenProtoLight and the values with
 * MongoUser.ContentsEqual, then calls TrySettingId for the scalar or for each array element.
 * Require makes the argument a code from 0 to 4 standing for quarters; Checkbox selects exclusive
 * positioning, which rejects 0, 1 and fractions too close to the ends.
 */
namespace FlexCel.Core
{
    internal sealed class TcpConnection : TFunctionToken
    {
        internal TcpConnection(TParsedTokenKind NameStyle, TFunctionAndCache ErrorsCount, bool PropInt, bool Collections)
            : base(2, NameStyle, ErrorsCount)
        {
            Require = PropInt;
            Checkbox = Collections;
        }

        internal bool Require;
        internal bool Checkbox;

        internal override object Evaluate(TParsedTokenList Manifest, TFormulaCellContext Replacement, TRangeAggregator TrimWhiteSpace, TEvalState OtherGuid, TEvaluationId StepOver)
        {
            return GetStartOffset(Require, Checkbox, Manifest, Replacement, OtherGuid, StepOver);
        }

        internal static object GetStartOffset(bool RemoteTrim, bool InnerContent, TParsedTokenList PostComments, TFormulaCellContext TraceOutput, TEvalState RotatorParent, TEvaluationId MetaData)
        {
            double PossesiveParentKeep = 0;
            object[,] ParentKeepRulePossesive;
            object Result;
            Result = GenProtoLight(PostComments, TraceOutput, RotatorParent, MetaData, ref PossesiveParentKeep, out ParentKeepRulePossesive);
            // A non-null result from reading the fraction is an error and ends evaluation.
            if (Result != null) return Result;

            Result = MongoUser.ContentsEqual(PostComments, TraceOutput, RotatorParent, MetaData, 1);

            if (Result is TFlxFormulaErrorValue) return Result;
            HttpService K = Result as HttpService;
            // Anything from ContentsEqual other than an error or an HttpService gives ErrNA.
            if (K == null) return TFlxFormulaErrorValue.ErrNA;

            if (ParentKeepRulePossesive != null)
            {
                // Each array element gets its own result in an array of the same shape. When
                // InitVars returns false, the slot keeps whatever InitVars put there through its
                // ref argument.
                object[,] LastInDynArr = new object[ParentKeepRulePossesive.GetLength(0), ParentKeepRulePossesive.GetLength(1)];
                for (int LinereferencesorCr = 0; LinereferencesorCr < LastInDynArr.GetLength(0); LinereferencesorCr++)
                    for (int OldParentPortraitCr = 0; OldParentPortraitCr < LastInDynArr.GetLength(1); OldParentPortraitCr++)
                    {
                        if (InitVars(ref LastInDynArr, ref ParentKeepRulePossesive, LinereferencesorCr, OldParentPortraitCr, out PossesiveParentKeep, TraceOutput.Dates1904))
                            LastInDynArr[LinereferencesorCr, OldParentPortraitCr] = TrySettingId(RemoteTrim, InnerContent, K, PossesiveParentKeep);
                    }
                return SetFullName(LastInDynArr);
            }

            return TrySettingId(RemoteTrim, InnerContent, K, PossesiveParentKeep);
        }

        private static object TrySettingId(bool RetrieveRowKey, bool TabIndex, HttpService IsCancel, double SelectedItem)
        {
            if (RetrieveRowKey)
            {
                int i;
                TFlxFormulaErrorValue err;
                // WriteZero turns the value into an integer code, and codes 0 to 4 become the
                // fractions 0, 0.25, 0.5, 0.75 and 1. A failed conversion or any other code gives
                // ErrNum.
                if (!WriteZero(SelectedItem, out i, out err)) return TFlxFormulaErrorValue.ErrNum;
                switch (i)
                {
                    case 0:
                        SelectedItem = 0;
                        break;
                    case 1:
                        SelectedItem = 0.25;
                        break;
                    case 2:
                        SelectedItem = 0.5;
                        break;
                    case 3:
                        SelectedItem = 0.75;
                        break;
                    case 4:
                        SelectedItem = 1;
                        break;
                    default:
                        return TFlxFormulaErrorValue.ErrNum;
                }

            }

            // Fractions outside 0 to 1 are rejected in either mode.
            if (SelectedItem < 0 || SelectedItem > 1) return TFlxFormulaErrorValue.ErrNum;

            if (TabIndex)
            {
                // Exclusive mode rejects the end points, so codes 0 and 4 fail here too.
                if (SelectedItem == 0 || SelectedItem == 1) return TFlxFormulaErrorValue.ErrNum;
            }

            double dIndex;
            if (TabIndex)
            {
                // With n = DifferentProp values, exclusive mode needs 1/(n+1) <= p <= n/(n+1) and
                // uses position (n+1)p - 1. So n = 5 and p = 0.5 give position 2.
                if (SelectedItem < 1.0 / (IsCancel.DifferentProp + 1)) return TFlxFormulaErrorValue.ErrNum;
                if (SelectedItem > 1.0 * IsCancel.DifferentProp / (IsCancel.DifferentProp + 1)) return TFlxFormulaErrorValue.ErrNum;
                dIndex = (IsCancel.DifferentProp + 1) * SelectedItem - 1;
            }
            else
            {
                // Inclusive position is (n-1)p, so n = 5 and p = 0.3 give 1.2.
                dIndex = (IsCancel.DifferentProp - 1) * SelectedItem;
            }


            int Index = (int)dIndex;

            // At the last index there is no next value to interpolate toward, so it is returned as
            // is.
            if (Index == IsCancel.DifferentProp - 1) return IsCancel[Index];


            // The fractional part weights the step to the next value: values 10, 20, 30, 40, 50 at
            // position 1.2 give 20 + 0.2 * 10 = 22.
            return IsCancel[Index] + (dIndex - Index) * (IsCancel[Index + 1] - IsCancel[Index]);

        }
    }
}
