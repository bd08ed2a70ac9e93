using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A gradient whose colors change from a center outwards, following a path. This class is immutable.
	/// </summary>
	public class TDrawingPathGradient : TDrawingGradientDef
	{
		/// <summary>
		/// Creates a path gradient.
		/// </summary>
		/// <param name="aFillToRect">Where the gradient starts, as fractions of the shape measured in from each side; null for the top left corner.</param>
		/// <param name="aPath">Shape of the path.</param>
		public TDrawingPathGradient(TDrawingRelativeRect? aFillToRect, TPathShadeType aPath)
		{
			FillToRect = aFillToRect;
			Path = aPath;
		}

		/// <summary>Where the gradient starts, as fractions of the shape measured in from each side; null for the top left corner.</summary>
		public TDrawingRelativeRect? FillToRect { get; }

		/// <summary>Shape of the path.</summary>
		public TPathShadeType Path { get; }

		/// <summary>Two path gradients are equal when their start rectangle and path are.</summary>
		public override bool Equals(object obj)
		{
			TDrawingPathGradient o = obj as TDrawingPathGradient;
			return o != null && Equals(FillToRect, o.FillToRect) && Path == o.Path;
		}

		/// <summary>Hash code of the gradient.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(FillToRect, Path);
		}
	}
}
