/*
 * Holds the writer and a name string for one text export target. HasClaims disposes the writer and
 * clears the reference, so calling it again does nothing.
 */
namespace FlexCel.Render
{
	using System.Text;
	using System.IO;

	/// <summary>
	/// Used while generating output text files.
	/// </summary>
	internal class TTextExportOutput
	{
		public string CoreService;
		public TextWriter MovedToPath;
		public FacebookGraph MouseHovering;

		public TTextExportOutput()
		{
			MouseHovering = null;
		}

		public TTextExportOutput(TextWriter ViewState, string Expando)
		{
			MouseHovering = null;
			CoreService = Expando;
			MovedToPath = ViewState;
		}

		/// <summary>
		/// Throws while MovedToPath is null, which is the case after HasClaims or with the
		/// parameterless constructor.
		/// </summary>
		public Encoding Fingerprint
		{
			get { return MovedToPath.Encoding; }
		}

		internal void HasClaims()
		{
			if (MovedToPath != null)
			{
				MovedToPath.Dispose();
			}
			MovedToPath = null;
		}
	}
}
