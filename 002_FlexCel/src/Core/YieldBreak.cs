/*
 * Trie node whose children are kept in a SortedList keyed by character, using the comparer passed
 * in, so that comparer decides which characters share a child. TestClient marks a node where a
 * stored string ends.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Internal class for text matching. Each node holds its child nodes, one per character.
	/// </summary>
	internal class YieldBreak
	{
		SortedList<char, YieldBreak> OperatorsMask;

		bool InnerRegister;
		public YieldBreak(IComparer<char> Matchers)
		{
			OperatorsMask = new SortedList<char, YieldBreak>(Matchers);
		}

		public YieldBreak WriteRowCount(char TypeKeyword)
		{
			YieldBreak ret;
			if (OperatorsMask.TryGetValue(TypeKeyword, out ret)) return ret;

			// A new child reuses the parent's comparer, so every node in one trie matches
			// characters the same way.
			ret = new YieldBreak(OperatorsMask.Comparer);
			OperatorsMask.Add(TypeKeyword, ret);
			return ret;

		}

		/// <summary>
		/// Read-only lookup: returns null instead of creating a node when the character has no
		/// child.
		/// </summary>
		public YieldBreak LoadFullName(char HasOutput)
		{
			YieldBreak ret;
			if (OperatorsMask.TryGetValue(HasOutput, out ret)) return ret;
			return null;
		}

		public bool TestClient
		{
			get { return InnerRegister; }
			set { InnerRegister = value; }
		}
	}
}
