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

		private List<QSimAssertProb> NumberValues;
		private bool NumbersSorted;
		private List<Viewport> StringValues;
		private bool StringsSorted;
		private readonly bool ExitFlag;

		private int FalsePosition = -1;
		private int TruePosition = -1;

		public FileType(int Count, bool ExitValue)
		{
			// A Count of 0 gives -1. checked makes int.MinValue throw instead of wrapping around.
			IListOfT = checked(Count - 1);
			ImageBlobId = new Dictionary<object, int>(new EmailCardData());
			ExitFlag = ExitValue;
		}

		/// <summary>
		/// Values sort as numbers, then strings, then false, then true. When the requested type has
		/// no match, the search spills into the neighbouring type in that order. Null and other
		/// types never match and give position -1.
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

				// Reached when the search for a larger number runs past every number, or when
				// there are no numbers at all.
				return FirstAfterNumbers(out Position);
			}

			string StringValue = Value as string;
			if (StringValue != null)
			{
				if (StringValues != null)
				{
					int Index = RespondNull(new Viewport(StringValue, -1), SearchLarger);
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
					// True is the largest value, so nothing can be above it.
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

				// Reached only when searching for a smaller value. Any string, then any number,
				// sorts below the booleans.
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
			// Among duplicates, BinarySearch may hit any of the equal entries, so step back to the
			// first one. That makes the lowest stored position win for repeated values.
			if (Index >= 0) return FirstNumberWithValue(Value.Writer, Index);

			// This is the insertion point, the first larger entry. It can equal Count, and then
			// CloseHandle moves on to the values that sort after numbers.
			if (SearchLarger) return ~Index;

			// An exact miss in BinarySearch yields the complement of the insertion point, so this
			// is the last element smaller than Value. -1 means every number is larger, and the
			// caller turns a negative index into "nothing smaller". At 0 there is nothing earlier
			// to step back over. Example: for [1, 3, 3, 5] and a search for 4, BinarySearch gives
			// ~3, Smaller is 2, and the walk back lands on index 1.
			int Smaller = ~Index - 1;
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

			// This follows the same rule as the number search: -1 means no smaller string, and a
			// non-negative result is moved back to the first of its duplicates.
			int Smaller = ~Index - 1;
			if (Smaller <= 0) return Smaller;

			return FirstStringWithValue(StringValues[Smaller].ResetSubCount, Smaller);
		}

		private int FirstStringWithValue(string Value, int Index)
		{
			while (Index - 1 >= 0 && StringValues[Index - 1].ResetSubCount == Value) Index--;
			return Index;
		}

		/// <summary>
		/// Sorting is deferred until the first search after an add. Each add clears the flag, so a
		/// later search sorts again.
		/// </summary>
		private void SortNumbers()
		{
			if (!NumbersSorted)
			{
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

		/// <summary>
		/// Only the first position of each boolean is kept, which matches the first-of-duplicates
		/// rule used for numbers and strings.
		/// </summary>
		private void AddBool(bool Value, int Position)
		{
			if (Value && TruePosition < 0)
				TruePosition = Position;
			if (!Value && FalsePosition < 0)
				FalsePosition = Position;
		}

		/// <summary>
		/// Values that are not a double, string or bool are not indexed, so they can never be
		/// found.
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

    /// <summary>
    /// Represents a range and its options, used as key in the cache of range results.
    /// </summary>
    internal struct RectangleTool
    {
        private readonly int Sheet1;
        private readonly int Sheet2;
        private readonly int Row1;
        private readonly int Col1;
        private readonly int Row2;
        private readonly int Col2;
        private readonly int Flags;

        private readonly double ExtraValue;

        internal readonly bool Broker;

        public RectangleTool(int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, ProxyBase Options)
            : this(Sheet1, Sheet2, Row1, Col1, Row2, Col2, 0, Options)
        {
        }

        public RectangleTool(int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, double ExtraValue, ProxyBase Options)
        {
            this.Sheet1 = Sheet1;
            this.Sheet2 = Sheet2;
            this.Row1 = Row1;
            this.Col1 = Col1;
            this.Row2 = Row2;
            this.Col2 = Col2;

            // Only these three options take part in the key, each as one bit.
            Flags = 0;
            if (Options.ExecuteSubject) Flags |= 0x1;
            if (Options.VisibleFlag) Flags |= 0x2;
            if (Options.Limit) Flags |= 0x4;

            Broker = false;
            // Keys with any of these options set are marked so that LineRange never reads or
            // stores them. These options are not part of equality or the hash.
            if (Options.CachedElements != 0 || Options.TheName != 0 || Options.ModFlags != 0 || Options.RemovedText || Options.Complete.FindArticles != 0 || Options.Complete.Login1 != 0 || Options.NoTitle.FindArticles != 0 || Options.NoTitle.Login1 != 0)
            {
                Broker = true;
            }

            this.ExtraValue = ExtraValue;
        }

        public static bool operator ==(RectangleTool Key1, RectangleTool Key2)
        {
            return Key1.Sheet1 == Key2.Sheet1 && Key1.Sheet2 == Key2.Sheet2 && Key1.Row1 == Key2.Row1 &&
                Key1.Col1 == Key2.Col1 && Key1.Row2 == Key2.Row2 && Key1.Col2 == Key2.Col2 &&
                Key1.ExtraValue == Key2.ExtraValue && Key1.Flags == Key2.Flags;
        }

        public static bool operator !=(RectangleTool Key1, RectangleTool Key2)
        {
            return !(Key1 == Key2);
        }

        public override int GetHashCode()
        {
            return AudienceScope.AddEventsRange
                (
                Sheet1, Sheet2, Row1, Col1, Row2, Col2,
                ExtraValue.GetHashCode(),
                Flags
                );
        }

        public override bool Equals(object obj)
        {
            if (!(obj is RectangleTool))
            {
                return false;
            }

            return (RectangleTool)obj == this;
        }
    }

    internal class LineRange
    {
        /// <summary>
        /// This is a per-function limit. When a dictionary is full, new results are not stored, but
        /// existing entries stay until NormalIf2.
        /// </summary>
        private const int MaxCacheSize = 2000;

        private Dictionary<RectangleTool, double>[] DoubleCache;
        private Dictionary<RectangleTool, CryptoKeyRow>[] AverageCache;

        internal void CreateBuilder()
        {
            // The array lengths must exceed the largest PdbSlot and MvxColor values cast to int,
            // since those values index these arrays directly.
            DoubleCache = new Dictionary<RectangleTool, double>[6];
            AverageCache = new Dictionary<RectangleTool, CryptoKeyRow>[7];
        }

        internal void NormalIf2()
        {
            // With null arrays, lookups miss and stores are skipped, which turns caching off.
            DoubleCache = null;
            AverageCache = null;
        }

        internal bool NotifyWatches(PdbSlot Func, RectangleTool Key, out double Result)
        {
            // A missing dictionary for this function only means nothing has been stored for it
            // yet.
            if (!Key.Broker && DoubleCache != null && DoubleCache[(int)Func] != null)
            {
                return DoubleCache[(int)Func].TryGetValue(Key, out Result);
            }

            Result = 0;
            return false;
		}

        internal bool ParseFalse(MvxColor Func, RectangleTool Key, out CryptoKeyRow Result)
		{
            if (!Key.Broker && AverageCache != null && AverageCache[(int)Func] != null)
            {
                return AverageCache[(int)Func].TryGetValue(Key, out Result);
            }

            Result = null;
            return false;
        }

        internal void ParseJson(PdbSlot Func, RectangleTool Key, double Result)
        {
            if (!Key.Broker && DoubleCache != null)
            {
                // The per-function dictionary is created on the first store.
                if (DoubleCache[(int)Func] == null) DoubleCache[(int)Func] = new Dictionary<RectangleTool, double>();

                if (DoubleCache[(int)Func].Count < MaxCacheSize)
                    DoubleCache[(int)Func][Key] = Result;
            }
        }

        internal void GetSearchUrl(MvxColor Func, RectangleTool Key, CryptoKeyRow Result)
        {
            if (!Key.Broker && AverageCache != null)
            {
                if (AverageCache[(int)Func] == null) AverageCache[(int)Func] = new Dictionary<RectangleTool, CryptoKeyRow>();

                if (AverageCache[(int)Func].Count < MaxCacheSize)
                    AverageCache[(int)Func][Key] = Result;
            }
        }
    }
}
