using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Arguments of the event that asks for the folder where the fonts are. Set <see cref="FontPath"/> to the
	/// folder and <see cref="Applied"/> to true to use it.
	/// </summary>
	public class GetFontFolderEventArgs : EventArgs
	{
		private readonly TUIFont FFont;

		/// <summary>
		/// Creates the arguments for a font, with the folder that the engine would use.
		/// </summary>
		public GetFontFolderEventArgs(TUIFont aFont, string aFontPath)
		{
			FFont = aFont;
			FontPath = aFontPath;
		}

		/// <summary>
		/// The font that is being looked for.
		/// </summary>
		public TUIFont Font
		{
			get { return FFont; }
		}

		/// <summary>
		/// The folder where the fonts are. It starts with the folder that the engine would use.
		/// </summary>
		public string FontPath { get; set; }

		/// <summary>
		/// Set it to true to use <see cref="FontPath"/>.
		/// </summary>
		public bool Applied { get; set; }
	}
}
