/*
 * Measures, wraps, positions and draws a block of rich text inside a rectangle, with support for
 * rotation, justified or distributed alignment, reordering of mixed-direction text and a
 * repeatable fill character. CreateItems measures the text and splits it into StreamResponse
 * lines, and GetCacheList and OptimizeMacros can then widen the first line that has a WildcardPos.
 * OnCollapsing turns those lines into per-line x and y arrays and a bounding rectangle, using
 * GetKey for unrotated text and MaskAvg for rotated text. GetNodeAt takes per-line x and y arrays
 * of that shape and draws each line through DoFindOne, or through Test0Take when words must be
 * spread across the width.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal static class _Source
	{
		/// <summary>
		/// Computes the intersection of the two rectangles into ErrorPrinter. It returns true only
		/// when the intersection is wider and taller than 0.001, so rectangles that merely touch
		/// count as not overlapping.
		/// </summary>
		private static bool SetArguments(TUIRectangle Artist, TUIRectangle Repository, out TUIRectangle ErrorPrinter)
		{
			ErrorPrinter = TUIRectangle.FromLTRB(Math.Max(Artist.Left, Repository.Left), Math.Max(Artist.Top, Repository.Top), Math.Min(Artist.Right, Repository.Right), Math.Min(Artist.Bottom, Repository.Bottom));
			return ErrorPrinter.Left < ErrorPrinter.Right - 0.001 && ErrorPrinter.Top < ErrorPrinter.Bottom - 0.001;
		}

		/// <summary>
		/// Resolves an Excel color against the workbook, with black as the fallback passed to
		/// ToColor.
		/// </summary>
		private static TUIColor DoTiming(ExcelFile RecursionLimit, TExcelColor TextWrapping)
		{
			return TextWrapping.ToColor(RecursionLimit, Colors.Black);
		}

		/// <summary>
		/// The first character whose MakeGoTo kind is 6 or less decides the result: kinds up to 2
		/// give false and kinds 3 to 6 give true. An empty string, or one with no such character,
		/// gives false.
		/// </summary>
		internal static bool Normal(string HasPublicKey)
		{
			for (int i = 0; i < HasPublicKey.Length; i++)
			{
				// Characters of kind 7 or higher are skipped, so scanning continues to the next
				// character.
				sbyte CharKind = TDelegate.MakeGoTo(HasPublicKey[i]);
				if (CharKind <= 2) return false;
				if (CharKind <= 6) return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the input unchanged when the flag is off, the text is null or the text has fewer
		/// than two characters. Otherwise the text is passed through DetachEvents.
		/// </summary>
		internal static TRichString SetData(TRichString IgnoreFailures, bool DoIndent, TFlxReadingOrder JobFiles)
		{
			{
				if (!DoIndent || IgnoreFailures == null || IgnoreFailures.Length < 2) return IgnoreFailures;
				int ArrayPosition = 0;

				OutliningData AmlList = new OutliningData(ArrayPosition + 8);
				string modes = AmlList.DetachEvents(IgnoreFailures.Value);
				// When DetachEvents changes nothing, the original instance is returned, so its
				// rich formatting survives. A changed result is rebuilt as a plain TRichString
				// without runs.
				if (String.Equals(IgnoreFailures.Value, modes, StringComparison.Ordinal)) return IgnoreFailures;
				return new TRichString(modes);
			}
		}

		/// <summary>
		/// Reorders the characters of the text into display order using TDelegate. Null text, text
		/// shorter than two characters or a false flag return the input as is.
		/// </summary>
		internal static TRichString MatchTags(TRichString CloseCount, bool LastEvent, TFlxReadingOrder EmployeeId)
		{
			if (!LastEvent || CloseCount == null || CloseCount.Length < 2) return CloseCount;
	
			// Context, or any value not listed, maps to -1, left-to-right maps to 0 and
			// right-to-left maps to 1 for the TDelegate constructor.
			sbyte ReadingOrderValue = -1;
			switch(EmployeeId)
			{
				case TFlxReadingOrder.Context: ReadingOrderValue = -1; break;
				case TFlxReadingOrder.LeftToRight: ReadingOrderValue = 0; break;
				case TFlxReadingOrder.RightToLeft: ReadingOrderValue = 1; break;
			}
			TDelegate Bidi = new TDelegate(CloseCount.Value, ReadingOrderValue);

			// Levels maps each display position to a source index. If it is the identity map, the
			// original rich string, with its formatting, is returned.
			int[] Levels = Bidi.ArrayUShort(new int[]{CloseCount.Length});

			bool HasChanged = false;
			for (int i = 0; i < Levels.Length; i++)
			{
				if (Levels[i] != i)
				{
					HasChanged = true;
					break;
				}
			}
			if (!HasChanged) return CloseCount;

			char[] NewText = new char[Levels.Length];
			for (int i = 0; i < NewText.Length; i++)
			{
				// The string is built by gathering source characters. For example, Levels {2,1,0}
				// on "abc" gives "cba". The new TRichString carries no font runs.
				NewText[i] = CloseCount[Levels[i]];
			}
			return new TRichString(new string(NewText));
		}

		/// <summary>
		/// Shifts the rectangle and every per-line coordinate by the same dx and dy. SizeLimit must
		/// be at least as long as ParsedValue.
		/// </summary>
		internal static void AddData(ref TUIRectangle Replacement, double[] ParsedValue, double[] SizeLimit, double MyCookie, double EmailHash)
		{
			Replacement.Offset(MyCookie, EmailHash);
			for (int i = 0; i < ParsedValue.Length; i++)
			{
				ParsedValue[i] += MyCookie;
				SizeLimit[i] += EmailHash;
			}
		}

		/// <summary>
		/// Returns the width available to a text line. Unrotated text gets the rectangle width
		/// minus a margin on each side. Rotated text gets the height left after the margins and the
		/// text height projected by the cosine, divided by the absolute sine of the angle.
		/// </summary>
		private static double UpdateCurrent(ref TUIRectangle AcceptWildcard, double ReplaceWith, double ToolbarOrder, double SomeBoolean)
		{
			if (ToolbarOrder == 0)
			{
				return AcceptWildcard.Right - AcceptWildcard.Left - 2 * ReplaceWith;
			}
			else
			{
				double sina = Math.Sin((ToolbarOrder * Math.PI) / 180);
				double cosa = Math.Cos((ToolbarOrder * Math.PI) / 180);

				// For example, at 90 degrees the cosine is 0 and the sine is 1, so a height of 50
				// with a margin of 2 leaves 50 - 4 = 46.
				return (AcceptWildcard.Height - 2 * ReplaceWith - SomeBoolean * cosa) / Math.Abs(sina);
			}
		}
		/// <summary>
		/// Fills the line list Explain, the overall size Maximize and ShowMinimized with one ascent
		/// per line. With Inventory or Exponent set, TestRelative splits the text into lines that
		/// fit adjustH. Otherwise the whole text becomes a single line.
		/// </summary>
		internal static void CreateItems(CommandRunner Compilation, PostalCode AboutMe, double WriteSymbols, TUIRectangle Pathname, double CreatedType, bool Inventory, double LogOnType, bool Exponent, TRichString NextSibling, TUIFont DateTimeN, TAdaptativeFormats LBracketToken, out TUISize Maximize, out SampleEnum Explain, out TextView ShowMinimized)
		{
			Maximize = new TUISize(0,0);
			Explain = new SampleEnum();
			ShowMinimized = new TextView();
			double adjustH;
			if (Inventory || Exponent)
			{
				double ascent;
				// Only the line height matters here: the height of "M" in this font stands in for
				// the text height in the rotated-width formula.
				TUISize TextSize = ImportExpr.GetContexts(Compilation, AboutMe, WriteSymbols, DateTimeN, new TRichString("M"), out ascent);
				double textH = TextSize.Height;

				adjustH = UpdateCurrent(ref Pathname, CreatedType, LogOnType, textH);

				ImportExpr.TestRelative(Compilation, AboutMe, WriteSymbols, NextSibling, DateTimeN, adjustH, Explain, out Maximize, Exponent, ShowMinimized, LBracketToken);
			}
			else
			{
				Explain.Add(new StreamResponse(NextSibling, false, 0, 0, LBracketToken)); //we  have no color changes in this line as we assume same font.
				// The single line gets the measured width and height, so later alignment code can
				// read them from Explain[0] like wrapped lines.
				double ascent = 0.0;
				Maximize = ImportExpr.GetContexts(Compilation, AboutMe, WriteSymbols, DateTimeN, NextSibling, out ascent);

				Explain[0].PlWithMeta = Maximize.Width;
				Explain[0].HexFloatUpper = Maximize.Height;

				adjustH = UpdateCurrent(ref Pathname, CreatedType, LogOnType, Maximize.Height);
				ShowMinimized.Add(ascent);
			}
			
			if (LBracketToken != null && LBracketToken.WildcardPos >= 0)
			{
				// A WildcardPos lowers the available width by a further two margins. With Exponent
				// set, the wildcard is not expanded.
				adjustH -= 2*CreatedType;
				if (Exponent) return;
				GetCacheList(Compilation, AboutMe, WriteSymbols, DateTimeN, adjustH, Explain, ref Maximize);
			}

		}

		/// <summary>
		/// Finds the first line whose formats carry a WildcardPos and expands its fill character.
		/// It gives up if any line examined up to that one has no text or has rich runs.
		/// </summary>
		private static void GetCacheList(CommandRunner IsUnicodeClass, PostalCode OAuthConsumers, double OpCounters, TUIFont IsSetter, double Operands, SampleEnum IsBsonDocument, ref TUISize FinallyToken)
		{
			StreamResponse FirstWrap = null;
			foreach (StreamResponse CurrentFormat in IsBsonDocument)
			{
				// Rich runs are not handled by the fill expansion, so any formatted line reached
				// during the scan cancels it.
				if (CurrentFormat.TheFiles == null || CurrentFormat.TheFiles.RTFRunCount > 0) return;
				if (CurrentFormat.WrapIfTooLong != null && CurrentFormat.WrapIfTooLong.WildcardPos >= 0)
				{
					FirstWrap = CurrentFormat;
					break;
				}
			}
			if (FirstWrap == null) return;

			OptimizeMacros(IsUnicodeClass, OAuthConsumers, OpCounters, IsSetter, Operands, ref FinallyToken, FirstWrap);
		}
		/// <summary>
		/// Repeats the character at WildcardPos as many times as still fits within CloseAll, then
		/// updates the line text, its width, the format positions and WarningsCount.
		/// </summary>
		internal static void OptimizeMacros(CommandRunner IsCompiling, PostalCode SourceTypes, double HasGetHashCode, TUIFont CountChanged, double CloseAll, ref TUISize WarningsCount, StreamResponse DefaultAccents)
		{
			if (DefaultAccents == null || DefaultAccents.WrapIfTooLong == null) return;
			int WithSymbol = DefaultAccents.WrapIfTooLong.WildcardPos;
			if (WithSymbol < 0) return;

			string SplitPos = DefaultAccents.TheFiles.ToString();
			String Sep0 = String.Empty + SplitPos[WithSymbol];
			// When ProcessError reports true at that position and another character follows, both
			// characters form the repeated unit.
			if (GsaslSession.ProcessError(SplitPos, WithSymbol) && WithSymbol + 1 < SplitPos.Length) Sep0 += SplitPos[WithSymbol + 1];

			string OriginalText = SplitPos;
			// The fill unit is removed first, so the search starts from the text with zero copies,
			// which may be the only version that fits.
			SplitPos = SplitPos.Remove(WithSymbol, Sep0.Length);
			string CompactedText = SplitPos;

			double textw;
			double dataw = DefaultAccents.PlWithMeta;
			int Iterations = 0;
			// Each pass keeps the last text that measured under CloseAll and inserts one more
			// unit. For example, "ab*cd" starts as "abcd", then "ab*cd", then "ab**cd", and stops
			// at the first text that is too wide or after 1001 passes.
			do
			{
				double DataSize;
				textw = ImportExpr.GetContexts(IsCompiling, SourceTypes, HasGetHashCode, CountChanged, new TRichString(SplitPos), out DataSize).Width;
				if (textw < CloseAll)
				{
					CompactedText = SplitPos;
					dataw = textw;
					SplitPos = SplitPos.Insert(WithSymbol, Sep0);
				}
				Iterations++;
			}while(Iterations <= 1000 && textw < CloseAll);

			// If even the text without the unit is too wide, that shortened text is still used,
			// while dataw keeps the line's earlier width.
			DefaultAccents.TheFiles = new TRichString(CompactedText);
			// The format positions after WildcardPos are shifted by the change in length:
			// ScanGetter when the text shrank and TestJoin when it grew.
			if (OriginalText.Length > CompactedText.Length) DefaultAccents.WrapIfTooLong.ScanGetter(WithSymbol, OriginalText.Length - CompactedText.Length);
			if (OriginalText.Length < CompactedText.Length) DefaultAccents.WrapIfTooLong.TestJoin(WithSymbol, CompactedText.Length - OriginalText.Length);

			DefaultAccents.PlWithMeta = dataw;

			if (WarningsCount.Width < dataw){WarningsCount.Width = dataw;}
		}

		/// <summary>
		/// Allocates one x entry and one y entry per line and returns the bounding rectangle of the
		/// laid-out lines. A zero angle uses GetKey and any other angle uses MaskAvg.
		/// </summary>
		internal static TUIRectangle OnCollapsing(out double[] Param1, out double[] ParameterName,  TRichString Mapping, Script ScanInterval, ref SimpleFunction BoolProperty, double CheckSum, double LastYYValue, TUIRectangle LastLineNumber, double Restore, TUISize Lightness, bool InvalidScheme, bool ReferenceCount, double DirectionToken, double DateTimeNull, SampleEnum MainToolBar, double DisplayFlags, TVFlxAlignment Selected)
		{
			// Justified or distributed vertical alignment forces a line-spacing factor of 1. Any
			// other value uses DisplayFlags.
			double LabelAlignment = (Selected == TVFlxAlignment.distributed || Selected == TVFlxAlignment.justify) ? 1 : DisplayFlags;

			bool OneInstance = Normal(Mapping.ToString());

			Param1 = new double[MainToolBar.Count];
			ParameterName = new double[MainToolBar.Count];

			// Only the GetKey path can write back to BoolProperty, because it receives it by
			// reference.
			if (LastYYValue == 0) return GetKey(Param1, ParameterName,ScanInterval, ref BoolProperty, CheckSum, ref LastLineNumber, Restore, ref Lightness, InvalidScheme, ReferenceCount, OneInstance, MainToolBar, LabelAlignment);
			return MaskAvg(Param1, ParameterName, ScanInterval, BoolProperty, LastYYValue, ref LastLineNumber, Restore, InvalidScheme, DirectionToken, DateTimeNull, MainToolBar, LabelAlignment);
		}
		/// <summary>
		/// Fills per-line x values in MaxTimeToLive and y values in Expando for unrotated text.
		/// Each y is the bottom of its line, measured from the vertical alignment of the whole
		/// block.
		/// </summary>
		private static TUIRectangle GetKey(double[] MaxTimeToLive, double[] Expando, Script CopyId, ref SimpleFunction ChainIndex, double ListStore, ref TUIRectangle CommentTags, double DataContext, ref TUISize SubSource, bool SecretKey, bool Minimum, bool TabCount, SampleEnum GuidId, double Behaviors)
		{
			TUIRectangle bounds;
			double y = 0;
			double minX = 0;
			// The last line keeps its full height and the remaining height is scaled by the
			// spacing factor. For example, line heights 10 and 12 with a total of 22 and a factor
			// of 1.5 give 12 + 10 * 1.5 = 27.
			double totalHeight = Expando.Length < 1 ? SubSource.Height : (GuidId[Expando.Length - 1].HexFloatUpper + (SubSource.Height - GuidId[Expando.Length - 1].HexFloatUpper) * Behaviors);

			for (int i = 0; i < MaxTimeToLive.Length; i++)
			{
				switch (CopyId)
				{
					case Script.IsClosed:
						Expando[i] = y + CommentTags.Top + DataContext + GuidId[i].HexFloatUpper;
						break;
					case Script.WordBuilder:
						Expando[i] = y + (CommentTags.Top + CommentTags.Bottom - totalHeight) / 2 + GuidId[i].HexFloatUpper;
						break;
					default:
						Expando[i] = y + CommentTags.Bottom - DataContext - totalHeight + GuidId[i].HexFloatUpper;
						break;
				}
				y += GuidId[i].HexFloatUpper * Behaviors; //No need to add lep.

				SimpleFunction ConstantName = ChainIndex;

				if (SecretKey)
				{
					// When SecretKey is set, Minimum is checked after TabCount, so it wins. The
					// chosen alignment is also written back to ChainIndex for the caller.
					if (TabCount) { ConstantName = SimpleFunction.InstanceFields; ChainIndex = ConstantName; }
					if (Minimum) { ConstantName = SimpleFunction.TagList; ChainIndex = ConstantName; }
				}
				switch (ConstantName)
				{
					case SimpleFunction.InstanceFields:
						MaxTimeToLive[i] = CommentTags.Right - DataContext - GuidId[i].PlWithMeta - ListStore;
						break;
					case SimpleFunction.TagList:
						MaxTimeToLive[i] = (CommentTags.Left + CommentTags.Right - GuidId[i].PlWithMeta) / 2;
						break;
					default:
						// Left-aligned lines get a fixed extra 0.72 on top of the margin and the
						// ListStore indent.
						MaxTimeToLive[i] = CommentTags.Left + DataContext + 0.72 + ListStore;
						break;
				}

				if (i == 0 || minX > MaxTimeToLive[i]) minX = MaxTimeToLive[i];
			}
			// With no lines, the box starts at the top margin. Otherwise it starts at the top of
			// the first line, and it always has the full SubSource width.
			bounds = new TUIRectangle(minX, Expando.Length < 1 ? CommentTags.Top + DataContext : Expando[0] - GuidId[0].HexFloatUpper, SubSource.Width, totalHeight);
			return bounds;
		}

		/// <summary>
		/// This vertical lining algorithm places the lines in a way that the denominator division is visually more paired with its respective numerator, and not with the numerator in the previous line.
		/// </summary>
		private static TUIRectangle MaskAvg(double[] PreviewLink, double[] RawContent, Script FieldHandle, SimpleFunction SqlFilter, double HasAwait, ref TUIRectangle MinCount, double IsDynamic, bool TestLogger, double InSendBytes, double IsAbsolute, SampleEnum AfterMap, double ExtraParsers)
		{
			// With TestLogger set, the angle replaces the given alignment: exactly 90 or other
			// negative angles use InstanceFields, while positive angles and exactly -90 use
			// Parameter, which the step 2 switch handles in its default branch.
			SimpleFunction Alignmt = SqlFilter;
			if (TestLogger)
			{
				if (HasAwait == 90)	Alignmt = SimpleFunction.InstanceFields;
				else if (HasAwait > 0) Alignmt = SimpleFunction.Parameter;
				else if (HasAwait == -90) Alignmt = SimpleFunction.Parameter;
				else Alignmt = SimpleFunction.InstanceFields;
			}

			double xmove = 0;
			double height = 0;
			double minX = 0, maxX = 0;
			for (int i = 0; i < AfterMap.Count; i++)
			{
				// chLep is the vertical extent of a rotated line, combining its width and height
				// through the two direction factors.
				double gapW = AfterMap[i].HexFloatUpper * IsAbsolute;
				double gapH0 = AfterMap[i].PlWithMeta * InSendBytes;
				double chLep = Math.Abs(gapH0) + gapW;
				//The following are for step 3
				switch (FieldHandle)
				{
					case Script.IsClosed:
						RawContent[i] = MinCount.Top + IsDynamic + chLep;
						break;
					case Script.WordBuilder:
						RawContent[i] = (MinCount.Top + MinCount.Bottom + chLep) / 2;
						break;
					default:
						RawContent[i] = MinCount.Bottom - IsDynamic;
						break;
				}
				//We need to adjust line positions so starting point is where the line should be, otherwise, lines will be taller than the array size, and paired differently than it should.
				if (HasAwait < 0) RawContent[i] -= chLep;

				double myChildW = AfterMap[i].PlWithMeta * IsAbsolute;
				double myChildH0 = AfterMap[i].HexFloatUpper * InSendBytes;

				//This is step 1
				if (i > 0)
				{
					// Positive angles add the current line's height and other angles add the
					// previous line's height. This changes which neighbouring line each line is
					// paired with.
					int basei = HasAwait > 0 ? i : i - 1; 
					double prevh = AfterMap[basei].HexFloatUpper / InSendBytes;
					height += prevh;
				}
				PreviewLink[i] = height;
				// Lines whose y differs from the first line are shifted sideways by that
				// difference, scaled by IsAbsolute / InSendBytes, so they keep to the slanted
				// baseline.
				if (i > 0) PreviewLink[i] += (RawContent[0] - RawContent[i]) * IsAbsolute / InSendBytes;

				//This is step 2
				switch (Alignmt)
				{
					case SimpleFunction.InstanceFields:
					{
						// Right alignment tracks the farthest right edge across lines and sets
						// xmove so that edge sits at Right minus the margin.
						double maxW = PreviewLink[i] + myChildW;
						if (maxW > maxX || i == 0)
						{
							maxX = maxW;
							xmove = MinCount.Right - IsDynamic - maxW;
						}
						break;
					}
					case SimpleFunction.TagList:
						{
							double maxW = PreviewLink[i] + myChildW;
							if (maxW > maxX || i == 0) 	maxX = maxW;
							double ch = PreviewLink[i] - Math.Abs(myChildH0);
							if (ch < minX || i == 0) minX = ch;

							// Centering needs the full horizontal span, so xmove is only computed
							// once the last line has been seen, using the first line's offset to
							// pick the anchor.
							if (i == AfterMap.Count - 1)
							{
								if (HasAwait > 0)
								{
									double FirstgapH0 = AfterMap[0].HexFloatUpper * InSendBytes;
									xmove = (MinCount.Left + MinCount.Right - (maxX - minX)) / 2 + FirstgapH0;
								}
								else
								{
									double FirstgapW = AfterMap[0].PlWithMeta * IsAbsolute;
									xmove = (MinCount.Left + MinCount.Right + (maxX - minX)) / 2 - FirstgapW;
								}
							}
							break;
						}
					default:
						{
							// Default alignment moves the leftmost extent (x minus the line's
							// rotated height) onto Left plus the margin.
							double ch = PreviewLink[i] - Math.Abs(myChildH0);
							if (ch < minX || i == 0) //The 0 is just in case the first O has a negative height, but other chars dont.
							{
								minX = ch;
								xmove = MinCount.Left + IsDynamic - ch;
							}
							break;
						}
				}
			}

			//This is step 4
			double lf = 0.0;
			double rt = 0.0;
			double tp = 0.0;
			double bt = 0.0;
			// Applies the single horizontal shift found in step 2 to every line and merges each
			// line's extent into the bounding box. With no lines, the box stays at all zeros.
			for (int i = 0; i < AfterMap.Count; i++) 
			{
				PreviewLink[i] += xmove;
				double lepb = AfterMap[i].PlWithMeta * IsAbsolute;
				double ch0 = AfterMap[i].HexFloatUpper * InSendBytes;
				double leph = AfterMap[i].HexFloatUpper * IsAbsolute;
				double gapw = AfterMap[i].PlWithMeta * InSendBytes;
				if (i == 0)
				{
					// The first line seeds all four edges, so later lines only widen the box.
					IsValidType(PreviewLink[i], RawContent[i], HasAwait, lepb, ch0, leph, gapw, out lf, out tp, out rt, out bt); ;
				}
				else
				{
					double ltf, rtf, tpf, btf;

					IsValidType(PreviewLink[i], RawContent[i], HasAwait, lepb, ch0, leph, gapw, out ltf, out tpf, out rtf, out btf);

					lf = Math.Min(lf, ltf);
					rt = Math.Max(rt, rtf);
					tp = Math.Min(tp, tpf);
					bt = Math.Max(bt, btf);
				}

				if (HasAwait < 0)
				{
					//for negative step fix the negative step alignment, so all lines start at the same height.
					RawContent[i] += leph;
					PreviewLink[i] += ch0;
				}
			}
			return TUIRectangle.FromLTRB(lf, tp, rt, bt);
		}

		/// <summary>
		/// Computes one rotated line's box. Left is x minus the absolute height offset and right is
		/// x plus the width. For positive angles the line extends upward from y, otherwise y is its
		/// top.
		/// </summary>
		private static void IsValidType(double DefaultOffset, double ThrowException, double IsForwardRef, double JoinKeyword, double WrappedObject, double AssetFilenames, double Longitude, out double Recoverable, out double AutoScroll, out double AllRules, out double Counter3)
		{
			Recoverable = DefaultOffset - Math.Abs(WrappedObject);
			AllRules = DefaultOffset + JoinKeyword;
			if (IsForwardRef > 0) //Step
			{
				AutoScroll = ThrowException - Longitude - AssetFilenames;
				Counter3 = ThrowException;
			}
			else
			{
				AutoScroll = ThrowException;
				Counter3 = ThrowException - Longitude + AssetFilenames;
			}
		}

		/// <summary>
		/// Draws one line word by word, spreading the spare width equally between words. Each word
		/// keeps its trailing space, and the words are drawn as unrotated pieces through DoFindOne.
		/// </summary>
		private static void Test0Take(ExcelFile Value5, CommandRunner ByteValue, PostalCode Placement, double FormId, bool MessagesSent, TUIFont Department, TUIColor PageCount, double Account, double Deletions, TUIRectangle MultiMedia, double GlobalLock, TRichString TokenManager, double OpenRecent, double Nickname, bool AllFoldings, TAdaptativeFormats MainModule, TFlxReadingOrder CamelCase)
		{
			var splitList = new List<TRichString>();

			TokenManager = MatchTags(TokenManager, MessagesSent, CamelCase);

			string s = TokenManager.Value;
			int pos = 0;
			int nextpos = 0;
			// Splitting after the reordering step means words are spread in display order.
			while ((nextpos = s.IndexOf(' ', pos)) >= 0)
			{
				splitList.Add(TokenManager.Substring(pos, nextpos - pos + 1));
				pos = nextpos + 1;
			}
			if (pos < s.Length)
				splitList.Add(TokenManager.Substring(pos));

			double w;

			double textw = OpenRecent;
			double spw = 0;
			// For example, a width of 100, a margin of 2, a text width of 60 and three words give
			// spw = (100 - 2 - 4 - 60) / 2 = 17. A single word leaves spw at 0.
			if (splitList.Count - 1 > 0) spw = (MultiMedia.Width - 2 - 2 * GlobalLock - textw) / (splitList.Count - 1);

			double yLocation = MultiMedia.Left + 1 + GlobalLock;
			if (splitList.Count == 1 && AllFoldings) //Center the text to match BidiWrap
			{yLocation = (MultiMedia.Left + MultiMedia.Right - textw) / 2;}

			for (int i = 0; i < splitList.Count; i++)
			{
				TRichString s2 = splitList[i];
				// Despite its name, yLocation is the horizontal position, and it is passed as the
				// x argument. Account supplies the y.
				DoFindOne(Value5, ByteValue, Placement, FormId, Department, PageCount, yLocation, Account, Deletions, s2, 0, Nickname, MainModule, CamelCase);
				yLocation += ImportExpr.GetContexts(ByteValue, Placement, FormId, Department, s2, out w).Width;
				if (spw > 0) 
				{
					yLocation += spw;
				}
			}
		}

		/// <summary>
		/// Draws one line at (SkipLockedRows, TextAlignment). A nonzero IsUnpausing brackets the
		/// drawing with ResolveDbPath and PrepareMessage, calls RemoveInstance with the position
		/// and angle, and undoes the bracket in the finally block even if drawing throws.
		/// </summary>
		internal static void DoFindOne(ExcelFile NumberMoved, CommandRunner Calendarname, PostalCode TopBlock, double PipelineHooks, TUIFont LastCheckpoint, TUIColor SpriteImage, double SkipLockedRows, double TextAlignment, double Scalar, TRichString SwitchToken, double IsUnpausing, double NavPage3, TAdaptativeFormats TypeArgument, TFlxReadingOrder IsAttribute)
		{
			if (SwitchToken.Length == 0) return;

			if (IsUnpausing != 0) Calendarname.ResolveDbPath();
			try
			{
				if (IsUnpausing != 0) Calendarname.RemoveInstance(SkipLockedRows, TextAlignment, IsUnpausing);
				using (TUIBrush aBrush = TUISolidBrush.Create(SpriteImage))
				{
					if (SwitchToken.RTFRunCount > 0)
					{
						TUISize Sp;

						// Text before the first run uses the base font and brush. The y offset is
						// corrected by the gap between NavPage3 and this font's CreateInsert, so
						// mixed fonts share a baseline.
						string s = SwitchToken.Value.Substring(0, Math.Min(SwitchToken.RTFRun(0).FirstChar, SwitchToken.Value.Length));
						if (s.Length > 0)
						{
							Sp = Calendarname.HasCondition(s, LastCheckpoint, new TPointF(SkipLockedRows, TextAlignment));
							Calendarname.ToEntry(s, LastCheckpoint, aBrush, SkipLockedRows, TextAlignment + Scalar - (NavPage3 - Calendarname.CreateInsert(LastCheckpoint)), IsAttribute);
							SkipLockedRows += Sp.Width;
						}
						// Each run spans from its FirstChar to the next run's FirstChar, clamped
						// to the text length, so runs past the end draw empty strings. It is drawn
						// in its own font, scaled by the sub/superscript factor, and in its own
						// color.
						for (int i = 0; i < SwitchToken.RTFRunCount - 1; i++)
						{
							TFlxFont NamedColorEnum = SwitchToken.GetFont(SwitchToken.RTFRun(i).FontIndex);
							TSubSuperscript FlxFontStyles = new TSubSuperscript(NamedColorEnum.Style);

							TUIFont f = TopBlock.CountedWrap(NamedColorEnum, PipelineHooks * FlxFontStyles.ErrorCount);
							using (TUIBrush tb = TUISolidBrush.Create(DoTiming(NumberMoved, NamedColorEnum.Color)))
							{
								int start = SwitchToken.RTFRun(i).FirstChar;
								if (start >= SwitchToken.Length) start = SwitchToken.Length;
								int end = SwitchToken.RTFRun(i + 1).FirstChar;
								if (end >= SwitchToken.Length) end = SwitchToken.Length;
								end -= start;

								string s2 = SwitchToken.Value.Substring(start, end);
								Sp = Calendarname.HasCondition(s2, f, new TPointF(SkipLockedRows, TextAlignment));
								Calendarname.ToEntry(s2, f, tb, SkipLockedRows, TextAlignment + FlxFontStyles.TransformUri(Calendarname, f) - (NavPage3 - Calendarname.CreateInsert(f)), IsAttribute);
								SkipLockedRows += Sp.Width;
							}
						}

						// The last run has no successor, so it is drawn to the end of the text.
						TFlxFont jf = SwitchToken.GetFont(SwitchToken.RTFRun(SwitchToken.RTFRunCount - 1).FontIndex);
						TSubSuperscript kf = new TSubSuperscript(jf.Style);
						TUIFont f2 = TopBlock.CountedWrap(jf, PipelineHooks * kf.ErrorCount);
						using (TUIBrush tb = TUISolidBrush.Create( DoTiming(NumberMoved, jf.Color)))
						{
							int start = SwitchToken.RTFRun(SwitchToken.RTFRunCount - 1).FirstChar;
							if (start >= SwitchToken.Length) start = SwitchToken.Length;
							string s2 = SwitchToken.Value.Substring(start);

							Sp = Calendarname.HasCondition(s2, f2, new TPointF(SkipLockedRows, TextAlignment));
							Calendarname.ToEntry(s2, f2, tb, SkipLockedRows, TextAlignment + kf.TransformUri(Calendarname, f2) - (NavPage3 - Calendarname.CreateInsert(f2)), IsAttribute);
						}

					}
					else
					{
						// Plain text with separators is drawn piece by piece through Remove2.
						// Otherwise it is drawn in one call.
						if (TypeArgument != null && TypeArgument.Separators != null && TypeArgument.Separators.Length > 0)
						{
							Remove2(Calendarname, TypeArgument, SwitchToken.Value, LastCheckpoint, aBrush, SkipLockedRows, TextAlignment + Scalar, IsAttribute);
						}
						else
						{
							Calendarname.ToEntry(SwitchToken.Value, LastCheckpoint, aBrush, SkipLockedRows, TextAlignment + Scalar, IsAttribute);
						}
					}
				}
			}
			finally
			{
				if (IsUnpausing != 0) Calendarname.PrepareMessage();
			}
		}

		/// <summary>
		/// Draws the text between the separators of ContentMD5, advancing x by each piece's width
		/// plus its separator, so the separator characters themselves are left undrawn. Separators
		/// must be in ascending order.
		/// </summary>
		private static void Remove2(CommandRunner BeginRegexType, TAdaptativeFormats ContentMD5, string MaximumItems, TUIFont ImageName, TUIBrush IsObjectId, double Ascending, double Weather, TFlxReadingOrder HoistedThis)
		{
			int prevpos = 0;
			foreach (TCharAndPos sep in ContentMD5.Separators)
			{
				if (sep.Pos >= MaximumItems.Length) break;
				// Separators at or beyond the end of the text end the loop, and whatever follows
				// prevpos is drawn by the final call.
				string s = MaximumItems.Substring(prevpos, sep.Pos - prevpos);
				BeginRegexType.ToEntry(s, ImageName, IsObjectId, Ascending, Weather, HoistedThis);
				prevpos = sep.Pos + 1;

				Ascending += BeginRegexType.CreateChildEnv(s + MaximumItems[sep.Pos], ImageName).Width;
				// When ProcessError reports true at the separator, the next character is skipped
				// too, so a two-character separator is not drawn.
				if (prevpos - 1 < MaximumItems.Length && GsaslSession.ProcessError(MaximumItems, prevpos - 1))
					prevpos++;
			}
			if (prevpos < MaximumItems.Length)
				BeginRegexType.ToEntry(MaximumItems.Substring(prevpos), ImageName, IsObjectId, Ascending, Weather, HoistedThis);
		}

		/// <summary>
		/// Draws every line of one text block, using CopyMerged and CallCount to choose the
		/// rectangle passed to ThisExplicit. Nothing is drawn unless VolumeInfo overlaps CopyMerged
		/// horizontally and CallCount intersects CopyMerged.
		/// </summary>
		internal static void GetNodeAt(ExcelFile IsOverridable, CommandRunner Address1, PostalCode PInvokeInfo, double CheckedToken, bool ByteCount, ref TUIRectangle Address2, ref TUIRectangle CopyMerged, ref TUIRectangle CallCount, ref TUIRectangle VolumeInfo, double LogOnText, THFlxAlignment CanShutdown, TVFlxAlignment CausedByTag, double TextBackground, TUIColor WhenExpression, TSubSuperscript FinallyBlock, TRichString NewScreenshot, TUISize Finallyblock, SampleEnum CounterName, TUIFont IterationCount, TextView SyncRoot, double[] SmallInteger, double[] IsUndecided, TFlxReadingOrder ErrorMessages)
		{
			TUIRectangle vBounds = Address2;
			if (!(VolumeInfo.Right <= CopyMerged.Left || VolumeInfo.Left >= CopyMerged.Right))
			{
				if (SetArguments(CallCount, CopyMerged, out vBounds))
				{
					double gap = 0;
					int n = CounterName.Count;
					if (CausedByTag == TVFlxAlignment.justify || CausedByTag == TVFlxAlignment.distributed)
					{
						// Vertically justified or distributed blocks share the unused height
						// between lines. For example, a height of 100, a text height of 40, a
						// margin of 2 and four lines give (100 - 40 - 4) / 3 ≈ 18.67.
						if (n > 1) gap = (Address2.Height - Finallyblock.Height - 2 * LogOnText) / (n - 1);
					}

					const double Covered = 0.0001; //a little extra
					// When CallCount contains VolumeInfo, within a 0.0001 tolerance, the whole
					// CopyMerged rectangle is used instead of the intersection.
					if (CallCount.Left - Covered <= VolumeInfo.Left && CallCount.Right + Covered >= VolumeInfo.Right 
						&& CallCount.Top - Covered <= VolumeInfo.Top && CallCount.Bottom + Covered >= VolumeInfo.Bottom)
					{
						Address1.ThisExplicit(CopyMerged);
					}
					else
					{
						// Angles of 0 and 90 use the intersection. Other angles keep the full
						// CopyMerged width and take only the vertical range from the intersection.
						if (TextBackground == 0 || TextBackground == 90)
						{
							Address1.ThisExplicit(vBounds);
						}
						else
						{
							Address1.ThisExplicit(TUIRectangle.FromLTRB(CopyMerged.Left, vBounds.Top, CopyMerged.Right, vBounds.Bottom));
						}
					}
					double CurY = 0;
					for (int i = 0; i < n; i++)
					{
						StreamResponse fi = CounterName[i];
						// Justified lines whose flag is set, and every distributed line, have
						// their words spread across the width. Spreading only applies to unrotated
						// text.
						if (TextBackground == 0 && (CanShutdown == THFlxAlignment.justify && fi.Opassign || CanShutdown == THFlxAlignment.distributed))
						{
							Address1.ThisExplicit(vBounds);
							Test0Take(IsOverridable, Address1, PInvokeInfo, CheckedToken, ByteCount, IterationCount, WhenExpression, IsUndecided[i] + CurY, FinallyBlock.TransformUri(Address1, IterationCount), Address2, LogOnText, fi.TheFiles, fi.PlWithMeta, SyncRoot[i], (CanShutdown == THFlxAlignment.distributed), fi.WrapIfTooLong, ErrorMessages);
						}
						else
						{
							// Non-spread lines are reordered with MatchTags before drawing, and
							// the angle is passed through as the rotation.
							DoFindOne(IsOverridable, Address1, PInvokeInfo, CheckedToken, IterationCount, WhenExpression, SmallInteger[i], IsUndecided[i] + CurY, FinallyBlock.TransformUri(Address1, IterationCount), MatchTags(fi.TheFiles, ByteCount, ErrorMessages), TextBackground, SyncRoot[i], fi.WrapIfTooLong, ErrorMessages);
						}
						// The justified gap accumulates, so line i moves down by i times the gap.
						CurY += gap;
					}
				}
			}
		}
	}
}
