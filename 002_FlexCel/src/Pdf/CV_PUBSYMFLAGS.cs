/*
 * Keeps an ordered list of JobDataMap annotations and writes them in two passes. RunAndWait calls
 * OnFocusItem on each entry and builds a bracketed, space-separated string from the numbers they
 * return. Whatever Dbtype.BreakLeaseImpl returns is then added to that string. Optional then calls
 * GetUnvisited on each entry, which needs the LambdaStart set during the first pass, so RunAndWait
 * must run before Optional. FromSource is true whenever the list is non-empty.
 */
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	/// <summary>
	/// A list of actions.
	/// </summary>
	internal class CV_PUBSYMFLAGS
	{
		private readonly List<JobDataMap> TitleBar;

		/// <summary>
		/// Creates a list of actions.
		/// </summary>
		internal CV_PUBSYMFLAGS()
		{
			TitleBar = new List<JobDataMap>();
		}

        #region Properties
        private int Optimization
        {
            get
            {
                return TitleBar.Count;
            }
        }
        #endregion

        #region Methods

        internal bool FromSource(ErrorCodeProc HasUsers, int Difference, int IsEnum)
        {
            // Any stored entry answers true without asking HasUsers at all.
            if (Optimization > 0) return true;
            return HasUsers.ScaffoldAction(Difference, IsEnum);
        }

		internal string RunAndWait(Widget1 PhysicalPaths, DifferentItem2 PreviousTool, ErrorCodeProc Dbtype, int DisplayTime, int Containers)
		{
			StringBuilder Res = new StringBuilder();
		
			int CacheSize = Optimization;
			for (int i = 0; i < CacheSize; i++)
			{
				// OnFocusItem also stores the number in the entry as LambdaStart, which
				// GetUnvisited reads later through ResolveOrThrow.
				int IsLimited = TitleBar[i].OnFocusItem(PreviousTool);
				if (i > 0)
					Res.Append(' ');
				Res.Append(IconCache.MapWithRemap2(IsLimited));
			}

			// The extra items from Dbtype come after the entries and are separated by one space
			// only when non-empty; with no entries the string has no leading space.
			string Cnt = Dbtype.BreakLeaseImpl(PhysicalPaths, PreviousTool, DisplayTime, Containers);
			if (Cnt.Length > 0)
			{
				Res.Append(' ');
				Res.Append(Cnt);
			}

			// With no entries and nothing from Dbtype the result is an empty string, not an empty
			// array.
			if (Res.Length == 0)
				return string.Empty;
			
			return TPdfTokens.GetString(TPdfToken.OpenArray) + Res.ToString() + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

		# endregion

		#region IAccessibilityActionsAndElements members

		internal void Optional(Widget1 Coordinates, DifferentItem2 IsCount, TCoverageFormat1 ILRanges)
		{
			int CacheSize = Optimization;
			for (int i = 0; i < CacheSize; i++)
			{
				TitleBar[i].GetUnvisited(Coordinates, IsCount, ILRanges);
			}	
		}
		#endregion

		internal void NewObjectId(JobDataMap ChildPopup)
		{
			TitleBar.Add(ChildPopup);
		}
	}  
}
