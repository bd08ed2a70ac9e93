/*
 * Implements table-driven matchers that read a DbiHeader at relative offsets and, when a match is
 * found, write results back into it. EndUndoGroup reads the value at an offset, and an offset for
 * which IsInvocable is true ends the match with false. Most EvalStarter subclasses first map the
 * value at offset 0 through ClassName and use the result as an index into their own table, where a
 * negative result means no match. Matching walks forward and backward from there and steps over
 * any value that VenueResponse.VisitRule flags. UniqueInput implementations translate values,
 * either through a dense array or by binary search over sorted ranges. MyObject descendants
 * recurse into nested subtables held in a ValueConverter, up to DiskIo.HasSetter levels, while
 * TcpMessage and ContainsADest adjust OAuthPrincipal values that are read from the header and
 * stored back into it.
 */
namespace FlexCel.Pdf
{
    /// <summary>
    /// Base for matchers that key their lookup on ClassName. The CreateFile result for a value is
    /// used as a table index, and any negative result means the value is not covered.
    /// </summary>
    internal abstract class EvalStarter : DiskIo
    {
        internal ThingOne ClassName;
    }
    /// <summary>
    /// Replaces the value at offset 0 with a whole array, chosen by the index ClassName gives for
    /// that value.
    /// </summary>
    internal class SummaryDialog : EvalStarter
    {
        /// <summary>
        /// One replacement array per ClassName index. WithILRanges must size the outer array before
        /// ReadEntryPoint fills its rows.
        /// </summary>
        private ushort[][] DataContext;
        internal void WithILRanges(int SourceTypes)
        {
            DataContext = new ushort[SourceTypes][];
        }
        internal void ReadEntryPoint(int AddressType, ushort[] Nester)
        {
            DataContext[AddressType] = Nester;
        }
        public override bool ClearImpl(DbiHeader Descrption, ValueConverter TypeRequested, int MemberCache, VenueResponse CairoColor, ushort ExtraElements)
        {
            int i = ClassName.CreateFile(Descrption.EndUndoGroup(0));
            // An index that is negative or past the table yields false, so the caller moves on to
            // its next subtable and the header is left untouched.
            if (i < 0 || i >= DataContext.Length) return false;

            Descrption.BoolBasic(0, DataContext[i]);
            return true;
        }
    }
    internal class EventLogTarget : EvalStarter
    {
        /// <summary>
        /// For each ClassName index, an ordered list of candidates. ClearImpl takes the first
        /// candidate that matches, so the order used in SetAclImpl sets the priority.
        /// </summary>
        private JsonContract[][] Processing;

        internal void Substitute2(int GridFileInfo)
        {
            Processing = new JsonContract[GridFileInfo][];
        }

        internal void FieldAttr(int Property3, int TopFrames)
        {
            Processing[Property3] = new JsonContract[TopFrames];
        }

        internal void SetAclImpl(int ExternalHttpIp, int CanShutdown, ushort[] UserStateId, ushort PeopleCustom)
        {
            Processing[ExternalHttpIp][CanShutdown] = new JsonContract(UserStateId, PeopleCustom);
        }

