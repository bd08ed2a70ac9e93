/*
 * Holds a list of VimUtil items, a limit MethodImpl on how many are written, and a flag telling
 * whether the list is sorted. GetClassID and the write path both sort first when needed. Replace3
 * writes either the whole list or, for a range, the start and count that ItemQuestion3 reports. It
 * checks that count against the limit and hands the result to DelayBind. ItemEqual1 returns the
 * matching size through EncryptMessage.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter

{
	internal abstract class SqlDataContext<T>: LoggedEndpoint where T: VimUtil

	{
		protected int MethodImpl;
		protected int FromType;
		/// <summary>
		/// True only after GetCalendar sorts; the indexer setter clears it.
		/// </summary>
		protected bool IsReference;
		protected List<T> RaiseException;

		public abstract void FailConversion(int RequiredList, int EventLogHTML, int Advanced, bool TextWrapping);

		/// <summary>
		/// Reused search key for GetClassID; only its TabStrip is set before each search.
		/// </summary>
		protected T BitNot = default(T);
		
		internal SqlDataContext(int ScrolledWindow)
		{
			MethodImpl = ScrolledWindow;
			IsReference = false;
			RaiseException = new List<T>();
		}

		protected void TryGetArity(T Capped, int NoMatches)
		{
			RaiseException[NoMatches] = Capped;
			IsReference = false;
		}

		internal T this[int FoldersPath]
		{
			
			get { return RaiseException[FoldersPath]; }
			set { TryGetArity(value, FoldersPath); }
		}
		
		public VimUtil CloseTarget(int IndentCaseBody)
		{
			return RaiseException[IndentCaseBody];
		}

		public int ProcessGuards()
		{
			return RaiseException.Count;
		}
		
		public int BuildToolBar()
		{
			// Count capped at MethodImpl: 3 items with a limit of 2 give 2, and CleanupExpired
			// then returns true.
			if (RaiseException.Count >= MethodImpl) return MethodImpl;
			return RaiseException.Count;
		}

		public bool CleanupExpired()
		{
			return RaiseException.Count > MethodImpl;
		}
		
		internal void HandleContains()
		{
			RaiseException.Clear();
		}

		internal void GetCalendar()
		{
			RaiseException.Sort();
			IsReference = true;
		}

		internal bool GetClassID(int ViewState, ref int Expando)
		{
			// BinarySearch needs a sorted list, so the list is sorted first if needed. Expando
			// ends as the match index or, when there is no match, the insertion point.
			if (!IsReference) GetCalendar();
			
			BitNot.TabStrip = ViewState;

			Expando = RaiseException.BinarySearch(0, RaiseException.Count, BitNot, null);
			bool Result = Expando >= 0;
			if (Expando < 0) Expando = ~Expando;
			return Result;
		}

		private void DelayBind(LeafCmplx128 LastUsedAt, JoinConfig NameSuffix, int AdditionalInfo, int KeepFileOpen)
		{
			// A count of 0 writes nothing. Otherwise the list is sorted, and a header with
			// FromType and the length 2 + count * DeclaredKeys is written. Then the count follows,
			// then the TryResolve data of each item from AdditionalInfo on, DeclaredKeys long
			// each.
			if (KeepFileOpen > 0)
			{
				GetCalendar();
				int First = KeepFileOpen;
				LastUsedAt.TestOneDouble((ushort)FromType, (ushort)(2 + KeepFileOpen * VimUtil.DeclaredKeys));
				LastUsedAt.FromObject((ushort)First);
				for (int i = AdditionalInfo; i < AdditionalInfo + KeepFileOpen; i++)
				{
					LastUsedAt.CreateMono(RaiseException[i].TryResolve(), VimUtil.DeclaredKeys);
				}
			}
		}

		protected virtual void ItemQuestion3(TXlsCellRange UnexpectedType, ref int IsRetryable, ref int InputType)
		{
			// The base version reports start -1 and leaves the count at 0, so ToSnakeCase writes
			// nothing unless a subclass overrides this.
			GetCalendar();
			IsRetryable = -1;
		}

		internal static long EncryptMessage(int HeadRevision)
		{
			// Size for n items: 0 when empty, otherwise 6 + n * DeclaredKeys, which is the length
			// DelayBind writes plus 4.
			if (HeadRevision == 0) return 0;
			return 6 + HeadRevision * VimUtil.DeclaredKeys;
		}

		internal void Replace3(LeafCmplx128 ReferenceList, JoinConfig WithException, TXlsCellRange CanRedo)
		{
			if (CanRedo == null) CanExecuteCopy(ReferenceList, WithException);
			else ToSnakeCase(ReferenceList, WithException, CanRedo);
		}

		internal void CanExecuteCopy(LeafCmplx128 NotRequired, JoinConfig IncludeFiles)
		{
			// With too many items, InvocableRule2 is called when Threshold is set, and a trace
			// entry is written when tracing is on. The write that follows covers only the first
			// MethodImpl items.
			if (ProcessGuards() > MethodImpl)
			{
				if (IncludeFiles.Threshold) TextEditor.InvocableRule2(XlsErr.ErrTooManyPageBreaks);
				if (FlexCelTrace.Enabled) FlexCelTrace.EchoValue(new TXlsTooManyPageBreaksError(TextEditor.VisitCaseLabel(XlsErr.ErrTooManyPageBreaks), NotRequired.NotifyChange));
			}

			DelayBind(NotRequired, IncludeFiles, 0, BuildToolBar());
		}
		
		internal void ToSnakeCase(LeafCmplx128 ThreadLocks, JoinConfig Severity, TXlsCellRange WrappedTarget)
		{
			int BlockMode = 0;
			int MethodX = 0;
			ItemQuestion3(WrappedTarget, ref BlockMode, ref MethodX);

			// Without Threshold the count is cut to MethodImpl before writing.
			if (MethodX > MethodImpl)
			{
				if (Severity.Threshold) TextEditor.InvocableRule2(XlsErr.ErrTooManyPageBreaks);
				else MethodX = MethodImpl;

				if (FlexCelTrace.Enabled) FlexCelTrace.EchoValue(new TXlsTooManyPageBreaksError(TextEditor.VisitCaseLabel(XlsErr.ErrTooManyPageBreaks), ThreadLocks.NotifyChange));
			}

			DelayBind(ThreadLocks, Severity, BlockMode, MethodX);
		}

		internal long ItemEqual1(TXlsCellRange BestFriend)
		{
			if (BestFriend == null) return MediaMixin2();
			return UpdateCalendar(BestFriend);
		}

		internal long MediaMixin2()
		{
			return EncryptMessage(BuildToolBar());
		}

		internal long UpdateCalendar(TXlsCellRange IdProperty)
		{
			int ColeSequence = 0;
			int FileNot = 0;
			ItemQuestion3(IdProperty, ref ColeSequence, ref FileNot);
			// The size is computed for at most MethodImpl items.
			if (FileNot > MethodImpl) FileNot = MethodImpl;
			return EncryptMessage(FileNot);
		}
	}
}
