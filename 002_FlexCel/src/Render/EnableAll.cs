/*
 * Holds a cell range together with a rectangle; the constructor only stores both.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class EnableAll
	{
		internal TUIRectangle Bounds;
		internal TXlsCellRange CellRange;

		public EnableAll(TXlsCellRange CellRange, TUIRectangle Bounds)
		{
            this.Bounds = Bounds;
			this.CellRange = CellRange;
		}

	}
}