        public override bool ClearImpl(DbiHeader TypeSystem, ValueConverter NewProxy, int LowerCase, VenueResponse FromPosition, ushort RemovedText)
        {
            int i = ClassName.CreateFile(TypeSystem.EndUndoGroup(0));
            if (i < 0 || i >= Processing.Length) return false;

            JsonContract[] c = Processing[i];
            // Candidates are tried in array order and the first successful CreateManifest wins. If
            // none matches, the whole call returns false.
            for (int j = 0; j < c.Length; j++)
            {
                int wCnt;
                // Matching starts at offset 1 because the value at offset 0 has already been
                // looked up through ClassName. wCnt receives the count that CreateManifest
                // reports.
                if (c[j].CreateManifest(TypeSystem, 1, FromPosition, RemovedText, out wCnt))
                {
                    // The count passed is CmdLineArgsVar.Length + 1, for example 4 when
                    // CmdLineArgsVar holds three values. The result is applied starting at offset
                    // 0.
                    TypeSystem.CompareFloat(0, wCnt, c[j].CmdLineArgsVar.Length + 1, c[j].PUBLIC, FromPosition, RemovedText);
                    return true;
                }
            }

            return false;
        }
    }
    /// <summary>
    /// Holds a three-part pattern. Button2 is matched forward from ModelResult, CommitterID
    /// backward, and Proxy forward from the last Button2 match onward.
    /// </summary>
    internal class JsonProperty
    {
        public ushort[] CommitterID;
        public ushort[] Button2;
        public ushort[] Proxy;
        public IsKeyword[] LoginView;
        /// <summary>
        /// Returns true only if every part that is present matches. IsEditing then holds how many
        /// offsets the Button2 part spans counting from ModelResult - 1, skipped values included.
        /// On failure it stays 0.
        /// </summary>
        internal bool KeySet(DbiHeader Extract, int ModelResult, UniqueInput CurrentQueue, UniqueInput Member2, UniqueInput CommitStamp, bool ToolbarIcon, VenueResponse HasText, ushort WhereKeyword, out int IsEditing)
        {
            IsEditing = 0;
            // Rejects early when IsInvocable is true for the last offset Button2 would reach with
            // nothing skipped. Skipped values can only push the real end further out.
            if (Extract.IsInvocable(ModelResult + Button2.Length - 1)) return false;
            int j = 0;

            // Starts one before ModelResult because the loop increments before it reads, so the
            // first value examined is at ModelResult.
            int locals = ModelResult - 1;
            while (j < Button2.Length)
            {
                locals++;
                if (Extract.IsInvocable(locals)) return false;

                ushort t = Extract.EndUndoGroup(locals);
                // A value flagged by VisitRule is stepped over: the offset advances but j does
                // not, so the same pattern entry is compared with the next value.
                if (HasText.VisitRule(t, WhereKeyword)) continue;

                // With ToolbarIcon set, each part compares mapped values: Button2 through Member2,
                // CommitterID through CurrentQueue and Proxy through CommitStamp. A missing mapper
                // fails the match.
                if (ToolbarIcon)
                {
                    if (Member2 == null) return false;
                    t = Member2.IListIndexOf(t);
                }

                if (Button2[j] != t) return false;

                j++;
            }

            if (CommitterID != null)
            {
                int k;
                j = 0;
                // k is decremented before it is used, so the backward scan begins at ModelResult -
                // 2. The offset ModelResult - 1 is examined by neither the forward nor the
                // backward scan; with ModelResult 1 that is offset 0.
                k = ModelResult - 1;
                while (j < CommitterID.Length)
                {
                    k--;
                    if (Extract.IsInvocable(k)) return false;

                    ushort t = Extract.EndUndoGroup(k);
                    if (HasText.VisitRule(t, WhereKeyword)) continue;

                    if (ToolbarIcon)
                    {
                        if (CurrentQueue == null) return false;
                        t = CurrentQueue.IListIndexOf(t);
                    }

                    if (CommitterID[j] != t) return false;

                    j++;
                }
            }

            if (Proxy != null)
            {
                // The same early bound as for Button2, now covering Button2 and Proxy laid end to
                // end.
                if (Extract.IsInvocable(ModelResult + Button2.Length + Proxy.Length - 1)) return false;
                int l;
                j = 0;
                // l starts at locals, which is the offset of the last Button2 match, or
                // ModelResult - 1 when Button2 is empty.
                l = locals;
                while (j < Proxy.Length)
                {
                    l++;
                    if (Extract.IsInvocable(l)) return false;

                    ushort t = Extract.EndUndoGroup(l);
                    if (HasText.VisitRule(t, WhereKeyword)) continue;

                    if (ToolbarIcon)
                    {
                        if (CommitStamp == null) return false;
                        t = CommitStamp.IListIndexOf(t);
                    }

                    if (Proxy[j] != t) return false;

                    j++;
                }
            }

            // Example: ModelResult is 1, Button2 holds two values and offset 2 is flagged. The
            // matches land at offsets 1 and 3, which leaves locals at 3, so IsEditing = 3 - 1 + 2
            // = 4, covering offsets 0 through 3. The CommitterID and Proxy parts do not change it.
            IsEditing = locals - ModelResult + 2;
            return true;
        }
    }

