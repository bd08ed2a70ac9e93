using FlexCel.Core;
using Android.Graphics;

namespace FlexCel.Draw
{
    /// <summary>
    /// Helpers for canvas scaling and geometry conversion.
    /// </summary>
    internal static class EventReader
    {
        /// <summary>
        /// Saves the canvas state and scales it from points to the given resolution.
        /// </summary>
        public static void DefineValue(Canvas DC,double PageCanvasPageBox)
        {
            // Saves the canvas before scaling so a later Restore can undo the scale.
            DC.Save();

            // Converts points to pixels. Example: at 144 dpi the scale is 2.
            DC.Scale((float)(PageCanvasPageBox / 72.0), (float)(PageCanvasPageBox / 72.0));
        }
        public static Rect Close2(int Left, int Top, int Width, int Height)
        {
            return new Rect(Left, Top, Left + Width, Top + Height);
        }
        /// <summary>
        /// Flattens points into x,y pairs. Example: 3 points give 6 floats.
        /// </summary>
        public static float[] PathIsRoot(TPointF[] pts)
        {
            float[] res = new float[pts.Length * 2];
            for (int i = 0; i < pts.Length; i++)
            {
                res[i * 2] = (float)pts[i].X;
                res[i * 2 + 1] = (float)pts[i].Y;
            }
            return res;
        }
    }
}
