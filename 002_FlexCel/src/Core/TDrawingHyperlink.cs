using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A hyperlink of a drawing: of a shape, or of a run of text inside it.
	/// </summary>
	public class TDrawingHyperlink : THyperLink
	{
		/// <summary>
		/// Creates an empty link to a URL.
		/// </summary>
		public TDrawingHyperlink()
		{
		}

		/// <summary>
		/// Creates a link.
		/// </summary>
		public TDrawingHyperlink(THyperLinkType linkType, string text, string description, string targetFrame, string textMark)
			: base(linkType, text, description, targetFrame, textMark)
		{
		}

		/// <summary>
		/// Creates a drawing link with the values of a cell link.
		/// </summary>
		public TDrawingHyperlink(THyperLink link)
			: base(link.LinkType, link.Text, link.Description, link.TargetFrame, link.TextMark)
		{
			Hint = link.Hint;
			BaseUrl = link.BaseUrl;
		}

		/// <summary>
		/// Returns a copy of link, or null if link is null.
		/// </summary>
		public static TDrawingHyperlink CloneLink(TDrawingHyperlink link)
		{
			if (link == null) return null;
			return (TDrawingHyperlink)link.MemberwiseClone();
		}

		/// <summary>
		/// Two links are equal when all their values are.
		/// </summary>
		public override bool Equals(object obj)
		{
			TDrawingHyperlink o = obj as TDrawingHyperlink;
			if (o == null) return false;
			return LinkType == o.LinkType && Text == o.Text && Description == o.Description && TargetFrame == o.TargetFrame
				&& TextMark == o.TextMark && Hint == o.Hint && BaseUrl == o.BaseUrl;
		}

		/// <summary>
		/// Hash code of the link.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(LinkType, Text, Description, TargetFrame, TextMark, Hint, BaseUrl);
		}
	}
}
