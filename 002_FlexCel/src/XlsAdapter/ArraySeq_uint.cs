/*
 * Pairs a cell range with an integer, both fixed once the constructor sets them.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ArraySeq_uint
	{
		internal readonly FlexCel.Core.TXlsCellRange Scroll;
		internal readonly int CryptoKeyStore;

		internal ArraySeq_uint(FlexCel.Core.TXlsCellRange CounterHelp, int GlobalSettings)
		{
			Scroll = CounterHelp;
			CryptoKeyStore = GlobalSettings;
		}
	}
}
