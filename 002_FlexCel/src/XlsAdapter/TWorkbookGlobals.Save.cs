namespace FlexCel.XlsAdapter;

using System;
using FlexCel.Core;

/// <summary>
/// The global section of an xls file as this data writes it: the workbook-wide records in the order
/// that BIFF8 gives them (begin record, file access, protection, windows, workbook options, fonts,
/// number formats, cell formats, styles, sheet list, references, names, drawing groups, shared strings,
/// the extension records and the end record), and the number of bytes they take, which places the
/// streams of the sheets after them.
/// </summary>
internal partial class TWorkbookGlobals
{
	#region Record ids
	private const int BackupRecordId = 0x0040;
	private const int HideObjRecordId = 0x008D;
	private const int Date1904RecordId = 0x0022;
	private const int PrecisionRecordId = 0x000E;
	private const int RefreshAllRecordId = 0x01B7;
	private const int UsesElfsRecordId = 0x0160;
	private const int XfCrcRecordId = 0x087C;
	private const int MtrSettingsRecordId = 0x089A;

	/// <summary>
	/// Bytes a record of one 16-bit value takes: the 4-byte header and the value.
	/// </summary>
	private const int FlagRecordSize = 6;

	/// <summary>
	/// Bytes the XFCRC record takes: the header, the 12-byte future record header, 2 reserved bytes,
	/// the count of XF records and the checksum.
	/// </summary>
	private const int XfCrcRecordSize = 4 + 20;

	/// <summary>
	/// Bytes an XF record takes.
	/// </summary>
	private const int XfRecordSize = 24;

	/// <summary>
	/// The XF index that Excel gives the default cell format: the 15 places before it hold styles.
	/// </summary>
	private const int DefaultCellXfPosition = 15;
	#endregion

	#region Whole workbook
	/// <summary>
	/// Bytes that <see cref="Setting"/> writes. sortedStrings is the flag the shared string table is
	/// written with (the save data's BodyResult); encryption is the cipher of the file, whose FILEPASS
	/// record goes after the begin record.
	/// </summary>
	internal long ApplyTo(TEncryptionData encryption, bool sortedStrings)
	{
		return RecordsSize(encryption, sortedStrings, -1);
	}

	/// <summary>
	/// Writes the global section of the workbook, with every sheet in the sheet list.
	/// </summary>
	internal void Setting(IXlsStreamWriter writer, TSaveData data)
	{
		WriteRecords(writer, data, -1);
	}

	/// <summary>
	/// Bytes that <see cref="ObjectEvents"/> writes for the sheet sheetIndex alone. The range does not
	/// change the global section.
	/// </summary>
	internal long SetupContent(int sheetIndex, TXlsCellRange range, TEncryptionData encryption, bool sortedStrings)
	{
		return RecordsSize(encryption, sortedStrings, sheetIndex);
	}

	/// <summary>
	/// Writes the global section of a file that holds only the sheet sheetIndex: its entry is the only
	/// one in the sheet list, the file has one new window (which shows the first sheet) and no drawing
	/// groups, as the part of the sheet written holds cells only.
	/// </summary>
	internal void ObjectEvents(IXlsStreamWriter writer, TSaveData data, int sheetIndex, TXlsCellRange range)
	{
		WriteRecords(writer, data, sheetIndex);
	}

	/// <summary>
	/// Makes the data ready to be written: the begin and end records, a window and a font when they are
	/// missing, and the formats pointing at single copies of equal borders and fills.
	/// </summary>
	internal void ToNullableType()
	{
		ReadStream(true);
		CtorBadXri();
	}
	#endregion

