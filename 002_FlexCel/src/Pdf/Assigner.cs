/*
 * Reads an sfnt font file or font collection held in a TFontDataReader and rebuilds subset fonts
 * from it for PDF output. Parsing starts from LiteralString, the position of one font's table
 * directory. SetCursor indexes that font's tables by tag into XmlCData, and each reader method
 * then pulls big-endian fields at fixed offsets into private fields that the public properties
 * expose. ToCommand (directory, name, head) runs for every font scanned, while WhenCompleteDo
 * (hhea, cmap, post, OS/2, hmtx) runs only for the chosen font; kerning, GDEF, GSUB and GPOS load
 * lazily when asked for. Character codes map to glyphs through the highest-priority cmap subtable
 * found, and Invert returns either CFF data or a rebuilt TrueType file whose tables, offsets and
 * checksums are recomputed for the kept glyphs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// One instance parses one font. Fields are filled by the reader methods in call order, so
    /// later steps such as TestWhereBIsC overwrite values set earlier. Subset writing reuses the
    /// parsed directory, character maps, loca format and widths.
    /// </summary>
    internal class Assigner
    {
        /// <summary>
        /// With a null restrictTag nothing is parsed here, which ToDigitalTwins relies on because
        /// it scans every font itself. Otherwise WriteToAsync finds the font whose family names
        /// match the tag and loads it fully.
        /// </summary>
        public Assigner(TFontDataReader fontData, string restrictTag)
        {
            ForceCmd = fontData;
            if (restrictTag != null)
            {
                WriteToAsync(restrictTag);
            }
        }

        /// <summary>
        /// Source bytes for every read. The code treats the table offsets found in the directory as
        /// absolute positions in this reader, also inside a collection.
        /// </summary>
        private readonly TFontDataReader ForceCmd;

        /// <summary>
        /// Byte position of the current font's offset table: 0 for a single font, or one of the
        /// offsets listed in a collection header. It must be set before each ToCommand call.
        /// </summary>
        private uint LiteralString;

        /// <summary>
        /// Table directory of the current font keyed by four-character tag, rebuilt by SetCursor.
        /// ProgramEnd is used as a table's start, and Sha1Secret2 as its directory record position,
        /// from which DeleteCore reads the length at +12.
        /// </summary>
        private MyBinaryReader XmlCData;
        private string IDENTIFIER;
        private string XmlData2;
        /// <summary>
        /// Distinct family names from the name table. WriteToAsync matches the requested tag
        /// against them, and they are handed to DockFrame.
        /// </summary>
        private string[] CurrentStatus;
        private string AuthDigest401;
        private string TheUrl;
        private string GetOrPost;
        private string UrlSuffix;
        private string PriClassBase;
        private string TraceSwitch;
        /// <summary>
        /// Glyph bounding box read from head, as four signed 16-bit values in font units.
        /// </summary>
        private MongoUrl InvalidCursor;

        public MongoUrl FontBox
        {
            get { return InvalidCursor; }
        }
        public string PostScriptName
        {
            get { return IDENTIFIER; }
        }
        public string FontName
        {
            get { return XmlData2; }
        }
        public string SubfamilyName
        {
            get { return AuthDigest401; }
        }
        public string UniqueFontId
        {
            get { return TheUrl; }
        }
        /// <summary>
        /// Font units per em from head. LocateOrder divides widths by it to get 1000-unit values.
        /// </summary>
        private int DebitedAmount;
        public int UnitsPerEm
        {
            get { return DebitedAmount; }
        }
        /// <summary>
        /// loca offset format from head at byte 50: 1 selects 32-bit offsets, and any other value
        /// selects 16-bit offsets stored halved.
        /// </summary>
        private int AgentVar;
        public bool HasCff
        {
            get { return XmlCData.ContainsKey("CFF "); }
        }

        public bool HasGlyf
        {
            get { return XmlCData.ContainsKey("glyf"); }
        }

        public string Copyright
        {
            get { return GetOrPost; }
        }

        public string Manufacturer
        {
            get { return UrlSuffix; }
        }

        public string LicenseDescription
        {
            get { return PriClassBase; }
        }

        public string VersionString
        {
            get { return TraceSwitch; }
        }

        private double SchemaChngd;
        public double ItalicAngle
        {
            get { return SchemaChngd; }
        }

        private int ProductFormula;
        public int UnderlinePosition
        {
            get { return ProductFormula; }
        }

        private int OrigSize;
        public int UnderlineThickness
        {
            get { return OrigSize; }
        }

        private int PostActions;
        public int StrikeoutPosition
        {
            get { return PostActions; }
        }

        private int Exprs;
        public int StrikeoutSize
        {
            get { return Exprs; }
        }

        private int InternalError;
        public int Descender
        {
            get { return InternalError; }
        }

        private int CommandLog;
        public int Ascender
        {
            get { return CommandLog; }
        }

        private int Iscarded;
        public int LineGap
        {
            get { return Iscarded; }
        }

        private int Layer;
        public int CapHeight
        {
            get { return Layer; }
        }

        /// <summary>
        /// Set from OS/2 when the low four bits of the word at +8 equal 2. It stays false when the
        /// font has no OS/2 table.
        /// </summary>
        public bool QueryFailure;

        /// <summary>
        /// Flag bits built up across the reader steps. SetCursor clears it, head adds bits from
        /// macStyle, cmap adds 4 or 32, post adds 1 for fixed pitch, and OS/2 may add 2, 4 or 8.
        /// </summary>
        private int NotAuthorized;
        public int FontFlags
        {
            get { return NotAuthorized; }
        }

        /// <summary>
        /// numberOfHMetrics from hhea, the count of full width+lsb pairs in hmtx. Glyphs at or
        /// beyond it take the last stored width, which IsLocalUrl and TestDropDups apply by
        /// clamping the index.
        /// </summary>
        private int HTTOPRIGHT;

        /// <summary>
        /// Advance widths of the first HTTOPRIGHT glyphs, filled by IsLocalPngUrl and used for
        /// measuring and GPOS.
        /// </summary>
        private int[] InvalidMinute;
        /// <summary>
        /// Kerning pairs from the kern table. It stays null until StartReceiving loads them.
        /// </summary>
        internal OptionContext LogPos;

        /// <summary>
        /// Character maps, one per cmap subtable kind. GetInterface fills at most one of them.
        /// Lookups use the first non-null map in the order ChainStack, Dinosaur, NewSegments,
        /// RecoveryAction, DefaultX.
        /// </summary>
        private SomethingA RecoveryAction;
        private SomethingA DefaultX;
        private SomethingA NewSegments;
        private SomethingA Dinosaur;
        private SomethingA ChainStack;

        /// <summary>
        /// Signature that marks a font collection. Without it, the data is read as one font at
        /// position 0.
        /// </summary>
        private static readonly byte[] EntityFactory = new byte[] { 116, 116, 99, 102 }; //"ttcf"
        /// <summary>
        /// Tables copied into a TrueType subset, in output order. head must stay at index 0,
        /// because that index sets where the whole-file checksum adjustment is patched. Tables the
        /// font lacks are skipped.
        /// </summary>
        private static readonly string[] GraphBaseUrl = new string[] { "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf" };
        /// <summary>
        /// First four bytes of the header that ScaleSize writes, since it has no source offset
        /// table to copy them from.
        /// </summary>
        private static readonly byte[] FakePublisher = new byte[] { 0, 1, 0, 0 };
        /// <summary>
        /// Tables that ScaleSize asks the caller for, in this order. Any for which the callback
        /// returns null are left out of the rebuilt font.
        /// </summary>
        private static readonly string[] Unreachable502 = new string[] { "head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT", "CFF ", "GDEF", "GSUB", "GPOS" };

        #region Helpers
        /// <summary>
        /// Big-endian unsigned 16-bit read; for example, bytes 0x01 0x2C give 300.
        /// </summary>
        private ushort GetRoDataRVA(long pos)
        {
            return (ushort)((ForceCmd[pos] << 8) + ForceCmd[pos + 1]);
        }

        /// <summary>
        /// Reads the same two bytes as a signed value, so 0xFF 0xFE gives -2. It is used for
        /// metrics and for the glyph test where -1 marks a composite glyph.
        /// </summary>
        private short TestMapDouble(long pos)
        {
            return (short)((ForceCmd[pos] << 8) + ForceCmd[pos + 1]);
        }

        /// <summary>
        /// Big-endian unsigned 32-bit read, used for tags, offsets and lengths.
        /// </summary>
        private uint TestOkZero(long pos)
        {
            return ((uint)ForceCmd[pos] << 24) + ((uint)ForceCmd[pos + 1] << 16) + ((uint)ForceCmd[pos + 2] << 8) + ForceCmd[pos + 3];
        }

        /// <summary>
        /// Reads the collection's font count at byte 8. It throws ErrInvalidFont if the 4-byte
        /// offset list after the 12-byte header would run past the data; for example, 3 fonts need
        /// at least 24 bytes.
        /// </summary>
        private uint ReadCollectionFontCount()
        {
            uint numFonts = TestOkZero(8);
            if (12 + (long)numFonts * 4 > ForceCmd.Length) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);
            return numFonts;
        }

        /// <summary>
        /// Big-endian 32-bit word from a byte array, used by DoAsserts to sum checksums.
        /// </summary>
        private static uint OnRender(byte[] data, long pos)
        {
            return ((uint)data[pos] << 24) + ((uint)data[pos + 1] << 16) + ((uint)data[pos + 2] << 8) + data[pos + 3];
        }

        /// <summary>
        /// Signed 32-bit read. Shifting the first byte to bit 24 carries into the sign bit, so
        /// bytes 0xFF 0xF4 0x00 0x00 give -786432.
        /// </summary>
        private int Route6(long pos)
        {
            return (ForceCmd[pos] << 24) + (ForceCmd[pos + 1] << 16) + (ForceCmd[pos + 2] << 8) + ForceCmd[pos + 3];
        }

        /// <summary>
        /// Reads a 16.16 fixed-point value: the bytes in the example above give -786432 / 65536 =
        /// -12.0.
        /// </summary>
        private double BindGroupBy(long pos)
        {
            return Route6(pos) / 65536d;
        }

        /// <summary>
        /// Reads len bytes at pos as a string through the reader's GetUnicodeString. It is used
        /// only for platform 3, encoding 1 name records.
        /// </summary>
        private string FireIn(long pos, int len)
        {
            return ForceCmd.GetUnicodeString(pos, len);
        }

        /// <summary>
        /// Turns each byte into one char whose code equals the byte value, for Mac Roman name
        /// records. The builder starts at 32 chars and grows for longer strings.
        /// </summary>
        private string PullComments(long pos, int len)
        {
            StringBuilder s = new StringBuilder(32);
            for (int i = (int)pos; i < pos + len; i++)
            {
                s.Append((char)ForceCmd[i]);
            }
            return s.ToString();
        }

        /// <summary>
        /// Writes the low 32 bits of l big-endian; for example, 300 becomes 00 00 01 2C.
        /// </summary>
        private static void CreateBranch(MemoryStream s, long l)
        {
            s.WriteByte((byte)(l >> 24));
            s.WriteByte((byte)(l >> 16));
            s.WriteByte((byte)(l >> 8));
            s.WriteByte((byte)l);
        }

        /// <summary>
        /// Writes the low 16 bits of l big-endian and drops higher bits. Callers whose values may
        /// exceed 65535 cast with checked first.
        /// </summary>
        private static void IsDbReference(MemoryStream s, long l)
        {
            s.WriteByte((byte)(l >> 8));
            s.WriteByte((byte)l);
        }

        /// <summary>
        /// Reads a big-endian 16-bit value from the stream and advances it 2 bytes. SendChunk uses
        /// it to walk composite glyph records in place.
        /// </summary>
        private static ushort JValueAddition(MemoryStream s)
        {
            int l = s.ReadByte();
            int l1 = s.ReadByte();
            return (ushort)((l << 8) + l1);
        }
        #endregion
        /// <summary>
        /// Lists every font in the data with its family names and flags. At this point the flags
        /// hold only the head bold and italic bits, because only ToCommand has run.
        /// </summary>
        public static DockFrame[] ToDigitalTwins(TFontDataReader fontData)
        {
            Assigner a = new Assigner(fontData, null);
            return a.CreateBundles();
        }

        /// <summary>
        /// Returns one entry per font: a single entry for a plain font file, or one per offset
        /// listed in a collection header.
        /// </summary>
        private DockFrame[] CreateBundles()
        {
            // Without the collection signature, the data is one font at LiteralString's default
            // position 0.
            if (!ForceCmd.HasSignature(EntityFactory))
            {
                ToCommand();
                return new DockFrame[] { new DockFrame(CurrentStatus, FontFlags) };
            }

            uint numFonts = ReadCollectionFontCount();
            int currPos = 12;

            DockFrame[] res = new DockFrame[numFonts];
            // Each 4-byte entry from byte 12 is one font's offset table position. Setting
            // LiteralString before ToCommand makes SetCursor read that font's directory.
            // CurrentStatus is replaced on each pass, so each DockFrame gets its own names.
            for (uint i = 0; i < numFonts; i++)
            {
                LiteralString = TestOkZero(currPos);
                ToCommand();
                res[i] = new DockFrame(CurrentStatus, FontFlags);
                currPos += 4;
            }

            return res;
        }

        /// <summary>
        /// For a plain font file the tag is not checked and the font is loaded fully. In a
        /// collection, only the first font whose family names equal restrictTag, ignoring case,
        /// gets WhenCompleteDo. If none matches, WhenCompleteDo never runs and only the last font's
        /// names and head values stay loaded.
        /// </summary>
        private void WriteToAsync(string restrictTag)
        {
            if (!ForceCmd.HasSignature(EntityFactory))
            {
                ToCommand();
                WhenCompleteDo();
                return;
            }

            uint numFonts = ReadCollectionFontCount();
            int currPos = 12;

            for (uint i = 0; i < numFonts; i++)
            {
                LiteralString = TestOkZero(currPos);

                ToCommand();

                foreach (string s in CurrentStatus)
                {
                    if (string.Equals(s, restrictTag, StringComparison.OrdinalIgnoreCase))
                    {
                        WhenCompleteDo();
                        return;
                    }
                }
                currPos += 4;
            }
        }

        #region SetCursor
        /// <summary>
        /// Reads the directory of the font at LiteralString: the table count at +4, then 16-byte
        /// records from +12 holding tag, checksum, offset and length. Each record is stored under
        /// its tag string, and a repeated tag replaces the earlier entry. The flag bits are cleared
        /// here so each font scanned starts from zero.
        /// </summary>
        private void SetCursor()
        {
            NotAuthorized = 0;
            XmlCData = new MyBinaryReader();

            uint currPos = LiteralString + 12;
            for (int i = 0; i < UsesVariable(LiteralString); i++)
            {
                XmlCData[AppendTypeName(currPos)] = new PdbWriter(currPos, Respond(currPos));

                currPos += 16;
            }
        }

        /// <summary>
        /// Must follow ToCommand, which builds the directory these steps look up. RemoveParent has
        /// to come before TestWhereBIsC, which may replace the hhea ascender, descender and line
        /// gap. It also has to come before IsLocalPngUrl, which needs numberOfHMetrics to size the
        /// width array.
        /// </summary>
        private void WhenCompleteDo()
        {
            RemoveParent();
            EmitTryBody();
            UnpackTask();
            TestWhereBIsC();
            IsLocalPngUrl();
        }

        /// <summary>
        /// Steps needed for every font scanned: the directory, the names (family list and strings),
        /// and head (units per em, bounding box, style bits and loca format).
        /// </summary>
        private void ToCommand()
        {
            SetCursor();
            MergeEnd();
            FreezeList();
        }

        /// <summary>
        /// Accessors for the offset table and a 16-byte directory record: the table count at +4 of
        /// the offset table, and a record's tag at +0, offset at +8 and length at +12.
        /// </summary>
        private ushort UsesVariable(uint pos)
        {
            return GetRoDataRVA(pos + 4);
        }
        private uint AutoPersist(uint pos)
        {
            return TestOkZero(pos);
        }

        private uint Respond(uint pos)
        {
            return TestOkZero(pos + 8);
        }

        private uint DeleteCore(uint pos)
        {
            return TestOkZero(pos + 12);
        }

        /// <summary>
        /// Turns a record's 32-bit tag back into four chars, high byte first. This gives the keys
        /// such as "CFF " and "OS/2" used in the directory lookups.
        /// </summary>
        private string AppendTypeName(uint currPos)
        {
            uint l = AutoPersist(currPos);
            return ((char)((l >> 24) & 0xff)).ToString(CultureInfo.InvariantCulture) +
                ((char)((l >> 16) & 0xff)).ToString(CultureInfo.InvariantCulture) +
                ((char)((l >> 8) & 0xff)).ToString(CultureInfo.InvariantCulture) +
                ((char)(l & 0xff)).ToString(CultureInfo.InvariantCulture);
        }
        #endregion
        /// <summary>
        /// Writes a 4-char tag as bytes at newFontPos. A tag of any other length throws
        /// ErrInvalidFont, and inside the checked block a char above 255 throws OverflowException.
        /// </summary>
        private static void Reactivate(string tag, byte[] newFont, int newFontPos, string fontname)
        {
            if (tag.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontname);
            for (uint i = 0; i < 4; i++)
            {
                checked { newFont[newFontPos + i] = (byte)tag[(int)i]; }
            }
        }

        /// <summary>
        /// Packs a 4-char tag into a uint with the first char in the top byte. Char i is shifted
        /// left by 24 - 8*i, so chars c0 c1 c2 c3 give c0&lt;&lt;24 | c1&lt;&lt;16 | c2&lt;&lt;8 |
        /// c3. Only the low byte of each char is kept.
        /// </summary>
        public static uint GetTextRun(string s, string originalName)
        {
            if (s.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, originalName);
            uint ret = 0;
            for (byte i = 0; i < s.Length; i++)
            {
                ret |= ((uint)((byte)(s[i])) << (24 - i * 8));
            }
            return ret;
        }

        /// <summary>
        /// Reads the name table: the record count at +2, the string storage offset at +4, and
        /// 12-byte records from +6. Each record holds platform, encoding, language, name ID, length
        /// and string offset. Only name IDs 0, 1, 2, 3, 5, 6, 8 and 13 are used.
        /// </summary>
        private void MergeEnd()
        {
            long nameStart = XmlCData["name"].ProgramEnd;

            int numberOfRecords = GetRoDataRVA(nameStart + 2);
            int stringOffset = GetRoDataRVA(nameStart + 4);

            // All strings start empty, so a font lacking a record reports an empty string instead
            // of the previous font's value.
            IDENTIFIER = string.Empty;
            XmlData2 = string.Empty;
            AuthDigest401 = string.Empty;
            TheUrl = string.Empty;
            GetOrPost = string.Empty;
            UrlSuffix = string.Empty;
            PriClassBase = string.Empty;
            TraceSwitch = string.Empty;


            // These flags make Windows language 1033 records win over Mac Roman ones in either
            // order. Mac records fill the PostScript name, family, subfamily and unique ID only
            // while the matching flag is unset. fullNameDone is set by both the family and the
            // unique-ID records.
            bool uniqueIdDone = false;
            bool fullNameDone = false;
            bool postSet = false;

            // Collects family names in every Windows language, plus Mac Roman ones until a Windows
            // 1033 family or unique ID is seen. Duplicates are dropped.
            List<string> names = new List<string>();

            long headStart = nameStart + 6;
            for (int i = 0; i < numberOfRecords; i++)
            {
                int nameId = GetRoDataRVA(headStart + 6);
                if (nameId == 6 || nameId == 1 || nameId == 2 || nameId == 3 || nameId == 0 || nameId == 8 || nameId == 13 || nameId == 5)
                {
                    int platformId = GetRoDataRVA(headStart);
                    int encodingId = GetRoDataRVA(headStart + 2);
                    int languageId = GetRoDataRVA(headStart + 4);
                    int length = GetRoDataRVA(headStart + 8);
                    int strOffset = GetRoDataRVA(headStart + 10);
                    // Windows Unicode records. A language 1033 record always overwrites, including
                    // a value taken earlier from a Mac record. Family names in other languages are
                    // only added to the list.
                    if (platformId == 3 && encodingId == 1)
                    {
                        if (nameId == 6) //PostScript name
                        {
                            if (languageId == 1033)
                            {
                                IDENTIFIER = FireIn(nameStart + stringOffset + strOffset, length);
                                uniqueIdDone = true;
                            }
                        }
                        else if (nameId == 1) //Font family
                        {
                            string res = FireIn(nameStart + stringOffset + strOffset, length);
                            if (!names.Contains(res))
                                names.Add(res);

                            if (languageId == 1033)
                            {
                                XmlData2 = res;
                                fullNameDone = true;
                            }
                        }
                        else if (nameId == 2) //Subfamily
                        {
                            if (languageId == 1033)
                            {
                                AuthDigest401 = FireIn(nameStart + stringOffset + strOffset, length);
                                postSet = true;
                            }
                        }
                        else if (nameId == 3) //Unique identifier
                        {
                            if (languageId == 1033)
                            {
                                TheUrl = FireIn(nameStart + stringOffset + strOffset, length);
                                fullNameDone = true;
                            }
                        }
                        else if (nameId == 0 && languageId == 1033)
                        {
                            GetOrPost = FireIn(nameStart + stringOffset + strOffset, length);
                        }
                        else if (nameId == 8 && languageId == 1033)
                        {
                            UrlSuffix = FireIn(nameStart + stringOffset + strOffset, length);
                        }
                        else if (nameId == 13 && languageId == 1033)
                        {
                            PriClassBase = FireIn(nameStart + stringOffset + strOffset, length);
                        }
                        else if (nameId == 5 && languageId == 1033)
                        {
                            TraceSwitch = FireIn(nameStart + stringOffset + strOffset, length);
                        }
                    }
                    if (platformId == 1 && encodingId == 0) //Mac Roman 
                    {
                        if (languageId == 0 && !uniqueIdDone && nameId == 6) //PostScript name
                        {
                            IDENTIFIER = PullComments(nameStart + stringOffset + strOffset, length);
                        }
                        else if (!fullNameDone && nameId == 1) //Font family
                        {
                            string res = PullComments(nameStart + stringOffset + strOffset, length);
                            if (!names.Contains(res))
                                names.Add(res);

                            if (languageId == 0)
                            {
                                XmlData2 = res;
                            }

                        }

                        // The Mac subfamily and unique ID are both gated by postSet, the flag that
                        // a Windows 1033 subfamily sets.
                        if (languageId == 0 && !postSet && nameId == 2) //Subfamily
                        {
                            AuthDigest401 = PullComments(nameStart + stringOffset + strOffset, length);
                        }
                        else if (languageId == 0 && !postSet && nameId == 3) //Unique identifier
                        {
                            TheUrl = PullComments(nameStart + stringOffset + strOffset, length);
                        }
                        if (nameId == 0 && GetOrPost.Length == 0)
                        {
                            GetOrPost = PullComments(nameStart + stringOffset + strOffset, length);
                        }
                        if (nameId == 8 && UrlSuffix.Length == 0)
                        {
                            UrlSuffix = PullComments(nameStart + stringOffset + strOffset, length);
                        }
                        if (nameId == 13 && PriClassBase.Length == 0)
                        {
                            PriClassBase = PullComments(nameStart + stringOffset + strOffset, length);
                        }
                        if (nameId == 5 && TraceSwitch.Length == 0)
                        {
                            TraceSwitch = PullComments(nameStart + stringOffset + strOffset, length);
                        }
                    }
                }

                // Name records are 12 bytes each.
                headStart += 12;
            }

            CurrentStatus = names.ToArray();
        }

        /// <summary>
        /// Reads head: units per em at +18, the bounding box at +36 to +42, macStyle at +44 and the
        /// loca format at +50.
        /// </summary>
        private void FreezeList()
        {
            long headStart = XmlCData["head"].ProgramEnd;

            DebitedAmount = GetRoDataRVA(headStart + 18);
            InvalidCursor.FinishButton = TestMapDouble(headStart + 36);
            InvalidCursor.HostControl = TestMapDouble(headStart + 38);
            InvalidCursor.CharsLine = TestMapDouble(headStart + 40);
            InvalidCursor.CurLineEnd = TestMapDouble(headStart + 42);

            ushort macStyle = GetRoDataRVA(headStart + 44);
            if ((macStyle & 0x1) != 0)
                NotAuthorized |= 262144; //ForceBold
            if ((macStyle & 0x2) != 0)
                NotAuthorized |= 64; //Italic

            // Kept for CredFree, VariablesColor and CreateCtor, which step through loca by 4 bytes
            // when this is 1 and by 2 otherwise.
            AgentVar = GetRoDataRVA(headStart + 50);
        }

        /// <summary>
        /// Reads hhea: ascender at +4, descender at +6 and line gap at +8 as signed values, and
        /// numberOfHMetrics at +34.
        /// </summary>
        private void RemoveParent()
        {
            long headStart = XmlCData["hhea"].ProgramEnd;
            HTTOPRIGHT = GetRoDataRVA(headStart + 34);
            CommandLog = TestMapDouble(headStart + 4);
            InternalError = TestMapDouble(headStart + 6);
            Iscarded = TestMapDouble(headStart + 8);
        }

        /// <summary>
        /// Scans the cmap encoding records: the count at +2, then 8-byte records from +4 of
        /// platform, encoding and a 32-bit offset from the cmap start. One offset is kept per
        /// supported kind, and a later record of the same kind replaces an earlier one. Kinds that
        /// are absent stay -1.
        /// </summary>
        private void EmitTryBody()
        {
            long cmapPos = XmlCData["cmap"].ProgramEnd;
            int numberOfEncondingRecords = GetRoDataRVA(cmapPos + 2);

            long win31unicode = -1;
            long win31symbol = -1;
            long mac10unicode = -1;
            long win30symbol = -1;
            long unicode = -1;

            long currEncoding = cmapPos + 4;
            for (int i = 0; i < numberOfEncondingRecords; i++)
            {
                ushort platformId = GetRoDataRVA(currEncoding);
                int encodingId = GetRoDataRVA(currEncoding + 2);

                if (platformId == 3 && encodingId == 1)
                    win31unicode = TestOkZero(currEncoding + 4);

                if (platformId == 3 && encodingId == 10)
                    mac10unicode = TestOkZero(currEncoding + 4);

                if (platformId == 3 && encodingId == 0)
                    win30symbol = TestOkZero(currEncoding + 4);

                // Any platform 0 record counts, whatever its encoding.
                if (platformId == 0)
                    unicode = TestOkZero(currEncoding + 4);

                if (platformId == 1 && encodingId == 0)
                    win31symbol = TestOkZero(currEncoding + 4);
                currEncoding += 8;

            }

            GetInterface(cmapPos, unicode, win31unicode, win31symbol, win30symbol, mac10unicode);

            // The symbolic flag depends only on a platform 3, encoding 0 record being present,
            // even when a higher-priority subtable was loaded instead.
            if (win30symbol > 0)
            {
                NotAuthorized |= 4; //Symbolic
            }
            else
            {
                NotAuthorized |= 32; //Nonsymbolic
            }
        }

        /// <summary>
        /// Loads at most one subtable, the first present in this priority: (3,10) into ChainStack,
        /// (3,1) into Dinosaur, (3,0) into NewSegments, platform 0 into RecoveryAction and (1,0)
        /// into DefaultX. Offsets are added to the cmap start. An offset of 0 counts as absent,
        /// like -1. Only the (3,0) map masks codes with 255.
        /// </summary>
        private void GetInterface(long offset, long unicode, long win31unicode, long win31symbol, long win30symbol, long mac10unicode)
        {
            if (mac10unicode > 0)
            {
                GetList(ref ChainStack, offset + mac10unicode, 65535);
                return;
            }
            if (win31unicode > 0)
            {
                GetList(ref Dinosaur, offset + win31unicode, 65535);
                return;
            }
            if (win30symbol > 0)
            {
                GetList(ref NewSegments, offset + win30symbol, 255);
                return;
            }
            if (RecoveryAction == null && unicode > 0)
            {
                GetList(ref RecoveryAction, offset + unicode, 65535);
                return;
            }
            if (DefaultX == null && win31symbol > 0)
            {
                GetList(ref DefaultX, offset + win31symbol, 65535);
                return;
            }
        }

        /// <summary>
        /// Dispatches on the subtable format, read as a signed 16-bit value at its start. For
        /// formats other than 0, 4, 6 and 12 the map stays null. The font then has no character
        /// map: lookups fall to TestOneTwo and the subset drops cmap.
        /// </summary>
        private void GetList(ref SomethingA whichDict, long cmapSubPos, int longestName)
        {
            int cmapFormat = TestMapDouble(cmapSubPos);
            switch (cmapFormat)
            {
                case 0: //apple standard 1-to-1			
                    IsDataReader(out whichDict, cmapSubPos);
                    break;

                case 4: //win
                    FindLoadInNext(out whichDict, cmapSubPos, longestName);
                    break;

                case 6: //trimmed
                    FinilizeStatus(out whichDict, cmapSubPos);
                    break;

                case 12: //segmented
                    HandleCancel(out whichDict, cmapSubPos);
                    break;
            }
        }

        /// <summary>
        /// Format 0: 256 one-byte glyph ids from +6, indexed by character code. Zero ids are stored
        /// too.
        /// </summary>
        private void IsDataReader(out SomethingA cmap, long cmapSubPos)
        {
            cmap = new SomethingA(256);

            for (int i = 0; i < 256; i++)
            {
                cmap[i] = ForceCmd[cmapSubPos + 6 + i];
            }
        }

        /// <summary>
        /// Format 4: segCountX2 at +6, then parallel arrays of segCountX2 bytes each. End codes
        /// start at +14 and start codes follow a 2-byte pad at +16+segCountX2, then the idDelta
        /// array and finally the idRangeOffset array.
        /// </summary>
        private void FindLoadInNext(out SomethingA cmap, long cmapSubPos, int longestName)
        {
            cmap = new SomethingA(0);

            int segCountX2 = GetRoDataRVA(cmapSubPos + 6);
            // i is a byte offset into each array, advancing 2 per segment. Stored codes are masked
            // with longestName: for the (3,0) map, 255 turns code 0xF041 into 0x41.
            for (int i = 0; i < segCountX2; i += 2)
            {
                int endCode = GetRoDataRVA(cmapSubPos + 14 + i);
                int startCode = GetRoDataRVA(cmapSubPos + segCountX2 + 16 + i);
                long idOffsetPos = cmapSubPos + segCountX2 + segCountX2 + segCountX2 + 16 + i;
                int idOffset = GetRoDataRVA(idOffsetPos);
                int idDelta = TestMapDouble(cmapSubPos + segCountX2 + segCountX2 + 16 + i);

                // With a range offset, the glyph id sits idRangeOffset + 2*(code - start) bytes
                // past the position of that offset word itself. Positions past the data give 0,
                // which means no glyph.
                if (idOffset != 0)
                {
                    for (int j = startCode; j <= endCode; j++)
                    {
                        int tableOffset = checked(idOffset + (j - startCode) * 2 + (int)idOffsetPos);

                        int glyphIndex = 0;
                        if (tableOffset < ForceCmd.Length)
                            glyphIndex = GetRoDataRVA(tableOffset);

                        if (glyphIndex > 0)
                        {
                            // The delta wraps modulo 65536: with idDelta -29, a glyph id of 65
                            // becomes 36.
                            int val = checked((glyphIndex + idDelta) & 0xffff);
                            if (val > 0)
                                cmap[j & longestName] = val;
                        }
                    }
                }
                else
                {
                    // Without a range offset the glyph is code + idDelta modulo 65536; for
                    // example, start 32 with delta -29 maps codes 32..126 to 3..97. A 0xFFFF
                    // segment with delta 1 wraps to 0 and is dropped by the val > 0 test.
                    for (int j = startCode; j <= endCode; j++)
                    {
                        int val = checked((j + idDelta) & 0xffff);
                        if (val > 0)
                            cmap[j & longestName] = val;
                    }
                }
            }
        }

        /// <summary>
        /// Format 6: a dense run of entryCount glyph ids from +10 for codes from firstCode onward.
        /// For example, firstCode 32 with three entries sets codes 32, 33 and 34.
        /// </summary>
        private void FinilizeStatus(out SomethingA cmap, long cmapSubPos)
        {
            int firstCode = GetRoDataRVA(cmapSubPos + 6);
            int entryCount = GetRoDataRVA(cmapSubPos + 8);
            cmap = new SomethingA(entryCount);

            for (int i = 0; i < entryCount; i++)
            {
                checked { cmap[firstCode + i] = (int)GetRoDataRVA(cmapSubPos + 10 + i * 2); }
            }
        }

        /// <summary>
        /// Format 12: the group count at +12, then 12-byte groups from +16 of start code, end code
        /// and start glyph, read as signed 32-bit values. Each code maps to the start glyph plus
        /// its distance from the start code, so start 100, end 102 and glyph 7 give 100→7, 101→8
        /// and 102→9. With no groups the map is left empty.
        /// </summary>
        private void HandleCancel(out SomethingA cmap, long cmapSubPos)
        {
            cmap = new SomethingA(0);

            uint numSeqGroups = TestOkZero(cmapSubPos + 12);
            if (numSeqGroups == 0)
                return;

            for (uint i = 0; i < numSeqGroups; i++)
            {
                int allDone = Route6(cmapSubPos + 16 + (long)checked(12 * i));
                int finalSet = Route6(cmapSubPos + 16 + 4 + (long)checked(12 * i));
                int lastOp = Route6(cmapSubPos + 16 + 8 + (long)checked(12 * i));

                for (int j = allDone; j <= finalSet; j++)
                {
                    cmap[j] = checked(lastOp + j - allDone);
                }
            }
        }

        /// <summary>
        /// Reads post: the italic angle as 16.16 fixed at +4, underline position at +8 and
        /// thickness at +10, and isFixedPitch at +12. The low bit of isFixedPitch is ORed into the
        /// flags as value 1.
        /// </summary>
        private void UnpackTask()
        {
            long mapEventPos = XmlCData["post"].ProgramEnd;

            SchemaChngd = BindGroupBy(mapEventPos + 4);
            ProductFormula = TestMapDouble(mapEventPos + 8);
            OrigSize = TestMapDouble(mapEventPos + 10);
            uint isFixedPitch = TestOkZero(mapEventPos + 12);
            NotAuthorized |= (int)checked((byte)(isFixedPitch & 1));
        }

        /// <summary>
        /// OS/2 is optional. Without it, the hhea metrics stay, and cap height, strikeout values
        /// and QueryFailure keep their defaults.
        /// </summary>
        private void TestWhereBIsC()
        {
            PdbWriter os2Item;
            if (!XmlCData.TryGetValue("OS/2", out os2Item))
                return;
            long os2Pos = os2Item.ProgramEnd;
            ushort t2version = GetRoDataRVA(os2Pos);
            int fsSelection = GetRoDataRVA(os2Pos + 8);
            // Compares the low four bits of the 16-bit word at +8 with 2.
            QueryFailure = (fsSelection & 15) == 2;
            Exprs = TestMapDouble(os2Pos + 26);
            PostActions = TestMapDouble(os2Pos + 28);
            // The class is the high byte of the word at +30. Classes 1 to 7 add flag 2, class 12
            // adds 4 and class 10 adds 8.
            byte sFamilyClass = (byte)(TestMapDouble(os2Pos + 30) >> 8);
            if (sFamilyClass < 8 && sFamilyClass > 0)
            {
                NotAuthorized |= 2;
            }
            if (sFamilyClass == 12)
            {
                NotAuthorized |= 4;
            }
            if (sFamilyClass == 10)
            {
                NotAuthorized |= 8;
            }
            // The typo ascender, descender and line gap replace the hhea values only when they
            // have the expected sign. Zero typo values therefore leave the hhea values in place.
            int sTypoAscender = TestMapDouble(os2Pos + 68);
            if (sTypoAscender > 0)
                CommandLog = sTypoAscender;
            int sTypoDescender = TestMapDouble(os2Pos + 70);
            if (sTypoDescender < 0)
                InternalError = sTypoDescender;
            int sTypoLineGap = TestMapDouble(os2Pos + 72);
            if (sTypoLineGap > 0)
                Iscarded = sTypoLineGap;

            // Cap height at +88 is read only for table versions above 1.
            if (t2version > 1)
            {
                Layer = TestMapDouble(os2Pos + 88);
            }
        }

        /// <summary>
        /// Reads the advance width of each of the first numberOfHMetrics glyphs. It takes the first
        /// 2 bytes of every 4-byte metric and skips the lsb.
        /// </summary>
        private void IsLocalPngUrl()
        {
            ulong hMetricsPos = XmlCData["hmtx"].ProgramEnd;
            InvalidMinute = new int[HTTOPRIGHT];

            long currPos = (long)hMetricsPos;
            for (int i = 0; i < HTTOPRIGHT; i++)
            {
                InvalidMinute[i] = TestMapDouble(currPos);
                currPos += 4;
            }
        }

        /// <summary>
        /// Reads kern: the subtable count at +2, then subtables from +4, each with its length at +2
        /// used to reach the next one. Only subtables whose format byte at +4 is 0 and whose
        /// coverage byte at +5 has bit 0 set and bit 1 clear are loaded.
        /// </summary>
        private void AskForName()
        {
            PdbWriter kerningItem;
            if (!XmlCData.TryGetValue("kern", out kerningItem))
                return;
            long kernPos = kerningItem.ProgramEnd;

            int numTables = GetRoDataRVA(kernPos + 2);
            long currPos = kernPos + 4;

            for (int i = 0; i < numTables; i++)
            {
                byte kernPair = ForceCmd[currPos + 4];
                int coverage = ForceCmd[currPos + 5];

                int length = GetRoDataRVA(currPos + 2);
                if (kernPair == 0 && (coverage & 3) == 1) //all others will just mess up things.
                    PrependTime(currPos + 6);

                currPos += length;
            }
        }

        /// <summary>
        /// Loads the GDEF, GSUB and GPOS data on first call. Each field is set to an empty object
        /// before its table is read, so a font lacking the table is not searched again. It must run
        /// before AddMethodLists and GenerateCode, which otherwise skip positioning and
        /// substitution.
        /// </summary>
        internal void NoMagic()
        {
            if (Months == null)
                DrawPixbuf();
            if (NancyAssembly == null)
                OpenProcess();
            if (WorkerBuses == null)
                SeqToArray();
        }

        /// <summary>
        /// Creates the kerning map once and fills it from kern. A font without kern keeps an empty,
        /// non-null map.
        /// </summary>
        internal void StartReceiving()
        {
            if (LogPos == null)
            {
                LogPos = new OptionContext();
                AskForName();
            }
        }

        /// <summary>
        /// Kerning format 0: the pair count at pos, then 6 more header bytes, then 6-byte records
        /// of left glyph, right glyph and signed value. Records are keyed by ArgumentHelper.Chained
        /// of the two glyphs, and a repeated pair keeps the last value.
        /// </summary>
        private void PrependTime(long pos)
        {
            int numPairs = GetRoDataRVA(pos);

            long currPos = pos + 8;

            for (int i = 0; i < numPairs; i++)
            {
                checked { LogPos[ArgumentHelper.Chained(GetRoDataRVA(currPos), GetRoDataRVA(currPos + 2))] = (int)TestMapDouble(currPos + 4); }
                currPos += 6;
            }
        }

        /// <summary>
        /// GDEF data, null until NoMagic runs.
        /// </summary>
        private CrudReport Months;

        /// <summary>
        /// Accepts only GDEF major version 1 with minor 0 to 3. The class definition whose offset
        /// is stored at +4 is parsed only when that offset is nonzero; otherwise Months stays
        /// empty.
        /// </summary>
        private void DrawPixbuf()
        {
            Months = new CrudReport();
            PdbWriter gdefItem;
            if (!XmlCData.TryGetValue("GDEF", out gdefItem))
                return;
            long gdefPos = gdefItem.ProgramEnd;

            int majorVersion = GetRoDataRVA(gdefPos);
            if (majorVersion != 1) return; //We can't process it so we ignore it.
            int minorVersion = GetRoDataRVA(gdefPos + 2);
            if (minorVersion > 3) return;
            int offset = GetRoDataRVA(gdefPos + 4);
            if (offset > 0)
                Months.InjectNodes = PushTail(gdefPos + offset);
        }

        /// <summary>
        /// GSUB data. Null means NoMagic has not run, which AddMethodLists and ShouldEndWith test.
        /// </summary>
        private QueryOperator NancyAssembly;
        private void OpenProcess()
        {
            NancyAssembly = new QueryOperator();
            // SetWriteRole parses each GSUB lookup subtable.
            GotCallback("GSUB", SetWriteRole, NancyAssembly);
        }

        /// <summary>
        /// GPOS data, null until NoMagic. Download parses each of its lookup subtables, and
        /// GenerateCode tests this field.
        /// </summary>
        private Traced WorkerBuses;
        private void SeqToArray()
        {
            WorkerBuses = new Traced();
            GotCallback("GPOS", Download, WorkerBuses);
        }

        /// <summary>
        /// Shared reader for GSUB and GPOS, whose headers have the same layout. Only versions 1.0
        /// and 1.1 are read, with 16-bit offsets from the table start to the script list (+4),
        /// feature list (+6) and lookup list (+8). f parses one lookup subtable and differs per
        /// table. Unsupported versions leave lookups empty.
        /// </summary>
        private void GotCallback(string tag, Action<long, int, AddSeats, ushort> f, LeafUQuad lookups)
        {
            PdbWriter gposItem;
            if (!XmlCData.TryGetValue(tag, out gposItem))
                return;
            long gposPos = gposItem.ProgramEnd;

            int majorVersion = GetRoDataRVA(gposPos);
            if (majorVersion != 1) return; //We can't process it so we ignore it. 
            int minorVersion = GetRoDataRVA(gposPos + 2);
            if (minorVersion != 0 && minorVersion != 1) return;
            int scriptListOffset = GetRoDataRVA(gposPos + 4);
            int featureListOffset = GetRoDataRVA(gposPos + 6);
            int lookupListOffset = GetRoDataRVA(gposPos + 8);
            WriteVariables(gposPos + scriptListOffset, lookups.ReloadTimer);
            GetSystemStats(gposPos + featureListOffset, lookups.CallVirt);
            RunDecodeTest(gposPos + lookupListOffset, lookups.Postfix, f);
        }

        /// <summary>
        /// Script list: the count, then 6-byte records of tag and offset from the list start,
        /// starting at +2.
        /// </summary>
        private void WriteVariables(long scriptPos, ReactiveObject scriptList)
        {
            int numEntities = GetRoDataRVA(scriptPos);

            scriptList.CreateElement(numEntities);

            for (int i = 0; i < numEntities; i++)
            {
                IsFromAssembly(scriptPos, 2 + i * 6, scriptList[i]);
            }
        }

        /// <summary>
        /// Stores the 4-byte tag as a uint and reads the script table at the record's offset, which
        /// is relative to the script list.
        /// </summary>
        private void IsFromAssembly(long scriptListPos, long scriptRecordPos, HtmlHelpers scriptTable)
        {
            scriptTable.OverlayStatic = TestOkZero(scriptListPos + scriptRecordPos);
            ushort scriptOffset = GetRoDataRVA(scriptListPos + scriptRecordPos + 4);
            GetSpaceAsync(scriptListPos + scriptOffset, scriptTable);
        }

        /// <summary>
        /// Reads only the default language system. An offset of 0 means the script has none, and
        /// scriptTable is left as it is. From the language system it takes the required feature
        /// index at +2 and the feature indices after the count at +4.
        /// </summary>
        private void GetSpaceAsync(long scriptPos, HtmlHelpers scriptTable)
        {
            int defaultLangSys = GetRoDataRVA(scriptPos);
            if (defaultLangSys == 0) return;

            long defaultLangSysPos = scriptPos + defaultLangSys;
            scriptTable.NdProperty = GetRoDataRVA(defaultLangSysPos + 2);
            ushort featureIndexCount = GetRoDataRVA(defaultLangSysPos + 4);
            ushort[] featureIndex = new ushort[featureIndexCount];
            for (int i = 0; i < featureIndexCount; i++)
            {
                featureIndex[i] = GetRoDataRVA(defaultLangSysPos + 6 + i * 2);
            }
            scriptTable.TimeInsert(featureIndex);
        }

        /// <summary>
        /// True once NoMagic has run, even for a font without a GSUB table.
        /// </summary>
        internal bool ShouldEndWith()
        {
            return NancyAssembly != null;
        }

        /// <summary>
        /// Feature list: the count, then 6-byte records of tag and offset, laid out like the script
        /// list.
        /// </summary>
        private void GetSystemStats(long featureListPos, FakeInputModel featureTable)
        {

            int featureCount = GetRoDataRVA(featureListPos);

            featureTable.NotExists(featureCount);

            for (int i = 0; i < featureCount; i++)
            {
                AddAndClause(featureListPos, 2 + i * 6, featureTable[i]);
            }
        }

        /// <summary>
        /// Stores the feature tag as a uint and reads the feature table at the record's offset from
        /// the feature list.
        /// </summary>
        private void AddAndClause(long featureListPos, long featureRecordPos, Attributable featureLookup)
        {
            featureLookup.KeyFilter = TestOkZero(featureListPos + featureRecordPos);
            ushort featureOffset = GetRoDataRVA(featureListPos + featureRecordPos + 4);
            SetShared(featureListPos + featureOffset, featureLookup);
        }

        /// <summary>
        /// Without loaded GSUB data, it calls TestQuartz558 on word instead of applying
        /// substitutions. The GDEF data is passed along with the GSUB lookups.
        /// </summary>
        internal void AddMethodLists(JsonTokenType word)
        {
            if (NancyAssembly == null)
            {
                word.TestQuartz558();
                return;
            }
            NancyAssembly.EnqueuWorkItem(word, Months);
        }

        /// <summary>
        /// GPOS counterpart of AddMethodLists. It also passes the advance widths from hmtx and the
        /// GDEF data.
        /// </summary>
        internal void GenerateCode(JsonTokenType parts)
        {
            if (WorkerBuses == null)
            {
                parts.TestQuartz558();
                return;
            }
            WorkerBuses.AddFormField(parts, InvalidMinute, 0, Months);
        }

        /// <summary>
        /// Feature table: the lookup count at +2 and lookup list indices from +4. The word at +0 is
        /// not read.
        /// </summary>
        private void SetShared(long featureListPos, Attributable featureLookup)
        {
            ushort lookupCount = GetRoDataRVA(featureListPos + 2);
            ushort[] lookupListIndex = new ushort[lookupCount];
            for (int i = 0; i < lookupCount; i++)
            {
                lookupListIndex[i] = GetRoDataRVA(featureListPos + 4 + i * 2);
            }

            featureLookup.StartThread(lookupListIndex);
        }

        /// <summary>
        /// Lookup list: the count, then 16-bit offsets from the list start to each lookup.
        /// </summary>
        private void RunDecodeTest(long lookupListPos, LabelsRange lookupTable, Action<long, int, AddSeats, ushort> f)
        {
            int lookupCount = GetRoDataRVA(lookupListPos);

            lookupTable.AssertError(lookupCount);

            for (int i = 0; i < lookupCount; i++)
            {
                int lookupOffset = GetRoDataRVA(lookupListPos + 2 + i * 2);
                NeedsEscaping(lookupListPos + lookupOffset, lookupTable[i], f);
            }
        }

        /// <summary>
        /// Lookup table: type at +0, flag at +2, subtable count at +4, and subtable offsets from +6
        /// relative to the lookup. f receives the type and each subtable's index so it can pick the
        /// parser. Extension subtables later overwrite LineStartPos with the wrapped type.
        /// </summary>
        private void NeedsEscaping(long lookpPos, AddSeats fromLookup, Action<long, int, AddSeats, ushort> f)
        {
            ushort lookupType = GetRoDataRVA(lookpPos);
            fromLookup.LineStartPos = lookupType;
            fromLookup.LabelOutput = GetRoDataRVA(lookpPos + 2);
            int subTableCount = GetRoDataRVA(lookpPos + 4);
            fromLookup.CreateOptional(subTableCount);

            for (int i = 0; i < subTableCount; i++)
            {
                ushort subTableOffset = GetRoDataRVA(lookpPos + 6 + i * 2);
                f(lookpPos + subTableOffset, i, fromLookup, lookupType);
            }
        }

        /// <summary>
        /// GSUB subtable dispatch by lookup type. Type 3 and types above 8 make no FindMemberRef
        /// call. posFormat is the subtable's first word and is passed to the parsers that handle
        /// several formats.
        /// </summary>
        private void SetWriteRole(long subTablePos, int subTableIndex, AddSeats fromLookup, ushort lookupType)
        {
            ushort posFormat = GetRoDataRVA(subTablePos);
            switch (lookupType)
            {
                case 1://single
                    NullSubstitute(subTablePos, subTableIndex, fromLookup, posFormat);
                    break;

                case 2: //Multiple
                    ExceptionGuard(subTablePos, subTableIndex, fromLookup);
                    break;

                case 4://Ligature
                    ClearLocation(subTablePos, subTableIndex, fromLookup);
                    break;

                case 5://Context
                    MembersBuiltin(subTablePos, subTableIndex, fromLookup, posFormat);
                    break;

                case 6://Chaining context
                    CreateRouteUrl(subTablePos, subTableIndex, fromLookup, posFormat);
                    break;

                case 7:
                    CompleteChunk(subTablePos, subTableIndex, fromLookup);
                    break;
                case 8:
                    CollapseText(subTablePos, subTableIndex, fromLookup);
                    break;
            }
        }

        /// <summary>
        /// Format 1 stores a coverage, whose offset is at +2, and one signed delta at +4. Format 2
        /// stores the coverage and a list of substitute glyphs, counted at +4 and read from +6.
        /// Other formats add nothing.
        /// </summary>
        private void NullSubstitute(long subTablePos, int subTableIndex, AddSeats fromLookup, ushort posFormat)
        {
            switch (posFormat)
            {
                case 1:
                    ChainImported a1 = new ChainImported();
                    fromLookup.FindMemberRef(subTableIndex, a1);
                    a1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

                    a1.Module32 = TestMapDouble(subTablePos + 4);

                    break;

                case 2:
                    ThreadSafeList c1 = new ThreadSafeList();
                    fromLookup.FindMemberRef(subTableIndex, c1);
                    c1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

                    int valueCount = GetRoDataRVA(subTablePos + 4);
                    c1.TypeChar(valueCount);
                    for (int i = 0; i < valueCount; i++)
                    {
                        c1.Test3655Case2(i, TestMapDouble(subTablePos + 6 + i * 2));
                    }
                    break;

            }

        }

        /// <summary>
        /// Type 2: coverage, a sequence count at +4 and one sequence offset per entry from +6. Each
        /// sequence is a glyph count followed by that many glyph ids.
        /// </summary>
        private void ExceptionGuard(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            AzureADHeader c1 = new AzureADHeader();
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

            int pairSetCount = GetRoDataRVA(subTablePos + 4);
            c1.AddFilter(pairSetCount);

            for (int i = 0; i < pairSetCount; i++)
            {
                int pairSetOffset = GetRoDataRVA(subTablePos + 6 + i * 2);

                int pairValueCount = GetRoDataRVA(subTablePos + pairSetOffset);
                ushort[] pairSet = new ushort[pairValueCount];
                for (int j = 0; j < pairValueCount; j++)
                {
                    pairSet[j] = GetRoDataRVA(subTablePos + pairSetOffset + 2 + j * 2);
                }

                c1.GetBoundaries(i, pairSet);
            }
        }

        /// <summary>
        /// Type 4: coverage, a set count at +4 and set offsets from +6. Each set is an entry count
        /// followed by offsets relative to the set. Each entry holds a result glyph at +0, a
        /// component count at +2, and component count minus one glyph ids from +4.
        /// </summary>
        private void ClearLocation(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            XmlBamlText c1 = new XmlBamlText();
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

            int classCount = GetRoDataRVA(subTablePos + 4);
            c1.PeekMode(classCount);
            for (int i = 0; i < classCount; i++)
            {
                int markArrayOffset = GetRoDataRVA(subTablePos + 6 + i * 2);
                int markRecordCount = GetRoDataRVA(subTablePos + markArrayOffset);
                c1.TestTimeZone(i, markRecordCount);

                for (int j = 0; j < markRecordCount; j++)
                {
                    int anchorOffset = GetRoDataRVA(subTablePos + markArrayOffset + 2 + j * 2) + markArrayOffset;
                    ushort anchorFormat = GetRoDataRVA(subTablePos + anchorOffset);
                    int anchorXpos = GetRoDataRVA(subTablePos + anchorOffset + 2);
                    ushort[] asThrough = new ushort[anchorXpos - 1];
                    for (int k = 0; k < anchorXpos - 1; k++)
                    {
                        asThrough[k] = GetRoDataRVA(subTablePos + anchorOffset + 4 + k * 2);
                    }

                    c1.LookupType(i, j, asThrough, anchorFormat);
                }
            }
        }

        /// <summary>
        /// Context subtables, shared by GSUB type 5 and GPOS type 7. Formats 1 and 2 go to
        /// Test1Handler and format 3 to CompilePrelude; other formats are skipped.
        /// </summary>
        private void MembersBuiltin(long subTablePos, int subTableIndex, AddSeats fromLookup, ushort posFormat)
        {
            switch (posFormat)
            {
                case 1:
                    Test1Handler(subTablePos, subTableIndex, fromLookup, false);
                    break;

                case 2:
                    Test1Handler(subTablePos, subTableIndex, fromLookup, true);
                    break;

                case 3:
                    CompilePrelude(subTablePos, subTableIndex, fromLookup);
                    break;

            }
        }

        /// <summary>
        /// Reads format 1 rules (glyph-based) or, with isMark2, format 2 rules (class-based).
        /// Format 2 has a class definition offset at +4, which moves the set count and offsets 2
        /// bytes later through componentCountOffset. A set offset of 0 is skipped. Each rule has an
        /// input count at +0, a lookup record count at +2, input count minus one values from +4,
        /// then 4-byte lookup records.
        /// </summary>
        private void Test1Handler(long subTablePos, int subTableIndex, AddSeats fromLookup, bool isMark2)
        {
            int componentCountOffset = 0;
            TCoverageRangeComparer c1 = new TCoverageRangeComparer(isMark2);
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

            if (isMark2)
            {
                c1.LoadMembers(PushTail(subTablePos + GetRoDataRVA(subTablePos + 4)));
                componentCountOffset = 2;
            }

            int classCount = GetRoDataRVA(subTablePos + componentCountOffset + 4);
            c1.TestNames(classCount);
            for (int i = 0; i < classCount; i++)
            {
                int markAnchorOffset = GetRoDataRVA(subTablePos + componentCountOffset + 6 + i * 2);
                if (markAnchorOffset != 0)
                {
                    int markArrayOffset = GetRoDataRVA(subTablePos + markAnchorOffset);
                    c1.TestHsla(i, markArrayOffset);

                    for (int j = 0; j < markArrayOffset; j++)
                    {
                        int anchorOffset = GetRoDataRVA(subTablePos + markAnchorOffset + 2 + j * 2) + markAnchorOffset;
                        ushort anchorFormat = GetRoDataRVA(subTablePos + anchorOffset);
                        int anchorXpost = GetRoDataRVA(subTablePos + anchorOffset + 2);
                        ushort[] asThrough = new ushort[anchorFormat - 1];
                        for (int k = 0; k < anchorFormat - 1; k++)
                        {
                            asThrough[k] = GetRoDataRVA(subTablePos + anchorOffset + 4 + k * 2);
                        }

                        // Lookup records start right after the input values; for example, an input
                        // count of 3 puts them at rule + 4 + 4, that is rule + 8.
                        long len = subTablePos + anchorOffset + 4 + (anchorFormat - 1) * 2;
                        WebApiConfig[] max = new WebApiConfig[anchorXpost];
                        for (int k = 0; k < anchorXpost; k++)
                        {
                            max[k].StreamMetadata = GetRoDataRVA(len + k * 4);
                            max[k].StartOnLoad = GetRoDataRVA(len + k * 4 + 2);
                        }

                        c1.GetLuisResult(i, j, null, asThrough, null, max);
                    }
                }
            }
        }

        /// <summary>
        /// Format 3: input count at +2, lookup record count at +4, one coverage offset per input
        /// position from +6, and the 4-byte lookup records right after those offsets.
        /// </summary>
        private void CompilePrelude(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            ProjectsSample c1 = new ProjectsSample();
            fromLookup.FindMemberRef(subTableIndex, c1);
            int componentCount = GetRoDataRVA(subTablePos + 2);
            c1.PutUser(componentCount);
            for (int i = 0; i < componentCount; i++)
            {
                long attachmentOffset = GetRoDataRVA(subTablePos + 6 + i * 2);
                c1.BuildNodeModel(i, WriteAndRead(subTablePos + attachmentOffset));
            }

            long anchorPos = subTablePos + 6 + componentCount * 2;

            int classCount = GetRoDataRVA(subTablePos + 4);
            c1.ClearChanges(classCount);
            TestIPv6(c1.SetConsoleMode, anchorPos, classCount);
        }

        /// <summary>
        /// Chained context subtables, shared by GSUB type 6 and GPOS type 8, dispatched by format.
        /// </summary>
        private void CreateRouteUrl(long subTablePos, int subTableIndex, AddSeats fromLookup, ushort markClassPos)
        {
            switch (markClassPos)
            {
                case 1:
                    GetSessions(subTablePos, subTableIndex, fromLookup, false);
                    break;

                case 2:
                    GetSessions(subTablePos, subTableIndex, fromLookup, true);
                    break;

                case 3:
                    ClearNextWrite(subTablePos, subTableIndex, fromLookup);
                    break;

            }
        }

        /// <summary>
        /// Format 2 adds three class definitions (backtrack at +4, input at +6, lookahead at +8),
        /// which moves the counts 6 bytes later. Each rule is read as four runs: backtrack count
        /// and ids, input count and count minus one ids, lookahead count and ids, then the lookup
        /// record count and 4-byte records. Each run's position follows from the previous count, so
        /// 2 backtrack ids put the input count at rule + 6.
        /// </summary>
        private void GetSessions(long subTablePos, int subTableIndex, AddSeats fromLookup, bool isMark2)
        {
            int componentCountOffset = 0;
            TCoverageRangeComparer c1 = new TCoverageRangeComparer(isMark2);
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

            if (isMark2)
            {
                c1.SubscribeToAll(PushTail(subTablePos + GetRoDataRVA(subTablePos + 4)));
                c1.LoadMembers(PushTail(subTablePos + GetRoDataRVA(subTablePos + 6)));
                c1.GetRelatedData(PushTail(subTablePos + GetRoDataRVA(subTablePos + 8)));

                componentCountOffset = 6;
            }

            int classCount = GetRoDataRVA(subTablePos + componentCountOffset + 4);
            c1.TestNames(classCount);
            for (int i = 0; i < classCount; i++)
            {
                int compArrayOffset = GetRoDataRVA(subTablePos + componentCountOffset + 6 + i * 2);
                if (compArrayOffset != 0)
                {
                    int compCount = GetRoDataRVA(subTablePos + compArrayOffset);
                    c1.TestHsla(i, compCount);
                    for (int j = 0; j < compCount; j++)
                    {
                        int anchorOffset = GetRoDataRVA(subTablePos + compArrayOffset + 2 + j * 2) + compArrayOffset;
                        long basePos = subTablePos + anchorOffset;
                        ushort anchorFormat = GetRoDataRVA(basePos);
                        ushort[] markIndex = new ushort[anchorFormat];
                        for (int l = 0; l < anchorFormat; l++)
                        {
                            markIndex[l] = GetRoDataRVA(basePos + 2 + l * 2);
                        }

                        long basePos1 = basePos + 2 + anchorFormat * 2;
                        ushort basePosCount1 = GetRoDataRVA(basePos1);
                        ushort[] baseIndex = new ushort[basePosCount1 - 1];
                        for (int l = 0; l < basePosCount1 - 1; l++)
                        {
                            baseIndex[l] = GetRoDataRVA(basePos1 + 2 + l * 2);
                        }

                        long basePos2 = basePos1 + 2 + (basePosCount1 - 1) * 2;
                        ushort basePosCount2 = GetRoDataRVA(basePos2);
                        ushort[] uBaseIndex = new ushort[basePosCount2];
                        for (int l = 0; l < basePosCount2; l++)
                        {
                            uBaseIndex[l] = GetRoDataRVA(basePos2 + 2 + l * 2);
                        }

                        long basePos3 = basePos2 + 2 + basePosCount2 * 2;
                        ushort anchorCount1 = GetRoDataRVA(basePos3);
                        WebApiConfig[] max = new WebApiConfig[anchorCount1];
                        for (int l = 0; l < anchorCount1; l++)
                        {
                            max[l].StreamMetadata = GetRoDataRVA(basePos3 + 2 + l * 4);
                            max[l].StartOnLoad = GetRoDataRVA(basePos3 + 2 + l * 4 + 2);
                        }

                        c1.GetLuisResult(i, j, markIndex, baseIndex, uBaseIndex, max);
                    }
                }
            }
        }

        /// <summary>
        /// Format 3: three coverage-offset arrays (backtrack, input, lookahead), each preceded by
        /// its count, then the lookup records. Each array's position is computed from the previous
        /// count; for example, 2 backtrack coverages put the input count at +4 + 4 = +8.
        /// </summary>
        private void ClearNextWrite(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            ProjectsSample c1 = new ProjectsSample();
            fromLookup.FindMemberRef(subTableIndex, c1);
            int basePosCount = GetRoDataRVA(subTablePos + 2);
            c1.UpdateNonce(basePosCount);
            for (int i = 0; i < basePosCount; i++)
            {
                long baseRecordOffset = GetRoDataRVA(subTablePos + 4 + i * 2);
                c1.IsUnresolved(i, WriteAndRead(subTablePos + baseRecordOffset));
            }

            long markArrayPos = subTablePos + 4 + basePosCount * 2;
            int componentCount = GetRoDataRVA(markArrayPos);
            c1.PutUser(componentCount);
            for (int i = 0; i < componentCount; i++)
            {
                long basePos = GetRoDataRVA(markArrayPos + 2 + i * 2);
                c1.BuildNodeModel(i, WriteAndRead(subTablePos + basePos));
            }

            long anchorPos = markArrayPos + 2 + componentCount * 2;
            ushort anchorCount = GetRoDataRVA(anchorPos);
            c1.SetVisualLines(anchorCount);
            for (int i = 0; i < anchorCount; i++)
            {
                long anchorOffset = GetRoDataRVA(anchorPos + 2 + i * 2);
                c1.AssertMapCore(i, WriteAndRead(subTablePos + anchorOffset));
            }

            long classPos = anchorPos + 2 + anchorCount * 2;
            int classCount = GetRoDataRVA(classPos);
            c1.ClearChanges(classCount);
            TestIPv6(c1.SetConsoleMode, classPos + 2, classCount);
        }

        /// <summary>
        /// Extension subtable: the wrapped type at +2 and a 32-bit offset at +4 from this subtable.
        /// The real subtable is parsed with the wrapped type, which is recorded in LineStartPos. A
        /// wrapped type 7 is ignored, so the recursion stays one level deep.
        /// </summary>
        private void CompleteChunk(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            ushort posFormat = GetRoDataRVA(subTablePos + 2);
            if (posFormat == 7) return; //nested lookups not supported.
            fromLookup.LineStartPos = posFormat;
            long extensionOffset = TestOkZero(subTablePos + 4);
            SetWriteRole(subTablePos + extensionOffset, subTableIndex, fromLookup, posFormat);
        }

        /// <summary>
        /// Reverse chaining: a coverage, then backtrack coverages, lookahead coverages and
        /// substitute glyphs, each array counted by the 16-bit word before it.
        /// </summary>
        private void CollapseText(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            ChannelID c1 = new ChannelID();
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

            int markCount = GetRoDataRVA(subTablePos + 4);
            c1.IsIntegerType(markCount);

            for (int i = 0; i < markCount; i++)
            {
                long markOffset = GetRoDataRVA(subTablePos + 6 + i * 2);
                c1.SignOut(i, WriteAndRead(subTablePos + markOffset));
            }

            long baseArrayPos = subTablePos + 6 + markCount * 2;
            int baseCount = GetRoDataRVA(baseArrayPos);
            c1.TestTryParse(baseCount);

            for (int i = 0; i < baseCount; i++)
            {
                long baseOffset = GetRoDataRVA(baseArrayPos + 2 + i * 2);
                c1.UnaryOperator(i, WriteAndRead(subTablePos + baseOffset));
            }

            long classArrayPos = baseArrayPos + 2 + baseCount * 2;
            int classCount = GetRoDataRVA(classArrayPos);
            c1.GetArrayRank(classCount);

            for (int i = 0; i < classCount; i++)
            {
                c1.RunIteration(i, GetRoDataRVA(classArrayPos + 2 + i * 2));
            }
        }

        /// <summary>
        /// Reads valueCount 4-byte records of two 16-bit values and hands each one to f with its
        /// index.
        /// </summary>
        private void TestIPv6(Action<int, WebApiConfig> f, long arrayPos, int valueCount)
        {
            for (int i = 0; i < valueCount; i++)
            {
                WebApiConfig p = default(WebApiConfig);
                p.StreamMetadata = GetRoDataRVA(arrayPos + i * 4);
                p.StartOnLoad = GetRoDataRVA(arrayPos + i * 4 + 2);
                f(i, p);
            }
        }
        /// <summary>
        /// GPOS subtable dispatch by lookup type. Types 4 and 6 share VisitRepeat, told apart by
        /// isMark2, and types 7 and 8 reuse the GSUB context parsers.
        /// </summary>
        private void Download(long subTablePos, int subTableIndex, AddSeats fromLookup, ushort lookupType)
        {
            ushort posFormat = GetRoDataRVA(subTablePos);
            switch (lookupType)
            {
                case 1://single
                    KeyDown1(subTablePos, subTableIndex, fromLookup, posFormat);
                    break;

                case 2: //Pair
                    GetModuleKind(subTablePos, subTableIndex, fromLookup, posFormat);
                    break;

                case 3://Cursive
                    FormatText(subTablePos, subTableIndex, fromLookup);
                    break;

                case 4://MarkBase
                    VisitRepeat(subTablePos, subTableIndex, fromLookup, false);
                    break;

                case 5://MarkLigature
                    SansInterface(subTablePos, subTableIndex, fromLookup);
                    break;

                case 6://MarkMark
                    VisitRepeat(subTablePos, subTableIndex, fromLookup, true);
                    break;

                case 7:
                    MembersBuiltin(subTablePos, subTableIndex, fromLookup, posFormat);
                    break;
                case 8:
                    CreateRouteUrl(subTablePos, subTableIndex, fromLookup, posFormat);
                    break;

                case 9:
                    GetSentences1(subTablePos, subTableIndex, fromLookup);
                    break;
            }
        }

        /// <summary>
        /// Reads a value format word and the value record that follows it directly.
        /// </summary>
        private PossibleMatch CalculateJDate(long valueFormatPos)
        {
            PossibleMatch ret = new PossibleMatch();

            ret.ProbeType = (DataApi)GetRoDataRVA(valueFormatPos);
            IsNonInputKey(valueFormatPos + 2, ref ret);

            return ret;
        }

        /// <summary>
        /// Reads the fields selected by ret's four format flags, in a fixed order and 2 bytes each,
        /// so the fields present are packed without gaps. For example, with only the second and
        /// fourth flags set, those fields come from pos and pos + 2.
        /// </summary>
        private void IsNonInputKey(long pos, ref PossibleMatch ret)
        {
            int currPos = 0;
            if (ret.r7fef5e0c3bc145ba858de4069fec694f)
            {
                ret.InString = TestMapDouble(pos + currPos);
                currPos += 2;
            }

            if (ret.h7f80395cbb7b4c02a05ee740d7edeae5)
            {
                ret.ShardID = TestMapDouble(pos + currPos);
                currPos += 2;
            }

            if (ret.o7adb19eb03644a5687b0dfc61d99e216)
            {
                ret.PhoneNumbers = TestMapDouble(pos + currPos);
                currPos += 2;
            }

            if (ret.cdf4f4ac554f14deb959ea60f10999a26)
            {
                ret.MaxStage = TestMapDouble(pos + currPos);
                currPos += 2;
            }
        }

        /// <summary>
        /// Reads an anchor at valueRecordPos + valueRecord: format at +0, x at +2, y at +4, and the
        /// word at +8 only when the format is IndexerSpec.FlagOverride. A zero offset returns
        /// TypeReference.DoAddTask instead.
        /// </summary>
        private TypeReference GenerateValue(long valueRecordPos, ushort valueRecord)
        {
            if (valueRecord == 0)
                return TypeReference.DoAddTask;

            TypeReference ret = new TypeReference();
            ret.MasterBus = (IndexerSpec)GetRoDataRVA(valueRecordPos + valueRecord);
            ret.JtMiter = TestMapDouble(valueRecordPos + valueRecord + 2);
            ret.CexTryCount = TestMapDouble(valueRecordPos + valueRecord + 4);
            if (ret.MasterBus == IndexerSpec.FlagOverride)
            {
                ret.GetConnection = GetRoDataRVA(valueRecordPos + valueRecord + 8);
            }

            return ret;
        }

        /// <summary>
        /// Mark array: the count, then 4-byte records of mark class and anchor offset, with anchor
        /// offsets relative to the mark array itself.
        /// </summary>
        private DoubleLiteral[] GetLines4(long subTablePos)
        {
            ushort valueCount = GetRoDataRVA(subTablePos);
            long addPos = subTablePos + 2;

            DoubleLiteral[] ret = new DoubleLiteral[valueCount];
            for (int i = 0; i < valueCount; i++)
            {
                ret[i].IsAdded = GetRoDataRVA(addPos);
                ret[i].PayBill = GenerateValue(subTablePos, GetRoDataRVA(addPos + 2));
                addPos += 4;
            }

            return ret;
        }
        private void KeyDown1(long subTablePos, int subTableIndex, AddSeats fromLookup, ushort posFormat)
        {
            switch (posFormat)
            {
                case 1:
                    CoreCharList1(subTablePos, subTableIndex, fromLookup);
                    break;

                case 2:
                    StaleQueries(subTablePos, subTableIndex, fromLookup);
                    break;

            }
        }

        /// <summary>
        /// Single positioning format 1: a coverage and one value record at +4 that applies to every
        /// covered glyph.
        /// </summary>
        private void CoreCharList1(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            BaseLuisAction c1 = new BaseLuisAction();
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));
            c1.ProjectWrite = CalculateJDate(subTablePos + 4);
        }

        /// <summary>
        /// Single positioning format 2: one value format at +4 for all records, the count at +6,
        /// and records from +8, each TakeShouldTake(valueFormat) bytes long.
        /// </summary>
        private void StaleQueries(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            FromString c1 = new FromString();
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));
            DataApi valueFormat = (DataApi)GetRoDataRVA(subTablePos + 4);
            int pairValueSize = PossibleMatch.TakeShouldTake(valueFormat);
            int pairValueCount = GetRoDataRVA(subTablePos + 6);
            c1.VariableRefB = new PossibleMatch[pairValueCount];
            long pos = subTablePos + 8;
            for (int i = 0; i < pairValueCount; i++)
            {
                c1.VariableRefB[i].ProbeType = valueFormat;
                IsNonInputKey(pos, ref c1.VariableRefB[i]);
                pos += pairValueSize;
            }
        }

        private void GetModuleKind(long subTablePos, int subTableIndex, AddSeats fromLookup, ushort posFormat)
        {
            switch (posFormat)
            {
                case 1:
                    CreateString(subTablePos, subTableIndex, fromLookup);
                    break;

                case 2:
                    SetAliases(subTablePos, subTableIndex, fromLookup);
                    break;
            }
        }

        /// <summary>
        /// Pair positioning format 1: two value formats, the pair set count at +8 and set offsets
        /// from +10. Each set is a count, then records of second glyph, value 1 and value 2, so a
        /// record takes 2 + size1 + size2 bytes.
        /// </summary>
        private void CreateString(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            ATransientSet c1 = new ATransientSet();
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

            DataApi valueFormat1 = (DataApi)GetRoDataRVA(subTablePos + 4);
            DataApi valueFormat2 = (DataApi)GetRoDataRVA(subTablePos + 6);
            int pairSetCount = GetRoDataRVA(subTablePos + 8);
            c1.EnumEvents(pairSetCount);
            for (int i = 0; i < pairSetCount; i++)
            {
                int pairPosOffset = GetRoDataRVA(subTablePos + 10 + i * 2);
                long pairPosPos = subTablePos + pairPosOffset;
                int pairValueCount = GetRoDataRVA(pairPosPos);
                c1.AsReadOnly(i, pairValueCount);
                long currPairValue = pairPosPos + 2;
                int pairValueSize = PossibleMatch.TakeShouldTake(valueFormat1);
                int pairValueSize2 = 2 + pairValueSize + PossibleMatch.TakeShouldTake(valueFormat2);

                for (int j = 0; j < pairValueCount; j++)
                {
                    c1.EqualsFunc[i][j].GroupColumns = GetRoDataRVA(currPairValue);
                    c1.EqualsFunc[i][j].SecureConfig.ProbeType = valueFormat1;
                    c1.EqualsFunc[i][j].OnMethod.ProbeType = valueFormat2;
                    IsNonInputKey(currPairValue + 2, ref c1.EqualsFunc[i][j].SecureConfig);
                    IsNonInputKey(currPairValue + 2 + pairValueSize, ref c1.EqualsFunc[i][j].OnMethod);
                    currPairValue += pairValueSize2;
                }
            }
        }

        /// <summary>
        /// Pair positioning format 2: class definitions for the first and second glyphs at +8 and
        /// +10, class counts at +12 and +14, and a matrix of class1 × class2 records from +16.
        /// Records have no glyph field, so each takes size1 + size2 bytes and GroupColumns is set
        /// to 0.
        /// </summary>
        private void SetAliases(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            ATransientSet c1 = new ATransientSet();
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

            DataApi valueFormat1 = (DataApi)GetRoDataRVA(subTablePos + 4);
            DataApi valueFormat2 = (DataApi)GetRoDataRVA(subTablePos + 6);
            c1.ShowVars(PushTail(subTablePos + GetRoDataRVA(subTablePos + 8)));
            c1.IsEolChar(PushTail(subTablePos + GetRoDataRVA(subTablePos + 10)));
            int pairSetCount = GetRoDataRVA(subTablePos + 12);
            int pairValueCount = GetRoDataRVA(subTablePos + 14);
            int pairValueSize = PossibleMatch.TakeShouldTake(valueFormat1);
            int pairValueSize2 = pairValueSize + PossibleMatch.TakeShouldTake(valueFormat2);
            c1.EnumEvents(pairSetCount);
            long currPairValue = subTablePos + 16;
            for (int i = 0; i < pairSetCount; i++)
            {
                c1.AsReadOnly(i, pairValueCount);
                for (int j = 0; j < pairValueCount; j++)
                {
                    c1.EqualsFunc[i][j].GroupColumns = 0;
                    c1.EqualsFunc[i][j].SecureConfig.ProbeType = valueFormat1;
                    c1.EqualsFunc[i][j].OnMethod.ProbeType = valueFormat2;
                    IsNonInputKey(currPairValue, ref c1.EqualsFunc[i][j].SecureConfig);
                    IsNonInputKey(currPairValue + pairValueSize, ref c1.EqualsFunc[i][j].OnMethod);
                    currPairValue += pairValueSize2;
                }
            }
        }

        /// <summary>
        /// Cursive: the count at +4, then an entry and an exit anchor offset per record, both
        /// relative to the subtable. Zero offsets give the empty anchor from GenerateValue.
        /// </summary>
        private void FormatText(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            GenericWriter c1 = new GenericWriter();
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.SWithMeta = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

            int entryExitCount = GetRoDataRVA(subTablePos + 4);
            c1.TestOutReplace(entryExitCount);
            long currPos = subTablePos + 6;
            for (int i = 0; i < entryExitCount; i++)
            {
                c1.TraceEvent(i, GenerateValue(subTablePos, GetRoDataRVA(currPos)));
                c1.ModifyBy(i, GenerateValue(subTablePos, GetRoDataRVA(currPos + 2)));
                currPos += 4;
            }
        }

        /// <summary>
        /// Mark-to-base (type 4) and mark-to-mark (type 6): two coverages, the class count at +6,
        /// the mark array at +8 and the base array at +10. The base array is a count followed by
        /// classCount anchor offsets per base, relative to the base array and read row by row.
        /// </summary>
        private void VisitRepeat(long subTablePos, int subTableIndex, AddSeats fromLookup, bool isMark2)
        {
            DockGroup c1 = new DockGroup(isMark2);
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.CchBuffer = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

            c1.AppsReadonly = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 4));

            int classCount = GetRoDataRVA(subTablePos + 6);
            c1.EnsureNoHoles(GetLines4(subTablePos + GetRoDataRVA(subTablePos + 8)));
            long baseArray = subTablePos + GetRoDataRVA(subTablePos + 10);

            long currRecord = baseArray;
            int markCount = GetRoDataRVA(currRecord);
            currRecord += 2;

            c1.SetMaxAge(markCount);
            for (int i = 0; i < markCount; i++)
            {
                c1.ToStringAux(i, classCount);

                for (int j = 0; j < classCount; j++)
                {
                    c1.GetETag(i, j, GenerateValue(baseArray, GetRoDataRVA(currRecord)));
                    currRecord += 2;
                }
            }
        }

        /// <summary>
        /// Mark-to-ligature: the ligature array holds offsets to attach tables. Each attach table
        /// has a component count, then classCount anchor offsets per component, relative to that
        /// attach table.
        /// </summary>
        private void SansInterface(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            DoublePoint c1 = new DoublePoint();
            fromLookup.FindMemberRef(subTableIndex, c1);
            c1.ConfigItems = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 2));

            c1.ScopeList = WriteAndRead(subTablePos + GetRoDataRVA(subTablePos + 4));

            int classCount = GetRoDataRVA(subTablePos + 6);
            c1.AnyVerb(GetLines4(subTablePos + GetRoDataRVA(subTablePos + 8)));

            long componentArray = subTablePos + GetRoDataRVA(subTablePos + 10);
            long currRecord = componentArray;
            int componentCount = GetRoDataRVA(currRecord);
            currRecord += 2;

            c1.Dequeue(componentCount);
            for (int i = 0; i < componentCount; i++)
            {
                ushort ligatureArrayOffset = GetRoDataRVA(currRecord);
                currRecord += 2;
                long ligatureArray = componentArray + ligatureArrayOffset;

                long currLigatureRecord = ligatureArray;
                ushort numLigatures = GetRoDataRVA(currLigatureRecord);
                currLigatureRecord += 2;

                c1.ExecuteActions(i, numLigatures);
                for (int j = 0; j < numLigatures; j++)
                {
                    c1.SetSparse(i, j, classCount);
                    for (int k = 0; k < classCount; k++)
                    {
                        c1.IndexerSetter(i, j, k, GenerateValue(ligatureArray, GetRoDataRVA(currLigatureRecord)));
                        currLigatureRecord += 2;
                    }
                }
            }

        }

        /// <summary>
        /// GPOS extension, read like CompleteChunk. A wrapped type 9 is ignored, so the recursion
        /// stays one level deep.
        /// </summary>
        private void GetSentences1(long subTablePos, int subTableIndex, AddSeats fromLookup)
        {
            ushort posFormat = GetRoDataRVA(subTablePos + 2);
            if (posFormat == 9) return;
            fromLookup.LineStartPos = posFormat;
            long extensionOffset = TestOkZero(subTablePos + 4);
            Download(subTablePos + extensionOffset, subTableIndex, fromLookup, posFormat);
        }
        #region Methods
        /// <summary>
        /// Coverage table: format 1 lists glyphs and format 2 lists ranges. Other formats give
        /// null.
        /// </summary>
        private ImportExpr WriteAndRead(long pos)
        {
            ushort coverageFormat = GetRoDataRVA(pos);
            switch (coverageFormat)
            {
                case 1:
                    return GetFunction(pos);

                case 2:
                    return FolderExists(pos);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Format 1: the glyph count at +2 and glyph ids from +4.
        /// </summary>
        private OrderDao GetFunction(long pos)
        {
            int numGlyphs = GetRoDataRVA(pos + 2);
            OrderDao ret = new OrderDao();
            ret.TryGetVal(numGlyphs);
            for (int i = 0; i < numGlyphs; i++)
            {
                ret.MapWithRemap3(i, GetRoDataRVA(pos + 4 + i * 2));
            }

            return ret;
        }

        /// <summary>
        /// Format 2: the range count at +2 and 6-byte records of start glyph, end glyph and
        /// starting coverage index.
        /// </summary>
        private CustomResolver FolderExists(long pos)
        {
            int rangeCount = GetRoDataRVA(pos + 2);

            CustomResolver ret = new CustomResolver();
            ret.WhenStopped(rangeCount);

            for (int i = 0; i < rangeCount; i++)
            {
                checked { ret.TestEquals(i, GetRoDataRVA(pos + 4 + i * 6), GetRoDataRVA(pos + 4 + i * 6 + 2), GetRoDataRVA(pos + 4 + i * 6 + 4)); }
            }

            return ret;
        }

        /// <summary>
        /// Class definition: format 1 or 2 is parsed, and any other format gives null.
        /// </summary>
        private SearchAddress PushTail(long pos)
        {
            switch (GetRoDataRVA(pos))
            {
                case 1:
                    return Create2(pos);

                case 2:
                    return CreatePointer(pos);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Format 1: the word at +2 is kept in CursorZoomPan, a count is at +4, and one class value
        /// per glyph follows from +6.
        /// </summary>
        private SearchAddress Create2(long pos)
        {
            ushort markClassCount = GetRoDataRVA(pos + 2);
            int markCoverageCount = GetRoDataRVA(pos + 4);
            TypeNameObject ret = new TypeNameObject();
            ret.CursorZoomPan = markClassCount;
            ret.TestFind(markCoverageCount);
            for (int i = 0; i < markCoverageCount; i++)
            {
                ret.BluePng(i, GetRoDataRVA(pos + 6 + i * 2));
            }

            return ret;
        }

        /// <summary>
        /// Format 2: the range count at +2 and 6-byte records of start glyph, end glyph and class.
        /// </summary>
        private SearchAddress CreatePointer(long pos)
        {
            int rangeCount = GetRoDataRVA(pos + 2);

            RgbFunction ret = new RgbFunction();
            ret.ReleaseObject(rangeCount);

            for (int i = 0; i < rangeCount; i++)
            {
                checked { ret.LogInfo(i, GetRoDataRVA(pos + 4 + i * 6), GetRoDataRVA(pos + 4 + i * 6 + 2), GetRoDataRVA(pos + 4 + i * 6 + 4)); }
            }

            return ret;
        }
        #endregion
        /// <summary>
        /// Scales the width that ArgumentHelper.TestBadInsert returns for index to a 1000-unit em;
        /// for example, 1024 in a 2048-unit font gives 500.
        /// </summary>
        public double LocateOrder(int index)
        {
            return (ArgumentHelper.TestBadInsert(index, InvalidMinute) * 1000d) / UnitsPerEm;
        }

        /// <summary>
        /// True when the active character map has an entry for g. The first non-null map decides,
        /// and with no map the result is false.
        /// </summary>
        public bool GetContexts(int g)
        {
            if (ChainStack != null)
            {
                if (!ChainStack.ContainsKey(g)) return false;
                return true;
            }

            if (Dinosaur != null)
            {
                if (!Dinosaur.ContainsKey(g)) return false;
                return true;
            }

            if (NewSegments != null)
            {
                if (!NewSegments.ContainsKey(g)) return false;
                return true;
            }

            if (RecoveryAction != null)
            {
                if (!RecoveryAction.ContainsKey(g)) return false;
                return true;
            }

            if (DefaultX != null)
            {
                if (!DefaultX.ContainsKey(g)) return false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Entry point that enables both the code-31 redirect and the substitute fallbacks in
        /// TestOneTwo.
        /// </summary>
        public int TestOkFalse(int g, bool unconditional, TPdfType encoding, HashSet<int> missingGlyphsTrace)
        {
            return EndOfLine5(g, unconditional, true, encoding, missingGlyphsTrace);
        }

        /// <summary>
        /// Maps a character code to a glyph id through the active map. Code 31 is looked up as 32
        /// once, with tracing and fallbacks turned off. A code that the map lacks goes to
        /// TestOneTwo for tracing and substitutes.
        /// </summary>
        public int EndOfLine5(int g, bool unconditional, bool recursive0x1f, TPdfType encoding, HashSet<int> missingGlyphsTrace)
        {
            if (g == 31 & recursive0x1f)
            {
                return EndOfLine5(32, false, false, encoding, missingGlyphsTrace);
            }

            if (ChainStack != null)
            {
                int nWin;
                if (!ChainStack.TryGetValue(g, out nWin))
                    return TestOneTwo(g, unconditional, recursive0x1f, encoding, missingGlyphsTrace);
                return nWin;
            }

            if (Dinosaur != null)
            {
                int n3Unicode;
                if (!Dinosaur.TryGetValue(g, out n3Unicode))
                    return TestOneTwo(g, unconditional, recursive0x1f, encoding, missingGlyphsTrace);
                return n3Unicode;
            }

            if (NewSegments != null)
            {
                int nSymbol;
                if (!NewSegments.TryGetValue(g, out nSymbol))
                    return TestOneTwo(g, unconditional, recursive0x1f, encoding, missingGlyphsTrace);
                return nSymbol;
            }

            if (RecoveryAction != null)
            {
                int nUnicode;
                if (!RecoveryAction.TryGetValue(g, out nUnicode))
                    return TestOneTwo(g, unconditional, recursive0x1f, encoding, missingGlyphsTrace);
                return nUnicode;
            }

            if (DefaultX != null)
            {
                int n3Symbol;
                if (!DefaultX.TryGetValue(g, out n3Symbol))
                    return TestOneTwo(g, unconditional, recursive0x1f, encoding, missingGlyphsTrace);
                return n3Symbol;
            }
            return TestOneTwo(g, unconditional, recursive0x1f, encoding, missingGlyphsTrace);
        }

        /// <summary>
        /// Reports a code once per missingGlyphsTrace set, only for codes above 31, and only when
        /// showTrace is set and trace listeners exist. For recursive calls with a non-default
        /// encoding, it tries code 63 unless the font has a (3,0) map, then code 32, and returns
        /// the first nonzero glyph. Those inner calls pass recursive false, so they end here with 0
        /// instead of looping.
        /// </summary>
        private int TestOneTwo(int g, bool showTrace, bool recursive0x1f, TPdfType encoding, HashSet<int> missingGlyphsTrace)
        {
            if (showTrace && FlexCelTrace.HasListeners && g > 31 && !missingGlyphsTrace.Contains(g))
            {
                missingGlyphsTrace.Add(g);
                FlexCelTrace.Write(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, FontName, g, Type1Point2.FetchDBRefAs(g)), FontName, g));
            }

            if (encoding != default(TPdfType) & recursive0x1f)
            {
                if (!AsUInt64())
                {
                    int neg = EndOfLine5(63, false, false, encoding, missingGlyphsTrace);
                    if (neg != 0)
                        return neg;
                }
                int res = EndOfLine5(32, false, false, encoding, missingGlyphsTrace);
                if (res != 0)
                    return res;
            }
            return 0;
        }

        /// <summary>
        /// Measures through ArgumentHelper.IsOverridden using widths, kerning and units per em.
        /// With fromCharlist set, kerning is loaded first; otherwise LogPos may still be null.
        /// </summary>
        public double GetTextLine(int[] charlist, bool fromCharlist, bool[] missingGlyphs)
        {
            if (fromCharlist)
            {
                StartReceiving();
            }

            return ArgumentHelper.IsOverridden(charlist, fromCharlist, InvalidMinute, LogPos, UnitsPerEm, missingGlyphs);
        }

        /// <summary>
        /// With no glyph set, the whole font is returned: the CFF table for CFF fonts, or the full
        /// data otherwise. With a set, CFF fonts are subset by ScreenBlendOp. TrueType fonts first
        /// get composite components added through CreateCtor, because LookupVar must see them, and
        /// then LoadFunctions rebuilds the file.
        /// </summary>
        public TChunkByteArray Invert(DomRegion subsetGlyphs)
        {
            if (subsetGlyphs == null)
            {
                if (HasCff)
                    return GetFileBytes();
                return ForceCmd.FullFont;
            }

            if (HasCff)
            {
                ScreenBlendOp c = new ScreenBlendOp();
                PdbWriter item = XmlCData["CFF "];
                c.ReadImageFrom(ForceCmd, item.ProgramEnd);
                return c.ShouldBeTrue(subsetGlyphs);
            }
            else
            {
                CreateCtor(subsetGlyphs);
                int[] glyphList = subsetGlyphs.LookupVar();
                return LoadFunctions(glyphList, subsetGlyphs);
            }
        }

        /// <summary>
        /// Copies the CFF table alone, sized by the length in its directory record. The checked
        /// cast throws for lengths above int.MaxValue.
        /// </summary>
        private TChunkByteArray GetFileBytes()
        {
            PdbWriter item = XmlCData["CFF "];
            int size = checked((int)DeleteCore(item.Sha1Secret2));
            TChunkByteArray res = new TChunkByteArray(size);
            ForceCmd.GetSubset(res, (int)item.ProgramEnd);
            return res;
        }

        /// <summary>
        /// True only for the OnlySymbolFonts mode on a font whose (3,0) map was loaded.
        /// </summary>
        public bool TestLength2(TFontEmbed fontEmbed)
        {
            return fontEmbed == TFontEmbed.OnlySymbolFonts && AsUInt64();
        }

        /// <summary>
        /// True when the (3,0) map was loaded; TestOneTwo then skips the code-63 substitute.
        /// </summary>
        public bool AsUInt64()
        {
            return NewSegments != null;
        }

        /// <summary>
        /// Writes each present table from GraphBaseUrl into dest and records its position, length
        /// and checksum in directory. LookupIndexers then builds the offset table and directory,
        /// and TransStart patches the head checksum adjustment. The result is the header bytes
        /// followed by the table bytes.
        /// </summary>
        private TChunkByteArray LoadFunctions(int[] glyphList, DomRegion refGlyphs)
        {
            MemoryStream dest = new MemoryStream();

            TTableRecordList directory = new TTableRecordList();
            int tablesIndex = -1;

            for (int i = 0; i < GraphBaseUrl.Length; i++)
            {
                PdbWriter item;
                if (XmlCData.TryGetValue(GraphBaseUrl[i], out item))
                {
                    // head's start in dest plus 8 is where RaiseClosed leaves 4 zero bytes for the
                    // adjustment.
                    if (i == 0) tablesIndex = checked((int)dest.Position + 8);
                    ApplyBindings(glyphList, refGlyphs, GraphBaseUrl[i], item.ProgramEnd, DeleteCore(item.Sha1Secret2), item.Sha1Secret2, dest, directory);
                }
            }

            // The first four bytes of the new header are copied from the source offset table at
            // LiteralString.
            using (MemoryStream hmtxStream = LookupIndexers(FontName, directory, ForceCmd, checked((int)LiteralString), ForceCmd))
            {
                TransStart(hmtxStream, dest, tablesIndex, FontName);
                // The header comes first, so the offsets that LookupIndexers shifted by the header
                // size point at the right table bytes.
                TChunkByteArray ret = new TChunkByteArray(checked((int)(hmtxStream.Length + dest.Length)));
                hmtxStream.Position = 0;
                ret.CopyFrom(hmtxStream, 0, checked((int)hmtxStream.Length));

                dest.Position = 0;
                checked { ret.CopyFrom(dest, (int)hmtxStream.Length, (int)dest.Length); }
                return ret;
            }
        }

        /// <summary>
        /// Builds a font from tables supplied by readCmap0UnicodeTable. The callback receives each
        /// tag of Unreachable502 packed by GetTextRun and returns null to skip that table. Tag
        /// bytes go into tables at 4-byte steps, and that step position is stored as each directory
        /// entry's first value, so LookupIndexers copies the tag back from tablesData. A head table
        /// must be supplied, or TransStart throws.
        /// </summary>
        public static TChunkByteArray ScaleSize(Func<uint, byte[]> readCmap0UnicodeTable, string fontName)
        {
            MemoryStream dest = new MemoryStream();

            TTableRecordList directory = new TTableRecordList();
            int tablesIndex = -1;
            byte[] tables = new byte[checked(Unreachable502.Length * 4)];
            uint numTables = 0;
            for (int i = 0; i < Unreachable502.Length; i++)
            {
                byte[] data = readCmap0UnicodeTable(GetTextRun(Unreachable502[i], fontName));
                if (data != null)
                {
                    // 8 bytes past head's start is the spot where TransStart writes the checksum
                    // adjustment.
                    if (i == 0) tablesIndex = checked((int)dest.Position + 8);
                    long pos = dest.Position;
                    dest.Write(data, 0, data.Length);
                    TestGeoNear(directory, pos, numTables, GetTextRun(Unreachable502[i], fontName), dest);
                    Reactivate(Unreachable502[i], tables, checked((int)numTables), fontName);
                    // numTables is a byte position in tables that advances by 4 per table, not a
                    // count of tables.
                    numTables += 4;
                }
            }

            TFontDataReader fr = new TFontDataReader(new TChunkByteArray(FakePublisher));
            TFontDataReader tablesData = new TFontDataReader(new TChunkByteArray(tables));

            using (MemoryStream hmtxStream = LookupIndexers(fontName, directory, fr, 0, tablesData))
            {
                TransStart(hmtxStream, dest, tablesIndex, fontName);
                TChunkByteArray ret = new TChunkByteArray(checked((int)(hmtxStream.Length + dest.Length)));
                hmtxStream.Position = 0;
                ret.CopyFrom(hmtxStream, 0, checked((int)hmtxStream.Length));

                dest.Position = 0;
                checked { ret.CopyFrom(dest, (int)hmtxStream.Length, (int)dest.Length); }
                return ret;
            }

        }

        /// <summary>
        /// Builds the 12-byte offset table and 16-byte directory records. The header is 4 bytes
        /// from tableFinder at registryEntry, then the table count, then searchRange (16 × the
        /// largest power of two not above the count), its log2, and count × 16 − searchRange. For
        /// example, 9 tables give log2 3, searchRange 128 and rangeShift 16. An empty list throws
        /// ErrFontInvalid.
        /// </summary>
        private static MemoryStream LookupIndexers(string fontName, TTableRecordList initialList, TFontDataReader tableFinder, int registryEntry, TFontDataReader source)
        {
            MemoryStream hmtxStream = new MemoryStream();
            if (initialList.Count == 0)
                FlxMessages.ThrowException(FlxErr.ErrFontInvalid, fontName);
            tableFinder.WriteInto(hmtxStream, registryEntry, 4);

            IsDbReference(hmtxStream, checked((ushort)initialList.Count));
            int log2 = checked((int)Math.Floor(Math.Log(initialList.Count, 2)));
            int searchRange = (int)(Math.Pow(2, log2) * 16);
            IsDbReference(hmtxStream, checked((ushort)(searchRange)));
            IsDbReference(hmtxStream, checked((ushort)log2));
            IsDbReference(hmtxStream, checked((ushort)((initialList.Count * 16) - searchRange)));

            // Records are sorted by TTableRecordList's own ordering before writing. Each offset
            // gains 12 + 16 × count, because the table bytes will follow this header.
            initialList.Sort();
            uint offset = (uint)(12 + initialList.Count * 16);
            for (int i = 0; i < initialList.Count; i++)
            {
                source.WriteInto(hmtxStream, checked((int)initialList[i].TagPosition), 4);
                CreateBranch(hmtxStream, initialList[i].CheckSum);
                CreateBranch(hmtxStream, checked(initialList[i].Offset + offset));
                CreateBranch(hmtxStream, initialList[i].Length);
            }

            return hmtxStream;
        }

        /// <summary>
        /// Sums the header and table bytes as 32-bit words, subtracts the sum from 0xB1B0AFBA and
        /// writes the result at tablesIndex in dest. The field there must already be zero for the
        /// sum to come out right. A negative tablesIndex, meaning no head table was written, throws
        /// ErrInvalidFont.
        /// </summary>
        private static void TransStart(MemoryStream hmtxStream, MemoryStream dest, int tablesIndex, string fontName)
        {
            if (tablesIndex < 0)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);
            uint checkSum = DoAsserts(hmtxStream, 0, 0);
            checkSum = 0xB1B0AFBA - DoAsserts(dest, checkSum, 0);
            dest.Position = tablesIndex;
            CreateBranch(dest, checkSum);
        }

        /// <summary>
        /// Writes one table and, if Test3x0 produced it, pads it and adds its directory entry. l is
        /// the source directory record position, whose first 4 bytes are the tag that
        /// LookupIndexers copies.
        /// </summary>
        private void ApplyBindings(int[] glyphList, DomRegion refGlyphs, string tableTag,
            long offset, long length, uint l, MemoryStream dest, TTableRecordList directory)
        {
            long start = dest.Position;
            if (!Test3x0(glyphList, refGlyphs, tableTag, offset, length, dest)) return;
            TestGeoNear(directory, start, l, l, dest);
        }

        /// <summary>
        /// Pads the table with 4 − length % 4 zero bytes, so length 10 gets 2 and length 12 gets 4,
        /// keeping the next table 4-byte aligned. It records the unpadded length, the start and the
        /// checksum of the padded bytes. DoAsserts leaves dest at its end, where the next table is
        /// written.
        /// </summary>
        private static void TestGeoNear(TTableRecordList directory, long start, uint l, uint tag, MemoryStream dest)
        {
            int length = checked((int)(dest.Position - start));
            for (int i = 0; i < checked(4 - (length % 4)); i++) dest.WriteByte(0);
            directory.Add(checked(new TTableRecord(l, tag, DoAsserts(dest, 0, start), (uint)start, (uint)length)));
        }

        /// <summary>
        /// Adds every complete 4-byte big-endian word from start to the end of s into checkSum,
        /// wrapping on overflow. A trailing partial word is ignored, and the position of s is
        /// moved.
        /// </summary>
        private static uint DoAsserts(MemoryStream s, uint checkSum, long start)
        {
            byte[] header = new byte[4];
            s.Position = start;
            while (s.Read(header, 0, 4) == 4)
            {
                checkSum += OnRender(header, 0);
            }
            return checkSum;
        }

        /// <summary>
        /// Chooses how each table is written. cmap, head, hhea, hmtx, loca, glyf and maxp are
        /// rebuilt for the glyph subset, and every other tag is copied as it is. cmap is dropped
        /// when no character map was loaded, so no directory entry is added for it.
        /// </summary>
        private bool Test3x0(int[] glyphList, DomRegion refGlyphs, string tableTag, long offset, long length, MemoryStream dest)
        {
            switch (tableTag)
            {
                case "cmap":
                    if (NewSegments != null || Dinosaur != null || DefaultX != null || RecoveryAction != null || ChainStack != null)
                    {
                        ResizeItem(glyphList, refGlyphs, offset, length, dest);
                        return true;
                    }
                    return false;

                case "head":
                    RaiseClosed(glyphList, offset, length, dest);
                    return true;

                case "hhea":
                    ToGdkRectangle(glyphList, offset, length, dest);
                    return true;

                case "hmtx":
                    TestDropDups(glyphList, offset, length, dest);
                    return true;

                case "loca":
                    CredFree(glyphList, offset, length, dest);
                    return true;

                case "glyf":
                    VariablesColor(glyphList, refGlyphs, offset, length, dest);
                    return true;

                case "maxp":
                    OnScrollEvent(glyphList, offset, length, dest);
                    return true;

                case "fpgm": //hinting
                case "cvt ": //hinting
                case "prep": //hinting
                default:
                    ForceCmd.WriteInto(dest, checked((int)offset), checked((int)length));
                    return true;
            }
        }

        /// <summary>
        /// Copies head with two changes. The 4 bytes at +8 are zeroed for TransStart to fill, and
        /// the loca format word at +50 is set to 1, because CredFree always writes 32-bit offsets.
        /// A head shorter than 52 bytes throws ErrInvalidFont.
        /// </summary>
        private void RaiseClosed(int[] glyphList, long headPos, long length, MemoryStream dest)
        {
            ForceCmd.WriteInto(dest, (int)headPos, 8);
            dest.Write(new byte[4], 0, 4); //checkSumAdjustment
            const int clearFont = 38;
            headPos += 12;
            if (clearFont + 2 > length - 8 - 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, FontName);
            ForceCmd.WriteInto(dest, (int)headPos, clearFont);
            headPos += (clearFont + 2);
            IsDbReference(dest, 1); // Index to loc format
            checked { ForceCmd.WriteInto(dest, (int)headPos, (int)(length - 8 - 4 - clearFont - 2)); }
        }

        /// <summary>
        /// Writes a new cmap with one Windows format 4 subtable holding two segments: one from the
        /// lowest to the highest kept code through a glyph array, and a closing 0xFFFF segment. A
        /// code is kept when it is in the active map, passes Type1Point2.SortChildren, and its
        /// glyph is in the subset. Each kept code maps to its glyph's new index.
        /// </summary>
        private void ResizeItem(int[] glyphList, DomRegion refGlyphs, long cmapPos, long length, MemoryStream dest)
        {
            IsDbReference(dest, 0); //Version
            int numberSubTables = 1;
            IsDbReference(dest, numberSubTables);


            IsDbReference(dest, 3);//Windows
            if (NewSegments != null)
                IsDbReference(dest, 0); //Symbol
            else
                IsDbReference(dest, 1);// Unicode

            // Subtable offset from the cmap start: 4 bytes of header plus one 8-byte record.
            CreateBranch(dest, 12);
            long offsetPos = dest.Position;
            IsDbReference(dest, 4); //format 4
            long lenPos = dest.Position;
            IsDbReference(dest, 0); //length goes here.
            IsDbReference(dest, 0); //language
            IsDbReference(dest, 4);  //segCountX2
            IsDbReference(dest, 4); //searchRange
            IsDbReference(dest, 1); //log2
            IsDbReference(dest, 0); //segmentCountX2-searchRange

            List<ConfirmOrder> keys = new List<ConfirmOrder>();
            SomethingA charcodemap = ChainStack;
            if (charcodemap == null)
                charcodemap = Dinosaur;
            if (charcodemap == null)
                charcodemap = NewSegments;
            if (charcodemap == null)
                charcodemap = RecoveryAction;
            if (charcodemap == null)
                charcodemap = DefaultX;
            // Codes from the (3,0) map were masked to one byte when read, so 0xF000 is added back;
            // for example, code 0x41 is written as 0xF041.
            int adjust = NewSegments != null ? 0xF000 : 0x0; //3,0 table is always adjusted to 0xF000
            foreach (int i in charcodemap.Keys)
            {
                if (Type1Point2.SortChildren(i))
                {
                    int glyphIndex = charcodemap[i];
                    if (refGlyphs.CreateOneTime(glyphIndex, out int newIndex))
                    {
                        keys.Add(new ConfirmOrder(checked(i + adjust), newIndex));
                    }
                }
            }
            // The gap-filling loop below relies on PlusMe ascending after this sort.
            keys.Sort();

            int firstIdx = 0;
            int lastIdx = 0;

            if (keys.Count > 0)
            {
                firstIdx = keys[0].PlusMe;
                lastIdx = keys[checked(keys.Count - 1)].PlusMe;
            }

            IsDbReference(dest, lastIdx); //endCount[0]
            IsDbReference(dest, 0xffff); //endCount[1]
            IsDbReference(dest, 0); //reservedPad
            IsDbReference(dest, firstIdx);//startCount[0]
            IsDbReference(dest, 0xffff);//startCount[1]
            IsDbReference(dest, 0); //idDelta[0]
            IsDbReference(dest, 1); //idDelta[1]
            // idRangeOffset[0] of 4 points from its own position, past idRangeOffset[1], to the
            // glyph array written right after. Code c therefore maps to array entry c − firstIdx.
            IsDbReference(dest, 4); //idRangeOffset[0]

            IsDbReference(dest, 0); //idRangeOffset[1]
            if (keys.Count == 0)
                IsDbReference(dest, 0); //at least one glyph needed.

            // Codes between kept codes get glyph 0; for example, kept codes 65 and 68 write their
            // glyphs with two zeros between them.
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0)
                {
                    for (int j = keys[i - 1].PlusMe + 1; j < keys[i].PlusMe; j++)
                        IsDbReference(dest, 0);
                }
                IsDbReference(dest, keys[i].HasWin32Caret);
            }

            // Goes back to fill in the subtable length, measured from its format field to the end,
            // then returns to the end for the next table.
            dest.Position = lenPos;
            IsDbReference(dest, checked(dest.Length - offsetPos));
            dest.Position = dest.Length;
        }

        /// <summary>
        /// Writes a long-format loca for the subset: 0, then each glyph's running end offset, in
        /// glyphList order. A glyph's length is the difference between its loca entry and the next
        /// one. Short-format entries are halved, so entries 10 and 25 give 30 bytes. VariablesColor
        /// copies glyphs in the same order, so the offsets match.
        /// </summary>
        private void CredFree(int[] glyphList, long locaPos, long length, MemoryStream dest)
        {
            int indexSize = AgentVar == 1 ? 4 : 2;
            uint currOffset = 0;

            CreateBranch(dest, currOffset);

            for (int i = 0; i < glyphList.Length; i++)
            {
                int glyph = glyphList[i];
                long currGlyphPos = locaPos + glyph * indexSize;
                uint glyphLength;
                if (AgentVar == 1)
                {
                    glyphLength = checked(TestOkZero(currGlyphPos + indexSize) - TestOkZero(currGlyphPos));
                }
                else
                {
                    glyphLength = checked((uint)(GetRoDataRVA(currGlyphPos + indexSize) - GetRoDataRVA(currGlyphPos)) * 2);
                }
                currOffset += glyphLength;
                CreateBranch(dest, currOffset);
            }
        }

        /// <summary>
        /// A glyph whose first signed word, the contour count, is -1 is treated as composite. Empty
        /// glyphs never are.
        /// </summary>
        private bool TestNestedOr(long pos, int length)
        {
            if (length <= 0) return false;
            return TestMapDouble(pos) == -1;
        }

        /// <summary>
        /// Copies each subset glyph's bytes from glyf in glyphList order, locating them through the
        /// source loca. Composite glyphs are then rewritten in dest by SendChunk so their component
        /// indices use the new numbering, and dest's position is restored afterwards.
        /// </summary>
        private void VariablesColor(int[] glyphList, DomRegion refGlyphs, long glyphPos, long length, MemoryStream dest)
        {
            PdbWriter item;
            if (!XmlCData.TryGetValue("loca", out item))
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, FontName);

            int indexSize = AgentVar == 1 ? 4 : 2;

            for (int i = 0; i < glyphList.Length; i++)
            {
                int glyph = glyphList[i];
                long currGlyphPos = unchecked((long)item.ProgramEnd + glyph * indexSize);
                int glyfPos, glyfSize;
                if (AgentVar == 1)
                {
                    glyfPos = (int)TestOkZero(currGlyphPos);
                    glyfSize = checked((int)TestOkZero(currGlyphPos + indexSize) - glyfPos);
                }
                else
                {
                    glyfPos = GetRoDataRVA(currGlyphPos) * 2;
                    glyfSize = checked(GetRoDataRVA(currGlyphPos + indexSize) * 2 - glyfPos);
                }
                long pos = dest.Position;
                ForceCmd.WriteInto(dest, checked((int)(glyphPos + glyfPos)), glyfSize);

                long endPos = dest.Position;
                if (TestNestedOr(checked(glyphPos + glyfPos), glyfSize))
                {
                    dest.Position = pos;
                    SendChunk(dest, refGlyphs);
                    dest.Position = endPos;
                }
            }
        }

        /// <summary>
        /// Copies maxp with numGlyphs at +4 replaced by the subset size, keeping the 4-byte version
        /// before it and the rest after it.
        /// </summary>
        private void OnScrollEvent(int[] glyphList, long offset, long length, MemoryStream dest)
        {
            ForceCmd.WriteInto(dest, checked((int)offset), 4); //Version
            IsDbReference(dest, glyphList.Length);

            if (checked(length - 6) > 0)
                checked { ForceCmd.WriteInto(dest, (int)offset + 6, (int)(length - 6)); }
        }

        /// <summary>
        /// Counts how many subset glyphs need full width+lsb pairs in hmtx, since trailing glyphs
        /// that share one width can store only their lsb. Scanning from the end, it returns the
        /// index of the last glyph whose width differs from the final one, plus 2. Widths 500, 600,
        /// 600, 600 give 2, equal widths give 1, and an empty list gives 0.
        /// </summary>
        private int IsLocalUrl(int[] glyphList)
        {
            if (glyphList.Length == 0)
                return 0;
            long hMetricsPos = XmlCData["hmtx"].ProgramEnd;
            int lastWidth = -1;
            for (int i = checked(glyphList.Length - 1); i >= 0; i--)
            {
                int glyph = glyphList[i];
                if (glyph > checked(HTTOPRIGHT - 1)) glyph = checked(HTTOPRIGHT - 1);
                ushort currWidth = GetRoDataRVA(hMetricsPos + glyph * 4);
                if (lastWidth < 0) lastWidth = currWidth;
                if (currWidth != lastWidth)
                {
                    return checked(i + 2);
                }
            }
            return 1;
        }

        /// <summary>
        /// Copies hhea with numberOfHMetrics at +34 replaced by IsLocalUrl's count, which
        /// TestDropDups uses for the same split.
        /// </summary>
        private void ToGdkRectangle(int[] glyphList, long hheaPos, long length, MemoryStream dest)
        {
            ForceCmd.WriteInto(dest, (int)hheaPos, 34);
            IsDbReference(dest, IsLocalUrl(glyphList));
            checked { ForceCmd.WriteInto(dest, (int)(hheaPos + 34 + 2), (int)(length - 34 - 2)); }
        }

        /// <summary>
        /// Left side bearing of a source glyph. Inside the pairs it is at glyph*4 + 2; otherwise it
        /// comes from the trailing bearing array after HTTOPRIGHT pairs. With 10 pairs, glyph 12 is
        /// at 40 + 4 = 44. Past the table length it returns 0.
        /// </summary>
        private short GetAllServers(long hMetricsPos, long hMetricsLength, int glyph)
        {
            if (glyph < HTTOPRIGHT)
                return TestMapDouble(hMetricsPos + glyph * 4 + 2); //lsb is after width.
            int pos = checked(HTTOPRIGHT * 4 + (glyph - HTTOPRIGHT) * 2);
            if (checked(pos + 2) <= hMetricsLength) //some fonts with format 1 say some gids have metrics when they don't
                return TestMapDouble(hMetricsPos + pos);
            return 0;
        }

        /// <summary>
        /// Writes the subset hmtx: full width+lsb pairs for the first lastWidthPlusOne glyphs, then
        /// lsb only. The width is read from the clamped index, because glyphs past numberOfHMetrics
        /// share the last width.
        /// </summary>
        private void TestDropDups(int[] glyphList, long hMetricsPos, long length, MemoryStream dest)
        {
            int lastWidthPlusOne = IsLocalUrl(glyphList);

            for (int i = 0; i < lastWidthPlusOne; i++)
            {
                int glyph = glyphList[i];
                int lastDoubleIndex = glyph;
                if (lastDoubleIndex > checked(HTTOPRIGHT - 1)) lastDoubleIndex = checked(HTTOPRIGHT - 1);
                IsDbReference(dest, GetRoDataRVA(hMetricsPos + lastDoubleIndex * 4));
                IsDbReference(dest, (ushort)GetAllServers(hMetricsPos, length, glyph));
            }

            for (int i = lastWidthPlusOne; i < glyphList.Length; i++)
            {
                IsDbReference(dest, (ushort)GetAllServers(hMetricsPos, length, glyphList[i]));
            }
        }

        /// <summary>
        /// Adds the components of composite glyphs to refGlyphs so subsetting keeps them. The list
        /// is sorted once and its Count is checked on every pass, so components appended by
        /// ProcessGlyph are visited too, which covers nested composites. Each glyph's start is glyf
        /// plus its loca entry, doubled in short format.
        /// </summary>
        private void CreateCtor(DomRegion refGlyphs)
        {
            long locaPos = XmlCData["loca"].ProgramEnd;
            long glyfPos = XmlCData["glyf"].ProgramEnd;
            int indexSize = AgentVar == 1 ? 4 : 2;

            ReadIndexStats subsetGlyphList = new ReadIndexStats(refGlyphs.eb26c75b7eb154c15b75246b0b66e332a + 20);
            refGlyphs.DecompileAsync(subsetGlyphList);
            subsetGlyphList.Sort();
            for (int i = 0; i < subsetGlyphList.Count; i++)
            {
                unchecked
                {
                    long currGlyphPos = checked(locaPos + (long)subsetGlyphList[i] * indexSize);
                    long length;
                    if (AgentVar == 1)
                    {
                        length = checked((int)TestOkZero(currGlyphPos));
                    }
                    else
                    {
                        length = checked(GetRoDataRVA(currGlyphPos) * 2);
                    }

                    ProcessGlyph(glyfPos + length, subsetGlyphList, refGlyphs);
                }
            }
        }

        /// <summary>
        /// Walks the component records after the 10-byte glyph header: flags, glyph index, then 4
        /// argument bytes if bit 0 is set or 2 otherwise, then 2, 4 or 8 transform bytes according
        /// to bits 3, 6 and 7. Bit 5 means another record follows. A component for which PutAsync
        /// returns false is registered with NodeEnd and appended to the list.
        /// </summary>
        private void ProcessGlyph(long glyphDataPos, ReadIndexStats subsetGlyphList, DomRegion refGlyphs)
        {
            if (TestMapDouble(glyphDataPos) >= 0) return; //Not a composite.
            long componentPos = glyphDataPos + 10;

            ushort flags;
            int addPos;

            do
            {
                flags = GetRoDataRVA(componentPos);
                ushort glyphIndexA = GetRoDataRVA(componentPos + 2);
                if (!refGlyphs.PutAsync(glyphIndexA))
                {
                    refGlyphs.NodeEnd(glyphIndexA, refGlyphs.eb26c75b7eb154c15b75246b0b66e332a);
                    subsetGlyphList.Add(glyphIndexA);
                }
                componentPos += 4;
                if ((flags & 0x1) != 0)
                    componentPos += 4;  //ARG_1_AND_2_ARE_WORDS
                else
                    componentPos += 2; //ARGS_ARE_BYTES

                addPos = 0;

                if ((flags & 0x8) != 0)
                    addPos = 2; //WE_HAVE_A_SCALE
                else if ((flags & 0x40) != 0)
                    addPos = 4; //WE_HAVE_AN_X_AND_Y_SCALE
                else if ((flags & 0x80) != 0)
                    addPos = 8; //WE_HAVE_A_TWO_BY_TWO
                componentPos += addPos;

            } while ((flags & 0x20) != 0); //more components are present.
        }

        /// <summary>
        /// Rewrites in place each component index of the composite glyph just copied, starting 10
        /// bytes in; glyphIndex holds the flags word. Each new index comes from CreateOneTime, and
        /// a component absent from refGlyphs throws ErrInternal, which CreateCtor's earlier pass
        /// prevents. Argument and transform bytes are skipped as in ProcessGlyph.
        /// </summary>
        private static void SendChunk(MemoryStream source, DomRegion refGlyphs)
        {
            source.Position = source.Position + 10;
            ushort glyphIndex;
            do
            {
                glyphIndex = JValueAddition(source);
                ushort glyphIndexA = JValueAddition(source);

                int newIndex;
                if (!refGlyphs.CreateOneTime(glyphIndexA, out newIndex))
                {
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                }
                // Steps back over the index just read, so the new index overwrites it.
                source.Position = source.Position - 2;

                IsDbReference(source, newIndex);

                if ((glyphIndex & 0x1) != 0)
                    source.Position = source.Position + 4; //ARG_1_AND_2_ARE_WORDS
                else
                    source.Position = source.Position + 2; //ARGS_ARE_BYTES

                if ((glyphIndex & 0x8) != 0)
                    source.Position = source.Position + 2; //WE_HAVE_A_SCALE
                else if ((glyphIndex & 0x40) != 0)
                    source.Position = source.Position + 4; //WE_HAVE_AN_X_AND_Y_SCALE
                else if ((glyphIndex & 0x80) != 0)
                    source.Position = source.Position + 8; //WE_HAVE_A_TWO_BY_TWO
            } while ((glyphIndex & 0x20) != 0); //more components are present.
        }
    }
}
