using System;
using System.Collections.Generic;
using FlexCel.Core;

#if (FRAMEWORK30 || COMPACTFRAMEWORK) && !MONOTOUCH && !MONOANDROID && !UNIVERSALMETRO && !NETSTANDARD20 && !NETCOREAPP
using FlexCel.XlsAdapter;
#endif

#if(MONOANDROID)
using Font = FlexCel.Core.TUIFont;
#endif

namespace FlexCel.Render
{
	/// <summary>
	/// Provides methods to measure and draw the text of a cell.
	/// </summary>
	internal static class NoBaseMembers
	{
		static bool IntersectRect(TUIRectangle rect1, TUIRectangle rect2, out TUIRectangle result)
		{
			result = TUIRectangle.FromLTRB(Math.Max(rect1.Left, rect2.Left), Math.Max(rect1.Top, rect2.Top), Math.Min(rect1.Right, rect2.Right), Math.Min(rect1.Bottom, rect2.Bottom));
			return result.Left < result.Right - .001 && result.Top < result.Bottom - .001;
		}

		static TUIColor GetColor(ExcelFile xls, TExcelColor color)
		{
			return color.ToColor(xls, Colors.Black);
		}

		internal static bool Collation(string text)
		{
			for(int i = 0; i < text.Length; i++)
			{
				sbyte charType = Country.WriteZero(text[i]);
				if (charType <= 2) return false;
				if (charType <= 6) return true;
			}
			return false;
		}

		internal static TRichString GetEventLog(TRichString text, bool shape, TFlxReadingOrder readingOrder)
		{
			if (!shape || text == null || text.Length < 2) return text;

			SectionAuto shaper = new SectionAuto(8);
			string NewText = shaper.NumberTest(text.Value);

			if (string.Equals(text.Value, NewText, StringComparison.Ordinal)) return text;
			return new TRichString(NewText);
		}

		internal static TRichString ThenHasSingle(TRichString text, bool reverse, TFlxReadingOrder readingOrder)
		{
			if (!reverse || text == null || text.Length < 2) return text;

			sbyte Direction = -1;
			switch(readingOrder)
			{
				case TFlxReadingOrder.Context: Direction = -1; break;
				case TFlxReadingOrder.LeftToRight: Direction = 0; break;
				case TFlxReadingOrder.RightToLeft: Direction = 1; break;
				default: Direction = -1; break;
			}

			Country bidi = new Country(text.Value, Direction);
			int[] lineLengths = new int[] { text.Length };
			int[] visualOrder = bidi.LengthIs2(lineLengths);

			bool NoChange = true; 
			for (int i = 0; i < visualOrder.Length; i++)
			{
				if (visualOrder[i] != i)
				{
					NoChange = false;
					break;
				}
			}

			if (NoChange) return text;
			char[] reordered = new char[visualOrder.Length];
			for (int i = 0; i < reordered.Length; i++)
			{
				reordered[i] = text[visualOrder[i]];
			}

			TRichString result = new TRichString(new string(reordered));
			return result;
		}

		internal static void TestOutReduce(ref TUIRectangle rect, double[] xPos, double[] yPos, double dx, double dy)
		{
			rect.Offset(dx, dy);

			for (int i = 0; i < xPos.Length; i++)
			{
				xPos[i] += dx;
				yPos[i] += dy;
			}
		}

		static double GetAvailableWidth(ref TUIRectangle cellRect, double margin, double angle, double lineHeight)
		{
			if (angle == 0) return cellRect.Right - cellRect.Left - 2 * margin;
			var sinAlpha = Math.Sin(angle * Math.PI / 180);
			var cosAlpha = Math.Cos(angle * Math.PI / 180);

			return (cellRect.Height - 2 * margin - lineHeight * cosAlpha) / Math.Abs(sinAlpha);
		}

