/*
 * Holds one workbook as a globals object plus a sheet list and runs the workbook-wide steps that
 * touch both. LengthRange loads from an xls record stream and OnInlineSByte from an xlsx reader;
 * each clears MasterColumns, reads the globals and then the sheets in index order, and ends in
 * ToSingleLine. GetRecordCount, GetTags and SaveToPxl each run preparation passes (names, unnamed
 * sheets, pictures, visible tabs) before handing the stream to the globals and then to the sheets.
 * The other methods copy, move or insert ranges and sheets, always updating the sheet list and the
 * globals together with a shared TCopyContext.
 */
namespace FlexCel.XlsAdapter;

using System;
using System.Collections.Generic;
using FlexCel.Core;

internal class TWorkbook
{
    /// <summary>
    /// Set only by the constructor and read only in DocInfo, which hands it to three xlsx reader
    /// calls; ZeroInZeroOut leaves it in place.
    /// </summary>
    [Borrower]
    private readonly CV_LineSection NumFails;
    /// <summary>
    /// Not readonly because ZeroInZeroOut swaps in a fresh object; a caller that kept the old
    /// Globals keeps the old object after that.
    /// </summary>
    private TWorkbookGlobals AllSpecInt;
    /// <summary>
    /// Replaced together with AllSpecInt by ZeroInZeroOut. Sheet i here pairs with the globals'
    /// entry i, which GetForeignKey checks by count.
    /// </summary>
    private TSheetList DetailedFlat;


    /// <summary>
    /// Cleared by TestSet when a load starts and set true once the globals are read (case 0x05 in
    /// DisabledMode1, after the external references in DocInfo) and again at the end of
    /// ToSingleLine.
    /// </summary>
    internal bool MasterColumns;

    internal TWorkbook(ExcelFile xls, CV_LineSection lp)
    {
        AllSpecInt = new TWorkbookGlobals(xls);
        DetailedFlat = new TSheetList();
        NumFails = lp;
    }

    internal TWorkbookGlobals Globals => AllSpecInt;

    internal TSheetList Sheets => DetailedFlat;

    /// <summary>
    /// True when the workbook is a template; kept in the workbook data, where the xlsx reader stores the flag it reads from the content type.
    /// </summary>
    internal bool ccd624f506ace45beb355f4fbb0c95850
    {
        get { return AllSpecInt.wd9b533dfb6c1435190b5dfb0ec75e7a1; }
        set { AllSpecInt.wd9b533dfb6c1435190b5dfb0ec75e7a1 = value; }
    }

    /// <summary>
    /// True when formulas show in R1C1 notation: the calculation options of the workbook data hold the opposite, A1 mode (refMode).
    /// </summary>
    internal bool rd0f0ad53a906468291431bf754b43fe3
    {
        get { return !AllSpecInt.ForceJson.GuidField; }
        set { AllSpecInt.ForceJson.GuidField = !value; }
    }

    /// <summary>
    /// Lets callers test the type before UpdateOffsets, whose cast throws InvalidCastException for
    /// any other sheet kind.
    /// </summary>
    internal bool EnumProcesses(int sheetIndex) { return Sheets[sheetIndex] is TWorksheet; }

    internal TSheetType ListBlobs(int sheetIndex) { return Sheets[sheetIndex]._sheetType; }

    internal TWorksheet UpdateOffsets(int sheetIndex) { return (TWorksheet)Sheets[sheetIndex]; }
    internal int NDCTest(int n) { return Globals.TestMinusOne(n); }

    /// <summary>
    /// For window i, FromStringTest(i, false) runs on every sheet before FromStringTest(i, true)
    /// runs on sheet n, so n is the only sheet given true. The window's first shown tab is reset to
    /// 0 between these calls, the slot OnBeginRequest also writes.
    /// </summary>
    internal void TryGetArity(int i, int n)
    {
        int c = Sheets._count;
        for (int j = 0; j < c; j++)
            Sheets[j].FromStringTest(i, false);

        Globals.WriteTypeID(i, 0);
        Globals.SaveFile(i, n);
        Sheets[n].FromStringTest(i, true);
    }

    /// <summary>
    /// Also run per sheet by LoadLibrary before saving; ToSingleLine runs it once after a load.
    /// </summary>
    internal void AddWriter()
    {
        for (int i = 0; i < Sheets._count; i++)
            Sheets[i].CreateTableOk();
    }

    internal void OAuthPrompt()
    {
        for (int i = 0; i < Sheets._count; i++)
        {
            Sheets[i].GetTaskType();
        }
    }

    /// <summary>
    /// Preparation run before every kind of save. The drawing groups are renumbered before the
    /// sheet loop, so each sheet's steps see the new numbers; Test247 gets the sheet's own index.
    /// </summary>
    internal void LoadLibrary()
    {
        Globals.DrawingGroup.BubbleClicked(); // pictures added or removed since the load (SetImage, DeleteObject) are numbered again
        Globals.HeaderDrawingGroup.BubbleClicked();
        for (int i = 0; i < Sheets._count; i++)
        {
            Sheets[i].CreateTableOk();
            Sheets[i].QueueWorkItem();
            Sheets[i].Test247(Globals.Xls, i);
            Sheets[i].ResetContent.ConfirmYesOrNo();
            Sheets[i].IgnoreFinal.DumpTree();
        }
    }

