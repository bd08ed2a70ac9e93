using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// A TList of _ExcelRow objects orderered from first to last.
    /// </summary>
    internal class ListLayoutAuto<T> where T: TransformToSsa
    {
        protected List<T> ActiveTypes;
        protected IComparer<T> Nested;
        protected bool CommandLog;
        protected bool Blocked;

        internal ListLayoutAuto()
        {
            CommandLog = false;
            ActiveTypes = new List<T>();
        }

        internal void TestCompareTo(T ExcludePaths)
        {
            ActiveTypes.Add(ExcludePaths);
            CommandLog = false;
            Blocked = true;
        }

        internal void Schedule(int CamelCaseText, T ExitKindToken)
        {
            ActiveTypes.Insert(CamelCaseText, ExitKindToken);
            Blocked = true;
        }

        protected void SerializeValue(T HeaderView, int FileID)
        {
            ActiveTypes[FileID] = HeaderView;
            Blocked = true;
        }

        internal T this[int VirtualPaths]
        {
            get { return ActiveTypes[VirtualPaths]; }
            set { SerializeValue(value, VirtualPaths); }
        }

        internal int FieldOfView
        {
            get { return ActiveTypes.Count; }
        }

        internal void Exception2(TXlsCellRange ValueOne, int BodyRegion, int Issuer, LeafModifier DaysOfWeek, bool CorEval2)
        {
            for (int i = 0; i < FieldOfView; i++)
            {
                T xr = this[i];
                xr.DoPurge(ValueOne, BodyRegion, Issuer, DaysOfWeek, CorEval2);
            }
        }

        internal void VisualMode3(TXlsCellRange DataPath, int FieldsToSend, int TheBool1, LeafModifier BearerToken)
        {
            for (int i = 0; i < FieldOfView; i++)
            {
                T xr = this[i];
                xr.UpdateMany(DataPath, FieldsToSend, TheBool1, BearerToken);
            }
        }

        internal void ToObjectDef()
        {
            // The list is sorted with the Nested comparer. If Nested is never assigned it is null,
            // and List.Sort then uses the default comparer of T.
            ActiveTypes.Sort (Nested);
            CommandLog = true;
            Blocked = true;
        }
     
        internal void ProcessError(int LightColor)
        {
            ActiveTypes.RemoveAt(LightColor);
            Blocked = true;
        }

        internal void ReadTypeName(T LastMessage)
        {
            // Like every other change, a removal sets Blocked.
            if (ActiveTypes.Remove(LastMessage)) Blocked = true;
        }

    }

    internal class Disable
    {
        private byte[] UserActivities;

        internal Disable()
        {
            UserActivities = new byte[8];
        }

        internal Disable(byte[] Logging)
        {
            // The array given here is stored as it is, so later property writes change the
            // caller's array.
            UserActivities = Logging;
        }

        internal Disable(int AXFormats, int SkipFrames, long IsEditable)
        {

            UserActivities = new byte[8];
            CacheDecorator = AXFormats;
            PrecedingQuery = SkipFrames;
            ChannelType = IsEditable;
        }

        internal byte[] LoadedScripts
        {
            get
            {
                return UserActivities;
            }
        }

        internal int CacheDecorator
        {
            get
            {
                // The first two fields are 16-bit values at offsets 0 and 2, and the long field
                // starts at offset 4, which fits the 8-byte buffer.
                return RelationType.SetupName(UserActivities, 0);
            }
            set
            {
                RelationType.ReadAll(UserActivities, 0, value);
            }
        }

        internal int PrecedingQuery
        {
            get
            {
                return RelationType.SetupName(UserActivities, 2);
            }
            set
            {
                RelationType.ReadAll(UserActivities, 2, value);
            }
        }

        internal long ChannelType
        {
            get
            {
                return RelationType.TestIsKeyword(UserActivities, 4);
            }
            set
            {
                RelationType.ReadSignature(UserActivities, 4, value);
            }
        }

        internal int NextLine
        {
            get { return UserActivities.Length; }
        }
    }

    internal class QueueMonitor: GlowEffect
    {
        internal QueueMonitor(int RouteInvoker, byte[] Pathname, ReplDelegate IsPublished): base(RouteInvoker, Pathname, IsPublished)
        {
        }
    }

    internal class BuiltinTypes
    {
        internal string GripSize;
        internal int TcpEndPoint;
        internal int Digits;
        internal int SourceSpec;
        internal bool Finished;
        internal Win32Point ValuesOnlyMask;
        internal TRangeToken IsSubClass;
        internal GoodDest NodeLength;
        internal BuiltinTypes(string PendingInvite, int IsSynthetic, int Finder, int RequestGender, Win32Point Something, TRangeToken Expiry, GoodDest PreviousNodes)
        {
            GripSize = PendingInvite;
            TcpEndPoint = IsSynthetic;
            Digits = Finder;
            SourceSpec = RequestGender;
            Finished = false;
            ValuesOnlyMask = Something;
            IsSubClass = Expiry;
            NodeLength = PreviousNodes;
        }
    }

    internal class Property
    {
        internal TXlsCellRange Chars;
        internal int Targets;

        internal Property(TXlsCellRange Nickname, int PublicAccess)
        {
            Chars = Nickname;
            Targets = PublicAccess;
        }

    }

    internal class ActionJackson<T> :FoldingManager where T : IconCache
    {
        /// <summary>
        /// True if the list is sorted.
        /// </summary>
        protected bool ColorRange;

        /// <summary>
        /// List of objects.
        /// </summary>
        protected List<T> Varpush;

        /// <summary>
        /// To inherit from TList, we create an empty sorted list.
        /// </summary>
        internal ActionJackson()
        {
            ColorRange = true;
            Varpush = new List<T>();
        }

        /// <summary>
        /// Adds a new object.
        /// </summary>
        /// <param name="TimeReporter">Object to add.</param>
        internal void WriteTimestamp(T TimeReporter)
        {
            Varpush.Add(TimeReporter);
            // The item has already been appended, so its index is Polygons - 1.
            GetPoints7(TimeReporter, Polygons - 1);
            if (ColorRange)
                ColorRange = false; //List is no more sorted because we added at the end.
        }

        /// <summary>
        /// Insert an object into list in order.
        /// </summary>
        /// <param name="Bookmarks">index. It will became the new object index.</param>
        /// <param name="LogsDirectory">Object.</param>
        internal void BuildList(int Bookmarks, T LogsDirectory)
        {
            //No need to set sorted = false because we use insert.
            Varpush.Insert(Bookmarks, LogsDirectory);
            GetPoints7(LogsDirectory, Bookmarks);
        }

        /// <summary>
        /// Replaces a position in list. This position disappears. Use with caution.
        /// </summary>
        /// <param name="TitleCaps">New object.</param>
        /// <param name="TheCookie">Position to replace.</param>
        protected void EndComment(T TitleCaps, int TheCookie)
        {
            // The old item gets its removal hook before it is overwritten. A null slot skips the
            // hook, and a null replacement skips the add hook.
            if (Varpush[TheCookie] != null)
                MultipleTypes(Varpush[TheCookie], TheCookie);
            Varpush[TheCookie] = TitleCaps;
            // A replaced value can break the order, so the list is marked unsorted and the next
            // search re-sorts it.
            ColorRange = false;
            if (TitleCaps != null)
                GetPoints7(TitleCaps, TheCookie);
        }

        /// <summary>
        /// Same as Put. Returns or sets an object at the given position.
        /// </summary>
        /// <returns>The object at the given position.</returns>
        internal T this[int IsPaused]
        {
            get { return Varpush[IsPaused]; }
            set { EndComment(value, IsPaused); }
        }

        /// <summary>
        /// Removes an object in the list.
        /// </summary>
        /// <param name="LastTag">Position to remove.</param>
        internal virtual void SetExpandedSql(int LastTag)
        {
            // The hook runs before RemoveAt, while the item is still at LastTag.
            MultipleTypes(Varpush[LastTag], LastTag);
            Varpush.RemoveAt(LastTag);
        }

        /// <summary>
        /// Allows to do some processing after a new item has been added to the list.
        /// </summary>
        /// <param name="WrappedMap">The added item.</param>
        /// <param name="Truncated">The added item index</param>
        internal virtual void GetPoints7(T WrappedMap, int Truncated)
        {
        }

        /// <summary>
        /// Allows to do some processing before the item is removed.
        /// </summary>
        /// <param name="CssRule">The item to be removed.</param>
        /// <param name="ColonToken">The removed item index</param>
        internal virtual void MultipleTypes(T CssRule, int ColonToken)
        {
        }

        /// <summary>
        /// Returns number of objects in the list.
        /// </summary>
        internal int Polygons
        {
            get { return Varpush.Count; }
        }

        /// <summary>
        /// Deletes all objects in list.
        /// </summary>
        public virtual void GetHeaderSize()
        {
            // The removal hook is called for each item from last to first before the list is
            // cleared.
            for (int i = Polygons - 1; i >= 0; i--)
            {
                MultipleTypes(Varpush[i], i);
            }
            Varpush.Clear();
        }

        /// <summary>
        /// Sorts the List.
        /// </summary>
        internal virtual void BeginExists()
        {
            Varpush.Sort();
            ColorRange = true;
        }

        internal void EnumTypeRefs()
        {
            if (!ColorRange)
                BeginExists();
        }

        /// <summary>
        /// Search the List for an object.
        /// </summary>
        /// <param name="IsFooBarred">Object to search. Object should be a descendent of <see cref="IconCache"/>.</param>
        /// <param name="PositionMode">The position of the object, or the position where it should be inserted if the
        /// object is not in the list.</param>
        /// <returns>True if the object was found, and false otherwise.</returns>
        internal bool GetReadPoint(T IsFooBarred, ref int PositionMode)
        {
            if (!ColorRange)
                BeginExists();
            // List.BinarySearch with a null comparer uses the default comparer of T, the same
            // ordering Sort() uses in BeginExists, so the list is sorted first whenever ColorRange
            // is false; searching an unsorted list would give a meaningless index.
            PositionMode = Varpush.BinarySearch(0, Varpush.Count, IsFooBarred, null);
            bool Result = PositionMode >= 0;

            // A negative BinarySearch result is the bitwise complement of the insertion point, so
            // ~PositionMode turns it into the index where the object would go. For example, -3
            // becomes 2.
            if (PositionMode < 0)
                PositionMode = ~PositionMode;
            return Result;
        }

        /// <summary>
        /// Allows to clone data for deeper copying.
        /// </summary>
        /// <param name="SubJoinQuery">Data to clone.</param>
        /// <param name="Evaluating">Object containing clone information.</param>
        /// <returns>The cloned data.</returns>
        protected virtual T IsInPartial(T SubJoinQuery, LeafModifier Evaluating)
        {
            return (T)IconCache.SwitchTo(SubJoinQuery, Evaluating);
        }

        /// <summary>
        /// Allows to merge another list with this one.
        /// </summary>
        /// <param name="ErrorUri">List to add.</param>
        /// <param name="Value4">Object containing parameters to clone.</param>
        internal virtual void ReplyWith(ActionJackson<T> ErrorUri, LeafModifier Value4)
        {
            // Merging a list into itself would add items while they are being iterated, so this
            // case is reported as an internal error.
            if (ErrorUri != null && ErrorUri.Varpush == Varpush)
                SepiaEffect.MediaBubbling3(XlsErr.ErrInternal);

            if (ErrorUri != null)
            {
                // The capacity is grown once up front so the loop below does not reallocate the
                // list repeatedly.
                Varpush.Capacity += ErrorUri.Polygons;
                ColorRange = false;
                for (int i = 0;  i< ErrorUri.Polygons; i++)
                {
                    // Each item is cloned through IsInPartial, so this list never shares item
                    // instances with ErrorUri.
                    T fo = IsInPartial(ErrorUri[i], Value4);

                    Varpush.Add(fo);
                    // The hook receives the new position in this list.
                    GetPoints7(fo, Polygons - 1);
                }
            }
        }

        /// <summary>
        /// Returns the size of the list in bytes.
        /// </summary>
        internal virtual long DateTimeLocal
        {
            get
            {
                // Sizes are summed in an int and then widened to long, so a very large total can
                // overflow before the conversion. Null entries are skipped.
                int s_Count = 0;
                for (int i = Polygons - 1; i >= 0; i--)
                {
                    T TempIConCache = Varpush[i];
                    if (TempIConCache != null)
                        s_Count += TempIConCache.AssertUnmap();
                }

                return s_Count;
            }
        }

        /// <summary>
        /// Size of all attached lists. Sizes returned in this function should not be all different, but they must have
        /// the same order of magnitude.
        /// </summary>
        internal virtual long Siblings
        {
            get
            {
                int s_Count = 0;
                for (int i = Polygons - 1; i >= 0; i--)
                {
                    T TempIConCache = Varpush[i];
                    if (TempIConCache != null)
                        s_Count += TempIConCache.AboutClicked();
                }

                return s_Count;
            }
        }

        public virtual void MakeJsonPost(RestfulService WasProcessed, XmlResponse IsCovariant, int OtherSub)
        {
            int n = Varpush.Count;

            for (int i = 0; i < n; i++)
            {
                T ts = Varpush[i];
                if (ts != null)
                {
                    ts.ProcessAllFor(WasProcessed, IsCovariant, OtherSub);
                }
            }
        }

        public virtual void TestGreenInfo(DefaultModel SmallThumbnail, int KeepDragging, LinearStraight HostFactories)
        {
            int n = Varpush.Count;

            for (int i = 0; i < n; i++)
            {
                T ts = Varpush[i];
                if (ts != null)
                    ts.GetCallee(SmallThumbnail, KeepDragging, HostFactories);
            }
        }
    }

    internal class BufferPool : Model8
    {
        internal BufferPool():base(10, new byte[0], null)
        {
        }

        internal BufferPool(int MaxTimeToLive, byte[] ProviderHelper, ReplDelegate TokenNotFound)
            : base(MaxTimeToLive, ProviderHelper, TokenNotFound)
        {
        }

        internal override void GetCallee(DefaultModel AppDomains, int MinLevel, LinearStraight SizeLimit)
        {
            base.GetCallee(AppDomains, MinLevel, SizeLimit);
            // The base output is written first, then TranslateFlag(10) is called, where 10 is the
            // same value the parameterless constructor passes to the base.
            AppDomains.TranslateFlag(10);
        }

    }

    internal abstract class _Source<T>: StubHandler where T: QValueList
    {
        /// <summary>
        ///  "How many Breaks can we have?"
        /// </summary>
        protected int MinConstraint;
        protected int SizeLimit;

        /// <summary>
        ///  True if the list is sorted.
        /// </summary>
        protected bool BlinkTimer;

        /// <summary>
        ///  List of objects.
        /// </summary>
        protected List<T> RequestId;

        public abstract void DateTimeTest(int NotBetween, int RouteIterator, int TheBool2, bool ModuleType);
        protected T InternalError = default(T);

         /// <summary>
        ///  To inherit from TList, we create an empty sorted list.
        ///  </summary>
        internal _Source(int Favorited)
        {
            MinConstraint = Favorited;
            BlinkTimer = false;
            RequestId = new List<T>();
        }

        /// <summary>
        /// Replaces a position in list. This position disappears. Use with caution.
        /// </summary>
        /// <param name="ResizeWithGrip">New object.</param>
        /// <param name="Venues">Position to replace.</param>
        protected void TestUpdateAll(T ResizeWithGrip, int Venues)
        {
            RequestId[Venues] = ResizeWithGrip;
            BlinkTimer = false;
        }

        /// <summary>
        /// Same as Put. Returns or sets a T at the given position.
        ///  </summary>
        /// <returns>The object at the given position.</returns>
        internal T this[int SecondsRunning]
        {
            get { return RequestId[SecondsRunning]; }
            set { TestUpdateAll(value, SecondsRunning); }
        }

        public QValueList GenerateHmac(int QuotedValue)
        {
            return RequestId[QuotedValue];
        }

        /// <summary>
        /// How many objects are on this list.
        /// </summary>
        public int NameConflict()
        {
            return RequestId.Count;
        }

        /// <summary>
        /// How many objects are on this list, up to the maximum allowed.
        /// </summary>
        public int SendMsgMessage()
        {
            // The count is clamped to MinConstraint, so writing never emits more entries than the
            // maximum.
            if (RequestId.Count >= MinConstraint)
                return MinConstraint;

            return RequestId.Count;
        }

        /// <summary>
        /// True if this list holds more objects than the maximum allowed.
        /// </summary>
        public bool AddBindings()
        {
            return RequestId.Count > MinConstraint;
        }

        internal void ToBigInt() {RequestId.Clear();}

        /// <summary>
        /// Sorts the List. descendents of this list should keep the list sorted while adding,
        /// this function is only there for safety.
        /// </summary>
        internal void NameContains()
        {
            RequestId.Sort();
            BlinkTimer = true;
        }

        /// <summary>
        /// Performs a binary search. Returns true if the number is found.
        /// The position is set to the found index, or to the index where the number would be inserted.
        /// </summary>
        internal bool Singularize(int UserErrorIcon, ref int FormatMessage)
        {
            if (!BlinkTimer)
                NameContains();

            // The search reuses the single InternalError instance as a probe and only sets its
            // AttemptedValue, so a subclass must assign InternalError before calling Singularize;
            // with the default(T) it starts with, this line dereferences null.
            InternalError.AttemptedValue = UserErrorIcon;
            // The null comparer means the default comparer of T decides the order, which matches
            // the RequestId.Sort() call in NameContains.
            FormatMessage = RequestId.BinarySearch(0, RequestId.Count, InternalError, null);

            bool Result = FormatMessage >= 0;
            if (FormatMessage < 0)
                FormatMessage = ~FormatMessage;
            return Result;
        }

        /// <summary>
        /// Writes the objects in the given span of the list.
        /// </summary>
        private void RecenterView(RestfulService TestStreamName, XmlResponse Address1, int PauseRequested, int HeaderFontSize)
        {
            if (HeaderFontSize > 0)
            {
                NameContains();

                int RecordLen = HeaderFontSize;
                // The record length is 2 bytes for the count plus IsDead bytes per entry. For
                // example, 3 entries with an IsDead of 6 give 2 + 18 = 20. Both values are cast to
                // ushort, so very large counts would wrap.
                TestStreamName.ComposeEmail((ushort)SizeLimit, (ushort)(2 + HeaderFontSize * QValueList.IsDead));
                TestStreamName.GetFromCache((ushort)RecordLen);

                // This writes HeaderFontSize entries starting at PauseRequested, so PauseRequested
                // + HeaderFontSize must not exceed the list count.
                for (int i = PauseRequested; i < PauseRequested + HeaderFontSize; i++)
                {
                    T e = RequestId[i];
                    TestStreamName.TestFindNulls(e.LoadType(), QValueList.IsDead);
                }
            }
        }

        protected virtual void VisitRuleSet(TXlsCellRange MethodFlags, ref int Member2, ref int IsIdentity)
        {
            NameContains();
            // The base implementation always reports a first row of -1 and leaves IsIdentity
            // unchanged (0 in callers), so HandleProvider writes nothing unless a subclass
            // overrides this.
            Member2 = -1;
        }

        internal static long ParseAndRun(int TestServer)
        {
            if (TestServer == 0)
                return 0;
            // This is 4 bytes of record header plus the 2 byte count, plus IsDead bytes per entry,
            // and it matches the length written in RecenterView. An empty list returns 0 because
            // nothing is written for it.
            return 6 + TestServer * QValueList.IsDead;
        }


        internal void TestIgnored(RestfulService IsIterator, XmlResponse InsertMode, TXlsCellRange CountChanging)
        {
            if (CountChanging == null)
            {
                ReadOffQueue(IsIterator, InsertMode);
                return;
            }

            HandleProvider(IsIterator, InsertMode, CountChanging);
        }

        internal void ReadOffQueue(RestfulService AppliesTo, XmlResponse HasGet)
        {
            // When there are more breaks than MinConstraint, an error is raised only if
            // ExpirationTime is set. Otherwise writing goes on, and SendMsgMessage caps the count
            // so the extra entries are dropped.
            if (NameConflict() > MinConstraint)
            {
                if (HasGet.ExpirationTime)
                    SepiaEffect.MediaBubbling3(XlsErr.ErrTooManyPageBreaks);
                if (FlexCelTrace.Enabled) FlexCelTrace.IsRedirectable(new TXlsTooManyPageBreaksError
                    (SepiaEffect.BogusReturn(XlsErr.ErrTooManyPageBreaks), AppliesTo.OrderedNodes));
            }
            RecenterView(AppliesTo, HasGet, 0, SendMsgMessage());
        }

        internal void HandleProvider(RestfulService RequestedScope, XmlResponse RemoteUrl, TXlsCellRange InnerContent)
        {
            int HeaderFontSize = 0;
            int FirstRow = 0;
            VisitRuleSet(InnerContent, ref FirstRow, ref HeaderFontSize);

            // This follows the same rule as ReadOffQueue, but for a range: when ExpirationTime is
            // set the error is raised, and otherwise the count is trimmed to MinConstraint here
            // because it comes from VisitRuleSet and not from SendMsgMessage.
            if (HeaderFontSize > MinConstraint)
            {
                if (RemoteUrl.ExpirationTime)
                    SepiaEffect.MediaBubbling3(XlsErr.ErrTooManyPageBreaks);
                else
                    HeaderFontSize = MinConstraint;
                if (FlexCelTrace.Enabled) FlexCelTrace.IsRedirectable(new TXlsTooManyPageBreaksError
                    (SepiaEffect.BogusReturn(XlsErr.ErrTooManyPageBreaks), RequestedScope.OrderedNodes));
            }
            RecenterView(RequestedScope, RemoteUrl, FirstRow, HeaderFontSize);
        }

        /// <summary>
        /// Estimates the size that will use this list at run-time.
        /// </summary>
        /// <param name="IsBsonMaxKey">If not null, it will calculate the record size required to write this list in the given range.
        /// This call is slower</param>
        internal long FindDetail(TXlsCellRange IsBsonMaxKey)
        {
            if (IsBsonMaxKey == null)
                return IsMaxima();
            else
                return GetFieldIndex(IsBsonMaxKey);
        }

        internal long IsMaxima()
        {
            return ParseAndRun(SendMsgMessage());
        }

        internal long GetFieldIndex(TXlsCellRange FastMod)
        {
            int HeaderFontSize = 0;
            int FirstRow = 0;
            VisitRuleSet(FastMod, ref FirstRow, ref HeaderFontSize);

            // The estimate applies the same trim as HandleProvider, so the size computed here
            // matches what is actually written.
            if (HeaderFontSize > MinConstraint)
            {
                HeaderFontSize = MinConstraint;
            }

            return ParseAndRun(HeaderFontSize);
        }
    }

    /// <summary>
    /// A list of AcmeResponses.
    /// </summary>
    internal class PdbSlot<T>where T: AcmeResponse
    {
        /// <summary>
        /// List of objects.
        /// </summary>
        protected List<T> ScriptPipeline;

        /// <summary>
        /// Set to 1 when the list is modified.
        /// </summary>
        internal int ShortInlineVar;

        /// <summary>
        /// To inherit from TList, we create an empty sorted list.
        /// </summary>
        internal PdbSlot()
        {
            ScriptPipeline = new List<T>();
        }

        /// <summary>
        /// Adds a new object.
        /// </summary>
        /// <param name="ToolbarIcon">Object to add.</param>
        internal void InvokeCancel(T ToolbarIcon)
        {
            // ShortInlineVar is set to 1 on every change, including the bulk updates below, and
            // nothing in this class resets it.
            ShortInlineVar = 1;
            ScriptPipeline.Add(ToolbarIcon);
        }

        /// <summary>
        /// Insert an object into list in order.
        /// </summary>
        /// <param name="RegisterText">index. It will became the new object index.</param>
        /// <param name="NextChar">Object.</param>
        internal void AsByteArray(int RegisterText, T NextChar)
        {
            ShortInlineVar = 1;
            ScriptPipeline.Insert(RegisterText, NextChar);
        }

        /// <summary>
        /// Replaces a position in list. This position disappears. Use with caution.
        /// </summary>
        /// <param name="PropertyNotSet">New object.</param>
        /// <param name="Conneg">Position to replace.</param>
        protected void AsAttachment(T PropertyNotSet, int Conneg)
        {
            ScriptPipeline[Conneg] = PropertyNotSet;
            ShortInlineVar = 1;
        }

        /// <summary>
        ///  Same as Put. Returns or sets an object at the given position.
        ///  </summary>
        /// <returns>The object at the given position.</returns>
        internal T this[int ModelBinders]
        {
            get { return ScriptPipeline[ModelBinders]; }
            set { AsAttachment(value, ModelBinders); }
        }

        /// <summary>
        /// Returns number of objects in the list.
        /// </summary>
        internal int OriginalString
        {
            get { return ScriptPipeline.Count; }
        }

        internal void EscapesQuotes()
        {
            ShortInlineVar = 1;
            ScriptPipeline.Clear();
        }

        /// <summary>
        /// Removes an object in the list.
        /// </summary>
        /// <param name="TitlebarHeight">Position to remove.</param>
        internal void AddResumePoint(int TitlebarHeight)
        {
            ShortInlineVar = 1;
            ScriptPipeline.RemoveAt(TitlebarHeight);
        }

        /// <summary>
        /// Allows to merge another list with this one.
        /// </summary>
        /// <param name="RelativeUrl">List to add.</param>
        /// <param name="AcceptEncoding">Object containing parameters to clone.</param>
        internal void FindConference(PdbSlot<T> RelativeUrl, LeafModifier AcceptEncoding)
        {
            // A list merged into itself is reported as an internal error, because the items being
            // added would also be the ones iterated.
            if (RelativeUrl.ScriptPipeline == ScriptPipeline)
                SepiaEffect.MediaBubbling3(XlsErr.ErrInternal);

            ShortInlineVar = 1;
            for (int i = 0; i < RelativeUrl.OriginalString; i++)
            {
                // Each source item is cloned by WriteToken and appended through InvokeCancel,
                // which also sets the modified flag.
                InvokeCancel((T)AcmeResponse.WriteToken(RelativeUrl[i], AcceptEncoding));
            }
        }

        internal void AsWriteAll(RestfulService BlogDate, XmlResponse IndentSize, TXlsCellRange ModifierToken)
        {
            if (ModifierToken == null)
            {
                PrintFloat(BlogDate, IndentSize);
                return;
            }

            TestBsonMaxKey(BlogDate, IndentSize, ModifierToken);
        }

        private void PrintFloat(RestfulService ReplaceMode, XmlResponse Signum)
        {
            int n = OriginalString;

            for (int i = 0; i < n; i++)
            {
                T es = this[i];
                es.GetObjectIndex(ReplaceMode, Signum);
            }
        }
        
        private void TestBsonMaxKey(RestfulService ToolWindow, XmlResponse Coffeescript, TXlsCellRange LineContent)
        {
            int n = OriginalString;

            for (int i = 0; i < n; i++)
            {
                T es = this[i];
                es.AssertType(ToolWindow, Coffeescript, LineContent);
            }
        }

        internal long JoinStrings(TXlsCellRange DeltaSinceLast)
        {
            // With no range, the sizes of all records are summed. With a range, each record
            // reports its size for that range only.
            if (DeltaSinceLast == null) {return SetQuery();}

            return FillDefaults(DeltaSinceLast);
        }

        private long SetQuery()
        {
            long Sum = 0;
            int n = OriginalString;

            for (int i = 0; i < n; i++)
            {
                T es = this[i];
                Sum += es.TestIfContext();
            }
            return Sum;
        }

        private long FillDefaults(TXlsCellRange ILStart)
        {
            long Sum = 0;
            int n = OriginalString;
            for (int i = 0; i < n; i++)
            {
                T es = this[i];
                Sum += es.FillProperty(ILStart);
            }

            return Sum;
        }

        internal void StopUsingMock(TXlsCellRange FillColor, int OtherMethods, int PaintBrushes, int SkipFinally, int BarValue2, TRangeCopyMode Stylesheet, TFlxInsertMode Formats, LeafModifier Value2fff)
        {
            ShortInlineVar = 1;
            int n = OriginalString;

            for (int i = 0; i < n; i++)
            {
                T es = this[i];
                es.TestDistinctId(FillColor, OtherMethods, PaintBrushes, SkipFinally, BarValue2, Stylesheet, Formats, Value2fff);
            }
        }

        internal void ReturnNode(TXlsCellRange SitePrecedence, int OrderType, int AppConfig, LeafModifier ReservedSeats)
        {
            ShortInlineVar = 1;
            int n = OriginalString;

            for (int i = 0; i < n; i++)
            {
                T es = this[i];
                es.RemapStandard(SitePrecedence, OrderType, AppConfig, ReservedSeats);
            }
        }

        internal void ValidateSecond(TXlsCellRange TcpPort, int UtcIssued, int SmallInteger, LeafModifier CurrentContext)
        {
            ShortInlineVar = 1;
            int n = OriginalString;

            for (int i = 0; i < n; i++)
            {
                T es = this[i];
                es.EvenPow(TcpPort, UtcIssued, SmallInteger, CurrentContext);
            }
        }

        internal void GenBodyCode(CodeWriter RunCommandFunc)
        {
            int n = OriginalString;

            for (int i = 0; i < n; i++)
            {
                T es = this[i];
                es.TestDivide(RunCommandFunc);
            }
        }
    }
}
