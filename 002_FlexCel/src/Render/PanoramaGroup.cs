#region Using Directives
using FlexCel.Core;

using FlexCel.Pdf;


using FlexCel.XlsAdapter;

#endregion

namespace FlexCel.Render
{
    /// <summary>
    /// For internal use only
    /// </summary>
    internal enum PanoramaGroup
    {
        /// <summary>
        /// The explicit values keep the meaning stable if members are reordered.
        /// </summary>
        CachedReads = 0,
        IdDictionary = 1,
        IsExplicitImpl = 2,
    }
}
