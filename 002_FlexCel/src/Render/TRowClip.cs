/*
 * Holds clipping flags and an array of point arrays that describe rectangles, and HasValuesToAdd
 * reports whether any of those arrays holds points.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Pdf;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
    internal struct TRowClip
    {
        internal TPointF[][] Rects;
        internal bool AddLines;
		internal bool DontClipColumnHeaders;
        internal bool IgnoreRows;


        internal TRowClip(bool addLines, bool dontClipColumnHeaders, bool ignoreRows)
        {
            this.AddLines = addLines;
			this.DontClipColumnHeaders = dontClipColumnHeaders;
            this.IgnoreRows = ignoreRows;
            // Rects starts as null, which HasValuesToAdd treats as nothing to add.
            this.Rects = null;
        }

        internal bool HasValuesToAdd()
        {
            if (Rects == null) return false;
            for (int i = 0; i < Rects.Length; i++)
            {
                // Null or empty entries are skipped, and a single non-empty entry is enough to
                // return true.
                if (Rects[i] != null && Rects[i].Length > 0) return true;
            }
            return false;
        }
    }
}
