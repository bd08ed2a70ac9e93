using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A number reference (numRef: f, numCache) or a number literal (numLit: the cache alone) of an
	/// xlsx chart, as the chart reader fills it and the writer writes it.
	/// </summary>
	internal class TXlsxNumberRef : FileActions
	{
		internal CancelStrings aa5d056dca681436fa57a4de5f42958b2;

		/// <summary>
		/// A copy with its own formula and cache.
		/// </summary>
		internal TXlsxNumberRef AppendChild()
		{
			TXlsxNumberRef result = new TXlsxNumberRef();
			GenTypedArg(result);
			if (aa5d056dca681436fa57a4de5f42958b2 != null) result.aa5d056dca681436fa57a4de5f42958b2 = aa5d056dca681436fa57a4de5f42958b2.PushMode();
			return result;
		}

		internal override FileActions DetokenizeUrl() { return AppendChild(); }
	}
}