    /// <summary>
    /// Gives the names the whole workbook, so they can look at the sheets; GetHttpVerb and GetTags
    /// both run it before sheets are renamed or renumbered.
    /// </summary>
    internal void MergeTo()
    {
        Globals.Names.GetGraphAsync(this);
    }

    private void AddPInvokeInfo()
    {
        Globals.ElementTypes.GetJson2(this);
    }

    /// <summary>
    /// Reads and writes the globals' _use1904Dates field directly, so it always matches what the
    /// globals save.
    /// </summary>
    internal bool FormulasOnly { get { return Globals._use1904Dates; } set { Globals._use1904Dates = value; } }

    /// <summary>
    /// Starts from an empty workbook tied to the same ExcelFile. NumFails and MasterColumns keep
    /// their values.
    /// </summary>
    internal void ZeroInZeroOut()
    {
        AllSpecInt = new TWorkbookGlobals(Globals.Xls);
        DetailedFlat = new TSheetList();
    }

    /// <summary>
    /// Run first by both loaders so the flag is false until the globals are read.
    /// </summary>
    private void TestSet()
    {
        MasterColumns = false;
    }

    #region Write
    /// <summary>
    /// Reads records until the loader is at its end or meets id 0. Id 2057 starts a new part: first
    /// the globals, then one sheet per part. Id 10 is passed over, and any other id outside a part
    /// throws ErrExcelInvalid.
    /// </summary>
    private void DisabledMode1(TRecordLoader xx)
    {
        xx.SearchMulti();
        // Once set, every following record goes through the branch below, so each new part first
        // asks CreateFileW which sheet comes next.
        bool KnownBeginObjectRecord = false;

        #region Processing loop
        while (!xx.Eof && xx.Digest.RecordId != 0)
        {
            int Id = xx.Digest.RecordId;
            TBofRecord q = xx.SendRaw();

            if (Id == 2057 | KnownBeginObjectRecord)
            {
                if (KnownBeginObjectRecord)
                {
                    xx.OnSetup();

                    // n is the count before any padding; if CreateFileW had to pad blank sheets,
                    // the loader is sent to the requested sheet and its first record read again.
                    int CurrWorkSheet;
                    int n = DetailedFlat._count;

                    // False means padding is done and reading should stop, with sheets up to the
                    // declared count already in place.
                    if (!CreateFileW(xx.LastPayload, out CurrWorkSheet)) return;
                    if (CurrWorkSheet > n || q == null)
                    {
                        xx.PrintString(CurrWorkSheet, AllSpecInt);
                        xx.SearchMulti();
                        q = xx.SendRaw();
                        if (q == null) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
                    }
                }

                // Index the next sheet will take: with 2 sheets read, the new sheet is sheet 2.
                xx.Scales = DetailedFlat._count;
                switch (q.SheetKind)
                {
                    // The globals part. It sets MasterColumns and, with a virtual reader attached,
                    // calls DoubleFromYaml on it and switches to sheet-by-sheet selection from
                    // here on.
                    case 0x05:
                        #region Add Fmla
                        Globals.ShowErrorBox(xx, q);
                        MasterColumns = true;

                        if (xx.LastPayload != null)
                        {
                            xx.LastPayload.DoubleFromYaml();
                            KnownBeginObjectRecord = true;
                        }
                        #endregion
                        break;

                    // Each sheet kind is appended as a new object with a fresh Guid, and that
                    // object then reads its own records from the loader.
                    case 0x10:
                        DetailedFlat[DetailedFlat.MultiQualifier(new TWorksheet(Globals, false, false, Guid.NewGuid()))].ShowErrorBox(xx, q);
                        break;

                    case 0x20:
                        DetailedFlat[DetailedFlat.MultiQualifier(new TChartSheet(Globals, false, false, false, Guid.NewGuid()))].ShowErrorBox(xx, q);
                        break;

                    case 0x40:
                        DetailedFlat[DetailedFlat.MultiQualifier(new CustomStore(Globals, false, false, Guid.NewGuid()))].ShowErrorBox(xx, q);
                        break;

                    // Any kind not matched above is read as a ModuleReader, so unknown parts still
                    // take a slot and keep the indexes aligned.
                    default:
                        DetailedFlat[DetailedFlat.MultiQualifier(new ModuleReader(Globals, false, false, Guid.NewGuid()))].ShowErrorBox(xx, q);
                        break;
                }

                // StartButton on the virtual reader pads the list to the globals' sheet count with
                // blank worksheets and stops the loop. Otherwise, while not Done, it is told how
                // many sheets exist so far.
                if (xx.LastPayload != null)
                {
                    if (xx.LastPayload.StartButton)
                    {
                        RemoveFile(Globals.SheetCount);
                        break;
                    }
                    else if (!xx.LastPayload.Done && DetailedFlat._count > 0) xx.LastPayload.TestQtz259Lw(DetailedFlat._count);
                }
            }
            else if (Id != 10) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            // Ends as soon as every sheet the globals declared is present: with 3 declared, the
            // loop exits once the third sheet is added, even if records remain.
            if (Globals.SheetCount > 0 && Globals.SheetCount <= DetailedFlat._count) break;
        }
        #endregion
    }

