using FlexCel.Render;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;







namespace FlexCel.Core
{
	/// <summary>
	/// A drawing paragraph.
	/// </summary>
	public struct TDrawingTextParagraph : IComparable
	{
		private readonly TDrawingTextRun[] runs;
		private readonly TDrawingParagraphProperties properties;
		private readonly TDrawingTextProperties endParaphraphProperties;
		private readonly string unknownXml;
		private string text;

		/// <summary>
		/// Creates a new instance of TDrawingParagraph by specifying its Runs, Properties and EndParagraphProperties.
		/// </summary>
		/// <param name="aRuns">Runs that form this paragraph. See remarks .</param>
		/// <param name="aProperties">Paragraph properties. Pass an empty DrawingParagraphProperties if not required.</param>
		/// <param name="aEndParagraphProperties">Properties of the last line in this paragraph. Pass an empty DrawingTextProperties if not required.</param>
		/// <param name="aUnknownXml">An Xml string that will be stored along the class. This can be used to store custom properties provided by third party vendors.</param>
		public TDrawingTextParagraph(TDrawingTextRun[] aRuns, TDrawingParagraphProperties aProperties, TDrawingTextProperties aEndParagraphProperties, string aUnknownXml)
		{
			// A null run list becomes an empty array, so Text, Substring and CompareTo never see a
			// null array.
			if (aRuns == null) runs = Array.Empty<TDrawingTextRun>();
			else
			{
				// The runs are copied so later changes to the caller's array cannot alter this
				// paragraph, which the Text cache relies on.
				runs = new TDrawingTextRun[aRuns.Length];
				aRuns.CopyTo(runs, 0);
			}
			properties = aProperties;
			endParaphraphProperties = aEndParagraphProperties;
			text = null;
			unknownXml = aUnknownXml;
		}

		/// <summary>
		/// Creates a new instance of TDrawingParagraph by specifying its Runs, Properties and EndParagraphProperties.
		/// </summary>
		/// <param name="aRuns">Runs that form this paragraph. See remarks .</param>
		/// <param name="aProperties">Paragraph properties. Pass an empty DrawingParagraphProperties if not required.</param>
		/// <param name="aEndParagraphProperties">Properties of the last line in this paragraph. Pass an empty DrawingTextProperties if not required.</param>
		public TDrawingTextParagraph(TDrawingTextRun[] aRuns, TDrawingParagraphProperties aProperties, TDrawingTextProperties aEndParagraphProperties)
			: this(aRuns, aProperties, aEndParagraphProperties, null)
		{}



		/// <summary>
		/// Creates a new instance of <see cref="TDrawingTextParagraph"/> using the specified text.
		/// </summary>
		public TDrawingTextParagraph(string s, TDrawingParagraphProperties aProperties, TDrawingTextProperties aEndParagraphProperties)
		{
			// The single run gets default text properties; unknownXml stays null, so comparisons
			// fall through to the runs.
			runs = new TDrawingTextRun[] { new TDrawingTextRun(s, default) };
			properties = aProperties;
			endParaphraphProperties = aEndParagraphProperties;
			text = null;
			unknownXml = null;
		}




		/// <summary>
		/// Paragraph Properties.
		/// </summary>
		public TDrawingParagraphProperties Properties => properties;

		/// <summary>
		/// Properties that will be applied to any empty line added at the end of this paragraph.
		/// </summary>
		public TDrawingTextProperties EndParagraphProperties => endParaphraphProperties;

		/// <summary>
		/// Gets One of the text properties that forms this paragraph.
		/// </summary>
		/// <param name="index">Index of the run.</param>
		public TDrawingTextRun TextRun(int index) => runs[index];

		/// <summary>
		/// Gets the number of text runs in this paragraph.
		/// </summary>
		public int TextRunCount => runs.Length;

