/*
 * Parses a TrueType font or font collection held in a byte array, exposes the metrics, names and
 * PDF descriptor flags needed to embed it, and builds subset fonts from it. Construction reads the
 * table directory, then the name, head, hhea, cmap, post, OS/2, hmtx and optionally kern tables
 * into fields; for a collection it first picks the face whose family name matches.
 * Character-to-glyph lookups go through whichever cmap subtables were found, with fallback glyphs
 * for missing characters. ParseValue first pulls in the components of composite glyphs. It then
 * rewrites head, hhea, hmtx, maxp, loca, glyf and cmap for the chosen glyphs and prepends a new
 * table directory and checksum; CreateKeyInput assembles a font from tables supplied by a
 * callback.
 */
namespace FlexCel.Pdf
{
    internal class Struct
    {
        /// <summary>
        /// These values are the bit masks of the PDF font descriptor Flags entry: bits 1, 2, 3, 4,
        /// 6 and 7, and 262144 = 2^18 for bit 19. The Read methods below OR them into flags.
        /// </summary>
        private const int FixedPitchFlag = 1;
        private const int SerifFlag = 2;
        private const int SymbolicFlag = 4;
        private const int ScriptFlag = 8;
        private const int NonSymbolicFlag = 32;
        private const int ItalicFlag = 64;
        private const int ForceBoldFlag = 262144;

        /// <summary>
        /// Holds the whole file as passed in, which may be a collection. Every table offset below
        /// is absolute within this array.
        /// </summary>
        private readonly byte[] fontData;

        /// <summary>
        /// Start of the current face's offset table. It stays 0 for a plain font; for a collection
        /// it is set from the collection header before each face is read.
        /// </summary>
        private uint fontOffset;

        /// <summary>
        /// Maps each four-character tag to its directory entry. Readers use OneByteOpCode as the
        /// table's absolute start; BuildSubset passes OnMethod to GetTableLength, so OnMethod is
        /// the entry's own position.
        /// </summary>
        private CookieEndpoint tableDirectory;

        private string postScriptName;

        private string familyName;

        /// <summary>
        /// Every distinct family name collected by ReadNameTable. Collection matching in LoadFont
        /// compares against this list, not only familyName.
        /// </summary>
        private string[] familyNames;

        private string subfamilyName;

        private string uniqueName;

        private string copyright;

        private string manufacturer;

        private string license;

        private MethodAction boundingBox;

        private int unitsPerEm;

        /// <summary>
        /// 0 means loca stores 16-bit offsets divided by two; 1 means 32-bit byte offsets. The
        /// subset writers read the source in either form.
        /// </summary>
        private int indexToLocFormat;

        private double italicAngle;

        private int underlinePosition;

        private int ascent;

        private int descent;

        private int lineGap;

        private int capHeight;

        /// <summary>
        /// Accumulates PDF descriptor bits. ReadTableDirectory resets it to 0, so it must run
        /// before ReadHead, ReadCmap, ReadPost and ReadOS2 add their bits.
        /// </summary>
        private int flags;

        /// <summary>
        /// Number of full advance-plus-bearing records in hmtx. Glyphs past this count reuse the
        /// last advance.
        /// </summary>
        private int numberOfHMetrics;

        /// <summary>
        /// Holds the advance widths of the first numberOfHMetrics glyphs only, in font units.
        /// </summary>
        private int[] advanceWidths;

        private TLayoutTable kerning;

        /// <summary>
        /// At most one map per kind of cmap subtable, filled by ReadCmap. A field stays null when
        /// the font has no subtable of that kind in a supported format.
        /// </summary>
        private VBLexerMemento unicodeCmap;

        private VBLexerMemento macRomanCmap;

        private VBLexerMemento symbolCmap;

        private VBLexerMemento winUnicodeCmap;

        private VBLexerMemento fullUnicodeCmap;

        /// <summary>
        /// Set by ReadOS2 only when the OS/2 fsType field is exactly 2, the restricted-license
        /// embedding value.
        /// </summary>
        public bool RequestUri;

        /// <summary>
        /// Code points already reported as missing, so GetMissingGlyph traces each one at most once
        /// per instance.
        /// </summary>
        private System.Collections.Generic.HashSet<int> reportedMissingChars;

        private bool readKerning;

        public TPdfType Divide;

        /// <summary>
        /// Only stores the data. TestHint uses this constructor to read names without loading
        /// metrics.
        /// </summary>
        private Struct(byte[] data)
        {
            reportedMissingChars = new System.Collections.Generic.HashSet<int>();
            fontData = data;
        }

        /// <summary>
        /// Parses everything during construction: if the data is malformed, the big-endian readers
        /// fail here with index errors.
        /// </summary>
        public Struct(byte[] data, string fontName, bool loadKerning, TPdfType pdfType)
            : this(data)
        {
            readKerning = loadKerning;
            Divide = pdfType;
            LoadFont(fontName);
        }

        /// <summary>
        /// Returns the very array given to the constructor. ParseValue returns it unchanged when no
        /// glyph map is given, and the table writers copy raw bytes from it.
        /// </summary>
        public byte[] DroppedDups
        {
            get { return fontData; }
        }

        public MethodAction TileHeight
        {
            get { return boundingBox; }
        }

        public string RedoStack
        {
            get { return postScriptName; }
        }

        public string LogEvent
        {
            get { return familyName; }
        }

        public string HasVariables
        {
            get { return subfamilyName; }
        }

        public string CultureName
        {
            get { return uniqueName; }
        }

        /// <summary>
        /// Font design units per em, taken from head. StaleQueries and the kerning helpers divide
        /// by it.
        /// </summary>
        public int IsInfoEnabled
        {
            get { return unitsPerEm; }
        }

        public string Durable
        {
            get { return copyright; }
        }

        public string EmptyTemplate
        {
            get
            {
                return manufacturer;
            }
        }

        public string EscapeChar
        {
            get { return license; }
        }

        public double DeleteRole
        {
            get { return italicAngle; }
        }

        public int FieldsToSend
        {
            get { return underlinePosition; }
        }

        public int NullableDate
        {
            get { return descent; }
        }

        public int Variadic
        {
            get { return ascent; }
        }

        public int VisibleObjects
        {
            get { return lineGap; }
        }

        public int PreviousPath
        {
            get { return capHeight; }
        }

        public int Modules
        {
            get { return flags; }
        }

        /// <summary>
        /// Reads an unsigned big-endian 16-bit value, for example bytes 0x01 0x02 give 258.
        /// </summary>
        private ushort GetWord(long offset)
        {
            return (ushort) ((fontData[offset] << 8) + fontData[offset + 1]);
        }

        /// <summary>
        /// Same bytes as GetWord but cast to short, so 0xFF 0xF6 gives -10.
        /// </summary>
        private short GetInt16(long offset)
        {
            return (short) ((fontData[offset] << 8) + fontData[offset + 1]);
        }

        private uint GetUInt32(long offset)
        {
            return ((uint) fontData[offset] << 24) + ((uint) fontData[offset + 1] << 16) + ((uint) fontData[offset + 2] << 8) + fontData[offset + 3];
        }

        private static uint GetUInt32(byte[] bytes, long offset)
        {
            return ((uint) bytes[offset] << 24) + ((uint) bytes[offset + 1] << 16) + ((uint) bytes[offset + 2] << 8) + bytes[offset + 3];
        }

        /// <summary>
        /// Signed big-endian read; a first byte of 0x80 or more yields a negative value because the
        /// shifted int wraps.
        /// </summary>
        private int GetInt32(long offset)
        {
            return (fontData[offset] << 24) + (fontData[offset + 1] << 16) + (fontData[offset + 2] << 8) + fontData[offset + 3];
        }

        /// <summary>
        /// Decodes a 16.16 fixed-point number, for example 0xFFF40000 is -786432 / 65536 = -12.0.
        /// </summary>
        private double GetFixed(long offset)
        {
            double d = GetInt32(offset);
            return d / 65536;
        }

