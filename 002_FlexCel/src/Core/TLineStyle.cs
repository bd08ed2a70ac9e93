using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How a line of a drawing is drawn: its fill, width, dashing, ends and joins.
	/// This class is immutable; a property that is null is not set and takes the value of the theme or of the default.
	/// </summary>
	public class TLineStyle
	{
		private readonly TFillStyle FFill;
		private readonly int? FWidth;
		private readonly TPenAlignment? FPenAlignment;
		private readonly TLineCap? FLineCap;
		private readonly TCompoundLineType? FCompoundLineType;
		private readonly TLineDashing? FDashing;
		private readonly TLineJoin? FJoin;
		private readonly double? FMiterLim;
		private readonly TLineArrow? FHeadArrow;
		private readonly TLineArrow? FTailArrow;

		/// <summary>
		/// Creates a line with a fill and a width, leaving everything else unset.
		/// </summary>
		/// <param name="aFill">Fill of the line.</param>
		/// <param name="aWidth">Width of the line in EMUs (12700 EMUs are one point).</param>
		public TLineStyle(TFillStyle aFill, int? aWidth)
			: this(aFill, aWidth, null, null, null, null, null, null, null, null)
		{
		}

		/// <summary>
		/// Creates a line without join, miter limit or arrows.
		/// </summary>
		public TLineStyle(TFillStyle aFill, int? aWidth, TPenAlignment? aPenAlignment, TLineCap? aLineCap, TCompoundLineType? aCompoundLineType, TLineDashing? aDashing)
			: this(aFill, aWidth, aPenAlignment, aLineCap, aCompoundLineType, aDashing, null, null, null, null)
		{
		}

		/// <summary>
		/// Creates a line without miter limit or arrows.
		/// </summary>
		public TLineStyle(TFillStyle aFill, int? aWidth, TPenAlignment? aPenAlignment, TLineCap? aLineCap, TCompoundLineType? aCompoundLineType, TLineDashing? aDashing, TLineJoin? aJoin)
			: this(aFill, aWidth, aPenAlignment, aLineCap, aCompoundLineType, aDashing, aJoin, null, null, null)
		{
		}

		/// <summary>
		/// Creates a line with all its properties.
		/// </summary>
		/// <param name="aFill">Fill of the line.</param>
		/// <param name="aWidth">Width of the line in EMUs (12700 EMUs are one point).</param>
		/// <param name="aPenAlignment">Where the line is drawn relative to the outline.</param>
		/// <param name="aLineCap">Shape of the ends of the line.</param>
		/// <param name="aCompoundLineType">Number of parallel lines.</param>
		/// <param name="aDashing">Dash pattern.</param>
		/// <param name="aJoin">Shape of the joins of the line.</param>
		/// <param name="aMiterLim">Miter limit, for miter joins.</param>
		/// <param name="aHeadArrow">Arrow at the start of the line.</param>
		/// <param name="aTailArrow">Arrow at the end of the line.</param>
		public TLineStyle(TFillStyle aFill, int? aWidth, TPenAlignment? aPenAlignment, TLineCap? aLineCap, TCompoundLineType? aCompoundLineType, TLineDashing? aDashing, TLineJoin? aJoin, double? aMiterLim, TLineArrow? aHeadArrow, TLineArrow? aTailArrow)
		{
			FFill = aFill;
			FWidth = aWidth;
			FPenAlignment = aPenAlignment;
			FLineCap = aLineCap;
			FCompoundLineType = aCompoundLineType;
			FDashing = aDashing;
			FJoin = aJoin;
			FMiterLim = aMiterLim;
			FHeadArrow = aHeadArrow;
			FTailArrow = aTailArrow;
		}

		#region Properties
		/// <summary>Fill of the line, or null if not set.</summary>
		public TFillStyle Fill => FFill;

		/// <summary>Width of the line in EMUs, or null if not set.</summary>
		public int? Width => FWidth;

		/// <summary>Where the line is drawn relative to the outline, or null if not set.</summary>
		public TPenAlignment? PenAlignment => FPenAlignment;

		/// <summary>Shape of the ends of the line, or null if not set.</summary>
		public TLineCap? LineCap => FLineCap;

		/// <summary>Number of parallel lines, or null if not set.</summary>
		public TCompoundLineType? CompoundLineType => FCompoundLineType;

		/// <summary>Dash pattern, or null if not set.</summary>
		public TLineDashing? Dashing => FDashing;

		/// <summary>Shape of the joins, or null if not set.</summary>
		public TLineJoin? Join => FJoin;

		/// <summary>Miter limit, or null if not set.</summary>
		public double? MiterLim => FMiterLim;

		/// <summary>Arrow at the start of the line, or null if not set.</summary>
		public TLineArrow? HeadArrow => FHeadArrow;

		/// <summary>Arrow at the end of the line, or null if not set.</summary>
		public TLineArrow? TailArrow => FTailArrow;
		#endregion

		#region Equality
		/// <summary>
		/// Two line styles are equal when all their properties are.
		/// </summary>
		public override bool Equals(object obj)
		{
			TLineStyle o = obj as TLineStyle;
			if (o == null) return false;
			return Equals(FFill, o.FFill) && FWidth == o.FWidth && FPenAlignment == o.FPenAlignment && FLineCap == o.FLineCap
				&& FCompoundLineType == o.FCompoundLineType && FDashing == o.FDashing && FJoin == o.FJoin && FMiterLim == o.FMiterLim
				&& Equals(FHeadArrow, o.FHeadArrow) && Equals(FTailArrow, o.FTailArrow);
		}

		/// <summary>
		/// Hash code of the line style.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(HashCode.Combine(FFill, FWidth, FPenAlignment, FLineCap, FCompoundLineType), HashCode.Combine(FDashing, FJoin, FMiterLim, FHeadArrow, FTailArrow));
		}
		#endregion
	}
}
