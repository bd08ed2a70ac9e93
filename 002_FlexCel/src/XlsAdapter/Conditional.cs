/*
 * Adds nothing of its own; construction passes every argument straight to TagsSample.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Conditional : TagsSample
	{
		internal Conditional(int MyVersion, byte[] Data, ResolveResult XlsxFonts): base(MyVersion, Data, XlsxFonts)
		{
		}
	}
}
