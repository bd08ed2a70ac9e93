/*
 * Holds a gradient as two parallel arrays, one of float stop positions and one of packed Android
 * color ints. The arrays are filled either from two end colors or from a color blend, and can be
 * turned back into a blend.
 */
using FlexCel.Core;
using Android.Graphics;

namespace FlexCel.Draw
{
	internal struct HslColor
	{
		public int[] i4ff3e9f3060f4d02ae7f7e661cf91d6f;
		public float[] rf1d746a720774c37b77a9e4f63fd5ce8;

		public void GetPacks(TUIColor minColor, TUIColor maxColor)
		{
			// Two stops: the min color at position 0 and the max color at position 1.
			rf1d746a720774c37b77a9e4f63fd5ce8 = new float[] { 0.0f, 1.0f };
			i4ff3e9f3060f4d02ae7f7e661cf91d6f = new int[]{(int)(Android.Graphics.Color)minColor, (int)(Android.Graphics.Color)maxColor};
		}

		public TUIColorBlend TupleSelect()
		{
			// Both setters keep the two arrays the same length, so indexing colors by the
			// positions count stays in range.
			TUIColorBlend cb = new TUIColorBlend(rf1d746a720774c37b77a9e4f63fd5ce8.Length);
			for (int i = 0; i < cb.Count; i++)
				cb[i] = new TUIGradientStop(rf1d746a720774c37b77a9e4f63fd5ce8[i], (TUIColor)new Android.Graphics.Color(i4ff3e9f3060f4d02ae7f7e661cf91d6f[i]));

			return cb;
		}

		public void LineDown1(TUIColorBlend value)
		{
			rf1d746a720774c37b77a9e4f63fd5ce8 = new float[value.Count];
			i4ff3e9f3060f4d02ae7f7e661cf91d6f = new int[value.Count];
			for (int i = 0; i < value.Count; i++)
			{ i4ff3e9f3060f4d02ae7f7e661cf91d6f[i] = (int)(Android.Graphics.Color)value[i].Color; rf1d746a720774c37b77a9e4f63fd5ce8[i] = (float)value[i].Position; }
		}
	}
}
