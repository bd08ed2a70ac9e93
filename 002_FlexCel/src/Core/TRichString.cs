using System;
using System.Text;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// A string with formatting runs. Each run says which font of the workbook the text uses from a character on.
/// Rich strings compare by value.
/// </summary>
public sealed partial class TRichString : ICloneable, IComparable
{
	#region Fields
	private string FValue;
	private TRTFRun[] FRTFRuns;
	private TFlxFont[] FFonts; //FFonts[i] is the font that index i had in the font list the runs came from.
	#endregion

	#region Constructors
	/// <summary>
	/// Creates an empty rich string.
	/// </summary>
	public TRichString() : this(String.Empty)
	{
	}

	/// <summary>
	/// Creates a rich string with no formatting. A null text gives an empty string.
	/// </summary>
	public TRichString(string aValue)
	{
		FValue = aValue ?? String.Empty;
		FRTFRuns = new TRTFRun[0];
		FFonts = new TFlxFont[0];
	}

	/// <summary>
	/// Creates a rich string whose runs point to the fonts of a font list, such as the fonts of a workbook. The
	/// fonts are copied, so the string keeps them even if the list changes. Runs that start at or after the end of
	/// the text are dropped and the rest are sorted by their first character.
	/// </summary>
	public TRichString(string aValue, TRTFRun[] aRTFRuns, IFlexCelFontList aFontList) : this(aValue, aRTFRuns, aFontList, true)
	{
	}

	/// <summary>
	/// Creates a rich string from runs collected in a list, whose fonts are those of a font list. The same as the
	/// constructor that takes an array.
	/// </summary>
	public TRichString(string aValue, System.Collections.Generic.List<TRTFRun> aRTFRuns, IFlexCelFontList aFontList) : this(aValue, aRTFRuns == null ? null : aRTFRuns.ToArray(), aFontList, true)
	{
	}

	/// <summary>
	/// Creates a rich string whose runs point to the fonts of a font list. The fonts are copied. With aCheckRuns
	/// true, runs that start at or after the end of the text are dropped and the rest sorted; with false the runs
	/// are kept as given.
	/// </summary>
	public TRichString(string aValue, TRTFRun[] aRTFRuns, IFlexCelFontList aFontList, bool aCheckRuns)
	{
		FValue = aValue ?? String.Empty;
		FRTFRuns = aCheckRuns ? CleanRuns(aRTFRuns, FValue.Length) : (aRTFRuns == null ? new TRTFRun[0] : (TRTFRun[])aRTFRuns.Clone());
		FFonts = CopyFonts(FRTFRuns, aFontList == null ? null : (Func<int, TFlxFont>)aFontList.GetFont);
	}

	/// <summary>
	/// Creates a rich string with aValue as text and the formatting that aSource has from character aStart on. It is
	/// used to cut a part of a rich string whose text was taken with Substring(aStart, ...).
	/// </summary>
	public TRichString(string aValue, TRichString aSource, int aStart)
	{
		FValue = aValue ?? String.Empty;
		if (aSource == null || aSource.FRTFRuns.Length == 0 || FValue.Length == 0)
		{
			FRTFRuns = new TRTFRun[0];
			FFonts = new TFlxFont[0];
			return;
		}
		FRTFRuns = ShiftRuns(aSource.FRTFRuns, aStart, FValue.Length);
		FFonts = aSource.FFonts;
	}

	/// <summary>
	/// Creates a rich string whose runs point to the fonts of the array aFonts: a run with FontIndex i uses
	/// aFonts[i]. The array is kept, not copied. Runs that start at or after the end of the text are dropped and the
	/// rest sorted, as in the constructor that takes a font list.
	/// </summary>
	public TRichString(string aValue, TRTFRun[] aRTFRuns, TFlxFont[] aFonts)
	{
		FValue = aValue ?? String.Empty;
		FRTFRuns = CleanRuns(aRTFRuns, FValue.Length);
		FFonts = aFonts ?? new TFlxFont[0];
	}

