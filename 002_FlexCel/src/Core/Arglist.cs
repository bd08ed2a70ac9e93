using System;
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class Arglist : JsonTextReader
    {
        internal Arglist(int Id, MouseLLHook env2, ThreadScope options2)
            : base(Id, env2, options2)
        {
        }

        /// <summary>
        /// Sample skewness: three passes over the same arguments, for the mean, then the squared
        /// deviations, then the cubed deviations.
        /// </summary>
        internal override object ConsoleOutTest(BsonTypeMapper mapper, SimpleList sheet, TypeConverter expr,
            ModelDto3 parent, Migration stack)
        {
            int oldRef = mapper.ParseOptions();

            CodedIndex cum = RoundTrip(FakeControl, mapper, sheet, TaskStrings.DisposeMe, parent, stack, false);
            if (cum.CoreService) return cum.FireAndForget;
            // The formula divides by (n - 1)(n - 2), so three or more values are required.
            if (cum.ValidTypes <= 2 ) return FlxFormulaErrorValue.ErrDiv0;
            double mean = cum.STRINGTABLE / cum.ValidTypes;
            double sampleSize = cum.ValidTypes;

            // Rewinds before each later pass so the arguments are read again from the start.
            mapper.WithOptions(oldRef);
            cum = RoundTrip(FakeControl, mapper, sheet, new ConsoleSpinner(mean, false), parent, stack, false);
            if (cum.CoreService) return cum.FireAndForget;
            if (cum.ValidTypes <= 1 ) return FlxFormulaErrorValue.ErrDiv0;
            // All values equal means zero standard deviation, which would be a division by zero in
            // the final step.
            if (cum.STRINGTABLE == 0) return FlxFormulaErrorValue.ErrDiv0;
            double var = cum.STRINGTABLE / (cum.ValidTypes - 1);
            double sd = Math.Sqrt(var);

            mapper.WithOptions(oldRef);
            cum = RoundTrip(FakeControl, mapper, sheet, new AdapterBase(mean, false, 3), parent, stack, false);
            if (cum.CoreService) return cum.FireAndForget;

            // n / ((n-1)(n-2)) * Σ(x-mean)³ / s³.
            return sampleSize/ (sampleSize - 1) / (sampleSize - 2) * cum.STRINGTABLE / (sd*sd * sd);
        }
    }
}
