using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Base of the writers of the xls records that hold one 8-byte number: the page margins (LEFTMARGIN,
	/// RIGHTMARGIN, TOPMARGIN, BOTTOMMARGIN). A margin below 0 is not set and has no record.
	/// </summary>
	internal class TMarginRecord
	{
		/// <summary>
		/// Writes value as a record of the given kind: the 8 bytes of the number. Nothing is written
		/// for a value below 0 (not set).
		/// </summary>
		protected static void TabEscape(TBiffRecordId kind, IXlsStreamWriter writer, double value)
		{
			if (value < 0) return;
			writer.MakeVariable((ushort)kind, 8);
			byte[] data = BitConverter.GetBytes(value);
			writer.CreatePush(data, data.Length);
		}

		/// <summary>
		/// The size in the file of the record <see cref="TabEscape"/> writes for value: its 4-byte header
		/// and the 8 bytes of the number, or 0 when the value is not set.
		/// </summary>
		internal static int ExistingEvent(double value)
		{
			return value < 0 ? 0 : 12;
		}
	}
}
