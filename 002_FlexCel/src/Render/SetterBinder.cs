/*
 * Carries two option flags plus optional arrays of point lists; HasPaths reports whether at least
 * one list actually holds points.
 */
using FlexCel.Render;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct SetterBinder
    {
        internal bool AllowNegative;
        internal bool RememberOriginal;
        internal bool[] Path;
        internal TPointF[][] Points;

        /// <summary>
        /// Path and Points start null, so HasPaths returns false until Points is assigned.
        /// </summary>
        internal SetterBinder(bool allowNegative, bool rememberOriginal)
        {
            Path = null;
            AllowNegative = allowNegative;
            RememberOriginal = rememberOriginal;
            Points = null;
        }

        internal bool HasPaths()
        {
            if (Points == null) return false;
            for (int i = 0; i < Points.Length; i++)
            {
                // Null and empty inner arrays are skipped, so {null, {}} gives false, while any
                // non-empty entry gives true.
                if (Points[i] != null && Points[i].Length > 0) return true;
            }
            return false;
        }
    }
}
