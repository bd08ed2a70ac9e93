using System;
using System.Collections.Generic;
namespace FlexCel.XlsAdapter
{
	internal class SubDestination<T> where T : TreeSet, new()
	{
		private  List<T> REFTYPE;
		private  int TotalMemory;

		public SubDestination(int LinkedId)
		{
			TotalMemory = LinkedId;
			REFTYPE = new List<T>();
		}

		/// <summary>
		/// Returns the match index, or the complement of the insertion point. For starts 0, 5, 10
		/// and key 7, Low ends at 2 and the result is ~2, which is -3.
		/// </summary>
		private int SchemaChanged(int Coolness)
		{
			int Low = 0;
			int High = REFTYPE.Count - 1;
			while (Low <= High)
			{
				int Middle = (Low + High)/2;
				int MiddleVal = REFTYPE[Middle].ActiveApiKeys;

				if (MiddleVal < Coolness)
				{
					Low = Middle + 1;
				}
				else if (MiddleVal > Coolness)
				{
					High = Middle - 1; 
				}
				else
				{
					return Middle; // value found
				}
			}
			return ~Low;  // value not found
		}


		/// <summary>
		/// When no run starts at EventId, SpecialVersion becomes the index of the last run starting
		/// before it (-1 if none); for -3 that is index 1, which is returned only if that run ends
		/// at 7 or later. Out-of-range ids give default and index 0.
		/// </summary>
		internal T FindOneById(int EventId, out int SpecialVersion)
		{
			SpecialVersion = 0;
			if (EventId < 0 || EventId > TotalMemory) return default(T);
			SpecialVersion = SchemaChanged(EventId);

			if (SpecialVersion >= 0) return REFTYPE[SpecialVersion];

			SpecialVersion = ~SpecialVersion - 1;
			if (SpecialVersion >= 0 && SpecialVersion < REFTYPE.Count && REFTYPE[SpecialVersion].ActiveApiKeys <= EventId && REFTYPE[SpecialVersion].ANSIBStr >= EventId) return REFTYPE[SpecialVersion];
			return default(T);
		}

		internal void ReadMeta(T HasMethods)
		{
			if (HasMethods.ActiveApiKeys < 0) HasMethods.ActiveApiKeys = 0;
			if (HasMethods.ANSIBStr > TotalMemory) HasMethods.ANSIBStr = TotalMemory;

			int idx;
			T Hit = FindOneById(HasMethods.ActiveApiKeys, out idx);

			// A run ending just before the new start can be joined even though it does not contain
			// that start.
			if (idx >= 0 && REFTYPE[idx].ANSIBStr == HasMethods.ActiveApiKeys - 1) //hasMethods starts where intersecting should end.
				if (REFTYPE[idx].ToDoubleWorks(HasMethods))
					Hit = REFTYPE[idx];

			// If a run starts exactly at the new start, a joinable run ending just before it takes
			// precedence.
			if (idx >= 1 && REFTYPE[idx - 1].ANSIBStr == HasMethods.ActiveApiKeys - 1) //hasMethods starts where intersecting should end.
				if (REFTYPE[idx - 1].ToDoubleWorks(HasMethods))
				{
					idx--;
					Hit = REFTYPE[idx];
				}

			if (HasMethods.ToDoubleWorks(Hit))
			{
				Hit.ANSIBStr = Math.Max(Hit.ANSIBStr, HasMethods.ANSIBStr);
				HasMethods = Hit;
			}
			else
			{
				// PutPage cuts the overlap out of Hit and leaves idx just before the insertion
				// point.
				if (Hit != null)
				{
					PutPage(Hit, ref idx, HasMethods.ActiveApiKeys, HasMethods.ANSIBStr);
				}
				idx++;
				REFTYPE.Insert(idx, HasMethods);
			}

			//Triger union for t==hit or t==HasMethods
			int i = idx + 1;
			// Later runs that end inside the new one are dropped, a touching or overlapping one is
			// absorbed if joinable or else trimmed to start after the new end, and a run starting
			// past end + 1 stops the scan.
			while (i < REFTYPE.Count)
			{
				if (REFTYPE[i].ANSIBStr <= HasMethods.ANSIBStr) REFTYPE.RemoveAt(i); //Remove it, because it is inserted.
				else if (REFTYPE[i].ActiveApiKeys > HasMethods.ANSIBStr + 1) break;// t.firstRow > hasMethods.LastRow + 1. We found no union.
				else
				{
					if (REFTYPE[i].ToDoubleWorks(HasMethods))
					{
						HasMethods.ANSIBStr = REFTYPE[i].ANSIBStr; //Absorb row.
						REFTYPE.RemoveAt(i);
						return;
					}
					else
					{
						REFTYPE[i].ActiveApiKeys = HasMethods.ANSIBStr + 1; //there is intersection,but not in the unionable range.
						if (REFTYPE[i].ANSIBStr >= REFTYPE[i].ActiveApiKeys) break;
						REFTYPE.RemoveAt(i);
						return;
					}
				}
			}
		}

