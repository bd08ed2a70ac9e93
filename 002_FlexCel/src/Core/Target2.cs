/*
 * Dispatches a numbered selector from 1 to 19 to a matching evaluator over the remaining FArgCount
 * − CurrentTotal arguments, using the TEvalState prepared by the caller. After each evaluation,
 * SetLineInfo calls Retrieve CurrentTotal more times, and a failure there turns the result into
 * #N/A. Start4 folds values for the aggregators that selectors 4, 5, 6 and 9 pass to
 * base.Evaluate: maximum, minimum, product and sum.
 */
namespace FlexCel.Core
{
    internal class Target2 : PropertyKey
    {
        internal Target2(int HasChildNodes, TParsedTokenKind AsDateTime, TFunctionAndCache SessionState, int ReferenceCount, bool MobilePhone, bool ParentProperty):
            base(HasChildNodes, AsDateTime, SessionState, ReferenceCount, MobilePhone, ParentProperty)
        {
        }

        /// <summary>
        /// retValue is computed before SetLineInfo runs, and a SetLineInfo failure replaces it with
        /// #N/A. Selector 0, negative selectors and selectors of 20 or more reach the default case.
        /// That case reports the function as not implemented through ListIterations and gives
        /// #VALUE!.
        /// </summary>
        protected  object TestFSync(TParsedTokenList HandlerEnd, TFormulaCellContext Personal, TEvalState IsByteArray, ref TEvaluationId IsCData, int DBHost, TEvalState VerifiedEmail)
        {
            object retValue = null;

            switch (DBHost)
            {
                // Cases 1–3 call WriteEnd with different aggregators. Case 1 passes false as the
                // last flag, and cases 2 and 3 pass true.
                case 1:
                    retValue = WriteEnd(HandlerEnd, Personal, FindAllByTask.XmlCData, VerifiedEmail, IsCData, false);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 2:
                    retValue = WriteEnd(HandlerEnd, Personal, TypeElement.TweetConduit, VerifiedEmail, IsCData, true);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 3:
                    retValue = WriteEnd(HandlerEnd, Personal, GetSubstring.SchemaChngd, VerifiedEmail, IsCData, true);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 4:
                    // Cases 4, 5, 6 and 9 go through base.Evaluate with the aggregators that
                    // Start4 folds as maximum, minimum, product and sum respectively.
                    retValue = base.Evaluate(HandlerEnd, Personal, Parent.SavedCulture, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 5:
                    retValue = base.Evaluate(HandlerEnd, Personal, HeadResponse.WordLeft, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 6:
                    retValue = base.Evaluate(HandlerEnd, Personal, ClassLayout.MockLog, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 7:
                    // Cases 7 and 8, like 10 and 11, differ only in passing 1 or 0 as the integer
                    // argument. Cases 10 and 11 pass FArgCount and CurrentTotal separately rather
                    // than their difference.
                    retValue = SsaFormBuilder.TryMasterJoin(this.FArgCount - CurrentTotal, false, 1, HandlerEnd, Personal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 8:
                    retValue = SsaFormBuilder.TryMasterJoin(this.FArgCount - CurrentTotal, false, 0, HandlerEnd, Personal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 9:
                    retValue = base.Evaluate(HandlerEnd, Personal, FetchRequest.TestSubject, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 10:
                    retValue = BasisSet.TestPoint3D(this.FArgCount, CurrentTotal, false, false,  1, HandlerEnd, Personal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 11:
                    retValue = BasisSet.TestPoint3D(this.FArgCount, CurrentTotal, false, false, 0, HandlerEnd, Personal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 12:
                    retValue = TEvalState.ToSlaveOk(HandlerEnd, Personal, this.FArgCount - CurrentTotal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 13:
                    retValue = RatPack.CreateJToken(this.FArgCount - CurrentTotal, HandlerEnd, Personal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 14:
                    // Cases 14–19 need exactly two remaining arguments. Any other count gives
                    // #VALUE! before anything is evaluated or retrieved.
                    if (this.FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
                    retValue = ProductsModule.GetNeutralKey(true, HandlerEnd, Personal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 15:
                    if (this.FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
                    retValue = ProductsModule.GetNeutralKey(false, HandlerEnd, Personal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 16:
                    if (this.FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
                    // Cases 16–19 cover the four combinations of UpdateRecord's two flags:
                    // false/false, true/false, false/true and true/true.
                    retValue = SourceMethod.UpdateRecord(false, false, HandlerEnd, Personal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 17:
                    if (this.FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
                    retValue = SourceMethod.UpdateRecord(true, false, HandlerEnd, Personal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 18:
                    if (this.FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
                    retValue = SourceMethod.UpdateRecord(false, true, HandlerEnd, Personal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                case 19:
                    if (this.FArgCount - CurrentTotal != 2) return TFlxFormulaErrorValue.ErrValue;
                    retValue = SourceMethod.UpdateRecord(true, true, HandlerEnd, Personal, VerifiedEmail, IsCData);
                    if (!SetLineInfo(HandlerEnd)) return TFlxFormulaErrorValue.ErrNA;
                    return retValue;
                default:
                    Personal.ListIterations(TUnsupportedFormulaErrorType.FunctionalityNotImplemented, FFunction.LogOnToolTip);
                    return TFlxFormulaErrorValue.ErrValue;
            }
        }

        /// <summary>
        /// Calls Retrieve CurrentTotal times and returns false at the first failure. With
        /// CurrentTotal at zero it always succeeds.
        /// </summary>
        private bool SetLineInfo(TParsedTokenList Escalate)
        {
            for (int i = 0; i < CurrentTotal; i++)
            {
                if (!Escalate.Retrieve()) return false;
            }
            return true;
        }

        /// <summary>
        /// Folds SomeField2 into the accumulator OhlohProject for the given aggregator. When
        /// EndCount is true, the value replaces the accumulator for maximum, minimum and product.
        /// For example, maximum over 3 (EndCount true), then 7 and 5, goes 3, 7, 7. Any other
        /// aggregator leaves the accumulator unchanged.
        /// </summary>
        internal override void Start4(double SomeField2, ref double OhlohProject, bool EndCount, TRangeAggregator ShortValue)
        {
            if (ShortValue == Parent.SavedCulture)
            {
                if (EndCount || SomeField2 > OhlohProject) OhlohProject = SomeField2;
                return;
            }
            if (ShortValue == HeadResponse.WordLeft)
            {
                if (EndCount || SomeField2 < OhlohProject) OhlohProject = SomeField2;
                return;
            }
            if (ShortValue == FetchRequest.TestSubject)
            {
                // Sum adds regardless of EndCount, so the accumulator's starting value is
                // included.
                OhlohProject += SomeField2;
                return;
            }
            if (ShortValue == ClassLayout.MockLog)
            {
                if (EndCount)
                    OhlohProject = SomeField2;
                else
                    OhlohProject *= SomeField2;
                return;
            }
            return;
        }
    }
}
