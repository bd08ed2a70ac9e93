namespace FlexCel.Core
{
	/// <summary>
	/// A hyperlink of a cell or a shape.
	/// </summary>
	public class THyperLink
	{
		/// <summary>
		/// Creates an empty link to a URL.
		/// </summary>
		public THyperLink()
			: this(THyperLinkType.URL, string.Empty, string.Empty, string.Empty, string.Empty)
		{
		}

		/// <summary>
		/// Creates a hyperlink.
		/// </summary>
		public THyperLink(THyperLinkType linkType, string text, string description, string targetFrame, string textMark)
		{
			LinkType = linkType;
			Text = text;
			Description = description;
			TargetFrame = targetFrame;
			TextMark = textMark;
		}

		/// <summary>What the link points to.</summary>
		public THyperLinkType LinkType { get; set; }

		/// <summary>Address of the link: URL, file or path. Empty for links inside the workbook.</summary>
		public string Text { get; set; }

		/// <summary>Description of the link.</summary>
		public string Description { get; set; }

		/// <summary>Frame where the link opens.</summary>
		public string TargetFrame { get; set; }

		/// <summary>Place inside the target (the part after "#"), or the cell or name for links in the workbook.</summary>
		public string TextMark { get; set; }

		/// <summary>Tooltip of the link.</summary>
		public string Hint { get; set; }

		/// <summary>Base of relative addresses; used by <see cref="FullUrl"/>.</summary>
		public string BaseUrl { get; set; }

		/// <summary>
		/// The whole address: <see cref="BaseUrl"/> before a relative <see cref="Text"/>, and "#" and
		/// <see cref="TextMark"/> after it when there is one.
		/// </summary>
		public string FullUrl
		{
			get
			{
				string result = Text ?? string.Empty;
				if (!string.IsNullOrEmpty(BaseUrl) && result.IndexOf(':') < 0 && !result.StartsWith("\\\\") && !result.StartsWith("/"))
				{
					result = BaseUrl.EndsWith("/") || BaseUrl.EndsWith("\\") ? BaseUrl + result : BaseUrl + "/" + result;
				}
				if (!string.IsNullOrEmpty(TextMark)) result += "#" + TextMark;
				return result;
			}
		}

		/// <summary>
		/// Returns a copy of this link.
		/// </summary>
		public THyperLink Clone()
		{
			return (THyperLink)MemberwiseClone();
		}
	}
}
