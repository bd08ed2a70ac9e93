/*
 * Base for rounding a value to a count of digits. Index 0 holds the count and index 1 the value.
 * Subclasses set the whole-number step through SelectTrigger.
 */
namespace FlexCel.Core
{
    internal abstract class UpdateOption : PersonalInfo
    {
        protected abstract double SelectTrigger(double ModFlags);

        internal UpdateOption(TParsedTokenKind BaseDeleteTask, TFunctionAndCache ShowToDoList) : base(2, BaseDeleteTask, ShowToDoList) { }
        protected override object BinaryFold(double[] DialogType, bool TargetUri)
        {
            int local;
            TFlxFormulaErrorValue rErr;
            // SpecTestSub turns the digit count into an int, or supplies the error value to
            // return.
            if (!TParsedToken.SpecTestSub(DialogType[0], out local, out rErr)) return rErr;

            double value = DialogType[1];

            double result = value;
            double factor = 1;

            if (local >= 0)
            {
                double newres = SelectTrigger(result);
                for (int i = 0; i < local; i++)
                {
                    // Scaling stops once the step leaves the value unchanged, so a value with
                    // fewer decimals comes back exactly. For 1.5 with 3 digits, the step at 15
                    // equals 15, so 1.5 is returned.
                    if (newres == result) return value;
                    result *= 10;
                    factor *= 10;
                    newres = SelectTrigger(result);
                }
                // The factor undoes the scaling: 1.234 with 2 digits is rounded at 123.4 and
                // divided by 100 (a power of ten is exact, while 0.01 is not: 3 * 0.1 is not 0.3).
                return newres / factor;
            }

            // A negative count scales down instead: 1234 with -2 becomes 12.34, is stepped, and is
            // multiplied back by 100.
            for (int i = 0; i > local; i--)
            {
                result /= 10;
                factor *= 10;
            }

            return SelectTrigger(result) * factor;
        }
    }
}
