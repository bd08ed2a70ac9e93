/*
 * Values run 0 to 5 (DataRecord is 3, ViewModel 4), then jump to 1000 and 1001.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal enum ComposedCast
    {
	PendingEvents, RawString, OldAliases, ViewModel = 4, DataRecord = 3, GuidString = 5, JsClustered = 1000, PropertyName = 1001
    }
}
