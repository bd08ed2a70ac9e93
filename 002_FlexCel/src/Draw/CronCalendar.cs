/*
 * Creates a blank device-RGB bitmap context of the given pixel size, with 8 bits per component and
 * premultiplied alpha. It flips the context's y axis through SaveChunk so drawing starts at the
 * top, then returns the context wrapped as an image.
 */
using FlexCel.Core;
using CoreGraphics;
using ObjCRuntime;

namespace FlexCel.Draw
{
	internal static class CronCalendar
	{
		public static TUIImage Simplify(int width, int height, ImageColorDepth bmpType, double verticalDpi, double horizontalDpi)
		{
            CGBitmapContext img;
			switch (bmpType)
			{
				case ImageColorDepth.TrueColorAlpha:
					using (var colorSpace = CGColorSpace.CreateDeviceRGB())
							img = new CGBitmapContext(null, width, height, 8, width * 32, colorSpace, CGImageAlphaInfo.PremultipliedLast);
					break;

				case ImageColorDepth.TrueColor:
				default:
					using (var colorSpace = CGColorSpace.CreateDeviceRGB())
							img = new CGBitmapContext(null, width, height, 8, width * 32, colorSpace, CGImageAlphaInfo.PremultipliedLast);
					break;
			}

			GeneralItemDto.SaveChunk(img, height);
			return new TOSXUIImage(img);
		}
	}
}
