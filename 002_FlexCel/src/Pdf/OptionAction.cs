/*
 * Parses one TrueType font, or one font chosen from a collection, out of a byte array, and builds
 * subset fonts from it. The constructor reads the table directory into Initblk, then the name,
 * head, hhea, cmap, post, OS/2 and hmtx tables, plus kern when asked. It leaves metrics, names,
 * flag bits and up to five character-to-glyph maps in fields that the public lookups read.
 * RunIteration first adds composite components to the requested glyph set, then rewrites the
 * needed tables into a stream, puts a sorted directory in front of it and patches the head
 * checksum field. EndBeginClear assembles a font the same way from tables handed in by a callback.
 * Every read is a big-endian access at an offset into the one ClosesExprs array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;


namespace FlexCel.Pdf
{
    /// <summary>
    /// Reads a TrueType/OpenType font and creates subsets of it.
    /// </summary>
    internal class OptionAction
    {
        /// <summary>
        /// Tables copied into a subset, in this order; head must stay first because Negations
        /// records the checksum field position only at index 0.
        /// </summary>
        static readonly string[] LogsDefault = new string[] { "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf" };
        /// <summary>
        /// The whole font or collection file; every table offset read by the helpers indexes into
        /// this array.
        /// </summary>
        private readonly byte[] ClosesExprs;
        /// <summary>
        /// Offset of the chosen font's own header inside ClosesExprs: 0 for a lone font, or one of
        /// the collection's per-font offsets as set by CodeFor or InternalCancel.
        /// </summary>
        private uint MonoPowered;
        /// <summary>
        /// Tables that EndBeginClear asks its callback for; head is again first so that its
        /// checksum position can be found.
        /// </summary>
        static readonly string[] OtherEntries = new string[] { "head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT" };
        /// <summary>
        /// Table directory of the current font, keyed by four-character tag and filled by
        /// GetNLogLevel.
        /// </summary>
        TargetEndpoint Initblk;
        private string Uncommitted;
        private string KeepAlive;
        private string[] CheckedFunc;
        private string BottomMargin;
        private string Disposed;
        private string BuffPosition;
        private string LastModified;
        private string ObjectDef;
        private NLogger CurrentPos = new NLogger();
        /// <summary>
        /// Units per em from head+0x12; the divisor for all width scaling.
        /// </summary>
        private int ConfigLoaded;
        /// <summary>
        /// The value at head+50; 1 selects 4-byte loca entries, and anything else selects 2-byte
        /// entries that count in 2-byte units.
        /// </summary>
        private int PauseSession;
        private double Redostack;
        private int ResolveLinkTos;
        private int BaseTypes;
        private int CatchingUp;
        private int IsHidden;
        private int MethodFilter;
        /// <summary>
        /// Flag bits built up by TestAddGet, CreateModule, BlobEquals and FillDefaults; exposed as
        /// LessSource and copied into each CustomFrame.
        /// </summary>
        private int Oldest3;
        /// <summary>
        /// Count of full advance/bearing pairs in hmtx, read from hhea+34.
        /// </summary>
        private int FindConditions;
        /// <summary>
        /// Advance widths of the first FindConditions glyphs, in font units.
        /// </summary>
        private int[] Divide;
        /// <summary>
        /// Kerning values keyed by glyph pair, filled only when PushCount is set.
        /// </summary>
        StreamMetadata InterfaceType;
        /// <summary>
        /// Character-to-glyph maps, one per cmap subtable kind found by CreateModule. Lookups try
        /// DefaultEnv, Percentile, VS2010Project, RegexGreedy and ShiftRightRole in that order and
        /// use the first one that is not null.
        /// </summary>
        PosterizeData RegexGreedy;
        PosterizeData ShiftRightRole;
        PosterizeData VS2010Project;
        PosterizeData Percentile;
        PosterizeData DefaultEnv;
        public bool IsSingleton;
        /// <summary>
        /// Characters already reported as missing, so each one warns at most once per instance.
        /// </summary>
        private readonly HashSet<int> RedirectMethod = new HashSet<int>();
        /// <summary>
        /// When true, the kern table is read during construction.
        /// </summary>
        private bool PushCount;
        /// <summary>
        /// Compared with the first bytes of ClosesExprs through MapEntry.LastError; when it
        /// matches, the data is read as a collection.
        /// </summary>
        private static readonly byte[] FAddrTaken = new byte[] { 116, 116, 99, 102 };
        public TPdfType InTransit;
        /// <summary>
        /// Version bytes written at the start of fonts built by EndBeginClear.
        /// </summary>
        static readonly byte[] Cres3 = new byte[] { 0, 1, 0, 0 };
	
        /// <summary>
        /// Only stores the bytes; CommitChanges uses this to list fonts without the full parse.
        /// </summary>
        private OptionAction(byte[] AutoPostBack)
        {
            ClosesExprs=AutoPostBack;
        }

        /// <summary>
        /// IsEmptyTag is the font data, DebugModule the face name to pick from a collection,
        /// DefaultAccents turns on kern reading, and CounterHelp is the font type that decides
        /// whether replacement glyphs are used.
        /// </summary>
        public OptionAction(byte[] IsEmptyTag, string DebugModule, bool DefaultAccents, TPdfType CounterHelp)
            : this(IsEmptyTag)
        {
            PushCount = DefaultAccents;
            InTransit = CounterHelp;
            // Runs last because SetLimit reads PushCount.
            InternalCancel(DebugModule);
        }

        /// <summary>
        /// The old font, as read from the system
        /// </summary>
        public byte[] InnerException
        {
            get { return ClosesExprs; }
        }

        /// <summary>
        /// The font bounding box.
        /// </summary>
        public NLogger ActiveText
        {
            get { return CurrentPos; }
        }
 
        /// <summary>
        /// The font name for the subset font.
        /// </summary>
        public string FilterSettings
        {
            get { return Uncommitted; }
        }

        /// <summary>
        /// Family name (id 1) taken from English Windows or Mac records; also passed as the font
        /// name in error messages.
        /// </summary>
        public string UnixEpoch
        {
            get { return KeepAlive; }
        }

        /// <summary>
        /// The face name, as it is coded in the name table.
        /// </summary>
        public string OffsetLayer
        {
            get {return BottomMargin;}
        }

        /// <summary>
        /// Name id 3 string, empty when not found.
        /// </summary>
        public string MyCollection
        {
            get { return Disposed; }
        }

        /// <summary>
        /// Units per em read from head.
        /// </summary>
        public int InnerContent
        {
            get {return ConfigLoaded; }
        }

        /// <summary>
        /// Name strings for ids 0, 8 and 13; empty when not present.
        /// </summary>
        public string Endpoints { get { return BuffPosition; } }
        public string RequiresSSL { get { return LastModified; } }
        public string EqualsKeyword { get { return ObjectDef; } }

        /// <summary>
        /// NewReference is the 16.16 value at post+4 and QuoteName the signed value at post+8.
        /// ClassOrder, Provenance and Lifetime are descent, ascent and line gap in font units, and
        /// DequeueCount is the OS/2 value at +88.
        /// </summary>
        public double NewReference { get { return Redostack; } }
        public int QuoteName { get { return ResolveLinkTos; } }
        public int ClassOrder { get { return CatchingUp; } }
        public int Provenance { get { return BaseTypes; } }
        public int Lifetime { get { return IsHidden; } }
        public int DequeueCount { get { return MethodFilter; } }
        public int LessSource { get { return Oldest3; } }

        /// <summary>
        /// Reads an unsigned big-endian 16-bit value; bytes 0x01 0x02 give 258.
        /// </summary>
        private ushort ToColor(long ImplClassName)
        {
            return (ushort)((ClosesExprs[ImplClassName] << 8) + ClosesExprs[ImplClassName + 1]);
        }

        /// <summary>
        /// Same as ToColor but signed: bytes 0xFF 0xFE give -2.
        /// </summary>
        private short Test2x2x0(long DefaultHeight)
        {
            return (short)((ClosesExprs[DefaultHeight] << 8) + ClosesExprs[DefaultHeight + 1]);
        }

        /// <summary>
        /// Unsigned big-endian 32-bit read; each shifted byte is cast to uint before adding, so a
        /// leading byte above 0x7F stays positive.
        /// </summary>
        private uint AsVector(long ArrayIndex)
        {
            return (uint)(ClosesExprs[ArrayIndex] << 24) + (uint)(ClosesExprs[ArrayIndex+1] << 16) + (uint)(ClosesExprs[ArrayIndex + 2] << 8) + ClosesExprs[ArrayIndex + 3];
        }

        /// <summary>
        /// Same 32-bit read as AsVector over any array; GetVersions uses it to sum checksum words.
        /// </summary>
        private static uint TestClone(byte[] SavePalette, long IsCount)
        {
            return (uint)(SavePalette[IsCount] << 24) + (uint)(SavePalette[IsCount + 1] << 16) + (uint)(SavePalette[IsCount + 2] << 8) + SavePalette[IsCount + 3];
        }

        /// <summary>
        /// Signed 32-bit big-endian read; a leading byte of 0x80 or more gives a negative result.
        /// </summary>
        private int UpdateMany(long Adress)
        {
            return (ClosesExprs[Adress] << 24) + (ClosesExprs[Adress + 1] << 16) + (ClosesExprs[Adress + 2] << 8) + ClosesExprs[Adress + 3];
        }

        /// <summary>
        /// Reads a 16.16 fixed-point number: bytes FF FF 80 00 give -32768 / 65536 = -0.5.
        /// </summary>
        private double TryGetBySecond(long FaultedMessage)
        {
            double Result = UpdateMany(FaultedMessage) / 65536.0;
            return Result;
        }

        /// <summary>
        /// Decodes IdHack bytes as big-endian UTF-16, the form the Windows name records use.
        /// </summary>
        private string AutoRegister(long AsGuid, int IdHack)
        {
            return Encoding.BigEndianUnicode.GetString(ClosesExprs, (int)AsGuid, IdHack);
        }

        /// <summary>
        /// Maps each byte straight to the char with the same code, one char per byte.
        /// </summary>
        private string AreEqual(long BodyHandler, int CopyMerged)
        {
            StringBuilder sb = new StringBuilder(CopyMerged);
            for (int i = (int)BodyHandler; i < BodyHandler + CopyMerged; i++)
            {
                sb.Append((char)ClosesExprs[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes IsPublic as four big-endian bytes into the array at MyString.
        /// </summary>
        private static void IsSimpleWord(byte[] SourceFiles, int MyString, long IsPublic)
        {
            SourceFiles[MyString] = (byte)(IsPublic >> 24);
            SourceFiles[MyString + 1] = (byte)(IsPublic >> 16);
            SourceFiles[MyString + 2] = (byte)(IsPublic >> 08);
            SourceFiles[MyString + 3] = (byte)(IsPublic >> 00);	
        }

        /// <summary>
        /// Writes the low 32 bits of MethodCount as four big-endian bytes at the stream position.
        /// </summary>
        private static void ForAccessToken(MemoryStream StagedEvents, long MethodCount)
        {
            StagedEvents.WriteByte((byte)(MethodCount >> 24));
            StagedEvents.WriteByte((byte)(MethodCount >> 16));
            StagedEvents.WriteByte((byte)(MethodCount >> 08));
            StagedEvents.WriteByte((byte)(MethodCount >> 00));
        }

        /// <summary>
        /// Reads the 32-bit value at the stream position, steps back over it and writes it again
        /// with IndexSizes added, leaving the position just after those four bytes.
        /// </summary>
        private static void RenderOneToOne(MemoryStream RotatorParent, uint IndexSizes)
        {
            uint TS = (uint)RotatorParent.ReadByte() << 24;
            TS += (uint)RotatorParent.ReadByte() << 16;
            TS += (uint)RotatorParent.ReadByte() << 8;
            TS += (uint)RotatorParent.ReadByte();
            RotatorParent.Position -= 4;
            ForAccessToken(RotatorParent, TS + IndexSizes);
        }

        /// <summary>
        /// Writes only the low 16 bits, big-endian; 70000 (0x11170) is written as 0x1170.
        /// </summary>
        private static void ProcessOne(MemoryStream Section, long StartPoint)
        {
            Section.WriteByte((byte)(StartPoint >> 08));
            Section.WriteByte((byte)(StartPoint >> 00));
        }

        /// <summary>
        /// Reads two bytes as an unsigned 16-bit value, advancing the stream by two.
        /// </summary>
        private static ushort InitConnect(MemoryStream IListProperty)
        {
            int B1 = IListProperty.ReadByte();
            int B2 = IListProperty.ReadByte();
            return (ushort)((B1 << 8) + B2);
        }
 
        /// <summary>
        /// Lists the fonts in the data without needing a face name; each CustomFrame receives a
        /// font's family names and flag bits.
        /// </summary>
        public static CustomFrame[] CommitChanges(byte[] SubNarf)
        {
            OptionAction ot = new OptionAction(SubNarf);
            return ot.CodeFor();
        }
	
		/// <summary>
		/// A single font yields one entry. Otherwise the count at byte 8 and the 4-byte offsets
		/// from byte 12 are walked, and each font is parsed only as far as Standby goes.
		/// </summary>
		private CustomFrame[] CodeFor()
        {
            // Data shorter than the signature, or not matching it, is read as a single font at
            // MonoPowered 0.
            if (ClosesExprs.Length < FAddrTaken.Length || !MapEntry.LastError(FAddrTaken, ClosesExprs, 0))
            {
                Standby();
                return new CustomFrame[]{new CustomFrame(CheckedFunc, LessSource)};
            }
            uint NumFonts = AsVector(8);
            // Rejects counts whose offset list would run past the array; a 100-byte array can hold
            // at most (100-12)/4 = 22 offsets.
            if (NumFonts > (ClosesExprs.Length - 12) / 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);
            int p = 12;
            CustomFrame[] fontInfo = new CustomFrame[NumFonts];
            for (uint j = 0; j < NumFonts; j++)
            {
                // Standby reads the font at this offset, so MonoPowered must be set first.
                MonoPowered = AsVector(p);
                Standby();
                fontInfo[j] = new CustomFrame(CheckedFunc, LessSource);
                p += 4;
            }
            return fontInfo;
        }

        /// <summary>
        /// Picks the font to parse fully. A lone font is parsed directly. In a collection, the
        /// first font whose family names include UserMapper (ignoring case) is parsed, with
        /// MonoPowered left pointing at it, and no match throws ErrInvalidFont.
        /// </summary>
        private void InternalCancel(string UserMapper)
        {
            if (ClosesExprs.Length < FAddrTaken.Length || !MapEntry.LastError(FAddrTaken, ClosesExprs, 0))
            {
                // The single-font path runs the same steps as Standby, with TestAddGet coming
                // inside SetLimit.
                GetNLogLevel();
                SetUnchecked();
                SetLimit();
                return;
            }

            uint NumFonts = AsVector(8);
            if (NumFonts > (ClosesExprs.Length - 12) / 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, UserMapper);
            int q = 12;
            for (uint j = 0; j < NumFonts; j++)
            {
                string[] faceNames;
                MonoPowered = AsVector(q);

                Standby();
                faceNames = CheckedFunc;
                foreach (string s in faceNames)
                {
                    if (string.Equals(s, UserMapper, StringComparison.OrdinalIgnoreCase))
                    {
                        // Returns at once so MonoPowered keeps the matching font's offset.
                        SetLimit();
                        return;
                    }
                }
                q += 4;
            }
            PdfMessages.ThrowException(PdfErr.ErrInvalidFont, UserMapper);
        }

        /// <summary>
        /// Reads the directory: the table count at MonoPowered+4, then 16-byte records from
        /// MonoPowered+12 with the tag at +0, the table offset at +8 and the length at +12. Each
        /// LayersPad keeps the record position and the table offset. Oldest3 is cleared here so the
        /// flags start fresh for each font.
        /// </summary>
        private void GetNLogLevel()
        {
            Oldest3 = 0;
            Initblk = new TargetEndpoint();
            uint p = (uint)(MonoPowered + 12);

            for (int i = 0; i < Verbose((uint)MonoPowered); i++)
            {
                Initblk[GetSubSystem(p)] = new LayersPad(p, EnumConstant(p));
                p += 16;
            }
        }

        /// <summary>
        /// Full parse after the directory and names are known. The order matters: Benefits sets
        /// FindConditions and the ascent values that FillDefaults may override, and RewriteOutput
        /// needs FindConditions.
        /// </summary>
        private void SetLimit()
        {
            InterfaceType = new StreamMetadata();
            TestAddGet();
            Benefits();
            CreateModule();
            BlobEquals();
            FillDefaults();
            RewriteOutput();
            if (PushCount) Invert();
        }

        /// <summary>
        /// Light parse used for each collection entry: directory, names and head only.
        /// </summary>
        private void Standby()
        {
            GetNLogLevel();
            SetUnchecked();
            TestAddGet();
        }

        /// <summary>
        /// Table count at font offset +4.
        /// </summary>
        private ushort Verbose(uint FirstName)
        {
            return ToColor(FirstName + 4);
        }

        private uint IntDefault(uint BinaryValue)
        {
            return AsVector(BinaryValue);
        }

        private uint EnumConstant(uint IssueMarker)
        {
            return AsVector(IssueMarker + 8);
        }

        private uint GetIntensity(uint NullObject)
        {
            return AsVector(NullObject + 12);
        }

        /// <summary>
        /// Turns the 32-bit tag of a directory record into its four-character string, one char per
        /// byte.
        /// </summary>
        private string GetSubSystem(uint IsDefinition)
        {
            uint v = IntDefault(IsDefinition);
            return ((char)((v >> 24) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
                ((char)((v >> 16) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
                ((char)((v >> 08) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
                ((char)((v >> 00) & 0xFF)).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Copies a four-character tag into TheCookie at MaximumLength, one byte per char; any
        /// other length throws, with IsSentinel as the font name.
        /// </summary>
        private static void ShowWidget(string ShowEndOfLine, byte[] TheCookie, int MaximumLength, string IsSentinel)
        {
            if (ShowEndOfLine.Length != 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, IsSentinel);						

            for (int k = 0; k < 4; k++)
            {
                TheCookie[MaximumLength + k] = (byte)ShowEndOfLine[k];
            }
        }

        /// <summary>
        /// Packs a four-character tag big-endian into a uint, the form GetSubSystem reads; "head"
        /// gives 0x68656164.
        /// </summary>
        public static uint GetSetter(string ViewCache, string BeginColumn)
        {
            if (ViewCache.Length != 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, BeginColumn);			

            uint val = 0;
            for (byte i =0; i < ViewCache.Length; i++)
            {
                val |= ((uint)(byte)ViewCache[i] << (24 - i*8));
            }
            return val;
        }

        /// <summary>
        /// Reads the name table: count at +2, string storage offset at +4, and 12-byte records from
        /// +6 (platform, encoding, language, name id, length, offset). Windows UCS-2 records in
        /// language 1033 set the string fields directly. Mac Roman records fill a field only while
        /// its English-found flag is still false. Windows records assign without checking those
        /// flags, so a later Windows 1033 record replaces an earlier Mac value.
        /// </summary>
        private void SetUnchecked()
        {
            long offset = Initblk["name"].Lighting;
            int count = ToColor(offset + 2);
            int stringOffset = ToColor(offset + 4);

            Uncommitted = string.Empty;
            KeepAlive = string.Empty;
            BottomMargin = string.Empty;
            Disposed = string.Empty;
            BuffPosition = string.Empty;
            LastModified = string.Empty;
            ObjectDef = string.Empty;
            bool FontFamilyEnglishFound = false, FaceNameEnglishFound = false, SubfamilyEnglishFound = false;

            // Family names (id 1) in any language, without duplicates; they become CheckedFunc,
            // which InternalCancel matches face names against.
            List<string> firstFamilyNames = new List<string>();
            long recOffset = offset + 6;

            for (int i = 0; i < count; i++, recOffset += 12)
            {
                int nameID = ToColor(recOffset + 6);
                if (nameID == 6 || nameID == 1 || nameID == 2 || nameID == 3 || nameID == 0 || nameID == 8 || nameID == 13)
                {
                    int platformID = ToColor(recOffset);
                    int encodingID = ToColor(recOffset + 2);
                    int langId = ToColor(recOffset + 4);
                    int sz = ToColor(recOffset + 8);
                    int off = ToColor(recOffset + 10);

                    if (platformID == (int)TFontPlatform.MicrosoftID && encodingID == (int)TFontEncodingMS.UCS2)
                    {
                        switch (nameID) 
                        {
                            case 6:
                                if (langId == 1033)
                                {
                                    Uncommitted = AutoRegister((long)offset + (long)stringOffset + off, sz); //Unicode, microsoft and lcid 1033 is required for PostscriptName.
                                    FontFamilyEnglishFound = true;
                                }
                                break;
                            case 1:
                                // Every Windows family name is collected whatever its language;
                                // only the 1033 one becomes KeepAlive.
                                string fn = AutoRegister((long)offset + (long)stringOffset + off, sz);
                                if (!firstFamilyNames.Contains(fn))
                                    firstFamilyNames.Add(fn);
                                    
                                if (langId == 1033)
                                {
                                    KeepAlive = fn;
                                    SubfamilyEnglishFound = true;
                                }
                                break;
                            case 2:
                                if (langId == 1033)
                                {
                                    BottomMargin = AutoRegister((long)offset + (long)stringOffset + off, sz);
                                    FaceNameEnglishFound = true;
                                }
                                break;
                            case 3:
                                if (langId == 1033)
                                {
                                    Disposed = AutoRegister((long)offset + (long)stringOffset + off, sz);
                                    SubfamilyEnglishFound = true;
                                }
                                break;
                            case 0:
                                if (langId == 1033)
                                {
                                    BuffPosition = AutoRegister((long)offset + (long)stringOffset + off, sz);
                                }
                                break;
                            case 8:
                                if (langId == 1033)
                                {
                                    LastModified = AutoRegister((long)offset + (long)stringOffset + off, sz);
                                }
                                break;
                            case 13:
                                if (langId == 1033)
                                {
                                    ObjectDef = AutoRegister((long)offset + (long)stringOffset + off, sz);
                                }
                                break;
                        }
                    }

                    if (platformID == (int)TFontPlatform.MacintoshID && encodingID == (int)TFontEncodingMac.RomanCharset)
                    {
                        // Mac branch: strings are read one byte per char, and each field is filled
                        // only while no English Windows value has been seen.
                        if (langId == 0 && !FontFamilyEnglishFound && nameID == 6) Uncommitted = AreEqual(offset + stringOffset + off, sz);
                        else if (!SubfamilyEnglishFound && nameID == 1)
                        {
                            string fn = AreEqual(offset + stringOffset + off, sz);
                            if (!firstFamilyNames.Contains(fn))
                                firstFamilyNames.Add(fn);

                            if (langId == 0) KeepAlive = fn;
                        }

                        if (langId == 0 && !FaceNameEnglishFound && nameID == 2) BottomMargin = AreEqual(offset + stringOffset + off, sz);
                        else if (langId == 0 && !FaceNameEnglishFound && nameID == 3) Disposed = AreEqual(offset + stringOffset + off, sz);

                        // These three fill a field only while it is still empty, whichever
                        // platform came first.
                        if (nameID == 0 && string.IsNullOrEmpty(Endpoints)) BuffPosition = AreEqual(offset + stringOffset + off, sz);
                        if (nameID == 8 && string.IsNullOrEmpty(RequiresSSL)) LastModified = AreEqual(offset + stringOffset + off, sz);
                        if (nameID == 13 && string.IsNullOrEmpty(EqualsKeyword)) ObjectDef = AreEqual(offset + stringOffset + off, sz);
                    }
                }
            }
            
            CheckedFunc = firstFamilyNames.ToArray();
        }

        /// <summary>
        /// Reads from head: units per em, the bounding box, two bits of the 16-bit value at +44
        /// mapped into Oldest3, and the loca format at +50.
        /// </summary>
        private void TestAddGet()
        {
            long head = Initblk["head"].Lighting;
            ConfigLoaded = ToColor(head + 0x12);
            CurrentPos.RightMargin = (float)Test2x2x0(head + 36);
            CurrentPos.Processors = (float)Test2x2x0(head + 38);
            CurrentPos.Ident = (float)Test2x2x0(head + 40);
            CurrentPos.FieldLayouts  = (float)Test2x2x0(head + 42);
            int flags = ToColor(head + 44);
            // Bit 0 of that value sets 0x40000 in Oldest3 and bit 1 sets 0x40; repeated calls only
            // OR in the same bits.
            if ((flags & 0x0001) != 0) Oldest3 |= 0x00040000;
            if ((flags & 0x0002) != 0) Oldest3 |= 0x00000040;
            PauseSession = ToColor(head + 50);
        }

        /// <summary>
        /// Reads from hhea: the number of full hmtx entries at +34, and the signed ascent, descent
        /// and line gap at +4, +6 and +8, which FillDefaults may replace.
        /// </summary>
        private void Benefits()
        {
            long hhea = Initblk["hhea"].Lighting;
            FindConditions = ToColor(hhea + 34);
            BaseTypes = Test2x2x0(hhea + 4);
            CatchingUp = Test2x2x0(hhea + 6);
            IsHidden = Test2x2x0(hhea + 8);
        }

        /// <summary>
        /// Scans the 8-byte encoding records from cmap+4 and keeps the subtable offset for each
        /// platform/encoding pair it knows; a later record for the same pair replaces an earlier
        /// one. Each subtable found is then parsed into its own map.
        /// </summary>
        private void CreateModule()
        {
            long offset = Initblk["cmap"].Lighting;
            int count = ToColor(offset + 2);
            // -1 marks not found; the > 0 checks below also treat a zero offset as missing.
            long b040 = -1;
            long b3_1 = -1;
            long b3_10 = -1;
            long b3_0 = -1;
            long b1_0 = -1;

            long record = offset + 4;
            for (int i = 0; i < count; i++)
            {
                int platformID = ToColor(record);
                int encodingID = ToColor(record + 2);
                                
                if (platformID == (int)TFontPlatform.MicrosoftID && encodingID == (int)TFontEncodingMS.UCS2) b3_1 = AsVector(record + 4);
                if (platformID == (int)TFontPlatform.MicrosoftID && encodingID == (int)TFontEncodingMS.UCS4) b3_10 = AsVector(record + 4);
                if (platformID == (int)TFontPlatform.MicrosoftID && encodingID == 0) b3_0 = AsVector(record + 4);
                if (platformID == (int)TFontPlatform.UniCodeID) b040 = AsVector(record + 4);
                if (platformID == (int)TFontPlatform.MacintoshID && encodingID == (int)TFontEncodingMac.RomanCharset) b1_0 = AsVector(record + 4);

                record += 8;
            }

            if (b3_1 > 0) Birthdates(ref Percentile, offset + b3_1, 65535);
            if (b3_10 > 0) Birthdates(ref DefaultEnv, offset + b3_10, 65535);
            // For a format 4 subtable, the 255 mask keeps only the low byte of each code, so
            // 0xF041 and 0x41 both land on key 0x41.
            if (b3_0 > 0) Birthdates(ref VS2010Project, offset + b3_0, 255);
            if (RegexGreedy == null && b040 > 0) Birthdates(ref RegexGreedy, offset + b040, 65535);
            if (ShiftRightRole == null && b1_0 > 0) Birthdates(ref ShiftRightRole, offset + b1_0, 65535);

            // A symbol subtable sets 0x4 in Oldest3; otherwise 0x20 is set.
            if (b3_0 > 0) Oldest3 |= 0x00000004;
            else Oldest3 |= 0x00000020;
        }

        /// <summary>
        /// Reads the format at the subtable start and parses formats 0, 4, 6 and 12. Any other
        /// format leaves HasUsers as it was, so a map that started null stays null. ServerTimeout
        /// is the mask applied to codes in format 4.
        /// </summary>
        private void Birthdates(ref PosterizeData HasUsers, long HadErrors, int ServerTimeout)
        {
            int format = Test2x2x0(HadErrors);
            switch (format)
            {
                case 0:
                    HasUsers = new PosterizeData();
                    Inverse(HasUsers, HadErrors);
                    break;

                case 4:
                    HasUsers = new PosterizeData();
                    IsCorrupt(HasUsers, HadErrors, ServerTimeout);
                    break;

                case 6:
                    HasUsers = new PosterizeData();
                    ReadUInt8(HasUsers, HadErrors);
                    break;
                case 12:
                    HasUsers = new PosterizeData();
                    PutDefault(HasUsers, HadErrors);
                    break;
            }
        }

        /// <summary>
        /// Format 0: 256 one-byte glyph ids from +6, one per code 0-255, zero entries included.
        /// </summary>
        private void Inverse(PosterizeData UselessOption2, long EolMarker)
        {
            for (int i = 0; i < 256; i++)
                UselessOption2[i] = ClosesExprs[EolMarker + 6 + i];
        }

        /// <summary>
        /// Format 4: the 16-bit value at +6 is used as a byte count, two bytes per segment, so the
        /// loop steps by 2. The end codes start at +14, the start codes at +16 plus that count, the
        /// deltas one count further, and the range offsets one more. A glyph 0 result is never
        /// stored.
        /// </summary>
        private void IsCorrupt(PosterizeData Association, long KeyUpdates, int NoMatches)
        {
            int segCount = ToColor(KeyUpdates + 6);

            for (int segBytes = 0; segBytes < segCount; segBytes += 2)
            {
                int end = ToColor(KeyUpdates + 14 + segBytes);
                int start = ToColor(KeyUpdates + segCount+ 16 + segBytes);
                long rangeOffset = KeyUpdates + segCount + segCount + segCount + 16 + segBytes;
                int offset = ToColor(rangeOffset);
                int delta = Test2x2x0(KeyUpdates + segCount + segCount + 16 + segBytes);
                // A nonzero range offset points into the glyph array relative to the range offset
                // entry's own address; offset 8, start 0x41 and c 0x42 read the word at
                // rangeOffset + 8 + 2.
                if (offset != 0)
                {
                    for (int c = start; c <= end; c++)
                    {
                        int gid = offset + (c - start) * 2 + (int)rangeOffset;
                        // Addresses past the array give glyph 0, which is skipped.
                        int glyphIndex = gid >= ClosesExprs.Length ? 0 : ToColor(gid);
                        if (glyphIndex > 0)
                        {
                            // The delta is added modulo 65536, so delta -3 on glyph 2 gives 65535.
                            glyphIndex = (glyphIndex + delta) & 0xFFFF;
                            if (glyphIndex > 0)
                            {
                                Association[c & NoMatches] = glyphIndex;
                            }
                        }
                    }
                }
                else
                {
                    for (int c = start; c <= end; c++)
                    {
                        // Without a range offset, the glyph is the code plus delta modulo 65536;
                        // code 0x41 with delta -29 gives 36.
                        int glyphIndex = (c + delta) & 0xFFFF;
                        if (glyphIndex > 0)
                        {
                            Association[c & NoMatches] = glyphIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Format 6: first code at +6, entry count at +8, and glyph ids from +10 stored for
        /// consecutive codes, zero glyphs included.
        /// </summary>
        private void ReadUInt8(PosterizeData Placement, long Fulltrack)
        {
            int first = ToColor(Fulltrack + 6);
            int kount = ToColor(Fulltrack + 8);

            for (int j = 0; j < kount; j++)
            {
                Placement[first + j] = ToColor(Fulltrack + 10 + j * 2);
            }
        }
		
        /// <summary>
        /// Format 12: group count at +12, then 12-byte groups from +16 holding start code, end code
        /// and start glyph. A group 0x41..0x43 starting at glyph 10 maps 0x41 to 10, 0x42 to 11 and
        /// 0x43 to 12.
        /// </summary>
        private void PutDefault(PosterizeData DoToken, long PropertyB)
        {
            uint nGroups = AsVector(PropertyB + 12);
            if (nGroups == 0) return;
            // Rejects a count whose groups would run past the array, before any group is read.
            if (nGroups > (ClosesExprs.Length - PropertyB - 16) / 12)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, UnixEpoch);
            for (uint i = 0; i < nGroups; i++)
            {
                int startCharCode = UpdateMany(PropertyB + 16 + 12 * i);
                int endCharCode = UpdateMany(PropertyB + 16 + 4 + 12 * i);
                int startGlyphID = UpdateMany(PropertyB + 16 + 8 + 12 * i);
                // Groups with a negative start or an end beyond 0x10FFFF are skipped whole.
                if (startCharCode < 0 || endCharCode > 0x10FFFF) continue;
                for (int j = startCharCode; j <= endCharCode; j++)
                    DoToken[j] = startGlyphID + j - startCharCode;
            }
        }

        /// <summary>
        /// Reads from post: the 16.16 value at +4 into Redostack, the signed value at +8 into
        /// ResolveLinkTos, and bit 0 of the 32-bit value at +12 into bit 0 of Oldest3.
        /// </summary>
        private void BlobEquals()
        {
            long offset = Initblk["post"].Lighting;
            Redostack = TryGetBySecond(offset + 4);
            ResolveLinkTos = Test2x2x0(offset + 8);
            uint inf = AsVector(offset + 12);
            Oldest3 |= (byte)(inf & 1);
        }

        /// <summary>
        /// A value of 2 at +8 sets IsSingleton, and the high byte of the value at +30 picks Oldest3
        /// bits. The typographic ascent, descent and gap at +68, +70 and +72 replace the hhea
        /// values only when they have the expected sign. From version 2 on, the value at +88 goes
        /// to MethodFilter.
        /// </summary>
        private void FillDefaults()
        {
            LayersPad os2;
            if (!Initblk.TryGetValue("OS/2", out os2))
                return; //Simply ignore this table if not found.

            long os2Offset = os2.Lighting;
            int ver = ToColor(os2Offset);
            int et = ToColor(os2Offset + 8);
            IsSingleton = (et == 2);

            int fsSelection = Test2x2x0(os2Offset + 30);
            // Only the high byte is tested; 0x0A05 gives 10 and sets 0x8.
            byte WS = (byte)((fsSelection >> 8) & 0xFF);
            if (WS < 8 && WS > 0) Oldest3 |= 0x00000002; //Serif
            if (WS == 12) Oldest3 |= 0x00000004; //Symbolic
            if (WS == 10) Oldest3 |= 0x00000008; //Script

            int sTypoAscender = Test2x2x0(os2Offset + 68);
            if (sTypoAscender > 0) BaseTypes = sTypoAscender;

            int sTypoDescender = Test2x2x0(os2Offset + 70);
            if (sTypoDescender < 0) CatchingUp = sTypoDescender;

            int sTypoLineGap = Test2x2x0(os2Offset + 72);
            if (sTypoLineGap > 0) IsHidden = sTypoLineGap;

            //Version 2
            if (ver > 1) MethodFilter = Test2x2x0(os2Offset + 88);
        }

        /// <summary>
        /// Each hmtx entry is 4 bytes, advance then bearing; only the advance is kept.
        /// </summary>
        private void RewriteOutput()
        {
            long hmtx = Initblk["hmtx"].Lighting;

            Divide = new int[FindConditions];
            long w = hmtx;
            for (int i = 0; i < FindConditions; i++)
            {
                Divide[i] = Test2x2x0(w);
                w += 4;
            }
        }
		
        /// <summary>
        /// Walks the kern subtables from +4, each with its length at +2 and two coverage bytes at
        /// +4 and +5. A subtable is read only when its first coverage byte is 0 and the low two
        /// bits of its second equal 1; the rest are skipped by their length.
        /// </summary>
        private void Invert()
        {
            LayersPad kern;
            if (!Initblk.TryGetValue("kern", out kern))
                return; //Simply ignore this table if not found.

            long pos = kern.Lighting;
            int count = ToColor(pos + 2);
            long off = pos + 4;

            for (int i = 0; i < count; i++)
            {
                byte coverage = ClosesExprs[off + 4];
                byte coverage2 = ClosesExprs[off + 5];

                if ((coverage != 0) || ((coverage2 & 3) != 1))
                {
                    int len = ToColor(off + 2);
                    off += len;
                    continue;
                }

                TestHour(off + 6);
                off += ToColor(off + 2);
            }
        }

        /// <summary>
        /// Reads the pair count at the start, then 6-byte pairs from +8: left glyph, right glyph
        /// and a signed value stored under LazyBsonArray.RenderFont's key for the pair.
        /// </summary>
        private void TestHour(long HasYield)
        {
            int pairs = ToColor(HasYield);
            long rec = HasYield + 8;
            for (int i = 0; i < pairs; i++)
            {
                InterfaceType[LazyBsonArray.RenderFont(ToColor(rec), ToColor(rec+2))] = (int)Test2x2x0(rec + 4);
                rec += 6;
            }
        }

        /// <summary>
        /// Gets the width of a character in PDF user units at 1000pt
        /// </summary>
		public double OffsetToString(int Summary)
        {
            // Scales the font-unit width from LazyBsonArray.AtomDollar1 to 1000 per em; 1024 units
            // in a 2048-unit font gives 500.
            return LazyBsonArray.AtomDollar1(Summary, Divide) * 1000.0 / InnerContent;
        }

        /// <summary>
        /// Returns true if a character index is found in this font.
        /// </summary>
        /// <param name="InheritsType">The character index</param>
        /// <returns>True if the index is found in the font</returns>
        public bool OnCaretEvent(int InheritsType)
        {
            // Only the first map that is not null is consulted; a character missing from it is not
            // looked up in the others.
            if (DefaultEnv != null)
            {
                int unused;
                if (!DefaultEnv.TryGetValue(InheritsType, out unused)) return false;
                return true;
            }

            if (Percentile != null)
            {
                int unused;
                if (!Percentile.TryGetValue(InheritsType, out unused)) return false;
                return true;
            }

            if (VS2010Project != null)
            {
                int unused;
                if (!VS2010Project.TryGetValue(InheritsType, out unused)) return false;
                return true;
            }

            if (RegexGreedy != null)
            {
                int unused;
                if (!RegexGreedy.TryGetValue(InheritsType, out unused)) return false;
                return true;
            }

            if (ShiftRightRole != null)
            {
                int unused;
                if (!ShiftRightRole.TryGetValue(InheritsType, out unused)) return false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks up a glyph with replacement allowed, so a missing character may come back as ? or
        /// space.
        /// </summary>
        public int AssertSingle(int InternalTcpIp, bool MenuBar)
        {
            return BindCommand(InternalTcpIp, MenuBar, true);
        }

        /// <summary>
        /// Returns the glyph index for the given character index, using the given cmap table.
        /// If no cmap table is found that has this character index, this function returns 0.
        /// </summary>
        /// <param name="FillSelection">The character index to search for</param>
        /// <param name="SortDirection">If true and the character index is not found, a warning is reported.</param>
        /// <param name="RootUsingScope">If true and the character index is not found, a replacement glyph is returned when available.</param>
        /// <returns>The glyph index, if found, else 0.</returns>
        public int BindCommand(int FillSelection, bool SortDirection, bool RootUsingScope)
        {
            int Result;
            // Code 0x1F with replacement on becomes a space lookup with warnings and replacement
            // turned off.
            if (FillSelection == 0x1F && RootUsingScope) return BindCommand(0x20, false, false);

            if (DefaultEnv != null)
            {
                if (!DefaultEnv.TryGetValue(FillSelection, out Result)) return KeyToKeyInput(FillSelection, SortDirection, RootUsingScope);
                else return Result;
            }

            if (Percentile != null)
            {
                if (!Percentile.TryGetValue(FillSelection, out Result)) return KeyToKeyInput(FillSelection, SortDirection, RootUsingScope);
                else return Result;
            }

            if (VS2010Project != null)
            {
                if (!VS2010Project.TryGetValue(FillSelection, out Result)) return KeyToKeyInput(FillSelection, SortDirection, RootUsingScope);
                else return Result;
            }

            if (RegexGreedy != null)
            {
                if (!RegexGreedy.TryGetValue(FillSelection, out Result)) return KeyToKeyInput(FillSelection, SortDirection, RootUsingScope);
                else return Result;
            }

            if (ShiftRightRole != null)
            {
                if (!ShiftRightRole.TryGetValue(FillSelection, out Result)) return KeyToKeyInput(FillSelection, SortDirection, RootUsingScope);
                else return Result;
            }

            // With no map at all, goes straight to the missing-character handling.
            return KeyToKeyInput(FillSelection, SortDirection, RootUsingScope);
        }

        /// <summary>
        /// Handles a missing character. It can warn once per code above 31. Then, for fonts other
        /// than OpenType and only when Capacity is set, it tries ? (unless a symbol map exists) and
        /// then space. The recursive calls pass false flags, so they neither warn nor recurse
        /// again.
        /// </summary>
        private int KeyToKeyInput(int GlobalSettings, bool PublicAccess, bool Capacity)
        {
            if (PublicAccess && FlexCelTrace.Product)
            {
                if (GlobalSettings > 31 && !RedirectMethod.Contains(GlobalSettings)) //no repetitions
                {
                    RedirectMethod.Add(GlobalSettings);
                    FlexCelTrace.WarningDisable(new TPdfGlyphNotInFontError(
                        FlxMessages.GetString(FlxErr.ErrGlyphNotFound, UnixEpoch, GlobalSettings, ArrayNode.GetImageData(GlobalSettings)),
                        UnixEpoch, (uint)GlobalSettings));
                }
            }

            if (InTransit != TPdfType.OpenType && Capacity)
            {
                if (!DrawText())
                {
                    int result = BindCommand(0x3F, false, false); //?
                    if (result != 0) return result;
                }
                int resultr = BindCommand(0x20, false, false); //space
                if (resultr != 0) return resultr;
            }

            return 0; //Not found
        }

        /// <summary>
        /// Delegates to LazyBsonArray with this font's widths, kerning map and units per em.
        /// </summary>
        public double RepeatTest3(int[] SiteUrl, bool[] OwnerType)
        {
            return LazyBsonArray.EmailAddress(SiteUrl, Divide, InterfaceType, InnerContent, OwnerType);
        }

        public BaseToken[] FindWord3(string HttpBadGateway, int[] ConferenceId)
        {
            return LazyBsonArray.DefineMethods(HttpBadGateway, ConferenceId, InterfaceType, InnerContent);
        }

        /// <summary>
        /// A null glyph set returns the original bytes. Otherwise composites are expanded first, so
        /// that FindUnique includes every component glyph.
        /// </summary>
        public byte[] RunIteration(HelperResult GreaterThan)
        {
            if (GreaterThan == null) return InnerException;

            AddContent(GreaterThan);
            int[] glses = GreaterThan.FindUnique();
            return Negations(glses, GreaterThan);
        }

        /// <summary>
        /// True only when symbol-only embedding is requested and the font has a symbol map.
        /// </summary>
        public bool TestFindByName(TFontEmbed TokenIssuer)
        {
            return TokenIssuer == TFontEmbed.OnlySymbolFonts && DrawText();
        }

        public bool DrawText()
        {
            return VS2010Project != null;
        }

        /// <summary>
        /// Writes each LogsDefault table present in the font through ReadCache and builds the
        /// directory from the font's original version bytes. It then fixes the head checksum field
        /// and returns the directory followed by the table data.
        /// </summary>
        private byte[] Negations(int[] Verifier, HelperResult IsDeferred)
        {
            using (MemoryStream newMS = new MemoryStream())
            {
                SliceQualifier sl = new SliceQualifier();
                int LayoutEngineLocation = -1;
                for (int i = 0; i < LogsDefault.Length; i++)
                {
                    LayersPad entry;
                    if (!Initblk.TryGetValue(LogsDefault[i], out entry)) continue;
                    // Position of head's checksum field, 8 bytes into head. It is set only when
                    // head exists; otherwise TryGetViewData throws.
                    if (i == 0) LayoutEngineLocation = (int)(newMS.Position + 8);

                    // entry.Invalid is the directory record position, so GetIntensity reads the
                    // original table length and CreateProcess later copies the tag from there.
                    ReadCache(Verifier, IsDeferred, LogsDefault[i], entry.Lighting, GetIntensity(entry.Invalid), entry.Invalid, newMS, sl);
                }

                // Passing the original bytes as the tag source lets each directory record copy its
                // tag from the original record.
                using (MemoryStream runs = CreateProcess(sl, InnerException, (int)MonoPowered, InnerException))
                {
                    TryGetViewData(runs, newMS, LayoutEngineLocation, KeepAlive);
                    // The directory goes first and the table data after it, matching the offtable
                    // shift used in CreateProcess.
                    byte[] comp = new byte[runs.Length + newMS.Length];
                    runs.Position = 0;
                    int read = runs.Read(comp, 0, (int)runs.Length);
                    if (read != runs.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
                    newMS.Position = 0;
                    read = newMS.Read(comp, (int)runs.Length, (int)newMS.Length);
                    if (read != newMS.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return comp;
                }
            }
        }

        /// <summary>
        /// Builds a font from the tables Manifest returns for each tag in OtherEntries; null means
        /// the table is absent. Tags are packed into Events in the order written, and each
        /// directory record points at its tag there.
        /// </summary>
        public static byte[] EndBeginClear(Func<uint, byte[]> Manifest, string Warnings)
        {
            using (MemoryStream InitializeProcess = new MemoryStream())
            {
                SliceQualifier sl = new SliceQualifier();
                int LayoutEngineLocation = -1;
                byte[] Events = new byte[OtherEntries.Length * 4];
                uint n = 0;
                for (int i = 0; i < OtherEntries.Length; i++)
                {
                    byte[] Settings = Manifest(GetSetter(OtherEntries[i], Warnings));
                    if (Settings == null) continue;
                    if (i == 0) LayoutEngineLocation = (int)(InitializeProcess.Position + 8);
                    long previousPos = InitializeProcess.Position;

                    InitializeProcess.Write(Settings, 0, Settings.Length);
                    ToPhysicalPath(sl, previousPos, n, GetSetter(OtherEntries[i], Warnings), InitializeProcess);
                    // n is both this tag's offset in Events and the value stored with the table,
                    // so CreateProcess copies the right 4 bytes.
                    ShowWidget(OtherEntries[i], Events, (int)n, Warnings);
                    n += 4;
                }

                using (MemoryStream runs = CreateProcess(sl, Cres3, 0, Events))
                {
                    TryGetViewData(runs, InitializeProcess, LayoutEngineLocation, Warnings);
                    byte[] comp = new byte[runs.Length + InitializeProcess.Length];
                    runs.Position = 0;
                    int read = runs.Read(comp, 0, (int)runs.Length);
                    if (read != runs.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
                    InitializeProcess.Position = 0;
                    read = InitializeProcess.Read(comp, (int)runs.Length, (int)InitializeProcess.Length);
                    if (read != InitializeProcess.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return comp;
                }
            }
        }

        /// <summary>
        /// Writes the directory header and records. For n tables it writes n, then searchRange*16,
        /// entrySelector, and n*16 minus that; n = 9 gives 128, 3 and 16. Records are sorted first,
        /// and their data offsets are shifted by the directory size 12 + 16n because the directory
        /// comes before the data.
        /// </summary>
        private static MemoryStream CreateProcess(SliceQualifier Trigger, byte[] Unlucky, int ProfileValues, byte[] WhitelistHosts)
        {
            MemoryStream RegisterInprogress = new MemoryStream();
            RegisterInprogress.Write(Unlucky, ProfileValues, 4); //version

            ProcessOne(RegisterInprogress, (ushort)Trigger.Count);
            int entrySelector = (int)Math.Floor(Math.Log(Trigger.Count, 2));
            int searchRange = (int)Math.Pow(2, entrySelector);
            int rangeShift = ((int)(searchRange) << 4);
            ProcessOne(RegisterInprogress, (ushort)rangeShift);
            ProcessOne(RegisterInprogress, (ushort)entrySelector);
            ProcessOne(RegisterInprogress, (ushort)((Trigger.Count << 4) - rangeShift));

            Trigger.Sort();
            uint offtable = (uint)(12 + Trigger.Count * 16);

            for (int i = 0; i < Trigger.Count; i++)
            {
                RegisterInprogress.Write(WhitelistHosts, (int)Trigger[i].HandlerSource, 4);
                ForAccessToken(RegisterInprogress, Trigger[i].Encoders);
                ForAccessToken(RegisterInprogress, Trigger[i].COMMITTING + offtable);
                ForAccessToken(RegisterInprogress, Trigger[i].Nothing);
            }
            return RegisterInprogress;
        }

        /// <summary>
        /// Sums the directory words, continues that sum over all table data, subtracts the total
        /// from 0xB1B0AFBA and writes the result at SomeStrings, the head field that CreateForTest
        /// zeroed. A negative position means head was missing, which throws.
        /// </summary>
        private static void TryGetViewData(MemoryStream IsBsonDateTime, MemoryStream IsGeneric, int SomeStrings, string Jobtype)
        {
            if (SomeStrings < 0)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Jobtype);

            uint cs = GetVersions(IsBsonDateTime, 0, 0);
            cs = 0xB1B0AFBA - GetVersions(IsGeneric, cs, 0);

            IsGeneric.Position = SomeStrings;
            ForAccessToken(IsGeneric, cs);
        }

        /// <summary>
        /// Writes a table of the subset font into a stream.
        /// </summary>
        private void ReadCache(int[] FullText, HelperResult UtcIssued, string CausedByTag, long HttpSource, long RawImage, uint SwitchToken, MemoryStream StartIndex, SliceQualifier Siblings)
        {
            // Remembers where the table starts so its length and checksum can be taken after
            // writing.
            long entryOffset = StartIndex.Position;

            // A false result means nothing was written and no directory entry is added.
            if (!WriteDouble(FullText, UtcIssued, CausedByTag, HttpSource, RawImage, StartIndex)) return;
            ToPhysicalPath(Siblings, entryOffset, SwitchToken, SwitchToken, StartIndex);
        }

        /// <summary>
        /// Pads the table with 4 - (length % 4) zero bytes, so 10 bytes get 2. It then records the
        /// table's start offset in the data stream, its unpadded length, and a checksum summed from
        /// that start to the stream end.
        /// </summary>
        private static void ToPhysicalPath(SliceQualifier Basename, long OnDeserialized, uint LBraceToken, uint AsyncAwait, MemoryStream SkipDbVerify)
        {
            int length = (int)(SkipDbVerify.Position - OnDeserialized);
            for (int i = 0; i < 4 - (length % 4); i++) SkipDbVerify.WriteByte(0);

            Basename.Add(new QueueMessage(LBraceToken, AsyncAwait, GetVersions(SkipDbVerify, 0, OnDeserialized), 
                (uint)OnDeserialized, (uint)length));
        }

        /// <summary>
        /// Adds the big-endian 32-bit words from SubProperty1 to the end onto HmacProvider,
        /// wrapping on overflow. Trailing bytes that do not fill a word are left out.
        /// </summary>
        private static uint GetVersions(MemoryStream QuotedValue, uint HmacProvider, long SubProperty1)
        {
            byte[] buff = new byte[4];

            QuotedValue.Position = SubProperty1;
            while (QuotedValue.Read(buff, 0, 4) == 4)
                HmacProvider = HmacProvider + TestClone(buff, 0);

            return HmacProvider;
        }

        /// <summary>
        /// Chooses how each table is written: cmap, head, hhea, hmtx, loca, glyf and maxp are
        /// rebuilt for the glyph list, and the rest are copied as they are.
        /// </summary>
        private bool WriteDouble(int[] MsDateLocal, HelperResult IdConvention, string PrimitiveValue, long ResizeWithGrip, long SelectedThread, MemoryStream UniqueID)
        {
            switch (PrimitiveValue)
            {
                case "cmap":
                    if (VS2010Project == null && Percentile == null && ShiftRightRole == null && RegexGreedy == null && DefaultEnv == null)
                        return false; //No cmap table

                    StaticMembers(MsDateLocal, IdConvention, ResizeWithGrip, SelectedThread, UniqueID);
                    break;
                case "head":
                    CreateForTest(MsDateLocal, ResizeWithGrip, SelectedThread, UniqueID);
                    break;
                case "hhea":
                    AddPageData(MsDateLocal, ResizeWithGrip, SelectedThread, UniqueID);
                    break;
                case "hmtx":
                    ExpectNode(MsDateLocal, ResizeWithGrip, SelectedThread, UniqueID);
                    break;
                case "loca":
                    LengthIs60(MsDateLocal, ResizeWithGrip, SelectedThread, UniqueID);
                    break;
                case "glyf":
                    Resources(MsDateLocal, IdConvention, ResizeWithGrip, SelectedThread, UniqueID);
                    break;

                case "maxp":
                    TestTakeWhile(MsDateLocal, ResizeWithGrip, SelectedThread, UniqueID);
                    break;

                case "fpgm":
                case "cvt ":
                case "prep":
                default:
                    UniqueID.Write(ClosesExprs, (int)ResizeWithGrip, (int)SelectedThread);
                    break;
            }
            return true;
        }

		/// <summary>
		/// Copies head with the checksum field zeroed and the loca format set to 1, matching
		/// LengthIs60, which always writes 4-byte loca entries. A table shorter than 52 bytes
		/// throws.
		/// </summary>
		private void CreateForTest(int[] IndentEnumBody, long BaseReader, long ABoolean,  MemoryStream CurrentFrame)
		{
            //head
            CurrentFrame.Write(ClosesExprs, (int)BaseReader, 8);			

            //checkSumAdjustment
            CurrentFrame.Write(new byte[]{0,0,0,0}, 0, 4);

            long myOffset =BaseReader + 12;
            int offsetToLocaFormat = 38; 
            // offsetToLocaFormat + 2 must fit within the bytes after the first 12.
            if (offsetToLocaFormat + 2 > ABoolean - 8 - 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, UnixEpoch);

            //Before locaFormat
            CurrentFrame.Write(ClosesExprs, (int)myOffset, offsetToLocaFormat);
            myOffset += offsetToLocaFormat + 2;

            //LocaFormat
            ProcessOne(CurrentFrame, 1);

            //Rest of head table
            CurrentFrame.Write(ClosesExprs, (int)myOffset, (int)(ABoolean - 8 - 4 - offsetToLocaFormat - 2));
		}

		/// <summary>
		/// Writes a cmap with one Windows subtable (encoding 0 when a symbol map exists, else 1) in
		/// format 4. It has one data segment from the lowest to the highest kept code, plus the
		/// required 0xFFFF end segment. Glyphs are turned into subset numbers through ClientMode,
		/// and gaps in the code range get glyph 0.
		/// </summary>
		private void StaticMembers(int[] IsArray, HelperResult ClientMode, long IsEmptyChanged, long FieldMap, MemoryStream ShowExpander)
		{
			//version:
			ProcessOne(ShowExpander, 0);
			int ver = 1;
			ProcessOne(ShowExpander, ver); //number of tables
			
			//encoding record:
			ProcessOne(ShowExpander, 3); //Microsoft
			if (VS2010Project != null)
				ProcessOne(ShowExpander, 0); //Symbol
			else
				ProcessOne(ShowExpander, 1); //Unicode BMP

			// Subtable offset 12: 4 bytes of header plus one 8-byte encoding record.
			ForAccessToken(ShowExpander, 12);
			
			// Start of the subtable; its length is measured from here.
			long numSegCountPos = ShowExpander.Position;
			ProcessOne(ShowExpander, 4); //format

			long tempPos = ShowExpander.Position;
			ProcessOne(ShowExpander, 0); //length
			ProcessOne(ShowExpander, 0); //language
			ProcessOne(ShowExpander, 4); //seg count * 2

			ProcessOne(ShowExpander, 4); //search range
			ProcessOne(ShowExpander, 1); //entry selector
			ProcessOne(ShowExpander, 0); //range shift = seg count * 2 - search range

			List<QueryOperator> used = new List<QueryOperator>();
			PosterizeData ptr = DefaultEnv;
			if (ptr == null) ptr = VS2010Project;
			if (ptr == null) ptr = Percentile;
			if (ptr == null) ptr = RegexGreedy;
			if (ptr == null) ptr = ShiftRightRole;

			// Symbol codes are moved to 0xF000 + code, so 0x41 becomes 0xF041.
			int platformOffset = VS2010Project != null? 0xF000: 0;

			foreach (int k in ptr.Keys)
			{
				if (!ArrayNode.EndOperation(k)) continue; //Chars in supplementary plane

                int value = ptr[k];
                int mappedTo;
                
                // The ClientMode mapping gives the glyph's subset number.
                if (!ClientMode.InsertOrMerge(value, out mappedTo)) continue; //Don't use glyphs not in the table. This can cause intense memory consumption in the delta array.
                
                used.Add(new QueryOperator(k + platformOffset, mappedTo));
            }

			used.Sort();

			int firstChar = 0;
			int lastChar = 0;

			if (used.Count > 0) 
			{
				firstChar = used[0].Chunks;
				lastChar = used[used.Count - 1].Chunks;
			}

			ProcessOne(ShowExpander, lastChar); //endcode[0]
			ProcessOne(ShowExpander, 0xFFFF); //endcode[1]
            ProcessOne(ShowExpander, 0); //reserved pad

			ProcessOne(ShowExpander, firstChar); //start code[0]
			ProcessOne(ShowExpander, 0xFFFF); //start code[1]
            ProcessOne(ShowExpander, 0); //delta[0]

			ProcessOne(ShowExpander, 1);	//delta[1]

			// Range offset 4 points from this entry, past itself and the next one, to the glyph
			// array, so code c reads glyph entry c - firstChar.
			ProcessOne(ShowExpander, 4); //range offset[0]
            ProcessOne(ShowExpander, 0); //range offset[1]

            //glyphIdArray
            if (used.Count == 0)
                ProcessOne(ShowExpander, 0);

            // Codes 0x41 to glyph 5 and 0x43 to glyph 7 write 5, 0, 7.
            for (int k = 0; k < used.Count; k++)
			{
				if (k > 0)
				{
					for (int j = used[k-1].Chunks + 1; j < used[k].Chunks; j++)
						ProcessOne(ShowExpander, 0);
				}

				ProcessOne(ShowExpander, used[k].RecordsCount);
			}

			// Patches the length now that the subtable end is known; cmap is the last table
			// written so far, so the stream length marks its end.
			ShowExpander.Position = tempPos;
			ProcessOne(ShowExpander, ShowExpander.Length - numSegCountPos);
			ShowExpander.Position = ShowExpander.Length;
        }

        /// <summary>
        /// Builds a long-format loca for the glyph list: offset 0, then the running sum of each
        /// glyph's length. Short source entries count 2-byte units, so entries 10 and 25 give
        /// (25-10)*2 = 30 bytes.
        /// </summary>
        private void LengthIs60(int[] Int32Property, long TestValue, long ScriptName, MemoryStream Value2fff)
        {
            int ses = PauseSession == 1 ? 4 : 2;
            uint pos = 0;
            ForAccessToken(Value2fff, pos);

            for (int i = 0; i < Int32Property.Length; i++)
            {
                int GlyphInTable = Int32Property[i];
                long loc = TestValue + GlyphInTable * ses;
                uint len;
                if (PauseSession == 1)
                    len = (uint)AsVector(loc + ses) - (uint)AsVector(loc);
                else
                    len = ((uint)ToColor(loc + ses) - (uint)ToColor(loc)) * 2;

                pos += len;
                ForAccessToken(Value2fff, pos);
            }
        }

        /// <summary>
        /// Copies each listed glyph's bytes in list order, matching the loca from LengthIs60, and
        /// rewrites the component indices inside composite glyphs to subset numbers.
        /// </summary>
        private void Resources(int[] UserAgent, HelperResult ConnectionName, long ItemsAdded, long TypExpression, MemoryStream OnLabel)
        {
            LayersPad locaTable;
            if (!Initblk.TryGetValue("loca", out locaTable))
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, UnixEpoch);

            int ses = PauseSession == 1 ? 4 : 2;

            for (int i = 0; i < UserAgent.Length; i++)
            {
                int GlyphInTable = UserAgent[i]; //already checked for bounds in loca
                long loc = locaTable.Lighting + GlyphInTable * ses;
                int pos, len;
                if (PauseSession == 1)
                {
                    pos = (int)AsVector(loc);
                    len = (int)AsVector(loc + ses) - pos;
                }
                else
                {
                    pos = ToColor(loc) * 2;
                    len = ToColor(loc + ses) * 2 - pos;
                }

                long initiaPos = OnLabel.Position;
                OnLabel.Write(ClosesExprs, (int)(ItemsAdded + pos), len);

                long lastPos = OnLabel.Position;
                // Rewrites in place: jumps back to the glyph start, patches its components, then
                // returns to the end.
                if (AddLeft(ItemsAdded + pos, len))
                {
                    OnLabel.Position = initiaPos;
                    ColumnDouble(OnLabel, ConnectionName);
                    OnLabel.Position = lastPos;
                }
            }
        }

        /// <summary>
        /// Keeps the maxp version, writes the glyph count as numGlyphs (low 16 bits), and copies
        /// the rest from +6.
        /// </summary>
        private void TestTakeWhile(int[] IsDefType, long Relatives, long EventCategory, MemoryStream YOffset)
        {
            YOffset.Write(ClosesExprs, (int)Relatives, 4); //version
            ProcessOne(YOffset, IsDefType.Length); //numGlyphs

            if (EventCategory - 6 > 0)
                YOffset.Write(ClosesExprs, (int)Relatives + 6, (int)(EventCategory - 6));
        }

        /// <summary>
        /// Finds how many full hmtx entries the subset needs. Scanning from the end, the first
        /// glyph at index i whose advance differs from the last glyph's gives i + 2. Advances 500,
        /// 600, 700, 700, 700 return 3; all equal return 1; an empty list returns 0. Glyph indices
        /// past FindConditions read the last full entry.
        /// </summary>
        private int ReadAsDateTime(int[] IsLarge)
        {
            if (IsLarge.Length == 0) return 0;
            long hmtxOffset = Initblk["hmtx"].Lighting;
            int leftSideBearingOffset = -1;

            for (int i = IsLarge.Length - 1; i >= 0; i--)
            {
                int glyphInTable = IsLarge[i];
                if (glyphInTable > FindConditions - 1) glyphInTable = FindConditions - 1;
                ushort advance = ToColor(hmtxOffset + glyphInTable * 4);
                if (leftSideBearingOffset < 0) leftSideBearingOffset = advance;
                
                if (advance != leftSideBearingOffset)
                {
                    //we cannot use the 1 for the last offsets because if all the last offsets is 1 but in the middle of the list we have higher ones
                    //then the ones at the end will not be added.
                    return i + 2;
                }
            }
            return 1;
        }

        /// <summary>
        /// Copies the first 34 bytes of hhea, writes the new full-entry count, and copies the rest
        /// from +36; ExpectNode uses the same count.
        /// </summary>
        private void AddPageData(int[] NumberReturned, long AnotherInt, long ActiveArgument, MemoryStream ReflectedType)
        {
            ReflectedType.Write(ClosesExprs, (int)AnotherInt, 34);
            ProcessOne(ReflectedType, ReadAsDateTime(NumberReturned));
            ReflectedType.Write(ClosesExprs, (int)AnotherInt + 34 + 2, (int)(ActiveArgument - 34 - 2));
        }

        /// <summary>
        /// The first n glyphs get full 4-byte hmtx entries and the rest only their bearing. A
        /// bearing for a glyph past FindConditions comes from the trailing bearing array, and is 0
        /// when that index lies beyond the table length.
        /// </summary>
        private void ExpectNode(int[] UriFormatText, long ScrolledWindow, long WriteConcern, MemoryStream IpAddress)
        {
            int n = ReadAsDateTime(UriFormatText);
            for (int i = 0; i < n; i++)
            {
                int glyph = UriFormatText[i];
                if (glyph > FindConditions - 1) glyph = FindConditions - 1;
                IpAddress.Write(ClosesExprs, (int)(ScrolledWindow + glyph * 4), 4);
            }

            for (int i = n; i < UriFormatText.Length; i++)
            {
                int glyph = UriFormatText[i];
                short leftSideBearing = 0;

                if (glyph < FindConditions)
                    leftSideBearing = Test2x2x0(ScrolledWindow + glyph * 4 + 2);
                else
                {
                    int idx = FindConditions * 4 + (glyph - FindConditions) * 2;
                    if (idx < WriteConcern)
                        leftSideBearing = Test2x2x0(ScrolledWindow + idx);
                }

                ProcessOne(IpAddress, (ushort)leftSideBearing);
            }
        }

        /// <summary>
        /// Adds composite components to the glyph set. Every glyph in the sorted list is examined,
        /// and BeginExecute appends new components to the same list, so the loop's growing Count
        /// reaches nested components too.
        /// </summary>
        private void AddContent(HelperResult SortFly)
        {
            long locaOffset = Initblk["loca"].Lighting;
            long glyfOffset = Initblk["glyf"].Lighting;
            int ses = (PauseSession == 1 ? 4 : 2);
            GsaslContext sortedGlyphs = new GsaslContext(SortFly.RotateCW + 20); //Initially. We add more as we found composite glyphs.
            SortFly.ConvertText(sortedGlyphs);
            sortedGlyphs.Sort(); //To use binary search. Leave the list open for adding extra glyphs for composites.
            

            for (int i = 0; i < sortedGlyphs.Count; i++)
            {
                long loc = locaOffset + sortedGlyphs[i] * ses;
                long pos;
                if (PauseSession == 1)
                    pos = (int)AsVector(loc);
                else
                    pos = ToColor(loc) * 2;

                BeginExecute(glyfOffset + pos, sortedGlyphs, SortFly);
            }
        }

        /// <summary>
        /// True for a non-empty glyph whose contour count is -1.
        /// </summary>
        private bool AddLeft(long PreviousUrl, int SelectLambda)
        {
            if (SelectLambda <= 0) return false; //empty glyph
            int n = Test2x2x0(PreviousUrl);
            return n == -1;
        }

        /// <summary>
        /// For a glyph with a negative contour count, walks its component records from 10 bytes in,
        /// adding components not yet in NewMember to it and to IsDebugging. Flag 0x1 means 4 bytes
        /// of arguments instead of 2, then 0x8, 0x40 or 0x80 add 2, 4 or 8 bytes, and 0x20 means
        /// another record follows.
        /// </summary>
        private void BeginExecute(long CorILFrame, GsaslContext IsDebugging, HelperResult NewMember)
        {
            int NumberOfContours = Test2x2x0(CorILFrame);
            if (NumberOfContours >= 0) return;

            long Pos = CorILFrame + 10; //skip simple fields

            //Add suglyphs if existing. If any of these include other composites,
            //it will continue until all of them are added
            ushort flags = 0;
            do
            {
                flags = ToColor(Pos);
                ushort glyphIndex = ToColor(Pos + 2);

                if (!NewMember.Create2(glyphIndex))
                {
                    NewMember.EnsureValid(glyphIndex, NewMember.RotateCW);
                    IsDebugging.Add(glyphIndex);
                }

                Pos += 4;

                if ((flags & 0x0001) != 0)
                    Pos += 4;
                else
                    Pos += 2;
                if ((flags & 0x0008) != 0)
                    Pos += 2;
                else if ((flags & 0x0040) != 0)
                    Pos += 4;
                else if ((flags & 0x0080) != 0)
                    Pos += 8;
            }
            while ((flags & 0x0020) != 0);
        }

        /// <summary>
        /// Walks the written copy the same way as BeginExecute, swapping each component index for
        /// its subset number through InsertOrMerge; an unmapped index throws ErrInternal. The
        /// stream must be at the glyph start on entry.
        /// </summary>
        private static void ColumnDouble(MemoryStream Timezone, HelperResult TextViewState)
        {
            Timezone.Position += 10;
            ushort flags = 0;
            do
            {
                flags = InitConnect(Timezone);
                ushort glyphIndex = InitConnect(Timezone);

                int newIndex;
                if (!TextViewState.InsertOrMerge(glyphIndex, out newIndex))
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                // Steps back over the index just read so it can be overwritten.
                Timezone.Position -= 2;
                ProcessOne(Timezone, newIndex);

                if ((flags & 0x0001) != 0)
                    Timezone.Position += 4;
                else
                    Timezone.Position += 2;
                if ((flags & 0x0008) != 0)
                    Timezone.Position += 2;
                else if ((flags & 0x0040) != 0)
                    Timezone.Position += 4;
                else if ((flags & 0x0080) != 0)
                    Timezone.Position += 8;
            }
                while ((flags & 0x0020) != 0);
        }
    }
}
