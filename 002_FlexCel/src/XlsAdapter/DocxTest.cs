/*
 * Holds a string, a LeafChar and an optional array of SortTypeFlag records. XmlAndHtml builds a
 * new container, shares the string, and rebuilds the array by calling SetData on each record.
 * TriggerWrapper orders the records by TitleProperty.
 */
using System;
namespace FlexCel.XlsAdapter
{
	internal class AmbrosiaInput
	{
		internal string Allocations = null;
		internal SortTypeFlag[] TrampType = null;
		public LeafChar Seconds;

		internal void WriteFlyweight(CachedResource HttpForbidden)
		{
			// The field is passed by ref, so the helper can reassign it.
			LeafChar.HandleInclude(ref Seconds, HttpForbidden);
			// No stream to delete.
		}
		
		#region IDeepCloneable Members

		internal AmbrosiaInput XmlAndHtml()
		{
			AmbrosiaInput Result =new AmbrosiaInput();
			Result.Allocations = this.Allocations;
			Result.Seconds = LeafChar.BindSingle(Seconds);
			if (this.TrampType != null)
			{
				Result.TrampType = new SortTypeFlag[TrampType.Length];
				for (int i=0; i<TrampType.Length; i++)
				{
					Result.TrampType[i] = TrampType[i].SetData();
				}
			}
			return Result;
		}

		#endregion

	}
	
	internal class SortTypeFlag
	{
		internal string DefaultHost;
		internal object LeaseLost = null;
		internal long TitleProperty;


		#region IDeepCloneable Members

		internal SortTypeFlag SetData()
		{
			SortTypeFlag Result =new SortTypeFlag();
			Result.DefaultHost = DefaultHost;
			// LeaseLost is an object reference, so the copy points to the same instance.
			Result.LeaseLost = LeaseLost;
			Result.TitleProperty = TitleProperty;
			return Result;
		}

		#endregion

		
	}

	internal class TriggerWrapper : System.Collections.Generic.IComparer<SortTypeFlag>
	{
		#region IComparer<T> Members

		public int Compare(SortTypeFlag x, SortTypeFlag y)
		{
			// Nulls sort first, and two nulls are equal; otherwise 3 against 7 gives a negative
			// result.
			if (x == null) 
			{
				if (y == null) 
					return 0; 
				else 
					return -1;
			}
			if (y == null) return 1;
			return x.TitleProperty.CompareTo(y.TitleProperty);
		}

		#endregion
	}
}
