/*
 * Enum with two explicit hexadecimal values, ETXBUFFER above VaryByType.
 */
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.Pdf
{
	internal enum CommentType
	{
		VaryByType = 0x1780,
		ETXBUFFER = 0x17DF
	}

}
