/*
 * Hands out numeric ids in blocks of 1024 per group and keeps the bookkeeping in the
 * AllowedSchemes byte buffer. The buffer is a 16-byte header followed by 8-byte entries, each with
 * a group number and, four bytes later, a used count. TestQuartz640 opens a group and its first
 * block, SelectToken issues the next id after a previous one, MigrateTable frees a group's blocks,
 * and OnSuspending reports whether no opened groups remain. Each instance registers in
 * JoinSelector.Negation on creation or copy and clears it in EndDocument, so only one can be live.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class DialogIds : OverridesFor
	{
		#region Constructors

		internal DialogIds(FlexCel.Core.TypedValue attr, MvxStorePage data, SimpleAssign comm, WindowSettings ttl)
			: base(attr, data, comm, ttl)
		{
			CreateUrl();

		}

		private void CreateUrl()
		{
			// A second live instance is an error; the slot is freed only by EndDocument.
			if (JoinSelector.Negation == null)
				JoinSelector.Negation = this;
			else
				XlsMessages.ThrowException(XlsErr.ErrDggDuplicated);

		}

		internal DialogIds(MvxStorePage newData, SimpleAssign newComm, WindowSettings newTtl)
			: base(new FlexCel.Core.TypedValue(0, 61446, 16), newData, newComm, newTtl)
		{
			CreateUrl();
			// Header values: offset 0 starts at 2 and is later kept above every issued id, offset
			// 4 starts at 1 and grows by one per added entry, offset 8 counts issued ids, and
			// offset 12 counts open groups.
			FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, 0, 2);
			FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, 4, 1);
			FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, 8, 0);
			FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, 12, 0);
			// Starts at the header size, and GetSetting raises it by 8 for each entry added.
			CheckLinked = 16;
		}
		#endregion

		#region Public Methods

		internal override void EndDocument()
		{
			base.EndDocument();
			JoinSelector.Negation = null;
		}

		protected override ParentSource TestUnsetArray(int first, int second, SimpleAssign comm, MvxStorePage data, OperatorCast context)
		{
			DialogIds Result = (DialogIds)base.TestUnsetArray(first, second, comm, data, context);
			// The copy registers itself, so copying throws while another instance still holds the
			// slot.
			Result.CreateUrl();
			return Result;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Number of groups opened by TestQuartz640 and not yet removed by MigrateTable.
		/// </summary>
		private long IsInternal
		{
			get { return FlexCel.Core.MetroImage.PutTimeout(AllowedSchemes, 12); }
			set { FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, 12, value); }
		}

		/// <summary>
		/// Picks a slot for a new block, writes groupId and usedCount into it, and returns the
		/// block's first id. For a new group, groupId becomes one more than the largest group
		/// number present, and the lowest free slot is used. Otherwise the scan runs down from the
		/// last entry and stops at the group's last block, so only a free slot above that block is
		/// reused. With no free slot, the buffer grows by one entry.
		/// </summary>
		private void GetSetting(ref int groupId, bool newGroup, Int64 usedCount, out Int64 firstId)
		{
			int firstFree = -1;

			if (newGroup)
			{
				groupId = 1;
				for (int f = 16; f + 7 < AllowedSchemes.Length; f += 8)
				{
					Int64 d = FlexCel.Core.MetroImage.PutTimeout(AllowedSchemes, f);
					if (firstFree < 0 && d == 0) firstFree = f;
					if (d >= groupId) groupId = (int)d + 1;
				}
			}
			else
			{
				for (int f = AllowedSchemes.Length - 8; f >= 16; f -= 8)
				{
					long d = FlexCel.Core.MetroImage.PutTimeout(AllowedSchemes, f);
					if (firstFree < 0 && d == 0) firstFree = f;
					if (d == groupId) break;
				}
			}

			if (firstFree < 0)
			{
				byte[] newIds = new byte[AllowedSchemes.Length + 8];
				Array.Copy(AllowedSchemes, 0, newIds, 0, AllowedSchemes.Length);
				firstFree = AllowedSchemes.Length;
				AllowedSchemes = newIds;
				MHWND += 8;
				CheckLinked += 8;
				FlexCel.Core.MetroImage.TestMaxValue(AllowedSchemes, 4, 1);
			}

			FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, firstFree, groupId);
			FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, firstFree + 4, usedCount);
			// One-based entry index times 1024: a slot at offset 24 is entry 1, so its block
			// starts at 2048.
			firstId = ((firstFree - 16) / 8 + 1) * 1024;
		}

		internal void TestQuartz640(out int groupId, out Int64 firstId)
		{
			groupId = -1;
			GetSetting(ref groupId, true, 0, out firstId);
			IsInternal++;
		}

		private void GetIdGenerator(int groupId, Int64 usedCount, out Int64 firstId)
		{
			GetSetting(ref groupId, false, usedCount, out firstId);
		}

		internal void MigrateTable(int groupId)
		{
			for (int f = 16; f + 7 < AllowedSchemes.Length; f += 8)
			{
				if (FlexCel.Core.MetroImage.PutTimeout(AllowedSchemes, f) == groupId) FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, f, 0);
			}
			IsInternal--;
		}

		internal Int64 SelectToken(int groupId, Int64 lastId)
		{
			Int64 result = -1;

			// lastId picks the block to continue: 2050 maps to the entry at offset 24. Ids below
			// 1024 give a position under 16 and fall through to a new block.
			int recordNo = (int)(lastId / 1024) - 1;

			int recordPos = 16 + recordNo * 8;
			if (recordPos >= 16 && recordPos <= AllowedSchemes.Length - 8 && FlexCel.Core.MetroImage.PutTimeout(AllowedSchemes, recordPos) == groupId && FlexCel.Core.MetroImage.PutTimeout(AllowedSchemes, recordPos + 4) < 1024)
			{
				// With a used count of 5 in that entry, the result is 2048 + 5 = 2053 and the
				// count becomes 6. A block with 1024 used forces a new one.
				result = (recordNo + 1) * 1024 + FlexCel.Core.MetroImage.PutTimeout(AllowedSchemes, recordPos + 4);
				FlexCel.Core.MetroImage.TestMaxValue(AllowedSchemes, recordPos + 4, 1);
			}

			if (result < 0)
			{
				// The new block starts with a used count of 1, since its first id is returned now.
				GetIdGenerator(groupId, 1, out result);
			}

			FlexCel.Core.MetroImage.TestMaxValue(AllowedSchemes, 8, 1);
			// Offset 0 is kept one above the largest id handed out.
			Int64 max = FlexCel.Core.MetroImage.PutTimeout(AllowedSchemes, 0);
			if (result + 1 > max)
				FlexCel.Core.MetroImage.BeforeTest(AllowedSchemes, 0, result + 1);

			return result;
		}

		internal void OnTextInput(int groupId)
		{
			// Reverses SelectToken's step on the counter at offset 8.
			FlexCel.Core.MetroImage.TestMaxValue(AllowedSchemes, 8, -1);
		}

		internal bool OnSuspending()
		{
			return IsInternal <= 0;
		}
		#endregion

	}
}
