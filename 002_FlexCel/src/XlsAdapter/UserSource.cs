/*
 * Holds a list of MockEndPoint chunks and forwards operations to each of them in index order.
 * SecurityType is set to 1 by every mutating call and by the three range-adjusting broadcasts
 * (TestClose, GetMembersImpl, GetLocalName), and nothing here resets it. VarWrapsVar and
 * GetChunkBytes pick a whole-list or a range-limited per-chunk call depending on whether the range
 * is null. RunAnimateHide fills this list with copies of another one.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class UserSource<T> where T : MockEndPoint
	{
		protected List<T> SafeSettlement;
		/// <summary>
		/// Raised to 1 after changes, and never lowered within this class, so readers can tell
		/// whether anything was modified since they last reset it.
		/// </summary>
		internal int SecurityType;

		internal UserSource()
		{
			SafeSettlement = new List<T>();
		}

        internal void InStates(T KeyContainer)
		{
            SecurityType = 1;
            SafeSettlement.Add(KeyContainer);
		}

        internal void LogData(int Screen, T StorageSize)
		{
			SecurityType = 1;
            SafeSettlement.Insert(Screen, StorageSize);
		}

		protected void SetAccept(T StatusBarText, int KnownKeys)
		{
			 SafeSettlement[ KnownKeys] = StatusBarText;
			SecurityType = 1;
		}

		internal T this[int DelegateToken]
		{
			get { return SafeSettlement[DelegateToken]; }
			set
			{
				SetAccept(value, DelegateToken);
			}

		}

		internal int Flatten
		{
			get
			{
				return  SafeSettlement.Count;
			}
		}

		internal void KeyDown1()
		{
			SecurityType = 1;
			 SafeSettlement.Clear();
		}

		internal void SumOfQueries(int CurrentContext)
		{
			SecurityType= 1;
			SafeSettlement.RemoveAt(CurrentContext);
		}

		/// <summary>
		/// Each source chunk is converted through NameConflict3 and appended with InStates. Copying
		/// a list onto itself is reported as an internal error first, because the loop reads the
		/// source count on every pass.
		/// </summary>
		internal void RunAnimateHide(UserSource<T> HttpResponse, Scanbeam RenderContext)
		{
			if (HttpResponse.SafeSettlement == SafeSettlement) 
				MongoException.ValidateYear(XlsErr.ErrInternal);

			SecurityType = 1;
			for (int i = 0; i < HttpResponse.Flatten; i++)
			{
                InStates((T)MockEndPoint.NameConflict3(HttpResponse[i], RenderContext));
			}
		}

		/// <summary>
		/// A null range selects EndOfLine5 on every chunk. Otherwise each chunk gets TestAbs with
		/// the range.
		/// </summary>
		internal void VarWrapsVar(SurfaceDiff ZoomComboBox, SortByBuilder InvokeAccessor, FlexCel.Core.TXlsCellRange TimesTriggered)
		{
			if (TimesTriggered == null) 
				IsMapped(ZoomComboBox, InvokeAccessor);
			else
				GetCategory(ZoomComboBox, InvokeAccessor, TimesTriggered);
		}

		private void IsMapped(SurfaceDiff LineTotal, SortByBuilder LockStatistics)
		{
			int total = Flatten;
			for (int i = 0; i < total; i++)
			{
				T currentChunk = this[i];
				currentChunk.EndOfLine5(LineTotal, LockStatistics);
			}
		}

		private void GetCategory(SurfaceDiff InvalidSlug, SortByBuilder SourceFile, FlexCel.Core.TXlsCellRange CreateDirs)
		{
			int total = Flatten;
			for (int i = 0; i < total; i++)
			{
				T currentChunk = this[i];
				currentChunk.TestAbs(InvalidSlug, SourceFile, CreateDirs);
			}
		}


		/// <summary>
		/// Sums the per-chunk sizes: OnEndWrite when no range is given, KeepRetrying limited to the
		/// range otherwise. The result is 0 for an empty list.
		/// </summary>
		internal long GetChunkBytes(FlexCel.Core.TXlsCellRange FeatureArgs)
		{
			if (FeatureArgs == null) return LoadStopped();
			return RegisterCache(FeatureArgs);
		}

		private long LoadStopped()
		{
			long res = 0;
			int total = Flatten;
			for (int i = 0; i < total; i++)
			{
				T currentChunk = this[i];
				res += currentChunk.OnEndWrite();
			}
			return res;
		}

		private long RegisterCache(FlexCel.Core.TXlsCellRange RetryCount)
		{
			long res = 0;
			int total = Flatten;
			for (int i = 0; i < total; i++)
			{
				T currentChunk = this[i];
				res += currentChunk.KeepRetrying(RetryCount);
			}
			return res;
		}


		/// <summary>
		/// The chunk count is read once before the loop, so every chunk present at the start
		/// receives the same SetPosition arguments.
		/// </summary>
		internal void TestClose(FlexCel.Core.TXlsCellRange ExternAlias, int ShouldReset, int SharedSet, int TextBrush, int CalculatedSize, FlexCel.Core.TRangeCopyMode ConsumedData, FlexCel.Core.TFlxInsertMode AttemptedValue, Scanbeam CompensationId)
		{
			SecurityType  = 1;
			int total = Flatten;
            for (int i = 0; i < total; i++)
			{
				T currentChunk = this[i];
				currentChunk.SetPosition(ExternAlias, ShouldReset, SharedSet, TextBrush, CalculatedSize, ConsumedData, AttemptedValue, CompensationId);
			}
		}

		internal void GetMembersImpl(FlexCel.Core.TXlsCellRange AcceptWildcard, int OnFirstWrite, int ArrayRank, Scanbeam Variance)
		{
			SecurityType = 1;
			int total = Flatten;
			for (int i = 0; i < total; i++)
			{
				T currentChunk = this[i];
				currentChunk.ClickAndWait(AcceptWildcard, OnFirstWrite, ArrayRank, Variance);
			}
		}

		internal void GetLocalName(FlexCel.Core.TXlsCellRange TestMember, int InnerException, int AsBoolean, Scanbeam CallCount)
		{
			SecurityType = 1;
			int total = Flatten;
			for (int i = 0; i < total; i++)
			{
				T currentChunk = this[i];
				currentChunk.EnqueueMessage(TestMember, InnerException, AsBoolean, CallCount);
			}
		}

		/// <summary>
		/// Unlike the other broadcasts, this one leaves SecurityType unchanged.
		/// </summary>
		internal void CreateBuffer(CommandHandler CommandTimeout)
		{
			int total = Flatten;
			for (int i = 0; i < total; i++)
			{
				T currentChunk = this[i];
				currentChunk.SetCount(CommandTimeout);
			}
		}
	}
}
