namespace FlexCel.Core
{
    /// <summary>
    /// Remainder of the number after dividing by the divisor.
    /// </summary>
    internal sealed class ArrayProvider : PersonalInfo
    {
        internal ArrayProvider(TParsedTokenKind IsSorted, TFunctionAndCache IndexCounters) : base(2, IsSorted, IndexCounters) { }
        protected override object BinaryFold(double[] Int32Value, bool IsInMemory)
        {
            // Arguments are stored in reverse order, so index 1 is the number and index 0 is the
            // divisor. The remainder takes the sign of the divisor (n - d*INT(n/d)); a zero divisor is #DIV/0!.
            if (Int32Value[0] == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return Int32Value[1] - Int32Value[0] * System.Math.Floor(Int32Value[1] / Int32Value[0]);
        }
    }
}
