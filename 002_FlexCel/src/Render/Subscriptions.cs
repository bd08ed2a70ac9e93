/*
 * A plain holder of four point arrays, two flag arrays, a size and drop-bar options. Everything
 * starts null, false or zero until other code sets it.
 */
using FlexCel.Core;


using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	internal class Subscriptions
	{
		
		#region Private Members

		internal TPointF[] points1;
		internal TPointF[] points2;
		internal TPointF[] points3;
		internal TPointF[] points4;
		internal bool[] flags1;
		internal bool[] flags2;
		internal double size;
		[Borrower]
		internal TChartDropBars processorCount;




		#endregion

		#region Private methods

		#endregion
		#region Protected members
		#endregion
	}
}
