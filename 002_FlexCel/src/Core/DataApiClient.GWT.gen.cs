/*
 * Maps ten typed fields onto one 56-byte buffer that the factory allocates, and each property
 * reads or writes its value through ByteArrayConverter at a fixed offset. The layout is packed:
 * the 8-byte field at 4 ends at 12, the two 2-byte fields take 12–15, and the last 8-byte field,
 * at 48, ends exactly at 56.
 */
namespace FlexCel.Core
{
	internal struct DataApiClient
	{
		/// <summary>
		/// A default struct leaves this null, so only the factory gives a usable buffer, and copies
		/// of the struct share the same array.
		/// </summary>
		public byte[] Native;
		public const int AcceptPoolSize = 56;

		public static DataApiClient CreateDynamic()
		{
			return new DataApiClient(){Native = new byte[DataApiClient.AcceptPoolSize]};
		}

		public uint UInt32At0
		{
			get {return checked((uint)ByteArrayConverter.GetUInt32(Native, 0));}
			set {ByteArrayConverter.SetUInt32(Native, 0, value);}
		}

		/// <summary>
		/// Starts at offset 4, not on an 8-byte boundary, right after the 4-byte field at 0.
		/// </summary>
		public long Int64At4
		{
			get {return ByteArrayConverter.GetInt64(Native, 4);}
			set {ByteArrayConverter.SetInt64(Native, 4, value);}
		}

		public ushort UInt16At12
		{
			get {return checked((ushort)ByteArrayConverter.GetUInt16(Native, 12));}
			set {ByteArrayConverter.SetUInt16(Native, 12, value);}
		}

		public ushort UInt16At14
		{
			get {return checked((ushort)ByteArrayConverter.GetUInt16(Native, 14));}
			set {ByteArrayConverter.SetUInt16(Native, 14, value);}
		}

		public uint UInt32At16
		{
			get {return checked((uint)ByteArrayConverter.GetUInt32(Native, 16));}
			set {ByteArrayConverter.SetUInt32(Native, 16, value);}
		}

		public uint UInt32At20
		{
			get {return checked((uint)ByteArrayConverter.GetUInt32(Native, 20));}
			set {ByteArrayConverter.SetUInt32(Native, 20, value);}
		}

		public long Int64At24
		{
			get {return ByteArrayConverter.GetInt64(Native, 24);}
			set {ByteArrayConverter.SetInt64(Native, 24, value);}
		}

		public long Int64At32
		{
			get {return ByteArrayConverter.GetInt64(Native, 32);}
			set {ByteArrayConverter.SetInt64(Native, 32, value);}
		}

		public long Int64At40
		{
			get {return ByteArrayConverter.GetInt64(Native, 40);}
			set {ByteArrayConverter.SetInt64(Native, 40, value);}
		}

		public long Int64At48
		{
			get {return ByteArrayConverter.GetInt64(Native, 48);}
			set {ByteArrayConverter.SetInt64(Native, 48, value);}
		}
	}
}
