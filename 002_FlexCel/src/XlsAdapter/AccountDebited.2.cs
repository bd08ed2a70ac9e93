/*
 * Keeps T ranges, each covering positions Alterations through CShort inside 0..TypeofGenList. The
 * mutators keep the list sorted by start and without overlaps. Lookups binary-search the starts,
 * then check whether the preceding range reaches the position. TryParse stores a range over
 * whatever it overlaps and joins neighbours that VerifyFormat accepts. ConstantName and MatchLdloc
 * delete or insert positions and shift the later ranges; DeleteMin and DecodeHex clear a span
 * without shifting. Split-off pieces are FindName clones.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	//Inherits it on a generic class to avoid all boxing and improve performance.
	internal class AccountDebited<T> where T: MultiFn, new()
	{
		/// <summary>
		/// Sorted by Alterations; positions that fall between ranges have no entry.
		/// </summary>
		private List<T> Factories;
		/// <summary>
		/// Highest valid position: stored ranges are clamped to it, and lookups above it return
		/// default.
		/// </summary>
		private int TypeofGenList;

		public AccountDebited(int HasChildren)
		{
			TypeofGenList = HasChildren;
			Factories = new List<T>();
		}

		/// <summary>
		/// Binary search on range starts: returns the index of the range starting exactly at
		/// Compilation, otherwise ~insertionPoint, which is negative.
		/// </summary>
		private int FullDelegate(int Compilation)
		{
			int l = 0;
			int u = Factories.Count - 1;

			while (l <= u)
			{
				int i = (l + u) / 2;
				int c = Factories[i].Alterations;
				if (c < Compilation)
					l = i + 1;
				else if (c > Compilation)
					u = i - 1;
				else
					return i;
			}
			return -(l + 1);  // not found
		}


		/// <summary>
		/// IssueMarker receives the index of the covering range, or else of the last range starting
		/// before the key (-1 if none). Example: ranges 0..4 and 10..20, key 12: the search returns
		/// ~2, IssueMarker becomes 1, and 10..20 covers 12. Key 7 gives IssueMarker 0 and default,
		/// because 0..4 ends at 4.
		/// </summary>
		internal T WriteItems(int IntoKeyword, out int IssueMarker)
		{
			IssueMarker = 0;
			if (IntoKeyword < 0 || IntoKeyword > TypeofGenList) return default(T);
			IssueMarker = FullDelegate(IntoKeyword);
			if (IssueMarker >= 0) return Factories[IssueMarker];
			// ~x - 1 turns the insertion point into the index of the preceding range.
			IssueMarker = ~IssueMarker - 1;
			if (IssueMarker >= 0 && IssueMarker < Factories.Count && Factories[IssueMarker].Alterations <= IntoKeyword && Factories[IssueMarker].CShort >= IntoKeyword) return Factories[IssueMarker]; 
			return default(T);
		}

		internal void TryParse(T ModuleName)
		{
			if (ModuleName.Alterations < 0) ModuleName.Alterations = 0;
			if (ModuleName.CShort > TypeofGenList) ModuleName.CShort = TypeofGenList;
			int i;
			T prior = WriteItems(ModuleName.Alterations, out i);
			// An equal-format range ending right before the new start is preferred, so touching
			// equal ranges become one.
			if (i >= 0 && Factories[i].CShort == ModuleName.Alterations - 1 && Factories[i].VerifyFormat(ModuleName)) prior = Factories[i];
			if (i >= 1 && Factories[i - 1].CShort == ModuleName.Alterations - 1 && Factories[i - 1].VerifyFormat(ModuleName)) //Joined 2 fmts.
			{
				i = i - 1; prior = Factories[i];
			}

			// Equal format: the existing range grows instead of a new one being inserted, and it
			// becomes the range merged forward below.
			if (ModuleName.VerifyFormat(prior))
			{
				prior.CShort = Math.Max(prior.CShort, ModuleName.CShort);
				ModuleName = prior;
			}
			else
			{
				// DecodeHex frees the new span inside prior and adjusts i so that i + 1 is the
				// insert slot.
				if (prior != null) //resize prev
					DecodeHex(prior, ref i, ModuleName.Alterations, ModuleName.CShort);

				i++;
				Factories.Insert(i, ModuleName); 
			}

			// Later ranges: those fully covered are dropped. The first one that overlaps or
			// touches is joined if equal; otherwise its start moves past the new end, and it is
			// removed if that leaves it empty.
			int k = i + 1;
			while (k < Factories.Count)
			{
				if (Factories[k].CShort <= ModuleName.CShort) //is completly covered
					Factories.RemoveAt(k); 
				else if (Factories[k].Alterations <= ModuleName.CShort + 1) //can be merged
				{
					if (Factories[k].VerifyFormat(ModuleName))
					{
						ModuleName.CShort = Factories[k].CShort;
						Factories.RemoveAt(k);
						break;
					}
					else
					{
						Factories[k].Alterations = ModuleName.CShort + 1;
						if (Factories[k].CShort < Factories[k].Alterations) Factories.RemoveAt(k);
						break;
					}
				}
				else break;
			}
		}

		internal T TestRedInfo(int BlogDate)
		{
			int i;
			return WriteItems(BlogDate, out i);
		}

		internal T GetLoggerFor(int IsIterator)
		{
			return Factories[IsIterator];
		}

		internal void WriteFlags()
		{
			Factories.Clear();
		}


		/// <summary>
		/// Deletes FamilyName positions from IdMemberMap on and shifts later ranges down. Example:
		/// 0..9 and 20..30, delete 5 at 3: 0..9 splits into 0..2 and a clone 8..9, which shifts to
		/// 3..4, and 20..30 becomes 15..25.
		/// </summary>
		internal void ConstantName(int IdMemberMap, int FamilyName)
		{
			int LastInRange = IdMemberMap + FamilyName - 1;
			int i;
			T prior = WriteItems(IdMemberMap, out i);
			if (prior != null) DecodeHex(prior, ref i, IdMemberMap, LastInRange);
			int ers = 0;
			for (int k = i + 1; k < Factories.Count; k++)
			{
				if (Factories[k].CShort <= LastInRange) //is completly covered
				{
					ers++; continue;
				}

				if (Factories[k].Alterations <= TypeofGenList)
					Factories[k].Alterations -= FamilyName;

				if (Factories[k].Alterations < IdMemberMap) 
					Factories[k].Alterations = IdMemberMap;

				// Ends at TypeofGenList - 1 or above are not shifted, so ranges open to the top
				// stay open.
				if (Factories[k].CShort < TypeofGenList - 1)
					Factories[k].CShort -= FamilyName;
			}
			if (ers > 0) Factories.RemoveRange(i + 1, ers);

			// The ranges on both sides of the deleted span may now touch; they are joined if their
			// formats match.
			if (i >= 0 && i + 1 < Factories.Count && Factories[i].CShort + 1 == Factories[i + 1].Alterations && Factories[i].VerifyFormat(Factories[i + 1]))
			{
				Factories[i].CShort = Factories[i + 1].CShort;
				Factories.RemoveAt(i + 1);
			}
		}

		/// <summary>
		/// Inserts LastChild positions at ActiveElements. A range spanning that point is split so
		/// its tail moves. Example: 5..9 with 3 inserted at 7 gives 5..6 and 10..12.
		/// </summary>
		internal void MatchLdloc(int ActiveElements, int LastChild)
		{
			int i;
			T prior = WriteItems(ActiveElements, out i);
			if (prior != null)
			{
				if (prior.Alterations < ActiveElements)
				{
					T after = (T)prior.FindName();
					after.Alterations = ActiveElements;
					Factories.Insert(i + 1, after);
					prior.CShort = ActiveElements - 1;
				}
				else 
					i--;
			}
			// If the covering range starts exactly at ActiveElements, i was lowered so that range
			// shifts as well.
			for (int k = Factories.Count - 1; k > i; k--)
			{
				Factories[k].Alterations += LastChild;
				Factories[k].CShort += LastChild;
			}
		}

		internal int AssignToken
		{
			get {return Factories.Count;}
		}

		internal void GetOSThreadId(AccountDebited<T> Printer)
		{
			for (int i = 0; i < Printer.AssignToken; i++)
				Factories.Add((T)Printer.GetLoggerFor(i).FindName());
		}

		/// <summary>
		/// Applies SequenceID over CaseLabels..SeatInfo one piece at a time. Stored ranges are
		/// cloned and clipped; gaps get a range from Certificate, where a null result leaves the
		/// gap empty. Each piece is stored through TryParse. Example: range 3..5 over 0..8 gives
		/// 0..2 from Certificate, a clone 3..5, then 6..8.
		/// </summary>
		internal void ParseTopLevel(int CaseLabels, int SeatInfo, Action<T> SequenceID, Func<int, int, T> Certificate)
		{
			int i;
			T slot = WriteItems(CaseLabels, out i);
			for (int k = CaseLabels; k <= SeatInfo; )
			{
				int low, high;
				T range;
				if (slot == null)
				{
					if (i + 1 < AssignToken) high = Math.Min(Factories[i + 1].Alterations - 1, SeatInfo);
					else high = SeatInfo;
					range = Certificate(k, high);
				}
				else
				{
					high = Math.Min(slot.CShort, SeatInfo);
					range = (T)slot.FindName();
					range.Alterations = k;
					range.CShort = high;
				}
				if (range != null) 
				{
					SequenceID(range);
					TryParse(range);
					// TryParse can insert, merge or remove entries, so i is re-located to the last
					// range starting at or before k.
					if (i >= Factories.Count) i = Factories.Count - 1;
					while (i > 0 && Factories[i].Alterations > k) i--;
					while (i + 1 < Factories.Count && Factories[i + 1].Alterations <= k) i++;
				}
				k = high + 1;
				// The next stored range is used only if it starts exactly at k; otherwise the next
				// piece is a gap.
				if (i + 1 >= Factories.Count || k < Factories[i + 1].Alterations) slot = null;
				else
				{
					i++;
					slot = Factories[i];
				}
			}
		}

		/// <summary>
		/// Clears IndentString..LeafChildren without shifting: it trims the range at the start,
		/// removes ranges ending inside, then moves the next start past LeafChildren.
		/// </summary>
		internal void DeleteMin(int IndentString, int LeafChildren)
		{
			int i;
			T slot = WriteItems(IndentString, out i);
			if (slot != null) DecodeHex(slot, ref i, IndentString, LeafChildren);
			i++;
			int count = 0;
			for (int k = i; k < Factories.Count; k++)
			{
				if (Factories[k].CShort > LeafChildren) break;
				count++;
			}
			if (count > 0) Factories.RemoveRange(i, count);
			if (i >= Factories.Count) return;
			slot = Factories[i];
			if (slot.Alterations < LeafChildren + 1) slot.Alterations = LeafChildren + 1;
		}

		/// <summary>
		/// Removes Int64Value..IgnoredIfNull from the range at OpenDocuments. A range starting
		/// earlier keeps its head, and a clone takes any tail. Otherwise the range loses its head
		/// or is removed, and OpenDocuments is decremented. Either way, OpenDocuments + 1 then
		/// indexes the first range after the span.
		/// </summary>
		private void DecodeHex(T SubProperty2, ref int OpenDocuments, int Int64Value, int IgnoredIfNull)
		{
			if (SubProperty2.Alterations < Int64Value)
			{
				if (SubProperty2.CShort > IgnoredIfNull)
				{
					T f = (T)SubProperty2.FindName();
					f.Alterations = IgnoredIfNull + 1;
					Factories.Insert(OpenDocuments + 1, f);
				}
				SubProperty2.CShort = Int64Value - 1;
			}
			else
			{
				if (SubProperty2.CShort > IgnoredIfNull)
					SubProperty2.Alterations = IgnoredIfNull + 1;
				else 
					Factories.RemoveAt(OpenDocuments);
				OpenDocuments--;
			}
		}

		/// <summary>
		/// Copies the format at Typeface to the single position DirectionToken, or clears
		/// DirectionToken if Typeface has none, then clears Typeface. A target outside
		/// 0..TypeofGenList is skipped, but the source is still cleared.
		/// </summary>
		internal void Forward4(int Typeface, int DirectionToken)
		{
			T formatAtLoc = TestRedInfo(Typeface);
			if (DirectionToken >= 0 && DirectionToken <= TypeofGenList)
			{
				if (formatAtLoc == null)
					DeleteMin(DirectionToken, DirectionToken);
				else
				{
					T n = (T)formatAtLoc.FindName();
					n.Alterations = DirectionToken;
					n.CShort = DirectionToken;
					TryParse(n);
				}
			}
			DeleteMin(Typeface, Typeface);
		}

		internal void EmitDispose(int NameChanged, int OAuthConsumers)
		{
			//Insert without remapping boundaries
			if (OAuthConsumers < 0 || OAuthConsumers > TypeofGenList) return;

			// Same copy as Forward4, but the source position is left untouched.
			T formatAtLoc = TestRedInfo(NameChanged);
			if (formatAtLoc == null) 
				DeleteMin(OAuthConsumers, OAuthConsumers);
			else
			{
				T n = (T)formatAtLoc.FindName();
				n.Alterations = OAuthConsumers;
				n.CShort = OAuthConsumers;
				TryParse(n);
			}
		}
	}
}
