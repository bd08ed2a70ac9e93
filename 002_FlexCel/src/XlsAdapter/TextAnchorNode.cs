/*
 * Keeps a pool of border sets with a use count per slot, so equal borders share one index. BaseUrl
 * holds them by index, InitObject maps a value back to its index, and MetadataName holds the
 * counts. Slot 0 is reserved for a default TFlxBorders, which IsDeleteLeft stores on its first
 * call whatever it is given.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TextAnchorNode 
    {
        private readonly RestFnImpl MetadataName;
        private readonly List<TFlxBorders> BaseUrl;

        private readonly Dictionary<TFlxBorders, int> InitObject;


        internal TextAnchorNode(): base()
        {
            BaseUrl = new List<TFlxBorders>();
            InitObject = new Dictionary<TFlxBorders, int>();
            MetadataName = new RestFnImpl();

        }

        internal int ExitWriteLock(int ObjectsLoaded, TFlxBorders ValueIndex)
        {
            // A slot used at most once, slot 0 included, is changed in place; the new value is
            // registered in InitObject only when the old value's entry pointed at this slot.
            // Otherwise the value is shared or added, and this slot loses one use if the result is
            // another index.
            if (MetadataName[ObjectsLoaded] <= 1)
            {
                int Owner;
                if (InitObject.TryGetValue(BaseUrl[ObjectsLoaded], out Owner) && Owner == ObjectsLoaded)
                {
                    InitObject.Remove(BaseUrl[ObjectsLoaded]);
                    InitObject[ValueIndex] = ObjectsLoaded;
                }
                BaseUrl[ObjectsLoaded] = ValueIndex;
                MetadataName[ObjectsLoaded] = 1;
                return ObjectsLoaded;
            }
            int ret = PopulateObject(ValueIndex);
            if (ret != ObjectsLoaded) MetadataName[ObjectsLoaded]--;
            
            return ret;

        }

        internal TFlxBorders this[int RequiredText]
        {
            get
            {
                return BaseUrl[RequiredText];
            }
        }

        public int NewEventStatus
        {
            get
            {
                return BaseUrl.Count;
            }
        }

        public void IsDeleteLeft(TFlxBorders ToolWindow)
        {
            if (BaseUrl.Count == 0)
            {
                TFlxBorders indexMap = new TFlxBorders();
                BaseUrl.Add(indexMap);
                InitObject[indexMap] = BaseUrl.Count - 1;
            }
            else
            {
            BaseUrl.Add(ToolWindow);
         
            InitObject[ToolWindow] = BaseUrl.Count - 1;
            }
            MetadataName.Add(1);
        }

        public int PopulateObject(TFlxBorders StartTag)
        {
            int ret;
            if (InitObject.TryGetValue(StartTag, out ret))
            {
                MetadataName[ret]++;
                return ret;
            }

            // Stores a clone with count 1 and keys the dictionary on that clone.
            TFlxBorders newIndexMap = (TFlxBorders)StartTag.Clone();

            BaseUrl.Add(newIndexMap);

            InitObject[newIndexMap] = BaseUrl.Count - 1;
            MetadataName.Add(1);
            return BaseUrl.Count - 1;
        }

        internal int FindValueIndex(int Tenant)
        {
            // Slot 0 and negative indexes come back unchanged. Otherwise, when InitObject gives
            // another slot for this value, one use moves there and this count is not taken below
            // zero.
            if (Tenant <= 0) return Tenant;

            TFlxBorders tag = BaseUrl[Tenant];

            int ret;
            if (InitObject.TryGetValue(tag, out ret))
            {
                if (ret != Tenant)
                {
                    if (MetadataName[Tenant] > 0) MetadataName[Tenant]--;
                    MetadataName[ret]++;
                    return ret;
                }
            }            
            return Tenant;

        }

    }
}
