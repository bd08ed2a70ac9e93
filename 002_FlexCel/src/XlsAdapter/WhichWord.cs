/*
 * ListHelper wraps a list of DiscardedSym items and copies it item by item; Substitute is a
 * SubItem that copies its base state and its SetValueReport when present.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class ListHelper<T> where T : DiscardedSym
	{
		internal readonly List<T> StringEqual = new List<T>();
		public int QualifiedName{get {return StringEqual.Count;}}

		/// <summary>
		/// The new list holds the values that GetDbProvider returns for each item, rather than the
		/// original items.
		/// </summary>
		public ListHelper<T> RemoveGotos()
		{
			ListHelper<T> a = new ListHelper<T>();
			if (StringEqual != null)
			{
				for (int i = 0; i < StringEqual.Count; i++) a.StringEqual.Add((T)StringEqual[i].GetDbProvider());
			}
			
			return a;
		}
		public T this[int FavoriteCheese]
		{
			get
			{
				return StringEqual[FavoriteCheese];
			}

		}

		/// <summary>
		/// Returns its argument so callers can keep using the added item.
		/// </summary>
		public T OffsetPolygons(T RotateZoom)
		{
			StringEqual.Add(RotateZoom);
			return RotateZoom;
		}


		public void GetLocals(int AppDomainID)
		{
			StringEqual.RemoveAt(AppDomainID);
		}



	}


	internal class Substitute : SubItem
    {
		internal SetValueReport PostDecrement;

		internal Substitute NodesRemoved()
        {
			var cWS = new Substitute();
			TryGetHistory(cWS);
			if (PostDecrement != null) cWS.PostDecrement = PostDecrement.UpdateTreeFrom();
			return cWS;
        }

		internal override SubItem MinPowers()
        {
			return NodesRemoved();
        }
    }
}