        /// <summary>
        /// length is a byte count, so a 10-byte name yields 5 UTF-16 characters.
        /// </summary>
        private string GetUnicodeString(long offset, int length)
        {
            return System.Text.Encoding.BigEndianUnicode.GetString(fontData, (int) offset, length);
        }

        /// <summary>
        /// Each byte becomes the char with the same code; there is no code-page conversion.
        /// </summary>
        private string GetAnsiString(long offset, int length)
        {
            var builder = new System.Text.StringBuilder(length);

            for (int i = (int) offset; i < offset + length; i++)
                builder.Append((char) fontData[i]);

            return builder.ToString();
        }

        /// <summary>
        /// Writes the low 32 bits big-endian; higher bits of the long are dropped by the byte
        /// casts.
        /// </summary>
        private static void WriteUInt32(System.IO.MemoryStream stream, long value)
        {
            stream.WriteByte((byte) (value >> 24));
            stream.WriteByte((byte) (value >> 16));
            stream.WriteByte((byte) (value >> 8));
            stream.WriteByte((byte) (value >> 0));
        }

        private static void WriteUInt16(System.IO.MemoryStream stream, long value)
        {
            stream.WriteByte((byte) (value >> 8));
            stream.WriteByte((byte) (value >> 0));
        }

        private static ushort ReadUInt16(System.IO.MemoryStream stream)
        {
            int c1 = stream.ReadByte();
            int c2 = stream.ReadByte();
            return (ushort) ((c1 << 8) + c2);
        }

        /// <summary>
        /// Signature at byte 0 of a TrueType collection file.
        /// </summary>
        private static readonly byte[] ttcf = {(byte) 't', (byte) 't', (byte) 'c', (byte) 'f'};
        /// <summary>
        /// Tables kept in a subset font, written in this order. head must be first, because
        /// BuildSubset records the checksum adjustment position only for index 0.
        /// </summary>
        private static readonly string[] tables = {"head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf"};

        private static readonly byte[] fullTtcVersion = {0x0, 0x1, 0x0, 0x0};

        /// <summary>
        /// Tables CreateKeyInput asks the callback for, in this order; head again comes first for
        /// the checksum position.
        /// </summary>
        private static readonly string[] requiredTables = {"head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT"};

        /// <summary>
        /// Reads only names and head flags, and returns one ListOfIds per face: a single element
        /// for a plain font, one per collection member otherwise.
        /// </summary>
        public static ListOfIds[] TestHint(byte[] fontContent)
        {
            var font = new Struct(fontContent);
            return font.ReadFamilyNames();
        }

        private ListOfIds[] ReadFamilyNames()
        {
            // Data shorter than four bytes or not starting with the collection signature is
            // treated as a single font at fontOffset 0.
            if (fontData.Length < ttcf.Length || !FlexCel.Core.ActionFilter.Branch(ttcf, fontData, 0))
            {
                ReadNames();
                return new[] {new ListOfIds(familyNames, Modules)};
            }
            else
            {
                // In a collection the face count is at byte 8 and the 32-bit face offsets start at
                // byte 12.
                uint size = GetCollectionSize();
                int offset = 12;

                var list = new ListOfIds[size];
                for (uint i = 0; i < size; i++)
                {
                    // Switching fontOffset makes ReadNames parse that face's own table directory.
                    fontOffset = GetUInt32(offset);

                    ReadNames();
                    list[i] = new ListOfIds(familyNames, Modules);

                    offset += 4;
                }

                return list;
            }
        }

        /// <summary>
        /// For a collection, faces are tried in order and the first whose name list contains
        /// fontName exactly is loaded. If none matches, ReadFontData is never called, and the
        /// fields keep the last face's names and head values.
        /// </summary>
        private void LoadFont(string fontName)
        {
            if (fontData.Length < ttcf.Length || !FlexCel.Core.ActionFilter.Branch(ttcf, fontData, 0))
            {
                ReadTableDirectory();
                ReadNameTable();
                ReadFontData();
                return;
            }
            uint size = GetCollectionSize();
            int offset = 12;
            for (uint i = 0; i < size; i++)
            {
                fontOffset = GetUInt32(offset);

                ReadNames();
                foreach (string name in familyNames)
                {
                    if (name == fontName)
                    {
                        ReadFontData();
                        return;
                    }
                }

                offset += 4;
            }
            return;
        }

        /// <summary>
        /// Caps the declared face count to the number of 4-byte offsets that fit after the 12-byte
        /// header. A 100-byte file allows at most (100 - 12) / 4 = 22 faces, and files under 12
        /// bytes allow 0.
        /// </summary>
        private uint GetCollectionSize()
        {
            uint size = GetUInt32(8);
            long maxFonts = System.Math.Max(0L, (fontData.Length - 12L) / 4);
            return size > maxFonts ? (uint) maxFonts : size;
        }

        /// <summary>
        /// The offset table has a 4-byte version, then the table count at +4; 16-byte entries start
        /// at +12, each holding tag, checksum, offset and length.
        /// </summary>
        private void ReadTableDirectory()
        {
            flags = 0;

            tableDirectory = new CookieEndpoint();

            uint offset = fontOffset + 12;

            for (int i = 0; i < GetTableCount(fontOffset); i++)
            {
                // A repeated tag replaces the earlier entry.
                tableDirectory[GetTagName(offset)] = new DerivedEvent(offset, GetTableOffset(offset));
                offset += 16;
            }
        }

        /// <summary>
        /// Order matters. hhea must precede hmtx because it supplies numberOfHMetrics, and OS/2
        /// must follow hhea so its typographic metrics can override hhea's. The kern table is read
        /// only when kerning was requested.
        /// </summary>
        private void ReadFontData()
        {
            kerning = new TLayoutTable();

            ReadHead();
            ReadHhea();
            ReadCmap();
            ReadPost();
            ReadOS2();
            ReadHmtx();
            if (readKerning) ReadKern();

        }

        /// <summary>
        /// Minimal parse for name matching: head is included so the macStyle bold and italic bits
        /// reach flags.
        /// </summary>
        private void ReadNames()
        {
            ReadTableDirectory();
            ReadNameTable();
            ReadHead();
        }

        private ushort GetTableCount(uint start)
        {
            return GetWord(start + 4);
        }

        private uint GetTableTag(uint entry)
        {
            return GetUInt32(entry);
        }

        private uint GetTableOffset(uint entry)
        {
            return GetUInt32(entry + 8);
        }

        private uint GetTableLength(uint entry)
        {
            return GetUInt32(entry + 12);
        }

