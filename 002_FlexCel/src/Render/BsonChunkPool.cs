/*
 * Gives each distinct TextType a number in the order it is first seen. Each number becomes an id
 * made of the prefix, "clip" and the number padded to two digits, and a repeated value gets its
 * existing id back.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class BsonChunkPool
	{
		readonly string IdPrefix;
		
		readonly Dictionary<TextType, int> dictionary = new Dictionary<TextType, int>();
		readonly List<TextType> paths = new List<TextType>();
		
		internal BsonChunkPool (string idPrefix)
		{
            if (idPrefix == null)
            {
                this.IdPrefix = "";
                return;
            }

            IdPrefix = idPrefix;
		}

		internal string ReadReference(TextType newPath)
		{
			int p;
			if (dictionary.TryGetValue(newPath, out p)) return AddInterface(p);

			paths.Add(newPath);
			// Numbering starts at 1 while the indexer starts at 0, so paths[0] is named "clip01".
			dictionary[newPath] = paths.Count;
			return AddInterface(paths.Count);
		}

		public string AddInterface(int p)
		{
			return string.Concat(IdPrefix, "clip", p.ToString("00"));
		}

		public int ChildRules => paths.Count;

        public TextType this[int i] => paths[i];
    }
}
