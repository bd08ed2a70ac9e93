/*
 * Writes the start of a PDF file: a version header picked from the requested version, a fixed byte
 * sequence, then a header comment token.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591 //Missing xml comments.

namespace FlexCel.Pdf
{
	internal static class OperatorCast
	{
		internal static void IsFloat(Widget1 MethodCount, TPdfVersion ReadOnlyProp)
		{
			// Greeting forces the 1.7 header; versions other than 1.6 or 1.7 fall back to 1.4.
			if (MethodCount.Greeting || ReadOnlyProp == TPdfVersion.v17)
				TextNode.TestInc(MethodCount, TPdfTokens.GetString(TPdfToken.Header17)); //Pdf 1.7
			else if (ReadOnlyProp == TPdfVersion.v16)
				TextNode.TestInc(MethodCount, TPdfTokens.GetString(TPdfToken.Header16)); //Pdf 1.6
			else
				TextNode.TestInc(MethodCount, TPdfTokens.GetString(TPdfToken.Header14)); //Pdf 1.4

			Byte[] b = new byte[] {0x25, 0xE0, 0xE1, 0xE8, 0xE9, 0x0A, 0x25};
			MethodCount.GetNames(b);
			LeafEnumerate.VisitChoice(MethodCount, TPdfTokens.GetString(TPdfToken.HeaderComment));
		}
	}
}
#pragma warning restore 1591 //Missing xml comments.
