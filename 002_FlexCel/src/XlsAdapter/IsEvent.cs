/*
 * Holds one record type 520: an indent clamped to ChannelCurve.IntProperty3, a flags byte in
 * TargetObject, a colour index in InputBuilders, and three more flags in LastUsedAt. Bits 0-2 of
 * TargetObject hold a level, and bits 0x10, 0x20, 0x40 and 0x80 are separate switches. The colour
 * counts only while 0x80 is set. One constructor decodes a byte array at fixed offsets, and two
 * others build the record from arguments. ProjectFields and FindAssemblies write it out in two
 * different layouts.
 */
using System;
using FlexCel.Core;

// ReSharper disable once CheckNamespace

namespace FlexCel.XlsAdapter;

#nullable disable

internal class IsEvent : Type1Point3
{
    internal ushort AccessPolicy;
    internal ushort QuoteName;
    /// <summary>
    /// 0x10 is read by ResumeTriggers and 0x20 by TestMapMember. When 0x40 is clear, GetSqlDbType
    /// is true. 0x80 marks InputBuilders as valid.
    /// </summary>
    private byte TargetObject;
    /// <summary>
    /// Colour index; MaxBatchSize returns it only while bit 0x80 is set.
    /// </summary>
    private int InputBuilders;
    private PairingHeap LastUsedAt;
    internal LeafChar Hscale;
    internal double OpenIdProvider;
    internal int AsyncMoveNext;
    internal int SubSteps;
    internal int LazyCollection;
    internal int MetaName;

    /// <summary>
    /// Sets or clears just the given PairingHeap bits and leaves all other bits of LastUsedAt as
    /// they were.
    /// </summary>
    private void IsValueType(PairingHeap SecondOne, bool OnSerialized)
    {
        if (OnSerialized)
        {
            LastUsedAt |= SecondOne;
        }
        else
        {
            LastUsedAt = (PairingHeap)((uint)LastUsedAt & ~(uint)SecondOne);
        }
    }

    internal bool LoginLabel
    {
        get => (LastUsedAt & PairingHeap.LogPos) != 0;
        set => IsValueType(PairingHeap.LogPos, value);
    }

    internal bool ThreadLocks
    {
        get => (LastUsedAt & PairingHeap.Track) != 0;
        set => IsValueType(PairingHeap.Track, value);
    }

    internal bool AddressLine
    {
        get => (LastUsedAt & PairingHeap.ScrollInfo) != 0;
        set => IsValueType(PairingHeap.ScrollInfo, value);
    }

    internal bool ExtraData
    {
        get => (LastUsedAt & PairingHeap.MarkerColor) != 0;
        set => IsValueType(PairingHeap.MarkerColor, value);
    }

    internal bool FailCounter
    {
        get => (LastUsedAt & PairingHeap.Ldelema) != 0;
        set => IsValueType(PairingHeap.Ldelema, value);
    }

    /// <summary>
    /// Reads the indent word at offset 6, QuoteName at 10, the flags byte at 12 and a word at 14.
    /// That word's 0x1000, 0x2000 and 0x4000 bits become the LastUsedAt flags, and its low 12 bits
    /// become the colour. SecretKey needs at least 16 bytes. The flags byte is read first because
    /// GetSqlDbType and CreateGlobal below depend on it.
    /// </summary>
    internal IsEvent(byte[] SecretKey, CanvasRenderer InpcProperty)
    {
        ushort a = BitConverter.ToUInt16(SecretKey, 6);
        QuoteName = BitConverter.ToUInt16(SecretKey, 10);
        TargetObject = SecretKey[12];

        // A raw 0x8000 with bit 0x40 clear becomes 285. Any other word keeps only its low 14 bits,
        // so 0x8005 gives 5.
        if (a == 0x8000 && GetSqlDbType())
        {
            IndentBlocks = 285;
        }
        else
        {
            IndentBlocks = (ushort)(a & 0x3FFF);
        }

        int mi3 = BitConverter.ToUInt16(SecretKey, 14);

        LoginLabel = (mi3 & 0x1000) != 0;
        ThreadLocks = (mi3 & 0x2000) != 0;
        AddressLine = (mi3 & 0x4000) != 0;

        // Without a CanvasRenderer the raw colour is kept. With one, the colour goes through
        // ConstructUri only when bit 0x80 is set, and is 0 otherwise.
        if (InpcProperty == null)
        {
            InputBuilders = mi3 & 0x0FFF;
        }
        else if (CreateGlobal())
        {
            InputBuilders = InpcProperty.ConstructUri(mi3 & 0x0FFF);
        }
        else
        {
            InputBuilders = 0;
        }
    }

