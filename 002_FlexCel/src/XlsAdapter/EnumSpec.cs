/*
 * Holds one cell or style format entry (an XF record) as indexes into shared font, number-format,
 * border and fill lists, plus alignment, protection and linked-style flags. An entry is built in
 * one of three ways: from a 20-byte record in either of two bit layouts, from a TFlxFormat
 * registered against the workbook's lists, or from raw values. CastTo and ResetContext pack it
 * back into bytes, and ReadStartArray rebuilds a TFlxFormat from it. OnSeatAssigned applies
 * extension properties read later onto the border, fill and font. OnPreRender and ReadForward size
 * and write the matching extension record. GetHashCode caches its result, so code that changes an
 * entry after hashing must clear that cache through SetTextEffects or OnSeatAssigned.
 */
using System;
using FlexCel.Core;
using System.Text;

namespace FlexCel.XlsAdapter
{
	#region EnumSpec
	#pragma warning disable 1591

	/// <summary>
	/// One format entry; every constructor calls GetColor first, so the record id and a non-null
	/// NodeContent are set before anything else runs.
	/// </summary>
	internal class EnumSpec: Shortie
	{
		/// <summary>
		/// Record id given to GetColor; Collation returns it and GetFake writes it as the record
		/// header id.
		/// </summary>
		private int RPCByte;

		/// <summary>
		/// Font index into the font list; GetCaption and ResetContext adjust it because slot 4 is
		/// absent.
		/// </summary>
		private int TargetObject;
		/// <summary>
		/// Index into the border list (QuitValue / ArrayProperty); GetAllValues and OnSeatAssigned
		/// replace it with indexes returned by those lists.
		/// </summary>
		private int DwReserved1;
		/// <summary>
		/// Index into the fill list (NotInQualifier / ResponseFlag), maintained the same way as the
		/// border index.
		/// </summary>
		private int MetadataHeader;
		/// <summary>
		/// Number format index, read and written as the record's DataSubtypeId and turned into text
		/// by FormatText in ReadStartArray and ResetContext.
		/// </summary>
		private int FreeShipping;
		/// <summary>
		/// Backing store for the alignment, wrap, rotation, indent, shrink and reading-order
		/// properties, which read and write its members directly.
		/// </summary>
		internal TCodeNameRecord CommitByte;
		/// <summary>
		/// Backing store for the Locked and Hidden flags exposed as ResolvedLinkTo and Queries.
		/// </summary>
		internal MyEnum2 TfPos3;

		/// <summary>
		/// Lotus 1-2-3 prefix flag, packed as bit 0x08 of ShowAsPopup in CastTo and bit 0x08 of the
		/// options word in ResetContext.
		/// </summary>
		private bool InitArray;
		
		/// <summary>
		/// Written as bit 0x20 of NotOrdered in CastTo and compared in Equals; both decoders set it
		/// to false.
		/// </summary>
		private bool ESCAPE; 
		/// <summary>
		/// Flag carried in bit 0x4000 of SpaRoom1, read by BindDouble and written back by CastTo.
		/// </summary>
		private bool PlatformTags;
		/// <summary>
		/// Linked-style flags deciding which groups RaiseTick copies from the parent entry and
		/// which unlink bits CastTo sets.
		/// </summary>
		private TLinkedStyle NodeContent;
		/// <summary>
		/// True for a style entry; style entries keep 4095 as parent index and have no ParentStyle
		/// in ReadStartArray.
		/// </summary>
		private bool UserDefined;
		/// <summary>
		/// Parent style index; 4095 (all twelve bits set) marks a style entry that has no parent.
		/// </summary>
		private int TheSecondChain;
		/// <summary>
		/// Cached hash code, where 0 means not computed yet; OnSeatAssigned and SetTextEffects
		/// reset it.
		/// </summary>
		private int TYPEDBYREF;
		
		/// <summary>
		/// Carriers for extended colour data, one per colour slot: Sending for fill foreground and
		/// LastdayOfWeek for fill background, then CarriageReturn, MaximumAge, PartitionAt, Strict
		/// and RecursionLimit for the left, right, top, bottom and diagonal borders. OnSeatAssigned
		/// fills them through Bootstrap and CastTo passes them by ref to ProjectionsGet.
		/// </summary>
		private FlexCel.Core.ContinueKind Sending; 
		private FlexCel.Core.ContinueKind LastdayOfWeek;
		private FlexCel.Core.ContinueKind CarriageReturn;
		private FlexCel.Core.ContinueKind PartitionAt;
		private FlexCel.Core.ContinueKind MaximumAge;
		private FlexCel.Core.ContinueKind Strict;	
		private FlexCel.Core.ContinueKind RecursionLimit;
		
		/// <summary>
		/// Extra object compared in Equals through object.Equals, so two nulls count as equal; it
		/// is left out of GetHashCode, which keeps equal entries hashing alike.
		/// </summary>
		internal ThreadScope GlobalMembers;
		
		#region constructors
		/// <summary>
		/// Builds an entry from the layout decoded by BindDouble, whose field offsets start at 8.
		/// </summary>
		internal EnumSpec(int MailSourceType, byte[] MemoSaveFail, QuitValue IsInteger, NotInQualifier ChangeSets, CSharp718  DefaultAnswer)
		{
			GetColor(MailSourceType);
			BindDouble(MemoSaveFail, IsInteger, ChangeSets, DefaultAnswer);
		}

		/// <summary>
		/// Builds an entry from the other record layout, decoded by Decode; the Encoding argument
		/// takes no part in that decoding.
		/// </summary>
		internal EnumSpec(int Values4, byte[] SetIsSpecified, QuitValue OpenFailed, NotInQualifier AsDateTime, CSharp718  WeeklyToken, Encoding Topics)
		{
			GetColor(Values4);
			Decode(SetIsSpecified, OpenFailed, AsDateTime, WeeklyToken);
		}

		/// <summary>
		/// Sets the record id and replaces NodeContent with a fresh TLinkedStyle whose
		/// AutomaticChoose is off, so an entry never starts out sharing a linked-style object.
		/// </summary>
		public void GetColor(int OffsetWidth)
		{
			RPCByte = OffsetWidth;
			NodeContent = new TLinkedStyle(); NodeContent.AutomaticChoose=false;
		}

		/// <summary>
		/// Builds an entry from a TFlxFormat by registering its font, number format, borders and
		/// fill in the workbook's lists and keeping the returned indexes. When IsModified is true
		/// the font goes into slot 0 (added if the font list is empty, otherwise overwriting slot
		/// 0) and the font index is 0. When AutomaticChoose is set on a non-style format, the
		/// linked flags are worked out by comparing each group with the parent entry.
		/// </summary>
		internal EnumSpec(TFlxFormat CurrentHeader, bool IsModified, IsNotPartial IsMissing, bool XamlSource)
		{
			GetColor(0x00E0);

			if (IsModified)
			{
				TargetObject = 0x0000;
				if (IsMissing.ExplicitThis.Changing == 0) IsMissing.ExplicitThis.TestMapByte(new CommandBuilder(CurrentHeader.Font)); else IsMissing.ExplicitThis[0] = new CommandBuilder(CurrentHeader.Font);
			}
			else
			{
				TargetObject = IsMissing.ExplicitThis.AddFont(CurrentHeader.Font);
			}

			FreeShipping = IsMissing.Initializers.SetJSMode(CurrentHeader.Format);
			// A style has no parent, so it takes the 4095 marker; CastTo shifts it into the top
			// twelve bits of ShowAsPopup (4095 << 4 = 0xFFF0).
			if (CurrentHeader.IsStyle) TheSecondChain = 4095;
			else
			{
				// Looks the parent style up by name; an index that is negative or past the end of
				// the entry list falls back to entry 0, unless XamlSource asks DetectOperator to
				// create the named style.
				TheSecondChain = IsMissing.Scheduler.FileCopy(CurrentHeader.NotNullParentStyle);
				if (TheSecondChain < 0 || TheSecondChain >= IsMissing.SubProperty1.Changing)
				{
					TheSecondChain = 0;
					if (XamlSource)
						TheSecondChain = DetectOperator(CurrentHeader.NotNullParentStyle, IsMissing);
				}
			}
			DwReserved1 = IsMissing.ArrayProperty.HandleEvent(CurrentHeader.Borders);
			MetadataHeader = IsMissing.ResponseFlag.TestCanLimit(CurrentHeader.FillPattern);
			UserDefined = CurrentHeader.IsStyle;

			LongCaption = CurrentHeader.HAlignment;
			OnlyInC = CurrentHeader.VAlignment;
			ResolvedLinkTo = CurrentHeader.Locked;
			Queries = CurrentHeader.Hidden;
			MinifyOutput = CurrentHeader.WrapText;
			NamespaceUri = CurrentHeader.ShrinkToFit;
			InitArray = CurrentHeader.Lotus123Prefix;
			ThreadLocks = CurrentHeader.Rotation;
			UserQuestion = (byte) CurrentHeader.ReadingOrder;
			FixedLength = CurrentHeader.Indent;
			NodeContent.Assign(CurrentHeader.LinkedStyle);
			// The comparison indexes SubProperty1 with TheSecondChain, so the range check above
			// must run first or this lookup could fall outside the list.
			if (!CurrentHeader.IsStyle && CurrentHeader.LinkedStyle.AutomaticChoose)
			{
				//Always calculate unlinks, because they depend on how much unlinks we have.
				EnumSpec ParentEnum = IsMissing.SubProperty1[TheSecondChain];

				// Alignment counts as linked only when all eight alignment-related values equal
				// the parent's. A single difference, such as indent 2 against the parent's 0,
				// unlinks the whole group.
				NodeContent.LinkedAlignment = LongCaption == ParentEnum.LongCaption
					&& MinifyOutput == ParentEnum.MinifyOutput
					&& OnlyInC == ParentEnum.OnlyInC
					&& AuthorSummary == ParentEnum.AuthorSummary
					&& ThreadLocks == ParentEnum.ThreadLocks
					&& FixedLength == ParentEnum.FixedLength
					&& NamespaceUri == ParentEnum.NamespaceUri
					&& UserQuestion == ParentEnum.UserQuestion;

				// Borders and fills are compared by content through Equals on the list items, not
				// by index, so two separate list slots holding equal values still count as linked.
				NodeContent.LinkedBorder = IsMissing.ArrayProperty[DwReserved1].Equals(IsMissing.ArrayProperty[ParentEnum.DwReserved1]);

				NodeContent.LinkedFill = IsMissing.ResponseFlag[MetadataHeader].Equals(IsMissing.ResponseFlag[ParentEnum.MetadataHeader]);

				NodeContent.LinkedFont = TargetObject == ParentEnum.TargetObject;
				NodeContent.LinkedNumericFormat = FreeShipping == ParentEnum.FreeShipping;
				NodeContent.LinkedProtection = ResolvedLinkTo == ParentEnum.ResolvedLinkTo && Queries == ParentEnum.Queries;
			}
			// Cleared after use so that the stored flags, not a fresh automatic computation, are
			// what later code reads.
			NodeContent.AutomaticChoose= false;
		}

