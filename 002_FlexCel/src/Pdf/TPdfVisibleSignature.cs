namespace FlexCel.Pdf
{
	/// <summary>
	/// A signature for a PDF file that shows in a page.
	/// </summary>
	public class TPdfVisibleSignature : TPdfSignature
	{
		/// <summary>
		/// Creates a signature that is made by the signers of <paramref name="aSignerFactory"/> and shows in the page
		/// <paramref name="aPage"/>.
		/// </summary>
		/// <param name="aSignerFactory">Creates the signers that sign the file.</param>
		/// <param name="aPage">Page where the signature shows, starting at 1. A page outside the document means the last page.</param>
		public TPdfVisibleSignature(TPdfSignerFactory aSignerFactory, int aPage) : base(aSignerFactory)
		{
			Page = aPage;
		}

		/// <summary>
		/// Page where the signature shows, starting at 1. A page outside the document means the last page.
		/// </summary>
		public int Page { get; set; }
	}
}
