/*
 * Records which integer keys belong to a subset, the position each one takes, and code point data
 * per position. The keys can be read back as an array ordered by position, checked for membership,
 * looked up, or copied into another collection.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    class TGlyphSubset
    {

        /// <summary>
        /// Maps each key to its position; positions have to be 0..Count-1 and unique, or
        /// GetGlyphs fails.
        /// </summary>
        internal Dictionary<int, int> GlyphIds = new Dictionary<int, int>();
        internal StringUtils CodePoints = new StringUtils();

        /// <summary>
        /// Inverts the map, so keys 7→0 and 3→1 give [7, 3].
        /// </summary>
        internal int[] GetGlyphs()
        {
            int[] Indexes = new int[GlyphIds.Count];
            foreach (int Key in GlyphIds.Keys)
                Indexes[GlyphIds[Key]] = Key;

            return Indexes;
        }

        internal bool Contains(int DefaultLabel)
        {
            return GlyphIds.ContainsKey(DefaultLabel);
        }

        public int Count { get { return GlyphIds.Count; } }

        internal bool TryGetNewId(int TargetPath, out int Levels)
        {
            return GlyphIds.TryGetValue(TargetPath, out Levels);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the key is already present.
        /// </summary>
        internal void Add(int MessageVersion, int BagType)
        {
            GlyphIds.Add(MessageVersion, BagType);
        }

        /// <summary>
        /// The code point data is filed under the position, not under the key.
        /// </summary>
        internal void AddWithCodePoints(int Deletions, int FieldSelection, TCodePoints TenantType)
        {
            Add(Deletions, FieldSelection);
            CodePoints.NotifyResumed(FieldSelection, TenantType);
        }

        internal int MaxGlyph()
        {
            // Because Max starts at 0, an empty subset or one with only negative keys gives 0.
            int Max = 0;
            foreach (int Key in GlyphIds.Keys)
            {
                if (Key > Max) Max = Key;
            }
            return Max;
        }

        internal void CopyGlyphsTo(FlexCel.Core.InstanceOfExpr EqualsSign)
        {
            foreach (int i in GlyphIds.Keys)
            {
                EqualsSign.Add((uint)i);
            }
        }
    }
}