		/// <summary>
		/// Resolves a style name to an entry index. SplitLines turns the name into an order value
		/// and a number, and a negative order means the name is not recognised, which gives 0.
		/// Otherwise GetTPForType supplies an index built from both values, and Scheduler.ParseNew
		/// records the name against that index so later lookups by name find it.
		/// </summary>
		private static  int DetectOperator(string ConnectionType, IsNotPartial HoistedReturn)
		{
			int Num;
			int Order =  HmacAlgorithms.SplitLines(ConnectionType, out Num);
			if (Order < 0) return 0;
			int IndexNo =  HoistedReturn.GetTPForType(HmacAlgorithms.TestNoArgs(Order, Num), ConnectionType);
			HoistedReturn.Scheduler.ParseNew(ConnectionType, IndexNo);
			return IndexNo; 
		}


		/// <summary>
		/// Builds an entry from raw values with no list registration, so every index argument must
		/// already be valid for the lists it will be used with. The TLinkedStyle passed in is kept
		/// as the same object, not copied, and its AutomaticChoose is turned off.
		/// </summary>
		internal EnumSpec(int DefaultPoint, int Value5, int DateTimeField, int TestProperty1,
			bool ForwardEmails, int SchemaProvider, 
			THFlxAlignment OkCommand , TVFlxAlignment IsSetter, bool OhlohUser, 
			bool StrokeColor, bool IsRecording, bool BirthYear, bool WindowTitle,
			int ItemConverter, TFlxReadingOrder HasCoordinates, 
			int SizeOfToken, bool SubtypeId, TLinkedStyle IndexCount)
		{
			GetColor(0x00E0);
			
			TargetObject = DefaultPoint;
			
			FreeShipping = Value5;
			MetadataHeader = DateTimeField;
			DwReserved1 = TestProperty1;			
			UserDefined = ForwardEmails;
			// A style entry gets the 4095 parent marker and its Lotus prefix is forced off,
			// whatever the arguments say.
			if (ForwardEmails)TheSecondChain = 4095;
			else TheSecondChain = SchemaProvider;
			
			LongCaption = OkCommand;
			OnlyInC = IsSetter;
			ResolvedLinkTo = OhlohUser;
			Queries = StrokeColor;
			MinifyOutput = IsRecording;
			NamespaceUri = BirthYear;

			if (ForwardEmails) InitArray = false; else InitArray = WindowTitle;
			// The three byte-sized values are truncated by the casts, so an indent of 300 would be
			// kept as 44.
			ThreadLocks = (byte) ItemConverter;
			UserQuestion  =(byte) HasCoordinates;
			FixedLength  = (byte) SizeOfToken;
			PlatformTags  = SubtypeId;
			NodeContent = IndexCount; NodeContent.AutomaticChoose= false;
			
		}

		
		/// <summary>
		/// Moves the border and fill indexes from one pair of lists to another. Each value is read
		/// from its source list at the current index and handed to the destination list, and
		/// whatever index that list returns is stored.
		/// </summary>
		internal void GetAllValues(QuitValue CreatedOnUtc, 
			QuitValue QuitMenuItem, NotInQualifier HasMethods, NotInQualifier HttpSource)
		{
			DwReserved1 = QuitMenuItem.HandleEvent(CreatedOnUtc[DwReserved1]);
			MetadataHeader = HttpSource.TestCanLimit(HasMethods[MetadataHeader]);
		}

		/// <summary>
		/// Copies each property group from the given parent entry only where NodeContent marks that
		/// group as linked; unlinked groups keep their own values. The font and number-format
		/// indexes are copied as raw indexes, so both entries must refer to the same lists.
		/// </summary>
		internal void RaiseTick(EnumSpec Synthesized)
		{
			if (NodeContent.LinkedNumericFormat) FreeShipping = Synthesized.FreeShipping;
			
			if (NodeContent.LinkedFont) TargetObject = Synthesized.TargetObject;

			if (NodeContent.LinkedAlignment)
			{
				LongCaption = Synthesized.LongCaption; 
				MinifyOutput = Synthesized.MinifyOutput; 
				OnlyInC = Synthesized.OnlyInC; 
				AuthorSummary = Synthesized.AuthorSummary; 
				ThreadLocks = Synthesized.ThreadLocks; 
				FixedLength = Synthesized.FixedLength; 
				NamespaceUri = Synthesized.NamespaceUri; 
				UserQuestion = Synthesized.UserQuestion;
			}

			if (NodeContent.LinkedBorder) DwReserved1 = Synthesized.DwReserved1;

			if (NodeContent.LinkedFill) MetadataHeader = Synthesized.MetadataHeader;

			if (NodeContent.LinkedProtection)
			{
				ResolvedLinkTo = Synthesized.ResolvedLinkTo;
				Queries = Synthesized.Queries;
			}
		}

		/// <summary>
		/// Shallow copy through MemberwiseClone. GetColor then gives the copy its own TLinkedStyle,
		/// which is replaced by a clone of the original's when one exists, so editing the copy's
		/// linked flags never changes the source.
		/// </summary>
		protected override Shortie MovePrevious(MvxImageCache IsWindows)
		{
			EnumSpec Result = (EnumSpec)MemberwiseClone();
			Result.GetColor(RPCByte);
			if (NodeContent != null) Result.NodeContent = (TLinkedStyle)NodeContent.Clone();
			return Result;
		}

		#endregion

		#region Public properties
		public int PendingInvite
		{
			get {return TargetObject;}
			set {TargetObject = value;}
		}

		public int Statuses
		{
			get {return FreeShipping;}
			set {FreeShipping = value;}
		}

		public int ListItemText
		{
			get {return DwReserved1;}
			set {DwReserved1 = value;}
		}

		public int ContentPreview
		{
			get {return MetadataHeader;}
			set {MetadataHeader = value;}
		}
		
		public  bool ToDoSynonym {get {return UserDefined;}}
		/// <summary>
		/// Parent style index, writable so callers can remap it after entries are reordered.
		/// </summary>
		public int IsEmptyChanged {get {return TheSecondChain;} set {TheSecondChain = value;}}

		//XF OPTION FLAGS
		public THFlxAlignment LongCaption
		{
			get {return CommitByte.CachedReads;}
			set {CommitByte.CachedReads = value;}
		}

		public TVFlxAlignment OnlyInC
		{
			get {return CommitByte.UpdateAddress;}
			set {CommitByte.UpdateAddress = value;}
		}

		public byte ThreadLocks
		{
			get {return CommitByte.HttpVerbMask;}
			set {CommitByte.HttpVerbMask = value;}
		}

		public bool MinifyOutput
		{
			get {return CommitByte.OriginalStream;}
			set {CommitByte.OriginalStream = value;}
		}

		public byte FixedLength
		{
			get {return CommitByte.FileKey;}
			set {CommitByte.FileKey = value;}
		}

		public bool AuthorSummary
		{
			get {return CommitByte.TpType;}
			set {CommitByte.TpType = value;}
		}

		public bool NamespaceUri
		{
			get {return CommitByte.Label1;}
			set {CommitByte.Label1 = value;}
		}

		public byte UserQuestion
		{
			get {return CommitByte.RootNamespace;}
			set {CommitByte.RootNamespace = value;}
		}

		/// <summary>
		/// Locked and Hidden live in TfPos3 rather than CommitByte, and RaiseTick copies them
		/// together as the protection group.
		/// </summary>
		public bool ResolvedLinkTo
		{
			get {return TfPos3.Child;}
			set {TfPos3.Child = value;}
		}

		public bool Queries
		{
			get {return TfPos3.AuthRequest;}
			set {TfPos3.AuthRequest = value;}
		}

		public bool AsBsonSymbol
		{
			get {return InitArray;}
			set {InitArray = value;}
		}

		public bool BufferedEvents
		{
			get {return PlatformTags;}
			set {PlatformTags = value;}
		}

		/// <summary>
		/// Returns the entry's own TLinkedStyle, not a copy, so changes through it affect this
		/// entry and its Equals and GetHashCode results.
		/// </summary>
		public TLinkedStyle IntroSent{get {return NodeContent;}}
		#endregion

		#region public Methods
		/// <summary>
		/// Turns the stored font index into a position in the font array. Because slot 4 is absent,
		/// stored indexes from 4 upwards shift down by one: 5 becomes 4 and 4 becomes 3. Any result
		/// outside the array gives 0, so callers can index with it directly.
		/// </summary>
		internal  int GetCaption(Keystore InnerContent)
		{
			int Index = TargetObject;
			if (Index >=4) Index = checked(Index-1); //font index 4 is missing from the array.

			if (Index < 0 || Index >= InnerContent.Changing)
				return 0;
			return Index;
		}

