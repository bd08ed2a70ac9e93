/*
 * Enum of explicit hexadecimal codes, not listed in numeric order.
 */
using FlexCel.Core;
using FlexCel.Render;


namespace FlexCel.Pdf
{
	internal enum RecordedOutput
	{
		Mapper = 0x200C,
		/// <summary>
		/// Implicitly Mapper plus one, 0x200D.
		/// </summary>
		DataReader,
		TextLine = 0x179A,
		Mappers = 0x17B6,
		JobBlockTime = 0x17C6,
		Female = 0x17C1,
		IsExpanded = 0x17D2
	}
}
