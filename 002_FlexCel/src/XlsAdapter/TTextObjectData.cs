/*
 * Reads, holds and writes a text object's data in the binary xls format: option flags, a second
 * ushort (OrigPos), six opaque bytes, rich text, a font and an optional linked formula. UseSetting
 * parses a loaded record together with its continuation chain, and splits any continuations after
 * the text and run data off into VnodeProcess. Test2x2x1 writes the header record (id 438), and
 * TestCode then writes the text and run table as continuation records (id 60); IsCompatible calls
 * TestCode with no writer to get the same byte count. The copy, insert, move, rename and
 * name-usage hooks only touch the linked formula, and TestUnmap can replace the stored text with
 * the formatted value of the cell that formula points to. The alignment getters decode bit fields
 * of Event7prepare and make horizontal and vertical alignment derive from each other when OrigPos
 * is not 0.
 */
using FlexCel.Core;
using System;
using System.Text;

namespace FlexCel.XlsAdapter;

internal class TTextObjectData : TObjectData
{
    /// <summary>
    /// Option flags, written back as the record's first ushort: bits 1–3 hold horizontal alignment,
    /// bits 4–6 vertical alignment, and bit 9 (0x200) backs k1a1a5356f4fa4f8f830a10fa4d833354.
    /// </summary>
    internal int Event7prepare;

    /// <summary>
    /// 0 leaves alignment as stored; any other value makes DisposeOutRec and ShowBalloon derive
    /// each axis from the other, with 2 and 3 respectively selecting the reversed mapping.
    /// </summary>
    internal int OrigPos;

    /// <summary>
    /// Read from offset 4 and written back unchanged; only Unlock resets them.
    /// </summary>
    private byte[] MD5NotPossible = new byte[6];

    private TRichString CheckedState;

    /// <summary>
    /// Read by index at offset 14; on save it is added to the target font list and the returned
    /// index is written.
    /// </summary>
    private TFlxFont ExtraQuery;

    /// <summary>
    /// Null when the ushort at offset 16 is 0; every formula hook checks it before touching
    /// LinkedFormula.
    /// </summary>
    private ResponseTypes SubmitButton;

    internal TTextObjectData()
    {
        // 530 is 0x212: the horizontal bits give 1 (left), the vertical bits give 1 (top), and bit
        // 9 is set. Unlock restores the same value.
        Event7prepare = 530;
    }

    internal override void UseSetting(TRecordLoader globals, TWorkbookGlobals names, TBaseRecord record)
    {
        NullAstNode nullAstNode = record as NullAstNode;
        Event7prepare = FlexCel.Core.ByteArrayConverter.GetUInt16(nullAstNode.RecordData, 0);
        OrigPos = FlexCel.Core.ByteArrayConverter.GetUInt16(nullAstNode.RecordData, 2);
        int end = 4;
        TXlsRecord AppendTail = nullAstNode;
        // AppendTail is a separate reference, so ReadAll can move it along the chain while
        // nullAstNode stays on the header.
        TContinuedRecordData.ReadAll(ref AppendTail, ref end, MD5NotPossible);
        // The text and runs live in the continuation records, while their sizes sit at offsets 10
        // and 12 of this record; this has to run before VnodeProcess is set.
        CheckedState = LoggerNameTest(nullAstNode, globals.Resouces);
        int v = FlexCel.Core.ByteArrayConverter.GetUInt16(nullAstNode.RecordData, 14);
        ExtraQuery = globals.Resouces.GetFont(v);
        // The formula begins at offset 16, and a ushort of 0 there means none; end advances by ref
        // inside the parser.
        end = 16;
        if (FlexCel.Core.ByteArrayConverter.GetUInt16(nullAstNode.RecordData, end) == 0)
        {
            SubmitButton = null;
        }
        else
        {
            SubmitButton = new ResponseTypes(nullAstNode.RecordData, ref end, names.Names, names.TimeSpanField);
        }
    }

    /// <summary>
    /// The font table from GetIndexer lets the run indices read from the file resolve to fonts of
    /// the loading workbook.
    /// </summary>
    private TRichString LoggerNameTest(NullAstNode record, IFlexCelFontList fonts)
    {
        OnProgramExit(record, out var text, out var runs);
        return new TRichString(text, runs, GetIndexer(fonts));
    }

