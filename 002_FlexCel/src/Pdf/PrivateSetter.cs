/*
 * A Dictionary<string,string> under its own name; it adds no members.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class PrivateSetter:Dictionary<string,string>
    {
    }
}
