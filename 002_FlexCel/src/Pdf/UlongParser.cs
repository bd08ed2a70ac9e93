/*
 * Reads a TrueType/OpenType font or font collection held in Opportunities and turns its tables
 * into metrics, name strings, a character-to-glyph map, kerning pairs and GSUB/GPOS/GDEF
 * structures; it can then write a reduced font holding only chosen glyphs. Construction reads the
 * table directory, name and head tables of the font chosen by family name, then hhea, cmap, post,
 * OS/2 and hmtx. Kerning and layout tables load only on demand, through BindAggregate and
 * TestDateOnly. All readers share MovableWidth (where the current font's directory starts),
 * SavedLocation (tag to table entry) and the SectionName flag word, which SimpleFind resets and
 * later readers OR bits into. Subsetting copies or rewrites each table into one stream, builds a
 * new directory in CreateOptional and patches head's checksum in GetCorrectPath; TestMapGuid
 * builds a font the same way from tables supplied by a callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using FlexCel.Core;
using System.Text.RegularExpressions;



namespace FlexCel.Pdf
{
    /// <summary>
    /// Each instance is tied to the data passed to it and to one font within that data; in a
    /// collection, the constructor chooses which font.
    /// </summary>
    internal class UlongParser
    {
        /// <summary>
        /// Bytes of the tag that marks a font collection; both entry points compare the data
        /// against it to decide between one font and many.
        /// </summary>
        private static readonly byte[] TAG_TTCF = Encoding.UTF8.GetBytes("ttcf");
        /// <summary>
        /// Tables kept, in this order, when a glyf-outline font is subset. "head" comes first so
        /// AddToSetEach can record where its checksum field lands; tables missing from the font are
        /// skipped.
        /// </summary>
        private static readonly string[] GlyfTables = new string[] { "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf" };
        /// <summary>
        /// Supplies the version field at the start of fonts built by TestMapGuid.
        /// </summary>
        private static readonly byte[] HeaderVersion = new byte[] { 0, 1, 0, 0 };
        /// <summary>
        /// Tags TestMapGuid asks its callback for, in this order; each tag the callback answers
        /// becomes one table of the new font.
        /// </summary>
        private static readonly string[] DirEntries = new string[] { "head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT", "CFF ", "GDEF", "GSUB", "GPOS" };

        /// <summary>
        /// Font bytes. Every read helper indexes them by absolute offset, so all table positions
        /// below are offsets into this data, including inside a collection.
        /// </summary>
        private readonly EmittedEvent Opportunities;
        /// <summary>
        /// Offset of the current font's offset table: zero for a single font, or one entry of the
        /// collection's offset list. SimpleFind, TestIfEnum and CreateOptional depend on it.
        /// </summary>
        private uint MovableWidth;
        /// <summary>
        /// Map from 4-char table tag to directory entry, rebuilt by SimpleFind for each font
        /// examined. Readers that index it directly throw on a missing table; readers that use
        /// TryGetValue skip it.
        /// </summary>
        private BsonInfo SavedLocation;

        /// <summary>
        /// Every distinct family name (name ID 1) collected by ReadNameTable; used for name
        /// matching and handed to PopupBehavior.
        /// </summary>
        private string[] IsDebugEnabled;
        private string CaseLabelRole;
        private string ItemIndex;
        private string OriginalValue;
        private string TimeDefault;
        private string MethodMeta;
        private string Int64N;
        private string HttpForm;

        /// <summary>
        /// ClassProps receives the head bounding box and DecimalFloat the units per em.
        /// BaseCommitRev holds the loca format: 1 means 32-bit offsets, anything else means 16-bit
        /// offsets stored halved.
        /// </summary>
        private LeafPad ClassProps;
        private int DecimalFloat;
        private int BaseCommitRev;

        /// <summary>
        /// Values from post and OS/2: italic angle, underline position and thickness, then the OS/2
        /// fields at offsets 28 and 26.
        /// </summary>
        private double DownFilename;
        private int DirtyBaseText;
        private int UnknownOption;
        private int ClassType;
        private int DaysOfWeek;

        /// <summary>
        /// Ascender, descender and line gap from hhea, possibly replaced by OS/2. Then come the
        /// OS/2 value at 88, the flag word, the count of full horizontal metrics and the advance
        /// widths by glyph.
        /// </summary>
        private int Schedulers;
        private int CachedChunk;
        private int DefaultParser;
        private int PrevPos;
        private int SectionName;
        private int InputBus;
        private int[] AssetFilenames;

        /// <summary>
        /// Kerning pairs. The field is null until BindAggregate first runs and stays non-null
        /// afterwards, even when the font has no usable kern table, so the table is parsed at most
        /// once.
        /// </summary>
        internal AspNetResponse MouseDevice;
        /// <summary>
        /// One character-to-glyph map per cmap subtable kind; each ReadCmapTable call fills at most
        /// one. GetGenerator, FromComponents and GetOrAdd test them in the order ThePackage,
        /// AccessToken, UnknownError, SomeProp, WhiteSpace, which matches the preference in
        /// StoreCalendar.
        /// </summary>
        private OverridesFor SomeProp;
        private OverridesFor WhiteSpace;
        private OverridesFor UnknownError;
        private OverridesFor AccessToken;
        private OverridesFor ThePackage;
        public bool Bookmark;


        /// <summary>
        /// Layout data created by TestDateOnly: GPOS, GSUB and GDEF results. Null means that part
        /// has not been loaded yet.
        /// </summary>
        private GroupByInfo WindowInput;
        private BufferPool InDoubleQuote;
        private MvxException IsSealed;

        /// <summary>
        /// With a null name only the data is stored, as NewLines1 does before scanning every font.
        /// With a name, the single font or the matching font of a collection is read in full.
        /// </summary>
        public UlongParser(EmittedEvent LineStrings, string BindName)
        {
            Opportunities = LineStrings;
            if (BindName != null)
            {
                TestIfEnum(BindName);
            }
        }

        #region Properties
        /// <summary>
        /// Read-only views over values filled while the font is read; each returns its default
        /// until the reader that sets it has run.
        /// </summary>
        public LeafPad ParentTreeView { get { return ClassProps; } }
        public string VimData { get { return CaseLabelRole; } }
        public string HighestSeqNo { get { return ItemIndex; } }
        public string PaddingRight { get { return OriginalValue; } }
        public string TimesTriggered { get { return TimeDefault; } }
        public int InitialValue { get { return DecimalFloat; } }

        /// <summary>
        /// Both test the current font's directory, so they need SimpleFind to have run. JustADouble
        /// tells CFF outlines from glyf outlines and chooses the subsetting path in Directive.
        /// </summary>
        public bool JustADouble { get { return SavedLocation.ContainsKey("CFF "); } }
        public bool AllFoldings { get { return SavedLocation.ContainsKey("glyf"); } }

        public string OutputType { get { return MethodMeta; } }
        public string Discount { get { return Int64N; } }
        public string IdGenerator { get { return HttpForm; } }


        public double TextMarkers { get { return DownFilename; } }
        public int IsMapReduce { get { return DirtyBaseText; } }
        public int Member5 { get { return UnknownOption; } }
        public int DataSize { get { return ClassType; } }
        public int SearchFor { get { return DaysOfWeek; } }

        public int ChildObject { get { return CachedChunk; } }
        public int TestLogger { get { return Schedulers; } }
        public int IdHack { get { return DefaultParser; } }
        public int Configuration { get { return PrevPos; } }
        public int ByteArray { get { return SectionName; } }
        #endregion Properties

        #region GetInt
        /// <summary>
        /// Big-endian unsigned 16-bit read. Bytes FF FE give 65534 here but -2 from GetInt16, which
        /// differs only in its cast.
        /// </summary>
        private ushort GetShort(long Offset)
        {
            return (ushort)((Opportunities[Offset] << 8) + Opportunities[Offset + 1]);
        }

        private short GetInt16(long Offset)
        {
            return (short)((Opportunities[Offset] << 8) + Opportunities[Offset + 1]);
        }

        /// <summary>
        /// Big-endian unsigned 32-bit read; the uint casts keep the top byte out of the sign bit.
        /// </summary>
        private uint GetUInt32(long Offset)
        {
            return ((uint)Opportunities[Offset] << 24) + ((uint)Opportunities[Offset + 1] << 16) + ((uint)Opportunities[Offset + 2] << 8) + Opportunities[Offset + 3];
        }

        /// <summary>
        /// The same big-endian read over a plain array, used for checksum words.
        /// </summary>
        private static uint GetInt32(byte[] Buffer, long Offset)
        {
            return ((uint)Buffer[Offset] << 24) + ((uint)Buffer[Offset + 1] << 16) + ((uint)Buffer[Offset + 2] << 8) + Buffer[Offset + 3];
        }

        /// <summary>
        /// Signed 32-bit read. The int shifts wrap, so a top byte of 0x80 or more gives a negative
        /// value, which GetFixedPoint and the cmap format 12 range checks rely on.
        /// </summary>
        private int GetSigned(long Offset)
        {
            return (Opportunities[Offset] << 24) + (Opportunities[Offset + 1] << 16) + (Opportunities[Offset + 2] << 8) + Opportunities[Offset + 3];
        }

        /// <summary>
        /// 16.16 fixed-point value: raw 0xFFF40000 is -786432, and -786432 / 65536 gives -12.0.
        /// </summary>
        private double GetFixedPoint(long Offset)
        {
            return GetSigned(Offset) / (65536.0);
        }

        /// <summary>
        /// Reads Length bytes at Offset through the data object's AreNotSame; used for Windows
        /// Unicode name strings.
        /// </summary>
        private string GetString(long Offset, int Length)
        {
            return Opportunities.AreNotSame(Offset, Length);
        }

        /// <summary>
        /// Turns each byte into the char with the same code, one char per byte; used for Mac Roman
        /// name strings, so bytes 41 42 43 give "ABC".
        /// </summary>
        private string GetNewEnum(long OldNode, int HasBeenSeeked)
        {
            StringBuilder Sb = new StringBuilder(HasBeenSeeked);
            for (int i = (int)OldNode; i < OldNode + HasBeenSeeked; i++)
            {
                Sb.Append((char)Opportunities[i]);
            }

            return Sb.ToString();
        }
        #endregion

        #region Write
        /// <summary>
        /// Writes the low 32 bits of Placement, most significant byte first; higher bits of the
        /// long are dropped.
        /// </summary>
        private static void ActiveBuffer2(MemoryStream MsDateLocal, long Placement)
        {
            MsDateLocal.WriteByte((byte)(Placement >> 24));
            MsDateLocal.WriteByte((byte)(Placement >> 16));
            MsDateLocal.WriteByte((byte)(Placement >> 8));
            MsDateLocal.WriteByte((byte)(Placement));
        }

        /// <summary>
        /// Adds HasArglist in place to the big-endian 32-bit value at the stream position. It reads
        /// the value, steps back 4 bytes and writes the sum, which wraps modulo 2^32. The position
        /// ends just after the value.
        /// </summary>
        private static void AddValue(MemoryStream CorProcess, uint HasArglist)
        {
            uint LastValue = (uint)(CorProcess.ReadByte() << 24);
            LastValue = LastValue + (uint)(CorProcess.ReadByte() << 16);
            LastValue = LastValue + (uint)(CorProcess.ReadByte() << 8);
            LastValue = LastValue + (uint)(CorProcess.ReadByte());

            CorProcess.Position = CorProcess.Position - 4;

            ActiveBuffer2(CorProcess, LastValue + HasArglist);
        }

        /// <summary>
        /// Writes the low 16 bits big-endian; 0x12345 is written as bytes 23 45.
        /// </summary>
        private static void GetSignarture(MemoryStream ImageName, long HttpOnly)
        {
            ImageName.WriteByte((byte)(HttpOnly >> 8));
            ImageName.WriteByte((byte)(HttpOnly));
        }
        #endregion Write

        #region ReadWrite
        /// <summary>
        /// Reads a big-endian 16-bit value from the stream and advances it by 2.
        /// </summary>
        private static ushort AsInterfaces(MemoryStream OnSerialized)
        {
            int Byte0 = OnSerialized.ReadByte();
            int Byte1 = OnSerialized.ReadByte();

            return (ushort)((Byte0 << 8) + Byte1);
        }
        #endregion readwrite

        #region Begin
        /// <summary>
        /// Lists every font in the data. A null name stops the constructor from loading a font;
        /// HandleSubCount then reads each font's directory, names and head.
        /// </summary>
        public static PopupBehavior[] NewLines1(EmittedEvent Detector)
        {
            var MoiraY = new UlongParser(Detector, null);
            return MoiraY.HandleSubCount();
        }
        #endregion

        #region ReadTableDirectory
        /// <summary>
        /// Builds one PopupBehavior per font, each from the family names and flag word that
        /// AggregateByteArray left for that font.
        /// </summary>
        private PopupBehavior[] HandleSubCount()
        {
            //font collection [SUBFONTS]
            if (!Opportunities.VerifyMembers(TAG_TTCF))
            {
                // A plain font has its offset table at MovableWidth, which is still zero here.
                AggregateByteArray();
                return new[] { new PopupBehavior(IsDebugEnabled, ByteArray) }; //one font.
            }

            // The collection header holds the tag, a 4-byte version, the font count at 8 and one
            // 4-byte offset per font starting at 12.
            uint MyFonts = GetUInt32(8); //Skip version
            // Each font needs four bytes of offset list after the 12-byte header, so a 100-byte
            // file allows at most (100 - 12) / 4 = 22 fonts; a larger count is rejected as an
            // invalid font.
            if (MyFonts > ((long)Opportunities.LookupIndex - 12) / 4)
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, ItemIndex);
            }

            //offsetTable.
            int OffsetInfo = 12;

            PopupBehavior[] CepPh = new PopupBehavior[MyFonts];
            for (uint i = 0; i < MyFonts; i++)
            {
                // Moving MovableWidth redirects every directory read to this font before
                // AggregateByteArray runs.
                MovableWidth = GetUInt32(OffsetInfo);
                AggregateByteArray();

                // ByteArray is read right after AggregateByteArray, which starts with SimpleFind
                // clearing the flags, so it holds only this font's head style bits.
                CepPh[i] = new PopupBehavior(IsDebugEnabled, ByteArray);
                OffsetInfo += 4;
            }

            return CepPh;
        }
        #endregion readtabledirectory



        #region ReadAndFindFont
        /// <summary>
        /// Finds the font whose family names include IsLarge, ignoring case, and reads the rest of
        /// its tables. A plain font is loaded without checking the name.
        /// </summary>
        private void TestIfEnum(string IsLarge)
        {
            if (!Opportunities.VerifyMembers(TAG_TTCF))
            {
                AggregateByteArray();
                SimpleFind2();
                return;
            }

            uint MyFonts = GetUInt32(8); //Skip version

            //offsetTable.
            int OffsetInfo = 12;


            for (uint i = 0; i < MyFonts; i++)
            {
                MovableWidth = GetUInt32(OffsetInfo);

                AggregateByteArray();
                // A match on any family name collected by ReadNameTable selects this font,
                // whatever language that name came from.
                foreach (string Iads in IsDebugEnabled)
                {
                    if (string.Equals(Iads, IsLarge, StringComparison.OrdinalIgnoreCase))
                    {
                        SimpleFind2();
                        return;
                    }
                }

                OffsetInfo += 4;
            }
            // If no font matches, the last font's directory, names and head stay loaded, but hhea,
            // cmap, post, OS/2 and hmtx are never read.
            return;
        }
        #endregion

        #region RestOfDirectory
        /// <summary>
        /// Rebuilds SavedLocation from the offset table at MovableWidth: numTables sits at +4 and
        /// 16-byte records start at +12, each holding tag, checksum, offset and length.
        /// </summary>
        private void SimpleFind()
        {
            // Clears the flag word so bits from a font examined earlier in a collection do not
            // carry over; the head, cmap, post and OS/2 readers then OR their bits in.
            SectionName = 0;

            SavedLocation = new BsonInfo();

            uint Offset = MovableWidth + 12;
            for (int i = 0; i < GetTableCount(MovableWidth); i++)
            {
                // The entry is built from the record position and the table offset read at +8.
                // Code elsewhere reads the table start from SetVariables and passes Where to
                // CanPaste to get the length at +12.
                SavedLocation[GetString(Offset)] = new ExitProcessor(Offset, GetStackValue(Offset));
                Offset += 16;
            }
        }
        #endregion RestOfDirectory

        #region Namegathering
        /// <summary>
        /// The order matters. hhea must come before OS/2, which may replace its ascender, descender
        /// and line gap, and before hmtx, whose width count comes from hhea.
        /// </summary>
        private void SimpleFind2()
        {
            ReadHheaTable();
            ReadCmapTable();
            ReadPostTable();
            TestFindWords();
            Headers();
        }

        /// <summary>
        /// The steps every examined font gets. The name and head readers index SavedLocation, so
        /// SimpleFind must come first.
        /// </summary>
        private void AggregateByteArray()
        {
            SimpleFind();
            ReadNameTable();
            ReadHeadTable();
        }
        #endregion namegathering

        #region utils
        /// <summary>
        /// numTables, the 16-bit value four bytes into an offset table.
        /// </summary>
        private ushort GetTableCount(uint Optimization)
        {
            return GetShort(Optimization + 4);
        }

        /// <summary>
        /// Directory record fields: this helper and the next two read the tag at +0, the table
        /// offset at +8 and the table length at +12.
        /// </summary>
        private uint FindMethod(uint BufferState)
        {
            return GetUInt32(BufferState);
        }

        private uint GetStackValue(uint PropertyFunc)
        {
            return GetUInt32(PropertyFunc + 8);
        }

        private uint CanPaste(uint MarkerType)
        {
            return GetUInt32(MarkerType + 12);
        }

        /// <summary>
        /// Rebuilds a 4-char tag from the record's 32-bit value, high byte first; bytes 6E 61 6D 65
        /// give the key "name".
        /// </summary>
        private string GetString(uint TimeoutDefault)
        {
            uint Real = FindMethod(TimeoutDefault);

            return ((char)(Real >> 24 & 0xFF)).ToString(CultureInfo.InvariantCulture) +
                   ((char)(Real >> 16 & 0xFF)).ToString(CultureInfo.InvariantCulture) +
                   ((char)(Real >> 8 & 0xFF)).ToString(CultureInfo.InvariantCulture) +
                   ((char)(Real & 0xFF)).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the four chars of a tag as bytes into MenuCategory at CanGet, cutting each char
        /// to its low byte. A tag that is not exactly 4 chars long is rejected as an invalid font.
        /// </summary>
        private static void GetHandle(string SomeCoolValue, byte[] MenuCategory, int CanGet, string Authorization)
        {
            if (SomeCoolValue.Length != 4)
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Authorization);
            }

            for (int i = 0; i < 4; i++)
            {
                MenuCategory[CanGet + i] = (byte)SomeCoolValue[i];
            }
        }

        /// <summary>
        /// Packs a 4-char tag big-endian into a uint with the first char in the top byte, so "head"
        /// becomes 0x68656164; other lengths are rejected.
        /// </summary>
        public static uint WithFallback(string HttpForbidden, string HasFields)
        {
            if (HttpForbidden.Length != 4) { PdfMessages.ThrowException(PdfErr.ErrInvalidFont, HasFields); }

            uint Result = 0;

            for (byte i = 0; i < HttpForbidden.Length; i++)
            {
                Result = Result | ((uint)(byte)HttpForbidden[i] << (24 - (i * 8)));
            }

            return Result;
        }
        #endregion utils

        #region Name
        /// <summary>
        /// Scans every name record and keeps the strings for IDs 0, 1, 2, 3, 6, 8 and 13. It
        /// prefers Windows Unicode US-English entries (platform 3, encoding 1, language 1033) and
        /// falls back to Mac Roman English ones (platform 1, encoding 0, language 0).
        /// </summary>
        private void ReadNameTable()
        {
            long NameOffset = SavedLocation["name"].SetVariables;
            // The value at +2 bounds the record loop and the value at +4 is where string storage
            // starts, relative to the table. Each string lies at table + storage + its record's
            // offset.
            int FormatSelector = GetShort(NameOffset + 2);       //format
            int StorageToWrite = GetShort(NameOffset + 4);      //offset

            // Cleared first so a font in a collection never inherits strings from the previous
            // one; a missing ID leaves an empty string, not null.
            CaseLabelRole = string.Empty;
            ItemIndex = string.Empty;
            OriginalValue = string.Empty;
            TimeDefault = string.Empty;
            MethodMeta = string.Empty;
            Int64N = string.Empty;
            HttpForm = string.Empty;

            // These flags record that certain Windows US-English values were taken; the Mac Roman
            // cases test them before storing.
            bool AppQName = false;
            bool DataFormatString = false;
            bool Thrown = false;

            // Collects family names from Windows records in every language, without duplicates,
            // plus Mac Roman family names while DataFormatString is still false.
            var SetCommand = new List<string>();
            long PushForward = NameOffset + 6;

            for (int i = 0; i < FormatSelector; i++)
            {
                // Records are 12 bytes: platform, encoding, language, name ID, length and offset,
                // each 16 bits.
                int NameId = GetShort(PushForward + 6);

                if (NameId == 6 || NameId == 1 || NameId == 2 || NameId == 3 || NameId == 0 || NameId == 8 || NameId == 13)
                {
                    int Platform = GetShort(PushForward);
                    int Language = GetShort(PushForward + 4);
                    int Encoding = GetShort(PushForward + 2);
                    int ValueLength = GetShort(PushForward + 8);
                    int ValueOffset = GetShort(PushForward + 10);

                    if (Platform == 3 && Encoding == 1)
                    {
                        string result;
                        switch (NameId)
                        {
                            case 6:
                                if (Language == 1033)
                                {
                                    CaseLabelRole = GetString(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                    AppQName = true;
                                }
                                break;
                            case 1:
                                // The family name is collected whatever its language; only the
                                // US-English one becomes ItemIndex.
                                result = GetString(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                if (!SetCommand.Contains(result))
                                {
                                    SetCommand.Add(result);
                                }

                                if (Language == 1033)
                                {
                                    ItemIndex = result;
                                    DataFormatString = true;
                                }
                                break;
                            case 2:
                                if (Language == 1033)
                                {
                                    OriginalValue = GetString(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                    Thrown = true;
                                }
                                break;
                            case 3:
                                if (Language == 1033)
                                {
                                    TimeDefault = GetString(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                    // Setting DataFormatString here also stops later Mac Roman
                                    // family-name records from being collected or stored.
                                    DataFormatString = true;
                                }
                                break;
                            case 0:
                                if (Language == 1033)
                                {
                                    MethodMeta = GetString(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                }
                                break;
                            case 8:
                                if (Language == 1033)
                                {
                                    Int64N = GetString(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                }
                                break;
                            case 13:
                                if (Language == 1033)
                                {
                                    HttpForm = GetString(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                }
                                break;
                        }
                    }

                    if (Platform == 1 && Encoding == 0)
                    {
                        //Mac Roman.
                        switch (NameId)
                        {
                            case 6:
                                if (Language == 0 && !AppQName)
                                {
                                    CaseLabelRole = GetNewEnum(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                }
                                break;
                            case 1:
                                if (!DataFormatString)
                                {
                                    string result = GetNewEnum(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                    if (!SetCommand.Contains(result))
                                    {
                                        SetCommand.Add(result);
                                    }

                                    if (Language == 0)
                                    {
                                        ItemIndex = result;
                                    }
                                }
                                break;
                            case 2:
                                if (Language == 0 && !Thrown)
                                {
                                    OriginalValue = GetNewEnum(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                }
                                break;
                            case 3:
                                if (Language == 0 && !Thrown)
                                {
                                    TimeDefault = GetNewEnum(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                }
                                break;
                            case 0:
                                // These three cases test public properties that return the same
                                // fields, so a Mac value is stored only while no earlier record
                                // has filled the field.
                                if (string.IsNullOrEmpty(OutputType))
                                {
                                    MethodMeta = GetNewEnum(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                }
                                break;
                            case 8:
                                if (string.IsNullOrEmpty(Discount))
                                {
                                    Int64N = GetNewEnum(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                }
                                break;
                            case 13:
                                if (string.IsNullOrEmpty(IdGenerator))
                                {
                                    HttpForm = GetNewEnum(NameOffset + StorageToWrite + ValueOffset, ValueLength);
                                }
                                break;
                        }
                    }
                }


                PushForward += 12; //length of record.
            }

            // Every collected family name, in the order found.
            IsDebugEnabled = SetCommand.ToArray();
        }




        #endregion






        #region Head
        /// <summary>
        /// Reads from head: units per em at 18, the bounding box at 36 to 42, macStyle at 44 and
        /// indexToLocFormat at 50.
        /// </summary>
        private void ReadHeadTable()
        {
            long HeadOffset = SavedLocation["head"].SetVariables;
            DecimalFloat = GetShort(HeadOffset + 18);
            ClassProps.TheNode = GetInt16(HeadOffset + 36);
            ClassProps.JsonpItem = GetInt16(HeadOffset + 38);
            ClassProps.SiteUrl = GetInt16(HeadOffset + 40);
            ClassProps.UseCookies = GetInt16(HeadOffset + 42);

            ushort FlagHeadMac = GetShort(HeadOffset + 44);

            // macStyle bit 0 (bold) and bit 1 (italic) become the 0x40000 and 0x40 bits of the
            // flag word.
            if ((FlagHeadMac & 0x0001) != 0)
            {
                SectionName |= 0x40000;
            }

            if ((FlagHeadMac & 0x0002) != 0)
            {
                SectionName |= 0x40;
            }

            // Kept as read. The loca and glyf code treats exactly 1 as 32-bit offsets and any
            // other value as 16-bit.
            BaseCommitRev = GetShort(HeadOffset + 50);
        }
        #endregion

        #region Hhea
        /// <summary>
        /// Reads ascender, descender and line gap at 4, 6 and 8 as signed values, and
        /// numberOfHMetrics at 34, which sizes the width array in Headers.
        /// </summary>
        private void ReadHheaTable()
        {
            long HheaOffset = SavedLocation["hhea"].SetVariables;
            InputBus = GetShort(HheaOffset + 34);
            Schedulers = GetInt16(HheaOffset + 4);
            CachedChunk = GetInt16(HheaOffset + 6);
            DefaultParser = GetInt16(HheaOffset + 8);
        }
        #endregion

        #region CMAP
        /// <summary>
        /// Scans the 8-byte encoding records (platform, encoding, 32-bit offset from the cmap
        /// start) and remembers one subtable per platform/encoding kind; a repeated kind keeps the
        /// last offset.
        /// </summary>
        private void ReadCmapTable()
        {
            long CmapOffset = SavedLocation["cmap"].SetVariables;
            int CmapCount = GetShort(CmapOffset + 2);

            long NullSubtable = -1;
            long Subtable310 = -1; //Unicode BMP
            long Subtable31 = -1;
            long Subtable30 = -1;
            long Subtable140 = -1;

            long OffsetEncoding = CmapOffset + 4;
            for (int i = 0; i < CmapCount; i++)
            {
                int Encoding = GetShort(OffsetEncoding + 2);

                ushort CmapType = GetShort(OffsetEncoding);
                // (3,1) goes to Subtable310, (3,10) to Subtable30 and (3,0) to Subtable31; any
                // platform-0 record goes to NullSubtable and (1,0) to Subtable140.
                if (CmapType == 3 && Encoding == 1) { Subtable310 = GetUInt32(OffsetEncoding + 4); }
                if (CmapType == 3 && Encoding == 10) { Subtable30 = GetUInt32(OffsetEncoding + 4); }
                if (CmapType == 3 && Encoding == 0) { Subtable31 = GetUInt32(OffsetEncoding + 4); }
                if (CmapType == 0) { NullSubtable = GetUInt32(OffsetEncoding + 4); }
                if (CmapType == 1 && Encoding == 0) { Subtable140 = GetUInt32(OffsetEncoding + 4); }
                OffsetEncoding += 8;
            }

            //try Unicode first
            StoreCalendar(CmapOffset, NullSubtable, Subtable310, Subtable140, Subtable31, Subtable30);
            // This bit depends only on whether a (3,0) subtable exists, not on which subtable
            // StoreCalendar chose. An OS/2 family class of 12 can later add 0x4 even when 0x20 is
            // set here.
            if (Subtable31 > 0)
            {
                SectionName |= 0x4; //Symbolic
            }
            else
            {
                SectionName |= 0x20; //Nonsymbolic
            }
        }

        /// <summary>
        /// Loads at most one subtable, by preference: (3,10), then (3,1), then (3,0), then platform
        /// 0, then (1,0). Offsets are relative to the cmap start, and -1 or 0 counts as absent
        /// because only values above zero are used.
        /// </summary>
        private void StoreCalendar(long CatchType, long Issuer, long ShowTitleBar, long IntProperty1, long Member3, long BodyHandler)
        {
            if (BodyHandler > 0)
            {
                ContainsKey(ref ThePackage, CatchType + BodyHandler, 0xffff);
            }
            else if (ShowTitleBar > 0)
            {
                ContainsKey(ref AccessToken, CatchType + ShowTitleBar, 0xffff);
            }
            else if (Member3 > 0)
            {
                // The symbol subtable uses mask 0xFF, so in a format 4 subtable a code such as
                // 0xF041 is stored under 0x41; GetOrAdd adds 0xF000 back when it writes a subset.
                ContainsKey(ref UnknownError, CatchType + Member3, 0xff);
            }
            else if (SomeProp == null && Issuer > 0)
            {
                ContainsKey(ref SomeProp, CatchType + Issuer, 0xffff);
            }
            else if (WhiteSpace == null && IntProperty1 > 0)
            {
                ContainsKey(ref WhiteSpace, CatchType + IntProperty1, 0xffff);
            }
        }

        /// <summary>
        /// Dispatches on the subtable's format word. Formats other than 0, 4, 6 and 12 leave
        /// FormKey unchanged, so no map is loaded for that kind.
        /// </summary>
        private void ContainsKey(ref OverridesFor FormKey, long NestedStruct, int LogToConsole)
        {
            int Format = GetInt16(NestedStruct);

            switch (Format)
            {
                case 0:
                    RemoveAllLinks(out FormKey, NestedStruct);
                    break;
                case 4:
                    Serializers(out FormKey, NestedStruct, LogToConsole);
                    break;
                case 6:
                    ToCSharp(out FormKey, NestedStruct);
                    break;
                case 12:
                    GetRuntimeMain(out FormKey, NestedStruct);
                    break;
            }
        }

        /// <summary>
        /// Format 0: a 256-byte glyph array follows the 6-byte header, so code c maps to the byte
        /// at +6+c; zero entries are stored as well.
        /// </summary>
        private void RemoveAllLinks(out OverridesFor Delete, long NullObject)
        {
            Delete = new OverridesFor(256);
            for (int i = 0; i < 256; i++)
            {
                Delete[i] = Opportunities[NullObject + 6 + i];
            }
        }

        /// <summary>
        /// Format 4: segCountX2 at +6 is the byte size of each of four parallel arrays. End codes
        /// start at +14 and start codes at +16+segCountX2, after a 2-byte pad; the delta array and
        /// then the range-offset array follow.
        /// </summary>
        private void Serializers(out OverridesFor CityType, long ThreadStack, int ToolBar)
        {
            CityType = new OverridesFor(0);
            for (int offset = GetShort(ThreadStack + 6), i = 0; i < offset; i += 2)
            {
                int EndCount = GetShort(ThreadStack + 14 + i);
                int StartCount = GetShort(ThreadStack + offset + 16 + i);

                // SearchPoint is this segment's slot in the fourth array. Its value, Search, is a
                // byte distance from that slot to the segment's glyph entries; IdRangeOffset
                // receives the third array's delta.
                int SearchPoint = (int)ThreadStack + offset + offset + offset + 16 + i;
                int Search = GetShort(SearchPoint);
                int IdRangeOffset = GetInt16(ThreadStack + offset + offset + 16 + i);

                if (Search != 0)
                {
                    for (int j = StartCount; j <= EndCount; j++)
                    {
                        // The glyph for code j sits at SearchPoint + Search + 2 * (j -
                        // StartCount). Addresses at or past LookupIndex give 0 instead of a read.
                        int GIndxOffset = Search + ((j - StartCount) * 2) + SearchPoint;

                        int GIndex_Val;
                        if (GIndxOffset < Opportunities.LookupIndex)
                        {
                            GIndex_Val = GetShort(GIndxOffset);
                        }
                        else
                        {
                            GIndex_Val = 0;  //ignore errors
                        }


                        if (GIndex_Val > 0)
                        {
                            // The delta is added modulo 65536 and zero results are dropped, so
                            // unmapped codes never enter the map.
                            var FormatOutput = (GIndex_Val + IdRangeOffset) & 0xffff;
                            if (FormatOutput > 0)
                            {
                                CityType[j & ToolBar] = FormatOutput;

                            }
                        }
                    }
                }
                else
                {
                    for (var i1 = StartCount; i1 <= EndCount; i1++)
                    {
                        // Without a range offset the glyph is the code plus the delta: a segment
                        // starting at 0x41 with delta -29 maps code 65 to glyph 36.
                        var FormatOutput = (i1 + IdRangeOffset) & 0xffff;
                        if (FormatOutput > 0)
                        {
                            CityType[i1 & ToolBar] = FormatOutput;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Format 6: a dense run of entryCount glyphs for codes from firstCode on, read from +10;
        /// zero glyphs are stored too.
        /// </summary>
        private void ToCSharp(out OverridesFor IsValidCss, long MapValue)
        {
            int FirstCode = GetShort(MapValue + 6);
            int EntryCount = GetShort(MapValue + 8);
            IsValidCss = new OverridesFor(EntryCount);
            for (int Idx = 0; Idx < EntryCount; Idx++)
            {
                IsValidCss[FirstCode + Idx] = GetShort(MapValue + 10 + Idx * 2);
            }
        }

        /// <summary>
        /// Format 12: 12-byte groups from +16, each mapping codes StartCode..EndCode to consecutive
        /// glyphs from StartGlyph.
        /// </summary>
        private void GetRuntimeMain(out OverridesFor AdjustLocation, long NamespaceToken)
        {
            AdjustLocation = new OverridesFor(0);
            uint Count = GetUInt32(NamespaceToken + 12);
            if (Count <= 0)
            {
                return;
            }

            // Rejects a group count that cannot fit in the remaining data; with 1,016 bytes from
            // the subtable start to the data end, 1,000 / 12 allows 83 groups.
            if (Count > ((long)Opportunities.LookupIndex - NamespaceToken - 16) / 12)
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, ItemIndex);
            }

            for (uint Group = 0; Group < Count; Group++)
            {
                var StartCode = GetSigned((NamespaceToken + 16 + 12 * Group));
                var EndCode = GetSigned((NamespaceToken + 16 + 4 + 12 * Group));
                var StartGlyph = GetSigned((NamespaceToken + 16 + 8 + 12 * Group));
                // Groups with a negative or reversed range, or ending past the last Unicode code
                // point, are skipped rather than failing the font.
                if (StartCode < 0 || EndCode > 0x10FFFF || StartCode > EndCode)
                {
                    continue;
                }
                for (int i = StartCode; i <= EndCode; i++)
                {
                    AdjustLocation[i] = StartGlyph + (i - StartCode);
                }
            }
        }
        #endregion

        #region POST
        /// <summary>
        /// Reads the italic angle (16.16 fixed at +4), underline position and thickness at +8 and
        /// +10, and the 32-bit fixed-pitch field at +12.
        /// </summary>
        private void ReadPostTable()
        {
            //post.
            long PostOffset = SavedLocation["post"].SetVariables;
            DownFilename = GetFixedPoint(PostOffset + 4);
            DirtyBaseText = GetInt16(PostOffset + 8);
            UnknownOption = GetInt16(PostOffset + 10);
            uint FixedPitch = GetUInt32(PostOffset + 12);

            // Only bit 0 of the fixed-pitch field reaches the flag word, as 0x1.
            SectionName |= (byte)(FixedPitch & 0x1);
        }
        #endregion POST

        #region OS2
        /// <summary>
        /// OS/2 is optional; without it the hhea metrics stand and none of these flags are set.
        /// </summary>
        private void TestFindWords()
        {
            if (!SavedLocation.TryGetValue("OS/2", out var OS2Offset))
            {
                return;
            }

            long OS2Offset2 = OS2Offset.SetVariables;

            ushort Version = GetShort(OS2Offset2);

            // The 16-bit field at offset 8 of OS/2 is the embedding-permission field of the font
            // format. Bookmark is true only when the whole value equals 2, so any extra bits make
            // it false.
            int FsSelection = GetShort(OS2Offset2 + 8);

            Bookmark = FsSelection == 2;

            DaysOfWeek = GetInt16(OS2Offset2 + 26);
            ClassType = GetInt16(OS2Offset2 + 28);

            // The high byte of the family-class field is the class: 1 to 7 set 0x2, 12 sets 0x4
            // and 10 sets 0x8; other values leave the flags alone.
            byte SFamilyClass = (byte)(GetInt16(OS2Offset2 + 30) >> 8);

            if (SFamilyClass < 8 && SFamilyClass > 0)
            {
                SectionName |= 0x2; //IsSerif
            }

            if (SFamilyClass == 12)
            {
                SectionName |= 0x4; //IsSymbolic.
            }

            if (SFamilyClass == 10)
            {
                SectionName |= 0x8; //IsScript.
            }

            // The values at 68, 70 and 72 replace the hhea ascender, descender and line gap only
            // when positive, negative and positive respectively; zero keeps the hhea figures.
            int SxHeight = GetInt16(OS2Offset2 + 68);
            if (SxHeight > 0)
            {
                Schedulers = SxHeight;
            }

            int SCapHeight = GetInt16(OS2Offset2 + 70);
            if (SCapHeight < 0)
            {
                CachedChunk = SCapHeight;
            }


            int UsWeightClass = GetInt16(OS2Offset2 + 72);
            if (UsWeightClass > 0)
            {
                DefaultParser = UsWeightClass;
            }

            // The field at 88 exists only from table version 2 on, so older tables leave PrevPos
            // at zero.
            if (Version > 1)
            {
                PrevPos = GetInt16(OS2Offset2 + 88);
            }
        }
        #endregion OS2

        #region HMTX
        /// <summary>
        /// Reads the advance widths of the first numberOfHMetrics glyphs. Each hmtx record is 4
        /// bytes (advance, then side bearing), so p steps by 4, and glyphs past the count get no
        /// entry here.
        /// </summary>
        private void Headers()
        {
            //load the widths.
            ulong HmtxOffset = SavedLocation["hmtx"].SetVariables;
            AssetFilenames = new int[InputBus];
            long p = (long)HmtxOffset;
            for (int i = 0; i < InputBus; i++)
            {
                AssetFilenames[i] = GetInt16(p);
                p += 4;
            }
        }
        #endregion

        #region kern

        /// <summary>
        /// Walks the kern subtables from +4. In each one, the byte at +4 is the subtable format and
        /// the byte at +5 holds the coverage bits; the 16-bit length at +2 leads to the next
        /// subtable.
        /// </summary>
        private void GetStatistics()
        {
            if (!SavedLocation.TryGetValue("kern", out var KernOffset))
            {
                return;
            }
            long KernOffset2 = KernOffset.SetVariables;

            int nTables = GetShort(KernOffset2 + 2);
            long SSubTable = KernOffset2 + 4;
            for (int i = 0; i < nTables; i++)
            {
                byte Version = Opportunities[SSubTable + 4];
                int CoverageFlag = Opportunities[SSubTable + 5];


                // Reads only format 0 subtables with coverage bit 0 set and bit 1 clear, which the
                // kern format defines as horizontal kerning values rather than minimums.
                if ((Version == 0) && ((CoverageFlag & 3) == 1))
                {
                    MakeBlack(SSubTable + 6);
                }

                int SubSize = GetShort(SSubTable + 2);
                SSubTable += SubSize;
            }
        }

        /// <summary>
        /// Loads GDEF, GSUB and GPOS once each. GDEF comes first so IsSealed exists before
        /// BuildAttempt or WordBoundary6 pass it on. Each load creates its object even when the
        /// table is absent, so later calls skip the work.
        /// </summary>
        internal void TestDateOnly()
        {
            if (IsSealed == null)
            {
                FeatureSetup();
            }
            if (InDoubleQuote == null)
            {
                RunInternal();
            }
            if (WindowInput == null)
            {
                AddImport();
            }
        }

        /// <summary>
        /// Creates the kerning map and fills it from kern on the first call only.
        /// </summary>
        internal void BindAggregate()
        {
            if (MouseDevice == null)
            {
                MouseDevice = new AspNetResponse();
                GetStatistics();
            }
        }

        /// <summary>
        /// Format 0 body: the pair count comes first, then 6 more header bytes, then 6-byte pairs
        /// of left glyph, right glyph and signed value; DatabaseHelper.RunSingle builds each pair's
        /// key.
        /// </summary>
        private void MakeBlack(long FirstRun)
        {
            int KernCount = GetShort(FirstRun);

            long KernPairOffset = FirstRun + 8;
            for (int i = 0; i < KernCount; i++)
            {
                MouseDevice[DatabaseHelper.RunSingle(GetShort(KernPairOffset), GetShort(KernPairOffset + 2))] = GetInt16(KernPairOffset + 4);  //Kernvalue

                KernPairOffset += 6;  //Size of KernPairTable
            }
        }

        /// <summary>
        /// Accepts GDEF versions 1.0 to 1.3 and reads only the glyph class definition, whose offset
        /// at +4 is relative to the GDEF start; a zero offset leaves DirectCall unset.
        /// </summary>
        private void FeatureSetup()
        {
            IsSealed = new MvxException();
            if (!SavedLocation.TryGetValue("GDEF", out var GdefTable))
            {
                return;
            }
            long GdefTable2 = GdefTable.SetVariables;

            if (GetShort(GdefTable2) != 1) //version.major
            {
                return;
            }
            int MinorVersion = GetShort(GdefTable2 + 2);
            if (MinorVersion != 0 && MinorVersion != 1 && MinorVersion != 2 && MinorVersion != 3)
            {
                return;
            }

            int GlyphClassDefOffset = GetShort(GdefTable2 + 4);
            if (GlyphClassDefOffset > 0)
            {
                IsSealed.DirectCall = GetViewFolder(GdefTable2 + GlyphClassDefOffset);
            }
        }

        private void RunInternal()
        {
            InDoubleQuote = new BufferPool();
            IterateChildrenCore("GSUB", Reconnect, InDoubleQuote);
        }

        private void AddImport()
        {
            WindowInput = new GroupByInfo();
            IterateChildrenCore("GPOS", DoSecondPhase, WindowInput);
        }

        /// <summary>
        /// Shared reader for GSUB and GPOS. Both start with version 1.0 or 1.1 and hold offsets at
        /// +4, +6 and +8 to the script, feature and lookup lists. FavoriteSiteId parses each lookup
        /// subtable by type: Reconnect for GSUB, DoSecondPhase for GPOS.
        /// </summary>
        private void IterateChildrenCore(string Sub2ProperName, Action<long, int, Sample, ushort> FavoriteSiteId, DumpingHandler MarkerBrush)
        {
            if (!SavedLocation.TryGetValue(Sub2ProperName, out var GSubTable))
            {
                return;
            }
            long GSubTable2 = GSubTable.SetVariables;

            if (GetShort(GSubTable2) != 1) //version.major
            {
                return;
            }
            int MinorVersion = GetShort(GSubTable2 + 2);
            if (MinorVersion != 0 && MinorVersion != 1)
            {
                return;
            }

            int ScriptListOffset = GetShort(GSubTable2 + 4);
            int FeaturesOffset = GetShort(GSubTable2 + 6);
            int LookupListOffset = GetShort(GSubTable2 + 8);

            AnnotateImpl(GSubTable2 + ScriptListOffset, MarkerBrush.IGNORE);
            Did_GetAsync(GSubTable2 + FeaturesOffset, MarkerBrush.LazyLoading);
            OpenMain(GSubTable2 + LookupListOffset, MarkerBrush.SingleNodeWeb, FavoriteSiteId);
        }

        /// <summary>
        /// Script records are 6 bytes: a 4-byte tag, then a 2-byte offset from the script list
        /// start. The target is sized by GetReport before any record is filled.
        /// </summary>
        private void AnnotateImpl(long GdefSegment, TextUtilities AsToken)
        {
            int ScriptCount = GetShort(GdefSegment);
            AsToken.GetReport(ScriptCount);

            for (int i = 0; i < ScriptCount; i++)
            {
                LinkTo(GdefSegment, 2 + i * 6, AsToken[i]);
            }
        }

        private void LinkTo(long IsVerbatim, long TimeDelta, PropertySig ExecuteId)
        {
            // The tag is kept as its raw 32-bit value.
            ExecuteId.GoBack = GetUInt32(IsVerbatim + TimeDelta);
            ushort SrcUrlOffset = GetShort(IsVerbatim + TimeDelta + 4);
            TrySetValue1(IsVerbatim + SrcUrlOffset, ExecuteId);
        }

        /// <summary>
        /// Reads only the script's default language system; a zero offset means there is none, and
        /// the record keeps its defaults. From the LangSys it takes the required feature index at
        /// +2 and the feature index list from +6.
        /// </summary>
        private void TrySetValue1(long FauxHomePath, PropertySig WhatsNearby)
        {
            int LangSys = GetShort(FauxHomePath);
            if (LangSys == 0) { return; }
            long LangSysOffset = FauxHomePath + LangSys;
            WhatsNearby.Casesensitive = GetShort(LangSysOffset + 2);

            ushort FeatureCount = GetShort(LangSysOffset + 4);
            var AllFeatures = new ushort[FeatureCount];
            for (int i = 0; i < FeatureCount; i++)
            {
                AllFeatures[i] = GetShort(LangSysOffset + 6 + (i * 2));
            }
            WhatsNearby.GetIsComplete(AllFeatures);
        }

        /// <summary>
        /// True once RunInternal has run, whether or not the font has a GSUB table.
        /// </summary>
        internal bool Divide()
        {
            return InDoubleQuote != null;
        }

        /// <summary>
        /// Feature records mirror script records: a 4-byte tag, then an offset from the feature
        /// list start.
        /// </summary>
        private void Did_GetAsync(long CultureName, StorageMessage CheckpointTag)
        {
            int FeatureListCount = GetShort(CultureName);
            CheckpointTag.ShowDialog(FeatureListCount);

            for (int i = 0; i < FeatureListCount; i++)
            {
                OptimizePng(CultureName, 2 + i * 6, CheckpointTag[i]);
            }
        }

        private void OptimizePng(long Segments, long ServerHi, FakePolicy AllowOverflow)
        {
            AllowOverflow.ShouldRecover = GetUInt32(Segments + ServerHi);
            ushort FeatureOffset = GetShort(Segments + ServerHi + 4);
            PerformCall(Segments + FeatureOffset, AllowOverflow);
        }

        /// <summary>
        /// Without loaded GSUB data, the argument's OptionsAsync is called instead. Otherwise the
        /// substitution data is applied to it together with the GDEF classes, so TestDateOnly must
        /// run first for any substitution to happen.
        /// </summary>
        internal void BuildAttempt(MatcherHelpers IsWarning)
        {
            if (InDoubleQuote == null)
            {
                IsWarning.OptionsAsync();
                return;
            }

            InDoubleQuote.IsMemberMatch(IsWarning, IsSealed);
        }

        /// <summary>
        /// Same pattern for GPOS, which also receives the advance widths read by Headers.
        /// </summary>
        internal void WordBoundary6(MatcherHelpers ModuleType)
        {
            if (WindowInput == null)
            {
                ModuleType.OptionsAsync();
                return;
            }

            WindowInput.IsArrayImpl(ModuleType, AssetFilenames, 0, IsSealed);
        }

        /// <summary>
        /// A feature table holds a parameters offset at +0, which is not read, then a lookup index
        /// count at +2 and the indices from +4.
        /// </summary>
        private void PerformCall(long CopyFrom, FakePolicy GreaterThan)
        {
            ushort FeatureParams = GetShort(CopyFrom + 2);
            var TagName = new ushort[FeatureParams];
            for (int i = 0; i < FeatureParams; i++)
            {
                TagName[i] = GetShort(CopyFrom + 4 + i * 2);
            }
            GreaterThan.GetNextNode(TagName);
        }

        /// <summary>
        /// Lookup offsets are relative to the lookup list start. Every lookup gets an entry in
        /// Durable, even when no parser handles its type.
        /// </summary>
        private void OpenMain(long RequestDate, SomeEndpoint Durable, Action<long, int, Sample, ushort> KindName)
        {
            var LookupCount = GetShort(RequestDate);
            Durable.HasInterfaces(LookupCount);

            for (int i = 0; i < LookupCount; i++)
            {
                var LookupOffset = GetShort(RequestDate + 2 + i * 2);
                ReplyEmail(RequestDate + LookupOffset, Durable[i], KindName);
            }
        }

        /// <summary>
        /// A lookup holds its type at +0, its flags at +2, a subtable count at +4 and subtable
        /// offsets from +6, relative to the lookup. Each subtable goes to the type-specific parser
        /// together with its index.
        /// </summary>
        private void ReplyEmail(long RedirectTo, Sample SaveAs, Action<long, int, Sample, ushort> DefaultRadius2)
        {
            var LookupType = GetShort(RedirectTo);
            SaveAs.WcfAccessToken = LookupType;
            SaveAs.OPUriSsl = GetShort(RedirectTo + 2); //lookupflag

            var SubTableCount = GetShort(RedirectTo + 4);
            SaveAs.EndInvoke(SubTableCount);

            for (int i = 0; i < SubTableCount; i++)
            {
                var SubTableOffset = GetShort(RedirectTo + 6 + i * 2);
                DefaultRadius2(RedirectTo + SubTableOffset, i, SaveAs, LookupType);
            }
        }
        #region Gsub

        /// <summary>
        /// GSUB dispatch by lookup type; type 3 and unknown types add nothing. LsFormat is the
        /// subtable's own format word, passed on to the types that have several formats.
        /// </summary>
        private void Reconnect(long PressAnyKey, int ResetPalette, Sample Counter4, ushort LookupType)
        {
            ushort LsFormat = GetShort(PressAnyKey);

            switch (LookupType)
            {
                case 1: //single
                    SmartBind(PressAnyKey, ResetPalette, Counter4, LsFormat);
                    break;
                case 2: //multiple
                    SetOffset(PressAnyKey, ResetPalette, Counter4);
                    break;
                case 4: //ligature.
                    MergeStatus(PressAnyKey, ResetPalette, Counter4);
                    break;
                case 5: //context
                    TestIPv4(PressAnyKey, ResetPalette, Counter4, LsFormat);
                    break;
                case 6: //chained context
                    IsNullableInt(PressAnyKey, ResetPalette, Counter4, LsFormat);
                    break;
                case 7: //extension
                    HttpsRequest(PressAnyKey, ResetPalette, Counter4);
                    break;
                case 8: //reverse chained
                    MsgtryRef(PressAnyKey, ResetPalette, Counter4);
                    break;
            }
        }

        /// <summary>
        /// Format 1 stores a coverage table and one signed delta for covered glyphs. Format 2
        /// stores a coverage table and one substitute glyph per coverage index, read from +6.
        /// </summary>
        private void SmartBind(long IsDisposed, int PrepareRecord, Sample RunningSince, ushort NativeType)
        {
            switch (NativeType)
            {
                case 1: //format1
                    FamilyDetails JumboToken = new FamilyDetails();
                    RunningSince.CreateSnapshot(PrepareRecord, JumboToken);
                    JumboToken.Scanned = MapConstructor(IsDisposed + GetShort(IsDisposed + 2)); //CoverageOffset
                    JumboToken.SignedKey = GetInt16(IsDisposed + 4);
                    break;
                case 2: //format2
                    DynamicTable DiffNodeData = new DynamicTable();
                    RunningSince.CreateSnapshot(PrepareRecord, DiffNodeData);
                    DiffNodeData.Scanned = MapConstructor(IsDisposed + GetShort(IsDisposed + 2));//CoverageOffset
                    int GlyphCount = GetShort(IsDisposed + 4);
                    DiffNodeData.EvenModTwoPow(GlyphCount);

                    for (int i = 0; i < GlyphCount; i++)
                    {
                        DiffNodeData.KeyFrame(i, GetInt16(IsDisposed + 6 + i * 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Sequence offsets are relative to the subtable. A sequence is a glyph count followed by
        /// the replacement glyphs, handed over as-is to SetRegisters.
        /// </summary>
        private void SetOffset(long NetworkWrites, int InsertColumns, Sample Base64Encoder)
        {
            NullTarget AtlasReflect = new NullTarget();
            Base64Encoder.CreateSnapshot(InsertColumns, AtlasReflect);
            AtlasReflect.Scanned = MapConstructor(NetworkWrites + GetShort(NetworkWrites + 2)); //CoverageOffset

            int SeqRuleSetCount = GetShort(NetworkWrites + 4);
            AtlasReflect.LookupClassMap(SeqRuleSetCount);
            for (int i = 0; i < SeqRuleSetCount; i++)
            {
                int SeqRuleSetOffset = GetShort(NetworkWrites + 6 + i * 2);
                int SeqRuleCount = GetShort(NetworkWrites + SeqRuleSetOffset);

                var RuleOffsets = new ushort[SeqRuleCount];
                for (int j = 0; j < SeqRuleCount; j++)
                {
                    RuleOffsets[j] = GetShort(NetworkWrites + SeqRuleSetOffset + 2 + j * 2);
                }

                AtlasReflect.SetRegisters(i, RuleOffsets);
            }
        }

        /// <summary>
        /// Ligature sets are indexed by coverage index. Each ligature offset is relative to its
        /// set, so LigSetOffset is added to get an offset from the subtable start.
        /// </summary>
        private void MergeStatus(long PrivateSetter, int AcceptEncoding, Sample LocalVariables)
        {
            MethodSymbols SyncPart = new MethodSymbols();
            LocalVariables.CreateSnapshot(AcceptEncoding, SyncPart);
            SyncPart.Scanned = MapConstructor(PrivateSetter + GetShort(PrivateSetter + 2)); //CoverageOffset

            int LigSetCount = GetShort(PrivateSetter + 4);
            SyncPart.Replace7(LigSetCount);
            for (int i = 0; i < LigSetCount; i++)
            {
                int LigSetOffset = GetShort(PrivateSetter + 6 + i * 2);
                int LigatureCount = GetShort(PrivateSetter + LigSetOffset);
                SyncPart.Cancel1(i, LigatureCount);
                for (int j = 0; j < LigatureCount; j++)
                {
                    int LigatureOffset = GetShort(PrivateSetter + LigSetOffset + 2 + j * 2) + LigSetOffset;
                    ushort LigGlyph = GetShort(PrivateSetter + LigatureOffset);
                    int CompCount = GetShort(PrivateSetter + LigatureOffset + 2);
                    // The component count includes the first glyph, which the coverage table
                    // matches, so only CompCount - 1 glyphs follow; a count of 3 reads two.
                    var CompGlyphs = new ushort[CompCount - 1];
                    for (int k = 0; k < CompCount - 1; k++)
                    {
                        CompGlyphs[k] = GetShort(PrivateSetter + LigatureOffset + 4 + k * 2);
                    }

                    SyncPart.ResumeJob(i, j, CompGlyphs, LigGlyph);
                }
            }
        }

        private void TestIPv4(long BoolPrimitiveN, int LastMessage, Sample InfoMessages, ushort FciEnergy)
        {
            switch (FciEnergy)
            {
                case 1: //format1
                    GetBlobIndex(BoolPrimitiveN, LastMessage, InfoMessages, false);
                    break;
                case 2: //format2
                    GetBlobIndex(BoolPrimitiveN, LastMessage, InfoMessages, true);
                    break;
                case 3: //format3
                    SetAliases(BoolPrimitiveN, LastMessage, InfoMessages);
                    break;
            }
        }

        /// <summary>
        /// Context formats 1 and 2 share a layout, except that format 2 has a class definition
        /// offset at +4. That shifts the set count and set offsets by 2 bytes, held in Offset.
        /// </summary>
        private void GetBlobIndex(long StrokeColor, int MapFunction, Sample IndexBounds, bool AnotherId)
        {
            int Offset = 0;

            SimpleMessage DeconvPart = new SimpleMessage(AnotherId);
            IndexBounds.CreateSnapshot(MapFunction, DeconvPart);
            DeconvPart.Scanned = MapConstructor(StrokeColor + GetShort(StrokeColor + 2)); //CoverageOffset

            if (AnotherId)
            {
                DeconvPart.NormalIf3(GetViewFolder(StrokeColor + GetShort(StrokeColor + 4)));
                Offset = 2;
            }

            int SubRuleSetCount = GetShort(StrokeColor + Offset + 4);
            DeconvPart.WriteYaml(SubRuleSetCount);

            for (int i = 0; i < SubRuleSetCount; i++)
            {
                int SubRuleSetOffset = GetShort(StrokeColor + Offset + 6 + i * 2);

                // A zero set offset means no rules start with that glyph or class, so that set is
                // left untouched.
                if (SubRuleSetOffset != 0)
                {
                    int SubRuleCount = GetShort(StrokeColor + SubRuleSetOffset);
                    DeconvPart.CanAccess(i, SubRuleCount);

                    for (int j = 0; j < SubRuleCount; j++)
                    {
                        // Rule offsets are relative to their set, hence the added
                        // SubRuleSetOffset.
                        int SubRuleOffset = GetShort(StrokeColor + SubRuleSetOffset + 2 + j * 2) + SubRuleSetOffset;
                        ushort GlyphsCount = GetShort(StrokeColor + SubRuleOffset);
                        int SubstCount = GetShort(StrokeColor + SubRuleOffset + 2);
                        var GlyphsList = new ushort[GlyphsCount - 1];

                        for (int h = 0; h < GlyphsCount - 1; h++)
                        {
                            GlyphsList[h] = GetShort(StrokeColor + SubRuleOffset + 4 + h * 2);
                        }

                        // Lookup records follow the input glyphs; each 4-byte record holds a
                        // sequence index and a lookup index.
                        long LookupIndexOffset = StrokeColor + SubRuleOffset + 4 + ((GlyphsCount - 1) * 2);
                        var LookupIndexes = new IdMap3[SubstCount];

                        for (int s = 0; s < SubstCount; s++)
                        {
                            LookupIndexes[s].Unrecognized = GetShort(LookupIndexOffset + (s * 4));
                            LookupIndexes[s].EventCategory = GetShort(LookupIndexOffset + (s * 4) + 2);
                        }

                        DeconvPart.AssignSeats(i, j, null, GlyphsList, null, LookupIndexes);
                    }
                }
            }
        }

        /// <summary>
        /// Context format 3: a glyph count at +2, a lookup record count at +4 and one coverage
        /// offset per input position from +6; the lookup records follow the coverage offsets.
        /// </summary>
        private void SetAliases(long HandlesClause, int Visible, Sample RouteResolver)
        {
            ComplexEntity RevivedClone = new ComplexEntity();
            RouteResolver.CreateSnapshot(Visible, RevivedClone);
            int BackCount = GetShort(HandlesClause + 2);
            RevivedClone.RemoveTask(BackCount);

            for (int i = 0; i < BackCount; i++)
            {
                long BackTrackClassDefOffset = GetShort(HandlesClause + 6 + i * 2);
                RevivedClone.AnotherAction(i, MapConstructor(HandlesClause + BackTrackClassDefOffset));
            }

            long InputArray = HandlesClause + 6 + BackCount * 2;
            int InputGlyphCount = GetShort(HandlesClause + 4);
            RevivedClone.XmlOnly(InputGlyphCount);

            SetFlags(RevivedClone.TestNotGT, InputArray, InputGlyphCount);
        }

        private void IsNullableInt(long MySyntaxErrors, int CurLength, Sample FAILED, ushort CommandNames)
        {
            switch (CommandNames)
            {
                case 1: //format1
                    InsertAfter(MySyntaxErrors, CurLength, FAILED, false);
                    break;
                case 2: //format2
                    InsertAfter(MySyntaxErrors, CurLength, FAILED, true);
                    break;
                case 3: //format3
                    TestGuid(MySyntaxErrors, CurLength, FAILED);
                    break;
            }
        }

        /// <summary>
        /// Chained formats 1 and 2. Format 2 adds three class definition offsets at +4, +6 and +8,
        /// which moves the set count and set offsets 6 bytes later.
        /// </summary>
        private void InsertAfter(long NullTwo, int ExplicitThis, Sample AddNewLines, bool ColorOutHigh)
        {
            int Offset = 0;

            SimpleMessage DeconvPart = new SimpleMessage(ColorOutHigh);
            AddNewLines.CreateSnapshot(ExplicitThis, DeconvPart);
            DeconvPart.Scanned = MapConstructor(NullTwo + GetShort(NullTwo + 2)); //CoverageOffset

            if (ColorOutHigh)
            {
                DeconvPart.EchoEntry(GetViewFolder(NullTwo + GetShort(NullTwo + 4)));
                DeconvPart.NormalIf3(GetViewFolder(NullTwo + GetShort(NullTwo + 6)));
                DeconvPart.WrapIntoQuotes(GetViewFolder(NullTwo + GetShort(NullTwo + 8)));

                Offset = 6;
            }

            int SubClassSetCount = GetShort(NullTwo + Offset + 4);
            DeconvPart.WriteYaml(SubClassSetCount);

            for (int i = 0; i < SubClassSetCount; i++)
            {
                int SubClassSetOffset = GetShort(NullTwo + Offset + 6 + i * 2);

                if (SubClassSetOffset != 0)
                {
                    int SubClassRuleCount = GetShort(NullTwo + SubClassSetOffset);
                    DeconvPart.CanAccess(i, SubClassRuleCount);

                    for (int j = 0; j < SubClassRuleCount; j++)
                    {
                        int SubClassRuleOffset = GetShort(NullTwo + SubClassSetOffset + 2 + j * 2) + SubClassSetOffset;
                        // Each rule holds three sequences, then lookup records. The first and
                        // third are read with their full count; the middle one uses count minus
                        // one, because its first glyph is matched by coverage or class rather than
                        // listed.
                        long SubClassRule = NullTwo + SubClassRuleOffset;
                        ushort GlyphsCount = GetShort(SubClassRule);
                        var InputArray = new ushort[GlyphsCount];
                        for (int m = 0; m < GlyphsCount; m++)
                        {
                            InputArray[m] = GetShort(SubClassRule + 2 + (m * 2));
                        }

                        long BackTrackArray = SubClassRule + 2 + ((GlyphsCount) * 2);

                        ushort BackCount = GetShort(BackTrackArray);
                        var BackTrackSequence = new ushort[BackCount - 1];
                        for (int m = 0; m < BackCount - 1; m++)
                        {
                            BackTrackSequence[m] = GetShort(BackTrackArray + 2 + (m * 2));
                        }

                        long LookaheadArray = BackTrackArray + 2 + ((BackCount - 1) * 2);
                        ushort LookaheadCount = GetShort(LookaheadArray);
                        var LookaheadSequence = new ushort[LookaheadCount];

                        for (int m = 0; m < LookaheadCount; m++)
                        {
                            LookaheadSequence[m] = GetShort(LookaheadArray + 2 + (m * 2));
                        }

                        long LookupIndexOffset = LookaheadArray + 2 + (LookaheadCount * 2);
                        ushort LookupIndexCount = GetShort(LookupIndexOffset);
                        var LookupIndexes = new IdMap3[LookupIndexCount];

                        for (int m = 0; m < LookupIndexCount; m++)
                        {
                            LookupIndexes[m].Unrecognized = GetShort(LookupIndexOffset + 2 + (m * 4));
                            LookupIndexes[m].EventCategory = GetShort(LookupIndexOffset + 2 + (m * 4) + 2);
                        }

                        DeconvPart.AssignSeats(i, j, InputArray, BackTrackSequence, LookaheadSequence, LookupIndexes);
                    }
                }
            }
        }

        /// <summary>
        /// Chained format 3: three coverage lists in a row, each a count followed by offsets
        /// relative to the subtable start, and then the lookup records.
        /// </summary>
        private void TestGuid(long KeepTemp, int WordWrap, Sample Difference)
        {
            ComplexEntity BeforeAfter = new ComplexEntity();
            Difference.CreateSnapshot(WordWrap, BeforeAfter);

            int BackCount = GetShort(KeepTemp + 2);
            BeforeAfter.RawClone(BackCount);

            for (int i = 0; i < BackCount; i++)
            {
                long BackTrackClassDefOffset = GetShort(KeepTemp + 4 + i * 2);
                BeforeAfter.UrlDecode(i, MapConstructor(KeepTemp + BackTrackClassDefOffset));
            }

            long InputArray = KeepTemp + 4 + BackCount * 2;
            int InputGlyphCount = GetShort(InputArray);
            BeforeAfter.RemoveTask(InputGlyphCount);
            for (int i = 0; i < InputGlyphCount; i++)
            {
                long InputGlyphClassDefOffset = GetShort(InputArray + 2 + i * 2);
                BeforeAfter.AnotherAction(i, MapConstructor(KeepTemp + InputGlyphClassDefOffset));
            }

            long LookaheadArray = InputArray + 2 + InputGlyphCount * 2;
            int LookaheadGlyphCount = GetShort(LookaheadArray);
            BeforeAfter.PopObject(LookaheadGlyphCount);
            for (int i = 0; i < LookaheadGlyphCount; i++)
            {
                long LookaheadGlyphClassDefOffset = GetShort(LookaheadArray + 2 + i * 2);
                BeforeAfter.OpenService(i, MapConstructor(KeepTemp + LookaheadGlyphClassDefOffset));
            }

            long LookupIndexArray = LookaheadArray + 2 + LookaheadGlyphCount * 2;
            int LookupIndexCount = GetShort(LookupIndexArray);
            BeforeAfter.XmlOnly(LookupIndexCount);

            SetFlags(BeforeAfter.TestNotGT, LookupIndexArray + 2, LookupIndexCount);
        }

        /// <summary>
        /// Extension subtable: the real lookup type sits at +2 and a 32-bit offset from this
        /// subtable at +4. The lookup's type is replaced so its entry reports the real kind. A
        /// nested extension type is ignored, which also keeps the recursion to one level.
        /// </summary>
        private void HttpsRequest(long PublicBlobName, int TokenAccessKey, Sample IsFriend)
        {
            var LsFormat = GetShort(PublicBlobName + 2);
            if (LsFormat == 7) { return; }

            IsFriend.WcfAccessToken = LsFormat;
            uint Reason = GetUInt32(PublicBlobName + 4);
            Reconnect(PublicBlobName + Reason, TokenAccessKey, IsFriend, LsFormat);
        }

        /// <summary>
        /// Reverse chained single substitution: a coverage table, backtrack coverages, lookahead
        /// coverages, then one substitute glyph per coverage index.
        /// </summary>
        private void MsgtryRef(long TestDatabase, int AsBoolean, Sample ShowAsPopup)
        {
            CookieState AtlasData = new CookieState();
            ShowAsPopup.CreateSnapshot(AsBoolean, AtlasData);
            AtlasData.Scanned = MapConstructor(TestDatabase + GetShort(TestDatabase + 2)); //CoverageOffset

            int BacktrackGlyphCount = GetShort(TestDatabase + 4);
            AtlasData.AnimateShow(BacktrackGlyphCount);

            for (int i = 0; i < BacktrackGlyphCount; i++)
            {
                long BacktrackClassDefOffset = GetShort(TestDatabase + 6 + i * 2);
                AtlasData.DefineProperty(i, MapConstructor(TestDatabase + BacktrackClassDefOffset));
            }

            long LookaheadArray = TestDatabase + 6 + BacktrackGlyphCount * 2;
            int LookaheadGlyphCount = GetShort(LookaheadArray);
            AtlasData.DependsOnMsSql(LookaheadGlyphCount);

            for (int i = 0; i < LookaheadGlyphCount; i++)
            {
                long LookaheadClassDefOffset = GetShort(LookaheadArray + 2 + i * 2);
                AtlasData.AddLayoutInfo(i, MapConstructor(TestDatabase + LookaheadClassDefOffset));
            }

            long InputArray = LookaheadArray + 2 + LookaheadGlyphCount * 2;
            int InputGlyphCount = GetShort(InputArray);
            AtlasData.Verify(InputGlyphCount);
            for (int i = 0; i < InputGlyphCount; i++)
            {
                AtlasData.TestSetup(i, GetShort(InputArray + 2 + i * 2));
            }
        }

        /// <summary>
        /// Reads RouteType 4-byte lookup records starting at IsLocked and hands each to the
        /// callback with its index.
        /// </summary>
        private void SetFlags(Action<int, IdMap3> TextForeground, long IsLocked, int RouteType)
        {
            for (int i = 0; i < RouteType; i++)
            {
                IdMap3 OpenTablet = new IdMap3
                {
                    Unrecognized = GetShort(IsLocked + (i * 4)),
                    EventCategory = GetShort(IsLocked + (i * 4) + 2)
                };

                TextForeground(i, OpenTablet);
            }
        }

        /// <summary>
        /// GPOS dispatch by lookup type. Types 4 and 6 share one reader that differs only by its
        /// flag; the contextual types reuse the GSUB readers because the layout is the same.
        /// </summary>
        private void DoSecondPhase(long HasValues, int TargetKeyword, Sample ParsedValue, ushort Imports)
        {
            ushort LsFormat = GetShort(HasValues);

            switch (Imports)
            {
                case 1: //position
                    OnInlineNone(HasValues, TargetKeyword, ParsedValue, LsFormat);
                    break;
                case 2: //pair
                    IsDeleteRight(HasValues, TargetKeyword, ParsedValue, LsFormat);
                    break;
                case 3: //cursive
                    Recall(HasValues, TargetKeyword, ParsedValue);
                    break;
                case 4: //mark2base.
                    AddPartCommand(HasValues, TargetKeyword, ParsedValue, false);
                    break;
                case 5: //mark2ligature.
                    ReadStringInfo(HasValues, TargetKeyword, ParsedValue);
                    break;
                case 6: //mark2mark.
                    AddPartCommand(HasValues, TargetKeyword, ParsedValue, true);
                    break;
                case 7: //context
                    TestIPv4(HasValues, TargetKeyword, ParsedValue, LsFormat);
                    break;
                case 8: //chained context
                    IsNullableInt(HasValues, TargetKeyword, ParsedValue, LsFormat);
                    break;
                case 9: //extension
                    TestEqOperator(HasValues, TargetKeyword, ParsedValue);
                    break;
            }
        }

        /// <summary>
        /// Reads a value format word, then the value record it describes.
        /// </summary>
        private FormatterBase ItemQuestion2(long Orientation)
        {
            var Method = new FormatterBase
            {
                MinPosition = (ExecuteMethod)GetShort(Orientation)
            };
            CreateQuery(Orientation + 2, ref Method);
            return Method;
        }

        /// <summary>
        /// A value record holds only the fields its format enables, each 2 bytes and in a fixed
        /// order, so the running offset grows only for fields that are present; with two fields
        /// enabled, the second is read at +2.
        /// </summary>
        private void CreateQuery(long TextAlignment, ref FormatterBase Asserted)
        {
            int AsserterOffset = 0;
            if (Asserted.SafePaths)
            {
                Asserted.RadiusInt = GetInt16(TextAlignment + AsserterOffset);
                AsserterOffset += 2;
            }

            if (Asserted.IsEndTag)
            {
                Asserted.TextViewList = GetInt16(TextAlignment + AsserterOffset);
                AsserterOffset += 2;
            }

            if (Asserted.NestingLevel)
            {
                Asserted.IntervalUnit = GetInt16(TextAlignment + AsserterOffset);
                AsserterOffset += 2;
            }

            if (Asserted.MaxLevel)
            {
                Asserted.DataStore = GetInt16(TextAlignment + AsserterOffset);
                AsserterOffset += 2;
            }
        }

        /// <summary>
        /// Reads an anchor table at an offset from PrimaryAddress; offset 0 returns
        /// RatPack.IncrementRole without reading. The format is at +0 and two signed coordinates at
        /// +2 and +4; the DefaultLocale format also reads a 16-bit value at +8.
        /// </summary>
        private RatPack TestYearChange(long PrimaryAddress, ushort Interceptor)
        {
            if (Interceptor == 0)
            {
                return RatPack.IncrementRole;
            }

            RatPack AddScope = new RatPack
            {
                VariableRefA = (BuildsSample)GetShort(PrimaryAddress + Interceptor),
                FnDo16 = GetInt16(PrimaryAddress + Interceptor + 2),
                IntProperty1 = GetInt16(PrimaryAddress + Interceptor + 4)
            };
            switch (AddScope.VariableRefA)
            {
                case BuildsSample.DefaultLocale:
                    AddScope.UserBinPath = GetShort(PrimaryAddress + Interceptor + 8);
                    break;
            }
            return AddScope;
        }

        /// <summary>
        /// Mark array: a count, then 4-byte mark records of class and anchor offset, where the
        /// anchor offset is measured from the array start.
        /// </summary>
        private BenchEngine[] ReadUInt16(long SensorId)
        {
            ushort ValueCount = GetShort(SensorId);
            long StatePosition = SensorId + 2;
            BenchEngine[] PropsObj = new BenchEngine[ValueCount];
            for (int i = 0; i < ValueCount; i++)
            {
                PropsObj[i].ShuttingDown = GetShort(StatePosition);
                PropsObj[i].ExecuteFunc = TestYearChange(SensorId, GetShort(StatePosition + 2));
                StatePosition += 4;
            }
            return PropsObj;
        }

        private void OnInlineNone(long Optimization, int StringA, Sample CurrentKey, ushort TestMethod)
        {
            switch (TestMethod)
            {
                case 1:
                    LoadLayout(Optimization, StringA, CurrentKey);
                    break;
                case 2:
                    LogicalOrTest(Optimization, StringA, CurrentKey);
                    break;
            }
        }

        /// <summary>
        /// Single positioning format 1: one value record applies to every covered glyph.
        /// </summary>
        private void LoadLayout(long Deployments, int DelayStatus, Sample AutoIndexId)
        {
            ConferenceDao SemiNet = new ConferenceDao();
            AutoIndexId.CreateSnapshot(DelayStatus, SemiNet);
            SemiNet.Scanned = MapConstructor(Deployments + GetShort(Deployments + 2)); //CoverageOffset
            SemiNet.DarkenOp = ItemQuestion2(Deployments + 4); //value
        }

        /// <summary>
        /// Format 2: one value record per coverage index, all of the same format, so record i sits
        /// at +8 + i * record size.
        /// </summary>
        private void LogicalOrTest(long LastEvent, int AttendeeCount, Sample SomeInt)
        {
            CachedResponse CornDown = new CachedResponse();
            SomeInt.CreateSnapshot(AttendeeCount, CornDown);
            CornDown.Scanned = MapConstructor(LastEvent + GetShort(LastEvent + 2)); //CoverageOffset

            ExecuteMethod MergedList = (ExecuteMethod)GetShort(LastEvent + 4);
            int MergedListSize = FormatterBase.RemoveSection(MergedList);

            int PairValueCount = GetShort(LastEvent + 6);
            CornDown.XapUri = new FormatterBase[PairValueCount];

            for (int i = 0; i < PairValueCount; i++)
            {
                CornDown.XapUri[i].MinPosition = MergedList;
                long PairValueOffset = LastEvent + 8 + (i * MergedListSize);
                CreateQuery(PairValueOffset, ref CornDown.XapUri[i]);
            }
        }

        private void IsDeleteRight(long ReadCallCount, int AllEndpoints, Sample Longitude, ushort CursorPosition)
        {
            switch (CursorPosition)
            {
                case 1:
                    IsSpecified(ReadCallCount, AllEndpoints, Longitude);
                    break;
                case 2:
                    ClearRules(ReadCallCount, AllEndpoints, Longitude);
                    break;
            }
        }

        /// <summary>
        /// Pair format 1: for each first glyph, a pair set of a second glyph and two value records.
        /// PairValueSize adds the 2-byte glyph to both record sizes; record sizes of 2 and 4 make
        /// each pair 8 bytes.
        /// </summary>
        private void IsSpecified(long DateTimeUtc, int RChevron, Sample QueueId)
        {
            MapEquivalence CkeServer = new MapEquivalence();
            QueueId.CreateSnapshot(RChevron, CkeServer);
            CkeServer.Scanned = MapConstructor(DateTimeUtc + GetShort(DateTimeUtc + 2)); //CoverageOffset

            ExecuteMethod FirstClass = (ExecuteMethod)GetShort(DateTimeUtc + 4);
            ExecuteMethod SecondClass = (ExecuteMethod)GetShort(DateTimeUtc + 6);
            int Class1Count = GetShort(DateTimeUtc + 8);
            CkeServer.LookupFile(Class1Count);

            for (int i = 0; i < Class1Count; i++)
            {
                int Class1RecordsOffset = GetShort(DateTimeUtc + 10 + i * 2);

                long Class1Records = DateTimeUtc + Class1RecordsOffset;
                int Class2Count = GetShort(Class1Records);
                CkeServer.GetJsonText(i, Class2Count);

                long Pair2Values = Class1Records + 2;
                int FirstClassSize = FormatterBase.RemoveSection(FirstClass);
                int PairValueSize = 2 + FirstClassSize + FormatterBase.RemoveSection(SecondClass);

                for (int j = 0; j < Class2Count; j++)
                {
                    CkeServer.GatewayTimeout[i][j].Disposed = GetShort(Pair2Values);
                    CkeServer.GatewayTimeout[i][j].Binary.MinPosition = FirstClass;
                    CkeServer.GatewayTimeout[i][j].WritesQueue.MinPosition = SecondClass;
                    CreateQuery(Pair2Values + 2, ref CkeServer.GatewayTimeout[i][j].Binary);
                    CreateQuery(Pair2Values + 2 + FirstClassSize, ref CkeServer.GatewayTimeout[i][j].WritesQueue);
                    Pair2Values += PairValueSize;
                }
            }
        }

        /// <summary>
        /// Pair format 2: class definitions for the first and second glyphs, then a Class1Count by
        /// Class2Count grid of value-record pairs with no glyph id. That is why Disposed is 0 and
        /// the stride leaves out the 2-byte glyph.
        /// </summary>
        private void ClearRules(long Commands, int TextSnapshot, Sample EmailPrompt)
        {
            MapEquivalence CkeServer = new MapEquivalence();
            EmailPrompt.CreateSnapshot(TextSnapshot, CkeServer);
            CkeServer.Scanned = MapConstructor(Commands + GetShort(Commands + 2)); //CoverageOffset

            ExecuteMethod FirstClass = (ExecuteMethod)GetShort(Commands + 4);
            ExecuteMethod SecondClass = (ExecuteMethod)GetShort(Commands + 6);
            CkeServer.TestMinutes(GetViewFolder(Commands + GetShort(Commands + 8)));
            CkeServer.RouteDefault(GetViewFolder(Commands + GetShort(Commands + 10)));

            int Class1Count = GetShort(Commands + 12);
            int Class2Count = GetShort(Commands + 14);

            int FirstClassSize = FormatterBase.RemoveSection(FirstClass);
            int PairValueSize = FirstClassSize + FormatterBase.RemoveSection(SecondClass);

            CkeServer.LookupFile(Class1Count);

            long PairPosClass = Commands + 16;
            for (int i = 0; i < Class1Count; i++)
            {
                CkeServer.GetJsonText(i, Class2Count);
                for (int j = 0; j < Class2Count; j++)
                {
                    CkeServer.GatewayTimeout[i][j].Disposed = 0;
                    CkeServer.GatewayTimeout[i][j].Binary.MinPosition = FirstClass;
                    CkeServer.GatewayTimeout[i][j].WritesQueue.MinPosition = SecondClass;
                    CreateQuery(PairPosClass, ref CkeServer.GatewayTimeout[i][j].Binary);
                    CreateQuery(PairPosClass + FirstClassSize, ref CkeServer.GatewayTimeout[i][j].WritesQueue);
                    PairPosClass += PairValueSize;
                }
            }
        }

        /// <summary>
        /// Cursive attachment: each coverage index has an entry anchor and an exit anchor, with
        /// offsets relative to the subtable; a zero offset gives the no-anchor value.
        /// </summary>
        private void Recall(long LanguageParser, int IsSprite, Sample SecurePassword)
        {
            CodeAssert BraceSafe = new CodeAssert();
            SecurePassword.CreateSnapshot(IsSprite, BraceSafe);
            BraceSafe.Scanned = MapConstructor(LanguageParser + GetShort(LanguageParser + 2)); //CoverageOffset

            int EntryExitCount = GetShort(LanguageParser + 4);

            BraceSafe.IntConst(EntryExitCount);

            long EntryExits = LanguageParser + 6;
            for (int i = 0; i < EntryExitCount; i++)
            {
                BraceSafe.ApplyAndSwap(i, TestYearChange(LanguageParser, GetShort(EntryExits)));
                BraceSafe.AssertMapCore(i, TestYearChange(LanguageParser, GetShort(EntryExits + 2)));
                EntryExits += 4;
            }
        }

        /// <summary>
        /// Mark-to-base and mark-to-mark share this layout: two coverages, the class count, the
        /// mark array and the base (or mark) array. The last array holds ClassCount anchor offsets
        /// per row, each relative to the array start.
        /// </summary>
        private void AddPartCommand(long Venues, int IsWildcard, Sample NullableDate, bool NotSerialized)
        {
            FooDto MarkToSomething = new FooDto(NotSerialized);
            NullableDate.CreateSnapshot(IsWildcard, MarkToSomething);
            MarkToSomething.Inclock = MapConstructor(Venues + GetShort(Venues + 2)); //markCoverageOffset
            MarkToSomething.JobtypeField = MapConstructor(Venues + GetShort(Venues + 4)); //baseOrLigOrMarkCoverageOffset

            int ClassCount = GetShort(Venues + 6); //number of mark classes
            MarkToSomething.UnitToString(ReadUInt16(Venues + GetShort(Venues + 8)));

            long Marks = Venues + GetShort(Venues + 10);
            long Marks2 = Marks;
            int MarkCount = GetShort(Marks2);
            Marks2 += 2;

            MarkToSomething.SetItemSource(MarkCount);

            for (int i = 0; i < MarkCount; i++)
            {
                MarkToSomething.Containing(i, ClassCount);
                for (int j = 0; j < ClassCount; j++)
                {
                    MarkToSomething.PopulateStore(i, j, TestYearChange(Marks, GetShort(Marks2)));
                    Marks2 += 2;
                }
            }
        }

        /// <summary>
        /// Mark-to-ligature: the ligature array lists offsets to attach tables. Each attach table
        /// holds ComponentCount rows of ClassCount anchor offsets, relative to that attach table.
        /// </summary>
        private void ReadStringInfo(long TableMappings, int LoginRequired, Sample IntValues)
        {
            HttpBootstrap MinimizeBox = new HttpBootstrap();
            IntValues.CreateSnapshot(LoginRequired, MinimizeBox);
            MinimizeBox.PRIME2 = MapConstructor(TableMappings + GetShort(TableMappings + 2)); //markCoverageOffset
            MinimizeBox.Confused = MapConstructor(TableMappings + GetShort(TableMappings + 4)); //baseOrLigOrMarkCoverageOffset

            int ClassCount = GetShort(TableMappings + 6); //number of mark classes
            MinimizeBox.AsGetAsync(ReadUInt16(TableMappings + GetShort(TableMappings + 8)));

            long LigatureArrayOffset = TableMappings + GetShort(TableMappings + 10);
            long LigatureArray = LigatureArrayOffset;
            int LigatureCount = GetShort(LigatureArray);
            LigatureArray += 2;

            MinimizeBox.RequestStartup(LigatureCount);

            for (int i = 0; i < LigatureCount; i++)
            {
                ushort LigatureAttachOffset = GetShort(LigatureArray);
                LigatureArray += 2;

                long LigatureAttachTableOffset = LigatureArrayOffset + LigatureAttachOffset;
                long LigatureAttachTable = LigatureAttachTableOffset;

                ushort ComponentCount = GetShort(LigatureAttachTable); //component Count
                LigatureAttachTable += 2;

                MinimizeBox.Transparent(i, ComponentCount);

                for (int j = 0; j < ComponentCount; j++)
                {
                    MinimizeBox.BatchImpl(i, j, ClassCount);
                    for (int k = 0; k < ClassCount; k++)
                    {
                        MinimizeBox.ForEach(i, j, k, TestYearChange(LigatureAttachTableOffset, GetShort(LigatureAttachTable)));
                        LigatureAttachTable += 2;
                    }
                }
            }
        }

        /// <summary>
        /// GPOS extension: the same unwrapping as the GSUB one, with type 9 as the nested extension
        /// that is skipped.
        /// </summary>
        private void TestEqOperator(long SignReturnTo, int SystemFlags, Sample RankCode)
        {
            ushort LsFormat = GetShort(SignReturnTo + 2);
            if (LsFormat == 9) { return; }

            RankCode.WcfAccessToken = LsFormat;
            uint Reason = GetUInt32(SignReturnTo + 4);
            DoSecondPhase(SignReturnTo + Reason, SystemFlags, RankCode, LsFormat);
        }

        /// <summary>
        /// Coverage table: format 1 is a glyph list and format 2 a list of ranges; any other format
        /// gives null.
        /// </summary>
        private EventResult MapConstructor(long SchedulerType)
        {
            switch (GetShort(SchedulerType))
            {
                case 1: //format1.
                    return ChainMatches(SchedulerType);
                case 2:
                    return GetIndex(SchedulerType);
            }

            return null;
        }

        private WeirdEndPoint ChainMatches(long Combine)
        {
            int GlyphCount = GetShort(Combine + 2);

            var Glyphs = new WeirdEndPoint();
            Glyphs.GetSources(GlyphCount);

            for (int i = 0; i < GlyphCount; i++)
            {
                Glyphs.PEVerify(i, GetShort(Combine + 4 + (i * 2)));
            }

            return Glyphs;
        }

        /// <summary>
        /// Range records are 6 bytes: start glyph, end glyph and the coverage index of the start
        /// glyph.
        /// </summary>
        private IndexHelper GetIndex(long MaxSideLength)
        {
            int RangeCount = GetShort(MaxSideLength + 2);
            var RangeRecord = new IndexHelper();
            RangeRecord.EnterRunning(RangeCount);
            for (int i = 0; i < RangeCount; i++)
            {
                RangeRecord.SerializeId(i, GetShort(MaxSideLength + 4 + (i * 6)), GetShort(MaxSideLength + 4 + (i * 6) + 2), GetShort(MaxSideLength + 4 + (i * 6) + 4));
            }

            return RangeRecord;
        }

        /// <summary>
        /// Class definition: format 1 is a start glyph followed by one class per glyph; format 2 is
        /// a list of 6-byte ranges, each with a class. Other formats give null.
        /// </summary>
        private ReactiveList GetViewFolder(long TypeCount)
        {
            switch (GetShort(TypeCount))
            {
                case 1:
                    return ParseServers(TypeCount);
                case 2:
                    return CancelDragDrop(TypeCount);
            }
            return null;
        }

        private ReactiveList ParseServers(long IsDebugging)
        {
            ushort StartGlyphID = GetShort(IsDebugging + 2);
            int GlyphCount = GetShort(IsDebugging + 4);
            var ClassValueArray = new SystemManager();
            ClassValueArray.UnknownType = StartGlyphID;
            ClassValueArray.IsMaxima(GlyphCount);
            for (int i = 0; i < GlyphCount; i++)
            {
                ClassValueArray.GetIdentifier(i, GetShort(IsDebugging + 6 + (i * 2)));
            }

            return ClassValueArray;
        }

        private ReactiveList CancelDragDrop(long KILOMETERS)
        {
            int RangeCount = GetShort(KILOMETERS + 2);
            var Cvr = new StructData();
            Cvr.GetStreamQueue(RangeCount);
            for (int i = 0; i < RangeCount; i++)
            {
                Cvr.GetFakeUsers(i, GetShort(KILOMETERS + 4 + (i * 6)), GetShort(KILOMETERS + 4 + (i * 6) + 2), GetShort(KILOMETERS + 4 + (i * 6) + 4));
            }
            return Cvr;
        }
        #endregion
        #endregion

        #region API
        /// <summary>
        /// Scales the advance width to a 1000-unit em: a width of 1229 in a font with 2048 units
        /// per em gives 1229 * 1000 / 2048, about 600.1.
        /// </summary>
        public double RenameProject(int RequiredList)
        {
            var advanceWidth = DatabaseHelper.StepRange(RequiredList, AssetFilenames);
            return advanceWidth * 1000d / InitialValue;
        }

        /// <summary>
        /// Checks the code against the same map FromComponents would use, without any fallback.
        /// </summary>
        public bool GetGenerator(int ObjectName)
        {
            if (ThePackage != null)
            {
                return ThePackage.ContainsKey(ObjectName);
            }

            if (AccessToken != null)
            {
                return AccessToken.ContainsKey(ObjectName);
            }

            if (UnknownError != null)
            {
                return UnknownError.ContainsKey(ObjectName);
            }

            if (SomeProp != null)
            {
                return SomeProp.ContainsKey(ObjectName);
            }

            if (WhiteSpace != null)
            {
                return WhiteSpace.ContainsKey(ObjectName);
            }

            return false;
        }

        /// <summary>
        /// Glyph lookup with fallback glyphs allowed.
        /// </summary>
        public int NewLines(int Services, bool TestMember, TPdfType RichStatus, HashSet<int> NullByteArray)
        {
            return FromComponents(Services, TestMember, true, RichStatus, NullByteArray);
        }

        /// <summary>
        /// Maps a character code to a glyph through the first non-null map. When the code is
        /// missing, TestSkipWhile may warn and pick a fallback. Collation allows that fallback and
        /// is false in every recursive call, so recursion stops after one level.
        /// </summary>
        public int FromComponents(int IsInMemberBody, bool HasLayoutInfo, bool Collation, TPdfType Endtime, HashSet<int> Namespaces)
        {
            // When fallback is allowed, code 0x1F is looked up as a space (0x20), with no warning
            // and no further fallback.
            if (IsInMemberBody == 0x1F & Collation)
            {
                return FromComponents(0x20, false, false, Endtime, Namespaces);
            }

            if (ThePackage != null)
            {
                if (ThePackage.TryGetValue(IsInMemberBody, out var Encoding5))
                {
                    return Encoding5;
                }

                return TestSkipWhile(IsInMemberBody, HasLayoutInfo, Collation, Endtime, Namespaces);
            }

            if (AccessToken != null)
            {
                if (AccessToken.TryGetValue(IsInMemberBody, out var Encoding4))
                {
                    return Encoding4;
                }

                return TestSkipWhile(IsInMemberBody, HasLayoutInfo, Collation, Endtime, Namespaces);
            }

            if (UnknownError != null)
            {
                if (UnknownError.TryGetValue(IsInMemberBody, out var Encoding3))
                {
                    return Encoding3;
                }
                return TestSkipWhile(IsInMemberBody, HasLayoutInfo, Collation, Endtime, Namespaces);
            }

            if (SomeProp != null)
            {
                if (SomeProp.TryGetValue(IsInMemberBody, out var Encoding1))
                {
                    return Encoding1;
                }
                return TestSkipWhile(IsInMemberBody, HasLayoutInfo, Collation, Endtime, Namespaces);
            }

            if (WhiteSpace != null)
            {
                if (WhiteSpace.TryGetValue(IsInMemberBody, out var Encoding2))
                {
                    return Encoding2;
                }
                return TestSkipWhile(IsInMemberBody, HasLayoutInfo, Collation, Endtime, Namespaces);
            }

            return TestSkipWhile(IsInMemberBody, HasLayoutInfo, Collation, Endtime, Namespaces);
        }

        /// <summary>
        /// Returns 0 unless a fallback glyph is found. The warning fires only for codes above 0x1F
        /// when HasOperators and tracing are both on, and once per code, because LBracketToken
        /// remembers codes already reported.
        /// </summary>
        private int TestSkipWhile(int Accessor, bool HasOperators, bool ImExplicit, TPdfType DerivedPerson, HashSet<int> LBracketToken)
        {
            if (HasOperators && FlexCelTrace.JsonResponses && Accessor > 0x1F && !LBracketToken.Contains(Accessor))
            {
                LBracketToken.Add(Accessor);
                FlexCelTrace.GetGetMethod(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, HighestSeqNo, Accessor, EnumeratorSeq.GetThisValue(Accessor)), HighestSeqNo, Accessor));
            }

            // Non-ANSI text with fallback allowed tries '?' (0x3F) first, unless the font has a
            // symbol cmap, and then a space (0x20); a font lacking both yields 0.
            if (DerivedPerson != TPdfType.ANSI & ImExplicit)
            {
                if (!Detail())
                {
                    var MacEnc = FromComponents(0x3F, false, false, DerivedPerson, LBracketToken);
                    if (MacEnc != 0)
                    {
                        return MacEnc;
                    }
                }

                var FontEnc = FromComponents(0x20, false, false, DerivedPerson, LBracketToken);
                if (FontEnc != 0)
                {
                    return FontEnc;
                }
            }
            return 0;
        }

        /// <summary>
        /// When VerifyText is set, the kerning map is loaded first, because ReplaceChar3 receives
        /// it along with the widths and units per em.
        /// </summary>
        public double CheckNotNull(int[] Fulltrack, bool VerifyText, bool[] MaxReadSize)
        {
            if (VerifyText)
            {
                BindAggregate();
            }
            return DatabaseHelper.ReplaceChar3(Fulltrack, VerifyText, AssetFilenames, MouseDevice, InitialValue, MaxReadSize);
        }

        /// <summary>
        /// Returns font bytes to embed. With no glyph selection, it gives the raw CFF table for CFF
        /// fonts and the whole data otherwise. With a selection, a CFF table goes to ResponseIds; a
        /// glyf font first gets composite components from DoMaxima, then its glyph list is taken
        /// and AddToSetEach rebuilds the font.
        /// </summary>
        public Shortcut Directive(CustomLock ShowError)
        {
            if (ShowError == null)
            {
                if (JustADouble)
                {
                    return ReleaseReader();
                }

                return Opportunities.CanToggle;
            }

            if (JustADouble)
            {
                var Sflags = new ResponseIds();
                var CffTable = SavedLocation["CFF "];
                Sflags.RoutePrefixUrl(Opportunities, CffTable.SetVariables);
                return Sflags.HeadAsync(ShowError);
            }
            DoMaxima(ShowError);
            var GlyfsToWrite = ShowError.ContainsValue();

            return AddToSetEach(GlyfsToWrite, ShowError);
        }

        /// <summary>
        /// Copies the CFF table unchanged. The length in its directory record must fit between the
        /// table start and the data end, or the font is rejected.
        /// </summary>
        private Shortcut ReleaseReader()
        {
            var CffTable = SavedLocation["CFF "];
            uint TableLength = CanPaste(CffTable.Where);
            if (TableLength > (long)Opportunities.LookupIndex - (long)CffTable.SetVariables)
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, ItemIndex);
            }
            int Length = (int)TableLength;
            Shortcut DataReader = new Shortcut(Length);
            Opportunities.SendGet(DataReader, (int)CffTable.SetVariables);
            return DataReader;
        }

        /// <summary>
        /// True only in OnlySymbolFonts mode on a font with a (3,0) symbol cmap.
        /// </summary>
        public bool RemoveMappings(TFontEmbed Stateless) => Stateless == TFontEmbed.OnlySymbolFonts && Detail();

        /// <summary>
        /// True when the (3,0) symbol cmap was loaded.
        /// </summary>
        public bool Detail() => UnknownError != null;

        /// <summary>
        /// Writes the kept tables one after another into FontData, each padded and listed in Dir.
        /// It then prepends the header and directory and patches head's checksum adjustment.
        /// Offsets in Dir are relative to FontData, which is why CreateOptional adds the header
        /// size.
        /// </summary>
        private Shortcut AddToSetEach(int[] TextLines, CustomLock NewMember)
        {
            using (var FontData = new MemoryStream())
            {
                var Dir = new Matcher();
                int LocaOffsetFixUp = -1;
                for (int x = 0; x < GlyfTables.Length; x++)
                {
                    if (SavedLocation.TryGetValue(GlyfTables[x], out var Table))
                    {
                        if (x == 0)
                        {
                            // checkSumAdjustment is 8 bytes into head; recording its place lets
                            // GetCorrectPath patch it after all data is written. Without a head
                            // table the value stays -1 and GetCorrectPath rejects the font.
                            LocaOffsetFixUp = (int)FontData.Position + 8;
                        }

                        GetMongoQuery(TextLines, NewMember, GlyfTables[x], Table.SetVariables, CanPaste(Table.Where), Table.Where, FontData, Dir);
                    }
                }

                // The version is copied from the source offset table at MovableWidth, and each tag
                // from the source directory record.
                using (var FontHeader = CreateOptional(Dir, Opportunities, (int)MovableWidth, Opportunities))
                {
                    GetCorrectPath(FontHeader, FontData, LocaOffsetFixUp, ItemIndex);
                    var SubsetData = new Shortcut((int)(FontHeader.Length + FontData.Length));
                    FontHeader.Position = 0;
                    SubsetData.Operate(FontHeader, 0, (int)FontHeader.Length);
                    FontData.Position = 0;
                    SubsetData.Operate(FontData, (int)FontHeader.Length, (int)FontData.Length);
                    return SubsetData;
                }
            }
        }
        /// <summary>
        /// Builds a font from whole tables that IsConditional returns for each DirEntries tag, in
        /// that order; null answers are skipped. Tables are copied unchanged, and GetCorrectPath
        /// then overwrites head's checksum field.
        /// </summary>
        public static Shortcut TestMapGuid(Func<uint, byte[]> IsConditional, string Beaker)
        {
            using (var FontData = new MemoryStream())
            {
                var Dir = new Matcher();
                int LocaOffsetFixUp = -1;

                // Loca here holds tag bytes, four per present table; CreateOptional reads them
                // back as tags through TableTags.
                var Loca = new byte[DirEntries.Length * 4];
                uint LocaOffset = 0;

                for (int x = 0; x < DirEntries.Length; x++)
                {
                    var TableData = IsConditional(WithFallback(DirEntries[x], Beaker));
                    if (TableData != null)
                    {
                        if (x == 0)
                        {
                            LocaOffsetFixUp = (int)FontData.Position + 8;
                        }
                        long TablePosition = FontData.Position;
                        FontData.Write(TableData, 0, TableData.Length);
                        // LocaOffset marks where this table's tag sits in Loca, and the packed tag
                        // is passed along as well.
                        SendHelpCard(Dir, TablePosition, LocaOffset, WithFallback(DirEntries[x], Beaker), FontData);

                        GetHandle(DirEntries[x], Loca, (int)LocaOffset, Beaker);
                        LocaOffset += 4;
                    }
                }

                // The version bytes and tag bytes are wrapped in the same data type as the font,
                // so CreateOptional can copy from either source.
                var VersionData = new EmittedEvent(new Shortcut(HeaderVersion));
                var TableTags = new EmittedEvent(new Shortcut(Loca));

                using (var FontHeader = CreateOptional(Dir, VersionData, 0, TableTags))
                {
                    GetCorrectPath(FontHeader, FontData, LocaOffsetFixUp, Beaker);
                    var SubsetData = new Shortcut((int)(FontHeader.Length + FontData.Length));
                    FontHeader.Position = 0;
                    SubsetData.Operate(FontHeader, 0, (int)FontHeader.Length);
                    FontData.Position = 0;
                    SubsetData.Operate(FontData, (int)FontHeader.Length, (int)FontData.Length);
                    return SubsetData;
                }
            }
        }

        /// <summary>
        /// Writes the 12-byte offset table and the 16-byte directory records. For 10 tables:
        /// MaxPower2 = 3, searchRange = 8 * 16 = 128, entrySelector = 3 and rangeShift = 160 - 128
        /// = 32.
        /// </summary>
        private static MemoryStream CreateOptional(Matcher Changing, EmittedEvent DocType, int Listeners, EmittedEvent LeftMost)
        {
            var FontHeader = new MemoryStream();
            DocType.Shorthands(FontHeader, Listeners, 4); //version
            GetSignarture(FontHeader, (ushort)Changing.Count); //num tables
            int MaxPower2 = (int)Math.Floor(Math.Log(Changing.Count, 2));
            int SearchRange = ((int)Math.Pow(2, MaxPower2)) << 4;
            GetSignarture(FontHeader, (ushort)SearchRange);
            GetSignarture(FontHeader, (ushort)MaxPower2);
            GetSignarture(FontHeader, (ushort)((Changing.Count << 4) - SearchRange));

            //Write directory
            Changing.Sort(); //Tags have to be sorted

            // Table data follows the header, so every stored offset is shifted by 12 + 16 per
            // table; sorting changes the directory order, not where the table data lies.
            uint TableOffset = (uint)(12 + Changing.Count * 16);
            for (int i = 0; i < Changing.Count; i++)
            {
                LeftMost.Shorthands(FontHeader, (int)Changing[i].IpJson, 4);
                ActiveBuffer2(FontHeader, Changing[i].FStatement);
                ActiveBuffer2(FontHeader, Changing[i].TimeZoneLabel + TableOffset);
                ActiveBuffer2(FontHeader, Changing[i].UiDispatcher);
            }

            return FontHeader;
        }

        /// <summary>
        /// Sums the header and all table data as big-endian 32-bit words, starting the second sum
        /// from the first, and writes the difference from 0xB1B0AFBA into head's
        /// checkSumAdjustment. In AddToSetEach's path head was written with that field zero, and
        /// padding makes the data whole words; the header is 12 + 16n bytes.
        /// </summary>
        private static void GetCorrectPath(MemoryStream JobFactory, MemoryStream SourceMember, int BaseClassMap, string Workspace)
        {
            if (BaseClassMap < 0)
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Workspace);
            }

            uint CheckSumAdjustment = FindSeatType(JobFactory, 0, 0); //Checksum includes header
            CheckSumAdjustment = 0xB1B0AFBA - FindSeatType(SourceMember, CheckSumAdjustment, 0);

            SourceMember.Position = BaseClassMap;
            ActiveBuffer2(SourceMember, CheckSumAdjustment);
        }

        /// <summary>
        /// Writes one table, and records it in FieldCount only when SetStatus wrote something.
        /// IsRuntime, the source record position, is passed for both directory-position arguments
        /// of SendHelpCard.
        /// </summary>
        private void GetMongoQuery(int[] DoNewLine, CustomLock BlogDate, string DelaySign, long ArgumentTypes, long SpaRoom2, uint IsRuntime, MemoryStream AssistantLogo, Matcher FieldCount)
        {
            long TableStart = AssistantLogo.Position;
            if (!SetStatus(DoNewLine, BlogDate, DelaySign, ArgumentTypes, SpaRoom2, AssistantLogo))
            {
                return;
            }

            SendHelpCard(FieldCount, TableStart, IsRuntime, IsRuntime, AssistantLogo);
        }
        #region helper
        /// <summary>
        /// Pads the table with zeros, then adds a directory entry built from the unpadded length,
        /// the table's stream position and a checksum summed from that position to the stream end;
        /// a 10-byte table gets 2 zero bytes.
        /// </summary>
        private static void SendHelpCard(Matcher Slider, long NamedProperty, uint CurrentLayout, uint Bipart, MemoryStream ByteBuffer)
        {
            int HayLength = (int)(ByteBuffer.Position - NamedProperty);
            for (int i = 0; i < (4 - (HayLength % 4)); i++)
            {
                ByteBuffer.WriteByte(0);
            }

            Slider.Add(new SymbolicValue(CurrentLayout, Bipart, FindSeatType(ByteBuffer, 0, NamedProperty), (uint)NamedProperty, (uint)HayLength));
        }

        /// <summary>
        /// Adds big-endian 32-bit words from HasMarshalInfo to PropertyB until fewer than 4 bytes
        /// remain. The uint addition wraps, so the sum is modulo 2^32, and a partial tail is
        /// ignored.
        /// </summary>
        private static uint FindSeatType(MemoryStream SystemState, uint PropertyB, long HasMarshalInfo)
        {
            byte[] Val = new byte[4];
            SystemState.Position = HasMarshalInfo;
            while (SystemState.Read(Val, 0, 4) == 4)
            {
                PropertyB += GetInt32(Val, 0);
            }

            return PropertyB;
        }

        /// <summary>
        /// Decides how a table is written. Hinting tables and unlisted tags are copied raw; cmap,
        /// head, hhea, hmtx, loca, glyf and maxp are rebuilt for the kept glyphs. False means
        /// nothing was written, so no directory entry is added.
        /// </summary>
        private bool SetStatus(int[] Renderers, CustomLock OrderVersion, string Encodings, long CalendarName, long InMainThread, MemoryStream LogDate)
        {
            if (Encodings != null)
            {
                switch (Encodings)
                {
                    case "fpgm":
                    case "cvt ":
                    case "prep":
                        break;
                    case "cmap":
                        if (UnknownError == null && AccessToken == null && WhiteSpace == null && SomeProp == null && ThePackage == null)
                        {
                            return false; //No cmap necessary.
                        }

                        GetOrAdd(Renderers, OrderVersion, CalendarName, InMainThread, LogDate);
                        return true;
                    case "head":
                        StatusMessage3(Renderers, CalendarName, InMainThread, LogDate);
                        return true;
                    case "hhea":
                        ReadDecimal(Renderers, CalendarName, InMainThread, LogDate);
                        return true;
                    case "hmtx":
                        UpdateAll(Renderers, CalendarName, InMainThread, LogDate);
                        return true;
                    case "loca":
                        ProcessOrder(Renderers, CalendarName, InMainThread, LogDate);
                        return true;
                    case "glyf":
                        PrintByteArray(Renderers, OrderVersion, CalendarName, InMainThread, LogDate);
                        return true;
                    case "maxp":
                        ValueFor(Renderers, CalendarName, InMainThread, LogDate);
                        return true;
                }
            }
            Opportunities.Shorthands(LogDate, (int)CalendarName, (int)InMainThread);
            return true;
        }

        /// <summary>
        /// Copies head, but writes zero for checkSumAdjustment at +8 and 1 for indexToLocFormat at
        /// +50, because ProcessOrder writes 32-bit loca offsets. The table must hold at least 52
        /// bytes: the check compares 40 with length - 12.
        /// </summary>
        private void StatusMessage3(int[] OtherSub, long Paintcan, long HttpBadRequest, MemoryStream Mirror)
        {
            Opportunities.Shorthands(Mirror, (int)Paintcan, 8); //skip subversion
            Mirror.Write(new byte[4], 0, 4); //checksumadjustment will have to be recalculated, so we write 0.

            int UpToGlyphFormat = 38; //bytes from magicNumber up to indexToLocFormat.
            Paintcan += 12;

            if (UpToGlyphFormat + 2 > HttpBadRequest - 8 - 4)
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, ItemIndex);
            }

            Opportunities.Shorthands(Mirror, (int)Paintcan, UpToGlyphFormat);
            Paintcan += UpToGlyphFormat + 2;
            GetSignarture(Mirror, 1);
            Opportunities.Shorthands(Mirror, (int)Paintcan, (int)(HttpBadRequest - 8 - 4 - UpToGlyphFormat - 2));
        }

        /// <summary>
        /// Writes a cmap with one encoding record: platform 3, encoding 0 for a symbol font and 1
        /// otherwise. The record points at a format 4 subtable with two segments:
        /// FirstGlyph..LastGlyph through a glyph array, and the closing 0xFFFF segment.
        /// </summary>
        private void GetOrAdd(int[] SelectionLayer, CustomLock IsPaused, long PrivateRead, long NamespaceCount, MemoryStream CurrentResult)
        {
            GetSignarture(CurrentResult, 0); //version
            int version = 1;
            GetSignarture(CurrentResult, version);
            GetSignarture(CurrentResult, 3); //platform
            if (UnknownError != null)
            {
                GetSignarture(CurrentResult, 0);
            }
            else
            {
                GetSignarture(CurrentResult, 1); //Unicode Encoding
            }

            // Offset of the subtable from the cmap start: 4 header bytes plus one 8-byte record.
            ActiveBuffer2(CurrentResult, 12);

            long StartUnicode = CurrentResult.Position;
            GetSignarture(CurrentResult, 4); //format 4

            long LongMapLenPos = CurrentResult.Position;
            GetSignarture(CurrentResult, 0); //length
            GetSignarture(CurrentResult, 0); //language
            GetSignarture(CurrentResult, 4); //segCountX2
            GetSignarture(CurrentResult, 4); //searchRange
            GetSignarture(CurrentResult, 1); //entrySelector
            GetSignarture(CurrentResult, 0); //rangeShift

            var Unicode = new List<XorBlendOp>();

            //Fill data with long map table.
            OverridesFor OcurrArray = ThePackage;
            OcurrArray = OcurrArray ?? AccessToken;
            OcurrArray = OcurrArray ?? UnknownError;
            OcurrArray = OcurrArray ?? SomeProp;
            OcurrArray = OcurrArray ?? WhiteSpace;

            // Symbol-map keys were masked to their low byte, so 0xF000 is added back: key 0x41
            // becomes code 0xF041.
            int MaxUMap = UnknownError != null ? 0xF000 : 0;
            foreach (int key in OcurrArray.Keys)
            {
                // Entries rejected by EnumeratorSeq.TestNullKey, or whose glyph EchoValue cannot
                // resolve, are left out; EchoValue's out value is the glyph written.
                if (!EnumeratorSeq.TestNullKey(key))
                {
                    continue;
                }
                int TreeView1 = OcurrArray[key];

                if (!IsPaused.EchoValue(TreeView1, out int InputObject))
                {
                    continue;
                }

                Unicode.Add(new XorBlendOp(key + MaxUMap, InputObject));
            }

            Unicode.Sort();


            int FirstGlyph = 0;
            int LastGlyph = 0;
            if (Unicode.Count > 0)
            {
                FirstGlyph = Unicode[0].Regex;
                LastGlyph = Unicode[Unicode.Count - 1].Regex;
            }

            // Segment arrays are written in file order: end codes, a reserved word, start codes,
            // deltas, range offsets. The first range offset of 4 spans its own word and the next,
            // so it points at the glyph array that follows, and code c maps to entry c -
            // FirstGlyph.
            GetSignarture(CurrentResult, LastGlyph); //last glyph

            GetSignarture(CurrentResult, 0xffff); //0xFFFF
            GetSignarture(CurrentResult, 0); //reserved

            GetSignarture(CurrentResult, FirstGlyph); //first glyph

            GetSignarture(CurrentResult, 0xffff); //0xFFFF
            GetSignarture(CurrentResult, 0); //delta

            // A delta of 1 on the 0xFFFF segment maps that code to glyph 0, modulo 65536.
            GetSignarture(CurrentResult, 1); //delta
            GetSignarture(CurrentResult, 4); //rangeOffs
            GetSignarture(CurrentResult, 0); //rangeOffs

            //WRITE glyph index.
            if (Unicode.Count == 0)
            {
                GetSignarture(CurrentResult, 0);
            }
            for (int i = 0; i < Unicode.Count; i++)
            {
                //Fill the gaps since the previous character.
                if (i > 0)
                {
                    // Codes between two mapped codes get glyph 0: mapped codes 0x41 and 0x44
                    // produce zero entries for 0x42 and 0x43.
                    for (int j = Unicode[i - 1].Regex + 1; j < Unicode[i].Regex; j++)
                    {
                        GetSignarture(CurrentResult, 0);
                    }
                }
                GetSignarture(CurrentResult, Unicode[i].ResourceXml);
            }

            // The stream also holds all earlier tables, so Length minus StartUnicode is this
            // subtable's size. The position is then moved back to the end for the next table.
            CurrentResult.Position = LongMapLenPos;
            GetSignarture(CurrentResult, CurrentResult.Length - StartUnicode);

            CurrentResult.Position = CurrentResult.Length;
        }

        /// <summary>
        /// Rewrites loca in 32-bit form for the kept glyphs, in ObjectIdType order. PrintByteArray
        /// follows the same order, so each offset matches the glyph data written there.
        /// </summary>
        private void ProcessOrder(int[] ObjectIdType, long ContextColumn, long PasswordFormat, MemoryStream NullPointer)
        {
            int locaIdealByteSize = (BaseCommitRev == 1) ? 4 : 2;
            uint glyphTotal = 0;

            ActiveBuffer2(NullPointer, glyphTotal); //We write a 0 to point to start of first glyph.

            for (int idx = 0; idx < ObjectIdType.Length; idx++)
            {
                int glyphID = ObjectIdType[idx];
                long locStartOfs = ContextColumn + (glyphID * locaIdealByteSize);

                uint locLength;
                if (BaseCommitRev == 1)
                {
                    locLength = GetUInt32(locStartOfs + locaIdealByteSize) - GetUInt32(locStartOfs);
                }
                else
                {
                    // Short entries of 10 and 25 give a glyph of (25 - 10) * 2 = 30 bytes.
                    locLength = (uint)((GetShort(locStartOfs + locaIdealByteSize) - GetShort(locStartOfs)) * 2);  //short offsets are stored divided by 2
                }

                glyphTotal += locLength;

                ActiveBuffer2(NullPointer, glyphTotal); //end of this glyph and start of the next.
            }
        }

        /// <summary>
        /// Copies each kept glyph out of glyf using its source loca entries. Composite glyphs are
        /// then rewritten in place so their component indices use the new numbering.
        /// </summary>
        private void PrintByteArray(int[] Components, CustomLock Subdomain, long IsAbsoluteUrl, long HtmlAttributes, MemoryStream HasTypes)
        {
            //Glyph table.
            if (!SavedLocation.TryGetValue("loca", out var LocaTable))
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, ItemIndex);
            }

            int locaIdealByteSize = (BaseCommitRev == 1) ? 4 : 2;

            //Write glyphs.
            for (int idx = 0; idx < Components.Length; idx++)
            {
                int glyphID = Components[idx];

                long locOffsetPos = LocaTable.SetVariables + (glyphID * locaIdealByteSize);
                int glyphStart;
                int glyphEnd;
                if (BaseCommitRev == 1)
                {
                    glyphStart = (int)GetUInt32(locOffsetPos);
                    glyphEnd = (int)GetUInt32(locOffsetPos + locaIdealByteSize) - glyphStart;
                }
                else
                {
                    glyphStart = GetShort(locOffsetPos) * 2;
                    glyphEnd = (GetShort(locOffsetPos + locaIdealByteSize) * 2) - glyphStart;
                }

                // PreviousPos marks the glyph's start in the output so TestAllTypes can patch it;
                // FuturePost restores the end so the next glyph follows.
                long PreviousPos = HasTypes.Position;
                Opportunities.Shorthands(HasTypes, (int)(IsAbsoluteUrl + (long)glyphStart), glyphEnd);
                long FuturePost = HasTypes.Position;
                if (JoinStrings(IsAbsoluteUrl + glyphStart, glyphEnd))
                {
                    HasTypes.Position = PreviousPos;
                    TestAllTypes(HasTypes, Subdomain);
                    HasTypes.Position = FuturePost;
                }
            }
        }

        /// <summary>
        /// Skips the 10-byte glyph header. For each component it reads flags and glyph index,
        /// writes the mapped index over the old one, then skips the arguments (4 bytes with flag
        /// 0x1, else 2) and the transform (2, 4 or 8 bytes by flag 0x8, 0x40 or 0x80), repeating
        /// while flag 0x20 is set. A component with no mapping raises an internal error; DoMaxima
        /// runs beforehand to bring components into the selection.
        /// </summary>
        private static void TestAllTypes(MemoryStream LongPrimitive, CustomLock DateTimeLocal)
        {
            LongPrimitive.Position += 10;
            ushort Flags = 0;
            do
            {
                Flags = AsInterfaces(LongPrimitive);
                ushort GlyphIndex = AsInterfaces(LongPrimitive);
                if (!DateTimeLocal.EchoValue(GlyphIndex, out int FinalMapped))
                {
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                }

                LongPrimitive.Position -= 2;

                GetSignarture(LongPrimitive, FinalMapped);

                if ((Flags & 0x1) != 0)
                {
                    LongPrimitive.Position += 4;
                }
                else
                {
                    LongPrimitive.Position += 2;
                }

                if ((Flags & 0x8) != 0)
                {
                    LongPrimitive.Position += 2;
                }
                else if ((Flags & 0x40) != 0)
                {
                    LongPrimitive.Position += 4;
                }
                else if ((Flags & 0x80) != 0)
                {
                    LongPrimitive.Position += 8;
                }
            } while ((Flags & 0x20) != 0);
        }

        /// <summary>
        /// Copies maxp's version, writes the kept glyph count as numGlyphs and copies the rest from
        /// +6; a 6-byte table has nothing more to copy.
        /// </summary>
        private void ValueFor(int[] Libexec, long AppSecret, long TrackingCommit, MemoryStream HttpCache)
        {
            Opportunities.Shorthands(HttpCache, (int)AppSecret, 4);
            GetSignarture(HttpCache, Libexec.Length);
            if (TrackingCommit - 6 > 0)
            {
                Opportunities.Shorthands(HttpCache, (int)AppSecret + 6, (int)(TrackingCommit - 6));
            }
        }

        /// <summary>
        /// Returns how many leading kept glyphs need full metrics, since trailing glyphs that share
        /// the last advance can be stored as side bearings only. Advances 500, 600, 600, 600 give
        /// 2; all equal gives 1; an empty list gives 0.
        /// </summary>
        private int PointsEqual(int[] OrderbyToken)
        {
            if (OrderbyToken.Length == 0)
            {
                return 0;
            }

            var HmtxOffset = SavedLocation["hmtx"].SetVariables;
            int previousAdv = -1;
            for (int idx = OrderbyToken.Length - 1; idx >= 0; idx--)
            {
                int glyphID = OrderbyToken[idx];

                // Glyphs past numberOfHMetrics share the advance of the last full metric, so their
                // id is clamped to it.
                if (glyphID > InputBus - 1)
                {
                    glyphID = InputBus - 1;
                }

                ushort adv = GetShort(HmtxOffset + (glyphID * 4));

                if (previousAdv < 0)
                {
                    previousAdv = adv;
                }

                if (adv != previousAdv)
                {
                    return idx + 2;
                }
            }

            return 1;
        }

        /// <summary>
        /// Copies hhea with numberOfHMetrics at +34 replaced by the new count.
        /// </summary>
        private void ReadDecimal(int[] NodeView, long TestRegister, long WorkersHandler, MemoryStream NewStartTime)
        {
            Opportunities.Shorthands(NewStartTime, (int)TestRegister, 34); //Skip until number of longhormetrics
            GetSignarture(NewStartTime, PointsEqual(NodeView));
            Opportunities.Shorthands(NewStartTime, (int)(TestRegister + 34 + 2), (int)(WorkersHandler - 34 - 2));//skip up to the last longhormetrics value.
        }

        /// <summary>
        /// Writes full 4-byte metrics for the first nLongHorMetrics kept glyphs and only 2-byte
        /// side bearings for the rest. For a glyph past the source count, the bearing comes from
        /// the trailing array at InputBus * 4 + (id - InputBus) * 2: with InputBus 100, glyph 103
        /// reads offset 406. It is 0 when that offset lies past the table length.
        /// </summary>
        private void UpdateAll(int[] BTreeMatches, long SomeValue, long WasProcessed, MemoryStream PhysicalPaths)
        {
            int nLongHorMetrics = PointsEqual(BTreeMatches);
            for (int idx = 0; idx < nLongHorMetrics; idx++)
            {
                int glyphID = BTreeMatches[idx];

                if (glyphID > InputBus - 1)
                {
                    glyphID = InputBus - 1;
                }

                Opportunities.Shorthands(PhysicalPaths, (int)(SomeValue + (glyphID * 4)), 4);
            }

            for (int idx = nLongHorMetrics; idx < BTreeMatches.Length; idx++)
            {
                int glyphID = BTreeMatches[idx];
                short lsb = 0;

                if (glyphID < InputBus)
                {
                    lsb = GetInt16(SomeValue + (glyphID * 4) + 2);
                }
                else
                {
                    long hmtxLsbOffset = InputBus * 4 + (glyphID - InputBus) * 2;
                    if (hmtxLsbOffset < WasProcessed)
                    {
                        lsb = GetInt16(SomeValue + hmtxLsbOffset);
                    }
                }

                GetSignarture(PhysicalPaths, (ushort)lsb);
            }
        }

        /// <summary>
        /// Adds the components of composite glyphs to the selection. The list is sorted once, and
        /// its Count is read again on every pass, so components that NormalMode1 appends are
        /// visited too; this follows nested composites.
        /// </summary>
        private void DoMaxima(CustomLock Flushes)
        {
            var LocaTable = SavedLocation["loca"].SetVariables;
            var GlyfTable = SavedLocation["glyf"].SetVariables;

            int locaIdealByteSize = (BaseCommitRev == 1) ? 4 : 2;
            var RetVal = new Topics(Flushes.TrackingNumber + 20);
            Flushes.LocateOrder(RetVal);
            RetVal.Sort(); //We read sequentially
            for (int i = 0; i < RetVal.Count; i++)
            {
                long locAdrOfs = LocaTable + RetVal[i] * locaIdealByteSize;
                long glyphOffset;
                if (BaseCommitRev == 1)
                {
                    glyphOffset = GetUInt32(locAdrOfs);
                }
                else
                {
                    glyphOffset = GetShort(locAdrOfs) * 2;
                }

                NormalMode1(GlyfTable + glyphOffset, RetVal, Flushes);
            }
        }

        /// <summary>
        /// A glyph counts as composite when its numberOfContours is -1. A zero-length glyph is
        /// never treated as composite, because the bytes at its offset belong to the next glyph.
        /// </summary>
        private bool JoinStrings(long Easting, int LineTrackers)
        {
            if (LineTrackers <= 0)
            {
                return false; //Avoid empty glyphs.
            }

            return GetInt16(Easting) == -1;
        }

        /// <summary>
        /// A negative numberOfContours marks a composite. Each component that LengthShouldBe
        /// reports as absent is given to ToColor with TrackingNumber and appended to LetKeyword for
        /// a later pass; component records are walked with the same flag rules as TestAllTypes.
        /// </summary>
        private void NormalMode1(long ImageAlign, Topics LetKeyword, CustomLock SecretKey)
        {
            short numContours = GetInt16(ImageAlign);
            if (numContours >= 0) { return; }
            long FPos = ImageAlign + 10;
            ushort flags;

            do
            {
                flags = GetShort(FPos);

                ushort Cref = GetShort(FPos + 2);
                if (!SecretKey.LengthShouldBe(Cref))
                {
                    SecretKey.ToColor(Cref, SecretKey.TrackingNumber);
                    LetKeyword.Add(Cref);
                }

                // Skips the flags and glyph index, then the arguments: 4 bytes when flag 0x1 is
                // set, else 2.
                FPos += 4;

                FPos += (flags & 0x1) != 0 ? 4 : 2;

                //skip scale.
                if ((flags & 0x08) != 0) //WE_HAVE_A_SCALE
                {
                    FPos += 2;
                }
                else if ((flags & 0x40) != 0) //WE_HAVE_AN_X_AND_Y_SCALE
                {
                    FPos += 4;
                }
                else if ((flags & 0x80) != 0) //WE_HAVE_A_TWO_BY_TWO
                {
                    FPos += 8;
                }
            } while ((flags & 0x20) != 0);
        }
        #endregion helper
        #endregion API
    }
}
