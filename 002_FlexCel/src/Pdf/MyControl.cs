/*
 * Plain string-to-string dictionary with default case-sensitive keys and no added members.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class MyControl : Dictionary<string, string>
    {
    }
}
