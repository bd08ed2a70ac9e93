/*
 * Holds a path string, three integers, a flag and three reference values. The constructor copies
 * its arguments into these fields unchanged.
 */
using FlexCel;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class XrdsStrings
	{
		internal string SampleDataPath;
		internal int InvLogMax;
		internal int InvalidHandle;
		internal int AllEscaped;
		/// <summary>
		/// Not taken from the constructor; it always starts false.
		/// </summary>
		internal bool HeadOfTf;

		internal UrlEndpoints ContentMode;
		internal OptionalAssign PropertyValue;
		internal FieldSpec MdFamANDAssem;

		internal XrdsStrings(string NotAString, int ImageSize, int SpanColor, int BackTitle, UrlEndpoints Capabilities, OptionalAssign NullableEnum, FieldSpec SubtypeId)
		{
			SampleDataPath = NotAString;

			InvLogMax = ImageSize;
			InvalidHandle = SpanColor;
			AllEscaped = BackTitle;
			HeadOfTf = false;
			ContentMode = Capabilities;
			PropertyValue = NullableEnum;
			MdFamANDAssem = SubtypeId;
		}

	}

}
