/*
 * Reads, sizes and writes header or footer text as a record holding a string with a two-byte
 * length, capped at 255 characters, and renders that text as HTML. ProcessGuards splits the text
 * at '&' and newline markers. Each code after '&' either toggles formatting state kept in a
 * ChildWindow value or inserts generated text such as the sheet name, date, page number or
 * picture. Every text piece passes through MultipleTags, where SetCairoColor rebuilds a CSS style
 * and opens a new span only when that style changes. The current style string is shared by
 * reference across these calls, so TryDequeue can close the last open span.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.XlsAdapter
	{
    internal class TraceLogWriter : TFlagRecord
    {
        /// <summary>
        /// Returns an empty string for a null or empty buffer; otherwise the text is decoded from
        /// offset 0 and the length output is ignored.
        /// </summary>
        internal static string GetHeaderSize(byte[] script)
        {
            if (script == null || script.Length == 0) return string.Empty;
            long length;
            string headerSize;
            TRecordStrings.GetSession(true, script, 0, false, 0, out headerSize, out length);
            return headerSize;
        }
        /// <summary>
        /// Returns the full record size: 4 for null or empty text, otherwise 4 plus the encoded
        /// string's byte count; text over 255 characters is reported through
        /// XlsMessages.ThrowException.
        /// </summary>
        internal static int EndScope(string exceptionStack)
        {
            if (exceptionStack == null || exceptionStack.Length == 0) return 4;

            if (exceptionStack.Length > 0xFF)
                XlsMessages.ThrowException(XlsErr.ErrHeaderFooterStringTooLong, exceptionStack, 0xFF);

            TXlsString or = new TXlsString(TStringLengthType.TwoBytes, exceptionStack, null, false);
            return checked(4 + or.OpenReadAsync());
        }

		internal static void OnEnterScript(IXlsStreamWriter dataStream, TBiffRecordId traceLog, string exceptionStack)
		{
			int exceptionSize = EndScope(exceptionStack);
			// The header carries only the payload length, so the 4 counted by EndScope is removed;
			// empty text therefore writes a zero-length record with no body.
			if (exceptionSize > 0) 
				exceptionSize = checked(exceptionSize - 4);
			// Checked casts make an id or size beyond the ushort range throw instead of wrapping.
			checked{dataStream.MakeVariable((ushort)traceLog, (ushort)exceptionSize);}
			if (exceptionStack == null || exceptionStack.Length == 0) return;

			if (exceptionStack.Length > 0xFF)
				XlsMessages.ThrowException(XlsErr.ErrHeaderFooterStringTooLong, exceptionStack, 0xFF);

            TXlsString or = new TXlsString(TStringLengthType.TwoBytes, exceptionStack, null, false);
            // The buffer is sized to the encoded length and filled from offset 0, so it matches
            // the length already written in the header.
            byte[] buff = new byte[or.OpenReadAsync()];
			or.BuildKey(buff, 0);
			
			dataStream.CreatePush(buff, buff.Length);
		}

		/// <summary>
		/// Builds CSS from the formatting state and compares it to oldStyle; for example, bold at
		/// 12 pt gives "font-weight:bold;font-size:12pt;". The double-underline rule is added only
		/// when strikethrough is off.
		/// </summary>
		private static void SetCairoColor(FlexCel.Core.ExcelFile xls, StringBuilder p, ChildWindow o, ref string oldStyle)
		{
			StringBuilder newStyle = new StringBuilder();
			string underline = string.Empty;
			if (o.UserUpdated || o.TypeOperand) underline += "underline;";
			if (o.AltCtorDrops) underline += " line-through";

			if (underline.Length > 0) newStyle.Append("text-decoration:" + underline + ";");

			if (o.TypeOperand && !o.AltCtorDrops)
				newStyle.Append("text-decoration-line:underline;text-decoration-style:double;");

			if (o.Reordering) newStyle.Append("font-weight:bold;");
			if (o.Pipelines) newStyle.Append("font-style:italic;");

			if (o.GettingContent) newStyle.Append("vertical-align:sub;");
			if (o.SeeOther) newStyle.Append("vertical-align:super;");

			// 10 pt is the default size from ChildWindow.AttachButton, so it is left out of the
			// style.
			if (o.PtMaxTrackSize != 10)
			{
				newStyle.Append("font-size:");
				newStyle.Append(o.PtMaxTrackSize.ToString(CultureInfo.InvariantCulture));
				newStyle.Append("pt;");
			}

            if (!o.ConfirmMore.IsAutomatic)
            {
				newStyle.Append("color:");
				newStyle.Append(THtmlColors.OnIconChanged(xls, o.ConfirmMore));
				newStyle.Append(';');
			}

		    if (o.OrderedKeys.Length > 0)
            {
				newStyle.Append("font-family:");
				newStyle.Append(CommentType.WriteSection(o.OrderedKeys));
				newStyle.Append(';');

			}
			
			string style = newStyle.ToString();
			// Unchanged styles keep the current span open, so runs of equally formatted text share
			// one span.
			if (style != oldStyle)
			{
				if (oldStyle.Length > 0) p.Append("</span>");
				if (style.Length > 0)
				{
					p.Append("<span style = '");
					p.Append(style);
					p.Append("'>");
				}
				oldStyle = style;
			}
		}

		private static void MultipleTags(FlexCel.Core.ExcelFile xls, StringBuilder p, string s, THtmlVersion version, System.Text.Encoding encoding, ChildWindow o, ref string oldStyle)
		{
            // Empty pieces skip the style update, so a format code with no following text emits no
            // empty span.
            if (s.Length != 0) SetCairoColor(xls, p, o, ref oldStyle);

			p.Append(THtmlEntities.EncodeAsHtml(s, version, encoding));			
		}

		private static string TryDequeue(StringBuilder sb, string oldstyle)
        {
            // Closes the span still open after the last piece; with no style set, nothing is
            // appended.
            if (oldstyle.Length > 0) sb.Append("</span>");
            return sb.ToString();
        }

        internal static string ProcessGuards(FlexCel.Core.ExcelFile xls, string header, string picture, int currentPageNumber, int pageCount, THtmlVersion version, System.Text.Encoding encoding, FlexCel.Core.IHtmlFontEvent htmlFontEvent)
        {
			// The clock is read once, so the date and time codes in one header agree.
			DateTime now = DateTime.Now;
			StringBuilder p = new StringBuilder();

			// The appended '&' acts as a sentinel, so the text after the last marker is still
			// flushed as a piece.
			string s = header + "&";
			int offset = 0;
			int skip = 0;
            string oldStyle = string.Empty;
            ChildWindow o = ChildWindow.DrawBackground();

			do
			{
				// After "&&", skip starts the search past the second '&', which keeps it as
				// literal text. For "a&&b", the pieces are "a" and then "&b".
				int k = s.IndexOfAny(new char[]{'&', '\n'}, checked(offset + skip));
				if (k < 0) return TryDequeue(p, oldStyle);
				skip = 0;  					
				
				MultipleTags(xls, p, s.Substring(offset, k - offset), version, encoding, o, ref oldStyle);

				offset = k + 1;
				if (s[offset - 1] == '\n')
				{
					p.Append("<br");
					p.Append(THtmlEntities.GetPinvokeMap(version));
					continue;
				}

				// Reached when the marker was the trailing sentinel and no code follows it.
				if (offset >= s.Length) continue;  

				switch (s[offset])
				{
					// U and E toggle single and double underline, and each one clears the other.
					case 'U':
						o.TypeOperand = false;
						o.UserUpdated = !o.UserUpdated;
						offset++;
						break;
					case 'E':
						o.UserUpdated = false;
						o.TypeOperand = !o.TypeOperand;
						offset++;
						break;
					case 'S':
						o.AltCtorDrops = !o.AltCtorDrops;
						offset++;
						break;
					case 'B':
					case 'b':
						o.Reordering = !o.Reordering;
						offset++;
						break;
					case 'I':
					case 'i':
						o.Pipelines = !o.Pipelines;
						offset++;
						break;
					// Y and X toggle subscript and superscript, and each one clears the other.
					case 'Y':
						o.GettingContent = !o.GettingContent;
					    o.SeeOther = false;
						offset++;
						break;
					case 'X':
						o.SeeOther = !o.SeeOther;
						o.GettingContent = false;
						offset++;
						break;
					case 'G':
						if (picture != null) p.Append(picture);
						offset++;
						break;
					// A quoted font such as "Arial,Bold" sets the family and turns bold on and
					// italic off. A name of "-" keeps the current family. With no comma, bold and
					// italic are both cleared. An unclosed quote leaves the rest to be printed as
					// text.
					case '"':
						offset++;
						k = s.IndexOf('"', offset);
						if (k < 0) break;
						string fontName = string.Empty;
						string fontStyle = string.Empty;
						int comma = s.IndexOf(',', offset, checked(k - offset));
						if (comma >= 0) 
						{
							fontName = s.Substring(offset, checked(comma - offset));
							fontStyle = checked(s.Substring(comma + 1, k - comma - 1));
							if (fontName != null && fontName.Trim() == "-")
								fontName = o.OrderedKeys;
						}
						else
						{
							fontName = s.Substring(offset, checked(k - offset));
						}
						FlexCel.Core.HtmlFontEventArgs prev = new FlexCel.Core.HtmlFontEventArgs(xls, new FlexCel.Core.TFlxFont(), fontName);
						// Family names containing spaces are quoted for CSS before the optional
						// event may change them.
						if (prev.FontFamily != null && prev.FontFamily.IndexOf(' ') >= 0) prev.FontFamily = "\"" + prev.FontFamily + "\"";
						if (htmlFontEvent != null)
                            htmlFontEvent.DoHtmlFont(prev);
						
						o.OrderedKeys = prev.FontFamily;
						if (fontStyle.IndexOf("Bold", StringComparison.Ordinal) >= 0) o.Reordering = true;
						else o.Reordering = false;
						if (fontStyle.IndexOf("Italic", StringComparison.Ordinal) >= 0) o.Pipelines = true;
						else o.Pipelines = false;
						offset = k + 1;
						break;
					// Consecutive digits form the size, so "&14" sets 14 pt; checked arithmetic
					// throws on overflow.
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						int size = 0;
						do
						{
							size = checked(size*10 + s[offset] - '0');
							offset++;
						} while (offset < s.Length && (s[offset] >= '0' && s[offset] <= '9'));
						o.PtMaxTrackSize = size;
						break;
					case 'K':
						// The color parser advances offset past the code itself.
						o.ConfirmMore = THtmlColors.RestartProcess(s, ref offset);
						break;
					case '&':
						skip = 1;
						break;
					case 'A':
						offset++;
						MultipleTags(xls, p, xls.SheetName, version, encoding, o, ref oldStyle);
						break;
					case 'D':
						offset++;
						MultipleTags(xls, p, now.Date.ToShortDateString(), version, encoding, o, ref oldStyle);
						break;
					case 'T':
						offset++;
						MultipleTags(xls, p, now.ToShortTimeString(), version, encoding, o, ref oldStyle);
						break;
					case 'P':
						offset++;
						MultipleTags(xls, p, currentPageNumber.ToString(CultureInfo.CurrentCulture), version, encoding, o, ref oldStyle);
						break;
					case 'N':
						offset++;
						MultipleTags(xls, p, pageCount.ToString(CultureInfo.CurrentCulture), version, encoding, o, ref oldStyle);
						break;
					case 'F':
						offset++;
						MultipleTags(xls, p, Path.GetFileName(xls.ActiveFileName), version, encoding, o, ref oldStyle);
						break;
					case 'Z':
						offset++;
						// Outputs the full folder with a trailing separator, or empty text when
						// there is no file name.
						MultipleTags(xls, p, string.IsNullOrEmpty(xls.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(xls.ActiveFileName)) + Path.DirectorySeparatorChar, version, encoding, o, ref oldStyle);
						break;
					// Unknown codes are skipped without output.
					default:
						offset++;
						break;
				}            

			} while (offset < s.Length);

			return TryDequeue(p, oldStyle);
        }

		}

	#region Structs
    /// <summary>
    /// Holds the header formatting state. DrawBackground gives the defaults: 10 pt, automatic
    /// color, no font family and all toggles off.
    /// </summary>
    internal struct ChildWindow
    {
		internal const int AttachButton = 10;
            internal bool UserUpdated;
            internal bool TypeOperand;
            internal bool GettingContent;
            internal bool SeeOther;
            internal bool Pipelines;
            internal bool Reordering;
            internal bool AltCtorDrops;
            internal int PtMaxTrackSize;
            internal TExcelColor ConfirmMore;
            internal string OrderedKeys;

        internal static ChildWindow DrawBackground()
        {
            ChildWindow o;
            o.UserUpdated = false;
            o.TypeOperand = false;
            o.GettingContent = false;
            o.SeeOther = false;
            o.Pipelines = false;
            o.Reordering = false;
            o.AltCtorDrops = false;
            o.PtMaxTrackSize = AttachButton;
            o.ConfirmMore = TExcelColor.Automatic;
            o.OrderedKeys = string.Empty;
            return o;
        }
    }
    #endregion
}
