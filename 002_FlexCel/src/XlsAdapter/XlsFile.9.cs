/*
 * Keeps per-key settings for a sheet and writes a few small records. ConnectionData stores items
 * covering inclusive key ranges Credential..BindingMap, sorted by Credential and bounded by a
 * maximum key, and can look up, merge on insert, cut out, delete, insert, copy and move ranges.
 * SomeFormatter wraps a List with hooks that run when items are added, replaced or removed, plus a
 * flag that lets sorting wait until a binary search needs it. Utilities reads and writes a rich
 * string from a byte buffer whose payload starts at offset 6, while ColType and Changing write
 * fixed-layout records through StreamAccess and XrdElement.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Axis;
using System.Diagnostics;

#pragma warning disable 1591 // Missing XML comment
namespace FlexCel.XlsAdapter
{
    #region ConnectionData
    /// <summary>
    /// Every public operation keeps the items disjoint and sorted, and where it can it joins
    /// neighbouring items whose AllSentence reports them equal, so a lookup only needs one binary
    /// search.
    /// </summary>
    internal class ConnectionData<T> 
 where T : DelayedOption, new()
    {
        /// <summary>
        /// ElementMethod becomes the highest valid key; RunTestIn clamps ends to it and lookups
        /// above it return null.
        /// </summary>
        public ConnectionData(int ElementMethod)
        {
            Oauth2ScopeBox = ElementMethod;
            StateData = new List<T>();
        }

        /// <summary>
        /// Sorted by Credential with no overlaps; EnterStopping's binary search depends on this
        /// order.
        /// </summary>
        private List<T> StateData;

        private int Oauth2ScopeBox;

        /// <summary>
        /// Binary search on Credential only; returns the index of an exact start, else -(lo+1),
        /// which equals ~lo where lo is the insertion point. For starts 0 and 10, searching 12 ends
        /// with lo = 2 and returns -3.
        /// </summary>
        private int EnterStopping(int i)
        {
            int lo = 0;
            int hi = StateData.Count - 1;

            while (lo <= hi)
            {
                int index = (lo + hi) / 2;

                int curID = StateData[index].Credential;

                if (curID < i)
                    lo = index + 1;
                else if (curID > i)
                    hi = index - 1;
                else
                {
                    return index;	// found
                }
            }
            return -(lo + 1);
        }

        /// <summary>
        /// Returns the item whose range holds the key, or null. NoSpellCheck gets the item's index,
        /// or on a miss the index of the last item starting before the key (-1 if none), so callers
        /// can insert at NoSpellCheck + 1. With [0-4] and [10-15], key 12 returns [10-15] at 1, and
        /// key 7 returns null with NoSpellCheck 0.
        /// </summary>
        internal T TryRemoveRule(int CatchToken, out int NoSpellCheck)
        {
            NoSpellCheck = 0;
            if (CatchToken < 0 || CatchToken > Oauth2ScopeBox) return null;

            NoSpellCheck = EnterStopping(CatchToken);  //ID
            if (NoSpellCheck >= 0) return StateData[NoSpellCheck];
            else
            {
                // ~(-(lo+1)) is lo, and one less is the item just before the insertion point, the
                // only one that can still hold the key.
                NoSpellCheck = ~NoSpellCheck - 1; //Prev insert pos
                if (NoSpellCheck >= 0 && NoSpellCheck < StateData.Count && StateData[NoSpellCheck].Credential <= CatchToken && StateData[NoSpellCheck].BindingMap >= CatchToken) return StateData[NoSpellCheck];
            }

            return null;
        }

        /// <summary>
        /// Adds an item and joins it with equal neighbours. Parts of other items that it overlaps
        /// are cut away, so the new value wins.
        /// </summary>
        internal void RunTestIn(T IsLinkMetaData)
        {
            // Clamp to 0..Oauth2ScopeBox so the stored range never leaves the valid keys.
            if (IsLinkMetaData.Credential < 0) IsLinkMetaData.Credential = 0;
            if (IsLinkMetaData.BindingMap > Oauth2ScopeBox) IsLinkMetaData.BindingMap = Oauth2ScopeBox;

            int HourDD; //Found contains the position of the found item, not found contains the BinToInsert position
            T TextDD = this.TryRemoveRule(IsLinkMetaData.Credential, out HourDD);

            // Also picks a neighbour that ends just before the new start, so [0-4] plus an equal
            // [5-9] becomes one item [0-9] and not two.
            if (HourDD >= 0 && StateData[HourDD].BindingMap == IsLinkMetaData.Credential - 1 && StateData[HourDD].AllSentence(IsLinkMetaData)) TextDD = StateData[HourDD];
            if (HourDD >= 1 && StateData[HourDD - 1].BindingMap == IsLinkMetaData.Credential - 1 && StateData[HourDD - 1].AllSentence(IsLinkMetaData))
            {
                HourDD--;
                TextDD = StateData[HourDD];
            }

            if (IsLinkMetaData.AllSentence(TextDD))
            {
                // Joining: the existing item takes the wider end and stands in for the new item in
                // the follower pass below.
                TextDD.BindingMap = Math.Max(TextDD.BindingMap, IsLinkMetaData.BindingMap);
                IsLinkMetaData = TextDD;
            }
            else
            {
                // Not equal: remove the overlapped span from the existing item, which may split
                // it, then insert just after the position AtomDollar4 leaves.
                if (TextDD != null) AtomDollar4(TextDD, ref HourDD, IsLinkMetaData.Credential, IsLinkMetaData.BindingMap);
                HourDD++;
                StateData.Insert(HourDD, IsLinkMetaData);
            }

            // Followers that the new range covers completely are dropped; the first one that
            // overlaps or touches it is either joined or trimmed to start after it.
            int i = HourDD + 1;
            while (i < StateData.Count)
            {
                if (StateData[i].BindingMap <= IsLinkMetaData.BindingMap) StateData.RemoveAt(i);
                else
                {
                    //Follower is after last inserted item, not collapsable
                    if (StateData[i].Credential > IsLinkMetaData.BindingMap + 1) break;

                    //Item sucks in existing item.
                    if (StateData[i].AllSentence(IsLinkMetaData))
                    {
                        // An equal follower that touches or overlaps is joined in, and nothing
                        // further can be affected.
                        IsLinkMetaData.BindingMap = StateData[i].BindingMap;
                        StateData.RemoveAt(i);
                        return;
                    }

                    //Item sucks in new item. Note that if it sucks in new item and gets cut, it will not remove the item.
                    StateData[i].Credential = IsLinkMetaData.BindingMap + 1;
                    if (StateData[i].BindingMap >= StateData[i].Credential) break; //after adjusting, items is valid and wont collapse with anything, so their change will not affect the rest of us.
                    StateData.RemoveAt(i); //ItemAfter was cut. Must still check rest of items.
                    return;
                }
            }
        }

        /// <summary>
        /// Plain lookup that discards the position.
        /// </summary>
        internal T ResetContents(int NoConflicts)
        {
            int HourDD;
            return TryRemoveRule(NoConflicts, out HourDD);
        }

        /// <summary>
        /// Indexes by list position, not by key; valid positions are 0..IsEndOfStream - 1.
        /// </summary>
        internal T TestTwoInt64s(int StateStack)
        {
            return StateData[StateStack];
        }

        /// <summary>
        /// Empties all data.
        /// </summary>
        internal void ShiftRightTest()
        {
            StateData.Clear();
        }

        /// <summary>
        /// Removes numItems from start, and shiftem numItems items.
        /// </summary>
        internal void QueryOnEmit(int MetadataType, int InDocument)
        {
            // Deletes keys MetadataType..MinDigits and moves later keys down by InDocument. With
            // [0-2],[5-6],[8-20], deleting 3 keys from 4 removes [5-6] and turns [8-20] into
            // [5-17].
            int MinDigits = MetadataType + InDocument - 1;
            int LineSize;
            T DefinitionTitle = this.TryRemoveRule(MetadataType, out LineSize);
            if (DefinitionTitle != null) AtomDollar4(DefinitionTitle, ref LineSize, MetadataType, MinDigits);
            int Mode = 0;
            for (int i = LineSize + 1; i < StateData.Count; i++)
            {
                if (StateData[i].BindingMap <= MinDigits) Mode++;
                else
                {
                    // Ends at Oauth2ScopeBox - 1 or above are not lowered, so ranges that reach
                    // the end of the key space stay open-ended after the shift.
                    if (StateData[i].Credential <= Oauth2ScopeBox) StateData[i].Credential -= InDocument;
                    if (StateData[i].Credential < MetadataType)  StateData[i].Credential = MetadataType;
                    if (StateData[i].BindingMap < Oauth2ScopeBox - 1) StateData[i].BindingMap -= InDocument;
                }
            }
            // Items ending inside the deleted span start right after LineSize because the list is
            // sorted and disjoint, so they form one block.
            if (Mode > 0) StateData.RemoveRange(LineSize + 1, Mode);

            //Force collapsing
            if (LineSize >= 0 && LineSize + 1 < StateData.Count && StateData[LineSize].BindingMap + 1 == StateData[LineSize+1].Credential && StateData[LineSize].AllSentence(StateData[LineSize+1]))
            {
                // After the shift, the item before the gap and the one after it may touch; if they
                // are equal they become one item.
                StateData[LineSize].BindingMap = StateData[LineSize + 1].BindingMap;
                StateData.RemoveAt(LineSize + 1);
            }
        }

        /// <summary>
        /// Inserts ErrorSubcode empty keys at IsOver9000 and moves later ranges up. With [2-10] and
        /// 3 keys inserted at 5, the item becomes [2-4] and a copy [8-13] is added.
        /// </summary>
        internal void WriteFile(int IsOver9000, int ErrorSubcode)
        {
            int i;
            T GetQuality = TryRemoveRule(IsOver9000, out i);
            if (GetQuality != null)
            {
                // An item that starts before the insertion point is split, and only the copy after
                // it moves. An item that starts exactly there moves as a whole, hence i--.
                if (GetQuality.Credential < IsOver9000) //Split the item.
                {
                    T SignificandBitsFFI = (T)GetQuality.ComputeSum();
                    SignificandBitsFFI.Credential = IsOver9000;
                    StateData.Insert(i + 1, SignificandBitsFFI);

                    GetQuality.BindingMap = IsOver9000 - 1;
                }
                else i--;
            }

            // Every item after position i moves up by ErrorSubcode; ends are not clamped here.
            for (int j = StateData.Count - 1; j > i; j--)
            {
                StateData[j].Credential += ErrorSubcode;
                StateData[j].BindingMap += ErrorSubcode;
            }
        }

        /// <summary>
        /// Count of items inserted
        /// </summary>
        internal int IsEndOfStream
        {
            get
            {
                return StateData.Count;
            }
        }


        /// <summary>
        /// Copies the items of FullSystemPath inside this collection.
        /// </summary>
        /// <param name="FullSystemPath"></param>
        internal void GetEnumNameMap(ConnectionData<T> FullSystemPath)
        {
            // ComputeSum is used throughout as a separate copy of an item, so the two collections
            // don't share items.
            for (int i = 0; i < FullSystemPath.IsEndOfStream; i++)
                this.StateData.Add((T)FullSystemPath.TestTwoInt64s(i).ComputeSum());
        }

        /// <summary>
        /// Walks keys HttpsRequired..OptionalList in pieces. Gaps get a new item from
        /// UserAgent(start, end), and covered parts get a copy trimmed to the piece. Each non-null
        /// piece goes to FieldCount and is then stored with RunTestIn.
        /// </summary>
        internal void NancyEngine(int HttpsRequired, int OptionalList, Action<T> FieldCount, Func<int, int, T> UserAgent)
        {
            int HourDD;
            T TextDD = TryRemoveRule(HttpsRequired, out HourDD);

            for (int i = HttpsRequired; i <= OptionalList; )
            {
                int high;
                T fs;
                if (TextDD == null)
                {
                    // A gap ends just before the next item's start, or at OptionalList if that
                    // comes first.
                    if (HourDD + 1 < this.IsEndOfStream) high = Math.Min(StateData[HourDD + 1].Credential - 1, OptionalList);
                    else high = OptionalList;
                    fs = UserAgent(i, high);
                }
                else
                {
                    high = Math.Min(TextDD.BindingMap, OptionalList);
                    fs = (T)TextDD.ComputeSum();
                    fs.Credential = i;
                    fs.BindingMap = high;
                }

                if (fs != null)
                {
                    FieldCount(fs);
                    // RunTestIn can insert, join or remove items, so HourDD is searched again
                    // below.
                    this.RunTestIn(fs);

                    if (HourDD >= StateData.Count) HourDD = StateData.Count - 1;

                    // Move HourDD to the last item that starts at or before i, so the next-item
                    // test below uses current positions.
                    while (HourDD > 0 && StateData[HourDD].Credential > i)
                        HourDD--;
                    while (HourDD + 1 < StateData.Count && StateData[HourDD + 1].Credential <= i)
                        HourDD++;
                }

                // Continue after the piece just handled; the next item becomes current only if it
                // starts at or before the new key.
                i = high + 1;

                if (HourDD + 1 < StateData.Count && i >= StateData[HourDD + 1].Credential)
                {
                    HourDD ++;
                    TextDD = StateData[HourDD];
                }
                else
                    TextDD = null;
            }
        }

        /// <summary>
        /// Removes the given formats from the list of items.
        /// </summary>
        /// <param name="SystemFlags"></param>
        /// <param name="Association"></param>
        internal void IndexOfItem(int SystemFlags, int Association)
        {
            // Removes every range part inside SystemFlags..Association, which must not be less
            // than SystemFlags.
            Debug.Assert(Association >= SystemFlags);

            int HourDD;
            T TextDD = TryRemoveRule(SystemFlags, out HourDD);

            // Cuts the item holding SystemFlags; afterwards HourDD points at the last item before
            // the span, so the increment moves to the first item that may lie inside it.
            if (TextDD != null) AtomDollar4(TextDD, ref HourDD, SystemFlags, Association);

            HourDD++;

            int Mode = 0;
            for (int i = HourDD; i < StateData.Count; i++)
            {
                // Sorted and disjoint, so the contained items are one block and the scan stops at
                // the first item reaching past Association.
                if (StateData[i].BindingMap > Association) break;
                Mode++;
            }
            if (Mode > 0) StateData.RemoveRange(HourDD, Mode);

            if (HourDD >= StateData.Count) return;
            TextDD = StateData[HourDD];
            // That first remaining item may still start inside the span; it is moved to start at
            // Association + 1.
            if (TextDD.Credential < Association + 1) TextDD.Credential = Association + 1;
        }

        /// <summary>
        /// Removes ZoomComboBox..Scores from the item at LeafChildren. Cutting [4-6] from [2-10]
        /// leaves [2-3] plus a copy [7-10] inserted after it. LeafChildren ends at the last item
        /// before the span: it stays put if the item starts earlier, else it goes down by one.
        /// </summary>
        private void AtomDollar4(T FixedLength, ref int LeafChildren, int ZoomComboBox, int Scores)
        {
            if (FixedLength.Credential < ZoomComboBox)
            {
                if (FixedLength.BindingMap > Scores)
                {
                    T SignificandBitsFFI = (T)FixedLength.ComputeSum();
                    SignificandBitsFFI.Credential = Scores + 1;
                    StateData.Insert(LeafChildren + 1, SignificandBitsFFI);
                }
                FixedLength.BindingMap = ZoomComboBox - 1;
            }
            else
            {
                // The item starts inside the span: trim its start if it reaches past the span,
                // else drop it.
                if (FixedLength.BindingMap > Scores) FixedLength.Credential = Scores + 1;
                else StateData.RemoveAt(LeafChildren);
                LeafChildren--;
            }
        }

        /// <summary>
        /// Moves the item at key WriteSymbols to key NodeData. An empty source clears the target,
        /// and NodeData outside 0..Oauth2ScopeBox is skipped, but the source is still cleared.
        /// </summary>
        internal void CountEnum(int WriteSymbols, int NodeData)
        {
            T Rollback = this.ResetContents(WriteSymbols);
            if (NodeData >= 0 && NodeData <= Oauth2ScopeBox)
            {
                if (Rollback == null) IndexOfItem(NodeData, NodeData);
                else
                {
                    T SignificandBitsFFI = (T)Rollback.ComputeSum();
                    SignificandBitsFFI.Credential = NodeData;
                    SignificandBitsFFI.BindingMap = NodeData;
                    this.RunTestIn(SignificandBitsFFI);
                }
            }

            // The source copy was taken before this point, so clearing the source last does not
            // affect the item already written to NodeData.
            IndexOfItem(WriteSymbols, WriteSymbols);
        }

        /// <summary>
        /// Like CountEnum but copies: the source key keeps its item.
        /// </summary>
        internal void AddWrapper(int Underscores, int HasProperties)
        {
            T GetLineNotFound = ResetContents(Underscores);

            if (HasProperties >= 0 && HasProperties <= Oauth2ScopeBox)
            {
                if (GetLineNotFound != null)
                {
                    T SignificandBitsFFI = (T)GetLineNotFound.ComputeSum();
                    SignificandBitsFFI.Credential = HasProperties;
                    SignificandBitsFFI.BindingMap = HasProperties;
                    RunTestIn(SignificandBitsFFI);
                }
                else
                    IndexOfItem(HasProperties, HasProperties);
            }
        }

    }
    #endregion

    #region Utilities
    /// <summary>
    /// Stores its whole record as a byte array; the first 6 bytes come before the string data,
    /// which every method reads or writes from offset 6.
    /// </summary>
    internal class Utilities : CapturedKind
    {
        private byte[] JobnameField;

        internal Utilities(byte[] IndexCounters)
        {
            JobnameField = IndexCounters;
        }

        internal override int DbConnection
        { get { return 214; } }

        internal override byte TestReIndex()
        {
            return 4;
        }

        internal override object GetHttpVerb(FancyWriter WasDisposed, ref Accessibility HasAutoIncPK)
        {
            // The buffer is wrapped so MutexProtector can read the string from offset 6, advancing
            // offset past it.
            CleanupExpired TryLock = new CleanupExpired(DbConnection, JobnameField, null);
            int offset = 6;
            MutexProtector il = new MutexProtector(ToolBarItem.StateReadOnly, ref TryLock, ref offset);
            byte[] SenderType = new byte[2];

            LeafUShort.RunRedo(ref TryLock, ref offset, SenderType);
            // After the string comes a 2-byte run count, then for each run a 2-byte
            // first-character position and a 2-byte font index, all decoded with
            // QueryBinder.ChainMatches.
            TRTFRun[] TestString = new TRTFRun[QueryBinder.ChainMatches(SenderType, 0)];
            for (int i = 0; i < TestString.Length; i++)
            {
                LeafUShort.RunRedo(ref TryLock, ref offset, SenderType);
                TestString[i].FirstChar = QueryBinder.ChainMatches(SenderType, 0);
                LeafUShort.RunRedo(ref TryLock, ref offset, SenderType);
                TestString[i].FontIndex = QueryBinder.ChainMatches(SenderType, 0);
            }
            return new TRichString(il.TrackingList, TestString, WasDisposed.GitVersion.StatusValue);
        }

        internal override double VolatileRead(out TCellType FriendlyDate, out TFlxFormulaErrorValue CurrentManager)
        {
            FriendlyDate = TCellType.String;
            CurrentManager = TFlxFormulaErrorValue.ErrNA;

            // Always reports a string type with ErrNA, and returns 0 or 1 depending on whether
            // ColorFixture.RollbackTo over the data from offset 6 gives 0.
            return ColorFixture.RollbackTo(true, JobnameField, 6, false, 0L) == 0L ? 0 : 1;
        }

        internal override void TestMinKey(XrdElement QuitMenuItem, UnCheckedExpr RestartMessage, int IsInUpdate)
        {
            // Writes the payload after the 6 leading bytes unchanged, matching the size added in
            // VisitTypeIs.
            QuitMenuItem.MatchStloc(JobnameField, 6, JobnameField.Length - 6);
        }

        internal override int VisitTypeIs()
        {
            return base.VisitTypeIs() + JobnameField.Length - 6;
        }

        internal override void GetMotion(LazyInit CurrentChar, int WriteState, Generics AmountChanged, SendOverHttp TokenNotFound)
        {
            CleanupExpired TryLock = new CleanupExpired(DbConnection, JobnameField, null);
            int offset = 6;
            MutexProtector il = new MutexProtector(ToolBarItem.StateReadOnly, ref TryLock, ref offset);

            // Sets t to inlineStr, opens an is element, writes the rich string read from offset 6
            // inside it, and closes it with Unread.
            CurrentChar.VariadicArgs2("t", "inlineStr");
            CurrentChar.TestUnset("is");
            CurrentChar.LoadLibrary(il, AmountChanged.HasMethods, TokenNotFound.SessionId);
            CurrentChar.Unread();
        }


    }
    #endregion

    /// <summary>
    /// List wrapper whose subclasses react to changes through HeaderKeyPress, called with an item
    /// and its index when it is added, and BuildPath, called before an item is replaced or removed.
    /// </summary>
    internal class SomeFormatter<T> : QueryCriteria
        where T : ThreadIDHelper
    {
        /// <summary>
        /// True while the list is known to be sorted. It starts true for the empty list, appends
        /// and replacements clear it, and AssetPaths sets it again.
        /// </summary>
        protected bool IsDropped;
        #region Private Variables
        private List<T> SenderFactory;
        #endregion

        #region Constructors
        internal SomeFormatter()
        {
            IsDropped = true;
            this.SenderFactory = new List<T>();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The hook receives the index the item now has, the last position.
        /// </summary>
        internal void SetLineLength(T LinesRenderer)
        {
            this.SenderFactory.Add(LinesRenderer);
            HeaderKeyPress(LinesRenderer, NotNullOne - 1);
            if (IsDropped) IsDropped = false;
        }

        internal void BeforeSelf(int DateTime3, T Relatives)
        {
            SenderFactory.Insert(DateTime3, Relatives);
            HeaderKeyPress(Relatives, DateTime3);
        }

        /// <summary>
        /// The old item gets BuildPath before it is overwritten, and the new one gets
        /// HeaderKeyPress only if it isn't null.
        /// </summary>
        protected void SessionParam(T IsResuming, int SetOnly)
        {
            if (SenderFactory[SetOnly] != null) BuildPath(SenderFactory[SetOnly], SetOnly);

            SenderFactory[SetOnly] = IsResuming;
            IsDropped = false;
            if(IsResuming != null)
                HeaderKeyPress(IsResuming, SetOnly);
        }
        #endregion

        #region Public Properties
        #region Indexers

        internal T this[int NewLineType]
        {
            get { return this.SenderFactory[NewLineType]; }
            set { SessionParam(value, NewLineType); }
        }
        #endregion
        #endregion

        #region Virtual Functions

        /// <summary>
        /// BuildPath is called while the item is still in the list at ToolLayer.
        /// </summary>
        internal virtual void MakeVariable(int ToolLayer)
        {
            BuildPath(this.SenderFactory[ToolLayer], ToolLayer);
            SenderFactory.RemoveAt(ToolLayer);
        }

        internal virtual void HeaderKeyPress(T StartCalled, int IsTypeBuilder)
        {
        }
        internal virtual void BuildPath(T CurrentPolicy, int AddComments)
        {
        }
        #endregion

        #region ICountedCollection Members


        /// <summary>
        /// Count of items
        /// </summary>
        internal int NotNullOne
        {
            get { return SenderFactory.Count; }
        }

        /// <summary>
        /// Empties the collection.
        /// </summary>
        public virtual void EvalNested()
        {
            // Items are released from the last to the first before the list is emptied.
            for (int i = NotNullOne - 1; i >= 0; i--) BuildPath(SenderFactory[i], i);

            this.SenderFactory.Clear();
        }

        internal virtual void AssetPaths()
        {
            // Sort uses T's default comparison, so T must be comparable or List.Sort throws
            // InvalidOperationException.
            this.SenderFactory.Sort();
            IsDropped = true;
        }

        internal void CreateGlobal()
        {
            if (!IsDropped) AssetPaths();
        }

        internal bool CheckMethod(T ForeachToken, ref int Religion)
        {
            // Sorts first if needed, because BinarySearch only works on a sorted list.
            if (!IsDropped) AssetPaths();

            // A null comparer means the default one. On a miss Religion becomes the insertion
            // point: searching 5 in [3,7] gives ~1, so Religion is 1 and the result is false.
            Religion = this.SenderFactory.BinarySearch(0, this.SenderFactory.Count, ForeachToken, null);

            bool Found = Religion >= 0;
            if (Religion < 0) Religion = ~Religion;

            return Found;
        }

        #endregion

        protected virtual T RemoveByName(T BeginRegexType, TwoSettings IsCustom)
        {   
            return (T)(object)ThreadIDHelper.UrlEncodeChar(BeginRegexType, IsCustom);
        }

        internal virtual void TryCombine(SomeFormatter<T> NumberOfYields, TwoSettings ImplAttributes)
        {
            // Combining a collection with itself is reported through MonoSymbolFile.TryDequeue
            // with ErrInternal.
            if (NumberOfYields != null && NumberOfYields.SenderFactory == this.SenderFactory) MonoSymbolFile.TryDequeue(XlsErr.ErrInternal);

            if (NumberOfYields != null)
            {
                // Capacity is set once before the loop so the appends don't resize the list step
                // by step.
                SenderFactory.Capacity += NumberOfYields.NotNullOne;
                IsDropped = false;
                for (int i = 0; i < NumberOfYields.NotNullOne; i++)
                {
                    // Each source item goes through RemoveByName with ImplAttributes before it is
                    // appended, so subclasses can change what is copied.
                    T TeacherToken = RemoveByName(NumberOfYields[i], ImplAttributes);

                    SenderFactory.Add(TeacherToken);
                    HeaderKeyPress(TeacherToken, NotNullOne - 1);
                }
            }
        }

        #region Virtual Properties
        #region ICountedCollection Members
        internal virtual long GenderEnum
        {
            get
            {
                // Sums InitMainMenu over items that aren't null; null slots count as zero.
                int Urgency = 0;
                for (int i = NotNullOne - 1; i >= 0; i--)
                {
                    T TeacherToken = SenderFactory[i];
                    if (TeacherToken != null) Urgency += TeacherToken.InitMainMenu();
                }

                return Urgency;
            }
        }
        internal virtual long EmptyGuid
        {
            get
            {
                int Urgency = 0;
                for (int i = NotNullOne - 1; i >= 0; i--)
                {
                    T TeacherToken = SenderFactory[i];
                    if (TeacherToken != null) Urgency += TeacherToken.VisitTypeIs();
                }

                return Urgency;
            }
        }
        #endregion
        #endregion

        #region IFlxSerializable Members
        public virtual void Test3x2(XrdElement IsGeneric, UnCheckedExpr ListItemText, int MapReduce)
        {
            // Each non-null item writes itself in list order; the count is read once before the
            // loop.
            int CurSelection = SenderFactory.Count;
            for (int i = 0; i < CurSelection; i++)
            {
                T TeacherToken = SenderFactory[i];
                if (TeacherToken != null) TeacherToken.TestMinKey(IsGeneric, ListItemText, MapReduce);
            }
        }
        #endregion
        public virtual void Split2(StreamAccess WebSiteName, int NotBetween, ResponseTypes MaxPoolSize)
        {
            int CurSelection = SenderFactory.Count;
            for (int i = 0; i < CurSelection; i++)
            {
                T TeacherToken = SenderFactory[i];
                if (TeacherToken != null) TeacherToken.TestSelectMany(WebSiteName, NotBetween, MaxPoolSize);
            }
        }
    }

    #region ColType
    internal class ColType : Counted
    {
        /// <summary>
        /// Writes the value clamped to 0..255, so 300 is written as 255 and -5 as 0.
        /// </summary>
        internal static void ArrayUInt(XrdElement OAuthTokens, int SalePrice)
        {
            if (SalePrice > 255)
                SalePrice = 255;
            if (SalePrice < 0)
                SalePrice = 0;
            // Starts a record with 85 and 2, followed by the 2-byte value.
            OAuthTokens.CreateBrowser(85, 2);

            OAuthTokens.WriteSByte((ushort)SalePrice);

        }

        internal static void SetSingle(StreamAccess ItemLayouts, int CharacterClass)
        {
            // Writes 85, a 0, the clamped value moved into the high byte, then another 0.
            ItemLayouts.AddTypeMember(85);
            ItemLayouts.StartSearch(0);
            if (CharacterClass > 255)
                CharacterClass = 255;
            if (CharacterClass < 0)
                CharacterClass = 0;
            // The clamp keeps the shift within ushort: 10 becomes 2560, and 255 becomes 65280.
            ItemLayouts.StartSearch((ushort)(CharacterClass << 8));
            ItemLayouts.StartSearch(0);

        }
    }
    #endregion
    #region Changing
    internal class Changing : CleanupExpired
    {
        internal Changing(int Clients, byte[] EditMode, EmbedLevel RawUrl): base(Clients, EditMode, RawUrl){}

        /// <summary>
        /// Default record: type 549 with 4 data bytes, with Handled starting as ErrNA.
        /// </summary>
        internal Changing():base(549, new byte[4], null)
        {
            Handled = (int)TFlxFormulaErrorValue.ErrNA;
        }

        /// <summary>
        /// Stored at offset 2 of the record data; RawValue uses offset 0.
        /// </summary>
        internal int Handled
        {
            get { return VisitElement(2); }
            set { MapWithRemap4(2, (int)value); }
        }

        internal int RawValue
        {
            get { return VisitElement(0); }
            set { MapWithRemap4(0, (int)value); }
        }

        internal override void TestSelectMany(StreamAccess RotateCCW, int DoubleN, ResponseTypes LastExpr)
        {
            base.TestSelectMany(RotateCCW, DoubleN, LastExpr);

            RotateCCW.AddTypeMember(37);
			// After the base data, writes 37 and then 1 if the bit with value 2 in
			// BargeWaitTicks[0] is set, else 0, followed by 2 bytes of BargeWaitTicks from offset
			// 2.
			if ((BargeWaitTicks[0] & 2) != 0) RotateCCW.StartSearch(1);
            else RotateCCW.StartSearch(0);
			RotateCCW.UpdateValue(BargeWaitTicks, 2, 2);
		}
    }
    #endregion
}
