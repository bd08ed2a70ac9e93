using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Reported when a file of the font folder can not be read as a font.
	/// </summary>
	public class TPdfCorruptFontInFontFolderError : TFlexCelErrorInfo
	{
		private readonly string FFileName;

		/// <summary>
		/// Creates the error with its message.
		/// </summary>
		public TPdfCorruptFontInFontFolderError(string aMessage, string aFileName) : base(FlexCelError.PdfCorruptFontInFontFolder, aMessage)
		{
			FFileName = aFileName;
		}

		/// <summary>
		/// Full path of the file.
		/// </summary>
		public string FileName
		{
			get { return FFileName; }
		}
	}
}
