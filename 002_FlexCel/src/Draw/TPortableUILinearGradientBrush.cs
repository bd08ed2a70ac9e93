/*
 * Wraps a linear gradient for the UWP XAML backend. It keeps the stops, angle and rectangle in
 * portable form and builds the native LinearGradientBrush from them lazily. Handle creates the
 * brush on the UI thread and caches it. Setting InterpolationColors drops the cache, so the next
 * Handle read rebuilds the brush from the new stops.
 */
using Windows.UI;
using FlexCel.Core;

namespace FlexCel.Draw
{
    public class TPortableUILinearGradientBrush : TUILinearGradientBrush, DelayedEvents
    {
        Windows.UI.Xaml.Media.LinearGradientBrush gradientBrush;
        TUIColorBlend FInterpolationColors;
        double FAngle;
        readonly bool FIsAngleScalable;
        TUIRectangle FRect;

        internal TPortableUILinearGradientBrush(TUIRectangle aRectangle, TUIColor aColor1, TUIColor aColor2, double aAngle, bool isAngleScalable)
        {
            FRect = aRectangle;
            // A new brush starts as a two-stop blend, with aColor1 at position 0 and aColor2 at
            // position 1.
            FInterpolationColors = new TUIColorBlend(2);
            FInterpolationColors[0] = new TUIGradientStop(0, aColor1);
            FInterpolationColors[1] = new TUIGradientStop(1, aColor2);
            FAngle = aAngle;
            FIsAngleScalable = isAngleScalable;
        }

        /// <summary>
        /// Area of the texture as a TUIRectangle.
        /// </summary>
        public override TUIRectangle Rectangle
        {
            get { return FRect; }
        }

        /// <summary>
        /// The transform matrix for the texture (if any).
        /// </summary>
        public override double[] TransformElements
        {
            get
            {
                // Computed on every read from the rectangle, angle and scaling flag; the result is
                // not cached.
                return TUILinearGradientBrush.CalculateTransformElements(FRect, FAngle, FIsAngleScalable);
            }
        }


        /// <summary>
        /// Gets or sets an interpolation pattern along a gradient line.
        /// </summary>
        public override TUIColorBlend InterpolationColors
        {
            get { return FInterpolationColors; }
            set
            {
                FInterpolationColors = value;
                gradientBrush = null;
            }
        }

        /// <summary>
        /// Makes this gradient an inverse of the original by switching the starting and ending gradient values.
        /// </summary>
        public override void InvertBlend()
        {
        }

        #region Internal
        public Windows.UI.Xaml.Media.Brush Handle
        {
            get
            {
                // The XAML constructor takes the stop collection and an angle in degrees; it runs
                // on the UI thread through WithType.Run.
                if (gradientBrush == null) WithType.Run(() => gradientBrush = new Windows.UI.Xaml.Media.LinearGradientBrush(GetGradientStopCollection(), FAngle));
                return gradientBrush;
            }
        }

        private Windows.UI.Xaml.Media.GradientStopCollection GetGradientStopCollection()
        {
            var Local_Result = new Windows.UI.Xaml.Media.GradientStopCollection();
            for (int i = 0; i < FInterpolationColors.Count; i++)
            {
                var Local_Item = FInterpolationColors[i];
                // Each portable stop maps to one XAML stop, with its color converted by an
                // explicit cast and its position used as the offset, so order and count match the
                // blend.
                Local_Result.Add(new Windows.UI.Xaml.Media.GradientStop() { Color = (Windows.UI.Color)Local_Item.Color, Offset = Local_Item.Position });
            }
            return Local_Result;
        }


        #endregion
    }
}
