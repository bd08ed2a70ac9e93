/*
 * Declares the static GetHypothesis method, which takes a byte array and an IFlxGraphics.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal static class OrderTotal
	{
		public static void GetHypothesis(byte[] Warnings, IFlxGraphics ViewportHeight)
		{
		}
	}
}
