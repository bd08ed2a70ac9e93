/*
 * Derives a set of sizes from a single base length and carries a boolean flag alongside it. Each
 * length property multiplies the base by a fixed factor, so changing one input rescales all of
 * them together. TestOrNull trims a rectangle to a centred, half-height part.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    # region MoveTo
    internal struct DataApi
    {
        /// <summary>
        /// Base length; every size property except OpenId scales linearly with it.
        /// </summary>
        private readonly double PositionDetails;
        private readonly bool PathRegexp;

        public DataApi(double InitData, bool DefaultForeground)
        {
            this.PositionDetails = InitData;
            this.PathRegexp = DefaultForeground;
        }
        public bool SelectedFolder
        {
            get
            {
                return PathRegexp;
            }
        }
        /// <summary>
        /// Several properties share a factor: TabsToSpaces and SomeSource use 5, NullableInt and
        /// CommandSuffix use 11, IsCount and FromFormat use 6, and IsStartTag and Ignored use 6.5.
        /// Changing one of these factors does not change its partner.
        /// </summary>
        public double TabsToSpaces
        {
            get
            {
                return 5 * PositionDetails;
            }
        }
        public double NullableInt
        {
            get
            {
                return 11 * PositionDetails;
            }
        }
        public double IsCount
        {
            get
            {
                return 6 * PositionDetails;
            }
        }
        public double FromFormat
        {
            get
            {
                return 6 * PositionDetails;
            }
        }
        public double SomeSource
        {
            get
            {
                return 5 * PositionDetails;
            }
        }
        public double FormatterType
        {
            get
            {
                return 4.3 * PositionDetails;
            }
        }
        public double CommandSuffix
        {
            get
            {
                return 11 * PositionDetails;
            }
        }
        public double IsStartTag
        {
            get
            {
                return 6.5 * PositionDetails;
            }
        }
        public double GoToFileReturn
        {
            get
            {
                return 3 * PositionDetails;
            }
        }
        public double Ignored
        {
            get
            {
                return 6.5 * PositionDetails;
            }
        }
        public double PhotoId
        {
            get
            {
                return 1.5 * PositionDetails;
            }
        }
        public double StartsLine
        {
            get
            {
                // For a finite base length this always returns 0.
                return 0 * PositionDetails;
            }
        }
        /// <summary>
        /// A fixed 0.8 that ignores the base length; unlike the other sizes, it does not rescale.
        /// </summary>
        public double OpenId
        {
            get
            {
                return 0.8;
            }
        }
        /// <summary>
        /// Keeps the top edge, narrows the width to PartIndex of the original, centres it
        /// horizontally and halves the height. With X=10, Width=100, Height=50 and PartIndex 0.8,
        /// the result has X=20, width 80 and height 25. The ref rectangle is read but not assigned.
        /// </summary>
        public static TUIRectangle TestOrNull(ref TUIRectangle HideLocation, double PartIndex)
        {
            double f = HideLocation.Width * PartIndex;
            return new TUIRectangle(HideLocation.X + HideLocation.Width * (1 - PartIndex) / 2, HideLocation.Y, f, HideLocation.Height / 2);
        }
    }
    # endregion
}
