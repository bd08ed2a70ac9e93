using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The picture is repeated in tiles to fill the shape. This class is immutable.
	/// </summary>
	public class TBlipFillTile : TBlipFillMode
	{
		/// <summary>
		/// Creates a tiled fill.
		/// </summary>
		/// <param name="aAlignment">Where the first tile is placed.</param>
		/// <param name="aFlip">How the tiles are flipped.</param>
		/// <param name="aOffsetX">Horizontal offset of the tiles.</param>
		/// <param name="aOffsetY">Vertical offset of the tiles.</param>
		/// <param name="aScaleX">Horizontal scale of the tiles (1 is 100%).</param>
		/// <param name="aScaleY">Vertical scale of the tiles (1 is 100%).</param>
		public TBlipFillTile(TDrawingRectAlign aAlignment, TFlipMode aFlip, TDrawingCoordinate aOffsetX, TDrawingCoordinate aOffsetY, double aScaleX, double aScaleY)
		{
			Alignment = aAlignment;
			Flip = aFlip;
			OffsetX = aOffsetX;
			OffsetY = aOffsetY;
			ScaleX = aScaleX;
			ScaleY = aScaleY;
		}

		/// <summary>Where the first tile is placed.</summary>
		public TDrawingRectAlign Alignment { get; }

		/// <summary>How the tiles are flipped.</summary>
		public TFlipMode Flip { get; }

		/// <summary>Horizontal offset of the tiles.</summary>
		public TDrawingCoordinate OffsetX { get; }

		/// <summary>Vertical offset of the tiles.</summary>
		public TDrawingCoordinate OffsetY { get; }

		/// <summary>Horizontal scale of the tiles (1 is 100%).</summary>
		public double ScaleX { get; }

		/// <summary>Vertical scale of the tiles (1 is 100%).</summary>
		public double ScaleY { get; }

		/// <summary>Two tiled fills are equal when all their properties are.</summary>
		public override bool Equals(object obj)
		{
			TBlipFillTile o = obj as TBlipFillTile;
			return o != null && Alignment == o.Alignment && Flip == o.Flip && OffsetX.Equals(o.OffsetX) && OffsetY.Equals(o.OffsetY) && ScaleX == o.ScaleX && ScaleY == o.ScaleY;
		}

		/// <summary>Hash code of the fill mode.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(Alignment, Flip, OffsetX, OffsetY, ScaleX, ScaleY);
		}
	}
}
