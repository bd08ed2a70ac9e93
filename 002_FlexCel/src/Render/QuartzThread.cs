/*
 * Holds a point count together with an array of coordinate values.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal struct QuartzThread
	{
		public QuartzThread(int numPts, double[] pts)
		{
			KeySelector = numPts;
			OrderSeats = pts;
		}

		public int KeySelector;
		public double[] OrderSeats;
	}
}
