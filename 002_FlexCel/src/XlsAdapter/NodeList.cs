/*
 * Turns either a linked chain of AcmeResponse items or an encoded string into an array of byte
 * records. Each record starts with a 4-byte header: a type value, then the payload length. A
 * string longer than one 8223-byte record is split across several records. GetListOfTags passes
 * each record's header and payload to a RenderStatus, and CorObjectValue totals their sizes.
 */
using System;

using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Report;
using System.Security;
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
	internal class NodeList
	{
		private const int MaxBufferSize = 8223;

		private readonly byte[][] Records;

		internal NodeList(AcmeResponse listRequest)
		{
			// The first pass walks IsInString only to count nodes so the array can be sized; the
			// second pass then fills it.
			ToplevelBlock len = listRequest;

			int j = 0;
			len = listRequest;
			while (len != null)
			{
				j += 1;
				len = len.IsInString;
			}

			Records = new byte[j][];

			int i = 0;
			len = listRequest;
			while (len != null)
			{
				// Window becomes the record type and TextConvert the payload.
				Records[i] = CreateRecord(len.Window, len.TextConvert);

				i += 1;
				len = len.IsInString;
			}
		}

		private static byte[] CreateRecord(int hDataType, byte[] InHeader)
		{
			byte[] aBuffer = new byte[InHeader.Length + 4];
			MergeResult.EditColor(aBuffer, 0, hDataType);
			MergeResult.EditColor(aBuffer, 2, aBuffer.Length - 4);

			System.Array.Copy(InHeader, 0, aBuffer, 4, InHeader.Length);

			return aBuffer;
		}

		internal NodeList(string currentLine)
		{
			var cfg = new MemberProps(ArrayQuantity.NextOther, currentLine.ToString(), (TRTFRun[])null, false);

			// The first 4 bytes are left free for the header, so Normal writes the encoded data
			// from offset 4.
			byte[] data = new byte[cfg.IsReplica() + 4];
			cfg.Normal(data, 4);

			int UserMsgQuery = MaxBufferSize;
			int numNodes = 1;
			// Each later record adds 8218 bytes. For example, a data length of 10000 goes past
			// 8223 once, so 8223+8218=16441 and numNodes is 2.
			while (UserMsgQuery < data.Length)
			{
				UserMsgQuery += MaxBufferSize - 5;
				numNodes += 1;
			}

			Records = new byte[numNodes][];
			if (numNodes == 1)
			{
				Records[0] = data;

				MergeResult.EditColor(Records[0], 0, 519);
				MergeResult.EditColor(Records[0], 2, Records[0].Length - 4);
			}
			else
			{
				Records[0] = new byte[MaxBufferSize];
				MergeResult.EditColor(Records[0], 0, 519);
				MergeResult.EditColor(Records[0], 2, Records[0].Length - 4);
				Array.Copy(data, 4, Records[0], 4, MaxBufferSize - 4);

				UserMsgQuery = MaxBufferSize;
				int n = 1;
				while (UserMsgQuery < data.Length)
				{
					// A continuation record repeats data[6] after its header, then copies the next
					// slice of data. Its size is capped at MaxBufferSize.
					Records[n] = new byte[Math.Min(MaxBufferSize, data.Length - UserMsgQuery + 4 + 1)];
					MergeResult.EditColor(Records[n], 0, 0x003c);
					MergeResult.EditColor(Records[n], 2, Records[n].Length - 4);
					Records[n][4] = data[6];
					Array.Copy(data, UserMsgQuery, Records[n], 4 + 1, Records[n].Length - 4 - 1);

					UserMsgQuery += MaxBufferSize - 5;
					n += 1;
				}
			}
		}

		internal void GetListOfTags(RenderStatus finder)
		{
			for (int i = 0; i < Records.Length; i += 1)
			{
				byte[] buff = Records[i];
				// The header is read back as two little-endian 16-bit values: the type and the
				// payload length.
				finder.ParseComment((ushort)(buff[0] + (buff[1] << 8)), (ushort)(buff[2] + (buff[3] << 8)));
				finder.IsLockOwner(buff, 4, buff.Length - 4);
			}
		}

		internal void SaveEditText(BackingField stream)
		{
			// Only a list with exactly one record is written here. Any other list returns without
			// writing anything.
			if (Records.Length != 1)
				return;

			stream.ShowEmailList(7);
			byte[] buff = Records[0];
			string path;
			long cSize;
			ThingService.RegisterCache(true, buff, 4, false, 0, out path, out cSize);
			stream.GetStructInfo(path);
		}

		internal int CorObjectValue
		{
			get
			{
				// The total includes each record's 4-byte header.
				int size = 0;
				for (int i = 0; i < Records.Length; i += 1)
					size += Records[i].Length;

				return size;
			}
		}
	}
}
