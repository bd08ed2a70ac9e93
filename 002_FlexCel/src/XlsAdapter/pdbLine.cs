using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region PdbBase
    /// <summary>
    /// Base for a sheet's list of page breaks, stored in a list that is sorted lazily and written
    /// as one record holding at most SimpleTypeName entries.
    /// </summary>
    internal abstract class PdbLine<T>: ConfigA where T:LeafEnum
    {
        #region Variables
        protected int SimpleTypeName;
        protected int PostDecrement;
        protected bool FubuFacility;
        protected T Deserializer;
        protected List<T> GradientInput;
        #endregion

        #region Abstract Methods
        public abstract void ReplaceChar2(int Wanted, int Treat, int index, bool Wait);
        #endregion

        #region Constructors
        internal PdbLine(int Max)
        {
            SimpleTypeName = Max;
            FubuFacility = false;
            GradientInput = new List<T>();
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Any assignment can break the sort order, so the sorted flag is cleared and the next
        /// search sorts again.
        /// </summary>
        protected void Equality4(T value, int TheIndex)
        {
            GradientInput[TheIndex] = value;
            FubuFacility = false;
        }
        #endregion

        #region Public Methods

		internal T this[int index]
		{
			get{return GradientInput[index];}
			set{Equality4(value, index);}
		}

		/// <summary>
		/// Returns the break in the specified <paramref name="index"/> position.
		/// </summary>
		/// <param name="index">Index of the break to return.</param>
		public LeafEnum BaseInvocation(int index)
		{
			return (LeafEnum)GradientInput[index];
		}

		/// <summary>
		/// Returns the number of page breaks in the sheet.
		/// </summary>
		public int ListContainers()
		{
			return GradientInput.Count;
		}

		/// <summary>
		/// Returns the number of page breaks that will be saved into the file.
		/// This will not be larger than the maximum number of entries, so the rest of the values will
		/// be lost when saving.
		/// </summary>
		public int AddRight()
		{
			if (GradientInput.Count > SimpleTypeName)
				return SimpleTypeName;

			return GradientInput.Count;
		}

		/// <summary>
		/// Returns true if there are too many page breaks in the sheet.
		/// If this is true, only the first breaks up to the maximum will be saved to the file.
		/// </summary>
		public bool GenCodeUnboxed()
		{
			return GradientInput.Count > SimpleTypeName;
		}
		#endregion

        #region Internal Methods
        internal void EnableCaching()
        {
            GradientInput.Clear();
        }

		/// <summary>
		/// Sorts the breaks and marks the list as sorted, so that ToBoolean can use a binary
		/// search.
		/// </summary>
		internal void InitDocument()
		{
			GradientInput.Sort();
			FubuFacility = true;
		}

		/// <summary>
		/// Looks up a break by the value in wanted. Returns true when it is found. On a miss,
		/// position is set to the index where the break would be inserted to keep the list sorted.
		/// </summary>
		internal bool ToBoolean(int wanted, ref int position)
		{
			if (!FubuFacility) InitDocument();

			// Deserializer is reused as the search key, so only its RuntimeVersion needs setting.
			// It must be assigned before the first call.
			Deserializer.RuntimeVersion = wanted;
			position = GradientInput.BinarySearch(0, GradientInput.Count, Deserializer, null);
			bool found = position >= 0;
			// BinarySearch returns the complement of the insertion point on a miss, so ~position
			// turns it back into an index.
			if (position < 0) position = ~position;
			return found;
		}

		/// <summary>
		/// Nothing is written when count is zero, so an empty list adds no record at all.
		/// </summary>
		private void WriteBreaks(XrdElement stream, UnCheckedExpr saveData, int start, int count)
		{
			if (count > 0)
			{
				InitDocument();
				// The record length is 2 bytes for the count plus Coefficient bytes per break.
				stream.CreateBrowser((ushort)PostDecrement, (ushort)(2 + count * LeafEnum.Coefficient));
				stream.WriteSByte((ushort)count);
				for (int i = start; i < start + count; i++)
				{
					stream.FromHex(GradientInput[i].IsSigned(), LeafEnum.Coefficient);
				}
			}
		}

		/// <summary>
		/// The default finds no breaks in the range: start is -1 and count stays 0, so nothing is
		/// written. Subclasses that honour a range override this.
		/// </summary>
		protected virtual void UpdateCalendar(TXlsCellRange range, ref int start, ref int count)
		{
			InitDocument();
			start = -1;
		}

		/// <summary>
		/// Returns the size of a stored record.
		/// </summary>
		/// <param name="Number">Number of items to store in this record.</param>
		internal static long FormatRange(int Number)
		{
			// Six bytes of overhead per record. For example, 3 breaks with a Coefficient of 6 take
			// 6 + 18 = 24 bytes.
			if (Number == 0) return 0;
			return 6 + Number * LeafEnum.Coefficient;
		}

		internal void WriteToCache(XrdElement stream, UnCheckedExpr saveData, TXlsCellRange range)
		{
			if (range == null)
			{
				TryGetIndex(stream, saveData);
				return;
			}
			DivideBySize(stream, saveData, range);
		}

		/// <summary>
		/// Extra breaks are reported, but only the first SimpleTypeName are written, since AddRight
		/// caps the count.
		/// </summary>
		internal void TryGetIndex(XrdElement stream, UnCheckedExpr saveData)
		{
			if (ListContainers() > SimpleTypeName)
			{
				if (saveData.HasAwait)
					MonoSymbolFile.TryDequeue(XlsErr.ErrTooManyPageBreaks);

				if (FlexCelTrace.Enabled)
					FlexCelTrace.Defiddler(new TXlsTooManyPageBreaksError(MonoSymbolFile.CloseElement(XlsErr.ErrTooManyPageBreaks), stream.MenuCategory));
			}
				
			WriteBreaks(stream, saveData, 0, AddRight());
		}

		internal void DivideBySize(XrdElement stream, UnCheckedExpr saveData, TXlsCellRange range)
		{
			int start = 0;
			int count = 0;

			UpdateCalendar(range, ref start, ref count);

			// With HasAwait set the overflow raises an error. Otherwise the range is cut to the
			// maximum and a trace message is still sent.
			if (count > SimpleTypeName)
			{
				if (saveData.HasAwait)
					MonoSymbolFile.TryDequeue(XlsErr.ErrTooManyPageBreaks);
				else
					count = SimpleTypeName;
		
				if (FlexCelTrace.Enabled)
					FlexCelTrace.Defiddler(new TXlsTooManyPageBreaksError(MonoSymbolFile.CloseElement(XlsErr.ErrTooManyPageBreaks), stream.MenuCategory));
			}

			WriteBreaks(stream, saveData, start, count);
		}

		internal long MergeLiterals(TXlsCellRange range)
		{
			if (range == null) return KeyDown1();
			return GetValueType(range);
		}

		internal long KeyDown1()
		{
			return FormatRange(AddRight());
		}

		internal long GetValueType(TXlsCellRange range)
		{
			int start = 0;
			int count = 0;

			UpdateCalendar(range, ref start, ref count);
			// Size must match what DivideBySize writes, so the same cap is applied here.
			if (count > SimpleTypeName) count = SimpleTypeName;
			return FormatRange(count);
		}
		#endregion
    }
    #endregion
}
