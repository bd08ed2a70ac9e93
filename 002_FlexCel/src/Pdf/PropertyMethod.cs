/*
 * Stores four integer bounds and formats them as space-separated text, each scaled to 1000 units
 * per scale.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct PropertyMethod
	{
		internal readonly int FirstLineStart;
		internal readonly int Hscale;
        internal readonly int RequestMessage;

		internal readonly int Features;

		/// <summary>
		/// nYMin goes into Hscale and nXMax into RequestMessage; the output order is still XMin,
		/// YMin, XMax, YMax.
		/// </summary>
		internal PropertyMethod(int nXMin, int nYMin, int nXMax, int nYMax)
		{
			FirstLineStart = nXMin;
            RequestMessage= nXMax;
			Hscale=nYMin;
			Features = nYMax;
		}

		#region Formating
		/// <summary>
		/// Integer division truncates toward zero: with scale 2048, 1024 gives 500 and -100 gives
		/// -48. A scale of 0 throws DivideByZeroException.
		/// </summary>
		internal string TriggerFired(int scale)
		{
			return (FirstLineStart * 1000 / scale).ToString(CultureInfo.InvariantCulture) + " " +
				(Hscale * 1000 / scale).ToString(CultureInfo.InvariantCulture) + " " +
				(RequestMessage * 1000 / scale).ToString(CultureInfo.InvariantCulture) + " " +
				(Features * 1000 / scale).ToString(CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
