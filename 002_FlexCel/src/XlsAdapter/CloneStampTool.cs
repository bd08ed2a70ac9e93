/*
 * Keeps non-overlapping T ranges in a list sorted by start, with LastValue as the first index and
 * IndexerName as the last, bounded by the limit given to the constructor. Lookups binary-search
 * the list, and edits split, trim, shift or merge neighbouring ranges to keep that order.
 * EditableRoot decides whether two touching ranges are joined.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class CloneStampTool<T> where T : IsAjaxRequest, new()
	{
		List<T> IsFatalEnabled;
		int Unprivileged;

		public CloneStampTool(int SupportsMeta)
		{
			Unprivileged = SupportsMeta;
			IsFatalEnabled = new List<T>();
		}

		/// <summary>
		/// Binary search on range starts: returns the index of the exact match, or -(insertion
		/// point + 1) when no range starts at the value.
		/// </summary>
		int AsInterfaces(int NumberUpdated)
		{
			int NumberSkipped = 0;
			int Last = IsFatalEnabled.Count - 1;

			while (NumberSkipped <= Last)
			{
				int Middle = (NumberSkipped + Last)/2;
				int currentValue = IsFatalEnabled[Middle].LastValue;
                if (currentValue < NumberUpdated)
                {
					NumberSkipped = Middle + 1;
				}
                else if (currentValue > NumberUpdated)
                {
                    Last = Middle - 1;
                }
				else return Middle;
			}
			return - (NumberSkipped + 1);
		}

		internal T DefineValue(int CompleteCalled, out int SerializerType)
		{
			SerializerType = 0;
			if (CompleteCalled < 0 || CompleteCalled > Unprivileged) return default(T);

			SerializerType = AsInterfaces(CompleteCalled);
			if (SerializerType >= 0) return IsFatalEnabled[SerializerType];
			// This turns -(n+1) into n - 1, the range before the insertion point. Example: with
			// starts 0, 10 and 20 and a lookup of 15, the search gives -3 and this line gives 1.
			// The range at 10 is returned only if it ends at 15 or later.
			SerializerType = ~SerializerType - 1;
			if (SerializerType >= 0 && SerializerType < IsFatalEnabled.Count && IsFatalEnabled[SerializerType].LastValue <= CompleteCalled && IsFatalEnabled[SerializerType].IndexerName >= CompleteCalled) return IsFatalEnabled[SerializerType];
			return default(T);
		}

		internal void LongMinValue(T CryptoKey)
		{
			if (CryptoKey.LastValue < 0) CryptoKey.LastValue = 0;
			if (CryptoKey.IndexerName > Unprivileged) CryptoKey.IndexerName = Unprivileged;

			int Pos;
			T predecessor = DefineValue(CryptoKey.LastValue, out Pos);
            // A range that ends just before the new start and that EditableRoot accepts becomes
            // the one to extend; the next check tries one slot back.
            if (Pos >= 0 && IsFatalEnabled[Pos].IndexerName == CryptoKey.LastValue - 1
                && IsFatalEnabled[Pos].EditableRoot(CryptoKey))
            {
                predecessor = IsFatalEnabled[Pos];
            }
            


			if (Pos >= 1 && IsFatalEnabled[Pos - 1].IndexerName == CryptoKey.LastValue - 1
				&& IsFatalEnabled[Pos - 1].EditableRoot(CryptoKey))
			{
				Pos--;
				predecessor = IsFatalEnabled[Pos];
			}
			

			// If the new range accepts the predecessor, the predecessor grows over both and stands
			// in for the new range below. Otherwise the span is cut out of the predecessor and the
			// new range goes right after Pos.
			if (CryptoKey.EditableRoot(predecessor))
			{
				predecessor.IndexerName = Math.Max(predecessor.IndexerName, CryptoKey.IndexerName);
				CryptoKey = predecessor;
			}
			else
			{
				if (predecessor != null) AddNoGCObject(predecessor, ref Pos, CryptoKey.LastValue, CryptoKey.IndexerName);

				Pos++;
				IsFatalEnabled.Insert(Pos, CryptoKey);
			}

			// Following ranges are removed when fully covered, joined when EditableRoot allows, or
			// have their start moved past the new end; the loop stops at the first range starting
			// beyond end + 1.
			int i = Pos + 1;
			while (i < IsFatalEnabled.Count)
			{
				if (IsFatalEnabled[i].IndexerName <= CryptoKey.IndexerName)
				{
					IsFatalEnabled.RemoveAt(i);
				} 
					else if (IsFatalEnabled[i].LastValue > (CryptoKey.IndexerName + 1))
				{
					break;
				} else if (IsFatalEnabled[i].EditableRoot(CryptoKey))
				{
					CryptoKey.IndexerName = IsFatalEnabled[i].IndexerName;
					IsFatalEnabled.RemoveAt(i);
					break;
				} else 
				{
					IsFatalEnabled[i].LastValue = CryptoKey.IndexerName + 1;
					if (IsFatalEnabled[i].IndexerName >= IsFatalEnabled[i].LastValue) 
					break;
					IsFatalEnabled.RemoveAt(i);
					break;
				}
			}
		}

		internal T TestOneBoolean(int CustomProperty)
		{
			int x;
			return DefineValue(CustomProperty, out x);
		}

		internal T CheckRead(int HadErrors)
		{
			return IsFatalEnabled[HadErrors];
		}

		internal void DoReplace()
		{
			IsFatalEnabled.Clear();
		}

		internal void BoxArg(int HasError, int SomeOtherValue)
		{
			// Deletes SomeOtherValue indices starting at HasError. Example: deleting 3 from 5
			// gives End 7, and a later range 10-20 becomes 7-17.
			int End = HasError + SomeOtherValue - 1;

			int Pos;
			T mustSplit = DefineValue(HasError, out Pos);
			if (mustSplit != null) AddNoGCObject(mustSplit, ref Pos, HasError, End);

			int ToDelete = 0;
			for (int i = Pos + 1; i < IsFatalEnabled.Count; i++)
			{
				if (IsFatalEnabled[i].IndexerName <= End) ToDelete++;
				else
				{
					// Ends at or past the limit minus one are not shifted, so a range reaching the
					// limit keeps reaching it; starts never drop below HasError.
					if (IsFatalEnabled[i].LastValue <= Unprivileged) IsFatalEnabled[i].LastValue -= SomeOtherValue;
					if (IsFatalEnabled[i].LastValue < HasError) IsFatalEnabled[i].LastValue = HasError;
					if (IsFatalEnabled[i].IndexerName < Unprivileged - 1) IsFatalEnabled[i].IndexerName -= SomeOtherValue;
				}
			}
            if (ToDelete > 0) IsFatalEnabled.RemoveRange(Pos + 1, ToDelete);

			// Closing the gap can make the neighbours on either side touch; they are joined when
			// EditableRoot allows.
			if (Pos >= 0 && Pos + 1 < IsFatalEnabled.Count && IsFatalEnabled[Pos].IndexerName + 1 == IsFatalEnabled[Pos + 1].LastValue
				&& IsFatalEnabled[Pos].EditableRoot(IsFatalEnabled[Pos + 1]))
			{
				IsFatalEnabled[Pos].IndexerName = IsFatalEnabled[Pos + 1].IndexerName;
				IsFatalEnabled.RemoveAt(Pos + 1);
			}

		}
		/// <summary>
		/// Inserts Effects indices at BlargMinus2. A range beginning before that point is split
		/// there, so its tail shifts with the inserted space.
		/// </summary>
		internal void GetUnmanaged(int BlargMinus2, int Effects)
		{
			int Pos;
			T range = DefineValue(BlargMinus2, out Pos);
			if (range != null)
			{
				if (range.LastValue < BlargMinus2)
				{
					T after = (T)range.TestSQLite10();
					after.LastValue = BlargMinus2;
					IsFatalEnabled.Insert(Pos + 1, after);
					range.IndexerName = BlargMinus2 - 1;
				}
				else Pos--;
			}

			// Pos-- puts a range starting exactly at the insert point into this loop, so it shifts
			// whole.
			for (int i = IsFatalEnabled.Count - 1; i > Pos; i--)
			{
				IsFatalEnabled[i].LastValue += Effects;
				IsFatalEnabled[i].IndexerName += Effects;
			}
		}


		internal int StartTag
		{
			get
			{
				return IsFatalEnabled.Count;
			}
		}

		internal void GivenCommands(CloneStampTool<T> ReportedError)
		{
			// Appends the TestSQLite10 result of each entry of the other tool in order, without
			// clearing or merging existing entries.
			for(int i = 0; i < ReportedError.StartTag; i++) IsFatalEnabled.Add((T)ReportedError.CheckRead(i).TestSQLite10());
		}

		/// <summary>
		/// Walks IsFirstPage to NotIncluded in pieces. Gaps get a value from SpaRoom14, and a null
		/// leaves them empty. Existing ranges get a TestSQLite10 result clipped to the piece. Each
		/// piece goes through Writable and then LongMinValue.
		/// </summary>
		internal void GDCTest1(int IsFirstPage, int NotIncluded, Action<T> Writable, Func<int, int, T> SpaRoom14)
		{
			int FindPos;
			T range = DefineValue(IsFirstPage, out FindPos);
			int row = IsFirstPage;
			while (row <= NotIncluded)
			{
				int to;
				T newValue;

				if (range == null)
				{
					if (FindPos + 1 < StartTag)
						to = Math.Min(IsFatalEnabled[FindPos + 1].LastValue - 1, NotIncluded);
					else
						to = NotIncluded;
					newValue = SpaRoom14(row, to);
				}
				else
				{
					to = Math.Min(range.IndexerName, NotIncluded);
					newValue = (T)range.TestSQLite10();
					newValue.LastValue = row;
					newValue.IndexerName = to;
				}

				if (newValue != null)
                {
                    Writable(newValue);

                    LongMinValue(newValue);
                    // LongMinValue may insert, remove or merge entries, so FindPos is re-synced to
                    // the last range starting at or before row.
                    if (FindPos >= IsFatalEnabled.Count) FindPos = IsFatalEnabled.Count - 1;
                    while (FindPos > 0 && IsFatalEnabled[FindPos].LastValue > row) FindPos--;
                    while (FindPos + 1 < IsFatalEnabled.Count && IsFatalEnabled[FindPos + 1].LastValue <= row) FindPos++;
				}

				row = to + 1;
				if (FindPos + 1 < IsFatalEnabled.Count && row >= IsFatalEnabled[FindPos + 1].LastValue)
				{
					FindPos++;
					range = IsFatalEnabled[FindPos];
				}
				else range = null;
			}
		}


		/// <summary>
		/// Empties WithTheSubject to ReleaseDate: the range holding the start is trimmed or split,
		/// ranges ending inside are removed, and the next range's start is pushed past the span.
		/// </summary>
		internal void Input5(int WithTheSubject, int ReleaseDate)
		{
			int NullabilityClaim;
			T range = DefineValue(WithTheSubject, out NullabilityClaim);
			if (range != null) AddNoGCObject(range, ref NullabilityClaim, WithTheSubject, ReleaseDate);

			NullabilityClaim++;
			int DelCount = 0;
			for (int i = NullabilityClaim; i < IsFatalEnabled.Count; i++)
			{
				if (IsFatalEnabled[i].IndexerName > ReleaseDate) break;
				DelCount++;
			}
			if (DelCount > 0) IsFatalEnabled.RemoveRange(NullabilityClaim, DelCount);

			if (NullabilityClaim >= IsFatalEnabled.Count) return;

			range = IsFatalEnabled[NullabilityClaim];
			if (range.LastValue < ReleaseDate + 1) range.LastValue = ReleaseDate + 1;
		}

		/// <summary>
		/// Cuts SubProp to IntoIdentifier out of the range at ToolBar. ToolBar is left at the last
		/// range ending before SubProp, or -1, which callers treat as the slot before the new data.
		/// </summary>
		private void AddNoGCObject(T InDocument, ref int ToolBar, int SubProp, int IntoIdentifier)
		{
			if (InDocument.LastValue < SubProp) //part of the new range previously not allocated.
			{
                if (InDocument.IndexerName > IntoIdentifier) //we have to split this range in two.
                {
                    T after = (T)InDocument.TestSQLite10();
                    after.LastValue = IntoIdentifier + 1;
                    IsFatalEnabled.Insert(ToolBar + 1, after);
                }
                InDocument.IndexerName = SubProp - 1;
                return;
            }
			else if (InDocument.IndexerName > IntoIdentifier) //we are inserting the same kind of range (ej: inserting rows in an allocated space in the middle of a bunch of rows).
			{
				InDocument.LastValue = IntoIdentifier + 1;
			}
			else
			{
				IsFatalEnabled.RemoveAt(ToolBar);
				
			}
			ToolBar--;
		}

		/// <summary>
		/// Moves the value at SpaRoom4 to IsEditable. The target is either cleared or given a
		/// one-index TestSQLite10 result of the source range, and then the source is cleared. A
		/// target outside the limit only clears the source.
		/// </summary>
		internal void Substitute13(int SpaRoom4, int IsEditable)
		{
			T row = TestOneBoolean(SpaRoom4);
			if (IsEditable >= 0 && IsEditable <= Unprivileged)
			{
				if (row == null) Input5(IsEditable, IsEditable);
				else
				{
					T newRow = (T)row.TestSQLite10();
					newRow.LastValue = IsEditable;
					newRow.IndexerName = IsEditable;
					LongMinValue(newRow);
				}
			}
			Input5(SpaRoom4, SpaRoom4);
		}

		/// <summary>
		/// Like Substitute13, but the source index is kept.
		/// </summary>
		internal void IsEqual(int Metrics, int LastIntent)
		{
			T row = TestOneBoolean(Metrics);
			if (LastIntent >= 0 && LastIntent <= Unprivileged)
			{
				if (row != null)
				{
					T newRow = (T)row.TestSQLite10();
					newRow.LastValue = LastIntent;
					newRow.IndexerName = LastIntent;
					LongMinValue(newRow);
				}
				else Input5(LastIntent, LastIntent);
			}
		}
	}
}
