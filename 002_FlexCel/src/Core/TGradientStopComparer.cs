using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Compares gradient stops by their position.
    /// </summary>
    internal class TGradientStopComparer : IComparer<TUIGradientStop>
    {
        /// <summary>
        /// The comparer holds no state, so one shared instance serves every sort.
        /// </summary>
        public static readonly TGradientStopComparer Instance = new();

        /// <summary>
        /// Orders stops by ascending Position only, so stops that share a position compare as equal
        /// and their relative order after a sort is not guaranteed.
        /// </summary>
        public int Compare(TUIGradientStop x, TUIGradientStop y)
        {
            return x.Position.CompareTo(y.Position);
        }

    }
}