		/// <summary>
		/// Records one colour as used. When a collector is given, it receives the colour's ARGB as
		/// resolved through the palette together with whether it was indexed. Indexed colours also
		/// set their slot in the bool array, and slots outside the array are skipped.
		/// </summary>
		private  static void OnRenamed(bool[] LinkedId, TExcelColor EmployerIds,  BsonChunkPool IntoVariable, IFlexCelPalette BlogDate)
		{
			if (IntoVariable != null)
				IntoVariable.ParseTopLevel(EmployerIds.ToColor(BlogDate).ToArgb(), EmployerIds.ColorType == TColorType.Indexed);
			
			if (EmployerIds.ColorType != TColorType.Indexed) return;
			
			int Index = EmployerIds.Index; 
			if (Index >=0 && Index < LinkedId.Length) 
				LinkedId[Index] = true;
		}

		/// <summary>
		/// Border colours count only for borders that are drawn; a border whose style is None adds
		/// nothing.
		/// </summary>
		private  static void MultipleLet (bool[] DatabaseReset, TFlxOneBorder PropertyFunc, BsonChunkPool ExpectedUser, IFlexCelPalette ExternToken)
		{
			if (PropertyFunc.Style != TFlxBorderStyle.None)
				OnRenamed(DatabaseReset, PropertyFunc.Color, ExpectedUser, ExternToken);
		}

		/// <summary>
		/// Marks every colour this entry uses: all five border colours, the fill colours and the
		/// font colour. For a gradient fill only the first stop's colour is recorded, and only when
		/// stops exist. For a plain pattern the background colour is recorded only when the pattern
		/// is not solid, since a solid fill shows just the foreground.
		/// </summary>
		internal  void BindGetIndex(bool[] AgeSpecified, Keystore AllTasks, QuitValue NoDefaultValue, 
			NotInQualifier RatingSignals,  BsonChunkPool RequestOptions, IFlexCelPalette FontColor)
		{
			TFlxBorders Borders = NoDefaultValue[DwReserved1];
			MultipleLet(AgeSpecified, Borders.Left, RequestOptions, FontColor);
			MultipleLet(AgeSpecified, Borders.Right, RequestOptions, FontColor);
			MultipleLet(AgeSpecified, Borders.Top, RequestOptions, FontColor);
			MultipleLet(AgeSpecified, Borders.Bottom, RequestOptions, FontColor);
			MultipleLet(AgeSpecified, Borders.Diagonal, RequestOptions, FontColor);

			TFlxFillPattern FillPattern = RatingSignals[MetadataHeader];
			if (FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				if (FillPattern.Gradient.Stops.Length != 0)
				{
					TExcelColor TopLeftPoint = FillPattern.Gradient.Stops[0].Color;
					OnRenamed(AgeSpecified, TopLeftPoint, RequestOptions, FontColor);
				}
			}
			else if (FillPattern.Pattern != TFlxPatternStyle.None)
			{
				OnRenamed(AgeSpecified, FillPattern.FgColor, RequestOptions, FontColor);
				if (FillPattern.Pattern != TFlxPatternStyle.Solid)
					OnRenamed(AgeSpecified, FillPattern.BgColor, RequestOptions, FontColor);
			}

			OnRenamed(AgeSpecified, AllTasks[GetCaption(AllTasks)].IsCompiling, RequestOptions, FontColor);
		}

        /// <summary>
        /// Packs the entry into a 20-byte record through WordParser. AmountChanged, when given,
        /// maps the stored parent index to the one to write; style entries and a null map write
        /// 4095. Example: locked and hidden with parent 15 gives ShowAsPopup = 0x01 | 0x02 | (15
        /// &lt;&lt; 4) = 0xF3.
        /// </summary>
        public  byte[] CastTo(ProdTypeB HandlerDef, int[] AmountChanged) 
		{
			//Used for excel 2003 and before
			byte[] StopNotification = new byte[20];
			WordParser DumpRequest = new WordParser(StopNotification);

			DumpRequest.RouteIndex = TargetObject;
			DumpRequest.DataSubtypeId = FreeShipping;
			int ParentNum = 4095;
			// The parent index is looked up in the remap table only for non-style entries, so a
			// style's 4095 is never used as a table index.
			if (!ToDoSynonym && AmountChanged != null) ParentNum = AmountChanged[TheSecondChain];
			DumpRequest.ShowAsPopup = (ResolvedLinkTo ? 0x01:0) //protected
				| (Queries ? 0x02:0)   //hidden
				| (InitArray ? 0x08:0)  //lotus prefix
				| ((ParentNum << 4) & 0xFFF0); //parent index
			if (UserDefined) DumpRequest.ShowAsPopup = DumpRequest.ShowAsPopup | 0x0004; //style

			// Horizontal alignment is OR'd in without a shift, so its value must fit in bits 0-2,
			// below the wrap bit 0x8; vertical alignment starts at bit 4 and rotation fills bits
			// 8-15.
			DumpRequest.Finallyblock = ((int) LongCaption 
				| (MinifyOutput ? 0x8:0) //wrap
				| (((int) OnlyInC) << 4)
				| (AuthorSummary ?  0x80:0)
				| ((ThreadLocks << 8) & 0xFF00) //text rotation
				);

			TFlxBorders Borders = HandlerDef.OneGig[DwReserved1];
			// Each border style takes a four-bit nibble: left in bits 0-3, right 4-7, top 8-11,
			// bottom 12-15.
			DumpRequest.InvalidXri = (((int) Borders.Left.Style) | (((int) Borders.Right.Style) << 4) 
				| (((int) Borders.Top.Style) << 8) | (((int) Borders.Bottom.Style) << 12));
			
			// Colour indexes are cut to seven bits; ProjectionsGet resolves automatic colours to
			// the default foreground and also receives that slot's carrier by ref.
			int LeftIndex = Borders.Left.Color.ProjectionsGet(HandlerDef.IsIncrement,  TAutomaticColor.DefaultForeground, ref CarriageReturn) & 0x007F;
			int RightIndex = Borders.Right.Color.ProjectionsGet(HandlerDef.IsIncrement,  TAutomaticColor.DefaultForeground, ref MaximumAge) & 0x007F;
			int TopIndex = Borders.Top.Color.ProjectionsGet(HandlerDef.IsIncrement,  TAutomaticColor.DefaultForeground, ref PartitionAt) & 0x007F;
			int BottomIndex = Borders.Bottom.Color.ProjectionsGet(HandlerDef.IsIncrement, TAutomaticColor.DefaultForeground, ref Strict) & 0x007F;
			int DiagonalIndex = Borders.Diagonal.Color.ProjectionsGet(HandlerDef.IsIncrement, TAutomaticColor.DefaultForeground, ref RecursionLimit) & 0x007F;

			// A drawn border must not be written with colour index 0, so it falls back to index
			// 64.
			if (Borders.Left.Style != 0 && LeftIndex == 0) LeftIndex = 64;
			if (Borders.Top.Style != 0 && TopIndex == 0) TopIndex = 64;
			if (Borders.Bottom.Style != 0 && BottomIndex == 0) BottomIndex = 64;
			if (Borders.Right.Style != 0 && RightIndex == 0) RightIndex = 64;
			if (Borders.Diagonal.Style != 0 && DiagonalIndex == 0) DiagonalIndex = 64;

			// Left colour in bits 0-6, right in 7-13 and diagonal direction from bit 14.
			DumpRequest.ReplyEmails = (LeftIndex | (RightIndex << 7) | (((int) Borders.DiagonalStyle) << 14));

			TFlxFillPattern FillPattern = HandlerDef.PtMaxPosition.ResponseFlag[MetadataHeader];
			// Pattern values are stored one higher than the record's field (the decoders add 1),
			// hence the -1 below. A gradient is written as solid so its first stop can stand in as
			// the foreground colour.
			TFlxPatternStyle ReadCandidates = FillPattern.Pattern == TFlxPatternStyle.Gradient? TFlxPatternStyle.Solid  : FillPattern.Pattern; //From gradient to solid to get good colors indexes.
			// Bit 25 is set only for non-style entries for which ReceiveNull reports colour,
			// gradient, font-scheme or indent data that needs the extension record.
			DumpRequest.ShowTitleBar = unchecked((int) (TopIndex | (BottomIndex << 7) | (DiagonalIndex << 14)  
				| (((int) Borders.Diagonal.Style) << 21)
				| ((ToDoSynonym || !ReceiveNull(HandlerDef.PtMaxPosition) ? 0 : 1) << 25)
				| (((int) ReadCandidates - 1) << 26)));

			TExcelColor FgColor = FillPattern.FgColor;
			TExcelColor BgColor = FillPattern.BgColor;

			// For a gradient, the first stop gives the foreground and the background is written as
			// automatic.
			if (FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				BgColor = TExcelColor.Automatic;
				if (FillPattern.Gradient.Stops.Length != 0) FgColor = FillPattern.Gradient.Stops[0].Color;
			}
			// The two helpers pick opposite defaults, so for solid and gradient fills an automatic
			// foreground resolves to the default background and an automatic background to the
			// default foreground.
			TAutomaticColor AutoColor= FromInt64(FillPattern.Pattern);
			TAutomaticColor AutoPattern = AppendItem(FillPattern.Pattern);
			DumpRequest.SpaRoom1 = ((FgColor.ProjectionsGet(HandlerDef.IsIncrement, AutoPattern , ref Sending) & 0x007F ) 
				| ((BgColor.ProjectionsGet(HandlerDef.IsIncrement, AutoColor, ref LastdayOfWeek) & 0x007F) << 7)
				| (PlatformTags? 0x4000 : 0));

			//Same for 2007
			TLinkedStyle LinkedOps = NodeContent;
			// Each unlink bit is set when its group is not linked, the reverse of the stored flag;
			// BindDouble reads the same bits back with the same meaning.
			int UnlinkNumberFormat = LinkedOps.LinkedNumericFormat ? 0 : 0x0400;
			int UnlinkFont = LinkedOps.LinkedFont ? 0 : 0x0800;
			int UnlinkAlign = LinkedOps.LinkedAlignment ? 0 : 0x1000;
			int UnlinkBorder = LinkedOps.LinkedBorder ? 0 : 0x2000;
			int UnlinkPatterns = LinkedOps.LinkedFill ? 0 : 0x4000;
			int UnlinkProt = LinkedOps.LinkedProtection ? 0 : 0x8000;

			int Ind = FixedLength; if (Ind>15) Ind = 15; //THIS IS IMPORTANT!!!! INDENT FOR DEFAULT STYLE IS 32!!

			// Indent takes bits 0-3 (hence the clamp to 15), shrink-to-fit 0x10, ESCAPE 0x20,
			// reading order bits 6-7, and the unlink flags 0x0400-0x8000.
			DumpRequest.NotOrdered = (((Ind & 0x0F)) 
				| (NamespaceUri ? 0x0010 : 0)
				| (ESCAPE ? 0x0020 : 0)
				| ((((int) UserQuestion) << 6) & 0x00C0 )
				| UnlinkNumberFormat | UnlinkFont | UnlinkAlign| UnlinkBorder | UnlinkPatterns | UnlinkProt);

			return StopNotification;
		}

