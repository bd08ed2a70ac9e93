/*
 * Collects number, string and boolean keys with their positions and answers exact or nearest
 * lookups over them. AddNextItems files each key by type. Numbers and strings are appended to
 * lists that are sorted lazily on the next search, while for true and for false only the first
 * position seen is kept. CollectEvents returns the matched key and sets its position, or returns
 * null with -1. When add is true it seeks the first key not less than the lookup, otherwise the
 * last key not greater. When one type runs out it falls through to the next in the order numbers,
 * strings, false, true.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Holds a list of number, string and boolean keys with their positions, and finds exact or approximate matches among them.
    /// </summary>
    [Alias("Object", "TFormulaValue")]
    internal class FakeObject
    {
        #region Private Variables

        public int count;
        /// <summary>
        /// Keys compare through BsonBinaryData, so string keys differing only in case count as one
        /// key.
        /// </summary>
        public Dictionary<object, int> key2Param;
        private List<LiftedNull> doubleKeys;
        /// <summary>
        /// Reset to false by every add and set once the list is sorted, so repeated searches do not
        /// sort again.
        /// </summary>
        private bool isDoubleKeysSorted;
        private List<FakePolicy3> sKeys;
        private bool isSKeysSorted;
        private readonly bool doErrorHandling;
        /// <summary>
        /// Positions of the first false and first true keys added, -1 while none.
        /// </summary>
        private int keyFalse = -1;
        private int keyTrue = -1;

        #endregion

        public FakeObject(int startCount, bool raiseErrors)
        {
            count = startCount - 1;
            key2Param = new Dictionary<object, int>(new BsonBinaryData());
            this.doErrorHandling = raiseErrors;
        }

        internal object CollectEvents(object originalHeaders, bool add, out int values)
        {
            // A null lookup never matches.
            if (originalHeaders == null)
            {
                values = -1;
                return null;
            }
            if (originalHeaders is double)
            {
                if (doubleKeys != null)
                {
                    int index = PopAndAppend(new LiftedNull((double)originalHeaders, -1), add);
                    // A negative index means no number is at or below the lookup, and since
                    // numbers come first nothing lower exists.
                    if (index < 0) return GetParent(out values);
                    // index equals Count only when add is set and the lookup is above every
                    // number; the search then moves on to the lowest string.
                    if (index < doubleKeys.Count) 
                    {
                        values = doubleKeys[index].StaticEvents;
                        return doubleKeys[index].AlwaysShowUi;
                    }
                }
                else
                {
                    // Without numbers, a search for the last key not greater has nothing below it;
                    // with add set it continues to strings and booleans.
                    if (!add) return GetParent(out values);
                }

                return TurnOffLogging(out values);
            }
            string s = originalHeaders as string;
            if (s != null)
            {
                if (sKeys != null)
                {
                    int index = GetLineIndent(new FakePolicy3(s, -1), add);
                    // Below every string, the nearest lower key is the largest number, if any.
                    if (index < 0) return TrySetMember(out values);
                    if (index < sKeys.Count)
                    {
                        values = sKeys[index].RootDirectory;
                        return sKeys[index].RouteCache;
                    }
                }
                else
                {
                    if (!add) return TrySetMember(out values);
                }

                // Above every string, or with no strings and add set, the next higher keys are the
                // booleans.
                return FindOnPath(out values);
            }

            if (originalHeaders is bool)
            {
                // true is the highest key, so with add set only an exact true matches; otherwise
                // false is the nearest lower key.
                if ((bool)originalHeaders)
                {
                    if (keyTrue >= 0)
                    {
                        values = keyTrue;
                        return true;
                    }

                    if (add) return Settings(out values);

                    if (keyFalse >= 0)
                    {
                        values = keyFalse;
                        return false;
                    }

                }
                else
                {
                    if (keyFalse >= 0)
                    {
                        values = keyFalse;
                        return false;
                    }
                    // Looking up false with add set: true is the only higher key.
                    if (add)
                    {
                        if (keyTrue >= 0)
                        {
                            values = keyTrue;
                            return true;
                        }

                        return Settings(out values);
                    }
                }

                // Without an exact match and with add unset, the nearest lower key is the largest
                // string, else the largest number.
                return ParseTopLevel(out values);
            }

            // Keys of any other type match nothing.
            values = -1;
            return null;
        }

        /// <summary>
        /// Gives the lowest string when strings exist, else falls back to the booleans through
        /// FindOnPath.
        /// </summary>
        private object TurnOffLogging(out int y)
        {
            if (sKeys != null && sKeys.Count > 0)
            {
                FlipVertical();

                y = sKeys[0].RootDirectory;
                return sKeys[0].RouteCache;
            }

            return FindOnPath(out y);
        }

        /// <summary>
        /// Returns false before true as the smaller boolean, or nothing when neither was added.
        /// </summary>
        private object FindOnPath(out int y)
        {
            if (keyFalse >= 0)
            {
                y = keyFalse;
                return false;
            }
            if (keyTrue >= 0)
            {
                y = keyTrue;
                return true;
            }

            return Settings(out y);
        }

        /// <summary>
        /// Settings and GetParent both report no match: null with -1.
        /// </summary>
        private static object Settings(out int endRow)
        {
            endRow = -1;
            return null;
        }

        private static object GetParent(out int width)
        {
            width = -1;
            return null;
        }

        /// <summary>
        /// Returns the largest number, which is the last entry after sorting.
        /// </summary>
        private object TrySetMember(out int j)
        {
            if (doubleKeys != null && doubleKeys.Count > 0)
            {
                FormValue();

                j = doubleKeys[doubleKeys.Count - 1].StaticEvents;
                return doubleKeys[doubleKeys.Count - 1].AlwaysShowUi;
            }

            return GetParent(out j);
        }

        private object ParseTopLevel(out int i)
        {
            if (sKeys != null && sKeys.Count > 0)
            {
                FlipVertical();

                i = sKeys[sKeys.Count - 1].RootDirectory;
                return sKeys[sKeys.Count - 1].RouteCache;
            }

            return TrySetMember(out i);
        }

        /// <summary>
        /// Expects doubleKeys to exist. An exact hit resolves to the first of the equal keys. With
        /// add set, ~index is the first larger entry; without it, ~index - 1 is the last smaller
        /// one, or -1 when there is none. For keys {1, 2, 2, 5}, looking up 3 gives index 3 (key 5)
        /// with add, and index 1 (the first 2) without.
        /// </summary>
        internal int PopAndAppend(LiftedNull i, bool add)
        {
            FormValue();

            int index = doubleKeys.BinarySearch(i);
            if (index >= 0) return ConvertIndexer(i.AlwaysShowUi, index);

            if (add) return ~index;

            int newPos = ~index - 1;
            // A newPos of 0 is already the first entry and needs no walk back.
            if (newPos <= 0) return newPos;
            return ConvertIndexer(doubleKeys[newPos].AlwaysShowUi, newPos);
        }

        private int ConvertIndexer(double group, int found)
        {
            while (found - 1 >= 0 && doubleKeys[found - 1].AlwaysShowUi == group) found = found - 1;
            return found;
        }

        /// <summary>
        /// Same search as PopAndAppend, run over the case-insensitively sorted strings; sKeys must
        /// exist.
        /// </summary>
        internal int GetLineIndent(FakePolicy3 col, bool add)
        {
            FlipVertical();

            int index = sKeys.BinarySearch(col);
            if (index >= 0) return CheckState(col.RouteCache, index);

            if (add) return ~index;

            int newPos = ~index - 1;
            if (newPos <= 0) return newPos;
            return CheckState(sKeys[newPos].RouteCache, newPos);
        }

        private int CheckState(string rect, int found)
        {
            while (found - 1 >= 0 && sKeys[found - 1].RouteCache == rect) found = found - 1;
            return found;
        }

        private void FormValue()
        {
            if (!isDoubleKeysSorted)
            {
                // SetEndOfFile is called on the list only when keys were added since the last
                // search.
                AnonymousType.SetEndOfFile(doubleKeys);
                isDoubleKeysSorted = true;
            }
        }

        private void FlipVertical()
        {
            if (!isSKeysSorted)
            {
                AnonymousType.SetEndOfFile(sKeys);
                isSKeysSorted = true;
            }
        }

        private void LogProc(double i, int p)
        {
            if (doubleKeys == null) doubleKeys = new List<LiftedNull>();
            doubleKeys.Add(new LiftedNull(i, p));
            isDoubleKeysSorted = false;
        }

        private void AddStringKey(string v, int p)
        {
            if (sKeys == null) sKeys = new List<FakePolicy3>();
            sKeys.Add(new FakePolicy3(v, p));
            isSKeysSorted = false;
        }

        private void ConvertEntity(bool i, int p)
        {
            // Only the first position of each boolean is kept; later duplicates are ignored.
            if (i && keyTrue < 0) keyTrue = p;
            if (!i && keyFalse < 0) keyFalse = p;
        }

        internal void AddNextItems(object i, int p)
        {
            // A key of any other type is not stored at all.
            if (i is double) LogProc((double)i, p);
            string s = i as string;
            if (s != null) AddStringKey(s, p);
            if (i is bool) ConvertEntity((bool)i, p);
        }

        internal bool ParseQuery()
        {
            return doErrorHandling;
        }
    }
}