    private void OnProgramExit(NullAstNode record, out string text, out TRTFRun[] runs)
    {
        text = string.Empty;
        runs = ValidateResult.GetStringIndex<TRTFRun>();
        if (record.NextContinue == null)
        {
            return;
        }
        // Character count at offset 10. When it is zero, every continuation goes to VnodeProcess
        // untouched and is detached from this record.
        int a = FlexCel.Core.ByteArrayConverter.GetUInt16(record.RecordData, 10);
        if (a == 0)
        {
            VnodeProcess = record.NextContinue;
            record.NextContinue = null;
            return;
        }
        TXlsRecord continueRecord = record.NextContinue;
        // The first byte of the text continuation is its option flag, so characters start at 1;
        // bit 0 of that flag selects 16-bit characters.
        int end = 1;
        if (continueRecord != null)
        {
            byte b = (byte)(continueRecord.RecordData[0] & 1);
            byte endValue = b;
            StringBuilder stringBuilder = new StringBuilder();
            TRecordStrings.TestAndNoArgs(ref continueRecord, ref end, stringBuilder, b, ref endValue, a);
            text = stringBuilder.ToString();
        }
        else
        {
            text = string.Empty;
        }
        // Offset 12 holds the run table size in bytes, at 8 bytes per run: for example, 24 gives 3
        // runs.
        a = FlexCel.Core.ByteArrayConverter.GetUInt16(record.RecordData, 12) / 8;
        runs = new TRTFRun[a];
        if (continueRecord != null)
        {
            // The runs start in the continuation after the one where reading the text stopped, at
            // offset 0.
            continueRecord = continueRecord.NextContinue;
        }
        end = 0;
        byte[] array = new byte[8];
        for (int i = 0; i < a; i++)
        {
            TContinuedRecordData.ReadAll(ref continueRecord, ref end, array);
            runs[i].FirstChar = FlexCel.Core.ByteArrayConverter.GetUInt16(array, 0);
            // Only the low 10 bits form the font index; the other 4 bytes of each run are skipped.
            runs[i].FontIndex = FlexCel.Core.ByteArrayConverter.GetUInt16(array, 2) & 0x3FF;
        }
        // Continuations past the run data move to VnodeProcess, and the chain is cut so they stay
        // out of this object's text.
        if (continueRecord != null && continueRecord.NextContinue != null)
        {
            VnodeProcess = continueRecord.NextContinue;
            continueRecord.NextContinue = null;
        }
        else
        {
            VnodeProcess = null;
        }
    }

    private TFlxFont TestWhereBIsD(IFlexCelFontList fonts, int index)
    {
        return fonts.GetFont(index);
    }

    /// <summary>
    /// Returns FontCount + 1 slots, where slot k holds GetFont(k). For FontCount 6, i = 0–3 fills
    /// slots 0–3; at i = 4, num becomes 1 and slots 4 and 5 are filled; i = 5 fills slot 6.
    /// </summary>
    internal TFlxFont[] GetIndexer(IFlexCelFontList fonts)
    {
        TFlxFont[] array = new TFlxFont[fonts.FontCount + 1];
        int num = 0;
        for (int i = 0; i < fonts.FontCount; i++)
        {
            if (i == 4)
            {
                num++;
                array[4] = TestWhereBIsD(fonts, 4);
            }
            array[i + num] = TestWhereBIsD(fonts, i + num);
        }
        return array;
    }

    internal override void Test2x2x1(IXlsStreamWriter writer, TSaveData saveData)
    {
        // The 16 fixed bytes are the flags (2), OrigPos (2), the six bytes, and then from TestCode
        // the text length (2), the run bytes (2) and the font (2). The formula size from
        // InsertReadable must match what ScanAssemblyOf writes.
        writer.MakeVariable(438, checked((ushort)(16 + InsertReadable())));
        writer.ExpandNodes(checked((ushort)Event7prepare));
        writer.ExpandNodes(checked((ushort)OrigPos));
        writer.CreatePush(MD5NotPossible, MD5NotPossible.Length);
        // With xls null, TestUnmap does not re-evaluate, so the stored CheckedState is written;
        // that may already be text refreshed by an earlier IsCompatible.
        TestCode(null, writer, saveData, saveData.EndXPos.Xls);
    }

    /// <summary>
    /// Byte size that ScanAssemblyOf writes: 2 for the zero placeholder when there is no formula.
    /// </summary>
    private int InsertReadable()
    {
        if (SubmitButton == null)
        {
            return 2;
        }
        return SubmitButton.BlobSizeHeader();
    }

