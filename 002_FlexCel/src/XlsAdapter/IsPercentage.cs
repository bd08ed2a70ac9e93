/*
 * Keeps one registered record whose byte buffer has a 16-byte header followed by 8-byte slots.
 * Each slot pairs a group id with a count of values taken from that slot's 1024-value range.
 * Constructing or remapping an instance registers it in AllTypeMaps.OAuthConsumer, and
 * CtorCountZero clears it, so only one instance can be registered at a time. CreateMargin opens a
 * group, TestAndNoArgs hands out values within a group, WordBoundary5 frees a group's slots, and
 * DoCommit reports when no groups remain.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal class IsPercentage : CultureChange
	{
		#region ForwardRef constructors

		internal IsPercentage(ClassWithGuid IsUnix, KayakRegistry IsClosed, DatabaseSchema UniqueID, OpenImagesPad CounterHelp)
			: base(IsUnix, IsClosed, UniqueID, CounterHelp)
		{
			EmitScanField();
		}

		private void EmitScanField()
		{
			if (AllTypeMaps.OAuthConsumer == null)
			{
				AllTypeMaps.OAuthConsumer = this;
			}
			else
			{
				XlsMessages.ThrowException(XlsErr.ErrDggDuplicated);
			}
		}

		#endregion

		/// <summary>
		/// Starts an empty record with header values 2, 1, 0 and 0 at offsets 0, 4, 8 and 12, and
		/// no slots.
		/// </summary>
		internal IsPercentage(
			KayakRegistry IsError, DatabaseSchema AnotherValue, OpenImagesPad Phones)
			: base(new ClassWithGuid(0, 0xF006, 16), IsError, AnotherValue, Phones)
		{
			EmitScanField();
			FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, 0, 2);
			FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, 4, 1);
			FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, 8, 0);
			FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, 12, 0);
			AccessResult = 16;
		}

		internal override void CtorCountZero()
		{
			base.CtorCountZero();
			// Clears the registration so that a later instance can register without
			// ErrDggDuplicated.
			AllTypeMaps.OAuthConsumer = null;
		}

		protected override MvxSourceStep RemapNormal(int GuidProperty, int GoBackToStart, DatabaseSchema RChevronToken, KayakRegistry DirectDelegate, CoreTick TypeRequested)
		{
			IsPercentage result = (IsPercentage)base.RemapNormal(GuidProperty, GoBackToStart, RChevronToken, DirectDelegate, TypeRequested);
			result.EmitScanField();
			return result;
		}

		private long Placement
		{
			get => FlexCel.Core.Preferences.GetUsingList(ThrowOnStop, 12);
			set => FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, 12, value);
		}

		/// <summary>
		/// Claims a slot for a group. A new group gets an id one above every stored id and takes
		/// the first zero slot from the front. For an existing id the scan runs from the end, and
		/// it only takes a zero slot that lies after that id's last slot. With no free slot the
		/// buffer grows by 8 bytes. The result is the slot's range start: offset 16 gives 1024, and
		/// offset 24 gives 2048.
		/// </summary>
		private void Decompile(ref int TopExpression, bool TopMessage, long NewAction, out long RequestTracing)
		{
			int i = -1;

			if (TopMessage)
			{
				TopExpression = 1;
				for (int p = 16; p + 7 < ThrowOnStop.Length; p += 8)
				{
					long j = FlexCel.Core.Preferences.GetUsingList(ThrowOnStop, p);
					if (i < 0 && j == 0) i = p;
					if (j >= TopExpression) TopExpression = (int)j + 1;
				}
			}
			else
			{
				for (int p = ThrowOnStop.Length - 8; p >= 16; p -= 8)
				{
					long j = FlexCel.Core.Preferences.GetUsingList(ThrowOnStop, p);
					if (i < 0 && j == 0) i = p;
					if (j == TopExpression) break;
				}
			}

			if (i < 0)
			{
				byte[] bHist = new byte[ThrowOnStop.Length + 8];
				Array.Copy(ThrowOnStop, 0, bHist, 0, ThrowOnStop.Length);
				i = ThrowOnStop.Length;
				ThrowOnStop = bHist;
				CurPos += 8;
				AccessResult += 8;
				FlexCel.Core.Preferences.IsWhitespace(ThrowOnStop, 4, 1);
			}

			FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, i, TopExpression);
			FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, i + 4, NewAction);
			RequestTracing = (((i - 16) / 8 + 1) << 10);
		}

		internal void CreateMargin(out int DefaultAccents, out long IsOverride)
		{
			DefaultAccents = -1;
			Decompile(ref DefaultAccents, true, 0L, out IsOverride);
			Placement++;
		}

		private void TestNull(int TabCount, long MapFunction, out long QnAServices)
		{
			Decompile(ref TabCount, false, MapFunction, out QnAServices);
		}

		internal void WordBoundary5(int HasOutput)
		{
			for (int p = 16; p + 7 < ThrowOnStop.Length; p += 8)
			{
				if (FlexCel.Core.Preferences.GetUsingList(ThrowOnStop, p) == HasOutput)
					FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, p, 0);
			}
			Placement--;
		}

		/// <summary>
		/// Example: a ByKeyword of 1030 points to the slot at offset 16; if that slot holds
		/// DialogState with count 7, the method returns 1031 and updates the count. A full slot, a
		/// slot with another id, or a ByKeyword below 1024 falls back to a new slot with count 1,
		/// and that slot's range start is returned.
		/// </summary>
		internal long TestAndNoArgs(int DialogState, long ByKeyword)
		{
			long index = -1L;
			int page = ((int)(ByKeyword >> 10)) - 1;
			int rec_pos = 16 + page * 8;
			if (rec_pos >= 16 && rec_pos <= ThrowOnStop.Length - 8 && FlexCel.Core.Preferences.GetUsingList(ThrowOnStop, rec_pos) == DialogState && FlexCel.Core.Preferences.GetUsingList(ThrowOnStop, rec_pos + 4) < 1024)
			{
				index = ((page + 1) << 10) + FlexCel.Core.Preferences.GetUsingList(ThrowOnStop, rec_pos + 4);
				FlexCel.Core.Preferences.IsWhitespace(ThrowOnStop, rec_pos + 4, 1);
			}

			if (index < 0) TestNull(DialogState, 1L, out index);

			FlexCel.Core.Preferences.IsWhitespace(ThrowOnStop, 8, 1);
			long qCurID = FlexCel.Core.Preferences.GetUsingList(ThrowOnStop, 0);
			// Offset 0 keeps one past the largest value handed out.
			if (index + 1 > qCurID) FlexCel.Core.Preferences.EnforceMerge(ThrowOnStop, 0, index + 1);
			return index;
		}

		internal void AddMarshalInfo(int ConnectionPool)
		{
			FlexCel.Core.Preferences.IsWhitespace(ThrowOnStop, 8, -1);
		}

		/// <summary>
		/// Placement is raised by CreateMargin and lowered by WordBoundary5.
		/// </summary>
		internal bool DoCommit() { return Placement <= 0; }
	}
}
