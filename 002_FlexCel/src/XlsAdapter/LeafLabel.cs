using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Reads the HEADERFOOTER record (2204) of a sheet: the headers and footers of even and first pages
	/// and their options, for the sheet itself or for one of its custom views. The record gives the
	/// GUID of the view at bytes 12 to 27 (all zero for the sheet), the options at byte 28 (1 different
	/// even pages, 2 different first page, 4 scale with the document, 8 align with the margins), the
	/// lengths of the four texts at 30, 32, 34 and 36, and the texts from 38 on, one after the other.
	/// </summary>
	internal static class LeafLabel
	{
		private const int GuidPos = 12;
		private const int OptionsPos = 28;
		private const int TextPos = 38;

		/// <summary>
		/// Reads the record data. setup is the page setup the record belongs to: the sheet's own when
		/// the GUID is empty, else that of the custom view with that GUID; it is null (and hf holds
		/// the defaults) when the record is too short or names a view the sheet does not have.
		/// </summary>
		internal static void SpecAdd(byte[] data, TSheet sheet, out THeaderAndFooter hf, out TSheetPageSetup setup)
		{
			hf = new THeaderAndFooter();
			setup = null;
			if (data.Length <= OptionsPos) return;

			byte[] guid = new byte[16];
			Array.Copy(data, GuidPos, guid, 0, 16);
			setup = FindSetup(sheet, new Guid(guid));
			if (setup == null) return;

			byte options = data[OptionsPos];
			hf.DiffEvenPages = (options & 0x01) != 0;
			hf.DiffFirstPage = (options & 0x02) != 0;
			hf.ScaleWithDoc = (options & 0x04) != 0;
			hf.AlignMargins = (options & 0x08) != 0;

			if (data.Length <= TextPos) return;
			int pos = TextPos;
			hf.EvenHeader = ReadText(data, 30, ref pos);
			hf.EvenFooter = ReadText(data, 32, ref pos);
			hf.FirstHeader = ReadText(data, 34, ref pos);
			hf.FirstFooter = ReadText(data, 36, ref pos);
		}

		private static TSheetPageSetup FindSetup(TSheet sheet, Guid view)
		{
			if (view.Equals(Guid.Empty)) return sheet.RouteTries;
			FieldBinder binder;
			if (!sheet.SubtractRole.TryAddArity(view, out binder)) return null;
			return binder.Event5;
		}

		/// <summary>
		/// The text whose length is at lengthPos; it starts at pos, which moves past it. A length of 0
		/// means the text is not in the record, and gives an empty text.
		/// </summary>
		private static string ReadText(byte[] data, int lengthPos, ref int pos)
		{
			if (FlexCel.Core.ByteArrayConverter.GetUInt16(data, lengthPos) == 0) return string.Empty;
			string Result;
			long size;
			TRecordStrings.GetSession(true, data, pos, false, 0, out Result, out size);
			pos = checked(pos + (int)size);
			return Result;
		}
	}
}
