using System;
using System.Collections.Generic;
using System.Text;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// What a number format leaves for the renderer to adapt to the width of the cell: the spaces that must be as wide
/// as a given character (the "_x" and "?" of a format) and the character that repeats to fill the cell (the "*x"
/// of a format). Positions are indexes in the formatted text, and the methods that insert or remove text keep them
/// in step.
/// </summary>
public class TAdaptativeFormats
{
	private List<TCharAndPos> FSeparators = new List<TCharAndPos>();

	/// <summary>
	/// Creates an instance with no spaces and no fill character.
	/// </summary>
	public TAdaptativeFormats()
	{
		WildcardPos = -1;
	}

	#region Properties
	/// <summary>
	/// Position of the character that repeats to fill the cell, or -1 when there is none.
	/// </summary>
	public int WildcardPos { get; set; }

	/// <summary>
	/// The spaces that take the width of a character, in increasing position.
	/// </summary>
	public TCharAndPos[] Separators
	{
		get { return FSeparators.ToArray(); }
		set { FSeparators = value == null ? new List<TCharAndPos>() : new List<TCharAndPos>(value); }
	}

	/// <summary>
	/// True when there are no spaces to adapt and no fill character.
	/// </summary>
	public bool IsEmpty => FSeparators.Count == 0 && WildcardPos < 0;
	#endregion

	#region Building
	/// <summary>
	/// Records that the space at resultPos of the formatted text is as wide as the character format[charPos].
	/// </summary>
	public void AddSeparator(string format, int charPos, int resultPos)
	{
		Insert(new TCharAndPos(format[charPos], resultPos));
	}

	/// <summary>
	/// Records that the space at resultPos is as wide as the first character of s.
	/// </summary>
	public void AddSeparator(string s, int resultPos)
	{
		AddSeparator(s, 0, resultPos);
	}

	private void Insert(TCharAndPos sep)
	{
		int i = FSeparators.Count;
		while (i > 0 && FSeparators[i - 1].Pos > sep.Pos) i--;
		FSeparators.Insert(i, sep);
	}

	/// <summary>
	/// A character was inserted at pos of the formatted text: the positions at or after it move one place.
	/// </summary>
	public void LowerCaseTest(int pos)
	{
		for (int i = 0; i < FSeparators.Count; i++)
		{
			if (FSeparators[i].Pos >= pos) FSeparators[i] = new TCharAndPos(FSeparators[i].Char, FSeparators[i].Pos + 1);
		}
		if (WildcardPos >= pos) WildcardPos++;
	}

	/// <summary>
	/// count characters were removed at pos of the formatted text: the positions after them move back, and the
	/// ones inside are dropped.
	/// </summary>
	public void LoadMaps(int pos, int count)
	{
		for (int i = FSeparators.Count - 1; i >= 0; i--)
		{
			int p = FSeparators[i].Pos;
			if (p >= pos + count) FSeparators[i] = new TCharAndPos(FSeparators[i].Char, p - count);
			else if (p >= pos) FSeparators.RemoveAt(i);
		}
		if (WildcardPos >= pos + count) WildcardPos -= count;
		else if (WildcardPos >= pos) WildcardPos = -1;
	}

	/// <summary>
	/// count characters were inserted at pos of the formatted text: the positions at or after it move count places.
	/// </summary>
	public void InsertChars(int pos, int count)
	{
		for (int i = 0; i < count; i++) LowerCaseTest(pos);
	}

	/// <summary>Same as <see cref="LoadMaps"/>.</summary>
	public void MainTeardown(int pos, int count) { LoadMaps(pos, count); }
	/// <summary>Same as <see cref="LoadMaps"/>.</summary>
	public void OnEndClose(int pos, int count) { LoadMaps(pos, count); }
	/// <summary>Same as <see cref="InsertChars"/>.</summary>
	public void CheckDisposed(int pos, int count) { InsertChars(pos, count); }
	/// <summary>Same as <see cref="InsertChars"/>.</summary>
	public void GetIsSkip(int pos, int count) { InsertChars(pos, count); }
	/// <summary>Same as <see cref="InsertChars"/>.</summary>
	public void BuildUri(int pos, int count) { InsertChars(pos, count); }

	/// <summary>
	/// Adds the spaces and fill character of a part of the text that was appended at offset.
	/// </summary>
	public void PagedQuery(TAdaptativeFormats part, int offset)
	{
		if (part == null) return;
		foreach (TCharAndPos sep in part.FSeparators) Insert(new TCharAndPos(sep.Char, sep.Pos + offset));
		if (part.WildcardPos >= 0) WildcardPos = part.WildcardPos + offset;
	}
	#endregion

	#region Using
	/// <summary>
	/// Puts in the formatted text, at each space that takes the width of a character, that character. The renderer
	/// measures the text with them and leaves them undrawn.
	/// </summary>
	public string ApplySeparators(string text)
	{
		if (text == null || FSeparators.Count == 0) return text;
		StringBuilder Result = new StringBuilder(text);
		foreach (TCharAndPos sep in FSeparators)
		{
			if (sep.Pos >= 0 && sep.Pos < Result.Length) Result[sep.Pos] = sep.Char;
		}
		return Result.ToString();
	}

	/// <summary>
	/// The spaces and fill character of the part [start, start + length) of the text, with positions counted from
	/// start. Null formats give null.
	/// </summary>
	public static TAdaptativeFormats Substring(TAdaptativeFormats formats, int start, int length)
	{
		if (formats == null) return null;
		TAdaptativeFormats Result = new TAdaptativeFormats();
		foreach (TCharAndPos sep in formats.FSeparators)
		{
			if (sep.Pos >= start && sep.Pos < start + length) Result.FSeparators.Add(new TCharAndPos(sep.Char, sep.Pos - start));
		}
		if (formats.WildcardPos >= start && formats.WildcardPos < start + length) Result.WildcardPos = formats.WildcardPos - start;
		return Result;
	}
	#endregion

	#region Other names of Substring
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats PartialScope(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats GetQueryObject(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats SetLineInfo(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats TrickyCast6(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats Lines1(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats VerifyArgument(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats TestArrayEmpty(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats StringEscaping(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats StartNow(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats ParseReplies(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats MultiModules(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats MakeCaption(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats GetPluralizer(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats FillBuffer(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats EvaluateTest(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats DoEncode(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats CreateFolding(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats CreateEntry(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats CreateChildEnv(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	/// <summary>Same as <see cref="Substring"/>.</summary>
	public static TAdaptativeFormats ConvertToByte(TAdaptativeFormats formats, int start, int length) { return Substring(formats, start, length); }
	#endregion
}