    internal override long IsCompatible(ExcelFile xls)
    {
        // 20 is the 16 fixed bytes plus the 4-byte record header. TestCode, given no writer,
        // returns only the continuation bytes, and it refreshes CheckedState from a linked cell as
        // a side effect.
        return 20 + InsertReadable() + TestCode(xls, null, default(TSaveData), null);
    }

    /// <summary>
    /// Returns the byte count of the text and run continuations. It writes the three header
    /// ushorts, the font and the formula only when writer is non-null, and only then does it use
    /// fonts.
    /// </summary>
    internal int TestCode(ExcelFile xls, IXlsStreamWriter writer, TSaveData saveData, IFlexCelFontList fonts)
    {
        int num = 0;
        TRichString tRichString = TestUnmap(xls);
        if (tRichString == null)
        {
            tRichString = new TRichString();
        }
        string text = tRichString.Value;
        if (text == null)
        {
            text = string.Empty;
        }
        int num2 = text.Length;
        int num3 = tRichString.RTFRunCount;
        // Runs that begin past the end of the text are dropped, counting from the last run
        // backwards.
        while (num3 > 0 && tRichString.RTFRun(num3 - 1).FirstChar > num2)
        {
            num3--;
        }
        TRTFRun[] array = new TRTFRun[num3];
        for (int i = 0; i < num3; i++)
        {
            array[i] = tRichString.RTFRun(i);
        }
        // The table must begin with a run at 0 and end with one at the text length, and missing
        // ones are counted here: "Hello" with a single run at 2 gets 3 runs, at 0, 2 and 5.
        if (array.Length == 0 || array[0].FirstChar != 0)
        {
            num3++;
        }
        if (array.Length == 0 || array[array.Length - 1].FirstChar != num2)
        {
            num3++;
        }
        if (writer != null)
        {
            writer.ExpandNodes(checked((ushort)num2));
            // With empty text the run size is written as 0, and no continuation records follow.
            if (num2 > 0)
            {
                writer.ExpandNodes(checked((ushort)(8 * num3)));
            }
            else
            {
                writer.ExpandNodes(0);
            }
            IsElseIf(writer, fonts);
            ScanAssemblyOf(writer, saveData);
        }
        // For "Hello" with 3 runs, the text costs 5 + 4 + 1 = 10 bytes and the runs 24 + 4 = 28,
        // so the method returns 38.
        if (num2 > 0)
        {
            // When ReadEvents is true, the text goes out at two bytes per character with flag 1;
            // otherwise at one byte per character with flag 0.
            if (TRecordStrings.ReadEvents(text))
            {
                byte[] array2 = new byte[checked(num2 * 2)];
                Encoding.Unicode.GetBytes(text).CopyTo(array2, 0);
                num = PlusRegister1(writer, num, array2, 1);
            }
            else
            {
                byte[] array3 = new byte[num2];
                TRecordStrings.AddOrReplace(text, array3, 0);
                num = PlusRegister1(writer, num, array3, 0);
            }
            byte[] array4 = new byte[checked(num3 * 8)];
            int num4 = 0;
            // An added leading run occupies slot 0, left zero (FirstChar 0, font 0), so num4
            // shifts the stored runs one slot down. An added terminal run fills the last 8 bytes
            // with font 0.
            if (array.Length == 0 || array[0].FirstChar != 0)
            {
                num4++;
            }
            if (array.Length == 0 || array[array.Length - 1].FirstChar != num2)
            {
                FlexCel.Core.ByteArrayConverter.SetUInt16(array4, checked(array4.Length - 8), num2);
            }
            if (writer != null)
            {
                for (int j = 0; j < array.Length; j++)
                {
                    FlexCel.Core.ByteArrayConverter.SetUInt16(array4, checked((j + num4) * 8), array[j].FirstChar);
                    int num5 = array[j].FontIndex;
                    // Out-of-range indices fall back to font 0 of the rich string; the written
                    // value is whatever index AddFont returns in the target list.
                    if (num5 < 0 || num5 >= tRichString.MaxFontIndex)
                    {
                        num5 = 0;
                    }
                    FlexCel.Core.ByteArrayConverter.SetUInt16(array4, checked((j + num4) * 8 + 2), fonts.AddFont(tRichString.GetFont(num5)));
                }
                // A record holds at most 8224 bytes (1028 runs): a longer run table goes on in more
                // continuation records, as the text does.
                for (int start = 0; start < array4.Length; start += 8224)
                {
                    int length = Math.Min(8224, array4.Length - start);
                    writer.MakeVariable(60, checked((ushort)length));
                    writer.ResetVisited(array4, start, length);
                }
            }
            // The run table takes one continuation record per 8224 bytes: 4 header bytes each plus its data.
            num += array4.Length + 4 * ((array4.Length + 8223) / 8224);
        }
        return num;
    }

