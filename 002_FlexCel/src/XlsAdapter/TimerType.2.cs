/*
 * Base for a list of fixed-size entries capped at CallQueue for output. Sorting is lazy:
 * ResizeCursorW marks the list as sorted, and ApplyAndSwap sorts if needed, then binary-searches
 * with NotMaster as the probe. IfPost writes the whole list, and StopSSH writes a range chosen by
 * FromBgr; both feed ApproxEquals. ExecuteLine and AddBefore compute the matching sizes through
 * TryGetValue.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal abstract class TimerType<T>: EmailValidator where T: DateRequest
	{
		protected int CallQueue;
		protected int InternalId;
		protected bool ResizeCursorW;
		protected T NotMaster;
		protected List<T> MaskExprClass;

		internal TimerType(int TimeAcquiring)
		{
			CallQueue = TimeAcquiring;
			ResizeCursorW = false;
			MaskExprClass = new List<T>();
		}

		internal T this[int LogOnToolTip]
		{
			get
			{
				return MaskExprClass[LogOnToolTip];
			}
		}

		public DateRequest  HandleCommand(int TheInt2)
		{
			return this.MaskExprClass[TheInt2];
		}

		public int CreateResolved()
		{
			return MaskExprClass.Count;
		}

		public int ToBool()
		{
			// Number of entries to write: the count, but at most CallQueue. For example, 7 entries
			// with a cap of 5 gives 5.
			return (MaskExprClass.Count < CallQueue? MaskExprClass.Count: CallQueue);
		}

		public bool RemapToken()
		{
			return MaskExprClass.Count > CallQueue;
		}

		internal void BeginSession()
		{
			// Sorted with T's default ordering, which the BinarySearch in ApplyAndSwap relies on.
			MaskExprClass.Sort();
			ResizeCursorW = true;
		}

		internal bool ApplyAndSwap(int CompiledType, ref int Member4)
		{
			if (!ResizeCursorW) BeginSession();

			// NotMaster is reused as the search key, so it must already hold an instance; only its
			// IsOnce is changed.
			NotMaster.IsOnce = CompiledType;
			Member4 = MaskExprClass.BinarySearch(0, MaskExprClass.Count, NotMaster, null);

			bool Exists = (Member4 >= 0);
			// On a miss, the complement gives the insertion index. For example, -3 becomes 2,
			// where the key would go.
			if (Member4 < 0) Member4 = ~Member4;
			return Exists;
		}

		private void ApproxEquals(GeoJsonObject ReaderType, MsgMessage MaxLocal, int RequiredList, int DbAccessor)
		{
			// With no entries nothing is written, not even the header.
			if (DbAccessor > 0)
			{
				BeginSession();

				int ToHandle = DbAccessor;

				// The length is 2 bytes for the count plus ExplicitHeight per entry. For example,
				// 3 entries of 10 bytes give 32.
				ReaderType.IsSystemStream((ushort)InternalId, (ushort)(2 + DbAccessor *DateRequest.ExplicitHeight));
				ReaderType.InlineDefaults((ushort)ToHandle);

				for (int i = RequiredList; i < RequiredList + DbAccessor; i++)
				{
					// Writes entries from RequiredList on, in sorted order, each DoSend supplying
					// ExplicitHeight bytes.
					ReaderType.Stringify(MaskExprClass[i].DoSend(), DateRequest.ExplicitHeight);
				}
			}
		}

		
		protected virtual void FromBgr(TXlsCellRange NetworkWrites, ref int HttpBadRequest, ref int HttpContext)
		{
			BeginSession();
			// The base picks no range: the start is -1 and the count stays 0, so nothing is
			// written unless an override chooses a range.
			HttpBadRequest = -1;
		}

		internal static long TryGetValue(int ResourceLoader)
		{
			if (ResourceLoader == 0) return 0;
			// Adds 6 to the entry bytes. For example, 3 entries of 10 bytes give 36. Zero entries
			// cost nothing, since no record is written.
			return 6 + ResourceLoader * DateRequest.ExplicitHeight;
		}

		internal void ValidateIndex(GeoJsonObject TrimWhiteSpace, MsgMessage IdentityInsert, TXlsCellRange Downloadurl)
		{
			if (Downloadurl == null) IfPost(TrimWhiteSpace, IdentityInsert); else StopSSH(TrimWhiteSpace, IdentityInsert, Downloadurl);
		}

		internal void IfPost(GeoJsonObject MethodInfos, MsgMessage ByNameLookup)
		{
			// With TraceOutput set, exceeding CallQueue is reported as ErrTooManyPageBreaks. In
			// every case ToBool then limits the write to CallQueue entries, and the excess is
			// traced when tracing is enabled.
			if (CreateResolved() > CallQueue)
			{
				if (ByNameLookup.TraceOutput) HslaFixture.ShouldNotExist(XlsErr.ErrTooManyPageBreaks);
				if (FlexCelTrace.Enabled) FlexCelTrace.TestSkipWhile(new TXlsTooManyPageBreaksError(HslaFixture.IntField(XlsErr.ErrTooManyPageBreaks), MethodInfos.IncrementValue));
			}

			ApproxEquals(MethodInfos, ByNameLookup, 0, ToBool());
		}

		internal void StopSSH(GeoJsonObject IsInValidState, MsgMessage SessionHandle, TXlsCellRange BasePath)
		{
			int SheetIndexStart = 0;
			int SheetIndexCount = 0;
			FromBgr(BasePath, ref SheetIndexStart, ref SheetIndexCount);

			// Same cap for a range. Here the count is cut directly, because the range count does
			// not pass through ToBool.
			if (SheetIndexCount > CallQueue)
			{
				if (SessionHandle.TraceOutput) HslaFixture.ShouldNotExist(XlsErr.ErrTooManyPageBreaks);
				else SheetIndexCount = CallQueue;
				if (FlexCelTrace.Enabled) FlexCelTrace.TestSkipWhile(new TXlsTooManyPageBreaksError(HslaFixture.IntField(XlsErr.ErrTooManyPageBreaks), IsInValidState.IncrementValue));
			}

			ApproxEquals(IsInValidState, SessionHandle, SheetIndexStart, SheetIndexCount);
		}

		internal long Exists(TXlsCellRange SelectedNodes)
		{
			if (SelectedNodes == null) return ExecuteLine();
			return AddBefore(SelectedNodes);
		}

		internal long ExecuteLine()
		{
			return TryGetValue(ToBool());
		}
		internal long AddBefore(TXlsCellRange SiteUrl)
		{
			int SheetIndexStart = 0;
			int SheetIndexCount = 0;
			FromBgr(SiteUrl, ref SheetIndexStart, ref SheetIndexCount);

			// Mirrors the cap in StopSSH, so the computed size matches what is written.
			if (SheetIndexCount > CallQueue)
			{
				SheetIndexCount = CallQueue;
			}

			return TryGetValue(SheetIndexCount);
		}
	}
}