    /// <summary>
    /// Translates one ushort into another. Both implementations here return 0 for values they do
    /// not cover.
    /// </summary>
    internal abstract class UniqueInput
    {
        internal abstract ushort IListIndexOf(ushort UseRegexText);
    }

    internal class SCM_ACCESS : UniqueInput
    {
        /// <summary>
        /// First value covered by the table. HashCodeUpper[k] holds the result for DataStore + k.
        /// </summary>
        internal ushort DataStore;
        internal ushort[] HashCodeUpper;
        internal void LanguageParse(int PROMPT)
        {
            HashCodeUpper = new ushort[PROMPT];
        }
 
        internal void RouteInputsAre(int ContinueKind, ushort ExtentCount)
        {
            HashCodeUpper[ContinueKind] = ExtentCount;
        }
        internal override ushort IListIndexOf(ushort MinRange)
        {
            // Values below DataStore or past the end of the array give 0. Example: DataStore 10
            // with three entries covers 10 to 12, so 11 returns HashCodeUpper[1], while 9 and 13
            // return 0. The subtraction is done in int, so it cannot wrap.
            if (MinRange < DataStore || MinRange - DataStore >= HashCodeUpper.Length) return 0;
            return HashCodeUpper[MinRange - DataStore];
        }
    }

    /// <summary>
    /// An inclusive range from TypeArgs to NewInfoPrompt, paired with its result CreateAlways.
    /// </summary>
    internal struct UpdateReason
    {
        public ushort TypeArgs;
        public ushort NewInfoPrompt;
        public ushort CreateAlways;
        public UpdateReason(ushort LinesRenderer, ushort TypeFormat, ushort TestUtterances)
        {
            TypeArgs = LinesRenderer;
            NewInfoPrompt = TypeFormat;
            CreateAlways = TestUtterances;
        }
    }

    internal class SparkleWatcher : System.Collections.Generic.IComparer<UpdateReason>
    {
        /// <summary>
        /// Orders ranges by position and reports 0 for any overlap, so a one-point probe (v, v)
        /// compares equal to the range that contains v. This is a consistent order for BinarySearch
        /// only when the ranges are sorted and do not overlap.
        /// </summary>
        public int Compare(UpdateReason IsVariadic, UpdateReason IsRemoveOn)
        {
            if (IsVariadic.NewInfoPrompt < IsRemoveOn.TypeArgs) return -1;
            if (IsRemoveOn.NewInfoPrompt < IsVariadic.TypeArgs) return 1;
            return 0;
        }
        /// <summary>
        /// Shared instance; the comparer holds no state.
        /// </summary>
        public static SparkleWatcher MajorVersion = new SparkleWatcher();
    }

    internal class ScopeProps : UniqueInput
    {
        /// <summary>
        /// Ranges searched by IListIndexOf. They must be stored in ascending order without overlaps
        /// for the binary search to find them.
        /// </summary>
        private UpdateReason[] OptionPages;
        internal void ParameterTest(int Evaluated)
        {
            OptionPages = new UpdateReason[Evaluated];
        }

        internal void TriggerExists(int MapValue, ushort FormatterType, ushort ContentFormat, ushort EventDate)
        {
            OptionPages[MapValue] = new UpdateReason(FormatterType, ContentFormat, EventDate);
        }

        internal override ushort IListIndexOf(ushort Firstname)
        {
            // Builds the probe range [v, v]; the comparer ignores its CreateAlways. Example: with
            // ranges [5,9]→2 and [20,20]→7, 7 returns 2, 20 returns 7 and 15 is not found, so it
            // returns 0.
            UpdateReason c = new UpdateReason(Firstname, Firstname, 0);
            int i = System.Array.BinarySearch(OptionPages, c, SparkleWatcher.MajorVersion);
            if (i < 0) return 0;
            return OptionPages[i].CreateAlways;
        }
    }

