/*
 * Extension helpers returning an SKRect's height (Bottom minus Top) and width (Right minus Left).
 */
using SkiaSharp;

namespace FlexCel.Draw
{
	static class ComHelper
	{
		internal static float LogLevelTest(this SKRect rect)
		{
			return rect.Bottom - rect.Top;
		}

		internal static float RevertToSelf(this SKRect rect)
		{
			return rect.Right - rect.Left;
		}


	}
}
