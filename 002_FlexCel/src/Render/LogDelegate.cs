/*
 * Keeps a set of integer positions and reports whether a span is already covered.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class LogDelegate
	{
		Dictionary<int, bool> used = new Dictionary<int, bool>();

		/// <summary>
		/// Returns true only if every position from iX to iX+Width-1 is recorded; a missing
		/// single-width position is recorded first.
		/// </summary>
		internal bool OperatorPlus(int iX, int Width)
		{
			for (int i = 0; i < Width; i++)
			{
				if (!used.ContainsKey(iX + i)) 
				{
					if (Width == 1) used.Add(iX, true);
					return false;
				}
			}
			return true;
		}
	}
}
