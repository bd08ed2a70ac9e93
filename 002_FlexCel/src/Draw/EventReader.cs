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
        /// Gives the start and end point of each segment as x,y pairs, as DrawLines reads them.
        /// Example: 3 points give 2 segments, 8 floats.
        /// </summary>
        public static float[] PathIsRoot(TPointF[] pts)
        {
            float[] res = new float[(pts.Length - 1) * 4];
            for (int i = 0; i < pts.Length - 1; i++)
            {
                res[i * 4] = (float)pts[i].X;
                res[i * 4 + 1] = (float)pts[i].Y;
                res[i * 4 + 2] = (float)pts[i + 1].X;
                res[i * 4 + 3] = (float)pts[i + 1].Y;
            }
            return res;
        }
    }
}
