/*
 * Holds one cell-format record as positions into shared font, number-format, border and fill
 * lists, plus alignment, protection and link flags, and converts it between that form, TFlxFormat
 * objects and packed binary layouts. Constructors either decode a byte array (LoadPostData or
 * IgnoreMethods, which register the decoded borders and fill in the given lists), register the
 * parts of a TFlxFormat in an OpenIdLogin, or take raw values. DeleteNode and MiDarkRed encode the
 * 20-byte body, and ParseDecimal writes an alternate layout. GetAcl and ShrinkCapacity size and
 * write a separate extension record for colors, gradients, font schemes and indents above 15 that
 * the body cannot hold. OnClose applies such entries back and fills the ReadIndex slots that
 * DeleteNode later passes to WithName.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Text;
using System.Security.Cryptography;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Overrides BuildList, ParseDecimal, ScrollDown, CuisinesGerman, LengthWorks and ChannelGetter
    /// from LogOnModel. Equals and GetHashCode compare stored positions and flags, so two
    /// separately built records that point at the same positions compare equal.
    /// </summary>
    internal class OpenIdProvider: LogOnModel
    {
        /// <summary>
        /// Record id assigned by GetShortName. Constructors pass either their caller's number or
        /// 224, CuisinesGerman reports it, MiDarkRed writes it as the header id, and BuildList
        /// keeps it when cloning.
        /// </summary>
        private int KEYWORD;
        /// <summary>
        /// Font position as stored in the record. CompareUnary and ParseDecimal adjust it before it
        /// is used as a list index.
        /// </summary>
        private int UITypeUri;
        /// <summary>
        /// Position of this record's borders in the borders list. IsClass and OnClose rewrite it
        /// after re-registering the borders.
        /// </summary>
        private int ModifierKeys;
        /// <summary>
        /// Position of this record's fill in the fill list. Every reader reaches the fill through
        /// CairoColor or a ValueTypes indexer with this value.
        /// </summary>
        private int InlinePhi;
        /// <summary>
        /// Number-format position. ParseDecimal turns it into a format string and back to get the
        /// value it writes.
        /// </summary>
        private int IsRunningDebug;

        /// <summary>
        /// Backs AllNames, IsInDesignTool, FSyncTrue, IndexValue, IsLinkMetaData, OptionKeyword,
        /// SmallInteger and Sharing, so those properties read and write this object rather than
        /// fields of this class.
        /// </summary>
        internal ClientMessage Revision;

        /// <summary>
        /// Backs the two protection flags exposed as StartYear and FormIndex.
        /// </summary>
        internal MvxStoreSetup LastdayOfMonth;

        /// <summary>
        /// Exposed as GitCommitId. It is packed into bit 3 of OpenRecent and into 0x8 of the
        /// protection word, and the raw-value constructor forces it to false for style records.
        /// </summary>
        private bool AllLayouts;
        /// <summary>
        /// Packed into bit 5 of IsObjectId and compared in Equals. The only assignment in this
        /// class, in LoadPostData, sets it to false.
        /// </summary>
        private bool BlueChannel;
        /// <summary>
        /// Exposed as NewMember. It travels in bit 14 (0x4000) of CellEditor when encoding and
        /// decoding.
        /// </summary>
        private bool SessionCount;
        /// <summary>
        /// Link flags for number format, font, alignment, border, fill and protection. GetDocument
        /// copies exactly the groups whose flag is set.
        /// </summary>
        private TLinkedStyle TestEndMarker;
        /// <summary>
        /// True when the record is itself a style. Such records take 4095 in ExclusiveOr, and
        /// DeleteNode writes 4095 in the parent field for them.
        /// </summary>
        private bool InstanceField;
        /// <summary>
        /// Parent style position. 4095 is the value that fills all 12 bits of the parent field
        /// DeleteNode packs into OpenRecent.
        /// </summary>
        private int ExclusiveOr;
        /// <summary>
        /// Cached hash code, where 0 means not yet computed, so a hash that really is 0 is
        /// recomputed on each call. OnClose and ReplaceChar3 clear it.
        /// </summary>
        private int DefaultMember;
        /// <summary>
        /// Per-color slots passed by ref. VS2010Project and AskForEndTime serve fill foreground and
        /// background; NextInAEL, StatsLock, ShiftMask and CurIndent serve the left, right, top and
        /// bottom borders; MethodMapKey serves the diagonal. OnClose fills them through ThenHasOne,
        /// and DeleteNode hands them to WithName.
        /// </summary>
        private ReadIndex VS2010Project;
        private ReadIndex AskForEndTime;
        private ReadIndex NextInAEL;
        private ReadIndex ShiftMask;
        private ReadIndex StatsLock;
        private ReadIndex CurIndent;
        private ReadIndex MethodMapKey;

        /// <summary>
        /// Extra data attached through GetFakeUsers. Equals compares it with object.Equals;
        /// GetHashCode leaves it out, which keeps equal objects hashing alike.
        /// </summary>
        internal InputMessage Oauth2ScopeBox;

        /// <summary>
        /// Decodes the full binary layout. GetShortName runs first because it also installs a fresh
        /// TLinkedStyle, which LoadPostData then replaces after registering borders and fill in the
        /// given lists.
        /// </summary>
        internal OpenIdProvider(int LowestSeqNo, byte[] PictureUrl, ReplayProxy Firstname, ValueTypes HostScreen, XmlMockAdapter IsModified): base()
        {
            GetShortName(LowestSeqNo);
            LoadPostData(PictureUrl, Firstname, HostScreen, IsModified);
        }

        /// <summary>
        /// Decodes the layout handled by IgnoreMethods instead of LoadPostData. GetShortName runs
        /// first for the same reason as in the other decoding constructor.
        /// </summary>
        internal OpenIdProvider(int GenderEnum, byte[] TextVersion, ReplayProxy CreatedType, ValueTypes AsBsonNull, XmlMockAdapter MinLevel, Encoding ParentSpaceId): base()
        {
            GetShortName(GenderEnum);
            IgnoreMethods(TextVersion, CreatedType, AsBsonNull, MinLevel);
        }

        /// <summary>
        /// Sets the record id and replaces the link flags with a new TLinkedStyle whose
        /// AutomaticChoose is off. Callers that need existing flags must assign them afterwards, as
        /// BuildList and the decoders do.
        /// </summary>
        public void GetShortName(int TestContext)
        {
            KEYWORD = TestContext;
            TestEndMarker = new TLinkedStyle();
            TestEndMarker.AutomaticChoose = false;
        }

        /// <summary>
        /// Registers a TFlxFormat in the lists of ConfigLock and keeps only the resulting
        /// positions. MaximumLength forces the font into slot 0, and Afternoon lets a missing
        /// parent style be created by name. When the format requests AutomaticChoose, the link
        /// flags are computed by comparing this record with its parent.
        /// </summary>
        internal OpenIdProvider(TFlxFormat IsForwarder, bool MaximumLength, OpenIdLogin ConfigLock, bool Afternoon) : base()
        {
            GetShortName(224);

            if (MaximumLength)
            {
                UITypeUri = 0;
                // With MaximumLength, the font lands in slot 0 of Participant: it is appended when
                // StringB, used here as the entry count, is 0, and overwritten otherwise.
                // UITypeUri then stays 0 instead of pointing at a newly added entry.
                if (ConfigLock.Participant.StringB == 0)
                {
                    ConfigLock.Participant.AddToUri(new ModuleRefProps(IsForwarder.Font));
                }
                else
                {
                    ConfigLock.Participant[0] = new ModuleRefProps(IsForwarder.Font);
                }
            }
            else
            {
                UITypeUri = ConfigLock.Participant.AddFont(IsForwarder.Font);
            }
            // OpenBlock returns the position of the format string in YesterdayLower, which
            // GenerateSecret later turns back into a string with ConvertToChar.
            IsRunningDebug = ConfigLock.YesterdayLower.OpenBlock(IsForwarder.Format);

            if (IsForwarder.IsStyle)
            {
                ExclusiveOr = 4095;
            }
            else
            {
                // Looks up the parent by style name. A result outside 0..StartKey.StringB-1 falls
                // back to 0, unless Afternoon is set, in which case RedirectToCall's result is
                // used instead.
                ExclusiveOr = ConfigLock.NamedProperty.BoxIfNeeded(IsForwarder.NotNullParentStyle);
                if ((ExclusiveOr < 0 || ExclusiveOr >= ConfigLock.StartKey.StringB))
                {
                    ExclusiveOr = 0;
                    if (Afternoon) ExclusiveOr = RedirectToCall(IsForwarder.NotNullParentStyle, ConfigLock);
                }
            }

            // Borders and fill live in shared lists and the record keeps only positions.
            // DeleteNode, GenerateSecret and AwaitAwait all index these lists with them later.
            ModifierKeys = ConfigLock.FormatProvider.SetTimeRange(IsForwarder.Borders);
            InlinePhi = ConfigLock.CairoColor.WriteChunk(IsForwarder.FillPattern);
            InstanceField = IsForwarder.IsStyle;
            AllNames = IsForwarder.HAlignment;
            IsInDesignTool = IsForwarder.VAlignment;
            StartYear = IsForwarder.Locked;
            FormIndex = IsForwarder.Hidden;
            IndexValue = IsForwarder.WrapText;
            SmallInteger = IsForwarder.ShrinkToFit;
            AllLayouts = IsForwarder.Lotus123Prefix;
            FSyncTrue = IsForwarder.Rotation;
            Sharing = (byte)(int)IsForwarder.ReadingOrder;
            IsLinkMetaData = IsForwarder.Indent;
            // Link flags are copied with Assign, so TestEndMarker stays the instance created by
            // GetShortName.
            TestEndMarker.Assign(IsForwarder.LinkedStyle);


            // For a non-style that asks for AutomaticChoose, each group is marked linked when it
            // matches the parent at ExclusiveOr, and alignment needs all eight alignment values
            // equal. Example: if only the font position differs from the parent's, LinkedFont
            // becomes false while the other groups become true.
            if (!IsForwarder.IsStyle && IsForwarder.LinkedStyle.AutomaticChoose)
            {
                OpenIdProvider ParentStyle = ConfigLock.StartKey[ExclusiveOr];
                TestEndMarker.LinkedAlignment = AllNames ==  ParentStyle.AllNames &&
                    IndexValue ==  ParentStyle.IndexValue &&
                    IsInDesignTool == ParentStyle.IsInDesignTool &&
                    OptionKeyword == ParentStyle.OptionKeyword &&
                    FSyncTrue == ParentStyle.FSyncTrue &&
                    IsLinkMetaData == ParentStyle.IsLinkMetaData &&
                    SmallInteger == ParentStyle.SmallInteger &&
                    Sharing == ParentStyle.Sharing;

                // Borders and fills are compared by the stored objects' Equals, so two different
                // positions holding equal contents still count as linked. Font and number format
                // compare positions only.
                TestEndMarker.LinkedBorder = ConfigLock.FormatProvider[ModifierKeys].Equals(ConfigLock.FormatProvider[ParentStyle.ModifierKeys]);
                TestEndMarker.LinkedFill = ConfigLock.CairoColor[InlinePhi].Equals(ConfigLock.CairoColor[ParentStyle.InlinePhi]);
                TestEndMarker.LinkedFont = UITypeUri == ParentStyle.UITypeUri;
                TestEndMarker.LinkedNumericFormat = IsRunningDebug == ParentStyle.IsRunningDebug;
                TestEndMarker.LinkedProtection = StartYear == ParentStyle.StartYear && FormIndex == ParentStyle.FormIndex;
            }
            // AutomaticChoose is cleared once the flags are resolved, so the stored TLinkedStyle
            // holds only concrete link flags.
            TestEndMarker.AutomaticChoose = false;
        }

        /// <summary>
        /// Registers a parent style by name. RegisterSkills returns an id and, through StyleIndex,
        /// a second value; a negative id yields 0 and registers nothing. Otherwise GetPoints3 adds
        /// the style built by ReverseRule, and the new position is recorded under the name in
        /// NamedProperty, the same object the constructor queried with BoxIfNeeded.
        /// </summary>
        private int RedirectToCall(string CompletionTime, OpenIdLogin WaitingForLock)
        {
            int StyleIndex;
            int ParentId = FatalException.RegisterSkills(CompletionTime, out StyleIndex);
            if (ParentId < 0) return 0;
            int ReturnCode = WaitingForLock.GetPoints3(FatalException.ReverseRule(ParentId, StyleIndex), CompletionTime);
            WaitingForLock.NamedProperty.TraceException(CompletionTime, ReturnCode);
            return ReturnCode;
        }

        /// <summary>
        /// Builds a record from raw values without touching any list, so the positions passed in
        /// must be valid in the lists later used with this record. For style records, VolumeInfo
        /// and WhiteSpaceText are ignored in favour of 4095 and false.
        /// </summary>
        internal OpenIdProvider(int SqlServer, int SubSomething, int MessagesSent, int RelatedSymbols, bool DBProvider, int VolumeInfo, THFlxAlignment SelectionBrush, TVFlxAlignment NextInChain,
            bool FormsService, bool DeliveryDate, bool NotNullTwo, bool IsDeferred, bool WhiteSpaceText, int ValueOne, TFlxReadingOrder OldPassword, int EmailHash, bool UrlReferrer, TLinkedStyle ReadCallCount): base()
        {
            GetShortName(224);

            this.UITypeUri = SqlServer;
            this.IsRunningDebug = SubSomething;
            this.InlinePhi = MessagesSent;
            this.ModifierKeys = RelatedSymbols;
            this.InstanceField = DBProvider;
            if (DBProvider) this.ExclusiveOr = 4095;
            else this.ExclusiveOr = VolumeInfo;
            this.AllNames = SelectionBrush;
            this.IsInDesignTool = NextInChain;
            this.StartYear = FormsService;
            this.FormIndex = DeliveryDate;
            this.IndexValue = NotNullTwo;
            this.SmallInteger = IsDeferred;
            this.AllLayouts = DBProvider ? false : WhiteSpaceText;
            // ValueOne, OldPassword and EmailHash are truncated to a byte; for example, 300
            // becomes 44.
            this.FSyncTrue = (byte)ValueOne;
            this.Sharing = (byte)(int)OldPassword;
            this.IsLinkMetaData  = (byte)EmailHash;
            this.SessionCount = UrlReferrer;
            // ReadCallCount is stored as is, not cloned, so clearing AutomaticChoose on the next
            // line also changes the caller's instance.
            this.TestEndMarker = ReadCallCount;
            this.TestEndMarker.AutomaticChoose = false;
        }

        /// <summary>
        /// Moves the border and fill positions from one pair of lists to another. Each current
        /// entry is looked up in the source list and added to the target, and the positions the
        /// target returns replace the old ones. Font and number-format positions are left
        /// unchanged.
        /// </summary>
        internal void IsClass(ReplayProxy LastListType, ReplayProxy OpenWindows, ValueTypes CartSuppliers, ValueTypes SystemState)
        {
            ModifierKeys = OpenWindows.SetTimeRange(LastListType[ModifierKeys]);
            InlinePhi = SystemState.WriteChunk(CartSuppliers[InlinePhi]);
        }

        /// <summary>
        /// Copies from ShouldValidate each group whose link flag is set and leaves unlinked groups
        /// as they are. Example: with only LinkedFill set, just InlinePhi changes; with
        /// LinkedAlignment set, all eight alignment values are copied together.
        /// </summary>
        internal void GetDocument(OpenIdProvider ShouldValidate)
        {
            if (TestEndMarker.LinkedNumericFormat)
            {
                IsRunningDebug = ShouldValidate.IsRunningDebug;
            }

            if (TestEndMarker.LinkedFont)
            {
                UITypeUri = ShouldValidate.UITypeUri;
            }

            if (TestEndMarker.LinkedAlignment)
            {
                AllNames = ShouldValidate.AllNames;
                IndexValue = ShouldValidate.IndexValue;
                IsInDesignTool = ShouldValidate.IsInDesignTool;
                OptionKeyword = ShouldValidate.OptionKeyword;
                FSyncTrue = ShouldValidate.FSyncTrue;
                IsLinkMetaData = ShouldValidate.IsLinkMetaData;
                SmallInteger = ShouldValidate.SmallInteger;
                Sharing = ShouldValidate.Sharing;
            }

            if (TestEndMarker.LinkedBorder)
            {
                ModifierKeys = ShouldValidate.ModifierKeys;
            }

            if (TestEndMarker.LinkedFill)
            {
                InlinePhi = ShouldValidate.InlinePhi;
            }

            if (TestEndMarker.LinkedProtection)
            {
                StartYear = ShouldValidate.StartYear;
                FormIndex = ShouldValidate.FormIndex;
            }
        }

        /// <summary>
        /// Clones with MemberwiseClone, then gives the copy its own TLinkedStyle. GetShortName
        /// installs a fresh one, and when the original has flags, a Clone of them replaces it, so
        /// changing the copy's link flags leaves the original untouched.
        /// </summary>
        protected override LogOnModel BuildList(CoreTick InitialValue)
		{
            OpenIdProvider Result = (OpenIdProvider)this.MemberwiseClone();
            Result.GetShortName(KEYWORD);
            if (TestEndMarker != null) Result.TestEndMarker = (TLinkedStyle)TestEndMarker.Clone();
			return Result;
		}


        #region Properties
        /// <summary>
        /// Exposes the stored font position without the CompareUnary adjustment.
        /// </summary>
        public int Classification
        {
            get {return UITypeUri;}
            set {UITypeUri = value;}
        }

        public int EventMinute
        {
            get { return IsRunningDebug;}
            set { IsRunningDebug = value;}
        }

        public int NormalizedUri
        {
            get {return ModifierKeys;}
            set {ModifierKeys = value;}
        }

        public int Fragment
        {
            get {return InlinePhi;}
            set {InlinePhi = value;}
        }

        /// <summary>
        /// Read-only: whether the record is a style is fixed by the constructor or decoder.
        /// </summary>
        public bool Member4
        {
            get {return InstanceField;}
        }

        public int TimeLocked
        {
            get {return ExclusiveOr;}
            set {ExclusiveOr = value;}
        }

        /// <summary>
        /// AllNames through Sharing are stored in Revision, and Equals and GetHashCode reach those
        /// values through these properties.
        /// </summary>
        public THFlxAlignment AllNames
        {
            get {return Revision.Scroll;}
            set {Revision.Scroll = value;}
        }

        public TVFlxAlignment IsInDesignTool
        {
            get {return Revision.SearchInfo;}
            set {Revision.SearchInfo = value;}
        }

        public byte FSyncTrue
        {
            get {return Revision.MaxReadCount;}
            set {Revision.MaxReadCount = value;}
        }

        public bool IndexValue
        {
            get {return Revision.ReportErrors;}
            set {Revision.ReportErrors = value;}
        }

        public byte IsLinkMetaData
        {
            get {return Revision.SizeOrders;}
            set {Revision.SizeOrders = value;}
        }

        public bool OptionKeyword
        {
            get {return Revision.GridFS;}
            set {Revision.GridFS = value;}
        }

        public bool SmallInteger
        {
            get {return Revision.RecordRead;}
            set {Revision.RecordRead = value;}
        }

        public byte Sharing
        {
            get {return Revision.SwitchType;}
            set {Revision.SwitchType = value;}
        }

        /// <summary>
        /// StartYear and FormIndex forward to LastdayOfMonth and correspond to Locked and Hidden on
        /// TFlxFormat in the constructor and in GenerateSecret.
        /// </summary>
        public bool StartYear
        {
            get {return LastdayOfMonth.CatchBlockRole;}
            set {LastdayOfMonth.CatchBlockRole = value;}
        }

        public bool FormIndex
        {
            get {return LastdayOfMonth.LineStart;}
            set {LastdayOfMonth.LineStart = value;}
        }

        public bool GitCommitId
        {
            get {return AllLayouts;}
            set {AllLayouts = value;}
        }

        public bool NewMember
        {
            get {return SessionCount;}
            set {SessionCount = value;}
        }

        /// <summary>
        /// Returns the live TLinkedStyle, so changes made through it alter this record's link flags
        /// and its Equals result.
        /// </summary>
        public TLinkedStyle RBraceToken
        {
            get { return TestEndMarker;}
        }
        #endregion

        /// <summary>
        /// Maps the stored font position to a list position: values of 4 or more drop by one, and
        /// anything outside 0..StringB-1 becomes 0. Example with 10 fonts: 3 stays 3, 5 becomes 4,
        /// and 12 becomes 11 and then 0 because 11 is out of range.
        /// </summary>
        internal int CompareUnary(WarpData CanBeSet)
        {
             int FinalIndex = UITypeUri;
             if (FinalIndex >= 4) FinalIndex--;
             if ( FinalIndex < 0 ||  FinalIndex >= CanBeSet.StringB) FinalIndex = 0;
             return FinalIndex;
        }

        /// <summary>
        /// Reports one color. AboutMe, when given, receives its ARGB value under MasterStatus and
        /// whether it is indexed. Indexed colors also mark their index in DataUri, and indexes
        /// outside the array are ignored. Example: indexed color 12 sets DataUri[12] when the array
        /// has more than 12 entries.
        /// </summary>
        private static void GetFieldSig(bool[] DataUri, TExcelColor BytesSent, PersonModel AboutMe, IFlexCelPalette MasterStatus)
        {
            if (AboutMe != null) AboutMe.IsNullOrEmpty(BytesSent.ToColor(MasterStatus).ToArgb(), BytesSent.ColorType == TColorType.Indexed);
            if (BytesSent.ColorType != TColorType.Indexed) return;

            int Index = BytesSent.Index;
            if (Index >= 0 && Index < DataUri.Length) DataUri[Index] = true;
        }

        /// <summary>
        /// Borders with style None are skipped, so their colors are neither reported nor marked.
        /// </summary>
        private static void SetEndLocation(bool[] IsBuiltIn, TFlxOneBorder LastEventId, PersonModel HResult, IFlexCelPalette JobFiles)
        {

            if (LastEventId.Style != TFlxBorderStyle.None) GetFieldSig(IsBuiltIn, LastEventId.Color, HResult, JobFiles);
        }

        /// <summary>
        /// Collects the colors this record shows: the five border colors, the fill colors its
        /// pattern makes visible, and the font color. The bool array is only ever set, never
        /// cleared, so calls for several records accumulate in it.
        /// </summary>
        internal void FindConference(bool[] Drawable, WarpData PageBytes, ReplayProxy Endtime, ValueTypes ShowAsPopup, PersonModel XriResolver, IFlexCelPalette TargetPath)
        {
            TFlxBorders Borders = Endtime[ModifierKeys];
            SetEndLocation(Drawable, Borders.Left, XriResolver, TargetPath);
            SetEndLocation(Drawable, Borders.Right, XriResolver, TargetPath);
            SetEndLocation(Drawable, Borders.Top, XriResolver, TargetPath);
            SetEndLocation(Drawable, Borders.Bottom, XriResolver, TargetPath);
            SetEndLocation(Drawable, Borders.Diagonal, XriResolver, TargetPath);

            TFlxFillPattern Fill = ShowAsPopup[InlinePhi];
            // Solid fills use only the foreground, other patterns use both colors, and pattern
            // None uses neither.
            if (Fill.Pattern == TFlxPatternStyle.Gradient)
            {
                if (Fill.Gradient.Stops.Length != 0) GetFieldSig(Drawable, Fill.Gradient.Stops[0].Color, XriResolver, TargetPath);
                //Only first color used. Palette here would not have any effect.
            }
            else if (Fill.Pattern != TFlxPatternStyle.None)
            {
                GetFieldSig(Drawable, Fill.FgColor, XriResolver, TargetPath);
                if (Fill.Pattern != TFlxPatternStyle.Solid) GetFieldSig(Drawable, Fill.BgColor, XriResolver, TargetPath);
            }

            // The font goes through CompareUnary, so an out-of-range position falls back to font
            // 0.
            ModuleRefProps AxesRange = PageBytes[CompareUnary(PageBytes)];
            GetFieldSig(Drawable, AxesRange.SomeBool, XriResolver, TargetPath);

        }

        /// <summary>
        /// Returns the record data.
        /// </summary>
        public byte[] DeleteNode(CV_PMFR32_NVMA PropertyKeys, int[] Optimisation)
        {
            // Builds the 20-byte body sized by LengthWorks. Optimisation, when given, maps parent
            // positions to the values written, and the seven ReadIndex fields are passed to
            // WithName together with MinPageSize whenever a color index is chosen.
            byte[] Data = new byte[LengthWorks()];
            MyResources Arrays = new MyResources(Data);

            Arrays.ScanAndOrder = UITypeUri;


            Arrays.Counter9 = IsRunningDebug;

            int ParentIndex = 4095;
            // Style records and calls without Optimisation keep 4095; otherwise the parent's
            // position goes through the map.
            if (!Member4 && (Optimisation != null)) ParentIndex = Optimisation[ExclusiveOr];

            // OpenRecent packs StartYear into bit 0, FormIndex into bit 1, AllLayouts into bit 3
            // and the parent into bits 4..15; LoadPostData reads the flags back with masks 0x1,
            // 0x2 and 0x8. Example: a locked non-style with parent mapped to 5 gives 1 + (5 << 4)
            // = 0x51, while a style gets 0xFFF0 plus bit 2. Parent values above 4095 lose their
            // high bits.
            Arrays.OpenRecent = FlexCel.Core.Preferences.TryGetEntry(StartYear, 0) +
                FlexCel.Core.Preferences.TryGetEntry(FormIndex, 1) +
                FlexCel.Core.Preferences.TryGetEntry(AllLayouts, 3) +
                ((ParentIndex << 4) & 0xFFF0);

            if (InstanceField) Arrays.OpenRecent |= 4;


            // VirtualMember holds horizontal alignment in the low bits, wrap at bit 3, vertical
            // alignment from bit 4, OptionKeyword at bit 7 and rotation from bit 8. Example:
            // horizontal 2, wrap on, vertical 1 and rotation 90 give 2 + 8 + 16 + (90 << 8) =
            // 0x5A1A.
            Arrays.VirtualMember = (int)AllNames +
                FlexCel.Core.Preferences.TryGetEntry(IndexValue, 3) +
                ((int)IsInDesignTool << 4) +
                FlexCel.Core.Preferences.TryGetEntry(OptionKeyword, 7) +
                (FSyncTrue << 8);

            // Packs four border line styles, 4 bits each, in the order left, right, top, bottom.
            // Example: left 1, right 2, top 0 and bottom 5 give 1 + 0x20 + 0x5000 = 0x5021.
            TFlxBorders Borders = PropertyKeys.Rotate180[ModifierKeys];
            Arrays.CountChanged = (int)Borders.Left.Style + ((int)Borders.Right.Style << 4) + ((int)Borders.Top.Style << 8) + ((int)Borders.Bottom.Style << 12);

            // Each border color is reduced to a 7-bit index (0..127) through WithName, which also
            // receives that border's ReadIndex slot.
            int BorderColorLeft = Borders.Left.Color.WithName(PropertyKeys.MinPageSize, TAutomaticColor.DefaultForeground, ref NextInAEL) & 0x7f;
            int BorderColorRight = Borders.Right.Color.WithName(PropertyKeys.MinPageSize, TAutomaticColor.DefaultForeground, ref StatsLock) & 0x7f;
            int BorderColorTop = Borders.Top.Color.WithName(PropertyKeys.MinPageSize, TAutomaticColor.DefaultForeground, ref ShiftMask) & 0x7f;
            int BorderColorBottom = Borders.Bottom.Color.WithName(PropertyKeys.MinPageSize, TAutomaticColor.DefaultForeground, ref CurIndent) & 0x7f;
            int BorderColorDiag = Borders.Diagonal.Color.WithName(PropertyKeys.MinPageSize, TAutomaticColor.DefaultForeground, ref MethodMapKey) & 0x7f;
            // A border with a style is never written with color 0 here; it gets 64 instead, while
            // borders with style None may keep 0.
            if (Borders.Left.Style != TFlxBorderStyle.None && BorderColorLeft == 0) BorderColorLeft = 64;
            if (Borders.Top.Style != TFlxBorderStyle.None && BorderColorTop == 0) BorderColorTop = 64;
            if (Borders.Bottom.Style != TFlxBorderStyle.None && BorderColorBottom == 0) BorderColorBottom = 64;
            if (Borders.Right.Style != TFlxBorderStyle.None && BorderColorRight == 0) BorderColorRight = 64;
            if (Borders.Diagonal.Style != TFlxBorderStyle.None && BorderColorDiag == 0) BorderColorDiag = 64;

            // TotalSize holds the left color in bits 0..6, the right color in bits 7..13 and
            // DiagonalStyle from bit 14.
            Arrays.TotalSize = BorderColorLeft + (BorderColorRight << 7) + ((int)Borders.DiagonalStyle << 14);

            TFlxFillPattern Fill = PropertyKeys.OrgCollection.CairoColor[InlinePhi];

            // Gradients are written as Solid, and the gradient itself goes to the extension
            // record. The pattern is stored minus one, matching the +1 in LoadPostData, so pattern
            // value 2 is stored as 1.
            TFlxPatternStyle modifiedType = (Fill.Pattern == TFlxPatternStyle.Gradient) ? TFlxPatternStyle.Solid: Fill.Pattern;
            // InitLocals holds the top, bottom and diagonal colors at bits 0, 7 and 14, the
            // diagonal line style at bit 21, and the pattern from bit 26. Bit 25 is set for
            // non-styles whose AwaitAwait reports extension data; the non-short-circuit & still
            // calls AwaitAwait for styles.
            Arrays.InitLocals = BorderColorTop + (BorderColorBottom << 7) + (BorderColorDiag << 14) + ((int)Borders.Diagonal.Style << 21) +
                FlexCel.Core.Preferences.TryGetEntry(!Member4 & AwaitAwait(PropertyKeys.OrgCollection), 25) +
                (((int)modifiedType - 1) << 26);

            TExcelColor FillForeground = Fill.FgColor;
            TExcelColor FillBackground = Fill.BgColor;
            if (Fill.Pattern == TFlxPatternStyle.Gradient)
            {
                FillBackground = TExcelColor.Automatic;
                if (Fill.Gradient.Stops.Length != 0) FillForeground = Fill.Gradient.Stops[0].Color;
            }

            // The automatic default each fill color falls back to depends on the pattern, and
            // ArraySByte and TestVersion give opposite answers for the same pattern.
            TAutomaticColor ForegroundAuto = ArraySByte(Fill.Pattern);
            TAutomaticColor BackgroundAuto = TestVersion(Fill.Pattern);
            // CellEditor holds the foreground index in bits 0..6, the background index in bits
            // 7..13 and SessionCount at bit 14.
            Arrays.CellEditor = (FillForeground.WithName(PropertyKeys.MinPageSize, BackgroundAuto, ref VS2010Project) & 0x7f) +
                ((FillBackground.WithName(PropertyKeys.MinPageSize, ForegroundAuto, ref AskForEndTime) & 0x7f) << 7) +
                FlexCel.Core.Preferences.TryGetEntry(SessionCount, 14);

            TLinkedStyle LinkedStyle = TestEndMarker;
            // Link bits are inverted: a set bit means the group is not linked. Example: a record
            // with only LinkedFont false gets 0x800.
            int LinkNumFmt = LinkedStyle.LinkedNumericFormat? 0: 0x400;
            int LinkFonts = LinkedStyle.LinkedFont ? 0 : 0x800;
            int LinkAlign = LinkedStyle.LinkedAlignment ? 0 : 0x1000;
            int LinkBord = LinkedStyle.LinkedBorder ? 0 : 0x2000;
            int LinkFill = LinkedStyle.LinkedFill ? 0 : 0x4000;
            int LinkProt = LinkedStyle.LinkedProtection ? 0 : 0x8000;

            // An indent over 15 is clamped for this field only. The full value goes into the
            // extension entry that GetOptionParts writes, which AwaitAwait and GetAcl account for.
            // Example: indent 20 is written as 15 here.
            int IsLinkMetaDataFix = IsLinkMetaData;
            if (IsLinkMetaDataFix > 15) IsLinkMetaDataFix = 15; //We cannot set more than 15 here.
            // IsObjectId holds the indent in bits 0..3, SmallInteger at bit 4, BlueChannel at bit
            // 5, the reading order in bits 6..7 (higher bits are dropped) and the link bits in
            // 10..15.
            Arrays.IsObjectId = (IsLinkMetaDataFix & 15) + FlexCel.Core.Preferences.TryGetEntry(SmallInteger, 4) + FlexCel.Core.Preferences.TryGetEntry(BlueChannel, 5) +
                ((Sharing << 6) & 0xC0) + LinkNumFmt + LinkFonts + LinkAlign + LinkBord + LinkFill + LinkProt;

            return Data;
        }

        /// <summary>
        /// Its result is passed with the fill background color to WithName in DeleteNode: the
        /// foreground default for Gradient and Solid, the background default otherwise.
        /// </summary>
        public static TAutomaticColor ArraySByte(TFlxPatternStyle LongValue)
        {
            switch (LongValue)
            {
                case TFlxPatternStyle.Gradient:
                case TFlxPatternStyle.Solid:
                    return TAutomaticColor.DefaultForeground;

                default:
                    return TAutomaticColor.DefaultBackground;
            }
        }

        /// <summary>
        /// Mirror of ArraySByte; DeleteNode passes its result with the fill foreground color.
        /// </summary>
        public static TAutomaticColor TestVersion(TFlxPatternStyle SelectedThread)
        {
            switch (SelectedThread)
            {
                case TFlxPatternStyle.Gradient:
                case TFlxPatternStyle.Solid:
                    return TAutomaticColor.DefaultBackground;

                default:
                    return TAutomaticColor.DefaultForeground;
            }
        }

        /// <summary>
        /// Decodes the layout DeleteNode produces. Positions and flags come from the MyResources
        /// views, borders and fill are rebuilt and added to the given lists, and the link bits are
        /// inverted back. Truncated, when present, remaps the parent position of non-style records.
        /// </summary>
        private void LoadPostData(byte[] NonceStrength, ReplayProxy ExcludedDates, ValueTypes PageRanges, XmlMockAdapter Truncated)
        {
            MyResources Arrays = new MyResources(NonceStrength);

            //TFlxFormat
            UITypeUri = Arrays.ScanAndOrder;

            ThenIdIs(ExcludedDates, Arrays);

            IsRunningDebug = Arrays.Counter9;

            TFlxFillPattern Fill = new TFlxFillPattern();
            // The pattern is stored minus one, so one is added back here.
            Fill.Pattern = (TFlxPatternStyle)(Arrays.LetKeyword + 1);
            Fill.FgColor = TExcelColor.GetSemantics(Arrays.MaxValueCount);
            Fill.BgColor = TExcelColor.GetSemantics(Arrays.TheCookie);
            InlinePhi = PageRanges.WriteChunk(Fill);

            // Bit 14 of CellEditor, the same bit DeleteNode writes from SessionCount.
            SessionCount = (Arrays.CellEditor & 0x4000) != 0;

            //TFlxCellOptions           
            AllNames = Arrays.IsPartialPart;
            IsInDesignTool = Arrays.Symbols;
            StartYear = ((Arrays.OpenRecent & 0x1) == 0x1);
            FormIndex = ((Arrays.OpenRecent & 0x2) == 0x2);
            AllLayouts = ((Arrays.OpenRecent & 0x8) == 0x8);
            IndexValue = ((Arrays.VirtualMember & 0x8) == 0x8);
            OptionKeyword = ((Arrays.VirtualMember & 0x80) == 0x80);
            SmallInteger = ((Arrays.IsObjectId & 0x0010) == 0x0010);
            BlueChannel = false; //Reserved must be false.
            Sharing = (byte)((Arrays.IsObjectId & 0xC0) >> 6);
            FSyncTrue = NonceStrength[7]; //Rotation
            IsLinkMetaData = (byte)(Arrays.IsObjectId & 0x000F);
            InstanceField = Arrays.CallbackUri;
            // Styles, and decodes without Truncated, keep the raw parent value; otherwise
            // PrintMessage translates it.
            ExclusiveOr = Truncated == null || InstanceField ? Arrays.ServiceUris : Truncated.PrintMessage(Arrays.ServiceUris);

            // A clear bit means linked, so a record with none of 0x400..0x8000 set follows its
            // parent in every group.
            int Linked = Arrays.IsObjectId;
            TestEndMarker = new TLinkedStyle();
            TestEndMarker.AutomaticChoose = false;
            TestEndMarker.LinkedNumericFormat = (Linked & 0x400) == 0;
            TestEndMarker.LinkedFont = (Linked & 0x800) == 0;
            TestEndMarker.LinkedAlignment = (Linked & 0x1000) == 0;
            TestEndMarker.LinkedBorder = (Linked & 0x2000) == 0;
            TestEndMarker.LinkedFill = (Linked & 0x4000) == 0;
            TestEndMarker.LinkedProtection = (Linked & 0x8000) == 0;
        }

        /// <summary>
        /// Rebuilds the borders from the packed fields, registers them and stores the returned
        /// position. The second arguments 4 and 7 match the 4-bit style and 7-bit color spacing
        /// DeleteNode uses. The diagonal reads use 21 and 14, the bit positions DeleteNode uses for
        /// the diagonal line style and color.
        /// </summary>
        private void ThenIdIs(ReplayProxy Nonces, MyResources ComboBox)
        {
            TFlxBorders Borders = new TFlxBorders();
            Borders.Left.Style = ComboBox.UnBind(10, 0x0000);
            Borders.Right.Style = ComboBox.UnBind(10, 4);
            Borders.Top.Style = ComboBox.UnBind(11, 0x0000);
            Borders.Bottom.Style = ComboBox.UnBind(11, 4);

            Borders.Left.Color = TExcelColor.GetSemantics(ComboBox.CheckInteger(12, 0x0000));
            Borders.Right.Color = TExcelColor.GetSemantics(ComboBox.CheckInteger(12, 7));

            Borders.Top.Color = TExcelColor.GetSemantics(ComboBox.CheckInteger(14, 0x0000));
            Borders.Bottom.Color = TExcelColor.GetSemantics(ComboBox.CheckInteger(14, 7));

            Borders.Diagonal.Style = ComboBox.StartReceive(14, 21);
            Borders.Diagonal.Color = TExcelColor.GetSemantics(ComboBox.NoContinuation(14, 14));
            Borders.DiagonalStyle = ComboBox.IsUnreachable;

            ModifierKeys = Nonces.SetTimeRange(Borders);
        }

        /// <summary>
        /// Decodes the other layout, which has fewer fields than LoadPostData. Rotation and link
        /// flags come from byte 7, and the borders are decoded through Adjust after the fill is
        /// registered.
        /// </summary>
        private void IgnoreMethods(byte[] IsDebugging, ReplayProxy RequiredText, ValueTypes RawOptions, XmlMockAdapter ResultPaths)
        {
            MyResources Arrays = new MyResources(IsDebugging);

            //TFlxFormat
            UITypeUri = Arrays.ScanAndOrder;

            IsRunningDebug = Arrays.Counter9;
            StartYear = ((Arrays.OpenRecent & 0x1) == 0x1);
            FormIndex = ((Arrays.OpenRecent & 0x2) == 0x2);
            InstanceField = Arrays.CallbackUri;
            ExclusiveOr = ResultPaths == null || InstanceField ? Arrays.ServiceUris : ResultPaths.PrintMessage(Arrays.ServiceUris);

            AllNames = Arrays.IsPartialPart;
            IsInDesignTool = Arrays.Symbols;
            IndexValue = ((Arrays.VirtualMember & 0x8) == 0x8);
            Byte Options = IsDebugging[7];
            // Only two bits of byte 7 encode rotation, so just four angles are possible. Example:
            // byte 7 = 0x06 gives 2, so rotation 90, and its bit 0x4 also marks the number format
            // as not linked.
            switch (IsDebugging[7] & 3)
            {
                case 1:
                    FSyncTrue = 255;
                    break;
                case 2:
                    FSyncTrue = 90;
                    break;
                case 3:
                    FSyncTrue = 180;
                    break;
                default:
                    FSyncTrue = 0;
                    break;
            }

            TestEndMarker = new TLinkedStyle();
            TestEndMarker.AutomaticChoose = false;
            // The upper six bits of the same byte are link bits, inverted as in LoadPostData: a
            // set bit means not linked.
            TestEndMarker.LinkedNumericFormat = (Options & 0x4) == 0;
            TestEndMarker.LinkedFont = (Options & 0x8) == 0;
            TestEndMarker.LinkedAlignment = (Options & 0x10) == 0;
            TestEndMarker.LinkedBorder = (Options & 0x20) == 0;
            TestEndMarker.LinkedFill = (Options & 0x40) == 0;
            TestEndMarker.LinkedProtection = (Options & 0x80) == 0;

            // As in LoadPostData, the pattern is stored minus one and the value is re-added below.
            TFlxFillPattern Fill = new TFlxFillPattern();
            Fill.FgColor = TExcelColor.GetSemantics(Arrays.SkipReason);
            Fill.BgColor = TExcelColor.GetSemantics(Arrays.DateWithAllDay);
            Fill.Pattern = (TFlxPatternStyle)(Arrays.UrlData + 1);
            InlinePhi = RawOptions.WriteChunk(Fill);

         
            Adjust(RequiredText, Arrays);
        }

        /// <summary>
        /// Border decoder for the IgnoreMethods layout. Styles and colors come from different
        /// offsets than in ThenIdIs, and no diagonal is read, so the diagonal keeps its defaults.
        /// </summary>
        private void Adjust(ReplayProxy MessageCounter, MyResources TableEndpoint)
        {
            TFlxBorders Borders = new TFlxBorders();
            Borders.Left.Style = TableEndpoint.GetDoubleValue(12, 0x3);
            Borders.Right.Style = TableEndpoint.GetDoubleValue(12, 6);

            Borders.Top.Style = TableEndpoint.GetDoubleValue(12, 0x0000);
            Borders.Bottom.Style = TableEndpoint.GetDoubleValue(10, 6);

            Borders.Left.Color = TExcelColor.GetSemantics(TableEndpoint.CheckInteger(14, 0x0000));
            Borders.Right.Color = TExcelColor.GetSemantics(TableEndpoint.CheckInteger(14, 7));

            Borders.Top.Color = TExcelColor.GetSemantics(TableEndpoint.CheckInteger(13, 1));
            Borders.Bottom.Color = TExcelColor.GetSemantics(TableEndpoint.CheckInteger(11, 1));
            ModifierKeys = MessageCounter.SetTimeRange(Borders);
        }

        /// <summary>
        /// Resolves an indexed color through the palette into a concrete color; colors of any other
        /// type are returned unchanged.
        /// </summary>
        internal static TExcelColor TryGetArity(IFlexCelPalette CompensationId, TExcelColor VenuePage)
        {
            if (VenuePage.ColorType != TColorType.Indexed) return VenuePage;
            return (TExcelColor)VenuePage.ToColor(CompensationId);
        }


        /// <summary>
        /// Rebuilds a TFlxFormat from the stored positions. Borders and fill are cloned from the
        /// lists so edits to the result stay off the list entries, the font comes from the adjusted
        /// position, and the parent is looked up by ShowNode only for non-styles.
        /// </summary>
        internal TFlxFormat GenerateSecret(ColdObservable BaseURI, WarpData IndentLengths, MvxViewModel PagePos, ReplayProxy PublicBlobName, ValueTypes SequenceNumber)
        {
            TFlxFormat Result = new TFlxFormat();

            Result.Borders = ((TFlxBorders)(PublicBlobName[ModifierKeys]).Clone());
            Result.FillPattern = SequenceNumber[InlinePhi].Clone();
            Result.Font = IndentLengths[CompareUnary(IndentLengths)].CreateBaseName();
            Result.Format = PagePos.ConvertToChar(IsRunningDebug);
            Result.HAlignment = AllNames;
            Result.Hidden = FormIndex;
            Result.Indent = IsLinkMetaData;
            Result.IsStyle = InstanceField;
            Result.LinkedStyle.Assign(TestEndMarker);
            Result.Lotus123Prefix = AllLayouts;
            Result.Locked = StartYear;
            Result.ParentStyle = null;
            if (!InstanceField) Result.ParentStyle = BaseURI.ShowNode(ExclusiveOr);
            Result.Rotation = FSyncTrue;
            Result.ReadingOrder = (TFlxReadingOrder)Sharing;
            Result.ShrinkToFit = SmallInteger;
            Result.VAlignment = IsInDesignTool;
            Result.WrapText = IndexValue;
            return Result;
        }

        /// <summary>
        /// Writes the alternate layout after the base data: record id 224, the adjusted font
        /// position, a number-format position, four 0xFF bytes, protection bits, an alignment word
        /// with border-presence bits, the fill foreground and four border colors.
        /// </summary>
        internal override void ParseDecimal(MedianData OmitRootObject, int AppDomainID, Router1 FileID)
        {
            base.ParseDecimal(OmitRootObject, AppDomainID, FileID);

            OmitRootObject.GetHttpClient(224); // Sets the record id.

            int RealUITypeUri = UITypeUri;
            // Positions above 4 drop by one. Example: 6 is written as 5, while 4 stays 4.
            if (RealUITypeUri > 4) RealUITypeUri--;
            OmitRootObject.ReadDocument((ushort)RealUITypeUri);


            int RealIsRunningDebug = IsRunningDebug;
            // The format position is turned into its string and looked up again with DoKeyPress on
            // the same YesterdayLower; the lookup result, not IsRunningDebug, is what gets
            // written.
            string Nf = FileID.BaseReader.YesterdayLower.ConvertToChar(RealIsRunningDebug);
            OmitRootObject.ReadDocument((ushort)FileID.BaseReader.YesterdayLower.DoKeyPress(Nf));

            Byte[] Protections = new Byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
            OmitRootObject.ChangeLinePart(Protections, 0, Protections.Length);

            // The protection word uses 0x2 for StartYear, 0x4 for FormIndex and 0x8 for
            // AllLayouts; bit 0x1 stays clear.
            int Protect = 0;
            if (StartYear) Protect |= 0x2;
            if (FormIndex) Protect |= 0x4;
            if (AllLayouts) Protect |= 0x8;
            OmitRootObject.ReadDocument((ushort)Protect);

            // Horizontal alignment and wrap (bit 3) share one byte. Vertical alignment keeps two
            // bits and is stored plus one, so value 2 becomes 3.
            Byte HorzAlignmentMasked = (byte)((int)AllNames + FlexCel.Core.Preferences.TryGetEntry(IndexValue, 3));
            Byte VertAlignmentMasked = (byte)((((int)IsInDesignTool) & 3) + 1);

            TFlxBorders Borders = FileID.BaseReader.FormatProvider[this.ModifierKeys];
            Byte Lines = 0;
            if (Borders.Left.Style != TFlxBorderStyle.None) Lines |= 0x02;
            if (Borders.Right.Style != TFlxBorderStyle.None) Lines |= 0x08;
            if (Borders.Top.Style != TFlxBorderStyle.None) Lines |= 0x01;
            if (Borders.Bottom.Style != TFlxBorderStyle.None) Lines |= 0x04;

            OmitRootObject.ReadDocument((ushort)(HorzAlignmentMasked | (VertAlignmentMasked << 4) | (Lines << 8)));
            OmitRootObject.ReadDocument(0xFF);


            TFlxFillPattern Fill = FileID.BaseReader.CairoColor[InlinePhi];
            // Pattern None, or a raw value of 0, writes 0xff in place of a color.
            if (Fill.Pattern != TFlxPatternStyle.None && (int)Fill.Pattern != 0)
                OmitRootObject.ReadDocument(Fill.FgColor.NotNullSubtype(FileID.Inline, TAutomaticColor.DefaultForeground));
            else OmitRootObject.ReadDocument(0xff);

            // Border colors are written in the order top, left, bottom, right, each passed through
            // NotNullSubtype with FileID.Inline and DefaultForeground.
            OmitRootObject.GetHttpClient(Borders.Top.Color.NotNullSubtype(FileID.Inline, TAutomaticColor.DefaultForeground));
            OmitRootObject.GetHttpClient(Borders.Left.Color.NotNullSubtype(FileID.Inline, TAutomaticColor.DefaultForeground));
            OmitRootObject.GetHttpClient(Borders.Bottom.Color.NotNullSubtype(FileID.Inline, TAutomaticColor.DefaultForeground));
            OmitRootObject.GetHttpClient(Borders.Right.Color.NotNullSubtype(FileID.Inline, TAutomaticColor.DefaultForeground));

            OmitRootObject.ReadDocument(0);
        }

        /// <summary>
        /// Exposes the record id set by GetShortName.
        /// </summary>
        internal override int CuisinesGerman
        {
            get {return KEYWORD;}
        }

        /// <summary>
        /// This override always raises ErrInternal; the record is written by MiDarkRed, which takes
        /// the parent map and color state it needs.
        /// </summary>
        internal override void ScrollDown(MongoUtils IsSkip, CV_PMFR32_NVMA CurrentProcess, int ViewModelPath)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
        }

        /// <summary>
        /// Writes the header (record id and the 20-byte length), then the DeleteNode body, and
        /// passes the same bytes to EndpointModel.WriteOperand, which updates ExportedTypes by
        /// reference.
        /// </summary>
        internal void MiDarkRed(MongoUtils IsCacheValid, CV_PMFR32_NVMA CanRedo, int Lastname, int[] IsImported, ref uint ExportedTypes)
        {
            IsCacheValid.Diamond((ushort)KEYWORD, (ushort)LengthWorks());
            Byte[] Data = DeleteNode(CanRedo, IsImported);
            IsCacheValid.HasCondition(Data, Data.Length);
            EndpointModel.WriteOperand(Data, ref ExportedTypes);
        }

        /// <summary>
        /// Writes a fixed 20-byte body under id 224 without any record instance, and passes it to
        /// WriteOperand the same way MiDarkRed does.
        /// </summary>
        internal static void SetOffset(MongoUtils InvalidUri, ref uint ILRange)
        {
            Byte[] Data = new Byte[] { 0, 0, 0, 0, 0xf5, 0xff, 0x20, 0, 0, 0xF4, 0, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0x20 };

            InvalidUri.Diamond(224, (ushort)Data.Length);
            InvalidUri.HasCondition(Data, Data.Length);
            EndpointModel.WriteOperand(Data, ref ILRange);
        }

        /// <summary>
        /// Body size: DeleteNode allocates exactly this many bytes, and MiDarkRed writes this
        /// length in the header.
        /// </summary>
        internal override int LengthWorks()
        {
            return 20;
        }

        /// <summary>
        /// Adds 4 for the header's two 16-bit values.
        /// </summary>
        internal override int ChannelGetter()
        {
            return LengthWorks() + 4;
        }

        /// <summary>
        /// Compares every stored position and flag, the link flags and Oauth2ScopeBox. Positions
        /// are compared rather than list contents, so records with equal borders at different
        /// positions are not equal.
        /// </summary>
        public override bool Equals(object MemberMapping)
        {
            OpenIdProvider Frm = MemberMapping as OpenIdProvider;
            if (Frm == null) return false;

            if (UITypeUri != Frm.UITypeUri) return false;
            if (IsRunningDebug != Frm.IsRunningDebug) return false;
            if (AllNames != Frm.AllNames) return false;
            if (IsInDesignTool != Frm.IsInDesignTool) return false;
            if (StartYear != Frm.StartYear) return false;
            if (FormIndex != Frm.FormIndex) return false;
            if (IndexValue != Frm.IndexValue) return false;
            if (SmallInteger != Frm.SmallInteger) return false;
            if (AllLayouts != Frm.AllLayouts) return false;
            if (FSyncTrue != Frm.FSyncTrue) return false;
            if (OptionKeyword != Frm.OptionKeyword) return false;
            if (Sharing != Frm.Sharing) return false;
            if (BlueChannel  != Frm.BlueChannel) return false;
            if (IsLinkMetaData != Frm.IsLinkMetaData) return false;
            if (SessionCount != Frm.SessionCount) return false;
            if (InstanceField != Frm.InstanceField) return false;
            if (ExclusiveOr != Frm.ExclusiveOr) return false;
            if (InlinePhi != Frm.InlinePhi) return false;
            if (!TestEndMarker.Equals(Frm.TestEndMarker)) return false;
            if (ModifierKeys != Frm.ModifierKeys) return false;
            if (!object.Equals(Oauth2ScopeBox, Frm.Oauth2ScopeBox)) return false;
            return true;
        }

        /// <summary>
        /// Computed once and cached in DefaultMember; ReplaceChar3 and OnClose clear the cache.
        /// </summary>
        public override int GetHashCode()
        {
            if (DefaultMember != 0) return DefaultMember;

            DefaultMember = CastType.ComputeHash(UITypeUri.GetHashCode(), ModifierKeys.GetHashCode(), IsRunningDebug.GetHashCode(),
                (int)AllNames, (int)IsInDesignTool, StartYear.GetHashCode(), FormIndex.GetHashCode(), IndexValue.GetHashCode(), SmallInteger.GetHashCode(),
                AllLayouts.GetHashCode(), FSyncTrue.GetHashCode(), OptionKeyword.GetHashCode(), Sharing.GetHashCode(), BlueChannel.GetHashCode(),
                IsLinkMetaData.GetHashCode(), SessionCount.GetHashCode(), InlinePhi.GetHashCode(), TestEndMarker.GetHashCode(), InstanceField.GetHashCode(), ExclusiveOr.GetHashCode());
            return DefaultMember;
        }

        /// <summary>
        /// Builds the color for one extension entry from its bytes with BitwiseNot. When the color
        /// it replaces was indexed, it records the details in the slot's ReadIndex, then returns
        /// the new color for the caller to store.
        /// </summary>
        private static TExcelColor StopHovering(TExcelColor AddedItems, CloudsEffect Levels, OpenIdLogin Subtotal, ref ReadIndex ExitFlag)
        {
            TExcelColor FieldValue = TExcelColor.BitwiseNot(Levels.UserEmail);
            ThenHasOne(AddedItems, Subtotal, ref ExitFlag, FieldValue);
            return FieldValue;
        }

        /// <summary>
        /// Records only indexed originals. The slot keeps the replacement color, the palette
        /// version, the ARGB of the old index under the current palette, its fallback value and,
        /// for theme replacements, the theme color; non-indexed originals leave the slot untouched.
        /// </summary>
        private static void ThenHasOne(TExcelColor Sensitive, OpenIdLogin UrlPrefix, ref ReadIndex SourceIds, TExcelColor TestStream)
        {
            if (Sensitive.ColorType == TColorType.Indexed)
            {
                SourceIds.IsFatalEnabled = TestStream;
                SourceIds.InternalSet = UrlPrefix.ConnectionMode.GetColorPaletteVersion();
                SourceIds.DayMap = Sensitive.ToColor(UrlPrefix.ConnectionMode).ToArgb();
                SourceIds.MediaType = Sensitive.FallbackValue;
                if (TestStream.ColorType == TColorType.Theme) SourceIds.ReleaseManage = UrlPrefix.ConnectionMode.GetColorTheme(TestStream.Theme);
            }
        }

        /// <summary>
        /// Applies extension entries from OptAttributes to this record. Entries are read in
        /// sequence from offset 20, with GetList advancing the offset, and each kind updates a
        /// color, the gradient, the font scheme or the indent. The borders and fill are then
        /// re-registered, and the returned positions replace the old ones.
        /// </summary>
        internal void OnClose(TypeOfMethod OptAttributes, OpenIdLogin AsObjectId)
        {
            // Positions change below, so the cached hash is cleared first.
            DefaultMember = 0;
            int MessagesProcessed = 20;
            // The borders are cloned so edits stay off the shared list entry until AddCollection
            // stores the result.
            TFlxBorders Borders = (TFlxBorders)AsObjectId.FormatProvider[ModifierKeys].Clone();
            TFlxFillPattern Fill = AsObjectId.CairoColor[InlinePhi];
            for (int t = 0; t < OptAttributes.PageBytes; t++)
            {
                CloudsEffect Cf = OptAttributes.GetList(ref MessagesProcessed);
                switch (Cf.Wildcard )
                {
                    case CollectionInfo.NoNewTimeRetry: //Fill Fg
                        Fill.FgColor = StopHovering(Fill.FgColor, Cf, AsObjectId, ref VS2010Project);
                        break;
                    case CollectionInfo.NoLocation: //Fill Bg
                        Fill.BgColor = StopHovering(Fill.BgColor, Cf, AsObjectId, ref AskForEndTime);
                        break;
                    // A gradient entry replaces the fill's gradient. When the gradient has stops,
                    // its first stop's color is recorded in the foreground slot against the
                    // current foreground; a null or empty gradient skips that step.
                    case CollectionInfo.ScopeOption: //Gradient Color.
                        Fill.Gradient = LogReaderUtils.FakeContacts(Cf.UserEmail, 0);
                        if (Fill.Gradient == null || Fill.Gradient.Stops.Length == 0) break;
                        ThenHasOne(Fill.FgColor, AsObjectId, ref VS2010Project, Fill.Gradient.Stops[0].Color);
                        break;
                    case CollectionInfo.BadOtp: //Top Border
                        Borders.Top.Color = StopHovering(Borders.Top.Color, Cf, AsObjectId, ref ShiftMask);
                        break;
                    case CollectionInfo.InternalStore: //Bottom border
                        Borders.Bottom.Color = StopHovering(Borders.Bottom.Color, Cf, AsObjectId, ref CurIndent);
                        break;
                    case CollectionInfo.StepSize: //Left border
                        Borders.Left.Color = StopHovering(Borders.Left.Color, Cf, AsObjectId, ref NextInAEL);
                        break;
                    case CollectionInfo.CharSetAuto: //Right border
                        Borders.Right.Color = StopHovering(Borders.Right.Color, Cf, AsObjectId, ref StatsLock);
                        break;
                    case CollectionInfo.SelectedFont: //Diagonal border
                        Borders.Diagonal.Color = StopHovering(Borders.Diagonal.Color, Cf, AsObjectId, ref MethodMapKey);
                        break;
                    // Font color and scheme changes go to the font at CompareUnary's position
                    // through Replace6 and RawEquals, which receive the whole Participant list;
                    // this record's font position is not changed.
                    case CollectionInfo.FHasAlloca: //FontColor
                        ModuleRefProps TestFont = AsObjectId.Participant[CompareUnary(AsObjectId.Participant)];
                        TestFont.Replace6(AsObjectId.Participant, StopHovering(TestFont.SomeBool, Cf, AsObjectId, ref TestFont.Conversions));
                        break;

                    case CollectionInfo.LineText: //Font Scheme.
                        TFontScheme Scheme = TFontScheme.None;
                        // A first byte of 1 selects Major, 2 selects Minor, and anything else
                        // leaves None.
                        switch (Cf.UserEmail[0])
                        {
                            case 1:
                                Scheme = TFontScheme.Major;
                                break;
                            case 2:
                                Scheme = TFontScheme.Minor;
                                break;
                        }
                        ModuleRefProps TestFont2 = AsObjectId.Participant[CompareUnary(AsObjectId.Participant)];
                        TestFont2.RawEquals(AsObjectId.Participant, Scheme);
                        break;
                    case CollectionInfo.TooBusy:
                        // The indent is cast to byte, so only the low 8 bits are kept. It may
                        // exceed 15, which DeleteNode clamps and GetOptionParts writes in full up
                        // to 250.
                        IsLinkMetaData = (byte)FlexCel.Core.Preferences.CreateField(Cf.UserEmail, 0);
                        break;
                }
            }
            ModifierKeys = AsObjectId.FormatProvider.AddCollection(ModifierKeys, Borders);
            InlinePhi = AsObjectId.CairoColor.OnRowDeleted(InlinePhi, Fill);

        }

        /// <summary>
        /// True only for colors that are neither automatic nor indexed, the only colors SetRhc
        /// counts and RemoveFile writes.
        /// </summary>
        private static bool ReadValue(TExcelColor FieldHandle)
        {
            if (FieldHandle.ColorType == TColorType.Automatic || FieldHandle.ColorType == TColorType.Indexed)
                return false;
            return true;
        }

        /// <summary>
        /// Reports whether this record needs extension data. It is always false for the BIFF
        /// version tested first. Otherwise it is true when any fill, border or font color passes
        /// ReadValue, the fill is a gradient, the font has a scheme, or the indent is above 15.
        /// </summary>
        internal bool AwaitAwait(OpenIdLogin ContinueToken)
        {
            if (ContinueToken.ConnectionMode.XlsBiffVersion == TXlsBiffVersion.Excel2003) return false;

            if (ReadValue(ContinueToken.CairoColor[InlinePhi].FgColor)) return true;
            if (ReadValue(ContinueToken.CairoColor[InlinePhi].BgColor)) return true;
            if (ContinueToken.CairoColor[InlinePhi].Pattern == TFlxPatternStyle.Gradient) return true;

            if (ReadValue(ContinueToken.FormatProvider[ModifierKeys].Top.Color)) return true;
            if (ReadValue(ContinueToken.FormatProvider[ModifierKeys].Bottom.Color)) return true;
            if (ReadValue(ContinueToken.FormatProvider[ModifierKeys].Left.Color)) return true;
            if (ReadValue(ContinueToken.FormatProvider[ModifierKeys].Right.Color)) return true;
            if (ReadValue(ContinueToken.FormatProvider[ModifierKeys].Diagonal.Color)) return true;

            if (ReadValue(ContinueToken.Participant[CompareUnary(ContinueToken.Participant)].SomeBool)) return true;
            if (ContinueToken.Participant[CompareUnary(ContinueToken.Participant)].ServerHi != TFontScheme.None) return true;

            if (IsLinkMetaData > 15) return true;


            return false;
        }

        /// <summary>
        /// Counts one color entry of 20 bytes when the color passes ReadValue; other colors add
        /// nothing.
        /// </summary>
        public static void SetRhc(TExcelColor BackContent, ref int SubscriptionId, ref int ControlName)
        {
            if (ReadValue(BackContent))
            {
                ControlName += 1;
                SubscriptionId += 20;
            }

        }

        /// <summary>
        /// Extension size for this record with every part enabled, or 0 when nothing needs an
        /// entry.
        /// </summary>
        internal int UrlRequired(OpenIdLogin IsXrds)
        {
            int ContentMd5Size;
            ModuleRefProps TestFont = IsXrds.Participant[CompareUnary(IsXrds.Participant)];
            return GetAcl(IsXrds.CairoColor[InlinePhi], IsXrds.FormatProvider[ModifierKeys],
                TestFont.SomeBool, TestFont.ServerHi, IsLinkMetaData, new TCondFmtApplyFill(true),new TFlxApplyBorders(true), true, true, true, out ContentMd5Size);
        }

        /// <summary>
        /// Sizes the extension record: ContentMd5 returns the entry count, and the result is the
        /// byte size. That is 20 for the fixed header plus 20 per color, 52 + 22 per stop for a
        /// gradient, 5 for a font scheme and 6 for an indent above 15. ShrinkCapacity writes
        /// entries under the same conditions, so the two must change together.
        /// </summary>
        internal static int GetAcl(TFlxFillPattern LastMessage, TFlxBorders DECREASING, TExcelColor IsConfigurable, TFontScheme AuthorAge,
            byte HasStackTrace, TCondFmtApplyFill NullableDouble, TFlxApplyBorders TrimTo, bool TraceOutput, bool HostName, bool AThing,
            out int ContentMd5)
        {
            int DataSize = 0;
            ContentMd5 = 0;
            if (NullableDouble.FgColor)
            {
                SetRhc(LastMessage.FgColor, ref DataSize, ref ContentMd5);
            }

            if (NullableDouble.BgColor)
            {
                SetRhc(LastMessage.BgColor, ref DataSize, ref ContentMd5);
            }

            if (NullableDouble.Pattern && LastMessage.Gradient != null) //Only first color is used. Doesn't make sense to use palette here.
            {
                ContentMd5 += 1;
                DataSize += ParseEmptyText(LastMessage.Gradient);
            }

            if (TrimTo != null)
            {
                if (TrimTo.Top)
                    SetRhc(DECREASING.Top.Color, ref DataSize, ref ContentMd5);
                if (TrimTo.Bottom)
                    SetRhc(DECREASING.Bottom.Color, ref DataSize, ref ContentMd5);
                if (TrimTo.Left)
                    SetRhc(DECREASING.Left.Color, ref DataSize, ref ContentMd5);
                if (TrimTo.Right)
                    SetRhc(DECREASING.Right.Color, ref DataSize, ref ContentMd5);
                if (TrimTo.Diagonal)
                    SetRhc(DECREASING.Diagonal.Color, ref DataSize, ref ContentMd5); //just in case.
            }

            if (TraceOutput)
            {
                SetRhc(IsConfigurable, ref DataSize, ref ContentMd5);
            }

            if (HostName && (int)AuthorAge != 0)
            {
                ContentMd5 += 1;
                DataSize += 5;
            }

            if (AThing && HasStackTrace > 15)
            {
                ContentMd5 += 1;
                DataSize += 6;
            }

            // With no entries the size is 0, not 20, and ShrinkCapacity writes nothing. Example:
            // an RGB foreground, an RGB top border and indent 20 give 3 entries and 20 + 20 + 6 +
            // 20 = 66.
            if (ContentMd5 == 0) return 0;

            return DataSize + 20;
        }

        /// <summary>
        /// The 52 bytes cover the entry kind and size, the gradient type, 40 bytes of geometry and
        /// the stop count; each stop adds 22 for color type, value, position and tint, as
        /// TestOkZero writes them. Example: 3 stops give 118.
        /// </summary>
        private static int ParseEmptyText(TExcelGradient ILOffset)
        {
            int StopsCount = (ILOffset.Stops == null) ? 0: ILOffset.Stops.Length;

            return 52 + 22 * StopsCount;
        }

        /// <summary>
        /// Writes this record's extension with all parts enabled and its own header; NotOrdered is
        /// written as the first field after the header.
        /// </summary>
        internal void ArrayDecimal(int NotOrdered, MongoUtils JoinConditions, CV_PMFR32_NVMA AdminDistrict)
        {

            ModuleRefProps TestFont = AdminDistrict.OrgCollection.Participant[CompareUnary(AdminDistrict.OrgCollection.Participant)];
            ShrinkCapacity(NotOrdered, JoinConditions, AdminDistrict.OrgCollection.CairoColor[InlinePhi], AdminDistrict.OrgCollection.FormatProvider[this.ModifierKeys],
                TestFont.SomeBool, TestFont.ServerHi, IsLinkMetaData, true, new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true);
        }

        /// <summary>
        /// Writes the extension record, or nothing when GetAcl counts no entries. With
        /// LoadedTriggers set, it first writes a header with id 2173 and GetAcl's size, the id
        /// again and 12 zero bytes. Then come ResetEmailSent, 0 and the entry count, followed by
        /// the entries in GetAcl's order.
        /// </summary>
        internal static void ShrinkCapacity(int ResetEmailSent, MongoUtils LChevronToken, TFlxFillPattern TargetFolder,
               TFlxBorders EndExpression, TExcelColor DebugModule, TFontScheme RealObject, Byte PhotoId, bool LoadedTriggers,
               TCondFmtApplyFill IsFirstPage, TFlxApplyBorders ReturnToken, bool PasswordFormat, bool NewImageHeight, bool NumberOfErrors)
        {
            int ContentMd5;
            int SizeRecord = GetAcl(TargetFolder, EndExpression, DebugModule, RealObject, PhotoId,
                IsFirstPage, ReturnToken, PasswordFormat, NewImageHeight, NumberOfErrors, out ContentMd5);

            if (ContentMd5 <= 0) return;

            if (LoadedTriggers)
            {
                // These 14 bytes plus the next three 16-bit values make up the 20 header bytes
                // GetAcl adds.
                LChevronToken.Diamond(2173, (ushort)SizeRecord);
                LChevronToken.Extract(2173);
                LChevronToken.HasCondition(new Byte[12], 12);

            }

            LChevronToken.Extract((ushort)ResetEmailSent);
            LChevronToken.Extract((ushort)0);
            LChevronToken.Extract((ushort)ContentMd5);
            if (IsFirstPage.FgColor) RemoveFile(LChevronToken, CollectionInfo.NoNewTimeRetry, TargetFolder.FgColor);
            if (IsFirstPage.BgColor) RemoveFile(LChevronToken, CollectionInfo.NoLocation, TargetFolder.BgColor);

            if (IsFirstPage.Pattern && TargetFolder.Gradient != null) TestOkZero(LChevronToken, TargetFolder.Gradient);
            if (ReturnToken != null)
            {
                if (ReturnToken.Top) RemoveFile(LChevronToken, CollectionInfo.BadOtp, EndExpression.Top.Color);
                if (ReturnToken.Bottom) RemoveFile(LChevronToken, CollectionInfo.InternalStore, EndExpression.Bottom.Color);
                if (ReturnToken.Left) RemoveFile(LChevronToken, CollectionInfo.StepSize, EndExpression.Left.Color);
                if (ReturnToken.Right) RemoveFile(LChevronToken, CollectionInfo.CharSetAuto, EndExpression.Right.Color);
                if (ReturnToken.Diagonal) RemoveFile(LChevronToken, CollectionInfo.SelectedFont, EndExpression.Diagonal.Color);
            }
            if (PasswordFormat) RemoveFile(LChevronToken, CollectionInfo.FHasAlloca, DebugModule);
            if (NewImageHeight) ResetTitle(LChevronToken, RealObject);
            if (NumberOfErrors) GetOptionParts(LChevronToken, PhotoId);
        }


        /// <summary>
        /// Writes a gradient entry: kind 6, the size from ParseEmptyText, the gradient type and its
        /// geometry as doubles, then the stop count and each stop. Types other than linear and
        /// rectangular raise ErrInternal.
        /// </summary>
        private static void TestOkZero(MongoUtils DisplayFlags, TExcelGradient InExpression)
        {
            DisplayFlags.Extract(6);
            DisplayFlags.Extract((ushort)ParseEmptyText(InExpression));

            switch (InExpression.GradientType)
            {
                case TGradientType.Linear:
                    TExcelLinearGradient LiGr = (TExcelLinearGradient)InExpression;
                    DisplayFlags.CreateMe(0);
                    DisplayFlags.HasCondition(BitConverter.GetBytes(LiGr.RotationAngle), 8);
                    DisplayFlags.HasCondition(new byte[32], 32); //Reserved
                    break;

                case TGradientType.Rectangular:
                    TExcelRectangularGradient RecGr = (TExcelRectangularGradient)InExpression;
                    DisplayFlags.CreateMe(1);
                    DisplayFlags.HasCondition(new byte[8], 8); //Reserved
                    DisplayFlags.HasCondition(BitConverter.GetBytes(RecGr.Left), 8);
                    DisplayFlags.HasCondition(BitConverter.GetBytes(RecGr.Right), 8);
                    DisplayFlags.HasCondition(BitConverter.GetBytes(RecGr.Top), 8);
                    DisplayFlags.HasCondition(BitConverter.GetBytes(RecGr.Bottom), 8);
                    break;

                default:
                    XlsMessages.ThrowException(XlsErr.ErrInternal);
                    break;
            }

            // A null stop array writes a count of 0, in line with ParseEmptyText counting 0 stops.
            if (InExpression.Stops == null) 
            {
                DisplayFlags.CreateMe(0);
                return;
            }

            DisplayFlags.ReadResources((uint)InExpression.Stops.Length);
            for (int i = 0; i < InExpression.Stops.Length; i++)
            {
                TExcelColor CurrColor = InExpression.Stops[i].Color;
                switch (CurrColor.ColorType)
                {
                    case TColorType.RGB:
                        DisplayFlags.Extract(2);

                        UInt32 aRGB = (uint)CurrColor.RGB;
                        // Red and blue bytes are swapped and alpha is forced to 0xFF. Example:
                        // 0x00123456 becomes 0xFF563412.
                        uint biffColor = 0xff000000 | ((aRGB & 0x0000FF00)) | ((aRGB & 0x00FF0000) >> 16) | ((aRGB & 0x000000FF)) << 16;

                        DisplayFlags.ReadResources(biffColor);
                        break;

                    case TColorType.Automatic:
                        DisplayFlags.Extract(0);
                        DisplayFlags.CreateMe(0);
                        break;

                    case TColorType.Theme:
                        DisplayFlags.Extract(3);
                        DisplayFlags.CreateMe(CurrColor.ToSubdomain());
                        break;

                    case TColorType.Indexed:
                        DisplayFlags.Extract(1);
                        // The index is shifted by 7, so index 1 is written as 8.
                        DisplayFlags.ReadResources((uint)(CurrColor.Index - 1 + 8));
                        break;

                    default:
                        FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, "Unknown");
                        break;
                }
                DisplayFlags.HasCondition(BitConverter.GetBytes(InExpression.Stops[i].Position), 8);
                DisplayFlags.HasCondition(BitConverter.GetBytes(CurrColor.Tint), 8);

            }
        }

        /// <summary>
        /// Writes the indent entry only for indents of 16 or more, the same cut-off GetAcl uses.
        /// The value is capped at 250, so 200 is written as 200 and 255 as 250.
        /// </summary>
        private static void GetOptionParts(MongoUtils PlaParent, Byte CreatedForm)
        {
            if (CreatedForm < 16) return;

            PlaParent.Extract(15);
            PlaParent.Extract(6);
            ushort OutlineLen = CreatedForm;
            if (OutlineLen > 250) OutlineLen = 250;
            PlaParent.Extract(OutlineLen);
        }

        /// <summary>
        /// Writes 5 bytes for a scheme: kind 14, size 5 and one byte of 1 for Major or 2 for Minor.
        /// None writes nothing.
        /// </summary>
        private static void ResetTitle(MongoUtils BeginRegexType, TFontScheme CanonicalID)
        {
            if (CanonicalID != TFontScheme.None)
            {
                BeginRegexType.Extract(14);
                BeginRegexType.Extract(5);
                switch (CanonicalID)
                {
                    case TFontScheme.Major:
                        BeginRegexType.HasCondition(new Byte[] { 0x01 }, 1);
                        break;

                    case TFontScheme.Minor:
                        BeginRegexType.HasCondition(new Byte[] { 0x02 }, 1);
                        break;

                    default:
                        BeginRegexType.HasCondition(new Byte[1], 1);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one 20-byte color entry when the color passes ReadValue: kind, size 20, color
        /// type, tint, the color value and two zero values. Skipping exactly the colors SetRhc
        /// skips keeps the count ShrinkCapacity wrote correct.
        /// </summary>
        private static void RemoveFile(MongoUtils LastExtentSize, CollectionInfo PoolSize, TExcelColor CurrentObject)
        {
            if (!ReadValue(CurrentObject)) return;

            LastExtentSize.Extract((ushort)PoolSize);
            LastExtentSize.Extract(20);

            switch (CurrentObject.ColorType)
            {
                case TColorType.RGB:
                    LastExtentSize.Extract(2);
                    GetGetMethod(LastExtentSize, CurrentObject);

                    UInt32 aRGB = (uint)CurrentObject.RGB;
                    //  AA RR GG BB : Color code used internally by Excel (A=Alpha Channel)
                    //  Excel works with BGR values though.
                    uint biffColor = 0xff000000 | ((aRGB & 0x0000FF00))| ((aRGB & 0x00FF0000) >> 16) | ((aRGB & 0x000000FF)) << 16;

                    LastExtentSize.ReadResources(biffColor);
                    break;

                case TColorType.Automatic:
                    LastExtentSize.Extract(0);
                    GetGetMethod(LastExtentSize, CurrentObject);
                    LastExtentSize.CreateMe(0);
                    break;

                case TColorType.Theme:
                    LastExtentSize.Extract(3);
                    GetGetMethod(LastExtentSize, CurrentObject);
                    LastExtentSize.CreateMe(CurrentObject.ToSubdomain());
                    break;

                case TColorType.Indexed:
                    LastExtentSize.Extract(1);
                    GetGetMethod(LastExtentSize, CurrentObject);
                    LastExtentSize.ReadResources((uint)(CurrentObject.Index - 1 + 8));
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, "Unknown");
                    break;
            }
            LastExtentSize.CreateMe(0);
            LastExtentSize.CreateMe(0);
        }

        /// <summary>
        /// Tint is clamped to -1..1 and scaled to ±0x7fff with Math.Round's default rounding.
        /// Example: 0.5 gives 16384, and -0.25 gives -8192, written as 0xE000.
        /// </summary>
        private static void GetGetMethod(MongoUtils StringA, TExcelColor WhenExpression)
        {
            short shTint;

            if (WhenExpression.Tint > 1) shTint = 0x7fff;
            else if (WhenExpression.Tint < -1) shTint = -0x7fff;
            else shTint = (short)System.Math.Round(WhenExpression.Tint * 0x7fff);

            StringA.Extract((ushort)shTint);
        }

        /// <summary>
        /// Attaches FirstItem to Oauth2ScopeBox through InputMessage.AddStatement, which receives
        /// the field by ref and may replace it.
        /// </summary>
        internal void GetFakeUsers(WhereChildA FirstItem)
        {
            InputMessage.AddStatement(ref Oauth2ScopeBox, FirstItem);
        }

        /// <summary>
        /// True when text wrapping is on or either alignment is justify or distributed.
        /// </summary>
        public bool OptionalInput
        {
            get
            {
                return IndexValue || AllNames == THFlxAlignment.justify || IsInDesignTool == TVFlxAlignment.justify || AllNames == THFlxAlignment.distributed || IsInDesignTool == TVFlxAlignment.distributed;
            }
        }

        /// <summary>
        /// Clears the cached hash so the next GetHashCode recomputes it.
        /// </summary>
        internal void ReplaceChar3()
        {
            DefaultMember = 0;
        }

        /// <summary>
        /// Like OptionalInput, but also true when the horizontal alignment equals the given value
        /// or the rotation is 255, the value IgnoreMethods assigns for option bits 1.
        /// </summary>
        internal bool QueryFormatter(THFlxAlignment LengthInMeters)
        {
            return AllNames == LengthInMeters || IndexValue || AllNames == THFlxAlignment.justify || IsInDesignTool == TVFlxAlignment.justify || 
                AllNames == THFlxAlignment.distributed || IsInDesignTool == TVFlxAlignment.distributed || FSyncTrue == 255;
        }
    }
}
