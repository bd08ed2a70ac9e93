/*
 * Turns a requested UI font into a PDF font object and writes the PDF syntax that selects and
 * positions it, along with the signature form fields. GetDirectories is the factory: it picks a
 * standard non-embedded font, or loads the font data, checks the embedding license (switching to a
 * fallback font if told to) and builds the embeddable variant. IdMap0 emits font selection and
 * text positioning in content streams, and simulates bold with a stroke rendering mode and italic
 * with a sheared text matrix. PersonForJson tracks which character codes and glyphs were used,
 * then writes the font dictionary, widths and descriptor. MessageSender and ScriptState write the
 * form and signature field objects.
 */
namespace FlexCel.Pdf
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using FlexCel.Core;

	internal abstract class IdMap0
	{
		/// <summary>
		/// Number appended to the font resource prefix, so each font instance gets a distinct
		/// resource name in content streams.
		/// </summary>
		protected int SearchFor;
		protected string HasElements;
		protected TUIFontStyle CurrentSearch;
		protected bool EntitiesLock;
		/// <summary>
		/// PDF object id of the font dictionary. It stays 0 until CalculateTotal first allocates
		/// it.
		/// </summary>
		protected int PreJitGrant;
		protected TPdfType HelpInvoked;
		/// <summary>
		/// Cached result of LogicalOrTest for Delete &lt;= 0. It is filled on first use only.
		/// </summary>
		[ClassOrStruct]
		[Borrower]
		protected IdMap0 DbgEnd;
		[Borrower]
        protected TcpAuthRequest HasNext;
		internal bool Syncpoint;
		/// <summary>
		/// Horizontal shear factor used to simulate italics: x shifts by 0.3 units per unit of y.
		/// </summary>
		private const double DataFromFake2 = 0.3;
		/// <summary>
		/// Pending text-matrix change set by GetScheduler and used once by ParseValuePair;
		/// FindArticles means no change is pending.
		/// </summary>
		private FnMode InlineKeyword;
		private bool FnDo17;

		protected abstract TUIFontStyle NamespaceCount{get;}

        internal abstract SubItem LongDateTest(AdHocHandler SendEmails, int AddressLine1, int DocumentLength, bool AutoCrop);
        public abstract IdMap0 SpriteImages(int RangeValidator, int UpdatedTime);
		public abstract double GetBlendOps(AdHocHandler SymbolFile, bool AccessorFirst, int UsedNamespaces, int LoginLinkText);
		public abstract double GetPort();
		public abstract double BaseDirTest();
		public abstract double GetStringValue();
		public abstract double GetOrDefault();
		public abstract double HasAny();
		public abstract double OpenFiles();
		public abstract double GetPEKind();
		public abstract void Percent1(MD5Wrapper HasText, NilExpr MaxPageSize);
		
		public string MappedType
		{
			get
			{
				return HasElements;
			}
		}

		/// <summary>
		/// Strips all spaces, then compares case-insensitively against the standard font name
		/// tokens. A true result lets ReplaceStandardFonts swap the font for a non-embedded one.
		/// </summary>
		private static bool TestWhereB(string CssRule)
		{
			CssRule = CssRule.Replace(" ", string.Empty);
			return
				String.Equals(CssRule, TPdfTokens.GetString(TPdfToken.StHelvetica), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(CssRule, TPdfTokens.GetString(TPdfToken.StTimes), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(CssRule, TPdfTokens.GetString(TPdfToken.StArial), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(CssRule, TPdfTokens.GetString(TPdfToken.StCourier), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(CssRule, TPdfTokens.GetString(TPdfToken.StCourierNew), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(CssRule, TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(CssRule, TPdfTokens.GetString(TPdfToken.StMicrosoftSerif), StringComparison.CurrentCultureIgnoreCase) ||
				String.Equals(CssRule, TPdfTokens.GetString(TPdfToken.StTimesNewRoman), StringComparison.CurrentCultureIgnoreCase);
		}
		
		/// <summary>
		/// For Delete &gt; 0 the lookup on HasNext runs on every call and is not cached. Otherwise
		/// the result is computed once into DbgEnd, and SubClassesAre is still called on every call
		/// while both objects exist.
		/// </summary>
		protected IdMap0 LogicalOrTest(int Delete)
		{
			if (Delete > 0)
			{
				return HasNext != null ? HasNext.GetAllRoutes(Delete, CurrentSearch, EntitiesLock) : null;
			}

			if ((DbgEnd == null) && HasNext != null)
			{
				DbgEnd = HasNext.GetAllRoutes(Delete, CurrentSearch, EntitiesLock);
			}
			
			if (HasNext != null && DbgEnd != null)
			{
				HasNext.SubClassesAre(DbgEnd);
			}

			return DbgEnd;
		}				

		/// <summary>
		/// Builds the style label for the faux-style trace message; flags other than Bold and
		/// Italic are ignored, e.g. Bold|Italic gives "BoldItalic".
		/// </summary>
		private static string AcquireLease(TUIFontStyle MaxPoolSize)
		{
			if ((MaxPoolSize & TUIFontStyle.Bold) != 0)
			{
				if ((MaxPoolSize & TUIFontStyle.Italic) != 0)
				{
					return "BoldItalic";
				}

				return "Bold";
			}

			if ((MaxPoolSize & TUIFontStyle.Italic) != 0)
			{
				return "Italic";
			}

			return "Regular";
		}

        /// <summary>
        /// Returns the simple non-embedded variant only for Normal fonts when Connections is false
        /// and the mapping mode allows replacing this font. Every other path loads the font data
        /// and runs the license check, which may lead to a recursive call with a fallback font
        /// built from AuthType.GetEpoch(), keeping the original size and style.
        /// </summary>
        internal static IdMap0 GetDirectories(TFontMapping CallZone, TUIFont NotNullTwo, bool Connections, int AspectRatio, TFontEmbed ShowError, TFontSubset MyProperty, 
            bool ImageFormats, bool ReflectedType, TPdfType InputItems, ModuleRefTable LanguageVendor, ScriptBundle LabelWidth, TcpAuthRequest IsConfigurable, 
            TailWriter AuthType)
		{
			if ((InputItems == TPdfType.Normal) && !Connections && (CallZone == TFontMapping.ReplaceAllFonts || (CallZone == TFontMapping.ReplaceStandardFonts && TestWhereB(NotNullTwo.Name))))		
			{
                return new Attributable(NotNullTwo, AspectRatio, ReflectedType, IsConfigurable);
			}

			TUIFontStyle WillBeMapped;
			// WillBeMapped receives the style flags the loaded font lacks, which must then be
			// simulated; Regular means none.
			IndexedNode fI = LabelWidth.GetPoints2(NotNullTwo, LanguageVendor, MyProperty == TFontSubset.Subset, InputItems, out WillBeMapped);
			
			if (WillBeMapped != TUIFontStyle.Regular && FlexCelTrace.RankCodeKey)
			{
				FlexCelTrace.ComputeSum(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, NotNullTwo.Name, AcquireLease(WillBeMapped)), NotNullTwo.Name, WillBeMapped));
			}

			bool NeedsFallback;
			// This path runs the license check with the requested PDF type, not with fI.CActions,
			// and builds MainDialog instead of PersonForJson.
			if (Connections || fI.ProcessedOuput.WriteObjectId())
			{
				WordFromBlank(fI.ProcessedOuput, InputItems, NotNullTwo.Name, AuthType.Customer, out NeedsFallback);
				if (NeedsFallback)
				{
                    return GetDirectories(CallZone, TUIFont.Create(AuthType.GetEpoch(), NotNullTwo.SizeInPoints, NotNullTwo.Style),
                        Connections, AspectRatio, ShowError, MyProperty, ImageFormats, ReflectedType, InputItems, LanguageVendor, LabelWidth, IsConfigurable, TailWriter.Rotl32());
				}
				return new MainDialog(NotNullTwo, AspectRatio, MyProperty, ImageFormats, ReflectedType, fI, WillBeMapped, IsConfigurable);
			}

			// Embedding starts as forced by the Embed mode or as decided by the font data for the
			// given mode. The event handler below may override it, and non-Normal output then
			// forces it back on.
			bool ShouldEmbed = ShowError == TFontEmbed.Embed || fI.ProcessedOuput.ReadProperties(ShowError);
			if (LanguageVendor.Splice())
			{
				FontEmbedEventArgs B = new FontEmbedEventArgs(NotNullTwo, ShouldEmbed);
				LanguageVendor.PutBuffer(B);
				ShouldEmbed = B.Embed;
			}

			if ((InputItems != TPdfType.Normal))
			{
				ShouldEmbed = true; //It doesn't make sense that we let the user not embed these fonts.
			}

			// Reset because the license check runs only when the font will be embedded; otherwise
			// no fallback is needed.
			NeedsFallback = false;
			if (ShouldEmbed)
			{
				WordFromBlank(fI.ProcessedOuput, fI.CActions, NotNullTwo.Name, AuthType.Customer, out NeedsFallback);
			}
			if (NeedsFallback)
			{
                return GetDirectories(CallZone, TUIFont.Create(AuthType.GetEpoch(), NotNullTwo.SizeInPoints, NotNullTwo.Style), 
                    Connections, AspectRatio, ShowError, MyProperty, ImageFormats, ReflectedType, InputItems, LanguageVendor, LabelWidth, IsConfigurable, TailWriter.Rotl32());
			}
            return new PersonForJson(NotNullTwo, AspectRatio, ShouldEmbed, MyProperty, ImageFormats, ReflectedType, fI, WillBeMapped, IsConfigurable);
		}

		/// <summary>
		/// Only acts when IsLeaf is true. Replace asks the caller to retry with a fallback font,
		/// Ignore only traces a warning, and Error or any unknown action throws.
		/// </summary>
		private static void WordFromBlank(OptionInfo TopLeftPoint, TPdfType Insertions, string BodyExpression, TUnlicensedFontAction VisualLength, out bool FinallyBlock)
		{
			FinallyBlock = false;
			if (!TopLeftPoint.IsLeaf)
			{
				return;
			}

			switch (VisualLength)
			{
				case TUnlicensedFontAction.Replace:
					FinallyBlock = true;
					if (FlexCelTrace.RankCodeKey)
					{
						FlexCelTrace.ComputeSum(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, BodyExpression), BodyExpression));
					}
					break;

				case TUnlicensedFontAction.Ignore:
					// Ignoring is allowed only for Normal output; other PDF types fall through to
					// the throwing branch.
					if (Insertions != TPdfType.Normal)
					{
						goto default;	//Can't ignore all fonts.
					}

					if (FlexCelTrace.RankCodeKey)
					{
						FlexCelTrace.ComputeSum(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, BodyExpression), BodyExpression));
					}
					break;

				case TUnlicensedFontAction.Error:
				default:
					FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, BodyExpression);
					break;
			}

		}


		protected IdMap0(TUIFont FileBasename, int PipelineHooks, bool IsNonVariant, TcpAuthRequest WebRootUrl)
		{
			HasElements = FileBasename.Name;
			EntitiesLock = IsNonVariant;
			CurrentSearch = FileBasename.Style;
			HasNext = WebRootUrl;
			SearchFor = PipelineHooks;
			Syncpoint = false;
		}
		
		/// <summary>
		/// Writes this font's resource name and a reference to its object id, allocating the id on
		/// first call so repeated calls reuse it.
		/// </summary>
		public virtual void CalculateTotal(MD5Wrapper ShouldValidate, NilExpr CurLength)
		{
			MdbReader.PersistCommit(ShouldValidate, TPdfTokens.GetString(TPdfToken.FontPrefix) + SearchFor.ToString(CultureInfo.InvariantCulture) + " ");
			if (PreJitGrant <= 0)
			{					
				PreJitGrant = CurLength.ToHtmlString();
			}
			ConstantFold.ETagHeader(ShouldValidate, PreJitGrant);																
		}

		/// <summary>
		/// Marks the font as used and emits the font-select command for this size unless the
		/// current state already equals it. AverageRating stays -1 when nothing changed or
		/// PositionTagger is false; otherwise it receives the value from GetScheduler.
		/// </summary>
		public void GetActualType(MD5Wrapper AdjustDuration, double Energy, ref BindingContext EnableRunAs, bool PositionTagger, out double AverageRating)
		{
			Syncpoint = true;
			AverageRating = -1;

			string CurrentFont = TPdfTokens.GetString(TPdfToken.FontPrefix) + SearchFor.ToString(CultureInfo.InvariantCulture) + " " + AddWriter.AtomHat1(Energy) + " " + TPdfTokens.GetString(TPdfToken.CommandFont);	
			BindingContext NewFont = new BindingContext(CurrentFont, NamespaceCount, Energy);

			if (EnableRunAs == NewFont)
			{
				return;
			}

			MdbReader.ToTimeSpan(AdjustDuration, NewFont.ClassType);

			if (PositionTagger)
			{															
				GetScheduler(AdjustDuration, EnableRunAs, NewFont, out AverageRating);
			}

			// Stores the new state in the caller's variable, so the next call with the same font
			// and size writes nothing.
			EnableRunAs = NewFont;
		}

		/// <summary>
		/// Compares the new state (Passives) with the previous one (LockObject). Bold on writes
		/// text rendering mode 2 (fill and stroke) and returns size / 35 as the value for the
		/// stroke width, e.g. 14 gives 0.4. Bold turned off writes mode 0 and returns 0. -1 means
		/// no change.
		/// </summary>
		private void GetScheduler(MD5Wrapper LowerCase, BindingContext LockObject, BindingContext Passives, out double Statements)
		{
			bool UseBold = (Passives.WidthPattern & TUIFontStyle.Bold) != 0;
			bool DontUseBold = (LockObject.WidthPattern & TUIFontStyle.Bold) != 0;

			if (UseBold)
			{
				// Also rewritten when the size changes while staying bold, because the returned
				// value depends on the size.
				if (!DontUseBold || LockObject.Scrollable != Passives.Scrollable)
				{
					MdbReader.PersistCommit(LowerCase, "2 ");
					MdbReader.PersistCommit(LowerCase, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
					MdbReader.PersistCommit(LowerCase, " ");

					Statements = Passives.Scrollable / 35d;
				}
				else
				{
					Statements = -1;
				}
			}
			else if (DontUseBold)
			{
				MdbReader.PersistCommit(LowerCase, "0 ");
				MdbReader.PersistCommit(LowerCase, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
				MdbReader.PersistCommit(LowerCase, " ");

				Statements = 0;
			}
			else
			{
				Statements = -1;
			}

			bool UseItalic = (Passives.WidthPattern & TUIFontStyle.Italic) != 0;
			// Only a change in italic state queues a new text matrix; the italic flag itself is
			// kept in FnDo17 for later relative moves.
			if ((Passives.WidthPattern & TUIFontStyle.Italic) != (LockObject.WidthPattern  & TUIFontStyle.Italic))
			{
				if (UseItalic)
				{
					InlineKeyword = FnMode.NetType;
				}
				else
				{
					InlineKeyword = FnMode.FConstant;
				}
			}
			else
			{
				InlineKeyword = FnMode.FindArticles;
			}
			FnDo17 = UseItalic;
		}

		/// <summary>
		/// A pending italic switch writes an absolute text matrix at (ParentAssembly, Tenant) and
		/// clears the pending state. Otherwise it writes a relative move from (AllModifiers,
		/// Reviews).
		/// </summary>
		public void ParseValuePair(MD5Wrapper Jobdatamap, double ParentAssembly, double Tenant, double AllModifiers, double Reviews)
		{
			switch (InlineKeyword)
			{
				case FnMode.NetType:
				case FnMode.FConstant:
					MdbReader.PersistCommit(Jobdatamap, AddWriter.WithPriority(CloneValue(ParentAssembly, Tenant, InlineKeyword == FnMode.NetType), false));
					MdbReader.ToTimeSpan(Jobdatamap, " " + TPdfTokens.GetString(TPdfToken.CommandTextMatrix));
					InlineKeyword = FnMode.FindArticles;
					break;

				default:
					// Under a sheared matrix a vertical move also shifts x by 0.3 times dy, so x
					// is corrected. For example, dx 10 and dy 20 give a written x offset of 10 - 6
					// = 4.
					double shear = FnDo17 ? - DataFromFake2 * (Tenant - Reviews) : 0;
					MdbReader.ToTimeSpan(Jobdatamap, AddWriter.AtomHat1(ParentAssembly - AllModifiers + shear) + " " + AddWriter.AtomHat1(Tenant - Reviews) + " " + TPdfTokens.GetString(TPdfToken.CommandTextMove));
					break;
			}
		}

		/// <summary>
		/// Text matrix [1 0 shear 1 x y]: no scaling, with a shear of 0.3 only when italic is on.
		/// </summary>
		private double[] CloneValue(double DataDirectory, double HasAwait, bool DefaultLocator)
		{
			double shear = (DefaultLocator ? DataFromFake2 : 0);
			return new double[] {1, 0, shear, 1, DataDirectory, HasAwait};
		}

		public bool Summary
		{
			get
			{
				return (CurrentSearch & TUIFontStyle.Italic) != 0;
			}
		}		

		public bool Policies
		{
			get
			{
				return (CurrentSearch & TUIFontStyle.Bold) != 0;
			}
		}

        /// <summary>
        /// True while a text-matrix switch is queued and the next ParseValuePair will write an
        /// absolute matrix.
        /// </summary>
        public bool CollectNodes()
        {
            return InlineKeyword != FnMode.FindArticles;
        }
	}

	/// <summary>
	/// Simple TrueType font with WinAnsi encoding. It collects the range of used single-byte codes
	/// and, when subsetting an embedded font, a bit set of used glyph ids.
	/// </summary>
	internal class PersonForJson : TimeOutState
	{
		private readonly bool Comments;
		private readonly bool Isunaligned;
		/// <summary>
		/// Lowest and highest single-byte code seen; LITERAL is -1 until the first character is
		/// encoded.
		/// </summary>
		protected int LITERAL;
		protected int OneToOne;
		/// <summary>
		/// Object ids for the font descriptor and, for embedded subsets only, two more objects.
		/// They are allocated in CalculateTotal.
		/// </summary>
		private int SelectVarCount;
		private int EndArray;
		private int FrameFunc;
		/// <summary>
		/// Glyph-usage bit set, most significant bit first. The initial 128 marks glyph 0 (the
		/// TrueType .notdef glyph) as always used.
		/// </summary>
		private readonly List<byte> ERROR_MESSAGES = new List<byte>();

        public PersonForJson(TUIFont NullableInt, int CharacterClass, bool ModeKind, TFontSubset OtherGuid, bool Accept,
            bool XrdsAutoAnswer, IndexedNode Protected, TUIFontStyle PaymentId, TcpAuthRequest IsMissing): base(NullableInt, CharacterClass, Accept, XrdsAutoAnswer, Protected, PaymentId, IsMissing)
		{
			Comments = ModeKind;
			Isunaligned = OtherGuid == TFontSubset.Subset;
			LITERAL = -1;
			OneToOne = 0;
			ERROR_MESSAGES.Add(128);
		}

        private static string Continuation()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}
		
		private static string DoAssert()
		{
			return TPdfTokens.GetString(TPdfToken.TrueTypeName);
		}

        /// <summary>
        /// Writes one rounded width for every code from the first used code to the last. With no
        /// characters used it writes a single entry for code 0.
        /// </summary>
        private void MergeLiterals(MD5Wrapper TrueExpr)
		{
			MdbReader.ToTimeSpan(TrueExpr, TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));

			int i = LITERAL;
			if (i < 0)
			{
				i = 0;
			}

			for (int c= i; c <= OneToOne; c++)
			{
				int ch = TextCodec.BindToType((byte)c);
				MdbReader.ToTimeSpan(TrueExpr, AddWriter.AtomHat1(Math.Round(PositiveTab.EnsureIndexes(PositiveTab.IsGeneral(ch, false, HelpInvoked, UseCookies)))));
			}

			MdbReader.ToTimeSpan(TrueExpr, TPdfTokens.GetString(TPdfToken.CloseArray));
		}

        internal override SubItem LongDateTest(AdHocHandler ViewportWidth, int ConfigLock, int ToplevelTypes, bool TimeRangeType)
		{
			return VerifyAssigned(ViewportWidth, ConfigLock, ToplevelTypes, TimeRangeType);
		}

		/// <summary>
		/// Encodes ValueProvider characters starting at UserUrl into one byte each, widening the
		/// used code range as it goes. It also marks glyphs only when the font is both embedded and
		/// subset.
		/// </summary>
		protected override byte[] OnDelete(string IsApproved, int UserUrl, int ValueProvider)
		{	
			byte[] textConverted = new byte[ValueProvider];

			for (int i = UserUrl; i < UserUrl + ValueProvider; i++)
			{
				int ch = IsApproved[i];

				byte ii = TextCodec.LoadClass(ch);
				textConverted[i - UserUrl] = ii;
				
				if (LITERAL < 0 || ii < LITERAL)
				{
					LITERAL = ii;
				}

				if (ii > OneToOne)
				{
					OneToOne = ii;
				}

				if (Comments && Isunaligned)
				{
					int glId = SecondEventId.OnLoaded(ch);
					TriggersPaused(glId);
				}
			}
			
			return textConverted;
		}

		/// <summary>
		/// Sets the bit for a glyph id, growing the list with zero bytes as needed. For example,
		/// glyph 10 goes to byte 1 with mask 1 &lt;&lt; 5 = 0x20.
		/// </summary>
		private void TriggersPaused(int TypeProperty)
		{
			int b = TypeProperty / 8;

			for (int i = ERROR_MESSAGES.Count; i <= b; i++)
			{
				ERROR_MESSAGES.Add(0);
			}

			int bit = TypeProperty % 8;
			ERROR_MESSAGES[b] |= (byte)(1 << (7 - bit));
		}

		/// <summary>
		/// Measures Supported consecutive glyphs from SuperClassMap, starting at IsDoubleColon. The
		/// missing flags passed on are all false.
		/// </summary>
		public override double GetBlendOps(AdHocHandler WriteLog, bool NoEncryption, int IsDoubleColon, int Supported)
		{
			int[] widths = new int[Supported];
			bool[] missing = new bool[Supported];
			for (int i = 0; i < Supported; i++)
			{
				widths[i] = PositiveTab.IsGeneral(WriteLog.SuperClassMap[IsDoubleColon + i], true, HelpInvoked, UseCookies);
			}

			return PositiveTab.GetFolder(widths, NoEncryption, missing);
		}

		/// <summary>
		/// The base call runs first so the font object id is allocated before the descriptor ids;
		/// each id is allocated only once.
		/// </summary>
		public override void CalculateTotal(MD5Wrapper Script, NilExpr DefaultCursor)
		{
			base.CalculateTotal(Script, DefaultCursor);
			if (SelectVarCount <= 0)
			{
				SelectVarCount = DefaultCursor.ToHtmlString();

				if (Isunaligned && Comments)
				{
					EndArray = DefaultCursor.ToHtmlString();
					FrameFunc = DefaultCursor.ToHtmlString();
				}
			}
		}

		/// <summary>
		/// Writes the font dictionary using ids from CalculateTotal; if that has not run, they are
		/// still 0. After closing the object it writes the descriptor and font data objects through
		/// GetCoordinates.
		/// </summary>
		public override void Percent1(MD5Wrapper KeystoreName, NilExpr IsEndTag)
		{
			ConstantFold.AddKeyword(IsEndTag, KeystoreName, PreJitGrant);
            HttpBootstrap.TryGetByFirst(KeystoreName);
            HttpBootstrap.GetStream(KeystoreName, TPdfToken.TypeName, TPdfToken.FontName);
            HttpBootstrap.AsInLastLine(KeystoreName, TPdfToken.SubtypeName, DoAssert());
            HttpBootstrap.AsInLastLine(KeystoreName, TPdfToken.BaseFontName, EnsureStarted(Comments, Isunaligned));

			// The Encoding entry is left out when WriteObjectId on the font data returns true.
			if (!PositiveTab.WriteObjectId())
			{
                HttpBootstrap.AsInLastLine(KeystoreName, TPdfToken.EncodingName, Continuation());
			}

			// A negative LITERAL means nothing was encoded, so FirstChar is written as 0, matching
			// the range MergeLiterals uses.
			long ifc = LITERAL;
			if (ifc < 0)
			{
				ifc = 0;
			}

            HttpBootstrap.AsInLastLine(KeystoreName, TPdfToken.FirstCharName, AddWriter.OnRowDeleting(ifc));
            HttpBootstrap.AsInLastLine(KeystoreName, TPdfToken.LastCharName, AddWriter.OnRowDeleting(OneToOne));
            HttpBootstrap.AsInLastLine(KeystoreName, TPdfToken.FontDescriptorName, ConstantFold.WithSerializer(SelectVarCount));
			MergeLiterals(KeystoreName);

			HttpBootstrap.RollbackTo(KeystoreName);
			ConstantFold.UndoLast(KeystoreName);
			KeystoreName.GzipEchoValue(IsEndTag);
			GetCoordinates(KeystoreName, SelectVarCount, EndArray, FrameFunc, IsEndTag, Comments, Isunaligned);			
		}

		/// <summary>
		/// Pads the glyph bit set so it covers ids up to the value from GetMsgTypeId, then returns
		/// a copy of it.
		/// </summary>
		public override byte[] RenderHeroCard()
		{
			int nn = SecondEventId.GetMsgTypeId() / 8;
			for (int i = ERROR_MESSAGES.Count; i <= nn; i++)
			{
				ERROR_MESSAGES.Add(0);
			}

			return ERROR_MESSAGES.ToArray();
		}
	}    

	
	/// <summary>
	/// Stores the index plus one, so a default-initialized value reads back as CausedBy -1 instead
	/// of 0.
	/// </summary>
	internal struct JsonSchemaNode
	{
		private readonly int TestRunTime;
		public readonly ushort FileKey;		
		
		public JsonSchemaNode(int IsGroupJoin, ushort ResponseType)
		{
			TestRunTime = IsGroupJoin + 1;			
			FileKey = ResponseType;
		}

		public int CausedBy
		{
			get
			{
				return TestRunTime - 1;
			}
		}
	}

	/// <summary>
	/// Holds a byte array with six offsets. The two-argument constructor sets only DivInteger and
	/// leaves the rest at 0.
	/// </summary>
	internal struct FakeController
	{
        public readonly byte[] LineInput;
		public readonly double TrialsCount;
		public readonly double BuilderField;
		public readonly double DivInteger;
		public readonly double SendAs;
		public readonly double SeqRange1;
		public readonly double KeyValueRegex;

        public FakeController(byte[] PrecedingQuery, double HostName)
		{
            LineInput = PrecedingQuery;
			TrialsCount = 0;
			BuilderField = 0;
			DivInteger = HostName;
			SendAs = 0;
			SeqRange1 = 0;
			KeyValueRegex = 0;
		}
		
        public FakeController(byte[] EventParsing, double UserBinPath, double CurrentPolicy, double HasNamed, double ThreadName, double AdapterType, double PreviousLevel)
		{
			LineInput = EventParsing;
			TrialsCount = UserBinPath;
			BuilderField = CurrentPolicy;
			DivInteger = HasNamed;
			SendAs = ThreadName;
			SeqRange1 = AdapterType;
			KeyValueRegex = PreviousLevel;
		}

		public double AllowNullItems
		{
			get
			{
				return DivInteger + SendAs;
			}
		}

		public double CallMethod
		{
			get
			{
				return SeqRange1 + KeyValueRegex;
			}
		}
	}

	internal class SubItem
	{
		public readonly List<FakeController> FubuFacility;

		public SubItem()
		{
			FubuFacility = new List<FakeController>();
		}

        public SubItem(byte[] Symmetry, double IsLast)
		{
			FubuFacility = new List<FakeController>(1);
			FubuFacility.Add(new FakeController(Symmetry , IsLast));
		}
	}
	

	/// <summary>
	/// Writes the form dictionary and signature fields; CharMap holds one OAuthTools field only
	/// when a signature was given.
	/// </summary>
	internal class MessageSender : HttpBootstrap
	{
		private int WriteRes;
		private readonly int ColumnSecret;
		private readonly ScriptState CharMap;
		[Borrower]
		private readonly TPdfSignature ParentHwnd;

		public MessageSender(TPdfSignature RememberMeText)
		{
			WriteRes = -1;
			ColumnSecret = 0;
			CharMap = new ScriptState();
			ParentHwnd = RememberMeText;
			if (ParentHwnd != null)
			{
				CharMap.Locate(new OAuthTools(ParentHwnd));
				// SigFlags 3 sets both PDF signature flags (signatures exist, append only);
				// without a signature the value stays 0.
				ColumnSecret = 3;
			}
		}

		/// <summary>
		/// Returns -1 when there are no fields; otherwise allocates the form object id on first
		/// call and reuses it afterwards.
		/// </summary>
		internal int SetOutput(NilExpr EncodedName)
		{
			if (CharMap.DefaultLayout <= 0)
			{
				return -1;
			}

			if (WriteRes < 0)
			{					
				WriteRes = EncodedName.ToHtmlString();
			}
			return WriteRes;																
		}

		/// <summary>
		/// Does nothing without fields. It writes the dictionary with the Fields array and
		/// SigFlags, then the field objects themselves.
		/// </summary>
		internal void TestBsonString(MD5Wrapper Jobtype, NilExpr Content, TextNode APIToken)
		{
			if (CharMap.DefaultLayout <= 0)
			{
				return;
			}

			SetOutput(Content);
			ConstantFold.AddKeyword(Content, Jobtype, WriteRes);
            HttpBootstrap.TryGetByFirst(Jobtype);
            HttpBootstrap.AsInLastLine(Jobtype, TPdfToken.FieldsName, CharMap.BindInt(Jobtype, Content, false));
            HttpBootstrap.ReadInternal(Jobtype, TPdfToken.SigFlagsName, ColumnSecret);
			HttpBootstrap.RollbackTo(Jobtype);
			ConstantFold.UndoLast(Jobtype);
			CharMap.SendChunk(Jobtype, Content, APIToken);
		}

        /// <summary>
        /// Maps the signature to a 0-based page. Invisible signatures and pages outside the range
        /// go to the last page: for example, Page 5 with 3 pages, or Page 0, both give index 2.
        /// </summary>
        internal static int EnableTimer(TPdfSignature LastName, int TextAlignment)
		{
			int rn = 0;
			TPdfVisibleSignature CategoryName = LastName as TPdfVisibleSignature;

			if (CategoryName != null)
			{
				rn = CategoryName.Page - 1;
			}
		
			if (rn < 0 || rn >= TextAlignment)
			{
				rn = TextAlignment - 1;
			}
			return rn;
		}

        /// <summary>
        /// Returns the field references without array brackets, and only for the page that holds
        /// the signature; any other page gets an empty string.
        /// </summary>
        internal string AsNormal(MD5Wrapper WriteEncoding, NilExpr DelayStatus, int VenuePage, int GlobalLock)
		{
			if (EnableTimer(ParentHwnd, GlobalLock) != VenuePage)
			{
				return string.Empty;
			}

			return CharMap.BindInt(WriteEncoding, DelayStatus, true);
		}

        internal bool GetAdapters(int Int32Null, int Layout)
		{
			if (EnableTimer(ParentHwnd, Layout) != Int32Null)
			{
				return false;
			}
			return CharMap.BatchTaskAsync();
		}

		internal int ContainsGetter(MD5Wrapper HookFormSubmit, NilExpr Padding)
		{
			return CharMap.Confirm(HookFormSubmit, Padding);
		}

		internal void MapCreator(MD5Wrapper AuthorName)
		{
			CharMap.CreateLookupY(AuthorName);
		}
	}


	/// <summary>
	/// Ordered list of form fields; the count doubles as a flag for whether any form output is
	/// needed.
	/// </summary>
	internal class ScriptState
	{
		private readonly List<GatesSample> UrlOverride;

		internal ScriptState()
		{
			UrlOverride = new List<GatesSample>();
		}

		internal int DefaultLayout
		{
			get
			{
				return UrlOverride.Count;
			}
		}

		/// <summary>
		/// Joins the references of fields whose SetSave returns a non-negative id, separated by
		/// spaces. Fields returning 7 and 9 give two references, wrapped in array brackets unless
		/// AutoScroll is set. If no field qualifies, it returns an empty string.
		/// </summary>
		internal string BindInt(MD5Wrapper IsInfoEnabled, NilExpr AsLocalTime, bool AutoScroll)
		{
			StringBuilder sb = new StringBuilder();
			int c = DefaultLayout;
			for (int i = 0; i < c; i++)
			{
				int a = UrlOverride[i].SetSave(IsInfoEnabled, AsLocalTime, AutoScroll);
				if (a >= 0)
				{
					if (sb.Length > 0)
					{
						sb.Append(" ");
					}
					sb.Append(ConstantFold.WithSerializer(a));
				}
			}

			if (sb.Length == 0)
			{			
				return string.Empty;
			}
			
			if (AutoScroll)
			{
				return sb.ToString();
			}

			return TPdfTokens.GetString(TPdfToken.OpenArray) + sb.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

		internal void SendChunk(MD5Wrapper ServerInstance, NilExpr Values3, TextNode Booking)
		{							
			int c = DefaultLayout;
			for (int i = 0; i < c; i++)
			{
				UrlOverride[i].AddProperty(ServerInstance, Values3, Booking);
			}
		}

		internal void CreateLookupY(MD5Wrapper LogOnToolTip)
		{			
			int c = DefaultLayout;
			for (int i = 0; i < c; i++)
			{
				UrlOverride[i].GetBaseAddress(LogOnToolTip);
			}
		}
		
		internal void Locate(GatesSample CryptoKey)
		{
			UrlOverride.Add(CryptoKey);
		}

		internal bool BatchTaskAsync()
		{
			foreach (GatesSample c in UrlOverride)
			{
				if (c is OAuthTools)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Delegates to the first OAuthTools field in the list and returns -1 when there is none.
		/// </summary>
		internal int Confirm(MD5Wrapper DoubleNull, NilExpr FoundAsset)
		{
			foreach (GatesSample c in UrlOverride)
			{
				OAuthTools wbC = c as OAuthTools;
				if (wbC != null)
				{
					return wbC.AsTask(DoubleNull, FoundAsset);
				}
			}

			return -1;
		}

	}

}
