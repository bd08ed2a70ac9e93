/*
 * Keeps a list of non-overlapping key ranges, each a HashSetHelper running from SetterCache to
 * PasswordKey, sorted by start and kept within 0 and the bound given to the constructor.
 * RelocateSymURL finds the range holding a key, or the index of the one before it, and most edits
 * begin from that lookup. InYear adds a range, cutting into neighbours and joining adjacent ones
 * when ResizeImage accepts the pair. GetReport and TestNotEmpty delete or open keys and shift
 * later ranges, and ToInt64 blanks keys. RemoveRange, RunInsertTest and TestForeignKey build new
 * ranges and store them through InYear.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	using int_ = System.Int32;

	/// <summary>
	/// Implements a ordered (By first key) list of HashSetHelpers.
	/// </summary>
	internal class DestinationDto<T> where T : HashSetHelper, new()
	{

#region Private Members

		/// <summary>
		/// Highest key a range may reach; InYear clamps ends to it and lookups above it return
		/// null.
		/// </summary>
		int_ FirstKey;


		/// <summary>
		/// Ranges sorted by SetterCache; InYear keeps them from overlapping.
		/// </summary>
		List<T> ListOfPairs; 

		#endregion

		public DestinationDto(int_ LastKey)
		{
			FirstKey = LastKey;

			ListOfPairs = new List<T>();
		}

		/// <summary>
		/// Binary search.
		/// </summary>
		private int_ IsContributing(int_ ReflectionName)
		{
			int_ Left = 0;
			int_ Right = ListOfPairs.Count -1;
			while (Left <= Right)
			{
				int_ I = (Left + Right) / 2;
				int_ Test = ListOfPairs[I].SetterCache;
				if (Test < ReflectionName) 
				{
					Left = I + 1;
				}
				else if (Test > ReflectionName)
				{
					Right = I - 1;
				}
				else 
				{
					return I;
				}
			}
			// No match: the result is -(Left+1), which is ~Left, where Left is the index of the
			// first range starting after the key. Example: starts 0, 5 and 10 with key 7 end with
			// Left 2 and return -3.
			return -(Left + 1);
		}

		/// <summary>
		/// Returns the range holding the key, or null. TypeElements gets the match index, or else
		/// the index of the last range starting before the key (-1 if none), which callers use as
		/// the slot to insert after; it is 0 for keys outside 0..FirstKey.
		/// </summary>
		internal T RelocateSymURL(int_ ThreeSection, out int_ TypeElements)
		{
			TypeElements = 0;
			if (ThreeSection < 0 || ThreeSection > FirstKey) 
				return null; //Empty node for keys outside the range.

			TypeElements = IsContributing(ThreeSection);
			if (TypeElements >= 0) return ListOfPairs[TypeElements];

			// In the example above, ~(-3) - 1 gives 1, so the range starting at 5 is returned only
			// if its end is at least 7.
			TypeElements = ~TypeElements - 1;
			if (TypeElements >= 0 && TypeElements < ListOfPairs.Count && ListOfPairs[TypeElements].SetterCache <= ThreeSection && ListOfPairs[TypeElements].PasswordKey >= ThreeSection) return ListOfPairs[TypeElements];
			else return null;
		}

		internal void InYear(T InnerText)
		{
			// Clamp the new range to the allowed keys before searching.
			if (InnerText.SetterCache < 0) InnerText.SetterCache = 0;
			if (InnerText.PasswordKey > FirstKey) InnerText.PasswordKey = FirstKey;

			int_ Index;
			
			
			var B = RelocateSymURL(InnerText.SetterCache, out Index);
			// No range holds the start, but the one before ends at start-1 and ResizeImage accepts
			// the new range, so that neighbour becomes the merge target.
			if (Index >= 0 && ListOfPairs[Index].PasswordKey == InnerText.SetterCache - 1 && ListOfPairs[Index].ResizeImage(InnerText)) B = ListOfPairs[Index];
			
			//Check if previous Range can be merged
			if (Index >= 1 && ListOfPairs[Index - 1].PasswordKey == InnerText.SetterCache - 1 && ListOfPairs[Index - 1].ResizeImage(InnerText))
			{
				Index--;
				B = ListOfPairs[Index];
			}

			// If B can absorb the new range, only its end grows, and InnerText becomes B so the
			// clean-up below uses the merged end; B is null when no range holds or touches the
			// start.
			if (InnerText.ResizeImage(B))
			{
				B.PasswordKey = System.Math.Max(B.PasswordKey, InnerText.PasswordKey);
				InnerText = B;
			}
			else
			{
				if (B != null)
				{
					// HexToBinary cuts the overlap out of B and lowers Index when B loses its
					// front or is removed, so the increment below lands just after what remains
					// before the new range.
					HexToBinary(B, ref Index, InnerText.SetterCache, InnerText.PasswordKey);
				}
				Index++;
				ListOfPairs.Insert(Index, InnerText);
			}

			// Following ranges that end inside the new one are dropped; the first one that
			// overlaps or touches it is either joined to it or has its start moved past the new
			// end, and is dropped if that leaves it empty.
			int_ CheckIndex = Index + 1;

			while (CheckIndex < ListOfPairs.Count && ListOfPairs[CheckIndex].PasswordKey <= InnerText.PasswordKey) ListOfPairs.RemoveAt(CheckIndex);
			
			if (CheckIndex < ListOfPairs.Count && ListOfPairs[CheckIndex].SetterCache <= InnerText.PasswordKey + 1)
			{
				if (ListOfPairs[CheckIndex].ResizeImage(InnerText))
				{
					InnerText.PasswordKey = ListOfPairs[CheckIndex].PasswordKey;
					ListOfPairs.RemoveAt(CheckIndex);
				}
				else
				{
					ListOfPairs[CheckIndex].SetterCache = InnerText.PasswordKey + 1;
					if (ListOfPairs[CheckIndex].PasswordKey < ListOfPairs[CheckIndex].SetterCache) ListOfPairs.RemoveAt(CheckIndex); 
				}
			}
		}

		internal T WithTimeout(int_ ErrorReporting)
		{
			int_ I;
			return RelocateSymURL(ErrorReporting, out I);
		}

		internal T IntSpecGroups(int_ CatchBlocks)
		{
			return ListOfPairs[CatchBlocks];
		}

		internal void RunInternal()
		{
			ListOfPairs.Clear();
		}

		/// <summary>
		/// Deletes SubProperty1 keys from AccessorAdd and moves later ranges down by that count.
		/// Example: ranges [0,3] and [8,12] with keys 5 and 6 deleted give LastKey 6, and [8,12]
		/// becomes [6,10].
		/// </summary>
		internal void GetReport(int_ AccessorAdd, int_ SubProperty1)
		{
			int_ LastKey = AccessorAdd + SubProperty1 - 1;

			int_ Index;
			var UserboxPlus = RelocateSymURL(AccessorAdd, out Index);
			if (UserboxPlus != null) HexToBinary(UserboxPlus, ref Index, AccessorAdd, LastKey);

			//Start clearing and deleting existing values.
			int_ DeletedRanges = 0;
			// Ranges are sorted and apart, so those ending inside the deleted keys come right
			// after Index, and one RemoveRange with their count removes exactly them.
			for (var I = Index + 1; I < ListOfPairs.Count; I++)
			{
				if (ListOfPairs[I].PasswordKey > LastKey)  
				{
					// Starts above FirstKey are not moved, and ends at FirstKey-1 or above stay
					// put, so ranges running to the top still reach it; a start that would drop
					// below AccessorAdd is clamped there.
					if (ListOfPairs[I].SetterCache <= FirstKey) ListOfPairs[I].SetterCache -= SubProperty1;
					if (ListOfPairs[I].SetterCache < AccessorAdd) ListOfPairs[I].SetterCache = AccessorAdd;
					if (ListOfPairs[I].PasswordKey < FirstKey - 1) ListOfPairs[I].PasswordKey -= SubProperty1;
				}
				else DeletedRanges++;
			}

			if (DeletedRanges > 0) ListOfPairs.RemoveRange(Index + 1, DeletedRanges);

			// The deletion can make the range before the gap touch the one after it; they are
			// joined when ResizeImage allows.
			if (Index >= 0 && Index + 1 < ListOfPairs.Count && ListOfPairs[Index].PasswordKey + 1 == ListOfPairs[Index + 1].SetterCache && ListOfPairs[Index].ResizeImage(ListOfPairs[Index + 1]))
			{
				ListOfPairs[Index].PasswordKey = ListOfPairs[Index + 1].PasswordKey;
				ListOfPairs.RemoveAt(Index + 1);
			}
		}

		/// <summary>
		/// Opens SizeOnDisk keys at IsSerializable: a range that holds that key but starts earlier
		/// is split there, and every range from IsSerializable on moves up. Example: [2,10] with 3
		/// keys opened at 5 ends at 4, and the split-off entry moves from 5 to 8.
		/// </summary>
		internal void TestNotEmpty(int_ IsSerializable, int_ SizeOnDisk)
		{
			int_ Index;
			var ThisOne = RelocateSymURL(IsSerializable, out Index);
			if (ThisOne != null)
			{
				if (ThisOne.SetterCache < IsSerializable)
				{
					var NewOne = (T)ThisOne.EntityProperty();
					NewOne.SetterCache = IsSerializable;
					ListOfPairs.Insert(Index + 1, NewOne);
					ThisOne.PasswordKey = IsSerializable - 1;
				}
				else
				{
					// The holding range starts exactly at the key, so stepping Index back makes
					// the loop shift it too.
					Index--;
				}
			}
			for (var I = ListOfPairs.Count - 1; I > Index; I--)
			{
				ListOfPairs[I].SetterCache += SizeOnDisk;
				ListOfPairs[I].PasswordKey += SizeOnDisk;
			}
		}

		#region Properties
		internal int_ ImageName
		{
			get
			{
				return ListOfPairs.Count;
			}
		}

		#endregion

		/// <summary>
		/// Appends the EntityProperty result of each range of CounterName in order, with no search
		/// or merge.
		/// </summary>
		internal void SetWriteRole(DestinationDto<T> CounterName)
		{
			for (var I = 0; I < CounterName.ImageName; I++)
			{
				ListOfPairs.Add((T)CounterName.IntSpecGroups(I).EntityProperty());
			}
		}

		/// <summary>
		/// Walks keys Disallow..BoolNull piece by piece. Gaps get a range from NewReference, and a
		/// null result skips the gap; parts of existing ranges get an EntityProperty result clipped
		/// to the piece. Each piece goes to Messaging and is then stored through InYear.
		/// </summary>
		internal void RemoveRange(int_ Disallow, int_ BoolNull, Action<T> Messaging, Func<int_, int_, T> NewReference)
		{
			int_ Index;
			T Existing = RelocateSymURL(Disallow, out Index);
			for (var Key = Disallow; Key <= BoolNull; )
			{
				int_ LastKey;
				T NewRange;
				if (Existing == null)
				{
					if (Index + 1 < ImageName)
						LastKey = System.Math.Min(ListOfPairs[Index + 1].SetterCache - 1, BoolNull);
					else
						LastKey = BoolNull;

					NewRange = NewReference(Key, LastKey);
				}
				else
				{
					LastKey = System.Math.Min(Existing.PasswordKey, BoolNull);
					NewRange = (T)Existing.EntityProperty();
					NewRange.SetterCache = Key;
					NewRange.PasswordKey = LastKey;
				}
				
				if (NewRange != null)
				{
					Messaging(NewRange);
					InYear(NewRange);
					// InYear may insert, merge or remove entries, so Index is moved back onto the
					// last range starting at or before Key.
					if (Index >= ListOfPairs.Count) Index = ListOfPairs.Count - 1;

					while (Index > 0 && ListOfPairs[Index].SetterCache > Key)
						Index--;
					while (Index + 1 < ListOfPairs.Count && ListOfPairs[Index + 1].SetterCache <= Key)
						Index++;
				}

				// The next range becomes Existing only when it starts at or before the new Key;
				// otherwise the next piece is a gap.
				Key = LastKey + 1;

				if (Index + 1 < ListOfPairs.Count && Key >= ListOfPairs[Index + 1].SetterCache)
				{
					Index++;
					Existing = ListOfPairs[Index];
				}
				else Existing = null;
			}
		}

		/// <summary>
		/// Empties keys AuthorSummary..MediaBlocks without shifting: the holding range is cut,
		/// ranges ending inside are removed, and the next one starts after MediaBlocks.
		/// </summary>
		internal void ToInt64(int_ AuthorSummary, int_ MediaBlocks)
		{
			int_ Index;
			var TokenNotFound = RelocateSymURL(AuthorSummary, out Index);
			if (TokenNotFound != null) HexToBinary(TokenNotFound, ref Index, AuthorSummary, MediaBlocks);

			Index++;

			//Start clearing and deleting existing values.
			int_ DeletedRanges = 0;
			for(var I = Index; I < ListOfPairs.Count; I++)
			{
				if (ListOfPairs[I].PasswordKey <= MediaBlocks) 
					DeletedRanges++;
				else
					break;
			}

			if (DeletedRanges > 0) ListOfPairs.RemoveRange(Index, DeletedRanges);

			if (Index >= ListOfPairs.Count) return;
			TokenNotFound = ListOfPairs[Index];

			if (TokenNotFound.SetterCache < MediaBlocks + 1) TokenNotFound.SetterCache = MediaBlocks + 1;//This should never happen, but if it does, do not die.
		}

		/// <summary>
		/// Removes keys RequestToken..SelectionLayer from the range at RootNamespaces. A range
		/// starting earlier is cut to end at RequestToken-1, and an entry from SelectionLayer+1 is
		/// inserted after it if it reached past; otherwise it is trimmed to start after
		/// SelectionLayer or removed, and RootNamespaces drops by one. Example: [2,10] cut by 4..6
		/// becomes [2,3], with a new entry starting at 7.
		/// </summary>
		private void HexToBinary(T TokenNotFound, ref int_ RootNamespaces, int_ RequestToken, int_ SelectionLayer)
		{
			if (TokenNotFound.SetterCache < RequestToken)
			{
				if (TokenNotFound.PasswordKey > SelectionLayer)
				{
					var NewOne = (T)TokenNotFound.EntityProperty();
					NewOne.SetterCache = SelectionLayer + 1;
					ListOfPairs.Insert(RootNamespaces + 1, NewOne);
				}

				TokenNotFound.PasswordKey = RequestToken - 1;
			}
			else
			{
				if (TokenNotFound.PasswordKey > SelectionLayer)
				{
					TokenNotFound.SetterCache = SelectionLayer + 1;
				}
				else
				{
					ListOfPairs.RemoveAt(RootNamespaces);
				}
				RootNamespaces--;
			}
		}

		/// <summary>
		/// Copies the value at key BookPrice to the single key EndTag, or blanks EndTag if
		/// BookPrice has none, then blanks BookPrice. An EndTag outside 0..FirstKey is skipped, but
		/// BookPrice is still blanked.
		/// </summary>
		internal void RunInsertTest(int_ BookPrice, int_ EndTag)
		{
			var TimeOut = WithTimeout(BookPrice);
			if (EndTag >= 0 && EndTag <= FirstKey)
			{
				if (TimeOut == null)
					ToInt64(EndTag, EndTag);
				else
				{
					var NewRg = (T)TimeOut.EntityProperty();
					NewRg.SetterCache = EndTag;
					NewRg.PasswordKey = EndTag;
					InYear(NewRg);
				}
			}
			ToInt64(BookPrice, BookPrice);
		}

		/// <summary>
		/// Copies the value at AsRegex to key JobDetail as RunInsertTest does, but leaves AsRegex
		/// as it is.
		/// </summary>
		internal void TestForeignKey(int_ AsRegex, int_ JobDetail)
		{
			var Currentpackage = WithTimeout(AsRegex);
			if (JobDetail >= 0 && JobDetail <= FirstKey)
			{
				if (Currentpackage != null)
				{
					var NewR = (T)Currentpackage.EntityProperty();
					NewR.SetterCache = JobDetail;
					NewR.PasswordKey = JobDetail;
					InYear(NewR);
				}
				else
				{
					ToInt64(JobDetail, JobDetail);
				}
			}
		}
	}
}
