using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region class IntHashTable
	/// <summary>
	/// A class to compare the indexes of a shape.
	/// </summary>
	/// <remarks>We need that to keep shapes of a cell in Z order (we cannot assume what order they will be enumerated)</remarks>
	internal class IntHashTable : IComparer<TShapeProperties>
	{
		#region IComparer<TShapeProperties> Members

		/// <summary>
		/// Orders shapes by Capture, the object index set when the shape is added to the grid. Null
		/// arguments are not handled.
		/// </summary>
		public int Compare(TShapeProperties x, TShapeProperties y)
		{
			return x.Capture.CompareTo(y.Capture);
		}

		#endregion
	}
	#endregion
}