    internal IsEvent(int BucketColumn, bool SentimentScore, int LastDocument,
        bool AsBoolean, bool LazyLoading, bool IsDouble, int DocType, bool SupportsMeta, bool JobStoreType, bool ModFlags)
    {
        // The colour is kept only when SentimentScore is set and the value lies in
        // 0..ChannelCurve.ImageSize. SentimentScore also sets bit 0x80 below, so MaxBatchSize
        // returns the kept value.
        if (BucketColumn < 0 || BucketColumn > ChannelCurve.ImageSize || !SentimentScore)
        {
            InputBuilders = 0;
        }
        else
        {
            InputBuilders = BucketColumn;
        }

        if (LastDocument < 0)
        {
            IndentBlocks = 0;
        }
        else if (LastDocument > ChannelCurve.IntProperty3)
        {
            IndentBlocks = (ushort)ChannelCurve.IntProperty3;
        }
        else
        {
            IndentBlocks = (ushort)LastDocument;
        }

        TargetObject = (byte)((LazyLoading ? 0x10 : 0) | (IsDouble ? 0x20 : 0) |
                              (AsBoolean ? 0x40 : 0) | (SentimentScore ? 0x80 : 0));

        // Runs after the flags byte is assembled, so the level goes into bits 0-2 without being
        // overwritten.
        TypeChar(DocType);

        LoginLabel = JobStoreType;
        ThreadLocks = ModFlags;
        AddressLine = SupportsMeta;
    }

    internal IsEvent(int PaddingRight, bool KeyFile)
    {
        IndentBlocks = (ushort)PaddingRight;
        // KeyFile true leaves 0x40 clear, so GetSqlDbType returns true.
        TargetObject = KeyFile ? (byte)0 : (byte)0x40;
        InputBuilders = 0; //default
    }

    internal override int InterfaceName => 520;

    internal int MaxBatchSize
    {
        get => CreateGlobal() ? InputBuilders : 0;
        // Any assignment sets bit 0x80, so the getter returns the new value from then on.
        set
        {
            TargetObject |= 0x80;
            InputBuilders = value;
        }
    }

    internal ushort IndentBlocks
    {
        get => AccessPolicy;
        // Values above ChannelCurve.IntProperty3 are stored as IntProperty3.
        set
        {
            if (value > ChannelCurve.IntProperty3) //overflow
            {
                value = (ushort)ChannelCurve.IntProperty3;
            }

            if (value < 0)
            {
                value = 0;
            }

            AccessPolicy = value;
        }
    }

    internal void GetProperties()
    {
        TargetObject |= 0x40;
    }

    /// <summary>
    /// The mask 0xBF clears only bit 0x40.
    /// </summary>
    internal void EmbedImages()
    {
        TargetObject &= 0xBF;
    }

    /// <summary>
    /// Level 0 changes nothing. A level of at least ShowSpinner sets 0x20, and with CounterName it
    /// also sets 0x10 for Collapsed or clears it for Expanded. A lower level, with CounterName and
    /// exactly ShowSpinner - 1, sets 0x10 and clears 0x20; every other case clears both. Example:
    /// level 2, ShowSpinner 3, CounterName true sets 0x10 and clears 0x20.
    /// </summary>
    internal void Repeat2(int ShowSpinner, TCollapseChildrenMode ReadOnlyProxy, bool CounterName)
    {
        int oldIndentLevel = EatException();

        if (oldIndentLevel == 0)
        {
            return;
        }
        else if (oldIndentLevel >= ShowSpinner)
        {
            TargetObject |= 0x20;
            if (CounterName)
            {
                if (ReadOnlyProxy == TCollapseChildrenMode.Collapsed)
                {
                    TargetObject |= 0x10;
                }

                if (ReadOnlyProxy == TCollapseChildrenMode.Expanded)
                {
                    TargetObject &= 0xEF;
                    return;
                }
            }
        }
        else
        {
            if (CounterName && oldIndentLevel == ShowSpinner - 1)
            {
                TargetObject = (byte)((TargetObject & 0xDF) | 0x10);
                return;
            }

            TargetObject &= 0xCF;
        }
    }

    internal void GetUtcOffset(bool RecreateState)
    {
        if (RecreateState)
        {
            TargetObject |= 0x20;
        }
        else
        {
            TargetObject &= 0xDF;
        }
    }

    internal bool GetSqlDbType()
    {
        return (TargetObject & 0x40) != 0x40;
    }

    internal bool ResumeTriggers()
    {
        return (TargetObject & 0x10) == 0x10;
    }

    internal bool TestMapMember()
    {
        return (TargetObject & 0x20) == 0x20;
    }

    internal bool CreateGlobal()
    {
        return (TargetObject & 0x80) == 0x80;
    }

    /// <summary>
    /// Returns true when any flag bit other than 0x20 is set, when bit 0x20 differs from
    /// InnerFormat, or when the indent differs from CuisinesGerman.
    /// </summary>
    internal bool DeleteAlice(int CuisinesGerman, bool InnerFormat)
    {
        bool mdOrientation = (TargetObject & 0x20) != 0;
        bool differ = InnerFormat ^ mdOrientation;

        return (TargetObject & 0xDF) != 0 || differ || !(IndentBlocks == CuisinesGerman);
    }

