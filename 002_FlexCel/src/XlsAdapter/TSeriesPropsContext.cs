namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// What the shape properties of a chart series (SHAPEPROPSSTREAM record, TShapePropsStreamRecord.VoidTest)
	/// format, from the object context word of the record.
	/// </summary>
	internal enum TSeriesPropsContext
	{
		/// <summary>The line and fill of the series (context 0).</summary>
		SlotAttribute = 0,

		/// <summary>The markers of the series (context 1).</summary>
		ElementEnd = 1,

		/// <summary>A context a series does not use.</summary>
		StreamDeleted
	}
}
