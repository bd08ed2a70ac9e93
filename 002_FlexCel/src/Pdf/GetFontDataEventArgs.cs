using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Arguments of the event that asks for the data of a font, before the engine looks for it in the font folder.
	/// Set <see cref="FontData"/> to the bytes of the font file and <see cref="Applied"/> to true to use them.
	/// </summary>
	public class GetFontDataEventArgs : EventArgs
	{
		private readonly TUIFont FFont;

		/// <summary>
		/// Creates the arguments for a font.
		/// </summary>
		public GetFontDataEventArgs(TUIFont aFont)
		{
			FFont = aFont;
		}

		/// <summary>
		/// The font whose data is needed.
		/// </summary>
		public TUIFont Font
		{
			get { return FFont; }
		}

		/// <summary>
		/// The bytes of the font file (truetype or opentype) to use for <see cref="Font"/>.
		/// </summary>
		public byte[] FontData { get; set; }

		/// <summary>
		/// Set it to true when <see cref="FontData"/> holds the font. When false, the engine looks for the font
		/// in the font folder.
		/// </summary>
		public bool Applied { get; set; }
	}
}
