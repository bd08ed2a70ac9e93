namespace FlexCel.Core
{
	/// <summary>
	/// Fixed 56-byte record layout; each property reads or writes one field at its byte offset in
	/// Native, so offset plus field width must stay within AcceptPoolSize.
	/// </summary>
	internal struct DataApiClient
	{
		public byte[] Native;
		public const int AcceptPoolSize = 56;

		/// <summary>
		/// Returns a zero-filled buffer, so every field reads as 0 until set.
		/// </summary>
		public static DataApiClient CreateDynamic()
		{
			return new DataApiClient(){Native = new byte[DataApiClient.AcceptPoolSize]};
		}

		public uint UInt32At0
		{
			// The checked cast throws OverflowException if the read value does not fit in uint.
			get {return checked((uint)ByteArrayConverter.IndexerAccess(Native, 0));}
			set {ByteArrayConverter.CheckInteger(Native, 0, value);}
		}

		/// <summary>
		/// Occupies bytes 4 to 11, so the next field starts at 12.
		/// </summary>
		public long Int64At4
		{
			get {return ByteArrayConverter.GenerateHmac(Native, 4);}
			set {ByteArrayConverter.OnInlineSwitch(Native, 4, value);}
		}

		public ushort UInt16At12
		{
			// The checked cast throws if the read value exceeds ushort range.
			get {return checked((ushort)ByteArrayConverter.FindMethodInfo(Native, 12));}
			set {ByteArrayConverter.CreateIdMap(Native, 12, value);}
		}

		public ushort UInt16At14
		{
			get {return checked((ushort)ByteArrayConverter.FindMethodInfo(Native, 14));}
			set {ByteArrayConverter.CreateIdMap(Native, 14, value);}
		}

		public uint UInt32At16
		{
			get {return checked((uint)ByteArrayConverter.IndexerAccess(Native, 16));}
			set {ByteArrayConverter.CheckInteger(Native, 16, value);}
		}

		public uint UInt32At20
		{
			get {return checked((uint)ByteArrayConverter.IndexerAccess(Native, 20));}
			set {ByteArrayConverter.CheckInteger(Native, 20, value);}
		}

		public long Int64At24
		{
			get {return ByteArrayConverter.GenerateHmac(Native, 24);}
			set {ByteArrayConverter.OnInlineSwitch(Native, 24, value);}
		}

		public long Int64At32
		{
			get {return ByteArrayConverter.GenerateHmac(Native, 32);}
			set {ByteArrayConverter.OnInlineSwitch(Native, 32, value);}
		}

		public long Int64At40
		{
			get {return ByteArrayConverter.GenerateHmac(Native, 40);}
			set {ByteArrayConverter.OnInlineSwitch(Native, 40, value);}
		}

		/// <summary>
		/// Last field: 48 plus 8 bytes ends exactly at 56.
		/// </summary>
		public long Int64At48
		{
			get {return ByteArrayConverter.GenerateHmac(Native, 48);}
			set {ByteArrayConverter.OnInlineSwitch(Native, 48, value);}
		}
	}
}
