/*
 * Extension methods giving an SKRect's height (bottom minus top) and width (right minus left).
 */
using SkiaSharp;

namespace FlexCel.Draw
{
	static class QueryBlock
	{
		internal static float GetPayload(this SKRect rect)
		{
			return rect.Bottom - rect.Top;
		}

		internal static float GetValue1(this SKRect rect)
		{
			return rect.Right - rect.Left;
		}
	}
}
