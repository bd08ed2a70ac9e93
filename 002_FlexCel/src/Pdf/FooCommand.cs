/*
 * Pairs a string with a callback; QualifiedType writes the string as mask form content and uses
 * the callback's result as the Resources body.
 */
using System;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal struct FooCommand
    {
        public readonly string IsInType;
        public readonly Func<CatchClause, XshdSpan, string> CurrentSize;

        public FooCommand(string value, Func<CatchClause, XshdSpan, string> reference)
        {
            IsInType = value;
            CurrentSize = reference;
        }

    }
}
