/*
 * Groups several named collections under a fixed name. MongoDefaults looks up Health entries by
 * name, first in TypeKW, then in CharSetMask, then optionally through CompiledScript. VisitMember
 * builds a copy in which every item is passed the new owner, and can map CharSetMask entries onto
 * another Wrapper by matching Enterprise.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class MongoDefaults
	{
		private readonly string PartitionKey;
		internal readonly Wrapper CharSetMask;
		internal readonly Wrapper TypeKW;
		internal readonly ReadAllEvents Shift;
		internal readonly OcticonButton Categories;
		internal HttpHelpers ConnectionName;
		internal readonly LengthAdapter LogsEnabled;

		public MongoDefaults(string HandlerFactory)
		{
			PartitionKey = HandlerFactory;
			CharSetMask = new Wrapper();
			TypeKW = new Wrapper();
			Shift = new ReadAllEvents();
			Categories = new OcticonButton();
			LogsEnabled = new LengthAdapter();
		}

		public string RoleId
		{
			get
			{
				return PartitionKey;
			}
		}

		internal bool ReleaseObject(string CacheFilename, bool AllValues, out Health PresetValues)
		{
			// TypeKW is searched before CharSetMask, so a name present in both resolves to the
			// TypeKW entry.
			PresetValues = TypeKW.FulfillAsync(CacheFilename);
			if (PresetValues != null) return true;

			PresetValues = CharSetMask.FulfillAsync(CacheFilename);
			if (PresetValues != null) return true;

			// The CompiledScript lookup is tried only when AllValues is true.
			if (AllValues && CompiledScript.TryReadNext(CacheFilename, out PresetValues)) return true;

			PresetValues = null;
			return false;
		}

		internal MongoDefaults LimitedQuery()
		{
			// Passing its own CharSetMask means no entry is substituted.
			return VisitMember(CharSetMask);
		}

		internal MongoDefaults VisitMember(Wrapper DataSize)
		{
			MongoDefaults ret = new MongoDefaults(RoleId);

			foreach (Health h in CharSetMask)
			{
				Health cf = h;
				// With a different Wrapper, each entry is swapped for the one in DataSize with the
				// same Enterprise, when there is one. Otherwise the original entry is kept.
				if (CharSetMask != DataSize)
				{
					Health newH = NewObj(DataSize, h.Enterprise);
					if (newH != null) cf = newH;
				}

				// Each entry is added through DeleteNonce with the new object, and the other
				// collections below do the same with their own methods.
				ret.CharSetMask.EqualBytes(cf.DeleteNonce(ret));
			}

			foreach (Health h in TypeKW)
			{
				ret.TypeKW.EqualBytes(h.DeleteNonce(ret));
			}

			foreach (NameContainer rw in Shift)
			{
				ret.Shift.Add(rw.AddDashes(ret));
			}

			foreach (DbMetadata ft in Categories)
			{
				ret.Categories.Add(ft.LoadViewModel(ret));
			}

			if (ConnectionName != null) ret.ConnectionName = ConnectionName.GetCharAt(ret);

			foreach (ImageReader cl in LogsEnabled)
			{
				ret.LogsEnabled.Add(cl.IsInternalCall(ret));
			}

			return ret;
		}

		/// <summary>
		/// Returns the first entry whose Enterprise equals IsWrapper, or null for a null name or no
		/// match.
		/// </summary>
		private Health NewObj(Wrapper ReceivedEvents, string IsWrapper)
		{
			if (IsWrapper == null) return null;

			foreach (Health h in ReceivedEvents)
			{
				if (h.Enterprise == IsWrapper) return h;
			}

			return null;
		}

		public override bool Equals(object Warning)
		{
			MongoDefaults cmda = Warning as MongoDefaults;
			if (cmda == null) return false;

			// Equality compares the six collections with object.Equals; RoleId is not part of it.
			return (object.Equals(CharSetMask, cmda.CharSetMask)
				&& object.Equals(TypeKW, cmda.TypeKW)
				&& object.Equals(Shift, cmda.Shift)
				&& object.Equals(Categories, cmda.Categories)
				&& object.Equals(ConnectionName, cmda.ConnectionName)
				&& object.Equals(LogsEnabled, cmda.LogsEnabled));
		}

		public override int GetHashCode()
		{
			return LogLevel.TestReplaceAll(RoleId, LogsEnabled);
		}

	}

	internal class LengthAdapter : List<ImageReader>
	{
		/// <summary>
		/// Lists are equal when they have the same count and every item in the same position is
		/// equal by object.Equals.
		/// </summary>
		public override bool Equals(object TokenLength)
		{
			LengthAdapter CmfList = TokenLength as LengthAdapter;
			if (CmfList == null) return false;
			if (CmfList.Count != Count) return false;
			for (int i = 0; i < Count; i++)
			{
				if (!object.Equals(this[i], CmfList[i])) return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int Result = Count;
				for (int i = 0; i < Count; i++)
				{
					// Unchecked arithmetic lets the hash wrap on overflow. Example: two items
					// hashing to 1 and 2 give (2*31+1)*31+2 = 1955.
					Result = Result * 31 + (this[i] == null ? 0 : this[i].GetHashCode());
				}
				return Result;
			}
		}
	}
}
