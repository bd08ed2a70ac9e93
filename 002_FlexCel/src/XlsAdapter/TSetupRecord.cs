using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The SETUP record (161) of a sheet's page setup (TSheetPageSetup.PwdChar): paper size, scale,
	/// first page number, fit to pages, the option word, printer resolutions, header and footer
	/// margins and copies, kept in the record data (34 bytes) and read and changed in place.
	/// The option word holds: 1 left to right, 2 portrait, 4 no printer data, 128 use the first
	/// page number, bits 10-11 how errors print. While "no printer data" (4) is set, the printer
	/// fields read as their defaults instead of the stored bytes, and setting one of them turns the
	/// record back into one with printer data. (The generic ResolveOptions&lt;K, T&gt; of
	/// ResolveOptions.cs is another class.)
	/// </summary>
	internal class TSetupRecord : TXlsRecord
	{
		#region Constructors
		/// <summary>
		/// A new record with no printer data: scale 100 as read, fit to 1 x 1 page, header and
		/// footer margins of 0.5 inch, one copy.
		/// </summary>
		internal TSetupRecord()
			: base(161, new byte[] { 0, 0, 255, 0, 1, 0, 1, 0, 1, 0, 4, 1, 0, 1, 1, 1, 0, 0, 0, 0, 0, 0, 224, 63, 0, 0, 0, 0, 0, 0, 224, 63, 1, 0 }, null)
		{
		}

		internal TSetupRecord(int id, byte[] data, TContinueRecord continuation)
			: base(id, data, continuation)
		{
		}
		#endregion

		#region Printer data
		/// <summary>
		/// True when the record holds no printer data (bit 4 of the option word).
		/// </summary>
		internal bool p44363e676f1c45b19bc9ec039fade432
		{
			get { return (GenericEnum(10) & 4) == 4; }
		}

		/// <summary>
		/// Writes the printer defaults before clearing bit 4, so the printer fields that show again
		/// hold no stale bytes.
		/// </summary>
		private void ClearNoPrinterData()
		{
			if (p44363e676f1c45b19bc9ec039fade432)
			{
				IsTable(2, 100);
				IsTable(0, 1);
				IsTable(10, GenericEnum(10) | 2);
				IsTable(12, 600);
				IsTable(14, 600);
				IsTable(32, 1);
			}
			IsTable(10, GenericEnum(10) & ~4);
		}

		/// <summary>
		/// Makes the record one with printer data, keeping the fields as the xlsx reader set them: a pageSetup whose
		/// usePrinterDefaults is false gives its own paper size, scale and orientation, not the printer's. The
		/// resolutions and copies, which only that reader sets after the option word, are set as they are for it.
		/// </summary>
		internal void PasswordPrompt()
		{
			IsTable(10, GenericEnum(10) & ~4);
		}

		private static void CheckWord(int value, string name)
		{
			if (value < 0 || value > 65535) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, value, name, 0, 65535);
		}
		#endregion

		#region Fields
		/// <summary>
		/// Paper size; 0 while the record has no printer data.
		/// </summary>
		internal int i617c117acc784cca9646fa79cdfb6cf3
		{
			get { return p44363e676f1c45b19bc9ec039fade432 ? 0 : GenericEnum(0); }
			set
			{
				ClearNoPrinterData();
				IsTable(0, value);
			}
		}

		/// <summary>
		/// Print scale in percent; 100 while the record has no printer data.
		/// </summary>
		internal int x3a09c09e6b3a42a29a1b725e8ff89a92
		{
			get { return p44363e676f1c45b19bc9ec039fade432 ? 100 : GenericEnum(2); }
			set
			{
				CheckWord(value, "PrintScale");
				ClearNoPrinterData();
				IsTable(2, value);
			}
		}

		/// <summary>
		/// First page number, or null when the pages are numbered automatically (bit 128 clear).
		/// It is stored unsigned and read as a signed 16-bit value.
		/// </summary>
		internal int? pc5742ba5b96349f1a20e894b524feee3
		{
			get
			{
				if ((GenericEnum(10) & 128) == 0) return null;
				return (short)GenericEnum(4);
			}
			set
			{
				if (!value.HasValue)
				{
					IsTable(10, GenericEnum(10) & ~128);
					return;
				}
				if (value.Value < -32768 || value.Value > 32767) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, value.Value, "PageStart", -32768, 32767);
				IsTable(10, GenericEnum(10) | 128);
				IsTable(4, value.Value);
			}
		}

		/// <summary>
		/// Number of pages across that the sheet is fitted to.
		/// </summary>
		internal int e92d18f579ccb4f549cfefb98ed5b8708
		{
			get { return GenericEnum(6); }
			set
			{
				CheckWord(value, "PrintNumberHorizontalPages");
				IsTable(6, value);
			}
		}

		/// <summary>
		/// Number of pages down that the sheet is fitted to.
		/// </summary>
		internal int s23129394da6c411888bce9a01e5e0265
		{
			get { return GenericEnum(8); }
			set
			{
				CheckWord(value, "PrintNumberVerticalPages");
				IsTable(8, value);
			}
		}

		/// <summary>
		/// Horizontal printer resolution; 100 while the record has no printer data.
		/// </summary>
		internal int ne2fb312370e34473b75f052d3f507b1d
		{
			get { return p44363e676f1c45b19bc9ec039fade432 ? 100 : GenericEnum(12); }
			set
			{
				CheckWord(value, "PrintXResolution");
				IsTable(12, value);
			}
		}

		/// <summary>
		/// Vertical printer resolution; 100 while the record has no printer data.
		/// </summary>
		internal int te8a1ec6cff7444e39dca3fe863a90148
		{
			get { return p44363e676f1c45b19bc9ec039fade432 ? 100 : GenericEnum(14); }
			set
			{
				CheckWord(value, "PrintYResolution");
				IsTable(14, value);
			}
		}

		/// <summary>
		/// Header margin in inches.
		/// </summary>
		internal double b5a636e16f23f4a5f977e83ec6a65457b
		{
			get { return BitConverter.ToDouble(RecordData, 16); }
			set { BitConverter.GetBytes(value).CopyTo(RecordData, 16); }
		}

		/// <summary>
		/// Footer margin in inches.
		/// </summary>
		internal double dbc9df2c13809407a8a73def035ab5e06
		{
			get { return BitConverter.ToDouble(RecordData, 24); }
			set { BitConverter.GetBytes(value).CopyTo(RecordData, 24); }
		}

		/// <summary>
		/// Number of copies; 1 while the record has no printer data.
		/// </summary>
		internal int v6d26e3ca7d8d477d8048f5c8b762f54c
		{
			get { return p44363e676f1c45b19bc9ec039fade432 ? 1 : GenericEnum(32); }
			set
			{
				CheckWord(value, "PrintCopies");
				IsTable(32, value);
			}
		}
		#endregion

		#region Options
		/// <summary>
		/// The option word. While the record has no printer data, the orientation bit (2, portrait)
		/// is given by portrait (a worksheet prints portrait, a chart landscape), and the printer
		/// defaults are written into the record with bit 4 kept.
		/// </summary>
		internal int OnCodeChanged(bool portrait)
		{
			if (p44363e676f1c45b19bc9ec039fade432)
			{
				ClearNoPrinterData();
				IsTable(10, GenericEnum(10) | 4);
			}
			int options = GenericEnum(10);
			if ((options & 4) == 4)
			{
				if (portrait) options |= 2; else options &= ~2;
			}
			return options;
		}

		/// <summary>
		/// Sets the option word; only its low 16 bits are stored.
		/// </summary>
		internal void ThrowProtocol(int options)
		{
			IsTable(10, options & 0xFFFF);
		}
		#endregion
	}
}
