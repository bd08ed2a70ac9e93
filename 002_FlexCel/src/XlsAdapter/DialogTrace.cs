/*
 * Builds two in-memory tables of 32-bit block links from a stream and follows chains through them.
 * DialogTrace.CreateLayout reads the ids in a 436-byte header area and in a chain of extra blocks,
 * loads each block they name and appends its 4-byte entries, so entry n holds the block that
 * follows block n. GreenFoo.GetKeyMapping then follows its own chain through that table and builds
 * a second table the same way. While loading, each entry goes to an InvokeExpr, and entries it
 * flags make later lookups throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class DialogTrace: MdbWriter
	{
		private DialogTrace()
		{
		}

		/// <summary>
		/// Returns an empty table when LinkedIn is null. The 436-byte header area supplies 109 ids;
		/// each extra block supplies FlushLocker/4 - 1 ids plus a trailing next-block link.
		/// </summary>
		internal static DialogTrace CreateLayout(ActivityEx AParams, Stream LinkedIn)
		{
			DialogTrace res = new DialogTrace();
			res.TenantTypeName = AParams;

			if (LinkedIn != null)
			{
				// Sizes the seen-id bits for ClassOrder blocks of 1 << (StartMode - 2) ids plus
				// the 109 header ids and 16 more, e.g. ClassOrder 2 with StartMode 9 gives 2*128 +
				// 109 + 16 = 381.
				int capacity = (int)(AParams.ClassOrder << res.OnEventAsync()) + 109 + 16;
				InvokeExpr local = new InvokeExpr(capacity, AParams);
				res.Capacity = capacity;

				byte[] first = new byte[436];
				LinkedIn.Seek(res.TenantTypeName.Repositories + 512L - 436L, SeekOrigin.Begin);
				Sh.Read(LinkedIn, first, 0, first.Length, false);
				res.ParseInt(first, 0, 436, LinkedIn, local);

				uint nextBlockID = res.TenantTypeName.SkipFinally;
				byte[] record = new byte[res.TenantTypeName.FlushLocker];
				for (uint i = 0; i < res.TenantTypeName.SequenceID; i++)
				{
					// Hitting the end marker before SequenceID blocks are read means the chain is
					// shorter than the count says.
					if (nextBlockID == UInt32.MaxValue - 1) throw new IOException(XlsMessages.GetString(XlsErr.ErrExcelInvalid));

					LinkedIn.Seek(res.TenantTypeName.TestSkip(nextBlockID), SeekOrigin.Begin);
					Sh.Read(LinkedIn, record, 0, record.Length, false);
					res.ParseInt(record, 0, res.TenantTypeName.FlushLocker - 4, LinkedIn, local);
					nextBlockID = (uint)FlexCel.Core.LittleEndian.GetUInt32(record, (int)res.TenantTypeName.FlushLocker - 4);
				}

				// Keeps only the flagged entry indexes, or null when there are none.
				res.Oldest = local.ArrayDecimal();
			}
			return res;
		}

		[Borrower]
		private ActivityEx TenantTypeName;

		internal int OnEventAsync()
		{
			return TenantTypeName.StartMode - 2;
		}


		private HashSet<int> Oldest;

		/// <summary>
		/// Returns the entry after BirthYear, throwing when that entry was flagged while loading.
		/// </summary>
		internal long ClearTypeMap(long BirthYear)
		{
			if (Oldest != null && Oldest.Contains((int)BirthYear)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			return base[(int)BirthYear];
		}

		/// <summary>
		/// Cache of the previous GenProtoFull call: its result, step count and start id.
		/// </summary>
		private long UserEventType;
		private long FnDo0 = -1;
		private long KeywordsVar = -1;

		/// <summary>
		/// Follows IsSingleton links from WindowTitle. When the start matches the previous call and
		/// the count is no smaller, it resumes from the cached result: after (5, 3), a call (5, 7)
		/// walks only 4 more links.
		/// </summary>
		internal long GenProtoFull(long WindowTitle, long IsSingleton)
		{
			long Current = WindowTitle;
			long Steps = IsSingleton;

			if (KeywordsVar == WindowTitle && IsSingleton >= FnDo0)
			{
				Current = UserEventType;
				Steps -= FnDo0;
			}

			for (int i = 0; i < Steps; i++)
			{
				Current = base[(int)Current];
			}

			KeywordsVar = WindowTitle;
			FnDo0 = IsSingleton;
			UserEventType = Current;

			return Current;
		}


		/// <summary>
		/// Loads the block named by each 4-byte id from IsNa up to StringMessage. UInt32.MaxValue -
		/// 1 ends the scan; UInt32.MaxValue appends 1 &lt;&lt; (StartMode - 2) MaxValue entries
		/// without reading, so later blocks keep their positions.
		/// </summary>
		private void ParseInt(byte[] record, uint IsNa, uint StringMessage, Stream LinkedIn, InvokeExpr IsExtraneous)
		{
			byte[] blockBuff = new byte[TenantTypeName.FlushLocker];
			int IdsPerRecord = 1 << OnEventAsync();

			for (uint pos = IsNa; pos < StringMessage; pos += 4)
			{
				uint nextId = (uint)FlexCel.Core.LittleEndian.GetUInt32(record, (int)pos);

				if (nextId == UInt32.MaxValue - 1) return;

				if (nextId == UInt32.MaxValue)
				{
					for (int i = 0; i < IdsPerRecord; i++) Add(UInt32.MaxValue); //empty record.
					continue;
				}
				LinkedIn.Seek(TenantTypeName.TestSkip(nextId), SeekOrigin.Begin);
				Sh.Read(LinkedIn, blockBuff, 0, blockBuff.Length, false);
				TryCreateJoin(blockBuff, IsExtraneous);
			}
		}

		/// <summary>
		/// Appends every 4-byte entry of the block and checks it against its own index, Count - 1.
		/// </summary>
		private void TryCreateJoin(byte[] LegalWebsite, InvokeExpr StepThrough)
		{
			uint IdsPerRecord = TenantTypeName.FlushLocker;
			for (int i = 0; i < IdsPerRecord; i += 4)
			{
				uint nextSid = (uint)FlexCel.Core.LittleEndian.GetUInt32(LegalWebsite, i);
				Add(nextSid);
				StepThrough.StatusMessage7(nextSid, Count);
			}
		}
	}

	internal class GreenFoo: MdbWriter
	{
		private GreenFoo()
		{
		}

		/// <summary>
		/// Walks FloatValue blocks from Megaphone, taking each next block from PersonDay, so a
		/// flagged link there throws.
		/// </summary>
		internal static GreenFoo GetKeyMapping(ActivityEx ExportUrl, Stream Creator, DialogTrace PersonDay)
		{
			GreenFoo res = new GreenFoo();
			res.HttpFactory = ExportUrl;
			// checked makes an oversized count throw OverflowException instead of wrapping.
			int capacity = checked((int)(ExportUrl.FloatValue << ExportUrl.StartMode - 2) + 16);
			InvokeExpr local = new InvokeExpr(capacity, null);
			res.Capacity = capacity;

			if (Creator != null)
			{
				byte[] blockBuff = new byte[ExportUrl.FlushLocker];
				long nextSid = ExportUrl.Megaphone;
				for (uint i = 0; i < ExportUrl.FloatValue; i++)
				{
					if (nextSid == UInt32.MaxValue - 1) throw new IOException(XlsMessages.GetString(XlsErr.ErrExcelInvalid));
					Creator.Seek(ExportUrl.TestSkip(nextSid), SeekOrigin.Begin);
					Sh.Read(Creator, blockBuff, 0, blockBuff.Length, false);
					res.NoSemiColon2(blockBuff, local);
					nextSid = PersonDay.ClearTypeMap(nextSid);
				}
			}
			// Also runs with no stream, which leaves Clipboard null.
			res.Clipboard = local.ArrayDecimal();
			return res;
		}

		[Borrower]
		private ActivityEx HttpFactory;

		private HashSet<int> Clipboard;

		internal long AddTopLevel(long HttpSource)
		{
			if (Clipboard != null && Clipboard.Contains((int)HttpSource)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			return base[(int)HttpSource];
		}

		/// <summary>
		/// Walks Synthesized links with no cache and no flag check.
		/// </summary>
		internal long CreatePerson(long IsHoisted, long Synthesized)
		{
			long Current = IsHoisted;

			for (int i = 0; i < Synthesized; i++)
			{
				Current = base[(int)Current];
			}
			return Current;
		}


		private void NoSemiColon2(byte[] OhlohUser, InvokeExpr Module)
		{
			for (int pos = 0; pos < HttpFactory.FlushLocker; pos += 4)
			{
				uint value = (uint)BitConverter.ToUInt32(OhlohUser, pos);
				Add(value);
				Module.StatusMessage7(value, Count);
			}
		}
	}
}