	private static TRTFRun[] CleanRuns(TRTFRun[] runs, int len)
	{
		if (runs == null || runs.Length == 0) return new TRTFRun[0];
		int n = 0;
		TRTFRun[] Result = new TRTFRun[runs.Length];
		foreach (TRTFRun r in runs)
		{
			if (r.FirstChar < 0 || r.FirstChar >= len) continue;
			Result[n] = r;
			n++;
		}
		Array.Resize(ref Result, n);
		Array.Sort(Result, (a, b) => a.FirstChar.CompareTo(b.FirstChar));
		return Result;
	}

	private static TFlxFont[] CopyFonts(TRTFRun[] runs, Func<int, TFlxFont> getFont)
	{
		int max = 0;
		foreach (TRTFRun r in runs) max = Math.Max(max, r.FontIndex + 1);
		TFlxFont[] Result = new TFlxFont[max];
		if (getFont == null) return Result;
		foreach (TRTFRun r in runs)
		{
			if (r.FontIndex < 0 || Result[r.FontIndex] != null) continue;
			TFlxFont f = getFont(r.FontIndex);
			Result[r.FontIndex] = f == null ? null : (TFlxFont)f.Clone();
		}
		return Result;
	}

	/// <summary>
	/// The runs in effect in [start, start + length), moved so that start becomes 0. The run in effect at start
	/// becomes a run at 0.
	/// </summary>
	private static TRTFRun[] ShiftRuns(TRTFRun[] runs, int start, int length)
	{
		var Result = new System.Collections.Generic.List<TRTFRun>();
		int lastBefore = -1;
		for (int i = 0; i < runs.Length; i++)
		{
			if (runs[i].FirstChar <= start) lastBefore = i;
			else if (runs[i].FirstChar < start + length) Result.Add(new TRTFRun(runs[i].FirstChar - start, runs[i].FontIndex));
		}
		if (lastBefore >= 0 && length > 0) Result.Insert(0, new TRTFRun(0, runs[lastBefore].FontIndex));
		return Result.ToArray();
	}

	/// <summary>
	/// An empty rich string.
	/// </summary>
	public static readonly TRichString Null = new TRichString();
	#endregion

	#region Properties
	/// <summary>
	/// The text, without formatting. Setting it keeps the runs that still start inside the new text.
	/// </summary>
	public string Value
	{
		get { return FValue; }
		set
		{
			FValue = value ?? String.Empty;
			FRTFRuns = CleanRuns(FRTFRuns, FValue.Length);
		}
	}

	/// <summary>
	/// Length of the text.
	/// </summary>
	public int Length => FValue.Length;

	/// <summary>
	/// Number of formatting runs.
	/// </summary>
	public int RTFRunCount => FRTFRuns.Length;

	/// <summary>
	/// The formatting run at index i.
	/// </summary>
	public TRTFRun RTFRun(int i)
	{
		return FRTFRuns[i];
	}

	/// <summary>
	/// Changes the run at index. The font index of the run points to the font list aFontList, and the font is copied
	/// from there.
	/// </summary>
	public void SetRTFRun(IFlexCelFontList aFontList, int index, TRTFRun aRun)
	{
		TFlxFont f = aFontList.GetFont(aRun.FontIndex);
		FFonts = (TFlxFont[])FFonts.Clone(); //the array may be shared with the strings this one was cut from.
		if (aRun.FontIndex >= FFonts.Length) Array.Resize(ref FFonts, aRun.FontIndex + 1);
		FFonts[aRun.FontIndex] = f == null ? null : (TFlxFont)f.Clone();
		FRTFRuns[index] = aRun;
	}

	/// <summary>
	/// Returns a copy of the font that the runs call fontIndex, or null when the string has no font with that index.
	/// </summary>
	public TFlxFont GetFont(int fontIndex)
	{
		if (fontIndex < 0 || fontIndex >= FFonts.Length || FFonts[fontIndex] == null) return null;
		return (TFlxFont)FFonts[fontIndex].Clone();
	}

