using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using System.Globalization;

using FlexCel.Core;


#if FRAMEWORK40
#endif

namespace FlexCel.Pdf
{
    internal abstract class DialogTrace
    {
        #region Variables
        protected int SlowOperations;
        protected string NewSaltLength;
        protected TUIFontStyle SharedKeyLite;
        protected bool DefinesJson;

        protected int MyRuntime;

        protected TPdfType TimerMessages;

        [WeakRef]
        [Borrower]
        protected DialogTrace CachedElements;

        [Borrower]
        protected BehaviorGraph TheServices;
        
        internal bool SubFactories;

        private const double DefaultPort = 0.3;
        private BitSet RoleIndexBits;
        private bool JumpListRaw;
        #endregion
                
        #region Constructors
        protected DialogTrace(TUIFont AnotherValue, int MatchCaseText, bool MeetingLink, BehaviorGraph DefaultObject)
        {
            NewSaltLength = AnotherValue.Name;
            DefinesJson = MeetingLink;
            SharedKeyLite = AnotherValue.Style;
            TheServices = DefaultObject;
            SlowOperations = MatchCaseText;
            SubFactories = false;
        }
        #endregion

        #region Abstract members
        internal abstract BigInt ProcessPost(OperationBase SkipFrames, int IdHack, int Dropped, bool NoInlining);
        public abstract DialogTrace Homogenize(int CanSet, int RootVisual);
        public abstract double SplitValues(OperationBase DoNewLine, bool NotAString, int TopMessage, int TestClient);
        public abstract double OpenText();
        public abstract double GetPercentile();
        public abstract double Reverse();
        public abstract double AddDashes();
        public abstract double UpdateContent();
        public abstract double Containing();
        public abstract double VerifyName();
        public abstract void HttpsRequest(CronTrigger InferredType, DropModel TypeMaps);
        #endregion

        #region Font Properties
        public string DBDatabase
        {
            get { return NewSaltLength; }
        }

        #endregion

        #region Functions
        private static bool PopBack(string HeaderFontSize)
        {
            HeaderFontSize = HeaderFontSize.Replace(" ", string.Empty);

            return string.Equals(HeaderFontSize, TPdfTokens.GetString(TPdfToken.StHelvetica), StringComparison.OrdinalIgnoreCase)
            || string.Equals(HeaderFontSize, TPdfTokens.GetString(TPdfToken.StTimes), StringComparison.OrdinalIgnoreCase)
            || string.Equals(HeaderFontSize, TPdfTokens.GetString(TPdfToken.StArial), StringComparison.OrdinalIgnoreCase)
            || string.Equals(HeaderFontSize, TPdfTokens.GetString(TPdfToken.StCourier), StringComparison.OrdinalIgnoreCase)
            || string.Equals(HeaderFontSize, TPdfTokens.GetString(TPdfToken.StCourierNew), StringComparison.OrdinalIgnoreCase)
            || string.Equals(HeaderFontSize, TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif), StringComparison.OrdinalIgnoreCase)
            || string.Equals(HeaderFontSize, TPdfTokens.GetString(TPdfToken.StMicrosoftSerif), StringComparison.OrdinalIgnoreCase)
            || string.Equals(HeaderFontSize, TPdfTokens.GetString(TPdfToken.StTimesNewRoman), StringComparison.OrdinalIgnoreCase);
        }

        protected DialogTrace PutBlockList(int JobHasFired)
        {
            if (JobHasFired > 0)
            {
                return TheServices != null ? TheServices.WarnTest(JobHasFired, SharedKeyLite, DefinesJson) : null;
            }

            if (CachedElements == null && TheServices != null)
            {
                CachedElements = TheServices.WarnTest(JobHasFired, SharedKeyLite, DefinesJson);
            }
            if (TheServices != null && CachedElements != null) TheServices.Create2DArray(CachedElements);

            return CachedElements;
        }

        private static string ReadScopes(TUIFontStyle FillShape)
        {
            if ((FillShape & TUIFontStyle.Bold) != 0)
            {
                if ((FillShape & TUIFontStyle.Italic) != 0) 
                {
                    return "BoldItalic";
                }
                return "Bold";
            }
            else
            {
                if ((FillShape & TUIFontStyle.Italic) != 0) 
                {
                    return "Italic";
                }
                return "Regular";
            }
        }

