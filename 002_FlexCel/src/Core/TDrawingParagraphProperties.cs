using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The properties of a drawing paragraph.
	/// </summary>
	public struct TDrawingParagraphProperties : IComparable
	{
		private readonly int marL;
		private readonly int marR;
		private readonly int lvl;
		private readonly TDrawingCoordinate indent;

		/// <summary>
		/// Algn and rtl are nullable so that "not set" can be told apart from an explicit value.
		/// </summary>
		private TDrawingAlignment? algn;
		private readonly TDrawingCoordinate defTabSz;
		private bool? rtl;
		private readonly bool eaLnBrk;
		private readonly TDrawingFontAlign fontAlgn;
		private readonly bool latinLnBrk;
		private readonly bool hangingPunct;
		private readonly TDrawingTextProperties defaultTextRunProperties;
		private readonly bool hasDefaultTextRunProperties;

		/// <summary>
		/// Gets an empty value for TDrawingParagraphProperties.
		/// </summary>
		public static TDrawingParagraphProperties Empty => empty;
		/// <summary>
		/// All values are stored as given with no range checks; aHasDefaultTextRunProperties tells
		/// whether aFDefaultTextRunProperties was set.
		/// </summary>
		public TDrawingParagraphProperties(int aFMarL, int aFMarR, int aFLvl, TDrawingCoordinate aFIndent, TDrawingAlignment? aFAlgn, TDrawingCoordinate aFDefTabSz, bool? aFRtl, bool aFEaLnBrk, TDrawingFontAlign aFFontAlgn, bool aFLatinLnBrk, bool aFHangingPunct, TDrawingTextProperties aFDefaultTextRunProperties, bool aHasDefaultTextRunProperties)
		{
			marL = aFMarL;
			marR = aFMarR;
			lvl = aFLvl;
			indent = aFIndent;
			algn = aFAlgn;
			defTabSz = aFDefTabSz;
			rtl = aFRtl;
			eaLnBrk = aFEaLnBrk;
			fontAlgn = aFFontAlgn;
			latinLnBrk = aFLatinLnBrk;
			hangingPunct = aFHangingPunct;
			defaultTextRunProperties = aFDefaultTextRunProperties;
			hasDefaultTextRunProperties = aHasDefaultTextRunProperties;
		}

		/// <summary>
		/// The other settings are kept and the flag is forced to true, so a caller can tell a set
		/// default from the empty one.
		/// </summary>
		internal TDrawingParagraphProperties WithDefaultTextRunProperties(TDrawingTextProperties newDefaultTextRunProperties)
		{
			return new TDrawingParagraphProperties(marL, marR, lvl, indent, algn, defTabSz, rtl, eaLnBrk, fontAlgn, latinLnBrk, hangingPunct, newDefaultTextRunProperties, true);
		}

		/// <summary>
		/// Creates a new instance of TDrawingParagraphProperties with the specified Alignment.
		/// </summary>
		public static TDrawingParagraphProperties FromAlign(TDrawingAlignment hAlign)
		{
			// Every field is taken from Empty except the alignment, and the default run properties
			// are cleared with the flag false.
			return new TDrawingParagraphProperties(Empty.marL, Empty.marR, Empty.lvl, Empty.indent, hAlign, Empty.defTabSz, Empty.rtl, Empty.eaLnBrk, Empty.fontAlgn, Empty.latinLnBrk, Empty.hangingPunct, TDrawingTextProperties.Empty, false);
		}

		/// <summary>
		/// Left indent in EMUs.
		/// </summary>
		public int MarL => marL;

		/// <summary>
		/// Right indent in EMUs.
		/// </summary>
		public int MarR => marR;

		/// <summary>
		/// Outline lvl. Paragraphs at lvl 0 will have their contents treated as a header and be displayed at the top level of the list.
		/// All other paragraphs will be collapsed to the most previous previous paragraph with a lower value of lvl.
		/// </summary>
		public int Lvl => lvl;

		/// <summary>
		/// Paragraph indent in EMUs.
		/// </summary>
		public TDrawingCoordinate Indent => indent;

		/// <summary>
		/// Alignment of the lines within a paragraph.
		/// </summary>
		public TDrawingAlignment? Algn => algn;

		/// <summary>
		/// Default tab size.
		/// </summary>
		public TDrawingCoordinate DefTabSz => defTabSz;

		/// <summary>
		/// Whether the paragraph is in right to left flow.
		/// </summary>
		public bool? Rtl => rtl;

		/// <summary>
		/// Whether to allow line breaking in East Asian languages.
		/// </summary>
		public bool EaLnBrk => eaLnBrk;

		/// <summary>
		/// Text vertical alignment.
		/// </summary>
		public TDrawingFontAlign FontAlgn => fontAlgn;

		/// <summary>
		/// Whether to allow line breaking in Latin languages.
		/// </summary>
		public bool LatinLnBrk => latinLnBrk;

		/// <summary>
		/// Whether to enable hanging punctuation.
		/// </summary>
		public bool HangingPunct => hangingPunct;


		/// <summary>
		/// This is only meaningful when HasDefaultTextRunProperties is true.
		/// </summary>
		public TDrawingTextProperties DefaultTextRunProperties => defaultTextRunProperties;

		public bool HasDefaultTextRunProperties => hasDefaultTextRunProperties;

		/// <summary>
		/// Returns if this is an empty structure.
		/// </summary>
		public bool IsEmpty => this == empty;


		/// <summary>
		/// These are the values every field-only comparison against Empty checks, including the
		/// non-zero left margin and the negative indent.
		/// </summary>
		private static readonly TDrawingParagraphProperties empty = new TDrawingParagraphProperties(347663, 0, 0, new TDrawingCoordinate(-342900), null, new TDrawingCoordinate(0), null, true, TDrawingFontAlign.BaseLine, true, false, TDrawingTextProperties.Empty, false);

		#region IComparable Members

		/// <summary>
		/// Compares this instance with a specified Object
		/// </summary>
		/// <param name="obj">An Object to compare with this instance.</param>
		/// <returns> &lt; 0 if this instance is less than obj, 0 if they are equal, &gt; 0 if this instance is greater than obj.</returns>
		public int CompareTo(object obj)
		{
			if (!(obj is TDrawingParagraphProperties b))
				return -1;

			// Fields are compared in declaration order and the first difference decides. The
			// default text run properties are compared only when both have them set.
			int i = marL.CompareTo(b.marL);
			if (i != 0) return i;

			i = marR.CompareTo(b.marR);
			if (i != 0) return i;


			i = lvl.CompareTo(b.lvl);
			if (i != 0) return i;


			i = indent.CompareTo(b.indent);
			if (i != 0) return i;

			// An unset algn sorts after a set one; two unset values count as equal and the
			// comparison goes on to defTabSz.
			if (!algn.HasValue)
			{
				if (b.algn.HasValue) return 1;
			}
			else
			{
				if (!b.algn.HasValue) return -1;
				i = ((int)algn.Value).CompareTo((int)b.algn.Value);
				if (i != 0) return i;

			}


			i = defTabSz.CompareTo(b.defTabSz);
			if (i != 0) return i;

			// Rtl follows the same rule: an unset value sorts after a set one.
			if (!rtl.HasValue)
			{
				if (b.rtl.HasValue) return 1;
			}
			else
			{
				if (!b.rtl.HasValue) return -1;
				i = rtl.Value.CompareTo(b.rtl.Value);
				if (i != 0) return i;
			}

			i = eaLnBrk.CompareTo(b.eaLnBrk);
			if (i != 0) return i;

			i = ((int)fontAlgn).CompareTo((int)b.fontAlgn);
			if (i != 0) return i;


			i = latinLnBrk.CompareTo(b.latinLnBrk);
			if (i != 0) return i;

			i = hangingPunct.CompareTo(b.hangingPunct);
			if (i != 0) return i;

			i = hasDefaultTextRunProperties.CompareTo(b.hasDefaultTextRunProperties);
			if (i != 0) return i;

			if (hasDefaultTextRunProperties)
			{
				i = defaultTextRunProperties.CompareTo(b.defaultTextRunProperties);
				if (i != 0) return i;
			}

			return 0;
		}

		/// <summary>
		/// Serves as a hash function for a particular type. See <see cref="Object.GetHashCode()"/> for details.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			int a = algn.HasValue ? algn.Value.GetHashCode() : 19;
			int r = rtl.HasValue ? rtl.Value.GetHashCode() : 7;
			return HashCode.Combine(HashCode.Combine(marL, marR, lvl, indent, a, defTabSz), HashCode.Combine(r, eaLnBrk, fontAlgn, latinLnBrk, hangingPunct));
		}

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object.</param>
		/// <returns><b>true</b> if the specified Object  is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			return obj is TDrawingParagraphProperties && (TDrawingParagraphProperties)obj == this;
		}

		/// <summary>
		/// Determines whether two instances of TDrawingParagraphProperties are equal.
		/// </summary>
		public static bool operator ==(TDrawingParagraphProperties o1, TDrawingParagraphProperties o2)
		{
			return o1.CompareTo(o2) == 0;
		}

		/// <summary>
		/// Determines whether two instances of TDrawingParagraphProperties are not equal.
		/// </summary>
		public static bool operator !=(TDrawingParagraphProperties o1, TDrawingParagraphProperties o2)
		{
			return !(o1 == o2);
		}

		/// <summary>
		/// Determines whether an instance of TDrawingParagraphProperties is less than another.
		/// </summary>
		public static bool operator <(TDrawingParagraphProperties o1, TDrawingParagraphProperties o2)
		{
			return o1.CompareTo(o2) < 0;
		}

		/// <summary>
		/// Determines whether an instance of TDrawingParagraphProperties is greater than another.
		/// </summary>
		public static bool operator >(TDrawingParagraphProperties o1, TDrawingParagraphProperties o2)
		{
			return o1.CompareTo(o2) > 0;
		}


		#endregion
	}
}
