using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Declares a three-value enumeration numbered 0 to 2, WordBuilder first.
    /// </summary>
    internal enum Forwarder
    { 
        WordBuilder = 0,
        NonPublic = 1,
        InlineField = 2,
    }
}
