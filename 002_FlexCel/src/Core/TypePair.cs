using System;
using System.Collections.Generic;
#pragma warning disable 1591

namespace FlexCel.Core
{
    /// <summary>
    /// A helper class to quickly find previous structures
    /// </summary>
    internal class TypePair
    {
        /// <summary>
        /// Upper bound on cached format pairs; once exceeded the whole cache is dropped rather than
        /// trimmed, so memory stays bounded.
        /// </summary>
        private const int MaxCachedFormats = 1024;

        private readonly Dictionary<LayerPosition, FormatChunk> FormatCache;
        private readonly CronExpression ChunkCache;


        #region Constructors
        /// <summary>
        /// Creates a new TypePair object
        /// </summary>
        internal TypePair()
        {
            FormatCache = new Dictionary<LayerPosition, FormatChunk>();
            ChunkCache = new CronExpression();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Retrieves a previous formatting.
        /// </summary>
        /// <param name="XF1">XF of format1</param>
        /// <param name="XF2">XF of format2</param>
        /// <param name="Ext1">Extended format of format1</param>
        /// <param name="vXF">Out parameter for vXF</param>
        /// <returns></returns>
        internal bool OrderMembers(int XF1, ProxyDetector Ext1, int XF2, out FormatChunk vXF)
        {
            // Lookup key combines both XF indexes and the extended format of the first; order
            // matters, so (A,B) and (B,A) are separate entries.
            return FormatCache.TryGetValue(new LayerPosition(XF1, Ext1, XF2), out vXF);
        }

        /// <summary>
        /// Stores a formatting to speed up the creation of new formattings.
        /// </summary>
        /// <param name="XF1">XF of format1</param>
        /// <param name="Ext1">MultiCache Index of Format1</param>
        /// <param name="XF2">XF of format2</param>
        /// <param name="vxf">vXFExt of formattings 1 and 2</param>
        internal void DropDatabase(int XF1, ProxyDetector Ext1, int XF2, FormatChunk vxf)
        {
            // Clearing happens before the add, so the count can reach one over the limit before
            // the next call empties it.
            if (FormatCache.Count > MaxCachedFormats) FormatCache.Clear();
            // Add throws on a duplicate key, so callers must check with OrderMembers first.
            FormatCache.Add(new LayerPosition(XF1, Ext1, XF2), vxf);
        }

        internal CountComparer TestGroupJoin(LeafDimArray pd, byte rs, bool keepqt)
        {
            SparkleChange knownChild;
            // Returns the cached object when the same three inputs were seen before, so equal
            // requests share one instance.
            if (ChunkCache.AddChildren(pd, rs, keepqt, out knownChild)) return knownChild;
            knownChild = new SparkleChange(pd, rs, keepqt);
            ChunkCache.GetAccessToken(pd, rs, keepqt, knownChild);
            return knownChild;
        }
        #endregion
    }
}
