/*
 * Orders shape properties by ascending LoopContinue, using that value's own CompareTo.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class VersionInfo : System.Collections.Generic.IComparer<FlexCel.Core.TShapeProperties>
	{
		public int Compare(FlexCel.Core.TShapeProperties x, FlexCel.Core.TShapeProperties y)
		{
			return x.LoopContinue.CompareTo(y.LoopContinue);
		}
	}
}
