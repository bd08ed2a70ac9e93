/*
 * Writes the CSS and image side of the HTML export. IsObject either links to an external
 * stylesheet or writes an inline block: base table rules, one bordered class per grid-line colour,
 * hover rules, numbered format classes and icon classes. GetScans and TestFalse must run first,
 * because they fill section.Verisign with every colour, format and icon the sheet ranges use, and
 * IsObject then writes whatever was collected. Images go to a stream if one is given, otherwise to
 * a registered file, and GIF output is first cut down to 256 colours. Page headers and footers are
 * written as a sized div with three positioned sections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class THtmlEngine
	{
		private static bool EndingWith([FlexCel.Core.Keep] string s)
		{
			if (s == null) return false;
			return s.IndexOf(Uri.SchemeDelimiter, StringComparison.Ordinal) > 0 || s.StartsWith(Uri.UriSchemeMailto + ":", StringComparison.Ordinal);
		}

		/// <summary>
		/// Only GIF output with unmanaged permissions is converted to a palette image; every other
		/// case wraps the original image with the flag false, so true marks only a converted copy.
		/// </summary>
		private static SeatDifference CompareAlias(TUIImage image, 
		 THtmlImageFormat imageFormat)
		{
			if (imageFormat != THtmlImageFormat.Gif) return new SeatDifference(image, false);

			if (!FlexCel.Core.FlxUtils.HasUnmanagedPermissions()) return new SeatDifference(image, false);

			return FromObjectUri(image);
		}

		/// <summary>
		/// Keeping this call in its own non-inlined method means ConvertTo256Colors is only reached
		/// once CompareAlias has passed the permission check.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Security.SecuritySafeCritical]
		private static SeatDifference FromObjectUri(TUIImage image)
		{
			return new SeatDifference(image.ConvertTo256Colors(), true);
		}



		/// <summary>
		/// A non-null stream wins over fileName, and when both are null nothing is written. The
		/// using block disposes the wrapper on either path.
		/// </summary>
		private void TestUpdate(TUIImage image, Stream outStream, 
		 string fileName, THtmlImageFormat imageFormat)
		{
			if (outStream != null)
			{
				using (SeatDifference si = CompareAlias(image, imageFormat))
				{
					si.KeywordList.Save(outStream, GetImageType(imageFormat));
				}
			}
			else if (fileName != null)
			{
				// The file is recorded in the generated-files list before any folder is created or
				// data is written.
				ChainLinks.GeneratedFiles.AddSameSign(fileName);
				// Creates the parent folder so that saving does not fail when the folder is
				// missing.
				Directory.CreateDirectory(Path.GetDirectoryName(fileName));
				using (SeatDifference si = CompareAlias(image, imageFormat))
				{
					SetHeight(fileName, imageFormat, si);
				}
			}
		}

		/// <summary>
		/// Uses the same stream-or-file rule as TestUpdate, but the content comes from
		/// OnSyntaxError with TSVGExportType.All. On the file path, that call is wrapped in a
		/// lambda so TActionFileSaver can open the stream itself using the sharing-violation and
		/// overwrite settings.
		/// </summary>
		private void AnyCpuModule(ExcelFile xls, 
		 FlexCel.Core.TShapeProperties shapeProps, Stream outStream, string fileName, int objectIndex, ImageInformationEventArgs imageInfo)
		{
			if (outStream != null)
			{
				this.OnSyntaxError(xls, outStream, objectIndex, 
					shapeProps, imageInfo, FlexCel.Core.TSVGExportType.All);
			}
			else if (fileName != null)
			{
				this.ChainLinks.GeneratedFiles.AddSameSign(fileName);
				Directory.CreateDirectory(Path.GetDirectoryName(fileName));
				TActionFileSaver fileWriter = new TActionFileSaver((Stream fileStream) =>
				{
					this.OnSyntaxError(xls, fileStream, objectIndex, 
						shapeProps, imageInfo, FlexCel.Core.TSVGExportType.All);
				});
				fileWriter.SaveToFile(this.ChainLinks.IgnoreSharingViolations, this.ChainLinks.AllowOverwritingFiles, fileName);
			}
		}

		/// <summary>
		/// Saves in the requested image format through TImageFileSaver, using the same sharing and
		/// overwrite settings as the other file writers.
		/// </summary>
		private void SetHeight(string fileName, THtmlImageFormat imageFormat, SeatDifference image)
		{
			TImageFileSaver fileWriter = new TImageFileSaver(image.KeywordList, imageFormat);
			fileWriter.SaveToFile(this.ChainLinks.IgnoreSharingViolations, this.ChainLinks.AllowOverwritingFiles, fileName);
		}

		/// <summary>
		/// The URL fills the {0} placeholder, and the value of the suffix field is appended after
		/// the type attribute, before the tag ends.
		/// </summary>
		private void SerializeInner(TextWriter html, string url)
		{
			this.IsUsingLine(html, Escape1("<link href='{0}' title='normal' rel='stylesheet' type='text/css'" + this.w1bcfb2b3f8f04f98a63e5d017094f482, url));
		}

		#region Dispatch
		/// <summary>
		/// Order of output: nothing at all for Html_32; only a link tag when an external URL is
		/// set; otherwise an optional opening style tag, the base rules, the numbered classes, the
		/// icon classes, then the closing tag. Passing writeStyleTag as false writes only the
		/// rules, so a caller can place them inside its own style element.
		/// </summary>
		internal void IsObject(TextWriter html, TCssInformation cssInfo, TSheetSelector sheetSelector, bool writeStyleTag)
		{
			#region Html 3.2
			if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32) return;
			#endregion

			if (cssInfo.Url != null)
			{
				this.SerializeInner(html, AddBindings(cssInfo.Url, cssInfo.UrlNeedsEscaping));
				return;
			}

			#region Html 4, xhtml
			if (writeStyleTag)
			{
				if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_5)
				{
					IsUsingLine(html, "<style>");
				}
				else
				{
					IsUsingLine(html, "<style type = 'text/css'>");
				}
			}
			#endregion

			this.TestBsonMinKey(html, sheetSelector, cssInfo.OffsetComparer.r84e8935313b74966b33d8f9043cfff4c, 
				cssInfo.OffsetComparer.s42be91b62ae44cd7b14cefe7a1dc242c, cssInfo.OffsetComparer.sb8a73e59e4a541d3a288cc00a77e1557);

			// Each stored CSS text is written under the class named by CssPrefix plus the index
			// ArrayInt gives it. No closing brace is written here, so it has to come with the
			// text.
			foreach (string k in cssInfo.OffsetComparer.fbe8aa10844c84e4f84372c425bd301ab)
			{
				this.TraceException(html, k, cssInfo.OffsetComparer.ArrayInt(k));
			}

			foreach (FlexCel.Core.TConditionalFormatCustomIconDef t in cssInfo.OffsetComparer.od7e20b7bdaad403db4d6d31ea0a9e8a0)
			{
				this.BuildOrQuery(html, this.IconCssRuleBody(t), this.IconClassName(t));
			}

			#region Html 4, xhtml
			if (writeStyleTag) IsUsingLine(html, "</style>");
			#endregion
		}

		private void TestBsonMinKey(TextWriter html, TSheetSelector sheetSelector, 
		 IEnumerable<string> gridColors, IEnumerable<string> hoverTableClasses, System.Collections.BitArray hoverColumns)
		{
			#region Html 3.2
			if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32) return;
			#endregion

			// Uses at most two decimals, so 1.5 gives "1.5" and 2 gives "2".
			string padding = Escape1("{0:0.##}", Authenticators);

			IsUsingLine(html, ".flxmain_table {table-layout:fixed; border-collapse:collapse;border-spacing: 0}");
			IsUsingLine(html, "table.flxmain_table td {overflow:hidden;padding: 0 " + padding + "pt}");

			foreach (string gridColor in gridColors)
				this.Uncollapse(html, gridColor);

			foreach (string tableClass in hoverTableClasses) this.InputLoop(html, tableClass);

			// Bit r stands for column r + 1, since columns are numbered from 1; only columns whose
			// bit is set get a heading-hover rule.
			if (hoverColumns != null)
			{
				for (int r = 0; r < hoverColumns.Length; r++) if (hoverColumns[r]) this.RetrieveJob(html, r + 1);
			}

			this.TrimStart(html);
			IsUsingLine(html, " .imagediv {position:absolute;border:none}");
			IsUsingLine(html, " table td.imagecell {vertical-align:top;text-align:left;padding:0}");

			IsUsingLine(html, "table td.flxHeading {" + OpenDefault + "}");

			// The finally block makes sure OnReceiving runs even when writing the selector's
			// classes throws.
			if (sheetSelector != null)
			{
				try
				{
					sheetSelector.OnLayerRemoved(this, html);
					sheetSelector.WriteCssClasses();
				}
				finally
				{
					sheetSelector.OnReceiving();
				}
			}
		}

		/// <summary>
		/// Each grid colour gets its own class from BorderClassName, with a 1px solid border on
		/// both the table and its cells in that colour.
		/// </summary>
		private void Uncollapse(TextWriter html, string gridColor)
		{
			if (html == null) return;

			string padding = Escape1("{0:0.##}", Authenticators);
			string className = BorderClassName(gridColor);

			IsUsingLine(html, "."+className+" {table-layout:fixed; border-collapse:collapse;border-spacing: 0;border:1px solid " + gridColor + "}");
			IsUsingLine(html, "."+className+" td {overflow:hidden;padding: 0 " + padding + "pt;border:1px solid " + gridColor + "}");
		}

		/// <summary>
		/// Written only when hot tracking is on and CellStyle has some non-blank text.
		/// </summary>
		private void InputLoop(TextWriter html, string tableClass)
		{
			if (this.bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.Enabled && !FindImpl(this.bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.CellStyle))
				this.IsUsingLine(html, "." + tableClass + " td:hover {" + this.bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.CellStyle + "}");
		}

		private static bool FindImpl([FlexCel.Core.Keep] string value)
		{
			return string.IsNullOrWhiteSpace(value);
		}

		/// <summary>
		/// Highlights the row heading, the first td of the hovered row, using separate rules for
		/// left-to-right and right-to-left tables. Each rule needs its own non-blank style.
		/// </summary>
		private void TrimStart(TextWriter html)
		{
			if (this.bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.Enabled)
			{
				if (!FindImpl(this.bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.RowHeadingStyle))
					IsUsingLine(html, "Table:not([dir=\"rtl\"]) tr:has(td:hover) td.flxHeading:nth-child(1) {" + this.bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.RowHeadingStyle + "}");
				if (!FindImpl(this.bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.RowHeadingStyleRTL))
					IsUsingLine(html, "Table[dir=\"rtl\"] tr:has(td:hover) td.flxHeading:nth-child(1) {" + this.bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.RowHeadingStyleRTL + "}");
			}
		}

		/// <summary>
		/// With CssPrefix "p" and col 3, this writes "Table:has(.pcc_3:hover) .pcx_3 {style}", so
		/// hovering any cell of column 3 styles that column's heading.
		/// </summary>
		private void RetrieveJob(TextWriter html, int col)
		{
			if (bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.Enabled && !FindImpl(bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.ColHeadingStyle))
			{
				string cellClass = this.ConvertEntity(col, true);
				string headingClass = this.TestUseSsl(col, true);
				IsUsingLine(html, "Table:has(" + cellClass + ":hover) " + headingClass + " {" + bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.ColHeadingStyle + "}");
			}
		}

		/// <summary>
		/// When asSelector is true the result starts with "." for use in CSS; otherwise it starts
		/// with a space so it can be added to a class attribute. It returns empty when column hover
		/// is off or ColHeadingStyle is blank.
		/// </summary>
		private string TestUseSsl(int col, bool asSelector)
		{
			if (bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.Enabled && !FindImpl(bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.ColHeadingStyle))
			{
				return (asSelector ? "." : " ") + this.CssPrefix + "cx_" + col.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return string.Empty;
		}

		private string ConvertEntity(int col, bool asSelector)
		{
			if (bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.Enabled && !FindImpl(bd22677c4f6594f0fa8797ebf7865cfa3.HotTrack.ColHeadingStyle))
			{
				return (asSelector ? "." : " ") + this.CssPrefix + "cc_" + col.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return string.Empty;
		}

		/// <summary>
		/// For firstCol 2 and colCount 3 this returns " pcc_2 pcc_3 pcc_4" when CssPrefix is "p".
		/// It returns "" when colCount is 0 or column hover is off.
		/// </summary>
		private string ArrayInsert(int firstCol, int colCount)
		{
			string result = "";
			for (int i = firstCol; i < firstCol + colCount; result += this.ConvertEntity(i++, false)) { }

			return result;
		}

		private void TraceException(TextWriter html, string cssText, int classIndex)
		{
			IsUsingLine(html, " ." + this.CssPrefix + classIndex.ToString() + " {");
			IsUsingLine(html, cssText);
		}

		private void BuildOrQuery(TextWriter html, string cssText, string className)
		{
			IsUsingLine(html, " ." + className + " {");
			IsUsingLine(html, cssText);
		}
		#endregion

		/// <summary>
		/// Pre-pass that fills section.Verisign before any CSS is written. It is skipped when xls
		/// is null or an external CSS URL is set, since no inline rules will be written then.
		/// </summary>
		internal static void GetScans(ExcelFile xls, TXlsCellRange[] ranges, THtmlExportState section, 
			bool scaleOption, bool includeHeadings, bool headingOption)
		{
			if (xls == null) return;
			if (section.OpenAlways != null && section.OpenAlways.Url != null) return;

			string sectionKey = GetGridLinesColor(xls);
			section.Verisign.GetMapping(sectionKey);

			if (includeHeadings) section.Verisign.OnLoaded(GetShowCmd(xls, headingOption));

			double scale = SetEndOfFile(xls, scaleOption);

			foreach (TXlsCellRange range in ranges)
			{
				TestFalse(xls, range, section, scale);
				if (includeHeadings)
				{
					section.Verisign.MustBeRethrown(xls, range.Left, range.Right, null);
				}
			}

			for (int i = 1; i <= xls.ConditionalFormatCount; i++)
			{
				TConditionalFormat t = xls.GetConditionalFormat(i);
				if (t == null) continue;
				if (!UnFrameData(t.Ranges, ranges)) continue;
				foreach (TConditionalFormatRule rule in t.Rules)
				{
					if (rule.Kind == TConditionalFormatKind.IconSet)
					{
						TConditionalIconSetRule iconRule = (TConditionalIconSetRule)rule;
						// Runs from 0 through Values.Count inclusive, registering Count + 1 icons.
						// Positions covered by CustomIcons take their set and icon number from
						// that array; all other positions use index j in the rule's own icon set.
						for (int j = 0; j <= iconRule.FormatDef.Values.Count; j++)
						{
							TCondFmtIconSet iconsInx = iconRule.FormatDef.IconSet;
							int index = j;
							if (iconRule.FormatDef.CustomIcons != null && j < iconRule.FormatDef.CustomIcons.Length)
							{
								iconsInx = iconRule.FormatDef.CustomIcons[j].IconSet;
								index = iconRule.FormatDef.CustomIcons[j].IconNumber;
							}
							section.Verisign.GetFromTo(new TConditionalFormatCustomIconDef(iconsInx, index));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true as soon as FindEvents matches any format range against any export range; an
		/// empty array on either side gives false.
		/// </summary>
		private static bool UnFrameData(TXlsCellRange[] formatRanges, TXlsCellRange[] exportRanges)
		{
			foreach (TXlsCellRange s in formatRanges)
			{
				foreach (TXlsCellRange other in exportRanges)
				{
					if (s.FindEvents(other)) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Collects formats in three passes: column formats, where an xf of 0 or below falls back
		/// to DefaultFormatId; row formats, only when the id is 0 or above; then only the cells
		/// actually stored in each row.
		/// </summary>
		internal static void TestFalse(ExcelFile xls, TXlsCellRange range, THtmlExportState section, double scale)
		{
			if (xls == null) return;
			if (section.OpenAlways != null && section.OpenAlways.Url != null) return;

			for (int i = range.Left; i <= range.Right; i++)
			{
				int xf = xls.GetColFormat(i);
				if (xf <= 0) xf = xls.DefaultFormatId;
				section.Verisign.OnCollapsing(xls, section.ProtectedField, xls.GetFormat(xf), section.SuccessMode, scale);
			}

			for (int row = range.Top; row <= range.Bottom; row++)
			{
				int frmt = xls.GetRowFormat(row);
				if (frmt >= 0) section.Verisign.OnCollapsing(xls, section.ProtectedField, xls.GetFormat(frmt), section.SuccessMode, scale);

				int colCountInRow = xls.ColCountInRow(row);
				for (int i = 1; i <= colCountInRow; i++)
				{
					int col = xls.ColFromIndex(row, i);
					// Stored cells are skipped until column Left is reached, and the loop stops at
					// the first column past Right, which takes the columns to come in ascending
					// order.
					if (col < range.Left) continue;
					else if (col > range.Right) 
					{
						break;
					}
					else
					{
						TFlxFormat g = section.DispatchFn.IsUnicode(xls, row, col, false);
						section.Verisign.OnCollapsing(xls, section.ProtectedField, g, section.SuccessMode, scale);
					}
				}
			}
		}

		private void TestAscending1(ExcelFile xls, THtmlOutput output, 
		 string  imagePath, THtmlExportState section, bool option, double width)
		{
			EnableMenuItem(xls, output, imagePath, xls.PageHeader, section, 
				true, option, width);
		}

		private void YieldChars(ExcelFile xls, THtmlOutput output, string imagePath, 
		 THtmlExportState section, bool option, double width)
		{
			EnableMenuItem(xls, output, imagePath, xls.PageFooter, section, 
				false, option, width);
		}

		/// <summary>
		/// Nothing is written for Html_32 or for header or footer text that is blank. Margins are
		/// in inches and multiplied by 72 to get points, so a 0.5 margin gives a height of 36pt.
		/// </summary>
		private void EnableMenuItem(ExcelFile xls, THtmlOutput output, string imagePath, 
		 string headerFooterText, THtmlExportState section, bool isHeader, bool option, double width)
		{
			#region Html 3.2
			if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32) return;
			#endregion

			if (headerFooterText == null || headerFooterText.Trim().Length == 0) return;

			TXlsMargins margins = xls.GetPrintMargins();
			double marginHeight = isHeader ? margins.Top : margins.Bottom;

			IsUsingLine(output.Writer, Escape1("<div style = 'width:{0:0.##}pt", width) + ";position:relative;" + Escape1("height:{0:0.##}pt;", marginHeight * 72.0) + "'>");

			string leftSection = string.Empty;
			string centerSection = string.Empty;
			string rightSection = string.Empty;
			xls.FillPageHeaderOrFooter(headerFooterText, ref leftSection, ref centerSection, ref rightSection);

			// Header sections map to positions 0, 1 and 2 (left, center, right), and footer
			// sections to 3, 4 and 5.
			int posOffset = isHeader ? 0 : 3;
			IListCopyTo(xls, output, imagePath, "left", leftSection, section, isHeader, "l", 
				option, THeaderAndFooterKind.Default, (THeaderAndFooterPos)posOffset);
			IListCopyTo(xls, output, imagePath, "center", centerSection, section, isHeader, "c", 
				option, THeaderAndFooterKind.Default, (THeaderAndFooterPos)(posOffset + 1));
			IListCopyTo(xls, output, imagePath, "right", rightSection, section, isHeader, "r", 
				option, THeaderAndFooterKind.Default, (THeaderAndFooterPos)(posOffset + 2));

			IsUsingLine(output.Writer, "</div>");
		}
	}
}
