/*
 * Names five consecutive codes from 0 to 4, stored as ushort, not int.
 */
#pragma warning disable 109

namespace FlexCel.Pdf
{
	enum SqlCeColumn : ushort
	{
		Partition = 0x0000,
		Softness = 0x0001,
		StartLocation = 0x0002,
		DefAttribute = 0x0003,
		Connecting = 0x0004,
	} ; // SqlCeColumn
} // namespace FlexCel.Pdf
