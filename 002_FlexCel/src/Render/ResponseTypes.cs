/*
 * Supports PDF export of spreadsheet content. ResponseTypes builds the PDF structure tree page by
 * page, grouping each sheet's tags under one Workbook tag, while PossibleMatch measures rich text
 * and breaks it into lines that fit a width. A sheet's tag ids are allocated on its first page
 * callback, using the type and row count from the last CompileResults call. AddLayoutInfo marks
 * that sheet to be closed on the next page callback, and TagsTeardown closes whatever is still
 * open. LeafDerived orders cell ranges, and SettingsModule hands out stable numbered names for
 * clip regions.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Runtime.CompilerServices;
using FlexCel.Pdf;


namespace FlexCel.Render
{
	internal class ResponseTypes : IPdfTagActions
	{
		/// <summary>
		/// Starts at -1 so TagsTeardown can tell that no page was ever tagged and skip the Workbook
		/// tag.
		/// </summary>
		private int currentWorksheetIndex = -1;
		/// <summary>
		/// Ids of closed sheets, in closing order; they become the children of the Workbook tag.
		/// </summary>
		private List<int> sheetTagIds = new List<int>(); 
		/// <summary>
		/// Created on demand by AddMessageImpl or RaiseEvent, consumed and cleared by the next
		/// TagsInPage.
		/// </summary>
		ValueMapping mappingProvider = null;
		
		MouseHandler currentSheet;
		bool sheetEnded;
		bool useLegacyMcid;
		/// <summary>
		/// Read only when the next sheet's ids are allocated, so CompileResults must run before
		/// that sheet's first page.
		/// </summary>
		int rowCount;
		TSheetType dataSize;

		public ResponseTypes(bool useLegacyMcid)
		{
			this.useLegacyMcid = useLegacyMcid;
		}

		public void TagsInPage(int pageIndex, IPdfPageTagger doc)
		{
			if (currentWorksheetIndex <= 0)
			{
				currentWorksheetIndex = doc.GetObjectIds(1); //document/workbook

			}
			if (currentSheet == null)
			{
				int figureTagId = doc.GetObjectIds(1); //figure/content
				// Rounds up with integer division. If ArrayFields returned 10, rowCount 25 gives
				// 24/10+1 = 3. With a divisor of 1 and rowCount 0 it gives 0, which the next line
				// raises to 1.
				int headingCount = (rowCount - 1)/BlobAttributes.ArrayFields(useLegacyMcid) + 1; //heading/row
				if (headingCount < 1) headingCount = 1;
				int headingTagId = -1;
				// Chart sheets get no heading tags, and headingTagId stays -1.
				if (dataSize != TSheetType.Chart) headingTagId = doc.GetObjectIds(headingCount); //heading/row

				int columnCount = doc.GetObjectIds(rowCount); //heading/cell
				currentSheet = new MouseHandler(figureTagId, headingTagId, headingCount, columnCount, rowCount, useLegacyMcid, dataSize);
			} 
			
			if (mappingProvider != null) //This deals with deferred templates. Normally it should be null.
			{
				mappingProvider.SetUpProvider(currentSheet, doc);
				mappingProvider = null;
			}
			
			// Closing happens after the creation step, so a sheet is closed on the first page
			// callback after AddLayoutInfo. The next sheet's ids are only allocated on the
			// following callback.
			if (sheetEnded)
			{
				currentSheet.ActiveFormTest(currentWorksheetIndex, doc);
				sheetTagIds.Add(currentSheet.InvalidClient);
				currentSheet = null;
				sheetEnded = false;
			}
		}
		/// <summary>
		/// Closes any sheet still open without waiting for AddLayoutInfo, then writes the root tag
		/// with no parent (-1).
		/// </summary>
		public void TagsTeardown(IPdfTeardownTagger doc)
		{
			if (currentWorksheetIndex < 0) return; //nothing else to do.

			if (currentSheet != null)
			{
				currentSheet.ActiveFormTest(currentWorksheetIndex, doc);
				sheetTagIds.Add(currentSheet.InvalidClient);
			}

			doc.AddStructTag(currentWorksheetIndex, -1, sheetTagIds, "Workbook", null);
		}
		

		/// <summary>
		/// Maps the custom structure type names used here onto standard PDF structure types.
		/// </summary>
		public void DefineRoles(IPdfRoleTag dict)
		{
			dict.AddRole("Chart", "Figure");
			dict.AddRole("Chartsheet", "Sect");
			dict.AddRole("Diagram", "Figure");
			dict.AddRole("Dialogsheet", "Sect");
			dict.AddRole("Macrosheet", "Sect");
			dict.AddRole("TextBox", "Art");
			dict.AddRole("Workbook", "Document");
			dict.AddRole("Worksheet", "Sect");
		}

		internal void AddLayoutInfo()
		{
            this.sheetEnded = true;
		}

		internal void CompileResults(TSheetType dataSize, int rowCount)
		{
			this.rowCount = rowCount;
			this.dataSize = dataSize;
		}

		internal void AddMessageImpl(int dotId, string dotInsertPrefix, Subscribe supportedValues) 
		{
			EnsureMappingProvider();
			mappingProvider.VariablesNames(dotId, dotInsertPrefix, supportedValues);
		}

		private void EnsureMappingProvider()
		{
			if (mappingProvider == null) mappingProvider = new ValueMapping();
		}

		internal void RaiseEvent(int target, int valPower, int valShift) 
		{
			EnsureMappingProvider();
			mappingProvider.IsNotDynamic(target, valPower, valShift);
		}
		
	}

	internal class LeafDerived: IComparer<TXlsCellRange>
	{
		bool leftFirst;
		public LeafDerived(bool includeLeft)
		{
			this.leftFirst  = includeLeft;
		}

		#region IComparer<TXlsCellRange> Members

		/// <summary>
		/// With leftFirst set, (Left 1, Top 5) sorts before (Left 2, Top 1); without it the order
		/// is reversed because Top is compared first.
		/// </summary>
		public int Compare(TXlsCellRange x, TXlsCellRange y)
		{
			if (this.leftFirst)
			{
				int ret = x.Left.CompareTo(y.Left);
				if (ret != 0) return ret;
			}

			int retval = x.Top.CompareTo(y.Top);
			if (retval != 0) return retval;

			// Tie-break on Left; when leftFirst already compared Left, this yields 0.
			return x.Left.CompareTo(y.Left);
		}

		#endregion
	}
	
	
	internal static class PossibleMatch //expose for Render
	{
		/// <summary>
		/// Adjusts charCount so the run from startIndex is as long as possible without exceeding
		/// maxWidth. If the run already fits, charCount is left unchanged.
		/// </summary>
		internal static void OnTimerElapsed(CommentBug fw, ServiceElement fontCache, double fontScale, ProfilingLevel text, TUIFont font, double maxWidth, int startIndex, ref int charCount)
		{
			double safe_maxDesc;
            double totalWidth = GetDefinition(fw, fontCache, fontScale, font, 
				text.ResolveTypeId(startIndex, charCount), out safe_maxDesc).Width;
			if (totalWidth > maxWidth) 
			{
				//Start halving
				charCount = Math.Max((int)Math.Round(charCount * maxWidth / totalWidth), 1);
				
				SortByBuilder.GetActions(text.ExpectedOutput.Value, startIndex, ref charCount);
				totalWidth = GetDefinition(fw, fontCache, fontScale, font, 
					text.ResolveTypeId(startIndex, charCount), out safe_maxDesc).Width;
				if (totalWidth > maxWidth)
				{
					//Remove chars until it is < maxWidth * totalChars
					while (charCount > 1)
					{
						charCount = charCount - 1;
						SortByBuilder.CultureService(text.ExpectedOutput.Value, startIndex, ref charCount);
						totalWidth = GetDefinition(fw, fontCache, fontScale, font, 
							text.ResolveTypeId(startIndex, charCount), out safe_maxDesc).Width;
						if (totalWidth <= maxWidth) break;
					}
				}
				else
				{
					//Add chars until it is > maxWidth * totalChars
					while (totalWidth < maxWidth)
					{
						int testcount = charCount + 1;
						SortByBuilder.GetActions(text.ExpectedOutput.Value, startIndex, ref testcount);
						totalWidth = GetDefinition(fw, fontCache, fontScale, font, 
							text.ResolveTypeId(startIndex, testcount), out safe_maxDesc).Width;
						if (totalWidth >= maxWidth) break;
						charCount = testcount;
					}
				}
			}
		}
		
		/// <summary>
		/// Breaks text into lines no wider than maxWidth, starting a new line at each '\n'. Each
		/// line's measured size goes into lines and its descent into maxDescents, and totalSize
		/// gets the widest line and the summed heights. Both output lists are cleared first, and
		/// nothing is added when maxWidth &lt;= 0 or the text is empty.
		/// </summary>
		internal static void ToObjectDef(CommentBug fw, ServiceElement fontCache, double fontScale, ProfilingLevel text, 
			TUIFont font, double maxWidth, TimedLock lines, 
			out TUISize totalSize, bool splitByChar, BsonInt64 maxDescents, TAdaptativeFormats formats)
		{
			lines.Clear();
			maxDescents.Clear();
			//Every time we find a <cr><lf> we need to add what we have here.
			int startIndex = 0;  //keeps this string till now.
			int endIndex = 0;  //keeps the limit of what is left here
		
			string s = text.ExpectedOutput.Value;

			totalSize = new TUISize(0,0); 
			if (maxWidth<=0 || s.Length == 0) return;

			while (startIndex < s.Length)
			{
				int nlpos = s.IndexOf('\n', startIndex);
				int maxEndIndex = s.Length - startIndex;
				// maxEndIndex caps the line at the next hard break, or at the end of the text.
				if (nlpos >= 0) maxEndIndex = nlpos - startIndex;

				if (splitByChar) 
				{
					endIndex = 1;
					SortByBuilder.GetActions(s, startIndex, ref endIndex); //at least 1 char.

				}
				else 
				{
					endIndex = maxEndIndex;
					PossibleMatch.OnTimerElapsed(fw, fontCache, fontScale, text, font, maxWidth, startIndex, ref endIndex);
					if (endIndex <= 0)
						endIndex = 1;

					SortByBuilder.GetActions(s, startIndex, ref endIndex); //at least 1 char.
				
					// Only the ' ' character triggers backing up. The loop stops at a split char,
					// and skips this entirely when the whole remaining segment fits.
					if (s.IndexOf(' ', startIndex, endIndex) >= 0)
					{
						//Remove only if there is a space or whatever.

						int minIndex = 1;
						SortByBuilder.GetActions(s, startIndex, ref minIndex); //at least 1 char.
					
						while (endIndex > minIndex && endIndex < maxEndIndex)
						{
							if (IsSplitChar(s[startIndex + endIndex])) break;
							endIndex--;
						}
					
					}
				
					// Trailing spaces are kept on the current line rather than starting the next
					// one.
					while (endIndex < maxEndIndex && IsSplitChar(s[startIndex + endIndex]))	
						endIndex++; 
				
				}

				int len = Math.Min(maxEndIndex, endIndex);
				
				lines.Add(new PosConverter(text.ResolveTypeId(startIndex, len), true, 0, 0, 
					TAdaptativeFormats.DoEncode(formats, startIndex, len))); 
				// For "a\n\nb", the first line "a" steps over its '\n' here. The empty middle line
				// starts on a '\n', so it is not skipped again: there endIndex is 1 while len is
				// 0, which consumes that newline.
				if ((startIndex + endIndex < s.Length && s[startIndex + endIndex] == '\n')) 
				{
					lines[lines.Count - 1].NotModified = false; 
					if (startIndex + endIndex < s.Length - 1)
					{
						if (s[startIndex] != '\n') startIndex++;
					}
				}

				// Lines ending at a hard break or at the end of the text are marked NotModified =
				// false; wrapped lines stay true.
				if (endIndex + startIndex >= s.Length)
					lines[lines.Count -1].NotModified = false;


				startIndex += endIndex;
				
				double safe_maxDesc = 0;
				ProfilingLevel flxs = lines[lines.Count - 1].ExpectedType;
				TUISize sz = GetDefinition(fw, fontCache, fontScale, font, 
					flxs, out safe_maxDesc);
				
				// An empty line still takes the height of the font measured on
				// ProfilingLevel.RegularLog.
				if (sz.Height == 0) 
				{
					double d;
					sz.Height = PossibleMatch.GetDefinition(fw, fontCache, fontScale,
						font, ProfilingLevel.RegularLog, out d).Height;
				}

				TUISize tsz = sz;
				
				// When the line ends in a space, the width stored in CommitTimeout comes from
				// measuring flxs.DeferPaging() instead.
				if (flxs != null && flxs.SyntaxErrors > 0 && flxs.ToString()[flxs.SyntaxErrors - 1] == ' ')
				{
					double d;
					tsz = PossibleMatch.GetDefinition(fw, fontCache, fontScale,
						font, flxs.DeferPaging(), out d);
				}

				lines[lines.Count - 1].CommitTimeout = tsz.Width;
				lines[lines.Count - 1].OriginalName = sz.Height;
				maxDescents.Add(safe_maxDesc);

				if (totalSize.Width < sz.Width) totalSize.Width = sz.Width;
				totalSize.Height += sz.Height;
			}
		}

		/// <summary>
		/// Tab, space and the Unicode space and zero-width characters listed. U+00A0 and U+2007,
		/// which are no-break spaces, are not included.
		/// </summary>
		private static bool IsSplitChar(char c)
		{
			switch (c)
			{
				case '\t': //horizontal tab.
				case ' ':
				case '\x1680':
				case '\x180E':
				case '\x2000':
				case '\x2001':
				case '\x2002':
				case '\x2003':
				case '\x2004':
				case '\x2005':
				case '\x2006':
				case '\x2008':
				case '\x2009':
				case '\x200A':
				case '\x200B':
				case '\x200C': //ZERO WIDTH NON-JOINER
				case '\x200D': //ZERO WIDTH JOINER
				case '\x205F':
				case '\x3000':
					return true;
			}
			return false;
		}

		/// <summary>
		/// Without rich runs, measures the text in one call. Otherwise it sums the widths of the
		/// runs and takes their tallest height. Runs with a font are measured with that font
		/// combined and scaled, and superscript and subscript offsets add height. maxDesc is the
		/// largest descent plus offset over the base font and all run fonts.
		/// </summary>
		internal static TUISize GetDefinition(CommentBug fw, ServiceElement fontCache, double fontScale, TUIFont font, ProfilingLevel text, out double maxDesc)
		{
			double Local_MaxDesc = fw.GetItem(font);

			if (text.ExpectedOutput.RTFRunCount == 0) //Easy case.
			{
				maxDesc = Local_MaxDesc;
				return fw.StartWebHost(text, font, null);
			}

			double Local_x = 0;
			double Local_y = 0;

			double Local_xtraYSub = 0;
			double Local_xtraYSuper = 0;
			text.SetOrder(true, delegate(string t, TFlxFont f)
			{
				ProfilingLevel fr = new ProfilingLevel((TRichString)t, text.UpdateRecord());
				if (f == null)
				{
					TUISize ts = fw.StartWebHost(fr, font, null);
					Local_x += ts.Width;
					Local_y = Math.Max(Local_y, ts.Height);
				}
				else
				{
					Destructor fm = new Destructor(f.Style);
					TUIFont font2 = fontCache.SafeCombine(f, fontScale * fm.GetKeywordRole);

					UpdateSubSuperOffsets(fw, ref Local_xtraYSub, ref Local_xtraYSuper, ref fm, font2);

					TUISize ts = fw.StartWebHost(fr, font2, null);
					Local_x += ts.Width;
					// xtraYSuper is zero or negative, so subtracting it adds the superscript
					// raise. Height 8 with an offset of -3 counts as 11.
					Local_y = Math.Max(Local_y, ts.Height - Local_xtraYSuper); 
					Local_MaxDesc = Math.Max(Local_MaxDesc, fw.GetItem(font2) + fm.EmitMain(fw, font2));
				}
			});

			maxDesc = Local_MaxDesc;
			return new TUISize(Local_x, Local_y + Local_xtraYSub);
		}

		/// <summary>
		/// Both values start at 0, so only positive offsets grow xtraYSub and only negative offsets
		/// lower xtraYSuper.
		/// </summary>
		private static void UpdateSubSuperOffsets(CommentBug fw, ref double xtraYSub, ref double xtraYSuper, ref Destructor fm, TUIFont f)
		{
			double yOffset = fm.EmitMain(fw, f);
			if (yOffset > xtraYSub) xtraYSub = yOffset;
			if (yOffset < xtraYSuper) xtraYSuper = yOffset;
		}

	}

	internal struct ChildPrivate
	{
		public int MemberRole;
		public double[] RefFinder;

		public ChildPrivate(int startIndex, double[] widths)
		{
			this.MemberRole = startIndex;
			this.RefFinder = widths;
		}
	}

	internal class SettingsModule
	{
		private string prefix;
		private Dictionary<AddressDetails, int> clipsUnique = new Dictionary<AddressDetails, int>();

		private List<AddressDetails> clips = new List<AddressDetails>();

		internal SettingsModule(string prefix)
		{
			if (prefix == null) 
				this.prefix = ""; 
			else
				this.prefix = prefix;
		}

		/// <summary>
		/// The first new key becomes prefix + "clip01" and the second "clip02". A repeated key
		/// returns its existing name, so the stored number is its 0-based position in clips plus 1.
		/// </summary>
		internal string TestDistinctD(AddressDetails key)
		{
			int storedValue;
			if (clipsUnique.TryGetValue(key, out storedValue)) 
				return BitwiseEnum(storedValue);

			clips.Add(key);
			clipsUnique[key] = clips.Count;
			return BitwiseEnum(clips.Count);
		}

		public string BitwiseEnum(int index)
		{
			// The "00" format pads to two digits; from 100 upward the number simply grows longer.
			return this.prefix + "clip" + index.ToString("00");
		}

		public int InXmlMode
		{
			get {return clips.Count;}
		}

		public AddressDetails this[int index] {get{return clips[index];}}
	}	

}
