using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The value of one shape option as the drawing hands it to a <see cref="TShapeOptionList"/>: a number,
	/// the id of a picture in the workbook's picture store, or the bytes of a complex option (strings, arrays).
	/// </summary>
	public sealed class Always
	{
		private readonly long FValue;
		private readonly byte[] FBytes;
		private readonly bool FIsBlip;

		/// <summary>
		/// A number.
		/// </summary>
		public Always(long value)
		{
			FValue = value;
		}

		/// <summary>
		/// The bytes of a complex option. The array is kept, not copied.
		/// </summary>
		public Always(byte[] value)
		{
			FBytes = value;
		}

		/// <summary>
		/// A number that is the id of a picture in the workbook's picture store when isBlip is true.
		/// </summary>
		public Always(bool isBlip, long value)
		{
			FIsBlip = isBlip;
			FValue = value;
		}

		/// <summary>
		/// The number, or 0 for a complex option.
		/// </summary>
		public long Disposed { get { return FValue; } }

		/// <summary>
		/// The bytes of a complex option, or null for a number.
		/// </summary>
		public byte[] Bytes { get { return FBytes; } }

		/// <summary>
		/// True when the value is a number (or a picture id), false when it holds bytes.
		/// </summary>
		public bool IsPlainValue { get { return FBytes == null; } }

		/// <summary>
		/// True when the number is the id of a picture in the picture store.
		/// </summary>
		public bool IsBlip { get { return FIsBlip; } }

		/// <summary>
		/// The value as the option list keeps it: a long for a number, the bytes otherwise.
		/// </summary>
		internal object RawValue { get { return FBytes != null ? (object)FBytes : FValue; } }
	}
}