		/// <summary>
		/// Default automatic colour used for a fill's background: DefaultForeground for solid and
		/// gradient fills and DefaultBackground for every other pattern.
		/// </summary>
		public  static TAutomaticColor FromInt64(TFlxPatternStyle CurrentPolicy)
		{
			switch (CurrentPolicy)
			{
				case TFlxPatternStyle.Solid: 
				case TFlxPatternStyle.Gradient: 
					return TAutomaticColor.DefaultForeground; 
				default:
					return TAutomaticColor.DefaultBackground; 
			}
		}

		/// <summary>
		/// Default automatic colour used for a fill's foreground, the mirror of FromInt64:
		/// DefaultBackground for solid and gradient fills and DefaultForeground otherwise.
		/// </summary>
		public  static TAutomaticColor AppendItem(TFlxPatternStyle Member4)
		{
			switch (Member4)
			{
				case TFlxPatternStyle.Solid: 
				case TFlxPatternStyle.Gradient: 
					return TAutomaticColor.DefaultBackground; 
				default:
					return TAutomaticColor.DefaultForeground; 
			}
		}

		#endregion

		#region Private Methods
		//used for Excel 2003 and earlier
		private  void BindDouble(byte[] Orderings, QuitValue IsInt32, NotInQualifier StatusUrl, CSharp718  IsDestructor)
		{
			WordParser JobStoreClass = new WordParser(Orderings);
			TargetObject = JobStoreClass.RouteIndex;
			// Borders are decoded and registered first, through GetTimeSpan, which sets the border
			// index.
			GetTimeSpan(IsInt32, JobStoreClass);
			FreeShipping = JobStoreClass.DataSubtypeId;
			
			//--- OFFSET 8 ------  
			TFlxFillPattern IsPlainText = new TFlxFillPattern();
			// The record stores the pattern one lower than TFlxPatternStyle, so 1 is added: a
			// stored 0 becomes enum value 1.
			IsPlainText.Pattern = (TFlxPatternStyle) (((int)JobStoreClass.XrdsAutoAnswer)+1);
			IsPlainText.FgColor = TExcelColor.RenderOneToOne(JobStoreClass.InternalTcpIp); 
			IsPlainText.BgColor = TExcelColor.RenderOneToOne(JobStoreClass.OptionValues);
			MetadataHeader = StatusUrl.TestCanLimit(IsPlainText);

			//---- OFFSET 14 ----
			PlatformTags = (JobStoreClass.SpaRoom1 & 0x4000) != 0;

			//---- OFFSET 16 -----
			LongCaption = JobStoreClass.SourceColumn; OnlyInC = JobStoreClass.NavigateBack;
			ResolvedLinkTo = (JobStoreClass.ShowAsPopup & 1) == 1; Queries = (JobStoreClass.ShowAsPopup & 2) == 2;
			InitArray = (JobStoreClass.ShowAsPopup & 0x8) == 0x8; MinifyOutput = (JobStoreClass.Finallyblock & 0x8) == 0x8;
			AuthorSummary = (JobStoreClass.Finallyblock & 0x80) == 0x80; NamespaceUri = (JobStoreClass.NotOrdered & 0x10) == 0x10;
			ESCAPE = false; 
			UserQuestion = (byte) ((JobStoreClass.NotOrdered & 0xC0) >> 6);
			// Rotation is taken straight from byte 7 of the record, the same byte CastTo fills
			// from bits 8-15 of Finallyblock.
			ThreadLocks = Orderings[7];
			FixedLength = (byte) (JobStoreClass.NotOrdered & 0x0F);
			UserDefined = JobStoreClass.IsFull;
			TheSecondChain = IsDestructor == null || UserDefined ? JobStoreClass.ShowSelection : IsDestructor.DumpApiDocs(JobStoreClass.ShowSelection);

			int  OfsUnlink = JobStoreClass.NotOrdered;
			NodeContent = new TLinkedStyle(); NodeContent.AutomaticChoose= false;
			NodeContent.LinkedNumericFormat = (OfsUnlink & 0x0400) == 0;
			NodeContent.LinkedFont = (OfsUnlink & 0x0800) == 0;
			NodeContent.LinkedAlignment = (OfsUnlink & 0x1000) == 0;
			NodeContent.LinkedBorder = (OfsUnlink & 0x2000) == 0;
			NodeContent.LinkedFill = (OfsUnlink & 0x4000) == 0;
			NodeContent.LinkedProtection = (OfsUnlink & 0x8000) == 0; 
		}

		/// <summary>
		/// Rebuilds the borders from fixed positions in the record: style nibbles from bytes 10 and
		/// 11, seven-bit colour indexes from bytes 12 and 14 at bit offsets 0 and 7, and the
		/// diagonal colour and style from bits 14 and 21 of the value at 14. The result is
		/// registered in the border list and its index stored.
		/// </summary>
		private void GetTimeSpan(QuitValue ObjectsLoaded, WordParser JobStoreClass)
		{
			TFlxBorders Borders = new TFlxBorders();
			Borders.Left.Style = (TFlxBorderStyle) JobStoreClass.ParseComment(10, 0);
			Borders.Right.Style  = (TFlxBorderStyle) JobStoreClass.ParseComment(10, 4);
			Borders.Top.Style = (TFlxBorderStyle) JobStoreClass.ParseComment(11, 0);
			Borders.Bottom.Style  = (TFlxBorderStyle) JobStoreClass.ParseComment(11, 4);
			Borders.Left.Color = TExcelColor.RenderOneToOne(JobStoreClass.AddCssAsset (12, 0));
			Borders.Right.Color = TExcelColor.RenderOneToOne(JobStoreClass.AddCssAsset (12, 7));
			Borders.Top.Color = TExcelColor.RenderOneToOne(JobStoreClass.AddCssAsset (14, 0));
			Borders.Bottom.Color = TExcelColor.RenderOneToOne(JobStoreClass.AddCssAsset (14, 7));
			Borders.Diagonal.Style = (TFlxBorderStyle) JobStoreClass.ToHttpUrl(14, 21);
			Borders.Diagonal.Color = TExcelColor.RenderOneToOne(JobStoreClass.GetCaretLine (14, 14));
			Borders.DiagonalStyle = (TDiagonalBorder) JobStoreClass.RegisterValue;

			DwReserved1 = ObjectsLoaded.HandleEvent(Borders);
		}

		/// <summary>
		/// Decodes the other 20-byte layout, in which the link flags, rotation and fill sit at
		/// different offsets. The parent index is mapped the same way as in BindDouble, and the
		/// borders come last, through WriteTrace.
		/// </summary>
		private  void Decode(byte[] OuterSelector, QuitValue BodyOnly, NotInQualifier GrandChildInt, CSharp718  ByteValue)
		{
			WordParser JobStoreClass = new WordParser(OuterSelector);
			TargetObject = JobStoreClass.RouteIndex;
			FreeShipping = JobStoreClass.DataSubtypeId;
			
			//--- OFFSET 10 -- 
			ResolvedLinkTo = (JobStoreClass.ShowAsPopup & 1) == 1; Queries = (JobStoreClass.ShowAsPopup & 2) == 2;
			
			UserDefined= JobStoreClass.IsFull;
			TheSecondChain = ByteValue == null || UserDefined ? JobStoreClass.ShowSelection : ByteValue.DumpApiDocs(JobStoreClass.ShowSelection);
			//---- OFFSET 12  ------
			LongCaption = JobStoreClass.SourceColumn; OnlyInC = JobStoreClass.NavigateBack;
			MinifyOutput = (JobStoreClass.Finallyblock & 0x8) == 0x8;
			int UnlinkAndIndent = OuterSelector[7];
			// Only the two low bits of byte 7 carry rotation here: 1 gives 255, 2 gives 90, 3
			// gives 180 and 0 gives no rotation.
			switch (OuterSelector[7] & 3)
			{
				case 1: ThreadLocks = 255; break;
				case 2: ThreadLocks = 90; break;
				case 3: ThreadLocks = 180; break;
				default: ThreadLocks = 0; break;
			}
			
			NodeContent = new TLinkedStyle(); NodeContent.AutomaticChoose= false;
			// The unlink flags come from the upper six bits of the same byte 7, with a set bit
			// meaning the group is not linked.
			NodeContent.LinkedNumericFormat = (UnlinkAndIndent & 0x04) == 0;
			NodeContent.LinkedFont = (UnlinkAndIndent & 0x08) == 0;
			NodeContent.LinkedAlignment = (UnlinkAndIndent & 0x10) == 0;
			NodeContent.LinkedBorder = (UnlinkAndIndent & 0x20) == 0;
			NodeContent.LinkedFill = (UnlinkAndIndent & 0x40) == 0;
			NodeContent.LinkedProtection = (UnlinkAndIndent & 0x80) == 0; 


			//---- OFFSET 16 ------  
			ESCAPE = false; 

			TFlxFillPattern IsPlainText = new TFlxFillPattern();
			IsPlainText.FgColor = TExcelColor.RenderOneToOne(JobStoreClass.Pathname); 
			IsPlainText.BgColor = TExcelColor.RenderOneToOne(JobStoreClass.PrivateData);
			// As in BindDouble, the stored pattern is one lower than the enum value.
			IsPlainText.Pattern = (TFlxPatternStyle) (((int)JobStoreClass.RollbackCalled)+1);
			MetadataHeader = GrandChildInt.TestCanLimit(IsPlainText);

			WriteTrace(BodyOnly, JobStoreClass);
		}

