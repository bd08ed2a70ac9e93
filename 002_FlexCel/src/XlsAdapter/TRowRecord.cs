/*
 * Holds one worksheet row's settings and converts them between the binary row record, a
 * constructed row and two save formats. The settings are a height, a packed option byte, a format
 * index and a set of extra flags. The option byte (ChunkDirty) carries the outline level in its
 * low three bits, plus the bits 16, 32, 64 and 128 that the second constructor fills from
 * collapsed, hidden, customHeight and hasFormat. The outline methods and the predicates read or
 * flip those bits. The format index counts only while bit 128 is set. ForwardTo and SaveToPxl
 * clamp the height and remap the format index through the caller's save data as they write.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter;

internal class TRowRecord : NormalRequest
{
    /// <summary>
    /// Backing value for Height, which clamps on every assignment.
    /// </summary>
    internal ushort PrepareCount;
    /// <summary>
    /// Read from offset 10 of the record and written back unchanged by ForwardTo.
    /// </summary>
    internal ushort KeepCommit;
    private byte ChunkDirty;
    /// <summary>
    /// Format index. FormatIndex returns it only when bit 128 of ChunkDirty is set, and returns 0
    /// otherwise.
    /// </summary>
    private int NewlineStrings;
    private TRowExtraFlags FJobDetail;
    internal TKeptXmlElementList DefaultHorSize;
    internal double WhiteList;
    internal int PersonsName;
    internal int Unrecognized;
    internal int TimerThread;
    internal int InequalityRole;

    /// <summary>
    /// Sets or clears a single bit in FJobDetail, leaving the other bits as they are.
    /// </summary>
    private void Passivate(TRowExtraFlags flag, bool value)
    {
        if (value)
        {
            FJobDetail |= flag;
        }
        else
        {
            FJobDetail = (TRowExtraFlags)((int)FJobDetail & ~(int)flag);
        }
    }

    internal bool GenericWriteFlag
    {
        get
        {
            return (FJobDetail & TRowExtraFlags.GenericWrite) != 0;
        }

        set
        {
            Passivate(TRowExtraFlags.GenericWrite, value);
        }
    }

    internal bool ShortInlineVarFlag
    {
        get
        {
            return (FJobDetail & TRowExtraFlags.ShortInlineVar) != 0;
        }

        set
        {
            Passivate(TRowExtraFlags.ShortInlineVar, value);
        }
    }

    internal bool BaseMockUriSslFlag
    {
        get
        {
            return (FJobDetail & TRowExtraFlags.BaseMockUriSsl) != 0;
        }

        set
        {
            Passivate(TRowExtraFlags.BaseMockUriSsl, value);
        }
    }

    /// <summary>
    /// Unlike the three flags above, this one is neither read by the binary constructor nor packed
    /// into the saved word by BuildModules.
    /// </summary>
    internal bool Attempt1Flag
    {
        get
        {
            return (FJobDetail & TRowExtraFlags.Attempt1) != 0;
        }

        set
        {
            Passivate(TRowExtraFlags.Attempt1, value);
        }
    }

    internal bool NestedScopeFlag
    {
        get
        {
            return (FJobDetail & TRowExtraFlags.NestedScope) != 0;
        }

        set
        {
            Passivate(TRowExtraFlags.NestedScope, value);
        }
    }

    /// <summary>
    /// Parses a binary row record: height from offset 6, an unchanged word from offset 10, the
    /// option byte from offset 12 and a format word from offset 14.
    /// </summary>
    internal TRowRecord(byte[] data, TXFIndexMap formats)
    {
        ushort rawHeight = BitConverter.ToUInt16(data, 6);
        KeepCommit = BitConverter.ToUInt16(data, 10);

        // This must be set before the checks below, because ToJsonString and TestOrNull both read
        // it.
        ChunkDirty = data[12];

        // A raw height of exactly 32768 without bit 64 becomes 285. Any other value keeps its low
        // 14 bits, so 0xC123 becomes 0x0123.
        if (rawHeight == ((ushort)((ushort)(ushort)32768)) && ToJsonString())
        {
            Height = 285;
        }
        else
        {
            Height = checked ((ushort)(rawHeight & 16383));
        }
        int formatFlags = BitConverter.ToUInt16(data, 14);
        // Bits 4096, 8192 and 16384 of the format word map to the three flags, and its low 12 bits
        // hold the format index.
        GenericWriteFlag = (formatFlags & 4096) != 0;
        ShortInlineVarFlag = (formatFlags & 8192) != 0;
        BaseMockUriSslFlag = (formatFlags & 16384) != 0;

        // Without a map the raw index is kept as-is. With a map it is translated, but only when
        // the has-format bit is set, and is 0 otherwise.
        if (formats == null)
        {
            NewlineStrings = formatFlags & 4095;
        }
        else
        {
            if (TestOrNull())
            {
                NewlineStrings = formats.OnSourceEvent(formatFlags & 4095);
            }
            else
            {
                NewlineStrings = 0;
            }
        }
    }

    /// <summary>
    /// Builds a row from explicit settings. An out-of-range or unformatted index becomes 0, and the
    /// height is clamped to 0 through the InsertCommand maximum.
    /// </summary>
    internal TRowRecord(int formatIndex, bool hasFormat, int height, bool customHeight, bool collapsed, bool hidden, int outlineLevel, bool baseMockUriSslFlag, bool genericWriteFlag, bool shortInlineVarFlag)
    {
        if (formatIndex < 0 || formatIndex > InsertCommand.v6b4fbaefddbb4be58890cbc2a06a5c10 || !hasFormat)
        {
            NewlineStrings = 0;
        }
        else
        {
            NewlineStrings = formatIndex;
        }

        if (height < 0)
        {
            Height = 0;
        }
        else if (height > InsertCommand.h54527d7100a04d64900566fe57c5e783)
        {
            Height = (ushort)((ushort)(ushort)InsertCommand.h54527d7100a04d64900566fe57c5e783);
        }
        else
        {
            Height = checked ((ushort)height);
        }

        ChunkDirty = checked ((byte)((collapsed ? 16 : 0) | (hidden ? 32 : 0) | (customHeight ? 64 : 0) | (hasFormat ? 128 : 0)));
        // Runs after the option byte is assigned, since that assignment leaves the three
        // outline-level bits at zero.
        TestBitmap(outlineLevel);

        GenericWriteFlag = genericWriteFlag;
        ShortInlineVarFlag = shortInlineVarFlag;
        BaseMockUriSslFlag = baseMockUriSslFlag;
    }

    internal TRowRecord(int height, bool autoHeight)
    {
        Height = checked ((ushort)height);
        // When the height is not automatic, bit 64 is set.
        ChunkDirty = autoHeight ? (byte)0 : (byte)64;
        NewlineStrings = 0;
    }

    internal override int RecordId
    {
        get
        {
            return 520;
        }
    }

    internal int FormatIndex
    {
        get
        {
            if (TestOrNull())
            {
                return NewlineStrings;
            }
            return 0;
        }

        set
        {
            ChunkDirty = checked ((byte)(ChunkDirty | 128));
            NewlineStrings = value;
        }
    }

    internal ushort Height
    {
        get
        {
            return PrepareCount;
        }

        set
        {
            if (value > InsertCommand.h54527d7100a04d64900566fe57c5e783)
            {
                value = (ushort)((ushort)(ushort)InsertCommand.h54527d7100a04d64900566fe57c5e783);
            }

            if (value < 0)
            {
                value = 0;
            }

            PrepareCount = value;
        }
    }

    internal void GenerateId()
    {
        ChunkDirty = checked ((byte)(ChunkDirty | 64));
    }

    /// <summary>
    /// Clears bit 64 and leaves every other option bit as it is.
    /// </summary>
    internal void ParseJson()
    {
        ChunkDirty = checked ((byte)(((byte)((byte)(((byte)(ChunkDirty & (byte)((byte)(byte.MaxValue ^ 64)))) & (byte)((byte)(byte.MaxValue ^ 64)))))));
    }

    /// <summary>
    /// Applies an outline change at a given level to this row. Rows at or deeper than level are
    /// hidden (bit 32). With setCollapsed they are also marked collapsed or expanded (bit 16). A
    /// row one level shallower is unhidden and marked collapsed when setCollapsed is true. Other
    /// shallower rows lose both bits. Example: with level 2, a level-3 row is hidden, and a level-1
    /// row with setCollapsed gets bit 16 set and bit 32 cleared.
    /// </summary>
    internal void SmokeTest(int level, TCollapseChildrenMode collapseMode, bool setCollapsed)
    {
        int currentLevel = BeginPutBlock();

        if (currentLevel == 0)
        {
            return; // I don't touch it, whatever state it is.
        }

        if (currentLevel >= level)
        {
            ChunkDirty = checked ((byte)(ChunkDirty | 32));
            if (setCollapsed)
            {
                if (collapseMode == TCollapseChildrenMode.Collapsed)
                {
                    ChunkDirty = checked ((byte)(ChunkDirty | 16));
                }

                if (collapseMode == TCollapseChildrenMode.Expanded)
                {
                    ChunkDirty = checked ((byte)(((byte)(ChunkDirty & (byte)((byte)(byte.MaxValue ^ 16))))));
                    return;
                }
            }
        }
        else
        {
            if (setCollapsed && currentLevel == checked (level - 1))
            {
                ChunkDirty = checked ((byte)((byte)((byte)((ChunkDirty & (byte)((byte)(byte.MaxValue ^ 32)))) | ((byte)16))));
                return;
            }
            ChunkDirty = checked ((byte)(((byte)((byte)(((byte)(ChunkDirty & (byte)((byte)(byte.MaxValue ^ 32))))) & (byte)((byte)(byte.MaxValue ^ 16))))));
        }
    }

    internal void PushOptional(bool hidden)
    {
        if (hidden)
        {
            ChunkDirty = checked ((byte)(ChunkDirty | 32));
        }
        else
        {
            ChunkDirty = checked ((byte)(((byte)(ChunkDirty & (byte)((byte)(byte.MaxValue ^ 32))))));
        }
    }

    internal bool ToJsonString()
    {
        // True when bit 64 is clear. The binary constructor requires this before it substitutes
        // 285 for the marker height.
        return (ChunkDirty & 64) != 64;
    }

    internal bool PerformClone()
    {
        return (ChunkDirty & 16) == 16;
    }

    internal bool PingFlood()
    {
        return (ChunkDirty & 32) == 32;
    }

    internal bool TestOrNull()
    {
        return (ChunkDirty & 128) == 128;
    }

    /// <summary>
    /// True when the row differs from a plain row of the given height and visibility. That is the
    /// case if any option bit other than hidden is set, the hidden state differs, or the height
    /// differs. Example: options 32, hidden true and the same height give false.
    /// </summary>
    internal bool GetCurrentKey(int height, bool hidden)
    {
        bool isHidden = (ChunkDirty & 32) != 0;
        bool hiddenChanged = (hidden ^ isHidden);

        return (ChunkDirty & (byte.MaxValue ^ 32)) != 0 || hiddenChanged || Height != height;
    }

    internal int NewTriggerId()
    {
        // Places the option byte in the low half of the written word with bit 8 set. Example:
        // options of 32 give 288.
        return checked ((ushort)(ChunkDirty + 256));
    }

    internal void DoCallback(int options)
    {
        // Replaces the whole option byte with the low 8 bits of options, outline level included.
        ChunkDirty = checked ((byte)(options & byte.MaxValue));
    }

    internal void TestBitmap(int outlineLevel)
    {
        ChunkDirty = checked ((byte)((byte)((ChunkDirty & (byte)((byte)(byte.MaxValue ^ 7)))) | (outlineLevel & 7)));
    }

    internal int BeginPutBlock()
    {
        return ChunkDirty & 7;
    }

    /// <summary>
    /// Clamps the column span to minCol through maxCol + 1, pulls firstCol down to lastCol if they
    /// cross, then writes the record. Example: with minCol 2 and maxCol 5, a span from 0 to 10 is
    /// written as 2 to 6. The checked casts throw for values beyond the ushort range.
    /// </summary>
    internal void DeleteTaskTest(IXlsStreamWriter writer, TSaveData formats, int minCol, int maxCol, int row, uint firstCol, uint lastCol)
    {
        if (firstCol < minCol)
        {
            firstCol = checked ((ushort)(((ushort)((ushort)minCol))));
        }

        if (lastCol > checked (maxCol + 1))
        {
            lastCol = checked ((ushort)(((ushort)((ushort)checked (maxCol + 1)))));
        }

        if (firstCol > lastCol)
        {
            firstCol = lastCol;
        }

        ForwardTo(writer, formats, row, firstCol, lastCol);
    }

    protected override TBaseRecord DoCopy(TCopyContext source)
    {
        return (TRowRecord)base.DoCopy(source);
    }

    /// <summary>
    /// Rows are written through ForwardTo, which needs a column span, so this generic entry raises
    /// an internal error.
    /// </summary>
    internal override void SaveToStream(IXlsStreamWriter writer, TSaveData formats, int row)
    {
        FlxMessages.ThrowException(FlxErr.ErrInternal);
    }

    internal void ForwardTo(IXlsStreamWriter writer, TSaveData formats, int row, uint firstCol, uint lastCol)
    {
        // The record length comes from TotalDataSize, which adds 12 bytes to the base size.
        writer.MakeVariable(520, checked ((ushort)(((ushort)((ushort)TotalDataSize())))));
        writer.TryGetFilePath(row);
        writer.ExpandNodes(checked ((ushort)(((ushort)((ushort)firstCol)))));
        writer.ExpandNodes(checked ((ushort)(((ushort)((ushort)lastCol)))));

        ushort height = Height;
        if (height > InsertCommand.h54527d7100a04d64900566fe57c5e783)
        {
            height = (ushort)((ushort)(ushort)InsertCommand.h54527d7100a04d64900566fe57c5e783);
        }

        writer.ExpandNodes(height);

        writer.ExpandNodes(0);
        writer.ExpandNodes(KeepCommit);
        writer.ExpandNodes(checked ((ushort)(((ushort)((ushort)NewTriggerId())))));
        // Without the has-format bit, the fixed index 15 is written instead of a remapped one, and
        // either value is checked before being packed.
        int formatIndex = TestOrNull()
            ? formats.WriteRID(NewlineStrings)
            : 15;
        TIndexChecks.TestIsPixel(formatIndex);

        writer.ExpandNodes(BuildModules(formatIndex));
    }

    internal ushort BuildModules(int formatIndex)
    {
        // Example: format index 20 with only GenericWriteFlag set gives 4116. The checked cast
        // throws if the sum exceeds 65535.
        return checked ((ushort)(formatIndex + (GenericWriteFlag ? 4096 : 0) + (ShortInlineVarFlag ? 8192 : 0) + (BaseMockUriSslFlag ? 16384 : 0)));
    }

    internal override byte AwaitResult() => 8;

    internal override void SaveToPxl(TPxlStream writer, int row, TPxlSaveData formats)
    {
        // Rows past 16383 are skipped in this format without any error.
        if (row > 16383)
        {
            return;
        }

        writer.WriteByte(8);
        writer.WriteUInt16(checked ((ushort)(((ushort)((ushort)row)))));
        ushort height = Height;

        if (height > InsertCommand.h54527d7100a04d64900566fe57c5e783)
        {
            height = (ushort)((ushort)(ushort)InsertCommand.h54527d7100a04d64900566fe57c5e783);
        }
        writer.WriteUInt16(height);

        ushort options = 0;
        // Option bit 1 is written only when both the has-format bit and the hidden bit are set.
        if (TestOrNull() && PingFlood())
        {
            options = checked ((ushort)(options | 1));
        }

        writer.WriteUInt16(options);
        writer.WriteUInt16(formats.PromptToLogin(FormatIndex));
    }

    internal override int TotalDataSize() => checked (base.TotalDataSize() + 12);
    /// <summary>
    /// Hands DefaultHorSize by reference to TKeptXmlElementList.ForProperty together with the new
    /// element.
    /// </summary>
    internal void CheckName(TKeptXmlElement value) => TKeptXmlElementList.ForProperty(ref DefaultHorSize, value);

    #region Members used under their hash names
    // Each stands for the member named in its body.
    internal ushort ie044fb4841c54f178330fc10e07681e4 { get { return Height; } set { Height = value; } }
    internal int p48880f7450744684988c4fe1cbded096 { get { return FormatIndex; } set { FormatIndex = value; } }
    internal bool ab9c0730db61340e3a16aaa8c11918ed2 { get { return GenericWriteFlag; } set { GenericWriteFlag = value; } }
    internal bool if3e694bacf224e8599a5b624db42e11d { get { return ShortInlineVarFlag; } set { ShortInlineVarFlag = value; } }
    internal bool ge28878a4e6824e169be90fa64f873526 { get { return BaseMockUriSslFlag; } set { BaseMockUriSslFlag = value; } }
    internal bool j103353fa9dcb413eb2a3006aa609d343 { get { return Attempt1Flag; } set { Attempt1Flag = value; } }
    internal bool d470818537bf94cb5bc45cee0966fce94 { get { return NestedScopeFlag; } set { NestedScopeFlag = value; } }
    #endregion
}