        private string GetTagName(uint entry)
        {
            uint tag = GetTableTag(entry);
            return ((char) ((tag >> 24) & 0xff)).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                   ((char) ((tag >> 16) & 0xff)).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                   ((char) ((tag >> 8) & 0xff)).ToString(System.Globalization.CultureInfo.InvariantCulture) +
                   ((char) ((tag >> 0) & 0xff)).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private static void WriteTag(string tagName, byte[] tag, int offset, string fontName)
        {
            if (tagName.Length != 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);
            for (int i = 0; i < 4; i++)
                tag[offset + i] = (byte) tagName[i];
        }

        /// <summary>
        /// Packs a four-character tag into a big-endian uint, for example "head" gives 0x68656164.
        /// Any other length throws an invalid-font error.
        /// </summary>
        public static uint CanResolve(string t, string fontName)
        {
            if (t.Length != 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);

            uint x = 0;
            for (byte i = 0; i < t.Length; i++)
                x |= (uint) (byte) t[i] << (24 - (i*8));

            return x;
        }

        /// <summary>
        /// The name table header holds the record count at +2 and the string storage offset at +4;
        /// 12-byte records start at +6. Each string lives at table start + storage offset + record
        /// offset.
        /// </summary>
        private void ReadNameTable()
        {
            long name = tableDirectory["name"].OneByteOpCode;
            int count = GetWord(name + 2);
            int stringStore = GetWord(name + 4);

            postScriptName = familyName = subfamilyName = uniqueName = copyright = manufacturer = license = string.Empty;

            bool foundWinPsName = false;
            bool foundWinFamily = false;
            bool foundWinSubfamily = false;

            var names = new System.Collections.Generic.List<string>();

            long strSt = name + 6;
            for (int i = 0; i < count; i++)
            {
                int nameid = GetWord(strSt + 6);

                if (nameid == 6 || nameid == 1 || nameid == 2 || nameid == 3 || nameid == 0 || nameid == 8 || nameid == 13)
                {
                    int platformID = GetWord(strSt + 0);
                    int encodingID = GetWord(strSt + 2);
                    int languageID = GetWord(strSt + 4);
                    int length = GetWord(strSt + 8);
                    int offset = GetWord(strSt + 10);

                    // Platform 3, encoding 1 holds UTF-16BE strings; language 1033 selects the
                    // value kept in the single-value fields. These assignments are unconditional,
                    // so a later Windows record replaces a value taken from a Mac record.
                    if (platformID == 3 && encodingID == 1)
                    {
                        switch (nameid)
                        {
                            case 6:
                                if (languageID == 1033)
                                {
                                    postScriptName = GetUnicodeString(name + stringStore + offset, length);
                                    foundWinPsName = true;
                                }
                                break;

                            case 1:
                                string family = GetUnicodeString(name + stringStore + offset, length);
                                // Family names in every Windows language go into the list, so a
                                // localized family name can also match in LoadFont.
                                if (!names.Contains(family))
                                    names.Add(family);
                                if (languageID == 1033)
                                {
                                    familyName = family;
                                    foundWinFamily = true;
                                }

                                break;

                            case 2:
                                if (languageID == 1033)
                                {
                                    subfamilyName = GetUnicodeString(name + stringStore + offset, length);
                                    foundWinSubfamily = true;
                                }
                                break;

                            case 3:
                                if (languageID == 1033)
                                {
                                    uniqueName = GetUnicodeString(name + stringStore + offset, length);
                                    foundWinFamily = true;
                                }
                                break;

                            case 0:
                                if (languageID == 1033)
                                    copyright = GetUnicodeString(name + stringStore + offset, length);
                                break;

                            case 8:
                                if (languageID == 1033)
                                    manufacturer = GetUnicodeString(name + stringStore + offset, length);
                                break;

                            case 13:
                                if (languageID == 1033)
                                    license = GetUnicodeString(name + stringStore + offset, length);
                                break;
                        }
                    }

                    // Platform 1, encoding 0 holds single-byte strings; language 0 selects the
                    // value. These values are used only while no matching Windows record has been
                    // seen earlier in the record list.
                    if (platformID == 1 && encodingID == 0)
                    {
                        if (languageID == 0 && !foundWinPsName && nameid == 6)
                            postScriptName = GetAnsiString(name + stringStore + offset, length);
                        else if (!foundWinFamily && nameid == 1)
                        {
                            string family = GetAnsiString(name + stringStore + offset, length);
                            if (!names.Contains(family))
                                names.Add(family);
                            if (languageID == 0)
                                familyName = family;
                        }

                        if (languageID == 0 && !foundWinSubfamily && nameid == 2)
                            subfamilyName = GetAnsiString(name + stringStore + offset, length);
                        else if (languageID == 0 && !foundWinSubfamily && nameid == 3)
                            uniqueName = GetAnsiString(name + stringStore + offset, length);

                        if (nameid == 0 && string.IsNullOrEmpty(copyright))
                            copyright = GetAnsiString(name + stringStore + offset, length);
                        if (nameid == 8 && string.IsNullOrEmpty(manufacturer))
                            manufacturer = GetAnsiString(name + stringStore + offset, length);
                        if (nameid == 13 && string.IsNullOrEmpty(license))
                            license = GetAnsiString(name + stringStore + offset, length);
                    }
                }
                strSt += 12;
            }

            familyNames = names.ToArray();
        }

        /// <summary>
        /// head layout used here: unitsPerEm at +18, the four bounding-box shorts at +36 to +42,
        /// macStyle at +44 and indexToLocFormat at +50.
        /// </summary>
        private void ReadHead()
        {
            long head = tableDirectory["head"].OneByteOpCode;

            unitsPerEm = GetWord(head + 18);
            boundingBox.ShowHelpDescr = GetInt16(head + 36);
            boundingBox.Projector = GetInt16(head + 38);
            boundingBox.EmptyTypes = GetInt16(head + 40);
            boundingBox.MediaTypeKey = GetInt16(head + 42);

            int macStyle = GetWord(head + 44);
            // macStyle bit 0 (bold) maps to the ForceBold flag and bit 1 (italic) to the Italic
            // flag.
            if ((macStyle & 1) != 0)
                flags |= ForceBoldFlag;
            if ((macStyle & 2) != 0)
                flags |= ItalicFlag;

            indexToLocFormat = GetWord(head + 50);
        }

        private void ReadHhea()
        {
            long hhea = tableDirectory["hhea"].OneByteOpCode;

            // hhea layout: ascender at +4, descender at +6, lineGap at +8, numberOfHMetrics at
            // +34. OS/2 values may later override the three metrics.
            numberOfHMetrics = GetWord(hhea + 34);

            ascent = GetInt16(hhea + 4);
            descent = GetInt16(hhea + 6);
            lineGap = GetInt16(hhea + 8);
        }

        private void ReadCmap()
        {
            long cmap = tableDirectory["cmap"].OneByteOpCode;
            // The cmap header has the subtable count at +2; 8-byte encoding records start at +4,
            // each holding platform, encoding and a 32-bit offset relative to the cmap start.
            int n = GetWord(cmap + 2);

            long unicodeOffset = -1;
            long winUnicodeOffset = -1;
            long macRomanOffset = -1;
            long symbolOffset = -1;
            long fullUnicodeOffset = -1;

            long offset = cmap + 4;
            for (int i = 0; i < n; i++)
            {
                int platformID = GetWord(offset + 0);
                int encodingID = GetWord(offset + 2);

                // When two records of the same kind occur, the later one wins. Platform 0 is
                // accepted with any encoding.
                if (platformID == 3 && encodingID == 1)
                    winUnicodeOffset = GetUInt32(offset + 4);

                if (platformID == 3 && encodingID == 10)
                    fullUnicodeOffset = GetUInt32(offset + 4);

                if (platformID == 3 && encodingID == 0)
                    symbolOffset = GetUInt32(offset + 4);

                if (platformID == 0)
                    unicodeOffset = GetUInt32(offset + 4);

                if (platformID == 1 && encodingID == 0)
                    macRomanOffset = GetUInt32(offset + 4);

                offset += 8;
            }

            // An offset of 0 or missing (-1) skips the subtable.
            if (winUnicodeOffset > 0)
                ReadCmapSubtable(ref winUnicodeCmap, cmap + winUnicodeOffset, 0xffff);

            if (fullUnicodeOffset > 0)
                ReadCmapSubtable(ref fullUnicodeCmap, cmap + fullUnicodeOffset, 0xffff);

            // The symbol subtable is read with mask 0xff, so codes such as 0xF041 are stored under
            // 0x41 and plain byte codes find them.
            if (symbolOffset > 0)
                ReadCmapSubtable(ref symbolCmap, cmap + symbolOffset, 0xff);

            if (unicodeCmap == null && unicodeOffset > 0)
                ReadCmapSubtable(ref unicodeCmap, cmap + unicodeOffset, 0xffff);

            if (macRomanCmap == null && macRomanOffset > 0)
                ReadCmapSubtable(ref macRomanCmap, cmap + macRomanOffset, 0xffff);

            // Exactly one of Symbolic and Nonsymbolic is set, depending only on whether a platform
            // 3, encoding 0 subtable exists. ReadOS2 can add Symbolic as well.
            if (symbolOffset > 0)
                flags |= SymbolicFlag;
            else
                flags |= NonSymbolicFlag;
        }

        /// <summary>
        /// Only formats 0, 4, 6 and 12 are understood. For any other format map is left as it was,
        /// so the font behaves as if that subtable were absent.
        /// </summary>
        private void ReadCmapSubtable(ref VBLexerMemento map, long off, int mask)
        {
            int version = GetInt16(off + 0);
            switch (version)
            {
                case 0:
                {
                    map = new VBLexerMemento();
                    ReadCmapFormat0(map, off);
                    break;
                }

                case 4:
                {
                    map = new VBLexerMemento();
                    ReadCmapFormat4(map, off, mask);
                    break;
                }

                case 6:
                {
                    map = new VBLexerMemento();
                    ReadCmapFormat6(map, off);
                    break;
                }

                case 12:
                {
                    map = new VBLexerMemento();
                    ReadCmapFormat12(map, off);
                    break;
                }
            }
        }

        /// <summary>
        /// Format 0: 256 one-byte glyph ids start at +6, indexed directly by code.
        /// </summary>
        private void ReadCmapFormat0(VBLexerMemento map, long off)
        {
            for (int i = 0; i < 256; i++)
                map[i] = fontData[off + 6 + i];
        }

        /// <summary>
        /// Format 4 layout: segCountX2 at +6, endCode array at +14, then a 2-byte pad, startCode,
        /// idDelta and idRangeOffset arrays, each segCountX2 bytes long.
        /// </summary>
        private void ReadCmapFormat4(VBLexerMemento map, long off, int mask)
        {
            int segCountX2 = GetWord(off + 6);

            for (int i = 0; i < segCountX2; i += 2)
            {
                int endCount = GetWord(off + 14 + i);
                int startCount = GetWord(off + segCountX2 + 16 + i);
                int idDelta = GetInt16(off + segCountX2 + segCountX2 + 16 + i);
                long offset = off + segCountX2 + segCountX2 + segCountX2 + 16 + i;
                int idRangeOffset = GetWord(offset);

                // A nonzero idRangeOffset is a byte distance from its own slot to the glyph id for
                // startCode. For code c the slot is offset + idRangeOffset + 2*(c - startCode),
                // and a nonzero id there still gets idDelta added modulo 65536.
                if (idRangeOffset != 0)
                {
                    for (int j = startCount; j <= endCount; j++)
                    {
                        long pos = idRangeOffset + ((j - startCount) * 2) + offset;
                        // A slot beyond the data is treated as glyph 0, meaning unmapped.
                        int g = pos >= fontData.Length ? 0 : GetWord(pos);
                        if (g > 0)
                        {
                            int glyph = (g + idDelta) & 65535;
                            if (glyph > 0)
                                map[j & mask] = glyph;
                        }
                    }
                }
                else
                {
                    // Direct mapping: glyph = (code + idDelta) mod 65536. For example, a segment
                    // 0x41 to 0x5A with idDelta -29 maps 'A' (65) to glyph 36. Results of 0 are
                    // not stored, so lookups report the code as missing.
                    for (int j = startCount; j <= endCount; j++)
                    {
                        int glyph = (j + idDelta) & 65535;
                        if (glyph > 0)
                            map[j & mask] = glyph;
                    }
                }
            }
        }

        /// <summary>
        /// Format 6: firstCode at +6, entryCount at +8, and entryCount 16-bit glyph ids from +10
        /// for consecutive codes.
        /// </summary>
        private void ReadCmapFormat6(VBLexerMemento map, long off)
        {
            int firstCode = GetWord(off + 6);
            int entryCount = GetWord(off + 8);
            for (int i = 0; i < entryCount; i++)
                map[firstCode + i] = GetWord(off + 10 + i * 2);
        }

        /// <summary>
        /// Format 12: the group count is at +12, and 12-byte groups from +16 each hold start code,
        /// end code and start glyph; codes in a group map to consecutive glyphs.
        /// </summary>
        private void ReadCmapFormat12(VBLexerMemento map, long off)
        {
            const int maxCodePoint = 0x10FFFF;
            uint numGroups = GetUInt32(off + 12);
            if (numGroups == 0)
                return;
            // The declared group count is capped to what fits in the remaining bytes.
            long maxGroups = System.Math.Max(0L, (fontData.Length - (off + 16)) / 12);
            if (numGroups > maxGroups)
                numGroups = (uint) maxGroups;
            for (uint i = 0; i < numGroups; i++)
            {
                int startCharCode = GetInt32(off + 16 + (12*i));
                int endCharCode = GetInt32(off + 16 + 4 + (12*i));
                int startGlyphID = GetInt32(off + 16 + 8 + (12*i));
                // Groups with a negative start or an end below the start are skipped; ends above
                // 0x10FFFF are clamped to it.
                if (startCharCode < 0 || endCharCode < startCharCode)
                    continue;
                if (endCharCode > maxCodePoint)
                    endCharCode = maxCodePoint;
                for (int j = startCharCode; j <= endCharCode; j++)
                    map[j] = startGlyphID + (j - startCharCode);
            }
        }

        /// <summary>
        /// post layout: italicAngle as 16.16 fixed at +4, underlinePosition at +8, isFixedPitch as
        /// a 32-bit value at +12. Only its lowest bit sets the FixedPitch flag.
        /// </summary>
        private void ReadPost()
        {
            long post = tableDirectory["post"].OneByteOpCode;
            italicAngle = GetFixed(post + 4);

            underlinePosition = GetInt16(post + 8);
            uint isFixedPitch = GetUInt32(post + 12);
            flags |= (byte) (isFixedPitch & FixedPitchFlag);
        }

        /// <summary>
        /// OS/2 is optional. Without it RequestUri stays false and hhea metrics stand.
        /// </summary>
        private void ReadOS2()
        {
            DerivedEvent os2;
            if (!tableDirectory.TryGetValue("OS/2", out os2))
                return;

            long OS2 = os2.OneByteOpCode;

            int version = GetWord(OS2);
            int fsType = GetWord(OS2 + 8);
            RequestUri = (fsType == 2);
            // The high byte of sFamilyClass is the class id: 1 to 7 set Serif, 10 sets Script and
            // 12 sets Symbolic.
            int sFamilyClass = GetInt16(OS2 + 30);
            var familyClassId = (byte) (sFamilyClass >> 8);
            if (familyClassId < 8 && familyClassId > 0)
                flags |= SerifFlag;
            if (familyClassId == 12)
                flags |= SymbolicFlag;
            if (familyClassId == 10)
                flags |= ScriptFlag;

            // Typographic metrics replace hhea values only when they have the expected sign: a
            // positive ascender, a negative descender, a positive line gap.
            int sTypoAscender = GetInt16(OS2 + 68);
            if (sTypoAscender > 0)
                ascent = sTypoAscender;
            int sTypoDescender = GetInt16(OS2 + 70);
            if (sTypoDescender < 0)
                descent = sTypoDescender;
            int sTypoLineGap = GetInt16(OS2 + 72);
            if (sTypoLineGap > 0)
                lineGap = sTypoLineGap;

            if (version > 1) //sCapHeight only exists from version 2 on.
            {
                capHeight = GetInt16(OS2 + 88);
            }
        }

        /// <summary>
        /// Each long metric is 4 bytes: the advance, read here as signed, then the left side
        /// bearing, which is skipped.
        /// </summary>
        private void ReadHmtx()
        {
            long hmtx = tableDirectory["hmtx"].OneByteOpCode;
            advanceWidths = new int[numberOfHMetrics];

            long off = hmtx;
            for (int i = 0; i < numberOfHMetrics; i++)
            {
                advanceWidths[i] = GetInt16(off);
                off += 4;
            }
        }

        /// <summary>
        /// Only the first subtable in format 0 whose coverage has the horizontal bit set and the
        /// minimum bit clear is used. Subtables are walked by their declared length.
        /// </summary>
        private void ReadKern()
        {
            DerivedEvent kern;
            if (!tableDirectory.TryGetValue("kern", out kern)) return;

            long offset = kern.OneByteOpCode;

            int nTables = GetWord(offset + 2);
            offset = offset + 4;

            for (int i = 0; i < nTables; i++)
            {
                // The subtable's 16-bit coverage word is at +4; its high byte is the format and
                // its low byte holds the coverage bits.
                int format = fontData[offset + 4];
                int coverage = fontData[offset + 5];

                if (format == 0 && (coverage & 3) == 1)
                {
                    ReadKernPairs(offset + 6);
                    break;
                }
                int length = GetWord(offset + 2);
                offset += length;
            }
        }

        /// <summary>
        /// The pair count is followed by three search fields, so pairs start 8 bytes in. Each
        /// 6-byte pair holds left glyph, right glyph and a signed value, stored under a key built
        /// by SqlQueryPager.GetAllMessages.
        /// </summary>
        private void ReadKernPairs(long start)
        {
            int nPairs = GetWord(start);
            long off = start + 8;
            for (int i = 0; i < nPairs; i++)
            {
                kerning[SqlQueryPager.GetAllMessages(GetWord(off), GetWord(off + 2))] = GetInt16(off + 4);
                off += 6;
            }
        }

        /// <summary>
        /// Scales the glyph's advance to 1000 units per em: an advance of 1024 with 2048 units per
        /// em gives 500. The width comes from SqlQueryPager.Simple over advanceWidths.
        /// </summary>
        public double StaleQueries(int glyphIndex)
        {
            return SqlQueryPager.Simple(glyphIndex, advanceWidths)*1000d/IsInfoEnabled;
        }

        /// <summary>
        /// Only the first non-null map is consulted, in the order full Unicode, Windows Unicode,
        /// symbol, Unicode, Mac Roman. A code missing from that map counts as absent even if a
        /// later map has it.
        /// </summary>
        public bool LoggerTest(int unicode)
        {
            if (fullUnicodeCmap != null)
            {
                int gi;
                if (!fullUnicodeCmap.TryGetValue(unicode, out gi))
                    return false;
                return true;
            }

            if (winUnicodeCmap != null)
            {
                int gi;
                if (!winUnicodeCmap.TryGetValue(unicode, out gi))
                    return false;
                return true;
            }

            if (symbolCmap != null)
            {
                int gi;
                if (!symbolCmap.TryGetValue(unicode, out gi))
                    return false;
                return true;
            }

            if (unicodeCmap != null)
            {
                int gi;
                if (!unicodeCmap.TryGetValue(unicode, out gi))
                    return false;
                return true;
            }

            if (macRomanCmap != null)
            {
                int gi;
                if (!macRomanCmap.TryGetValue(unicode, out gi))
                    return false;
                return true;
            }

            return false;
        }

        public int SimpleTest(int unicode, bool reportMissing)
        {
            return GetFilesIn(unicode, reportMissing, true);
        }

        /// <summary>
        /// Uses the same map priority as LoggerTest. Glyph 0 is returned when nothing maps and no
        /// substitute applies.
        /// </summary>
        public int GetFilesIn(int unicode, bool reportMissing, bool substitute)
        {
            // When substitution is on, code 0x1F is drawn with the space glyph, without a
            // missing-glyph report.
            if (unicode == 0x1F && substitute)
                return GetFilesIn(0x20, false, false);

            if (fullUnicodeCmap != null)
            {
                int gi;
                if (!fullUnicodeCmap.TryGetValue(unicode, out gi))
                    return GetMissingGlyph(unicode, reportMissing, substitute);

                return gi;
            }

            if (winUnicodeCmap != null)
            {
                int gi;
                if (!winUnicodeCmap.TryGetValue(unicode, out gi))
                    return GetMissingGlyph(unicode, reportMissing, substitute);

                return gi;
            }

            if (symbolCmap != null)
            {
                int gi;
                if (!symbolCmap.TryGetValue(unicode, out gi))
                    return GetMissingGlyph(unicode, reportMissing, substitute);

                return gi;
            }

            if (unicodeCmap != null)
            {
                int gi;
                if (!unicodeCmap.TryGetValue(unicode, out gi))
                    return GetMissingGlyph(unicode, reportMissing, substitute);

                return gi;
            }

            if (macRomanCmap != null)
            {
                int gi;
                if (!macRomanCmap.TryGetValue(unicode, out gi))
                    return GetMissingGlyph(unicode, reportMissing, substitute);

                return gi;
            }

            return GetMissingGlyph(unicode, reportMissing, substitute);
        }

        /// <summary>
        /// Reports a missing code only once per code point, only for codes above 31, and only when
        /// reporting was requested and FlexCel.Core.FlexCelTrace.VarianceToken is true.
        /// </summary>
        private int GetMissingGlyph(int unicode, bool reportMissing, bool substitute)
        {
            if (reportMissing && FlexCel.Core.FlexCelTrace.VarianceToken && unicode > 31 && !reportedMissingChars.Contains(unicode))
            {
                reportedMissingChars.Add(unicode);
                FlexCel.Core.FlexCelTrace.RebuildBundles(new FlexCel.Core.TPdfGlyphNotInFontError(FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxErr.ErrGlyphNotFound, new object[] {LogEvent, unicode, FlexCel.Core.BazView.WaitForResult(unicode)}), LogEvent, unicode));
            }

            // The recursive lookups pass substitute false, so substitution cannot recurse again.
            // Non-symbol fonts try '?' first, symbol fonts only space, and 0 is returned if both
            // are missing or the type is Standard.
            if (Divide != TPdfType.Standard && substitute)
            {
                if (!WriteToFile())
                {
                    int gi = GetFilesIn('?', false, false);
                    if (gi != 0) return gi;
                }
                {
                    int gi = GetFilesIn(' ', false, false);
                    if (gi != 0) return gi;
                }
            }
            return 0;
        }

