/*
 * Maps sheet names to sheet indexes and rejects duplicate names. When sheets are inserted or
 * removed, it shifts the index of every name a RepositoryStub lists from a given position on. It
 * also turns a name into a valid sheet name and builds unused numbered names.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class EntryThisSym
    {
        protected Tokens Hints;

        internal EntryThisSym()
        {
            Hints = new Tokens();
        }

        /// <summary>
        /// Returns -1 for an unknown name instead of throwing; AssertContents is the lookup that
        /// throws.
        /// </summary>
        internal int this[string name]
            {
            get
                {
                int idx;
                if (!Hints.TryGetValue(name, out idx))
                    {
                    return -1;
                    }
                return idx;
                }
            }

        internal void NodesRemoved()
            {
            Hints.Clear();
            }

        internal int HintCount { get { return Hints.Count; } }

        /// <summary>
        /// The duplicate check runs before the shift, so a rejected name leaves every stored index
        /// unchanged; entries from sourceIndex on move up by one to make room for sheetIndex.
        /// </summary>
        internal void WriteLiteral(RepositoryStub sourceAug, int sourceIndex, string name, int sheetIndex)
        {
            if (Hints.ContainsKey(name))
                XlsMessages.ThrowException(XlsErr.ErrDuplicatedSheetName, name);

            AddEntities(sourceAug, sourceIndex, 1);

            Hints.Add(name, sheetIndex);
        }

        /// <summary>
        /// Cuts to 31 characters, swaps / \ ? [ ] * for underscores and colons for dots, turns an
        /// empty result into one space and a leading or trailing apostrophe into an underscore;
        /// "a:b'" becomes "a.b_".
        /// </summary>
        static internal string ForOpenType(string name)
        {
            string result = name.Substring(0, Math.Min(31, name.Length));

            result = result.Replace("/", "_").Replace(@"\", "_").Replace("?", "_").Replace("[", "_").Replace("]", "_").Replace("*", "_").Replace(":", ".");
            if (result.Length == 0) result = " ";
            if (result.EndsWith(@"'", StringComparison.Ordinal))
                result = result.Substring(0, result.Length - 1) + "_";
            if (result.StartsWith(@"'", StringComparison.Ordinal))
                result = "_" + result.Substring(1);

            return result;
        }


        /// <summary>
        /// The suffix starts at the name count plus one and rises until unused: with three names,
        /// "Sheet" tries "Sheet4", then "Sheet5"; checked throws instead of wrapping.
        /// </summary>
        internal string CountFrom(RepositoryStub sourceOne, int index, string name, int sheetIndex)
        {
            int count = Hints.Count + 1;

            string newName;

            do
                {
                newName = name + count.ToString(CultureInfo.InvariantCulture);
                checked {++count;}
                }
            while (Hints.ContainsKey(newName));

            WriteLiteral(sourceOne, index, newName, sheetIndex);
            return newName;
        }

        internal void LogOff(string oldName, RepositoryStub src, int srcIndex)
        {
            Hints.Remove(oldName);

            // The entry at srcIndex is the removed one, so only the entries after it move down.
            AddEntities(src, srcIndex + 1, -1);
        }

        private void AddEntities(RepositoryStub source, int sourceIndex, int delta)
        {
            if (source == null) return;

            for (int i = sourceIndex; i < source.EntryCount; i++)
                Hints[source[i].Key] += delta;
        }

        internal void ForChild(string srcName, string dstName)
        {
            if (srcName == dstName) return;

            int index = Hints[srcName];

            int dstIndex;
            if (Hints.TryGetValue(dstName, out dstIndex))
                {
                // A destination name already bound to another index is a clash.
                if (dstIndex != index) XlsMessages.ThrowException(XlsErr.ErrDuplicatedSheetName, dstName);
                }

            Hints.Remove(srcName);
            // A null source shifts nothing, because renaming keeps the index.
            WriteLiteral(null, 0, dstName, index);
        }

        internal int AssertContents(string assertName)
        {
            int idx;
            if(!Hints.TryGetValue(assertName, out idx))
                {
                FlxMessages.ThrowException(FlxErr.ErrInvalidSheet, assertName);
                }
            return idx;
        }
    }
}
