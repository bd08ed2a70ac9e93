/*
 * Keeps a sorted index of name records for fast lookup. Records are ordered by name, compared
 * ordinally and ignoring case, and then by MachineHash. GetStartLine is the binary search behind
 * every lookup. Callers keep the index in step with their own list: GetAtIndex after an insert,
 * TDivEx after a removal, and StatusMessage8 when a record's key changes. Each record carries its
 * list position in CallConvWinapi. When DefaultParser is false those positions are stale, and the
 * next position read first asks the section to refresh them through MediaDirective.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class CorDebug
	{
		/// <summary>
		/// Exact lookup on both name and MachineHash. Any miss, including the negative insertion
		/// point from the search, becomes -1.
		/// </summary>
		private int ClearContent(string IsCustom, int CatchClauses)
		{
			int indx = GetStartLine(IsCustom, CatchClauses, false);
			if (indx < 0) return -1;
			return indx;
		}

		/// <summary>
		/// True when at least one record has this name, whatever its MachineHash.
		/// </summary>
		public bool ReadChars(string VerticalOffset)
		{
			if (GetStartLine(VerticalOffset, -1, true) < 0) return false;
			return true;
		}

        /// <summary>
        /// Set to false once an insert or removal shifts list positions that the stored
        /// CallConvWinapi values no longer match. AddAfter sets it back to true after a refresh.
        /// </summary>
        private bool DefaultParser = true;

		private readonly List<TNameRecord> InvalidRange = new List<TNameRecord>();

		/// <summary>
		/// Finds the slot of this exact record. The name-only search can land on any record sharing
		/// the name. So it scans the run of equal names backward from the hit, then forward from
		/// it, stopping at the first different name. Returns -1 when the record is not in the
		/// index.
		/// </summary>
		private int SkipAndTake(TNameRecord FontSize)
		{	
			int indx = GetStartLine(FontSize.Name, -1, true);
            if (indx < 0) return -1;

            for (int i = indx - 1; i >= 0; i--)
			{
				if (!String.Equals(FontSize.Name, InvalidRange[i].Name, StringComparison.OrdinalIgnoreCase)) break;
				if (FontSize == InvalidRange[i]) return i;
			}

			for (int i = indx; i < InvalidRange.Count; i++)
			{
				if (!String.Equals(FontSize.Name, InvalidRange[i].Name, StringComparison.OrdinalIgnoreCase)) break;
				if (FontSize == InvalidRange[i]) return i;
			}

			return -1;
		}

        /// <summary>
        /// Returns the list position stored for the record matching this name and key, or -1 if
        /// there is none.
        /// </summary>
        public int ParseOptions(NancyFxSection RootNode, string SourceFiles, int CCFormat)
		{
            int indx = ClearContent(SourceFiles, CCFormat);
			if (indx < 0) return -1;
            return AddAfter(RootNode, InvalidRange[indx]);
		}

        private int AddAfter(NancyFxSection EntireSurface, TNameRecord CreationTime)
		{	
			// Positions are refreshed only when one is about to be read, so several inserts or
			// removals in a row lead to one refresh.
			if (!DefaultParser)
			{
                EntireSurface.MediaDirective();
                DefaultParser = true;
			}
			return CreationTime.CallConvWinapi;
		}

        public TNameRecord ToBool(string NotIncluded, int InnerSteps)
		{
			int indx = ClearContent(NotIncluded, InnerSteps);
			if (indx < 0) return null;
			return InvalidRange[indx];
		}

		/// <summary>
		/// True when some other record is already stored under this name with MachineHash -1.
		/// </summary>
		private bool TestOneMinute(TNameRecord RawImage, string IsNotPublic)
		{
			var Local_k = ToBool(IsNotPublic, -1);
			return (Local_k != null) && (Local_k != RawImage);        
		}

        /// <summary>
        /// Gives a record with a negative MachineHash a name that no other -1 record uses, by
        /// adding a counter prefix. For a name X that collides twice, it tries X, then ref?0_X,
        /// then ref?1_X, and keeps the first free one. The name is written only when it had to
        /// change.
        /// </summary>
        private void VariadicArgs2(TNameRecord TypeCharacter)
		{
			string Local_item = TypeCharacter.Name;

			string Local_key = Local_item;
			int cnt = 0;
			
			while (TestOneMinute(TypeCharacter, Local_key))
			{
				Local_key = "ref?" + cnt.ToString(CultureInfo.InvariantCulture) + "_" + Local_item;
				cnt++;
			}

			if (cnt > 0)
			{
				TypeCharacter.Name = Local_key;
			}
        }

        /// <summary>
        /// Re-sorts a record whose name or MachineHash changed. The record is found by identity
        /// rather than by key, because its key is already the new one. It is removed, made unique
        /// if negative-keyed, and inserted where its new key belongs.
        /// </summary>
        public void StatusMessage8(TNameRecord Stylizer)
		{	
			int ind = SkipAndTake(Stylizer);
            if (ind < 0) return;
			InvalidRange.RemoveAt(ind);

			if (Stylizer.MachineHash < 0)
			{
				VariadicArgs2(Stylizer);
			}

            SetItemSource(Stylizer);
		}

		private void SetItemSource(TNameRecord HttpsRequired)
		{
			int indx = GetStartLine(HttpsRequired.Name, HttpsRequired.MachineHash, false);
			// A miss returns the complement of the insertion point, so complementing it again
			// gives the slot that keeps the list sorted. On an exact duplicate key, the new record
			// goes before the existing one.
			if (indx < 0) indx = ~indx;

			InvalidRange.Insert(indx, HttpsRequired);
		}

        /// <summary>
        /// Calls the callback with the position of each record carrying this name, in the same
        /// backward-then-forward order as SkipAndTake. It stops at the first call that returns
        /// true.
        /// </summary>
        public void WriteNewEpoch(NancyFxSection OutStream, string AdditionalKeys, System.Func<int, bool> XapFile)
		{
			int indx = GetStartLine(AdditionalKeys, -1, true);
            if (indx < 0) return;

			for (int i = indx - 1; i >= 0; i--)
			{
				if (!String.Equals(AdditionalKeys, InvalidRange[i].Name, StringComparison.OrdinalIgnoreCase)) break;

                if (XapFile(AddAfter(OutStream, InvalidRange[i]))) return;
			}

			for (int i = indx; i < InvalidRange.Count; i++)
			{
				if (!String.Equals(AdditionalKeys, InvalidRange[i].Name, StringComparison.OrdinalIgnoreCase)) break;
                if (XapFile(AddAfter(OutStream, InvalidRange[i]))) break;
			}

		}
		/// <summary>
		/// Binary search by name; when AppVirtualPath is false, MachineHash breaks ties. Returns
		/// the matched index, or ~min when nothing matches, which is negative, so callers test for
		/// &lt; 0. Example: for names [A, C], searching B ends with min 1 and returns -2.
		/// </summary>
		private int GetStartLine(string SelectedIndex, int Questions, bool AppVirtualPath)
		{
			int min = 0;
			int max = InvalidRange.Count - 1;

			while (min <= max)
			{
				int mid = min + ((max - min) / 2);
				int comp = String.Compare(InvalidRange[mid].Name, SelectedIndex, StringComparison.OrdinalIgnoreCase);
				if (comp == 0 && !AppVirtualPath)
				{
					comp = InvalidRange[mid].MachineHash.CompareTo(Questions);
				}

				if (comp == 0)
				{
					return mid;
				}

				if (comp < 0)
				{
					min = mid + 1;
				}
				else
				{
					max = mid - 1;
				}
			}
			return ~min;
		}

        /// <summary>
        /// Registers a record just inserted in the caller's list. If it went at the end, its
        /// position is set to Count - 1 at once. Any other insert shifts later items, so all
        /// positions are marked stale.
        /// </summary>
        public void GetAtIndex(TNameRecord IsNoMangle, bool TokenIssuer)
		{
            SetItemSource(IsNoMangle);
			if (TokenIssuer) IsNoMangle.CallConvWinapi = InvalidRange.Count - 1; else DefaultParser = false;
		}

        /// <summary>
        /// Drops a record. Removing the caller's last item leaves the other positions intact, while
        /// any other removal marks them stale.
        /// </summary>
        public void TDivEx(TNameRecord ReplaceBanner, bool DialogState)
		{
			int ind = SkipAndTake(ReplaceBanner);
            if (ind < 0) return;
			InvalidRange.RemoveAt(ind);
			if (!DialogState) DefaultParser = false;			
		}
	}
}
