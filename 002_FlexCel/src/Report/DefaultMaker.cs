/*
 * A dictionary from int to bool whose indexer returns false for a missing key instead of throwing.
 * Setting a key adds it or overwrites it.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class DefaultMaker : Dictionary<int, bool>
	{
		public DefaultMaker()
		{

		}

		public new bool this[int key] 
		{
			get
			{
				bool result;
				if (!TryGetValue(key, out result)) return false;

				return result;
			}
			set
			{
				base[key] = value;
			}
		}
	}
}
