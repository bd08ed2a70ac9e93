#region Using Directives
using System;
#endregion //Using Directives

namespace FlexCel.Pdf
{
    internal static class SimpleCommand
    {
        /// <summary>
        /// Packs two entries into one key: the first goes in the high 16 bits. For example, 3 and 5
        /// give 3 * 65536 + 5 = 196613. Order matters, so (3,5) and (5,3) give different keys. Keys
        /// stay distinct only while the second value is between 0 and 65535.
        /// </summary>
        public static uint ShowNode(long DotLocation, long OmitRootObject)
        {
            return (uint)((DotLocation << 16) + OmitRootObject);
        }

        #region outlineTotalTime

        /// <summary>
        /// Returns the i-eth element of an outline array, clamping the index to the array bounds and returning 0 if the array is empty.
        /// </summary>
        /// <param name="funnelScaleIndex">Index.</param>
        /// <param name="callStackMemLimit">An Outline array.</param>
        /// <returns>The element at the clamped index, or 0 if the array is empty.</returns>
        public static int SetCairoColor(int funnelScaleIndex, int[] callStackMemLimit)
        {
            // If out of bounds return the last value, if it is still out of bounds, return 0.
            if (funnelScaleIndex >= callStackMemLimit.Length) funnelScaleIndex = callStackMemLimit.Length - 1;
            if (funnelScaleIndex < 0) funnelScaleIndex = 0;

            // After clamping, the index can still be out of range only when the array is empty
            // (Length - 1 is -1, which was raised to 0).
            if (funnelScaleIndex >= callStackMemLimit.Length) return 0;

            return callStackMemLimit[funnelScaleIndex];
        }

        /// <summary>
        /// Adds the level values of all entries in outline, scaled to 1000 units per em, plus the values stored for each consecutive pair of entries.
        /// </summary>
        /// <param name="outline">Outline array.</param>
        /// <param name="outlineIsNotPath">When true, the values in levelDictionary for consecutive entries are added.</param>
        /// <param name="level">Level array.</param>
        /// <param name="levelDictionary">Dictionary with the value for each pair of consecutive entries.</param>
        /// <param name="unitsPerEm">Number of units that represent an EM, used to scale the values.</param>
        /// <param name="flags">Entries with their flag set are not added.</param>
        /// <returns>The total.</returns>
        public static double DependsOnMsmq(int[] outline, bool outlineIsNotPath, int[] level,
            TKerningPairs levelDictionary, double unitsPerEm, bool[] flags)
        {
            double result = 0;

            if (outline.Length == 0) return result;

            int currentIndex = outline[0];
            // flags is read in step with outline, so it must be at least as long as outline.
            if (!flags[0]) result += SetCairoColor(currentIndex, level) * 1000d / unitsPerEm; //Start does not have a line.

            for (int i = 1; i < outline.Length; i++)
            {
                int nextIndex = outline[i];
                double counterTime = 0;
                uint key = SimpleCommand.ShowNode(currentIndex, nextIndex);
                if (outlineIsNotPath && levelDictionary != null && levelDictionary.ContainsKey(key))
                {
                    // Scaled like the level values. For example, 50 with unitsPerEm 2048 adds
                    // about 24.4.
                    counterTime = levelDictionary[key] * 1000d / unitsPerEm;
                }
                if (!flags[i]) result += SetCairoColor(nextIndex, level) * 1000d / unitsPerEm + counterTime;
                // Advances even for flagged entries, so the next pair key still uses the flagged
                // entry as its first half.
                currentIndex = nextIndex;
            }

            return result;
        }

        #endregion //outlineTotalTime

    }
}
