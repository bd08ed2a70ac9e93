/*
 * Holds settings shared while a chart is laid out: client bounds, label options, font height,
 * orientation, line options and value bounds. Clone gives a copy that other code can change
 * without touching two of the original's option objects.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Render
{
    internal class MsSqlDialect : ICloneable
    {
        internal TUIRectangle ClientBounds;
        internal TDataLabel GlobalNumberOptions;
        internal double DefaultFontHeight;
        internal bool IsVertical;
        internal ChartLineOptions LineOptions;
        internal ComposedCast PatchProcedure;
        internal MyIdSerializer OperationState;
        internal double UpperBounds;
        internal double LowerBounds;
        internal TPointF ValueIndex;
        internal TypedValue LocalObj;
        internal TypedValue ReadMessages;

        /// <summary>
        /// PatchProcedure and OperationState start at fixed values; every other field not set here
        /// keeps its default (null, 0 or false).
        /// </summary>
        internal MsSqlDialect(TUIRectangle clientBounds, TDataLabel GlobalNumberOptions, double defaultFontHeight)
        {
            this.ClientBounds = clientBounds;
            this.GlobalNumberOptions = GlobalNumberOptions;
            this.DefaultFontHeight = defaultFontHeight;
            this.PatchProcedure = ComposedCast.ReadingMode;
            this.OperationState = MyIdSerializer.Counts;
        }

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone copies every field as it stands, so reference-typed fields still
            // point to the same objects. Only GlobalNumberOptions and LineOptions are then
            // replaced by the result of their own Clone.
            MsSqlDialect sv = (MsSqlDialect)this.MemberwiseClone();
            if (GlobalNumberOptions != null) sv.GlobalNumberOptions = (TDataLabel)GlobalNumberOptions.Clone();
            if (LineOptions != null) sv.LineOptions = (ChartLineOptions)LineOptions.Clone();
            return sv;
        }

        #endregion
    }
}
