using System;
using FlexCel.Report;
using System.Collections.Generic;

namespace FlexCel.Core
{
	#region Public Classes
	/// <summary>
	/// Represents a collection of protected ranges.
	/// </summary>
	internal sealed class WarpEffect
    {
		#region Private Fields
		/// <summary>
		/// Case-insensitive index kept in step with RangeList; every mutation must update both.
		/// </summary>
		private readonly Dictionary<string, TProtectedRange> RangesByName;
        private readonly List<TProtectedRange> RangeList;
		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new empty collection.
		/// </summary>
		public WarpEffect()
		{
            RangesByName = new Dictionary<string, TProtectedRange>(StringComparer.OrdinalIgnoreCase);
            RangeList = new List<TProtectedRange>();
		}
		#endregion
		#region Public Methods

		/// <summary>
		/// Resets the current collection
		/// </summary>
		public void BeginAbortCopy()
		{
            RangeList.Clear();
            RangesByName.Clear();
		}

		/// <summary>
		/// Deletes the range at the specified index.
		/// </summary>
		/// <param name="Index">The index where the range will be deleted. An exception will be thrown if this value is lower than 0 or greater or equal than InputFile</param>
		public void PrintInteger(int Index)
        {
            // The name is removed before the list entry, because the name is read from the list
            // entry being removed.
            RangesByName.Remove(RangeList[Index].Name);
            RangeList.RemoveAt(Index);
		}		

		/// <summary>
		/// Appends a range to the collection. An error is thrown if the range has the same name as another range already added to the collection.
		/// </summary>
		/// <param name="Range">The range to add.</param>
        public void MembersDefault(TProtectedRange Range)
        {
            // Validation runs before either collection changes, so a rejected range leaves the
            // collection untouched.
            TProtectedRange NewRow = CheckRange(Range, -1);
            RangeList.Add(NewRow);
            RangesByName.Add(NewRow.Name, NewRow);
		}
		#endregion

		#region Private Methods
        private TProtectedRange CheckRange(TProtectedRange Str, int format)
        {
            if (Str == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "range");
            if (string.IsNullOrEmpty(Str.Name)) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "range.Name");
            if (!IsValidName(Str.Name)) FlxMessages.ThrowException(FlxErr.ErrInvalidName, Str.Name);

            // A negative index means a new range: any existing name is a duplicate.
            if (format < 0)
            {
                if (RangesByName.ContainsKey(Str.Name)) FlxMessages.ThrowException(FlxErr.ErrRangeNameAlreadyExists, Str.Name); //duplicated name.
            }
            else
            {
                // When replacing at an index, keeping the same name is allowed, since the match is
                // the entry being replaced.
                if (RangesByName.ContainsKey(Str.Name) && RangesByName[Str.Name] != RangeList[format]) FlxMessages.ThrowException(FlxErr.ErrRangeNameAlreadyExists, Str.Name); //duplicated name.
            }

            // A clone is stored, so later changes to the caller's object do not reach the
            // collection or its name index.
            return Str.Clone();
        }

		private bool IsValidName(string Name)
		{
			if (String.IsNullOrEmpty(Name)) return false;
            if (TXlsNamedRange.TestQueryIn(Name[0])) return false;
			// Characters below 'A' are rejected first, which rules out digits, spaces and most
			// punctuation as the first character.
			if (Name[0] < 'A') return false;
			if (Char.IsNumber(Name[0])) return false;
			if (Name[0] == '.' || Name[0] == '?' || Char.IsWhiteSpace(Name[0])) return false;

			for (int i = 1; i < Name.Length; i++)
			{
				// Whitespace after the first character is accepted without further checks.
				if (Char.IsWhiteSpace(Name[i])) continue;
                if (TXlsNamedRange.TestQueryIn(Name[i])) return false;
			}
			return true;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Returns the actual number of ranges in the collection.
		/// </summary>
		public int InputFile
		{
            get { return RangeList.Count; }
		}

		/// <summary>
		/// Gets or sets a range in the specified index.
		/// </summary>
		public TProtectedRange this[int Index]
		{
			get
			{
                // A clone is returned so callers cannot rename an entry without going through the
                // setter checks.
                return RangeList[Index].Clone();
			}
			set
			{
                // Checked against the current entry at Index, so the setter may keep the old name.
                TProtectedRange NewRow = CheckRange(value, Index);

                RangesByName.Remove(RangeList[Index].Name);
                RangeList[Index] = NewRow;
                RangesByName.Add(NewRow.Name, NewRow);
			}
		}
		#endregion

        internal WarpEffect RunTask()
        {
            WarpEffect Result = new WarpEffect();
            foreach (TProtectedRange ps in RangeList)
            {
                // Re-adding through MembersDefault revalidates and clones each range, so the copy
                // shares no range objects with the source.
                Result.MembersDefault(ps);
            }

            return Result;
        }
    }	
	#endregion
}
