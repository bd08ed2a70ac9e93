/*
 * Holds gradient stops as parallel arrays of positions (VanityUri) and packed colour ints
 * (ComparisonFunc), and converts them to and from TUIColorBlend, optionally mirrored.
 */
using Android.Graphics;
using FlexCel.Core;

namespace FlexCel.Draw
{
	internal struct UserNullable
	{
		public int[] ComparisonFunc;
		public float[] VanityUri;

		public void CtorNullUri(TUIColor color1, TUIColor color2)
		{
			// The two-colour form puts color1 at position 0 and color2 at position 1.
			VanityUri = new float[2];
			VanityUri[0] = 0;
			VanityUri[1] = 1;

			ComparisonFunc = new int[2];
			ComparisonFunc[0] = (Android.Graphics.Color)color1; 
			ComparisonFunc[1] = (Android.Graphics.Color)color2;
		}

		public TUIColorBlend AssertInstance(bool reversed)
		{
			var iCb = new TUIColorBlend(VanityUri.Length);

			for (int i = 0; i < iCb.Count; i++)
			{
				// When reversed, stops are read back to front and each position is mirrored; e.g.
				// red at 0.2 and blue at 1.0 become blue at 0 and red at 0.8.
				int index = reversed ? iCb.Count - 1 - i : i;
				iCb[i] = new TUIGradientStop(AdjustPosition(VanityUri[index], reversed), (TUIColor) new Android.Graphics.Color(ComparisonFunc[index]));
			}
			return iCb;
		}

		public void ReadResource(TUIColorBlend blend, bool reversed)
		{
			VanityUri = new float[blend.Count];
			ComparisonFunc = new int[blend.Count];
			for (int i = 0; i < blend.Count; i++)
			{	
				int index = reversed ? blend.Count - 1 - i : i;
				ComparisonFunc[i] = (Android.Graphics.Color)blend[index].Color;
				VanityUri[i] = AdjustPosition(blend[index].Position, reversed);

			}
		}

		private static float AdjustPosition(double v, bool reversed)
		{
			if (reversed)
				return (float)(1 - v);

			return (float)v;
		}
	}
}
