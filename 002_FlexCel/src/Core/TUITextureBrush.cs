namespace FlexCel.Core
{
	/// <summary>
	/// A brush that fills by repeating an image.
	/// </summary>
	public abstract class TUITextureBrush: TUIBrush
	{
		/// <summary>
		/// Creates a texture brush of this build's graphics that tiles aImage, placed by the
		/// transform aTransformElements ([m11, m12, m21, m22, dx, dy]). aGraphicsMatrix is the
		/// transform of the canvas the brush will paint on; GDI+ applies it by itself when it
		/// paints, so it only matters to graphics that don't.
		/// </summary>
		public static TUITextureBrush Create(TUIImage aImage, double[] aTransformElements, double[] aGraphicsMatrix)
		{
			return new FlexCel.Draw.TGdipUITextureBrush(aImage, aTransformElements);
		}

		/// <summary>
		/// The image the brush repeats.
		/// </summary>
		public abstract TUIImage Image { get; }

		/// <summary>
		/// The transform of the image as [m11, m12, m21, m22, dx, dy].
		/// </summary>
		public abstract double[] TransformElements { get; }
	}
}