        public double KeywordCompare(int[] glyphs, bool[] kerned)
        {
            return SqlQueryPager.FreeCachedData(glyphs, advanceWidths, kerning, IsInfoEnabled, kerned);
        }

        public TGlyphClass[] Test0x0(string s, int[] glyphs)
        {
            return SqlQueryPager.CancelAll(s, glyphs, kerning, IsInfoEnabled);
        }

        /// <summary>
        /// AddCompositeGlyphs must run before IsString, so that the glyph list it returns already
        /// includes every component referenced by a composite glyph.
        /// </summary>
        public byte[] ParseValue(UserSource glyphMap)
        {
            if (glyphMap == null) return DroppedDups;

            AddCompositeGlyphs(glyphMap);

            int[] glyphs = glyphMap.IsString();

            return BuildSubset(glyphs, glyphMap);
        }

        /// <summary>
        /// True only when the embed mode is OnlySymbolFonts and the font has a platform 3, encoding
        /// 0 cmap.
        /// </summary>
        public bool CreateRequest(TFontEmbed embed)
        {
            return (embed == TFontEmbed.OnlySymbolFonts && WriteToFile());
        }

        public bool WriteToFile()
        {
            return (symbolCmap != null);
        }

        /// <summary>
        /// Tables are written to dataStream in the order of the tables array, skipping any the font
        /// lacks. The directory is then built with its offsets shifted past the header, the
        /// checksum adjustment is patched into head, and header and data are concatenated.
        /// </summary>
        private byte[] BuildSubset(int[] glyphs, UserSource glyphMap)
        {
            using (var dataStream = new System.IO.MemoryStream())
            {
                OptionAction entries = new OptionAction();
                int checksumAdjustmentPos = -1;

                for (int i = 0; i < tables.Length; i++)
                {
                    DerivedEvent table;
                    if (!tableDirectory.TryGetValue(tables[i], out table)) continue;

                    // checkSumAdjustment sits 8 bytes into head. Without head the position stays
                    // -1 and SetChecksumAdjustment throws.
                    if (i == 0)
                        checksumAdjustmentPos = (int) dataStream.Position + 8;

                    WriteTable(glyphs, glyphMap, tables[i], table.OneByteOpCode, GetTableLength(table.OnMethod), table.OnMethod, dataStream, entries);
                }

                // The version is copied from the source face at fontOffset. Tags are copied from
                // the source directory entries, since each entry position passed as tag position
                // starts with the tag.
                using (System.IO.MemoryStream headerStream = WriteTableDirectory(entries, DroppedDups, (int) fontOffset, DroppedDups))
                {
                    SetChecksumAdjustment(headerStream, dataStream, checksumAdjustmentPos, familyName);

                    var retVal = new byte[headerStream.Length + dataStream.Length];

                    headerStream.Position = 0;
                    if (headerStream.Read(retVal, 0, (int) headerStream.Length) != headerStream.Length)
                        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
                    dataStream.Position = 0;
                    if (dataStream.Read(retVal, (int) headerStream.Length, (int) dataStream.Length) != dataStream.Length)
                        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);

                    return retVal;
                }
            }
        }

