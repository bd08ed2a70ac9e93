/*
 * Keeps Conference entries in a list sorted by InPath, compared case-insensitively in the current
 * culture, and then by Orange, so GetTitle can binary-search it. GetPrecedence adds entries,
 * GetTypeToken removes them, and ResetOptions removes and reinserts an entry, renaming one whose
 * Orange is negative with a "ref?N_" prefix when another entry already has its path. Reading
 * TestBody through AssertConstant first calls AssignAliases on the given SystemSettings whenever
 * FireMethod is false, the state left by adds and removes that don't keep indexes current.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SocketArgsPool
	{
        /// <summary>
        /// Exact lookup on both path and Orange; any miss becomes -1, which drops the insertion
        /// point.
        /// </summary>
        private int MarkAsInvalid(string ExitKind, int RelativePath)
		{
			int Result = GetTitle(ExitKind, RelativePath, false);
			if (Result < 0)
			{
				return -1;
            }
			return Result;
		}

		public bool GetDescription(string CustomState)
		{
			// Passing true ignores Orange, so any entry with this path counts as found.
			int Smiley = GetTitle(CustomState, -1, true);
			if (Smiley < 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Entries with the same path sit together, so after the binary search finds one, the scans
		/// walk down and then up from that hit until the path changes, comparing references to find
		/// this exact object; -1 means it is not in the list.
		/// </summary>
		private int TestUnmap(Conference HttpConflict)
		{
			int Smiley = GetTitle(HttpConflict.InPath, -1, true);
			if (Smiley < 0) return -1;

			for (int i = Smiley - 1; i >= 0; i--)
			{
				if (!string.Equals(HttpConflict.InPath, NoLocation[i].InPath, System.StringComparison.CurrentCultureIgnoreCase))
					break;
				if (HttpConflict == NoLocation[i])
				{
					return i;
				}
			}

            for (int i = Smiley; i < NoLocation.Count; i++)
            {
                if (!string.Equals(HttpConflict.InPath, NoLocation[i].InPath, System.StringComparison.CurrentCultureIgnoreCase))
                    break;
                if (HttpConflict == NoLocation[i])
                {
                    return i;
                }
            }

			return -1;
		}

		public int SingleProperty(SystemSettings IndexBounds, string IsUnreachable, int StrictMode)
		{
			int Relative = MarkAsInvalid(IsUnreachable, StrictMode);
			if (Relative < 0) return -1;
			return AssertConstant(IndexBounds, NoLocation[Relative]);
		}

        /// <summary>
        /// When FireMethod is false, AssignAliases runs once on the settings and the flag is set
        /// again, so later reads skip it.
        /// </summary>
        private int AssertConstant(SystemSettings IsAddOn, Conference IsNestedFamily)
		{
			if (!FireMethod)
			{
				IsAddOn.AssignAliases();
				FireMethod = true;
			}
			return IsNestedFamily.TestBody;
		}

		public Conference IsBoolean(string FavoriteFlavor, int ResponseLength)
		{
			int Smiley = MarkAsInvalid(FavoriteFlavor, ResponseLength);
			if (Smiley < 0) return null;
			return NoLocation[Smiley];
		}

		private bool Disjunction(Conference MessageOrdinal, string FailureReason)
		{
			// True only when a different entry already uses the path.
			Conference Tag = IsBoolean(FailureReason, -1);
			return Tag != null && Tag != MessageOrdinal;
		}

		private void TestVarType(Conference DateTimeNull)
		{
			string S = DateTimeNull.InPath;
			string NewName = S;
			int j = 0;
			// Tries ref?0_path, ref?1_path and so on until no other entry has the name; if "a" and
			// "ref?0_a" are both taken the entry becomes "ref?1_a", and a free original path is
			// kept.
			while (Disjunction(DateTimeNull, NewName))
            {
                NewName = string.Concat("ref?", j.ToString(System.Globalization.CultureInfo.InvariantCulture), "_", S);
				j++;
			}

			if (j > 0) DateTimeNull.InPath = NewName;
		}

		public void ResetOptions(Conference RuleSet)
		{
			// The path is part of the sort key, so the entry is taken out before any rename and
			// reinserted afterwards to keep the binary search valid.
			int Index = TestUnmap(RuleSet);
			if (Index < 0) return;
			NoLocation.RemoveAt(Index);

			if (RuleSet.Orange < 0)
			{
				//we could avoid changing the path when it is clear that the path is not duplicate, but that would make things more complex.
				//in case of using relative paths, it would make discern that the same path was used twice, because we would ignore the parameter.
				TestVarType(RuleSet);
			}
			MakeDelete(RuleSet);
		}

		private void MakeDelete(Conference InputCount)
		{
			int Smiley = GetTitle(InputCount.InPath, InputCount.Orange, false);
			// An entry with the same path and Orange is found rather than missed, and the new one
			// is inserted at that index, so duplicates are allowed.
			if (Smiley < 0) Smiley = ~Smiley;
			NoLocation.Insert(Smiley, InputCount);
		}

        /// <summary>
        /// Passes the TestBody of every entry with this path, whatever its Orange, to the callback,
        /// and stops as soon as the callback returns true.
        /// </summary>
        public void GetRunAs(SystemSettings PublicKeyToken, string AreChanged, System.Func<int, bool> StateUrl)
		{
			int Smiley = GetTitle(AreChanged, -1, true);
			if (Smiley < 0) return;
			for (int i = Smiley - 1; i >= 0; i--)
			{
				if (!string.Equals(AreChanged, NoLocation[i].InPath, System.StringComparison.CurrentCultureIgnoreCase))
					break;

                if (StateUrl(AssertConstant(PublicKeyToken, NoLocation[i]))) return;
			}

            for (int i = Smiley; i < NoLocation.Count; i++)
            {
                if (!string.Equals(AreChanged, NoLocation[i].InPath, System.StringComparison.CurrentCultureIgnoreCase))
                    break;

                if (StateUrl(AssertConstant(PublicKeyToken, NoLocation[i]))) return;
            }
		}

		private int GetTitle(string Filepath, int Smiley, bool NotFound)
		{
			int left = 0;
			int right = NoLocation.Count - 1;
			while (left <= right)
			{
				int index = left + ((right - left) / 2);
				// Sorting and lookup use the same case-insensitive current-culture comparison, so
				// "A.xls" and "a.xls" are equal here.
				int comparison = string.Compare(NoLocation[index].InPath, Filepath, System.StringComparison.CurrentCultureIgnoreCase);
				// With NotFound true, Orange is ignored and any entry with the path is a hit,
				// which TestUnmap and GetRunAs then widen by scanning its neighbours.
				if (comparison == 0 && !NotFound) comparison = NoLocation[index].Orange.CompareTo(Smiley);
				if (comparison == 0) return index;

				if (comparison < 0)
				{
					left = index + 1;
				}
				else
				{
					right = index - 1;
				}
			}
			// On a miss returns the complement of the insertion point, which is always negative; a
			// key that belongs between indexes 1 and 2 gives ~2, which is -3.
			return ~left;
		}

		public void GetPrecedence(Conference DeviceId, bool Numerator)
		{
			MakeDelete(DeviceId);
			if (Numerator)
			{
				// TestBody is set to Count - 1 after the insert; without Numerator, FireMethod is
				// cleared so the next AssertConstant calls AssignAliases.
				DeviceId.TestBody = NoLocation.Count - 1;
			}
			else
			{
				FireMethod = false;
			}
		}

		public void GetTypeToken(Conference IsForwarder, bool KeyMaker)
		{
			int Index = TestUnmap(IsForwarder);
			if (Index < 0) return;
			NoLocation.RemoveAt(Index);

			// Unless KeyMaker is true, a removal clears FireMethod so the next read calls
			// AssignAliases.
			if (!KeyMaker)
			{
				FireMethod = false;
			}
		}

        private readonly List<Conference> NoLocation = new List<Conference>();
        /// <summary>
        /// Starts true; cleared by adds without Numerator and by removals without KeyMaker.
        /// </summary>
        private bool FireMethod = true;
	}
}
