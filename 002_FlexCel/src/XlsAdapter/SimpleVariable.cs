using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Helper class for calculating a graph.
    /// </summary>
    internal class SimpleVariable<T> where T: ProcessOutput
    {
        private BsonConstants<T> WordSpan;

        /// <summary>
        /// Adds an edge to the graph.
        /// </summary>
        public void ReadOperand(T IsSerializable)
        {
            if (WordSpan == null)
            {
                WordSpan = new BsonConstants<T>(IsSerializable);
                return;
            }

            // Each added edge may replace the root node, so the returned node is stored.
            WordSpan = WordSpan.GetPoint(IsSerializable);
        }

        /// <summary>
        /// Returns null, with a null region, when no edge has been added since the last reset.
        /// </summary>
        public List<T> GetFileContent(int JumpOrigins, int IsConstrained, out ProcessOutput NewStartDate)
        {
            if (WordSpan == null)
            {
                NewStartDate = null;
                return null;
            }
            return WordSpan.InterpretToken(JumpOrigins, IsConstrained, out NewStartDate);
        }

        internal void KeywordCompare()
        {
            WordSpan = null;
        }

        /// <summary>
        /// Runs the provided method on the edges of the graph.
        /// </summary>
        /// <param name="Venues">Method to run </param>
        internal void BoolBasic(int EventTypes, int TestCollection, int ScrolledWindow, int LuisServiceIds, bool ProfileName, Action<T> Venues)
        {
            if (WordSpan == null) return;
            WordSpan.TranslateSkip(EventTypes, TestCollection, ScrolledWindow, LuisServiceIds, ProfileName, Venues);
        }
    }
}
#pragma warning restore 1591
