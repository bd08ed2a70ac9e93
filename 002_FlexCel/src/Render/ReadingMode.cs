/*
 * Holds five values passed to its constructor, with no logic of its own, and Iterator is a plain
 * list of these records.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class ReadingMode
	{
		internal Int128 FirstToSecond;
		internal bool Thumbnail;
		internal double Gen0Size;
		internal double StringHeap;
		internal TAdaptativeFormats SafeBStrArray;

		internal ReadingMode(Int128 InfoLink, bool TreeNodes, double HasOverloads, double OptAttributes, TAdaptativeFormats StartPosition)
		{
			FirstToSecond = InfoLink;
			Thumbnail = TreeNodes;
			Gen0Size = HasOverloads;
			StringHeap = OptAttributes;
			SafeBStrArray = StartPosition;
		}

	}

	internal class Iterator: List<ReadingMode>
	{
	}
}
