/*
 * Indexes DomRegion entries two ways and hands them back on lookup. The first index is
 * case-insensitive, keyed by Highlight, and holds a chain of every entry that shares a name. The
 * second is keyed by the number ConvertResult returns. Entries whose number is still negative wait
 * in a pending list. ReplaceChar1 files them before every numeric lookup or removal. A sorted,
 * duplicate-free list of key/1024 buckets is kept alongside the numeric index. Name lookups give a
 * result only when exactly one entry has that name.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class CharSerializer
	{
		private readonly Dictionary<string, SafeDictionary> CenterBefore = new Dictionary<string, SafeDictionary>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<long, DomRegion> TheRequest = new Dictionary<long, DomRegion>(); 
		private readonly List<int> Checksum = new List<int>();
		private readonly List<DomRegion> ContextMock2 = new List<DomRegion>();

		/// <summary>
		/// A negative key defers the entry until ReplaceChar1 can compute it. Otherwise the entry's
		/// bucket is registered and any entry already stored under the same key is replaced.
		/// </summary>
		internal void DoAutoArchive(DomRegion Maximumspeed)
		{
			long RowRecord = Maximumspeed.ConvertResult();
			if (RowRecord < 0)
			{
				ContextMock2.Add(Maximumspeed);
				return;
			}

			NestedLambda(RowRecord);
			TheRequest[RowRecord] = Maximumspeed;
		}

		private void NestedLambda(long HasCoordinates)
		{
			// For example, key 2050 gives bucket 2. The checked cast throws OverflowException when
			// the quotient exceeds the int range. Inserting at the complement of the search result
			// keeps the list sorted.
			int ExportedLib = checked((int)(HasCoordinates / 1024));
			int ComputerNeeds = Checksum.BinarySearch(ExportedLib);
			if (ComputerNeeds < 0)
				Checksum.Insert(~ComputerNeeds, ExportedLib);
		}

		internal void IsEmptyColor(DomRegion NeedTime)
		{
			if (string.IsNullOrEmpty(NeedTime.Highlight)) return;

			SafeDictionary Missto = new SafeDictionary(){CorThread = NeedTime};

			SafeDictionary OylMat;
			// When a name repeats, the new node is linked directly after the head, so the head
			// stays the first entry registered under that name.
			if (CenterBefore.TryGetValue(NeedTime.Highlight, out OylMat))
			{
				Missto.FalseRole = OylMat.FalseRole;
				OylMat.FalseRole = Missto;
				
			}
			else
			{
				Missto.FalseRole = null;
				CenterBefore.Add(NeedTime.Highlight, Missto);
			}
		}

		/// <summary>
		/// Pending entries are filed first so that the removal can also match them. The bucket is
		/// dropped only when no remaining key falls into it.
		/// </summary>
		internal void OrderAndJoint(long ObjectIdType)
		{
			ReplaceChar1();
			TheRequest.Remove(ObjectIdType);
			TableTraffic(checked((int)(ObjectIdType / 1024)));
		}

		private void TableTraffic(int ExternAlias)
		{
			// With no keys left, every bucket is stale, so the scan is skipped.
			if (TheRequest.Count == 0) { Checksum.Clear(); return; }

			int ComputerNeeds;
			foreach (long Manliest in TheRequest.Keys)
			{
				if (checked((int)(Manliest / 1024)) == ExternAlias) return;
			}

			ComputerNeeds = Checksum.BinarySearch(ExternAlias);
			if (ComputerNeeds >= 0 && ComputerNeeds < Checksum.Count)
				Checksum.RemoveAt(ComputerNeeds);
		}
		
		internal void StopFetcher(DomRegion IsUnreadOnly)
		{
			ReplaceChar1();
			if (IsUnreadOnly == null || string.IsNullOrEmpty(IsUnreadOnly.Highlight)) return;

			SafeDictionary Arnyi;
			if (!CenterBefore.TryGetValue(IsUnreadOnly.Highlight, out Arnyi)) return;
			
			SafeDictionary Strict = Arnyi;
			SafeDictionary AccessHdl = null;
			while (Strict != null)
			{
				if (ReferenceEquals(Strict.CorThread, IsUnreadOnly)) break;
				AccessHdl = Strict;
				Strict = Strict.FalseRole;
			}

			if (Strict == null) return;

			// A node that is not the head is simply unlinked. Removing the head instead re-keys
			// the name to the next node, or drops the name when the head was alone.
			if (AccessHdl != null)
			{
				AccessHdl.FalseRole = Strict.FalseRole;
				return;
			}

			SafeDictionary RechargeCredits = Strict.FalseRole;
			CenterBefore.Remove(IsUnreadOnly.Highlight);

			if (RechargeCredits != null) 
				CenterBefore.Add(IsUnreadOnly.Highlight, RechargeCredits);
		}

		private void ReplaceChar1()
		{
			foreach (DomRegion ExactStat in ContextMock2)
			{
				long RowRecord = ExactStat.ConvertResult();
				// A key that is still -1 after deferral raises an internal error rather than being
				// stored.
				if (RowRecord == -1)
					FlxMessages.ThrowException(FlxErr.ErrInternal);

				TheRequest[RowRecord] = ExactStat;
				NestedLambda(RowRecord);
			}

			ContextMock2.Clear();
		}

		internal string SendBadRequest(string ErrorStream)
		{
			if (ErrorStream == null) return null;

			SafeDictionary Peopleup;
			if (!CenterBefore.TryGetValue(ErrorStream, out Peopleup)) return null;

			// A name shared by several entries yields null. A unique name "Foo" yields "@Foo".
			if (Peopleup.FalseRole != null) return null;

			return "@" + ErrorStream;
		}

		internal DomRegion SetAclImpl(string CanShutdown)
		{
			SafeDictionary Timestamp;
			if (!CenterBefore.TryGetValue(CanShutdown, out Timestamp)) return null;

			// Only a name held by a single entry resolves.
			if (Timestamp.FalseRole != null) return null;

			return Timestamp.CorThread;
		}
		
		internal DomRegion GetIdentifier(string CanDragDrop)
		{
			ReplaceChar1();
			long RowRecord;
			// FireChanged turns the text into a numeric key, and text it cannot parse gives null.
			if(!CopyDataStruct.FireChanged(CanDragDrop, out RowRecord)) return null;

			DomRegion ErrorXf;
			if (!TheRequest.TryGetValue(RowRecord, out ErrorXf)) return null;

			return ErrorXf;
		}
		
		internal DomRegion AppendArgument(long ErrorPrinter)
		{
			ReplaceChar1();
			DomRegion ErrorXf;
			if (!TheRequest.TryGetValue(ErrorPrinter, out ErrorXf)) return null;

			return ErrorXf;
		}
		
		internal int[] SetSnapshot()
		{
			// Returns a copy, so callers cannot change the sorted bucket list.
			return Checksum.ToArray();
		}
	}
}
