/*
 * Keeps named entries in a case-insensitive sorted list and gives each one a name not already
 * taken, adding or raising a trailing number when needed. An optional callback lets names used
 * outside this list count as taken too. Adding and renaming both go through GetUniqueName. A
 * separate counter, maxId, hands out ids that stay above every id recorded so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class HeapNode
    {
        private int maxId;
        /// <summary>
        /// OrdinalIgnoreCase makes "Table" and "TABLE" the same key. Sorting puts names that share
        /// a prefix next to each other, which the neighbour scan in GetUniqueName relies on.
        /// </summary>
        private readonly SortedList<string, TCellEntry> items = new SortedList<string, TCellEntry>(StringComparer.OrdinalIgnoreCase);

        public HeapNode()
        {
        }

        public int DataForSpan
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Returns the name unchanged if no one uses it. Otherwise it reads the highest number
        /// among nearby keys with the same prefix and returns that number plus one. Example: keys
        /// {"Table","Table1","Table2"} and name "Table" give prefix "Table" and highest 2, so the
        /// result is "Table3".
        /// </summary>
        private string GetUniqueName(string name, Func<string, bool> isNameUsed)
        {
            string candidate = name;
            int foundIndex = items.IndexOfKey(candidate);
            while (foundIndex < 0)
            {
                bool usedElsewhere = isNameUsed != null && isNameUsed(candidate);
                if (!usedElsewhere)
                {
                    return candidate;
                }

                // Taken only outside the list, so try name1, name2 and so on, then check the list
                // again.
                long firstFree = SkipUsedNumbers(isNameUsed, name, 0) + 1;
                candidate = name + firstFree.ToString(CultureInfo.InvariantCulture);
                foundIndex = items.IndexOfKey(candidate);
            }

            string prefix;
            long highest;
            SplitName(candidate, out prefix, out highest);

            // Both scans stop at the first neighbour whose prefix differs.
            int after = foundIndex + 1;
            while (after < items.Count && UpdateHighest(after, prefix, ref highest))
            {
                after++;
            }

            int before = foundIndex - 1;
            while (before >= 0 && UpdateHighest(before, prefix, ref highest))
            {
                before--;
            }

            // Moves past numbers the callback still reports as taken.
            highest = SkipUsedNumbers(isNameUsed, prefix, highest);
            return prefix + (highest + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the last number in the run after number that is taken; the caller adds one. With
        /// no callback it returns number unchanged.
        /// </summary>
        private static long SkipUsedNumbers(Func<string, bool> isNameUsed, string prefix, long number)
        {
            if (isNameUsed == null)
            {
                return number;
            }

            long current = number;
            while (isNameUsed(prefix + (current + 1).ToString(CultureInfo.InvariantCulture)))
            {
                current++;
            }
            return current;
        }

        private bool UpdateHighest(int index, string prefix, ref long highest)
        {
            string itemPrefix;
            long itemNumber;
            SplitName(items.Keys[index], out itemPrefix, out itemNumber);

            if (!string.Equals(itemPrefix, prefix, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            highest = Math.Max(highest, itemNumber);
            return true;
        }

        /// <summary>
        /// A name with no trailing digits counts as number 1, so "Table" next becomes "Table2". An
        /// all-digit name gets an empty prefix. Convert.ToInt64 throws OverflowException if the
        /// digits do not fit in a long.
        /// </summary>
        private static void SplitName(string name, out string prefix, out long number)
        {
            prefix = "";
            number = 0;
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            int prefixLength = name.Length;
            while (prefixLength > 0 && char.IsDigit(name, prefixLength - 1))
            {
                prefixLength--;
            }

            prefix = name.Substring(0, prefixLength);
            number = prefixLength < name.Length
                ? Convert.ToInt64(name.Substring(prefixLength))
                : 1;
        }

        public int SelectTemplate()
        {
            maxId++;
            return maxId;
        }

        /// <summary>
        /// Raising maxId here keeps later SelectTemplate ids above this one.
        /// </summary>
        public void MakeLevelsAuto(int id)
        {
            if (id > maxId)
            {
                maxId = id;
            }
        }

        /// <summary>
        /// Renames item in place if its name is taken. items.Add cannot hit a duplicate because the
        /// name was just made unique.
        /// </summary>
        public void MediaBubbling5(TCellEntry item, Func<string, bool> isNameUsed)
        {
            item.Doctype = GetUniqueName(item.Doctype, isNameUsed);
            item.Covariant = item.Doctype;
            items.Add(item.Doctype, item);
            MakeLevelsAuto(item.AstCompileUnit);
        }

        /// <summary>
        /// SortedList.Remove does nothing when the name is absent.
        /// </summary>
        public void Remove(string name)
        {
            items.Remove(name);
        }

        public int Primitives2(string name)
        {
            return items.IndexOfKey(name);
        }

        public bool VisitArrayType(string name)
        {
            return items.ContainsKey(name);
        }

        public bool ToUTCTime(string name, out TCellEntry item)
        {
            return items.TryGetValue(name, out item);
        }

        public Guid RemoveAll(string name)
        {
            TCellEntry item;
            if (!items.TryGetValue(name, out item))
            {
                FlxMessages.ThrowException(FlxErr.ErrTableNotFound, name);
            }
            return item.WhiteSpace;
        }

        internal void Rename(string oldName, ref string newName, Func<string, bool> isNameUsed)
        {
            TCellEntry item;
            if (!items.TryGetValue(oldName, out item))
            {
                FlxMessages.ThrowException(FlxErr.ErrTableNotFound, oldName);
            }

            // The old key is removed first, so renaming to the same name, or changing only its
            // case, keeps that name. newName is passed by ref so the caller sees the adjusted
            // name.
            items.Remove(oldName);
            newName = GetUniqueName(newName, isNameUsed);
            item.Covariant = newName;
            item.Doctype = newName;
            items.Add(newName, item);
        }
    }
}
