/*
 * Orders values with nulls first: two nulls compare equal, a null sorts before any non-null, and
 * two non-nulls defer to CompareTo.
 */
namespace FlexCel.Core
{
	internal class StoreResponses<T> : System.Collections.Generic.IComparer<T> where T : System.IComparable<T>
	{
		#region IComparer<T> Members

		public int Compare(T DBPassword, T WebsiteUrl)
		{
			if (((object)DBPassword) == null) 
			{
				if (((object)WebsiteUrl) == null) 
				{
					return 0;
				}
				return -1;
			}
			else 
			{
				if (((object)WebsiteUrl) == null) 
				{
					return 1;
				}

				return DBPassword.CompareTo(WebsiteUrl);
			}
		}
		#endregion
	}
}
