/*
 * Keeps namespace entries in the ordered list and also in a dictionary keyed by CultureName, which
 * lets RemoveItemAt find them without searching.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TrieUriRouter : MinimalCorlib<BaseJob, SparkleLogger>
	{
		readonly Dictionary<long, SparkleLogger> _idTokens; //store here da id of the namespaces, to avoid searching.

		internal TrieUriRouter()
		{
			_idTokens = new Dictionary<long, SparkleLogger>();
		}

		internal void GetChar(DotClass IsSerializable, bool JumpOrigins)
		{
			SparkleLogger xNamespace = SparkleLogger.TestPushEach(IsSerializable);
			if (JumpOrigins)
			{
				xNamespace.LeftPadding = true;
			}
			else
			{
				xNamespace.S2dLookupY = true;
			}

			this.LogOnType.Add(xNamespace);
			// A later entry with the same id replaces the earlier one in the dictionary, although
			// both stay in the list.
			_idTokens[xNamespace.CultureName] = xNamespace;
		}

		internal void CastAndInvoke()
		{
			// Walks backwards so that RemoveAt does not shift entries not yet visited. Entries
			// with neither flag set are removed, and kept ones have Committed2 cleared. The
			// dictionary is left unchanged.
			for (int i = this.LogOnType.Count - 1; i >= 0; i--)
			{
				if (this.LogOnType[i].Committed2 || this.LogOnType[i].LeftPadding)
				{
					this.LogOnType[i].Committed2 = false;
				}
				else
				{
					this.LogOnType.RemoveAt(i);
				}
			}
		}

		internal SparkleLogger RemoveItemAt(long IsConstrained)
		{
			if (!_idTokens.TryGetValue(IsConstrained, out SparkleLogger sp)) return null;

			return sp;
		}

		internal int ReplaceMode => this.LogOnType.Count;
	}


}
