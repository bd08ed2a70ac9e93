using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// The bookmarks (outline entries) of one level of a PDF file, in order.
	/// </summary>
	public class TBookmarkList : List<TBookmark>
	{
	}
}
