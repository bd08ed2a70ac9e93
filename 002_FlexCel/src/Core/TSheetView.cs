namespace FlexCel.Core
{
	/// <summary>
	/// How a sheet shows on the screen: the view and the zoom of each view.
	/// </summary>
	public class TSheetView
	{
		/// <summary>
		/// Creates a sheet view.
		/// </summary>
		public TSheetView(TSheetViewType viewType, bool showWhitespace, bool showRulers, int zoomNormal, int zoomPageLayout, int zoomPageBreakPreview)
		{
			ViewType = viewType;
			ShowWhitespace = showWhitespace;
			ShowRulers = showRulers;
			ZoomNormal = zoomNormal;
			ZoomPageLayout = zoomPageLayout;
			ZoomPageBreakPreview = zoomPageBreakPreview;
		}

		/// <summary>The current view.</summary>
		public TSheetViewType ViewType { get; set; }

		/// <summary>In page layout view, shows the space between pages.</summary>
		public bool ShowWhitespace { get; set; }

		/// <summary>In page layout view, shows the rulers.</summary>
		public bool ShowRulers { get; set; }

		/// <summary>Zoom of the normal view, in percent (0 for the default).</summary>
		public int ZoomNormal { get; set; }

		/// <summary>Zoom of the page layout view, in percent (0 for the default).</summary>
		public int ZoomPageLayout { get; set; }

		/// <summary>Zoom of the page break preview, in percent (0 for the default).</summary>
		public int ZoomPageBreakPreview { get; set; }
	}
}