		internal T WaitForExit(int Statements)
		{
			int idx;
			return FindOneById(Statements, out idx);
		}

		internal T EvaluateParams(int MouseSelection)
		{
			return REFTYPE[MouseSelection];
		}

		internal void ConvertToAst()
		{
			REFTYPE.Clear();
		}

		/// <summary>
		/// Deletes MinVersion positions at SortFly and shifts later runs back, clamping their start
		/// to SortFly: deleting 3 at 10 turns 11..30 into 10..27 and 15..20 into 12..17.
		/// </summary>
		internal void Reparse(int SortFly, int MinVersion)
		{
			int lastRow = SortFly + MinVersion - 1;
			int idx;
			T intersecting = FindOneById(SortFly, out idx);
			if (intersecting != null) PutPage(intersecting, ref idx, SortFly, lastRow);

			//t is totally contained
			int todelete = 0;
			int start = idx + 1;
			for (int i = start; i < REFTYPE.Count; i++)
			{
				if (REFTYPE[i].ANSIBStr <= lastRow) todelete++;
				else
				{
					// Starts above TotalMemory and ends at TotalMemory - 1 or more are not
					// shifted.
					if (REFTYPE[i].ActiveApiKeys <= TotalMemory) REFTYPE[i].ActiveApiKeys = REFTYPE[i].ActiveApiKeys - MinVersion;
					if (REFTYPE[i].ActiveApiKeys < SortFly) REFTYPE[i].ActiveApiKeys = SortFly;
					if (REFTYPE[i].ANSIBStr < TotalMemory - 1) REFTYPE[i].ANSIBStr = REFTYPE[i].ANSIBStr - MinVersion;
				}
			}
			if (todelete > 0) REFTYPE.RemoveRange(idx + 1, todelete);

			if (idx >= 0 && idx + 1 < REFTYPE.Count && (REFTYPE[idx].ANSIBStr + 1) == REFTYPE[idx + 1].ActiveApiKeys)
			{
				if (REFTYPE[idx].ToDoubleWorks(REFTYPE[idx + 1]))
				{
					REFTYPE[idx].ANSIBStr = REFTYPE[idx + 1].ANSIBStr;
					REFTYPE.RemoveAt(idx + 1);
				}
			}
		}

		/// <summary>
		/// Inserts Flushes positions at PrivateData: for a run 5..10 with 3 inserted at 8, the run
		/// keeps 5..7, and its GetTags piece starting at 8 moves to start at 11, along with every
		/// later run.
		/// </summary>
		internal void PerformLeft(int PrivateData, int Flushes)
		{
			int idx;
			T ShortenHit = FindOneById(PrivateData, out idx);
			if (ShortenHit != null)
			{
				// A run starting exactly at PrivateData is not split; idx steps back so the loop
				// shifts that run whole.
				if (ShortenHit.ActiveApiKeys < PrivateData)
				{
					T Insr = (T)ShortenHit.GetTags();
					Insr.ActiveApiKeys = PrivateData;
					REFTYPE.Insert(idx + 1, Insr);
					ShortenHit.ANSIBStr = PrivateData - 1;
				}
				else idx--;
			}

			for (int i = REFTYPE.Count - 1; i > idx; i--)
			{
				REFTYPE[i].ActiveApiKeys += Flushes;
				REFTYPE[i].ANSIBStr += Flushes;
			}
		}

		internal int IsFatalEnabled
		{
			get { return REFTYPE.Count; }
		}

		internal void ModifyStack(SubDestination<T> AcceptEncoding)
		{
			for (int i = 0; i < AcceptEncoding.IsFatalEnabled; i++)
			{
				REFTYPE.Add((T)AcceptEncoding.EvaluateParams(i).GetTags());
			}
		}

