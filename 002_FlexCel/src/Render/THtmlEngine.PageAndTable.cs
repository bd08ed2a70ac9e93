/*
 * Writes the HTML document head, the body wrappers and the table markup for each exported sheet,
 * choosing tags and attributes by the HTML version held in b82f26fa09fd54808823af4956713508a.
 * WriteHtmlHead, WriteBodyStart, WriteSheet and WriteBodyEnd each emit a piece of one document, so
 * they form valid markup only when called in that order. For each print range, WriteSheet writes
 * the optional header, the table tag, the rows through ReadPosMap and the optional footer. The col
 * and heading rows come from GetEntry and TestUnique. Border and hover CSS classes are added to
 * the shared THtmlExportState stylesheet as tables need them.
 */
using System;
using FlexCel.Core;
using System.Text;
using System.IO;
using System.Globalization;

namespace FlexCel.Render
{
	internal partial class THtmlEngine
	{
		/// <summary>
		/// Emits the doctype and opening html tag for the chosen version, then the head. Caller
		/// content from extraInfo goes in at three points: HeadStart right after the head tag, Meta
		/// after the built-in meta tags, and HeadEnd just before the head closes.
		/// </summary>
		internal void WriteHtmlHead(ExcelFile xls, THtmlOutput html, THtmlExtraInfo extraInfo, TCssInformation cssInfo, bool hasImages, TSheetSelector sheetSelector)
		{	
			switch (b82f26fa09fd54808823af4956713508a)
			{
				case Core.THtmlVersion.Html_401:
					StatusOnColon1(html, "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">");

					// The VML namespace wrapper is only written when images exist, are not hidden
					// by the print options, and the workbook does not hide all objects.
					if (Undefined.Outlook2007CssSupport && hasImages && ((OctalInteger & THidePrintObjects.Images) == 0) && ShowsObjects(xls))
					{
						StatusOnColon1(html, "<!--[if gte vml 1]><html xmlns:v=\"urn:schemas-microsoft-com:vml\"><![endif]-->");
					}
					StatusOnColon1(html, "<html>");
					break;

				case Core.THtmlVersion.Html_32:
					StatusOnColon1(html, "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 3.2 Final//EN\">");
					StatusOnColon1(html, "<html>");
					break;

				case Core.THtmlVersion.Html_5:
					StatusOnColon1(html, "<!DOCTYPE html>");
					if (Undefined.Outlook2007CssSupport && hasImages && ((OctalInteger & THidePrintObjects.Images) == 0))
					{
						StatusOnColon1(html, "<!--[if gte vml 1]><html xmlns:v=\"urn:schemas-microsoft-com:vml\"><![endif]-->");
					}

					StatusOnColon1(html, "<html>");
					break;

				// Any version not matched above gets XHTML output, which starts with an XML
				// declaration naming the writer's encoding.
				default:
					StatusOnColon1(html, "<?xml version=\"1.0\" encoding=\"" + html.Encoding.WebName + "\"?>");
					StatusOnColon1(html, "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">");
					StatusOnColon1(html, "<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\"en\" lang=\"en\">");
					break;


			}

			StatusOnColon1(html, "<head>");

			if (extraInfo != null)
			{
				WriteLines(html.Writer, extraInfo.HeadStart);
			}

			if (b82f26fa09fd54808823af4956713508a != THtmlVersion.XHTML_10)
			{
				StatusOnColon1(html, "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + html.Encoding.WebName +	"\"" + w1bcfb2b3f8f04f98a63e5d017094f482);
			}
			else
			{
				StatusOnColon1(html, "<meta http-equiv=\"Content-Type\" content=\"application/xhtml+xml; charset=" + html.Encoding.WebName + "\"" + w1bcfb2b3f8f04f98a63e5d017094f482);
			}
							
			// HTML 3.2 and HTML 5 get no Content-Style-Type meta tag; every other version does.
			if (b82f26fa09fd54808823af4956713508a != Core.THtmlVersion.Html_32 && b82f26fa09fd54808823af4956713508a != Core.THtmlVersion.Html_5)
			{
				StatusOnColon1(html, "<meta http-equiv=\"Content-Style-Type\" content=\"text/css\"" + w1bcfb2b3f8f04f98a63e5d017094f482);
			}

			if (extraInfo != null)
			{
				WriteLines(html.Writer, extraInfo.Meta);
			}

			var oReport = FlexCel.Core.AssemblyHelper.GetFlexCelAssembly().GetName().Version;
			// If the assembly version is null, the generator tag reads "Unknown" so the meta tag
			// is still well formed.
			string sVersion = oReport == null ? "Unknown" : oReport.ToString();

			StatusOnColon1(html, "<meta name=\"Generator\" content=\"FlexCel " + sVersion + "\"" + w1bcfb2b3f8f04f98a63e5d017094f482);

			StatusOnColon1(html, "<title>");
			StatusOnColon1(html, GetTitle(html, xls, extraInfo));
			StatusOnColon1(html, "</title>");

            IsObject(html.Writer, cssInfo, sheetSelector, true);
			if (Undefined.IE6TransparentPngSupport) WriteIE6ImageStyle(html.Writer, hasImages);

			if (extraInfo != null)
			{
				WriteLines(html.Writer, extraInfo.HeadEnd);
			}

			StatusOnColon1(html, "</head>");
        }

        /// <summary>
        /// A null workbook counts as showing objects; only THideObjects.HideAll turns them off.
        /// </summary>
        private bool ShowsObjects(ExcelFile xls)
        {
            if (xls == null) return true;

            if (xls.OptionsHideObjects == THideObjects.HideAll) return false;
            
            return true;
        }

        /// <summary>
        /// Writes conditional-comment CSS that hides .imagediv in Internet Explorer from 5.5 up to
        /// but not including 7. Nothing is written for HTML 3.2 or when there are no images.
        /// </summary>
        public void WriteIE6ImageStyle(TextWriter writer, bool hasImages)
		{
			if (b82f26fa09fd54808823af4956713508a == Core.THtmlVersion.Html_32) return;
			if (!hasImages) return;

			IsUsingLine(writer, "<!--[if gte IE 5.5]>");
			IsUsingLine(writer, "<![if lt IE 7]>");
			IsUsingLine(writer, "<style type=\"text/css\">");
			IsUsingLine(writer, "  .imagediv  {display: none}");
			IsUsingLine(writer, "</style>");
			IsUsingLine(writer, "<![endif]>");
			IsUsingLine(writer, "<![endif]-->");
		}

		private double GetTableWidth(ExcelFile xls, TXlsCellRange range)
		{
			// The heading width is added only when AtHourOfDay(xls) is true; Right + 1 is passed
			// as the column bound to TestHelp.
			return (AtHourOfDay(xls) ? HeadingWidth : 0)	+ TestHelp(xls, range.Left, range.Right + 1);
		}

		
		internal void WriteBodyStart(TextWriter writer, THtmlExtraInfo extraInfo)
		{
			IsUsingLine(writer, "<body>");
			if (extraInfo != null) { WriteLines(writer, extraInfo.BodyStart); }
		}

        /// <summary>
        /// Chart sheets take a separate path: one image is written inside a div and the method
        /// returns. Worksheets loop over printRanges and write one complete table per range.
        /// </summary>
        internal void WriteSheet(ExcelFile xls, [Keep] THtmlOutput html, TXlsCellRange[] printRanges, THtmlExportState section, FlexCelHtmlExportProgress progress, string imagePath, Boolean exportImages, THtmlExtraInfo extraInfo)
        {
			if (xls.SheetType == TSheetType.Chart)
			{
				THtmlImage[, ][] s;
				// The chart image is looked up at position 1,1; when WriteSymbol returns false,
				// nothing is written for the chart.
				if (section.MemStream.WriteSymbol(1, 1, 1, 1, out s))
				{
					THtmlImage ci = s[0,0][0];
					WriteNewEpoch(html, "<div>");
					// When PictureFile is set, FileName is written as it stands instead of building
					// an img tag.
					if (ci.PictureFile)
					{
						StatusOnColon1(html, ci.FileName);
					}
					else
					{
						string img = "  <img src='{0}' width='{1}' height='{2}' alt=\"{3}\" ";
						// HTML 3.2 gets plain width, height and border attributes. Other versions
						// also get an inline style that sizes the image in points from ci.Crop.
						if (b82f26fa09fd54808823af4956713508a == Core.THtmlVersion.Html_32)
							StatusOnColon1(html, Escape1(img + "border='0' {4}", ci.FileName, ci.Size.Width, ci.Size.Height, EncodeHtml(html, ci.Alignment, TEnterStyle.Char10), w1bcfb2b3f8f04f98a63e5d017094f482));
						else
							StatusOnColon1(html, Escape1(img + "style = 'width:{4:0.##}pt;height:{5:0.##}pt;' {6}", ci.FileName, ci.Size.Width, ci.Size.Height, EncodeHtml(html, ci.Alignment, TEnterStyle.Char10), ci.Crop.Width, ci.Crop.Height, w1bcfb2b3f8f04f98a63e5d017094f482));
					}
                    WriteNewEpoch(html, "</div>");
				}
				return;
			}

			bool first = true;
			foreach (TXlsCellRange r in printRanges)
			{
				// PrintAreaSeparator goes between tables, so it is not written before the first
				// range.
				if (first) first = false;
				else 
					if (extraInfo != null) 
						WriteLines(html.Writer, extraInfo.PrintAreaSeparator);

				double iw = GetTableWidth(xls, r);

				if ((OctalInteger & THidePrintObjects.Headers) == 0) TestAscending1(xls, html, imagePath, section, exportImages, iw);

				int border = QueryableGroup(xls) ? 1 : 0;
				if (b82f26fa09fd54808823af4956713508a == Core.THtmlVersion.Html_32)
				{
                    // HTML 3.2 sizes the table in pixels at 96 per 72 points, so a 360pt range
                    // becomes width='480'.
                    RetrieveData(Escape1("<table border='{1}' cellpadding='0' cellspacing='0' width='{0:0.####}' style='border-collapse:collapse;{2}'>", iw * 96.0 / 72.0, border, GetStorageKey(xls, section, xls.GetDefaultFont)));
				}
				else
				{
					// HTML 5 drops the summary attribute; other versions put the encoded sheet
					// name in it.
					string summary = b82f26fa09fd54808823af4956713508a == Core.THtmlVersion.Html_5 ? "" : " summary=\"Excel Sheet: " + EncodeHtml(html, xls.SheetName, TEnterStyle.Ignore) + "\"";
					string dir = xls.SheetIsRightToLeft ? " dir = \"rtl\"" : ""; 
					string borderAttr = BorderAttribute(border);
                    string className = AsWithEndCount(xls, section);
					
					// The hover class and the per-column hover rules must be registered before the
					// table tag that uses className is written.
					GetHTML(section, className);
					Optionals(xls, section, r.Left, r.Right);

					RetrieveData(Escape1("<table class='{0}' {1}{2}style='width:{3:0.##}pt'{4}{5}>", className, borderAttr, CellSpacingAttributes(), iw, summary, dir));
				}

				if (html.FragmentPositions != null)
				{
					// The start marker is appended to Indented before the offset is taken. The
					// recorded position is the flushed stream position plus Indented's length,
					// which points past that marker. Writer must be a StreamWriter here, or the
					// cast throws. An overflow in the checked sum raises OverflowException.
					Indented += "\r\n<!--StartFragment-->";
					html.Writer.Flush();
					html.FragmentPositions.DomainLength = checked(((StreamWriter)html.Writer).BaseStream.Position + Indented.Length);
				}

				// ExportedRange is set only while ReadPosMap writes this range's rows and is
				// cleared right after.
				ExportedRange = r;
				ReadPosMap(xls, html, r, section, progress, imagePath, exportImages);
				ExportedRange = null;

				if (html.FragmentPositions != null)
				{
					html.Writer.Flush();
					// The end position is recorded before the EndFragment marker is written, so
					// the fragment excludes it.
					html.FragmentPositions.LogsCmd = ((StreamWriter)html.Writer).BaseStream.Position;
					StatusOnColon1(html, "<!--EndFragment-->");
				}

				MakeParameters(html);

				if ((OctalInteger & THidePrintObjects.Footers) == 0) YieldChars(xls, html, imagePath, section, exportImages, iw);


			}
        }

		private static string GetShowCmd(ExcelFile xls, bool bordered)
		{
			string tableU = Pluralizer;
			// A bordered table uses the class built from the grid line color; otherwise the
			// Pluralizer name is used.
			if (bordered) return BorderClassName(GetGridLinesColor(xls));
			return tableU;
		}

		private string AsWithEndCount(ExcelFile xls, THtmlExportState section)
		{
			// Besides picking the class, AssertMapping adds the border rule for the grid color to
			// the stylesheet when needed.
			var tableU = GetShowCmd(xls, QueryableGroup(xls));
            AssertMapping(xls, section);
            return tableU;
		}

		private static string BorderClassName(string borderColor)
		{
			string cssName = TState;
			// Silver keeps the bare TState name. Any other color is appended with '#' removed, so
			// "#FF0000" gives TState + "_FF0000".
			if (borderColor != "silver")
				cssName = cssName + "_" + borderColor.Replace("#", "");
			return cssName;
		}

		private string AssertMapping(ExcelFile xls, THtmlExportState section)
		{
			string borderColor = GetGridLinesColor(xls);
			string borderClass = BorderClassName(borderColor);

			if (section != null)
			{
				TCssInformation cssInfo = section.OpenAlways;

				// Rules are added only when the export has CSS information with a Url, and only
				// when section.Verisign.GetMapping returns true for this color.
				if (cssInfo != null && cssInfo.Url != null)
				{
					if (section.Verisign.GetMapping(borderColor)) Uncollapse(cssInfo.Data, borderColor);
				}
			}
			return borderClass;
		}
	
		private void GetHTML(THtmlExportState section, string className)
		{
			// Both hover helpers do nothing unless HotTrack is enabled.
			if (!bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.Enabled) return;

			TCssInformation cssInfo = section.OpenAlways;
			if (cssInfo != null && cssInfo.Url != null)
			{
                if (section.Verisign.OnLoaded(className)) InputLoop(cssInfo.Data, className);
			}			
		}

        private void Optionals(ExcelFile xls, THtmlExportState section, int firstCol, int lastCol)
		{
			if (!bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.Enabled) return;

			TCssInformation Local_CssInfo = section.OpenAlways;

			if (Local_CssInfo != null && Local_CssInfo.Url != null)
			{
                // RetrieveJob is called with cssInfo.Data for each column that MustBeRethrown
                // selects between firstCol and lastCol.
                section.Verisign.MustBeRethrown(xls, firstCol, lastCol, (col) => RetrieveJob(Local_CssInfo.Data, col));
			}
		}

		private string BorderAttribute(int border)
		{
			if (b82f26fa09fd54808823af4956713508a == Core.THtmlVersion.Html_5) return "";
			// The trailing space lets the next attribute be concatenated directly; HTML 5 gets no
			// border attribute at all.
			return "border='" + Convert.ToString(border) + "' ";
		}

		
		private string CellSpacingAttributes()
		{
			if (b82f26fa09fd54808823af4956713508a != Core.THtmlVersion.Html_5) return "cellpadding='0' cellspacing='0' ";
			return "";
		}

		internal void WriteBodyEnd(TextWriter writer, THtmlExtraInfo extraInfo)
		{
			// Body end content from extraInfo goes before the closing body tag, mirroring the
			// opening in WriteBodyStart.
			if (extraInfo != null) WriteLines(writer, extraInfo.BodyEnd);
			IsUsingLine(writer, "</body>");
		}
		/// <summary>
		/// Writes the col elements, then a hidden sizing row of empty cells, then the heading row
		/// when AtHourOfDay(xls) is true. The sizing row is skipped for a single-column range and
		/// when fragment positions are tracked.
		/// </summary>
		private void GetEntry(ExcelFile xls, THtmlOutput html, TXlsCellRange range, THtmlExportState section)
		{
			TestUnique(xls, html, range, section);

			bool html32 = (b82f26fa09fd54808823af4956713508a == Core.THtmlVersion.Html_32);

			if (range.Right > range.Left && html.FragmentPositions == null)
			{
				if (html32)
				{
					StatusOnColon1(html, "  <tr height='0'>");
				}
				else
				{
					StatusOnColon1(html, "  <tr style='display:none'>");
				}

				bool hasColumns = false;
				if (AtHourOfDay(xls))
				{
					hasColumns = true;
					if (html32)
					{
						StatusOnColon1(html, Escape1("    <td width='{0:0.##}'></td>", HeadingWidth * 96.0 / 72.0));						
					}
					else
					{
						StatusOnColon1(html, Escape1("    <td style = 'padding:0;width:{0:0.##}pt;'></td>", HeadingWidth));
					}
				}

				for (int i = range.Left; i <= range.Right; i++)
				{
					double iWidth = RecognizeAlias(xls, i);
					// Columns of zero or negative width are left out of both the sizing row and
					// the heading row.
					if (iWidth <= 0)
                        continue;
					hasColumns = true;
					if (html32)
					{
						StatusOnColon1(html, Escape1("    <td width='{0:0.##}'></td>", iWidth * 96.0 / 72.0));						
					}
					else
					{
					    StatusOnColon1(html, Escape1("    <td style = 'padding:0;width:{0:0.##}pt;'></td>", iWidth));
					}
				}

				// If every column was skipped, one empty cell keeps the row from being empty.
				if (!hasColumns) StatusOnColon1(html, "    <td></td>");
				StatusOnColon1(html, "  </tr>");
			}

			if (AtHourOfDay(xls))
			{
				StatusOnColon1(html, "  <tr " + HeadingAttributes + ">");
				StatusOnColon1(html, "  <td " + HeadingAttributes + GetMessageById(html, xls, section, -1, 1) + "></td>");

				for (int i = range.Left; i <= range.Right; i++)
				{
					if (RecognizeAlias(xls, i) <= 0) continue;
					// With R1C1 options the heading shows the column number; otherwise it shows
					// the encoded column name.
					string h = xls.OptionsR1C1 ? i.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(i);
					StatusOnColon1(html, "    <td " + HeadingColAttributes(i) + GetMessageById(html, xls, section, i, 1) + ">" + h + "</td>");
				}

				StatusOnColon1(html, "  </tr>");
			}
		}

		
		/// <summary>
		/// Groups runs of adjacent visible columns that share both width and format into one col
		/// element with a span. For widths 50, 50, 50, 30 in one format, the first col gets
		/// span='3' and the second has no span.
		/// </summary>
		private void TestUnique(ExcelFile xls, THtmlOutput html, TXlsCellRange range, THtmlExportState section)
		{
			if (b82f26fa09fd54808823af4956713508a == Core.THtmlVersion.Html_32) return;

			if (AtHourOfDay(xls)) StatusOnColon1(html, Escape1("    <col class = '{0}' style = 'width:{1:0.##}pt;'" + WidthAttribute(html, HeadingWidth) + w1bcfb2b3f8f04f98a63e5d017094f482, PolyOuts, HeadingWidth));			

			double previousWidth = -1; 
			int formatId = -1;
			int repeat = 0;
			// The loop runs one step past range.Right so the last pending group is written. If no
			// column is visible, formatId stays -1 and nothing is written.
			for (int i = range.Left; i <= range.Right + 1; i++)
			{
				int localFormatId = -1;
				double currentWidth = -1;
				if (i <= range.Right)
				{
					currentWidth = RecognizeAlias(xls, i);
					// A hidden column is skipped without ending the current run, so visible
					// columns on both sides of it can share one span.
					if (currentWidth <= 0) continue;
				
					localFormatId = xls.GetColFormat(i);
					// A column format id of zero or below falls back to the workbook's default
					// format.
					if (localFormatId <= 0) localFormatId = xls.DefaultFormatId;

					// The first visible column starts the run, and a column matching the previous
					// width and format extends it. Only a difference falls through to write the
					// group.
					if (previousWidth < 0 || (previousWidth == currentWidth && localFormatId == formatId))
					{
						repeat++;
						previousWidth = currentWidth;
						formatId = localFormatId;
						continue;
					}
				}

				if (formatId >= 0)
				{
					// A span attribute appears only when the group covers more than one column.
					string repeatS = repeat <= 1 ? string.Empty : " span='" + repeat.ToString(CultureInfo.InvariantCulture) + "'";
				    TFlxFormat format = xls.GetFormat(formatId);
				    StatusOnColon1(html, " <col " + TestImageNull(xls, format, section) + repeatS + DoBulkInsert(xls, format, format, true, TAlignSide.EndPoints, true, previousWidth, repeat, false, 0d, 1, true, null, new TFlxApplyBorders()) + WidthAttribute(html, previousWidth) + w1bcfb2b3f8f04f98a63e5d017094f482);
				}
							
				repeat = 1;
				previousWidth = currentWidth;
				formatId = localFormatId;
			}
		}

		private string WidthAttribute(THtmlOutput html, double width)
		{
			// A pixel width attribute is only added when fragment positions are tracked; otherwise
			// the width comes only from the style.
			if (html.FragmentPositions == null) return "";
			return " width='" + PointsToPixels(width).ToString("0", CultureInfo.InvariantCulture) + "'";
		}

		private double PointsToPixels(double points)
		{
			// At 96 pixels per 72 points, 36pt gives 48 pixels.
			return points * 96.0 / 72.0;
		}

		private string HeadingAttributes
		{
			get
            {
                // HTML 3.2 has no CSS class support here, so the heading look is written as inline
                // attributes instead of the flxHeading class.
                return b82f26fa09fd54808823af4956713508a != THtmlVersion.Html_32
                           ? ("class ='flxHeading'")
                           : ("bgcolor='#E7E7E7' align='center' style='border:1px solid black;'");
			}
		}

		private string HeadingColAttributes(int col)
		{
			if (b82f26fa09fd54808823af4956713508a != THtmlVersion.Html_32)
			    return "class ='flxHeading" + TestUseSsl(col, false) + "'";
			
            return "bgcolor='#E7E7E7' align='center' style='border:1px solid black;'";
		}
	
	}


}
