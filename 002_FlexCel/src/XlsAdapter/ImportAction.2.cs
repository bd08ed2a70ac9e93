using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Internal Classes
	/// <summary>
	/// Ordered list of records; CallbackData is true only while the list is known to be sorted, and
	/// any add or replace clears it, except the first add into an empty list.
	/// </summary>
	internal class ImportAction<T> : EventResult where T: FileInfoHelper
	{
		protected bool CallbackData;
		protected List<T> LastCheck;
		internal ImportAction()
		{
			this.CallbackData = true;
			this.LastCheck = new List<T>();
		}

		internal void GetLanguage(T ValueFormatCodes)
		{
			LastCheck.Add(ValueFormatCodes);
			// The new item's index is Count-1, read after the Add.
			this.ApplyModifiers(ValueFormatCodes, OnFirstWrite - 1);
			if (CallbackData) this.CallbackData= false;
		}
      
		internal void GetMonitorInfo(int KnownTypes, T WaitNow)
		{
			// Inserting shifts later items, yet only the inserted item is reported to
			// ApplyModifiers.
			LastCheck.Insert(KnownTypes, WaitNow);
			this.ApplyModifiers(WaitNow, KnownTypes);
		}
      
		protected void ShowErrorImage(T UIApp, int IsBlocking)
		{
			// The old item is reported as removed before the new one takes its slot; a null old or
			// new item is not reported.
			if (LastCheck[IsBlocking] != null) this.IndentLine(LastCheck[IsBlocking], IsBlocking);
			LastCheck[IsBlocking] = UIApp;
			this.CallbackData = false;
			if (UIApp !=null) this.ApplyModifiers(UIApp, IsBlocking);
		}
      
		internal T this[int insert]
		{
			get
			{
				return LastCheck[insert];
			}
			set
			{
				ShowErrorImage(value, insert);
			}
		}

		internal virtual void AsStream(int i)
		{
			this.IndentLine(LastCheck[i], i);
			LastCheck.RemoveAt(i);
		}
      
		//redefine this to add data to a collection after c was added with Add(c)
		internal virtual void ApplyModifiers(T SFields, int CWrite)
		{
		}
      
		//Redefine this to remove data to a collection before c was removed with Remove()
		internal virtual void IndentLine(T TokenWired, int RunsCount)
		{

		}
      
		internal int OnFirstWrite
		{
			get
			{
				return LastCheck.Count;
			}
		}
      
		public virtual void MapWithRemap4()
		{
			// Items are reported from last to first, then the list is cleared.
			for (int i = OnFirstWrite - 1; i >= 0; i--)
			{
				IndentLine(LastCheck[i], i);
			}
			LastCheck.Clear();
		}
      
		//you can redefine this to optimize your sort if you (_always_) sort the list in a particular sorted order.
		internal virtual void GetRwDataRVA()
		{
			LastCheck.Sort();
			this.CallbackData = true;
		}

		internal void AsLinked()
		{
			// Sorts only when the list may be out of order.
			if (!CallbackData) GetRwDataRVA();

		}

		internal bool SetVersion(T ComRoutineInt, ref int callingstep)
		{
			if(!CallbackData)
			{
				GetRwDataRVA();
			}

			// Not found returns the bitwise complement of the insertion point, so ~ gives where
			// the item would go: -3 becomes index 2.
			callingstep= LastCheck.BinarySearch(0, LastCheck.Count, ComRoutineInt, null); 
			bool ret = callingstep>=0;
			if (callingstep<0) callingstep=~callingstep;
			return ret;
		}


		protected virtual T BeginDocument(T ss, ChainForwarder tpei)
		{
			return (T)FileInfoHelper.FromOrdinal(ss, tpei);
		}

		//Copies the whole list. If you use ref collections, override this and perform a deep copy in this method.
		internal virtual void GetReason(ImportAction<T> NextPoll, ChainForwarder CurrentKeys)
		{
			if (NextPoll != null && NextPoll.LastCheck == LastCheck) XmlProcessor.SaveToStream(XlsErr.ErrInternal);

			if (NextPoll != null)
			{
				// Copied items are appended after existing ones, and ApplyModifiers receives the
				// new position.
				LastCheck.Capacity += NextPoll.OnFirstWrite;
				this.CallbackData = false;
				for (int i = 0; i < NextPoll.OnFirstWrite; i++)
				{
					T Trans = BeginDocument(NextPoll[i], CurrentKeys);
					LastCheck.Add(Trans);
					this.ApplyModifiers(Trans, OnFirstWrite - 1);
				}
			}
		}


		internal virtual long TopMessage
		{
			get
			{
				// Sums in an int, so a total past int.MaxValue overflows before widening to long.
				int Result = 0;
				for (int i = OnFirstWrite - 1; i >= 0 ; i--)
				{
					T DestFcel = LastCheck[i];
					if (DestFcel != null)
					{
						Result += DestFcel.FindWord3();
					}
				}
				return Result;
			}
		}

		internal virtual long RewriteHtml
		{
			get
			{
				int size = 0;
				for (int i = OnFirstWrite - 1; i >= 0 ; i--)
				{
					T Head = LastCheck[i];
					if (Head != null)
					{
						size += Head.AdvanceStage();
					}
				}
				return size;
			}
		}
      
		public virtual void CompareBinary(UriIdentifier TagName, LeafCmplx64 _noInitData, int Index)
		{
			int aCount = LastCheck.Count;
			for(int i=0; i<aCount;i++)
			{
				T f = LastCheck[i];
				if (f != null) f.DeleteText(TagName, _noInitData, Index);
			}

		}

		public virtual void CommandRan2(NodeOutput FileName, int StepCount, PopupBehavior KnownCommon)
		{
			int aCount = LastCheck.Count;
			for(int i=0; i<aCount;i++)
			{
				T f = LastCheck[i];
				if (f != null) f.GetUsing(FileName, StepCount, KnownCommon);
			}
		}
	}
    #endregion
}
