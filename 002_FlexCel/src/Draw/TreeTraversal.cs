/*
 * Holds gradient colors and stop positions as parallel Skia arrays and converts them to and from a
 * TUIColorBlend. Reversing flips stop order and mirrors each position p to 1 - p.
 */
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw
{
    internal struct TreeTraversal
	{
		public SKColor[] colorsMono;
		public float[] blendPositionsMono;


		/// <summary>
		/// Two-stop gradient: color1 at 0 and color2 at 1.
		/// </summary>
		public void BuildResultEx(TUIColor color1, TUIColor color2)
		{
			blendPositionsMono = new[] {  0f , 1f };
			colorsMono = new SKColor[] {  color1,  color2 };
		}

		public TUIColorBlend ExecuteInLock(bool reverse)
		{
			TUIColorBlend aGradientBlend = new TUIColorBlend(this.blendPositionsMono.Length);
			for (int i = 0; i < aGradientBlend.Count; i++)
			{
				// With reverse and 3 stops, i = 0 reads index 2, so a stop at 0.25 ends up last at
				// 0.75.
				var indexUsed = reverse ? aGradientBlend.Count - 1 - i : i;
				aGradientBlend[i] = new TUIGradientStop(Position(this.blendPositionsMono[indexUsed], reverse),
					this.colorsMono[indexUsed]);
			}
			return aGradientBlend;
		}

		public void ZeroInZeroOut(TUIColorBlend aColorBlend, bool reverse)
		{
			this.blendPositionsMono = new float[aColorBlend.Count];
			this.colorsMono = new SKColor[aColorBlend.Count];
			for (int i = 0; i < aColorBlend.Count; i++)
			{
				var indexUsed = reverse ? aColorBlend.Count - 1 - i : i;
				this.colorsMono[i] = aColorBlend[indexUsed].Color;
				this.blendPositionsMono[i] = Position(aColorBlend[indexUsed].Position, reverse);
			}
		}

		static float Position(double pos, bool reverse)
		{
			if (reverse) return (float)(1 - pos);
			else return (float)pos;
		}
	}
}