    /// <summary>
    /// Base for matchers whose result is a list of nested lookups run on the same header. A depth
    /// counter is passed along to stop runaway nesting.
    /// </summary>
    internal class MyObject : EvalStarter
    {
        protected void FindRelated(IsKeyword[] Libexec, DbiHeader CallbackUrl, ValueConverter PrimaryAddress, int Configurates, int GetMethod, VenueResponse EventSourcing)
        {
            // A depth above DiskIo.HasSetter (100) raises ErrTooManyNestedObjects. Each nested
            // call passes Configurates + 1.
            if (Configurates > DiskIo.HasSetter) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);

            for (int kk = 0; kk < Libexec.Length; kk++)
            {
                var l = Libexec[kk];
                // Entries whose IsIndexer lies outside PrimaryAddress are skipped instead of
                // failing the whole call.
                if (l.IsIndexer >= PrimaryAddress.Mapped3) continue;
                var c = PrimaryAddress[l.IsIndexer];
                for (int j = 0; j < c.FdFamORAssem.Length; j++)
                {
                    // Within one nested lookup the subtables are tried in order, null slots are
                    // passed over, and the first that returns true ends that lookup. Every entry
                    // in Libexec is processed, whether or not an earlier one matched.
                    if (c.FdFamORAssem[j] != null && c.FdFamORAssem[j].ClearImpl(CallbackUrl, PrimaryAddress, Configurates + 1, EventSourcing, c.MovedToPath)) break;
                }
            }
        }

        protected void AsDeleteLeft(IsKeyword[] Temperature, DbiHeader SendEmails, ValueConverter IsDesktopWin32, int Optimization, int ParentControls, int[] Clauses, int DBDatabase, VenueResponse Timezone)
        {
            if (Optimization > DiskIo.HasSetter) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooManyNestedObjects);

