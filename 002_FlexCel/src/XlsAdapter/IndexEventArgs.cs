/*
 * Wraps a list of items derived from Quoted and tracks two flags about it. RedirectMethod becomes
 * true only when ConvertEvent sorts the list, and ListBlobsImpl clears it. PendingCalls is set by
 * each mutation here, including index assignment, insertion, removal by index and sorting, and
 * this class never clears it. Forward1, TestAdd and SeqToTypeArray pass the same arguments to each
 * item in index order.
 */
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// This class holds lists of objects and some information about them.
	/// </summary>
	internal class IndexEventArgs<T> where T: Quoted
	{

		#region Variables

		protected List<T> NextLabelIndex;
		/// <summary>
		/// This class never assigns this field. If it stays null, List.Sort uses the default
		/// comparer for T.
		/// </summary>
		protected IComparer<T> Unreachable;
		protected bool RedirectMethod;

        protected bool PendingCalls;
		#endregion

		#region Constructors

		/// <summary>
		/// Builds an internal list.
		/// </summary>
		internal IndexEventArgs()
		{
			RedirectMethod = false;
			NextLabelIndex = new List<T>();
		}

		#endregion

		#region Methods
		
		internal void ListBlobsImpl(T OrderbyToken)
		{
			NextLabelIndex.Add(OrderbyToken);
            RedirectMethod = false; 
			PendingCalls = true;
		}

		internal void TestGroupJoin(int ShippingCode, T PropertyNotSet)
		{
			NextLabelIndex.Insert(ShippingCode, PropertyNotSet);
			PendingCalls = true;
		}


		protected void ToSpeakString(T MyselfConst, int AttemptedValue)
		{
            NextLabelIndex[AttemptedValue] = MyselfConst;
			PendingCalls = true;
		}
		#endregion

		#region Properties

		internal T this[int IsSkip]
		{
			get
			{
				return NextLabelIndex[IsSkip];
			}
			set
			{
				// Assignment goes through ToSpeakString, so setting an item also raises
				// PendingCalls.
				ToSpeakString(value, IsSkip);
			}
		}

		internal int BotServices
		{
			get
			{
				return NextLabelIndex.Count;
			}
		}

        internal void Forward1(TXlsCellRange MouseSelection, int AsToken, int ForeignKeysSql, FakePolicy3 QueryCompleted, bool Dialogs)
        {
            // BotServices is read on every pass, so items added to the list during the loop are
            // also visited.
            for (int i = 0; i < BotServices; i++)
            {
                this[i].GetCaretLine(MouseSelection, AsToken, ForeignKeysSql, QueryCompleted, Dialogs);
            }
        }

        internal void TestAdd(TXlsCellRange Iterations, int FakeEvents, int BoolProperty, FakePolicy3 ShouldRefresh)
        {
            for (int i = 0; i < BotServices; i++)
            {
                this[i].TestBeginArray(Iterations, FakeEvents, BoolProperty, ShouldRefresh);
            }
        }

		internal void SeqToTypeArray(string FaultedMessage, string ResultUrl)
		{
			for (int i = 0; i < BotServices; i++)
			{
				this[i].DoCallback(FaultedMessage, ResultUrl);
			}
		}


        internal void ConvertEvent()
        {
            NextLabelIndex.Sort(Unreachable);
            RedirectMethod = true;
			PendingCalls = true;
        }
		#endregion
	
		internal void EnterReadLock(int DaysFormat)
        {
            NextLabelIndex.RemoveAt(DaysFormat);
			PendingCalls = true;

        }

        /// <summary>
        /// Removal sets the pending flag when an item is removed, like removal by index.
        /// </summary>
        internal void MergeStatus(T ProcessId)
        {
            // Remove returns false when the item is absent. In that case the flag keeps its value
            // and no exception is thrown.
            if (NextLabelIndex.Remove(ProcessId)) PendingCalls = true;
       	}
    }
}