	/// <summary>
	/// The font index in effect at the character pos: the one of the last run that starts at or before it, or -1 when
	/// no run does.
	/// </summary>
	public int GetFontForChar(int pos)
	{
		int Result = -1;
		for (int i = 0; i < FRTFRuns.Length && FRTFRuns[i].FirstChar <= pos; i++) Result = FRTFRuns[i].FontIndex;
		return Result;
	}

	/// <summary>
	/// One more than the highest font index that the runs use.
	/// </summary>
	public int MaxFontIndex => FFonts.Length;

	/// <summary>
	/// A copy of the formatting runs.
	/// </summary>
	public TRTFRun[] ToRTFRunArray()
	{
		return (TRTFRun[])FRTFRuns.Clone();
	}

	/// <summary>
	/// The character at index.
	/// </summary>
	public char this[int index] => FValue[index];
	#endregion

	#region Html
	/// <summary>
	/// Returns the text as HTML: each part whose font differs from <paramref name="baseFont"/> (the font of the cell
	/// around it) is wrapped in the tags or CSS span of its font, and the text is encoded for <paramref name="version"/>.
	/// </summary>
	/// <param name="workbook">Workbook of the fonts, which holds their colours.</param>
	/// <param name="baseFont">Font in effect around the text.</param>
	/// <param name="version">Version of HTML written.</param>
	/// <param name="style">Whether fonts are written with tags or with CSS.</param>
	/// <param name="encoding">Encoding of the HTML; characters it can't hold are written as entities.</param>
	/// <param name="htmlFontEvent">Decides the font family written, or null.</param>
	/// <param name="sizeInTwips">True for the text of a VML shape, whose font tags give sizes in twentieths of a point.</param>
	/// <param name="enterStyle">How line breaks are written.</param>
	/// <param name="fontScale">Scale of the font sizes.</param>
	/// <param name="result">Where the HTML is built; it is returned as a string.</param>
	public string IsSymbolFont(ExcelFile workbook, TFlxFont baseFont, THtmlVersion version, THtmlStyle style, Encoding encoding,
		IHtmlFontEvent htmlFontEvent, bool sizeInTwips, TEnterStyle enterStyle, double fontScale, StringBuilder result)
	{
		if (result == null) result = new StringBuilder();
		int start = 0;
		while (start < FValue.Length)
		{
			int end = FValue.Length;
			for (int i = 0; i < FRTFRuns.Length; i++)
			{
				if (FRTFRuns[i].FirstChar > start) { end = Math.Min(end, FRTFRuns[i].FirstChar); break; }
			}

			string text = THtmlEntities.EncodeAsHtml(FValue.Substring(start, end - start), version, encoding, enterStyle);
			int fontIndex = GetFontForChar(start);
			TFlxFont font = fontIndex < 0 || fontIndex >= FFonts.Length ? null : FFonts[fontIndex];
			if (font == null || baseFont == null) result.Append(text);
			else
			{
				StringBuilder closingTags = null;
				result.Append(THtmlTagCreator.CanBuildFrom(workbook, font, baseFont, version, style, ref closingTags, htmlFontEvent, sizeInTwips, true, 1, fontScale));
				result.Append(text);
				result.Append(closingTags.ToString());
			}
			start = end;
		}
		return result.ToString();
	}
	#endregion

	#region String operations
	/// <summary>
	/// Returns part of the rich string, from start to the end, keeping the formatting.
	/// </summary>
	public TRichString Substring(int start)
	{
		return Substring(start, FValue.Length - start);
	}

	/// <summary>
	/// Returns length characters from start, keeping the formatting: the run in effect at start becomes the first
	/// run of the result.
	/// </summary>
	public TRichString Substring(int start, int length)
	{
		string s = FValue.Substring(start, length);
		return new TRichString(s, ShiftRuns(FRTFRuns, start, length), FFonts);
	}

	/// <summary>
	/// Removes the white space at both ends, keeping the formatting of the text left.
	/// </summary>
	public TRichString Trim()
	{
		return Trim((char[])null);
	}