    /// <summary>
    /// Example: a flags byte of 0x25 gives 0x125.
    /// </summary>
    internal int NullLoggerTest()
    {
        return (ushort)(TargetObject + 0x100);
    }

    internal void ParseValuePair(int HasLoadError)
    {
        TargetObject = (byte)(HasLoadError & 0xFF);
    }

    internal void TypeChar(int Co2emission)
    {
        // Keeps bits 3-7 and stores the low three bits of Co2emission, so 9 stores 1.
        TargetObject = (byte)((TargetObject & 0xF8) | (Co2emission & 7));
    }

    internal int EatException()
    {
        return TargetObject & 7;
    }

    /// <summary>
    /// Raises DeviceId to at least BuiltinTypes, lowers SpaRoom8 to at most WriteRole + 1, then
    /// caps DeviceId at SpaRoom8. Example: 2, 5, 0, 10 gives 2 and 6.
    /// </summary>
    internal void GetSizes(MessageOpcode LessSource, AMapEntry MinimumItems,
        int BuiltinTypes, int WriteRole, int PendingRequest, uint DeviceId, uint SpaRoom8)
    {
        if (DeviceId < BuiltinTypes)
        {
            DeviceId = (ushort)BuiltinTypes;
        }

        if (SpaRoom8 > WriteRole + 1)
        {
            SpaRoom8 = (ushort)(WriteRole + 1);
        }

        if (DeviceId > SpaRoom8)
        {
            DeviceId = SpaRoom8;
        }

        ProjectFields(LessSource, MinimumItems, PendingRequest, DeviceId, SpaRoom8);
    }

    protected override ItemsSample SetPluralizer(CreateBug MacKey)
    {
        return (IsEvent)base.SetPluralizer(MacKey);
    }

    internal override void GetProfile(MessageOpcode DatabaseSchema, AMapEntry EmptySubject, int IsPrimary)
    {
        FlxMessages.ThrowException(FlxErr.ErrInternal);
    }

    /// <summary>
    /// Writes record 520 with length GetTsiToken. The words follow in this order: AppSettings, the
    /// two bounds, the clamped indent, a zero word, QuoteName, the flags word and the colour word.
    /// </summary>
    internal void ProjectFields(MessageOpcode JobType,
        AMapEntry Param1, int AppSettings, uint IsInDesignTool, uint ExpiredMessage)
    {
        JobType.CharTest1(520, checked((ushort)GetTsiToken()));
        JobType.IsNotSet(AppSettings);
        JobType.OnValueChanged((ushort)IsInDesignTool);
        JobType.OnValueChanged((ushort)ExpiredMessage);

        ushort mi = IndentBlocks;
        if (mi > ChannelCurve.IntProperty3)
        {
            mi = (ushort)ChannelCurve.IntProperty3;
        }

        JobType.OnValueChanged(mi);
        JobType.OnValueChanged(0); // reserved

        JobType.OnValueChanged(QuoteName);

        JobType.OnValueChanged((ushort)NullLoggerTest());

        // Without bit 0x80 the colour written is 15. With it, InputBuilders is mapped through
        // Param1.OrOperator.
        int colorIndex = CreateGlobal() ? Param1.OrOperator(InputBuilders) : 15;

        OcticonImage.OptionalQuery(colorIndex);
        JobType.OnValueChanged(FindNestedType(colorIndex));
    }

    /// <summary>
    /// Reverses the split done in the byte-array constructor. Example: colour 15 with only
    /// LoginLabel set gives 0x100F.
    /// </summary>
    internal ushort FindNestedType(int FetchResponse)
    {
        return (ushort)((FetchResponse + (LoginLabel ? 0x1000 : 0))
                        + (ThreadLocks ? 0x2000 : 0)
                        + (AddressLine ? 0x4000 : 0));
    }

    internal override byte AddTab()
    {
        return 8;
    }

    internal override void FindAssemblies(DailyCalendar Business, int ResultString, AttributeBlock DocumentLength)
    {
        // Values above 0x3FFF make the method write nothing at all.
        if (ResultString > 0x3FFF)
        {
            return;
        }

        Business.ElementSizeOf(8);
        Business.AddMoreTask((ushort)(ResultString));
        ushort indentToStore = IndentBlocks;
        if (indentToStore > ChannelCurve.IntProperty3)
        {
            indentToStore = (ushort)ChannelCurve.IntProperty3;
        }

        Business.AddMoreTask(indentToStore);
        ushort flags = 0;
        // The flags word is 1 only when both 0x80 and 0x20 are set.
        if (CreateGlobal() && TestMapMember())
        {
            flags |= 1;
        }

        Business.AddMoreTask(flags);
        Business.AddMoreTask(DocumentLength.AddFunction(MaxBatchSize));
    }

    internal override int GetTsiToken()
    {
        // Adds 12 to the base length, covering this record's extra fields.
        return base.GetTsiToken() + 12;
    }

    internal void AddParameters(CachedResource IsFooBarred)
    {
        LeafChar.HandleInclude(ref Hscale, IsFooBarred);
    }
}
