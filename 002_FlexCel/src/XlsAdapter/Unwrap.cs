/*
 * Converts Excel-style header and footer text into HTML, and sizes and writes such strings as
 * length-prefixed records. GdkExtensions holds the current font state. CloseContainer walks the
 * text and changes that state at each & code. It hands each run of literal text to MakeSelection,
 * which has CreateTypeface close and reopen a styled span only when the CSS changes. The open
 * span's style travels by reference through these calls and GenericMethod closes it at the end.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Text;
using System.Globalization;

#pragma warning disable 108

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Formatting state for header and footer text; CloseContainer keeps one copy, changes it in
    /// place as codes are read, and passes it by value when building CSS.
    /// </summary>
    internal struct GdkExtensions
    {
        internal const int STRING = 10; //Default font size in FlexCel.
        /// <summary>
        /// CallCancelled and TaskName mark single and double underline, ComparisonFunc and DragSize
        /// subscript and superscript, Jabber italic, AllTypes bold and EndElement strikethrough.
        /// </summary>
        internal bool CallCancelled;
        internal bool TaskName;
        internal bool ComparisonFunc;
        internal bool DragSize;
        internal bool Jabber;
        internal bool AllTypes;
        internal bool EndElement;
        /// <summary>
        /// Font size in points; only a value other than STRING produces a font-size rule.
        /// </summary>
        internal int Global;
        /// <summary>
        /// Text color; automatic produces no color rule.
        /// </summary>
        internal TExcelColor FNoDbgInfo;
        /// <summary>
        /// Font family as written into CSS; empty produces no font-family rule.
        /// </summary>
        internal string Quality;

        /// <summary>
        /// Starting state: no decoration, default size, automatic color, empty family. Every field
        /// is set because C# requires the local struct to be fully assigned before it is returned.
        /// </summary>
        internal static GdkExtensions CompleteNonRaw()
        {
            GdkExtensions Result;

            Result.CallCancelled = false;
            Result.TaskName = false;
            Result.ComparisonFunc = false;
            Result.DragSize = false;
            Result.Jabber = false;
            Result.AllTypes = false;
            Result.EndElement = false;
            Result.Global = STRING;

            Result.FNoDbgInfo = TExcelColor.Automatic;
            Result.Quality = string.Empty;

            return Result;
        }
    }

    internal class Unwrap: HelpOption
	{
		/// <summary>
		/// Decodes a byte buffer into a string through HomeModule.TestTake; null or empty input
		/// gives an empty string without decoding, and the out offset is discarded.
		/// </summary>
		internal static string DoMouseMove(byte[] BarValue2)
        {
            if (BarValue2 == null || BarValue2.Length == 0) return string.Empty;

            long HashcodeOffset;
            string Result;
            HomeModule.TestTake(true, BarValue2, 0, false, 0, out Result, out HashcodeOffset);

            return Result;
        }

       

        /// <summary>
        /// Byte size of a record holding WriteEncoding: 4 for the header plus the encoded size from
        /// BatchSample. Null or empty gives 4, more than 255 characters throws
        /// ErrHeaderFooterStringTooLong, and the checked addition throws on overflow.
        /// </summary>
        internal static  Int32 RunTestMethod(string WriteEncoding)
        {
            if (WriteEncoding == null || WriteEncoding.Length == 0) return 4;
            if (WriteEncoding.Length > 255) XlsMessages.ThrowException(XlsErr.ErrHeaderFooterStringTooLong, WriteEncoding, 255);

            BatchSample sample = new BatchSample(PdbScope.VboxInputSpin, WriteEncoding, null, false);
            return checked(4 + sample.GetHandleType());

        }

        /// <summary>
        /// Writes one record: a header carrying IsPolymorphic and the data length, then the encoded
        /// string bytes, sized the same way RunTestMethod sizes them.
        /// </summary>
        internal static  void BindParameter(MessageOpcode HasShopVerb, MvxApplication IsPolymorphic, string CurrentContext)
        {
            int Length = RunTestMethod(CurrentContext);
            checked
            {
                // Removes the 4 header bytes so the header field holds only the data length; for
                // an empty string 4 becomes 0 and only the header is written.
                if (Length > 0) Length -= 4;
                // Inside checked, the casts throw OverflowException rather than truncating a value
                // that does not fit in 16 bits.
                HasShopVerb.CharTest1((UInt16)IsPolymorphic, (UInt16)Length);
            }

            if (CurrentContext == null || CurrentContext.Length == 0) return;
            if (CurrentContext.Length > 255) XlsMessages.ThrowException(XlsErr.ErrHeaderFooterStringTooLong, CurrentContext, 255);
            BatchSample sample = new BatchSample(PdbScope.VboxInputSpin, CurrentContext, null, false);
            // The buffer is exactly the encoded length and IsSwitchMode fills it from offset 0.
            byte[] buf = new byte[sample.GetHandleType()];
            sample.IsSwitchMode(buf, 0);

            HasShopVerb.CleanUp(buf, buf.Length);
        }


        /// <summary>
        /// Builds the CSS for BooleanTest and, when it differs from the style of the open span in
        /// BlockMethodDef, closes that span and opens a new one. Runs with equal styles share one
        /// span.
        /// </summary>
        private static 	void CreateTypeface(ExcelFile MaxFileSize, StringBuilder GetSupportedFormats, GdkExtensions BooleanTest, ref string BlockMethodDef)
		{
			StringBuilder sb = new StringBuilder();

			string s = string.Empty;
			if (BooleanTest.CallCancelled || BooleanTest.TaskName)
				s += "underline;";

			if (BooleanTest.EndElement)
				s += " line-through";

            if (s.Length > 0)
                sb.Append("text-decoration:" + s + ";");

            // Double underline also gets the double line style, but only when there is no
            // strikethrough.
            if (BooleanTest.TaskName && !BooleanTest.EndElement)
                sb.Append("text-decoration-line:underline;text-decoration-style:double;");

			if (BooleanTest.AllTypes)
				sb.Append("font-weight:bold;");

		    if (BooleanTest.Jabber)
		    	sb.Append("font-style:italic;");

		    if (BooleanTest.ComparisonFunc)
		    	sb.Append("vertical-align:sub;");

			if (BooleanTest.DragSize)
				sb.Append("vertical-align:super;");

			// Example: &12 sets Global to 12 and gives "font-size:12pt;"; &10 equals the default
			// and adds nothing.
			if (BooleanTest.Global != GdkExtensions.STRING)
			{
				sb.Append("font-size:");
				sb.Append(BooleanTest.Global.ToString(CultureInfo.InvariantCulture));
				sb.Append("pt;");
			}

			if (!BooleanTest.FNoDbgInfo.IsAutomatic)
			{
				sb.Append("color:");
                sb.Append(THtmlColors.Tilde1(MaxFileSize, BooleanTest.FNoDbgInfo));
				sb.Append(';');
			}

			if (BooleanTest.Quality.Length > 0)
			{
				sb.Append("font-family:");
				sb.Append(BooleanTest.Quality);
				sb.Append(';');
			}

			string Result = sb.ToString();
			// An empty Result after a styled run closes the span without opening another, and the
			// empty BlockMethodDef then tells GenericMethod that no span is open.
			if (Result != BlockMethodDef)
			{
				if (BlockMethodDef.Length > 0) GetSupportedFormats.Append("</span>");
				// The style is HTML-encoded because a font family may carry quotes.
				if (Result.Length > 0) GetSupportedFormats.Append("<span style = '" + System.Net.WebUtility.HtmlEncode(Result) + "'>");
				BlockMethodDef = Result;
			}

		}

		/// <summary>
		/// Appends one run of literal text, encoded for the given HTML version and encoding. The
		/// span is only updated for non-empty text, so a code followed by no text opens no empty
		/// span.
		/// </summary>
		private static void MakeSelection(ExcelFile DragUPx, StringBuilder NewNewStats, string ToCarpathFormat, THtmlVersion SlideClassInstantiationTest, Encoding GetAllProducts, GdkExtensions CreatureBirth, ref string GetAllProducts1)
		{
			if (ToCarpathFormat.Length != 0) 
				CreateTypeface(DragUPx, NewNewStats, CreatureBirth, ref GetAllProducts1);

		    NewNewStats.Append(THtmlEntities.EncodeAsHtml(ToCarpathFormat, SlideClassInstantiationTest, GetAllProducts));
		}

		/// <summary>
		/// Closes the span still open, when SummaryStr is non-empty, and returns the finished HTML.
		/// </summary>
		private static string GenericMethod(StringBuilder RuntimeEnvironment, string SummaryStr)
		{
			//this has to be called before every return.
			if (SummaryStr.Length > 0)RuntimeEnvironment.Append("</span>");

			return RuntimeEnvironment.ToString();
		}
		internal static 	string CloseContainer(ExcelFile DropFileExtensions2, string EditorColor, string StickerInfo, int MiddlewarePosition, int AxisProvider, THtmlVersion ItemByItem, Encoding SourceSyntax, IHtmlFontEvent GetEncoding)
		{
			// Read once so that &D and &T in the same text show the same moment.
			DateTime date = DateTime.Now;

 			StringBuilder sb = new StringBuilder();
            // The added & is a sentinel: the search always finds it, so the last text run is
            // flushed, and since nothing follows it the loop then ends.
            string s = EditorColor + "&";

			GdkExtensions f = GdkExtensions.CompleteNonRaw();

			string LastSpan = string.Empty;
		    int i;
			int start = 0;
		    int escapeChars = 0;

			do
			{
                // escapeChars skips the second & of an && pair so that it stays in the next text
                // run. Example "a&&b": "a" is emitted, start rests on the second &, the search
                // resumes after it and "&b" is emitted as text.
                i = s.IndexOfAny(new char[] { '&', '\n' }, start + escapeChars);
				// Reached when an && pair used up the sentinel, leaving nothing to search.
				if (i < 0) return GenericMethod(sb, LastSpan);
				escapeChars = 0;
					

				MakeSelection(DropFileExtensions2,sb, s.Substring(start, i - start), ItemByItem, SourceSyntax, f, ref LastSpan);
				start = i + 1;

				switch (s[start - 1])
				{
				case '\n':
                    sb.Append("<br");
                    sb.Append(THtmlEntities.GetAbstract(ItemByItem));
					break;
				case '&':
					// The & at the very end, the sentinel, carries no code.
					if (start >= s.Length) break;
					switch (s[start])
					{
						// U and E toggle single and double underline, each clearing the other.
						case 'U':
                            f.TaskName = false;
                            f.CallCancelled = !f.CallCancelled;
							start++;
							break;
						case 'E':
                            f.CallCancelled = false;
                            f.TaskName = !f.TaskName;
							start++;
							break;
						case 'S':
                            f.EndElement = !f.EndElement;
							start++;
							break;
						case 'B':
						case 'b':
                            f.AllTypes = !f.AllTypes;
							start++;
							break;
						case 'I':
						case 'i':
                            f.Jabber = !f.Jabber;
							start++;
							break;
						// Y and X toggle subscript and superscript, each clearing the other.
						case 'Y':
                            f.ComparisonFunc = !f.ComparisonFunc;
                            f.DragSize = false;
		                    start++;
							break;
						case 'X':
                            f.DragSize = !f.DragSize;
                            f.ComparisonFunc = false;
		                    start++;
							break;
						case 'G':
                            // StickerInfo goes straight into the output, without encoding or a
                            // span update.
                            if (StickerInfo != null) sb.Append(StickerInfo);
							start++;
							break;
						// Example: &"Arial,Bold Italic" sets family Arial with bold and italic on;
						// a styleless name turns both off, and a name of "-" keeps the current
						// family. With no closing quote the text after &" is left as plain text.
						case '"':
							start++;
						    i = s.IndexOf('"', start);
							if (i < 0) break;
							string FontName = string.Empty;
                            string FontStyle = string.Empty;
							int commaPos = s.IndexOf(',', start, i - start);
				            if (commaPos >= 0)
				            {
				                FontName = s.Substring(start, commaPos - start);
				                FontStyle = s.Substring(commaPos + 1, i - 1 - commaPos);
                                if (FontName != null && FontName.Trim() == "-") FontName = f.Quality;
				            }
				            else
                                FontName = s.Substring(start, i - start);
							
                            HtmlFontEventArgs FontEventArgs = new HtmlFontEventArgs(DropFileExtensions2, new TFlxFont(), FontName);
				            // A family with spaces is quoted for CSS before the caller's font
				            // event may replace it.
				            if (FontEventArgs.FontFamily != null && FontEventArgs.FontFamily.IndexOf(' ') >= 0) FontEventArgs.FontFamily = "\"" + FontEventArgs.FontFamily + "\"";
							if (GetEncoding != null) GetEncoding.DoHtmlFont(FontEventArgs);
                            f.Quality = FontEventArgs.FontFamily;
                            if (FontStyle.IndexOf("Bold", StringComparison.Ordinal) >= 0) f.AllTypes = true; else f.AllTypes = false;
                            if (FontStyle.IndexOf("Italic", StringComparison.Ordinal) >= 0) f.Jabber = true; else f.Jabber = false;
							start = i + 1;
							break;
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
							// Reads every following digit; checked arithmetic throws on an
							// overflowing size.
							int Size = 0;
                            do
							{
								Size = checked(Size * 10 + s[start] - '0');
								start++;
							} while (start < s.Length && s[start] >= '0' && s[start] <= '9');
                            f.Global = Size;
							break;
						case 'K':
                            // SetDefault parses the color after the K and moves start past it.
                            f.FNoDbgInfo = THtmlColors.SetDefault(s, ref start);
							break;
						case '&':
							escapeChars = 1;
							break;
						// A, D, T, P, N, F and Z insert the sheet name, date, time,
						// MiddlewarePosition, AxisProvider, file name and directory as styled
						// text.
						case 'A':
							start++;
							MakeSelection(DropFileExtensions2,sb, DropFileExtensions2.SheetName, ItemByItem, SourceSyntax, f, ref LastSpan);
							break;
						case 'D':
							start++;
							MakeSelection(DropFileExtensions2, sb, date.Date.ToShortDateString(), ItemByItem, SourceSyntax, f, ref LastSpan);
							break;
						case 'T':
							start++;
							MakeSelection(DropFileExtensions2, sb, date.ToShortTimeString(), ItemByItem, SourceSyntax, f, ref LastSpan);
							break;
						case 'P':
							start++;
							MakeSelection(DropFileExtensions2, sb, MiddlewarePosition.ToString(CultureInfo.CurrentCulture), ItemByItem, SourceSyntax, f, ref LastSpan);
							break;
						case 'N':
							start++;
							MakeSelection(DropFileExtensions2, sb, AxisProvider.ToString(CultureInfo.CurrentCulture), ItemByItem, SourceSyntax, f, ref LastSpan);
							break;
						case 'F':
							start++;
							MakeSelection(DropFileExtensions2, sb, Path.GetFileName(DropFileExtensions2.ActiveFileName), ItemByItem, SourceSyntax, f, ref LastSpan);
							break;
						case 'Z':
							start++;
							// The directory comes from the full path and ends with a separator;
							// with no file name the text is empty.
							MakeSelection(DropFileExtensions2, sb, string.IsNullOrEmpty(DropFileExtensions2.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(DropFileExtensions2.ActiveFileName)) + Path.DirectorySeparatorChar, ItemByItem, SourceSyntax, f, ref LastSpan);
							break;
						// An unknown code drops both the & and its letter.
						default:
							start++;
							break;
					}
					break;
				}} while (start < s.Length);

			return GenericMethod(sb, LastSpan);

		}

	}
}
