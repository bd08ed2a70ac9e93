/*
 * Gives typed read and write access to a fixed 20-byte buffer that the factory allocates. Each
 * property reads or writes one value at a fixed offset through ByteArrayConverter, so the fields
 * fill offsets 0–3, 4–7, 8–15 and 16–19 with no gap.
 */
namespace FlexCel.Core
{
	internal struct Action1
	{
		/// <summary>
		/// Copies of this struct share one array, so a write through any copy shows in all of them.
		/// </summary>
		public byte[] SEButton;
		public const int InvocableOnly = 20;

		public static Action1 ResetDatabase()
		{
			return new Action1(){SEButton = new byte[Action1.InvocableOnly]};
		}

		public uint UInt32At0
		{
			get {return checked((uint)ByteArrayConverter.GetUInt32(SEButton, 0));}
			set {ByteArrayConverter.SetUInt32(SEButton, 0, value);}
		}

		public uint UInt32At4
		{
			get {return checked((uint)ByteArrayConverter.GetUInt32(SEButton, 4));}
			set {ByteArrayConverter.SetUInt32(SEButton, 4, value);}
		}

		public long Int64At8
		{
			get {return ByteArrayConverter.GetInt64(SEButton, 8);}
			set {ByteArrayConverter.SetInt64(SEButton, 8, value);}
		}

		public uint UInt32At16
		{
			get {return checked((uint)ByteArrayConverter.GetUInt32(SEButton, 16));}
			set {ByteArrayConverter.SetUInt32(SEButton, 16, value);}
		}
	}
}
