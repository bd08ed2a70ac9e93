using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Pdf
{
	internal class LinkElement
	{
        /// <summary>
        /// Object id of the page's content stream, used by the page's Contents entry.
        /// </summary>
        internal int ColumnCalendar;
        internal TPaperDimensions LastWritten;

		internal LinkElement(int parent, TPaperDimensions pageSize)
		{
            ColumnCalendar = parent;
			LastWritten = pageSize;
		}
	}
}