	/// <summary>
	/// Removes the given characters (white space when none are given) at both ends, keeping the formatting.
	/// </summary>
	public TRichString Trim(params char[] trimChars)
	{
		string t = (trimChars == null || trimChars.Length == 0) ? FValue.TrimStart() : FValue.TrimStart(trimChars);
		int start = FValue.Length - t.Length;
		t = (trimChars == null || trimChars.Length == 0) ? t.TrimEnd() : t.TrimEnd(trimChars);
		return Substring(start, t.Length);
	}

	/// <summary>
	/// Removes the white space at the end, keeping the formatting.
	/// </summary>
	public TRichString RightTrim()
	{
		return Substring(0, FValue.TrimEnd().Length);
	}

	/// <summary>
	/// Replaces every occurrence of oldValue with newValue. The replaced text takes the format of the first
	/// character it replaces, and the runs after it move with the text.
	/// </summary>
	public TRichString Replace(string oldValue, string newValue)
	{
		return Replace(oldValue, newValue, StringComparison.Ordinal);
	}

	/// <summary>
	/// Replaces every occurrence of oldValue with newValue, comparing with the current culture and
	/// ignoring case when ignoreCase is true. The replaced text keeps the formatting as in <see cref="Replace(string, string)"/>.
	/// </summary>
	public TRichString Replace(string oldValue, string newValue, bool ignoreCase)
	{
		return Replace(oldValue, newValue, ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture);
	}

	private TRichString Replace(string oldValue, string newValue, StringComparison comparison)
	{
		if (String.IsNullOrEmpty(oldValue)) throw new ArgumentException("oldValue can't be empty.", "oldValue");
		if (newValue == null) newValue = String.Empty;
		int pos = FValue.IndexOf(oldValue, comparison);
		if (pos < 0) return this;
		TRichString Result = new TRichString(String.Empty);
		int last = 0;
		while (pos >= 0)
		{
			Result = Result + Substring(last, pos - last) + new TRichString(newValue, this, pos);
			last = pos + oldValue.Length;
			pos = FValue.IndexOf(oldValue, last, comparison);
		}
		return Result + Substring(last);
	}

	/// <summary>
	/// True when the text is empty.
	/// </summary>
	public bool IsEmpty => FValue.Length == 0;

	/// <summary>
	/// Joins two rich strings. The runs of the second one are moved to start after the text of the first. When the
	/// first has runs and the second has none, the second keeps the format in effect at the end of the first.
	/// </summary>
	public static TRichString operator +(TRichString s1, TRichString s2)
	{
		if ((object)s1 == null) return s2;
		if ((object)s2 == null) return s1;
		//When both strings give one index different fonts (they come from different font lists), the fonts of the
		//second go after those of the first, so each run keeps its own font.
		int shift = 0;
		for (int i = 0; i < Math.Min(s1.FFonts.Length, s2.FFonts.Length); i++)
		{
			if (s1.FFonts[i] != null && s2.FFonts[i] != null && !s1.FFonts[i].Equals(s2.FFonts[i])) shift = s1.FFonts.Length;
		}
		TRTFRun[] runs = new TRTFRun[s1.FRTFRuns.Length + s2.FRTFRuns.Length];
		Array.Copy(s1.FRTFRuns, runs, s1.FRTFRuns.Length);
		for (int i = 0; i < s2.FRTFRuns.Length; i++)
		{
			runs[s1.FRTFRuns.Length + i] = new TRTFRun(s2.FRTFRuns[i].FirstChar + s1.FValue.Length, s2.FRTFRuns[i].FontIndex + shift);
		}
		TFlxFont[] fonts = new TFlxFont[Math.Max(s1.FFonts.Length, s2.FFonts.Length + shift)];
		for (int i = 0; i < fonts.Length; i++)
		{
			fonts[i] = i >= shift && i - shift < s2.FFonts.Length && s2.FFonts[i - shift] != null ? s2.FFonts[i - shift] : (i < s1.FFonts.Length ? s1.FFonts[i] : null);
		}
		return new TRichString(s1.FValue + s2.FValue, CleanRuns(runs, s1.FValue.Length + s2.FValue.Length), fonts);
	}

