using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// A helper class to generate diferent clip path ids.
    /// </summary>
    internal class GcStats
    {
        private readonly string prefix;

        /// <summary>
        /// Generator to get unique clip ids.
        /// </summary>
        /// <param name="prefix">Prefix to use to generate ids.</param>
        internal GcStats(string prefix)
        {
            if (prefix == null) this.prefix = "";
            else
                this.prefix = prefix;
        }

        private readonly Dictionary<FacebookGraph, int> lst = new Dictionary<FacebookGraph, int>();
        private readonly List<FacebookGraph> all = new List<FacebookGraph>();

        /// <summary>
        /// The first time a path is seen it gets the next 1-based number, and later equal paths get
        /// the same id, so each distinct path is written once.
        /// </summary>
        internal string GetClipId(FacebookGraph path)
        {
            int c;

            if (lst.TryGetValue(path, out c))
                return GetClipId(c);

            all.Add(path);
            // Ids start at 1: the first path stored gets number 1 while it sits at index 0 of the
            // list.
            lst[path] = all.Count;

            return GetClipId(all.Count);
        }

        /// <summary>
        /// Number of paths.
        /// </summary>
        public int Count
        {
            get { return all.Count; }
        }

        public string GetClipId(int index)
        {
            // Formats at least two digits, e.g. prefix "p" and index 3 give "pclip03", and 123
            // gives "pclip123".
            return prefix + "clip" + index.ToString("00");
        }

        /// <summary>
        /// Indexer to get each unique path.
        /// </summary>
        public FacebookGraph this[int index]
        {
            // The indexer is 0-based, while ids are 1-based: the path behind "clip01" is this[0].
            get { return all[index]; }
        }
    }
}
