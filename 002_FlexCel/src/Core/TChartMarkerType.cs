namespace FlexCel.Core
{
	/// <summary>
	/// Shape of the marker drawn at each point of a line, scatter or radar series. Values are the ones stored in the marker records of the file.
	/// </summary>
	public enum TChartMarkerType
	{
		/// <summary>
		/// No marker.
		/// </summary>
		None = 0,

		/// <summary>
		/// Square marker.
		/// </summary>
		Square = 1,

		/// <summary>
		/// Diamond marker.
		/// </summary>
		Diamond = 2,

		/// <summary>
		/// Triangle marker.
		/// </summary>
		Triangle = 3,

		/// <summary>
		/// X-shaped marker.
		/// </summary>
		X = 4,

		/// <summary>
		/// Star (asterisk) marker.
		/// </summary>
		Star = 5,

		/// <summary>
		/// Short horizontal bar (Dow Jones) marker.
		/// </summary>
		DowJones = 6,

		/// <summary>
		/// Long horizontal bar (standard deviation) marker.
		/// </summary>
		StandardDeviation = 7,

		/// <summary>
		/// Circle marker.
		/// </summary>
		Circle = 8,

		/// <summary>
		/// Plus sign marker.
		/// </summary>
		Plus = 9,

		/// <summary>
		/// A picture used as marker (xlsx only).
		/// </summary>
		Image = 10
	}
}