    /// <summary>
    /// Reads an xlsx package in a fixed order: workbook part and style name lists, the globals'
    /// parts, external references, styles, then the sheets. The external references are sized to
    /// the sheet count before the names' formulas are read, which is why that count must already be
    /// known here.
    /// </summary>
    private void DocInfo(TXlsxReader Lga, out bool StripFmtParas)
    {
        List<string> AutomaticStyleNames = new List<string>();
        List<string> MasterStyleNames = new List<string>();
        Lga.ParseBarrier(Globals,  AutomaticStyleNames, MasterStyleNames, out StripFmtParas);

        Lga.DelegateName(NumFails);
        Lga.TestNestedNor(NumFails);
        Lga.AnotherAction(NumFails);
        Lga.BodyAsXml(Globals);
        Lga.NewDictionary(Globals.CustomXmlParts);
        Lga.IfPost(Globals.WriteFloat);

        Lga.SetWriteRoles(Globals);
        Lga.ParseFilters(Globals);
        Lga.StartOf(Globals);

        Lga.Donate(Globals);

        Globals.ExternalReferences.CreateIntent(Globals.SheetCount);
        // As in an xls file once its globals are read: the names' formulas read next look their sheets up in it.
        MasterColumns = true;

        // Each automatic style name collected by ParseBarrier is read on its own; the master style
        // names are read together right after.
        foreach (string s in AutomaticStyleNames)
            Lga.GetTabArea(Globals, s);

        Lga.AddPolygons(Globals, MasterStyleNames);

        Lga.IsTestMethod(Globals); 
        Lga.SkipIf(Globals);
        Lga.TestLogicalNot(Globals);
        Globals.ReadStream(true);
        Globals.CtorBadXri();
        Globals.DieMessage(this);

        // A package that declares no sheets is rejected before any sheet is read.
        if (Globals.SheetCount <= 0) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

        // With a virtual reader, a reader that reports Done right after the globals gets only
        // blank worksheets up to the declared count.
        if (Lga.DoNotWrap != null)
        {
            Lga.DoNotWrap.DoubleFromYaml();
            if (Lga.DoNotWrap.Done)
            {
                RemoveFile(Globals.SheetCount);
                return;
            }
        } 
        Lga.MissingColon();
        int CurrWorkSheet;

        // Each pass reads one sheet part. CreateFileW gives its index (the current count when no
        // virtual reader is set), and the loop stops when CreateFileW returns false or the index
        // reaches the declared count.
        while(true)
        {
            Lga.Error1599();
            if (!CreateFileW(Lga.DoNotWrap, out CurrWorkSheet)) break;
            if (CurrWorkSheet >= Globals.SheetCount) break;
            Lga.GetBottomPt(Globals.DeleteFromAEL(CurrWorkSheet), DetailedFlat, Globals);

            // The count is read again after GetBottomPt, so the loop relies on that call having
            // appended the sheet it read; checked makes any overflow throw instead of wrapping.
            DetailedFlat[checked(DetailedFlat._count - 1)].MatchFor();

            if (Lga.DoNotWrap != null)
                if (!Lga.DoNotWrap.Done)
                    Lga.DoNotWrap.TestQtz259Lw(checked(CurrWorkSheet + 1));
        }

        Lga.UpdateFiles();
    }

    /// <summary>
    /// Picks the index of the next sheet to read. With no reader, n stays the current count. A
    /// StartButton or empty name pads to the declared count and returns false. A named sheet
    /// already read throws SheetAlreadyProcessed. One further on pads the gap: with 2 sheets read
    /// and the name at index 4, blank sheets 2 and 3 are added and n becomes 4.
    /// </summary>
    private bool CreateFileW(TVirtualCellReader SelectedItem, out int n)
    {
        n = DetailedFlat._count;

        if (SelectedItem == null) return true;

        if (SelectedItem.StartButton || string.IsNullOrEmpty(SelectedItem.Sha256Factory))
        {
            RemoveFile(Globals.SheetCount);
            return false;
        }

        int CurrWorkSheet = Globals.SheetList.NameIndex.AssertContents(SelectedItem.Sha256Factory);
        if (CurrWorkSheet < DetailedFlat._count)
            XlsMessages.ThrowException(XlsErr.SheetAlreadyProcessed, SelectedItem.Sha256Factory);
        else if (CurrWorkSheet > DetailedFlat._count)
        {
            RemoveFile(CurrWorkSheet);
            n = CurrWorkSheet;
        }

        SelectedItem.PolyType = false;
        return true;
    }

    /// <summary>
    /// Appends blank worksheets until the list holds m sheets; with m at or below the count it adds
    /// nothing. Each gets MatchFor, as a sheet read by DocInfo does.
    /// </summary>
    private void RemoveFile(int m)
    {
        for (int i = DetailedFlat._count; i < m; i++)
        {
            TSheet w = new TWorksheet(Globals, false, false, Guid.NewGuid());
            DetailedFlat.MultiQualifier(w);
            w.MatchFor();
        }
    }

