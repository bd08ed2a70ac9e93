/*
 * Resolves a dataset-and-field reference in a report tag into a value taken from the current row
 * of a dataset range. PointIsVertex splits the tag text with StopService and handles the special
 * field names for captions, row count, row position and full dataset. It searches for the named
 * range among the enclosing ranges and then among child ranges. When the range is still missing,
 * it either creates one from the report's dataset or falls back to a default expression written
 * after the parameter delimiter. ToLineRange reads one column of the borrowed range's current row,
 * optionally mapped through a field list.
 */
using FlexCel.Core;


using System;
using System.Collections.Generic;


namespace FlexCel.Report
{
    internal class RouteConfig: ProcSym32
    {
        [Borrower]
        private readonly UpdateResult Unhandled;
        /// <summary>
        /// Column index to read. It is -1 for a row count reference and -2 for a row position
        /// reference, and both values are handed to GetParentPanel as they are.
        /// </summary>
        private readonly int ColumnCalendar;
        /// <summary>
        /// Field list from ReadListRange for full-dataset references; 0 otherwise.
        /// </summary>
        private readonly int InnerIndent;
        private RouteConfig(string Marshal, TOneCellValue Virtual, UpdateResult Mailbox, int ColumnLetter, int Redfine, TValueType DateStack, int MaybeWrong):base(Marshal, DateStack, Redfine)
        {
            Unhandled = Mailbox;
            ColumnCalendar = ColumnLetter;
            InnerIndent = MaybeWrong;
        }

        /// <summary>
        /// Searches only the direct children listed in AgeSpecified, ignoring case when matching
        /// the name and requiring a non-null JobStore. Returns null when there is no match or no
        /// child list.
        /// </summary>
        internal static UpdateResult SetExpandedSql(UpdateResult Intialize, string TableData)
        {
            if (Intialize == null || Intialize.AgeSpecified == null)
            {
                return null;
            }

            for (int i = 0; i < Intialize.AgeSpecified.DocumentSize; i++)
            {
                UpdateResult Rows = Intialize.AgeSpecified[i];

                if (Rows != null && Rows.JobStore != null && string.Equals(Rows.OriginalEvent, TableData, StringComparison.OrdinalIgnoreCase))
                {
                    return Rows;
                }
            }
            return null;
        }

        /// <summary>
        /// Splits the text at the first dataset separator into dataset name and field, then splits
        /// the field at the first parameter delimiter. SetProgress receives the rest as rich text
        /// cut from BasePath, so its formatting is kept. Without a separator it raises
        /// ErrMemberNotFound, unless ModelHasChecksum is set; in that case the whole text becomes
        /// origExpression.
        /// </summary>
        internal static void StopService(TRichString BasePath, out string origExpression, out string LineTensors, out TRichString SetProgress, bool ModelHasChecksum)
        {
            string
            expr = BasePath.ToString();
            int starti = 0; //For conditional insertion, count the extra chars at the start.
            int i = expr.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            MoveThumb(ReportTag.DbSeparator, ref expr, ref i, ref starti);
            if (i < 0)
            {
                if (!ModelHasChecksum)
                {
                    FlxMessages.ThrowException(FlxErr.ErrMemberNotFound, expr);
                }

                origExpression = expr;
                LineTensors = null;
                SetProgress = null;
                return;
            }

            origExpression = expr.Substring(0, i);
            var rem = expr.Substring(i + 1);

            int j = rem.IndexOf(ReportTag.ParamDelim);
            MoveThumb(ReportTag.ParamDelim.ToString(), ref rem, ref j, ref starti);
            LineTensors = j < 0 ? rem : rem.Substring(0, j);
            // starti adds back the marker characters removed by MoveThumb, so the offset lines up
            // with the unmodified BasePath.
            SetProgress = j < 0 ? null : BasePath.Substring(starti + i + 1 + j + 1);
        }

