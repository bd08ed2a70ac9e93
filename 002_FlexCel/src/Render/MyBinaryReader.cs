namespace FlexCel.Render {
	internal class MyBinaryReader : CtorReader {
		FlexCel.Core.TUIRectangle FixedBounds;
		/// <summary>
		/// Fixes the rectangle once at construction; a scale of exactly 1 keeps the bounds
		/// unchanged.
		/// </summary>
		public MyBinaryReader(FlexCel.Core.TUIRectangle bounds, double scale) {
			if (scale == 1) {
				FixedBounds = bounds;
			} else {
				// Only the size is scaled and the position stays put, so bounds 10,20,100x50 at
				// scale 2 become 10,20,200x100.
				FixedBounds = new FlexCel.Core.TUIRectangle(bounds.X, bounds.Y, bounds.Width * scale, bounds.Height *
				scale);
			}
		}
		/// <summary>
		/// Ignores all its arguments and returns the rectangle fixed by the constructor.
		/// </summary>
		public FlexCel.Core.TUIRectangle GenProto(FlexCel.Core.TXlsCellRange Cells, FlexCel.Core.TUIRectangle sourceExt, FlexCel.Core.TClientAnchor anchor) { return FixedBounds; }
		public void IndexerGetter(int row, int col, TypedArraySeq data, QValue value, ref FlexCel.Core.TUIRectangle imageBounds, ref FlexCel.Core.TUIRectangle
		cellBounds) {
		}
	}
}
