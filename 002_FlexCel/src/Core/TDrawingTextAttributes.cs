using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Font attributes of a run of text in a drawing. Every attribute can be null, which means it is not set and is taken from
	/// the paragraph, the shape or the theme. This struct is immutable.
	/// </summary>
	public struct TDrawingTextAttributes : IComparable
	{
		private readonly bool? FKumimoji;
		private readonly string FLang;
		private readonly string FAltLang;
		private readonly int? FSize;
		private readonly bool? FBold;
		private readonly bool? FItalic;
		private readonly TDrawingUnderlineStyle? FUnderline;
		private readonly TDrawingTextStrike? FStrike;
		private readonly int? FKern;
		private readonly TDrawingTextCapitalization? FCapitalization;
		private readonly int? FSpacing;
		private readonly bool? FNormalizeH;
		private readonly double? FBaseline;
		private readonly bool? FNoProof;
		private readonly bool? FDirty;
		private readonly bool? FErr;
		private readonly bool? FSmartTagClean;
		private readonly int? FSmartTagId;
		private readonly string FBookmarkLinkTarget;

		/// <summary>
		/// Attributes where nothing is set.
		/// </summary>
		public static readonly TDrawingTextAttributes Empty = new TDrawingTextAttributes();

		/// <summary>
		/// Creates a set of text attributes. Pass null for the attributes that are not set.
		/// </summary>
		public TDrawingTextAttributes(bool? aKumimoji, string aLang, string aAltLang, int? aSize, bool? aBold, bool? aItalic, TDrawingUnderlineStyle? aUnderline, TDrawingTextStrike? aStrike, int? aKern, TDrawingTextCapitalization? aCapitalization, int? aSpacing, bool? aNormalizeH, double? aBaseline, bool? aNoProof, bool? aDirty, bool? aErr, bool? aSmartTagClean, int? aSmartTagId, string aBookmarkLinkTarget)
		{
			FKumimoji = aKumimoji;
			FLang = aLang;
			FAltLang = aAltLang;
			FSize = aSize;
			FBold = aBold;
			FItalic = aItalic;
			FUnderline = aUnderline;
			FStrike = aStrike;
			FKern = aKern;
			FCapitalization = aCapitalization;
			FSpacing = aSpacing;
			FNormalizeH = aNormalizeH;
			FBaseline = aBaseline;
			FNoProof = aNoProof;
			FDirty = aDirty;
			FErr = aErr;
			FSmartTagClean = aSmartTagClean;
			FSmartTagId = aSmartTagId;
			FBookmarkLinkTarget = aBookmarkLinkTarget;
		}

		#region Properties
		/// <summary>Whether East Asian text is kept horizontal inside vertical text. Null if not set.</summary>
		public bool? Kumimoji => FKumimoji;

		/// <summary>Language of the text, such as "en-US". Null if not set.</summary>
		public string Lang => FLang;

		/// <summary>Alternative language, used when the text mixes languages. Null if not set.</summary>
		public string AltLang => FAltLang;

		/// <summary>Size of the font in hundredths of a point. Null if not set.</summary>
		public int? Size => FSize;

		/// <summary>Whether the text is bold. Null if not set.</summary>
		public bool? Bold => FBold;

		/// <summary>Whether the text is italic. Null if not set.</summary>
		public bool? Italic => FItalic;

		/// <summary>Underline of the text. Null if not set.</summary>
		public TDrawingUnderlineStyle? Underline => FUnderline;

		/// <summary>Strike through of the text. Null if not set.</summary>
		public TDrawingTextStrike? Strike => FStrike;

		/// <summary>Smallest font size, in hundredths of a point, from which the text is kerned. Null if not set.</summary>
		public int? Kern => FKern;

		/// <summary>Capitalization of the text. Null if not set.</summary>
		public TDrawingTextCapitalization? Capitalization => FCapitalization;

		/// <summary>Extra space between characters, in hundredths of a point. Null if not set.</summary>
		public int? Spacing => FSpacing;

		/// <summary>Whether all letters are made the same height. Null if not set.</summary>
		public bool? NormalizeH => FNormalizeH;

		/// <summary>Offset of the base line, as a fraction of the size of the font. Positive values raise the text (superscript), negative ones lower it (subscript). Null if not set.</summary>
		public double? Baseline => FBaseline;

		/// <summary>Whether the spelling of the text is not checked. Null if not set.</summary>
		public bool? NoProof => FNoProof;

		/// <summary>Whether the text changed since it was last checked. Null if not set.</summary>
		public bool? Dirty => FDirty;

		/// <summary>Whether the text was marked as a spelling error. Null if not set.</summary>
		public bool? Err => FErr;

		/// <summary>Whether the smart tags of the text are up to date. Null if not set.</summary>
		public bool? SmartTagClean => FSmartTagClean;

		/// <summary>Id of the smart tag of the text. Null if not set.</summary>
		public int? SmartTagId => FSmartTagId;

		/// <summary>Name of the bookmark the text links to. Null if not set.</summary>
		public string BookmarkLinkTarget => FBookmarkLinkTarget;

		/// <summary>True when no attribute is set.</summary>
		public bool IsEmpty => this == Empty;
		#endregion

		#region Compare
		private static int Cmp<T>(T? a, T? b) where T : struct, IComparable
		{
			// An unset value sorts before a set one.
			if (!a.HasValue) return b.HasValue ? -1 : 0;
			if (!b.HasValue) return 1;
			return a.Value.CompareTo(b.Value);
		}

		/// <summary>
		/// Compares this instance with a specified Object.
		/// </summary>
		/// <param name="obj">An Object to compare with this instance.</param>
		/// <returns> &lt; 0 if this instance is less than obj, 0 if they are equal, &gt; 0 if this instance is greater than obj.</returns>
		public int CompareTo(object obj)
		{
			if (!(obj is TDrawingTextAttributes b)) return -1;
			int i;
			i = Cmp(FKumimoji, b.FKumimoji); if (i != 0) return i;
			i = string.CompareOrdinal(FLang, b.FLang); if (i != 0) return i;
			i = string.CompareOrdinal(FAltLang, b.FAltLang); if (i != 0) return i;
			i = Cmp(FSize, b.FSize); if (i != 0) return i;
			i = Cmp(FBold, b.FBold); if (i != 0) return i;
			i = Cmp(FItalic, b.FItalic); if (i != 0) return i;
			i = Cmp(FUnderline, b.FUnderline); if (i != 0) return i;
			i = Cmp(FStrike, b.FStrike); if (i != 0) return i;
			i = Cmp(FKern, b.FKern); if (i != 0) return i;
			i = Cmp(FCapitalization, b.FCapitalization); if (i != 0) return i;
			i = Cmp(FSpacing, b.FSpacing); if (i != 0) return i;
			i = Cmp(FNormalizeH, b.FNormalizeH); if (i != 0) return i;
			i = Cmp(FBaseline, b.FBaseline); if (i != 0) return i;
			i = Cmp(FNoProof, b.FNoProof); if (i != 0) return i;
			i = Cmp(FDirty, b.FDirty); if (i != 0) return i;
			i = Cmp(FErr, b.FErr); if (i != 0) return i;
			i = Cmp(FSmartTagClean, b.FSmartTagClean); if (i != 0) return i;
			i = Cmp(FSmartTagId, b.FSmartTagId); if (i != 0) return i;
			i = string.CompareOrdinal(FBookmarkLinkTarget, b.FBookmarkLinkTarget); if (i != 0) return i;
			return 0;
		}

		/// <summary>
		/// Returns true if obj holds the same attributes.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is TDrawingTextAttributes && CompareTo(obj) == 0;
		}

		/// <summary>
		/// Hash code of the attributes.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(HashCode.Combine(FKumimoji, FLang, FAltLang, FSize, FBold, FItalic, FUnderline), HashCode.Combine(FStrike, FKern, FCapitalization, FSpacing, FNormalizeH, FBaseline, FNoProof), HashCode.Combine(FDirty, FErr, FSmartTagClean, FSmartTagId, FBookmarkLinkTarget));
		}

		/// <summary>Determines whether two instances of TDrawingTextAttributes are equal.</summary>
		public static bool operator ==(TDrawingTextAttributes o1, TDrawingTextAttributes o2)
		{
			return o1.CompareTo(o2) == 0;
		}

		/// <summary>Determines whether two instances of TDrawingTextAttributes are not equal.</summary>
		public static bool operator !=(TDrawingTextAttributes o1, TDrawingTextAttributes o2)
		{
			return !(o1 == o2);
		}
		#endregion
	}
}
