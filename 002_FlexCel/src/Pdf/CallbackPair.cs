/*
 * Names four int-backed values numbered 0 to 3, with NumLoBounds first and EmptyRuleSet last.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    internal enum CallbackPair : int
    {
        NumLoBounds,
        FirstPage,
        ErrorPages,
        EmptyRuleSet
    }
}