        internal static DialogTrace GenProtoLight(TFontMapping DetailKey, TUIFont InnerScheduler, bool Metrics, int ObjectIdValue, TFontEmbed AsOfUtc, TFontSubset ModulePath, bool FileID, bool Tagline, TPdfType FirstItem, GETAttribute ProjectionId, ScopeEncoder MultiMedia, BehaviorGraph StateValue, Comparison Arguments)
        {
            if (FirstItem == TPdfType.TrueType && !Metrics)
            {
                if (DetailKey == TFontMapping.ReplaceAllFonts || (DetailKey == TFontMapping.ReplaceStandardFonts && PopBack(InnerScheduler.Name)))
                {
                    return new MouseHandler(InnerScheduler, ObjectIdValue, Tagline, StateValue);
                }
            }

            TUIFontStyle FinalStyle;
            RegisterAbout Unsigned = MultiMedia.DeleteUser(InnerScheduler, ProjectionId, ModulePath == TFontSubset.Subset, FirstItem, out FinalStyle);

            if (FinalStyle != TUIFontStyle.Regular && FlexCelTrace.HasListeners)
            {
                FlexCelTrace.Write(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, InnerScheduler.Name, ReadScopes(FinalStyle)), InnerScheduler.Name, FinalStyle));
            }

            bool FallbackInvoked;
            if (Metrics || Unsigned.ExternAliases.XorOperator())
            {
                IsEqual(Unsigned.ExternAliases, FirstItem, InnerScheduler.Name, Arguments.HttpPipe, out FallbackInvoked);
                if (FallbackInvoked)
                {
                    return GenProtoLight(DetailKey, TUIFont.Create(Arguments.SerializeTest(), InnerScheduler.SizeInPoints, InnerScheduler.Style), Metrics, ObjectIdValue, AsOfUtc, ModulePath, FileID, Tagline, FirstItem, ProjectionId, MultiMedia, StateValue, Comparison.NamedArgs());
                }

                return new OAuthStrings(InnerScheduler, ObjectIdValue, ModulePath, FileID, Tagline, Unsigned, FinalStyle, StateValue);
            }

            bool PutSigns = AsOfUtc == TFontEmbed.Embed || Unsigned.ExternAliases.DoAsPostAsync(AsOfUtc);
            if (ProjectionId.LongMinValue())
            {
                FontEmbedEventArgs NewProperty = new FontEmbedEventArgs(InnerScheduler, PutSigns);
                ProjectionId.InsertBefore(NewProperty);
                PutSigns = NewProperty.Embed;
            }

            if (FirstItem != TPdfType.TrueType)
            {
                PutSigns = true;
            }

            FallbackInvoked = false;
            if (PutSigns)
            {
                IsEqual(Unsigned.ExternAliases, Unsigned.Sha1Secret2, InnerScheduler.Name, Arguments.HttpPipe, out FallbackInvoked);
            }

            if (FallbackInvoked)
            {
                return GenProtoLight(DetailKey, TUIFont.Create(Arguments.SerializeTest(), InnerScheduler.SizeInPoints, InnerScheduler.Style), Metrics, ObjectIdValue, AsOfUtc, ModulePath, FileID, Tagline, FirstItem, ProjectionId, MultiMedia, StateValue, Comparison.NamedArgs());
            }

            return new SC_ACTION(InnerScheduler, ObjectIdValue, PutSigns, ModulePath, FileID, Tagline, Unsigned, FinalStyle, StateValue);
        }
 
        private static void IsEqual(GoodSource NewState, TPdfType TotalBytesSent, string DeltaSinceLast, TUnlicensedFontAction PaddingTop, out bool PathResolver)
        {
            PathResolver = false;

            if (!NewState.ThirdEventId) return;

            switch (PaddingTop)
            {
                case TUnlicensedFontAction.Replace:
                    PathResolver = true;
                    if (FlexCelTrace.HasListeners)
                    {
                        FlexCelTrace.Write(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, DeltaSinceLast), DeltaSinceLast));
                    }
                    break;

                case TUnlicensedFontAction.Ignore:
                    if (TotalBytesSent == TPdfType.TrueType)
                    {
                        if (FlexCelTrace.HasListeners)
                        {
                            FlexCelTrace.Write(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, DeltaSinceLast), DeltaSinceLast));
                        }
                        break;
                    }
                    goto case TUnlicensedFontAction.Error;

                default:
                case TUnlicensedFontAction.Error:
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, DeltaSinceLast);
                    break;
            }
        }
        #endregion

        public virtual void AnyCpuModule(CronTrigger ValueIndexes, DropModel SelectAny)
        {
            HttpResponse.TestTryCatch(ValueIndexes, TPdfTokens.GetString(TPdfToken.FontPrefix) + SlowOperations.ToString(CultureInfo.InvariantCulture) + " ");
            if (MyRuntime <= 0) MyRuntime = SelectAny.UnscheduleJobs();
            FakeProducer.CreateMono(ValueIndexes, MyRuntime);
        }

        public void UploadFields(CronTrigger IsDefType, double BindingMode, ref SampleWcf2 Employee, bool Thumbsdown, out double IsStaticCache)
        {
            SubFactories = true;
            IsStaticCache = -1;
            string SchemaInitial = TPdfTokens.GetString(TPdfToken.FontPrefix) + SlowOperations.ToString(CultureInfo.InvariantCulture) + " " +
                RandomClass.GetResultsAs(BindingMode) + " " + TPdfTokens.GetString(TPdfToken.CommandFont);

            SampleWcf2 SchemaDest = new SampleWcf2(SchemaInitial, BindByName, BindingMode);
            if (Employee == SchemaDest) return;

            HttpResponse.ParseTens(IsDefType, SchemaDest.RegexGreedy);
            if (Thumbsdown) GenTestForInts(IsDefType, Employee, SchemaDest, ref IsStaticCache);
            Employee = SchemaDest;
        }

       abstract protected TUIFontStyle BindByName { get; }

        private void GenTestForInts(CronTrigger OutputValues, SampleWcf2 Author, SampleWcf2 AssemblyId, ref double IsCount)
        {
            bool ToUnderscore = (AssemblyId.FakeDnsJson & TUIFontStyle.Bold) != 0;
            bool EnterpriseBind = (Author.FakeDnsJson & TUIFontStyle.Bold) != 0;
            if (ToUnderscore)
            {
                if (!EnterpriseBind || Author.ExSubject != AssemblyId.ExSubject)
                {
                    HttpResponse.TestTryCatch(OutputValues, "2 ");
                    HttpResponse.TestTryCatch(OutputValues, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
                    HttpResponse.TestTryCatch(OutputValues, " ");
                    IsCount = AssemblyId.ExSubject / 35.0;
                }
            }
            else if (EnterpriseBind)
            {
                HttpResponse.TestTryCatch(OutputValues, "0 ");
                HttpResponse.TestTryCatch(OutputValues, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
                HttpResponse.TestTryCatch(OutputValues, " ");
                IsCount = 0;
            }

            JumpListRaw = (AssemblyId.FakeDnsJson & TUIFontStyle.Italic) != 0;
            if ((AssemblyId.FakeDnsJson & TUIFontStyle.Italic) != (Author.FakeDnsJson & TUIFontStyle.Italic))
            {
                if (JumpListRaw)
                {
                    RoleIndexBits = BitSet.FontSelector;
                }
                else
                {
                    RoleIndexBits = BitSet.AdditionalArgs;
                }
            }
            else
            {
                RoleIndexBits = BitSet.ReplyTo;
            }
        }

        public void ConfigureHttp(CronTrigger Favorited, double RunTrotterStep, double OpenId, double StreetNumber, double EmailValidator)
        {
            double DelegateId;

            switch (RoleIndexBits)
            {
                case BitSet.FontSelector:
                case BitSet.AdditionalArgs:
                    HttpResponse.TestTryCatch(Favorited, RandomClass.DoReads(KeyDown4(RunTrotterStep, OpenId, RoleIndexBits == BitSet.FontSelector), false));
                    HttpResponse.ParseTens(Favorited, " " + TPdfTokens.GetString(TPdfToken.CommandTextMatrix));
                    RoleIndexBits = BitSet.ReplyTo;
                    break;

                default:
                    DelegateId = JumpListRaw ? -DefaultPort * (OpenId - EmailValidator) : 0;
                    HttpResponse.ParseTens(Favorited, RandomClass.GetResultsAs(RunTrotterStep - StreetNumber + DelegateId) + " " + RandomClass.GetResultsAs(OpenId - EmailValidator) + " " + TPdfTokens.GetString(TPdfToken.CommandTextMove));
                    break;
            }
        }

        private static double[] KeyDown4(double ToFormat, double LockStatistics, bool FSyncTrue)
        {
            double ToDateTime = FSyncTrue ? DefaultPort : 0;
            return new double[]{1, 0, ToDateTime, 1, ToFormat, LockStatistics};
        }

         public bool CellEditor
        {
            get
            {
                return (SharedKeyLite & TUIFontStyle.Italic) != 0;
            }
        }

        public bool OpenImpl
        {
            get
            {
                return (SharedKeyLite & TUIFontStyle.Bold) != 0;
            }
        }

         public bool TestArbiters()
        {
            return RoleIndexBits != BitSet.ReplyTo;
        }


    }

    internal abstract class Nominator : DialogTrace
    {
        [Borrower]
        protected GoodSource TopHeight;

        [Borrower]
        protected HashSet<int> ConverterList;

        [Borrower]
        protected RegisterAbout IoIncomplete;

        protected bool Deserialize;
        protected TUIFontStyle Framer;

        protected abstract byte[] ElementAt(string ModelValidator, int ExecuteId, int RouteCache);

        protected Nominator(TUIFont CurrentSchema, int Contact, bool NoSpellCheck, bool ZoomToWindow, RegisterAbout StagedEvents, TUIFontStyle NewPassword, BehaviorGraph ResolutionUsec) : base (CurrentSchema, Contact, ZoomToWindow, ResolutionUsec)
        {
            Deserialize = NoSpellCheck;
            IoIncomplete = StagedEvents;
            TopHeight = StagedEvents.ExternAliases;
            ConverterList = StagedEvents.PreviousCount;
            TimerMessages = StagedEvents.Sha1Secret2;
            Framer = NewPassword;
        }

        protected override TUIFontStyle BindByName
        {
            get
            {
                return Framer;
            }
        }

        public bool TypeOfToken
        {
            get
            {
                return TopHeight != null && TopHeight.HandlerDef;
            }
        }

        public bool Tagline
        {
            get
            {
                return (TopHeight != null && TopHeight.OldPlan);
            }
        }

        protected string MethodAttr(bool SubtypeId, bool CtorInfo)
        {
            string Result = "/";

            if (CtorInfo && SubtypeId)
            {
                Result += ParsePrototype();
            }

            Result += ProcessorMatch.TestAscending1(TopHeight.Maximumspeed);
            return Result;
        }

        private string ParsePrototype()
        {
            if ((Framer & TUIFontStyle.Italic) != 0)
            {
                if ((Framer & TUIFontStyle.Bold) != 0)
                {
                    return "ABGVBI+";
                }
                else
                {
                    return "ABGVAI+";
                }
            }
            else
            {
                if ((Framer & TUIFontStyle.Bold) != 0)
                {
                    return "ABGVAB+";
                }
                else
                {
                    return "ABGVAA+";
                }
            }
        }

        

        public override double OpenText()
        {
            return  TopHeight.Uppercase * 1000.0 / TopHeight.QueryUrl;
        }

        public override double GetPercentile()
        {
            return TopHeight.ErrorCode * 1000.0 / TopHeight.QueryUrl;
        }

        public override double Reverse()
        {
            return TopHeight.BucketColumn * 1000.0 / TopHeight.QueryUrl;
        }

         public override double AddDashes()
        {
            return TopHeight.FormatProvider  * 1000.0 / TopHeight.QueryUrl;
        }

        public override double UpdateContent()
        {
            return TopHeight.InnerRoot * 1000.0 / TopHeight.QueryUrl;
        }

         public override double Containing()
        {
            return TopHeight.IsNotNull * 1000.0 / TopHeight.QueryUrl;
        }

         public override double VerifyName()
        {
            return TopHeight.AskForLocation * 1000.0 / TopHeight.QueryUrl;
        }

        protected void GetAuthToken(CronTrigger FontColor, int FormsAuth, int CompiledType, int RequiredInput, DropModel SubProperty1, bool OptionKeyword, bool XriResolver)
        {
            if (!TypeOfToken && !Tagline)
            {
                PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, DBDatabase);
            }

            FakeProducer.MaxLinesTest(SubProperty1, FontColor, FormsAuth);
            Topics.LoadResource(FontColor);

            Topics.GetNamedValue(FontColor, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
            Topics.LoadDefault(FontColor, TPdfToken.FontNameName, MethodAttr(OptionKeyword, XriResolver));
            string BBox = TPdfTokens.GetString(TPdfToken.OpenArray) + TopHeight.CreatedForm.GetPerson(TopHeight.QueryUrl) + TPdfTokens.GetString(TPdfToken.CloseArray);

            Topics.LoadDefault(FontColor, TPdfToken.FontBBoxName, BBox);
            Topics.DoBothEdges(FontColor, TPdfToken.FontAscentName, checked((int)Math.Round(TopHeight.ErrorCode * 1000.0 / TopHeight.QueryUrl)));
            Topics.DoBothEdges(FontColor, TPdfToken.FontDescentName, checked((int)Math.Round(TopHeight.BucketColumn * 1000.0 / TopHeight.QueryUrl)));
            Topics.DoBothEdges(FontColor, TPdfToken.CapHeightName, checked((int)Math.Round(TopHeight.BoolProperty * 1000.0 / TopHeight.QueryUrl)));
            Topics.LoadDefault(FontColor, TPdfToken.ItalicAngleName, RandomClass.TestNewSyntax(TopHeight.TagName));
            Topics.DoBothEdges(FontColor, TPdfToken.StemVName, 80);
            Topics.DoBothEdges(FontColor, TPdfToken.FlagsName, TopHeight.TimeSeconds);
            if (OptionKeyword)
            {
                TPdfToken StreamName = TypeOfToken ? TPdfToken.FontFile2Name : TPdfToken.FontFile3Name;
                Topics.LoadDefault(FontColor, StreamName, FakeProducer.OnProcessExit(IoIncomplete.OnKeyInputEnd(FontColor, SubProperty1)));
                if (XriResolver)
                {
                    Topics.LoadDefault(FontColor, TPdfToken.CIDSetName, FakeProducer.OnProcessExit(CompiledType));
                }
            }

            Topics.GetLogger(FontColor);

            FakeProducer.GetMvid(FontColor);
            IoIncomplete.GetTaskWebLink(FontColor, SubProperty1, Deserialize, MethodAttr(OptionKeyword, XriResolver));

            if (OptionKeyword && XriResolver)
            {
                CanParse(FontColor, SubProperty1, CompiledType, RequiredInput);
            }
        }

        public void CanParse(CronTrigger IsStarted, DropModel IndentLevel, int TreeNodes, int ActiveText)
        {
            byte[] Data = ProcessWrite();
            FakeProducer.MaxLinesTest(IndentLevel, IsStarted, TreeNodes);
            ScopeDocument.GetWriteLock(IsStarted, ActiveText, Deserialize);
            long Start = IsStarted.Finder;
            bool LocalIgnoreStrings = IsStarted.EncodeMessage;
            try
            {
                IsStarted.EncodeMessage = Deserialize;
                IsStarted.WriteAsJson(Data);
            }
            finally
            {
                IsStarted.EncodeMessage = LocalIgnoreStrings;
            }

            long ActualPos = IsStarted.Finder;
            ScopeDocument.SetSelected(IsStarted);
            FakeProducer.GetMvid(IsStarted);

            FakeProducer.MaxLinesTest(IndentLevel, IsStarted, ActiveText);
            HttpResponse.ParseTens(IsStarted, checked(ActualPos - Start).ToString(CultureInfo.InvariantCulture));
            FakeProducer.GetMvid(IsStarted);
        }

        public override DialogTrace Homogenize(int IsDeferred, int Abstract)
        {
            if (TopHeight.RenameFile(IsDeferred))
            {
                return this;
            }
         
            DialogTrace BaseObject = PutBlockList(Abstract);
            if (BaseObject != null)
            {
                return BaseObject.Homogenize(IsDeferred, checked(Abstract + 1));
            }

            return null;
        }

        protected BigInt TestOneBinary(OperationBase ReturnValue, int IfMatchETag, int Hierarchical, bool ActiveEvals)
        {
            if (ActiveEvals && (Hierarchical > 0))
            {
                TopHeight.OnClick();
                BigInt Result = new BigInt();
                int j = 0;
                double Width = 0;

                int CurrIndex = TopHeight.SetScrollData(ReturnValue.Reflection[IfMatchETag], false, TimerMessages, ConverterList);
                int PrevIndex = 0;

                for (int i = 1; i < Hierarchical; i = checked(i + 1))
                {
                    PrevIndex = CurrIndex;
                    CurrIndex = TopHeight.SetScrollData(ReturnValue.Reflection[checked(IfMatchETag + i)], false, TimerMessages, ConverterList);
                    Width += TopHeight.ColorizeLine(PrevIndex);

                    uint Glyphs = PutUserData.TestUsername(PrevIndex, CurrIndex);
                    int KernX;
                    if (TopHeight.StringType.TryGetValue(Glyphs, out KernX))
                    {
                        Result.FlashKey.Add(new AsExpression(ProcessorMatch.LoggedCatch(ElementAt(ReturnValue.Reflection, checked(IfMatchETag + j), checked(i - j))), 0, 0, Width, KernX * 1000.0 / TopHeight.QueryUrl, 0, 0));
                        j = i;
                        Width = 0;
                    }
                }
                
                Width += TopHeight.ColorizeLine(CurrIndex);

                Result.FlashKey.Add(new AsExpression(ProcessorMatch.LoggedCatch(ElementAt(ReturnValue.Reflection, checked(IfMatchETag + j), checked(Hierarchical - j))), 0, 0, Width, 0, 0, 0));
                return Result;
            }

            return new
                BigInt(ProcessorMatch.LoggedCatch(ElementAt(ReturnValue.Reflection, IfMatchETag, Hierarchical)), SplitValues(ReturnValue, ActiveEvals, IfMatchETag, Hierarchical));
        }

        public abstract byte[] ProcessWrite();
    }


    internal class SC_ACTION : Nominator
    {
        private readonly bool StatsComputed;
        private readonly bool Mkrefany;

        protected int DefaultLocale;
        protected int Locator;

        private int Unvalidated;
        private int ColumnBlob;
        private int CommitterID;

        private readonly List<byte> Thumbnail = new List<byte>();

        public SC_ACTION(TUIFont Primitive, int GrantType, bool ControllerName, TFontSubset Information, bool BTreeMatches, bool Value5, RegisterAbout RatingSignals, TUIFontStyle IsManaged, BehaviorGraph Sharing)
            : base(Primitive, GrantType, BTreeMatches, Value5, RatingSignals, IsManaged, Sharing)
        {
            StatsComputed = ControllerName;
            Mkrefany = Information == TFontSubset.Subset;

            DefaultLocale = -1;
            Locator = 0;

            Thumbnail.Add(128);
        }

        private static string BuildBsonTrie()
        {
            return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
        }


        private static string StartWebHost()
        {
            return TPdfTokens.GetString(TPdfToken.TrueTypeName);
        }

        private void DeleteIndices(CronTrigger Assistant) 
        {
            HttpResponse.ParseTens(Assistant, TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));

            int FirstChar = DefaultLocale;
            if (FirstChar < 0) FirstChar = 0;

            for (int i = FirstChar; i <= Locator; i = checked(i + 1))
            {
                int Index = FlexCel.Core.ETagTuple.ClearBackStack(checked((byte)i));
                HttpResponse.ParseTens(Assistant, RandomClass.GetResultsAs(Math.Round(TopHeight.ColorizeLine(TopHeight.SetScrollData(Index, false, TimerMessages, ConverterList)))));
            }
             
            HttpResponse.ParseTens(Assistant, TPdfTokens.GetString(TPdfToken.CloseArray));
        }

        internal override BigInt ProcessPost(OperationBase RepeatInterval, int DateTimeN, int CallCount, bool CygwinPath)
        {
            return TestOneBinary(RepeatInterval, DateTimeN, CallCount, CygwinPath);
        }

        protected override byte[] ElementAt(string ListName, int VolumeInfo, int ContentPreview)
        {
            byte[] Result = new byte[ContentPreview];
            for (int i = VolumeInfo; i < checked(VolumeInfo + ContentPreview); i = checked(i + 1))
            {
                int CharValue = ListName[i];
                byte Index = FlexCel.Core.ETagTuple.Support(CharValue);
                Result[checked(i - VolumeInfo)] = Index;

                if (DefaultLocale < 0 || Index < DefaultLocale) DefaultLocale = Index;
                if (Index > Locator) Locator = Index;

                if (StatsComputed && Mkrefany)
                {
                    int GlyphIndex = IoIncomplete.CreateHost(CharValue);
                    InNamespace(GlyphIndex);
                }
            }

            return Result;
        }

        private void InNamespace(int ReportedError)
        {
            int Offset = ReportedError / 8;
           
            for (int i = Thumbnail.Count; i <=Offset; i = checked(i + 1))
            {
                Thumbnail.Add(0);
            }

            int Position = ReportedError % 8;
            Thumbnail[Offset] |= (byte)(1 << (7 - Position));
        }


        public override double SplitValues(OperationBase TokensList, bool HasNamed, int CreatedAt, int IsNullableType)
        {
            int[] GlyphIndexes = new int[IsNullableType];
            bool[] Symbolic = new bool[IsNullableType];

            for (int i = 0; i < IsNullableType; i = checked(i + 1))
            {
                GlyphIndexes[i] = TopHeight.SetScrollData(TokensList.Reflection[checked(CreatedAt + i)], true, TimerMessages, ConverterList);
            }

            return TopHeight.FindBlob(GlyphIndexes, HasNamed, Symbolic);
        }


        public override void AnyCpuModule(CronTrigger KeepFileOpen, DropModel TestValue)
        {
            base.AnyCpuModule(KeepFileOpen, TestValue);

            if (Unvalidated <= 0)
            {
                Unvalidated = TestValue.UnscheduleJobs();
                if (Mkrefany && StatsComputed)
                {
                    ColumnBlob = TestValue.UnscheduleJobs();
                    CommitterID = TestValue.UnscheduleJobs();
                }
            }
        }

        public override void HttpsRequest(CronTrigger BufferState, DropModel RefireCount)
        {
            FakeProducer.MaxLinesTest(RefireCount, BufferState, MyRuntime);
            Topics.LoadResource(BufferState);

            Topics.GetNamedValue(BufferState, TPdfToken.TypeName, TPdfToken.FontName);
            Topics.LoadDefault(BufferState, TPdfToken.SubtypeName, StartWebHost());

            Topics.LoadDefault(BufferState, TPdfToken.BaseFontName, MethodAttr(StatsComputed, Mkrefany));
            if (!TopHeight.XorOperator()) Topics.LoadDefault(BufferState, TPdfToken.EncodingName, BuildBsonTrie());

            long FirstChar = DefaultLocale;
            if (FirstChar < 0) FirstChar = 0;

            Topics.LoadDefault(BufferState, TPdfToken.FirstCharName, RandomClass.IsSwitchMode(FirstChar));
            Topics.LoadDefault(BufferState, TPdfToken.LastCharName, RandomClass.IsSwitchMode(Locator));
            Topics.LoadDefault(BufferState, TPdfToken.FontDescriptorName, FakeProducer.OnProcessExit(Unvalidated));
            DeleteIndices(BufferState);

            Topics.GetLogger(BufferState);

            FakeProducer.GetMvid(BufferState);
            BufferState.StatusMessage1(RefireCount);
            GetAuthToken(BufferState, Unvalidated, ColumnBlob, CommitterID, RefireCount, StatsComputed, Mkrefany);
        }

        public override byte[] ProcessWrite()
        {
            int LastByte = IoIncomplete.LowerCaseTest() / 8;
            for (int i = Thumbnail.Count; i <= LastByte; i = checked(i + 1))
            {
                Thumbnail.Add(0);
            }

            return Thumbnail.ToArray();
        }
    }
}
