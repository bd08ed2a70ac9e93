/*
 * Defines a CallMethod-based token that keeps the smallest included value: LogTest replaces the
 * stored result when a value is lower or none is stored yet, and NormalIf returns just that value.
 */
namespace FlexCel.Core
{
    internal class RequestResult : CallMethod
    {
        internal RequestResult(int theCount, TParsedTokenKind guidbytes, TFunctionAndCache ftpsite)
            : base(theCount, guidbytes, ftpsite, 1)
        {
        }

        protected override void LogTest(double value, bool include, ref TValueAndCount result)
        {
            if (include)
            {
                // Count 0 means nothing is stored, so the first included value wins; e.g. 5, 2, 9
                // leaves Value 2 with Count 1.
                if (value < result.Value || result.Count == 0)
                {
                    result.Value = value;
                    result.Count = 1;
                }
            }
        }

        protected override void CreateEvent(long firstValue, long secondValue, ref TValueAndCount result, int firstIndex, int secondIndex, FlushTimeMeter meter)
        {
        }

        protected override object NormalIf(TValueAndCount result)
        {
            return result.Value;
        }
    }
}
