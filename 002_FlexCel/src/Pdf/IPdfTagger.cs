using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the structure tags of a tagged PDF file: it hands out object ids and writes the structure elements.
	/// </summary>
	public interface IPdfTagger
	{
		/// <summary>
		/// Reserves a number of consecutive object ids and returns the first one.
		/// </summary>
		int GetObjectIds(int count);

		/// <summary>
		/// Writes a structure element with the reserved id <paramref name="objectId"/>.
		/// </summary>
		/// <param name="objectId">Id of the element, reserved with <see cref="GetObjectIds"/>.</param>
		/// <param name="parentId">Id of the parent element, or a negative number for the root of the structure tree.</param>
		/// <param name="kids">Ids of the child elements.</param>
		/// <param name="typeName">Structure type of the element, without the slash.</param>
		/// <param name="altName">Alternate description of the element, or null (the table writer leaves it out).</param>
		void AddStructTag(int objectId, int parentId, IEnumerable<int> kids, string typeName, string altName = null);
	}
}
