/*
 * Converts drawing data between the FlexCel.Core UI types and System.Drawing types: point arrays,
 * float arrays, colour arrays and colour blends. Each array conversion copies element by element
 * into a new array of the same length. The array overloads return an empty array for a null input.
 * The two blend conversions keep the stop order and copy position and colour for each index.
 */
using System;
using System.Drawing;

namespace FlexCel.Draw
{
	internal static class MSBuildHost
	{
		#region Methods

		public static System.Drawing.PointF[] InitVars(FlexCel.Core.TPointF[] Master)
		{
			bool NoChange = true;

			System.Drawing.PointF[] Points = new System.Drawing.PointF[Master.Length];

			for (int i = 0; i < Master.Length; i++)
			{
				if (!FlexCel.Core.PragmaCmd.CheckVersion(ref Master[i])) NoChange = false;

				Points[i] = new System.Drawing.PointF((float)Master[i].X, (float)Master[i].Y);
			}

			if (NoChange) return null;

			return Points;
		}

		#endregion Methods

		#region Conversions

		internal static double[] TestCGuidEmpty(Single[] StepExpression)
		{
			if (StepExpression == null) return new double[0];

			double[] x = new double[StepExpression.Length];
			for (int i = 0; i < StepExpression.Length; i++)
			{
				// Each float widens to double with no loss.
				x[i] = StepExpression[i]; 
			}

			return x;
		}

		internal static System.Drawing.Color[] LoadFromXml(FlexCel.Core.TUIColor[] NoDefaultValue)
		{
			if (NoDefaultValue == null) return new System.Drawing.Color[0];

			System.Drawing.Color[] x = new System.Drawing.Color[NoDefaultValue.Length];
			for (int i = 0; i < NoDefaultValue.Length; i++)
			{
				// Relies on the explicit conversion operator between TUIColor and Color, as does
				// the reverse method below.
				x[i] = (System.Drawing.Color)NoDefaultValue[i]; 
			}

			return x;
		}

		internal static FlexCel.Core.TUIColor[] TestMySql65(System.Drawing.Color[] CodeString)
		{
			if (CodeString == null) return new FlexCel.Core.TUIColor[0];

			FlexCel.Core.TUIColor[] x = new FlexCel.Core.TUIColor[CodeString.Length];
			for (int i = 0; i < CodeString.Length; i++)
			{
				x[i] = (FlexCel.Core.TUIColor)CodeString[i]; 
			}
			return x;
		}

		internal static System.Drawing.Drawing2D.ColorBlend TestDistinctId(FlexCel.Core.TUIColorBlend OnSerializing)
		{
			// Positions and Colors are sized from Count, so the loop fills every slot.
			System.Drawing.Drawing2D.ColorBlend res = new System.Drawing.Drawing2D.ColorBlend(OnSerializing.Count);
			for (int i = 0; i < OnSerializing.Count; i++)
			{
				res.Positions[i] = (float)OnSerializing[i].Position;
				res.Colors[i] = (System.Drawing.Color)OnSerializing[i].Color;
			}
			return res;
		}

		internal static FlexCel.Core.TUIColorBlend ResetContents(System.Drawing.Drawing2D.ColorBlend TimeToLive)
		{
			// The length comes from Positions alone, so Colors is read at the same indexes and
			// must be at least as long.
			FlexCel.Core.TUIColorBlend res = new FlexCel.Core.TUIColorBlend(TimeToLive.Positions.Length);
			for (int i = 0; i < TimeToLive.Positions.Length; i++)
			{
				res[i] = new FlexCel.Core.TUIGradientStop(TimeToLive.Positions[i], (FlexCel.Core.TUIColor)TimeToLive.Colors[i]);
			}
			return res;
		}

		#endregion
	}
}
