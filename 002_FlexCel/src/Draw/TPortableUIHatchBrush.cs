/*
 * Draws hatched fills for the UWP XAML backend by turning a hatch style and two colors into a 4x4
 * pixel tile and wrapping it in an ImageBrush. The style and colors are fixed at construction. The
 * native brush is built on the first Handle read, on the UI thread through WithType.Run, and is
 * reused for every later read.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using FlexCel.Core;

namespace FlexCel.Draw
{
    public class TPortableUIHatchBrush : TUIHatchBrush, DelayedEvents
    {
        #region Variables
        /// <summary>
        /// Cached native brush, null until Handle is first read; no member changes the style or
        /// colors, so it is never cleared.
        /// </summary>
        private Windows.UI.Xaml.Media.ImageBrush FBrushHandle;
        TUIHatchStyle FHatchStyle;
        TUIColor FForegroundColor;
        TUIColor FBackgroundColor;
        #endregion

        #region Constructors
        internal TPortableUIHatchBrush(TUIHatchStyle hatchStyle, TUIColor foreColor, TUIColor backColor)
        {
            FForegroundColor = foreColor;
            FBackgroundColor = backColor;
            FHatchStyle = hatchStyle;
        }

        #endregion

        #region Properties
        /// <summary>
        /// ForeGround color of the brush.
        /// </summary>
        public override TUIColor ForegroundColor
        {
            get { return FForegroundColor; }
        }

        /// <summary>
        /// Background color of the brush.
        /// </summary>
        public override TUIColor BackgroundColor
        {
            get { return FBackgroundColor; }
        }

        /// <summary>
        /// Hatch style of the brush.
        /// </summary>
        public override TUIHatchStyle HatchStyle
        {
            get { return FHatchStyle; }
        }
        #endregion

        public Brush Handle
        {
            get
            {
                // Both the bitmap and the ImageBrush are XAML objects, so they are created inside
                // WithType.Run, which runs the code on the UI dispatcher thread and waits for it
                // to finish.
                if (FBrushHandle == null) WithType.Run(() => FBrushHandle = new Windows.UI.Xaml.Media.ImageBrush() { ImageSource = CreateHatchBitmap(FHatchStyle, FForegroundColor, FBackgroundColor) });
                return FBrushHandle;
            }
        }

        /// <summary>
        /// Builds the pattern as 16 ARGB ints laid out row by row, four rows of four pixels, then
        /// copies them into a 4x4 WriteableBitmap.
        /// </summary>
        private static Windows.UI.Xaml.Media.ImageSource CreateHatchBitmap(TUIHatchStyle hatchStyle, TUIColor foreColor, TUIColor backColor)
        {
            int[] Local_Pixels;

            // Every pattern array uses only these two values, so b marks a background pixel and f
            // a foreground pixel; for example {f,b,b,b, ...} puts the foreground color in the
            // top-left corner.
            int b = backColor.ToArgb();
            int f = foreColor.ToArgb();

            switch (hatchStyle)
            {
                case TUIHatchStyle.Horizontal:
                    // Two foreground rows over two background rows, so once tiled the stripes
                    // repeat every four pixels with equal thickness.
                    Local_Pixels = new[]{f,f,f,f,
                        f,f,f,f,
                        b,b,b,b,
                        b,b,b,b};
                    break;

                case TUIHatchStyle.Vertical:
                    Local_Pixels = new[]{f,f,b,b,
                        f,f,b,b,
                        f,f,b,b,
                        f,f,b,b};
                    break;

                case TUIHatchStyle.Percent50:
                    // Alternating pixels in each row, shifted by one on the next row, give a
                    // checkerboard with eight foreground pixels out of sixteen.
                    Local_Pixels = new[]{f,b,f,b,
                        b,f,b,f,
                        f,b,f,b,
                        b,f,b,f};
                    break;
                case TUIHatchStyle.Percent75:
                    Local_Pixels = new[]{b,f,f,f,
                        f,f,b,f,
                        b,f,f,f,
                        f,f,b,f};
                    break;
                case TUIHatchStyle.Percent25:
                    Local_Pixels = new[]{f,b,b,b,
                        b,b,f,b,
                        f,b,b,b,
                        b,b,f,b};
                    break;
                // Uses the same tile as Horizontal, just as DarkVertical uses the same tile as
                // Vertical.
                case TUIHatchStyle.DarkHorizontal:
                    Local_Pixels = new[]{f,f,f,f,
                        f,f,f,f,
                        b,b,b,b,
                        b,b,b,b};
                    break;
                case TUIHatchStyle.DarkVertical:
                    Local_Pixels = new[]{f,f,b,b,
                        f,f,b,b,
                        f,f,b,b,
                        f,f,b,b};
                    break;
                case TUIHatchStyle.DarkUpwardDiagonal:
                    Local_Pixels = new[]{f,b,b,f,
                        b,b,f,f,
                        b,f,f,b,
                        f,f,b,b};
                    break;
                case TUIHatchStyle.DarkDownwardDiagonal:
                    Local_Pixels = new[]{f,f,b,b,
                        b,f,f,b,
                        b,b,f,f,
                        f,b,b,f};
                    break;
                case TUIHatchStyle.SmallCheckerBoard:
                    Local_Pixels = new[]{f,f,b,b,
                        f,f,b,b,
                        b,b,f,f,
                        b,b,f,f};
                    break;
                case TUIHatchStyle.Percent70:
                    Local_Pixels = new[]{f,f,f,b,
                        b,f,f,f,
                        f,f,f,b,
                        b,f,f,f};
                    break;
                case TUIHatchStyle.LightHorizontal:
                    Local_Pixels = new[]{f,f,f,f,
                        b,b,b,b,
                        b,b,b,b,
                        b,b,b,b};
                    break;
                case TUIHatchStyle.LightVertical:
                    Local_Pixels = new[]{f,b,b,b,
                        f,b,b,b,
                        f,b,b,b,
                        f,b,b,b};
                    break;
                case TUIHatchStyle.LightUpwardDiagonal:
                    // The foreground runs from the top-right pixel to the bottom-left one, so
                    // neighbouring tiles join into continuous diagonal lines.
                    Local_Pixels = new[]{b,b,b,f,
                        b,b,f,b,
                        b,f,b,b,
                        f,b,b,b};
                    break;
                case TUIHatchStyle.LightDownwardDiagonal:
                    Local_Pixels = new[]{f,b,b,b,
                        b,f,b,b,
                        b,b,f,b,
                        b,b,b,f};
                    break;
                case TUIHatchStyle.SmallGrid:
                    Local_Pixels = new[]{f,f,f,f,
                        f,b,b,b,
                        f,b,b,b,
                        f,b,b,b};
                    break;
                case TUIHatchStyle.Percent60:
                    Local_Pixels = new[]{f,b,b,b,
                        b,f,b,f,
                        b,b,f,b,
                        b,f,b,f};
                    break;
                case TUIHatchStyle.Percent10:
                    // Two foreground pixels out of sixteen, or 12.5% foreground, placed on
                    // different rows and columns.
                    Local_Pixels = new[]{f,b,b,b,
                        b,b,b,b,
                        b,b,f,b,
                        b,b,b,b};
                    break;
                case TUIHatchStyle.Percent05:
                    Local_Pixels = new[]{f,b,b,b,
                        b,b,b,b,
                        b,b,b,b,
                        b,b,b,b};
                    break;

                // Any style without its own case falls back to sixteen foreground pixels, which
                // fills as a solid foreground color.
                default:
                    Local_Pixels = new[]{f,f,f,f,
                        f,f,f,f,
                        f,f,f,f,
                        f,f,f,f};
                    break;
            }
            Windows.UI.Xaml.Media.Imaging.WriteableBitmap Local_bs = null;
            WithType.Run(() =>
            {
                // The bitmap holds exactly the 16 pixels written below; PixelBuffer exposes its
                // raw bytes as a stream that is written from the start.
                Local_bs = new Windows.UI.Xaml.Media.Imaging.WriteableBitmap(4, 4);
                using (Stream stream = Local_bs.PixelBuffer.AsStream())
                    foreach (var px in Local_Pixels)
                    {
                        // BitConverter returns the int's bytes in machine order; on little-endian
                        // hardware an ARGB value comes out as blue, green, red, alpha, matching
                        // the bitmap buffer's byte layout, so each pixel takes four bytes and the
                        // tile fills 64 bytes.
                        var Local_Pixel = BitConverter.GetBytes(px);
                        stream.Write(Local_Pixel, 0, Local_Pixel.Length);
                    }
            });
            return Local_bs;
        }
    }
}