		/// <summary>
		/// Gets the Text for this paragraph alone.
		/// </summary>
		public string Text
		{
			get
			{
				// Text is cached on first read. Because this is a struct, the cache only sticks in
				// the copy that computed it, and copies made earlier recompute it.
				if (text != null)
					return text;

				var sb = new StringBuilder();
				foreach (var run in runs)
				{
					// Field runs add their cached text, so Text includes field text; a null run
					// text appends nothing.
					sb.Append(run.Text);
				}
				text = sb.ToString();

				return text;
			}
		}

		/// <summary>
		/// Unsupported xml stored directly as a string.
		/// </summary>
		public string UnknownXml => unknownXml;

		/// <summary>
		/// Gets the Runs of this paragraph.
		/// </summary>
		public TDrawingTextRun[] Runs => (TDrawingTextRun[])runs?.Clone();

		/// <summary>
		/// Retrieves a substring of this instance.
		/// </summary>
		/// <param name="index">Starting position in the paragraph.</param>
		/// <param name="count">Number of characters to recover.</param>
		public TDrawingTextParagraph Substring(int index, int count)
		{
			// An empty paragraph always throws here, since no index is below a length of zero.
			if (index < 0 || index >= Text.Length)
				FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "index", index, 0, Text.Length - 1);
			// A count reaching exactly to the end is allowed, for example index 3 with count 2 on
			// a 5-character text.
			if (count < 0 || index + count > Text.Length)
				FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "count", count, 0, Text.Length - index);

			var newRuns = new List<TDrawingTextRun>();