		internal static void IsEnumerable(OAuthPrincipal canvas, FindsEntity fontCache, double zoom, TUIRectangle cellRect, double margin,
			bool multiLine, double angle, bool vertical, TRichString text, TUIFont font, TAdaptativeFormats adaptFormat, out TUISize textExtent, out TableType lines, out TcpType descents)
		{
			textExtent = new TUISize(0, 0.0);
            lines = new TableType();
            descents = new TcpType();

			double RootCx;
			if (multiLine || vertical)
			{
				double TextWidth;
				double Height = QueryOrdering.DecodeBlob(canvas, fontCache, zoom, font, new TRichString("M"), out TextWidth).Height;
				RootCx = GetAvailableWidth(ref cellRect, margin, angle, Height);

				QueryOrdering.FindOrders(canvas, fontCache, zoom, text, font, RootCx, lines, out textExtent, vertical, descents, adaptFormat);
			}
			else
			{
				lines.Add(new JsonLists(text, false, 0, 0.0, adaptFormat));
                double val = 0;
				textExtent = QueryOrdering.DecodeBlob(canvas, fontCache, zoom, font, text, out val);
				lines[0].Improvements = textExtent.Width;
				lines[0].IsDependency = textExtent.Height;
				RootCx = GetAvailableWidth(ref cellRect, margin, angle, textExtent.Height);
				descents.Add(val);
			}

			if (adaptFormat != null && adaptFormat.WildcardPos >= 0)
			{
				RootCx -= 2 * margin;
				if (!vertical) FillWildcard(canvas, fontCache, zoom, font, RootCx, lines, ref textExtent);
			}
		}

        static void FillWildcard(OAuthPrincipal canvas, FindsEntity fontCache, double zoom, TUIFont font, double availableWidth,
            TableType lines, ref TUISize textExtent)
        {
            JsonLists jilMaxVal = null;
            foreach (JsonLists jil in lines)
            {
                if (jil.FieldProps == null || jil.FieldProps.RTFRunCount > 0) return;
                if (jil.ArrowRole != null && jil.ArrowRole.WildcardPos >= 0)
                {
                    jilMaxVal = jil;
                    break;
                }
            }

            if (jilMaxVal == null) return;
            ArrayShort(canvas, fontCache, zoom, font, availableWidth, ref textExtent, jilMaxVal);
        }

		internal static void ArrayShort(OAuthPrincipal canvas, FindsEntity fontCache, double zoom, TUIFont font, double availableWidth, ref TUISize textExtent, JsonLists line)
		{
			if (line == null || line.ArrowRole == null) return;
			int WildcardAt = line.ArrowRole.WildcardPos;
			if (WildcardAt < 0) return;

			string full = line.FieldProps.ToString();

			string Wildcard = string.Empty + full[WildcardAt];
			bool iso = BazView.TestTwoSymbols(full, WildcardAt);
			if (iso && WildcardAt + 1 < full.Length) Wildcard += full[WildcardAt + 1];

			string test = full;
			full = full.Remove(WildcardAt, Wildcard.Length);
			string str = full;

			double TestImp = line.Improvements;
			double Imp;

			int i = 0;
			do
			{
				double Height;
				Imp = QueryOrdering.DecodeBlob(canvas, fontCache, zoom, font, new TRichString(full), out Height).Width;
				if (Imp < availableWidth)
				{
					str = full;
					TestImp = Imp;
					full = full.Insert(WildcardAt, Wildcard);
				}

				i++;
				if (i > 1000) break; 

			} while (Imp < availableWidth);

			line.FieldProps = new TRichString(str);
			if (test.Length > str.Length) line.ArrowRole.GetScans(WildcardAt, test.Length - str.Length);
			if (test.Length < str.Length) line.ArrowRole.Passivate(WildcardAt, str.Length - test.Length);

			line.Improvements = TestImp;
			if (textExtent.Width < TestImp) textExtent.Width = TestImp;
		}

		internal static TUIRectangle OnTextChanged(out double[] xPos, out double[] yPos, TRichString text, TextSourceView vAlign, ref ArrayComparer hAlign, double indent, double angle, TUIRectangle cellRect, double margin, TUISize textExtent, bool generalAlign, bool centerGeneral, double sinAlpha, double cosAlpha, TableType lines, double lineSpacing, TVFlxAlignment vJustify)
		{
			double distRatio = vJustify == TVFlxAlignment.distributed || vJustify == TVFlxAlignment.justify ? 1 : lineSpacing;
				
			bool reverseWords = Collation(text.ToString());
			xPos = new double[lines.Count];
			yPos = new double[lines.Count];

			if (angle == 0)
			{
				return GetNormalTextPositions(xPos, yPos, vAlign, ref hAlign, indent, ref cellRect, margin, ref textExtent, generalAlign, centerGeneral, reverseWords, lines, distRatio);
			}
			else
			{
				return GetRotatedTextPositions(xPos, yPos, vAlign, hAlign, angle, ref cellRect, margin, generalAlign, sinAlpha, cosAlpha, lines, distRatio);
			}
		}

