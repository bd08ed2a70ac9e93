/*
 * Holds a list of items with a maximum count Managed and writes them as one record: a header with
 * CurrentTable and the byte size, then the item count, then each item's bytes. Friendly tracks
 * whether the list is sorted; the setter clears it, GetValidator sorts and sets it, and WithState
 * sorts on demand before a binary search. Whole-list writes and sizes cap the count at Managed,
 * while range writes take their first item and count from TrySend, which subclasses override.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class MarkerBookmark<T>:DropDownButton where T: PowFixture
	{
		/// <summary>
		/// Search key reused by WithState, which sets its DisableCaches to the wanted position
		/// before searching.
		/// </summary>
		protected T ServerInstance = default(T);
		protected int Managed;
		protected int CurrentTable;
		protected bool Friendly;
		protected List<T> SButton;


		internal MarkerBookmark(int MaxCount):base()
		{
			Managed = MaxCount;
			Friendly = false;
			SButton = new List<T>();
		}

		protected void EqualsTests(T Item, int Index)
		{
			SButton[Index]= Item;
			Friendly = false;
		}

		internal T this[int Index]
		{
			get
			{
				return SButton[Index];
			}
			set
			{
				EqualsTests(value, Index);
			}
		}

		public PowFixture CopyValue(int Index)
		{
			return SButton[Index];
		}

		public int GetSemantics()
		{
			return SButton.Count;
		}

		/// <summary>
		/// Count capped at Managed, so 5 items with Managed 3 gives 3.
		/// </summary>
		public int NotAsync()
		{
			if (SButton.Count >= Managed) return Managed;
			return SButton.Count;
		}

		public bool Substitute()
		{
			return SButton.Count > Managed;
		}

		internal void GetSomeValue()
		{
			SButton.Clear();
		}

		internal void GetValidator()
		{
			SButton.Sort();
			Friendly = true;
		}

		internal bool WithState(int Position, ref int Index)
		{
			if (!Friendly) GetValidator();

			ServerInstance.DisableCaches = Position;
			// On a miss, BinarySearch returns the complement of the insertion point, so a key that
			// belongs between the second and third items gives ~2 and then Index 2.
			Index= SButton.BinarySearch(0, SButton.Count, ServerInstance, null);
			bool Found= Index >= 0;
			if (Index < 0) Index= ~Index;
			return Found;
		}

		private void WriteBreaks(DenialReason Writer, WValue SaveData, int First, int Count)
		{
			if (Count > 0)
			{
				GetValidator();
				int m = Count;

				Writer.GetNextFolding((ushort)CurrentTable, (ushort) (2 + Count * PowFixture.MaximumLength));
				Writer.NumberTest((ushort) m);
				for (int i = First; i < First + Count; i++) Writer.GetHeading(SButton[i].CanExecuteCopy(), PowFixture.MaximumLength); 
			}
		}

		protected virtual void TrySend(TXlsCellRange Range, ref int First, ref int Count)
		{
			// The base version writes nothing: First becomes -1 and Count stays at the caller's 0.
			GetValidator();
			First = -1;
		}

		internal static long OpenIdSelector(int Count)
		{
			if (Count == 0) return 0;
			// An empty list takes no space; otherwise it is 6 bytes plus MaximumLength per item.
			return 6 + Count * PowFixture.MaximumLength;
		}
		internal void InjectIntoCss(DenialReason Writer, WValue SaveData, TXlsCellRange Range)
		{
			if (Range == null) DecodeRot13(Writer, SaveData);
			else WriteToken(Writer, SaveData, Range);
		}

		internal void DecodeRot13(DenialReason Writer, WValue SaveData)
		{
			// Over the limit, an error is reported when ShowSelection is set and traced when
			// tracing is on; the write below then uses NotAsync, which caps the count at Managed.
			if (GetSemantics() > Managed) 
			{
				if (SaveData.ShowSelection)
					TSheetOptionsRecord.DecryptMessage(XlsErr.ErrTooManyPageBreaks);
				if (FlexCelTrace.Enabled)
				{
					FlexCelTrace.GetMetaInfo(new TXlsTooManyPageBreaksError(TSheetOptionsRecord.EmitSideEffect(XlsErr.ErrTooManyPageBreaks), Writer.IncludeMdc));
				}
			}

			WriteBreaks(Writer, SaveData, 0, NotAsync());
		}

		internal void WriteToken(DenialReason Writer, WValue SaveData, TXlsCellRange Range)
		{
			int BlockIndex = 0;
			int Count = 0;
			TrySend(Range, ref BlockIndex, ref Count);

			if (Count > Managed) 
			{
				if (SaveData.ShowSelection)
					TSheetOptionsRecord.DecryptMessage(XlsErr.ErrTooManyPageBreaks);
				else Count = Managed;

				if (FlexCelTrace.Enabled)
				{
					FlexCelTrace.GetMetaInfo(new TXlsTooManyPageBreaksError(TSheetOptionsRecord.EmitSideEffect(XlsErr.ErrTooManyPageBreaks), Writer.IncludeMdc));
				}
			}


			WriteBreaks(Writer, SaveData, BlockIndex, Count);
		}

		internal long WriteRowCount(TXlsCellRange Range)
		{
			if (Range == null) return TestNew();
			return PopScanbeam(Range);
		}

		internal long TestNew()
		{
			return OpenIdSelector(NotAsync());
		}

		internal long PopScanbeam(TXlsCellRange Range)
		{
			int Index = 0;
			int Count = 0;
			TrySend(Range, ref Index, ref Count);
			// Same cap as WriteToken applies, so the size matches what gets written.
			if (Count > Managed) Count = Managed;
			return OpenIdSelector(Count);
		}
		
		public abstract void FillType(int Start, int Offset, int Count, bool Flag);

	}
}
