namespace FlexCel.Pdf
{
	/// <summary>
	/// A place in a PDF file: a page, and how it is shown.
	/// </summary>
	public class TPdfDestination
	{
		/// <summary>
		/// Creates a destination that shows a page with the given zoom options. The coordinates and the zoom start
		/// as -1, which keeps the ones that the viewer has.
		/// </summary>
		/// <param name="aPageNumber">Page of the destination, starting at 1.</param>
		/// <param name="aZoomOptions">How the page is shown.</param>
		public TPdfDestination(int aPageNumber, TZoomOptions aZoomOptions)
		{
			PageNumber = aPageNumber;
			ZoomOptions = aZoomOptions;
			X = -1;
			Y = -1;
			Zoom = -1;
		}

		/// <summary>
		/// Page of the destination, starting at 1.
		/// </summary>
		public int PageNumber { get; set; }

		/// <summary>
		/// How the page is shown.
		/// </summary>
		public TZoomOptions ZoomOptions { get; set; }

		/// <summary>
		/// Left coordinate of the window, in points, when <see cref="ZoomOptions"/> is <see cref="TZoomOptions.Zoom"/>. A negative value keeps the one that the viewer has.
		/// </summary>
		public double X { get; set; }

		/// <summary>
		/// Top coordinate of the window, in points, when <see cref="ZoomOptions"/> is <see cref="TZoomOptions.Zoom"/>. A negative value keeps the one that the viewer has.
		/// </summary>
		public double Y { get; set; }

		/// <summary>
		/// Zoom factor (1 is 100%) when <see cref="ZoomOptions"/> is <see cref="TZoomOptions.Zoom"/>. A negative value keeps the one that the viewer has.
		/// </summary>
		public double Zoom { get; set; }
	}
}
