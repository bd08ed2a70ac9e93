/*
 * Five-member enum with implicit values zero through four.
 */
using FlexCel.Render;

namespace FlexCel.Report
{
	internal enum GlowData
	{
		FullPathName,
		EventFilter,
		AlphaLower,
		LiteralInteger,
		HTBOTTOM
	}
}
