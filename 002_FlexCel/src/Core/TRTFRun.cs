using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// One formatting run of a rich string: from <see cref="FirstChar"/> on, until the next run, the text uses the font
/// <see cref="FontIndex"/> of the workbook.
/// </summary>
public struct TRTFRun
{
	/// <summary>
	/// Position of the first character of the run, 0-based.
	/// </summary>
	public int FirstChar;

	/// <summary>
	/// Index of the font of the run in the font list of the workbook.
	/// </summary>
	public int FontIndex;

	/// <summary>
	/// Creates a run.
	/// </summary>
	public TRTFRun(int aFirstChar, int aFontIndex)
	{
		FirstChar = aFirstChar;
		FontIndex = aFontIndex;
	}

	/// <summary>
	/// Writes the runs as the xls file stores them: for each run, the first character and then the font index, both
	/// as 2-byte little endian numbers.
	/// </summary>
	public static byte[] ToByteArray(TRTFRun[] runs)
	{
		if (runs == null) return new byte[0];
		byte[] Result = new byte[runs.Length * 4];
		for (int i = 0; i < runs.Length; i++)
		{
			Result[i * 4] = (byte)runs[i].FirstChar;
			Result[i * 4 + 1] = (byte)(runs[i].FirstChar >> 8);
			Result[i * 4 + 2] = (byte)runs[i].FontIndex;
			Result[i * 4 + 3] = (byte)(runs[i].FontIndex >> 8);
		}
		return Result;
	}

	/// <summary>
	/// Reads runs written by <see cref="ToByteArray"/>. A null array gives no runs.
	/// </summary>
	public static TRTFRun[] ToRTFRunArray(byte[] data)
	{
		if (data == null) return new TRTFRun[0];
		TRTFRun[] Result = new TRTFRun[data.Length / 4];
		for (int i = 0; i < Result.Length; i++)
		{
			Result[i].FirstChar = data[i * 4] | (data[i * 4 + 1] << 8);
			Result[i].FontIndex = data[i * 4 + 2] | (data[i * 4 + 3] << 8);
		}
		return Result;
	}

	/// <summary>
	/// True when both runs start at the same character and use the same font.
	/// </summary>
	public static bool operator ==(TRTFRun r1, TRTFRun r2)
	{
		return r1.FirstChar == r2.FirstChar && r1.FontIndex == r2.FontIndex;
	}

	/// <summary>
	/// True when the runs differ.
	/// </summary>
	public static bool operator !=(TRTFRun r1, TRTFRun r2)
	{
		return !(r1 == r2);
	}

	/// <summary>
	/// True when obj is an equal run.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (!(obj is TRTFRun)) return false;
		return this == (TRTFRun)obj;
	}

	/// <summary>
	/// Hash of the run.
	/// </summary>
	public override int GetHashCode()
	{
		return (FirstChar * 397) ^ FontIndex;
	}
}
