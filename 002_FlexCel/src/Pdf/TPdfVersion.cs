namespace FlexCel.Pdf
{
	/// <summary>
	/// The version of the PDF specification that a file follows. The values grow with the version.
	/// </summary>
	public enum TPdfVersion
	{
		/// <summary>PDF 1.4. It has no object streams.</summary>
		v14,

		/// <summary>PDF 1.6.</summary>
		v16,

		/// <summary>PDF 1.7.</summary>
		v17,

		/// <summary>PDF 2.0.</summary>
		v20
	}
}
