namespace FlexCel.Render
{
	/// <summary>
	/// Workarounds an HTML export can write for browsers and mail readers that don't follow the standard.
	/// </summary>
	public class THtmlFixes
	{
		private bool FIE6TransparentPngSupport;
		private bool FOutlook2007CssSupport;
		private bool FWordWrapSupport;

		/// <summary>
		/// Creates the fixes with all of them off.
		/// </summary>
		public THtmlFixes()
		{
		}

		/// <summary>
		/// Writes the style block that hides transparent images from Internet Explorer 5.5 and 6, which can't show transparent PNG images.
		/// </summary>
		public bool IE6TransparentPngSupport { get { return FIE6TransparentPngSupport; } set { FIE6TransparentPngSupport = value; } }

		/// <summary>
		/// Writes the VML namespace that Outlook 2007 and newer need to show the images of the export.
		/// </summary>
		public bool Outlook2007CssSupport { get { return FOutlook2007CssSupport; } set { FOutlook2007CssSupport = value; } }

		/// <summary>
		/// Breaks long words of cells that wrap text, for browsers that would make the column wider instead.
		/// </summary>
		public bool WordWrapSupport { get { return FWordWrapSupport; } set { FWordWrapSupport = value; } }
	}
}
