/*
 * Turns Excel header and footer text into HTML, and measures and stores that text as encoded
 * bytes. TestUpdateAll scans the text for '&' codes and line breaks, and each code changes one
 * MessageHeader font state. Each literal run goes through UsesVariable, which calls LiftExpression
 * to close and reopen a styled span only when the CSS built from that state changes, and then
 * appends the HTML-encoded run. MakeSafeValue closes the last open span. GetActiveFrame and
 * AnalyzeCtor share the 255-character limit and the ESConsts encoding; the first sizes the data
 * and the second writes it.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;

using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;

#pragma warning disable 1591		// self explanatory methods. Does not need doc.

namespace FlexCel.XlsAdapter
{
    #region FormattedTextBox
    internal partial class ArraySeq_byte: RootModule
	{

		#region HTML
		/// <summary>
		/// Builds CSS for the current state. When that CSS differs from the style of the span now
		/// open (held in rP1, empty when none), it closes that span and opens a new one. Equal
		/// styles leave the output alone, so adjacent runs in the same format share one span.
		/// </summary>
		private static void LiftExpression(ExcelFile ThisDirect, StringBuilder epA1, MessageHeader FStartIndex, ref string rP1) 
		{
			StringBuilder FinalContent = new StringBuilder();

			//the order here is important: firefox wont work same color underline & over lines.
			string FText = String.Empty;
			// Single and double underline both start with a plain underline, so with strikethrough
			// added both land in one text-decoration value; e.g. &E&S gives
			// 'text-decoration:underline; line-through;'.
			if (FStartIndex.BlobIndex || FStartIndex.QueryFailure) FText += "underline;"; //Under & Double
			if (FStartIndex.AllowableChars) FText += " line-through"; //Strikethrough.
			if (FText.Length > 0) FinalContent.Append("text-decoration:" + FText + ";");

			// The double style is requested only without strikethrough, since
			// text-decoration-style would also make the line-through double.
			if (FStartIndex.QueryFailure && !FStartIndex.AllowableChars) FinalContent.Append("text-decoration-line:underline;text-decoration-style:double;");

			if (FStartIndex.VS2010Project) FinalContent.Append("font-weight:bold;");
			if (FStartIndex.VS2010Solution) FinalContent.Append("font-style:italic;");

			if (FStartIndex.Visuals) FinalContent.Append("vertical-align:sub;");
			if (FStartIndex.Uimanager) FinalContent.Append("vertical-align:super;");

			// The default size of 10 points is left out, so text at the default size gets no
			// font-size.
			if (FStartIndex.Pseudo != MessageHeader.ThisProxy) FinalContent.Append("font-size:" + FStartIndex.Pseudo.ToString(CultureInfo.InvariantCulture) + "pt;");

			if (FStartIndex.GradientOutput.IsAutomatic == false)
			{
				FinalContent.Append("color:");
				FinalContent.Append(THtmlColors.ConvertField(ThisDirect , FStartIndex.GradientOutput));
				FinalContent.Append(';');
			}

			if (FStartIndex.DetailKey.Length > 0)
			{
				FinalContent.Append("font-family:");
				FinalContent.Append(FStartIndex.DetailKey);
				FinalContent.Append(';');
			}

			string NewStyle = FinalContent.ToString();
			if (NewStyle != rP1)
			{
				// An empty rP1 means no span is open, so there is nothing to close.
				if (rP1.Length > 0) epA1.Append("</span>");
				if (NewStyle.Length > 0) 
				{
					epA1.Append("<span style = '");
					epA1.Append(EncodeStyleAttribute(NewStyle));
					epA1.Append("'>");
				}
				rP1 = NewStyle;
			}
		}

		/// <summary>
		/// Escapes the characters that could end the single-quoted style attribute or start markup.
		/// Font names can carry double quotes added by TestUpdateAll, and the names themselves may
		/// hold apostrophes or angle brackets.
		/// </summary>
		private static string EncodeStyleAttribute(string Style)
		{
			StringBuilder Result = new StringBuilder(Style.Length);
			foreach (char c in Style)
			{
				switch (c)
				{
					case '&': Result.Append("&amp;"); break;
					case '<': Result.Append("&lt;"); break;
					case '>': Result.Append("&gt;"); break;
					case '\'': Result.Append("&#39;"); break;
					case '"': Result.Append("&quot;"); break;
					default: Result.Append(c); break;
				}
			}
			return Result.ToString();
		}

		private static void UsesVariable(ExcelFile TChain, StringBuilder GatewayAddress, string ParentObject, THtmlVersion EmsField, Encoding Number, MessageHeader GidList, ref string UseTransaction) 
		{
			// Empty runs skip the style step, so a code that only toggles formatting opens no
			// empty span.
			if (ParentObject.Length != 0)
				LiftExpression(TChain, GatewayAddress, GidList, ref UseTransaction);

			GatewayAddress.Append(THtmlEntities.EncodeAsHtml(ParentObject, EmsField, Number));
		}

		private static string MakeSafeValue(StringBuilder AllowEditing, string FormArguments)
		{
			// A non-empty current style means a span is still open, and it must be closed before
			// the HTML is returned.
			if (FormArguments.Length > 0) AllowEditing.Append("</span>");

			return AllowEditing.ToString();
		}

		/// <summary>
		/// Returns HTML for header or footer text. Decimal replaces each &amp;G image,
		/// PreviousDirtyValue and Available fill &amp;P and &amp;N, and Hangul, when not null, may
		/// rewrite font names.
		/// </summary>
		internal static string TestUpdateAll(ExcelFile Fdisk, string InvalidAddr, string Decimal, int PreviousDirtyValue, int Available, THtmlVersion iHEnabled, Encoding HasMask, IHtmlFontEvent Hangul)
		{
			// Read once, so every &D and &T in the text shows the same moment.
			DateTime Now = DateTime.Now;
			StringBuilder StatusControl = new StringBuilder();

			// The trailing '&' makes the last literal run end at a delimiter, so it is flushed
			// like any other run.
			string formatted = InvalidAddr + "&";
			
			
			MessageHeader ovvRWav = MessageHeader.TestHsla();
			string gH1 = string.Empty;

			int RatingCount = 0;
			
			// Set to 1 after '&&' so the next search starts past the second '&', which then
			// becomes a literal at the start of the next run: 'a&&b' emits 'a' and then '&b'.
			int IsMoveForm=0;
			do
			{
				int Idx = formatted.IndexOfAny(new char[]{'&', '\n'}, RatingCount + IsMoveForm);
				if (Idx < 0) return MakeSafeValue(StatusControl, gH1);
				IsMoveForm = 0;

				UsesVariable(Fdisk, StatusControl, formatted.Substring(RatingCount, Idx - RatingCount), iHEnabled, HasMask, ovvRWav, ref gH1);

				RatingCount = Idx + 1;
				// The delimiter was a line break, which becomes a br tag ended as
				// THtmlEntities.ThenHasSingle gives for the HTML version.
				if (formatted[RatingCount - 1] == '\n')
				{
					StatusControl.Append("<br");
					StatusControl.Append(THtmlEntities.ThenHasSingle(iHEnabled));
				}
				else if (RatingCount < formatted.Length)
				{
					// Each case reads one code after '&' and uses 'continue', which in this
					// do-while jumps to the length test; a code changes only the runs after it.
					switch (formatted[RatingCount])
					{
						// Single and double underline exclude each other, as do subscript and
						// superscript below; setting one clears the other.
						case 'U': ovvRWav.QueryFailure = false; ovvRWav.BlobIndex = !ovvRWav.BlobIndex; RatingCount++; continue; //Underline.
						case 'E': ovvRWav.BlobIndex = false; ovvRWav.QueryFailure = !ovvRWav.QueryFailure; RatingCount++; continue; //Doble Underline
						case 'S': ovvRWav.AllowableChars = !ovvRWav.AllowableChars; RatingCount++; continue; 
						case 'B': case 'b': ovvRWav.VS2010Project = !ovvRWav.VS2010Project; RatingCount++; continue;
						case 'I': case 'i': ovvRWav.VS2010Solution = !ovvRWav.VS2010Solution; RatingCount++; continue;
						case 'Y': ovvRWav.Visuals = !ovvRWav.Visuals; ovvRWav.Uimanager = false; RatingCount++; continue;
						case 'X': ovvRWav.Uimanager = !ovvRWav.Uimanager; ovvRWav.Visuals = false; RatingCount++; continue;
						case 'G': //Image. Can not support.
							if (Decimal != null) StatusControl.Append(Decimal);
							RatingCount++; continue;

						case '"': 
							RatingCount++;
							// An unmatched quote skips only the quote itself, and the rest is read
							// as literal text.
							Idx = formatted.IndexOf('"', RatingCount);
							if (Idx < 0) continue;

							//Font Name and Style
							string FontFamily = string.Empty;
							string ModBuff = string.Empty;
							// Text up to the first comma is the font name and the rest is the
							// style; a name of '-' keeps the current font, e.g. &"-,Bold" only
							// turns bold on.
							int Comma = formatted.IndexOf(',', RatingCount, Idx - RatingCount);
							if (Comma >= 0)
							{
								FontFamily = formatted.Substring(RatingCount, Comma - RatingCount);
								
								ModBuff = formatted.Substring(Comma + 1, Idx - Comma - 1);
								if (FontFamily != null && FontFamily.Trim() == "-") FontFamily = ovvRWav.DetailKey;
							}
							else
							{
								FontFamily = formatted.Substring(RatingCount, Idx - RatingCount);
							}

							HtmlFontEventArgs Evargs = new HtmlFontEventArgs(Fdisk, new TFlxFont(), FontFamily);
							// Names with spaces are quoted for CSS before the event sees them.
							if (Evargs.FontFamily != null && Evargs.FontFamily.IndexOf(' ') >= 0) Evargs.FontFamily = '"' + Evargs.FontFamily + '"';
							if (Hangul != null) Hangul.DoHtmlFont(Evargs);
							ovvRWav.DetailKey = Evargs.FontFamily;

							// The style part fully sets bold and italic, so a font code whose
							// style lacks 'Bold' turns bold off.
							if (ModBuff.IndexOf("Bold", StringComparison.Ordinal) >= 0) ovvRWav.VS2010Project = true;
							else ovvRWav.VS2010Project = false;

							if (ModBuff.IndexOf("Italic", StringComparison.Ordinal) >= 0) ovvRWav.VS2010Solution = true;
							else ovvRWav.VS2010Solution = false;

							RatingCount = Idx + 1;
							continue;

						case '0': case '1': case '2': case '3': case '4':
						case '5': case '6': case '7': case '8': case '9':
							int n = 0;
							do
							{
								// Consecutive digits build a font size in points, e.g. &14 gives
								// 14. checked makes an over-long number throw OverflowException
								// instead of wrapping.
								n = checked(n * 10 + formatted[RatingCount] - 48);
								RatingCount ++;
							}
							while ((RatingCount < formatted.Length) && (formatted[RatingCount] >= '0' && formatted[RatingCount] <= '9'));

							ovvRWav.Pseudo = n;
							continue;
						case 'K': //Color
							// The color parser moves RatingCount past the characters it reads.
							ovvRWav.GradientOutput = THtmlColors.TestStringCtor(formatted, ref RatingCount);
							continue;

						case '&': IsMoveForm = 1; continue;

						// Field codes insert their values as runs styled with the current state.
						case 'A': RatingCount++; UsesVariable(Fdisk, StatusControl, Fdisk.SheetName, iHEnabled, HasMask, ovvRWav, ref gH1); continue;		//Sheet Name
						case 'D': RatingCount++; UsesVariable(Fdisk, StatusControl, Now.Date.ToShortDateString(), iHEnabled, HasMask, ovvRWav, ref gH1); continue; //Date
						case 'T': RatingCount++; UsesVariable(Fdisk, StatusControl, Now.ToShortTimeString(), iHEnabled, HasMask, ovvRWav, ref gH1); continue; //Time
						case 'P': RatingCount++; UsesVariable(Fdisk, StatusControl, PreviousDirtyValue.ToString(CultureInfo.CurrentCulture), iHEnabled, HasMask, ovvRWav, ref gH1); continue;
						case 'N': RatingCount++; UsesVariable(Fdisk, StatusControl, Available.ToString(CultureInfo.CurrentCulture), iHEnabled, HasMask, ovvRWav, ref gH1); continue;

						case 'F': RatingCount++; UsesVariable(Fdisk, StatusControl, Path.GetFileName(Fdisk.ActiveFileName), iHEnabled, HasMask, ovvRWav, ref gH1); continue;
						// The directory comes from the full path with a trailing separator; with
						// no file name it is empty.
						case 'Z': RatingCount++; UsesVariable(Fdisk, StatusControl, string.IsNullOrEmpty(Fdisk.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(Fdisk.ActiveFileName)) + Path.DirectorySeparatorChar, iHEnabled, HasMask, ovvRWav, ref gH1); continue;
					}
					// Unknown codes are dropped along with their letter. A '&' at the very end
					// falls past this branch and ends the loop.
					RatingCount++;
				}
			} while (RatingCount < formatted.Length);

			return MakeSafeValue(StatusControl, gH1);
		}
		#endregion

		#region CtorTest
		/// <summary>
		/// Returns 4 plus the size ESConsts reports for the text, or 4 when the text is null or
		/// empty; texts over 255 characters throw.
		/// </summary>
		internal static int GetActiveFrame(string CompensateId)
		{
			if (CompensateId == null || CompensateId.Length == 0) return 4;
			if (CompensateId.Length > 255) XlsMessages.ThrowException(XlsErr.ErrHeaderFooterStringTooLong, CompensateId, 255);

			ESConsts LoferEnc = new ESConsts(EmailLU.TexCoords, CompensateId, null, false);
			checked {return 4 + LoferEnc.SpreadSregToAX();}
		}

		internal static void AnalyzeCtor(PlainStylizer UiTextLookup, MedianData FullSize, string ObjectPathProject)
		{
			int DClicks = GetActiveFrame(ObjectPathProject);
			// Takes the 4 off again, so DClicks is the size of the encoded text alone.
			if (DClicks > 0) DClicks -= 4;
			checked
			{
				// checked makes values that don't fit in a ushort throw rather than wrap.
				UiTextLookup.InitAttributes((ushort)FullSize, (ushort)DClicks);
			}

			if (ObjectPathProject == null || ObjectPathProject.Length == 0) return;
			if (ObjectPathProject.Length > 255) XlsMessages.ThrowException(XlsErr.ErrHeaderFooterStringTooLong, ObjectPathProject, 255);

			ESConsts ProxyAuth = new ESConsts(EmailLU.TexCoords, ObjectPathProject, null, false);
			// The buffer is sized by the same ESConsts call used in GetActiveFrame, so the size
			// stored above matches the bytes written.
			byte[] TestHeader = new byte[ProxyAuth.SpreadSregToAX()];
			ProxyAuth.EnqueueMessage(TestHeader, 0);

			UiTextLookup.GetLastLine2(TestHeader, TestHeader.Length);
		}

		#endregion
	}

	#endregion

	#region MessageHeader
	/// <summary>
	/// Font state toggled by header and footer codes: BlobIndex single underline, QueryFailure
	/// double underline, AllowableChars strikethrough, VS2010Project bold, VS2010Solution italic,
	/// Visuals subscript, Uimanager superscript, Pseudo size in points, GradientOutput color and
	/// DetailKey font family.
	/// </summary>
	internal struct MessageHeader
	{
		/// <summary>
		/// Default font size in points; LiftExpression writes no font-size while Pseudo holds this
		/// value.
		/// </summary>
		internal const int ThisProxy = 10;
		internal bool BlobIndex;
		internal bool QueryFailure;
		internal bool Visuals;
		internal bool Uimanager;
		internal bool VS2010Solution;
		internal bool VS2010Project;
		internal bool AllowableChars;
		internal int Pseudo;
		internal TExcelColor GradientOutput;
		internal string DetailKey;

		/// <summary>
		/// Creates the default font state.
		/// </summary>
		/// <returns>A new <b>MessageHeader</b> which contains default values.</returns>
		internal static MessageHeader TestHsla()
		{
			MessageHeader Ret;
			Ret.BlobIndex = false;
			Ret.QueryFailure = false;
			Ret.Visuals = false;
			Ret.Uimanager = false;
			Ret.VS2010Solution = false;
			Ret.VS2010Project = false;
			Ret.AllowableChars = false;
			Ret.Pseudo = ThisProxy;
			Ret.GradientOutput = TExcelColor.Automatic;
			Ret.DetailKey = string.Empty;
			return Ret;
		}
	}
	#endregion


}