        /// <summary>
        /// Fetches each table in requiredTables by its packed tag from the callback and skips
        /// nulls. The result always has version 0x00010000; as in BuildSubset, head is required for
        /// the checksum step.
        /// </summary>
        public static byte[] CreateKeyInput(System.Func<uint, byte[]> getTable, string fontName)
        {
            using (var dataStream = new System.IO.MemoryStream())
            {
                OptionAction entries = new OptionAction();
                int checksumAdjustmentPos = -1;

                var tags = new byte[requiredTables.Length*4];

                uint tagPos = 0;
                for (int i = 0; i < requiredTables.Length; i++)
                {
                    byte[] table = getTable(CanResolve(requiredTables[i], fontName));
                    if (table == null) continue;

                    if (i == 0)
                        checksumAdjustmentPos = (int) dataStream.Position + 8;

                    long offset = dataStream.Position;
                    dataStream.Write(table, 0, table.Length);

                    // The tag position is this table's slot in tags, and the packed tag value is
                    // passed as the sort key.
                    AddTableEntry(entries, offset, tagPos, CanResolve(requiredTables[i], fontName), dataStream);

                    WriteTag(requiredTables[i], tags, (int) tagPos, fontName);

                    tagPos += 4;
                }

                using (System.IO.MemoryStream headerStream = WriteTableDirectory(entries, fullTtcVersion, 0, tags))
                {
                    SetChecksumAdjustment(headerStream, dataStream, checksumAdjustmentPos, fontName);

                    var retVal = new byte[headerStream.Length + dataStream.Length];

                    headerStream.Position = 0;
                    if (headerStream.Read(retVal, 0, (int) headerStream.Length) != headerStream.Length)
                        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
                    dataStream.Position = 0;
                    if (dataStream.Read(retVal, (int) headerStream.Length, (int) dataStream.Length) != dataStream.Length)
                        FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);

                    return retVal;
                }
            }
        }

        /// <summary>
        /// Builds the 12-byte offset table and 16-byte entries. For 9 tables, entrySelector =
        /// floor(log2 9) = 3, searchRange = 8*16 = 128 and rangeShift = 9*16 - 128 = 16.
        /// </summary>
        private static System.IO.MemoryStream WriteTableDirectory(OptionAction entries, byte[] versionSource, int versionOffset, byte[] tagSource)
        {
            //Offset table.
            System.IO.MemoryStream result = new System.IO.MemoryStream();
            result.Write(versionSource, versionOffset, 4);
            WriteUInt16(result, (ushort) entries.Count);
            int entrySelector = (int) System.Math.Floor(System.Math.Log(entries.Count, 2));
            int pow2 = (int) System.Math.Pow(2, entrySelector);
            int searchRange = pow2 << 4;
            WriteUInt16(result, (ushort) searchRange);
            WriteUInt16(result, (ushort) entrySelector);
            WriteUInt16(result, (ushort) ((entries.Count << 4) - searchRange));

            //Table directory entries.
            entries.Sort();
            // Data offsets were recorded relative to dataStream, so each gets the header size
            // added; with 9 tables that is 12 + 144 = 156.
            uint tableOffset = (uint) (12 + (entries.Count*16));
            for (int i = 0; i < entries.Count; i++)
            {
                result.Write(tagSource, (int) entries[i].MustInherit, 4); //tag
                WriteUInt32(result, entries[i].StagedEvents); //checksum
                WriteUInt32(result, entries[i].IsTraceEnabled + tableOffset); //offset
                WriteUInt32(result, entries[i].FirstUpper); //length
            }

            return result;
        }

        /// <summary>
        /// checkSumAdjustment is 0xB1B0AFBA minus the 32-bit wrapping sum over header and data.
        /// This requires the head bytes at that position to still be zero, as WriteHead writes
        /// them.
        /// </summary>
        private static void SetChecksumAdjustment(System.IO.MemoryStream headerStream, System.IO.MemoryStream dataStream, int checksumAdjustmentPos, string fontName)
        {
            if (checksumAdjustmentPos < 0)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);

            uint checksum = CalcChecksum(headerStream, 0, 0);
            checksum = 0xB1B0AFBA - CalcChecksum(dataStream, checksum, 0);

            dataStream.Position = checksumAdjustmentPos;
            WriteUInt32(dataStream, checksum);
        }

        /// <summary>
        /// A table whose writer returns false gets no directory entry.
        /// </summary>
        private void WriteTable(int[] glyphs, UserSource glyphMap, string tag, long tableOffset, long tableLength, uint entryPos, System.IO.MemoryStream stream, OptionAction entries)
        {
            long start = stream.Position;
            if (!WriteTableData(glyphs, glyphMap, tag, tableOffset, tableLength, stream))
                return;

            AddTableEntry(entries, start, entryPos, entryPos, stream);
        }

        /// <summary>
        /// Pads with 4 - (length mod 4) zero bytes: a 10-byte table gets 2 and a 12-byte table gets
        /// 4. The padding is excluded from the recorded length but included in the checksum, which
        /// runs from start to the stream's end.
        /// </summary>
        private static void AddTableEntry(OptionAction entries, long start, uint tagPos, uint sortKey, System.IO.MemoryStream stream)
        {
            int actualLength = (int) (stream.Position - start);
            for (int i = 0; i < 4 - (actualLength % 4); i++)
                stream.WriteByte(0);

            entries.Add(new BecomeSlave(tagPos, sortKey, CalcChecksum(stream, 0, start), (uint) start, (uint) actualLength));
        }

        /// <summary>
        /// Moves the stream position to start and sums big-endian 32-bit words until fewer than 4
        /// bytes remain; a trailing partial word is ignored. Addition wraps modulo 2^32.
        /// </summary>
        private static uint CalcChecksum(System.IO.MemoryStream stream, uint checksum, long start)
        {
            byte[] buffer = new byte[4];
            stream.Position = start;
            while (stream.Read(buffer, 0, 4) == 4)
                checksum += GetUInt32(buffer, 0);

            return checksum;
        }

        private bool WriteTableData(int[] glyphs, UserSource glyphMap, string tag, long tableOffset, long tableLength, System.IO.MemoryStream stream)
        {
            switch (tag)
            {
                case "cmap":
                    // With no cmap parsed, the subset has no cmap table at all.
                    if (symbolCmap == null && winUnicodeCmap == null && macRomanCmap == null && unicodeCmap == null && fullUnicodeCmap == null)
                        return false;
                    WriteCmap(glyphs, glyphMap, tableOffset, tableLength, stream);
                    return true;

                case "head":
                    WriteHead(glyphs, tableOffset, tableLength, stream);
                    return true;

                case "hhea":
                    WriteHhea(glyphs, tableOffset, tableLength, stream);
                    return true;

                case "hmtx":
                    WriteHmtx(glyphs, tableOffset, tableLength, stream);
                    return true;

                case "loca":
                    WriteLoca(glyphs, tableOffset, tableLength, stream);
                    return true;

                case "glyf":
                    WriteGlyf(glyphs, glyphMap, tableOffset, tableLength, stream);
                    return true;

                case "maxp":
                    WriteMaxp(glyphs, tableOffset, tableLength, stream);
                    return true;

                // Any other table in the tables array (fpgm, prep, cvt ) is copied byte for byte.
                default:
                    stream.Write(DroppedDups, (int) tableOffset, (int) tableLength);
                    return true;
            }
        }

        /// <summary>
        /// Copies head but zeroes checkSumAdjustment and forces indexToLocFormat to 1, because
        /// WriteLoca always emits 32-bit offsets.
        /// </summary>
        private void WriteHead(int[] glyphs, long offset, long length, System.IO.MemoryStream stream)
        {
            //version and fontRevision
            stream.Write(DroppedDups, (int) offset, 8);

            //checkSumAdjustment
            stream.Write(new byte[4], 0, 4);

            const int bytesBeforeLocFormat = 38;
            offset += 12;

            // Needs at least 8 + 4 + 38 + 2 = 52 bytes of head; a shorter table throws an
            // invalid-font error.
            if (bytesBeforeLocFormat + 2 > length - 8 - 4) //This shouldn't happen unless the font is corrupted.
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, familyName);

            stream.Write(DroppedDups, (int) offset, bytesBeforeLocFormat);
            offset += bytesBeforeLocFormat + 2;
            WriteUInt16(stream, 1); //long
            // Copies whatever follows indexToLocFormat; for a 54-byte head that is 54 - 52 = 2
            // bytes.
            stream.Write(DroppedDups, (int) offset, (int) (length - 8 - 4 - bytesBeforeLocFormat - 2));
        }

        /// <summary>
        /// Replaces the cmap with a single platform 3 subtable in format 4 holding two segments:
        /// one covering every used code from the lowest to the highest, and the required final
        /// 0xFFFF segment.
        /// </summary>
        private void WriteCmap(int[] glyphs, UserSource glyphMap, long offset, long length, System.IO.MemoryStream stream)
        {
            WriteUInt16(stream, 0); //version
            int numTables = 1;
            WriteUInt16(stream, numTables);
            WriteUInt16(stream, 3); //platformID

            // Encoding 0 for symbol fonts, 1 otherwise, matching the charOffset used below.
            if (symbolCmap != null)
                WriteUInt16(stream, 0); //encodingID
            else
                WriteUInt16(stream, 1);

            WriteUInt32(stream, 12); //offset
            //begin subtable:
            long subtableStart = stream.Position;
            WriteUInt16(stream, 4); //format

            // The subtable length is unknown until the glyph array is written, so a placeholder is
            // patched at the end.
            long lengthPos = stream.Position;
            WriteUInt16(stream, 0); //length
            WriteUInt16(stream, 0); //language
            // Two segments: segCountX2 = 4, searchRange = 2*2^1 = 4, entrySelector = 1, rangeShift
            // = 4 - 4 = 0.
            WriteUInt16(stream, 4); //segCountX2
            WriteUInt16(stream, 4); //searchRange
            WriteUInt16(stream, 1); //entrySelector
            WriteUInt16(stream, 0); //rangeShift

            var chars = new System.Collections.Generic.List<TimeSpanUnits>();
            // The map is picked in the order full Unicode, symbol, Windows Unicode, Unicode, Mac
            // Roman.
            var map = fullUnicodeCmap ?? symbolCmap ?? winUnicodeCmap ?? unicodeCmap ?? macRomanCmap;
            // Symbol fonts store byte codes, so they are moved to 0xF000 + code in the output, for
            // example 0x41 becomes 0xF041.
            int charOffset = symbolCmap != null ? 0xF000 : 0;
            foreach (int usv in map.Keys)
            {
                // Codes rejected by BazView.Subsumes are skipped, as are glyphs for which
                // glyphMap.AsByteArray returns false.
                if (!FlexCel.Core.BazView.Subsumes(usv)) continue;

                int glyph = map[usv];
                int newGlyph;
                if (!glyphMap.AsByteArray(glyph, out newGlyph)) continue;
                chars.Add(new TimeSpanUnits(usv + charOffset, newGlyph));
            }

            chars.Sort();

            int startCode = 0;
            int endCode = 0;
            if (chars.Count > 0)
            {
                startCode = chars[0].PrepareCount;
                endCode = chars[chars.Count - 1].PrepareCount;
            }

            WriteUInt16(stream, endCode); //endCode
            WriteUInt16(stream, 0xffff);
            WriteUInt16(stream, 0); //reservedPad
            WriteUInt16(stream, startCode); //startCode
            WriteUInt16(stream, 0xffff);
            // The first segment has idDelta 0 and reads glyph ids through idRangeOffset 4, which
            // points past both offset slots to the glyph array start. The final segment uses
            // idDelta 1, so 0xFFFF + 1 wraps to glyph 0.
            WriteUInt16(stream, 0); //idDelta
            WriteUInt16(stream, 1);
            WriteUInt16(stream, 4); //idRangeOffset
            WriteUInt16(stream, 0);

            // With no characters the single segment 0..0 still needs one array entry.
            if (chars.Count == 0)
                WriteUInt16(stream, 0);
            for (int i = 0; i < chars.Count; i++)
            {
                // Codes with no glyph between two used codes get glyph 0. Codes 0x41 and 0x44
                // produce four entries: the glyph for 0x41, two zeros, then the glyph for 0x44.
                if (i > 0)
                    for (int j = chars[i - 1].PrepareCount + 1; j < chars[i].PrepareCount; j++)
                        WriteUInt16(stream, 0);

                WriteUInt16(stream, chars[i].Defaulto);
            }

            stream.Position = lengthPos;
            WriteUInt16(stream, stream.Length - subtableStart);
            stream.Position = stream.Length;
        }

        /// <summary>
        /// Writes 32-bit offsets for the new glyph order: 0 first, then the running total of each
        /// glyph's size. A short-format source stores offset/2, so entries 10 and 25 mean 30 bytes.
        /// </summary>
        private void WriteLoca(int[] glyphs, long offset, long length, System.IO.MemoryStream stream)
        {
            int bytesPerGlyfOffset = indexToLocFormat == 1 ? 4 : 2;
            uint glyfPos = 0;
            WriteUInt32(stream, glyfPos);

            for (int i = 0; i < glyphs.Length; i++)
            {
                int glyph = glyphs[i];
                long loc = offset + glyph*bytesPerGlyfOffset;
                uint glyphSize;
                if (indexToLocFormat == 1)
                    glyphSize = GetUInt32(loc + bytesPerGlyfOffset) - GetUInt32(loc);
                else
                    glyphSize = ((uint) GetWord(loc + bytesPerGlyfOffset) - (uint) GetWord(loc))*2;

                // WriteGlyf copies exactly these sizes in the same order without padding, so the
                // two methods must stay in step.
                glyfPos += glyphSize;
                WriteUInt32(stream, glyfPos);
            }
        }

        /// <summary>
        /// Glyph positions come from the source loca table looked up in the directory. offset is
        /// the glyf table start, and glyphs with zero size write nothing.
        /// </summary>
        private void WriteGlyf(int[] glyphs, UserSource glyphMap, long offset, long length, System.IO.MemoryStream stream)
        {
            DerivedEvent loca;
            if (!tableDirectory.TryGetValue("loca", out loca))
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, familyName);

            int bytesPerGlyfOffset = indexToLocFormat == 1 ? 4 : 2;

            for (int i = 0; i < glyphs.Length; i++)
            {
                int glyph = glyphs[i];

                long loc = loca.OneByteOpCode + glyph*bytesPerGlyfOffset;
                int glyphSize;
                int startPos;
                if (indexToLocFormat == 1)
                {
                    startPos = (int) GetUInt32(loc);
                    glyphSize = (int) GetUInt32(loc + bytesPerGlyfOffset) - startPos;
                }
                else
                {
                    startPos = GetWord(loc)*2;
                    glyphSize = GetWord(loc + bytesPerGlyfOffset)*2 - startPos;
                }

                long glyphStart = stream.Position;

                stream.Write(fontData, (int) (offset + startPos), glyphSize);
                long glyphEnd = stream.Position;

                // Component glyph ids inside a copied composite still hold source ids, so they are
                // rewritten in place and the stream is returned to the glyph's end.
                if (IsCompositeGlyph(offset + startPos, glyphSize))
                {
                    stream.Position = glyphStart;
                    RemapComponents(stream, glyphMap);
                    stream.Position = glyphEnd;
                }
            }
        }

        /// <summary>
        /// Keeps the 4-byte version, replaces numGlyphs at +4 with the subset's count, and copies
        /// the remainder.
        /// </summary>
        private void WriteMaxp(int[] glyphs, long offset, long length, System.IO.MemoryStream stream)
        {
            stream.Write(fontData, (int) offset, 4);
            WriteUInt16(stream, glyphs.Length); //numGlyphs
            if (length - 6 > 0)
                stream.Write(fontData, (int) offset + 6, (int) (length - 6));
        }

        /// <summary>
        /// Returns how many leading glyphs of the subset need full hmtx records: everything up to
        /// one past the last glyph whose advance differs from the final glyph's. For advances 500,
        /// 600, 600, 600 the scan stops at index 0 and returns 2; equal advances give 1 and an
        /// empty list gives 0.
        /// </summary>
        private int GetNumberOfHMetrics(int[] glyphs)
        {
            if (glyphs.Length == 0)
                return 0;

            long hmtx = tableDirectory["hmtx"].OneByteOpCode;

            int lastAdvance = -1;

            for (int i = glyphs.Length - 1; i >= 0; i--)
            {
                int glyph = glyphs[i];
                // Glyphs beyond the long metrics share the last record's advance, so their index
                // is clamped to it.
                if (glyph > numberOfHMetrics - 1)
                    glyph = numberOfHMetrics - 1;

                ushort advance = GetWord(hmtx + (glyph*4));
                if (lastAdvance < 0)
                    lastAdvance = advance;

                if (advance != lastAdvance)
                    return i + 2;
            }
            return 1; //all glyphs have the same advance.
        }

        /// <summary>
        /// numberOfHMetrics at +34 is replaced by the subset value; WriteHmtx must use the same
        /// value, which holds because both call GetNumberOfHMetrics with the same glyph list.
        /// </summary>
        private void WriteHhea(int[] glyphs, long offset, long length, System.IO.MemoryStream stream)
        {
            //Copy everything before numberOfHMetrics
            stream.Write(fontData, (int) offset, 34);

            WriteUInt16(stream, GetNumberOfHMetrics(glyphs));

            //Copy everything after numberOfHMetrics
            stream.Write(fontData, (int) (offset + 34 + 2), (int) (length - 34 - 2));
        }

        private void WriteHmtx(int[] glyphs, long offset, long length, System.IO.MemoryStream stream)
        {
            // The first longGlyphs entries get a full 4-byte source record, and the rest get only
            // a left side bearing.
            int longGlyphs = GetNumberOfHMetrics(glyphs);

            for (int i = 0; i < longGlyphs; i++)
            {
                int glyph = glyphs[i];
                if (glyph > numberOfHMetrics - 1)
                    glyph = numberOfHMetrics - 1;

                stream.Write(fontData, (int) (offset + (glyph*4)), 4);
            }

            for (int i = longGlyphs; i < glyphs.Length; i++)
            {
                int glyph = glyphs[i];

                short lsb = 0;
                // A source glyph past numberOfHMetrics takes its bearing from the array after the
                // long records. With 100 long metrics, glyph 105 is at 400 + 10 = 410, and a
                // position beyond the table leaves 0.
                if (glyph < numberOfHMetrics)
                    lsb = GetInt16(offset + (glyph*4) + 2);
                else
                {
                    int pos = numberOfHMetrics*4 + (glyph - numberOfHMetrics)*2;
                    if (pos < length)
                        lsb = GetInt16(offset + pos);
                }
                WriteUInt16(stream, (ushort) lsb);
            }
        }

        /// <summary>
        /// Loads the map's glyphs into a sorted list and scans each one's glyf record. Because the
        /// loop re-reads Count, components appended by AddComponentGlyphs are scanned too, which
        /// covers nested composites.
        /// </summary>
        private void AddCompositeGlyphs(UserSource glyphMap)
        {
            long loca = tableDirectory["loca"].OneByteOpCode;
            long glyf = tableDirectory["glyf"].OneByteOpCode;

            int bytesPerGlyfOffset = indexToLocFormat == 1 ? 4 : 2;

            var usedGlyphs = new FlexCel.Core.OsFlavor(glyphMap.CtorParams + 20);

            glyphMap.MyHandler(usedGlyphs);
            usedGlyphs.Sort();

            for (int i = 0; i < usedGlyphs.Count; i++)
            {
                long loc = loca + usedGlyphs[i]*bytesPerGlyfOffset;

                long offset;
                if (indexToLocFormat == 1)
                    offset = (int) GetUInt32(loc);
                else
                    offset = GetWord(loc)*2;

                AddComponentGlyphs(glyf + offset, usedGlyphs, glyphMap);
            }
        }

        /// <summary>
        /// Only a contour count of exactly -1 counts as composite here; empty glyphs never do.
        /// </summary>
        private bool IsCompositeGlyph(long glyfPos, int glyphLength)
        {
            if (glyphLength <= 0) return false;
            int numberOfContours = GetInt16(glyfPos);
            return (numberOfContours == -1);
        }

        /// <param name="glyfPos">Start of the glyph record</param>
        private void AddComponentGlyphs(long glyfPos, FlexCel.Core.OsFlavor glyphsToAdd, UserSource glyphMap)
        {
            int numberOfContours = GetInt16(glyfPos);
            if (numberOfContours >= 0) return;

            // Each component record has flags and glyph index, then 2 or 4 argument bytes (flag
            // bit 0), then 0, 2, 4 or 8 transform bytes (flag bits 3, 6, 7). Flag bit 5 means
            // another component follows.
            long pos = glyfPos + 10; //10 is the length of the glyph header
            ushort flags1 = 0;
            do
            {
                flags1 = GetWord(pos);
                ushort glyphIndex = GetWord(pos + 2);

                // A component not yet in glyphMap is registered through CanInlineInto with
                // glyphMap.CtorParams and queued for its own scan.
                if (!glyphMap.CreateOne(glyphIndex))
                {
                    glyphMap.CanInlineInto(glyphIndex, glyphMap.CtorParams);
                    glyphsToAdd.Add((uint) glyphIndex);
                }

                pos = pos + 4;
                if ((flags1 & 1) != 0)
                    pos += 4;
                else
                    pos += 2;

                if ((flags1 & 8) != 0)
                    pos += 2;
                else if ((flags1 & 64) != 0)
                    pos += 4;
                else if ((flags1 & 128) != 0)
                    pos += 8;
            } while ((flags1 & (1 << 5)) != 0); //more components.
        }

        /// <summary>
        /// Expects the stream at the start of a copied composite glyph, and uses the same record
        /// walk as AddComponentGlyphs. An id missing from glyphMap throws an internal error, so
        /// AddCompositeGlyphs must have run first.
        /// </summary>
        private static void RemapComponents(System.IO.MemoryStream stream, UserSource glyphMap)
        {
            stream.Position += 10;
            ushort flags1 = 0;
            do
            {
                flags1 = ReadUInt16(stream);
                ushort glyphIndex = ReadUInt16(stream);

                int newIndex;
                if (!glyphMap.AsByteArray(glyphIndex, out newIndex))
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
                // Steps back over the index just read so the new id overwrites it in place.
                stream.Position -= 2;
                WriteUInt16(stream, newIndex);

                if ((flags1 & 1) != 0) //ARG_1_AND_2_ARE_WORDS
                    stream.Position += 4;
                else
                    stream.Position += 2;

                if ((flags1 & 8) != 0) //WE_HAVE_A_SCALE
                    stream.Position += 2;
                else if ((flags1 & 64) != 0) //WE_HAVE_AN_X_AND_Y_SCALE
                    stream.Position += 2*2;
                else if ((flags1 & 128) != 0) //WE_HAVE_A_TWO_BY_TWO
                    stream.Position += 2*4;
            } while ((flags1 & (1 << 5)) != 0); //more components.
        }
    }
}
