/*
 * Tracks the byte offset of every PDF object by 1-based object id and writes the cross-reference
 * section, either as a classic text table (SetModifiers) or as a cross-reference stream
 * (TestMySql65). Ids are reserved first with a placeholder of -1 and are filled in later by
 * ResolveCurrent or Publish. Both writers throw an internal error if any entry is still negative,
 * so every reserved object must be written before the xref. The stream form encodes each entry as
 * a type byte, a big-endian field and an index byte, with optional compression. MapReduceCount and
 * FuncBuilder are small holders for a size/offset pair and a memory buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal class MetaDataImport : DifferentItem2
	{
		private List<DefaultRules> Offsets;
		private long XRefOffset;

		internal MetaDataImport()
		{
			Offsets = new List<DefaultRules>();
		}

		/// <summary>
		/// Reserves the next object id. An id equals the list position plus one, so the first call
		/// returns 1.
		/// </summary>
		internal int GetTypeSpec()
		{
			Offsets.Add(new DefaultRules(-1L));
			return Offsets.Count;
		}

		/// <summary>
		/// Reserves count consecutive ids and returns the first one, or -1 when count &lt;= 0.
		/// Example: with 3 ids already taken, YieldReturn(2) adds ids 4 and 5 and returns 4.
		/// </summary>
		internal int YieldReturn(int count)
		{
			if (count <= 0) return -1;
			int first = Offsets.Count;
			for (int i = 0; i < count; i++)
			{
				Offsets.Add(new DefaultRules(-1L));
			}
			return first + 1;
		}

		internal void ResolveCurrent(int objectId, JsonArray dataStream)
		{
			// Records the stream's current position as the object's offset. objectId must already
			// have been reserved, or the index is out of range.
			Offsets[objectId - 1] = new DefaultRules(dataStream.OAuthVersion);
		}

		internal void Publish(int objectId, int streamObjectId, int index)
		{
			// Stores streamObjectId, and index truncated to a byte, in place of a file offset.
			Offsets[objectId - 1] = new DefaultRules((long)streamObjectId, (byte)index);
		}

		public long DesiredXPos
		{
			get { return XRefOffset; }
		}

		public int Hierarchical
		{
			get { return Offsets.Count; }
		}

		internal void SetModifiers(JsonArray dataStream)
		{
			// The position is captured before anything is written, so DesiredXPos points at the
			// start of the table.
			XRefOffset = dataStream.OAuthVersion;
			string entrySuffix = " 00000 n ";
			CaptureNode.ObjectParse(dataStream, CustomPolicy.GetLine(TPdfToken.XRef));
			// The count is Offsets.Count + 1 because object 0, the free-list head written next, is
			// not held in Offsets.
			CaptureNode.ObjectParse(dataStream, "0 " + (Offsets.Count + 1).ToString(CultureInfo.InvariantCulture));
			int count = Offsets.Count;
			CaptureNode.ObjectParse(dataStream, "0000000000 65535 f ");
			for (int i = 0; i < count; i++)
			{
				if (Offsets[i].XmlModeStack < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
				// Each entry is a 10-digit zero-padded offset. Example: 1234 gives "0000001234
				// 00000 n ".
				CaptureNode.ObjectParse(dataStream, Offsets[i].XmlModeStack.ToString("0000000000", CultureInfo.InvariantCulture) + entrySuffix);
			}
		}

		internal void TestMySql65(JsonArray dataStream, bool compress, int rootId, int infoId, string documentId)
		{
			XRefOffset = dataStream.OAuthVersion;
			// The xref stream is itself an object, so its id is reserved before the field width
			// and data are computed, which puts it in its own table.
			int objectId = GetTypeSpec();
			MySpecificDto.StoreKey(this, dataStream, objectId);
			RegexReader.FindType(dataStream);
			RegexReader.TestMapIdField(dataStream, TPdfToken.TypeName, TPdfToken.XRefName);
			WritePrepares.RSeqCountWorks(dataStream, this, 1, rootId, infoId, documentId);
			int fieldSize = GetOffsetFieldSize();
			// The W array declares each entry as 1 type byte, fieldSize bytes for the field and 1
			// index byte, which matches the layout GetUncompressedData and GetCompressedData
			// produce.
			RegexReader.EventEntry(dataStream, TPdfToken.WName, CustomPolicy.GetLine(TPdfToken.OpenArray) + "1 " + fieldSize.ToString(CultureInfo.InvariantCulture) + " 1" + CustomPolicy.GetLine(TPdfToken.CloseArray));
			byte[] data = GetStreamData(compress, fieldSize);
			RegexReader.IsTimeIncluded(dataStream, TPdfToken.LengthName, data.Length);
			if (compress) PlaceGeoJson.CallInGuard(dataStream);
			RegexReader.DefineConstant(dataStream);
			PlaceGeoJson.InputWithGuid(dataStream);
			// XrdsUrl is cleared only while the raw entry bytes are written. The finally block
			// restores it even if writing throws.
			bool savedState = dataStream.XrdsUrl;
			try
			{
				dataStream.XrdsUrl = false;
				dataStream.GetToken(data);
			}
			finally
			{
				dataStream.XrdsUrl = savedState;
			}
			PlaceGeoJson.OpenMethod(dataStream);
			MySpecificDto.NeedsDummy(dataStream);
			WritePrepares.PushComments(dataStream, this);
		}

		private int GetOffsetFieldSize()
		{
			// Takes the width from the last entry whose BeginNodeDict is false. If there is no
			// such entry, or the list is empty, the width is 2.
			for (int i = Offsets.Count - 1; i >= 0; i--)
			{
				if (!Offsets[i].BeginNodeDict) return GetBytesNeeded(Offsets[i].XmlModeStack);
			}
			return 2;
		}

		private int GetBytesNeeded(long value)
		{
			// Example: 70000 is not below 65535 but is below 4294967295, so it needs 4 bytes.
			if (value < 65535L) return 2;
			if (value < 4294967295L) return 4;
			return 8;
		}

		private byte[] GetStreamData(bool compress, int fieldSize)
		{
			if (compress) return GetCompressedData(fieldSize);
			return GetUncompressedData(fieldSize);
		}

		private byte[] GetUncompressedData(int fieldSize)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// The first fieldSize + 2 zero bytes form the entry for object 0, which Offsets
				// does not hold.
				for (int i = 0; i < fieldSize + 2; i++)
				{
					ms.WriteByte(0);
				}

				for (int i = 0, count = Offsets.Count; i < count; i++)
				{
					if (Offsets[i].XmlModeStack < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
					// Type 2 marks BeginNodeDict entries and type 1 all others. Example with
					// fieldSize 2 and a value of 300: the bytes are 1, 0x01, 0x2C, then the
					// UIntLogTable byte.
					if (Offsets[i].BeginNodeDict) ms.WriteByte(2); else ms.WriteByte(1);
					ms.Write(ToBigEndian(Offsets[i].XmlModeStack, fieldSize), 0, fieldSize);
					ms.WriteByte(Offsets[i].UIntLogTable);
				}
				return ms.ToArray();
			}
		}

		private byte[] GetCompressedData(int fieldSize)
		{
			// These one-byte buffers are reused for the type and index bytes of every entry.
			byte[] indexByte = new byte[1];
			byte[] uncompressedType = new byte[1];
			uncompressedType[0] = 1;
			byte[] compressedType = new byte[1];
			compressedType[0] = 2;

			using (UrlFixture compressor = new UrlFixture())
			{
				using (MemoryStream ms = new MemoryStream())
				{
					compressor.EndComment();
					int count = Offsets.Count;
					// Writes the same layout as GetUncompressedData, but through the compressor.
					// ms is read only after compressor.TestJSMode(ms) has run.
					compressor.EatException(new byte[fieldSize + 2], 0, ms);
					for (int i = 0; i < count; i++)
					{
						if (Offsets[i].XmlModeStack < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
						if (Offsets[i].BeginNodeDict) compressor.WriteObjectID(compressedType, 0, 1, ms);
						else compressor.WriteObjectID(uncompressedType, 0, 1, ms);
						compressor.WriteObjectID(ToBigEndian(Offsets[i].XmlModeStack, fieldSize), 0, fieldSize, ms);
						indexByte[0] = Offsets[i].UIntLogTable;
						compressor.WriteObjectID(indexByte, 0, 1, ms);
					}
					compressor.TestJSMode(ms);
					return ms.ToArray();
				}
			}
		}

		/// <summary>
		/// Writes the low size bytes of value, most significant first; any higher bytes are
		/// dropped. Example: 300 with size 2 gives 0x01, 0x2C.
		/// </summary>
		private byte[] ToBigEndian(long value, int size)
		{
			byte[] result = new byte[size];
			for (int i = 0; i < size; i++)
			{
				result[size - i - 1] = (byte)(value >> (i * 8));
			}
			return result;
		}
	}

	internal struct MapReduceCount
	{
		public readonly int TextWithId;
		public readonly Int64 ResizeCursorH;

		public MapReduceCount(int size, Int64 offset)
		{
			TextWithId = size;
			ResizeCursorH = offset;
		}
	}

	/// <summary>
	/// Owns a MemoryStream. NotEqual reports its current length and Dispose closes it.
	/// </summary>
	internal class FuncBuilder : IDisposable
	{
		private MemoryStream bufStream;

		internal FuncBuilder()
		{
			bufStream = new MemoryStream();
		}

		internal MemoryStream TrueBool
		{
			get { return bufStream; }
		}

		internal long NotEqual
		{
			get { return bufStream.Length; }
		}

		#region IDisposable Members

		public void Dispose()
		{
			bufStream.Close();
			GC.SuppressFinalize(this);
		}
		#endregion
	}

}
