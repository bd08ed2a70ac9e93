/*
 * Replaces report tags that sit inside drawing objects and hyperlinks with evaluated values. Cell
 * values, dates and errors are also written back to the sheet in OldOffset. For shapes, EnsureInit
 * walks the band's shape ids and WriteIntFixed hands each non-comment shape to DeleteTag.
 * DeleteTag recurses through child shapes and embedded chart objects, then rewrites shape text,
 * three string options and the shape hyperlink. BadInput handles the band's cell hyperlinks and
 * re-adds only the ones that are not empty. When removeTags is true, tags are cleared instead of
 * being evaluated.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	/// <summary>
	/// FlexCelReport generates reports from your FlexCel documents and a .NET datasource.
	/// <para>Supports Excel xls and xlsx format.</para>
	/// </summary>
	public partial class FlexCelReport : Component, IReportDataSets
	{
		#region ToVariant

		/// <summary>
		/// Returns false, leaving result as an empty string, when text is null or has no StrOpen.
		/// It also returns false when the text has no parsed entry in band.CommitByte. Otherwise
		/// result is the evaluated value, turned into a rich string from HTML when the value's mode
		/// asks for it.
		/// </summary>
		private bool TestInt64(FlexCel.Core.TRichString text, int rowOffset, int colOffset, TBand band, bool removeTags, out object result)
		{
			result = string.Empty;
			if (text == null || text.ToString().IndexOf(ReportTag.StrOpen, StringComparison.Ordinal) < 0) return false;
			TOneCellValue tag;
			if(!band.CommitByte.TryGetValue(text, out tag)) return false;

			TReportValue error = new TReportValue();

			// With removeTags the value comes from GetStreamCount with -1 arguments, not from
			// evaluating the parsed tag at the current offsets.
			if (removeTags) GetStreamCount(band, error, -1, -1, -1);
			else tag.EnumAddition(0, 0, rowOffset, colOffset, error, false);

			// The condition groups as (Default and HtmlMode) or Html.
			if (error.HtmlMode == THtmlMode.Default && HtmlMode || error.HtmlMode == THtmlMode.Html) result = FlexCel.Core.TRichString.FromHtml(Convert.ToString(error.Value, System.Globalization.CultureInfo.CurrentCulture),OldOffset.GetDefaultFormat, OldOffset);
			else result = error.Value;
			
			return true;
		}
		#endregion

		#region NoTags
		
		/// <summary>
		/// Children are handled before the parent, so the parent's own tags are evaluated after all
		/// its nested shapes.
		/// </summary>
		private void DeleteTag(TShapeProperties shapeProps, int rowOffset, int colOffset, TBand band, IEmbeddedObjects objects, bool removeTags)
		{
			bool CntAlrdyPrcsd;

			for (int i = 1; i <= shapeProps.ChildrenCount; i++)
				DeleteTag(shapeProps.Children(i), rowOffset, colOffset, band, objects, removeTags);

			// A chart hosted in a shape has its own objects, so they are recursed with the chart
			// as the target that receives SetObjectText.
			if (shapeProps.ShapeType == TShapeType.HostControl && shapeProps.ObjectType == TObjectType.Chart)
			{
				ExcelChart ch = OldOffset.GetChart(0, shapeProps.ObjectPathShapeId);
				if (ch != null)
				{
					for (int i = 1; i <= ch.ObjectCount; i++)
						DeleteTag(ch.GetObjectProperties(i, true), rowOffset, colOffset, band, ch, removeTags);
				}
			}

			Decrypt(shapeProps.ShapeName, shapeProps, band, rowOffset, colOffset, removeTags, out CntAlrdyPrcsd);
			// When Decrypt reports the shape as already handled, its text, options and hyperlink
			// are left untouched.
			if (CntAlrdyPrcsd) return;

			object variant;
			if (TestInt64(shapeProps.TextAsRichString(OldOffset), rowOffset, colOffset, band, removeTags, out variant))
			{
				// A rich string keeps its formatting; any other value is converted with the
				// current culture into plain rich text.
				FlexCel.Core.TRichString rs = variant as FlexCel.Core.TRichString;
				if (rs != null) objects.SetObjectText(0, shapeProps.ObjectPathShapeId, rs);
				else objects.SetObjectText(0, shapeProps.ObjectPathShapeId, new FlexCel.Core.TRichString(Convert.ToString(variant, System.Globalization.CultureInfo.CurrentCulture)) );
			}

			if (shapeProps.ShapeOptions != null)
			{
				ToLanguage(shapeProps, rowOffset, colOffset, band, TShapeOption.gtextUNICODE, removeTags);
				ToLanguage(shapeProps, rowOffset, colOffset, band, TShapeOption.wzDescription, removeTags);
				ToLanguage(shapeProps, rowOffset, colOffset, band, TShapeOption.gtextRTF, removeTags);
                
				THyperLink thl = (THyperLink)shapeProps.ShapeOptions.AsHyperLink(OldOffset, TShapeOption.pihlShape, null);
				if (thl != null && thl.Text != null && thl.Text.Length > 0)
				{
					// Both strings go through InSearch2 so that hyperlink-specific tag markers
					// become ordinary tags before the StrOpen check below; null becomes "".
					string tx = InSearch2(thl.Text);
					string ha = InSearch2(thl.Hint);

					if (tx.IndexOf(ReportTag.StrOpen, StringComparison.Ordinal) >= 0 || ha.IndexOf(ReportTag.StrOpen, StringComparison.Ordinal) >= 0)
					{
						if (!removeTags)
						{
							TestIsColor(band, rowOffset, colOffset, thl, tx, 0, 0);
							BoolBasic(band, rowOffset, colOffset, thl, ha, 0, 0);
						}

						// A link whose text evaluated to empty, or any link while tags are being
						// removed, is dropped. In that case fPrint is set on the shape before the
						// link is cleared.
						if ((thl.Text == null || thl.Text.Length == 0) || removeTags)
						{
							thl = null;
							OldOffset.SetObjectProperty(0, shapeProps.ObjectPathShapeId, TShapeOption.fPrint, 3, false);

						}

						OldOffset.SetObjectProperty(0, shapeProps.ObjectPathShapeId, TShapeOption.pihlShape, thl);
					}
				}
			}
		}

		/// <summary>
		/// An empty evaluated result is stored as null, so the option is cleared rather than set to
		/// an empty string.
		/// </summary>
		private void ToLanguage(FlexCel.Core.TShapeProperties shapeProps, int rowOffset, int colOffset, TBand band, TShapeOption option, bool removeTags)
		{
			string sVal = shapeProps.ShapeOptions.AsUnicodeString(option, null);
			if (sVal != null && sVal.Length > 0)
			{
				object variant;
				if (TestInt64(sVal, rowOffset, colOffset, band, removeTags, out variant))
				{
					string authCode = FlexCel.Core.ReactiveList.ValueToText(variant);
					if (authCode.Length == 0) authCode = null;

					OldOffset.SetObjectProperty(0, shapeProps.ObjectPathShapeId, option, authCode);
				}
			}
		}
		#endregion
	
		#region NoTags 
	
		/// <summary>
		/// Does nothing unless the band has parsed tags in CommitByte. The id array is taken before
		/// shapeIds.Count is incremented, and ids whose properties come back null are skipped.
		/// </summary>
		private void EnsureInit(TBand band, int rowOffset, int colOffset, ref TObjectIdList shapeIds, bool removeTags)
		{
			if (band.CommitByte != null && band.CommitByte.Count > 0)
			{
				FlexCel.Core.TXlsCellRange dirtyRange = band.Range.Offset(band.Range.Top + rowOffset, band.Range.Left + colOffset);
				long[] ids = shapeIds.GetIds();
				shapeIds.Count++;
				foreach (long id in ids)
				{
					FlexCel.Core.TShapeProperties po = OldOffset.GetObjectPropertiesByShapeId(id, true);
					if (po != null) WriteIntFixed(band, rowOffset, colOffset, dirtyRange, po, removeTags);
				}
			}
		}

		private void WriteIntFixed(TBand band, int rowOffset, int colOffset, FlexCel.Core.TXlsCellRange range, FlexCel.Core.TShapeProperties shapeProps, bool removeTags)
		{
			// Comment objects are never processed here.
			if (shapeProps.ObjectType == TObjectType.Comment) return;
			DeleteTag(shapeProps, rowOffset, colOffset, band, OldOffset, removeTags);
		}


		private static bool ClearAllState(string url)
		{
			int protocolPos = url.IndexOf("://", StringComparison.Ordinal);
			if (protocolPos < 0) return false;
			for (int i = protocolPos + "://".Length; i < url.Length; i++)
			{
				if (url[i] != '/') return false;
			}
			return true;
		}

		/// <summary>
		/// Runs two passes. The first rewrites StrOpenHLink2...StrCloseHLink pairs, and the second
		/// rewrites StrOpenHLink...StrClose pairs, both into StrOpen...StrClose.
		/// </summary>
		private static string InSearch2(string text)
		{
			if (string.IsNullOrEmpty(text)) return "";
			return ReadLineInfo(ReadLineInfo(text, ReportTag.StrOpenHLink2, ReportTag.StrOpen, ReportTag.StrCloseHLink, ReportTag.StrClose), ReportTag.StrOpenHLink, ReportTag.StrOpen, ReportTag.StrClose, ReportTag.StrClose);
		}

		/// <summary>
		/// Alternates between searching for openTag and closeTag. Each openTag becomes
		/// openReplacement, and the next closeTag after it becomes closeReplacement. A closeTag
		/// seen before any openTag is copied unchanged.
		/// </summary>
		private static string ReadLineInfo(string text, string openTag, string openReplacement, string closeTag, string closeReplacement)
		{
			System.Text.StringBuilder sBuffer = new System.Text.StringBuilder();
			bool incomment = false;

			int i = 0;
			while (i < text.Length)
			{
				if (incomment) Finish(text, sBuffer, ref incomment, ref i, closeTag, closeReplacement); 
				else Finish(text, sBuffer, ref incomment, ref i, openTag, openReplacement);
			}
			
			return sBuffer.ToString();
		}


		/// <summary>
		/// On a match, the mode flips and the index jumps past the whole tag. Otherwise one
		/// character is copied and the index advances by one. A tag that would run past the end of
		/// text counts as no match.
		/// </summary>
		private static void Finish(string text, System.Text.StringBuilder sBuffer, ref bool incomment, ref int i, string tag, string replacement)
		{
			bool match = true;
			for (int j = 0; j < tag.Length; j++)
			{
				if (i + j >= text.Length) {match = false; break;}
				if (text[i + j] != tag[j]) {match = false; break;}
			}

			if (match)
			{
				incomment = !incomment;
				sBuffer.Append(replacement);
				i += tag.Length;
			}
			else
			{
				sBuffer.Append(text[i]);
				i++;
			}
		}

		/// <summary>
		/// Each entry yields a link and a target range shifted by the offsets. When removeTags is
		/// true, nothing is re-added, so the links are gone from the output.
		/// </summary>
		private void BadInput(TBand band, int rowOffset, int colOffset, bool removeTags)
		{
			if (band.Canonicalizer == null) return;

			for (int i = 0; i < band.Canonicalizer.Count; i++)
			{
				GenericContext de = band.Canonicalizer[i];

				THyperLink thl = de.SingleProperty();
				TXlsCellRange ar = de.ConvertToAst(rowOffset, colOffset);

				if (!removeTags)
				{
					// Text, hint and text mark are evaluated in that order. The order matters
					// because GetSignature then checks the evaluated text and mark.
					AsDecimalTest(rowOffset, colOffset, thl, de.Bottom);

					ExtendInfinite(rowOffset, colOffset, thl, de.LeaseIdMissing);

					TryReadBoolean(rowOffset, colOffset, thl, de.GetActiveRoute);

					bool cR = GetSignature(thl);
					if (!cR)
					{
						OldOffset.AddHyperLink(ar, thl);
					}
				}
			}
		}


		/// <summary>
		/// True means the link is empty. It has no text, or a URL with nothing after the protocol,
		/// and also no text mark.
		/// </summary>
		private static bool GetSignature(FlexCel.Core.THyperLink link)
		{
			if (!string.IsNullOrEmpty(link.Text) && !ClearAllState(link.FullUrl)) return false;
			if (!string.IsNullOrEmpty(link.TextMark)) return false;

			return true; 
		}

		private void BoolBasic(TBand band, int rowOffset, int colOffset, FlexCel.Core.THyperLink link, string hint, int baseRow, int baseCol)
		{
			// The parsed hint is disposed right after evaluation through the using block.
			using (TOneCellValue hyperLinkFormula = ToNativeColor(hint, -1, band, baseRow, baseCol))
			{
				ExtendInfinite(rowOffset, colOffset, link, hyperLinkFormula);
			}
		}

		private static void ExtendInfinite(int rowOffset, int colOffset, FlexCel.Core.THyperLink link, TOneCellValue hyperLinkFormula)
		{
			TReportValue error = new TReportValue();

			if (hyperLinkFormula != null)
			{
				// A single constant token is skipped, so the existing value is
				// kept instead of being overwritten.
				if (hyperLinkFormula.Count != 1 || hyperLinkFormula[0].ValueType != TValueType.Const)
				{
					hyperLinkFormula.Evaluate(0, 0, rowOffset, colOffset, error);
					link.Hint = Convert.ToString(error.Value, System.Globalization.CultureInfo.CurrentCulture);
				}
			}
		}

		/// <summary>
		/// Works like ExtendInfinite but writes the evaluated value into TextMark.
		/// </summary>
		private static void TryReadBoolean(int rowOffset, int colOffset, FlexCel.Core.THyperLink link, TOneCellValue hyperLinkFormula)
		{
			TReportValue error = new TReportValue();

			if (hyperLinkFormula != null)
			{
				if (hyperLinkFormula.Count != 1 || hyperLinkFormula[0].ValueType != TValueType.Const)
				{
					hyperLinkFormula.Evaluate(0, 0, rowOffset, colOffset, error);
					link.TextMark = Convert.ToString(error.Value, System.Globalization.CultureInfo.CurrentCulture);
				}
			}
		}

		private void TestIsColor(TBand band, int rowOffset, int colOffset, FlexCel.Core.THyperLink link, string text, int baseRow, int baseCol)
		{
			using (TOneCellValue hyperLinkDescription = ToNativeColor(text, -1, band, baseRow, baseCol))
			{
				AsDecimalTest(rowOffset, colOffset, link, hyperLinkDescription);
			}
		}
		
		/// <summary>
		/// After the text is replaced, the link type is re-derived from the uppercased URL, so the
		/// prefix checks ignore case. The later checks override the earlier ones. For example,
		/// "\\server\share" becomes UNC even if the link was LocalFile.
		/// </summary>
		private static void AsDecimalTest(int rowOffset, int colOffset, FlexCel.Core.THyperLink link, TOneCellValue hyperLinkDescription)
		{
			if (hyperLinkDescription != null)
			{
				if (hyperLinkDescription.Count != 1 || hyperLinkDescription[0].ValueType != TValueType.Const)
				{
                                        TReportValue error = new TReportValue();

					hyperLinkDescription.Evaluate(0, 0, rowOffset, colOffset, error);
					link.Text = Convert.ToString(error.Value, System.Globalization.CultureInfo.CurrentCulture);
					string fu = link.FullUrl.ToUpperInvariant();
					if (link.LinkType == THyperLinkType.LocalFile)
					{
						if (fu.StartsWith("HTTP:", StringComparison.Ordinal) || fu.StartsWith("HTTPS:", StringComparison.Ordinal) || fu.StartsWith("FTP:", StringComparison.Ordinal))
							link.LinkType = THyperLinkType.URL;
					}

					if (fu.StartsWith("FILE://", StringComparison.Ordinal)) 
						link.LinkType = THyperLinkType.LocalFile;
					if (fu.StartsWith("UNC://", StringComparison.Ordinal) || fu.StartsWith(@"\\", StringComparison.Ordinal)) 
						link.LinkType = THyperLinkType.UNC;
				}
			}
		}
		#endregion

		#region NoReport 
		
		/// <summary>
		/// Picks a number format from the parts of the date that are used and returns the index
		/// from AddFormat. A value at midnight gets the NativeInt format. A value whose date is
		/// DateTime.MinValue gets format 20, and any other value gets 22.
		/// </summary>
		private int TDivIEx(DateTime value, TFlxFormat format)
		{
			format.Format = FlexCel.XlsAdapter.TFormatList.Reformat(20);

			if (value.TimeOfDay == TimeSpan.Zero)
			{
                format.Format = FlexCel.XlsAdapter.TFormatList.Reformat(NativeInt);
				return OldOffset.AddFormat(format);
			}
			if (value.Date == DateTime.MinValue)
			{
				format.Format = FlexCel.XlsAdapter.TFormatList.Reformat(20);
				return OldOffset.AddFormat(format);
			}

			format.Format = FlexCel.XlsAdapter.TFormatList.Reformat(22);
			return OldOffset.AddFormat(format);
		}

		private void TypeLayout(int row, int col, object value, int xf, bool isFormula, FlexCel.Report.THtmlMode valueType)
		{
			string sVal = FlexCel.Core.ReactiveList.ValueToText(value);
			// Because && binds tighter than ||, a value is written as a formula in two cases. The
			// first is when isFormula is set and the value is non-null. The second is when
			// EnterFormulas is set and the text starts with the formula start token.
			if (isFormula && value != null || EnterFormulas && sVal.Length > 0 && sVal.StartsWith(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmStartFormula), StringComparison.Ordinal))
			{
				OldOffset.SetCellValue(row, col, new TFormula(FlexCel.Core.ReactiveList.ValueToText(value)), xf);
			}
			else if ((valueType == THtmlMode.Default && HtmlMode || valueType == THtmlMode.Html) && value is string html)
			{
				OldOffset.SetCellFromHtml(row, col, html, xf);
			}
			else if (LastToken) OldOffset.SetCellFromString(row, col, FlexCel.Core.ReactiveList.ValueToText(value), xf);
			else OldOffset.SetCellValue(row, col, value, xf);
		}
		#endregion

		#region Exceptions
		private void ParseStatement(int row, int col, Exception exception)
		{
     		// With Prepares3 the error is written into the cell, highlighted with a yellow fill
     		// and red font, and the report continues. Otherwise a FlexCelCoreException naming the
     		// sheet cell is thrown, wrapping the original exception.
     		if (Prepares3)
			{
				TFlxFormat format = 
					OldOffset.GetCellVisibleFormatDef(row, col);
				
				format.FillPattern.Pattern = TFlxPatternStyle.Solid;
				format.FillPattern.FgColor = Colors.Yellow; 
				format.Font.Color = Colors.Red;
				
				OldOffset.SetCellValue(row, col, FlxMessages.GetString(FlxErr.CellError, exception.Message), OldOffset.AddFormat(format));
			}
			else
			{
				TCellAddress tCellAddress = new TCellAddress(OldOffset.SheetName, row, col);
				throw new FlexCel.Core.FlexCelCoreException(FlxMessages.GetString(FlxErr.ErrAtCell, tCellAddress.CellRef, exception.Message), FlxErr.ErrAtCell, exception);
			}
		}
		#endregion
	}
}
