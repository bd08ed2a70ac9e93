/*
 * Carries three rendering flags and a jagged table of points; HasPath reports whether that table
 * holds at least one non-empty row.
 */
using FlexCel.Core;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using FlexCel.Render;
using FlexCel.Pdf;



namespace FlexCel.Render
{
	internal struct Images
	{
		internal bool AllCached;
		internal bool HasScaledPath;
		internal bool Enable7BitCorrection;

		internal TPointF[][] Table; 

		internal Images(bool allCached, bool hasScaledPath, bool enable7BitCorrection)
		{
			this.AllCached = allCached;
			this.HasScaledPath = hasScaledPath;
			Enable7BitCorrection = enable7BitCorrection;
			this.Table = null;

		}

		internal bool HasPath()
		{
			if (Table == null) return false;
			for (int i = 0; i < Table.Length; i++)
			{
				// Null or empty rows are skipped, so a table made only of such rows still yields
				// false.
				if (Table[i] == null || Table[i].Length <= 0) continue;
				return true;
			}
			return false;
		}
	}
}
