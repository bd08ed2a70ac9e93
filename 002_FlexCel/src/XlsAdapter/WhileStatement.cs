/*
 * Keeps an ordered list of ContentFormat values that never takes null entries, compares by
 * content, and converts to and from a conditional format value list. GetBytesLength fills the list
 * from a format's values through a workbook, and ReadTableIndex writes it back starting from a
 * chosen index.
 */
namespace FlexCel.XlsAdapter
{
	internal class WhileStatement
	{

		public int WordWrap { get { return Ambience.Count; } }

		/// <summary>
		/// Builds a new list from each entry's Sanity1 result, and passes each entry's
		/// OriginalName, where set, to EventsModule.GetStartOffset; this instance's list is not
		/// modified.
		/// </summary>
		public WhileStatement ParseInclude(OperatorCast HasFiles)
		{
			var FScan = new WhileStatement(); 
			for (int T = 0; T < Ambience.Count; T++)
			{
				FScan.VarArgs(Ambience[T].Sanity1());

				if (FScan[T].OriginalName != null) 
					EventsModule.GetStartOffset(FScan[T].OriginalName, HasFiles);
			}

			return FScan;
		}

	    /// <summary>
	    /// Equal when the counts match and every pair compares equal by position; the static Equals
	    /// also accepts two null entries.
	    /// </summary>
	    public override bool Equals(object BodyOnly)
		{
			WhileStatement O = BodyOnly as WhileStatement;
			if (O == null) return false;
			if (O.WordWrap != WordWrap) return false;
			for (int T = 0; T < O.WordWrap; T++)
				if (!Equals(this[T], O[T])) return false;
			return true;
		}

		public override int GetHashCode()
		{
			// Hashes the values that Equals compares, so two equal instances hash the same.
			int Result = WordWrap;
			foreach (ContentFormat v in Ambience)
			{
				// Example: two entries hashing to 3 and 5 give (2*31+3)*31+5 = 2020; unchecked
				// lets overflow wrap.
				unchecked { Result = Result * 31 + (v == null ? 0 : v.GetHashCode()); }
			}
			return Result;
		}

		public void VarArgs(ContentFormat HeadRevision)
		{
			if (HeadRevision != null)
				Ambience.Add(HeadRevision);
		}

		public ContentFormat this[int ModuleType] { get { return Ambience[ModuleType]; } }

		/// <summary>
		/// Replaces the contents with the other list's entries; a null argument leaves this list
		/// untouched.
		/// </summary>
		public void UnbindRoot(WhileStatement FalseStatement)
		{
			if (FalseStatement == null || FalseStatement.Ambience == null) return;
			Ambience.Clear();
			for (int T = 0; T < FalseStatement.WordWrap; T++)
				Ambience.Add(FalseStatement.Ambience[T]);
		}

		/// <summary>
		/// Clears the target, then converts entries from the start index to the end; a start at or
		/// past the count leaves the target empty.
		/// </summary>
		internal void ReadTableIndex(GroupByInfo SimpleVersion, FlexCel.Core.TConditionalFormatValueList Clippy, int LoggerOrdinal)
		{
			Clippy.Clear();
			for (int T = LoggerOrdinal; T < WordWrap; T++)
				Clippy.Add(Ambience[T].OfEventType(SimpleVersion));
		}
		
		/// <summary>
		/// A null source does nothing; with the flag set, existing entries are dropped first,
		/// otherwise converted values are appended.
		/// </summary>
		internal void GetBytesLength(FlexCel.Core.ExcelFile ExceptionText, FlexCel.Core.TConditionalFormatValueList AutoDetect, bool ChildRules)
		{
			if (AutoDetect == null) return;
			if (ChildRules) Ambience.Clear();
			for (int T = 0; T < AutoDetect.Count; T++)
				Ambience.Add(ContentFormat.LoadFiles(ExceptionText, AutoDetect[T]));
		}

		private readonly System.Collections.Generic.List<ContentFormat> Ambience = new System.Collections.Generic.List<ContentFormat>();
	}
}
