using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// The colors of a multicolor gradient, each with its position between 0 and 1, in ascending
	/// order of position.
	/// </summary>
	public partial class TUIColorBlend
	{
		#region Variables
		private TUIGradientStop[] FStops;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a blend of count stops, all at position 0 with an empty color, to be filled by
		/// the caller.
		/// </summary>
		public TUIColorBlend(int count)
		{
			FStops = new TUIGradientStop[count];
		}
		#endregion

		#region Properties
		/// <summary>
		/// Number of stops.
		/// </summary>
		public int Count { get { return FStops.Length; } }

		/// <summary>
		/// The stop at index.
		/// </summary>
		public TUIGradientStop this[int index]
		{
			get { return FStops[index]; }
			set { FStops[index] = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Makes sure the blend starts at position 0 and ends at position 1: when the first stop is
		/// after 0, a stop of minColor is added at 0, and when the last stop is before 1, a stop of
		/// maxColor is added at 1. An empty blend becomes minColor at 0 and maxColor at 1.
		/// </summary>
		public void EnsureMinimumAndMaximum(TUIColor minColor, TUIColor maxColor)
		{
			List<TUIGradientStop> Result = new List<TUIGradientStop>(FStops);
			Result.Sort(TGradientStopComparer.Instance);
			if (Result.Count == 0 || Result[0].Position > 0) Result.Insert(0, new TUIGradientStop(0, minColor));
			if (Result[Result.Count - 1].Position < 1) Result.Add(new TUIGradientStop(1, maxColor));
			FStops = Result.ToArray();
		}

		/// <summary>
		/// Orders the stops by ascending position. Stops at the same position keep no set order.
		/// </summary>
		public void SortAscending()
		{
			Array.Sort(FStops, TGradientStopComparer.Instance);
		}

		/// <summary>
		/// Reverses the blend: a stop at position p goes to 1 - p, so the last color becomes the
		/// first one. The stops stay in ascending order.
		/// </summary>
		public void InvertColorBlend()
		{
			int n = FStops.Length;
			TUIGradientStop[] Result = new TUIGradientStop[n];
			for (int i = 0; i < n; i++)
			{
				TUIGradientStop s = FStops[n - 1 - i];
				Result[i] = new TUIGradientStop(1 - s.Position, s.Color);
			}
			FStops = Result;
		}

		/// <summary>
		/// Creates a blend that goes from startColor at the ends to endColor at focus along a bell
		/// curve, the way a gradient with a sigma bell shape mixes its two colors.
		/// </summary>
		internal static TUIColorBlend SigmaBell(TUIColor startColor, TUIColor endColor, double focus)
		{
			if (focus < 0) focus = 0;
			if (focus > 1) focus = 1;
			const int Steps = 8;
			List<TUIGradientStop> Result = new List<TUIGradientStop>();
			if (focus > 0)
			{
				for (int i = 0; i <= Steps; i++)
				{
					double t = (double)i / Steps;
					Result.Add(new TUIGradientStop(t * focus, Mix(startColor, endColor, BellFactor(t))));
				}
			}
			if (focus < 1)
			{
				for (int i = focus > 0 ? 1 : 0; i <= Steps; i++)
				{
					double t = (double)i / Steps;
					Result.Add(new TUIGradientStop(focus + t * (1 - focus), Mix(startColor, endColor, BellFactor(1 - t))));
				}
			}

			TUIColorBlend cb = new TUIColorBlend(Result.Count);
			cb.FStops = Result.ToArray();
			return cb;
		}

		/// <summary>
		/// Rising half of a normal distribution scaled to go from 0 at t = 0 to 1 at t = 1.
		/// </summary>
		private static double BellFactor(double t)
		{
			const double Sigma = 0.4;
			double z0 = Math.Exp(-1 / (2 * Sigma * Sigma));
			double z = Math.Exp(-(1 - t) * (1 - t) / (2 * Sigma * Sigma));
			return (z - z0) / (1 - z0);
		}

		private static TUIColor Mix(TUIColor c1, TUIColor c2, double f)
		{
			return TUIColor.FromArgb(
				(int)Math.Round(c1.A + (c2.A - c1.A) * f),
				(int)Math.Round(c1.R + (c2.R - c1.R) * f),
				(int)Math.Round(c1.G + (c2.G - c1.G) * f),
				(int)Math.Round(c1.B + (c2.B - c1.B) * f));
		}
		#endregion
	}
}
