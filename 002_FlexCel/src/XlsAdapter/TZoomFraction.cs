/*
 * Stores sheet zoom as a numerator at offset 0 over a denominator at offset 2. The getter returns
 * the rounded percentage, or 100 when the denominator is zero.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TZoomFraction: TXlsRecord
	{
		internal TZoomFraction(int recordId, System.Byte[] data, TContinueRecord extraData): base(recordId, data, extraData)
		{
		}

		internal TZoomFraction(int zoom): base(160, new byte[4], null)
		{
			Zoom = zoom;
		}

		internal int Zoom
		{
			get
			{
				int denominator = GenericEnum(2);
				if (denominator == 0) return 100;
				// For example, numerator 3 over denominator 4 gives 75.
				return checked((int)Math.Round(100d * GenericEnum(0) / denominator));
			}
			set
			{
				// Unlike the window zooms, 0 is clamped up to 10.
				int numerator = value < 10 ? 10 : (value > 400 ? 400 : value);
				IsTable(0, numerator);
				IsTable(2, 100);
			}
		}
	}
}
