using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The picture is stretched to fill a rectangle inside the shape. This class is immutable.
	/// </summary>
	public class TBlipFillStretch : TBlipFillMode
	{
		/// <summary>
		/// Creates a stretched fill.
		/// </summary>
		/// <param name="aFillRect">Rectangle the picture fills, as fractions of the shape measured in from each side.</param>
		public TBlipFillStretch(TDrawingRelativeRect aFillRect)
		{
			FillRect = aFillRect;
		}

		/// <summary>Rectangle the picture fills, as fractions of the shape measured in from each side.</summary>
		public TDrawingRelativeRect FillRect { get; }

		/// <summary>Two stretched fills are equal when their rectangles are.</summary>
		public override bool Equals(object obj)
		{
			TBlipFillStretch o = obj as TBlipFillStretch;
			return o != null && Equals(FillRect, o.FillRect);
		}

		/// <summary>Hash code of the fill mode.</summary>
		public override int GetHashCode()
		{
			return FillRect.GetHashCode();
		}
	}
}
