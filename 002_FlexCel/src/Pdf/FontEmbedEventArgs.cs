using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Arguments of the event that decides whether a font is embedded in the PDF file. Change <see cref="Embed"/>
	/// to override the decision.
	/// </summary>
	public class FontEmbedEventArgs : EventArgs
	{
		private readonly TUIFont FFont;

		/// <summary>
		/// Creates the arguments for a font, with the decision of the engine.
		/// </summary>
		public FontEmbedEventArgs(TUIFont aFont, bool aEmbed)
		{
			FFont = aFont;
			Embed = aEmbed;
		}

		/// <summary>
		/// The font that is about to be written.
		/// </summary>
		public TUIFont Font
		{
			get { return FFont; }
		}

		/// <summary>
		/// True if the font is embedded. It starts with the decision of the engine.
		/// </summary>
		public bool Embed { get; set; }

		/// <summary>
		/// Set it to true when the handler has decided, so no other handler is asked.
		/// </summary>
		public bool Applied { get; set; }
	}
}
