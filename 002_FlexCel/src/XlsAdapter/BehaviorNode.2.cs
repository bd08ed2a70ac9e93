/*
 * Holds an ordered list of T items and forwards each operation to every non-null item in that
 * list. Null entries are kept in place, so item positions stay stable. Test2x3 builds copies into
 * another node through each item's ReverseMap. The list is exposed directly through OAuthVersion,
 * so callers add and remove items themselves.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class BehaviorNode<K, T> where K : Slink32 where T: HueFunction<K>
	{
		private List<T> SingleNodeWeb;

		internal BehaviorNode()
		{
			SingleNodeWeb = new List<T>();
		}

		internal List<T> OAuthVersion
		{
			get
			{
				return SingleNodeWeb;
			}
		}

		internal void Primitives2(TXlsCellRange allAfter, int value, int value_1, AdHocHandler optionalValue)
		{
			for (int i = 0; i < OAuthVersion.Count; i++)
			{
				T o = OAuthVersion[i];
				if (o != null) o.Rebase(allAfter, value, value_1, optionalValue);
			}
		}

		internal void WriteToFile(TXlsCellRange reverseOrder, int listItemText, int dummyProp, AdHocHandler baseString)
		{
			for (int i = 0; i < OAuthVersion.Count; i++)
			{
				T o = OAuthVersion[i];
				if (o != null) o.Open16(reverseOrder, listItemText, dummyProp, baseString);
			}
		}

		/// <summary>
		/// Appends to the target list, so items already there are kept; each copy comes from
		/// ReverseMap, and null items are copied as null.
		/// </summary>
		internal virtual void Test2x3(BehaviorNode<K, T> personal, AdHocHandler camelCased)
		{
			for (int i = 0; i < SingleNodeWeb.Count; i++)
			{
				T o = SingleNodeWeb[i];
				personal.SingleNodeWeb.Add(o == null ? default(T) : (T)o.ReverseMap(camelCased));
			}
		}

		internal void NewTestEvent(int subSomething, int endCount, BsonDouble uptime)
		{
			for (int i = 0; i < OAuthVersion.Count; i++)
			{
				T o = OAuthVersion[i];
				if (o != null) o.IsDayExcluded(subSomething, endCount, uptime);
			}
		}
	}
}
