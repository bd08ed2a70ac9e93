using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;


#nullable disable
namespace FlexCel.Core;

public sealed partial class TRichString
{
	#region From HTML
	/// <summary>
	/// Creates a rich string from HTML text. The tags b/strong, i/em, u, s/strike/del, sub, sup, font (color, face
	/// and size) and the style attribute of any tag (font-weight, font-style, text-decoration, vertical-align,
	/// color, font-family and font-size) change the font of the text inside them, starting from the font of
	/// <paramref name="aFormat"/>; br starts a new line and p/div start a new paragraph. Entities are decoded,
	/// runs of white space show as one space as a browser shows them, and other tags are skipped.
	/// </summary>
	/// <param name="htmlString">HTML text.</param>
	/// <param name="aFormat">Format of the cell: its font is the font of the text outside any tag. When null, the
	/// default format of <paramref name="aWorkbook"/> is used.</param>
	/// <param name="aWorkbook">Workbook of the cell; can be null when aFormat is given.</param>
	public static TRichString FromHtml(string htmlString, TFlxFormat aFormat, ExcelFile aWorkbook)
	{
		return FromHtml(htmlString, aFormat, aWorkbook, false);
	}

	private static TRichString FromHtml(string htmlString, TFlxFormat aFormat, ExcelFile aWorkbook, bool fromVml)
	{
		TFlxFont BaseFont = aFormat != null && aFormat.Font != null ? aFormat.Font
			: aWorkbook != null ? aWorkbook.GetDefaultFormat.Font : new TFlxFont();
		if (string.IsNullOrEmpty(htmlString)) return new TRichString(String.Empty);

		THtmlRichStringBuilder Builder = new THtmlRichStringBuilder(BaseFont);
		Builder.SizeInTwips = fromVml;
		int Pos = 0;
		while (Pos < htmlString.Length)
		{
			if (IsTagStart(htmlString, Pos))
			{
				if (string.CompareOrdinal(htmlString, Pos, "<!--", 0, 4) == 0)
				{
					int EndComment = htmlString.IndexOf("-->", Pos + 4, StringComparison.Ordinal);
					Pos = EndComment < 0 ? htmlString.Length : EndComment + 3;
					continue;
				}

				int EndTag = htmlString.IndexOf('>', Pos + 1);
				if (EndTag >= 0)
				{
					Builder.Tag(htmlString.Substring(Pos + 1, EndTag - Pos - 1));
					Pos = EndTag + 1;
					continue;
				}
			}

			int Next = htmlString.IndexOf('<', Pos + 1);
			while (Next >= 0 && !IsTagStart(htmlString, Next)) Next = htmlString.IndexOf('<', Next + 1);
			if (Next < 0) Next = htmlString.Length;
			Builder.Text(htmlString.Substring(Pos, Next - Pos));
			Pos = Next;
		}

		return Builder.ToRichString();
	}

	/// <summary>
	/// Sets this string to the text and fonts of HTML text, as <see cref="FromHtml"/> reads it; the reader of the
	/// text boxes of comments and shapes (VML) fills a new string this way, with fromVml true: VML gives a font's size
	/// in twentieths of a point, where HTML gives 1 to 7.
	/// </summary>
	internal void GetChar(string htmlString, TFlxFormat aFormat, ExcelFile aWorkbook, bool fromVml)
	{
		TRichString Result = FromHtml(htmlString, aFormat, aWorkbook, fromVml);
		FValue = Result.FValue;
		FRTFRuns = Result.FRTFRuns;
		FFonts = Result.FFonts;
	}

	/// <summary>
	/// A '&lt;' opens a tag only when a letter, '/' or '!' follows it, as in "a &lt; b" it is text.
	/// </summary>
	private static bool IsTagStart(string s, int pos)
	{
		if (s[pos] != '<' || pos + 1 >= s.Length) return false;
		char c = s[pos + 1];
		return char.IsLetter(c) || c == '/' || c == '!';
	}

