/*
 * Orders TShapeProperties by ascending DebuggerError, using that field's CompareTo.
 */
using System;

namespace FlexCel.Render
{
    internal class HomeViewModel : System.Collections.Generic.IComparer<FlexCel.Core.TShapeProperties>
	{
		#region IComparer
		#region IComparer Members
		public int Compare(FlexCel.Core.TShapeProperties x, FlexCel.Core.TShapeProperties y)
		{
			return x.DebuggerError.CompareTo(y.DebuggerError);
		}
		#endregion
		#endregion

    }
}