		static TUIRectangle GetNormalTextPositions(double[] xPos, double[] yPos, TextSourceView vAlign, ref ArrayComparer hAlign, double indent, ref TUIRectangle
			cellRect, double margin, ref TUISize textExtent, bool generalAlign, bool centerGeneral, bool rightToLeft, TableType lines, double lineSpacing)
		{
			TUIRectangle Result;
			double TotalWidth = 0;
			double Left = 0;

				double Height = yPos.Length >= 1 ? lines[yPos.Length - 1].IsDependency + (textExtent.Height - lines[yPos.Length - 1].IsDependency) * lineSpacing : textExtent.Height;
			for (int i = 0; i < xPos.Length; i++)
			{
				switch (vAlign)
				{
					case TextSourceView.CShort: yPos[i] = TotalWidth + cellRect.Top + margin + lines[i].IsDependency; break;
					case TextSourceView.Compare: yPos[i] = TotalWidth + (cellRect.Top + cellRect.Bottom - Height) / 2 + lines[i].IsDependency; break;
					default : yPos[i] = TotalWidth + cellRect.Bottom - margin - Height + lines[i].IsDependency; break;
				}

				TotalWidth += lines[i].IsDependency * lineSpacing;

				ArrayComparer lineAlign = hAlign;
				if (generalAlign)
				{
					if (rightToLeft)
					{
						lineAlign = ArrayComparer.CSharp4;
					    hAlign = lineAlign;
					}
					if (centerGeneral)
					{
						lineAlign = ArrayComparer.TypedByRef;
					    hAlign = lineAlign;
					}
				}

				switch (lineAlign)
				{
					case ArrayComparer.CSharp4:
						xPos[i] = cellRect.Right - margin - lines[i].Improvements - indent;
						break;
					case ArrayComparer.TypedByRef:
						xPos[i] = (cellRect.Left + cellRect.Right - lines[i].Improvements) / 2;
						break;
					default:
						xPos[i] = cellRect.Left + margin + .72 + indent;
						break;
				}

				if (i == 0 || Left > xPos[i]) Left = xPos[i];
			}

			Result = new TUIRectangle(Left, yPos.Length < 1 ? cellRect.Top + margin : yPos[0] - lines[0].IsDependency, textExtent.Width, Height);
			return Result;
		}

