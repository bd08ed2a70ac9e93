/*
 * Returns the square root of its single numeric argument, giving the #NUM! error for any negative
 * value instead of NaN.
 */
namespace FlexCel.Core
{
    internal sealed class CalendarLU : TUnaryNumberFunction
    {
        internal CalendarLU(TParsedTokenKind Param2, TFunctionAndCache TriggerKey) : base(Param2, TriggerKey) { }
        protected override object MinusKey1(double AsBsonMinKey, bool ValueInt)
        {
            return AsBsonMinKey < 0 ? TFlxFormulaErrorValue.ErrNum : System.Math.Sqrt(AsBsonMinKey);
        }
    }
}
