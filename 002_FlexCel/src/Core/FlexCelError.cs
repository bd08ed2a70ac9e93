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

	/// <summary>
	/// A sheet has more page breaks than the file format allows; the extra ones are dropped.
	/// </summary>
	XlsTooManyPageBreaks,

	/// <summary>
	/// A part that the file names is missing from the xlsx package.
	/// </summary>
	XlsxMissingPart,

	/// <summary>
	/// A defined name of the file is not valid and was ignored.
	/// </summary>
	XlsxInvalidName,

	/// <summary>
	/// A defined name could not be read and was recovered.
	/// </summary>
	RecoveryInvalidName,

	/// <summary>
	/// A number format could not be read and was recovered.
	/// </summary>
	RecoveryInvalidFormat,

	/// <summary>
	/// A formula has tokens that could not be read and was recovered.
	/// </summary>
	RecoveryInvalidFormulaTokens,

	/// <summary>
	/// A file of an HTML export was in use by another process.
	/// </summary>
	HtmlSaveSharingViolation,

	/// <summary>
	/// A hyperlink has a URL that is not valid.
	/// </summary>
	MalformedUrl,
}
