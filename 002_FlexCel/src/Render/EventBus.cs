/*
 * Holds a base length and a flag, and derives fixed multiples of that length from them, plus a
 * helper that shrinks a rectangle about its horizontal center.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct EventBus
    {
        /// <summary>
        /// Base length that every scaled property multiplies; for example 2 gives 10 from the 5x
        /// properties and 22 from the 11x ones.
        /// </summary>
        readonly double StartDate;
        readonly bool ValueOf;
        public EventBus(double BreakToken, bool IsFixed)
        {
            StartDate = BreakToken;
            ValueOf = IsFixed;
        }

        public bool TargetIdentity { get { return ValueOf; } }

        public double LogOnMode { get { return 5 * StartDate; } }
        public double ModelResult { get { return 11 * StartDate; } }
        public double LastTag { get { return 6 * StartDate; } }
        public double KeepRule { get { return 6 * StartDate; } }
        public double UsedNamespaces { get { return 5 * StartDate; } }
        public double IsInDesignTool { get { return 4.3 * StartDate; } }
        public double ResourceId { get { return 11 * StartDate; } }
        public double HasStackTrace { get { return 6.5 * StartDate; } }
        public double IsIndexer { get { return 3 * StartDate; } }
        public double Template { get { return 6.5 * StartDate; } }
        public double OpenConnection { get { return 1.5 * StartDate; } }
        public double ServiceManager { get { return 0 * StartDate; } }
        /// <summary>
        /// Unlike the others, this is a fixed 0.8 that does not scale with the base length.
        /// </summary>
        public double LoadPalette { get { return 0.8; } }

        public static TUIRectangle FromYaml(ref TUIRectangle BindableWidth, double HandlesClause)
        {
            // Keeps the top edge and the top half of the height, scales the width by the factor
            // and centers it: width 100 at X 0 with factor 0.8 gives X 10 and width 80.
            double x1Layout = BindableWidth.Width * HandlesClause;

            return new TUIRectangle(
                BindableWidth.X + BindableWidth.Width * (1 - HandlesClause) / 2, BindableWidth.Y,
                x1Layout, BindableWidth.Height / 2);
        }
    }
}
