/*
 * Canvas helpers: one pushes a save and then scales from 72-per-inch points to the given dpi; the
 * other copies point arrays into Skia points.
 */
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw
{
	static class CommitDecision
	{
		public static void TestInsert(SKCanvas overlayCanvas, double dpi)
		{
			overlayCanvas.Save();
			overlayCanvas.Scale((float)(dpi / 72), (float)(dpi / 72));
		}

		public static SKPoint[] GetLine(TPointF[] line)
		{
			SKPoint[] p = new SKPoint[line.Length];
			for (int i = 0; i < line.Length; i++)
			{
				p[i] = new SKPoint((float)line[i].X, (float)line[i].Y);
			}
			return p;
		}
	}
}