    #endregion

    /// <summary>
    /// Shared ending of both loaders. It runs after every sheet exists, since it renumbers pictures
    /// and walks all sheets. The open password is copied only when the file carried encryption
    /// data.
    /// </summary>
    private void ToSingleLine(TProtection pw, TEncryptionData CXSc_I, TSharedStringTable Hyperlinks)
    {
        Hyperlinks.GetTPForType();
        if (Globals.DrawingGroup.Container.FIsAliased != null) Globals.DrawingGroup.Container.FIsAliased.Shapes.SetCurrentTool();
        Globals.DrawingGroup.BubbleClicked(); // the pictures are numbered in their new order, as the shapes' pib options will name them
        Globals.HeaderDrawingGroup.BubbleClicked(); // and so are the pictures of the headers and footers

        AddWriter();
        OAuthPrompt();

        if (CXSc_I != null)
        {
            pw.OpenPassword = CXSc_I.Password;
		}
        MasterColumns = true;
    }

    #region Read
    /// <summary>
    /// Xls load: the fills step runs before the records are read here, but after DocInfo in the
    /// xlsx loader.
    /// </summary>
    internal void LengthRange(TRecordLoader KnownSubType, TProtection B)
    {
        TestSet();

        Globals.Fills.GetJson();
        DisabledMode1(KnownSubType);
        ToSingleLine(B, KnownSubType.Adorner, KnownSubType.RootKey);
	}

    internal void OnInlineSByte(TXlsxReader KnownSubObject, TProtection B, out bool KnownSubBlock)
    {
        TestSet();
        DocInfo(KnownSubObject, out KnownSubBlock);
        Globals.Fills.GetJson();
        ToSingleLine(B, KnownSubObject.Encryption, KnownSubObject.VerBuild);
    }

    /// <summary>
    /// Computes a running total for each sheet. Sheet i gets the value the globals returned plus
    /// what sheets 0..i-1 returned: with globals giving 1000 and sheet 0 giving 500, sheet 0 gets
    /// 1000 and sheet 1 gets 1500. The count check runs first, so each globals entry has a sheet to
    /// pair with.
    /// </summary>
    private void GetForeignKey(TEncryptionData CXSc_I, bool OnlyHeaders_I)
    {
        Globals.SharedStrings.PutBuffer();
        long k = Globals.ApplyTo(CXSc_I, OnlyHeaders_I);
        if (Globals.SheetCount != DetailedFlat._count) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
        for (int i = 0; i < Globals.SheetCount; i++)
        {
            Globals.GDCTest2(i, k);
            Globals.MarkChartSheet(i, DetailedFlat[i]._sheetType);
            k += DetailedFlat[i].ApplyTo(CXSc_I, OnlyHeaders_I);
        }
    }
    #endregion

    /// <summary>
    /// Single-sheet variant of GetForeignKey. Here sheetCount is used as a sheet index and is the
    /// only entry given the globals' returned value.
    /// </summary>
    private void SetupProcess(int sheetCount, TXlsCellRange rgs, TEncryptionData CXSc_I, bool OnlyHeaders_I)
    {
        Globals.SharedStrings.PutBuffer();
        long k = Globals.SetupContent(sheetCount, rgs, CXSc_I, OnlyHeaders_I);
        if (Globals.SheetCount != DetailedFlat._count) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
		
        Globals.GDCTest2(sheetCount, k);
    }

    /// <summary>
    /// Gives each sheet with an empty name a unique one. Names are compared ignoring case, and the
    /// globals' reserved name counts as taken. Each new name joins the set at once, so later blank
    /// sheets cannot reuse it.
    /// </summary>
    private void AddOutPt()
    {
        if (!AllSpecInt.HasUnnamedSheets) return;

        HashSet<string> ExistingSheetNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        ExistingSheetNames.Add(AllSpecInt.ReservedSheetName);
        for (int i = 0; i < DetailedFlat._count; i++)
        {
            string sheetName = DetailedFlat[i].SheetName;
            if (sheetName.Length > 0) ExistingSheetNames.Add(sheetName);
        }

        for (int i = 0; i < DetailedFlat._count; i++)
        {
            if (DetailedFlat[i].SheetName.Length == 0)
            {
                string sheetName = AllSpecInt.MakeSelection(i);
                int j = 0;
                string sheetNameBase = "";
                // Loops while the candidate is taken or fails the BoolValueBasic check. The base
                // comes once from the first candidate, then "B", "B1", "B2" and so on are tried
                // for a base "B". The counter is capped just above the sheet count plus 10.
                while (ExistingSheetNames.Contains(sheetName) || !TCodeNameRecord.BoolValueBasic(sheetName, false))
                {
                    if (sheetNameBase == "") sheetNameBase = TCodeNameRecord.ClassNameTest(sheetName);
                    if (j == 0) sheetName = sheetNameBase; else sheetName = sheetNameBase + j.ToString();

                    if (j > DetailedFlat._count + 10) FlxMessages.ThrowException(FlxErr.ErrInternal); //safeguard
                    j++;
                }

                DetailedFlat[i].ArglistCall(sheetName, true);
                ExistingSheetNames.Add(sheetName);
            }
        }
    }

