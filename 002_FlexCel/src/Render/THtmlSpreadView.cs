using FlexCel.Render;

#if (MONOTOUCH || MONODROID || COCOA)
using SizeF = System.Drawing.SizeF;
#else
using SizeF = System.Drawing.SizeF;
#endif


namespace FlexCel.Render
{
	/// <summary>
	/// Settings for the HTML Spreadsheet view.
	/// </summary>
	public class THtmlSpreadView
	{
		/// <summary>
		/// Creates an instance of THtmlSpreadView.
		/// </summary>
		public THtmlSpreadView()
		{
			FHotTrack = new THtmlHotTrack();
		}

		private bool FViewGridLinesAndHeadings = false;
		/// <summary>
		/// If false, grid lines and row and col headings will not be shown.
		/// </summary>
		public bool UseViewGridLinesAndHeadings
		{
			get
			{
				return FViewGridLinesAndHeadings;
			}
			set
			{
				FViewGridLinesAndHeadings = value;
			}
		}

		private bool FIgnorePrintAreas = false;
		/// <summary>
		/// If true, print titles and setup will be ignored and the whole sheet will be exported to HTML.
		/// </summary>
		public bool IgnorePrintAreas
		{
			get
			{
				return FIgnorePrintAreas;
			}
			set
			{
				FIgnorePrintAreas = value;
			}
		}

		private THtmlHotTrack FHotTrack;
		/// <summary>
		/// Settings for the hottracking.
		/// </summary>
		public THtmlHotTrack HotTrack
		{
			get
			{
				return FHotTrack;
			}
		}
	}

}
