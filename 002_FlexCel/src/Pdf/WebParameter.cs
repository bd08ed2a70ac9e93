/*
 * Reads TrueType/OpenType font data, either a single font or a ttcf collection, and builds subset
 * fonts from it. The constructor parses the table directory, the name and head tables
 * (CreateMetaInfo), and then the hhea, cmap, post, OS/2 and hmtx tables (CreateNode); all later
 * work reads the fields those steps fill. Kerning and GDEF/GSUB/GPOS layout data are parsed only
 * on demand, through OnDrop and DatabaseExists. IsSameType writes a subset: composite glyph
 * components are added to the glyph set, selected tables are rewritten into one stream, and a
 * table directory is built over them with a 4-byte-aligned layout and a corrected head checksum.
 * PauseTriggers assembles a font the same way from tables supplied by a callback.
 */
#pragma warning disable 1591
#region Usings

using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

#endregion

namespace FlexCel.Pdf
{
    /// <summary>
    /// One instance describes one font inside Linenum. Most fields are only meaningful after the
    /// constructor has parsed with a non-null name; an instance made by BeginMethod parses only the
    /// name and head data of each font in turn.
    /// </summary>
    internal class WebParameter
    {
        /// <summary>
        /// Raw font bytes. Every reader below indexes it with absolute positions, so table offsets
        /// taken from the directory are used directly as positions and never rebased.
        /// </summary>
        private readonly TabStrip Linenum;
        
        /// <summary>
        /// Start of the current font's offset table: 0 for a lone font, or a value read from the
        /// collection header. RunAction reads the directory from here, and ChildRulesTest copies
        /// the four bytes found here as the version of a subset font.
        /// </summary>
        private uint DbTransaction;
        /// <summary>
        /// Directory of the current font keyed by four-character tag and rebuilt by RunAction for
        /// each font. Optional tables (OS/2, kern, GDEF, GSUB, GPOS) are probed with TryGetValue;
        /// the others are read through the indexer, so the code expects them to exist.
        /// </summary>
        private LispReader SeqRange2;
        /// <summary>
        /// Strings filled by IntCompound from name table records. Each is reset to empty before
        /// parsing, so a name id the font lacks reads as an empty string and not as a value left
        /// over from a previous font in a collection.
        /// </summary>
        private string ParamCount;
        private string UserCallback;
        /// <summary>
        /// Every distinct name id 1 string found in Windows Unicode or Macintosh Roman records, in
        /// any language and in the order found. GetContentNode matches the requested name against
        /// it, and MatchStloc and BeginMethod hand it out.
        /// </summary>
        private string[] MockModule1;
        private string VSTSResourceId;
        private string CoreQueues;
        private string CurComment;
        private string SlaveOk;
        private string PrOnVar;
        
        /// <summary>
        /// Holds the four signed 16-bit values read from head offsets 36 to 42; exposed through
        /// Information.
        /// </summary>
        private FieldExpr ZeroDate;
        
        /// <summary>
        /// head value at offset 18. BoolFromYaml divides by it to scale widths to 1000 units per
        /// em.
        /// </summary>
        private int Request;
        
        /// <summary>
        /// head value at offset 50. A value of 1 means loca entries are 32-bit byte offsets; any
        /// other value means 16-bit entries that must be doubled.
        /// </summary>
        private int OrderOfLoading;
        /// <summary>
        /// post value at offset 4, converted from 16.16 fixed point by HidePreview.
        /// </summary>
        private double UserService;
        private int SubSource;
        private int DefaultContext;
        private int NotInScriipt;
        private int CheckedState;
        private int CbStkMax;
        private int SELECT;
        private int Secure;
        
        /// <summary>
        /// OS/2 value at offset 88. It is read only when the OS/2 version is 2 or higher and stays
        /// 0 otherwise.
        /// </summary>
        private int TotalItems;
        
        /// <summary>
        /// Bit set of font traits. RunAction resets it, and head macStyle, the cmap kind, post
        /// isFixedPitch and the OS/2 family class then OR bits into it. It is exposed as
        /// ShowExpander.
        /// </summary>
        private int Hasher;
        
        /// <summary>
        /// Count of full horizontal metric records, read from hhea offset 34. It sizes Validator,
        /// and the hmtx readers clamp glyph indices against it.
        /// </summary>
        private int NameOnly;
        
        /// <summary>
        /// Advance width of each of the first NameOnly glyphs, filled by MakeExpression. It stays
        /// null when CreateNode never ran.
        /// </summary>
        private int[] Validator;
        /// <summary>
        /// Kerning pairs, null until OnDrop creates the container and parses the kern table into
        /// it.
        /// </summary>
        internal SpritedImage IsRootClass;
        /// <summary>
        /// Candidate character maps, one per cmap encoding kind: ChangedSubject for platform 0,
        /// GetterBuilder for (1,0), TimerHandle for (3,0) with codes masked to their low byte,
        /// OneMillis for (3,1), and YyTable for (3,10). Throws builds at most one of them.
        /// PositionMenu, SyncUpBase and TestOutReduce consult the first non-null one in the order
        /// YyTable, OneMillis, TimerHandle, ChangedSubject, GetterBuilder.
        /// </summary>
        private LeafList ChangedSubject;
        private LeafList GetterBuilder;
        private LeafList TimerHandle;
        private LeafList OneMillis;
        
        private LeafList YyTable;

        /// <summary>
        /// True only when the OS/2 fsType field equals exactly 2. Fonts without an OS/2 table leave
        /// it false.
        /// </summary>
        public bool SWithMeta;
        private ScopedCulture OAuthTokens; //should be the instructions for each glyph (gpos)
        private ObjMethod Halted; //should be the instructions for each glyph (gsub)
        /// <summary>
        /// GDEF data. StatusMessage8 creates it even when the font has no GDEF table, so a non-null
        /// value only means loading was already attempted.
        /// </summary>
        private VenueResponse NumSizes;

        /// <summary>
        /// Keeps the data and, when a name is given, parses the font with that family name (or the
        /// only font for non-collections). Parsing failures surface as exceptions from the reader
        /// methods.
        /// </summary>
        public WebParameter(TabStrip MiddleName, string TextEditor)
        {
            Linenum = MiddleName;
            // A null name skips all parsing; BeginMethod depends on this so that it can walk every
            // font in a collection itself.
            if (TextEditor != null) GetContentNode(TextEditor);
        }

        /// <summary>
        /// These getters only expose fields set during parsing. Before the constructor has parsed,
        /// they return defaults or null.
        /// </summary>
        public FieldExpr Information {get {return ZeroDate;}}
        public string Address1 {get{return ParamCount;}}
        public string RandomBytes{get{return UserCallback;}}
        public string Passives{get {return VSTSResourceId;}}
        public string DatabaseSchema {get {return CoreQueues;}}

        public int SecondItem{get{return Request;}}

        /// <summary>
        /// True when the directory has a "CFF " table. Both checks read SeqRange2, which exists
        /// only after RunAction has run.
        /// </summary>
        public bool TaskContentML {get { return SeqRange2.ContainsKey("CFF ");}}
        public bool TextAlignment {get {return SeqRange2.ContainsKey("glyf");}}

        public string TestCollection {get {return CurComment;}}
        public string StringB {get {return SlaveOk;}}
        public string TcpPort {get {return PrOnVar;}}

        /// <summary>
        /// Footer, EndCount and TildeToken come from post. EscChar and Squirrel come from OS/2
        /// offsets 28 and 26. FormattedPhone, LayoutName and ZOrder start from hhea and may be
        /// replaced by OS/2 typographic values.
        /// </summary>
        public double Footer {get {return UserService;}}
        public int EndCount {get {return SubSource;}}
        public int TildeToken {get {return DefaultContext;}}
        public int EscChar {get {return NotInScriipt;}}
        public int Squirrel {get {return CheckedState;}}
        public int FormattedPhone {get {return SELECT;}}
        public int LayoutName {get {return CbStkMax;}}
        public int ZOrder {get {return Secure;}}

        public int IsPrimary {get {return TotalItems;}}

        public int ShowExpander {get {return Hasher;}}

        /// <summary>
        /// Big-endian unsigned 16-bit read: bytes 0x01 0x2C give 300. The checked cast cannot
        /// overflow, because two bytes top out at 65535.
        /// </summary>
        private ushort ParseTestCase(long Contents)
        {
            return checked((ushort)((Linenum[Contents] << 8) + Linenum[Contents + 1]));
        }
        /// <summary>
        /// Big-endian signed 16-bit read: bytes 0xFF 0xFE give 65534, and the unchecked cast turns
        /// that into -2.
        /// </summary>
        private short SetIsUsed(long AllowDocking)
        {
            return (short)((Linenum[AllowDocking] << 8) + Linenum[AllowDocking+1]);
        }
        /// <summary>
        /// Big-endian unsigned 32-bit read from the font data.
        /// </summary>
        private uint FindLink(long CryptoKey)
        {
			return ((uint)Linenum[CryptoKey] <<24) + ((uint)Linenum[CryptoKey + 1] <<16) +
                ((uint)Linenum[CryptoKey + 2] << 8) + Linenum[CryptoKey + 3];
        }

        /// <summary>
        /// Same big-endian 32-bit read as FindLink, but from a byte array; AddCollection uses it on
        /// each 4-byte chunk of a stream.
        /// </summary>
        private static uint TryGetUser(byte[] IsUnpausing, long MaxLength)
        {
			return ((uint)IsUnpausing[MaxLength] <<24) + ((uint)IsUnpausing[MaxLength + 1] <<16) +
                ((uint)IsUnpausing[MaxLength + 2] << 8) + IsUnpausing[MaxLength + 3];
        }

        /// <summary>
        /// Big-endian signed 32-bit read. With the default unchecked arithmetic, a first byte of
        /// 0x80 or above yields a negative value, which AppendAction uses to skip bad groups.
        /// </summary>
        private int AssertField(long HttpBadRequest)
        {
			return (Linenum[HttpBadRequest] <<24) + (Linenum[HttpBadRequest + 1] <<16) +
                (Linenum[HttpBadRequest + 2] << 8) + Linenum[HttpBadRequest + 3];
        }

        /// <summary>
        /// Reads a 16.16 fixed-point number: 0x00018000 gives 98304 / 65536 = 1.5, and 0xFFF10000
        /// gives -15.0.
        /// </summary>
        private double HidePreview(long IsInvalid)
        {
            return AssertField(IsInvalid)/65536.0;
        }
        
        /// <summary>
        /// Decodes the name strings of Windows-platform records by delegating to TestQuartz558.
        /// </summary>
        private string IsAccessible(long Salary, int Localization)
        {
            return Linenum.TestQuartz558(Salary, Localization);
        }
        
