/*
 * Generic list of IsAjaxRequest items that reports items entering and leaving through the
 * IsInStepRanges and CreateViews hooks and tracks whether the list is sorted. ErrLogger starts
 * true for the empty list and is cleared by appends, replacements and bulk copies; lookups then
 * sort through ConvertLambda before a binary search. AtomHeadOfWord appends copies of another
 * list, while RemoveJob, WithMany, MinifyOutput and Canvas walk the items, skipping nulls, to
 * write them or sum their sizes.
 */
using System;
using System.Collections.Generic;
namespace FlexCel.XlsAdapter
{
	internal class RoleIds<T> : IsMatch where T: IsAjaxRequest
	{
		/// <summary>
		/// True while the list is known to be sorted; when it is false, lookups sort before
		/// searching.
		/// </summary>
		protected bool ErrLogger;

		private readonly List<T> FloatRect;

		internal RoleIds()
			: base()
		{
			ErrLogger = true;
            FloatRect = new List<T>();
		}

		internal void Method1(T IsConnecting)
		{
			FloatRect.Add(IsConnecting);

			//Following the Principle of Least Surprise, we have to declare owner even
			//if we won't use it ourselves.
			IsInStepRanges(IsConnecting, FireTimestamp - 1);
			// A single append can break the order, so the sorted flag is cleared.
			if (ErrLogger) ErrLogger = false;
		}

		internal void ColumnText16(int HasBeenFlushed, T TheGuid2)
		{
			FloatRect.Insert(HasBeenFlushed, TheGuid2);
			IsInStepRanges(TheGuid2, HasBeenFlushed);
		}

		protected void GetSoundEx(T ClientMode, int IsWarning)
		{
			// The old item is reported as leaving before the new one takes its slot, and a null
			// new item is not reported.
			if (FloatRect[IsWarning] != null) CreateViews(FloatRect[IsWarning], IsWarning);

			FloatRect[IsWarning] = ClientMode;

			ErrLogger = false;
			if (ClientMode != null) IsInStepRanges(ClientMode, IsWarning);
		}

		internal T this[int IconSize]
		{
			get
			{
				return FloatRect[IconSize];
			}
			set
			{
				GetSoundEx(value, IconSize);
			}
		}

		internal virtual void UnscheduleJobs(int DrawFrame)
		{
			//We should not pass a null owner on insert. Derived classes that need to update the owner here can check
			//it is not null before using it.
			CreateViews(FloatRect[DrawFrame], DrawFrame);
			FloatRect.RemoveAt(DrawFrame);
		}

        internal virtual void IsInStepRanges(T ArchiveEvery, int IsMethodOwned)
        {
		}

        internal virtual void CreateViews(T IsGuid, int TypeRequested)
        {
        }

		internal int FireTimestamp
		{
			get
			{
				return FloatRect.Count;
			}
		}

		public virtual void AddConstructor()
		{
			// Items are released from last to first, so each hook call still gets the item's
			// current index.
			for (int i = FireTimestamp - 1; i >= 0; i--)
            {
                CreateViews(FloatRect[i], i);
			}
			FloatRect.Clear();
		}

		internal virtual void ConvertLambda()
		{
			// List.Sort uses the items' default comparer, so T must be comparable or Sort throws
			// InvalidOperationException.
			FloatRect.Sort();
			ErrLogger = true;
		}

		internal void Substitute1()
		{
			if (!ErrLogger)
			{
				ConvertLambda();
			}
		}

		internal bool SlashName(T OutputFiles,out int ReplyEmails)
		{
			if (!ErrLogger)
			{
				ConvertLambda();
			}

			// The null comparer means the default one, the same order Sort used.
			ReplyEmails = FloatRect.BinarySearch(0, FloatRect.Count, OutputFiles, null);
			bool Result = ReplyEmails >= 0;
			// A miss comes back as the complement of the insertion point and is turned into that
			// index; for example -3 becomes 2.
			if (ReplyEmails < 0) ReplyEmails = ~ReplyEmails;
			return Result;
		}

		protected virtual T MaybeInit(T MailService, FileInfoHelper TestProperty1)
		{
			return (T)(object)IsAjaxRequest.Connect(MailService, TestProperty1);
		}

		internal virtual void AtomHeadOfWord(RoleIds<T> FooValueBar, FileInfoHelper HasWarnings)
		{
			if (FooValueBar != null)
			{
				// Copying from a list that shares the same storage is rejected through JobsPaused
				// with ErrInternal.
				if (FooValueBar.FloatRect == FloatRect)
				{
					MapReader.JobsPaused(XlsErr.ErrInternal);
				}

				// Capacity is raised once, up front, so the appends below don't grow the list
				// repeatedly.
				FloatRect.Capacity += FooValueBar.FireTimestamp;
				ErrLogger = false;
				for (int i = 0; i < FooValueBar.FireTimestamp; i++)
				{
					// Each item goes through MaybeInit, which by default calls
					// IsAjaxRequest.Connect with the context, so derived lists can change how
					// copies are made.
					T Copy = this.MaybeInit(FooValueBar[i], HasWarnings);
					FloatRect.Add(Copy);
					this.IsInStepRanges(Copy, FireTimestamp - 1);
				}
			}
		}

		internal virtual long MinifyOutput
		{
			get
			{
				// Null slots are skipped rather than counted.
				int Result = 0;
				for (int i = FireTimestamp - 1; i >= 0; i--)
				{
					T Value = FloatRect[i];
					if (Value != null) Result += Value.EnterStopped();
				}

				return Result;
			}
		}

		internal virtual long Canvas
		{
			get
			{
				int Result = 0;
				for (int i = FireTimestamp - 1; i >= 0; i--)
				{
					T Value = FloatRect[i];
					if (Value != null) Result += Value.SameSign();
				}

				return Result;
			}
		}


		public virtual void RemoveJob(TXFRecordFields WhenExpression, JsonArray InLock, int ReturnTo)
		{
			// The count is read once before the loop.
			for (int i = FloatRect.Count, j = 0; j < i; j++)
			{
				T Field = FloatRect[j];
				if (Field != null) Field.EndChangeLease(WhenExpression, InLock, ReturnTo);
			}
		}

		public virtual void WithMany(MyTable MaximumLength, int MetadataType, ListDependency Subdomain)
		{
			for (int i = FloatRect.Count, j = 0; j < i; j++)
			{
				T Field = FloatRect[j];
				if (Field != null) Field.AddAsDetail(MaximumLength, MetadataType, Subdomain);
			}
		}
	}
}