	/// <summary>
	/// Collects the text and the fonts of an HTML string while <see cref="FromHtml"/> reads it.
	/// </summary>
	private sealed class THtmlRichStringBuilder
	{
		private readonly StringBuilder FText = new StringBuilder();
		private readonly List<TRTFRun> FRuns = new List<TRTFRun>();
		private readonly List<TFlxFont> FFontList = new List<TFlxFont>();
		private readonly Stack<KeyValuePair<string, TFlxFont>> FOpenTags = new Stack<KeyValuePair<string, TFlxFont>>();
		private readonly TFlxFont FBaseFont;
		private TFlxFont FCurrent;
		private TFlxFont FLastWritten;
		private bool FNewParagraph;
		internal bool SizeInTwips;

		private static readonly string[] VoidTags = { "br", "img", "hr", "meta", "link", "input", "col", "area", "base", "wbr" };

		internal THtmlRichStringBuilder(TFlxFont aBaseFont)
		{
			FBaseFont = aBaseFont;
			FCurrent = (TFlxFont)aBaseFont.Clone();
			FLastWritten = aBaseFont;
		}

		#region Text
		internal void Text(string html)
		{
			StringBuilder Collapsed = new StringBuilder(html.Length);
			foreach (char c in html)
			{
				if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
				{
					if (Collapsed.Length > 0 ? Collapsed[Collapsed.Length - 1] == ' ' : AtLineStart()) continue;
					Collapsed.Append(' ');
				}
				else Collapsed.Append(c);
			}

			string Decoded = WebUtility.HtmlDecode(Collapsed.ToString());
			if (Decoded.Length == 0) return;
			if (FNewParagraph)
			{
				FNewParagraph = false;
				if (FText.Length > 0) Append("\n");
				Decoded = Decoded.TrimStart(' ');
				if (Decoded.Length == 0) return;
			}
			Append(Decoded);
		}

		private bool AtLineStart()
		{
			return FNewParagraph || FText.Length == 0 || FText[FText.Length - 1] == '\n' || FText[FText.Length - 1] == ' ';
		}

		private void Append(string s)
		{
			if (!FCurrent.Equals(FLastWritten))
			{
				int Index = FFontList.FindIndex(f => f.Equals(FCurrent));
				if (Index < 0)
				{
					Index = FFontList.Count;
					FFontList.Add((TFlxFont)FCurrent.Clone());
				}
				FRuns.Add(new TRTFRun(FText.Length, Index));
				FLastWritten = FFontList[Index];
			}
			FText.Append(s);
		}
		#endregion

		#region Tags
		internal void Tag(string tag)
		{
			string t = tag.Trim();
			bool Closing = t.StartsWith("/", StringComparison.Ordinal);
			if (Closing) t = t.Substring(1).TrimStart();
			bool SelfClosing = t.EndsWith("/", StringComparison.Ordinal);
			if (SelfClosing) t = t.Substring(0, t.Length - 1);

			int NameEnd = 0;
			while (NameEnd < t.Length && !char.IsWhiteSpace(t[NameEnd])) NameEnd++;
			string Name = t.Substring(0, NameEnd).ToLowerInvariant();
			if (Name.Length == 0 || Name[0] == '!' || Name[0] == '?') return;

			if (Closing)
			{
				Close(Name);
				return;
			}

			if (Name == "br")
			{
				Append("\n");
				FNewParagraph = false;
				return;
			}

			if (Name == "p" || Name == "div") FNewParagraph = true;
			if (Array.IndexOf(VoidTags, Name) >= 0) return;

			TFlxFont Before = (TFlxFont)FCurrent.Clone();
			Dictionary<string, string> Attributes = ReadAttributes(t.Substring(NameEnd));
			ApplyTag(Name, Attributes);
			string Style;
			if (Attributes.TryGetValue("style", out Style)) ApplyStyle(Style);

			if (SelfClosing) FCurrent = Before;
			else FOpenTags.Push(new KeyValuePair<string, TFlxFont>(Name, Before));
		}

