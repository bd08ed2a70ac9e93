/*
 * Abstract base for tokens that do no work of their own: evaluation, reference resolution and
 * Compute are each handed back to the token list being processed.
 */
namespace FlexCel.Core
{
    internal abstract class Checked : TParsedToken
    {
        protected Checked(int LastName)
            : base(LastName)
        { }


        internal override object Evaluate(TParsedTokenList DownloadPath, TFormulaCellContext TargetProperty, TRangeAggregator SelectedIndex, TEvalState InvalidXri, TEvaluationId DeclaringType)
        {
            return DownloadPath.EvaluateNextWith(TargetProperty, SelectedIndex, InvalidXri, DeclaringType);
        }

        internal override object ReadResolution(TParsedTokenList Subtype, TFormulaCellContext DivisibleBy, TEvalState TrackingNumber, TEvaluationId ParentAssembly)
        {
            return Subtype.TestMonthShift(DivisibleBy, TrackingNumber, ParentAssembly);
        }

        /// <summary>
        /// The object AddAlias returns from the list performs the Compute, and it receives that
        /// same list.
        /// </summary>
        internal override bool Compute(TParsedTokenList ModifierToken)
        {
            return ModifierToken.AddAlias().Compute(ModifierToken);
        }
    }

}
