/*
 * Chooses and drives the PDF font objects used to draw text. The static factory CompileImpl weighs
 * the font mapping, PDF type, font license and embedding settings, then returns a CopyInput, a
 * SpecificReader or a SentinelType; the abstract base holds the shared name, style, object number
 * and resource handling. While text is written, Asymmetric emits a font-select command only when
 * the font key changes, and Calculate records faux bold and italic changes that OpenStream applies
 * at the next text positioning. SentinelType maps characters to single-byte codes in GetLogger,
 * tracking the lowest and highest code and a glyph bitmap. CheckLiteral later writes the font
 * dictionary and widths from that state, so text must be converted before the dictionary is
 * written.
 */
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    /// <summary>
    /// Base for a font placed in a PDF: keeps the font name, declared style, object number and the
    /// shared TransformData, and the faux-italic state carried between Asymmetric, Calculate and
    /// OpenStream.
    /// </summary>
    internal abstract class BsonInfo
    {
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected int CamelCase;
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        protected string ReuseSlot;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TUIFontStyle WindCnt2;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected bool AddTask;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected int RecursionLimit;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TPdfType PTableFile;



        /// <summary>
        /// Cached result of AllAssetsEqual for the zero-argument case; it is filled lazily on first
        /// use.
        /// </summary>
        [WeakRef]
        [Borrower]
        protected BsonInfo Replace;
        
        [Borrower]
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TransformData OldLineCount;

        private const double Flyweight = 0.30; //slant used when simulating italics.


        /// <summary>
        /// Pending italic action set by Calculate and read by OpenStream; TheValue means italic was
        /// just turned on, InnerRegister means it was just turned off, and StateChanges means no
        /// change, so only a relative move is needed.
        /// </summary>
        private BlobReader AsyncWaitEvent;
        /// <summary>
        /// True when the font most recently selected by Calculate is italic; OpenStream uses it to
        /// skew relative moves.
        /// </summary>
        private bool PositionInFile;
        protected abstract TUIFontStyle ResizeWithGrip { get; }

        /// <summary>
        /// Starts false in the constructor and becomes true the first time Asymmetric is called for
        /// this font.
        /// </summary>
        internal bool DeltaBackoff;
        internal abstract LoadStopped PopContext(ConfirmOrder WeeklyToken, int ImportFromFile, int Minimize, bool AddressType);
		#region ABSTRACT METHODS
		#region PUBLIC ABSTRACT

		public abstract BsonInfo ForwardChar1(int Basename, int DatetimeV2);

		public abstract double ReadBlob(ConfirmOrder QueryHost, [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")] bool SavePalette, int MinLevel, [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")] int Timezone);

		public abstract double TestGetStats();

		public abstract double AskForEmail();

		public abstract double Int128Mul();

		public abstract double UseFormatter();

		public abstract double GetItemInfo();

		public abstract double MapAliases();

		public abstract double GetXmlContents();

		#endregion

		#region INTERNAL ABSTRACT

		public abstract void CheckLiteral(Int32JsonToken NumberUpdated, ReadOnlySet SubFlowMode);

		#endregion
		#endregion

        public string PluralName { get { return ReuseSlot; } }


        /// <summary>
        /// Removes every space before comparing without regard to case against the eight standard
        /// family names, so a name written with spaces still matches its spaceless form.
        /// </summary>
        private static bool AbsInfo(string ValueDouble)
        {
            ValueDouble = ValueDouble.Replace(" ", string.Empty);
            return String.Equals(ValueDouble, TPdfTokens.GetString(TPdfToken.StHelvetica), StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(ValueDouble, TPdfTokens.GetString(TPdfToken.StTimes), StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(ValueDouble, TPdfTokens.GetString(TPdfToken.StArial), StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(ValueDouble, TPdfTokens.GetString(TPdfToken.StCourier), StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(ValueDouble, TPdfTokens.GetString(TPdfToken.StCourierNew), StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(ValueDouble, TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif), StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(ValueDouble, TPdfTokens.GetString(TPdfToken.StMicrosoftSerif), StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(ValueDouble, TPdfTokens.GetString(TPdfToken.StTimesNewRoman), StringComparison.OrdinalIgnoreCase);          
        }


        /// <summary>
        /// With a positive argument, returns a new span on each call and caches nothing. With zero
        /// or less, builds the span once into Replace and then calls PerformEnd on it each time.
        /// Returns null when OldLineCount is null.
        /// </summary>
        protected BsonInfo AllAssetsEqual(int NumberTwo)
        {
            if (NumberTwo > 0) return OldLineCount != null ? OldLineCount.GetSpan(NumberTwo, WindCnt2, AddTask) : null;

            if (Replace == null && OldLineCount != null)
            {
                Replace = OldLineCount.GetSpan(NumberTwo, WindCnt2, AddTask);
            }

            if (OldLineCount != null && Replace != null) OldLineCount.PerformEnd(Replace);                

            return Replace;
        }


        /// <summary>
        /// Names the faux style for the trace message: Bold plus Italic gives "BoldItalic", Bold
        /// alone gives "Bold", Italic alone gives "Italic", and anything else gives "Regular".
        /// </summary>
        private static string FromTo(TUIFontStyle ShouldIgnore)
        {
            if ((ShouldIgnore & TUIFontStyle.Bold) != 0)
            {
                if ((ShouldIgnore & TUIFontStyle.Italic) != 0) return "BoldItalic";
                return "Bold";
            }
            if ((ShouldIgnore & TUIFontStyle.Italic) != 0) return "Italic";
            return "Regular";
        }

        /// <summary>
        /// Font factory. When a font is rejected for licensing and the action is Replace, it
        /// rebuilds the font from RealmUrl.ConvertToInt() with the same size and style and calls
        /// itself again with the remaining arguments unchanged.
        /// </summary>
        internal static BsonInfo CompileImpl(TFontMapping CaretBrush, TUIFont SystemTitle, bool MovementType, int TextProvider, TFontEmbed HasError,
            TFontSubset AThing, bool TotalSize, bool PropInt, TPdfType Scheme, ErrorContext WhenExpression, MemberGetter NullOne, TransformData MaxEvents, HttpUtility RealmUrl)
        {
            // Font replacement happens only for Normal PDFs with MovementType off. ReplaceAllFonts
            // swaps every font, while ReplaceStandardFonts swaps only names that AbsInfo accepts.
            if ((Scheme == TPdfType.Normal) && !MovementType)
            {
                if (CaretBrush == TFontMapping.ReplaceAllFonts || (CaretBrush == TFontMapping.ReplaceStandardFonts && AbsInfo(SystemTitle.Name)))
                {
                    return new CopyInput(SystemTitle, TextProvider, PropInt, MaxEvents);
                }
            }
            TUIFontStyle Services;
            // Services receives the requested styles that the loaded font lacks, which must then
            // be faked; a bold request on a font without bold yields Bold here.
            PointData ModuleList = NullOne.AddCommand(SystemTitle, WhenExpression, AThing == TFontSubset.Subset, Scheme, out Services);
            if (Services != TUIFontStyle.Regular && FlexCelTrace.HasListeners)
            {
                FlexCelTrace.Write(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, SystemTitle.Name, FromTo(Services)), SystemTitle.Name, Services));
            }

            bool PreviousPath;
            // This branch never decides about embedding. The license is checked against the PDF
            // type itself, and on Replace the font is rebuilt through recursion.
            if (MovementType || ModuleList.Reclen.HomogenizeEol())
            {
                AddressFrom(ModuleList.Reclen, Scheme, SystemTitle.Name, RealmUrl.Survivors, out PreviousPath);
                if (PreviousPath) return CompileImpl(CaretBrush, TUIFont.Create(RealmUrl.ConvertToInt(), SystemTitle.SizeInPoints, SystemTitle.Style), MovementType, TextProvider, HasError, AThing, TotalSize, PropInt, Scheme, WhenExpression, NullOne, MaxEvents, HttpUtility.IsEmptyString());

                return new SpecificReader(SystemTitle, TextProvider, AThing, TotalSize, PropInt, ModuleList, Services, MaxEvents);
            }

            // Embedding is wanted when forced by the setting, or when AssignSeats accepts the
            // given TFontEmbed mode.
            bool DoEmbed = HasError == TFontEmbed.Embed || ModuleList.Reclen.AssignSeats(HasError);

            // A listener may overturn the embed decision through the event args. The event sees
            // the value computed just above.
            if (WhenExpression.CreateMember())
            {
                FontEmbedEventArgs args = new FontEmbedEventArgs(SystemTitle, DoEmbed);
                WhenExpression.LoadState(args);
                DoEmbed = args.Embed;
            }


            // Any non-Normal PDF type forces embedding, even if a listener asked not to embed.
            if (Scheme != TPdfType.Normal) DoEmbed = true;

            PreviousPath = false;
            // The license check runs only for fonts that will be embedded, so a non-embedded font
            // never throws or gets replaced here.
            if (DoEmbed)
            {
                AddressFrom(ModuleList.Reclen, ModuleList.RequestHeaders, SystemTitle.Name, RealmUrl.Survivors, out PreviousPath);
            }

            if (PreviousPath) return CompileImpl(CaretBrush, TUIFont.Create(RealmUrl.ConvertToInt(), SystemTitle.SizeInPoints, SystemTitle.Style), MovementType, TextProvider, HasError, AThing, TotalSize, PropInt, Scheme, WhenExpression, NullOne, MaxEvents, HttpUtility.IsEmptyString());

            return new SentinelType(SystemTitle, TextProvider, DoEmbed, AThing, TotalSize, PropInt, ModuleList, Services, MaxEvents);
        }

        /// <summary>
        /// Sets SpaRoom13 only on the Replace action. It does nothing at all when
        /// Somethings.ResponseMock is false.
        /// </summary>
        private static void AddressFrom(DefaultRules Somethings, TPdfType SyncingFolder, string ReadPreference, TUnlicensedFontAction WrappedMap, out bool SpaRoom13)
        {
            SpaRoom13 = false;
            if (!Somethings.ResponseMock) return;

            switch (WrappedMap)
            {
                case TUnlicensedFontAction.Error:
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, ReadPreference);
                    break;

                case TUnlicensedFontAction.Replace:
                    SpaRoom13 = true;
                    if (FlexCelTrace.HasListeners)
                    {
                        FlexCelTrace.Write(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, ReadPreference), ReadPreference));
                    }
                    break;

                // Ignore is honoured only for Normal PDFs; for any other PDF type it falls through
                // to Error and throws.
                case TUnlicensedFontAction.Ignore:
                    if (SyncingFolder != TPdfType.Normal)
                        goto case  TUnlicensedFontAction.Error;

                    if (FlexCelTrace.HasListeners)
                    {                        
                        FlexCelTrace.Write(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, ReadPreference), ReadPreference));
                    }
                    break;

                // Any action value not listed is handled as Error.
                default:
                    goto case TUnlicensedFontAction.Error;
            }            
        }


        #region Constructor & Destructor
        /// <summary>
        /// Copies the name and style from the font. StartDateTime becomes the number used in the
        /// font resource name written by BitwiseXor and Asymmetric.
        /// </summary>
        protected BsonInfo(TUIFont TypeId, int StartDateTime, bool MessageVersion, TransformData Dependency)
        {
            ReuseSlot = TypeId.Name;
            AddTask = MessageVersion;
            WindCnt2 = TypeId.Style;
            OldLineCount = Dependency;
            CamelCase = StartDateTime;
            DeltaBackoff = false;
        }

        #endregion      



		#region Override PDF Objects Methods


        /// <summary>
        /// Writes the font resource name followed by a space, then the object reference written by
        /// TestOkTrue. The object number is reserved from RewriteHtml on the first call and reused
        /// afterwards.
        /// </summary>
        public virtual void BitwiseXor(Int32JsonToken Friend, ReadOnlySet RewriteHtml)
        {
            CurrentChain.TryGetMethod(Friend, TPdfTokens.GetString(TPdfToken.FontPrefix) + CamelCase.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
            if (RecursionLimit <= 0) RecursionLimit = RewriteHtml.BeforeStart();

            CaptureProxy.TestOkTrue(Friend, RecursionLimit);
        }

        /// <summary>
        /// Emits a font-select command only when the new font key differs from IsIdentity. When
        /// they are equal it returns early, nothing is written, and PrimaryAddress stays -1.
        /// </summary>
        public void Asymmetric(Int32JsonToken JsonConvert, double FloatProperty, ref TransformToSsa IsIdentity, bool IdeTokenCache, out double PrimaryAddress)
        {
            DeltaBackoff = true;
            PrimaryAddress = -1;

            string id = TPdfTokens.GetString(TPdfToken.FontPrefix) + CamelCase.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + ConsoleMain.MiLightRed(FloatProperty) + " " + TPdfTokens.GetString(TPdfToken.CommandFont);
            TransformToSsa FontFamily = new TransformToSsa(id, ResizeWithGrip, FloatProperty);
            // The key joins the resource name, the size and the select command, so a size change
            // such as 10 to 12 counts as a change.
            if (IsIdentity == FontFamily) return;

            CurrentChain.TestSelectMany(JsonConvert, FontFamily.READONLY);

            // Calculate must run before IsIdentity is overwritten, because it compares the new key
            // against the previous one.
            if (IdeTokenCache)
                Calculate(JsonConvert, IsIdentity, FontFamily, ref PrimaryAddress);

            IsIdentity = FontFamily;
        }

        /// <summary>
        /// Compares the bold and italic flags of the previous and new keys. It writes the text
        /// rendering mode for faux bold and sets the pending italic action for OpenStream. Combine
        /// is left unchanged when bold does not toggle.
        /// </summary>
        private void Calculate(Int32JsonToken HadErrors, TransformToSsa Steppers, TransformToSsa BuildingEngine, ref double Combine)
        {
            bool OceanBlue = (BuildingEngine.ReturnLabel & TUIFontStyle.Bold) != 0;
            bool ForceOption = (Steppers.ReturnLabel & TUIFontStyle.Bold) != 0;

            // In PDF, rendering mode 2 fills and strokes glyphs, which thickens them, and mode 0
            // fills only. Mode 2 is rewritten whenever the value in LoBounds differs, even while
            // bold stays on.
            if (OceanBlue)
            {
                if (!ForceOption || Steppers.LoBounds != BuildingEngine.LoBounds)
                {
                    CurrentChain.TryGetMethod(HadErrors, "2 ");
                    CurrentChain.TryGetMethod(HadErrors, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
                    CurrentChain.TryGetMethod(HadErrors, " ");
                    // Worked number: LoBounds 14 gives Combine 14 / 35 = 0.4.
                    Combine = BuildingEngine.LoBounds / 35;
                }
            }
            else if (ForceOption)
            {
                CurrentChain.TryGetMethod(HadErrors, "0 ");
                CurrentChain.TryGetMethod(HadErrors, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
                CurrentChain.TryGetMethod(HadErrors, " ");
                Combine = 0;
            }


            PositionInFile = (BuildingEngine.ReturnLabel & TUIFontStyle.Italic) != 0;

            // Only a change in the italic flag needs a full text matrix. TheValue turns the skew
            // on and InnerRegister removes it.
            if ((BuildingEngine.ReturnLabel & TUIFontStyle.Italic) != (Steppers.ReturnLabel & TUIFontStyle.Italic))
            {
                if (PositionInFile)
                    AsyncWaitEvent = BlobReader.TheValue;
                else
                    AsyncWaitEvent = BlobReader.InnerRegister;
            }
            else
                AsyncWaitEvent = BlobReader.StateChanges;
        }

        /// <summary>
        /// Writes the next text position. Right after an italic change it writes an absolute text
        /// matrix and resets the pending action. Otherwise it writes a relative move from the
        /// previous point.
        /// </summary>
        public void OpenStream(Int32JsonToken NoElement, double MainAssembly, double BreakBefore, double GeneratedCss, double Created)
        {
            switch (AsyncWaitEvent)
            {
                case BlobReader.TheValue:
                case BlobReader.InnerRegister:
                    CurrentChain.TryGetMethod(NoElement, ConsoleMain.SetOptions(RedPng(MainAssembly, BreakBefore, AsyncWaitEvent == BlobReader.TheValue), false));
                    CurrentChain.TestSelectMany(NoElement, " " + TPdfTokens.GetString(TPdfToken.CommandTextMatrix));
                    AsyncWaitEvent = BlobReader.StateChanges;
                    break;

                default:
                    // For italic text the x offset is shifted back by the slant times the vertical
                    // move. For example, a move of 10 units in y with the 0.30 slant gives -3.
                    double Merge = PositionInFile ? -Flyweight * (BreakBefore - Created) : 0;
                    CurrentChain.TestSelectMany(NoElement, ConsoleMain.MiLightRed(MainAssembly - GeneratedCss + Merge) + " " + ConsoleMain.MiLightRed(BreakBefore - Created) + " " + TPdfTokens.GetString(TPdfToken.CommandTextMove));
                    break;

            }
        }

        /// <summary>
        /// Builds the six text-matrix values a b c d e f. Setting c to the slant shears x by y,
        /// giving [1 0 0.3 1 x y] for italic and [1 0 0 1 x y] otherwise.
        /// </summary>
        private double[] RedPng(double SpaWaxing, double ObjectCount, bool IsVerbatim)
        {
            double Scroll = IsVerbatim ? Flyweight : 0;
            return new[] { 1, 0, Scroll, 1, SpaWaxing, ObjectCount };
        }

        /// <summary>
        /// Reads the style the font was created with, not any faux style being simulated.
        /// </summary>
        public bool TestValue { get { return ((WindCnt2 & TUIFontStyle.Italic) != 0); } }

        public bool TotalTime { get { return ((WindCnt2 & TUIFontStyle.Bold) != 0); } }

        /// <summary>
        /// True once an italic action has been set, that is, while AsyncWaitEvent is not None.
        /// </summary>
        public bool TraceTest()
        {
            return AsyncWaitEvent != BlobReader.None;
        }
		#endregion

	}


    #region SimpleType
    /// <summary>
    /// Single-byte font with WinAnsi encoding. Characters map to byte codes, the code range and
    /// used glyphs are recorded, and these drive the font dictionary and the subset bitmap.
    /// </summary>
    internal class SentinelType: OrderExpired
    {
        /// <summary>
        /// Lowest and highest byte code used so far. -1 means nothing has been converted yet, and
        /// the upper bound starts at 0.
        /// </summary>
        protected int TotalCount;
        private readonly bool AccessType;
        private readonly bool Reconnecting;
        protected int Notebooks;

        private int EachCommitHas;
        private int ReplyUrl;
        private int OnDispose;

        /// <summary>
        /// Bitmap of used glyph indices, most significant bit first. The initial 128 marks glyph
        /// index 0 as used.
        /// </summary>
        private readonly System.Collections.Generic.List<byte> AllBundles = new System.Collections.Generic.List<byte>();

        public SentinelType(TUIFont PreviewLink, int Dashboard, bool WMajority, TFontSubset ReadRole, bool MessageOrdinal, bool Subtract, PointData CanUndo, TUIFontStyle TrueExpression, TransformData ArrayProperty): base(PreviewLink, Dashboard, MessageOrdinal, Subtract, CanUndo, TrueExpression, ArrayProperty)
        {
            AccessType = WMajority;
            Reconnecting = ReadRole == TFontSubset.Subset;
            TotalCount = -1;
            Notebooks = 0;
            AllBundles.Add(128);
        }


        private static string RequestDone()
        {
            return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
        }

        private static string TryCompare()
        {
            return TPdfTokens.GetString(TPdfToken.TrueTypeName);
        }


        /// <summary>
        /// Writes one rounded width for each code from FirstChar to LastChar inclusive, so a range
        /// of 32 to 126 gives 95 entries.
        /// </summary>
        private void GetResource(Int32JsonToken JobFiles)
        {
            CurrentChain.TestSelectMany(JobFiles, TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));

            int i = TotalCount;
            if (i < 0) i = 0;
            for (int l = i; l <= Notebooks; l++)
            {
                var StatusExtended = FakeProcessor.SyncUpBase((byte)l);
                CurrentChain.TestSelectMany(JobFiles, ConsoleMain.MiLightRed(Math.Round(KnownTypes.OpenConnection(KnownTypes.TestExists(StatusExtended, false, PTableFile, IsDateTime)))));
            }

            CurrentChain.TestSelectMany(JobFiles, TPdfTokens.GetString(TPdfToken.CloseArray));
        }

        #region Wrapping Methods
        internal override LoadStopped PopContext(ConfirmOrder WriteState, int Database, int CompleteCalled, bool SpaRoom12)
        {
            return GetPrimaryKey(WriteState, Database, CompleteCalled, SpaRoom12);
        }
        #endregion

        #region Compiling
        /// <summary>
        /// Converts DeviceId characters of ToolItem starting at ServerVariable into byte codes.
        /// While doing so it widens the recorded code range and, for an embedded subset, marks each
        /// glyph used.
        /// </summary>
        protected override byte[] GetLogger(string ToolItem, int ServerVariable, int DeviceId)
        {
            byte[] RetVal = new byte[DeviceId];

            for (int i = ServerVariable; i < ServerVariable + DeviceId; i++)
            {
                int temp = ToolItem[i];
                byte TypeIsLookup = FakeProcessor.AddOptional(temp);
                RetVal[i - ServerVariable] = TypeIsLookup;

                // The first converted code always sets the lower bound, because TotalCount starts
                // at -1.
                if (TotalCount < 0 || TypeIsLookup < TotalCount)
                    TotalCount = TypeIsLookup;
                if (TypeIsLookup > Notebooks)
                    Notebooks = TypeIsLookup;

                // The glyph bitmap is kept only when the font is both embedded and subset.
                if (AccessType && Reconnecting)
                {
                    int ou = PaddingPattern.FindNext(temp);
                    GetMatch(ou);
                }
            }
            return RetVal;
        }

        

        /// <summary>
        /// Sets the bit for one glyph index and grows the list with zero bytes as needed. For
        /// example, index 19 gives byte 2 and bit 3, which is mask 1 &lt;&lt; 4 = 16.
        /// </summary>
        private void GetMatch(int RecoveryResult)
        {
            int pos = RecoveryResult / 8;
            int b;
            for (b = AllBundles.Count; b <= pos; b++)
            {
                AllBundles.Add((byte)0);
            }

            b = RecoveryResult % 8;
            AllBundles[pos] |= (byte)(1 << (7 - b));

        }
        #endregion

        #region Override PDF Objects Methods
        /// <summary>
        /// Collects the code of each of PreviousPath characters starting at Priority, then asks
        /// KnownTypes.TestException for the combined width, passing a flag array that starts all
        /// false.
        /// </summary>
        public override double ReadBlob(ConfirmOrder Symbol, bool AggregateType, int Priority, int PreviousPath)
        {
            int[] Container = new int[PreviousPath]; bool[] Converted = new bool[PreviousPath];
            for (int CountExists = 0; CountExists < PreviousPath; CountExists++)
            {
                Container[CountExists] = KnownTypes.TestExists(Symbol.Secondary[Priority + CountExists], true, PTableFile, IsDateTime);
            }
            return KnownTypes.TestException(Container, AggregateType, Converted);
        }


        /// <summary>
        /// Object numbers are reserved in a fixed order: the base number first, then the descriptor
        /// number. The two extra numbers are reserved only when the font is both embedded and
        /// subset. The reservation happens once, on the first call.
        /// </summary>
        public override void BitwiseXor(Int32JsonToken NewStartDate, ReadOnlySet StatusLine)
        {
            base.BitwiseXor(NewStartDate, StatusLine);
            if (EachCommitHas <= 0)
            {
                EachCommitHas = StatusLine.BeforeStart();
                if (Reconnecting && AccessType)
                {
                    ReplyUrl = StatusLine.BeforeStart();
                    OnDispose = StatusLine.BeforeStart();                   
                }
            }
        }



        /// <summary>
        /// Writes the font dictionary and closes it, then hands off to GenerateItems for the
        /// objects reserved in BitwiseXor. BitwiseXor must therefore have run first, or
        /// EachCommitHas, ReplyUrl and OnDispose are still zero.
        /// </summary>
        public override void CheckLiteral(Int32JsonToken IsRendering, ReadOnlySet ExceptionCode)
        {
            CaptureProxy.IanaToWindows(ExceptionCode, IsRendering, RecursionLimit);

            TypePair.GetMethodProps(IsRendering);

            TypePair.DoFind(IsRendering, TPdfToken.TypeName, TPdfToken.FontName);
            TypePair.GetModuleList(IsRendering, TPdfToken.SubtypeName, TryCompare());
            TypePair.GetModuleList(IsRendering, TPdfToken.BaseFontName, EmitOperation(AccessType, Reconnecting));


            // The Encoding entry is written only when KnownTypes.HomogenizeEol() is false.
            if (!KnownTypes.HomogenizeEol())
                TypePair.GetModuleList(IsRendering, TPdfToken.EncodingName, RequestDone());
            

            // Clamps the -1 "nothing converted" marker to 0 so FirstChar is never negative.
            long i = TotalCount;
            if (i < 0) i = 0;
            TypePair.GetModuleList(IsRendering, TPdfToken.FirstCharName, ConsoleMain.TestReset(i));
            TypePair.GetModuleList(IsRendering, TPdfToken.LastCharName, ConsoleMain.TestReset(Notebooks));
            TypePair.GetModuleList(IsRendering, TPdfToken.FontDescriptorName, CaptureProxy.OnDeleteLine(EachCommitHas));
            GetResource(IsRendering);

            TypePair.SetMaxScan(IsRendering);
            CaptureProxy.TestSave(IsRendering);

            IsRendering.GetJsonText(ExceptionCode);


            GenerateItems(IsRendering, EachCommitHas, ReplyUrl, OnDispose, ExceptionCode, AccessType, Reconnecting);
        }




        /// <summary>
        /// Pads the bitmap with zero bytes up to the byte that holds index DropsDatabase() and
        /// returns it as an array.
        /// </summary>
        public override byte[] NormalIf3()
        {
            for (int pos = PaddingPattern.DropsDatabase() / 8, e = AllBundles.Count; e <= pos; e++)
                AllBundles.Add((byte)0);
            return AllBundles.ToArray();
        }                

        #endregion
    }
    #endregion
}
