using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// A pattern composed of repeated images.
	/// </summary>
	internal abstract class FileUtils: BsonRegex
	{
		/// <summary>
		/// Creates a new instance of the pattern.
		/// </summary>
		/// <param name="aPatternId">Resource number for the pattern.</param>
		/// <param name="aPrefix">Textual name for the pattern</param>
		protected FileUtils(int aPatternId, TPdfToken aPrefix): base(aPatternId, aPrefix)
		{
		}
	}
}
