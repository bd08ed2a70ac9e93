/*
 * Tracks which int keys have been seen.
 */
#region Using directives

using System.Collections.Generic;

#endregion

namespace FlexCel.Render
{
    internal class Utility
    {
        /// <summary>
        /// True only if every key from InvertedList to InvertedList+Representation-1 is present; a
        /// count of 0 or less gives true. A missing key is recorded only for a count of 1, so (5,
        /// 1) returns false once and true afterwards; longer spans add nothing.
        /// </summary>
        internal bool GitLocalConfig(int InvertedList,  int Representation)
        {
            for (int DefaultId = 0; DefaultId < Representation; DefaultId++)
                if (!Parmcount.ContainsKey(InvertedList + DefaultId))
                {
                    if (Representation == 1)
                        Parmcount.Add(InvertedList, true);
                    return false;
                }

            return true;
        }

		#region Private Fields (1)
		private readonly Dictionary<int, bool> Parmcount = new Dictionary<int, bool>();
		#endregion Private Fields
	}
}
