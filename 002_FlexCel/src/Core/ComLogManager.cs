/*
 * Gives typed access to a fixed 26-byte record held in a byte array. HasAssembly allocates a
 * zeroed buffer, and each property reads or writes one 16-bit or 32-bit field at a fixed offset
 * through ByteArrayConverter. The fields sit with no gaps between them: 16-bit values at 0, 2, 4,
 * 6 and 8, 32-bit values at 10, 14 and 18, then 16-bit values at 22 and 24, so the last field ends
 * exactly at byte 26.
 */
namespace FlexCel.Core
{
	internal struct ComLogManager
	{
		/// <summary>
		/// The struct holds only the array reference, so every copy of a ComLogManager reads and
		/// edits the same bytes. A default value has a null buffer.
		/// </summary>
		public byte[] Compare;

		public const int TagWrap = 26;

		/// <summary>
		/// Create values here rather than with default, so that the accessors have a buffer to work
		/// on.
		/// </summary>
		public static ComLogManager HasAssembly()
		{
			return new ComLogManager
			{
				Compare = new byte[TagWrap]
			};
		}

		public ushort UInt16At0
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(Compare, 0);
			}
			set
			{
				ByteArrayConverter.SetUInt16(Compare, 0, value);
			}
		}

		public ushort UInt16At2
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(Compare, 2);
			}
			set
			{
				ByteArrayConverter.SetUInt16(Compare, 2, value);
			}
		}

		public ushort UInt16At4
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(Compare, 4);
			}
			set
			{
				ByteArrayConverter.SetUInt16(Compare, 4, value);
			}
		}

		public ushort UInt16At6
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(Compare, 6);
			}
			set
			{
				ByteArrayConverter.SetUInt16(Compare, 6, value);
			}
		}

		public ushort UInt16At8
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(Compare, 8);
			}
			set
			{
				ByteArrayConverter.SetUInt16(Compare, 8, value);
			}
		}

		public uint UInt32At10
		{
			get
			{
				return (uint)ByteArrayConverter.GetUInt32(Compare, 10);
			}
			set
			{
				ByteArrayConverter.SetUInt32(Compare, 10, value);
			}
		}

		public uint UInt32At14
		{
			get
			{
				return (uint)ByteArrayConverter.GetUInt32(Compare, 14);
			}
			set
			{
				ByteArrayConverter.SetUInt32(Compare, 14, value);
			}
		}

		public uint UInt32At18
		{
			get
			{
				return (uint)ByteArrayConverter.GetUInt32(Compare, 18);
			}
			set
			{
				ByteArrayConverter.SetUInt32(Compare, 18, value);
			}
		}

		public ushort UInt16At22
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(Compare, 22);
			}
			set
			{
				ByteArrayConverter.SetUInt16(Compare, 22, value);
			}
		}

		public ushort UInt16At24
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(Compare, 24);
			}
			set
			{
				ByteArrayConverter.SetUInt16(Compare, 24, value);
			}
		}
	}
}
