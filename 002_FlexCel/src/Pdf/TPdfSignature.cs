namespace FlexCel.Pdf
{
	/// <summary>
	/// A signature for a PDF file. It is not visible in any page; use <see cref="TPdfVisibleSignature"/> for a
	/// signature that shows in a page.
	/// </summary>
	public class TPdfSignature
	{
		/// <summary>
		/// Creates a signature that is made by the signers of <paramref name="aSignerFactory"/>.
		/// </summary>
		public TPdfSignature(TPdfSignerFactory aSignerFactory)
		{
			SignerFactory = aSignerFactory;
		}

		/// <summary>
		/// Creates the signers that sign the file.
		/// </summary>
		public TPdfSignerFactory SignerFactory { get; set; }
	}
}
