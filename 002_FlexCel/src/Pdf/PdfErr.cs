using System;


#nullable disable
namespace FlexCel.Pdf;

/// <summary>
/// Errors of the PDF engine. Each name is the key of its message in the PDF message table that PdfMessages reads.
/// </summary>
public enum PdfErr
{
	/// <summary>
	/// Message key "ErrInternal".
	/// </summary>
	ErrInternal,

	/// <summary>
	/// Message key "ErrInvalidPngImage".
	/// </summary>
	ErrInvalidPngImage,

	/// <summary>
	/// Message key "ErrInvalidFont".
	/// </summary>
	ErrInvalidFont,

	/// <summary>
	/// Message key "ErrFontNotFound".
	/// </summary>
	ErrFontNotFound,

	/// <summary>
	/// Message key "ErrFontNotSupported".
	/// </summary>
	ErrFontNotSupported,

	/// <summary>
	/// Message key "ErrInvalidPageNumber".
	/// </summary>
	ErrInvalidPageNumber,

	/// <summary>
	/// Message key "ErrSigningLengthToSmall".
	/// </summary>
	ErrSigningLengthToSmall,

	/// <summary>
	/// Message key "ErrUnassingedSignerFactory".
	/// </summary>
	ErrUnassingedSignerFactory,

	/// <summary>
	/// Message key "CannotAttachFilesInPDFA1OrA2".
	/// </summary>
	CannotAttachFilesInPDFA1OrA2,

	/// <summary>
	/// Message key "ErrInvalidUnicodeConversion".
	/// </summary>
	ErrInvalidUnicodeConversion,

	/// <summary>
	/// Error "ErrEmptyTimestampResponse" (the message table holds no text for it).
	/// </summary>
	ErrEmptyTimestampResponse,

	/// <summary>
	/// Message key "ErrTryingToSignStartedDocument".
	/// </summary>
	ErrTryingToSignStartedDocument,
}
