/*
 * Holds a private helper that linearly interpolates two colors channel by channel, alpha included.
 */
using FlexCel.Core;

namespace FlexCel.Draw
{
	
	internal static class BindingType
	{
		
		/// <summary>
		/// The byte cast truncates, so ratio 0.5 between 0 and 255 gives 127.
		/// </summary>
		private static TUIColor BlendColors(TUIColor color1, TUIColor color2, double ratio)
		{
			return TUIColor.FromArgb(
				(byte)(color1.A + (color2.A - color1.A) * ratio),
				(byte)(color1.R + (color2.R - color1.R) * ratio),
				(byte)(color1.G + (color2.G - color1.G) * ratio),
				(byte)(color1.B + (color2.B - color1.B) * ratio)
				);
		}
	}
}