    private void OnBeginRequest()
    {
        // Runs once per entry of ClauseHandlers, so each window keeps its own first shown tab and is
        // checked on its own.
        for (int i = 0; i < AllSpecInt.ClauseHandlers.Length; i++)
        {
            // Scanning from the last sheet down leaves firstVisible at the lowest visible index:
            // with sheets [hidden, visible, visible] it ends at 1.
            int firstVisible = -1;
            for (int j = DetailedFlat._count - 1; j >= 0; j--)
            {
                if (AllSpecInt.ChannelGetter(j) == TXlsSheetVisible.Visible) firstVisible = j;
                else if (DetailedFlat[j].DoEscapeTest(i)) XlsMessages.ThrowException(XlsErr.ErrHiddenSheetSelected);
            }

            // A workbook with every sheet hidden cannot be saved.
            if (firstVisible == -1) XlsMessages.ThrowException(XlsErr.ErrNoSheetVisible);

            int activeSheet = AllSpecInt.ToBigDecimal(i);

            // Replaces the first tab the window shows with the first visible sheet when the stored
            // value is out of range or points to a sheet that is not visible.
            if (activeSheet < 0 || activeSheet >= DetailedFlat._count || AllSpecInt.ChannelGetter(activeSheet) != TXlsSheetVisible.Visible)
            {
                AllSpecInt.WriteTypeID(i, firstVisible);
            }
        }
    }

    /// <summary>
    /// Run by GetHttpVerb after the sheets' LoadLibrary steps and before the font list step.
    /// </summary>
    private void MapMember() { AllSpecInt.CellFormats.MoveCaretRight(); }

    /// <summary>
    /// Full save: preparation first, then the per-sheet totals, then globals and sheets written in
    /// that order to the same writer and save data.
    /// </summary>
    internal void GetRecordCount(IXlsStreamWriter HeaderColor, TSaveData Mouse)
    {
        GetHttpVerb();
        GetForeignKey(HeaderColor.Encryption, Mouse.BodyResult);
        AllSpecInt.Setting(HeaderColor, Mouse);
        DetailedFlat.UnBind(HeaderColor, Mouse);
    }

    /// <summary>
    /// Preparation before a full save. Sheet names must exist (AddOutPt) before LoadLibrary walks
    /// the sheets, and OnBeginRequest runs last so it checks the final visibility and window
    /// values.
    /// </summary>
    internal void GetHttpVerb()
    {
        AddPInvokeInfo();
        MergeTo();
        AddOutPt();
        LoadLibrary();
        MapMember();
        AllSpecInt.FontList.GetSourceRange();

        AllSpecInt.ToNullableType();
        OnBeginRequest();
    }

    /// <summary>
    /// Shorter preparation: only LoadLibrary and the visible-tab check run. One TPxlSaveData object
    /// is shared by globals and sheets.
    /// </summary>
    internal void SaveToPxl(TPxlStream DataContext)
    {
        LoadLibrary();
        OnBeginRequest();
        TPxlSaveData Rs = new TPxlSaveData(AllSpecInt);
        AllSpecInt.SaveToPxl(DataContext, Rs);
        DetailedFlat.SaveToPxl(DataContext, Rs);
    }

    /// <summary>
    /// Saves the globals plus the one sheet at index sheetCount. The save data's Placemark names
    /// that sheet before the sheet writes itself.
    /// </summary>
    internal void GetTags(IXlsStreamWriter HeaderColor, TSaveData Mouse, int sheetCount, TXlsCellRange rgs)
    {
        MergeTo();
        AddOutPt();
        LoadLibrary();

        SetupProcess(sheetCount, rgs, HeaderColor.Encryption, Mouse.BodyResult);
        AllSpecInt.ObjectEvents(HeaderColor, Mouse, sheetCount, rgs);


        Mouse.Placemark = DetailedFlat[sheetCount];
        DetailedFlat[sheetCount].ObjectEvents(HeaderColor, Mouse, sheetCount, rgs);
    }

    #region Sheet Functions
    internal void CommonHandle()
    {
        int c = Sheets._count;
        for (int i = 0; i < c; i++)
            Sheets[i].FindContact.MakeDataJoin();
    }

    /// <summary>
    /// The unsupported-function list and mapping are set on xls only while the sheets run; the
    /// finally clears them even if a sheet throws. Sheets are passed 1-based indexes.
    /// </summary>
    internal void WordBoundary3(ExcelFile xls, TUnsupportedFormulaList encodeFunction, XmlPIMapping<TCellAddressWithFileName> h)
    {
        xls.FindTypeOrNull(encodeFunction, h, true);
        try
        {
            int c = Sheets._count;
            for (int i = 0; i < c; i++)
                Sheets[i].FindContact.CopyStream(xls, i + 1);
        }
        finally
        {
            xls.FindTypeOrNull(null, null, true);
        }
    }

    internal void CreateCommands()
    {
        int c = Sheets._count;
        for (int i = 0; i < c; i++)
            Sheets[i].FindContact.CompareBinding();
    }

