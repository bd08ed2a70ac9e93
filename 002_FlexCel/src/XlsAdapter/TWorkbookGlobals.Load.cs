namespace FlexCel.XlsAdapter;

using System;
using FlexCel.Core;

/// <summary>
/// The global section of an xls file as this data reads it: the records of the workbook that are
/// kept as they were read and written back, the flags read from their own records, and the loop
/// that reads the section.
/// </summary>
internal partial class TWorkbookGlobals
{
	#region Records kept as read
	/// <summary>The code name record (CODENAME) of the workbook.</summary>
	internal TCodeNameRecord StartIndex;
	/// <summary>The OBPROJ record: the workbook has a macro project.</summary>
	internal ThreadScope IsClosed;
	internal BecomeShutdown LastRealChar;
	/// <summary>The COUNTRY record.</summary>
	internal MessageBase Attempt2;
	/// <summary>The CODEPAGE record.</summary>
	internal TCodePageRecord SizeElement;
	/// <summary>The BOOKBOOL record.</summary>
	internal _Instance Changed;
	/// <summary>The MTRSETTINGS record.</summary>
	internal TMtrSettingsRecord AllAccess;
	/// <summary>The FORCEFULLCALC record.</summary>
	internal TForceFullCalcRecord ThreadExecutor;
	/// <summary>The COMPRESSPICTURES record.</summary>
	internal NaiveUriRouter LabelWidth;
	/// <summary>The COMPAT12 record.</summary>
	internal PersonOne Continuous;
	internal MongoIndex HEADER;
	internal OptionInfo StdOutWriter;
	internal ThreeExtension BtnClose;
	internal ColorsFixture DumpResponse2;
	/// <summary>The GUIDTYPELIB record (the type library of the macro project), kept as read.</summary>
	internal TXlsRecord GenericFailure;
	/// <summary>The record that ends the global section.</summary>
	internal TEofRecord CanShutdown;
	/// <summary>The write protection, file sharing, interface and write access records.</summary>
	internal readonly FileAccessRecords ubf92da9c2a064f46a7c7ab52a460352f = new FileAccessRecords();
	#endregion

	#region Record lists kept as read
	internal readonly TRecordList CommandText = new TRecordList();
	internal readonly TRecordList JobName = new TRecordList();
	internal readonly TRecordList SpacePaths = new TRecordList();
	internal readonly TRecordList BindingCreator = new TRecordList();
	internal readonly TRecordList CommitStampEnd = new TRecordList();
	internal readonly TRecordList RoomType = new TRecordList();
	internal readonly TRecordList DefaultSchema = new TRecordList();
	/// <summary>
	/// Records of the global section that are kept as they are, other than those that come inside a
	/// block of mappings (see <see cref="PostLiteral"/>).
	/// </summary>
	internal readonly TRecordList IsValidCss = new TRecordList();
	/// <summary>
	/// The pivot cache definitions of an xls file (SXSTREAMID, SXVS and the source records after them:
	/// DCONREF, DCONNAME, DCONBIN, SXTBL and its items, the query and SXADDL records), kept as they were
	/// read and written back after the formatting records. The xlsx pivot caches are another list
	/// (<see cref="t3e1d0843a56e484faed8273c45e68680"/>).
	/// </summary>
	internal readonly TRecordList FormatVersion = new TRecordList();
	/// <summary>The LEL records, written back after the CODEPAGE record.</summary>
	internal readonly TRecordList ItemLayouts = new TRecordList();
	/// <summary>The function group records (BUILTINFNGROUPCOUNT, FNGROUPNAME, FNGRP12), written back after the CODENAME record.</summary>
	internal readonly TRecordList IsOneInteger = new TRecordList();
	#endregion

	#region Flags
	/// <summary>
	/// True while the records read belong to a block of mappings, which goes to its own list.
	/// </summary>
	internal bool PostLiteral;
	/// <summary>The USESELFS record: the workbook uses natural language formulas.</summary>
	internal bool IdName;
	#endregion

	#region Load
	/// <summary>
	/// The id of the record that closes the global section (EOF).
	/// </summary>
	private const int EndOfGlobalsRecordId = 0x000A;

