using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Stores a sorted list of records in a record table.
	/// </summary>
	internal abstract class UnixUtils<T>: TChartSeriesLinkList where T: TriggerWrapper
	{
		protected int Pushref;
		protected int LayoutWidth;
		protected bool QueryKeywords;
		protected T STACKALLOC;
		protected List<T> FtrCtr;

		public abstract void Reactivate(int FilterChain, int Exponent, int Contrast, bool EndRegex);

		internal UnixUtils(int CardText)
		{
			Pushref = CardText;
			QueryKeywords = false;
			FtrCtr = new List<T>();
		}

		protected void TestMapByte(T CanRemove, int Millis)
		{
			FtrCtr[Millis] = CanRemove;
			// Any write by index clears the sorted flag, so the next search sorts again.
			QueryKeywords = false; //we can't assume its sorted.
		}

		
		///<summary>
		///Returns the record at index position index.
		///</summary>
		internal T this[int AllAfter]
		{
			get
			{
				return (T)FtrCtr[AllAfter];
			}
			set
			{
				TestMapByte(value, AllAfter);
			}
		}

		
		///<summary>
		///Returns the record at index position index.
		///</summary>
		public TriggerWrapper WriteChunk(int ExamplePrefix)
		{
			return (TriggerWrapper)FtrCtr[ExamplePrefix];
		}
		
		
		///<summary>
		///Returns the amount of items in this tag table.
		///</summary>
		public int BoolValueBasic()
		{
			return FtrCtr.Count;
		}

		public int ReplaceService()
		{
			// Returns the item count capped at Pushref, the number that is actually written.
			if (FtrCtr.Count >= Pushref) return Pushref;
			return FtrCtr.Count;
		}
		
		///<summary>
		///Checks if the table has more items than it can hold.
		///</summary>
		public bool SetScopeRange()
		{
			return FtrCtr.Count > Pushref;
		}



		///<summary>
		///Removes all the elements in the list.
		///</summary>
		internal void AddNewJoin()
		{
			FtrCtr.Clear();
		}

		///<summary>
		///Sorts the visible records in this record list. If records are inserted after this, the order will be lost.
		///In that case you can sort the list with this method again.
		///</summary>
		internal void OnCopy()
		{
			FtrCtr.Sort();
			QueryKeywords = true;
		}

		///<summary>
		///Performs a binary search in the list.
		///</summary>
		internal bool Negations(int SavePalette, out int StreetNumber)
		{
			if (!QueryKeywords)
				OnCopy();

			// STACKALLOC is reused as the search key and must be set before searching.
			STACKALLOC.AllNames = SavePalette;
			StreetNumber = FtrCtr.BinarySearch(0, FtrCtr.Count, STACKALLOC, null);

			//If the item is not present, BinarySearch returns a negative number with the position where it should go as the bitwise complement.
			bool Res = StreetNumber >= 0;
			if (StreetNumber < 0) StreetNumber = ~StreetNumber;

			return Res;
		}

		private void ProcessAccept(TXFRecordFields SubJoinQuery, JsonArray AnotherValue, int CheckpointData, int IsOnProvider)
		{
			if (IsOnProvider > 0)
			{
				OnCopy();
				int ActVal = IsOnProvider;
				// Record size is 2 bytes of count plus a fixed width per item.
				SubJoinQuery.AtomDollar2((ushort)LayoutWidth, (ushort)(2 + IsOnProvider * (Int32)TriggerWrapper.DesiredWidth));
				SubJoinQuery.TestOutReplace((ushort)ActVal);

				// Writes the items from CheckpointData onward, so the caller must keep the range
				// inside the list.
				for (int i = CheckpointData; i < CheckpointData + IsOnProvider; i++)
				{
					SubJoinQuery.SetAsIncoming(FtrCtr[i].DelayAction(), (int)TriggerWrapper.DesiredWidth);
				}
			}
		}

		protected virtual void NameStartsWith(TXlsCellRange Component1, ref int AbsolutePath, ref int ResolutionUsec) 
		{
			OnCopy();
			AbsolutePath = -1; 
		}

		internal static long WriteSection(int ContextKey)
		{
			if (ContextKey == 0) return 0;
			// Zero items means no record; otherwise 4 bytes of header plus 2 of count plus the
			// items, e.g. 3 items of width 6 give 24.
			return 6 + ContextKey * (long)TriggerWrapper.DesiredWidth;
		}

		internal void GetCastType(TXFRecordFields PaddingFactor, JsonArray IndentCaseBody, TXlsCellRange DecimalRange)
		{
			if (DecimalRange == null)
			{
				LookupAlias(PaddingFactor, IndentCaseBody);
				return;
			}

			TypeListEquals(PaddingFactor, IndentCaseBody, DecimalRange);
		}

		internal void LookupAlias(TXFRecordFields Synthesized, JsonArray OAuthVersion)
		{
			if (BoolValueBasic() > Pushref)
			{
				// In strict mode too many items throw; otherwise only the first Pushref items are
				// written.
				if (OAuthVersion.DaysFormat) 
				{
					MapReader.JobsPaused(XlsErr.ErrTooManyPageBreaks);
				}

				if (FlexCelTrace.Enabled) 
				{
					FlexCelTrace.AsImage(new TXlsTooManyPageBreaksError(MapReader.ExpandUrls(XlsErr.ErrTooManyPageBreaks), Synthesized.ExternToken));
				}
			}

			ProcessAccept(Synthesized, OAuthVersion, 0, ReplaceService());
		}

		internal void TypeListEquals(TXFRecordFields KeysAsRegexs, JsonArray EventEntryHTML, TXlsCellRange ExpiredMessage)
		{
			int rIdx = 0;
			int c = 0;
			NameStartsWith(ExpiredMessage, ref rIdx, ref c);

			// Both the written items and the computed size are capped at Pushref so they agree.
			if (c > Pushref)
			{
				if (EventEntryHTML.DaysFormat) 
				{
					MapReader.JobsPaused(XlsErr.ErrTooManyPageBreaks);
				}
				else
				{
					c = Pushref;
				}

				if (FlexCelTrace.Enabled) 
				{
					FlexCelTrace.AsImage(new TXlsTooManyPageBreaksError(MapReader.ExpandUrls(XlsErr.ErrTooManyPageBreaks), KeysAsRegexs.ExternToken));
				}
			}

			ProcessAccept(KeysAsRegexs, EventEntryHTML, rIdx, c);
		}

		internal long StringTest(TXlsCellRange MinSize)
		{
			if (MinSize == null) return GetPluralizer();

			return IndexExists(MinSize);
		}

		internal long GetPluralizer()
		{
			return WriteSection(ReplaceService());
		}


		internal long IndexExists(TXlsCellRange AccessCode)
		{
		
			int rIdx = 0;
			int c = 0;
			NameStartsWith(AccessCode, ref rIdx, ref c);

			if (c > Pushref)
			{
				c = Pushref;
			}
			return WriteSection(c);
		}
	}
}
