/*
 * Hands out a stable name for each distinct clip query. A repeated query gets the name it was
 * first given. A new query is appended and numbered from 1 in order of arrival, while the indexer
 * reads the list from 0.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class AdhocOutliner
	{
		readonly string ClipId;
		readonly Dictionary<SimpleQuery, int> QueryMap = new Dictionary<SimpleQuery, int>();
		readonly List<SimpleQuery> Queries = new List<SimpleQuery>();

		internal AdhocOutliner(string ClipId)
		{
			if (ClipId == null) this.ClipId = "";
			else this.ClipId = ClipId;
		}

		/// <summary>
		/// Adds a clip region to the list.
		/// </summary>
		/// <param name="clipRegion"></param>
		/// <returns></returns>
		internal string AddClip(SimpleQuery clipRegion)
		{
			int index;
			if (!QueryMap.TryGetValue(clipRegion, out index))
			{
				Queries.Add(clipRegion);
				// The stored number is the count after adding, so it is 1-based: the first query
				// gets 1 and the third gets 3.
				QueryMap[clipRegion] = Queries.Count;
				return ClipName(Queries.Count);
			}
			return ClipName(index);
		}

		public string ClipName(int ClientId)
		{
			// The number is padded to two digits, so with ClipId "a" query 3 gives "aclip03".
			return ClipId + "clip" + ClientId.ToString("00");
		}

		public int Count => Queries.Count;

		public SimpleQuery this[int index] => Queries[index];
	}
}
