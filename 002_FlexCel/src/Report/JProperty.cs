/*
 * Holds a set of BsonBinaryType values. ReadStartArray returns the set held by the given report,
 * or null when the report is null.
 */
using System.Collections.Generic;
namespace FlexCel.Report
{
    internal class JProperty : HashSet<BsonBinaryType>
    {
        internal static JProperty ReadStartArray(FlexCelReport LinePosition)
        {
            if (LinePosition == null) return null;

            return LinePosition.TimerHandle;
        }
    }
}
