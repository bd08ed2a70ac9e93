/*
 * A dictionary from string keys to AnchorElement values, with no members of its own.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal sealed class CodeWriter: Dictionary<string, AnchorElement>
    {
        public CodeWriter() {}
    }
}
