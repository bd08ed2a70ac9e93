/*
 * Pairs a content string with an optional callback that produces extra text from a writer and an
 * id source.
 */
using System;

namespace FlexCel.Pdf
{
	internal struct ShortParser
	{
		public readonly string Linked;
		public readonly Func<SimpleObjectC, ArraySeq_bool, string> Timezone;

		public ShortParser(string IsHoisted, Func<SimpleObjectC, ArraySeq_bool, string> CacheManager)
		{
			Linked = IsHoisted;
			Timezone = CacheManager;
		}
	}
}
