/*
 * Adapts drawing to Core Graphics, whose origin is at the bottom left. These helpers flip or scale
 * a context's y axis and turn colors into component arrays or CGColor values. TOSXGradientData
 * keeps gradient stops as flat RGBA component arrays with matching locations.
 */
using System;
using CoreGraphics;
using FlexCel.Core;
using ObjCRuntime;

namespace FlexCel.Draw
{
	internal static class GeneralItemDto
	{
		#region  Safe code
		/// <summary>
		/// Moves the origin to pageHeight and scales both axes by pixelsPerPoint / 72, with y
		/// negated; pixelsPerPoint 144 gives a factor of 2.
		/// </summary>
		public static void TestContains(CGContext g, nfloat pageHeight, double pixelsPerPoint)
		{
			g.SaveState();
			g.TranslateCTM(0, pageHeight);
			g.ScaleCTM((nfloat)(pixelsPerPoint / 72d), (nfloat)(-pixelsPerPoint / 72d));
		}
		
		public static void SaveChunk(CGContext g, nfloat pageHeight)
		{
			g.SaveState();
			g.TranslateCTM(0,pageHeight);
			g.ScaleCTM(1, -1);
		}
		
		public static nfloat[] IsUnbound(TUIColor c)
		{
			return new nfloat[] {(nfloat)c.WriteLeb128(), (nfloat)c.OneWay(), (nfloat)c.HeaderCulture(), (nfloat)c.A / 255f};
		}
		
		public static CGColor CreateIsTrue(TUIColor c)
		{
			return new CGColor((nfloat)c.WriteLeb128(), (nfloat)c.OneWay(), (nfloat)c.HeaderCulture(), (nfloat)c.A / 255f);
		}
		
		/// <summary>
		/// Mirrors the y axis around the current transform's y0 so the image is not drawn upside
		/// down; the rectangle's Y becomes y0 - Y and its height turns negative, and RestoreState
		/// then drops the flip.
		/// </summary>
		public static void ArrayULong(CGContext cgContext, TUIRectangle imageRectangle, CGImage img)
		{
			cgContext.SaveState();
			var ctm = cgContext.GetCTM();
			cgContext.TranslateCTM(0, ctm.y0);
			cgContext.ScaleCTM(1.0F,-1.0F);
			var rect = imageRectangle;
			rect.Y = ctm.y0 - rect.Y;
			rect.Height = -rect.Height;
			cgContext.DrawImage((CGRect)rect, img);
			cgContext.RestoreState();
		}
		#endregion
	}

	/// <summary>
	/// Stop i owns Components[i*4] to Components[i*4+3] and Locations[i] holds its position. Init
	/// and FromColorBlend both build Components four times as long as Locations.
	/// </summary>
	internal struct TOSXGradientData
	{
		public nfloat[] Components;
		public nfloat[] Locations;

		public void SetColor(int index, TUIColor color)
		{
			Components[index] = (nfloat)color.WriteLeb128();
			Components[index + 1] = (nfloat)color.OneWay();
			Components[index + 2] = (nfloat)color.HeaderCulture();
			Components[index + 3] = (nfloat)(color.A / 255d);
		}

		/// <summary>
		/// index is the offset of the stop's first component. Each value is scaled back by 255 and
		/// rounded, so an alpha stored as 128/255 returns 128.
		/// </summary>
		public TUIColor GetColor(int index)
		{
			return TUIColor.FromArgb(
				(int)Math.Round((double)(Components[index + 3] * 255)),
				(int)Math.Round((double)(Components[index] * 255)),
				(int)Math.Round((double)(Components[index + 1] * 255)),
				(int)Math.Round((double)(Components[index + 2] * 255)));
		}

		public void Init(TUIColor startColor, TUIColor endColor)
		{
			Locations = new nfloat[] { 0, 1 };
			Components = new nfloat[8];
			SetColor(0, startColor);
			SetColor(4, endColor);
		}

		public TUIColorBlend ToColorBlend()
		{
			TUIColorBlend result = new TUIColorBlend(Locations.Length);
			for (int i = 0; i < result.Count; i++)
			{
				result[i] = new TUIGradientStop((double)Locations[i], GetColor(i * 4));
			}
			return result;
		}

		public void FromColorBlend(TUIColorBlend blend)
		{
			Locations = new nfloat[blend.Count];
			Components = new nfloat[blend.Count * 4];
			for (int i = 0; i < blend.Count; i++)
			{
				SetColor(i * 4, blend[i].Color);
				Locations[i] = (nfloat)blend[i].Position;
			}
		}
	}
}
