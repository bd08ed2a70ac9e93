/*
 * A single-string holder and a list type for collecting them.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class NoLRUCache 
	{
		public NoLRUCache(string SASToken)
		{
			LocalCaptures = SASToken;
		}
		public string LocalCaptures;
	}

	internal class SparkleAbout : List<NoLRUCache>
	{
		public SparkleAbout()
			: base()
		{
		}
	}


}
