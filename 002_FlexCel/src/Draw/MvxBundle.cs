/*
 * Stores gradient stops as parallel arrays of Android color ints (TheSource) and positions
 * (ConcatString). They are filled from two colors or from a TUIColorBlend, and can be converted
 * back to a TUIColorBlend.
 */
using FlexCel.Core;
using Android.Graphics;

namespace FlexCel.Draw
{
    struct MvxBundle
    {
        public int[] TheSource;
		public float[] ConcatString;

		/// <summary>
		/// Builds a two-stop gradient with stops at positions 0 and 1.
		/// </summary>
		public void PerformCopy(TUIColor color1, TUIColor color2)
		{
			ConcatString = new float[2];
			ConcatString[0] = 0;
			ConcatString[1] = 1;

			TheSource = new int[2];
			TheSource[0] = (int)(Color)color1;
			TheSource[1] = (int)(Color)color2;
		}

		/// <summary>
		/// With invert, stops are read in reverse and each position p becomes 1-p, so positions
		/// stay ascending: 0, 0.3, 1 become 0, 0.7, 1, with the colors reversed.
		/// </summary>
		public TUIColorBlend EnqueueSend(bool invert)
		{
			TUIColorBlend result = new TUIColorBlend(ConcatString.Length);
			for (int i = 0; i < result.Count; i++)
			{
				int j = invert ? result.Count - 1 - i : i;
				result[i] = new TUIGradientStop(GetPosition(ConcatString[j], invert), (TUIColor)new Color(TheSource[j]));
			}
			return result;
		}

		public void FormValue(TUIColorBlend blend, bool invert)
		{
			ConcatString = new float[blend.Count];
			TheSource = new int[blend.Count];
			for (int i = 0; i < blend.Count; i++)
			{
				int j = invert ? blend.Count - 1 - i : i;
				TheSource[i] = (int)(Color)blend[j].Color;
				ConcatString[i] = GetPosition(blend[j].Position, invert);
			}
		}

		private static float GetPosition(double position, bool invert)
		{
			return invert ? (float)(1 - position) : (float)position;
		}

	}
}
