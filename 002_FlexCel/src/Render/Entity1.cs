/*
 * Gives each distinct ToolBarImage a string id made of the prefix, "clip" and a 1-based, two-digit
 * number. It also keeps the images in first-seen order so callers can enumerate them by count and
 * 0-based index.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class Entity1
    {
        private readonly string Prefix;
        private readonly Dictionary<ToolBarImage, int> ClipIndex = new Dictionary<ToolBarImage, int>();
        private readonly List<ToolBarImage> ClipList = new List<ToolBarImage>();

        internal Entity1(string IdPrefix)
        {
            if (IdPrefix == null) Prefix = ""; else  Prefix = IdPrefix;
        }

        internal string GetInt64(ToolBarImage Clip)
        {
            int Result;
            if (ClipIndex.TryGetValue(Clip, out Result)) return ShiftLeftTest(Result);

            ClipList.Add(Clip);
            // The count is read after the Add, so numbering starts at 1: the first new clip gets
            // "clip01", and id N sits at list index N-1.
            ClipIndex[Clip] = ClipList.Count;
            return ShiftLeftTest(ClipList.Count);
        }

        public string ShiftLeftTest(int Index)
        {
            return Prefix + "clip" + Index.ToString("00");
        }

        public int AddressFamily
        {
            get { return ClipList.Count; }
        }

        public ToolBarImage this[int Index]
        {
            get { return ClipList[Index]; }
        }
    }
}
