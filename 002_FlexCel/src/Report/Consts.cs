/*
 * Ordered list of Authenticator items that remembers how far FindRelated has been applied.
 */
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class Consts : IEnumerable<Authenticator>
	{
		private readonly List<Authenticator> SnXdata;

		private int IsReference;

		internal Consts()
		{
			SnXdata = new List<Authenticator>();
			IsReference = 0;
		}

		internal void AssetRewrite(Authenticator Config)
		{
			SnXdata.Add(Config);
		}

		/// <summary>
		/// Calls FindRelated only on items added since the previous call, then moves the marker to
		/// the end. With 3 items the first call handles indexes 0–2; after 2 more are added, the
		/// next call handles only 3 and 4.
		/// </summary>
		internal void NameEndsWith(int LocalVarToken, int PoolSize)
		{
			int Count = SnXdata.Count;
			for (int Expr = IsReference; Expr < Count; Expr++)
			{
				SnXdata[Expr].FindRelated(LocalVarToken, PoolSize);
			}
			IsReference = Count;
		}

		public IEnumerator GetEnumerator()
		{
			return SnXdata.GetEnumerator();
		}

		IEnumerator<Authenticator> IEnumerable<Authenticator>.GetEnumerator()
		{
			return SnXdata.GetEnumerator();
		}
	}
}
