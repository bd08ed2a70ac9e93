using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// An entry of the outline (bookmarks) of a PDF file: a title that goes to a place of the file, with the
	/// entries below it.
	/// </summary>
	public class TBookmark
	{
		/// <summary>
		/// Creates a bookmark with black plain text, its children shown.
		/// </summary>
		/// <param name="aTitle">Text of the bookmark.</param>
		/// <param name="aDestination">Place of the file the bookmark goes to, or null for none.</param>
		public TBookmark(string aTitle, TPdfDestination aDestination)
		{
			Title = aTitle;
			Destination = aDestination;
			TextColor = TUIColor.FromArgb(0, 0, 0);
			TextStyle = TBookmarkStyle.None;
			OriginalPath = new TBookmarkList();
		}

		/// <summary>
		/// Text of the bookmark.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Place of the file the bookmark goes to, or null for none.
		/// </summary>
		public TPdfDestination Destination { get; set; }

		/// <summary>
		/// Color of the text.
		/// </summary>
		public TUIColor TextColor { get; set; }

		/// <summary>
		/// Style of the text.
		/// </summary>
		public TBookmarkStyle TextStyle { get; set; }

		/// <summary>
		/// True when the entries below this one start hidden.
		/// </summary>
		public bool ChildrenCollapsed { get; set; }

		/// <summary>
		/// The entries below this one.
		/// </summary>
		public TBookmarkList OriginalPath { get; private set; }
	}
}
