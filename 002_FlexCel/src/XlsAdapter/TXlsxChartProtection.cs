namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The protection of an xlsx chart (the protection element of its chart space): five flags, each
	/// true when that part of the chart is locked. The chart reader sets them from the element's
	/// children, and the chart writer writes all five when the chart has a protection.
	/// </summary>
	internal class TXlsxChartProtection
	{
		/// <summary>chartObject: the chart object itself is locked.</summary>
		internal bool p77a79cf31f654af8b0ad26ae31bc75f2;

		/// <summary>data: the data of the chart is locked.</summary>
		internal bool cb849e8ef4f124257917f680a7530d86b;

		/// <summary>formatting: the formats of the chart are locked.</summary>
		internal bool m2aa2557d060643b2a1e59b5a2c4bf783;

		/// <summary>selection: the elements of the chart can't be selected.</summary>
		internal bool mbe2f633fc6b04f94b4bb7bc5fd755492;

		/// <summary>userInterface: the chart's user interface is locked.</summary>
		internal bool d216802917ebe42e3a014a5ed5e194f03;

		/// <summary>
		/// A copy for another chart (TXlsxChartSpace.Command5); the flags are values, so a shallow copy is enough.
		/// </summary>
		internal TXlsxChartProtection IsEntryPoint()
		{
			return (TXlsxChartProtection)MemberwiseClone();
		}
	}
}
