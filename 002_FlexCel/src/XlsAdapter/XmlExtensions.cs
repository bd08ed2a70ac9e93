/*
 * Decodes five flag bits from byte 12 and a string from offset 14 of a record buffer.
 * TriggerStatus copies them into ShowValues (SpaMassage), ShowSeriesName (Answers), ShowCategories
 * (DecimalValue), ShowPercents (CurrentValue), ShowBubbles (ShowLines) and the Separator
 * (FriendlyName).
 */
namespace FlexCel.XlsAdapter
{
using System;

using FlexCel.Core;
using FlexCel.Render;



internal class XmlExtensions : AccountStrings
{
    internal XmlExtensions(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}
    
    /// <summary>
    /// Each flag checks the buffer length first, so a buffer of 12 bytes or fewer reads as all
    /// flags off instead of throwing.
    /// </summary>
    internal bool Answers
    {
        get
        {
            return ConsumerId.Length > 12 && (ConsumerId[12] & 0x0001) != 0;
        }
    }

    internal bool DecimalValue
    {
        get
        {
            return ConsumerId.Length > 12 && (ConsumerId[12] & 0x0002) != 0;
        }
    }
    
    internal bool SpaMassage
    {
        get
        {
            return ConsumerId.Length > 12 && (ConsumerId[12] & 0x0004) != 0;
        }
    }

    internal bool CurrentValue
    {
        get
        {
            return ConsumerId.Length > 12 && (ConsumerId[12] & 0x0008) != 0;
        }
    }

    internal bool ShowLines
    {
        get
        {
            return ConsumerId.Length > 12 && (ConsumerId[12] & 0x0010) != 0;
        }
    }

    /// <summary>
    /// Returns null for a buffer of 16 bytes or fewer. Otherwise SeatDifference.GetUriString parses
    /// the string starting at offset 14, and only the string output is kept.
    /// </summary>
    internal String FriendlyName
    {
        get
        {
            if (ConsumerId.Length <= 16) return null;
            string Ret; long Rank;
            SeatDifference.GetUriString(true, ConsumerId, 14, false, 0, out Ret, out Rank);
            return Ret;
        }
    }
    
}

}
