namespace FlexCel.Render
{
	/// <summary>
	/// How the body of a part of a MIME message is encoded.
	/// </summary>
	internal enum TContentTransferEncoding
	{
		/// <summary>
		/// Text as quoted-printable: ASCII stays readable, everything else is written as "=XX".
		/// </summary>
		QuotedPrintable,

		/// <summary>
		/// Binary data in base 64, in lines of 76 characters.
		/// </summary>
		Base64
	}
}
