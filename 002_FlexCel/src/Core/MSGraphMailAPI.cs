namespace FlexCel.Core
{
    internal class MSGraphMailAPI : QueueRequest
    {
        #region IXFormula Members
        /// <summary>
        /// Evaluates all three operands with the same arguments. For example, 6 × 4 / 3 gives 8. A
        /// zero divisor yields infinity or NaN.
        /// </summary>
        protected override double BuildRegEx(int ExceptionCode, TDrawingRelativeRect LocationsBag, System.Guid NormalizedUri)
        {
            return WriteHandlers.ClearOptions(ExceptionCode, LocationsBag, NormalizedUri)
                * AspectCheckbox.ClearOptions(ExceptionCode, LocationsBag, NormalizedUri)
                / KeyServiceName.ClearOptions(ExceptionCode, LocationsBag, NormalizedUri);
        }

        internal override string TestDayOfMonth()
        {
            return "*/";
        }
        #endregion

        public override TYPTYPE OutlineParams(ActionToken TextSnapshot)
        {
            return FindVariable(new MSGraphMailAPI(), TextSnapshot);
        }
    }
}
