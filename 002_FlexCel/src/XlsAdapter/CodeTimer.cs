/*
 * Writes a record with id 85 that holds one value clamped to 0..255. StructureMap writes it as the
 * record's only 2-byte word. DeSerialize writes a TPxlStream marker byte and a zero word, then the
 * value shifted into the high byte, then another zero word.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class CodeTimer: TWordRecordWriter
	{
			internal static void StructureMap(IXlsStreamWriter writer, int value)
			{
				if (value > 255) {value = 255;};
				if (value < 0) {value = 0;};
			writer.MakeVariable(85, (ushort)2);
			writer.ExpandNodes((ushort) value);
			}

			internal static void DeSerialize(TPxlStream target, int value)
			{
			target.WriteByte(85);
			target.WriteUInt16(0);
			if (value > 255) {value = 255;};
			if (value < 0) {value = 0;};
			// The shift puts the clamped value in the high byte; for example, 300 clamps to 255
			// and is written as 65280.
			target.WriteUInt16((ushort)(value << 8));
			target.WriteUInt16((ushort)0);
			}
	}
}
