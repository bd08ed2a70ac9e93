/*
 * Uses Euclid's remainder method as the fold step for Declarator, so the range reduces to the
 * greatest common divisor of its floored values.
 */
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    /// <summary>
    /// Calculate the GCD of all the numbers in the range.
    /// </summary>
    internal class SampleService : Declarator, IUserDefinedFunctionAggregator
    {

        protected override double TestEnumValues(double value1, double value2)
        {
            return GetFilesIn(value1, value2);
        }

        internal static double GetFilesIn(double a, double b)
        {
            while (a != 0 && b != 0)
            {
                if (a > b) 
                    a %= b;
                else 
                    b %= a;
            }
            // For GetFilesIn(12, 18), b becomes 6 and then a becomes 0, so 6 is returned. When one
            // input is zero, the other is returned.
            if (a == 0) return b;
            return a;
        }
    }
}
