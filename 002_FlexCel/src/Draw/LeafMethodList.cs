/*
 * Converts between FlexCel drawing types and System.Drawing types for the GDI+ canvas: points,
 * float matrices, color arrays and color blends. Each converter copies element by element into a
 * new array. A null input array gives an empty result. ShiftByte also sends every point through
 * Projector.ToExpression before converting it.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Draw
{
    internal static class LeafMethodList
    {
        /// <summary>
        /// Converts to float points, and can return null so callers skip the drawing.
        /// </summary>
        public static System.Drawing.PointF[] ShiftByte(TPointF[] Points)
        {
            bool AllInvalid = true;
            System.Drawing.PointF[] PF = new System.Drawing.PointF[Points.Length];
            for (int i = 0; i < Points.Length; i++)
            {
                // Passing the array element by reference lets ToExpression change the caller's own
                // Points array in place. The result is null when every call returns true, and that
                // includes an empty input.
                if (!Projector.ToExpression(ref Points[i]))
                    AllInvalid = false;
                PF[i] = new System.Drawing.PointF((float)Points[i].X, (float)Points[i].Y);
            }

            if (AllInvalid) return null;
            return PF;
        }

        /// <summary>
        /// Widens each float to double, for example the six elements of a GDI+ matrix.
        /// </summary>
        internal static double[] ComputeHash(float[] Elements)
        {
            if (Elements == null) return new double[] { };
			double[] Result = new double[Elements.Length];
			for (int iE = 0; iE < Elements.Length; iE++)
			{
				Result[iE] = Elements[iE];
			}
			return Result;

        }


        /// <summary>
        /// Each element is copied through the implicit conversion from TUIColor to
        /// System.Drawing.Color.
        /// </summary>
        internal static System.Drawing.Color[] ToCamelCase(TUIColor[] Colors)
        {
            if (Colors == null) return new System.Drawing.Color[] { };
			System.Drawing.Color[] ret = new System.Drawing.Color[Colors.Length];
			for (int i = 0; i < Colors.Length; i++)
			{
				ret[i] = Colors[i];
			}
			return ret;
        }

		/// <summary>
		/// Reverse of ToCamelCase, using the implicit conversion back to TUIColor.
		/// </summary>
		internal static TUIColor[] PageDown(System.Drawing.Color[] Colors)
		{
			if (Colors == null) return new TUIColor[]{};
			TUIColor[] ret = new TUIColor[Colors.Length];
			for(int i = 0; i < Colors.Length; i++)
			{
				ret[i] = Colors[i];
			}
			return ret;
		}

        /// <summary>
        /// Copies positions and colors pairwise into a GDI+ ColorBlend of the same count.
        /// </summary>
        internal static System.Drawing.Drawing2D.ColorBlend TestGuid(TUIColorBlend Blend)
        {
			System.Drawing.Drawing2D.ColorBlend Result = new System.Drawing.Drawing2D.ColorBlend(Blend.Count);
			for(int iP = 0; iP < Blend.Count; iP++)
			{
				Result.Positions[iP] = (float)Blend[iP].Position;
				Result.Colors[iP] = Blend[iP].Color;
			}
			return Result;
        }

		/// <summary>
		/// The result is sized by Positions, so Colors must have at least as many entries.
		/// </summary>
		internal static TUIColorBlend BindToName(System.Drawing.Drawing2D.ColorBlend Blend)
		{
			TUIColorBlend Result = new TUIColorBlend(Blend.Positions.Length);
			for (int iP = 0; iP < Blend.Positions.Length; iP++)
			{
				Result[iP] = new TUIGradientStop(Blend.Positions[iP], Blend.Colors[iP]);
			}
			return Result;

		}
    }
}
