/*
 * Provides a chart-type sheet class (TheLoadMethod) and smaller types for its parts: an entry
 * record, a copyable settings holder, a list of MvxImage items indexed by Guid, and a string
 * record codec. TheLoadMethod writes its parts in a fixed order in TestBinaryRead, and GetPoints7
 * adds up the sizes reported by largely the same parts under the same null checks and the same
 * Rolling test. When pictures or images are inserted or removed, it also keeps a list of
 * Type1Point1 entries on the HttpBeginSend found by SeekRandomly. StopBuilder reads a
 * length-prefixed, flag-driven string from a Scanline cursor, writes it back into a byte array,
 * and reports the byte size it needs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Core;
using System.Drawing.Imaging;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Sheet class whose Engine is always TSheetType.Chart; its parts are cloned by DefaultQuery
    /// and serialized by TestBinaryRead.
    /// </summary>
    internal class TheLoadMethod:IndexStreams 
    {
        /// <summary>
        /// Receives the object taken from RootUsingScope.Value in PeekMessage, which then clears
        /// that value.
        /// </summary>
        internal MvxSetupState FieldMarshal;
        /// <summary>
        /// When true, TestBinaryRead and GetPoints7 skip both the Initialised entries and
        /// DotNet4List. Set by the first constructor and carried into copies by DoReplace and
        /// DefaultQuery.
        /// </summary>
        internal bool Rolling;
        /// <summary>
        /// Always created with a null argument in the first constructor; PeekMessage may later set
        /// its FakeDnsIpsEnv range.
        /// </summary>
        internal AddressOp CtIntersection;
        /// <summary>
        /// Passed to MongoDBRef.MatchMethod while writing and copied as is by DefaultQuery.
        /// </summary>
        internal int IdCounter;
        
        #region TTable

        /// <summary>
        /// Each of the optional parts in this region may stay null; the writer and the size sum
        /// skip any that are null.
        /// </summary>
        internal StringAuto NormalizePath;
        internal MongoRegex RBrace;
        internal Severity IoDispatcher;
        internal Sprite RPCByte;
        internal ThreeExtension PrevToken;
        internal EFunction Prepares2;
        internal GroupsSample TargetUri;

        #endregion

        #region Constructors

        /// <summary>
        /// The base class is given the remaining flags, the Guid and a false value. ModuleCompiled
        /// is kept as Rolling.
        /// </summary>
        public TheLoadMethod(OwinHttpWriter FromFormat, bool ModuleCompiled, bool BirthMonth, bool QueryOperators, Guid GlobalReadLock)
            : base(FromFormat, BirthMonth, QueryOperators, GlobalReadLock,false)
        {
            CtIntersection = new AddressOp(null);
            TargetUri = new GroupsSample();
            Rolling = ModuleCompiled;
        }

        /// <summary>
        /// Chains to the first constructor with two false flags, then stores IsMain in
        /// PreviewHeight before AddUrlAcl runs, so that call works on the stored value.
        /// </summary>
        public TheLoadMethod(OwinHttpWriter SecondId, bool IsSpecialCss, LeafMember IsMain, Guid IsLaunchingNew)
            : this(SecondId, IsSpecialCss, false, false, IsLaunchingNew)
        {
            PreviewHeight = IsMain;
            AddUrlAcl();
        }
        #endregion

        #region IndexStreams Members

        /// <summary>
        /// Copies made this way keep this instance's Rolling value, while the other flags come from
        /// the caller.
        /// </summary>
        protected override IndexStreams DoReplace(OwinHttpWriter GuidProperty, bool UrlData, bool WithException, Guid SelectedFolder)
        {
            return new TheLoadMethod(GuidProperty, Rolling, UrlData, WithException, SelectedFolder);
        }

        /// <summary>
        /// Fills a copy made by DoReplace. Each optional part goes through
        /// MvxSetupState.TestIndexOf with BigNumber, and the cast requires the result to keep its
        /// type. CtIntersection and TargetUri are copied by their own helpers.
        /// </summary>
        protected override void DefaultQuery(IndexStreams ImplClassName, FooLayout BigNumber, bool WriteSymbols)
        {
            TheLoadMethod Copy = (TheLoadMethod)ImplClassName;
            Copy.RBrace = (MongoRegex)MvxSetupState.TestIndexOf(RBrace, BigNumber);
            Copy.IoDispatcher = (Severity)MvxSetupState.TestIndexOf(IoDispatcher, BigNumber);
            Copy.NormalizePath = (StringAuto)MvxSetupState.TestIndexOf(NormalizePath, BigNumber);
            Copy.RPCByte = (Sprite)MvxSetupState.TestIndexOf(RPCByte, BigNumber);
            Copy.PrevToken = (ThreeExtension)MvxSetupState.TestIndexOf(PrevToken, BigNumber);
            Copy.Prepares2 = (EFunction)MvxSetupState.TestIndexOf(Prepares2, BigNumber);

            Copy.CtIntersection = CtIntersection.CanGoBack(BigNumber);
            Copy.TargetUri = CheckCount(TargetUri, BigNumber);

            Copy.Rolling = Rolling;
            Copy.IdCounter = IdCounter;
            Copy.FieldMarshal = (MvxSetupState)MvxSetupState.TestIndexOf(FieldMarshal, BigNumber);
        }


        internal override TSheetType Engine
        {
            get { return TSheetType.Chart; }
        }

        #endregion

        #region Write
        internal override void AddAttribute()
        {
            AddUrlAcl();
        }

        /// <summary>
        /// Runs TestFloor first. If EventUpdated.IndexerName equals BookmarkBase.Expired it is
        /// changed to BookmarkBase.AgeLabel, and finally CtIntersection.Rotate is called.
        /// </summary>
        protected void AddUrlAcl()
        {
            TestFloor();
            if (EventUpdated.IndexerName == BookmarkBase.Expired)
            {
                EventUpdated.IndexerName = BookmarkBase.AgeLabel;
            }
            CtIntersection.Rotate();
        }
        /// <summary>
        /// Throws XlsErr.ErrSectionNotLoaded unless both RequiredList and RootUsingScope are set:
        /// RequiredList is written first and RootUsingScope last. The order of the steps between
        /// them is the output order, and GetPoints7 mirrors it to compute sizes.
        /// </summary>
        internal void TestBinaryRead(ExistsCommand Inches, FubuRuntime ResponseStatus, TXlsCellRange Symmetry)
        {
            if (RequiredList == null || RootUsingScope == null)
                XlsMessages.ThrowException(XlsErr.ErrSectionNotLoaded);

            RequiredList.Download(Inches, ResponseStatus, 0);

            if (OneToMany.FindNews.ContentType != null)
                OneToMany.FindNews.ContentType.Download(Inches, ResponseStatus, 0);

            if (Discriminator != null)
                Discriminator.Download(Inches, ResponseStatus, 0);

            Lexical.UpdateLevels(Inches, ResponseStatus, 0);

            OffsetPattern.SetStatus(Inches, ResponseStatus);

            if (NormalizePath != null)
                NormalizePath.Download(Inches, ResponseStatus, 0);

            EventUpdated.GrabChunk(Inches, ResponseStatus, Guid.Empty);

            if (IsAnonymous != null)
                IsAnonymous.Download(Inches, ResponseStatus, 0);

            if (RBrace != null)
                RBrace.Download(Inches, ResponseStatus, 0);

            MustInherit.SubClassesAre(Inches, ResponseStatus);
            if (IoDispatcher != null)
                IoDispatcher.Download(Inches, ResponseStatus, 0);

            if (RPCByte != null)
                RPCByte.Download(Inches, ResponseStatus, 0);

            if (PrevToken != null)
                PrevToken.Download(Inches, ResponseStatus, 0);

            if (Prepares2 != null)
                Prepares2.Download(Inches, ResponseStatus, 0);

            AccountWrite.SetStatus(Inches, ResponseStatus);

            MongoDBRef.MatchMethod(Inches, IdCounter);

            PreviewHeight.CreateFromType(Inches, ResponseStatus);

            CtIntersection.TestTDelegate(Inches, ResponseStatus);

            // Symmetry is used only here, through DotNet4List. It is null when the call comes
            // through WriteToCache.
            if (!Rolling)
            {
                for (int i = 0; i < Initialised.Length; i++)
                    Initialised[i].ParseDocument(Inches, ResponseStatus, false);
                DotNet4List.SetOwnerThread(Inches, ResponseStatus, Symmetry);
            }

            if (TimeoutState != null)
                TimeoutState.Download(Inches, ResponseStatus, 0);

            TargetUri.UpdateLevels(Inches, ResponseStatus, 0);

            IdName.UpdateLevels(Inches, ResponseStatus, 0);
            Resolving.UpdateLevels(Inches, ResponseStatus, 0);
            ShiftMask.UpdateLevels(Inches, ResponseStatus, 0);
            
            RootUsingScope.Download(Inches, ResponseStatus, 0);
        }

        /// <summary>
        /// Writes with no cell range by passing null to TestBinaryRead.
        /// </summary>
        internal override void WriteToCache(ExistsCommand Favorited, FubuRuntime LogOnProvider)
        {
            TestBinaryRead(Favorited, LogOnProvider, null);
        }

        /// <summary>
        /// NamespaceCount is not used; only the range reaches TestBinaryRead.
        /// </summary>
        internal override void PrimInterface(ExistsCommand ResponseNonce, FubuRuntime NotNullTwo, int NamespaceCount, TXlsCellRange SendFailureIn)
        {
            TestBinaryRead(ResponseNonce, NotNullTwo, SendFailureIn);
        }

        #endregion

        #region Read

        /// <summary>
        /// Intentionally empty override: nothing happens here for this sheet type.
        /// </summary>
        internal override void ValidIfTrue(OAuthWorkflow Scores, AddressType WelcomeAboard)
        {
        }


        /// <summary>
        /// Adds up the byte counts of the parts, using the same null checks and the same Rolling
        /// test as TestBinaryRead. ListItemText only affects the DotNet4List count. When one method
        /// gains or loses a part, the other usually needs the same change.
        /// </summary>
        protected override long GetPoints7(TXlsCellRange ListItemText)
        {
            long DeferTest = 0;

            if (OneToMany.FindNews.ContentType != null)
                DeferTest += OneToMany.FindNews.ContentType.SimplePInvoke();

            if (Discriminator != null)
                DeferTest += Discriminator.SimplePInvoke();

            DeferTest += Lexical.DefaultAnswer;

            DeferTest += OffsetPattern.VerifyErrorUri(OneToMany.ModifierType);

            if (NormalizePath != null)
                DeferTest += NormalizePath.SimplePInvoke();

            DeferTest += EventUpdated.OnFirstStart();

            if (IsAnonymous != null)
                DeferTest += IsAnonymous.SimplePInvoke();

            if (RBrace != null)
                DeferTest += RBrace.SimplePInvoke();

            DeferTest += MustInherit.WithConversion();

            if (IoDispatcher != null)
                DeferTest += IoDispatcher.SimplePInvoke();

            if (RPCByte != null)
                DeferTest += RPCByte.SimplePInvoke();

            if (PrevToken != null)
                DeferTest += PrevToken.SimplePInvoke();

            if (Prepares2 != null)
                DeferTest += Prepares2.SimplePInvoke();

            DeferTest += AccountWrite.VerifyErrorUri(OneToMany.ModifierType);

            DeferTest += GenericImpl.WriteIndent();

            DeferTest += PreviewHeight.SeqToTypeArray();

            DeferTest += CtIntersection.TestObjectId();

            if (!Rolling)
            {
                for (int i = 0; i < Initialised.Length; i++)
                    DeferTest += Initialised[i].SerializeInto(false);
                DeferTest += DotNet4List.ToSnakeCase(ListItemText);
            }

            if (TimeoutState != null)
                DeferTest += TimeoutState.SimplePInvoke();

            DeferTest += TargetUri.DefaultAnswer;

            DeferTest += IdName.DefaultAnswer;
            DeferTest += Resolving.DefaultAnswer;
            DeferTest += ShiftMask.DefaultAnswer;

            return DeferTest;
        }

        
        internal override void PeekMessage(TwoFactorInput IsMethodOwned, SimpleJob1 OptionType)
        {
            // The base call has to run first; the steps after it read RootUsingScope and
            // TheThirdChain.
            base.PeekMessage(IsMethodOwned, OptionType);
            
            if (RootUsingScope.Value != null)
            {
                // The value is moved rather than shared: RootUsingScope.Value is set to null once
                // FieldMarshal holds it.
                FieldMarshal = RootUsingScope.Value;
                RootUsingScope.Value = null;
            }

            if (TheThirdChain != null)
            {
                // Builds the range from four TheThirdChain values. The third and fourth are
                // reduced by one, and the first and third are cast to int.
                CtIntersection.FakeDnsIpsEnv = new TXlsCellRange((int)TheThirdChain.TestTrue(), TheThirdChain.UrlForNew(), (int)TheThirdChain.AddHeader() - 1,
                    TheThirdChain.TabEscape() - 1);
            }
        }

        /// <summary>
        /// Fixed at 1 for this class.
        /// </summary>
        internal override int TheBool2 
		{
			get { return 1; }
		}
		

        internal HttpBeginSend ShrinkCapacity()
        {
            return PreviewHeight.SessionParam();
        }
        
        internal override void EscapingQuotes(ExcelFile OhlohUser, int IsLiteral, TShapeProperties CacheKey, GenClass NewReference)
        {
            // The target entry list comes from this sheet or, if that gives none, from the sheet
            // at index 0. With a target, a new Type1Point1 is made and its CtDifference is passed
            // to the base method. Without a target, AccountWrite.SourceContext.StatsSelector is
            // passed.
            HttpBeginSend ShadowHostName = SeekRandomly();
            Type1Point1 SqlDropModule = ShadowHostName == null ? null : new Type1Point1();

            GenClass ConvertResult = ShadowHostName == null ? AccountWrite.SourceContext.StatsSelector : SqlDropModule.CtDifference;

            base.EscapingQuotes(OhlohUser, IsLiteral, CacheKey, ConvertResult);
            // Runs after the base call, using the anchor from CacheKey; it does nothing when no
            // target was found.
            ToHumanCase(CacheKey.Anchor, ShadowHostName, SqlDropModule);
        }

        /// <summary>
        /// Adds one Type1Point1 to PreviousChar.CatchUpError and creates that list the first time.
        /// Each anchor coordinate is divided by 4000 as a double, so Col1 = 2000 gives DocKey = 0.5
        /// and Row2 = 6000 gives SlotAttribute = 1.5. CtDifference is then set to StatsSelector
        /// whatever value was passed to the base call.
        /// </summary>
        private void ToHumanCase(TClientAnchor InputItems, HttpBeginSend PreviousChar, Type1Point1 Instagram)
        {
            // Callers pass a null Instagram exactly when PreviousChar is null, so this return also
            // keeps the null Instagram from being used.
            if (PreviousChar == null)
                return;

            if (PreviousChar.CatchUpError == null)
                PreviousChar.CatchUpError = new MdbWriter();
            
            Instagram.SecondToFirst = false; 
            Instagram.DocKey = InputItems.Col1 / 4000d;
            Instagram.NoWatiN = InputItems.Row1 / 4000d;
            Instagram.MetaReadRoles = InputItems.Col2 / 4000d;
            Instagram.SlotAttribute = InputItems.Row2 / 4000d;
            Instagram.CtDifference = AccountWrite.SourceContext.StatsSelector;

            PreviousChar.CatchUpError.Add(Instagram);
        }

        /// <summary>
        /// Tries this sheet's own ShrinkCapacity first. Only when that is null and
        /// AccountWrite.OnExpression is at least 1 does it ask for the sheet at index 0 with an
        /// empty name. The result may still be null.
        /// </summary>
        private HttpBeginSend SeekRandomly()
        {
            HttpBeginSend ShadowHostName = ShrinkCapacity();
            if (ShadowHostName == null && AccountWrite.OnExpression >= 1)
            {
                TheLoadMethod FileParent = AccountWrite.IsAmbiguous(0, String.Empty);
                if (FileParent != null)
                    ShadowHostName = FileParent.ShrinkCapacity();
            }

            return ShadowHostName;
        }

        internal override void TestStringCtor(ExcelFile DateTime1, byte[] SourceProjects, TXlsImgType CausesDirty, TBaseImageProperties ShowRoot, bool IssuedUtc, string ReplaceMode, int BuiltinTypes, GenClass TimeLocked, bool Translator, TJpegOrientation FalseBool, TSVGBlip IsObjectId)
        {
            HttpBeginSend ShadowHostName = SeekRandomly();
            Type1Point1 SqlDropModule = ShadowHostName == null ? null : new Type1Point1();

            GenClass ConvertResult = ShadowHostName == null ? AccountWrite.SourceContext.StatsSelector : SqlDropModule.CtDifference;

            // Same pattern as EscapingQuotes: the value passed on depends on whether a target
            // entry list exists.
            base.TestStringCtor(DateTime1, SourceProjects, CausesDirty, ShowRoot, IssuedUtc, ReplaceMode, BuiltinTypes,
			ConvertResult, Translator, FalseBool, IsObjectId);

            // An entry is added only when IssuedUtc is false and ShowRoot is a TImageProperties;
            // other property types add nothing.
            if (!IssuedUtc)
            {
                TImageProperties IsPartial = ShowRoot as TImageProperties;
                if (IsPartial != null)
                {
                    TClientAnchor InputItems = IsPartial.Anchor;
                    ToHumanCase(InputItems, ShadowHostName, SqlDropModule);
                }
            }
        }

        /// <summary>
        /// Removes the matching entry from the target's list before the base method runs. The index
        /// comes from AccountWrite.CtorNullMember with a final true, and it is used only if it lies
        /// within the list's current count.
        /// </summary>
        internal override void ParseValuePair(int GitCommitId, bool TokenAccessKey, string SourceColumn)
        {
            HttpBeginSend ShadowHostName = SeekRandomly();
            if (ShadowHostName != null && ShadowHostName.CatchUpError != null)
            {
                int BackObject = AccountWrite.CtorNullMember(GitCommitId, TokenAccessKey, SourceColumn,true);
                // A negative index or one past the end leaves the list unchanged, so a missing
                // match is harmless.
                if (BackObject >= 0 && BackObject < ShadowHostName.CatchUpError.Count)
                    ShadowHostName.CatchUpError.RemoveAt(BackObject);
            }

            base.ParseValuePair(GitCommitId, TokenAccessKey, SourceColumn);
        }

         /// <summary>
         /// Unlike ParseValuePair, the index lookup runs even when no target list exists, passing
         /// true, an empty string and false.
         /// </summary>
         internal override void ForWriter(int SetIsSpecified)
        {
            HttpBeginSend ShadowHostName = SeekRandomly();
            int BackObject = AccountWrite.CtorNullMember(SetIsSpecified, true, String.Empty, false);
            if (ShadowHostName != null && ShadowHostName.CatchUpError != null && BackObject >= 0 && BackObject < ShadowHostName.CatchUpError.Count)
                ShadowHostName.CatchUpError.RemoveAt(BackObject);

            base.ForWriter(SetIsSpecified);
        }

        /// <summary>
        /// Same removal as ForWriter, except the lookup uses CommitStamp in place of an empty
        /// string.
        /// </summary>
        internal override void CreateModel(int AsDouble, string CommitStamp)
        {
            HttpBeginSend ShadowHostName = SeekRandomly();
            int BackObject = AccountWrite.CtorNullMember(AsDouble, true, CommitStamp, false);
            if (ShadowHostName != null && ShadowHostName.CatchUpError != null && BackObject >= 0 && BackObject < ShadowHostName.CatchUpError.Count)
                ShadowHostName.CatchUpError.RemoveAt(BackObject);

            base.CreateModel(AsDouble, CommitStamp);
        }
        #endregion
        /// <summary>
        /// Forwards to PreviewHeight.PInvoke.
        /// </summary>
        internal void CloseBlock()
        {
            PreviewHeight.PInvoke();
        }

    }

    /// <summary>
    /// Entry record. Expiration is the only part written and sized without a null check, so it has
    /// to be created, for example through AddSubscriber, before ParseDocument or SerializeInto
    /// runs.
    /// </summary>
    internal class AttrSlotSym
    {
        internal TypeSearchMode Expiration;
        internal JsonFormatter DeltaLineEnd;
        internal DateTimeHelper InvalidHandle;

        internal WriterNode LuisResultKey;
        internal BasisSet DetermineMode;
        /// <summary>
        /// Copied as is by GetAwaiter; nothing else here reads it.
        /// </summary>
        internal bool Digested;

        internal AudienceScope StatsComputed;


        public AttrSlotSym()
        {
            DetermineMode = new BasisSet();
        }

        /// <summary>
        /// Returns a new record. The four optional parts go through TestIndexOf, while
        /// DetermineMode and StatsComputed are copied through their own static helpers.
        /// </summary>
        public AttrSlotSym GetAwaiter(FooLayout RunningVersion)
        {
            return new AttrSlotSym()
            {
                Expiration = (TypeSearchMode)MvxSetupState.TestIndexOf(Expiration, RunningVersion),
                DeltaLineEnd = (JsonFormatter)MvxSetupState.TestIndexOf(DeltaLineEnd, RunningVersion),
                InvalidHandle = (DateTimeHelper)MvxSetupState.TestIndexOf(InvalidHandle, RunningVersion),
                LuisResultKey = (WriterNode)MvxSetupState.TestIndexOf(LuisResultKey, RunningVersion),
                DetermineMode = BasisSet.FontLoader(DetermineMode),
                Digested = Digested,
                StatsComputed = AudienceScope.ObjectEquals(StatsComputed)
            };
        }

        /// <summary>
        /// Writes Expiration, then DeltaLineEnd and InvalidHandle only when ContentMD5 is false,
        /// then LuisResultKey, and last DetermineMode, which is given this record.
        /// </summary>
        internal void ParseDocument(ExistsCommand ReplyEmails, FubuRuntime Evening, bool ContentMD5)
        {
            Expiration.Download(ReplyEmails, Evening, 0);

            if (!ContentMD5)
            {
                if (DeltaLineEnd != null) DeltaLineEnd.Download(ReplyEmails, Evening, 0);
                if (InvalidHandle != null) InvalidHandle.Download(ReplyEmails, Evening, 0);
            }
            if (LuisResultKey != null) LuisResultKey.Download(ReplyEmails, Evening, 0);
            
            DetermineMode.NewDictionary(ReplyEmails, Evening, this);
        }

        /// <summary>
        /// Gives the byte size that ParseDocument writes with the same flag. RelativePath set to
        /// true drops the DeltaLineEnd and InvalidHandle sizes, just as ContentMD5 drops their
        /// writes.
        /// </summary>
        internal int SerializeInto(bool RelativePath)
        {
            int Includes = (DeltaLineEnd != null ? DeltaLineEnd.SimplePInvoke() : 0) + (InvalidHandle != null ? InvalidHandle.SimplePInvoke() : 0);
            if (RelativePath) Includes = 0;

            return Expiration.SimplePInvoke() + Includes + (LuisResultKey != null ? LuisResultKey.SimplePInvoke() : 0) + (int)DetermineMode.UpdateJobData(this);
        }

		/// <summary>
		/// Creates Expiration only if it is missing, with a flag that is true only for chart
		/// sheets; an existing value is kept.
		/// </summary>
		internal void AddSubscriber(TSheetType IsRejected)
		{
			if (Expiration == null) Expiration = new TypeSearchMode(IsRejected == TSheetType.Chart);
		}


        /// <summary>
        /// Calls ActiveFormTest on Expiration and, when set, LuisResultKey, both with 0 as the
        /// middle argument.
        /// </summary>
        internal void HandleWShown(OAuthWorkflow HttpConflict, AddressType BucketColumn)
		{
			Expiration.ActiveFormTest(HttpConflict, 0, BucketColumn);
			if(LuisResultKey != null) LuisResultKey.ActiveFormTest(HttpConflict, 0, BucketColumn);
		}

        /// <summary>
        /// Copies only the two references, so both records then use the same Expiration and
        /// LuisResultKey objects; the other fields are left as they are.
        /// </summary>
        internal void GetAttribute(AttrSlotSym IsCaptured)
        {
            Expiration = IsCaptured.Expiration;
            LuisResultKey = IsCaptured.LuisResultKey;
        }

        /// <summary>
        /// StatsComputed is passed by ref, so IsElement may replace it.
        /// </summary>
        internal void UpdateWiki(XmlBamlReader ConnectionPool)
        {
            AudienceScope.IsElement(ref StatsComputed, ConnectionPool);
        }
    }

    internal class ThreeSettings
    {
        public readonly List<Tracer> BackwardReader = new List<Tracer>();
        public SomeSettings ResponseID;

        public TXlsCellRange FRAMEDATA;
        public AudienceScope Md5Mismatch;

        /// <summary>
        /// Builds a copy shifted by ItemLayouts rows and Departures columns. For a range with Top 3
        /// and Left 2, IsSymbolFont(5, 1) calls Offset(8, 3). Each Tracer is copied with
        /// CloseSocket, and ResponseID is copied only when set.
        /// </summary>
        public ThreeSettings IsSymbolFont(int ItemLayouts, int Departures)
        {
            ThreeSettings New = new ThreeSettings();
            // The cast lets a null range be compared directly and skipped, so the copy's FRAMEDATA
            // stays null.
            if (FRAMEDATA != (TXlsCellRange)null)
            	New.FRAMEDATA = FRAMEDATA.Offset(FRAMEDATA.Top + ItemLayouts, FRAMEDATA.Left + Departures);
            for (int i = 0; i < BackwardReader.Count; i++)
            {
                New.BackwardReader.Add(BackwardReader[i].CloseSocket());
            }
            if (ResponseID != null) New.ResponseID = ResponseID.WriteSchema();
            
            New.Md5Mismatch = AudienceScope.ObjectEquals(Md5Mismatch);

            return New;
        }
    }
    

    /// <summary>
    /// Keeps MvxImage items in insertion order and also by the Guid from their Thistype.Replies.
    /// Two items with the same Guid both stay in the list, but the dictionary keeps only the later
    /// one.
    /// </summary>
    internal class RoleIds
    {
        private readonly List<MvxImage> TopicPrompt;
        private readonly Dictionary<Guid, MvxImage> SpacesPath;


        internal RoleIds()
        {
            TopicPrompt = new List<MvxImage>();
            SpacesPath = new Dictionary<Guid, MvxImage>();
        }

        /// <summary>
        /// Deep copy. Each dictionary entry points at the copied item, not at the original, so
        /// lookups on the copy return copies.
        /// </summary>
        internal RoleIds RaiseChanged(FooLayout IsLocalHoliday)
        {
            RoleIds ClassImplementations = new RoleIds();

            for (int i = 0; i < TopicPrompt.Count; i++)
            {
                ClassImplementations.TopicPrompt.Add(TopicPrompt[i].SafeToString(IsLocalHoliday));
                ClassImplementations.SpacesPath[TopicPrompt[i].Thistype.Replies] = ClassImplementations.TopicPrompt[i];
            }
            return ClassImplementations;
        }


        /// <summary>
        /// Writes every item in list order with the same range.
        /// </summary>
        internal void SetOwnerThread(ExistsCommand PreviousUrl, FubuRuntime SourceFooValue, TXlsCellRange Counter9)
        {
            for (int i = 0; i < TopicPrompt.Count; i++)
                TopicPrompt[i].DistinctBy(PreviousUrl, SourceFooValue, Counter9);
        }


        /// <summary>
        /// Sums each item's Support size in an int and returns it widened to long.
        /// </summary>
        internal long ToSnakeCase(TXlsCellRange WholeWords)
        {
            int MapSlot = 0;
            for (int i = 0; i < TopicPrompt.Count; i++)
                MapSlot += TopicPrompt[i].Support(WholeWords);
            return MapSlot;
        }

        /// <summary>
        /// Lookup by Guid only; IsInternal is null when the key is missing.
        /// </summary>
        internal bool MakeService(Guid VisibleObjects, out MvxImage IsInternal)
        {
            return SpacesPath.TryGetValue(VisibleObjects, out IsInternal);
        }

        /// <summary>
        /// Makes a new item for DroppedDups and adds it to both collections. An earlier item with
        /// the same Replies Guid stays in the list but is no longer reachable by Guid.
        /// </summary>
        internal MvxImage ClearMessages(NameSnippet DroppedDups)
        {
            MvxImage k = new MvxImage(DroppedDups);
            TopicPrompt.Add(k);
            SpacesPath[DroppedDups.Replies] = k;
            return k;
        }
    }

    internal class MvxImage
    {
        internal NameSnippet Thistype;
        internal BasisSet RecursionDepth;
        internal Resizer HashCodeMethod;
        internal FakeBehavior SignInPrompt;
        internal DialogTrace MatchRegex;
        internal TcpSendService CustomPath;

        /// <summary>
        /// Every part except Thistype starts as a new empty object, so the writer and the size sum
        /// need no null checks.
        /// </summary>
        public MvxImage(NameSnippet InputBuilders)
        {
            Thistype = InputBuilders;
            RecursionDepth = new BasisSet();
            HashCodeMethod = new Resizer();
            SignInPrompt = new FakeBehavior();
            MatchRegex = new DialogTrace();
            CustomPath = new TcpSendService();
        }

        /// <summary>
        /// Thistype goes through TestIndexOf. HashCodeMethod and SignInPrompt copy into the new
        /// item's already created objects, and the other parts are replaced.
        /// </summary>
        internal MvxImage SafeToString(FooLayout Attendance)
        {
            MvxImage t = new MvxImage((NameSnippet)MvxSetupState.TestIndexOf(Thistype, Attendance));
            t.RecursionDepth = BasisSet.FontLoader(RecursionDepth);
            t.HashCodeMethod.ConvertToType(HashCodeMethod);
            t.SignInPrompt.BeginInvoke(SignInPrompt);
            t.MatchRegex = MatchRegex.TestFileDoes(Attendance);
            t.CustomPath = CustomPath.TestNoId(Attendance);
            return t;
        }

        /// <summary>
        /// Writes the parts in the same order that Support sums them; NodeLocation comes last and
        /// takes only the writer.
        /// </summary>
        internal void DistinctBy(ExistsCommand IsLoaded, FubuRuntime ReportedError, TXlsCellRange FastMod)
        {
            Thistype.Download(IsLoaded, ReportedError, 0);
            RecursionDepth.NewDictionary(IsLoaded, ReportedError, null);
            HashCodeMethod.ConvertLambda(IsLoaded, ReportedError, FastMod);
            SignInPrompt.ConvertLambda(IsLoaded, ReportedError, FastMod);
            MatchRegex.GrabChunk(IsLoaded, ReportedError, Thistype.Replies);
            CustomPath.SelectNode(IsLoaded, ReportedError);
            NodeLocation.GetUndoStack(IsLoaded);
        }

        /// <summary>
        /// Each term is the size of one write in DistinctBy, in the same order.
        /// </summary>
        internal int Support(TXlsCellRange ModulesFolder)
        {
            return Thistype.SimplePInvoke()
                + (int)RecursionDepth.UpdateJobData(null)
                + (int)HashCodeMethod.Trivial(ModulesFolder)
                + (int)SignInPrompt.Trivial(ModulesFolder)
                + MatchRegex.OnFirstStart()
                + CustomPath.GetRevert()
                + NodeLocation.GetOrder();
        }
    }

    /// <summary>
    /// String record. BuildinPeoples holds the flags: bit 1 selects two bytes per character, bit 4
    /// marks trailing extra data, and bit 8 marks run data.
    /// </summary>
    internal class StopBuilder
    {
        /// <summary>
        /// Its numeric value is used as the byte width of the length field, when reading and in
        /// ReadIdent.
        /// </summary>
        private readonly JsonToken OptionPages;
        internal readonly byte BuildinPeoples;
        internal readonly string Inline;
        /// <summary>
        /// Run bytes, four per run; null when flag bit 8 is clear.
        /// </summary>
        internal readonly byte[] KillCursors;
        /// <summary>
        /// Extra trailing bytes; null when flag bit 4 is clear.
        /// </summary>
        internal readonly byte[] FalseValue;
        /// <summary>
        /// Hash of Inline, stored once so GetHashCode does not hash the text again.
        /// </summary>
        private readonly int OutStr;

        /// <summary>
        /// Reads from the Bodies/SelectLambda cursor in this order: length, flags byte, optional
        /// run count, optional extra-data length, characters, run bytes, extra data. Both ref
        /// arguments are advanced by the reads.
        /// </summary>
        internal StopBuilder(JsonToken Mimetypes, ref Scanline Bodies, ref int SelectLambda)
        {
            OptionPages = Mimetypes;

            byte[] LenBuff = new byte[(int)OptionPages];
            int Len = 0;

            RemoveAssembly.ContainsValue(ref Bodies, ref SelectLambda, LenBuff);
            // CmapLength uses a one-byte length; any other kind reads a 16-bit length from the
            // start of the buffer.
            if (OptionPages == JsonToken.CmapLength)
                Len = LenBuff[0];
            else
                Len = BitConverter.ToUInt16(LenBuff, 0);

            // When the record ends right after a zero length, there is no flags byte.
            // BuildinPeoples stays 0 and both byte arrays stay null.
            if (Len == 0 && Bodies.Value == null && SelectLambda == Bodies.IsEmbeded)
            {
                Inline = string.Empty;
                OutStr = Inline.GetHashCode();
                return;
            }

            byte[] HandleResult = new byte[1];
            RemoveAssembly.ContainsValue(ref Bodies, ref SelectLambda, HandleResult);
            BuildinPeoples = HandleResult[0];

            if (RememberMeText)
            {
                byte[] PointPolygon = new byte[2];
                RemoveAssembly.ContainsValue(ref Bodies, ref SelectLambda, PointPolygon);
                // The 16-bit value is a run count, and each run takes 4 bytes, so a count of 3
                // gives a 12-byte array.
                KillCursors = new byte[4 * BitConverter.ToUInt16(PointPolygon, 0)];
            }
            else
            {
                KillCursors = null;
            }

            int ExtLen = 0;
            if (EntireSurface)
            {
                byte[] CalcTopicKey = new byte[4];
                RemoveAssembly.ContainsValue(ref Bodies, ref SelectLambda, CalcTopicKey);
                ExtLen = StringPair.StubFile(CalcTopicKey, 0);
                // The length is read as a signed value, and a negative one is treated as a bad
                // record.
                if (ExtLen < 0)
                    XlsMessages.ThrowException(XlsErr.ErrInvalidStringRecord);
            }

            StringBuilder Fonts = new StringBuilder(Len);
            // Reads Len characters into Fonts. It receives the flags both by value and by ref, so
            // BuildinPeoples may be changed by the call.
            UshortParser.TestCreation(ref Bodies, ref SelectLambda, Fonts, BuildinPeoples, ref BuildinPeoples, Len);
            Inline = Fonts.ToString();
            
            if(KillCursors != null) RemoveAssembly.ContainsValue(ref Bodies, ref SelectLambda, KillCursors);
            if (EntireSurface)
                FalseValue = ReadExtData(ref Bodies, ref SelectLambda, ExtLen);
            else
                FalseValue = null;

            OutStr = Inline.GetHashCode();
        }

        /// <summary>
        /// Reads Len bytes in one piece when Len is at most 8192. Larger lengths are read in
        /// 8192-byte chunks: 20000 becomes 8192, 8192 and then 3616 bytes. Only the last, shorter
        /// chunk gets a new buffer of its exact size.
        /// </summary>
        private static byte[] ReadExtData(ref Scanline Bodies, ref int SelectLambda, int Len)
        {
            const int ChunkSize = 8192;
            if (Len <= ChunkSize)
            {
                byte[] Result = new byte[Len];
                RemoveAssembly.ContainsValue(ref Bodies, ref SelectLambda, Result);
                return Result;
            }

            using (MemoryStream Ms = new MemoryStream())
            {
                byte[] Chunk = new byte[ChunkSize];
                int Remaining = Len;
                while (Remaining > 0)
                {
                    int n = Math.Min(Remaining, ChunkSize);
                    if (n != Chunk.Length) Chunk = new byte[n];
                    RemoveAssembly.ContainsValue(ref Bodies, ref SelectLambda, Chunk);
                    Ms.Write(Chunk, 0, n);
                    Remaining -= n;
                }
                return Ms.ToArray();
            }
        }

        /// <summary>
        /// Builds a record from text. A one-byte length field cannot hold more than 255 characters,
        /// so longer text throws for CmapLength.
        /// </summary>
        internal StopBuilder(JsonToken BuilderStack, string DefaultTitle, TRTFRun[] LuisServiceIds, bool RewriteHtml)
        {
            OptionPages = BuilderStack;
            if (OptionPages == JsonToken.CmapLength && DefaultTitle.Length > 255)
                XlsMessages.ThrowException(XlsErr.ErrInvalidStringRecord);

            BuildinPeoples = 0;
            // Two-byte characters are chosen when RewriteHtml is true or when
            // UshortParser.SpreadSregToAX accepts the text.
            if (RewriteHtml || UshortParser.SpreadSregToAX(DefaultTitle)) BuildinPeoples = 1;
            if (LuisServiceIds != null && LuisServiceIds.Length > 0)
            {
                // A non-empty run array sets bit 8; bit 4 is never set here, because FalseValue is
                // always null for this constructor.
                BuildinPeoples |= 8;
                KillCursors = TRTFRun.ToByteArray(LuisServiceIds);
            }
            else
            {
                KillCursors = null;
            }

            FalseValue = null;
            Inline = DefaultTitle;
            OutStr = Inline.GetHashCode();
        }

        /// <summary>
        /// Based only on Inline. Records that are Equal have the same text, so their hashes match.
        /// </summary>
        public override int GetHashCode()
        {
            return OutStr;
        }

        /// <summary>
        /// Equal when flags and text match and both byte arrays match as judged by
        /// StringPair.TestAddRange.
        /// </summary>
        public override bool Equals(object IfMatch)
        {
            StopBuilder FieldData = IfMatch as StopBuilder;
            if (FieldData == null) return false;

            return FieldData.BuildinPeoples == BuildinPeoples && FieldData.Inline == Inline &&
                StringPair.TestAddRange(FieldData.KillCursors, KillCursors) && StringPair.TestAddRange(FieldData.FalseValue, FalseValue);
        }

        /// <summary>
        /// Subtraction binds tighter than &amp;, so this tests the mask 4.
        /// </summary>
        internal bool EntireSurface { get { return (BuildinPeoples & 8 - 4) == 8 - 4; } }
        /// <summary>
        /// Shift binds tighter than &amp;, so this tests the mask 8.
        /// </summary>
        internal bool RememberMeText { get { return (BuildinPeoples & 1 << 3) == 1 << 3; } }
        /// <summary>
        /// Bytes per character: 1 when bit 1 is clear, 2 when it is set.
        /// </summary>
        internal int CopyId { get { return ((BuildinPeoples & 1) == 0) ? 1 : 2; } }
        
        /// <summary>
        /// Total size written with the length prefix: length field, one flags byte, the characters,
        /// 2 plus the run bytes when bit 8 is set, and 4 plus the extra bytes when bit 4 is set.
        /// For example, a two-byte length field, the text "abc" in one-byte form and nothing else
        /// gives 2 + 1 + 3 = 6.
        /// </summary>
        internal int ReadIdent()
        {
            int Len = (int)OptionPages + 1 + Inline.Length * CopyId;
            if (RememberMeText) Len += 2 + KillCursors.Length;
            if (EntireSurface) Len += 4 + FalseValue.Length;

            return Len;
        }

        /// <summary>
        /// Writes the full record, including the length prefix, starting at MyList.
        /// </summary>
        internal void MyMethod(byte[] ObjectCount, int MyList)
        {
            ChangeIndex(ObjectCount, MyList, true);
        }

        /// <summary>
        /// Writes the record into LastMessage starting at ShowSpinner, in the order the reading
        /// constructor reads it. ShowSpinner is a local copy, so the caller has to work out its own
        /// new offset, for example from ReadIdent. The array has to be large enough or the writes
        /// will go past its end.
        /// </summary>
        internal void ChangeIndex(byte[] LastMessage, int ShowSpinner, bool BookMeeting)
        {
            if (BookMeeting)
            {
                // Only CmapLength and TheContentType get a length prefix; for any other kind
                // nothing is written here.
                switch (OptionPages)
                {
                    case JsonToken.CmapLength:
                        LastMessage[ShowSpinner] = (byte)Inline.Length;
                        ShowSpinner += 1;
                        break;
                    case JsonToken.TheContentType:
                        StringPair.AddLineItem(LastMessage, ShowSpinner, Inline.Length);
                        ShowSpinner += 2;
                        break;
                    default:
                        break;
                }
            }

            LastMessage[ShowSpinner] = BuildinPeoples;
            ShowSpinner += 1;

            if (RememberMeText)
            {
                // Writes the run count, not the byte count: 12 run bytes are written as 3.
                StringPair.AddLineItem(LastMessage, ShowSpinner, KillCursors.Length / 4);
                ShowSpinner += 2;
            }

            if (EntireSurface)
            {
                StringPair.CreateCommand(LastMessage, ShowSpinner, FalseValue.Length);
                ShowSpinner += 4;
            }

            if (Inline.Length > 0)
            {
                if (CopyId == 1)
                {
                    // One-byte form: UshortParser.StartAccepting writes the text, and if it
                    // reports failure the record is rejected.
                    if (!UshortParser.StartAccepting(Inline, LastMessage, ShowSpinner))
                        XlsMessages.ThrowException(XlsErr.ErrInvalidStringRecord);
                    ShowSpinner += Inline.Length;
                }
                else
                {
                    // Two-byte form uses Encoding.Unicode, which writes each character as two
                    // bytes, low byte first.
                    Encoding.Unicode.GetBytes(Inline, 0, Inline.Length, LastMessage, ShowSpinner);
                    ShowSpinner += Inline.Length * CopyId;
                }
            }

            if (RememberMeText)
            {
                KillCursors.CopyTo(LastMessage, ShowSpinner);
                ShowSpinner += KillCursors.Length;
            }

            if (EntireSurface)
            {
                FalseValue.CopyTo(LastMessage, ShowSpinner);
                ShowSpinner += FalseValue.Length;
            }
        }

    }
}
