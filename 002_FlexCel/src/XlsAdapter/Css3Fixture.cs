using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
#if MONOTOUCH
using Boolean = System.Boolean;
using Char = System.Char;
using String  = System.String;
using Int32 = System.Int32;
#endif
namespace FlexCel.XlsAdapter
{
	#region Heap

	//This is used for Cases where we are reading the file backwards.

	internal abstract class Css3Fixture<T> : TracedNode
		where T : ServiceControl
	{
		protected int ColumnEntryId;
		protected T NewPosition = default(T);
		protected int SWButton;
		protected bool FailOnLoad;
		protected List<T> DarkGray;

		public abstract void ReaderRead(int Updates, int TokenPosition, int BeginColumn, bool SizeOnDisk);

		internal Css3Fixture(int InvalidXri)
		{
			this.ColumnEntryId = InvalidXri;
			this.FailOnLoad = false;
			this.DarkGray = new List<T>();
		}

		protected void GetPrecedence(T Updated, int IsXrds)
		{
			this.DarkGray[IsXrds] = Updated;
			this.FailOnLoad = false;
		}

		internal T this[int CryptoKey]
		{
			get
			{
				return (T)this.DarkGray[CryptoKey];
			}
			set
			{
				GetPrecedence(value, CryptoKey);
			}
		}

		public ServiceControl VisitField(int AsInt64)
		{
			return (ServiceControl)DarkGray[AsInt64];
		}

		public int CronSchedule()
		{
			return DarkGray.Count;
		}

		public int GetFullText()
		{
			if (DarkGray.Count >= ColumnEntryId) return ColumnEntryId;
			return DarkGray.Count;
		}

		public bool GetCastType()
		{
			return DarkGray.Count > ColumnEntryId;
        }

        internal void AnchorPoint2()
        {
            DarkGray.Clear();

        }

        internal void MultiModules()
        {
            DarkGray.Sort();
            FailOnLoad = true;
        }

		internal bool GetAncestors(int PurgingStore, ref int Values2)
		{
			if (!FailOnLoad) MultiModules();

			NewPosition.Localities = PurgingStore;
			Values2 = DarkGray.BinarySearch(0, DarkGray.Count, NewPosition, null);
			bool result = Values2 >= 0;
			if (Values2 < 0) Values2 = ~Values2;			
			return result;
		}

	
		private void RevertToSelf(InternalType DisabledMode, Negotiator DummyProp, int Dropped, int BigNumber)
		{
			if (BigNumber > 0)
			{
				this.MultiModules();
				int toWrite = BigNumber;
				DisabledMode.DecompileType((ushort)this.SWButton, (ushort)(2 + BigNumber * ServiceControl.SubMissing));
				DisabledMode.VolatileField((ushort)toWrite);

				for (int i = Dropped; i < Dropped + BigNumber; i++)
				{
					DisabledMode.CreateObject(DarkGray[i].TryReadBoolean(), ServiceControl.SubMissing);
				}
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		protected virtual void LocalTimeTest(FlexCel.Core.TXlsCellRange Deletejob, ref int TimeLocked, ref int Successors)
		{
			this.MultiModules();
			TimeLocked = -1;
		}

		internal static long OnRender(int IsPrimitive)
		{
			if (IsPrimitive == 0) return 0;
			return 6 + IsPrimitive * ServiceControl.SubMissing;
		}

		internal void TurnOffLogging(InternalType MainRuleSet, Negotiator Combine, FlexCel.Core.TXlsCellRange HttpGone)
        {
			if (HttpGone == null) CanExecuteUndo(MainRuleSet, Combine);
			else GuessType(MainRuleSet, Combine, HttpGone);
		}

		internal void CanExecuteUndo(InternalType IsDebugEnabled, Negotiator InsertMode)
		{
			if (CronSchedule() > ColumnEntryId)
			{
				if (InsertMode.SubSomething)
					ThreadSafeList.IsNullOrZero(XlsErr.ErrTooManyPageBreaks);

				if (FlexCelTrace.Enabled)
					FlexCelTrace.RSeqCountWorks(new TXlsTooManyPageBreaksError(ThreadSafeList.CheckColor(XlsErr.ErrTooManyPageBreaks), IsDebugEnabled.ArrowVisible));

			}

			RevertToSelf(IsDebugEnabled, InsertMode, 0, GetFullText());
		}

		internal void GuessType(InternalType InitLocals, Negotiator ActionMethod, FlexCel.Core.TXlsCellRange BirthDay)
		{
			int a = 0;
			int testRow = 0;
			this.LocalTimeTest(BirthDay, ref a, ref testRow);
			if (testRow > ColumnEntryId)
			{
				if (ActionMethod.SubSomething)
					ThreadSafeList.IsNullOrZero(XlsErr.ErrTooManyPageBreaks);
				else
					testRow = ColumnEntryId;

				if (FlexCelTrace.Enabled)
					FlexCelTrace.RSeqCountWorks(new TXlsTooManyPageBreaksError(ThreadSafeList.CheckColor(XlsErr.ErrTooManyPageBreaks), InitLocals.ArrowVisible));
			}

			RevertToSelf(InitLocals, ActionMethod, a, testRow);

		}

		internal long DoEscapeTest(FlexCel.Core.TXlsCellRange ContentToShow)
		{
			if (ContentToShow == null) return this.GetSummary();
			return this.MultipleDots(ContentToShow);
		}


		internal long GetSummary()
		{
			return Css3Fixture<T>.OnRender(GetFullText());
		}

		internal long MultipleDots(FlexCel.Core.TXlsCellRange IsTypeBuilder)
		{
			int i = 0;
			int max = 0;
			this.LocalTimeTest(IsTypeBuilder, ref i, ref max);
			if (max > ColumnEntryId) max = ColumnEntryId;
			return Css3Fixture<T>.OnRender(max);
		}


	}
	#endregion


}