    /// <summary>
    /// Each record carries at most 8222 data bytes after the flag byte, and the size grows by 4
    /// header + 1 flag + data per record: 10000 bytes become 8222 and 1778. Since 8222 is even, no
    /// 16-bit character is split. The do-while always emits at least one record.
    /// </summary>
    private static int PlusRegister1(IXlsStreamWriter writer, int startSize, byte[] data, byte optionFlags)
    {
        int num = startSize;
        int num2 = data.Length;
        int num3 = 0;
        do
        {
            int num4 = ((num2 <= 8222) ? num2 : 8222);
            if (writer != null)
            {
                writer.MakeVariable(60, checked((ushort)(num4 + 1)));
                writer.CtorNull(optionFlags);
                writer.ResetVisited(data, num3, num4);
            }
            num += num4 + 4 + 1;
            num2 -= num4;
            num3 += num4;
        }
        while (num2 > 0);
        return num;
    }

    private void IsElseIf(IXlsStreamWriter writer, IFlexCelFontList fonts)
    {
        if (ExtraQuery == null)
        {
            writer.ExpandNodes(0);
        }
        else
        {
            writer.ExpandNodes(checked((ushort)fonts.AddFont(ExtraQuery)));
        }
    }

    private void ScanAssemblyOf(IXlsStreamWriter writer, TSaveData saveData)
    {
        if (SubmitButton == null)
        {
            writer.ExpandNodes(0);
        }
        else
        {
            SubmitButton.Quoted2(writer, saveData);
        }
    }

    /// <summary>
    /// Returns the object to its constructor state, including the inherited continuation tail.
    /// </summary>
    internal override void Unlock()
    {
        Event7prepare = 530;
        OrigPos = 0;
        MD5NotPossible = new byte[6];
        CheckedState = null;
        ExtraQuery = null;
        SubmitButton = null;
        VnodeProcess = null;
    }

    protected override TObjectData ReadRegex(TCopyContext workbook)
    {
        // The text and font are cloned, and the text's run fonts are registered with the
        // destination font list so they exist there when saving.
        TTextObjectData obj = new TTextObjectData();
        TTextObjectData caseInputModel = obj;
        caseInputModel.Event7prepare = Event7prepare;
        caseInputModel.OrigPos = OrigPos;
        if (CheckedState != null)
        {
            obj.CheckedState = (TRichString)CheckedState.Clone();
        }
        obj.WaitForDestroy(workbook.ScssOption.Xls);
        if (ExtraQuery != null)
        {
            obj.ExtraQuery = (TFlxFont)ExtraQuery.Clone();
        }
        if (SubmitButton != null)
        {
            obj.SubmitButton = SubmitButton.ExampleWith();
        }
        return obj;
    }

    /// <summary>
    /// Dereferences SubmitButton, so it is only used behind a null check.
    /// </summary>
    private TParsedTokenList LinkedFormula => SubmitButton.k3e0b9fde09454808b8f39e8db5467633;

    /// <summary>
    /// Moves the formula's references by rowOffset and colOffset when the object is copied.
    /// </summary>
    internal override void CompileResults(int rowOffset, int colOffset, TCopyContext workbook)
    {
        if (SubmitButton != null)
        {
            PixelateEffect.AddAcceptType(LinkedFormula, new TXlsCellRange(0, 0, -1, -1), -1, -1, 0, 0, rowOffset, colOffset, workbook, addOnlyIfVisible: true);
        }
    }

    /// <summary>
    /// Same adjustment, driven by rowCount and colCount inserted into cellRange, with no offset.
    /// </summary>
    internal override void HwndHook(TXlsCellRange cellRange, int rowCount, int colCount, TCopyContext workbook)
    {
        if (SubmitButton != null)
        {
            PixelateEffect.AddAcceptType(LinkedFormula, cellRange, -1, -1, rowCount, colCount, 0, 0, workbook, addOnlyIfVisible: true);
        }
    }

