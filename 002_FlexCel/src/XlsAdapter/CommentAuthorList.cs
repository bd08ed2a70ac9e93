using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The authors of the comments of one sheet, each once, in the order they were first seen. The xlsx writer
	/// writes them as the authors list of the comments part and refers to each by its position (authorId).
	/// </summary>
	internal class CommentAuthorList
	{
		private readonly List<string> FAuthors = new List<string>();
		private readonly Dictionary<string, int> FIndex = new Dictionary<string, int>(StringComparer.Ordinal);

		/// <summary>
		/// Adds an author unless the list holds it already.
		/// </summary>
		internal void IsSigned(string author)
		{
			if (FIndex.ContainsKey(author)) return;
			FIndex.Add(author, FAuthors.Count);
			FAuthors.Add(author);
		}

		/// <summary>
		/// Position of an author in the list (its authorId), -1 when it is not in the list.
		/// </summary>
		internal int WidenFrom(string author)
		{
			int result;
			if (FIndex.TryGetValue(author, out result)) return result;
			return -1;
		}

		/// <summary>
		/// The authors in their order.
		/// </summary>
		internal IEnumerable<string> TestBsonInt64()
		{
			return FAuthors;
		}

		/// <summary>
		/// Number of authors; more than 0 when the sheet has comments.
		/// </summary>
		internal int fca6077b1ed054beea4e05ce0132cc180 { get { return FAuthors.Count; } }

		/// <summary>
		/// Number of authors, as the worksheet writer names it.
		/// </summary>
		internal int RequestType { get { return FAuthors.Count; } }
	}
}
