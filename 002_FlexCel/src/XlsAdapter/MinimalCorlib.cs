/*
 * A collection of nodes of type T, each a GraphVizNode over K. It sends range, string and other
 * operations to every non-null node, and each node in turn forwards them to its own children.
 * GetException appends copies of these nodes to another collection.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MinimalCorlib<K, T> where K : ClassD where T : GraphVizNode<K>
	{
		readonly List<T> _collection;
		internal MinimalCorlib()
		{
			_collection = new List<T>();
		}

		/// <summary>
		/// Returns the live list itself, so subclasses such as TrieUriRouter add and remove nodes
		/// through it directly.
		/// </summary>
		internal List<T> LogOnType => _collection;

		internal void FetchChildren(TXlsCellRange BlobString, int KeepDragging, int IsConnecting, CoreTick TryEnd)
		{
			for (int num = 0; num < LogOnType.Count; num++)
			{
				T item = LogOnType[num];
				item?.EndpointFor(BlobString, KeepDragging, IsConnecting, TryEnd);
			}
		}

		internal void ReadAsXml(TXlsCellRange Producers, int ServerUrl, int ServerCount, CoreTick CounterName)
		{
			for (int num = 0; num < LogOnType.Count; num++)
			{
				T item = LogOnType[num];
				item?.EndPutBlock(Producers, ServerUrl, ServerCount, CounterName);
			}
		}

		internal void EnumFields(string AbsoluteUrl, string Param2)
		{
			for (int num = 0; num < LogOnType.Count; num++)
			{
				T item = LogOnType[num];
				item?.NoSemiColon2(AbsoluteUrl, Param2);
			}
		}

		internal virtual void GetException(MinimalCorlib<K, T> FakeEvents, CoreTick NestedDocument)
		{
			for (int i = 0; i < _collection.Count; i++)
			{
				// Items are appended after whatever FakeEvents already holds. Null slots stay
				// null, so positions match the source.
				FakeEvents._collection.Add(_collection[i] == null ? default(T) : (T)_collection[i].PostConvention(NestedDocument));
			}
		}




		internal void AsSource(int Tagline, int MyselfConst, SwitchElement RecordCount)
		{
			for (int num = 0; num < LogOnType.Count; num++)
			{
				T item = LogOnType[num];
				item?.ReOpenDb(Tagline, MyselfConst, RecordCount);
			}
		}
	}
}
