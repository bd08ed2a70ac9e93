/*
 * Looks up the FeedElement items of a document, counted by PrivateWrite, by their type.
 * GetIntDefault and NameContains scan from the last item back, so the latest match wins.
 * MessageEvent scans forward and returns every match in order.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal abstract class ReadWrite: DocumentScript<CSharpLanguage>
	{
		#region Search
	
		/// <summary>
		/// Returns -1 when no item is of type T.
		/// </summary>
		internal int GetIntDefault<T>()  where T : FeedElement
		{
			for (int i = PrivateWrite -1 ; i >= 0; i--)
				if (this[i] as T != null)
					return i;
			return -1;
		}

		internal List<T> MessageEvent<T>() where T : FeedElement
		{
			List<T> Result = new List<T>();
			for (int i = 0; i < PrivateWrite ; i++)
			{
				T Item = this[i] as T;
				if (Item != null)
					Result.Add(Item);
			}
			return Result;
		}

		#endregion
	
		#region Methods
		internal abstract ReadWrite RequiresClaims(NLogEvent nPos);
		

		internal bool NameContains<T> (out T aItem) where T: FeedElement
		{
			for (int i = PrivateWrite - 1; i >= 0; i--)
			{
				aItem = this[i] as T;
				if (aItem != null)
					return true;
			}
			aItem = null;
			return false;
		}
		#endregion
	}
}