		static TUIRectangle GetRotatedTextPositions(double[] xPos, double[] yPos, TextSourceView vAlign, ArrayComparer hAlign, double angle, ref TUIRectangle
			cellRect, double margin, bool generalAlign, double sinAlpha, double cosAlpha, TableType lines, double lineSpacing)
		{
			ArrayComparer Balign = hAlign;
			if (generalAlign)
			{
				if (angle == 90) Balign = ArrayComparer.CSharp4;
				else if (angle > 0) Balign = ArrayComparer.DefaultSigSize;
				else if (angle == -90) Balign = ArrayComparer.DefaultSigSize;
				else Balign = ArrayComparer.CSharp4;
			}

			double Spos = 0;
			double OldX = 0;
			double Horigin = 0;
			double Width = 0;

			for (int i = 0; i < lines.Count; i++)
			{
				double wsm = lines[i].IsDependency * cosAlpha;
				double xg = lines[i].Improvements * sinAlpha;

				double AddToSpos = Math.Abs(xg) + wsm;
				switch (vAlign)
				{
					case TextSourceView.CShort: yPos[i] = cellRect.Top + margin + AddToSpos; break;
					case TextSourceView.Compare: yPos[i] = (cellRect.Top + cellRect.Bottom + AddToSpos) / 2; break;
					default: yPos[i] = cellRect.Bottom - margin; break;
				}

				if (angle < 0)
				{
					yPos[i] -= AddToSpos;
				}

				double WidthHorz = lines[i].Improvements * cosAlpha;
				double HeightHorz = lines[i].IsDependency * sinAlpha;

				if (i > 0)
				{
					int WidthIndex = angle > 0 ? i : i - 1;
					double Inc = lines[WidthIndex].IsDependency / sinAlpha;
					OldX += Inc;
				}

				xPos[i] = OldX;

				if (i > 0)
				{
					xPos[i] += (yPos[0] - yPos[i]) * cosAlpha / sinAlpha;
				}

				switch (Balign)
				{
					case ArrayComparer.CSharp4:
						{
							double Point = xPos[i] + WidthHorz;
							if (Point > Width || i == 0)
							{
								Width = Point;
								Horigin = cellRect.Right - margin - Point;
							}
						}
						break;
					case ArrayComparer.TypedByRef:
						{
							double Point1 = xPos[i] + WidthHorz;
							if (Point1 > Width || i == 0) Width = Point1;

							double Point2 = xPos[i] - Math.Abs(HeightHorz);
							if (Point2 < Spos || i == 0) Spos = Point2;

							if (i == lines.Count - 1)
							{
								
								if (angle > 0)
								{
									double WidthVert = lines[0].IsDependency * sinAlpha;
									Horigin = (cellRect.Left + cellRect.Right - Width + Spos) / 2 + WidthVert;
								}
								else
								{
									double HeightVert = lines[0].Improvements * cosAlpha;
									Horigin = (cellRect.Left + cellRect.Right + Width - Spos) / 2 - HeightVert;
								}
							}
						}
						break;
					default:
						{
							double Point = xPos[i] - Math.Abs(HeightHorz);
							if (Point < Spos || i == 0)
							{
								Spos = Point;
								Horigin = cellRect.Left + margin - Point;
							}
						}
						break;
				}
				
			}
			
			double GpToHeight = 0;
			double GpFromHeight = 0;
			double GpToWidth = 0;
			double GpFromWidth = 0;

			for (int i = 0; i < lines.Count; i++)
			{
				xPos[i] += Horigin;

				double wsm = lines[i].Improvements * cosAlpha;
				double xg = lines[i].IsDependency * sinAlpha;

				double hirv = lines[i].IsDependency * cosAlpha;
				double whorv = lines[i].Improvements * sinAlpha;

				if (i == 0)
				{
					GetLineBounds(xPos[i], yPos[i], angle, wsm, xg, hirv, whorv, out GpToHeight, out GpFromHeight, out GpToWidth, out GpFromWidth);
				}
				else
				{
					double h1, hx, h2, hy;
					GetLineBounds(xPos[i], yPos[i], angle, wsm, xg, hirv, whorv, out h1, out hx, out h2, out hy);

					GpToHeight = Math.Min(GpToHeight, h1);
					GpToWidth = Math.Max(GpToWidth, h2);
					GpFromHeight = Math.Min(GpFromHeight, hx);
					GpFromWidth = Math.Max(GpFromWidth, hy);
				}
			}

			if (angle < 0)
			{
				for (int i = 0; i < lines.Count; i++)
				{
					double hirv = lines[i].IsDependency * cosAlpha;
					double hsin = lines[i].IsDependency * sinAlpha;

					yPos[i] += hirv;
					xPos[i] += hsin;
				}
			}

			return TUIRectangle.FromLTRB(GpToHeight, GpFromHeight, GpToWidth, GpFromWidth);
		}

		static void GetLineBounds(double x, double y, double angle, double widthCos, double heightSin,
			double heightCos, double widthSin, out double left, out double top, out double right, out double bottom)
		{
			left = x - Math.Abs(heightSin);
			if (angle > 0)
			{
				top = y - widthSin - heightCos;
				bottom = y;
			}
			else
			{
				top = y;
				bottom = y - widthSin + heightCos;
			}
			right = x + widthCos;
		}

