/*
 * Breaks a rich string into lines that fit a given width and measures each line. GetBlobStorage
 * walks the text from one newline-delimited segment to the next, calls LongStringTest to choose
 * how many characters fit, then VerifyToken to measure the chosen piece. It fills the two
 * caller-supplied lists with one entry per line and reports the widest line and the summed height.
 * VerifyToken adds up widths across the string's font runs and keeps the tallest run as the
 * height, so every fit decision uses the same measurement.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Render
{
	internal static class ExplainRequest
	{
	/// <summary>
	/// Narrows or widens MainRuleSet, the character count starting at ItemsAdded, so the measured
	/// width stays within PipelineItems. If the starting count already fits, it is left unchanged.
	/// </summary>
	internal static void LongStringTest(FlexCel.Core.TypedArraySeq OrderDate, FlexCel.Core.ParseMode FormatProvider, double ItemChanged, FlexCel.Core.TRichString SwitchToken, FlexCel.Core.TUIFont MaximumItems, double PipelineItems, int ItemsAdded, ref int MainRuleSet)
		{
			double KeysAsStrings;
			double UriObserved = VerifyToken(OrderDate, FormatProvider, ItemChanged, MaximumItems, SwitchToken.Substring(ItemsAdded, MainRuleSet), out KeysAsStrings).Width;

			if (UriObserved > PipelineItems)
			{
				// Estimate by proportion, never below 1: 100 chars measuring 200 against a limit
				// of 50 gives round(100*50/200) = 25.
				MainRuleSet = Math.Max((int)Math.Round(MainRuleSet * PipelineItems / UriObserved), 1);
				QueryConstants.PeekUpperChar(SwitchToken.Value, ItemsAdded, ref MainRuleSet);
				UriObserved = VerifyToken(OrderDate, FormatProvider, ItemChanged, MaximumItems, SwitchToken.Substring(ItemsAdded, MainRuleSet), out KeysAsStrings).Width;
				if (UriObserved > PipelineItems)
				{
					// The estimate was still too wide, so shrink one character at a time until it
					// fits or only one is left.
					for(; MainRuleSet > 1;)
					{
						MainRuleSet--;
						QueryConstants.Compose(SwitchToken.Value, ItemsAdded, ref MainRuleSet);
						UriObserved = VerifyToken(OrderDate, FormatProvider, ItemChanged, MaximumItems, SwitchToken.Substring(ItemsAdded, MainRuleSet), out KeysAsStrings).Width;
						if (UriObserved <= PipelineItems)
						{
							return;
						}
					}
				}
				else
				{
					// The estimate fits, so try one more character at a time and keep each
					// candidate only while its width stays strictly below the limit; the first
					// candidate that reaches the limit ends the loop.
					for(;UriObserved < PipelineItems;)
					{
						int Max = MainRuleSet + 1;
						QueryConstants.PeekUpperChar(SwitchToken.Value, ItemsAdded, ref Max);
						UriObserved = VerifyToken(OrderDate, FormatProvider, ItemChanged, MaximumItems, SwitchToken.Substring(ItemsAdded, Max), out KeysAsStrings).Width;
						if (UriObserved < PipelineItems)
						{
							MainRuleSet = Max;
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears and refills LazyLoading with one entry per line and DateEntered with that line's
		/// matching VerifyToken out value. Object1 receives the maximum line width and the total
		/// height.
		/// </summary>
		internal static void GetBlobStorage(FlexCel.Core.TypedArraySeq NotIgnored, FlexCel.Core.ParseMode IsDebugging, double RouteIndex, FlexCel.Core.TRichString CorArrayValue, FlexCel.Core.TUIFont RequestEmail, double TokenValidator, EventNumber LazyLoading, out FlexCel.Core.TUISize Object1, bool HasNestedTypes, MockBuilder DateEntered, FlexCel.Core.TAdaptativeFormats ModelResult)
		{
			LazyLoading.Clear();
			DateEntered.Clear();

			int i = 0;
			int myEnd = 0;
			Object1 = new FlexCel.Core.TUISize(0,0);
			// A non-positive width or empty text leaves both lists empty and the size at zero.
			if (TokenValidator <= 0 || CorArrayValue.Value.Length<=0) return;


			for(;i < CorArrayValue.Value.Length;)
			{
				int PlusItemToken = CorArrayValue.Value.IndexOf('\n', i);
				int Strip = CorArrayValue.Value.Length - i;
				// Strip is the length of the current segment, up to the next newline or to the end
				// of the text.
				if (PlusItemToken >= 0) Strip = PlusItemToken - i;

				if (HasNestedTypes)
				{
					// In this mode every line holds a single character, widened only so a
					// character pair is kept together.
					myEnd = 1;
					QueryConstants.PeekUpperChar(CorArrayValue.Value, i, ref myEnd);
				}
				else
				{
					myEnd = Strip;
					LongStringTest(NotIgnored, IsDebugging, RouteIndex, CorArrayValue, RequestEmail, TokenValidator, i, ref myEnd);
					// Forces progress of at least one character, so a character wider than the
					// limit still makes its own line.
					if (myEnd <= 0) myEnd = 1;
					QueryConstants.PeekUpperChar(CorArrayValue.Value,i, ref myEnd); //Dont split pairs of chars.

					if (CorArrayValue.Value.IndexOf(' ', i, myEnd) >= 0) //We cannot split in the middle of a word.
					{
						int min = 1;
						QueryConstants.PeekUpperChar(CorArrayValue.Value, i, ref min);
						for(; myEnd > min && myEnd < Strip && CorArrayValue.Value[i + myEnd] != ' '; myEnd--) //we cannot leave a space at the end of the line.
						{}
					}

					for(;myEnd < Strip && CorArrayValue.Value[i + myEnd] == ' ';myEnd++) //we need to move till next word. Spaces at the end do not propagate to next line.
					{}
				}

				// The trailing spaces consumed above may run past Strip, so the stored text is
				// capped at the segment end.
				int StrippedEnd = Math.Min(Strip, myEnd);
				LazyLoading.Add(new LiteralExpr(CorArrayValue.Substring(i, StrippedEnd), true, 0, 0, FlexCel.Core.TAdaptativeFormats.MultiModules(ModelResult, i, StrippedEnd)));
				// A line that ends at a newline or at the end of the text is marked with Tracking
				// false; wrapped lines keep true.
				if (i + myEnd < CorArrayValue.Value.Length && CorArrayValue.Value[i + myEnd] == '\n')
				{
					LazyLoading[LazyLoading.Count - 1].Tracking = false;
					// Steps over the newline so the next line starts after it, except when the
					// newline is the text's last character or the line itself starts at a newline.
					if (i + myEnd < CorArrayValue.Value.Length - 1 && CorArrayValue.Value[i] != '\n')
						i++;
				}
				if (myEnd + i >= CorArrayValue.Value.Length)
					LazyLoading[LazyLoading.Count - 1].Tracking = false;
				
				i += myEnd;

				double Evaluated = 0;
				TRichString LiteralString = LazyLoading[LazyLoading.Count - 1].CSharpLegacy;
				FlexCel.Core.TUISize Row = VerifyToken(NotIgnored, IsDebugging, RouteIndex, RequestEmail, LiteralString, out Evaluated);
				// An empty line measures zero height, so it borrows the height of "M" in the same
				// font to keep its vertical space.
				if (Row.Height == 0)
				{
					double StaticItems;
					FlexCel.Core.TUISize OtherIds = VerifyToken(NotIgnored, IsDebugging,RouteIndex, RequestEmail, new TRichString("M"), out StaticItems);
					Row.Height=OtherIds.Height;
				}

				FlexCel.Core.TUISize CancellationToken = Row;
				if (LiteralString != null && LiteralString.Length > 0 && LiteralString.ToString()[LiteralString.Length - 1] == ' ') //Ignore trailing spaces on calculation, as they are ignored by renderer.
				{
					double ForceArray;
					CancellationToken = VerifyToken(NotIgnored, IsDebugging, RouteIndex, RequestEmail, LiteralString.RightTrim(), out ForceArray);
				}

				// Transform holds the width without trailing spaces, while Object1 below grows by
				// the full measured width.
				LazyLoading[LazyLoading.Count - 1].Transform = CancellationToken.Width;
				LazyLoading[LazyLoading.Count - 1].OriginalBounds = Row.Height;
				DateEntered.Add(Evaluated);

				if (Object1.Width < Row.Width) Object1.Width = Row.Width;
				Object1.Height += Row.Height;

			}	
		}

		/// <summary>
		/// Returns the rich text's total width and its tallest height, and sets KeysAsStrings to
		/// the largest per-font value from Hashed, each run adding its BeforeAfter amount.
		/// </summary>
		internal static FlexCel.Core.TUISize VerifyToken(FlexCel.Core.TypedArraySeq PauseRequested, FlexCel.Core.ParseMode OtherIds, double JoinConditions, FlexCel.Core.TUIFont IsModified, FlexCel.Core.TRichString RawContent, out double KeysAsStrings)
		{
			KeysAsStrings = PauseRequested.Hashed(IsModified);
			// Plain text with no runs is measured in a single call with the base font.
			if (RawContent.RTFRunCount == 0)
			{
				return PauseRequested.CheckFloat(RawContent.Value, IsModified);
			}

			double AnchorChecked = 0;
			double BinaryTesting = 0;
			// Text before the first run uses the base font; the index is clamped in case the run
			// starts past the end.
			FlexCel.Core.TUISize Split = PauseRequested.CaretOpacity1(RawContent.Value.Substring(0, Math.Min(RawContent.RTFRun(0).FirstChar, RawContent.Value.Length)), IsModified, new FlexCel.Core.TPointF(0,0));
			AnchorChecked = Split.Width; BinaryTesting = Split.Height;

			for (int i = 0; i < RawContent.RTFRunCount - 1; i++)
			{
				TFlxFont LocalCode = RawContent.GetFont(RawContent.RTFRun(i).FontIndex);
				ViewModel3 UserKey = new ViewModel3(LocalCode.Style);

				// Each run's font is rebuilt from its style, with the size scaled by
				// JoinConditions times FormatMap.
				FlexCel.Core.TUIFont SKey = OtherIds.GetFullName(LocalCode, JoinConditions * UserKey.FormatMap);
				int start = RawContent.RTFRun(i).FirstChar;
				if (start >= RawContent.Length) start = RawContent.Length;
				
				int len = RawContent.RTFRun(i + 1).FirstChar;
				if (len >= RawContent.Length) len = RawContent.Length;
				len -= start;
				// Run positions past the end are clamped to the length, so an out-of-order pair
				// gives a negative length and is skipped.
				if (len >= 0)
				{

					Split = PauseRequested.CaretOpacity1(RawContent.Value.Substring(start, len), SKey, new FlexCel.Core.TPointF(0,0));
					AnchorChecked += Split.Width;

					BinaryTesting = Math.Max(BinaryTesting, Split.Height + UserKey.BeforeAfter(PauseRequested, SKey));
					KeysAsStrings = Math.Max(KeysAsStrings, PauseRequested.Hashed(SKey) + UserKey.BeforeAfter(PauseRequested, SKey));

				}
			}

			// The last run extends to the end of the text, so it is measured separately with no
			// end index.
			TFlxFont FLocalCode = RawContent.GetFont(RawContent.RTFRun(RawContent.RTFRunCount - 1).FontIndex);
			ViewModel3 FUserKey = new ViewModel3(FLocalCode.Style);
			FlexCel.Core.TUIFont FSKey = OtherIds.GetFullName(FLocalCode, JoinConditions * FUserKey.FormatMap);
			int FStart = RawContent.RTFRun(RawContent.RTFRunCount - 1).FirstChar;
			if (FStart >= RawContent.Length) FStart = RawContent.Length;
			Split = PauseRequested.CheckFloat(RawContent.Value.Substring(FStart), FSKey);
			AnchorChecked += Split.Width;

			BinaryTesting = Math.Max(BinaryTesting, Split.Height + FUserKey.BeforeAfter(PauseRequested, FSKey));
			KeysAsStrings = Math.Max(KeysAsStrings, PauseRequested.Hashed(FSKey) + FUserKey.BeforeAfter(PauseRequested, FSKey));

			return new FlexCel.Core.TUISize(AnchorChecked, BinaryTesting);
		}
	}

}
