/*
 * Computes the size of a workbook's per-sheet rule records when weeks is null, and otherwise emits
 * those records through weeks. MiDarkBlue runs every sheet through CheckFullName. CheckFullName
 * splits the sheet's rows into ranges and emits, for each range, a header, then range data, then
 * the rule records, and queues a LeafOEM2 carrying a serial number. A second pass, EmbedFonts,
 * then emits one extended record per rule for every queued entry, using the serial and sheet
 * stored in it. ExecuteNext uses the size-only mode.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    static class FooModel
    {
        internal static int MiDarkBlue(PdbWriter state, JReMatcher weeks, CompletionData msgData, TXlsCellRange exportRange)
        {

            int bytes = 0;
            // Serials start at 1 and go into CheckFullName by ref, so in write mode they keep
            // counting across sheets instead of restarting per sheet.
            int SerialBase = 1;

            // GenVarValue fills this during the first loop, and it must be complete before the
            // second loop reads the serial and sheet stored in each entry.
            List<LeafOEM2> sheetsToEmbedFonts = [];


            for (int s = 0; s < state.Cached; s++)
            {
                // In write mode CheckFullName returns 0, so this sum only carries sizes when weeks
                // is null.
                bytes += CheckFullName(state[s], ref SerialBase, weeks, msgData, exportRange, sheetsToEmbedFonts);
            }

            for (int s = 0; s < sheetsToEmbedFonts.Count; s++)
            {
                bytes += EmbedFonts(sheetsToEmbedFonts[s], weeks, msgData);
            }


            return bytes;
        }

        private static int CheckFullName(JobBuilder sheet, ref int SerialBase, JReMatcher weeks, CompletionData msgData, TXlsCellRange exportRange, List<LeafOEM2> sheetsToEmbedFonts)
        {
            // A sheet whose rule array is null or empty contributes nothing and queues nothing.
            if (sheet.SupportedTypes == null || sheet.SupportedTypes.Length == 0) return 0;

            // Without an export range every row counts, otherwise only the rows the range covers;
            // zero rows means the sheet emits nothing.
            int rowsInSheet = exportRange == null ? sheet.GREETING.ExtraParam : sheet.GREETING.TextBoxLoaded(exportRange);

            if (rowsInSheet == 0) return 0;
            // rangeCount is how many header-plus-rules blocks the rows are split into, and both
            // branches below repeat their work once per block.
            int rangeCount = sheet.GREETING.Shorthands(rowsInSheet); 
            // useData is true only when WriteElements returns true for every rule, and then each
            // rule goes out through EnumerateFiles with no limit of three.
            bool useData = TryGetIndex(msgData.ElementNames.Value4, sheet.SupportedTypes, sheet.GREETING);

            ushort theme = (useData ? (ushort)0x879 : (ushort)0x1B0);
            int themeSize = 4 + SettingsObject.ModifierTokens; //range 
            if (useData) themeSize += 12; //12 for the 3 cf12 records.

            // Size-only mode sizes one block and multiplies it. Example with useData false, rule
            // records totalling R bytes, rangeCount 2 and rowsInSheet 5: (4 + 4 + ModifierTokens +
            // R + 2) * 2 + 5 * ModifierTokens.
            if (weeks == null)
            {
                int bytesInSheet = 4; //BOF + EOF
                if (useData) bytesInSheet += 4 + SettingsObject.ModifierTokens; //cf12
                bytesInSheet += 4 + SettingsObject.ModifierTokens; //range

                LeafOEM2 resolvedToMatch = null;
                if (useData) bytesInSheet += EnumerateFiles(sheet.SupportedTypes, sheet.GREETING, weeks, msgData);
                else bytesInSheet += GetRowType(sheet.SupportedTypes, sheet.GREETING, weeks, msgData, out resolvedToMatch);

                GenVarValue(sheet, SerialBase, sheetsToEmbedFonts, resolvedToMatch);

                // Each extra range gets its own copy from ReturnJob with the next serial, so the
                // extended pass is sized once per range.
                for (int c = 1; c < rangeCount; c++)
                {
                    if (resolvedToMatch != null) GenVarValue(sheet, SerialBase + c, sheetsToEmbedFonts, resolvedToMatch.ReturnJob());
                }



                bytesInSheet += 2; //EOF
                bytesInSheet *= rangeCount;
                bytesInSheet += SettingsObject.ModifierTokens * rowsInSheet; //For the ranges.
                return bytesInSheet;
            }


            // Rule count announced in every header: all rules on the useData path, at most 3
            // otherwise.
            int tid = CreateForLine(msgData.ElementNames.Value4, sheet.SupportedTypes, sheet.GREETING, useData);

            for (int r = 0; r < rangeCount; r++)
            {
                // The checked cast throws OverflowException for a key above 65535 instead of
                // wrapping it.
                ushort RowRangeKey = checked((ushort)sheet.GREETING.BracesInQuotes(r, rowsInSheet, themeSize));
                AddWriter(sheet, SerialBase, weeks, useData, theme, tid, RowRangeKey);


                // Range-specific data is emitted right after the header and before the rule
                // records.
                if (exportRange == null)
                    sheet.GREETING.TestLessThan(weeks, msgData, r);
                else
                    sheet.GREETING.GetPixel(weeks, msgData, r, rowsInSheet, exportRange);


                LeafOEM2 resolved = null;
                if (useData) EnumerateFiles(sheet.SupportedTypes, sheet.GREETING, weeks, msgData);
                else GetRowType(sheet.SupportedTypes, sheet.GREETING, weeks, msgData, out resolved);

                // resolved stays null when no basic record came out; then nothing is queued for
                // this range, but the serial still advances.
                GenVarValue(sheet, SerialBase, sheetsToEmbedFonts, resolved);
                SerialBase++;
            }


            // Write mode reports no size, because everything has already gone to weeks.
            return 0;
        }

        /// <summary>
        /// Stamps the serial and owning sheet onto the entry and queues it for EmbedFonts; a null
        /// entry, from a range with no basic records, is skipped.
        /// </summary>
        private static void GenVarValue(JobBuilder sheet, int LoadedQueue, List<LeafOEM2> sheetsToEmbedFonts, LeafOEM2 resolvedToMatch)
        {
            if (resolvedToMatch != null)
            {
                resolvedToMatch.String1 = LoadedQueue;
                resolvedToMatch.IsErrorEnabled = sheet;
                sheetsToEmbedFonts.Add(resolvedToMatch);
            }
        }

        /// <summary>
        /// Emits one range header: the id and key, then on the useData path a marker pair and a
        /// ContainerStack block, then the rule count, the serial shifted left by one and the block
        /// again. Serial 5 is written as 10, and a serial of 32768 or more makes the checked cast
        /// throw.
        /// </summary>
        private static void AddWriter(JobBuilder sheet, int QueueState, JReMatcher weeks, bool useData, ushort theme, int tid, ushort RowRangeKey)
        {
            weeks.DeserializeId(theme, RowRangeKey);

            if (useData)
            {
                weeks.TestSQLite10(0x879);
                weeks.TestSQLite10(1);
                weeks.GenericMethod(sheet.ContainerStack.RemapBlockCopy(true), SettingsObject.ModifierTokens);
            }

            weeks.TestSQLite10(checked((ushort)tid));
            weeks.TestSQLite10(checked((ushort)(QueueState << 1)));
            weeks.GenericMethod(sheet.ContainerStack.RemapBlockCopy(true), SettingsObject.ModifierTokens);
        }




        private static int GetRowType(RoutingState[] cf, TypeIcon o, JReMatcher weeks, CompletionData msgData, out LeafOEM2 theCondition)
        {
            // Sorting a copy leaves the sheet's own rule order unchanged, and EmbedFonts later
            // walks that order.
            RoutingState[] sortedConditions = new RoutingState[cf.Length];
            Array.Copy(cf, sortedConditions, cf.Length);
            Array.Sort(sortedConditions);

            return OnInlineInt32(o, weeks, msgData, sortedConditions, out theCondition);
        }

        /// <summary>
        /// Builds a basic record for each rule that WriteElements returns false for, in sorted
        /// order. The first three non-empty records go into theCondition by slot, and each adds 4
        /// header bytes plus its size. A fourth non-empty record is built but then ends the loop
        /// without being counted or written. theCondition stays null when no rule yields a record.
        /// </summary>
        private static int OnInlineInt32(TypeIcon o, JReMatcher weeks, CompletionData msgData, RoutingState[] sortedConditions, out LeafOEM2 theCondition)
        {
            theCondition = null;
            int resultBytes = 0;
            int resultCount = 0;
            for (int c = 0; c < sortedConditions.Length; c++)
            {
                if (!WriteElements(msgData.ElementNames.Value4, sortedConditions[c], o))
                {
                    int recordSize;
                    var cfRecords = MethodData.FromRgb(msgData.ElementNames.Pack1, msgData.ElementNames.Value4, sortedConditions[c], o, msgData.ElementNames.NewLineType, msgData.FirstToSecond, msgData.FirstToSecond == null, out recordSize);
                    // A rule whose record is empty takes no slot and does not count toward the
                    // three.
                    if (recordSize == 0) continue;

                    if (resultCount >= 3) break;

                    if (theCondition == null)
                    {
                        theCondition = new LeafOEM2();
                    }
                    theCondition.ToBufferPool(resultCount, sortedConditions[c]);
                    resultBytes += 4 + recordSize;

                    if (weeks != null)
                    {
                        ushort cfRecordId = (ushort)0x1B1;
                        // The checked cast throws when the record is longer than 65535 bytes.
                        weeks.DeserializeId(cfRecordId, checked((ushort)unchecked(cfRecords.Length)));
                        weeks.GenericMethod(cfRecords, cfRecords.Length);

                    }


                    resultCount++;
                }

            }

            return resultBytes;
        }



        /// <summary>
        /// Every rule is emitted, with no limit of three, and each adds 4 header bytes to the size
        /// that ShowLineMargin reports.
        /// </summary>
        private static int EnumerateFiles(RoutingState[] cf, TypeIcon o, JReMatcher weeks, CompletionData msgData)
        {
            int totalBytes = 0;
            for (int c = 0; c < cf.Length; c++)
            {
                int bytes = ShowLineMargin(cf[c], o, weeks, msgData);
                totalBytes += 4 + bytes; //CF12 Record
            }

            return totalBytes;
        }


        /// <summary>
        /// Returns the payload size reported by ResolveCore, without the 4 header bytes that
        /// callers add; the id and payload are emitted only when weeks is set.
        /// </summary>
        private static int ShowLineMargin(RoutingState cf, TypeIcon o, JReMatcher weeks, CompletionData msgData)
        {
            int bytes;
            var cd = ActionJackson.ResolveCore(msgData.ElementNames.Pack1, msgData.ElementNames.Value4, cf, o, msgData.ElementNames.NewLineType, msgData.FirstToSecond, msgData.FirstToSecond == null, out bytes);
            if (weeks != null)
            {
                const ushort CONDITIONPART = 0x87A;
                weeks.DeserializeId(CONDITIONPART, checked((ushort)unchecked(cd.Length)));
                weeks.GenericMethod(cd, cd.Length);
            }
            return bytes;
        }

        /// <summary>
        /// Example: with five rules and WriteElements false for rules 0, 2 and 3, CIndex reaches 3
        /// at i = 3 and 3 is returned without looking at rule 4.
        /// </summary>
        private static int CreateForLine(ExecutionState c, RoutingState[] cf, TypeIcon o, bool useData)
        {
            if (useData) return cf.Length;

            //This record supports up to 3 rules. Use one CF record for anything else.
            int CIndex = 0;
            for (int i = 0; i < cf.Length; i++)
            {
                if (!WriteElements(c, cf[i], o))
                {
                    CIndex++;
                }
                if (CIndex >= 3)
                {
                    return 3;
                }
            }


            return CIndex;
        }

        

        /// <summary>
        /// An empty array gives true, but CheckFullName returns before calling this with one.
        /// </summary>
        private static bool TryGetIndex(ExecutionState c, RoutingState[] cf, TypeIcon o)
        {
            for (int i = 0; i < cf.Length; i++)
            {
                if (!WriteElements(c, cf[i], o))
                {
                    return false;
                }
            }
            return true;
        }

           /// <summary>
           /// Returns true for duplicate, unique and rank kinds, and for the listed kinds unless
           /// o.ExtraParam is 1; every other case is decided by ReadCallSite. A true result keeps
           /// the rule out of the basic records and out of the header's rule count.
           /// </summary>
           private static bool WriteElements(ExecutionState c, RoutingState cf, TypeIcon o)
        {
            switch (cf.MaxLength)
            {
                case TConditionalFormatKind.DuplicateValues:
                case TConditionalFormatKind.UniqueValues:
                case TConditionalFormatKind.Rank:
                    return true;

                case TConditionalFormatKind.ColorScale:
                case TConditionalFormatKind.IconSet:
                case TConditionalFormatKind.DataBar:
                case TConditionalFormatKind.Top10:
                case TConditionalFormatKind.Average:
                case TConditionalFormatKind.ContainsText:
                case TConditionalFormatKind.NotContainsText:
                case TConditionalFormatKind.BeginsWith:
                case TConditionalFormatKind.EndsWith:
                case TConditionalFormatKind.ContainsBlanks:
                case TConditionalFormatKind.NotContainsBlanks:
                case TConditionalFormatKind.ContainsErrors:
                case TConditionalFormatKind.NotContainsErrors:
                    if (o.ExtraParam != 1)
                        return true;

                    break;

                default:
                    break;
            }

            if (cf.ReadCallSite(c)) return true;
            return false;
        }

        /// <summary>
        /// Walks every rule of the stored sheet in its original order; a negative index from
        /// TestListOfT sets badRange for that rule.
        /// </summary>
        private static int EmbedFonts(LeafOEM2 sheetCF, JReMatcher weeks, CompletionData msgData)
        {
            var counter = 0;
            var sheet = sheetCF.IsErrorEnabled;
            for (int c = 0; c < sheet.SupportedTypes.Length; c++)
            {
                int bodyStartIndex = sheetCF.TestListOfT(sheet.SupportedTypes[c]);
                bool badRange = bodyStartIndex < 0;
                counter += OnClosing(sheet.SupportedTypes[c], sheet.ContainerStack, sheet.GREETING, weeks, msgData, badRange, sheetCF.String1, bodyStartIndex);
            }

            return counter;
        }

        /// <summary>
        /// Each rule costs its own record plus 4 header bytes. When badRange is set, it also costs
        /// a ShowLineMargin record and another 4 header bytes. weeks == null is passed on as a
        /// size-only flag.
        /// </summary>
        private static int OnClosing(RoutingState cf, SettingsObject settings, TypeIcon o, JReMatcher weeks, CompletionData msgData, bool badRange, int serialNumber, int bodyStartIndex)
        {

            int bytes;
            var cd = AssetBase.DetectNetFx(msgData.FirstToSecond, msgData.ElementNames.Value4, cf, settings, weeks == null, badRange, serialNumber, bodyStartIndex, out bytes);
            if (weeks != null)
            {
                weeks.DeserializeId(0x87B, checked((ushort)unchecked(cd.Length)));
                weeks.GenericMethod(cd, cd.Length);
            }

            bytes += 4;
            if (badRange)
            {
                bytes += ShowLineMargin(cf, o, weeks, msgData); //cf12 extended
                bytes += 4;
            }

            return bytes;
        }

        /// <summary>
        /// Size-only entry: with weeks null nothing is emitted, and the int total is returned
        /// widened to Int64.
        /// </summary>
        internal static Int64 ExecuteNext(PdbWriter state, TXlsCellRange range, TCustomTableStyleData row)
        {
            return MiDarkBlue(state, null /*weeks*/, new CompletionData((IFlexCelPalette)null, (AccessorFn)null, row, TXlsBiffVersion.Excel2003, TExcelFileErrorActions.All), range);
        }
    }
}
