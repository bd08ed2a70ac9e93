/*
 * Table-driven CRC over a byte array, seeded by the caller's value, with the table built once into
 * a static field; an empty buffer returns the seed.
 */
namespace FlexCel.XlsAdapter
{
	internal static class ActionFilter
	{
		public static uint NewBrowser(uint initialCrc, byte[] buffer)
		{
			uint crc = initialCrc;
			for (int i = 0; i < buffer.Length; i++)
			{
				// Shift binds before XOR, so the byte cast yields crc's top byte XOR the input
				// byte.
				byte index = (byte)(((long)crc ^ (long)buffer[i] << 24) >> 24);
				crc = crc << 8;
				crc ^= CrcTable[index];
			}

			return crc;
		}

		private static readonly uint[] CrcTable = CreateCrcTable();

		private static uint[] CreateCrcTable()
		{
			uint[] crcTable = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint crcReg = i << 24;
				for (byte j = 0; j < 8; j++)
				{
					if ((crcReg & 0x80000000) != 0)
					{
						crcReg = crcReg << 1;
						crcReg ^= 0xAF;
					}
					else
					{
						crcReg = crcReg << 1;
					}
				}
				crcReg &= 0xFFFF;
				crcTable[i] = crcReg;
			}
			return crcTable;
		}
	}
}
