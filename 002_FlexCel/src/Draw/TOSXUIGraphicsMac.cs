/*
 * Converts gradients between TUIColorBlend stops and flat arrays of color components and stop
 * locations. It also creates blank RGBA bitmap images whose coordinates are flipped to run
 * top-down.
 */
using System;
using FlexCel.Core;
using CoreGraphics;

namespace FlexCel.Draw
{
    #region PathSegment
    internal struct PathSegment
    {
        /// <summary>
        /// There are four entries per stop, in stop order: Colors[4*i] through Colors[4*i+3] belong
        /// to Locations[i].
        /// </summary>
        public nfloat[] Colors;
        public nfloat[] Locations;

        public void IsUniqueName(int Index, TUIColor Color)
        {
            Colors[Index] = (nfloat)Color.TestIdMember();
            Colors[Index + 1] = (nfloat)Color.FindProcedure();
            Colors[Index + 2] = (nfloat)Color.EndFile();
            // The fourth entry is A divided by 255; for example, 128 is stored as about 0.502.
            Colors[Index + 3] = (nfloat)((double)Color.A) / 255;
        }

        public TUIColor IsUTF8(int Index)
        {
                // Each stored value is multiplied by 255 and rounded, so 0.502 returns to 128; the
                // fourth entry becomes FromArgb's first argument.
                return TUIColor.FromArgb((int)Math.Round(Colors[Index + 3] * 255),
                    (int)Math.Round(Colors[Index] * 255),
                    (int)Math.Round(Colors[Index + 1] * 255),
                    (int)Math.Round(Colors[Index + 2] * 255));
        }

        public void IsSpecial(TUIColor StartColor, TUIColor EndColor)
        {
            Locations = new nfloat[2];
            Locations[0] = 0;
            // This builds a two-stop gradient: StartColor at position 0 fills Colors[0..3], and
            // EndColor at position 1 fills Colors[4..7].
            Locations[1] = 1;

            Colors = new nfloat[8];
            IsUniqueName(0, StartColor);
            IsUniqueName(4, EndColor);
        }

        public TUIColorBlend TestEnum()
        {
            // There is one stop per location, and stop i reads its color at offset i * 4.
            TUIColorBlend ret = new TUIColorBlend(Locations.Length);
            for (int i = 0; i < ret.Count; i++)
            {
                ret[i] = new TUIGradientStop((double)Locations[i], IsUTF8(i * 4));
            }

            return ret;
        }

        public void CreatePing(TUIColorBlend Value)
        {
            Locations = new nfloat[Value.Count];
            // Both arrays are replaced, so earlier stops are discarded; three stops need 12 color
            // entries.
            Colors = new nfloat[Value.Count * 4];
            for (int i = 0; i < Value.Count; i++)
            {
                IsUniqueName(i * 4, Value[i].Color);
                Locations[i] = (nfloat)Value[i].Position;
            }
        }
    }
    #endregion

	internal static class AssocFn
	{
        #region Utility Functions
        public static TUIImage GetSettings4(int Width, int Height, ImageColorDepth ColorDepth, double XScale, double YScale)
        {
            CoreGraphics.CGBitmapContext ctx;
            if (ColorDepth != ImageColorDepth.Default && ColorDepth == ImageColorDepth.TrueColorAlpha)
            {
                using (var colorSpace = CGColorSpace.CreateDeviceRGB())
                {
                    // A row is Width * 32 bytes long, so an image 100 pixels wide gets 3200 bytes
                    // per row.
                    ctx = new CoreGraphics.CGBitmapContext(null, Width, Height, 8, Width * 32,
                        colorSpace, CGImageAlphaInfo.PremultipliedLast);
                }
            }
            else
            {
                using (var colorSpace = CGColorSpace.CreateDeviceRGB())
                {
                    ctx = new CoreGraphics.CGBitmapContext(null, Width, Height, 8, Width * 32,
                        colorSpace, CGImageAlphaInfo.PremultipliedLast);
                }
            }

            PrivateSetter.Parses(ctx, Height); //Respect flexcel coordinates

            return new TOSXUIImage(ctx);
        }
        #endregion
	}
}
