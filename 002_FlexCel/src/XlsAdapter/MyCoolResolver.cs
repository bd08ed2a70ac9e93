/*
 * Maps ZoomType keys to positions in a RegRel32; GetModifiers drops a key's entry, then re-adds it
 * at the first equal position other than OtherIds, leaving it absent if none matches.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Xml.Serialization;

namespace FlexCel.XlsAdapter
{
    class MyCoolResolver : Dictionary<ZoomType, int>
    {
        internal void GetModifiers(ZoomType Greeting, RegRel32 AsBsonArray, int OtherIds)
        {
            Remove(Greeting);
            
            for (int i = 0; i < AsBsonArray.NotNullOne; i++)
            {
                if (OtherIds != i && AsBsonArray[i].Equals(Greeting))
                {
                    this[AsBsonArray[i]] = i;
                    return;
                }
            }
        }
    }
}
