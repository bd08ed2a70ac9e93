/*
 * Collects one double per ushort key and renders the values as a bracketed list. A run of
 * consecutive keys that share a value becomes "first last value", and other keys go into "start
 * [v1 v2 ...]" groups. Values are rounded to int before they are compared.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	class ImageLinks
	{
		Dictionary<ushort, double> DirectoryName;

		public ImageLinks()
		{
			DirectoryName = new Dictionary<ushort,double>();
		}
		private const int SsaForm = 1000;

		public void ForEvent(ushort ReleaseNotes, double SomeField1)
		{
			// The first value stored for a key wins, and later calls for that key are ignored.
			if (DirectoryName.ContainsKey(ReleaseNotes)) return;
			DirectoryName[ReleaseNotes] = SomeField1;
		}

		/// <summary>
		/// Returns the same constant that ConvertPath drops from ranges.
		/// </summary>
		public int SearchType()
		{
			return SsaForm;
		}

		public string ConvertPath()
		{
			StringBuilder Result = new StringBuilder();
			Result.Append(ThingService.ScrollToLine(TPdfToken.OpenArray));
			TableRequest Keys = new TableRequest(DirectoryName.Keys);
			Keys.Sort();

			if (Keys.Count <= 0)
			{

                Result.Append(ThingService.ScrollToLine(TPdfToken.CloseArray));
				return Result.ToString();
			}
        
			int PrevValue = Convert.ToInt32(DirectoryName[Keys[0]], CultureInfo.InvariantCulture);
			int StartIndex = 0;
			int PrevKey = Convert.ToInt32(Keys[0]);
			bool Printed = false;
			bool OpenArray = false;
				
			// The loop runs one step past the last key so that the final run is written out; at i
			// == Keys.Count, Key repeats the last key.
			for (int i = 1; i <= Keys.Count; i++)
			{
				ushort Key = i == Keys.Count ? Keys[i-1] :Keys[i];

				int Value = Convert.ToInt32(DirectoryName[Key]);
				if (Value != PrevValue || i == Keys.Count)
				{
					// More than one key since StartIndex means a run of equal values, which is
					// written as a range; for example, keys 7, 8 and 9 all with 500 give "7 9
					// 500".
					if (StartIndex + 1 < i)
					{
						if (OpenArray)
						{
                            Result.Append(ThingService.ScrollToLine(TPdfToken.CloseArray) + ThingService.Blogger);
						}
						OpenArray = false;

						// Only ranges are dropped when the value equals SsaForm; single keys with
						// that value are still written inside a bracket group.
						if (PrevValue != SsaForm)
						{
							int AddOne = 1;
							// At the end, Key is already the last key of the run, so nothing is
							// subtracted; mid-list, Key is the first key of the next run.
							if (i == Keys.Count) AddOne = 0;
							Result.Append(PersonList.AcceptJson(PrevKey) + " " + PersonList.AcceptJson(Convert.ToInt32(Key-AddOne) + " "));
							Result.Append(PrevValue + ThingService.Blogger);
						}
					}
					else
					{
						if (! Printed)
						{
							if (OpenArray)
							{
                                Result.Append(ThingService.ScrollToLine(TPdfToken.CloseArray) + ThingService.Blogger);
							}
							OpenArray = false;

							Result.Append(Convert.ToInt32(PrevKey) + " " + ThingService.ScrollToLine(TPdfToken.OpenArray));
							OpenArray = true;
						}
						else
						{
							Result.Append(" ");
						}
						Result.Append(PrevValue);
					}
					// Printed records whether the next key directly follows this one, so that it
					// can join the open bracket; for example, keys 4, 5 and 6 with 600, 700 and
					// 800 give "4 [600 700 800]".
					Printed = PrevKey + 1 == Key;

					PrevKey = Key;
					StartIndex= i;
					PrevValue = Value;
				}
			}

			if (OpenArray)
			{
                Result.Append(ThingService.ScrollToLine(TPdfToken.CloseArray) + ThingService.Blogger);
			}

            Result.Append(ThingService.ScrollToLine(TPdfToken.CloseArray));
			return Result.ToString();
		}
	}
}
