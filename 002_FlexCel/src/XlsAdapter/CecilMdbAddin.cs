/*
 * Keeps a list of non-overlapping T ranges sorted by start, each covering positions
 * MemberMaps..ChildModels inclusive, within 0..SampleCount. Lookup is a binary search that also
 * yields the predecessor index, and the editing methods use that index as their anchor. CheckNode
 * stores a range, cutting or absorbing neighbours and joining adjacent ones that FinalizeType
 * accepts. AddIfNotNull clears a span, GetRanges and UpdateFiles delete or insert positions and
 * shift later ranges, and ApplyOpacity and MoveToBlob move or copy one position. TestBoolean is
 * the shared helper that cuts a span out of one range.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class CecilMdbAddin<T> where T: GoodDest, new()
	{

		#region Private Variables
		private List<T> NewSegments;
		private int SampleCount;
		#endregion

		#region Constructors
		public CecilMdbAddin(int Relations)
		{
			SampleCount = Relations;
			NewSegments = new List<T>();
		}


		/// <summary>
		/// Binary search on starts; a miss returns -(insertion point + 1), so a miss is never
		/// confused with index 0.
		/// </summary>
		private int Complete1(int UselessOption2)
		{
			int Min = 0;
			int Max = NewSegments.Count - 1;

			while (Min <= Max)
			{
				int i = (Min + Max) / 2;
				int u = NewSegments[i].MemberMaps;

				if (u < UselessOption2)
				{
					Min = i + 1;
				}
				else if (u > UselessOption2)
				{
					Max = i - 1;
				}
				else
				{
                    return i;
				}
			}
			return -(Min + 1);
		}
		#endregion

		#region Internal Functions
		/// <summary>
		/// Returns the range covering a position, and always leaves PropertyValue at that range or
		/// its predecessor for callers to insert after. Example with [0-4],[10-20]: looking up 12
		/// misses with -3, ~(-3)-1 gives 1, and 10..20 covers 12. Looking up 7 gives index 0, but
		/// 0..4 doesn't cover it, so the result is default and the anchor is 0.
		/// </summary>
		internal T AddToSetEach(int BadExtension, out int PropertyValue)
		{
			PropertyValue = 0;
            if (BadExtension < 0 || BadExtension > SampleCount)
			{
				return default(T);
			}

            PropertyValue = Complete1(BadExtension);
            
			if (PropertyValue >= 0)
			{
                return NewSegments[PropertyValue];
			}
            
			PropertyValue = ~PropertyValue - 1;
			if (PropertyValue >= 0 && PropertyValue < NewSegments.Count && NewSegments[PropertyValue].MemberMaps <= BadExtension && NewSegments[PropertyValue].ChildModels >= BadExtension)
			{
				return NewSegments[PropertyValue];
			}

			return default(T);
		}

        /// <summary>
        /// Stores a range after clamping it to 0..SampleCount. If the range before it ends one
        /// position earlier and FinalizeType accepts the pair, that range is grown instead.
        /// Otherwise the covering range is cut by TestBoolean and the new one is inserted after the
        /// anchor.
        /// </summary>
        internal void CheckNode(T FinallyToken)
		{
            if (FinallyToken.MemberMaps < 0) FinallyToken.MemberMaps = 0;
            if (FinallyToken.ChildModels > SampleCount) FinallyToken.ChildModels = SampleCount;
			
			int Pos;
            T Range = AddToSetEach(FinallyToken.MemberMaps, out Pos);
			//can extend last?
			if (Pos >= 0 && NewSegments[Pos].ChildModels == FinallyToken.MemberMaps - 1 && NewSegments[Pos].FinalizeType(FinallyToken))
			{
				Range = NewSegments[Pos];
			}
			//can extend first?
			if (Pos >= 1 && NewSegments[Pos-1].ChildModels == FinallyToken.MemberMaps - 1 && NewSegments[Pos-1].FinalizeType(FinallyToken))
			{
				Pos--;
				Range = NewSegments[Pos];
			}

            if (FinallyToken.FinalizeType(Range))
			{
				Range.ChildModels = Math.Max(Range.ChildModels, FinallyToken.ChildModels);
                FinallyToken = Range;
			}
			else
			{
				if (Range != null) TestBoolean(Range, ref Pos, FinallyToken.MemberMaps, FinallyToken.ChildModels);
				Pos++;
				NewSegments.Insert(Pos, FinallyToken);
			}

			//Remove atoms inside Range
			int i = Pos + 1;
			// Ranges that follow are fully swallowed and removed; a following one that overlaps or
			// touches is either absorbed or trimmed to start just past the new end.
			while(i < NewSegments.Count)
			{
				if (NewSegments[i].ChildModels <= FinallyToken.ChildModels)
				{
					NewSegments.RemoveAt(i);
				}
				else if (NewSegments[i].MemberMaps > FinallyToken.ChildModels + 1)
				{
					break;
				}
				else if (NewSegments[i].FinalizeType(FinallyToken))
				{
                    FinallyToken.ChildModels = NewSegments[i].ChildModels;
					NewSegments.RemoveAt(i);
					return;
				}
				else
				{
					NewSegments[i].MemberMaps = FinallyToken.ChildModels + 1;
					if (NewSegments[i].ChildModels >= NewSegments[i].MemberMaps)
						break;
					else
					{
						NewSegments.RemoveAt(i);
						return;
					}
				}
			}
		}


		internal T LoadModules(int WhileToken)
		{
			int Pos;
			return AddToSetEach(WhileToken, out Pos);
		}

		internal T ForUpdate(int MappedId)
		{
			return NewSegments[MappedId];
		}

		internal void DivisionByZero()
		{
			NewSegments.Clear();
		}

		/// <summary>
		/// Deletes Component1 positions from IsLast: the covering range is cut, ranges ending
		/// inside the deleted span are removed, and later ones shift left. A start or end near
		/// SampleCount is not shifted, which keeps ranges pinned to the last positions. The two
		/// ranges that meet at the cut are then joined if they touch and FinalizeType accepts them.
		/// </summary>
		internal void GetRanges(int IsLast, int Component1)
		{
			int AnchorTo = IsLast + Component1 - 1;
			int Pos;
			T Range = AddToSetEach(IsLast, out Pos);

			if (Range != null) TestBoolean(Range, ref Pos, IsLast, AnchorTo);


			int RangesAfter = 0;
			for (int i = Pos + 1; i < NewSegments.Count; i++)
			{
				if (NewSegments[i].ChildModels <= AnchorTo)
				{
					RangesAfter++;
					continue;
				}

				if (NewSegments[i].MemberMaps <= SampleCount) NewSegments[i].MemberMaps -= Component1;
				if (NewSegments[i].MemberMaps < IsLast) NewSegments[i].MemberMaps = IsLast;
				if (NewSegments[i].ChildModels < SampleCount - 1) NewSegments[i].ChildModels -= Component1;

			}

			if (RangesAfter > 0) NewSegments.RemoveRange(Pos + 1, RangesAfter);

			//Mergue if there can be another range
			if (Pos >=0 && Pos + 1 < NewSegments.Count && NewSegments[Pos].ChildModels + 1 == NewSegments[Pos + 1].MemberMaps && 
                NewSegments[Pos].FinalizeType(NewSegments[Pos + 1]))
			{
				NewSegments[Pos].ChildModels = NewSegments[Pos + 1].ChildModels;
				NewSegments.RemoveAt(Pos + 1);
			}
		}

		/// <summary>
		/// Inserts SchemaProvider positions at IsReplicaSet. Example: [5-9] with 2 inserted at 7
		/// splits into [5-6] and a FindFunction result starting at 7 that keeps end 9. Everything
		/// after the split then shifts to [9-11]. A range starting exactly at IsReplicaSet isn't
		/// split; Pos-- makes it shift whole.
		/// </summary>
		internal void UpdateFiles(int IsReplicaSet, int SchemaProvider)
		{
            int Pos;
            T Range = AddToSetEach(IsReplicaSet, out Pos);


			if (Range != null)
			{
				if (Range.MemberMaps < IsReplicaSet)
				{	
					//Inserting in the middle
					//Add after range.
					T NewRange = (T)Range.FindFunction();
					NewRange.MemberMaps = IsReplicaSet;
					NewSegments.Insert(Pos + 1, NewRange);

                    //Extend current to position before insert.
                    Range.ChildModels = IsReplicaSet - 1;
				}
				else
				{	//Inserting before start, no need to split the range.
                    Pos--;
				}

			}

			for (int i= NewSegments.Count - 1; i > Pos; i--)
			{
                NewSegments[i].MemberMaps += SchemaProvider;
                NewSegments[i].ChildModels += SchemaProvider; 
			}
		}

		internal int LockOwners
		{
			get
			{
				return NewSegments.Count;
			}
		}

		internal void AsyncNewArray(CecilMdbAddin<T> HasParams)
		{
			for (int i = 0; i < HasParams.LockOwners; i++)
			{
                NewSegments.Add((T)HasParams.ForUpdate(i).FindFunction());
            }

        }
		
		#endregion 

		#region Delegate functions
		/// <summary>
		/// Walks PreviousChar..DataUri in pieces. Gaps get a fresh T from HasUsers(f, t), skipped
		/// if it returns null. Covered parts get a FindFunction result trimmed to [f, t]. Each
		/// piece is passed to CalendarName, then stored through CheckNode.
		/// </summary>
		internal void GetRecordCount(int DataUri, int PreviousChar, Action<T> CalendarName, Func<int, int, T> HasUsers)
		{
			int Pos;
            T Range = AddToSetEach(DataUri, out Pos);
			

			int f = DataUri;
			while (f <= PreviousChar)
			{
				int t;
				T fRange;
				if (Range == null)
				{
					if (Pos + 1 < LockOwners)
					{
						t = Math.Min(NewSegments[Pos + 1].MemberMaps - 1, PreviousChar);
					}
					else
					{
						t = PreviousChar;
					}
					fRange = HasUsers(f, t);
				}
				else //reuse Row
				{
					t = Math.Min(Range.ChildModels, PreviousChar);
					
					fRange = (T)Range.FindFunction();

					fRange.MemberMaps = f;
					fRange.ChildModels = t;
				}

				if (fRange != null)
				{
					CalendarName(fRange);

					CheckNode(fRange);

					// CheckNode may insert or remove entries, so Pos is re-synced to the range
					// starting at or before f.
					if (Pos >= NewSegments.Count)
					{
						Pos = NewSegments.Count - 1;
					}

					while (Pos > 0 && NewSegments[Pos].MemberMaps > f)
					{
						Pos--;
					}

					while (Pos + 1 < NewSegments.Count && NewSegments[Pos + 1].MemberMaps <= f)
					{
						Pos++;
					}
				}

				f = t + 1;

				if (Pos + 1 < NewSegments.Count && f >= NewSegments[Pos + 1].MemberMaps)
				{
					Pos++;
					Range = NewSegments[Pos];
				}
				else
				{
					Range = null;
				}
			}


		}
		#endregion

		#region Range operations
		/// <summary>
		/// Clears ModelResult..ServiceTypes: the covering range is cut, ranges ending inside are
		/// removed, and the next one is trimmed to start at ServiceTypes + 1.
		/// </summary>
		internal void AddIfNotNull(int ModelResult, int ServiceTypes)
		{
			int Pos;
			T Range = AddToSetEach(ModelResult, out Pos);

			if (Range != null)
			{
				TestBoolean(Range, ref Pos, ModelResult, ServiceTypes);
			}

			Pos++;


			int CountToDelete = 0;
			for (int i = Pos; i < NewSegments.Count; i++)
			{
				if (NewSegments[i].ChildModels > ServiceTypes) break;

				CountToDelete++;
			}

			if (CountToDelete > 0) NewSegments.RemoveRange(Pos, CountToDelete);

			if (Pos >= NewSegments.Count) return;

			Range = NewSegments[Pos];
			if (Range.MemberMaps < ServiceTypes + 1) Range.MemberMaps = ServiceTypes + 1;
		}


		/// <summary>
		/// Cuts ByExpressions..OnFirstWrite out of one range. Example: [3-10] cut by [5-6] keeps
		/// [3-4] and inserts a FindFunction result [7-10] after it. A range starting inside the
		/// span is trimmed or removed, and NumberMoved steps back so it still names the entry
		/// before the cleared span.
		/// </summary>
		private void TestBoolean(T IsStartTag, ref int NumberMoved, int ByExpressions, int OnFirstWrite)
		{
			if (IsStartTag.MemberMaps < ByExpressions)
			{
				if (IsStartTag.ChildModels > OnFirstWrite)
				{
					T NewRange = (T)IsStartTag.FindFunction();
					NewRange.MemberMaps = OnFirstWrite + 1;
					NewSegments.Insert(NumberMoved + 1, NewRange);
				}
				IsStartTag.ChildModels = ByExpressions - 1;
			}
			else
			{
				if (IsStartTag.ChildModels > OnFirstWrite)
				{
					IsStartTag.MemberMaps = OnFirstWrite + 1;
				}
				else
				{
					NewSegments.RemoveAt(NumberMoved);
				}
				NumberMoved--;
			}
		}

		/// <summary>
		/// Moves one position: WriteTimeout receives ToolbarOrder's range, or is cleared if none;
		/// then ToolbarOrder is cleared.
		/// </summary>
		internal void ApplyOpacity(int ToolbarOrder, int WriteTimeout)
		{
			T Range = LoadModules(ToolbarOrder);

			if (WriteTimeout >= 0 && WriteTimeout <= SampleCount)
			{
				if (Range == null)
				{
					AddIfNotNull(WriteTimeout, WriteTimeout);
				}
				else
				{
					T NewRange = (T)Range.FindFunction();
					NewRange.MemberMaps = WriteTimeout;
					NewRange.ChildModels = WriteTimeout;
					CheckNode(NewRange);
				}
			}

			AddIfNotNull(ToolbarOrder, ToolbarOrder);

		}

		/// <summary>
		/// Same as ApplyOpacity but leaves the source position as it is.
		/// </summary>
		internal void MoveToBlob(int CacheDecorator, int UserHeaders)
		{
			T Range = LoadModules(CacheDecorator);
			if (UserHeaders < 0 || UserHeaders > SampleCount) return;

			if (Range != null)
			{
				T NewRange = (T)Range.FindFunction();
				NewRange.MemberMaps = UserHeaders;
				NewRange.ChildModels = UserHeaders;
				CheckNode(NewRange);
			}
			else
			{
				AddIfNotNull(UserHeaders, UserHeaders);
			}
		}
		#endregion

	}
}
