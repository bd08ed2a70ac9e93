/*
 * Int-to-bool map whose indexer gives false for missing keys instead of throwing; setting a key
 * adds or overwrites it.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class PropertyKey : Dictionary<int, bool>
	{
		public bool this[int LoadedSchemas]
		{
			get
			{
				if (!base.TryGetValue(LoadedSchemas, out var flag))
				{
					return false;
				}
				return flag;
			}
			set
			{
				base[LoadedSchemas] = value;
			}
		}
	}
}
