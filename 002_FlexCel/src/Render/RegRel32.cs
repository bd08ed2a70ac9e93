using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using FlexCel.Core;
#if (COMPACTFRAMEWORK)
#elif (WPF)
using System.Drawing;
#else 
using System.Drawing;
#endif
#pragma warning disable 1591
namespace FlexCel.Render
{
	/// <summary>
	/// Helper methods to lay out and draw the text of a cell.
	/// </summary>
	internal static class RegRel32
	{
		#region Utilities Private Methods
		private static bool AnalyzeNode(TUIRectangle page, TUIRectangle intersect, out TUIRectangle interPage)
		{
			interPage = TUIRectangle.FromLTRB(
				Math.Max(page.Left, intersect.Left),
				Math.Max(page.Top, intersect.Top),
				Math.Min(page.Right, intersect.Right),
				Math.Min(page.Bottom, intersect.Bottom));
				
			return (interPage.Left < interPage.Right-0.001 && interPage.Top < interPage.Bottom-0.001); 
		}
		private static TUIColor DoubleValue(ExcelFile xls, TExcelColor cellColor)
		{
#if (MONOTOUCH || ANDROID)
            return cellColor.ToColor(xls, Colors.Black);
#else
            return cellColor.ToColor(xls, Colors.Black);
#endif
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Determine which direction a string goes (left to right or right to left), and returns true if the string as direction right to left.<br/>
		/// The first 'strong' directional character in the string will be the one to determine the direction of the whole string (Strong directional is either R, L, AL, RLE, LRE because they have strong a direction regardless of context.).<br/>
		/// If there are no directional characters in the string, the string direction will be left to right.
		/// </summary>
		/// <param name="str">Text to check</param>
		/// <returns>True if the string has direction Right to left.</returns>
		internal static bool GetTypesString(string str)
		{
			for (int i = 0; i < str.Length; i++)
			{
				sbyte b = StringLower.LShiftInteger(str[i]);
				if (b <= 2) return false;
				if (b <= 6) return true;
			}

			return false;
		}

		/// <summary>
		/// Makes sure the string direction is valid for the current requirements.<br/>
		/// </summary>
		/// <param name="str">Text to convert.</param>
		/// <param name="textEditor">If false, the string is returned unchanged.</param>
		/// <param name="reverseContext">Reading order of the context.</param>
		/// <returns>The new string converted.</returns>
		internal static TRichString WithConversion(TRichString str, bool textEditor, TFlxReadingOrder reverseContext)
		{
			if (!textEditor) return str;
			if (str == null || str.Length < 2) return str;

			int offs = 0;


			NoOpLogger visualNonSymm = new NoOpLogger(offs + 8);
			string visualNts = visualNonSymm.AsUInt32(str.Value);

			if (string.Equals(str.Value, visualNts, StringComparison.Ordinal)) return str;
			return new TRichString(visualNts);
		}

		/// <summary>
		/// Converts a string to it's bidi presentation form.<br/>
		/// </summary>
		/// <param name="str">Text to convert.</param>
		/// <param name="textEditor">If false, the string is returned unchanged.</param>
		/// <param name="reverseContext">Reading order of the context the string is drawn in.</param>
		/// <returns>The new string converted.</returns>
		internal static TRichString WriteSByte(TRichString str, bool textEditor, TFlxReadingOrder reverseContext)
		{
			if (!textEditor) return str;
			if (str == null || str.Length < 2) return str;

			sbyte dir = -1;
			switch (reverseContext)
			{
				case TFlxReadingOrder.Context: dir = -1; break;
				case TFlxReadingOrder.LeftToRight: dir = 0; break;
				case TFlxReadingOrder.RightToLeft: dir = 1; break;
			}

			StringLower lb = new StringLower(str.Value, dir);
			int[] sepsS = new int[] { str.Length };
			int[] seps = lb.MatchThis(sepsS);
			bool noChange = true;
			for (int i = 0; i < seps.Length; i++)
			{
				if (seps[i] != i)
				{
					noChange = false;
					break;
				}
			}
			if (noChange) return str;

			char[] t = new char[seps.Length];
			for (int i = 0; i < t.Length; i++)
			{
				t[i] = str[seps[i]];
			}
			return new TRichString(new string(t));
		}

		/// <summary>
		/// Offsets the cached positions.
		/// </summary>
		/// <param name="page">Page cache</param>
		/// <param name="columns">Columns cache</param>
		/// <param name="rows">Rows cache</param>
		/// <param name="dX">Horizontal offset</param>
		/// <param name="dY">Vertical offset</param>
		internal static void ResetCache(ref TUIRectangle page, double[] columns, double[] rows, double dX, double dY)
		{
			page.Offset(dX, dY);
			for (int i = 0; i < columns.Length; i++)
			{
				columns[i] += dX;
				rows[i] += dY;
			}
		}
		#endregion

        #region Internal Static
		private static double ConvertAlias(ref TUIRectangle rect, double padX, double angle, double vertInc)
		{
			if (angle == 0)
				return rect.Right - rect.Left - 2 * padX;

			double sx = Math.Sin(angle * Math.PI / 180);
			double cx = Math.Cos(angle * Math.PI / 180);

			return (rect.Height - 2 * padX - vertInc * cx) / Math.Abs(sx);
		}
		internal static void StubCompiler(TypedArraySeq paper, ParseMode knownPart, double zoom, TUIRectangle rect, double padX, bool fronteira, double padY, bool extraMargin,
							   TRichString str, TUIFont font, TAdaptativeFormats fs, out TUISize sizeWithSpace, out EventNumber adptWs, out MockBuilder valuesAtBreaks)
		{
			sizeWithSpace = new TUISize(0, 0);
			adptWs = new EventNumber();
			valuesAtBreaks = new MockBuilder();

			double maxWidth, margin;

			if (fronteira || extraMargin)
			{
				double heigth = ExplainRequest.VerifyToken(paper, knownPart, zoom, font, new TRichString("M"), out margin).Height;

				maxWidth = ConvertAlias(ref rect, padX, padY, heigth);
				ExplainRequest.GetBlobStorage(paper, knownPart, zoom, str, font, maxWidth, adptWs, out sizeWithSpace, extraMargin, valuesAtBreaks, fs);
			}
			else
			{
				double width;

				adptWs.Add(new LiteralExpr(str, false, 0, 0, fs));
				width = 0;

				sizeWithSpace = ExplainRequest.VerifyToken(paper, knownPart, zoom, font, str, out width);
				adptWs[0].Transform = sizeWithSpace.Width;
				adptWs[0].OriginalBounds = sizeWithSpace.Height;

				maxWidth = ConvertAlias(ref rect, padX, padY, sizeWithSpace.Height);
				valuesAtBreaks.Add(width);
			}

			if (fs != null && fs.WildcardPos >= 0)
			{
				maxWidth -= 2 * padX;
				if (extraMargin) return;
				AddOptions(paper, knownPart, zoom, font, maxWidth, adptWs, ref sizeWithSpace);
			}
		}

		private static void AddOptions(TypedArraySeq paper, ParseMode knownPart, double zoom, TUIFont font, double maxWidth, EventNumber values, ref TUISize sizeWithSpace)
		{
			LiteralExpr wildcard = null;

			foreach (LiteralExpr c in values)
			{
				if (c.CSharpLegacy == null || c.CSharpLegacy.RTFRunCount > 0) return;
				if (c.Century != null && c.Century.WildcardPos >= 0)
				{
					wildcard = c;
					break;
				}
			}
			if (wildcard == null) return;

			ForController(paper, knownPart, zoom, font, maxWidth, ref sizeWithSpace, wildcard);
		}

		internal static void ForController(TypedArraySeq paper, ParseMode fullPart, double zoom, TUIFont font, double maxWidth, ref TUISize sizeWithSpace, LiteralExpr c)
		{
			if (c == null || c.Century == null) return;

			int pos = c.Century.WildcardPos;
			if (pos < 0) return;

			string orig = c.CSharpLegacy.ToString();
			string zeros = string.Empty + orig[pos];

			if (QueryConstants.MakeVisible(orig, pos) && pos + 1 < orig.Length)
				zeros += orig[pos + 1];

			string s = orig;
			orig = orig.Remove(pos, zeros.Length);

			string sBefore = orig;
			double width;
			double widthBefore = c.Transform;
			int k = 0;
			do
			{
				double deln;
				width = ExplainRequest.VerifyToken(paper, fullPart, zoom, font, new TRichString(orig), out deln).Width;

				if (width < maxWidth)
				{
					sBefore = orig;
					widthBefore = width;
					orig = orig.Insert(pos, zeros);
				}
				k++;
			} while (k <= 1000 && width < maxWidth);

			c.CSharpLegacy = new TRichString(sBefore);
			if (s.Length > sBefore.Length)
				c.Century.LookupMethod(pos, s.Length - sBefore.Length);
			if (s.Length < sBefore.Length)
				c.Century.WhenAnyDynamic(pos, sBefore.Length - s.Length);

			c.Transform = widthBefore;
			if (sizeWithSpace.Width < widthBefore) sizeWithSpace.Width = widthBefore;
		}

		internal static TUIRectangle NoFormatting(out double[] columns, out double[] rows, TRichString qstr, LineRange col, ref TraceLog region, double pH, double separation, TUIRectangle page, double margin, TUISize sizeWithSpace, bool right, bool forceDirectionLtr, double pX, double pY, EventNumber adptWs, double pD, TVFlxAlignment col1)
		{
			double alignment = col1 == TVFlxAlignment.distributed || col1 == TVFlxAlignment.justify ? 1 : pD;
			bool isRtl = GetTypesString(qstr.ToString());
			columns = new double[adptWs.Count];
			rows = new double[adptWs.Count];
			
			if (separation == 0)
				return CheckResult(columns, rows, col, ref region, pH, ref page, margin, ref sizeWithSpace, right, forceDirectionLtr, isRtl, adptWs, alignment);
			
			return FindRulesets(columns, rows, col, region, separation, ref page, margin, right, pX, pY, adptWs, alignment);
		}
		private static TUIRectangle CheckResult(double[] columns, double[] rows, LineRange row, ref TraceLog col, double pH, ref TUIRectangle page, double marginRight, ref TUISize sizeWithSpace, bool right, bool forceDirectionLtr, bool isRtl, EventNumber adptWs, double alignment)
		{
			TUIRectangle interPage;
			double rowY = 0;
			double colX = 0;
			double rectHeight = rows.Length < 1 ? sizeWithSpace.Height : adptWs[rows.Length-1].OriginalBounds + (sizeWithSpace.Height - adptWs[rows.Length - 1].OriginalBounds) * alignment;

			for (int i = 0; i < columns.Length; i++)
			{
				switch (row)
				{
					case LineRange.Enabled:
						rows[i] = rowY + page.Top + marginRight + adptWs[i].OriginalBounds;
						break;
					case LineRange.CbThunk:
						rows[i] = rowY + (page.Top + page.Bottom - rectHeight)/2 + adptWs[i].OriginalBounds;
						break;
					default:
						rows[i] = rowY + page.Bottom - marginRight - rectHeight + adptWs[i].OriginalBounds;
						break;
				}

				rowY += adptWs[i].OriginalBounds * alignment;


				TraceLog ecol = col;
				if (right)
				{
					if (isRtl)
					{
						ecol = TraceLog.NewAlias;
						col = ecol;
					}
					if (forceDirectionLtr)
					{
						ecol = TraceLog.HorzPadding;
						col = ecol;
					}
				}

				switch (ecol)
				{
					case TraceLog.NewAlias:
						columns[i] = page.Right - marginRight - adptWs[i].Transform - pH;
						break;
					case TraceLog.HorzPadding:
						columns[i] = (page.Left + page.Right - adptWs[i].Transform)/2;
						break;
					default:
						columns[i] = page.Left + marginRight + 0.72 + pH;
						break;
				}

				if (i == 0 || colX > columns[i])
				{
					colX = columns[i];
				}
			}

			interPage = new TUIRectangle(colX, rows.Length < 1 ? page.Top + marginRight : rows[0] - adptWs[0].OriginalBounds, sizeWithSpace.Width, rectHeight);

			return interPage;
		}

		private static TUIRectangle FindRulesets(double[] columns, double[] rows, LineRange row, TraceLog col, double pH, ref TUIRectangle page, double marginRight, bool right, double pX, double pY, EventNumber adptWs, double alignment)
		{
			TraceLog real = col;

			if (right)
			{
				if (pH == 90) real = TraceLog.NewAlias;
				else if (pH > 0) real = TraceLog.ILOnly;
				else if (pH == -90) real = TraceLog.ILOnly;
				else real = TraceLog.NewAlias;
			}

			double rowY = 0;
			double colX = 0;


			double maxX = 0;
			double minX = 0;

			int i;


			for (i = 0; i < adptWs.Count; i++)
			{
				double descent = adptWs[i].OriginalBounds * pY;
				double angle = adptWs[i].Transform * pX;

				double metricHeigth = Math.Abs(angle) + descent;

				switch (row)
				{
					case LineRange.Enabled:
						rows[i] = page.Top + marginRight + metricHeigth;
						break;
					case LineRange.CbThunk:
						rows[i] = (page.Top + page.Bottom + metricHeigth) / 2;
						break;
					default:
						rows[i] = page.Bottom - marginRight;
						break;
				}

				if (pH < 0)
					rows[i] -= metricHeigth;

				double ascent = adptWs[i].Transform * pY;
				double angle2 = adptWs[i].OriginalBounds * pX;

				if (i > 0)
				{
					int prev = pH > 0 ? i : i - 1;
					double hDif = adptWs[prev].OriginalBounds / pX;
					rowY += hDif;
				}
				
				columns[i] = rowY;
				if (i > 0)
				{
					columns[i] += (rows[0] - rows[i]) * pY / pX;
				}

				switch (real)
				{
					case TraceLog.NewAlias:
						{
							double maxXi = columns[i] + ascent;
							if (maxXi > maxX || i == 0)
							{
								maxX = maxXi;
								colX = page.Right - marginRight - maxXi;
							}
						}
						break;
					case TraceLog.HorzPadding:
						{
							double maxXi = columns[i] + ascent;
							if (maxXi > maxX || i == 0)
								maxX = maxXi;

							double minXi = columns[i] - Math.Abs(angle2);
							if (minXi < minX || i == 0)
								minX = minXi;

							if (i == adptWs.Count - 1)
							{
								if (pH > 0)
								{
									double last = adptWs[0].OriginalBounds * pX;
									colX = (page.Left + page.Right - (maxX - minX)) / 2 + last;
								}
								else
								{
									double first = adptWs[0].Transform * pY;
									colX = (page.Left + page.Right + (maxX - minX)) / 2 - first;
								}
							}
						}
						break;
					default:
						{
							double minXi = columns[i] - Math.Abs(angle2);
							if (minXi < minX || i == 0)
							{
								minX = minXi;
								colX = page.Left + marginRight - minXi;
							}
						}
						break;
				}
			}

			double mX = 0, mY = 0, Mx = 0, My = 0;
			for (i = 0; i < adptWs.Count; i++)
			{
				columns[i] += colX;


				double ascent = adptWs[i].Transform * pY;
				double angle = adptWs[i].OriginalBounds * pX;
				
				double nmX, nmY, nMx, nMy;
				double descent = adptWs[i].OriginalBounds * pY;
				double nangle = adptWs[i].Transform * pX;

				if (i == 0)
				{
					Uninstall(columns[i], rows[i], pH, ascent, angle, descent, nangle, out mX, out mY, out Mx, out My);
				}
				else
				{
					Uninstall(columns[i], rows[i], pH, ascent, angle, descent, nangle, out nmX, out nmY, out nMx, out nMy);
					mX = Math.Min(mX, nmX);
					Mx = Math.Max(Mx, nMx);
					mY = Math.Min(mY, nmY);
					My = Math.Max(My, nMy);
				}
				if (pH < 0)
				{
					rows[i] += descent;
					columns[i] += angle;
				}
			}

			return TUIRectangle.FromLTRB(mX, mY, Mx, My);
		}

		private static void Uninstall(double x, double y, double pH, double ascent, double angle, double descent, double nangle, out double mX, out double mY, out double Mx, out double My)
		{
			mX = x - Math.Abs(angle);
			Mx = x + ascent;

			if (pH > 0)
			{
				mY = y - nangle - descent;
				My = y;
			}
			else
			{
				mY = y;
				My = y - nangle + descent;
			}
		}

		private static void SortArray(ExcelFile xls, TypedArraySeq paper, ParseMode knownPart, double zoom, bool right, TUIFont font, TUIColor color, double y, double aditionalY, TUIRectangle trect, double padX, 
										TRichString s, double textWidth, double lineAscent, bool justify, TAdaptativeFormats fs, TFlxReadingOrder reverseContext)
		{
			List<TRichString> words = new List<TRichString>();
			s = WriteSByte(s, right, reverseContext);
			string str = s.Value;
			int pos = 0;
			int len = 0;
			while ((len = str.IndexOf(' ', pos)) >= 0)
			{
				words.Add(s.Substring(pos, len - pos + 1));
				pos = len + 1;
			}
			if (pos < str.Length) words.Add(s.Substring(pos));

			double Y;
			double justSpaceFract = 0;
			if (words.Count - 1 > 0)
				justSpaceFract = (trect.Width - 2 - 2 * padX - textWidth) / (words.Count - 1);

			double posX2 = trect.Left + 1 + padX;

			if (words.Count == 1 && justify)
				posX2 = (trect.Left + trect.Right - 2 - 2 * padX - textWidth) / 2;
			
			for (int i = 0; i < words.Count; i++)
			{
				TRichString word = words[i];


				CommonHandle(xls, paper, knownPart, zoom, font, color, posX2, y, aditionalY, word, 0, lineAscent, fs, reverseContext);
				posX2 += ExplainRequest.VerifyToken(paper, knownPart, zoom, font, word, out Y).Width;

				if (justSpaceFract > 0)
					posX2 += justSpaceFract;
			}
		}

		/// <summary>
		/// Draws a text, with its rich text runs, at the given position.
		/// </summary>
		/// <param name="xls">ExcelFile that contains the text, for the font colors.</param>
		/// <param name="paper">Paper where the string will be drawn.</param>
		/// <param name="knownPart">Used to get the fonts of the rich text runs.</param>
		/// <param name="zoom">Zoom for drawing.</param>
		/// <param name="font">Font for drawing.</param>
		/// <param name="color">Color to draw.</param>
		/// <param name="posX">Left position.</param>
		/// <param name="y">Y position of the text.</param>
		/// <param name="aditionalY">Offset added to the y position of the text without rich text runs.</param>
		/// <param name="s">String to draw.</param>
		/// <param name="angle">Rotation of the text around (posX, y). 0 means no rotation.</param>
		/// <param name="lineAscent">Value of the line used to align the rich text runs.</param>
		/// <param name="fieldCount">When it has separators, the text is drawn in parts between them.</param>
		/// <param name="reverseContext">Text direction.</param>
		internal static void CommonHandle(ExcelFile xls, TypedArraySeq paper, ParseMode knownPart, double zoom, TUIFont font, TUIColor color,
			double posX, double y, double aditionalY, TRichString s, double angle, double lineAscent,
			TAdaptativeFormats fieldCount, TFlxReadingOrder reverseContext)
		{
			if (s.Length == 0) return;

			if (angle != 0)
				paper.PopOnBigWorks();
			try
			{
				if (angle != 0) paper.GetHRESULT(posX, y, angle);

				using (TUIBrush bk = TUISolidBrush.Create(color))
				{
					if (s.RTFRunCount == 0)
					{
						if (fieldCount == null || fieldCount.Separators == null || fieldCount.Separators.Length == 0)
							paper.AppendCSS(s.Value, font, bk, posX, y + aditionalY, reverseContext);
						else
							MakeLookupKey(paper, fieldCount, s.Value, font, bk, posX, y + aditionalY, reverseContext);
					}
					else
					{
						TUISize sz;
						string str = s.Value.Substring(0, Math.Min(s.RTFRun(0).FirstChar, s.Value.Length));
						if (str.Length > 0)
						{
							sz = paper.CaretOpacity1(str, font, new TPointF(posX, y));
							paper.AppendCSS(str, font, bk, posX, y + aditionalY - (lineAscent - paper.Hashed(font)), reverseContext);
							posX += sz.Width;
						}

						for (int runs = 0; runs < s.RTFRunCount - 1; runs++)
						{
							TFlxFont f = s.GetFont(s.RTFRun(runs).FontIndex);
							ViewModel3 xn = new ViewModel3(f.Style);

							TUIFont fn = knownPart.GetFullName(f, zoom * xn.FormatMap);

							using (TUIBrush bk2 = TUISolidBrush.Create(DoubleValue(xls, f.Color)))
							{
								int iStr = s.RTFRun(runs).FirstChar;
								if (iStr >= s.Length) iStr = s.Length;

								int len = s.RTFRun(runs + 1).FirstChar;
								if (len >= s.Length) len = s.Length;
								len = len - iStr;

								str = s.Value.Substring(iStr, len);

								sz = paper.CaretOpacity1(str, fn, new TPointF(posX, y));
								paper.AppendCSS(str, fn, bk2, posX, y + xn.BeforeAfter(paper, fn) - (lineAscent - paper.Hashed(fn)), reverseContext);
								posX += sz.Width;
							}
						}

						//Last run
						TFlxFont f2 = s.GetFont(s.RTFRun(s.RTFRunCount - 1).FontIndex);
						ViewModel3 xn2 = new ViewModel3(f2.Style);
						TUIFont fn2 = knownPart.GetFullName(f2, zoom * xn2.FormatMap);

						using (TUIBrush bk2 = TUISolidBrush.Create(DoubleValue(xls, f2.Color)))
						{
							int iStr = s.RTFRun(s.RTFRunCount - 1).FirstChar;
							if (iStr >= s.Length) iStr = s.Length;
							str = s.Value.Substring(iStr);

							sz = paper.CaretOpacity1(str, fn2, new TPointF(posX, y));
							paper.AppendCSS(str, fn2, bk2, posX, y + xn2.BeforeAfter(paper, fn2) - (lineAscent - paper.Hashed(fn2)), reverseContext);
						}
					}
				}
			}
			finally
			{
				if (angle != 0)
					paper.WithProfile();
			}
		}


		private static void MakeLookupKey(TypedArraySeq paper, TAdaptativeFormats fs, string s, TUIFont font, TUIBrush bk, double posX, double posY, TFlxReadingOrder ReverseContext)
		{
			int pos = 0;

			foreach (TCharAndPos sep in fs.Separators)
			{
				if (sep.Pos >= s.Length) break;

				string s1 = s.Substring(pos, sep.Pos - pos);
				paper.AppendCSS(s1, font, bk, posX, posY, ReverseContext);
				pos = sep.Pos + 1;
				posX += paper.VisitDocument(s1 + s[sep.Pos], font).Width;

				if (pos-1 < s.Length && QueryConstants.MakeVisible(s, pos-1)) pos++;
			}

			if (pos < s.Length)
			{
				string s1 = s.Substring(pos);
				paper.AppendCSS(s1, font, bk, posX, posY, ReverseContext);
			}
		}

		internal static void Directives(ExcelFile xls, TypedArraySeq paper, ParseMode knownPart, double zoom, bool right,
			ref TUIRectangle rec, ref TUIRectangle newR, ref TUIRectangle oldR, ref TUIRectangle intersection,
			double padX, THFlxAlignment hAlign, TVFlxAlignment vAlign, double angle,
			TUIColor color, ViewModel3 fmt, TRichString s, TUISize s2, EventNumber adptWs, TUIFont font1, MockBuilder xassArray, double[] shX, double[] mokY, TFlxReadingOrder reverseContext)
		{
			TUIRectangle newR2 = rec;
			if (intersection.Right > newR.Left && intersection.Left < newR.Right)
			{
				if (AnalyzeNode(oldR, newR, out newR2))
				{
					double al = 0;
					int editableCount = adptWs.Count;
					if (vAlign == TVFlxAlignment.justify || vAlign == TVFlxAlignment.distributed)
					{
						if (editableCount > 1)
						{
							al = (rec.Height - s2.Height - 2 * padX) / (editableCount - 1);
						}
					}

					double totDif = 0;
					double mint = 0.0001;


					if (oldR.Left - mint <= intersection.Left && oldR.Right + mint >= intersection.Right && oldR.Top - mint <= intersection.Top && oldR.Bottom + mint >= intersection.Bottom)
					{
						paper.Setting(newR);
					}
					else if (angle == 0d || angle == 90)
					{
						paper.Setting(newR2);
					}
					else
					{
						paper.Setting(TUIRectangle.FromLTRB(newR.Left, newR2.Top, newR.Right, newR2.Bottom));
					}

					for (int i = 0; i < editableCount; i++)
					{
						LiteralExpr item = adptWs[i];
						if (angle == 0 && ((hAlign == THFlxAlignment.justify && (item.Tracking)) || (hAlign == THFlxAlignment.distributed)))
						{
							paper.Setting(newR2);
							SortArray(xls, paper, knownPart, zoom, right, font1, color, mokY[i] + totDif, fmt.BeforeAfter(paper, font1), rec, padX, item.CSharpLegacy, item.Transform, xassArray[i], (hAlign == THFlxAlignment.distributed), item.Century, reverseContext);
						}
						else
						{
							CommonHandle(xls, paper, knownPart, zoom, font1, color, shX[i], mokY[i] + totDif, fmt.BeforeAfter(paper, font1),
								WriteSByte(item.CSharpLegacy, right, reverseContext), angle, xassArray[i], item.Century, reverseContext);
						}

						totDif += al;
					}
				}
			}
		}
		#endregion
	}
}
