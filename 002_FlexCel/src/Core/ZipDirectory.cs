/*
 * Keeps ZIP entries in two places: a list in insertion order for access by number, and a
 * dictionary keyed by FileName for lookup by name. The constructor chooses ordinal comparison,
 * either case-sensitive or case-insensitive. Add and Clear update both collections together. If a
 * name is added twice, the list keeps both entries but the dictionary keeps only the later one, so
 * FileCount can exceed the number of distinct names.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Holds information about a zip file.
	/// </summary>
    internal class ZipDirectory
    {
        private readonly List<ZipEntryInfo> fEntries = new List<ZipEntryInfo>();
        private readonly Dictionary<string, ZipEntryInfo> fEntriesByName;

        public ZipDirectory(bool pCaseInsensitive)
        {
            IEqualityComparer<string> sc = pCaseInsensitive ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
            fEntriesByName = new Dictionary<string, ZipEntryInfo>(sc);
        }

		public void Add(ZipEntryInfo Entry)
		{
			fEntries.Add(Entry);
			fEntriesByName[Entry.FileName] = Entry;
		}

        public void Clear()
        {
            fEntries.Clear();
            fEntriesByName.Clear();
        }

		public int FileCount { get {return fEntries.Count;} }

		public bool Contains(string pkName)
		{
			return fEntriesByName.ContainsKey(pkName);
		}

		public ZipEntryInfo GetEntry(string pkName)
		{
			// The dictionary indexer raises KeyNotFoundException for an absent name, so callers
			// can check Contains first.
			return fEntriesByName[pkName];
		}

		public ZipEntryInfo GetEntry(int pFileNumber)
		{
			return fEntries[pFileNumber];
		}

		public ZipEntryInfo LastEntry()
		{
			// An empty directory is reported as an invalid index instead of reaching the list with
			// index -1.
			if (FileCount == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidIndex);
			return GetEntry(FileCount - 1);
		}
    }
}
