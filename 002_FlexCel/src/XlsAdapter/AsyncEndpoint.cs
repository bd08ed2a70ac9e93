/*
 * Works out the byte size of the conditional-format records for a list of rows, or writes them,
 * and a null writer means a measuring pass. ResolveUrl sends each row through SubtractTest. That
 * method picks record type 2169 or 432 depending on whether every rule passes AddToNamespace,
 * spreads the row's ranges over CreateFolding records, and emits the rules after each header. Rows
 * whose rules go out through UpdateMessage leave a UrlHelper in a shared pending list, stamped
 * with its record index and row. Once every row is done, EnsureDBSetup turns each pending helper
 * into 2171 records.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System;

#nullable disable
namespace FlexCel.XlsAdapter;

internal static class AsyncEndpoint
{
    internal static int ResolveUrl(TConditionalFormatList rows, IXlsStreamWriter writer,
        TSaveData options, FlexCel.Core.TXlsCellRange range)
    {
        var size = 0;
        var dynList = new List<UrlHelper>();

        // Numbers the main records across all rows, starting at 1; SubtractTest advances it once
        // per record, so each queued helper carries the number of the record it belongs to.
        var counter = 1;
        for (var row = 0; row < rows.h3e7b7e731a0d429cbe63171117d32988; row++)
        {
            size += SubtractTest(rows[row], ref counter, writer, options,
                range, dynList);
        }

        for (var i = 0; i < dynList.Count; i++)
            size += EnsureDBSetup(dynList[i], writer, options);

        // In the writing pass SubtractTest adds 0, so the total then covers only the helper
        // records.
        return size;
    }

    private static int SubtractTest(TCondFmt row, ref int index, IXlsStreamWriter writer,
        TSaveData options, FlexCel.Core.TXlsCellRange range, List<UrlHelper> pending)
    {
        // Rows with a null or empty rule array produce no records and queue no helper.
        if (row.f782ef720e30741a281a1d5a90609cd59 == null || row.f782ef720e30741a281a1d5a90609cd59.Length == 0)
            return 0;

        // With no filter range every range of the row counts; otherwise TestDoc(range) gives the
        // count the filter keeps. A count of zero skips the row and leaves the index unchanged.
        var calcLen = range == null
            ? row.xcccdd6325a96400bb1314c5014c693b3.kc9f4894f572547899aca8c5eee9c92be
            : row.xcccdd6325a96400bb1314c5014c693b3.TestDoc(range);

        if (calcLen == 0)
            return 0;

        // Number of records the calcLen ranges are spread over; every one of them repeats the rule
        // records that follow it.
        var seqCount = row.xcccdd6325a96400bb1314c5014c693b3.CreateFolding(calcLen);
        // True only when every rule passes AddToNamespace; that selects type 2169 and a range
        // offset 12 bytes larger.
        var needsLocal = AddDependency(options.EndXPos.bbd9ee7515c1646ecb777d518a9f9a49a,
            row.f782ef720e30741a281a1d5a90609cd59,
            row.xcccdd6325a96400bb1314c5014c693b3);

        var elemType = needsLocal ? (ushort)2169 : (ushort)432;
        var elemOffset = 4 + TCellRangeRecord.RecordSize;
        if (needsLocal)
            elemOffset += 12;

        int size;
        // Measuring pass: 4 header bytes, one range record with its 4-byte prefix, a second one
        // for type 2169, then the rule bytes.
        if (writer == null)
        {
            size = 4;
            if (needsLocal)
                size += 4 + TCellRangeRecord.RecordSize;

            size += 4 + TCellRangeRecord.RecordSize;

            UrlHelper firstUrl = null;
            if (needsLocal)
                size += CreatePool(row.f782ef720e30741a281a1d5a90609cd59,
                    row.xcccdd6325a96400bb1314c5014c693b3, writer, options);
            else
                size += RotateLeft(row.f782ef720e30741a281a1d5a90609cd59,
                    row.xcccdd6325a96400bb1314c5014c693b3, writer, options, out firstUrl);

            FindNestedType(row, index, pending, firstUrl);

            // The first record gets the helper itself and every further record gets a shallow
            // copy, so each copy can hold its own index while sharing the same rule references.
            for (var c = 1; c < seqCount; c++)
            {
                if (firstUrl != null)
                    FindNestedType(row, index + c, pending, firstUrl.ForFolder());
            }
            index += seqCount;

            // The per-record bytes plus 2 are counted once per record, and the ranges once
            // overall. With per-record bytes B, seqCount 2 and calcLen 3, the size is (B + 2) * 2
            // + 3 * TCellRangeRecord.RecordSize.
            size += 2;
            size *= seqCount;
            size += TCellRangeRecord.RecordSize * calcLen;
            return size;
        }

        // Rule count announced in each header: all rules for type 2169, otherwise the number of
        // rules failing AddToNamespace, capped at 3.
        var resizeNumber = InferWithType(options.EndXPos.bbd9ee7515c1646ecb777d518a9f9a49a, row.f782ef720e30741a281a1d5a90609cd59,
            row.xcccdd6325a96400bb1314c5014c693b3, needsLocal);

        for (var i = 0; i < seqCount; i++)
        {
            var urlSize = (ushort)row.xcccdd6325a96400bb1314c5014c693b3.GetElementType(i, calcLen, elemOffset);
            StringLength(row, index, writer, needsLocal, elemType, resizeNumber,
                urlSize);

            // All ranges are written when there is no filter range; otherwise StatusMessage5
            // writes record i's part using the filter.
            if (range == null)
                row.xcccdd6325a96400bb1314c5014c693b3.CreateUrl(writer, options, i);
            else
                row.xcccdd6325a96400bb1314c5014c693b3.StatusMessage5(writer, options,
                    i, calcLen, range);

            UrlHelper u = null;
            if (needsLocal)
                CreatePool(row.f782ef720e30741a281a1d5a90609cd59, row.xcccdd6325a96400bb1314c5014c693b3, writer, options);
            else
                RotateLeft(row.f782ef720e30741a281a1d5a90609cd59, row.xcccdd6325a96400bb1314c5014c693b3, writer, options, out u);

            // index advances by one per record, as the measuring pass advances it by seqCount.
            FindNestedType(row, index, pending, u);

            index++;
        }

        // The writing pass gets no size from this method.
        return 0;
    }

    /// <summary>
    /// Queues a helper only when one exists, stamping the record index and owning row that
    /// EnsureDBSetup reads back later.
    /// </summary>
    private static void FindNestedType(TCondFmt row, int index, List<UrlHelper> pending,
        UrlHelper helper)
    {
        if (helper != null)
        {
            helper.ArgLocals = index;

            helper.IsSingleProc = row;
            pending.Add(helper);
        }
    }

    /// <summary>
    /// Writes the header, then for type 2169 an extra block of 2169, 1 and the row's range record.
    /// Every record then carries entryCount and index shifted left by one (index 5 is written as
    /// 10). Both are checked casts, so values above 65535 throw OverflowException. The range record
    /// follows again.
    /// </summary>
    private static void StringLength(TCondFmt row, int index, IXlsStreamWriter writer,
        bool allFixed, ushort recordType, int entryCount,
        ushort recordSize)
    {
        writer.MakeVariable(recordType, recordSize);

        if (allFixed)
        {
            writer.ExpandNodes(2169);
            writer.ExpandNodes(1);
            writer.CreatePush(row.ReplayedOtp.TestPullTwice(true), TCellRangeRecord.RecordSize);
        }

        writer.ExpandNodes(checked((ushort)entryCount));
        writer.ExpandNodes(checked((ushort)(index << 1)));
        writer.CreatePush(row.ReplayedOtp.TestPullTwice(true), TCellRangeRecord.RecordSize);
    }

    /// <summary>
    /// Sorts a copy so the row's own rule array keeps its order; rules are then emitted in sorted
    /// order.
    /// </summary>
    private static int RotateLeft(TCondFmtRule[] entries, TCellRangeRecordList range, IXlsStreamWriter writer, TSaveData options, out UrlHelper helper)
    {
        var sorted = new TCondFmtRule[entries.Length];
        Array.Copy(entries, sorted, entries.Length);

        Array.Sort(sorted);
        return UpdateMessage(range, writer, options, sorted, out helper);
    }

    /// <summary>
    /// Emits a 433 record for each rule that fails AddToNamespace and whose encoding reports a
    /// non-zero endTest. Each kept rule goes into the helper at slot 0, 1 or 2, so the helper stays
    /// null when none is kept. The length counts 4 header bytes plus endTest, not the array length.
    /// </summary>
    private static int UpdateMessage(TCellRangeRecordList range, IXlsStreamWriter writer,
        TSaveData options, TCondFmtRule[] entries, out UrlHelper helper)
    {
        helper = null;
        var len = 0;
        var seqCount = 0;

        for (var i = 0; i < entries.Length; i++)
        {
            if (!AddToNamespace(options.EndXPos.bbd9ee7515c1646ecb777d518a9f9a49a, entries[i], range))
            {
                var urlType = Startup.HandleEvent(options.EndXPos.TimeSpanField, options.EndXPos.bbd9ee7515c1646ecb777d518a9f9a49a,
                    entries[i], range, options.EndXPos.Names, options.AdditionMask,
                    options.AdditionMask == null, out var endTest);
                if (endTest != 0)
                {
                    // A fourth emittable rule ends the loop at once, keeping at most three.
                    if (seqCount >= 3)
                        return len;

                    helper ??= new UrlHelper();

                    helper.AddKeyAndValue(seqCount, entries[i]);
                    len += 4 + endTest;

                    if (writer != null)
                    {
                        writer.MakeVariable(433, checked((ushort)urlType.Length));
                        writer.CreatePush(urlType, urlType.Length);
                    }

                    seqCount++;
                }
            }
        }

        return len;
    }

    /// <summary>
    /// Emits every rule as a 2170 record with no cap, counting 4 header bytes plus whatever
    /// PrintDouble reports for each.
    /// </summary>
    private static int CreatePool(TCondFmtRule[] entries, TCellRangeRecordList range, IXlsStreamWriter writer, TSaveData options)
    {
        var len = 0;
        for (var j = 0; j < entries.Length; j++)
        {
            var sizePlus = PrintDouble(entries[j], range, writer, options);
            len += 4 + sizePlus;
        }

        return len;
    }

    /// <summary>
    /// Returns the additionalBytes from TCf12Record.HandleResize, not the length of the written
    /// array; whether AdditionMask is null is passed as a flag.
    /// </summary>
    private static int PrintDouble(TCondFmtRule entry, TCellRangeRecordList range, IXlsStreamWriter writer,
        TSaveData options)
    {
        var ret = TCf12Record.HandleResize(options.EndXPos.TimeSpanField, options.EndXPos.bbd9ee7515c1646ecb777d518a9f9a49a,
            entry, range, options.EndXPos.Names,
            options.AdditionMask, options.AdditionMask == null, out var additionalBytes);

        if (writer != null)
        {
            writer.MakeVariable(2170, checked((ushort)ret.Length));
            writer.CreatePush(ret, ret.Length);
        }

        return additionalBytes;
    }

    /// <summary>
    /// Stops as soon as three failing rules are seen, so five such rules give 3.
    /// </summary>
    private static int InferWithType(TDxfList location, TCondFmtRule[] entries, TCellRangeRecordList range,
        bool allFixed)
    {
        if (allFixed)
            return entries.Length;

        var count = 0;
        for (var i = 0; i < entries.Length; i++)
        {
            if (!AddToNamespace(location, entries[i], range))
                count++;

            if (count >= 3)
                return 3;
        }

        return count;
    }

    /// <summary>
    /// Returns true for an empty array, though SubtractTest returns before calling it with one.
    /// </summary>
    private static bool AddDependency(TDxfList location, TCondFmtRule[] entries, TCellRangeRecordList range)
    {
        for (var i = 0; i < entries.Length; i++)
        {
            if (!AddToNamespace(location, entries[i], range))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Kinds 2 to 4 always qualify. Kinds 5 to 17 qualify when the range list's
    /// kc9f4894f572547899aca8c5eee9c92be value, which SubtractTest uses as the range count, is not
    /// 1. Any other rule qualifies only if Birthdates(location) returns true.
    /// </summary>
    private static bool AddToNamespace(TDxfList location, TCondFmtRule entry, TCellRangeRecordList range)
    {
        var kind = (int)entry.Kind;
        if (kind >= 2 && kind <= 4)
            return true;

        if (kind >= 5 && kind <= 17 && range.kc9f4894f572547899aca8c5eee9c92be != 1)
            return true;

        if (entry.Birthdates(location))
            return true;

        return false;
    }

    /// <summary>
    /// Walks every rule of the helper's row, not just the stored ones. StepInto gives slot 0 to 2,
    /// or -1 for a rule the helper did not keep, and such a rule is written with an extra record.
    /// </summary>
    private static int EnsureDBSetup(UrlHelper helper, IXlsStreamWriter writer, TSaveData options)
    {
        var len = 0;
        var tmp = helper.IsSingleProc;
        for (var j = 0; j < tmp.f782ef720e30741a281a1d5a90609cd59.Length; j++)
        {
            var inst = helper.StepInto(tmp.f782ef720e30741a281a1d5a90609cd59[j]);
            var useB = inst < 0;

            len += NewLines2(tmp.f782ef720e30741a281a1d5a90609cd59[j], tmp.ReplayedOtp, tmp.xcccdd6325a96400bb1314c5014c693b3, writer,
                options, useB, helper.ArgLocals, inst);
        }

        return len;
    }

    /// <summary>
    /// Writes a 2171 record tied to the main record index and the rule's slot, adding 4 header
    /// bytes to usrLen. For a rule outside the helper it also writes a 2170 record through
    /// PrintDouble and counts that record's bytes plus another 4-byte header.
    /// </summary>
    private static int NewLines2(TCondFmtRule entry, TCellRangeRecord blob, TCellRangeRecordList range, IXlsStreamWriter writer,
        TSaveData options, bool isExtra, int index, int position)
    {
        var ret = GenInterface.Rotate(options.AdditionMask, options.EndXPos.bbd9ee7515c1646ecb777d518a9f9a49a,
            entry, blob, writer == null, isExtra,
            index, position, out var usrLen);

        if (writer != null)
        {
            writer.MakeVariable(2171, checked((ushort)ret.Length));
            writer.CreatePush(ret, ret.Length);
        }

        usrLen += 4;

        if (isExtra)
        {
            usrLen += PrintDouble(entry, range, writer, options);
            usrLen += 4;
        }

        return usrLen;
    }

    /// <summary>
    /// Runs ResolveUrl with no writer, so nothing is written and only the size comes back. The save
    /// options target Excel2003 with all error actions and no palette or border list.
    /// </summary>
    internal static long TestAndInNotIn(TConditionalFormatList rows, FlexCel.Core.TXlsCellRange range,
        TWorkbookGlobals globals)
    {
        return ResolveUrl(rows, null,
            new TSaveData((FlexCel.Core.IFlexCelPalette)null, (TBorderList)null, globals,
                FlexCel.Core.TXlsBiffVersion.Excel2003, FlexCel.Core.TExcelFileErrorActions.All),
            range);
    }
}
