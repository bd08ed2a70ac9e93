/*
 * Assigns 1-based ids to distinct MyEnum values and returns each as the prefix, then "clip", then
 * a two-digit number. A repeated value gets its first id back. The id n matches this[n - 1],
 * because the indexer is 0-based.
 */
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class AtomicLong
	{
		private readonly string Shared;

		private readonly Dictionary<MyEnum, int> HasFieldRVA = new Dictionary<MyEnum, int>();

		private readonly List<MyEnum> McNamespace = new List<MyEnum>();

		public int IsReadyForSend => McNamespace.Count;

		public MyEnum this[int ExceptionCode] => McNamespace[ExceptionCode];

		internal AtomicLong(string FilterSettings)
		{
			if (FilterSettings == null)
			{
				Shared = "";
			}
			else
			{
				Shared = FilterSettings;
			}
		}

		internal string ASeqIEnumWorks(MyEnum DeliveryDate)
		{
			if (HasFieldRVA.TryGetValue(DeliveryDate, out var value))
			{
				return Master(value);
			}
			McNamespace.Add(DeliveryDate);
			HasFieldRVA[DeliveryDate] = McNamespace.Count;
			return Master(McNamespace.Count);
		}

		public string Master(int NextRowKey)
		{
			// A prefix of "p" and id 3 give "pclip03". Ids above 99 simply get more digits, so 100
			// gives "pclip100".
			return Shared + "clip" + NextRowKey.ToString("00");
		}
	}
}
