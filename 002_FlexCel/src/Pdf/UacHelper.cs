/*
 * Abstract base for the font objects used by the PDF writer, holding the name, style, resource
 * number and fallback source. SetBuiltinType is the factory. It returns a RotateZoomData for names
 * ReadToEnd recognizes, and otherwise a MongoIndex or an OrderExpired. Before choosing, it runs
 * the license check in GetLength and restarts with a replacement font when that check asks for
 * one. Instances write their resource name and font-selection text through TestWhereBIsB and
 * OnRowChanging, and CanBind supplies fallback objects for CreateAssetUrl.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{

	internal abstract class UacHelper
	{
		/// <summary>
		/// Resource number written after FontPrefix by both TestWhereBIsB and OnRowChanging.
		/// </summary>
		protected int ChildNodes;
		protected string RemoveHandler;
		protected TUIFontStyle Confidential;
		protected bool PassedCount;
		/// <summary>
		/// Object id for this font, allocated by TestWhereBIsB on first use while it is 0 or less.
		/// </summary>
		protected int FSharp;
		protected TPdfType DefaultUser;
		[Thoroughfare]
		protected UacHelper Generated;
		protected VenuesResponse DetailKey;
		/// <summary>
		/// Set by OnRowChanging, even when that method skips writing.
		/// </summary>
		internal bool SetMemberCall;

		public string ArrayRank
		{
			get {return RemoveHandler;}
		}

        /// <summary>
        /// Removes spaces, then makes a case-insensitive ordinal comparison against each
        /// standard-name token. A name that differs from a token only in spaces or letter case
        /// therefore still matches.
        /// </summary>
        private static bool ReadToEnd(string minimumLength)
        {
            minimumLength = minimumLength.Replace(" ", string.Empty);
            return string.Equals(minimumLength, ConfirmOrder.GetResolver(TPdfToken.StHelvetica), StringComparison.OrdinalIgnoreCase)
                || string.Equals(minimumLength, ConfirmOrder.GetResolver(TPdfToken.StTimes), StringComparison.OrdinalIgnoreCase)
                || string.Equals(minimumLength, ConfirmOrder.GetResolver(TPdfToken.StArial), StringComparison.OrdinalIgnoreCase)
                || string.Equals(minimumLength, ConfirmOrder.GetResolver(TPdfToken.StCourier), StringComparison.OrdinalIgnoreCase)
                || string.Equals(minimumLength, ConfirmOrder.GetResolver(TPdfToken.StCourierNew), StringComparison.OrdinalIgnoreCase)
                || string.Equals(minimumLength, ConfirmOrder.GetResolver(TPdfToken.StMicrosoftSansSerif), StringComparison.OrdinalIgnoreCase)
                || string.Equals(minimumLength, ConfirmOrder.GetResolver(TPdfToken.StMicrosoftSerif), StringComparison.OrdinalIgnoreCase)
                || string.Equals(minimumLength, ConfirmOrder.GetResolver(TPdfToken.StTimesNewRoman), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Levels above 0 are fetched from DetailKey on every call. Level 0 is created once into
        /// Generated and handed to ReleaseLease on each call. Without a DetailKey the result is
        /// null unless level 0 is already cached.
        /// </summary>
        protected UacHelper CanBind(int isCapped)
        {
            if (isCapped > 0)
            {
                return DetailKey != null ? DetailKey.ApplyWrappers(isCapped, Confidential, PassedCount) : null;
            }

            if (Generated == null && DetailKey != null)
            {
                Generated = DetailKey.ApplyWrappers(isCapped, Confidential, PassedCount);
            }

            if (DetailKey != null && Generated != null)
            {
                DetailKey.ReleaseLease(Generated);
            }

            return Generated;
        }

        /// <summary>
        /// Used only for the trace message. For example, Bold with Italic gives "BoldItalic".
        /// </summary>
        private static string AlterChain(TUIFontStyle ctorParams)
        {
            if ((ctorParams & TUIFontStyle.Bold) != 0)
            {
                if ((ctorParams & TUIFontStyle.Italic) != 0)
                {
                    return "BoldItalic";
                }
                return "Bold";
            }

            if ((ctorParams & TUIFontStyle.Italic) != 0)
            {
                return "Italic";
            }

            return "Regular";
        }


        /// <summary>
        /// Use this method to construct a UacHelper object.
        /// </summary>
        internal static UacHelper SetBuiltinType(TFontMapping FirstChild, TUIFont SwitchToken, bool Collation, int UrlCategory, TFontEmbed OnFound, TFontSubset Configurates, bool Values6, bool CanToggle,
																							TPdfType SourceLevel, Desaturate ShouldBeMapped, NilExpr ExitKindToken, VenuesResponse NotLike, RequestBase MaxStackSize) 
		{
            // The RotateZoomData shortcut applies only when SourceLevel is 0 and Collation is
            // false. It then needs either mapping set to ReplaceAllFonts, or mapping 0 with a name
            // that passes ReadToEnd.
            if (SourceLevel == 0 && !Collation)
            {
                if (FirstChild == TFontMapping.ReplaceAllFonts || (FirstChild == 0 && ReadToEnd(SwitchToken.Name)))
                {
                    return new RotateZoomData(SwitchToken, UrlCategory, CanToggle, NotLike);
                }
            }

			TUIFontStyle styleDiff;
			// styleDiff is passed on to the created object. When it is nonzero and tracing is
			// enabled, it is also reported as a faux bold or italic warning.
			DoNext context = ExitKindToken.ConvertTo(SwitchToken, ShouldBeMapped, Configurates == TFontSubset.Subset, SourceLevel, out styleDiff);

			if (styleDiff != 0 && FlexCelTrace.ChunksCount) 
				FlexCelTrace.NewLines2(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, SwitchToken.Name, AlterChain(styleDiff)), SwitchToken.Name, styleDiff));

			bool replaced;
			// In this branch the license check uses SourceLevel. A requested replacement restarts
			// the factory with the font from ToCommit, at the same size and style, and with
			// RequestBase.TransEnd() in place of MaxStackSize.
			if (Collation || context.Clauses.ErrorFormat())
			{
				GetLength(context.Clauses, SourceLevel, SwitchToken.Name, MaxStackSize.NavPage2, out replaced);

				if (replaced)
                    return SetBuiltinType(FirstChild, TUIFont.Create(MaxStackSize.ToCommit(), SwitchToken.SizeInPoints, SwitchToken.Style), Collation, UrlCategory, OnFound, Configurates, Values6, CanToggle, SourceLevel, ShouldBeMapped, ExitKindToken, NotLike, RequestBase.TransEnd());
				return new MongoIndex(SwitchToken, UrlCategory, Configurates, Values6, CanToggle, context, styleDiff, NotLike);
			}

			// Embedding starts from the Embed option or the mapper's GetLink answer. The event
			// handler may change it, and any nonzero SourceLevel forces it on. The license check
			// then runs only for embedded fonts.
			bool embed = OnFound == TFontEmbed.Embed || context.Clauses.GetLink(OnFound);

			bool fontEmbEve;
			if (ShouldBeMapped.GetGuidValue()) 
			{ 
				FontEmbedEventArgs e = new FontEmbedEventArgs(SwitchToken, embed);
				ShouldBeMapped.IsFullyTrusted(e);
				embed = e.Embed;
			}

			if (SourceLevel != 0) embed = true;

			fontEmbEve = false;
			if (embed) 
				GetLength(context.Clauses, context.QueryKeywords, SwitchToken.Name, MaxStackSize.NavPage2, out fontEmbEve);

			if (fontEmbEve)
                return SetBuiltinType(FirstChild, TUIFont.Create(MaxStackSize.ToCommit(), SwitchToken.SizeInPoints, SwitchToken.Style), Collation, UrlCategory, OnFound, Configurates, Values6, CanToggle, SourceLevel, ShouldBeMapped, ExitKindToken, NotLike, RequestBase.TransEnd());
			return new OrderExpired(SwitchToken, UrlCategory, embed, Configurates, Values6, CanToggle, context, styleDiff, NotLike);
		}

		/// <summary>
		/// Does nothing when UndoStack is false. Only the Replace action sets isBackground. Ignore
		/// just traces when the type is 0 and throws otherwise, and every other action throws.
		/// </summary>
		private static void GetLength(ManualMapper keyVals, TPdfType beginRegexType, string FSyncTrue, TUnlicensedFontAction macKey, out bool isBackground)
		{
			isBackground = false;
			if (!keyVals.UndoStack)
				return;

			switch (macKey)
			{
				case TUnlicensedFontAction.Replace:
					isBackground = true;
					if (FlexCelTrace.ChunksCount) FlexCelTrace.NewLines2(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, FSyncTrue), FSyncTrue));
					break;

				case TUnlicensedFontAction.Ignore:
					if (beginRegexType == 0)
					{
						if (FlexCelTrace.ChunksCount) FlexCelTrace.NewLines2(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, FSyncTrue), FSyncTrue));
						break;
					}
					FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, FSyncTrue);
					break;

				default:
					FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, FSyncTrue);
					break;
			}
		}

		protected UacHelper(TUIFont exploreResult, int extractId, bool calendarUri, VenuesResponse value2)
		{
			RemoveHandler = exploreResult.Name;
			PassedCount = calendarUri;
			Confidential = exploreResult.Style;
			DetailKey = value2;
			ChildNodes = extractId;
            SetMemberCall = false;
		}

		/// <summary>
		/// Writes the resource name followed by a reference to FSharp. The id is allocated on the
		/// first call, so repeated calls reuse it.
		/// </summary>
		public virtual void TestWhereBIsB(LazyInit LastDocument, CustomProfile1 Plugin)
		{
			VBLexer.TestSelectMany(LastDocument, ConfirmOrder.GetResolver(TPdfToken.FontPrefix) + ChildNodes.ToString(CultureInfo.InvariantCulture) + " ");
			if (FSharp <= 0) FSharp = Plugin.RouteResolver();
			SymWriter.GetLookupName(LastDocument, FSharp);
		}


        /// <summary>
        /// leaseStatus caches the last text emitted, and the operator is written only when the new
        /// text differs. For example, a second call with the same number and size writes nothing.
        /// SetMemberCall is set either way.
        /// </summary>
        public void OnRowChanging(LazyInit addAccessor, double isSparse, ref string leaseStatus)
        {
            SetMemberCall = true;
            string newName = ConfirmOrder.GetResolver(TPdfToken.FontPrefix) + ChildNodes.ToString(CultureInfo.InvariantCulture) + " " + SimpleAnchor.ProcessSend(isSparse) + " " + ConfirmOrder.GetResolver(TPdfToken.CommandFont);
            if (leaseStatus == newName)
                return;

            leaseStatus = newName;
            VBLexer.OnErrorMethod(addAccessor, newName);
        }

		/// <summary>
		/// TypeHandle and FindNextText test the Italic and Bold bits of the style taken from the
		/// font at construction.
		/// </summary>
		public bool TypeHandle
		{
			get {return (Confidential & TUIFontStyle.Italic) != 0;}
		}

		public bool FindNextText
		{
			get {return (Confidential & TUIFontStyle.Bold) != 0;}
		}

		internal abstract Bundle GetTimeAfter(Shorthand Methodk, int Dependency, int ParentAssembly, bool CssClass);

		public abstract UacHelper CreateAssetUrl(int ServerCount, int AssertUser);

		public abstract double Shutdown(Shorthand ResponseFlags, bool ReqTimedOut, int GrandParent, int StartMode);

		public abstract double SetIsUsed();

		public abstract double Rollback();

		public abstract double EscapeHtml();

		public abstract double AsQueryable();

		public abstract double StaticMembers();

		public abstract double Equals2();

		public abstract double MemberIsHidden();

		public abstract void TestOkMissing(LazyInit IsWrapper, CustomProfile1 WhenExpression);


	}
}
