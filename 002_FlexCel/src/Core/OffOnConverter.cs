using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Running statistics for percent rank. ResponseStream counts all values and RedoStack counts
    /// those below the target. XmlSerializer is the largest value at or below the target and
    /// Require the smallest at or above it; GenericTypes and SystemAssembly say whether each of
    /// those two has been set.
    /// </summary>
    internal class OffOnConverter
    {
        internal long ResponseStream;
        internal double XmlSerializer;
        internal bool GenericTypes;

        internal bool SystemAssembly;
        internal double Require;
        internal long RedoStack;

        internal object ValueTypes(double value, double significance)
        {
            // The target must lie within the data, with a value on each side or equal to it, or
            // the rank is #N/A.
            if (!GenericTypes || !SystemAssembly) return TFlxFormulaErrorValue.ErrNA;

            // A single value equal to the target has rank 1.
            if (RedoStack == 0 && ResponseStream == 1) return 1d;
            if (ResponseStream < 2) return TFlxFormulaErrorValue.ErrNA;

            // Example: for 1, 2, 4 with target 3, this is 2 / (3 - 1) = 1.
            double target = (double)RedoStack / (double)(ResponseStream - 1);

            //Interpolate when the value lies between two values of the list.
            double Result = target;
            // For 1, 2, 4 with target 3, the bounds are 2 and 4 and minLimit is 0.5, so the result
            // is 1 - (4 - 3) / (4 - 2) * 0.5 = 0.75. When the target equals a value, both bounds
            // are that value and no interpolation happens.
            if (SystemAssembly && Require > XmlSerializer)
            {
                double minLimit = (double)(RedoStack - 1) / (double)(ResponseStream - 1);

                Result -= (Require - value) / (Require - XmlSerializer) * (target - minLimit);
            }
            double n = Math.Pow(10, Math.Floor(significance));

            if (n == 0 || double.IsInfinity(n)) return TFlxFormulaErrorValue.ErrDiv0;

            // Truncates rather than rounds to the requested number of digits. With significance 3,
            // 0.7569 becomes 0.756. As ROUNDDOWN does, a product of moderate size passes through
            // decimal first, so that binary noise (0.675 computed as 0.67499999999999993) does not
            // drop it a step.
            double scaled = Result * n;
            if (scaled < 1e20) scaled = Convert.ToDouble(Convert.ToDecimal(scaled));
            return Math.Floor(scaled) / n;
        }
    }
}
