/*
 * Three-member enum with implicit values zero, one and two.
 */
using FlexCel.Core;


namespace FlexCel.Render
{
	internal enum WValue
	{
		Finder,
		EndOfFile,
		AllowOneLine
	}
}