        /// <summary>
        /// Handles a name wrapped in StrDbStart and StrDbEnd; text not starting with StrDbStart is
        /// left unchanged. With one-character markers S and E and the text S,a,b,E followed by the
        /// delimiter and c, strend is 3. Both markers are dropped, leaving a,b, delimiter, c. The
        /// index becomes 3 - 1 - 1 + 1 = 2, which is the delimiter's new position, and starti grows
        /// by 2. Text that only ends with E loses both markers, and the index becomes -1.
        /// </summary>
        private static void MoveThumb(string DecompArgs, ref string SafePreferred, ref int ShouldApproveCallback, ref int EveryDirective)
        {
            if (SafePreferred.StartsWith(ReportTag.StrDbStart))
            {
                int strend = SafePreferred.IndexOf(ReportTag.StrDbEnd + DecompArgs, StringComparison.Ordinal);
                if (strend > 0)
                {
                    SafePreferred = SafePreferred.Remove(strend, ReportTag.StrDbEnd.Length);
                    SafePreferred = SafePreferred.Substring(ReportTag.StrDbStart.Length);
                    ShouldApproveCallback = strend - ReportTag.StrDbEnd.Length - ReportTag.StrDbStart.Length + 1;
                    EveryDirective += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
                    return;
                }

                if (SafePreferred.EndsWith(ReportTag.StrDbEnd))
                {
                    SafePreferred = SafePreferred.Substring(ReportTag.StrDbStart.Length, SafePreferred.Length - ReportTag.StrDbStart.Length - ReportTag.StrDbEnd.Length);
                    ShouldApproveCallback = -1;
                    EveryDirective += ReportTag.StrDbEnd.Length + ReportTag.StrDbStart.Length;
                }
            }
        }


