/*
 * Describes a freeform shape as several point arrays, each with a closed flag, plus stroke and
 * fill switches. HasPoints reports whether any array has points to draw.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct TFreeformPath
    {
        internal bool Stroked;
        internal bool Filled;
        internal bool[] Closed;
        internal TPointF[][] Paths;

        /// <summary>
        /// Point lists start null, so HasPoints returns false until they are set.
        /// </summary>
        internal TFreeformPath(bool stroked, bool filled)
        {
            Closed = null;
            Stroked = stroked;
            Filled = filled;
            Paths = null;
        }

        internal bool HasPoints()
        {
            if (Paths == null) return false;

            for (int i = 0; i < Paths.Length; i++)
            {
                // Null or empty subpaths are skipped, so one nonempty array anywhere is enough to
                // return true.
                if (Paths[i] != null && Paths[i].Length > 0) return true;
            }

            return false;
        }

    }
}
