/*
 * Base for a font written into a PDF: it holds the name, style, resource number and a link to a
 * fallback font. Its static ReadInt16 chooses which concrete font to build from the mapping,
 * embedding, subsetting and license options. GetModeMessage writes the resource name and takes an
 * object number. While drawing, TestStringCtor writes the font-selection command and skips it when
 * font and size are unchanged. When style changes are requested, SkipShouldSkip switches the text
 * rendering mode for bold and queues a skewed text matrix for italic, which the next MakeCamelCase
 * call writes instead of a plain relative move.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class IndexedColumn
	{

		protected int ConsoleInName;
		protected string DynamicResult;
		protected TUIFontStyle FNaked;
		protected bool Internal;

		[WeakRef]
		[Borrower]
		protected IndexedColumn Field100;
		[Borrower]
		protected LATextReader FireCount;
        /// <summary>
        /// Set by TestStringCtor once the font has been selected in page content.
        /// </summary>
        internal bool InvokeBuilder;
        protected int RootLocations;
        protected TPdfType OnlyNancy;
		#region Abstract Methods

		internal abstract UpdateQuery WithGeolocator(BulkUpdater Asserts, int IsInDesignTime, int CompileUnits, bool ErrorText);

		public abstract IndexedColumn GetUsername(int SkillEvents, int SignReturnTo);

		public abstract double StartSSH(BulkUpdater OptionValues, bool Encodings, int DeviceId, int FieldDirection);

		public abstract double SourceType();

		public abstract double Enumerable();

		public abstract double SetCausedBy();

		public abstract double ReadMaxKey();

		public abstract double GetCaretLine();

		public abstract double IsCompatible();

		public abstract double Breakpoint();

		public abstract void VisitScalar(BaseSource Trashcan, AnyActionMatch Signum);

		#endregion

		public string FailCounter
		{
			get
			{
				return DynamicResult;
			}
		}

		protected abstract TUIFontStyle Formats {get;}

		private static bool Member(string CreationTime)
		{
			CreationTime = CreationTime.Replace(" ", string.Empty);

			return	string.Equals(CreationTime, TPdfTokens.GetString(TPdfToken.StHelvetica),				StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CreationTime, TPdfTokens.GetString(TPdfToken.StTimes),						StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CreationTime, TPdfTokens.GetString(TPdfToken.StArial),						StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CreationTime, TPdfTokens.GetString(TPdfToken.StCourier),						StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CreationTime, TPdfTokens.GetString(TPdfToken.StCourierNew),					StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CreationTime, TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif),			StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CreationTime, TPdfTokens.GetString(TPdfToken.StMicrosoftSerif),				StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CreationTime, TPdfTokens.GetString(TPdfToken.StTimesNewRoman),				StringComparison.OrdinalIgnoreCase);	
		}

		/// <summary>
		/// Levels above 0 are fetched from FireCount on every call and are not cached. Level 0 is
		/// fetched once into Field100 and passed to AtomHat1 on each call. Without FireCount, level
		/// 0 returns whatever Field100 already holds.
		/// </summary>
		protected IndexedColumn SerializeStack(int IsShutdown)
		{
			if (IsShutdown > 0)
				return FireCount != null ? FireCount.EnumWindows(IsShutdown, FNaked, Internal) : null;

			if (FireCount != null) Field100 ??= FireCount.EnumWindows(IsShutdown, FNaked, Internal);

			if (FireCount != null && Field100 != null)
				FireCount.AtomHat1(Field100);
			return Field100;
		}

        /// <summary>
        /// Gives the style word for the faux style trace; for example, bold with italic gives
        /// BoldItalic and no flags gives Regular.
        /// </summary>
        private static string Minimum(TUIFontStyle UserName)
        {
            if ((UserName & TUIFontStyle.Bold) != 0)
            {
                if ((UserName & TUIFontStyle.Italic) != 0)
                    return "BoldItalic";
                else
                    return "Bold";
            }
            else if ((UserName & TUIFontStyle.Italic) != 0)
                return "Italic";

            return "Regular";

        }

		internal static IndexedColumn ReadInt16(TFontMapping IsSingleton, TUIFont SpaceId, bool TargetKeyword, int PurgingStorage, TFontEmbed IsBsonMaxKey, TFontSubset ReadSymbols, bool CommandType, bool ScrollOffset, TPdfType Extension, HtmlResponse CodeString, SourceFlags SenderFactory, LATextReader BirthDay, AttrManyRegSym GenderEnum)
		{
			// Replacement is only possible for pdf14 output when TargetKeyword is false.
			// ReplaceAllFonts replaces every font, while ReplaceStandardFonts replaces only names
			// that Member matches.
			if ((Extension == TPdfType.pdf14) && !TargetKeyword)
				if (IsSingleton == TFontMapping.ReplaceAllFonts || (IsSingleton == TFontMapping.ReplaceStandardFonts && Member(SpaceId.Name)))
					return new CV_fldattr(SpaceId, PurgingStorage, ScrollOffset, BirthDay);


			TUIFontStyle Naked;
			// Naked receives a style from AppendCount. A nonzero value is traced as a faux bold or
			// italic error and is passed to the new font, where it becomes its Formats style.
			GrantType Rec = SenderFactory.AppendCount(SpaceId, CodeString, ReadSymbols == TFontSubset.Subset, Extension, out Naked);
            if (Naked != 0 && FlexCelTrace.HasListeners)
                FlexCelTrace.Write(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, SpaceId.Name, Minimum(Naked)), SpaceId.Name, Naked));

			// this condition avoids calls to backends and others if not needed (improves performance).
			if (!TargetKeyword && !Rec.BarWaiter.SafeGetValue())
			{
				// Embedding starts from the Embed option or MatchThis. It may be changed by the
				// event handler when MakeRegion is true, and it is forced on for any output other
				// than pdf14.
				bool embed = (IsBsonMaxKey == TFontEmbed.Embed || Rec.BarWaiter.MatchThis(IsBsonMaxKey) );

				if (CodeString.MakeRegion())
				{
					FontEmbedEventArgs f = new FontEmbedEventArgs(SpaceId, embed);
					CodeString.GetThread(f);
					embed = f.Embed;
				}

				if (Extension != TPdfType.pdf14)
                    embed = true;

                bool HasFixup = false;
                // The license check only runs when embedding. A Replace result makes ReadInt16
                // call itself with the font from ParseInt32, keeping the requested size and style.
                if (embed)
					ParseIf(Rec.BarWaiter, Rec.RepoHookWrite, SpaceId.Name, GenderEnum.PairRegex, out HasFixup);

                if (HasFixup)
                    return ReadInt16(IsSingleton, TUIFont.Create(GenderEnum.ParseInt32(), SpaceId.SizeInPoints, SpaceId.Style), TargetKeyword, PurgingStorage, IsBsonMaxKey, ReadSymbols, CommandType, ScrollOffset, Extension, CodeString, SenderFactory, BirthDay, AttrManyRegSym.GetCursorPos());
                else
					return new FakeWriterNode(SpaceId, PurgingStorage, embed, ReadSymbols, CommandType, ScrollOffset, Rec, Naked, BirthDay);
			}

			// This path always runs the license check, here with Extension as the output type,
			// before building a GridFileStream.
			ParseIf(Rec.BarWaiter, Extension, SpaceId.Name, GenderEnum.PairRegex, out bool ReplaceWasCalled);

            if (ReplaceWasCalled)
                return ReadInt16(IsSingleton, TUIFont.Create(GenderEnum.ParseInt32(), SpaceId.SizeInPoints, SpaceId.Style), TargetKeyword, PurgingStorage, IsBsonMaxKey, ReadSymbols, CommandType, ScrollOffset, Extension, CodeString, SenderFactory, BirthDay, AttrManyRegSym.GetCursorPos());
            else
				return new GridFileStream(SpaceId, PurgingStorage, ReadSymbols, CommandType, ScrollOffset, Rec, Naked, BirthDay);
		}

		private static void ParseIf(DerivedNew EnergyOffset, TPdfType PendingInvite, string ProxyUrl, TUnlicensedFontAction Answers, out bool DatabaseReset)
		{
			DatabaseReset = false;
			if (!EnergyOffset.CommandFill)
				return;

			// When CommandFill is false, DatabaseReset stays false. Replace sets it true and
			// traces. Ignore only traces for pdf14 output and throws otherwise. Error and any
			// other value throw.
			switch (Answers)
			{
				case TUnlicensedFontAction.Replace:
                    DatabaseReset = true;
                    if (FlexCelTrace.HasListeners)
                        FlexCelTrace.Write(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, ProxyUrl), ProxyUrl));
                    break;
				case TUnlicensedFontAction.Ignore:
                    if (PendingInvite == TPdfType.pdf14)
                    {
                        if (FlexCelTrace.HasListeners)
                            FlexCelTrace.Write(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, ProxyUrl), ProxyUrl));
                        break;
                    }
                    FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, ProxyUrl);
                    break;
				case TUnlicensedFontAction.Error:
				default:
					FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, ProxyUrl);
					break;
			}
		}

		protected IndexedColumn(TUIFont RequestedUrl, int DBUserName, bool IsHideBySig, LATextReader IntoKeyword)
		{
			DynamicResult = RequestedUrl.Name;
			Internal = IsHideBySig;
			FNaked = RequestedUrl.Style;
			FireCount = IntoKeyword;
			ConsoleInName = DBUserName;
			InvokeBuilder = false;
		}

		/// <summary>
		/// Writes the resource name as FontPrefix plus ConsoleInName and a space, e.g. number 3
		/// ends in "3 ". RootLocations is taken on the first call only and reused afterwards.
		/// </summary>
		public virtual void GetModeMessage(BaseSource CustomProperty, AnyActionMatch MemberProvider)
		{
			CustomProperty.SetStartMode(TPdfTokens.GetString(TPdfToken.FontPrefix) + ConsoleInName.ToString(CultureInfo.InvariantCulture) + " ");

            if (RootLocations <= 0)
                RootLocations = MemberProvider.PeekUpperChar();
            TagController.AsReadCommand(CustomProperty, RootLocations);
		}

		/// <summary>
		/// TheCookie stays -1 and nothing is written when the command equals LoginCommand.
		/// Otherwise the command is written and stored as the new LoginCommand, and style changes
		/// are applied only when MD5Checksum is true.
		/// </summary>
		public void TestStringCtor(BaseSource CuisinesGerman, double DefaultRadius2, ref MongoMinKey LoginCommand, bool MD5Checksum, out double TheCookie)
		{
			InvokeBuilder = true;
			TheCookie = -1;

			string ItemData = TPdfTokens.GetString(TPdfToken.FontPrefix) + ConsoleInName.ToString(CultureInfo.InvariantCulture) + " " + PairingHeap.Conditions(DefaultRadius2) + " " + TPdfTokens.GetString(TPdfToken.CommandFont);
            
            MongoMinKey NewFont = new MongoMinKey(ItemData, Formats, DefaultRadius2);
			if (LoginCommand == NewFont)
				return;
			
			CuisinesGerman.SetProcedures(NewFont.Margin);

			if (MD5Checksum)
				SkipShouldSkip(CuisinesGerman, LoginCommand, NewFont, out TheCookie);

            LoginCommand = NewFont;
        }

		private void SkipShouldSkip(BaseSource MinimumValue, MongoMinKey Deletions, MongoMinKey WriteWindow, out double PositionMode)
		{
			// NewItalic and PrevItalic hold the Bold flag of the new and the previous font.
			bool NewItalic = (WriteWindow.RequestUri & TUIFontStyle.Bold) != 0;
			bool PrevItalic = (Deletions.RequestUri & TUIFontStyle.Bold) != 0;

			if (NewItalic)
			{
				// Rendering mode 2 is written when bold starts or the size changes, and
				// PositionMode becomes size/35, e.g. 14 gives 0.4. Leaving bold writes mode 0 and
				// returns 0. In every other case -1 is returned.
				if (!PrevItalic || Deletions.DiskFull != WriteWindow.DiskFull)
				{
                    MinimumValue.SetStartMode("2 ");
					MinimumValue.SetStartMode(TPdfTokens.GetString(TPdfToken.CommandTextRendering));
					MinimumValue.SetStartMode(" ");
                    PositionMode = WriteWindow.DiskFull/35d;
				}
				else
					PositionMode = -1;
			}
			else if (PrevItalic)
			{
                MinimumValue.SetStartMode("0 ");
				MinimumValue.SetStartMode(TPdfTokens.GetString(TPdfToken.CommandTextRendering));
				MinimumValue.SetStartMode(" ");
				PositionMode = 0;
			}
			else
				PositionMode = -1;

            Pixels = (WriteWindow.RequestUri & TUIFontStyle.Italic) != 0;
            // When the style's bit value 2 differs between the two fonts, a text matrix is queued:
            // ArithmeticMask if the new font is italic, MinRadix if not. Scheduled means nothing
            // is pending.
            if ((((int)WriteWindow.RequestUri) & 2) != (((int)Deletions.RequestUri) & 2))
			{
                if (Pixels)
                    Immediatev1 = BrushSorter.ArithmeticMask;
                else
                    Immediatev1 = BrushSorter.MinRadix;
			}
			else
                Immediatev1 = BrushSorter.Scheduled;
		}

        /// <summary>
        /// Horizontal skew used for the italic text matrix.
        /// </summary>
        private const double Clustered = 0.3;

        public void MakeCamelCase(BaseSource Descendents, double Millisecond, double Layout, double IsPrivate, double StartPoint)
        {
			double xOffset;
            // A queued matrix is written in full as [1 0 skew 1 x y], with skew 0.3 for italic and
            // 0 otherwise, and the queue is cleared.
            switch (Immediatev1)
            {
                case BrushSorter.MinRadix:
                case BrushSorter.ArithmeticMask:
                    Descendents.SetStartMode(PairingHeap.ParseUndefined(ReadEndArray(Millisecond, Layout, Immediatev1 == BrushSorter.ArithmeticMask), false));
                    Descendents.SetProcedures(" " + TPdfTokens.GetString(TPdfToken.CommandTextMatrix));
                    Immediatev1 = BrushSorter.Scheduled;
                    break;
                default:
                    // The relative move is made in text space, so under a 0.3 skew a vertical step
                    // dy also shifts x by 0.3*dy. Subtracting that keeps x in place, e.g. dy 10
                    // gives xOffset -3.
                    xOffset = Pixels? -Clustered * (Layout-StartPoint): 0;
                    Descendents.SetProcedures(PairingHeap.Conditions(Millisecond - IsPrivate + xOffset) + " " + PairingHeap.Conditions(Layout - StartPoint) + " " + TPdfTokens.GetString(TPdfToken.CommandTextMove));
                    break;
            }

            //Td resets the matrix data
		}
		private double[] ReadEndArray(double AutoPostBack, double AutoSort, bool Stepper)
        {
            double xSkew = Stepper ? Clustered : 0;
            return new double[] { 1, 0, xSkew, 1, AutoPostBack, AutoSort };
        }
        private bool Pixels;
        private BrushSorter Immediatev1;

		public bool Forename
		{
			get {return (FNaked & TUIFontStyle.Italic) != 0;}
		}

		public bool AppDomainID
		{
			get {return (FNaked & TUIFontStyle.Bold) != 0;}
		}

		/// <summary>
		/// True while a matrix queued by SkipShouldSkip has not yet been written by MakeCamelCase.
		/// </summary>
		public bool RemoveHead()
		{
			return Immediatev1 != BrushSorter.Scheduled;
		}
	}
}
