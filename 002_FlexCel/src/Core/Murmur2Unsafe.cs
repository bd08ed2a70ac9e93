/*
 * Turns a text reference into cells and, in Evaluate, aggregates the cells it names.
 * ReadResolution evaluates an optional style flag and the reference text, then hands each value to
 * LimitedQuery. LimitedQuery parses the text in A1 or R1C1 style and otherwise looks it up as a
 * defined name or table column through MatchMembers. The result is one TCellRef, a pair of them
 * for a range, or an error. Evaluate returns an array of such results unchanged and passes a
 * single one to DeleteUser, which runs the aggregator over the range.
 */
using System;
using System.Buffers;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    internal class Murmur2Unsafe : TFunctionToken
    {
        internal Murmur2Unsafe(int Matches, TParsedTokenKind IsOnce, TFunctionAndCache BucketColumn) : base(Matches, IsOnce, BucketColumn) { }

        internal override object Evaluate(TParsedTokenList ReadEmailIndex, TFormulaCellContext HtmlAttributes, TRangeAggregator AllFolders, TEvalState ConnectionPool, TEvaluationId LabelText)
        {
            var res = ReadResolution(ReadEmailIndex, HtmlAttributes, ConnectionPool, LabelText);
            // An array here comes from the per-cell branch of ReadResolution and is returned
            // without aggregation.
            if (res is object[,] res2) return res2;

            return DeleteUser(HtmlAttributes, AllFolders, ConnectionPool, LabelText, res);
        }

        public static object DeleteUser(TFormulaCellContext PrepareRecord, TRangeAggregator MemberMaps, TEvalState ScrolledWindow, TEvaluationId Counter3, object IsGranted)
        {
            TCellRef rng1 = null;
            TCellRef rng2 = null;
            TFlxFormulaErrorValue err = TParsedToken.ReadFromStream(IsGranted, out rng1, out rng2, TFlxFormulaErrorValue.ErrRef);
            if (err != TFlxFormulaErrorValue.ErrNone) return err;

            TFormulaCellContext ParentName = PrepareRecord.XorOperator();
            ParentName.GetItemById(rng1.Defaulto);

            // Both corners must have the same Defaulto; the context was already set from the first
            // corner's.
            if (rng1.Defaulto != rng2.Defaulto)
                return TFlxFormulaErrorValue.ErrRef;

            return MemberMaps.OnFailed(ParentName, rng1.ProgramStart, rng1.FireMethod, rng2.FireMethod,
                rng1.GetterRole, rng1.Scrollable, rng2.GetterRole, rng2.Scrollable, ScrolledWindow, Counter3);
        }

        private static bool DeleteEvent(ref ExcelFile RedirectTo, string Employer, ref int AppInfo, out string AuthorAge, out bool BindableWidth)
        {
            AuthorAge = null;
            // Splits at the last separator; a separator at position 0 counts as none, so the whole
            // text stays the name.
            int i = Employer.LastIndexOf(TBaseFormulaParser.TokenString(TFormulaToken.fmExternalRef), StringComparison.Ordinal);
            if (i > 0)
            {
                BindableWidth = true;
                string p = Employer.Substring(0, i);
                AppInfo = RedirectTo.GetSheetIndex(p, false);
                // A prefix that is not a sheet of this workbook may name another workbook, and the
                // lookup then moves there with sheet index 0 and no sheet qualification; if
                // neither holds the method returns false.
                if (AppInfo < 1)
                {
                    ExcelFile glob = RedirectTo.IsGlobal(p);
                    if (glob != default(ExcelFile))
                    {
                        RedirectTo = glob;
                        AppInfo = 0;
                        BindableWidth = false;
                        AuthorAge = Employer.Substring(i + 1);
                        return true;
                    }
                    else return false;
                }
                else
                {
                    AuthorAge = Employer.Substring(i + 1);
                    return true;
                }
            }
            else
            {
                // Without a prefix the name keeps the caller's sheet index and may fall back to
                // the workbook-level lookup in MatchMembers.
                BindableWidth = false;
                AuthorAge = Employer;
                return true;
            }
        }

        private static object MatchMembers(TFormulaCellContext HeaderFontSize, out ExcelFile LearnMoreLink, string IntoIdentifier)
        {
            LearnMoreLink = HeaderFontSize.Workbook;
            string book, sheet;
            MONITORINFO.FulfillAsync(IntoIdentifier, out book, out sheet);
            // A book part switches to the workbook IsGlobal finds for it; if none is found the
            // lookup gives null.
            if (book != null) LearnMoreLink = HeaderFontSize.Workbook.IsGlobal(book);
            if (LearnMoreLink == null) return null;

            int sheetIndex = HeaderFontSize.Sheet;
            string namedRange;
            bool isGlobalNamedRange;

            if (!DeleteEvent(ref LearnMoreLink, sheet, ref sheetIndex, out namedRange, out isGlobalNamedRange)) return null;

            // A sheet-qualified name is looked up only on its sheet; an unqualified one tries the
            // current sheet, then sheet 0, then a table column.
            object result = LearnMoreLink.GetNamedRange(namedRange, -1, sheetIndex);
            if (result == null && !isGlobalNamedRange) result = LearnMoreLink.GetNamedRange(namedRange, -1, 0);
            if (result == null) result = GetOnWindows(HeaderFontSize, LearnMoreLink, namedRange, IntoIdentifier);

            return result;
        }

        private static object GetOnWindows(TFormulaCellContext FaqBlank, ExcelFile UserQuestion, string BufferedOutput, string IntValues)
        {
            if (string.IsNullOrEmpty(IntValues)) return null;

            // The table part must exist in the chosen workbook before an AsyncAction is evaluated
            // for it.
            ParseInclude(BufferedOutput, out string tableName, out string colName);
            if (!UserQuestion.HasTable(tableName)) return null;

            var ctChild = new AsyncAction(UserQuestion, -1, tableName, colName, IntValues, 0, false);

            // The context returned by XorOperator is pointed at the table's workbook with
            // GetItemById before the table reference is read.
            TFormulaCellContext TotalTime = FaqBlank.XorOperator();
            TotalTime.GetItemById(UserQuestion);
            var tableRes = ctChild.ReadResolution(null, TotalTime, new TEvalState(), default);

            if (tableRes is TFlxFormulaErrorValue) return tableRes;

            // Only a two-corner result becomes a named range; anything else gives null.
            if (tableRes is TCellRef[] tableArr && tableArr.Length == 2)
            {
                return new TXlsNamedRange("", 0, tableArr[0].FireMethod, tableArr[0].GetterRole, tableArr[0].Scrollable, tableArr[1].GetterRole, tableArr[1].Scrollable, 0);
            }

            return null;
        }


        private static void ParseInclude(string PocoChild, out string PreProperty, out string OriginName)
        {
            // The table name is the text before the first marker character, and the column is what
            // lies between it and the final character. For 10 characters with the marker at index
            // 4, the table is characters 0–3 and the column 5–8. With no marker the column is
            // empty.
            int i = PocoChild.IndexOf(TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen));
            if (i < 0)
            {
                PreProperty = PocoChild;
                OriginName = "";
                return;
            }
            PreProperty = PocoChild.Substring(0, i);
            OriginName = PocoChild.Substring(i + 1, PocoChild.Length - i - 2);
        }

        internal override object ReadResolution(TParsedTokenList ModelBinders, TFormulaCellContext PrivateData, TEvalState AllEvents, TEvaluationId ReservedSeats)
        {
            bool HeaderTitle = true;
            object dispHeaderTitle = null;
            // With more than one argument the flag is evaluated first, and its error is held
            // rather than returned, so the reference argument is still evaluated.
            if (FArgCount > 1)
            {
                var dispHeaderLimited = ModelBinders.EvaluateNext(PrivateData, AllEvents, ReservedSeats);
                if (dispHeaderLimited is TFlxFormulaErrorValue) dispHeaderTitle = dispHeaderLimited;

                if (dispHeaderTitle is null && !TParsedToken.UpdateSeats(dispHeaderLimited, out HeaderTitle))
                    dispHeaderTitle = TFlxFormulaErrorValue.ErrValue;
            }

            var IsFollowing = ModelBinders.EvaluateNext(PrivateData, AllEvents, ReservedSeats);
            if (IsFollowing is TFlxFormulaErrorValue)
            {
                // An error in the flag outranks one in the reference.
                if (dispHeaderTitle is not null)
                    return dispHeaderTitle;

                return IsFollowing;
            }

            // Array references are expanded per cell only when both the context and the state
            // allow it, and MapDefined is then set on the state.
            if (PrivateData.CurrentSearch && AllEvents.BusEvents)
            {
                object[,] cond1 = IsFollowing as object[,];
                if (cond1 is not null)
                {
                    var FieldIndex = new object[cond1.GetLength(0), cond1.GetLength(1)];
                    for (int r = 0; r < FieldIndex.GetLength(0); r++)
                    {
                        for (int c = 0; c < FieldIndex.GetLength(1); c++)
                        {
                            if (dispHeaderTitle is not null)
                                FieldIndex[r, c] = dispHeaderTitle;
                            else
                                FieldIndex[r, c] = LimitedQuery(PrivateData, HeaderTitle, cond1[r, c]);
                        }
                    }
                    AllEvents.MapDefined = true;
                    return FieldIndex;
                }
            }

            if (dispHeaderTitle is not null)
                return dispHeaderTitle;

            return LimitedQuery(PrivateData, HeaderTitle, IsFollowing);
        }

        private static object LimitedQuery(TFormulaCellContext AllTypes, bool LineHeight, object Int64Value)
        {
            if (Int64Value is TFlxFormulaErrorValue) return Int64Value;

            // The value is converted with the workbook's Dates1904 setting before it is turned
            // into text.
            Int64Value = TParsedToken.ReadFile(Int64Value, AllTypes.Dates1904);
            try
            {
                string netRng = ReactiveList.ValueToText(Int64Value);

                // The flag picks A1 or R1C1 parsing; the last two arguments are offsets built from
                // the context's values, each plus 1.
                if (!MONITORINFO.StarRegister1(AllTypes.Workbook, netRng, AllTypes.Sheet, out ExcelFile FileTile, out string SheetTile,
                    out int Start, out int RangeEnd, out int TargetElementId, out int TargetElementSheetIndex, out int Location, out int ElementId,
                    LineHeight ? TReferenceStyle.A1 : TReferenceStyle.R1C1, AllTypes.Emails + 1 + AllTypes.MissingType,
                    AllTypes.TestRead + 1 + AllTypes.PendingSend))
                {
                    object total = MatchMembers(AllTypes, out FileTile, netRng);
                    if (total is TFlxFormulaErrorValue) return total;

                    // A name is accepted only when it resolves to a TXlsNamedRange on a sheet
                    // above 0; its corners then replace the parse results.
                    if (total is TXlsNamedRange tot && tot.SheetIndex > 0)
                    {
                        Start = tot.SheetIndex;
                        RangeEnd = tot.SheetIndex;
                        TargetElementId = tot.Top;
                        TargetElementSheetIndex = tot.Left;
                        Location = tot.Bottom;
                        ElementId = tot.Right;
                    }
                    else
                        return TFlxFormulaErrorValue.ErrRef;
                }

                // Both corners must pass Serializer, or the result is #REF!.
                if (!TParsedToken.Serializer(Start, TargetElementId, TargetElementSheetIndex)) return TFlxFormulaErrorValue.ErrRef;
                if (!TParsedToken.Serializer(RangeEnd, Location, ElementId)) return TFlxFormulaErrorValue.ErrRef;


                var range1 = new TCellRef(FileTile, Start, TargetElementId, TargetElementSheetIndex);
                // Equal corners give one TCellRef; otherwise the two corners are returned as an
                // array.
                if (Start == RangeEnd && TargetElementId == Location && TargetElementSheetIndex == ElementId)
                    return range1;
                else
                {
                    var range2 = new TCellRef(FileTile, RangeEnd, Location, ElementId);
                    return new TCellRef[] { range1, range2 };
                }
            }
            catch (Exception)
            {
            }
            // Any exception during parsing or lookup also ends as #REF!.
            return TFlxFormulaErrorValue.ErrRef;
        }
    }
}
