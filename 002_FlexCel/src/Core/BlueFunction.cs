/*
 * Base for rounding a number away from zero to a whole number. When the subclass's test on that
 * whole number holds, it moves one more step away from zero.
 */
using System;

namespace FlexCel.Core
{
    internal abstract class BlueFunction : TUnaryNumberFunction
    {
        protected abstract bool BeforeStart(double Jobname);

        internal BlueFunction(TParsedTokenKind Caption, TFunctionAndCache UrlPathSegment) : base(Caption, UrlPathSegment) { }
        protected override object MinusKey1(double CloseInput, bool IsManaged)
        {
            double result = 0;
            if (CloseInput > 0)
            {
                result = Math.Ceiling(CloseInput);
            }
            else
            {
                result = Math.Floor(CloseInput);
            }

            // For example, 2.3 ceils to 3, and if BeforeStart(3) holds it becomes 4. Zero stays 0
            // and, if the test holds, becomes 1 because it is not below zero.
            if (BeforeStart(result))
            {
                if (result < 0) result--;
                else result++;
            }

            return result;
        }
    }
}
