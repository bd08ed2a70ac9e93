using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Writer of the xls record that holds the headers and footers of the even and first pages and the
	/// header and footer options of a sheet or of one of its custom views (HEADERFOOTER, record 2204). The
	/// record is written only when it holds something an xls reader would not assume.
	/// </summary>
	internal static class ThrowUtil
	{
		private const int HeaderFooterRecordId = 2204;
		private const int MaxTextLength = 255;

		/// <summary>
		/// True when the record has something to tell: different even or first pages, margins aligned,
		/// or headers not scaled with the document (scaling is the default).
		/// </summary>
		internal static bool HasData(THeaderAndFooter headerAndFooter)
		{
			return headerAndFooter.DiffEvenPages || headerAndFooter.DiffFirstPage || headerAndFooter.AlignMargins || !headerAndFooter.ScaleWithDoc;
		}

		/// <summary>
		/// The size of the record in the file, 0 when it is not written: the 4-byte record header, 38 bytes
		/// of fixed data and the four texts.
		/// </summary>
		internal static int DoResolveCore(THeaderAndFooter headerAndFooter)
		{
			if (headerAndFooter == null || !HasData(headerAndFooter)) return 0;
			return checked(42 + TextSize(headerAndFooter.EvenHeader) + TextSize(headerAndFooter.EvenFooter)
				+ TextSize(headerAndFooter.FirstHeader) + TextSize(headerAndFooter.FirstFooter));
		}

		/// <summary>
		/// Writes the record for the view with id viewId (Guid.Empty for the sheet itself): the record id
		/// again, 10 zero bytes, the view id, the option flags (even pages, first page, scale with document,
		/// align margins), the character counts of the even header and footer and the first header and
		/// footer, and then those texts.
		/// </summary>
		internal static void FromName(IXlsStreamWriter writer, Guid viewId, THeaderAndFooter headerAndFooter)
		{
			int size = DoResolveCore(headerAndFooter);
			if (size == 0) return;

			writer.MakeVariable(HeaderFooterRecordId, checked((ushort)(size - 4)));
			writer.ExpandNodes(HeaderFooterRecordId);
			writer.CreatePush(new byte[10], 10);
			byte[] id = viewId.ToByteArray();
			writer.CreatePush(id, id.Length);

			int flags = 0;
			if (headerAndFooter.DiffEvenPages) flags |= 0x01;
			if (headerAndFooter.DiffFirstPage) flags |= 0x02;
			if (headerAndFooter.ScaleWithDoc) flags |= 0x04;
			if (headerAndFooter.AlignMargins) flags |= 0x08;
			writer.ExpandNodes((ushort)flags);

			writer.ExpandNodes(CharCount(headerAndFooter.EvenHeader));
			writer.ExpandNodes(CharCount(headerAndFooter.EvenFooter));
			writer.ExpandNodes(CharCount(headerAndFooter.FirstHeader));
			writer.ExpandNodes(CharCount(headerAndFooter.FirstFooter));

			WriteText(writer, headerAndFooter.EvenHeader);
			WriteText(writer, headerAndFooter.EvenFooter);
			WriteText(writer, headerAndFooter.FirstHeader);
			WriteText(writer, headerAndFooter.FirstFooter);
		}

		private static ushort CharCount(string text)
		{
			if (string.IsNullOrEmpty(text)) return 0;
			CheckLength(text);
			return (ushort)text.Length;
		}

		private static void CheckLength(string text)
		{
			if (text.Length > MaxTextLength) XlsMessages.ThrowException(XlsErr.ErrHeaderFooterStringTooLong, text, MaxTextLength);
		}

		/// <summary>
		/// The bytes a text takes in the record (none for an empty text).
		/// </summary>
		private static int TextSize(string text)
		{
			if (string.IsNullOrEmpty(text)) return 0;
			CheckLength(text);
			return new TXlsString(TStringLengthType.TwoBytes, text, null, false).OpenReadAsync();
		}

		private static void WriteText(IXlsStreamWriter writer, string text)
		{
			if (string.IsNullOrEmpty(text)) return;
			TXlsString encoded = new TXlsString(TStringLengthType.TwoBytes, text, null, false);
			byte[] data = new byte[encoded.OpenReadAsync()];
			encoded.BuildKey(data, 0);
			writer.CreatePush(data, data.Length);
		}
	}
}
