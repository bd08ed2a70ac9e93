using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class GeocodePoint : TXlsRecord
	{
		internal GeocodePoint(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}

		/// <summary>
		/// True when the 32-bit value at offset 40 is all ones.
		/// </summary>
		internal bool IsUnset
		{
			get
			{
				return TryPeekAnyOf(40) == 4294967295L;
			}
		}

		/// <summary>
		/// True when the record belongs to the autofilter of a table: it names the table (the id at
		/// offset 40 is set).
		/// </summary>
		internal bool SmtpUserName
		{
			get { return !IsUnset; }
		}

		/// <summary>
		/// The id of the table whose autofilter the record belongs to (the 32-bit value at offset 40).
		/// </summary>
		internal int TomorrowLower
		{
			get { return unchecked((int)TryPeekAnyOf(40)); }
		}

		/// <summary>
		/// The 16 bytes at offset 44 are the GUID. The payload must be at least 60 bytes long.
		/// </summary>
		internal Guid ItemGuid
		{
			get
			{
				byte[] array = new byte[16];
				Array.Copy(RecordData, 44, array, 0, 16);
				return new Guid(array);
			}
		}
	}
}
