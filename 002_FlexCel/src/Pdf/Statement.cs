/*
 * Parses a TrueType or OpenType font, or one font inside a collection, from a TFontDataReader, and
 * writes subset fonts from it. Reading starts at the offset table that IntentName points to:
 * IsCandidate maps each table tag to its directory entry, and then the name and head readers run.
 * For a fully loaded font, the hhea, cmap, post, OS/2 and hmtx readers also fill the metric
 * fields, the AddKeywordRole flags and one character-to-glyph map. Kerning and the GDEF, GSUB and
 * GPOS layout data are read only when first needed, by ReadAsync and CreateLocation. GetConsumer
 * and GetBlobImpl build a new font file: table data goes into one stream, a directory is built
 * over it, a head field is patched with a sum, and the two are joined.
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
	/// One instance reads one font. In a collection, Substring and CheckIndices change IntentName
	/// and reuse the same fields for each font in turn, so values from an earlier font stay until
	/// the next read overwrites them.
	/// </summary>
	internal class Statement
	{
        private readonly TFontDataReader InitObject;   //Truetype is based on motorola format, read a big endian it means considering the bytes written in inverse order.

		/// <summary>
		/// File offset of the current font's offset table. It stays 0 for a single font and is set
		/// from the collection header before each RequestNull call. Directory reads and the version
		/// bytes that GetConsoleMode copies start here.
		/// </summary>
		private uint IntentName;
		/// <summary>
		/// Maps a four-character tag to a TheGetMethod. Its NodesPool is the table's file offset,
		/// and its ReadOnly is the position of the 16-byte directory entry, from which
		/// TestStructName reads the table length. Each IsCandidate call rebuilds it.
		/// </summary>
		private  Browser ValidateServer;

        /// <summary>
        /// Names taken from the name table by CanSetOptions. Each is reset to an empty string
        /// first, so a name the font lacks reads as empty rather than null.
        /// </summary>
        private string DefaultSigSize;
        private string KvpType;
		/// <summary>
		/// Every distinct family name found under name ID 1 on the two platforms CanSetOptions
		/// reads, in any language. CheckIndices compares its argument against these, ignoring case.
		/// </summary>
		private string[] ObjectId;
		private string InvokeAccessor;
        private string JumpListRaw;
        private string MinWorkingSet;
        private string DisabledState;
        private string ScriptName;

        /// <summary>
        /// Bounding box from the head table: four signed 16-bit values at offsets 36 to 42, read by
        /// AtHourOfDay.
        /// </summary>
        private Startup Packer;

        /// <summary>
        /// Units per em, read from head offset 18. Complete1 divides by it to scale widths to 1000
        /// units.
        /// </summary>
        private int StartIndex;
		/// <summary>
		/// Value at head offset 50. When it is 1, loca entries are 32-bit byte offsets; any other
		/// value means 16-bit entries that hold half the byte offset. Every loca walk in this class
		/// tests it.
		/// </summary>
		private int HintedFields;

        /// <summary>
        /// Value at post offset 4, read as signed 16.16 fixed point by LogOutResponse.
        /// </summary>
        private double NumberOrders;

        /// <summary>
        /// NdProperty and Transient hold the signed values at post offsets 8 and 10. StreamNotFound
        /// comes from OS/2 offset 28.
        /// </summary>
        private int NdProperty;
        private int Transient;
        private int StreamNotFound;

        /// <summary>
        /// Signed value at OS/2 offset 26. It keeps its earlier value when the font has no OS/2
        /// table.
        /// </summary>
        private int FieldBuilders;
        /// <summary>
        /// ORDERBY, Oauth2Version and RuleType start as the hhea values at offsets 4, 6 and 8, and
        /// ValidateCache may replace them with OS/2 values. XriScheme is set only for OS/2 version
        /// 2 or later and otherwise stays 0.
        /// </summary>
        private int ORDERBY;
        private int Oauth2Version;
        private int RuleType;
        private int XriScheme;

        /// <summary>
        /// Bit flags built up while reading. post sets 0x01; OS/2 sets 0x02, 0x04 and 0x08; cmap
        /// sets 0x04 or 0x20; head sets 0x40 and 0x40000. IsCandidate clears them, so Substring,
        /// which reports them after RequestNull alone, returns only the head bits.
        /// </summary>
        private int AddKeywordRole;

		/// <summary>
		/// Number of long horizontal metric records, from hhea offset 34. It sizes OrgAdmin and
		/// limits every index into the hmtx records.
		/// </summary>
		private int LiteralDate;
		
		/// <summary>
		/// Advance widths of the first LiteralDate glyphs, filled by LookupType.
		/// </summary>
		private int[] OrgAdmin;

        /// <summary>
        /// Kerning pairs, keyed by RetryEx.TrimRight of the left and right glyph. It stays null
        /// until ReadAsync first runs.
        /// </summary>
        internal EventMapTable LastPaletteDir;

        /// <summary>
        /// UseNLog fills at most one of these five maps. Lookups test them in the order AllBundles,
        /// JtSquare, OldBinary, CreationDate, OffExHdlr and use the first non-null one. This one is
        /// built from a TFontTablePlatformIDs.Unicode subtable.
        /// </summary>
        private EofReached CreationDate; //Dictionary from unicode to glyph.
        /// <summary>
        /// Built from a TFontTablePlatformIDs.Apple subtable with encoding 0, and only if no other
        /// map was chosen.
        /// </summary>
        private EofReached OffExHdlr;
		/// <summary>
		/// Built from the symbol subtable. Codes in a format 4 subtable are masked to one byte
		/// here, and PushTail reports whether this map exists.
		/// </summary>
		private EofReached OldBinary;
        /// <summary>
        /// Built from the TFontTablePlatformIDs.Microsoft subtable with encoding 1.
        /// </summary>
        private EofReached JtSquare;
		/// <summary>
		/// Built from the USUnicode4Byte subtable. UseNLog prefers it over every other map.
		/// </summary>
		private EofReached AllBundles;

        /// <summary>
        /// True only when the 16-bit value at OS/2 offset 8 is exactly 2, so 2 combined with other
        /// bits gives false. It is left unchanged when the font has no OS/2 table.
        /// </summary>
        public bool RequestBodyKey;

        /// <summary>
        /// Parsed GPOS, GSUB and GDEF data. Each stays null until CreateLocation builds it, and
        /// ProcessLine and TryProcess test for null to decide whether any layout data is available.
        /// </summary>
        private ServiceAdded MaxRevision;
		private QueueItem ReturnTo;
		private DestType TheTag;

        /// <summary>
        /// With a null DocType nothing is read; MergeInto relies on this before it calls Substring.
        /// Otherwise CheckIndices picks and loads the font at once.
        /// </summary>
        public Statement(TFontDataReader Invoked, string DocType)
		{
			InitObject = Invoked;
			if (DocType != null) CheckIndices(DocType);
		}

		public Startup IndexCounters
		{
			get
			{
				return Packer; 
			}
		}

		/// <summary>
		/// Name ID 6 from the name table, or an empty string.
		/// </summary>
		public string People
		{
			get
			{
				return DefaultSigSize;
			}
		}

		/// <summary>
		/// Family name (name ID 1). The record for language 0x0409 is preferred; otherwise a
		/// language-0 record from the TFontTablePlatformIDs.Apple platform is used.
		/// </summary>
		public string Validators
		{
			get
			{
				return KvpType;
			}
		}

		public string IsBsonDocument
		{
			get
			{
				return InvokeAccessor;
			}
		}

        public string Normal
        {
            get
            {
                return JumpListRaw;
            }
        }

        public int DataSubtypeId
        {
            get
            {
                return StartIndex;
            }
        }

        /// <summary>
        /// True when the font has a "CFF " table. GetConsumer then takes the CFF path instead of
        /// the glyf-based subset.
        /// </summary>
        public bool IsCount
        {
            get
            {
                return ValidateServer.ContainsKey("CFF ");
            }
        }

        /// <summary>
        /// True when the font has a glyf table.
        /// </summary>
        public bool NewEndDate
        {
            get
            {
                return ValidateServer.ContainsKey("glyf");
            }
        }

        public string IsProtected
        {
            get
            {
                return MinWorkingSet;
            }
        }

        public string Base64Encoder
        {
            get
            {
                return DisabledState;
            }
        }

        public string PendingInvite
        {
            get
            {
                return ScriptName;
            }
        }

        public double OptionalInt
        {
            get
            {
                return NumberOrders;
            }

        }

        public int DelegateToken
        {
            get
            {
                return NdProperty;
            }
        }

        public int ListDatabases
        {
            get
            {
                return Transient;
            }
        }

        public int NotRequired
        {
            get
            {
                return StreamNotFound;
            }
        }

        public int StringValue
        {
            get
            {
                return FieldBuilders;
            }
        }

        public int Verifier
        {
            get
            {
                return Oauth2Version;
            }
        }

        public int EventBus
        {
            get
            {
                return ORDERBY;
            }
        }

        public int CurrentSchemas
        {
            get
            {
                return RuleType;
            }
        }

        public int FieldDirection
        {
            get
            {
                return XriScheme;
            }
        }

		public int ProcessedItems
		{
			get
			{
				return AddKeywordRole;
			}
		}

 		/// <summary>
 		/// Reads an unsigned 16-bit big-endian value; bytes 0x01 0x2C give 300. Almost every table
 		/// field read in this class goes through this method or the 32-bit readers below.
 		/// </summary>
 		private ushort IndexOfItem(long SmtpServer)
		{
			return (ushort)((InitObject[SmtpServer] << 8) + InitObject[SmtpServer + 1]);
		}

		/// <summary>
		/// Reads the same two bytes as signed, so 0xFF 0xFF gives -1. It is used for fields that
		/// may be negative.
		/// </summary>
		private short Search1(long CalendarBase)
		{
			return (short)IndexOfItem(CalendarBase);
		}

		/// <summary>
		/// Reads an unsigned 32-bit big-endian value. Each byte is widened to uint before shifting,
		/// so a high top byte cannot make the result negative.
		/// </summary>
		private uint CacheIndex(long ExternAliases)
		{
			return ((uint)InitObject[ExternAliases] << 24) + ((uint)InitObject[ExternAliases + 1] << 16) + ((uint)InitObject[ExternAliases + 2] << 8) + InitObject[ExternAliases + 3];
		}

        /// <summary>
        /// Same as CacheIndex but over a plain byte array. MakeArrayType uses it on each 4-byte
        /// word it reads back from a stream.
        /// </summary>
        private static uint GetBlob(byte[] TenantName, long LogFile)
        {
            return ((uint)TenantName[LogFile] << 24) + ((uint)TenantName[LogFile + 1] << 16) + ((uint)TenantName[LogFile + 2] << 8) + TenantName[LogFile + 3];
        }

        /// <summary>
        /// Reads a signed 32-bit big-endian value. The shifts are done in int, so a top byte of
        /// 0x80 or more gives a negative result, which the format 12 group checks and the 16.16
        /// reads need.
        /// </summary>
        private int ToScalarList(long CanAccept) //signed
		{
			return (InitObject[CanAccept] << 24) + (InitObject[CanAccept + 1] << 16) + (InitObject[CanAccept + 2] << 8) + InitObject[CanAccept + 3];
		}

		/// <summary>
		/// Reads the signed 32-bit value as 16.16 fixed point. Bytes FF FF 80 00 read as -32768,
		/// and -32768 / 65536 gives -0.5.
		/// </summary>
		private double LogOutResponse(long IsGenericType)
		{
			return ToScalarList(IsGenericType) / 65536.0;
		}


        /// <summary>
        /// Decodes a name-table string with the reader's own Unicode decoder. SignUpCommand is the
        /// record's length field, passed through unchanged.
        /// </summary>
        private string OnFocusItem(long String3, int SignUpCommand)
        {
            return InitObject.GetUnicodeString(String3, SignUpCommand);
        }

        /// <summary>
        /// Builds a string with one char per byte, for single-byte name records. No code page is
        /// applied, so each byte value becomes the char with the same number.
        /// </summary>
        private string TestAbs(long AccelGroup, int KindName)
        {
            StringBuilder sb = new StringBuilder(KindName);
            for (int i = (int)AccelGroup; i < AccelGroup + KindName; i++)
            {
                sb.Append((char)InitObject[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes the low 32 bits big-endian; higher bits are dropped.
        /// </summary>
        private static void CompileFile(MemoryStream Smiley, long BuildInfo)
        {
            Smiley.WriteByte((byte)(BuildInfo >> 24));
            Smiley.WriteByte((byte)(BuildInfo >> 16));
            Smiley.WriteByte((byte)(BuildInfo >> 8));
            Smiley.WriteByte((byte)BuildInfo);
        }

        /// <summary>
        /// Writes the low 16 bits big-endian, so 0x12345 is written as 0x2345.
        /// </summary>
        private static void ReadElementEnd(MemoryStream ExtentHeight, long DefaultFlags)
        {
            ExtentHeight.WriteByte((byte)(DefaultFlags >> 8));
            ExtentHeight.WriteByte((byte)DefaultFlags);
        }

        /// <summary>
        /// Reads a big-endian ushort and advances the stream two bytes. IsMaxima uses it to read
        /// back the data it is rewriting.
        /// </summary>
        private static ushort ProcessFor(MemoryStream TestDatabase)
        {
            int HighByte = TestDatabase.ReadByte();
            int LowByte = TestDatabase.ReadByte();
            return (ushort)((HighByte << 8) + LowByte);
        }

        #region ReadHeader
        /// <summary>
        /// Lists the fonts in a file without loading cmap or metrics. The null name stops the
        /// constructor from choosing a font, and Substring then reads the names and head flags of
        /// each font.
        /// </summary>
        public static SessionFixture[] MergeInto(TFontDataReader Emails)
        {
            Statement A = new Statement(Emails, null);
            return A.Substring();
        }

        /// <summary>
        /// For a plain font file, returns one entry read at offset 0. For a collection (a file that
        /// starts with RecordedText), reads the font count at offset 8 and one 32-bit offset-table
        /// position per font, starting at offset 12.
        /// </summary>
        private SessionFixture[] Substring()
        {
            if (!InitObject.HasSignature(RecordedText))
            {
                RequestNull();
                return new SessionFixture[] { new SessionFixture(ObjectId, ProcessedItems) };
            }

            // The count must fit in the file, since each font needs 4 bytes after the 12-byte
            // header. A 100-byte file allows at most (100 - 12) / 4 = 22 fonts.
            uint Count = CacheIndex(8);
            if (Count > (InitObject.Length - 12L) / 4)
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);
            }
            int i = 12;
            SessionFixture[] Result = new SessionFixture[Count];

            for (uint val = 0; val < Count; val++)
            {
                // RequestNull overwrites the shared name and flag fields, so each SessionFixture
                // is built before the next font is read.
                IntentName = CacheIndex(i);
                RequestNull();
                Result[val] = new SessionFixture(ObjectId, ProcessedItems);
                i += 4;
            }

            return Result;
        }

        /// <summary>
        /// Picks the font to load fully. A single font is always loaded. In a collection, the first
        /// font with a family name equal to HttpSession (ignoring case) is loaded and the search
        /// stops. If none matches, BitwiseAndNot never runs: cmap, metrics and widths stay unread,
        /// and the name and head fields hold the last font tried.
        /// </summary>
        private void CheckIndices(string HttpSession)
        {
            if (!InitObject.HasSignature(RecordedText))
            {
                RequestNull();
                BitwiseAndNot();
                return;
            }

            uint Count = CacheIndex(8);
            int i = 12;

            for (uint val = 0; val < Count; val++)
            {
                IntentName = CacheIndex(i);
                RequestNull();
                foreach (string s in ObjectId)
                {
                    if (string.Equals(s, HttpSession, StringComparison.OrdinalIgnoreCase))
                    {
                        BitwiseAndNot();
                        return;
                    }
                }
                i += 4;
            }
        }

        /// <summary>
        /// Rebuilds the tag directory for the font at IntentName. numTables is the ushort at
        /// IntentName + 4, and entries are 16 bytes each from IntentName + 12, so with IntentName 0
        /// and 3 tables the entries start at 12, 28 and 44. It also clears AddKeywordRole, so it
        /// must run before any reader that sets flag bits.
        /// </summary>
        private void IsCandidate()
        {
            AddKeywordRole = 0;
            ValidateServer = new Browser();
            uint OffsetTable = IntentName + 12;
            for (int i = 0; i < GetXmlWrite(IntentName); i++)
            {
                // The key is the tag decoded from the entry; the value keeps the entry's position
                // and the table offset read from entry + 8.
                ValidateServer[PerformCut(OffsetTable)] = new TheGetMethod(OffsetTable, CheckedRead(OffsetTable));
                OffsetTable = OffsetTable + 16;
            }
        }

        /// <summary>
        /// Reads the tables needed for text output. hhea comes first because LookupType sizes the
        /// width array from its metric count. ValidateCache must follow hhea so that suitable OS/2
        /// ascender, descender and line gap values replace the hhea ones, not the reverse.
        /// </summary>
        private void BitwiseAndNot()
        {
            OnActionUndone();
            RoundtripCode();
            ValidateCookie();
            ValidateCache();
            LookupType();
        }

        /// <summary>
        /// Minimal read of one font. The directory comes first, because the name and head readers
        /// look their tables up in it.
        /// </summary>
        private void RequestNull()
        {
            IsCandidate();
            CanSetOptions();
            AtHourOfDay();
        }

        /// <summary>
        /// numTables of the offset table at IfMatch, stored right after the 4-byte version.
        /// </summary>
        private ushort GetXmlWrite(uint IfMatch)
        {
            return IndexOfItem(IfMatch + sizeof(uint));
        }

        /// <summary>
        /// Directory entry fields: tag at +0, table offset at +8 and table length at +12 of a
        /// 16-byte entry. The value at +4 is never read here.
        /// </summary>
        private uint TagMatcher(uint HadErrors)
        {
            return CacheIndex(HadErrors);
        }

        private uint CheckedRead(uint ToolToolBar)
        {
            return CacheIndex(ToolToolBar + sizeof(uint) * 2);
        }

        private uint TestStructName(uint Expect)
        {
            return CacheIndex(Expect + sizeof(uint) * 3);
        }

        //Returns the tag as a string. 
        private string PerformCut(uint ItemsInflight)
        {
            // Splits the tag into its four bytes, high byte first, and turns each byte into one
            // char.
            uint l = TagMatcher(ItemsInflight);
            return ((char)((l >> 24) & 0xFF)).ToString(CultureInfo.InvariantCulture) + ((char)((l >> 16) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
                ((char)((l >> 8) & 0xFF)).ToString(CultureInfo.InvariantCulture) + ((char)(l & 0xFF)).ToString(CultureInfo.InvariantCulture);
        }
        #endregion


		#region Save
        /// <summary>
        /// Copies a four-character tag as single bytes into HasScopes at LastChild; any other
        /// length raises ErrInvalidFont with StartMode. GetBlobImpl uses this to build the block
        /// that the directory copies its tag bytes from.
        /// </summary>
        private static void GetXrdsUrl(string IsGuid, byte[] HasScopes, int LastChild, string StartMode)
        {
            if (IsGuid.Length != 4)
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, StartMode);
            }

            for (int i = 0; i < 4; i++)
            {
                HasScopes[LastChild + i] = (byte)IsGuid[i];
            }

        }

        /// <summary>
        /// Packs a four-character tag into a big-endian uint, first char in the top byte, so "abcd"
        /// gives 0x61626364. Chars keep only their low byte, and a string that is not four chars
        /// long raises ErrInvalidFont.
        /// </summary>
        public static uint IsValidToken(string TaskContentML, string BotServices)
        {
            if (TaskContentML.Length != 4)
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, BotServices);
            }
            uint l = 0;
            for (byte i = 0; i < TaskContentML.Length; i++)
            {
                l |= (uint)((uint)(byte)TaskContentML[i] << (24 - i * 8));
            }
            return l;
        }
		#endregion


        #region ReadTables
        /// <summary>
        /// Reads the name table: record count at +2, string storage offset at +4, then 12-byte
        /// records from +6. Only name IDs 0, 1, 2, 3, 6, 8 and 13 are looked at.
        /// TFontTablePlatformIDs.Microsoft records with encoding 1 and language 0x0409 are decoded
        /// as Unicode and stored whenever reached. TFontTablePlatformIDs.Apple encoding 0 records
        /// are read as single bytes, guarded by the found flags or an empty-string test.
        /// </summary>
        private void CanSetOptions()
        {
            long offsetNameTable = ValidateServer["name"].NodesPool;

            int nameTableCount = IndexOfItem(offsetNameTable + 2);
            int nameTableStringOffset = IndexOfItem(offsetNameTable + 4);

            DefaultSigSize = string.Empty;
            KvpType = string.Empty;
            InvokeAccessor = string.Empty;
            JumpListRaw = string.Empty;
            MinWorkingSet = string.Empty;
            DisabledState = string.Empty;
            ScriptName = string.Empty;

            bool PostscriptFound = false;
            bool FamilyFound = false, SubfamilyFound = false;
            List<string> sl = new List<string>();

            // A record's string offset is relative to the storage area at offsetNameTable +
            // nameTableStringOffset, so each read below adds all three values.
            long offsetNameRecord = offsetNameTable + 6;
            for (int i = 0; i < nameTableCount; i++)
            {
                int nameID = IndexOfItem(offsetNameRecord + 6);
                if (nameID == 0 || nameID == 1 || nameID == 2 || nameID == 3 || nameID == 6 || nameID == 8 || nameID == 13)
                {
                    int platformID = IndexOfItem(offsetNameRecord);
                    int encodingID = IndexOfItem(offsetNameRecord + 2);
                    int languageID = IndexOfItem(offsetNameRecord + 4);

                    int length = IndexOfItem(offsetNameRecord + 8);
                    int offset = IndexOfItem(offsetNameRecord + 10);


                    string Name;
                    if (platformID == (int)TFontTablePlatformIDs.Microsoft && encodingID == 1)
                    {
                        switch (nameID)
                        {
                            case 0:
                                if (languageID == 0x0409)
                                {
                                    MinWorkingSet = OnFocusItem(offsetNameTable + nameTableStringOffset + offset, length);
                                }
                                break;

                            case 1: //family
                                // Family names in every language go into sl for collection
                                // matching; only the 0x0409 name becomes KvpType.
                                Name = OnFocusItem(offsetNameTable + nameTableStringOffset + offset, length);
                                if (!sl.Contains(Name)) sl.Add(Name);
                                if (languageID == 0x0409)
                                {
                                    KvpType = Name;
                                    FamilyFound = true;
                                }
                                break;

                            case 2: //subfamily
                                if (languageID == 0x0409)
                                {
                                    InvokeAccessor = OnFocusItem(offsetNameTable + nameTableStringOffset + offset, length);
                                    SubfamilyFound = true;
                                }
                                break;

                            case 3: //id
                                if (languageID == 0x0409)
                                {
                                    JumpListRaw = OnFocusItem(offsetNameTable + nameTableStringOffset + offset, length);
                                    // A name ID 3 record also sets FamilyFound, which stops later
                                    // Apple family records from replacing KvpType.
                                    FamilyFound = true;
                                }
                                break;

                            case 6: //postscript
                                if (languageID == 0x0409)
                                {
                                    DefaultSigSize = OnFocusItem(offsetNameTable + nameTableStringOffset + offset, length);
                                    PostscriptFound = true;
                                }
                                break;

                            case 8: //manufacturer
                                if (languageID == 0x0409)
                                {
                                    DisabledState = OnFocusItem(offsetNameTable + nameTableStringOffset + offset, length);
                                }
                                break;

                            case 13: //license
                                if (languageID == 0x0409)
                                {
                                    ScriptName = OnFocusItem(offsetNameTable + nameTableStringOffset + offset, length);
                                }
                                break;
                        }
                    }

                    if (platformID == (int)TFontTablePlatformIDs.Apple && encodingID == 0)
                    {
                        // The postscript name from this platform is used only for language 0 and
                        // only if no Unicode postscript record has been seen yet. A later Unicode
                        // record still overwrites it.
                        if (languageID == 0 && !PostscriptFound && nameID == 6)
                        {
                            DefaultSigSize = TestAbs(offsetNameTable + nameTableStringOffset + offset, length);
                        }
                        else if (!FamilyFound && nameID == 1)
                        {
                            // While FamilyFound is false, Apple family names in any language are
                            // added to sl; KvpType is replaced only for language 0.
                            Name = TestAbs(offsetNameTable + nameTableStringOffset + offset, length);
                            if (!sl.Contains(Name)) sl.Add(Name);
                            if (languageID == 0)
                            {
                                KvpType = Name;
                            }
                        }

                        // Name IDs 2 and 3 here both depend on SubfamilyFound, so a Unicode name
                        // ID 3 read earlier can still be replaced by a language-0 Apple record.
                        if (languageID == 0 && !SubfamilyFound && nameID == 2)
                        {
                            InvokeAccessor = TestAbs(offsetNameTable + nameTableStringOffset + offset, length);
                        }
                        else if (languageID == 0 && !SubfamilyFound && nameID == 3)
                        {
                            JumpListRaw = TestAbs(offsetNameTable + nameTableStringOffset + offset, length);
                        }

                        // IDs 0, 8 and 13 are taken from this platform only while the value is
                        // still empty; a later Unicode 0x0409 record overwrites them.
                        if (nameID == 0 && string.IsNullOrEmpty(IsProtected))
                        {
                            MinWorkingSet = TestAbs(offsetNameTable + nameTableStringOffset + offset, length);
                        }
                        if (nameID == 8 && string.IsNullOrEmpty(Base64Encoder))
                        {
                            DisabledState = TestAbs(offsetNameTable + nameTableStringOffset + offset, length);
                        }
                        if (nameID == 13 && string.IsNullOrEmpty(PendingInvite))
                        {
                            ScriptName = TestAbs(offsetNameTable + nameTableStringOffset + offset, length);
                        }
                    }
                }

                // Records are six ushorts long, and this advance also runs for skipped name IDs.
                offsetNameRecord += sizeof(short) * 6; //12 - string length
            }

            // ObjectId keeps family names in the order first seen, without duplicates.
            ObjectId = sl.ToArray();
        }

        /// <summary>
        /// Reads head: units per em at offset 18, the bounding box at 36 to 42, style bits at 44
        /// and the loca format at 50.
        /// </summary>
        private void AtHourOfDay()
        {
            long offsetHeadTable = ValidateServer["head"].NodesPool;

            StartIndex = IndexOfItem(offsetHeadTable + 2 * 9);
            Packer.ConstantValue = Search1(offsetHeadTable + 2 * 18);
            Packer.StateExpandUp = Search1(offsetHeadTable + 2 * 19);
            Packer.Capacity = Search1(offsetHeadTable + 2 * 20);
            Packer.Postion = Search1(offsetHeadTable + 2 * 21);

            // Bits 0 and 1 of the ushort at offset 44 add flag bits. Because IsCandidate cleared
            // the flags just before, these are the first bits set for each font.
            ushort MacStyle = IndexOfItem(offsetHeadTable + 2 * 22);
            if ((MacStyle & 0x0001) != 0) AddKeywordRole |= 0x40000; //ForceBold
            if ((MacStyle & 0x0002) != 0) AddKeywordRole |= 64; //Italic

            // 0x19 shorts is offset 50, the same field that MatchString forces to 1 in a written
            // subset.
            HintedFields = IndexOfItem(offsetHeadTable + sizeof(short) * 0x19);
        }

        /// <summary>
        /// Reads hhea: ascender, descender and line gap at offsets 4, 6 and 8, plus the metric
        /// count at 34 that LookupType and the hmtx writers depend on.
        /// </summary>
        private void OnActionUndone()
        {
            long offsetHHeadTable = ValidateServer["hhea"].NodesPool;

            LiteralDate = IndexOfItem(offsetHHeadTable + sizeof(short) * 17);
            ORDERBY = Search1(offsetHHeadTable + 2 * 2);
            Oauth2Version = Search1(offsetHHeadTable + 2 * 3);
            RuleType = Search1(offsetHHeadTable + 2 * 4);
        }

        /// <summary>
        /// Scans the cmap encoding records: count at +2, then 8-byte records from +4 holding
        /// platform, encoding and a 32-bit offset from the cmap start. It keeps one subtable per
        /// kind, the later record winning when a kind repeats; -1 means the kind was not found.
        /// </summary>
        private void RoundtripCode()
        {
            long offsetCmapTable = ValidateServer["cmap"].NodesPool;

            int CmapTableCount = IndexOfItem(offsetCmapTable + sizeof(short));

            long mappingTableLocation = -1;
            long microsoftMappingTableLocation = -1;
            long oldAppleMappingTableLocation = -1;
            long microsoftUcs4MappingTableLocation = -1;
            long microsoftSymbolMappingTableLocation = -1;

            long entry = offsetCmapTable + 4;
            for (int i = 0; i < CmapTableCount; i++)
            {
                ushort platformID = IndexOfItem(entry);
                int encodingID = IndexOfItem(entry + sizeof(short));

                if (platformID == (int)TFontTablePlatformIDs.Microsoft && encodingID == 1)
                {
                    microsoftMappingTableLocation = CacheIndex(entry + 4);
                }

                if (platformID == (int)TFontTablePlatformIDs.Microsoft && encodingID == (int)TFontMicrosoftEncodingIDs.USUnicode4Byte)
                {
                    microsoftUcs4MappingTableLocation = CacheIndex(entry + 4);
                }

                if (platformID == (int)TFontTablePlatformIDs.Microsoft && encodingID == (int)TFontMicrosoftEncodingIDs.UnicodeSymbol)
                {
                    microsoftSymbolMappingTableLocation = CacheIndex(entry + 4);
                }

                if (platformID == (int)TFontTablePlatformIDs.Unicode)
                {
                    oldAppleMappingTableLocation = CacheIndex(entry + 4);
                }

                if (platformID == (int)TFontTablePlatformIDs.Apple && encodingID == 0)
                {
                    mappingTableLocation = CacheIndex(entry + 4);
                }

                entry += 8;
            }

            // Builds at most one map; UseNLog sets the order of preference.
            UseNLog(offsetCmapTable, oldAppleMappingTableLocation, microsoftMappingTableLocation, mappingTableLocation, microsoftSymbolMappingTableLocation, microsoftUcs4MappingTableLocation);

            //We will use this to see if we have symbol fonts.
            if (microsoftSymbolMappingTableLocation > 0)
            {
                // Bit 0x04 depends only on whether a symbol subtable exists, even when UseNLog
                // chose a UCS-4 map instead.
                AddKeywordRole |= 0x04; //hasMicrosoftSymbolCmap
            }
            else
            {
                AddKeywordRole |= 0x20; //mac & unicode aren't symbol
            }
        }

        /// <summary>
        /// Picks one subtable in the order UCS-4, Microsoft encoding 1, symbol, Unicode platform,
        /// Apple encoding 0, and builds only that one. Only the symbol map passes byte.MaxValue as
        /// the mask, so in a format 4 subtable code 0xF041 is stored as 0x41; OnEnter1 adds 0xF000
        /// back when writing. A location of 0 counts as absent, like -1.
        /// </summary>
        private void UseNLog(long OriginalString, long RegistrantName, long TokenScope, long ExpectedType, long Localities, long DisplayName)
        {

            if (DisplayName > 0)
            {
                CreateArea(ref AllBundles, OriginalString + DisplayName, ushort.MaxValue);
            }
            else if (TokenScope > 0)
            {
                CreateArea(ref JtSquare, OriginalString + TokenScope, ushort.MaxValue);
            }
            else if (Localities > 0)
            {
                CreateArea(ref OldBinary, OriginalString + Localities, byte.MaxValue);
            }
            else if (CreationDate == null && RegistrantName > 0)
            {
                CreateArea(ref CreationDate, OriginalString + RegistrantName, ushort.MaxValue);
            }
            else if (OffExHdlr == null && ExpectedType > 0)
            {
                CreateArea(ref OffExHdlr, OriginalString + ExpectedType, ushort.MaxValue);
            }
        }

        /// <summary>
        /// Dispatches on the format ushort at offset 0. Formats 0, 4, 6 and 12 are parsed; for any
        /// other format the field is not assigned, so that map stays null and lookups find no map.
        /// </summary>
        private void CreateArea(ref EofReached SortDirection, long SpaWaxing, int Descendents)
        {
            int format = Search1(SpaWaxing);

            switch (format)
            {
                case (int)TTCmapTableFormat.Format0:
                    ScheduleJob(out SortDirection, SpaWaxing); break;

                case (int)TTCmapTableFormat.Format4:
                    TestUpdateBy(out SortDirection, SpaWaxing, Descendents); break;

                case (int)TTCmapTableFormat.Format6:
                    CheckedHandler(out SortDirection, SpaWaxing); break;

                case (int)TTCmapTableFormat.Format12:
                    EndOfWord5(out SortDirection, SpaWaxing); break;

            }
        }

        /// <summary>
        /// Format 0: 256 glyph bytes follow three ushorts, so code c maps to the byte at offset 6 +
        /// c, and code 0x41 reads offset 71. All 256 codes are stored, including those mapped to
        /// glyph 0.
        /// </summary>
        private void ScheduleJob(out EofReached Placement, long NullableGuid)
        {
            Placement = new EofReached(256);
            for (int i = 0; i < 256; i++)
            {
                Placement[i] = InitObject[NullableGuid + 3 * sizeof(short) + i];
            }
        }

        /// <summary>
        /// Format 4: count is segCountX2 at offset 6, and push steps through it two bytes at a
        /// time, one segment per step. For each segment, the end code is at 14 + push, the start
        /// code at 16 + count + push, idDelta at 16 + 2*count + push and idRangeOffset at 16 +
        /// 3*count + push.
        /// </summary>
        private void TestUpdateBy(out EofReached EventLogHTML, long DomainWildcard, int Member6)
        {
            EventLogHTML = new EofReached(0);
            int count = IndexOfItem(DomainWildcard + 3 * sizeof(short));
            int push;
            for (push = 0; push < count; push += sizeof(short))
            {
                int endCode = IndexOfItem(DomainWildcard + 7 * sizeof(short) + push);
                int startCode = IndexOfItem(DomainWildcard + count + 8 * sizeof(short) + push);
                int offsetAddress = (int)DomainWildcard + count + count + count + 8 * sizeof(short) + push;
                int offsetValue = IndexOfItem(offsetAddress);
                int delta = Search1(DomainWildcard + count + count + 8 * sizeof(short) + push);

                // A non-zero idRangeOffset is relative to its own address. The glyph for code c is
                // read at offsetAddress + offsetValue + 2*(c - startCode), and idDelta is added to
                // it when it is non-zero.
                if (offsetValue != 0)
                {
                    for (int c = startCode; c <= endCode; c++)
                    {
                        int pos = offsetValue + (c - startCode) * sizeof(short) + offsetAddress;
                        // Positions past the end of the font data count as glyph 0 and are not
                        // read.
                        int c1 = pos < InitObject.Length ? IndexOfItem(pos) : 0;

                        if (c1 > 0)
                        {
                            // Results wrap modulo 65536, and glyph 0 is never stored, so codes
                            // that map to the missing glyph are absent from the map. Example:
                            // start code 0x20 with idDelta -29 gives glyph 3 for code 0x20.
                            int glf = (c1 + delta) & 0xFFFF;
                            if (glf > 0) EventLogHTML[c & Member6] = glf;
                        }
                    }
                }
                else
                {
                    for (int c = startCode; c <= endCode; c++)
                    {
                        // Without a range offset, the glyph is the code plus idDelta. A final
                        // segment ending at 0xFFFF with delta 1 gives 0 and is skipped.
                        int glf = (c + delta) & 0xFFFF;
                        if (glf > 0) EventLogHTML[c & Member6] = glf;
                    }
                }
            }
        }

        /// <summary>
        /// Format 6: a dense range with firstCode at 6, entry count at 8 and glyph IDs from 10, so
        /// code firstCode + i maps to the i-th glyph. Zero glyph IDs are stored too.
        /// </summary>
        private void CheckedHandler(out EofReached QueryTimeout, long DebugMessages)
        {
            int firstCode = IndexOfItem(DebugMessages + 6);
            int m_count = IndexOfItem(DebugMessages + 8);
            QueryTimeout = new EofReached(m_count);
            for (int i = 0; i < m_count; i++)
            {
                QueryTimeout[firstCode + i] = IndexOfItem(DebugMessages + 10 + i * sizeof(short));
            }
        }

        /// <summary>
        /// Format 12: a 32-bit group count at 12 and 12-byte groups from 16, each holding start
        /// code, end code and start glyph. Code c maps to startGlyph + c - start, so a group 0x41
        /// to 0x43 starting at glyph 10 maps 0x42 to 11.
        /// </summary>
        private void EndOfWord5(out EofReached SelectedNodes, long ShowVersion)
        {
            SelectedNodes = new EofReached(0);

            uint nGroups = CacheIndex(ShowVersion + 12);
            if (nGroups == 0) return;
            // The group count must fit in the bytes left after the 16-byte header. Zero groups
            // leave an empty map, not null.
            if (nGroups > (InitObject.Length - ShowVersion - 16) / 12)
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, KvpType);
            }

            for (uint i = 0; i < nGroups; i++)
            {
                int StartCharCode = ToScalarList(ShowVersion + 16 + sizeof(uint) * 3 * i);
                int endCharCode = ToScalarList(ShowVersion + 16 + 4 + sizeof(uint) * 3 * i);
                int startGlyphID = ToScalarList(ShowVersion + 16 + 8 + sizeof(uint) * 3 * i);

                //Char codes must be inside the Unicode range.
                if (StartCharCode < 0 || endCharCode > 0x10FFFF || StartCharCode > endCharCode) continue;

                for (int i1 = StartCharCode; i1 <= endCharCode; i1++)
                {
                    SelectedNodes[i1] = startGlyphID + i1 - StartCharCode;
                }
            }
        }

        /// <summary>
        /// Reads post: the 16.16 value at 4, signed values at 8 and 10, and the 32-bit value at 12.
        /// Only bit 0 of that value becomes flag 0x01, so a stored value of 2 sets nothing.
        /// </summary>
        private void ValidateCookie()
        {
            long offsetPostTable = ValidateServer["post"].NodesPool;
            NumberOrders = LogOutResponse(offsetPostTable + sizeof(int));

            NdProperty = Search1(offsetPostTable + 2 * 4);

            Transient = Search1(offsetPostTable + 2 * 5);

            uint fixedPitch = CacheIndex(offsetPostTable + 2 * 6);
            AddKeywordRole |= (byte)(fixedPitch & 0x01);
        }

        /// <summary>
        /// Reads OS/2 when present. Without it, every field set here keeps its earlier value,
        /// including the hhea metrics.
        /// </summary>
        private void ValidateCache()
        {
            TheGetMethod offsetOs2Table;
            if (!ValidateServer.TryGetValue("OS/2", out offsetOs2Table)) return;
            long CurPosition = offsetOs2Table.NodesPool;

            ushort os2Version = IndexOfItem(CurPosition);
            int fsSelection = IndexOfItem(CurPosition + 2 * 4);

            RequestBodyKey = fsSelection == 2;

            FieldBuilders = Search1(CurPosition + 2 * 13);

            StreamNotFound = Search1(CurPosition + 2 * 14);

            // The class byte is the high byte of the value at offset 30. Values 1 to 7 add 0x02,
            // 12 adds 0x04 and 10 adds 0x08.
            byte panoseClass = (byte)(Search1(CurPosition + 2 * 15) >> 8);
            if (panoseClass < 8 && panoseClass > 0) AddKeywordRole |= 0x02; //isSerif.

            if (panoseClass == 12) AddKeywordRole |= 0x04; // isSymbolic.

            if (panoseClass == 10) AddKeywordRole |= 0x08;//isScript.

            //Old values
            int Ascender = Search1(CurPosition + 68);
            // Offsets 68, 70 and 72 replace the hhea values only when they have the expected sign,
            // so a zero OS/2 ascender keeps the hhea ascender.
            if (Ascender > 0) ORDERBY = Ascender;

            int Descender = Search1(CurPosition + 70);
            if (Descender < 0) Oauth2Version = Descender;

            int lineGap = Search1(CurPosition + 72);
            if (lineGap > 0) RuleType = lineGap;

            // Offset 88 is read only from OS/2 version 2 on.
            if (os2Version > 1)
                XriScheme = Search1(CurPosition + 88);
        }

        /// <summary>
        /// Reads only the advance of each long metric record. Records are 4 bytes (advance and side
        /// bearing), so glyph 3 is read at offset 12. Glyphs at or past LiteralDate have no entry
        /// in OrgAdmin.
        /// </summary>
        private void LookupType()
        {
            long offsetHmtxTable = ValidateServer["hmtx"].NodesPool;

            OrgAdmin = new int[LiteralDate];
            long CurPosition = offsetHmtxTable;
            for (int c = 0; c < LiteralDate; c++)
            {
                OrgAdmin[c] = Search1(CurPosition);
                CurPosition += 2 * 2;
            }
        }

        /// <summary>
        /// Reads kern: subtable count at +2, then subtables from +4, each with a length at +2 and a
        /// coverage word at +4. Only subtables whose coverage high byte is 0 and whose low two bits
        /// are binary 01 are loaded; the rest are skipped.
        /// </summary>
        private void TestPopLast()
        {
            TheGetMethod offsetKernTable;
            if (!ValidateServer.TryGetValue("kern", out offsetKernTable)) return;
            long CurPosition = offsetKernTable.NodesPool;

            int Count = IndexOfItem(CurPosition + 2);

            CurPosition += 4;

            for (int i = 0; i < Count; i++)
            {
                byte coverage1 = InitObject[CurPosition + 4];
                int coverage2 = InitObject[CurPosition + 5];

                if (coverage1 == 0 &&
                    (coverage2 & 0x03) == 0x01)
                {
                    TraceEvent(CurPosition + 6);
                    // Both branches move on by the 16-bit subtable length read at +2.
                    CurPosition += IndexOfItem(CurPosition + 2);
                }
                else
                {
                    int Length = IndexOfItem(CurPosition + 2);
                    CurPosition += Length;
                }

            }
        }
        #endregion

        #region FontSubset
        /// <summary>
        /// Builds GDEF, GSUB and GPOS data once each and skips any part already built. TheTag from
        /// GDEF is later passed along with the GSUB and GPOS data. It must run before ProcessLine
        /// and TryProcess, which otherwise only call CanAdd.
        /// </summary>
        internal void CreateLocation()
        {
            if (TheTag == null) AddObject();
            if (ReturnTo == null) TestWhereBIsD();
            if (MaxRevision == null) VisitRepeat();
        }

        /// <summary>
        /// LastPaletteDir is created before reading, so a font without a kern table still gets an
        /// empty, non-null table, and kern is read at most once.
        /// </summary>
        internal void ReadAsync()
        {
            if (LastPaletteDir == null)
            {
                LastPaletteDir = new EventMapTable();
                TestPopLast();
            }
        }

        /// <summary>
        /// SUCCEEDED points at the body of a kern subtable: pair count at +0, then 6-byte pairs
        /// from +8, each holding left glyph, right glyph and a signed value.
        /// </summary>
        private void TraceEvent(long SUCCEEDED)
        {
            int Count = IndexOfItem(SUCCEEDED);

            long val = SUCCEEDED + 8;
            for (int y = 0; y < Count; y++)
            {
                LastPaletteDir[RetryEx.TrimRight(IndexOfItem(val), IndexOfItem(val + 2))] = Search1(val + 4);
                val += 6; //3*2 bytes long
            }

        }

        /// <summary>
        /// TheTag is created even when GDEF is missing or has an unsupported version, so
        /// CreateLocation does not try again. Only major version 1 with minor 0 to 3 is read, and
        /// only the class definition whose offset at +4 is relative to the table.
        /// </summary>
        private void AddObject()
        {
            TheTag = new DestType();
            TheGetMethod offsetGdef;
            if (!ValidateServer.TryGetValue("GDEF", out offsetGdef)) return;
            long CurPosition = offsetGdef.NodesPool;


            if (IndexOfItem(CurPosition) != 0x01) return;
            int version = IndexOfItem(CurPosition + 2);
            if (version != 0x00 && version != 0x01 && version != 0x02 && version != 0x03) return;

            int GlyphClassDefOffset = IndexOfItem(CurPosition + 4);

            if (GlyphClassDefOffset > 0) TheTag.Underlying = Parent(CurPosition + GlyphClassDefOffset);

            //There are other fields in GDEF, but we don't need them now.
        }

        /// <summary>
        /// ReturnTo is assigned before parsing, so VerifyInternal returns true after the first
        /// CreateLocation even for a font without GSUB.
        /// </summary>
        private void TestWhereBIsD()
        {
            ReturnTo = new QueueItem();
            ArrayMarshaler("GSUB", GetResource, ReturnTo);
        }

        /// <summary>
        /// GPOS counterpart of TestWhereBIsD; ForOverArray parses each lookup subtable.
        /// </summary>
        private void VisitRepeat()
        {
            MaxRevision = new ServiceAdded();
            ArrayMarshaler("GPOS", ForOverArray, MaxRevision);
        }

        /// <summary>
        /// Reads the header shared by GSUB and GPOS: major version 1 at +0, minor 0 or 1 at +2,
        /// then offsets to the script, feature and lookup lists at +4, +6 and +8, relative to the
        /// table. Repeat parses each lookup subtable. A missing table or other version returns
        /// without touching ABoolean.
        /// </summary>
        private void ArrayMarshaler(string FooValueBar, Action<long, int, NoopLogger, ushort> Repeat, Octicon ABoolean)
        {
            TheGetMethod offsetGsub;

            if (!ValidateServer.TryGetValue(FooValueBar, out offsetGsub)) return;
            long CurPosition = offsetGsub.NodesPool;

            if (IndexOfItem(CurPosition) != 0x01) return;
            int minorVersion = IndexOfItem(CurPosition + 2);
            if (minorVersion != 0x00 && minorVersion != 0x01) return;

            int scriptListOffset = IndexOfItem(CurPosition + 4);
            int featureListOffset = IndexOfItem(CurPosition + 6);
            int lookupListOffset = IndexOfItem(CurPosition + 8);

            RemoveFor(CurPosition + scriptListOffset, ABoolean.RawString);
            CheckEof(CurPosition + featureListOffset, ABoolean.ShortInlineVar);
            CanSubstitute(CurPosition + lookupListOffset, ABoolean.GetCache, Repeat);
        }

        /// <summary>
        /// Script list: count at +0, then 6-byte records (4-byte tag, 2-byte offset relative to the
        /// list) from +2, so record i starts at 2 + 6*i.
        /// </summary>
        private void RemoveFor(long AddressLine1, LoadedAssembly TokenSecret)
        {
            int ScriptCount = IndexOfItem(AddressLine1);
            TokenSecret.ParseJson(ScriptCount);

            for (int i = 0; i < ScriptCount; i++)
            {
                AsReadFile(AddressLine1, 2 + i * 6, TokenSecret[i]);
            }
        }

        /// <summary>
        /// Stores the script tag as a uint and follows the offset to the script table.
        /// </summary>
        private void AsReadFile(long OptionalValue, long EnumProperty, Memento Religion)
        {
            Religion.MaxDepthSet = CacheIndex(OptionalValue + EnumProperty);
            ushort scriptOffset = IndexOfItem(OptionalValue + EnumProperty + 4);
            ClearAllState(OptionalValue + scriptOffset, Religion);
        }

        /// <summary>
        /// Reads only the default language system; a zero offset means there is none, and the
        /// per-language records are not read. The ushort at +2 goes to StartedDialog, and a feature
        /// index list follows the count at +4.
        /// </summary>
        private void ClearAllState(long OnMissing, Memento IsMain)
        {
            int defaultLangSysOffset = IndexOfItem(OnMissing);
            if (defaultLangSysOffset == 0) return;
            long CurPosition = OnMissing + defaultLangSysOffset;

            IsMain.StartedDialog =  IndexOfItem(CurPosition + 2);
            ushort featureIndexCount = IndexOfItem(CurPosition + 4);

            ushort[] featureIndexes = new ushort[featureIndexCount];
            for (int i = 0; i < featureIndexCount; i++)
            {
                featureIndexes[i] = IndexOfItem(CurPosition + 6 + i * 2);
            }

            IsMain.GetOrdinal(featureIndexes);
        }

        /// <summary>
        /// True once CreateLocation has run, whether or not the font has GSUB.
        /// </summary>
        internal bool VerifyInternal()
        {
            return ReturnTo != null;
        }

        /// <summary>
        /// Feature list, laid out like the script list: a count, then 6-byte records of tag and
        /// offset.
        /// </summary>
        private void CheckEof(long SourceTypeID, Procedure ShippingCode)
        {
            int featureCount = IndexOfItem(SourceTypeID);
            ShippingCode.BuildCreator(featureCount);

            for (int i = 0; i < featureCount; i++)
            {
                AddEventsRange(SourceTypeID, 2 + i * 6, ShippingCode[i]);
            }
        }

        /// <summary>
        /// Stores the feature tag as a uint and follows the offset, which is relative to the
        /// feature list.
        /// </summary>
        private void AddEventsRange(long ActivityType, long JoinVariable, ClusterExample OfficeLocation)
        {
            OfficeLocation.TextName = CacheIndex(ActivityType + JoinVariable);
            ushort featureParametersOffset = IndexOfItem(ActivityType + JoinVariable + 4);
            LengthShouldBe(ActivityType + featureParametersOffset, OfficeLocation);
        }

        /// <summary>
        /// Applies the GSUB data to LoadedJobs with the GDEF data. If CreateLocation has not run,
        /// it calls CanAdd on LoadedJobs and does nothing else.
        /// </summary>
        internal void ProcessLine(PosDouble LoadedJobs)
        {
            if (ReturnTo == null) { LoadedJobs.CanAdd(); return; }
            ReturnTo.ParseKeyword(LoadedJobs, TheTag);
        }

        /// <summary>
        /// GPOS counterpart of ProcessLine. It also passes the advance widths in OrgAdmin and a
        /// starting value of 0.
        /// </summary>
        internal void TryProcess(PosDouble DelegateType)
        {
            if (MaxRevision == null) { DelegateType.CanAdd(); return; }
            MaxRevision.OnEndWrite(DelegateType, OrgAdmin, 0, TheTag);
        }

        /// <summary>
        /// Feature table: the ushort at +2 is a count, and that many ushorts follow from +4; the
        /// value at +0 is not read.
        /// </summary>
        private void LengthShouldBe(long NextMarker, ClusterExample PrefixString)
        {
            ushort numParams = IndexOfItem(NextMarker + 2);
            ushort[] requiredParams = new ushort[numParams];
            for (int i = 0; i < numParams; i++)
            {
                requiredParams[i] = IndexOfItem(NextMarker + 4 + i * 2);
            }
            PrefixString.IsExtension(requiredParams);
        }

        /// <summary>
        /// Lookup list: count at +0 and 16-bit offsets from +2, relative to the list start. The
        /// container is sized before the lookups are filled by index.
        /// </summary>
        private void CanSubstitute(long ContentToShow, TableJoin UpdatedTime, Action<long, int, NoopLogger, ushort> ServerVersion)
        {
            int lookupCount = IndexOfItem(ContentToShow);
            UpdatedTime.SkipWhiteSpace(lookupCount);

            for (int i = 0; i < lookupCount; i++)
            {
                int lookupTableOffset = IndexOfItem(ContentToShow + 2 + i * 2);
                ExpectAllNodes(ContentToShow + lookupTableOffset, UpdatedTime[i], ServerVersion);
            }
        }

        /// <summary>
        /// Lookup table: type at +0, flag at +2, subtable count at +4 and subtable offsets from +6,
        /// relative to the lookup. Each subtable goes to the callback with its absolute position,
        /// its index and the lookup type.
        /// </summary>
        private void ExpectAllNodes(long ToDoSynonym, NoopLogger OPIdentifier, Action<long, int, NoopLogger, ushort> NewLineChars)
        {
            ushort lookupType = IndexOfItem(ToDoSynonym);
            OPIdentifier.TheTracedNode = lookupType;
            OPIdentifier.JsClustered = IndexOfItem(ToDoSynonym + 0x02); //not used here
            int subTableCount = IndexOfItem(ToDoSynonym + 0x04);
            OPIdentifier.SetNewModifier(subTableCount);

            for (int i = 0; i < subTableCount; i++)
            {
                ushort offset = IndexOfItem(ToDoSynonym + 6 + i * 2);
                NewLineChars(ToDoSynonym + offset, i, OPIdentifier, lookupType);
            }
        }

        /// <summary>
        /// Dispatches a GSUB subtable on its lookup type. The format is read once here and passed
        /// to handlers that have several formats. Alternate substitution subtables are not parsed,
        /// so their slot in the lookup is never filled.
        /// </summary>
        private void GetResource(long LabelWidth, int PoolCount, NoopLogger LoginLinkText, ushort SomeDate)
        {
            ushort format = IndexOfItem(LabelWidth); //all have format in the same place.

            switch (SomeDate)
            {
                case (ushort)TOpenTypeGsubTable.SingleSubstFormat1_2:
                    DoJsonEscape(LabelWidth, PoolCount, LoginLinkText, format);
                    break;

                case (ushort)TOpenTypeGsubTable.MultipleSubstFormat1:
                    GetConsumerKey(LabelWidth, PoolCount, LoginLinkText);
                    break;

                case (ushort)TOpenTypeGsubTable.AlternateSubstFormat1:
                    break;

                case (ushort)TOpenTypeGsubTable.LigatureSubstFormat1:
                    BlockCopyChars(LabelWidth, PoolCount, LoginLinkText);
                    break;

                case (ushort)TOpenTypeGsubTable.ContextualSubstFormat1_3:
                    MissingColon(LabelWidth, PoolCount, LoginLinkText, format);
                    break;

                case (ushort)TOpenTypeGsubTable.ChainingContextualSubstFormat1_3:
                    Substitute2(LabelWidth, PoolCount, LoginLinkText, format);
                    break;

                case (ushort)TOpenTypeGsubTable.TypeExtension:
                    GetEndRegion(LabelWidth, PoolCount, LoginLinkText);
                    break;

                case (ushort)TOpenTypeGsubTable.ReverseChainingContextualFormat1:
                    TestMapString(LabelWidth, PoolCount, LoginLinkText);
                    break;
            }
        }

        /// <summary>
        /// Single substitution. Format 1 has a coverage offset at +2 and a signed delta at +4.
        /// Format 2 has a coverage offset, a glyph count at +4 and substitute glyphs from +6, read
        /// as signed values. Other formats register nothing.
        /// </summary>
        private void DoJsonEscape(long IndentString, int DrawFrame, NoopLogger HasDefault, ushort RootUrl)
        {
           switch (RootUrl)
           {
               case 1:
                   ForStatement f = new ForStatement();
                   HasDefault.FromXmlString(DrawFrame, f);
                   f.PaymentId = CaptureOfThis(IndentString + IndexOfItem(IndentString + 2));
                   f.Upgrading = Search1(IndentString + 4);
                   break;

               case 2:
                   StepDefinition d = new StepDefinition();
                   HasDefault.FromXmlString(DrawFrame, d);
                   d.PaymentId = CaptureOfThis(IndentString + IndexOfItem(IndentString + 2));
                   int deltaGlyphCount = IndexOfItem(IndentString + 4);
                   d.GetCorrectPath(deltaGlyphCount);
                   for (int i = 0; i < deltaGlyphCount; i++)
                   {
                       d.ResolveValue(i, Search1(IndentString + 6 + i * 2));
                   }
                   break;

           }
        }
 
        /// <summary>
        /// Multiple substitution: coverage at +2, sequence count at +4 and sequence offsets from
        /// +6, relative to the subtable. Each sequence is a glyph count followed by that many glyph
        /// IDs.
        /// </summary>
        private void GetConsumerKey(long StringC, int ValueToCompare, NoopLogger NodeData)
        {
            DbUtil a = new DbUtil();

            NodeData.FromXmlString(ValueToCompare, a);

            a.PaymentId = CaptureOfThis(StringC + IndexOfItem(StringC + 2));

            int alternateSetCount = IndexOfItem(StringC + 4);
            a.AddImport(alternateSetCount);

            for (int i = 0; i < alternateSetCount; i++)
            {
                int alternateSetOffset = IndexOfItem(StringC + 6 + i * 2);
                int glyphCount = IndexOfItem(StringC + alternateSetOffset);

                ushort[] alternateSet = new ushort[glyphCount];
                for (int j = 0; j < glyphCount; j++)
                {
                    alternateSet[j] = IndexOfItem(StringC + alternateSetOffset + 2 + j * 2);
                }

                a.MinusTest(i, alternateSet);
            }
        }
        
        /// <summary>
        /// Ligature substitution: coverage at +2, set count at +4 and set offsets from +6. Each set
        /// holds a count and ligature offsets relative to the set; adding subRuleSetOffset makes
        /// them relative to the subtable.
        /// </summary>
        private void BlockCopyChars(long InitialCatalog, int Locale, NoopLogger SpaRoom14)
        {
            TypeRefTable a = new TypeRefTable();

            SpaRoom14.FromXmlString(Locale, a);

            a.PaymentId = CaptureOfThis(InitialCatalog + IndexOfItem(InitialCatalog + 2));

            int subRuleSetCount = IndexOfItem(InitialCatalog + 4);
            a.InContext(subRuleSetCount);

            for (int i = 0; i < subRuleSetCount; i++)
            {
                int subRuleSetOffset = IndexOfItem(InitialCatalog + 6 + i * 2);

                int subRuleCount = IndexOfItem(InitialCatalog + subRuleSetOffset);
                a.SetFullName(i, subRuleCount);

                for (int j = 0; j < subRuleCount; j++)
                {
                    int subRuleOffset = IndexOfItem(InitialCatalog + subRuleSetOffset + 2 + j * 2) + subRuleSetOffset;

                    // Each ligature holds the value at +0 (passed last to UnwrapPackage), a
                    // component count at +2 and count - 1 glyph IDs from +4. The first component
                    // is the covered glyph, so it is not stored.
                    ushort glyphCount = IndexOfItem(InitialCatalog + subRuleOffset);
                    int substituteCount = IndexOfItem(InitialCatalog + subRuleOffset + 2);

                    ushort[] i2 = new ushort[substituteCount - 1];
                    for (int x = 0; x < substituteCount - 1; x++)
                    {
                        i2[x] = IndexOfItem(InitialCatalog + subRuleOffset + 4 + x * 2);
                    }

                    a.UnwrapPackage(i, j, i2, glyphCount);
                }
            }
        }

        /// <summary>
        /// Contextual subtables, shared by GSUB and GPOS because their layouts match. Formats 1 and
        /// 2 differ only by a class definition; format 3 uses coverage tables.
        /// </summary>
        private void MissingColon(long CurrentChunk, int ColonToken, NoopLogger SkipLockedRows, ushort IsCustom)
        {
            switch (IsCustom)
            {
                case 1:
                    ReadTokenFrom(CurrentChunk, ColonToken, SkipLockedRows, false);
                    break;

                case 2:
                    ReadTokenFrom(CurrentChunk, ColonToken, SkipLockedRows, true);
                    break;

                case 3:
                    CheckToken(CurrentChunk, ColonToken, SkipLockedRows);
                    break;

            }

        }

        /// <summary>
        /// When RoleId is true (format 2), a class definition offset sits at +4, so displacement
        /// moves the set count and offsets two bytes later. A zero set offset leaves that set
        /// unfilled.
        /// </summary>
        private void ReadTokenFrom(long IndentSize, int Protocol, NoopLogger TooltipText, bool RoleId)
        {
            int displacement = 0;
            SqlColumn d = new SqlColumn(RoleId);

            TooltipText.FromXmlString(Protocol, d);

            d.PaymentId = CaptureOfThis(IndentSize + IndexOfItem(IndentSize + 2));
            if (RoleId)
            {
                d.RenderHeroCard(Parent(IndentSize + IndexOfItem(IndentSize + 4)));
                displacement = 2;
            }

            int subRuleSetCount = IndexOfItem(IndentSize + displacement + 4);
            d.Delete4(subRuleSetCount);

            for (int i = 0; i < subRuleSetCount; i++)
            {
                int subRuleSetOffset = IndexOfItem(IndentSize + displacement + 6 + i * 2);
                if (subRuleSetOffset != 0)
                {
                    int subRuleCount = IndexOfItem(IndentSize + subRuleSetOffset);
                    d.Support(i, subRuleCount);

                    for (int j = 0; j < subRuleCount; j++)
                    {
                        int subRuleOffset = IndexOfItem(IndentSize + subRuleSetOffset + 2 + j * 2) + subRuleSetOffset;

                        // A rule holds an input count at +0, an action count at +2, count - 1
                        // inputs from +4, then 4-byte actions. With 3 inputs and 2 actions, the
                        // actions start at +8.
                        ushort inputGlyphCount = IndexOfItem(IndentSize + subRuleOffset);
                        int substCount = IndexOfItem(IndentSize + subRuleOffset + 2);

                        ushort[] inputArray = new ushort[inputGlyphCount - 1];
                        for (int k = 0; k < inputGlyphCount - 1; k++)
                        {
                            inputArray[k] = IndexOfItem(IndentSize + subRuleOffset + 4 + k * 2);
                        }

                        long CurPosition = IndentSize + subRuleOffset + 4 + (inputGlyphCount - 1) * 2;
                        DelayedEvents[] actions = new DelayedEvents[substCount];
                        for (int k = 0; k < substCount; k++)
                        {
                            actions[k].Transformer = IndexOfItem(CurPosition + k * 4);
                            actions[k].Ldtoken = IndexOfItem(CurPosition + k * 4 + 2);
                        }

                        // Contextual rules have no backtrack or lookahead, so those arrays are
                        // null.
                        d.ForMessage(i, j, null, inputArray, null, actions);
                    }
                }
            }
        }

        /// <summary>
        /// Format 3: input count at +2, action count at +4, input coverage offsets from +6, and
        /// actions right after them at 6 + 2*inputCount.
        /// </summary>
        private void CheckToken(long FavoriteCheese, int ImplClassName, NoopLogger Shared)
        {
            MixinCall i = new MixinCall();

            Shared.FromXmlString(ImplClassName, i);

            int inputCount = IndexOfItem(FavoriteCheese + 2);
            i.BuildMessage(inputCount);

            for (int j = 0; j < inputCount; j++)
            {
                long CurPosition = IndexOfItem(FavoriteCheese + 6 + j * 2);
                i.ColumnBlob(j, CaptureOfThis(FavoriteCheese + CurPosition));
            }

            long largestOffset = FavoriteCheese + 6 + inputCount * 2;

            int lookaheadCount = IndexOfItem(FavoriteCheese + 4);
            i.AssertJObject(lookaheadCount);

            CreateIntent(i.DeepClone, largestOffset, lookaheadCount);
        }

        /// <summary>
        /// Chaining contextual subtables, dispatched by format the same way as MissingColon.
        /// </summary>
        private void Substitute2(long Utilities, int Imports, NoopLogger Models, ushort NewRangeStart)
        {
            switch (NewRangeStart)
            {
                case 1:
                    InvokeMember(Utilities, Imports, Models, false);
                    break;

                case 2:
                    InvokeMember(Utilities, Imports, Models, true);
                    break;

                case 3:
                    GetRealSize(Utilities, Imports, Models);
                    break;
            }
        }

        /// <summary>
        /// Chaining formats 1 and 2. Format 2 adds backtrack, input and lookahead class definitions
        /// at +4, +6 and +8, which moves the set count from +4 to +10.
        /// </summary>
        private void InvokeMember(long BrushWidth, int IsClass, NoopLogger AccessorSecond, bool OnlyFor)
        {

            int Displacement = 0;
            SqlColumn AccessorType = new SqlColumn(OnlyFor);

            AccessorSecond.FromXmlString(IsClass, AccessorType);

            AccessorType.PaymentId = CaptureOfThis(BrushWidth + IndexOfItem(BrushWidth + 2));
            if (OnlyFor)
            {
                AccessorType.NormalizeLine(Parent(BrushWidth + IndexOfItem(BrushWidth + 4)));
                AccessorType.RenderHeroCard(Parent(BrushWidth + IndexOfItem(BrushWidth + 6)));
                AccessorType.TestGuid(Parent(BrushWidth + IndexOfItem(BrushWidth + 8)));
                Displacement = 6;
            }

            int chainSubRuleSetCount = IndexOfItem(BrushWidth + Displacement + 4);
            AccessorType.Delete4(chainSubRuleSetCount);

            for (int i = 0; i < chainSubRuleSetCount; i++)
            {
                int chainSubRuleSetOffset = IndexOfItem(BrushWidth + Displacement + 6 + i * 2);
                if (chainSubRuleSetOffset != 0)
                {
                    int chainSubRuleCount = IndexOfItem(BrushWidth + chainSubRuleSetOffset);
                    AccessorType.Support(i, chainSubRuleCount);

                    for (int j = 0; j < chainSubRuleCount; j++)
                    {
                        int chainSubRuleOffset = IndexOfItem(BrushWidth + chainSubRuleSetOffset + 2 + j * 2) + chainSubRuleSetOffset;
                        // A chain rule is read in sequence: backtrack count and values, input
                        // count and count - 1 values, lookahead count and values, then the action
                        // count and 4-byte actions. Counts of 1, 2 and 0 put the action count at
                        // +10 from the rule start.
                        long CurPosition = BrushWidth + chainSubRuleOffset;

                        ushort backTrackGlyphCount = IndexOfItem(CurPosition);
                        ushort[] backtrackGlyphArray = new ushort[backTrackGlyphCount];
                        for (int k = 0; k < backTrackGlyphCount; k++)
                        {
                            backtrackGlyphArray[k] = IndexOfItem(CurPosition + 2 + k * 2);
                        }

                        CurPosition = CurPosition + 2 + backTrackGlyphCount * 2;
                        ushort inputGlyphCount = IndexOfItem(CurPosition);
                        ushort[] inputGlyphArray = new ushort[inputGlyphCount - 1];
                        for (int k = 0; k < inputGlyphCount - 1; k++)
                        {
                            inputGlyphArray[k] = IndexOfItem(CurPosition + 2 + k * 2);
                        }

                        CurPosition = CurPosition + 2 + (inputGlyphCount - 1) * 2;
                        ushort lookaheadGlyphCount = IndexOfItem(CurPosition);
                        ushort[] lookaheadGlyphArray = new ushort[lookaheadGlyphCount];
                        for (int k = 0; k < lookaheadGlyphCount; k++)
                        {
                            lookaheadGlyphArray[k] = IndexOfItem(CurPosition + 2 + k * 2);
                        }

                        CurPosition = CurPosition + 2 + lookaheadGlyphCount * 2;
                        ushort substCount = IndexOfItem(CurPosition);

                        DelayedEvents[] actions = new DelayedEvents[substCount];
                        for (int k = 0; k < substCount; k++)
                        {
                            actions[k].Transformer = IndexOfItem(CurPosition + 2 + k * 4);
                            actions[k].Ldtoken = IndexOfItem(CurPosition + 2 + k * 4 + 2);
                        }

                        AccessorType.ForMessage(i, j, backtrackGlyphArray, inputGlyphArray, lookaheadGlyphArray, actions);
                    }
                }
            }
        }

        /// <summary>
        /// Chaining format 3: backtrack coverage offsets follow the count at +2; then come the
        /// input and lookahead counts, each followed by its offsets; then the action count and
        /// actions. Every coverage offset is relative to IsoDateLocal.
        /// </summary>
        private void GetRealSize(long IsoDateLocal, int CanToggle, NoopLogger Successor)
        {

            MixinCall InstNumber = new MixinCall();

            Successor.FromXmlString(CanToggle, InstNumber);

            int backTrackClassDefCount = IndexOfItem(IsoDateLocal + 2);
            InstNumber.IndexExists(backTrackClassDefCount);
            for (int i = 0; i < backTrackClassDefCount; i++)
            {
                long CurPosition = IndexOfItem(IsoDateLocal + 4 + i * 2);
                InstNumber.TracePayload(i, CaptureOfThis(IsoDateLocal + CurPosition));
            }

            long largestOffset = IsoDateLocal + 4 + backTrackClassDefCount * 2;
            int inputCount = IndexOfItem(largestOffset);

            InstNumber.BuildMessage(inputCount);
            for (int i = 0; i < inputCount; i++)
            {
                long CurPosition = IndexOfItem(largestOffset + 2 + i * 2);
                InstNumber.ColumnBlob(i, CaptureOfThis(IsoDateLocal + CurPosition));
            }

            largestOffset = largestOffset + 2 + inputCount * 2;
            int lookaheadCount = IndexOfItem(largestOffset);
            InstNumber.ValidateTypes(lookaheadCount);
            for (int i = 0; i < lookaheadCount; i++)
            {
                long CurPosition = IndexOfItem(largestOffset + 2 + i * 2);
                InstNumber.Complete(i, CaptureOfThis(IsoDateLocal + CurPosition));
            }

            largestOffset = largestOffset + 2 + lookaheadCount * 2;
            int substCount = IndexOfItem(largestOffset);

            InstNumber.AssertJObject(substCount);
            CreateIntent(InstNumber.DeepClone, largestOffset + 2, substCount);
        }

        /// <summary>
        /// Extension subtable: the real lookup type at +2 and a 32-bit offset at +4, relative to
        /// this subtable. The lookup's type is replaced before the target is parsed, and an
        /// extension that points at another extension is dropped.
        /// </summary>
        private void GetEndRegion(long MaxLines, int ClassOrder, NoopLogger NavigatePage)
        {
            ushort extensionLookupType = IndexOfItem(MaxLines + 2);
            if (extensionLookupType == (ushort)TOpenTypeGsubTable.TypeExtension)
            {
                //Recursive type extensions not allowed.
                return;
            }

            NavigatePage.TheTracedNode = extensionLookupType;
            long extensionOffset = CacheIndex(MaxLines + 4);
            
            GetResource(MaxLines + extensionOffset, ClassOrder, NavigatePage, extensionLookupType);
        }

        /// <summary>
        /// Reverse chaining: coverage at +2, backtrack count at +4 with its coverage offsets, then
        /// the lookahead count and offsets, then a count of substitute glyph IDs that are stored
        /// directly.
        /// </summary>
        private void TestMapString(long Minute, int BoolValue, NoopLogger SourceVersion)
        {
            MvxConsoleView MinuteList = new MvxConsoleView();

            SourceVersion.FromXmlString(BoolValue, MinuteList);

            MinuteList.PaymentId = CaptureOfThis(Minute + IndexOfItem(Minute + 2));

            int glyphCount = IndexOfItem(Minute + 4);
            MinuteList.InAnyState(glyphCount);
            for (int i = 0; i < glyphCount; i++)
            {
                long CurPosition = IndexOfItem(Minute + 6 + i * 2);
                MinuteList.SaveModule(i, CaptureOfThis(Minute + CurPosition));
            }

            long largestOffset = Minute + 6 + glyphCount * 2;
            int substCount = IndexOfItem(largestOffset);
            MinuteList.ScrollIntoView(substCount);
            for (int i = 0; i < substCount; i++)
            {
                long CurPosition = IndexOfItem(largestOffset + 2 + i * 2);
                MinuteList.FindTreeNode(i, CaptureOfThis(Minute + CurPosition));
            }

            largestOffset = largestOffset + 2 + substCount * 2;

            int altTableCount = IndexOfItem(largestOffset);
            MinuteList.CheckCounts(altTableCount);

            for (int i = 0; i < altTableCount; i++)
            {
                MinuteList.TestSafe(i, IndexOfItem(largestOffset + 2 + i * 2));
            }

        }

        /// <summary>
        /// Reads IsEmptyElement 4-byte records from IsPaused, each two ushorts into Transformer and
        /// Ldtoken, and passes them to MapPathsToWeb by index.
        /// </summary>
        private void CreateIntent(Action<int, DelayedEvents> MapPathsToWeb, long IsPaused, int IsEmptyElement)
        {
            for (int i = 0; i < IsEmptyElement; i++)
            {
                DelayedEvents a = new DelayedEvents();
                a.Transformer = IndexOfItem(IsPaused + i * 4);
                a.Ldtoken = IndexOfItem(IsPaused + i * 4 + 2);
                MapPathsToWeb(i, a);
            }
        }

        #endregion

        #region Rules Creation
        /// <summary>
        /// Dispatches a GPOS subtable on its lookup type. Contextual and chained subtables reuse
        /// the GSUB readers, and mark-to-base and mark-to-mark share TryAppend, told apart by a
        /// flag.
        /// </summary>
        private void ForOverArray(long RootClass, int AutoPostBack, NoopLogger ReaderType, ushort RemoteTrim)
        {
            ushort format = IndexOfItem(RootClass); //all have format in the same place.

            switch (RemoteTrim)
            {
                case (ushort)TOpenTypeGposTable.SingleAdjustmentPositioningFormat1_2:
                    TryModify(RootClass, AutoPostBack, ReaderType, format);
                    break;

                case (ushort)TOpenTypeGposTable.PairAdjustmentPositioningFormat1_2:
                    PerformTest(RootClass, AutoPostBack, ReaderType, format);
                    break;

                case (ushort)TOpenTypeGposTable.CursiveAttachmentPositioning:
                    DropDatabase(RootClass, AutoPostBack, ReaderType);
                    break;

                case (ushort)TOpenTypeGposTable.MarkToBasePositioningFormat1:
                    TryAppend(RootClass, AutoPostBack, ReaderType, false);
                    break;

                case (ushort)TOpenTypeGposTable.MarkToLigaturePositioningFormat1:
                    NullableType(RootClass, AutoPostBack, ReaderType);
                    break;

                case (ushort)TOpenTypeGposTable.MarkToMarkPositioningFormat1:
                    TryAppend(RootClass, AutoPostBack, ReaderType, true);
                    break;

                case (ushort)TOpenTypeGposTable.ContextualPositioningFormat1_3:
                    MissingColon(RootClass, AutoPostBack, ReaderType, format);
                    break;

                case (ushort)TOpenTypeGposTable.ChainedContextualPositioningFormat1_3:
                    Substitute2(RootClass, AutoPostBack, ReaderType, format);
                    break;

                case (ushort)TOpenTypeGposTable.TypeExtension:
                    IA64Module(RootClass, AutoPostBack, ReaderType);
                    break;
            }
        }

        /// <summary>
        /// Reads a value format ushort, then the value record that follows it.
        /// </summary>
        private SslSettings SwitchOverBool(long CustomerId)
        {
            SslSettings Result = new SslSettings();

            Result.InEquality = (CodeMappings)IndexOfItem(CustomerId);

            RewindStream(CustomerId + 2, ref Result);

            return Result;
        }

        /// <summary>
        /// Reads the fields present in a value record: for each of the four flags that is set, the
        /// next signed 16-bit value, in order. With only ModuleType and MetaWriteRole set,
        /// Authorization is read at +0 and WaitTimeout at +2. The stride for arrays of records
        /// comes from SslSettings.AddAlias, not from here.
        /// </summary>
        private void RewindStream(long IsValueType, ref SslSettings VarianceToken)
        {
            int i = 0;

            if (VarianceToken.TileWidth)
            {
                VarianceToken.FieldRefName = Search1(IsValueType + i);
                i += 2;
            }
            if (VarianceToken.ModuleType)
            {
                VarianceToken.Authorization = Search1(IsValueType + i);
                i += 2;
            }
            if (VarianceToken.SubType)
            {
                VarianceToken.GroupBy = Search1(IsValueType + i);
                i += 2;
            }
            if (VarianceToken.MetaWriteRole)
            {
                VarianceToken.WaitTimeout = Search1(IsValueType + i);
                i += 2;
            }
        }

        private PragmaCmd CloseElement(long MessageVersion, ushort InStream)
        {
            //Read data format
            if (InStream == 0)
            {
                return PragmaCmd.ChildModels;
            }
            else
            {
                PragmaCmd Result = new PragmaCmd();

                Result.Restart = (StringEmitter)IndexOfItem(MessageVersion + InStream);
                Result.ProxyAuthorize = Search1(MessageVersion + InStream + sizeof(short));
                Result.GroupByMap = Search1(MessageVersion + InStream + 2 * sizeof(short));
                if (Result.Restart == StringEmitter.ExtraHigh)
                    Result.DwSubBuild = IndexOfItem(MessageVersion + InStream + 4 * sizeof(short));
                return Result;
            }
        }

        /// <summary>
        /// Mark array: a count, then 4-byte records of class (+0) and anchor offset (+2); anchor
        /// offsets are relative to the mark array itself.
        /// </summary>
        private ChildObject[] NumberConst(long InnerValidator)
        {
            ushort devicePos = IndexOfItem(InnerValidator);

            long devicePosition = InnerValidator + 2;
            ChildObject[] availableXDeviceTable = new ChildObject[devicePos];
            for (int i = 0; i < devicePos; i++)
            {
                availableXDeviceTable[i].Increment = IndexOfItem(devicePosition);

                availableXDeviceTable[i].DeltaLineEnd = CloseElement(InnerValidator, IndexOfItem(devicePosition + 2));
                devicePosition += 4;
            }

            return availableXDeviceTable;
        }

        /// <summary>
        /// Single adjustment, dispatched by format; other formats register nothing.
        /// </summary>
        private void TryModify(long AddComments, int DeletedCount, NoopLogger ListenPrefixes, ushort CurrentEntries)
        {
            switch (CurrentEntries)
            {
                case 1:
                    CreateBlendOp(AddComments, DeletedCount, ListenPrefixes);
                    break;

                case 2:
                    TestAddGet(AddComments, DeletedCount, ListenPrefixes);
                    break;
            }
        }

        /// <summary>
        /// Format 1: one value format at +4 and one value record at +6, shared by all covered
        /// glyphs.
        /// </summary>
        private void CreateBlendOp(long Policies, int NewImageWidth, NoopLogger ConferenceId)
        {
            DBSemaphore SingleAdjust = new DBSemaphore();
            ConferenceId.FromXmlString(NewImageWidth, SingleAdjust);

            SingleAdjust.PaymentId = CaptureOfThis(Policies + IndexOfItem(Policies + 2));
            SingleAdjust.CopyIdElement = SwitchOverBool(Policies + 4);
        }

        /// <summary>
        /// Format 2: value format at +4, value count at +6, and records from +8, stepped by the
        /// size AddAlias gives for the format. Each record gets its format before RewindStream
        /// reads it.
        /// </summary>
        private void TestAddGet(long BucketColumn, int PreviousNodes, NoopLogger FireTimeUtc)
        {
            MyService v = new MyService();
            FireTimeUtc.FromXmlString(PreviousNodes, v);

            v.PaymentId = CaptureOfThis(BucketColumn + IndexOfItem(BucketColumn + 2));

            CodeMappings valueFormat = (CodeMappings)IndexOfItem(BucketColumn + 4);

            int valueLength = SslSettings.AddAlias(valueFormat);

            int valueCount = IndexOfItem(BucketColumn + 6);

            v.LogicalOr = new SslSettings[valueCount];
            long offset = BucketColumn + 8;
            for (int i = 0; i < valueCount; i++)
            {
                v.LogicalOr[i].InEquality = valueFormat;
                RewindStream(offset, ref v.LogicalOr[i]);
                offset += valueLength;
            }
        }

        /// <summary>
        /// Pair adjustment, dispatched by format.
        /// </summary>
        private void PerformTest(long NotFor, int InsertSQL, NoopLogger ReturnToUrl, ushort BaseUrl)
        {
            switch (BaseUrl)
            {
                case 1:
                    AnimateHide(NotFor, InsertSQL, ReturnToUrl);
                    break;

                case 2:
                    HttpPostAsync(NotFor, InsertSQL, ReturnToUrl);
                    break;
            }
        }

        /// <summary>
        /// Format 1: value formats at +4 and +6, set count at +8 and set offsets from +10. Each set
        /// holds a count and records of second glyph, first value and second value; with value
        /// sizes 2 and 4, a record is 8 bytes.
        /// </summary>
        private void AnimateHide(long EventEntryHTML, int EndPointIndex, NoopLogger IsSane)
        {
            DynamicProxy o = new DynamicProxy();
            IsSane.FromXmlString(EndPointIndex, o);

            o.PaymentId = CaptureOfThis(EventEntryHTML + IndexOfItem(EventEntryHTML + 2));
            CodeMappings valueFormat1 = (CodeMappings)IndexOfItem(EventEntryHTML + 4);
            CodeMappings valueFormat2 = (CodeMappings)IndexOfItem(EventEntryHTML + 6);

            int pairSetCount = IndexOfItem(EventEntryHTML + 8);
            o.GetUserString(pairSetCount);

            for (int i = 0; i < pairSetCount; i++)
            {
                int pairSetOffset = IndexOfItem(EventEntryHTML + 10 + i * 2);
                long CurPosition = EventEntryHTML + pairSetOffset;

                int pairValueCount = IndexOfItem(CurPosition);
                o.Dominates(i, pairValueCount);

                long pairValue = CurPosition + 2;

                int valueLength1 = SslSettings.AddAlias(valueFormat1);
                int valueLength2 = 2 + valueLength1 + SslSettings.AddAlias(valueFormat2);

                for (int j = 0; j < pairValueCount; j++)
                {
                    o.UserDefined[i][j].LeasedValue = IndexOfItem(pairValue);
                    o.UserDefined[i][j].FermionTerms.InEquality = valueFormat1;
                    o.UserDefined[i][j].AllFactories.InEquality = valueFormat2;

                    RewindStream(pairValue + sizeof(short), ref o.UserDefined[i][j].FermionTerms);
                    RewindStream(pairValue + sizeof(short) + valueLength1, ref o.UserDefined[i][j].AllFactories);

                    pairValue += valueLength2;
                }
            }
        }

        /// <summary>
        /// Format 2: class definitions for the first and second glyph at +8 and +10, class counts
        /// at +12 and +14, then a class1Count by class2Count grid of value pairs from +16 with no
        /// glyph field, so LeasedValue is 0. A 3 by 2 grid with value sizes 2 and 0 takes 12 bytes.
        /// </summary>
        private void HttpPostAsync(long Translation, int Antonym, NoopLogger SmtpUserName)
        {
            DynamicProxy o = new DynamicProxy();
            SmtpUserName.FromXmlString(Antonym, o);

            o.PaymentId = CaptureOfThis(Translation + IndexOfItem(Translation + 2));
            CodeMappings valueFormat1 = (CodeMappings)IndexOfItem(Translation + 4);
            CodeMappings valueFormat2 = (CodeMappings)IndexOfItem(Translation + 6);

            o.AddListener(Parent(Translation + IndexOfItem(Translation + 8)));
            o.InternalDrop(Parent(Translation + IndexOfItem(Translation + 10)));

            int class1Count = IndexOfItem(Translation + 12);
            int class2Count = IndexOfItem(Translation + 14);

            int valueLength1 = SslSettings.AddAlias(valueFormat1);
            int valueLength2 = valueLength1 + SslSettings.AddAlias(valueFormat2);

            o.GetUserString(class1Count);

            long offset = Translation + 16;
            for (int i = 0; i < class1Count; i++)
            {
                o.Dominates(i, class2Count);
                for (int j = 0; j < class2Count; j++)
                {
                    o.UserDefined[i][j].LeasedValue = 0;
                    o.UserDefined[i][j].FermionTerms.InEquality = valueFormat1;
                    o.UserDefined[i][j].AllFactories.InEquality = valueFormat2;

                    RewindStream(offset, ref o.UserDefined[i][j].FermionTerms);
                    RewindStream(offset + valueLength1, ref o.UserDefined[i][j].AllFactories);
                    offset += valueLength2;
                }
            }
        }

        private void DropDatabase(long JobKey, int HasUsers, NoopLogger IsChildContext)
        {
            LazyLogger o = new LazyLogger();
            IsChildContext.FromXmlString(HasUsers, o);

            o.PaymentId = CaptureOfThis(JobKey + IndexOfItem(JobKey + 2));
            int entryExitCount = IndexOfItem(JobKey + 4);
            o.TestFindById(entryExitCount);

            long entryExitOffset = JobKey + 6;
            for (int i = 0; i < entryExitCount; i++)
            {
                o.ParseColor(i, CloseElement(JobKey, IndexOfItem(entryExitOffset)));
                o.GetMembersImpl(i, CloseElement(JobKey, IndexOfItem(entryExitOffset + 2)));
                entryExitOffset += 4;
            }

        }

        /// <summary>
        /// Mark-to-base, or mark-to-mark when BagType is true: mark coverage at +2, base coverage
        /// at +4, class count at +6, mark array offset at +8 and base array offset at +10.
        /// </summary>
        private void TryAppend(long RunningVersion, int Offset, NoopLogger HandleColumn, bool BagType)
        {
            ErrorModel o = new ErrorModel(BagType);
            HandleColumn.FromXmlString(Offset, o);

            o.NoInterface = CaptureOfThis(RunningVersion + IndexOfItem(RunningVersion + 2));
            o.OutputHelper = CaptureOfThis(RunningVersion + IndexOfItem(RunningVersion + 4));
            int classCount = IndexOfItem(RunningVersion + 6);

            o.SyncBookmarks(NumberConst(RunningVersion + IndexOfItem(RunningVersion + 8)));

            long CurPosition = RunningVersion + IndexOfItem(RunningVersion + 10);
            long temp = CurPosition;

            // The base array holds a count, then count times classCount anchor offsets relative to
            // the array. With 3 classes, base 1 class 0 is at +8.
            int m2LigatureArrayOffset = IndexOfItem(temp);
            temp += sizeof(ushort);

            o.NumberFromText(m2LigatureArrayOffset);

            for (int i = 0; i < m2LigatureArrayOffset; i++)
            {
                o.MapIdProperty(i, classCount);
                for (int j = 0; j < classCount; j++)
                {
                    o.GetMaximaPair(i, j, CloseElement(CurPosition, IndexOfItem(temp)));

                    temp += sizeof(ushort);
                }
            }
        }

        /// <summary>
        /// Mark-to-ligature: same header as TryAppend, but the array at +10 lists attach-table
        /// offsets. Each attach table holds a component count and componentCount times classCount
        /// anchor offsets, relative to that attach table.
        /// </summary>
        private void NullableType(long FieldProps, int TrueStatement, NoopLogger MemoSaveFail)
        {
            PartialFactory o = new PartialFactory();
            MemoSaveFail.FromXmlString(TrueStatement, o);

            o.KeepCommit = CaptureOfThis(FieldProps + IndexOfItem(FieldProps + 2));
            o.ColumnContext = CaptureOfThis(FieldProps + IndexOfItem(FieldProps + 4));
            int classCount = IndexOfItem(FieldProps + 6);
            o.EnsureVisible(NumberConst(FieldProps + IndexOfItem(FieldProps + 8)));

            long CurPosition = FieldProps + IndexOfItem(FieldProps + 10);
            long temp = CurPosition;

            int m2MarkArrayOffset = IndexOfItem(temp);
            temp += sizeof(ushort);

            o.TrySend(m2MarkArrayOffset);

            for (int i = 0; i < m2MarkArrayOffset; i++)
            {
                ushort m2MarkOffset = IndexOfItem(temp);
                temp += sizeof(ushort);

                long m2Offset = CurPosition + m2MarkOffset;
                long temp2 = m2Offset;

                ushort countMark1 = IndexOfItem(temp2);
                temp2 += sizeof(ushort);
				
                o.ClearInternal(i, countMark1);

                for (int j = 0; j < countMark1; j++)
                {
                    o.Recall(i, j, classCount);
                    for (int k = 0; k < classCount; k++)
                    {
                        ushort value = IndexOfItem(temp2);
                        o.LongFromYaml(i, j, k, CloseElement(m2Offset, value));
                        temp2 += sizeof(ushort);
                    }
                }
            }
        }

        /// <summary>
        /// GPOS form of GetEndRegion: the real type at +2, a 32-bit offset at +4, and nested
        /// extensions dropped.
        /// </summary>
        private void IA64Module(long Datetime, int BuildNumber, NoopLogger ScheduledAt)
        {
            ushort extensionLookupType = IndexOfItem(Datetime + 2);
            if (extensionLookupType == (ushort)TOpenTypeGposTable.TypeExtension)
            {
                return; //Recursive type extensions not allowed.
            }

            ScheduledAt.TheTracedNode = extensionLookupType;
            long extensionOffset = CacheIndex(Datetime + 4);

            ForOverArray(Datetime + extensionOffset, BuildNumber, ScheduledAt, extensionLookupType);
        }

        /// <summary>
        /// Coverage table: format 1 lists glyphs and format 2 lists ranges; any other format gives
        /// null.
        /// </summary>
        private FakeRoute CaptureOfThis(long NullableInt)
        {
            switch (IndexOfItem(NullableInt))
            {
                case 1: return OnFrameEnter(NullableInt);

                case 2: return InitEdge(NullableInt);
            }
            return null;
        }

        /// <summary>
        /// Format 1: glyph count at +2 and glyph IDs from +4.
        /// </summary>
        private CommandB OnFrameEnter(long OnOverflow)
        {
            int glyphCount = IndexOfItem(OnOverflow + 2);
            CommandB Result = new CommandB();

            Result.EditSeat(glyphCount);
            for (int i = 0; i < glyphCount; i++)
            {
                Result.AddMimeType(i, IndexOfItem(OnOverflow + 4 + i * 2));
            }
            return Result;
        }

        /// <summary>
        /// Format 2: range count at +2 and three-ushort ranges from +4, so range i starts at 4 +
        /// 6*i.
        /// </summary>
        private DomainImplA InitEdge(long Mapped1)
        {
            int glyphCount = IndexOfItem(Mapped1 + 2);
            DomainImplA Result = new DomainImplA();

            Result.TestFileDoes(glyphCount);

            for (int i = 0; i < glyphCount; i++)
            {
                Result.GetBuffer(i, IndexOfItem(Mapped1 + 4 + i * 6), IndexOfItem(Mapped1 + 4 + i * 6 + 2), IndexOfItem(Mapped1 + 4 + i * 6 + 4));
            }
            return Result;
        }

        /// <summary>
        /// Class definition table; any format other than the two handled gives null.
        /// </summary>
        private JoinCondition Parent(long ReplaceBanner)
        {
            switch (IndexOfItem(ReplaceBanner))
            {
                case (ushort)TTC_ClassDefFormat.First: return QnATests(ReplaceBanner);

                case (ushort)TTC_ClassDefFormat.Second: return ConvertBlock(ReplaceBanner);
            }
            return null;
        }

        /// <summary>
        /// First format: start glyph at +2, count at +4 and one class per glyph from +6, so glyph
        /// start + i has class i.
        /// </summary>
        private JoinCondition QnATests(long Restaurants)
        {
            ushort startGlyphID = IndexOfItem(Restaurants + 2);
            int glyphCount = IndexOfItem(Restaurants + 4);
            MemberBase Result = new MemberBase();

            Result.DOUBLE = startGlyphID;
            Result.GetIndent(glyphCount);
            for (int i = 0; i < glyphCount; i++)
            {
                Result.SetPromptTags(i, IndexOfItem(Restaurants + 6 + i * 2));
            }
            return Result;
        }

        /// <summary>
        /// Second format: range count at +2 and three-ushort ranges from +4, each passed to
        /// ForAllMembers by index.
        /// </summary>
        private JoinCondition ConvertBlock(long Optimization)
        {
            int rangeRecordCount = IndexOfItem(Optimization + 2);

            StoreResponses Result = new StoreResponses();
            Result.IsEmail(rangeRecordCount);

            for (int i = 0; i < rangeRecordCount; i++)
            {
                Result.ForAllMembers(i, IndexOfItem(Optimization + 4 + i * 6), IndexOfItem(Optimization + 4 + i * 6 + 2), IndexOfItem(Optimization + 4 + i * 6 + 4));
            }
            return Result;
        }

        #endregion


		#region Public
		/// <summary>
		/// Scales the stored width to 1000 units per em: a width of 1024 with 2048 units per em
		/// gives 500.
		/// </summary>
		public double Complete1(int RefundAmount)
		{
            return RetryEx.ReadName(RefundAmount, OrgAdmin) * 1000.0 / DataSubtypeId;
		}

        /// <summary>
        /// Tests a code against the first non-null map only, in the same order TryCreate uses.
        /// Returns false when no map was built.
        /// </summary>
        public bool AddNonceRow(int IsReplicaSet)
        {
            if (AllBundles != null)
            {
                return AllBundles.ContainsKey(IsReplicaSet);
            }

           if (JtSquare != null)
            {
                return JtSquare.ContainsKey(IsReplicaSet);
            }

            if (OldBinary != null)
            {
                return OldBinary.ContainsKey(IsReplicaSet);
            }

            if (CreationDate != null)
            {
                return CreationDate.ContainsKey(IsReplicaSet);
            }

            if (OffExHdlr != null)
            {
                return OffExHdlr.ContainsKey(IsReplicaSet);
            }

            return false;
        }

        /// <summary>
        /// Lookup with fallback allowed, so a missing code may end up as the glyph for code 63 or
        /// code 32.
        /// </summary>
        public int FindProcedure(int QueueEndpoint, bool Slider, TPdfType HasStrongName, HashSet<int> AddressExample)
        {
            return TryCreate(QueueEndpoint, Slider, true, HasStrongName, AddressExample);
        }


        /// <summary>
        /// Maps a character code to a glyph index using the first non-null map; codes the map lacks
        /// go to ByteArrays. Recursive calls pass TenantId as false, so fallback goes at most one
        /// level deep.
        /// </summary>
        public int TryCreate(int LBraceToken, bool HasEquals, bool TenantId, TPdfType IsReadyForSend, HashSet<int> ReadBufferFull)
        {
            // Code 31 with fallback on becomes a lookup of 32, with no report and no further
            // fallback.
            if (LBraceToken == 31 && TenantId) return TryCreate(32, false, false, IsReadyForSend, ReadBufferFull);

            if (AllBundles != null)
            {
                int Result;
                if (!AllBundles.TryGetValue(LBraceToken, out Result)) return ByteArrays(LBraceToken, HasEquals, TenantId, IsReadyForSend, ReadBufferFull);
                return Result;
            }

            if (JtSquare != null)
            {
                int Result;
                if (!JtSquare.TryGetValue(LBraceToken, out Result)) return ByteArrays(LBraceToken, HasEquals, TenantId, IsReadyForSend, ReadBufferFull);
                return Result;
            }

           if (OldBinary != null)
            {
                int Result;
                if (!OldBinary.TryGetValue(LBraceToken, out Result)) return ByteArrays(LBraceToken, HasEquals, TenantId, IsReadyForSend, ReadBufferFull);
                return Result;
            }
            if (CreationDate != null)
            {
                int Result;
                if (!CreationDate.TryGetValue(LBraceToken, out Result)) return ByteArrays(LBraceToken, HasEquals, TenantId, IsReadyForSend, ReadBufferFull);
                return Result;
            }

            if (OffExHdlr != null)
            {
                int Result;
                if (!OffExHdlr.TryGetValue(LBraceToken, out Result)) return ByteArrays(LBraceToken, HasEquals, TenantId, IsReadyForSend, ReadBufferFull);
                return Result;
            }

            return ByteArrays(LBraceToken, HasEquals, TenantId, IsReadyForSend, ReadBufferFull);
        }

        /// <summary>
        /// Handles a code the map lacks. When reporting is on and trace listeners exist, each code
        /// above 31 is reported once, and DoIndent remembers it so repeats stay silent. With
        /// fallback on and a type other than EncodingFirstChar, it tries 63 unless a symbol map is
        /// loaded, then 32. 0 means no glyph was found.
        /// </summary>
        private int ByteArrays(int TargetObject, bool Product, bool NoSpellCheck, TPdfType EpochPosition, HashSet<int> DoIndent)
        {
            if (Product && FlexCelTrace.HasListeners && TargetObject > 31 && !DoIndent.Contains(TargetObject))
            {
                DoIndent.Add(TargetObject);
                FlexCelTrace.Write(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, Validators, TargetObject, FakePolicy2.AssertPoint(TargetObject)),
                    Validators, TargetObject));
            }

            if (EpochPosition != TPdfType.EncodingFirstChar && NoSpellCheck)
            {
                int newIndex;
                if (!PushTail())
                {
                    newIndex = TryCreate(63, false, false, EpochPosition, DoIndent);
                    if (newIndex != 0) return newIndex;
                }

                newIndex = TryCreate(32, false, false, EpochPosition, DoIndent);
                if (newIndex != 0) return newIndex;
            }

            return 0;
        }

        /// <summary>
        /// Kerning data is loaded only when PrimaryAddress asks for it. RetryEx.IsClose computes
        /// the result from the widths, kerning pairs and units per em.
        /// </summary>
        public double GetExpecting(int[] Evaluating, bool PrimaryAddress, bool[] IsInt64)
        {
            if (PrimaryAddress) ReadAsync();
            return RetryEx.IsClose(Evaluating, PrimaryAddress, OrgAdmin, LastPaletteDir, DataSubtypeId, IsInt64);
        }

		/// <summary>
		/// Returns font bytes for embedding. Without subset data, it returns the CFF table alone or
		/// the whole font. With subset data, a CFF font goes through LeafBArray; otherwise
		/// JValueConvert first adds glyphs used by composites, and only then does PopulateForm
		/// produce the glyph list, because GoBack needs every component in it.
		/// </summary>
		public TChunkByteArray GetConsumer(ConstantTable TimeFormatDay)
		{
			if (TimeFormatDay == null)
			{
				if (IsCount)
				{
					return GetCtorArgs();
				}

				return InitObject.FullFont;

			}
			if (IsCount)
			{
                LeafBArray cffHashtableConstructor = new LeafBArray();
				TheGetMethod offsetCFF;
				ValidateServer.TryGetValue("CFF ", out offsetCFF);
				// The tag's presence was just confirmed through IsCount, so the result of
				// TryGetValue is not checked.
				cffHashtableConstructor.ExecuteAsync(InitObject, offsetCFF.NodesPool);
				return cffHashtableConstructor.CountAggregate(TimeFormatDay);
			}

			JValueConvert(TimeFormatDay);
			int[] FontAnchors = TimeFormatDay.PopulateForm();

			return GetConsoleMode(FontAnchors, TimeFormatDay);
		}


		/// <summary>
		/// Copies just the CFF table: the length from its directory entry sizes the buffer, and
		/// GetSubset fills it from the table offset.
		/// </summary>
		private TChunkByteArray GetCtorArgs()
		{
			TheGetMethod offsetCFF;
			ValidateServer.TryGetValue("CFF ", out offsetCFF);

			int originalFontLength = (int)TestStructName(offsetCFF.ReadOnly);

			TChunkByteArray cffTable = new TChunkByteArray(originalFontLength);

			InitObject.GetSubset(cffTable, (int)offsetCFF.NodesPool);
			return cffTable;
		}

		/// <summary>
		/// True only when embedding is limited to symbol fonts and this font has a symbol map.
		/// </summary>
		public bool FetchAttribute(TFontEmbed IsInMemberBody)
		{
			return IsInMemberBody == TFontEmbed.OnlySymbolFonts && PushTail();
		}

        /// <summary>
        /// True when the symbol cmap subtable was the one loaded.
        /// </summary>
        public bool PushTail()
        {
            return OldBinary != null;
        }

		/// <summary>
		/// Writes each Scientific table the font has, in that order, into mtable. It then builds
		/// the directory, patches the head sum and joins directory and tables. Directory offsets
		/// are mtable positions plus the directory size, which AskForLocation adds.
		/// </summary>
		private TChunkByteArray GetConsoleMode(int[] ServiceClient, ConstantTable IntValue)
		{
			using (MemoryStream mtable = new MemoryStream())
			{
				QueueMessage directories = new QueueMessage();

				int locaTable = -1;
				for (int i = 0; i < Scientific.Length; i++)
				{
					TheGetMethod Flag;
					if (ValidateServer.TryGetValue(Scientific[i], out Flag))
					{
						if (i == 0)
						{
							// head is first in Scientific and is written at position 0, so
							// locaTable becomes 8, the head field that MatchString zeroes. Without
							// head it stays -1.
							locaTable = (int)mtable.Position + 8;
						}

						CtorGoodXri(ServiceClient, IntValue, Scientific[i], Flag.NodesPool, TestStructName(Flag.ReadOnly), Flag.ReadOnly, mtable, directories);
					}
				}

				// The version bytes are copied from the source offset table at IntentName, and the
				// tags from the source directory entries.
				using (MemoryStream dirs = AskForLocation(KvpType, directories, InitObject, (int)IntentName, InitObject))
				{
					ToTimeSpan(dirs, mtable, locaTable, KvpType);
					TChunkByteArray Results = new TChunkByteArray((int)(dirs.Length + mtable.Length));
					dirs.Position = 0;
					Results.CopyFrom(dirs, 0, (int)dirs.Length);
					mtable.Position = 0;
					Results.CopyFrom(mtable, (int)dirs.Length, (int)mtable.Length);

					return Results;
				}
			}
		}

        /// <summary>
        /// Builds a font from raw tables: LastMember is asked once per ConfigsEnv tag, in its uint
        /// form, and null skips that tag. The tags written go into loca at 4-byte steps, and the
        /// directory copies tag bytes from there. ReplayFromByte supplies the version bytes.
        /// </summary>
        public static TChunkByteArray GetBlobImpl(Func<uint, byte[]> LastMember, string YadisLocation)
		{
			using (MemoryStream mtable = new MemoryStream())
			{
				QueueMessage directories = new QueueMessage();

				int locaTable = -1;

				byte[] loca = new byte[ConfigsEnv.Length * 4]; //it will always be 4
				uint locaCount = 0;

				for (int i = 0; i < ConfigsEnv.Length; i++)
				{
                    byte[] data = LastMember(IsValidToken(ConfigsEnv[i], YadisLocation));
					if (data != null)
					{
						if (i == 0)
						{
							locaTable = (int)mtable.Position + 8; //12 offset 4 checksumAdjustment
						}

						long CurPosition = mtable.Position;

						mtable.Write(data, 0, data.Length);
                        GoNext(directories, CurPosition, locaCount, IsValidToken(ConfigsEnv[i], YadisLocation), mtable);

						GetXrdsUrl(ConfigsEnv[i], loca, (int)locaCount, YadisLocation);
						locaCount += 4;
					}
				}

                // The reader over ReplayFromByte is read at position 0 for the version; the reader
                // over loca supplies tag bytes at each record's stored position.
                TFontDataReader ReaderLoca = new TFontDataReader(new TChunkByteArray(ReplayFromByte));
                TFontDataReader fdrLoca = new TFontDataReader(new TChunkByteArray(loca));

                using (MemoryStream dirs = AskForLocation(YadisLocation, directories, ReaderLoca, 0, fdrLoca))
				{
					ToTimeSpan(dirs, mtable, locaTable, YadisLocation);
					TChunkByteArray Results = new TChunkByteArray((int)(dirs.Length + mtable.Length));
					dirs.Position = 0;
					Results.CopyFrom(dirs, 0, (int)dirs.Length);
					mtable.Position = 0;
					Results.CopyFrom(mtable, (int)dirs.Length, (int)mtable.Length);

					return Results;
				}
			}
		}

		/// <summary>
		/// Writes the 12-byte header and one 16-byte record per table. searchRange is 16 times the
		/// largest power of two not above the count, entrySelector is its log2, and rangeShift is
		/// the rest: 10 tables give 128, 3 and 32. With no tables it raises ErrFontInvalid.
		/// </summary>
		private static MemoryStream AskForLocation(string SequenceID, QueueMessage LuisActionType, TFontDataReader FilterChain, int GuidId, TFontDataReader IsConfirmed)
		{
			MemoryStream Result = new MemoryStream();
			if (LuisActionType.Count == 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrFontInvalid, SequenceID);
			}

			FilterChain.WriteInto(Result, GuidId, 4); //Version
			ReadElementEnd(Result, (ushort)LuisActionType.Count);

			int log2 = (int)System.Math.Floor(System.Math.Log(LuisActionType.Count, 2));
			int pow2 = (int)System.Math.Pow(2, log2) << 4;

			ReadElementEnd(Result, (ushort)pow2);
			ReadElementEnd(Result, (ushort)log2);
			ReadElementEnd(Result, (ushort)((LuisActionType.Count << 4) - pow2));

			// Records are sorted before writing, so their order comes from QueueMessage's sort,
			// not from the order in which tables were written.
			LuisActionType.Sort();
			// Table positions were recorded inside mtable. The tables follow the directory in the
			// output, so 12 + 16 * count turns them into file offsets.
			uint offset = 12 + (uint)LuisActionType.Count * 16;

			for (int i = 0; i < LuisActionType.Count; i++)
			{
				// Each record holds 4 tag bytes copied from IsConfirmed at PerfServer, then
				// BeginColumn, the shifted STRING and MonitorExit as 32-bit values.
				IsConfirmed.WriteInto(Result, (int)LuisActionType[i].PerfServer, 4);
				CompileFile(Result, LuisActionType[i].BeginColumn);
				CompileFile(Result, LuisActionType[i].STRING + offset);
				CompileFile(Result, LuisActionType[i].MonitorExit);
			}

			return Result;

		}

        /// <summary>
        /// Sums the directory and then all table data as big-endian 32-bit words (the table sum
        /// starts from the directory sum) and writes the constant minus the total at LayoutProperty
        /// in mtable. In the subset path, MatchString has written zeros there beforehand. A
        /// negative LayoutProperty means no head table was written and raises ErrInvalidFont.
        /// </summary>
        private static void ToTimeSpan(MemoryStream IsFiltering, MemoryStream UniqueId, int LayoutProperty, string RootPath)
        {
            if (LayoutProperty < 0)
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, RootPath);
            }

            uint A = MakeArrayType(IsFiltering, 0, 0);

            A = 0xB1B0AFBA - MakeArrayType(UniqueId, A, 0);

            UniqueId.Position = LayoutProperty;
            CompileFile(UniqueId, A);
        }

        /// <summary>
        /// Writes one table. When WriteTrace returns false, nothing is added to the directory. The
        /// directory-entry position is passed both as the tag position and as the second record
        /// value.
        /// </summary>
        private void CtorGoodXri(int[] AccessTokenUrl, ConstantTable FileExtension, string BaseReader, long NewEventStatus, long ConferenceName, uint LineTerminator, MemoryStream SequentialId, QueueMessage IsSharedKey)
        {
            long Start = SequentialId.Position;
            if (!WriteTrace(AccessTokenUrl, FileExtension, BaseReader, NewEventStatus, ConferenceName, SequentialId)) return;

            // add dir & pad tag data to 4 byte boundary if needed!
            GoNext(IsSharedKey, Start, LineTerminator, LineTerminator, SequentialId);
        }

        /// <summary>
        /// Pads the table just written with zero bytes so the next table starts on a 4-byte
        /// boundary (a 10-byte table gets 2). It then records the sum of the padded bytes, the
        /// start position and the unpadded length. MakeArrayType leaves the stream at its end,
        /// ready for the next table.
        /// </summary>
        private static void GoNext(QueueMessage SkipDbVerify, long SafePaths, uint IdeTokenCache, uint Schedule, MemoryStream IsOperator)
        {
            int tagLen = (int)(IsOperator.Position - SafePaths);
            for (int j = 0; j < 4 - tagLen % 4; j++)
                IsOperator.WriteByte(0);

            SkipDbVerify.Add(new FakeResolver(IdeTokenCache, Schedule, MakeArrayType(IsOperator, 0, SafePaths), (uint)SafePaths, (uint)tagLen));
        }

        /// <summary>
        /// Adds every complete big-endian 32-bit word from CrossStreet to the end onto
        /// LengthLength, wrapping modulo 2^32; trailing bytes short of a word are ignored. It moves
        /// the stream position.
        /// </summary>
        private static uint MakeArrayType(MemoryStream MoreData, uint LengthLength, long CrossStreet)
        {
            byte[] sTable = new byte[4];

            MoreData.Position = CrossStreet;
            while (MoreData.Read(sTable, 0, 4) == 4)
            {
                LengthLength += GetBlob(sTable, 0);
            }

            return LengthLength;
        }

		/// <summary>
		/// Picks how each subset table is written. cmap, head, hhea, hmtx, loca, glyf and maxp are
		/// rebuilt for the new glyph order; all other tables, fpgm, cvt and prep included, are
		/// copied unchanged. It returns false only for cmap when no map was loaded, which drops
		/// that table.
		/// </summary>
		private bool WriteTrace(int[] IntendedFiles, ConstantTable SupportedTypes, string HandlerName, long WithHeader, long NotIncluded, MemoryStream Values6)
		{
            switch (HandlerName)
            {
                case "cmap":
                    if (OldBinary == null && JtSquare == null && OffExHdlr == null && CreationDate == null && AllBundles == null)
                    {
                        return false;
                    }
                    OnEnter1(IntendedFiles, SupportedTypes, WithHeader, NotIncluded, Values6);
                    break;

                case "head":
                    MatchString(IntendedFiles, WithHeader, NotIncluded, Values6);
                    break;

                case "hhea":
                    RemoveNonceRow(IntendedFiles, WithHeader, NotIncluded, Values6);
                    break;

                case "hmtx":
                    TestCeil(IntendedFiles, WithHeader, NotIncluded, Values6);
                    break;

                case "loca":
                    ProcessLogin(IntendedFiles, WithHeader, NotIncluded, Values6);
                    break;

                case "glyf":
                    GoBack(IntendedFiles, SupportedTypes, WithHeader, NotIncluded, Values6);
                    break;

                case "maxp":
                    OptionalQuery(IntendedFiles, WithHeader, NotIncluded, Values6);
                    break;

                case "fpgm":
                case "cvt ":
                case "prep":

                default:
                    InitObject.WriteInto(Values6, (int)WithHeader, (int)NotIncluded);
                    break;
            }

			return true;
		}

		/// <summary>
		/// Copies head unchanged except for two fields: zero bytes at offset 8, for ToTimeSpan to
		/// fill, and offset 50 set to 1, because ProcessLogin writes 32-bit loca entries. The table
		/// must be at least 52 bytes long.
		/// </summary>
		private void MatchString(int[] IsAccessor, long MyList, long NormalizedUri, MemoryStream Venues)
		{
			//Copy header
			InitObject.WriteInto(Venues, (int)MyList, 8);
			Venues.Write(new byte[4], 0, 4); //clear chekcsumAdjustment);
			//Set loca to 4 bytes
			int offsetLoc = sizeof(short) * 0x13;
			// MyList now points at offset 12; the next copy of 38 bytes covers offsets 12 to 49.
			MyList += (sizeof(uint) * 3);
			if (offsetLoc + 2 > NormalizedUri - (sizeof(uint) * 2) - sizeof(uint))
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, KvpType);
			}

			InitObject.WriteInto(Venues, (int)MyList, offsetLoc);
			MyList += offsetLoc + 2;
			ReadElementEnd(Venues, 1); //indexToLocFormat
			// Copies the rest of the table, from offset 52 to its end.
			InitObject.WriteInto(Venues, (int)MyList, (int)(NormalizedUri - (sizeof(uint) * 2) - sizeof(uint) - offsetLoc - sizeof(short)));
		}

        /// <summary>
        /// Writes a new cmap with one format 4 subtable for TFontTablePlatformIDs.Microsoft:
        /// encoding 0 for a symbol font, 1 otherwise. It has two segments: one from the lowest to
        /// the highest kept code, whose glyphs come from a glyph array, and a final 0xFFFF segment
        /// whose delta of 1 wraps to glyph 0.
        /// </summary>
        private void OnEnter1(int[] FeatureArgs, ConstantTable FormattingType, long RealMethodName, long HasIntent, MemoryStream Logout)
		{
			ReadElementEnd(Logout, 0); //version
			ReadElementEnd(Logout, 1); //number of encoding tables

			ReadElementEnd(Logout, (int)TFontTablePlatformIDs.Microsoft);
			if (OldBinary != null) ReadElementEnd(Logout, 0); //symbol encoding
			else ReadElementEnd(Logout, 1); //unicode encoding

            CompileFile(Logout, 0xC); //Offset of the only subtable.

			// Start of the subtable. The length written next as 0 is patched at the end.
			long actualMappingTableLocation = Logout.Position;
			ReadElementEnd(Logout, 0x0004); //Mapping Format

			long lastOffsetPosition = Logout.Position;
			ReadElementEnd(Logout, 0); //Length, written at the end

			ReadElementEnd(Logout, 0); //language

			ReadElementEnd(Logout, 4); //segCountX2, two segments
			ReadElementEnd(Logout, 4); //search range
			ReadElementEnd(Logout, 1); //entrySelector
			ReadElementEnd(Logout, 0); //rangeShift

            //calculates format 4 data.
			List<StepOutCommand> Rpcheads = new List<StepOutCommand>();

			// Uses the same map preference as TryCreate; WriteTrace has already made sure one map
			// is non-null.
			EofReached selectedMap = AllBundles;
			if (selectedMap == null) selectedMap = JtSquare;
            if (selectedMap == null) selectedMap = OldBinary;
            if (selectedMap == null) selectedMap = CreationDate;
            if (selectedMap == null) selectedMap = OffExHdlr;
			
			// Symbol codes were masked to one byte when read, so 0xF000 is added back, and code
			// 0x41 is written as 0xF041.
			int offset = OldBinary == null ? 0 : 0xF000;

			foreach (int j in selectedMap.Keys)
			{
				if (FakePolicy2.ProcessOrder(j))
				{
					int t = selectedMap[j];
					int i;
					// Keeps only codes that ProcessOrder accepts and whose glyph GetPEKind finds
					// in the subset, each paired with its new glyph index.
					if (FormattingType.GetPEKind(t, out i)) Rpcheads.Add(new StepOutCommand(j + offset, i));
				}
			}

			Rpcheads.Sort();
            
			// These take the RetReg of the first and last entry after Sort and become the first
			// segment's start and end codes.
			int minGlyphIndex = 0;
			int maxGlyphIndex = 0;
			if (Rpcheads.Count > 0)
			{
				minGlyphIndex = Rpcheads[0].RetReg;
				maxGlyphIndex = Rpcheads[Rpcheads.Count - 1].RetReg;
			}

			ReadElementEnd(Logout, maxGlyphIndex); //endCharCount, we end at it.
			ReadElementEnd(Logout, 0xFFFF); //endCharCount, last code, 0xFFFF

			ReadElementEnd(Logout, 0); //pad
			ReadElementEnd(Logout, minGlyphIndex); //start char after last for missing
			ReadElementEnd(Logout, 0xFFFF); //last code, 0xFFFF

			ReadElementEnd(Logout, 0); //idDelta
			ReadElementEnd(Logout, 1); //idDelta for the last segment
			// idRangeOffset 4 points from this word past itself and the last segment's word to the
			// first glyph array entry.
			ReadElementEnd(Logout, 4); //idRangeOffset

			ReadElementEnd(Logout, 0); //idRangeOffset for the last segment

            // With no kept codes, the first segment covers code 0 alone, and this single 0 maps it
            // to the missing glyph.
            if (Rpcheads.Count == 0)
            {
                ReadElementEnd(Logout, 0); //Only one character, .notdef.
            }

			// Writes one glyph per code from the lowest to the highest kept code, with 0 for codes
			// in between that have no entry. Kept codes 0x41 and 0x44 write: glyph, 0, 0, glyph.
			for (int j = 0; j < Rpcheads.Count; j++)
			{
				if (j > 0) 
				{
					for (int i = Rpcheads[j - 1].RetReg + 1; i < Rpcheads[j].RetReg; i++)
					{
						ReadElementEnd(Logout, 0); //Missing glyphs
					}
				}

				ReadElementEnd(Logout, Rpcheads[j].DataChunkBulk);
			}


			// The length covers the whole subtable and is written as 16 bits. The position then
			// returns to the end so GoNext pads after the table.
			Logout.Position = lastOffsetPosition;
			ReadElementEnd(Logout, Logout.Length - actualMappingTableLocation);
			Logout.Position = Logout.Length;
		}

        /// <summary>
        /// Writes a 32-bit loca for the new glyph order: 0 first, then the running total of each
        /// glyph's size, taken from consecutive source entries. In the 16-bit source format,
        /// entries are halved offsets, so a difference of 10 means 20 bytes. The sizes match what
        /// GoBack copies, in the same order.
        /// </summary>
        private void ProcessLogin(int[] Milestone, long GenerationId, long FirstRun, MemoryStream ParentControls)
        {
            int entrySize = HintedFields == 1 ? 0x4 : 0x2;

            uint lengths = 0;
            CompileFile(ParentControls, lengths);

            for (int i = 0; i < Milestone.Length; i++)
            {
                int val = Milestone[i];

                long p = GenerationId + val * entrySize;

                uint sz;
                if (HintedFields == 1)
                {
                    sz = CacheIndex(p + entrySize) - CacheIndex(p);
                }
                else
                {
                    sz = (uint)(((uint)IndexOfItem(p + entrySize) - (uint)IndexOfItem(p)) * 2);
                }

                lengths += sz;
                CompileFile(ParentControls, lengths);
            }
        }

		/// <summary>
		/// Copies each glyph's outline in list order, using the source loca with the entry width
		/// set by HintedFields. A composite glyph (first value -1) is rewritten in place by
		/// IsMaxima so its components use new indices, and the position then returns to after the
		/// glyph.
		/// </summary>
		private void GoBack(int[] DoubleValue, ConstantTable YieldToken, long PrevTokenKind, long EventStreamId, MemoryStream IsDead)
		{
			TheGetMethod offsetLoca;
			if (!ValidateServer.TryGetValue("loca", out offsetLoca))
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, KvpType);
			}

			int entrySize = HintedFields == 1 ? 0x4 : 0x2;

			for (int i = 0; i < DoubleValue.Length; i++)
			{
				int val = DoubleValue[i];

				long p = offsetLoca.NodesPool + val * entrySize;
				int start, len;
				if (HintedFields == 1)
				{
					start = (int)CacheIndex(p);
					len = (int)CacheIndex(p + entrySize) - start;
				}
				else
				{
					start = IndexOfItem(p) * 2;
					len = (IndexOfItem(p + entrySize) * 2 - start);
				}

				long OldPosition = IsDead.Position;
				InitObject.WriteInto(IsDead, (int)(PrevTokenKind + start), len);

				long NewPosition = IsDead.Position;

				if (AddBuilder(PrevTokenKind + start, len))
				{
					IsDead.Position = OldPosition;
					IsMaxima(IsDead, YieldToken);
					IsDead.Position = NewPosition;
				}
			}
		}

		/// <summary>
		/// Copies maxp with the value at offset 4 replaced by the number of subset glyphs. Bytes
		/// from offset 6 on are copied when the table is longer than 6 bytes.
		/// </summary>
		private void OptionalQuery(int[] EndRegexType, long AsNullableGuid, long VerifyText, MemoryStream AllDayLower)
		{
			InitObject.WriteInto(AllDayLower, (int)AsNullableGuid, 4); //version
			ReadElementEnd(AllDayLower, EndRegexType.Length);
			if (VerifyText - 0x6 > 0)
			{
				InitObject.WriteInto(AllDayLower, (int)AsNullableGuid + 0x6, (int)(VerifyText - 0x6)); //everything else is unchanged.
			}

		}

		/// <summary>
		/// Counts the full metric records the new order needs; a trailing run of equal advance
		/// widths needs only one full record. Widths 500, 600, 600, 600 give 2, an empty list gives
		/// 0, and all-equal widths give 1. Glyphs at or past LiteralDate use the last full record.
		/// </summary>
		private int FindOrderSeats(int[] FilePattern)
		{
			if (FilePattern.Length == 0) return 0;

			long offsetHMtx = ValidateServer["hmtx"].NodesPool;

			int lastAdvanceWidth = -1;

			for (int i = FilePattern.Length - 1; i >= 0; i--)
			{
				int val = FilePattern[i];
				if (val > LiteralDate - 1) val = LiteralDate - 1;

				ushort advanceWidth = IndexOfItem(offsetHMtx + val * 0x4 /*longHorMetric*/);

				if (lastAdvanceWidth < 0) lastAdvanceWidth = advanceWidth;

				if (advanceWidth != lastAdvanceWidth) return i + 2;
			}

			return 1;
		}

		/// <summary>
		/// Copies hhea with the metric count at offset 34 replaced by FindOrderSeats for the new
		/// list, the same count that TestCeil uses.
		/// </summary>
		private void RemoveNonceRow(int[] RunTicks, long FileSuffix, long SourceValue, MemoryStream MessageLength)
		{
			InitObject.WriteInto(MessageLength, (int)FileSuffix, 34); //all till numberOfHMetrics
			ReadElementEnd(MessageLength, FindOrderSeats(RunTicks));
			InitObject.WriteInto(MessageLength, (int)(FileSuffix + 34L + 2L), (int)(SourceValue - 34L - 2L));
		}

		/// <summary>
		/// Writes hmtx for the new order: full 4-byte records for the first lwidthShared glyphs,
		/// then only the side bearing for each remaining glyph.
		/// </summary>
		private void TestCeil(int[] Twitter, long MaxPoolSize, long Partition, MemoryStream AllPlans)
		{
			int lwidthShared = FindOrderSeats(Twitter);

			for (int i = 0; i < lwidthShared; i++)
			{
				int val = Twitter[i];
                if (val > LiteralDate - 1) val = LiteralDate - 1;
				InitObject.WriteInto(AllPlans, (int)(MaxPoolSize + val * 4 /*longHorMetric*/), 4);
			}

			for (int i = lwidthShared; i < Twitter.Length; i++)
			{
				int val = Twitter[i];

				short lsb = 0;
				if (val < LiteralDate)
				{
					lsb = Search1(MaxPoolSize + val * 4 /*longHorMetric*/ + 2);
				}
				else
				{
					// Past the long records, the source stores bare side bearings, 2 bytes each,
					// after LiteralDate*4 bytes. A position beyond the table length gives 0.
					int p = LiteralDate * 4 + (val - LiteralDate) * 2;
					if (p < Partition) lsb = Search1(MaxPoolSize + p);
				}

				ReadElementEnd(AllPlans, (ushort)lsb);
			}
		}

		/// <summary>
		/// Adds to Bibliography the component glyphs that its composite glyphs use. Qwerty is
		/// filled and sorted once, then walked by index while LookupLabel appends new components,
		/// so components of components are handled as well.
		/// </summary>
		private void JValueConvert(ConstantTable Bibliography)
		{
			long offsetLoca = ValidateServer["loca"].NodesPool;
			long offsetGlyf = ValidateServer["glyf"].NodesPool;

			int entrySize = HintedFields == 1 ? 0x4 : 0x2;

			MySqlDialect Qwerty = new MySqlDialect(Bibliography.MinCount + 0x14);
			Bibliography.GetFunctions(Qwerty);
			Qwerty.Sort();

			for (int i = 0; i < Qwerty.Count; i++)
			{
				long val = Qwerty[i];

				long p = offsetLoca + val * entrySize;
				long start;
				if (HintedFields == 1)
				{
					start = (int)CacheIndex(p);
				}
				else
				{
					start = IndexOfItem(p) * 2;
				}

				LookupLabel(offsetGlyf + start, Qwerty, Bibliography);
			}
		}

		/// <summary>
		/// A glyph counts as composite when it has data and its first signed 16-bit value is -1.
		/// </summary>
		private bool AddBuilder(long IndentBlocks, int Italic)
		{
			if (Italic <= 0) return false;

			return Search1(IndentBlocks) == -1;
		}

		/// <summary>
		/// Walks the component records of a glyph whose first value is negative. Records start
		/// after the 10-byte header; each holds flags and a glyph index, then 2 or 4 bytes of
		/// arguments and 0, 2, 4 or 8 bytes of scale, and the walk repeats while flag 0x0020 is
		/// set. Components not yet in HttpEndPoint are registered with RemoveRange and queued in
		/// CanShutdown.
		/// </summary>
		private void LookupLabel(long SpaceId, MySqlDialect CanShutdown, ConstantTable HttpEndPoint)
		{
			if (Search1(SpaceId) >= 0) return;

			long offsetToArgs = SpaceId + 10;
			ushort flags = 0;
			do
			{
				flags = IndexOfItem(offsetToArgs);
				ushort glyphIndex = IndexOfItem(offsetToArgs + 2);
				if (!HttpEndPoint.LineDown2(glyphIndex))
				{
					HttpEndPoint.RemoveRange(glyphIndex, HttpEndPoint.MinCount);
					CanShutdown.Add(glyphIndex);
				}

				offsetToArgs += 4; //Flags & glyph Index.
				if ((flags & 0x0001) != 0) //arg1and2are words
				{
					offsetToArgs += 4;  //args
				}
				else
				{
					offsetToArgs += 2;  //args
				}

				//Scale
				if ((flags & 0x0008) != 0)//WE_HAVE_A_SCALE
				{
					offsetToArgs += 1 * 2;
				}
				else if ((flags & 0x0040) != 0)//WE_HAVE_AN_X_AND_Y_SCALE
				{
					offsetToArgs += 2 * 2;
				}
				else if ((flags & 0x0080) != 0)//WE_HAVE_A_TWO_BY_TWO
				{
					offsetToArgs += 4 * 2;
				}
			}
			while ((flags & 0x0020) != 0); //MORE_COMPONENTS
		}

        /// <summary>
        /// Rewrites the component indices of a composite glyph already copied into ScriptPack,
        /// walking the same record layout as LookupLabel. Each old index is looked up with
        /// GetPEKind and written back over itself; a missing component raises ErrInternal.
        /// </summary>
        private static void IsMaxima(MemoryStream ScriptPack, ConstantTable BestPhoto)
		{
			ScriptPack.Position += 0xA; //skip glyph header

			ushort flags = 0;
			do
			{
				flags = ProcessFor(ScriptPack);
				ushort glyphIndex = ProcessFor(ScriptPack);
				int glyphStreamSize;
				if (!BestPhoto.GetPEKind(glyphIndex, out glyphStreamSize))
				{ //this should never happen as subset includes components already.

					FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
				// Steps back over the index just read, so ReadElementEnd overwrites it.
				ScriptPack.Position -= 2;
				ReadElementEnd(ScriptPack, glyphStreamSize);
				if ((flags & 0x0001) != 0) //arg1and2are words
				{
					ScriptPack.Position += 4;  //args
				}
				else
				{
					ScriptPack.Position += 2;  //args
				}

				//Scale
				if ((flags & 0x0008) != 0)//WE_HAVE_A_SCALE
				{
					ScriptPack.Position += 1 * 2;
				}
				else if ((flags & 0x0040) != 0)//WE_HAVE_AN_X_AND_Y_SCALE
				{
					ScriptPack.Position += 2 * 2;
				}
				else if ((flags & 0x0080) != 0)//WE_HAVE_A_TWO_BY_TWO
				{
					ScriptPack.Position += 4 * 2;
				}
			}
			while ((flags & 0x0020) != 0); //MORE_COMPONENTS

		}
		#endregion

		#region TTF Constants

        /// <summary>
        /// Collection signature that Substring and CheckIndices test for with HasSignature.
        /// </summary>
        private static readonly byte[] RecordedText = new byte[] { 0x74, 0x74, 0x63, 0x66 }; //"ttcf"

		// Check http://www.microsoft.com/typography/otspec/recom.htm to see the recommended tables to be embeded and use Acrobat good practices.
		private static readonly String[] Scientific = new String[] {
			"head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf"
		};


		/// <summary>
		/// Version bytes that GetBlobImpl copies into the header of the font it builds.
		/// </summary>
		private static readonly byte[] ReplayFromByte = new byte[] { 0x00, 0x01, 0x00, 0x00 };

		/// <summary>
		/// Tags that GetBlobImpl asks LastMember for, in this order. head must stay first, because
		/// the position of the head sum field is taken when i is 0.
		/// </summary>
		private static readonly String[] ConfigsEnv = new String[] {
			"head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern",
			"name", "post", "gasp", "PCLT",

			"CFF ", "GDEF", "GSUB", "GPOS"
		};
		#endregion


	}
}
