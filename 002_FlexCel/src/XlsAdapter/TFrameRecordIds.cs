namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Ids of the chart records that can format a frame (AllQualifier.TestBlue), as int constants so
	/// that they can be compared with a record's id in a switch.
	/// </summary>
	internal static class TFrameRecordIds
	{
		/// <summary>The line of the frame (LINEFORMAT, 0x1007).</summary>
		internal const int ChartFrame = 0x1007;

		/// <summary>The Office 2007 shape properties of the frame (SHAPEPROPSSTREAM, 0x08A4).</summary>
		internal const int ShapeFormatting = 0x08A4;

		/// <summary>The fill of the frame (AREAFORMAT, 0x100A).</summary>
		internal const int Escher = 0x100A;

		/// <summary>The gradient or picture fill of the frame (GELFRAME, 0x1066).</summary>
		internal const int ObjectLink = 0x1066;
	}
}