    internal override void InsertLayer()
    {
    }

    /// <summary>
    /// Moves references inside cellRange to newRow and newCol.
    /// </summary>
    internal override void RenameTeam(TXlsCellRange cellRange, int newRow, int newCol, TCopyContext workbook)
    {
        if (SubmitButton != null)
        {
            PixelateEffect.ShiftLeftTest(LinkedFormula, cellRange, -1, -1, newRow, newCol, workbook);
        }
    }

    internal override void UpdateChooser(string oldName, string newName)
    {
        if (SubmitButton != null)
        {
            // Replaces oldName with newName in the formula tokens.
            LinkedFormula.RemoveTail(oldName, newName);
        }
    }

    internal override void ShowInternal(TCopyContext workbook)
    {
        // From another workbook the copy (CompileResults) made the formula for this one already.
        if (SubmitButton != null && workbook.Conditional == workbook.ScssOption)
        {
            PixelateEffect.SetBoundary(LinkedFormula, workbook);
        }
    }

    internal override void Process1(TNameUsageMap list)
    {
        if (SubmitButton != null)
        {
            // Records in list the names the formula uses.
            PixelateEffect.ConvertAlias(LinkedFormula, list);
        }
    }

    internal override TAwaitedObjectRecord CanConvertTo()
    {
        return TAwaitedObjectRecord.NoDuration;
    }

    /// <summary>
    /// Only a single-token formula is evaluated. An empty sheet name means the active sheet, and
    /// only a positive sheet index proceeds. The formatted cell value replaces the text but keeps
    /// CheckedState's formatting, and that stays stored afterwards.
    /// </summary>
    internal TRichString TestUnmap(ExcelFile xls)
    {
        if (xls != null && SubmitButton != null && LinkedFormula.Count == 1)
        {
            TCellAddress tCellAddress = SubmitButton.InsertRecords(xls);
            if (tCellAddress != null)
            {
                int err = -1;
                int num = xls.ActiveSheet;
                if (!string.IsNullOrEmpty(tCellAddress.Sheet))
                {
                    num = xls.GetSheetIndex(tCellAddress.Sheet, false);
                }
                if (num > 0)
                {
                    object cellValue = xls.GetCellValue(num, tCellAddress.Row, tCellAddress.Col, ref err);
                    TUIColor color = TUIColor.Empty;
                    string s = (string)TFlxNumberFormat.FormatValue(cellValue, xls.GetCellVisibleFormatDef(num, tCellAddress.Row, tCellAddress.Col).Format, ref color, xls);
                    CheckedState = new TRichString(s, CheckedState, 0);
                }
            }
        }
        return CheckedState;
    }

    /// <summary>
    /// Clones the text so later changes by the caller do not reach this object, then registers its
    /// fonts.
    /// </summary>
    internal void IsBaseOf(TRichString text, IFlexCelFontList fonts)
    {
        if (text == null)
        {
            CheckedState = null;
        }
        else
        {
            CheckedState = (TRichString)text.Clone();
        }
        WaitForDestroy(fonts);
    }

    /// <summary>
    /// Adds the font of every run with a valid index to fonts, so that saving can resolve them;
    /// out-of-range indices are skipped.
    /// </summary>
    private void WaitForDestroy(IFlexCelFontList fonts)
    {
        if (CheckedState == null)
        {
            return;
        }
        for (int i = 0; i < CheckedState.RTFRunCount; i++)
        {
            int fontIndex = CheckedState.RTFRun(i).FontIndex;
            if (fontIndex >= 0 && fontIndex < CheckedState.MaxFontIndex)
            {
                fonts.AddFont(CheckedState.GetFont(fontIndex));
            }
        }
    }

    internal string CreateAnswer(ISharedFormulaSource cellList, TWorkbookGlobals names)
    {
        if (SubmitButton == null)
        {
            return "";
        }
        // Renders the formula relative to row 1, column 1; with no formula the result is the empty
        // string.
        return TFormulaToText.DrawImageTop(LinkedFormula, 1, 1, cellList, names, true, true, false, false, true, default(FermionTerm));
    }

    internal void AlterSettings(TParsedTokenList formula)
    {
        // A null formula removes the link, and the header then writes 2 zero bytes for it.
        if (formula == null)
        {
            SubmitButton = null;
        }
        else
        {
            SubmitButton = new ResponseTypes(formula);
        }
    }

