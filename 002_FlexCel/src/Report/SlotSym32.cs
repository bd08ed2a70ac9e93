using System.Collections.Generic;

namespace FlexCel.Report
{
    /// <summary>
    /// A set of DefaultImpl items; FromBinder returns the report's MaxChars set, or null when no
    /// report is given.
    /// </summary>
    internal class SlotSym32 : System.Collections.Generic.HashSet<DefaultImpl>
    {
        internal static SlotSym32 FromBinder(FlexCelReport report)
        {
            if (report == null) return null;
            return report.MaxChars;
        }
    }
}
