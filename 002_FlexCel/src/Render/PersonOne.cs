/*
 * Splits a string into lines so that each line fits a given width, and records each line's
 * measured size. BuildModules walks the text one line at a time. It calls CreateLayout to find how
 * many characters fit, then moves the cut to a whitespace break found with OnNext. SetupFixtures
 * measures text in one of two ways: as a single string, or run by run when the text has
 * rich-format runs. In the run-by-run case it uses DeleteToken to track the highest and lowest
 * vertical offsets.
 */
#region Using directives

using System;
using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
   internal static class PersonOne 
   {
		/// <summary>
		/// Changes FieldCount, the number of characters taken from OptionalList, only when the
		/// measured text is wider than HasNestedTypes. It first guesses a length from the width
		/// ratio, then corrects the guess one character at a time.
		/// </summary>
		internal static void CreateLayout(LocalBinding FullSystemPath, Watcher Boundary, double HttpsRequired, NumberExpr ListItemValue, TUIFont TextVersion, double HasNestedTypes, int OptionalList, ref int FieldCount)
		{  
            double Dummy;
            double StrWidth = SetupFixtures(FullSystemPath, Boundary, HttpsRequired, TextVersion, ListItemValue.QueryStructure(OptionalList, FieldCount), out Dummy).Width;

			if (StrWidth > HasNestedTypes)
			{
				// Example: 20 characters measuring 200 against a limit of 100 give round(20 * 100
				// / 200) = 10. Max keeps the result at 1 or more.
				FieldCount = System.Math.Max((int)System.Math.Round(FieldCount * HasNestedTypes / StrWidth), 1);
				OrderDTO.TestMonthShift(ListItemValue.RetType.Value, OptionalList, ref FieldCount);
				
				StrWidth = SetupFixtures(FullSystemPath, Boundary, HttpsRequired, TextVersion, ListItemValue.QueryStructure(OptionalList, FieldCount), out Dummy).Width;

				if (StrWidth > HasNestedTypes)
				{
					// Shrinks one character at a time. It stops at 1 even if that single character
					// is still too wide.
					while(FieldCount > 1)
					{
						FieldCount--;
						OrderDTO.PrintString(ListItemValue.RetType.Value, OptionalList, ref FieldCount);

						StrWidth = SetupFixtures(FullSystemPath, Boundary, HttpsRequired, TextVersion, ListItemValue.QueryStructure(OptionalList, FieldCount), out Dummy).Width;
						if (StrWidth <= HasNestedTypes) break;
					}
					
				}

				else if (StrWidth < HasNestedTypes)
				{
					while(true)
					{
						int TryFit = FieldCount + 1;
						OrderDTO.TestMonthShift(ListItemValue.RetType.Value, OptionalList, ref TryFit);
						
						StrWidth = SetupFixtures(FullSystemPath, Boundary, HttpsRequired, TextVersion, ListItemValue.QueryStructure(OptionalList, TryFit), out Dummy).Width;
						if (StrWidth >= HasNestedTypes)
                            break;

						FieldCount = TryFit;
					
					}

				}
			}
		}

		/// <summary>
		/// Fills LeafChildren with one entry per output line and OriginalString with each line's
		/// ascent. ZoomComboBox returns the widest line width and the sum of all line heights.
		/// </summary>
		internal static void BuildModules(LocalBinding UserAgent, Watcher SystemFlags, double Association, NumberExpr FixedLength, TUIFont PopReceipt, double IntRange, KeywordEntry LeafChildren, out TUISize ZoomComboBox, bool Scores, CapturedScope OriginalString, TAdaptativeFormats NewLine)
		{
			// Both lists are cleared so that they hold only the lines from this call.
			LeafChildren.Clear();

            OriginalString.Clear();

			int SubStringStart = 0;
			int SubStringLength = 0;

			string StringValue = FixedLength.RetType.Value;

			ZoomComboBox = new TUISize(0, 0);

			// A non-positive width or empty text leaves both lists empty and the size at 0 by 0.
			if (IntRange <= 0 || StringValue.Length <= 0) return;

			while(SubStringStart < StringValue.Length)
			{
                int EnterIndex = StringValue.IndexOf('\n', SubStringStart);

				int MaxSubstringLength = StringValue.Length - SubStringStart;

				// A line never crosses a newline, so the longest possible chunk ends just before
				// the next newline.
				if (EnterIndex >= 0) MaxSubstringLength = EnterIndex - SubStringStart;

				// In this mode each line takes a single character, adjusted by TestMonthShift,
				// with no width fitting.
				if (Scores)
				{
					SubStringLength = 1;
					OrderDTO.TestMonthShift(StringValue, SubStringStart, ref SubStringLength);
				}
				else
				{
					SubStringLength = MaxSubstringLength;
				
					CreateLayout(UserAgent, SystemFlags, Association, FixedLength, PopReceipt, IntRange, SubStringStart, ref SubStringLength);

					if (SubStringLength <= 0)
					{
                        // Forcing at least one character makes SubStringStart advance even when
                        // nothing fits, so the loop always ends.
                        SubStringLength = 1;
					}
                    OrderDTO.TestMonthShift(StringValue, SubStringStart, ref SubStringLength);

					// Backing off happens only when the chunk contains a space. The cut then moves
					// left to a whitespace character, but never below one character's worth or
					// back to the full line.
					if (StringValue.IndexOf(' ', SubStringStart, SubStringLength) >= 0)
					{
                        int MinLength = 1;
                        OrderDTO.TestMonthShift(StringValue, SubStringStart, ref MinLength);
						
						while (SubStringLength > MinLength && SubStringLength < MaxSubstringLength && !OnNext(StringValue[SubStringStart + SubStringLength])) SubStringLength--;
					}
                        
					while (SubStringLength < MaxSubstringLength && OnNext(StringValue[SubStringStart + SubStringLength])) SubStringLength++;
				}

                // Clamping to MaxSubstringLength keeps a forced one-character chunk from reaching
                // past a newline into the stored text.
                int CurrentStrLen = System.Math.Min(MaxSubstringLength, SubStringLength);
                LeafChildren.Add(new AllCommand(FixedLength.QueryStructure(SubStringStart, CurrentStrLen), true, 0, 0, TAdaptativeFormats.MakeCaption(NewLine, SubStringStart, CurrentStrLen)));

				// A chunk that ends at a newline is flagged false. The extra increment, together
				// with the += below, steps over the newline character.
				if (SubStringStart + SubStringLength < StringValue.Length && StringValue[SubStringStart + SubStringLength] == '\n')
				{
					LeafChildren[LeafChildren.Count - 1].QuartzSchema = false;

					if (SubStringStart + SubStringLength < StringValue.Length - 1 && StringValue[SubStringStart] != '\n')
                        SubStringStart++;
				}

				// The final chunk of the text is also flagged false.
				if (SubStringLength + SubStringStart >= StringValue.Length)
				{
					LeafChildren[LeafChildren.Count - 1].QuartzSchema = false;
				}

				SubStringStart += SubStringLength;

                double Ascent = 0;
                double Dummy;
                var NewLeaf = LeafChildren[LeafChildren.Count - 1].AttributeRole;
                TUISize       Area = SetupFixtures(UserAgent, SystemFlags, Association, PopReceipt, NewLeaf, out Ascent);

				// An empty line measures with zero height, so its height comes from measuring
				// NumberExpr.VerArgs instead.
				if (Area.Height == 0) Area.Height = SetupFixtures(UserAgent, SystemFlags, Association, PopReceipt, NumberExpr.VerArgs, out Dummy).Height;

                TUISize OrigArea = Area;
				
                // When the line ends in a space, the stored width comes from measuring
                // NewLeaf.TriggerResumed(). The height still comes from the original measurement.
                if (NewLeaf != null && NewLeaf.AssertMessage > 0 && NewLeaf.ToString()[NewLeaf.AssertMessage - 1] == ' ')
                    OrigArea = SetupFixtures(UserAgent, SystemFlags, Association, PopReceipt, NewLeaf.TriggerResumed(), out Dummy);


                LeafChildren[LeafChildren.Count - 1].AuthRequest = OrigArea.Width;
				LeafChildren[LeafChildren.Count - 1].CacheName = Area.Height;

                OriginalString.Add(Ascent);

				if (ZoomComboBox.Width < Area.Width) ZoomComboBox.Width = Area.Width;
				ZoomComboBox.Height += Area.Height;
			}
		}

		/// <summary>
		/// Returns true for space, tab, a fixed set of Unicode space characters and the range
		/// U+200B to U+200D. BuildModules treats these as places where a line may break.
		/// </summary>
		private static bool OnNext(char WriteSymbols)
        {
            //Use sbyte.MaxValue instead of char.MinValue, to avoid error message less than char.MinValue always false.
            if (WriteSymbols <= sbyte.MaxValue)
            {
                switch (WriteSymbols)
                {
                    case ' ':
                    case '\t':
                        return true;
                    default:
                        return false;
                }
            }

            switch (WriteSymbols)
            {
                case '\u1680':
                case '\u180E':
                case '\u2000':
                case '\u2001':
                case '\u2002':
                case '\u2003':
                case '\u2004':
                case '\u2005':
                case '\u2006':
                case '\u2008':
                case '\u2009':
                case '\u200A':
                case '\u205F':
                case '\u3000':
                    return true;
                default:
                    return WriteSymbols >= '\u200B' && WriteSymbols <= '\u200D';
            }
        }

        #region Fields
        /// <summary>
        /// Plain text is measured in one call. Rich text is measured run by run: widths are added,
        /// the tallest height is kept, and NonceStore receives the largest descent seen.
        /// </summary>
        internal static TUISize SetupFixtures(LocalBinding Shortened, Watcher Entries, double NodeData, TUIFont Underscores, NumberExpr HasProperties, out double NonceStore)
		{
			double Local_MaxDesc = Shortened.ListAll(Underscores);
			if (HasProperties.RetType.RTFRunCount == 0)
			{
				NonceStore = Local_MaxDesc;
                return Shortened.VisitMember(HasProperties, Underscores, null);
			}

			double Local_x = 0;
			double Local_y = 0;
			
			double Local_xtraYSub = 0;
			double Local_xtraYSuper = 0;

            HasProperties.PathFor(true, delegate(string Branch, TFlxFont IsNotPublic)
            {
                NumberExpr LocalExpr = new NumberExpr((TRichString)Branch, HasProperties.ParseXml());
				if (IsNotPublic == null)
				{
                    TUISize Pos = Shortened.VisitMember(LocalExpr, Underscores, null);
					Local_x += Pos.Width;
					Local_y = System.Math.Max(Local_y, Pos.Height);
				}
				else
				{
                    BsonArray Caps = new BsonArray(IsNotPublic.Style);
					// A run that has its own font is measured with that font, scaled to NodeData
					// times the style's factor.
					TUIFont SubFont = Entries.TryCacheChunk(IsNotPublic, NodeData * Caps.OnPrepared);
					DeleteToken(Shortened, ref Local_xtraYSub, ref Local_xtraYSuper, ref Caps, SubFont);
                    TUISize Pos = Shortened.VisitMember(LocalExpr, SubFont, null);
					Local_x += Pos.Width;
					// Each run's height is reduced by the lowest offset found so far. Because
					// Local_xtraYSuper only moves below zero, this can only raise the height.
					Local_y = System.Math.Max(Local_y, Pos.Height - Local_xtraYSuper);

                    Local_MaxDesc = System.Math.Max(Local_MaxDesc, Shortened.ListAll(SubFont) + Caps.SortChildren(Shortened, SubFont));
				} 
            } );
			
            NonceStore = Local_MaxDesc;
			// The largest positive offset is added once, below the tallest run.
			return new TUISize(Local_x, Local_y + Local_xtraYSub);
		}

		/// <summary>
		/// Keeps running extremes of the offset from SortChildren. ByteProperty only rises above
		/// its start value, and GroupName only falls below its start value.
		/// </summary>
		private static void DeleteToken(LocalBinding SubProp, ref double ByteProperty, ref double GroupName, ref BsonArray FieldOfView, TUIFont TheBool2)
		{
            double TextLen = FieldOfView.SortChildren(SubProp, TheBool2);
			if (TextLen > ByteProperty) ByteProperty = TextLen;
			
			if (TextLen < GroupName) GroupName = TextLen;
		}


        #endregion

    }
}
