/*
 * Bit masks sharing one integer: PrintDupVar covers the low 16 bits, Values the next four bits,
 * and each other member is one single bit.
 */
namespace FlexCel.Pdf
{
	internal enum RouterNode
	{
		PrintDupVar = 0x0000FFFF,
		InnerBinder = 0x01000000,
		RootProperty = 0x02000000,
		MessageLength = 0x04000000,
		YieldBreak = 0x08000000,
		AllModifiers = 0x10000000,
		Albatross = 0x20000000,
		ReloadTimer = 0x00080000,
		Running = 0x00040000,
		LBrace = 0x00020000,
		LessEqual = 0x00010000,
		Values = 0x000F0000,
	}
}
