/*
 * Holds one cell or style format record and converts it between three forms: the 20-byte packed
 * record read from or written to a file, a TFlxFormat used elsewhere, and a set of indices into
 * the shared font, border, fill and number-format lists held by ObjectData. On reading, the
 * byte-array constructors unpack the bit fields and register the decoded borders and fill in their
 * lists, after which RenewLeaseImpl overlays extension records that carry richer colors,
 * gradients, font schemes and large indents. On writing, Analyze packs the fixed record through
 * AskTaskContent, and KeyIsValid with GetIssues size and emit the matching extension record.
 * Equals compares every stored index and flag, and GetHashCode caches its result until MergeChild
 * or RenewLeaseImpl clears it.
 */
using FlexCel.Core;
using System;
using System.Text;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Represents an extended format record in a BIFF8 file.
    /// </summary>
    internal class DestinationFoo: RopeTextSource
    {
        #region Privates
        /// <summary>
        /// Record identifier set by FillDictionary. Analyze writes it as the record type of the
        /// header, and SizeOnDisk returns it.
        /// </summary>
        private int MinPosition;
        /// <summary>
        /// Font index as stored in the record. It is not a direct list position: ReadRoles adjusts
        /// it before it is used to index the font list.
        /// </summary>
        private int StateHandler;
        /// <summary>
        /// Position of this record's borders in the border list. The byte readers fill it with
        /// HandleInclude, and RenewLeaseImpl and UpdateCaret replace it.
        /// </summary>
        private int CmapIndex;
        /// <summary>
        /// Position of this record's fill in the fill list. It is registered through BadContentType
        /// and replaced by SimpleField when extension records change the fill.
        /// </summary>
        private int CSharpLegacy;
        /// <summary>
        /// Number format index. It is copied straight into the record and resolved through
        /// AddRepository when a TFlxFormat is built.
        /// </summary>
        private int CexTryCount;
        /// <summary>
        /// Backing store for the alignment properties IsCancelled, EraseSelection, PointerRank,
        /// Deletetrigger, DeleteRole, UrlPath, CursorID and MessageType. These properties have no
        /// fields of their own.
        /// </summary>
        internal EmptyCast Datetime;
        /// <summary>
        /// Backing store for the two protection flags exposed as UrlData and OperationType.
        /// </summary>
        internal SkillException Projector;
        /// <summary>
        /// Flag packed under mask 8 of the protection word and under 0x8 in BatchInsertAPM. The
        /// field-by-field constructor forces it to false for styles.
        /// </summary>
        private bool Eventbox;
        /// <summary>
        /// Packed at mask 0x20 of the last word written by AskTaskContent. The byte reader always
        /// sets it to false, and Equals and GetHashCode both include it.
        /// </summary>
        private bool KnownTypeCache;
        /// <summary>
        /// Flag packed under mask 0x4000 of the fill color word. Both AttackOnValue and
        /// AskTaskContent use that same mask.
        /// </summary>
        private bool DefaultCodecs;
        /// <summary>
        /// Flags that mark which attribute groups follow the parent style. Every constructor
        /// finishes with its AutomaticChoose set to false.
        /// </summary>
        private TLinkedStyle TestSender;

        /// <summary>
        /// True when the record describes a style rather than a cell format. In that case
        /// ErrorsField holds 4095, and the parent lookups are skipped.
        /// </summary>
        private bool GmailEventData;

        /// <summary>
        /// Index of the parent style record, or 4095 when this record is itself a style.
        /// </summary>
        private int ErrorsField;

        /// <summary>
        /// Cached hash code, where 0 means not yet computed. Property setters leave it alone, so
        /// after changing fields you must call MergeChild before relying on GetHashCode again.
        /// </summary>
        private int VOLATILE;

        /// <summary>
        /// These seven fields hold palette details for, in order, the fill foreground, the fill
        /// background, and the left, top, right, bottom and diagonal border colors. GetNames fills
        /// them when an extension replaces an indexed color, and AskTaskContent passes them by ref
        /// to TestNotGT.
        /// </summary>
        private TableInfo PropertyTest;
        private TableInfo ParseButton;
        private TableInfo ReadNoLocation;
        private TableInfo MaskType;
        private TableInfo IsShadowing;
        private TableInfo TagLine;
        private TableInfo LetSym;

        /// <summary>
        /// Compared in Equals through object.Equals, so two nulls count as equal. It is replaced
        /// through CombineQueries and left out of GetHashCode, which is consistent because equal
        /// records still hash alike.
        /// </summary>
        internal MemberRefProps OpenNoRecall;
        #endregion

        #region Inherited Members
        #endregion

        #region Create
        /// <summary>
        /// Reads a 20-byte record. The border list and fill list receive the decoded borders and
        /// fill. When NaughtyStuff is non-null, the parent index of a cell format is mapped through
        /// it.
        /// </summary>
        internal DestinationFoo(int MaximumLength, byte[] TargetIdentity, ParentDto Flushes, HslaFixture HasError, EdmType NaughtyStuff)
        {
            // Must come first: it creates the linked-style object that the parser then replaces.
            FillDictionary(MaximumLength);
            AttackOnValue(TargetIdentity, Flushes, HasError, NaughtyStuff);
        }

        /// <summary>
        /// Reads the other byte layout handled by GenBoxReturn, where byte 7 holds both the
        /// orientation and the link flags. The Encoding argument is not read here.
        /// </summary>
        internal DestinationFoo(int IsInMemberBody, byte[] ImExplicit, ParentDto CultureNames, HslaFixture PrimitiveValue, EdmType PreProperty,  Encoding FontWeight)
        {
            FillDictionary(IsInMemberBody);
            GenBoxReturn(ImExplicit, CultureNames, PrimitiveValue, PreProperty);
        }

		/// <summary>
		/// Stores the record identifier and replaces the linked-style object with a fresh one whose
		/// AutomaticChoose is false. Constructors call it before anything else, and RemoveInstance
		/// calls it on a clone.
		/// </summary>
		public void FillDictionary(int BaseURI)
		{
			MinPosition = BaseURI;

            TestSender = new TLinkedStyle();
            TestSender.AutomaticChoose = false;
		}

		/// <summary>
		/// Builds the record from a TFlxFormat, adding its font, number format, borders and fill to
		/// the lists in CodeColumn and keeping only the returned indices. When AuthorizeLabel is
		/// true, the font becomes entry 0 of the font list instead of being appended.
		/// </summary>
		internal DestinationFoo(TFlxFormat LastSegment, bool AuthorizeLabel, ObjectData CodeColumn, bool LinkMetaData)
		{
			FillDictionary(224);
			if (AuthorizeLabel)
			{
				StateHandler = 0;
				// An empty font list gets the font appended. Otherwise entry 0 is overwritten, so
				// the index 0 set above is always valid.
				if (CodeColumn.String3.OuterSelector == 0) CodeColumn.String3.AsyncContinue(new EffectsManager(LastSegment.Font));
				else CodeColumn.String3[0] = new EffectsManager(LastSegment.Font);
			}
			else
			{
				// AddFont returns the index to store, whether the font was new or already present.
				StateHandler = CodeColumn.String3.AddFont(LastSegment.Font);
			}
			CexTryCount = CodeColumn.CamelCased.GetExpecting(LastSegment.Format);
			if (LastSegment.IsStyle) ErrorsField = 4095;
			else
			{
                // Finds the parent style by name. A negative result, or one at or beyond the
                // number of records in IsPublicAPI, means no usable parent, and the parent falls
                // back to record 0.
                ErrorsField = CodeColumn.IntoKeyword.MapReduceMax(LastSegment.NotNullParentStyle);
                if (ErrorsField < 0 || ErrorsField >= CodeColumn.IsPublicAPI.OuterSelector)
                {
                    ErrorsField = 0;
                    // With LinkMetaData set, an unknown built-in style name is created on demand
                    // instead of falling back to record 0.
                    if (LinkMetaData) ErrorsField = CreateMainMenu(LastSegment.NotNullParentStyle, CodeColumn);
                }
			}

			CmapIndex = CodeColumn.ManagedType.HandleInclude(LastSegment.Borders);
			CSharpLegacy = CodeColumn.InsertBanner.BadContentType(LastSegment.FillPattern);
			GmailEventData = LastSegment.IsStyle;
			IsCancelled = LastSegment.HAlignment;
			EraseSelection = LastSegment.VAlignment;
			UrlData = LastSegment.Locked;
			OperationType = LastSegment.Hidden;
			Deletetrigger = LastSegment.WrapText;
			CursorID = LastSegment.ShrinkToFit;
			Eventbox = LastSegment.Lotus123Prefix;
			PointerRank = LastSegment.Rotation;
			// The reading order is stored as a byte, so only its low 8 bits survive.
			MessageType = (byte)LastSegment.ReadingOrder; 
			DeleteRole = LastSegment.Indent;
            // Copies the caller's link flags. When AutomaticChoose was requested, the block below
            // overwrites them.
            TestSender.Assign(LastSegment.LinkedStyle);

            // In automatic mode each group counts as linked only when its values equal those of
            // the parent record. For example, a font index of 3 on both records gives LinkedFont
            // true, while number formats 14 and 0 give LinkedNumericFormat false.
            if (!LastSegment.IsStyle && LastSegment.LinkedStyle.AutomaticChoose)
            {
                // ErrorsField is in range here, because out-of-range values were reset to 0 or
                // replaced by a created style above.
                DestinationFoo parentXF = CodeColumn.IsPublicAPI[ErrorsField];
                TestSender.LinkedAlignment =
                    IsCancelled == parentXF.IsCancelled &&
                    Deletetrigger == parentXF.Deletetrigger &&
                    EraseSelection == parentXF.EraseSelection &&
                    UrlPath == parentXF.UrlPath &&
                    PointerRank == parentXF.PointerRank &&
                    DeleteRole == parentXF.DeleteRole &&
                    CursorID == parentXF.CursorID &&
                    MessageType == parentXF.MessageType;
                // Borders and fills are compared by the value of their list entries, not by index,
                // so two different entries holding equal borders still count as linked.
                TestSender.LinkedBorder = CodeColumn.ManagedType[CmapIndex].Equals(CodeColumn.ManagedType[parentXF.CmapIndex]);
                TestSender.LinkedFill = CodeColumn.InsertBanner[CSharpLegacy].Equals(CodeColumn.InsertBanner[parentXF.CSharpLegacy]);
                TestSender.LinkedFont = StateHandler == parentXF.StateHandler;
                TestSender.LinkedNumericFormat = CexTryCount == parentXF.CexTryCount;
                TestSender.LinkedProtection =
                    UrlData == parentXF.UrlData &&
                    OperationType == parentXF.OperationType;
            }

            // Leaves explicit flags only, so later readers never have to resolve the automatic
            // mode again.
            TestSender.AutomaticChoose = false;
		}

        /// <summary>
        /// Returns the record index of a built-in style for BaseCodec, creating it through
        /// CreateQuery. When Balancing.GetValues gives a negative value for the name, it returns 0
        /// and creates nothing.
        /// </summary>
        private int CreateMainMenu(string BaseCodec, ObjectData LockToken)
        {
            int TestDefault;
            int ValidExpected = Balancing.GetValues(BaseCodec, out TestDefault);
            if (ValidExpected < 0) return 0;

            int TryReadValues = LockToken.CreateQuery(Balancing.TryReadBoolean(ValidExpected, TestDefault), BaseCodec);
            // Registers the new index under the name, so the next lookup by the same name finds it
            // without creating another copy.
            LockToken.IntoKeyword.CreateTagger(BaseCodec, TryReadValues);
            return TryReadValues;
        }

        /// <summary>
        /// Sets every field from explicit values. For a style the parent becomes 4095 and Eventbox
        /// becomes false, whatever was passed in. RequiresAmount is kept by reference, so clearing
        /// its AutomaticChoose also changes the caller's object.
        /// </summary>
        internal DestinationFoo(int LabeledLatLngs, int UriToNameData, int RotateCW, int LocalName, bool TextViewState, int LogOnText, THFlxAlignment AdapterType, TVFlxAlignment DecimalRange, bool HandlesClause, bool Extrainfo, bool OnOverflow, bool CanTimeout, bool Hierarchical, int FullNameCache, TFlxReadingOrder PingWindow, int Value2fff, bool EndDateTime, TLinkedStyle RequiresAmount)
        {
			FillDictionary(224);
			StateHandler = LabeledLatLngs;
			CexTryCount = UriToNameData;
			CSharpLegacy = RotateCW;
			CmapIndex = LocalName;
			GmailEventData = TextViewState;
			if (TextViewState) ErrorsField = 4095;
			else ErrorsField = LogOnText;
			IsCancelled = AdapterType;
			EraseSelection = DecimalRange;
			UrlData = HandlesClause;
			OperationType = Extrainfo;
			Deletetrigger = OnOverflow;
			CursorID = CanTimeout;
            if (TextViewState) Eventbox = false;
            else Eventbox = Hierarchical;
			// These ints are truncated to a byte. For example, 300 is stored as 44.
			PointerRank = (byte)FullNameCache;
			MessageType =  (byte)PingWindow; 
			DeleteRole = (byte)Value2fff;
            DefaultCodecs = EndDateTime;
            TestSender = RequiresAmount;
            TestSender.AutomaticChoose = false;
        }		

        /// <summary>
        /// Moves the border and fill indices from one pair of lists to another. It looks up the
        /// object at the current index in the source list, registers that object in the target
        /// list, and keeps the new position. It must be called once, while the indices still refer
        /// to the source lists.
        /// </summary>
        internal void UpdateCaret(ParentDto ColonToken, ParentDto ErrorMessages, HslaFixture Truncated, HslaFixture AllMemberMaps)
		{
            CmapIndex = ErrorMessages.HandleInclude(ColonToken[CmapIndex]);
            CSharpLegacy = AllMemberMaps.BadContentType(Truncated[CSharpLegacy]);
		}

        /// <summary>
        /// Copies from Values1 each attribute group whose linked flag is set, and leaves unlinked
        /// groups as they are. The alignment and protection groups are copied as a whole, never
        /// field by field.
        /// </summary>
        internal void BehaviorToEnd(DestinationFoo Values1)
        {
            if (TestSender.LinkedNumericFormat) CexTryCount = Values1.CexTryCount; 
            if (TestSender.LinkedFont) StateHandler = Values1.StateHandler; 
            if (TestSender.LinkedAlignment)
            {
                IsCancelled = Values1.IsCancelled;
                Deletetrigger = Values1.Deletetrigger;
                EraseSelection = Values1.EraseSelection;
                UrlPath = Values1.UrlPath;
                PointerRank = Values1.PointerRank;
                DeleteRole = Values1.DeleteRole;
                CursorID = Values1.CursorID;
                MessageType = Values1.MessageType;
            }
            if (TestSender.LinkedBorder) CmapIndex = Values1.CmapIndex; 
            if (TestSender.LinkedFill) CSharpLegacy = Values1.CSharpLegacy; 
            if (TestSender.LinkedProtection)
            {
                UrlData = Values1.UrlData;
                OperationType = Values1.OperationType;
            }
        }

        /// <summary>
        /// MemberwiseClone copies every field, including the cached hash. FillDictionary then stops
        /// the clone from sharing the linked-style object, and that fresh object is replaced by a
        /// clone of this record's linked style, so its flags carry over. PauseRequested is not
        /// read.
        /// </summary>
        protected override RopeTextSource RemoveInstance(MessageSender PauseRequested)
        {
            DestinationFoo result = (DestinationFoo)MemberwiseClone();
            result.FillDictionary(MinPosition);
            if (TestSender != null) result.TestSender = (TLinkedStyle)TestSender.Clone();
            return result;
        }
        #endregion
         
        #region Properties

        /// <summary>
        /// Index to FONT record.
        /// </summary>
        public int IsPublic 
        { 
            get{ return StateHandler;}
            set{ StateHandler = value; }
        }
		
        /// <summary>
        /// A value from 0 to 127 that indicates the beginning of a built in style record.
        /// </summary>
        public int OutputType
        {
            get{ return CexTryCount; }
            set{ CexTryCount = value; }
        }
		
		/// <summary>
		/// Index to BORDER record.
		/// </summary>
		public int AllTargets
		{
			get{ return CmapIndex; }
			set{ CmapIndex = value; }
		}

		/// <summary>
		/// Index to PATTERN2 record.
		/// </summary>
		public int TargetElement
		{
			get{ return CSharpLegacy; }
			set{ CSharpLegacy = value; }
		}
		
		/// <summary>
		/// Read-only. Only the constructors set whether this is a style.
		/// </summary>
		public bool Renderers {get {return GmailEventData;}}

		/// <summary>
		/// Index to parent XF record.
		/// </summary>
		public int VariableType
		{
			get{ return ErrorsField; }
			set{ ErrorsField = value; }
		}
		
		/// <summary>
		/// The alignment properties from here to MessageType read and write Datetime, so they
		/// behave like fields of that object rather than of this record.
		/// </summary>
		public THFlxAlignment IsCancelled
		{
			get {return Datetime.Overloads;}
            set { Datetime.Overloads = value; }
		}

		public TVFlxAlignment EraseSelection
		{
			get {return Datetime.TryKeywordRole;}
            set { Datetime.TryKeywordRole = value; }
		}
		
		public byte PointerRank
		{
			get {return Datetime.SetterRole;}
            set { Datetime.SetterRole = value; }
		}

		public bool Deletetrigger
		{
			get {return Datetime.MainQueue;}
            set { Datetime.MainQueue = value; }
		}
		
		public byte DeleteRole
		{
			get {return Datetime.DirectoryRoot;}
            set { Datetime.DirectoryRoot = value; }
		}

		public bool UrlPath
		{
			get {return Datetime.Idempotent;}
            set { Datetime.Idempotent = value; }
		}
		
		public bool CursorID
		{
			get {return Datetime.IsExpandedForm;}
            set { Datetime.IsExpandedForm = value; }
		}

		public byte MessageType
		{
			get {return Datetime.Identification;}
            set { Datetime.Identification = value; }
		}

		/// <summary>
		/// The protection properties read and write Projector.
		/// </summary>
		public bool UrlData
		{
			get {return Projector.ExtraMembers;}
            set { Projector.ExtraMembers = value; }
		}
		
		public bool OperationType
		{
			get {return Projector.ContactsCreate;}
            set { Projector.ContactsCreate = value; }
		}

        public bool IsCovariant
        {
            get { return Eventbox; }
            set { Eventbox = value; }
        }

        public bool SpaDuration
        {
            get { return DefaultCodecs; }
            set { DefaultCodecs = value; }
        }

        /// <summary>
        /// Returns the live linked-style object, not a copy. Changes made through it take effect on
        /// this record, but GetHashCode ignores them until MergeChild clears the cache.
        /// </summary>
        public TLinkedStyle FullNameCache
        {
            get { return TestSender; }
        }
        #endregion

        #region Inserted Members
        /// <summary>
        /// Turns the stored font index into a font-list position. Indices of 4 or more move down by
        /// one, and anything outside the list falls back to 0. For example, 5 becomes 4, 3 stays 3,
        /// and 40 with a ten-font list becomes 0.
        /// </summary>
        internal int ReadRoles(JsonSchemaType StartYear)
		{
			int ReplaceFont = StateHandler;
			if (ReplaceFont >= 4) ReplaceFont--;
			if (ReplaceFont < 0 || ReplaceFont >= StartYear.OuterSelector) ReplaceFont = 0;
			return ReplaceFont;
		}

        /// <summary>
        /// Marks an indexed color as used in IsTypeBuilder when its index fits the array, and
        /// reports its ARGB value to TableEndpoint when one is given. Non-indexed colors are only
        /// reported.
        /// </summary>
        private static void HeaderValueFor(bool[] IsTypeBuilder, TExcelColor SchedulerType, MyTarget TableEndpoint, IFlexCelPalette PropertyB)
        {
            if (TableEndpoint != null) TableEndpoint.GetHeaderSize(SchedulerType.ToColor(PropertyB).ToArgb(), SchedulerType.ColorType == TColorType.Indexed);
            if (SchedulerType.ColorType != TColorType.Indexed) return;
            int index = SchedulerType.Index;
            if (index >= 0 && index < IsTypeBuilder.Length) IsTypeBuilder[index] = true;
        }

        /// <summary>
        /// Borders whose style is None add no color, even if a color is stored.
        /// </summary>
        private static void AsNotFound(bool[] FastMod, TFlxOneBorder NetworkWrites, MyTarget MockTaskItems, IFlexCelPalette PossiblyEmpty)
        {
            if (NetworkWrites.Style == TFlxBorderStyle.None) return;
            HeaderValueFor(FastMod, NetworkWrites.Color, MockTaskItems, PossiblyEmpty);
        }

        /// <summary>
        /// Records every color this format uses: the five border colors, the fill colors and the
        /// font color. IsDefType collects the indexed palette entries in use, and JobStoreClass,
        /// when given, receives the ARGB values.
        /// </summary>
        internal void TestInclude(bool[] IsDefType, JsonSchemaType OkCommand, ParentDto ErrorReason, HslaFixture ForeignKeysSql, MyTarget JobStoreClass, IFlexCelPalette Iterations)
        {
            TFlxBorders aborders = ErrorReason[this.CmapIndex];
            AsNotFound(IsDefType, aborders.Left, JobStoreClass, Iterations);
            AsNotFound(IsDefType, aborders.Right, JobStoreClass, Iterations);
            AsNotFound(IsDefType, aborders.Top, JobStoreClass, Iterations);
            AsNotFound(IsDefType, aborders.Bottom, JobStoreClass, Iterations);
            AsNotFound(IsDefType, aborders.Diagonal, JobStoreClass, Iterations);

            TFlxFillPattern afill = ForeignKeysSql[this.CSharpLegacy];
            // For a gradient only the first stop is counted, and an empty stop list adds nothing.
            if (afill.Pattern == TFlxPatternStyle.Gradient)
            {
                if (afill.Gradient.Stops.Length > 0) HeaderValueFor(IsDefType, afill.Gradient.Stops[0].Color, JobStoreClass, Iterations);
            }
            else if (afill.Pattern != TFlxPatternStyle.None)
            {
                HeaderValueFor(IsDefType, afill.FgColor, JobStoreClass, Iterations);
                // Solid fills use only their foreground color, so their background is not counted.
                if (afill.Pattern != TFlxPatternStyle.Solid) HeaderValueFor(IsDefType, afill.BgColor, JobStoreClass, Iterations);
            }

            //CellStyle has to be last so we can access the font.
            int readRoles = ReadRoles(OkCommand);
            HeaderValueFor(IsDefType, OkCommand[readRoles].IsOnce, JobStoreClass, Iterations);
        }

        /// <summary>
        /// Packs this record into the 20-byte fixed form through MouseHover. Bit groups are
        /// combined by addition inside masks that do not overlap. SymDocuments, when given, maps
        /// parent record positions to the positions used in the output and must cover ErrorsField.
        /// </summary>
        public byte[] AskTaskContent(DockToolButton Indexed, int[] SymDocuments)
        {
            byte[] InnvalidReasons = new byte[20];
            MouseHover HeaderWritten = new MouseHover(InnvalidReasons);
            HeaderWritten.ContextInfo = this.StateHandler;
            HeaderWritten.LockTime = this.CexTryCount;

            // Styles, and calls without a map, write 0xFFF as the parent index.
            int styleIdx = 0xFFF;
            if (!this.Renderers && SymDocuments != null) styleIdx = SymDocuments[this.ErrorsField];
            // Locked, hidden and Eventbox use bit positions 0, 1 and 3, the same bits
            // AttackOnValue reads with masks 1, 2 and 8. The parent index fills bits 4 to 15. For
            // example, parent 15 gives 0xF0.
            HeaderWritten.TestValue = KeyProcessor.DeleteMin(this.UrlData, 0) + KeyProcessor.DeleteMin(this.OperationType, 1) +
                KeyProcessor.DeleteMin(this.Eventbox, 3) + ((styleIdx << 4) & 0xFFF0);
            // The style flag is bit 2.
            if (this.GmailEventData) HeaderWritten.TestValue |= 0x4;

            // The horizontal alignment takes the low bits, wrap bit 3, the vertical alignment bits
            // 4 to 6, UrlPath bit 7 and the rotation the high byte. For example, a rotation of 90
            // adds 0x5A00.
            HeaderWritten.ShowLines = (int)this.IsCancelled + KeyProcessor.DeleteMin(this.Deletetrigger, 3) +
                ((int)this.EraseSelection << 4) + KeyProcessor.DeleteMin(this.UrlPath, 7) + ((this.PointerRank << 8) & 0xFF00);

            TFlxBorders bo = Indexed.Label1[this.CmapIndex];
            // Each border style takes 4 bits in the order left, right, top, bottom. For example,
            // styles 1, 0, 2, 0 give 0x201.
            HeaderWritten.CustomState = (int)bo.Left.Style + ((int)bo.Right.Style << 4) + ((int)bo.Top.Style << 8) + ((int)bo.Bottom.Style << 12);


            // Each border color becomes a palette index masked to 7 bits. The ref field lets
            // TestNotGT use the palette details stored by GetNames.
            int bi = bo.Left.Color.TestNotGT(Indexed.ErrorHandlers, TAutomaticColor.DefaultForeground, ref this.ReadNoLocation) & 0x7F;
            int bd = bo.Right.Color.TestNotGT(Indexed.ErrorHandlers, TAutomaticColor.DefaultForeground, ref this.IsShadowing) & 0x7F;
            int bu = bo.Top.Color.TestNotGT(Indexed.ErrorHandlers, TAutomaticColor.DefaultForeground, ref this.MaskType) & 0x7F;
            int bl = bo.Bottom.Color.TestNotGT(Indexed.ErrorHandlers, TAutomaticColor.DefaultForeground, ref this.TagLine) & 0x7F;
            int bda = bo.Diagonal.Color.TestNotGT(Indexed.ErrorHandlers, TAutomaticColor.DefaultForeground, ref this.LetSym) & 0x7F;

            // A visible border whose color resolves to index 0 is written as 0x40 instead, so
            // index 0 is never written for a visible border.
            if (bo.Left.Style != TFlxBorderStyle.None && bi == 0) bi = 0x40;
            if (bo.Top.Style != TFlxBorderStyle.None && bu == 0) bu = 0x40;
            if (bo.Bottom.Style != TFlxBorderStyle.None && bl == 0) bl = 0x40;
            if (bo.Right.Style != TFlxBorderStyle.None && bd == 0) bd = 0x40;
            if (bo.Diagonal.Style != TFlxBorderStyle.None && bda == 0) bda = 0x40;

            // The left color takes bits 0 to 6, the right color bits 7 to 13 and the diagonal kind
            // bits 14 and up.
            HeaderWritten.Uppercase = bi + (bd << 7) + ((int) bo.DiagonalStyle << 14);

            TFlxFillPattern fi = Indexed.WasSelected.InsertBanner[CSharpLegacy];
            // The fixed record has no gradient pattern, so gradients are written as Solid. The
            // gradient itself travels in the extension record.
            TFlxPatternStyle pattern = fi.Pattern == TFlxPatternStyle.Gradient ? TFlxPatternStyle.Solid :fi.Pattern; 
            // The top, bottom and diagonal colors take 7 bits each, the diagonal style starts at
            // bit 21, bit 25 is set only for cell formats that need an extension record, and the
            // pattern minus one starts at bit 26, undoing the +1 applied when reading.
            HeaderWritten.HasGetHashCode = bu + (bl << 7) + (bda << 14) + ((int)bo.Diagonal.Style << 21) + KeyProcessor.DeleteMin(!Renderers && EnforceMerge(Indexed.WasSelected), 25) + (((int)pattern - 1) << 26);

            TExcelColor fgrad = fi.FgColor;
            TExcelColor bgrad = fi.BgColor;
            // A gradient is reduced to its first stop as the foreground color, with an automatic
            // background.
            if (fi.Pattern == TFlxPatternStyle.Gradient)
            {
                bgrad = TExcelColor.Automatic;
                if (fi.Gradient.Stops.Length > 0) fgrad = fi.Gradient.Stops[0].Color;
            }

            // The automatic defaults swap depending on whether the pattern is solid or gradient
            // (see Input3 and ClassNameTest).
            TAutomaticColor ibg = Input3(fi.Pattern);
            TAutomaticColor itxt = ClassNameTest(fi.Pattern);

            int tb = fgrad.TestNotGT(Indexed.ErrorHandlers, itxt, ref this.PropertyTest) & 0x7F;
            int bb = bgrad.TestNotGT(Indexed.ErrorHandlers, ibg, ref this.ParseButton) & 0x7F;
            // The foreground index takes bits 0 to 6, the background index bits 7 to 13, and
            // DefaultCodecs bit 14.
            HeaderWritten.ExpiredMessage = tb + (bb << 7) + KeyProcessor.DeleteMin(this.DefaultCodecs, 14);

            TLinkedStyle ls = this.TestSender;

            // Link flags are written inverted: a set bit means the group is not linked. The
            // readers test for a cleared bit.
            int linNumFmt = ls.LinkedNumericFormat ? 0 : 0x400;
            int linFont = ls.LinkedFont ? 0 : 0x800;
            int linAl = ls.LinkedAlignment ? 0 : 0x1000;
            int linBorder = ls.LinkedBorder ? 0 : 0x2000;
            int linFill = ls.LinkedFill ? 0 : 0x4000;
            int linProtection = ls.LinkedProtection ? 0 : 0x8000;

            int messageMode = this.DeleteRole;
            // Only 4 bits are available here. For example, an indent of 20 is written as 15, and
            // EndResize carries the full 20 in the extension record.
            if (messageMode > 15) messageMode = 15;

            // The indent takes bits 0 to 3, CursorID bit 4, KnownTypeCache bit 5, the reading
            // order bits 6 and 7, and the six link flags bits 10 to 15.
            HeaderWritten.Counter6 = messageMode + KeyProcessor.DeleteMin(this.CursorID, 4) + KeyProcessor.DeleteMin(KnownTypeCache, 5) + ((this.MessageType << 6) & 0x0C0) +
                linNumFmt + linFont + linAl + linBorder + linFill + linProtection;			

            return InnvalidReasons;
        }

        /// <summary>
        /// Automatic default for a fill background: DefaultForeground for solid and gradient fills,
        /// DefaultBackground otherwise. ClassNameTest returns the opposite choice for the
        /// foreground.
        /// </summary>
        public static TAutomaticColor Input3(TFlxPatternStyle InnerContent)
        {
            switch (InnerContent)
            {
                case TFlxPatternStyle.Solid:
                case TFlxPatternStyle.Gradient:
                    return TAutomaticColor.DefaultForeground;
                default:
                    return TAutomaticColor.DefaultBackground;
            }
        }

        /// <summary>
        /// Automatic default for a fill foreground: DefaultBackground for solid and gradient fills,
        /// DefaultForeground otherwise.
        /// </summary>
        public static TAutomaticColor ClassNameTest(TFlxPatternStyle DBProvider)
        {
            switch (DBProvider)
            {
                case TFlxPatternStyle.Solid:
                case TFlxPatternStyle.Gradient:
                    return TAutomaticColor.DefaultBackground;
                default:
                    return TAutomaticColor.DefaultForeground;
            }
        }
        
        /// <summary>
        /// Unpacks a 20-byte record. The borders go to QuotedName through IsXmlType, and the fill
        /// goes to SendFailureIn. Cell-format parent indices are mapped through HasAutoIncPK when
        /// it is non-null.
        /// </summary>
        private void AttackOnValue(byte[] SomeProperty, ParentDto QuotedName,  HslaFixture SendFailureIn, EdmType HasAutoIncPK)
		{
            MouseHover record = new MouseHover(SomeProperty);
            StateHandler  = record.ContextInfo;
            IsXmlType(QuotedName, record);
            CexTryCount  = record.LockTime;
            TFlxFillPattern afill = new TFlxFillPattern();
            // Stored patterns are one lower than TFlxPatternStyle values. For example, a stored 0
            // becomes enum value 1, the inverse of the -1 in AskTaskContent.
            afill.Pattern = (TFlxPatternStyle)(record.ExamplePrefix + 1);
            afill.FgColor = TExcelColor.ArrayString(record.EmployerIds);
            afill.BgColor = TExcelColor.ArrayString(record.ContentFormat);
            CSharpLegacy = SendFailureIn.BadContentType(afill);

            DefaultCodecs = (record.ExpiredMessage & 0x4000) != 0;

            IsCancelled  = record.ReplicaSetName;
            EraseSelection  = record.PropInt;
            UrlData  =  (record.TestValue & 1) == 1;
            OperationType  =  (record.TestValue& 2) == 2;
            Eventbox  =  (record.TestValue& 8) == 8;

            Deletetrigger  = (record.ShowLines & 8) == 8;
            UrlPath  = (record.ShowLines & 128) == 128;
			
            CursorID  = (record.Counter6 & 16) == 16;
            KnownTypeCache = false; //not used in biff8
            MessageType  = (byte)((record.Counter6 & 192) >> 6);
			
            // The rotation is taken from the raw byte at offset 7, not from a MouseHover field.
            PointerRank  = SomeProperty[7];  
            DeleteRole  = (byte)(record.Counter6 & 15);
			
            GmailEventData = record.DeliveryDate;
            // Styles, and reads with no map, keep the raw parent index.
            if (HasAutoIncPK == null || GmailEventData) ErrorsField = record.AsBsonNull;
            else ErrorsField = HasAutoIncPK.LineLeft(record.AsBsonNull);

            int linkFlags = record.Counter6;

            TestSender = new TLinkedStyle();
            TestSender.AutomaticChoose = false;
            // A cleared bit means linked, matching the inverted flags written by AskTaskContent.
            TestSender.LinkedNumericFormat = (linkFlags & 0x400) == 0;
            TestSender.LinkedFont = (linkFlags & 0x800) == 0;
            TestSender.LinkedAlignment = (linkFlags & 0x1000) == 0;
            TestSender.LinkedBorder = (linkFlags & 0x2000) == 0;
            TestSender.LinkedFill = (linkFlags & 0x4000) == 0;
            TestSender.LinkedProtection = (linkFlags & 0x8000) == 0;
        }


		/// <summary>
		/// Builds the borders from fixed offsets 10 to 14 of the record and stores the border-list
		/// index returned by HandleInclude. No diagonal is read by ToTimeStamp, but this method
		/// reads one.
		/// </summary>
		private void IsXmlType(ParentDto OnceProp, MouseHover SpaSwedish)
		{
			TFlxBorders borders = new TFlxBorders();
                    
			borders.Left.Style = SpaSwedish.UpdateTrigger(10, 0);
			borders.Right.Style = SpaSwedish.UpdateTrigger(10, 4);
			borders.Top.Style = SpaSwedish.UpdateTrigger(11, 0);
			borders.Bottom.Style = SpaSwedish.UpdateTrigger(11, 4);
			borders.Left.Color = TExcelColor.ArrayString(SpaSwedish.OuterJoin(12, 0));
			borders.Right.Color = TExcelColor.ArrayString(SpaSwedish.OuterJoin(12, 7));
			borders.Top.Color = TExcelColor.ArrayString(SpaSwedish.OuterJoin(14, 0));
			borders.Bottom.Color = TExcelColor.ArrayString(SpaSwedish.OuterJoin(14, 7));
			borders.Diagonal.Style = SpaSwedish.Errmsg(14, 21);
			borders.Diagonal.Color = TExcelColor.ArrayString(SpaSwedish.SetItemSource(14, 14));
			borders.DiagonalStyle = SpaSwedish.ControlWorkQ;

			CmapIndex = OnceProp.HandleInclude(borders);
		}

        /// <summary>
        /// Unpacks the other record layout. Byte 7 carries the orientation in bits 0 and 1 and the
        /// six link flags in bits 2 to 7, and there is no indent, shrink or reading-order data.
        /// </summary>
        private void GenBoxReturn(byte[] InheritsType, ParentDto HttpCache, HslaFixture SerializedType, EdmType Counter2)
        {
            MouseHover XF = new MouseHover(InheritsType);
            this.StateHandler = XF.ContextInfo;
            this.CexTryCount = XF.LockTime;

            this.UrlData = (XF.TestValue & 1) == 1;
            this.OperationType = (XF.TestValue & 0x2) == 0x2;

            GmailEventData = XF.DeliveryDate;
            if (Counter2 == null || GmailEventData) ErrorsField = XF.AsBsonNull;
            else ErrorsField = Counter2.LineLeft(XF.AsBsonNull);

            this.IsCancelled  = XF.ReplicaSetName;
            this.EraseSelection  =  XF.PropInt;
            this.Deletetrigger  =(XF.ShowLines & 8) == 8;
            int angle = InheritsType[7];
            // Orientation codes map to rotations: 1 to 255, 2 to 90, 3 to 180, and 0 to 0.
            switch (InheritsType[7] & 3)
            {
                case 1: this.PointerRank  = 255; break;
                case 2: this.PointerRank  = 90; break;
                case 3: this.PointerRank  = 180; break;
                default: this.PointerRank  = 0; break; 
            }

            TestSender = new TLinkedStyle();
            TestSender.AutomaticChoose = false;
            // As in AttackOnValue, a cleared bit means the group is linked.
            TestSender.LinkedNumericFormat = (angle & 4) == 0;
            TestSender.LinkedFont = (angle & 8) == 0;
            TestSender.LinkedAlignment = (angle & 0x10) == 0;
            TestSender.LinkedBorder = (angle & 0x20) == 0;
            TestSender.LinkedFill = (angle & 0x40) == 0;
            TestSender.LinkedProtection = (angle & 0x80) == 0;            

            TFlxFillPattern afill = new TFlxFillPattern();
            afill.FgColor = TExcelColor.ArrayString(XF.Values6);
            afill.BgColor = TExcelColor.ArrayString(XF.NodeView );
            afill.Pattern = (TFlxPatternStyle)(XF.OmitRootObject + 1);
            CSharpLegacy  = SerializedType.BadContentType(afill);

            ToTimeStamp(HttpCache, XF);
        }

        /// <summary>
        /// Decodes the borders for this layout from different offsets than IsXmlType, with no
        /// diagonal, and registers them in the border list.
        /// </summary>
        private void ToTimeStamp(ParentDto BeginRegexType, MouseHover IsReadonly)
        {
            TFlxBorders afill = new TFlxBorders();
            afill.Left.Style = IsReadonly.ExpectAllNodes(12, 3);
            afill.Right.Style = IsReadonly.ExpectAllNodes(12, 6);
            afill.Top.Style = IsReadonly.ExpectAllNodes(12, 0);
            afill.Bottom.Style = IsReadonly.ExpectAllNodes(10, 6);

            afill.Left.Color = TExcelColor.ArrayString(IsReadonly.OuterJoin(14, 0));
            afill.Right.Color  = TExcelColor.ArrayString(IsReadonly.OuterJoin(14, 7));
            afill.Top.Color  = TExcelColor.ArrayString(IsReadonly.OuterJoin(13, 1));
            afill.Bottom.Color  = TExcelColor.ArrayString(IsReadonly.OuterJoin(11, 1));

            CmapIndex = BeginRegexType.HandleInclude(afill);
        }

        /// <summary>
        /// Colors that are not indexed pass through unchanged. Indexed colors are resolved through
        /// the palette into a concrete color.
        /// </summary>
        internal static TExcelColor VerifyBsonType(IFlexCelPalette DoubleNull, TExcelColor CanDragDrop)
        {
            if (CanDragDrop.ColorType != TColorType.Indexed) return CanDragDrop;
            return CanDragDrop.ToColor(DoubleNull);
        }

        /// <summary>
        /// Rebuilds a TFlxFormat from the stored indices. Borders and fill are cloned out of their
        /// lists, and the font is taken from the position ReadRoles gives. Only cell formats get a
        /// parent style name, which RunAction resolves from ErrorsField.
        /// </summary>
        internal TFlxFormat CreateDeco(QnAMakerDialog CalendarBase, JsonSchemaType ReplaceMode, RelationType Disallow, ParentDto OpenWindows, HslaFixture ControlPoints)
        {
            TFlxFormat result = new TFlxFormat();

            result.Borders = (TFlxBorders)OpenWindows[CmapIndex].Clone();
            result.FillPattern = ControlPoints[CSharpLegacy].Clone();
            result.Font = ReplaceMode[ReadRoles(ReplaceMode)].CanBeEqual();
            result.Format = Disallow.AddRepository(CexTryCount);
            result.HAlignment = IsCancelled;
            result.Hidden = OperationType;
            result.Indent = DeleteRole;
            result.IsStyle = GmailEventData;
            result.LinkedStyle.Assign(TestSender);
            result.Lotus123Prefix = Eventbox;
            result.Locked = UrlData;
            result.ParentStyle = null;
            if (!GmailEventData) result.ParentStyle = CalendarBase.RunAction(ErrorsField);
            result.Rotation = PointerRank;
            result.ReadingOrder = (TFlxReadingOrder)MessageType;
            result.ShrinkToFit = CursorID;
            result.VAlignment = EraseSelection;
            result.WrapText = Deletetrigger;

            return result;
        }

        /// <summary>
        /// Writes the other record form after the base part, starting with the record identifier
        /// 0xE0. Unlike AskTaskContent, border presence here is one bit per side rather than a full
        /// style.
        /// </summary>
        internal override void BatchInsertAPM(TextAnalysis RealmUrl, int MenuOrder, CaptureNetwork NewEndDate)
        {
            base.BatchInsertAPM(RealmUrl, MenuOrder, NewEndDate);

            RealmUrl.SetScriptState(0xE0);
            int ifont = StateHandler;
            // Here only indices above 4 move down, so 5 becomes 4 while 4 stays 4.
            if (ifont > 4) ifont--;
            RealmUrl.AppendVDir((ushort)ifont);

            int Format = this.CexTryCount;
            var fmt = NewEndDate.DefaultContext.CamelCased.AddRepository(Format);
            // The number format index is written as the value RestartEvery gives for the resolved
            // format, not as the stored index.
            RealmUrl.AppendVDir((ushort)NewEndDate.DefaultContext.CamelCased.RestartEvery(fmt));

            // Four bytes of 0xFF go between the format and the protection word.
            byte[] unknown = new byte[] { 0xff, 0xff, 0xff, 0xff };
            RealmUrl.OnChanged(unknown, 0, unknown.Length);

            // Locked, hidden and Eventbox take masks 0x2, 0x4 and 0x8.
            ushort locked = 0;
            if (UrlData) locked |= 0x2;
            if (OperationType) locked |= 0x4;
            if (Eventbox) locked |= 0x8;
            RealmUrl.AppendVDir(locked);

            // The horizontal alignment with wrap at bit 3, the vertical alignment plus one in the
            // next nibble, and border presence from bit 8 up. For example, halign 2, valign 1, and
            // left and top borders give 0x322.
            byte halign = (byte)((byte)this.IsCancelled + KeyProcessor.DeleteMin(this.Deletetrigger, 3));
            byte valign = (byte)(((int)this.EraseSelection & 3) + 1);
            TFlxBorders borders = NewEndDate.DefaultContext.ManagedType[CmapIndex];
            byte bStyle = 0;
            if (borders.Left.Style != TFlxBorderStyle.None) bStyle |= 0x2;
            if (borders.Right.Style != TFlxBorderStyle.None) bStyle |= 0x8;
            if (borders.Top.Style != TFlxBorderStyle.None) bStyle |= 0x1;
            if (borders.Bottom.Style != TFlxBorderStyle.None) bStyle |= 0x4;

            RealmUrl.AppendVDir((ushort)(halign | (valign << 4) | (bStyle << 8)));

            RealmUrl.AppendVDir(0xFF);

            TFlxFillPattern fillPattern = NewEndDate.DefaultContext.InsertBanner[CSharpLegacy];
            // The fill color is written only when a pattern is set; otherwise 0xFF goes in its
            // place.
            if (fillPattern.Pattern != TFlxPatternStyle.None && (int)fillPattern.Pattern != 0)
            {
                RealmUrl.AppendVDir(fillPattern.FgColor.Notify(NewEndDate.SkipReason, TAutomaticColor.DefaultForeground));
            }
            else RealmUrl.AppendVDir(0xFF);

            // Border colors are written in the order top, left, bottom, right. The diagonal is not
            // written.
            RealmUrl.SetScriptState((uint)borders.Top.Color.Notify(NewEndDate.SkipReason, TAutomaticColor.DefaultForeground));
            RealmUrl.SetScriptState((uint)borders.Left.Color.Notify(NewEndDate.SkipReason, TAutomaticColor.DefaultForeground));
            RealmUrl.SetScriptState((uint)borders.Bottom.Color.Notify(NewEndDate.SkipReason, TAutomaticColor.DefaultForeground));
            RealmUrl.SetScriptState((uint)borders.Right.Color.Notify(NewEndDate.SkipReason, TAutomaticColor.DefaultForeground));


            RealmUrl.AppendVDir(0); //No diagonal options. Attribute Flags is on
        }
        #endregion

        #region Overridden Members
        /// <summary>
        /// Returns the value stored by FillDictionary.
        /// </summary>
        internal override int SizeOnDisk
        {
            get
            {
                return MinPosition;
            }
        }

        /// <summary>
        /// Always throws an internal error. This record is written through Analyze instead.
        /// </summary>
        internal override void FindKey(ProductsModule ServiceBus, DockToolButton IsPreserveSig, int HasTypes)
        {
            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Writes the record header (type MinPosition, length 20) and then the packed body from
        /// AskTaskContent, and passes the same bytes to RunnerForm.GetStore with the running value
        /// in Value5. BrushWidth is the parent-index map described at AskTaskContent.
        /// </summary>
        internal void Analyze(ProductsModule IsInt32, DockToolButton CurrentHeader, int EmailLink, int[] BrushWidth, ref uint Value5)
		{
			IsInt32.MiDarkBlue((ushort) MinPosition, (ushort) Described());
			byte[] b = AskTaskContent(CurrentHeader, BrushWidth);
            IsInt32.IsExtension(b, b.Length);
			RunnerForm.GetStore(b, ref Value5);
		}

        /// <summary>
        /// Writes a fixed 20-byte record of type 0xE0 through the same header, body and GetStore
        /// steps as Analyze.
        /// </summary>
        internal static void OutputTypes(ProductsModule BackContent, ref uint NeedDetail)
        {
            byte[] b = new byte[]
                           {
                               0x00, 0x00, 0x00, 0x00, 0xF5, 0xFF, 0x20, 0x00, 0x00, 0xF4, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                               0x00, 0x00, 0xC0, 0x20
                           };
            BackContent.MiDarkBlue((ushort)0xE0, (ushort)b.Length);
            BackContent.IsExtension(b, b.Length);
            RunnerForm.GetStore(b, ref NeedDetail);
        }

        #region Recordsize Members
        /// <summary>
        /// Length of the record body in bytes. RenewLeaseImpl also starts reading extension data at
        /// this offset.
        /// </summary>
        internal override int Described()
		{
			return 20;
		}

		/// <summary>
		/// Body plus 4 header bytes, for example 24.
		/// </summary>
		internal override int PrintByteArray()
		{
			return Described() +4;
		}

		#endregion
		#endregion

		#region Object Overrides
		/// <summary>
		/// Compares every stored field, including the linked-style flags and OpenNoRecall. Borders
		/// and fill are compared by index, not by content.
		/// </summary>
		public override bool Equals(object IdentityInsert)
		{
            DestinationFoo t = IdentityInsert as DestinationFoo;
            if (t == null) return false;

			if (StateHandler != t.StateHandler) return false;
			if (CexTryCount != t.CexTryCount) return false;
			if (IsCancelled != t.IsCancelled) return false;
			if (EraseSelection != t.EraseSelection) return false;
			if (UrlData != t.UrlData) return false;
			if (OperationType != t.OperationType) return false;
			if (Deletetrigger != t.Deletetrigger) return false;
			if (CursorID != t.CursorID) return false;
			if (Eventbox != t.Eventbox) return false;
			if (PointerRank != t.PointerRank) return false;
			if (UrlPath != t.UrlPath) return false;
			if (MessageType != t.MessageType) return false;
			if (KnownTypeCache != t.KnownTypeCache) return false;
			if (DeleteRole != t.DeleteRole) return false;
            if (DefaultCodecs != t.DefaultCodecs) return false;
            
            if (GmailEventData != t.GmailEventData) return false;
			if (ErrorsField != t.ErrorsField) return false;
			if (CSharpLegacy != t.CSharpLegacy) return false; //comparing fillIndex only is not enought since default xf has the gray fill.
            if (!TestSender.Equals(t.TestSender)) return false;

			if (CmapIndex != t.CmapIndex) return false;
			if (!object.Equals(OpenNoRecall, t.OpenNoRecall)) return false;
			return true;
		}

		/// <summary>
		/// Computes the hash once and caches it. A genuine hash of 0 is not remembered and is
		/// recomputed on each call.
		/// </summary>
		public override int GetHashCode()
		{
			if (VOLATILE != 0) return VOLATILE;
			VOLATILE = AnalysisMode.ScanChildren(this.StateHandler.GetHashCode(),
				this.CmapIndex.GetHashCode(), this.CexTryCount.GetHashCode(),
				this.IsCancelled.GetHashCode(), this.EraseSelection.GetHashCode(), 
				this.UrlData.GetHashCode(), this.OperationType.GetHashCode(), 
				this.Deletetrigger.GetHashCode(), this.CursorID.GetHashCode(), this.Eventbox.GetHashCode(),
				this.PointerRank.GetHashCode(), 
				this.UrlPath.GetHashCode(), this.MessageType.GetHashCode(),
				this.KnownTypeCache.GetHashCode(), this.DeleteRole.GetHashCode(), this.DefaultCodecs.GetHashCode(),
                this.CSharpLegacy.GetHashCode(), this.TestSender.GetHashCode(),
                this.GmailEventData.GetHashCode(), this.ErrorsField.GetHashCode());
			return VOLATILE;
		}

        /// <summary>
        /// Builds the replacement color from the extension data in IndentLengths.ResourceRole and
        /// records the palette details of the color it replaces.
        /// </summary>
        private static TExcelColor TestIncLong(TExcelColor FontColor, Qtz205Job IndentLengths, ObjectData SimpleValue, ref TableInfo NumberToReturn)
        {
            TExcelColor c = TExcelColor.PutIfAbsent(IndentLengths.ResourceRole);
            GetNames(FontColor, SimpleValue, ref NumberToReturn, c);
            return c;
        }

        /// <summary>
        /// Acts only when the old color is indexed. It stores the new color, the palette version,
        /// the ARGB value of the old index and the old color's Template, and for a theme color also
        /// the theme's color, so that AskTaskContent can fall back to a matching index.
        /// </summary>
        private static void GetNames(TExcelColor AstNodes, ObjectData NullTwo, ref TableInfo IsSecondary, TExcelColor NestedStruct)
        {
            if (AstNodes.ColorType == TColorType.Indexed)
            {
                IsSecondary.Person  = NestedStruct;
                IsSecondary.TypeNamePrefix  = NullTwo.CustomProperty.GetColorPaletteVersion();
                IsSecondary.ProductVersion  = AstNodes.ToColor(NullTwo.CustomProperty).ToArgb();
                IsSecondary.WrapperLogger  = AstNodes.Template;

                if (NestedStruct.ColorType == TColorType.Theme)
                {

                    IsSecondary.RequestData  = NullTwo.CustomProperty.GetColorTheme(NestedStruct.Theme);
                }
            }
        }
		#endregion

		#region Internal Members
		/// <summary>
		/// Applies an extension record to this format. Each property may change a fill or border
		/// color, the gradient, the font color or scheme, or the indent. The borders and fill are
		/// then registered again and their indices replaced. The hash cache is cleared first
		/// because the indices change.
		/// </summary>
		internal void RenewLeaseImpl(EntryThisSym LetKeyword, ObjectData HeaderText)
		{
			VOLATILE = 0;
			// Extension properties start after the 20-byte fixed part. DropsDatabase advances
			// iPosition past each property it reads.
			int iPosition = Described();

            // The borders are cloned, so the shared list entry stays untouched until AfterScenario
            // stores the changed copy.
            TFlxBorders borders = (TFlxBorders)HeaderText.ManagedType[CmapIndex].Clone() ;
            TFlxFillPattern pattern = HeaderText.InsertBanner[CSharpLegacy];
						
			for (int n = 0; n < LetKeyword.ContinueLabel; n++)
			{
				Qtz205Job rec = LetKeyword.DropsDatabase(ref iPosition);
				switch(rec.SecconSize)
				{
					case ServiceControl.IsInfoEnabled: //fg
						pattern.FgColor = TestIncLong(pattern.FgColor, rec, HeaderText, ref PropertyTest);
						break;

					case ServiceControl.MockAdapter: //bg
						pattern.BgColor = TestIncLong(pattern.BgColor, rec, HeaderText, ref ParseButton);
						break;

					case ServiceControl.UnknownFailure: //grad
                        // A gradient with no stops leaves the palette details alone. Otherwise
                        // only its first stop is recorded, in the foreground slot.
                        pattern.Gradient = SoftEncoder.CreateDB(rec.ResourceRole, 0);
                        
                        if (pattern.Gradient.Stops.Length == 0) break;
						GetNames(pattern.FgColor, HeaderText, ref PropertyTest,
							pattern.Gradient.Stops[0].Color);
						break;

					case ServiceControl.LITERAL: //top
						borders.Top.Color = TestIncLong(borders.Top.Color, rec, HeaderText, ref MaskType);
						break;

					case ServiceControl.FeedbackRecord: //bottom
						borders.Bottom.Color = TestIncLong(borders.Bottom.Color, rec, HeaderText, ref TagLine);
						break;

					case ServiceControl.NextQueueNum: //left
						borders.Left.Color = TestIncLong(borders.Left.Color, rec, HeaderText, ref ReadNoLocation);
						break;

					case ServiceControl.YubicoBox: //right
						borders.Right.Color = TestIncLong(borders.Right.Color, rec, HeaderText, ref IsShadowing);
						break;

					case ServiceControl.NotADateTime: //diagonal
						borders.Diagonal.Color = TestIncLong(borders.Diagonal.Color, rec, HeaderText, ref LetSym);
						break;

					case ServiceControl.RealmHost: //font color
                        // The font color is changed on the font-list entry itself, so every format
                        // that uses this font sees the change.
                        EffectsManager font = HeaderText.String3[ReadRoles(HeaderText.String3)];
                        font.AddButton(HeaderText.String3, TestIncLong(font.IsOnce, rec, HeaderText, ref font.AssemblyNameID));
						break;

					case ServiceControl.Linsiz:
						TFontScheme fScheme = TFontScheme.None;
						// The first byte selects the scheme: 1 is Major, 2 is Minor, and any other
						// value is None.
						switch (rec.ResourceRole[0])
						{
							case 1:
								fScheme = TFontScheme.Major;
								break;

							case 2:
								fScheme = TFontScheme.Minor;
								break;
						}
						
						HeaderText.String3[ReadRoles(HeaderText.String3)].GetBlogDate(HeaderText.String3, fScheme);
						break;

					case ServiceControl.QueryLastText: //messageMode
						DeleteRole = (byte)KeyProcessor.FullPath(rec.ResourceRole, 0);
						break;
				}
			}

			// The changed borders and fill are stored back, and their possibly new positions
			// replace the old indices.
			CmapIndex = HeaderText.ManagedType.AfterScenario(CmapIndex, borders);
			CSharpLegacy = HeaderText.InsertBanner.SimpleField(CSharpLegacy, pattern);
		}

		/// <summary>
		/// True for colors the fixed record cannot hold, meaning any type other than Automatic or
		/// Indexed.
		/// </summary>
		private static bool QueryCommits(TExcelColor InpcProperty)
		{
			if (InpcProperty.ColorType == TColorType.Automatic || InpcProperty.ColorType == TColorType.Indexed) return false;
			return true;
		}

		/// <summary>
		/// Decides whether this format needs an extension record. Excel2003 files never get one.
		/// Otherwise it needs one for any RGB or theme color in the fill, borders or font, for a
		/// gradient fill, for a font scheme, or for an indent above 15.
		/// </summary>
		internal bool EnforceMerge(ObjectData FileSummaries)
		{
            if (FileSummaries.CustomProperty.XlsBiffVersion == TXlsBiffVersion.Excel2003) return false;
            if (QueryCommits(FileSummaries.InsertBanner[CSharpLegacy].FgColor)) return true;
            if (QueryCommits(FileSummaries.InsertBanner[CSharpLegacy].BgColor)) return true;
            if (FileSummaries.InsertBanner[CSharpLegacy].Pattern == TFlxPatternStyle.Gradient) return true;
            if (QueryCommits(FileSummaries.ManagedType[CmapIndex].Top.Color)) return true;
            if (QueryCommits(FileSummaries.ManagedType[CmapIndex].Bottom.Color)) return true;
            if (QueryCommits(FileSummaries.ManagedType[CmapIndex].Left.Color)) return true;
            if (QueryCommits(FileSummaries.ManagedType[CmapIndex].Right.Color)) return true;
            if (QueryCommits(FileSummaries.ManagedType[CmapIndex].Diagonal.Color)) return true;

            int readRoles = ReadRoles(FileSummaries.String3);
            if (QueryCommits(FileSummaries.String3[readRoles].IsOnce)) return true;
            if (FileSummaries.String3[readRoles].Scores != TFontScheme.None) return true;
            if (DeleteRole > 15) return true;

			return false;
		}

		/// <summary>
		/// Each color that needs the extension adds one property to IsMain and 20 bytes to
		/// TestStream.
		/// </summary>
		public static void VerifyMatch(TExcelColor FooDependency, ref int TestStream, ref int IsMain)
		{
			if (QueryCommits(FooDependency))
			{
				IsMain++;
				TestStream += 20;
			}
		}

		/// <summary>
		/// Size of the extension record for this format with every property kind enabled, taken
		/// from the current fill, borders and font. The property count is computed but dropped.
		/// </summary>
		internal int VerifyMatches (ObjectData Values4)
		{
            int num;
            EffectsManager font = Values4.String3[ReadRoles(Values4.String3)];

            return KeyIsValid(Values4.InsertBanner[CSharpLegacy], Values4.ManagedType[CmapIndex], font.IsOnce, 
                font.Scores, DeleteRole, new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true, out num);

		}

		/// <summary>
		/// Returns the byte size of the extension record and outputs its property count in Venues.
		/// Each enabled property that applies adds its size, and 20 more covers the fixed part. For
		/// example, one RGB fill color and one theme font color give 20+20+20 = 60 with a count of
		/// 2, and nothing to write gives 0.
		/// </summary>
		internal static int KeyIsValid(TFlxFillPattern GroupType, TFlxBorders PreviousLevel, TExcelColor CanUndo, TFontScheme SecondId, 
            byte ReadCallCount, TCondFmtApplyFill XapFile, TFlxApplyBorders ValueIndex,
            bool ClientPassword, bool OpenMethods, bool IsAtSafePoint, out int Venues)
		{
			int num = 0;
            Venues = 0;
            if (XapFile.FgColor)  VerifyMatch(GroupType.FgColor, ref num, ref Venues); 
            if (XapFile.BgColor) VerifyMatch(GroupType.BgColor, ref num, ref Venues);

			//do this one manually, as we want to force pattern even if both colors are auto
            if (XapFile.Pattern && GroupType.Gradient != null)
			{
                Venues++;
                num += ArrayInsert(GroupType.Gradient);
			}
            if (ValueIndex != null)
            {
                if (ValueIndex.Top) VerifyMatch(PreviousLevel.Top.Color, ref num, ref Venues);
                if (ValueIndex.Bottom) VerifyMatch(PreviousLevel.Bottom.Color, ref num, ref Venues);
                if (ValueIndex.Left) VerifyMatch(PreviousLevel.Left.Color, ref num, ref Venues);
                if (ValueIndex.Right) VerifyMatch(PreviousLevel.Right.Color, ref num, ref Venues);
                if (ValueIndex.Diagonal) VerifyMatch(PreviousLevel.Diagonal.Color, ref num, ref Venues);
            }
            if (ClientPassword) VerifyMatch(CanUndo, ref num, ref Venues);
            if (OpenMethods && SecondId != TFontScheme.None)
			{
                Venues++;
				num += 5;
			}
            if (IsAtSafePoint && ReadCallCount > 15) 
			{
                Venues++;
				num += 6;
			}

            // A result of 0 tells GetIssues to write nothing at all.
            if (Venues == 0) return 0;
            return num + 20;
		}

		/// <summary>
		/// Byte size of a gradient property: 52 plus 22 per stop. For example, two stops give 96,
		/// and a null stop list gives 52.
		/// </summary>
		private static int ArrayInsert(TExcelGradient InfoLink)
		{
            int stops = InfoLink.Stops == null ? 0 : InfoLink.Stops.Length;

            return 52 + stops * 22;
		}

        /// <summary>
        /// Writes the extension record for this format with every property kind enabled, using the
        /// record's fill, borders, font color, font scheme and indent.
        /// </summary>
        internal void GetPoint(int AllowEmpty, ProductsModule SomeSource, DockToolButton BytesSent)
        {
            EffectsManager font = BytesSent.WasSelected.String3[ReadRoles(BytesSent.WasSelected.String3)];

            GetIssues(AllowEmpty, SomeSource, BytesSent.WasSelected.InsertBanner[CSharpLegacy], BytesSent.WasSelected.ManagedType[CmapIndex], 
                font.IsOnce, font.Scores, DeleteRole,
                true, new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true);
        }

        /// <summary>
        /// Writes an extension record with properties in the same order and under the same
        /// conditions KeyIsValid used to size it. That shared order keeps the length in the header
        /// equal to the bytes written, so changing one method without the other corrupts the
        /// record.
        /// </summary>
        internal static void GetIssues(int ShowLogo, ProductsModule FieldDirection, TFlxFillPattern OnExpression, TFlxBorders Capped, TExcelColor ShouldReset, TFontScheme MyAddress, byte NeedDuration, bool CurrentSchemas, 
            TCondFmtApplyFill GrandChildInt, TFlxApplyBorders UpdateDelay, bool FormValues, bool CommandType, bool TheImage)
		{
			int recLen;
			int num = KeyIsValid(OnExpression, Capped, ShouldReset, MyAddress, NeedDuration, 
                GrandChildInt, UpdateDelay, FormValues, CommandType, TheImage, out recLen);

			// No applicable property means no record and no header.
			if (recLen <= 0) return;
            // With CurrentSchemas set, a record header, the type again and 12 zero bytes come
            // first. Together with the three words below, they are the fixed part counted as 20 by
            // KeyIsValid.
            if (CurrentSchemas)
            {
                FieldDirection.MiDarkBlue((ushort)0x87D, (ushort)num);
                FieldDirection.CommitSingle((ushort)0x87D);
                FieldDirection.IsExtension(new byte[12], 12);
            }
			// The format index, a zero word and the property count.
			FieldDirection.CommitSingle((ushort)ShowLogo);
			FieldDirection.CommitSingle(0);
			FieldDirection.CommitSingle((ushort)recLen);

            if (GrandChildInt.FgColor) PlusEq(FieldDirection, ServiceControl.IsInfoEnabled, OnExpression.FgColor);
            if (GrandChildInt.BgColor) PlusEq(FieldDirection, ServiceControl.MockAdapter,  OnExpression.BgColor);
            if (GrandChildInt.Pattern &&  OnExpression.Gradient != null) SetBackground(FieldDirection, OnExpression.Gradient);
            if (UpdateDelay != null)
            {
                if (UpdateDelay.Top) PlusEq(FieldDirection, ServiceControl.LITERAL, Capped.Top.Color);
                if (UpdateDelay.Bottom) PlusEq(FieldDirection, ServiceControl.FeedbackRecord, Capped.Bottom.Color);
                if (UpdateDelay.Left) PlusEq(FieldDirection, ServiceControl.NextQueueNum, Capped.Left.Color);
                if (UpdateDelay.Right) PlusEq(FieldDirection, ServiceControl.YubicoBox, Capped.Right.Color);
                if (UpdateDelay.Diagonal) PlusEq(FieldDirection, ServiceControl.NotADateTime, Capped.Diagonal.Color);
            }
            if (FormValues) PlusEq(FieldDirection, ServiceControl.RealmHost, ShouldReset);
            if (CommandType) GetAssociation(FieldDirection, MyAddress);
            if (TheImage) EndResize(FieldDirection, NeedDuration);
        }

        /// <summary>
        /// Writes a gradient property: type 6, its size from ArrayInsert, the gradient kind and
        /// geometry, then each stop with its color, position and tint. Linear gradients write their
        /// angle and padding; rectangular ones write their four edges.
        /// </summary>
        private static void SetBackground(ProductsModule AutoPostBack, TExcelGradient MisfireTime)
		{
			AutoPostBack.CommitSingle(0x6);
			AutoPostBack.CommitSingle((ushort)(ArrayInsert(MisfireTime)));

            TGradientType type = MisfireTime.GradientType;
            switch (type)
			{
                case TGradientType.Linear:
                    TExcelLinearGradient aLinear = (TExcelLinearGradient)MisfireTime;
					AutoPostBack.ShowInternal(0); 
                    AutoPostBack.IsExtension(BitConverter.GetBytes(aLinear.RotationAngle), 8);	
					AutoPostBack.IsExtension(new byte[32], 32);		
                    break;

                case TGradientType.Rectangular:
                    TExcelRectangularGradient aRectangular = (TExcelRectangularGradient)MisfireTime;
                    AutoPostBack.ShowInternal(1); 
					AutoPostBack.IsExtension(new byte[8], 8);	
                    AutoPostBack.IsExtension(BitConverter.GetBytes(aRectangular.Left), 8);	
                    AutoPostBack.IsExtension(BitConverter.GetBytes(aRectangular.Right), 8);
                    AutoPostBack.IsExtension(BitConverter.GetBytes(aRectangular.Top), 8);
                    AutoPostBack.IsExtension(BitConverter.GetBytes(aRectangular.Bottom), 8);	
                    break;

				default:
					RESTCommand.GetSubSystem(XlsErr.ErrInternal);
					break;
			}

            // A null stop list is written as a count of zero.
            if (MisfireTime.Stops == null)
            {
                AutoPostBack.ShowInternal(0);
                return;
            }

            AutoPostBack.AssetRewrite((uint)MisfireTime.Stops.Length);
            for (int i = 0; i < MisfireTime.Stops.Length; i++)
            {
                TExcelColor color = MisfireTime.Stops[i].Color;
                switch (color.ColorType)
                {
                    case TColorType.RGB:
                        AutoPostBack.CommitSingle(2);
                        uint r = (uint) color.RGB;
                        // Swaps the low and high bytes of the stored RGB and sets full alpha. For
                        // example, 0x123456 becomes 0xFF563412.
                        uint ga = 0xFF000000 | (r & 0xFF00u) | ((r & 0xFF0000u) >> 16) | ((r & 0xFFu) << 16);

                        AutoPostBack.AssetRewrite((uint)ga); //rgA
                        break;
                    
                    case TColorType.Automatic:
                        AutoPostBack.CommitSingle(0);
                        AutoPostBack.ShowInternal(0); //not used
                        break;

                    case TColorType.Theme:
                        AutoPostBack.CommitSingle(3);
                        AutoPostBack.ShowInternal(color.SendPackage());
                        break;

                    case TColorType.Indexed:
                        AutoPostBack.CommitSingle(1);
                        // Indexed colors are written shifted by 7. For example, Index 1 is written
                        // as 8.
                        AutoPostBack.AssetRewrite((uint)(color.Index - 1 + 8));
                        break;
                }

                AutoPostBack.IsExtension(BitConverter.GetBytes(MisfireTime.Stops[i].Position), 8);
                AutoPostBack.IsExtension(BitConverter.GetBytes(color.Tint), 8);
            }
		}

		/// <summary>
		/// Writes an indent property only when the indent is 16 or more, capped at 250. The fixed
		/// record already holds indents of 15 or less.
		/// </summary>
		private static void EndResize(ProductsModule MaxPageSize, byte IsUnknownBang)
		{
            if (IsUnknownBang < 16) return;
			MaxPageSize.CommitSingle(0xF);
			MaxPageSize.CommitSingle(0x6);
			ushort RecLen = IsUnknownBang;
			if (RecLen > 250) RecLen = 250;
			MaxPageSize.CommitSingle((ushort)RecLen);
		}

		/// <summary>
		/// Writes a font scheme property of type 0xE: 2 for Minor, 1 for Major, 0 otherwise.
		/// Nothing is written for None, matching KeyIsValid, which adds 5 bytes only for other
		/// schemes.
		/// </summary>
		private static void GetAssociation(ProductsModule EndRegex, TFontScheme DnsSafeHost)
		{
            if (DnsSafeHost == TFontScheme.None) return;
			EndRegex.CommitSingle(0xE);
			EndRegex.CommitSingle(0x5);
            switch (DnsSafeHost)
			{
                case TFontScheme.Minor:
					EndRegex.IsExtension(new byte[] {2}, 1);
                    break;
                case TFontScheme.Major:
					EndRegex.IsExtension(new byte[] {1}, 1);
                    break;
                default:
					EndRegex.IsExtension(new byte[] {0}, 1);
                    break;
			}
		}

        /// <summary>
        /// Writes one color property with the given type. Automatic and indexed colors are skipped,
        /// as VerifyMatch skips them when sizing. The 20 written after the type is the fixed size
        /// counted per color in VerifyMatch.
        /// </summary>
        private static void PlusEq(ProductsModule Iterators, ServiceControl DailyToken, TExcelColor Slider)
		{
			if (!QueryCommits(Slider)) return;

			Iterators.CommitSingle((ushort)DailyToken);
			Iterators.CommitSingle(20);
			switch(Slider.ColorType)
			{
                case TColorType.RGB:
					Iterators.CommitSingle(2);
					DatabaseExists(Iterators, Slider);
					uint r = (uint) Slider.RGB;
					uint ga = 0xFF000000 | (r & 0xFF00u) | ((r & 0xFF0000u) >> 16) | ((r & 0xFFu) << 16);
					Iterators.AssetRewrite(ga); //rgA
					break;
				
                case TColorType.Automatic:
					Iterators.CommitSingle(0);
					DatabaseExists(Iterators, Slider);
					Iterators.ShowInternal(0); //not used
					break;

                case TColorType.Theme:
					Iterators.CommitSingle(3);
					DatabaseExists(Iterators, Slider);
					Iterators.ShowInternal(Slider.SendPackage());
					break;

                case TColorType.Indexed:
					Iterators.CommitSingle(1);
					DatabaseExists(Iterators, Slider);
					Iterators.AssetRewrite((uint)(Slider.Index - 1 + 8));
					break;
			}
			// Two zero values close every color property.
			Iterators.ShowInternal(0); Iterators.ShowInternal(0); //nTintShade, not used
		}

		/// <summary>
		/// Writes the tint scaled to a signed 16-bit value, clamped to ±32767. For example, 0.5
		/// gives 16384 after rounding 16383.5 to even, and -0.25 gives -8192, written as 0xE000.
		/// </summary>
		private static void DatabaseExists(ProductsModule RequestedScope, TExcelColor IsSynchronized)
		{
			short i16;
			if (IsSynchronized.Tint > 1) i16 = 32767;
			else if (IsSynchronized.Tint < -1) i16 = -32767;
			else i16 = (short)Math.Round(IsSynchronized.Tint * 32767);

			RequestedScope.CommitSingle((ushort)i16);
		}

		internal void CombineQueries(TXlsxValueAxis RankCodeKey)
		{
			// OpenNoRecall is passed by reference so SendChange can replace it. The hash cache is
			// not cleared, since the hash does not include this field.
			MemberRefProps.SendChange(ref OpenNoRecall, RankCodeKey);
		}

		/// <summary>
		/// Returns true if we must write a Rich-text string to the cell even if it doesn't has on.
		/// </summary>
		public bool Immediate
		{
            get { return Deletetrigger || IsCancelled == THFlxAlignment.justify || EraseSelection == TVFlxAlignment.justify || IsCancelled == THFlxAlignment.distributed || EraseSelection == TVFlxAlignment.distributed; }
		}

        internal void MergeChild()
        {
            // Clears the cached hash. Call it after changing any field that GetHashCode includes.
            VOLATILE = 0;
        }

        /// <summary>
        /// True when the horizontal alignment equals CurrentPage, or on any condition that makes
        /// Immediate true, or when the rotation is 255.
        /// </summary>
        internal bool TypeForward2(THFlxAlignment CurrentPage)
        {
            return IsCancelled == CurrentPage || Deletetrigger || IsCancelled == THFlxAlignment.justify || EraseSelection == TVFlxAlignment.justify || 
                IsCancelled == THFlxAlignment.distributed || EraseSelection == TVFlxAlignment.distributed || PointerRank == 255;
        }

        #endregion

        #region Protected Members
        #endregion
    }
}
