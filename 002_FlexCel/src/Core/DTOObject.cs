/*
 * Wraps a 4-byte buffer created by EnsureChars whose only field is a 32-bit value at offset 0,
 * read and written through ByteArrayConverter.
 */
namespace FlexCel.Core
{
	internal struct DTOObject
	{
		public byte[] FirstChance;

		public const int Connecting = 4;

		public static DTOObject EnsureChars()
		{
			return new DTOObject
			{
				FirstChance = new byte[4]
			};
		}

		public uint UInt32At0
		{
			get
			{
				return (uint)ByteArrayConverter.GetUInt32(FirstChance, 0);
			}
			set
			{
				ByteArrayConverter.SetUInt32(FirstChance, 0, value);
			}
		}
	}
}
