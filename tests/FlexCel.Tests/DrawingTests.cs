using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class DrawingTests
	{
		[Fact]
		public void ShapeBoundsAreNormalizedAndCombined()
		{
			// Shadows and flips give rectangles with a negative size; the renderer makes them
			// positive before it adds them to the bounds of a shape.
			TUIRectangle r = TUIRectangle.FromLTRB(10, 20, 6, 30);
			r.MakePositive();
			Assert.Equal(new TUIRectangle(6, 20, 4, 10), r);
			Assert.Equal(TUIRectangle.FromLTRB(0, 0, 10, 30), TUIRectangle.Union(r, new TUIRectangle(0, 0, 1, 1)));
			Assert.Equal(new TUIRectangle(5, 18, 6, 14), TUIRectangle.Inflate(r, 1, 2));
			Assert.Equal(new TUIRectangle(7, 25, 3, 5), r.Intersect(new TUIRectangle(7, 25, 100, 100)));
			Assert.Equal(TUIRectangle.Empty, r.Intersect(new TUIRectangle(50, 50, 1, 1)));
			// A label that only touches the chart is outside it.
			Assert.True(r.FullyOutside(new TUIRectangle(10, 20, 5, 5)));
			Assert.False(r.FullyOutside(new TUIRectangle(9, 29, 5, 5)));
		}

		[Fact]
		public void NoColorStaysNoColorThroughGdiPlus()
		{
			Color gdip = TUIColor.Empty;
			Assert.True(gdip.IsEmpty);
			Assert.True(((TUIColor)gdip).IsEmpty);
			// Transparent black is a color, not the absence of one.
			TUIColor transparent = TUIColor.FromArgb(0, 0, 0, 0);
			Assert.False(transparent.IsEmpty);
			Assert.NotEqual(TUIColor.Empty, transparent);

			TUIColor c = TUIColor.FromArgb(10, 20, 30);
			Assert.Equal(unchecked((int)0xFF0A141E), c.ToArgb());
			Assert.Equal(c, (TUIColor)(Color)c);
			Assert.Throws<ArgumentOutOfRangeException>(() => TUIColor.FromArgb(256, 0, 0));
		}

		[Fact]
		public void ImagesAreLoadedConvertedAndSaved()
		{
			byte[] png;
			using (Bitmap bmp = new Bitmap(4, 2, PixelFormat.Format32bppArgb))
			{
				for (int x = 0; x < 4; x++)
				{
					bmp.SetPixel(x, 0, Color.FromArgb(250, 220, 220));
					bmp.SetPixel(x, 1, Color.FromArgb(30, 30, 140));
				}
				using (MemoryStream ms = new MemoryStream())
				{
					bmp.Save(ms, ImageFormat.Png);
					png = ms.ToArray();
				}
			}

			using (TUIImage img = TUIImage.FromStream(new MemoryStream(png)))
			{
				Assert.Equal(TXlsImgType.Png, img.RawFormat);
				Assert.False(img.IsMetafile);
				Assert.Equal(4, img.Width);

				using (TUIImage bw = img.ConvertToBiLevel())
				using (MemoryStream saved = new MemoryStream())
				{
					Assert.Equal(TXlsImgType.Png, bw.Save(saved, TXlsImgType.Png));
					saved.Position = 0;
					using (Bitmap back = new Bitmap(saved))
					{
						// The pale row is brighter than middle gray, the dark blue one darker.
						Assert.Equal(Color.White.ToArgb(), back.GetPixel(0, 0).ToArgb());
						Assert.Equal(Color.Black.ToArgb(), back.GetPixel(0, 1).ToArgb());
					}
				}
			}
		}
	}
}
