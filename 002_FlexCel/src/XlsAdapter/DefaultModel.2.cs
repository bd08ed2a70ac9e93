/*
 * Wraps a list of ObjectName items and tracks whether it is sorted, so lookups can binary search
 * without sorting on every call. Subclasses hook AddExtension when an item enters a slot and
 * LoggedCatch when one leaves, and each hook receives the item's index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class DefaultModel<T> : LessEngine where T: ObjectName
	{
		#region Variables
		/// <summary>
		/// True while the list is known to be sorted. It starts true because an empty list is
		/// sorted, and appends and replacements clear it.
		/// </summary>
		protected bool HashVal;
		private List<T> IsAttached;
		#endregion

		#region Public Methods
		internal DefaultModel()
		{
			HashVal = true;
			IsAttached = new List<T>();
		}

		/// <summary>
		/// Appends at the end, so after the Add the new item's index passed to AddExtension is
		/// Subdomain - 1.
		/// </summary>
		internal void ReadEventsTill(T MasterStatus)
		{
			IsAttached.Add(MasterStatus);
			AddExtension(MasterStatus, Subdomain - 1);
			if (HashVal)
			{
				HashVal = false;
			}
		}

		internal void SeekRandomly(int TestProperty1, T MetaInfo)
		{
			IsAttached.Insert(TestProperty1, MetaInfo);
			AddExtension(MetaInfo, TestProperty1);
		}

		/// <summary>
		/// Notifies the removal of the old item before overwriting the slot, then notifies the new
		/// item. A null on either side skips that side's hook.
		/// </summary>
		protected void Invalidate(T CountChanging, int Remaining)
		{
			if (IsAttached[Remaining] != null) LoggedCatch(IsAttached[Remaining], Remaining);
			IsAttached[Remaining] = CountChanging;
			HashVal = false;
			if (CountChanging != null) AddExtension(CountChanging, Remaining);
		}

		internal T this[int CanShutdown]
		{
			get
			{
				return IsAttached[CanShutdown];
			}
			set
			{
				Invalidate(value, CanShutdown);
			}
		}

		/// <summary>
		/// The hook runs while the item is still in the list, before RemoveAt shifts every later
		/// item down by one index.
		/// </summary>
		internal virtual void OnPoolDisposed(int Flushes)
		{
			LoggedCatch(IsAttached[Flushes], Flushes);
			IsAttached.RemoveAt(Flushes);
		}

		internal virtual void AddExtension(T Duration, int MinusOne)
		{
		}

		internal virtual void LoggedCatch(T CanToggle, int StepExpression)
		{
		}

		#region I
		internal int Subdomain
		{
			get
			{
				return IsAttached.Count;
			}
		}

		/// <summary>
		/// Notifies each item from the last index to the first, then empties the list in one step.
		/// </summary>
		public virtual void PauseTrigger()
		{
			for (int w = Subdomain - 1; w >= 0;w-- )
			{
				LoggedCatch(IsAttached[w], w);
			}
			IsAttached.Clear();
		}

		#endregion

		#region II
		internal virtual void GetFullGreedy()
		{
			IsAttached.Sort();
			HashVal = true;
		}

		internal void CommuteRoot()
		{
			if (!HashVal) GetFullGreedy();
		}

		/// <summary>
		/// On a miss, BinarySearch returns the bitwise complement of the insertion point, and this
		/// line undoes it. For example, searching for 6 in [2, 5, 9] returns -3, and ~(-3) gives 2,
		/// the index where 6 belongs.
		/// </summary>
		internal bool DoesFileExist(T PeopleList, ref int LocalFileName)
		{
			if (!HashVal) GetFullGreedy();
			LocalFileName = IsAttached.BinarySearch(0, IsAttached.Count, PeopleList, null);
			bool Found = (LocalFileName >= 0);
			if (!Found) LocalFileName = ~LocalFileName;
			return Found;
		}

		#endregion

		protected virtual T ResetHistogram(T CursorID, Employee AnotherId)
		{
			return (T)ObjectName.TryDequeue(CursorID, AnotherId);
		}

		/// <summary>
		/// Copying a list into itself raises an internal error. Each copy gets its index in this
		/// list.
		/// </summary>
		internal virtual void IsIgnored(DefaultModel<T> RequiredInput, Employee AsBsonDocument)
		{
			if (RequiredInput != null && RequiredInput.IsAttached == IsAttached) LeafLong.SeatGrid(XlsErr.ErrInternal);
			if (RequiredInput != null)
			{
				// Capacity is raised once up front so that the appends below do not reallocate
				// repeatedly.
				IsAttached.Capacity += RequiredInput.Subdomain;
				for (int i = 0; i < RequiredInput.Subdomain; i++)
				{
					T c = ResetHistogram(RequiredInput[i], AsBsonDocument);
					IsAttached.Add(c);
					AddExtension(c, Subdomain - 1);
				}
			}

		}

		internal virtual long LevelOrdinal
		{
			get
			{
				// Sums ServerStatus over the non-null entries; an empty list gives 0.
				int size = 0;
				for (int i = Subdomain - 1; i >= 0; i--)
				{
				    T Entry = IsAttached[i];
					if (Entry != null) size += Entry.ServerStatus();
				}
				return size;
			}
		}
		internal virtual long NextActionTime
		{
			get
			{
				int size = 0;
				for (int i = Subdomain - 1; i >= 0; i--)
				{
				    T Entry = IsAttached[i];
					if (Entry != null) size += Entry.SafeToString();
				}
				return size;
			}
		}


		public virtual void AddColumns(EntityDTO Contact, OwinConstants ImageUrl, int FailureReason)
		{
			int count = IsAttached.Count;
			for (int i = 0; i < count; i++)
			{
			    T Entry = IsAttached[i];
				if (Entry != null) Entry.BookmarkAdded(Contact, ImageUrl, FailureReason);

			}

		}

		#region XLS
		public virtual void OutlineEvent(BsonMemberMap AppGuid, int LocalTime, MessageBase VisualLines)
		{


			int count = IsAttached.Count;
			for (int i = 0; i < count; i++)
			{
			    T Entry = IsAttached[i];
				if (Entry != null) Entry.EmptyValueTest(AppGuid, LocalTime, VisualLines);
			}
		}
		

		#endregion

		#endregion

	}
}
