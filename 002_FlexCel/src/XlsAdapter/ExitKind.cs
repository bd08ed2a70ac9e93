/*
 * Integer-keyed dictionary of THLinkTooltipRecord values that adds no members of its own.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

internal class ExitKind : Dictionary<int, THLinkTooltipRecord>
{
}
