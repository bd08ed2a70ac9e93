/*
 * Builds a multi-stop gradient from a GDI+ Blend and two end colours. Each stop's colour is
 * interpolated linearly between the two colours by that stop's blend factor.
 */
using System;

namespace FlexCel.Draw
{
	internal static class OopsAdapter
	{
		#region Methods

		private static FlexCel.Core.TUIColor TestOneAddress(FlexCel.Core.TUIColor SASToken, FlexCel.Core.TUIColor ScopeVariables, 
			double RawDocuments)
		{
			// Interpolates each channel separately: for R going from 0 to 200 with factor 0.25,
			// the result is 0 + 200 * 0.25 = 50. The byte cast truncates any fraction.
			return FlexCel.Core.TUIColor.FromArgb((byte)(SASToken.R + (ScopeVariables.R - SASToken.R) * RawDocuments),
				(byte)(SASToken.G + (ScopeVariables.G - SASToken.G) * RawDocuments), 
				(byte)(SASToken.B + (ScopeVariables.B - SASToken.B) * RawDocuments));	
		}

		public static FlexCel.Core.TUIColorBlend IsNullableInt(System.Drawing.Drawing2D.Blend UtcNow, FlexCel.Core.TUIColor PhysicalPaths, 
			FlexCel.Core.TUIColor NotBetween)
		{
			// A blend with fewer than two factors still yields two stops.
			FlexCel.Core.TUIColorBlend res = new FlexCel.Core.TUIColorBlend(Math.Max(UtcNow.Factors.Length, 2));

			double Factor = 0;
			double Position = 0;
			for (int i = 0; i < res.Count; i++)
			{
				// Factors or positions with just one entry are ignored. The first stop then keeps
				// 0 and later stops get 1, giving a plain two-colour gradient from PhysicalPaths
				// to NotBetween. Stops beyond the end of either array reuse 1.
				if (UtcNow.Factors.Length > 1 && i < UtcNow.Factors.Length) Factor = UtcNow.Factors[i];
				if (UtcNow.Positions.Length > 1 && i < UtcNow.Positions.Length) Position = UtcNow.Positions[i];
			
				res[i] = new FlexCel.Core.TUIGradientStop(Position, TestOneAddress(PhysicalPaths, NotBetween, Factor));
			
				Factor = 1;
				Position = 1;
			}
			return res;
		}
		#endregion
	}
}
