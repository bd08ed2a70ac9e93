namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Fixed record header. Pre is read at offset 0, Id at offset 2 and Size at offset 4 of the
	/// byte array.
	/// </summary>
	internal class TDrawingRecordHeader
	{
		private readonly byte[] ThrowOnStart;

		internal TDrawingRecordHeader()
		{
			ThrowOnStart = new byte[8];
		}

		/// <summary>
		/// Keeps the caller's array itself, so later writes through Pre, Id or Size show up in that
		/// array. Length reports that array's length, which need not be 8.
		/// </summary>
		internal TDrawingRecordHeader(byte[] data)
		{
			ThrowOnStart = data;
		}

		/// <summary>
		/// Size is a long here, but TDrawingRecord's constructor narrows it with a checked cast.
		/// </summary>
		internal TDrawingRecordHeader(int pre, int id, long size)
		{
			ThrowOnStart = new byte[8];
			Pre = pre;
			Id = id;
			Size = size;
		}

		internal byte[] Data
		{
			get
			{
				return ThrowOnStart;
			}
		}

		internal int Pre
		{
			get
			{
				return FlexCel.Core.ByteArrayConverter.GetUInt16(ThrowOnStart, 0);
			}
			set
			{
				FlexCel.Core.ByteArrayConverter.SetUInt16(ThrowOnStart, 0, value);
			}
		}

		internal int Id
		{
			get
			{
				return FlexCel.Core.ByteArrayConverter.GetUInt16(ThrowOnStart, 2);
			}
			set
			{
				FlexCel.Core.ByteArrayConverter.SetUInt16(ThrowOnStart, 2, value);
			}
		}

		internal long Size
		{
			get
			{
				return FlexCel.Core.ByteArrayConverter.GetUInt32(ThrowOnStart, 4);
			}
			set
			{
				FlexCel.Core.ByteArrayConverter.SetUInt32(ThrowOnStart, 4, value);
			}
		}

		internal int Length
		{
			get
			{
				return ThrowOnStart.Length;
			}
		}

		/// <summary>
		/// The header under the names the drawing reader (NullTarget) reads it by: the 8 bytes
		/// (Buffer), the record version, the low 4 bits of Pre, which are 0xF for a container
		/// (Version), and the record type (RecordId).
		/// </summary>
		internal byte[] Buffer { get { return Data; } }
		internal int Version { get { return Pre & 0xF; } }
		internal int RecordId { get { return Id; } }

		#region Members used under their hash names
		// Each stands for the member named in its body.
		internal byte[] p6c19112714574adfb2f52980d8e97a70 { get { return Data; } }
		internal int p8d5150f0528c41bbb32fc774b9c7c9d5 { get { return Pre; } set { Pre = value; } }
		internal int k01304e23202a4705a66b7b125da5a6d8 { get { return Id; } set { Id = value; } }
		internal long d7b71a3f0a029401f9fb2edb9e37bfea5 { get { return Size; } set { Size = value; } }
		internal int k1da533300fdd4552982cb987109c66dc { get { return Length; } }
		#endregion

		#region Members under the names a sheet's drawing uses
		// The drawing (TDrawing) fills one header for each record it makes with these.
		internal int LongNumbers { get { return Pre; } set { Pre = value; } }
		internal int StackToken { get { return Id; } set { Id = value; } }
		internal long MgflCache { get { return Size; } set { Size = value; } }
		internal int TypeHash { get { return Id; } set { Id = value; } }
		internal int OffsetHash { get { return Pre; } set { Pre = value; } }
		internal long LengthHash { get { return Size; } set { Size = value; } }
		#endregion
	}
}
