/*
 * Keeps ordered lists of CheckIdRequest records and defines several record kinds that clone,
 * compare, load and write themselves. DtoType holds the list, its change and sorted flags and the
 * per-record broadcast loops, and NestedType wraps one with a lazily built lookup by record id.
 * CheckIdRequest orders records by FinalSprites, then FakeControl, then BasePriority, and clones
 * through NewLines2 into the virtual ResolveIndexer; each override repairs its own references
 * after the base copy. OAuthControl, MockLayout and SearchPanel keep their values in fixed byte
 * offsets or fields, and SearchPanel can write its stored image bytes out to a stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// An ordered list of records. Every change marks the list as changed;
    /// only AddKeywords marks it sorted, and only GetVisualChild clears that mark.
    /// </summary>
    internal class DtoType<T> where T:CheckIdRequest
    {
        /// <summary>
        /// Backing store; indexes used by the indexer, ReadInternal, ResetNotebook and TestCommon
        /// are passed straight to List, so out-of-range values surface as List's
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected List<T> OrgRead;
        /// <summary>
        /// Comparer handed to List.Sort in AddKeywords.
        /// </summary>
        protected IComparer<T> ExportedType;
        /// <summary>
        /// Sorted mark: set only by AddKeywords and cleared by appends.
        /// </summary>
        protected bool OrderIds;
        /// <summary>
        /// Change mark; set by every mutating method and never cleared by this class.
        /// </summary>
        protected bool AppVirtualPath;

        /// <summary>
        /// Starts empty and unsorted; AppVirtualPath keeps its default of false until the first
        /// change.
        /// </summary>
        internal DtoType()
        {
            OrderIds = false;
            OrgRead = new List<T>();
        }

        /// <summary>
        /// Appends at the end, which can break order, so the sorted mark is dropped here.
        /// </summary>
        internal void GetVisualChild(T AllModes)
        {
            OrgRead.Add(AllModes);
            OrderIds = false;
            AppVirtualPath = true;
        }

        /// <summary>
        /// Inserts at a caller-chosen position and leaves OrderIds as it was, so a list marked
        /// sorted stays marked sorted only if the caller picks the matching position.
        /// </summary>
        internal void ReadInternal(int OpenTime, T Nearest)
        {
            OrgRead.Insert(OpenTime, Nearest);
            AppVirtualPath = true;
        }

        /// <summary>
        /// Replaces the element in place; like ReadInternal it does not touch the sorted mark.
        /// </summary>
        protected void ResetNotebook(T HasStrongName, int EndRegexType)
        {
            OrgRead[EndRegexType] = HasStrongName;
            AppVirtualPath = true;
        }

        /// <summary>
        /// The setter goes through ResetNotebook so that assignments also mark the list changed.
        /// </summary>
        internal T this[int IntRange]
        {
            get
            {
	            return OrgRead[IntRange];
            }
            set
            {
	            ResetNotebook(value, IntRange);
            }
        }

        /// <summary>
        /// Current element count; the broadcast loops below re-read it on every iteration.
        /// </summary>
        internal int GetIsSpecified
        {
            get
            {
	            return OrgRead.Count;
            }
        }

        /// <summary>
        /// Forwards the same arguments to ToThisAssembly on each record in list order; the base
        /// CheckIdRequest version does nothing.
        /// </summary>
        internal void AssertNewIndex(TXlsCellRange EmptyMember, int MyMessages, int SpacePaths, YamlParseUtil XmlEncode, bool ContainerName)
        {
            for (int index = 0; index < GetIsSpecified; index++)
            {
                this[index].ToThisAssembly(EmptyMember, MyMessages, SpacePaths, XmlEncode, ContainerName);
            }
        }

        /// <summary>
        /// Forwards to RelativeUrl on each record in list order.
        /// </summary>
        internal void Backpatch(TXlsCellRange PipelineHooks, int CheckedToken, int Tenant, YamlParseUtil ServerVariable)
        {
            for (int index = 0; index < GetIsSpecified; index++)
            {
                this[index].RelativeUrl(PipelineHooks, CheckedToken, Tenant, ServerVariable);
            }
        }

        /// <summary>
        /// Forwards both strings to ValidateObject on each record in list order.
        /// </summary>
        internal void SetTagCache(string ElseToken, string TimeAcquiring)
        {
            for (int index = 0; index < GetIsSpecified; index++)
            {
                this[index].ValidateObject(ElseToken, TimeAcquiring);
            }
        }

        /// <summary>
        /// Sorts with ExportedType, then sets both marks; List.Sort is not stable, so records that
        /// compare equal may swap places.
        /// </summary>
        internal void AddKeywords()
        {
            OrgRead.Sort(ExportedType);
            OrderIds = true;
            AppVirtualPath = true;
        }

        /// <summary>
        /// Removing keeps the remaining elements in their relative order, so the sorted mark is
        /// left unchanged.
        /// </summary>
        internal void TestCommon(int Trashcan)
        {
            OrgRead.RemoveAt(Trashcan);
            AppVirtualPath = true;
        }

        /// <summary>
        /// Removes only the first element equal to Lastname; the change mark is set only when one
        /// was found.
        /// </summary>
        internal void ParseBooleanOr(T Lastname)
        {
            if (OrgRead.Remove(Lastname)) AppVirtualPath = true;
        }
    }

    /// <summary>
    /// Wraps a DtoType of Client1 records and adds a lookup from IsCharSetAnsi to record that is
    /// filled in lazily by OneInZeroOut.
    /// </summary>
    internal class NestedType
    {
        private readonly DtoType<Client1> SingleNodeJs;
        /// <summary>
        /// Id lookup, created on first lookup; for duplicate ids it holds whichever record was
        /// written last (see OneInZeroOut).
        /// </summary>
        private Dictionary<int, Client1> Behavior;
        /// <summary>
        /// Number of leading list entries already copied into Behavior; entries from this index on
        /// are still unindexed.
        /// </summary>
        private int LicenseFile;
        /// <summary>
        /// Lock object guarding the catch-up step in OneInZeroOut.
        /// </summary>
        private readonly object ColumnIntProp1 = new object();

        internal NestedType()
        {
            SingleNodeJs = new DtoType<Client1>();
        }

        /// <summary>
        /// Appends only; the new record reaches Behavior on the next OneInZeroOut, because
        /// LicenseFile now trails the count.
        /// </summary>
        internal void GetMotion(Client1 PropertyList)
        {
            SingleNodeJs.GetVisualChild(PropertyList);

        }

        /// <summary>
        /// Calls GetRelease on the WasIdle member of each record in list order.
        /// </summary>
        internal void AsWriteAll()
        {
            for (int index = 0; index < SingleNodeJs.GetIsSpecified; index++)
            {
                SingleNodeJs[index].WasIdle.GetRelease();
            }
        }


        /// <summary>
        /// Calls WasIdle.GetMode with the same argument on each record.
        /// </summary>
        internal void SetMainQueue(YamlParseUtil IsOrganizer)
        {
            for (int index = 0; index < SingleNodeJs.GetIsSpecified; index++)
            {
                SingleNodeJs[index].WasIdle.GetMode(IsOrganizer);
            }
        }

        /// <summary>
        /// Calls WasIdle.CreateMono with the same argument on each record.
        /// </summary>
        internal void TrackTraceEx(BsonElement IsExpando)
        {
            for (int index = 0; index < SingleNodeJs.GetIsSpecified; index++)
            {
                SingleNodeJs[index].WasIdle.CreateMono(IsExpando);
            }
        }

        public int HasBeenSeeked
        {
            get { return SingleNodeJs.GetIsSpecified; }
        }

        /// <summary>
        /// Pass-through to the list's broadcast loop.
        /// </summary>
        internal void TypeForward1(TXlsCellRange DispatchIntent, int OnlyInB, int BtmRightPoint, YamlParseUtil TotalLength, bool CloseCount)
        {
            SingleNodeJs.AssertNewIndex(DispatchIntent, OnlyInB, BtmRightPoint, TotalLength, CloseCount);

        }

        internal void MoveViewDown(TXlsCellRange HasFixedSize, int TargetPort, int HostFactories, YamlParseUtil IncludeMdc)
        {
            SingleNodeJs.Backpatch(HasFixedSize, TargetPort, HostFactories, IncludeMdc);
        }

        internal void IntroCard(string OptionalList, string Indexed)
        {
            SingleNodeJs.SetTagCache(OptionalList, Indexed);
        }

        /// <summary>
        /// Takes the record out of the list and the lookup, and moves the indexed count back by one
        /// so the next catch-up resumes one position earlier in the shortened list; null is
        /// ignored.
        /// </summary>
        internal void DefineDocument(Client1 RParToken)
        {
            if (RParToken == null)
            {
	            return;
            }

            SingleNodeJs.ParseBooleanOr(RParToken);

            if (Behavior != null)
            {
	            // The lookup is keyed by IsCharSetAnsi, so whatever record sits under that id is
	            // removed.
	            Behavior.Remove(RParToken.IsCharSetAnsi);
            }

            // Kept at zero or above so the catch-up loop never starts below the first entry.
            if (LicenseFile > 0)
            {
	            LicenseFile--;
            }
        }

        internal Client1 this[int DocumentLength]
        {
            get
            {
	            return SingleNodeJs[DocumentLength];
            }
        }

        /// <summary>
        /// Returns the record whose IsCharSetAnsi equals OpenFileImpl, or null; each call first
        /// indexes entries appended since the previous call.
        /// </summary>
        internal Client1 OneInZeroOut(int OpenFileImpl)
        {
            Client1 result;
            // Only the catch-up runs under the lock; the TryGetValue below runs after it is
            // released.
            lock (ColumnIntProp1)
            {
	            if (Behavior == null)
	            {
		            Behavior = new Dictionary<int, Client1>();
	            }
	            // Walks the unindexed tail from the end down, so among new entries sharing an id
	            // the earliest one is written last and wins. Example: count 5 and LicenseFile 3
	            // write index 4 and then index 3; if both have id 9, entry 3 is stored.
	            for (int index = SingleNodeJs.GetIsSpecified - 1; index >= LicenseFile; index--)
	            {
		            Behavior[SingleNodeJs[index].IsCharSetAnsi] = SingleNodeJs[index];
	            }

	            // Marks the whole list as indexed.
	            LicenseFile = SingleNodeJs.GetIsSpecified;
            }


            if (Behavior.TryGetValue(OpenFileImpl, out result))
            {
	            return result;
            }
            return null;
        }
    }

    /// <summary>
    /// Adds nothing of its own; all behaviour comes from AllEventsSlice.
    /// </summary>
    internal class PdbSlot:AllEventsSlice
    {
        public PdbSlot(InnerDest IsRejected, OracleDelegate InputDateTime, OPWrapper1 UriFormatText, ImportExpr Addresses) : base(IsRejected, InputDateTime, UriFormatText, Addresses)
        {
        }
    }

    /// <summary>
    /// Record with three child references, slots 0 to 2, whose ids sit in Coeff at offsets 4, 8 and
    /// 12 (4 + slot * 4); offset 0 holds OnSerialized, 16 MaxColor and 20 MapFunction.
    /// </summary>
    internal class OAuthControl:SimpleRecord
    {
        /// <summary>
        /// Resolved child objects per slot; a null slot has its stored id set to 0 whenever it is
        /// cleared here.
        /// </summary>
        private ChildSource[] CurSize;
        /// <summary>
        /// Pending id for slot 0, resolved and reset to zero by GetValueAsLong.
        /// </summary>
        private int TestDupEmail;
        /// <summary>
        /// Pending id for slot 1, handled the same way as TestDupEmail.
        /// </summary>
        private int PriorityClass;

        /// <summary>
        /// Constructor for existing data: only allocates the empty slot array.
        /// </summary>
        internal OAuthControl (InnerDest VisibleObjects, OracleDelegate ExtraElements, OPWrapper1 FriendId, ImportExpr DbMetadata) :base (VisibleObjects, ExtraElements, FriendId , DbMetadata)
        {
            TestGreenInfo();
        }

        /// <summary>
        /// Constructor for a new record. Zero or negative arguments leave their values untouched.
        /// When Value2fff is true, the ids for slots 0 and 1 are kept pending for GetValueAsLong
        /// instead of being written to the buffer; slot 2 is always written directly.
        /// </summary>
        internal OAuthControl (InnerDest CONFUSED, 
            int InputCount, int MagicDate, int CssRule, 
            int ShadowSize, int HardwareId, bool Value2fff, 
            OracleDelegate InnerFormat, OPWrapper1 Conversation, ImportExpr SeatInfoId)
            :base(CONFUSED, InnerFormat, Conversation, SeatInfoId)
        {
            TestGreenInfo();
            // Takes a fresh value from Label2.AjaxRequest() and stores it at offset 0.
            OnSerialized = Conversation.Label2.AjaxRequest();

            if (InputCount > 0)
            {
                if (Value2fff)
                {
                    TestDupEmail = InputCount;
                }
                else
                {
                    SwitchChunk(0, InputCount);
                }
            }

            if (MagicDate > 0)
            {
                if (Value2fff)
                {
                    PriorityClass = MagicDate;
                }
                else
                {
                    SwitchChunk(1, MagicDate);
                }
            }

            if (CssRule > 0)
            {
                SwitchChunk(2, CssRule); 
            }

            if (ShadowSize > 0)
            {
                MaxColor = ShadowSize;
            }

            if (HardwareId > 0)
            {
                MapFunction = HardwareId;
            }

            // Marks the record as fully loaded, which AsyncStepOver checks before writing.
            Checkbox = BasePriority;
        }

        /// <summary>
        /// Fresh array of three empty slots; called from both constructors and on every clone.
        /// </summary>
        private void TestGreenInfo()
        {
            CurSize = new ChildSource[3];
        }

        /// <summary>
        /// Clones through the base, then gives the clone its own slot array, because
        /// MemberwiseClone copies the array reference and both records would otherwise share one.
        /// </summary>
        protected override CheckIdRequest ResolveIndexer(int MappingStore, int Predecessor, OPWrapper1 LChevron, OracleDelegate OtherIds, YamlParseUtil Boolean1)
        {
            OAuthControl clone = (OAuthControl)base.ResolveIndexer(MappingStore, Predecessor, LChevron, OtherIds, Boolean1);
            clone.TestGreenInfo();
            for (int index = 0; index < 3; index++)
            {
                if (CurSize[index] != null)
                {
                    // AddSetting yields the child's clone only if that child was cloned in this
                    // same pass (same Discriminator); otherwise the clone's slot stays empty and
                    // its stored id becomes 0.
                    clone.CurSize[index] = (ChildSource)CurSize[index].AddSetting(Boolean1.Discriminator);
                    if (clone.CurSize[index] != null)
                    {
                        clone.SwitchChunk(index, clone.CurSize[index].PrivateData);
                    }
                    else
                    {
                        clone.SwitchChunk(index, 0);
                    }
                }
            }
            // The clone gets its own value at offset 0 rather than the one copied from the
            // original.
            clone.OnSerialized = LChevron.Label2.AjaxRequest();
            return clone;
        }

        /// <summary>
        /// 32-bit value at offset 0 of Coeff.
        /// </summary>
        internal long OnSerialized
        {
            get { return BehaviorNode.SetEntryPoint(Coeff, 0); }       
            set { BehaviorNode.TestAppend(Coeff, 0, value); }
        }

        /// <summary>
        /// Reads the stored id for a slot: slot 0 at offset 4, slot 1 at 8, slot 2 at 12.
        /// </summary>
        internal long ApplyBinding(int OptionFlags)
        {
            return BehaviorNode.SetEntryPoint(Coeff, 4 + OptionFlags * 4);
        }

        /// <summary>
        /// Writes the id for slot IsEditable at 4 + IsEditable * 4; valid slots are 0 to 2, since
        /// 16 onward holds MaxColor and MapFunction.
        /// </summary>
        internal void SwitchChunk(int IsEditable, long KeyVals)
        {
            BehaviorNode.TestAppend(Coeff, 4 + IsEditable * 4, KeyVals); 
        }

        internal long MaxColor
        {
            get { return BehaviorNode.SetEntryPoint(Coeff, 16); } 
            set { BehaviorNode.TestAppend(Coeff, 16, value);}
        }

        internal long MapFunction
        {
            get { return BehaviorNode.SetEntryPoint(Coeff, 20); }
            set { BehaviorNode.TestAppend(Coeff, 20, value); }
        }

        /// <summary>
        /// Called with a child being removed: every slot holding it is emptied and its stored id
        /// zeroed. Returns true when slot 2 is empty, whether or not anything was removed.
        /// </summary>
        internal override bool IsApplicable(ChildSource DomainWildcard)
        {
            for (int index = 0; index < 3; index++)
            {
                if (CurSize[index] == DomainWildcard)
                {
                    CurSize[index] = null;
                    SwitchChunk(index, 0);
                }
            }

            return CurSize[2] == null;
        }

        /// <summary>
        /// After passing OnSerialized to Label2, resolves all three slots from the ids stored in
        /// the buffer.
        /// </summary>
        internal override void DownloadData()
        {
            if (ZipCodePrompt != null)
            {
                ZipCodePrompt.Label2.OnNewRequest(OnSerialized);
            }

            for (int index = 0; index < 3; index++)
            {
                int position;
                // WriteRID looks the stored id up and yields its position in AccessDenied; an
                // unmatched id leaves the slot null.
                if (ZipCodePrompt.AccessDenied.WriteRID(ApplyBinding(index), out position))
                {
                    CurSize[index] = (ChildSource)ZipCodePrompt.AccessDenied[position];
                }
                else
                {
                    CurSize[index] = null;
                }
            }
        }

        /// <summary>
        /// Resolves slots 0 and 1 from the pending ids through EqualsKeyword, and slot 2 from the
        /// stored id as in DownloadData.
        /// </summary>
        internal override void GetValueAsLong(_default EqualsKeyword)
        {
            if (ZipCodePrompt != null)
            {
                ZipCodePrompt.Label2.OnNewRequest(OnSerialized);
            }

            ImportExpr source;

            // A pending id of 0, or one not found in EqualsKeyword, empties the slot; a found
            // entry whose CanStart gives null leaves the slot as it was. Example: TestDupEmail 7
            // found with a child writes that child's PrivateData at offset 4.
            if (TestDupEmail > 0 && EqualsKeyword.TryGetValue(TestDupEmail, out source))
            {
                ChildSource child = source.CanStart<ChildSource>();
                if (child != null)
                {
                    CurSize[0] = child;
                    SwitchChunk(0, child.PrivateData);
                }
            }
            else
            {
                CurSize[0] = null;
            }
            // Pending ids are used once and then dropped.
            TestDupEmail =0;

            if (PriorityClass > 0  && EqualsKeyword.TryGetValue(PriorityClass, out source))
            {
                ChildSource child = source.CanStart<ChildSource>();
                if (child != null)
                {
                    CurSize[1] = child;
                    SwitchChunk(1, child.PrivateData);
                }
            }
            else
            {
                CurSize[1] = null;
            }
            PriorityClass =0 ;

            // Only slot 2 is resolved from the buffer here, since slots 0 and 1 were handled
            // above.
            for (int index = 2; index < 3; index++)
            {
                int position;
                if (ZipCodePrompt.AccessDenied.WriteRID(ApplyBinding(index), out position))
                {
                    CurSize[index] = (ChildSource)ZipCodePrompt.AccessDenied[position];
                }
                else
                {
                    CurSize[index] = null;
                }
            }
        }

        /// <summary>
        /// When slot 2's child has a clone from the same pass, this record is cloned too and handed
        /// to Label2.IsModifiable.TestReplace; otherwise nothing happens.
        /// </summary>
        internal override void LShiftInteger(int EventTimestamp, int HeaderFontSize, YamlParseUtil Yellow)
        {
            if (CurSize[2] != null && CurSize[2].AddSetting(Yellow.Discriminator) != null)
            {
                ZipCodePrompt.Label2.IsModifiable.TestReplace(NewLines2(this, EventTimestamp, HeaderFontSize, ZipCodePrompt, SecmapSize, Yellow));
            }
        }

        /// <summary>
        /// Slot 0, 1 and 2 accessors in order; each may be null.
        /// </summary>
        internal ChildSource ImportFromFile
        {
            get { return CurSize[0]; }
        }

        internal ChildSource UseSsl
        {
            get { return CurSize[1]; }
        }

        internal ChildSource DebugMode
        {
            get { return CurSize[2]; }
        }
    }

    /// <summary>
    /// Base of all records: header values from InnerDest, links to owners, a per-pass clone cache,
    /// and the ordering used for sorting.
    /// </summary>
    internal abstract class CheckIdRequest: IComparable<CheckIdRequest>
    {
        /// <summary>
        /// Parent-side link; cloning maps it to the parent's clone when there is one, and SetMax
        /// walks it upward.
        /// </summary>
        protected ImportExpr AdminPass;
        protected OPWrapper1 ZipCodePrompt;
        protected OracleDelegate SecmapSize;

        /// <summary>
        /// Packed value: bits 4 to 15 are read by GetStackRange and the low 4 bits by
        /// IsSafeFilePath; also the second sort key.
        /// </summary>
        internal int FakeControl;
        /// <summary>
        /// First sort key.
        /// </summary>
        internal int FinalSprites;
        /// <summary>
        /// Target data size: AsyncStepOver treats the record as complete when Checkbox equals it,
        /// and SearchPanel.CallMethod checks its filled length against it; also the third sort key.
        /// </summary>
        internal int BasePriority;
        /// <summary>
        /// Progress toward BasePriority; starts at 0 and derived constructors set it equal once
        /// their data is in place.
        /// </summary>
        internal int Checkbox;

        /// <summary>
        /// Clone made by the latest ResolveIndexer, valid only for the pass token in
        /// IsHighlighting.
        /// </summary>
        private CheckIdRequest SUCCESSFUL;
        private ProcSymIa64 IsHighlighting;

        internal abstract void AppendTypeName(byte[] IsFaulted);

        /// <summary>
        /// A null InnerSteps leaves the three header values at zero.
        /// </summary>
        internal CheckIdRequest(InnerDest InnerSteps, OracleDelegate BusinessPhones, OPWrapper1 IsShiftMasked, ImportExpr UserInfo)
        {
            Checkbox = 0;
            if (InnerSteps != null)
            {
                BasePriority = (int)InnerSteps.AdditionalKeys;
                FinalSprites = InnerSteps.IsBackground;
                FakeControl = InnerSteps.Instagram;
            }

            SecmapSize = BusinessPhones;
            ZipCodePrompt = IsShiftMasked;
            AdminPass = UserInfo;
        }

        /// <summary>
        /// Shallow copy repointed at the new owners. AdminPass becomes the parent's clone from this
        /// pass if one exists, otherwise the same parent; the clone and its pass token are cached
        /// so AddSetting can find them.
        /// </summary>
        protected virtual CheckIdRequest ResolveIndexer(int ReferenceList, int TagName, OPWrapper1 CloseAll, OracleDelegate GitRepoRoot, YamlParseUtil IgnoreIfNull)
        {
            CheckIdRequest clone = (CheckIdRequest)MemberwiseClone();
            clone.SecmapSize = GitRepoRoot;
            clone.ZipCodePrompt = CloseAll;
            clone.AdminPass = null;
            if (AdminPass != null)
            {
	            if (AdminPass.AddSetting(IgnoreIfNull.Discriminator) != null)
	            {
		            clone.AdminPass = (ImportExpr)AdminPass.AddSetting(IgnoreIfNull.Discriminator);
	            }
	            else
	            {
		            clone.AdminPass = AdminPass;
	            }
            }
            SUCCESSFUL = clone;
            IsHighlighting = IgnoreIfNull.Discriminator;
            return clone;
        }

        internal virtual ImportExpr SpaceAsPlus
        {
            get { return AdminPass; }
            set { AdminPass = value; }
        }

        internal virtual void OrderMembers()
        {
        }

        internal virtual void XmlAndHtml(ExcelFile HttpBadGateway)
        {
        }

        /// <summary>
        /// Returns the clone made in the pass identified by MappedType; asking with any other token
        /// drops the cached clone, so later calls return null even for the earlier token.
        /// </summary>
        internal CheckIdRequest AddSetting(ProcSymIa64 MappedType)
        {
            if (IsHighlighting != MappedType)
            {
	            SUCCESSFUL = null;
            }
            return SUCCESSFUL;
        }

        /// <summary>
        /// Adds IsPassive to the running chunk size and to the total; each time the chunk size
        /// passes 8224 - StringValue it is wrapped back and the total grows by 4 + StringValue.
        /// Example with StringValue 0: 8200 + 100 gives 8300, which wraps to 76, adds 100 + 4 to
        /// the total and calls WriteFlyweight(SpecialChars, 8224).
        /// </summary>
        protected static void NoEvents3(ref int DummyParameter, int IsPassive, ref int TimerService, ContentFormat IsPublished, int SpecialChars, int StringValue)
        {

            // The incoming size must already be within the limit, otherwise XlsErr.ErrInternal is
            // reported.
            if (DummyParameter > 8224 - StringValue)
            {
	            ClientType.NewObjectId(XlsErr.ErrInternal);
            }

            DummyParameter = DummyParameter + IsPassive;
            TimerService = TimerService + IsPassive;
            while (DummyParameter > 8224 - StringValue)
            {
	            DummyParameter = DummyParameter - (8224 - StringValue);
	            TimerService = TimerService + (4 + StringValue);
	            if (IsPublished != null)
	            {
		            IsPublished.WriteFlyweight(SpecialChars, 8224 - StringValue);
	            }
            }

        }

        /// <summary>
        /// A used size above COMPLETED's capacity is reported as internal; exactly equal means the
        /// buffer is full, so its content is passed on and COMPLETED.WhenContinued is called.
        /// </summary>
        protected static void GreaterThan(SparkleRepo Maximumspeed, Consts FlushTimeout, ContentFormat COMPLETED)
        {

            if (Maximumspeed.CanAdd > COMPLETED.AddToHashtable())
            {
	            ClientType.NewObjectId(XlsErr.ErrInternal);
            }

            if (Maximumspeed.CanAdd == COMPLETED.AddToHashtable())
            {
	            CreateAssembly(Maximumspeed, FlushTimeout, COMPLETED);
	            COMPLETED.WhenContinued();
            }

        }

        /// <summary>
        /// Passes COMPLETED's HasInput and LeftMost, cut to 16 bits, to EvalNested, then
        /// WriteCallCount with the AddImage() result to SetContent.
        /// </summary>
        private static void CreateAssembly(SparkleRepo IsComment, Consts EndDateTime, ContentFormat ResizeWithGrip)
        {
            IsComment.EvalNested((ushort)ResizeWithGrip.HasInput, (ushort)ResizeWithGrip.LeftMost);
            IsComment.SetContent(ResizeWithGrip.WriteCallCount, ResizeWithGrip.AddImage());
        }


        /// <summary>
        /// Bits 4 to 15 of FakeControl; for FakeControl 0x0F23 this gives 0xF2, that is 242.
        /// </summary>
        protected int GetStackRange()
        {
            return FakeControl >> 4 & 4095;
        }

        /// <summary>
        /// Low 4 bits of FakeControl; 3 for 0x0F23.
        /// </summary>
        protected int IsSafeFilePath()
        {
            return FakeControl & 15;
        }

        internal virtual bool PopScanbeam()
        {
            return false;
        }

        internal virtual byte[] AddColumns()
        {
            return null;
        }

        /// <summary>
        /// Writes the record header, splitting it across a buffer boundary when it does not fit.
        /// The record must be fully loaded first; the header length argument is StoreResult() - 8,
        /// which is 0 for the base version.
        /// </summary>
        internal virtual void NodesInserted(SparkleRepo TenantType, Consts Ethnicity, ContentFormat RelSeqPos)
        {
            if (!AsyncStepOver())
            {
	            ClientType.NewObjectId(XlsErr.ErrEscherNotLoaded);
            }

            InnerDest header = new InnerDest(FakeControl, FinalSprites, StoreResult() - 8);


            GreaterThan(TenantType, Ethnicity, RelSeqPos);
            // Room left equals capacity minus used size. Example: capacity 100 and used 96 leave
            // 4; a header with Addresses 8 is written as 4 bytes, then the buffer is flushed by
            // GreaterThan, then the remaining 4 go through AsInLastLine.
            int remaining = (int)RelSeqPos.AddToHashtable();
            remaining = remaining - (int)TenantType.CanAdd;
            if (header.Addresses > remaining)
            {
                TenantType.SetContent(header.SeatName, remaining);
                GreaterThan(TenantType, Ethnicity, RelSeqPos);
                TenantType.AsInLastLine(header.SeatName, remaining, header.Addresses - remaining);
            }
            else
            {
                TenantType.SetContent(header.SeatName, header.Addresses);
            }
        }

        /// <summary>
        /// Null-safe entry point into the virtual ResolveIndexer, so derived records run their own
        /// fix-ups.
        /// </summary>
        internal static CheckIdRequest NewLines2(CheckIdRequest MacKey, int ZipCode, int IsMain,OPWrapper1 TomorrowLower, OracleDelegate LabelIndent, YamlParseUtil OnceProp)
        {
            if (MacKey == null)
            {
	            return null;
            }
            return MacKey.ResolveIndexer(ZipCode, IsMain, TomorrowLower, LabelIndent, OnceProp);
        }

        internal virtual long StoreResult()
        {
            return 8;
        }

        /// <summary>
        /// A Checkbox above BasePriority is reported as an internal error; true only when the two
        /// are equal.
        /// </summary>
        internal virtual bool AsyncStepOver()
        {
            if (Checkbox > BasePriority)
            {
	            ClientType.NewObjectId(XlsErr.ErrInternal);
            }
            return BasePriority == Checkbox;
        }

        /// <summary>
        /// Base version sets VaryByType to Utility.Nanoseconds and returns false.
        /// </summary>
        internal virtual bool InsertRequired(ref Utility VaryByType)
        {
            VaryByType = Utility.Nanoseconds;
            return false;
        }

        /// <summary>
        /// Base version always reports XlsErr.ErrLoadingEscher; only overrides can handle this
        /// call.
        /// </summary>
        internal virtual void HandleChanged(ValueSource PaddingBottom, bool CustomProperty)
        {
            ClientType.NewObjectId(XlsErr.ErrLoadingEscher);
        }


        /// <summary>
        /// A positive Bodychassis marks a pending position: CurrentContext is written there through
        /// FormatProvider, 4 is added to IsWriteable, and the counters reset with Bodychassis -1 as
        /// the no-pending value. Then 8 more bytes are counted through NoEvents3.
        /// </summary>
        internal virtual void GetContentPath(ExcelFile AuthorityUrl, ref int CurrentContext, ref int IsWriteable, ref int Bodychassis, ContentFormat FormatProvider, int Initializers, int WindowCommands)
        {
            if (Bodychassis > 0)
            {
	            if (FormatProvider != null)
	            {
		            FormatProvider.WriteFlyweight(Bodychassis, CurrentContext);
	            }
	            IsWriteable = IsWriteable + 4;
	            CurrentContext = 0;
	            Bodychassis = -1;
            }
            NoEvents3(ref CurrentContext, 8, ref IsWriteable, FormatProvider, Initializers, WindowCommands);

        }

        internal virtual void ToThisAssembly(TXlsCellRange AllTypes, int IconSize, int IsNotId, YamlParseUtil VisualLength, bool QueryProtocol)
        {
        }

        internal virtual void RelativeUrl(TXlsCellRange InStream, int DefaultLabel, int DBProvider, YamlParseUtil NonSerialized)
        {
        }

        internal virtual void ValidateObject(string LengthLength, string NumberOfFiles)
        {
        }


        /// <summary>
        /// Follows AdminPass upward and returns the record whose AdminPass is
        /// ZipCodePrompt.TotalCommits, or null when the chain ends first; with no ZipCodePrompt it
        /// returns this. The comparison is by reference.
        /// </summary>
        internal CheckIdRequest SetMax()
        {
            CheckIdRequest current = this;
            while (ZipCodePrompt != null && current != null && (object)current.AdminPass != ZipCodePrompt.TotalCommits)
            {
	            current = current.AdminPass;
            }

            return current;
        }

        internal virtual T CanStart<T>() where T:CheckIdRequest
        {
            return default(T);
        }

        internal OptionValue AsHtml()
        {
            if (ZipCodePrompt == null)
            {
	            return null;
            }
            return ZipCodePrompt.TotalCommits;
        }

        /// <summary>
        /// Clones the branch under TotalCommits starting at the record SetMax finds, hands that
        /// clone to TotalCommits.LastStatement.TestReplace, then returns this record's clone from
        /// the same pass, or null if this pass did not clone it.
        /// </summary>
        internal CheckIdRequest IsThisAssigned(int IgnoredIfNull, int KbQuestion, YamlParseUtil InMemory)
        {
            if (ZipCodePrompt.TotalCommits == null || SetMax() == null)
            {
	            ClientType.NewObjectId(XlsErr.ErrLoadingEscher);
            }
            ZipCodePrompt.TotalCommits.LastStatement.TestReplace(NewLines2(SetMax(), IgnoredIfNull, KbQuestion, ZipCodePrompt, SecmapSize, InMemory));
            return AddSetting(InMemory.Discriminator);
        }

        /// <summary>
        /// Orders by FinalSprites, then FakeControl, then BasePriority. Example: (1, 5, 10) sorts
        /// before (1, 6, 0) because the second key decides.
        /// </summary>
        internal virtual int FindAll(CheckIdRequest County)
        {
            if (FinalSprites < County.FinalSprites)
            {
	            return -1;
            }
            if (FinalSprites > County.FinalSprites)
            {
	            return 1;
            }
            if (FakeControl < County.FakeControl)
            {
	            return -1;
            }
            if (FakeControl > County.FakeControl)
            {
	            return 1;
            }
            if (BasePriority < County.BasePriority)
            {
	            return -1;
            }
            if (BasePriority > County.BasePriority)
            {
	            return 1;
            }
            return 0;
        }

        /// <summary>
        /// Untyped form of the comparison; the argument is cast to CheckIdRequest before comparing.
        /// </summary>
        public int ShouldCheckMap(object CursorId)
        {
            return FindAll((CheckIdRequest)CursorId);
        }

        public int CompareTo(CheckIdRequest TypeIsArray)
        {
            return FindAll(TypeIsArray);
        }

        internal virtual bool OnInvertCase()
        {
            return false;
        }
    }

    /// <summary>
    /// Record with two 32-bit values, taken from an anchor's Width and Height and written as 8
    /// bytes.
    /// </summary>
    internal class MockLayout: Octicon
    {
        private uint InternalId;
        private uint UnknownFailure;

        internal MockLayout (InnerDest ThrowToken, OracleDelegate IsParameter, OPWrapper1 LuisServices, ImportExpr ValidationData) : base(ThrowToken, IsParameter, LuisServices, ValidationData)
        {
        }

        /// <summary>
        /// Copies the anchor's Width and Height cast to uint and marks the record as fully loaded.
        /// </summary>
        internal MockLayout (THeaderOrFooterAnchor PrimaryKeySql, InnerDest VersionString, OracleDelegate Adress, OPWrapper1 LastResult, ImportExpr SkipPhrases) : base(VersionString, Adress, LastResult, SkipPhrases)
        {
            InternalId = (uint)PrimaryKeySql.Width;
            UnknownFailure = (uint)PrimaryKeySql.Height;
            Checkbox = BasePriority;
        }

        internal THeaderOrFooterAnchor GetOccurrences()
        {
            return new THeaderOrFooterAnchor(InternalId, UnknownFailure);
        }
        protected override CheckIdRequest ResolveIndexer(int TextResource, int LoginLabel, OPWrapper1 IsFamily, OracleDelegate AliasToken, YamlParseUtil ContentVisible)
        {
            MockLayout clone = (MockLayout)base.ResolveIndexer(TextResource, LoginLabel, IsFamily, AliasToken, ContentVisible);
            // After cloning, the clone's parent, taken as QValue, has PaymentDaoMock pointed at
            // the clone so the parent refers to the new copy.
            clone.SetSelected();
            ((QValue)clone.AdminPass).PaymentDaoMock = clone;

            return clone;
        }

        internal void OnLogout(THeaderOrFooterAnchor InputFile)
        {
            InternalId = (uint)InputFile.Width;
            UnknownFailure = (uint)InputFile.Height;
        }

        /// <summary>
        /// First value at bytes 0 to 3, second at 4 to 7, matching the offsets AppendTypeName
        /// reads.
        /// </summary>
        internal override byte[] GetPropSig(MetadataSystem Authors)         
        {
            byte[] data = new byte[8];
            BehaviorNode.TestAppend(data, 0, InternalId);
            BehaviorNode.TestAppend(data, 4, UnknownFailure);
            return data;
        }


        /// <summary>
        /// Anything that is not a MockLayout sorts after this record; otherwise the base keys
        /// decide, then InternalId, then UnknownFailure.
        /// </summary>
        internal override int FindAll(CheckIdRequest LogFile)
        {
            MockLayout other = LogFile as MockLayout;
            if (other == null)
            {
	            return -1;
            }

            int result = base.FindAll(LogFile);
            if (result != 0)
            {
	            return result;
            }

            result = InternalId.CompareTo(other.InternalId);
            if (result != 0)
            {
	            return result;
            }

            result = UnknownFailure.CompareTo(other.UnknownFailure);
            if (result != 0)
            {
	            return result;
            }

            return 0;
        }

        /// <summary>
        /// Reads both values back from offsets 0 and 4, passing the array length and
        /// UInt32.MaxValue on to GetContent.
        /// </summary>
        internal override void AppendTypeName(byte[] CreatedAt)
        {
            int length = CreatedAt.Length;
            GetContent(ref InternalId, CreatedAt, 0, UInt32.MaxValue, length);
            GetContent(ref UnknownFailure, CreatedAt, 4, UInt32.MaxValue, length);
        }
    }

    /// <summary>
    /// Record holding image data in Coeff: byte 0 selects the format, byte 33 extends the 36-byte
    /// prefix, offset 24 holds a reference count, and the image bytes follow the prefix.
    /// </summary>
    internal class SearchPanel: AllEventsSlice
    {
        internal int SignalReset;

        internal SearchPanel (InnerDest CatchToken, OracleDelegate StoreColor, OPWrapper1 NullOne, ImportExpr GuidId) : base (CatchToken, StoreColor, NullOne, GuidId)
        {
        }


        /// <summary>
        /// Adds 1 to the count at offset 24 through SetFullName.
        /// </summary>
        internal void OutputNode()
        {
            BehaviorNode.SetFullName(Coeff, 24, 1);
        }

        /// <summary>
        /// Subtracts 1 from the count; when Balance reaches 0 and SecmapSize has a TreeFlattener,
        /// this record goes to its IsModifiable.FixObjectType.
        /// </summary>
        internal void JsonInput3()
        {
            BehaviorNode.SetFullName(Coeff, 24, -1);
            if (Balance == 0 && SecmapSize.TreeFlattener != null)
            {
	            SecmapSize.TreeFlattener.IsModifiable.FixObjectType(this);
            }
        }

        /// <summary>
        /// A fresh clone starts with a count of 0 at offset 24.
        /// </summary>
        protected override CheckIdRequest ResolveIndexer(int NameToken, int IsWrapper, OPWrapper1 DefaultAccents, OracleDelegate SectionType, YamlParseUtil ClientUsername)
        {
            SearchPanel clone = (SearchPanel)base.ResolveIndexer(NameToken, IsWrapper, DefaultAccents, SectionType, ClientUsername);
            BehaviorNode.TestAppend(clone.Coeff, 24, 0);
            return clone;
        }

        internal long Balance
        {
            get { return BehaviorNode.SetEntryPoint(Coeff, 24); }
        }

        /// <summary>
        /// Orders by BasePriority, then Coeff bytes 2 to 17, then the image bytes after the prefix;
        /// the other record is cast to SearchPanel.
        /// </summary>
        internal override int FindAll(CheckIdRequest DefaultMode)
        {
            if (BasePriority < DefaultMode.BasePriority)
            {
	            return -1;
            }

            if (BasePriority > DefaultMode.BasePriority)
            {
	            return 1;
            }

            SearchPanel other = (SearchPanel)DefaultMode;
            for (int index = 2; index < 18; index++)
            {
	            if (Coeff[index] < other.Coeff[index])
	            {
		            return -1;
	            }

	            if (Coeff[index] > other.Coeff[index])
	            {
		            return 1;
	            }
            }

            // Reached only when BasePriority and bytes 2 to 17 all match.
            return GetPinvokeMap(Coeff, other.Coeff);
        }

        /// <summary>
        /// Compares bytes from 36 + UserAgent[33] up to UserAgent's length; the start offset comes
        /// from the first array only.
        /// </summary>
        private static int GetPinvokeMap(byte[] UserAgent, byte[] MaxPageSize)
        {
            for (int index = 36 + StatusMessage5(UserAgent); index < UserAgent.Length; index++)
            {
	            if (UserAgent[index] < MaxPageSize[index])
	            {
		            return -1;
	            }

	            if (UserAgent[index] > MaxPageSize[index])
	            {
		            return 1;
	            }
            }

            return 0;
        }

        /// <summary>
        /// Fills Coeff as prefix, then the InnerDest's SeatName bytes, then the stream content; the
        /// combined size must equal BasePriority or XlsErr.ErrInternal is reported.
        /// </summary>
        internal void CallMethod(byte[] SubProp, InnerDest ConstructorMap, Stream ParameterCount)
        {
            if (36 + StatusMessage5(Coeff) + ParameterCount.Length + ConstructorMap.Addresses != BasePriority)
            {
	            ClientType.NewObjectId(XlsErr.ErrInternal);
            }
            SubProp.CopyTo(Coeff, 0);
            // From here the offset uses Coeff[33] as it stands after SubProp was copied in.
            ConstructorMap.SeatName.CopyTo(Coeff, 36 + StatusMessage5(Coeff));
            // The stream content goes to ModuleTable.RemoveNonceRow together with Coeff, the
            // offset just past the SeatName bytes and the stream length.
            ModuleTable.RemoveNonceRow(ParameterCount, Coeff, 36 + StatusMessage5(Coeff) + (int)ConstructorMap.Addresses, (int)ParameterCount.Length);
            // Data is now complete, so the record passes AsyncStepOver.
            Checkbox = BasePriority;
        }


        /// <summary>
        /// Writes the image to the stream and reports its detected format through RequiresSSL.
        /// </summary>
        internal void GetSearchPath(Stream IsAccessor, ref TXlsImgType RequiresSSL)
        {
            ShowBalloon(Coeff, IsAccessor, ref RequiresSSL);
        }

        internal TXlsImgType MinusOperator()
        {
            return ToHttpUrl(Coeff);
        }

        /// <summary>
        /// Format comes from byte 0; the image section starts at 36 + byte 33.
        /// </summary>
        public static void ShowBalloon(byte[] AbsolutePath, Stream RollbackCalled, ref TXlsImgType CancelAdjust)
        {
            CancelAdjust = ToHttpUrl(AbsolutePath);
            ParseEquals(AbsolutePath, 36 + StatusMessage5(AbsolutePath), RollbackCalled, CancelAdjust);
        }

        /// <summary>
        /// Byte 33 is the extra length added to the fixed 36-byte prefix.
        /// </summary>
        private static byte StatusMessage5(byte[] Manufacture)
        {
            return Manufacture[33];
        }

        /// <summary>
        /// Any byte value outside the five listed cases gives Unknown, so this never yields Pict or
        /// Tiff.
        /// </summary>
        private static TXlsImgType ToHttpUrl(byte[] JobInstance)
        {
            switch ((TreeNode)JobInstance[0])
            {
                case TreeNode.LiteralSingle:
                    return TXlsImgType.Emf;

                case TreeNode.TestContent:
                    return TXlsImgType.Wmf;

                case TreeNode.MasterTable:
                    return TXlsImgType.Jpeg;

                case TreeNode.LocalMarkC:
                    return TXlsImgType.Png;

                case TreeNode.CoreService:
                    return TXlsImgType.Bmp;
                default:
                    return TXlsImgType.Unknown;
            }
        }

        /// <summary>
        /// Writes image bytes from WeeklyToken, beginning at CurrentNode, to HeaderView. Pict and
        /// Tiff are handled here only when a caller passes them directly, since ToHttpUrl never
        /// returns them.
        /// </summary>
        public static void ParseEquals(byte[] WeeklyToken, int CurrentNode, Stream HeaderView, TXlsImgType ProxyFormat)
        {
            // Jpeg, Png and Bmp have one more header byte than the others.
            int headerSize = 16;
            if (ProxyFormat == TXlsImgType.Jpeg || ProxyFormat == TXlsImgType.Png || ProxyFormat == TXlsImgType.Bmp)
            {
                headerSize = 17;
            }

            // Example: CurrentNode 36 and Png give 36 + 8 + 17 = 61, or 77 when the signature
            // below matches.
            int offset = CurrentNode + 8 + headerSize;
            int signature = BehaviorNode.RenameArea(WeeklyToken, CurrentNode);
            // The low 4 bits are cleared before comparing, so any value differing only in those
            // bits matches too.
            signature = signature & 0xFFF0;

            switch (ProxyFormat)
            {
                case TXlsImgType.Emf:
                    if (signature == 0x3D50)
                    {
                        offset += 16;
                    }
                    break;
                case TXlsImgType.Wmf:
                    if (signature == 0x2170) 
                    {
                        offset += 16;
                    }
                    break;
                case TXlsImgType.Jpeg:
                    if (signature == 0x46B0  || signature == 0x6e30)
                    {
                        offset += 16;
                    }
                    break;
                case TXlsImgType.Png:
                    if (signature == 0x6E10)
                    {
                        offset += 16;
                    }
                    break;
                case TXlsImgType.Bmp:
                    if (signature == 0x7A90)
                    {
                        offset += 16;
                    }
                    break;
                case TXlsImgType.Pict:
                    if (signature == 0x5430)
                    {
                        offset += 16;
                    }
                    break;
                case TXlsImgType.Tiff:
                    if (signature == 0x6E50)
                    {
                        offset += 16;
                    }
                    break;
                default:
                    break;
            }

            // Stored bitmaps have no BMP file header, so a 14-byte one is built: size at offset 2
            // and pixel data offset at offset 10.
            if (ProxyFormat == TXlsImgType.Bmp)
            {
                byte[] fileHeader = new byte[14];
                BehaviorNode.IsCorrupt(fileHeader, 0, 0x4D42); //BM
                // File size equals the 14 header bytes plus everything after offset.
                BehaviorNode.TestAppend(fileHeader, 2, (uint)(14 + WeeklyToken.Length - offset));
                // First value of the stored bitmap header, taken as its size and used as the
                // starting pixel data offset.
                int dataOffset = BehaviorNode.RenameArea(WeeklyToken, offset); 
                int bitCount, colorBits;
                int planeCount = 0;
                int entrySize = 4;
                
                // A header of at most 12 bytes has its bit count at +10 and 3-byte palette
                // entries.
                if (dataOffset <= 12)
                {
                    bitCount = BehaviorNode.RenameArea(WeeklyToken, offset + 10);
                    colorBits = bitCount;
                    entrySize = 3;
                }
                else
                {
                    // Larger headers use 4-byte entries; a zero value at +30 with fewer than 24
                    // bits per pixel falls back to the bit count.
                    bitCount = BehaviorNode.RenameArea(WeeklyToken, offset + 14);
                    planeCount = BehaviorNode.RenameArea(WeeklyToken, offset + 12);
                    colorBits = BehaviorNode.RenameArea(WeeklyToken, offset + 30);
                    if (colorBits == 0 && bitCount < 24)
                    {
                        colorBits = bitCount;
                    }
                }

                // A palette of 2^colorBits entries sits before the pixels. Example: header size 40
                // with 8 bits and 0 at +30 gives 40 + 4 * 256 = 1064, so the file header records
                // 1078.
                if (bitCount < 16)
                {
                    dataOffset += entrySize * (1 << colorBits);
                }
                else if (planeCount != 0 && colorBits > 0)
                {
                    dataOffset += entrySize * (1 << colorBits);
                }

                BehaviorNode.IsCorrupt(fileHeader, 10, 14 + dataOffset);
                HeaderView.Write(fileHeader, 0, fileHeader.Length);

            }

            // Wmf and Unknown go through GenContext.BitwiseNot, differing only in its last
            // argument; every other format, Bmp included after its header, is copied raw from
            // offset to the end.
            if (ProxyFormat == TXlsImgType.Wmf)
            {
                GenContext.BitwiseNot(WeeklyToken, offset, HeaderView, false);
            }
            else if (ProxyFormat == TXlsImgType.Unknown)
            {
                GenContext.BitwiseNot(WeeklyToken, offset, HeaderView, true); 
            }
            else
            {
                HeaderView.Write(WeeklyToken, offset, WeeklyToken.Length - offset);                   
            }
        }
    }

    /// <summary>
    /// Pairs a number with a GeneralAdorner for building a RedEyeRemove.
    /// </summary>
    internal class ResourceAsset
    {
        internal uint ResultFoo;
        internal GeneralAdorner Button;

        /// <summary>
        /// Builds a RedEyeRemove from ResultFoo and the result of Button.ForController for the
        /// given handler; Button must be set first.
        /// </summary>
        internal RedEyeRemove ExecuteHandler(QueuedHandler WrappedProxy)
        {
            return new RedEyeRemove(ResultFoo, Button.ForController(WrappedProxy));
        }
    }
}
