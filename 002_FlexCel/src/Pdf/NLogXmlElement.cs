/*
 * Parses a TrueType or OpenType font, or one member of a font collection, out of a byte buffer and
 * creates embeddable subsets of it. LoadFont picks the font and fills the shared state. It reads
 * the table directory, name, head, hhea, cmap, post, OS/2 and hmtx tables in that order. Kerning
 * and the GDEF, GSUB and GPOS layout tables are read only when first asked for. Character lookups
 * go through the one cmap subtable that was chosen, with fallbacks to '?' or space. Singularize
 * rebuilds a smaller font by copying selected tables with rewritten glyph ids, a new table
 * directory and a patched head checksum.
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
    /// Reads the data of a TrueType or OpenType font and creates subsets of it.
    /// </summary>
    internal class NLogXmlElement
    {
        /// <summary>
        /// Four bytes copied as the version field of the directory that AddArguments builds. They
        /// are wrapped in an Hresult and read from position 0.
        /// </summary>
        private readonly static byte[] TrueTypeVersion = { 0, 1, 0, 0 };
        /// <summary>
        /// Compared against the data by RunQasm. When there is no match, the data is parsed as one
        /// font starting at offset 0. Otherwise it is parsed as a collection, with the member count
        /// at byte 8 and member offsets from byte 12.
        /// </summary>
        private readonly static byte[] TtcTag = new byte[] { 116, 116, 99, 102 };
        /// <summary>
        /// Only these tables are copied into a subset by SubsetFont, in this order. Tables the font
        /// lacks are skipped. head must come first, because its output position gives checkSumPos.
        /// OS/2, name and post are not copied.
        /// </summary>
        private readonly static string[] SubsetTables = new string[]
        {
            "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf"
        };

        /// <summary>
        /// The whole font or collection file. Every Get* reader indexes it with absolute,
        /// big-endian positions, so callers add table offsets themselves.
        /// </summary>
        private readonly Hresult fontData;

        //Offset of the font inside a font collection.
        private uint fontOffset;

        /// <summary>
        /// Maps each four-character tag to an entry built from the directory record position and
        /// the table offset. Later code reads them back as StateArray (record) and SasTableName
        /// (table start). It is rebuilt for every collection member that ReadFontHeader visits.
        /// </summary>
        private ImportAction tables;
        private string postScriptName;
        private string familyName;
        /// <summary>
        /// Every distinct family name found in Windows Unicode or Mac Roman name records, whatever
        /// their language. LoadFont matches against these, and GetFontNames returns them.
        /// </summary>
        private string[] familyNames;
        private string subFamilyName;
        private string uniqueName;
        private string copyright;
        private string manufacturer;
        private string license;
        /// <summary>
        /// xMin, yMin, xMax and yMax from the head table, in font units.
        /// </summary>
        private TextMap boundingBox;
        /// <summary>
        /// Font units per em from head. TestRead divides by it to scale widths to a 1000-unit
        /// space.
        /// </summary>
        private int unitsPerEm;
        /// <summary>
        /// Read from head. A value of 1 means loca holds 4-byte offsets. Any other value means
        /// 2-byte entries that must be doubled to get byte offsets.
        /// </summary>
        private int indexToLocFormat;
        private double italicAngle;
        private int underlinePosition;
        private int underlineThickness;
        private int strikeoutPosition;
        private int strikeoutSize;
        private int ascent;
        private int descent;
        private int lineGap;
        private int capHeight;
        /// <summary>
        /// PDF font flag bits. ReadTableDirectory resets it to 0. After that, head, cmap, post and
        /// OS/2 only OR bits in, so the reset must come first and the table readers only add to it.
        /// </summary>
        private int flags;
        /// <summary>
        /// Number of full advance/lsb pairs in hmtx. Glyph ids at or beyond it reuse the last
        /// advance, and their lsb sits in a trailing short-only array.
        /// </summary>
        private int numberOfHMetrics;
        /// <summary>
        /// Advance widths indexed by glyph id. Only the first numberOfHMetrics glyphs have their
        /// own entry.
        /// </summary>
        private int[] glyphWidths;
        /// <summary>
        /// Kerning pairs keyed by a value that TypePool.ShortAndInt builds from the two glyph ids.
        /// It stays null until CallReadValue creates and fills it.
        /// </summary>
        internal EventBuffer MonoPowered;

        //cmap platform 0
        private PolicyResponse cmapUnicode;
        //cmap platform 1, encoding 0
        private PolicyResponse cmapMac;
        //cmap platform 3, encoding 0
        private PolicyResponse cmapSymbol;
        //cmap platform 3, encoding 1
        private PolicyResponse cmapUnicodeBmp;
        //cmap platform 3, encoding 10
        private PolicyResponse cmapUnicodeFull;

        /// <summary>
        /// Set by ReadOS2Table to true only when fsType equals exactly 2. It stays false when the
        /// font has no OS/2 table.
        /// </summary>
        public bool OAKLEY768;
        /// <summary>
        /// gpos, gsub and gdef stay null until AddUrl runs. Each is created before its table is
        /// looked up, so a non-null value only means reading was attempted, even when the font
        /// lacks that table.
        /// </summary>
        private CSharpUtil gpos;
        private DataStream gsub;
        private DebugType gdef;

        /// <summary>
        /// With a null fontName only the data is stored. GetDeviceType uses this to list names
        /// without reading metrics. Otherwise LoadFont picks the font and reads its metrics.
        /// </summary>
        public NLogXmlElement(Hresult data, string fontName)
        {
            this.fontData = data;
            if (fontName != null) LoadFont(fontName);
        }

        public TextMap ActivityType
        {
            get
            {
                return boundingBox;
            }
        }

        public string SourceContext
        {
            get
            {
                return postScriptName;
            }
        }

        public string Weight
        {
            get
            {
                return familyName;
            }
        }

        public string GitCommitId
        {
            get
            {
                return subFamilyName;
            }
        }

        public string RightMost
        {
            get
            {
                return uniqueName;
            }
        }

        public int DbAccessor
        {
            get
            {
                return unitsPerEm;
            }
        }

        /// <summary>
        /// True when the font has CFF outlines. Singularize then returns or subsets the CFF table
        /// instead of rebuilding glyf and loca.
        /// </summary>
        public bool IsMainAssembly
        {
            get
            {
                return tables.ContainsKey("CFF ");
            }
        }

        /// <summary>
        /// True when the font has TrueType outlines in a glyf table, which is the case SubsetFont
        /// handles.
        /// </summary>
        public bool IsImport
        {
            get
            {
                return tables.ContainsKey("glyf");
            }
        }

        public string DataSize
        {
            get
            {
                return copyright;
            }
        }

        public string UserID
        {
            get
            {
                return manufacturer;
            }
        }

        public string Bodytype
        {
            get
            {
                return license;
            }
        }

        /// <summary>
        /// Italic angle in degrees, taken from the 16.16 fixed value in post.
        /// </summary>
        public double DebugMessages
        {
            get
            {
                return italicAngle;
            }
        }

        public int DataPath
        {
            get
            {
                return underlinePosition;
            }
        }

        public int PostRequest
        {
            get
            {
                return underlineThickness;
            }
        }

        public int CorDebug
        {
            get
            {
                return strikeoutPosition;
            }
        }

        public int SpaceAsPlus
        {
            get
            {
                return strikeoutSize;
            }
        }

        /// <summary>
        /// The hhea descender, replaced by the OS/2 typo descender when that one is negative.
        /// </summary>
        public int AppContainer
        {
            get
            {
                return descent;
            }
        }

        /// <summary>
        /// The hhea ascender, replaced by the OS/2 typo ascender when that one is positive.
        /// </summary>
        public int Initialized
        {
            get
            {
                return ascent;
            }
        }

        public int AdjustDuration
        {
            get
            {
                return lineGap;
            }
        }

        public int PropertyMapped
        {
            get
            {
                return capHeight;
            }
        }

        /// <summary>
        /// The accumulated PDF flag bits from head, cmap, post and OS/2.
        /// </summary>
        public int NullObject
        {
            get
            {
                return flags;
            }
        }

        /// <summary>
        /// Combines two bytes high byte first, so bytes 0x01 0x02 give 258. The position is
        /// absolute, and fontOffset is not added here.
        /// </summary>
        private ushort GetUShort(long pos)
        {
            return (ushort)((fontData[pos] << 8) + fontData[pos + 1]);
        }

        /// <summary>
        /// Same byte order as GetUShort, but the cast reinterprets the 16 bits as signed, so bytes
        /// 0xFF 0xFF give -1.
        /// </summary>
        private short GetShort(long pos)
        {
            return (short)((fontData[pos] << 8) + fontData[pos + 1]);
        }

        /// <summary>
        /// Reads four bytes as an unsigned big-endian 32-bit value. Each byte is widened to uint
        /// before shifting so the top byte cannot make the result negative.
        /// </summary>
        private uint GetULong(long pos)
        {
            return ((uint)fontData[pos] << 24)
                    + ((uint)fontData[pos + 1] << 16)
                    + ((uint)fontData[pos + 2] << 8)
                    + fontData[pos + 3];
        }

        /// <summary>
        /// Same big-endian decoding as GetULong, but over a caller's buffer. CalcCheckSum uses it
        /// on 4-byte chunks read from a stream.
        /// </summary>
        private static uint GetULongFromBuffer(byte[] data, long pos)
        {
            return ((uint)data[pos] << 24)
                    + ((uint)data[pos + 1] << 16)
                    + ((uint)data[pos + 2] << 8)
                    + data[pos + 3];
        }

        /// <summary>
        /// The shifts run on int, so a top byte of 0x80 or more gives a negative result.
        /// ReadCmapFormat12 relies on this when it rejects start values below 0.
        /// </summary>
        private int GetLong(long pos)
        {
            return (fontData[pos] << 24)
                    + (fontData[pos + 1] << 16)
                    + (fontData[pos + 2] << 8)
                    + fontData[pos + 3];
        }

        /// <summary>
        /// Converts a 16.16 fixed value. For example, bytes FF F4 00 00 read as -786432 by GetLong,
        /// and dividing by 65536 gives -12.0.
        /// </summary>
        private double GetFixed(long pos)
        {
            return GetLong(pos) / 65536.0;
        }

        /// <summary>
        /// length is the byte count from the name record. Turning the bytes into text is left
        /// entirely to fontData.ToSingle.
        /// </summary>
        private string GetUnicodeString(long pos, int length)
        {
            return fontData.ToSingle(pos, length);
        }

        /// <summary>
        /// Each byte becomes the char with the same code, with no code page conversion. A byte
        /// above 127 therefore maps to the Latin-1 character of that value.
        /// </summary>
        private string GetAnsiString(long pos, int length)
        {
            StringBuilder sb = new StringBuilder(length);
            for (int i = (int)pos; i < pos + length; i++)
            {
                sb.Append((char)fontData[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes the low 32 bits high byte first. Any higher bits of the long are dropped.
        /// </summary>
        private static void WriteULong(MemoryStream ms, long value)
        {
            ms.WriteByte((byte)(value >> 24));
            ms.WriteByte((byte)(value >> 16));
            ms.WriteByte((byte)(value >> 8));
            ms.WriteByte((byte)value);
        }

        /// <summary>
        /// Writes only the low 16 bits high byte first, so a value of 65536 is written as 0.
        /// </summary>
        private static void WriteUShort(MemoryStream ms, long value)
        {
            ms.WriteByte((byte)(value >> 8));
            ms.WriteByte((byte)value);
        }

        /// <summary>
        /// Reads two bytes high byte first from the stream's current position and advances it by
        /// two. RemapCompositeGlyph uses it to read back bytes it has already copied.
        /// </summary>
        private static ushort ReadUShort(MemoryStream ms)
        {
            int b1 = ms.ReadByte();
            int b2 = ms.ReadByte();

            return (ushort)((b1 << 8) + b2);
        }

        /// <summary>
        /// Builds a reader without choosing a font, so no metrics are read, and returns the names
        /// and flags of each font in the data.
        /// </summary>
        public static MSBuildHost[] GetDeviceType(Hresult data)
        {
            NLogXmlElement font = new NLogXmlElement(data, null);
            return font.GetFontNames();
        }

        /// <summary>
        /// For a collection, each member offset is read from the 4-byte array at byte 12 and stored
        /// in fontOffset before ReadFontHeader runs. tables, the names and the flags are left
        /// describing the last member.
        /// </summary>
        private MSBuildHost[] GetFontNames()
        {
            if (!fontData.RunQasm(TtcTag))
            {
                //TTF
                ReadFontHeader();
                // A single font yields a one-element array with its family names and its flags
                // from head.
                return new MSBuildHost[] { new MSBuildHost(this.familyNames, this.NullObject) };
            }

            uint count = GetULong(8);
            int pos = 12;
            MSBuildHost[] result = new MSBuildHost[count];
            for (uint i = 0; i < count; i++)
            {
                fontOffset = GetULong(pos);
                ReadFontHeader();
                result[i] = new MSBuildHost(this.familyNames, this.NullObject);
                pos += 4;
            }

            return result;
        }

        /// <summary>
        /// Compares fontName with every family name of each member, ignoring case with an ordinal
        /// comparison. The first match wins. Metrics must be read at once, while fontOffset and
        /// tables still point at that member. If nothing matches, the last member's header stays
        /// loaded but no metrics are read.
        /// </summary>
        private void LoadFont(string fontName)
        {
            if (!fontData.RunQasm(TtcTag))
            {
                //TTF
                ReadFontHeader();
                ReadFontMetrics();
                return;
            }

            uint count = GetULong(8);
            int pos = 12;
            for (uint i = 0; i < count; i++)
            {
                fontOffset = GetULong(pos);
                ReadFontHeader();
                foreach (string s in familyNames)
                {
                    if (String.Equals(s, fontName, StringComparison.OrdinalIgnoreCase))
                    {
                        ReadFontMetrics();
                        return;
                    }
                }
                pos += 4;
            }
        }

        /// <summary>
        /// The table directory starts 12 bytes after the font's own offset, and each record is 16
        /// bytes. Records hold tag, checksum, offset and length. The stored table offsets are used
        /// directly as absolute positions. A repeated tag overwrites the earlier entry.
        /// </summary>
        private void ReadTableDirectory()
        {
            // Reset here because every later reader only ORs bits into flags. Without the reset,
            // flags from a previous collection member would leak into the next one.
            flags = 0;
            tables = new ImportAction();

            uint pos = fontOffset + 12;
            for (int i = 0; i < GetNumTables(fontOffset); i++)
            {
                tables[GetTableName(pos)] = new JsonSettings(pos, GetTableOffset(pos));
                pos += 16;
            }
        }

        /// <summary>
        /// hhea must be read before hmtx, because hmtx sizes glyphWidths from numberOfHMetrics.
        /// OS/2 comes after hhea so its typo metrics can replace the hhea ascent, descent and line
        /// gap.
        /// </summary>
        private void ReadFontMetrics()
        {
            ReadHheaTable();
            ReadCmapTable();
            ReadPostTable();
            ReadOS2Table();
            ReadHmtxTable();
        }

        /// <summary>
        /// The directory must be read first, because the name and head readers find their tables
        /// through it.
        /// </summary>
        private void ReadFontHeader()
        {
            ReadTableDirectory();
            ReadNameTable();
            ReadHeadTable();
        }

        private ushort GetNumTables(uint offset)
        {
            // numTables sits 4 bytes after the font's start, just after the 4-byte version.
            return GetUShort(offset + 4);
        }

        private uint GetTableTag(uint recordPos)
        {
            return GetULong(recordPos);
        }

        private uint GetTableOffset(uint recordPos)
        {
            return GetULong(recordPos + 8);
        }

        private uint GetTableLength(uint recordPos)
        {
            return GetULong(recordPos + 12);
        }

        /// <summary>
        /// Unpacks the tag high byte first, one character per byte. For example, 0x68656164 becomes
        /// "head". This is the inverse of Advance.
        /// </summary>
        private string GetTableName(uint recordPos)
        {
            uint tag = GetTableTag(recordPos);
            return ((char)(tag >> 24 & 0xFF)).ToString(CultureInfo.InvariantCulture)
                + ((char)(tag >> 16 & 0xFF)).ToString(CultureInfo.InvariantCulture)
                + ((char)(tag >> 8 & 0xFF)).ToString(CultureInfo.InvariantCulture)
                + ((char)(tag & 0xFF)).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Stores each tag character truncated to one byte. A tag that is not exactly four
        /// characters long raises the invalid-font error.
        /// </summary>
        private static void WriteTableTag(string tag, byte[] data, int pos, string fontName)
        {
            if (tag.Length != 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);
            for (int i = 0; i < 4; i++)
                data[pos + i] = (byte)tag[i];
        }

        /// <summary>
        /// Packs a four-character tag with its first character in the top byte, so "head" gives
        /// 0x68656164. Trailing spaces count, which is why "cvt " and "CFF " keep theirs.
        /// </summary>
        public static uint Advance(string tag, string fontName)
        {
            if (tag.Length != 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);

            uint result = 0;
            for (byte i = 0; i < tag.Length; i++)
            {
                result |= (uint)(byte)tag[i] << (24 - i * 8);
            }
            return result;
        }

        /// <summary>
        /// The name header has the record count at +2 and the string storage offset at +4. 12-byte
        /// records follow from +6, and each string sits at table start + storage offset + record
        /// offset. Windows Unicode records win over Mac Roman ones, which only fill fields that no
        /// Windows record has set yet.
        /// </summary>
        private void ReadNameTable()
        {
            long pos = tables["name"].SasTableName;
            int count = GetUShort(pos + 2);
            int stringOffset = GetUShort(pos + 4);

            // Cleared on every call because ReadFontHeader runs once per collection member. Fields
            // the font lacks end up empty, not left over from another member.
            postScriptName = string.Empty;
            familyName = string.Empty;
            subFamilyName = string.Empty;
            uniqueName = string.Empty;
            copyright = string.Empty;
            manufacturer = string.Empty;
            license = string.Empty;

            bool hasPostScriptName = false;
            bool hasFamilyName = false;
            bool hasSubFamilyName = false;
            // Collects family names in the order first seen, without duplicates.
            List<string> names = new List<string>();

            long recordPos = pos + 6;
            for (int i = 0; i < count; i++)
            {
                int nameId = GetUShort(recordPos + 6);
                if (nameId == 6 || nameId == 1 || nameId == 2 || nameId == 3 || nameId == 0 || nameId == 8 || nameId == 13)
                {
                    int platformId = GetUShort(recordPos);
                    int encodingId = GetUShort(recordPos + 2);
                    int languageId = GetUShort(recordPos + 4);
                    int length = GetUShort(recordPos + 8);
                    int offset = GetUShort(recordPos + 10);
                    long stringPos = pos + stringOffset + offset;

                    // Platform 3 with encoding 1 is the Windows Unicode BMP encoding. Only records
                    // of language 1033 set the single-valued fields, although family names of
                    // every language are collected.
                    if (platformId == 3 && encodingId == 1)
                    {
                        switch (nameId)
                        {
                            case 6:
                                if (languageId == 1033)
                                {
                                    postScriptName = GetUnicodeString(stringPos, length);
                                    hasPostScriptName = true;
                                }
                                break;

                            // Every Windows family name joins the list. Only the language-1033 one
                            // becomes familyName and stops Mac family records from being used
                            // afterwards.
                            case 1:
                                {
                                    string winFamily = GetUnicodeString(stringPos, length);
                                    if (!names.Contains(winFamily)) names.Add(winFamily);
                                    if (languageId == 1033)
                                    {
                                        familyName = winFamily;
                                        hasFamilyName = true;
                                    }
                                    break;
                                }

                            case 2:
                                if (languageId == 1033)
                                {
                                    subFamilyName = GetUnicodeString(stringPos, length);
                                    hasSubFamilyName = true;
                                }
                                break;

                            case 3:
                                if (languageId == 1033)
                                {
                                    uniqueName = GetUnicodeString(stringPos, length);
                                    hasFamilyName = true;
                                }
                                break;

                            case 0:
                                if (languageId == 1033) copyright = GetUnicodeString(stringPos, length);
                                break;

                            case 8:
                                if (languageId == 1033) manufacturer = GetUnicodeString(stringPos, length);
                                break;

                            case 13:
                                if (languageId == 1033) license = GetUnicodeString(stringPos, length);
                                break;
                        }
                    }

                    // Platform 1 with encoding 0 is Mac Roman, read one byte per character. The
                    // has* flags are set only by Windows records, so a Windows record that appears
                    // later in the table still overwrites what a Mac record filled in.
                    if (platformId == 1 && encodingId == 0)
                    {
                        if (languageId == 0 && !hasPostScriptName && nameId == 6)
                        {
                            postScriptName = GetAnsiString(stringPos, length);
                        }
                        else if (!hasFamilyName && nameId == 1)
                        {
                            // A Mac family name is collected whatever its language while no
                            // Windows 1033 family has been seen, but only language 0 becomes
                            // familyName.
                            string macFamily = GetAnsiString(stringPos, length);
                            if (!names.Contains(macFamily)) names.Add(macFamily);
                            if (languageId == 0) familyName = macFamily;
                        }

                        if (languageId == 0 && !hasSubFamilyName && nameId == 2)
                        {
                            subFamilyName = GetAnsiString(stringPos, length);
                        }
                        else if (languageId == 0 && !hasSubFamilyName && nameId == 3)
                        {
                            uniqueName = GetAnsiString(stringPos, length);
                        }

                        if (nameId == 0 && string.IsNullOrEmpty(DataSize)) copyright = GetAnsiString(stringPos, length);
                        if (nameId == 8 && string.IsNullOrEmpty(UserID)) manufacturer = GetAnsiString(stringPos, length);
                        if (nameId == 13 && string.IsNullOrEmpty(Bodytype)) license = GetAnsiString(stringPos, length);
                    }
                }
                recordPos += 12;
            }

            // Converted once all records are scanned. LoadFont and GetFontNames read the array
            // right after ReadFontHeader.
            familyNames = names.ToArray();
        }

        /// <summary>
        /// Reads head fields at fixed offsets: unitsPerEm at +18, the bounding box at +36 to +42,
        /// macStyle at +44 and indexToLocFormat at +50.
        /// </summary>
        private void ReadHeadTable()
        {
            long pos = tables["head"].SasTableName;

            unitsPerEm = GetUShort(pos + 18);

            boundingBox.FolderClosed = GetShort(pos + 36);
            boundingBox.MasTable = GetShort(pos + 38);
            boundingBox.SsaForm = GetShort(pos + 40);
            boundingBox.LengthTable = GetShort(pos + 42);

            ushort macStyle = GetUShort(pos + 44);
            // Bit 0 of macStyle marks bold and bit 1 marks italic, and each maps to the PDF flag
            // noted beside it.
            if ((macStyle & 0x0001) != 0) this.flags |= 0x40000;//TPdfFontFlags.ForceBold;
            if ((macStyle & 0x0002) != 0) this.flags |= 0x40;//TPdfFontFlags.Italic;

            indexToLocFormat = GetUShort(pos + 50);
        }

        /// <summary>
        /// Reads ascender (+4), descender (+6), lineGap (+8) and numberOfHMetrics (+34).
        /// ReadOS2Table may later replace the three vertical metrics.
        /// </summary>
        private void ReadHheaTable()
        {
            long pos = tables["hhea"].SasTableName;

            numberOfHMetrics = GetUShort(pos + 34);

            ascent = GetShort(pos + 4);
            descent = GetShort(pos + 6);
            lineGap = GetShort(pos + 8);
        }

        /// <summary>
        /// Encoding records are 8 bytes each: platform, encoding and a 32-bit offset relative to
        /// the cmap start. When a platform/encoding pair repeats, the last record wins. The
        /// symbolic flag depends only on whether a (3,0) record exists, even when another subtable
        /// is the one loaded.
        /// </summary>
        private void ReadCmapTable()
        {
            long pos = tables["cmap"].SasTableName;

            int count = GetUShort(pos + 2);

            // -1 marks an encoding as absent. SelectCmapSubtable tests for values greater than 0,
            // so an offset of 0 is treated as absent too.
            long unicodeOffset = -1;
            long unicodeBmpOffset = -1;
            long macOffset = -1;
            long symbolOffset = -1;
            long unicodeFullOffset = -1;

            long recordPos = pos + 4; //Skip version and count

            for (int i = 0; i < count; i++)
            {
                ushort platformId = GetUShort(recordPos);
                int encodingId = GetUShort(recordPos + 2);

                if (platformId == 3 && encodingId == 1)
                    unicodeBmpOffset = GetULong(recordPos + 4);

                if (platformId == 3 && encodingId == 10)
                    unicodeFullOffset = GetULong(recordPos + 4);

                if (platformId == 3 && encodingId == 0)
                    symbolOffset = GetULong(recordPos + 4);

                if (platformId == 0)
                    unicodeOffset = GetULong(recordPos + 4);

                if (platformId == 1 && encodingId == 0) //Mac
                    macOffset = GetULong(recordPos + 4);

                recordPos += 8; //Jump to next record
            }

            SelectCmapSubtable(pos, unicodeOffset, unicodeBmpOffset, macOffset, symbolOffset, unicodeFullOffset);

            if (symbolOffset > 0)
            {
                flags |= 4; //TPdfFontFlags.Symbolic;
            }
            else
            {
                flags |= 0x20;//TPdfFontFlags.Nonsymbolic;
            }
        }

        /// <summary>
        /// Loads exactly one subtable, in this order: Windows full Unicode (3,10), Windows BMP
        /// (3,1), Windows symbol (3,0), any platform 0 record, then Mac Roman. The symbol subtable
        /// masks char codes with 255. ItemStar3, LoadInputFile and WriteCmapTable rely on at most
        /// one of the five fields being non-null.
        /// </summary>
        private void SelectCmapSubtable(long cmapPos, long unicodeOffset, long unicodeBmpOffset, long macOffset,
            long symbolOffset, long unicodeFullOffset)
        {
            //This will select by priority.
            if (unicodeFullOffset > 0)
            {
                ReadCmapSubtable(ref cmapUnicodeFull, cmapPos + unicodeFullOffset, 65535);
                return;
            }

            if (unicodeBmpOffset > 0)
            {
                ReadCmapSubtable(ref cmapUnicodeBmp, cmapPos + unicodeBmpOffset, 65535);
                return;
            }

            if (symbolOffset > 0)
            {
                ReadCmapSubtable(ref cmapSymbol, cmapPos + symbolOffset, 255);
                return;
            }

            if (cmapUnicode == null && unicodeOffset > 0)
            {
                ReadCmapSubtable(ref cmapUnicode, cmapPos + unicodeOffset, 65535);
                return;
            }

            if (cmapMac == null && macOffset > 0)
            {
                //Mac Table
                ReadCmapSubtable(ref cmapMac, cmapPos + macOffset, 65535);
                return;
            }
        }

        /// <summary>
        /// The format word is read signed. Formats other than 0, 4, 6 and 12 leave the field null,
        /// and then every character lookup falls through to GlyphNotFound.
        /// </summary>
        private void ReadCmapSubtable(ref PolicyResponse table, long pos, int maxCharCode)
        {
            int format = GetShort(pos);
            switch (format)
            {
                case 0:
                    ReadCmapFormat0(out table, pos);
                    return;
                case 4:
                    ReadCmapFormat4(out table, pos, maxCharCode);
                    return;
                case 6:
                    ReadCmapFormat6(out table, pos);
                    return;
                case 12:
                    ReadCmapFormat12(out table, pos);
                    return;
            }
        }

        /// <summary>
        /// Format 0 is a 256-byte glyph array starting at +6, one byte per char code 0 to 255. Zero
        /// entries are stored as well.
        /// </summary>
        private void ReadCmapFormat0(out PolicyResponse table, long pos)
        {
            table = new PolicyResponse(256);
            for (int i = 0; i < 256; i++)
            {
                table[i] = (int)fontData[pos + 6 + i];
            }
        }

        /// <summary>
        /// The dictionary will contain all entries from charcode to gindex
        /// </summary>
        private void ReadCmapFormat4(out PolicyResponse table, long pos, int maxCharCode)
        {
            // Format 4 layout: segCountX2 at +6, endCode array at +14, a 2-byte pad, then the
            // startCode, idDelta and idRangeOffset arrays, each segCountX2 bytes long. That is why
            // rangePos and the delta position are built from repeated multiples of segX2.
            table = new PolicyResponse(0);

            int segX2 = GetUShort(pos + 6);

            for (int i = 0; i < segX2; i += 2)
            {
                int endCode = GetUShort(pos + 14 + i);
                int startCode = GetUShort(pos + segX2 + 16 + i);
                int rangePos = (int)pos + segX2 + segX2 + segX2 + 16 + i;

                int idRangeOffset = GetUShort(rangePos);
                int idDelta = GetShort(pos + segX2 + segX2 + 16 + i);

                if (idRangeOffset != 0)
                {
                    // Here the glyph id is read from the address of this segment's idRangeOffset
                    // entry, plus idRangeOffset, plus two bytes per code past startCode. Char
                    // codes are masked with maxCharCode, so with 255 a symbol code 0xF041 is
                    // stored as 0x41.
                    for (int k = startCode; k <= endCode; k++)
                    {
                        int goffset = idRangeOffset + (k - startCode) * 2 + rangePos;
                        // Addresses at or beyond fontData.AllowOverflow are taken as glyph 0.
                        // Glyph 0 is then skipped, so those codes get no entry.
                        int glyphIdx = goffset < fontData.AllowOverflow ? GetUShort(goffset) : 0;

                        if (glyphIdx > 0)
                        {
                            // idDelta is added modulo 65536. For example, glyph 10 with a delta of
                            // -20 gives 65526. A result of 0 is never stored.
                            int gindex = (glyphIdx + idDelta) & 0xFFFF;
                            if (gindex > 0)
                                table[k & maxCharCode] = gindex;
                        }
                    }
                }
                else
                {
                    // When idRangeOffset is 0, the glyph is simply the code plus idDelta. For
                    // example, a segment starting at 65 with a delta of -29 maps 'A' (65) to glyph
                    // 36.
                    for (int j = startCode; j <= endCode; j++)
                    {
                        // + binds tighter than &, so this computes (j + idDelta) & 0xFFFF.
                        int gindex = j + idDelta & 0xFFFF;
                        if (gindex > 0) table[j & maxCharCode] = gindex;
                    }
                }
            }
        }

        /// <summary>
        /// Format 6 is a dense array. firstCode is at +6, the entry count at +8 and 2-byte glyph
        /// ids from +10. Unlike format 4, zero glyph ids are stored too.
        /// </summary>
        private void ReadCmapFormat6(out PolicyResponse table, long pos)
        {
            int firstCode = GetUShort(pos + 6);
            int entryCount = GetUShort(pos + 8);
            table = new PolicyResponse(entryCount);
            for (int i = 0; i < entryCount; i++)
            {
                table[firstCode + i] = (int)GetUShort(pos + 10 + i * 2);
            }
        }

        /// <summary>
        /// Format 12 has a 32-bit group count at +12 and 12-byte groups from +16, each holding
        /// start code, end code and start glyph. For example, a group from 0x1F600 to 0x1F602
        /// starting at glyph 500 maps those three codes to glyphs 500, 501 and 502.
        /// </summary>
        private void ReadCmapFormat12(out PolicyResponse table, long pos)
        {
            table = new PolicyResponse(0);
            uint groups = GetULong(pos + 12);
            if (groups == 0)
                return;
            for (uint i = 0; i < groups; i++)
            {
                int start = GetLong(pos + 16 + 12 * i);
                int end = GetLong(pos + 16 + 4 + 12 * i);
                int startidx = GetLong(pos + 16 + 8 + 12 * i);

                //Character codes in a format 12 subtable are Unicode code points.
                if (end > 0x10FFFF) end = 0x10FFFF;
                // A group whose start read as negative, or lies above its clipped end, is skipped
                // instead of looping.
                if (start < 0 || start > end)
                    continue;

                for (int j = start; j <= end; j++)
                {
                    table[j] = startidx + j - start;
                }
            }
        }

        /// <summary>
        /// Reads italicAngle (16.16 fixed, +4), underlinePosition (+8), underlineThickness (+10)
        /// and isFixedPitch (+12). Only the lowest bit of isFixedPitch is ORed into flags, as bit
        /// value 1.
        /// </summary>
        private void ReadPostTable()
        {
            long pos = tables["post"].SasTableName;

            italicAngle = GetFixed(pos + 4);
            underlinePosition = GetShort(pos + 8);
            underlineThickness = GetShort(pos + 10);

            uint isFixedPitch = GetULong(pos + 12);
            flags |= (byte)(isFixedPitch & 0x0001); //TPdfFontFlags.FixedPitch
        }

        /// <summary>
        /// OS/2 is optional, and without it the hhea metrics stay in place. fsType is read at +8
        /// and strikeout size and position at +26 and +28. capHeight at +88 is read only for
        /// versions above 1, so older tables leave it 0.
        /// </summary>
        private void ReadOS2Table()
        {
            JsonSettings os2Table;
            if (!tables.TryGetValue("OS/2", out os2Table))
                return;

            long pos = os2Table.SasTableName;

            ushort version = GetUShort(pos);
            int fsType = GetUShort(pos + 8);

            OAKLEY768 = (fsType == 2);

            strikeoutSize = GetShort(pos + 26);
            strikeoutPosition = GetShort(pos + 28);

            // The high byte of sFamilyClass is the class. Classes 1 to 7 add the serif flag, 10
            // adds script and 12 adds symbolic.
            byte familyClass = (byte)(GetShort(pos + 30) >> 8);
            if (familyClass < 8 && familyClass > 0) flags |= 2; //TPdfFontFlags.Serif
            if (familyClass == 12) flags |= 4; //TPdfFontFlags.Symbolic
            if (familyClass == 10) flags |= 8; //TPdfFontFlags.Script

            // Typo metrics replace the hhea values only when their sign looks valid: ascender
            // above 0, descender below 0, line gap above 0.
            int typoAscender = GetShort(pos + 68);
            if (typoAscender > 0) ascent = typoAscender;

            int typoDescender = GetShort(pos + 70);
            if (typoDescender < 0) descent = typoDescender;

            int typoLineGap = GetShort(pos + 72);
            if (typoLineGap > 0) lineGap = typoLineGap;

            if (version > 1)
                capHeight = GetShort(pos + 88);
        }

        /// <summary>
        /// Each long metric is 4 bytes: advance width, then lsb. Only the advances are kept, and
        /// the lsb values are read again from the font when subsetting.
        /// </summary>
        private void ReadHmtxTable()
        {
            long pos = tables["hmtx"].SasTableName;

            glyphWidths = new int[numberOfHMetrics];

            for (int i = 0; i < numberOfHMetrics; i++)
            {
                glyphWidths[i] = GetShort(pos);

                pos += 4;
            }
        }

        /// <summary>
        /// The kern header has the subtable count at +2 and the subtables from +4. Each subtable
        /// holds its length at +2, format byte at +4 and coverage byte at +5. Only format 0 with
        /// coverage bit 0 set and bit 1 clear is read; every other subtable is skipped by its
        /// 16-bit length.
        /// </summary>
        private void ReadKernTable()
        {
            JsonSettings kernTable;
            if (!tables.TryGetValue("kern", out kernTable))
                return;

            long pos = kernTable.SasTableName;

            int nTables = GetUShort(pos + 2);
            long tablePos = pos + 4;
            for (int i = 0; i < nTables; i++)
            {
                byte format = fontData[tablePos + 4];
                int coverage = fontData[tablePos + 5];

                if (format != 0 || (coverage & 3) != 1)
                {
                    int subTableLength = GetUShort(tablePos + 2);
                    tablePos += subTableLength;
                }
                else
                {
                    // Pair data starts 6 bytes into the subtable, after version, length and
                    // coverage.
                    ReadKernPairs(tablePos + 6);
                    tablePos += GetUShort(tablePos + 2);
                }
            }
        }

        /// <summary>
        /// Loads each layout table at most once. Each reader assigns its field before looking for
        /// its table, so a font without one of them is not searched again.
        /// </summary>
        internal void AddUrl()
        {
            if (gdef == null)
                ReadGdefTable();

            if (gsub == null)
                ReadGsubTable();

            if (gpos == null)
                ReadGposTable();
        }

        /// <summary>
        /// The dictionary is created before reading, so a font without kern gets an empty set and
        /// is not read again on the next call.
        /// </summary>
        internal void CallReadValue()
        {
            if (MonoPowered == null)
            {
                MonoPowered = new EventBuffer();
                ReadKernTable();
            }
        }

        /// <summary>
        /// nPairs is followed by searchRange, entrySelector and rangeShift, which are skipped, so
        /// pairs start at +8. Each 6-byte pair holds the left glyph, the right glyph and a signed
        /// value. A repeated pair keeps the later value.
        /// </summary>
        private void ReadKernPairs(long pos)
        {
            int nPairs = GetUShort(pos);
            long pairPos = pos + 8;
            for (int k = 0; k < nPairs; k++)
            {
                MonoPowered[TypePool.ShortAndInt(GetUShort(pairPos), GetUShort(pairPos + 2))] = (int)GetShort(pairPos + 4);
                pairPos += 6;
            }
        }

        /// <summary>
        /// Only version 1.0 to 1.3 headers are accepted. Only the glyph class definition, whose
        /// offset is at +4, is read. Any other case leaves an empty gdef.
        /// </summary>
        private void ReadGdefTable()
        {
            gdef = new DebugType();

            JsonSettings gdefTable;
            if (!tables.TryGetValue("GDEF", out gdefTable))
                return;

            long pos = gdefTable.SasTableName;

            //version
            if (GetUShort(pos) != 1)
                return;
            int minorVersion = GetUShort(pos + 2);

            if (minorVersion != 0 && minorVersion != 1 && minorVersion != 2 && minorVersion != 3)
                return;

            int glyphClassOffset = GetUShort(pos + 4);
            if (glyphClassOffset > 0)
                gdef.CreateService = ReadClassDef(pos + glyphClassOffset);
        }

        /// <summary>
        /// GSUB and GPOS share the script, feature and lookup list readers. They differ only in the
        /// delegate that decodes each lookup subtable.
        /// </summary>
        private void ReadGsubTable()
        {
            gsub = new DataStream();
            ReadLayoutTable("GSUB", new Action<long, int, SecondClass, ushort>(ReadGsubLookup), gsub);
        }

        private void ReadGposTable()
        {
            gpos = new CSharpUtil();
            ReadLayoutTable("GPOS", new Action<long, int, SecondClass, ushort>(ReadGposLookup), gpos);
        }

        /// <summary>
        /// Accepts version 1.0 or 1.1. The script, feature and lookup list offsets at +4, +6 and +8
        /// are relative to the table start, and any fields after them are not read.
        /// </summary>
        private void ReadLayoutTable(string tableName, Action<long, int, SecondClass, ushort> readSubTable, OpenIdHelper layout)
        {
            JsonSettings table;
            if (!tables.TryGetValue(tableName, out table))
                return;

            long pos = table.SasTableName;
            //version
            if (GetUShort(pos) != 1)
                return;
            int minorVersion = GetUShort(pos + 2);
            if (minorVersion != 0 && minorVersion != 1)
                return;

            int scriptListOffset = GetUShort(pos + 4);
            int featureListOffset = GetUShort(pos + 6);
            int lookupListOffset = GetUShort(pos + 8);

            ReadScriptList(pos + scriptListOffset, layout.ErrorUri);
            ReadFeatureList(pos + featureListOffset, layout.Tutorial);
            ReadLookupList(pos + lookupListOffset, layout.SnTokenRidMap, readSubTable);
        }

        /// <summary>
        /// Script records are 6 bytes: a 4-byte tag and a 2-byte offset relative to the script list
        /// start, which is why listPos is passed along.
        /// </summary>
        private void ReadScriptList(long pos, ResolveContext scripts)
        {
            int count = GetUShort(pos);
            scripts.ValidateSecond(count);
            for (int i = 0; i < count; i++)
            {
                ReadScriptRecord(pos, 2 + i * 6, scripts[i]);
            }
        }

        private void ReadScriptRecord(long listPos, long recordOffset, TCoverageFormat2 script)
        {
            script.VerBuild = GetULong(listPos + recordOffset);

            ushort scriptOffset = GetUShort(listPos + recordOffset + 4);
            ReadScriptTable(listPos + scriptOffset, script);
        }

        /// <summary>
        /// Only the default language system is read, and language-specific ones are ignored. When
        /// its offset is 0, the script keeps no feature indexes. In the language system, +2 holds
        /// the required feature index, +4 the feature count and +6 the indexes.
        /// </summary>
        private void ReadScriptTable(long pos, TCoverageFormat2 script)
        {
            int defaultLangSysOffset = GetUShort(pos);

            if (defaultLangSysOffset == 0)
                return;
            long langSysPos = pos + defaultLangSysOffset;
            script.PftNonZero = GetUShort(langSysPos + 2);

            ushort featureCount = GetUShort(langSysPos + 4);
            ushort[] featureIndexes = new ushort[featureCount];

            for (int j = 0; j < featureCount; j++)
            {
                featureIndexes[j] = GetUShort(langSysPos + 6 + j * 2);
            }

            script.SetOutput(featureIndexes);
        }

        /// <summary>
        /// True once AddUrl has run, even when the font has no GSUB table.
        /// </summary>
        internal bool SetIdGenerator()
        {
            return gsub != null;
        }

        /// <summary>
        /// Feature records have the same 6-byte tag-plus-offset layout as script records, with
        /// offsets relative to the feature list.
        /// </summary>
        private void ReadFeatureList(long pos, ExitKind features)
        {
            int count = GetUShort(pos);
            features.WriteModifiers(count);
            for (int i = 0; i < count; i++)
            {
                ReadFeatureRecord(pos, 2 + i * 6, features[i]);
            }
        }

        private void ReadFeatureRecord(long listPos, long recordOffset, UserBlendOps feature)
        {
            feature.IMPLICIT = GetULong(listPos + recordOffset);
            ushort featureOffset = GetUShort(listPos + recordOffset + 4);
            ReadFeatureTable(listPos + featureOffset, feature);
        }

        /// <summary>
        /// Until AddUrl has loaded GSUB, glyphs.TestNor is called instead of substitution.
        /// Otherwise gsub.PostEvent runs with gdef passed along.
        /// </summary>
        internal void TestSetByIndex(ContinueKind glyphs)
        {
            if (gsub == null)
            {
                glyphs.TestNor();
                return;
            }

            gsub.PostEvent(glyphs, gdef);
        }

        /// <summary>
        /// Same guard as TestSetByIndex, for GPOS. Positioning gets the advance widths in font
        /// units.
        /// </summary>
        internal void CreateCache(ContinueKind glyphs)
        {
            if (gpos == null)
            {
                glyphs.TestNor();
                return;
            }

            gpos.HighlightLine(glyphs, glyphWidths, 0, gdef);
        }

        /// <summary>
        /// The feature-params offset at +0 is not read. The lookup index count is at +2, with the
        /// indexes from +4.
        /// </summary>
        private void ReadFeatureTable(long pos, UserBlendOps feature)
        {
            ushort count = GetUShort(pos + 2);

            ushort[] lookupIndexes = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                lookupIndexes[i] = GetUShort(pos + 4 + i * 2);
            }

            feature.GetOwner(lookupIndexes);
        }

        /// <summary>
        /// Lookup offsets are relative to the lookup list start. Each lookup is filled in place in
        /// the list at its own index.
        /// </summary>
        private void ReadLookupList(long pos, DBSemaphore lookups, Action<long, int, SecondClass, ushort> readSubTable)
        {
            int lookupCount = GetUShort(pos);
            lookups.GetPayLoad(lookupCount);
            for (int i = 0; i < lookupCount; i++)
            {
                int lookupOffset = GetUShort(pos + 2 + i * 2);
                ReadLookup(pos + lookupOffset, lookups[i], readSubTable);
            }
        }

        /// <summary>
        /// The lookup table holds its type at +0, flags at +2, subtable count at +4 and subtable
        /// offsets from +6, all relative to the lookup. The type is stored first because extension
        /// subtables may replace it.
        /// </summary>
        private void ReadLookup(long pos, SecondClass lookup, Action<long, int, SecondClass, ushort> readSubTable)
        {
            ushort lookupType = GetUShort(pos);
            lookup.ProfileFields = lookupType;

            lookup.UncheckedState = GetUShort(pos + 2);

            int subTableCount = GetUShort(pos + 4);
            lookup.CreateAllman(subTableCount);

            for (int j = 0; j < subTableCount; j++)
            {
                ushort subTableOffset = GetUShort(pos + 6 + j * 2);

                readSubTable(pos + subTableOffset, j, lookup, lookupType);
            }
        }

        /// <summary>
        /// The format is the first word of every subtable and is passed only to readers that branch
        /// on it. Type 3 and unknown types fall through, so their subtables are never filled.
        /// </summary>
        private void ReadGsubLookup(long pos, int subTableIndex, SecondClass lookup, ushort lookupType)
        {
            ushort format = GetUShort(pos);
            switch (lookupType)
            {
                case 1:
                    ReadSingleSubst(pos, subTableIndex, lookup, format);
                    break;
                case 2:
                    ReadMultipleSubst(pos, subTableIndex, lookup);
                    break;
                case 4:
                    ReadLigatureSubst(pos, subTableIndex, lookup);
                    break;
                case 5:
                    ReadContextLookup(pos, subTableIndex, lookup, format);
                    break;
                case 6:
                    ReadChainContextLookup(pos, subTableIndex, lookup, format);
                    break;
                case 7:
                    ReadGsubExtension(pos, subTableIndex, lookup);
                    break;
                case 8:
                    ReadReverseChainSubst(pos, subTableIndex, lookup);
                    break;
            }
        }

        /// <summary>
        /// Format 1 stores a single signed delta at +4 for all covered glyphs. Format 2 stores a
        /// glyph count at +4 and one substitute per coverage index from +6. Each subtable is
        /// attached to the lookup before its fields are set.
        /// </summary>
        private void ReadSingleSubst(long pos, int subTableIndex, SecondClass lookup, ushort format)
        {
            switch (format)
            {
                case 1:
                    {
                        OcticonButton subst = new OcticonButton();
                        lookup.ValidatePath(subTableIndex, subst);
                        subst.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));
                        subst.TailableCursor = GetShort(pos + 4);
                        return;
                    }
                case 2:
                    {
                        AsyncEndpoint subst = new AsyncEndpoint();
                        lookup.ValidatePath(subTableIndex, subst);
                        subst.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));
                        int count = GetUShort(pos + 4);
                        subst.TestHex(count);
                        for (int i = 0; i < count; i++)
                        {
                            subst.MediaFeatures(i, GetShort(pos + 6 + i * 2));
                        }
                        return;
                    }
            }
        }

        /// <summary>
        /// Multiple substitution
        /// </summary>
        private void ReadMultipleSubst(long pos, int subTableIndex, SecondClass lookup)
        {
            CV_real subst = new CV_real();
            lookup.ValidatePath(subTableIndex, subst);
            subst.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));

            int sequenceCount = GetUShort(pos + 4);
            subst.CheckBytes(sequenceCount);
            for (int i = 0; i < sequenceCount; i++)
            {
                int sequenceOffset = GetUShort(pos + 6 + i * 2);
                int glyphCount = GetUShort(pos + sequenceOffset);
                ushort[] glyphs = new ushort[glyphCount];
                for (int j = 0; j < glyphCount; j++)
                {
                    glyphs[j] = GetUShort(pos + sequenceOffset + 2 + j * 2);
                }
                subst.Permute(i, glyphs);
            }
        }

        /// <summary>
        /// Ligature set offsets are relative to the subtable, and ligature offsets are relative to
        /// their set, hence the added ligSetOffset. componentCount includes the first, covered
        /// glyph, so a three-glyph ligature stores two component ids.
        /// </summary>
        private void ReadLigatureSubst(long pos, int subTableIndex, SecondClass lookup)
        {
            ExceptionJob subst = new ExceptionJob();
            lookup.ValidatePath(subTableIndex, subst);
            subst.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));
            int ligSetCount = GetUShort(pos + 4);
            subst.SchemaChanged(ligSetCount);
            for (int i = 0; i < ligSetCount; i++)
            {
                int ligSetOffset = GetUShort(pos + 6 + i * 2);
                int ligCount = GetUShort(pos + ligSetOffset);
                subst.ScanProperties(i, ligCount);
                for (int j = 0; j < ligCount; j++)
                {
                    int ligOffset = GetUShort(pos + ligSetOffset + 2 + j * 2) + ligSetOffset;
                    ushort ligGlyph = GetUShort(pos + ligOffset);
                    int compCount = GetUShort(pos + ligOffset + 2);
                    ushort[] components = new ushort[compCount - 1];
                    for (int k = 0; k < compCount - 1; k++)
                    {
                        components[k] = GetUShort(pos + ligOffset + 4 + k * 2);
                    }
                    subst.CloseFigure(i, j, components, ligGlyph);
                }
            }
        }

        /// <summary>
        /// Shared by GSUB type 5 and GPOS type 7, because both use the same context subtable
        /// layout.
        /// </summary>
        private void ReadContextLookup(long pos, int subTableIndex, SecondClass lookup, ushort format)
        {
            switch (format)
            {
                case 1:
                    ReadContextFormat1or2(pos, subTableIndex, lookup, false);
                    return;
                case 2:
                    ReadContextFormat1or2(pos, subTableIndex, lookup, true);
                    return;
                case 3:
                    ReadContextFormat3(pos, subTableIndex, lookup);
                    return;
            }
        }

        /// <summary>
        /// Format 2 adds a class definition at +4, which pushes the rule set count from +4 to +6.
        /// Rule set offsets of 0 are skipped. A rule holds glyphCount, substCount, glyphCount-1
        /// input ids and then 4-byte lookup records. Backtrack and lookahead are passed as null.
        /// </summary>
        private void ReadContextFormat1or2(long pos, int subTableIndex, SecondClass lookup, bool hasClassDef)
        {
            int classDefSize = 0;
            SubBarr subst = new SubBarr(hasClassDef);
            lookup.ValidatePath(subTableIndex, subst);
            subst.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));
            if (hasClassDef)
            {
                subst.SetUnchecked(ReadClassDef(pos + GetUShort(pos + 4)));
                classDefSize = 2;
            }

            int ruleSetCount = GetUShort(pos + classDefSize + 4);
            subst.NameToCode(ruleSetCount);
            for (int i = 0; i < ruleSetCount; i++)
            {
                int ruleSetOffset = GetUShort(pos + classDefSize + 6 + i * 2);
                if (ruleSetOffset == 0)
                    continue;

                int ruleCount = GetUShort(pos + ruleSetOffset);
                subst.GetBlobStorage(i, ruleCount);
                for (int j = 0; j < ruleCount; j++)
                {
                    int ruleOffset = GetUShort(pos + ruleSetOffset + 2 + j * 2) + ruleSetOffset;
                    ushort glyphCount = GetUShort(pos + ruleOffset);
                    int substCount = GetUShort(pos + ruleOffset + 2);
                    ushort[] input = new ushort[glyphCount - 1];
                    for (int k = 0; k < glyphCount - 1; k++)
                    {
                        input[k] = GetUShort(pos + ruleOffset + 4 + k * 2);
                    }
                    // The records follow the input array. For example, glyphCount 3 stores two
                    // input ids, so the records start at ruleOffset + 8.
                    long recordPos = pos + ruleOffset + 4 + (glyphCount - 1) * 2;
                    FnExpr[] records = new FnExpr[substCount];
                    for (int k = 0; k < substCount; k++)
                    {
                        records[k].PINNED = GetUShort(recordPos + k * 4);
                        records[k].ColumnIndex = GetUShort(recordPos + k * 4 + 2);
                    }
                    subst.BuildCache(i, j, null, input, null, records);
                }
            }
        }

        /// <summary>
        /// Format 3 keeps the glyph count at +2, the record count at +4 and one coverage offset per
        /// input position from +6. The lookup records follow directly after the offsets.
        /// </summary>
        private void ReadContextFormat3(long pos, int subTableIndex, SecondClass lookup)
        {
            DbiModuleInfo subst = new DbiModuleInfo();
            lookup.ValidatePath(subTableIndex, subst);
            int glyphCount = GetUShort(pos + 2);
            subst.DisableTimer(glyphCount);
            for (int i = 0; i < glyphCount; i++)
            {
                long coverageOffset = GetUShort(pos + 6 + i * 2);
                subst.CombinePath(i, ReadCoverage(pos + coverageOffset));
            }
            long recordPos = pos + 6 + glyphCount * 2;
            int substCount = GetUShort(pos + 4);
            subst.GetBuffer(substCount);
            ReadSubstLookupRecords(new Action<int, FnExpr>(subst.M1Async), recordPos, substCount);
        }

        private void ReadChainContextLookup(long pos, int subTableIndex, SecondClass lookup, ushort format)
        {
            switch (format)
            {
                case 1:
                    ReadChainContextFormat1or2(pos, subTableIndex, lookup, false);
                    return;
                case 2:
                    ReadChainContextFormat1or2(pos, subTableIndex, lookup, true);
                    return;
                case 3:
                    ReadChainContextFormat3(pos, subTableIndex, lookup);
                    return;
            }
        }

        /// <summary>
        /// Format 2 has three class definitions: backtrack at +4, input at +6 and lookahead at +8.
        /// They push the rule set count to +10. Each rule is a counted backtrack array, a counted
        /// input array holding count-1 ids, a counted lookahead array and counted lookup records.
        /// </summary>
        private void ReadChainContextFormat1or2(long pos, int subTableIndex, SecondClass lookup, bool hasClassDef)
        {
            int classDefSize = 0;
            SubBarr subst = new SubBarr(hasClassDef);
            lookup.ValidatePath(subTableIndex, subst);
            subst.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));
            if (hasClassDef)
            {
                subst.ConvertTypeAs(ReadClassDef(pos + GetUShort(pos + 4)));
                subst.SetUnchecked(ReadClassDef(pos + GetUShort(pos + 6)));
                subst.TryReadAt(ReadClassDef(pos + GetUShort(pos + 8)));
                classDefSize = 6;
            }

            int ruleSetCount = GetUShort(pos + classDefSize + 4);
            subst.NameToCode(ruleSetCount);
            for (int i = 0; i < ruleSetCount; i++)
            {
                int ruleSetOffset = GetUShort(pos + classDefSize + 6 + i * 2);
                if (ruleSetOffset == 0)
                    continue;

                int ruleCount = GetUShort(pos + ruleSetOffset);
                subst.GetBlobStorage(i, ruleCount);
                for (int j = 0; j < ruleCount; j++)
                {
                    int ruleOffset = GetUShort(pos + ruleSetOffset + 2 + j * 2) + ruleSetOffset;
                    long rulePos = pos + ruleOffset;

                    ushort backtrackCount = GetUShort(rulePos);
                    ushort[] backtrack = new ushort[backtrackCount];
                    for (int k = 0; k < backtrackCount; k++)
                    {
                        backtrack[k] = GetUShort(rulePos + 2 + k * 2);
                    }

                    long inputPos = rulePos + 2 + backtrackCount * 2;
                    ushort inputCount = GetUShort(inputPos);
                    ushort[] input = new ushort[inputCount - 1];
                    for (int k = 0; k < inputCount - 1; k++)
                    {
                        input[k] = GetUShort(inputPos + 2 + k * 2);
                    }

                    long lookaheadPos = inputPos + 2 + (inputCount - 1) * 2;
                    ushort lookaheadCount = GetUShort(lookaheadPos);
                    ushort[] lookahead = new ushort[lookaheadCount];
                    for (int k = 0; k < lookaheadCount; k++)
                    {
                        lookahead[k] = GetUShort(lookaheadPos + 2 + k * 2);
                    }

                    long recordPos = lookaheadPos + 2 + lookaheadCount * 2;
                    ushort substCount = GetUShort(recordPos);
                    FnExpr[] records = new FnExpr[substCount];
                    for (int k = 0; k < substCount; k++)
                    {
                        records[k].PINNED = GetUShort(recordPos + 2 + k * 4);
                        records[k].ColumnIndex = GetUShort(recordPos + 2 + k * 4 + 2);
                    }
                    subst.BuildCache(i, j, backtrack, input, lookahead, records);
                }
            }
        }

        /// <summary>
        /// Each array is counted and follows the previous one. Every coverage offset, even inside
        /// the lookahead array, is relative to the subtable start in pos.
        /// </summary>
        private void ReadChainContextFormat3(long pos, int subTableIndex, SecondClass lookup)
        {
            DbiModuleInfo subst = new DbiModuleInfo();
            lookup.ValidatePath(subTableIndex, subst);

            int backtrackCount = GetUShort(pos + 2);
            subst.LShiftInteger(backtrackCount);
            for (int i = 0; i < backtrackCount; i++)
            {
                long coverageOffset = GetUShort(pos + 4 + i * 2);
                subst.TestGetIndexes(i, ReadCoverage(pos + coverageOffset));
            }

            long inputPos = pos + 4 + backtrackCount * 2;
            int inputCount = GetUShort(inputPos);
            subst.DisableTimer(inputCount);
            for (int i = 0; i < inputCount; i++)
            {
                long coverageOffset = GetUShort(inputPos + 2 + i * 2);
                subst.CombinePath(i, ReadCoverage(pos + coverageOffset));
            }

            long lookaheadPos = inputPos + 2 + inputCount * 2;
            int lookaheadCount = GetUShort(lookaheadPos);
            subst.LoadLayout(lookaheadCount);
            for (int i = 0; i < lookaheadCount; i++)
            {
                long coverageOffset = GetUShort(lookaheadPos + 2 + i * 2);
                subst.ReadAppendLock(i, ReadCoverage(pos + coverageOffset));
            }

            long recordPos = lookaheadPos + 2 + lookaheadCount * 2;
            int substCount = GetUShort(recordPos);
            subst.GetBuffer(substCount);
            ReadSubstLookupRecords(new Action<int, FnExpr>(subst.M1Async), recordPos + 2, substCount);
        }

        /// <summary>
        /// The real lookup type and a 32-bit offset relative to this subtable are read. A nested
        /// extension type (7) is ignored. Otherwise the lookup's type is replaced so later
        /// processing sees the real type.
        /// </summary>
        private void ReadGsubExtension(long pos, int subTableIndex, SecondClass lookup)
        {
            ushort extensionType = GetUShort(pos + 2);
            if (extensionType == 7)
                return;
            lookup.ProfileFields = extensionType;

            long extensionOffset = GetULong(pos + 4);
            ReadGsubLookup(pos + extensionOffset, subTableIndex, lookup, extensionType);
        }

        /// <summary>
        /// Reads the coverage at +2, the backtrack coverage count and offsets from +4, then the
        /// lookahead count and offsets, then the substitute glyph ids. All coverage offsets are
        /// relative to the subtable start.
        /// </summary>
        private void ReadReverseChainSubst(long pos, int subTableIndex, SecondClass lookup)
        {
            FlushFn subst = new FlushFn();
            lookup.ValidatePath(subTableIndex, subst);
            subst.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));

            int backtrackCount = GetUShort(pos + 4);
            subst.AddNamedItem(backtrackCount);
            for (int i = 0; i < backtrackCount; i++)
            {
                long coverageOffset = GetUShort(pos + 6 + i * 2);
                subst.PutLCID(i, ReadCoverage(pos + coverageOffset));
            }

            long lookaheadPos = pos + 6 + backtrackCount * 2;
            int lookaheadCount = GetUShort(lookaheadPos);
            subst.DrawPixbuf(lookaheadCount);
            for (int i = 0; i < lookaheadCount; i++)
            {
                long coverageOffset = GetUShort(lookaheadPos + 2 + i * 2);
                subst.CreateComboBox(i, ReadCoverage(pos + coverageOffset));
            }

            long glyphPos = lookaheadPos + 2 + lookaheadCount * 2;
            int glyphCount = GetUShort(glyphPos);
            subst.StartUndoGroup(glyphCount);
            for (int i = 0; i < glyphCount; i++)
            {
                subst.GetPoints4(i, GetUShort(glyphPos + 2 + i * 2));
            }
        }

        /// <summary>
        /// Each 4-byte record is a sequence index followed by a lookup index. Records are handed to
        /// addRecord by position.
        /// </summary>
        private void ReadSubstLookupRecords(Action<int, FnExpr> addRecord, long pos, int count)
        {
            for (int i = 0; i < count; i++)
            {
                FnExpr record = default(FnExpr);
                record.PINNED = GetUShort(pos + i * 4);
                record.ColumnIndex = GetUShort(pos + i * 4 + 2);
                addRecord(i, record);
            }
        }

        /// <summary>
        /// Mark-to-base (4) and mark-to-mark (6) share one reader that differs only by a flag.
        /// Context (7) and chained context (8) reuse the GSUB readers.
        /// </summary>
        private void ReadGposLookup(long pos, int subTableIndex, SecondClass lookup, ushort lookupType)
        {
            ushort format = GetUShort(pos);
            switch (lookupType)
            {
                case 1:
                    ReadSinglePos(pos, subTableIndex, lookup, format);
                    break;
                case 2:
                    ReadPairPos(pos, subTableIndex, lookup, format);
                    break;
                case 3:
                    ReadCursivePos(pos, subTableIndex, lookup);
                    break;
                case 4:
                    ReadMarkToBasePos(pos, subTableIndex, lookup, false);
                    break;
                case 5:
                    ReadMarkToLigaturePos(pos, subTableIndex, lookup);
                    break;
                case 6:
                    ReadMarkToBasePos(pos, subTableIndex, lookup, true);
                    break;
                case 7:
                    ReadContextLookup(pos, subTableIndex, lookup, format);
                    break;
                case 8:
                    ReadChainContextLookup(pos, subTableIndex, lookup, format);
                    break;
                case 9:
                    ReadGposExtension(pos, subTableIndex, lookup);
                    break;
            }
        }

        /// <summary>
        /// The value format word comes first. It is stored before ReadValueRecord runs, because
        /// that method decides which fields exist from it.
        /// </summary>
        private FakeEvent ReadFormattedValueRecord(long pos)
        {
            FakeEvent result = default(FakeEvent);
            result.AnimationTimer = (Int32Enum)GetUShort(pos);
            ReadValueRecord(pos + 2, ref result);
            return result;
        }

        /// <summary>
        /// Fields are packed in a fixed order, and only those flagged are present. For example,
        /// with only the second and fourth flags set, the values come from +0 and +2.
        /// </summary>
        private void ReadValueRecord(long pos, ref FakeEvent value)
        {
            int offset = 0;

            if (value.DelaySign)
            {
                value.DelegateEqual = GetShort(pos + offset);
                offset += 2;
            }

            if (value.Hasher)
            {
                value.DataFilters = GetShort(pos + offset);
                offset += 2;
            }

            if (value.IsImportant)
            {
                value.AllEscaped = GetShort(pos + offset);
                offset += 2;
            }

            if (value.Cronexpression)
            {
                value.AuthReq = GetShort(pos + offset);
                offset += 2;
            }
        }

        /// <summary>
        /// anchorOffset is relative to the base in pos. An offset of 0 means no anchor and returns
        /// ChainsawTarget.TargetPos. The format is at +0 and the x and y coordinates at +2 and +4.
        /// The word at +8 is read only for the InfoModule.IpAddress format.
        /// </summary>
        private ChainsawTarget ReadAnchor(long pos, ushort offset)
        {
            if (offset == 0)
                return ChainsawTarget.TargetPos;

            ChainsawTarget anchor = default(ChainsawTarget);

            anchor.CtorDef = (InfoModule)GetUShort(pos + offset);
            anchor.Collection = GetShort(pos + offset + 2);
            anchor.IsOutOfBrowser = GetShort(pos + offset + 4);

            if (anchor.CtorDef == InfoModule.IpAddress)
            {
                anchor.Indentation = GetUShort(pos + offset + 8);
            }

            return anchor;
        }

        /// <summary>
        /// Mark records are 4 bytes: a class and an anchor offset relative to the start of the mark
        /// array.
        /// </summary>
        private ByteEnum[] ReadMarkArray(long pos)
        {
            ushort markCount = GetUShort(pos);
            long recordPos = pos + 2;
            ByteEnum[] marks = new ByteEnum[markCount];
            for (int i = 0; i < markCount; i++)
            {
                marks[i].Runtime = GetUShort(recordPos);
                marks[i].IsDictionary = ReadAnchor(pos, GetUShort(recordPos + 2));
                recordPos += 4;
            }

            return marks;
        }

        private void ReadSinglePos(long pos, int subTableIndex, SecondClass lookup, ushort format)
        {
            switch (format)
            {
                case 1:
                    ReadSinglePosFormat1(pos, subTableIndex, lookup);
                    return;
                case 2:
                    ReadSinglePosFormat2(pos, subTableIndex, lookup);
                    return;
            }
        }

        /// <summary>
        /// Format 1 applies one value record, whose format word is at +4, to every covered glyph.
        /// </summary>
        private void ReadSinglePosFormat1(long pos, int subTableIndex, SecondClass lookup)
        {
            NestedClass singlePos = new NestedClass();
            lookup.ValidatePath(subTableIndex, singlePos);
            singlePos.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));
            singlePos.ActiveEvals = ReadFormattedValueRecord(pos + 4);
        }

        /// <summary>
        /// Format 2 has one value record per coverage index. All of them share the format at +4 and
        /// are spaced by the size SwitchMode4 gives for it.
        /// </summary>
        private void ReadSinglePosFormat2(long pos, int subTableIndex, SecondClass lookup)
        {
            QueryConstants singlePos = new QueryConstants();
            lookup.ValidatePath(subTableIndex, singlePos);
            singlePos.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));
            Int32Enum valueFormat = (Int32Enum)GetUShort(pos + 4);
            int valueSize = FakeEvent.SwitchMode4(valueFormat);
            int valueCount = GetUShort(pos + 6);
            singlePos.PairRegex = new FakeEvent[valueCount];
            long valuePos = pos + 8;
            for (int i = 0; i < valueCount; i++)
            {
                singlePos.PairRegex[i].AnimationTimer = valueFormat;
                ReadValueRecord(valuePos, ref singlePos.PairRegex[i]);
                valuePos += valueSize;
            }
        }

        private void ReadPairPos(long pos, int subTableIndex, SecondClass lookup, ushort format)
        {
            switch (format)
            {
                case 1:
                    ReadPairPosFormat1(pos, subTableIndex, lookup);
                    return;
                case 2:
                    ReadPairPosFormat2(pos, subTableIndex, lookup);
                    return;
            }
        }

        /// <summary>
        /// One pair set per first glyph. Each record is the second glyph id followed by both value
        /// records, so the stride is 2 + size1 + size2. For example, an advance-only first format
        /// (2 bytes) with an empty second format gives 4-byte records.
        /// </summary>
        private void ReadPairPosFormat1(long pos, int subTableIndex, SecondClass lookup)
        {
            Panorama pairPos = new Panorama();
            lookup.ValidatePath(subTableIndex, pairPos);
            pairPos.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));
            Int32Enum valueFormat1 = (Int32Enum)GetUShort(pos + 4);
            Int32Enum valueFormat2 = (Int32Enum)GetUShort(pos + 6);
            int pairSetCount = GetUShort(pos + 8);
            pairPos.IsVisible(pairSetCount);
            for (int i = 0; i < pairSetCount; i++)
            {
                int pairSetOffset = GetUShort(pos + 10 + i * 2);
                long pairSetPos = pos + pairSetOffset;
                int pairValueCount = GetUShort(pairSetPos);
                pairPos.GetRepl(i, pairValueCount);
                long recordPos = pairSetPos + 2;
                int size1 = FakeEvent.SwitchMode4(valueFormat1);
                int recordSize = 2 + size1 + FakeEvent.SwitchMode4(valueFormat2);
                for (int j = 0; j < pairValueCount; j++)
                {
                    pairPos.ChunkFile[i][j].DaysName = GetUShort(recordPos);
                    pairPos.ChunkFile[i][j].ComImport.AnimationTimer = valueFormat1;
                    pairPos.ChunkFile[i][j].MoveNextMethod.AnimationTimer = valueFormat2;
                    ReadValueRecord(recordPos + 2, ref pairPos.ChunkFile[i][j].ComImport);
                    ReadValueRecord(recordPos + 2 + size1, ref pairPos.ChunkFile[i][j].MoveNextMethod);
                    recordPos += recordSize;
                }
            }
        }

        /// <summary>
        /// Format 2 is a class1Count by class2Count matrix of value-record pairs stored row by row.
        /// No second glyph id is stored, so DaysName is set to 0.
        /// </summary>
        private void ReadPairPosFormat2(long pos, int subTableIndex, SecondClass lookup)
        {
            Panorama pairPos = new Panorama();
            lookup.ValidatePath(subTableIndex, pairPos);
            pairPos.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));
            Int32Enum valueFormat1 = (Int32Enum)GetUShort(pos + 4);
            Int32Enum valueFormat2 = (Int32Enum)GetUShort(pos + 6);
            pairPos.AddAsDetail(ReadClassDef(pos + GetUShort(pos + 8)));
            pairPos.ChooseNamePart(ReadClassDef(pos + GetUShort(pos + 10)));
            int class1Count = GetUShort(pos + 12);
            int class2Count = GetUShort(pos + 14);
            int size1 = FakeEvent.SwitchMode4(valueFormat1);
            int recordSize = size1 + FakeEvent.SwitchMode4(valueFormat2);
            pairPos.IsVisible(class1Count);
            long recordPos = pos + 16;
            for (int i = 0; i < class1Count; i++)
            {
                pairPos.GetRepl(i, class2Count);
                for (int j = 0; j < class2Count; j++)
                {
                    pairPos.ChunkFile[i][j].DaysName = 0;
                    pairPos.ChunkFile[i][j].ComImport.AnimationTimer = valueFormat1;
                    pairPos.ChunkFile[i][j].MoveNextMethod.AnimationTimer = valueFormat2;
                    ReadValueRecord(recordPos, ref pairPos.ChunkFile[i][j].ComImport);
                    ReadValueRecord(recordPos + size1, ref pairPos.ChunkFile[i][j].MoveNextMethod);
                    recordPos += recordSize;
                }
            }
        }

        /// <summary>
        /// Each 4-byte entry/exit record holds two anchor offsets relative to the subtable start.
        /// </summary>
        private void ReadCursivePos(long pos, int subTableIndex, SecondClass lookup)
        {
            LocalTemporary cursivePos = new LocalTemporary();
            lookup.ValidatePath(subTableIndex, cursivePos);
            cursivePos.Obsolete = ReadCoverage(pos + GetUShort(pos + 2));
            int count = GetUShort(pos + 4);
            cursivePos.PopScanbeam(count);
            long recordPos = pos + 6;
            for (int i = 0; i < count; i++)
            {
                cursivePos.IsMultiContent(i, ReadAnchor(pos, GetUShort(recordPos)));
                cursivePos.LogWithEventID(i, ReadAnchor(pos, GetUShort(recordPos + 2)));
                recordPos += 4;
            }
        }

        /// <summary>
        /// Mark coverage is at +2, base coverage at +4, the class count at +6, the mark array at +8
        /// and the base array at +10. Each base has classCount anchor offsets, relative to the base
        /// array start. Mark-to-mark uses the same layout.
        /// </summary>
        private void ReadMarkToBasePos(long pos, int subTableIndex, SecondClass lookup, bool isMarkToMark)
        {
            NodeList markPos = new NodeList(isMarkToMark);
            lookup.ValidatePath(subTableIndex, markPos);
            markPos.PackagingRead = ReadCoverage(pos + GetUShort(pos + 2));
            markPos.WasIdle = ReadCoverage(pos + GetUShort(pos + 4));
            int classCount = GetUShort(pos + 6);
            markPos.Test3x0(ReadMarkArray(pos + GetUShort(pos + 8)));
            long baseArrayPos = pos + GetUShort(pos + 10);
            long recordPos = baseArrayPos;
            int baseCount = GetUShort(recordPos);
            recordPos += 2;
            markPos.InferredType(baseCount);
            for (int i = 0; i < baseCount; i++)
            {
                markPos.GetTeam(i, classCount);
                for (int j = 0; j < classCount; j++)
                {
                    markPos.ParseServers(i, j, ReadAnchor(baseArrayPos, GetUShort(recordPos)));
                    recordPos += 2;
                }
            }
        }

        /// <summary>
        /// Attach offsets are relative to the ligature array. Component anchor offsets are relative
        /// to their own attach table, which is why attachPos is the anchor base.
        /// </summary>
        private void ReadMarkToLigaturePos(long pos, int subTableIndex, SecondClass lookup)
        {
            AnchorElement markPos = new AnchorElement();
            lookup.ValidatePath(subTableIndex, markPos);
            markPos.BinderTypeName = ReadCoverage(pos + GetUShort(pos + 2));
            markPos.Opportunities = ReadCoverage(pos + GetUShort(pos + 4));
            int classCount = GetUShort(pos + 6);
            markPos.TestLength0(ReadMarkArray(pos + GetUShort(pos + 8)));
            long ligatureArrayPos = pos + GetUShort(pos + 10);
            long recordPos = ligatureArrayPos;
            int ligatureCount = GetUShort(recordPos);
            recordPos += 2;
            markPos.IsSassOrScss(ligatureCount);
            for (int i = 0; i < ligatureCount; i++)
            {
                ushort attachOffset = GetUShort(recordPos);
                recordPos += 2;
                long attachPos = ligatureArrayPos + attachOffset;
                long componentPos = attachPos;
                ushort componentCount = GetUShort(componentPos);
                componentPos += 2;
                markPos.AppendDigit(i, componentCount);
                for (int j = 0; j < componentCount; j++)
                {
                    markPos.SetWithBuffer(i, j, classCount);
                    for (int k = 0; k < classCount; k++)
                    {
                        markPos.ParseImpl(i, j, k, ReadAnchor(attachPos, GetUShort(componentPos)));
                        componentPos += 2;
                    }
                }
            }
        }

        /// <summary>
        /// Works like ReadGsubExtension: a nested extension (9) is ignored. Otherwise the real type
        /// replaces the lookup's type and the 32-bit offset is followed.
        /// </summary>
        private void ReadGposExtension(long pos, int subTableIndex, SecondClass lookup)
        {
            ushort extensionType = GetUShort(pos + 2);
            if (extensionType == 9)
                return;
            lookup.ProfileFields = extensionType;

            long extensionOffset = GetULong(pos + 4);
            ReadGposLookup(pos + extensionOffset, subTableIndex, lookup, extensionType);
        }

        /// <summary>
        /// Unknown coverage formats give null, and callers store that null as is.
        /// </summary>
        private PdbHelper ReadCoverage(long pos)
        {
            switch (GetUShort(pos))
            {
                case 1:
                    return ReadCoverageFormat1(pos);
                case 2:
                    return ReadCoverageFormat2(pos);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Format 1 is a count followed by glyph ids, each stored with its coverage index.
        /// </summary>
        private SectionSym ReadCoverageFormat1(long pos)
        {
            int glyphCount = GetUShort(pos + 2);
            SectionSym coverage = new SectionSym();
            coverage.ReverseKitchen(glyphCount);

            for (int i = 0; i < glyphCount; i++)
            {
                coverage.FindLabel(i, GetUShort(pos + 4 + i * 2));
            }
            return coverage;
        }

        /// <summary>
        /// Format 2 holds 6-byte ranges: start glyph, end glyph and the coverage index of the start
        /// glyph.
        /// </summary>
        private SettingsObject ReadCoverageFormat2(long pos)
        {
            int rangeCount = GetUShort(pos + 2);

            SettingsObject coverage = new SettingsObject();
            coverage.SetShouldRaise(rangeCount);

            for (int i = 0; i < rangeCount; i++)
            {
                coverage.AddAutoMapper(i, GetUShort(pos + 4 + i * 6), GetUShort(pos + 4 + i * 6 + 2), GetUShort(pos + 4 + i * 6 + 4));
            }
            return coverage;
        }

        /// <summary>
        /// Unknown class-definition formats give null.
        /// </summary>
        private DefaultImpl ReadClassDef(long pos)
        {
            switch (GetUShort(pos))
            {
                case 1:
                    return ReadClassDefFormat1(pos);
                case 2:
                    return ReadClassDefFormat2(pos);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Format 1 gives classes for consecutive glyphs, starting at startGlyphID.
        /// </summary>
        private DefaultImpl ReadClassDefFormat1(long pos)
        {
            ushort startGlyphID = GetUShort(pos + 2);
            int glyphCount = GetUShort(pos + 4);
            EventTreeNode classDef = new EventTreeNode();
            classDef.VimData = startGlyphID;
            classDef.AssignNewAlias(glyphCount);

            for (int i = 0; i < glyphCount; i++)
            {
                classDef.GetListOfTags(i, GetUShort(pos + 6 + i * 2));
            }
            return classDef;
        }

        private DefaultImpl ReadClassDefFormat2(long pos)
        {
            int rangeCount = GetUShort(pos + 2);

            QueryFlags classDef = new QueryFlags();
            classDef.InlineAssembly(rangeCount);

            for (int i = 0; i < rangeCount; i++)
            {
                classDef.ResolveSubs(i, GetUShort(pos + 4 + i * 6), GetUShort(pos + 4 + i * 6 + 2), GetUShort(pos + 4 + i * 6 + 4));
            }
            return classDef;
        }

        /// <summary>
        /// Scales a width from font units to a 1000-unit em. For example, an advance of 1024 with
        /// 2048 units per em gives 500.
        /// </summary>
        public double TestRead(int gid)
        {
            return TypePool.TestFSync(gid, glyphWidths) * 1000.0 / DbAccessor;
        }

        /// <summary>
        /// Consults only the one subtable SelectCmapSubtable loaded, checked in the same priority
        /// order.
        /// </summary>
        public bool ItemStar3(int charCode)
        {
            if (cmapUnicodeFull != null)
            {
                if (!cmapUnicodeFull.ContainsKey(charCode)) return false;
                return true;
            }
            if (cmapUnicodeBmp != null)
            {
                if (!cmapUnicodeBmp.ContainsKey(charCode)) return false;
                return true;
            }
            if (cmapSymbol != null)
            {
                if (!cmapSymbol.ContainsKey(charCode)) return false;
                return true;
            }
            if (cmapUnicode != null)
            {
                if (!cmapUnicode.ContainsKey(charCode)) return false;
                return true;
            }
            if (cmapMac != null)
            {
                if (!cmapMac.ContainsKey(charCode)) return false;
                return true;
            }
            return false;
        }

        public int TestNow(int charCode, bool reportMissing, TPdfType fontType, HashSet<int> reportedChars)
        {
            return LoadInputFile(charCode, reportMissing, true, fontType, reportedChars);
        }

        /// <summary>
        /// Code 31 is looked up as space, with no reporting and no further fallback. Codes are
        /// looked up as given. Every miss goes to GlyphNotFound, including when no subtable loaded.
        /// </summary>
        public int LoadInputFile(int charCode, bool reportMissing, bool useFallback, TPdfType fontType, HashSet<int> reportedChars)
        {
            if (charCode == 31 && useFallback)
            {
                return LoadInputFile(32, false, false, fontType, reportedChars);
            }

            if (cmapUnicodeFull != null)
            {
                int resFull;
                if (!cmapUnicodeFull.TryGetValue(charCode, out resFull))
                    return GlyphNotFound(charCode, reportMissing, useFallback, fontType, reportedChars);

                return resFull;
            }
            if (cmapUnicodeBmp != null)
            {
                int resBmp;
                if (!cmapUnicodeBmp.TryGetValue(charCode, out resBmp))
                    return GlyphNotFound(charCode, reportMissing, useFallback, fontType, reportedChars);

                return resBmp;
            }
            if (cmapSymbol != null)
            {
                int resSymbol;
                if (!cmapSymbol.TryGetValue(charCode, out resSymbol))
                    return GlyphNotFound(charCode, reportMissing, useFallback, fontType, reportedChars);

                return resSymbol;
            }
            if (cmapUnicode != null)
            {
                int resUnicode;
                if (!cmapUnicode.TryGetValue(charCode, out resUnicode))
                    return GlyphNotFound(charCode, reportMissing, useFallback, fontType, reportedChars);

                return resUnicode;
            }
            if (cmapMac != null)
            {
                int resMac;
                if (!cmapMac.TryGetValue(charCode, out resMac))
                    return GlyphNotFound(charCode, reportMissing, useFallback, fontType, reportedChars);

                return resMac;
            }
            return GlyphNotFound(charCode, reportMissing, useFallback, fontType, reportedChars);
        }

        /// <summary>
        /// A missing code above 31 is reported at most once per reportedChars set, only when
        /// reportMissing is set and FlexCelTrace.IsLeaf is true. With fallback, non-symbol fonts
        /// try '?' (63) and then space (32), and symbol fonts only space. Nested lookups disable
        /// fallback, so this cannot recurse further, and 0 is returned when nothing matches.
        /// </summary>
        private int GlyphNotFound(int charCode, bool reportMissing, bool useFallback,
            TPdfType fontType, HashSet<int> reportedChars)
        {
            if (reportMissing && FlexCelTrace.IsLeaf && charCode > 31 && !reportedChars.Contains(charCode))
            {
                reportedChars.Add(charCode);

                FlexCelTrace.SetCursor(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, Weight,
                     charCode, PowerSetting.ReadMapping(charCode)), Weight, charCode));
            }

            if (fontType != TPdfType.None && useFallback)
            {
                if (!IntFromYaml())
                {
                    int questionMark = LoadInputFile(63, false, false, fontType, reportedChars);
                    if (questionMark != 0) return questionMark;
                }

                int space = LoadInputFile(32, false, false, fontType, reportedChars);
                if (space != 0) return space;
            }

            return 0;
        }

        /// <summary>
        /// Kerning pairs are loaded only when kerning is asked for. TypePool.BuildMetadata computes
        /// the result.
        /// </summary>
        public double PasswordPrompt(int[] glyphs, bool useKerning, bool[] kerned)
        {
            if (useKerning) CallReadValue();
            return TypePool.BuildMetadata(glyphs, useKerning, glyphWidths, MonoPowered, DbAccessor, kerned);
        }

        /// <summary>
        /// A null map means the whole font: the CFF table bytes, or the full data from
        /// fontData.MaxLevel. For TrueType outlines, composite components are added to the map
        /// first, so the glyph list includes them before tables are rewritten.
        /// </summary>
        public DraftOrderItem Singularize(FavoriteSite glyphMap)
        {
            if (glyphMap == null)
            {
                if (IsMainAssembly) return GetCffData();

                return fontData.MaxLevel;
            }

            if (IsMainAssembly)
            {
                ReferencedList cff = new ReferencedList();
                JsonSettings cffTable = tables["CFF "];

                cff.TestGroupJoin(fontData, cffTable.SasTableName);
                return cff.IsSimpleWord(glyphMap);
            }

            AddCompositeGlyphs(glyphMap);
            int[] glyphs = glyphMap.GlobalIsAlias();

            return SubsetFont(glyphs, glyphMap);
        }

        /// <summary>
        /// The length comes from the directory record and the bytes from the table offset.
        /// </summary>
        private DraftOrderItem GetCffData()
        {
            JsonSettings cffTable = tables["CFF "];
            int length = (int)GetTableLength(cffTable.StateArray);
            DraftOrderItem result = new DraftOrderItem(length);
            fontData.WriteUndefined(result, (int)cffTable.SasTableName);
            return result;
        }

        /// <summary>
        /// True only when embedding is limited to symbol fonts and a Windows symbol cmap was
        /// loaded.
        /// </summary>
        public bool GetObjectType(TFontEmbed fontEmbed)
        {
            return fontEmbed == TFontEmbed.OnlySymbolFonts && IntFromYaml();
        }

        public bool IntFromYaml()
        {
            return cmapSymbol != null;
        }

        /// <summary>
        /// Tables are appended to one stream, each padded to 4 bytes. The header is built
        /// afterwards because offsets and checksums depend on the table data. The head checksum
        /// adjustment is patched last, and header and tables are concatenated into the result.
        /// </summary>
        private DraftOrderItem SubsetFont(int[] glyphs, FavoriteSite glyphMap)
        {
            using (MemoryStream tableData = new MemoryStream())
            {
                PdbSource directory = new PdbSource();
                int checkSumPos = -1;

                for (int i = 0; i < SubsetTables.Length; i++)
                {
                    JsonSettings table;
                    if (!tables.TryGetValue(SubsetTables[i], out table)) continue;
                    if (i == 0)
                    {
                        // Only set when head, at index 0, is present. It points 8 bytes into the
                        // copied head, where CopyHeadTable wrote a zero checkSumAdjustment.
                        // Without head it stays -1 and WriteCheckSumAdjustment throws.
                        checkSumPos = (int)tableData.Position + 8;
                    }

                    CopyTable(glyphs, glyphMap, SubsetTables[i], table.SasTableName, GetTableLength(table.StateArray),
                        table.StateArray, tableData, directory);
                }

                // fontData serves as both version and tag source. The version is copied from the
                // font's own offset. Each tag is copied from the original directory record, whose
                // position was stored as tag position and sort key.
                using (MemoryStream header = CreateTableDirectory(directory, fontData, (int)fontOffset, fontData))
                {
                    WriteCheckSumAdjustment(header, tableData, checkSumPos, familyName);

                    DraftOrderItem result = new DraftOrderItem((int)(header.Length + tableData.Length));
                    header.Position = 0;
                    result.ReadSize(header, 0, (int)header.Length);
                    tableData.Position = 0;
                    result.ReadSize(tableData, (int)header.Length, (int)tableData.Length);

                    return result;
                }
            }
        }

        /// <summary>
        /// Builds a font from tables the loader returns for each packed tag, in FontTables order,
        /// skipping nulls. Tags are written into a local array, and each table's position in it is
        /// both the tag source and the sort key for CreateTableDirectory.
        /// </summary>
        public static DraftOrderItem AddArguments(Func<uint, byte[]> tableLoader, string fontName)
        {
            using (MemoryStream tableData = new MemoryStream())
            {
                PdbSource directory = new PdbSource();
                int checkSumPos = -1;
                byte[] tags = new byte[FontTables.Length * 4];
                uint tagPos = 0;
                for (int i = 0; i < FontTables.Length; i++)
                {
                    byte[] table = tableLoader(Advance(FontTables[i], fontName));
                    if (table == null) continue;

                    if (i == 0)
                    {
                        checkSumPos = (int)tableData.Position + 8;
                    }

                    long tableStart = tableData.Position;
                    tableData.Write(table, 0, table.Length);
                    AddToTableDirectory(directory, tableStart, tagPos, Advance(FontTables[i], fontName), tableData);

                    WriteTableTag(FontTables[i], tags, (int)tagPos, fontName);
                    tagPos += 4;
                }

                Hresult version = new Hresult(new DraftOrderItem(TrueTypeVersion));
                Hresult tagData = new Hresult(new DraftOrderItem(tags));
                using (MemoryStream header = CreateTableDirectory(directory, version, 0, tagData))
                {
                    WriteCheckSumAdjustment(header, tableData, checkSumPos, fontName);
                    DraftOrderItem result = new DraftOrderItem((int)(header.Length + tableData.Length));
                    header.Position = 0;
                    result.ReadSize(header, 0, (int)header.Length);
                    tableData.Position = 0;
                    result.ReadSize(tableData, (int)header.Length, (int)tableData.Length);
                    return result;
                }
            }
        }

        /// <summary>
        /// Creates the directory header used in fontdata, plus the necessary checksums
        /// in the table data.
        /// </summary>
        private static MemoryStream CreateTableDirectory(PdbSource directory, Hresult versionData, int versionPos, Hresult tagData)
        {
            // The offset table is the 4-byte version, numTables, searchRange (the largest power of
            // two not above the count, times 16), entrySelector (its log2) and rangeShift. For
            // example, 9 tables give entrySelector 3, searchRange 128 and rangeShift 16.
            MemoryStream ms = new MemoryStream();

            versionData.ParseStatement(ms, versionPos, 4);

            WriteUShort(ms, (ushort)directory.Count);
            int entrySelector = (int)Math.Floor(Math.Log(directory.Count, 2));
            int searchRange = (int)Math.Pow(2, entrySelector) << 4;

            WriteUShort(ms, (ushort)searchRange);
            WriteUShort(ms, (ushort)entrySelector);
            WriteUShort(ms, (ushort)((directory.Count << 4) - searchRange));

            directory.Sort();

            // Table data follows the 12-byte header and the 16-byte records. For example, 10
            // tables start at 172, so each stored offset is shifted by that amount.
            uint tableStart = (uint)(12 + directory.Count * 16);

            for (int i = 0; i < directory.Count; i++)
            {
                // Each record is written in format order: tag bytes copied from tagData, checksum,
                // shifted offset and length.
                tagData.ParseStatement(ms, (int)directory[i].SortBy, 4);
                WriteULong(ms, directory[i].TheResult);
                WriteULong(ms, directory[i].LiteralString + tableStart);
                WriteULong(ms, directory[i].Character);
            }

            return ms;
        }

        /// <summary>
        /// Sums the header and then all table data as 32-bit words, with head's adjustment field
        /// still zero. The result is subtracted from the constant the TrueType format defines for
        /// checkSumAdjustment and written into head.
        /// </summary>
        private static void WriteCheckSumAdjustment(MemoryStream header, MemoryStream tableData, int checkSumPos, string fontName)
        {
            if (checkSumPos < 0)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);

            //This checksum is written in the head table.
            uint checkSum = CalcCheckSum(header, 0, 0);
            checkSum = 2981146554 - CalcCheckSum(tableData, checkSum, 0);

            tableData.Position = checkSumPos;
            WriteULong(tableData, checkSum);
        }

        /// <summary>
        /// When WriteTable declines a table, nothing is written and no directory entry is added.
        /// </summary>
        private void CopyTable(int[] glyphs, FavoriteSite glyphMap, string tableName, long tablePos, long tableLength, uint recordPos, MemoryStream tableData, PdbSource directory)
        {
            long start = tableData.Position;
            if (!WriteTable(glyphs, glyphMap, tableName, tablePos, tableLength, tableData))
                return;

            AddToTableDirectory(directory, start, recordPos, recordPos, tableData);
        }

        /// <summary>
        /// Pads the table with 4 - len % 4 zero bytes, so a 54-byte table gets 2. The recorded
        /// length stays unpadded, while the checksum covers the padding.
        /// </summary>
        private static void AddToTableDirectory(PdbSource directory, long start, uint tagPos, uint sortKey, MemoryStream ms)
        {
            int len = (int)(ms.Position - start);
            for (int i = 0; i < 4 - len % 4; i++)
            {
                ms.WriteByte(0);
            }
            directory.Add(new SpecBase(tagPos, sortKey, CalcCheckSum(ms, 0, start), (uint)start, (uint)len));
        }

        /// <summary>
        /// Adds big-endian 32-bit words from offset to the end, wrapping around in uint. A trailing
        /// partial word is ignored, and the stream is left at its end.
        /// </summary>
        private static uint CalcCheckSum(MemoryStream stream, uint checkSum, long offset)
        {
            //Remember, includes the padding!
            byte[] buffer = new byte[4];
            stream.Position = offset;
            while (stream.Read(buffer, 0, 4) == 4)
            {
                checkSum += GetULongFromBuffer(buffer, 0);
            }

            return checkSum;
        }

        /// <summary>
        /// Writes the table to the output. Returns false if the table is not needed.
        /// </summary>
        private bool WriteTable(int[] glyphs, FavoriteSite glyphMap, string tableName, long tablePos,
            long tableLength, MemoryStream output)
        {
            switch (tableName)
            {
                case "cmap":
                    if (cmapSymbol == null && cmapUnicodeBmp == null && cmapMac == null && cmapUnicode == null && cmapUnicodeFull == null) return false;
                    WriteCmapTable(glyphs, glyphMap, tablePos, tableLength, output);
                    return true;

                case "head":
                    CopyHeadTable(glyphs, tablePos, tableLength, output);
                    return true;

                case "hhea":
                    WriteHheaTable(glyphs, tablePos, tableLength, output);
                    return true;

                case "hmtx":
                    WriteHmtxTable(glyphs, tablePos, tableLength, output);
                    return true;

                case "loca":
                    WriteLocaTable(glyphs, tablePos, tableLength, output);
                    return true;

                case "glyf":
                    WriteGlyfTable(glyphs, glyphMap, tablePos, tableLength, output);
                    return true;

                case "maxp":
                    WriteMaxpTable(glyphs, tablePos, tableLength, output);
                    return true;

                default: //fpgm, cvt, prep
                    fontData.ParseStatement(output, (int)tablePos, (int)tableLength);
                    return true;
            }
        }

        /// <summary>
        /// Copies version and fontRevision (8 bytes) and writes a zero checkSumAdjustment. It then
        /// copies the 38 bytes from +12 to +50 and writes indexToLocFormat 1, because
        /// WriteLocaTable always writes 4-byte offsets. The rest is copied. A head shorter than 52
        /// bytes raises the invalid-font error.
        /// </summary>
        private void CopyHeadTable(int[] glyphs, long pos, long length, MemoryStream output)
        {
            fontData.ParseStatement(output, (int)pos, 8);
            output.Write(new byte[4], 0, 4); //checkSumAdjustment

            int locFormatOffset = 38;

            //Set LocFormat in head table:
            pos += 12;
            if (locFormatOffset + 2 > length - 8 - 4)
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, this.familyName);

            fontData.ParseStatement(output, (int)pos, locFormatOffset);

            pos += locFormatOffset + 2;
            WriteUShort(output, 1);
            fontData.ParseStatement(output, (int)pos, (int)(length - 8 - 4 - locFormatOffset - 2));
        }

        /// <summary>
        /// Writes a cmap with one Windows subtable in format 4: encoding 0 for symbol fonts,
        /// otherwise 1. It has two segments: one covering the used codes through the glyph array,
        /// and the final 0xFFFF segment. Symbol codes are shifted by 0xF000, so 0x41 is written as
        /// 0xF041.
        /// </summary>
        private void WriteCmapTable(int[] glyphs, FavoriteSite glyphMap, long pos, long length, MemoryStream output)
        {
            WriteUShort(output, 0); //version
            int numTables = 1;
            WriteUShort(output, numTables);
            WriteUShort(output, 3); //platformID
            if (cmapSymbol != null)
            {
                WriteUShort(output, 0); //encodingID
            }
            else
            {
                WriteUShort(output, 1); //encodingID
            }
            WriteULong(output, 12); //offset
            long subTableStart = output.Position;
            WriteUShort(output, 4); //format
            long lengthPos = output.Position;
            WriteUShort(output, 0); //length, we don't know it until we write the subtable.
            WriteUShort(output, 0); //language
            WriteUShort(output, 4); //segCountX2
            WriteUShort(output, 4); //searchRange
            WriteUShort(output, 1); //entrySelector
            WriteUShort(output, 0); //rangeShift

            List<TreeSet> mappings = new List<TreeSet>();
            // Picks the same single subtable that SelectCmapSubtable loaded, in the same priority
            // order.
            PolicyResponse map = cmapUnicodeFull;
            if (map == null) map = cmapUnicodeBmp;
            if (map == null) map = cmapSymbol;
            if (map == null) map = cmapUnicode;
            if (map == null) map = cmapMac;

            int charOffset = cmapSymbol != null ? 0xF000 : 0;
            foreach (int charCode in map.Keys)
            {
                // Keeps only codes that PowerSetting.XMLBody accepts and whose glyph is in the
                // subset, recording the new glyph id.
                if (PowerSetting.XMLBody(charCode))
                {
                    int oldGid = map[charCode];
                    int newGid;
                    if (glyphMap.OnViewCreate(oldGid, out newGid))
                    {
                        mappings.Add(new TreeSet(charCode + charOffset, newGid));
                    }
                }
            }

            // The first and last entries become the segment's start and end codes, so the list has
            // to end up ordered by char code in BitNot.
            mappings.Sort();
            int startCharCode = 0;
            int endCharCode = 0;
            if (mappings.Count > 0)
            {
                startCharCode = mappings[0].BitNot;
                endCharCode = mappings[mappings.Count - 1].BitNot;
            }

            WriteUShort(output, endCharCode); //endCount
            WriteUShort(output, 65535); //endCount (Last segment = 65535)
            WriteUShort(output, 0); //reservedPad
            WriteUShort(output, startCharCode); //startCount
            WriteUShort(output, 65535); //startCount (Last segment = 65535)
            WriteUShort(output, 0); //idDelta
            WriteUShort(output, 1); //idDelta (Last segment = 1)
            // An idRangeOffset of 4 skips from this entry past the last segment's entry to the
            // start of glyphIdArray. The first code therefore maps to the first array entry.
            WriteUShort(output, 4); //idRangeOffset
            WriteUShort(output, 0); //idRangeOffset (Last segment = 0)

            // With no mappings the segment covers only code 0, so one zero glyph entry is still
            // needed.
            if (mappings.Count == 0)
            {
                WriteUShort(output, 0);
            }

            //glyphIdArray
            for (int i = 0; i < mappings.Count; i++)
            {
                // Codes between two mapped ones get glyph 0. For example, mappings at 65 and 68
                // write zeros for 66 and 67.
                if (i > 0)
                {
                    for (int k = mappings[i - 1].BitNot + 1; k < mappings[i].BitNot; k++)
                    {
                        WriteUShort(output, 0);
                    }
                }
                WriteUShort(output, mappings[i].SerializeJson);
            }

            // Patches the subtable length now that it is known. Only the low 16 bits are kept. The
            // stream is then returned to its end for the next table.
            output.Position = lengthPos;
            WriteUShort(output, output.Length - subTableStart);
            output.Position = output.Length;
        }

        /// <summary>
        /// Writes long offsets starting at 0, then a running sum of each chosen glyph's original
        /// length in glyphs order. For example, short-format entries 10 and 30 give a 40-byte
        /// glyph. The new glyph i therefore lies at entries i and i+1.
        /// </summary>
        private void WriteLocaTable(int[] glyphs, long pos, long length, MemoryStream output)
        {
            int entrySize = (indexToLocFormat == 1) ? 4 : 2;
            uint offset = 0;
            WriteULong(output, offset);

            for (int i = 0; i < glyphs.Length; i++)
            {
                int gid = glyphs[i];
                long locaPos = pos + gid * entrySize;

                uint glyphLength;
                if (indexToLocFormat == 1)
                {
                    glyphLength = GetULong(locaPos + entrySize) - GetULong(locaPos);
                }
                else
                {
                    glyphLength = ((uint)GetUShort(locaPos + entrySize) - (uint)GetUShort(locaPos)) * 2;
                }

                offset += glyphLength;
                WriteULong(output, offset);
            }
        }

        /// <summary>
        /// Copies glyph data in the same order as WriteLocaTable sums it, so the offsets match.
        /// Component ids inside composite glyphs are rewritten in place after copying.
        /// </summary>
        private void WriteGlyfTable(int[] glyphs, FavoriteSite glyphMap, long pos, long length, MemoryStream output)
        {
            JsonSettings loca;
            if (!tables.TryGetValue("loca", out loca))
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, this.familyName);

            int entrySize = (indexToLocFormat == 1) ? 4 : 2;

            for (int i = 0; i < glyphs.Length; i++)
            {
                int gid = glyphs[i];
                long locaPos = loca.SasTableName + gid * entrySize;

                int glyphOffset;
                int glyphLength;
                if (indexToLocFormat == 1)
                {
                    glyphOffset = (int)GetULong(locaPos);
                    glyphLength = (int)GetULong(locaPos + entrySize) - glyphOffset;
                }
                else
                {
                    glyphOffset = GetUShort(locaPos) * 2;
                    glyphLength = GetUShort(locaPos + entrySize) * 2 - glyphOffset;
                }

                long glyphStart = output.Position;
                fontData.ParseStatement(output, (int)(pos + glyphOffset), glyphLength);
                long glyphEnd = output.Position;

                if (IsCompositeGlyph(pos + glyphOffset, glyphLength))
                {
                    output.Position = glyphStart;
                    RemapCompositeGlyph(output, glyphMap);
                    output.Position = glyphEnd;
                }
            }
        }

        /// <summary>
        /// maxp keeps its version. numGlyphs at +4 becomes the subset size, and the rest is copied.
        /// </summary>
        private void WriteMaxpTable(int[] glyphs, long pos, long length, MemoryStream output)
        {
            //Just Set NumGlyphs.
            fontData.ParseStatement(output, (int)pos, 4);
            WriteUShort(output, glyphs.Length);
            if (length - 6 > 0)
                fontData.ParseStatement(output, (int)pos + 6, (int)(length - 6));
        }

        //Returns the number of full metrics needed. Glyphs at the end with the same advance width only need the lsb.
        private int GetNumberOfHMetrics(int[] glyphs)
        {
            // Scans from the end for the last glyph whose advance differs from the final one and
            // keeps full metrics up to the glyph after it. For example, widths 500, 600, 600, 600
            // give 2. Ids beyond numberOfHMetrics use the last full entry.
            if (glyphs.Length == 0) return 0;
            long pos = tables["hmtx"].SasTableName;
            int lastWidth = -1;

            for (int i = glyphs.Length - 1; i >= 0; i--)
            {
                int gid = glyphs[i];

                if (gid > numberOfHMetrics - 1) gid = numberOfHMetrics - 1;

                ushort width = GetUShort(pos + gid * 4);
                if (lastWidth < 0) lastWidth = width;

                if (width != lastWidth) //We need this one.
                {
                    return i + 2;
                }
            }

            return 1; //All the glyphs have the same width.
        }

        /// <summary>
        /// Only numberOfHMetrics at +34 changes, and the bytes before and after it are copied.
        /// </summary>
        private void WriteHheaTable(int[] glyphs, long pos, long length, MemoryStream output)
        {
            fontData.ParseStatement(output, (int)pos, 34);

            WriteUShort(output, GetNumberOfHMetrics(glyphs));
            fontData.ParseStatement(output, (int)(pos + 34 + 2), (int)(length - 34 - 2));
        }

        /// <summary>
        /// Writes full advance/lsb pairs for the first metricsCount glyphs, then lsb-only entries
        /// for the rest, in subset order.
        /// </summary>
        private void WriteHmtxTable(int[] glyphs, long pos, long length, MemoryStream output)
        {
            int metricsCount = GetNumberOfHMetrics(glyphs);

            for (int i = 0; i < metricsCount; i++)
            {
                int gid = glyphs[i];
                if (gid > numberOfHMetrics - 1) gid = numberOfHMetrics - 1;

                fontData.ParseStatement(output, (int)(pos + gid * 4), 4);
            }

            for (int i = metricsCount; i < glyphs.Length; i++)
            {
                int gid = glyphs[i];

                short lsb = 0;
                if (gid < numberOfHMetrics)
                {
                    lsb = GetShort(pos + gid * 4 + 2);
                }
                else
                {
                    // For glyphs past the long metrics, the lsb comes from the trailing short
                    // array. It is taken as 0 when its position falls outside the table.
                    int lsbPos = numberOfHMetrics * 4 + (gid - numberOfHMetrics) * 2;
                    if (lsbPos < length)
                        lsb = GetShort(pos + lsbPos);
                }

                WriteUShort(output, (ushort)lsb);
            }
        }

        /// <summary>
        /// The loop reads glyphs.Count on each pass and AddGlyphComponents appends new ids.
        /// Components of components are therefore visited too. Ids appended after the initial sort
        /// are not re-sorted.
        /// </summary>
        private void AddCompositeGlyphs(FavoriteSite glyphMap)
        {
            long locaPos = tables["loca"].SasTableName;
            long glyfPos = tables["glyf"].SasTableName;

            int entrySize = (indexToLocFormat == 1) ? 4 : 2;

            //Calculate all possible components
            Future glyphs = new Future(glyphMap.BinaryData + 20);
            glyphMap.GenTypedArgs(glyphs);
            glyphs.Sort();

            for (int i = 0; i < glyphs.Count; i++)
            {
                long entryPos = locaPos + glyphs[i] * entrySize;

                long offset;
                if (indexToLocFormat == 1)
                {
                    offset = (int)GetULong(entryPos);
                }
                else
                {
                    offset = GetUShort(entryPos) * 2;
                }
                AddGlyphComponents(glyfPos + offset, glyphs, glyphMap);
            }
        }

        /// <summary>
        /// A glyph is composite when numberOfContours is -1. An empty glyph (length 0) never is.
        /// </summary>
        private bool IsCompositeGlyph(long offset, int length)
        {
            if (length <= 0) return false;

            return GetShort(offset) == -1;
        }

        /// <summary>
        /// Walks the component records: flags, glyph index, arguments of 2 or 4 bytes, and an
        /// optional transform of 2, 4 or 8 bytes. Ids not yet in the map are added with index
        /// BinaryData and queued. The walk stops when the MORE_COMPONENTS bit is clear.
        /// </summary>
        private void AddGlyphComponents(long position, Future glyphs, FavoriteSite glyphMap)
        {
            const int ARG_1_AND_2_ARE_WORDS = 1;
            const int WE_HAVE_A_SCALE = 8;
            const int MORE_COMPONENTS = 32;
            const int WE_HAVE_AN_X_AND_Y_SCALE = 64;
            const int WE_HAVE_A_TWO_BY_TWO = 128;

            if (GetShort(position) >= 0) return; //It isn't a composite glyph

            position += 10; //Skip numContours (2), xMin(2), yMin(2), xMax(2), yMax(2)
            ushort componentFlags = 0;
            do
            {
                componentFlags = GetUShort(position);
                ushort glyphIndex = GetUShort(position + 2);

                if (!glyphMap.SetBatchSize(glyphIndex))
                {
                    glyphMap.TestNotNull(glyphIndex, glyphMap.BinaryData);
                    glyphs.Add((uint)glyphIndex);
                }

                position += 4; //flags, glyphIndex
                if ((componentFlags & ARG_1_AND_2_ARE_WORDS) != 0)
                    position += 4; //arg1, arg2 are words
                else
                    position += 2; //arg1, arg2 are bytes

                if ((componentFlags & WE_HAVE_A_SCALE) != 0)
                    position += 2; //scale
                else if ((componentFlags & WE_HAVE_AN_X_AND_Y_SCALE) != 0)
                    position += 4; //xscale, yscale
                else if ((componentFlags & WE_HAVE_A_TWO_BY_TWO) != 0)
                    position += 8; //xscale, scale01, scale10, yscale
            }
            while ((componentFlags & MORE_COMPONENTS) != 0);  // still more components
        }

        /// <summary>
        /// Rewrites the copied component ids to subset ids, using the same record walk as
        /// AddGlyphComponents. Every component must already be in the map from AddCompositeGlyphs,
        /// or an internal error is thrown.
        /// </summary>
        private static void RemapCompositeGlyph(MemoryStream output, FavoriteSite glyphMap)
        {
            const int ARG_1_AND_2_ARE_WORDS = 1;
            const int WE_HAVE_A_SCALE = 8;
            const int MORE_COMPONENTS = 32;
            const int WE_HAVE_AN_X_AND_Y_SCALE = 64;
            const int WE_HAVE_A_TWO_BY_TWO = 128;

            output.Position += 10; //skip numContours, xmin, ymin, xmax, ymax
            ushort componentFlags = 0;
            do
            {
                componentFlags = ReadUShort(output);
                ushort glyphIndex = ReadUShort(output);
                int newGlyphIndex;
                if (!glyphMap.OnViewCreate(glyphIndex, out newGlyphIndex))
                    FlxMessages.ThrowException(FlxErr.ErrInternal);

                output.Position -= 2; //Back one word.
                WriteUShort(output, newGlyphIndex);

                if ((componentFlags & ARG_1_AND_2_ARE_WORDS) != 0)
                    output.Position += 4; //arg1, arg2 are words
                else
                    output.Position += 2; //arg1, arg2 are bytes

                if ((componentFlags & WE_HAVE_A_SCALE) != 0)
                    output.Position += 2; //scale
                else if ((componentFlags & WE_HAVE_AN_X_AND_Y_SCALE) != 0)
                    output.Position += 4; //xscale, yscale
                else if ((componentFlags & WE_HAVE_A_TWO_BY_TWO) != 0)
                    output.Position += 8; //xscale, scale01, scale10, yscale
            }
            while ((componentFlags & MORE_COMPONENTS) != 0);
        }

        /// <summary>
        /// The table order AddArguments follows. head comes first so its checksum position is
        /// found, and tags the loader cannot supply are skipped.
        /// </summary>
        private static readonly string[] FontTables = new string[]{
            "head",
            "hhea",
            "maxp",
            "OS/2",
            "hmtx",
            "LTSH",
            "VDMX",
            "hdmx",
            "cmap",
            "fpgm",
            "prep",
            "cvt ",
            "loca",
            "glyf",
            "kern",
            "name",
            "post",
            "gasp",
            "PCLT",
            "CFF ",
            "GDEF",
            "GSUB",
            "GPOS"
            };
    }
}