		static void DrawJustifiedLine(ExcelFile xls, OAuthPrincipal canvas, FindsEntity fontCache, double zoom, bool reverse, TUIFont font, TUIColor color,
			double y, double yOffset, TUIRectangle cellRect, double margin, TRichString text, double textWidth, double descent, bool distributed, TAdaptativeFormats adaptFormat, TFlxReadingOrder readingOrder)
		{
			List<TRichString> SplitStr = new List<TRichString>();
			text = ThenHasSingle(text, reverse, readingOrder);
			string CellText = text.Value;
			int pos = 0;
			int posRS;
			while ((posRS = CellText.IndexOf(' ', pos)) >= 0)
			{
				SplitStr.Add(text.Substring(pos, posRS - pos + 1));
				pos = posRS + 1;
			}
			if (pos < CellText.Length) SplitStr.Add(text.Substring(pos));

			double width;
			double TotalWidth = textWidth;
			double TotalSpace = 0;
			if (SplitStr.Count - 1 > 0) TotalSpace = (cellRect.Width - 2 - 2 * margin - TotalWidth) / (SplitStr.Count - 1);

			double Srun = cellRect.Left + 1 + margin;
			if (SplitStr.Count == 1 && distributed) Srun = (cellRect.Left + cellRect.Right - TotalWidth) / 2;

			for (int i = 0; i < SplitStr.Count; i++)
			{
				TRichString word = SplitStr[i];
				AddKeyword(xls, canvas, fontCache, zoom, font, color, Srun, y, yOffset, word, 0, descent, adaptFormat, readingOrder);
				Srun += QueryOrdering.DecodeBlob(canvas, fontCache, zoom, font, word, out width).Width;
				if (TotalSpace > 0) Srun += TotalSpace;;
			}
		}

		internal static void AddKeyword(ExcelFile xls, OAuthPrincipal canvas, FindsEntity fontCache, double zoom, TUIFont font, TUIColor color,
			double x, double y, double yOffset, TRichString text, double angle, double descent, TAdaptativeFormats adaptFormat, TFlxReadingOrder readingOrder)
		{
			if (text.Length == 0) return;
			if (angle != 0) canvas.IsEndToken();

			try
			{
				if (angle != 0) canvas.AfterTestRun(x, y, angle);
				using (var aBrush = TUISolidBrush.Create(color))
				{
					if (text.RTFRunCount == 0)
					{
						if (adaptFormat == null || adaptFormat.Separators == null || adaptFormat.Separators.Length == 0)
						{
							canvas.GetRequestId(text.Value, font, aBrush, x, y + yOffset, readingOrder);
						}
						else
						{
							DrawWithSeparators(canvas, adaptFormat, text.Value, font, aBrush, x, y + yOffset, readingOrder);
						}
					}
					else
					{
						int StartChar = Math.Min(text.RTFRun(0).FirstChar, text.Value.Length);
						string startRun = text.Value.Substring(0, StartChar);

						if (startRun.Length > 0)
						{
							var cSize = canvas.GetLanguage(startRun, font, new TPointF(x, y));
							canvas.GetRequestId(startRun, font, aBrush, x, y + yOffset - (descent - canvas.NewDate(font)), readingOrder);
							x += cSize.Width;
						}

						for (int i = 0; i < text.RTFRunCount - 1; i++)
						{
							var nSizeF = text.GetFont(text.RTFRun(i).FontIndex);
							var SaveStyle = new LocalSym(nSizeF.Style);
							var RTFFont = fontCache.FindMembers(nSizeF, zoom * SaveStyle.BsonValueList);

							using (var oBrush = TUISolidBrush.Create(GetColor(xls, nSizeF.Color)))
							{
								int StartIRun = text.RTFRun(i).FirstChar;
								if (StartIRun >= text.Length) StartIRun = text.Length;
								int LenIRun = text.RTFRun(i + 1).FirstChar;
								if (LenIRun >= text.Length) LenIRun = text.Length;
								LenIRun -= StartIRun;

								string nextRun = text.Value.Substring(StartIRun, LenIRun);
								var cSize = canvas.GetLanguage(nextRun, RTFFont, new TPointF(x, y));
								canvas.GetRequestId(nextRun, RTFFont, oBrush, x, y + SaveStyle.GivenCommands(canvas, RTFFont) - (descent - canvas.NewDate(RTFFont)), readingOrder);
								x += cSize.Width;
							}
						}

						var LastSizeF = text.GetFont(text.RTFRun(text.RTFRunCount - 1).FontIndex);
						var LastSaveStyle = new LocalSym(LastSizeF.Style);
						var LastRTFFont = fontCache.FindMembers(LastSizeF, zoom * LastSaveStyle.BsonValueList);

						using (var oLastBrush = TUISolidBrush.Create(GetColor(xls, LastSizeF.Color)))
						{
							int LastIStartRun = text.RTFRun(text.RTFRunCount - 1).FirstChar;
							if (LastIStartRun >= text.Length) LastIStartRun = text.Length;
							string nextRun = text.Value.Substring(LastIStartRun);
							var cSize = canvas.GetLanguage(nextRun, LastRTFFont, new TPointF(x, y));
							canvas.GetRequestId(nextRun, LastRTFFont, oLastBrush, x, y + LastSaveStyle.GivenCommands(canvas, LastRTFFont) - (descent - canvas.NewDate(LastRTFFont)), readingOrder);
						}
					}
				}
			}
			finally
			{
				if (angle != 0) canvas.AddDependency(); 
			}
		}

