using Windows.UI;
using FlexCel.Core;

namespace FlexCel.Draw
{
    /// <summary>
    /// Path gradient approximated by a horizontal linear gradient from center color to surround
    /// color; center point and shape do not affect the native brush.
    /// </summary>
    public class TPortableUIPathGradientBrush : TUIPathGradientBrush, DelayedEvents
    {
        Windows.UI.Xaml.Media.LinearGradientBrush gradientBrush;
        /// <summary>
        /// Null until CenterColor, SurroundColor or InterpolationColors is set, so Handle throws if
        /// read before that.
        /// </summary>
        TUIColorBlend FInterpolationColors;
        TUIRectangle FRect;
        TUIColor FCenterColor;
        TUIColor FSurroundColor;
        TPointF FCenterPoint;
        bool FIsRectangular;

        internal TPortableUIPathGradientBrush(bool aIsRectangular, TUIRectangle aRect, TPointF aCenterPoint)
        {
            FRect = aRect;
            FIsRectangular = aIsRectangular;
            FCenterPoint = aCenterPoint;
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
            // Always the identity matrix: scale 1, no skew, no offset.
            get { return new double[] { 1, 0, 0, 1, 0, 0 }; }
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
        /// Indicates the shape of the boundary path for this PathGradientBrush.
        /// </summary>
        public override bool IsRectangular
        {
            get { return FIsRectangular; }
        }

        /// <summary>
        /// The CenterPoint property.  
        /// </summary>
        public override TPointF CenterPoint
        {
            get { return FCenterPoint; }
        }

        /// <summary>
        /// Gets or sets the color at the center of the TUIPathGradientBrush object.
        /// </summary>
        public override TUIColor CenterColor
        {
            get { return FCenterColor; }
            set
            {
                FCenterColor = value;
                gradientBrush = null;

                // Setting either color rebuilds a two-stop blend, replacing any custom
                // InterpolationColors set before.
                FInterpolationColors = new TUIColorBlend(2);
                FInterpolationColors[0] = new TUIGradientStop(0, FCenterColor);
                FInterpolationColors[1] = new TUIGradientStop(1, FSurroundColor);
            }
        }

        /// <summary>
        /// Gets or sets the color surrounding the TUIPathGradientBrush object.
        /// </summary>
        public override TUIColor SurroundColor
        {
            get { return FSurroundColor; }
            set
            {
                FSurroundColor = value;
                gradientBrush = null;

                FInterpolationColors = new TUIColorBlend(2);
                FInterpolationColors[0] = new TUIGradientStop(0, FCenterColor);
                FInterpolationColors[1] = new TUIGradientStop(1, FSurroundColor);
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
                // Angle 0 gives a left-to-right gradient with the center color at offset 0.
                if (gradientBrush == null) WithType.Run(() => gradientBrush = new Windows.UI.Xaml.Media.LinearGradientBrush(GetGradientStopCollection(), 0));
                return gradientBrush;
            }
        }

        private Windows.UI.Xaml.Media.GradientStopCollection GetGradientStopCollection()
        {
            var Local_Result = new Windows.UI.Xaml.Media.GradientStopCollection();
            for (int i = 0; i < FInterpolationColors.Count; i++)
            {
                var Local_Item = FInterpolationColors[i];
                Local_Result.Add(new Windows.UI.Xaml.Media.GradientStop() { Color = (Windows.UI.Color)Local_Item.Color, Offset = Local_Item.Position });
            }
            return Local_Result;
        }


        #endregion
    }
}
