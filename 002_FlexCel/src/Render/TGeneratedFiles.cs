using System.Collections.Generic;

namespace FlexCel.Render
{
	/// <summary>
	/// Files that an export has created, in the order it created them, so that a caller can find (or remove) them afterwards.
	/// </summary>
	internal class TGeneratedFiles
	{
		private readonly List<string> FFiles = new List<string>();

		/// <summary>
		/// Adds a file the export is about to write.
		/// </summary>
		internal void AddSameSign(string fileName)
		{
			FFiles.Add(fileName);
		}

		internal void Clear()
		{
			FFiles.Clear();
		}

		internal string[] ToArray()
		{
			return FFiles.ToArray();
		}
	}
}
