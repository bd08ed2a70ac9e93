using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Properties of a run of text in a drawing: fill, outline, fonts, links and font attributes.
	/// Properties that are null are not set, and are taken from the paragraph, the shape or the theme. This struct is immutable.
	/// </summary>
	public struct TDrawingTextProperties : IComparable
	{
		private readonly TFillStyle FFill;
		private readonly TLineStyle FLine;
		private readonly TEffectProperties FEffects;
		private readonly TDrawingColor? FHighlight;
		private readonly TDrawingUnderline FUnderline;
		private readonly TThemeTextFont? FLatin;
		private readonly TThemeTextFont? FEastAsian;
		private readonly TThemeTextFont? FComplexScript;
		private readonly TThemeTextFont? FSymbol;
		private readonly TDrawingHyperlink FHyperlinkClick;
		private readonly TDrawingHyperlink FHyperlinkMouseOver;
		private readonly bool FRightToLeft;
		private readonly TDrawingTextAttributes FAttributes;

		/// <summary>
		/// Text properties where nothing is set.
		/// </summary>
		public static readonly TDrawingTextProperties Empty = new TDrawingTextProperties(null, null, null, null, null, null, null, null, null, null, null, false, TDrawingTextAttributes.Empty);

		/// <summary>
		/// Creates a set of text properties. Pass null for the properties that are not set.
		/// </summary>
		public TDrawingTextProperties(TFillStyle aFill, TLineStyle aLine, TEffectProperties aEffects, TDrawingColor? aHighlight, TDrawingUnderline aUnderline, TThemeTextFont? aLatin, TThemeTextFont? aEastAsian, TThemeTextFont? aComplexScript, TThemeTextFont? aSymbol, TDrawingHyperlink aHyperlinkClick, TDrawingHyperlink aHyperlinkMouseOver, bool aRightToLeft, TDrawingTextAttributes aAttributes)
		{
			FFill = aFill;
			FLine = aLine;
			FEffects = aEffects;
			FHighlight = aHighlight;
			FUnderline = aUnderline;
			FLatin = aLatin;
			FEastAsian = aEastAsian;
			FComplexScript = aComplexScript;
			FSymbol = aSymbol;
			FHyperlinkClick = aHyperlinkClick;
			FHyperlinkMouseOver = aHyperlinkMouseOver;
			FRightToLeft = aRightToLeft;
			FAttributes = aAttributes;
		}

		#region Properties
		/// <summary>Fill of the characters. Null if not set.</summary>
		public TFillStyle Fill => FFill;

		/// <summary>Outline of the characters. Null if not set.</summary>
		public TLineStyle Line => FLine;

		/// <summary>Effects of the characters, such as shadows. Null if not set.</summary>
		public TEffectProperties Effects => FEffects;

		/// <summary>Color that highlights the text. Null if not set.</summary>
		public TDrawingColor? Highlight => FHighlight;

		/// <summary>Line and fill of the underline, when they are not those of the text. Null if not set.</summary>
		public TDrawingUnderline Underline => FUnderline;

		/// <summary>Font for latin characters. Null if not set.</summary>
		public TThemeTextFont? Latin => FLatin;

		/// <summary>Font for East Asian characters. Null if not set.</summary>
		public TThemeTextFont? EastAsian => FEastAsian;

		/// <summary>Font for complex script characters. Null if not set.</summary>
		public TThemeTextFont? ComplexScript => FComplexScript;

		/// <summary>Font for symbols. Null if not set.</summary>
		public TThemeTextFont? Symbol => FSymbol;

		/// <summary>Link followed when the text is clicked. Null if not set.</summary>
		public TDrawingHyperlink HyperlinkClick => FHyperlinkClick;

		/// <summary>Link followed when the mouse is over the text. Null if not set.</summary>
		public TDrawingHyperlink HyperlinkMouseOver => FHyperlinkMouseOver;

		/// <summary>Whether the text flows from right to left.</summary>
		public bool RightToLeft => FRightToLeft;

		/// <summary>Font attributes, such as size, bold or underline style.</summary>
		public TDrawingTextAttributes Attributes => FAttributes;

		/// <summary>True when no property is set.</summary>
		public bool IsEmpty => this == Empty;
		#endregion

		#region Compare
		/// <summary>
		/// Orders two values that have no order of their own: equal values give 0, an unset value sorts first,
		/// and different values are ordered by hash code and then by their text.
		/// </summary>
		private static int Cmp(object a, object b)
		{
			if (Equals(a, b)) return 0;
			if (a == null) return -1;
			if (b == null) return 1;
			int i = a.GetHashCode().CompareTo(b.GetHashCode());
			if (i != 0) return i;
			i = string.CompareOrdinal(a.ToString(), b.ToString());
			return i != 0 ? i : 1;
		}

		/// <summary>
		/// Compares this instance with a specified Object.
		/// </summary>
		/// <param name="obj">An Object to compare with this instance.</param>
		/// <returns> &lt; 0 if this instance is less than obj, 0 if they are equal, &gt; 0 if this instance is greater than obj.</returns>
		public int CompareTo(object obj)
		{
			if (!(obj is TDrawingTextProperties b)) return -1;
			int i = FAttributes.CompareTo(b.FAttributes);
			if (i != 0) return i;
			i = FRightToLeft.CompareTo(b.FRightToLeft);
			if (i != 0) return i;
			i = Cmp(FFill, b.FFill); if (i != 0) return i;
			i = Cmp(FLine, b.FLine); if (i != 0) return i;
			i = Cmp(FEffects, b.FEffects); if (i != 0) return i;
			i = Cmp(FHighlight, b.FHighlight); if (i != 0) return i;
			i = Cmp(FUnderline, b.FUnderline); if (i != 0) return i;
			i = Cmp(FLatin, b.FLatin); if (i != 0) return i;
			i = Cmp(FEastAsian, b.FEastAsian); if (i != 0) return i;
			i = Cmp(FComplexScript, b.FComplexScript); if (i != 0) return i;
			i = Cmp(FSymbol, b.FSymbol); if (i != 0) return i;
			i = Cmp(FHyperlinkClick, b.FHyperlinkClick); if (i != 0) return i;
			i = Cmp(FHyperlinkMouseOver, b.FHyperlinkMouseOver); if (i != 0) return i;
			return 0;
		}

		/// <summary>
		/// Returns true if obj holds the same text properties.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is TDrawingTextProperties && CompareTo(obj) == 0;
		}

		/// <summary>
		/// Hash code of the text properties.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(HashCode.Combine(FFill, FLine, FEffects, FHighlight, FUnderline, FLatin, FEastAsian), HashCode.Combine(FComplexScript, FSymbol, FHyperlinkClick, FHyperlinkMouseOver, FRightToLeft, FAttributes));
		}

		/// <summary>Determines whether two instances of TDrawingTextProperties are equal.</summary>
		public static bool operator ==(TDrawingTextProperties o1, TDrawingTextProperties o2)
		{
			return o1.CompareTo(o2) == 0;
		}

		/// <summary>Determines whether two instances of TDrawingTextProperties are not equal.</summary>
		public static bool operator !=(TDrawingTextProperties o1, TDrawingTextProperties o2)
		{
			return !(o1 == o2);
		}
		#endregion
	}
}