    internal THFlxAlignment ReleaseLease()
    {
        // Bits 1–3: flags 0x214 give (532 >> 1) & 7 = 2, so center; values 0, 1, 5 and 6 fall to
        // left.
        switch ((Event7prepare >> 1) & 7)
        {
            case 2:
                return THFlxAlignment.center;
            case 3:
                return THFlxAlignment.right;
            case 4:
                return THFlxAlignment.justify;
            case 7:
                return THFlxAlignment.distributed;
            default:
                return THFlxAlignment.left;
        }
    }

    internal TDrawingAlignment DisposeOutRec()
    {
        // When OrigPos is not 0, horizontal alignment comes from the vertical bits, reversed when
        // OrigPos is 2.
        if (OrigPos == 0)
        {
            return StylesheetData();
        }
        return TDrawingRichString.DrawingHAlignFromAlign(Test2798(AddNonceRow(), OrigPos == 2));
    }

    internal TVFlxAlignment ShowBalloon()
    {
        // When OrigPos is not 0, vertical alignment comes from the horizontal bits, reversed when
        // OrigPos is 3.
        if (OrigPos == 0)
        {
            return AddNonceRow();
        }
        return DependsOnMsmq(ReleaseLease(), OrigPos == 3);
    }

    internal TVFlxAlignment AddNonceRow()
    {
        // Bits 4–6: flags 0x232 give (562 >> 4) & 7 = 3, so bottom; any other unlisted value gives
        // top.
        switch ((Event7prepare >> 4) & 7)
        {
            case 2:
                return TVFlxAlignment.center;
            case 3:
                return TVFlxAlignment.bottom;
            case 4:
                return TVFlxAlignment.justify;
            case 7:
                return TVFlxAlignment.distributed;
            default:
                return TVFlxAlignment.top;
        }
    }

    internal TDrawingAlignment StylesheetData()
    {
        return TDrawingRichString.DrawingHAlignFromAlign(ReleaseLease());
    }

    /// <summary>
    /// True only when a formula exists and has at least one token.
    /// </summary>
    public bool b24e827857cc841c9b07a5f820537807e => SubmitButton != null && SubmitButton.k3e0b9fde09454808b8f39e8db5467633.Count > 0;

    public bool k1a1a5356f4fa4f8f830a10fa4d833354
    {
        get
        {
            return (Event7prepare & 0x200) != 0;
        }
        set
        {
            if (value)
            {
                Event7prepare |= 512;
            }
            else
            {
                // -513 is ~0x200, so only bit 9 is cleared.
                Event7prepare &= -513;
            }
        }
    }

    /// <summary>
    /// Top maps to left and bottom to right, swapped when reversed. Center, justify and distributed
    /// keep their kind, and any other value acts as top.
    /// </summary>
    public static THFlxAlignment Test2798(TVFlxAlignment vAlign, bool reversed)
    {
        return vAlign switch
        {
            TVFlxAlignment.top => reversed ? THFlxAlignment.right : THFlxAlignment.left,
            TVFlxAlignment.center => THFlxAlignment.center,
            TVFlxAlignment.bottom => reversed ? THFlxAlignment.left : THFlxAlignment.right,
            TVFlxAlignment.justify => THFlxAlignment.justify,
            TVFlxAlignment.distributed => THFlxAlignment.distributed,
            _ => reversed ? THFlxAlignment.right : THFlxAlignment.left,
        };
    }

    /// <summary>
    /// General and left map to top and right to bottom, swapped when reversed. Fill and justify
    /// give justify, center and distributed keep their kind, and any other value acts as left.
    /// </summary>
    public static TVFlxAlignment DependsOnMsmq(THFlxAlignment hAlign, bool reversed)
    {
        return hAlign switch
        {
            THFlxAlignment.general => reversed ? TVFlxAlignment.bottom : TVFlxAlignment.top,
            THFlxAlignment.left => reversed ? TVFlxAlignment.bottom : TVFlxAlignment.top,
            THFlxAlignment.center => TVFlxAlignment.center,
            THFlxAlignment.right => reversed ? TVFlxAlignment.top : TVFlxAlignment.bottom,
            THFlxAlignment.fill => TVFlxAlignment.justify,
            THFlxAlignment.justify => TVFlxAlignment.justify,
            THFlxAlignment.distributed => TVFlxAlignment.distributed,
            _ => reversed ? TVFlxAlignment.bottom : TVFlxAlignment.top,
        };
    }
}
