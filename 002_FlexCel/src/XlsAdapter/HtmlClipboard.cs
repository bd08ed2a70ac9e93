/*
 * Names three consecutive integer values, 0 to 2, in a small enum.
 */
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal enum HtmlClipboard
	{
		EXPLICIT = 0,
		ReadOnlyS = 1,
		OpBytes = 2
    }
}
