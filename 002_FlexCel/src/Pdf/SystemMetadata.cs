/*
 * Defines tables and rules that match and rewrite the 16-bit values a ChainPredicate holds around
 * its cursor, with position 0 being the current value. SystemMetadata maps a tag to indices into
 * ArrayCreation, whose TokenElements keep ordered lists of CV_int rules. Each SsaBlock rule first
 * asks its FooModel for an index of the value at position 0, where a negative result means no
 * match. It then replaces that value, hands it a list, merges a run, or checks the surrounding
 * values and runs nested lookups through ReplayNetwork. Renderer subclasses map a value to a class
 * number, and NullHttp tells every loop which values to step over.
 */
namespace FlexCel.Pdf
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using FlexCel.Core;
    using Styles;
    using PDFv14;

    internal class SystemMetadata
    {
        /// <summary>
        /// Filled only by RenderString; it is null before that, which EventHour reports as 0.
        /// </summary>
        DropPlace[] Interrupt;
        /// <summary>
        /// No range check of its own: an index outside 0..EventHour-1 throws from the array.
        /// </summary>
        public DropPlace this[int ListingContext]
        {
            get
            {
                return Interrupt[ListingContext];
            }
        }

        public int EventHour { get { return Interrupt == null ? 0 : Interrupt.Length; } }

        /// <summary>
        /// Replaces any earlier entries with RevertToSelf new DropPlace objects, whose
        /// CommandReject is 0 and FieldNotMapped null until the caller sets them.
        /// </summary>
        internal void RenderString(int RevertToSelf)
        {
            Interrupt = new DropPlace[RevertToSelf];
            for (int i = 0; i < RevertToSelf; i++)
            {
                Interrupt[i] = new DropPlace();
            }
        }

        /// <summary>
        /// Linear scan that returns the index list of the first entry whose CommandReject equals
        /// the tag's numeric value, so a duplicate tag later in the array is never reached. Returns
        /// null when nothing matches or RenderString was never called, and callers then skip the
        /// tag.
        /// </summary>
        public ushort[] TryInsertData(NameStyle IsSpecialName)
        {
            for (int i = 0; i < EventHour; i++)
            {
                if (Interrupt[i].CommandReject == (uint)IsSpecialName) return Interrupt[i].FieldNotMapped;
            }

            return null;
        }

    }

    /// <summary>
    /// One tag and the lookup indices into ArrayCreation that TryInsertData returns for it.
    /// </summary>
    internal class DropPlace
    {
        internal uint CommandReject;
        internal ushort[] FieldNotMapped;

        internal void ParseBooleanOr(ushort[] Lightness)
        {
            FieldNotMapped = Lightness;
        }

    }

    internal class ArrayCreation
    {
        /// <summary>
        /// Null until GetTotal runs; BestPhoto reports 0 until then.
        /// </summary>
        TokenElement[] StartOffsets;
        public void GetTotal(int Palette)
        {
            StartOffsets = new TokenElement[Palette];
            for (int i = 0; i < Palette; i++)
            {
                StartOffsets[i] = new TokenElement();
            }
        }

        /// <summary>
        /// ReplayNetwork compares nested indices against this count and ignores any that fall
        /// outside it, whereas the indexer below does no check.
        /// </summary>
        public int BestPhoto
        {
            get
            {
                return StartOffsets == null ? 0 : StartOffsets.Length;
            }
        }

        public TokenElement this[int BindingCreator]
        {
            get
            {
                return StartOffsets[BindingCreator];
            }
        }

    }

    /// <summary>
    /// One lookup: MinPosition selects how CV_SourceFile walks the values, CacheFolder is passed to
    /// every rule as its last argument, and OpenCurlyBrace holds the rules in the order they are
    /// tried.
    /// </summary>
    internal class TokenElement
    {
        internal ushort MinPosition;
        internal ushort CacheFolder;
        internal CV_int[] OpenCurlyBrace;

        /// <summary>
        /// Allocates StreamsToSend empty slots, replacing any earlier rules; ViewLocator fills
        /// them, and callers pass over any slot still null.
        /// </summary>
        public void Rebase(int StreamsToSend)
        {
            OpenCurlyBrace = new CV_int[StreamsToSend];
        }

        public void ViewLocator(int AFloat, CV_int ShowMinimized)
        {
            OpenCurlyBrace[AFloat] = ShowMinimized;
        }

        /// <summary>
        /// True only when Remote is true and MinPosition is 8; for example, MinPosition 8 with
        /// Remote false gives false.
        /// </summary>
        public bool ThrowProtocol(bool Remote)
        {
            return Remote && MinPosition == 8;
        }

    }

    /// <summary>
    /// Both methods return false here, meaning no match, so a subclass that overrides only one of
    /// them never matches through the other, and callers move on to the next rule.
    /// </summary>
    internal abstract class CV_int
    {
        /// <summary>
        /// Nesting limit: top-level callers pass depth 0 and each nested call adds 1. ReplayNetwork
        /// throws ErrTooManyNestedObjects when a rule at a depth above 100 tries to run further
        /// nested lookups.
        /// </summary>
        public const int Primary = 100;

        /// <summary>
        /// Parameters are the value sequence, the lookup table for nested calls, the nesting depth,
        /// the skip test and the lookup's CacheFolder. Returning true tells the caller this stop is
        /// handled.
        /// </summary>
        public virtual bool SetLoadedEvent(ChainPredicate DisplayText, ArrayCreation OnMono, int OtherId, NullHttp Attendees, ushort CustomerId)
        {
            return false;        
        }

        /// <summary>
        /// Variant driven by Source1 that also carries an int array and an int through nested
        /// calls.
        /// </summary>
        public virtual bool JobPaused(ChainPredicate UseConfigLocal, ArrayCreation Relevant, int Symbols, int[] ChangeSets, int WhileToken, NullHttp Databases, ushort Surrounding)
        {
            return false;        
        }

    }

    internal abstract class SsaBlock : CV_int
    {
        /// <summary>
        /// Decides whether the rule applies: IsNullOrEmpty gives an index for the value at position
        /// 0, or a negative number when that value is not covered.
        /// </summary>
        internal FooModel Rethrow;

    }

    internal class ULongConstant : SsaBlock
    {
        /// <summary>
        /// Signed offset added to the value; the result is cast to ushort, so it wraps modulo
        /// 65536.
        /// </summary>
        public int Project;
        public override bool SetLoadedEvent(ChainPredicate PrimaryKey, ArrayCreation IterationCount, int SqlServer, NullHttp OverloadedData, ushort AnythingElse)
        {
            // Only the sign of the Rethrow index is used, not its value. For example, value 100
            // with Project -3 becomes 97, and 65535 with Project 2 becomes 1.
            if (Rethrow.IsNullOrEmpty(PrimaryKey.SetUri(0)) < 0) return false;
            PrimaryKey.DoSwitch(0, (ushort)(PrimaryKey.SetUri(0) + Project));
            return true;
        }

    }

    internal class AReference : SsaBlock
    {
        /// <summary>
        /// Replacement value per Rethrow index, filled by GetByNumber after ToByte has sized the
        /// array.
        /// </summary>
        int[] NextSibling;
        internal void ToByte(int AuthorityUrl)
        {
            NextSibling = new int[AuthorityUrl];
        }

        /// <summary>
        /// The short is stored sign-extended, so a negative one later becomes a large ushort when
        /// cast; for example, -1 becomes 65535.
        /// </summary>
        internal void GetByNumber(int AddingSnapshot, short SystemFlags)
        {
            NextSibling[AddingSnapshot] = SystemFlags;
        }

        public override bool SetLoadedEvent(ChainPredicate MainAssembly, ArrayCreation CanRemove, int Temperature, NullHttp Counter4, ushort DefaultSize)
        {
            int i = Rethrow.IsNullOrEmpty(MainAssembly.SetUri(0));
            // An uncovered value, or an index past the end of NextSibling, returns false before
            // DoSwitch is reached.
            if (i < 0 || i >= NextSibling.Length) return false;

            MainAssembly.DoSwitch(0, (ushort)NextSibling[i]);
            return true;
        }

    }

    internal class MethodCall : SsaBlock
    {
        /// <summary>
        /// One array of values per Rethrow index; a row never set through Handle stays null and is
        /// passed on as null.
        /// </summary>
        ushort[][] ClassLayout;
        internal void BaseDirTest(int SystemCore)
        {
            ClassLayout = new ushort[SystemCore][];
        }

        internal void Handle(int Weather, ushort[] QueueLimit)
        {
            ClassLayout[Weather] = QueueLimit;
        }

        public override bool SetLoadedEvent(ChainPredicate FullNames, ArrayCreation IfRange, int UploadScript, NullHttp ContinueToken, ushort CanShutdown)
        {
            int i = Rethrow.IsNullOrEmpty(FullNames.SetUri(0));
            if (i < 0 || i >= ClassLayout.Length) return false;

            // Hands the whole row for this index to Optional at position 0.
            FullNames.Optional(0, ClassLayout[i]);
            return true;
        }

    }

    /// <summary>
    /// One pattern for MsSqlDialect: Explicit lists the values that must follow position 0, and
    /// Stopped is the value handed to SetSelected on a match.
    /// </summary>
    internal struct NLogger
    {
        public ushort Stopped;
        public ushort[] Explicit;


        public NLogger(ushort[] ThirdOne, ushort SomeField1)
        {
            Stopped = SomeField1;
            Explicit = ThirdOne;
        }

        /// <summary>
        /// Matches Explicit against the values from AskForDuration on, stepping over values the
        /// skip test accepts; a skipped value uses up a position but no pattern entry.
        /// Int64Property gets the span in positions counted from position 0. For example, with
        /// AskForDuration 1, two entries and no skips, j ends at 2 and the span is 3. With one
        /// skipped value between them, j ends at 3 and the span is 4. An empty Explicit gives span
        /// 1.
        /// </summary>
        internal bool VisitAttribute(ChainPredicate Value1, int AskForDuration, NullHttp EmailList, ushort IsShuttingDown, out int Int64Property)
        {
            Int64Property = 0;
            if (Value1.GetBrush(AskForDuration + Explicit.Length - 1)) return false; //Not Parameters enough to match the parameter related to the case
            int i = 0;
            int j = AskForDuration - 1;
            while (i < Explicit.Length)
            {
                j++;
                if (Value1.GetBrush(j)) return false; //Not Parameters enough to match the parameter related to the case
                ushort Field1 = Value1.SetUri(j);
                // A skipped value is neither compared nor counted, so matching continues at the
                // next position with the same pattern entry.
                if (!EmailList.ParseDateIso(Field1, IsShuttingDown))
                {
                    if (Explicit[i] != Field1) return false;
                    i++;
                }
            }
            Int64Property = (j - AskForDuration + 2);
            return true;
        }


    }

    internal class MsSqlDialect : SsaBlock
    {
        /// <summary>
        /// Candidate patterns per Rethrow index. GetFirst sizes the outer array, Colorize sizes
        /// each row and HasNestedTypes fills single entries; they must run in that order or the
        /// indexing throws.
        /// </summary>
        NLogger[][] Replayed;

        internal void GetFirst(int Select)
        {
            Replayed = new NLogger[Select][];
        }

        internal void Colorize(int NewEndDate, int LoadedScripts)
        {
            Replayed[NewEndDate] = new NLogger[LoadedScripts];
        }

        internal void HasNestedTypes(int Decorator, int ThreadId, ushort[] HasLayoutInfo, ushort FieldType)
        {
            Replayed[Decorator][ThreadId] = new NLogger(HasLayoutInfo, FieldType);
        }

        public override bool SetLoadedEvent(ChainPredicate TestMethod, ArrayCreation MouseSelection, int EventParsing, NullHttp ElseToken, ushort EmailValidator)
        {
            int i = Rethrow.IsNullOrEmpty(TestMethod.SetUri(0));
            if (i < 0 || i >= Replayed.Length) return false;
            NLogger[] pArray = Replayed[i];
            // Patterns are tried in stored order and the first full match wins, so an earlier
            // shorter pattern hides a later longer one that starts the same way.
            for (int j = 0; j < pArray.Length; j++)
            {
                int nParms;
                if (pArray[j].VisitAttribute(TestMethod, 1, ElseToken, EmailValidator, out nParms))
                {
                    // Passes the span including skipped values and the number of matched values
                    // separately; for example, two pattern entries with one skipped value between
                    // them give span 4 and count 3.
                    TestMethod.SetSelected(0, nParms, pArray[j].Explicit.Length + 1, pArray[j].Stopped, ElseToken, EmailValidator);
                    return true;
                }
            }
            return false;
        }

    }

    /// <summary>
    /// One context rule: Epsilon must come before the start, UsedVariables is the input after
    /// position 0, DefaultPooled must follow the input, and ShadowSize lists the nested lookups to
    /// run on a match.
    /// </summary>
    internal class VarReader
    {
        public ushort[] Epsilon; //might be null
        public ushort[] UsedVariables;
        public ushort[] DefaultPooled; //might be null

        public AboutDialog[] ShadowSize;


        /// <summary>
        /// Checks the input forward from TotalIndexSize, then Epsilon backward from
        /// TotalIndexSize-2, then DefaultPooled forward from the slot after the last input value,
        /// stepping over values the skip test accepts. When RouteIndex is true, each value is first
        /// mapped to a class by the Renderer for its part (Coffeescript for the input, Logging
        /// before it, FullText after it), and a missing Renderer fails the match. MapPath is the
        /// input span from position 0 including skipped values, computed as in NLogger.
        /// </summary>
        internal bool BuildInQuery(ChainPredicate Uppercase, int TotalIndexSize, Renderer Logging, Renderer Coffeescript, Renderer FullText, bool RouteIndex, NullHttp BufferedOutput, ushort VisualColumn, out int MapPath)
        {
            MapPath = 0;
            if (Uppercase.GetBrush(TotalIndexSize + UsedVariables.Length - 1)) return false; //Not Parameters enough to match the parameter related to the case
            int i = 0;
            int j = TotalIndexSize - 1;

            while (i < UsedVariables.Length)
            {
                j++;
                if (Uppercase.GetBrush(j)) return false; //Not Parameters enough to match the parameter related to the case
                ushort Field1 = Uppercase.SetUri(j);
                if (!BufferedOutput.ParseDateIso(Field1, VisualColumn))
                {
                    if (RouteIndex)
                    {
                        if (Coffeescript == null) return false;
                        Field1 = Coffeescript.RemoveSuffix(Field1);
                    }

                    if (UsedVariables[i] != Field1) return false;
                    i++;
                }
            }

            // Reading backwards, the first value compared is the one just before TotalIndexSize-1,
            // and Epsilon[0] is matched against the nearest value.
            if (Epsilon != null)
            {
                i = 0;
                int v = TotalIndexSize - 1;

                while (i < Epsilon.Length)
                {
                    v--;
                    if (Uppercase.GetBrush(v)) return false; //Not Parameters enough to match the parameter related to the case
                    ushort Field1 = Uppercase.SetUri(v);
                    if (!BufferedOutput.ParseDateIso(Field1, VisualColumn))
                    {
                        if (RouteIndex)
                        {
                            if (Logging == null) return false;
                            Field1 = Logging.RemoveSuffix(Field1);
                        }

                        if (Epsilon[i] != Field1) return false;
                        i++;
                    }
                }
            }

            if (DefaultPooled != null)
            {
                // Quick length test that ignores skips; skipped values can push the real end
                // further out, and the per-step checks catch that.
                if (Uppercase.GetBrush(TotalIndexSize + UsedVariables.Length + DefaultPooled.Length - 1)) return false; //Not Parameters enough to match the parameter related to the case
                // k starts where the input ended, so the lookahead begins after any values skipped
                // inside the input.
                int k = j;
                i = 0;
                while (i < DefaultPooled.Length)
                {
                    k++;
                    if (Uppercase.GetBrush(k)) return false; //Not Parameters enough to match the parameter related to the case
                    ushort Field1 = Uppercase.SetUri(k);
                    if (!BufferedOutput.ParseDateIso(Field1, VisualColumn))
                    {
                        if (RouteIndex)
                        {
                            if (FullText == null) return false;
                            Field1 = FullText.RemoveSuffix(Field1);
                        }
                        if (DefaultPooled[i] != Field1) return false;
                        i++;
                    }
                }
            }
            // Computed from j only, so neither the lookbehind nor the lookahead counts toward the
            // span.
            MapPath = (j - TotalIndexSize + 2);
            return true;
        }

    }

    /// <summary>
    /// Maps a value to a class number; both subclasses here return 0 for a value they don't list.
    /// </summary>
    internal abstract class Renderer
    {
        internal abstract ushort RemoveSuffix(ushort ClientSample);
    }

    /// <summary>
    /// Dense class map: TypeSystem[n] is the class of value LazyGrid + n.
    /// </summary>
    internal class TableAttribute : Renderer
    {
        internal ushort LazyGrid;
        internal ushort[] TypeSystem;
        internal void GetBlobStorage(int SecondId)
        {
            TypeSystem = new ushort[SecondId];
        }

        internal void ToTimeStamp(int Forwarders, ushort Selected)
        {
            TypeSystem[Forwarders] = Selected;
        }

        public TableAttribute()
        {
        }

        internal override ushort RemoveSuffix(ushort LightColor)
        {
            // The subtraction runs on ints, so values below LazyGrid are caught by the first test
            // rather than wrapping. For example, LazyGrid 10 with classes {1,2,3} gives 11 -> 2, 9
            // -> 0 and 13 -> 0.
            if (LightColor < LazyGrid || LightColor - LazyGrid >= TypeSystem.Length) return 0;
            return TypeSystem[LightColor - LazyGrid];
        }

    }

    /// <summary>
    /// Inclusive range AskForAction..Criteria mapped to the class LerpAlphas.
    /// </summary>
    internal struct UInt32Enum
    {
        public ushort AskForAction;
        public ushort Criteria;
        public ushort LerpAlphas;

        public UInt32Enum(ushort LBracketToken, ushort GroupKeyword, ushort BuildLogger)
        {
            AskForAction = LBracketToken;
            Criteria = GroupKeyword;
            LerpAlphas = BuildLogger;
        }

    }

    internal class SubClass : IComparer<UInt32Enum>
    {
        /// <summary>
        /// Reports equality whenever the two ranges overlap, so a one-value probe compares equal to
        /// the range that contains it; ranges are only ordered consistently when none of them
        /// overlap.
        /// </summary>
        public int Compare(UInt32Enum AddAccessor, UInt32Enum UniqueKey)
        {
            if (AddAccessor.Criteria < UniqueKey.AskForAction)
            {
                return -1;
            }

            if (UniqueKey.Criteria < AddAccessor.AskForAction)
            {
                return 1;
            }

            return 0;
        }
        /// <summary>
        /// Shared instance; the comparer holds no state.
        /// </summary>
        public static SubClass SnapshotsRate = new SubClass();
    }

    internal class PTableHeader : Renderer
    {
        /// <summary>
        /// Must be sorted by range start with no overlaps for the binary search in RemoveSuffix;
        /// EntrySet fills slots by index, so the caller supplies that order.
        /// </summary>
        UInt32Enum[] Generated;
        internal void Unprocessed(int IsUnique)
        {
            Generated = new UInt32Enum[IsUnique];
        }

        internal void EntrySet(int Recoverable, ushort IsInMemory, ushort NodeValue, ushort Schedule)
        {
            Generated[Recoverable] = new UInt32Enum(IsInMemory, NodeValue, Schedule);
        }

        internal override ushort RemoveSuffix(ushort IconForeground)
        {
            UInt32Enum s = new UInt32Enum(IconForeground, IconForeground, 0);
            // The probe is the one-value range [IconForeground, IconForeground]. For example,
            // ranges [5..9] -> 2 and [20..25] -> 4 give 25 -> 4, because the end is inclusive, and
            // 12 -> 0.
            int TrendLine = Array.BinarySearch(Generated, s, SubClass.SnapshotsRate);
            if (TrendLine < 0) return 0;
            return Generated[TrendLine].LerpAlphas;
        }
    }

    /// <summary>
    /// Base for rules that run nested lookups after a match; AsyncHelpers and TagDto call its two
    /// helpers.
    /// </summary>
    internal class ReplayNetwork : SsaBlock
    {

        /// <summary>
        /// Runs each nested action in order. TextProvider picks a TokenElement, an index at or past
        /// BestPhoto is ignored, and the first rule of that element that reports a match ends that
        /// action. Depth is checked against CV_int.Primary before any work and grows by 1 for the
        /// nested call.
        /// </summary>
        protected void TryGetProvider(AboutDialog[] Param1, ChainPredicate SemicolonToken, ArrayCreation ShowEndOfLine, int WholeSalePrice, int InnerText, NullHttp TokenLength)
        {
            if (WholeSalePrice > CV_int.Primary) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
            for (int i = 0; i < Param1.Length; i++)
            {
                AboutDialog s1 = Param1[i];
                if (s1.TextProvider < ShowEndOfLine.BestPhoto)
                {
                    TokenElement s2 = ShowEndOfLine[s1.TextProvider];
                    for (int j = 0; j < s2.OpenCurlyBrace.Length; j++)
                    {
                        CV_int s3 = s2.OpenCurlyBrace[j];
                        if (s3 != null && s3.SetLoadedEvent(SemicolonToken, ShowEndOfLine, WholeSalePrice + 1, TokenLength, s2.CacheFolder)) break;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk through JobPaused; then, once all nested actions have run, DuplicateToken gets
        /// the matched span PostalCode.
        /// </summary>
        protected void ReadLongFixed(AboutDialog[] Transaction, ChainPredicate Header, ArrayCreation PackageName, int MapBsonArrayTo, int PostalCode, int[] RequestMessage, int NotBetween, NullHttp Lastname)
        {
            if (MapBsonArrayTo > CV_int.Primary) FlxMessages.ThrowException(FlxErr.ErrTooManyNestedObjects);
            for (int i = 0; i < Transaction.Length; i++)
            {
                AboutDialog s1 = Transaction[i];
                if (s1.TextProvider < PackageName.BestPhoto)
                {
                    TokenElement s2 = PackageName[s1.TextProvider];
                    for (int j = 0; j < s2.OpenCurlyBrace.Length; j++)
                    {
                        CV_int s3 = s2.OpenCurlyBrace[j];
                        if (s3 != null && s3.JobPaused(Header, PackageName, MapBsonArrayTo + 1, RequestMessage, NotBetween, Lastname, s2.CacheFolder)) break;
                    }
                }
            }

            Header.DuplicateToken(PostalCode);
        }


    }

    internal class AsyncHelpers : ReplayNetwork
    {
        /// <summary>
        /// Class maps for the lookbehind, the input and the lookahead, in the order they are passed
        /// to BuildInQuery; ThePredicate also picks the Repository row.
        /// </summary>
        Renderer CachePosition;
        Renderer ThePredicate;
        Renderer AutoContinue;
        /// <summary>
        /// When true, VarReader compares classes from these maps instead of raw values.
        /// </summary>
        private readonly bool ScrollMode;


        public AsyncHelpers(bool ArrayItemCount)
        {
            ScrollMode = ArrayItemCount;
        }

        internal void GetCommandFor(Renderer Lexeme)
        {
            CachePosition = Lexeme;
        }

        internal void GetFields(Renderer ValueToCompare)
        {
            ThePredicate = ValueToCompare;
        }

        internal void AnalyzeSeq(Renderer ConsumerSecret)
        {
            AutoContinue = ConsumerSecret;
        }

        /// <summary>
        /// Rules grouped by row; NameConflict2 picks the row from the value at position 0.
        /// </summary>
        VarReader[][] Repository;

        internal void GetEnvVarName(int RemotePath)
        {
            Repository = new VarReader[RemotePath][];
        }

        internal void TestAlpha(int FixedInstances, int StagedEvents)
        {
            Repository[FixedInstances] = new VarReader[StagedEvents];
        }


        /// <summary>
        /// Requires GetEnvVarName and TestAlpha to have sized the row first. The arrays are stored
        /// as given, and a null Epsilon or Handled turns off the check on that side.
        /// </summary>
        internal void LoadLayouts(int SpeechRegion, int StringA, ushort[] DirectionToken, ushort[] AppGuid, ushort[] Handled, AboutDialog[] PendingRequest)
        {
            Repository[SpeechRegion][StringA] = new VarReader();
            Repository[SpeechRegion][StringA].Epsilon = DirectionToken;
            Repository[SpeechRegion][StringA].UsedVariables = AppGuid;
            Repository[SpeechRegion][StringA].DefaultPooled = Handled;
            Repository[SpeechRegion][StringA].ShadowSize = PendingRequest;
        }

        public override bool SetLoadedEvent(ChainPredicate VoiceName, ArrayCreation MatchIndex, int Weight, NullHttp DefaultTitle, ushort IsNotPublic)
        {
            int AsByteArray;
            // BuildInQuery starts at offset 1 because NameConflict2 has already tested position 0;
            // the first rule in the row that matches runs its nested actions and ends the search.
            if (!NameConflict2(VoiceName, out AsByteArray)) return false;

            VarReader[] pArray = Repository[AsByteArray];
            for (int i = 0; i < pArray.Length; i++)
            {
                int TheId;
                if (pArray[i].BuildInQuery(VoiceName, 1, CachePosition, ThePredicate, AutoContinue, ScrollMode, DefaultTitle, IsNotPublic, out TheId))
                {
                    this.TryGetProvider(pArray[i].ShadowSize, VoiceName, MatchIndex, Weight, TheId, DefaultTitle);
                    return true;
                }
            }
            return false;
        }

        public override bool JobPaused(ChainPredicate NewEventStatus, ArrayCreation ParsedName, int RemainingSeats, int[] EndColumn, int LineEnding, NullHttp LastWriteTime, ushort NamespaceUri)
        {
            int element;
            if (!NameConflict2(NewEventStatus, out element)) return false;

            VarReader[] pManyRelatedObject = Repository[element];
            for (int i = 0; i < pManyRelatedObject.Length; i++)
            {
                int TheId;
                if (pManyRelatedObject[i].BuildInQuery(NewEventStatus, 1, CachePosition, ThePredicate, AutoContinue, ScrollMode, LastWriteTime, NamespaceUri, out TheId))
                {
                    // Here the span TheId also reaches DuplicateToken after the nested actions.
                    this.ReadLongFixed(pManyRelatedObject[i].ShadowSize, NewEventStatus, ParsedName, RemainingSeats, TheId, EndColumn, LineEnding, LastWriteTime);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Position 0 must be covered by Rethrow. With ThePredicate set, the row is that value's
        /// class instead of the Rethrow index; for example, index 3 with class 1 selects row 1. A
        /// row past the end of Repository fails the rule.
        /// </summary>
        private bool NameConflict2(ChainPredicate MenuCategory, out int AsByteArray)
        {
            AsByteArray = Rethrow.IsNullOrEmpty(MenuCategory.SetUri(0));
            if (AsByteArray < 0) return false;
            if (ThePredicate != null) AsByteArray = ThePredicate.RemoveSuffix(MenuCategory.SetUri(0));
            if (AsByteArray < 0 || AsByteArray >= Repository.Length) return false;
            return true;
        }

    }

    internal class TagDto : ReplayNetwork
    {
        /// <summary>
        /// Per-position tests: IsConverting covers the input starting at position 0, BlockedJobs
        /// reads backwards from position -1, and PartitionAt reads forwards after the input. A null
        /// BlockedJobs or PartitionAt means no check on that side.
        /// </summary>
        FooModel[] BlockedJobs;
        FooModel[] IsConverting;
        FooModel[] PartitionAt;
        /// <summary>
        /// Nested actions shared by every match of this rule, filled by EchoEntry and GetFileHash.
        /// </summary>
        private AboutDialog[] GetValueMethod;

        internal void BindGetMember(int Values5)
        {
            BlockedJobs = new FooModel[Values5];
        }

        internal void GetComment(int HasPInvokeInfo)
        {
            IsConverting = new FooModel[HasPInvokeInfo];
        }

        internal void MakeByteBlob(int UseDBLocks)
        {
            PartitionAt = new FooModel[UseDBLocks];
        }

        internal void Test1x1x1(int StartDateTime, FooModel UsingScopes)
        {
            BlockedJobs[StartDateTime] = UsingScopes;
        }

        internal void GetRecipients(int Afternoon, FooModel Replies)
        {
            IsConverting[Afternoon] = Replies;
        }

        internal void GetMetadata(int IsRequired, FooModel HighestSeqNo)
        {
            PartitionAt[IsRequired] = HighestSeqNo;
        }

        internal void EchoEntry(int DockItem)
        {
            GetValueMethod = new AboutDialog[DockItem];
        }

        internal void GetFileHash(int ArrowVisible, AboutDialog Fronttrack)
        {
            GetValueMethod[ArrowVisible] = Fronttrack;
        }

        public override bool SetLoadedEvent(ChainPredicate IdeTokenCache, ArrayCreation OuterSelector, int HasEquals, NullHttp IncrementValue, ushort StatsPeriodSec)
        {
            int element;
            if (!IsAssigned(IdeTokenCache, IncrementValue, StatsPeriodSec, out element)) return false;
            // Same span as in JobPaused below: element is the offset of the last input value.
            this.TryGetProvider(GetValueMethod, IdeTokenCache, OuterSelector, HasEquals, element + 1, IncrementValue);
            return true;
        }

        public override bool JobPaused(ChainPredicate DoToken, ArrayCreation NewMember, int EncodedMacKey, int[] VerticalRuler, int FormKey, NullHttp AfterRequest, ushort FriendlyName)
        {
            int element;
            if (!IsAssigned(DoToken, AfterRequest, FriendlyName, out element)) return false;
            // The span length passed on here is element + 1, so glyphs skipped inside the input
            // are counted too.
            this.ReadLongFixed(GetValueMethod, DoToken, NewMember, EncodedMacKey, element + 1, VerticalRuler, FormKey, AfterRequest);
            return true;
        }

        /// <summary>
        /// Every input value, including position 0, is tested by its own FooModel here, stepping
        /// over skipped values. IsPublic ends as the offset of the last input value; for example,
        /// two input tests with position 1 skipped leave IsPublic at 2. An empty IsConverting
        /// leaves it at -1. IsConverting has no null check, so it must be allocated first.
        /// </summary>
        private bool IsAssigned(ChainPredicate ArgumentNames, NullHttp Projects, ushort ListItemText, out int IsPublic)
        {
            IsPublic = -1;
            int i = 0;
            while (i < IsConverting.Length)
            {
                IsPublic++;
                if (ArgumentNames.GetBrush(IsPublic)) return false;

                ushort Field1 = ArgumentNames.SetUri(IsPublic);
                if (!Projects.ParseDateIso(Field1, ListItemText))
                {
                    if (IsConverting[i].IsNullOrEmpty(Field1) < 0) return false;
                    i++;
                }
            }
            if (BlockedJobs != null)
            {
                int d = 0;
                i = 0;
                while (i < BlockedJobs.Length)
                {
                    // d is decremented before use, so the first value checked is at -1, just
                    // before position 0.
                    d--;
                    if (ArgumentNames.GetBrush(d)) return false;
                    ushort Field1 = ArgumentNames.SetUri(d);
                    if (!Projects.ParseDateIso(Field1, ListItemText))
                    {
                        if (BlockedJobs[i].IsNullOrEmpty(Field1) < 0) return false;
                        i++;
                    }
                }
            }
            if (PartitionAt != null)
            {
                // The lookahead resumes after the last input value, past any skips inside the
                // input.
                int j = IsPublic;
                i = 0;
                while (i < PartitionAt.Length)
                {
                    j++;
                    if (ArgumentNames.GetBrush(j)) return false;
                    ushort Field1 = ArgumentNames.SetUri(j);
                    if (!Projects.ParseDateIso(Field1, ListItemText))
                    {
                        if (PartitionAt[i].IsNullOrEmpty(Field1) < 0) return false;
                        i++;
                    }
                }
            }

            return true;
        }

    }

    internal class HealthDTO : SsaBlock
    {
        /// <summary>
        /// StateListen checks values backwards from -1 and StringFormat forwards from +1; Int64N
        /// holds the replacement for each Rethrow index of position 0.
        /// </summary>
        FooModel[] StateListen;
        FooModel[] StringFormat;
        ushort[] Int64N;

        internal void IsInstalled(int LoadedSchemas)
        {
            StateListen = new FooModel[LoadedSchemas];
        }

        internal void GetErrmsg(int BuildingEngine)
        {
            StringFormat = new FooModel[BuildingEngine];
        }

        internal void ServicesFor(int CopyMerged, FooModel Exclude)
        {
            StateListen[CopyMerged] = Exclude;
        }

        internal void GetResolver(int LoginPrompt, FooModel DialogState)
        {
            StringFormat[LoginPrompt] = DialogState;
        }

        internal void UrlEscape(int DaysExcluded)
        {
            Int64N = new ushort[DaysExcluded];
        }

        internal void GetBlockIdList(int Cusine, ushort IsZeroInteger)
        {
            Int64N[Cusine] = IsZeroInteger;
        }

        public override bool SetLoadedEvent(ChainPredicate CancelText, ArrayCreation Minimize, int Humidity, NullHttp TheGuid1, ushort ReplaceBanner)
        {
            int i = Rethrow.IsNullOrEmpty(CancelText.SetUri(0));
            if (i < 0 || i >= Int64N.Length) return false;

            // The context is tested only after the index is known to fit Int64N, and the value is
            // replaced only when both sides match.
            if (!this.HashWith(CancelText, TheGuid1, ReplaceBanner)) return false;

            ushort BitmapLayer = Int64N[i];
            CancelText.DoSwitch(0, BitmapLayer);
            return true;
        }

        /// <summary>
        /// A null array skips its side. Each side steps over values the skip test accepts and fails
        /// as soon as GetBrush returns true for an offset or a FooModel returns a negative index.
        /// </summary>
        private bool HashWith(ChainPredicate RawDocuments, NullHttp ToolTip, ushort AnyChar)
        {
            if (StateListen != null)
            {
                int a = 0;
                int c = 0;
                while (c < StateListen.Length)
                {
                    a--;
                    if (RawDocuments.GetBrush(a)) return false;
                    ushort Field1 = RawDocuments.SetUri(a);
                    if (!ToolTip.ParseDateIso(Field1, AnyChar))
                    {
                        if (StateListen[c].IsNullOrEmpty(Field1) < 0) return false;
                        c++;
                    }
                }
            }

            if (StringFormat != null)
            {
                int b = 0;
                int d = 0;
                while (d < StringFormat.Length)
                {
                    b++;
                    if (RawDocuments.GetBrush(b)) return false;
                    ushort Field1 = RawDocuments.SetUri(b);
                    if (!ToolTip.ParseDateIso(Field1, AnyChar))
                    {
                        if (StringFormat[d].IsNullOrEmpty(Field1) < 0) return false;
                        d++;
                    }
                }
            }

            return true;
        }

    }

    /// <summary>
    /// Four values checked in pairs: Uptime is true when either of the first two is nonzero, and
    /// ParentElement when either of the last two is.
    /// </summary>
    internal struct StartBuilder
    {
        internal double Terminal;
        internal double LabelError;
        internal double Unhandled;
        internal double VimData;


        public bool Uptime { get { return Terminal != 0 || LabelError != 0; } }
        public bool ParentElement { get { return Unhandled != 0 || VimData != 0; } }
    }

    internal struct ReturnSym
    {
        /// <summary>
        /// Static default instance with every field zero, so its Shards is the default and
        /// SumOfQueries does nothing with it.
        /// </summary>
        public static ReturnSym IsLifted;

        public ServerThread Shards;
        public short IsIndented;
        public short RString;
        public ushort SawMinusI;

        /// <summary>
        /// Maps Shards to 0, 6, 8 or 10 and raises ErrInternal for any other value.
        /// </summary>
        internal int CheckXMLState()
        {
            switch (Shards)
            {
                case ServerThread.InheritedMaps:
                    return 0;
                case ServerThread.Alignment1:
                    return 6;
                case ServerThread.Positions:
                    return 8;
                case ServerThread.GroupField:
                    return 10;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return -1; //never
            }
        }

        /// <summary>
        /// Needs a non-default Shards on both sides. Reads the StartBuilder at Behavior and at 0,
        /// overwrites the second one's first two values, and writes it back through RegisterLocal
        /// because the struct is a copy. For example, s.Terminal 50, RParToken 30, own IsIndented 5
        /// and SourceLevel.IsIndented 2 give 50 - (30 - 5 + 2) = 23.
        /// </summary>
        internal void SumOfQueries(ReturnSym SourceLevel, ChainPredicate OperationType, double RParToken, double AddComments, int Behavior)
        {
            if (Shards == default(ServerThread) || SourceLevel.Shards == default(ServerThread)) return;
            StartBuilder s = OperationType.SetForeignKeys(Behavior);
            StartBuilder d = OperationType.SetForeignKeys(0);
            d.Terminal = s.Terminal - (RParToken - IsIndented + SourceLevel.IsIndented);
            d.LabelError = s.LabelError - (AddComments - RString + SourceLevel.RString);
            OperationType.RegisterLocal(0, d);
        }
    }

    internal class MessageOpcode : SsaBlock
    {
        /// <summary>
        /// Per Rethrow index, the object that JobPaused hands the sequence to at position 0.
        /// SetLoadedEvent is not overridden, so this rule acts only through JobPaused.
        /// </summary>
        public CecilMdbAddin[] NotEditing;
        public override bool JobPaused(ChainPredicate ParentProperty, ArrayCreation RoutePrefixUrl, int LockOnInsert, int[] TimesTriggered, int IsEventBus, NullHttp ContainerType, ushort Timezone)
        {
            int i = Rethrow.IsNullOrEmpty(ParentProperty.SetUri(0));
            if (i < 0 || i >= NotEditing.Length) return false;

            NotEditing[i].TestBsonMinKey(ParentProperty, 0);
            return true;
        }

    }

    internal class DebugType : IComparer<TheVarExpr>
    {
        /// <summary>
        /// Shared instance; entries are ordered by ParentModels alone, so entries with equal
        /// ParentModels compare as equal.
        /// </summary>
        public static DebugType AutoClass = new DebugType(); //singleton implementation
        public int Compare(TheVarExpr DbMetadata, TheVarExpr ProjectContent)
        {
            return DbMetadata.ParentModels.CompareTo(ProjectContent.ParentModels);
        }

    }

}
