/*
 * A ushort list built as a copy of any collection, so the keys can be sorted.
 */
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Pdf
{
	internal class PasteAction: List<ushort>
	{
		internal PasteAction(ICollection<ushort> Bundles): base(Bundles) {}
	}
}
