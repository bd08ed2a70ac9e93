/*
 * Turns a sequence of formula items into formula text. OutputJson3 walks the items that a
 * BookSearchItem hands out through RunStep2, and GetIntDefault handles each one against a shared
 * AssetFinder: it adds text pieces with NewSet, takes them back with StopWatching, and joins them,
 * so operators replace two pieces with one and function calls take one piece per argument. Leaf
 * items such as constants, cell references and names are formatted by the private helpers from
 * TFormulaMessages token texts, in A1 or R1C1 style. Array and table items recurse into DoTest for
 * nested item lists. When no piece is left at the end, the result is an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using System.IO;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Has no fields, and each conversion builds its text in a local AssetFinder created by
    /// OutputJson3, so separate calls share no state.
    /// </summary>
    internal static class NoopPublisher
    {
        /// <summary>
        /// Entry point. It takes the DockedPane from ParamsKeys.Amounts, or uses null when
        /// ParamsKeys is null. It converts with OrigDiff -1, which turns off the string-length
        /// check in SetBucketSize, and with BinaryFormat false.
        /// </summary>
        internal static string ResetLine(FlexCel.Core.BookSearchItem BackColor, int TimeLocked, int GuidId, LabelsRange ParamsKeys, UnknownOption MyNs)
        {
            DockedPane dockedPane = null;
            if (ParamsKeys != null) dockedPane = ParamsKeys.Amounts;
            return DoTest(BackColor, TimeLocked, GuidId, ParamsKeys, dockedPane, -1, false, MyNs);
        }

        /// <summary>
        /// Forwards to OutputJson3 with Released, State and Tokens all false, so the leading
        /// start-formula text is kept unless BinaryFormat is true. PopComments calls this for
        /// nested item lists.
        /// </summary>
        internal static string DoTest(FlexCel.Core.BookSearchItem SortedList, int UnseenCount, int NoMessage, LabelsRange TestResult, DockedPane ISet, int OrigDiff, bool BinaryFormat, UnknownOption NoDefaultTypes)
        {
            return OutputJson3(SortedList, UnseenCount, NoMessage, TestResult, ISet, OrigDiff, BinaryFormat, false, false, false, NoDefaultTypes);
        }

        /// <summary>
        /// ret starts as the start-formula token text and is handed by ref to GetIntDefault, which
        /// may clear it. LineColor and HourlyWage are passed down as base values to the reference
        /// helpers. CurrentHistoryParent becomes the string-constant length limit, and NoLinks is
        /// passed on as AllSheetNames.
        /// </summary>
        internal static string OutputJson3(FlexCel.Core.BookSearchItem ChangesSetting, int LineColor, int HourlyWage, LabelsRange WatchedFolders, DockedPane Editor, int CurrentHistoryParent, bool NoLinks, bool Released, bool State, bool Tokens, UnknownOption DotWatcher)
        {
            string ret = StackAnalysis(TFormulaToken.fmStartFormula);
            AssetFinder END_OF_SENTENCE_PUNCTUATION = new AssetFinder();

            bool fillRandom = false;
            // fillRandom selects the R1C1 branch in the reference helpers. It stays false, and
            // DotWatcher is not read, when there is no LabelsRange or when NoLinks is set.
            if (WatchedFolders != null && !NoLinks) fillRandom = DotWatcher.Restarted;

            // TestCapacity is called once before iteration. The loop then takes items with
            // RunStep2 until AddInstance returns true, and each item's Exists value picks the case
            // in GetIntDefault.
            ChangesSetting.TestCapacity();
            while (!ChangesSetting.AddInstance())
            {
                Client3 runStep = ChangesSetting.RunStep2();
                Connection tt = runStep.Exists;

                GetIntDefault(runStep, fillRandom, LineColor, HourlyWage, tt, ChangesSetting, WatchedFolders, Editor, END_OF_SENTENCE_PUNCTUATION, ref ret, CurrentHistoryParent, NoLinks, Released, State, DotWatcher);
            }

            // With NoLinks or Tokens set, the start-formula text is dropped; PopComments relies on
            // this for nested text when LOADED is true.
            if (NoLinks | Tokens) ret = string.Empty;

            // When Member2 is zero, even the start-formula text is not returned. Otherwise the
            // piece taken here is appended after ret as the formula body.
            if (END_OF_SENTENCE_PUNCTUATION.Member2 == 0) return string.Empty;
            return ret + END_OF_SENTENCE_PUNCTUATION.StopWatching();
        }
        private static string StackAnalysis(TFormulaToken fmBoolean)
        {
            return TFormulaMessages.TokenString(fmBoolean);
        }



        /// <summary>
        /// Handles one item by its Connection kind: it formats a leaf value and pushes it, combines
        /// pieces already on FileIO, or ignores the item. FileIO.TheModel is placed before each
        /// operator or value being added, and StartIndex and VimData go inside parentheses;
        /// TwoJoins fills these three with spaces or newlines. Each cast through object throws
        /// InvalidCastException when the item is not of the type its kind expects.
        /// </summary>
        private static void GetIntDefault(Client3 TheC3, bool TestItem, int N_Files, int SearchTime, Connection NextWeek, FlexCel.Core.BookSearchItem Config, LabelsRange Macros, DockedPane Escaped, AssetFinder FileIO, ref string CancellationToken1, int Envelop, bool AllSheetNames, bool EditorType, bool Bytes, UnknownOption ChangeDetected)
        {
            string tempString, tempString2;
            switch (NextWeek)
            {
                // After a ByteBuffer piece, ret is cleared. The nested text from PopComments
                // already carries its own start-formula text when LOADED is false.
                case Connection.ByteBuffer:
                    PopComments(TheC3, N_Files, SearchTime, Macros, Escaped, FileIO, Envelop, AllSheetNames, ChangeDetected);
                    CancellationToken1 = string.Empty;
                    return;

                // Unescape items also clear ret, because IsType writes the start-formula token
                // inside its own brackets.
                case Connection.Unescape:
                    IsType(TestItem, TheC3, Macros, FileIO);
                    CancellationToken1 = string.Empty;
                    return;

                // Binary operators: the piece taken by the first StopWatching goes to the right of
                // the operator token and the one taken second goes to the left, with TheModel
                // between the left piece and the operator. Each operator case below repeats this
                // shape with its own token.
                case Connection.AltCtorDrops:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmPlus) + tempString);
                    return;

                case Connection.EventLog:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmMinus) + tempString);
                    return;

                case Connection.EncodingLookup:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmMul) + tempString);
                    return;

                case Connection.MinusRole:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmDiv) + tempString);
                    return;

                case Connection.DefaultSource:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmPower) + tempString);
                    return;

                case Connection.Ordinal:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmAnd) + tempString);
                    return;

                case Connection.Synchronous:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmLT) + tempString);
                    return;

                case Connection.TypeTable:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmLE) + tempString);
                    return;

                case Connection.FrameworkPath:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmEQ) + tempString);
                    return;

                case Connection.CascadeMode:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmGE) + tempString);
                    return;

                case Connection.Shutdown:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmGT) + tempString);
                    return;

                case Connection.RareFields:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmNE) + tempString);
                    return;

                case Connection.Indices:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmIntersect) + tempString);
                    return;

                case Connection.ServiceLogPath:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmUnion) + tempString);
                    return;

                case Connection.Inequality:
                    tempString = FileIO.StopWatching();
                    tempString2 = FileIO.StopWatching();
                    FileIO.NewSet(tempString2 + FileIO.TheModel + StackAnalysis(TFormulaToken.fmRangeSep) + tempString);
                    return;

                // Unary prefix plus and minus take one piece and put TheModel and the sign in
                // front of it.
                case Connection.UndoGroup:
                    tempString = FileIO.StopWatching();
                    FileIO.NewSet(FileIO.TheModel + StackAnalysis(TFormulaToken.fmPlus) + tempString);
                    return;

                case Connection.Counters:
                    tempString = FileIO.StopWatching();
                    FileIO.NewSet(FileIO.TheModel + StackAnalysis(TFormulaToken.fmMinus) + tempString);
                    return;

                // Postfix percent: the piece comes first, then TheModel, then the percent token.
                case Connection.DefaultPort:
                    tempString = FileIO.StopWatching();
                    FileIO.NewSet(tempString + FileIO.TheModel + StackAnalysis(TFormulaToken.fmPercent));
                    return;

                // Parenthesised piece: StartIndex goes after the opening bracket and VimData
                // before the closing one.
                case Connection.MinHistory:
                    tempString = FileIO.StopWatching();
                    FileIO.NewSet(FileIO.StartIndex + StackAnalysis(TFormulaToken.fmOpenParen) + tempString + FileIO.VimData + StackAnalysis(TFormulaToken.fmCloseParen));
                    return;

                // Pushes TheModel alone as a piece.
                case Connection.JsPersistent:
                    FileIO.NewSet(FileIO.TheModel);
                    return;

                // String constant: SetBucketSize doubles any inner quotes, and the text is wrapped
                // in fmStr tokens. Envelop is the length limit, and the check is skipped when
                // Envelop is zero or negative.
                case Connection.DocumentLine:
                    FileIO.NewSet(FileIO.TheModel + StackAnalysis(TFormulaToken.fmStr) + SetBucketSize(((JsonConverter)(object)TheC3).NotNullOrEmpty(), Envelop) + StackAnalysis(TFormulaToken.fmStr));
                    return;

                // TwoJoins leaves the number of pieces unchanged. It only edits the pending
                // spacing, or swaps the top piece for a wrapped one.
                case Connection.Descriptor:
                    TwoJoins(TheC3, FileIO);
                    return;

                // Error, boolean and number constants are formatted directly; numbers go through
                // TFormulaMessages.FloatToString.
                case Connection.CygwinPath:
                    FileIO.NewSet(FileIO.TheModel + HandleDeleted(((CustomLanguage)(object)TheC3).SelectCalendar()));
                    return;

                case Connection.SecretUri:
                    FileIO.NewSet(FileIO.TheModel + DateOf(((ASomethingDoer)(object)TheC3).MetaWraps()));
                    return;

                case Connection.KillCursors:
                    FileIO.NewSet(FileIO.TheModel + TFormulaMessages.FloatToString(((ConstantTable)(object)TheC3).SetAclImpl()));
                    return;

                case Connection.PIMapping:
                    FileIO.NewSet(FileIO.TheModel + TFormulaMessages.FloatToString(((HeadResponse)(object)TheC3).TimerElapsed()));
                    return;

                // Array constant written by ConfirmName, with Envelop as the length limit for each
                // string element.
                case Connection.UseProperties:
                    FileIO.NewSet(FileIO.TheModel + ConfirmName(((UpdateReason)(object)TheC3).UsingToken, Envelop));
                    return;

                // Function call. TestQueryNotIn gives the function text, the argument count ip and
                // the was3D flag.
                case Connection.Func:
                case Connection.TestContainer:
                    StringBuilder fn = new StringBuilder();
                    StringSegment fc = (object)TheC3 as StringSegment;
                    var hasNA = false;
                    string tt = FileIO.TheModel + NullDispatcher.TestQueryNotIn(fc, out var ip, AllSheetNames, out bool was3D);
                    // The first piece taken becomes the last argument, so it starts fn; its
                    // argument index is ip - 1.
                    if (ip > 0)
                    {
                        string temp = FileIO.StopWatching();
                        fn.Append(temp);

                        if (GetRouteData(fc, ip - 1, temp))
                            hasNA = true;
                    }
                    // Each further piece is inserted at the front of fn with a separator, at index
                    // ip - i. For ip = 3, the pieces taken are for indexes 2, 1 and 0, giving a0
                    // sep a1 sep a2.
                    for (int i = 2; i <= ip; i++)
                    {
                        tempString = FileIO.StopWatching();
                        if (GetRouteData(fc, ip - i, tempString))
                            hasNA = true;

                        fn.Insert(0, tempString + StackAnalysis(TFormulaToken.fmFunctionSep));
                    }
                    // With was3D set, one more piece is taken after the arguments. It is appended
                    // to the function text through GetTodoHtml.
                    if (was3D)
                    {
                        tt += GetTodoHtml(Escaped, FileIO.StopWatching());
                    }

                    // If any argument that expects a reference holds the #N/A text, the whole call
                    // becomes the ErrNA text. The pieces already taken are not put back.
                    if (hasNA)
                    {
                        FileIO.NewSet(FileIO.TheModel + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA));
                        return;
                    }

                    FileIO.NewSet(tt + StackAnalysis(TFormulaToken.fmOpenParen) + FileIO.StartIndex + fn + FileIO.VimData + StackAnalysis(TFormulaToken.fmCloseParen));
                    return;

                // Name item; ForJob is called with N set to -1.
                case Connection.GetValueMethod:
                    FileIO.NewSet(FileIO.TheModel + ForJob(((HttpMessage)(object)TheC3).UiDispatcher, -1, Escaped, AllSheetNames));
                    return;

                // Single-cell reference. TestItem chooses R1C1 output, and N_Files and SearchTime
                // are the base values.
                case Connection.Codec:
                case Connection.AllowDocking:
                    FileIO.NewSet(FileIO.TheModel + LongStringTest(TestItem, (PintaCore)(object)TheC3, N_Files, SearchTime));
                    return;

                // Area reference, which may be written as a whole-row or whole-column range.
                case Connection.OutputValues:
                case Connection.Keyslots:
                    FileIO.NewSet(FileIO.TheModel + GetCharAt(TestItem, (SqlCeDialect)(object)TheC3, N_Files, SearchTime));
                    return;

                // Both of these kinds push the ErrRef error text.
                case Connection.PipeLocal:
                    FileIO.NewSet(FileIO.TheModel + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
                    return;

                case Connection.DbghdrSize:
                    FileIO.NewSet(FileIO.TheModel + TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef));
                    return;

                // Name with an index prefix, built by AddTags.
                case Connection.GitExeName:
                    FileIO.NewSet(FileIO.TheModel + AddTags((ModelDto2)(object)TheC3, Escaped, AllSheetNames, EditorType));
                    return;

                // 3D references. AdditionRole and T2CommitPos format a cell and an area.
                // SubMissing and ExitProcess pass true for TestLIts or JobWorking, which forces
                // the cell part to the ErrRef text.
                case Connection.AdditionRole:
                    FileIO.NewSet(FileIO.TheModel + EnableTracing(TestItem, (AssemblyEx)(object)TheC3, N_Files, SearchTime, Escaped, false, AllSheetNames, EditorType, Bytes));
                    return;

                case Connection.T2CommitPos:
                    FileIO.NewSet(FileIO.TheModel + NumberFromText(TestItem, (EventType)(object)TheC3, N_Files, SearchTime, Escaped, false, AllSheetNames, EditorType, Bytes));
                    return;

                case Connection.SubMissing:
                    FileIO.NewSet(FileIO.TheModel + EnableTracing(TestItem, (AssemblyEx)(object)TheC3, -1, -1, Escaped, true, AllSheetNames, EditorType, Bytes));
                    return;

                case Connection.ExitProcess:
                    FileIO.NewSet(FileIO.TheModel + NumberFromText(TestItem, (EventType)(object)TheC3, N_Files, SearchTime, Escaped, true, AllSheetNames, EditorType, Bytes));
                    return;

                // IntentPrefix and SelectionEnd are formatted by ResetDatabase and CreateWithName.
                // DateRange, SnippetWrite and EnumNames format themselves using AllSheetNames.
                case Connection.IntentPrefix:
                    FileIO.NewSet(FileIO.TheModel + ResetDatabase((Reflector)(object)TheC3, Escaped, AllSheetNames, EditorType));
                    return;

                case Connection.SelectionEnd:
                    FileIO.NewSet(FileIO.TheModel + CreateWithName((ReadAllResult)(object)TheC3, Escaped, AllSheetNames, EditorType));
                    return;

                case Connection.DateRange:
                case Connection.SnippetWrite:
                    FileIO.NewSet(FileIO.TheModel + ((ConditionAdded)(object)TheC3).ThenBy(AllSheetNames));
                    return;

                case Connection.EnumNames:
                    FileIO.NewSet(FileIO.TheModel + ((GlowData)(object)TheC3).LogicalAnd(AllSheetNames));
                    return;

                // These kinds push nothing and leave ret unchanged.
                case Connection.NormalBlendOp:
                    return;
                case Connection.Hierarchy:
                    return;
                case Connection.Substitution:
                    return;
                case Connection.StepIn:
                    return;
                case Connection.CompiledRegex:
                    return;
                case Connection.SnXdata:
                    return;
                case Connection.InsertOrMerge:
                    return;
                case Connection.Ignore:
                    return;

                // Any other kind is reported through MongoUrl.BuildResult with XlsErr.ErrBadToken
                // and the item itself, and nothing is pushed.
                default:
                    MongoUrl.BuildResult(XlsErr.ErrBadToken, new object[] { TheC3 });
                    return;
            }
        }

        /// <summary>
        /// Returns true only when BindThenBy(i), on the FieldProps from RemoveHistory, gives
        /// TFmReturnType.Ref and the argument text is exactly the ErrNA text. A null StringSegment
        /// or a null FieldProps gives false.
        /// </summary>
        private static bool GetRouteData(StringSegment fc, int i, string FileType)
        {
            if (fc == null) return false;

            FlexCel.Core.FieldProps tt = fc.RemoveHistory();
            if (tt == null) return false;

            TFmReturnType rt = tt.BindThenBy(i);
            if (rt != TFmReturnType.Ref) return false;

            return FileType == TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
        }

        /// <summary>
        /// Looks the text up through xls.PairwiseUnique.ResumeJob and returns the match's
        /// ActualMailSent.Name. With no DockedPane, or no match, the text comes back unchanged.
        /// </summary>
        private static string GetTodoHtml(DockedPane xls, string MinHistory)
        {
            if (xls == null) return MinHistory;
            ETagTuple pairs = xls.PairwiseUnique.ResumeJob(MinHistory);
            if (pairs != null) return pairs.ActualMailSent.Name;
            return MinHistory;
        }

        /// <summary>
        /// Table item. Without a LabelsRange, or for a CanAssignArray item, the fixed text "
        /// &lt;Table&gt; " is pushed. Otherwise the pushed text is: array-open, start-formula,
        /// table text, opening bracket, the WriteCharBytes text for BitDepth.PrintVersion's result,
        /// closing bracket, array-close.
        /// </summary>
        private static void IsType(bool TestShowPath, Client3 Value, LabelsRange BitDepth, AssetFinder LotSize)
        {
            if (BitDepth == null || (object)Value is CanAssignArray)
            {
                LotSize.NewSet(" <Table> ");
                return;
            }

            CompletionList tableRef = (CompletionList)(object)Value;
            LotSize.NewSet(StackAnalysis(TFormulaToken.fmOpenArray) + StackAnalysis(TFormulaToken.fmStartFormula) + StackAnalysis(TFormulaToken.fmTableText) + StackAnalysis(TFormulaToken.fmOpenParen) + WriteCharBytes(TestShowPath, BitDepth.PrintVersion(tableRef.DebugTypeCache, tableRef.ReloadTimer)) + StackAnalysis(TFormulaToken.fmCloseParen) + StackAnalysis(TFormulaToken.fmCloseArray));
        }

        /// <summary>
        /// Array item. Its content is a nested item list from KeyDeclaration.SaveTaskAsync with the
        /// item's OnKey and LogBox. That list is converted by a recursive DoTest call with the same
        /// base values, limit, options and LOADED as BinaryFormat. Without a LabelsRange, the fixed
        /// text " &lt;Ref&gt; " is pushed.
        /// </summary>
        private static void PopComments(Client3 Models, int EditMode, int SiteId, LabelsRange KeyDeclaration, DockedPane HelpStream, AssetFinder Dynamic, int TranslationSet, bool LOADED, UnknownOption XdataByteOrder)
        {
            if (KeyDeclaration == null)
            {
                Dynamic.NewSet(" <Ref> ");
                return;
            }

            string fmStartArray = string.Empty;
            string fmEndArray = string.Empty;
            // With LOADED true, no array brackets are added. The nested DoTest also drops its
            // start-formula text, so only the bare nested formula is pushed.
            if (!LOADED)
            {
                fmStartArray = StackAnalysis(TFormulaToken.fmOpenArray);
                fmEndArray = StackAnalysis(TFormulaToken.fmCloseArray);
            }

            SparkleSpinner arrayRef = (SparkleSpinner)(object)Models;
            Dynamic.NewSet(fmStartArray + DoTest(KeyDeclaration.SaveTaskAsync(arrayRef.OnKey, arrayRef.LogBox), EditMode, SiteId, KeyDeclaration, HelpStream, TranslationSet, LOADED, XdataByteOrder) + fmEndArray);
        }

        /// <summary>
        /// Doubles each double quote for use inside a string constant, so a"b becomes a""b. The
        /// limit is checked against the length before doubling, and only when TranslationSet is
        /// above zero. A longer text goes to FlxMessages.ThrowException with
        /// ErrStringConstantInFormulaTooLong; for example, a limit of 3 refuses ab"c, which has
        /// length 4.
        /// </summary>
        public static string SetBucketSize(string mesg, int TranslationSet)
        {
            string encodedStr = mesg.Replace("\"", "\"\"");
            if (TranslationSet > 0 && mesg.Length > TranslationSet)
                FlxMessages.ThrowException(FlxErr.ErrStringConstantInFormulaTooLong, encodedStr, string.Empty);
            return encodedStr;
        }

        private static string HandleDeleted(TFlxFormulaErrorValue Error)
        {
            return TFormulaMessages.ErrString(Error);
        }

        private static string DateOf(bool Value)
        {
            if (Value)
            {
                return StackAnalysis(TFormulaToken.fmTrue);
            }
            else
            {
                return StackAnalysis(TFormulaToken.fmFalse);
            }
        }

        /// <summary>
        /// Formats one array element by its runtime type. A double goes through FloatToString, and
        /// a string is quoted and escaped with SideIndex as its limit. Bool and error values become
        /// their tokens, and null becomes empty text. Any other type is reported as ErrBadToken and
        /// also gives empty text.
        /// </summary>
        private static string SetStatus(object val, int SideIndex)
        {
            if (val is double)
            {
                return TFormulaMessages.FloatToString((double)val);
            }
            else if (val is string)
            {
                return StackAnalysis(TFormulaToken.fmStr) + SetBucketSize(Native32.LastSearch2(val), SideIndex) + StackAnalysis(TFormulaToken.fmStr);
            }
            else if (val is bool)
            {
                return DateOf((bool)val);
            }
            else if (val is TFlxFormulaErrorValue)
            {
                return HandleDeleted((TFlxFormulaErrorValue)val);
            }
            else if (val == null)
            {
                return string.Empty;
            }
            else
            {
                MongoUrl.BuildResult(XlsErr.ErrBadToken, new object[] { Native32.LastSearch2(val) });
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes the 2D array row by row between array-open and array-close tokens. currSep is
        /// empty before the very first element. It becomes the column separator after the first
        /// element of each row, and the row separator at each row end. So a 2x2 array gives: e00,
        /// colsep, e01, rowsep, e10, colsep, e11.
        /// </summary>
        private static string ConfirmName(object[,] XXX, int Small)
        {
            StringBuilder sb = new StringBuilder(StackAnalysis(TFormulaToken.fmOpenArray));
            string sColSep = StackAnalysis(TFormulaToken.fmArrayColSep);
            string sRowSep = StackAnalysis(TFormulaToken.fmArrayRowSep);

            string currSep = string.Empty;
            for (int r = 0; r < XXX.GetLength(0); r++)
            {
                for (int c = 0; c < XXX.GetLength(1); c++)
                {
                    sb.Append(currSep + SetStatus(XXX[r, c], Small));
                    if (c == 0) currSep = sColSep;
                }
                currSep = sRowSep;
            }
            sb.Append(StackAnalysis(TFormulaToken.fmCloseArray));
            return sb.ToString();
        }

        /// <summary>
        /// Formats one cell from the 1-based row IndexEntry and column FirstStopChar. A value below
        /// 1 or above its maximum plus one gives the ErrRef text, so callers pass -1 to force that
        /// result. In A1 style, OIDs puts the absolute marker before the column and Switches puts
        /// it before the row; the row number is written in the current culture. R1C1 style is
        /// handed to RunObservable along with ByRootFolder and Failed.
        /// </summary>
        private static string ToColor(bool RelR1C1, int IndexEntry, int FirstStopChar, int ByRootFolder, int Failed, bool Switches, bool OIDs)
        {
            if (IndexEntry < 1 || FirstStopChar < 1 || IndexEntry > FlxConsts.Max_Rows + 1 || FirstStopChar > FlxConsts.Max_Columns + 1)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            if (RelR1C1)
                return RunObservable(IndexEntry, FirstStopChar, ByRootFolder, Failed, Switches, OIDs);

            string ret = string.Empty;
            if (OIDs) ret = StackAnalysis(TFormulaToken.fmAbsoluteRef);
            ret += TCellAddress.EncodeColumn(FirstStopChar);
            if (Switches) ret += StackAnalysis(TFormulaToken.fmAbsoluteRef);

            return ret + IndexEntry.ToString(CultureInfo.CurrentCulture);
        }

        internal static string RunObservable(int CallMethod, int InputDateTime, int ActiveRoute, int TestDataFile, bool Center, bool GuidNull)
        {
            return TCellAddress.GetBlob(CallMethod, InputDateTime, ActiveRoute, TestDataFile, Center, GuidNull);
        }

        /// <summary>
        /// TestSort and InvokeCompiler are given the base row and column. Adding 1 to their results
        /// gives the 1-based values that ToColor checks.
        /// </summary>
        private static string LongStringTest(bool CurrForm, PintaCore Path, int IsDispatcherThread, int ElementSize)
        {
            return ToColor(CurrForm, Path.TestSort(IsDispatcherThread) + 1, Path.InvokeCompiler(ElementSize) + 1, IsDispatcherThread, ElementSize, Path.RightWidth, Path.TransactionId);
        }

        /// <summary>
        /// Whole-row range from first row Lines to second row Left. In R1C1 style, this goes to
        /// PopBack with the row token and Right as the base value. In A1 style, Center and Set put
        /// absolute markers before the first and second row numbers.
        /// </summary>
        private static string ChangeLinePart(bool Switches, int Lines, int Left, int Right, bool Center, bool Set)
        {
            if (Switches)
            {
                return PopBack(TFormulaToken.fmR1C1_R, Lines, Left, Right, Center, Set);
            }

            string ret = string.Empty;
            if (Center) ret = StackAnalysis(TFormulaToken.fmAbsoluteRef);

            ret += Lines.ToString(CultureInfo.CurrentCulture) + StackAnalysis(TFormulaToken.fmRangeSep);

            if (Set) ret += StackAnalysis(TFormulaToken.fmAbsoluteRef);

            return ret + Left.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// R1C1 range text: the token plus the first part, then a range separator, the token again
        /// and the second part. When both parts have the same value and the same absolute flag,
        /// only the first part is written; for example, rows 4 and 4, both relative, give a single
        /// part.
        /// </summary>
        private static string PopBack(TFormulaToken FieldValue, int ColumnCore, int NumericSortFlag, int RowDataSize, bool OIDList, bool DynamicFixed)
        {
            string ret = StackAnalysis(FieldValue);
            ret += Test2x3(ColumnCore, RowDataSize, OIDList);

            if (DynamicFixed == OIDList && NumericSortFlag == ColumnCore) return ret;

            ret += StackAnalysis(TFormulaToken.fmRangeSep);
            ret += StackAnalysis(FieldValue);
            ret += Test2x3(NumericSortFlag, RowDataSize, DynamicFixed);

            return ret;
        }

        private static string Test2x3(int OA32, int MyRow, bool NeedOSelection)
        {
            return TCellAddress.ShouldHandle(OA32, MyRow, NeedOSelection);
        }

        /// <summary>
        /// Whole-column counterpart of ChangeLinePart. It uses EncodeColumn for both ends, and the
        /// column token in R1C1 style.
        /// </summary>
        private static string WordBoundary5(bool CurrForm, int Row, int Digits, int PipeSymbol, bool DictItem, bool SetupXf)
        {
            if (CurrForm)
            {
                return PopBack(TFormulaToken.fmR1C1_C, Row, Digits, PipeSymbol, DictItem, SetupXf);
            }

            string ret = string.Empty;
            if (DictItem) ret = StackAnalysis(TFormulaToken.fmAbsoluteRef);

            ret += TCellAddress.EncodeColumn(Row) + StackAnalysis(TFormulaToken.fmRangeSep);

            if (SetupXf) ret += StackAnalysis(TFormulaToken.fmAbsoluteRef);

            return ret + TCellAddress.EncodeColumn(Digits);
        }

        /// <summary>
        /// Area reference. Each of the four SqlCeDialect calls is given a base value, and its
        /// result plus 1 is a first or last row or column.
        /// </summary>
        private static string GetCharAt(bool CurrForm, SqlCeDialect MyDialect, int ByteOrder, int Lookup)
        {
            int ByteOrderLow = MyDialect.AddWarningOnly(ByteOrder) + 1;
            int ByteOrderHi = MyDialect.BuildUri(ByteOrder) + 1;

            int LookupLow = MyDialect.Decode(Lookup) + 1;
            int LookupHi = MyDialect.TransformBlock(Lookup) + 1;

            // When the columns run from 1 to Max_Columns + 1, a whole-row range is written; when
            // the rows run from 1 to Max_Rows + 1, a whole-column range is written. The column
            // test comes first, so an area covering both ways is written as rows.
            if (LookupLow == 1 && LookupHi == FlxConsts.Max_Columns + 1) return ChangeLinePart(CurrForm, ByteOrderLow, ByteOrderHi, ByteOrder, MyDialect.InvalidFlags, MyDialect.DiagObject);
            if (ByteOrderLow == 1 && ByteOrderHi == FlxConsts.Max_Rows + 1) return WordBoundary5(CurrForm, LookupLow, LookupHi, Lookup, MyDialect.Available, MyDialect.ReplyAction);

            // Otherwise two cells are joined by the range separator, each with its own absolute
            // flags.
            return ToColor(CurrForm, ByteOrderLow, LookupLow, ByteOrder, Lookup, MyDialect.InvalidFlags, MyDialect.Available) + StackAnalysis(TFormulaToken.fmRangeSep) + ToColor(CurrForm, ByteOrderHi, LookupHi, ByteOrder, Lookup, MyDialect.DiagObject, MyDialect.ReplyAction);
        }

        /// <summary>
        /// Name text from TimeLocked.TestCInt32Id, given N and XS minus 1. Without a DockedPane,
        /// the fixed text " &lt;Name&gt; " is returned.
        /// </summary>
        private static string ForJob(int XS, int N, DockedPane Value, bool CheckNegative)
        {
            if (Value == null)
            {
                return " <Name> ";
            }

            return Value.TimeLocked.TestCInt32Id(N, XS - 1, Value, CheckNegative);
        }

        /// <summary>
        /// NoSuchClient selects the entry for both CreateDeco and GetPageHtml. WriteIntFixed builds
        /// the prefix from their results, and ForJob appends the name using the same index. The
        /// last WriteIntFixed flag is set only when EnablePolymorphicDispatch is true and
        /// EnableProfiling is false.
        /// </summary>
        private static string AddTags(ModelDto2 configuration, DockedPane IntrinsicTypes, bool EnablePolymorphicDispatch, bool EnableProfiling)
        {
            if (IntrinsicTypes == null)
            {
                return " <Name> ";
            }

            int i = configuration.NoSuchClient;
            var Optimized = IntrinsicTypes.TimeLocked.CreateDeco(i, configuration.UiDispatcher - 1, IntrinsicTypes);
            var useCompare = IntrinsicTypes.TimeLocked.GetPageHtml(i);


            return IntrinsicTypes.TimeLocked.WriteIntFixed(useCompare, Optimized, IntrinsicTypes, EnablePolymorphicDispatch && !EnableProfiling) + ForJob(configuration.UiDispatcher, i, IntrinsicTypes, EnablePolymorphicDispatch);
        }

        /// <summary>
        /// A negative HoistedThis means no prefix, so only StripNamespace's text is returned.
        /// Otherwise a WriteIntFixed prefix, with an empty second part, goes before it.
        /// </summary>
        private static string ResetDatabase(Reflector OpenMethods, DockedPane PlayerId, bool IsCompiled, bool EnablePolymorphicDispatch)
        {
            int i = OpenMethods.HoistedThis;
            if (i < 0) return OpenMethods.StripNamespace(IsCompiled, PlayerId.PairwiseUnique);

            var usedMethods = PlayerId.TimeLocked.GetPageHtml(i);

            return PlayerId.TimeLocked.WriteIntFixed(usedMethods, string.Empty, PlayerId, IsCompiled && !EnablePolymorphicDispatch) + OpenMethods.StripNamespace(IsCompiled, PlayerId.PairwiseUnique);
        }

        /// <summary>
        /// Only the item's ArgumentsAll is used; the other parameters are not read.
        /// </summary>
        private static string CreateWithName(ReadAllResult InvalidObject, DockedPane AdapterType, bool EnableProfiling, bool EnablePolymorphicDispatch)
        {
            return InvalidObject.ArgumentsAll();
        }

        /// <summary>
        /// Returns true when EmitEpilogue reports both of its first two out values as 65535 or
        /// negative.
        /// </summary>
        private static bool StubPipeline(DockedPane ResId, int LeafVB_Len)
        {
            ResId.TimeLocked.EmitEpilogue(LeafVB_Len, out int i, out int sheetLayout, out bool ipr, out string _);

            return (i == 65535 || i < 0) && (sheetLayout == 65535 || sheetLayout < 0);
        }

        /// <summary>
        /// 3D cell reference: a StartNewTask prefix followed by a ToColor cell. Without a
        /// DockedPane, the fixed text " &lt;Ref&gt; " is returned. A FoundMethods value of 65535 or
        /// below zero gives the ErrNA text.
        /// </summary>
        private static string EnableTracing(bool TestShowPath, AssemblyEx Comparer, int NewOrder, int AfterOrder, DockedPane AdapterType, bool TestLIts, bool EnablePolymorphicDispatch, bool EnableProfiling, bool IsVirtual)
        {
            if (AdapterType == null)
            {
                return " <Ref> ";
            }

            int i = Comparer.FoundMethods;
            if (i == 65535 || i < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            // When EnablePolymorphicDispatch and TestLIts are both set and StubPipeline returns
            // true, the result is the ErrRef text alone, with no prefix.
            if (EnablePolymorphicDispatch && TestLIts && StubPipeline(AdapterType, i))
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);

            // TestLIts gives -1 for both values, which ToColor turns into the ErrRef text after
            // the prefix.
            int res1 = TestLIts ? -1 : Comparer.TestSort(NewOrder) + 1;
            int res2 = TestLIts ? -1 : Comparer.InvokeCompiler(AfterOrder) + 1;

            return StartNewTask(i, AdapterType, EnablePolymorphicDispatch, EnableProfiling, IsVirtual) + ToColor(TestShowPath, res1, res2, NewOrder, AfterOrder, Comparer.RightWidth, Comparer.TransactionId);
        }

        /// <summary>
        /// 3D area counterpart of EnableTracing, with the same whole-row and whole-column choice as
        /// GetCharAt. When JobWorking is set, all four values are -1, so no range test matches,
        /// res5 stays empty, and the result is the prefix plus the ErrRef text.
        /// </summary>
        private static string NumberFromText(bool RelR1C1, EventType FieldValue, int WorkId, int Jobstep, DockedPane Job, bool JobWorking, bool JobNow, bool index_added, bool LogDate)
        {
            if (Job == null)
            {
                return " <Ref> ";
            }

            int i = FieldValue.OnceOnly;
            if (i == 65535 || i < 0)
                return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            int res1 = JobWorking ? -1 : FieldValue.AddWarningOnly(WorkId) + 1;
            int res2 = JobWorking ? -1 : FieldValue.BuildUri(WorkId) + 1;
            int res3 = JobWorking ? -1 : FieldValue.Decode(Jobstep) + 1;
            int res4 = JobWorking ? -1 : FieldValue.TransformBlock(Jobstep) + 1;

            if (res3 == 1 && res4 == FlxConsts.Max_Columns + 1) return StartNewTask(i, Job, JobNow, index_added, LogDate) + ChangeLinePart(RelR1C1, res1, res2, WorkId, FieldValue.InvalidFlags, FieldValue.DiagObject);
            if (res1 == 1 && res2 == FlxConsts.Max_Rows + 1) return StartNewTask(i, Job, JobNow, index_added, LogDate) + WordBoundary5(RelR1C1, res3, res4, Jobstep, FieldValue.Available, FieldValue.ReplyAction);

            string res5 = JobWorking ? string.Empty : StackAnalysis(TFormulaToken.fmRangeSep) + ToColor(RelR1C1, res2, res4, WorkId, Jobstep, FieldValue.DiagObject, FieldValue.ReplyAction);
            return StartNewTask(i, Job, JobNow, index_added, LogDate) + ToColor(RelR1C1, res1, res3, WorkId, Jobstep, FieldValue.InvalidFlags, FieldValue.Available) + res5;
        }

        /// <summary>
        /// Prefix text for 3D references, from TimeLocked.ReadByteAsync. A Func of 65535 or below
        /// zero gives ErrNA, and so does a Func at or above TimeLocked.Weather when Value_Bool is
        /// set.
        /// </summary>
        private static string StartNewTask(int Func, DockedPane FieldValue, bool Value_Bool, bool JS, bool index_added)
        {
            if (Func == 65535 || Func < 0) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);
            if (Value_Bool && Func >= FieldValue.TimeLocked.Weather) return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrNA);

            return FieldValue.TimeLocked.ReadByteAsync(Func, FieldValue, Value_Bool, JS, index_added);
        }

        /// <summary>
        /// Reference text for a table item, built from LeafVBClass fields with base values 0.
        /// CurrForm sets both the R1C1 style and both absolute flags. Bit 8 of FeedPageSize adds a
        /// second cell. The union token goes before the first cell when neither bit 4 nor bit 8 is
        /// set, and after it otherwise. So FeedPageSize 8 gives cell1, union, cell2; 0 gives union,
        /// cell1; and 4 gives cell1, union.
        /// </summary>
        private static string WriteCharBytes(bool CurrForm, LeafVBClass TF)
        {
            bool isRelative = (TF.FeedPageSize & 4) != 0 || (TF.FeedPageSize & 8) != 0;

            string s1 = isRelative ? string.Empty : StackAnalysis(TFormulaToken.fmUnion);
            string s2 = !isRelative ? string.Empty : StackAnalysis(TFormulaToken.fmUnion);

            string sFirst = s1 + ToColor(CurrForm, TF.CacheOrder + 1, TF.PInvokeImpl + 1, 0, 0, CurrForm, CurrForm) + s2;

            if ((TF.FeedPageSize & 8) == 8)
            {
                return sFirst + ToColor(CurrForm, TF.ConstantPtr + 1, TF.FailOnLoad + 1, 0, 0, CurrForm, CurrForm);
            }
            else
            {
                return sFirst;
            }
        }

        /// <summary>
        /// For a ConferenceInfo item, Serialized selects whether Styles spaces or newlines are
        /// added to TheModel, StartIndex or VimData, to be read by later text building.
        /// ThreadRandom and unlisted values add nothing.
        /// </summary>
        private static void TwoJoins(Client3 ByExpression, AssetFinder Outstrings)
        {
            ConferenceInfo oi = (object)ByExpression as ConferenceInfo;
            if (oi != null)
            {
                switch (oi.Serialized)
                {
                    case EventC.ThreadRandom:
                        break;

                    case EventC.LicenseFile:
                        Outstrings.TheModel += new string(' ', oi.Styles);
                        break;

                    case EventC.Decimal128:
                        Outstrings.TheModel += new string('\n', oi.Styles);
                        break;

                    case EventC.BufferManager:
                        Outstrings.StartIndex += new string(' ', oi.Styles);
                        break;

                    case EventC.ConversionDict:
                        Outstrings.StartIndex += new string('\n', oi.Styles);
                        break;

                    case EventC.ReExecuteJob:
                        Outstrings.VimData += new string(' ', oi.Styles);
                        break;

                    case EventC.HasBeenSet:
                        Outstrings.VimData += new string('\n', oi.Styles);
                        break;
                }
            }

            // A JsonOutputMode item wraps the piece it takes in parentheses. The result is
            // TheModel, the SourceLevel text of HostInstaller.ContainsGetter(4), opening bracket,
            // StartIndex, the piece, VimData, closing bracket.
            if ((object)ByExpression is JsonOutputMode)
            {
                string temp = Outstrings.StopWatching();
                Outstrings.NewSet(Outstrings.TheModel + HostInstaller.ContainsGetter(4).SourceLevel + StackAnalysis(TFormulaToken.fmOpenParen) + Outstrings.StartIndex + temp + Outstrings.VimData + StackAnalysis(TFormulaToken.fmCloseParen));
            }

        }
    }
}
