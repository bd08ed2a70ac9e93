using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Character sets of fonts, with their Windows codes.
	/// </summary>
	public enum TFontCharSet : byte
	{
		ANSI = 0,

		DEFAULT = 1,

		SYMBOL = 2,

		MAC = 77,

		SHIFTJIS = 128,

		HANGUL = 129,

		JOHAB = 130,

		GB2312 = 134,

		CHINESEBIG5 = 136,

		GREEK = 161,

		TURKISH = 162,

		VIETNAMESE = 163,

		HEBREW = 177,

		ARABIC = 178,

		BALTIC = 186,

		RUSSIAN = 204,

		THAI = 222,

		EASTEUROPE = 238,

		OEM = 255
	}
}
