using FlexCel.Core;

namespace FlexCel.Draw
{
    /// <summary>
    /// Defines an object that is used to draw lines and curves.
    /// </summary>
    public class TPortableUIPen : TUIPen
    {
        #region Variables
        private double FWidth;
        private TUIDashStyle FDashStyle;
        private TUIColor FColor;
        private Windows.UI.Xaml.Media.SolidColorBrush FPenHandle;
        private TLineCap FStartCap;
        private TLineJoin FLineJoin;
        double FMiterLimit;
        private TLineArrow FHeadArrow;
        private TLineArrow FEndArrow;
        #endregion

        #region Constructors

        internal TPortableUIPen(TUIColor aColor, double aWidth)
        {
            FColor = aColor;
            FWidth = aWidth;
            FDashStyle = TUIDashStyle.Solid;
            FStartCap = TLineCap.Flat;
            FLineJoin = TLineJoin.Miter;
            // -1 means no miter limit has been set.
            FMiterLimit = -1;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The color of the pen.
        /// </summary>
        public override TUIColor Color
        {
            get { return FColor; }
            set
            {
                FColor = value;
                // Resetting the cached brush makes the next NativeHandle call rebuild it with the
                // new value.
                FPenHandle = null;
            }
        }

        /// <summary>
        /// The width of the pen. If 0 it will be rendered as a 1 pixel wide pen.
        /// </summary>
        public override double Width
        {
            get { return FWidth; }
            set
            {
                FWidth = value;
                FPenHandle = null;
            }
        }

        /// <summary>
        /// Dash type of the pen.
        /// </summary>
        public override TUIDashStyle DashStyle
        {
            get { return FDashStyle; }
            set
            {
                FDashStyle = value;
                FPenHandle = null;
            }
        }

        /// <summary>
        /// Line cap at the start of the pen.
        /// </summary>
        public override TLineCap LineCap
        {
            get { return FStartCap; }
            set
            {
                // Cap, join, miter limit and arrows do not reset the cached brush; they are only
                // stored here.
                FStartCap = value;
            }
        }

        /// <summary>
        /// Style for the linejoins of the pen.
        /// </summary>
        public override TLineJoin LineJoin
        {
            get { return FLineJoin; }
            set
            {
                FLineJoin = value;
            }
        }

        /// <summary>
        /// Miter limit for the pen.
        /// </summary>
        public override double MiterLimit
        {
            get { return FMiterLimit; }
            set 
            {
                FMiterLimit = value;
            }
        }

        /// <summary>
        /// Arrow at the start of the pen.
        /// </summary>
        public override TLineArrow HeadArrow
        {
            get
            {
                return FHeadArrow;
            }
            set
            {
                FHeadArrow = value;
            }
        }

        /// <summary>
        /// Arrow at the end of the pen.
        /// </summary>

        public override TLineArrow TailArrow
        {
            get
            {
                return FEndArrow;
            }
            set
            {
                FEndArrow = value;
            }
        }
        #endregion

        #region Internal
        /// <summary>
        /// Only the color is used for the native brush; width and dash style are kept in this
        /// object, not in the brush.
        /// </summary>
        internal Windows.UI.Xaml.Media.Brush NativeHandle
        {
            get
            {
                if (FPenHandle == null) WithType.Run(() => FPenHandle = new Windows.UI.Xaml.Media.SolidColorBrush((Windows.UI.Color)FColor));
                return FPenHandle;
            }
        }

        #endregion
    }
}
