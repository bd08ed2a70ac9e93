using System;
using System.Text;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// A string with formatting runs. Each run says which font of the workbook the text uses from a character on.
/// Rich strings are immutable and compare by value.
/// </summary>
public sealed class TRichString : ICloneable, IComparable
{
	#region Fields
	private readonly string FValue;
	private readonly TRTFRun[] FRTFRuns;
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
	}

	/// <summary>
	/// Creates a rich string with its runs. Runs that start at or after the end of the text are dropped, and the
	/// runs are sorted by their first character.
	/// </summary>
	public TRichString(string aValue, TRTFRun[] aRTFRuns)
	{
		FValue = aValue ?? String.Empty;
		FRTFRuns = CleanRuns(aRTFRuns, FValue.Length);
	}

	/// <summary>
	/// Creates a rich string with runs whose font indexes belong to the workbook.
	/// </summary>
	public TRichString(string aValue, TRTFRun[] aRTFRuns, ExcelFile aWorkbook) : this(aValue, aRTFRuns)
	{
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

	/// <summary>
	/// An empty rich string.
	/// </summary>
	public static readonly TRichString Null = new TRichString();
	#endregion

	#region Properties
	/// <summary>
	/// The text, without formatting.
	/// </summary>
	public string Value => FValue;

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
		if (FRTFRuns.Length == 0) return new TRichString(s);
		var runs = new System.Collections.Generic.List<TRTFRun>();
		int lastBefore = -1;
		for (int i = 0; i < FRTFRuns.Length; i++)
		{
			if (FRTFRuns[i].FirstChar <= start) lastBefore = i;
			else if (FRTFRuns[i].FirstChar < start + length) runs.Add(new TRTFRun(FRTFRuns[i].FirstChar - start, FRTFRuns[i].FontIndex));
		}
		if (lastBefore >= 0 && length > 0) runs.Insert(0, new TRTFRun(0, FRTFRuns[lastBefore].FontIndex));
		return new TRichString(s, runs.ToArray());
	}

	/// <summary>
	/// Joins two rich strings. The runs of the second one are moved to start after the text of the first.
	/// </summary>
	public static TRichString operator +(TRichString s1, TRichString s2)
	{
		if (s1 == null) return s2;
		if (s2 == null) return s1;
		TRTFRun[] runs = new TRTFRun[s1.FRTFRuns.Length + s2.FRTFRuns.Length];
		Array.Copy(s1.FRTFRuns, runs, s1.FRTFRuns.Length);
		for (int i = 0; i < s2.FRTFRuns.Length; i++)
		{
			runs[s1.FRTFRuns.Length + i] = new TRTFRun(s2.FRTFRuns[i].FirstChar + s1.FValue.Length, s2.FRTFRuns[i].FontIndex);
		}
		return new TRichString(s1.FValue + s2.FValue, runs);
	}

	/// <summary>
	/// Returns the text.
	/// </summary>
	public override string ToString()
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
		return new TRichString(FValue, FRTFRuns);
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
}
