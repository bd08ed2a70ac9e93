/*
 * Holds one method, LastIndexOf, whose body is empty and does nothing.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal static class TypeParser
	{
		public static void LastIndexOf(byte[] Data, Action2 Canvas)
		{
		}
	}
}
