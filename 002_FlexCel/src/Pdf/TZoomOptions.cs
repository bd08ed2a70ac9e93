namespace FlexCel.Pdf
{
	/// <summary>
	/// How a page is shown when a PDF destination is opened.
	/// </summary>
	public enum TZoomOptions
	{
		/// <summary>The page is shown at the position and zoom that the viewer has.</summary>
		None,

		/// <summary>The whole page fits in the window.</summary>
		Fit,

		/// <summary>The width of the page fits in the window.</summary>
		FitH,

		/// <summary>The height of the page fits in the window.</summary>
		FitV,

		/// <summary>The page is shown at the coordinates and zoom of the destination.</summary>
		Zoom
	}
}
