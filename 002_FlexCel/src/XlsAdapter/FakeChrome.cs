/*
 * Keeps break entries in a list that is sorted lazily, and writes at most RxArray of them.
 * AuthRequest records whether the list is sorted: the indexer setter clears it and sorting sets
 * it. GetStatsValues sorts on demand, then binary-searches using QnaInfo as a reusable probe. On
 * save, GetAllModules writes every entry or a range picked by SetWhereClause. An overflow past
 * RxArray either throws or is cut to the cap with a trace, and ReadBsonType reports the byte size
 * that same path will produce.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class FakeChrome<T>: IPageBreakList where T: PartialClass    
	{
		#region Variables
		protected int RxArray;
		protected int DateOfBirthRow;
		protected bool AuthRequest; //Indicates if the list is sorted or not.
		
		internal T QnaInfo;
		
		protected List<T> StringField4; 
		#endregion

		#region Public
		#region Constructors

		internal FakeChrome(int rotateImageCW, T compareItem)
		{
			RxArray = rotateImageCW;
			AuthRequest = false;
			StringField4 = new List<T>();
			QnaInfo = compareItem;
		}
		#endregion

		#region Methods
		public abstract void TestEnumValues(int index, int start, int count, bool flag);
		#endregion

		#endregion

		#region internal
		protected void ForETag(T value, int index)
		{
			StringField4[index] = value;
			AuthRequest = false;
		}
		internal T this[int i]
		{
			get
			{
				return StringField4[i];
			}
			set
			{
				this.ForETag(value, i);
			}
		}
		#region IPageBreakList Members

		public PartialClass CommitChanges(int index)
		{
			return StringField4[index];
		}

		public int InsertObject()
		{
			return StringField4.Count;
		}

		public int RotateImageCW()
		{
			// The count is capped at RxArray, so extra entries are left out of the output.
			if (StringField4.Count >= RxArray)	return RxArray;
			return StringField4.Count;
		}

		public bool FindConverter()
		{
			return StringField4.Count > RxArray;
		}

		#endregion
		#region IXlsPageBreakList Members

		internal void EndOfWord8()
		{
			StringField4.Clear();
		}

		internal void OptimizeMacros()
		{
			StringField4.Sort();
			AuthRequest = true;
		}

		internal bool GetStatsValues(int key, out int index)
		{
			if (!AuthRequest)
			{
				OptimizeMacros();
			}

			// The shared probe gets the key each time; the list's order comes from T's
			// IComparable, since a null comparer is passed.
			QnaInfo.SortKey = key;
			index = StringField4.BinarySearch(0, StringField4.Count, QnaInfo, null);

			bool found = index >= 0;

			if (index < 0)
			{
				// A miss returns the complement of the insertion point; e.g. keys 2,5,9 searched
				// for 6 give -3, so index becomes 2 and the result is false.
				index = ~index;
			}
			return found;
		}

		private void BinaryGcd(IXlsStreamWriter wb, TSaveData funcs, int firstIndex, int count)
		{
			if (count > 0)
			{
				// Sorting first makes entries go out in key order.
				OptimizeMacros();
				int i2 = count;
				// The body is a two-byte count plus six bytes per entry; e.g. 3 entries give 20
				// bytes.
				wb.MakeVariable((ushort)DateOfBirthRow, (ushort)(2 + count * PartialClass.DataSize));
				wb.ExpandNodes((ushort)i2);

				for (int i = firstIndex; i < firstIndex+count; i++)
				{
					wb.CreatePush(StringField4[i].PromoteTypes(), PartialClass.DataSize);
				}
			}
		}

		protected virtual void SetWhereClause(TXlsCellRange r, ref int startIndex, ref int count)
		{
			OptimizeMacros();
			// The base version leaves count as passed in, so with the callers' 0 it writes nothing
			// unless an override sets the range.
			startIndex = -1;                     //We want all of them.
		}
		

		/// <summary>
		/// Zero entries write no record at all; otherwise 4 header + 2 count + 6 per entry, e.g. 3
		/// entries give 24.
		/// </summary>
		internal static long FromExpression(int index)
		{
			if (index == 0) return 0;
			return 6 + index * PartialClass.DataSize;
		}

		internal void GetAllModules(IXlsStreamWriter wb, TSaveData funcs, TXlsCellRange r)
		{
			if (r == null)
				GetIndexerTest(wb, funcs);
			else
				ReportMatch(wb, funcs, r);
		}

		internal void GetIndexerTest(IXlsStreamWriter wb, TSaveData funcs)
		{
			// Past the cap it throws only if the save options ask for that; otherwise it traces
			// and RotateImageCW limits the write.
			if (this.InsertObject() > this.RxArray)
			{
				if (funcs.ThrowOnTooManyPageBreaks)
				{
					XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
				}

				if (FlexCelTrace.Enabled)
				{
					FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), wb.x44f81f456fde4c5e9af70f7ee07612e1));
				}
			}
			BinaryGcd(wb, funcs, 0, this.RotateImageCW());
		}

		internal void ReportMatch(IXlsStreamWriter wb, TSaveData funcs, TXlsCellRange r)
		{
			int startIndex = 0;
			int count = 0;

			SetWhereClause(r, ref startIndex, ref count);

			if (count > this.RxArray)
			{
				if (funcs.ThrowOnTooManyPageBreaks)
				{
					XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
				}
				count = this.RxArray;

				if (FlexCelTrace.Enabled)
				{
					FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), wb.x44f81f456fde4c5e9af70f7ee07612e1));
				}
			}
			BinaryGcd(wb, funcs, startIndex, count);
		}

		internal long ReadBsonType(TXlsCellRange r)
		{
			if (r == null)
				return AddFileHandler();
			else
				return AreEqual(r);
		}

		internal long AddFileHandler()
		{
			return FromExpression(RotateImageCW());
		}

		internal long AreEqual(TXlsCellRange r)
		{
			int startIndex = 0;
			int count = 0;
			SetWhereClause(r, ref startIndex, ref count);

			// The same cap as ReportMatch, minus the throw, so the size matches what gets written.
			if (count > this.RxArray)
			{
				count = this.RxArray;
			}
			return FromExpression(count);
		}

		#endregion
		#endregion
    }
}
