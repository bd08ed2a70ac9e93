/*
 * Models a workbook's cell styles, number formats and table styles, and writes them back as binary
 * records. TStyleRecord builds a style from bytes or from parameters and checks its name. It also
 * computes byte lengths that must match what IsMinima writes, including an optional extended
 * record. TStyleRecordList keeps the styles in its base list plus a case-insensitive name
 * dictionary, which the IsNextToMargin/UpdateLevels hooks keep in step, and it sorts lazily before
 * binary searches. TFormatRecord holds a format id and string, TIndexedRecordList maps each record
 * to its position, and TXlsTableStyle holds one optional element per table part and converts to
 * and from TCustomTableStyle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Represents a cell style record.
    /// </summary>
    internal class TStyleRecord : SetUpFixture, IComparable<TStyleRecord>
    {
#region Private variables
        /// <summary>
        /// Set through ValidateName in the first constructor or read from data in the parsing
        /// constructor; it is the key for CompareTo and for the list's name dictionary.
        /// </summary>
        private String StyleName;
        internal int XF;
        /// <summary>
        /// -1 marks a user-defined style; IsBuiltIn accepts only 0..9 for the main record, while
        /// IsBuiltInStyle accepts any non-negative id.
        /// </summary>
        internal int BuiltInId;
        /// <summary>
        /// -1 means no level; SavedLevel turns it into 255 when writing.
        /// </summary>
        internal int Level;
        internal bool Hidden;
        internal bool CustomBuiltIn;
        private TStyleCategory Category;
        /// <summary>
        /// When non-null, these bytes are written unchanged at the end of the extended record,
        /// force that record to be written, and their length replaces the default 4 in
        /// StyleExtDataLength.
        /// </summary>
        internal byte[] XFProps;
        /// <summary>
        /// Auto-created records write nothing and report zero lengths from OnEndRequest and
        /// IndexOf.
        /// </summary>
        internal bool IsAutoCreated;
        internal TypeDefProps FutureStorage;
#endregion

        internal TStyleRecord(String aStyleName, int aXF, int aBuiltInId, int aLevel, bool aHidden, bool aCustomBuiltIn, TStyleCategory aCategory)
        {
            StyleName = ValidateName(aStyleName);
            XF = aXF;
            BuiltInId = aBuiltInId;
            Level = aLevel;
            Hidden = aHidden;
            CustomBuiltIn = aCustomBuiltIn;
            Category = aCategory;
        }

        /// <summary>
        /// The value read at offset 0 keeps only its low 12 bits as the XF index, e.g. 0x8005 &amp;
        /// 0xFFF = 5; bit 0x80 of data[1] marks a built-in style whose id and level sit in data[2]
        /// and data[3].
        /// </summary>
        internal TStyleRecord(int aRecordId, byte[] data, ActionToken XFMapper, Encoding aEncoding)
        {
            XF = MergeResult.RunAndWait(data, 0) & 0xFFF;
            // With a mapper, the stored XF is the mapped index rather than the raw one from data.
            if (XFMapper != null)
            {
                XF = XFMapper.ServicesFor(XF);
            }

            if ((data[1] & 0x80) != 0)
            {
                BuiltInId = data[2];
                Level = data[3];
                // 255 in data means no level and becomes -1, the reverse of SavedLevel.
                if (Level == 255) Level = -1;
                // Built-in styles get a name derived from id and level, not from the bytes.
                StyleName = MockDataRecord.TestProperty(data[2], data[3]);
                return;
            }

            BuiltInId = -1;
            Level = -1;
            // User-defined names start at offset 2; with no encoding given they are read by
            // RegisterCache, whose count output is discarded.
            if (aEncoding != null)
            {
                StyleName = ThingService.Select(false, data, 2, aEncoding);
            }
            else
            {
                long count;
                ThingService.RegisterCache(true, data, 2, false, 0, out StyleName, out count);
            }
        }

        /// <summary>
        /// Orders by name ignoring case; any record compares greater than null. FindStyle's
        /// BinarySearch depends on this ordering.
        /// </summary>
        public int CompareTo(TStyleRecord aRecord)
        {
            if (aRecord == null) return 1;
            return String.Compare(Name, aRecord.Name, StringComparison.InvariantCultureIgnoreCase);
        }

        internal void ApplyStyleInfo(TextResponse aStyleInfo)
        {
            // Applies only when ExampleUrl equals the name exactly, case included.
            if (StyleName != aStyleInfo.ExampleUrl) return;

            Hidden = aStyleInfo.IsSentinel;
            CustomBuiltIn = aStyleInfo.AccountKey;
            Category = (TStyleCategory)aStyleInfo.CanonicalID;
            // When AutoIndexId is false the id becomes -1, so IsBuiltIn and IsBuiltInStyle both
            // turn false.
            if (aStyleInfo.AutoIndexId)
                BuiltInId = aStyleInfo.IntProperty3;
            else
                BuiltInId = -1;

            XFProps = aStyleInfo.CaretBlinkTime;
        }

        ///<summary>
        ///Gets or sets Style name.
        ///</summary>
        [FlexCel.Core.KeepAttribute()] 
        internal string Name
        {
            get
            {
                return StyleName;
            }
            set
            {
                // ValidateName throws on a null, empty or over-255-character value, so an invalid
                // name is never stored.
                ValidateName(value);
                StyleName = value;
            }
        }

        internal void AddFutureStorage(SparkleFetcher aSource)
        {
            // FutureStorage is passed by ref, so GetViewFolder may create or replace it.
            TypeDefProps.GetViewFolder(ref FutureStorage, aSource);
        }

        internal int SavedLevel
        {
            get
            {
                // A negative level is saved as 255, e.g. Level -1 gives 255 and Level 3 gives 3.
                if (Level >= 0) return Level;
                return 255;
            }
        }

        internal static TStyleRecord CreateBuiltIn(int aBuiltInId, int aXF, int aLevel)
        {            
            // The checked cast throws OverflowException for ids outside 0..255.
            return new TStyleRecord(MockDataRecord.TestProperty(checked((byte)aBuiltInId), aLevel), aXF, aBuiltInId, aLevel, false, false, MockDataRecord.GetFileSearch(aBuiltInId));
        }

        internal static TStyleRecord CreateUserDefined(string aName, int aXF, bool aHidden)
        {
            // User-defined styles get id and level -1, the Custom category and no custom-built-in
            // flag.
            return new TStyleRecord(aName, aXF, -1, -1, aHidden, false, TStyleCategory.Custom);
        }

        internal static TStyleRecord Create(string aName, int aXF, int aBuiltInId, int aLevel, bool aHidden, bool aCustomBuiltIn)
        {
            // The category comes from the built-in id, and GetStyleName replaces aName with the
            // derived name whenever the id is non-negative.
            TStyleCategory aCategory = MockDataRecord.GetFileSearch(aBuiltInId);
            return new TStyleRecord(GetStyleName(aBuiltInId, aName, aLevel), aXF, aBuiltInId, aLevel, aHidden, aCustomBuiltIn, aCategory);
        }

        /// <summary>
        /// Returns the name unchanged, or throws with the error and arguments that CheckName
        /// picked.
        /// </summary>
        internal static string ValidateName(string aName)
        {
            FlxErr aException;
            object[] args;

            string ret = CheckName(aName, out aException, out args);
            if (ret == null) FlxMessages.ThrowException(aException, args);
            return ret;
        }

        /// <summary>
        /// Same checks as ValidateName, but returns null instead of throwing.
        /// </summary>
        internal static string TryValidateName(string value)
        {
            FlxErr aException;
            object[] args;
            return CheckName(value, out aException, out args);
        }

        /// <summary>
        /// Rules: null or empty gives ErrInvalidEmptyName, more than 255 characters gives
        /// ErrNameTooLong with 255 as argument, and anything else is returned as is. aException is
        /// set to ErrInternal on success only because out parameters must be assigned.
        /// </summary>
        internal static string CheckName(string aName, out FlxErr aException, out object[] exceptionArgs)
        {
            exceptionArgs = null;
            if (aName == null)
            {
                aException = FlxErr.ErrInvalidEmptyName;
                return null;
            }

            // IsControlCharName needs exactly one character, so an empty string fails here in
            // every case.
            if (aName.Length == 0 && !IsControlCharName(aName))
            {
                aException = FlxErr.ErrInvalidEmptyName;
                return null;
            }

            if (aName.Length > 255)
            {
                aException = FlxErr.ErrNameTooLong;
                exceptionArgs = new object[] { 255 };
                return null;
            }

            aException = FlxErr.ErrInternal;
            return aName;
        }

        private static bool IsControlCharName(string aName)
        {
            return aName.Length == 1 && aName[0] < ' ';
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the XFProps array and the FutureStorage
        /// reference with the original.
        /// </summary>
        protected override SetUpFixture NeedsDummy(HorzJoinRec aCopyData)
        {
            return (TStyleRecord)MemberwiseClone();
        }

        internal override int WaitingForLock
        {
            get
            {
                return 0x0293;
            }
        }

        internal bool IsBuiltIn
        {
            get
            {
                // Only ids 0..9 are written in the built-in form of the main record; higher ids go
                // out as named styles, and their id travels in the extended record.
                return BuiltInId >= 0 && BuiltInId <= 9;
            }
        }

        /// <summary>
        /// A negative id returns the given name, e.g. (-1, "Mine", 0) gives "Mine"; otherwise the
        /// name is derived from id and level, and the checked byte cast throws above 255.
        /// </summary>
        internal static string GetStyleName(int aBuiltInId, string aName, int aLevel)
        {
            if (aBuiltInId < 0) return aName;
            return MockDataRecord.TestProperty(checked((byte)aBuiltInId), aLevel);
        }

        internal override void IsMinima(RenderStatus DataStream, BsonInfo SaveData, int Row)
        {
            // Skipping auto-created styles matches the zero lengths that OnEndRequest and IndexOf
            // report for them.
            if (IsAutoCreated) return;

            // The declared length comes from StyleDataLength, so it must match the bytes written
            // below.
            DataStream.ParseComment(0x0293, checked((ushort)StyleDataLength()));
            // The XF is remapped through SaveData.Selecting, and 0x8000 is added for built-ins,
            // e.g. saved XF 5 built-in gives 0x8005.
            int SavedXF = SaveData.Selecting[XF];
            FoeList.SetScriptSite(SavedXF);
            int BuiltInFlag = IsBuiltIn ? 0x8000 : 0;
            DataStream.CalcChunkNum(checked((ushort)(SavedXF | BuiltInFlag)));

            if (IsBuiltIn)
            {
                // This branch runs only when IsBuiltIn is true, so BuiltInData always starts as
                // the id.
                ushort BuiltInData = IsBuiltIn ? (ushort)BuiltInId : (ushort)0xFFFF;

                //Only outline styles store a level.
                if (BuiltInId == 1 || BuiltInId == 2)
                {
                    // The level goes in the high byte, e.g. id 2 with level 1 gives 0x0102; other
                    // ids get 0xFF00, so id 0 gives 0xFF00.
                    BuiltInData |= (ushort)(SavedLevel << 8);
                }   
                else
                    BuiltInData |= 0xFF00;
                DataStream.CalcChunkNum(BuiltInData);
            }
            else
            {
                // The name buffer is sized by IsReplica, the same size StyleDataLength adds, which
                // keeps the declared length correct.
                MemberProps StrName = new MemberProps(ArrayQuantity.NextOther, StyleName, (TRTFRun[])null, false);
                byte[] NameData = new byte[StrName.IsReplica()];
                StrName.WarnException(NameData, 0, true);
                DataStream.ExceptionTest1(NameData, NameData.Length);
            }

            // The extended record is written right after the main record, and OnEndRequest counts
            // it only under the same condition.
            if (NeedsStyleExt)
            {
                WriteStyleExt(DataStream);
            }
        }

        internal bool NeedsStyleExt
        {
            get
            {
                // True for ids above 9, which the main record can't hold, or when raw XFProps
                // exist.
                return BuiltInId > 9 || XFProps != null; 
            }
        }

        private void WriteStyleExt(RenderStatus DataStream)
        {
            // The length passed here is StyleExtDataLength; the same value 0x0892 is then written
            // as the first field, followed by 10 zero bytes.
            DataStream.ParseComment(0x0892, checked((ushort)StyleExtDataLength));
            DataStream.CalcChunkNum(0x0892);
            DataStream.ExceptionTest1(new byte[10], 10);
            // DummySchema packs the three flags into the low bits, and Category fills the high
            // byte.
            DataStream.CalcChunkNum(checked((ushort)(MergeResult.DummySchema(new bool[] { IsBuiltInStyle(), Hidden, CustomBuiltIn }) | (int)Category << 8)));
            // Id in the low byte and SavedLevel in the high byte, e.g. id 12 with level -1 gives
            // 0xFF0C.
            DataStream.CalcChunkNum((ushort)(BuiltInId | SavedLevel << 8));

            // The name is written as UTF-16 and its count field holds characters, not bytes, e.g.
            // "Good" is 8 bytes with a count of 4.
            byte[] NameData = Encoding.Unicode.GetBytes(StyleName);
            DataStream.CalcChunkNum(checked((ushort)(NameData.Length / 2)));
            DataStream.ExceptionTest1(NameData, NameData.Length);

            // Raw XFProps go out when present; otherwise 4 zero bytes are written, the default 4
            // that StyleExtDataLength assumes.
            if (XFProps != null)
            {
                DataStream.ExceptionTest1(XFProps, XFProps.Length);
                return;
            }

            DataStream.IsLockOwner(new byte[4], 0, 4);
        }

        internal int StyleExtRecordLength
        {
            get
            {
                // Adds the 4-byte record header to the data length.
                return checked(StyleExtDataLength + 4);
            }
        }

        internal int StyleExtDataLength
        {
            get
            {
                // The fixed 18 bytes are 2 for the repeated 0x0892, 10 zeros, 2 for flags, 2 for
                // id and level, and 2 for the character count, e.g. "Good" with no XFProps gives
                // 18 + 8 + 4 = 30.
                int PropsLength = XFProps == null ? 4 : XFProps.Length;
                int NameLength = Encoding.Unicode.GetByteCount(StyleName);
                return checked(18 + NameLength + PropsLength);
            }
        }

        private int StyleDataLength()
        {
            // A built-in body is 2 bytes of XF plus 2 of id and level; a named body is 2 bytes of
            // XF plus the serialized name.
            if (IsBuiltIn) return 4;
            MemberProps StrName = new MemberProps(ArrayQuantity.NextOther, StyleName, (TRTFRun[])null, false);
            return checked(2 + StrName.IsReplica());
        }

        internal override int OnEndRequest()
        {
            // The total size includes the main record's 4-byte header and, when needed, the whole
            // extended record with its own header.
            if (IsAutoCreated) return 0;
            return checked(StyleDataLength() + 4 + (NeedsStyleExt ? StyleExtRecordLength : 0));
        }

        internal override int IndexOf()
        {
            if (IsAutoCreated) return 0;
            // Body lengths only, without any record headers.
            return checked(StyleDataLength() + (NeedsStyleExt ? StyleExtDataLength : 0));
        }

        /// <summary>
        /// Same ordering as CompareTo for any object; null or a non-style gives 1.
        /// </summary>
        public int ColumnType(object obj)
        {
            TStyleRecord Other = obj as TStyleRecord;
            if (Other == null) return 1;
            return String.Compare(Name, Other.Name, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Any non-negative id counts here, including ids above 9 that IsBuiltIn excludes; rename
        /// and delete use this to protect built-ins.
        /// </summary>
        internal bool IsBuiltInStyle()
        {
            return BuiltInId >= 0;
        }
    }

    /// <summary>
    /// The list of cell styles in a workbook.
    /// </summary>
    internal class TStyleRecordList : NetworkTarget<TStyleRecord>
    {
        /// <summary>
        /// Set to false when a record is added or renamed; removing a record leaves it as it is.
        /// </summary>
        private bool StylesSorted;
        /// <summary>
        /// Holds the most recently inserted style with XF 0, so GetStyleNameFromXF can answer for
        /// XF 0 without a scan.
        /// </summary>
        [Borrower]
        private TStyleRecord NormalStyle;
        /// <summary>
        /// Keys are compared ordinally ignoring case; adding a second record with the same name
        /// overwrites the earlier entry.
        /// </summary>
        private readonly Dictionary<string, TStyleRecord> StylesByName;

        internal TStyleRecordList()
        {
            StylesSorted = true;
            StylesByName = new Dictionary<string, TStyleRecord>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Insert hook: keeps the dictionary and the normal-style cache current and marks the list
        /// unsorted.
        /// </summary>
        internal override void IsNextToMargin(TStyleRecord aRecord, int aIndex)
        {
            if (aRecord.XF == 0) NormalStyle = aRecord;
            StylesByName[aRecord.Name] = aRecord;
            if (StylesSorted) StylesSorted = false;
        }

        /// <summary>
        /// Removing any record with XF 0 clears NormalStyle, even if another style with XF 0
        /// remains.
        /// </summary>
        internal override void UpdateLevels(TStyleRecord aRecord, int aIndex)
        {
            if (aRecord.XF == 0) NormalStyle = null;
            StylesByName.Remove(aRecord.Name);
        }

        private bool TryGetStyle(string aName, out TStyleRecord aStyle)
        {
            return StylesByName.TryGetValue(aName, out aStyle);
        }

        internal virtual void SortStyles()
        {
            // After this call the flag marks the list as sorted, which FindStyle's BinarySearch
            // requires.
            KeyboardMap.OrDefault<TStyleRecord>(UriHttps);
            StylesSorted = true;
        }

        internal void EnsureSorted()
        {
            if (!StylesSorted) SortStyles();
        }

        /// <summary>
        /// Sorts first if needed, then searches by name; on a miss, ~index gives the insertion
        /// point, e.g. -3 becomes 2.
        /// </summary>
        internal bool FindStyle(TStyleRecord aRecord, out int aIndex)
        {
            if (!StylesSorted) SortStyles();
            aIndex = UriHttps.BinarySearch(aRecord);
            bool Found = aIndex >= 0;
            if (aIndex < 0) aIndex = ~aIndex;
            return Found;
        }

        internal void ApplyStyleInfo(TextResponse aStyleInfo)
        {
            TStyleRecord Style;
            if (TryGetStyle(aStyleInfo.ExampleUrl, out Style))
            {
                Style.ApplyStyleInfo(aStyleInfo);
            }
        }

        internal string GetStyleNameAt(int aIndex)
        {
            // An out-of-range index throws ErrStyleDoesntExists with that index.
            if (aIndex < 0 || aIndex >= NumberUpdated) FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, new object[] { aIndex });
            return this[aIndex].Name;
        }

        internal string GetStyleNameFromXF(int aXF)
        {
            // XF 0 is answered from the cache; other XFs are searched from the end, so when
            // several styles share an XF the last one wins.
            if (aXF == 0)
            {
                if (NormalStyle != null) return NormalStyle.Name;
                return null;
            }

            for (int i = NumberUpdated - 1; i >= 0; i--)
            {
                TStyleRecord Style = this[i];
                if (Style.XF == aXF) return Style.Name;
            }
            return null;
        }

        internal int GetStyleXFAt(int aIndex)
        {
            if (aIndex < 0 || aIndex >= NumberUpdated) FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, new object[] { aIndex });
            return this[aIndex].XF;
        }

        internal int FindStyleXF(string aName)
        {
            // An invalid name returns -1 instead of throwing.
            string ValidName = TStyleRecord.TryValidateName(aName);
            if (ValidName == null) return -1;

            TStyleRecord Style;
            if (TryGetStyle(ValidName, out Style)) return Style.XF;
            return -1;
        }

        internal void RenameStyle(string aOldName, string aNewName)
        {
            // The checks run in order: both names valid, new name free, old name present, new name
            // not a built-in name, old style not built-in. Only then are the dictionary key moved
            // and the sort flag cleared, because the order by name changed.
            aOldName = TStyleRecord.ValidateName(aOldName);
            aNewName = TStyleRecord.ValidateName(aNewName);

            TStyleRecord Style;
            if (TryGetStyle(aNewName, out Style)) FlxMessages.ThrowException(FlxErr.ErrStyleAlreadyExists, new object[] { aNewName });
            if (!TryGetStyle(aOldName, out Style)) FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, new object[] { aOldName });

            int Level;
            // A non-negative result from WpfDoEvents means the new name is a built-in style name.
            if (MockDataRecord.WpfDoEvents(aNewName, out Level) >= 0) FlxMessages.ThrowException(FlxErr.ErrCantRenameBuiltInStyle, new object[] { aNewName });
            if (Style.IsBuiltInStyle()) FlxMessages.ThrowException(FlxErr.ErrCantRenameBuiltInStyle, new object[] { aOldName });

            Style.Name = aNewName;
            StylesByName.Remove(aOldName);
            StylesByName[aNewName] = Style;
            StylesSorted = false;
        }

        internal bool HasStyle(string aName)
        {
            TStyleRecord Style;
            return TryGetStyle(aName, out Style);
        }

        internal void SetStyle(string aName, int aXF)
        {
            string ValidName = TStyleRecord.ValidateName(aName);
            int Index;
            // A temporary user-defined record serves only as the name key for the search. If a
            // style is found, its XF is replaced, XFProps dropped and IsAutoCreated cleared, so it
            // is written again.
            if (FindStyle(TStyleRecord.CreateUserDefined(ValidName, 0, false), out Index))
            {
                TStyleRecord Existing = this[Index];
                Existing.XF = aXF;
                Existing.XFProps = null;
                Existing.IsAutoCreated = false;
                return;
            }

            int Level;
            // A new name becomes a built-in record with its parsed level when ComputeHashKey
            // accepts the id, and a user-defined record otherwise; either is added at the
            // insertion point FindStyle returned.
            int BuiltInId = MockDataRecord.WpfDoEvents(ValidName, out Level);
            if (MockDataRecord.ComputeHashKey(BuiltInId))
            {
                ReadTypes(Index, TStyleRecord.CreateBuiltIn(BuiltInId, aXF, Level));
                return;
            }

            ReadTypes(Index, TStyleRecord.CreateUserDefined(ValidName, aXF, false));
        }

        internal void DeleteStyle(string aName, SocketProxy XFList)
        {
            string ValidName = TStyleRecord.ValidateName(aName);
            int Index;
            if (FindStyle(TStyleRecord.CreateUserDefined(ValidName, 0, false), out Index))
            {
                TStyleRecord Style = this[Index];
                // Built-in styles can't be deleted; the record is removed from the list before
                // XFList is told about its XF.
                if (Style.IsBuiltInStyle()) FlxMessages.ThrowException(FlxErr.ErrCantDeleteBuiltInStyle, new object[] { ValidName });
                TestDistinctE(Index);
                XFList.GetHeader(Style.XF, null, true);
                return;
            }

            FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, new object[] { ValidName });
        }

        internal void AddOutlineStyles()
        {
            // Loops i from 1 to 14, alternating ids 1 and 2 with level (i-1)/2 and XF i: i=1 gives
            // id 1, level 0, XF 1; i=4 gives id 2, level 1, XF 4. Only missing names are added,
            // and they are marked auto-created so they are never written.
            for (int i = 1; i < 15; i++)
            {
                string OutlineName = MockDataRecord.TestProperty(checked((byte)(1 + (i - 1) % 2)), (i - 1) / 2);
                if (FindStyleXF(OutlineName) < 0)
                {
                    TStyleRecord Style = TStyleRecord.CreateBuiltIn(1 + (i - 1) % 2, i, (i - 1) / 2);
                    Style.IsAutoCreated = true;
                    FindLoops(Style);
                }
            }
        }
    }

    /// <summary>
    /// Represents a number format record.
    /// </summary>
    internal class TFormatRecord : SetUpFixture
    {
        private readonly int FormatId;
        private readonly string FormatString;

        /// <summary>
        /// The id is read at offset 0 and the string from offset 2; the count output is discarded.
        /// </summary>
        internal TFormatRecord(int aRecordId, byte[] aData)
        {
            FormatId = MergeResult.RunAndWait(aData, 0);
            long Count;
            ThingService.RegisterCache(true, aData, 2, false, 0, out FormatString, out Count);
        }

        /// <summary>
        /// A null format or one over 255 characters is only traced in recovery mode and otherwise
        /// throws; a negative id throws in every mode.
        /// </summary>
        internal TFormatRecord(string aFormat, int aFormatId, bool Recovering, string aLocation)
        {
            if (aFormat == null || aFormat.Length > 255)
            {
                if (Recovering)
                {
                    if (FlexCelTrace.HasListeners)
                    {
                        string TraceFormat = aFormat == null ? "" : aFormat;
                        FlexCelTrace.Write(new TRecoveryInvalidFormat(XlsMessages.GetString(XlsErr.RecoveryInvalidFormat, new object[0]), aLocation, TraceFormat));
                    }
                }
                else
                {
                    XlsMessages.ThrowException(XlsErr.ErrInvalidFormatStringLength, new object[] { aFormat });
                }
            }

            if (aFormatId < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidFormatId, new object[0]);

            FormatId = aFormatId;
            FormatString = aFormat;
        }

        internal int Id
        {
            get
            {
                return FormatId;
            }
        }

        internal string Format
        {
            get
            {
                return FormatString;
            }
        }

        internal override void AddCandidates(BackingField DataStream, int aRow, InsertPosition aPosition)
        {
            // Ids outside 0..382 are rejected before writing, and both writers check this.
            if (FormatId < 0 || FormatId > 382) XlsMessages.ThrowException(XlsErr.ErrInvalidFormatId, new object[0]);
            base.AddCandidates(DataStream, aRow, aPosition);
            DataStream.ShowEmailList(30);
            DataStream.UrlEscape(Format);
        }

        protected override SetUpFixture NeedsDummy(HorzJoinRec aCopyData)
        {
            return new TFormatRecord(FormatString, FormatId, false, "");
        }

        internal override void IsMinima(RenderStatus DataStream, BsonInfo SaveData, int Row)
        {
            if (FormatId < 0 || FormatId > 382) XlsMessages.ThrowException(XlsErr.ErrInvalidFormatId, new object[0]);

            // The record length is the serialized string plus 2 bytes for the id.
            MemberProps StrFormat = new MemberProps(ArrayQuantity.NextOther, Format, (TRTFRun[])null, false);
            byte[] FormatData = new byte[StrFormat.IsReplica()];
            StrFormat.Normal(FormatData, 0);

            DataStream.ParseComment(0x041E, checked((ushort)(FormatData.Length + 2)));
            DataStream.CalcChunkNum(checked((ushort)FormatId));
            DataStream.IsLockOwner(FormatData, 0, FormatData.Length);
        }

        internal override int IndexOf()
        {
            MemberProps StrFormat = new MemberProps(ArrayQuantity.NextOther, Format, (TRTFRun[])null, false);
            // The body is 2 bytes of id plus the string; OnEndRequest adds the 4-byte header.
            return checked(2 + StrFormat.IsReplica());
        }

        internal override int OnEndRequest()
        {
            return checked(4 + IndexOf());
        }

        internal override int WaitingForLock
        {
            get
            {
                return 0x041E;
            }
        }

        /// <summary>
        /// Equal only when both id and string match; GetHashCode combines the same two values, so
        /// equal records hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            TFormatRecord Other = obj as TFormatRecord;
            if (Other == null) return false;
            return Other.FormatString == FormatString && Other.FormatId == FormatId;
        }

        public override int GetHashCode()
        {
            return SimpleList.StartSearch(FormatId, FormatString == null ? 0 : FormatString.GetHashCode());
        }
    }

    /// <summary>
    /// A list of records that also keeps the position of each record.
    /// </summary>
    internal class TIndexedRecordList : NetworkTarget<ReplayAdal>
    {
        /// <summary>
        /// Returns the stored position if the record is already known; otherwise adds it with
        /// FindLoops and returns NumberUpdated - 1, with Existed telling the caller which case
        /// happened.
        /// </summary>
        internal int AddOrFind(ReplayAdal aRecord, out bool Existed)
        {
            Existed = true;
            int Index = -1;
            if (Indexes.TryGetValue(aRecord, out Index)) return Index;

            FindLoops(aRecord);
            Existed = false;
            return checked(NumberUpdated - 1);
        }

        /// <summary>
        /// For an insert before the end, stored positions at or after aIndex move up by one before
        /// the new entry is written, e.g. inserting at 2 moves a record at 2 to 3, while the new
        /// record keeps 2.
        /// </summary>
        internal override void IsNextToMargin(ReplayAdal aRecord, int aIndex)
        {
            base.IsNextToMargin(aRecord, aIndex);
            if (aIndex < NumberUpdated - 1) ShiftIndexes(aIndex, 1);
            Indexes[aRecord] = aIndex;
        }

        /// <summary>
        /// After a removal, positions above aIndex move down by one, e.g. removing at 1 turns 3
        /// into 2. The removed record's own entry is passed to TestMapRegex only if it still points
        /// at aIndex.
        /// </summary>
        internal override void UpdateLevels(ReplayAdal aRecord, int aIndex)
        {
            base.UpdateLevels(aRecord, aIndex);
            if (Indexes.Count == 0) return;

            if (aIndex <= NumberUpdated) ShiftIndexes(aIndex + 1, -1);

            int OldIndex;
            if (Indexes.TryGetValue(aRecord, out OldIndex) && OldIndex == aIndex)
            {
                Indexes.TestMapRegex(aRecord, this, aIndex);
            }
        }

        /// <summary>
        /// The keys are copied into a list first because the dictionary values change inside the
        /// loop.
        /// </summary>
        private void ShiftIndexes(int aFirstIndex, int aOffset)
        {
            foreach (ReplayAdal Key in new List<ReplayAdal>(Indexes.Keys))
            {
                if (Indexes[Key] >= aFirstIndex) Indexes[Key] = checked(Indexes[Key] + aOffset);
            }
        }

        private readonly MsSqlDialect Indexes = new MsSqlDialect();
    }

    internal class TRawBlockRecord : ToplevelBlock
    {
        internal TRawBlockRecord(int aId, byte[] aData, TFormulaChain aHeader)
            : base(aId, aData, aHeader)
        {}
    }

    internal class TRawBlockRecordExt : ToplevelBlock
    {
        internal TRawBlockRecordExt(int aId, byte[] aData, TFormulaChain aHeader)
            : base(aId, aData, aHeader)
        {}
    }

    /// <summary>
    /// An intermediate class to hold a table style, with one element for each part of the table.
    /// </summary>
    internal class TXlsTableStyle
    {
#region Private Variables
        internal readonly string Name;
        internal readonly bool CanBeUsedAsPivotTable;
        internal readonly bool CanBeUsedAsTable;
        /// <summary>
        /// Counts the filled slots in Elements, not its length.
        /// </summary>
        private int FCount;
        /// <summary>
        /// One slot per TTableStyleType value, indexed by the enum cast to int; a null slot means
        /// the part is not set.
        /// </summary>
        private readonly MongoUrl[] Elements = new MongoUrl[DoubleClass.EnumGetValues<TTableStyleType>().Length];
#endregion

        #region Constructors
        public TXlsTableStyle(string aName, bool aCanBeUsedAsPivotTable, bool aCanBeUsedAsTable)
        {
            Name = aName;
            CanBeUsedAsPivotTable = aCanBeUsedAsPivotTable;
            CanBeUsedAsTable = aCanBeUsedAsTable;
            FCount = 0;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the number of filled elements, not the slot count.
        /// </summary>
        public int ControllerName
        {
            get
            {
                return FCount;
            }
        }
        #endregion

        /// <summary>
        /// Negative dxf ids, out-of-range types and slots that are already filled are ignored, so
        /// the first setting wins and the count grows only when a slot is filled.
        /// </summary>
        internal void SetElement(TTableStyleType aType, int aStripeSize, int aDxfId)
        {
            if (aDxfId < 0) return;
            if ((int)aType < 0 || (int)aType >= Elements.Length) return;
            if (Elements[(int)aType] != null) return;

            Elements[(int)aType] = new MongoUrl(aType, aStripeSize, aDxfId);
            FCount = checked(FCount + 1);
        }

        /// <summary>
        /// Returns the slot capacity, which can differ from the filled count.
        /// </summary>
        internal int ElementCount()
        {
            return Elements.Length;
        }

        internal MongoUrl GetElement(TTableStyleType aType)
        {
            // No range check, so an out-of-range type throws IndexOutOfRangeException.
            return Elements[(int)aType];
        }

        internal TCustomTableStyle ToTableStyle(MongoIndex DxfList)
        {
            TCustomTableStyle ret = new TCustomTableStyle();

            ret.Name = Name;
            ret.CanBeUsedAsPivotTable = CanBeUsedAsPivotTable;
            ret.CanBeUsedAsTable = CanBeUsedAsTable;

            // Sections are created only for filled slots, so empty parts stay absent from the
            // result.
            for (int i = 0; i < DoubleClass.EnumGetValues<TTableStyleType>().Length; i++)
            {
                if (Elements[i] != null)
                {
                    ret.CreateSection((TTableStyleType)i);
                    Elements[i].Test3x1(ret[(TTableStyleType)i], DxfList);
                }
            }
            return ret;
        }

        internal static TXlsTableStyle FromTableStyle(TCustomTableStyle aStyle, MongoIndex DxfList)
        {
            TXlsTableStyle ret = new TXlsTableStyle(aStyle.Name, aStyle.CanBeUsedAsPivotTable, aStyle.CanBeUsedAsTable);
            for (int i = 0; i < DoubleClass.EnumGetValues<TTableStyleType>().Length; i++)
            {
                TTableStyleType tableStyleType = (TTableStyleType)i;
                // GetCertificate may return null for a part, and only non-null results are
                // counted.
                ret.Elements[i] = MongoUrl.GetCertificate(tableStyleType, aStyle[tableStyleType], DxfList);
                if (ret.Elements[i] != null) ret.FCount = checked(ret.FCount + 1);
            }
            return ret;
        }

        internal TXlsTableStyle CloneWithName(string aNewName)
        {
            TXlsTableStyle ret = new TXlsTableStyle(aNewName, CanBeUsedAsPivotTable, CanBeUsedAsTable);
            for (int i = 0; i < Elements.Length; i++)
            {
                // Each filled element goes through ParseDateIso and empty slots stay null; the
                // count is copied from this instance.
                if (Elements[i] != null) ret.Elements[i] = Elements[i].ParseDateIso();
                ret.FCount = FCount;
            }
            return ret;
        }
    }
}
