/*
 * Wraps a fixed solid color as a UWP XAML SolidColorBrush, created once on the UI thread the first
 * time Handle is read.
 */
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using FlexCel.Core;

namespace FlexCel.Draw
{
    public class TPortableUISolidBrush : TUISolidBrush, DelayedEvents
    {
        #region Variables
        TUIColor FColor;
        private Windows.UI.Xaml.Media.SolidColorBrush FBrushHandle;
        #endregion

        #region Constructors
        internal TPortableUISolidBrush(TUIColor color)
        {
            FColor = color;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The color of the Brush.
        /// </summary>
        public override TUIColor Color
        {
            get { return FColor; }
        }
        #endregion

        #region Internal
        public Brush Handle
        {
            get
            {
                // The color cannot change after construction, so the cached brush never needs
                // rebuilding; the cast converts TUIColor to a Windows.UI.Color.
                if (FBrushHandle == null) WithType.Run(() => FBrushHandle = new Windows.UI.Xaml.Media.SolidColorBrush((Windows.UI.Color)FColor));
                return FBrushHandle;
            }
        }
        #endregion
    }
}
