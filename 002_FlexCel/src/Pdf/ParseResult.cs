/*
 * Collects key-to-value pairs and writes them as text. Sorted keys are grouped into runs written
 * as bfrange lines, while lone keys become bfchar lines, each section preceded by its count.
 * Values above 0xFFFF are written as UTF-16 surrogate pairs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ParseResult
	{
		private Dictionary<int, ActionQueue> Synchronizer;
		public ParseResult()
		{
			Synchronizer = new Dictionary<int, ActionQueue>();
		}

		/// <summary>
		/// Key 0 is always reset to new ActionQueue(0). For any other key, the first value stored
		/// wins and later duplicates are ignored.
		/// </summary>
		public void IsNotEmpty(int NewToken, ActionQueue VariableInfo)
		{
			if (NewToken == 0)
			{
				Synchronizer[0] = new ActionQueue(0);
				return;
			}
			if (Synchronizer.ContainsKey(NewToken)) return;

			Synchronizer[NewToken] = VariableInfo;
		}

		/// <summary>
		/// Four-digit uppercase hex in angle brackets, so 65 becomes &lt;0041&gt;.
		/// </summary>
		private static string DeleteAll(int Buttons)
		{
			return String.Format(CultureInfo.InvariantCulture, "<{0:X4}>", Buttons);
		}

		public string ETagHeader()
		{
			StringBuilder Add = new StringBuilder();
			StringBuilder AddRange = new StringBuilder();

			OutputWriter CIs = new OutputWriter(Synchronizer.Keys);
			CIs.Sort();
			// With no keys the result is empty, with no sections at all.
			if (CIs.Count == 0) return string.Empty;

			int RangesN = 0;
			int AddN = 0;

			int Range0 = Convert.ToInt32(CIs[0], CultureInfo.InvariantCulture);
			int Range1 = Range0;
			ActionQueue NextVariable = Synchronizer[Range0];
			// True while the run can be written as one start value that increments per key.
			bool Range = true;

			for (int i = 1; i <= CIs.Count; i++)
			{
				// The extra pass uses Range1 as its key, which cannot extend the run, so the last
				// run is always flushed.
				int Range2 = i == CIs.Count ? Range1 : CIs[i];
				ActionQueue RangeVariable = i == CIs.Count ? new ActionQueue(0) : Synchronizer[Range2];
				// Both values must be single, the new value must be exactly one above the last,
				// and neither the new value nor its key may have a 00 low byte.
				bool Queued = RangeVariable.MetaData == null && NextVariable.MetaData == null && RangeVariable.Filler == NextVariable.Filler + 1 && (RangeVariable.Filler & 0xFF) != 0 && (Range2 & 0xFF) != 0;

				// A run never takes in a key whose low byte is 00. The first three consecutive
				// keys always join. After that, a single-value run grows only while Queued holds,
				// but an array run keeps growing. For example, keys 0x41 to 0x43 mapping to 0x61
				// to 0x63 give <0041><0043><0061>.
				if (Range1 + 1 == Range2 && (Range2 & 0xFF) != 0 && (!Range || Range2 - Range0 < 3 || Queued))
				{
					Range1 = Range2;
					if (Range) Range = Queued;
					NextVariable = RangeVariable;
					continue;
				}

				//Range2 Is not part of the range
				if (Range0 < Range1)
				{
					AddRange.Append(DeleteAll(Range0));
					AddRange.Append(DeleteAll(Range1));
					if (Range)
						AddRange.Append(DeleteAll(Compound(Synchronizer[Range0].Filler)));
					else
					{
						AddRange.Append(ThingService.ScrollToLine(TPdfToken.OpenArray));
						for (int j = Range0; j <= Range1; j++)
							AddRange.Append(GetTableOk(Synchronizer[j]));
						AddRange.Append(ThingService.ScrollToLine(TPdfToken.CloseArray));
					}
					AddRange.Append("\n");

					RangesN++;
				}
				else
				{
					Add.Append(DeleteAll(Range0));
					Add.Append(GetTableOk(Synchronizer[Range0]));
					Add.Append("\n");

					AddN++;
				}

				Range1 = Range2;
				Range0 = Range2;
				Range = true;
				NextVariable = RangeVariable;
			}

			string Result = string.Empty;

			if (AddN > 0)
			{
				Result = AddN.ToString(CultureInfo.InvariantCulture) + " " +
					ThingService.ScrollToLine(TPdfToken.beginbfchar) + "\n" +
					Add.ToString() + ThingService.ScrollToLine(TPdfToken.endbfchar) + "\n";
			}

			if (RangesN > 0)
			{
				Result = Result + RangesN.ToString(CultureInfo.InvariantCulture) + " " +
					ThingService.ScrollToLine(TPdfToken.beginbfrange) + "\n" +
					AddRange.ToString() + ThingService.ScrollToLine(TPdfToken.endbfrange) + "\n";
			}

			return Result;
		}

		/// <summary>
		/// 0x1F600 becomes lead 0xD83D and trail 0xDE00, combined as 0xD83DDE00. That value is
		/// negative as an int, but X4 prints its two's-complement digits unchanged.
		/// </summary>
		private static int Compound(int OffsetLayer)
		{
			if (OffsetLayer < 0x10000) return OffsetLayer;
			OffsetLayer -= 0x10000;

			int LeadChar = 0xD800 + (OffsetLayer / 0x400);
			int TrailChar = (int)((OffsetLayer % 0x400) + 0xDC00);

			return (LeadChar << 16) + TrailChar;
		}

		private static string GetTableOk(ActionQueue SourceVersion)
		{
			if (SourceVersion.MetaData == null) return DeleteAll(Compound(SourceVersion.Filler));
			if (SourceVersion.MetaData.Length > 254) PdfMessages.ThrowException(PdfErr.ErrInvalidUnicodeConversion);

			StringBuilder Result = new StringBuilder(String.Format(CultureInfo.InvariantCulture, "<{0:X4}", Compound(SourceVersion.Filler)));
			for (int i = 0; i < SourceVersion.MetaData.Length; i++)
				Result.Append(String.Format(CultureInfo.InvariantCulture, "{0:X4}", Compound(SourceVersion.MetaData[i])));
			Result.Append(">");

			return Result.ToString();
		}

		internal bool TryPeek(int LastRecord)
		{
			return Synchronizer.ContainsKey(LastRecord);
		}
	}
}