		/// <summary>
		/// Closes the innermost open tag of this name and the ones opened inside it; a closing tag that matches
		/// no open tag is skipped.
		/// </summary>
		private void Close(string name)
		{
			if (name == "p" || name == "div") FNewParagraph = true;
			bool Found = false;
			foreach (KeyValuePair<string, TFlxFont> open in FOpenTags)
			{
				if (open.Key == name) { Found = true; break; }
			}
			if (!Found) return;

			while (FOpenTags.Count > 0)
			{
				KeyValuePair<string, TFlxFont> open = FOpenTags.Pop();
				FCurrent = open.Value;
				if (open.Key == name) return;
			}
		}

		private void ApplyTag(string name, Dictionary<string, string> attributes)
		{
			switch (name)
			{
				case "b":
				case "strong":
					FCurrent.Style |= TFlxFontStyles.Bold;
					break;
				case "i":
				case "em":
					FCurrent.Style |= TFlxFontStyles.Italic;
					break;
				case "u":
					FCurrent.Underline = TFlxUnderline.Single;
					break;
				case "s":
				case "strike":
				case "del":
					FCurrent.Style |= TFlxFontStyles.StrikeOut;
					break;
				case "sub":
					FCurrent.Style = (FCurrent.Style & ~TFlxFontStyles.Superscript) | TFlxFontStyles.Subscript;
					break;
				case "sup":
					FCurrent.Style = (FCurrent.Style & ~TFlxFontStyles.Subscript) | TFlxFontStyles.Superscript;
					break;
				case "font":
					string Value;
					if (attributes.TryGetValue("color", out Value)) SetColor(Value);
					if (attributes.TryGetValue("face", out Value)) SetFamily(Value);
					if (attributes.TryGetValue("size", out Value)) SetHtmlSize(Value);
					break;
			}
		}

		/// <summary>
		/// The attributes of a tag, by lowercase name; values may be in double quotes, single quotes or none.
		/// </summary>
		private static Dictionary<string, string> ReadAttributes(string s)
		{
			Dictionary<string, string> Result = new Dictionary<string, string>();
			int i = 0;
			while (i < s.Length)
			{
				while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
				int NameStart = i;
				while (i < s.Length && s[i] != '=' && !char.IsWhiteSpace(s[i])) i++;
				string Name = s.Substring(NameStart, i - NameStart).ToLowerInvariant();
				while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
				string Value = string.Empty;
				if (i < s.Length && s[i] == '=')
				{
					i++;
					while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
					if (i < s.Length && (s[i] == '"' || s[i] == '\''))
					{
						char Quote = s[i];
						int End = s.IndexOf(Quote, i + 1);
						if (End < 0) End = s.Length;
						Value = s.Substring(i + 1, End - i - 1);
						i = End + 1;
					}
					else
					{
						int ValueStart = i;
						while (i < s.Length && !char.IsWhiteSpace(s[i])) i++;
						Value = s.Substring(ValueStart, i - ValueStart);
					}
				}
				if (Name.Length > 0) Result[Name] = WebUtility.HtmlDecode(Value);
				else i++;
			}
			return Result;
		}
		#endregion

		#region Styles
		private void ApplyStyle(string style)
		{
			foreach (string Declaration in style.Split(';'))
			{
				int Colon = Declaration.IndexOf(':');
				if (Colon < 0) continue;
				string Property = Declaration.Substring(0, Colon).Trim().ToLowerInvariant();
				string Value = Declaration.Substring(Colon + 1).Trim();
				string LowValue = Value.ToLowerInvariant();
				switch (Property)
				{
					case "font-weight":
						int Weight;
						bool Bold = LowValue == "bold" || LowValue == "bolder"
							|| (int.TryParse(LowValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out Weight) && Weight >= 600);
						FCurrent.Style = Bold ? FCurrent.Style | TFlxFontStyles.Bold : FCurrent.Style & ~TFlxFontStyles.Bold;
						break;
					case "font-style":
						bool Italic = LowValue == "italic" || LowValue == "oblique";
						FCurrent.Style = Italic ? FCurrent.Style | TFlxFontStyles.Italic : FCurrent.Style & ~TFlxFontStyles.Italic;
						break;
					case "text-decoration":
					case "text-decoration-line":
						if (LowValue.IndexOf("none", StringComparison.Ordinal) >= 0)
						{
							FCurrent.Underline = TFlxUnderline.None;
							FCurrent.Style &= ~TFlxFontStyles.StrikeOut;
						}
						if (LowValue.IndexOf("underline", StringComparison.Ordinal) >= 0) FCurrent.Underline = TFlxUnderline.Single;
						if (LowValue.IndexOf("line-through", StringComparison.Ordinal) >= 0) FCurrent.Style |= TFlxFontStyles.StrikeOut;
						break;
					case "vertical-align":
						if (LowValue == "super") ApplyTag("sup", null);
						else if (LowValue == "sub") ApplyTag("sub", null);
						else if (LowValue == "baseline") FCurrent.Style &= ~(TFlxFontStyles.Subscript | TFlxFontStyles.Superscript);
						break;
					case "color":
						SetColor(Value);
						break;
					case "font-family":
						SetFamily(Value);
						break;
					case "font-size":
						SetCssSize(LowValue);
						break;
				}
			}
		}

