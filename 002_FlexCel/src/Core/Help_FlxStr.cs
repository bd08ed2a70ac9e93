/*
 * Builds a character trie. Each FloatParser node keeps its children in a sorted list keyed by
 * character, under a comparer shared across the whole tree, and IntProperty marks a node.
 * RoundFunction supplies case-insensitive ordering by comparing upper-cased characters. TraceTest
 * walks to a child and creates it when absent, while ThisCall only looks a child up and returns
 * null if there is none.
 */
#nullable enable

using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	class RoundFunction : IComparer<char>
	{
		#region IComparer<char> Members

		public int Compare(char Subscriptions, char ReleaseNotes)
		{
			return char.ToUpper(Subscriptions).CompareTo(char.ToUpper(ReleaseNotes));
		}

		#endregion
	}

    class FloatParser
    {
        SortedList<char, FloatParser> ResourceXml;
        bool Wildcard;

        public FloatParser(IComparer<char> BaseDate)
        {
            ResourceXml = new SortedList<char, FloatParser>(BaseDate);
        }

        public FloatParser TraceTest(char ShouldRefresh)
        {
            FloatParser? V;
            if (ResourceXml.TryGetValue(ShouldRefresh, out V))
            {
                return V;
            }
            // The new child reuses this node's comparer, so every level of the trie follows the
            // same case rule.
            V = new FloatParser(ResourceXml.Comparer);
            ResourceXml.Add(ShouldRefresh, V);
            return V;
        }

        public FloatParser? ThisCall(char AnotherValue)
        {
            FloatParser? V;
            if (ResourceXml.TryGetValue(AnotherValue, out V))
            {
                return V;
            }
            return null;
        }

        public bool IntProperty { get => Wildcard; set => Wildcard = value; }
    }
}
