/*
 * Describes one PDF font resource: its name, requested style, the index used in its resource name,
 * and a shared CommandB that creates related font objects. The static ReadFloat picks the concrete
 * subclass. It returns QueryClause for standard or force-replaced fonts when Encoding is zero and
 * Comparable is false. It returns Detail when Comparable or HostGroup.Modulo.IntFromYaml() is
 * true, and SYMTYPE otherwise. When the license check asks for replacement, it retries recursively
 * with a substitute font. During text output, BlobEquals writes a font selection only when the
 * font state changes and records pending bold and italic changes, which IncrementTest then applies
 * when it positions the next text, so BlobEquals must run first.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class CObjectId
	{
		/// <summary>
		/// Index written after the font prefix in every resource name this object emits, taken from
		/// TagSeqNum in the constructor.
		/// </summary>
		protected int Documents;
		/// <summary>
		/// Font name, exposed unchanged through IsBsonSymbol.
		/// </summary>
		protected string OauthVersion;
        /// <summary>
        /// Requested style, passed on to RatioRE.SaveSettings and tested by Formats and ShowHelp.
        /// </summary>
        protected FlexCel.Core.TUIFontStyle SavedLocation;
		protected bool Parameters;

		/// <summary>
		/// Cached result of IsUniqueName for a LoginCommand of zero or less; it is created at most
		/// once while RatioRE is non-null.
		/// </summary>
		[FlexCel.Core.OneExtension]
		[FlexCel.Core.Borrower]
		protected CObjectId PhoneNumber; 

		/// <summary>
		/// May be null; IsUniqueName checks it before each use and then returns null instead of
		/// creating an object.
		/// </summary>
		[FlexCel.Core.Borrower]
		protected CommandB RatioRE;

		/// <summary>
		/// Object number assigned lazily by CtorGoodUri; zero or less means none has been taken
		/// yet.
		/// </summary>
		protected int OrderSeats;
		protected TPdfType FnDo15;

		/// <summary>
		/// Stays false until BlobEquals first runs, and it is set even when BlobEquals writes
		/// nothing.
		/// </summary>
		internal bool MappingOrder;

		/// <summary>
		/// Returns true if the name, ignoring spaces and case, is one of the standard fonts.
		/// </summary>
		private static bool IsStandardFont(string PictureUrl)
		{
			// Spaces are stripped from the input only, so a match is possible only against tokens
			// that themselves contain no spaces; case is ignored.
			PictureUrl = PictureUrl.Replace(" ", string.Empty);
			return string.Equals(PictureUrl, TPdfTokens.GetString(TPdfToken.StHelvetica), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(PictureUrl, TPdfTokens.GetString(TPdfToken.StTimes), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(PictureUrl, TPdfTokens.GetString(TPdfToken.StArial), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(PictureUrl, TPdfTokens.GetString(TPdfToken.StCourier), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(PictureUrl, TPdfTokens.GetString(TPdfToken.StCourierNew), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(PictureUrl, TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(PictureUrl, TPdfTokens.GetString(TPdfToken.StMicrosoftSerif), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(PictureUrl, TPdfTokens.GetString(TPdfToken.StTimesNewRoman), StringComparison.OrdinalIgnoreCase);
		}
		
		protected CObjectId(FlexCel.Core.TUIFont InsertText, int TagSeqNum, bool DuringCleanup, CommandB InteractivityStatus)
		{
            OauthVersion = InsertText.Name;
			Parameters = DuringCleanup;			
            SavedLocation = InsertText.Style;
			RatioRE = InteractivityStatus;
			
			Documents = TagSeqNum;

			MappingOrder = false;
		}

		#region Basic Text methods
		/// <summary>
		/// Writes the prefix plus index plus a space, then takes an object number from
		/// Img.BrokenMethod on the first call only, so repeated calls pass the same number to
		/// HeapBuffer.GetErrors.
		/// </summary>
		public virtual void CtorGoodUri(OptionType Code, CV_Line_Flags Img)
		{			
			HostControl.EncodeTypeName(Code, TPdfTokens.GetString(TPdfToken.FontPrefix) + Documents.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
			
			if (OrderSeats <= 0) OrderSeats = Img.BrokenMethod();
			HeapBuffer.GetErrors(Code, OrderSeats);
		}

		internal abstract PutUserData CreateStore(CheckboxAuto WalledCityTags, int RanOutOfMemoryCount, int PropogateZero, bool MorebwoosData);
		
		public string IsBsonSymbol
		{
			get { return OauthVersion; }
		}

		/// <summary>
		/// A positive LoginCommand returns a fresh SaveSettings result on every call, with no
		/// caching. Zero or less reuses the cached PhoneNumber and passes it to RatioRE.TestClass
		/// on each call.
		/// </summary>
		protected CObjectId IsUniqueName(int LoginCommand)
		{			
			if (LoginCommand > 0) return RatioRE != null ? RatioRE.SaveSettings(LoginCommand, SavedLocation, Parameters) : null;			
			if (PhoneNumber == null && RatioRE != null) PhoneNumber = RatioRE.SaveSettings(LoginCommand, SavedLocation, Parameters);

			if (RatioRE != null && PhoneNumber != null) RatioRE.TestClass(PhoneNumber);
            
            return PhoneNumber;
		}

		/// <summary>
		/// For example, with Documents 3 and size 12, the string is the font prefix, "3 ",
		/// QueryStructure(12), a space and the font command. HValue stays -1 unless
		/// WriteStyleChange sets it.
		/// </summary>
		public void BlobEquals(OptionType Code, double EmphasisMark , ref CV_PROCFLAGS PreviousFont, bool Change, out double HValue)
		{
			MappingOrder = true;

			HValue = -1d;
			string FontString = TPdfTokens.GetString(TPdfToken.FontPrefix) + Documents.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + ServiceBuilder.QueryStructure(EmphasisMark) + " " + TPdfTokens.GetString(TPdfToken.CommandFont);

			CV_PROCFLAGS NewFont = new CV_PROCFLAGS(FontString, ObjectName, EmphasisMark);

			// When the new state equals the previous one, nothing is written and PreviousFont and
			// the pending style state are left untouched.
			if(PreviousFont == NewFont) return;

			HostControl.ReadToken(Code, NewFont.PostDecrement);
			// With Change false the font switches, but ItalicFont and PendingMatrix keep their old
			// values, so IncrementTest uses stale italic state.
			if (Change) WriteStyleChange(Code, PreviousFont, NewFont, ref HValue);
			PreviousFont = NewFont;
		}

		protected abstract FlexCel.Core.TUIFontStyle ObjectName {get;}

		/// <summary>
		/// Bold is tested first, so Bold|Italic gives "BoldItalic"; the result only fills the
		/// faux-style warning text.
		/// </summary>
		private static string StyleName(FlexCel.Core.TUIFontStyle Style)
		{
			if ((Style & FlexCel.Core.TUIFontStyle.Bold) != 0)
			{
				if ((Style & FlexCel.Core.TUIFontStyle.Italic) != 0)
					return "BoldItalic";

				return "Bold";
			}

			if ((Style & FlexCel.Core.TUIFontStyle.Italic) != 0)
				return "Italic";

			return "Regular";
		}

        internal static CObjectId ReadFloat(TFontMapping Minuend, FlexCel.Core.TUIFont Transforms, bool Comparable, int DestCell, TFontEmbed XPosComplete, TFontSubset AddToHistory, bool Environment, bool TechnicalState, TPdfType Encoding, FeedPage Preview, XshdSpan Selection, CommandB NameFromShared, TextCodec FilterParams)
        {
            FontEmbedEventArgs arg;

            // Standard-font replacement is considered only when no PDF type is requested and
            // Comparable is false.
            if (Encoding == 0 && !Comparable)
            {
                if (Minuend == TFontMapping.ReplaceAllFonts || (Minuend == 0 && IsStandardFont(Transforms.Name)))
                {
                    return new QueryClause(Transforms, DestCell, TechnicalState, NameFromShared);
                }
            }

            FlexCel.Core.TUIFontStyle FauxStyle;
            // Selection returns the cached SpecialPath for this font data and subset mode;
            // FauxStyle receives the requested styles the font data lacks.
            SpecialPath HostGroup = Selection.TestTwoInt64s(Transforms, Preview, AddToHistory == TFontSubset.Subset, Encoding, out FauxStyle);
            
            if (FauxStyle != 0
                && FlexCelTrace.IsLeaf)
            {
				FlexCelTrace.SetCursor(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, Transforms.Name, StyleName(FauxStyle)), Transforms.Name, FauxStyle));
            }

            bool NoExistance;
            // Here the license check gets Encoding as the PDF type, while the embedding path below
            // passes HostGroup.DispatchFn.
            if (Comparable || HostGroup.Modulo.IntFromYaml())
            {
                CheckLicense(HostGroup.Modulo, Encoding, Transforms.Name, FilterParams.LogFile, out NoExistance);

				if (NoExistance)
                {
                    // Retries the whole selection with a substitute font built from
                    // FilterParams.BuildRoute(), the same size and style, and
                    // TextCodec.TestPoint2D() as the new FilterParams.
                    return ReadFloat(Minuend, FlexCel.Core.TUIFont.Create(FilterParams.BuildRoute(), Transforms.SizeInPoints, Transforms.Style), Comparable, DestCell, XPosComplete, AddToHistory, Environment, TechnicalState, Encoding, Preview, Selection, NameFromShared, TextCodec.TestPoint2D());
                }

				return new Detail(Transforms, DestCell, AddToHistory, Environment, TechnicalState, HostGroup, FauxStyle, NameFromShared);
            }

            // Embedding starts true for TFontEmbed.Embed or when the font data's GetObjectType
            // allows it for the given mode.
            bool ShouldEmbed = XPosComplete == TFontEmbed.Embed || HostGroup.Modulo.GetObjectType(XPosComplete);
			
            // An event handler, when present, may override the decision.
            if (Preview.AddWhitespace())
            {
                arg = new FontEmbedEventArgs(Transforms, ShouldEmbed);
                Preview.IndentLines(arg);
                ShouldEmbed = arg.Embed;
            }

			// A non-zero Encoding forces embedding after the event runs, so a handler cannot
			// switch it off in that case.
			if (Encoding != 0)
			{
				ShouldEmbed = true;
			}

            // The license is checked only for fonts that will be embedded; unembedded fonts never
            // trigger replacement.
            NoExistance = false;
            if (ShouldEmbed)
            {
                CheckLicense(HostGroup.Modulo, HostGroup.DispatchFn, Transforms.Name, FilterParams.LogFile, out NoExistance);
            }

            if (NoExistance)
            {
                return ReadFloat(Minuend, FlexCel.Core.TUIFont.Create(FilterParams.BuildRoute(), Transforms.SizeInPoints, Transforms.Style), Comparable, DestCell, XPosComplete, AddToHistory, Environment, TechnicalState, Encoding, Preview, Selection, NameFromShared, TextCodec.TestPoint2D());
            }

            return new SYMTYPE(Transforms, DestCell, ShouldEmbed, AddToHistory, Environment, TechnicalState, HostGroup, FauxStyle, NameFromShared);
        }

        /// <summary>
        /// Replace stays false and nothing happens unless FontInfo.OAKLEY768 is true. Replace asks
        /// the caller to retry with a substitute and logs a warning. Ignore throws when PdfType is
        /// non-zero, else only warns and lets embedding go on. Error and any other value always
        /// throw.
        /// </summary>
        private static void CheckLicense(NLogXmlElement FontInfo, TPdfType PdfType, string FontName, TUnlicensedFontAction Action, out bool Replace)
        {
            Replace = false;
            if (!FontInfo.OAKLEY768) return;

            switch (Action)
            {
                case TUnlicensedFontAction.Replace:
                    Replace = true;
                    if (FlexCelTrace.IsLeaf)
                    {
						FlexCelTrace.SetCursor(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, FontName), FontName));
                    }
                    break;

                case TUnlicensedFontAction.Ignore:
                    if (PdfType != 0)
                    {
						FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, FontName);
                        break;
                    }
                    if (FlexCelTrace.IsLeaf)
                    {
						FlexCelTrace.SetCursor(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, FontName), FontName));
                    }
                    break;

                case TUnlicensedFontAction.Error:
                default:
					FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, FontName);
                    break;
            }
        }

        /// <summary>
        /// Bold is simulated with text rendering mode 2 and a width in Timeval; for example,
        /// InternalCorrId 14 gives 14/35 = 0.4. Mode 2 is written when bold starts or when a bold
        /// font changes InternalCorrId. Leaving bold writes mode 0 and sets Timeval to 0, and
        /// otherwise Timeval keeps the caller's value.
        /// </summary>
        private void WriteStyleChange(OptionType Code, CV_PROCFLAGS PreviousFont, CV_PROCFLAGS NewFont, ref double Timeval)
        {
            bool newBold = (NewFont.FrameReg & FlexCel.Core.TUIFontStyle.Bold) != 0;
            bool oldBold = (PreviousFont.FrameReg & FlexCel.Core.TUIFontStyle.Bold) != 0;

            if (newBold)
            {
                if (!oldBold || PreviousFont.InternalCorrId != NewFont.InternalCorrId) 
                {
                    HostControl.EncodeTypeName(Code, "2 ");
                    HostControl.EncodeTypeName(Code, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
                    HostControl.EncodeTypeName(Code, " ");
                    Timeval = NewFont.InternalCorrId / 35d;
                }
            }
            else 
            {
                if (oldBold) 
                {
                    HostControl.EncodeTypeName(Code, "0 ");
                    HostControl.EncodeTypeName(Code, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
                    HostControl.EncodeTypeName(Code, " ");
                    Timeval = 0;
                }
            }
            // ItalicFont always follows the new font, while PendingMatrix records only the
            // transition: italic switched on, switched off, or unchanged.
            ItalicFont = (NewFont.FrameReg & FlexCel.Core.TUIFontStyle.Italic) != 0;
			if (((NewFont.FrameReg & FlexCel.Core.TUIFontStyle.Italic) != (PreviousFont.FrameReg & FlexCel.Core.TUIFontStyle.Italic)))
			{
				PendingMatrix = ItalicFont ? OAuthElement.DarkGreen : OAuthElement.ReplyIndex;
			}
			else
			{
				PendingMatrix = OAuthElement.ColumnHandle;
			}
        }

		private bool ItalicFont;
		/// <summary>
		/// Shear applied by TextMatrix; IncrementTest repeats the same value literally when it
		/// moves text.
		/// </summary>
		private const double ItalicSkew = 0.3;
		private OAuthElement PendingMatrix;

		public bool Formats
		{
			get { return (SavedLocation & FlexCel.Core.TUIFontStyle.Italic) != 0; }
		}

		public bool ShowHelp
		{
			get { return (SavedLocation & FlexCel.Core.TUIFontStyle.Bold) != 0; }
		}
		/// <summary>
		/// Reports whether PendingMatrix differs from the enum's zero value.
		/// </summary>
		public bool TestAllNulls()
		{
			return PendingMatrix != 0;
		}

        /// <summary>
        /// A pending italic change writes a full text matrix at absolute position (IsExpr,
        /// TextWidth) and then clears the pending state. Otherwise it writes a relative move from
        /// (Xwidth, Ywidth), shifted for italics. For example, IsExpr 100, TextWidth 50, Xwidth 90,
        /// Ywidth 60 and italic give dy = -10, a shift of 3 and a move of "13 -10".
        /// </summary>
        public void IncrementTest(OptionType Code, double IsExpr, double TextWidth, double Xwidth, double Ywidth)
        {
            double Changed;
            switch (PendingMatrix)
            {
                case OAuthElement.DarkGreen:
                    HostControl.EncodeTypeName(Code, ServiceBuilder.GetWindowLong(TextMatrix(IsExpr, TextWidth, true), false));
                    HostControl.ReadToken(Code, " " + TPdfTokens.GetString(TPdfToken.CommandTextMatrix));
                    PendingMatrix = OAuthElement.ColumnHandle;
                    break;

                case OAuthElement.ReplyIndex:
                    HostControl.EncodeTypeName(Code, ServiceBuilder.GetWindowLong(TextMatrix(IsExpr, TextWidth, false), false));
                    HostControl.ReadToken(Code, " " + TPdfTokens.GetString(TPdfToken.CommandTextMatrix));
                    PendingMatrix = OAuthElement.ColumnHandle;
                    break;

                default:
                    Changed = ItalicFont ? -0.3 * (TextWidth - Ywidth) : 0;
                    HostControl.ReadToken(Code, ServiceBuilder.QueryStructure(IsExpr - Xwidth + Changed) + " " + ServiceBuilder.QueryStructure(TextWidth - Ywidth) + " " + TPdfTokens.GetString(TPdfToken.CommandTextMove));
                    break;
            }
        }

        /// <summary>
        /// Returns [1, 0, skew, 1, x, y], which slants glyphs by 0.3 units of x per unit of y when
        /// Skewed and is a plain translation otherwise.
        /// </summary>
        private double[] TextMatrix(double DequeueCount, double ExprClassName, bool Skewed)
        {
            double HudVal = Skewed? ItalicSkew: 0;
            return new double[] { 1, 0, HudVal, 1, DequeueCount, ExprClassName };
        }
		#endregion

        public abstract void BuildInQuery(OptionType CanBeSet, CV_Line_Flags Loci);

        public abstract CObjectId JumpLine1(int InQueryString, int Method);

        public abstract double AssertSet(CheckboxAuto CanonicalUrl, bool CurrentOS, int CreditText, int ManagedType);

        public abstract double KeywordCompare();

        public abstract double ColumnString();

        public abstract double WriteInt64();

        public abstract double ReadNull();

        public abstract double WithHeader();

        public abstract double EmitEpilogue();

        public abstract double GetAllCommits();

	}


}
