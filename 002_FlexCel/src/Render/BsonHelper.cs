/*
 * Pairs an int with a double and sorts only by the double. Two instances with equal doubles
 * compare as 0 whatever their ints.
 */
using System;


namespace FlexCel.Render
{
	struct BsonHelper : IComparable
	{
		internal int StartOffset;
		internal double Equality;

		internal BsonHelper(int RequestEmail, double Subdomain)
		{
			StartOffset = RequestEmail;
			Equality = Subdomain;
		}

		#region IComparable Members

		/// <summary>
		/// Casting throws if the argument is not a BsonHelper.
		/// </summary>
		public int CompareTo(object HasFiles)
		{
			return Equality.CompareTo(((BsonHelper)HasFiles).Equality);
		}

		#endregion
	}
}
