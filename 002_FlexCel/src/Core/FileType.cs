/*
 * Keeps where each number, string and boolean sits in a lookup list and finds a value or its
 * nearest neighbour among them. WriteSchema records each value with its position; numbers and
 * strings go to lists that are sorted only when the next search needs them. CloseHandle treats
 * numbers as smaller than strings and strings as smaller than booleans, with false before true.
 * When nothing equals the searched value, it moves to the next larger or the next smaller value,
 * crossing from one type to the next.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Keeps the positions of the numbers, strings and booleans of a lookup list, so values can be searched in it.
	/// </summary>
	[Alias("Object", "TFormulaValue")]
	internal class FileType
	{
		public int IListOfT;
		public Dictionary<object, int> ImageBlobId;

		/// <summary>
		/// Null until the first number is added; each entry pairs the value with its position in
		/// the list.
		/// </summary>
		private List<QSimAssertProb> NumberValues;
		private bool NumbersSorted;
		private List<Viewport> StringValues;
		private bool StringsSorted;
		private readonly bool ExitFlag;

		/// <summary>
		/// -1 means no such boolean was added; otherwise it is the first position where it was
		/// seen.
		/// </summary>
		private int FalsePosition = -1;
		private int TruePosition = -1;

		public FileType(int Count, bool ExitValue)
		{
			// Checked, so a Count of int.MinValue throws an OverflowException instead of wrapping.
			IListOfT = checked(Count - 1);
			ImageBlobId = new Dictionary<object, int>(new EmailCardData());
			ExitFlag = ExitValue;
		}

		/// <summary>
		/// Returns the matching value and its position. If there is no exact match, SearchLarger
		/// picks the next larger value and false picks the next smaller one. When no value
		/// qualifies, it returns null with Position -1; null and values of other types get the same
		/// result.
		/// </summary>
		internal object CloseHandle(object Value, bool SearchLarger, out int Position)
		{
			if (Value == null)
			{
				Position = -1;
				return null;
			}

			if (Value is double)
			{
				if (NumberValues != null)
				{
					int Index = GetDestPath(new QSimAssertProb((double)Value, -1), SearchLarger);
					// A negative index only comes back when searching smaller: every number in the
					// list is greater than Value.
					if (Index < 0)
						return NothingSmaller(out Position);
					if (Index < NumberValues.Count)
					{
						Position = NumberValues[Index].CursorZoom;
						return NumberValues[Index].Writer;
					}
				}
				else
					if (!SearchLarger)
					return NothingSmaller(out Position);

				// Reached when searching larger past the last number, or when there are no numbers
				// at all. The search then moves on to the smallest string.
				return FirstAfterNumbers(out Position);
			}

			string StringValue = Value as string;
			if (StringValue != null)
			{
				if (StringValues != null)
				{
					int Index = RespondNull(new Viewport(StringValue, -1), SearchLarger);
					// Every string is greater than Value, so the nearest smaller value is the
					// largest number.
					if (Index < 0)
						return LastBeforeStrings(out Position);
					if (Index < StringValues.Count)
					{
						Position = StringValues[Index].SampleDataPath;
						return StringValues[Index].ResetSubCount;
					}
				}
				else
					if (!SearchLarger)
					return LastBeforeStrings(out Position);

				return FirstAfterStrings(out Position);
			}

			if (Value is bool)
			{
				if ((bool)Value)
				{
					if (TruePosition >= 0)
					{
						Position = TruePosition;
						return true;
					}
					if (SearchLarger) return NothingLarger(out Position);

					if (FalsePosition >= 0)
					{
						Position = FalsePosition;
						return false;
					}
				}
				else
				{
					if (FalsePosition >= 0)
					{
						Position = FalsePosition;
						return false;
					}
					if (SearchLarger)
					{
						if (TruePosition >= 0)
						{
							Position = TruePosition;
							return true;
						}

						return NothingLarger(out Position);
					}
				}

				// Searching smaller with no boolean below Value falls back to the last string,
				// then to the last number.
				return LastBeforeBools(out Position);
			}

			Position = -1;
			return null;
		}

		private object FirstAfterNumbers(out int Position)
		{
			if (StringValues != null && StringValues.Count > 0)
			{
				SortStrings();
				Position = StringValues[0].SampleDataPath;
				return StringValues[0].ResetSubCount;
			}

			return FirstAfterStrings(out Position);
		}

		private object FirstAfterStrings(out int Position)
		{
			if (FalsePosition >= 0)
			{
				Position = FalsePosition;
				return false;
			}

			if (TruePosition >= 0)
			{
				Position = TruePosition;
				return true;
			}

			return NothingLarger(out Position);
		}

		private static object NothingLarger(out int Position)
		{
			Position = -1;
			return null;
		}

		private static object NothingSmaller(out int Position)
		{
			Position = -1;
			return null;
		}

		private object LastBeforeStrings(out int Position)
		{
			if (NumberValues != null && NumberValues.Count > 0)
			{
				SortNumbers();
				Position = NumberValues[NumberValues.Count - 1].CursorZoom;
				return NumberValues[NumberValues.Count - 1].Writer;
			}

			return NothingSmaller(out Position);
		}

		private object LastBeforeBools(out int Position)
		{
			if (StringValues != null && StringValues.Count > 0)
			{
				SortStrings();
				Position = StringValues[StringValues.Count - 1].SampleDataPath;
				return StringValues[StringValues.Count - 1].ResetSubCount;
			}

			return LastBeforeStrings(out Position);
		}

		internal int GetDestPath(QSimAssertProb Value, bool SearchLarger)
		{
			SortNumbers();

			int Index = NumberValues.BinarySearch(Value);
			if (Index >= 0) return FirstNumberWithValue(Value.Writer, Index);

			if (SearchLarger) return ~Index;

			// Example: in [1, 3, 3, 7], searching 4 gives ~Index 3. Smaller is then 2, and the
			// walk back lands on index 1, the first 3. Searching larger returns 3, which holds the
			// 7.
			int Smaller = ~Index - 1;
			// -1 means nothing is smaller. At 0 there is no earlier entry to step back to.
			if (Smaller <= 0) return Smaller;

			return FirstNumberWithValue(NumberValues[Smaller].Writer, Smaller);
		}

		private int FirstNumberWithValue(double Value, int Index)
		{
			while (Index - 1 >= 0 && NumberValues[Index - 1].Writer == Value) Index--;
			return Index;
		}

		internal int RespondNull(Viewport Value, bool SearchLarger)
		{
			SortStrings();

			int Index = StringValues.BinarySearch(Value);
			if (Index >= 0) return FirstStringWithValue(Value.ResetSubCount, Index);

			if (SearchLarger) return ~Index;

			int Smaller = ~Index - 1;
			if (Smaller <= 0) return Smaller;

			return FirstStringWithValue(StringValues[Smaller].ResetSubCount, Smaller);
		}

		private int FirstStringWithValue(string Value, int Index)
		{
			while (Index - 1 >= 0 && StringValues[Index - 1].ResetSubCount == Value) Index--;
			return Index;
		}

		private void SortNumbers()
		{
			if (!NumbersSorted)
			{
				// Sorting waits until a search needs it, so a run of adds costs a single sort.
				Supplier.WithGeolocator<QSimAssertProb>(NumberValues);
				NumbersSorted = true;
			}
		}

		private void SortStrings()
		{
			if (!StringsSorted)
			{
				Supplier.WithGeolocator<Viewport>(StringValues);
				StringsSorted = true;
			}
		}

		private void AddNumber(double Value, int Position)
		{
			if (NumberValues == null) NumberValues = new List<QSimAssertProb>();
			NumberValues.Add(new QSimAssertProb(Value, Position));
			NumbersSorted = false;
		}

		private void AddString(string Value, int Position)
		{
			if (StringValues == null) StringValues = new List<Viewport>();
			StringValues.Add(new Viewport(Value, Position));
			StringsSorted = false;
		}

		private void AddBool(bool Value, int Position)
		{
			if (Value && TruePosition < 0)
				TruePosition = Position;
			if (!Value && FalsePosition < 0)
				FalsePosition = Position;
		}

		/// <summary>
		/// Null and values of any other type are not recorded.
		/// </summary>
		internal void WriteSchema(object Value, int Position)
		{
			if (Value is double) AddNumber((double)Value, Position);

			string StringValue = Value as string;
			if (StringValue != null) AddString(StringValue, Position);

			if (Value is bool) AddBool((bool)Value, Position);
		}

		internal bool ExitCallback()
		{
			return ExitFlag;
		}
	}
}