		/// <summary>
		/// Border styles and colours for the second layout. Styles come through LoadModuleFile at
		/// bit positions within bytes 10 and 12, and colours through AddCssAsset at bytes 11, 13
		/// and 14. The result is registered and its index replaces the border index.
		/// </summary>
		private void WriteTrace(QuitValue FillText, WordParser OpCounters)
		{

			TFlxBorders Borders = new TFlxBorders();
			Borders.Left.Style = OpCounters.LoadModuleFile(12, 3);
			Borders.Right.Style  = OpCounters.LoadModuleFile(12, 6);
			Borders.Top.Style = OpCounters.LoadModuleFile(12, 0);
			Borders.Bottom.Style  = OpCounters.LoadModuleFile(10, 6);
			Borders.Left.Color = TExcelColor.RenderOneToOne(OpCounters.AddCssAsset (14, 0));
			Borders.Right.Color = TExcelColor.RenderOneToOne(OpCounters.AddCssAsset(14, 7));
			Borders.Top.Color = TExcelColor.RenderOneToOne(OpCounters.AddCssAsset(13, 1));
			Borders.Bottom.Color = TExcelColor.RenderOneToOne(OpCounters.AddCssAsset(11, 1));
			DwReserved1 = FillText.HandleEvent(Borders);
		}


		/// <summary>
		/// Resolves an indexed colour to its palette value; colours of any other type are returned
		/// unchanged.
		/// </summary>
		internal static TExcelColor ConnectTo(IFlexCelPalette Occupied, TExcelColor ReplayFrom)
		{
			if (ReplayFrom.ColorType != TColorType.Indexed) return ReplayFrom;
			return (TExcelColor)ReplayFrom.ToColor(Occupied);
		}

		/// <summary>
		/// Rebuilds a TFlxFormat from the stored indexes. Borders and fill are cloned, so editing
		/// the result leaves the shared lists alone. The font is taken through GetCaption, so a bad
		/// index falls back to font 0. ParentStyle stays null for style entries and is otherwise
		/// looked up from the parent index.
		/// </summary>
		internal TFlxFormat ReadStartArray(SoftEncoder PreviousUrl,  Keystore PresetValues, BigDecimal ObjectIdType, 
			QuitValue VerticalRuler, NotInQualifier ChildProperty)
		{
			TFlxFormat Result = new TFlxFormat();
			Result.Borders = (TFlxBorders)VerticalRuler[DwReserved1].Clone();
			Result.FillPattern = ChildProperty[MetadataHeader].Clone();
			Result.Font = PresetValues[GetCaption(PresetValues)].PostOrder();
			Result.Format = ObjectIdType.FormatText(FreeShipping);
			Result.HAlignment = LongCaption;
			Result.Hidden = Queries;
			Result.Indent = FixedLength;
			Result.IsStyle = UserDefined;

			Result.LinkedStyle.Assign(NodeContent);
			Result.Lotus123Prefix = InitArray;
			Result.Locked = ResolvedLinkTo;
			Result.ParentStyle = null;
			if (!UserDefined) Result.ParentStyle = PreviousUrl.Int128Mul(TheSecondChain);
			Result.Rotation = ThreadLocks;
			Result.ReadingOrder = (TFlxReadingOrder) UserQuestion;
			Result.ShrinkToFit = NamespaceUri;
			Result.VAlignment = OnlyInC;
			Result.WrapText = MinifyOutput;

			return Result;
		}
		#endregion

		#region Internal Record use
		/// <summary>
		/// Writes the entry in a shorter layout with id 0x00E0. The font index shifts down by one
		/// only above 4, and the format index is found again from the format text, so it follows
		/// that list rather than the stored number.
		/// </summary>
		internal override void ResetContext(BlobHeapBuffer WasSuccessful, int InvalidEmail, MyArray HasAutoIncPK)
		{
			base.ResetContext(WasSuccessful, InvalidEmail, HasAutoIncPK);

			WasSuccessful.IntValueConst(0x00E0);

			int Index = TargetObject;
			if (Index > 4) Index = checked(Index - 1); //font index 4 is missing from the array.
			WasSuccessful.ResetBatch((ushort) Index); //font index

			int ParentIndex = FreeShipping;
			string FormatStr = HasAutoIncPK.TheWriter.Initializers.FormatText(ParentIndex);
			WasSuccessful.ResetBatch((ushort)HasAutoIncPK.TheWriter.Initializers.TwoPartial(FormatStr)); //format index 

			//MAIN OPTIONS 1
			byte[] Reserved = new byte[4] {0xFF, 0xFF, 0xFF, 0xFF};
			// Four reserved bytes filled with 0xFF come before the options word.
			WasSuccessful.SplitFullName(Reserved, 0, Reserved.Length);
			ushort RetValue=0;
			if (ResolvedLinkTo) RetValue |= 0x02;
			if (Queries) RetValue |= 0x04;
			if (InitArray) RetValue |= 0x08;
			WasSuccessful.ResetBatch(RetValue);

			//MAIN OPTIONS 2
			byte MainAlign = (byte) ((byte) LongCaption + (MinifyOutput ? 0x08 : 0x00)); 
			// Vertical alignment keeps two bits and is stored one higher: top (0) becomes 1 and
			// the third value (2) becomes 3, which lands in bits 4-5 as 0x30.
			byte VertAlign = (byte) (((byte)OnlyInC & 0x03) + 1);
			TFlxBorders B = HasAutoIncPK.TheWriter.ArrayProperty[DwReserved1];
			byte Brds = 0;
			// Only whether each border is present is written: top 0x01, left 0x02, bottom 0x04,
			// right 0x08.
			if (B.Left.Style != TFlxBorderStyle.None) Brds |= 0x02;
			if (B.Right.Style != TFlxBorderStyle.None) Brds |= 0x08;
			if (B.Top.Style != TFlxBorderStyle.None) Brds |= 0x01;
			if (B.Bottom.Style != TFlxBorderStyle.None) Brds |= 0x04;

			WasSuccessful.ResetBatch((ushort) (MainAlign | (VertAlign << 4) | (Brds << 8)));

			//PATTERNS
			WasSuccessful.ResetBatch(255); //indexed and no pattern
			TFlxFillPattern FillPattern = HasAutoIncPK.TheWriter.ResponseFlag[MetadataHeader];
			// With no pattern, 255 is written in place of a foreground colour.
			if (FillPattern.Pattern != TFlxPatternStyle.None && FillPattern.Pattern != 0) 
				WasSuccessful.ResetBatch(FillPattern.FgColor.Pattern(HasAutoIncPK.LowerDashes, TAutomaticColor.DefaultForeground));
			else WasSuccessful.ResetBatch(255);
			// Border colours go in the order top, left, bottom, right, each resolved with the
			// default foreground for automatic colours.
			WasSuccessful.IntValueConst(B.Top.Color.Pattern(HasAutoIncPK.LowerDashes, TAutomaticColor.DefaultForeground)); //Top
			WasSuccessful.IntValueConst(B.Left.Color.Pattern(HasAutoIncPK.LowerDashes, TAutomaticColor.DefaultForeground)); //left
			WasSuccessful.IntValueConst(B.Bottom.Color.Pattern(HasAutoIncPK.LowerDashes, TAutomaticColor.DefaultForeground)); //Bottom
			WasSuccessful.IntValueConst(B.Right.Color.Pattern(HasAutoIncPK.LowerDashes, TAutomaticColor.DefaultForeground)); //Right
			WasSuccessful.ResetBatch(0); //Cell level.
		}

		internal override int Collation {get {return RPCByte;}}

        #endregion
        #region internal (for tests)
        /// <summary>
        /// Throws an internal error on every call; records of this kind are written through GetFake
        /// instead.
        /// </summary>
        internal override void GetIdAsync(PlainStylizer EmailValidator, ProdTypeB BotServices, int RunCommandFunc)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		/// <summary>
		/// Writes the record: a header with the stored id and a length of 20, then the bytes from
		/// CastTo, which are also passed to ETagRequest.ShortAndInt together with the running
		/// counter.
		/// </summary>
		internal void GetFake(PlainStylizer MetaWriteRole, ProdTypeB IndexBounds, int LoginLinkText, int[] DocumentLength, ref uint ParameterCount)
		{
			checked{ MetaWriteRole.InitAttributes((ushort)RPCByte, (ushort)InvokeCompiler());}
			byte[] Data = CastTo(IndexBounds, DocumentLength);
			MetaWriteRole.GetLastLine2(Data, Data.Length);
			ETagRequest.ShortAndInt(Data, ref ParameterCount);
		}

