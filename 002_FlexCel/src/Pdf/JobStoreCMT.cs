/*
 * Reads a TrueType or OpenType font, or one face of a TrueType collection, from a byte buffer, and
 * builds subset font files from it. Every read is big-endian at an absolute offset into the
 * buffer. A face is loaded by first building its table directory, then reading name and head, then
 * hhea, cmap, post, OS/2 and hmtx, and the values land in fields that the properties expose.
 * Kerning and the GDEF, GSUB and GPOS layout tables are parsed only on demand, by walking the
 * script, feature and lookup lists and handing each lookup subtable to a per-table callback.
 * Subsetting first pulls the components of composite glyphs into the glyph set, then copies or
 * rewrites each table into one stream, prepends a new table directory and patches the head
 * checksum adjustment over the whole result; it depends on the directory, the loca format and the
 * cmap map that loading left behind.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Text;
using System.IO;
namespace FlexCel.Pdf
{
    //http://www.microsoft.com/typography/otspec/cmap.htm
    //http://developer.apple.com/fonts/TTRefMan/RM06/Chap6cmap.html
    //http://e-texteditor.com/blog/2008/true-type-vs-opentype-vs-postscript
    //http://www.microsoft.com/typography/tutorial/step1.htm
    //http://developer.apple.com/fonts/


    //Other useful links:
    //http://codepoints.net/

    internal class JobStoreCMT
    {
        /// <summary>
        /// Font bytes that every reader indexes by absolute offset; it is also the source that
        /// tables are copied from when a subset is written.
        /// </summary>
        private readonly Example RedoStack;
        /// <summary>
        /// Offset of the current face's offset table: 0 for a single font, or the entry read from
        /// the collection's offset array. Every directory read adds to it, and the subset writer
        /// copies the font version from there.
        /// </summary>
        uint NiSource;
        /// <summary>
        /// Table directory of the current face, keyed by four-character tag and rebuilt by
        /// GetLineSpan for each face. Each value is built from the directory entry position and the
        /// table offset; readers use SnFixup as the table offset and DaysOfMonth as the entry
        /// position.
        /// </summary>
        BsonClassMap Intrusive;

        string ActionIds;
        string TheFactory;
        /// <summary>
        /// Every distinct family name (name ID 1) found in any language, used to match a requested
        /// family across the faces of a collection.
        /// </summary>
        string[] Anchor;
        string IMUsed;
        string AutoApproval;
        string RightOperand;
        string TokenManager;
        string Token;

        /// <summary>
        /// Receives the head bounding box (xMin, yMin, xMax, yMax) in font units when RenderZoomIn
        /// runs.
        /// </summary>
        HelloJob LinkTo;
        /// <summary>
        /// Units per em from head; the divisor that turns advance widths into thousandths of an em.
        /// </summary>
        int Replies = 0;
        /// <summary>
        /// post italicAngle, converted from 16.16 fixed point.
        /// </summary>
        double Regions = 0;

        /// <summary>
        /// post underlinePosition and underlineThickness, in font units.
        /// </summary>
        int Field0 = 0;
        int NameField = 0;

        /// <summary>
        /// OS/2 yStrikeoutPosition and yStrikeoutSize; both stay 0 when the font has no OS/2 table.
        /// </summary>
        int MemoizedStats = 0;
        int FullPathName = 0;

        /// <summary>
        /// Ascender, descender and line gap, first taken from hhea and then replaced by the OS/2
        /// typographic values when those have the expected sign.
        /// </summary>
        int OpenDefault = 0;
        int Visuals = 0;
        int TcpPortDescr = 0;

        /// <summary>
        /// OS/2 sCapHeight, read only for OS/2 versions above 1; otherwise it stays 0.
        /// </summary>
        int Aggregates = 0;
        /// <summary>
        /// Accumulated font-descriptor flag bits: 1 fixed pitch, 2 serif, 4 symbolic, 8 script, 32
        /// nonsymbolic, 64 italic, 262144 force bold. GetLineSpan resets it for each face so bits
        /// from earlier faces do not carry over.
        /// </summary>
        int MaxChunksCount = 0;

        /// <summary>
        /// numberOfHMetrics from hhea: the count of full advance/bearing pairs in hmtx. Glyphs past
        /// it share the last advance.
        /// </summary>
        int IfKeywordRole = 0;

        /// <summary>
        /// Advance width of each long metric in hmtx, indexed by glyph ID up to numberOfHMetrics.
        /// </summary>
        int[] PNumbers;

        /// <summary>
        /// Kerning pairs from the kern table; it stays null until ShowMember creates and fills it.
        /// </summary>
        internal DynamicSchema XmlContent;

        /// <summary>
        /// One glyph map per supported cmap subtable kind: ButtonReset for Windows UCS-4 (3,10),
        /// ExternalTcp for Windows Unicode (3,1), TotalCount for Windows Symbol (3,0), ParseError
        /// for Unicode platform 0, FileFlags for Mac Roman (1,0). ConfigureJoin fills at most one
        /// of them, and lookups try them in that same order.
        /// </summary>
        Murmur2Unsafe ParseError;
        Murmur2Unsafe FileFlags;
        Murmur2Unsafe TotalCount;
        Murmur2Unsafe ExternalTcp;
        Murmur2Unsafe ButtonReset;

        /// <summary>
        /// Offset of the second 16-bit word after a 4-byte field, reused wherever a layout record
        /// skips a tag or two words.
        /// </summary>
        const int ByteShift = 4;
        /// <summary>
        /// Size of a script or feature record: a 4-byte tag plus a 2-byte offset.
        /// </summary>
        const int AnchorPoint = 6;
        /// <summary>
        /// Size of numberOfContours at the start of a glyf entry; together with the 8-byte bounding
        /// box it gives the 10-byte glyph header.
        /// </summary>
        const int numberOfContoursLength = 2;

        /// <summary>
        /// Collection-header tag. UrlPolicy and Dirname treat the data as a collection only when
        /// RedoStack.Method2 matches it; in that case they read the face count at offset 8 and the
        /// face offsets from offset 12.
        /// </summary>
        readonly static byte[] Child1 = { 0x74, 0x74, 0x63, 0x66 }; //ttcf

        /// <summary>
        /// With a null name nothing is parsed, which is how IsErrorHandled builds a bare reader.
        /// With a name, Dirname loads the face whose family matches it.
        /// </summary>
        public JobStoreCMT(Example TimeExecution, string CanPage)
        {
            RedoStack = TimeExecution;
            if (CanPage != null)
                Dirname(CanPage);
        }

        public HelloJob IsValidCss
        {
            get { return LinkTo; }
        }

        public string FlipVertical
        {
            get { return ActionIds; }
        }

        public string Dbtype
        {
            get { return TheFactory; }
        }

        public string GridFSSettings
        {
            get { return IMUsed; }
        }

        public string Public
        {
            get { return AutoApproval; }
        }

        /// <summary>
        /// Units per em for this font.
        /// </summary>
        public int IsReuseSlot
        {
            get { return Replies; }
        }

        /// <summary>
        /// True if the font is a CFF Font
        /// </summary>
        public bool DumbName
        {
            get { return Intrusive.ContainsKey("CFF "); }
        }

        /// <summary>
        /// True if the font has TrueType outlines.
        /// </summary>
        public bool OnlyInB
        {
            get { return Intrusive.ContainsKey("glyf"); }
        }

        public string AcceptLanguage
        {
            get { return RightOperand; }
        }

        public string Configurates
        {
            get { return TokenManager; }
        }

        public string ConverterType
        {
            get { return Token; }
        }

        public double LogOnText
        {
            get { return Regions; }
        }

        public int DefaultKey
        {
            get { return Field0; }
        }

        public int SqlServer
        {
            get { return NameField; }
        }

        public int ExtraParsers
        {
            get { return MemoizedStats; }
        }

        public int WriterSettings
        {
            get { return FullPathName; }
        }

        public int IsGroupJoin
        {
            get { return Visuals; }
        }

        public int IsLaunchingNew
        {
            get { return OpenDefault; }
        }

        public int DeliveryDate
        {
            get { return TcpPortDescr; }
        }

        public int IsAssembly
        {
            get { return Aggregates; }
        }

        public int RemovalLength
        {
            get { return MaxChunksCount; }
        }

        /// <summary>
        /// True if the font only allows restricted license embedding.
        /// </summary>
        public bool Structure;

        #region Readers
        /// <summary>
        /// Unsigned 16-bit big-endian read: bytes 0x01 0x2C give 300.
        /// </summary>
        private ushort IsUpperCase(long PageSize)
        {
            return (ushort)((RedoStack[PageSize] << 8) + RedoStack[PageSize + 1]);
        }

        /// <summary>
        /// Signed 16-bit big-endian read: bytes 0xFF 0xFF give -1, and 0x01 0x2C give 300.
        /// </summary>
        private short ToClrType(long Before)
        {
            return (short)((RedoStack[Before] << 8) + RedoStack[Before + 1]);
        }

        /// <summary>
        /// Unsigned 32-bit big-endian read; each byte is widened to uint before shifting so the top
        /// byte cannot turn the sum negative.
        /// </summary>
        private uint PathCulture(long Expiry)
        {
            return ((uint)RedoStack[Expiry] << 24) + ((uint)RedoStack[Expiry + 1] << 16) + ((uint)RedoStack[Expiry + 2] << 8) + RedoStack[Expiry + 3];
        }

        /// <summary>
        /// Same unsigned 32-bit read over a plain array; the checksum code uses it on 4-byte
        /// chunks.
        /// </summary>
        private static uint NotJson(byte[] Typeface, long Remote)
        {
            return ((uint)Typeface[Remote] << 24) + ((uint)Typeface[Remote + 1] << 16) + ((uint)Typeface[Remote + 2] << 8) + Typeface[Remote + 3];
        }

        /// <summary>
        /// Signed 32-bit big-endian read: bytes 0xFF 0xFF 0xFF 0xFE give -2 because the top shift
        /// lands in the sign bit.
        /// </summary>
        private int EvaluateAll(long Assistant)
        {
            return (RedoStack[Assistant] << 24) + (RedoStack[Assistant + 1] << 16) + (RedoStack[Assistant + 2] << 8) + RedoStack[Assistant + 3];
        }

        /// <summary>
        /// 16.16 fixed point: raw 0xFFF48000 is -753664 as an int, and -753664 / 65536 = -11.5.
        /// </summary>
        private double QueryStructure(long PrivateRead)
        {
            return EvaluateAll(PrivateRead) / 65536d;
        }

        /// <summary>
        /// Turns a Windows-platform name record of the given byte length into a string through the
        /// font data's own FindAndRemove routine.
        /// </summary>
        private string JValueEquals(long HttpsRequired, int WholeWords)
        {
            return RedoStack.FindAndRemove(HttpsRequired, WholeWords);
        }

        /// <summary>
        /// Turns a Mac-platform name record into a string, one char per byte with the same numeric
        /// value; TestValue is the absolute start and RequestHeaders is the byte count.
        /// </summary>
        private string ProcessAllFor(long TestValue, int RequestHeaders)
        {
            StringBuilder Result = new StringBuilder(RequestHeaders);
            for (int i = (int)TestValue; i < TestValue + RequestHeaders; i++)
            {
                Result.Append((char)RedoStack[i]);
            }
            return Result.ToString();
        }

        /// <summary>
        /// Writes the low 32 bits big-endian at the stream's current position: 0x12345678 becomes
        /// 12 34 56 78.
        /// </summary>
        private static void DeleteClient(MemoryStream RotateCW, long ThisParameter)
        {
            RotateCW.WriteByte((byte)(ThisParameter >> 24));
            RotateCW.WriteByte((byte)(ThisParameter >> 16));
            RotateCW.WriteByte((byte)(ThisParameter >> 8));
            RotateCW.WriteByte((byte)ThisParameter);
        }

        /// <summary>
        /// Adds HasNext to the 32-bit big-endian value at the current position in place; it steps
        /// back 4 bytes after reading, so the position ends just past the rewritten value.
        /// </summary>
        private static void EnumTypeRefs(MemoryStream Patterns, uint HasNext)
        {
            uint Value = (uint)(Patterns.ReadByte() << 24);
            Value += (uint)(Patterns.ReadByte() << 16);
            Value += (uint)(Patterns.ReadByte() << 8);
            Value += (uint)Patterns.ReadByte();
            Patterns.Position = Patterns.Position - 4;
            DeleteClient(Patterns, Value + HasNext);
        }

        /// <summary>
        /// Writes the low 16 bits big-endian, so 65535 becomes FF FF and higher bits are dropped.
        /// </summary>
        private static void ProcessDefault(MemoryStream CssResponse, long VisibleFlag)
        {
            CssResponse.WriteByte((byte)(VisibleFlag >> 8));
            CssResponse.WriteByte((byte)VisibleFlag);
        }

        /// <summary>
        /// Reads a 16-bit big-endian value and advances the stream by 2.
        /// </summary>
        private static ushort GetLineRange(MemoryStream ScrolledWindow)
        {
            int Hi = ScrolledWindow.ReadByte();
            int Lo = ScrolledWindow.ReadByte();
            return (ushort)((Hi << 8) + Lo);
        }
        #endregion

        #region Load Font
        /// <summary>
        /// Lists the faces of a font or collection. Each entry gets the face's family names and the
        /// flags known at that point; only the directory, name and head tables are read, so the
        /// flags hold just the bold and italic bits from macStyle.
        /// </summary>
        public static TSinglePosFormat2[] IsErrorHandled(Example IsBinary)
        {
            JobStoreCMT Font = new JobStoreCMT(IsBinary, null);
            return Font.UrlPolicy();
        }

        /// <summary>
        /// A single font yields one entry. A collection yields one entry per offset in its header,
        /// each built after TestRemoveAt has reloaded the shared fields for that face, which is why
        /// the entry is created before the next face is read.
        /// </summary>
        private TSinglePosFormat2[] UrlPolicy()
        {
            if (!RedoStack.Method2(Child1))
            {
                TestRemoveAt();
                return new TSinglePosFormat2[] { new TSinglePosFormat2(Anchor, RemovalLength) };
            }

            uint FontCount = PathCulture(8);
            int OffsetPos = 12;
            // The offset array starts at 12 and holds 4 bytes per face, so 3 faces need at least
            // 24 bytes of data; a count that cannot fit is rejected before any face is read.
            if (12L + (long)FontCount * 4 > RedoStack.LongPrimitive)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, TheFactory);
            TSinglePosFormat2[] Result = new TSinglePosFormat2[FontCount];
            for (uint i = 0; i < FontCount; i++)
            {
                NiSource = PathCulture(OffsetPos);
                TestRemoveAt();
                Result[i] = new TSinglePosFormat2(Anchor, RemovalLength);
                OffsetPos += 4;
            }
            return Result;
        }

        /// <summary>
        /// Loads the face whose family name matches, ignoring case. Only the first matching face
        /// gets the full metric and cmap load. If no face matches, the loop ends with the last
        /// face's directory, names and head loaded but SetRefValue never run, so metrics and glyph
        /// maps stay unset.
        /// </summary>
        private void Dirname(string IsTrue)
        {
            if (!RedoStack.Method2(Child1))
            {
                TestRemoveAt();
                SetRefValue();
                return;
            }

            uint FontCount = PathCulture(8);
            int OffsetPos = 12;
            if (12L + (long)FontCount * 4 > RedoStack.LongPrimitive)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, IsTrue);
            for (uint i = 0; i < FontCount; i++)
            {
                NiSource = PathCulture(OffsetPos);
                TestRemoveAt();
                // Every family name in every language counts, not only the English one, so a
                // localized family name can also select the face.
                foreach (string FamilyName in Anchor)
                {
                    if (string.Equals(FamilyName, IsTrue, StringComparison.OrdinalIgnoreCase))
                    {
                        SetRefValue();
                        return;
                    }
                }
                OffsetPos += 4;
            }
        }

        /// <summary>
        /// The offset table holds numTables at +4, and 16-byte directory entries (tag, checksum,
        /// offset, length) start at +12. A tag that appears twice keeps the later entry, because
        /// the indexer overwrites.
        /// </summary>
        private void GetLineSpan()
        {
            MaxChunksCount = 0;
            Intrusive = new BsonClassMap();
            uint EntryPos = NiSource + 12;
            for (int i = 0; i < SqlType(NiSource); i++)
            {
                Intrusive[ScanAssembly(EntryPos)] = new BeforePipeline(EntryPos, CreateGeneric(EntryPos));
                EntryPos += 16;
            }
        }

        /// <summary>
        /// The order matters: hhea must come before hmtx because TryHandleRedo sizes its array from
        /// numberOfHMetrics, and before OS/2 because OS/2 overrides the hhea ascender, descender
        /// and gap. cmap sets symbolic or nonsymbolic before OS/2 can add more bits. hhea, cmap,
        /// post and hmtx are fetched through the indexer without a presence check; only OS/2 is
        /// optional here.
        /// </summary>
        private void SetRefValue()
        {
            IsRegexSegment();
            SetOwnerThread();
            SwitchMode6();
            HasAny();
            TryHandleRedo();
        }

        /// <summary>
        /// Minimum load for a face: directory first, since name and head are found through it.
        /// </summary>
        private void TestRemoveAt()
        {
            GetLineSpan();
            Unnormalize();
            RenderZoomIn();
        }

        /// <summary>
        /// numTables of the offset table at the given position.
        /// </summary>
        private ushort SqlType(uint TileHeight)
        {
            return IsUpperCase(TileHeight + 4);
        }

        /// <summary>
        /// Tag word of the directory entry at the given position.
        /// </summary>
        private uint EqualsNullSafe(uint Protocol)
        {
            return PathCulture(Protocol);
        }

        /// <summary>
        /// Table offset from the directory entry (entry + 8).
        /// </summary>
        private uint CreateGeneric(uint ShowAsPopup)
        {
            return PathCulture(ShowAsPopup + 8);
        }

        /// <summary>
        /// Table length from the directory entry (entry + 12).
        /// </summary>
        private uint HasEvents(uint Deletetrigger)
        {
            return PathCulture(Deletetrigger + 12);
        }

        /// <summary>
        /// Unpacks the tag word into four chars, high byte first: 0x676C7966 gives "glyf".
        /// </summary>
        private string ScanAssembly(uint Rulers)
        {
            uint Tag = EqualsNullSafe(Rulers);
            return ((char)(Tag >> 24 & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture)
                + ((char)(Tag >> 16 & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture)
                + ((char)(Tag >> 8 & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture)
                + ((char)(Tag & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the four tag chars as bytes into the array at Insertions; any tag that is not
        /// exactly four chars raises an invalid-font error naming CacheEnabled.
        /// </summary>
        static void StringLength(string IsNested, byte[] DroppedDups, int Insertions, string CacheEnabled)
        {
            if (IsNested.Length != 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, CacheEnabled);

            for (int j = 0; j < 4; j++)
            {
                DroppedDups[Insertions + j] = (byte)IsNested[j];
            }
        }

        /// <summary>
        /// Packs a four-char tag into a word, first char in the high byte: "head" gives 0x68656164.
        /// The tag must be exactly four chars.
        /// </summary>
        public static uint ParsePrototype(string ByKeyword, string OnceOnly)
        {
            if (ByKeyword.Length != 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, OnceOnly);

            uint tag = 0;
            for (byte j = 0; j < ByKeyword.Length; j++)
                tag |= ((uint)((byte)ByKeyword[j])) << (byte)(24 - (j * 8));

            return tag;
        }

        /// <summary>
        /// The name table has count at +2, the string storage offset at +4 and 12-byte records from
        /// +6 (platform, encoding, language, name ID, length, offset). A string's position is the
        /// table start plus the storage offset plus the record's own offset.
        /// </summary>
        private void Unnormalize()
        {
            long TablePos = Intrusive["name"].SnFixup;
            int Count = IsUpperCase(TablePos + 2);
            int StringOffset = IsUpperCase(TablePos + 4);

            // Reset so that a face loaded after another in a collection does not inherit the
            // previous face's strings.
            ActionIds = string.Empty;
            TheFactory = string.Empty;
            IMUsed = string.Empty;
            AutoApproval = string.Empty;
            RightOperand = string.Empty;
            TokenManager = string.Empty;
            Token = string.Empty;

            bool FoundPsName = false;
            bool FoundFamily = false;
            bool FoundSubfamily = false;
            List<string> FamilyNames = new List<string>();

            long RecordPos = TablePos + 6;
            for (int i = 0; i < Count; i++)
            {
                int NameId = IsUpperCase(RecordPos + 6);
                // Only name IDs 0, 1, 2, 3, 6, 8 and 13 are used; every other record is skipped
                // without being read.
                if (NameId == 6 || NameId == 1 || NameId == 2 || NameId == 3 || NameId == 0 || NameId == 8 || NameId == 13)
                {
                    int PlatformId = IsUpperCase(RecordPos);
                    int EncodingId = IsUpperCase(RecordPos + 2);
                    int LanguageId = IsUpperCase(RecordPos + 4);
                    int Length = IsUpperCase(RecordPos + 8);
                    long StringPos = TablePos + StringOffset + IsUpperCase(RecordPos + 10);

                    // Windows Unicode records set the fields only for language 1033 (US English);
                    // family names in any language still go into the list.
                    if (PlatformId == 3 && EncodingId == 1) //Windows unicode
                    {
                        bool IsEnglish = LanguageId == 1033;
                        switch (NameId)
                        {
                            case 6:
                                if (IsEnglish)
                                {
                                    ActionIds = JValueEquals(StringPos, Length);
                                    FoundPsName = true;
                                }
                                break;
                            case 1:
                                {
                                    string Family = JValueEquals(StringPos, Length);
                                    if (!FamilyNames.Contains(Family))
                                        FamilyNames.Add(Family);
                                    if (IsEnglish)
                                    {
                                        TheFactory = Family;
                                        FoundFamily = true;
                                    }
                                }
                                break;
                            case 2:
                                if (IsEnglish)
                                {
                                    IMUsed = JValueEquals(StringPos, Length);
                                    FoundSubfamily = true;
                                }
                                break;
                            case 3:
                                if (IsEnglish)
                                {
                                    AutoApproval = JValueEquals(StringPos, Length);
                                    FoundFamily = true;
                                }
                                break;
                            case 0:
                                if (IsEnglish)
                                    RightOperand = JValueEquals(StringPos, Length);
                                break;
                            case 8:
                                if (IsEnglish)
                                    TokenManager = JValueEquals(StringPos, Length);
                                break;
                            case 13:
                                if (IsEnglish)
                                    Token = JValueEquals(StringPos, Length);
                                break;
                        }
                    }

                    // Mac Roman records are a fallback. The Found flags are set only by Windows
                    // English records, so a Windows English value wins whichever record comes
                    // first: a later Windows record overwrites, and an earlier one blocks the
                    // later Mac record.
                    if (PlatformId == 1 && EncodingId == 0) //Mac roman
                    {
                        if (LanguageId == 0 && !FoundPsName && NameId == 6)
                        {
                            ActionIds = ProcessAllFor(StringPos, Length);
                        }
                        else if (!FoundFamily && NameId == 1)
                        {
                            string Family = ProcessAllFor(StringPos, Length);
                            if (!FamilyNames.Contains(Family))
                                FamilyNames.Add(Family);
                            if (LanguageId == 0)
                                TheFactory = Family;
                        }

                        if (LanguageId == 0 && !FoundSubfamily && NameId == 2)
                            IMUsed = ProcessAllFor(StringPos, Length);
                        else if (LanguageId == 0 && !FoundSubfamily && NameId == 3)
                            AutoApproval = ProcessAllFor(StringPos, Length);

                        // For name IDs 0, 8 and 13 the Mac value is used only while the field is
                        // still empty; the properties read the same fields.
                        if (NameId == 0 && string.IsNullOrEmpty(AcceptLanguage))
                            RightOperand = ProcessAllFor(StringPos, Length);
                        if (NameId == 8 && string.IsNullOrEmpty(Configurates))
                            TokenManager = ProcessAllFor(StringPos, Length);
                        if (NameId == 13 && string.IsNullOrEmpty(ConverterType))
                            Token = ProcessAllFor(StringPos, Length);
                    }
                }
                RecordPos += 12;
            }

            // Distinct family names in record order, Windows and Mac alike.
            Anchor = FamilyNames.ToArray();
        }

        /// <summary>
        /// head holds unitsPerEm at +18, the bounding box at +36 to +42, macStyle at +44 and
        /// indexToLocFormat at +50.
        /// </summary>
        private void RenderZoomIn()
        {
            long TablePos = Intrusive["head"].SnFixup;
            Replies = IsUpperCase(TablePos + 18);
            LinkTo.GoChain = ToClrType(TablePos + 36);
            LinkTo.MinimaList = ToClrType(TablePos + 38);
            LinkTo.Delete1 = ToClrType(TablePos + 40);
            LinkTo.BackGc = ToClrType(TablePos + 42);

            ushort MacStyle = IsUpperCase(TablePos + 44);
            if ((MacStyle & 1) != 0)
                MaxChunksCount |= 262144; //ForceBold
            if ((MacStyle & 2) != 0)
                MaxChunksCount |= 64; //Italic

            // indexToLocFormat: 1 means loca holds 32-bit offsets; any other value is treated as
            // 16-bit entries that store half the byte offset. The loca, glyf and composite readers
            // all branch on it.
            SelectedPlugin = IsUpperCase(TablePos + 50);
        }

        /// <summary>
        /// hhea holds ascender, descender and lineGap as signed words at +4, +6 and +8, and
        /// numberOfHMetrics at +34.
        /// </summary>
        private void IsRegexSegment()
        {
            long TablePos = Intrusive["hhea"].SnFixup;
            IfKeywordRole = IsUpperCase(TablePos + 34);
            OpenDefault = ToClrType(TablePos + 4);
            Visuals = ToClrType(TablePos + 6);
            TcpPortDescr = ToClrType(TablePos + 8);
        }

        /// <summary>
        /// The cmap encoding records are 8 bytes each from +4 (platform, encoding, 32-bit offset
        /// from the cmap start). When several records of one kind exist, the last one wins.
        /// </summary>
        private void SetOwnerThread()
        {
            long TablePos = Intrusive["cmap"].SnFixup;
            int Count = IsUpperCase(TablePos + 2);
            // -1 marks an absent subtable; later tests require a value above 0, so a subtable at
            // offset 0 also counts as absent.
            long UnicodePos = -1;
            long WinUnicodePos = -1;
            long MacPos = -1;
            long SymbolPos = -1;
            long Ucs4Pos = -1;

            long RecordPos = TablePos + 4;
            for (int i = 0; i < Count; i++)
            {
                ushort PlatformId = IsUpperCase(RecordPos);
                int EncodingId = IsUpperCase(RecordPos + 2);
                if (PlatformId == 3 && EncodingId == 1)
                    WinUnicodePos = PathCulture(RecordPos + 4);
                if (PlatformId == 3 && EncodingId == 10)
                    Ucs4Pos = PathCulture(RecordPos + 4);
                if (PlatformId == 3 && EncodingId == 0)
                    SymbolPos = PathCulture(RecordPos + 4);
                // Platform 0 is taken for any encoding ID.
                if (PlatformId == 0)
                    UnicodePos = PathCulture(RecordPos + 4);
                if (PlatformId == 1 && EncodingId == 0)
                    MacPos = PathCulture(RecordPos + 4);
                RecordPos += 8;
            }

            ConfigureJoin(TablePos, UnicodePos, WinUnicodePos, MacPos, SymbolPos, Ucs4Pos);

            // The symbolic and nonsymbolic bits are exclusive here: a Windows Symbol subtable
            // gives symbolic, anything else gives nonsymbolic.
            if (SymbolPos > 0)
            {
                MaxChunksCount |= 4; //Symbolic
                return;
            }
            MaxChunksCount |= 32; //Nonsymbolic
        }

        /// <summary>
        /// Parses only the most preferred subtable present: UCS-4, then Windows Unicode, then
        /// Symbol, then platform 0, then Mac Roman. Offsets are relative to the cmap table, whose
        /// position is Timezone.
        /// </summary>
        private void ConfigureJoin(long Timezone, long ReferenceCount, long TextForeground, long BaseCodec, long QuotedValue, long Exclude)
        {
            if (Exclude > 0)
            {
                SkipName(ref ButtonReset, Timezone + Exclude, 0xFFFF);
                return;
            }
            if (TextForeground > 0)
            {
                SkipName(ref ExternalTcp, Timezone + TextForeground, 0xFFFF);
                return;
            }
            if (QuotedValue > 0)
            {
                // Symbol fonts are masked with 0xFF, so codes are stored by their low byte: 0xF020
                // and 0x0020 both land on key 0x20.
                SkipName(ref TotalCount, Timezone + QuotedValue, 0xFF);
                return;
            }
            if (ParseError == null && ReferenceCount > 0)
            {
                SkipName(ref ParseError, Timezone + ReferenceCount, 0xFFFF);
                return;
            }
            if (FileFlags == null && BaseCodec > 0)
            {
                SkipName(ref FileFlags, Timezone + BaseCodec, 0xFFFF);
                return;
            }
        }

        /// <summary>
        /// Reads the subtable format from its first word and handles formats 0, 4, 6 and 12. Any
        /// other format leaves the map unassigned, so lookups fall through to the next map in
        /// priority order or to HandleNotFound.
        /// </summary>
        private void SkipName(ref Murmur2Unsafe NullableDouble, long IsPrimitive, int TotalSize)
        {
            int Format = ToClrType(IsPrimitive);
            switch (Format)
            {
                case 0:
                    InsertItemAt(ref NullableDouble, IsPrimitive);
                    return;
                case 4:
                    Destructor(ref NullableDouble, IsPrimitive, TotalSize);
                    return;
                case 6:
                    GetGuid(ref NullableDouble, IsPrimitive);
                    return;
                case 12:
                    EndWritePages(ref NullableDouble, IsPrimitive);
                    return;
            }
        }

        /// <summary>
        /// Format 0 is a 256-byte array of glyph IDs after a 6-byte header. Codes mapping to glyph
        /// 0 are stored too.
        /// </summary>
        private void InsertItemAt(ref Murmur2Unsafe BTreeMatches, long UserAgent)
        {
            BTreeMatches = new Murmur2Unsafe(256);
            for (int i = 0; i < 256; i++)
            {
                BTreeMatches[i] = RedoStack[UserAgent + 6 + i];
            }
        }

        /// <summary>
        /// Format 4 keeps parallel arrays after segCountX2 at +6: endCode at +14, a reserved pad,
        /// startCode at +16+segCountX2, idDelta one array later and idRangeOffset one more later.
        /// Codes whose result is glyph 0 are not stored, so they count as unmapped.
        /// </summary>
        private void Destructor(ref Murmur2Unsafe ReadCallCount, long MaxJsonLength, int FaultedMessage)
        {
            ReadCallCount = new Murmur2Unsafe(0);
            int SegCountX2 = IsUpperCase(MaxJsonLength + 6);
            for (int seg = 0; seg < SegCountX2; seg += 2)
            {
                int EndCode = IsUpperCase(MaxJsonLength + 14 + seg);
                int StartCode = IsUpperCase(MaxJsonLength + SegCountX2 + 16 + seg);
                // Absolute position of this segment's idRangeOffset word; a nonzero idRangeOffset
                // is measured from this word's own address.
                int RangeOffsetPos = (int)MaxJsonLength + SegCountX2 + SegCountX2 + SegCountX2 + 16 + seg;
                int IdRangeOffset = IsUpperCase(RangeOffsetPos);
                int IdDelta = ToClrType(MaxJsonLength + SegCountX2 + SegCountX2 + 16 + seg);

                if (IdRangeOffset != 0)
                {
                    for (int ch = StartCode; ch <= EndCode; ch++)
                    {
                        // Glyph address = idRangeOffset + 2 × (code − startCode) + address of the
                        // idRangeOffset word: with an offset of 4 and code = startCode, the glyph
                        // ID is read 4 bytes past that word.
                        int GlyphPos = IdRangeOffset + (ch - StartCode) * 2 + RangeOffsetPos;
                        // A glyph address beyond the data is read as glyph 0, which skips the code
                        // instead of reading out of range.
                        int Glyph = GlyphPos < RedoStack.LongPrimitive ? IsUpperCase(GlyphPos) : 0;
                        if (Glyph > 0)
                        {
                            // idDelta is added modulo 65536 in both branches: code 0x41 with
                            // idDelta -29 gives glyph 36, and the usual final segment 0xFFFF with
                            // idDelta 1 wraps to 0 and is left out.
                            int NewGlyph = (Glyph + IdDelta) & 0xFFFF;
                            if (NewGlyph > 0)
                                ReadCallCount[ch & FaultedMessage] = NewGlyph;
                        }
                    }
                }
                else
                {
                    for (int ch = StartCode; ch <= EndCode; ch++)
                    {
                        int NewGlyph = (ch + IdDelta) & 0xFFFF;
                        if (NewGlyph > 0)
                            ReadCallCount[ch & FaultedMessage] = NewGlyph;
                    }
                }
            }
        }

        /// <summary>
        /// Format 6 is a dense array: firstCode at +6, entryCount at +8 and glyph IDs from +10.
        /// With firstCode 32 and 3 entries the keys are 32, 33 and 34, and glyph 0 entries are
        /// stored as well.
        /// </summary>
        private void GetGuid(ref Murmur2Unsafe GridFileInfo, long ExtentCount)
        {
            int FirstCode = IsUpperCase(ExtentCount + 6);
            int EntryCount = IsUpperCase(ExtentCount + 8);
            GridFileInfo = new Murmur2Unsafe(EntryCount);
            for (int i = 0; i < EntryCount; i++)
            {
                GridFileInfo[FirstCode + i] = IsUpperCase(ExtentCount + 10 + i * 2);
            }
        }

        /// <summary>
        /// Format 12 has numGroups at +12 and 12-byte groups from +16 (startCharCode, endCharCode,
        /// startGlyphID). Each code in a group maps to startGlyphID + (code − startCharCode).
        /// </summary>
        private void EndWritePages(ref Murmur2Unsafe MainToolBar, long Renderers)
        {
            MainToolBar = new Murmur2Unsafe(0);
            uint GroupCount = PathCulture(Renderers + 12);
            if (GroupCount == 0)
                return;

            // Rejects a group count whose records would run past the data before any group is
            // read.
            if (Renderers + 16 + 12L * GroupCount > RedoStack.LongPrimitive)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, TheFactory);

            const int MaxCodePoint = 0x10FFFF;
            int NextChar = 0;
            for (uint i = 0; i < GroupCount; i++)
            {
                long GroupPos = Renderers + 16 + 12 * i;
                int StartChar = EvaluateAll(GroupPos);
                int EndChar = EvaluateAll(GroupPos + 4);
                int StartGlyph = EvaluateAll(GroupPos + 8);
                // Codes are clamped to the Unicode maximum, so a group ending above it stops at
                // 0x10FFFF.
                if (EndChar > MaxCodePoint)
                    EndChar = MaxCodePoint;
                // Starting at NextChar keeps the first mapping when groups overlap: after a group
                // covering 0x41–0x5A, a group covering 0x50–0x60 fills only 0x5B–0x60.
                for (int ch = Math.Max(StartChar, NextChar); ch <= EndChar; ch++)
                {
                    MainToolBar[ch] = StartGlyph + ch - StartChar;
                }
                if (EndChar >= NextChar)
                    NextChar = EndChar + 1;
            }
        }

        /// <summary>
        /// post holds italicAngle as 16.16 at +4, underlinePosition at +8, underlineThickness at
        /// +10 and isFixedPitch as a 32-bit word at +12.
        /// </summary>
        private void SwitchMode6()
        {
            long TablePos = Intrusive["post"].SnFixup;
            Regions = QueryStructure(TablePos + 4);
            Field0 = ToClrType(TablePos + 8);
            NameField = ToClrType(TablePos + 10);
            uint IsFixedPitch = PathCulture(TablePos + 12);
            // Any nonzero isFixedPitch with bit 0 set adds flag value 1; other set bits are
            // dropped by the mask.
            MaxChunksCount |= (byte)(IsFixedPitch & 1); //FixedPitch
        }

        /// <summary>
        /// OS/2 is optional, so the strikeout, cap height and embedding values keep their defaults
        /// without it. fsType is at +8, strikeout size and position at +26 and +28, and
        /// sFamilyClass at +30.
        /// </summary>
        private void HasAny()
        {
            BeforePipeline Table_DirectoryEntry;
            if (!Intrusive.TryGetValue("OS/2", out Table_DirectoryEntry))
                return;

            long TablePos = Table_DirectoryEntry.SnFixup;
            ushort Version = IsUpperCase(TablePos);
            int FsType = IsUpperCase(TablePos + 8);
            // True only when fsType is exactly 2; any other value, including 2 combined with other
            // bits, leaves it false.
            Structure = FsType == 2;
            FullPathName = ToClrType(TablePos + 26);
            MemoizedStats = ToClrType(TablePos + 28);

            // The high byte of sFamilyClass is the class: 1–7 add the serif bit, 12 adds symbolic
            // and 10 adds script.
            byte FamilyClass = (byte)(ToClrType(TablePos + 30) >> 8);
            if (FamilyClass < 8 && FamilyClass > 0)
                MaxChunksCount |= 2; //Serif
            if (FamilyClass == 12)
                MaxChunksCount |= 4; //Symbolic
            if (FamilyClass == 10)
                MaxChunksCount |= 8; //Script

            // The typographic ascender, descender and line gap at +68, +70 and +72 replace the
            // hhea values only when positive, negative and positive respectively, so zeros in OS/2
            // keep the hhea numbers.
            int TypoAscender = ToClrType(TablePos + 68);
            if (TypoAscender > 0)
                OpenDefault = TypoAscender;

            int TypoDescender = ToClrType(TablePos + 70);
            if (TypoDescender < 0)
                Visuals = TypoDescender;

            int TypoLineGap = ToClrType(TablePos + 72);
            if (TypoLineGap > 0)
                TcpPortDescr = TypoLineGap;

            // sCapHeight exists from OS/2 version 2 onward, so version 0 and 1 tables leave it 0.
            if (Version > 1)
                Aggregates = ToClrType(TablePos + 88);
        }

        /// <summary>
        /// Each hmtx long metric is 4 bytes (advance, then left side bearing); only the advance is
        /// kept, one per numberOfHMetrics entry.
        /// </summary>
        private void TryHandleRedo()
        {
            long Position = Intrusive["hmtx"].SnFixup;
            PNumbers = new int[IfKeywordRole];
            for (int i = 0; i < IfKeywordRole; i++)
            {
                PNumbers[i] = ToClrType(Position);
                Position += 4;
            }
        }

        /// <summary>
        /// Walks the kern subtables after the nTables field at +2. Each header has its length at
        /// +2, the format in the byte at +4 and the coverage bits in the byte at +5; the walk steps
        /// by that length field.
        /// </summary>
        private void SkipWhitespace()
        {
            BeforePipeline Table_DirectoryEntry;
            if (!Intrusive.TryGetValue("kern", out Table_DirectoryEntry))
                return;

            long TablePos = Table_DirectoryEntry.SnFixup;
            int SubtableCount = IsUpperCase(TablePos + 2);
            long SubtablePos = TablePos + 4;
            for (int i = 0; i < SubtableCount; i++)
            {
                byte Format = RedoStack[SubtablePos + 4];
                int Coverage = RedoStack[SubtablePos + 5];
                // Only format 0 subtables with the horizontal bit set and the minimum bit clear
                // are read; cross-stream and other formats are skipped.
                if (Format == 0 && (Coverage & 3) == 1)
                {
                    AddAfterStart(SubtablePos + 6);
                }
                SubtablePos += IsUpperCase(SubtablePos + 2);
            }
        }
        #endregion

        #region Glyph positioning and substitution
        /// <summary>
        /// Each layout table is parsed at most once, guarded by its null check. GDEF comes first so
        /// that the glyph class data exists before the GSUB and GPOS consumers use it.
        /// </summary>
        internal void CreateToolBar()
        {
            if (Tags == null)
                GetConsumer();

            if (PropagateOK == null)
                TestMoveLeft();

            if (Shutdown == null)
                BoolValueConst();
        }


        /// <summary>
        /// Kerning is loaded on the first call; later calls reuse the same pair table.
        /// </summary>
        internal void ShowMember()
        {
            if (XmlContent == null)
            {
                XmlContent = new DynamicSchema();
                SkipWhitespace();
            }
        }

        /// <summary>
        /// True once GSUB parsing has started, even if the font has no GSUB table, because
        /// TestMoveLeft creates the holder before looking for the table.
        /// </summary>
        internal bool AddTypeMembers()
        {
            return PropagateOK != null;
        }

        /// <summary>
        /// Before CreateToolBar has run, the caller's object gets CachedValues instead of
        /// substitution.
        /// </summary>
        internal void HashAssemblies(RestClient DocumentHeight)
        {
            if (PropagateOK == null)
            {
                DocumentHeight.CachedValues();
                return;
            }

            PropagateOK.GetPixelSize(DocumentHeight, Tags);
        }

        /// <summary>
        /// Positioning uses the advance widths and the GDEF data; before GPOS is parsed the
        /// caller's object gets CachedValues instead.
        /// </summary>
        internal void ParseDateIso(RestClient HasFields)
        {
            if (Shutdown == null)
            {
                HasFields.CachedValues();
                return;
            }

            Shutdown.DefineType(HasFields, PNumbers, 0, Tags);
        }

        /// <summary>
        /// A format 0 kern subtable has nPairs first, then an 8-byte header, then 6-byte pairs
        /// (left glyph, right glyph, signed value). A duplicate pair keeps the last value.
        /// </summary>
        private void AddAfterStart(long Downloadurl)
        {
            int ItemsCount = IsUpperCase(Downloadurl);

            long Downloadurl_Past_Header = Downloadurl + 8; //Skip Number of pairs, searchRange, entrySelector and rangeShift

            for (int count = 0; count < ItemsCount; count++)
            {
                XmlContent[PersistentList.BuildAssembly(IsUpperCase(Downloadurl_Past_Header), IsUpperCase(Downloadurl_Past_Header + 2))] = ToClrType(Downloadurl_Past_Header + 4);
                Downloadurl_Past_Header += 6;
            }
        }


        /// <summary>
        /// GDEF data shared with GSUB and GPOS processing.
        /// </summary>
        SparkleGit Tags;
        /// <summary>
        /// Tags is created even when there is no GDEF table, so later calls receive an empty object
        /// rather than null. Only the glyph class definition, whose offset at +4 is relative to the
        /// GDEF start, is read.
        /// </summary>
        private void GetConsumer()
        {
            Tags = new SparkleGit();

            BeforePipeline Table_DirectoryEntry;
            if (!Intrusive.TryGetValue("GDEF", out Table_DirectoryEntry))
                return;

            long Position = Table_DirectoryEntry.SnFixup;

            ushort MajorVersion = IsUpperCase(Position);
            if (MajorVersion != 1)
                return; //currently, only version 1 exists.

            int MinorVersion = IsUpperCase(Position + 2);
            // Only minor versions 0–3 are accepted; anything else leaves Tags empty.
            if (MinorVersion != 0 && MinorVersion != 1 && MinorVersion != 2 && MinorVersion != 3)
                return;


            int GlyphClassDefOffset = IsUpperCase(Position + 4);
            if (GlyphClassDefOffset > 0)
                Tags.Layout = ParseRoot(Position + GlyphClassDefOffset);
        }

        /// <summary>
        /// GSUB data; null until TestMoveLeft runs.
        /// </summary>
        HeadersCache PropagateOK;
        private void TestMoveLeft()
        {
            PropagateOK = new HeadersCache();
            ProcessAccept("GSUB", ConvertChar, PropagateOK);
        }



        /// <summary>
        /// GPOS data; null until BoolValueConst runs.
        /// </summary>
        SystemUsers Shutdown;

        private void BoolValueConst()
        {
            Shutdown = new SystemUsers();
            ProcessAccept("GPOS", Equality, Shutdown);
        }

        /// <summary>
        /// GSUB and GPOS share this header: version at +0 and +2, then offsets to the script list
        /// (+4), feature list (+6) and lookup list (+8), each relative to the table start.
        /// RequestCodec turns each lookup subtable into objects for that table kind.
        /// </summary>
        private void ProcessAccept(string Cookie, Action<long, int, TaggerUtil, ushort> RequestCodec, BinderHelper MaxTimeToLive)
        {
            //For format see https://docs.microsoft.com/en-us/typography/opentype/spec/gpos

            BeforePipeline Table_DirectoryEntry;
            if (!Intrusive.TryGetValue(Cookie, out Table_DirectoryEntry))
                return;

            long Position = Table_DirectoryEntry.SnFixup;

            // A missing table or an unsupported version leaves the holder empty but non-null.
            ushort MajorVersion = IsUpperCase(Position);
            if (MajorVersion != 1)
                return; //currently, only version 1 exists.

            int MinorVersion = IsUpperCase(Position + 2);
            if (MinorVersion != 0 && MinorVersion != 1)
                return; //only version 1.0 and 1.1 are read.

            int ItemsCount = IsUpperCase(Position + 4);
            int RequestHeaders = IsUpperCase(Position + 6);

            int KeyVals = IsUpperCase(Position + 8);

            ProcessMessage(Position + ItemsCount, MaxTimeToLive.FrameReg);
            HandleDescription(Position + RequestHeaders, MaxTimeToLive.CorILFrame);
            OnStart(Position + KeyVals, MaxTimeToLive.MiddleName, RequestCodec);
        }

        /// <summary>
        /// Script list: a count, then 6-byte records (tag, offset from the list start).
        /// </summary>
        private void ProcessMessage(long AfterMap, DynamicTable EndPoint)
        {
            int Declarations = IsUpperCase(AfterMap);
            EndPoint.QueryOnEmit(Declarations);

            for (int c = 0; c < Declarations; c++)
            {
                PrimType(AfterMap, 2 + (c * AnchorPoint), EndPoint[c]);
            }
        }

        /// <summary>
        /// The 4-byte tag is stored as a word; the record's offset word follows it at +4.
        /// </summary>
        private void PrimType(long BackgroundFill, long OAuthVersion, MvxColor FixedValue)
        {
            FixedValue.CtIntersection = PathCulture(BackgroundFill + OAuthVersion);

            ushort Offset = IsUpperCase(BackgroundFill + OAuthVersion + ByteShift);
            RootUrlAt(BackgroundFill + Offset, FixedValue);
        }

        /// <summary>
        /// Reads only the script's default language system: its offset is the first word of the
        /// script table, and 0 means none, in which case nothing more is read.
        /// </summary>
        private void RootUrlAt(long Details, MvxColor IdProperty)
        {
            int FontSubfamilyId = IsUpperCase(Details);
            if (FontSubfamilyId == 0)
                return;

            // LangSys layout: lookupOrder at +0, requiredFeatureIndex at +2, featureIndexCount at
            // +4, indices from +6.
            long Details_Past_Header = Details + FontSubfamilyId;

            IdProperty.JobsByGroup = IsUpperCase(Details_Past_Header + 2);

            ushort NumFeatureTableIndices = IsUpperCase(Details_Past_Header + ByteShift);
            ushort[] FeatureTableIndices = new ushort[NumFeatureTableIndices];
            for (int c = 0; c < NumFeatureTableIndices; c++)
                FeatureTableIndices[c] = IsUpperCase(Details_Past_Header + 6 + (c * 2));

            IdProperty.GetUrls(FeatureTableIndices);
        }



        /// <summary>
        /// Feature list, with the same 6-byte record layout as the script list.
        /// </summary>
        private void HandleDescription(long CreatesType, StatusList FriendlyName)
        {
            int ScriptCount = IsUpperCase(CreatesType);
            FriendlyName.ReadBlob(ScriptCount);
            for (int b = 0; b < ScriptCount; b++)
            {
                GetDatabase(CreatesType, 2 + (b * AnchorPoint), FriendlyName[b]);
            }
        }

        /// <summary>
        /// Stores the feature tag, then follows the 16-bit offset measured from the feature list
        /// start.
        /// </summary>
        private void GetDatabase(long JoinIdentifier, long HasEquals, MethodPattern AllEvents1)
        {
            AllEvents1.FileType = PathCulture(JoinIdentifier + HasEquals);
            ushort Offset = IsUpperCase(JoinIdentifier + HasEquals + ByteShift);
            GetAliasOrName(JoinIdentifier + Offset, AllEvents1);
        }

        /// <summary>
        /// A feature table has featureParams at +0, lookupIndexCount at +2 and lookup list indices
        /// from +4.
        /// </summary>
        private void GetAliasOrName(long AccessorRemove, MethodPattern DebugModule)
        {
            ushort LangSysTagCount = IsUpperCase(AccessorRemove + 2);
            ushort[] LangSysTags = new ushort[LangSysTagCount];
            {
                for (int c = 0; c < LangSysTagCount; c++)
                    LangSysTags[c] = IsUpperCase(AccessorRemove + 4 + (c * 2));
            }
            DebugModule.FromCategory(LangSysTags);
        }

        /// <summary>
        /// Lookup list: a count, then 16-bit offsets measured from the list start.
        /// </summary>
        private void OnStart(long ConsumerId, BadJob1 HostFactories, Action<long, int, TaggerUtil, ushort> Extension)
        {
            int LookupsCount = IsUpperCase(ConsumerId);
            HostFactories.TestGreenInfo(LookupsCount);

            for (int c = 0; c < LookupsCount; c++)
            {
                int LookupOffset = IsUpperCase(ConsumerId + 2 + (c * 2));
                FindType(ConsumerId + LookupOffset, HostFactories[c], Extension);
            }
        }

        /// <summary>
        /// Lookup table: type at +0, flags at +2, subtable count at +4 and subtable offsets from
        /// +6, relative to the lookup. Every subtable is passed to the callback with its index and
        /// the lookup type.
        /// </summary>
        private void FindType(long Longitude, TaggerUtil BytesSent, Action<long, int, TaggerUtil, ushort> MessageHandler)
        {
            ushort Type = IsUpperCase(Longitude);

            BytesSent.EpochPosition = Type;
            BytesSent.GrfStateBits = IsUpperCase(Longitude + 2);

            int SubtableCount = IsUpperCase(Longitude + ByteShift);
            BytesSent.AddSeats(SubtableCount);

            for (int c = 0; c < SubtableCount; c++)
            {
                ushort LookupOffset = IsUpperCase(Longitude + 6 + (c * 2));
                MessageHandler(Longitude + LookupOffset, c, BytesSent, Type);
            }
        }

        /// <summary>
        /// GSUB lookup types 1–8 dispatch on the lookup type, and the subtable format is its first
        /// word. Type 3 creates nothing, so that subtable slot is left unfilled.
        /// </summary>
        private void ConvertChar(long CommandText, int DefaultVisible, TaggerUtil LazyLoading, ushort IsLcid)
        {
            //https://docs.microsoft.com/en-us/typography/opentype/spec/gsub
            //https://docs.microsoft.com/en-gb/typography/opentype/spec/chapter2

            ushort Format = IsUpperCase(CommandText);
            switch (IsLcid)
            {
                case 1: //Single
                    PopColor(CommandText, DefaultVisible, LazyLoading, Format);
                    break;
                case 2: //Multiple
                    DeserializeId(CommandText, DefaultVisible, LazyLoading);
                    break;
                case 3: //Alternate, not used.
                    break;
                case 4: //Ligature
                    CreateTextView(CommandText, DefaultVisible, LazyLoading);
                    break;
                case 5: //Context
                    IsMatch(CommandText, DefaultVisible, LazyLoading, Format);
                    break;
                case 6: //Chaining context
                    ReadNonFlushed(CommandText, DefaultVisible, LazyLoading, Format);
                    break;
                case 7: //Extension
                    ErrorMsg(CommandText, DefaultVisible, LazyLoading);
                    break;
                case 8: //Reverse chaining single
                    AsWriteAll(CommandText, DefaultVisible, LazyLoading);
                    break;
            }
        }

        /// <summary>
        /// Single substitution: format 1 is a coverage plus one signed delta for all covered
        /// glyphs, and format 2 is a coverage plus a glyph array in coverage order. The object is
        /// attached to the lookup at the subtable index before its fields are read.
        /// </summary>
        private void PopColor(long ResultUrl, int Footer, TaggerUtil Assemblies, ushort HasBeenSeeked)
        {
            switch (HasBeenSeeked)
            {
                case 1:
                    ByteEnum Ret = new ByteEnum();
                    Assemblies.Overflow(Footer, Ret);

                    // Coverage offsets in every subtable reader are relative to the subtable
                    // start.
                    Ret.LogicNot = ClearBit(ResultUrl + IsUpperCase(ResultUrl + 2)); //Coverage
                    Ret.GrowAsNeeded = ToClrType(ResultUrl + ByteShift); //Delta Glyph ID
                    break;
                case 2:
                    TreeSet Ret2 = new TreeSet();
                    Assemblies.Overflow(Footer, Ret2);

                    Ret2.LogicNot = ClearBit(ResultUrl + IsUpperCase(ResultUrl + 2)); //Coverage
                    int Pitch = IsUpperCase(ResultUrl + 4);
                    Ret2.OnEmit(Pitch);
                    for (int c = 0; c < Pitch; c++)
                        Ret2.GetRequest(c, ToClrType(ResultUrl + 6 + (c * 2)));

                    break;
            }
        }

        /// <summary>
        /// Multiple substitution: sequenceCount at +4 and offsets from +6, each pointing at a glyph
        /// count followed by the replacement glyphs.
        /// </summary>
        private void DeserializeId(long OptionValues, int HRefType, TaggerUtil KeyVals)
        {
            QueryMessage Ret = new QueryMessage();
            KeyVals.Overflow(HRefType, Ret);

            Ret.LogicNot = ClearBit(OptionValues + IsUpperCase(OptionValues + 2)); //Coverage
            int Pitch = IsUpperCase(OptionValues + ByteShift);
            Ret.ToJsonString(Pitch);

            for (int c = 0; c < Pitch; c++)
            {
                int Bracket = IsUpperCase(OptionValues + 6 + (c * 2));
                int CacheText = IsUpperCase(OptionValues + Bracket);

                ushort[] IsLegacy = new ushort[CacheText];
                for (int i = 0; i < CacheText; i++)
                    IsLegacy[i] = IsUpperCase(OptionValues + Bracket + 2 + (i * 2));


                Ret.MethodAttr(c, IsLegacy);
            }
        }

        /// <summary>
        /// Ligature substitution: ligatureSetCount at +4 and set offsets from +6; each set lists
        /// ligature offsets relative to the set.
        /// </summary>
        private void CreateTextView(long TagCacheData, int AppliesTo, TaggerUtil HostScreen)
        {
            OrderDtoString Ret = new OrderDtoString();
            HostScreen.Overflow(AppliesTo, Ret);

            Ret.LogicNot = ClearBit(TagCacheData + IsUpperCase(TagCacheData + 2)); //Coverage
            int Pitch = IsUpperCase(TagCacheData + ByteShift);
            Ret.DeleteImpl(Pitch);

            for (int c = 0; c < Pitch; c++)
            {
                int Bracket = IsUpperCase(TagCacheData + 6 + (c * 2));
                int CacheText = IsUpperCase(TagCacheData + Bracket);
                Ret.NamedArgs(c, CacheText);

                for (int i = 0; i < CacheText; i++)
                {
                    // The ligature offset is relative to its set, so the set's own offset is added
                    // to get a position from the subtable start.
                    int Group = (int)(IsUpperCase(TagCacheData + Bracket + 2 + (i * 2)) + Bracket);
                    ushort MangledArgs = IsUpperCase(TagCacheData + Group); //Ligature GlyphID
                    int HostCode = IsUpperCase(TagCacheData + Group + 2);
                    // The component array has count − 1 entries, since the first component is the
                    // covered glyph itself.
                    ushort[] MethodCacheKey = new ushort[(HostCode - 1)]; //Component count
                    for (int j = 0; j < HostCode - 1; j++)
                        MethodCacheKey[j] = IsUpperCase(TagCacheData + Group + 4 + (j * 2));

                    Ret.ModulusTest(c, i, MethodCacheKey, MangledArgs);
                }
            }
        }

        /// <summary>
        /// Contextual formats: 1 matches glyph sequences, 2 matches class sequences through a class
        /// definition, 3 matches per-position coverages.
        /// </summary>
        private void IsMatch(long NullableGuid, int ElementNames, TaggerUtil IsLast, ushort KindName)
        {
            switch (KindName)
            {
                case 1:
                    Forward1(NullableGuid, ElementNames, IsLast, false);
                    break;
                case 2:
                    Forward1(NullableGuid, ElementNames, IsLast, true);
                    break;
                case 3:
                    CommonMethods(NullableGuid, ElementNames, IsLast);
                    break;
            }
        }

        /// <summary>
        /// Formats 1 and 2 share the rule-set walk. Format 2 adds a class definition offset at +4,
        /// which moves the set count from +4 to +6.
        /// </summary>
        private void Forward1(long IsAvailable, int UseDBLocks, TaggerUtil InputProperty, bool EraseSelection)
        {
            int Declarations = ByteShift;
            MsfDirectory Ret = new MsfDirectory(EraseSelection);
            InputProperty.Overflow(UseDBLocks, Ret);

            Ret.LogicNot = ClearBit(IsAvailable + IsUpperCase(IsAvailable + 2)); //Coverage

            if (EraseSelection)
            {
                Ret.SetShowCmd(ParseRoot(IsAvailable + IsUpperCase(IsAvailable + 4)));
                Declarations = 2 + ByteShift;
            }

            int Implicitness = IsUpperCase(IsAvailable + Declarations);
            Ret.GetCommitPoint(Implicitness); //Set Count
            for (int c = 0; c < Implicitness; c++)
            {
                int GetLevel = IsUpperCase(IsAvailable + Declarations + 2 + (c * 2));

                // A set offset of 0 means no rules start with that glyph or class; the slot stays
                // empty.
                if (GetLevel != 0)
                {
                    int Infer = IsUpperCase(IsAvailable + GetLevel);
                    Ret.PerformEnter(c, Infer);
                    for (int j = 0; j < Infer; j++)
                    {
                        // Rule offsets are relative to their rule set, so adding the set offset
                        // gives a position from the subtable start.
                        int GetQuickUrl = (int)(IsUpperCase(IsAvailable + GetLevel + 2 + (j * 2)) + GetLevel);

                        long IsheLoves = IsAvailable + GetQuickUrl;
                        ushort GlyphCount = IsUpperCase(IsheLoves);
                        // Rule layout: glyphCount, seqLookupCount, glyphCount − 1 input values,
                        // then 4-byte lookup records (sequence index, lookup list index).
                        int LookupCount = IsUpperCase(IsheLoves + 2);

                        ushort[] ToBeNull = new ushort[(GlyphCount - 1)];
                        for (int i = 0; i < GlyphCount - 1; i++)
                            ToBeNull[i] = IsUpperCase(IsheLoves + 4 + (i * 2));

                        long TetGender = IsheLoves + 4 + ((GlyphCount - 1) * 2);
                        VBDemo[] Sc1 = new VBDemo[LookupCount];
                        for (int i = 0; i < LookupCount; i++)
                        {
                            Sc1[i].UncheckedFunc = IsUpperCase(TetGender + (i * 4));
                            Sc1[i].TagKey = IsUpperCase(TetGender + (i * 4) + 2);
                        }
                        Ret.EmptyBlob(c, j, null, ToBeNull, null, Sc1);
                    }
                }
            }
        }

        /// <summary>
        /// Format 3 has glyphCount at +2, seqLookupCount at +4 and glyphCount coverage offsets from
        /// +6. With glyphCount 2 the lookup records start at +10.
        /// </summary>
        private void CommonMethods(long InStandbyMode, int NuSpec, TaggerUtil AllTargets)
        {
            EFCollections Ret = new EFCollections();
            AllTargets.Overflow(NuSpec, Ret);

            int GetCoverageCount = IsUpperCase(InStandbyMode + 2);
            Ret.ItemStar3(GetCoverageCount);
            for (int c = 0; c < GetCoverageCount; c++)
            {
                long CoverageOffset = IsUpperCase(InStandbyMode + 6 + (c * 2));
                Ret.ParsePath(c, ClearBit(InStandbyMode + CoverageOffset));
            }

            long Longitude1 = InStandbyMode + 6 + (GetCoverageCount * 2);
            int TransitionIndex = IsUpperCase(InStandbyMode + ByteShift);

            Ret.SetWindowPos(TransitionIndex);

            ParseTestCase(Ret.RunInference, Longitude1, TransitionIndex);
        }

        /// <summary>
        /// Chaining contextual formats, shared by GSUB type 6 and GPOS type 8.
        /// </summary>
        private void ReadNonFlushed(long IsAtLineBegin, int ControlPoints, TaggerUtil Connection, ushort OldPassword)
        {
            //https://learn.microsoft.com/en-us/typography/opentype/spec/gsub#examples

            switch (OldPassword)
            {
                case 1:
                    ToAction(IsAtLineBegin, ControlPoints, Connection, false);
                    break;
                case 2:
                    ToAction(IsAtLineBegin, ControlPoints, Connection, true);
                    break;
                case 3:
                    IsElseIf(IsAtLineBegin, ControlPoints, Connection);
                    break;
            }
        }

        /// <summary>
        /// Format 2 reads three class definitions (backtrack at +4, input at +6, lookahead at +8),
        /// which moves the set count to +10; format 1 has it at +4.
        /// </summary>
        private void ToAction(long RealMethodName, int LoadPalette, TaggerUtil OperationType, bool Protection)
        {
            int ConstructorName = ByteShift;
            MsfDirectory Ret = new MsfDirectory(Protection);
            OperationType.Overflow(LoadPalette, Ret);

            Ret.LogicNot = ClearBit(RealMethodName + IsUpperCase(RealMethodName + 2)); //Coverage
            if (Protection)
            {
                Ret.CsvNonAgnostic(ParseRoot(RealMethodName + IsUpperCase(RealMethodName + ByteShift)));
                Ret.SetShowCmd(ParseRoot(RealMethodName + IsUpperCase(RealMethodName + 6)));
                Ret.CreatePointer(ParseRoot(RealMethodName + IsUpperCase(RealMethodName + 8)));

                ConstructorName = 6 + ByteShift;
            }

            int Implicitness = IsUpperCase(RealMethodName + ConstructorName);
            Ret.GetCommitPoint(Implicitness); //Set Count
            for (int c = 0; c < Implicitness; c++)
            {
                int GetLevel = IsUpperCase(RealMethodName + ConstructorName + 2 + (c * 2));

                if (GetLevel != 0)
                {
                    int Infer = IsUpperCase(RealMethodName + GetLevel);
                    Ret.PerformEnter(c, Infer);
                    for (int j = 0; j < Infer; j++)
                    {
                        // Chain rule layout: backtrack count and glyphs, input count and count − 1
                        // glyphs, lookahead count and glyphs, then lookup records. With 1
                        // backtrack, 2 input, 0 lookahead and 1 lookup, a rule at R has its lookup
                        // record at R+12.
                        int GetQuickUrl = (int)(IsUpperCase(RealMethodName + GetLevel + 2 + (j * 2)) + GetLevel);

                        long IsobvelCollection = RealMethodName + GetQuickUrl;
                        ushort NoOfBtGlyphs = IsUpperCase(IsobvelCollection);
                        ushort[] Backtrack = new ushort[NoOfBtGlyphs];
                        for (int c2 = 0; c2 < NoOfBtGlyphs; c2++)
                            Backtrack[c2] = IsUpperCase(IsobvelCollection + 2 + (c2 * 2));


                        long IsHate6 = IsobvelCollection + 2 + (NoOfBtGlyphs * 2);
                        ushort IngpCount = IsUpperCase(IsHate6);
                        ushort[] Input = new ushort[(IngpCount - 1)];
                        for (int c1 = 0; c1 < IngpCount - 1; c1++)
                            Input[c1] = IsUpperCase(IsHate6 + 2 + (c1 * 2));


                        long InMemberTests = IsHate6 + 2 + ((IngpCount - 1) * 2);
                        ushort RemIngpCount = IsUpperCase(InMemberTests);
                        ushort[] LookaheadCoverage = new ushort[RemIngpCount];
                        for (int c2 = 0; c2 < RemIngpCount; c2++)
                            LookaheadCoverage[c2] = IsUpperCase(InMemberTests + 2 + (c2 * 2));


                        long IsIsPackAsync = InMemberTests + 2 + (RemIngpCount * 2);
                        const int NAndMod = 4;
                        ushort LookupCount = IsUpperCase(IsIsPackAsync);
                        VBDemo[] LookupRecord = new VBDemo[LookupCount];
                        for (int c2 = 0; c2 < LookupCount; c2++)
                        {
                            LookupRecord[c2].UncheckedFunc = IsUpperCase(IsIsPackAsync + 2 + (c2 * NAndMod));
                            LookupRecord[c2].TagKey = IsUpperCase(IsIsPackAsync + 2 + (c2 * NAndMod) + 2);
                        }
                        Ret.EmptyBlob(c, j, Backtrack, Input, LookaheadCoverage, LookupRecord);
                    }
                }
            }
        }

        /// <summary>
        /// Chaining format 3 lists three coverage arrays in turn (backtrack from +2, input,
        /// lookahead), each a count followed by offsets from the subtable start, and then the
        /// lookup records.
        /// </summary>
        private void IsElseIf(long MemberFinder, int HasYield, TaggerUtil CorValue)
        {
            EFCollections Ret = new EFCollections();
            CorValue.Overflow(HasYield, Ret);

            int GetCoverageCount = IsUpperCase(MemberFinder + 2);
            Ret.FindControl(GetCoverageCount);
            for (int c = 0; c < GetCoverageCount; c++)
            {
                long CoverageOffset = IsUpperCase(MemberFinder + 4 + (c * 2));
                Ret.BitwiseAndTest(c, ClearBit(MemberFinder + CoverageOffset));
            }

            long Longitude1 = MemberFinder + 4 + (GetCoverageCount * 2);
            int NumInput = IsUpperCase(Longitude1);

            Ret.ItemStar3(NumInput);
            for (int c = 0; c < NumInput; c++)
            {
                long CoverageOffset = IsUpperCase(Longitude1 + 2 + (c * 2));
                Ret.ParsePath(c, ClearBit(MemberFinder + CoverageOffset));
            }


            long Longitude3 = Longitude1 + 2 + (NumInput * 2);
            int GINumInput = IsUpperCase(Longitude3);
            Ret.Equality2(GINumInput);
            for (int c = 0; c < GINumInput; c++)
            {
                long CoverageOffset = IsUpperCase(Longitude3 + 2 + (c * 2));
                Ret.OnFocusItem(c, ClearBit(MemberFinder + CoverageOffset));
            }


            // The lookup record count follows the lookahead array, and the records start 2 bytes
            // after it.
            long Longitude2 = Longitude3 + 2 + (GINumInput * 2);
            int TransitionIndex = IsUpperCase(Longitude2);

            Ret.SetWindowPos(TransitionIndex);

            ParseTestCase(Ret.RunInference, Longitude2 + 2, TransitionIndex);
        }

        /// <summary>
        /// An extension subtable gives the real lookup type at +2 and a 32-bit offset at +4,
        /// relative to the extension subtable. The lookup's type is replaced by the real one before
        /// the wrapped subtable is parsed.
        /// </summary>
        private void ErrorMsg(long ReportedError, int IsBoundary, TaggerUtil HttpMethods)
        {
            //https://docs.microsoft.com/en-us/typography/opentype/spec/chapter2

            ushort Type = IsUpperCase(ReportedError + 2);
            // An extension that claims to wrap another extension is ignored, which keeps this from
            // recursing.
            if (Type == 7)
                return;

            HttpMethods.EpochPosition = Type;

            long Longitude = PathCulture(ReportedError + 4);
            ConvertChar(ReportedError + Longitude, IsBoundary, HttpMethods, Type);
        }

        /// <summary>
        /// Reverse chaining single substitution: coverage at +2, backtrack coverages from the count
        /// at +4, then lookahead coverages, then the substitute glyphs in coverage order.
        /// </summary>
        private void AsWriteAll(long CurrentLocale, int VarianceToken, TaggerUtil LeftExpression)
        {
            ReaderStrategy Ret = new ReaderStrategy();
            LeftExpression.Overflow(VarianceToken, Ret);

            Ret.LogicNot = ClearBit(CurrentLocale + IsUpperCase(CurrentLocale + 2)); //Coverage
            int BacktrackCount = IsUpperCase(CurrentLocale + 4);
            Ret.CacheMidpoints(BacktrackCount);
            for (int c = 0; c < BacktrackCount; c++)
            {
                long CoverageOffset = IsUpperCase(CurrentLocale + 6 + (c * 2));
                Ret.GetReadLock(c, ClearBit(CurrentLocale + CoverageOffset));
            }

            long LookaheadPos = CurrentLocale + 6 + (BacktrackCount * 2);
            int LookaheadCount = IsUpperCase(LookaheadPos);
            Ret.EndOfWord6(LookaheadCount);
            for (int c = 0; c < LookaheadCount; c++)
            {
                long CoverageOffset = IsUpperCase(LookaheadPos + 2 + (c * 2));
                Ret.GetAtIndex(c, ClearBit(CurrentLocale + CoverageOffset));
            }

            long SubstitutePos = LookaheadPos + 2 + (LookaheadCount * 2);
            int GlyphCount = IsUpperCase(SubstitutePos);
            Ret.GetFakeUser(GlyphCount);
            for (int c = 0; c < GlyphCount; c++)
            {
                Ret.PassesSource(c, IsUpperCase(SubstitutePos + 2 + (c * 2)));
            }
        }

        /// <summary>
        /// Reads ClientPassword 4-byte lookup records (sequence index, lookup list index) from
        /// MasterStatus and hands each to the callback with its index.
        /// </summary>
        private void ParseTestCase(Action<int, VBDemo> IsStaticCall, long MasterStatus, int ClientPassword)
        {
            for (int c = 0; c < ClientPassword; c++)
            {
                VBDemo Lookup = default(VBDemo);
                Lookup.UncheckedFunc = IsUpperCase(MasterStatus + (c * 4));
                Lookup.TagKey = IsUpperCase(MasterStatus + (c * 4) + 2);
                IsStaticCall(c, Lookup);
            }
        }

        /// <summary>
        /// GPOS lookup types 1–9. Types 7 and 8 reuse the GSUB contextual readers because their
        /// subtable layouts are the same.
        /// </summary>
        private void Equality(long TraceLevel, int CreationDate, TaggerUtil Typename, ushort Friction)
        {
            //https://docs.microsoft.com/en-us/typography/opentype/spec/gpos

            ushort Format = IsUpperCase(TraceLevel);
            switch (Friction)
            {
                case 1: //Single adjustment
                    TraceDataTests(TraceLevel, CreationDate, Typename, Format);
                    break;
                case 2: //Pair adjustment
                    GetNumberToken(TraceLevel, CreationDate, Typename, Format);
                    break;
                case 3: //Cursive attachment
                    AggregatePaths(TraceLevel, CreationDate, Typename);
                    break;
                case 4: //Mark to base
                    FloatToString(TraceLevel, CreationDate, Typename, false);
                    break;
                case 5: //Mark to ligature
                    GetEndPoint(TraceLevel, CreationDate, Typename);
                    break;
                case 6: //Mark to mark
                    FloatToString(TraceLevel, CreationDate, Typename, true);
                    break;
                case 7: //Context
                    IsMatch(TraceLevel, CreationDate, Typename, Format);
                    break;
                case 8: //Chaining context
                    ReadNonFlushed(TraceLevel, CreationDate, Typename, Format);
                    break;
                case 9: //Extension
                    AwaitAwait(TraceLevel, CreationDate, Typename);
                    break;
            }
        }

        /// <summary>
        /// Reads a value format word, then the value record that follows it.
        /// </summary>
        private TextResponse IsMultiContent(long CurrentSchema)
        {
            TextResponse Ret = default(TextResponse);
            Ret.ToDate = (Supplier)IsUpperCase(CurrentSchema);
            WpfDoEvents(CurrentSchema + 2, ref Ret);
            return Ret;
        }

        /// <summary>
        /// Each field whose bit is set in the format takes the next 2 bytes, so a field's position
        /// depends on which earlier fields are present: with only the third and fourth fields
        /// present, they are read at offsets 0 and 2. Device-table offsets are not read.
        /// </summary>
        private void WpfDoEvents(long ChunkHeader, ref TextResponse IsSharedKey)
        {
            int Offset = 0;
            if (IsSharedKey.HasChanged)
            {
                IsSharedKey.ResultFoo = ToClrType(ChunkHeader + Offset);
                Offset += 2;
            }
            if (IsSharedKey.NotIgnored)
            {
                IsSharedKey.PendingSend = ToClrType(ChunkHeader + Offset);
                Offset += 2;
            }
            if (IsSharedKey.IndexName)
            {
                IsSharedKey.XmlOpenEndTag = ToClrType(ChunkHeader + Offset);
                Offset += 2;
            }
            if (IsSharedKey.CanSplit)
            {
                IsSharedKey.PriorityField = ToClrType(ChunkHeader + Offset);
                Offset += 2;
            }
        }

        /// <summary>
        /// Reads an anchor table whose offset is measured from IsSslRequired. Offset 0 means no
        /// anchor and returns the CFlagSym.Option value. Anchor format is at +0 and the x and y
        /// coordinates at +2 and +4; the extra word is read for one format only.
        /// </summary>
        private CFlagSym InitClass(long IsSslRequired, ushort ReceivedEvents)
        {
            if (ReceivedEvents == 0)
                return CFlagSym.Option;

            CFlagSym Ret = default(CFlagSym);
            Ret.EventTypes = (CsvLayout)IsUpperCase(IsSslRequired + ReceivedEvents);
            Ret.Reply = ToClrType(IsSslRequired + ReceivedEvents + 2);
            Ret.TypeParameters = ToClrType(IsSslRequired + ReceivedEvents + 4);
            if (Ret.EventTypes == CsvLayout.BeginColumn)
                Ret.StartUpTrace = IsUpperCase(IsSslRequired + ReceivedEvents + 8);

            return Ret;
        }

        /// <summary>
        /// Mark array: a count, then 4-byte records (mark class, anchor offset measured from the
        /// mark array start).
        /// </summary>
        private DbUtil[] CookieCulture(long BuiltInClient)
        {
            ushort MarkCount = IsUpperCase(BuiltInClient);
            long RecordPos = BuiltInClient + 2;
            DbUtil[] Ret = new DbUtil[MarkCount];
            for (int c = 0; c < MarkCount; c++)
            {
                Ret[c].Padlock = IsUpperCase(RecordPos);
                Ret[c].Allocation = InitClass(BuiltInClient, IsUpperCase(RecordPos + 2));
                RecordPos += 4;
            }
            return Ret;
        }

        /// <summary>
        /// Single adjustment formats: 1 applies one value record to every covered glyph, and 2 has
        /// one record per covered glyph.
        /// </summary>
        private void TraceDataTests(long IsNoMangle, int NotLike, TaggerUtil InMemory, ushort Amount)
        {
            switch (Amount)
            {
                case 1:
                    DryRunTypeMap(IsNoMangle, NotLike, InMemory);
                    break;
                case 2:
                    ComputeHashKey(IsNoMangle, NotLike, InMemory);
                    break;
            }
        }

        private void DryRunTypeMap(long Artists, int BehaviorId, TaggerUtil ThreeSection)
        {
            CalendarEvent Ret = new CalendarEvent();
            ThreeSection.Overflow(BehaviorId, Ret);
            Ret.LogicNot = ClearBit(Artists + IsUpperCase(Artists + 2)); //Coverage
            Ret.LeftOverBytes = IsMultiContent(Artists + 4);
        }

        /// <summary>
        /// Format 2 records are consecutive from +8, each as long as TextResponse.CheckToken gives
        /// for the shared value format.
        /// </summary>
        private void ComputeHashKey(long IsMetaData, int SegmentCount, TaggerUtil DaysExcluded)
        {
            Filenative Ret = new Filenative();
            DaysExcluded.Overflow(SegmentCount, Ret);
            Ret.LogicNot = ClearBit(IsMetaData + IsUpperCase(IsMetaData + 2)); //Coverage

            Supplier ValueFormat = (Supplier)IsUpperCase(IsMetaData + 4);
            int ValueSize = TextResponse.CheckToken(ValueFormat);
            int ValueCount = IsUpperCase(IsMetaData + 6);
            Ret.IsTableEntity = new TextResponse[ValueCount];
            long ValuePos = IsMetaData + 8;
            for (int c = 0; c < ValueCount; c++)
            {
                Ret.IsTableEntity[c].ToDate = ValueFormat;
                WpfDoEvents(ValuePos, ref Ret.IsTableEntity[c]);
                ValuePos += ValueSize;
            }
        }

        /// <summary>
        /// Pair adjustment formats: 1 lists explicit second glyphs, and 2 works on class pairs.
        /// </summary>
        private void GetNumberToken(long VolumeInfo, int ShowEndOfLine, TaggerUtil AsDouble, ushort LockOwners)
        {
            switch (LockOwners)
            {
                case 1:
                    AddCommand(VolumeInfo, ShowEndOfLine, AsDouble);
                    break;
                case 2:
                    TestVersion(VolumeInfo, ShowEndOfLine, AsDouble);
                    break;
            }
        }

        /// <summary>
        /// Format 1 has both value formats at +4 and +6, pairSetCount at +8 and set offsets from
        /// +10. Each pair record is a second glyph plus both value records, so sizes of 2 and 0
        /// from CheckToken give 4-byte records.
        /// </summary>
        private void AddCommand(long IsExtension, int ConstantValue, TaggerUtil ItemType)
        {
            ScriptPipeline Ret = new ScriptPipeline();
            ItemType.Overflow(ConstantValue, Ret);
            Ret.LogicNot = ClearBit(IsExtension + IsUpperCase(IsExtension + 2)); //Coverage

            Supplier ValueFormat1 = (Supplier)IsUpperCase(IsExtension + 4);
            Supplier ValueFormat2 = (Supplier)IsUpperCase(IsExtension + 6);
            int PairSetCount = IsUpperCase(IsExtension + 8);
            Ret.CreateDataDto(PairSetCount);
            for (int c = 0; c < PairSetCount; c++)
            {
                int PairSetOffset = IsUpperCase(IsExtension + 10 + (c * 2));
                long PairSetPos = IsExtension + PairSetOffset;
                int PairValueCount = IsUpperCase(PairSetPos);
                Ret.GetRuleSet(c, PairValueCount);

                long RecordPos = PairSetPos + 2;
                int Value1Size = TextResponse.CheckToken(ValueFormat1);
                int RecordSize = 2 + Value1Size + TextResponse.CheckToken(ValueFormat2);
                for (int j = 0; j < PairValueCount; j++)
                {
                    Ret.ReturnPressed[c][j].Minute = IsUpperCase(RecordPos);
                    Ret.ReturnPressed[c][j].LastUsedQueue.ToDate = ValueFormat1;
                    Ret.ReturnPressed[c][j].GitPath.ToDate = ValueFormat2;
                    WpfDoEvents(RecordPos + 2, ref Ret.ReturnPressed[c][j].LastUsedQueue);
                    WpfDoEvents(RecordPos + 2 + Value1Size, ref Ret.ReturnPressed[c][j].GitPath);
                    RecordPos += RecordSize;
                }
            }
        }

        /// <summary>
        /// Format 2 has class definitions at +8 and +10, class counts at +12 and +14, and a dense
        /// class1 × class2 matrix of value record pairs from +16 with no glyph field.
        /// </summary>
        private void TestVersion(long IsInReplace, int NodeValue, TaggerUtil ParseUseMaster)
        {
            ScriptPipeline Ret = new ScriptPipeline();
            ParseUseMaster.Overflow(NodeValue, Ret);
            Ret.LogicNot = ClearBit(IsInReplace + IsUpperCase(IsInReplace + 2)); //Coverage

            Supplier ValueFormat1 = (Supplier)IsUpperCase(IsInReplace + 4);
            Supplier ValueFormat2 = (Supplier)IsUpperCase(IsInReplace + 6);
            Ret.Brightness(ParseRoot(IsInReplace + IsUpperCase(IsInReplace + 8)));
            Ret.WriteItems(ParseRoot(IsInReplace + IsUpperCase(IsInReplace + 10)));

            int Class1Count = IsUpperCase(IsInReplace + 12);
            int Class2Count = IsUpperCase(IsInReplace + 14);
            int Value1Size = TextResponse.CheckToken(ValueFormat1);
            int RecordSize = Value1Size + TextResponse.CheckToken(ValueFormat2);
            Ret.CreateDataDto(Class1Count);

            long RecordPos = IsInReplace + 16;
            for (int c = 0; c < Class1Count; c++)
            {
                Ret.GetRuleSet(c, Class2Count);
                for (int j = 0; j < Class2Count; j++)
                {
                    // Class records have no second glyph ID, so the slot is set to 0.
                    Ret.ReturnPressed[c][j].Minute = 0;
                    Ret.ReturnPressed[c][j].LastUsedQueue.ToDate = ValueFormat1;
                    Ret.ReturnPressed[c][j].GitPath.ToDate = ValueFormat2;
                    WpfDoEvents(RecordPos, ref Ret.ReturnPressed[c][j].LastUsedQueue);
                    WpfDoEvents(RecordPos + Value1Size, ref Ret.ReturnPressed[c][j].GitPath);
                    RecordPos += RecordSize;
                }
            }
        }

        /// <summary>
        /// Cursive attachment: entryExitCount at +4, then 4-byte records holding entry and exit
        /// anchor offsets measured from the subtable; a 0 offset gives the no-anchor value.
        /// </summary>
        private void AggregatePaths(long InputItems, int ServicePoint, TaggerUtil VisibilityMask)
        {
            TextCodec Ret = new TextCodec();
            VisibilityMask.Overflow(ServicePoint, Ret);
            Ret.LogicNot = ClearBit(InputItems + IsUpperCase(InputItems + 2)); //Coverage

            int EntryExitCount = IsUpperCase(InputItems + 4);
            Ret.CanBeEqual(EntryExitCount);
            long RecordPos = InputItems + 6;
            for (int c = 0; c < EntryExitCount; c++)
            {
                Ret.ProcessMessage(c, InitClass(InputItems, IsUpperCase(RecordPos)));
                Ret.GenerateClass(c, InitClass(InputItems, IsUpperCase(RecordPos + 2)));
                RecordPos += 4;
            }
        }

        /// <summary>
        /// Mark-to-base and mark-to-mark share a layout: mark coverage at +2, base coverage at +4,
        /// classCount at +6, mark array at +8 and base array at +10. The flag tells the holder
        /// which of the two it is.
        /// </summary>
        private void FloatToString(long CommandTimeout, int PropertyA, TaggerUtil AddinManager, bool Favorited)
        {
            Future Ret = new Future(Favorited);
            AddinManager.Overflow(PropertyA, Ret);
            Ret.CacheControl = ClearBit(CommandTimeout + IsUpperCase(CommandTimeout + 2));
            Ret.OnlyNancy = ClearBit(CommandTimeout + IsUpperCase(CommandTimeout + 4));

            int ClassCount = IsUpperCase(CommandTimeout + 6);
            Ret.RecoverJobs(CookieCulture(CommandTimeout + IsUpperCase(CommandTimeout + 8)));

            // Base records hold classCount anchor offsets each, all measured from the base array
            // start.
            long BaseArrayPos = CommandTimeout + IsUpperCase(CommandTimeout + 10);
            long RecordPos = BaseArrayPos;
            int BaseCount = IsUpperCase(RecordPos);
            RecordPos += 2;
            Ret.TestDivRem(BaseCount);
            for (int c = 0; c < BaseCount; c++)
            {
                Ret.TestQuartz558(c, ClassCount);
                for (int j = 0; j < ClassCount; j++)
                {
                    Ret.IsSameType(c, j, InitClass(BaseArrayPos, IsUpperCase(RecordPos)));
                    RecordPos += 2;
                }
            }
        }

        /// <summary>
        /// Mark-to-ligature: each ligature attach table lists its components, and each component
        /// holds classCount anchor offsets measured from that attach table.
        /// </summary>
        private void GetEndPoint(long IsSecondary, int CurrentKey, TaggerUtil Existing)
        {
            FindsEntity Ret = new FindsEntity();
            Existing.Overflow(CurrentKey, Ret);
            Ret.RightParen = ClearBit(IsSecondary + IsUpperCase(IsSecondary + 2));
            Ret.WriteShort = ClearBit(IsSecondary + IsUpperCase(IsSecondary + 4));

            int ClassCount = IsUpperCase(IsSecondary + 6);
            Ret.LayerPush(CookieCulture(IsSecondary + IsUpperCase(IsSecondary + 8)));

            long LigatureArrayPos = IsSecondary + IsUpperCase(IsSecondary + 10);
            long RecordPos = LigatureArrayPos;
            int LigatureCount = IsUpperCase(RecordPos);
            RecordPos += 2;
            Ret.Switches(LigatureCount);
            for (int c = 0; c < LigatureCount; c++)
            {
                ushort AttachOffset = IsUpperCase(RecordPos);
                RecordPos += 2;

                long AttachPos = LigatureArrayPos + AttachOffset;
                long ComponentPos = AttachPos;
                ushort ComponentCount = IsUpperCase(ComponentPos);
                ComponentPos += 2;
                Ret.ServerStatus(c, ComponentCount);
                for (int j = 0; j < ComponentCount; j++)
                {
                    Ret.GetParser(c, j, ClassCount);
                    for (int k = 0; k < ClassCount; k++)
                    {
                        Ret.DefineEvent(c, j, k, InitClass(AttachPos, IsUpperCase(ComponentPos)));
                        ComponentPos += 2;
                    }
                }
            }
        }

        /// <summary>
        /// GPOS extension: same layout as the GSUB one, and type 9 wrapping type 9 is ignored.
        /// </summary>
        private void AwaitAwait(long ButtonToolTip, int OperatorName, TaggerUtil CommitStamp)
        {
            ushort Type = IsUpperCase(ButtonToolTip + 2);
            if (Type == 9)
                return;

            CommitStamp.EpochPosition = Type;

            long Longitude = PathCulture(ButtonToolTip + 4);
            Equality(ButtonToolTip + Longitude, OperatorName, CommitStamp, Type);
        }

        /// <summary>
        /// Coverage dispatcher: format 1 is a glyph list and format 2 is ranges; any other format
        /// gives null.
        /// </summary>
        private AssignableExpr ClearBit(long TextContent)
        {
            switch (IsUpperCase(TextContent))
            {
                case 1:
                    return GetOSThreadId(TextContent);
                case 2:
                    return GetToolbar(TextContent);
            }

            return null;
        }

        /// <summary>
        /// Coverage format 1: count at +2, glyph IDs from +4, with the coverage index being the
        /// position in the list.
        /// </summary>
        private PlainBrush GetOSThreadId(long Int32Property)
        {
            int GlyphCount = IsUpperCase(Int32Property + 2);
            PlainBrush Ret = new PlainBrush();
            Ret.GetChain(GlyphCount);

            for (int c = 0; c < GlyphCount; c++)
            {
                ushort Previous = IsUpperCase(Int32Property + 4 + (c * 2));
                Ret.JobsPaused(c, Previous);
            }

            return Ret;
        }

        /// <summary>
        /// Coverage format 2: count at +2, then 6-byte ranges (start glyph, end glyph, start
        /// coverage index).
        /// </summary>
        private MvxTraceTrace GetToolbar(long ResolutionUsec)
        {
            int NumberOfRanges = IsUpperCase(ResolutionUsec + 2);
            MvxTraceTrace Ret = new MvxTraceTrace();
            Ret.IsBaseMethod(NumberOfRanges);

            for (int range = 0; range < NumberOfRanges; range++)
            {
                Ret.CallReadValue(range,
                    IsUpperCase(ResolutionUsec + 4 + (range * 6)),
                    IsUpperCase(ResolutionUsec + 4 + (range * 6) + 2),
                    IsUpperCase(ResolutionUsec + 4 + (range * 6) + 4)
                    );
            }

            return Ret;
        }

        /// <summary>
        /// Class definition dispatcher: format 1 is a glyph array and format 2 is ranges; any other
        /// format gives null.
        /// </summary>
        private CaseStatement ParseRoot(long EmitCount)
        {
            switch (IsUpperCase(EmitCount))
            {
                case 1:
                    return FindValueIndex(EmitCount);
                case 2:
                    return IsLeapYear(EmitCount);
            }

            return null;
        }


        /// <summary>
        /// Class definition format 1 has the starting glyph ID at +2, which is kept in
        /// DocumentType, the glyph count at +4 and one class per glyph from +6.
        /// </summary>
        private CaseStatement FindValueIndex(long IdHack)
        {
            ushort CoverageFormat = IsUpperCase(IdHack + 2);

            int GlyphCount = IsUpperCase(IdHack + ByteShift);
            VBTokenNode Ret = new VBTokenNode();
            Ret.DocumentType = CoverageFormat;
            Ret.ContinueReply(GlyphCount);
            for (int c = 0; c < GlyphCount; c++)
            {
                Ret.ToMongoUrl(c, IsUpperCase(IdHack + 6 + (c * 2)));
            }
            return Ret;
        }

        /// <summary>
        /// Class definition format 2: count at +2, then 6-byte ranges (start glyph, end glyph,
        /// class).
        /// </summary>
        private CaseStatement IsLeapYear(long PaymentId)
        {
            int NumberOfRanges = IsUpperCase(PaymentId + 2);
            ThingOne Ret = new ThingOne();
            Ret.TestOrWithAll(NumberOfRanges);
            for (int range = 0; range < NumberOfRanges; range++)
            {

                Ret.ConvertNodes(range,
                    IsUpperCase(PaymentId + ByteShift + (range * 6)),
                    IsUpperCase(PaymentId + ByteShift + (range * 6) + 2),
                    IsUpperCase(PaymentId + ByteShift + (range * 6) + 4)
                    );
            }

            return Ret;
        }
        #endregion

        /// <summary>
        /// Advance width in thousandths of an em: an advance of 1229 in a 2048-unit font gives 1229
        /// × 1000 / 2048 ≈ 600.1. The advance comes from PersistentList.AddUnwrapper over the
        /// stored widths.
        /// </summary>
        public double ReadBinary(int TypeExpression)
        {
            return PersistentList.AddUnwrapper(TypeExpression, PNumbers) * 1000.0 / IsReuseSlot;
        }

        /// <summary>
        /// Checks the code in the same map, chosen by the same priority, that LoadLayout uses.
        /// </summary>
        public bool StackAlloc(int Suffix)
        {
            if (ButtonReset != null)
                return ButtonReset.ContainsKey(Suffix);
            if (ExternalTcp != null)
                return ExternalTcp.ContainsKey(Suffix);
            if (TotalCount != null)
                return TotalCount.ContainsKey(Suffix);
            if (ParseError != null)
                return ParseError.ContainsKey(Suffix);
            if (FileFlags != null)
                return FileFlags.ContainsKey(Suffix);
            return false;
        }

        /// <summary>
        /// Glyph lookup with the fallback to '?' or space enabled.
        /// </summary>
        public int MoveToRVA(int IsNative, bool RollbackCalled, TPdfType ItemId, HashSet<int> IsEmptyChanged)
        {
            return LoadLayout(IsNative, RollbackCalled, true, ItemId, IsEmptyChanged);
        }

        /// <summary>
        /// Looks the code up in the first non-null cmap map and hands any miss to HandleNotFound.
        /// The returned glyph ID 0 means no glyph.
        /// </summary>
        public int LoadLayout(int TypeDefinition, bool YieldToken, bool IsTraceEnabled, TPdfType PurgeStorage, HashSet<int> IsLarge)
        {
            // With fallback on, code 31 is looked up as a space, with both the missing-glyph
            // report and the fallback turned off.
            if (TypeDefinition == 31 & IsTraceEnabled)
                return LoadLayout(32, false, false, PurgeStorage, IsLarge);

            if (ButtonReset != null)
            {
                return ButtonReset.TryGetValue(TypeDefinition, out int result) ? result : HandleNotFound(TypeDefinition, YieldToken, IsTraceEnabled, PurgeStorage, IsLarge);
            }

            if (ExternalTcp != null)
            {
                return ExternalTcp.TryGetValue(TypeDefinition, out int result) ? result : HandleNotFound(TypeDefinition, YieldToken, IsTraceEnabled, PurgeStorage, IsLarge);
            }

            if (TotalCount != null)
            {
                return TotalCount.TryGetValue(TypeDefinition, out int result) ? result : HandleNotFound(TypeDefinition, YieldToken, IsTraceEnabled, PurgeStorage, IsLarge);
            }

            if (ParseError != null)
            {
                return ParseError.TryGetValue(TypeDefinition, out int result) ? result : HandleNotFound(TypeDefinition, YieldToken, IsTraceEnabled, PurgeStorage, IsLarge);
            }

            if (FileFlags != null)
            {
                return FileFlags.TryGetValue(TypeDefinition, out int result) ? result : HandleNotFound(TypeDefinition, YieldToken, IsTraceEnabled, PurgeStorage, IsLarge);
            }

            return HandleNotFound(TypeDefinition, YieldToken, IsTraceEnabled, PurgeStorage, IsLarge);
        }

        /// <summary>
        /// Reports a missing code once per HashSet when reporting is requested,
        /// FlexCelTrace.MimeType is set and the code is 32 or above. With fallback, it then tries
        /// '?' (not for symbol-cmap fonts) and then a space; the inner calls pass false for both
        /// flags, so they can neither report nor recurse again.
        /// </summary>
        private int HandleNotFound(int ColorInLow, bool MaxMessageSize, bool OperationState, TPdfType DeclaringType, HashSet<int> FormName)
        {
            if (MaxMessageSize && FlexCelTrace.MimeType && ColorInLow >= 32 && FormName.Contains(ColorInLow) == false)
            {
                FormName.Add(ColorInLow);
                FlexCelTrace.TestSkip(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, Dbtype, ColorInLow, NullType.CreateLayer(ColorInLow)), Dbtype, ColorInLow));
            }
            // A default font type or a disabled fallback returns glyph 0 right after the report.
            if (DeclaringType == default(TPdfType) | OperationState == false)
                return 0;

            if (!SimpleEdit2())
            {
                int IfInstruction = LoadLayout(63, false, false, DeclaringType, FormName); //'?'
                if (IfInstruction != 0)
                    return IfInstruction;
            }

            int ReturnValue = LoadLayout(32, false, false, DeclaringType, FormName); //space

            if (ReturnValue != 0)
                return ReturnValue;

            return 0;
        }

        /// <summary>
        /// Loads the kerning pairs first when kerning is requested, then passes the widths, pairs
        /// and unitsPerEm to PersistentList.Cancel1 for the measurement.
        /// </summary>
        public double OnInlineDouble(int[] Localization, bool TabsToSpaces, bool[] MarkerBrush)
        {
            if (TabsToSpaces)
                ShowMember();

            return PersistentList.Cancel1(Localization, TabsToSpaces, PNumbers, XmlContent, IsReuseSlot, MarkerBrush);
        }

        /// <summary>
        /// With no subset, returns the CFF table bytes for CFF fonts or the font data's LogOnType
        /// otherwise. CFF subsets go through ValueSource. TrueType subsets first pull in composite
        /// components, then take the glyph list, so the components are part of the list that drives
        /// every rewritten table.
        /// </summary>
        public SeatUpdated BaseInvocation(OrderConfirmed ReservedSeats)
        {
            if (ReservedSeats == null)
            {
                return DumbName ? TestUtcNow() : RedoStack.LogOnType;
            }

            if (DumbName)
            {
                ValueSource ConstructUpdated = new ValueSource();

                BeforePipeline ConstructContact = Intrusive["CFF "];
                ConstructUpdated.OnRender(RedoStack, ConstructContact.SnFixup);
                return ConstructUpdated.Unless(ReservedSeats);
            }

            WaitForPause(ReservedSeats);
            int[] XapFile = ReservedSeats.FillFromStatic();

            return SetShowDiskLoc(XapFile, ReservedSeats);
        }

        /// <summary>
        /// Copies the CFF table, sizing it from its directory entry's length.
        /// </summary>
        private SeatUpdated TestUtcNow()
        {
            BeforePipeline BasicTypes = Intrusive["CFF "];
            int ItemError = (int)HasEvents(BasicTypes.DaysOfMonth);
            SeatUpdated RemainingParameters = new SeatUpdated(ItemError);
            RedoStack.GetIndexOf(RemainingParameters, (int)BasicTypes.SnFixup);
            return RemainingParameters;
        }

        /// <summary>
        /// True only for the only-symbol-fonts embed mode when the font's cmap is a Windows Symbol
        /// subtable.
        /// </summary>
        public bool FindOrderSeats(TFontEmbed HourlyWage)
        {
            return HourlyWage == TFontEmbed.OnlySymbolFonts && SimpleEdit2();
        }

        /// <summary>
        /// A parsed Windows Symbol subtable is what marks the font as symbolic for glyph lookup and
        /// cmap writing.
        /// </summary>
        public bool SimpleEdit2()
        {
            return TotalCount != null;
        }


        /// <summary>
        /// Writes each table in CmapLength order into a body stream, recording position, length and
        /// checksum for each. It then builds the directory with the version from the face's offset
        /// table and tags copied from the original directory entries, patches the checksum
        /// adjustment, and joins directory and body.
        /// </summary>
        private SeatUpdated SetShowDiskLoc(int[] XapFile, OrderConfirmed TheInt1)
        {
            using (MemoryStream CasingParametersRemainder = new MemoryStream())
            {
                ScanMode DuplicateChks = new ScanMode();
                int Last = -1;
                for (int TableAllocations = 0; TableAllocations < CmapLength.Length; TableAllocations++)
                {
                    BeforePipeline Table_DirectoryEntry;
                    if (Intrusive.TryGetValue(CmapLength[TableAllocations], out Table_DirectoryEntry))
                    {
                        // head is first in the list, so when present it starts at body position 0
                        // and its checksum adjustment sits at 8. Without head, Last stays -1 and
                        // CheckIn raises an invalid-font error.
                        if (TableAllocations == 0)
                            Last = ((int)CasingParametersRemainder.Position) + 8; //Checksum of font position in final file. 4 bytes for version + 4 bytes for tag.

                        CreateDB(XapFile, TheInt1, CmapLength[TableAllocations],
                            Table_DirectoryEntry.SnFixup, HasEvents(Table_DirectoryEntry.DaysOfMonth),
                            Table_DirectoryEntry.DaysOfMonth,
                            CasingParametersRemainder, DuplicateChks);
                    }
                }
                using (MemoryStream Dd1 = OnInlineType(DuplicateChks, RedoStack, (int)NiSource, RedoStack)) //DirEntry + TableHeader
                {
                    CheckIn(Dd1, CasingParametersRemainder, Last, TheFactory);

                    // The result is the directory followed by the body; the body offsets already
                    // account for the directory size.
                    SeatUpdated Ret = new SeatUpdated((int)(Dd1.Length + CasingParametersRemainder.Length));
                    Dd1.Position = 0;
                    Ret.ReadParameter(Dd1, 0, (int)Dd1.Length);
                    CasingParametersRemainder.Position = 0;
                    Ret.ReadParameter(CasingParametersRemainder, (int)Dd1.Length, (int)CasingParametersRemainder.Length);

                    return Ret;
                }
            }
        }


        /// <summary>
        /// Table order for fonts built from supplied tables; head is first so its checksum
        /// adjustment lands at body position 8.
        /// </summary>
        static readonly string[] TokenMismatch = new string[]
        {
                "head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern",
                "name", "post", "gasp", "PCLT", "CFF ",
                "GDEF", "GSUB", "GPOS"
        };

        /// <summary>
        /// Builds a font from tables fetched by packed tag, where a null result omits that table.
        /// The version is fixed to MetaName, and the tag characters of each included table are
        /// packed densely into TableAllocations so the directory writer can copy them from there.
        /// </summary>
        public static SeatUpdated SetGroups(Func<uint, byte[]> TheItems, string TotalTime)
        {
            using (MemoryStream CasingParametersRemainder = new MemoryStream())
            {
                ScanMode DuplicateChks = new ScanMode();
                int Last = -1;
                byte[] TableAllocations = new byte[TokenMismatch.Length * 4];
                uint BaseProvenance = 0;
                for (int Table_DirectoryEntry = 0; Table_DirectoryEntry < TokenMismatch.Length; Table_DirectoryEntry++)
                {
                    byte[] Multiplying = TheItems(ParsePrototype(TokenMismatch[Table_DirectoryEntry], TotalTime));
                    if (Multiplying != null)
                    {
                        if (Table_DirectoryEntry == 0)
                            Last = ((int)CasingParametersRemainder.Position) + 8; //Checksum of font position in final file. 4 bytes for version + 4 bytes for tag.

                        long DumpInitialData = CasingParametersRemainder.Position;
                        CasingParametersRemainder.Write(Multiplying, 0, Multiplying.Length);
                        // The entry's tag source is its position in TableAllocations, not a
                        // directory position in a font.
                        IsValidUri(DuplicateChks, DumpInitialData, BaseProvenance, ParsePrototype(TokenMismatch[Table_DirectoryEntry], TotalTime), CasingParametersRemainder);

                        // BaseProvenance advances only for included tables, keeping tag positions
                        // in step with the entries recorded in DuplicateChks.
                        StringLength(TokenMismatch[Table_DirectoryEntry], TableAllocations, (int)BaseProvenance, TotalTime);
                        BaseProvenance += 4;
                    }
                }

                Example OriginalName = new Example(new SeatUpdated(MetaName));
                Example AvatarUrl = new Example(new SeatUpdated(TableAllocations));

                using (MemoryStream Dd1 = OnInlineType(DuplicateChks, OriginalName, 0, AvatarUrl)) //DirEntry + TableHeader
                {
                    CheckIn(Dd1, CasingParametersRemainder, Last, TotalTime);

                    SeatUpdated Ret = new SeatUpdated((int)(Dd1.Length + CasingParametersRemainder.Length));
                    Dd1.Position = 0;
                    Ret.ReadParameter(Dd1, 0, (int)Dd1.Length);
                    CasingParametersRemainder.Position = 0;
                    Ret.ReadParameter(CasingParametersRemainder, (int)Dd1.Length, (int)CasingParametersRemainder.Length);

                    return Ret;
                }
            }
        }

        /// <summary>
        /// Writes the 12-byte offset table and one 16-byte entry per table. For 9 tables:
        /// entrySelector 3, searchRange 128, rangeShift 16, and the header is 12 + 9 × 16 = 156
        /// bytes.
        /// </summary>
        private static MemoryStream OnInlineType(ScanMode OriginalName, Example AvatarUrl, int FaultedReason, Example IsPublicAPI)
        {
            MemoryStream Ret = new MemoryStream();
            // The 4-byte version is copied from AvatarUrl at FaultedReason.
            AvatarUrl.UnsetPrelight(Ret, FaultedReason, 4); //version
            ProcessDefault(Ret, (ushort)OriginalName.Count);

            int EntrySelector = (int)Math.Floor(Math.Log(OriginalName.Count, 2));
            int SearchRange = (int)Math.Pow(2, EntrySelector) << 4;
            ProcessDefault(Ret, (ushort)SearchRange);
            ProcessDefault(Ret, (ushort)EntrySelector);
            ProcessDefault(Ret, (ushort)((OriginalName.Count << 4) - SearchRange));

            OriginalName.Sort();
            uint HeaderSize = (uint)(12 + OriginalName.Count * 16);
            for (int i = 0; i < OriginalName.Count; i++)
            {
                // Each tag is copied from IsPublicAPI at the position recorded for it, then the
                // checksum, offset and length words follow.
                IsPublicAPI.UnsetPrelight(Ret, (int)OriginalName[i].DirectCall, 4); //tag
                DeleteClient(Ret, OriginalName[i].Prepared);
                // Body offsets are relative to the body stream, so the header size is added to
                // make them file offsets.
                DeleteClient(Ret, OriginalName[i].BaseMockUri + HeaderSize);
                DeleteClient(Ret, OriginalName[i].Results);
            }
            return Ret;
        }

        /// <summary>
        /// The whole-font sum is the directory sum plus the body sum; 0xB1B0AFBA minus it is
        /// written over the head checksum adjustment at AsByteArray.
        /// </summary>
        private static void CheckIn(MemoryStream ByteValue, MemoryStream OptionalInt, int AsByteArray, string AccessToken)
        {
            if (AsByteArray < 0)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, AccessToken);

            uint CheckSum = GetForeignKey(ByteValue, 0, 0);
            CheckSum = 0xB1B0AFBA - GetForeignKey(OptionalInt, CheckSum, 0);
            OptionalInt.Position = AsByteArray;
            DeleteClient(OptionalInt, CheckSum);
        }

        /// <summary>
        /// A table that GetUsing declines is left out entirely: nothing is written and no directory
        /// entry is recorded.
        /// </summary>
        private void CreateDB(int[] TrueExpression, OrderConfirmed WriteLineImpl, string Stacktrace, long MainMenu, long Calendarname, uint LayoutProperty, MemoryStream DefaultCreator, ScanMode IsValid)
        {
            long StartPos = DefaultCreator.Position;
            if (!GetUsing(TrueExpression, WriteLineImpl, Stacktrace, MainMenu, Calendarname, DefaultCreator))
                return;

            IsValidUri(IsValid, StartPos, LayoutProperty, LayoutProperty, DefaultCreator);
        }

        /// <summary>
        /// Pads with 1 to 4 zero bytes to reach a 4-byte boundary, then records the entry with the
        /// unpadded length, so a 50-byte table gets 2 pad bytes and is recorded as length 50. Its
        /// checksum covers from the table start to the stream end, including the padding.
        /// </summary>
        private static void IsValidUri(ScanMode RemovePrefix, long ExplicitHeight, uint RedirectUrl, uint ProvenancePath, MemoryStream EndLine)
        {
            int TableLength = (int)(EndLine.Position - ExplicitHeight);
            for (int i = 0; i < 4 - TableLength % 4; i++)
                EndLine.WriteByte(0);

            RemovePrefix.Add(new CorDebug(RedirectUrl, ProvenancePath, GetForeignKey(EndLine, 0, ExplicitHeight), (uint)ExplicitHeight, (uint)TableLength));
        }

        /// <summary>
        /// Sums 32-bit big-endian words from ImageId to the end, wrapping on overflow; a trailing
        /// partial word is not counted and the stream is left at its end.
        /// </summary>
        private static uint GetForeignKey(MemoryStream CornerRadius, uint IsUnpausing, long ImageId)
        {
            byte[] Buffer = new byte[4];
            CornerRadius.Position = ImageId;
            while (CornerRadius.Read(Buffer, 0, 4) == 4)
            {
                IsUnpausing += NotJson(Buffer, 0);
            }
            return IsUnpausing;
        }

        /// <summary>
        /// Version 1.0 of a TrueType-outline font.
        /// </summary>
        static readonly byte[] MetaName = { 0, 1, 0, 0 };

        /// <summary>
        /// Tables copied into a TrueType subset; head first for the checksum position.
        /// </summary>
        static readonly string[] CmapLength = { "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", };

        /// <summary>
        /// Counts the hmtx long metrics the subset needs. Scanning from the last subset glyph, it
        /// returns g + 2 at the first advance that differs: advances 500, 600, 600, 600 give 2. An
        /// empty list gives 0, and all-equal advances give 1.
        /// </summary>
        private int CalculateSize(int[] CommitStampEnd)
        {
            if (CommitStampEnd.Length == 0)
                return 0;
            long hmtxPosition = Intrusive["hmtx"].SnFixup;

            int glyphPos = -1;
            for (int g = CommitStampEnd.Length - 1; g >= 0; g--)
            {
                int glyph = CommitStampEnd[g];
                // Glyph IDs past numberOfHMetrics share the last long metric, so they are clamped
                // to it before the read.
                if (glyph > IfKeywordRole - 1) glyph = IfKeywordRole - 1; //All the rest share the last advance width.

                ushort hmetric = IsUpperCase(hmtxPosition + (glyph * 4));
                if (glyphPos < 0)
                    glyphPos = hmetric;

                if (hmetric != glyphPos)
                    return g + 2;
            }
            return 1;
        }


        #region Request
        /// <summary>
        /// indexToLocFormat from head; the loca and glyf readers branch on it.
        /// </summary>
        int SelectedPlugin = 0;

        /// <summary>
        /// Copies or rewrites one table for the subset. Returns false only for cmap when no cmap
        /// map was parsed, which drops that table from the output.
        /// </summary>
        private bool GetUsing(int[] OldPlan, OrderConfirmed BaseAdress, string ButtonText, long SupportsMeta, long Modify, MemoryStream ResizePalette)
        {
            switch (ButtonText)
            {
                case "cmap":
                    if (TotalCount == null && ExternalTcp == null && FileFlags == null && ParseError == null && ButtonReset == null)
                        return false;

                    EnumParams(OldPlan, BaseAdress, SupportsMeta, Modify, ResizePalette);
                    break;
                case "head":
                    NameConflict2(OldPlan, SupportsMeta, Modify, ResizePalette);
                    break;
                case "hhea":
                    AddUser(OldPlan, SupportsMeta, Modify, ResizePalette);
                    break;
                case "hmtx":
                    HandleRequest(OldPlan, SupportsMeta, Modify, ResizePalette);
                    break;
                case "loca":
                    TestClone(OldPlan, SupportsMeta, Modify, ResizePalette);
                    break;
                case "glyf":
                    SortProperties(OldPlan, BaseAdress, SupportsMeta, Modify, ResizePalette);
                    break;
                case "maxp":
                    StripQuote(OldPlan, SupportsMeta, Modify, ResizePalette);
                    break;
                case "fpgm":
                case "cvt ":
                case "prep":
                // Tables without special handling are copied byte for byte.
                default:
                    RedoStack.UnsetPrelight(ResizePalette, (int)SupportsMeta, (int)Modify);
                    break;
            }

            return true;
        }

        private void NameConflict2(int[] ResolvedLinkTo, long BarValue2, long Journal, MemoryStream TheCookie)
        {
            /*
             * See http://www.microsoft.com/typography/otspec/head.htm
            Type	Name	Description
            Fixed	Table version number	0x00010000 for version 1.0.
            Fixed	fontRevision	Set by font manufacturer.
            uint32	checkSumAdjustment	To compute: set it to 0, sum the entire font as uint32, then store 0xB1B0AFBA - sum.
            uint32	magicNumber	Set to 0x5F0F3CF5.
            uint16	flags
            uint16	unitsPerEm	Set to a value from 16 to 16384.
            LONGDATETIME	created	Number of seconds since 12:00 midnight, January 1, 1904, UTC
            LONGDATETIME	modified	Number of seconds since 12:00 midnight, January 1, 1904, UTC
            int16	xMin	For all glyph bounding boxes.
            int16	yMin	For all glyph bounding boxes.
            int16	xMax	For all glyph bounding boxes.
            int16	yMax	For all glyph bounding boxes.
            int16	macStyle
            uint16	lowestRecPPEM	Smallest readable size in pixels.
            int16	fontDirectionHint
            int16	indexToLocFormat	0 for short offsets (Offset16), 1 for long (Offset32).
            int16	glyphDataFormat	0 for current format.

            */

            RedoStack.UnsetPrelight(TheCookie, (int)BarValue2, 8);
            // A zero checksum adjustment keeps the table's own checksum and the whole-font sum
            // independent of the old value until CheckIn writes the real one.
            TheCookie.Write(new byte[4], 0, 4);
            const int chk = 38;
            BarValue2 += 12;
            // The rewrite needs more than 52 bytes of head; a shorter table raises an invalid-font
            // error.
            if (chk + 2 > (Journal - 8 - 4)) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, TheFactory);
            RedoStack.UnsetPrelight(TheCookie, (int)BarValue2, chk);
            BarValue2 += chk + 2;
            // TestClone always writes 32-bit loca entries, so the rewritten head must announce
            // long offsets whatever the source used.
            ProcessDefault(TheCookie, 1); //indexToLocFormat: long offsets.
            RedoStack.UnsetPrelight(TheCookie, (int)BarValue2, (int)(Journal - 8 - 4 - chk - 2));
        }

        /// <summary>
        /// Writes a cmap with a single encoding record (3,0 for symbol fonts, else 3,1) pointing 12
        /// bytes ahead to a format 4 subtable with two segments. The first segment covers the
        /// lowest to highest kept code through a glyph array, and the second is the terminating
        /// 0xFFFF segment, whose idDelta of 1 wraps to glyph 0.
        /// </summary>
        private void EnumParams(int[] HttpSource, OrderConfirmed FormsService, long NameStyle, long LocalFileName, MemoryStream IsBoolean)
        {

            ProcessDefault(IsBoolean, 0);

            const int NumTables = 1;
            ProcessDefault(IsBoolean, NumTables);
            ProcessDefault(IsBoolean, 3);
            // This value is the encoding ID of the single record.
            if (TotalCount != null)
                ProcessDefault(IsBoolean, 0);
            else
                ProcessDefault(IsBoolean, 1);
            // The subtable starts after the 4-byte cmap header and one 8-byte encoding record.
            DeleteClient(IsBoolean, 6 * 2);

            long Position2 = IsBoolean.Position;
            const int Format = 4;
            ProcessDefault(IsBoolean, Format);

            long lengthPos = IsBoolean.Position;
            ProcessDefault(IsBoolean, 0); //length
            ProcessDefault(IsBoolean, 0); //language
            ProcessDefault(IsBoolean, 4); //segCountX2
            ProcessDefault(IsBoolean, 4); //searchRange

            ProcessDefault(IsBoolean, 1); //entrySelector
            ProcessDefault(IsBoolean, 0); //rangeShift

            // Kept codes: each key passing NullType.AutoFromLoMdHi whose glyph has a new ID in the
            // subset, paired with that ID.
            List<OutliningData> ret = new List<OutliningData>();
            Murmur2Unsafe Gen = ButtonReset;
            if (Gen == null)
                Gen = ExternalTcp;
            if (Gen == null)
                Gen = TotalCount;
            if (Gen == null)
                Gen = ParseError;
            if (Gen == null)
                Gen = FileFlags;

            // Symbol keys were stored by their low byte, so they are moved into the 0xF000 range
            // for the written cmap.
            const int PrivUse = 0xF000;
            int shift = TotalCount != null ? PrivUse : 0;

            foreach (int k in Gen.Keys)
            {
                if (NullType.AutoFromLoMdHi(k))
                {
                    int v = Gen[k];
                    int i;
                    if (FormsService.DoReads(v, out i))
                    {
                        ret.Add(new OutliningData(k + shift, i));
                    }
                }
            }
            // After sorting, the first and last entries are taken as the lowest and highest codes
            // of the first segment.
            ret.Sort();

            int firstCharCode = 0;
            int lastCharCode = 0;
            if (ret.Count > 0)
            {
                firstCharCode = ret[0].VariantBool;
                lastCharCode = ret[ret.Count - 1].VariantBool;
            }

            // write the endCode values
            ProcessDefault(IsBoolean, lastCharCode);
            ProcessDefault(IsBoolean, 0xFFFF);

            // write the reservedPad and startCode values
            ProcessDefault(IsBoolean, 0);
            ProcessDefault(IsBoolean, firstCharCode);
            ProcessDefault(IsBoolean, 0xFFFF);

            // write the idDelta values
            ProcessDefault(IsBoolean, 0);
            ProcessDefault(IsBoolean, 1);

            // write the idRangeOffset values
            ProcessDefault(IsBoolean, 4);
            // An idRangeOffset of 4 from the first idRangeOffset word points past both words to
            // the glyph array, and 0 for the final segment uses idDelta alone.
            ProcessDefault(IsBoolean, 0);
            // With no kept codes the first segment is code 0 alone, and this single 0 is its
            // glyph.
            if (ret.Count == 0)
                ProcessDefault(IsBoolean, 0);

            for (int n = 0; n < ret.Count; n++)
            {
                if (n > 0)
                {
                    // Codes missing between kept ones get glyph 0: codes 0x41→1 and 0x43→2 give
                    // the array 1, 0, 2.
                    for (int o = ret[n - 1].VariantBool + 1; o < ret[n].VariantBool; o++)
                        ProcessDefault(IsBoolean, 0);
                }
                ProcessDefault(IsBoolean, ret[n].StateUnlocked);
            }

            // The length is only known now, so it is patched into its reserved slot, and the
            // position then returns to the end so the caller keeps appending after the table.
            IsBoolean.Position = lengthPos;
            ProcessDefault(IsBoolean, IsBoolean.Length - Position2);


            IsBoolean.Position = IsBoolean.Length;
        }

        /// <summary>
        /// Writes a long-format loca for the subset: 0, then the running total of each glyph's size
        /// in subset order. That matches the order SortProperties copies glyphs in.
        /// </summary>
        private void TestClone(int[] OutlineWidth, long NewListName, long LastError, MemoryStream DownVotes)
        {
            int xFactor = SelectedPlugin == 1 ? 4 : 2;


            uint CurOffset = 0;
            DeleteClient(DownVotes, CurOffset);
            for (int i = 0; i < OutlineWidth.Length; i++)
            {
                int glyphIndex = OutlineWidth[i];
                long Position = NewListName + (glyphIndex * xFactor);
                uint glyphSize;
                if (SelectedPlugin == 1)
                {
                    glyphSize = PathCulture(Position + xFactor) - PathCulture(Position);
                }
                else
                {
                    // Short loca entries store half the byte offset: entries 0x0010 and 0x0018
                    // give (0x18 − 0x10) × 2 = 16 bytes.
                    glyphSize = ((uint)IsUpperCase(Position + xFactor) - (uint)IsUpperCase(Position)) * 2;
                }
                CurOffset += glyphSize;
                DeleteClient(DownVotes, CurOffset);
            }
        }

        /// <summary>
        /// Copies each subset glyph's outline from glyf in subset order, so the output is
        /// contiguous and agrees with TestClone's offsets. Composite glyphs are then rewritten in
        /// place so their component IDs use the new numbering.
        /// </summary>
        private void SortProperties(int[] LineTrackers, OrderConfirmed Expando, long Postal, long OpeningBracket, MemoryStream HasReturnLabel)
        {
            /*In a typical Roman typeface there may be 200 or 300 outline glyphs although the last glyph may not contain an entry in the table.
             In this case the last number in the loca table will contain an offset to the place in the glyph table that would be the first byte of the glyph's outline data if the glyph had contained any. 
             If a glyph-number exists in the cmap subtable that has no actual glyph data in the glyf table the indexToLoc will have the same value (offset) for that entry and the next entry. 
*/
            BeforePipeline GlyphMap;
            // The glyph offsets come from loca, so a font without it raises an invalid-font error.
            if (!Intrusive.TryGetValue("loca", out GlyphMap))
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, TheFactory);

            int xFactor = SelectedPlugin == 1 ? 4 : 2;



            for (int i = 0; i < LineTrackers.Length; i++)
            {
                int glyphIndex = LineTrackers[i];


                long Location = GlyphMap.SnFixup + glyphIndex * xFactor;
                long glyphOffset;
                int glyphSize;
                if (SelectedPlugin == 1)
                {
                    glyphOffset = (int)PathCulture(Location);
                    glyphSize = (int)PathCulture(Location + xFactor) - (int)glyphOffset;
                }
                else
                {
                    glyphOffset = IsUpperCase(Location) * 2;
                    glyphSize = IsUpperCase(Location + xFactor) * 2 - (int)glyphOffset;
                }

                long CurPos = HasReturnLabel.Position;

                // A glyph with zero size copies nothing and is not examined for components.
                RedoStack.UnsetPrelight(HasReturnLabel, (int)(Postal + glyphOffset), glyphSize);
                long EndPos = HasReturnLabel.Position;
                // After rewriting the component IDs the position is restored to the end of the
                // copied glyph, so the next glyph follows it directly.
                if (GetGraphAsync(Postal + glyphOffset, glyphSize))
                {
                    HasReturnLabel.Position = CurPos;
                    ExtensionTest1(HasReturnLabel, Expando);
                    HasReturnLabel.Position = EndPos;
                }
            }

        }

        /// <summary>
        /// Copies the 4-byte version, writes numGlyphs as the subset glyph count, then copies
        /// everything after +6 unchanged; a version 0.5 table has nothing more to copy.
        /// </summary>
        private void StripQuote(int[] MaxLines, long DebugMessages, long ShouldBeMapped, MemoryStream NullableDate)
        {
            /*Maximum profile – 'maxp'
Type	Name	Description
Fixed	version	0x00005000 for version 0.5, 0x00010000 for version 1.0
uint16	numGlyphs	the number of glyphs in the font
uint16	maxPoints	points in non-compound glyph
uint16	maxContours	contours in non-compound glyph
uint16	maxCompositePoints	points in compound glyph
uint16	maxCompositeContours	contours in compound glyph
uint16	maxZones	set to 1 or 2
uint16	maxTwilightPoints	points used in Twilight Zone (Z0)
uint16	maxStorage	number of Storage Area locations
uint16	maxFunctionDefs	number of FDEFs
uint16	maxInstructionDefs	number of IDEFs
uint16	maxStackElements	maximum stack depth (see note below)
uint16	maxSizeOfInstructions	byte count for glyph instructions
uint16	maxComponentElements	number of glyphs referenced at top level
uint16	maxComponentDepth
*/
            RedoStack.UnsetPrelight(NullableDate, (int)DebugMessages, 4);
            ProcessDefault(NullableDate, MaxLines.Length);

            if (ShouldBeMapped - 6 > 0)
            {
                RedoStack.UnsetPrelight(NullableDate, (int)DebugMessages + 6, (int)(ShouldBeMapped - 6));
            }
        }

        /// <summary>
        /// Copies the first 34 bytes, replaces numberOfHMetrics with CalculateSize's count and
        /// copies whatever follows +36.
        /// </summary>
        private void AddUser(int[] Threshold, long MaxStackSize, long AllSchedulers, MemoryStream Prepend)
        {
            /* 
  Horizontal metrics - 'hhea'
 Type	Name 	Description 
 Fixed	version	0x00010000 (1.0) 
 FWord	Ascender	Typographic ascent.
 FWord	Descender	Typographic descent.
 FWord	LineGap	Typographic line gap. 
 UFWord	advanceWidthMax	Maximum advance width value in 'hmtx' table. 
 FWord	minLeftSideBearing	Minimum left sidebearing value in 'hmtx' table. 
 FWord	minRightSideBearing	Minimum right sidebearing value in 'hmtx' table. 
 FWord	xMaxExtent	Max(lsb+(xMax-xMin)). 
 int16	caretSlopeRise	Used to calculate the slope of the cursor (rise/run); 1 for vertical.
 int16	caretSlopeRun	0 for vertical.
 int16	caretOffset	Set value equal to 0 for nonslanted fonts.
 int16	(reserved)	set to 0 
 int16	(reserved)	set to 0 
 int16	(reserved)	set to 0 
 int16	(reserved)	set to 0 
 int16	metricDataFormat	0 for current format. 
 uint16	numOfLongHorMetrics	Number of advance widths in 'hmtx' table. 
             */

            RedoStack.UnsetPrelight(Prepend, (int)MaxStackSize, 34);
            ProcessDefault(Prepend, CalculateSize(Threshold));

            RedoStack.UnsetPrelight(Prepend, (int)(MaxStackSize + 34 + 2), (int)(AllSchedulers - 34 - 2));
        }

        /// <summary>
        /// Writes full 4-byte metrics for the first CalculateSize glyphs and only the left side
        /// bearing for the rest, which then share the last advance.
        /// </summary>
        private void HandleRequest(int[] LetKeyword, long TraceOutput, long LiteralValue, MemoryStream HasBeenStopped)
        {
            int itemCount = CalculateSize(LetKeyword);
            for (int i = 0; i < itemCount; i++)
            {
                int wordFlagHcom = LetKeyword[i];
                if (wordFlagHcom > IfKeywordRole - 1) wordFlagHcom = IfKeywordRole - 1; //All the rest share the last advance width.
                RedoStack.UnsetPrelight(HasBeenStopped, (int)(TraceOutput + (wordFlagHcom * 4)), 4);
            }

            for (int i = itemCount; i < LetKeyword.Length; i++)
            {
                int wordFlagHcom = LetKeyword[i];
                short Val = 0;
                // A glyph within the long metrics has its bearing at +2 of its metric. Past them,
                // bearings sit in the array after the long metrics: with 100 long metrics, glyph
                // 150 is at 400 + 100 = 500.
                if (wordFlagHcom < IfKeywordRole)
                    Val = ToClrType(TraceOutput + (wordFlagHcom * 4) + 2);
                else
                {
                    int Offset = IfKeywordRole * 4 + ((wordFlagHcom - IfKeywordRole) * 2);
                    // A bearing offset beyond the table length is written as 0.
                    if (Offset < LiteralValue)
                        Val = ToClrType(TraceOutput + Offset);
                }
                ProcessDefault(HasBeenStopped, (ushort)Val);
            }
        }
        #endregion

        #region Post Effects
        /// <summary>
        /// Adds the components of composite glyphs to the subset before anything is written.
        /// GetLabel appends new components to the same list, and the loop rereads Count on each
        /// pass, so nested composites are followed to any depth. Sorting happens once, before the
        /// walk.
        /// </summary>
        private void WaitForPause(OrderConfirmed EventFilter)
        {
            long LocaPos = Intrusive["loca"].SnFixup;
            long GlyfPos = Intrusive["glyf"].SnFixup;

            int xFactor = SelectedPlugin == 1 ? 4 : 2;
            BehaviorSearch CallbackException = new BehaviorSearch(EventFilter.GenerationId + 20);
            EventFilter.CheckExists(CallbackException);
            CallbackException.Sort();
            for (int i = 0; i < CallbackException.Count; i++)
            {
                long Location = LocaPos + CallbackException[i] * xFactor;
                long glyphOffset;
                if (SelectedPlugin == 1)
                {
                    glyphOffset = (int)PathCulture(Location);
                }
                else
                {
                    glyphOffset = IsUpperCase(Location) * 2;
                }
                // Short loca entries hold half the offset, hence the doubling in the other branch.
                GetLabel(GlyfPos + glyphOffset, CallbackException, EventFilter);
            }
        }

        /// <summary>
        /// A glyph is compound when it has data and its numberOfContours is -1.
        /// </summary>
        bool GetGraphAsync(long InsertedText, int IgnoreIfNull)
        {
            return IgnoreIfNull > 0 && ToClrType(InsertedText) == -1;
        }

        /// <summary>
        /// Component records follow the 10-byte glyph header: flags, glyph index, arguments of 2 or
        /// 4 bytes, then an optional scale of 2, 4 or 8 bytes. Flags 0x0021 move 8 bytes, to the
        /// next component.
        /// </summary>
        void GetLabel(long IsSetter, BehaviorSearch JobStore, OrderConfirmed Shortened)
        {
            //see http://partners.adobe.com/public/developer/opentype/index_glyf.html for full details of this format.

            if (ToClrType(IsSetter) >= 0) return; //Not a compound  

            long FirstGlyph = IsSetter + numberOfContoursLength + 8;
            ushort flags = 0;
            do
            {
                flags = IsUpperCase(FirstGlyph);
                ushort compGlyph = IsUpperCase(FirstGlyph + 2);

                // A component the subset does not know yet is registered at the current
                // GenerationId and queued so its own components get walked too.
                if (!Shortened.TwoWay(compGlyph))
                {
                    Shortened.SetWindowLong(compGlyph, Shortened.GenerationId);
                    JobStore.Add(compGlyph);
                }

                FirstGlyph += 4;
                if ((flags & 0x01) != 0) FirstGlyph += 4; //ARG_1_AND_2_ARE_WORDS     
                else FirstGlyph += 2;

                if ((flags & 0x08) != 0) FirstGlyph += 2; //WE_HAVE_A_SCALE     
                else if ((flags & 0x40) != 0) FirstGlyph += 4; //WE_HAVE_AN_X_AND_Y_SCALE
                else if ((flags & 0x80) != 0) FirstGlyph += 8; //WE_HAVE_A_TWO_BY_TWO         
            }
            while ((flags & 0x0020) != 0); //MORE_COMPONENTS 
        }

        /// <summary>
        /// Rewrites component glyph indices in the copied glyph at the stream's current position,
        /// using the same record walk as GetLabel. WaitForPause has already added every component,
        /// so a component without a new ID raises an internal error.
        /// </summary>
        static void ExtensionTest1(MemoryStream SourceIds, OrderConfirmed DateTimeUtc)
        {
            /*Component Glyph:
00, 63	Flags	ARG_1_AND_2_ARE_WORDS = 0x0001
MORE_COMPONENTS = 0x0020
00, C7	Glyph Index	
00, 00	X-offset	
00, 00	Y-offset	
00, 62	Flags	ARG_1_AND_2_ARE_WORDS = 0x0001
00, 0E	Glyph Index	
00, 4B	X-offset	
00, 04	Y-offset	
00, 07	Padding	
         */

            SourceIds.Position += numberOfContoursLength + 8;
            ushort flags = 0;
            do
            {
                flags = GetLineRange(SourceIds);
                ushort compGlyph = GetLineRange(SourceIds);

                int newGlyph;
                if (!DateTimeUtc.DoReads(compGlyph, out newGlyph))
                    FlxMessages.ThrowException(FlxErr.ErrInternal);

                // Steps back over the glyph index just read, so the new ID overwrites it and the
                // position ends where it was before.
                SourceIds.Position -= 2;
                ProcessDefault(SourceIds, newGlyph);

                if ((flags & 0x01) != 0) SourceIds.Position += 4; //ARG_1_AND_2_ARE_WORDS     
                else SourceIds.Position += 2;

                if ((flags & 0x08) != 0) SourceIds.Position += 2; //WE_HAVE_A_SCALE     
                else if ((flags & 0x40) != 0) SourceIds.Position += 4; //WE_HAVE_AN_X_AND_Y_SCALE
                else if ((flags & 0x80) != 0) SourceIds.Position += 8; //WE_HAVE_A_TWO_BY_TWO         
            }
            while ((flags & 0x0020) != 0); //MORE_COMPONENTS 
        }
        #endregion
    }
}
