using FlexCel.Core;

#pragma warning disable 168

namespace FlexCel.Render
{
    /// <summary>
    /// For internal use only
    /// </summary>
    internal enum TraceLog
    {
        /// <summary>
        /// Value 0 is what a default TraceLog holds.
        /// </summary>
        ILOnly = 0,
        HorzPadding = 1,
        NewAlias = 2,
    };
}