	/// <summary>
	/// Reads the records of the global section that follow its begin record, up to and including the
	/// end record. Each record goes to a <see cref="TargetRuntime"/> on this data (the loader's flag is
	/// true, as for the global section), which also collects the XFCRC and XFEXT records; the record
	/// target the loader had before is given back afterwards. The format extensions are applied only
	/// when the XFCRC record matches the XF records read and the file is not from Excel 2003. Then the
	/// data gets what it lacks (the windows, the end record, a font), the heading styles that are
	/// missing, and its formats point at single copies of equal borders and fills. The begin record
	/// read is kept, so it is written back; without one a default begin record is made.
	/// </summary>
	internal void ShowErrorBox(TRecordLoader loader, TBofRecord source)
	{
		TXFExtensionInfo formatChecks = new TXFExtensionInfo();
		IBiffRecordTarget outerTarget = loader.ConstantField;
		loader.ConstantField = new TargetRuntime(null, null, this, loader, formatChecks);

		// The file gives its own windows: the one a new workbook starts with is dropped.
		ClauseHandlers = null;

		OptionsRoute route = new OptionsRoute();
		int recordId;
		do
		{
			recordId = loader.Digest.RecordId;
			loader.EndRemoval(route, true);
		} while (recordId != EndOfGlobalsRecordId);

		if (formatChecks.DoMarkTask == loader.Count && formatChecks.Sizeof == loader.VerifierBox
			&& formatChecks.MainGrid.Count > 0 && loader.BiffVersion != TXlsBiffVersion.Excel2003)
		{
			XFIndexMap.CompareField(formatChecks.MainGrid, this);
		}

		ReadStream(source == null);
		StyleNames.GetKeys();
		CtorBadXri();

		loader.ConstantField = outerTarget;
		if (source != null) k23234df6a00049d59619bdab6c99a5ba = source;
	}

	/// <summary>
	/// Fills in what a workbook must have to be saved: the begin record when asked to make it and
	/// there is none, the end record, a window, and a font when the font list is empty. Only what is
	/// missing is added, so calling it twice changes nothing.
	/// </summary>
	internal void ReadStream(bool makeBeginRecord)
	{
		if (makeBeginRecord && k23234df6a00049d59619bdab6c99a5ba == null)
			k23234df6a00049d59619bdab6c99a5ba = TBofRecord.GetConverter(4, -1);

		if (CanShutdown == null) CanShutdown = new TEofRecord();
		if (ClauseHandlers == null || ClauseHandlers.Length == 0)
		{
			ClauseHandlers = new TWindow1Record[] { new TWindow1Record() };
		}

		if (FontList.Count == 0)
		{
			FontList.Teardown(new TFontRecord(new TFlxFont()));
		}
	}

	/// <summary>
	/// Makes the cell formats, then the style formats, point at the first of equal borders and
	/// fills, once the lists have been read.
	/// </summary>
	internal void CtorBadXri()
	{
		MergeBordersAndFills(CellFormats);
		MergeBordersAndFills(StyleFormats);
	}

	/// <summary>
	/// A format is changed only when its border or its fill maps to another entry. A changed format
	/// hashes again, and the list looks its formats up again.
	/// </summary>
	private void MergeBordersAndFills(TXFRecordList formats)
	{
		bool changed = false;
		for (int i = 0; i < formats.Count; i++)
		{
			TXFRecord xf = formats[i];
			int border = Borders.ApplyFilter(xf.BorderIndex);
			int fill = Fills.IsCorlib(xf.FillPatternIndex);
			if (border == xf.BorderIndex && fill == xf.FillPatternIndex) continue;

			xf.BorderIndex = border;
			xf.FillPatternIndex = fill;
			xf.Comeback();
			changed = true;
		}

		if (changed) formats.MoveCaretRight();
	}

	/// <summary>
	/// Makes room for one more window at the end of the list and leaves it empty, for the window
	/// record being read. The list is made when there is none.
	/// </summary>
	internal void FromObjectGuid()
	{
		if (ClauseHandlers == null)
		{
			ClauseHandlers = new TWindow1Record[1];
			return;
		}
		Array.Resize(ref ClauseHandlers, ClauseHandlers.Length + 1);
	}
	#endregion
}
