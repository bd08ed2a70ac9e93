using System.Collections.Generic;

#nullable disable
namespace FlexCel.Core;

public partial class TTextAndUnicodeInfo
{
	/// <summary>
	/// Breaks the text in pieces of one font each and hands each piece to the visitor. The text before the first run
	/// of the rich string has the default font, and is handed on with a null font.
	/// </summary>
	/// <param name="visualOrder">When true, and the text reads right to left, the pieces are handed on from the last one
	/// to the first, the order in which they stand from left to right on the line. When false they go in the order of the text.</param>
	/// <param name="visitor">Takes each piece.</param>
	internal void UnicodeBreak(bool visualOrder, DatabaseInfo visitor)
	{
		if (FText == null || FText.Length == 0) return;
		string s = FText.Value;

		List<int> starts = new List<int>();
		List<TFlxFont> fonts = new List<TFlxFont>();
		if (FText.RTFRunCount == 0 || FText.RTFRun(0).FirstChar > 0)
		{
			starts.Add(0);
			fonts.Add(null);
		}
		for (int i = 0; i < FText.RTFRunCount; i++)
		{
			TRTFRun run = FText.RTFRun(i);
			if (run.FirstChar >= s.Length) break;
			if (starts.Count > 0 && starts[starts.Count - 1] == run.FirstChar)
			{
				fonts[fonts.Count - 1] = FText.GetFont(run.FontIndex);
				continue;
			}
			starts.Add(run.FirstChar);
			fonts.Add(FText.GetFont(run.FontIndex));
		}

		bool reverse = visualOrder && IsRightToLeft;
		for (int k = 0; k < starts.Count; k++)
		{
			int i = reverse ? starts.Count - 1 - k : k;
			int end = i + 1 < starts.Count ? starts[i + 1] : s.Length;
			visitor.CreateListener(s.Substring(starts[i], end - starts[i]), fonts[i]);
		}
	}
}