		/// <summary>
		/// Writes a constant 20-byte entry with id 0xE0 through the same header and counter path as
		/// GetFake.
		/// </summary>
		internal static void ReadLocals(PlainStylizer SpaRoom2, ref uint InReceive)
		{
			//XF OBJECT
			byte[] HandlerRef = new byte[20]    {0x00, 0x00, 0x00, 0x00, 0xF5, 0xFF, 0x20, 0x00, 0x00, 0xF4,   0x00, 0x00, 0x00, 0x00, 0x00, 0x00,  0x00, 0x00, 0xC0, 0x20};
			SpaRoom2.InitAttributes(0xE0, checked((ushort) HandlerRef.Length));
			SpaRoom2.GetLastLine2(HandlerRef, HandlerRef.Length);
			ETagRequest.ShortAndInt(HandlerRef, ref InReceive);
		}

		/// <summary>
		/// Size of the record data, matching the 20-byte buffer CastTo builds.
		/// </summary>
		internal override  int InvokeCompiler() {return 20;} 
		/// <summary>
		/// Record size including the four-byte header: 20 + 4 = 24.
		/// </summary>
		internal override  int WhenLoop() {return checked(InvokeCompiler() + 4);} //header
        #endregion

        #region GetHashCode/Equals
#pragma warning restore 1591
        ///<summary>Determines if this object is equal to another object.</summary>
        public override bool Equals(object CursorID)
		{
			// Two entries are equal only when every stored field matches, including the linked
			// flags, the parent index and GlobalMembers.
			EnumSpec thatXf = CursorID as EnumSpec;
			if (thatXf == null) return false;
				
			if (TargetObject != thatXf.TargetObject) return false;
			if (FreeShipping != thatXf.FreeShipping) return false;
			if (LongCaption != thatXf.LongCaption) return false;
			if (OnlyInC != thatXf.OnlyInC) return false;
			if (ResolvedLinkTo != thatXf.ResolvedLinkTo) return false;
			if (Queries != thatXf.Queries) return false;
			if (MinifyOutput != thatXf.MinifyOutput) return false;
			if (NamespaceUri != thatXf.NamespaceUri) return false;
			if (InitArray != thatXf.InitArray) return false;
			if (ThreadLocks != thatXf.ThreadLocks) return false;
			if (AuthorSummary != thatXf.AuthorSummary) return false;
			if (UserQuestion != thatXf.UserQuestion) return false;
			if (ESCAPE != thatXf.ESCAPE) return false;
			if (FixedLength != thatXf.FixedLength) return false;
			if (PlatformTags != thatXf.PlatformTags) return false;
			if (UserDefined != thatXf.UserDefined) return false;
			if (TheSecondChain != thatXf.TheSecondChain) return false;
			if (MetadataHeader != thatXf.MetadataHeader) return false;
			if (!NodeContent.Equals(thatXf.NodeContent)) return false;
			if (DwReserved1 != thatXf.DwReserved1) return false;
			
			if (!Equals(GlobalMembers, thatXf.GlobalMembers)) return false;

			return true;
		}

		///<summary>Returns a hashcode for the object</summary>
		///<returns>A hashcode for the object</returns>
		public override int GetHashCode()
		{
			// A computed hash of 0 is never cached, so it is simply recomputed on each call.
			if (TYPEDBYREF != 0) return TYPEDBYREF;
			// GlobalMembers is left out of the hash, which stays consistent with Equals because
			// equal objects still produce equal hashes.
			TYPEDBYREF = AudienceScope.SyncUp(TargetObject.GetHashCode(), DwReserved1.GetHashCode(), FreeShipping.GetHashCode(), LongCaption.GetHashCode(), OnlyInC.GetHashCode(),
				ResolvedLinkTo.GetHashCode(), Queries.GetHashCode(), MinifyOutput.GetHashCode(), NamespaceUri.GetHashCode(), InitArray.GetHashCode(), ThreadLocks.GetHashCode(),
			AuthorSummary.GetHashCode(), UserQuestion.GetHashCode(), ESCAPE.GetHashCode(), FixedLength.GetHashCode(), PlatformTags.GetHashCode(), MetadataHeader.GetHashCode(), 
			NodeContent.GetHashCode(), UserDefined.GetHashCode(), TheSecondChain.GetHashCode());

			return TYPEDBYREF;
		}
		#pragma warning disable 1591

		#endregion

		/// <summary>
		/// Reads a new colour from an extension property and returns it. Before returning, it lets
		/// Bootstrap record, in the given carrier, what the colour being replaced looked like.
		/// </summary>
		private  static TExcelColor ReadBsonType
            (TExcelColor BucketColumn, FormInput StaticName, IsNotPartial NewStartTime, ref FlexCel.Core.ContinueKind ProfileName)
		{
			TExcelColor EventHour = TExcelColor.BaseTypes(StaticName.JoinOuter);
			Bootstrap(BucketColumn, NewStartTime,  ref ProfileName, EventHour);
			return EventHour;
		}

		/// <summary>
		/// Runs only when the colour being replaced is indexed. It stores the new colour, the
		/// palette version, the old colour's resolved ARGB and its LoggedInUser value in the
		/// carrier. When the new colour is a theme colour, the theme's actual colour is stored as
		/// well.
		/// </summary>
		private  static void Bootstrap (TExcelColor EventHour, IsNotPartial OriginalEvent, 
                ref FlexCel.Core.ContinueKind Jobname, TExcelColor IsSized)
		{
			if (EventHour.ColorType == TColorType.Indexed)
			{
				Jobname.IsRaisingEvent = IsSized;
				Jobname.EnumeratorType = OriginalEvent.InitString.GetColorPaletteVersion();
				Jobname.CheckpointBuf = EventHour.ToColor(OriginalEvent.InitString).ToArgb();
				Jobname.BannerStyle = EventHour.LoggedInUser;
				if (IsSized.ColorType == TColorType.Theme)
					Jobname.File3 = OriginalEvent.InitString.GetColorTheme(IsSized.Theme);
			}
		}

		/// <summary>
		/// Applies extension properties to this entry. It clears the cached hash, then walks
		/// PathInfo properties starting at offset 20, with UpdateKey advancing the position. Border
		/// and fill changes are collected in local copies and stored back into their lists at the
		/// end, which gives new indexes; font colour and font scheme are written straight onto the
		/// font-list entry.
		/// </summary>
		internal void OnSeatAssigned(OptionInfo SkipReason, IsNotPartial PreviousTool)
		{
			TYPEDBYREF = 0;

			int Pos = 20;
			TFlxBorders IsPlainText = (TFlxBorders)PreviousTool.ArrayProperty[DwReserved1].Clone();
			TFlxFillPattern Borders = PreviousTool.ResponseFlag[MetadataHeader];
			for (int PathInfo = 0; PathInfo < SkipReason.PathInfo; PathInfo= checked(PathInfo+1))
			{
				FormInput TmpA = SkipReason.UpdateKey(ref Pos);
				switch (TmpA.AllLanguages)
				{
					case AssetBase.LastFileName:
						Borders.FgColor = ReadBsonType(Borders.FgColor, TmpA, PreviousTool, ref Sending);
						break;

					case AssetBase.File1Contents:
						Borders.BgColor = ReadBsonType(Borders.BgColor, TmpA, PreviousTool, ref LastdayOfWeek);
						break;

					case AssetBase.BeginColumn: //gradient
						// A gradient's first stop also feeds the foreground carrier, matching
						// CastTo, which writes that stop as the foreground colour.
						Borders.Gradient = ChildDto.MakeDataJoin(TmpA.JoinOuter, 0);
						if (Borders.Gradient != null && Borders.Gradient.Stops.Length != 0)
							Bootstrap(Borders.FgColor, PreviousTool,  ref Sending, Borders.Gradient.Stops[0].Color);
						break;

					case AssetBase.TheHarness:
						IsPlainText.Top.Color = ReadBsonType(IsPlainText.Top.Color, TmpA, PreviousTool, ref PartitionAt);
						break;

					case AssetBase.Chunk:
						IsPlainText.Bottom.Color = ReadBsonType(IsPlainText.Bottom.Color, TmpA, PreviousTool, ref Strict);
						break;

					case AssetBase.Creators:
						IsPlainText.Left.Color = ReadBsonType(IsPlainText.Left.Color, TmpA, PreviousTool, ref CarriageReturn);
						break;

					case AssetBase.UnquotedString:
						IsPlainText.Right.Color = ReadBsonType(IsPlainText.Right.Color,TmpA, PreviousTool, ref MaximumAge);
						break;

					case AssetBase.SelfId:
						IsPlainText.Diagonal.Color = ReadBsonType(IsPlainText.Diagonal.Color,TmpA, PreviousTool, ref RecursionLimit);
						break;

					case AssetBase.DumpRequest:
						CommandBuilder FilePos = PreviousTool.ExplicitThis[GetCaption(PreviousTool.ExplicitThis)];
						FilePos.DelayBind(PreviousTool.ExplicitThis, ReadBsonType(FilePos.IsCompiling, TmpA, PreviousTool, ref FilePos.LoopBegin));
						break;

					case AssetBase.Factorys:
						TFontScheme FontCol = TFontScheme.None;
						// The first data byte picks the scheme: 1 is Major, 2 is Minor, and
						// anything else clears it to None.
						switch (TmpA.JoinOuter[0])
						{
							case 1: FontCol=TFontScheme.Major; break;
							case 2: FontCol=TFontScheme.Minor; break;
						}
						PreviousTool.ExplicitThis[GetCaption(PreviousTool.ExplicitThis)].InterpretToken(PreviousTool.ExplicitThis, FontCol);
						break;
						
					case AssetBase.DataScopeUris:
						// The indent is read as a little-endian 16-bit value and cut to a byte,
						// which lifts the 15 limit of the record's four-bit field.
						FixedLength = (byte)FlexCel.Core.LittleEndian.GetUInt16(TmpA.JoinOuter, 0);
						break;
				}
			}

			DwReserved1 = PreviousTool.ArrayProperty.CreateTagCache(DwReserved1, IsPlainText);
			MetadataHeader = PreviousTool.ResponseFlag.WriteBoolean(MetadataHeader, Borders);
		}

