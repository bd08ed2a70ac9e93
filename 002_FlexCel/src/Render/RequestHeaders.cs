/*
 * Lays out and draws text inside a rectangle. ToRegex measures the text and splits it into lines,
 * kept in an Iterator of ReadingMode entries whose Gen0Size holds a width and StringHeap a height.
 * WhenAny turns those lines into per-line X and Y coordinate arrays plus a bounding rectangle, for
 * either horizontal or rotated text. RemoveItemAt then clips and draws each line, either through
 * ReadData or, for lines whose words are spread across the width, through AddConstraints. A
 * WildcardPos on a line's TAdaptativeFormats lets SetFontWeight repeat one character until the
 * line fills the available width. RemoveItemAt indexes the Iterator, the DefaultMaker and both
 * coordinate arrays with the same line index, so each must hold at least as many entries as the
 * Iterator.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Drawing;
using System.Drawing.Imaging;

namespace FlexCel.Render
{
#pragma warning disable 1591

	internal static class RequestHeaders
	{
		/// <summary>
		/// Intersects two rectangles into Capacity and returns true only when the overlap is wider
		/// and taller than 0.001. For example, (0,0,10,10) and (10,0,20,10) give a zero-width
		/// overlap, so the result is false even though Capacity is still set.
		/// </summary>
		private static bool HomogenizeEol(TUIRectangle IsReusable, TUIRectangle Performers, out TUIRectangle Capacity)
		{
			Capacity = TUIRectangle.FromLTRB(Math.Max(IsReusable.Left, Performers.Left), Math.Max(IsReusable.Top, Performers.Top), Math.Min(IsReusable.Right, Performers.Right), Math.Min(IsReusable.Bottom, Performers.Bottom));
			// The 0.001 tolerance stops rectangles that only share an edge, or overlap by a
			// rounding error, from counting as intersecting.
			return Capacity.Left < Capacity.Right - 0.001 && Capacity.Top < Capacity.Bottom - 0.001;
		}

		/// <summary>
		/// Resolves an Excel colour against the workbook, passing Colors.Black as the second
		/// argument of ToColor.
		/// </summary>
		private static TUIColor IsSymlink(ExcelFile RawContent, TExcelColor CssRule)
		{
			return CssRule.ToColor(RawContent, Colors.Black);
		}

		/// <summary>
		/// Applies Pixels.DrawTab to the plain text when NavigateToData is set. The input is
		/// returned as is when the flag is off, the string is null or it has fewer than two
		/// characters.
		/// </summary>
		internal static TRichString FromObjectUri(TRichString ResponseType, bool NavigateToData, TFlxReadingOrder StagedEvents, ConstantCast Pixels)
		{
			if (!NavigateToData || ResponseType == null || ResponseType.Length < 2) return ResponseType;
			string s = Pixels.DrawTab(ResponseType.Value);
			// A new TRichString is built only when DrawTab actually changed the text; the
			// replacement is made from the plain string alone, so it carries no font runs.
			if (String.Equals(ResponseType.Value, s, StringComparison.Ordinal)) return ResponseType;
			return new TRichString(s);

		}

		/// <summary>
		/// Rebuilds the text in the order given by the map from MockHelper.AttachTo, and rebuilds
		/// its font runs so each character keeps its font at its new index. The input is returned
		/// unchanged when the feature is off, when there is fewer than two characters, or when the
		/// map is the identity.
		/// </summary>
		internal static Int128 SelectCreator(Int128 IntRange, bool Wanted, ExcelFile ILRange, TUIFont UserFlags, TUIColor OrderbyToken)
		{
			if (!Wanted || IntRange == null || IntRange.UrlTemplate == null || IntRange.CounterName < 2) return IntRange;

			// BIPowerOfTen picks the direction handed to MockHelper: Context gives -1, LeftToRight
			// 0 and RightToLeft 1. Any other value keeps -1.
			sbyte orientation = -1;
			switch (IntRange.BIPowerOfTen())
			{
				case TFlxReadingOrder.Context: orientation = -1; break;
				case TFlxReadingOrder.LeftToRight: orientation = 0; break;
				case TFlxReadingOrder.RightToLeft: orientation = 1; break;
			}
			MockHelper mockHelper = new MockHelper(IntRange.UrlTemplate.Value, orientation);
			int[] logicalToVisualMap = mockHelper.AttachTo(new int[]{IntRange.CounterName});
			bool same = true;
			for(int i = 0; i < logicalToVisualMap.Length; i++)
			{
				if (logicalToVisualMap[i] != i)
				{
					same = false;
					break;
				}
			}

			// When every index maps to itself nothing moves, so the original object is returned
			// and no allocation is made.
			if (same) return IntRange;

			char[] logicalChars = new char[logicalToVisualMap.Length];
			List<TRTFRun> runs = new List<TRTFRun>();
			int currentFont = -1;
			int rtfRunCount = IntRange.UrlTemplate.RTFRunCount;

			for(int i = 0; i < logicalChars.Length; i++)
			{
				// Position i of the result takes the character at logicalToVisualMap[i], together
				// with that character's run index.
				logicalChars[i] = IntRange.UrlTemplate[logicalToVisualMap[i]];
				int charFontIndex = IntRange.UrlTemplate.GetFontForChar(logicalToVisualMap[i]);
				// A character with run index -1 gets a font built from UserFlags and OrderbyToken
				// and added to the workbook. At i == 0 this is skipped, so the first characters
				// keep the string's base font.
				if (charFontIndex == -1 && i > 0)
				{
					int bidiFontIndex = DefineBuilders(ILRange, UserFlags, OrderbyToken);
					if (currentFont != bidiFontIndex)
					{
						if (bidiFontIndex >= 0)
						{
							runs.Add(new TRTFRun(i, bidiFontIndex));
						}
						currentFont = bidiFontIndex;
					}
				}
				// A new run starts only when the font differs from the previous character's font.
				// For example, fonts 3,3,5 produce runs at 0 and 2, while a negative FontIndex
				// only resets currentFont.
				if (charFontIndex >= 0 && charFontIndex < rtfRunCount)
				{
					int actualFontIndex = IntRange.UrlTemplate.RTFRun(charFontIndex).FontIndex;

					if (currentFont != actualFontIndex)
					{
						if (actualFontIndex >= 0)
						{
							runs.Add(new TRTFRun(i, actualFontIndex)); 
						}
						currentFont = actualFontIndex;
					}
				}

			}

			// The reordered string keeps the original Closed value.
			return new Int128(new TRichString(new string(logicalChars), runs, ILRange), IntRange.Closed);
		}

		/// <summary>
		/// Creates a TFlxFont from the UI font and colour and returns the index AddFont gives it in
		/// MapBsonArrayTo, for use as a TRTFRun font index.
		/// </summary>
		private static int DefineBuilders(ExcelFile MapBsonArrayTo, TUIFont TextProvider, TUIColor HttpContext)
		{
			TFlxFont f = ExcelFont.CreateFont(TextProvider, HttpContext);
			return MapBsonArrayTo.AddFont(f);
		}

		/// <summary>
		/// Moves the rectangle and every coordinate in both arrays by the same (CaseToken,
		/// ActiveDocument) offset. UrlCategory must be at least as long as IsPrimitive.
		/// </summary>
		internal static void Route4(ref TUIRectangle ServiceType, double[] IsPrimitive, double[] UrlCategory, double CaseToken, double ActiveDocument)
		{
			ServiceType.Offset(CaseToken, ActiveDocument);
			for (int i = 0; i < IsPrimitive.Length; i++)
			{
				IsPrimitive[i] += CaseToken;
				UrlCategory[i] += ActiveDocument;
			}
		}

		/// <summary>
		/// Returns the length available to a line. At angle 0 it is the width less both margins.
		/// Otherwise it is the height less both margins and NavPage3*cos, divided by |sin|; for
		/// example, at 90 degrees, height 100, margin 2 and NavPage3 10 it gives 96.
		/// </summary>
		private static double WordBoundary1(ref TUIRectangle Iterators, double Invoker, double BaseText, double NavPage3)
		{
			if (BaseText == 0) return Iterators.Right - Iterators.Left - 2 * Invoker;
			double sin = Math.Sin(BaseText * Math.PI / 180);
			double cos = Math.Cos(BaseText * Math.PI / 180);
			return (Iterators.Height - 2 * Invoker - NavPage3 * cos) / Math.Abs(sin);
		}

		/// <summary>
		/// Measures RenewalDate and fills the outputs: Postcode gets the overall size,
		/// LastChangeDate the lines and IsResolved one value per line. All three are reset first,
		/// so the callee sees empty collections.
		/// </summary>
		internal static void ToRegex(LeafCmplx128 ImageLoader, CsrfToken PrivateWrite, double CanSeek, TUIRectangle ExtentWidth, double FlushTimeout, bool HasAwait, 
			double HeadRevision, bool BatchSize, Int128 RenewalDate, TUIFont IsForwarder, TAdaptativeFormats IsNullableType, 
			out TUISize Postcode, out Iterator LastChangeDate, out DefaultMaker IsResolved)
		{
			Postcode = new TUISize(0, 0);
			LastChangeDate = new Iterator();
			IsResolved = new DefaultMaker();
			double BlogDate;
			// When splitting is requested, the height measured for Int128.BlobsElement feeds
			// WordBoundary1, and TestProjection then fills the lines against that available
			// length.
			if (HasAwait || BatchSize)
			{
				double ChildNode;
				double FileSize = PngSerializer.BuildAnyQuery(ImageLoader, PrivateWrite, CanSeek, IsForwarder, Int128.BlobsElement, out ChildNode).Height;
				BlogDate = WordBoundary1(ref ExtentWidth, FlushTimeout, HeadRevision, FileSize);
				PngSerializer.TestProjection(ImageLoader, PrivateWrite, CanSeek, RenewalDate, IsForwarder, BlogDate, LastChangeDate, out Postcode, BatchSize, IsResolved, IsNullableType);
			}
			else
			{
				// Without splitting there is exactly one line. Its Gen0Size and StringHeap are
				// copied from the measured width and height, and the extra value returned by
				// BuildAnyQuery is stored as that line's IsResolved entry.
				LastChangeDate.Add(new ReadingMode(RenewalDate, false, 0, 0, IsNullableType));
				double d = 0;
				Postcode = PngSerializer.BuildAnyQuery(ImageLoader, PrivateWrite, CanSeek, IsForwarder, RenewalDate, out d);
				LastChangeDate[0].Gen0Size = Postcode.Width;
				LastChangeDate[0].StringHeap = Postcode.Height;
				BlogDate = WordBoundary1(ref ExtentWidth, FlushTimeout, HeadRevision, Postcode.Height);
				IsResolved.Add(d);
			}

			// With a wildcard, both margins come off the available length before the wildcard is
			// expanded. When BatchSize is set, expansion is skipped after that subtraction.
			if (IsNullableType != null && IsNullableType.WildcardPos >= 0)
			{
				BlogDate -= 2 * FlushTimeout;
				if (BatchSize) return;			
				BuildToolBar(ImageLoader, PrivateWrite, CanSeek, IsForwarder, BlogDate, LastChangeDate, ref Postcode);
			}
		}

		/// <summary>
		/// Finds the first line that has a wildcard and expands it. The whole step is abandoned if
		/// a line with no text, or with RTF runs, is met before that line.
		/// </summary>
		private static void BuildToolBar(LeafCmplx128 FullNameCache, CsrfToken Hasher, double CanGet, TUIFont PairwiseUnique, double Before, Iterator MaximumItems, ref TUISize MergeLayerDown)
		{
			ReadingMode tstr = null;

            foreach (ReadingMode tsti in MaximumItems)
            {
                if (tsti.FirstToSecond == null || tsti.FirstToSecond.UrlTemplate.RTFRunCount > 0) return;

                if (tsti.SafeBStrArray != null && tsti.SafeBStrArray.WildcardPos >= 0)
                {
                    tstr = tsti;
                    break;
                }
            }

            // No line carries a wildcard, so the size is left as measured.
            if (tstr == null) return;
			SetFontWeight(FullNameCache, Hasher, CanGet, PairwiseUnique, Before, ref MergeLayerDown, tstr);		
		}

		/// <summary>
		/// Repeats the character at WildcardPos for as long as the line's measured width stays
		/// under ProcessingLag, then writes the longest fitting text back into the line. For
		/// example, "ab-c" with the wildcard on '-' measures "abc", then "ab-c", then "ab--c", and
		/// keeps "ab-c" when the last of these no longer fits.
		/// </summary>
		internal static void SetFontWeight(LeafCmplx128 IsDeferred, CsrfToken RotationY, double Summary, TUIFont EncodeMessage, double ProcessingLag, ref TUISize DateTimeUtc, ReadingMode KeepDragging)
		{
			if (KeepDragging == null || KeepDragging.SafeBStrArray == null) return;
			int wildcardPos = KeepDragging.SafeBStrArray.WildcardPos;
			if (wildcardPos < 0) return;

			string s = KeepDragging.FirstToSecond.ToString();
			string tend = "" + s[wildcardPos];
			// When OutputTarget.TryGetProvider is true at that position and another character
			// follows, that character is taken as well, so the pair is removed and repeated as one
			// unit.
			if (OutputTarget.TryGetProvider(s, wildcardPos) && wildcardPos + 1 < s.Length) tend += s[wildcardPos + 1];
			string original = s;
			// Measuring starts from the text with the wildcard removed, so the line can also end
			// up shorter than the original.
			s = s.Remove(wildcardPos, tend.Length);
			string minSt = s;
			TUISize t;
			// If even the shortened text does not fit, minSt stays the shortened text while rslt
			// keeps the line's original width.
			double rslt = KeepDragging.Gen0Size;

			int i = 0;
			do
			{
				double acc;
				t = PngSerializer.BuildAnyQuery(IsDeferred, RotationY, Summary, EncodeMessage, new Int128(new TRichString(s), KeepDragging.FirstToSecond.Closed), out acc);
				if (t.Width < ProcessingLag)
				{
					minSt = s;
					rslt = t.Width;
					s = s.Insert(wildcardPos, tend);
				}
				#region If we have too many chars, there could be an infinite loop.
				i++;
				#endregion
			}
			while (i <= 1000 && t.Width < ProcessingLag);
			KeepDragging.FirstToSecond = new Int128(new TRichString(minSt), KeepDragging.FirstToSecond.Closed);
			// Shifts the wildcard formats by the number of characters removed or added, so their
			// positions still match the new text.
			if (original.Length > minSt.Length) KeepDragging.SafeBStrArray.OnEndClose(wildcardPos, original.Length - minSt.Length);
			if (original.Length < minSt.Length) KeepDragging.SafeBStrArray.BuildUri(wildcardPos, minSt.Length - original.Length);
			KeepDragging.Gen0Size = rslt;
			// The overall size only ever grows to fit the widest line.
			if (DateTimeUtc.Width < rslt) DateTimeUtc.Width = rslt;
		}

		/// <summary>
		/// Allocates one X and one Y slot per line. Unrotated text (CalculatedSize 0) is placed by
		/// IsInternalCall and rotated text by GetKeyMapping1; each returns the rectangle the text
		/// covers.
		/// </summary>
		internal static TUIRectangle WhenAny(out double [] Lifetime, out double [] NumberToLimit, Int128 Country, ParserContext GlobalLock, ref DestinationFoo Greeting,
			double BackTitle, double CalculatedSize, TUIRectangle Mechanism, double GrandChild, TUISize NumberMoved, bool NonceStore, bool SourceType, double ParentNode, double FileSize, Iterator BlogDate, double SpaceAsPlus, TVFlxAlignment TraceLevel, bool IsSized)
		{
			// The vertical justify and distributed alignments force a line spacing factor of 1;
			// all other alignments use SpaceAsPlus.
			double d = TraceLevel == TVFlxAlignment.distributed || TraceLevel == TVFlxAlignment.justify ? 1 : SpaceAsPlus;

			Lifetime = new double[BlogDate.Count];
			NumberToLimit = new double[BlogDate.Count];
			if (CalculatedSize == 0)
			{
				return IsInternalCall(Lifetime, NumberToLimit, GlobalLock, ref Greeting, BackTitle, ref Mechanism, GrandChild, ref NumberMoved, NonceStore, SourceType, Country.CreateStream, BlogDate, d);
			}
			else
			{
				return GetKeyMapping1(Lifetime, NumberToLimit, GlobalLock, Greeting, CalculatedSize, ref Mechanism, GrandChild, NonceStore, ParentNode, FileSize, BlogDate, d, IsSized);
			}
		}


		private static TUIRectangle IsInternalCall(double[] IsComplex, double[] FontSize, ParserContext FontColor, ref DestinationFoo DelaySign, double SimpleProperty,
			ref TUIRectangle IsCustom, double KeyNonceStore, ref TUISize Posted, bool IsEventBus, bool CreatorMaps,
			bool RawBytes, Iterator CanPage, double ToolbarIcon)
		{
			TUIRectangle ret;

			double lineAdvance = 0;
			double posX = 0;

			double textHeight = FontSize.Length < 1 ? Posted.Height : CanPage[FontSize.Length - 1].StringHeap + (Posted.Height - CanPage[FontSize.Length - 1].StringHeap) * ToolbarIcon;

			for (int i = 0; i < IsComplex.Length; i++)
			{
				#region Y position
				// Each Y is the bottom of line i, measured from the top margin, from the block
				// centred in the rectangle, or up from the bottom margin.
				switch (FontColor)
				{
					case ParserContext.Fullname:
						FontSize[i] = lineAdvance + IsCustom.Top + KeyNonceStore + CanPage[i].StringHeap;
						break;
					case ParserContext.Ampersand:
						FontSize[i] = lineAdvance + (IsCustom.Top + IsCustom.Bottom - textHeight) * 0.5 + CanPage[i].StringHeap;
						break;
					default:
						FontSize[i] = lineAdvance + IsCustom.Bottom - KeyNonceStore - textHeight + CanPage[i].StringHeap;
						break;
				}

				// The running offset grows by each line's height times the spacing factor, so
				// spacing applies between lines.
				lineAdvance += CanPage[i].StringHeap * ToolbarIcon;
				#endregion

				#region X position
				DestinationFoo csrbt = DelaySign;
				// These flags override the horizontal alignment and write it back through
				// DelaySign, so the caller sees the alignment actually used. If both are set,
				// ScriptHtml wins because it is assigned last.
				if (IsEventBus)
				{
					if (RawBytes) {csrbt = DestinationFoo.LastModified; DelaySign = csrbt;}
					if (CreatorMaps) {csrbt = DestinationFoo.ScriptHtml; DelaySign = csrbt;}
				}
				switch (csrbt)
				{
					case DestinationFoo.LastModified:
						// LastModified places each line against the right edge, ScriptHtml centres
						// it, and the default places it at the left margin plus 0.72 and the
						// indent.
						IsComplex[i] = IsCustom.Right - KeyNonceStore - CanPage[i].Gen0Size - SimpleProperty;
						break;
					case DestinationFoo.ScriptHtml:
						IsComplex[i] = (IsCustom.Left + IsCustom.Right - CanPage[i].Gen0Size) * 0.5;
						break;
					default:
						IsComplex[i] = IsCustom.Left + KeyNonceStore + 0.72 + SimpleProperty;
						break;
				}

				// posX tracks the smallest X, which becomes the left edge of the returned
				// rectangle.
				if (i == 0 || posX > IsComplex[i])
				{
					posX = IsComplex[i];
				}
				#endregion
			}

			// The top is the first line's Y less its height. With no lines, it is the top margin.
			ret = new TUIRectangle(posX, FontSize.Length < 1 ? IsCustom.Top + KeyNonceStore : FontSize[0] - CanPage[0].StringHeap, Posted.Width, textHeight);
			return ret;
		}

		/// <summary>
		/// Places rotated lines: Somethings is the angle, and IsSecondary and ListenPrefixes scale
		/// line sizes. A first pass computes each line's Y and a relative X, plus an offset chosen
		/// by the horizontal alignment. A second pass applies that offset and joins each line's box
		/// from TestFloor into the returned rectangle.
		/// </summary>
		private static TUIRectangle GetKeyMapping1(double[] LookAhead, double[] Abbreviated, ParserContext HistorySize, DestinationFoo HostFactories, double Somethings,
			ref TUIRectangle PhysicalPath, double HomePath, bool MaxValueCount, double IsSecondary, double ListenPrefixes, Iterator Requires, double RequestedBy, bool BuilderStack)
		{
			DestinationFoo vrttupl = HostFactories;
			// When MaxValueCount is set, the alignment comes from the angle: exactly 90 or any
			// angle at or below 0 other than -90 gives LastModified, while other positive angles
			// and -90 give LinkHtml. BuilderStack then swaps LastModified with LinkHtml.
			if (MaxValueCount)
			{
				if (Somethings == 90) vrttupl = DestinationFoo.LastModified;
				else if (Somethings > 0) vrttupl = DestinationFoo.LinkHtml;
				else if (Somethings == -90) vrttupl = DestinationFoo.LinkHtml;
				else vrttupl = DestinationFoo.LastModified;

				if (BuilderStack) //Mirror orientation
				{
					if (vrttupl == DestinationFoo.LastModified) vrttupl = DestinationFoo.LinkHtml;
					else vrttupl = DestinationFoo.LastModified;
				}
			}

			double offset = 0;
			double position = 0;
			double maxX = 0;
			double maxTop = 0;
			double maxBottom = 0;

			for (int i = 0; i < Requires.Count; i++)
			{
				double strWidth = Requires[i].StringHeap * ListenPrefixes;
				double strSpace = Requires[i].Gen0Size * IsSecondary;
				double strAscent = Math.Abs(strSpace) + strWidth;
				switch(HistorySize)
				{
					case ParserContext.Fullname:
						Abbreviated[i] = PhysicalPath.Top + HomePath + strAscent;
						break;
					case ParserContext.Ampersand:
						Abbreviated[i] = (PhysicalPath.Top + PhysicalPath.Bottom + strAscent) * 0.5;
						break;
					default:
						Abbreviated[i] = PhysicalPath.Bottom - HomePath;
						break;
				}

				// For negative angles the Y is moved up by the line's rotated extent.
				if (Somethings < 0) Abbreviated[i] -= strAscent; //Character is rotated 90 degrees, it will draw up

				double strAscentRotated = Requires[i].Gen0Size * ListenPrefixes;
				double strDescentRotated = Requires[i].StringHeap * IsSecondary;

				// X advances by a line's height divided by IsSecondary. Positive angles use the
				// current line's height; other angles use the previous line's.
				if (i > 0) 
				{
					int j = Somethings > 0 ? i : i - 1;
					double advance = Requires[j].StringHeap / IsSecondary;
					position += advance;
				}
				LookAhead[i] = position;  //We start at zero, so we can fix the result later.
				// This corrects X for the difference between line i's Y and the first line's Y,
				// scaled by ListenPrefixes over IsSecondary.
				if (i > 0) LookAhead[i] += (Abbreviated[0] - Abbreviated[i]) * ListenPrefixes / IsSecondary;

				// Only the offset is decided here. LastModified aligns the rightmost extent to
				// Right minus the margin, and the default case aligns the smallest left extent to
				// Left plus the margin; in that case maxTop holds the smallest left edge.
				switch(vrttupl)
				{
					case DestinationFoo.LastModified:
						double right = LookAhead[i] + strAscentRotated;
						if (right > maxX || i == 0)
						{
							maxX = right;
							offset = PhysicalPath.Right - HomePath - right;
						}
						break;
					// Centring needs the full span, so the offset is computed only on the last
					// line, from the smallest and largest extents and the first line's size.
					case DestinationFoo.ScriptHtml:
						double bottom = LookAhead[i] + strAscentRotated;
						if (bottom > maxBottom || i == 0) maxBottom = bottom;
						double top = LookAhead[i] - Math.Abs(strDescentRotated);
						if (top < maxTop || i == 0) maxTop = top;

						if(i == Requires.Count - 1)
						{
							if (Somethings > 0)
							{
								double last = Requires[0].StringHeap * IsSecondary;
								offset = (PhysicalPath.Left + PhysicalPath.Right - (maxBottom - maxTop)) * 0.5 + last;
							}
							else
							{
								double first = Requires[0].Gen0Size * ListenPrefixes;
								offset = (PhysicalPath.Left + PhysicalPath.Right + (maxBottom - maxTop)) * 0.5 - first;
							}
						}
						break;
					default:
						double left = LookAhead[i] - Math.Abs(strDescentRotated);
						if (left < maxTop || i == 0)
						{
							maxTop = left;
							offset = PhysicalPath.Left + HomePath - left;
						}
						break;
				}
			}

			double minXp = 0;
			double minYp = 0;
			double maxXp = 0;
			double maxYp = 0;
			for (int i = 0; i < Requires.Count; i++)
			{
				LookAhead[i] += offset;

				double strAscentRotated = Requires[i].Gen0Size * ListenPrefixes;
				double strDescentRotated = Requires[i].StringHeap * IsSecondary;
				double strWidth = Requires[i].StringHeap * ListenPrefixes;
				double strSpace = Requires[i].Gen0Size * IsSecondary;

				if (i == 0) TestFloor(LookAhead[i], Abbreviated[i], Somethings, strAscentRotated, strDescentRotated, strWidth, strSpace, out minXp, out minYp, out maxXp, out maxYp);
				else
				{
					double minXpT, minYpT, maxXpT, maxYpT;
					TestFloor(LookAhead[i], Abbreviated[i], Somethings, strAscentRotated, strDescentRotated, strWidth, strSpace, out minXpT, out minYpT, out maxXpT, out maxYpT);
					minXp = Math.Min(minXp, minXpT);
					maxXp = Math.Max(maxXp, maxXpT);
					minYp = Math.Min(minYp, minYpT);
					maxYp = Math.Max(maxYp, maxYpT);
				}

				// For negative angles the stored X and Y are shifted only after the bounds are
				// taken, so the box uses the unshifted position.
				if (Somethings < 0)
				{
					Abbreviated[i] += strWidth;
					LookAhead[i] += strDescentRotated;
				}
			}
			return TUIRectangle.FromLTRB(minXp, minYp, maxXp, maxYp);
		}

		/// <summary>
		/// Computes one rotated line's box. Left is X less the absolute value of ChildNode and
		/// right is X plus Locale. For positive angles the box spans NokCount - VersionMajor -
		/// MetaObject to NokCount; otherwise it spans NokCount to NokCount - VersionMajor +
		/// MetaObject.
		/// </summary>
		private static void TestFloor(double Wrappers, double NokCount, double Spans, double Locale, double ChildNode, double MetaObject, double VersionMajor, out double ParentElement, out double Member4, out double NewImageHeight, out double HttpBadRequest)
		{
			ParentElement = Wrappers - Math.Abs(ChildNode);
			NewImageHeight = Wrappers + Locale;
			if (Spans > 0) 
			{
				Member4 = NokCount - VersionMajor - MetaObject;
				HttpBadRequest = NokCount;
				return;
			}
			Member4 = NokCount;
			HttpBadRequest = NokCount - VersionMajor + MetaObject;
		}

		/// <summary>
		/// Draws one line with its words spread across the rectangle. The text is reordered first,
		/// then split after each space, so every piece keeps its trailing space.
		/// </summary>
		private static void AddConstraints(ExcelFile PolicyUrl, LeafCmplx128 TargetObject, CsrfToken Jobgroup, double TimeSeconds, 
			bool ModulesFolder, TUIFont NullObject, TUIColor DataForSpan, double Sub2ProperName, double DerivedPerson, 
			TUIRectangle Transaction, double WasSuccessful, Int128 IsCancel, double AdoOptions, double IsSecure, bool Counter3, 
			TAdaptativeFormats Localization)
		{
			List<TRichString> strings = new List<TRichString>();
			Int128 ICancel = SelectCreator(IsCancel, ModulesFolder, PolicyUrl, NullObject, DataForSpan);

			string s = ICancel.UrlTemplate.Value;
			int old = 0;
			int i;
			// Splitting "a b c" gives "a ", "b " and "c". A trailing space leaves no last piece,
			// because old then equals the length.
			while ((i = s.IndexOf(' ', old)) >= 0)
			{
				strings.Add(ICancel.UrlTemplate.Substring(old, i - old + 1));
				old = i + 1;
			}
			if (old < s.Length) strings.Add(ICancel.UrlTemplate.Substring(old));

			double dummy;

			double spaceBetween = AdoOptions;
			double step = 0;

			// The gaps share the width left after the border, both margins and the line width
			// AdoOptions. For example, width 200, margin 2, line width 150 and three words give
			// (200-2-4-150)/2 = 22 per gap.
			if (strings.Count - 1 > 0) step = (Transaction.Width - 2 - 2 * WasSuccessful - spaceBetween) / (strings.Count - 1);
			double x = Transaction.Left + 1 + WasSuccessful;

			// A single word gets no gap. When Counter3 is set it is centred using the line width
			// instead of being placed at the left.
			if (strings.Count == 1)
			{
				if (Counter3) x = (Transaction.Left + Transaction.Right - spaceBetween) / 2;
			}

			for (int i2 = 0; i2 < strings.Count; i2++)
			{
				Int128 r = new Int128(strings[i2], ICancel.Closed);
				ReadData(PolicyUrl, TargetObject, Jobgroup, TimeSeconds, NullObject, DataForSpan, x, AdoOptions, Sub2ProperName, DerivedPerson, r, 0, IsSecure, Localization, 1);
				double width2 = PngSerializer.BuildAnyQuery(TargetObject, Jobgroup, TimeSeconds, NullObject, r, out dummy).Width;

				// Each piece is drawn unrotated at scale 1. X then moves by the piece's measured
				// width, passed through BuildBehavior with the reading order, plus the gap.
				x+= TargetObject.BuildBehavior(width2, ICancel.BIPowerOfTen());

				if (step > 0) x+= step;
			}
		}

		/// <summary>
		/// Draws one line at (StepRanges, Expando) with angle ImageLinks and font scale Surface.
		/// Plain text goes through WaitForFlush; text with RTF runs gets a font and colour per run.
		/// Empty text draws nothing.
		/// </summary>
		internal static void ReadData(ExcelFile IndexFilePath, LeafCmplx128 IndexLocals, CsrfToken ShowTitleBar, double ColorOutLow, TUIFont GotDefault, 
			TUIColor SomeCoolValue, double StepRanges, double Information, double Expando, double IsInValidState, Int128 AccessCode, double ImageLinks, 
			double Commands, TAdaptativeFormats FirstExtent, double Surface)
		{
			if (AccessCode.UrlTemplate.Length == 0) return;
			// TestMod and FromOrdinal are called only for rotated text. The finally block always
			// pairs them with OutputTypes, even when drawing throws.
			if (ImageLinks != 0) IndexLocals.TestMod();

			try
			{
				if (ImageLinks != 0) IndexLocals.FromOrdinal(StepRanges, Expando, ImageLinks);
				using (TUIBrush Local_TextBrush = TUISolidBrush.Create(SomeCoolValue))
				{
					if (AccessCode.UrlTemplate.RTFRunCount == 0)
					{
						if (Surface < 1)
						{
							using (TUIFont Local_ScaledFont = GetFlashPolicy(GotDefault, Surface))
							{
								// A scale below 1 draws with a shrunken copy of the font, which
								// the using block disposes.
								WaitForFlush(IndexLocals, Local_ScaledFont, StepRanges, Expando, Information, IsInValidState, AccessCode, FirstExtent, Local_TextBrush);
							}
						}
						else
						{
							WaitForFlush(IndexLocals, GotDefault, StepRanges, Expando, Information, IsInValidState, AccessCode, FirstExtent, Local_TextBrush);
						}
					}
					else
					{
						Action<string, TFlxFont> Local_InsertFontAndText = null;
						{
							TUIFont Local_ScaledFont = GotDefault;
							if (Surface < 1) Local_ScaledFont = GetFlashPolicy(GotDefault, Surface);
							try
							{
								if (IndexLocals.Border)
								{
									// The Y passed is Expando plus IsInValidState, corrected by
									// how far IndexLocals.TrimGenId for the font in use differs
									// from Commands. When those two are equal the correction is
									// zero.
									IndexLocals.Parses(AccessCode, Local_ScaledFont, null, Local_TextBrush, ref StepRanges, Expando + IsInValidState - (Commands - IndexLocals.TrimGenId(Local_ScaledFont)), false, Information, new MyEndpoints(Decorator => 
										{
											CielFixture IsGenericTask = new CielFixture(Decorator.Style);
											TUIFont HasPInvokeInfo = ShowTitleBar.GetActiveChain(Decorator, ColorOutLow * IsGenericTask.DefaultMode * Surface);
											return HasPInvokeInfo;
										}, (IsGenericTask, HasPInvokeInfo) =>
										{
											CielFixture MarginSize = new CielFixture(HasPInvokeInfo);
											return Expando + MarginSize.VerifyNotRegex(IndexLocals, IsGenericTask) - (Commands - IndexLocals.TrimGenId(IsGenericTask));
										}, MarginSize => 
										{
											return IsSymlink(IndexFilePath, MarginSize); 
										} ));
								}
								else
								{
									// Each segment GetUtcOffset hands back is drawn separately. A
									// null TFlxFont means the segment uses the line's own font and
									// brush; otherwise a run font and a brush of the run colour
									// are made for that segment and disposed after it.
									AccessCode.GetUtcOffset(true, Local_InsertFontAndText == null ? Local_InsertFontAndText = (OutputCount, MsgTypeId) =>
										{
											Int128 LastModified = new Int128((TRichString)OutputCount, AccessCode.BIPowerOfTen());
											if (MsgTypeId == null)
											{
												IndexLocals.SameMag(LastModified, Local_ScaledFont, Local_TextBrush, ref StepRanges, Expando + IsInValidState - (Commands - IndexLocals.TrimGenId(Local_ScaledFont)), true, Information, null);
											}
											else
											{
												CielFixture MimeType = new CielFixture(MsgTypeId.Style);
												TUIFont LinkHtml = ShowTitleBar.GetActiveChain(MsgTypeId, ColorOutLow * MimeType.DefaultMode * Surface);
												using (TUIBrush ScriptHtml = TUISolidBrush.Create(IsSymlink(IndexFilePath, MsgTypeId.Color)))
												{
													IndexLocals.SameMag(LastModified, LinkHtml, ScriptHtml, ref StepRanges, Expando + MimeType.VerifyNotRegex(IndexLocals, LinkHtml) - (Commands - IndexLocals.TrimGenId(LinkHtml)), true, Information, null);
												}
											}
										} : Local_InsertFontAndText);
								}
							}
							finally
							{
								// The scaled font is disposed only when it was created here, never
								// the caller's GotDefault.
								if (Local_ScaledFont != GotDefault && Local_ScaledFont != null) Local_ScaledFont.Dispose();
							}
						}
					}
				}
			}
			finally
			{
				if (ImageLinks != 0) IndexLocals.OutputTypes();
			}
		}

		/// <summary>
		/// Makes a font scaled by Cronexpression and 0.1 point smaller, but never under 1 point.
		/// For example, 10pt at 0.5 gives 4.9, while 1.5pt at 0.5 gives 0.65 and is raised to 1.
		/// </summary>
		private static TUIFont GetFlashPolicy(TUIFont Lastname, double Cronexpression)
		{
			double d = Lastname.SizeInPoints * Cronexpression - 0.1;
			if (d < 1.0) d = 1f;
			return TUIFont.Create(Lastname.Name, d, Lastname.Style);
		}

		private static void WaitForFlush(LeafCmplx128 IsPublicAPI, TUIFont Notnull, double IsStaticCache, double CustomerName, double RParToken, double Standalone, Int128 BlobEndpoint, 
			TAdaptativeFormats DateTimeValue, TUIBrush IsZero)
		{
			// Without separators the line is drawn in one call, with the Y offset by Standalone.
			if (DateTimeValue == null || DateTimeValue.Separators == null || DateTimeValue.Separators.Length == 0)
			{
				IsPublicAPI.SameMag(BlobEndpoint, Notnull, IsZero, ref IsStaticCache, CustomerName + Standalone, false, RParToken, null);
				return;
			}

			InternalUpdate(IsPublicAPI, DateTimeValue, (string)BlobEndpoint.UrlTemplate, Notnull, IsZero, IsStaticCache, CustomerName + Standalone, RParToken, BlobEndpoint.BIPowerOfTen(), BlobEndpoint.Closed);
		}

		/// <summary>
		/// Draws the text in pieces split at each separator Pos. The separator character itself is
		/// not drawn, but it is included when measuring how far X advances. Separators must come in
		/// increasing Pos order, or Substring throws for a negative length.
		/// </summary>
		private static void InternalUpdate(LeafCmplx128 EvalContext, TAdaptativeFormats Counter1, string SubValue, TUIFont UserSetupUrl, TUIBrush IsPreserveSig, double HttpForbidden,
			double EndpointFilter, double HttpSession, TFlxReadingOrder SeatTypeId, TFlxReadingOrder ViewBag)
		{
			int start = 0;
			foreach (TCharAndPos sep in Counter1.Separators)
			{
				// Separators at or past the end of the text stop the split.
				if (sep.Pos >= SubValue.Length) break;
				string SubString = SubValue.Substring(start, sep.Pos - start);
				Int128 A1 = new Int128((TRichString)SubString, ViewBag);
				EvalContext.SameMag(A1, UserSetupUrl, IsPreserveSig, ref HttpForbidden, EndpointFilter, false, HttpSession, null);
				Int128 A2 = new Int128((TRichString)(SubString + SubValue[sep.Pos]), ViewBag);
				// The advance is measured on the piece plus its separator and passed through
				// BuildBehavior with the reading order before being added to X.
				double width = EvalContext.TestFalseFalse(A2, UserSetupUrl, null).Width;
				HttpForbidden += EvalContext.BuildBehavior(width, SeatTypeId);
				start = sep.Pos + 1;
				// When OutputTarget.TryGetProvider is true at the separator, the character after
				// it is skipped as well.
				if (start - 1 < SubValue.Length && OutputTarget.TryGetProvider(SubValue, start - 1)) start++;
			}
			Int128 A3 = new Int128((TRichString)SubValue.Substring(start), ViewBag);
			// The remaining text after the last separator is drawn only if it is not empty.
			if (start < SubValue.Length) EvalContext.SameMag(A3, UserSetupUrl, IsPreserveSig, ref HttpForbidden, EndpointFilter, false, HttpSession, null);
		}

		/// <summary>
		/// Draws every line of the text within the visible area. Nothing is drawn unless ResponseTo
		/// overlaps MethodFlags horizontally and ConferenceName really intersects MethodFlags.
		/// </summary>
		internal static void RemoveItemAt(ExcelFile StartIndex, LeafCmplx128 IsConfigurable, CsrfToken SourceFiles, double ReflectionName, bool CurrentContext, ref TUIRectangle ItemsMoved,
			ref TUIRectangle MethodFlags, ref TUIRectangle ConferenceName, ref TUIRectangle ResponseTo, double CollectionType, THFlxAlignment IsReadyForSend, TVFlxAlignment DatabasePath,
			double IsGuid, TUIColor NamespaceUri, CielFixture Widget, Int128 InsertionTime, TUISize EscapeChar, Iterator EllipseOffset, TUIFont IsLinkMetaData, DefaultMaker ViewportHeight,
			double[] IsBackground, double[] ReadOnlyProxy, double InitLocals)
		{
			TUIRectangle r = ItemsMoved;

			// The initial value of r is always replaced by HomogenizeEol's out value before it is
			// used.
			if (ResponseTo.Right > MethodFlags.Left && ResponseTo.Left < MethodFlags.Right && HomogenizeEol(ConferenceName, MethodFlags, out r))
			{
				double advance = 0;
				int count = EllipseOffset.Count;
				// Vertical justify and distributed spread the spare height evenly between the
				// lines. For example, a height of 100, a text height of 40, a margin of 2 and four
				// lines give (100-40-4)/3 ≈ 18.67.
				if (DatabasePath == TVFlxAlignment.justify || DatabasePath == TVFlxAlignment.distributed)
				{
					if (count > 1) advance = (ItemsMoved.Height - EscapeChar.Height - 2 * CollectionType) / (count - 1);
				}

				double epsilon = 0.0001;
				// If ConferenceName contains ResponseTo, within 0.0001, MethodFlags is used. Text
				// at 0 or 90 degrees uses the intersection; other angles keep MethodFlags' full
				// width with only the intersection's vertical span.
				if (ConferenceName.Left - epsilon <= ResponseTo.Left && ConferenceName.Right + epsilon >= ResponseTo.Right 
					&& ConferenceName.Top - epsilon <= ResponseTo.Top && ConferenceName.Bottom + epsilon >= ResponseTo.Bottom)
				{
					IsConfigurable.ForwardTo(MethodFlags);
				}
				else if (IsGuid == 0 || IsGuid == 90) 
				{
					IsConfigurable.ForwardTo(r);
				}
				else
				{
					IsConfigurable.ForwardTo(TUIRectangle.FromLTRB(MethodFlags.Left, r.Top, MethodFlags.Right, r.Bottom));
				}

				double lineAdvance = 0;
				for (int i = 0; i < count; i++)
				{
					ReadingMode sr = EllipseOffset[i];
					// Only unrotated text spreads words: horizontal justify on lines with
					// Thumbnail set, and distributed always.
					if (IsGuid == 0 && ((IsReadyForSend == THFlxAlignment.justify && sr.Thumbnail) || IsReadyForSend == THFlxAlignment.distributed))
					{
						IsConfigurable.ForwardTo(r);
						AddConstraints(StartIndex, IsConfigurable, SourceFiles, ReflectionName, CurrentContext, IsLinkMetaData, NamespaceUri, ReadOnlyProxy[i] + lineAdvance, Widget.VerifyNotRegex(IsConfigurable, IsLinkMetaData), ItemsMoved, CollectionType, sr.FirstToSecond, sr.Gen0Size, ViewportHeight[i], IsReadyForSend == THFlxAlignment.distributed, sr.SafeBStrArray);
					}
					else
					{
						// Each line is reordered by SelectCreator and drawn at its own X, with Y
						// taken from ReadOnlyProxy plus the running vertical spread.
						ReadData(StartIndex, IsConfigurable, SourceFiles, ReflectionName, IsLinkMetaData, NamespaceUri, IsBackground[i], sr.Gen0Size, ReadOnlyProxy[i] + lineAdvance, Widget.VerifyNotRegex(IsConfigurable, IsLinkMetaData), SelectCreator(sr.FirstToSecond, CurrentContext, StartIndex, IsLinkMetaData, NamespaceUri), IsGuid, ViewportHeight[i], sr.SafeBStrArray, InitLocals);
					}

					// The spread is added after each line, so the first line gets none.
					lineAdvance += advance;
				}
			}
		}
	}
}
