using System;


using System.Drawing;




using FlexCel.Core;



namespace FlexCel.Draw

{
    /// <summary>

    /// Converts between FlexCel drawing types and GDI+ drawing types.

    /// </summary>

    internal static class BazViewModel

    {



        /// <summary>

        /// Converts an array of points to GDI+ points.

        /// </summary>

        /// <param name="s">Points to convert.</param>

        /// <returns>The converted points, or null if every point was discarded.</returns>

        public static System.Drawing.PointF[] SetCapacity(TPointF[] s)

        {

            // The result is null only when every point is rejected. Otherwise rejected points are
            // still kept in the output.
            bool empty = true;

            PointF[] result = new PointF[s.Length];

            for (int i = 0; i < s.Length; i++)

            {

                // CreateElement may change the point in the caller's array, because the element is
                // passed by reference.
                if (!FakeRequest.CreateElement(ref s[i])) empty = false;

                result[i] = new PointF((Single)s[i].X, (Single)s[i].Y);

            }



            if (empty) return null;

            return result;

        }



        /// <summary>

        /// Converts an array of floats to an array of doubles.

        /// </summary>

        /// <param name="s">Values to convert.</param>

        /// <returns>An array with the values converted. Empty if s is null.</returns>

        internal static double[] AddResult(float[] s)

        {

            if (s == null) return new double[]{};

            double[] result = new double[s.Length];

            for (int i = 0; i < s.Length; i++)

            {

                result[i] = s[i];

            }

            return result;

        }



        /// <summary>

        /// Converts an array of TUIColor to an array of GDI+ colors.

        /// </summary>

        /// <param name="s">Colors to convert.</param>

        /// <returns>An array with the colors converted. Empty if s is null.</returns>

        internal static System.Drawing.Color[] IsPrimType(TUIColor[] s)

        {

            if (s == null) return new System.Drawing.Color[] { };

            System.Drawing.Color[] result = new System.Drawing.Color[s.Length];

            for (int i = 0; i < s.Length; i++)

            {

                result[i] = (System.Drawing.Color)s[i];

            }

            return result;

        }



        /// <summary>

        /// Converts an array of GDI+ colors to an array of TUIColor.

        /// </summary>

        /// <param name="s">Colors to convert.</param>

        /// <returns>An array with the colors converted. Empty if s is null.</returns>

        internal static TUIColor[] RequiresClaims(System.Drawing.Color[] s)

        {

            if (s == null) return new TUIColor[] { };

            TUIColor[] result = new TUIColor[s.Length];

            for (int i = 0; i < s.Length; i++)

            {

                result[i] = (TUIColor)s[i];

            }

            return result;

        }



        /// <summary>

        /// Converts a TUIColorBlend structure to a ColorBlend structure

        /// </summary>

        /// <param name="cb">TUIColorBlend to get the values from.</param>

        /// <returns>A ColorBlend copied from the TUIColorBlend.</returns>

        internal static System.Drawing.Drawing2D.ColorBlend ForMethod(TUIColorBlend cb)

        {

            System.Drawing.Drawing2D.ColorBlend result = new System.Drawing.Drawing2D.ColorBlend(cb.Count);

            for (int i = 0; i < cb.Count; i++)

            {

                result.Positions[i] = (Single)cb[i].Position;

                result.Colors[i] = (System.Drawing.Color)cb[i].Color;

            }

            return result;

        }



        /// <summary>

        /// Converts a ColorBlend structure to a TUIColorBlend structure

        /// </summary>

        /// <param name="cb">ColorBlend to get the values from.</param>

        /// <returns>A TUIColorBlend copied from the ColorBlend.</returns>

        internal static TUIColorBlend NameConflict2(System.Drawing.Drawing2D.ColorBlend cb)

        {

            // Colors is assumed to be at least as long as Positions.
            TUIColorBlend result = new TUIColorBlend(cb.Positions.Length);

            for (int i = 0; i < cb.Positions.Length; i++)

            {

                result[i] = new TUIGradientStop(cb.Positions[i], (TUIColor)cb.Colors[i]);

            }

            return result;

        }

    }

}
