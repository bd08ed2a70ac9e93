using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	public partial class XlsFile
	{
		#region Name and function lookups of the formula parser
		internal override NancyFxSection SetNavigator()
		{
			return HttpPortCmd.Globals.Names;
		}

		internal override FlexCel.Core.LazySeq InflateMember(string functionName)
		{
			return FindUserDefinedFunction(functionName);
		}

		internal override void IsCharacter(string functionName, out int externSheetIndex, out int nameIndex)
		{
			HttpPortCmd.Globals.ExternalReferences.GetLastLine2(functionName, out externSheetIndex, out nameIndex);
		}

		internal override int OpenMaster(int externSheetIndex, string name)
		{
			return HttpPortCmd.Globals.ExternalReferences.PrintText(externSheetIndex, name);
		}

		internal override int PragmaWarning(int sheet)
		{
			return HttpPortCmd.Globals.ExternalReferences.OnDestroyed(SheetCount, sheet);
		}

		internal override int LinkedResource(string sheets, bool isArrayFormula, bool allowExternal, bool allowBooks)
		{
			// "[Book]Sheet1" or "C:\dir\[Book]Sheet1" (a reference to another workbook) goes through the book lookup.
			if (sheets.IndexOf('[') >= 0) return FiltersTest(sheets, false, isArrayFormula, allowExternal, allowBooks, false, out _, out _);
			// No sheet: a #REF! where a 3D reference is written (a name defined as =#REF!) points at no sheet, as a
			// reference to a deleted sheet does (sheet 0xFFFF).
			if (sheets.Length == 0) return HttpPortCmd.Globals.ExternalReferences.OnDestroyed(SheetCount, 0xFFFF);
			string firstSheet = sheets;
			string lastSheet = sheets;
			int colon = sheets.IndexOf(':');
			if (colon >= 0)
			{
				firstSheet = sheets.Substring(0, colon);
				lastSheet = sheets.Substring(colon + 1);
			}
			int first = GetSheetIndex(firstSheet, false);
			int last = GetSheetIndex(lastSheet, false);
			if (first < 1 || last < 1) return -1;
			return HttpPortCmd.Globals.ExternalReferences.FindRoot(SheetCount, first - 1, last - 1);
		}

		internal override int FiltersTest(string bookAndSheets, bool readOnly, bool isArrayFormula, bool allowExternal, bool allowBooks, bool forName, out bool isLocal, out int localSheet)
		{
			// "[Book]Sheet1:Sheet2", "C:\dir\[Book]Sheet1", "[Book]" or a plain book name (for names in other books).
			string bookName = bookAndSheets;
			string sheets = null;
			int open = bookAndSheets.IndexOf('[');
			if (open >= 0)
			{
				int close = bookAndSheets.IndexOf(']', open);
				if (close < 0) { isLocal = false; localSheet = -1; return -1; }
				bookName = bookAndSheets.Substring(0, open) + bookAndSheets.Substring(open + 1, close - open - 1);
				sheets = bookAndSheets.Substring(close + 1);
				if (sheets.Length == 0) sheets = null;
			}
			// A name after a sheet of this workbook ("Sheet2!Name") is the name local to that sheet.
			else if (forName && GetSheetIndex(bookAndSheets, false) > 0) sheets = bookAndSheets;

			// In a file being read (isArrayFormula is set then), "[n]" is the n-th external link of the workbook, whose
			// books are read before any formula, and "[0]" the workbook itself.
			int bookIndex = -1;
			bool indexed = isArrayFormula && int.TryParse(bookName, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out bookIndex);
			string ownName = ActiveFileName == null ? null : System.IO.Path.GetFileName(ActiveFileName);
			isLocal = (open < 0 && sheets != null) || (indexed ? bookIndex == 0 : string.Equals(bookName, ownName, StringComparison.OrdinalIgnoreCase));
			if (isLocal)
			{
				if (sheets == null)
				{
					localSheet = -1;
					return PragmaWarning(0xFFFF);
				}
				string firstSheet = sheets;
				int colon = sheets.IndexOf(':');
				if (colon >= 0) firstSheet = sheets.Substring(0, colon);
				localSheet = GetSheetIndex(firstSheet, false) - 1;
				return LinkedResource(sheets, isArrayFormula, allowExternal, allowBooks);
			}

			localSheet = -1;
			string first = sheets;
			string last = sheets;
			if (sheets != null)
			{
				int colon = sheets.IndexOf(':');
				if (colon >= 0)
				{
					first = sheets.Substring(0, colon);
					last = sheets.Substring(colon + 1);
				}
			}
			if (indexed)
			{
				// The books are numbered as the xlsx writer numbers them: external links only, not this workbook's own entry.
				TSupBookList books = HttpPortCmd.Globals.ExternalReferences.b146693ab6d9644aaa12687b0eec000e9;
				int i = 0;
				for (int n = bookIndex; i < books.h3afd4e0c73584368a0ef42f3ce351f21; i++) if (books[i].DeleteObject() && --n == 0) break;
				return HttpPortCmd.Globals.ExternalReferences.AddPartial(this, i, first, last);
			}
			return HttpPortCmd.Globals.ExternalReferences.CreatePopup(bookName, first, last);
		}

		internal override int CreateSalt(string name, int sheet, int options)
		{
			// sheet is 1-based here (0 for the workbook); names keep it 0-based, negative for a global name. Indexes returned are 0-based.
			return AddNameIfMissing(name, sheet - 1, options);
		}

		internal override void TestMinValue(string functionName, int sheet, bool isFutureFunction, out int nameIndex)
		{
			// A function that lives in the workbook (or a future function) is referenced through a hidden name that holds it;
			// the xls writer finds the name of a function call among the macro function names (function and proc bits).
			// The name belongs to the workbook, as Excel keeps it, whatever sheet the formula that calls it is on.
			int options = TXlsNamedRange.HiddenFlag | TXlsNamedRange.FunctionFlag | TXlsNamedRange.ProcFlag;
			nameIndex = AddNameIfMissing(functionName, -1, options);
		}

		private int AddNameIfMissing(string name, int nameSheet, int options)
		{
			TNameList names = HttpPortCmd.Globals.Names;
			int index = names.CouldBeJson(nameSheet, name);
			if (index >= 0) return index;
			return names.FixWhitespace(new TXlsNamedRange(name, nameSheet + 1, options, "=#NAME?"), this, HttpPortCmd.Globals);
		}
		#endregion

		#region Defined names read by the evaluator
		internal override FlexCel.Core.TParsedTokenList IsRelativePath(int nameIndex, out string rangeText, out bool isGlobal, out bool givesNA)
		{
			TNameList names = HttpPortCmd.Globals.Names;
			if (nameIndex < 1 || nameIndex > names.Count)
			{
				rangeText = null;
				isGlobal = true;
				givesNA = true;
				return null;
			}
			TNameRecord name = names[nameIndex - 1];
			isGlobal = name.MachineHash < 0 || name.MachineHash == 0xFFFF;
			givesNA = false;
			// A name that stands for a function (of the workbook or an add-in) gives the function's name instead of a range to evaluate.
			rangeText = (name.OptionFlags & (TXlsNamedRange.FunctionFlag | TXlsNamedRange.ProcFlag)) != 0 ? name.Name : null;
			return name.RefKeywordRole;
		}

		internal override FlexCel.Core.TParsedTokenList OpenAsync(int namePosition, int nameIndex, out string bookName, out string nameText, out int sheetIndex, out bool isFunction, out bool isInvalid)
		{
			bookName = null;
			nameText = null;
			sheetIndex = -1;
			isFunction = false;
			isInvalid = false;

			TExternalReferences externs = HttpPortCmd.Globals.ExternalReferences;
			bool isExternal = false;
			if (namePosition >= 0)
			{
				if (namePosition >= externs.k11dafd3b5fd84704b6eb68642e619926) { isInvalid = true; return null; }
				int firstSheet, lastSheet;
				string externBook;
				externs.ListBranches(namePosition, out firstSheet, out lastSheet, out isExternal, out externBook);
			}

			if (!isExternal)
			{
				TNameList names = HttpPortCmd.Globals.Names;
				if (nameIndex < 1 || nameIndex > names.Count) { isInvalid = true; return null; }
				return names[nameIndex - 1].RefKeywordRole;
			}

			// A name of another book, or a function of an add-in.
			nameText = externs.GetILLabel(namePosition, nameIndex, out bookName, out sheetIndex);
			isFunction = externs.b146693ab6d9644aaa12687b0eec000e9[externs.GetSystemMenu(namePosition)].IsAddIn;
			return null;
		}

		internal override object SetPinvokeMap(int nameIndex, int sheetIndex, FlexCel.Core.TRangeAggregator mode, TEvalState calcState, TEvaluationId calcStack)
		{
			// nameIndex is 1-based as FindNamedRange returns it; sheetIndex is the 1-based sheet of a local name, 0 or less for a global one.
			TNameList names = HttpPortCmd.Globals.Names;
			if (nameIndex < 1 || nameIndex > names.Count) return TFlxFormulaErrorValue.ErrRef;
			FlexCel.Core.TParsedTokenList tokens = names[nameIndex - 1].RefKeywordRole;
			if (tokens == null || tokens.IsEmpty) return TFlxFormulaErrorValue.ErrName;

			int sheet = sheetIndex > 0 ? sheetIndex : ActiveSheet;
			TFormulaCellContext context = new TFormulaCellContext(this, sheet, 0, 0, 0, 0, 1, 1, true);
			return tokens.ReplaceChar1(context, mode, calcState, calcStack);
		}
		#endregion

		#region Conditional formats of a cell
		/// <summary>
		/// The format of a cell of the active sheet after its conditional formats (TConditionalFormatList, each a
		/// <see cref="TCondFmt"/> with its ranges and rules) are applied. The rules whose ranges hold the cell are
		/// taken in priority order (<see cref="TCondFmtRule.CompareTo"/>) up to the first that applies and stops
		/// further rules (stopIfTrue); those that apply are then laid on a copy of format from the lowest priority
		/// to the highest, so the higher one wins for each property it sets. Color scales change the fill, data
		/// bars and icon sets give the drawing format (only when withDrawingFormat). The style of a table that holds
		/// the cell is laid on the format first, where the cell sets nothing of its own. Returns null when neither
		/// changes the format.
		/// </summary>
		public override TFlxFormat ConditionallyModifyFormat(TFlxFormat format, int row, int col, bool withDrawingFormat, out TDrawingConditionalFormat drawingFormat)
		{
			drawingFormat = null;
			Logical3();
			// The style of a table holding the cell goes under the conditional formats (tables keep 0-based ranges).
			TFlxFormat tableFormat = UsingClauses.InvalidRequest.TryWriteLock(this, format, row - 1, col - 1, HttpPortCmd.Globals);
			if (tableFormat != null) format = tableFormat;
			TConditionalFormatList condFormats = UsingClauses.ResetContent;
			if (condFormats == null || condFormats.h3e7b7e731a0d429cbe63171117d32988 == 0) return tableFormat;

			int r = row - 1;
			int c = col - 1;
			int sheet = ActiveSheet;
			TXlsCellRange cell = new TXlsCellRange(r, c, r, c);
			System.Collections.Generic.List<TCondFmtRule> rules = new System.Collections.Generic.List<TCondFmtRule>();
			for (int i = 0; i < condFormats.h3e7b7e731a0d429cbe63171117d32988; i++)
			{
				TCondFmt cf = condFormats[i];
				if (cf.f782ef720e30741a281a1d5a90609cd59 == null || cf.xcccdd6325a96400bb1314c5014c693b3 == null) continue;
				if (cf.ReplayedOtp != null && !cf.ValidateSecret(cell)) continue;
				TCellRangeRecordList ranges = cf.xcccdd6325a96400bb1314c5014c693b3;
				bool inside = false;
				for (int k = 0; k < ranges.Count && !inside; k++) inside = ranges[k].GetElement(r, c);
				if (!inside) continue;

				// Rules that compare the cell with the rest of its ranges (top n, averages, scales, unique
				// values) read the values of those ranges first.
				if (cf.FormatValue()) cf.Uninitialize(this, sheet);
				rules.AddRange(cf.f782ef720e30741a281a1d5a90609cd59);
			}
			if (rules.Count == 0) return tableFormat;
			rules.Sort();

			System.Collections.Generic.List<TCondFmtRule> applied = new System.Collections.Generic.List<TCondFmtRule>();
			foreach (TCondFmtRule rule in rules)
			{
				if (!rule.GlobalIsAlias(this, sheet, r, c)) continue;
				applied.Add(rule);
				if (rule.StopIfTrue) break;
			}

			TFlxFormat result = tableFormat;
			for (int i = applied.Count - 1; i >= 0; i--)
			{
				TCondFmtRule rule = applied[i];
				switch (rule.Kind)
				{
					case TConditionalFormatKind.ColorScale:
						if (result == null) result = (TFlxFormat)format.Clone();
						rule.GetReturnee(this, sheet, r, c, result);
						break;

					case TConditionalFormatKind.DataBar:
						if (withDrawingFormat) drawingFormat = rule.TestPut(this, sheet, r, c, drawingFormat);
						break;

					case TConditionalFormatKind.IconSet:
						if (withDrawingFormat) drawingFormat = rule.Gather(this, sheet, r, c, drawingFormat);
						break;

					default:
						if (result == null) result = (TFlxFormat)format.Clone();
						rule.EndChangeLease(HttpPortCmd.Globals, result);
						break;
				}
			}

			return result;
		}
		#endregion


		#region Comment size
		/// <summary>
		/// The font comments show with when autofitFont is false, or for text with no font of its own (Tahoma 8).
		/// </summary>
		private static TFlxFont CommentFont()
		{
			return new TFlxFont("Tahoma", 160, TExcelColor.Automatic);
		}

		/// <summary>
		/// An anchor at the top-left corner of anchor (or A1 when anchor is null) whose size fits comment. The
		/// text is measured on a 96 dpi surface, in the fonts of its runs when autofitFont is true and in the
		/// comment font otherwise; the width is the one that gives a box of aspectRatio (width / height) for the
		/// area of the text, never narrower than its longest word. widthMult and heightMult scale the width (before
		/// the text is wrapped to it) and the height; a multiplier of 0 or less leaves the size as measured. The
		/// margins of the comment box are added around the text.
		/// </summary>
		public override TClientAnchor AutofitComment(TRichString comment, double aspectRatio, bool autofitFont, double widthMult, double heightMult, TClientAnchor anchor)
		{
			const double HorizontalMargin = 9.6; //0.1 inch at each side.
			const double VerticalMargin = 4.8; //0.05 inch at top and bottom.

			string text = comment == null ? string.Empty : comment.Value;
			if (text == null) text = string.Empty;
			if (aspectRatio <= 0) aspectRatio = 1;

			string[] paragraphs = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			double[] paragraphWidth = new double[paragraphs.Length];
			double[] lineHeight = new double[paragraphs.Length];
			double longestWord = 0;
			double area = 0;

			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(1, 1))
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
			{
				g.PageUnit = System.Drawing.GraphicsUnit.Pixel;
				int pos = 0;
				for (int p = 0; p < paragraphs.Length; p++)
				{
					string para = paragraphs[p];
					double height = 0;
					double width = 0;
					double word = 0;
					int i = 0;
					while (i <= para.Length)
					{
						// Each piece of the paragraph is the text up to the next change of font.
						TFlxFont flxFont = FontAt(comment, autofitFont, pos + i);
						int end = i;
						while (end < para.Length && FontIndexAt(comment, autofitFont, pos + end) == FontIndexAt(comment, autofitFont, pos + i)) end++;
						using (System.Drawing.Font font = ToGdiFont(flxFont))
						{
							height = Math.Max(height, font.GetHeight(g));
							string piece = para.Substring(i, end - i);
							width += Measure(g, piece, font);
							string[] words = piece.Split(' ');
							for (int k = 0; k < words.Length; k++)
							{
								// A word goes on from the piece before only up to the first space of this one.
								if (k > 0) word = 0;
								word += Measure(g, words[k], font);
								longestWord = Math.Max(longestWord, word);
							}
						}
						if (end == para.Length) break;
						i = end;
					}
					paragraphWidth[p] = width;
					lineHeight[p] = height;
					area += width * height;
					pos += para.Length + 1;
				}
			}

			double boxWidth = Math.Max(Math.Sqrt(area * aspectRatio), longestWord);
			if (boxWidth <= 0) boxWidth = 1;
			if (widthMult > 0) boxWidth *= widthMult;

			double boxHeight = 0;
			for (int p = 0; p < paragraphs.Length; p++)
			{
				int lines = Math.Max(1, (int)Math.Ceiling(paragraphWidth[p] / boxWidth));
				boxHeight += lines * lineHeight[p];
			}
			if (heightMult > 0) boxHeight *= heightMult;

			TClientAnchor start = anchor ?? new TClientAnchor();
			int pixWidth = (int)Math.Ceiling(boxWidth + 2 * HorizontalMargin);
			int pixHeight = (int)Math.Ceiling(boxHeight + 2 * VerticalMargin);
			return new TClientAnchor(start.AnchorType, Math.Max(1, start.Row1), start.Dy1Pix(this), Math.Max(1, start.Col1), start.Dx1Pix(this), pixHeight, pixWidth, this);
		}

		private static int FontIndexAt(TRichString comment, bool autofitFont, int pos)
		{
			if (!autofitFont || comment == null) return -1;
			return comment.GetFontForChar(pos);
		}

		private static TFlxFont FontAt(TRichString comment, bool autofitFont, int pos)
		{
			int fontIndex = FontIndexAt(comment, autofitFont, pos);
			TFlxFont font = fontIndex < 0 ? null : comment.GetFont(fontIndex);
			return font ?? CommentFont();
		}

		private static System.Drawing.Font ToGdiFont(TFlxFont font)
		{
			System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
			if ((font.Style & TFlxFontStyles.Bold) != 0) style |= System.Drawing.FontStyle.Bold;
			if ((font.Style & TFlxFontStyles.Italic) != 0) style |= System.Drawing.FontStyle.Italic;
			float size = font.Size20 <= 0 ? 8f : font.Size20 / 20f;
			return new System.Drawing.Font(string.IsNullOrEmpty(font.Name) ? "Tahoma" : font.Name, size, style, System.Drawing.GraphicsUnit.Point);
		}

		private static double Measure(System.Drawing.Graphics g, string s, System.Drawing.Font font)
		{
			if (string.IsNullOrEmpty(s)) return 0;
			return g.MeasureString(s, font, System.Drawing.PointF.Empty, System.Drawing.StringFormat.GenericTypographic).Width;
		}
		#endregion
	}
}
