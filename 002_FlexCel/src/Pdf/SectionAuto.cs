/*
 * Forwards a keyword to Vector.GetPattern, which appends it with its fixed suffix to the stream.
 */
using FlexCel.Pdf;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	[SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
	internal static class SectionAuto
	{
		public static void PopAndAppend(ExitKind stream, string keyWord)
		{
			Vector.GetPattern(stream, keyWord);
		}
	}
}
