/*
 * Parses a TrueType or OpenType font, or one face of a font collection, from big-endian bytes, and
 * writes subset fonts from it. The constructor runs ReadHeader, which picks a face and reads its
 * table directory, name and head tables; for the chosen face only, it then runs ParseTables over
 * hhea, cmap, post, OS/2 and hmtx. These readers share the flags field, which is reset for each
 * face and then ORed into, and they load at most one character map. Kerning and the GDEF, GSUB and
 * GPOS tables load lazily. Subsetting rewrites the glyph-dependent tables, then prepends a
 * directory and patches the checksum.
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
    /// Holds the state of one face. Names and head data exist for every face scanned. Metrics, maps
    /// and flags from ParseTables exist only for the face that was selected.
    /// </summary>
    internal class ManualMapper
    {
    #region Variables
    /// <summary>
    /// Source font bytes, indexed by absolute position. Every reader below goes through it, so
    /// offsets read from tables are positions in this whole buffer, not in one face.
    /// </summary>
    private readonly CInt32Id Data;
    /// <summary>
    /// Start of the selected face's offset table: 0 for a plain font, or the value taken from the
    /// collection's offset array. Table offsets from the directory are used as they are, without
    /// adding this value.
    /// </summary>
    private uint FontOffset;
    /// <summary>
    /// Maps each four-character tag to its directory entry. UsingString is used as the table's data
    /// position and SubSteps as the position of its 16-byte directory record. Rebuilt for each face
    /// scanned.
    /// </summary>
    private ValueResolver Tables;

    private string postScriptName;
    private string familyName;
    /// <summary>
    /// Every distinct family name found in Windows Unicode and Mac Roman records, in any language,
    /// for matching against a requested face name.
    /// </summary>
    private string[] familyNames;
    private string subFamilyName;
    private string fullName;
    private string copyright;
    private string manufacturer;
    private string license;
    /// <summary>
    /// Filled by ParseHEAD with the four signed 16-bit values at head offsets 36 to 42.
    /// </summary>
    private ConferenceDao bbox;
    private int unitsPerEm;
    /// <summary>
    /// 0 means loca holds 16-bit offsets stored halved; 1 means 32-bit offsets. WriteLOCA,
    /// WriteGLYF and AddCompositeGlyphs branch on it.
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
    /// Descriptor bit set built up by ParseHEAD, ParseCMAP, ParsePOST and ParseOS2. The meaning of
    /// each bit is named where it is ORed in.
    /// </summary>
    private int flags;
    /// <summary>
    /// Count of full width-plus-bearing records at the start of hmtx, taken from hhea. Code below
    /// clamps larger glyph ids to the last of these records.
    /// </summary>
    private int numberOfHMetrics;
    /// <summary>
    /// Advance widths of the first numberOfHMetrics glyphs, in font units. Filled only by
    /// ParseHMTX.
    /// </summary>
    private int[] advanceWidths;
    /// <summary>
    /// Kerning pairs. Stays null until TestCode creates it and parses the kern table.
    /// </summary>
    internal LoggerImpl CorStepper;

    /// <summary>
    /// CalculateMapping loads one of these five maps, or none. Lookups test them in the same
    /// priority order, so the loaded one is the one used. Keys are character codes and values are
    /// glyph ids.
    /// </summary>
    private ViewRenderer cmapUnicode;
    private ViewRenderer cmapMacRoman;
    private ViewRenderer cmapWinSymbol;
    private ViewRenderer cmapWinUnicode;
    private ViewRenderer cmapWinUnicodeFull;

    /// <summary>
    /// Set by ParseOS2 when the whole OS/2 fsType word equals 2. Stays false when the font has no
    /// OS/2 table.
    /// </summary>
    public bool UndoStack;

    /// <summary>
    /// Layout data, each null until EnsureBuffers loads it. After that, each is non-null even when
    /// the font lacks the table.
    /// </summary>
    private ItemToMapDto gpos;
    private UnaryPixelOps gsub;
    private BrowserContext gdef;
    #endregion

    #region Constructors
    /// <summary>
    /// A null fontName skips all parsing and leaves Tables null. ForProperty relies on this and
    /// then drives the reads itself.
    /// </summary>
    public ManualMapper(CInt32Id data, string fontName)
    {
        Data = data;
        if (fontName != null) ReadHeader(fontName);
    }
    #endregion

    #region Properties
    public ConferenceDao FavoriteCheese
    {
        get { return bbox; }
    }

    public string SubSomething
    {
        get { return postScriptName; }
    }

    public string TypeArguments
    {
        get { return familyName; }
    }

    public string OnDeserialized
    {
        get { return subFamilyName; }
    }

    public string IndexHint
    {
        get { return fullName; }
    }

    public int IgnoreFailures
    {
        get { return unitsPerEm; }
    }

    /// <summary>
    /// Tests the directory for a CFF table. TracePayload uses it to choose the CFF path over glyf
    /// subsetting.
    /// </summary>
    public bool Statistics
    {
        get { return Tables.ContainsKey("CFF "); }
    }

    /// <summary>
    /// Checked against the directory, not against parsed data, so it is valid as soon as
    /// ReadTableDirectory has run.
    /// </summary>
    public bool DefaultOffset
    {
        get { return Tables.ContainsKey("glyf"); }
    }

    public string TryStart
    {
        get { return copyright; }
    }

    public string RenderResult
    {
        get { return manufacturer; }
    }

    public string CopiedFiles
    {
        get { return license; }
    }

    public double NameTable
    {
        get { return italicAngle; }
    }

    public int Param2
    {
        get { return underlinePosition; }
    }

    public int MetaObject
    {
        get { return underlineThickness; }
    }

    public int ExitFlag
    {
        get { return strikeoutPosition; }
    }

    public int DeltaSinceLast
    {
        get { return strikeoutSize; }
    }

    /// <summary>
    /// Returns descent, which ParseOS2 replaces with the OS/2 typographic descender when that value
    /// is negative.
    /// </summary>
    public int IsReachable
    {
        get { return descent; }
    }

    /// <summary>
    /// Returns ascent, which ParseOS2 replaces with the OS/2 typographic ascender when that value
    /// is positive.
    /// </summary>
    public int CorProcess
    {
        get { return ascent; }
    }

    public int MessageLog
    {
        get { return lineGap; }
    }

    public int ReqStream
    {
        get { return capHeight; }
    }

    /// <summary>
    /// The descriptor bits accumulated in flags. ForProperty sees only the head bits, because
    /// ParseTables has not run by then.
    /// </summary>
    public int BlobStorage
    {
        get { return flags; }
    }
    #endregion

    #region Readers
    /// <summary>
    /// Reads a big-endian unsigned 16-bit value: bytes 0x01 0x02 give 0x0102, which is 258.
    /// </summary>
    private ushort GetUInt16(long pos)
    {
        return (ushort)((Data[pos] << 8) + Data[pos + 1]);
    }

    /// <summary>
    /// Reads the same bytes as GetUInt16, but the cast to short makes values of 0x8000 and above
    /// negative: bytes 0xFF 0xFE give 65534, which becomes -2.
    /// </summary>
    private short GetInt16(long pos)
    {
        return (short)((Data[pos] << 8) + Data[pos + 1]);
    }

    /// <summary>
    /// Each byte is cast to uint before shifting, so a high byte of 0x80 or more stays a large
    /// positive value rather than a negative int.
    /// </summary>
    private uint GetUInt32(long pos)
    {
        return ((uint)Data[pos] << 24) + ((uint)Data[pos + 1] << 16) + ((uint)Data[pos + 2] << 8) + Data[pos + 3];
    }

    /// <summary>
    /// Static twin of GetUInt32 over a plain array, used by CalcChecksum on four-byte chunks read
    /// from a stream.
    /// </summary>
    private static uint GetUInt32FromArray(byte[] data, long pos)
    {
        return ((uint)data[pos] << 24) + ((uint)data[pos + 1] << 16) + ((uint)data[pos + 2] << 8) + data[pos + 3];
    }

    /// <summary>
    /// The shifts run in int, so a first byte of 0x80 or more gives a negative result.
    /// ReadCmapFormat12 relies on this to reject such start codes.
    /// </summary>
    private int GetInt32(long pos)
    {
        return (Data[pos] << 24) + (Data[pos + 1] << 16) + (Data[pos + 2] << 8) + Data[pos + 3];
    }

    /// <summary>
    /// Interprets 32 bits as 16.16 fixed point: 0xFFF48000 is -753664 as an int, and dividing by
    /// 65536 gives -11.5.
    /// </summary>
    private double GetFixed(long pos)
    {
        return GetInt32(pos) / 65536.0;
    }

    /// <summary>
    /// Decoding is delegated to Data.RunTestMethod. len is the byte length taken from the name
    /// record.
    /// </summary>
    private string ReadUnicodeString(long pos, int len)
    {
        return Data.RunTestMethod(pos, len);
    }

    /// <summary>
    /// Maps each byte straight to the char with that code, so it handles single-byte text only. pos
    /// is truncated to int for the loop start.
    /// </summary>
    private string ReadAsciiString(long pos, int len)
    {
        StringBuilder sb = new StringBuilder(len);
        for (int i = (int)pos; i < pos + len; i++)
        {
            sb.Append((char)Data[i]);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Writes the low 32 bits of value, most significant byte first, the byte order the readers
    /// expect.
    /// </summary>
    private static void WriteUInt32(MemoryStream ms, long value)
    {
        ms.WriteByte((byte)(value >> 24));
        ms.WriteByte((byte)(value >> 16));
        ms.WriteByte((byte)(value >> 8));
        ms.WriteByte((byte)value);
    }

    /// <summary>
    /// Writes the low 16 bits of value, high byte first. Callers pass ints and longs without range
    /// checks, so larger values are truncated.
    /// </summary>
    private static void WriteUInt16(MemoryStream ms, long value)
    {
        ms.WriteByte((byte)(value >> 8));
        ms.WriteByte((byte)value);
    }

    /// <summary>
    /// Reads two bytes from the stream as a big-endian value. RemapCompositeGlyph uses it on glyph
    /// bytes already copied into the output.
    /// </summary>
    private static ushort ReadUInt16(MemoryStream ms)
    {
        int hi = ms.ReadByte();
        int lo = ms.ReadByte();
        return (ushort)((hi << 8) + lo);
    }
    #endregion

    #region ReadHeader
    /// <summary>
    /// Lists every face without selecting one. Each entry gets that face's family names and the
    /// flags known after head. Those are only the bold and italic bits, because ParseTables is not
    /// run.
    /// </summary>
    public static SpriteImages[] ForProperty(CInt32Id data)
    {
        ManualMapper mapper = new ManualMapper(data, null);
        return mapper.ReadCollection();
    }

    private SpriteImages[] ReadCollection()
    {
        // Data.Concat(TTCF) is the test for a collection header. Otherwise the whole buffer is one
        // face at FontOffset 0.
        if (!Data.Concat(TTCF)) //version 1
        {
            ReadFontInfo();
            return new SpriteImages[] { new SpriteImages(familyNames, BlobStorage) };
        }

        // Collection header: face count at offset 8, then one 32-bit face offset per face starting
        // at offset 12.
        uint numFonts = GetUInt32(8);
        int ttcPos = 12;
        // Rejects counts whose offset array cannot fit: 3 faces need 12 + 3 * 4 = 24 bytes. The
        // long cast stops a large count from overflowing the product.
        if ((long)numFonts * 4 + ttcPos > Data.MapFunction)
        {
            PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);
        }
        SpriteImages[] result = new SpriteImages[(int)numFonts];
        for (uint i = 0; i < numFonts; i++)
        {
            // Each face's directory is read at its own offset. The shared fields are overwritten
            // per face, so each result is captured before the next iteration.
            FontOffset = GetUInt32(ttcPos);
            ReadFontInfo();
            result[(int)i] = new SpriteImages(familyNames, BlobStorage);
            ttcPos += 4;
        }
        return result;
    }

    /// <summary>
    /// Selects the first face whose family names include FontName, ignoring case, and fully parses
    /// it. If none matches, the fields keep the last scanned face's names and head data, and
    /// ParseTables never runs.
    /// </summary>
    private void ReadHeader(string FontName)
    {
        if (!Data.Concat(TTCF)) //version 1
        {
            ReadFontInfo();
            ParseTables();
            return;
        }

        uint numFonts = GetUInt32(8);
        int ttcPos = 12;
        for (uint i = 0; i < numFonts; i++)
        {
            FontOffset = GetUInt32(ttcPos);

            ReadFontInfo();
            foreach (string fName in familyNames)
            {
                if (string.Equals(fName, FontName, StringComparison.OrdinalIgnoreCase))
                {
                    ParseTables();
                    return;
                }
            }
            ttcPos += 4;
        }
    }

    /// <summary>
    /// Offset table layout: numTables at +4, then 16-byte records from +12 holding tag, checksum,
    /// offset and length. A repeated tag overwrites the earlier entry.
    /// </summary>
    private void ReadTableDirectory()
    {
        // Reset here because every face scanned starts a fresh descriptor. ParseHEAD and
        // ParseTables then OR bits into it.
        flags = 0;
        Tables = new ValueResolver();

        uint tableOffset = FontOffset + 12;
        for (int i = 0; i < GetNumTables(FontOffset); i++)
        {
            Tables[GetTableName(tableOffset)] = new MyBitVector(tableOffset, GetTableOffset(tableOffset));
            tableOffset += 16;
        }
    }

    /// <summary>
    /// Order matters. hhea comes before hmtx because ParseHMTX sizes its array from
    /// numberOfHMetrics. OS/2 comes after hhea so that its typographic metrics can override hhea's
    /// ascent, descent and line gap.
    /// </summary>
    private void ParseTables()
    {
        ParseHHEA();
        ParseCMAP();
        ParsePOST();
        ParseOS2();
        ParseHMTX();
    }

    /// <summary>
    /// The directory is read first because ParseNAME and ParseHEAD look up their tables in Tables.
    /// </summary>
    private void ReadFontInfo()
    {
        ReadTableDirectory();
        ParseNAME();
        ParseHEAD();
    }

    private ushort GetNumTables(uint off)
    {
        return GetUInt16(off + 4);
    }

    private uint GetTableTag(uint off)
    {
        return GetUInt32(off);
    }

    private uint GetTableOffset(uint off)
    {
        return GetUInt32(off + 8);
    }

    private uint GetTableLength(uint off)
    {
        return GetUInt32(off + 12);
    }
    #endregion

    /// <summary>
    /// Turns the 32-bit tag into four chars, high byte first. Each byte becomes the char with that
    /// code.
    /// </summary>
    private string GetTableName(uint pos)
    {
        uint u = GetTableTag(pos);
        return
            ((char)((u >> 24) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
            ((char)((u >> 16) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
            ((char)((u >> 8) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
            ((char)(u & 0xFF)).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Inverse of GetTableName into a byte buffer: each char's low byte goes to buffer[pos] through
    /// buffer[pos + 3]. A tag that is not exactly four chars raises an invalid-font error naming
    /// FontName.
    /// </summary>
    private static void WriteTag(string tag, byte[] buffer, int pos, string FontName)
    {
        if (tag.Length != 4)
        {
            PdfMessages.ThrowException(PdfErr.ErrInvalidFont, FontName);
        }

        for (int i = 0; i < 4; i++)
        {
            buffer[pos + i] = (byte)tag[i];
        }
    }

    /// <summary>
    /// Packs a four-char tag into a big-endian uint: "head" gives 0x68, 0x65, 0x61 and 0x64 shifted
    /// by 24, 16, 8 and 0, so 0x68656164.
    /// </summary>
    public static uint RemoveKey(string s, string FontName)
    {
        if (s.Length != 4)
        {
            PdfMessages.ThrowException(PdfErr.ErrInvalidFont, FontName);
        }

        uint val = 0;
        for (byte i = 0; i < s.Length; i++)
        {
            val |= (uint)(byte)s[i] << (byte)(24 - i * 8);
        }
        return val;
    }

    #region ParseNAME
    /// <summary>
    /// Name table header: record count at +2, string storage offset at +4. Records of 12 bytes from
    /// +6 hold platform, encoding, language, name id, length and offset. Each string sits at
    /// namePos + storage offset + record offset.
    /// </summary>
    private void ParseNAME()
    {
        long namePos = Tables["name"].UsingString;
        int namelen = GetUInt16(namePos + 2);
        int stringsAt = GetUInt16(namePos + 4);
        // Every name starts empty, so a face without a given record never keeps a value from a
        // face scanned earlier.
        postScriptName = string.Empty;
        familyName = string.Empty;
        subFamilyName = string.Empty;
        fullName = string.Empty;
        copyright = string.Empty;
        manufacturer = string.Empty;
        license = string.Empty;

        // These flags mark that a Windows Unicode string has been taken, so later Mac Roman
        // records for the same id stop replacing it. A Mac record that appears earlier in the
        // directory is stored first and then overwritten by the Windows one.
        bool PostUnicode = false;
        bool FamilyUnicode = false;
        bool SubFamilyUnicode = false;
        List<string> lfamilyNames = new List<string>();
        long dirpos = namePos + 6;
        for (int i = 0; i < namelen; i++)
        {
            int ID = GetUInt16(dirpos + 6);
            // Only the ids named in the switch are read. Other records are skipped, but dirpos
            // still advances past them.
            if (ID == 6 || ID == 1 || ID == 2 || ID == 3 || ID == 0 || ID == 8 || ID == 13)
            {
                int platform = GetUInt16(dirpos);
                int encoding = GetUInt16(dirpos + 2);
                int language = GetUInt16(dirpos + 4);
                int strlen = GetUInt16(dirpos + 8);
                int strpos = GetUInt16(dirpos + 10);

                // Windows Unicode records: only language 1033 entries set the single-valued
                // fields, but family records in every language feed lfamilyNames.
                if (platform == 3 && encoding == 1)
                {
                    switch (ID)
                    {
                        case 6: //PostScript name
                            if (language == 1033)
                            {
                                postScriptName = ReadUnicodeString(namePos + stringsAt + strpos, strlen);
                                PostUnicode = true;
                            }
                            break;
                        case 1: //Family name
                            {
                                string family = ReadUnicodeString(namePos + stringsAt + strpos, strlen);
                                // List.Contains compares ordinally and with case, so two names
                                // that differ only in case are both kept.
                                if (!lfamilyNames.Contains(family)) lfamilyNames.Add(family);
                                if (language == 1033)
                                {
                                    familyName = family;
                                    FamilyUnicode = true;
                                }
                            }
                            break;
                        case 2: //Subfamily name
                            if (language == 1033)
                            {
                                subFamilyName = ReadUnicodeString(namePos + stringsAt + strpos, strlen);
                                SubFamilyUnicode = true;
                            }
                            break;
                        case 3: //Full name
                            if (language == 1033)
                            {
                                fullName = ReadUnicodeString(namePos + stringsAt + strpos, strlen);
                                FamilyUnicode = true;
                            }
                            break;
                        case 0: //Copyright
                            if (language == 1033)
                            {
                                copyright = ReadUnicodeString(namePos + stringsAt + strpos, strlen);
                            }
                            break;
                        case 8: //Manufacturer
                            if (language == 1033)
                            {
                                manufacturer = ReadUnicodeString(namePos + stringsAt + strpos, strlen);
                            }
                            break;
                        case 13: //License
                            if (language == 1033)
                            {
                                license = ReadUnicodeString(namePos + stringsAt + strpos, strlen);
                            }
                            break;
                    }
                }

                // Mac Roman records are read as one byte per char. The family branch has no
                // language test, so every language's family name is collected, but only language 0
                // sets familyName.
                if (platform == 1 && encoding == 0) //mac:roman
                {
                    if (language == 0 && !PostUnicode && ID == 6)
                    {
                        postScriptName = ReadAsciiString(namePos + stringsAt + strpos, strlen);
                    }
                    else if (!FamilyUnicode && ID == 1)
                    {
                        string family = ReadAsciiString(namePos + stringsAt + strpos, strlen);
                        if (!lfamilyNames.Contains(family)) lfamilyNames.Add(family);
                        if (language == 0) familyName = family;
                    }

                    if (language == 0 && !SubFamilyUnicode && ID == 2)
                    {
                        subFamilyName = ReadAsciiString(namePos + stringsAt + strpos, strlen);
                    }
                    else if (language == 0 && !SubFamilyUnicode && ID == 3)
                    {
                        fullName = ReadAsciiString(namePos + stringsAt + strpos, strlen);
                    }

                    if (ID == 0 && String.IsNullOrEmpty(TryStart))
                    {
                        copyright = ReadAsciiString(namePos + stringsAt + strpos, strlen);
                    }

                    if (ID == 8 && String.IsNullOrEmpty(RenderResult))
                    {
                        manufacturer = ReadAsciiString(namePos + stringsAt + strpos, strlen);
                    }

                    if (ID == 13 && String.IsNullOrEmpty(CopiedFiles))
                    {
                        license = ReadAsciiString(namePos + stringsAt + strpos, strlen);
                    }
                }
            }
            dirpos += 12;
        }

        // This snapshot is used by ReadHeader for matching and by ReadCollection for its results.
        familyNames = lfamilyNames.ToArray();
    }
    #endregion

    #region ParseHEAD
    /// <summary>
    /// Reads unitsPerEm at +18, the four bounding-box values at +36 to +42, macStyle at +44 and
    /// indexToLocFormat at +50 of the head table.
    /// </summary>
    private void ParseHEAD()
    {
        long headPos = Tables["head"].UsingString;
        unitsPerEm = GetUInt16(headPos + 18);
        bbox.IdConvention = GetInt16(headPos + 36);
        bbox.HboxBottom = GetInt16(headPos + 38);
        bbox.HasXOffset = GetInt16(headPos + 40);
        bbox.TargetProperty = GetInt16(headPos + 42);

        ushort macStyle = GetUInt16(headPos + 44);
        // Only macStyle bits 0 and 1 are used, mapped to the descriptor bits named in the
        // comments. Other style bits are ignored.
        if ((macStyle & 0x01) != 0) flags |= 0x040000; //ForceBold
        if ((macStyle & 0x02) != 0) flags |= 0x000040; //Italic
        indexToLocFormat = GetUInt16(headPos + 50);
    }
    #endregion

    #region ParseHHEA
    /// <summary>
    /// hhea offsets: ascender +4, descender +6, line gap +8, long metric count +34. ParseOS2 may
    /// later replace the first three.
    /// </summary>
    private void ParseHHEA()
    {
        long hheaPos = Tables["hhea"].UsingString;
        numberOfHMetrics = GetUInt16(hheaPos + 34);
        ascent = GetInt16(hheaPos + 4);
        descent = GetInt16(hheaPos + 6);
        lineGap = GetInt16(hheaPos + 8);
    }
    #endregion

    #region ParseCMAP
    /// <summary>
    /// Walks the 8-byte encoding records from cmap+4, each holding platform, encoding and a 32-bit
    /// subtable offset relative to the cmap start. It keeps one offset per kind, and a later record
    /// of the same kind replaces an earlier one. -1 marks a kind not present.
    /// </summary>
    private void ParseCMAP()
    {
        long cmapPos = Tables["cmap"].UsingString;
        int numSubTables = GetUInt16(cmapPos + 2);
        long unicodePos = -1;
        long winUnicodePos = -1;
        long macRomanPos = -1;
        long winSymPos = -1;
        long winUnicodeFullPos = -1;
        long tblPos = cmapPos + 4;
        for (int i = 0; i < numSubTables; i++)
        {
            ushort platformId = GetUInt16(tblPos);
            int encodingId = GetUInt16(tblPos + 2);

            if (platformId == 3 && encodingId == 1) winUnicodePos = GetUInt32(tblPos + 4);
            if (platformId == 3 && encodingId == 10) winUnicodeFullPos = GetUInt32(tblPos + 4);
            if (platformId == 3 && encodingId == 0) winSymPos = GetUInt32(tblPos + 4); //win:sym
            // Platform 0 is accepted for any encoding id.
            if (platformId == 0) unicodePos = GetUInt32(tblPos + 4);                   //unicode
            if (platformId == 1 && encodingId == 0) macRomanPos = GetUInt32(tblPos + 4); //mac:roman

            tblPos += 8;
        }
        // A symbol subtable makes the font Symbolic even when a Unicode subtable is the one
        // loaded; otherwise the font is NonSymbolic. ParseOS2 may still add the Symbolic bit from
        // the family class.
        CalculateMapping(cmapPos, unicodePos, winUnicodePos, macRomanPos, winSymPos, winUnicodeFullPos);
        if (winSymPos > 0)
        {
            flags |= 0x000004; //Symbolic
            return;
        }

        flags |= 0x000020; //NonSymbolic
    }

    /// <summary>
    /// Loads at most one subtable, by priority: Windows full Unicode, Windows Unicode, Windows
    /// symbol, platform 0, then Mac Roman. Offsets are tested with &gt; 0, so a subtable at offset
    /// 0 counts as absent.
    /// </summary>
    private void CalculateMapping(long cmapPos, long unicodePos, long winUnicodePos, long macRomanPos, long winSymPos, long winUnicodeFullPos)
    {
        if (winUnicodeFullPos > 0)
        {
            ReadCmapSubtable(ref cmapWinUnicodeFull, cmapPos + winUnicodeFullPos, 0xFFFF);
            return;
        }

        if (winUnicodePos > 0)
        {
            ReadCmapSubtable(ref cmapWinUnicode, cmapPos + winUnicodePos, 0xFFFF);
            return;
        }

        if (winSymPos > 0)
        {
            // The 0xFF mask folds symbol codes to their low byte: a format 4 entry for 0xF041 is
            // stored under 0x41.
            ReadCmapSubtable(ref cmapWinSymbol, cmapPos + winSymPos, 0xFF);
            return;
        }

        if (cmapUnicode == null && unicodePos > 0)
        {
            ReadCmapSubtable(ref cmapUnicode, cmapPos + unicodePos, 0xFFFF);
            return;
        }

        if (cmapMacRoman == null && macRomanPos > 0)
        {
            ReadCmapSubtable(ref cmapMacRoman, cmapPos + macRomanPos, 0xFFFF);
            return;
        }
    }

    /// <summary>
    /// Formats other than 0, 4, 6 and 12 leave map null. IsAssignable and GetBrush then take their
    /// missing-glyph branches, and WriteSubsetTable omits cmap when no map is loaded.
    /// </summary>
    private void ReadCmapSubtable(ref ViewRenderer map, long pos, int charMask)
    {
        int format = GetInt16(pos);
        switch (format)
        {
            case 0:
                ReadCmapFormat0(ref map, pos);
                return;
            case 4:
                ReadCmapFormat4(ref map, pos, charMask);
                return;
            case 6:
                ReadCmapFormat6(ref map, pos);
                return;
            case 12:
                ReadCmapFormat12(ref map, pos);
                return;
        }
    }

    /// <summary>
    /// Format 0: 256 one-byte glyph ids follow the 6-byte header, so codes 0 to 255 all get an
    /// entry, glyph 0 included.
    /// </summary>
    private void ReadCmapFormat0(ref ViewRenderer map, long pos)
    {
        map = new ViewRenderer(256);
        for (int i = 0; i < 256; i++)
        {
            map[i] = (int)Data[pos + 6 + i];
        }
    }

    /// <summary>
    /// Format 4 layout from pos: segCountX2 at +6, the endCode array at +14, a 2-byte pad, then the
    /// startCode, idDelta and idRangeOffset arrays, each segCountX2 bytes. i steps by 2, so it is
    /// the byte offset inside every array.
    /// </summary>
    private void ReadCmapFormat4(ref ViewRenderer map, long pos, int charMask)
    {
        map = new ViewRenderer(0);
        int segCountX2 = GetUInt16(pos + 6);
        for (int i = 0; i < segCountX2; i += 2)
        {
            int endCode = GetUInt16(pos + 14 + i);
            int startCode = GetUInt16(pos + segCountX2 + 16 + i);
            // Absolute position of this segment's idRangeOffset entry. The glyph array is
            // addressed relative to this entry itself.
            int rangeOffsetPos = (int)pos + segCountX2 + segCountX2 + segCountX2 + 16 + i;
            int idRangeOffset = GetUInt16(rangeOffsetPos);
            int idDelta = GetInt16(pos + segCountX2 + segCountX2 + 16 + i);
            if (idRangeOffset != 0)
            {
                for (int c = startCode; c <= endCode; c++)
                {
                    // Worked case: idRangeOffset 6, with c two codes past startCode, gives
                    // rangeOffsetPos + 6 + 4.
                    int glyphPos = idRangeOffset + (c - startCode) * 2 + rangeOffsetPos;
                    int glyph;
                    // Positions at or past Data.MapFunction are treated as glyph 0, which is never
                    // stored.
                    if (glyphPos < Data.MapFunction)
                    {
                        glyph = GetUInt16(glyphPos);
                    }
                    else
                    {
                        glyph = 0;
                    }

                    // Glyph 0 means no glyph, so such codes get no entry. The delta is added,
                    // modulo 65536, only to a real glyph.
                    if (glyph > 0)
                    {
                        int newGlyph = (glyph + idDelta) & 0xFFFF;
                        if (newGlyph > 0)
                        {
                            map[c & charMask] = newGlyph;
                        }
                    }
                }
            }
            else
            {
                for (int c = startCode; c <= endCode; c++)
                {
                    // Direct mapping: code 65 with idDelta -29 gives glyph 36. A final segment
                    // 0xFFFF with delta 1 wraps to 0 and is not stored.
                    int newGlyph = (c + idDelta) & 0xFFFF;
                    if (newGlyph > 0)
                    {
                        map[c & charMask] = newGlyph;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Format 6: firstCode at +6, entryCount at +8, then entryCount 16-bit glyph ids. Code
    /// firstCode + i maps to entry i, zero glyphs included.
    /// </summary>
    private void ReadCmapFormat6(ref ViewRenderer map, long pos)
    {
        int firstCode = GetUInt16(pos + 6);
        int entryCount = GetUInt16(pos + 8);
        map = new ViewRenderer(entryCount);
        for (int i = 0; i < entryCount; i++)
        {
            map[firstCode + i] = (int)GetUInt16(pos + 10 + i * 2);
        }
    }

    /// <summary>
    /// Format 12: group count at +12, then 12-byte groups from +16 holding start code, end code and
    /// start glyph. No charMask is applied, so codes above 0xFFFF keep their full value.
    /// </summary>
    private void ReadCmapFormat12(ref ViewRenderer map, long pos)
    {
        map = new ViewRenderer(0);
        uint numGroups = GetUInt32(pos + 12);
        if (numGroups == 0) return;

        for (uint i = 0; i < numGroups; i++)
        {
            int startChar = GetInt32(pos + 16 + 12 * i);
            int endChar = GetInt32(pos + 16 + 4 + 12 * i);
            int startGlyph = GetInt32(pos + 16 + 8 + 12 * i);
            if (startChar < 0 || endChar > 0x10FFFF || startChar > endChar) continue; //outside the Unicode range.
            for (int c = startChar; c <= endChar; c++)
            {
                // Glyphs run consecutively across a group: start 0x1F600, end 0x1F602 and start
                // glyph 500 give glyphs 500, 501 and 502.
                map[c] = startGlyph + c - startChar;
            }
        }
    }
    #endregion

    #region POST
    /// <summary>
    /// post offsets: italic angle as 16.16 fixed at +4, underline position at +8, thickness at +10,
    /// fixed-pitch word at +12.
    /// </summary>
    private void ParsePOST()
    {
        long postPos = Tables["post"].UsingString;
        italicAngle = GetFixed(postPos + 4);
        underlinePosition = GetInt16(postPos + 8);
        underlineThickness = GetInt16(postPos + 10);
        uint isFixedPitch = GetUInt32(postPos + 12);
        // Only bit 0 of isFixedPitch is kept, so any odd value sets the FixedPitch bit.
        flags |= (byte)(isFixedPitch & 1); //FixedPitch
    }
    #endregion

    #region OS/2
    /// <summary>
    /// OS/2 is optional. Without it, UndoStack, the strikeout values and capHeight keep their prior
    /// values, and the hhea metrics stand.
    /// </summary>
    private void ParseOS2()
    {
        MyBitVector OS2Pos;
        if (!Tables.TryGetValue("OS/2", out OS2Pos)) return;

        long pos = OS2Pos.UsingString;
        ushort version = GetUInt16(pos);
        int fsType = GetUInt16(pos + 8);
        // Compares the whole fsType word, so 2 combined with any other bit leaves UndoStack false.
        UndoStack = fsType == 2; //Restricted license embedding
        strikeoutSize = GetInt16(pos + 26);
        strikeoutPosition = GetInt16(pos + 28);
        // Uses the high byte of sFamilyClass: 1 to 7 set Serif, 12 sets Symbolic, 10 sets Script.
        byte familyClass = (byte)(GetInt16(pos + 30) >> 8);
        if (familyClass < 8 && familyClass > 0) flags |= 0x000002; //Serif
        if (familyClass == 12) flags |= 0x000004; //Symbolic
        if (familyClass == 10) flags |= 0x000008; //Script

        // Typographic values replace hhea ones only with the expected sign: a positive ascender or
        // line gap, or a negative descender. A zero keeps the hhea value.
        int typoAscender = GetInt16(pos + 68);
        if (typoAscender > 0) ascent = typoAscender;

        int typoDescender = GetInt16(pos + 70);
        if (typoDescender < 0) descent = typoDescender;

        int typoLineGap = GetInt16(pos + 72);
        if (typoLineGap > 0) lineGap = typoLineGap;
        // capHeight is read only for version 2 and later, at +88. For older tables it keeps its
        // prior value, which is 0 for a new mapper.
        if (version > 1) capHeight = GetInt16(pos + 88);
    }
    #endregion

    #region HMTX
    /// <summary>
    /// hmtx starts with numberOfHMetrics 4-byte records of advance width and left side bearing.
    /// Only the width half is kept, so pos steps by 4.
    /// </summary>
    private void ParseHMTX()
    {
        long pos = Tables["hmtx"].UsingString;
        advanceWidths = new int[numberOfHMetrics];
        for (int i = 0; i < numberOfHMetrics; i++)
        {
            advanceWidths[i] = GetInt16(pos);
            pos += 4;
        }
    }
    #endregion

    #region KERN
    /// <summary>
    /// kern header: table count at +2, subtables from +4. Each subtable header has its length at
    /// +2, a format byte at +4 and coverage bits at +5, and curpos advances by that length.
    /// </summary>
    private void ParseKERN()
    {
        MyBitVector kernPos;
        if (!Tables.TryGetValue("kern", out kernPos)) return;

        long pos = kernPos.UsingString;
        int numTables = GetUInt16(pos + 2);
        long curpos = pos + 4;

        for (int i = 0; i < numTables; i++)
        {
            byte format = Data[curpos + 4];
            int coverage = Data[curpos + 5];
            int len = GetUInt16(curpos + 2);

            // Reads only format 0 subtables whose low two coverage bits are exactly 01, meaning
            // bit 0 is set and bit 1 is clear. Other subtables are skipped by their length.
            if (format == 0 && (coverage & 0x03) == 0x01)
            {
                ReadKernPairs(curpos + 6);
            }
            curpos += len;
        }
    }

    /// <summary>
    /// Each table is read at most once. The read methods assign a new object before checking
    /// whether the font has the table, so a missing or unsupported table still leaves a non-null,
    /// empty result.
    /// </summary>
    internal void EnsureBuffers()
    {
        if (gdef == null)
        {
            ReadGDEF();
        }

        if (gsub == null)
        {
            ReadGSUB();
        }

        if (gpos == null)
        {
            ReadGPOS();
        }
    }

    /// <summary>
    /// CorStepper is created before parsing, so a font without a kern table ends up with an empty
    /// collection and is never parsed again.
    /// </summary>
    internal void TestCode()
    {
        if (CorStepper == null)
        {
            CorStepper = new LoggerImpl();
            ParseKERN();
        }
    }

    /// <summary>
    /// Format 0 body: pair count, then three search words that the +8 skips. Each 6-byte pair holds
    /// left glyph, right glyph and a signed value. A repeated key keeps the last value.
    /// </summary>
    private void ReadKernPairs(long TableOffset)
    {
        int nPairs = GetUInt16(TableOffset);
        long pairPos = TableOffset + 8; //bypass tableHeader

        for (int i = 0; i < nPairs; i++)
        {
            CorStepper[GameObject.IsInsert(GetUInt16(pairPos), GetUInt16(pairPos + 2))] = (int)GetInt16(pairPos + 4);
            pairPos += 2 + 2 + 2;
        }
    }
    #endregion

    #region Layout tables
    /// <summary>
    /// GDEF is used only with major version 1 and minor 0 to 3. The glyph class definition offset
    /// at +4 is relative to the table start, and 0 means none.
    /// </summary>
    private void ReadGDEF()
    {
        gdef = new BrowserContext();
        MyBitVector gdefPos;
        if (!Tables.TryGetValue("GDEF", out gdefPos)) return;

        long pos = gdefPos.UsingString;

        if (GetUInt16(pos) != 1) //major version
        {
            return;
        }

        int minorVersion = GetUInt16(pos + 2);
        if (minorVersion != 0 && minorVersion != 1 && minorVersion != 2 && minorVersion != 3)
        {
            return;
        }

        int classDefPos = GetUInt16(pos + 4);
        if (classDefPos > 0)
        {
            gdef.HInstance = ReadClassDef(pos + classDefPos);
        }
    }

    private void ReadGSUB()
    {
        gsub = new UnaryPixelOps();
        ReadLayoutTable("GSUB", new Action<long, int, SetContentType, ushort>(ReadGsubSubtable), gsub);
    }

    private void ReadGPOS()
    {
        gpos = new ItemToMapDto();
        ReadLayoutTable("GPOS", new Action<long, int, SetContentType, ushort>(ReadGposSubtable), gpos);
    }

    /// <summary>
    /// Shared by GSUB and GPOS. The header must be major 1, minor 0 or 1; the script, feature and
    /// lookup list offsets at +4, +6 and +8 are relative to the table start. readSubtable decides
    /// how each lookup subtable is decoded.
    /// </summary>
    private void ReadLayoutTable(string tableName, Action<long, int, SetContentType, ushort> readSubtable, FacebookGraph layout)
    {
        MyBitVector table;
        if (!Tables.TryGetValue(tableName, out table)) return;

        long pos = table.UsingString;
        if (GetUInt16(pos) != 1) //major version
        {
            return;
        }

        int minorVersion = GetUInt16(pos + 2);
        if (minorVersion != 0 && minorVersion != 1)
        {
            return;
        }

        int scriptListOffset = GetUInt16(pos + 4);
        int featureListOffset = GetUInt16(pos + 6);
        int lookupListOffset = GetUInt16(pos + 8);
        ReadScriptList(pos + scriptListOffset, layout.SetCache);
        ReadFeatureList(pos + featureListOffset, layout.HalfEven);
        ReadLookupList(pos + lookupListOffset, layout.OneLineBlock, readSubtable);
    }

    /// <summary>
    /// Script list: a count, then 6-byte records of tag and offset from the list start. Records
    /// begin 2 bytes in, so record i sits at 2 + i * 6.
    /// </summary>
    private void ReadScriptList(long listPos, CommandC scripts)
    {
        int scriptCount = GetUInt16(listPos);
        scripts.SendGet(scriptCount);
        for (int i = 0; i < scriptCount; i++)
        {
            ReadScriptRecord(listPos, 2 + i * 6, scripts[i]);
        }
    }

    private void ReadScriptRecord(long listPos, long recordOffset, CorTokenType script)
    {
        script.VerFEBuild = GetUInt32(listPos + recordOffset);
        ushort scriptOffset = GetUInt16(listPos + recordOffset + 4);
        ReadDefaultLangSys(listPos + scriptOffset, script);
    }

    /// <summary>
    /// Only the default language system is read, from the script table's first word; a zero offset
    /// leaves the script with no features. LangSys layout: required feature index at +2, feature
    /// count at +4, indices from +6.
    /// </summary>
    private void ReadDefaultLangSys(long scriptPos, CorTokenType script)
    {
        int langSysOffset = GetUInt16(scriptPos);
        if (langSysOffset == 0) return;

        long langSysPos = scriptPos + langSysOffset;
        script.WriterField = GetUInt16(langSysPos + 2);
        ushort featureCount = GetUInt16(langSysPos + 4);
        ushort[] featureIndexes = new ushort[featureCount];
        for (int i = 0; i < featureCount; i++)
        {
            featureIndexes[i] = GetUInt16(langSysPos + 6 + i * 2);
        }
        script.LookupLabel(featureIndexes);
    }

    /// <summary>
    /// True once EnsureBuffers has run, whether or not the font has a GSUB table.
    /// </summary>
    internal bool GetTextLine()
    {
        return gsub != null;
    }

    /// <summary>
    /// Same layout as the script list: a count, then 6-byte tag-and-offset records, with offsets
    /// relative to listPos.
    /// </summary>
    private void ReadFeatureList(long listPos, RequestStream features)
    {
        int featureCount = GetUInt16(listPos);
        features.WriteStringTo(featureCount);
        for (int i = 0; i < featureCount; i++)
        {
            ReadFeatureRecord(listPos, 2 + i * 6, features[i]);
        }
    }

    private void ReadFeatureRecord(long listPos, long recordOffset, LogRecord feature)
    {
        feature.ShuttingDown = GetUInt32(listPos + recordOffset);
        ushort featureOffset = GetUInt16(listPos + recordOffset + 4);
        ReadFeature(listPos + featureOffset, feature);
    }

    /// <summary>
    /// When GSUB data is not loaded, RouteCache.IsIntermediate is called instead. EnsureBuffers
    /// reads GDEF before GSUB, so gdef is set whenever gsub was loaded through it.
    /// </summary>
    internal void DoMouseUp(CircularList RouteCache)
    {
        if (gsub == null)
        {
            RouteCache.IsIntermediate();
            return;
        }

        gsub.Mixins(RouteCache, gdef);
    }

    /// <summary>
    /// GPOS receives the hmtx advance widths along with the GDEF data. When GPOS is not loaded,
    /// IsIntermediate is called instead.
    /// </summary>
    internal void ReadValue(CircularList InQueryString)
    {
        if (gpos == null)
        {
            InQueryString.IsIntermediate();
            return;
        }

        gpos.WeakSubscribe(InQueryString, advanceWidths, 0, gdef);
    }

    /// <summary>
    /// Feature table: the parameters offset at +0 is skipped; the lookup count is at +2 and the
    /// lookup list indices start at +4.
    /// </summary>
    private void ReadFeature(long featurePos, LogRecord feature)
    {
        ushort lookupCount = GetUInt16(featurePos + 2);
        ushort[] lookupIndexes = new ushort[lookupCount];
        for (int i = 0; i < lookupCount; i++)
        {
            lookupIndexes[i] = GetUInt16(featurePos + 4 + i * 2);
        }
        feature.IsCommandFor(lookupIndexes);
    }

    /// <summary>
    /// Lookup list: a count, then 16-bit offsets relative to the list start.
    /// </summary>
    private void ReadLookupList(long listPos, GrantType lookups, Action<long, int, SetContentType, ushort> readSubtable)
    {
        int lookupCount = GetUInt16(listPos);
        lookups.ParseWith(lookupCount);
        for (int i = 0; i < lookupCount; i++)
        {
            int lookupOffset = GetUInt16(listPos + 2 + i * 2);
            ReadLookup(listPos + lookupOffset, lookups[i], readSubtable);
        }
    }

    /// <summary>
    /// Lookup header: type at +0, flag word at +2, subtable count at +4, subtable offsets from +6
    /// relative to the lookup. Codec starts as the declared type, and the extension readers replace
    /// it with the wrapped type.
    /// </summary>
    private void ReadLookup(long lookupPos, SetContentType lookup, Action<long, int, SetContentType, ushort> readSubtable)
    {
        ushort lookupType = GetUInt16(lookupPos);
        lookup.Codec = lookupType;
        lookup.NiCompiler = GetUInt16(lookupPos + 2);
        int subTableCount = GetUInt16(lookupPos + 4);
        lookup.OnPreviewKeyUp(subTableCount);
        for (int i = 0; i < subTableCount; i++)
        {
            ushort subTableOffset = GetUInt16(lookupPos + 6 + i * 2);
            readSubtable(lookupPos + subTableOffset, i, lookup, lookupType);
        }
    }
    #endregion

    #region GSUB
    /// <summary>
    /// The format word is read once here and passed to the readers that have more than one format.
    /// Lookup types not listed, such as 3, leave subtable slot index unset.
    /// </summary>
    private void ReadGsubSubtable(long tablePos, int index, SetContentType lookup, ushort lookupType)
    {
        ushort format = GetUInt16(tablePos);
        switch (lookupType)
        {
            case 1: //Single
                ReadSingleSubst(tablePos, index, lookup, format);
                return;
            case 2: //Multiple
                ReadMultipleSubst(tablePos, index, lookup);
                return;
            case 4: //Ligature
                ReadLigatureSubst(tablePos, index, lookup);
                return;
            case 5: //Context
                ReadContext(tablePos, index, lookup, format);
                return;
            case 6: //Chaining context
                ReadChainContext(tablePos, index, lookup, format);
                return;
            case 7: //Extension
                ReadGsubExtension(tablePos, index, lookup);
                return;
            case 8: //Reverse chaining
                ReadReverseChainSubst(tablePos, index, lookup);
                return;
        }
    }

    /// <summary>
    /// Format 1 stores one signed delta at +4 for all covered glyphs; format 2 stores one
    /// substitute per coverage index from +6. Each object is registered with FinalizeType before
    /// being filled, and other formats register nothing.
    /// </summary>
    private void ReadSingleSubst(long tablePos, int index, SetContentType lookup, ushort format)
    {
        switch (format)
        {
            case 1:
                {
                    DerivedEvent subst = new DerivedEvent();
                    lookup.FinalizeType(index, subst);
                    subst.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));
                    subst.PartitionKey = GetInt16(tablePos + 4);
                    return;
                }
            case 2:
                {
                    CrazyEncoder subst = new CrazyEncoder();
                    lookup.FinalizeType(index, subst);
                    subst.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));
                    int glyphCount = GetUInt16(tablePos + 4);
                    subst.CreateHandle(glyphCount);
                    for (int i = 0; i < glyphCount; i++)
                    {
                        subst.NormalIf3(i, GetInt16(tablePos + 6 + i * 2));
                    }
                    return;
                }
        }
    }

    /// <summary>
    /// Sequence offsets are relative to the subtable. Each sequence is a count followed by that
    /// many glyph ids, one sequence per coverage index.
    /// </summary>
    private void ReadMultipleSubst(long tablePos, int index, SetContentType lookup)
    {
        AssociationRow subst = new AssociationRow();
        lookup.FinalizeType(index, subst);
        subst.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));
        int sequenceCount = GetUInt16(tablePos + 4);
        subst.TestOneMaxKey(sequenceCount);
        for (int i = 0; i < sequenceCount; i++)
        {
            int sequenceOffset = GetUInt16(tablePos + 6 + i * 2);
            int glyphCount = GetUInt16(tablePos + sequenceOffset);
            ushort[] glyphs = new ushort[glyphCount];
            for (int k = 0; k < glyphCount; k++)
            {
                glyphs[k] = GetUInt16(tablePos + sequenceOffset + 2 + k * 2);
            }
            subst.CreateString(i, glyphs);
        }
    }

    /// <summary>
    /// Ligature set offsets are relative to the subtable, but ligature offsets are relative to
    /// their set, hence + ligSetOffset. The component count includes the covered first glyph, so
    /// only compCount - 1 ids follow: a count of 3 reads two.
    /// </summary>
    private void ReadLigatureSubst(long tablePos, int index, SetContentType lookup)
    {
        SurfaceDiff subst = new SurfaceDiff();
        lookup.FinalizeType(index, subst);
        subst.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));
        int ligSetCount = GetUInt16(tablePos + 4);
        subst.ExecuteAsync(ligSetCount);
        for (int i = 0; i < ligSetCount; i++)
        {
            int ligSetOffset = GetUInt16(tablePos + 6 + i * 2);
            int ligatureCount = GetUInt16(tablePos + ligSetOffset);
            subst.CreatePopup(i, ligatureCount);
            for (int k = 0; k < ligatureCount; k++)
            {
                int ligatureOffset = GetUInt16(tablePos + ligSetOffset + 2 + k * 2) + ligSetOffset;
                ushort ligGlyph = GetUInt16(tablePos + ligatureOffset);
                int compCount = GetUInt16(tablePos + ligatureOffset + 2);
                ushort[] components = new ushort[compCount - 1];
                for (int n = 0; n < compCount - 1; n++)
                {
                    components[n] = GetUInt16(tablePos + ligatureOffset + 4 + n * 2);
                }
                subst.TextSpecBasics(i, k, components, ligGlyph);
            }
        }
    }

    /// <summary>
    /// Context formats 1 and 2 share one reader; format 3 has its own. Other formats register
    /// nothing.
    /// </summary>
    private void ReadContext(long tablePos, int index, SetContentType lookup, ushort format)
    {
        switch (format)
        {
            case 1:
                ReadContextRules(tablePos, index, lookup, false);
                return;
            case 2:
                ReadContextRules(tablePos, index, lookup, true);
                return;
            case 3:
                ReadContextFormat3(tablePos, index, lookup);
                return;
        }
    }

    /// <summary>
    /// Format 2 carries a class definition offset at +4, which moves the rule set count and offsets
    /// two bytes later; extra adds those bytes. In class mode the input values are class numbers.
    /// </summary>
    private void ReadContextRules(long tablePos, int index, SetContentType lookup, bool classBased)
    {
        int extra = 0;
        OperationBase rules = new OperationBase(classBased);
        lookup.FinalizeType(index, rules);
        rules.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));
        if (classBased)
        {
            rules.ReverseKitchen(ReadClassDef(tablePos + GetUInt16(tablePos + 4)));
            extra = 2;
        }

        int ruleSetCount = GetUInt16(tablePos + extra + 4);
        rules.FindName(ruleSetCount);
        for (int i = 0; i < ruleSetCount; i++)
        {
            int ruleSetOffset = GetUInt16(tablePos + extra + 6 + i * 2);
            // A zero rule set offset means no rules for this coverage index or class, and the slot
            // is left unfilled.
            if (ruleSetOffset == 0) continue;

            int ruleCount = GetUInt16(tablePos + ruleSetOffset);
            rules.ShowNode(i, ruleCount);
            for (int k = 0; k < ruleCount; k++)
            {
                // Rule offsets are relative to their rule set, so ruleSetOffset is added to make
                // them relative to tablePos.
                int ruleOffset = GetUInt16(tablePos + ruleSetOffset + 2 + k * 2) + ruleSetOffset;
                ushort glyphCount = GetUInt16(tablePos + ruleOffset);
                int substCount = GetUInt16(tablePos + ruleOffset + 2);
                // The first input glyph is the covered one, so only glyphCount - 1 values follow.
                // The 4-byte lookup records start right after them.
                ushort[] input = new ushort[glyphCount - 1];
                for (int n = 0; n < glyphCount - 1; n++)
                {
                    input[n] = GetUInt16(tablePos + ruleOffset + 4 + n * 2);
                }

                long substPos = tablePos + ruleOffset + 4 + (glyphCount - 1) * 2;
                PlaceGeoJson[] substs = new PlaceGeoJson[substCount];
                for (int n = 0; n < substCount; n++)
                {
                    substs[n].YySindex = GetUInt16(substPos + n * 4);
                    substs[n].MainWindow = GetUInt16(substPos + n * 4 + 2);
                }
                rules.UpdateTrigger(i, k, null, input, null, substs);
            }
        }
    }

    /// <summary>
    /// Format 3: glyph count at +2, record count at +4, then one coverage offset per position from
    /// +6 relative to the subtable, followed by the lookup records.
    /// </summary>
    private void ReadContextFormat3(long tablePos, int index, SetContentType lookup)
    {
        ScriptPack rule = new ScriptPack();
        lookup.FinalizeType(index, rule);
        int glyphCount = GetUInt16(tablePos + 2);
        rule.ParseThenBy(glyphCount);
        for (int i = 0; i < glyphCount; i++)
        {
            long coverageOffset = GetUInt16(tablePos + 6 + i * 2);
            rule.ReplaceText(i, ReadCoverage(tablePos + coverageOffset));
        }

        long substPos = tablePos + 6 + glyphCount * 2;
        int substCount = GetUInt16(tablePos + 4);
        rule.HasModifierKey(substCount);
        ReadSubstLookupRecords(new Action<int, PlaceGeoJson>(rule.IsValidUri), substPos, substCount);
    }

    private void ReadChainContext(long tablePos, int index, SetContentType lookup, ushort format)
    {
        switch (format)
        {
            case 1:
                ReadChainContextRules(tablePos, index, lookup, false);
                return;
            case 2:
                ReadChainContextRules(tablePos, index, lookup, true);
                return;
            case 3:
                ReadChainContextFormat3(tablePos, index, lookup);
                return;
        }
    }

    /// <summary>
    /// Class-based chaining has three class definitions: backtrack at +4, input at +6 and lookahead
    /// at +8, so the counts move six bytes. The input one goes to ReverseKitchen, as it does in
    /// ReadContextRules.
    /// </summary>
    private void ReadChainContextRules(long tablePos, int index, SetContentType lookup, bool classBased)
    {
        int extra = 0;
        OperationBase rules = new OperationBase(classBased);
        lookup.FinalizeType(index, rules);
        rules.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));
        if (classBased)
        {
            rules.CreateStream(ReadClassDef(tablePos + GetUInt16(tablePos + 4)));
            rules.ReverseKitchen(ReadClassDef(tablePos + GetUInt16(tablePos + 6)));
            rules.AddEffect(ReadClassDef(tablePos + GetUInt16(tablePos + 8)));
            extra = 6;
        }

        int ruleSetCount = GetUInt16(tablePos + extra + 4);
        rules.FindName(ruleSetCount);
        for (int i = 0; i < ruleSetCount; i++)
        {
            int ruleSetOffset = GetUInt16(tablePos + extra + 6 + i * 2);
            if (ruleSetOffset == 0) continue;

            int ruleCount = GetUInt16(tablePos + ruleSetOffset);
            rules.ShowNode(i, ruleCount);
            for (int k = 0; k < ruleCount; k++)
            {
                int ruleOffset = GetUInt16(tablePos + ruleSetOffset + 2 + k * 2) + ruleSetOffset;
                long rulePos = tablePos + ruleOffset;

                // A chained rule is four counted arrays in a row: backtrack, input without its
                // first glyph, lookahead, then lookup records. With one backtrack glyph, two input
                // glyphs and no lookahead, input starts at rulePos + 4, lookahead at rulePos + 8
                // and records at rulePos + 10.
                ushort backtrackCount = GetUInt16(rulePos);
                ushort[] backtrack = new ushort[backtrackCount];
                for (int n = 0; n < backtrackCount; n++)
                {
                    backtrack[n] = GetUInt16(rulePos + 2 + n * 2);
                }

                long inputPos = rulePos + 2 + backtrackCount * 2;
                ushort inputCount = GetUInt16(inputPos);
                ushort[] input = new ushort[inputCount - 1];
                for (int n = 0; n < inputCount - 1; n++)
                {
                    input[n] = GetUInt16(inputPos + 2 + n * 2);
                }

                long lookaheadPos = inputPos + 2 + (inputCount - 1) * 2;
                ushort lookaheadCount = GetUInt16(lookaheadPos);
                ushort[] lookahead = new ushort[lookaheadCount];
                for (int n = 0; n < lookaheadCount; n++)
                {
                    lookahead[n] = GetUInt16(lookaheadPos + 2 + n * 2);
                }

                long substPos = lookaheadPos + 2 + lookaheadCount * 2;
                ushort substCount = GetUInt16(substPos);
                PlaceGeoJson[] substs = new PlaceGeoJson[substCount];
                for (int n = 0; n < substCount; n++)
                {
                    substs[n].YySindex = GetUInt16(substPos + 2 + n * 4);
                    substs[n].MainWindow = GetUInt16(substPos + 2 + n * 4 + 2);
                }
                rules.UpdateTrigger(i, k, backtrack, input, lookahead, substs);
            }
        }
    }

    /// <summary>
    /// Format 3 lists coverage offsets instead of glyphs. Every offset is relative to the subtable
    /// start, not to the array holding it.
    /// </summary>
    private void ReadChainContextFormat3(long tablePos, int index, SetContentType lookup)
    {
        ScriptPack rule = new ScriptPack();
        lookup.FinalizeType(index, rule);

        int backtrackCount = GetUInt16(tablePos + 2);
        rule.GetInt32(backtrackCount);
        for (int i = 0; i < backtrackCount; i++)
        {
            long coverageOffset = GetUInt16(tablePos + 4 + i * 2);
            rule.EnsureDBSetup(i, ReadCoverage(tablePos + coverageOffset));
        }

        long inputPos = tablePos + 4 + backtrackCount * 2;
        int inputCount = GetUInt16(inputPos);
        rule.ParseThenBy(inputCount);
        for (int i = 0; i < inputCount; i++)
        {
            long coverageOffset = GetUInt16(inputPos + 2 + i * 2);
            rule.ReplaceText(i, ReadCoverage(tablePos + coverageOffset));
        }

        long lookaheadPos = inputPos + 2 + inputCount * 2;
        int lookaheadCount = GetUInt16(lookaheadPos);
        rule.TestDivide(lookaheadCount);
        for (int i = 0; i < lookaheadCount; i++)
        {
            long coverageOffset = GetUInt16(lookaheadPos + 2 + i * 2);
            rule.WriteBuffer(i, ReadCoverage(tablePos + coverageOffset));
        }

        long substPos = lookaheadPos + 2 + lookaheadCount * 2;
        int substCount = GetUInt16(substPos);
        rule.HasModifierKey(substCount);
        // substPos + 2 steps over the record count that precedes the lookup records.
        ReadSubstLookupRecords(new Action<int, PlaceGeoJson>(rule.IsValidUri), substPos + 2, substCount);
    }

    /// <summary>
    /// Extension layout: the wrapped lookup type at +2 and a 32-bit offset at +4 from this
    /// subtable. A wrapped type 7 is refused, so an extension cannot lead to another extension.
    /// </summary>
    private void ReadGsubExtension(long tablePos, int index, SetContentType lookup)
    {
        ushort extensionType = GetUInt16(tablePos + 2);
        if (extensionType == 7) return;

        lookup.Codec = extensionType;
        long extensionOffset = GetUInt32(tablePos + 4);
        ReadGsubSubtable(tablePos + extensionOffset, index, lookup, extensionType);
    }

    private void ReadReverseChainSubst(long tablePos, int index, SetContentType lookup)
    {
        CompileAsset subst = new CompileAsset();
        lookup.FinalizeType(index, subst);
        subst.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));

        int backtrackCount = GetUInt16(tablePos + 4);
        subst.AddSecondary(backtrackCount);
        for (int i = 0; i < backtrackCount; i++)
        {
            long coverageOffset = GetUInt16(tablePos + 6 + i * 2);
            subst.IsAutoInc(i, ReadCoverage(tablePos + coverageOffset));
        }

        long lookaheadPos = tablePos + 6 + backtrackCount * 2;
        int lookaheadCount = GetUInt16(lookaheadPos);
        subst.LeftJoin(lookaheadCount);
        for (int i = 0; i < lookaheadCount; i++)
        {
            long coverageOffset = GetUInt16(lookaheadPos + 2 + i * 2);
            subst.DefineCtor(i, ReadCoverage(tablePos + coverageOffset));
        }

        long glyphCountPos = lookaheadPos + 2 + lookaheadCount * 2;
        int glyphCount = GetUInt16(glyphCountPos);
        subst.ScaleSize(glyphCount);
        for (int i = 0; i < glyphCount; i++)
        {
            subst.Because(i, GetUInt16(glyphCountPos + 2 + i * 2));
        }
    }

    /// <summary>
    /// Each record is 4 bytes: a sequence index, then a lookup list index.
    /// </summary>
    private void ReadSubstLookupRecords(Action<int, PlaceGeoJson> setRecord, long recordsPos, int recordCount)
    {
        for (int i = 0; i < recordCount; i++)
        {
            PlaceGeoJson record = default(PlaceGeoJson);
            record.YySindex = GetUInt16(recordsPos + i * 4);
            record.MainWindow = GetUInt16(recordsPos + i * 4 + 2);
            setRecord(i, record);
        }
    }
    #endregion

    #region GPOS
    /// <summary>
    /// GPOS context types 7 and 8 reuse the GSUB context readers, whose records share the same
    /// layout. MarkToMark reuses the MarkToBase reader with the flag set.
    /// </summary>
    private void ReadGposSubtable(long tablePos, int index, SetContentType lookup, ushort lookupType)
    {
        ushort format = GetUInt16(tablePos);
        switch (lookupType)
        {
            case 1: //Single
                ReadSinglePos(tablePos, index, lookup, format);
                return;
            case 2: //Pair
                ReadPairPos(tablePos, index, lookup, format);
                return;
            case 3: //Cursive
                ReadCursivePos(tablePos, index, lookup);
                return;
            case 4: //MarkToBase
                ReadMarkToBasePos(tablePos, index, lookup, false);
                return;
            case 5: //MarkToLigature
                ReadMarkToLigaturePos(tablePos, index, lookup);
                return;
            case 6: //MarkToMark
                ReadMarkToBasePos(tablePos, index, lookup, true);
                return;
            case 7: //Context
                ReadContext(tablePos, index, lookup, format);
                return;
            case 8: //Chaining context
                ReadChainContext(tablePos, index, lookup, format);
                return;
            case 9: //Extension
                ReadGposExtension(tablePos, index, lookup);
                return;
        }
    }

    /// <summary>
    /// The value format word comes first; the data that follows holds only the fields that word
    /// selects.
    /// </summary>
    private RetryEx ReadValueRecord(long tablePos)
    {
        RetryEx retVal = default(RetryEx);
        retVal.CompletedDel = (DockItem)GetUInt16(tablePos);
        ReadValueRecordData(tablePos + 2, ref retVal);

        return retVal;
    }

    /// <summary>
    /// Reads the flagged fields in the order tested, two bytes each, so offset counts the fields
    /// that came before. With the first and third flags set, the third field is read at pos + 2.
    /// </summary>
    private void ReadValueRecordData(long pos, ref RetryEx valueRecord)
    {
        int offset = 0;
        if (valueRecord.SetupState)
        {
            valueRecord.AssemblyList = GetInt16(pos + offset);
            offset += 2;
        }
        if (valueRecord.PrefixString)
        {
            valueRecord.Sequences = GetInt16(pos + offset);
            offset += 2;
        }
        if (valueRecord.PropertyNotSet)
        {
            valueRecord.Chosen = GetInt16(pos + offset);
            offset += 2;
        }
        if (valueRecord.PrefSize)
        {
            valueRecord.FakeDnsIpsEnv = GetInt16(pos + offset);
            offset += 2;
        }
    }

    /// <summary>
    /// Anchor offsets are relative to parentPos, and 0 means no anchor, returning PosDouble.Chunk0.
    /// x is at +2 and y at +4. One extra word at +8 is read only for the SafeMode.FHasLongJmp
    /// format.
    /// </summary>
    private PosDouble ReadAnchor(long parentPos, ushort anchorOffset)
    {
        if (anchorOffset == 0) return PosDouble.Chunk0;
        PosDouble anchor = default(PosDouble);
        anchor.IsNull = (SafeMode)GetUInt16(parentPos + anchorOffset);
        anchor.RewritePath = GetInt16(parentPos + anchorOffset + 2);
        anchor.Unique = GetInt16(parentPos + anchorOffset + 4);
        if (anchor.IsNull == SafeMode.FHasLongJmp)
        {
            anchor.StateNormal = GetUInt16(parentPos + anchorOffset + 8);
        }

        return anchor;
    }

    /// <summary>
    /// Mark array: a count, then 4-byte records of mark class and anchor offset. The anchor offsets
    /// are relative to the mark array start.
    /// </summary>
    private TFontFaceInfo[] ReadMarkArray(long markArrayPos)
    {
        ushort markCount = GetUInt16(markArrayPos);
        long recordPos = markArrayPos + 2;

        TFontFaceInfo[] retVal = new TFontFaceInfo[markCount];

        for (int i = 0; i < markCount; i++)
        {
            retVal[i].Arity = GetUInt16(recordPos);
            retVal[i].HeaderName = ReadAnchor(markArrayPos, GetUInt16(recordPos + 2));
            recordPos += 4;
        }

        return retVal;
    }

    #region single
    private void ReadSinglePos(long tablePos, int index, SetContentType lookup, ushort format)
    {
        switch (format)
        {
            case 1: //SinglePosFormat1
                ReadSinglePosFormat1(tablePos, index, lookup);
                return;

            case 2: //SinglePosFormat2
                ReadSinglePosFormat2(tablePos, index, lookup);
                return;
        }
    }

    /// <summary>
    /// Format 1 applies one value record, read at +4 together with its format word, to every
    /// covered glyph.
    /// </summary>
    private void ReadSinglePosFormat1(long tablePos, int index, SetContentType lookup)
    {
        AssetLink singlePos = new AssetLink();
        lookup.FinalizeType(index, singlePos);
        singlePos.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));
        singlePos.OneMillis = ReadValueRecord(tablePos + 4);
    }

    /// <summary>
    /// Format 2 has one value format at +4 shared by all records. It is copied into each record
    /// before ReadValueRecordData, which needs it to know which fields exist. valueSize, from
    /// RetryEx.ToSingleLine, steps between records.
    /// </summary>
    private void ReadSinglePosFormat2(long tablePos, int index, SetContentType lookup)
    {
        PartitionState singlePos = new PartitionState();
        lookup.FinalizeType(index, singlePos);

        singlePos.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));
        DockItem valueFormat = (DockItem)GetUInt16(tablePos + 4);
        int valueSize = RetryEx.ToSingleLine(valueFormat);

        int valueCount = GetUInt16(tablePos + 6);
        singlePos.PlaceHolder1 = new RetryEx[valueCount];
        long valuePos = tablePos + 8;

        for (int j = 0; j < valueCount; j++)
        {
            singlePos.PlaceHolder1[j].CompletedDel = valueFormat;
            ReadValueRecordData(valuePos, ref singlePos.PlaceHolder1[j]);
            valuePos += valueSize;
        }
    }
    #endregion

    #region pair
    private void ReadPairPos(long tablePos, int index, SetContentType lookup, ushort format)
    {
        switch (format)
        {
            case 1: //PairPosFormat1
                ReadPairPosFormat1(tablePos, index, lookup);
                return;

            case 2: //PairPosFormat2
                ReadPairPosFormat2(tablePos, index, lookup);
                return;
        }
    }

    /// <summary>
    /// Pair set offsets are relative to the subtable. A pair value record is the second glyph
    /// followed by the first and second value records: with 2 bytes for value one and none for
    /// value two, each record is 4 bytes.
    /// </summary>
    private void ReadPairPosFormat1(long tablePos, int index, SetContentType lookup)
    {
        BlobContext pairs = new BlobContext();
        lookup.FinalizeType(index, pairs);
        pairs.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));
        DockItem valueFormat1 = (DockItem)GetUInt16(tablePos + 4);
        DockItem valueFormat2 = (DockItem)GetUInt16(tablePos + 6);

        int pairSetCount = GetUInt16(tablePos + 8);
        pairs.TriggersFired(pairSetCount);

        for (int i = 0; i < pairSetCount; i++)
        {
            int pairSetOffset = GetUInt16(tablePos + 10 + i * 2);
            long pairSet = tablePos + pairSetOffset;

            int pairValueCount = GetUInt16(pairSet);
            pairs.WhenTransform(i, pairValueCount);
            long pairValue = pairSet + 2;

            int un1Size = RetryEx.ToSingleLine(valueFormat1);
            int pairValueSize = 2 + un1Size + RetryEx.ToSingleLine(valueFormat2);

            for (int j = 0; j < pairValueCount; j++)
            {
                pairs.JobType[i][j].TheHttpWriter = GetUInt16(pairValue);

                pairs.JobType[i][j].AsyncOneWay.CompletedDel = valueFormat1;
                pairs.JobType[i][j].Changes.CompletedDel = valueFormat2;

                ReadValueRecordData(pairValue + 2, ref pairs.JobType[i][j].AsyncOneWay);
                ReadValueRecordData(pairValue + 2 + un1Size, ref pairs.JobType[i][j].Changes);
                pairValue += pairValueSize;
            }
        }
    }

    /// <summary>
    /// Class pair records carry no second glyph, hence TheHttpWriter 0. They are stored
    /// class1-major without gaps from +16: 2 first classes and 3 second classes with 4-byte records
    /// take 24 bytes.
    /// </summary>
    private void ReadPairPosFormat2(long tablePos, int index, SetContentType lookup)
    {
        BlobContext pairs = new BlobContext();
        lookup.FinalizeType(index, pairs);
        pairs.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));

        DockItem tableOne = (DockItem)GetUInt16(tablePos + 4);
        DockItem tableTwo = (DockItem)GetUInt16(tablePos + 6);

        // Class definition one is at +8 and class definition two at +10, both relative to the
        // subtable.
        pairs.MakeRequest(ReadClassDef(tablePos + GetUInt16(tablePos + 8)));
        pairs.TestTicks(ReadClassDef(tablePos + GetUInt16(tablePos + 10)));

        int pair1Count = GetUInt16(tablePos + 12);
        int pair2Count = GetUInt16(tablePos + 14);

        int un1Size = RetryEx.ToSingleLine(tableOne);
        int pairs1Size = un1Size + RetryEx.ToSingleLine(tableTwo);

        pairs.TriggersFired(pair1Count);
        long pairPos = tablePos + 16;
        for (int i = 0; i < pair1Count; i++)
        {
            pairs.WhenTransform(i, pair2Count);

            for (int j = 0; j < pair2Count; j++)
            {
                pairs.JobType[i][j].TheHttpWriter = 0;
                pairs.JobType[i][j].AsyncOneWay.CompletedDel = tableOne;
                pairs.JobType[i][j].Changes.CompletedDel = tableTwo;

                ReadValueRecordData(pairPos, ref pairs.JobType[i][j].AsyncOneWay);
                ReadValueRecordData(pairPos + un1Size, ref pairs.JobType[i][j].Changes);

                pairPos += pairs1Size;
            }
        }
    }
    #endregion

    #region cursive
    /// <summary>
    /// Each 4-byte record holds entry and exit anchor offsets relative to the subtable start. A
    /// zero offset yields PosDouble.Chunk0.
    /// </summary>
    private void ReadCursivePos(long tablePos, int index, SetContentType lookup)
    {
        DualConverter cursive = new DualConverter();
        lookup.FinalizeType(index, cursive);

        cursive.NewBsonBoolean = ReadCoverage(tablePos + GetUInt16(tablePos + 2));

        int recordCnt = GetUInt16(tablePos + 4);
        cursive.EvenSecondDate(recordCnt);

        long recordOffset = tablePos + 6;
        for (int i = 0; i < recordCnt; i++)
        {
            cursive.UrlFor(i, ReadAnchor(tablePos, GetUInt16(recordOffset)));
            cursive.IAmSomeMethod(i, ReadAnchor(tablePos, GetUInt16(recordOffset + 2)));
            recordOffset += 4;
        }
    }
    #endregion

    #region mark
    /// <summary>
    /// Mark coverage at +2, base coverage at +4, class count at +6, mark array at +8, base array at
    /// +10. The base array is a count, then classCount anchor offsets per base relative to its
    /// start: 3 bases and 2 classes give 6 offsets.
    /// </summary>
    private void ReadMarkToBasePos(long tablePos, int index, SetContentType lookup, bool markToMark)
    {
        RefTypeExpr markPos = new RefTypeExpr(markToMark);
        lookup.FinalizeType(index, markPos);
        markPos.CommandCaches = ReadCoverage(tablePos + GetUInt16(tablePos + 2));
        markPos.KeyboardId = ReadCoverage(tablePos + GetUInt16(tablePos + 4));

        int classCount = GetUInt16(tablePos + 6);

        markPos.InputType(ReadMarkArray(tablePos + GetUInt16(tablePos + 8)));

        long baseArrayStart = tablePos + GetUInt16(tablePos + 10);
        long arrayPos = baseArrayStart;
        int baseCount = GetUInt16(arrayPos);

        arrayPos += 2;
        markPos.HandleSubCount(baseCount);

        for (int i = 0; i < baseCount; i++)
        {
            markPos.CreateTable(i, classCount);
            for (int row = 0; row < classCount; row++)
            {
                markPos.CloseElement(i, row, ReadAnchor(baseArrayStart, GetUInt16(arrayPos)));
                arrayPos += 2;
            }
        }
    }
    #endregion

    #region ligatures
    /// <summary>
    /// The ligature array holds offsets to attach tables, relative to its own start. Each attach
    /// table has a component count, then componentCount * classCount anchor offsets relative to
    /// itself.
    /// </summary>
    private void ReadMarkToLigaturePos(long tablePos, int index, SetContentType lookup)
    {
        EventBus ligPos = new EventBus();
        lookup.FinalizeType(index, ligPos);
        ligPos.OldGossip = ReadCoverage(tablePos + GetUInt16(tablePos + 2));
        ligPos.Mutator = ReadCoverage(tablePos + GetUInt16(tablePos + 4));

        int classCount = GetUInt16(tablePos + 6);
        ligPos.Relocate(ReadMarkArray(tablePos + GetUInt16(tablePos + 8)));

        long ligArrayStart = tablePos + GetUInt16(tablePos + 10);
        long arrayPos = ligArrayStart;
        int ligatureCount = GetUInt16(arrayPos);
        arrayPos += 2;
        ligPos.ExpandCapacity(ligatureCount);
        for (int i = 0; i < ligatureCount; i++)
        {
            ushort attachOffset = GetUInt16(arrayPos);
            arrayPos += 2;

            long attachStart = ligArrayStart + attachOffset;
            long classPos = attachStart;

            ushort componentCount = GetUInt16(classPos);
            classPos += 2;
            ligPos.GetBackend(i, componentCount);

            for (int j = 0; j < componentCount; j++)
            {
                ligPos.ExpandNodes(i, j, classCount);
                for (int k = 0; k < classCount; k++)
                {
                    ligPos.EndSession(i, j, k, ReadAnchor(attachStart, GetUInt16(classPos)));
                    classPos += 2;
                }
            }
        }
    }
    #endregion

    #region extension
    /// <summary>
    /// A wrapped type 9 is refused, so an extension cannot lead to another extension. Otherwise
    /// Codec takes the wrapped type and the 32-bit offset at +4 is followed.
    /// </summary>
    private void ReadGposExtension(long tablePos, int index, SetContentType lookup)
    {
        ushort extensionType = GetUInt16(tablePos + 2);
        if (extensionType == 9) return;

        lookup.Codec = extensionType;
        long extensionOffset = GetUInt32(tablePos + 4);
        ReadGposSubtable(tablePos + extensionOffset, index, lookup, extensionType);
    }
    #endregion
    #endregion

    #region Coverage and classes
    /// <summary>
    /// Returns null for formats other than 1 and 2, and callers store that null as is.
    /// </summary>
    private ExprClass ReadCoverage(long coveragePos)
    {
        switch (GetUInt16(coveragePos))
        {
            case 1:
                return ReadCoverageFormat1(coveragePos);
            case 2:
                return ReadCoverageFormat2(coveragePos);
        }
        return null;
    }

    /// <summary>
    /// Format 1: a count at +2, then glyph ids from +4, where each glyph's position in the list is
    /// its coverage index.
    /// </summary>
    private LeafMethodList ReadCoverageFormat1(long coveragePos)
    {
        int glyphCount = GetUInt16(coveragePos + 2);
        LeafMethodList coverage = new LeafMethodList();
        coverage.InsertRange(glyphCount);

        for (int i = 0; i < glyphCount; i++)
        {
            coverage.HasNestedTypes(i, GetUInt16(coveragePos + 4 + i * 2));
        }

        return coverage;
    }

    /// <summary>
    /// Format 2: a range count at +2, then 6-byte ranges of start glyph, end glyph and start
    /// coverage index.
    /// </summary>
    private BsonTrie ReadCoverageFormat2(long coveragePos)
    {
        int rangeCount = GetUInt16(coveragePos + 2);
        BsonTrie coverage = new BsonTrie();
        coverage.Magnitude(rangeCount);

        for (int i = 0; i < rangeCount; i++)
        {
            coverage.TestBadDivides(i, GetUInt16(coveragePos + 4 + i * 6),
                GetUInt16(coveragePos + 4 + i * 6 + 2),
                GetUInt16(coveragePos + 4 + i * 6 + 4));
        }

        return coverage;
    }

    /// <summary>
    /// Returns null for formats other than 1 and 2.
    /// </summary>
    private ModuleMetadata ReadClassDef(long classDefPos)
    {
        switch (GetUInt16(classDefPos))
        {
            case 1:
                return ReadClassDefFormat1(classDefPos);
            case 2:
                return ReadClassDefFormat2(classDefPos);
        }
        return null;
    }

    /// <summary>
    /// Format 1: one 16-bit class for each of glyphCount consecutive glyphs, beginning at
    /// startGlyph.
    /// </summary>
    private ModuleMetadata ReadClassDefFormat1(long classDefPos)
    {
        ushort startGlyph = GetUInt16(classDefPos + 2);
        int glyphCount = GetUInt16(classDefPos + 4);

        Indexed classDef = new Indexed();
        classDef.ContactsCreate = startGlyph;
        classDef.AddChild(glyphCount);

        for (int i = 0; i < glyphCount; i++)
        {
            classDef.EnsureSize(i, GetUInt16(classDefPos + 6 + i * 2));
        }
        return classDef;
    }

    /// <summary>
    /// Format 2: a range count at +2, then 6-byte ranges of start glyph, end glyph and class.
    /// </summary>
    private ModuleMetadata ReadClassDefFormat2(long classDefPos)
    {
        int rangeCount = GetUInt16(classDefPos + 2);
        ActivityDay classDef = new ActivityDay();
        classDef.AddLocal(rangeCount);

        for (int i = 0; i < rangeCount; i++)
        {
            classDef.IsLiteralMatch(i, GetUInt16(classDefPos + 4 + i * 6),
                GetUInt16(classDefPos + 4 + i * 6 + 2),
                GetUInt16(classDefPos + 4 + i * 6 + 4));
        }

        return classDef;
    }
    #endregion

    #region Calc
    /// <summary>
    /// Scales a width in font units to 1000 units per em: 1024 with unitsPerEm 2048 gives 500.
    /// </summary>
    public double HtmlEncode(int glyphIndex)
    {
        return GameObject.IsComImport(glyphIndex, advanceWidths) * 1000.0 / IgnoreFailures;
    }

    /// <summary>
    /// Answers from the first loaded map, in the same order GetBrush uses, with no fallback.
    /// Returns false when no map is loaded.
    /// </summary>
    public bool IsAssignable(int p)
    {
        if (cmapWinUnicodeFull != null)
        {
            if (!cmapWinUnicodeFull.ContainsKey(p))
            {
                return false;
            }
            return true;
        }

        if (cmapWinUnicode != null)
        {
            if (!cmapWinUnicode.ContainsKey(p))
            {
                return false;
            }
            return true;
        }

        if (cmapWinSymbol != null)
        {
            if (!cmapWinSymbol.ContainsKey(p))
            {
                return false;
            }
            return true;
        }

        if (cmapUnicode != null)
        {
            if (!cmapUnicode.ContainsKey(p))
            {
                return false;
            }
            return true;
        }

        if (cmapMacRoman != null)
        {
            if (!cmapMacRoman.ContainsKey(p))
            {
                return false;
            }
            return true;
        }

        return false;
    }

    #region GetGlyph
    /// <summary>
    /// Same as GetBrush with fallback allowed.
    /// </summary>
    public int BeforeStop(int ch, bool reportMissing, TPdfType fallbackType, HashSet<int> reportedChars)
    {
        return GetBrush(ch, reportMissing, true, fallbackType, reportedChars);
    }

    /// <summary>
    /// With fallback allowed, code 31 is drawn with the space glyph. The nested call disables both
    /// fallback and reporting, so it cannot loop.
    /// </summary>
    public int GetBrush(int ch, bool reportMissing, bool allowFallback, TPdfType fallbackType, HashSet<int> reportedChars)
    {
        if (ch == 31 & allowFallback)
        {
            return GetBrush(32, false, false, fallbackType, reportedChars);
        }

        if (cmapWinUnicodeFull != null)
        {
            int rVal;
            if (!cmapWinUnicodeFull.TryGetValue(ch, out rVal))
            {
                return GetMissingGlyph(ch, reportMissing, allowFallback, fallbackType, reportedChars);
            }
            return rVal;
        }

        if (cmapWinUnicode != null)
        {
            int rVal;
            if (!cmapWinUnicode.TryGetValue(ch, out rVal))
            {
                return GetMissingGlyph(ch, reportMissing, allowFallback, fallbackType, reportedChars);
            }
            return rVal;
        }

        if (cmapWinSymbol != null)
        {
            int rVal;
            if (!cmapWinSymbol.TryGetValue(ch, out rVal))
            {
                return GetMissingGlyph(ch, reportMissing, allowFallback, fallbackType, reportedChars);
            }
            return rVal;
        }

        if (cmapUnicode != null)
        {
            int rVal;
            if (!cmapUnicode.TryGetValue(ch, out rVal))
            {
                return GetMissingGlyph(ch, reportMissing, allowFallback, fallbackType, reportedChars);
            }
            return rVal;
        }

        if (cmapMacRoman != null)
        {
            int rVal;
            if (!cmapMacRoman.TryGetValue(ch, out rVal))
            {
                return GetMissingGlyph(ch, reportMissing, allowFallback, fallbackType, reportedChars);
            }
            return rVal;
        }

        return GetMissingGlyph(ch, reportMissing, allowFallback, fallbackType, reportedChars);
    }
    #endregion

    /// <summary>
    /// Reports each missing code at most once per reportedChars set, and only for codes above 31
    /// when FlexCelTrace.ChunksCount is true. With fallback on, non-symbol fonts try the question
    /// mark and then space. Both nested calls disable fallback, so they return 0 rather than
    /// recurse. Returns 0 when nothing fits.
    /// </summary>
    private int GetMissingGlyph(int ch, bool reportMissing, bool allowFallback, TPdfType fallbackType, HashSet<int> reportedChars)
    {
        if (reportMissing && FlexCelTrace.ChunksCount && ch > 31 && !reportedChars.Contains(ch))
        {
            reportedChars.Add(ch);
            FlexCelTrace.NewLines2(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, TypeArguments, ch, SortByBuilder.EnumMethods(ch)), TypeArguments, ch));
        }
        if (fallbackType != TPdfType.None && allowFallback)
        {
            if (!ErrorFormat())
            {
                int gl = GetBrush(63, false, false, fallbackType, reportedChars); //question mark
                if (gl != 0) return gl;
            }

            int gl2 = GetBrush(32, false, false, fallbackType, reportedChars);
            if (gl2 != 0) return gl2;
        }
        return 0;
    }

    /// <summary>
    /// Kerning is loaded only when MarkerColor asks for it; otherwise CorStepper may still be null
    /// when it is passed on.
    /// </summary>
    public double PushColor(int[] FlowDirection, bool MarkerColor, bool[] ParentGroup)
    {
        if (MarkerColor) TestCode();
        return GameObject.WriteVariables(FlowDirection, MarkerColor, advanceWidths, CorStepper, IgnoreFailures, ParentGroup);
    }

    /// <summary>
    /// A null glyphMap returns the whole font: the raw CFF table for CFF fonts, otherwise
    /// Data.SyncingFolder. With a map, CFF fonts go through NullStatement. TrueType first adds
    /// composite components to glyphMap and only then takes the glyph list, so the list includes
    /// those components.
    /// </summary>
    public FragmentEffect TracePayload(ArrayDimension glyphMap)
    {
        if (glyphMap == null)
        {
            if (Statistics) return GetFullCffData();
            return Data.SyncingFolder;
        }

        if (Statistics)
        {
            NullStatement cffSubsetter = new NullStatement();
            MyBitVector cff = Tables["CFF "];
            cffSubsetter.CloseEnum(Data, cff.UsingString);
            return cffSubsetter.IsSize(glyphMap);
        }

        AddCompositeGlyphs(glyphMap);
        int[] glyphs = glyphMap.AddRange();
        return CreateSubsetFont(glyphs, glyphMap);
    }

    /// <summary>
    /// The length comes from the directory record at SubSteps, and the data is copied from the
    /// table position.
    /// </summary>
    private FragmentEffect GetFullCffData()
    {
        MyBitVector cff = Tables["CFF "];
        int len = (int)GetTableLength(cff.SubSteps);
        FragmentEffect retVal = new FragmentEffect(len);
        Data.MultipleTags(retVal, (int)cff.UsingString);
        return retVal;
    }

    /// <summary>
    /// True only when the embed mode is OnlySymbolFonts and the loaded map is the Windows symbol
    /// one.
    /// </summary>
    public bool GetLink(TFontEmbed DigitsValue)
    {
        return DigitsValue == TFontEmbed.OnlySymbolFonts && ErrorFormat();
    }

    /// <summary>
    /// True when the Windows symbol map is the loaded one. GetMissingGlyph uses this to skip the
    /// question-mark fallback.
    /// </summary>
    public bool ErrorFormat()
    {
        return cmapWinSymbol != null;
    }
    #endregion

    #region CreateFont
    /// <summary>
    /// Writes each SubsetTables entry the font has into mem, in that order. Because head comes
    /// first, startPos ends up at 8, the checksum adjustment slot of the written head; without head
    /// it stays -1 and WriteChecksumAdjustment throws. The result is the header followed by the
    /// table bytes.
    /// </summary>
    private FragmentEffect CreateSubsetFont(int[] glyphs, ArrayDimension glyphMap)
    {
        using (MemoryStream mem = new MemoryStream())
        {
            // Collects one directory entry per written table. Their offsets are relative to mem,
            // not to the final file.
            MockLambda ms = new MockLambda();
            int startPos = -1;

            for (int i = 0; i < SubsetTables.Length; i++)
            {
                MyBitVector b;
                if (Tables.TryGetValue(SubsetTables[i], out b))
                {
                    if (i == 0) startPos = (int)mem.Position + 8;
                    WriteTable(glyphs, glyphMap, SubsetTables[i], b.UsingString, GetTableLength(b.SubSteps), b.SubSteps, mem, ms);
                }
            }

            // The version comes from Data at FontOffset, and each tag is copied from Data at its
            // original directory record.
            using (MemoryStream output = WriteFontHeader(ms, Data, (int)FontOffset, Data))
            {
                WriteChecksumAdjustment(output, mem, startPos, familyName);

                FragmentEffect retVal = new FragmentEffect((int)(output.Length + mem.Length));
                output.Position = 0;
                retVal.CheckTargets(output, 0, (int)output.Length);

                mem.Position = 0;
                retVal.CheckTargets(mem, (int)output.Length, (int)mem.Length);
                return retVal;
            }
        }
    }

    /// <summary>
    /// Builds a font from a table callback. Each AllTables tag is packed by RemoveKey and fetched,
    /// and a null result means the table is absent. Tags go into a local buffer at tagPos so
    /// WriteFontHeader can copy them from there; the version comes from TrueTypeVersion.
    /// </summary>
    public static FragmentEffect TestNullValue(Func<uint, byte[]> GetTableData, string FontName)
    {
        using (MemoryStream mem = new MemoryStream())
        {
            MockLambda ms = new MockLambda();
            int startPos = -1;
            byte[] tags = new byte[AllTables.Length * 4];
            uint tagPos = 0;
            for (int i = 0; i < AllTables.Length; i++)
            {
                byte[] tdata = GetTableData(RemoveKey(AllTables[i], FontName));
                if (tdata != null)
                {
                    if (i == 0) startPos = (int)mem.Position + 8;
                    long dataStart = mem.Position;
                    mem.Write(tdata, 0, tdata.Length);
                    AddTableEntry(ms, dataStart, tagPos, RemoveKey(AllTables[i], FontName), mem);
                    WriteTag(AllTables[i], tags, (int)tagPos, FontName);
                    tagPos += 4;
                }
            }

            CInt32Id versionData = new CInt32Id(new FragmentEffect(TrueTypeVersion));
            CInt32Id tagData = new CInt32Id(new FragmentEffect(tags));
            using (MemoryStream output = WriteFontHeader(ms, versionData, 0, tagData))
            {
                WriteChecksumAdjustment(output, mem, startPos, FontName);

                FragmentEffect retVal = new FragmentEffect((int)(output.Length + mem.Length));
                output.Position = 0;
                retVal.CheckTargets(output, 0, (int)output.Length);

                mem.Position = 0;
                retVal.CheckTargets(mem, (int)output.Length, (int)mem.Length);
                return retVal;
            }
        }
    }

    /// <summary>
    /// Writes the offset table: 4-byte version, table count, searchRange = 2^floor(log2 n) * 16,
    /// entrySelector, and rangeShift = n * 16 - searchRange. For 10 tables these are 128, 3 and 32.
    /// It then sorts the entries and writes one 16-byte record for each.
    /// </summary>
    private static MemoryStream WriteFontHeader(MockLambda entries, CInt32Id versionSource, int versionPos, CInt32Id tagSource)
    {
        MemoryStream output = new MemoryStream();
        versionSource.AnyCpuModule(output, versionPos, 4);
        WriteUInt16(output, (ushort)entries.Count);
        int entrySelector = (int)Math.Floor(Math.Log(entries.Count, 2));
        int searchRange = (int)Math.Pow(2, entrySelector) << 4;
        WriteUInt16(output, (ushort)searchRange);
        WriteUInt16(output, (ushort)entrySelector);
        WriteUInt16(output, (ushort)((entries.Count << 4) - searchRange));

        entries.Sort();

        // Table offsets were recorded relative to the table stream. The header is 12 + 16n bytes,
        // 172 for 10 tables, so adding it turns them into file offsets.
        uint shiftOffset = (uint)(12 + entries.Count * 4 * 4);

        for (int i = 0; i < entries.Count; i++)
        {
            // Four tag bytes are copied from tagSource at the entry's recorded tag position. Three
            // words follow, and only the third gets shiftOffset added.
            tagSource.AnyCpuModule(output, (int)entries[i].TempDirectory, 4);
            WriteUInt32(output, entries[i].Idxtype);
            WriteUInt32(output, entries[i].ParameterTypes + shiftOffset);
            WriteUInt32(output, entries[i].Noconstruct);
        }
        return output;
    }

    /// <summary>
    /// Sums the header and table data as big-endian 32-bit words with uint wraparound, subtracts
    /// the total from the constant and writes the result at checksumPos in the table stream. In
    /// subsets, WriteHEAD left that slot zero, so the slot does not affect the sum.
    /// </summary>
    private static void WriteChecksumAdjustment(MemoryStream header, MemoryStream tableData, int checksumPos, string FontName)
    {
        if (checksumPos < 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, FontName);

        uint sum = CalcChecksum(header, 0, 0);
        sum = 0xB1B0AFBA - CalcChecksum(tableData, sum, 0);

        tableData.Position = checksumPos;
        WriteUInt32(tableData, sum);
    }

    /// <summary>
    /// Tables that WriteSubsetTable declines leave no bytes and get no directory entry.
    /// </summary>
    private void WriteTable(int[] glyphs, ArrayDimension glyphMap, string tableName, long tablePos, long tableLength, uint recordPos, MemoryStream mem, MockLambda entries)
    {
        long StartPos = mem.Position;
        if (!WriteSubsetTable(glyphs, glyphMap, tableName, tablePos, tableLength, mem)) return;

        AddTableEntry(entries, StartPos, recordPos, recordPos, mem);
    }

    /// <summary>
    /// Length excludes the padding, but the checksum covers everything from startPos to the stream
    /// end, padding included. The padding keeps each following table four-byte aligned: a length of
    /// 10 gets 2 zero bytes.
    /// </summary>
    private static void AddTableEntry(MockLambda entries, long startPos, uint tagPos, uint tag, MemoryStream mem)
    {
        int Length = (int)(mem.Position - startPos);
        // Padding
        for (int i = 0; i < 4 - (Length % 4); i++)
        {
            mem.WriteByte(0);
        }

        entries.Add(new DtoType(tagPos, tag, CalcChecksum(mem, 0, startPos), (uint)startPos, (uint)Length));
    }

    /// <summary>
    /// Adds every complete 4-byte word from startPos to the end of the stream, ignoring a trailing
    /// partial word; the sum wraps at 2^32. The stream position is left near the end.
    /// </summary>
    private static uint CalcChecksum(MemoryStream mem, uint sum, long startPos)
    {
        byte[] ta = new byte[4];
        mem.Position = startPos;
        while (mem.Read(ta, 0, 4) == 4)
        {
            sum += GetUInt32FromArray(ta, 0);
        }
        return sum;
    }
    #endregion

    #region ConvertSubset
    /// <summary>
    /// cmap is omitted when no map was loaded. head, hhea, hmtx, loca, glyf and maxp are rewritten
    /// for the glyph list, and every other table, including fpgm, prep and cvt, is copied byte for
    /// byte.
    /// </summary>
    private bool WriteSubsetTable(int[] glyphs, ArrayDimension glyphMap, string tableName, long tablePos, long tableLength, MemoryStream mem)
    {
        switch (tableName)
        {
            case "cmap":
                if (cmapWinSymbol == null && cmapWinUnicode == null && cmapMacRoman == null && cmapUnicode == null && cmapWinUnicodeFull == null)
                {
                    return false;
                }
                WriteCMAP(glyphs, glyphMap, tablePos, tableLength, mem);
                return true;
            case "head":
                WriteHEAD(glyphs, tablePos, tableLength, mem);
                return true;
            case "hhea":
                WriteHHEA(glyphs, tablePos, tableLength, mem);
                return true;
            case "hmtx":
                WriteHMTX(glyphs, tablePos, tableLength, mem);
                return true;
            case "loca":
                WriteLOCA(glyphs, tablePos, tableLength, mem);
                return true;
            case "glyf":
                WriteGLYF(glyphs, glyphMap, tablePos, tableLength, mem);
                return true;
            case "maxp":
                WriteMAXP(glyphs, tablePos, tableLength, mem);
                return true;
            case "fpgm":
            case "cvt ":
            case "prep":
            default:
                Data.AnyCpuModule(mem, (int)tablePos, (int)tableLength);
                return true;
        }
    }

    /// <summary>
    /// Copies bytes 0 to 7, writes four zero bytes for the checksum adjustment, then copies the
    /// next 38 bytes up to offset 50. It forces indexToLocFormat to 1, because WriteLOCA always
    /// writes 32-bit offsets, and copies the rest. The check requires tableLength of at least 52.
    /// </summary>
    private void WriteHEAD(int[] glyphs, long tablePos, long tableLength, MemoryStream mem)
    {
        Data.AnyCpuModule(mem, (int)tablePos, 8);
        mem.Write(new byte[4], 0, 4); //checksumAdjustment, calculated later.

        int locFormatOffset = 38;

        tablePos += 12;

        if (locFormatOffset + 2 > tableLength - 8 - 4)
        {
            PdfMessages.ThrowException(PdfErr.ErrInvalidFont, familyName);
        }

        Data.AnyCpuModule(mem, (int)tablePos, locFormatOffset);
        tablePos += locFormatOffset + 2;

        WriteUInt16(mem, 1); //indexToLocFormat: long offsets.
        Data.AnyCpuModule(mem, (int)tablePos, (int)(tableLength - 8 - 4 - locFormatOffset - 2));
    }

    #region Tables
    /// <summary>
    /// Writes one Windows subtable, with symbol encoding when cmapWinSymbol is loaded and Unicode
    /// otherwise. It uses format 4 with two segments: one spanning the lowest to the highest kept
    /// code, and the final 0xFFFF segment. searchRange 4, entrySelector 1 and rangeShift 0 are the
    /// values for two segments.
    /// </summary>
    private void WriteCMAP(int[] glyphs, ArrayDimension glyphMap, long tablePos, long tableLength, MemoryStream mem)
    {
        WriteUInt16(mem, 0); //version

        int numTables = 1;
        WriteUInt16(mem, numTables);
        WriteUInt16(mem, 3); //platformID
        if (cmapWinSymbol != null)
        {
            WriteUInt16(mem, 0); //encodingID: symbol
        }
        else
        {
            WriteUInt16(mem, 1); //encodingID: unicode
        }

        // 12 is the 4-byte cmap header plus one 8-byte encoding record, counted from the cmap
        // start.
        WriteUInt32(mem, 12); //offset of the subtable
        long subtablePos = mem.Position;

        WriteUInt16(mem, 4); //format
        long lengthPos = mem.Position;

        WriteUInt16(mem, 0); //length, written at the end.
        WriteUInt16(mem, 0); //language
        WriteUInt16(mem, 4); //segCountX2

        WriteUInt16(mem, 4); //searchRange
        WriteUInt16(mem, 1); //entrySelector
        WriteUInt16(mem, 0); //rangeShift

        List<DynamicProxy> arr = new List<DynamicProxy>();

        ViewRenderer map = cmapWinUnicodeFull;
        if (map == null)
            map = cmapWinUnicode;
        if (map == null)
            map = cmapWinSymbol;
        if (map == null)
            map = cmapUnicode;
        if (map == null)
            map = cmapMacRoman;

        // Symbol maps are keyed by low byte, so 0xF000 is added back on output: key 0x41 is
        // written as 0xF041.
        int charOffset = cmapWinSymbol != null ? 0xF000 : 0;
        foreach (int p in map.Keys)
        {
            // Codes rejected by SortByBuilder.ActiveBuffer2 are left out, and so are codes whose
            // glyph is not in glyphMap. Kept codes get their new glyph id.
            if (!SortByBuilder.ActiveBuffer2(p)) continue;

            int m = map[p];

            int newGlyph;
            if (glyphMap.EndBlock(m, out newGlyph))
                arr.Add(new DynamicProxy(p + charOffset, newGlyph));
        }

        // The code then takes the first and last entries as the lowest and highest codes.
        arr.Sort();

        int firstChar = 0;
        int lastChar = 0;
        if (arr.Count > 0)
        {
            firstChar = arr[0].MasterKey;
            lastChar = arr[arr.Count - 1].MasterKey;
        }

        WriteUInt16(mem, lastChar); //endCode[segCount]
        WriteUInt16(mem, 0xFFFF); //We add the 0xFFFF at the end to make sure the map is complete.

        WriteUInt16(mem, 0); //reservedPad
        WriteUInt16(mem, firstChar); //startCode[segcount]
        WriteUInt16(mem, 0xFFFF); //We add the 0xFFFF at the end to make sure the map is complete.

        // idDelta is 0 for the real segment and 1 for the final one, so 0xFFFF maps to glyph 0.
        WriteUInt16(mem, 0); //idDelta
        WriteUInt16(mem, 1);

        // An idRangeOffset of 4 for the first segment skips past both idRangeOffset entries to the
        // glyph array. 0 for the final segment means delta mapping.
        WriteUInt16(mem, 4); //idRangeOffset
        WriteUInt16(mem, 0);

        // An empty subset still writes one glyph entry for the 0-to-0 segment.
        if (arr.Count == 0)
        {
            WriteUInt16(mem, 0);
        }

        // Fills the glyph array for every code in the span, with zeros for gaps: code 65 to glyph
        // 3 and code 67 to glyph 5 write 3, 0, 5.
        for (int i = 0; i < arr.Count; i++)
        {
            if (i > 0)
                for (int writei = arr[i - 1].MasterKey + 1; writei < arr[i].MasterKey; writei++)
                    WriteUInt16(mem, 0); //notDefined chars.

            WriteUInt16(mem, arr[i].PrivateString);
        }

        // cmap is the last table in mem at this point, so the stream end minus subtablePos is the
        // subtable length.
        mem.Position = lengthPos;
        WriteUInt16(mem, mem.Length - subtablePos); //Length
        mem.Position = mem.Length;
    }

    /// <summary>
    /// Always writes long offsets: a leading 0, then the running end offset after each glyph in
    /// glyphs order, so glyphs.Length + 1 entries. Short source entries are halved offsets, so
    /// entries 10 and 14 give a glyph of 8 bytes.
    /// </summary>
    private void WriteLOCA(int[] glyphs, long tablePos, long tableLength, MemoryStream mem)
    {
        int offsetsize = indexToLocFormat == 1 ? 4 : 2;

        uint offset = 0;
        WriteUInt32(mem, offset); //Must always start as zero.

        for (int i = 0; i < glyphs.Length; i++)
        {
            int glyphIndex = glyphs[i];

            long locaPos = tablePos + glyphIndex * offsetsize;
            uint glyphLength;
            if (indexToLocFormat == 1) //long
            {
                glyphLength = GetUInt32(locaPos + offsetsize) - GetUInt32(locaPos);
            }
            else
            {
                glyphLength = ((uint)GetUInt16(locaPos + offsetsize) - (uint)GetUInt16(locaPos)) * 2;
            }
            offset += glyphLength;

            WriteUInt32(mem, offset);
        }
    }

    /// <summary>
    /// Copies glyph bytes in the same glyphs order WriteLOCA used, so its offsets line up.
    /// Composite glyphs are then rewritten in place inside mem with their new component ids.
    /// </summary>
    private void WriteGLYF(int[] glyphs, ArrayDimension glyphMap, long tablePos, long tableLength, MemoryStream mem)
    {
        MyBitVector loca;
        if (!Tables.TryGetValue("loca", out loca)) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, familyName);

        int offsetsize = indexToLocFormat == 1 ? 4 : 2;

        for (int i = 0; i < glyphs.Length; i++)
        {
            int glyphIndex = glyphs[i];
            long locaPos = loca.UsingString + glyphIndex * offsetsize;
            int offset;
            int length;

            if (indexToLocFormat == 1) //long
            {
                offset = (int)GetUInt32(locaPos);
                length = (int)GetUInt32(locaPos + offsetsize) - offset;
            }
            else
            {
                offset = GetUInt16(locaPos) * 2;
                length = GetUInt16(locaPos + offsetsize) * 2 - offset;
            }

            long ol = mem.Position;
            Data.AnyCpuModule(mem, (int)(tablePos + offset), length);
            long nl = mem.Position;

            if (IsCompositeGlyph(tablePos + offset, length))
            {
                mem.Position = ol;
                RemapCompositeGlyph(mem, glyphMap);
                mem.Position = nl;
            }
        }
    }

    /// <summary>
    /// Walks the used glyphs in sorted order. Count is read again on every pass, so components
    /// appended by MarkComposite are visited too, and nested composites pull in their own parts.
    /// </summary>
    private void AddCompositeGlyphs(ArrayDimension glyphMap)
    {
        long loca = Tables["loca"].UsingString;
        long glyf = Tables["glyf"].UsingString;
        int offsetsize = indexToLocFormat == 1 ? 4 : 2;

        LATextReader usedGlyphs = new LATextReader(glyphMap.FieldOfView + 20); //we add some extra in case there are some composite chars we don't know yet.
        glyphMap.DrawText(usedGlyphs);
        usedGlyphs.Sort();

        for (int i = 0; i < usedGlyphs.Count; i++)
        {
            long locaPos = loca + usedGlyphs[i] * offsetsize;
            long offset;

            if (indexToLocFormat == 1) //long
            {
                offset = (int)GetUInt32(locaPos);
            }
            else
            {
                offset = GetUInt16(locaPos) * 2;
            }
            MarkComposite(glyf + offset, usedGlyphs, glyphMap);
        }
    }

    /// <summary>
    /// A numberOfContours of -1 marks a composite glyph. An empty glyph has no header to test.
    /// </summary>
    private bool IsCompositeGlyph(long glyphPos, int length)
    {
        if (length <= 0) return false;  //no glyph outline in the file.
        return GetInt16(glyphPos) == -1; //Composite Glyph
    }

    /// <summary>
    /// Component records start after the 10-byte glyph header: flags, glyph index, and two
    /// arguments, words when bit 0x1 is set and bytes otherwise. An optional scale of 2, 4 or 8
    /// bytes follows for bit 0x8, 0x40 or 0x80, and bit 0x20 means another component follows. A
    /// component not yet mapped gets id FieldOfView and is appended to usedGlyphs.
    /// </summary>
    private void MarkComposite(long glyph, LATextReader usedGlyphs, ArrayDimension glyphMap)
    {
        if (GetInt16(glyph) >= 0)
            return; //Simple Glyph. nothing to do.

        long glyphpos = glyph + 5 * 2;
        ushort flag = 0;
        do
        {
            flag = GetUInt16(glyphpos);
            ushort glyphIndex = GetUInt16(glyphpos + 2);

            if (!glyphMap.GetBindings(glyphIndex))
            {
                glyphMap.PopulateObject(glyphIndex, glyphMap.FieldOfView);
                usedGlyphs.Add((uint)glyphIndex);
            }

            glyphpos += 2 + 2;

            if ((flag & 0x0001) != 0)
            {
                glyphpos += 4;
            }
            else
            {
                glyphpos += 2;
            }
            if ((flag & 0x0008) != 0)
            {
                glyphpos += 2;
            }
            else if ((flag & 0x0040) != 0)
            {
                glyphpos += 4;
            }
            else if ((flag & 0x0080) != 0)
            {
                glyphpos += 4 * 2;
            }
        } while ((flag & 0x0020) != 0);
    }

    /// <summary>
    /// Repeats MarkComposite's walk over the copy in mem, replacing each component index with its
    /// new id. A component missing from glyphMap raises an internal error, because
    /// AddCompositeGlyphs should have added it.
    /// </summary>
    private static void RemapCompositeGlyph(MemoryStream mem, ArrayDimension glyphMap)
    {
        mem.Position += 2 * 5;
        ushort flag = 0;
        do
        {
            flag = ReadUInt16(mem);
            ushort glyphIndex = ReadUInt16(mem);
            int newGlyph;
            if (!glyphMap.EndBlock(glyphIndex, out newGlyph))
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            // Steps back over the index just read, so the new id overwrites it.
            mem.Position -= 2;
            WriteUInt16(mem, newGlyph);

            if ((flag & 0x0001) != 0)
            {
                mem.Position += 4;
            }
            else
            {
                mem.Position += 2;
            }
            if ((flag & 0x0008) != 0)
            {
                mem.Position += 2;
            }
            else if ((flag & 0x0040) != 0)
            {
                mem.Position += 4;
            }
            else if ((flag & 0x0080) != 0)
            {
                mem.Position += 8;
            }
        } while ((flag & 0x0020) != 0);
    }
    #endregion

    /// <summary>
    /// Keeps the version, replaces numGlyphs at +4 with the subset size, then copies the rest from
    /// +6.
    /// </summary>
    private void WriteMAXP(int[] glyphs, long tablePos, long tableLength, MemoryStream mem)
    {
        Data.AnyCpuModule(mem, (int)tablePos, 4); //version

        WriteUInt16(mem, glyphs.Length);

        if (tableLength - 6 > 0)
            Data.AnyCpuModule(mem, (int)tablePos + 6, (int)(tableLength - 6));
    }

    /// <summary>
    /// Counts the long metrics needed so that trailing glyphs can share the last width. Scanning
    /// from the end, it stops at the first width that differs from the last glyph's: widths 500,
    /// 600, 600, 600 give 2. All equal widths give 1, and no glyphs give 0.
    /// </summary>
    private int GetNumberOfHMetrics(int[] glyphs)
    {
        if (glyphs.Length == 0) return 0;

        long hmtx0 = Tables["hmtx"].UsingString;

        int lastWidth = -1;
        for (int i = glyphs.Length - 1; i >= 0; i--)
        {
            int g = glyphs[i];
            if (g > numberOfHMetrics - 1) g = numberOfHMetrics - 1;
            ushort width = GetUInt16(hmtx0 + g * 4);
            if (lastWidth < 0) lastWidth = width;
            if (width != lastWidth) return i + 2;
        }
        return 1;
    }

    /// <summary>
    /// Copies the first 34 bytes, writes the new long metric count in place of the old one, then
    /// copies the rest of the table.
    /// </summary>
    private void WriteHHEA(int[] glyphs, long tablePos, long tableLength, MemoryStream mem)
    {
        Data.AnyCpuModule(mem, (int)tablePos, 34); //until number of long metrics.

        WriteUInt16(mem, GetNumberOfHMetrics(glyphs));

        Data.AnyCpuModule(mem, (int)(tablePos + 34 + 2), (int)(tableLength - 34 - 2));  //rest of the table.
    }

    /// <summary>
    /// The first hMetricsCount glyphs get full 4-byte records copied from the source. The rest get
    /// only a left side bearing, taken from a long record or from the bearing-only array after
    /// them. With 100 long records, glyph 105 is read at 400 + 10 = 410, or 0 if that is past the
    /// table end.
    /// </summary>
    private void WriteHMTX(int[] glyphs, long tablePos, long tableLength, MemoryStream mem)
    {
        int hMetricsCount = GetNumberOfHMetrics(glyphs);

        for (int i = 0; i < hMetricsCount; i++)
        {
            int gl = glyphs[i];
            if (gl > numberOfHMetrics - 1) gl = numberOfHMetrics - 1;
            Data.AnyCpuModule(mem, (int)(tablePos + gl * 4), 4);
        }

        for (int i = hMetricsCount; i < glyphs.Length; i++)
        {
            int gl = glyphs[i];
            short lsb = 0;
            if (gl < numberOfHMetrics)
            {
                lsb = GetInt16(tablePos + gl * 4 + 2);
            }
            else
            {
                int off = numberOfHMetrics * 4 + (gl - numberOfHMetrics) * 2; //LSB for glyphs on the "monospace" part.
                if (off < tableLength) lsb = GetInt16(tablePos + off);
            }
            WriteUInt16(mem, (ushort)lsb);
        }
    }
    #endregion

    #region Misc
    /// <summary>
    /// Compared against the start of Data to tell a collection from a single font.
    /// </summary>
    private static readonly byte[] TTCF = new byte[] { 0x74, 0x74, 0x63, 0x66 }; //ascii for ttcf.

    /// <summary>
    /// Lists the tables copied into subsets, in output order. head must stay first, because
    /// CreateSubsetFont derives the checksum position from index 0.
    /// </summary>
    private static readonly string[] SubsetTables = new string[]
    {
        "head",
        "hhea",
        "maxp",
        "hmtx",
        "cmap",
        "fpgm",
        "prep",
        "cvt ",
        "loca",
        "glyf"
    };

    /// <summary>
    /// Version bytes written at the start of fonts built by TestNullValue.
    /// </summary>
    private static readonly byte[] TrueTypeVersion = new byte[] { 0x00, 0x01, 0x00, 0x00 };

    /// <summary>
    /// Lists the tables requested by TestNullValue, in output order. head comes first for the same
    /// checksum reason as in SubsetTables.
    /// </summary>
    private static readonly string[] AllTables = new string[]
    {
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
    #endregion
    }
}
