/*
 * Copies payload bytes into a stream. When a flag is off, it can first skip a 22-byte header that
 * starts with a fixed marker, or write a rebuilt header. The header takes four 16-bit values from
 * the source and an XOR checksum from FromYaml. The byte at offset 32 then decides whether the
 * data from offset 34 is copied raw or passed through FatalException.GetETag.
 */
using System;
using System.IO;

namespace FlexCel.XlsAdapter
{
	static internal class ScrollBox
	{
		 internal static void CreateTableOk(byte[] ByteValue, System.IO.Stream FillText, bool OpCounters) 
		{
			int c = 0;

			if (!OpCounters) 
			{
				// The header is skipped only when the first four bytes, read little-endian, match
				// the marker. Otherwise decoding starts at offset 0.
				if ( ByteValue.Length > 4 && (UInt32)Core.LittleEndian.GetUInt32(ByteValue,0) == 0x9AC6CDD7 )
				{
					c += 22;
				}
			}


			using (Core.FatalException li = new FlexCel.Core.FatalException())
				li.GetIsCollapsed(ByteValue, c, FillText);
		}


		
		internal static ushort FromYaml(byte[] Occupied)
		{
			ushort ax = 0;
			// The bound Length - 2 leaves out the last two bytes. For a 6-byte array, only the
			// words at offsets 0 and 2 are XORed.
			for (int li = 0; li < Occupied.Length - 2; li += 2)
			{
                ax = (ushort)(ax ^ BitConverter.ToUInt16(Occupied, li));
			}
			return ax;
		}


		internal static void GetBaseMethod(byte[] ReplayFrom, int PreviousUrl, System.IO.Stream PresetValues, bool ObjectIdType) 
		{

			if (!ObjectIdType) 
			{
				ExecuteMethod li_Header = new ExecuteMethod();
				li_Header.RefNum = 0x9AC6CDD7;
				try
				{
					// The four values are read at PreviousUrl + 4, +8, +12 and +16, each 4 bytes
					// apart.
					li_Header.HasCookies = BitConverter.ToInt16(ReplayFrom, PreviousUrl + 4);
				}
				catch (OverflowException)
				{
					li_Header.HasCookies = 0;
				}

				try
				{
					li_Header.ForeachToken = BitConverter.ToInt16(ReplayFrom, PreviousUrl + 4 + 4);
				}
				catch (OverflowException)
				{
					li_Header.ForeachToken = 0;
				}

				try
				{
					li_Header.TcpPort = BitConverter.ToInt16(ReplayFrom, PreviousUrl + 4 + 8);
				}
				catch (OverflowException)
				{
					li_Header.TcpPort = 4095;
				}

				try
				{
					li_Header.ValueDouble = BitConverter.ToInt16(ReplayFrom, PreviousUrl + 4 + 12);
				}
				catch (OverflowException)
				{
					li_Header.ValueDouble = 4095;
				}

				li_Header.Uppercase = 96;

				// The checksum is computed after every header field is assigned and before the
				// header bytes are written.
				li_Header.CanTimeout = FromYaml(li_Header.HasSymbols);

				PresetValues.Write(li_Header.HasSymbols, 0, li_Header.HasSymbols.Length);
			}

			// A zero flag byte routes the data through GetETag. Any other value copies every byte
			// from PreviousUrl + 34 to the end unchanged.
			if (ReplayFrom[PreviousUrl + 32] == 0)
			{
				using (Core.FatalException li = new FlexCel.Core.FatalException())
					li.GetETag(ReplayFrom, PreviousUrl + 34, PresetValues);
			} 
			else 
			{
				PresetValues.Write(ReplayFrom, PreviousUrl + 34, ReplayFrom.Length - PreviousUrl - 34);
			}
		}
	}
}
