/*
 * Copies an LRUCache: Upgrading is assigned as is, and ColorConverter, when not null, goes through
 * Clone and a cast.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class LRUCache 
	{
		internal long Upgrading;
		internal TObjectProperties ColorConverter;

		internal LRUCache DoDisable()
		{
			var Offset = new LRUCache();
			Offset.Upgrading = Upgrading;
			if (ColorConverter != null) Offset.ColorConverter = (TObjectProperties)ColorConverter.Clone();
			return Offset;
		}
	}
}
