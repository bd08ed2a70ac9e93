/*
 * Keeps FloorFixture records in a List and applies bulk operations to them: NullAndString,
 * SendMail and OpenConnection each call one method on every element, in index order, with the same
 * arguments. Changes made through these methods set ReleaseExecute. Only GetCommandFor sets
 * HandCursor to true, and WriteTo clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	#region BlockContext
	/// <summary>
	/// Ordered list of records of type T with two state flags: HandCursor says the list is sorted
	/// by HandlerOnly, and ReleaseExecute is set by every change.
	/// </summary>
	internal class BlockContext<T>
		where T:FloorFixture
	{
		protected List<T> OverrideOnly;
		protected IComparer<T> HandlerOnly;

		protected bool HandCursor;
		protected bool ReleaseExecute;

		/// <summary>
		/// Starts with an empty list; ReleaseExecute keeps its default false until the first
		/// change.
		/// </summary>
		internal BlockContext()
		{
			HandCursor = false;
			OverrideOnly = new List<T>();
		}

		/// <summary>
		/// Appending can put an item out of comparer order, so the sorted flag is cleared.
		/// </summary>
		internal void WriteTo(T Filepath)
		{
			OverrideOnly.Add(Filepath);
			HandCursor = false;
			ReleaseExecute = true;
		}

		internal void YahooFinance(int IncludeMdc, T SelectedNodes)
		{
			OverrideOnly.Insert(IncludeMdc, SelectedNodes);
			ReleaseExecute = true;
		}

		/// <summary>
		/// The indexer setter goes through here, so replacing an element also counts as a change.
		/// </summary>
		protected void TryFinally(T AreChanged, int Recovering)
		{
			OverrideOnly[Recovering] = AreChanged;
			ReleaseExecute = true;
		}

		internal T this[int TimeoutDefault]
		{
			get {return OverrideOnly[TimeoutDefault];}

			set
			{
				TryFinally(value, TimeoutDefault);
			}
		}

		internal int IsSprite
		{
			get
			{
				return OverrideOnly.Count;
			}
		}

		internal void NullAndString(FlexCel.Core.TXlsCellRange OpenDocuments, int RotationX, int BasisSet, MessageSender ImagePathName, bool ShouldBeMapped)
		{
			for (int n = 0; n < IsSprite; n++)
			{
				this[n].SetAutoIndexId(OpenDocuments, RotationX, BasisSet, ImagePathName, ShouldBeMapped);
			}
		}

		internal void SendMail(FlexCel.Core.TXlsCellRange LastException, int TestProperty1, int Twitter, MessageSender ShowSpinner)
		{
			for (int n = 0; n < IsSprite; n++)
			{
				this[n].TestNotEquals(LastException, TestProperty1, Twitter, ShowSpinner);
			}
		}

		internal void OpenConnection(string NonSerialized, string FooValue)
		{
			for (int n = 0; n < IsSprite; n++)
			{
				this[n].GetDictionary(NonSerialized, FooValue);
			}
		}

		internal void GetCommandFor()
		{
			// Sorts in place with HandlerOnly, then records that the list is ordered.
			OverrideOnly.Sort(HandlerOnly);
			HandCursor = true;
			ReleaseExecute = true;
		}

		internal void MinimumMaximum(int AppConfig)
		{
			// List.RemoveAt throws ArgumentOutOfRangeException for an index outside 0..Count-1,
			// and the flag is then left unchanged.
			OverrideOnly.RemoveAt(AppConfig);
			ReleaseExecute = true;
		}

		internal void TextView1(T FailCounter)
		{
			// Removes only the first equal item, and sets ReleaseExecute when one is removed.
			if (OverrideOnly.Remove(FailCounter)) ReleaseExecute = true;
		}


	}
	#endregion
}
