/*
 * Reads two fields from a raw record and provides static helpers for a running checksum: a table
 * built once, a byte-by-byte update and a writer for the checksum record. Every list-record
 * override raises an internal error.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ETagRequest : Shortie
	{
		internal uint DontCare;
		internal int TimeRemaining;

		public ETagRequest (byte[] SpaPackage1)
		{
			// Reads a 16-bit value at offset 14 and a 32-bit value at offset 16, so the array
			// needs at least 20 bytes.
			TimeRemaining = FlexCel.Core.LittleEndian.GetUInt16(SpaPackage1, 14);
			DontCare = (uint)FlexCel.Core.LittleEndian.GetUInt32(SpaPackage1, 16);
		}

		/// <summary>
		/// Each entry puts its index in the top byte, runs eight shift-and-xor steps, then keeps
		/// the low 16 bits.
		/// </summary>
		private static uint[] PartialCycle()
		{
			uint[] l1 = new uint[256];
			for (uint i = 0; i < l1.Length; i++)
			{
				uint j = i;
				j = j << 24;
				for (int k = 0; k < 8; k++)
				{
					if ((j & 0x80000000) != 0)
					{
						j = j << 1;
						j = j ^ 0x000000AF;
					}
					else
					{
						j = j << 1;
					}
				}
				l1[i] = j & 0x0000FFFF;
			}
			return l1;
		}

		/// <summary>
		/// For each byte, the top byte xored with the input picks a table entry, which is xored
		/// into the value shifted left by 8.
		/// </summary>
		internal static void ShortAndInt(byte[] ListItemValue, ref uint HandlerName)
		{
			foreach (byte b1 in ListItemValue)
			{
				uint actual = HandlerName >> 24;
				actual = actual ^ b1;
				HandlerName = HandlerName << 8;
				HandlerName = HandlerName ^ NewInfoCard[actual];
			}
		}

		internal static void CheckPoint(PlainStylizer Evening, int Orientation, uint BlockStack)
		{
			Evening.InitAttributes(2172, 2 * 10);
 		
			Evening.MakeUsingScope((ushort)2172);
			Evening.GetLastLine2(new byte[12], 12);
			Evening.MakeUsingScope((ushort)Orientation);
			
			Evening.ParseLong(BlockStack);
		}

		private static readonly uint[] NewInfoCard = PartialCycle();

		protected override Shortie MovePrevious(MvxImageCache TypeParsers)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return null;
		}

		internal override void GetIdAsync(PlainStylizer IsNonVariant, ProdTypeB HasEquals, int WhatsNearby)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}


		internal override int WhenLoop()
		{

			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}

		internal override int InvokeCompiler()
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}

		internal override int Collation
		{
			get
			{
                FlxMessages.ThrowException(FlxErr.ErrInternal);
				return -1;
			}
		}
	}
}