		/// <summary>
		/// True only for colours that are neither automatic nor indexed; these are the ones that
		/// need an extension property.
		/// </summary>
		private static bool GetLink(TExcelColor ExitToken)
		{
			if (ExitToken.ColorType == TColorType.Automatic || ExitToken.ColorType == TColorType.Indexed)
				return false;
			return true;
		}

		/// <summary>
		/// Reports whether the entry needs extension data; an Excel 2003 target never does.
		/// Otherwise any non-indexed colour in fill, border or font, a gradient fill, a font
		/// scheme, or an indent above 15 is enough. These conditions mirror what OnPreRender
		/// counts.
		/// </summary>
		internal bool ReceiveNull(IsNotPartial GrandParent)
		{
			if (GrandParent.InitString.XlsBiffVersion == TXlsBiffVersion.Excel2003) return false;

			if (GetLink(GrandParent.ResponseFlag[MetadataHeader].FgColor)) return true;
			if (GetLink(GrandParent.ResponseFlag[MetadataHeader].BgColor)) return true;
			if (GrandParent.ResponseFlag[MetadataHeader].Pattern == TFlxPatternStyle.Gradient) return true;
			if (GetLink(GrandParent.ArrayProperty[DwReserved1].Top.Color)) return true;
			if (GetLink(GrandParent.ArrayProperty[DwReserved1].Bottom.Color)) return true;
			if (GetLink(GrandParent.ArrayProperty[DwReserved1].Left.Color)) return true;
			if (GetLink(GrandParent.ArrayProperty[DwReserved1].Right.Color)) return true;
			if (GetLink(GrandParent.ArrayProperty[DwReserved1].Diagonal.Color)) return true;
			if (GetLink(GrandParent.ExplicitThis[GetCaption(GrandParent.ExplicitThis)].IsCompiling)) return true;
			if (GrandParent.ExplicitThis[GetCaption(GrandParent.ExplicitThis)].SmtpPort != 0) return true;
			if (FixedLength > 15) return true;

			return false;
		}

		/// <summary>
		/// Adds one colour property of 20 bytes to the running totals, but only for colours that
		/// GetLink accepts.
		/// </summary>
		public static void ToSpeechString(TExcelColor AppliesTo, ref int PageBytes, ref int CreationTime)
		{
			if (GetLink(AppliesTo))
			{
				CreationTime= checked(CreationTime + 1);
				PageBytes = checked(PageBytes + 20);
			}
		}

		/// <summary>
		/// Size of this entry's extension record with every part included, worked out by
		/// OnPreRender from the fill, border and font the indexes point to.
		/// </summary>
		internal int GetMethodInfo(IsNotPartial  FullNames)
		{
			int Size;
			CommandBuilder FirstAsDateTime = FullNames.ExplicitThis[GetCaption(FullNames.ExplicitThis)];
			return OnPreRender(FullNames.ResponseFlag[MetadataHeader], FullNames.ArrayProperty[DwReserved1],
				FirstAsDateTime.IsCompiling, FirstAsDateTime.SmtpPort, FixedLength, 
				new TCondFmtApplyFill(true), new TFlxApplyBorders(true), 
				true, true, true, out Size);
		}

		/// <summary>
		/// Sums the extension bytes and counts the properties, returning 0 when nothing is to be
		/// written. Each colour costs 20 bytes, a gradient 52 plus 22 per stop, a font scheme 5 and
		/// an indent over 15 another 6, with 20 added for the header. Example: one RGB foreground
		/// plus indent 20 gives 20 + 6 + 20 = 46 bytes from 2 properties.
		/// </summary>
		internal static int OnPreRender(TFlxFillPattern AddinManager, TFlxBorders PageCount, TExcelColor LocalName,
			TFontScheme IsPointer, byte DefaultKey, TCondFmtApplyFill Brands, TFlxApplyBorders InstanceType, bool IncludeOutput, bool ParentControls, bool FloatProperty, out int TestContext)
		{
			int Result = 0;
			TestContext = 0;
			
			if (Brands.FgColor) ToSpeechString(AddinManager.FgColor, ref Result, ref TestContext);
			if (Brands.BgColor) ToSpeechString(AddinManager.BgColor, ref Result, ref TestContext);
			if (Brands.Pattern && AddinManager.Gradient != null)
			{
				++TestContext;
				Result += ReadFrom(AddinManager.Gradient);
			}

			if (InstanceType != null)
			{
				if (InstanceType.Top) ToSpeechString(PageCount.Top.Color, ref Result, ref TestContext);
				if (InstanceType.Bottom) ToSpeechString(PageCount.Bottom.Color, ref Result, ref TestContext);
				if (InstanceType.Left) ToSpeechString(PageCount.Left.Color, ref Result, ref TestContext);
				if (InstanceType.Right) ToSpeechString(PageCount.Right.Color, ref Result, ref TestContext);
				if (InstanceType.Diagonal) ToSpeechString(PageCount.Diagonal.Color, ref Result, ref TestContext);
			}

			if (IncludeOutput)  ToSpeechString(LocalName, ref Result, ref TestContext);
			

			if (ParentControls && IsPointer != TFontScheme.None)
			{
				TestContext = checked(TestContext + 1); //font scheme
				Result = checked(Result + 5);
			}

			if (FloatProperty && DefaultKey > 15)
			{
				TestContext = checked(TestContext + 1); //alignment
				Result = checked(Result + 6);
			}

			if (TestContext == 0) return 0;

			return checked(Result + 20); //colorPair
		}

		/// <summary>
		/// Bytes for a gradient property: 52 fixed plus 22 per stop, so two stops need 96; a null
		/// stop list counts as zero stops.
		/// </summary>
		private static int ReadFrom(TExcelGradient TopLeftPoint)
		{
			int NumStops = TopLeftPoint.Stops == null ? 0 : TopLeftPoint.Stops.Length;
			return checked(52 + 22 * NumStops);
		}

		internal void IsInteger(int SecondOne, PlainStylizer AverageRating, ProdTypeB IsCancel)
		{
			CommandBuilder FormatTxt = IsCancel.PtMaxPosition.ExplicitThis[GetCaption(IsCancel.PtMaxPosition.ExplicitThis)];
			ReadForward(SecondOne, AverageRating, IsCancel.PtMaxPosition.ResponseFlag[MetadataHeader], IsCancel.PtMaxPosition.ArrayProperty[DwReserved1],
				FormatTxt.IsCompiling, FormatTxt.SmtpPort, FixedLength,
				true, new TCondFmtApplyFill(true), new TFlxApplyBorders(true), true, true, true);
		}

		/// <summary>
		/// Writes the extension for one entry, using the same include switches passed to
		/// OnPreRender so the written bytes match the computed size. Nothing is written when no
		/// property qualifies. When ResponseType is true, a record header with id 0x088D and 12
		/// zero bytes comes first; then the entry index, a zero word and the property count follow.
		/// </summary>
		internal static void ReadForward(int WrappedProxy, PlainStylizer CharacterClass,
			TFlxFillPattern PluralName, TFlxBorders ExtentCount, TExcelColor DuplicateLayer,
			TFontScheme Throttle, byte IndentBlocks, bool ResponseType, 
			TCondFmtApplyFill TrackingNumber, TFlxApplyBorders FontHeight, bool Int64N, bool IsSorted, bool IsListCreated)
		{
			int Size;
			int HeaderLenght = OnPreRender(PluralName, ExtentCount, DuplicateLayer, Throttle, IndentBlocks, 
				TrackingNumber, FontHeight, Int64N, IsSorted, IsListCreated, out Size);
			
			if (Size <= 0) return;

			if (ResponseType)
			{
				CharacterClass.InitAttributes(0x088D, checked((ushort)HeaderLenght));
				CharacterClass.MakeUsingScope(0x088D);
				CharacterClass.GetLastLine2(new byte[12], 12); 
			}
			
			CharacterClass.MakeUsingScope(checked((ushort) WrappedProxy));
			CharacterClass.MakeUsingScope(0x0000);
			CharacterClass.MakeUsingScope(checked((ushort) Size));

			if (TrackingNumber.FgColor) AsyncGetTest(CharacterClass, AssetBase.LastFileName, PluralName.FgColor);
			if (TrackingNumber.BgColor) AsyncGetTest(CharacterClass, AssetBase.File1Contents, PluralName.BgColor);
			if (TrackingNumber.Pattern && PluralName.Gradient != null) ExecuteByWiql(CharacterClass, PluralName.Gradient);

			if (FontHeight != null)
			{
				if (FontHeight.Top) AsyncGetTest(CharacterClass, AssetBase.TheHarness, ExtentCount.Top.Color);
				if (FontHeight.Bottom) AsyncGetTest(CharacterClass, AssetBase.Chunk, ExtentCount.Bottom.Color);
				if (FontHeight.Left) AsyncGetTest(CharacterClass, AssetBase.Creators, ExtentCount.Left.Color);
				if (FontHeight.Right) AsyncGetTest(CharacterClass, AssetBase.UnquotedString, ExtentCount.Right.Color);
				if (FontHeight.Diagonal) AsyncGetTest(CharacterClass, AssetBase.SelfId, ExtentCount.Diagonal.Color);
			}

			if (Int64N) AsyncGetTest(CharacterClass, AssetBase.DumpRequest, DuplicateLayer);
			if (IsSorted)  ToMemberGetter(CharacterClass, Throttle); 
			if (IsListCreated)  RemoveUser(CharacterClass, IndentBlocks); 
		}