		private void SetColor(string value)
		{
			try
			{
				System.Drawing.Color c = System.Drawing.ColorTranslator.FromHtml(value.Trim());
				if (c.IsEmpty) return;
				FCurrent.Color = TExcelColor.FromArgb(c.R, c.G, c.B);
			}
			catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
			{
				// A color that isn't one (as "color: inherit") leaves the color as it was.
			}
		}

		/// <summary>
		/// The first family of a list ("Arial, sans-serif" gives Arial), without quotes.
		/// </summary>
		private void SetFamily(string value)
		{
			string First = value.Split(',')[0].Trim().Trim('"', '\'').Trim();
			if (First.Length > 0) FCurrent.Name = First;
		}

		/// <summary>
		/// The sizes 1 to 7 of the font tag are 7.5, 10, 12, 13.5, 18, 24 and 36 points; +n and -n count from 3.
		/// </summary>
		private void SetHtmlSize(string value)
		{
			string v = value.Trim();
			int Size;
			if (!int.TryParse(v.TrimStart('+', '-'), NumberStyles.Integer, CultureInfo.InvariantCulture, out Size)) return;
			if (SizeInTwips) { FCurrent.Size20 = Size; return; }
			if (v.StartsWith("+", StringComparison.Ordinal)) Size = 3 + Size;
			else if (v.StartsWith("-", StringComparison.Ordinal)) Size = 3 - Size;
			double[] Points = { 7.5, 10, 12, 13.5, 18, 24, 36 };
			Size = Math.Max(1, Math.Min(7, Size));
			FCurrent.Size20 = (int)Math.Round(Points[Size - 1] * 20);
		}

		/// <summary>
		/// A CSS size in pt, px (0.75 pt each), em or % (of the size in effect).
		/// </summary>
		private void SetCssSize(string value)
		{
			double Factor;
			string Number;
			if (value.EndsWith("pt", StringComparison.Ordinal)) { Factor = 20; Number = value.Substring(0, value.Length - 2); }
			else if (value.EndsWith("px", StringComparison.Ordinal)) { Factor = 15; Number = value.Substring(0, value.Length - 2); }
			else if (value.EndsWith("em", StringComparison.Ordinal)) { Factor = FCurrent.Size20; Number = value.Substring(0, value.Length - 2); }
			else if (value.EndsWith("%", StringComparison.Ordinal)) { Factor = FCurrent.Size20 / 100.0; Number = value.Substring(0, value.Length - 1); }
			else return;

			double Size;
			if (!double.TryParse(Number.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out Size) || Size <= 0) return;
			FCurrent.Size20 = (int)Math.Round(Size * Factor);
		}
		#endregion

		internal TRichString ToRichString()
		{
			int Len = FText.Length;
			while (Len > 0 && FText[Len - 1] == ' ') Len--;
			string Value = FText.ToString(0, Len);
			List<TRTFRun> Runs = FRuns.FindAll(r => r.FirstChar < Len);
			if (Runs.Count == 0) return new TRichString(Value);
			return new TRichString(Value, Runs.ToArray(), FFontList.ToArray());
		}
	}
	#endregion
}
