using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The fill of a shape: whether it has one and which.
	/// </summary>
	public class TShapeFill : ICloneable
	{
		/// <summary>
		/// Creates the fill of a shape.
		/// </summary>
		public TShapeFill(bool hasFill, TFillStyle fillStyle)
		{
			HasFill = hasFill;
			FillStyle = fillStyle;
		}

		/// <summary>True when the shape is filled.</summary>
		public bool HasFill { get; set; }

		/// <summary>The fill, or null for the default one.</summary>
		public TFillStyle FillStyle { get; set; }

		/// <summary>
		/// The fill used: none when the shape isn't filled, else <see cref="FillStyle"/>.
		/// </summary>
		public TFillStyle GetFill(IFlexCelPalette palette)
		{
			if (!HasFill) return new TNoFill();
			return FillStyle;
		}

		/// <summary>
		/// Returns a copy of this fill.
		/// </summary>
		public TShapeFill Clone()
		{
			return new TShapeFill(HasFill, FillStyle == null ? null : (TFillStyle)FillStyle.Clone());
		}

		object ICloneable.Clone()
		{
			return Clone();
		}
	}
}