		/// <summary>
		/// Writes a gradient property: type, size, gradient kind and its geometry (one angle and 32
		/// zero bytes for linear, 8 zero bytes and four edges for rectangular). The stop count
		/// follows, then each stop's colour, position and tint. Any other gradient kind raises an
		/// internal error.
		/// </summary>
		private  static void ExecuteByWiql(PlainStylizer QueryUrl,  TExcelGradient SubName)
		{
			QueryUrl.MakeUsingScope((ushort)AssetBase.BeginColumn);
			QueryUrl.MakeUsingScope(checked((ushort)ReadFrom(SubName)));

			TGradientType GradientType = SubName.GradientType;
			switch (GradientType)
			{
				case TGradientType.Linear:
					TExcelLinearGradient LGradient = (TExcelLinearGradient) SubName;
					QueryUrl.TryResolve(0x00);
					QueryUrl.GetLastLine2(BitConverter.GetBytes(LGradient.RotationAngle), 8);
					QueryUrl.GetLastLine2(new byte[32], 32);
					break;

				case TGradientType.Rectangular:
					TExcelRectangularGradient RGradient = (TExcelRectangularGradient) SubName;
					QueryUrl.TryResolve(0x01);
					QueryUrl.GetLastLine2(new byte[8], 8);
					QueryUrl.GetLastLine2(BitConverter.GetBytes(RGradient.Left), 8);
					QueryUrl.GetLastLine2(BitConverter.GetBytes(RGradient.Right), 8);
					QueryUrl.GetLastLine2(BitConverter.GetBytes(RGradient.Top), 8);
					QueryUrl.GetLastLine2(BitConverter.GetBytes(RGradient.Bottom), 8);
					break;
				default:
					XlsMessages.ThrowException(XlsErr.ErrInternal);
					break;
			}

			// A null stop list writes a zero count and nothing more.
			if (SubName.Stops == null)
			{
				QueryUrl.TryResolve(0x0000); 
				return;
			}

			QueryUrl.ParseLong(checked((uint)(SubName.Stops.Length)));
			for (int StopCounter = 0; StopCounter < SubName.Stops.Length; StopCounter = checked(StopCounter+1))
			{
				TExcelColor FrontPropertyColor=SubName.Stops[StopCounter].Color;

				switch (FrontPropertyColor.ColorType)
				{
					case TColorType.RGB:
						QueryUrl.MakeUsingScope(0x02);
						uint OneToOne =  checked((uint) FrontPropertyColor.RGB);
						// Swaps red and blue and sets full alpha: RGB 0x123456 becomes 0xFF563412.
						uint Color = 0xFF000000 | (OneToOne & 0x0000FF00) | ((OneToOne & 0x00FF0000) >> 16) | ((OneToOne & 0x000000FF) << 16);
						QueryUrl.ParseLong(Color); 
						break;

					case TColorType.Automatic:
						QueryUrl.MakeUsingScope(0x00);
						QueryUrl.TryResolve(0);
						break;

					case TColorType.Theme:
						QueryUrl.MakeUsingScope(0x03);
						QueryUrl.TryResolve((ushort) FrontPropertyColor.CreateProperty());
						break;

					case TColorType.Indexed:
						QueryUrl.MakeUsingScope(0x01);
						// Indexed colours are written with an offset of 7, so palette index 1 is
						// written as 8.
						QueryUrl.ParseLong((uint) (FrontPropertyColor.Index - 1  + 8));
						break;

					default:
						FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, "Unknown");
						break;
				}

				QueryUrl.GetLastLine2(BitConverter.GetBytes(SubName.Stops[StopCounter].Position), 8); //position as double
				QueryUrl.GetLastLine2(BitConverter.GetBytes(FrontPropertyColor.Tint), 8); //tint as double
			}
		}
		/// <summary>
		/// Writes an indent property only for indents of 16 or more, since the record's four bits
		/// hold up to 15. The value is capped at 250, so a byte of 255 is written as 250.
		/// </summary>
		private  static void RemoveUser(PlainStylizer IsReusable, byte HasNestedTypes)
		{
			if (HasNestedTypes < 16) return;
			IsReusable.MakeUsingScope(0x000F);
			IsReusable.MakeUsingScope(0x0006);
			ushort SubUnitCollection = HasNestedTypes;
			if (SubUnitCollection > 250)SubUnitCollection = 250;
			IsReusable.MakeUsingScope(SubUnitCollection);
		}

		/// <summary>
		/// Writes a font-scheme property of type 0x000E and size 5 holding one scheme byte; nothing
		/// is written for None.
		/// </summary>
		private  static void ToMemberGetter(PlainStylizer CorModule2,  TFontScheme TheProperty)
		{
			if (TheProperty != TFontScheme.None)
			{
				CorModule2.MakeUsingScope(0x000E);
				CorModule2.MakeUsingScope(0x0005);
				switch (TheProperty)
				{
					case TFontScheme.Minor:
						CorModule2.GetLastLine2(new byte[] {(byte) TFontScheme.Minor}, 1); 
						break;
					case TFontScheme.Major:
						CorModule2.GetLastLine2(new byte[] {(byte) TFontScheme.Major}, 1); 
						break;
					default:
						CorModule2.GetLastLine2(new byte[1], 1); 
						break;
				}
			}
		}

		/// <summary>
		/// Writes one colour property of size 20: type, size, colour kind, tint, then the value.
		/// RGB, automatic, theme and indexed colours are encoded as in the gradient stops, and
		/// unknown kinds throw. Colours rejected by GetLink write nothing, matching what
		/// ToSpeechString counted.
		/// </summary>
		private  static void AsyncGetTest(PlainStylizer EffectiveName,  AssetBase BestPhoto,  TExcelColor HasYield)
		{
			if (!GetLink(HasYield)) return;

			EffectiveName.MakeUsingScope(checked((ushort)BestPhoto));
			EffectiveName.MakeUsingScope(20);

			switch (HasYield.ColorType)
			{
				case TColorType.RGB:
					EffectiveName.MakeUsingScope(0x02);
					HandleInput(EffectiveName, HasYield);
					uint OneToOne =  checked((uint) HasYield.RGB);
					uint Color = 0xFF000000 | (OneToOne & 0x0000FF00) | ((OneToOne & 0x00FF0000) >> 16) | ((OneToOne & 0x000000FF) << 16);
					EffectiveName.ParseLong(Color); 
					break;

				case TColorType.Automatic:
					EffectiveName.MakeUsingScope(0x00);
					HandleInput(EffectiveName, HasYield);
					EffectiveName.TryResolve(0);
					break;

				case TColorType.Theme:
					EffectiveName.MakeUsingScope(0x03);
					HandleInput(EffectiveName, HasYield);
					EffectiveName.TryResolve((ushort) HasYield.CreateProperty());
					break;

				case TColorType.Indexed:
					EffectiveName.MakeUsingScope(0x01);
					HandleInput(EffectiveName, HasYield);
					EffectiveName.ParseLong((uint) (HasYield.Index - 1  + 8));
					break;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, "Unknown");
					break;
			}

			EffectiveName.TryResolve(0);
			//pair end.
			EffectiveName.TryResolve(0);
		}


		/// <summary>
		/// Writes the tint scaled to a signed 16-bit value, clamped to the range -1 to 1: a tint of
		/// 0.5 gives 0.5 × 32767 = 16383.5, which Math.Round takes to the even 16384.
		/// </summary>
		private  static void HandleInput(PlainStylizer MaxRecursions, TExcelColor ImagePathName)
		{
			short Int16Value;
			if(ImagePathName.Tint > 1d)
			{
				Int16Value=  32767;
			}
			else if(ImagePathName.Tint < -1d)
			{
				Int16Value= -32767;
			}
			else
				Int16Value= checked((short) Math.Round(ImagePathName.Tint *32767.0));
			
			MaxRecursions.MakeUsingScope((ushort) Int16Value);
		}

		/// <summary>
		/// Hands GlobalMembers by reference to ThreadScope.CtorNullType with the given Customer; it
		/// can be replaced there, and its value takes part in Equals.
		/// </summary>
		internal void TestOneAddress(Customer ConversationId)
		{
			ThreadScope.CtorNullType(ref GlobalMembers, ConversationId);
		}

        /// <summary>
        /// True when text wraps or either alignment is justify or distributed.
        /// </summary>
        public bool Remote
		{
			get
			{
				return (MinifyOutput || LongCaption == THFlxAlignment.justify || OnlyInC == TVFlxAlignment.justify || LongCaption == THFlxAlignment.distributed || OnlyInC == TVFlxAlignment.distributed);
			}
		}

        /// <summary>
        /// Clears the cached hash; callers need it after changing fields of an entry that may
        /// already have been hashed.
        /// </summary>
        internal void SetTextEffects()
		{
			TYPEDBYREF = 0;
		}

		/// <summary>
		/// Same test as Remote, but also true when the horizontal alignment equals the given one or
		/// the rotation is 255, the value Decode assigns for rotation code 1.
		/// </summary>
		internal bool CreateMethod(THFlxAlignment IsInReplace)
		{
			return LongCaption == IsInReplace || MinifyOutput || LongCaption == THFlxAlignment.justify || OnlyInC == TVFlxAlignment.justify 
				  || LongCaption == THFlxAlignment.distributed || OnlyInC == TVFlxAlignment.distributed || ThreadLocks == 0xFF;
		}
	}
	#endregion
}
