/*
 * A list of ints filled by copying a given collection, so the copy can be sorted without touching
 * the source.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Special List type of ints.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface", Justification = "It does implement IList<int> indirectly.")]
    internal class AllQualifier: List<int>
	{		
		/// <summary>
		/// The elements keep the source's enumeration order.
		/// </summary>
		internal AllQualifier(ICollection<int> DisplayOrder)
			: base(DisplayOrder)
		{
		}
	}
}
