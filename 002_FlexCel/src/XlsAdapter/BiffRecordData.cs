using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Reads the value of the records that hold a single value, from the record data that the loader
	/// hands to <see cref="IBiffRecordTarget"/>: a flag, a 16-bit number or a floating point number at
	/// the start of the data (little endian, as in every BIFF record).
	/// </summary>
	internal static class BiffRecordData
	{
		/// <summary>
		/// The flag of a record that holds one (BACKUP, DATE1904, REFRESHALL, BOOKBOOL and the like):
		/// bit 0 of its first 16-bit word.
		/// </summary>
		internal static bool AddSupportedIn(this byte[] data)
		{
			return (FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0) & 1) != 0;
		}

		/// <summary>
		/// The signed 16-bit number at the start of the record (CALCCOUNT, CALCMODE, HIDEOBJ and the
		/// like). It is signed because CALCMODE stores "automatic except tables" as -1 (0xFFFF).
		/// </summary>
		internal static int GenerateNewId(this byte[] data)
		{
			return unchecked((short)FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0));
		}

		/// <summary>
		/// The 8-byte IEEE floating point number at the start of the record (the margins and DELTA).
		/// </summary>
		internal static double AbortCopy(this byte[] data)
		{
			return BitConverter.ToDouble(data, 0);
		}
	}
}
