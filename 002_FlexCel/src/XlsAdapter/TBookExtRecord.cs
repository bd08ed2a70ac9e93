using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The BOOKEXT record (2147): workbook options that the workbookPr element of xlsx holds too (filterPrivacy,
	/// hidePivotFieldList, promptedSolutions, publishItems, showInkAnnotation, showPivotChartFilter). The data is a
	/// future record header (12 bytes), the record size (4 bytes), a 32-bit set of flags and up to two more flag
	/// bytes; the options are read from and written to that data, so the record saves back with what was set.
	/// </summary>
	internal class TBookExtRecord : TXlsRecord
	{
		#region Layout
		private const int RecordId = 2147;
		private const int SizePos = 12;
		private const int FlagsPos = 16;
		private const int Flags11Pos = 20;
		private const int Flags12Pos = 21;
		private const int FullSize = 22;
		#endregion

		#region Constructors
		/// <summary>
		/// The record as read from a file.
		/// </summary>
		internal TBookExtRecord(int recordId, byte[] data, TContinueRecord continuation) : base(recordId, data, continuation)
		{
		}

		/// <summary>
		/// A record with every option at its default: only the ink annotations show.
		/// </summary>
		internal TBookExtRecord() : base(RecordId, NewData(), null)
		{
		}

		private static byte[] NewData()
		{
			byte[] Result = new byte[FullSize];
			Result[0] = (byte)(RecordId & 0xFF);
			Result[1] = (byte)(RecordId >> 8);
			Result[SizePos] = FullSize;
			Result[Flags11Pos] = 0x02;
			return Result;
		}
		#endregion

		#region Flags
		private bool GetBit(int pos, int mask, bool defaultValue)
		{
			if (RecordData == null || pos >= RecordData.Length) return defaultValue;
			return (RecordData[pos] & mask) != 0;
		}

		/// <summary>
		/// Sets a flag; a record read without the optional flag bytes grows to the full size (its size field too),
		/// with the defaults in the bytes it did not have.
		/// </summary>
		private void SetBit(int pos, int mask, bool value)
		{
			if (RecordData == null || RecordData.Length < FullSize)
			{
				byte[] NewState = NewData();
				if (RecordData != null)
				{
					System.Array.Copy(RecordData, NewState, RecordData.Length);
					NewState[SizePos] = FullSize;
					NewState[SizePos + 1] = 0;
					NewState[SizePos + 2] = 0;
					NewState[SizePos + 3] = 0;
				}
				RecordData = NewState;
			}

			if (value) RecordData[pos] = (byte)(RecordData[pos] | mask);
			else RecordData[pos] = (byte)(RecordData[pos] & ~mask);
		}

		/// <summary>hidePivotFieldList: the field list of pivot tables is hidden.</summary>
		internal bool m2e74992dd6174f31b4aa6c29bd4a8b0d
		{
			get { return GetBit(FlagsPos, 0x02, false); }
			set { SetBit(FlagsPos, 0x02, value); }
		}

		/// <summary>filterPrivacy: personal information is removed when the file is saved.</summary>
		internal bool j4c2472a6f5f8439a8bf1c29ab7ff91bd
		{
			get { return GetBit(FlagsPos, 0x04, false); }
			set { SetBit(FlagsPos, 0x04, value); }
		}

		/// <summary>promptedSolutions: the user was already asked about the solution of the file.</summary>
		internal bool e8eab9e79f6a843968b66f4d43ecb61de
		{
			get { return GetBit(Flags11Pos, 0x01, false); }
			set { SetBit(Flags11Pos, 0x01, value); }
		}

		/// <summary>showInkAnnotation: ink annotations show (the default).</summary>
		internal bool acd683ffd0d4d442f87080be45d9fa89f
		{
			get { return GetBit(Flags11Pos, 0x02, true); }
			set { SetBit(Flags11Pos, 0x02, value); }
		}

		/// <summary>publishItems: the workbook has items published to a server.</summary>
		internal bool tac5943203c1644afb37988d666b50183
		{
			get { return GetBit(Flags12Pos, 0x02, false); }
			set { SetBit(Flags12Pos, 0x02, value); }
		}

		/// <summary>showPivotChartFilter: the filter buttons of pivot charts show.</summary>
		internal bool s9550552220864db09eaeaa14c16db0df
		{
			get { return GetBit(Flags12Pos, 0x04, false); }
			set { SetBit(Flags12Pos, 0x04, value); }
		}
		#endregion
	}
}