        /// <summary>
        /// Turns each byte into the char with the same code, one to one; used for
        /// Macintosh-platform name records. For example, bytes 0x41 0x42 give "AB".
        /// </summary>
        private string GetDatabase(long Traits, int IsDestructor)
        {
            StringBuilder sb = new StringBuilder(IsDestructor);
            for (int i = (int)Traits; i < Traits + IsDestructor; i++)
            {
                sb.Append((char)Linenum[i]);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Writes the low 32 bits of the value big-endian and advances the stream by 4.
        /// </summary>
        private static void IsLower(MemoryStream MemberProvider, long CallbackHash)
        {
			MemberProvider.WriteByte((byte) (CallbackHash >> 24));
            MemberProvider.WriteByte((byte) (CallbackHash >> 16));
            MemberProvider.WriteByte((byte) (CallbackHash >>  8));
            MemberProvider.WriteByte((byte) (CallbackHash));
        }
        /// <summary>
        /// Adds ExtraParam in place to the big-endian 32-bit value at the current position. It
        /// reads four bytes, steps back four, and writes the sum (which wraps at 2^32), leaving the
        /// position just past the value.
        /// </summary>
        private static void ConvertToType(MemoryStream PrivateRead, uint ExtraParam)
        {
            uint Val = (uint)(PrivateRead.ReadByte() << 24);
            Val += (uint)(PrivateRead.ReadByte() << 16);
            Val += (uint)(PrivateRead.ReadByte() << 8);
            Val += (uint)(PrivateRead.ReadByte());

            PrivateRead.Position -= 4;
            IsLower(PrivateRead, Val + ExtraParam);
        }

        /// <summary>
        /// Writes the low 16 bits big-endian: 0x12345 is written as 0x23 0x45. Higher bits are
        /// dropped silently.
        /// </summary>
        private static void GetLines2(MemoryStream SomeSource, long ServiceTypes)
        {
            SomeSource.WriteByte((byte)(ServiceTypes >> 8));
            SomeSource.WriteByte((byte)(ServiceTypes));
        }

        /// <summary>
        /// Reads two bytes as a big-endian 16-bit value; the first byte read becomes the high byte.
        /// </summary>
        private static ushort ChooseReader(MemoryStream AverageRating)
        {
            int Lo = AverageRating.ReadByte();
            int Hi = AverageRating.ReadByte();
            return (ushort)((Lo << 8) + Hi);
        }
        
        /// <summary>
        /// Lists the fonts in the data without loading any one of them fully, giving one
        /// MedianEffect per font (a single entry for a non-collection).
        /// </summary>
        public static MedianEffect[] BeginMethod(TabStrip HResult)
        {
            WebParameter c = new WebParameter(HResult, null);
            return c.MatchStloc();
        }

        private MedianEffect[] MatchStloc()
        {
            // When LoggerNameTest does not match the ttcf tag bytes, the data is one font whose
            // offset table starts at DbTransaction, which is still 0 here.
            if (!Linenum.LoggerNameTest(Lexical))
            {
                CreateMetaInfo();
                return new MedianEffect[]{new MedianEffect (MockModule1, (ShowExpander))};
            }
            // Collection header: the font count is at offset 8 and one 32-bit offset table
            // position per font follows from offset 12.
            uint numFonts = FindLink(8);
            int offsetPos = 12;
            // The offsets array must fit in the data: three fonts need 12 + 4 * 3 = 24 bytes.
            // UserCallback has not been set yet, so the error carries no font name.
            if (offsetPos + 4L * numFonts > Linenum.OpenWindows) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, UserCallback);


            MedianEffect[] TableDirs = new MedianEffect [numFonts];
            // Each iteration reloads only the directory, name and head data of one font. Its
            // MedianEffect therefore gets that font's family names and only the head macStyle
            // bits, because CreateNode (cmap, OS/2, post) is not run here.
            for (uint j = 0; j < numFonts; j++)
            {
                DbTransaction = FindLink(offsetPos);
                CreateMetaInfo();
                TableDirs[j] = new MedianEffect(MockModule1, (ShowExpander));
                offsetPos += 4;
            }
            return TableDirs;
        }

        
        /// <summary>
        /// Loads the font selected by Heading. A lone font is always loaded, whatever name it has.
        /// In a collection, fonts are tried in order and the first whose family list contains
        /// Heading, ignoring case, is loaded fully.
        /// </summary>
        private void GetContentNode(string Heading)
        {
            if (!Linenum.LoggerNameTest(Lexical))
            {
                CreateMetaInfo();
                CreateNode();
                return;
            }
            uint numFonts = FindLink(8);
            int offsetPos = 12;
            for(uint j = 0; j < numFonts; j++)
            {
                DbTransaction = FindLink(offsetPos);
                CreateMetaInfo();
                // If no font in the collection matches, the loop ends with only the directory,
                // name and head data of the last font loaded. CreateNode never runs, so the
                // metrics, widths and character maps stay unset.
                foreach (string s in MockModule1)
                {
                    if (string.Equals(s, Heading, StringComparison.OrdinalIgnoreCase))
                    {
                        CreateNode();
                        return;
                    }
                }
                offsetPos += 4;
            }


        }

        /// <summary>
        /// Parses the table directory at DbTransaction. The table count is at +4 and 16-byte
        /// records follow from +12, each holding the tag, a checksum, the table offset at +8 and
        /// the length at +12. For example, the third record starts at DbTransaction + 12 + 32.
        /// </summary>
        private void RunAction()
        {
            // Resetting the flags here keeps bits from a previously loaded font in the same
            // collection out of this font's result.
            Hasher = 0;
            SeqRange2 = new LispReader();
            uint data = DbTransaction + 12;
            for (int i = 0; i < SelectItem(DbTransaction); i++)
            {
                // Each entry keeps the record's own position and the table offset. The record
                // position is later used to read the table length and to copy the tag bytes when
                // writing a subset. A repeated tag replaces the earlier entry.
                SeqRange2[BuildUp(data)] = new GsaslContext(data, ImportAssembly(data));
                data += 16;
            }
        }
        
        
        /// <summary>
        /// Order matters: AddNewLayer sets NameOnly, which MakeExpression needs. AddUIElement runs
        /// after AddNewLayer so that OS/2 typographic values can replace the hhea ascender,
        /// descender and line gap.
        /// </summary>
        private void CreateNode()
        {
            AddNewLayer();
            EnumerateFiles();
            IsInternalCall();
            AddUIElement();
            MakeExpression();
        }

        /// <summary>
        /// RunAction must come first, because IntCompound and GetDiagnostics look tables up in the
        /// SeqRange2 it builds. It also clears Hasher before GetDiagnostics adds the style bits.
        /// </summary>
        private void CreateMetaInfo()
        {
            RunAction();
            IntCompound();
            GetDiagnostics();
        }
        
        /// <summary>
        /// Reads the 16-bit table count stored 4 bytes into an offset table.
        /// </summary>
        private ushort SelectItem(uint ConverterType)
        {
            return ParseTestCase(ConverterType + 4);
        }

        /// <summary>
        /// Accessors for fields of a 16-byte directory record: +0 is the tag (GenericEnum), +8 is
        /// the table offset (ImportAssembly) and +12 is the table length (AsCombination).
        /// </summary>
        private uint GenericEnum(uint ForeachToken)
        {
            return FindLink(ForeachToken);
        }
        
        private uint ImportAssembly(uint DefaultWidth)
        {
            return FindLink(DefaultWidth + 8);
        }

        private uint AsCombination(uint Endpoints)
        {
            return FindLink(Endpoints + 12);
        }

        /// <summary>
        /// Rebuilds the four-character tag from the 32-bit value, high byte first: 0x68656164
        /// becomes "head".
        /// </summary>
        private string BuildUp(uint Expect)
        {
            uint v = GenericEnum(Expect);
            return ((char)((v >> 24) & 0xff)).ToString(CultureInfo.InvariantCulture) +
                  ((char)((v >> 16) & 0xff)).ToString(CultureInfo.InvariantCulture) +
                  ((char)((v >> 8) & 0xff)).ToString(CultureInfo.InvariantCulture) +
                  ((char)((v) & 0xff)).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Stores the four tag chars as bytes at Counter1. A tag whose length is not 4 raises the
        /// invalid-font error, and the checked cast throws OverflowException for any char above
        /// 255.
        /// </summary>
        private static void CSharpName(string AnyChar, byte[] SetIsSpecified, int Counter1, string AutoPostBack)
        {
            if (AnyChar.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, AutoPostBack);
            for (int i = 0; i < 4; i++)
            {
                checked
                {
                    SetIsSpecified[Counter1 + i] = (byte)AnyChar[i];
                }
            }
        }

        /// <summary>
        /// Packs a four-character tag into a big-endian 32-bit value, as BuildUp's inverse: "head"
        /// gives 0x68656164. Each char is truncated to its low byte before shifting.
        /// </summary>
        public static uint TicksPerUnit(string SpaDeepTissue, string CanonicalName)
        {
            if (SpaDeepTissue.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, CanonicalName);
            uint resu = 0;
            for (byte i = 0; i < SpaDeepTissue.Length; i++)
            {
                resu |= ((uint)((byte)SpaDeepTissue[i])) << (24 - i * 8);
            }
            return resu;
        }

        /// <summary>
        /// Parses the name table. The record count is at +2, the string storage offset at +4, and
        /// 12-byte records follow from +6 (platform, encoding, language, name id, length, offset).
        /// Each string sits at table start + storage offset + record offset.
        /// </summary>
        private void IntCompound()
        {
            long pos = SeqRange2["name"].IsInDesignMode;
            int format = ParseTestCase(pos + 2);
            int stringsOffset = ParseTestCase(pos + 4);
            ParamCount = String.Empty;
            UserCallback = String.Empty;
            VSTSResourceId = String.Empty;
            CoreQueues = String.Empty;
            CurComment = String.Empty;
            SlaveOk = String.Empty;
            PrOnVar = String.Empty;

            bool hasWindowsDescription = false;
            bool hasWindowsFamilyName = false;
            bool hasWindowsCopyright = false;

            List<string> famList = new List<string>();

            long namesPos = pos + 6;
            for (int i = 0; i < format; i++)
            {
                int nameId = ParseTestCase(namesPos+6);
                // Only name ids 0, 1, 2, 3, 6, 8 and 13 are looked at; all other records are
                // skipped without reading their strings.
                if ((nameId == 0) || (nameId == 1) || (nameId == 2) || (nameId == 3) || (nameId == 6) || (nameId == 8) || (nameId == 13))
                {
                    int platformId = ParseTestCase(namesPos);
                    int encodingId = ParseTestCase(namesPos + 2);
                    int langId = ParseTestCase(namesPos + 4);
                    int stringLength = ParseTestCase(namesPos + 8);
                    int stringOffset = ParseTestCase(namesPos + 10);

                    // Windows Unicode records (platform 3, encoding 1) set a value only in US
                    // English (0x0409). The one exception is name id 1, which is also added to the
                    // family list in every language.
                    if ((platformId == 3) && (encodingId == 1))
                    {
                        switch (nameId)
                        {
                            case 6:
                                if (langId == 0x0409)
                                {
                                    ParamCount = IsAccessible(pos + stringsOffset + stringOffset, stringLength);
                                    hasWindowsDescription = true;
                                }
                                break;
                            case 1:
                                string fam = IsAccessible(pos + stringsOffset + stringOffset, stringLength);
                                if (!famList.Contains(fam)) famList.Add(fam);
                                if (langId == 0x0409)
                                {
                                    UserCallback = fam;
                                    hasWindowsFamilyName = true;
                                }
                                break;
                            case 2:
                                if (langId == 0x0409)
                                {
                                    VSTSResourceId = IsAccessible(pos + stringsOffset + stringOffset, stringLength);
                                    hasWindowsCopyright = true;
                                }
                                break;
                            case 3:
                                if (langId == 0x0409)
                                {
                                    CoreQueues = IsAccessible(pos + stringsOffset + stringOffset, stringLength);
                                    hasWindowsFamilyName = true;
                                }
                                break;
                            case 0:
                                if (langId == 0x0409) CurComment = IsAccessible(pos + stringsOffset + stringOffset, stringLength);
                                break;
                            case 8:
                                if (langId == 0x0409) SlaveOk = IsAccessible(pos + stringsOffset + stringOffset, stringLength);
                                break;
                            case 13:
                                if (langId == 0x0409) PrOnVar = IsAccessible(pos + stringsOffset + stringOffset, stringLength);
                                break;
                        }
                    }

                    // Macintosh Roman records (platform 1, encoding 0) are only a fallback.
                    // Windows English values overwrite unconditionally, while Macintosh values are
                    // skipped once the matching has-flag is set. The Windows value wins whichever
                    // comes first in the table.
                    if ((platformId == 1) && (encodingId == 0))
                    {
                        if ((langId == 0) && !hasWindowsDescription && (nameId == 6))
                        {
                            ParamCount = GetDatabase(pos + stringsOffset + stringOffset, stringLength);
                        }
                        else if (!hasWindowsFamilyName && (nameId == 1))
                        {
                            string fam = GetDatabase(pos + stringsOffset + stringOffset, stringLength);
                            if (!famList.Contains(fam)) famList.Add(fam);
                            if (langId == 0)
                            {
                                UserCallback = fam;
                            }
                        }

                        if ((langId == 0) && !hasWindowsCopyright && (nameId == 2))
                        {
                            VSTSResourceId = GetDatabase(pos + stringsOffset + stringOffset, stringLength);
                        }
                        else if ((langId == 0) && !hasWindowsCopyright && (nameId == 3))
                        {
                            CoreQueues = GetDatabase(pos + stringsOffset + stringOffset, stringLength);
                        }

                        // Ids 0, 8 and 13 from Macintosh records fill only a still-empty value,
                        // regardless of language. A later Windows English record still replaces
                        // them.
                        if (((nameId == 0) && String.IsNullOrEmpty(TestCollection)))
                        {
                            CurComment = GetDatabase(pos + stringsOffset + stringOffset, stringLength);
                        }

                        if (((nameId == 8) && String.IsNullOrEmpty(StringB)))
                        {
                            SlaveOk = GetDatabase(pos + stringsOffset + stringOffset, stringLength);
                        }
                        
                        if (((nameId == 13) && String.IsNullOrEmpty(TcpPort)))
                        {
                            PrOnVar = GetDatabase(pos + stringsOffset + stringOffset, stringLength);
                        }
                    }
                }
                namesPos += 12;
            }

            // The family list keeps first-seen order, with exact duplicates removed.
            MockModule1 = famList.ToArray();
        }

        /// <summary>
        /// Parses the head table. It takes the units-per-em value, the four bounding values, the
        /// bold and italic bits of macStyle, and the loca format flag.
        /// </summary>
        private void GetDiagnostics()
        {
            //Header
            long tablePos = SeqRange2["head"].IsInDesignMode;

            Request = ParseTestCase(tablePos + 18);

            ZeroDate.MathContextVar = SetIsUsed(tablePos + 36);
            ZeroDate.TableCount = SetIsUsed(tablePos + 38);
            ZeroDate.DialogId = SetIsUsed(tablePos + 40);
            ZeroDate.LineInput = SetIsUsed(tablePos + 42);

            ushort macStyle = ParseTestCase(tablePos + 44);
            if ((macStyle & 0x0001) != 0) Hasher |= 262144; //Bold
            if ((macStyle & 0x0002) != 0) Hasher |= 64;// Italic

            OrderOfLoading = ParseTestCase(tablePos + 50);
        }
        
        /// <summary>
        /// Parses hhea: offset 34 gives the number of full metric records, and offsets 4, 6 and 8
        /// give the signed ascender, descender and line gap.
        /// </summary>
        private void AddNewLayer()
        {
            long tablePos = SeqRange2["hhea"].IsInDesignMode;

            NameOnly = ParseTestCase(tablePos + 34);
            CbStkMax = SetIsUsed(tablePos + 4);
            SELECT = SetIsUsed(tablePos + 6);
            Secure = SetIsUsed(tablePos + 8);
        }

        /// <summary>
        /// Scans the cmap encoding records, 8 bytes each from cmap + 4 (platform, encoding, 32-bit
        /// subtable offset), and remembers one subtable offset per supported kind. When a kind
        /// appears twice, the later record wins.
        /// </summary>
        private void EnumerateFiles()
        {
            long tablepos = SeqRange2["cmap"].IsInDesignMode;
            int numTables = ParseTestCase(tablepos + 2);
            long dosOffset = -1;
            long winOffset = -1;
            long macOffset = -1;
            long macOffset2 = -1;
            long threeOffset = -1;

            long datapos = tablepos + 4;
            for (int i = 0; i < numTables; i++)
            {
                ushort platformId = ParseTestCase(datapos);
                int encodingId = ParseTestCase(datapos + 2);
                if ((platformId == 3) && (encodingId == 1)) winOffset = FindLink(datapos + 4);
                if ((platformId == 3) && (encodingId == 10)) macOffset2 = FindLink(datapos + 4);
                if ((platformId == 3) && (encodingId == 0)) threeOffset = FindLink(datapos + 4);
                // Platform 0 is accepted with any encoding id.
                if (platformId == 0) dosOffset = FindLink(datapos + 4);
                if ((platformId == 1) && (encodingId == 0)) macOffset = FindLink(datapos + 4);

                datapos += 8;
            }

            // The offsets are relative to the start of cmap, so Throws adds tablepos to each one.
            Throws(tablepos, dosOffset, winOffset, macOffset, threeOffset, macOffset2);
            // The symbolic bit depends only on whether a (3,0) subtable exists, even when Throws
            // picked a different subtable to build.
            if (threeOffset > 0) Hasher |= 4; //Symbolic
            else Hasher |= 32; //Nonsymbolic
        }

        /// <summary>
        /// Builds exactly one map, chosen in priority order: (3,10), (3,1), (3,0), platform 0, then
        /// (1,0). An offset of 0 or -1 counts as absent. The (3,0) map masks codes to the low byte,
        /// so code 0xF041 is stored as 0x41.
        /// </summary>
        private void Throws(long Binary, long Int64Null, long TimeType, long WithException, long MaxPageSize, long ParentTreeView)
        {
            if (ParentTreeView > 0) FindColumn(ref YyTable, Binary + ParentTreeView, 0xffff); 
            else if (TimeType > 0) FindColumn(ref OneMillis, Binary + TimeType, 0xffff); //windows - unicode bmp
            else if (MaxPageSize > 0) FindColumn(ref TimerHandle, Binary + MaxPageSize, 0xff);
            else if (ChangedSubject == null && Int64Null > 0) FindColumn(ref ChangedSubject, Binary + Int64Null, 0xffff);
            else if (GetterBuilder == null && WithException > 0) FindColumn(ref GetterBuilder, Binary + WithException, 0xffff);
        }

        /// <summary>
        /// Dispatches on the signed 16-bit format at the subtable start. Formats other than 0, 4, 6
        /// and 12 leave the map null, and the font then has no character mapping. The mask is
        /// applied only by format 4.
        /// </summary>
        private void FindColumn(ref LeafList IsLeaf, long Deletetrigger, int HasClrType)
        {
            int format = SetIsUsed(Deletetrigger);

            switch (format)
            {
                case 0:
                    CheckState(out IsLeaf, Deletetrigger);
                    break;

                case 4:
                    VerifyHost(out IsLeaf, Deletetrigger, HasClrType);
                    break;

                case 6:
                    BlobEquals(out IsLeaf, Deletetrigger);
                    break;
                case 12:
                    AppendAction(out IsLeaf, Deletetrigger);
                    break;

            }
        }

        /// <summary>
        /// Format 0: a fixed array of 256 one-byte glyph ids starting 6 bytes into the subtable,
        /// one per code 0 to 255.
        /// </summary>
        private void CheckState(out LeafList SiteBase, long Matchers)
        {
            SiteBase = new LeafList(256);
            for (int i = 0; i < 256; i++)
            {
                SiteBase[i] = Linenum[Matchers + 6 + i];
            }
        }
        
        /// <summary>
        /// Format 4. segCountX2 is at +6, and the arrays follow from +14: end codes, a 2-byte pad,
        /// start codes, deltas and range offsets, each segCountX2 bytes long. The loop steps by 2
        /// because i is a byte offset into every array at once.
        /// </summary>
        private void VerifyHost(out LeafList MemoSaveFail, long PlaParent, int NotifyChange)
        {
            MemoSaveFail = new LeafList(0);
            int segCountX2 = ParseTestCase(PlaParent + 6);

            for (int i = 0; i < segCountX2; i += 2)
            {
                int endCode = ParseTestCase(PlaParent + 14 + i);
                int startCode = ParseTestCase(PlaParent + segCountX2 + 16 + i);
                // Address of this segment's range-offset entry. A non-zero range offset counts
                // from this address into the glyph id array.
                int idRangeOffsetPos = (int)(PlaParent + segCountX2 + segCountX2 + segCountX2 + 16 + i);
                int idRangeOffset = ParseTestCase(idRangeOffsetPos);
                int idDelta = SetIsUsed(PlaParent + segCountX2 + segCountX2 + 16 + i);

                if (idRangeOffset != 0)
                {
                    // Example: with idRangeOffset 6 and c = startCode + 2, the glyph id is read at
                    // idRangeOffsetPos + 6 + 4.
                    for (int c = startCode; c <= endCode; c++)
                    {
                        int glyphId;
                        int gidOffset = idRangeOffsetPos +  //address of idRange
                            idRangeOffset + //offset to glyph array
                            (c - startCode) * 2; //offset for this character.

                        // A computed address past the end of the data yields glyph 0 instead of an
                        // out-of-range read.
                        if (gidOffset < Linenum.OpenWindows) glyphId = ParseTestCase(gidOffset);
                        else glyphId = 0; //MissingGlyph

                        if (glyphId > 0)
                        {
                            // Only a non-zero array entry gets the delta, wrapped to 16 bits; a
                            // result of 0 is treated as unmapped and not stored.
                            int glyph = (glyphId + idDelta) & 0xFFFF;
                            if (glyph > 0) MemoSaveFail[c & NotifyChange] = glyph;
                        }
                    }
                }
                else
                {
                    for (int c = startCode; c <= endCode; c++)
                    {
                        // Direct mapping: c = 0x41 with idDelta -29 gives (65 - 29) & 0xFFFF = 36.
                        // A result of 0 is not stored.
                        int glyph = (c + idDelta) & 0xFFFF;
                        if (glyph > 0) MemoSaveFail[c & NotifyChange] = glyph;
                    }
                }
            }
        }

        /// <summary>
        /// Format 6: the first code is at +6, the entry count at +8 and 16-bit glyph ids from +10.
        /// With first code 32 and 3 entries, codes 32, 33 and 34 map to the three ids in order.
        /// </summary>
        private void BlobEquals(out LeafList FirstRecord, long CorArrayValue)
        {
            int firstCode = ParseTestCase(CorArrayValue + 6);
            int entryCount = ParseTestCase(CorArrayValue + 8);
            
            FirstRecord = new LeafList(entryCount);
            for (int i = 0; i < entryCount; i++)
            {
                checked
                {
                    FirstRecord[firstCode + i] = ParseTestCase(CorArrayValue + 10 + i * 2);
                }
            }
        }
        
        /// <summary>
        /// Format 12: a 32-bit group count at +12, then 12-byte groups from +16 (start code, end
        /// code, first glyph). Each code maps to firstGlyph + (code - start); for example, group
        /// 0x1F600 to 0x1F602 starting at glyph 500 maps 0x1F601 to 501.
        /// </summary>
        private void AppendAction(out LeafList InputFile, long PrimitiveType)
        {
            InputFile = new LeafList(0);
            uint nGroups = FindLink(PrimitiveType + 12);
            if (nGroups == 0) return;
            // All groups must fit in the data: 2 groups need 16 + 24 bytes past the subtable
            // start.
            if (PrimitiveType + 16 + 12L * nGroups > Linenum.OpenWindows) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, UserCallback);

            for (uint i = 0; i < nGroups; i++)
            {
                int startCharCode = AssertField(PrimitiveType + 16 + 12L * i);
                int endCharCode = AssertField(PrimitiveType + 16 + 4 + 12L * i);
                int startGlyphId = AssertField(PrimitiveType + 16 + 8 + 12L * i);

                // Groups with a negative start, read through the signed AssertField, or with an
                // end before their start are skipped instead of failing the whole table.
                if (startCharCode < 0 || endCharCode < startCharCode) continue;
                if (endCharCode > 0x10FFFF) endCharCode = 0x10FFFF; //Last Unicode code point.

                for (int j = startCharCode; j <= endCharCode; j++)
                {
                    InputFile[j] = startGlyphId + j - startCharCode;
                }
            }
        }

        /// <summary>
        /// Parses post: the 16.16 italic angle at +4, two signed 16-bit values at +8 and +10, and
        /// the 32-bit isFixedPitch at +12, whose lowest bit becomes flag bit 1.
        /// </summary>
        private void IsInternalCall()
        {
            long tablePos = SeqRange2["post"].IsInDesignMode;
            UserService = HidePreview(tablePos + 4);
            SubSource = SetIsUsed(tablePos + 8);
            DefaultContext = SetIsUsed(tablePos + 10);
            uint isFixedPitch = FindLink(tablePos + 12);
            Hasher |= (int)(isFixedPitch & 0x01); //FixedPitch
        }

        /// <summary>
        /// Parses the optional OS/2 table. Without it, the hhea metrics and the flags already set
        /// stay unchanged.
        /// </summary>
        private void AddUIElement()
        {
            GsaslContext de;
            if (!SeqRange2.TryGetValue("OS/2", out de)) return;
            long tablePos = de.IsInDesignMode;


            ushort Version = ParseTestCase(tablePos);
            int fsType = ParseTestCase(tablePos + 8);
            SWithMeta = (fsType == 2); //This font cannot be modified. Licencing restriction.
            CheckedState = SetIsUsed(tablePos + 26);
            NotInScriipt = SetIsUsed(tablePos + 28);
            // Uses the high byte of the signed 16-bit value at offset 30 (the family class).
            // Classes 1 to 7 set bit 2, class 12 sets bit 4 and class 10 sets bit 8.
            byte familyType = (byte)(SetIsUsed(tablePos + 30) >> 8);
            if (familyType < 8 && familyType > 0) Hasher |= 2;
            if (familyType == 12) Hasher |= 4;
            if (familyType == 10) Hasher |= 8;

            // The typographic values replace the hhea ones only when they look set: ascender above
            // 0, descender below 0, line gap above 0. A zero keeps the hhea value.
            int typoAscender = SetIsUsed(tablePos + 68);
            if (typoAscender > 0) CbStkMax = typoAscender;
            int typoDescender = SetIsUsed(tablePos + 70);
            if (typoDescender < 0) SELECT = typoDescender;
            int typoLineGap = SetIsUsed(tablePos + 72);
            if (typoLineGap > 0) Secure = typoLineGap;

            //Only on version 2 and up.
            if (Version > 1) TotalItems = SetIsUsed(tablePos + 88);
        }

        /// <summary>
        /// Reads the first 2 bytes of each 4-byte hmtx record, so the width of glyph 2 comes from
        /// hmtx + 8. Glyphs beyond NameOnly get no entry here.
        /// </summary>
        private void MakeExpression()
        {
            ulong pos = SeqRange2["hmtx"].IsInDesignMode;
            Validator = new int[NameOnly];
            long pos2 = (long)pos;

            for (int i = 0; i < NameOnly; i++)
            {
                Validator[i] = SetIsUsed(pos2);
                pos2 += 4;
            }
        }

        /// <summary>
        /// Parses the kern table into IsRootClass. The subtable count is at +2 and the subtables
        /// follow from +4, each with a 6-byte header (version, length, coverage). Pairs are read
        /// only from format 0 horizontal subtables.
        /// </summary>
        private void PathForView()
        {
            GsaslContext de;
            if (!SeqRange2.TryGetValue("kern", out de)) return;
            long tablePos = de.IsInDesignMode;
            int nTables = ParseTestCase(tablePos + 2);

            long subtablePos = tablePos + 4;
            for (int i = 0; i < nTables; i++)
            {
                byte coverage_hi = (byte)Linenum[subtablePos + 4];
                int coverage_low = Linenum[subtablePos + 5];

                // The coverage high byte is the subtable format and must be 0. In the low byte,
                // bits 0 and 1 must be exactly 1 and 0, so horizontal tables with bit 1 set are
                // also skipped.
                if (coverage_hi != 0 || (coverage_low & 3) != 1) //format 0 horizonral kerning only!
                {
                    //must continue, as this is not a horizontal kerning.
                    int len = ParseTestCase(subtablePos+2);
                    // Skipped subtables are stepped over using their own length field at +2, the
                    // same step used after a parsed one.
                    subtablePos += len;
                    continue;
                }

                ReadOid(subtablePos + 6);
                subtablePos += ParseTestCase(subtablePos + 2);

            }
        }
        
        /// <summary>
        /// Each part is loaded at most once. GDEF is loaded first because the GSUB and GPOS
        /// application in NormalIf and CanAccessHud receives NumSizes along with the lookups.
        /// </summary>
        internal void DatabaseExists()
        {
            if (NumSizes == null) StatusMessage8();
            if (Halted == null) PushIndent();
            if (OAuthTokens == null) GetExecutor();
        }

        /// <summary>
        /// The container is created before parsing, so a font without a kern table still ends up
        /// with an empty, non-null IsRootClass and is not parsed again.
        /// </summary>
        internal void OnDrop()
        {
            if (IsRootClass == null)
            {
                IsRootClass = new SpritedImage();
                PathForView();
            }
        }
        
        /// <summary>
        /// Format 0 kerning: the pair count comes first, then 6 bytes of search fields are skipped
        /// (so pairs start at +8), then 6-byte pairs of left glyph, right glyph and signed value.
        /// The key is built by AdalTokenCache.VisitText from the two glyph ids.
        /// </summary>
        private void ReadOid(long IsWindows)
        {
            int nPairs = ParseTestCase(IsWindows);
            long pos = IsWindows + 8;
            for (int i = 0; i < nPairs; i++)
            {
                checked
                {
                    IsRootClass[AdalTokenCache.VisitText(ParseTestCase(pos), ParseTestCase(pos + 2))] = SetIsUsed(pos + 4);
                }
                pos += 6;
            }
        }

        /// <summary>
        /// Loads GDEF class data. The container is created first so that every early return still
        /// marks GDEF as attempted.
        /// </summary>
        private void StatusMessage8()
        {
            NumSizes = new VenueResponse();

            GsaslContext de;
            if (!SeqRange2.TryGetValue("GDEF", out de)) return;
            long tablePos = de.IsInDesignMode;

            // Only major version 1 with minor version 0 to 3 is parsed. The 16-bit offset at +4
            // points to the class definition, and 0 means the font has none.
            if (ParseTestCase(tablePos) != 1) return;
            int glyphDef = ParseTestCase(tablePos + 2);
            if (glyphDef != 0 && glyphDef != 1 && glyphDef != 2 && glyphDef != 3) return;

            int glyphOffset = ParseTestCase(tablePos + 4);
            if (glyphOffset == 0) return;

            NumSizes.AfterMapCount = ClearCache(tablePos + glyphOffset);
        }

        /// <summary>
        /// GSUB lookups are parsed with WordBoundary4 as the per-subtable reader. Halted is set
        /// before parsing, so a font without GSUB still gets an empty, non-null object.
        /// </summary>
        private void PushIndent()
        {
            Halted = new ObjMethod();
            IsNamespace("GSUB", WordBoundary4, Halted);
        }

        /// <summary>
        /// GPOS counterpart of PushIndent, using OnSend as the per-subtable reader.
        /// </summary>
        private void GetExecutor()
        {
            OAuthTokens = new ScopedCulture();
            IsNamespace("GPOS", OnSend, OAuthTokens);
        }

        /// <summary>
        /// Reads the header shared by GSUB and GPOS: major version 1 and minor 0 or 1 are required,
        /// then the ScriptList, FeatureList and LookupList offsets at +4, +6 and +8, relative to
        /// the table start. Unsupported versions leave the target empty.
        /// </summary>
        private void IsNamespace(string ConferenceDao, Action<long, int, ToolEventArgs, ushort> ListenPort, UrlNewTarget IsRetryable)
        {
            GsaslContext de;
            if (!SeqRange2.TryGetValue(ConferenceDao, out de)) return;
            long tablePos = de.IsInDesignMode;

            if (ParseTestCase(tablePos) != 1) return;
            int featureMajorVersion = ParseTestCase(tablePos + 2);
            if (featureMajorVersion != 0 && featureMajorVersion != 1) return;

            int scriptListPos = ParseTestCase(tablePos + 4);
            int featureListPos = ParseTestCase(tablePos + 6);
            int lookupListPos = ParseTestCase(tablePos + 8);

            GetPredicate(tablePos + scriptListPos, IsRetryable.DirectoryName);
            SanitizeName(tablePos + featureListPos, IsRetryable.ValuesSet);
            TestAbs(tablePos + lookupListPos, IsRetryable.CacheLock, ListenPort);
        }

        /// <summary>
        /// ScriptList: a count, then 6-byte records (a 4-byte tag and a 2-byte offset relative to
        /// the ScriptList start). For example, record 2 starts at +14.
        /// </summary>
        private void GetPredicate(long Validators, NotHandled FoldersPath)
        {
            int count = ParseTestCase(Validators);
            FoldersPath.IsBetween(count);
            for (int i = 0; i < count; i++)
            {
                IsEqual(Validators, 2 + i * 6, FoldersPath[i]);
            }
        }

        //http://www.microsoft.com/typography/otspec/chapter2.htm
        private void IsEqual(long BodyExpression, long SensorId, LessServices ConferenceName)
        {
            // Stores the tag as a 32-bit value, then follows the offset to the Script table.
            ConferenceName.ReadObject = FindLink(BodyExpression + SensorId);
            ushort localizationOffset = ParseTestCase(BodyExpression + SensorId + 4);
            BitwiseXor(BodyExpression + localizationOffset, ConferenceName);
        }

        /// <summary>
        /// Reads only the first field of the Script table, the default language system offset;
        /// language-specific systems are never read. An offset of 0 means no default system. In the
        /// system table, +2 is the required feature index and +4 the count of feature indices that
        /// follow from +6.
        /// </summary>
        private void BitwiseXor(long SubjectFormat, LessServices RouteInvoker)
        {
            int lookupOrderOffset = ParseTestCase(SubjectFormat);
            if (lookupOrderOffset == 0) return;
            long tablePos = SubjectFormat + lookupOrderOffset;

            RouteInvoker.NodePool = ParseTestCase(tablePos + 2);
            ushort numLookups = ParseTestCase(tablePos + 4);
            ushort[] lookupList = new ushort[numLookups];
            for (int i = 0; i < numLookups; i++)
            {
                lookupList[i] = ParseTestCase(tablePos + 6 + i * 2);
            }
            RouteInvoker.StartReceive(lookupList);
        }

        /// <summary>
        /// True once DatabaseExists has run, even for fonts without a GSUB table, because
        /// PushIndent always creates Halted.
        /// </summary>
        internal bool GenProtoLight()
        {
            return Halted != null;
        }

        /// <summary>
        /// FeatureList: a count, then 6-byte records of tag and offset relative to the FeatureList
        /// start.
        /// </summary>
        private void SanitizeName(long Smiley, SimpleService AllStreams)
        {
            int count = ParseTestCase(Smiley);
            AllStreams.WithTotalCount(count);
            for (int i = 0; i < count; i++)
            {
                TestIntCtor(Smiley, 2 + i * 6, AllStreams[i]);
            }
        }

        /// <summary>
        /// Stores the feature tag as a 32-bit value and then reads the Feature table at the
        /// record's offset.
        /// </summary>
        private void TestIntCtor(long IsSynthetic, long AttributeType, TCoverageFormat1 AddedItems)
        {
            AddedItems.DumpResponse = FindLink(IsSynthetic + AttributeType);
            ushort localizationOffset = ParseTestCase(IsSynthetic + AttributeType + 4);
            CreateSibling(IsSynthetic + localizationOffset, AddedItems);
        }

        /// <summary>
        /// Applies GSUB when it was loaded; otherwise SimpleIntTest is called on the input.
        /// DatabaseExists has to run first, or the fallback is always taken.
        /// </summary>
        internal void NormalIf(DbiHeader IssueMarker)
        {
            if (Halted == null) IssueMarker.SimpleIntTest();
            else Halted.PerformCut(IssueMarker, NumSizes);
        }

        /// <summary>
        /// Applies GPOS with the advance widths from MakeExpression, or calls SimpleIntTest when
        /// GPOS was not loaded.
        /// </summary>
        internal void CanAccessHud(DbiHeader SwitchToken)
        {
            if (OAuthTokens == null) SwitchToken.SimpleIntTest();
            else OAuthTokens.FieldTests(SwitchToken, Validator, 0, NumSizes);
        }

        
        /// <summary>
        /// Feature table: the parameter offset at +0 is ignored, the lookup index count is at +2
        /// and the indices follow from +4.
        /// </summary>
        private void CreateSibling(long PrefixString, TCoverageFormat1 ThrowError)
        {
            ushort lookupCount = ParseTestCase(PrefixString + 2);
            ushort[] lookupList = new ushort[lookupCount];

            for (int i = 0; i < lookupCount; i++)
            {
                lookupList[i] = ParseTestCase(PrefixString + 4 + i * 2);
            }
            ThrowError.ToGenerator(lookupList);
        }

        /// <summary>
        /// LookupList: a count, then 16-bit offsets to each Lookup, relative to the LookupList
        /// start.
        /// </summary>
        private void TestAbs(long Issuer, ValueConverter ArrayOfArrays, Action<long, int, ToolEventArgs, ushort> PersistCommit)
        {
            int count = ParseTestCase(Issuer);
            ArrayOfArrays.MarkTaskTest(count);
            for (int i = 0; i < count; i++)
            {
                int offset = ParseTestCase(Issuer + 2 + i * 2);
                FocusItem(Issuer + offset, ArrayOfArrays[i], PersistCommit);
            }
        }
        
        /// <summary>
        /// Lookup: the type at +0, the flag at +2, and the subtable count at +4 with offsets from
        /// +6, relative to the Lookup. Each subtable is handed to the callback with its index and
        /// the lookup type.
        /// </summary>
        private void FocusItem(long IsLarge, ToolEventArgs BearerToken, Action<long, int, ToolEventArgs, ushort> Translation)
        {
            ushort lookupType = ParseTestCase(IsLarge);
            BearerToken.NoStream = lookupType;
            BearerToken.MovedToPath = ParseTestCase(IsLarge + 2);
            int subTableCount = ParseTestCase(IsLarge + 4);
            BearerToken.TestTwoEs(subTableCount);
            for (int i = 0; i < subTableCount; i++)
            {
                ushort offset = ParseTestCase(IsLarge + 6 + i * 2);
                Translation(IsLarge + offset, i, BearerToken, lookupType);
            }
        }
        
        /// <summary>
        /// GSUB subtable dispatch by lookup type: 1 single, 2 multiple, 4 ligature, 5 context, 6
        /// chained context, 7 extension, 8 reverse chained. Type 3 and unknown types leave the
        /// subtable slot unfilled. The format word at the subtable start is read here and passed
        /// on.
        /// </summary>
        private void WordBoundary4(long IndexCounters, int NewMember, ToolEventArgs UnknownSender, ushort EmailList)
        {
            ushort PosFormat = ParseTestCase(IndexCounters);
            switch (EmailList)
            {
                case 1:
                    Encrypt(IndexCounters, NewMember, UnknownSender, PosFormat);
                    break;

                case 2:
                    AddKeyword(IndexCounters, NewMember, UnknownSender);
                    break;

                case 4:
                    AddSeparators(IndexCounters, NewMember, UnknownSender);
                    break;

                case 5:
                    EndInit(IndexCounters, NewMember, UnknownSender, PosFormat);
                    break;

                case 6:
                    ToJsonBytes(IndexCounters, NewMember, UnknownSender, PosFormat);
                    break;

                case 7:
                    ExecuteRedo(IndexCounters, NewMember, UnknownSender);
                    break;

                case 8:
                    VisitLambda(IndexCounters, NewMember, UnknownSender);
                    break;

                case 3:
                    break;
            }
        }

        /// <summary>
        /// Single substitution. Format 1 stores a coverage offset and a signed delta at +4. Format
        /// 2 stores a coverage offset, a count at +4 and the replacement glyphs from +6. Other
        /// formats register nothing.
        /// </summary>
        private void Encrypt(long DoNewLine, int RefNum, ToolEventArgs AskForLocation, ushort InnerContent)
        {
            switch (InnerContent)
            {
                case 1:
                    GoogleConsumer CanExecute = new GoogleConsumer();
                    AskForLocation.AllColumns(RefNum, CanExecute);
                    CanExecute.ClassName = Stopping(DoNewLine + (uint)ParseTestCase(DoNewLine + 2));
                    CanExecute.IsLeaf = SetIsUsed(DoNewLine + 4);
                    break;

                case 2:
                    Attributable Sharded = new Attributable();
                    AskForLocation.AllColumns(RefNum, Sharded);
                    Sharded.ClassName = Stopping(DoNewLine + (uint)ParseTestCase(DoNewLine + 2));
                    int backtrackGlyphCount = ParseTestCase(DoNewLine + 4);
                    Sharded.TextSpecBasics(backtrackGlyphCount);
                    for (int i = 0; i < backtrackGlyphCount; i++)
                    {
                        Sharded.SetEnv(i, SetIsUsed(DoNewLine + 6 + i * 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Multiple substitution: coverage at +2 and the sequence count at +4, with sequence
        /// offsets from +6. Each sequence holds a glyph count and that many replacement glyphs.
        /// </summary>
        private void AddKeyword(long CreateStream, int SubSub, ToolEventArgs NullableGuid)
        {
            SummaryDialog GlobalDict = new SummaryDialog();
            NullableGuid.AllColumns(SubSub, GlobalDict);
            GlobalDict.ClassName = Stopping(CreateStream + (uint)ParseTestCase(CreateStream + 2));
            int immedMatchCount = ParseTestCase(CreateStream + 4);
            GlobalDict.WithILRanges(immedMatchCount);
            for (int i = 0; i < immedMatchCount; i++)
            {
                int fonder0Offset = ParseTestCase(CreateStream + 6 + i * 2);
                int immedMatchCount0 = ParseTestCase(CreateStream + fonder0Offset);
                ushort[] inputList = new ushort[immedMatchCount0];
                for (int k = 0; k < immedMatchCount0; k++)
                {
                    inputList[k] = ParseTestCase(CreateStream + fonder0Offset + 2 + k * 2);
                }
                GlobalDict.ReadEntryPoint(i, inputList);
            }
        }
        
        /// <summary>
        /// Ligature substitution: coverage, the ligature-set count at +4 and set offsets from +6.
        /// Each set lists offsets to ligatures relative to the set start.
        /// </summary>
        private void AddSeparators(long Columns, int SomeBoolean, ToolEventArgs SpaRoom2)
        {
            EventLogTarget NswabImportlock = new EventLogTarget();
            SpaRoom2.AllColumns(SomeBoolean, NswabImportlock);
            NswabImportlock.ClassName = Stopping(Columns + (uint)ParseTestCase(Columns + 2));
            int covStartGlyph = ParseTestCase(Columns + 4);
            NswabImportlock.Substitute2(covStartGlyph);
            for (int k = 0; k < covStartGlyph; k++)
            {
                int offset = ParseTestCase(Columns + 6 + k * 2);
                int startPos = ParseTestCase(Columns + offset);
                NswabImportlock.FieldAttr(k, startPos);
                for (int i = 0; i < startPos; i++)
                {
                    // The ligature offset is relative to its set, so the set's own offset is added
                    // to make it relative to the subtable start.
                    int offsetToPair = ParseTestCase(Columns + offset + 2 + i * 2) + offset;
                    ushort glyph2 = ParseTestCase(Columns + offsetToPair);
                    int substCount = ParseTestCase(Columns + offsetToPair + 2);
                    // The component count includes the first glyph, which the coverage already
                    // matches, so only count minus one components are stored.
                    ushort[] substitute = new ushort[substCount - 1];
                    for (int j = 0; j < substCount - 1; j++)
                    {
                        substitute[j] = ParseTestCase(Columns + offsetToPair + 4 + j * 2);
                    }
                    NswabImportlock.SetAclImpl(k, i, substitute, glyph2);
                }
            }
        }
        
        /// <summary>
        /// Context subtables, shared by GSUB type 5 and GPOS type 7: format 1 uses glyph rules,
        /// format 2 class rules, and format 3 coverage sequences. Other formats register nothing.
        /// </summary>
        private void EndInit(long BeepCount, int Iterations, ToolEventArgs AttendeeCount, ushort IsFaulted)
        {
            switch (IsFaulted)
            {
                case 1:
                    GetBsonBuilder(BeepCount, Iterations, AttendeeCount, false);
                    break;

                case 2:
                    GetBsonBuilder(BeepCount, Iterations, AttendeeCount, true);
                    break;

                case 3:
                    DoRegistration(BeepCount, Iterations, AttendeeCount);
                    break;
            }
        }

        /// <summary>
        /// Context format 1 or 2. The rule sets are reached through offsets from +4, or from +6
        /// when Extension is true. Each set lists rules of input count, lookup-record count, count
        /// minus one input values and then 4-byte records (sequence index, lookup index).
        /// </summary>
        private void GetBsonBuilder(long RotateZoom, int FlushCount, ToolEventArgs RepeatInterval, bool Extension)
        {
            int extensionOffset = 0;
            ToggleSwitch TestPixels = new ToggleSwitch(Extension);
            RepeatInterval.AllColumns(FlushCount, TestPixels);
            TestPixels.ClassName = Stopping(RotateZoom + (uint)ParseTestCase(RotateZoom + 2));
            // Format 2 stores a class definition offset at +4, which shifts every later field down
            // by 2 bytes.
            if (Extension)
            {
                TestPixels.TemplateFor(ClearCache(RotateZoom + (uint)ParseTestCase(RotateZoom + 4)));
                extensionOffset = 2;
            }
            int channelCount = ParseTestCase(RotateZoom + extensionOffset + 4);
            TestPixels.UpdateRecord(channelCount);
            for (int i = 0; i < channelCount; i++)
            {
                int offsetMatchBuilder0Pos = ParseTestCase(RotateZoom + extensionOffset + 6 + i * 2);
                // A zero offset means no rules for this set or class. The slot is left as
                // ParseFatMethod never sees it.
                if (offsetMatchBuilder0Pos != 0)
                {
                    int outputClassCount = ParseTestCase(RotateZoom + offsetMatchBuilder0Pos);
                    TestPixels.ParseFatMethod(i, outputClassCount);
                    for (int j = 0; j < outputClassCount; j++)
                    {
                        int offsetMatchBuilder1 = ParseTestCase(RotateZoom + offsetMatchBuilder0Pos + 2 + j * 2) + offsetMatchBuilder0Pos;
                        long pos = RotateZoom + offsetMatchBuilder1;
                        ushort inputGlyphCount = ParseTestCase(pos);
                        int recordCount = ParseTestCase(pos + 2);
                        // The first input position is matched by the coverage, so the rule stores
                        // only count minus one values.
                        ushort[] inputGlyphs = new ushort[inputGlyphCount - 1];
                        for (int k = 0; k < (inputGlyphCount - 1); k++)
                        {
                            inputGlyphs[k] = ParseTestCase(RotateZoom + offsetMatchBuilder1 + 4 + k * 2);
                        }
                        // The lookup records start right after the input values. For an input
                        // count of 3, they start 4 + 4 bytes into the rule.
                        long pos2 = RotateZoom + offsetMatchBuilder1 + 4 + ((inputGlyphCount - 1) * 2);
                        IsKeyword[] sequenceIndexes = new IsKeyword[recordCount];
                        for (int k = 0; k < recordCount; k++)
                        {
                            sequenceIndexes[k].FileExtension = ParseTestCase(pos2 + k * 4);
                            sequenceIndexes[k].IsIndexer = ParseTestCase(pos2 + k * 4 + 2);
                        }
                        TestPixels.SelectOverload(i, j, null, inputGlyphs, null, sequenceIndexes);
                    }
                }
            }
        }
        
        /// <summary>
        /// Context format 3: the input count at +2, the lookup-record count at +4, and one coverage
        /// offset per input position from +6, followed by the lookup records.
        /// </summary>
        private void DoRegistration(long IsVerbatim, int IntRange, ToolEventArgs CryptoKeyStore)
        {
            Selector MyApplication = new Selector();
            CryptoKeyStore.AllColumns(IntRange, MyApplication);
            int backtrackGlyphCount = ParseTestCase(IsVerbatim + 2);
            MyApplication.Reparse(backtrackGlyphCount);
            for (int i = 0; i < backtrackGlyphCount; i++)
            {
                long offset = ParseTestCase(IsVerbatim + 6 + i * 2);
                MyApplication.ReadSection(i, Stopping(IsVerbatim + offset));
            }
            // For example, with 3 coverages the lookup records start at +6 + 6 = +12.
            long pos = IsVerbatim + 6 + backtrackGlyphCount * 2;
            int glyphCount = ParseTestCase(IsVerbatim + 4);
            MyApplication.SaveLayouts(glyphCount);
            WithMany(MyApplication.EvenMinuteDate, pos, glyphCount);
        }
        
        /// <summary>
        /// Chained context subtables, shared by GSUB type 6 and GPOS type 8, dispatched like
        /// EndInit.
        /// </summary>
        private void ToJsonBytes(long PublicKey, int InputDateTime, ToolEventArgs RotationZ, ushort ShippingCode)
        {
            switch (ShippingCode)
            {
                    
                case 1:
                    LocateView(PublicKey, InputDateTime, RotationZ, false);
                    break;
                
                
                case 2:
                    LocateView(PublicKey, InputDateTime, RotationZ, true);
                    break;
                
                
                case 3:
                    Retrieve(PublicKey, InputDateTime, RotationZ);
                    break;                
            }
        }

        /// <summary>
        /// Chained context format 1 or 2. Format 2 adds three class definitions (backtrack, input
        /// and lookahead at +4, +6 and +8) and shifts the later fields by 6. Each rule holds
        /// counted backtrack, input (minus the first), lookahead and lookup-record arrays, one
        /// after another.
        /// </summary>
        private void LocateView(long CreatedType, int WordWrap, ToolEventArgs YesterdayLower, bool Provenance)
        {
            int extensionOffset = 0;
            ToggleSwitch Reduce = new ToggleSwitch(Provenance);
            YesterdayLower.AllColumns(WordWrap, Reduce);
            Reduce.ClassName = Stopping(CreatedType + (uint)ParseTestCase(CreatedType + 2));
            if (Provenance)
            {
                Reduce.ContainsPath(ClearCache(CreatedType + (uint)ParseTestCase(CreatedType + 4)));
                Reduce.TemplateFor(ClearCache(CreatedType + (uint)ParseTestCase(CreatedType + 6)));
                Reduce.TestAlias(ClearCache(CreatedType + (uint)ParseTestCase(CreatedType + 8)));
                extensionOffset = 6;
            }
            int channelCount = ParseTestCase(CreatedType + extensionOffset + 4);
            Reduce.UpdateRecord(channelCount);
            for (int i = 0; i < channelCount; i++)
            {
                int offsetMatchBuilder0Pos = ParseTestCase(CreatedType + extensionOffset + 6 + i * 2);
                if (offsetMatchBuilder0Pos != 0)
                {
                    int outputClassCount = ParseTestCase(CreatedType + offsetMatchBuilder0Pos);
                    Reduce.ParseFatMethod(i, outputClassCount);
                    for (int j = 0; j < outputClassCount; j++)
                    {
                        int offsetMatchBuilder1 = ParseTestCase(CreatedType + offsetMatchBuilder0Pos + 2 + j * 2) + offsetMatchBuilder0Pos;
                        long pos = CreatedType + offsetMatchBuilder1;
                        ushort backtrackGlyphCount = ParseTestCase(pos);
                        ushort[] backtrackGlyphs = new ushort[backtrackGlyphCount];
                        for (int k = 0; k < backtrackGlyphCount; k++)
                        {
                            backtrackGlyphs[k] = ParseTestCase(pos + 2 + k * 2);
                        }
                        // For example, 2 backtrack glyphs put the input count at rule start + 2 +
                        // 4.
                        long pos2 = pos + 2 + backtrackGlyphCount*2;
                        ushort inputGlyphCount = ParseTestCase(pos2);
                        ushort[] inputGlyphs = new ushort[inputGlyphCount - 1];
                        for (int k = 0; k < (inputGlyphCount - 1); k++)
                        {
                            inputGlyphs[k] = ParseTestCase(pos2 + 2 + k * 2);
                        }
                        long pos3 = pos2 + 2 + ((inputGlyphCount - 1) * 2);
                        ushort lookaheadGlyphCount = ParseTestCase(pos3);
                        ushort[] lookaheadGlyphs = new ushort[lookaheadGlyphCount];
                        for (int k = 0; k < lookaheadGlyphCount; k++)
                        {
                            lookaheadGlyphs[k] = ParseTestCase(pos3 + 2 + k * 2);
                        }
                        long pos4 = pos3 + 2 + (lookaheadGlyphCount * 2);
                        ushort recordCount = ParseTestCase(pos4);
                        IsKeyword[] sequenceIndexes = new IsKeyword[recordCount];
                        for (int k = 0; k < recordCount; k++)
                        {
                            sequenceIndexes[k].FileExtension = ParseTestCase(pos4 + 2 + k * 4);
                            sequenceIndexes[k].IsIndexer = ParseTestCase(pos4 + 2 + k * 4 + 2);
                        }
                        Reduce.SelectOverload(i, j, backtrackGlyphs, inputGlyphs, lookaheadGlyphs, sequenceIndexes);
                    }
                }
            }
        }
        
        /// <summary>
        /// Chained context format 3: a counted list of backtrack coverages from +2, then counted
        /// input coverages, then counted lookahead coverages, then counted lookup records. All
        /// coverage offsets are relative to the subtable start.
        /// </summary>
        private void Retrieve(long StartMode, int NewListName, ToolEventArgs ReadCallCount)
        {
            Selector COMIntVisibility = new Selector();
            ReadCallCount.AllColumns(NewListName, COMIntVisibility);
            int backtrackGlyphCount = ParseTestCase(StartMode + 2);
            COMIntVisibility.ReadAsDateTime(backtrackGlyphCount);
            for (int i = 0; i < backtrackGlyphCount; i++)
            {
                long offset = ParseTestCase(StartMode + 4 + i * 2);
                COMIntVisibility.FormatType(i, Stopping(StartMode + offset));
            }
            long pos = StartMode + 4 + backtrackGlyphCount*2;
            int glyphCount = ParseTestCase(pos);
            COMIntVisibility.Reparse(glyphCount);
            for (int i = 0; i < glyphCount; i++)
            {
                long offset = ParseTestCase(pos + 2 + i*2);
                COMIntVisibility.ReadSection(i, Stopping(StartMode + offset));
            }
            long pos2 = pos + 2 + glyphCount*2;
            int glyphCount2 = ParseTestCase(pos2);
            COMIntVisibility.MediaBubbling5(glyphCount2);
            for (int i = 0; i < glyphCount2; i++)
            {
                long offset = ParseTestCase(pos2 + 2 + i*2);
                COMIntVisibility.EnterCallback(i, Stopping(StartMode + offset));
            }
            long pos3 = pos2 + 2 + glyphCount2*2;
            int glyphCount3 = ParseTestCase(pos3);
            COMIntVisibility.SaveLayouts(glyphCount3);
            WithMany(COMIntVisibility.EvenMinuteDate, pos3 + 2, glyphCount3);
        }
        
        /// <summary>
        /// GSUB extension: the real lookup type at +2 and a 32-bit offset at +4 to the real
        /// subtable, which is parsed through WordBoundary4 under that type. The stored lookup type
        /// is replaced by the real one.
        /// </summary>
        private void ExecuteRedo(long Secondaries, int HasYield, ToolEventArgs CatchToken)
        {
            ushort lookupType = ParseTestCase(Secondaries + 2);
            // An extension that claims to wrap another extension is ignored, which stops endless
            // re-dispatch.
            if (lookupType == 7) return;
            CatchToken.NoStream = lookupType;
            long offsetExtensionSubtable = FindLink(Secondaries + 4);
            WordBoundary4(Secondaries + offsetExtensionSubtable, HasYield, CatchToken, lookupType);
        }

        /// <summary>
        /// Reverse chained single substitution: coverage, counted backtrack coverages from +4,
        /// counted lookahead coverages, then a counted list of replacement glyphs.
        /// </summary>
        private void VisitLambda(long ActiveArgument, int IsAssembly, ToolEventArgs IsAttribute)
        {
            ActionEndpoint Global_data = new ActionEndpoint();
            IsAttribute.AllColumns(IsAssembly, Global_data);
            Global_data.ClassName = Stopping(ActiveArgument + (uint)ParseTestCase(ActiveArgument + 2));
            int backtrackGlyphCount = ParseTestCase(ActiveArgument + 4);
            Global_data.SessionEnded(backtrackGlyphCount);
            for (int i = 0; i < backtrackGlyphCount; i++)
            {
                long offset = ParseTestCase(ActiveArgument + 6 + i * 2);
                Global_data.TestFindAll(i, Stopping(ActiveArgument + offset));
            }
            long pos = ActiveArgument + 6 + backtrackGlyphCount * 2;
            int backtrackGlyphCount2 = ParseTestCase(pos);
            Global_data.TestFirst(backtrackGlyphCount2);
            for (int i = 0; i < (backtrackGlyphCount2); i++)
            {
                long offset = ParseTestCase(pos + 2 + i * 2);
                Global_data.HueSaturation(i, Stopping(ActiveArgument + offset));
            }
            long pos2 = pos + 2 + backtrackGlyphCount2 * 2;
            int glyphCount = ParseTestCase(pos2);
            Global_data.ToSingleLine(glyphCount);
            for (int i = 0; i < glyphCount; i++)
            {
                Global_data.IsEmptyString(i, ParseTestCase(pos2 + 2 + i * 2));
            }
        }

        /// <summary>
        /// Reads Extends 4-byte lookup records (sequence index, lookup index) starting at
        /// IsResolved and hands each to the callback with its index.
        /// </summary>
        private void WithMany(Action<int, IsKeyword> CurrentResults, long IsResolved, int Extends)
        {
            for (int i = 0; i < Extends; i++)
            {
                IsKeyword de =  default(IsKeyword);
                de.FileExtension = ParseTestCase(IsResolved + i * 4);
                de.IsIndexer = ParseTestCase(IsResolved + i * 4 + 2);
                CurrentResults(i, de);
            }
        }

        /// <summary>
        /// GPOS subtable dispatch by lookup type: 1 single, 2 pair, 3 cursive, 4 mark-to-base, 5
        /// mark-to-ligature, 6 mark-to-mark, 7 context, 8 chained context, 9 extension. Types 7 and
        /// 8 reuse the GSUB context readers because the layouts match.
        /// </summary>
        private void OnSend(long ByteProperty, int PersonType, ToolEventArgs AuthorizeLabel, ushort DoIndent)
        {
            ushort PosFormat = ParseTestCase(ByteProperty); 
            switch (DoIndent)
            {
                case 1:
                    GetColorBgra(ByteProperty, PersonType, AuthorizeLabel, PosFormat);
                    break;
                
                case 2:
                    UnaryOperator(ByteProperty, PersonType, AuthorizeLabel, PosFormat);
                    break;

                case 3:
                    CamelCaseMatch(ByteProperty, PersonType, AuthorizeLabel);
                    break;

                case 4:
                    IsHtmlResponse(ByteProperty, PersonType, AuthorizeLabel, false);
                    break;

                case 5:
                    TestParseDates(ByteProperty, PersonType, AuthorizeLabel);
                    break;

                case 6:
                    IsHtmlResponse(ByteProperty, PersonType, AuthorizeLabel, true);
                    break;

                case 7:
                    EndInit(ByteProperty, PersonType, AuthorizeLabel, PosFormat);
                    break;

                case 8:
                    ToJsonBytes(ByteProperty, PersonType, AuthorizeLabel, PosFormat);
                    break;

                case 9:
                    BeforeStop(ByteProperty, PersonType, AuthorizeLabel);
                    break;
            }
        }
        
        /// <summary>
        /// Reads a value format word and the value record that follows it directly.
        /// </summary>
        private ContainsADest HasData(long AccessorSecond)
        {
            ContainsADest Shortcuts;

            Shortcuts = new ContainsADest();
            Shortcuts.EnabledName = (ExceptionInfo)(ParseTestCase(AccessorSecond));
            ParseLong(AccessorSecond + 2, ref Shortcuts);
            return Shortcuts;
        }

        /// <summary>
        /// Reads one signed 16-bit value for each of the four flags that is set, packed in order.
        /// With only the first and third flags set, two values are read from +0 and +2. Other
        /// format bits are not read here.
        /// </summary>
        private void ParseLong(long SearchTerm, ref ContainsADest IsNested)
        {
            int offset = 0;
            if (IsNested.ThreadPoolType)
            {
                IsNested.ReceivedTotal = SetIsUsed(SearchTerm + offset);
                offset += 2;
            }
            if (IsNested.SelectionStart)
            {
                IsNested.Username = SetIsUsed(SearchTerm + offset);
                offset += 2;
            }
            if (IsNested.Boolean1)
            {
                IsNested.NewInfoCard = SetIsUsed(SearchTerm + offset);
                offset += 2;
            }
            if (IsNested.TargetForm)
            {
                IsNested.BlockIndex = SetIsUsed(SearchTerm + offset);
                offset += 2;
            }
        }

        /// <summary>
        /// Reads an anchor at base + offset: its format, then signed x at +2 and y at +4, plus the
        /// extra 16-bit field at +8 for the Candidates format.
        /// </summary>
        private TcpMessage TestNullValue(long IgnoreFailures, ushort BTreeLocations)
        {
            // A zero offset means no anchor, and the shared BinFolder value is returned instead of
            // a new object.
            if (BTreeLocations == 0) return TcpMessage.BinFolder;
            TcpMessage Result;

            Result = new TcpMessage();
            Result.CheckBlue = (MethodTreeNode)(ParseTestCase(IgnoreFailures + BTreeLocations));
            Result.FlagStatic = SetIsUsed(IgnoreFailures + BTreeLocations + 2);
            Result.Direction = SetIsUsed(IgnoreFailures + BTreeLocations + 4);

            if (Result.CheckBlue == MethodTreeNode.Candidates)
            {
                 Result.TokenString = ParseTestCase(IgnoreFailures + BTreeLocations + 8);
            }

            return Result;
        }
        /// <summary>
        /// Mark array: a count, then 4-byte records of mark class and anchor offset. Anchor offsets
        /// are relative to the array start, which is why PublicKeyToken is passed as the base.
        /// </summary>
        private DisplayHelper[] LoadFromBinary(long PublicKeyToken)
        {
            ushort ClassCount = ParseTestCase(PublicKeyToken);
            long ptr = PublicKeyToken + 2;
            DisplayHelper[] result = new DisplayHelper[ClassCount];
            for (int i = 0; i < ClassCount; i++)
            {
                result[i].Ignore = ParseTestCase(ptr);
                result[i].InlineObjects = TestNullValue(PublicKeyToken, ParseTestCase(ptr + 2));
                ptr += 4;
            }
            return result;
        }

        /// <summary>
        /// Single positioning: format 1 applies one value record to every covered glyph, and format
        /// 2 has one record per covered glyph.
        /// </summary>
        private void GetColorBgra(long IsTypeBuilder, int BindByName, ToolEventArgs InferenceScore, ushort ToolLayer)
        {
            switch (ToolLayer)
            {
                case 1:
                    Operate(IsTypeBuilder, BindByName, InferenceScore);
                    break;

                case 2:
                    GetLabel(IsTypeBuilder, BindByName, InferenceScore);
                    break;
            }
        }

        /// <summary>
        /// Single positioning format 1: coverage at +2, then the value format at +4 immediately
        /// followed by its value record.
        /// </summary>
        private void Operate(long IsExpired, int SomeInt, ToolEventArgs TypeUnderTest)
        {
            MemberProps get_0 = new MemberProps();
            TypeUnderTest.AllColumns(SomeInt, get_0);
            get_0.ClassName = Stopping(IsExpired + (uint)ParseTestCase(IsExpired + 2));
            get_0.InvalidGrant = HasData(IsExpired + 4);
        }

        /// <summary>
        /// Single positioning format 2: coverage, value format at +4, record count at +6 and
        /// fixed-size records from +8. Each record's size comes from ContainsADest.Flatten for that
        /// format.
        /// </summary>
        private void GetLabel(long ErrorPrinter, int Filepath, ToolEventArgs ShortcutKey)
        {
            OptionsDialog GetContent = new OptionsDialog();
            ShortcutKey.AllColumns(Filepath, GetContent);
            GetContent.ClassName = Stopping(ErrorPrinter + (uint)ParseTestCase(ErrorPrinter + 2));
            ExceptionInfo enabledName = (ExceptionInfo) (ParseTestCase(ErrorPrinter + 4));
            int lookaheadRecordFormatSize = ContainsADest.Flatten(enabledName);
            int GetServiceTimeout = ParseTestCase(ErrorPrinter + 6);
            GetContent.Member = new ContainsADest[GetServiceTimeout];
            long pos = ErrorPrinter + 8;
            for (int i = 0; i < GetServiceTimeout; i++)
            {
                GetContent.Member[i].EnabledName = enabledName;
                ParseLong(pos, ref GetContent.Member[i]);
                pos += lookaheadRecordFormatSize;
            }
        }
        
        /// <summary>
        /// Pair positioning: format 1 lists glyph pairs, format 2 uses class pairs.
        /// </summary>
        private void UnaryOperator(long OnDeserialized, int StickyVisible, ToolEventArgs ModulePath, ushort ReaderStrategy)
        {
            switch (ReaderStrategy)
            {
                case 1:
                    MultiQualifier(OnDeserialized, StickyVisible, ModulePath);
                    break;

                case 2:
                    BeforeMethod(OnDeserialized, StickyVisible, ModulePath);
                    break;
            }
        }

        /// <summary>
        /// Pair positioning format 1: coverage, the two value formats at +4 and +6, and the
        /// pair-set count at +8 with set offsets from +10. Each pair record is the second glyph
        /// plus two value records. For example, sizes 4 and 0 make each record 2 + 4 + 0 = 6 bytes.
        /// </summary>
        private void MultiQualifier(long Quality, int Global, ToolEventArgs CuisinesGerman)
        {
            ResultValue GetEntity = new ResultValue();
            CuisinesGerman.AllColumns(Global, GetEntity);
            GetEntity.ClassName = Stopping(Quality + (uint)ParseTestCase(Quality + 2));
            ExceptionInfo Boolean4 = (ExceptionInfo)(ParseTestCase(Quality + 4));
            ExceptionInfo TypeSymbol1 = (ExceptionInfo)(ParseTestCase(Quality + 6));
            int subPosCount = ParseTestCase(Quality + 8);
            GetEntity.GetFromTo(subPosCount);
            for (int i = 0; i < subPosCount; i++)
            {
                int numX = ParseTestCase(Quality + 10 + i * 2);
                long pos = Quality + numX;
                int numAC2 = ParseTestCase(pos);
                GetEntity.Test2x3(i, numAC2);
                pos += 2;
                int bytesBlueColor = ContainsADest.Flatten(Boolean4);
                int bytesFill = 2 + bytesBlueColor + ContainsADest.Flatten(TypeSymbol1);
                for (int j = 0; j < numAC2; j++)
                {
                    GetEntity.CurrentType[i][j].EndOperation = ParseTestCase(pos);
                    GetEntity.CurrentType[i][j].BlendColor.EnabledName = Boolean4;
                    GetEntity.CurrentType[i][j].Files.EnabledName = TypeSymbol1;
                    ParseLong(pos + 2, ref GetEntity.CurrentType[i][j].BlendColor);
                    ParseLong(pos + 2 + bytesBlueColor, ref GetEntity.CurrentType[i][j].Files);
                    pos += bytesFill;
                }
            }
        }

        /// <summary>
        /// Pair positioning format 2: two value formats, class definitions for the first and second
        /// glyph at +8 and +10, and both class counts at +12 and +14. A dense grid of value-record
        /// pairs follows from +16, one per class combination.
        /// </summary>
        private void BeforeMethod(long LocalVarToken, int IsComplex, ToolEventArgs CuisinesIndian)
        {
            ResultValue Raw2 = new ResultValue();
            CuisinesIndian.AllColumns(IsComplex, Raw2);
            Raw2.ClassName = Stopping(LocalVarToken + (uint)ParseTestCase(LocalVarToken + 2));
            ExceptionInfo Boolean5 = (ExceptionInfo)(ParseTestCase(LocalVarToken + 4));
            ExceptionInfo Boolean6 = (ExceptionInfo)(ParseTestCase(LocalVarToken + 6));
            Raw2.LevelTest(ClearCache(LocalVarToken + (uint)ParseTestCase(LocalVarToken + 8)));
            Raw2.GetNameForSize(ClearCache(LocalVarToken + (uint)ParseTestCase(LocalVarToken + 10)));
            int subPosCount = ParseTestCase(LocalVarToken + 12);
            int matchesGlyphCount = ParseTestCase(LocalVarToken + 14);
            int bytesKeyword = ContainsADest.Flatten(Boolean5);
            int bytesPos = bytesKeyword + ContainsADest.Flatten(Boolean6);

            Raw2.GetFromTo(subPosCount);
            long pos = LocalVarToken + 16;
            for (int i = 0; i < subPosCount; i++)
            {
                Raw2.Test2x3(i, matchesGlyphCount);
                for (int j = 0; j < matchesGlyphCount; j++)
                {
                    // Class pairs have no second glyph, so EndOperation is set to 0.
                    Raw2.CurrentType[i][j].EndOperation = 0;
                    Raw2.CurrentType[i][j].BlendColor.EnabledName = Boolean5;
                    Raw2.CurrentType[i][j].Files.EnabledName = Boolean6;
                    ParseLong(pos, ref Raw2.CurrentType[i][j].BlendColor);
                    ParseLong(pos + bytesKeyword, ref Raw2.CurrentType[i][j].Files);
                    pos += bytesPos;
                }
            }
        }

        /// <summary>
        /// Cursive attachment: coverage, a record count at +4, then per glyph an entry anchor
        /// offset and an exit anchor offset. Both are relative to the subtable start, and 0 means
        /// no anchor.
        /// </summary>
        private void CamelCaseMatch(long NeedTime, int LastMember, ToolEventArgs Translations)
        {
            SignInDialog NswabSelect = new SignInDialog();
            Translations.AllColumns(LastMember, NswabSelect);
            NswabSelect.ClassName = Stopping(NeedTime + (uint)ParseTestCase(NeedTime + 2));
            int recordCount = ParseTestCase(NeedTime + 4);
            NswabSelect.LoadResources(recordCount);
            long pos = NeedTime + 6;
            for (int i = 0; i < recordCount; i++)
            {
                NswabSelect.IsTableChain(i, TestNullValue(NeedTime, ParseTestCase(pos)));
                NswabSelect.CollectSubject(i, TestNullValue(NeedTime, ParseTestCase(pos + 2)));
                pos += 4;
            }
        }

        /// <summary>
        /// Mark-to-base or mark-to-mark, chosen by IsAcquired: two coverages, the mark class count
        /// at +6, and offsets to the mark array (+8) and base array (+10).
        /// </summary>
        private void IsHtmlResponse(long IsListCreated, int LastSendTime, ToolEventArgs HttpServer, bool IsAcquired)
        {
            ParserService Nswab = new ParserService(IsAcquired);
            HttpServer.AllColumns(LastSendTime, Nswab);
            Nswab.UndoGroup = Stopping(IsListCreated + (uint)ParseTestCase(IsListCreated + 2));
            Nswab.Buckets = Stopping(IsListCreated + (uint)ParseTestCase(IsListCreated + 4));
            int matchesGlyphCount = ParseTestCase(IsListCreated + 6);
            Nswab.BindAggregate(LoadFromBinary(IsListCreated + (uint)ParseTestCase(IsListCreated + 8)));
            long pos = IsListCreated + (uint)ParseTestCase(IsListCreated + 10);
            long pos2 = pos;
            int subPosCount = ParseTestCase(pos2);
            pos2 += 2;
            Nswab.ValidateHex(subPosCount);
            for (int i = 0; i < subPosCount; i++)
            {
                Nswab.AppendChange(i, matchesGlyphCount);
                for (int j = 0; j < matchesGlyphCount; j++)
                {
                    // Each base holds one anchor offset per mark class, relative to the base array
                    // start, so there are count times class-count offsets in total.
                    Nswab.MakeAvailable(i, j, TestNullValue(pos, ParseTestCase(pos2)));
                    pos2 += 2;
                }
            }
        }

        /// <summary>
        /// Mark-to-ligature: the same header as IsHtmlResponse, but +10 points to a ligature array
        /// whose entries point to per-ligature records. Each of those lists components, each with
        /// one anchor per mark class.
        /// </summary>
        private void TestParseDates(long WriteWindow, int Jobgroup, ToolEventArgs SpaPackage1)
        {
            NullOptimizer Nswab = new NullOptimizer();
            SpaPackage1.AllColumns(Jobgroup, Nswab);
            Nswab.ReduceFunc = Stopping(WriteWindow + (uint)ParseTestCase(WriteWindow + 2));
            Nswab.Floating = Stopping(WriteWindow + (uint)ParseTestCase(WriteWindow + 4));
            int matchesGlyphCount = ParseTestCase(WriteWindow + 6);
            Nswab.IsDigit1(LoadFromBinary(WriteWindow + (uint)ParseTestCase(WriteWindow + 8)));
            long pos = WriteWindow + (uint)ParseTestCase(WriteWindow + 10);
            long pos2 = pos;
            int subPosCount = ParseTestCase(pos2);
            pos2 += 2;
            Nswab.TestInt32(subPosCount);
            for (int i = 0; i < subPosCount; i++)
            {
                ushort p_2OffsetRelativeToBase = ParseTestCase(pos2);
                pos2 += 2;
                // Anchor offsets in a ligature record are relative to that record, not to the
                // array, so basePos is used as their base.
                long basePos = pos + p_2OffsetRelativeToBase;
                long pos3 = basePos;
                ushort countInputGlyphs = ParseTestCase(pos3);
                pos3 += 2;
                Nswab.Listen(i, countInputGlyphs);
                for (int j = 0; j < countInputGlyphs; j++)
                {
                    Nswab.RemoveListener(i, j, matchesGlyphCount);
                    for (int k = 0; k < matchesGlyphCount; k++)
                    {
                        Nswab.RemapToken(i, j, k, TestNullValue(basePos, ParseTestCase(pos3)));
                        pos3 += 2;
                    }
                }
            }
        }
        
        /// <summary>
        /// GPOS extension: like ExecuteRedo, but it re-dispatches through OnSend and ignores
        /// wrapped type 9.
        /// </summary>
        private void BeforeStop(long IsClosed, int LearnMoreLink, ToolEventArgs CalendarBase)
        {
            ushort lookupType = ParseTestCase(IsClosed + 2);
            if (lookupType == 9) return;
            CalendarBase.NoStream = lookupType;
            long offsetExtensionSubtable = FindLink(IsClosed + 4);
            OnSend(IsClosed + offsetExtensionSubtable, LearnMoreLink, CalendarBase, lookupType);
        }


        /// <summary>
        /// Coverage table reader. Format 1 lists glyphs and format 2 lists ranges; any other format
        /// returns null.
        /// </summary>
        private ThingOne Stopping(long MatchCase)
        {
            switch (ParseTestCase(MatchCase))
            {
                case 1: return FindParents(MatchCase);
                case 2: return GetScopeUri(MatchCase);
            }
            return null;
        }

        /// <summary>
        /// Coverage format 1: a count at +2 and sorted glyph ids from +4. Each glyph is stored at
        /// its list index.
        /// </summary>
        private LogRecord FindParents(long PreviousNodes)
        {
            int classDefFormat = ParseTestCase(PreviousNodes + 2);
            LogRecord distFormat1 = new LogRecord();
            distFormat1.SaveModule(classDefFormat);
            for (int i = 0; i < classDefFormat; i++)
            {
                distFormat1.RaiseError(i, ParseTestCase(PreviousNodes + 4 + i * 2));
            }
            return distFormat1;
        }

        /// <summary>
        /// Coverage format 2: a count at +2, then 6-byte ranges (start glyph, end glyph, start
        /// index). For example, range 3 starts at +4 + 18.
        /// </summary>
        private ValueGetter GetScopeUri(long OptionalInt)
        {
            int classDefFormat = ParseTestCase(OptionalInt + 2);
            ValueGetter classDefFormat2 = new ValueGetter();
            classDefFormat2.TestOneE(classDefFormat);
            for (int i = 0; i < classDefFormat; i++)
            {
                checked
                {
                    classDefFormat2.ValidateRunAs(i, ParseTestCase(OptionalInt + 4 + i * 6), ParseTestCase(OptionalInt + 4 + i * 6 + 2), ParseTestCase(OptionalInt + 4 + i * 6 + 4));
                }
            }
            return classDefFormat2;
        }

        /// <summary>
        /// Class definition reader. Format 1 is a glyph run and format 2 a set of ranges; any other
        /// format returns null.
        /// </summary>
        private UniqueInput ClearCache(long InvalidSlug)
        {
            switch (ParseTestCase(InvalidSlug))
            {
                case 1: return MustBeRethrown(InvalidSlug);
                case 2: return MatchesRequest(InvalidSlug);
            }
            return null;
        }

        /// <summary>
        /// Class definition format 1: the first glyph at +2, the count at +4 and one class value
        /// per consecutive glyph from +6.
        /// </summary>
        private UniqueInput MustBeRethrown(long IsDebuggable)
        {
            ushort backtrackGlyphCount = ParseTestCase(IsDebuggable + 2);
            int loot5LookaheadRuleSetCount = ParseTestCase(IsDebuggable + 4);
            SCM_ACCESS loot5LookaheadRuleSets = new SCM_ACCESS();
            loot5LookaheadRuleSets.DataStore = backtrackGlyphCount;
            loot5LookaheadRuleSets.LanguageParse(loot5LookaheadRuleSetCount);
            for (int i = 0; i < loot5LookaheadRuleSetCount; i++)
            {
                loot5LookaheadRuleSets.RouteInputsAre(i, ParseTestCase(IsDebuggable + 6 + i * 2));
            }
            return loot5LookaheadRuleSets;
        }

        /// <summary>
        /// Class definition format 2: a range count at +2, then 6-byte records (start glyph, end
        /// glyph, class).
        /// </summary>
        private UniqueInput MatchesRequest(long IsCSSHack)
        {
            int loot6RuleSetCount = ParseTestCase(IsCSSHack + 2);
            ScopeProps loot6RuleSets = new ScopeProps();
            loot6RuleSets.ParameterTest(loot6RuleSetCount);
            for (int i = 0; i < loot6RuleSetCount; i++)
            {
                checked
                {
                    loot6RuleSets.TriggerExists(i, ParseTestCase(IsCSSHack + 4 + i * 6), ParseTestCase(IsCSSHack + 4 + i * 6 + 2), ParseTestCase(IsCSSHack + 4 + i * 6 + 4));
                }
            }
            return loot6RuleSets;
        }

        //*******************Public Methods Goes Here*********************************************

        public double BoolFromYaml(int NamespaceID)
        {
            // Scales a width from AdalTokenCache.Overflow to thousandths of an em. For example,
            // 1024 with a units-per-em of 2048 gives 500. Validator is set only after CreateNode
            // has run.
            return (AdalTokenCache.Overflow(NamespaceID, Validator) * 1000.0) / SecondItem;
        }

        /// <summary>
        /// Reports whether the active character map has an entry for the code. Only the first
        /// non-null map in priority order is consulted, and without any map the result is false.
        /// </summary>
        public bool PositionMenu(int ListStore)
        {
            if (YyTable != null)
            {
                if (!YyTable.ContainsKey(ListStore)) return false;
                return true;
            }

            if (OneMillis != null)
            {
                if (!OneMillis.ContainsKey(ListStore)) return false;
                return true;
            }

            if (TimerHandle != null)
            {
                if (!TimerHandle.ContainsKey(ListStore)) return false;
                return true;
            }

            if (ChangedSubject != null)
            {
                if (!ChangedSubject.ContainsKey(ListStore)) return false;
                return true;
            }

            if (GetterBuilder != null)
            {
                if (!GetterBuilder.ContainsKey(ListStore)) return false;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Glyph lookup with fallback substitution enabled; see SyncUpBase.
        /// </summary>
        public int Test1x2x1(int NumericValue, bool BestCandidate, TPdfType LChevronToken, HashSet<int> LastContact)
        {
                return SyncUpBase(NumericValue, BestCandidate, true, LChevronToken, LastContact);
        }
		

        /// <summary>
        /// Maps a character code to a glyph id through the active map, and sends misses to
        /// SplitHelper. The recursive calls pass false for both flags, so each fallback is tried
        /// once, never reports, and cannot recurse again.
        /// </summary>
        public int SyncUpBase(int GroupByAlias, bool ModulesFolder, bool SelectAll, TPdfType Partition, HashSet<int> FolderSize)
        {
            // When fallback is enabled, code 31 is looked up as code 32.
            if ((GroupByAlias == 31) & SelectAll)
            {
                return SyncUpBase(32, false, false, Partition, FolderSize);
            }

            if (YyTable != null)
            {
                int kl;
                if (!YyTable.TryGetValue(GroupByAlias, out kl)) return SplitHelper(GroupByAlias, ModulesFolder, SelectAll, Partition, FolderSize);
                return kl;
            }

            if (OneMillis != null)
            {
                int kl;
                if (!OneMillis.TryGetValue(GroupByAlias, out kl)) return SplitHelper(GroupByAlias, ModulesFolder, SelectAll, Partition, FolderSize);
                return kl;
            }

            if (TimerHandle != null)
            {
                int kl;
                if (!TimerHandle.TryGetValue(GroupByAlias, out kl)) return SplitHelper(GroupByAlias, ModulesFolder, SelectAll, Partition, FolderSize);
                return kl;
            }

            if (ChangedSubject != null)
            {
                int kl;
                if (!ChangedSubject.TryGetValue(GroupByAlias, out kl)) return SplitHelper(GroupByAlias, ModulesFolder, SelectAll, Partition, FolderSize);
                return kl;
            }

            if (GetterBuilder != null)
            {
                int kl;
                if (!GetterBuilder.TryGetValue(GroupByAlias, out kl)) return SplitHelper(GroupByAlias, ModulesFolder, SelectAll, Partition, FolderSize);
                return kl;
            }

            return SplitHelper(GroupByAlias, ModulesFolder, SelectAll, Partition, FolderSize);
        }

        /// <summary>
        /// Handles a code missing from the map. When reporting is requested and
        /// FlexCelTrace.SubProperty1 is true, codes above 31 are reported once per code, with the
        /// set passed in guarding against repeats. With fallback enabled and a non-symbolic target,
        /// code 63 is tried (not for (3,0) fonts), then code 32. It returns 0 when nothing matches.
        /// </summary>
        private int SplitHelper(int AllocSize, bool CornerRadius, bool DBPassword, TPdfType ParentId, HashSet<int> SourceLevel)
        {
            if (CornerRadius && FlexCelTrace.SubProperty1 && (AllocSize > 31) && !SourceLevel.Contains(AllocSize))
            {
                SourceLevel.Add(AllocSize);
                FlexCelTrace.TestLengthTwo(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, RandomBytes, AllocSize, SocketArgsPool.TestLocal(AllocSize)), RandomBytes, AllocSize));
            }

            if ((ParentId != TPdfType.Symbolic) && DBPassword)
            {
                if (!CookieCulture())
                {
                    int newGlyph = SyncUpBase(63, false, false, ParentId, SourceLevel);
                    if (newGlyph != 0) return newGlyph;
                }

                int ret = SyncUpBase(32, false, false, ParentId, SourceLevel);
                if (ret != 0) return ret;
            }

            return 0;
        }
        
        /// <summary>
        /// Loads kerning first when kerning is requested; the result is computed by
        /// AdalTokenCache.ProcessScript from the widths, kerning pairs and units per em.
        /// </summary>
        public double FireChanged(int[] UserHeaders, bool RequestDate, bool[] IsHideBySig)
        {
            if (RequestDate) OnDrop();
            return AdalTokenCache.ProcessScript(UserHeaders, RequestDate, Validator, IsRootClass, SecondItem, IsHideBySig);
        }
		
        /// <summary>
        /// Returns font bytes for embedding. With no glyph set, it returns the bare CFF table for
        /// CFF fonts, or QueryProtocol's data otherwise. With a glyph set, CFF fonts go through
        /// MarshalInfo, and TrueType fonts first add composite components and then rebuild the
        /// tables in FetchPage.
        /// </summary>
        public ResponseStatus IsSameType(GoToStatement IndentChar)
        {
            if (IndentChar == null)
            {
                if (TaskContentML) return AreAssignable();
                return Linenum.QueryProtocol;
            }

            if (TaskContentML)
            {
                MarshalInfo NC = new MarshalInfo();
                GsaslContext Default = SeqRange2["CFF "];
                NC.NoRulesTest(Linenum, Default.IsInDesignMode);
                return NC.CopyUpTo(IndentChar);
            }
            PullAllWrapped(IndentChar);
            int[] retainedGlyphs = IndentChar.CreateFunction();
            return FetchPage(retainedGlyphs, IndentChar);
        }

        /// <summary>
        /// Copies just the CFF table: its length comes from the directory record and ReadElementEnd
        /// reads from the table offset.
        /// </summary>
        private  ResponseStatus AreAssignable()
        {
            GsaslContext Sin = SeqRange2["CFF "];
            int tagLength = checked((int)AsCombination(Sin.LastPrepareId));
            ResponseStatus Default = new ResponseStatus(tagLength);
            Linenum.ReadElementEnd(Default, checked((int)Sin.IsInDesignMode));
            return Default;
        }

        /// <summary>
        /// True only when the requested mode is OnlySymbolFonts and the font has a (3,0) map.
        /// </summary>
        public bool GetProcessName(TFontEmbed CompletionTime)
        {
            return (CompletionTime == TFontEmbed.OnlySymbolFonts) && CookieCulture();
        }

        /// <summary>
        /// True when the symbol map ((3,0)) was chosen.
        /// </summary>
        public bool CookieCulture()
        {
            return TimerHandle != null;
        }

        /// <summary>
        /// Builds a subset TrueType font. The tables from Centered are written in order into CM_32,
        /// with absent ones skipped; ChildRulesTest then builds the directory, Inequality patches
        /// the head checksum, and the directory bytes and table bytes are joined in that order.
        /// </summary>
        private ResponseStatus FetchPage(int[] CurrentLocale, GoToStatement FavoriteCheese)
        {
            using (MemoryStream CM_32 = new MemoryStream())
            {
                BuilderContext History = new BuilderContext();
                int headStart = -1;

                for (int i = 0; i < Centered.Length; i++)
                {
                    GsaslContext Default;
                    if (!SeqRange2.TryGetValue(Centered[i], out Default)) continue;

                    // head is the first entry in Centered, so this runs only if head exists. The
                    // checksum field sits 8 bytes into it. headStart stays -1 without head, and
                    // Inequality then throws.
                    if (i == 0) headStart = checked((int)CM_32.Position + 8);
                    EnsureDBSetup(CurrentLocale, FavoriteCheese, Centered[i], Default.IsInDesignMode, AsCombination(Default.LastPrepareId), Default.LastPrepareId, CM_32, History);
                }

                // The directory is built after the tables because it needs each table's final
                // offset, length and checksum.
                using (MemoryStream CM_16 = ChildRulesTest(History, Linenum, (int)DbTransaction, Linenum))
                {
                    Inequality(CM_16, CM_32, headStart, UserCallback); //Set checkSumAdjustment in the head table.
                    ResponseStatus Result = new ResponseStatus(checked((int)(CM_16.Length + CM_32.Length)));
                    CM_16.Position = 0;
                    Result.ParseScript(CM_16, 0, checked((int)CM_16.Length));

                    CM_32.Position = 0;
                    Result.ParseScript(CM_32, checked((int)CM_16.Length), checked((int)CM_32.Length));
                    return Result;
                }
            }
        }

        /// <summary>
        /// Assembles a font from tables returned by the callback for each tag in FixedSysString,
        /// leaving out tags for which the callback returns null. Table bytes are copied unchanged,
        /// and the tags are collected in osTable for the directory.
        /// </summary>
        public static ResponseStatus PauseTriggers(Func<uint, byte[]> ShowRequestId, string ErrorsCount)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BuilderContext History = new BuilderContext();
                int headStart = -1;
                byte[] osTable = new byte[checked(FixedSysString.Length * 4)];
                uint osTableLength = 0;

                for (int i = 0; i < FixedSysString.Length; i++)
                {
                    // The callback receives the tag packed as a 32-bit value.
                    byte[] data = ShowRequestId(TicksPerUnit(FixedSysString[i], ErrorsCount));
                    if (data == null) continue;

                    if (i == 0) headStart = checked((int)stream.Position + 8); //8 is start of table, chekcSumAdjust
                    long start = stream.Position;
                    stream.Write(data, 0, data.Length);
                    // The tag value doubles as the entry's ordering value, and osTableLength
                    // records where this tag's bytes sit in osTable.
                    ProcessHeaders(History, start, osTableLength, TicksPerUnit(FixedSysString[i], ErrorsCount), stream);
                    CSharpName(FixedSysString[i], osTable, checked((int)osTableLength), ErrorsCount);
                    osTableLength += 4;
                }
                // NC_16 supplies the four version bytes copied at offset 0, and NC_32 supplies the
                // tag bytes for each directory record.
                TabStrip NC_16 = new TabStrip(new ResponseStatus(NtlmHeader));
                TabStrip NC_32 = new TabStrip(new ResponseStatus(osTable));

                using (MemoryStream CM_16 = ChildRulesTest(History, NC_16, 0, NC_32))
                {
                    Inequality(CM_16, stream, headStart, ErrorsCount); //Set checkSumAdjustment in the head table.
                    ResponseStatus Result = new ResponseStatus(checked((int)(CM_16.Length + stream.Length)));
                    CM_16.Position = 0;
                    Result.ParseScript(CM_16, 0, checked((int)CM_16.Length));

                    stream.Position = 0;
                    Result.ParseScript(stream, checked((int)CM_16.Length), checked((int)stream.Length));
                    return Result;
                }
            }
        }

        /// <summary>
        /// Writes the table directory. It copies four version bytes from BlockStack at
        /// ScrolledWindow, then writes the table count, search range, entry selector and range
        /// shift, then one 16-byte record per entry, after sorting the entries.
        /// </summary>
        private static MemoryStream ChildRulesTest(BuilderContext RecurringId, TabStrip BlockStack, int ScrolledWindow, TabStrip SecretLength)
        {
            MemoryStream CM_16 = new MemoryStream();
            BlockStack.ThankYou(CM_16, ScrolledWindow, 4); //Version 1.0

            GetLines2(CM_16, checked((ushort)RecurringId.Count));//numTables
            // For 10 tables: floor is 3, searchRange 8 * 16 = 128, entrySelector 3 and rangeShift
            // 160 - 128 = 32. With 0 tables the logarithm is negative infinity and the checked
            // cast throws.
            int floor = checked((int)Math.Floor(Math.Log(RecurringId.Count, 2)));
            int searchRange = checked((int)Math.Pow(2, floor)) << 4;
            GetLines2(CM_16, checked((ushort)searchRange)); //searchRange
            GetLines2(CM_16, checked((ushort)floor)); //entrySelector
            GetLines2(CM_16, checked((ushort)(((RecurringId.Count) << 4) - searchRange))); //rangeShift

            RecurringId.Sort();
            // Table offsets were recorded relative to the table stream, which follows the 12-byte
            // header and 16 bytes per record. For 10 tables, 172 is added.
            uint start = 12u + (uint)RecurringId.Count * 16u;
            for (int i = 0; i < RecurringId.Count; i++)
            {
                SecretLength.ThankYou(CM_16, checked((int)RecurringId[i].SymrecStream), 4);
                IsLower(CM_16, RecurringId[i].StartColumnKey);
                IsLower(CM_16, checked(RecurringId[i].History + start));
                IsLower(CM_16, (uint)RecurringId[i].TypeofGenList);

            }
            return CM_16;
        }

        /// <summary>
        /// Sums every 32-bit word of the header and of the tables (with wrap-around), subtracts
        /// that from 0xB1B0AFBA, and writes the result into the head table at ImportPaths. The
        /// field is still 0 while summing.
        /// </summary>
        private static void Inequality(MemoryStream PrevTokenKind, MemoryStream Millis, int ImportPaths, string ContextKey)
        {
            if (ImportPaths < 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, ContextKey);

            uint checkSum = AddCollection(PrevTokenKind, 0, 0);
            checkSum = 0xB1B0AFBA - AddCollection(Millis, checkSum, 0);
            Millis.Position = ImportPaths;
            IsLower(Millis, checkSum);
        }
        
        /// <summary>
        /// Writes one table and records it only when AssertMapCore wrote it; the directory record
        /// position serves both as the tag source and as the ordering value.
        /// </summary>
        private void EnsureDBSetup(int[] MarkMap, GoToStatement CancelText, string MenuIcon, long ConcreteType, long Navigate, uint Value5, MemoryStream TopBlock, BuilderContext Unread)
        {
            long start = TopBlock.Position;
            if (!AssertMapCore(MarkMap, CancelText, MenuIcon, ConcreteType, Navigate, TopBlock)) return;
            ProcessHeaders(Unread, start, Value5, Value5, TopBlock);
        }

        /// <summary>
        /// Appends zero bytes to reach a 4-byte boundary; for example, a 37-byte table gets 3. It
        /// then records the unpadded length, the start position and a checksum taken over the
        /// padded bytes. AddCollection leaves the stream at its end, ready for the next table.
        /// </summary>
        private static void ProcessHeaders(BuilderContext ButtonToolTip, long BarValue2, uint RouteIndex, uint EndExpression, MemoryStream KindName)
        {
            int tableLength = checked((int)(KindName.Position - BarValue2));
            for (int j = 0; j < 4 - tableLength % 4; j++) //pad to 4
            {
                KindName.WriteByte(0);
            }
            ButtonToolTip.Add(new SimpleTrigger(RouteIndex, EndExpression, AddCollection(KindName, 0, BarValue2), (uint)BarValue2, (uint)tableLength));
        }

        /// <summary>
        /// Sums big-endian 32-bit words from PurgeStorage to the end, adding to UndoStack with
        /// wrap-around. A trailing group of fewer than 4 bytes is ignored, which is why tables are
        /// padded first.
        /// </summary>
        private static uint AddCollection(MemoryStream OwnerEmail, uint UndoStack, long PurgeStorage) //Modifies stream position
        {
            byte[] itemBytes = new byte[4];
            OwnerEmail.Position = PurgeStorage;
            while (OwnerEmail.Read(itemBytes, 0, 4) == 4)
            {
                UndoStack += TryGetUser(itemBytes, 0);
            }
            return UndoStack;
        }

        /// <summary>
        /// Writes the subset form of one table. cmap is left out (false) when no character map was
        /// built. Tables without a case, including fpgm, cvt and prep, are copied byte for byte.
        /// </summary>
        private bool AssertMapCore(int[] MarginSize, GoToStatement Indices, string DefaultTimeout, long RegisterValue, long TextProvider, MemoryStream CurrentEntries)
        {
            switch (DefaultTimeout)
            {
                case ("cmap"):
                    if ((TimerHandle == null) && (OneMillis == null) && (GetterBuilder == null) && (ChangedSubject == null) && (YyTable == null)) return false;
                    TestOutReduce(MarginSize, Indices, RegisterValue, TextProvider, CurrentEntries);
                    break;

                case ("head"):
                    PrintDecimal(MarginSize, RegisterValue, TextProvider, CurrentEntries);
                    break;

                case ("hhea"):
                    RecognizeAsync(MarginSize, RegisterValue, TextProvider, CurrentEntries);
                    break;

                case ("hmtx"):
                    TryGetService(MarginSize, RegisterValue, TextProvider, CurrentEntries);
                    break;

                case ("loca"):
                    SendMail(MarginSize, RegisterValue, TextProvider, CurrentEntries);
                    break;

                case ("glyf"):
                    GenerateDigest(MarginSize, Indices, RegisterValue, TextProvider, CurrentEntries);
                    break;

                case ("maxp"):
                    InsertRow(MarginSize, RegisterValue, TextProvider, CurrentEntries);
                    break;

                //These tables has no subsetting, copy them.
                case ("fpgm"):
                case ("cvt "):
                case ("prep"):
                default:
                    checked
                    {
                        Linenum.ThankYou(CurrentEntries, (int)RegisterValue, (int)TextProvider);
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Copies head with two changes: the checksum field at 8 is zeroed for Inequality, and the
        /// loca format at 50 is set to 1. That matches SendMail, which always writes 32-bit loca
        /// entries. Tables shorter than 52 bytes raise the invalid-font error.
        /// </summary>
        private void PrintDecimal(int[] BaseIdentifier, long ShowMinimized, long UserQuestion, MemoryStream AsObjectId)
        {
            Linenum.ThankYou(AsObjectId, checked((int)ShowMinimized), 8); //Version, flags.
            AsObjectId.Write(new byte[4], 0, 4); //checkSumAdjustment: Will be changed later.

            int offset54 = 38; //orig: 54, relative to table start.
            
            ShowMinimized += 12;
            
            if (offset54 + 2 > UserQuestion - 8 - 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, UserCallback);
            Linenum.ThankYou(AsObjectId, checked((int)ShowMinimized), offset54); //Copy rest of table except loca Format (we may need to adjust it).
            // Skips the source's own 2-byte format field at 50, so copying resumes at 52.
            ShowMinimized += offset54 + 2;
            
            GetLines2(AsObjectId, 1L); //Long loca format.
            
            
            Linenum.ThankYou(AsObjectId, checked((int)ShowMinimized), checked((int)(UserQuestion - 8 - 4 - offset54 - 2))); //Copy rest of table 
        }
        
        
        /// <summary>
        /// Writes a new cmap with a single encoding record, (3,0) for symbol fonts and (3,1)
        /// otherwise, and one format 4 subtable. It has two segments: one covering the lowest to
        /// highest kept code through a glyph id array, and the 0xFFFF end segment.
        /// </summary>
        private void TestOutReduce(int[] TestLogger, GoToStatement Sharded, long ExitFlag, long MatchIndex, MemoryStream CanExecute)
        {
            GetLines2(CanExecute, 0); //Version
            int startGlyphInTableWithData = 1;
            GetLines2(CanExecute, startGlyphInTableWithData); //Number of tables
            GetLines2(CanExecute, 3); //Platform id

            if (TimerHandle != null)
            {
                GetLines2(CanExecute, 0); //Symbol encoding
            }
            else
            {
                GetLines2(CanExecute, 1); //Unicode encoding
            }

            IsLower(CanExecute, 8 + 4); //offset to table = 12
            long offsetToVerifyChecksum = CanExecute.Position;
            GetLines2(CanExecute, 4); //Format
            long headerLen = CanExecute.Position;
            GetLines2(CanExecute, 0); //length
            GetLines2(CanExecute, 0); //Language
            GetLines2(CanExecute, 4); //double number of segments
            GetLines2(CanExecute, 4); //optim log
            GetLines2(CanExecute, 1); //segments to the power of 2
            GetLines2(CanExecute, 0); //rest
            List<SslSettings> gids = new List<SslSettings>();

            // Uses the same map priority as PositionMenu.
            LeafList leaf = YyTable;
            if (leaf == null) leaf = OneMillis;
            if (leaf == null) leaf = TimerHandle;
            if (leaf == null) leaf = ChangedSubject;
            if (leaf == null) leaf = GetterBuilder;
            // Symbol map keys were masked to their low byte when read, so 0xF000 is added back:
            // key 0x41 is written as code 0xF041.
            int code_high = TimerHandle != null ? 0xf000 : 0x0000;
            
            foreach (int index in leaf.Keys)
            {
                if (!SocketArgsPool.GetSomeList(index)) continue;
                int gid = leaf[index];
                int newGlyph;
                // Codes whose glyph is not in the subset, or that GetSomeList rejects, are
                // dropped; the others get their new glyph id.
                if (!Sharded.Grouping1(gid, out newGlyph)) continue; //glyph not in subset
                gids.Add(new SslSettings(index + code_high,newGlyph));
            }
            gids.Sort();
            int firstCode = 0;
            int lastCode = 0;
            
            if (gids.Count > 0)
            {
                firstCode = gids[0].InitialState;
                lastCode = gids[gids.Count - 1].InitialState;
            }
            
            // The end codes, pad, start codes, deltas and range offsets for the two segments. The
            // range offset 4 for the first segment points past both range offset entries to the
            // glyph id array. The end segment uses delta 1, so 0xFFFF maps to glyph 0.
            GetLines2(CanExecute, lastCode);
            GetLines2(CanExecute, 0xFFFF); //Last code
            GetLines2(CanExecute, 0x0000);
            GetLines2(CanExecute, firstCode);
            GetLines2(CanExecute, 0xFFFF); //First code
            GetLines2(CanExecute, 0);
            GetLines2(CanExecute, 1);
            GetLines2(CanExecute, 4); //Idrange
            GetLines2(CanExecute, 0);
            // With no codes kept, the segment covers only code 0, so one zero glyph id is written
            // for it.
            if (gids.Count == 0) GetLines2(CanExecute, 0);
            // The array must have one id per code in the range, so gaps are filled with 0. Codes
            // 65 and 67 mapping to glyphs 5 and 7 are written as 5, 0, 7.
            for (int i = 0; i < gids.Count; i++)
            {
                if (i > 0)
                {
                    for(int c = gids[i - 1].InitialState + 1; c < gids[i].InitialState; c++)
                    {
                        GetLines2(CanExecute, 0); //0 -> no glyph, fill blanks.
                    }
                }
                GetLines2(CanExecute, gids[i].ConfigMember); //ids.
            }
            
            // The length placeholder is written after the fact as the byte count from the format
            // field to the end. Then the position returns to the end so that ProcessHeaders
            // measures and pads correctly.
            CanExecute.Position = headerLen;
            GetLines2(CanExecute, CanExecute.Length - offsetToVerifyChecksum); //table len.
            CanExecute.Position = CanExecute.Length;
        }

        /// <summary>
        /// Writes a 32-bit loca for the kept glyphs in list order: 0, then running totals of each
        /// glyph's length taken from consecutive source entries. For example, short entries 10 and
        /// 25 give a length of (25 - 10) * 2 = 30. It must follow the same order GenerateDigest
        /// uses to copy glyphs.
        /// </summary>
        private void SendMail(int[] Release, long BookMeeting, long ChildObject, MemoryStream IsBsonSymbol)
        {
            int locaEntrySize = (OrderOfLoading == 1 ? 4 : 2);
            uint goffset = 0;
            IsLower(IsBsonSymbol, 0);

            for (int i = 0; i < Release.Length; i++)
            {
                int glyphId = Release[i];
                long offset = BookMeeting + glyphId * locaEntrySize;
                uint length;
                if (OrderOfLoading == 1)
                {
                    length = (FindLink(offset + locaEntrySize) - FindLink(offset));
                }
                else
                {
                    length = (uint)((ParseTestCase(offset + locaEntrySize) - ParseTestCase(offset)) * 2);
                }

                goffset += length;
                IsLower(IsBsonSymbol, goffset);
            }
        }

        /// <summary>
        /// Copies each kept glyph's bytes from the source glyf back to back, in list order and
        /// without padding, so that they line up with SendMail's offsets. Composite glyphs then get
        /// their component ids rewritten in place. A missing loca table raises the invalid-font
        /// error.
        /// </summary>
        private void GenerateDigest(int[] OrderItem, GoToStatement Thumbsdown, long LastIntent, long HasSymbols, MemoryStream FidOrder)
        {
            GsaslContext Default;
            if (!SeqRange2.TryGetValue("loca", out Default)) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, UserCallback);

            int locaEntrySize = (OrderOfLoading == 1 ? 4 : 2);
            for (int i = 0; i < OrderItem.Length; i++)
            {
                int glyphId = OrderItem[i];
                long offset = checked(Default.IsInDesignMode + glyphId * locaEntrySize);
                int start;
                int length;

                if (OrderOfLoading == 1)
                {
                    start = checked((int)FindLink(offset));
                    length = (int)FindLink(offset + locaEntrySize) - start;
                }
                else //short loca multiplies by 2.
                {
                    start = ParseTestCase(offset) * 2;
                    length = (ParseTestCase(offset + locaEntrySize) * 2) - start;
                }
                // Positions around the copied glyph let EmitEvents rewrite it and the stream then
                // continue after it.
                long startGlyph = FidOrder.Position;
                Linenum.ThankYou(FidOrder, checked((int)(LastIntent + start)), length);
                long endGlyph = FidOrder.Position;
                if (BindSkip(LastIntent + start, length))
                {
                    FidOrder.Position = startGlyph;
                    EmitEvents(FidOrder, Thumbsdown);
                    FidOrder.Position = endGlyph;
                }
            }
        }


        /// <summary>
        /// Copies maxp but writes the subset glyph count at offset 4 in place of the source count.
        /// </summary>
        private void InsertRow(int[] IsBsonDateTime, long GlobalReadLock, long InputLength, MemoryStream IsolationLevel)
        {
            Linenum.ThankYou(IsolationLevel, checked((int)GlobalReadLock), 4);
            GetLines2(IsolationLevel, IsBsonDateTime.Length); //Correct number of glyphs.

            if (InputLength - 6 > 0) checked
            {
                Linenum.ThankYou(IsolationLevel, (int)GlobalReadLock + 6, (int)(InputLength - 6));
            }
        }

        /// <summary>
        /// Finds how many full metric records the subset needs, so that trailing glyphs sharing the
        /// last advance keep only their side bearings. For example, advances 500, 600, 700, 700
        /// give 3. An empty list gives 0, and equal advances give 1.
        /// </summary>
        private int ReadStringAt(int[] IsDictionary)
        {
            if (IsDictionary.Length == 0) return 0;
            long tmp = SeqRange2["hmtx"].IsInDesignMode;
            int lastAdvance = -1;
            for (int i = IsDictionary.Length - 1; i >= 0; i--)
            {
                int index = IsDictionary[i];
                // Glyphs past the source's full records take the last full record's advance, so
                // their index is clamped to it.
                if (index > (NameOnly - 1)) index = NameOnly - 1;
                ushort thisAdvance = ParseTestCase(tmp + index * 4);

                if (lastAdvance < 0) lastAdvance = thisAdvance;

                if (thisAdvance != lastAdvance) return i + 2;
            }
        
            return 1;
        }
        
        
        /// <summary>
        /// Copies hhea but writes the count from ReadStringAt at offset 34.
        /// </summary>
        private void RecognizeAsync(int[] AddAccessor, long EntityId, long DBUserName, MemoryStream AsOfUtc)
        {
            Linenum.ThankYou(AsOfUtc, checked((int)(EntityId)), 34);
            GetLines2(AsOfUtc, ReadStringAt(AddAccessor)); //numOfLongHorMetrics
            checked 
            {
                Linenum.ThankYou(AsOfUtc, (int)((EntityId) + 34 + 2), (int)(DBUserName - 34 - 2)); //Copy rest of table.
            }
        }


        /// <summary>
        /// Writes the subset hmtx. The first ReadStringAt glyphs get a full 4-byte record copied
        /// from the source (clamped like ReadStringAt), and the rest get only a 2-byte side
        /// bearing.
        /// </summary>
        private void TryGetService(int[] IsElevated, long LocalName, long MethodInfos, MemoryStream BusinessPhones)
        {
            int lastIndex = ReadStringAt(IsElevated);
            for (int i = 0; i < lastIndex; i++) 
            {
                int index = IsElevated[i];
                if (index > (NameOnly - 1)) index = NameOnly - 1;
                Linenum.ThankYou(BusinessPhones, checked((int)(LocalName + index * 4)), 4); //Copy once
            }
            
            for (int i = lastIndex; i < IsElevated.Length; i++)
            {
                int index = IsElevated[i];
                short sidebearing = 0;
                // The side bearing comes from the glyph's full record, or from the trailing
                // side-bearing array after the full records. It stays 0 when that position lies
                // past the table length.
                if (index < NameOnly)
                {
                    sidebearing = SetIsUsed(LocalName + index * 4 + 2);
                }
                else
                {
                    int pos = NameOnly * 4 + (index - (NameOnly)) * 2;
                    if (pos < MethodInfos)
                    {
                        sidebearing = SetIsUsed(LocalName + pos);
                    }
                }
                GetLines2(BusinessPhones, (ushort)sidebearing);
            }
        }

        /// <summary>
        /// Adds every component of composite glyphs to the glyph set. The working list grows while
        /// it is walked, so components found later are visited too and nested composites are
        /// handled.
        /// </summary>
        private void PullAllWrapped(GoToStatement BeginLine)
        {
            long loca = SeqRange2["loca"].IsInDesignMode;
            long glyf = SeqRange2["glyf"].IsInDesignMode;
            int locaEntrySize = (OrderOfLoading == 1 ? 4 : 2);
            Factory evaluationsAdded = new Factory(BeginLine.BaseClassMap + 20);
            BeginLine.VerifyISeqCons(evaluationsAdded);
            evaluationsAdded.Sort();
            for (int i = 0; i < evaluationsAdded.Count; i++)
            {
                // The glyph's start in glyf comes from loca: a 32-bit value in long format, or a
                // 16-bit value times 2 in short format.
                long toffset = loca + (long)evaluationsAdded[i] * locaEntrySize;
                long offset;
                if (OrderOfLoading == 1)
                {
                    offset = (int)FindLink(toffset);
                }
                else
                {
                    offset = ParseTestCase(toffset) * 2;
                }
                SetEntryPoint((glyf + offset), evaluationsAdded, BeginLine);
            }
        }

        /// <summary>
        /// True when the glyph has data and its leading signed contour count is -1, which marks a
        /// glyph whose component ids need rewriting.
        /// </summary>
        private bool BindSkip(long VisibleObjects, int TryToken)
        {
            if (TryToken <= 0) return false;
            return SetIsUsed(VisibleObjects) == -1;
        }

        /// <summary>
        /// Walks the components of a composite glyph, whose contour count is negative. Components
        /// start 10 bytes in. Each one has flags, a glyph id, 2 or 4 bytes of arguments (flag 1),
        /// and an optional 2, 4 or 8-byte transform (flags 8, 64, 128); flag 32 means another
        /// component follows.
        /// </summary>
        private void SetEntryPoint(long IsPrimitive, Factory CausedByTag, GoToStatement ToPath)
        {
            if (SetIsUsed(IsPrimitive) >= 0) return; //not a composite glyph

            long offset = IsPrimitive + 10;
            ushort flags = 0;
            do
            {
                flags = ParseTestCase(offset);
                ushort glyph = ParseTestCase(offset + 2);
                // A component already in the set is not added again, so shared components do not
                // grow the list twice.
                if (!ToPath.RewriteMethod(glyph))
                {
                    ToPath.ShouldMatch(glyph, ToPath.BaseClassMap);
                    CausedByTag.Add(glyph);
                }

                offset += 4;
                if ((flags & 1) != 0) offset += 4;
                else offset += 2;
                
                if ((flags & 8) != 0)  offset += 2;
                else if ((flags & 64) != 0) offset += 4;
                else if ((flags & 128) != 0) offset += 8;
            }
            while ((flags & 32) != 0);
        }

        /// <summary>
        /// Rewrites the component glyph ids of a glyph just copied into the stream, using the same
        /// record walk as SetEntryPoint. Each old id is read, the position steps back 2 bytes, and
        /// the new id is written over it.
        /// </summary>
        private static void EmitEvents(MemoryStream SkipFinally, GoToStatement MeetingInfo)
        {
            SkipFinally.Position += 10;
            ushort flags = 0;
            do
            {
                flags = ChooseReader(SkipFinally);
                ushort glyphIndex = ChooseReader(SkipFinally);
                int newGlyphIndex;
                if (!MeetingInfo.Grouping1(glyphIndex, out newGlyphIndex)) //Composite glyph pointing to a missing glyph. 
                    FlxMessages.ThrowException(FlxErr.ErrInternal); //here just for safety. This can't happen.

                SkipFinally.Position -= 2;
                GetLines2(SkipFinally, newGlyphIndex);

                //skip two or four bytes
                if ((flags & 1) != 0) SkipFinally.Position += 4;
                else SkipFinally.Position += 2;
                
                //skip 2,  4 or 8 bytes.
                if ((flags & 8) != 0) SkipFinally.Position += 2;
                else if ((flags & 64) != 0) SkipFinally.Position += 4;
                else if ((flags & 128) != 0) SkipFinally.Position += 8;
            }
            while ((flags & 32) != 0);
        }

        /// <summary>
        /// Tag bytes compared against the start of the data to detect a font collection.
        /// </summary>
        private static readonly byte[] Lexical = new byte[] { (byte)'t', (byte)'t', (byte)'c', (byte)'f' };
        /// <summary>
        /// Tables written into a TrueType subset, in this order. head must stay first, because
        /// FetchPage finds the checksum field only when it is written at index 0.
        /// </summary>
        private static readonly string[] Centered = new string[] { "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf" };

        /// <summary>
        /// Four bytes copied as the version at the start of fonts built by PauseTriggers.
        /// </summary>
        private static readonly byte[] NtlmHeader = new byte[] { 00, 01, 00, 00 };

        /// <summary>
        /// Tags requested from the callback in PauseTriggers, in this order. head must stay first
        /// for the same checksum reason as in Centered.
        /// </summary>
        private static readonly string[] FixedSysString = new string[] { "head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", 
            "loca", "glyf", "kern", "name", "post", "gasp", "PCLT", "CFF ", "GDEF", "GSUB", "GPOS" };
    }


}