	#region Writing
	/// <summary>
	/// Writes the records; onlySheet is the one sheet of the sheet list that is written, or -1 for all.
	/// Each part here has its size counted in <see cref="RecordsSize"/>, in the same order.
	/// </summary>
	private void WriteRecords(IXlsStreamWriter writer, TSaveData data, int onlySheet)
	{
		if (k23234df6a00049d59619bdab6c99a5ba == null || CanShutdown == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

		// The style formats are written first, with the default cell format at place 15: the styles
		// record and the parents of the cell formats find them through this map, and the cells through
		// the count of places added before the cell formats (TSaveData.WriteRID).
		data.FileContents = StyleXfPositions();
		data.TheTuple[0] = PaddingStyleXfs;

		k23234df6a00049d59619bdab6c99a5ba.SaveToStream(writer, data, 0);
		WriteRecord(writer, data, ubf92da9c2a064f46a7c7ab52a460352f.CommandStore);
		TEncryptionData encryption = writer.Encryption;
		if (encryption != null && encryption.Cipher != null)
		{
			// The FILEPASS record itself is never encrypted.
			byte[] filePass = encryption.Cipher.CollectNodes();
			writer.SetEventProps(filePass, filePass.Length);
		}
		if (wd9b533dfb6c1435190b5dfb0ec75e7a1) Sdfsdf.Close1(writer);
		ubf92da9c2a064f46a7c7ab52a460352f.Mappings.SimpleType(writer, data, 0);
		WriteRecord(writer, data, ubf92da9c2a064f46a7c7ab52a460352f.HashVal);
		WriteRecord(writer, data, ubf92da9c2a064f46a7c7ab52a460352f.Impulse);
		WriteRecord(writer, data, SizeElement);
		ItemLayouts.SimpleType(writer, data, 0);
		IsValidCss.SimpleType(writer, data, 0);
		WriteRecord(writer, data, HEADER);
		if (onlySheet < 0) SheetList.InternalDrop(writer);
		WriteRecord(writer, data, IsClosed);
		WriteRecord(writer, data, StdOutWriter);
		WriteRecord(writer, data, StartIndex);
		IsOneInteger.SimpleType(writer, data, 0);

		d9f112f7b3848487fb23839572bb42e72.ParseAstType(writer, data);
		if (onlySheet < 0) { for (int i = 0; i < ClauseHandlers.Length; i++) WriteRecord(writer, data, ClauseHandlers[i]); }
		else WriteRecord(writer, data, new TWindow1Record());
		WriteFlag(writer, BackupRecordId, AnyOperand ? 1 : 0);
		WriteFlag(writer, HideObjRecordId, (int)TableNameRegex);
		WriteFlag(writer, Date1904RecordId, MarshalAs ? 1 : 0);
		WriteFlag(writer, PrecisionRecordId, ColumnStrProp1 ? 0 : 1);
		WriteFlag(writer, RefreshAllRecordId, Isinst ? 1 : 0);
		WriteRecord(writer, data, BookBoolRecord());
		WriteRecord(writer, data, BtnClose);

		WriteFormatting(writer, data);
		FormatVersion.SimpleType(writer, data, 0);

		CommandText.SimpleType(writer, data, 0);
		JobName.SimpleType(writer, data, 0);
		WriteFlag(writer, UsesElfsRecordId, IdName ? 1 : 0);
		if (onlySheet < 0) SheetList.SetTitle(writer, data);
		else SheetList.OnDeleteLine(writer, data, onlySheet);
		WriteRecord(writer, data, MtrSettingsRecord());
		WriteRecord(writer, data, ThreadExecutor);
		WriteRecord(writer, data, Attempt2);
		ExternalReferences.GetActualType(writer, data);
		Names.SimpleType(writer, data, 0);
		WriteRecord(writer, data, RecalcIdRecord());
		if (onlySheet < 0)
		{
			HeaderDrawingGroup.CompleteInterval(writer, data);
			DrawingGroup.CompleteInterval(writer, data);
		}
		SharedStrings.ResolveAlias(writer, data);

		BindingCreator.SimpleType(writer, data, 0);
		WriteRecord(writer, data, Hierarchy);
		WriteRecord(writer, data, DumpResponse2);
		SpacePaths.SimpleType(writer, data, 0);
		DefaultSchema.SimpleType(writer, data, 0);
		CommitStampEnd.SimpleType(writer, data, 0);
		RoomType.SimpleType(writer, data, 0);
		WriteRecord(writer, data, ElementTypes);
		WriteRecord(writer, data, LabelWidth);
		WriteRecord(writer, data, Continuous);
		WriteRecord(writer, data, GenericFailure);
		CanShutdown.SaveToStream(writer, data, 0);
	}

	/// <summary>
	/// The fonts, number formats, cell formats with their checksum and extensions, differential formats,
	/// styles, table styles, palette and client colors.
	/// </summary>
	private void WriteFormatting(IXlsStreamWriter writer, TSaveData data)
	{
		for (int i = 0; i < FontList.Count; i++)
		{
			// A font made with an RGB or theme color writes the nearest color of the palette the file is saved with.
			TFontRecord font = FontList[i];
			if (data.AdditionMask != null) font.IsTable(4, font.Color.ReadIdent(data.AdditionMask, TAutomaticColor.Font, ref font.ColorReadWrite));
			font.SaveToStream(writer, data, 0);
		}
		// Excel expects the fonts 0 to 3 (index 4 is never used): a workbook with fewer repeats its first font.
		for (int i = FontList.Count; i < 4; i++) FontList[0].SaveToStream(writer, data, 0);
		for (int i = 0; i < Formats.Items; i++) WriteRecord(writer, data, Formats[i]);

		uint checksum = 0;
		int[] styleMap = data.FileContents;
		for (int place = 0; place < XfCount; place++)
		{
			TXFRecord xf = XfAt(place);
			if (xf == null) TXFRecord.AssertArgument(writer, ref checksum);
			else xf.Substitute3(writer, data, 0, styleMap, ref checksum);
		}

		if (HasXfExtensions())
		{
			writer.MakeVariable(XfCrcRecordId, XfCrcRecordSize - 4);
			writer.ExpandNodes(XfCrcRecordId);
			writer.CreatePush(new byte[10], 10);
			writer.ExpandNodes(0);
			writer.ExpandNodes(checked((ushort)XfCount));
			writer.SetReadRole(checksum);

			for (int place = 0; place < XfCount; place++)
			{
				TXFRecord xf = XfAt(place);
				if (NeedsXfExtension(xf)) xf.GetArea(place, writer, data);
			}
		}

		bbd9ee7515c1646ecb777d518a9f9a49a.SimpleType(writer, data, 0);
		StyleNames.SimpleType(writer, data, 0);
		StateBlocked.SimpleType(writer, data, 0);
		WriteRecord(writer, data, PositionEvent);
		WriteRecord(writer, data, LastRealChar);
	}

	/// <summary>
	/// The BOOKBOOL record written: the one read, with its bit 0 (fNoSaveSup) set when the values of external links
	/// are not saved (saveExternalLinkValues); a workbook that had none gets one only to say that.
	/// </summary>
	private TBaseRecord BookBoolRecord()
	{
		if (Changed == null)
		{
			if (g0fa4e68e39244de1a2c015ca98e2f11d) return null;
			Changed = new _Instance(0x00DA, new byte[2], null);
		}
		Changed.IsTable(0, (Changed.GenericEnum(0) & ~1) | (g0fa4e68e39244de1a2c015ca98e2f11d ? 0 : 1));
		return Changed;
	}

	/// <summary>
	/// The MTRSETTINGS record of the multithreaded calculation setting (concurrentManualCount): none when the
	/// application chooses (-1), else the frt header, whether it is on, whether a count is set and the count.
	/// </summary>
	private TBaseRecord MtrSettingsRecord()
	{
		if (f2e6316aa3435403199b52938e4757888 == -1) return null;
		byte[] body = new byte[24];
		body.SetUInt16(0, MtrSettingsRecordId);
		ByteArrayConverter.SetUInt32(body, 12, f2e6316aa3435403199b52938e4757888 != 0 ? 1 : 0);
		ByteArrayConverter.SetUInt32(body, 16, f2e6316aa3435403199b52938e4757888 > 0 ? 1 : 0);
		ByteArrayConverter.SetUInt32(body, 20, Math.Max(f2e6316aa3435403199b52938e4757888, 0));
		return new TMtrSettingsRecord(MtrSettingsRecordId, body, null);
	}

	/// <summary>
	/// The RECALCID record written, as the workbook's RecalcVersion asks: the one read (or the latest
	/// known version for a workbook that had none), a version below every Excel's so that each one
	/// recalculates, none, or the version of the Excel named.
	/// </summary>
	private TBaseRecord RecalcIdRecord()
	{
		TRecalcVersion version = Xls.RecalcVersion;
		switch (version)
		{
			case TRecalcVersion.SameAsInputFile:
				if (ClearOne != null) return ClearOne;
				return new TRecalcIdRecord(TRecalcIdRecord.GetCalcId(TRecalcVersion.LatestKnownExcelVersion));
			case TRecalcVersion.AlwaysRecalc:
				return new TRecalcIdRecord(0);
			case TRecalcVersion.Never:
			case TRecalcVersion.DontSet:
				return null;
			default:
				return new TRecalcIdRecord(TRecalcIdRecord.GetCalcId(version));
		}
	}

	private static void WriteRecord(IXlsStreamWriter writer, TSaveData data, TBaseRecord record)
	{
		if (record != null) record.SaveToStream(writer, data, 0);
	}

	private static void WriteFlag(IXlsStreamWriter writer, int recordId, int value)
	{
		writer.MakeVariable(checked((ushort)recordId), 2);
		writer.ExpandNodes(checked((ushort)value));
	}
	#endregion

	#region Sizes
	/// <summary>
	/// Bytes of the records that <see cref="WriteRecords"/> writes, part by part.
	/// </summary>
	private long RecordsSize(TEncryptionData encryption, bool sortedStrings, int onlySheet)
	{
		if (k23234df6a00049d59619bdab6c99a5ba == null || CanShutdown == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

		long Result = k23234df6a00049d59619bdab6c99a5ba.TotalStreamSize();
		Result += RecordSize(ubf92da9c2a064f46a7c7ab52a460352f.CommandStore);
		if (encryption != null && encryption.Cipher != null) Result += encryption.Cipher.BuildMessage();
		Result += Sdfsdf.TypeResult(wd9b533dfb6c1435190b5dfb0ec75e7a1);
		Result += ubf92da9c2a064f46a7c7ab52a460352f.Mappings.snapshot;
		Result += RecordSize(ubf92da9c2a064f46a7c7ab52a460352f.HashVal);
		Result += RecordSize(ubf92da9c2a064f46a7c7ab52a460352f.Impulse);
		Result += RecordSize(SizeElement);
		Result += ItemLayouts.snapshot;
		Result += IsValidCss.snapshot;
		Result += RecordSize(HEADER);
		if (onlySheet < 0) Result += SheetList.InstallPackage();
		Result += RecordSize(IsClosed);
		Result += RecordSize(StdOutWriter);
		Result += RecordSize(StartIndex);
		Result += IsOneInteger.snapshot;

		Result += d9f112f7b3848487fb23839572bb42e72.DetermineRole();
		if (onlySheet < 0) { for (int i = 0; i < ClauseHandlers.Length; i++) Result += RecordSize(ClauseHandlers[i]); }
		else Result += RecordSize(new TWindow1Record());
		Result += 5 * FlagRecordSize;
		Result += RecordSize(BookBoolRecord());
		Result += RecordSize(BtnClose);

		Result += FormattingSize();
		Result += FormatVersion.snapshot;

		Result += CommandText.snapshot;
		Result += JobName.snapshot;
		Result += FlagRecordSize;
		if (onlySheet < 0) Result += SheetList.ShouldContain();
		else Result += SheetList.AsNamespaced(onlySheet);
		Result += RecordSize(MtrSettingsRecord());
		Result += RecordSize(ThreadExecutor);
		Result += RecordSize(Attempt2);
		Result += ExternalReferences.ShouldBeEmpty();
		Result += Names.snapshot;
		Result += RecordSize(RecalcIdRecord());
		if (onlySheet < 0)
		{
			Result += HeaderDrawingGroup.BeforeSelf(Xls);
			Result += DrawingGroup.BeforeSelf(Xls);
		}
		Result += SharedStrings.NameConflict2(sortedStrings);

		Result += BindingCreator.snapshot;
		Result += RecordSize(Hierarchy);
		Result += RecordSize(DumpResponse2);
		Result += SpacePaths.snapshot;
		Result += DefaultSchema.snapshot;
		Result += CommitStampEnd.snapshot;
		Result += RoomType.snapshot;
		Result += RecordSize(ElementTypes);
		Result += RecordSize(LabelWidth);
		Result += RecordSize(Continuous);
		Result += RecordSize(GenericFailure);
		Result += CanShutdown.TotalStreamSize();
		return Result;
	}

	private long FormattingSize()
	{
		long Result = 0;
		for (int i = 0; i < FontList.Count; i++) Result += FontList[i].TotalStreamSize();
		for (int i = FontList.Count; i < 4; i++) Result += FontList[0].TotalStreamSize();
		for (int i = 0; i < Formats.Items; i++) Result += RecordSize(Formats[i]);

		Result += (long)XfCount * XfRecordSize;
		if (HasXfExtensions())
		{
			Result += XfCrcRecordSize;
			for (int place = 0; place < XfCount; place++)
			{
				TXFRecord xf = XfAt(place);
				if (NeedsXfExtension(xf)) Result += 4 + xf.ParseElement(this);
			}
		}

		Result += bbd9ee7515c1646ecb777d518a9f9a49a.snapshot;
		Result += StyleNames.snapshot;
		Result += StateBlocked.snapshot;
		Result += RecordSize(PositionEvent);
		Result += RecordSize(LastRealChar);
		return Result;
	}

	private static int RecordSize(TBaseRecord record)
	{
		return record == null ? 0 : record.TotalStreamSize();
	}
	#endregion

	#region Pocket Excel
	private const byte PxlFontRecordId = 0x31;
	private const byte PxlBoundSheetRecordId = 0x85;
	private const byte PxlCodePageRecordId = 0x42;
	private const byte PxlCountryRecordId = 0x8C;

	/// <summary>
	/// Writes the global section of a Pocket Excel file: the begin record, the code page and country,
	/// the fonts, the number formats of the workbook, the cell formats (a Pocket Excel file has no style
	/// formats: cells write their cell format index as it is), the sheet list, the names, the window and
	/// the end record. Each record is its id byte and its data, with no length.
	/// </summary>
	internal void SaveToPxl(TPxlStream writer, TPxlSaveData context)
	{
		if (k23234df6a00049d59619bdab6c99a5ba == null || CanShutdown == null) XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

		k23234df6a00049d59619bdab6c99a5ba.SaveToPxl(writer, 0, context);
		WritePxlRecord(writer, PxlCodePageRecordId, SizeElement);
		WritePxlRecord(writer, PxlCountryRecordId, Attempt2);

		for (int i = 0; i < FontList.Count; i++) WritePxlFont(writer, FontList[i]);
		for (int i = TFormatList.FirstCustomFormat; i < Formats.Items; i++)
		{
			TNumberFormatRecord format = Formats[i];
			if (format != null) format.SaveToPxl(writer, 0, context);
		}
		for (int i = 0; i < CellFormats.Count; i++) CellFormats[i].SaveToPxl(writer, 0, context);

		for (int i = 0; i < SheetCount; i++) WritePxlSheet(writer, SheetList.Items[i]);
		Names.AddBreakpoint(writer, CellFormats.Count, context);
		if (ClauseHandlers != null && ClauseHandlers.Length > 0) ClauseHandlers[0].SaveToPxl(writer, 0, context);
		CanShutdown.SaveToPxl(writer, 0, context);
	}

	/// <summary>
	/// A record whose Pocket Excel data is the same as its xls data (code page, country).
	/// </summary>
	private static void WritePxlRecord(TPxlStream writer, byte recordId, TXlsRecord record)
	{
		if (record == null || record.RecordData == null) return;
		writer.WriteByte(recordId);
		writer.Write(record.RecordData, 0, record.RecordData.Length);
	}

	/// <summary>
	/// A font: the first 14 bytes of the xls font record, with the color as a one-byte Pocket Excel
	/// color (the xls index less 8; 0xFF for the automatic color), then the length and the characters of
	/// the name.
	/// </summary>
	private static void WritePxlFont(TPxlStream writer, TFontRecord font)
	{
		byte[] data = new byte[15];
		Array.Copy(font.RecordData, data, Math.Min(14, font.RecordData.Length));
		int color = font.RecordData[4] | (font.RecordData[5] << 8);
		data[4] = color == 0x40 || color == 0x7FFF ? (byte)0xFF : (byte)((color - 8) & 127);
		data[5] = 0;
		data[13] = 0;

		byte[] name = System.Text.Encoding.Unicode.GetBytes(font.EnterBusy().Name ?? string.Empty);
		data[14] = checked((byte)(name.Length / 2));
		writer.WriteByte(PxlFontRecordId);
		writer.Write(data, 0, data.Length);
		writer.Write(name, 0, name.Length);
	}

	/// <summary>
	/// An entry of the sheet list: its visibility, then the length and the characters of its name.
	/// </summary>
	private static void WritePxlSheet(TPxlStream writer, TBoundSheetRecord sheet)
	{
		byte[] name = System.Text.Encoding.Unicode.GetBytes(sheet.SheetName);
		writer.WriteByte(PxlBoundSheetRecordId);
		writer.WriteByte(sheet.NegotiateProxy);
		writer.WriteByte(checked((byte)(name.Length / 2)));
		writer.Write(name, 0, name.Length);
	}
	#endregion

	#region XF places
	/// <summary>
	/// Style formats added (as default styles) so that 15 of them come before the default cell format:
	/// the count of places the cells add to their cell format indexes beside the style formats.
	/// </summary>
	private int PaddingStyleXfs => Math.Max(0, DefaultCellXfPosition - StyleFormats.Count);

	/// <summary>
	/// XF records written: at least 15 styles and the default cell format, then the other styles and
	/// cell formats.
	/// </summary>
	private int XfCount => StyleFormats.Count + PaddingStyleXfs + Math.Max(1, CellFormats.Count);

	/// <summary>
	/// The place of each style format in the XF records: the first 15 keep their index, the others come
	/// after the default cell format.
	/// </summary>
	private int[] StyleXfPositions()
	{
		int[] Result = new int[StyleFormats.Count];
		for (int i = 0; i < Result.Length; i++) Result[i] = i < DefaultCellXfPosition ? i : i + 1;
		return Result;
	}

	/// <summary>
	/// The format written at an XF place, or null for a default style that fills a place.
	/// </summary>
	private TXFRecord XfAt(int place)
	{
		int styles = StyleFormats.Count;
		if (place < DefaultCellXfPosition) return place < styles ? StyleFormats[place] : null;
		if (place == DefaultCellXfPosition) return CellFormats.Count > 0 ? CellFormats[0] : null;
		if (place <= styles) return StyleFormats[place - 1];
		int cell = place - styles - PaddingStyleXfs;
		return cell < CellFormats.Count ? CellFormats[cell] : null;
	}

	/// <summary>
	/// True when the format has colors, a font scheme or an indent that only an XFEXT record holds.
	/// </summary>
	private bool NeedsXfExtension(TXFRecord xf)
	{
		return xf != null && xf.ResolveDns(this) && xf.ParseElement(this) > 0;
	}

	private bool HasXfExtensions()
	{
		for (int place = 0; place < XfCount; place++)
		{
			if (NeedsXfExtension(XfAt(place))) return true;
		}
		return false;
	}
	#endregion
}
