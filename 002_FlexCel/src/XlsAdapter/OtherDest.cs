/*
 * Wraps a list of AjaxError-derived items; PutAsync copies it by adding each item's WriteBytes
 * result cast back to T.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class OtherDest<T> where T: AjaxError
	{
		internal readonly List <T> Executors = new List<T>();

		public int IsComment 
		{
			
			get {return Executors.Count;}
		}

		public OtherDest<T> PutAsync()
		{
			var Village = new OtherDest<T>();
			if (Executors != null) 
				for (int Neighbor = 0; Neighbor < Executors.Count; Neighbor++) Village.Executors.Add((T)Executors[Neighbor].WriteBytes());
			return Village;
		}

		public T this[int ProgressSpeed]
		{
			get {return Executors[ProgressSpeed];}
		}


		public T RenderCell(T AXFormats)
		{
			Executors.Add(AXFormats);
			return AXFormats;
		}

		public void EmptyIsNull(int MyLookup)
		{
			// RemoveAt shifts later items down one place; indexes outside 0 to IsComment minus 1
			// throw.
			Executors.RemoveAt(MyLookup);
		}
	}
}
