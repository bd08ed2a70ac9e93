using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Replaces one color of a picture by another.
	/// </summary>
	public class TColorChangeBlipTransform : TBlipTransform
	{
		/// <summary>
		/// Creates the transform.
		/// </summary>
		/// <param name="aColorFrom">Color that is replaced.</param>
		/// <param name="aColorTo">Color it is replaced with.</param>
		/// <param name="aUseAlpha">Whether the opacity of the colors is taken into account.</param>
		public TColorChangeBlipTransform(TDrawingColor aColorFrom, TDrawingColor aColorTo, bool aUseAlpha)
		{
			ColorFrom = aColorFrom;
			ColorTo = aColorTo;
			UseAlpha = aUseAlpha;
		}

		/// <summary>Color that is replaced.</summary>
		public TDrawingColor ColorFrom { get; }

		/// <summary>Color it is replaced with.</summary>
		public TDrawingColor ColorTo { get; }

		/// <summary>Whether the opacity of the colors is taken into account.</summary>
		public bool UseAlpha { get; }

		/// <inheritdoc />
		public override TBlipTransformType TransformType => TBlipTransformType.ColorChange;

		/// <inheritdoc />
		protected override int CompareValues(TBlipTransform other)
		{
			TColorChangeBlipTransform o = (TColorChangeBlipTransform)other;
			int i = UseAlpha.CompareTo(o.UseAlpha);
			if (i != 0) return i;
			// Colors have no order of their own: equal colors give 0, and different ones are ordered by hash code.
			if (ColorFrom != o.ColorFrom) return ColorFrom.GetHashCode() <= o.ColorFrom.GetHashCode() ? -1 : 1;
			if (ColorTo != o.ColorTo) return ColorTo.GetHashCode() <= o.ColorTo.GetHashCode() ? -1 : 1;
			return 0;
		}

		/// <summary>Hash code of the transform.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(ColorFrom, ColorTo, UseAlpha);
		}
	}
}
