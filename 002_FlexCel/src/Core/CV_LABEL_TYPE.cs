/*
 * Orders TUIGradientStop items by Position, ascending, through one shared static comparer
 * instance.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class CV_LABEL_TYPE : IComparer<TUIGradientStop>
	{
		public static readonly CV_LABEL_TYPE ReadAsInt32 = new CV_LABEL_TYPE();

		public int Compare(TUIGradientStop CursorID, TUIGradientStop IsDebugging)
		{
			return CursorID.Position.CompareTo(IsDebugging.Position);
		}
	}
}
