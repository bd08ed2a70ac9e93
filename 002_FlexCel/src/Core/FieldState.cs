/*
 * Gives typed access to a 22-byte record stored in a byte array. Manage allocates a zeroed buffer,
 * and each property reads or writes one field at a fixed offset through ByteArrayConverter. The
 * layout has no gaps: a 32-bit value at 0, 16-bit values at 4, 6, 8 and 10, 32-bit values at 12
 * and 16, and a 16-bit value at 20 that ends at byte 22.
 */
namespace FlexCel.Core
{
	internal struct FieldState
	{
		/// <summary>
		/// Copies of the struct share this array, so a field written through one copy shows in all
		/// of them. A default FieldState has no array.
		/// </summary>
		public byte[] BehaviorGraph;

		public const int AsyncMethod = 22;

		public static FieldState Manage()
		{
			return new FieldState
			{
				BehaviorGraph = new byte[AsyncMethod]
			};
		}

		public uint UInt32At0
		{
			get
			{
				return (uint)ByteArrayConverter.GetUInt32(BehaviorGraph, 0);
			}
			set
			{
				ByteArrayConverter.SetUInt32(BehaviorGraph, 0, value);
			}
		}

		public ushort UInt16At4
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(BehaviorGraph, 4);
			}
			set
			{
				ByteArrayConverter.SetUInt16(BehaviorGraph, 4, value);
			}
		}

		public ushort UInt16At6
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(BehaviorGraph, 6);
			}
			set
			{
				ByteArrayConverter.SetUInt16(BehaviorGraph, 6, value);
			}
		}

		public ushort UInt16At8
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(BehaviorGraph, 8);
			}
			set
			{
				ByteArrayConverter.SetUInt16(BehaviorGraph, 8, value);
			}
		}

		public ushort UInt16At10
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(BehaviorGraph, 10);
			}
			set
			{
				ByteArrayConverter.SetUInt16(BehaviorGraph, 10, value);
			}
		}

		public uint UInt32At12
		{
			get
			{
				return (uint)ByteArrayConverter.GetUInt32(BehaviorGraph, 12);
			}
			set
			{
				ByteArrayConverter.SetUInt32(BehaviorGraph, 12, value);
			}
		}

		public uint UInt32At16
		{
			get
			{
				return (uint)ByteArrayConverter.GetUInt32(BehaviorGraph, 16);
			}
			set
			{
				ByteArrayConverter.SetUInt32(BehaviorGraph, 16, value);
			}
		}

		public ushort UInt16At20
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(BehaviorGraph, 20);
			}
			set
			{
				ByteArrayConverter.SetUInt16(BehaviorGraph, 20, value);
			}
		}
	}
}
