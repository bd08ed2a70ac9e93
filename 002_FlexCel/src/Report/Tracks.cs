using System;
using System.Collections.Generic;
#pragma warning disable 1591
namespace FlexCel.Report
{
#if (MONOTOUCH || MONOANDROID || COREIOS || COREANDROID)
#else
[Serializable()]
#endif
    internal sealed class Tracks : Dictionary<string, MethodTable>
    {
        public Tracks()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
