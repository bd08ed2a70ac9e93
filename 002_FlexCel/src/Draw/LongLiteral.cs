using Windows.UI.Xaml; 
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using FlexCel.Core;


namespace FlexCel.Draw
{
    internal class LongLiteral : HttpRoute
    {
        private Canvas FCanvas;

        internal LongLiteral(double resolution, TUISmoothingMode smoothingMode, bool option, TUIInterpolationMode interpolationMode, TUIColor backgroundColor, int pixelWidth, int pixelHeight)
        {
            WithType.Run(() =>
            {
                // The canvas is sized in points. Example: 960 pixels at a resolution of 96 give
                // 960 * 72 / 96 = 720. A resolution of zero gives an infinite size.
                FCanvas = new Canvas
                {
                    Background = backgroundColor.IsEmpty ? null : new SolidColorBrush((Windows.UI.Color)backgroundColor),
                    Width = pixelWidth * 72.0 / resolution,
                    Height = pixelHeight * 72.0 / resolution
                };
            });
        }

        internal override DbiDbgHdr GetIndexOf()
        {
            return new DifferentItem2(FCanvas);
        }

        internal override TUIGraphics FindAndModify()
        {
            return new TPortableUIGraphics(FCanvas);
        }

        internal override TUIImage Dependencies()
        {
            // Renders the canvas to PNG and wraps the result as an image. This blocks until it
            // finishes.
            return TPortableUIImage.AppendToLog(FCanvas);
        }

        internal override TUISmoothingMode Values4
        {
            get
            {
                // Always reports AntiAlias, and values that are set are ignored.
                return TUISmoothingMode.AntiAlias;
            }
            set
            {
            }
        }
    }

    /// <summary>
    /// Provides a portable way to create image-related platform objects.
    /// </summary>
    static public class PortableBitmapConstructor
    {
        #region Draw APIs

        /// <summary>
        /// Creates a new bitmap and assigns a handle to it.
        /// </summary>
        /// <param name="width">Width of the bitmap in pixels.</param>
        /// <param name="height">Height of the bitmap in pixels.</param>
        /// <returns>The new bitmap.</returns>
        public static WriteableBitmap CreateBitmap(int width, int height)
        {
            return CreateBitmap(width, height, ImageColorDepth.TrueColorAlpha, FlxConsts.Normals, FlxConsts.Normals);
        }

        /// <summary>
        /// Creates a new bitmap and assigns a handle to it.
        /// </summary>
        /// <param name="width">Width of the bitmap in pixels.</param>
        /// <param name="height">Height of the bitmap in pixels.</param>
        /// <returns>The new bitmap.</returns>
        public static WriteableBitmap CreateBitmap(int width, int height, ImageColorDepth aPixelFormat, double hres, double vres)
		{
			// Sizes of zero or less are raised to 1, because a bitmap needs at least one pixel on
			// each side. The pixel format and resolution arguments are ignored.
			if (width <= 0) width = 1;
			if (height <= 0) height = 1;

			return new WriteableBitmap(width, height);			
		}

        #endregion
    }
}