		static void DrawWithSeparators(OAuthPrincipal canvas, TAdaptativeFormats adaptFormat, string text, TUIFont font, TUIBrush brush, double x, double y, TFlxReadingOrder readingOrder)
		{
			int pos = 0;
			foreach (TCharAndPos cp in adaptFormat.Separators)
			{
				if (cp.Pos >= text.Length) break;
				string s = text.Substring(pos, cp.Pos - pos);
				canvas.GetRequestId(s, font, brush, x, y, readingOrder);
				pos = cp.Pos + 1;
				x += canvas.ToLongString(s + text[cp.Pos], font).Width;
				if (pos - 1 < text.Length && BazView.TestTwoSymbols(text, pos - 1)) pos++;
			}

			if (pos < text.Length) canvas.GetRequestId(text.Substring(pos), font, brush, x, y, readingOrder);
		}

		internal static void PathIsRoot(ExcelFile xls, OAuthPrincipal canvas, FindsEntity fontCache, double zoom, bool reverse, ref TUIRectangle
			cellRect, ref TUIRectangle clipRect, ref TUIRectangle textRect, ref TUIRectangle paintRect, double margin, THFlxAlignment hAlign, TVFlxAlignment vAlign, double angle, TUIColor color, LocalSym fontStyle,
			TRichString text, TUISize textExtent, TableType lines, TUIFont font, TcpType descents, double[] xPos, double[] yPos, TFlxReadingOrder readingOrder)
		{
			TUIRectangle TextBounds = cellRect;
			if (paintRect.Right > clipRect.Left && paintRect.Left < clipRect.Right)
			{
				if (IntersectRect(textRect, clipRect, out TextBounds))
				{
					double extraSep = 0;
					int partsCount = lines.Count;
					if (vAlign == TVFlxAlignment.justify || vAlign == TVFlxAlignment.distributed)
						if (partsCount > 1) extraSep = (cellRect.Height - textExtent.Height - 2 * margin) / (partsCount - 1);

					const double op = .0001;
					if (textRect.Left - op <= paintRect.Left && textRect.Right + op >= paintRect.Right && textRect.Top - op <= paintRect.Top && textRect.Bottom + op >= paintRect.Bottom)
					{
						canvas.ToPercent(clipRect);
					}
					else
					{
						if (angle == 0 || angle == 90) canvas.ToPercent(TextBounds);
						else canvas.ToPercent(TUIRectangle.FromLTRB(clipRect.Left, TextBounds.Top, clipRect.Right, TextBounds.Bottom));
					}

					double TheOrigin = 0;
					for (int i = 0; i < partsCount; i++)
					{
						JsonLists PartText = lines[i];

						if (angle == 0 && (hAlign == THFlxAlignment.justify && PartText.Rotate90CW || hAlign == THFlxAlignment.distributed))
						{
							canvas.ToPercent(TextBounds);
							DrawJustifiedLine(xls, canvas, fontCache, zoom, reverse, font, color, yPos[i] + TheOrigin, fontStyle.GivenCommands(canvas, font), cellRect, margin, PartText.FieldProps, PartText.Improvements, descents[i], hAlign == THFlxAlignment.distributed, PartText.ArrowRole, readingOrder);
						}
						else
						{
							AddKeyword(xls, canvas, fontCache, zoom, font, color, xPos[i], yPos[i] + TheOrigin, fontStyle.GivenCommands(canvas, font), ThenHasSingle(PartText.FieldProps, reverse, readingOrder), angle, descents[i], PartText.ArrowRole, readingOrder);
						}

						TheOrigin += extraSep;
					}

				}
			}
		}
	}
}