	/// <summary>
	/// A string converts to a rich string with no formatting.
	/// </summary>
	public static implicit operator TRichString(string s)
	{
		return s == null ? null : new TRichString(s);
	}

	/// <summary>
	/// A rich string converts to its text. Null gives null.
	/// </summary>
	public static explicit operator string(TRichString s)
	{
		return (object)s == null ? null : s.FValue;
	}

	/// <summary>
	/// Returns the text.
	/// </summary>
	public override string ToString()
	{
		return FValue;
	}

	/// <summary>
	/// Returns the text. The text doesn't depend on a culture, so the provider is not used.
	/// </summary>
	public string ToString(IFormatProvider provider)
	{
		return FValue;
	}
	#endregion

	#region Copy and compare
	/// <summary>
	/// Returns a copy.
	/// </summary>
	public object Clone()
	{
		return new TRichString(FValue, (TRTFRun[])FRTFRuns.Clone(), FFonts);
	}

	/// <summary>
	/// True when both strings have the same text and runs. Two nulls are equal.
	/// </summary>
	public static bool operator ==(TRichString s1, TRichString s2)
	{
		if (object.ReferenceEquals(s1, s2)) return true;
		if ((object)s1 == null || (object)s2 == null) return false;
		if (s1.FValue != s2.FValue || s1.FRTFRuns.Length != s2.FRTFRuns.Length) return false;
		for (int i = 0; i < s1.FRTFRuns.Length; i++)
		{
			if (s1.FRTFRuns[i] != s2.FRTFRuns[i]) return false;
		}
		return true;
	}

	/// <summary>
	/// True when the strings differ in text or runs.
	/// </summary>
	public static bool operator !=(TRichString s1, TRichString s2)
	{
		return !(s1 == s2);
	}

	/// <summary>
	/// True when obj is an equal rich string.
	/// </summary>
	public override bool Equals(object obj)
	{
		return this == (obj as TRichString);
	}

	/// <summary>
	/// Hash of the text.
	/// </summary>
	public override int GetHashCode()
	{
		return FValue.GetHashCode();
	}

	/// <summary>
	/// Compares the texts, ordinal and case sensitive. Any object that is not a rich string compares by its text.
	/// </summary>
	public int CompareTo(object obj)
	{
		if (obj == null) return 1;
		TRichString rs = obj as TRichString;
		return String.CompareOrdinal(FValue, rs != null ? rs.FValue : obj.ToString());
	}
	#endregion

	#region Other names
	/// <summary>Same as <see cref="ToString"/>.</summary>
	public string DetachDragDrop() { return ToString(); }
	/// <summary>Same as <see cref="ToString"/>.</summary>
	public string AuthCodePrompt() { return ToString(); }
	/// <summary>Same as <see cref="ToString"/>.</summary>
	public string Randomize() { return ToString(); }
	/// <summary>Same as <see cref="ToString"/>.</summary>
	public string NewString() { return ToString(); }
	/// <summary>Same as <see cref="ToString"/>.</summary>
	public string TestOneTwo() { return ToString(); }
	/// <summary>Same as <see cref="ToString"/>.</summary>
	public string LastSearch2() { return ToString(); }
	/// <summary>Same as <see cref="ToRTFRunArray"/>.</summary>
	public TRTFRun[] ExistsById() { return ToRTFRunArray(); }
	/// <summary>Same as <see cref="ToRTFRunArray"/>.</summary>
	public TRTFRun[] EndPutBlock() { return ToRTFRunArray(); }
	/// <summary>Same as <see cref="ToRTFRunArray"/>.</summary>
	public TRTFRun[] DeleteById() { return ToRTFRunArray(); }
	/// <summary>Same as <see cref="Trim(char[])"/>.</summary>
	public TRichString DeleteFile(params char[] trimChars) { return Trim(trimChars); }
	#endregion
}
