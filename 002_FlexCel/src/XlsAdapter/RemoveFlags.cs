/*
 * Typed list wrapper over FieldFill items. FindMethod appends and returns the item, ReadElement
 * removes by index, the indexer reads by index, and IsValidCss gives the count. NodesInserted
 * builds a new wrapper holding each item's GenNonProto() result in the same order.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class RemoveFlags<T> where T: FieldFill
	{
		internal readonly System.Collections.Generic.List<T> PARTIAL = new System.Collections.Generic.List<T>();
		public int IsValidCss {get {return PARTIAL.Count;}}

		public RemoveFlags<T> NodesInserted()
		{
			RemoveFlags<T> res = new RemoveFlags<T>();
			
			if (PARTIAL != null)
			{
				for (int i = 0; i < PARTIAL.Count; i++)
				{
					res.PARTIAL.Add((T)PARTIAL[i].GenNonProto());
				}
			}
			return res;
		}

		public T this[int AuthorID]
		{
			get{return PARTIAL[AuthorID];}
		}


		public T FindMethod(T AddPackage)
		{
			PARTIAL.Add(AddPackage);
			return AddPackage;
		}

		public void ReadElement(int BasePath)
		{
			PARTIAL.RemoveAt(BasePath);
		}
	}
}
