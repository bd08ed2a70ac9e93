namespace FlexCel.Render
{
	/// <summary>
	/// Text to add at fixed places of the page that an HTML export writes. Each line of an array is written on its own line; null arrays write nothing.
	/// </summary>
	public class THtmlExtraInfo
	{
		private string FTitle;
		private string[] FHeadStart;
		private string[] FMeta;
		private string[] FHeadEnd;
		private string[] FBodyStart;
		private string[] FBodyEnd;
		private string[] FPrintAreaSeparator;

		/// <summary>
		/// Creates an empty set of extra information.
		/// </summary>
		public THtmlExtraInfo()
		{
		}

		/// <summary>
		/// Title of the page. When null, the export names the page after the file and the sheet.
		/// </summary>
		public string Title { get { return FTitle; } set { FTitle = value; } }

		/// <summary>
		/// Lines written right after the &lt;head&gt; tag.
		/// </summary>
		public string[] HeadStart { get { return FHeadStart; } set { FHeadStart = value; } }

		/// <summary>
		/// Lines written after the meta tags of the export, for extra meta tags.
		/// </summary>
		public string[] Meta { get { return FMeta; } set { FMeta = value; } }

		/// <summary>
		/// Lines written right before the &lt;/head&gt; tag.
		/// </summary>
		public string[] HeadEnd { get { return FHeadEnd; } set { FHeadEnd = value; } }

		/// <summary>
		/// Lines written right after the &lt;body&gt; tag.
		/// </summary>
		public string[] BodyStart { get { return FBodyStart; } set { FBodyStart = value; } }

		/// <summary>
		/// Lines written right before the &lt;/body&gt; tag.
		/// </summary>
		public string[] BodyEnd { get { return FBodyEnd; } set { FBodyEnd = value; } }

		/// <summary>
		/// Lines written between two print areas of one sheet.
		/// </summary>
		public string[] PrintAreaSeparator { get { return FPrintAreaSeparator; } set { FPrintAreaSeparator = value; } }
	}
}
