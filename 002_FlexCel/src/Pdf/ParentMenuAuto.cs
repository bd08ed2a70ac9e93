/*
 * Struct with two internal int fields, both zero in a default instance.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
	internal struct ParentMenuAuto
	{
		internal int Contacts;
		internal int HexChars;
	}

}