			int lStart = 0;
			foreach (var run in runs)
			{
				// Empty runs add no characters and would give zero-length pieces, so they are
				// dropped from the result.
				if (string.IsNullOrEmpty(run.Text))
					continue;

				int lEnd = lStart + run.Text.Length;

				// This run ends at or before the start of the range, so it is skipped while the
				// offset still advances.
				if (lEnd <= index)
				{
					lStart = lEnd;
					continue;
				}

				int iStart = index;
				int iEnd = index + count;

				bool equal = true;
				// The run is kept whole only when the range covers it on both sides; otherwise it
				// is clipped. For runs "abc" and "def" with Substring(2, 3), "abc" becomes "c" and
				// "def" becomes "de".
				if (iStart <= lStart) iStart = lStart; else equal = false;
				if (iEnd >= lEnd) iEnd = lEnd; else equal = false;

				if (equal)
					newRuns.Add(run);
				else
					newRuns.Add(new TDrawingTextRun(run.Text.Substring(iStart - lStart, iEnd - iStart), run.TextProperties));

				lStart = lEnd;
				// Stop once the range end is reached, so runs after the range are never added.
				if (lStart >= index + count)
					break;
			}
			// The substring loses unknownXml because the three-argument constructor passes null.
			return new TDrawingTextParagraph(newRuns.ToArray(), Properties, EndParagraphProperties);
		}

		/// <summary>
		/// Replaces a text run in the paragraph with the specified new drawing text run.
		/// </summary>
		/// <param name="run">Run to replace.</param>
		/// <param name="textRun">Replacement run.</param>
		/// <returns>A new drawing paragraph with the replaced text.</returns>
		public TDrawingTextParagraph ReplaceRun(int run, TDrawingTextRun textRun)
		{
			// An out-of-range index returns an unchanged copy instead of throwing.
			if (run < 0 || run >= TextRunCount)
				return new TDrawingTextParagraph(runs, properties, endParaphraphProperties, unknownXml);

			return new TDrawingTextParagraph(LineBreak(run, textRun), properties, endParaphraphProperties, unknownXml);
		}

		/// <summary>
		/// This builds a copy of the run array with only the entry at index swapped; the stored
		/// array is never changed.
		/// </summary>
		private TDrawingTextRun[] LineBreak(int index, TDrawingTextRun run)
		{
			var ff = new TDrawingTextRun[runs.Length];

			for (int i = 0; i < ff.Length; i++)
			{
				if (i == index) ff[i] = run;
				else ff[i] = runs[i];
			}
			return ff;
		}

		#region IComparable Members

		/// <summary>
		/// Compares this instance with a specified Object
		/// </summary>
		/// <param name="obj">An Object to compare with this instance.</param>
		/// <returns> &lt; 0 if this instance is less than obj, 0 if they are equal, &gt; 0 if this instance is greater than obj.</returns>
		public int CompareTo(object obj)
		{
			if (!(obj is TDrawingTextParagraph b))
				return -1;

			// A paragraph with unknownXml sorts after one without it.
			if (b.unknownXml == null && unknownXml != null)
				return 1;
			if (unknownXml == null && b.unknownXml != null)
				return -1;

			// When both have unknownXml, that string is compared first, and the runs and
			// properties are compared when it is equal.
			if (unknownXml != null && string.Compare(unknownXml, b.unknownXml, StringComparison.Ordinal) != 0)
				return string.Compare(unknownXml, b.unknownXml, StringComparison.Ordinal);

			// Fewer runs sort first, before any run content is compared.
			int i = runs.Length.CompareTo(b.runs.Length);
			if (i != 0) return i;

			for (int t = 0; t < runs.Length; t++)
			{
				i = runs[t].CompareTo(b.runs[t]);
				if (i != 0) return i;
			}

			i = properties.CompareTo(b.properties);
			if (i != 0) return i;
			i = endParaphraphProperties.CompareTo(b.endParaphraphProperties);
			if (i != 0) return i;
			return 0;
		}

		/// <summary>
		/// Serves as a hash function for a particular type. See <see cref="Object.GetHashCode()"/> for details.
		/// </summary>
		/// <returns>A hash code for the current Object.</returns>
		public override int GetHashCode()
		{
			// The runs are hashed by content, so paragraphs that compare equal give the same hash code.
			var h = new HashCode();
			if (runs != null) foreach (var run in runs) h.Add(run);
			h.Add(properties); h.Add(endParaphraphProperties); h.Add(unknownXml);
			return h.ToHashCode();
		}

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object.</param>
		/// <returns><b>true</b> if the specified Object  is equal to the current Object; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			// Equality is defined by CompareTo returning zero, so it follows the same rules,
			// including the unknownXml comparison.
			return obj is TDrawingTextParagraph && (TDrawingTextParagraph)obj == this;
		}

		/// <summary>
		/// Determines whether two instances of TDrawingTextParagraph are equal.
		/// </summary>
		public static bool operator ==(TDrawingTextParagraph o1, TDrawingTextParagraph o2)
		{
			return o1.CompareTo(o2) == 0;
		}

		/// <summary>
		/// Determines whether two instances of TDrawingTextParagraph are not equal.
		/// </summary>
		public static bool operator !=(TDrawingTextParagraph o1, TDrawingTextParagraph o2)
		{
			return !(o1 == o2);
		}

		/// <summary>
		/// Determines whether an instance of TDrawingTextParagraph is less than another.
		/// </summary>
		public static bool operator <(TDrawingTextParagraph o1, TDrawingTextParagraph o2)
		{
			return o1.CompareTo(o2) < 0;
		}

		/// <summary>
		/// Determines whether an instance of TDrawingTextParagraph is greater than another.
		/// </summary>
		public static bool operator >(TDrawingTextParagraph o1, TDrawingTextParagraph o2)
		{
			return o1.CompareTo(o2) > 0;
		}

		/// <summary>
		/// Creates a copy of this paragraph with new fieldIds.
		/// </summary>
		/// <remarks>This method is useful if you need to insert this field in the same worksheet twice.</remarks>
		/// <returns>The new paragraph.</returns>
		public TDrawingTextParagraph WithNewFieldIds()
		{
			// Each run gets its own new id, so repeated fields stay distinct after the copy.
			var rr = new TDrawingTextRun[runs.Length];
			for (int i = 0; i < TextRunCount; i++)
			{
				rr[i] = runs[i].WithNewFieldId();
			}


			return new TDrawingTextParagraph(rr, properties, endParaphraphProperties, unknownXml);
		}


		#endregion
	}
}
