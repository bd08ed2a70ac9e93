/*
 * A List of SuspensionHost whose Sort() orders by ThreadRand through SuspensionHost.CompareTo.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal sealed class TriggerState : List<SuspensionHost> { }
}
