/*
 * Keeps a list of T and calls SetInModule after items are added or set, and ImportRuleSet before
 * items are removed or replaced. Subclasses override these two hooks to track membership.
 * HttpImageShown records whether the list is known to be sorted. Appends, replacements and copies
 * clear it, and RunAll and RenewLeaseImpl sort lazily before searching. OnScrollEvent copies
 * another list item by item through EatException. The size properties and the two broadcast
 * methods skip null entries.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class MvxApplication<T> : CecilPdbAddin where T : PdbFunction
	{
		protected bool HttpImageShown;
		protected List<T> Statements;

		internal MvxApplication()
		{
			HttpImageShown = true;
			Statements = new List<T>();
		}

		/// <summary>
		/// SetInModule receives the new last index, NumberToLimit - 1, because the item is already
		/// in the list.
		/// </summary>
		internal void MiDarkRed(T NullableInt)
		{
		   Statements.Add(NullableInt);
			SetInModule(NullableInt, NumberToLimit - 1);
			if (HttpImageShown) HttpImageShown = false;
		}

		internal void AddAndClause(int VirtualMember, T Shortened)
		{
			Statements.Insert(VirtualMember, Shortened);
			SetInModule(Shortened, VirtualMember);

		}

		/// <summary>
		/// ImportRuleSet runs on the old item only when it is non-null. SetInModule runs on the new
		/// one only when it is non-null, so assigning null is a plain removal from tracking that
		/// keeps the slot.
		/// </summary>
		protected void MainSetup(T DefaultLabel, int IsOnce)
		{
			if (Statements[IsOnce] != null) ImportRuleSet(Statements[IsOnce], IsOnce);
			Statements[IsOnce] = DefaultLabel;
			HttpImageShown = false;
			if (DefaultLabel != null) SetInModule(DefaultLabel, IsOnce);
		}

		internal T this[int IsAbsoluteUrl]
		{
			get { return Statements[IsAbsoluteUrl]; }
			set
			{
				MainSetup(value, IsAbsoluteUrl);
			}
		}

		internal virtual void Unnormalize(int SendFailureIn)
		{
			ImportRuleSet(Statements[SendFailureIn], SendFailureIn);
			Statements.RemoveAt(SendFailureIn);
		}

		internal virtual void SetInModule(T Valuefff, int SubClassMaps)
		{}

		internal virtual void ImportRuleSet(T Succeeded, int KeysPerIndex)
		{ }

		internal int NumberToLimit
		{
			get
			{
				return Statements.Count;
			}
		}

		/// <summary>
		/// Hooks run from the last index down to 0 with each item's original index, and the list is
		/// emptied only after every hook has run.
		/// </summary>
		public virtual void RemovePaging()
		{
			for (int i = NumberToLimit - 1; i >= 0; i--)
			{
				ImportRuleSet(Statements[i], i);
			}
			Statements.Clear();
		}

		internal virtual void NewSet()
		{
			Statements.Sort();
			HttpImageShown = true;
		}


        internal void RenewLeaseImpl()
		{
            if (!HttpImageShown) NewSet();
		}

		/// <summary>
		/// The search runs on a sorted list. ParseUseMaster returns the match index or the
		/// insertion point. For example, searching b in [a, c] makes BinarySearch return ~1, so the
		/// method returns false with ParseUseMaster set to 1.
		/// </summary>
		internal bool RunAll(T NavigateToData, ref int ParseUseMaster)
		{
            if (!HttpImageShown) NewSet();
			ParseUseMaster = Statements.BinarySearch(0, Statements.Count, NavigateToData, null);

			bool Result = ParseUseMaster >= 0;
			if (ParseUseMaster < 0) ParseUseMaster = ~ParseUseMaster;
			return Result;
		}

		protected virtual T EatException(T ThisParameter, Scanbeam IsRuntime)
		{
			return (T)PdbFunction.BlobTraffic(ThisParameter, IsRuntime);
		}

		internal virtual void OnScrollEvent(MvxApplication<T> ParentItem, Scanbeam RegistrantName)
		{
			// Copying a list into itself is an internal error.
			if (ParentItem != null && ParentItem.Statements == Statements) MongoException.ValidateYear(XlsErr.ErrInternal);

			if (ParentItem != null)
			{
				// Capacity grows once for the whole copy, so the appends below do not reallocate
				// one by one.
				Statements.Capacity += ParentItem.NumberToLimit;
				HttpImageShown = false;
				for (int i = 0; i < ParentItem.NumberToLimit; i++)
				{
					T Valuefff = EatException(ParentItem[i], RegistrantName);
					Statements.Add(Valuefff);
					SetInModule(Valuefff, NumberToLimit - 1);
				}
			}
		}

		internal virtual long EllipseOffset
		{
			get
			{
				// Entries are summed from last to first, and null entries count as zero.
				int complexResult = 0;
				for (int j = NumberToLimit - 1; j >= 0; j--)
				{
					T result = Statements[j];
					if (result != null) complexResult += result.GetJsonPath();
				}
				return complexResult;
			}

		}
		internal virtual long Issued
		{
			get
			{
				int complexResult = 0;
				for (int j = NumberToLimit - 1; j >= 0; j--)
				{
					T result = Statements[j];
					if (result != null) complexResult += result.LastSearch2();
				}
				return complexResult;
			}
		}

		public virtual void IntToHex(SurfaceDiff VersionMinor, SortByBuilder IsClass, int IsUndecided)
		{
			int total = Statements.Count;
			for (int i = 0; i < total; i++)
			{
				T s = Statements[i];
				if (s != null) s.WriteObject(VersionMinor, IsClass, IsUndecided);
			}
		}

		public virtual void NextToken(Negotiator HasBounds, int DateTimeValue, DepObjFixture IsConstructor)
		{
			int total = Statements.Count;
			for (int i = 0; i < total; i++)
			{
				T s = Statements[i];
				if (s != null) s.FillList(HasBounds, DateTimeValue, IsConstructor);
			}
		}
	}
}
