namespace FlexCel.Pdf
{
	/// <summary>
	/// The encoding of the signature value of a signed PDF file.
	/// </summary>
	public enum TPdfSignatureSubFilter
	{
		/// <summary>A detached PKCS#7 signature (adbe.pkcs7.detached).</summary>
		AdbePkcs7Detached
	}
}
