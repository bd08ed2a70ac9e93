/*
 * Runs lookup tables over a sequence of ushort codes held in a PosDouble. QueueItem and
 * ServiceAdded take each rule's state numbers and fetch the matching NoopLogger from the shared
 * GetCache table. They walk the sequence, and at each position they try that entry's ConstSym
 * subtables in order until one reports that it applied. Each subtable first tests the code at
 * offset 0 against its PaymentId set. It then matches input sequences and context before and
 * after, sometimes through JoinCondition class maps, and passes over codes that
 * DestType.DeleteClient marks as skipped. Split2 overrides rewrite codes through PosDouble, while
 * SetMemberName overrides add signed short offsets to the four-double SettingsModule records via
 * SslSettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Security.Principal;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    /// <summary>
    /// Both methods throw NotImplementedException whatever their arguments, so any path that
    /// reaches them for a CFF font stops with that message.
    /// </summary>
    internal class LeafBArray
    {
        internal void ExecuteAsync(TFontDataReader PathInfo, uint DarkColor)
        {
                throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }
        
        internal TChunkByteArray CountAggregate(ConstantTable WrappedNode)
        {
            throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }
    }

    /// <summary>
    /// Decides which codes every matcher in this file passes over. Underlying maps a code to a
    /// category, and the flag word supplied by the caller selects which categories count as
    /// skipped.
    /// </summary>
    internal class DestType
    {
        public JoinCondition Underlying;
        /// <summary>
        /// The mapped code is cast to ChunkFooter. Only Thissym, PackSize and MaxConstraint can
        /// yield true, by testing bits 2, 4 and 8 of LoginCommand. For example, a code that maps to
        /// PackSize with LoginCommand 6 returns true, so callers `continue` past it without using
        /// up a pattern entry. With LoginCommand 8 the same code returns false. A null Underlying
        /// skips nothing.
        /// </summary>
        public bool DeleteClient(ushort FollowUpDays, ushort LoginCommand)
        {
            if (Underlying == null) return false;
            switch ((ChunkFooter)Underlying.RemoveNode(FollowUpDays))
            {
                case ChunkFooter.ErrorOutput:
                    return false;
                case ChunkFooter.Thissym:
                    return (LoginCommand & 2) != 0;
                case ChunkFooter.PackSize:
                    return (LoginCommand & 4) != 0;
                case ChunkFooter.MaxConstraint:
                    return (LoginCommand & 8) != 0;
                case ChunkFooter.BreakTargets:
                    return false;
                default: 
                    return false;
            }
        }

        /// <summary>
        /// True only when the raw mapped value is 3. A null Underlying gives false.
        /// </summary>
        internal bool BeginWrite(ushort SecondaryColor)
        {
            if (Underlying == null) return false;
            return Underlying.RemoveNode(SecondaryColor) == 3;
        }
    }

    /// <summary>
    /// Shared state for both drivers. ShortInlineVar turns a rule into state numbers, and GetCache
    /// turns each number into a NoopLogger. The objects exist from construction, but GetCache must
    /// be sized with SkipWhiteSpace before its indexer can be used.
    /// </summary>
    internal abstract class Octicon
    {
        public LoadedAssembly RawString = new LoadedAssembly();

        public Procedure ShortInlineVar = new Procedure();

        public TableJoin GetCache = new TableJoin();
    }

    internal class QueueItem : Octicon
    {
        /// <summary>
        /// Reads rules from WasProcessed. A null or empty list returns at once, and a rule with no
        /// state numbers is skipped.
        /// </summary>
        internal void ParseKeyword(PosDouble DisplayName, DestType ImageLinks)
        {
            
            CookieParser[] Rules = DisplayName.WasProcessed;

            if (Rules == null || Rules.Length == 0) return;

            for (int i = 0; i < Rules.Length; i++)
            {
                ushort[] States = ShortInlineVar.GeneratedSqlIs(Rules[i]);
                if (States == null || States.Length == 0) continue;

                for (int j = 0; j < States.Length; j++)
                {
                    // The indexer throws if a state number is at or beyond the size given to
                    // GetCache.SkipWhiteSpace.
                    NoopLogger ar = GetCache[States[j]];

                    // When the entry's TheTracedNode is 8, the sequence is walked with
                    // UseMockAdapter, StoreCalendar and CreateEventB. Otherwise it uses UseLogger,
                    // AddKeyAndValue and FileOpen. The subtable loop is the same in both branches.
                    if (ar.SwapAnchors(true))
                    {
                        DisplayName.UseMockAdapter();
                        while (DisplayName.StoreCalendar())
                        {
                            // First match wins. The break stops trying later subtables at this
                            // position, and null slots in BlockWriter are passed over. The entry's
                            // JsClustered goes along as the flag word for DeleteClient.
                            for (int nodeNum = 0; nodeNum < ar.BlockWriter.Length; nodeNum++)
                            {
                                ConstSym cn = ar.BlockWriter[nodeNum];
                                if (cn != null && cn.Split2(DisplayName, GetCache, 0, ImageLinks, ar.JsClustered))
                                {
                                    break;
                                }
                            }

                            // The cursor moves on whether or not any subtable applied.
                            DisplayName.CreateEventB();
                        }
                    }
                    else
                    {
                        DisplayName.UseLogger();
                        while (DisplayName.AddKeyAndValue())
                        {
                            for (int nodeNum = 0; nodeNum < ar.BlockWriter.Length; nodeNum++)
                            {
                                ConstSym cn = ar.BlockWriter[nodeNum];
                                if (cn != null && cn.Split2(DisplayName, GetCache, 0, ImageLinks, ar.JsClustered))
                                {
                                    break;
                                }
                            }

                            DisplayName.FileOpen();
                        }
                    }
                }
            }
        }
    }

    internal class ServiceAdded : Octicon
    {
        /// <summary>
        /// Does the same walk as QueueItem.ParseKeyword but reads LifetimeEvent and always uses the
        /// UseLogger, AddKeyAndValue and FileOpen cursor. It calls SetMemberName, forwarding
        /// BaseTimeUtc and ParentProperty unchanged to each subtable.
        /// </summary>
        internal void OnEndWrite(PosDouble MessageList, int[] BaseTimeUtc, int ParentProperty, DestType HeaderTemplate)
        {
            
            CookieParser[] Rules = MessageList.LifetimeEvent;

            if (Rules == null || Rules.Length == 0) return;

            for (int i = 0; i < Rules.Length; i++)
            {
                ushort[] States = ShortInlineVar.GeneratedSqlIs(Rules[i]);
                if (States == null || States.Length == 0) continue;

                for (int j = 0; j < States.Length; j++)
                {
                    MessageList.UseLogger();
                    while (MessageList.AddKeyAndValue())
                    {
                        // The entry depends only on States[j], so every position in this pass gets
                        // the same value.
                        NoopLogger ar = GetCache[States[j]];

                        for (int nodeNum = 0; nodeNum < ar.BlockWriter.Length; nodeNum++)
                        {
                            ConstSym cn = ar.BlockWriter[nodeNum];
                            if (cn != null && cn.SetMemberName(MessageList, GetCache, 0, BaseTimeUtc, ParentProperty, HeaderTemplate, ar.JsClustered))
                            {
                                break;
                            }
                        }
                        MessageList.FileOpen();
                    }
                }
            }
        }
    }

    /// <summary>
    /// A fixed-size table of Memento objects. The indexer throws until ParseJson has allocated it.
    /// </summary>
    internal class LoadedAssembly
    {
        Memento[] OrderStream;
        public Memento this[int NtlmSupport] => OrderStream[NtlmSupport];

        /// <summary>
        /// Replaces any earlier contents with ToolbarIcon fresh, default-constructed entries, so no
        /// slot is null afterwards.
        /// </summary>
        internal void ParseJson(int ToolbarIcon)
        {
            OrderStream =  new Memento[ToolbarIcon];
            for (int i = 0; i < OrderStream.Length; i++)
            {
                OrderStream[i] = new Memento();
            }
        }
    }


    internal class ClusterExample
    {
        internal uint TextName;
        internal ushort[] CopyList;
        /// <summary>
        /// Keeps the caller's array reference itself, so later changes the caller makes to that
        /// array show through CopyList.
        /// </summary>
        internal void IsExtension(ushort[] Deselect)
        {
            CopyList = Deselect;
        
        }

        
    }


    /// <summary>
    /// The per-state lookup table that the drivers index through Octicon.GetCache.
    /// </summary>
    internal class TableJoin
    {
        private NoopLogger[] Correct;
        /// <summary>
        /// Every slot gets a new NoopLogger, so indexing inside the allocated range never returns
        /// null.
        /// </summary>
        public void SkipWhiteSpace(int Tenant)
        {
            Correct = new NoopLogger[Tenant];
            for (int i = 0; i < Tenant; i++)
            {
                Correct[i] = new NoopLogger();
            }
        }

        /// <summary>
        /// Gives 0 before SkipWhiteSpace has run, instead of throwing like the indexer.
        /// </summary>
        public int PrecedingQuery => Correct == null ? 0 : Correct.Length;

        public NoopLogger this[int BaseClassMap] => Correct[BaseClassMap]; 
    }


    internal class NoopLogger
    {
        /// <summary>
        /// Compared against 8 by SwapAnchors to choose which cursor QueueItem uses.
        /// </summary>
        internal ushort TheTracedNode;
        /// <summary>
        /// Flag word forwarded as the last argument of Split2 and SetMemberName, and from there to
        /// DestType.DeleteClient, whose bits 2, 4 and 8 control skipping.
        /// </summary>
        internal ushort JsClustered;
        /// <summary>
        /// Subtables tried in array order. SetNewModifier allocates the slots and FromXmlString
        /// fills them, and slots left null are passed over by the drivers.
        /// </summary>
        internal ConstSym[] BlockWriter;
        public void SetNewModifier(int SpaDuration)
        {
            BlockWriter = new ConstSym[SpaDuration];
        }

        public void FromXmlString(int CompensateId, ConstSym CtorInfo)
        {
            BlockWriter[CompensateId] = CtorInfo;
        }

        /// <summary>
        /// True only when the caller passes true and TheTracedNode equals 8. A false argument
        /// always gives false.
        /// </summary>
        public bool SwapAnchors(bool ValidationData)
        {
            return ValidationData && TheTracedNode == 8;
        }
        
    }


    internal abstract class ConstSym
    {
        public const int TestCase = 100;

        /// <summary>
        /// The defaults return false, meaning "did not apply", so a subclass that overrides only
        /// one of the two methods is passed over by the other driver.
        /// </summary>
        public virtual bool Split2(PosDouble NaughtyStuff, TableJoin FinallyToken, int Indent, DestType MojePrezime, ushort ArrayRank)
        {
            return false;
        }
        public virtual bool SetMemberName(PosDouble SpecificName, TableJoin ArrayLength, int BuiltInClient, int[] CallZone, int FriendlyDate, DestType SavePalette, ushort CopiedFiles)
        {
            return false;
        }
    }

    internal abstract class OrderConfirmed : ConstSym
    {
        internal FakeRoute PaymentId;
    }

    /// <summary>
    /// Adds a fixed delta to the code at offset 0 when that code is in PaymentId.
    /// </summary>
    internal class ForStatement : OrderConfirmed
    {
        public int Upgrading;
        public override bool Split2(PosDouble CacheKey, TableJoin IsDateTime, int HasOutModifier, DestType SessionHandle, ushort CurrentExtents)
        {
            if (PaymentId.IsEmptyString(CacheKey.WriteUInt16(0)) < 0) return false;

            // The sum wraps in 16 bits. A code of 65535 with Upgrading 2 becomes 1, and a code of
            // 0 with Upgrading -1 becomes 65535.
            CacheKey.ProcessValue(0, (ushort)(CacheKey.WriteUInt16(0) + Upgrading));
            return true;
        }
    }

    /// <summary>
    /// Replaces the code at offset 0 with the value stored for its PaymentId index.
    /// </summary>
    internal class StepDefinition : OrderConfirmed
    {
        int[] TheFubuRequest;
        internal void GetCorrectPath(int TiltFactor)
        {
            TheFubuRequest = new int[TiltFactor];
        }

        internal void ResolveValue(int Created, short WatermarkText)
        {
            // A short is stored here, and the later ushort cast turns negatives into large codes,
            // so -1 becomes 65535.
            TheFubuRequest[Created] = WatermarkText;
        }

        public override bool Split2(PosDouble OriginalAssets, TableJoin SkillIds, int IDoWork, DestType JustADouble, ushort BuildingEngine)
        {
            int index = PaymentId.IsEmptyString(OriginalAssets.WriteUInt16(0));
            // An index beyond the values set up by GetCorrectPath returns false rather than
            // throwing.
            if (index < 0 || index >= TheFubuRequest.Length) return false;

            OriginalAssets.ProcessValue(0, (ushort)TheFubuRequest[index]);
            return true;
        }
    }

    internal class DbUtil : OrderConfirmed
    {
        ushort[][] GenericParam;
        internal void AddImport(int ToolName)
        {
            GenericParam = new ushort[ToolName][];
        }

        internal void MinusTest(int CommentTags, ushort[] IsCData)
        {
            GenericParam[CommentTags] = IsCData;
        }

        /// <summary>
        /// Looks up the stored array for the covered code's index and hands it to GetIssues for
        /// offset 0.
        /// </summary>
        public override bool Split2(PosDouble CorEval2, TableJoin AcceptEncoding, int InfoMessages, DestType Street, ushort PeopleList)
        {
            int index = PaymentId.IsEmptyString(CorEval2.WriteUInt16(0));
            if (index < 0 || index >= GenericParam.Length) return false;

            CorEval2.GetIssues(0, GenericParam[index]);
            return true;
        }
    }

    /// <summary>
    /// One candidate: the codes that must follow offset 0, and the single replacement code
    /// Listener.
    /// </summary>
    internal struct ChildSource
    {
        public ushort Listener;
        public ushort[] Super;
        public ChildSource(ushort[] Personal, ushort FloatGlobalId)
        {
            Listener = FloatGlobalId;
            Super = Personal;
        }

        /// <summary>
        /// Matches Super against the codes from offset SomeStrings onward, passing over codes that
        /// DeleteClient marks. IsCLSCompliant is the span counted from offset 0, including skipped
        /// codes.
        /// </summary>
        internal bool PutSetting(PosDouble DisposingField, int SomeStrings, DestType Changing, ushort LastCallToGo, out int IsCLSCompliant)
        {
            IsCLSCompliant = 0;
            // This is the last offset needed when nothing is skipped. If TestComplement reports
            // that offset, the match fails before any comparison.
            if (DisposingField.TestComplement(SomeStrings + Super.Length - 1)) return false;

            int i = 0;
            int k = SomeStrings - 1;
            while (i < Super.Length)
            {
                k++;
                if (DisposingField.TestComplement(k)) return false;
                ushort a = DisposingField.WriteUInt16(k);
                if (Changing.DeleteClient(a, LastCallToGo)) continue;
                if (Super[i] != a) return false;
                i++;
            }
            // With SomeStrings 1, two Super entries and no skips, k ends at 2, so the span is 3.
            // With one skipped code in between, k ends at 3 and the span is 4. An empty Super
            // gives 1.
            IsCLSCompliant = k - SomeStrings + 2;
            return true;
        }
    }

    /// <summary>
    /// Candidates are grouped per covered-code index: InContext sizes the groups, SetFullName sizes
    /// each group, and UnwrapPackage fills slots.
    /// </summary>
    internal class TypeRefTable : OrderConfirmed
    {
        ChildSource[][] LuisResultKey;
        internal void InContext(int MainToolBar)
        {
            LuisResultKey = new ChildSource[MainToolBar][];
        }

        internal void SetFullName(int WriteSymbols, int Counter3)
        {
            LuisResultKey[WriteSymbols] = new ChildSource[Counter3];
        }

        internal void UnwrapPackage(int FileSummaries, int FSyncTrue, ushort[] DeleteEmails, ushort BeginRegex)
        {
            LuisResultKey[FileSummaries][FSyncTrue] = new ChildSource(DeleteEmails, BeginRegex);
        }

        public override bool Split2(PosDouble SubTenantName, TableJoin OnExpression, int CorModule2, DestType RotateCW, ushort DeleteAllTasks)
        {
            int index = PaymentId.IsEmptyString(SubTenantName.WriteUInt16(0));
            if (index < 0 || index >= LuisResultKey.Length) return false;

            ChildSource[] fi = LuisResultKey[index];
            for (int j = 0; j < fi.Length; j++)
            {
                // Candidates are tried in stored order and the first one that matches from offset
                // 1 is used.
                if (!fi[j].PutSetting(SubTenantName, 1, RotateCW, DeleteAllTasks, out var i)) continue;
                // Passes both the full span i, which includes skipped codes, and the count of
                // matched codes, Super.Length + 1. With two entries and one skip, these are 4 and
                // 3.
                SubTenantName.ValidateXml(0, i, fi[j].Super.Length + 1, fi[j].Listener, RotateCW, DeleteAllTasks);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// One rule: GetProperty is the input that must follow, RightMargin the codes before, Balanced
    /// the codes after. PendingError holds what is applied on a match.
    /// </summary>
    internal class ContentFolder
    {
        public ushort[] RightMargin;
        public ushort[] GetProperty;
        public ushort[] Balanced;
        public DelayedEvents[] PendingError;

        /// <summary>
        /// Checks input first, then the codes before, then the codes after. When Counter8 is true,
        /// every code is compared after mapping through its JoinCondition, and a null map makes the
        /// rule fail. ExplicitThis counts only the input span.
        /// </summary>
        internal bool TestNotEquals(PosDouble RequestCountry, int SensorType, JoinCondition ConfigManager, JoinCondition Relation, JoinCondition SomeValue, bool Counter8, DestType AsGuid, ushort Trigger, out int ExplicitThis)
        {
            ExplicitThis = 0;
            // This is the last input offset needed when nothing is skipped. If TestComplement
            // reports it, the rule fails at once.
            if (RequestCountry.TestComplement(SensorType + GetProperty.Length - 1)) return false;

            int i = 0;
            int k = SensorType - 1;
            while (i < GetProperty.Length)
            {
                k++;
                if (RequestCountry.TestComplement(k)) return false;
                ushort code = RequestCountry.WriteUInt16(k);
                if (AsGuid.DeleteClient(code, Trigger)) continue;
                if (Counter8)
                {
                    if (Relation == null) return false;
                    code = Relation.RemoveNode(code);
                }
                if (GetProperty[i] != code) return false;
                i++;
            }
            
            // l is decremented before use, so the first code checked is at SensorType - 2. With
            // SensorType 1, that is offset -1, just before offset 0. A null RightMargin means no
            // codes are required before.
            if (RightMargin != null)
            {     
                i = 0;
                int l = SensorType - 1;
                while (i < RightMargin.Length)
                {
                    l--;
                    if (RequestCountry.TestComplement(l)) return false;
                    ushort code = RequestCountry.WriteUInt16(l);
                    if (AsGuid.DeleteClient(code, Trigger)) continue;

                    if (Counter8)
                    {
                        if (ConfigManager == null) return false;
                        code = ConfigManager.RemoveNode(code);
                    }

                    if (RightMargin[i] != code) return false;
                    i++;
                }
            }

            // The codes after start right behind the last matched input offset k, so skipped codes
            // inside the input shift them too.
            if (Balanced != null)
            {
                if (RequestCountry.TestComplement(SensorType + GetProperty.Length + Balanced.Length - 1)) return false;
                int l = k;
                i = 0;
                while (i < Balanced.Length)
                {
                    l++;
                    if (RequestCountry.TestComplement(l)) return false;
                    ushort code = RequestCountry.WriteUInt16(l);
                    if (AsGuid.DeleteClient(code, Trigger)) continue;

                    if (Counter8)
                    {
                        if (SomeValue == null) return false;
                        code = SomeValue.RemoveNode(code);
                    }

                    if (Balanced[i] != code) return false;
                    i++;

                }
            }

            // With SensorType 1 and two input codes matched without skips, k is 2 and ExplicitThis
            // is 3. The codes before and after never add to it.
            ExplicitThis = k - SensorType + 2;
            return true;

        }
    }

    /// <summary>
    /// Maps one code to another value. The matchers use it to compare codes by class and to pick
    /// rows.
    /// </summary>
    internal abstract class JoinCondition
    {
        internal abstract ushort RemoveNode(ushort OldReference);
    }

    internal class MemberBase : JoinCondition
    {
        internal ushort DOUBLE;
        internal ushort[] AclRead;
        internal void GetIndent(int NullableDate)
        {
            AclRead = new ushort[NullableDate];
        }
        
        internal void SetPromptTags(int RotationX, ushort RealInput)
        {
            AclRead[RotationX] = RealInput;
        }

        /// <summary>
        /// Codes below DOUBLE, or at or beyond DOUBLE + AclRead.Length, map to 0. With DOUBLE 10
        /// and five entries, 12 gives AclRead[2], while 9 and 15 both give 0.
        /// </summary>
        internal override ushort RemoveNode(ushort Trigger)
        {
            if (Trigger < DOUBLE || Trigger - DOUBLE >= AclRead.Length) return 0;
            return AclRead[Trigger - DOUBLE];
        }
    }

    internal struct UrlContext
    {
        public ushort TableJoins;
        public ushort AwaitData;
        public ushort KnownTypeCode;

        public UrlContext(ushort RunTrotterStep, ushort Ordered, ushort SelectedFont)
        {
            TableJoins = RunTrotterStep;
            AwaitData = Ordered;
            KnownTypeCode = SelectedFont;
        }
    }

    /// <summary>
    /// Context matching by rule sets. The three maps serve separate roles: MockDbCommand for codes
    /// before, DarkenOp for input and for choosing the row, RegularLog for codes after.
    /// </summary>
    internal class SqlColumn : StringMatcher
    {
        JoinCondition MockDbCommand;
        JoinCondition DarkenOp;
        JoinCondition RegularLog;
        readonly bool ZoomIn; //Applies to the whole tree.

        /// <summary>
        /// Rows chosen by CompareAge. Each row lists ContentFolder rules tried in order.
        /// </summary>
        ContentFolder[][] Proxy;

        public SqlColumn(bool Param1)
        {
            ZoomIn = Param1;
        }

        internal void NormalizeLine(JoinCondition IncludeDeleted)
        {
            MockDbCommand = IncludeDeleted;
        }

        internal void RenderHeroCard(JoinCondition AlsoInPath)
        {
            DarkenOp = AlsoInPath;
        }

        internal void TestGuid(JoinCondition StatusUrl)
        {
            RegularLog = StatusUrl;
        }

        internal void Delete4(int InPath)
        {
            Proxy = new ContentFolder[InPath][];
        }

        internal void Support(int ExternalUrl, int IsPublic)
        {
            Proxy[ExternalUrl] = new ContentFolder[IsPublic];
        }

        /// <summary>
        /// The arrays are stored by reference, so a null LogEvent or Declarators leaves that side
        /// unchecked in TestNotEquals.
        /// </summary>
        internal void ForMessage(int JobName, int NameTable, ushort[] LogEvent, ushort[] ExceptionType, ushort[] Declarators, DelayedEvents[] IsSpecialCss)
        {
            Proxy[JobName][NameTable] = new ContentFolder();
            ContentFolder cf = Proxy[JobName][NameTable];
            cf.RightMargin = LogEvent;
            cf.GetProperty = ExceptionType;
            cf.Balanced = Declarators;
            cf.PendingError = IsSpecialCss;
        }
        
        /// <summary>
        /// Tries each rule in the chosen row from offset 1. The first match hands its PendingError
        /// and span to Mapping.
        /// </summary>
        public override bool Split2(PosDouble Valuefff, TableJoin DefaultPoint, int DaysExcluded, DestType Cookies, ushort RequestUrl)
        {
            if (!CompareAge(Valuefff, out var resultIndex)) return false;

            ContentFolder[] puels = Proxy[resultIndex];

            for (int j = 0; j < puels.Length; j++)
            {
                // ZoomIn becomes Counter8, so one flag switches class comparison on or off for
                // every rule in this subtable.
                if (!puels[j].TestNotEquals(Valuefff, 1, MockDbCommand, DarkenOp, RegularLog, ZoomIn, Cookies, RequestUrl, out int len)) continue;
                Mapping(puels[j].PendingError, Valuefff, DefaultPoint, DaysExcluded, len, Cookies);
                return true;
            }

            return false;
        }

        public override bool SetMemberName(PosDouble WebsiteUrl, TableJoin SpaMassage, int StartTags, int[] ReferenceCount, int PersistIfNull, DestType JustAInt32, ushort AreSame)
        {
            if (!CompareAge(WebsiteUrl, out var resultIndex)) return false;

            ContentFolder[] puels = Proxy[resultIndex];

            for (int j = 0; j < puels.Length; j++)
            {
                if (!puels[j].TestNotEquals(WebsiteUrl, 1, MockDbCommand, DarkenOp, RegularLog, ZoomIn, JustAInt32, AreSame, out int len)) continue;
                ErrorFormat(puels[j].PendingError, WebsiteUrl, SpaMassage, StartTags, len, ReferenceCount, PersistIfNull, JustAInt32);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// The PaymentId lookup only gates coverage. When DarkenOp is set, the row comes from the
        /// class of the code at offset 0 instead of from its coverage index.
        /// </summary>
        private bool CompareAge(PosDouble AutoCrop, out int BindingCreator)
        {
            BindingCreator = PaymentId.IsEmptyString(AutoCrop.WriteUInt16(0));
            if (BindingCreator < 0) return false;

            if (DarkenOp != null)
            {
                BindingCreator = DarkenOp.RemoveNode(AutoCrop.WriteUInt16(0));
            }

            // A class beyond the allocated rows fails instead of throwing. Note that codes outside
            // the map's range have class 0, so they select row 0.
            if (BindingCreator < 0 || BindingCreator >= Proxy.Length) return false;

            return true;
        }
    }

    /// <summary>
    /// Context matching where every position has its own FakeRoute set instead of a fixed code.
    /// </summary>
    internal class MixinCall : StringMatcher
    {
        /// <summary>
        /// Sets for codes before offset 0, tested going backward.
        /// </summary>
        FakeRoute[] Alignment;
        /// <summary>
        /// Sets for the input. The first entry is tested against offset 0 itself.
        /// </summary>
        FakeRoute[] Padlock;
        /// <summary>
        /// Sets for codes after the input.
        /// </summary>
        FakeRoute[] NumberOfJobs;
        /// <summary>
        /// Records passed to Mapping and ErrorFormat when this subtable applies.
        /// </summary>
        DelayedEvents[] WrapAlways;
        internal void IndexExists(int DailyToken)
        {
            Alignment = new FakeRoute[DailyToken];
        }

        internal void BuildMessage(int TimerService)
        {
            Padlock = new FakeRoute[TimerService];
        }

        internal void ValidateTypes(int IsReusable)
        {
            NumberOfJobs = new FakeRoute[IsReusable];
        }

        internal void TracePayload(int AddressLine, FakeRoute TypeOfToken)
        {
            Alignment[AddressLine] = TypeOfToken;
        }

        internal void ColumnBlob(int IsBoundary, FakeRoute Window)
        {
            Padlock[IsBoundary] = Window;
        }

        internal void Complete(int TokenUri, FakeRoute HardwareId)
        {
            NumberOfJobs[TokenUri] = HardwareId;
        }

        internal void AssertJObject(int BoolPrimitiveN)
        {
            WrapAlways = new DelayedEvents[BoolPrimitiveN];
        }

        internal void DeepClone(int ClientSample, DelayedEvents StartKey)
        {
            WrapAlways[ClientSample] = StartKey;
        }
        
        public override bool Split2(PosDouble CallLocation, TableJoin RunningSince, int InvertedList, DestType SourceContext, ushort FooValue)
        {
            if (!ReadBlobIndex(CallLocation, SourceContext, FooValue, out int forwardBackcheck)) return false;

            // forwardBackcheck is the last input offset, so the span is one more. With three input
            // sets and no skips, the offsets are 0 to 2 and the span is 3.
            Mapping(WrapAlways, CallLocation, RunningSince, InvertedList, forwardBackcheck + 1, SourceContext);
            return true;
        }

        public override bool SetMemberName(PosDouble LoginPrompt, TableJoin LockTime, int SymReader, int[] BaseAdress, int TimeStamp, DestType Success, ushort FavoriteTeams)
        {
            if (!ReadBlobIndex(LoginPrompt, Success, FavoriteTeams, out int resultLen)) return false;

            // The length passed is the matched span, so glyphs skipped as ignored are included in it.
            ErrorFormat(WrapAlways, LoginPrompt, LockTime, SymReader, resultLen + 1, BaseAdress, TimeStamp, Success);
            return true;
        }

        /// <summary>
        /// Unlike ContentFolder, there is no early bounds check: each offset is tested with
        /// TestComplement just before it is read. Padlock must be allocated, while the other two
        /// arrays are optional.
        /// </summary>
        private bool ReadBlobIndex(PosDouble ShowRoot, DestType PrivateSetter, ushort LeaseStatus, out int HasCookies)
        {
            // Starting at -1 means the first increment lands on offset 0. When the loop ends,
            // HasCookies is the last input offset, counting skipped codes.
            HasCookies = -1;
            int i = 0;
            while (i < Padlock.Length)
            {
                HasCookies++;
                if (ShowRoot.TestComplement(HasCookies)) return false;

                ushort c = ShowRoot.WriteUInt16(HasCookies);
                if (PrivateSetter.DeleteClient(c, LeaseStatus)) continue;
                if (Padlock[i].IsEmptyString(c) < 0) return false;
                i++;
            }

            // Walks backward from offset -1. A skipped code moves d without using up a set.
            if (Alignment != null)
            {
                int d = 0;
                i = 0;
                while (i < Alignment.Length)
                {
                    d--;
                    if (ShowRoot.TestComplement(d)) return false;
                    ushort c = ShowRoot.WriteUInt16(d);
                    if (PrivateSetter.DeleteClient(c, LeaseStatus)) continue;
                    if (Alignment[i].IsEmptyString(c) < 0) return false;
                    i++;
                }
            }

            // Continues forward from the last input offset, so the codes after the input begin one
            // past it.
            if (NumberOfJobs != null)
            {
                int d = HasCookies;
                i = 0;
                while (i < NumberOfJobs.Length)
                {
                    d++;
                    if (ShowRoot.TestComplement(d)) return false;
                    ushort c = ShowRoot.WriteUInt16(d);
                    if (PrivateSetter.DeleteClient(c, LeaseStatus)) continue;
                    if (NumberOfJobs[i].IsEmptyString(c) < 0) return false;
                    i++;

                }
            }

            return true;
        }
    }

    /// <summary>
    /// Replaces the code at offset 0 with a fixed code chosen by its coverage index, but only when
    /// the codes around it match.
    /// </summary>
    internal class MvxConsoleView : OrderConfirmed
    {
        FakeRoute[] Deleted;
        FakeRoute[] ScrollPause;
        ushort[] MinusRole;
        internal void InAnyState(int ErrorPrinter)
        {
            Deleted = new FakeRoute[ErrorPrinter];
        }

        internal void ScrollIntoView(int RootNamespace)
        {
            ScrollPause = new FakeRoute[RootNamespace];
        }

        internal void SaveModule(int LastModified, FakeRoute DotToken)
        {
            Deleted[LastModified] = DotToken;
        }

        internal void FindTreeNode(int CommentUri, FakeRoute ImplAttributes)
        {
            ScrollPause[CommentUri] = ImplAttributes;
        }

        internal void CheckCounts(int DisableCaches)
        {
            MinusRole = new ushort[DisableCaches];
        }

        internal void TestSafe(int ReverseOrder, ushort DefaultTag)
        {
            MinusRole[ReverseOrder] = DefaultTag;
        }
        
        /// <summary>
        /// The coverage and bounds check happens before the context check, so uncovered codes never
        /// cost a context scan.
        /// </summary>
        public override bool Split2(PosDouble TimeRangeType, TableJoin DbAccessor, int DefaultAnswer, DestType AnimalProperty, ushort BaseText)
        {
            int index = PaymentId.IsEmptyString(TimeRangeType.WriteUInt16(0));
            if (index < 0 || index >= MinusRole.Length) return false;

            if (!OtherFlags(TimeRangeType, AnimalProperty, BaseText)) return false;

            ushort a = MinusRole[index];
            TimeRangeType.ProcessValue(0, a);
            return true;
        }

        /// <summary>
        /// Checks codes before offset 0 with Deleted, walking backward from -1, then codes after it
        /// with ScrollPause, walking forward from +1. Either array may be null and is then not
        /// checked. Skipped codes move the cursor only.
        /// </summary>
        private bool OtherFlags(PosDouble VisitorPlugins, DestType ExternalTcpIp, ushort CorAppDomain2)
        {
            if (Deleted != null)
            {
                int j = 0;
                int i = 0;
                while (i < Deleted.Length)
                {
                    j--;
                    if (VisitorPlugins.TestComplement(j)) return false;
                    ushort b = VisitorPlugins.WriteUInt16(j);
                    if (ExternalTcpIp.DeleteClient(b, CorAppDomain2)) continue;
                    if (Deleted[i].IsEmptyString(b) < 0) return false;
                    i++;
                }
            }

            if (ScrollPause != null)
            {
                int k = 0;
                int i = 0;
                while (i < ScrollPause.Length)
                {
                    k++;
                    if (VisitorPlugins.TestComplement(k)) return false;
                    ushort b = VisitorPlugins.WriteUInt16(k);
                    if (ExternalTcpIp.DeleteClient(b, CorAppDomain2)) continue;
                    if (ScrollPause[i].IsEmptyString(b) < 0) return false;

                    i++;
                }
            }
            return true;

        }
    }
    
    /// <summary>
    /// Four signed values kept for a position. HostFactories tells whether either of the first pair
    /// is non-zero, and Artist does the same for the second pair.
    /// </summary>
    internal struct SettingsModule
    {
        internal double StartTime;
        internal double FixedVariable;
        internal double SymrecStream;
        internal double Ident;

        public bool HostFactories => StartTime != 0 || FixedVariable != 0;
        public bool Artist => SymrecStream != 0 || Ident != 0;
    }
    
    /// <summary>
    /// A set of flagged short deltas, each added to one SettingsModule field when its flag in
    /// InEquality is set.
    /// </summary>
    internal struct SslSettings
    {
        internal CodeMappings InEquality;
        internal short FieldRefName;
        internal short Authorization;
        internal short GroupBy;
        internal short WaitTimeout;

        public bool TileWidth => (InEquality & CodeMappings.Image884) != 0;
        public bool ModuleType => (InEquality & CodeMappings.CodeSettings) != 0;
        public bool SubType => (InEquality & CodeMappings.LockObject) != 0;
        public bool MetaWriteRole => (InEquality & CodeMappings.OldAdapter) != 0;

        /// <summary>
        /// Counts two for each set flag among the lowest eight bits, and ignores higher bits. Flags
        /// with bits 0 and 2 set give 4.
        /// </summary>
        internal static int AddAlias(CodeMappings MainModule)
        {
            int length = 0;
            uint mask = 1;
            for (int i = 0; i < 8; i++)
            {
                if (((uint)MainModule & mask) != 0) length += 2;
                mask <<= 1;
            }
            return length;
        }

        /// <summary>
        /// CreateFileW returns a struct copy, so the additions take effect only through the
        /// IntComplex call at the end.
        /// </summary>
        internal void EmitEvents(PosDouble Hometown, int ADouble)
        {
            SettingsModule scale = Hometown.CreateFileW(ADouble);

            // With no flags, the method returns before writing anything back, so the stored values
            // stay exactly as they were.
            if (InEquality == 0) return;

            if (TileWidth) scale.StartTime += FieldRefName;
            if (ModuleType) scale.FixedVariable += Authorization;

            if (SubType) scale.SymrecStream += GroupBy;
            if (MetaWriteRole) scale.Ident += WaitTimeout;

            Hometown.IntComplex(ADouble, scale);

        }
    }


    /// <summary>
    /// Pairs a StringEmitter kind with two short values. ChildModels is a static default whose
    /// fields are all zero.
    /// </summary>
    internal struct PragmaCmd
    {
        public static PragmaCmd ChildModels;
        public StringEmitter Restart;
        public short ProxyAuthorize;
        public short GroupByMap;
        public ushort DwSubBuild;
        /// <summary>
        /// Maps the kind to 0, 6, 8 or 10. Any other kind is reported through
        /// FlxMessages.ThrowException as ErrInternal.
        /// </summary>
        internal int TwoTags()
        {
            switch (Restart)
            {
                case StringEmitter.StartMessage:
                    return 0;
                case StringEmitter.RequestUrl:
                    return 6;
                case StringEmitter.ExtraHigh:
                    return 8;
                case StringEmitter.AdditionalInfo:
                    return 10;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return -1;
            }
        }

        /// <summary>
        /// Sets the first two fields at offset 0 from the values at offset IsWindows, corrected by
        /// both records' shorts. The other two fields at offset 0 are kept as read.
        /// </summary>
        internal void TestRgba(PragmaCmd AnotherId, PosDouble FieldOfView, double ThreadStack, double Millis, int IsWindows)
        {
            // A zero kind on either side leaves the values unchanged.
            if (Restart == 0 || AnotherId.Restart == 0) return;

            SettingsModule Ff = FieldOfView.CreateFileW(IsWindows);
            SettingsModule Tt = FieldOfView.CreateFileW(0);
            // With Ff.StartTime 5, ThreadStack 100, ProxyAuthorize 30 and AnotherId.ProxyAuthorize
            // 10, the result is 5 - (100 - 30 + 10) = -75.
            Tt.StartTime = Ff.StartTime - (ThreadStack - ProxyAuthorize + AnotherId.ProxyAuthorize);
            Tt.FixedVariable = Ff.FixedVariable - (Millis - GroupByMap + AnotherId.GroupByMap);
            FieldOfView.IntComplex(0, Tt);
        }

    }

    /// <summary>
    /// Applies one fixed SslSettings to offset 0 for every covered code.
    /// </summary>
    internal class DBSemaphore : OrderConfirmed
    {
        public SslSettings CopyIdElement;
        public override bool SetMemberName(PosDouble MsGraphToken, TableJoin IsDesktopWin32, int BottomFrames, int[] IsMetaData, int AllTasks, DestType InstructFile, ushort Readers)
        {
            if (PaymentId.IsEmptyString(MsGraphToken.WriteUInt16(0)) < 0) return false;

            CopyIdElement.EmitEvents(MsGraphToken, 0);
            return true;
        }
    }

    /// <summary>
    /// Like DBSemaphore, but picks the SslSettings by the covered code's index. An index outside
    /// LogicalOr fails instead of throwing.
    /// </summary>
    internal class MyService : OrderConfirmed
    {
        public SslSettings[] LogicalOr;
        public override bool SetMemberName(PosDouble WebSiteName, TableJoin OffLabel, int ExternAlias, int[] FciEnergy, int HasSymbols, DestType RChevron, ushort ReadAs)
        {
            int index = PaymentId.IsEmptyString(WebSiteName.WriteUInt16(0));
            if (index < 0 || index >= LogicalOr.Length) return false;

            LogicalOr[index].EmitEvents(WebSiteName, 0);
            return true;
        }
    }

    /// <summary>
    /// Orders UnknownOption entries by LeasedValue. It is used for Array.BinarySearch, so each row
    /// must be sorted ascending by that value.
    /// </summary>
    class GivenCodeThen : IComparer<UnknownOption>
    {
        public static GivenCodeThen ScriptHost = new GivenCodeThen();

        public int Compare(UnknownOption GoToFileReturn, UnknownOption ContentType) =>
            GoToFileReturn.LeasedValue.CompareTo(ContentType.LeasedValue);
    }

    /// <summary>
    /// Pair lookup keyed by two codes. Either the first code's coverage row is binary-searched by
    /// the second code, or, when class maps are set, both codes are mapped to a row and a column.
    /// </summary>
    internal class DynamicProxy : OrderConfirmed
    {
        public UnknownOption[][] UserDefined;
        JoinCondition UselessOption1;
        JoinCondition DoKeywordRole;

        internal void GetUserString(int MethodInfos)
        {
            UserDefined = new UnknownOption[MethodInfos][];
        }

        internal void Dominates(int MoreOptions, int TypeParameter)
        {
            UserDefined[MoreOptions] = new UnknownOption[TypeParameter];
        }

        internal void AddListener(JoinCondition JumpList)
        {
            UselessOption1 = JumpList;
        }

        internal void InternalDrop(JoinCondition CloseInput)
        {
            DoKeywordRole = CloseInput;
        }

        /// <summary>
        /// On failure, DummyProp is a fresh default UnknownOption so the out value is always
        /// assigned.
        /// </summary>
        bool ItemEqual2(int BlogDate, ushort MappingStore, ushort ShowTitleBar, out UnknownOption DummyProp)
        {
            // When UselessOption1 is set, DoKeywordRole must be set too, and the row comes from
            // the first code's class, so BlogDate is not used.
            if (UselessOption1 != null)
            {
                int ChartType1 = UselessOption1.RemoveNode(MappingStore);
                int ChartType2 = DoKeywordRole.RemoveNode(ShowTitleBar);
                
                // The bound on the second class uses ">=" and reads its length from row 0. Every
                // row is taken to be the same length.
                if
                    (
                     UserDefined.Length < 1
                     || ChartType1 < 0 || ChartType1 >= UserDefined.Length
                     || ChartType2 < 0 || ChartType2 >= UserDefined[0].Length
                     )
                {
                    DummyProp = new UnknownOption();
                    return false;
                }
                
                DummyProp = UserDefined[ChartType1][ChartType2];
                return true;
            }
            
            UnknownOption t = new UnknownOption { LeasedValue = ShowTitleBar };
            // A negative result from BinarySearch means no entry has this LeasedValue. Duplicate
            // values would make the chosen entry unspecified.
            int index = Array.BinarySearch(UserDefined[BlogDate], t, GivenCodeThen.ScriptHost);
            if (index < 0)
            {
                DummyProp = new UnknownOption();
                return false;
            }

            DummyProp = UserDefined[BlogDate][index];
            return true;

        }

        public override bool SetMemberName(PosDouble IsCollapsed, TableJoin WriterType, int HasBeenSeeked, int[] ProvenancePath, int DaysOfWeek, DestType IsSslRequired, ushort NoAttendees)
        {
            int index = PaymentId.IsEmptyString(IsCollapsed.WriteUInt16(0));
            if (index < 0 || index >= UserDefined.Length) return false;

            // TestHsla must succeed and supply the offset a of the second code in the pair. The
            // flag word passed along lets it use the same skipping rule as the other matchers.
            if (!IsCollapsed.TestHsla(IsSslRequired, NoAttendees, out int a)) return false;

            if (!ItemEqual2(index, IsCollapsed.WriteUInt16(0), IsCollapsed.WriteUInt16(a), out UnknownOption f)) return false;

            // The entry's FermionTerms adjust offset 0 and its AllFactories adjust offset a, so
            // both codes of the pair can change.
            f.FermionTerms.EmitEvents(IsCollapsed, 0);
            f.AllFactories.EmitEvents(IsCollapsed, a);
            return true;

        }
    }
}
