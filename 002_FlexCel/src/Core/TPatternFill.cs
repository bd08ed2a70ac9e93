using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A fill with a preset pattern of two colors. This class is immutable.
	/// </summary>
	public class TPatternFill : TFillStyle
	{
		private readonly TDrawingColor FFgColor;
		private readonly TDrawingColor FBgColor;
		private readonly TDrawingPattern FPattern;

		/// <summary>
		/// Creates a pattern fill.
		/// </summary>
		/// <param name="aFgColor">Color of the pattern.</param>
		/// <param name="aBgColor">Color behind the pattern.</param>
		/// <param name="aPattern">The pattern.</param>
		public TPatternFill(TDrawingColor aFgColor, TDrawingColor aBgColor, TDrawingPattern aPattern)
		{
			FFgColor = aFgColor;
			FBgColor = aBgColor;
			FPattern = aPattern;
		}

		/// <summary>Color of the pattern.</summary>
		public TDrawingColor FgColor => FFgColor;

		/// <summary>Color behind the pattern.</summary>
		public TDrawingColor BgColor => FBgColor;

		/// <summary>The pattern.</summary>
		public TDrawingPattern Pattern => FPattern;

		/// <inheritdoc />
		public override TFillStyleType FillStyleType => TFillStyleType.Pattern;

		/// <summary>Two pattern fills are equal when their colors and pattern are.</summary>
		public override bool Equals(object obj)
		{
			TPatternFill o = obj as TPatternFill;
			return o != null && FFgColor == o.FFgColor && FBgColor == o.FBgColor && FPattern == o.FPattern;
		}

		/// <summary>Hash code of the fill.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(FFgColor, FBgColor, FPattern);
		}
	}
}
