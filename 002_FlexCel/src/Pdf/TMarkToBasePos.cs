using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// An OpenType mark attachment to a base glyph (GPOS lookup type 4), or to another mark (type 6): the anchor
	/// of the mark is placed on the anchor of its class in the glyph before it.
	/// </summary>
	internal class TMarkToBasePos : TLookupSubtable
	{
		private readonly bool MarkToMark;

		/// <summary>
		/// Coverage of the marks.
		/// </summary>
		public TCoverage TabControl1;

		/// <summary>
		/// Coverage of the glyphs the marks attach to.
		/// </summary>
		public TCoverage InkOutline;

		private RouteResponses[] Marks;

		/// <summary>
		/// Indexed by base coverage index, then by mark class.
		/// </summary>
		private TAnchor[][] BaseAnchors;

		internal TMarkToBasePos(bool markToMark)
		{
			MarkToMark = markToMark;
		}

		internal void SiteName(RouteResponses[] marks)
		{
			Marks = marks;
		}

		/// <summary>
		/// Sizes the base list; it must run before <see cref="FindMethod"/>.
		/// </summary>
		internal void GetHttpClient(int baseCount)
		{
			BaseAnchors = new TAnchor[baseCount][];
		}

		internal void FindMethod(int baseIndex, int classCount)
		{
			BaseAnchors[baseIndex] = new TAnchor[classCount];
		}

		internal void BeginProperty(int baseIndex, int markClass, TAnchor anchor)
		{
			BaseAnchors[baseIndex][markClass] = anchor;
		}

		public override bool ApplyPositioning(TGlyphRun run, TLookupList lookups, int nesting, int[] widths, int yAdvance, TGdefTable skip, ushort lookupFlags)
		{
			int markId = TabControl1.GetCoverageIndex(run.GetGlyph(0));
			if (markId < 0 || markId >= Marks.Length) return false;

			// A mark attaches to the glyph before it: a base skips the marks between them, a mark takes the
			// mark right before it.
			int back;
			if (!run.FindPrevious(skip, MarkToMark ? lookupFlags : (ushort)TLookupFlags.IgnoreMarks, out back))
				return false;

			int baseId = InkOutline.GetCoverageIndex(run.GetGlyph(back));
			if (baseId < 0 || baseId >= BaseAnchors.Length) return false;

			ushort markClass = Marks[markId].RealNameOffset;
			if (markClass >= BaseAnchors[baseId].Length) return false;

			TAnchor baseAnchor = BaseAnchors[baseId][markClass];
			TAnchor markAnchor = Marks[markId].HasImage;

			// The mark is moved against the glyph it attaches to, using that glyph's width.
			baseAnchor.Return(markAnchor, run, TGlyphWidths.GetWidth(run.GetGlyph(back), widths), yAdvance, back);
			return true;
		}
	}
}