    /// <summary>
    /// For each formula cell, IntBasic writes the formula's TestEndMarker into the same row and
    /// column with the same XF. When GoToCell is true, only formulas whose SetField returns true
    /// are written. Cells in each row are visited from the last one down.
    /// </summary>
    internal void SingleWrite(int SheetNo, bool GoToCell) 
    {
        TCellList XN = Sheets[SheetNo].FindContact;
        int rc = XN.RowCount;
        for (int r = 0; r < rc; r++)
        {
            for (int i = XN[r].Count - 1; i >= 0; i--)
            {
                TFormulaRecord f = XN[r][i].FormulaValue;
                if (f != null)
                {
                    if (!GoToCell || f.SetField())
                        XN.IntBasic(r, XN[r][i].Col, f.TestEndMarker, XN[r][i].XF, null);
                }
            }
        }
    }

    /// <summary>
    /// Walks the names from last to first, so if ReadTypeName removes name i, the indexes still to
    /// be visited stay the same.
    /// </summary>
    internal void NestedAwait()
    {
        for (int i = AllSpecInt.Names.Count - 1; i >= 0; i--)
        {
            if (AllSpecInt.Names[i].ParseNew(AllSpecInt.ExternalReferences)) AllSpecInt.Names.ReadTypeName(i, this);
        }
    }

    internal void TestTrue()
    {
        int c = Sheets._count;
        for (int i = 0; i < c; i++)
            Sheets[i].FindContact.ReplaceRule();
    }

    /// <summary>
    /// Runs the row step over every row of each sheet with the active sheet set to that sheet
    /// (1-based). The caller's active sheet is restored after the loop.
    /// </summary>
    internal void GetDetail(ExcelFile xls, bool table, bool outside, double tol, int minRightMargin, int minLeftMargin, int padding, TAutofitMerged autofitMerged)
    {
        int activeSheet = xls.ActiveSheet;

        int c = Sheets._count;
        for (int i = 0; i < c; i++)
        {
            xls.ActiveSheet = i + 1;
            Sheets[i].FindContact.GetMember(xls, 0, -1, 0, Sheets[i].FindContact.RowCount - 1, table, outside, false, tol, minRightMargin, minLeftMargin, padding, autofitMerged);
            Sheets[i].GetAllTypeMaps();
        }

        xls.ActiveSheet = activeSheet;
    }

    /// <summary>
    /// Reads and writes the same inverted flag as the R1C1 property above.
    /// </summary>
    internal bool ForceJsonDisabled
    {
        get { return !Globals.ForceJson.GuidField; }
        set { Globals.ForceJson.GuidField = !value; }
    }

    internal void WithMany(int sheet, TXlsCellRange source, int DestR1, int DestC1, int DestR2, int DestC2, TRangeCopyMode RowCopyMode, TFlxInsertMode insertMode, bool copyFormulaValues, TExcelObjectList resolvedObjects)
    {
        // && binds tighter than ||, so the overlap test applies only with a copy mode and a count.
        // Then the destination start may not fall inside the source's rows after its top. The last
        // row reached must not pass Max_Rows: source rows 2..4 copied 5 times from row 10 reach 10
        // + 3*5 - 1 = 24.
        if (source.Top > source.Bottom || source.Top < 0 || DestR1 > FlxConsts.Max_Rows || (RowCopyMode != TRangeCopyMode.None && DestR2 > 0 && source.Top < DestR1 && DestR1 <= source.Bottom || (DestR1 + (source.Bottom - source.Top + 1) * DestR2 - 1 > FlxConsts.Max_Rows || DestR1 < 0)))
            XlsMessages.ThrowException(XlsErr.ErrBadCopyRows, FlxConsts.Max_Rows + 1);
        // Same rules for columns, using DestC2 as the number of copies across.
        if (source.Left > source.Right || source.Left < 0 || DestC1 > FlxConsts.Max_Columns || (RowCopyMode != TRangeCopyMode.None && DestC2 > 0 && source.Left < DestC1 && DestC1 <= source.Right || (DestC1 + (source.Right - source.Left + 1) * DestC2 - 1 > FlxConsts.Max_Columns || DestC1 < 0)))
            XlsMessages.ThrowException(XlsErr.ErrBadCopyCols, FlxConsts.Max_Columns + 1);
        if (sheet < 0 || sheet >= Sheets._count) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, sheet, 0, Sheets._count - 1);

        TCopyContext rto = new TCopyContext(sheet, sheet, sheet, Globals, Globals, Sheets, Sheets, copyFormulaValues);
        rto.DoKeywordRole = resolvedObjects;

