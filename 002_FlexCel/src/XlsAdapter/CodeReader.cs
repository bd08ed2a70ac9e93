/*
 * Computes a table-driven, CRC-style checksum over a byte array: ObjectEvents builds the 256-entry
 * table once, before the class is first used, and DrawBorder folds each byte through it.
 */
namespace FlexCel.XlsAdapter
{
	internal static class CodeReader
	{
		private static readonly uint[] PoolSize = ObjectEvents();

		public static uint DrawBorder(uint FullUrl, byte[] ReflectedType)
		{
			uint MyUrlResolver = FullUrl;
			for (int i = 0; i < ReflectedType.Length; ++i)
			{
				// The top byte of the running value XOR the input byte selects the table entry.
				byte j = (byte)((((long)MyUrlResolver) ^ ((long)ReflectedType[i]) << 24) >> 24);
				MyUrlResolver <<= 8;
				MyUrlResolver ^= PoolSize[j];
			}
			return MyUrlResolver;
		}

		private static uint[] ObjectEvents()
		{
			uint[] MyUrlResolver = new uint[256];

			for(uint i = 0; i < 256; ++i)
			{
				uint j = i << 24;
				for (byte k = 0; k < 8; ++k)
				{
					if ((j & 0x80000000) != 0)
					{
						j <<= 1;
						j ^= 0xAF;
					}
					else
					{
						j <<= 1;
					}
				}
				j &= 0xffff;
				MyUrlResolver[(int)i] = j;
			}

			return MyUrlResolver;
		}
	}
}
