/*
 * Parses an sfnt (TrueType or OpenType) font or font collection held in fontData and builds
 * embeddable font data from it. Construction locates the font, matching by name inside a
 * collection, and records every table's position in tables. It then reads name and head, followed
 * by hhea, cmap, post, OS/2 and hmtx. Kerning and the GSUB, GPOS and GDEF layout tables are parsed
 * only on demand, through TestMinLocal and ToResult. Glyph lookup (AddConverter), widths
 * (QueryCommits, GetPacks) and shaping (AnyVerb, GetLog) read the state those steps fill.
 * AddBehavior and GetReadPoint write a new font: table bytes go into one stream, a directory with
 * checksums into another, and head's checksumAdjustment is patched before both are joined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using FlexCel.Core;
using FlexCel.Render;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal class TextAnchorNode
    {
        /// <summary>
        /// Raw font bytes, indexed by absolute byte position; every Get* reader below takes
        /// big-endian values from it, and the table positions stored in tables are absolute within
        /// it too.
        /// </summary>
        private readonly DateAuto fontData;
        /// <summary>
        /// Start of the selected font's offset table: 0 for a plain font, and for a collection the
        /// value read from the collection's offset array, set before each ReadTables call.
        /// </summary>
        private uint fontOffset;

        /// <summary>
        /// Map from tag to directory entry, rebuilt by ReadTableOffsets for each font read; an
        /// entry's Vshape is the table position and Google the position of its 16-byte directory
        /// record.
        /// </summary>
        private UIRequestTools tables;

        private string postScriptName;
        private string family;

        /// <summary>
        /// Every distinct family name (name ID 1) found in any language; used to match a font by
        /// name inside a collection and returned by GetFontInfos.
        /// </summary>
        private string[] fontNames;

        private string subFamily;
        private string id;
        private string copyright;
        private string manufacturer;
        private string license;

        /// <summary>
        /// Bounding box from head, filled by ReadHead into its four fields in xMin, yMin, xMax,
        /// yMax order.
        /// </summary>
        private TFeatureTag fontBox;
        private int unitsPerEm;
        /// <summary>
        /// 0 when loca stores offsets as ushort halves, 1 when it stores uint offsets; set by
        /// ReadHead and used by WriteLoca, WriteGlyf and AddCompositeGlyphs to read the source
        /// loca.
        /// </summary>
        private int indexToLocFormat;
        private double italicAngle;
        private int underlinePosition;
        private int underlineThickness;
        private int strikeoutPosition;
        private int strikeoutSize;
        /// <summary>
        /// Start as the hhea values; ReadOS2 replaces them with the OS/2 typo values when those
        /// have a usable sign.
        /// </summary>
        private int ascent;
        private int descent;
        private int lineGap;
        private int capHeight;
        /// <summary>
        /// Bit set built up by ReadHead, ReadCmap, ReadPost and ReadOS2 using the bit values their
        /// comments name; ReadTableOffsets resets it to 0 so each font of a collection starts
        /// clean.
        /// </summary>
        private int flags;
        /// <summary>
        /// Number of full advance-width records at the start of hmtx, from hhea; glyphs at or past
        /// this index share the last record's advance.
        /// </summary>
        private int numberOfHMetrics;

        /// <summary>
        /// Advance widths in font units for glyphs 0 to numberOfHMetrics - 1; null until ReadHMTX
        /// runs.
        /// </summary>
        private int[] advanceWidths;
        /// <summary>
        /// Kerning pairs from the kern table; null until TestMinLocal, which creates the map before
        /// reading so the table is read at most once.
        /// </summary>
        internal ActionLog Acquired;
        /// <summary>
        /// One field per cmap subtable kind. SelectCmap decodes at most one of them, so every
        /// lookup simply takes the first non-null field in the same priority order.
        /// </summary>
        private DiscardedSym unicodeCmap;
        private DiscardedSym macCmap;
        private DiscardedSym symbolCmap;
        private DiscardedSym windowsCmap;
        private DiscardedSym ucs4Cmap;
        /// <summary>
        /// True only when the OS/2 fsType equals exactly 2; any other combination of fsType bits
        /// leaves it false.
        /// </summary>
        public bool InsertedText;
        /// <summary>
        /// Layout tables, null until ToResult. Once ToResult runs they are non-null even when the
        /// font lacks the table, so absent tables are not looked for again.
        /// </summary>
        private RedFixture gpos;
        private FakeOutputNode gsub;
        private LiftedOperator gdef;

        /// <summary>
        /// With a null fontName nothing is parsed and only fontData is kept; TryGetValue starts
        /// this way and then reads through GetFontInfos. Every other member relies on the parsing
        /// done by ReadTableDirectory.
        /// </summary>
        public TextAnchorNode(DateAuto newData, string fontName)
        {
            fontData = newData;
            if (fontName == null) return;
            ReadTableDirectory(fontName);
        }

        /// <summary>
        /// Bounding box from head, in font units.
        /// </summary>
        public TFeatureTag ViewData
        {
            get
            {
                return fontBox;
            }
        }

        public string CultureName
        {
            get
            {
                return postScriptName;
            }
        }

        public string NullPointer
        {
            get
            {
                return family;
            }
        }

        public string FindBy
        {
            get
            {
                return subFamily;
            }
        }

        public string Tagger
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Units per em from head; QueryCommits divides widths by it, and GetPacks passes it on to
        /// ValueSet.TestCNoId.
        /// </summary>
        public int KeyValue
        {
            get
            {
                return unitsPerEm;
            }
        }

        /// <summary>
        /// True for fonts with CFF outlines; AddBehavior then takes the CFF path instead of
        /// building a glyf-based subset.
        /// </summary>
        public bool ArrayIndex
        {
            get
            {
                return tables.ContainsKey("CFF ");
            }
        }

        /// <summary>
        /// True for fonts with glyf outlines.
        /// </summary>
        public bool Discount
        {
            get
            {
                return tables.ContainsKey("glyf");
            }
        }
        public string PackageId
        {
            get
            {
                return copyright;
            }
        }
        public string PeopleCustom
        {
            get
            {
                return manufacturer;
            }
        }
        public string IsAnsiClass
        {
            get
            {
                return license;
            }
        }
        public double IsListCreated
        {
            get
            {
                return italicAngle;
            }
        }
        public int MetaWriteRole
        {
            get
            {
                return underlinePosition;
            }
        }
        public int AssemblyId
        {
            get
            {
                return underlineThickness;
            }
        }
        public int CurrentTab
        {
            get
            {
                return strikeoutPosition;
            }
        }
        public int AsRegex
        {
            get
            {
                return strikeoutSize;
            }
        }
        public int AverageRating
        {
            get
            {
                return descent;
            }
        }
        public int Quotes
        {
            get
            {
                return ascent;
            }
        }
        public int StrokeShape
        {
            get
            {
                return lineGap;
            }
        }
        public int OrderType
        {
            get
            {
                return capHeight;
            }
        }
        /// <summary>
        /// Flags accumulated while reading; in GetFontInfos this holds only the bits ReadHead sets,
        /// because the metric readers have not run.
        /// </summary>
        public int HasNext
        {
            get
            {
                return flags;
            }
        }

        /// <summary>
        /// Big-endian read, most significant byte first as in all sfnt data. Example: bytes 0x01
        /// 0x2C give 300.
        /// </summary>
        private ushort GetUshort(long p)
        {
            return (ushort)((fontData[p] << 8) + fontData[p + 1]);
        }

        /// <summary>
        /// Same bytes as GetUshort, but the cast to short turns 0x8000 and above negative; for
        /// example 0xFFFF gives -1.
        /// </summary>
        private short GetShort(long p)
        {
            return (short)((fontData[p] << 8) + fontData[p + 1]);
        }

        /// <summary>
        /// Each byte is widened to uint before shifting, so a top byte of 0x80 or more gives a
        /// large positive value rather than a negative one.
        /// </summary>
        private UInt32 GetUint(long pos)
        {
            return (UInt32)(((uint)fontData[pos] << 24) + ((uint)fontData[pos + 1] << 16) + ((uint)fontData[pos + 2] << 8) + fontData[pos + 3]);
        }

        /// <summary>
        /// Same big-endian read over a plain array; CalcChecksum uses it on its 4-byte buffer.
        /// </summary>
        private static UInt32 GetUint(byte[] mem, long pos)
        {
            return (UInt32)(((uint)mem[pos] << 24) + ((uint)mem[pos + 1] << 16) + ((uint)mem[pos + 2] << 8) + mem[pos + 3]);
        }


        /// <summary>
        /// Shifts int values, so a top byte of 0x80 or more yields a negative result; used for
        /// signed 32-bit fields and by GetFixed.
        /// </summary>
        private int GetInt(long pos)
        {
            return (int)((fontData[pos] << 24) + (fontData[pos + 1] << 16) + (fontData[pos + 2] << 8) + fontData[pos + 3]);            
        }

        /// <summary>
        /// Reads a 16.16 fixed-point number as the signed integer divided by 65536. Example: bytes
        /// FF F4 80 00 give -753664 / 65536 = -11.5.
        /// </summary>
        private double GetFixed(long pos)
        {
            return (GetInt(pos) / 65536.0);
        }

        /// <summary>
        /// Used for Windows (platform 3) name records; decoding the lenInBytes bytes into text is
        /// left to fontData.Within.
        /// </summary>
        private string ReadUnicodeString(long pos, int lenInBytes)
        {
            return fontData.Within(pos, lenInBytes);
        }

        /// <summary>
        /// Used for Macintosh name records: each byte becomes the char with the same numeric value,
        /// so one byte gives one char.
        /// </summary>
        private string ReadString(long p, int lenInBytes)
        {
            StringBuilder sb = new StringBuilder(lenInBytes);
            for (int i = (int)p; i < p + lenInBytes; i++)
                sb.Append((char)fontData[i]);

            return sb.ToString();
        }

        /// <summary>
        /// Writes the low 32 bits of the value, most significant byte first; any higher bits are
        /// dropped.
        /// </summary>
        private static void Write(MemoryStream s, long argchar4)
        {
            s.WriteByte((byte)(argchar4 >> 24));
            s.WriteByte((byte)(argchar4 >> 16));
            s.WriteByte((byte)(argchar4 >> 8));
            s.WriteByte((byte)((argchar4)));
        }

        /// <summary>
        /// Writes the low 16 bits big-endian; callers pass lengths and counts, which are truncated
        /// to 16 bits here.
        /// </summary>
        private static void WriteUshort(MemoryStream s, long argushort)
        {
            s.WriteByte((byte)(argushort >> 8));
            s.WriteByte((byte)((argushort)));
        }

        /// <summary>
        /// Reads two bytes big-endian from the stream's current position and moves it forward by 2;
        /// used when rewriting glyph data already copied to the output.
        /// </summary>
        private static ushort ReadUshort(MemoryStream s)
        {
            int i = s.ReadByte();
            int j = s.ReadByte();

            return (ushort)((i << 8) + j);
        }

        /// <summary>
        /// Returns the names and flags of every font in a font file or font collection.
        /// </summary>
        /// <param name="fontData">The data of the font being read.</param>
        /// <returns>One entry for each font in the data.</returns>
        public static BasicBehavior[] TryGetValue(DateAuto fontData)
        {
            TextAnchorNode ft = new TextAnchorNode(fontData, null);
            return ft.GetFontInfos();
        }

        /// <summary>
        /// A collection header holds numFonts at byte 8 and one 4-byte offset per font from byte
        /// 12. Each font's name and head are read in turn into the shared fields, and its names and
        /// flags are captured before moving on. Metrics are not read here.
        /// </summary>
        private BasicBehavior[] GetFontInfos()
        {
            // Data that does not pass the TestRgb check against TtcTag is read as a single font at
            // fontOffset 0.
            if (!fontData.TestRgb(TtcTag))
            {
                ReadTables();
                return new BasicBehavior[] { new BasicBehavior(fontNames, HasNext) };
            }

            uint count = GetCollectionCount();

            // First entry of the offset array, after the tag, version and numFonts fields.
            int pos = 12;
            BasicBehavior[] fonts = new BasicBehavior[count];
            for (uint itt = 0; itt < count; itt++)
            {
                // fontOffset must be set before ReadTables, because every directory read is
                // relative to it.
                fontOffset = GetUint(pos);
                ReadTables();
                fonts[itt] = new BasicBehavior(fontNames, HasNext);

                pos += 4;
            }

            return fonts;
        }


        /// <summary>
        /// Selects and parses the font to use. In a collection, fonts are tried in order and the
        /// first whose family names include fontName gets its metrics read; when none matches,
        /// ReadMetrics never runs and the last font tried stays loaded without cmap or widths.
        /// </summary>
        private void ReadTableDirectory(string fontName)
        {
            if (!fontData.TestRgb(TtcTag))
            {
                // A single font is used whatever fontName says.
                ReadTables();
                ReadMetrics();
                return;
            }

            uint count = GetCollectionCount();

            int pos = 12;
            for (uint itt = 0; itt < count; itt++)
            {
                fontOffset = GetUint(pos);
                ReadTables();

                //In a collection, load the font that has the name we are looking for.
                foreach (string name in fontNames)
                {
                    // Matching runs against fontNames, so any localized family name of the font is
                    // accepted, ignoring case.
                    if (string.Equals(name, fontName, StringComparison.OrdinalIgnoreCase))
                    {
                        ReadMetrics();
                        return;
                    }
                }
                pos += 4;
            }
        }

        /// <summary>
        /// numFonts is capped to the offsets that fit after the 12-byte header, using NetworkWrites
        /// as the data length, so a bad count cannot drive reads past the data. Example: 40 bytes
        /// allow (40 - 12) / 4 = 7 fonts, so a stored count of 1000 becomes 7.
        /// </summary>
        private uint GetCollectionCount()
        {
            uint count = GetUint(8);
            long maxCount = (fontData.NetworkWrites - 12) / 4;
            if (maxCount < 0) maxCount = 0;
            if (count > maxCount) count = (uint)maxCount;
            return count;
        }

        /// <summary>
        /// The offset table has numTables at +4 and its 16-byte records from +12, each holding tag,
        /// checksum, offset and length. Table offsets are absolute in the data, also inside a
        /// collection, so they are stored as read. A repeated tag keeps the last record.
        /// </summary>
        private void ReadTableOffsets()
        {
            // Reset here because ReadTables runs once per font while a collection is scanned.
            flags = 0;
            tables = new UIRequestTools();
            uint entryPos = fontOffset + 12;
            for (int i = 0; i < GetNumTables(fontOffset); i++)
            {
                tables[GetTagName(entryPos)] = new LogWriterUtils(entryPos, GetTableOffset(entryPos));
                entryPos += 16;
            }
        }

        /// <summary>
        /// ReadHhea must come before ReadHMTX, which sizes its array from numberOfHMetrics, and
        /// before ReadOS2, so that the OS/2 typo metrics can replace the hhea values.
        /// </summary>
        private void ReadMetrics()
        {
            ReadHhea();
            ReadCmap();
            ReadPost();
            ReadOS2();
            ReadHMTX();
        }

        /// <summary>
        /// The directory is read first because name and head are located through it; these three
        /// steps are all GetFontInfos needs.
        /// </summary>
        private void ReadTables()
        {
            ReadTableOffsets();
            ReadName();
            ReadHead();
        }

        private ushort GetNumTables(uint offsetTablePos)
        {
            return GetUshort(offsetTablePos + 4);
        }

        private uint GetTableTag(uint entryPos)
        {
            return GetUint(entryPos);
        }

        private uint GetTableOffset(uint entryPos)
        {
            return GetUint(entryPos + 8);
        }

        private uint GetTableLength(uint entryPos)
        {
            return GetUint(entryPos + 12);
        }

        /// <summary>
        /// Turns the 4-byte tag into a 4-char string, one char per byte, most significant first;
        /// bytes 0x68 0x65 0x61 0x64 give "head".
        /// </summary>
        private string GetTagName(uint entryPos)
        {
            uint tag = GetTableTag(entryPos);
            return ((char)((tag >> 24) & 0xFF)).ToString(CultureInfo.InvariantCulture)
                + ((char)((tag >> 16) & 0xFF)).ToString(CultureInfo.InvariantCulture)
                + ((char)((tag >> 8) & 0xFF)).ToString(CultureInfo.InvariantCulture)
                + ((char)(tag & 0xFF)).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the tag's four chars as single bytes into toArray at ofs; a tag that is not 4
        /// chars long raises ErrInvalidFont with errTag as the message argument.
        /// </summary>
        private static void SetTag(string tag, byte[] toArray, int ofs, string errTag)
        {
            if (tag.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, new object[] { errTag });
            for (int i = 0; i < 4; i++) toArray[ofs + i] = (byte)tag[i];
        }

        /// <summary>
        /// Packs a 4-char tag big-endian into a uint, the reverse of GetTagName: "head" gives
        /// 0x68656164. Chars above 255 lose their high byte through the byte cast.
        /// </summary>
        public static uint GetNodeByIndex(string name, string errTag)
        {
            if (name.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, new object[] { errTag });
            uint res = 0;
            for (byte i = 0; i < name.Length; i++) res |= (uint)((byte)name[i]) << (24 - (i * 8));
            return res;
        }

        private void ReadName()
        {
            // Name table header: format at +0, record count at +2, and the offset from the table
            // start to the string storage at +4.
            long namePos = tables["name"].Vshape;
            int count = GetUshort(namePos + 2);
            int stringOffset = GetUshort(namePos + 4);

            postScriptName = String.Empty;
            family = String.Empty;
            subFamily = String.Empty;
            id = String.Empty;
            copyright = String.Empty;
            manufacturer = String.Empty;
            license = String.Empty;

            bool postScriptFound = false;
            bool familyFound = false;
            bool subFamilyFound = false;

            List<string> fn = new List<string>();  //The list of names this font can be found by.

            // Name records are 12 bytes each from +6: platform, encoding, language, name ID, byte
            // length and offset into the string storage.
            long recordPos = namePos + 6;
            for (int i = 0; i < count; i++)
            {
                int nameId = GetUshort(recordPos + 6);
                if (nameId == 6 || nameId == 1 || nameId == 2 || nameId == 3 || nameId == 0 || nameId == 8 || nameId == 13)
                {
                    int platformId = GetUshort(recordPos);
                    int encodingId = GetUshort(recordPos + 2);
                    int languageId = GetUshort(recordPos + 4);
                    int len = GetUshort(recordPos + 8);
                    int offset = GetUshort(recordPos + 10);
                    // String position is the table start plus the storage offset plus the record's
                    // offset. Example: table at 1000, storage offset 300 and record offset 40 give
                    // 1340.
                    long stringPos = namePos + stringOffset + offset;

                    // Language 1033 is US English, the only language whose Windows values fill the
                    // single-value fields.
                    if (platformId == 3 && encodingId == 1)
                    {
                        switch (nameId)
                        {
                            case 6:
                                {
                                    if (languageId != 1033) break;
                                    postScriptName = ReadUnicodeString(stringPos, len);
                                    postScriptFound = true;
                                    break;
                                }

                            // The family name joins fn before the language check, so a font can be
                            // matched by any localized family name; only the 1033 one becomes
                            // family.
                            case 1:
                                {
                                    string s = ReadUnicodeString(stringPos, len);
                                    if (!fn.Contains(s))
                                        fn.Add(s);

                                    if (languageId != 1033) break;
                                    family = s;
                                    familyFound = true;
                                    break;
                                }

                            case 2:
                                {
                                    if (languageId != 1033) break;
                                    subFamily = ReadUnicodeString(stringPos, len);
                                    subFamilyFound = true;
                                    break;
                                }

                            case 3:
                                {
                                    if (languageId != 1033) break;
                                    id = ReadUnicodeString(stringPos, len);
                                    familyFound = true;
                                    break;
                                }

                            case 0:
                                {
                                    if (languageId != 1033) break;
                                    copyright = ReadUnicodeString(stringPos, len);
                                    break;
                                }

                            case 8:
                                {
                                    if (languageId != 1033) break;
                                    manufacturer = ReadUnicodeString(stringPos, len);
                                    break;
                                }

                            case 13:
                                {
                                    if (languageId != 1033) break;
                                    license = ReadUnicodeString(stringPos, len);
                                    break;
                                }
                        }
                    }

                    // Macintosh records only fill gaps; the Found flags and the empty checks stop
                    // them from replacing values already set by Windows records.
                    if (platformId == 1 && encodingId == 0)
                    {
                        // While no Windows family has been found, Mac family names are still
                        // collected in any language, but only language 0 sets family.
                        if ((languageId == 0) && !postScriptFound && nameId == 6)
                        {
                            postScriptName = ReadString(stringPos, len);
                        }
                        else if (!familyFound && nameId == 1)
                        {
                            string s = ReadString(stringPos, len);
                            if (!fn.Contains(s))
                                fn.Add(s);

                            if ((languageId == 0))
                            {
                                family = s;
                            }
                        }

                        if ((languageId == 0) && !subFamilyFound && nameId == 2)
                            subFamily = ReadString(stringPos, len);
                        else if ((languageId == 0) && !subFamilyFound && nameId == 3)
                            id = ReadString(stringPos, len);

                        if (nameId == 0 && string.IsNullOrEmpty(PackageId))
                            copyright = ReadString(stringPos, len);

                        if (nameId == 8 && string.IsNullOrEmpty(PeopleCustom))
                            manufacturer = ReadString(stringPos, len);

                        if (nameId == 13 && string.IsNullOrEmpty(IsAnsiClass))
                            license = ReadString(stringPos, len);
                    }
                }
                recordPos += 12;
            }

            // fontNames is empty when the font has no family records on either platform; a
            // collection lookup then cannot match this font.
            fontNames = fn.ToArray();
        }

        /// <summary>
        /// head fields sit at fixed offsets: unitsPerEm at +18, the bounding box at +36 to +42,
        /// macStyle at +44 and indexToLocFormat at +50. flags is ORed here, so ReadTableOffsets
        /// must have cleared it first.
        /// </summary>
        private void ReadHead()
        {
            long headPos = tables["head"].Vshape;
            unitsPerEm = GetUshort(headPos + 18);
            fontBox.FillProperty = GetShort(headPos + 36);
            fontBox.DateTimeUpper = GetShort(headPos + 38);
            fontBox.Nothing = GetShort(headPos + 40);
            fontBox.MdAssem = GetShort(headPos + 42);
            ushort macStyle = GetUshort(headPos + 44);
            if ((macStyle & 1) != 0) flags |= 262144;  //Bold
            if ((macStyle & 2) != 0) flags |= 64;  //Italic
            indexToLocFormat = GetUshort(headPos + 50);
        }

        /// <summary>
        /// hhea gives ascender, descender and lineGap as signed values at +4, +6 and +8, and
        /// numberOfHMetrics at +34.
        /// </summary>
        private void ReadHhea()
        {
            long hheaPos = tables["hhea"].Vshape;
            numberOfHMetrics = GetUshort(hheaPos + 34);
            ascent = GetShort(hheaPos + 4);
            descent = GetShort(hheaPos + 6);
            lineGap = GetShort(hheaPos + 8);
        }

        /// <summary>
        /// Scans the 8-byte encoding records (platform, encoding, 32-bit offset from the cmap
        /// start) and keeps one subtable offset per kind; -1 marks a kind not present, and a later
        /// record of the same kind replaces an earlier one. Only one subtable is then decoded, by
        /// SelectCmap.
        /// </summary>
        private void ReadCmap()
        {
            long cmapPos = tables["cmap"].Vshape;
            int count = GetUshort(cmapPos + 2);
            long unicodePos = -1;
            long windowsPos = -1;
            long macPos = -1;
            long symbolPos = -1;
            long ucs4Pos = -1;

            long recordPos = cmapPos + 4;
            for (int i = 0; i < count; i++)
            {
                ushort platformId = GetUshort(recordPos);
                int encodingId = GetUshort(recordPos + 2);
                if (platformId == 3 && encodingId == 1) windowsPos = GetUint(recordPos + 4);
                if (platformId == 3 && encodingId == 10) ucs4Pos = GetUint(recordPos + 4);
                if (platformId == 3 && encodingId == 0) symbolPos = GetUint(recordPos + 4);
                if (platformId == 0) unicodePos = GetUint(recordPos + 4);
                if (platformId == 1 && encodingId == 0) macPos = GetUint(recordPos + 4);
                recordPos += 8;
            }

            SelectCmap(cmapPos, unicodePos, windowsPos, macPos, symbolPos, ucs4Pos);
            // The Symbolic bit depends only on a (3,0) subtable existing, even when a
            // higher-priority subtable was the one decoded; otherwise the Nonsymbolic bit is set.
            if (symbolPos > 0)
            {
                flags |= 4;  //Symbolic
                return;
            }
            flags |= 32;  //Nonsymbolic
        }

        /// <summary>
        /// Decodes the first present subtable in this order: Windows UCS-4 (3,10), Windows Unicode
        /// BMP (3,1), Windows symbol (3,0), any platform 0, Mac Roman (1,0). The &gt; 0 tests work
        /// because absent kinds are -1 and offset 0 is the cmap header itself. If the chosen
        /// subtable has an unsupported format, its field stays null and no map is loaded at all.
        /// </summary>
        private void SelectCmap(long cmapPos, long unicodePos, long windowsPos, long macPos, long symbolPos, long ucs4Pos)
        {
            if (ucs4Pos > 0)
            {
                ReadCmapSubtable(ref ucs4Cmap, cmapPos + ucs4Pos, 0xFFFF);
                return;
            }
            if (windowsPos > 0)
            {
                ReadCmapSubtable(ref windowsCmap, cmapPos + windowsPos, 0xFFFF);
                return;
            }
            if (symbolPos > 0)
            {
                // Symbol fonts mask codes with 0xFF, so a format 4 code such as 0xF041 is stored
                // as 0x41 and looked up by the plain byte value; WriteCmap adds 0xF000 back when
                // writing.
                ReadCmapSubtable(ref symbolCmap, cmapPos + symbolPos, 0xFF);
                return;
            }
            if (unicodeCmap == null && unicodePos > 0)
            {
                ReadCmapSubtable(ref unicodeCmap, cmapPos + unicodePos, 0xFFFF);
                return;
            }
            if (macCmap == null && macPos > 0)
            {
                ReadCmapSubtable(ref macCmap, cmapPos + macPos, 0xFFFF);
                return;
            }
        }

        /// <summary>
        /// Dispatches on the format in the subtable's first 2 bytes; formats other than 0, 4, 6 and
        /// 12 leave cmap unchanged.
        /// </summary>
        private void ReadCmapSubtable(ref DiscardedSym cmap, long subtablePos, int mask)
        {
            int format = GetShort(subtablePos);
            switch (format)
            {
                case 0: DecodeDirectMap(out cmap, subtablePos); break;
                case 4: DecodeSegments(out cmap, subtablePos, mask); break;
                case 6: DecodeTrimmedTable(out cmap, subtablePos); break;
                case 12: DecodeSegmentedCoverage(out cmap, subtablePos); break;
            }
        }

        /// <summary>
        /// Format 0: after format, length and language (6 bytes) come 256 one-byte glyph IDs, one
        /// per code 0 to 255; all 256 are stored, zeros included.
        /// </summary>
        private void DecodeDirectMap(out DiscardedSym cmap, long subtablePos)
        {
            cmap = new DiscardedSym(256);
            for (int c = 0; c < 256; c++)
            {
                cmap[c] = fontData[subtablePos + 6 + c];
            }
        }

        /// <summary>
        /// Format 4: endCode starts at +14, then after a 2-byte pad come the startCode, idDelta and
        /// idRangeOffset arrays, each segCountX2 bytes long. i walks byte offsets inside these
        /// arrays, so one i selects the same segment in all four. Glyph 0 results are not stored,
        /// so unmapped characters are simply absent from the map.
        /// </summary>
        private void DecodeSegments(out DiscardedSym cmap, long subtablePos, int mask)
        {
            cmap = new DiscardedSym(0);

            int segCountX2 = GetUshort(subtablePos + 6);
            for (int i = 0; i < segCountX2; i += 2)
            {
                int endCode = GetUshort(subtablePos + 14 + i);
                int startCode = GetUshort(subtablePos + segCountX2 + 16 + i);
                // Absolute position of this segment's idRangeOffset entry: 16 bytes of header and
                // pad plus three arrays of segCountX2 bytes.
                int idRangeOffsetPos = (int)subtablePos + segCountX2 + segCountX2 + segCountX2 + 16 + i;
                int idRangeOffset = GetUshort(idRangeOffsetPos);
                int idDelta = GetShort(subtablePos + segCountX2 + segCountX2 + 16 + i);

                if (idRangeOffset != 0)
                {
                    for (int code = startCode; code <= endCode; code++)
                    {
                        // The glyph ID lies idRangeOffset bytes past the idRangeOffset entry
                        // itself, plus 2 bytes per code into the segment. Example: entry at 5000,
                        // idRangeOffset 20, startCode 0x41 and code 0x43 give 5000 + 20 + 4 =
                        // 5024.
                        int glyphPos = idRangeOffset + (code - startCode) * 2 + idRangeOffsetPos;

                        int glyphIndex = 0;
                        // Positions past the end of the data yield glyph 0, which is skipped
                        // instead of read.
                        if (glyphPos < fontData.NetworkWrites)
                            glyphIndex = GetUshort(glyphPos);

                        if (glyphIndex > 0)
                        {
                            // idDelta is applied modulo 65536, so negative deltas wrap as the
                            // format defines.
                            int gId = (glyphIndex + idDelta) & 0xFFFF;
                            if (gId > 0)
                            {
                                cmap[code & mask] = gId;
                            }
                        }
                    }
                }
                else
                {
                    for (int code = startCode; code <= endCode; code++)
                    {
                        // Glyph = (code + idDelta) mod 65536. Example: code 0x41 (65) with idDelta
                        // -29 gives glyph 36; the usual closing 0xFFFF segment with idDelta 1
                        // gives (65535 + 1) & 0xFFFF = 0 and stores nothing.
                        int gId = (code + idDelta) & 0xFFFF;
                        if (gId > 0)
                        {
                            cmap[code & mask] = gId;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Format 6: firstCode at +6, entryCount at +8, then entryCount glyph IDs for consecutive
        /// codes. Example: firstCode 32 with 3 entries maps codes 32, 33 and 34. Zero glyph IDs are
        /// kept.
        /// </summary>
        private void DecodeTrimmedTable(out DiscardedSym cmap, long subtablePos)
        {
            int firstCode = GetUshort(subtablePos + 6);
            int entryCount = GetUshort(subtablePos + 8);
            cmap = new DiscardedSym(entryCount);
            for (int i = 0; i < entryCount; i++)
            {
                cmap[firstCode + i] = (int)GetUshort(subtablePos + 10 + i * 2);
            }
        }

        /// <summary>
        /// Format 12: a 32-bit numGroups at +12, then 12-byte groups from +16 holding start code,
        /// end code and start glyph; each code in a group maps to the start glyph plus its distance
        /// from the start code.
        /// </summary>
        private void DecodeSegmentedCoverage(out DiscardedSym cmap, long subtablePos)
        {
            cmap = new DiscardedSym(0);

            uint numGroups = GetUint(subtablePos + 12);
            if (numGroups == 0) return;

            // Caps the group count to what the remaining bytes can hold. Example: 1000 bytes of
            // data and a subtable at 0 allow (1000 - 0 - 16) / 12 = 82 groups.
            long maxGroups = (fontData.NetworkWrites - subtablePos - 16) / 12;
            if (maxGroups < 0) maxGroups = 0;
            if (numGroups > maxGroups) numGroups = (uint)maxGroups;

            long nextCode = 0;  //Groups are sorted by start code and don't overlap.
            for (uint i = 0; i < numGroups; i++)
            {
                int startCharCode = GetInt(subtablePos + 16 + 12 * i);
                int endCharCode = GetInt(subtablePos + 16 + 4 + 12 * i);
                int startGlyphID = GetInt(subtablePos + 16 + 8 + 12 * i);

                // A group starting below the end of the last accepted one, including one whose
                // start code reads negative, is skipped, so overlapping or unsorted groups cannot
                // remap codes already stored.
                if (startCharCode < nextCode) continue;
                // Clamps to the highest Unicode code point, which bounds the loop for oversized
                // end codes.
                if (endCharCode > 0x10FFFF) endCharCode = 0x10FFFF;

                // Example: a group 0x41 to 0x5A starting at glyph 36 maps 0x43 to 36 + 2 = 38.
                for (int c = startCharCode; c <= endCharCode; c++)
                    cmap[c] = startGlyphID + c - startCharCode;

                // An empty group, with its end before its start, leaves nextCode where it was.
                if (endCharCode >= startCharCode) nextCode = (long)endCharCode + 1;
            }
        }


        /// <summary>
        /// post holds italicAngle as 16.16 fixed at +4, underline position and thickness at +8 and
        /// +10, and isFixedPitch as a 32-bit value at +12, whose low bit alone sets flag value 1.
        /// </summary>
        private void ReadPost()
        {
            long postPos = tables["post"].Vshape;
            italicAngle = GetFixed(postPos + 4);
            underlinePosition = GetShort(postPos + 8);
            underlineThickness = GetShort(postPos + 10);
            uint isFixedPitch = GetUint(postPos + 12);
            flags |= (byte)(isFixedPitch & 1);
        }

        /// <summary>
        /// OS/2 is optional; without it the strikeout values and capHeight stay 0 and the hhea
        /// metrics stand. fsType is at +8, strikeout size and position at +26 and +28, sFamilyClass
        /// at +30 with the class in its high byte, typo metrics at +68 to +72, and capHeight at +88
        /// from version 2 on.
        /// </summary>
        private void ReadOS2()
        {
            LogWriterUtils os2Loc;
            if (!tables.TryGetValue("OS/2", out os2Loc)) return;

            long os2Pos = os2Loc.Vshape;

            ushort version = GetUshort(os2Pos);

            int fsType = GetUshort(os2Pos + 8);
            InsertedText = fsType == 2;  //Restricted license embedding.

            strikeoutSize = GetShort(os2Pos + 26);
            strikeoutPosition = GetShort(os2Pos + 28);

            byte familyClass = (byte)(GetShort(os2Pos + 30) >> 8);
            // Classes 1 to 7 count as serif, 10 as script and 12 as symbolic, judged by the high
            // byte alone.
            if (familyClass < 8 && familyClass > 0) flags |= 2;  //Serif
            if (familyClass == 12) flags |= 4;  //Symbolic
            if (familyClass == 10) flags |= 8;  //Script

            int typoAscender = GetShort(os2Pos + 68);
            // Typo values replace hhea ones only with the expected sign: ascender positive,
            // descender negative, line gap positive; zero or wrongly signed values keep the hhea
            // numbers.
            if (typoAscender > 0)
                ascent = typoAscender;

            int typoDescender = GetShort(os2Pos + 70);
            if (typoDescender < 0)
                descent = typoDescender;

            int typoLineGap = GetShort(os2Pos + 72);
            if (typoLineGap > 0)
                lineGap = typoLineGap;

            if (version > 1)
                capHeight = GetShort(os2Pos + 88);
        }

        /// <summary>
        /// hmtx starts with numberOfHMetrics 4-byte records of advance width and left side bearing;
        /// only the advances are kept, so p steps 4 bytes, past each bearing.
        /// </summary>
        private void ReadHMTX()
        {
            ulong hmtxPos = tables["hmtx"].Vshape;

            advanceWidths = new int[numberOfHMetrics];
            long p = (long)hmtxPos;
            for (int i = 0; i < numberOfHMetrics; i++)
            {
                advanceWidths[i] = GetShort(p);
                p += 4;
            }
        }

        /// <summary>
        /// The kern header has nTables at +2; each subtable has its length at +2 and its coverage
        /// word at +4. The bytes at +4 and +5 are coverage's high (format) and low (flag) bytes, so
        /// only format 0 subtables whose two lowest flag bits equal 1, horizontal and not minimum
        /// values, are read; the rest are skipped by their length.
        /// </summary>
        private void ReadKERN()
        {

            LogWriterUtils kernPos;
            if (!tables.TryGetValue("kern", out kernPos))
                return;

            long kern = kernPos.Vshape;
            int nTables = GetUshort(kern + 2);
            long pos = kern + 4;

            for (int i = 0; i < nTables; i++)
            {
                byte version = fontData[pos + 4];
                int coverage = fontData[pos + 5];
                if (version != 0 || (coverage & 3) != 1)
                {
                    int len = GetUshort(pos + 2);
                    pos += len;
                    continue;
                }

                ReadKerningPairs(pos + 6);
                pos += GetUshort(pos + 2);
            }
        }

        /// <summary>
        /// Loads GDEF before GSUB and GPOS; each read is skipped once its field is non-null, so
        /// calling this again does nothing.
        /// </summary>
        internal void ToResult()
        {
            if (gdef == null) ReadGDEF();
            if (gsub == null) ReadGSUB();
            if (gpos == null) ReadGPOS();
        }

        /// <summary>
        /// Acquired is created before reading, so a font without a kern table still ends with an
        /// empty, non-null map and the table is not searched again.
        /// </summary>
        internal void TestMinLocal()
        {
            if (Acquired != null) return;
            Acquired = new ActionLog();
            ReadKERN();
        }

        /// <summary>
        /// Format 0 body: nPairs, then three 2-byte search fields, so pairs start 8 bytes in. Each
        /// 6-byte pair is left glyph, right glyph and a signed value, stored under the key
        /// ValueSet.SetModuleProps builds from the two glyphs.
        /// </summary>
        private void ReadKerningPairs(long pos)
        {
            int nPairs = GetUshort(pos);
            long ppos = pos + 8;
            for (int i = 0; i < nPairs; i++)
            {
                Acquired[ValueSet.SetModuleProps(GetUshort(ppos), GetUshort(ppos + 2))] = GetShort(ppos + 4);
                ppos += 6;
            }
        }

        /// <summary>
        /// Accepts only GDEF major version 1 with minor 0 to 3, and reads only the glyph class
        /// definition whose offset is at +4; with no table, another version or a zero offset, gdef
        /// stays an empty object.
        /// </summary>
        private void ReadGDEF()
        {
            gdef = new LiftedOperator();
            LogWriterUtils loc;
            if (!tables.TryGetValue("GDEF", out loc)) return;
            long gdefPos = loc.Vshape;

            if (GetUshort(gdefPos) != 1) return;

            int minorVersion = GetUshort(gdefPos + 2);
            if (minorVersion != 0x0 && minorVersion != 0x1 && minorVersion != 0x2 && minorVersion != 0x3) return;

            int offsetToGlyphClass = GetUshort(gdefPos + 4);
            if (offsetToGlyphClass > 0)
            {
                gdef.RoundtripKind = ReadClassDef(gdefPos + offsetToGlyphClass);
            }
        }

        private void ReadGSUB()
        {
            gsub = new FakeOutputNode();
            ReadLayoutTable("GSUB", ReadGsubSubtable, gsub);
        }

        private void ReadGPOS()
        {
            gpos = new RedFixture();
            ReadLayoutTable("GPOS", ReadGposSubtable, gpos);
        }

        /// <summary>
        /// GSUB and GPOS share this header: major 1, minor 0 or 1, then 16-bit offsets from the
        /// table start to the script, feature and lookup lists. Only readSubtable differs, decoding
        /// each lookup subtable for the table kind. Any other version leaves layout as created.
        /// </summary>
        void ReadLayoutTable(string table, Action<long, int, MyCustomDate, ushort> readSubtable, RefreshCommand layout)
        {
            LogWriterUtils loc;
            if (!tables.TryGetValue(table, out loc)) return;
            long tablePos = loc.Vshape;

            if (GetUshort(tablePos) != 1) return;

            int minorVersion = GetUshort(tablePos + 2);
            if (minorVersion != 0x0 && minorVersion != 0x1) return;

            int offsetToScriptList = GetUshort(tablePos + 4);
            int offsetToFeatureList = GetUshort(tablePos + 6);
            int offsetToLookupList = GetUshort(tablePos + 8);

            ReadScriptList(tablePos + offsetToScriptList, layout.DefaultShards);
            ReadFeatureList(tablePos + offsetToFeatureList, layout.Indexes);
            ReadLookupList(tablePos + offsetToLookupList, layout.Validate, readSubtable);
        }

        /// <summary>
        /// Script records are 6 bytes each after the 2-byte count: a 4-byte tag and an offset from
        /// the script list start. Example: record 3 is at 2 + 3 * 6 = 20.
        /// </summary>
        void ReadScriptList(long pos, CsvColumn scripts)
        {
            int n = GetUshort(pos);
            scripts.DeliverEvent(n);
            for (int i = 0; i < n; i++)
                ReadScriptRecord(pos, 2 + i * 6, scripts[i]);
        }

        private void ReadScriptRecord(long pos, long offset, BarCommand script)
        {
            script.Exterior = GetUint(pos + offset);
            ushort offsetToScript = GetUshort(pos + offset + 4);
            ReadScript(pos + offsetToScript, script);
        }

        /// <summary>
        /// Only the default language system is read; a zero offset means there is none and the
        /// script gets no feature indices. In the language system, +2 holds the required feature
        /// index and +4 the count of feature indices that follow from +6.
        /// </summary>
        private void ReadScript(long pos, BarCommand script)
        {
            int defaultLangSys = GetUshort(pos);
            if (defaultLangSys == 0) return;

            long p = pos + defaultLangSys;
            script.InNSVar = GetUshort(p + 2);
            ushort numFeatureIndex = GetUshort(p + 4);
            ushort[] featureIndex = new ushort[numFeatureIndex];

            for (int n = 0; n < numFeatureIndex; n++)
                featureIndex[n] = GetUshort(p + 6 + n * 2);

            script.HandleSelect(featureIndex);
        }

        /// <summary>
        /// True once ToResult has run, because ReadGSUB always assigns gsub.
        /// </summary>
        internal bool Partial()
        {
            return gsub != null;
        }

        /// <summary>
        /// Same 6-byte record layout as the script list: a tag, then an offset from the feature
        /// list start.
        /// </summary>
        void ReadFeatureList(long pos, OutlineEffect features)
        {
            int n = GetUshort(pos);
            features.OnEnter1(n);

            for (int i = 0; i < n; i++)
                ReadFeatureRecord(pos, 2 + i * 6, features[i]);
        }

        void ReadFeatureRecord(long pos, long offset, GrantTypes feature)
        {
            feature.HasNothing = GetUint(pos + offset);
            ushort offsetToFeature = GetUshort(pos + offset + 4);
            ReadFeature(pos + offsetToFeature, feature);
        }

        /// <summary>
        /// Until ToResult has run, the glyphs get RunQasm instead of GSUB processing; GDEF classes
        /// are passed along with GSUB.
        /// </summary>
        internal void AnyVerb(GenClass glyphs)
        {
            if (gsub == null)
            {
                glyphs.RunQasm();
                return;
            }
            gsub.HasAttribute(glyphs, gdef);
        }

        /// <summary>
        /// Same pattern for GPOS, which also receives the advance widths.
        /// </summary>
        internal void GetLog(GenClass glyphs)
        {
            if (gpos == null)
            {
                glyphs.RunQasm();
                return;
            }
            gpos.TupleSelect(glyphs, advanceWidths, 0, gdef);
        }

        /// <summary>
        /// The feature params offset at +0 is not read; the lookup index count is at +2 and the
        /// indices follow from +4.
        /// </summary>
        private void ReadFeature(long pos, GrantTypes feature)
        {
            ushort numLookupListIndices = GetUshort(pos + 2);
            
            ushort[] indices = new ushort[(int)numLookupListIndices];
            for (int n = 0; n < numLookupListIndices; n++)
                indices[n] = GetUshort(pos + 4 + n * 2);

            feature.SetScrollData(indices);
        }

        /// <summary>
        /// Lookup offsets are relative to the lookup list start; lookups keep list order, which
        /// lookup records refer to by index.
        /// </summary>
        void ReadLookupList(long pos, TcpService lookups, Action<long, int, MyCustomDate, ushort> readSubtable)
        {
            int n = GetUshort(pos);
            lookups.TestSerializer(n);
            for (int i = 0; i < n; i++)
            {
                int lookupOff = GetUshort(pos + 2 + i * 2);
                ReadLookup(pos + lookupOff, lookups[i], readSubtable);
            }
        }

        /// <summary>
        /// Lookup header: type, flag, subtable count, then subtable offsets relative to the lookup.
        /// The type is stored before subtables are read so that an extension subtable can overwrite
        /// it with the type it wraps.
        /// </summary>
        void ReadLookup(long pos, MyCustomDate lookup, Action<long, int, MyCustomDate, ushort> readSubtable)
        {
            ushort type = GetUshort(pos);
            lookup.EndValue = type;
            lookup.DoUntil = GetUshort(pos + 2);
            int nSubTables = GetUshort(pos + 4);
            lookup.AddService(nSubTables);

            for (int i = 0; i < nSubTables; i++)
            {
                ushort subtableOffset = GetUshort(pos + 6 + i * 2);
                readSubtable(pos + subtableOffset, i, lookup, type);
            }
        }

        /// <summary>
        /// format comes from the subtable's first 2 bytes for every type, but only types 1, 5 and 6
        /// pass it on. Type 3 and unknown types leave the subtable slot unset.
        /// </summary>
        void ReadGsubSubtable(long pos, int nlookup, MyCustomDate lookup, ushort lookupType)
        {
            ushort format = GetUshort(pos);
            switch (lookupType)
            {
                case 1:
                    ReadSingleSubst(pos, nlookup, lookup, format);
                    break;
                case 2:
                    ReadMultipleSubst(pos, nlookup, lookup);
                    break;
                case 3:
                    break;  //Alternate substitution is ignored.
                case 4:
                    ReadLigatureSubst(pos, nlookup, lookup);
                    break;
                case 5:
                    ReadContextSubtable(pos, nlookup, lookup, format);
                    break;
                case 6:
                    ReadChainContextSubtable(pos, nlookup, lookup, format);
                    break;
                case 7:
                    ReadGsubExtension(pos, nlookup, lookup);
                    break;
                case 8:
                    ReadReverseChainSubst(pos, nlookup, lookup);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Format 1 applies one signed delta to every covered glyph; format 2 lists one substitute
        /// per coverage index. Coverage offsets here and below are relative to the subtable start.
        /// Other formats add nothing.
        /// </summary>
        void ReadSingleSubst(long pos, int nlookup, MyCustomDate lookup, ushort format)
        {
            switch (format)
            {
                case 1:
                    {
                        Summary1 st = new Summary1();
                        lookup.CtorNullType(nlookup, st);
                        st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));  //coverage table
                        st.DocumentEnd = GetShort(pos + 4);  //DeltaGlyphID
                        break;
                    }

                case 2:
                    {
                        CharLiteral st = new CharLiteral();
                        lookup.CtorNullType(nlookup, st);
                        st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));
                        int glyphCount = GetUshort(pos + 4);
                        st.GetChunkName(glyphCount);
                        for (int i = 0; i < glyphCount; i++)
                            st.OnLayerAdded(i, GetShort(pos + 6 + i * 2));
                        break;
                    }
            }
        }

        /// <summary>
        /// Each sequence, indexed by coverage index, is a glyph count followed by the glyph IDs
        /// that replace the covered glyph; sequence offsets are relative to the subtable.
        /// </summary>
        void ReadMultipleSubst(long pos, int nlookup, MyCustomDate lookup)
        {
            MyIdSerializer st = new MyIdSerializer();
            lookup.CtorNullType(nlookup, st);

            st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));

            int sequenceCount = GetUshort(pos + 4);
            st.TestClassName(sequenceCount);

            for (int i = 0; i < sequenceCount; i++)
            {
                int sequenceOffset = GetUshort(pos + 6 + i * 2);
                int glyphCount = GetUshort(pos + sequenceOffset);
                ushort[] glyphIds = new ushort[glyphCount];
                for (int j = 0; j < glyphCount; j++)
                    glyphIds[j] = GetUshort(pos + sequenceOffset + 2 + j * 2);

                st.OnEnter2(i, glyphIds);
            }
        }

        /// <summary>
        /// Ligature sets are indexed by coverage index. Ligature offsets inside a set are relative
        /// to the set, so ligatureSetOffset is added to make them relative to the subtable.
        /// </summary>
        void ReadLigatureSubst(long pos, int nlookup, MyCustomDate lookup)
        {
            EditingMode st = new EditingMode();
            lookup.CtorNullType(nlookup, st);

            st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));

            int ligatureSetCount = GetUshort(pos + 4);
            st.AsCharacter(ligatureSetCount);

            for (int i = 0; i < ligatureSetCount; i++)
            {
                int ligatureSetOffset = GetUshort(pos + 6 + i * 2);
                int ligatureCount = GetUshort(pos + ligatureSetOffset);
                st.Equality3(i, ligatureCount);
                for (int j = 0; j < ligatureCount; j++)
                {
                    int ligatureOffset = GetUshort(pos + ligatureSetOffset + 2 + j * 2) + ligatureSetOffset;

                    ushort resultGlyphId = GetUshort(pos + ligatureOffset);
                    int numberOfComponents = GetUshort(pos + ligatureOffset + 2);

                    // The component count includes the covered first glyph, which is not stored
                    // again, so only count - 1 IDs follow. Example: a three-glyph ligature lists 2
                    // components.
                    ushort[] componentGlyphIds = new ushort[numberOfComponents - 1];
                    for (int k = 0; k < numberOfComponents - 1; k++)
                        componentGlyphIds[k] = GetUshort(pos + ligatureOffset + 4 + k * 2);

                    st.LoadResources(i, j, componentGlyphIds, resultGlyphId);
                }
            }
        }

        void ReadContextSubtable(long pos, int nlookup, MyCustomDate lookup, ushort format)
        {
            switch (format)
            {
                case 1:
                    ReadContextRules(pos, nlookup, lookup, false);
                    break;
                case 2:
                    ReadContextRules(pos, nlookup, lookup, true);
                    break;
                case 3:
                    ReadContextCoverage(pos, nlookup, lookup);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Formats 1 and 2 share one layout; format 2 adds a class definition offset at +4, which
        /// pushes the rule set count and offsets back by 2 bytes (extra). In format 2 the input
        /// values are class numbers rather than glyph IDs. A zero rule set offset leaves that set
        /// empty.
        /// </summary>
        void ReadContextRules(long pos, int nlookup, MyCustomDate lookup, bool classBased)
        {
            int extra = 0;
            UrlFixture st = new UrlFixture(classBased);
            lookup.CtorNullType(nlookup, st);

            st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));
            if (classBased)
            {
                st.ReadFloat(ReadClassDef(pos + GetUshort(pos + 4)));
                extra = 2;
            }

            int ruleSetCount = GetUshort(pos + extra + 4);
            st.TestQueryIn(ruleSetCount);
            for (int i = 0; i < ruleSetCount; i++)
            {
                int ruleSetOffset = GetUshort(pos + extra + 6 + i * 2);
                if (ruleSetOffset != 0)
                {
                    int ruleCount = GetUshort(pos + ruleSetOffset);
                    st.PutBlobImpl(i, ruleCount);
                    for (int j = 0; j < ruleCount; j++)
                    {
                        int ruleOffset = GetUshort(pos + ruleSetOffset + 2 + j * 2) + ruleSetOffset;
                        ushort glyphCount = GetUshort(pos + ruleOffset);
                        int lookupCount = GetUshort(pos + ruleOffset + 2);

                        // glyphCount includes the first input glyph, matched by coverage or class,
                        // so only glyphCount - 1 values follow, and the lookup records start right
                        // after them.
                        ushort[] inputSequence = new ushort[glyphCount - 1];
                        for (int k = 0; k < glyphCount - 1; k++)
                            inputSequence[k] = GetUshort(pos + ruleOffset + 4 + k * 2);

                        // Example: a rule at offset 100 with glyphCount 3 has its lookup records
                        // at pos + 100 + 4 + 4.
                        long lookupRecordPos = pos + ruleOffset + 4 + (glyphCount - 1) * 2;
                        RoutingState[] lookupRecords = new RoutingState[lookupCount];
                        for (int k = 0; k < lookupCount; k++)
                        {
                            lookupRecords[k].LoopWhile = GetUshort(lookupRecordPos + k * 4);  //sequence index
                            lookupRecords[k].ColonRole = GetUshort(lookupRecordPos + k * 4 + 2);  //lookup list index
                        }

                        // Context rules have no backtrack or lookahead, hence the null arguments.
                        st.IsJsonType(i, j, null, inputSequence, null, lookupRecords);
                    }
                }
            }
        }

        /// <summary>
        /// Format 3: glyph count at +2, lookup count at +4, one coverage offset per input position
        /// from +6, and the lookup records after them.
        /// </summary>
        void ReadContextCoverage(long pos, int nlookup, MyCustomDate lookup)
        {
            BaseEntity st = new BaseEntity();
            lookup.CtorNullType(nlookup, st);

            int glyphCount = GetUshort(pos + 2);
            st.DoKeyRelease(glyphCount);
            for (int i = 0; i < glyphCount; i++)
            {
                long coverageOffset = GetUshort(pos + 6 + i * 2);
                st.TestTimeToLive(i, ReadCoverage(pos + coverageOffset));
            }

            long lookupRecordPos = pos + 6 + glyphCount * 2;
            int lookupCount = GetUshort(pos + 4);
            st.Mixins(lookupCount);
            ReadLookupRecords(st.SaveList, lookupRecordPos, lookupCount);
        }

        void ReadChainContextSubtable(long pos, int nlookup, MyCustomDate lookup, ushort format)
        {
            switch (format)
            {
                case 1:
                    ReadChainContextRules(pos, nlookup, lookup, false);
                    break;
                case 2:
                    ReadChainContextRules(pos, nlookup, lookup, true);
                    break;
                case 3:
                    ReadChainContextCoverage(pos, nlookup, lookup);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Format 2 stores backtrack, input and lookahead class definitions at +4, +6 and +8, so
        /// extra is 6. As in ReadContextRules, the input definition goes to ReadFloat; backtrack
        /// goes to WriteRowCount and lookahead to ToArgb.
        /// </summary>
        void ReadChainContextRules(long pos, int nlookup, MyCustomDate lookup, bool classBased)
        {
            int extra = 0;
            UrlFixture st = new UrlFixture(classBased);
            lookup.CtorNullType(nlookup, st);

            st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));
            if (classBased)
            {
                st.WriteRowCount(ReadClassDef(pos + GetUshort(pos + 4)));
                st.ReadFloat(ReadClassDef(pos + GetUshort(pos + 6)));
                st.ToArgb(ReadClassDef(pos + GetUshort(pos + 8)));
                extra = 6;
            }

            int ruleSetCount = GetUshort(pos + extra + 4);
            st.TestQueryIn(ruleSetCount);
            for (int i = 0; i < ruleSetCount; i++)
            {
                int ruleSetOffset = GetUshort(pos + extra + 6 + i * 2);
                if (ruleSetOffset != 0)
                {
                    int ruleCount = GetUshort(pos + ruleSetOffset);
                    st.PutBlobImpl(i, ruleCount);
                    for (int j = 0; j < ruleCount; j++)
                    {
                        int ruleOffset = GetUshort(pos + ruleSetOffset + 2 + j * 2) + ruleSetOffset;
                        long rulePos = pos + ruleOffset;

                        // A chain rule is four variable-length parts read in sequence, each
                        // starting where the previous ends: backtrack count and values, input
                        // count and count - 1 values, lookahead count and values, then the lookup
                        // record count and records.
                        ushort backtrackCount = GetUshort(rulePos);
                        ushort[] backtrack = new ushort[backtrackCount];
                        for (int k = 0; k < backtrackCount; k++)
                            backtrack[k] = GetUshort(rulePos + 2 + k * 2);

                        long inputPos = rulePos + 2 + backtrackCount * 2;
                        ushort inputCount = GetUshort(inputPos);
                        ushort[] input = new ushort[inputCount - 1];
                        for (int k = 0; k < inputCount - 1; k++)
                            input[k] = GetUshort(inputPos + 2 + k * 2);

                        long lookAheadPos = inputPos + 2 + (inputCount - 1) * 2;
                        ushort lookAheadCount = GetUshort(lookAheadPos);
                        ushort[] lookAhead = new ushort[lookAheadCount];
                        for (int k = 0; k < lookAheadCount; k++)
                            lookAhead[k] = GetUshort(lookAheadPos + 2 + k * 2);

                        long lookupRecordPos = lookAheadPos + 2 + lookAheadCount * 2;
                        ushort lookupCount = GetUshort(lookupRecordPos);
                        RoutingState[] lookupRecords = new RoutingState[lookupCount];
                        for (int k = 0; k < lookupCount; k++)
                        {
                            lookupRecords[k].LoopWhile = GetUshort(lookupRecordPos + 2 + k * 4);  //sequence index
                            lookupRecords[k].ColonRole = GetUshort(lookupRecordPos + 2 + k * 4 + 2);  //lookup list index
                        }

                        st.IsJsonType(i, j, backtrack, input, lookAhead, lookupRecords);
                    }
                }
            }
        }

        /// <summary>
        /// Format 3: one coverage per backtrack, input and lookahead position, each part a count
        /// followed by offsets relative to the subtable start, then the counted lookup records.
        /// </summary>
        void ReadChainContextCoverage(long pos, int nlookup, MyCustomDate lookup)
        {
            BaseEntity st = new BaseEntity();
            lookup.CtorNullType(nlookup, st);

            int backtrackCount = GetUshort(pos + 2);
            st.PointToPalette(backtrackCount);
            for (int i = 0; i < backtrackCount; i++)
            {
                long coverageOffset = GetUshort(pos + 4 + i * 2);
                st.Search2(i, ReadCoverage(pos + coverageOffset));
            }

            long inputPos = pos + 4 + backtrackCount * 2;
            int inputCount = GetUshort(inputPos);
            st.DoKeyRelease(inputCount);
            for (int i = 0; i < inputCount; i++)
            {
                long coverageOffset = GetUshort(inputPos + 2 + i * 2);
                st.TestTimeToLive(i, ReadCoverage(pos + coverageOffset));
            }

            long lookAheadPos = inputPos + 2 + inputCount * 2;
            int lookAheadCount = GetUshort(lookAheadPos);
            st.SendOk(lookAheadCount);
            for (int i = 0; i < lookAheadCount; i++)
            {
                long coverageOffset = GetUshort(lookAheadPos + 2 + i * 2);
                st.TestBsonNull(i, ReadCoverage(pos + coverageOffset));
            }

            long lookupRecordPos = lookAheadPos + 2 + lookAheadCount * 2;
            int lookupCount = GetUshort(lookupRecordPos);
            st.Mixins(lookupCount);
            ReadLookupRecords(st.SaveList, lookupRecordPos + 2, lookupCount);
        }

        /// <summary>
        /// An extension subtable holds the real lookup type at +2 and a 32-bit offset at +4,
        /// relative to itself; the lookup's type is replaced with the real one and the wrapped
        /// subtable is decoded at the same subtable index.
        /// </summary>
        void ReadGsubExtension(long pos, int nlookup, MyCustomDate lookup)
        {
            ushort lookupType = GetUshort(pos + 2);
            if (lookupType == 7) return;  //An extension can't point to another extension.

            lookup.EndValue = lookupType;

            long newPos = GetUint(pos + 4);
            ReadGsubSubtable(pos + newPos, nlookup, lookup, lookupType);
        }

        /// <summary>
        /// Type 8: coverage at +2, then backtrack coverages, lookahead coverages and the substitute
        /// glyph list, each a count followed by its entries; substitutes are indexed by coverage
        /// index.
        /// </summary>
        void ReadReverseChainSubst(long pos, int nlookup, MyCustomDate lookup)
        {
            MixinsFixture st = new MixinsFixture();
            lookup.CtorNullType(nlookup, st);

            st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));

            int backtrackCount = GetUshort(pos + 4);
            st.CreateBlob(backtrackCount);
            for (int i = 0; i < backtrackCount; i++)
            {
                long coverageOffset = GetUshort(pos + 6 + i * 2);
                st.GetPEKind(i, ReadCoverage(pos + coverageOffset));
            }

            long lookAheadPos = pos + 6 + backtrackCount * 2;
            int lookAheadCount = GetUshort(lookAheadPos);
            st.SetupInput(lookAheadCount);
            for (int i = 0; i < lookAheadCount; i++)
            {
                long coverageOffset = GetUshort(lookAheadPos + 2 + i * 2);
                st.AddTagSet(i, ReadCoverage(pos + coverageOffset));
            }

            long substitutePos = lookAheadPos + 2 + lookAheadCount * 2;
            int glyphCount = GetUshort(substitutePos);
            st.IsBackspaceEol(glyphCount);
            for (int i = 0; i < glyphCount; i++)
            {
                st.BeginProperty(i, GetUshort(substitutePos + 2 + i * 2));
            }
        }

        /// <summary>
        /// Reads count 4-byte records from pos and hands each to setRecord with its index.
        /// </summary>
        void ReadLookupRecords(Action<int, RoutingState> setRecord, long pos, int count)
        {
            for (int i = 0; i < count; i++)
            {
                RoutingState record = new RoutingState();
                record.LoopWhile = GetUshort(pos + i * 4);  //sequence index
                record.ColonRole = GetUshort(pos + i * 4 + 2);  //lookup list index
                setRecord(i, record);
            }
        }

        #region pos
        /// <summary>
        /// Context and chain-context positioning (types 7 and 8) reuse the GSUB readers, since
        /// their subtables share one layout. Unknown types add nothing.
        /// </summary>
        void ReadGposSubtable(long pos, int nlookup, MyCustomDate lookup, ushort lookupType)
        {
            ushort format = GetUshort(pos);
            switch (lookupType)
            {
                case 1:
                    ReadSinglePos(pos, nlookup, lookup, format);
                    break;
                case 2:
                    ReadPairPos(pos, nlookup, lookup, format);
                    break;
                case 3:
                    ReadCursivePos(pos, nlookup, lookup);
                    break;
                case 4:
                    ReadMarkToBasePos(pos, nlookup, lookup, false);
                    break;
                case 5:
                    ReadMarkToLigaturePos(pos, nlookup, lookup);
                    break;
                case 6:
                    ReadMarkToBasePos(pos, nlookup, lookup, true);
                    break;
                case 7:
                    ReadContextSubtable(pos, nlookup, lookup, format);
                    break;
                case 8:
                    ReadChainContextSubtable(pos, nlookup, lookup, format);
                    break;
                case 9:
                    ReadGposExtension(pos, nlookup, lookup);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// A value format ushort followed by the values it selects.
        /// </summary>
        private Handlers ReadValueRecord(long pos)
        {
            Handlers record = new Handlers();
            record.TableNameRegex = (TimerMessage)GetUshort(pos);
            ReadValues(pos + 2, ref record);
            return record;
        }

        /// <summary>
        /// Reads up to four signed 2-byte values in a fixed order, each only when its flag on
        /// record is set, so ofs always points at the next present value. Example: with only
        /// AgeSpecified and SpaManiPedi set, they are read from pos and pos + 2. Further value
        /// fields are not read here.
        /// </summary>
        private void ReadValues(long pos, ref Handlers record)
        {
            int ofs = 0;
            if (record.Hotels)
            {
                record.NoAccessors = GetShort(pos + ofs);
                ofs += 2;
            }

            if (record.AgeSpecified)
            {
                record.NamespaceID = GetShort(pos + ofs);
                ofs += 2;
            }

            if (record.IgnoreIfNull)
            {
                record.GetRequest = GetShort(pos + ofs);
                ofs += 2;
            }

            if (record.SpaManiPedi)
            {
                record.TheMedia = GetShort(pos + ofs);
                ofs += 2;
            }
        }

        /// <summary>
        /// Anchor offsets are relative to basePos, the table that holds them; offset 0 means no
        /// anchor and returns JsonSchemaType.LineKey. The anchor format, x and y sit at +0, +2 and
        /// +4.
        /// </summary>
        private JsonSchemaType ReadAnchor(long basePos, ushort offset)
        {
            if (offset == 0) return JsonSchemaType.LineKey;

            JsonSchemaType anchor = new JsonSchemaType();
            anchor.ContainerJobs = (TypePair)GetUshort(basePos + offset);
            anchor.SecmapSize = GetShort(basePos + offset + 2);
            anchor.XmlData2 = GetShort(basePos + offset + 4);
            if (anchor.ContainerJobs == TypePair.DataReader)
            {
                anchor.ScriptSources = GetUshort(basePos + offset + 8);
            }
            return anchor;
        }

        /// <summary>
        /// Mark array: a count, then 4-byte records of mark class and anchor offset; the anchor
        /// offsets are relative to the mark array start, hence ReadAnchor(pos, ...).
        /// </summary>
        private PrepareInfo[] ReadMarkArray(long pos)
        {
            ushort count = GetUshort(pos);
            long recordPos = pos + 2;

            PrepareInfo[] rec = new PrepareInfo[count];
            for (int i = 0; i < count; i++)
            {
                rec[i].CommitterID = GetUshort(recordPos);
                rec[i].Flyweight = ReadAnchor(pos, GetUshort(recordPos + 2));
                recordPos += 4;
            }
            return rec;
        }

        private void ReadSinglePos(long pos, int nlookup, MyCustomDate lookup, ushort format)
        {
            switch (format)
            {
                case 1:
                    ReadSinglePos1(pos, nlookup, lookup);
                    break;
                case 2:
                    ReadSinglePos2(pos, nlookup, lookup);
                    break;
            }
        }

        /// <summary>
        /// Format 1: one value record shared by every covered glyph, with its value format at +4
        /// and values from +6.
        /// </summary>
        private void ReadSinglePos1(long pos, int nlookup, MyCustomDate lookup)
        {
            UriSerializer st = new UriSerializer();
            lookup.CtorNullType(nlookup, st);

            st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));
            st.CanRead = ReadValueRecord(pos + 4);
        }

        /// <summary>
        /// Format 2: one value record per coverage index, all using the format at +4. Records are
        /// stepped by the size Handlers.CreateLayer returns for that format, not by what ReadValues
        /// consumed.
        /// </summary>
        private void ReadSinglePos2(long pos, int nlookup, MyCustomDate lookup)
        {
            UpdateResult st = new UpdateResult();
            lookup.CtorNullType(nlookup, st);

            st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));
            TimerMessage valueFormat = (TimerMessage)GetUshort(pos + 4);
            int recordSize = Handlers.CreateLayer(valueFormat);
            int valueCount = GetUshort(pos + 6);
            st.MarkerType = new Handlers[valueCount];

            long valuePos = pos + 8;
            for (int i = 0; i < valueCount; i++)
            {
                st.MarkerType[i].TableNameRegex = valueFormat;
                ReadValues(valuePos, ref st.MarkerType[i]);
                valuePos += recordSize;
            }
        }

        private void ReadPairPos(long pos, int nlookup, MyCustomDate lookup, ushort format)
        {
            switch (format)
            {
                case 1:
                    ReadPairPos1(pos, nlookup, lookup);
                    break;
                case 2:
                    ReadPairPos2(pos, nlookup, lookup);
                    break;
            }
        }

        /// <summary>
        /// Format 1: pair sets are indexed by the first glyph's coverage index; each pair record is
        /// the second glyph followed by a value record for each glyph of the pair. Example: if
        /// CreateLayer gives 2 bytes for valueFormat1 and 0 for valueFormat2, each record is 2 + 2
        /// + 0 = 4 bytes.
        /// </summary>
        private void ReadPairPos1(long pos, int nlookup, MyCustomDate lookup)
        {
            CObjectId st = new CObjectId();
            lookup.CtorNullType(nlookup, st);

            st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));
            TimerMessage valueFormat1 = (TimerMessage)GetUshort(pos + 4);
            TimerMessage valueFormat2 = (TimerMessage)GetUshort(pos + 6);

            int pairSetCount = GetUshort(pos + 8);
            st.GetPercentile(pairSetCount);

            for (int i = 0; i < pairSetCount; i++)
            {
                int pairSetOffset = GetUshort(pos + 10 + i * 2);
                long pairSetPos = pos + pairSetOffset;
                int pairValueCount = GetUshort(pairSetPos);
                st.ResolveAsType(i, pairValueCount);

                long pairValuePos = pairSetPos + 2;
                int value1Size = Handlers.CreateLayer(valueFormat1);
                int recordSize = 2 + value1Size + Handlers.CreateLayer(valueFormat2);
                for (int j = 0; j < pairValueCount; j++)
                {
                    st.FindDuration[i][j].InstanceVar = GetUshort(pairValuePos);  //second glyph
                    st.FindDuration[i][j].GlobalIgnore.TableNameRegex = valueFormat1;
                    st.FindDuration[i][j].InjectNodes.TableNameRegex = valueFormat2;
                    ReadValues(pairValuePos + 2, ref st.FindDuration[i][j].GlobalIgnore);
                    ReadValues(pairValuePos + 2 + value1Size, ref st.FindDuration[i][j].InjectNodes);
                    pairValuePos += recordSize;
                }
            }
        }

        /// <summary>
        /// Format 2: values form a class1Count by class2Count matrix stored row by row after the
        /// 16-byte header, one row per first-glyph class; there is no second glyph, so InstanceVar
        /// is 0. Example: with 3 second classes and 4-byte records, row 1 starts 12 bytes after row
        /// 0.
        /// </summary>
        private void ReadPairPos2(long pos, int nlookup, MyCustomDate lookup)
        {
            CObjectId st = new CObjectId();
            lookup.CtorNullType(nlookup, st);

            st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));
            TimerMessage valueFormat1 = (TimerMessage)GetUshort(pos + 4);
            TimerMessage valueFormat2 = (TimerMessage)GetUshort(pos + 6);
            st.HttpsRequest(ReadClassDef(pos + GetUshort(pos + 8)));
            st.BogusOneInput(ReadClassDef(pos + GetUshort(pos + 10)));

            int class1Count = GetUshort(pos + 12);
            int class2Count = GetUshort(pos + 14);
            int value1Size = Handlers.CreateLayer(valueFormat1);
            int recordSize = value1Size + Handlers.CreateLayer(valueFormat2);
            st.GetPercentile(class1Count);

            long recordPos = pos + 16;
            for (int i = 0; i < class1Count; i++)
            {
                st.ResolveAsType(i, class2Count);
                for (int j = 0; j < class2Count; j++)
                {
                    st.FindDuration[i][j].InstanceVar = 0;
                    st.FindDuration[i][j].GlobalIgnore.TableNameRegex = valueFormat1;
                    st.FindDuration[i][j].InjectNodes.TableNameRegex = valueFormat2;
                    ReadValues(recordPos, ref st.FindDuration[i][j].GlobalIgnore);
                    ReadValues(recordPos + value1Size, ref st.FindDuration[i][j].InjectNodes);
                    recordPos += recordSize;
                }
            }
        }

        /// <summary>
        /// Entry and exit anchor offsets come in 4-byte records, one per coverage index, relative
        /// to the subtable.
        /// </summary>
        private void ReadCursivePos(long pos, int nlookup, MyCustomDate lookup)
        {
            MvxWpfSetup st = new MvxWpfSetup();
            lookup.CtorNullType(nlookup, st);

            st.TargetElement = ReadCoverage(pos + GetUshort(pos + 2));

            int entryExitCount = GetUshort(pos + 4);
            st.SetName(entryExitCount);
            long entryExitRecordPos = pos + 6;

            for (int i = 0; i < entryExitCount; i++)
            {
                st.SearchWraps(i, ReadAnchor(pos, GetUshort(entryExitRecordPos)));
                st.SetElementName(i, ReadAnchor(pos, GetUshort(entryExitRecordPos + 2)));
                entryExitRecordPos += 4;
            }
        }

        /// <summary>
        /// Mark-to-base and mark-to-mark (markToMark) share this layout: mark coverage at +2, base
        /// coverage at +4, mark class count at +6, and offsets to the mark and base arrays at +8
        /// and +10. Each base record holds markClassCount anchor offsets relative to the base array
        /// start.
        /// </summary>
        private void ReadMarkToBasePos(long pos, int nlookup, MyCustomDate lookup, bool markToMark)
        {
            ArraySpecifier st = new ArraySpecifier(markToMark);
            lookup.CtorNullType(nlookup, st);

            st.IsPressed = ReadCoverage(pos + GetUshort(pos + 2));
            st.TestWrite = ReadCoverage(pos + GetUshort(pos + 4));

            int markClassCount = GetUshort(pos + 6);
            st.GetArrayRank(ReadMarkArray(pos + GetUshort(pos + 8)));

            long baseArrayPos = pos + GetUshort(pos + 10);
            long baseRecordPos = baseArrayPos;
            int baseCount = GetUshort(baseRecordPos);
            baseRecordPos += 2;

            st.IsRegistered(baseCount);
            for (int k = 0; k < baseCount; k++)
            {
                st.OnParsed(k, markClassCount);
                for (int c = 0; c < markClassCount; c++)
                {
                    st.SetJSMode(k, c, ReadAnchor(baseArrayPos, GetUshort(baseRecordPos)));
                    baseRecordPos += 2;
                }
            }
        }

        /// <summary>
        /// The ligature array lists one offset per ligature to its attach table, which holds per
        /// component one anchor offset per mark class, relative to the attach table itself.
        /// Example: with 2 mark classes, component 1's anchors start 2 + 4 = 6 bytes into the
        /// attach table.
        /// </summary>
        private void ReadMarkToLigaturePos(long pos, int nlookup, MyCustomDate lookup)
        {
            Murmur3AUnsafe st = new Murmur3AUnsafe();
            lookup.CtorNullType(nlookup, st);

            st.Users = ReadCoverage(pos + GetUshort(pos + 2));
            st.AwaitBlock = ReadCoverage(pos + GetUshort(pos + 4));

            int markClassCount = GetUshort(pos + 6);
            st.ProcessWrite(ReadMarkArray(pos + GetUshort(pos + 8)));

            long ligatureArrayPos = pos + GetUshort(pos + 10);
            long ligatureAttachPos = ligatureArrayPos;
            int ligatureCount = GetUshort(ligatureAttachPos);
            ligatureAttachPos += 2;

            st.EmitSetResult(ligatureCount);
            for (int k = 0; k < ligatureCount; k++)
            {
                ushort ligatureAttachOffset = GetUshort(ligatureAttachPos);
                ligatureAttachPos += 2;

                long ligatureAttachTablePos = ligatureArrayPos + ligatureAttachOffset;
                long componentRecordPos = ligatureAttachTablePos;
                ushort componentCount = GetUshort(componentRecordPos);
                componentRecordPos += 2;

                st.TestLightness(k, componentCount);
                for (int j = 0; j < componentCount; j++)
                {
                    st.SetException(k, j, markClassCount);
                    for (int c = 0; c < markClassCount; c++)
                    {
                        st.ToConvertible(k, j, c, ReadAnchor(ligatureAttachTablePos, GetUshort(componentRecordPos)));
                        componentRecordPos += 2;
                    }
                }
            }
        }

        /// <summary>
        /// Same as ReadGsubExtension, with 9 as the extension type.
        /// </summary>
        void ReadGposExtension(long pos, int nlookup, MyCustomDate lookup)
        {
            ushort lookupType = GetUshort(pos + 2);
            if (lookupType == 9) return;  //An extension can't point to another extension.

            lookup.EndValue = lookupType;

            long newPos = GetUint(pos + 4);
            ReadGposSubtable(pos + newPos, nlookup, lookup, lookupType);
        }
        #endregion

        /// <summary>
        /// Coverage format 1 lists glyph IDs and format 2 lists ranges; any other format yields
        /// null.
        /// </summary>
        PluginFixture ReadCoverage(long pos)
        {
            switch (GetUshort(pos))
            {
                case 1:
                    return ReadCoverage1(pos);
                case 2:
                    return ReadCoverage2(pos);
                default:
                    return null;
            }
        }

        CaptureNode ReadCoverage1(long pos)
        {
            int glyphCount = GetUshort(pos + 2);
            CaptureNode coverage = new CaptureNode();
            coverage.ToFullPath(glyphCount);
            for (int i = 0; i < glyphCount; i++)
            {
                coverage.ReadX86Image(i, GetUshort(pos + 4 + i * 2));
            }
            return coverage;
        }

        /// <summary>
        /// Each 6-byte range record holds start glyph, end glyph and the coverage index of the
        /// start glyph.
        /// </summary>
        OverlayBlendOp ReadCoverage2(long pos)
        {
            int rangeCount = GetUshort(pos + 2);
            OverlayBlendOp coverage = new OverlayBlendOp();
            coverage.ResizeImage(rangeCount);
            for (int i = 0; i < rangeCount; i++)
            {
                long rangePos = pos + 4 + i * 6;
                coverage.GetEndToken(i, GetUshort(rangePos), GetUshort(rangePos + 2), GetUshort(rangePos + 4));
            }
            return coverage;
        }

        /// <summary>
        /// Format 1 gives classes for consecutive glyphs from a start glyph; format 2 gives ranges
        /// of start, end and class; other formats yield null.
        /// </summary>
        CecilMdbAddin ReadClassDef(long pos)
        {
            switch (GetUshort(pos))
            {
                case 1:
                    return ReadClassDef1(pos);
                case 2:
                    return ReadClassDef2(pos);
                default:
                    return null;
            }
        }

        CecilMdbAddin ReadClassDef1(long pos)
        {
            ushort startGlyph = GetUshort(pos + 2);
            int glyphCount = GetUshort(pos + 4);
            ModelBind classDef = new ModelBind();
            classDef.OriginalAssets = startGlyph;
            classDef.ShowBalloon(glyphCount);
            for (int i = 0; i < glyphCount; i++)
            {
                classDef.RouteWhatever(i, GetUshort(pos + 6 + i * 2));
            }
            return classDef;
        }

        CecilMdbAddin ReadClassDef2(long pos)
        {
            int rangeCount = GetUshort(pos + 2);
            ToDoLU classDef = new ToDoLU();
            classDef.CreateNodes(rangeCount);
            for (int i = 0; i < rangeCount; i++)
            {
                long rangePos = pos + 4 + i * 6;
                classDef.LogExpected(i, GetUshort(rangePos), GetUshort(rangePos + 2), GetUshort(rangePos + 4));
            }
            return classDef;
        }

        /// <summary>
        /// Converts the advance ValueSet.AddBefore gives for the glyph from font units to
        /// thousandths of an em, the unit of PDF glyph widths. Example: 1229 units in a 2048-unit
        /// em give 1229 * 1000 / 2048 ≈ 600.1. The division is floating point, so a unitsPerEm of 0
        /// gives infinity or NaN instead of an exception.
        /// </summary>
        public double QueryCommits(int glyph)
        {
            return ValueSet.AddBefore(glyph, advanceWidths) * 1000d / KeyValue;
        }

        /// <summary>
        /// True when the decoded cmap has an entry for ch; at most one map is loaded, so checking
        /// in SelectCmap's order just finds it.
        /// </summary>
        public bool GetTokenSecret(int ch)
        {
            if (ucs4Cmap != null) return ucs4Cmap.ContainsKey(ch);
            if (windowsCmap != null) return windowsCmap.ContainsKey(ch);
            if (symbolCmap != null) return symbolCmap.ContainsKey(ch);
            if (unicodeCmap != null) return unicodeCmap.ContainsKey(ch);
            if (macCmap != null) return macCmap.ContainsKey(ch);
            return false;
        }

        public int GetJobNames(int ch, bool reportMissing, TPdfType pdfType, HashSet<int> reportedChars)
        {
            return AddConverter(ch, reportMissing, true, pdfType, reportedChars);
        }

        /// <summary>
        /// Returns the glyph ID for ch from the loaded cmap, or GetMissingGlyph's result when ch
        /// has no entry or no cmap was loaded. With useFallback, code 31 is drawn as a space
        /// without being reported.
        /// </summary>
        public int AddConverter(int ch, bool reportMissing, bool useFallback, TPdfType pdfType, HashSet<int> reportedChars)
        {
            // The recursive call passes useFallback false, so it can neither re-enter this case
            // nor reach the fallback glyphs.
            if (ch == 31 && useFallback) return AddConverter(32, false, false, pdfType, reportedChars);

            int glyph;
            if (ucs4Cmap != null)
            {
                if (!ucs4Cmap.TryGetValue(ch, out glyph)) return GetMissingGlyph(ch, reportMissing, useFallback, pdfType, reportedChars);
                return glyph;
            }
            if (windowsCmap != null)
            {
                if (!windowsCmap.TryGetValue(ch, out glyph)) return GetMissingGlyph(ch, reportMissing, useFallback, pdfType, reportedChars);
                return glyph;
            }
            if (symbolCmap != null)
            {
                if (!symbolCmap.TryGetValue(ch, out glyph)) return GetMissingGlyph(ch, reportMissing, useFallback, pdfType, reportedChars);
                return glyph;
            }
            if (unicodeCmap != null)
            {
                if (!unicodeCmap.TryGetValue(ch, out glyph)) return GetMissingGlyph(ch, reportMissing, useFallback, pdfType, reportedChars);
                return glyph;
            }
            if (macCmap != null)
            {
                if (!macCmap.TryGetValue(ch, out glyph)) return GetMissingGlyph(ch, reportMissing, useFallback, pdfType, reportedChars);
                return glyph;
            }
            return GetMissingGlyph(ch, reportMissing, useFallback, pdfType, reportedChars);
        }

        /// <summary>
        /// Reports each missing code once per reportedChars set, only for codes above 31 and only
        /// while FlexCelTrace.HasVariables is true. With a non-default pdfType and useFallback,
        /// non-symbol fonts try '?' and then every font tries a space; 0 is returned when neither
        /// is mapped.
        /// </summary>
        private int GetMissingGlyph(int ch, bool reportMissing, bool useFallback, TPdfType pdfType, HashSet<int> reportedChars)
        {
            if (reportMissing && FlexCelTrace.HasVariables && ch > 31 && !reportedChars.Contains(ch))
            {
                reportedChars.Add(ch);
                FlexCelTrace.TestNotEquals(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, new object[] { NullPointer, ch, EventSourced.AddSort(ch) }), NullPointer, ch));
            }

            if (pdfType != default(TPdfType) && useFallback)
            {
                if (!GetColorBgra())
                {
                    // Fallback lookups pass reportMissing and useFallback false, so they report
                    // nothing and cannot recurse further.
                    int questionGlyph = AddConverter(63, false, false, pdfType, reportedChars);  //'?'
                    if (questionGlyph != 0) return questionGlyph;
                }
                int spaceGlyph = AddConverter(32, false, false, pdfType, reportedChars);  //' '
                if (spaceGlyph != 0) return spaceGlyph;
            }
            return 0;
        }

        /// <summary>
        /// Kerning pairs are loaded on first use; when kerning is false Acquired may still be null
        /// when passed on.
        /// </summary>
        public double GetPacks(int[] glyphs, bool kerning, bool[] kerned)
        {
            if (kerning) TestMinLocal();
            return ValueSet.TestCNoId(glyphs, kerning, advanceWidths, Acquired, KeyValue, kerned);
        }

        /// <summary>
        /// With no subset the whole font goes out: the CFF table bytes for CFF fonts, otherwise
        /// fontData.Partitions. With a subset, CFF fonts go through BsonMaxKey; TrueType fonts
        /// first get the components of their composite glyphs added, since RemapCompositeGlyph
        /// needs every component in the subset, and then CreateSubset builds the new font.
        /// </summary>
        public BoolParser AddBehavior(GetHandler subset)
        {
            if (subset == null)
            {
                if (ArrayIndex) return GetCffData();
                return fontData.Partitions;
            }

            if (ArrayIndex)
            {
                BsonMaxKey cff = new BsonMaxKey();
                LogWriterUtils cffLoc = tables["CFF "];
                cff.TestMySql109(fontData, cffLoc.Vshape);
                return cff.AssertMapping(subset);
            }

            // AddCompositeGlyphs changes subset, so it has to run before the glyph array is taken
            // from it.
            AddCompositeGlyphs(subset);
            int[] glyphs = subset.ScrollDown();
            return CreateSubset(glyphs, subset);
        }

        /// <summary>
        /// The length comes from the CFF table's directory record, whose position is Google, and
        /// fontData.GetFolder fills a result of that length from the table start.
        /// </summary>
        private BoolParser GetCffData()
        {
            LogWriterUtils cffLoc = tables["CFF "];
            int len = (int)GetTableLength(cffLoc.Google);
            BoolParser result = new BoolParser(len);
            fontData.GetFolder(result, (int)cffLoc.Vshape);
            return result;
        }

        /// <summary>
        /// True only when the embed mode is OnlySymbolFonts and the decoded cmap is the Windows
        /// symbol one.
        /// </summary>
        public bool SiteName(TFontEmbed embed)
        {
            return embed == TFontEmbed.OnlySymbolFonts && GetColorBgra();
        }

        /// <summary>
        /// True when the symbol cmap was the one decoded, which in SelectCmap's order means no
        /// (3,10) or (3,1) subtable exists.
        /// </summary>
        public bool GetColorBgra()
        {
            return symbolCmap != null;
        }

        /// <summary>
        /// Writes the kept tables one after another into tableData in SubsetTables order, each
        /// padded and recorded with checksum, offset and length. Then it builds the directory with
        /// the selected font's version bytes, patches head's checksumAdjustment and joins directory
        /// and table data into one buffer.
        /// </summary>
        private BoolParser CreateSubset(int[] glyphs, GetHandler subset)
        {
            using (MemoryStream tableData = new MemoryStream())
            {
                MediaFixture entries = new MediaFixture();
                int checksumAdjustmentPos = -1;
                for (int i = 0; i < SubsetTables.Length; i++)
                {
                    LogWriterUtils loc;
                    if (tables.TryGetValue(SubsetTables[i], out loc))
                    {
                        // head comes first in SubsetTables and its checksumAdjustment lies 8 bytes
                        // into it; without a head table the position stays -1 and
                        // WriteChecksumAdjustment raises ErrInvalidFont.
                        if (i == 0) checksumAdjustmentPos = (int)tableData.Position + 8;  //head
                        WriteSubsetTable(glyphs, subset, SubsetTables[i], loc.Vshape, GetTableLength(loc.Google), loc.Google, tableData, entries);
                    }
                }

                // fontData at fontOffset supplies the 4-byte sfnt version; each entry's tag
                // position is its original directory record, whose first 4 bytes are the tag.
                using (MemoryStream directory = CreateTableDirectory(entries, fontData, (int)fontOffset, fontData))
                {
                    WriteChecksumAdjustment(directory, tableData, checksumAdjustmentPos, family);
                    // The directory offsets already account for the directory's own size, so the
                    // two streams are simply concatenated.
                    BoolParser result = new BoolParser((int)(directory.Length + tableData.Length));
                    directory.Position = 0;
                    result.ReadUTF8String(directory, 0, (int)directory.Length);
                    tableData.Position = 0;
                    result.ReadUTF8String(tableData, (int)directory.Length, (int)tableData.Length);
                    return result;
                }
            }
        }

        /// <summary>
        /// Builds a TrueType font from separately fetched tables: getTable receives each AllTables
        /// tag packed as a uint and returns its bytes, or null to leave it out. Tags go into the
        /// tags array in the order tables are found, and each entry's tag position points into that
        /// array. fontName only labels errors.
        /// </summary>
        public static BoolParser GetReadPoint(Func<uint, byte[]> getTable, string fontName)
        {
            using (MemoryStream tableData = new MemoryStream())
            {
                MediaFixture entries = new MediaFixture();
                int checksumAdjustmentPos = -1;
                byte[] tags = new byte[AllTables.Length * 4];
                uint tagPos = 0;
                for (int i = 0; i < AllTables.Length; i++)
                {
                    byte[] table = getTable(GetNodeByIndex(AllTables[i], fontName));
                    if (table != null)
                    {
                        if (i == 0) checksumAdjustmentPos = (int)tableData.Position + 8;  //head
                        long tableStart = tableData.Position;
                        tableData.Write(table, 0, table.Length);
                        AddTableEntry(entries, tableStart, tagPos, GetNodeByIndex(AllTables[i], fontName), tableData);
                        SetTag(AllTables[i], tags, (int)tagPos, fontName);
                        tagPos += 4;
                    }
                }

                DateAuto versionData = new DateAuto(new BoolParser(TrueTypeVersion));
                DateAuto tagData = new DateAuto(new BoolParser(tags));
                using (MemoryStream directory = CreateTableDirectory(entries, versionData, 0, tagData))
                {
                    WriteChecksumAdjustment(directory, tableData, checksumAdjustmentPos, fontName);
                    BoolParser result = new BoolParser((int)(directory.Length + tableData.Length));
                    directory.Position = 0;
                    result.ReadUTF8String(directory, 0, (int)directory.Length);
                    tableData.Position = 0;
                    result.ReadUTF8String(tableData, (int)directory.Length, (int)tableData.Length);
                    return result;
                }
            }
        }

        /// <summary>
        /// Writes the 12-byte offset table header (version, numTables, searchRange, entrySelector,
        /// rangeShift) and a 16-byte record per entry. Example: 10 tables give entrySelector 3,
        /// searchRange 8 * 16 = 128 and rangeShift 160 - 128 = 32.
        /// </summary>
        private static MemoryStream CreateTableDirectory(MediaFixture entries, DateAuto versionData, int versionPos, DateAuto tagData)
        {
            MemoryStream result = new MemoryStream();
            versionData.TestToBson(result, versionPos, 4);
            WriteUshort(result, (ushort)entries.Count);
            // Flooring log2 of the count gives the exponent of the largest power of two not above
            // it.
            int entrySelector = (int)Math.Floor(Math.Log((double)entries.Count, 2));
            int searchRange = (int)Math.Pow(2, (double)entrySelector) << 4;
            WriteUshort(result, (ushort)searchRange);
            WriteUshort(result, (ushort)entrySelector);
            WriteUshort(result, (ushort)((entries.Count << 4) - searchRange));

            entries.Sort();
            // Table data will follow the header and records, so every recorded offset is shifted
            // by their size. Example: 10 tables give 12 + 160 = 172.
            uint dataOffset = (uint)(12 + entries.Count * 16);
            for (int i = 0; i < entries.Count; i++)
            {
                // Each record is written in sfnt order: tag copied from tagData at the entry's tag
                // position, then checksum, offset with dataOffset added, and length.
                tagData.TestToBson(result, (int)entries[i].Century, 4);
                Write(result, entries[i].Modulo);
                Write(result, entries[i].AcceptPoolSize + dataOffset);
                Write(result, entries[i].ExternalTcp);
            }
            return result;
        }

        /// <summary>
        /// Sums the directory and all table data as big-endian 32-bit words, wrapping on overflow,
        /// and writes 0xB1B0AFBA minus that sum into head's checksumAdjustment, so the whole font
        /// then sums to that constant as TrueType requires. The field has to be zero while summing;
        /// for subsets WriteHead leaves it zero.
        /// </summary>
        private static void WriteChecksumAdjustment(MemoryStream directory, MemoryStream tableData, int checksumAdjustmentPos, string fontName)
        {
            if (checksumAdjustmentPos < 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, new object[] { fontName });
            uint checksum = CalcChecksum(directory, 0, 0);
            checksum = 0xB1B0AFBA - CalcChecksum(tableData, checksum, 0);
            tableData.Position = checksumAdjustmentPos;
            Write(tableData, checksum);
        }

        /// <summary>
        /// WriteTable returning false means the table is left out and gets no directory entry.
        /// </summary>
        private void WriteSubsetTable(int[] glyphs, GetHandler subset, string tag, long tablePos, long tableLength, uint entryPos, MemoryStream output, MediaFixture entries)
        {
            long tableStart = output.Position;
            if (!WriteTable(glyphs, subset, tag, tablePos, tableLength, output)) return;
            AddTableEntry(entries, tableStart, entryPos, entryPos, output);
        }

        /// <summary>
        /// Pads the table with zero bytes so the next table starts on a 4-byte boundary, then
        /// records it with the checksum of its bytes from tableStart to the current end and its
        /// unpadded length.
        /// </summary>
        private static void AddTableEntry(MediaFixture entries, long tableStart, uint tagPos, uint tag, MemoryStream output)
        {
            int len = (int)(output.Position - tableStart);
            for (int i = 0; i < 4 - len % 4; i++)
            {
                output.WriteByte(0);
            }
            entries.Add(new AXmlText(tagPos, tag, CalcChecksum(output, 0, tableStart), (uint)tableStart, (uint)len));
        }

        /// <summary>
        /// Adds each full 4-byte big-endian word from start to the end of the stream onto checksum;
        /// uint addition wraps in default unchecked code, and a trailing partial word is ignored.
        /// The stream is left at its end, where the next table is written.
        /// </summary>
        private static uint CalcChecksum(MemoryStream data, uint checksum, long start)
        {
            byte[] buffer = new byte[4];
            data.Position = start;
            while (data.Read(buffer, 0, 4) == 4)
            {
                checksum += GetUint(buffer, 0);
            }
            return checksum;
        }

        /// <summary>
        /// Tables tied to glyph numbering are rebuilt for the new glyph order; any other tag in
        /// SubsetTables is copied byte for byte. cmap is dropped when no character map was decoded.
        /// </summary>
        private bool WriteTable(int[] glyphs, GetHandler subset, string tag, long tablePos, long tableLength, MemoryStream output)
        {
            switch (tag)
            {
                case "cmap":
                    if (symbolCmap == null && windowsCmap == null && macCmap == null && unicodeCmap == null && ucs4Cmap == null) return false;
                    WriteCmap(glyphs, subset, tablePos, tableLength, output);
                    return true;
                case "head":
                    WriteHead(glyphs, tablePos, tableLength, output);
                    return true;
                case "hhea":
                    WriteHhea(glyphs, tablePos, tableLength, output);
                    return true;
                case "hmtx":
                    WriteHmtx(glyphs, tablePos, tableLength, output);
                    return true;
                case "loca":
                    WriteLoca(glyphs, tablePos, tableLength, output);
                    return true;
                case "glyf":
                    WriteGlyf(glyphs, subset, tablePos, tableLength, output);
                    return true;
                case "maxp":
                    WriteMaxp(glyphs, tablePos, tableLength, output);
                    return true;
                default:
                    fontData.TestToBson(output, (int)tablePos, (int)tableLength);
                    return true;
            }
        }

        /// <summary>
        /// Copies version and fontRevision (8 bytes), writes checksumAdjustment as zero, copies the
        /// 38 bytes up to indexToLocFormat at +50, writes 1 there and copies the rest. A head
        /// shorter than 52 bytes raises ErrInvalidFont.
        /// </summary>
        private void WriteHead(int[] glyphs, long pos, long len, MemoryStream output)
        {
            fontData.TestToBson(output, (int)pos, 8);
            output.Write(new byte[4], 0, 4);  //checksumAdjustment, calculated at the end.
            int headLen = 38;
            pos += 12;
            if (headLen + 2 > len - 8 - 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, new object[] { family });
            fontData.TestToBson(output, (int)pos, headLen);
            pos += headLen + 2;
            WriteUshort(output, 1);  //indexToLocFormat: loca is always written with long offsets.
            fontData.TestToBson(output, (int)pos, (int)(len - 8 - 4 - headLen - 2));
        }

        /// <summary>
        /// Writes a cmap with a single Windows subtable (encoding 0 for symbol fonts, else 1) at
        /// offset 12, past the 4-byte header and one 8-byte record. The subtable is format 4 with
        /// two segments: one from the lowest to the highest kept code that reads glyphIdArray, and
        /// the closing 0xFFFF segment. Its length is patched at the end.
        /// </summary>
        private void WriteCmap(int[] glyphs, GetHandler subset, long pos, long len, MemoryStream output)
        {
            WriteUshort(output, 0);  //version
            int numTables = 1;
            WriteUshort(output, numTables);
            WriteUshort(output, 3);  //platform
            if (symbolCmap != null) WriteUshort(output, 0); else WriteUshort(output, 1);  //encoding
            Write(output, 12);  //offset

            long subtableStart = output.Position;
            WriteUshort(output, 4);  //format
            long lengthPos = output.Position;
            WriteUshort(output, 0);  //length
            WriteUshort(output, 0);  //language
            // Values for exactly two segments: searchRange 2 * 2^1 = 4, entrySelector 1,
            // rangeShift 4 - 4 = 0.
            WriteUshort(output, 4);  //segCountX2
            WriteUshort(output, 4);  //searchRange
            WriteUshort(output, 1);  //entrySelector
            WriteUshort(output, 0);  //rangeShift

            List<TypeClass> mapping = new List<TypeClass>();
            DiscardedSym cmap = ucs4Cmap;
            if (cmap == null) cmap = windowsCmap;
            if (cmap == null) cmap = symbolCmap;
            if (cmap == null) cmap = unicodeCmap;
            if (cmap == null) cmap = macCmap;

            // Symbol codes were masked to 0xFF when read, so 0xF000 is added back to place them in
            // the range symbol fonts use.
            int codeOffset = symbolCmap != null ? 0xF000 : 0;
            // Only characters passing EventSourced.ClampToByte and whose glyph is in the subset
            // are kept, paired with the new glyph number subset.Release gives.
            foreach (int ch in cmap.Keys)
            {
                if (EventSourced.ClampToByte(ch))
                {
                    int glyph = cmap[ch];
                    int newGlyph;
                    if (subset.Release(glyph, out newGlyph))
                    {
                        mapping.Add(new TypeClass(ch + codeOffset, newGlyph));
                    }
                }
            }

            // After sorting, the first and last entries give the code range that the first segment
            // covers.
            mapping.Sort();
            int firstCode = 0;
            int lastCode = 0;
            if (mapping.Count > 0)
            {
                firstCode = mapping[0].CurrentCall;
                lastCode = mapping[mapping.Count - 1].CurrentCall;
            }

            WriteUshort(output, lastCode);  //endCode[0]
            WriteUshort(output, 0xFFFF);  //endCode[1]
            WriteUshort(output, 0);  //reservedPad
            WriteUshort(output, firstCode);  //startCode[0]
            WriteUshort(output, 0xFFFF);  //startCode[1]
            WriteUshort(output, 0);  //idDelta[0]
            WriteUshort(output, 1);  //idDelta[1]
            // idRangeOffset[0] = 4 reaches past itself and idRangeOffset[1] to glyphIdArray, so
            // firstCode reads the first array entry.
            WriteUshort(output, 4);  //idRangeOffset[0]
            WriteUshort(output, 0);  //idRangeOffset[1]

            // With no mapping the range is code 0 to 0 and one glyph 0 is written, so the array is
            // not empty.
            if (mapping.Count == 0) WriteUshort(output, 0);
            // glyphIdArray must cover every code from firstCode to lastCode, so gaps are filled
            // with glyph 0. Example: 0x41 to glyph 3 and 0x43 to glyph 5 give 3, 0, 5, and 0x42
            // maps to glyph 0.
            for (int i = 0; i < mapping.Count; i++)
            {
                if (i > 0)
                {
                    for (int code = mapping[i - 1].CurrentCall + 1; code < mapping[i].CurrentCall; code++)
                    {
                        WriteUshort(output, 0);
                    }
                }
                WriteUshort(output, mapping[i].ThePackage);
            }

            output.Position = lengthPos;
            // output is the shared tableData stream and cmap is the last thing written to it, so
            // its end is output.Length; the length is written as 16 bits.
            WriteUshort(output, output.Length - subtableStart);
            output.Position = output.Length;
        }

        /// <summary>
        /// Writes loca in long form, matching the 1 WriteHead stores: a starting 0, then the
        /// running total of each kept glyph's byte length taken from the source loca. Short entries
        /// hold offset / 2, hence the * 2. Example: lengths 0, 120 and 64 give 0, 0, 120, 184. The
        /// order must match WriteGlyf.
        /// </summary>
        private void WriteLoca(int[] glyphs, long pos, long len, MemoryStream output)
        {
            int entrySize = indexToLocFormat == 1 ? 4 : 2;
            uint offset = 0;
            Write(output, offset);
            for (int i = 0; i < glyphs.Length; i++)
            {
                int glyph = glyphs[i];
                long entryPos = pos + glyph * entrySize;
                uint glyphLen;
                if (indexToLocFormat == 1)
                {
                    glyphLen = GetUint(entryPos + entrySize) - GetUint(entryPos);
                }
                else
                {
                    glyphLen = ((uint)GetUshort(entryPos + entrySize) - (uint)GetUshort(entryPos)) * 2;
                }
                offset += glyphLen;
                Write(output, offset);
            }
        }

        /// <summary>
        /// Copies each kept glyph's bytes in glyphs order, with offset and length from the source
        /// loca, so the offsets WriteLoca computed line up. Composite glyphs are then rewritten in
        /// place in the output so that their component indices use the new numbering.
        /// </summary>
        private void WriteGlyf(int[] glyphs, GetHandler subset, long pos, long len, MemoryStream output)
        {
            LogWriterUtils locaLoc;
            if (!tables.TryGetValue("loca", out locaLoc)) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, new object[] { family });

            int entrySize = indexToLocFormat == 1 ? 4 : 2;
            for (int i = 0; i < glyphs.Length; i++)
            {
                int glyph = glyphs[i];
                long entryPos = locaLoc.Vshape + glyph * entrySize;
                int glyphOffset;
                int glyphLen;
                if (indexToLocFormat == 1)
                {
                    glyphOffset = (int)GetUint(entryPos);
                    glyphLen = (int)GetUint(entryPos + entrySize) - glyphOffset;
                }
                else
                {
                    glyphOffset = GetUshort(entryPos) * 2;
                    glyphLen = GetUshort(entryPos + entrySize) * 2 - glyphOffset;
                }

                long glyphStart = output.Position;
                fontData.TestToBson(output, (int)(pos + glyphOffset), glyphLen);
                long glyphEnd = output.Position;
                // The check reads the source bytes; the copy has the same layout, so
                // RemapCompositeGlyph walks it from glyphStart and the position is then restored
                // to glyphEnd for the next glyph.
                if (IsCompositeGlyph(pos + glyphOffset, glyphLen))
                {
                    output.Position = glyphStart;
                    RemapCompositeGlyph(output, subset);
                    output.Position = glyphEnd;
                }
            }
        }

        /// <summary>
        /// Copies the 4-byte version, writes the new glyph count as numGlyphs at +4 and copies the
        /// rest from +6.
        /// </summary>
        private void WriteMaxp(int[] glyphs, long pos, long len, MemoryStream output)
        {
            fontData.TestToBson(output, (int)pos, 4);
            WriteUshort(output, glyphs.Length);  //numGlyphs
            if (len - 6 > 0)
            {
                fontData.TestToBson(output, (int)pos + 6, (int)(len - 6));
            }
        }

        /// <summary>
        /// Counts how many leading records the new hmtx needs in full; the trailing run of glyphs
        /// sharing the last glyph's advance can be stored as bearings only. Glyphs past the
        /// source's numberOfHMetrics use the last full record's advance. Example: advances 500,
        /// 600, 600, 600 scan back to index 0, where 500 differs, and return 0 + 2 = 2. All equal
        /// gives 1, no glyphs 0.
        /// </summary>
        private int GetNumberOfHMetrics(int[] glyphs)
        {
            if (glyphs.Length == 0) return 0;

            long hmtxPos = tables["hmtx"].Vshape;
            int lastWidth = -1;
            for (int i = glyphs.Length - 1; i >= 0; i--)
            {
                int glyph = glyphs[i];
                if (glyph > numberOfHMetrics - 1) glyph = numberOfHMetrics - 1;
                ushort width = GetUshort(hmtxPos + glyph * 4);
                if (lastWidth < 0) lastWidth = width;
                if (width != lastWidth) return i + 2;
            }
            return 1;
        }

        /// <summary>
        /// Copies hhea with numberOfHMetrics at +34 replaced by the count for the new glyph order.
        /// </summary>
        private void WriteHhea(int[] glyphs, long pos, long len, MemoryStream output)
        {
            fontData.TestToBson(output, (int)pos, 34);
            WriteUshort(output, GetNumberOfHMetrics(glyphs));
            fontData.TestToBson(output, (int)(pos + 34 + 2), (int)(len - 34 - 2));
        }

        /// <summary>
        /// Writes the first hMetricsCount glyphs as full 4-byte records copied from the source,
        /// then a 2-byte left side bearing for each remaining glyph. A bearing comes from the
        /// glyph's full record when it has one, else from the bearing-only array after the full
        /// records; positions past the table give 0. Example: with 100 full records, glyph 105's
        /// bearing is at 400 + 10 = 410.
        /// </summary>
        private void WriteHmtx(int[] glyphs, long pos, long len, MemoryStream output)
        {
            int hMetricsCount = GetNumberOfHMetrics(glyphs);
            for (int i = 0; i < hMetricsCount; i++)
            {
                int glyph = glyphs[i];
                if (glyph > numberOfHMetrics - 1) glyph = numberOfHMetrics - 1;
                fontData.TestToBson(output, (int)(pos + glyph * 4), 4);
            }

            for (int i = hMetricsCount; i < glyphs.Length; i++)
            {
                int glyph = glyphs[i];
                short leftSideBearing = 0;
                if (glyph < numberOfHMetrics)
                {
                    leftSideBearing = GetShort(pos + glyph * 4 + 2);
                }
                else
                {
                    int lsbOffset = numberOfHMetrics * 4 + (glyph - numberOfHMetrics) * 2;
                    if (lsbOffset < len) leftSideBearing = GetShort(pos + lsbOffset);
                }
                WriteUshort(output, (ushort)leftSideBearing);
            }
        }

        /// <summary>
        /// Walks every glyph of the subset, sorted, and adds the components of composite glyphs to
        /// both subset and glyphList, which starts with room for HasParams + 20 entries.
        /// </summary>
        private void AddCompositeGlyphs(GetHandler subset)
        {
            long locaPos = tables["loca"].Vshape;
            long glyfPos = tables["glyf"].Vshape;
            int entrySize = indexToLocFormat == 1 ? 4 : 2;

            JsonModule glyphList = new JsonModule(subset.HasParams + 20);
            subset.TestIfContext(glyphList);
            glyphList.Sort();

            //Components added while looping are appended at the end and checked too.
            for (int i = 0; i < glyphList.Count; i++)
            {
                // The glyph's loca entry gives its offset into glyf, doubled for short entries.
                long entryPos = locaPos + glyphList[i] * entrySize;
                long glyphOffset;
                if (indexToLocFormat == 1)
                {
                    glyphOffset = (int)GetUint(entryPos);
                }
                else
                {
                    glyphOffset = GetUshort(entryPos) * 2;
                }
                AddComponentGlyphs(glyfPos + glyphOffset, glyphList, subset);
            }
        }

        /// <summary>
        /// A glyph is composite when numberOfContours, its first signed 16-bit field, is -1; a
        /// glyph with no bytes has no header and counts as simple.
        /// </summary>
        private bool IsCompositeGlyph(long glyphPos, int glyphLen)
        {
            if (glyphLen <= 0) return false;
            return GetShort(glyphPos) == -1;
        }

        /// <summary>
        /// After the 10-byte glyph header, each component record holds flags, glyph index, two
        /// arguments taking 2 or 4 bytes in all, and an optional transform of 2, 4 or 8 bytes
        /// chosen by the flags. Components not yet in the subset are registered with BindToType and
        /// appended to glyphList.
        /// </summary>
        private void AddComponentGlyphs(long glyphPos, JsonModule glyphList, GetHandler subset)
        {
            if (GetShort(glyphPos) >= 0) return;  //Not a composite glyph.

            long pos = glyphPos + 10;
            ushort componentFlags = 0;
            do
            {
                componentFlags = GetUshort(pos);
                ushort glyphIndex = GetUshort(pos + 2);
                if (!subset.NewNonceRow(glyphIndex))
                {
                    subset.BindToType(glyphIndex, subset.HasParams);
                    glyphList.Add((uint)glyphIndex);
                }

                pos += 4;
                if ((componentFlags & 1) != 0) pos += 4; else pos += 2;  //ARG_1_AND_2_ARE_WORDS

                if ((componentFlags & 8) != 0) pos += 2;  //WE_HAVE_A_SCALE
                else if ((componentFlags & 64) != 0) pos += 4;  //WE_HAVE_AN_X_AND_Y_SCALE
                else if ((componentFlags & 128) != 0) pos += 8;  //WE_HAVE_A_TWO_BY_TWO
            }
            while ((componentFlags & 32) != 0);  //MORE_COMPONENTS
        }

        /// <summary>
        /// Walks the component records of a glyph already copied to output, past its 10-byte
        /// header, and overwrites each component index with the number subset.Release gives. A
        /// failing Release means AddCompositeGlyphs never added the component and raises
        /// ErrInternal. The step sizes must match AddComponentGlyphs.
        /// </summary>
        private static void RemapCompositeGlyph(MemoryStream output, GetHandler subset)
        {
            output.Position += 10;
            ushort componentFlags = 0;
            do
            {
                componentFlags = ReadUshort(output);
                ushort glyphIndex = ReadUshort(output);
                int newGlyph;
                if (!subset.Release(glyphIndex, out newGlyph)) FlxMessages.ThrowException(FlxErr.ErrInternal, new object[0]);
                // ReadUshort moved past the index, so the position goes back 2 bytes to overwrite
                // it.
                output.Position -= 2;
                WriteUshort(output, newGlyph);

                if ((componentFlags & 1) != 0) output.Position += 4; else output.Position += 2;  //ARG_1_AND_2_ARE_WORDS

                if ((componentFlags & 8) != 0) output.Position += 2;  //WE_HAVE_A_SCALE
                else if ((componentFlags & 64) != 0) output.Position += 4;  //WE_HAVE_AN_X_AND_Y_SCALE
                else if ((componentFlags & 128) != 0) output.Position += 8;  //WE_HAVE_A_TWO_BY_TWO
            }
            while ((componentFlags & 32) != 0);  //MORE_COMPONENTS
        }

        /// <summary>
        /// Compared through fontData.TestRgb to tell a font collection from a single font.
        /// </summary>
        private static readonly byte[] TtcTag = new byte[] { 116, 116, 99, 102 };  //"ttcf"

        /// <summary>
        /// Tables written for a TrueType subset, in this order; head must stay first because
        /// CreateSubset locates checksumAdjustment when i is 0.
        /// </summary>
        private static readonly string[] SubsetTables = new string[] { "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf" };

        /// <summary>
        /// sfnt version 1.0, written into the directory GetReadPoint builds.
        /// </summary>
        private static readonly byte[] TrueTypeVersion = new byte[] { 0, 1, 0, 0 };

        /// <summary>
        /// Tags GetReadPoint asks getTable for, in this order; head must stay first for the same
        /// checksumAdjustment reason as in SubsetTables.
        /// </summary>
        private static readonly string[] AllTables = new string[] { "head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT", "CFF ", "GDEF", "GSUB", "GPOS" };
    }
}
