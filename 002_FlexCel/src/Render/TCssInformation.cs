using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Where the CSS of an HTML export goes, and the classes it holds so far. One instance is shared by every sheet written to the same page or the same CSS file, so that they share the class names.
	/// </summary>
	internal class TCssInformation
	{
		/// <summary>
		/// Writer of the external CSS file, or null when the CSS is written inside the page.
		/// </summary>
		internal TextWriter Data;

		/// <summary>
		/// Address of the external CSS file as the page links it, or null when the CSS is written inside the page.
		/// </summary>
		internal string Url;

		/// <summary>
		/// True when <see cref="Url"/> is a path that must be escaped to be a valid link; false when it is a link already.
		/// </summary>
		internal bool UrlNeedsEscaping;

		/// <summary>
		/// The classes of the formats, grid colours and icons that the export has used.
		/// </summary>
		internal readonly ResolvedEvent OffsetComparer;

		internal TCssInformation(TextWriter aData, string aUrl)
		{
			Data = aData;
			Url = aUrl;
			UrlNeedsEscaping = true;
			OffsetComparer = new ResolvedEvent();
		}
	}
}
