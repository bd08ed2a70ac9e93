/*
 * Reads a rich-text XML element made of "t" text children and "r" run children into one plain
 * string plus an array of formatting runs. UrlRequired walks the children, appending every text
 * piece to SYMBOLS. Through SetStartMode it records, for each run, the offset where the run's text
 * starts and the font read from its "rPr" child. Trailing runs that start at or past the end of
 * the text are dropped, and each remaining font is registered in the supplied font list to get its
 * index. OnPoolDisposed wraps the result into a TRichString.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	[SuppressMessage("Microsoft.Naming", "CA1715:IdentifiersShouldHaveCorrectPrefix", MessageId = "T")]
	internal class CV_prop : PixelateData
	{
		#region Variables
		/// <summary>
		/// Accumulated plain text; run offsets are character positions in this string.
		/// </summary>
		internal string SYMBOLS;
		internal TRTFRun[] ArgListAccess;
		#endregion

		#region Class
		internal static CV_prop UrlRequired(FileActions LastFinished, IFlexCelFontList RequiredInput)
		{
			var AsteriskMime = new CV_prop();
			AsteriskMime.SYMBOLS = String.Empty;
			string Indent = LastFinished.RoundingNeeded();

			// When Int32Value is set, the reader is advanced once and the result has empty text
			// and an empty run array.
			if (LastFinished.Int32Value)
			{
				LastFinished.UpdateNonce();
				AsteriskMime.ArgListAccess = CustomLanguage.AppendLabel<TRTFRun>();
				return AsteriskMime;
			}

			if (!LastFinished.UpdateNonce())
			{
				AsteriskMime.ArgListAccess = CustomLanguage.AppendLabel<TRTFRun>();
				return AsteriskMime;
			}

			List<CustomFrame> Fonts = new List<CustomFrame>();
			while (!LastFinished.IsWhiteSpace(Indent))
			{
				switch (LastFinished.ElementMatch())
				{
					case "r":
						CustomFrame CurrentFont = new CustomFrame();
						// The offset is taken before SetStartMode appends the run's text, so it
						// points at the run's first character.
						CurrentFont.HandlerBMock = AsteriskMime.SYMBOLS.Length;
						CurrentFont.DbPathDefault = null;
						SetStartMode(LastFinished, CurrentFont, AsteriskMime);

						// Runs without an "rPr" child leave DbPathDefault null and get no entry of
						// their own.
						if (CurrentFont.DbPathDefault != null) Fonts.Add(CurrentFont);
						
						break;

					case "t":
						AsteriskMime.SYMBOLS += LastFinished.ReadOpCode();
						break;

					default:
						LastFinished.WriteToTargets();
						break;
				}
			}

			int i = Fonts.Count;
			int TextLength = AsteriskMime.SYMBOLS.Length;
			//Remove empty fonts
			for (; i > 0; i--)
			{
				// Scans from the end and stops at the first run that starts before the text ends.
				// With text "Hello" (length 5) and runs starting at 0 and 5, i ends at 1, so only
				// the first run is kept.
				if (Fonts[i - 1].HandlerBMock < TextLength) break;
			}

			AsteriskMime.ArgListAccess = new TRTFRun[i];
			for (int j =0; j < i; j++)
			{
				AsteriskMime.ArgListAccess[j].FirstChar = Fonts[j].HandlerBMock;
				AsteriskMime.ArgListAccess[j].FontIndex = RequiredInput.AddFont(Fonts[j].DbPathDefault);
			}
			return AsteriskMime;
		}

		#endregion

		#region Private Methods
		internal static TRichString OnPoolDisposed(FileActions InMemorySize, IFlexCelFontList AllNames)
		{
			CV_prop InfoText = CV_prop.UrlRequired(InMemorySize, AllNames);
			return new TRichString(InfoText.SYMBOLS, InfoText.ArgListAccess, AllNames, true);
		}

		private static void SetStartMode(FileActions MissingElement, CustomFrame Venues, CV_prop MailAddress)
		{
			string Indent = MissingElement.RoundingNeeded();
			if (MissingElement.Int32Value) { MissingElement.UpdateNonce(); return; }
			if (!MissingElement.UpdateNonce()) return;
			while (!MissingElement.IsWhiteSpace(Indent))
			{
				switch (MissingElement.ElementMatch())
				{
					case "t":
						MailAddress.SYMBOLS += MissingElement.ReadOpCode();
						break;

					case "rPr":
						Venues.DbPathDefault = new TFlxFont();
						RealTimer.ParseVersion(MissingElement, Venues.DbPathDefault, null);
						break;

					default:
						MissingElement.WriteToTargets();
						break;
				}
			}
		}

		#endregion
	}

}
