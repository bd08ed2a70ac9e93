/*
 * Immutable pair of an int and a long, set in the constructor and read through public readonly
 * fields.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct InvalidFilter
    {
        public readonly int DefaultVersion;
        public readonly long LayoutEnglish;
        public InvalidFilter(int CompletionText, long NoMatch)
        {
            DefaultVersion = CompletionText;
            LayoutEnglish = NoMatch;
        }
    }
}
