/*
 * Keeps a set of custom document properties indexed two ways: by a (format id, property id) key in
 * Properties and by name, case-insensitively, in ByName. ConstructUri, BuildQuery and AddCalendar
 * store a new property object in both maps and first drop the Properties entry filed under the
 * name's previous key. AddCalendar with an empty value deletes the property instead.
 * SetItemsSource returns the properties sorted by property id and then format id. BubbleClicked
 * validates each non-Blob property and writes it to a Repeat in that order, and SaveFile lists the
 * names in the same order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class EntityWithNoId
	{
		/// <summary>
		/// Keyed by format id plus property id; holds the same objects as ByName.
		/// </summary>
		private readonly Dictionary<CompileAsset, TDocumentCustomProperty> Properties = new Dictionary<CompileAsset, TDocumentCustomProperty>();
		/// <summary>
		/// Name lookup ignores case, so "Owner" and "OWNER" refer to one property.
		/// </summary>
		private readonly Dictionary<string, TDocumentCustomProperty> ByName = new Dictionary<string, TDocumentCustomProperty>(StringComparer.OrdinalIgnoreCase);

		internal void ConstructUri(string Minute, string BoolValue, int MapPathsToWeb, string IsPaused, TDocumentCustomPropertyType IsEmptyElement, string RootClass)
		{
			// A null name is stored under "", so GetIndices(null) finds it later.
			if (Minute == null) Minute = "";
			BoolValue = StartPayment(BoolValue);
			TDocumentCustomProperty cp = new TDocumentCustomProperty(Minute, BoolValue, MapPathsToWeb, IsPaused, IsEmptyElement, RootClass);

			// The old entry may sit under a different key than the new one. For example,
			// renumbering a name from pid 5 to pid 6 would otherwise leave the pid 5 entry in
			// Properties.
			if (ByName.TryGetValue(Minute, out TDocumentCustomProperty old)) Properties.Remove(new CompileAsset(old.FmtId, old.PId));
			Properties[new CompileAsset(BoolValue, MapPathsToWeb)] = cp;
			ByName[Minute] = cp;
		}

		internal void BuildQuery(string RemoteTrim, string CustomerId, int VarianceToken, string MessageVersion, TDocumentCustomPropertyType InStream, string InnerValidator, string AddComments)
		{
			// Same add-or-replace steps as ConstructUri; this overload passes one more argument to
			// the property constructor.
			if (RemoteTrim == null) RemoteTrim = "";
			CustomerId = StartPayment(CustomerId);
			TDocumentCustomProperty cp = new TDocumentCustomProperty(RemoteTrim, CustomerId, VarianceToken, MessageVersion, InStream, InnerValidator, AddComments);

			if (ByName.TryGetValue(RemoteTrim, out TDocumentCustomProperty old)) Properties.Remove(new CompileAsset(old.FmtId, old.PId));
			Properties[new CompileAsset(CustomerId, VarianceToken)] = cp;
			ByName[RemoteTrim] = cp;
		}

		internal void BubbleClicked(Repeat ListenPrefixes)
		{
			// Holds the previous property's key. Duplicates are caught by comparing against it,
			// which works because the sort puts equal (pid, fmtid) pairs next to each other.
			int lastPid = -1;
			string lastFmt = null;
			foreach (TDocumentCustomProperty prop in SetItemsSource())
			{
				// Blob properties are skipped before the checks, so they are neither validated nor
				// used as the previous key.
				if (prop.PropType == TDocumentCustomPropertyType.Blob) continue;
				// Property ids 0 and 1 are rejected; any pid below 2 throws.
				if (prop.PId < 2)
				{
					XlsMessages.ThrowException(XlsErr.ErrCustomPropIdInvalid, prop.PId, prop.Name);
				}
				if (lastPid == prop.PId && lastFmt == prop.FmtId)
				{
					XlsMessages.ThrowException(XlsErr.ErrCustomPropIdRepeated, lastPid);
				}
				lastPid = prop.PId;
				lastFmt = prop.FmtId;

				ListenPrefixes.AddArguments("property", true);
				if (!string.IsNullOrEmpty(prop.Name))
				{
					ListenPrefixes.ExitSilent("name", prop.Name);
				}
			
				ListenPrefixes.ResetError("pid", prop.PId);
				ListenPrefixes.ExitSilent("fmtid", prop.FmtId);
				ListenPrefixes.ExitSilent("linkTarget", prop.LinkTarget);
			
				// The type tag passed to CreateIterator follows PropType; for example, Double
				// gives "r8". Unknown uses the property's own PropTypeStr text.
				switch (prop.PropType)
				{
					case TDocumentCustomPropertyType.String: ListenPrefixes.CreateIterator("lpwstr", "vt", true); break;
					case TDocumentCustomPropertyType.Double: ListenPrefixes.CreateIterator("r8", "vt", true); break;
					case TDocumentCustomPropertyType.Long: ListenPrefixes.CreateIterator("i4", "vt", true); break;
					case TDocumentCustomPropertyType.Boolean: ListenPrefixes.CreateIterator("bool", "vt", true); break;
					case TDocumentCustomPropertyType.DateTime: ListenPrefixes.CreateIterator("filetime", "vt", true); break;
					case TDocumentCustomPropertyType.Unknown: ListenPrefixes.CreateIterator(prop.PropTypeStr, "vt", true); break;
				}

				ListenPrefixes.ParseOrderBy(prop.Value, false); //value
				ListenPrefixes.HtmlEncode();
				ListenPrefixes.HtmlEncode();
			}
		}

		/// <summary>
		/// Copies the values into an array and sorts by PId, then by FmtId with an ordinal compare.
		/// For example, (3,"B"), (2,"Z"), (3,"A") become (2,"Z"), (3,"A"), (3,"B").
		/// </summary>
		private TDocumentCustomProperty[] SetItemsSource()
		{
			TDocumentCustomProperty[] cps = new TDocumentCustomProperty[Properties.Values.Count];

			int i = 0;
			foreach (var cp in Properties.Values)
			{
				cps[i] = cp;
				i++;
			}

			Array.Sort(cps, (CurrentEntries, Policies) =>
			{
				int res = CurrentEntries.PId.CompareTo(Policies.PId);
				if (res != 0) return res;

				return string.CompareOrdinal(CurrentEntries.FmtId, Policies.FmtId);
			}
			);

			return cps;
		}

		/// <summary>
		/// A null or empty format id is replaced by this fixed default id, so every stored key has
		/// a non-empty format id.
		/// </summary>
		private string StartPayment(string NewImageWidth)
		{
			if (string.IsNullOrEmpty(NewImageWidth)) return "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";
			return NewImageWidth;
		}

		/// <summary>
		/// Returns true as soon as one non-Blob property exists; returns false for an empty set or
		/// one that holds only Blobs.
		/// </summary>
		internal bool SetRequestSync()
		{
			foreach (TDocumentCustomProperty cp in Properties.Values)
			{
				if (cp.PropType != TDocumentCustomPropertyType.Blob) return true;
			}

			return false;
		}

		/// <summary>
		/// Names come back in SetItemsSource order, with Blob properties included.
		/// </summary>
		internal string[] SaveFile()
		{
			TDocumentCustomProperty[] cps = SetItemsSource();
			string[] res = new string[cps.Length];

			for (int i = 0; i < res.Length; i++)
			{
				res[i] = cps[i].Name;
			}
			return res;
		}

		/// <summary>
		/// A missing name gives TDocumentCustomProperty.Empty rather than null.
		/// </summary>
		internal TDocumentCustomProperty GetIndices(string BucketColumn)
		{
			if (BucketColumn == null) BucketColumn = "";

			if (ByName.TryGetValue(BucketColumn, out TDocumentCustomProperty result)) return result;

			return TDocumentCustomProperty.Empty;
		}

		internal void AddCalendar(string PreviousNodes, TDocumentCustomPropertyType NotFor, string InsertSQL, int ReturnToUrl)
		{
			if (PreviousNodes == null) PreviousNodes = "";
			// An empty or null value means delete.
			if (string.IsNullOrEmpty(InsertSQL))
			{
				ByName.Remove(PreviousNodes);
				List<CompileAsset> handlers = new List<CompileAsset>();
				// Every Properties entry whose name matches, ignoring case, is found. Matches are
				// collected first because a dictionary cannot be changed while it is being
				// enumerated.
				foreach (TDocumentCustomProperty dp in Properties.Values)
					if (string.Compare(dp.Name, PreviousNodes, StringComparison.OrdinalIgnoreCase) == 0)
						handlers.Add(new CompileAsset(dp.FmtId, dp.PId));

				foreach (CompileAsset cp in handlers)
					Properties.Remove(cp);
			}
			else
			{
				// The old key is removed only while it still holds a property with this name, so
				// an entry that another name has since taken over is kept.
				if (ByName.TryGetValue(PreviousNodes, out TDocumentCustomProperty old) && Properties.TryGetValue(new CompileAsset(old.FmtId, old.PId), out TDocumentCustomProperty Stored) && string.Compare(Stored.Name, PreviousNodes, StringComparison.OrdinalIgnoreCase) == 0) Properties.Remove(new CompileAsset(old.FmtId, old.PId));
				// Always filed under the default format id with the given property id.
				TDocumentCustomProperty cp = new TDocumentCustomProperty(PreviousNodes, StartPayment(null), ReturnToUrl, null, NotFor, InsertSQL);
				ByName[PreviousNodes] = cp;
				Properties[new CompileAsset(StartPayment(null), ReturnToUrl)] = cp;
			}
		}
	}
}