		/// <summary>
		/// Walks CurrentContext..RelatedSymbols in segments: gaps get an item from UrlPrefix,
		/// covered parts get a GetTags piece clipped to the segment, and each non-null item goes
		/// through Int64Property and then ReadMeta. Over 1..6 with one run 3..4, the segments are
		/// 1..2, 3..4 and 5..6.
		/// </summary>
		internal void MyHandler(int CurrentContext, int RelatedSymbols, Action<T> Int64Property, Func<int, int, T> UrlPrefix)
		{
			int idx;
			T hit = FindOneById(CurrentContext, out idx);
			int start = CurrentContext;
			while (start <= RelatedSymbols)
			{

				int nendRow;
				T item;
				if (hit == null)
				{
					if (idx + 1 < IsFatalEnabled)
						nendRow = Math.Min(REFTYPE[idx + 1].ActiveApiKeys - 1, RelatedSymbols);
					else
						nendRow = RelatedSymbols;

					item = UrlPrefix(start, nendRow);
				}
				else
				{
					nendRow = Math.Min(hit.ANSIBStr, RelatedSymbols);
					item = (T)hit.GetTags();
					item.ActiveApiKeys = start;
					item.ANSIBStr = nendRow;
				}

				if (item != null)
				{
					Int64Property(item);

					// ReadMeta may join, split or remove runs, so idx is realigned to the last run
					// starting at or before start.
					ReadMeta(item);
					if (idx >= REFTYPE.Count) idx = REFTYPE.Count - 1;
					while (idx > 0 && REFTYPE[idx].ActiveApiKeys > start) idx--;
					while (idx + 1 < REFTYPE.Count && REFTYPE[idx + 1].ActiveApiKeys <= start) idx++;
				}

				start = nendRow + 1;
				if (idx + 1 >= REFTYPE.Count || start < REFTYPE[idx + 1].ActiveApiKeys)
				{
					hit = null;
				}
				else
				{
					idx++;
					hit = REFTYPE[idx];
				}
			}
		}

		/// <summary>
		/// Clears WMajority..IsPrimary: clearing 5..8 over runs 3..6, 7..7 and 8..12 leaves 3..4
		/// and 9..12.
		/// </summary>
		internal void TestGrayscale(int WMajority, int IsPrimary)
		{
			int idx;
			T Hit = FindOneById(WMajority, out idx);
			if (Hit != null) PutPage(Hit, ref idx, WMajority, IsPrimary);

			idx++;
			int todelete = 0;
			for (int i = idx; i < REFTYPE.Count; i++)
			{
				if (REFTYPE[i].ANSIBStr > IsPrimary) break;
				todelete++;
			}

			if (todelete > 0) REFTYPE.RemoveRange(idx, todelete);


			if (idx >= REFTYPE.Count) return;
			Hit = REFTYPE[idx];
			if (Hit.ActiveApiKeys < IsPrimary + 1) Hit.ActiveApiKeys = IsPrimary + 1;
		}


		/// <summary>
		/// Cuts SortDirection..SomeDate out of the run at HookFormSubmit. A run that starts earlier
		/// keeps its left part, plus a GetTags piece from SomeDate + 1 inserted after it if it
		/// reaches past SomeDate; otherwise the run is trimmed or removed, and the index steps
		/// back.
		/// </summary>
		private void PutPage(T ButtonText, ref int HookFormSubmit, int SortDirection, int SomeDate)
		{

			//Parcial subtraction.
			//OT: Other type; NT: New type.
			if (ButtonText.ActiveApiKeys < SortDirection)
			{
				if (ButtonText.ANSIBStr > SomeDate)
				{
					T NTBefore = (T)ButtonText.GetTags();
					NTBefore.ActiveApiKeys = SomeDate + 1;
					REFTYPE.Insert(HookFormSubmit + 1, NTBefore);
				}
				ButtonText.ANSIBStr = SortDirection - 1;
			}
			else
			{
				if (ButtonText.ANSIBStr > SomeDate)
					ButtonText.ActiveApiKeys = SomeDate + 1;
				else
					REFTYPE.RemoveAt(HookFormSubmit);

				HookFormSubmit--;
			}
		}

		/// <summary>
		/// Moves position ParameterCount to RunTicks by copying through GetTags or by clearing,
		/// then clears the source last, so equal positions end up empty.
		/// </summary>
		internal void TestOneSecond(int ParameterCount, int RunTicks)
		{
			T Hit = WaitForExit(ParameterCount);
			
			if (RunTicks >= 0 && RunTicks <= TotalMemory)
			{
				if(Hit == null)
				{
					TestGrayscale(RunTicks, RunTicks);
				}
				else
				{
					T NewT = (T)Hit.GetTags();
					NewT.ActiveApiKeys = RunTicks;
					NewT.ANSIBStr = RunTicks;
					ReadMeta(NewT);
				}
			}
			TestGrayscale(ParameterCount, ParameterCount);
		}

		/// <summary>
		/// Same as TestOneSecond, but the source is not cleared.
		/// </summary>
		internal void OnSwitchMode(int EventName, int UserFlags)
		{
			T Hit = WaitForExit(EventName);
			if(UserFlags >= 0 && UserFlags <= TotalMemory)
			{
				if (Hit != null)
				{
					T NewT = (T)Hit.GetTags();
					NewT.ActiveApiKeys = UserFlags;
					NewT.ANSIBStr = UserFlags;
					ReadMeta(NewT);
					return;
				}
				TestGrayscale(UserFlags, UserFlags);
			}
		}
	}
}
