using System;

namespace FlexCel.Pdf
{
	// The part of TFontFileIndex that Output1 lists the tokens through.
	internal partial class TFontFileIndex
	{
		/// <summary>
		/// All the values of an enum type, in the order of their values.
		/// </summary>
		internal static Array GetEnumValues(Type enumType)
		{
			return Enum.GetValues(enumType);
		}
	}
}
