namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// What the shape properties of an axis (SHAPEPROPSSTREAM record, TShapePropsStreamRecord.TestQueryNotIn)
	/// format, from the object context word of the record, as TChartRecords reads the axes and walls.
	/// </summary>
	internal enum TAxisPropsContext
	{
		/// <summary>The axis line (context 0).</summary>
		AxisLine = 0,

		/// <summary>The major gridlines (context 1).</summary>
		MajorGridlines = 1,

		/// <summary>The minor gridlines (context 2).</summary>
		MinorGridlines = 2,

		/// <summary>The walls or the floor (context 3).</summary>
		WallsOrFloor = 3,

		/// <summary>Any other context.</summary>
		Other
	}
}
