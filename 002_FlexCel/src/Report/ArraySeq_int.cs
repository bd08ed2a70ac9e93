/*
 * Set of IndexBased objects; GetMetadata returns a report's CompiledType set, or null when no
 * report is given.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ArraySeq_int :HashSet<IndexBased>
	{
        internal static ArraySeq_int GetMetadata(FlexCelReport NotRequired)
        {
            if (NotRequired == null) return null;
            return NotRequired.CompiledType;
        }
	}
}
