/*
 * Marks positions in CharMap and derives substrings and numbers from them. ListOneTime and
 * SaveNewValue keep the first position given, and SaveNewValue also extends an end mark while
 * positions stay consecutive. KeyDown2 follows the latest position and sets Identification when
 * one is skipped. Each string property has an upper-case twin, and ParseEmpty splits a number by
 * SourceFile or by the run length. Marks start at -1 for unseen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace FlexCel.Core;

internal class Element
{
    public string CharMap;
    public int NamespaceID;
    public int IsDragging;
    public int Halted;
    public int ChunkIsDirty;
    public bool Identification;
    public double Unnecessary;
    public double OrderUpdated;
    public int MinimumAge;
    public int TypeRef;
    public double ReadAsInt32;
    public double SourceFile;
    public bool EscChar {
        get
        {
            return MinimumAge >= 0;
        }
    }
    public bool Counter8 {
        get
        {
            return Halted >= 0;
        }
    }
    public bool Phones {
        get
        {
            return IsDragging >= 0;
        }
    }
    public double AccountKey {
        get
        {
            // Run length of consecutive SaveNewValue positions: Halted 3 and ChunkIsDirty 5 give a
            // = 3 and 10^3 - 1 = 999.
            int a = ChunkIsDirty - Halted + 1;
            return Math.Pow(10, a) - 1;
        }
    }
    public bool FinallyBlock {
        get
        {
            return Phones;
        }
    }
    public string XrdElements {
        get
        {
            return CharMap.Substring(NamespaceID, MinimumAge - NamespaceID);
        }
    }
    public string SiteBase {
        get
        {
            // After a skipped position in KeyDown2, the text starts where the latest run began
            // instead of at NamespaceID.
            if (Identification)
            {
                return CharMap.Substring(MinimumAge, IsDragging - MinimumAge);
            }
            return CharMap.Substring(NamespaceID, IsDragging - NamespaceID);
        }
    }
    public string VisualLength {
        get
        {
            // Empty unless SaveNewValue has run and its first position is not before IsDragging.
            if (Halted < IsDragging || Halted < 0)
            {
                return "";
            }
            // With SourceFile above 0, the text stops before Halted and gets a "#"; otherwise it
            // runs through ChunkIsDirty inclusive.
            if (DroppedDups)
            {
                return CharMap.Substring(IsDragging + 1, Halted - IsDragging - 1) + "#";
            }
            return CharMap.Substring(IsDragging + 1, ChunkIsDirty - IsDragging);
        }
    }
    public string EncodeMessage {
        get
        {
            if (ChunkIsDirty < 0 || ChunkIsDirty >= CharMap.Length)
            {
                return "";
            }
            return CharMap.Substring(ChunkIsDirty + 1);
        }
    }
    public string Performers {
        get
        {
            return XrdElements.ToUpperInvariant();
        }
    }
    public string Executor {
        get
        {
            return SiteBase.ToUpperInvariant();
        }
    }
    public string PreviousLine {
        get
        {
            return VisualLength.ToUpperInvariant();
        }
    }
    public string Co2emission {
        get
        {
            return EncodeMessage.ToUpperInvariant();
        }
    }
    public Element(string Int32Null, int NotifyChange)
    {
        IsDragging = -1;
        Halted = -1;
        ChunkIsDirty = -1;
        Identification = false;
        MinimumAge = -1;
        TypeRef = -1;
        SourceFile = -1;
        CharMap = Int32Null;
        NamespaceID = NotifyChange;
    }
    internal void KeyDown2(int NoInlining)
    {
        // A position not right after the previous one (TypeRef) starts a new run; Identification
        // then stays true and MinimumAge moves there.
        if (TypeRef >= 0 && TypeRef != NoInlining - 1)
        {
            Identification = true;
            MinimumAge = NoInlining;
        }
        if (MinimumAge < 0)
        {
            MinimumAge = NoInlining;
        }
        TypeRef = NoInlining;
    }
    internal void SaveNewValue(int FieldHandle)
    {
        if (Halted < 0)
        {
            Halted = FieldHandle;
        }
        // Extends only while positions are consecutive: 3, 4, 5, 7 leaves Halted 3 and
        // ChunkIsDirty 5.
        if (ChunkIsDirty < 0 || ChunkIsDirty == FieldHandle - 1)
        {
            ChunkIsDirty = FieldHandle;
        }
    }
    internal void ListOneTime(int RepeatCount)
    {
        if (IsDragging < 0)
        {
            IsDragging = RepeatCount;
        }
    }
    internal void ParseEmpty(double RecreateState)
    {
        if (DroppedDups)
        {
            ReadAsInt32 = SourceFile;
            if (Identification)
            {
                // Whole part and rounded fraction in units of SourceFile: with SourceFile 8, 2.999
                // gives 2 and 8, which carries to 3 and 0.
                Unnecessary = Math.Floor(RecreateState);
                OrderUpdated = Math.Round((RecreateState - Unnecessary) * ReadAsInt32);
                if (OrderUpdated >= ReadAsInt32)
                {
                    Unnecessary++;
                    OrderUpdated -= ReadAsInt32;
                }
            }
            else
            {
                // Without a break the whole value is scaled: 1.5 with SourceFile 8 gives 12.
                OrderUpdated = Math.Round(RecreateState * ReadAsInt32);
            }
        }
        else
        {
            // Otherwise AccountKey and the break flag go to CaseLabel.ParseU1Gate, which must fill
            // all three outputs.
            CaseLabel.ParseU1Gate(RecreateState, AccountKey, Identification, out OrderUpdated, out ReadAsInt32, out Unnecessary);
        }
    }
    public bool DroppedDups {
        get
        {
            return SourceFile > 0;
        }
    }
    public bool Recoverable {
        get
        {
            return DroppedDups && !Identification;
        }
    }
}