            for (int kk = 0; kk < Temperature.Length; kk++)
            {
                var l = Temperature[kk];
                if (l.IsIndexer >= IsDesktopWin32.Mapped3) continue;
                var c = IsDesktopWin32[l.IsIndexer];
                for (int j = 0; j < c.FdFamORAssem.Length; j++)
                {
                    if (c.FdFamORAssem[j] != null && c.FdFamORAssem[j].OutputTypes(SendEmails, IsDesktopWin32, Optimization + 1, Clauses, DBDatabase, Timezone, c.MovedToPath)) break;
                }
            }
            // Once all nested lookups have run, PEDump receives ParentControls. Selector passes
            // the span computed by VisitRepeat here.
            SendEmails.PEDump(ParentControls);
        }
    }
    /// <summary>
    /// Pattern matcher in which each position is checked by its own ThingOne. GotoRemoval2 is
    /// matched forward from offset 0, HttpPortCmd backward from offset -1, and TypeDefOrRef forward
    /// after GotoRemoval2. On success, the ResolveAll entries run through MyObject.
    /// </summary>
    internal class Selector : MyObject
    {
        private ThingOne[] HttpPortCmd;
        private ThingOne[] GotoRemoval2;
        private ThingOne[] TypeDefOrRef;
        private IsKeyword[] ResolveAll;

        internal void ReadAsDateTime(int DecimalRange)
        {
            HttpPortCmd = new ThingOne[DecimalRange];
        }

        internal void Reparse(int SelectNone)
        {
            GotoRemoval2 = new ThingOne[SelectNone];
        }

        internal void MediaBubbling5(int HasStackTrace)
        {
            TypeDefOrRef = new ThingOne[HasStackTrace];
        }

        internal void FormatType(int CartIdPrompt, ThingOne Content)
        {
            HttpPortCmd[CartIdPrompt] = Content;
        }

        internal void ReadSection(int Manifest, ThingOne HasValues)
        {
            GotoRemoval2[Manifest] = HasValues;
        }

        internal void EnterCallback(int StoreColor, ThingOne ScheduledAt)
        {
            TypeDefOrRef[StoreColor] = ScheduledAt;
        }

        internal void SaveLayouts(int CopiedFiles)
        {
            ResolveAll = new IsKeyword[CopiedFiles];
        }

        internal void EvenMinuteDate(int TimeDelta, IsKeyword StateUrl)
        {
            ResolveAll[TimeDelta] = StateUrl;
        }

        public override bool ClearImpl(DbiHeader TopLeftPoint, ValueConverter FlushTimeout, int ObjectCount, VenueResponse SpaRoom7, ushort OutStream)
        {
            int i;
            if (!VisitRepeat(TopLeftPoint, SpaRoom7, OutStream, out i)) return false;
            // i + 1 is the number of offsets from 0 through the last GotoRemoval2 match.
            FindRelated(ResolveAll, TopLeftPoint, FlushTimeout, ObjectCount, i + 1, SpaRoom7);
            return true;
        }

        public override bool OutputTypes(DbiHeader KeepTemp, ValueConverter PresetValues, int SerializeJson, int[] ResponseType, int DefaultLocale, VenueResponse Altitude, ushort CurrentRuleSet)
        {
            int i;
            if (!VisitRepeat(KeepTemp, Altitude, CurrentRuleSet, out i)) return false;
            AsDeleteLeft(ResolveAll, KeepTemp, PresetValues, SerializeJson, i + 1, ResponseType, DefaultLocale, Altitude);
            return true;
        }

        /// <summary>
        /// Returns false as soon as IsInvocable is true or a position's ThingOne gives a negative
        /// CreateFile. AddReferences ends as the offset of the last GotoRemoval2 match, or -1 if
        /// GotoRemoval2 is empty.
        /// </summary>
        private bool VisitRepeat (DbiHeader IsOnce, VenueResponse EventHubName, ushort InXmlMode, out int AddReferences)
        {
            AddReferences = -1;
            int i = 0;
            while (i < GotoRemoval2.Length)
            {
                AddReferences++;

                if (IsOnce.IsInvocable(AddReferences)) return false;
                ushort gg = IsOnce.EndUndoGroup(AddReferences);
                // Flagged values are passed over without using up a pattern entry. Example: with
                // three GotoRemoval2 entries and offset 1 flagged, the matches land at 0, 2 and 3,
                // leaving AddReferences at 3.
                if (EventHubName.VisitRule(gg, InXmlMode)) continue;

                if (GotoRemoval2[i].CreateFile(gg) < 0) return false;
                i++;
            }

            // HttpPortCmd is optional. f is decremented first, so the scan checks offsets -1, -2
            // and onward.
            if (HttpPortCmd != null)
            {
                int f;
                i = 0;
                f = 0;
                while (i < HttpPortCmd.Length)
                {
                    f--;

                    if (IsOnce.IsInvocable(f)) return false;
                    ushort gg = IsOnce.EndUndoGroup(f);
                    if (EventHubName.VisitRule(gg, InXmlMode)) continue;

                    if (HttpPortCmd[i].CreateFile(gg) < 0) return false;
                    i++;
                }
            }

            if (TypeDefOrRef != null)
            {
                int h;
                i = 0;
                // TypeDefOrRef resumes at AddReferences + 1, right after the last GotoRemoval2
                // match.
                h = AddReferences;
                while (i < TypeDefOrRef.Length)
                {
                    h++;

                    if (IsOnce.IsInvocable(h)) return false;
                    ushort gg = IsOnce.EndUndoGroup(h);
                    if (EventHubName.VisitRule(gg, InXmlMode)) continue;

                    if (TypeDefOrRef[i].CreateFile(gg) < 0) return false;
                    i++;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Single-value replacement with surrounding context. The ClassName index for offset 0 selects
    /// a value from QuoteName, which ToTimeStamp writes only after StartDate matches backward from
    /// offset -1 and PopupSupported matches forward from offset 1.
    /// </summary>
    internal class ActionEndpoint : EvalStarter
    {
        private ThingOne[] StartDate;
        private ThingOne[] PopupSupported;
        private ushort[] QuoteName;

        internal void SessionEnded(int IsThis)
        {
            StartDate = new ThingOne[IsThis];
        }

        internal void TestFirst(int DigitsValue)
        {
            PopupSupported = new ThingOne[DigitsValue];
        }

        internal void TestFindAll(int SqlServer, ThingOne SmtpServer)
        {
            StartDate[SqlServer] = SmtpServer;
        }

        internal void HueSaturation(int ImplicitAuth, ThingOne CancelCommand)
        {
            PopupSupported[ImplicitAuth] = CancelCommand;
        }

        internal void ToSingleLine(int MaximumLength)
        {
            QuoteName = new ushort[MaximumLength];
        }

        internal void IsEmptyString(int Methodk, ushort HasBeenFlushed)
        {
            QuoteName[Methodk] = HasBeenFlushed;
        }

        public override bool ClearImpl(DbiHeader IsInstance, ValueConverter FavoriteTeams, int IgnoredIfNull, VenueResponse NavigateUri, ushort ThreadStack)
        {
            int i = ClassName.CreateFile(IsInstance.EndUndoGroup(0));
            // The index is bounds-checked before Relocate scans the context, so a value ClassName
            // does not cover never reaches that scan.
            if (i < 0 || i >= QuoteName.Length) return false;
            if (!Relocate(IsInstance, NavigateUri, ThreadStack)) return false;
            ushort f = QuoteName[i];

            IsInstance.ToTimeStamp(0, f);
            return true;
        }

        /// <summary>
        /// Both context arrays are optional, and a null array matches trivially. Flagged values are
        /// stepped over without using up an entry.
        /// </summary>
        private bool Relocate(DbiHeader StartYear, VenueResponse DesiredValue, ushort NewReference)
        {
            if (StartDate != null)
            {
                int ct;
                int i = 0;
                ct = 0;
                while (i < StartDate.Length)
                {
                    ct--;
                    if (StartYear.IsInvocable(ct)) return false;
                    ushort gg = StartYear.EndUndoGroup(ct);
                    if (DesiredValue.VisitRule(gg, NewReference)) continue;

                    if (StartDate[i].CreateFile(gg) < 0) return false;
                    i++;
                }
            }

            if (PopupSupported != null)
            {
                int cs;
                int i = 0;
                cs = 0;
                while (i < PopupSupported.Length)
                {
                    cs++;
                    if (StartYear.IsInvocable(cs)) return false;
                    ushort gg = StartYear.EndUndoGroup(cs);
                    if (DesiredValue.VisitRule(gg, NewReference)) continue;

                    if (PopupSupported[i].CreateFile(gg) < 0) return false;
                    i++;
                }
            }

            return true;
        }
    }
    /// <summary>
    /// Four signed adjustments, each applied only when its flag bit in EnabledName is set.
    /// </summary>
    internal struct ContainsADest
    {
        internal ExceptionInfo EnabledName;
        internal short ReceivedTotal;
        internal short Username;
        internal short NewInfoCard;
        internal short BlockIndex;

        public bool ThreadPoolType { get { return (EnabledName & ExceptionInfo.LineTerminator) != 0; } }
        public bool SelectionStart { get { return (EnabledName & ExceptionInfo.LazyTables) != 0; } }
        public bool Boolean1 { get { return (EnabledName & ExceptionInfo.NameComparer) != 0; } }
        public bool TargetForm { get { return (EnabledName & ExceptionInfo.Content) != 0; } }

        /// <summary>
        /// Returns 2 for each set bit among the lowest eight bits of the flags; higher bits are
        /// ignored. Example: bits 0 and 2 set give 4.
        /// </summary>
        internal static int Flatten(ExceptionInfo Favicon)
        {
            int cnt = 0;
            uint flag = 1;
            for (int i = 0; i < 8; i++)
            {
                if ((Favicon & (ExceptionInfo)flag) != 0) cnt += 2;
                flag <<= 1;
            }
            return cnt;
        }

        internal void FixWhitespace(DbiHeader FixedInstances, int SyntaxErrors)
        {
            OAuthPrincipal t = FixedInstances.NumberFromText(SyntaxErrors);

            // With no flags set, the value read from the header is left as it is and nothing is
            // written back.
            if (EnabledName == ExceptionInfo.None) return;

            if (ThreadPoolType) t.InnerCache += ReceivedTotal;
            if (SelectionStart) t.StartTagExpr += Username;
            if (Boolean1) t.ContextMock2 += NewInfoCard;
            if (TargetForm) t.CopyUnknownId += BlockIndex;

            // The adjusted value is stored back at the same offset, SyntaxErrors.
            FixedInstances.InternalDrop(SyntaxErrors, t);
        }
    }

    /// <summary>
    /// Pairs a kind in CheckBlue with two signed corrections, FlagStatic and Direction, which
    /// DeleteTaskTest consumes.
    /// </summary>
    internal struct TcpMessage
    {
        public static TcpMessage BinFolder;
        public MethodTreeNode CheckBlue;
        public short FlagStatic;
        public short Direction;
        public ushort TokenString;

        /// <summary>
        /// Maps the four listed kinds to 0, 6, 8 or 10. Any other kind raises ErrInternal.
        /// </summary>
        internal int GetAccountById()
        {
            switch (CheckBlue)
            {
                case MethodTreeNode.ShortInlineVar: return 0;
                case MethodTreeNode.ListenPrefixes: return 6;
                case MethodTreeNode.Candidates: return 8;
                case MethodTreeNode.Doers: return 10;
                default: FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal); return -1;
            }
        }
        internal void DeleteTaskTest(TcpMessage MaxColor, DbiHeader TypeExpression, double AutoGenerated, double IndentSize, int Engine)
        {
            // Does nothing unless both this value and MaxColor have a kind other than None.
            if (CheckBlue == MethodTreeNode.None || MaxColor.CheckBlue == MethodTreeNode.None) return;

            OAuthPrincipal prev = TypeExpression.NumberFromText(Engine);
            OAuthPrincipal t = TypeExpression.NumberFromText(0);

            t.InnerCache = prev.InnerCache - (AutoGenerated - FlagStatic + MaxColor.FlagStatic);
            t.StartTagExpr = prev.StartTagExpr - (IndentSize - Direction + MaxColor.Direction);

            // The result always lands at offset 0, while prev comes from offset Engine.
            TypeExpression.InternalDrop(0, t);
        }
    }

    /// <summary>
    /// Applies one fixed adjustment to the value at offset 0 whenever ClassName covers it.
    /// </summary>
    internal class MemberProps : EvalStarter
    {
        public ContainsADest InvalidGrant;
        public override bool OutputTypes(DbiHeader PathExample, ValueConverter CurrentValue, int ConfigPath, int[] EnumProperty, int IsCaptured, VenueResponse EventEntryHTML, ushort HasInput)
        {
            if (ClassName.CreateFile(PathExample.EndUndoGroup(0)) < 0) return false;
            InvalidGrant.FixWhitespace(PathExample, 0);
            return true;
        }
    }

    /// <summary>
    /// Like MemberProps, except that the ClassName index picks one adjustment out of Member.
    /// </summary>
    internal class OptionsDialog : EvalStarter
    {
        public ContainsADest[] Member;
        public override bool OutputTypes(DbiHeader PostRequest, ValueConverter BaseCodec, int HttpsRequired, int[] TokenIssuer, int XrdElements, VenueResponse SasToken, ushort Language)
        {
            int i = ClassName.CreateFile(PostRequest.EndUndoGroup(0));
            if (i < 0 || i >= Member.Length) return false;

            Member[i].FixWhitespace(PostRequest, 0);
            return true;
        }
    }

    /// <summary>
    /// Orders IsTypeFunction items by EndOperation alone; DECIMAL is a shared instance.
    /// </summary>
    internal class BsonUndefined : System.Collections.Generic.IComparer<IsTypeFunction>
    {
        public int Compare(IsTypeFunction AskForEndTime, IsTypeFunction IncludeLength)
        {
            return AskForEndTime.EndOperation.CompareTo(IncludeLength.EndOperation);
        }
        public static BsonUndefined DECIMAL = new BsonUndefined();
    }

    /// <summary>
    /// Pairs two entries selected through the same ClassName: one for the value at offset 0 and one
    /// for the value AddPartial locates at offset adv.
    /// </summary>
    internal class SignInDialog : EvalStarter
    {
        private AssignSeat[] OldToNew;

        internal void LoadResources(int BoolNull)
        {
            // The assertion runs only in debug builds; otherwise a negative size fails in the
            // array allocation.
            System.Diagnostics.Debug.Assert(BoolNull >= 0);
            OldToNew = new AssignSeat[BoolNull];
        }

        internal void IsTableChain(int ResponseText, TcpMessage MyMessages)
        {
            OldToNew[ResponseText].Epsilon = MyMessages;
        }

        internal void CollectSubject(int Opener, TcpMessage MainRuleSet)
        {
            OldToNew[Opener].Disposing = MainRuleSet;
        }

        public override bool OutputTypes(DbiHeader ConfigLock, ValueConverter HmacProvider, int SourceContext, int[] SourceColumn, int ResolutionUsec, VenueResponse Values6, ushort UsedNamespaces)
        {
            int i = ClassName.CreateFile(ConfigLock.EndUndoGroup(0));
            if (i < 0 || i >= OldToNew.Length) return false;
            int adv;
            // AddPartial supplies the offset adv of the second value. If it fails, the lookup ends
            // with false.
            if (!ConfigLock.AddPartial(Values6, UsedNamespaces, out adv)) return false;
            int PrevIndex = ClassName.CreateFile(ConfigLock.EndUndoGroup(adv));
            if (PrevIndex < 0 || PrevIndex >= OldToNew.Length) return false;

            OldToNew[PrevIndex].Disposing.DeleteTaskTest(OldToNew[i].Epsilon, ConfigLock, AdalTokenCache.Overflow(ConfigLock.EndUndoGroup(adv), SourceColumn), ResolutionUsec, adv);
            return true;
        }
    }

    /// <summary>
    /// Two-dimensional lookup, keyed by UndoGroup for the value at offset 0 and by Buckets for the
    /// value at offset adv. It derives from DiskIo directly, so it has no ClassName.
    /// </summary>
    internal class ParserService : DiskIo
    {
        public bool EagerMapTypes;
        public ThingOne UndoGroup;
        public ThingOne Buckets;
        private DisplayHelper[] SkillRouter;
        /// <summary>
        /// Rows are indexed by the Buckets result and columns by the Ignore field of the
        /// DisplayHelper chosen through UndoGroup. ValidateHex and then AppendChange must size the
        /// table before MakeAvailable fills it.
        /// </summary>
        private TcpMessage[][] CommandResult;

        internal ParserService(bool IsRendering)
        {
            EagerMapTypes = IsRendering;
        }

        internal void ValidateHex(int ShouldReset)
        {
            CommandResult = new TcpMessage[ShouldReset][];
        }

        internal void AppendChange(int FSNormalize, int RequestUri)
        {
            CommandResult[FSNormalize] = new TcpMessage[RequestUri];
        }

        internal void MakeAvailable(int RoundingMode, int GrandChildInt, TcpMessage ImportFromFile)
        {
            CommandResult[RoundingMode][GrandChildInt] = ImportFromFile;
        }

        internal void BindAggregate(DisplayHelper[] AppDomainID)
        {
            SkillRouter = AppDomainID;
        }

        public override bool OutputTypes(DbiHeader JoinVariable, ValueConverter TaskContent, int SpaRoom14, int[] Checkout, int Int16Property, VenueResponse CollectionName, ushort SecureTcpPort)
        {
            int adv;
            if (!JoinVariable.AddPartial(CollectionName, SecureTcpPort, out adv)) return false;

            int ii = Buckets.CreateFile(JoinVariable.EndUndoGroup(adv));
            if (ii < 0 || ii >= CommandResult.Length) return false;

            int i = UndoGroup.CreateFile(JoinVariable.EndUndoGroup(0));
            if (i < 0 || i >= SkillRouter.Length) return false;

            ushort pos = SkillRouter[i].Ignore;
            // Rows can have different lengths, so pos is checked against the length of row ii
            // itself.
            if (pos >= CommandResult[ii].Length) return false;

            TcpMessage p0Size = CommandResult[ii][pos];
            TcpMessage pSize = SkillRouter[i].InlineObjects;

            // With the arguments in this order, CommandResult[ii][pos] supplies FlagStatic and
            // Direction for the receiver, and the DisplayHelper's InlineObjects supplies those for
            // MaxColor.
            p0Size.DeleteTaskTest(pSize, JoinVariable, AdalTokenCache.Overflow(JoinVariable.EndUndoGroup(adv), Checkout), Int16Property, adv);

            return true;
        }
    }
}
