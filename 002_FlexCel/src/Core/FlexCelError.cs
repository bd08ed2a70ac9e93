using System;


#nullable disable
namespace FlexCel.Core;

/// <summary>
/// Kind of a non fatal error that FlexCel reports through <see cref="TFlexCelErrorInfo"/>.
/// </summary>
public enum FlexCelError
{
	/// <summary>
	/// A metafile could not be rendered.
	/// </summary>
	RenderMetafile,

	/// <summary>
	/// An image to render is damaged.
	/// </summary>
	RenderCorruptImage,

	/// <summary>
	/// An image could not be drawn.
	/// </summary>
	RenderErrorDrawingImage,

	/// <summary>
	/// The license of a font doesn't allow embedding it in a PDF file.
	/// </summary>
	PdfFontLicenseDoesntAllowEmbedding,

	/// <summary>
	/// A font has no bold or italic variant, and the PDF file simulates it.
	/// </summary>
	PdfFauxBoldOrItalics,

	/// <summary>
	/// A character is not in a font, and a fallback font draws it in the PDF file.
	/// </summary>
	PdfUsedFallbackFont,

	/// <summary>
	/// A file of the font folder can't be read as a font.
	/// </summary>
	PdfCorruptFontInFontFolder,

	/// <summary>
	/// A character is not in a font, and no fallback font has it.
	/// </summary>
	PdfGlyphNotInFont,
}
