/*
 * Collects one numeric width per ushort code and formats them, sorted by code, as a bracketed text
 * array. Runs of two or more codes sharing a width become "first last width" triples, and the
 * triple is left out when the width equals the 1000 default. Codes that do not start such a run
 * are written as "start [w w ...]" groups. For example, codes 1, 2 and 3 with width 500 give "[1 3
 * 500" plus a newline, then "]".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Pdf;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Action2
	{
		private readonly Dictionary<ushort, double> TheVarSym;
		private const int DecimalFloat = 1000;
		public Action2()
		{
			TheVarSym = new Dictionary<ushort, double>();
		}

		public void UploadTextFile(ushort EventSourcing, double ViewDispatcher)
		{
			// Only the first width stored for a code is kept, and later values for the same code
			// are ignored.
			if (TheVarSym.ContainsKey(EventSourcing)) return;
			TheVarSym[EventSourcing] = ViewDispatcher;
		}

		public int Method1()
		{
			return DecimalFloat;
		}

		public string GenAssign()
		{
			StringBuilder Result = new StringBuilder();
			Result.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			AzureADClaims Keys = new AzureADClaims(TheVarSym.Keys);
			Keys.Sort();

			if (Keys.Count <= 0)
			{
				Result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
				return Result.ToString();
			}
			int Currwidth = Convert.ToInt32(TheVarSym[Keys[0]], CultureInfo.InvariantCulture);
			int StartRange = 0;
			int StartChar = Convert.ToInt32(Keys[0]);
			bool second = false;
			bool arrayopen = false;

			// The loop runs one step past the last key so that the final pending group is flushed.
			// On that step newChar repeats the last key, and EndOffset is 0, so the range ends on
			// that key itself.
			for (int i = 1; i <= Keys.Count; i++)
			{
				uint newChar = i == Keys.Count ? Keys[i - 1] : Keys[i];
				int width = Convert.ToInt32(TheVarSym[(ushort)newChar]);

				if (width != Currwidth || i == Keys.Count)
				{
					// More than one key since StartRange means a run of equal widths, which is
					// written as a range rather than as array items.
					if ((StartRange + 1) < i)
					{
						if (arrayopen)
						{
							Result.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
						}
						arrayopen = false;

						if (Currwidth != DecimalFloat)
						{
							int EndOffset = 1;
							if (i == Keys.Count) EndOffset = 0;
							Result.Append(
								FileInfoHelper.TestOneTwo(StartChar) + " " +
								FileInfoHelper.TestOneTwo(Convert.ToInt32(newChar - EndOffset).ToString() + " "));

							Result.Append(Currwidth + TPdfTokens.NewLine);
						}
					}
					else
					{
						if (!second)
						{
							if (arrayopen)
							{
								Result.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
							}
							arrayopen = false;

							Result.Append(StartChar.ToString()
								+ " " + TPdfTokens.GetString(TPdfToken.OpenArray));
							arrayopen = true;
						}
						else Result.Append(' ');
						Result.Append(Currwidth);
					}

					// A single width is appended to the open bracket only when its code directly
					// follows the previous group's start code. Otherwise a new "start [" group is
					// opened.
					second = StartChar + 1 == newChar;
					StartChar = (int)newChar;
					StartRange = i;
					Currwidth = width;
				}
			}

			if (arrayopen)
			{
				Result.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
			}
			Result.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return Result.ToString();
		}

	}
}
