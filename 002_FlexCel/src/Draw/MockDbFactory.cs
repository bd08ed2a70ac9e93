using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
#if (MONOTOUCH)
using FlexCel.MonoTouch;
#endif
using FlexCel.Core;

namespace FlexCel.Draw
{
    internal static class MockDbFactory
	{
        private static TUIColor InterpolateColor(TUIColor fromColor, TUIColor toColor, double fraction)
        {
            return TUIColor.FromArgb((byte)(fromColor.R + (toColor.R - fromColor.R) * fraction), (byte)(fromColor.G + (toColor.G - fromColor.G) * fraction), (byte)(fromColor.B + (toColor.B - fromColor.B) * fraction));
        }
        #region Blends
        public static TUIColorBlend ResolveGetter(Blend blend, TUIColor startColor, TUIColor endColor)
        {
            TUIColorBlend ret = new TUIColorBlend(Math.Max(blend.Factors.Length, 2));
            double factor = 0;
            double position = 0;

            for (int i = 0; i < ret.Count; i++)
            {
                if (blend.Factors.Length > 1 && i < blend.Factors.Length)
                    factor = blend.Factors[i];
                if (blend.Positions.Length > 1 && i < blend.Positions.Length)
                    position = blend.Positions[i];

                ret[i] = new TUIGradientStop(position, InterpolateColor(startColor, endColor, factor));

                factor = 1;
                position = 1;
            }
            return ret;
        } 
        #endregion
    }
}
