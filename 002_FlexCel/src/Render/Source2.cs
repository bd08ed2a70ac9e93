/*
 * Breaks text into lines that fit a maximum width and measures each run, including rich-text runs
 * whose fonts and baseline offsets differ. MatchStFld walks the string line by line, gets a
 * fitting character count from SelectProcess, pulls it back to a space for word wrap, and adds one
 * entry per line to Placeholder and its descent to VisitorMethod. SelectProcess and MatchStFld
 * both measure through OperName, which for rich text adds fragment widths and widens height for
 * raised or lowered fragments. The lists passed in are cleared and refilled, and Size returns the
 * widest line and the total height.
 */
using System;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal static class Source2
	{
		/// <summary>
		/// Adjusts PayloadSignature, the number of characters from Start, so that their measured
		/// width stays within LocalMax. Example: 40 characters measuring 200 with LocalMax 100 are
		/// first cut to round(40 * 100 / 200) = 20, then trimmed one at a time or grown while
		/// narrower.
		/// </summary>
		internal static void SelectProcess(GroupBy ExifData, EventTable LockOption, double RemapClientId, UrlStatus VisitedUrls, TUIFont IsHashLike, double LocalMax, int Start, ref int PayloadSignature)
		{
			double Tmp;
			double SubexpressionCombineAnd = OperName(ExifData, LockOption, RemapClientId, IsHashLike, VisitedUrls.EchoValue(Start, PayloadSignature), out Tmp).Width;
			if (SubexpressionCombineAnd <= LocalMax) return;

			//got to big, shrink.
			PayloadSignature = Math.Max((int) Math.Round(PayloadSignature * LocalMax / SubexpressionCombineAnd), 1);
			LeafProc.ShiftLeftTest(VisitedUrls.ResponseStream.Value, Start, ref PayloadSignature);
			SubexpressionCombineAnd = OperName(ExifData, LockOption, RemapClientId, IsHashLike, VisitedUrls.EchoValue(Start, PayloadSignature), out Tmp).Width;

			if (SubexpressionCombineAnd > LocalMax)
			{
				//still too big, shrink more until it fits or we get to 1.
				while (PayloadSignature > 1 && SubexpressionCombineAnd > LocalMax)
				{
					PayloadSignature = PayloadSignature - 1;
					LeafProc.WriteAclRoles(VisitedUrls.ResponseStream.Value, Start, ref PayloadSignature);
					SubexpressionCombineAnd = OperName(ExifData, LockOption, RemapClientId, IsHashLike, VisitedUrls.EchoValue(Start, PayloadSignature), out Tmp).Width;
				}
				return;
			}

			// got to small, grow while it still fits.
			while (SubexpressionCombineAnd < LocalMax)
			{
				// The larger count is kept only if it is still narrower than LocalMax; the loop
				// stops at the first count that reaches the limit.
				int TransactionHash = PayloadSignature + 1;
				LeafProc.ShiftLeftTest(VisitedUrls.ResponseStream.Value, Start, ref TransactionHash);
				SubexpressionCombineAnd = OperName(ExifData, LockOption, RemapClientId, IsHashLike, VisitedUrls.EchoValue(Start, TransactionHash), out Tmp).Width;
				if (SubexpressionCombineAnd < LocalMax) PayloadSignature = TransactionHash;
			}
		}
		/// <summary>
		/// Empty text or a non-positive LocalMax returns with empty lists and a zero Size.
		/// </summary>
		internal static void MatchStFld(GroupBy ExifData, EventTable LockOption, double RemapClientId, UrlStatus VisitedUrls, TUIFont IsHashLike, double LocalMax, MessageBase Placeholder, out TUISize Size, bool HasData, TypeParameter VisitorMethod, TAdaptativeFormats TokenIdExpression)
		{
			Placeholder.Clear();
			VisitorMethod.Clear();
			int Pos = 0;
			int Max = 0;

			string s = VisitedUrls.ResponseStream.Value;
			Size = new TUISize(0, 0);

			if (LocalMax <= 0 || s.Length <= 0) return;

			while (Pos < s.Length)
			{
				int p = s.IndexOf('\n', Pos);
				int MaxChars = s.Length - Pos;
				if (p >= 0) MaxChars = p - Pos;
				
				// With HasData set, each line holds a single character, before ShiftLeftTest
				// adjusts the count.
				if (HasData)
				{
					Max = 1; //At least one character.
					LeafProc.ShiftLeftTest(s, Pos, ref Max);
   			    }
				else
				{

					Max = MaxChars;
					SelectProcess(ExifData, LockOption, RemapClientId, VisitedUrls, IsHashLike, LocalMax, Pos, ref Max);


					if (Max <= 0) Max = 1; //At least one character.
					LeafProc.ShiftLeftTest(s, Pos, ref Max);

					// Word wrap: if the fitted part has a space, back up to the last space but not
					// below one character. With "ab cd" and 4 fitting, Max drops to 2 and the next
					// loop takes the space, giving "ab " and then "cd".
					if (s.IndexOf(' ', Pos, Max) >= 0)
					{
						int Min = 1;
						LeafProc.ShiftLeftTest(s, Pos, ref Min);

						while (Max > Min && Max < MaxChars && s[Pos + Max] != ' ')
						{
							Max--;
						}
					}

					// Spaces after the break stay on this line, so the next line does not start
					// with one.
					while (Max < MaxChars && s[Pos + Max] == ' ')
					{
						Max++;
					}
				}
				int CharsToMeasure = Math.Min(MaxChars, Max);
				Placeholder.Add(new DockDelegate(VisitedUrls.EchoValue(Pos, CharsToMeasure), true, 0, 0, TAdaptativeFormats.FillBuffer(TokenIdExpression, Pos, CharsToMeasure)));

				if (Pos + Max < s.Length && s[Pos + Max] == '\n') 
				{
					Placeholder[Placeholder.Count - 1].CeqHasValue = false; //Avoids measuring the line break. We already know the height of an empty line, so just avoid the extra work.
					if (Pos + Max < s.Length - 1 && s[Pos] != '\n') Pos++; //if previous character was also \n, keep it.
				}

				if (Max + Pos >= s.Length) Placeholder[Placeholder.Count - 1].CeqHasValue = false; //avoids empty measure at the end (what an user may enter with the enter key).

				Pos += Max;
                             		
				double Tmp = 0;
				UrlStatus NewMvcFormatGroup = Placeholder[Placeholder.Count - 1].LastTicks;
				TUISize RSize = OperName(ExifData, LockOption, RemapClientId, IsHashLike, NewMvcFormatGroup, out Tmp);

				if (RSize.Height == 0) 
				{
					double Tmp1;
					// A line that measures zero height takes the height of an empty run, so blank
					// lines still add height.
					RSize.Height = OperName(ExifData, LockOption, RemapClientId, IsHashLike, UrlStatus.SchemaChngd, out Tmp1).Height; //empty line.
				}

				//Trailing spaces are usually trimmed.
				TUISize ExtRSize = RSize;
				if (NewMvcFormatGroup != null) 
				{
					if (NewMvcFormatGroup.Verified > 0 && NewMvcFormatGroup.ToString()[NewMvcFormatGroup.Verified - 1] == ' ') 
					{
						double Tmp1;
						ExtRSize = OperName(ExifData, LockOption, RemapClientId, IsHashLike, NewMvcFormatGroup.ParseRoot(), out Tmp1);
					}
				}

				// Width excludes trailing spaces when ParseRoot trims them, but height comes from
				// the full run.
				Placeholder[Placeholder.Count - 1].InlineType = ExtRSize.Width;
				Placeholder[Placeholder.Count - 1].MvxBindTag = RSize.Height;

				VisitorMethod.Add(Tmp);

				if (Size.Width < RSize.Width) Size.Width = RSize.Width;
				Size.Height += RSize.Height;
			
			}
		}
		/// <summary>
		/// Measures one run and returns its descent through EvenOddAlt. Plain text takes one
		/// measurement; rich text sums fragment widths and keeps the tallest fragment.
		/// </summary>
		internal static TUISize OperName(GroupBy ExifData, EventTable LockOption, double RemapClientId, TUIFont IsHashLike, UrlStatus VisitedUrls, out double EvenOddAlt)
		{
			double Local_MaxDesc = ExifData.Optional(IsHashLike);

			//fast way
			if (VisitedUrls.ResponseStream.RTFRunCount == 0) 
			{
				EvenOddAlt = Local_MaxDesc;
				return ExifData.TryGetResult(VisitedUrls, IsHashLike, null);
			}


			double Local_x = 0;
			double Local_y = 0;
			double Local_xtraYSub = 0;
			double Local_xtraYSuper = 0;

			VisitedUrls.IA64Module(true, (string s, TFlxFont Font) =>
			{
				UrlStatus FragmentFlexCel = new UrlStatus((TRichString)s, VisitedUrls.IdStrategyUsed());

				if (Font == null)
				{
					TUISize TextSize = ExifData.TryGetResult(FragmentFlexCel, IsHashLike, null);
					Local_x += TextSize.Width;
					Local_y = Math.Max(Local_y, TextSize.Height);
					return;
				}

				JArray FormatJson = new JArray(Font.Style);
				// Fragment font size is the base scale times the style's factor from JArray.
				TUIFont GetData = LockOption.RoundtripAsync(Font, RemapClientId * FormatJson.Immediatev1);

				TestFromUrl(ExifData, ref Local_xtraYSub, ref Local_xtraYSuper, ref FormatJson, GetData);

				TUISize TextSizeH = ExifData.TryGetResult(FragmentFlexCel, GetData, null);
				Local_x += TextSizeH.Width;
				// A negative offset is subtracted, so a raised fragment adds height above the
				// line; a positive offset is added once, below the line.
				Local_y = Math.Max(Local_y, TextSizeH.Height - Local_xtraYSuper);

				Local_MaxDesc = Math.Max(Local_MaxDesc, ExifData.Optional(GetData) + FormatJson.SplitAfter(ExifData, GetData));
			});
			EvenOddAlt = Local_MaxDesc;
			return new TUISize(Local_x, Local_y + Local_xtraYSub);
		}

		private static void TestFromUrl(GroupBy ExifData, ref double LocalXtraYSub, ref double LocalXtraYSuper, ref JArray Waiter, TUIFont ComErrorHandler)
		{
			// Keeps the largest positive offset in LocalXtraYSub and the most negative in
			// LocalXtraYSuper: offsets 3 and -2 give 3 and -2. Both start at 0.
			double Tmp = Waiter.SplitAfter(ExifData, ComErrorHandler);
			if (Tmp > LocalXtraYSub) LocalXtraYSub = Tmp;
			if (Tmp < LocalXtraYSuper) LocalXtraYSuper = Tmp;
		}
	}
}
