using System.IO;
using System.Text;

namespace FlexCel.Render
{
	/// <summary>
	/// The writer an HTML export writes one page to, with the name of the file it goes to (images are named and placed after it).
	/// </summary>
	internal class THtmlOutput
	{
		/// <summary>
		/// Where the HTML is written.
		/// </summary>
		internal readonly TextWriter Writer;

		/// <summary>
		/// File the HTML goes to, or null when it goes to a stream only.
		/// </summary>
		internal readonly string OriginalFile;

		/// <summary>
		/// When not null, the export records here where the HTML fragment of the cells starts and ends, as the HTML clipboard format needs. The writer must then be a <see cref="StreamWriter"/>.
		/// </summary>
		internal THtmlFragmentPositions FragmentPositions;

		internal THtmlOutput(TextWriter aWriter, string aOriginalFile)
		{
			Writer = aWriter;
			OriginalFile = aOriginalFile;
		}

		/// <summary>
		/// Encoding of the writer, which the page declares and which decides the characters that need entities.
		/// </summary>
		internal Encoding Encoding { get { return Writer.Encoding; } }
	}
}
