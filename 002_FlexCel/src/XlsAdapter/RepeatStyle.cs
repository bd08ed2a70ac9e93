/*
 * Keeps a list of entries, each covering an inclusive range of positions from NextBehavior to
 * QueryClause, sorted by start and kept from overlapping within 0 to the limit given to the
 * constructor. Lookups use a binary search on the starts, then check whether the next lower
 * entry's range reaches the position. Adding an entry trims or splits the entries it overlaps and
 * joins it with a neighbour that touches it when PassesSource reports true. Other members delete
 * or insert runs of positions by shifting later entries, clear or copy single positions, and fill
 * a range piece by piece through caller-supplied delegates.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Stores a list of sprms merging them if necesary.
	/// </summary>
	internal class RepeatStyle<T> where T:CV_LineSection, new()
	{
		/// <summary>
		/// Sorted by NextBehavior; the methods here keep the ranges from overlapping.
		/// </summary>
		private List<T> InsertSql;
		/// <summary>
		/// Highest position accepted: CheckedHandler returns null above it and WithIdentity clamps
		/// ends to it.
		/// </summary>
		private int Handles;

		public RepeatStyle(int Member1)
		{
			Handles = Member1;
			InsertSql = new List<T>();
		}

		/// <summary>
		/// Binary search over the starts. It returns the index of an entry whose start equals the
		/// value, else the complement of the insertion point, because -(low+1) equals ~low. With
		/// starts 0, 5, 9 and value 7, low ends at 2 and the result is -3.
		/// </summary>
		private int CalculateSize( int ReleaseNotes)
		{
			int low = 0;
			int high = InsertSql.Count - 1;
			while (low <= high)
			{
				int index = (low + high) >> 1;
				int start = InsertSql[index].NextBehavior;
				if (start < ReleaseNotes)
					low = index + 1;
				else if (start > ReleaseNotes)
					high = index - 1;
				else
					return index;
			}

			return -(low + 1);			
		}

		/// <summary>
		/// Returns the entry whose range contains the position, or null. The out index is the found
		/// entry; when nothing starts there, it is the last entry starting below the position (-1
		/// if none), so callers can insert after it. It is 0 when the position is out of range.
		/// </summary>
		internal T CheckedHandler(int ShowSelection, out int TraceLog)
		{
			TraceLog = 0;
			if (ShowSelection < 0 || ShowSelection > Handles)
				return null;
			
			TraceLog = CalculateSize( ShowSelection);

			if (TraceLog >= 0) return InsertSql[TraceLog];
			// ~TraceLog is the insertion point, and one less is the entry starting before the
			// position. With starts 0, 5, 9 and position 7, TraceLog becomes 1.
			TraceLog = ~TraceLog - 1; //Found next lower
			if (TraceLog >=0 && TraceLog < InsertSql.Count)
			{
				if (InsertSql[TraceLog].NextBehavior <= ShowSelection && InsertSql[TraceLog].QueryClause >= ShowSelection)
					return InsertSql[TraceLog];
			}

			return null;
		}
		
		/// <summary>
		/// Adds an entry, trimming or splitting the ones it overlaps and merging it with touching
		/// neighbours when PassesSource allows, so the list stays sorted and free of overlaps.
		/// </summary>
		internal void WithIdentity(T IsFire)
		{
			if (IsFire.NextBehavior < 0) IsFire.NextBehavior = 0;
			if (IsFire.QueryClause > Handles) IsFire.QueryClause = Handles;

			int ExtraMembers;
			T Sprm1 = CheckedHandler( IsFire.NextBehavior, out ExtraMembers);
			// An entry ending right before the new start is a merge candidate when PassesSource
			// matches it; the entry before the lower neighbour is checked too.
			if (ExtraMembers >=0 && InsertSql[ExtraMembers].QueryClause == IsFire.NextBehavior - 1 && InsertSql[ExtraMembers].PassesSource(IsFire)) Sprm1 = InsertSql[ExtraMembers];
			if (ExtraMembers >=1 && InsertSql[ExtraMembers - 1].QueryClause == IsFire.NextBehavior - 1 && InsertSql[ExtraMembers - 1].PassesSource(IsFire))
			{
				ExtraMembers--;
				Sprm1 = InsertSql[ExtraMembers];
			}

			if (IsFire.PassesSource(Sprm1))
			{
				// Merged: the existing entry is extended and then treated as the new one, so the
				// loop below trims the following entries against it.
				Sprm1.QueryClause = Math.Max(Sprm1.QueryClause, IsFire.QueryClause);
				IsFire = Sprm1;
			}
			else
			{
				

				if (Sprm1 != null)
				{
					// InOrder may move ExtraMembers back by one, so the increment below inserts
					// right after whatever is left before the new start.
					InOrder( Sprm1, ref ExtraMembers, IsFire.NextBehavior, IsFire.QueryClause); //if there are elements between this Sprms and the next, make them end where the next one starts.
				}

				ExtraMembers++;
				InsertSql.Insert(ExtraMembers, IsFire);
			}

			// Entries after the new one are removed if it fully covers them. The first one that
			// overlaps or touches its end is either merged into it or has its start moved past it,
			// and is dropped if that leaves it empty. An entry starting more than one past the end
			// stops the loop.
			int Count = ExtraMembers + 1;
			while (Count < InsertSql.Count)
			{
				if (InsertSql[Count].QueryClause <= IsFire.QueryClause)
					InsertSql.RemoveAt(Count);
				else if (InsertSql[Count].NextBehavior > IsFire.QueryClause + 1)
					break;
				else
				{
					if (InsertSql[Count].PassesSource(IsFire))
					{
						IsFire.QueryClause = InsertSql[Count].QueryClause;
						InsertSql.RemoveAt(Count);
						break;
					}
					else
					{
						InsertSql[Count].NextBehavior = IsFire.QueryClause + 1;
						if (InsertSql[Count].QueryClause < InsertSql[Count].NextBehavior)
							InsertSql.RemoveAt(Count);
						break;
					}
				}
			}		
			return;
		}

		/// <summary>
		/// Same lookup as CheckedHandler, without the index.
		/// </summary>
		internal T AddCollection(int CamelCased)
		{
			int index;
			return CheckedHandler( CamelCased, out index);	
		}

		internal T BuildSpec(int DefaultCursor)
		{
			return InsertSql[DefaultCursor];
		}

		internal void TestFile()
		{
			InsertSql.Clear();
		}

		/// <summary>
		/// Deletes AppInfo positions starting at OptionalList. The covering entry is cut, entries
		/// ending inside the deleted run are removed, later ones move down by AppInfo, and their
		/// starts are clamped to OptionalList. Starts above Handles and ends at Handles-1 or above
		/// are not shifted. Afterwards the entries on both sides of the gap are joined if they
		/// touch and match.
		/// </summary>
		internal void IsSymbolFont(int OptionalList, int AppInfo)
		{
			int lastIndex = OptionalList + AppInfo - 1; //Last index, after we delete adding deleting and still having at least one element for start.

			int index;
			T section = CheckedHandler(OptionalList, out index);

			if (section != null)
				InOrder( section, ref index, OptionalList, lastIndex);


			int removeCount = 0;

			for (int i = index + 1; i< InsertSql.Count; i++)
			{
				if (InsertSql[i].QueryClause <= lastIndex) removeCount++;
				else
				{
					if (InsertSql[i].NextBehavior <= Handles) InsertSql[i].NextBehavior -= AppInfo;
					if (InsertSql[i].NextBehavior < OptionalList) InsertSql[i].NextBehavior = OptionalList;
					if (InsertSql[i].QueryClause < Handles - 1) InsertSql[i].QueryClause -= AppInfo;
				}
			}

			if (removeCount > 0) InsertSql.RemoveRange(index + 1, removeCount);

			//Move together if possible
			if (index >= 0 && index + 1 < InsertSql.Count)
			{
				if (InsertSql[index].QueryClause + 1 == InsertSql[index + 1].NextBehavior && InsertSql[index].PassesSource(InsertSql[index + 1]))
				{
					InsertSql[index].QueryClause = InsertSql[index + 1].QueryClause;
					InsertSql.RemoveAt(index + 1);								
				}
			}
		}


		/// <summary>
		/// Inserts TargetName positions at Postal. An entry that starts before Postal and covers it
		/// is split, and every entry after the split moves up by TargetName. With an entry 2..10,
		/// Postal 5 and TargetName 3, the result is 2..4 plus a copy 8..13.
		/// </summary>
		internal void IndexOfKey(int Postal, int TargetName)
		{
			int index;
			T section = CheckedHandler(Postal, out index);
			// TargetName = Offset
			if (section != null)
			{
				if (section.NextBehavior < Postal)
				{
					T copy = (T)section.EndDelete();
					copy.NextBehavior = Postal;
					InsertSql.Insert(index + 1, copy);
					section.QueryClause = Postal - 1;
				}
				else
				{
					// The entry starts exactly at Postal, so it must shift as well; stepping back
					// includes it in the loop.
					index--;
				}

			}

			for (int i = InsertSql.Count - 1; i > index; i--)
			{
				InsertSql[i].NextBehavior += TargetName;
				InsertSql[i].QueryClause += TargetName;
			}		
		}

		internal int CurrentSchemas
		{
			get { return InsertSql.Count; }
		}

		/// <summary>
		/// Appends EndDelete copies of the other list's entries; existing entries are kept.
		/// </summary>
		internal void ReplaceNumber(RepeatStyle<T> IsCData)
		{
			for (int i = 0; i < IsCData.CurrentSchemas; i++)
			{
				InsertSql.Add((T)IsCData.BuildSpec(i).EndDelete());
			}
		}


		/// <summary>
		/// Walks positions RChevronToken..Translator piece by piece. A gap up to the next entry
		/// gets an entry from Favorited, and a covered part gets an EndDelete copy clipped to the
		/// range. Each result that is not null goes through ParentNode and then WithIdentity.
		/// </summary>
		internal void PostParameter(int RChevronToken, int Translator, Action<T> ParentNode, Func<int, int, T> Favorited)
		{
			int index;
			T section = CheckedHandler(RChevronToken, out index);
			int start = RChevronToken;
			while (start <= Translator)
			{
				int end;
				T Sprm1;
				if (section == null)
				{
					if (index + 1 < CurrentSchemas) end = Math.Min(InsertSql[index + 1].NextBehavior - 1, Translator);
					else end = Translator;
					Sprm1 = Favorited(start, end);
				}
				else
				{
					end = Math.Min(section.QueryClause, Translator);
					Sprm1 = (T)section.EndDelete();
					Sprm1.NextBehavior = start;
					Sprm1.QueryClause = end;

				}

				if (Sprm1 != null)
				{
					ParentNode(Sprm1);
					WithIdentity(Sprm1);
					// WithIdentity may have merged or removed entries, so index is moved back or
					// forward to the last entry that starts at or before start.
					if (index >= InsertSql.Count) index = InsertSql.Count - 1;
					
					for (; index > 0; index--)
					{
						if (InsertSql[index].NextBehavior <= start) break;
					}
					for (; index + 1 < InsertSql.Count; index++)
					{
						if (InsertSql[index + 1].NextBehavior > start) break;
					}
					
				}

				// Moves on to the next piece: if an entry starts at or before it, that entry
				// becomes the next section, otherwise a gap follows.
				start = end + 1;
				if (index + 1 < InsertSql.Count && start >= InsertSql[index + 1].NextBehavior)
				{
					index++;
					section = InsertSql[index];
				}
				else section = null;
			}
		}


		/// <summary>
		/// Clears positions HasGet..IdConvention. The covering entry is cut, entries ending inside
		/// the range are removed, and the next entry is made to start after IdConvention.
		/// </summary>
		internal void Absolute(int HasGet, int IdConvention)
		{

			int index;
			T section = CheckedHandler(HasGet, out index);

			if (section != null)
				InOrder( section, ref index, HasGet, IdConvention);

			index++;

			int Count = 0;
			for (int i = index; i < InsertSql.Count; i++)
			{
				if (InsertSql[i].QueryClause > IdConvention) break;
				Count++;
			}

			if (Count > 0)
				InsertSql.RemoveRange(index, Count);

			if (index >= InsertSql.Count) return;

			section = InsertSql[index];

			if (section.NextBehavior < IdConvention + 1)
				section.NextBehavior = IdConvention + 1;
		}


		/// <summary>
		/// Makes room in an existing entry for BackgroundFill..LinkedId. If the entry starts before
		/// the range, it keeps its head and a copy keeps any tail past LinkedId, with ExtraMembers
		/// still pointing at the head. Otherwise its start moves past LinkedId, or it is removed,
		/// and ExtraMembers drops by one. Example: entry 2..10 with range 5..7 gives 2..4 and
		/// 8..10.
		/// </summary>
		private void InOrder(T TimeToLive, ref int ExtraMembers, int BackgroundFill, int LinkedId)
		{
			if (TimeToLive.NextBehavior < BackgroundFill) 
			{ //If there is a gap, start next Sprm at the end of the newly inserted one.
				if (TimeToLive.QueryClause > LinkedId)
				{
					T Sprm2 = (T)TimeToLive.EndDelete();
					Sprm2.NextBehavior = LinkedId + 1;
					InsertSql.Insert(ExtraMembers + 1, Sprm2);
				}
				TimeToLive.QueryClause = BackgroundFill - 1;
				return;
			}

			//remove the old Sprm or make it continue where the new one ends if there is an end.
			if (TimeToLive.QueryClause > LinkedId)
				TimeToLive.NextBehavior = LinkedId + 1;				
			else 
				InsertSql.RemoveAt(ExtraMembers);
			
			ExtraMembers--;
		}

		/// <summary>
		/// Moves the value at Inputs to AString. The entry covering Inputs is copied onto that
		/// single position, or the position is cleared if no entry covers it; Inputs is then
		/// cleared.
		/// </summary>
		internal void AsyncStep(int Inputs, int AString)
		{
			T Sprm1 = AddCollection(Inputs);
			if (AString >= 0 && AString <= Handles)
			{
				if (Sprm1 == null)
				{
					Absolute(AString, AString);
				}
				else
				{
					T Sprm2 = (T)Sprm1.EndDelete();
					Sprm2.NextBehavior = AString;
					Sprm2.QueryClause = AString;
					WithIdentity(Sprm2);
				}
			}
			Absolute(Inputs, Inputs);
		}

		/// <summary>
		/// Copies the value at IntoIdentifier onto position ContentVisible in the same way, leaving
		/// the source untouched.
		/// </summary>
		internal void GetUsing(int IntoIdentifier, int ContentVisible)
		{
			T Sprm1 = AddCollection(IntoIdentifier);
			if (ContentVisible >=0 && ContentVisible <= Handles)
			{
				if (Sprm1 != null)
				{
					T Sprm2 = (T)Sprm1.EndDelete();
					Sprm2.NextBehavior = ContentVisible;
					Sprm2.QueryClause = ContentVisible;
					WithIdentity(Sprm2);
				}
				else
				{
					Absolute(ContentVisible, ContentVisible);
				}
			}
		}
	}
}
