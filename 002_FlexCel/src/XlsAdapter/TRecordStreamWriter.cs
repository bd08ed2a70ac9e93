using System;
using System.IO;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Writes xls records straight to a stream, with no compound file around them and no encryption: the
	/// record writer that XlsFile uses to build the byte image of a workbook's records. Values are written
	/// little endian, as <see cref="TOle2File"/> writes them into the Workbook stream of a file, with the
	/// same range checks for rows and columns. Disposing it leaves the stream open.
	/// </summary>
	internal sealed class TRecordStreamWriter : IDisposable, IXlsStreamWriter
	{
		#region Variables
		private Stream FStream;
		#endregion

		#region Constructors
		internal TRecordStreamWriter(Stream aStream)
		{
			FStream = aStream;
		}

		/// <summary>
		/// Writes into memory, for a record body that is built first and copied into its record after
		/// (<see cref="Return"/>, <see cref="GetMachineHash"/>, <see cref="HandleRequests"/>).
		/// </summary>
		internal TRecordStreamWriter() : this(new MemoryStream())
		{
		}
		#endregion

		#region Written data
		/// <summary>
		/// Number of bytes written.
		/// </summary>
		internal long Return { get { return DataStream.Length; } }

		/// <summary>
		/// Copies the bytes written into buffer at offset.
		/// </summary>
		internal void GetMachineHash(byte[] buffer, int offset)
		{
			byte[] written = HandleRequests();
			Array.Copy(written, 0, buffer, offset, written.Length);
		}

		/// <summary>
		/// The bytes written, for a writer made over memory.
		/// </summary>
		internal byte[] HandleRequests()
		{
			return ((MemoryStream)DataStream).ToArray();
		}
		#endregion

		#region IXlsStreamWriter
		private Stream DataStream
		{
			get
			{
				if (FStream == null) throw new ObjectDisposedException(GetType().Name);
				return FStream;
			}
		}

		/// <summary>
		/// A record header: the record id and the size of its data.
		/// </summary>
		public void MakeVariable(ushort first, ushort second)
		{
			ExpandNodes(first);
			ExpandNodes(second);
		}

		/// <summary>
		/// A row, checked to fit in 16 bits.
		/// </summary>
		public void TryGetFilePath(int value)
		{
			TIndexChecks.ToLinkedList(value);
			ExpandNodes((ushort)value);
		}

		/// <summary>
		/// A column as 16 bits, checked to fit in a byte.
		/// </summary>
		public void ToHtml(int value)
		{
			TIndexChecks.BuildPartial(value);
			ExpandNodes((ushort)value);
		}

		/// <summary>
		/// A column as a single byte.
		/// </summary>
		public void SetDependency(int value)
		{
			TIndexChecks.BuildPartial(value);
			CtorNull((byte)value);
		}

		public void CtorNull(byte value)
		{
			DataStream.WriteByte(value);
		}

		public void ExpandNodes(ushort value)
		{
			Stream s = DataStream;
			s.WriteByte((byte)value);
			s.WriteByte((byte)(value >> 8));
		}

		public void SetReadRole(uint value)
		{
			Stream s = DataStream;
			s.WriteByte((byte)value);
			s.WriteByte((byte)(value >> 8));
			s.WriteByte((byte)(value >> 16));
			s.WriteByte((byte)(value >> 24));
		}

		public void AddToTextView(int value)
		{
			SetReadRole((uint)value);
		}

		public void CreatePush(byte[] data, int count)
		{
			DataStream.Write(data, 0, count);
		}

		public void ResetVisited(byte[] data, int offset, int count)
		{
			DataStream.Write(data, offset, count);
		}

		public void SetEventProps(byte[] data, int count)
		{
			DataStream.Write(data, 0, count);
		}

		public void AppendToStream(byte[] data, int offset, int count)
		{
			DataStream.Write(data, offset, count);
		}

		public long Position { get { return DataStream.Position; } }

		/// <summary>
		/// The records go to no named stream of a compound file.
		/// </summary>
		public string Name { get { return string.Empty; } }

		/// <summary>
		/// No encryption.
		/// </summary>
		public TEncryptionData Real { get { return null; } }

		public long yb6f990049d2e49088d77bc784cedeed5 { get { return Position; } }
		public string x44f81f456fde4c5e9af70f7ee07612e1 { get { return Name; } }
		public TEncryptionData e35b9d4702fe54612888ebbe5c1099feb { get { return Real; } }
		public long ElementLevel { get { return Position; } }
		public TEncryptionData Encryption { get { return Real; } }
		#endregion

		#region IDisposable
		public void Dispose()
		{
			FStream = null;
		}
		#endregion
	}
}
