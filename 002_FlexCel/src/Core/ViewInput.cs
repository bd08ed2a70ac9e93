/*
 * Wraps a 6-byte buffer made by SetShowCmd. It holds a 32-bit value at offset 0 and a 16-bit value
 * at 4, both accessed through ByteArrayConverter, and copies share the buffer.
 */
namespace FlexCel.Core
{
	internal struct ViewInput
	{
		public byte[] AsyncTagger;

		public const int ReplyTo = 6;

		public static ViewInput SetShowCmd()
		{
			return new ViewInput
			{
				AsyncTagger = new byte[6]
			};
		}

		public uint UInt32At0
		{
			get
			{
				return (uint)ByteArrayConverter.GetUInt32(AsyncTagger, 0);
			}
			set
			{
				ByteArrayConverter.SetUInt32(AsyncTagger, 0, value);
			}
		}

		public ushort UInt16At4
		{
			get
			{
				return (ushort)ByteArrayConverter.GetUInt16(AsyncTagger, 4);
			}
			set
			{
				ByteArrayConverter.SetUInt16(AsyncTagger, 4, value);
			}
		}
	}
}
