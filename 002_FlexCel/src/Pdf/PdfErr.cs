namespace FlexCel.Pdf
{
	/// <summary>
	/// Errors of the PDF engine. The message of each one is read, by its name, from the PDF message table
	/// in FlexCel.Resources.
	/// </summary>
	public enum PdfErr
	{
		/// <summary>Internal PDF engine error.</summary>
		ErrInternal,

		/// <summary>The png image is corrupt or invalid.</summary>
		ErrInvalidPngImage,

		/// <summary>The paper kind is not supported.</summary>
		ErrInvalidPageSize,

		/// <summary>The font can't be loaded.</summary>
		ErrInvalidFont,

		/// <summary>The font can't be found.</summary>
		ErrFontNotFound,

		/// <summary>The font is not a truetype or opentype font.</summary>
		ErrFontNotSupported,

		/// <summary>A page reference is out of range.</summary>
		ErrInvalidPageNumber,

		/// <summary>A document can only be signed before it is started.</summary>
		ErrTryingToSignStartedDocument,

		/// <summary>The signature name is empty or has dots.</summary>
		ErrNoDotsInSigName,

		/// <summary>The estimated length of the signature was too small.</summary>
		ErrSigningLengthToSmall,

		/// <summary>There is no signer for the signature.</summary>
		ErrUnassingedSignerFactory,

		/// <summary>The allowed changes of a signature are invalid.</summary>
		ErrInvalidAllowedChanges,

		/// <summary>PDF/A-1 and PDF/A-2 files can't have attachments.</summary>
		CannotAttachFilesInPDFA1OrA2,

		/// <summary>A glyph can't be mapped back to a unicode character.</summary>
		ErrInvalidUnicodeConversion,

		/// <summary>The timestamp server returned no timestamp.</summary>
		ErrEmptyTimestampResponse
	}
}