        // The sheets are changed first, then the globals with the same context; the sheet's last
        // step gets DestC2 > 0 as its flag.
        Sheets.TokenizeNumber(source, DestR1, DestC1, DestR2, DestC2, RowCopyMode, insertMode, rto);
        Globals.SendPhone(source, insertMode, DestR1, DestC1, DestR2, DestC2, rto);
        Sheets[sheet].GetInt32(Globals.Xls, sheet, source.Top, source.Bottom, DestC1, DestC1, DestC2 > 0);
    }

    /// <summary>
    /// Copies source of sheet sourceSheet of sourceWorkbook (this one or another) DestR2 times down or DestC2 times
    /// across onto sheet at (DestR1, DestC1), inserting nothing: the sheet list copies a range only inside one sheet
    /// and makes room for it (<see cref="WithMany"/>), the copy context carries the source workbook and sheet, and
    /// resolvedObjects, as <see cref="WithMany"/>'s does.
    /// </summary>
    internal void CopyRangeFrom(TWorkbook sourceWorkbook, int sourceSheet, int sheet, TXlsCellRange source, int DestR1, int DestC1, int DestR2, int DestC2, TRangeCopyMode RowCopyMode, TExcelObjectList resolvedObjects)
    {
        if (sheet < 0 || sheet >= Sheets._count) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, sheet, 0, Sheets._count - 1);
        if (sourceSheet < 0 || sourceSheet >= sourceWorkbook.Sheets._count) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, sourceSheet, 0, sourceWorkbook.Sheets._count - 1);
        TCopyContext rto = new TCopyContext(sheet, sourceSheet, sheet, sourceWorkbook.Globals, Globals, sourceWorkbook.Sheets, Sheets, false);
        rto.DoKeywordRole = resolvedObjects;
        Sheets[sheet].CopyRangeFrom(sourceWorkbook.Sheets[sourceSheet], source, DestR1, DestC1, DestR2, DestC2, RowCopyMode, rto);
    }

    internal void ForApplication(int sheet, TXlsCellRange source, TFlxInsertMode insertMode, bool isArray)
    {
        if (sheet >= Sheets._count || sheet < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, sheet, 0, Sheets._count - 1);

        TCopyContext rto = new TCopyContext(sheet, sheet, sheet, Globals, Globals, Sheets, Sheets, false);

        // With a mode that shifts nothing, only the sheet's own range step runs: the array form or
        // the plain one. Globals and other sheets are left as they are.
        if (insertMode == TFlxInsertMode.NoneDown || insertMode == TFlxInsertMode.NoneRight)
        {
            if (isArray) Sheets[sheet].AsInt64Test(source);
            else Sheets[sheet].TestFunction(source);
            return;
        }

        int dr = 0;
        int dc = 0;

        // One row down for the two down modes; any other shifting mode moves one column right.
        if (insertMode == TFlxInsertMode.ShiftRangeDown || insertMode == TFlxInsertMode.ShiftRowDown)
            dr = 1;
        else
            dc = 1;

        Sheets.SetAsIncoming(source, dr, dc, rto);

        Globals.CreateTypeMap(source, dr, dc, rto);
        Sheets[sheet].GetInt32(Globals.Xls, sheet, source.Top, source.Bottom, source.Left, source.Right, dc > 0);
    }

    internal void GetEffect(int sheet, TXlsCellRange source, int destTopLeftR1, int destTopLeftC1, bool copyFormulaValues)
    {
        // Both bounds must keep the moved block inside the grid: 3 rows moved to Max_Rows - 1 end
        // at Max_Rows + 1 and throw ErrBadMoveCall.
        if (source.Top > source.Bottom || source.Top < 0 || destTopLeftR1 + source.RowCount - 1 > FlxConsts.Max_Rows)
            XlsMessages.ThrowException(XlsErr.ErrBadMoveCall);
        if (source.Left > source.Right || source.Left < 0 || destTopLeftC1 + source.ColCount - 1 > FlxConsts.Max_Columns)
            XlsMessages.ThrowException(XlsErr.ErrBadMoveCall);
        if (sheet >= Sheets._count || sheet < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, sheet, 0, Sheets._count - 1);

        TCopyContext rto = new TCopyContext(sheet, sheet, sheet, Globals, Globals, Sheets, Sheets, false);

        Sheets.GetUserService(source, destTopLeftR1, destTopLeftC1, rto, copyFormulaValues);
        Globals.InitProducers(source, destTopLeftR1, destTopLeftC1, rto);
        // An AutoFilter the names took along gets its arrows where it landed.
        Sheets[sheet].GetInt32(Globals.Xls, sheet, destTopLeftR1, destTopLeftR1 + source.RowCount - 1, destTopLeftC1, destTopLeftC1 + source.ColCount - 1, Sheets[sheet].Cres3.StaticEvents.ConfirmNumber > 0);
    }

    internal void CSharpName(int sheet, int row)
    {
        // The check accepts any sheet up to and including the count; the globals are updated
        // before the sheet list.
        if (sheet > Sheets._count) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, sheet, 0, Sheets._count);

        Globals.ReadBig(sheet, row, this);
        Sheets.MoveCaretDown2(sheet, row);
    }

    internal void MergeDoc(int sheet, int colInsert, TNameUsageMap hp)
    {
        Globals.EvaluateAll(sheet, colInsert, hp);
        Sheets.BindThenBy(sheet, colInsert, hp);
    }

    /// <summary>
    /// Builds a usage map sized to the current name count, fills it from globals and sheets, and
    /// sets CommandGet only after filling.
    /// </summary>
    internal TNameUsageMap AddPropertyMap(int sheet, int row)
    {
        TNameUsageMap rpc = new TNameUsageMap(Globals.Names.Count, Globals.ExternalReferences, Globals.Names);
        MergeDoc(sheet, row, rpc);
        rpc.CommandGet = true;
        return rpc;
    }

    /// <summary>
    /// Inserts shiftColAmount sheets at position insertCount. With arg3 &gt;= 0, each is a copy of
    /// sheet arg3 of destWorkbook; otherwise each is a new worksheet or worksheetCopy. A null
    /// destWorkbook or arg3 of -1 means this workbook. Valid arg3 runs from -1 to the last sheet,
    /// and insertCount from 0 to the count.
    /// </summary>
    internal void ForSourceType(bool AddShapes, int arg3, int insertCount, int shiftColAmount, TWorkbook destWorkbook, TSheet worksheetCopy)
    {
        if (destWorkbook == null || arg3 == - 1) destWorkbook = this;

        if (arg3 >= destWorkbook.Sheets._count) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, arg3, -1, destWorkbook.Sheets._count - 1);
        if (insertCount > Sheets._count) XlsMessages.ThrowException(XlsErr.ErrInvalidSheetNo, insertCount, 0, Sheets._count);

        TSheet Pps = null;
        int Cp = 0;
        if (arg3 >= 0)
        {
            Pps = destWorkbook.Sheets[arg3];
            Cp = destWorkbook.Globals.BuildException(arg3);
        }

        int copyFrom = arg3;
        // Inserting inside the same workbook moves the source right: with 4 sheets, copying sheet
        // 2 with 2 inserted at 1 reads the source from index 4.
        if ((object)destWorkbook == this && arg3 >= insertCount) copyFrom += shiftColAmount;

        // The globals make room for the new sheets before any sheet object is inserted, so later
        // steps see the new numbering.
        Globals.BindSelect(insertCount, Cp, XlsMessages.GetString(XlsErr.BaseSheetName), shiftColAmount, destWorkbook.Sheets);

        for (int i = 0; i < Sheets._count; i++)
        {
            Sheets[i].FindContact.HandlePackage.TryWithKey();
            Sheets[i].TokenMissing.GetCorlib();
            Sheets[i].NonceLock.OnGripExpose();
        }

        TCopyContext CFTB_TMode = new TCopyContext(-1, -1, -1, destWorkbook.Globals, Globals, Pps, null, false);
        for (int i = 0; i < shiftColAmount; i++)
        {
            CFTB_TMode.GotoRemoval = insertCount + i;
            CFTB_TMode.LoginButton = copyFrom;
            CFTB_TMode.InlineSig = insertCount;
            CFTB_TMode.IoDispatcher = null;
            CFTB_TMode.InlineSig = insertCount + i;

            if (AddShapes)
                Globals.Names.Because(copyFrom, insertCount + i, 1, CFTB_TMode, (object)destWorkbook == this);

            // Without a source sheet, each pass inserts at insertCount itself, so each new sheet
            // lands before the one added in the previous pass.
            if (Pps == null)
            {
                TSheet s = worksheetCopy == null ? TWorksheet.CheckExists(Globals, Globals.Xls.XlsBiffVersion, Globals.Xls.ExcelFileFormat) : worksheetCopy;
                Sheets.InsertImpl(insertCount, s);
            }
            else
            {
                // Each copy goes at insertCount + i, keeping copies in order. The context then
                // points at the new sheet before SumAggregate, which reads it.
                Sheets.InsertImpl(insertCount + i, TSheet.ChooseReader(Pps, CFTB_TMode));
                CFTB_TMode.IoDispatcher = Sheets[insertCount + i];
                Sheets[insertCount + i].SumAggregate(CFTB_TMode);
            }
        }
    }

    /// <summary>
    /// Needs a context whose UsersStream is set; otherwise it throws an internal error.
    /// </summary>
    internal static TSheet RemoveBuffer2(TCopyContext RelationsHierarchyExpand)
    {
        if (RelationsHierarchyExpand.UsersStream == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
        return RelationsHierarchyExpand.UsersStream.Backslashes(RelationsHierarchyExpand);
    }

    /// <summary>
    /// Copies from Other, globals first and then sheets.
    /// </summary>
    internal void BodyDelegate(TWorkbook Other)
    {
        AllSpecInt.WriteTimestamp(Other.AllSpecInt);
        DetailedFlat.PeekChar(Other.DetailedFlat);
    }
    #endregion

    /// <summary>
    /// Returns true and the index when the name is known; otherwise returns false and passes back
    /// whatever negative value the name index gave.
    /// </summary>
    internal bool Compatible(string sheetName, out int sheet)
    {
        sheet = AllSpecInt.SheetList.NameIndex[sheetName];
        return sheet >= 0;
    }

    /// <summary>
    /// Sums the image counts of the drawing group and the header drawing group; a group with no
    /// image list adds 0.
    /// </summary>
    internal int Test3438()
    {
        int colorIndex = 0;
        if (AllSpecInt.DrawingGroup.Images != null) colorIndex += AllSpecInt.DrawingGroup.Images.ImageCount;
        if (AllSpecInt.HeaderDrawingGroup.Images != null) colorIndex += AllSpecInt.HeaderDrawingGroup.Images.ImageCount;
        return colorIndex;
    }
}
