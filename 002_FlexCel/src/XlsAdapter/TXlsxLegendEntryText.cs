using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The text properties of a legend entry (<see cref="TXlsxLegendEntry"/>). A value type: plain assignment shares
	/// the text body, <see cref="Copy"/> gives one of its own.
	/// </summary>
	internal struct TXlsxLegendEntryText
	{
		/// <summary>Text properties of the entry (txPr).</summary>
		internal TShapeTextBody ReadTransfer;

		/// <summary>
		/// Returns a copy with its own text properties.
		/// </summary>
		internal TXlsxLegendEntryText Copy()
		{
			return new TXlsxLegendEntryText { ReadTransfer = ReadTransfer.PeekMessage() };
		}

		/// <summary>The text properties, under the chart writer's name.</summary>
		internal TShapeTextBody d56f9d39649904744bef0832b57d553b8 => ReadTransfer;
	}
}
