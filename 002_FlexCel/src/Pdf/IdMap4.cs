/*
 * Abstract base for a font as it appears in a PDF. BuildAttempt is the factory that picks between
 * a replaced standard font (LambdaMethod), ScriptFixture and the TrueType BlockContext path, after
 * checking embedding licences. Instances write their "/F<id>" resource reference and emit
 * font-selection and text-positioning operators. They simulate bold with the text rendering mode,
 * and italics with a skewed text matrix or an offset. A pending state field links WriteToAsync to
 * EmitCleanup, so EmitCleanup must be called after WriteToAsync for each string. GetOverlap and
 * TypeForward3 walk a chain of fallback fonts supplied by a MemberAccess.
 */
using System;
using FlexCel.Core;

using System.Text;
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Contains information about a font embedded or referenced within a pdf file.
	/// </summary>
	internal abstract class IdMap4
	{
		/// <summary>
		/// Numeric id appended to the font prefix to form the resource name, e.g. 3 gives
		/// prefix+"3".
		/// </summary>
		protected int Credential;
		protected string UseProperties;
		protected TUIFontStyle InRemoval;
		protected bool NElectrons;
		/// <summary>
		/// Object number for this font's dictionary, reserved lazily by MakeArrayType; 0 means not
		/// yet reserved.
		/// </summary>
		protected int RootLocations;
		protected TPdfType Intent;
		/// <summary>
		/// Cached fallback font for position 0; later positions are not cached.
		/// </summary>
		[WeakRef][Borrower] protected IdMap4 DataScopeUris;
		[Borrower] protected MemberAccess TextBlock;
		/// <summary>
		/// Set once WriteToAsync has selected this font in some content stream.
		/// </summary>
		internal bool Photos;
		/// <summary>
		/// Pending italic transition recorded by CheckBoldMarkup and consumed by EmitCleanup;
		/// TestSender means none.
		/// </summary>
		private FileScanJob DropDown;
		private bool SecureToken;

		/// <summary>
		/// Font name for this font (TrueType Postscript, Type3, etc)
		/// </summary>
		public string Venues
		{
			get
			{
				return UseProperties;
			}
		}

		private static bool ReadControl(string CachedStates)
		{
			// Spaces are stripped before the case-insensitive match, so "Times New Roman" compares
			// as "TimesNewRoman".
			CachedStates = CachedStates.Replace(" ", string.Empty);
			return string.Equals(CachedStates, TPdfTokens.GetString(TPdfToken.StHelvetica), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CachedStates, TPdfTokens.GetString(TPdfToken.StTimes), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CachedStates, TPdfTokens.GetString(TPdfToken.StArial), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CachedStates, TPdfTokens.GetString(TPdfToken.StCourier), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CachedStates, TPdfTokens.GetString(TPdfToken.StCourierNew), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CachedStates, TPdfTokens.GetString(TPdfToken.StMicrosoftSansSerif), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CachedStates, TPdfTokens.GetString(TPdfToken.StMicrosoftSerif), StringComparison.OrdinalIgnoreCase) ||
				string.Equals(CachedStates, TPdfTokens.GetString(TPdfToken.StTimesNewRoman), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Returns a new font information object.
		/// </summary>
		/// <param name="font">The font the pdf will use.</param>
		/// <param name="fontId">FontId to identify the font in the pdf file.</param>
		/// <param name="subset">True if the font is subset</param>
		protected IdMap4(TUIFont font, int fontId, bool subset, MemberAccess fontData)
		{
			this.UseProperties = font.Name;
			this.NElectrons = subset;
			this.InRemoval = font.Style;
			this.TextBlock = fontData;
			this.Credential = fontId;
			Photos = false;
		}


		/// <summary>
		/// True if the font is italic
		/// </summary>
		public bool IsBoundary
		{
			get
			{
				return (this.InRemoval & TUIFontStyle.Italic) != 0;
			}
		}

		/// <summary>
		/// True if the font is bold
		/// </summary>
		public bool CanWrite
		{
			get
			{
				return (this.InRemoval & TUIFontStyle.Bold) != 0;
			}
		}

		internal static IdMap4 BuildAttempt(TFontMapping keepWindows, TUIFont idList, bool IsTitleReady, int codepage, TFontEmbed connectExceptionCode,
			TFontSubset CaughtException, bool DbmClone, bool collidable, TPdfType palettePath, ChildClass UserGroup, Redirectable fontLibrary, MemberAccess data, SiblingType xmlText)
		{
			// Replacement by a standard font happens only for system fonts when IsTitleReady is
			// false. ReplaceAllFonts covers every name; ReplaceStandardFonts covers only the names
			// accepted by ReadControl.
			if (palettePath == TPdfType.SystemFont  && !IsTitleReady)
			{
				if (keepWindows == TFontMapping.ReplaceAllFonts || (keepWindows == TFontMapping.ReplaceStandardFonts && ReadControl(idList.Name)))
					return new LambdaMethod(idList, codepage, collidable, data);
			}

			TUIFontStyle NewRoll;
			// NewRoll receives the style that must be simulated because the resolved font lacks
			// it; anything but Regular is only reported through the trace.
			ParentSource formatExpression = fontLibrary.TestOut(idList, UserGroup, CaughtException == TFontSubset.Subset, palettePath, out NewRoll);
			if (NewRoll != TUIFontStyle.Regular && FlexCelTrace.HasListeners)
			{
				FlexCelTrace.Write(new TPdfFauxBoldOrItalicsError(FlxMessages.GetString(FlxErr.ErrFauxBoldOrItalic, idList.Name, DoLoadList(NewRoll)), idList.Name, NewRoll));
			}


			bool mustBeSubset;
			// This branch uses the font's own TPdfType (palettePath) for the licence check,
			// whereas the later path passes formatExpression.MaxCount.
			if (IsTitleReady || formatExpression.MappedStrings.ConvertToULong())
			{
				ShouldFlatten(formatExpression.MappedStrings, palettePath, idList.Name, xmlText.SnapshotHeader, out mustBeSubset);

				// When the licence demands replacement, the whole selection restarts with the font
				// named by xmlText.ReadInput(), keeping size and style, and with
				// SiblingType.DeleteToken() as the new options.
				if (mustBeSubset)
					return BuildAttempt(keepWindows, TUIFont.Create(xmlText.ReadInput(), idList.SizeInPoints, idList.Style), IsTitleReady, codepage, connectExceptionCode, CaughtException, DbmClone, collidable, palettePath, UserGroup, fontLibrary, data, SiblingType.DeleteToken());

				return new ScriptFixture(idList, codepage, CaughtException, DbmClone, collidable, formatExpression, NewRoll, data);
			}

			// Embedding starts from the requested mode or from what the font data's EndFile
			// decides for that mode; a listener on UserGroup can then override it through the
			// event args.
			bool embed = connectExceptionCode == TFontEmbed.Embed || formatExpression.MappedStrings.EndFile(connectExceptionCode);
			if (UserGroup.TestOrNull())
			{
				FontEmbedEventArgs e = new FontEmbedEventArgs(idList, embed);
				UserGroup.AddFieldLayout(e);
				embed = e.Embed;
			}

			// Any type other than SystemFont is always embedded, whatever the event handler chose.
			if (palettePath != TPdfType.SystemFont)
				embed = true;

			// The licence is checked only for fonts that will be embedded; referenced fonts skip
			// the check.
			mustBeSubset = false;
			if (embed)
			{
				ShouldFlatten(formatExpression.MappedStrings, formatExpression.MaxCount, idList.Name, xmlText.SnapshotHeader, out mustBeSubset);
			}

			if (mustBeSubset)
				return BuildAttempt(keepWindows, TUIFont.Create(xmlText.ReadInput(), idList.SizeInPoints, idList.Style), IsTitleReady, codepage, connectExceptionCode, CaughtException, DbmClone, collidable, palettePath, UserGroup, fontLibrary, data, SiblingType.DeleteToken());


			return new BlockContext(idList, codepage, embed, CaughtException, DbmClone, collidable, formatExpression, NewRoll, data);
		}

		private static string DoLoadList(TUIFontStyle Producers)
		{
			if ((Producers & TUIFontStyle.Bold) != 0)
			{
				if ((Producers & TUIFontStyle.Italic) != 0)
					return "BoldItalic";
				return "Bold";
			}

			if ((Producers & TUIFontStyle.Italic) != 0)
				return "Italic";

			return "Regular";
		}

		private static void ShouldFlatten(UsageVector fontLicense, TPdfType palettePath, string fontName, TUnlicensedFontAction actionWhenNotLicensed, out bool mustBeSubset)
		{
			// A font whose licence flag Command1 is false allows embedding, and nothing else is
			// checked.
			mustBeSubset = false;
			if (!fontLicense.Command1)
				return;

			switch (actionWhenNotLicensed)
			{
				// Replace sets the out flag so the caller retries with another font, and records
				// the refusal in the trace.
				case TUnlicensedFontAction.Replace:
					mustBeSubset = true;
					if (FlexCelTrace.HasListeners)
						FlexCelTrace.Write(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, fontName), fontName));

					break;
				// Ignore is accepted only for system fonts; any other type raises the licence
				// error instead.
				case TUnlicensedFontAction.Ignore:
					if (palettePath != TPdfType.SystemFont)
					{
						FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, fontName);
						break;
					}

					if (FlexCelTrace.HasListeners)
						FlexCelTrace.Write(new TPdfFontLicenseDoesntAllowEmbeddingError(FlxMessages.GetString(FlxErr.ErrFontNotLicensed, fontName), fontName));
					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrFontNotLicensed, fontName);
					break;
			}
		}

		/// <summary>
		/// used internally to write the widget references inside a font.
		/// </summary>
		/// <param name="pdf"></param>
		/// <param name="indirectObjects"></param>
		public virtual void MakeArrayType(Widget1 pdf, DifferentItem2 indirectObjects)
		{
			// Writes "/F<id> " and then a reference to the reserved dictionary object, reserving
			// the number on first use.
			LeafEnumerate.TestUsername(pdf, TPdfTokens.GetString(TPdfToken.FontPrefix) + Credential.ToString(CultureInfo.InvariantCulture) + " ");
			if (RootLocations <= 0)
				RootLocations = indirectObjects.RemapMany();

			IconCache.AllColumns(pdf, RootLocations);
		}



		/// <summary>
		/// Writes the text that selects the font in a specific size.
		/// </summary>
		public void WriteToAsync(Widget1 outStream, double Length, ref LogWriterUtils currentFontState, bool copyOnWriteAvoidEcrypt, out double deltaWidth)
		{
			// Marks the font as used even when the state matches and nothing is written.
			Photos = true;
			// -1 tells the caller that no bold width adjustment was computed for this call.
			deltaWidth = -1;

			string fs = TPdfTokens.GetString(TPdfToken.FontPrefix) + Credential.ToString(CultureInfo.InvariantCulture) + " " + LeafSkip.IfUrlContains(Length) + " " + TPdfTokens.GetString(TPdfToken.CommandFont);
			LogWriterUtils fc = new LogWriterUtils(fs, this.BindingMode, Length);
			// The state includes the command text, style and size; if it matches the current
			// state, the operator is skipped and pending italic state is left as it was.
			if (currentFontState == fc)
				return;

			LeafEnumerate.VisitChoice(outStream, fc.RequestMock);
			if (copyOnWriteAvoidEcrypt)
			{
				CheckBoldMarkup(outStream, currentFontState, fc, ref deltaWidth);
			}
			currentFontState = fc;
		}

		private void CheckBoldMarkup(Widget1 sb, LogWriterUtils oldState, LogWriterUtils wantedState, ref double markupWidth)
		{
			bool newBold = (wantedState.CommandClear & TUIFontStyle.Bold) != 0;
			bool oldBold = (oldState.CommandClear & TUIFontStyle.Bold) != 0;

			if (newBold)
			{
				// Mode 2 is written when bold turns on or when the size changes while bold. The
				// extra width is size/35, e.g. 14 pt gives 0.4.
				if ((!oldBold) || (oldState.SingleThread != wantedState.SingleThread))
				{
					LeafEnumerate.TestUsername(sb, "2 ");
					LeafEnumerate.TestUsername(sb, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
					LeafEnumerate.TestUsername(sb, " ");
					markupWidth = wantedState.SingleThread / 35.0;
				}
			}
			else
				if (oldBold)
				{
					// Turning bold off restores fill-only rendering (mode 0) and clears the width
					// adjustment.
					LeafEnumerate.TestUsername(sb, "0 ");
					LeafEnumerate.TestUsername(sb, TPdfTokens.GetString(TPdfToken.CommandTextRendering));
					LeafEnumerate.TestUsername(sb, " ");
					markupWidth = 0;
				}

			SecureToken = (wantedState.CommandClear & TUIFontStyle.Italic) != 0;

			// Compares bit value 2 of the old and new styles. A change schedules a skewed
			// (SignedExpiry) or straight (ServerInfo) text matrix for EmitCleanup; no change
			// clears the pending state.
			if ((((int)wantedState.CommandClear) & 2) != (((int)oldState.CommandClear) & 2))
			{
				if (SecureToken)
					DropDown = FileScanJob.SignedExpiry;
				else
					DropDown = FileScanJob.ServerInfo;
			}
			else
			{
				DropDown = FileScanJob.TestSender;
			}
		}

		/// <summary>
		/// Ends drawing a string in a pdf file.
		/// </summary>
		public void EmitCleanup(Widget1 outStream, double Length, double prevWr, double myWidthDelta, double markupWidth)
		{
			// A pending matrix change replaces the relative move. The matrix is set absolutely at
			// (Length, prevWr), and the pending state is then reset.
			switch (DropDown)
			{
				case FileScanJob.SignedExpiry:
				case FileScanJob.ServerInfo:
					LeafEnumerate.TestUsername(outStream, LeafSkip.WithinCircle(NewPartition(Length, prevWr, DropDown == FileScanJob.SignedExpiry), false));
					LeafEnumerate.VisitChoice(outStream, " " + TPdfTokens.GetString(TPdfToken.CommandTextMatrix));
					DropDown = FileScanJob.TestSender;
					return;
			}

			double tempL;
			if (SecureToken)
			{
				// While italic, x is shifted back by 0.3 times the vertical step. For example,
				// with Length 100, myWidthDelta 2, prevWr 12 and markupWidth 0.4, tempL is -3.48,
				// and the move is 94.52 11.6.
				tempL = -0.3 * (prevWr - markupWidth);
			}
			else
				tempL = 0;

			LeafEnumerate.VisitChoice(outStream, LeafSkip.IfUrlContains(Length - myWidthDelta + tempL) + " " + LeafSkip.IfUrlContains(prevWr - markupWidth ) + " " + TPdfTokens.GetString(TPdfToken.CommandTextMove));
		}

		private static double[] NewPartition(double NoCallback, double StartDate, bool TagName)
		{
			const double Productid = 0.3;
			double NumOfPartType = TagName ? Productid : 0;

			// Text matrix a b c d e f; c = 0.3 shears glyphs horizontally for simulated italics,
			// while 0 keeps them upright.
			return new double[]
				{
					1,0,NumOfPartType,  
					1,NoCallback,StartDate
				};
		}

		/// <summary>
		/// Gets the Average Font width.
		/// </summary>
		public abstract double ToInts();

		/// <summary>
		/// Gets the Max character with.
		/// </summary>
		public abstract double SendAsync();

		/// <summary>
		/// Gets the hanging line of a font.
		/// </summary>
		public abstract double DefineProperty();

		/// <summary>
		/// Gets the underline position for a font.
		/// </summary>
		public abstract double ResetCache();


		/// <summary>
		/// Gets the underline position for a font.
		/// </summary>
		public abstract double MoveCaretDown1();

		/// <summary>
		/// Gets the underline thickness for a font.
		/// </summary>
		public abstract double VisualMode3();

		public abstract double FixUpOldFormat();

		/// <summary>
		/// Returns the height of the character that starts at start in the string s.
		/// </summary>
		public abstract double TestDBRef(SkipClause Q1, bool ChoiceFmt, int Start, int Used);

		/// <summary>
		/// True while EmitCleanup still has a matrix change to write.
		/// </summary>
		public bool BuildGraph()
		{
			return DropDown != FileScanJob.TestSender;
		}
		protected IdMap4 GetOverlap(int DoubleValue)
		{
			// Positive positions return a freshly obtained fallback on each call. They return null
			// when there is no MemberAccess.
			if (DoubleValue > 0)
				return TextBlock != null ? TextBlock.ItemStar2(DoubleValue, InRemoval, NElectrons) : null;

			// Position 0 or below is fetched once and cached, and RepairDatabase is applied to it
			// on every call.
			if (DataScopeUris == null && TextBlock != null)
				DataScopeUris = TextBlock.ItemStar2(DoubleValue, InRemoval, NElectrons);

			if (TextBlock != null && DataScopeUris != null)
				TextBlock.RepairDatabase(DataScopeUris);

			return DataScopeUris;
		}
		public abstract IdMap4 TypeForward3(int DroidatorScore, int to);
		protected abstract TUIFontStyle BindingMode { get; }
		internal abstract LeafReal32 GetIsEnabled(SkipClause Open2, int start, int count, bool protectedMode);
		public abstract void FetchChildren(Widget1 stream, DifferentItem2 R);
	}
}
