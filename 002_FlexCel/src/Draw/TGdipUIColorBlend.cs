using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// Converts color blends between the renderers and GDI+.
	/// </summary>
	internal static class TGdipUIColorBlend
	{
		/// <summary>
		/// Converts to a GDI+ blend.
		/// </summary>
		internal static ColorBlend ToGdip(TUIColorBlend cb)
		{
			ColorBlend Result = new ColorBlend(cb.Count);
			for (int i = 0; i < cb.Count; i++)
			{
				Result.Positions[i] = (float)cb[i].Position;
				Result.Colors[i] = cb[i].Color;
			}
			return Result;
		}

		/// <summary>
		/// Returns a copy of the transform elements [m11, m12, m21, m22, dx, dy] of a GDI+ matrix.
		/// </summary>
		internal static double[] Elements(Matrix m)
		{
			float[] e = m.Elements;
			double[] Result = new double[e.Length];
			for (int i = 0; i < e.Length; i++) Result[i] = e[i];
			return Result;
		}
	}
}
