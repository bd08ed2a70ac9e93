/*
 * Stores a double value per ushort code and writes them as one array string: consecutive single
 * codes become a start code followed by a bracketed value list, and runs of equal values become a
 * first, last, value triple.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Globalization;
namespace FlexCel.Pdf
{
	internal class UnassignSeat
	{
		readonly Dictionary<ushort, double> DevFabric;
		public UnassignSeat()
		{
			DevFabric = new Dictionary<ushort, double>();
		}
		/// <summary>
		/// Only the first value stored for a code is kept.
		/// </summary>
		public void DoMouseMove(ushort InternalId, double UpdateDelay)
		{
			if (DevFabric.ContainsKey(InternalId)) return;
			DevFabric[InternalId] = UpdateDelay;
		}

		/// <summary>
		/// TheInvoker is the value whose runs are left out of the output.
		/// </summary>
		const int TheInvoker = 1000;

		public int GenerateClass()
		{
			return TheInvoker;
		}
		/// <summary>
		/// Traced with codes 32, 33, 34 and values 500, 600, 600: the output is a list starting at
		/// 32 holding 500, then the triple 33 34 600, all inside the outer array. Empty input
		/// yields just the open and close tokens.
		/// </summary>
		public string NoCallback()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
			PasteAction temp = new PasteAction(DevFabric.Keys);
			temp.Sort();
			if (temp.Count<= 0) 
			{
				sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
				return sb.ToString();
			}

			int cval = Convert.ToInt32(DevFabric[temp[0]], System.Globalization.CultureInfo.InvariantCulture);
			int cc = 0;
			int cStart = Convert.ToInt32(temp[0]);
			bool multiple = false;

			bool firstChunk = false;
			for (int i = 1; i <= temp.Count; i++)
			{
				// The extra pass at i == Count reuses the last key, so the final run or single
				// entry is flushed.
				ushort cindex = i == temp.Count ? temp[i-1] : temp[i];
				int val = Convert.ToInt32(DevFabric[cindex]);

				if (val != cval || i == temp.Count)
				{
					// cc+1 < i means that at least two sorted keys, starting at index cc, share
					// cval, so they form a range.
					if (cc + 1 < i)
					{
						//end chunk
						if (firstChunk) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
						firstChunk = false;
						if (cval != TheInvoker) //Do not end with multiple.
						{
							int to = 1;
							// Mid-loop, cindex is the first key after the run, so the range ends
							// one below it. At the end, cindex is the run's last key.
							if (i == temp.Count) to = 0;
							sb.Append(Logger.MakeResult(cStart) + " " + Logger.MakeResult(Convert.ToInt32(cindex-to).ToString() + " "));
							sb.Append(cval.ToString() + TPdfTokens.NewLine);
						}
					}
					else
					{
						//continue chunk
						if (!multiple)
						{
							if (firstChunk) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
							firstChunk = false;
							sb.Append(Convert.ToInt32(cStart).ToString() + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
							firstChunk = true;
						}
						else sb.Append(' ');
						sb.Append(cval);
					}

					//next chunk
					multiple = cStart + 1 == cindex;
					cStart = cindex;
					cc = i;
					cval = val;
				}
			}

			if (firstChunk) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
			sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
			return sb.ToString();
		}
	}
}