        internal static ProcSym32 PointIsVertex(ExcelFile RequestedScope, UIRequestTools IsEventBus, int ADouble, TOneCellValue IsEmptyElement,
            TRichString BuildNumber, UpdateResult SpaWaxing, int IsPartialOnly,
            FlexCelReport Sparkplugs, bool StreamsToSend)
        {
            TRichString Parser = LATextReader.TestReconnect(BuildNumber, ReportTag.StrQuote);

            string Proto = Parser.ToString();
            string AbortError, EndLine;
            TRichString InnerResult;
            RouteConfig.StopService(Parser, out AbortError, out EndLine, out InnerResult, false);

            // Caption references go to DomRegion before any range lookup. Such a reference may
            // carry a prefix that ends in the caption name.
            if (string.Equals(EndLine, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) ||
                EndLine.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
            {
                return new DomRegion(Proto, IsEmptyElement, AbortError, IsPartialOnly, Sparkplugs, EndLine);
            }

            // Walks from the current range through its Desription chain to the first range whose
            // name matches.
            UpdateResult Rows = RouteConfig.ReadCallback(SpaWaxing, AbortError);


            // Row count falls back first to child ranges, then to a new single-cell range built
            // from the report's dataset and registered with the current range through
            // DoSecondPhase.
            if (string.Equals(EndLine, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
            {
                if (Rows == null || Rows.JobStore == null)
                {
                    Rows = RouteConfig.SetExpandedSql(SpaWaxing, AbortError);
                }

                if (Rows == null || Rows.JobStore == null)
                {
                    AccountStrings SeekAndResponse = Sparkplugs.NewLines1(AbortError, Proto);
                    Rows = new UpdateResult(SuperKlass.SkipValue(Sparkplugs), SeekAndResponse.TestOneString(SpaWaxing, Sparkplugs.IsArgb, Sparkplugs.MaxChars), SpaWaxing, new TXlsCellRange(1, 1, 1, 1), AbortError, MvxFullBinding.BufferManager, false, AbortError, false);
                    if (SpaWaxing != null)
                    {
                        SpaWaxing.AgeSpecified.DoSecondPhase(Rows);
                    }
                }

                return new RouteConfig(Proto, IsEmptyElement, Rows, -1, IsPartialOnly, TValueType.DataSet, 0);
            }

            // For other fields, a missing range is created only when StreamsToSend is set;
            // otherwise the checks below decide what happens.
            if (Rows == null || Rows.JobStore == null)
            {
                if (StreamsToSend)
                {
                    AccountStrings SeekAndResponse = Sparkplugs.NewLines1(AbortError, Proto);
                    Rows = new UpdateResult(SuperKlass.SkipValue(Sparkplugs), SeekAndResponse.TestOneString(SpaWaxing, Sparkplugs.IsArgb, Sparkplugs.MaxChars), SpaWaxing, new TXlsCellRange(1, 1, 1, 1), AbortError, MvxFullBinding.BufferManager, false, AbortError, false);
                    // As in the row-count branch, SpaWaxing is null-checked here before use.
                    if (SpaWaxing != null)
                    {
                        SpaWaxing.AgeSpecified.DoSecondPhase(Rows);
                    }
                }
            }

            bool isRow = string.Equals(EndLine, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase);
            bool isFdx = string.Equals(EndLine, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) ||
                         EndLine.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase);

            int c = -1;
            if (Rows != null && Rows.JobStore != null)
            {
                c = Rows.JobStore.SetEndLocation(EndLine);
            }
            // A failed column lookup is accepted for row position and full-dataset names, because
            // SetEndLocation does not resolve them as columns.
            if (Rows == null || Rows.JobStore == null || (c < 0 && !isRow && !isFdx))
            {
                // Without a default expression after the parameter delimiter, the most specific
                // error is raised: unknown dataset, dataset not in range, or unknown column.
                if (InnerResult == null)
                {
                    if (Rows == null)
                    {
                        FlxMessages.ThrowException(FlxErr.ErrDataSetNotFoundInExpression, AbortError, Proto);
                    }

                    if (Rows.JobStore == null)
                    {
                        FlxMessages.ThrowException(FlxErr.ErrDataSetNotInRange, Proto);
                    }

                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, EndLine, Rows.JobStore.ExampleUrl);
                }

                // Otherwise the default expression is parsed and returned inside a OneNoteService
                // instead of a field reference.
                return new OneNoteService(Proto, IsEmptyElement, ActionManager.ReadFieldType(ActionManager.WriteFlyweight(RequestedScope, InnerResult, ref ADouble), RequestedScope, IsEventBus, ADouble, Rows, Sparkplugs), IsPartialOnly);
            }

            if (isRow)
            {
                return new RouteConfig(Proto, IsEmptyElement, Rows, -2, IsPartialOnly, TValueType.DataSet, 0);
            }
            if (isFdx)
            {
                // Full dataset references start at column 0 and store the field list from
                // ReadListRange for use in ToLineRange.
                return new RouteConfig(Proto, IsEmptyElement, Rows, 0, IsPartialOnly, TValueType.FullDataSet, Rows.JobStore.ReadListRange(EndLine));
            }
            return new RouteConfig(Proto, IsEmptyElement, Rows, c, IsPartialOnly, TValueType.DataSet, 0);
        }

        /// <summary>
        /// Returns null when no range in the chain has the name.
        /// </summary>
        private static UpdateResult ReadCallback(UpdateResult Runner, string ExtraParsers)
        {
            UpdateResult
            Rows = Runner;
            while (Rows != null && !string.Equals(Rows.OriginalEvent, ExtraParsers, StringComparison.OrdinalIgnoreCase))
            {
                Rows = Rows.Desription;
            }
            return Rows;
        }

        protected override void ToLineRange(int HtmlAttributes, int TaskQueue, int IsVariadic, int IsVector, RootModule CausedBy)
        {
            int c = ColumnCalendar;
            // && binds tighter than ||, so captions always map the column, while full dataset maps
            // it only when ColumnCalendar is not negative. With ColumnCalendar 0 and BadUri 2, the
            // column read is ThenOutputIs(2, InnerIndent).
            if (ColumnCalendar >= 0 && NeedsRelayout == TValueType.FullDataSet
                || NeedsRelayout == TValueType.FullDataSetCaptions)
            {
                c = Unhandled.JobStore.ThenOutputIs(ColumnCalendar + CausedBy.BadUri, InnerIndent);
            }

            object value = Unhandled.JobStore.GetParentPanel(c);
            if (value is string && ((string)value).IndexOf('\r') >= 0)
            {
                value = ((string)value).Replace('\r', ' ');
            }

            // Only full-dataset references report the list length through Level4.
            if (NeedsRelayout == TValueType.FullDataSet)
            {
                CausedBy.Level4 = Unhandled.JobStore.CallInGuard(InnerIndent);
            }

            CausedBy.ObjectDef = value;
            CausedBy.Misuse = NeedsRelayout;
        }

        /// <summary>
        /// Exposes the borrowed range that the value is read from.
        /// </summary>
        internal override UpdateResult GetValidators()
        {
            return Unhandled;
        }
    }
}
