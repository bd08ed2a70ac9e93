/*
 * A plain string-to-string dictionary using the default ordinal comparer, with no added members.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class NullResolver:Dictionary<string,string>
    {
    }
}
