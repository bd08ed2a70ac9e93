/*
 * Gives a named type to a dictionary that maps unsigned integer keys to integer values.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    sealed class BrowserContext : Dictionary<uint, int>
    {
    }
}
