namespace FlexCel.Core
{
	/// <summary>
	/// The predefined style of a chart.
	/// </summary>
	public class ChartStyle
	{
		/// <summary>
		/// Creates a chart style from the number stored in the file: 1 to 48 for the classic styles, and the style number plus 100
		/// for the extended styles of Excel 2013 and newer.
		/// </summary>
		/// <param name="aStoredId">Number of the style as stored in the file.</param>
		public ChartStyle(int aStoredId)
		{
			IsExtended = aStoredId > 100;
			Id = IsExtended ? aStoredId - 100 : aStoredId;
		}

		/// <summary>
		/// Number of the style.
		/// </summary>
		public int Id { get; }

		/// <summary>
		/// True for the extended styles of Excel 2013 and newer.
		/// </summary>
		public bool IsExtended { get; }
	}
}
