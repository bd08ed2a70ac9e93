/*
 * Keeps a list of items with count, indexer, add and remove-at access; OnKeyDown returns a new
 * wrapper holding SeqCountWorks of each item, in order.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class SparklePlugin<T> where T:SomethingC
{
	internal readonly List<T> IndexerAccess = new List<T>();

	public int SyncingFolder => IndexerAccess.Count;

	public SparklePlugin<T> OnKeyDown()
	{
		SparklePlugin<T> result = new SparklePlugin<T>();
		if (IndexerAccess != null)
		{
			for (int i = 0; i < IndexerAccess.Count; i++)
			{
				// The cast back to T throws if SeqCountWorks returns an object that is not a T.
				result.IndexerAccess.Add((T)IndexerAccess[i].SeqCountWorks());
			}
		}
		return result;

	}

	public T this[int index] => IndexerAccess[index];

	public T TestNameUnique(T range)
	{
		IndexerAccess.Add(range);
		return range;
	}

	public void TestValidate(int index)
	{
		IndexerAccess.RemoveAt(index);
	}
}
