/*
 * Dictionary from long keys to cell ranges, adding no members.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class TSpannedCells : Dictionary<long, TXlsCellRange>
	{

        internal TSpannedCells()
		{
		}
	}
}
