/*
 * Parses a TrueType or OpenType font, or one face of a TrueType collection, from the byte buffer
 * held by a FakeScheduler, and later writes a subset font from it. Construction walks the face's
 * table directory into PropertyToOldNew, then reads name, head, hhea, cmap, post, OS/2, hmtx,
 * optional kern and the GSUB and GPOS tables into fields that the public properties and glyph
 * lookups expose. GetAllLayouts and InSearch3 map character codes to glyph ids through the parsed
 * cmap subtables. BuildNew returns whole font data, or, given a Promise of used glyphs, adds
 * composite components to the glyph set and rebuilds head, hhea, maxp, hmtx, cmap, loca and glyf
 * behind a fresh directory and checksum. The static EmitFieldSize lists the faces of a file, and
 * Compute assembles a font from table bytes supplied by a callback, with every multi-byte value
 * handled big-endian.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    /// <summary>
    /// One instance holds the parsed state of a single face. The parse steps fill the fields in
    /// place, so the order in which SerializeCore and BuildKnownNonNameTables call them matters.
    /// </summary>
    internal class TrieNode
    {
        #region Subsetting
		//Take a look at the TT reference manual for all the details.
		//All tables are merged and given a checksum.

		private readonly FakeScheduler TrueType; //This is a copy of the original font
		/// <summary>
		/// Compared against the start of the buffer to tell a collection from a single font.
		/// </summary>
		private readonly static byte[] LabelToCfNode = {(byte)'t', (byte)'t', (byte)'c', (byte)'f'}; //ttcf

	    /// <summary>
	    /// Byte position of the chosen face's offset table. It stays 0 for a plain font and is set
	    /// from the collection header for each face; directory records start 12 bytes after it.
	    /// </summary>
	    private uint Designer; //position in the TT Font table of the selected TTC font

        /// <summary>
        /// Table directory of the current face, keyed by four-character tag. Each EventTable keeps
        /// the directory record position (MdAbstract) and the table data offset (MatchRegex); the
        /// map is rebuilt whenever a face is selected.
        /// </summary>
        private WhereClause PropertyToOldNew;
        private string PrepareTimeout;
        private string DocumentEnd;
        private string[] FontNames;
        private string Postpend;
        private string ProtocolOn;
        private string OwnerUri;
        private string ElementID;
        private string SupportedLanguages;
        /// <summary>
        /// Font bounding box taken from the head table.
        /// </summary>
        private PropertyMethod Behaviors;
        /// <summary>
        /// Units per em from head; the divisor that turns font units into thousandths of an em.
        /// </summary>
        private int LastCleaning;
        /// <summary>
        /// indexToLocFormat from head. A value of 1 means loca holds 32-bit offsets; any other
        /// value means 16-bit offsets stored halved.
        /// </summary>
        private int AllocSize;
        /// <summary>
        /// Italic angle from post, converted from 16.16 fixed point.
        /// </summary>
        private double ToDate;
        private int Notice;
        private int LineBottom;
        private int ContextKey;
        private int Conflict;
        private int SourceFile;
        private int SWITCH;
        private int IsReference;
        private int Background;
        private int FIsAggregate;
        /// <summary>
        /// Number of long horizontal metrics from hhea. It sizes FailOnLoad and bounds every hmtx
        /// lookup during subsetting.
        /// </summary>
        private int FormPost;
        /// <summary>
        /// Advance widths in font units, one per long hmtx entry and indexed by glyph id.
        /// </summary>
        private int[] FailOnLoad;
        /// <summary>
        /// Kerning pairs from the kern table. The collection is recreated for each face and stays
        /// empty unless kerning is kept.
        /// </summary>
        private CharacterInput AclRead;
        /// <summary>
        /// CmapUnicode, CmapMac, CmapSymbol, CmapUnicodeBmp and CmapUnicodeFull each hold one kind
        /// of cmap subtable, and any of them may stay null. Lookups use the first non-null map in
        /// the order Full, Bmp, Symbol, Unicode, Mac.
        /// </summary>
        private SybevoEncoder CmapUnicode;
        private SybevoEncoder CmapMac;
        private SybevoEncoder CmapSymbol;
        private SybevoEncoder CmapUnicodeBmp;
        private SybevoEncoder CmapUnicodeFull;
        public bool DateOfBirthRow;
        /// <summary>
        /// Character codes already reported as missing, so each is traced only once per instance.
        /// </summary>
        private HashSet<int> DbPathCmd;
        /// <summary>
        /// When true, the kern table is parsed into AclRead.
        /// </summary>
        private bool OriginalPanel;
        /// <summary>
        /// When not zero, a failed glyph lookup may fall back to '?' or to space.
        /// </summary>
        public TPdfType OrigSize;
        /// <summary>
        /// Positioning data filled by TrimRight from GPOS.
        /// </summary>
        private MvxBindingMode SmallPrimes;
        /// <summary>
        /// Substitution data filled by PrimitiveInt from GSUB.
        /// </summary>
        private SqlDbTypeEx ScriptPipeline;

        //PDF font descriptor flags.
        private const int FlagSerif = 2;
        private const int FlagSymbolic = 4;
        private const int FlagScript = 8;
        private const int FlagNonsymbolic = 32;
        private const int FlagItalic = 64;
        /// <summary>
        /// Each constant is one bit of the PDF font descriptor flags. They are OR-ed into
        /// FIsAggregate, which Highlight exposes, so several can be set at once.
        /// </summary>
        private const int FlagForceBold = 262144;

        /// <summary>
        /// For a single font use the public constructor.
        /// To list the fonts in a file, use EmitFieldSize.
        /// </summary>
        private TrieNode(FakeScheduler TrueTypeFont)
        {
            // Created here so that both the listing path and the loading path can record reported
            // codes.
            DbPathCmd = new HashSet<int>();
			TrueType = TrueTypeFont;
        }

        /// <summary>
        /// Loads one face. With a collection, the chosen face is the one whose family name matches
        /// FontFaceName; KeepTables decides whether kerning is read, and pdfType is kept for glyph
        /// fallback.
        /// </summary>
        public TrieNode(FakeScheduler TrueTypeFont, string FontFaceName, bool KeepTables, TPdfType pdfType)
            : this(TrueTypeFont)
        {
            // OriginalPanel is set before SerializeCore runs, because BuildKnownNonNameTables
            // reads it to decide on kerning.
            OriginalPanel = KeepTables;
            OrigSize = pdfType;
            SerializeCore(FontFaceName);
        }

        #endregion

        /// <summary>
        /// Font bounding box, read from head by BindParameter.
        /// </summary>
        public PropertyMethod Md5HashRef
        {
            get { return Behaviors; }
        }

        public string IsError
        {
            get { return PrepareTimeout; }
        }

        public string Entity
        {
            get { return DocumentEnd; }
        }

        public string MessageLength
        {
            get { return Postpend; }
        }

        public string HandlerName
        {
            get { return ProtocolOn; }
        }

        /// <summary>
        /// Units per em, read from head.
        /// </summary>
        public int KeyContainer
        {
            get { return LastCleaning; }
        }

        /// <summary>
        /// True when the face has a CFF outline table. In that case BuildNew handles outlines
        /// through the CFF path instead of glyf and loca.
        /// </summary>
        public bool MarkerType
        {
            get { return PropertyToOldNew.ContainsKey("CFF "); }
        }

        /// <summary>
        /// True when the face has TrueType glyph outlines.
        /// </summary>
        public bool OperationType
        {
            get { return PropertyToOldNew.ContainsKey("glyf"); }
        }

        public string IsDoubleColon
        {
            get { return OwnerUri; }
        }

        public string Combiner
        {
            get { return ElementID; }
        }

        public string Languages
        {
            get { return SupportedLanguages; }
        }

        /// <summary>
        /// Italic angle in degrees, from post.
        /// </summary>
        public double LineTotal
        {
            get { return ToDate; }
        }

        /// <summary>
        /// Underline position from post, in font units.
        /// </summary>
        public int CodeMappings
        {
            get { return Notice; }
        }

        /// <summary>
        /// Underline thickness from post, in font units.
        /// </summary>
        public int RawDocuments
        {
            get { return LineBottom; }
        }

        /// <summary>
        /// Signed word at OS/2 offset 28. It stays zero when the face has no OS/2 table.
        /// </summary>
        public int ShowArguments
        {
            get { return ContextKey; }
        }

        /// <summary>
        /// Signed word at OS/2 offset 26. It stays zero when the face has no OS/2 table.
        /// </summary>
        public int Weights
        {
            get { return Conflict; }
        }

        /// <summary>
        /// Descender. It holds the hhea value, which is replaced by the OS/2 typographic descender
        /// when that value is negative.
        /// </summary>
        public int Durable
        {
            get { return SWITCH; }
        }

        /// <summary>
        /// Ascender. It holds the hhea value, which is replaced by the OS/2 typographic ascender
        /// when that value is positive.
        /// </summary>
        public int LoadPalette
        {
            get { return SourceFile; }
        }

        /// <summary>
        /// Line gap. It holds the hhea value, which is replaced by the OS/2 typographic line gap
        /// when that value is positive.
        /// </summary>
        public int CurrentPolicy
        {
            get { return IsReference; }
        }

        /// <summary>
        /// Signed word at OS/2 offset 88, read only when the OS/2 version is above 1; otherwise it
        /// stays zero.
        /// </summary>
        public int InvalidScheme
        {
            get { return Background; }
        }

        /// <summary>
        /// PDF descriptor flags built up while parsing. They are reset each time a face's directory
        /// is read.
        /// </summary>
        public int Highlight
        {
            get { return FIsAggregate; }
        }

        /// <summary>
        /// Reads an unsigned 16-bit big-endian value. For example, bytes 0x01 0x2C give 300.
        /// </summary>
        private ushort Report2(long Attendees)
        {
            return (ushort)((TrueType[Attendees] << 8) + TrueType[Attendees + 1]);
        }

        /// <summary>
        /// Reads a signed 16-bit big-endian value. For example, bytes 0xFF 0xFE give 0xFFFE, which
        /// the cast turns into -2.
        /// </summary>
        private short GetSetting1(long Attendees)
        {
            return (short)((TrueType[Attendees] << 8) + TrueType[Attendees + 1]);
        }

        /// <summary>
        /// Reads an unsigned 32-bit big-endian value. The high byte is cast to uint before
        /// shifting, so it cannot turn negative.
        /// </summary>
        private uint ForwardReply(long Attendees)
        {
            return ((uint)TrueType[Attendees] << 24) + ((uint)TrueType[Attendees + 1] << 16) + ((uint)TrueType[Attendees + 2] << 8) + TrueType[Attendees + 3];
        }

        /// <summary>
        /// Same 32-bit big-endian read as ForwardReply, but from a plain array. Mutate uses it on
        /// four-byte chunks.
        /// </summary>
        private static uint LoadBaml(byte[] EmailBody, long Sublocation)
        {
            return ((uint)EmailBody[Sublocation] << 24) + ((uint)EmailBody[Sublocation + 1] << 16) + ((uint)EmailBody[Sublocation + 2] << 8) + EmailBody[Sublocation + 3];
        }

        /// <summary>
        /// Signed 32-bit read. The shifts run in int arithmetic, so a high byte of 0x80 or more
        /// yields a negative result.
        /// </summary>
        private int SaveFile(long ServerTimeout)
        {
            return (TrueType[ServerTimeout] << 24) + (TrueType[ServerTimeout + 1] << 16) + (TrueType[ServerTimeout + 2] << 8) + TrueType[ServerTimeout + 3];
        }

        /// <summary>
        /// Converts a 16.16 fixed-point value. For example, 0xFFF40000 reads as -786432, and
        /// dividing by 65536 gives -12.0.
        /// </summary>
        private double MatchStFld(long ServerTimeout)
        {
            return SaveFile(ServerTimeout) / 65536.0;
        }

        /// <summary>
        /// Decodes LockOnInsert bytes at ReadTimeout through the buffer's GetConsumerKey. Windows
        /// platform name records are read this way.
        /// </summary>
        private string WriteToTargets(long ReadTimeout, int LockOnInsert)
        {
            return TrueType.GetConsumerKey(ReadTimeout, LockOnInsert);
        }

        /// <summary>
        /// Maps each byte to the char with the same code, so bytes above 0x7F become U+0080 to
        /// U+00FF. Mac platform name records are read this way.
        /// </summary>
        private string SansInterface(long ReadTimeout, int LockOnInsert)
        {
            StringBuilder sb = new StringBuilder(LockOnInsert);
            for (int i = (int)ReadTimeout; i < ReadTimeout + LockOnInsert; i++)
            {
                sb.Append((char)TrueType[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Stores the low 32 bits of HttpBadRequest big-endian into four array slots starting at
        /// NavigatePage.
        /// </summary>
        private static void TestMoveLeft(byte[] tblBytes, int NavigatePage, long HttpBadRequest)
        {
            tblBytes[NavigatePage] = (byte)(HttpBadRequest >> 24);
            tblBytes[NavigatePage + 1] = (byte)(HttpBadRequest >> 16);
            tblBytes[NavigatePage + 2] = (byte)(HttpBadRequest >> 8);
            tblBytes[NavigatePage + 3] = (byte)(HttpBadRequest);
        }

        /// <summary>
        /// Appends the low 32 bits of EmittedEvents big-endian at the stream's current position.
        /// </summary>
        private static void Substitute9(MemoryStream IsMandatory, long EmittedEvents)
        {
            IsMandatory.WriteByte((byte)(EmittedEvents >> 24));
            IsMandatory.WriteByte((byte)(EmittedEvents >> 16));
            IsMandatory.WriteByte((byte)(EmittedEvents >> 8));
            IsMandatory.WriteByte((byte)(EmittedEvents));
        }

        /// <summary>
        /// Adds AnIEnumerable to the 32-bit value at the current position in place. It reads four
        /// bytes, steps back, and rewrites the sum modulo 2^32, leaving Position just past the
        /// value.
        /// </summary>
        private static void AddRange(MemoryStream ResponseFlag, uint AnIEnumerable)
        {
            uint a = ((uint)ResponseFlag.ReadByte() << 24);
            a += ((uint)ResponseFlag.ReadByte() << 16);
            a += ((uint)ResponseFlag.ReadByte() << 8);
            a += ((uint)ResponseFlag.ReadByte());
            ResponseFlag.Position -= 4;
            Substitute9(ResponseFlag, (a + AnIEnumerable));
        }

        /// <summary>
        /// Appends the low 16 bits big-endian. A negative value such as -2 is written as 0xFF 0xFE,
        /// which is how signed metrics in TestTwelve keep their sign.
        /// </summary>
        private static void MakeCaption(MemoryStream CurrentResults, long InferredType)
        {
            CurrentResults.WriteByte((byte)(InferredType >> 8));
            CurrentResults.WriteByte((byte)(InferredType));
        }

        /// <summary>
        /// Reads a 16-bit big-endian value at the current position and advances two bytes.
        /// </summary>
        private static ushort EvalHsl(MemoryStream ListItemText)
        {
            int h1 = ListItemText.ReadByte();
            int h2 = ListItemText.ReadByte();
            return (ushort)((h1 << 8) + h2);
        }

        /// <summary>
        /// Lists every face of a font or collection. Only the directory, name and head are read for
        /// each face; the private constructor leaves OriginalPanel and OrigSize at their defaults.
        /// </summary>
        static public Shortcut[] EmitFieldSize(FakeScheduler AcceptChanges)
        {
            TrieNode t = new TrieNode(AcceptChanges);
            return t.CreateListener();
        }

	    private Shortcut[] CreateListener()
		{
			// For a single font, the result is one Shortcut with the face's family names and
			// flags.
			if (!TrueType.TestOfTypeB(LabelToCfNode)) //No TTC file, only one TTF.
			{
                CreateModel();

                return new[] { new Shortcut(FontNames, Highlight) };
			}

		    // Collection header: the face count is at offset 8, followed by one 32-bit offset per
		    // face from offset 12. For example, 3 faces need 12 + 3*4 = 24 bytes. The count is
		    // widened to long so that a huge value cannot wrap the size check.
		    uint NumFonts = ForwardReply(8);
		    if ((long)NumFonts * 4 + 12 > TrueType.AssemblyNames) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);

		    int offset = 12;
			Shortcut[] ret = new Shortcut[NumFonts];
		    for (uint FontN = 0; FontN < NumFonts; FontN++)
		    {
		        // Each face's offset table position replaces Designer before CreateModel runs, so
		        // the directory, names and head all come from that face.
		        Designer = ForwardReply(offset);
                CreateModel();
                // At this point Highlight holds only the bold and italic bits from head.
                // CreateModel resets the flags and reads no cmap, post or OS/2 table.
                ret[FontN] = new Shortcut(FontNames, Highlight);

				offset += 4;
		    }
			return ret;
		}

		private void SerializeCore(string TypeCharacter)
		{
			if (!TrueType.TestOfTypeB(LabelToCfNode)) //No TTC file, only one TTF.
			{
				// BuildTrueTypeFont must run first, because every later step finds its table
				// through PropertyToOldNew.
				BuildTrueTypeFont();
				FillNameTable();
				BuildKnownNonNameTables();

				return;
			}

		    uint NumFonts = ForwardReply(8);
		    // The same header check as in CreateListener, but the error carries the requested face
		    // name.
		    if ((long)NumFonts * 4 + 12 > TrueType.AssemblyNames) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, TypeCharacter);

		    int offset = 12;
		    for (uint FontN = 0; FontN < NumFonts; FontN++)
		    {
		        Designer = ForwardReply(offset);
		        CreateModel();

		        // The requested name is compared, ignoring case, against every family name
		        // collected from the face. The first face that matches is completed with the
		        // remaining tables, and the search stops.
		        foreach (string name in FontNames)
		        {
		            if (string.Equals(name, TypeCharacter, StringComparison.OrdinalIgnoreCase))
		            {
		                BuildKnownNonNameTables();
		                return;
		            }
		        }

		        offset += 4;
		    }
		}

        private void BuildTrueTypeFont()
        {
            // The flags are cleared here so that bits from a previously scanned collection face do
            // not leak into the next one.
            FIsAggregate = 0;
            PropertyToOldNew = new WhereClause();

            // The table count is the word at Designer+4. The 16-byte directory records start at
            // Designer+12 and hold the tag, checksum, offset and length.
            uint otf = Designer + 12;

            for (int i = 0; i < PrintDouble(Designer); i++)
            {
                PropertyToOldNew[TestDistinctE(otf)] = new EventTable(otf, CalcLevels(otf));
                otf += 16;
            }
        }

		/// <summary>
		/// head (BindParameter) comes first for unitsPerEm and the loca format. hhea comes before
		/// OS/2 because SendMail may overwrite the ascender, descender and line gap that
		/// StaleQueries sets, and before hmtx because IsNotSet needs the metric count. The head,
		/// hhea, cmap, post and hmtx tables are looked up with the indexer; OS/2, kern, GSUB and
		/// GPOS are optional.
		/// </summary>
		private void BuildKnownNonNameTables()
		{
			// A fresh kerning collection, so pairs from another face never carry over.
			AclRead = new CharacterInput();
            BindParameter();
            StaleQueries();
            WithIdentity();
            Substring();
            SendMail();
            IsNotSet();
            if (OriginalPanel)
            {
                WithAnnotation();
            }
            PrimitiveInt();
            TrimRight();
        }

        /// <summary>
        /// Reads only the directory, the names and head. This is enough to match family names and
        /// to get the style bits.
        /// </summary>
        private void CreateModel()
        {
            BuildTrueTypeFont();
            FillNameTable();
            BindParameter();
        }

		private ushort PrintDouble(uint ServerTimeout)
        {
            // numTables is stored 4 bytes into the offset table.
            return Report2(ServerTimeout + 4);
        }

        private uint MetadataHeaps(uint ZipFileName)
        {
            // A directory record begins with the table tag.
            return ForwardReply(ZipFileName);
        }

        private uint CalcLevels(uint Issuer)
        {
            // The table's data offset is at +8 in its directory record.
            return ForwardReply(Issuer + 8);
        }

        private uint ShowBalloonTip(uint TextBrush)
        {
            // The table's length is at +12 in its directory record.
            return ForwardReply(TextBrush + 12);
        }
        
		private string TestDistinctE(uint IsUnix)
        {
            // Turns the 32-bit tag into four characters, high byte first. For example, 0x676C7966
            // gives "glyf".
            uint tag = MetadataHeaps(IsUnix);
            return ((char)((tag >> 24) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
                ((char)((tag >> 16) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
                ((char)((tag >> 8) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
                ((char)((tag) & 0xFF)).ToString(CultureInfo.InvariantCulture);

        }

        private static void CommaDelimited(string IsPublic, byte[] EnumProperty, int Values5, string IsApproved)
        {
            // Writes the four characters of a tag as single bytes at Values5. Any string whose
            // length is not 4 throws an invalid-font error naming IsApproved.
            if (IsPublic.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, IsApproved);
            for (int i = 0; i < 4; i++)
            {
				EnumProperty[Values5 + i] = (byte)IsPublic[i];
            }
        }

        public static uint ParseDateIso(string AllTargets, string KeyVals)
        {
            // Packs a four-character tag into a big-endian uint, with the first character in the
            // top byte. For example, "head" gives 0x68656164; each character is truncated to its
            // low byte.
            if (AllTargets.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, KeyVals);
            uint iret = 0;
            for (byte i = 0; i < AllTargets.Length; i++)
            {
                iret = iret | ((uint)(byte)AllTargets[i] << (byte)(24 - (i * 8)));
            }
            
            return iret;
        }
        
        private void FillNameTable()
        {
            // name table layout: the count is at +2 and the string storage offset at +4. The
            // 12-byte records start at +6 and hold platform, encoding, language, name id, length
            // and offset. A string's position is table start + storage offset + record offset.
            long name = PropertyToOldNew["name"].MatchRegex;

            int count = Report2(name + 2);
			int stringOffset = Report2(name + 4);

            // Reset so that a string from a previously scanned face cannot survive into this one.
            PrepareTimeout = string.Empty;
            DocumentEnd = string.Empty;
			Postpend = string.Empty;
			ProtocolOn = string.Empty;
			OwnerUri = string.Empty;
			ElementID = string.Empty;
            SupportedLanguages = string.Empty;

            // These flags record that an English Windows string was taken, so a Mac record met
            // afterwards cannot replace it. A Mac record met first is simply overwritten when the
            // Windows record arrives.
            bool EmbedPsFamilyName = false;
            bool EmbedPsSubFamilyName = false;
            bool EmbedPsName = false;

			// Collects family names (id 1) from both platforms, in the order they are first met.
			List<string> names = new List<string>(); //All the names we read.

            long offset = name + 6;
            for (int i = 0; i < count; i++)
            {
            	int nameId = Report2(offset + 6);
				// Only ids 0, 1, 2, 3, 6, 8 and 13 are examined. Other records are skipped, but
				// the offset still advances by 12.
				if ((nameId == 6) || (nameId == 1) || (nameId == 2) || (nameId == 3) || (nameId == 0) || (nameId == 8)|| (nameId == 13))
				{
					int platformId = Report2(offset);
                	int encodingId = Report2(offset + 2);
                	int languageId = Report2(offset + 4);
                	int length = Report2(offset + 8);
                	int nameOffset = Report2(offset + 10);

					// Windows Unicode BMP records. Each id is accepted only in US English, except
					// family names, which are collected in every language.
					if (platformId == 3 && encodingId == 1)
					{
						switch (nameId)
						{
							case 6:
                                if (languageId == 0x0409) //Only use name for english.
								{
	                                PrepareTimeout = WriteToTargets(name + stringOffset + nameOffset, length);
								    EmbedPsName = true;
								}
							    break;
							case 1:
								{
							        string AccessTokenUrl = WriteToTargets(name + stringOffset + nameOffset, length);
							        // Duplicates are dropped, so a family name repeated across
							        // languages or platforms appears once in FontNames.
							        if (!names.Contains(AccessTokenUrl)) names.Add(AccessTokenUrl);
									if (languageId == 0x0409) //Only use name for english.
									{
	                                    DocumentEnd = AccessTokenUrl;
									    EmbedPsFamilyName = true;
									}
								}
							    break;
							case 2:
								if (languageId == 0x0409) //Only use name for english.
								{
	                                Postpend = WriteToTargets(name + stringOffset + nameOffset, length);
								    EmbedPsSubFamilyName = true;
								}
							    break;
							case 3:
								if (languageId == 0x0409) //Only use name for english.
								{
									ProtocolOn = WriteToTargets(name + stringOffset + nameOffset, length);
									EmbedPsFamilyName = true;
								}
							    break;
							case 0: //Copyright
								if (languageId == 0x0409) //Only use name for english.
								{
									OwnerUri = WriteToTargets(name + stringOffset + nameOffset, length);
								}
							    break;
							case 8://Manufacturer
								if (languageId == 0x0409) //Only use name for english.
								{
									ElementID = WriteToTargets(name + stringOffset + nameOffset, length);
								}
								break;
							case 13://Legal Info
								if (languageId == 0x0409) //Only use name for english.
								{
									SupportedLanguages = WriteToTargets(name + stringOffset + nameOffset, length);
								}
								break;
						}
					}

                    if (platformId == 1 && encodingId == 0)
                    {
						if (languageId == 0 && !EmbedPsName && nameId == 6)
						{
							PrepareTimeout = SansInterface(name + stringOffset + nameOffset, length);
						}
						else if (!EmbedPsFamilyName && nameId == 1)
                        {
							string AccessTokenUrl = SansInterface(name + stringOffset + nameOffset, length);
							if (!names.Contains(AccessTokenUrl)) names.Add(AccessTokenUrl);
                            if (languageId == 0)
                            {
                                DocumentEnd = AccessTokenUrl;
                            }
                        }

                        if (languageId == 0 && !EmbedPsSubFamilyName && nameId == 2)
                        {
							Postpend = SansInterface(name + stringOffset + nameOffset, length);
                        }
                        else if (languageId == 0 && !EmbedPsSubFamilyName && nameId == 3)
                        {
							ProtocolOn = SansInterface(name + stringOffset + nameOffset, length);
                        }

                        if (nameId == 0 && string.IsNullOrEmpty(IsDoubleColon))
                        {
							OwnerUri = SansInterface(name + stringOffset + nameOffset, length);
                        }

                        if (nameId == 8 && string.IsNullOrEmpty(Combiner))
                        {
							ElementID = SansInterface(name + stringOffset + nameOffset, length);
                        }

                        if (nameId == 13 && string.IsNullOrEmpty(Languages))
                        {
							SupportedLanguages = SansInterface(name + stringOffset + nameOffset, length);
                        }

                    }
                }

                offset += 12;
            }

			// SerializeCore and the listing path read this snapshot of distinct family names.
			FontNames = names.ToArray();
        }

        private void BindParameter()
        {
            long head = PropertyToOldNew["head"].MatchRegex;

            // head layout: unitsPerEm is at +18, the signed bounding box is at +36 to +42,
            // macStyle is at +44, and indexToLocFormat is at +50.
            LastCleaning = Report2(head + 18);
            Behaviors.FirstLineStart = GetSetting1(head + 36);
            Behaviors.Hscale = GetSetting1(head + 38);
            Behaviors.RequestMessage = GetSetting1(head + 40);
            Behaviors.Features = GetSetting1(head + 42);
            ushort l = Report2(head + 44);
            // macStyle bit 0 maps to FlagForceBold and bit 1 to FlagItalic. For example, macStyle
            // 3 sets both flags.
            if ((l & 1) != 0) FIsAggregate |= FlagForceBold;
            if ((l & 2) != 0) FIsAggregate |= FlagItalic;

            AllocSize = Report2(head + 50);
        }

        private void StaleQueries()
        {
            long hhea = PropertyToOldNew["hhea"].MatchRegex;
            // hhea layout: numberOfHMetrics is at +34, and the signed ascender, descender and line
            // gap are at +4, +6 and +8.
            FormPost = Report2(hhea + 34);
            SourceFile = GetSetting1(hhea + 4);
            SWITCH = GetSetting1(hhea + 6);
            IsReference = GetSetting1(hhea + 8);
        }

        private void WithIdentity()
        {

            long cmap = PropertyToOldNew["cmap"].MatchRegex;
            // The encoding record count is at +2. 8-byte records of platform, encoding and a
            // 32-bit offset from the cmap start begin at +4.
            int tables = Report2(cmap + 2);
            // -1 marks an absent subtable. The > 0 tests below also ignore an offset of zero.
            long unicode = -1;
            long unicode300 = -1;
            long undefined = -1;
            long mac300 = -1;
            long null30 = -1;
            long offset = cmap + 4;
            for (int i = 0; i < tables; i++)
            {
                ushort platformId = Report2(offset);
                int encodingId = Report2(offset + 2);

                if (platformId == 3 && encodingId == 1) unicode300 = ForwardReply(offset + 4);
                if (platformId == 3 && encodingId == 10) null30 = ForwardReply(offset + 4);
                if (platformId == 3 && encodingId == 0) mac300 = ForwardReply(offset + 4);
                // Any Unicode platform record lands in unicode whatever its encoding. When there
                // are several, the last one read wins.
                if (platformId == 0) unicode = ForwardReply(offset + 4);
                if (platformId == 1 && encodingId == 0) undefined = ForwardReply(offset + 4);

                offset += 8;
            }

	        if (unicode300 > 0)
	        {
	            // Subtables are parsed relative to the cmap start. The Windows symbol map gets
	            // mask 0xFF, so in a format 4 subtable a code such as 0xF041 is stored under 0x41.
	            SetShouldRaise(ref CmapUnicodeBmp, cmap + unicode300, 0xFFFF);
	        }

	        if (null30 > 0)
	        {
                SetShouldRaise(ref CmapUnicodeFull, cmap + null30, 0xFFFF);
	        }

            if (mac300 > 0)
            {
                SetShouldRaise(ref CmapSymbol, cmap + mac300, 0xFF);
            }

            // The null guards skip the Unicode-platform and Mac maps when a map is already present
            // on this instance.
            if (CmapUnicode == null && unicode > 0)
            {
                SetShouldRaise(ref CmapUnicode, cmap + unicode, 0xFFFF);
            }

            if (CmapMac == null && undefined > 0)
            {
                SetShouldRaise(ref CmapMac, cmap + undefined, 0xFFFF);
            }

			// A face counts as symbolic for PDF here exactly when it has a Windows symbol
			// subtable; otherwise it counts as non-symbolic. SendMail may add the symbolic bit as
			// well.
			if (mac300 > 0)
			{
				FIsAggregate |= FlagSymbolic;
			}
			else
			{
				FIsAggregate |= FlagNonsymbolic;
			}
        }

        private void SetShouldRaise(ref SybevoEncoder m, long Holidays, int LocaleId)
        {
            // The subtable format is read as a signed word. Only formats 0, 4, 6 and 12 create a
            // map; any other format leaves m as it was, which stays null if it was never set.
            int format = GetSetting1(Holidays);
            switch (format)
            {
                case 0:
                    m = new SybevoEncoder();
                    TestAppendText(m, Holidays);
                    break;
                case 4:
                    m = new SybevoEncoder();
                    ShowView(m, Holidays, LocaleId);
                    break;
                case 6:
                    m = new SybevoEncoder();
                    GetEngine(m, Holidays);
                    break;
                case 12:
                    m = new SybevoEncoder();
                    TestTryCatch(m, Holidays);
                    break;
            }
        }

        private void TestAppendText(SybevoEncoder TestProperty1, long TotalBytes)
        {
            // Format 0 has 256 single-byte glyph ids at +6. All 256 codes are stored, including
            // those that map to glyph 0.
            for (int i = 0; i < 256; i++)
            {
                TestProperty1[i] = TrueType[TotalBytes + 6 + i];
            }
        }

        private void ShowView(SybevoEncoder WrappedNode, long TestProperty1, int localeId)
        {
            // Format 4: segCountX2 is at +6, and the loop steps by 2, so i is the byte offset of a
            // segment in each parallel array. For example, with segCountX2 = 4, endCode is at +14,
            // startCode at +20, idDelta at +24 and idRangeOffset at +28.
            int initial = Report2(TestProperty1 + 6);

            for (int i = 0; i < initial; i += 2)
            {
                int end = Report2(TestProperty1 + 14 + i);
                int start = Report2(TestProperty1 + initial + 16 + i);
                int rangeOffsetPos = (int)TestProperty1 + initial + initial + initial + 16 + i;
                int rangeOffset = Report2(rangeOffsetPos);
                int delta = GetSetting1(TestProperty1 + initial + initial + 16 + i);

                if (rangeOffset != 0)
                {
                    for (int j = start; j <= end; j++)
                    {
                        // idRangeOffset counts bytes from its own position into glyphIdArray. For
                        // example, with rangeOffset 6 stored at position P, code start+2 reads the
                        // word at P + 6 + 4. A position past the buffer length reads as 0.
                        int index = rangeOffset + ((j - start) * 2) + rangeOffsetPos;
                        int realIndex = (index < TrueType.AssemblyNames) ? Report2(index) : 0;

                        if (realIndex > 0)
                        {
                            // The delta is added modulo 65536. A result of 0 is the missing glyph
                            // and is not stored.
                            int glyph = (realIndex + delta) & 0xFFFF;
                            if (glyph > 0)
                            {
                                // The mask keeps the code whole with 0xFFFF. With 0xFF it folds
                                // 0xF020 to 0xF0FF down to 0x20 to 0xFF, and a later code that
                                // folds onto the same key replaces the earlier one.
                                WrappedNode[j & localeId] = glyph;
                            }
                        }
                    }
                }
                else
                {
                    for (int j = start; j <= end; j++)
                    {
                        // Without a range offset, the glyph is code + delta modulo 65536. For
                        // example, code 32 with delta -29 gives glyph 3.
                        int glyph = (j + delta) & 0xFFFF;
                        if (glyph > 0)
                        {
                            WrappedNode[j & localeId] = glyph;
                        }
                    }
                }
            }
        }

        private void GetEngine(SybevoEncoder OnExpression, long TableOffset)
        {
            // Format 6: firstCode is at +6, entryCount at +8, and the glyph ids run from +10.
            // Entries are stored even when their glyph is 0.
            ushort firstChar = Report2(TableOffset + 6);
            ushort entryCount = Report2(TableOffset + 8);

            for (int i = 0; i < entryCount; i++)
            {
                OnExpression[firstChar + i] = Report2(TableOffset + 10 + i * 2);
            }
        }

        private void TestTryCatch(SybevoEncoder ArrayLength, long HasError)
        {
            // Format 12: numGroups is at +12, and 12-byte groups of start code, end code and start
            // glyph run from +16.
            uint numGroups = ForwardReply(HasError + 12);
            if (numGroups == 0) return;

            for (uint i = 0; i < numGroups; i++)
            {
                int start = SaveFile(HasError + 16 + 12L * i);
                int end = SaveFile(HasError + 16 + 4 + 12L * i);
                int startGlyphId = SaveFile(HasError + 16 + 8 + 12L * i);
                // A group whose start reads negative, or whose end lies past the last Unicode code
                // point 0x10FFFF, is skipped.
                if (start < 0 || end > 0x10FFFF) continue;

                for (int j = start; j <= end; j++)
                {
                    // Consecutive codes get consecutive glyphs. For example, the group 0x4E00 to
                    // 0x4E02 starting at glyph 100 gives glyphs 100, 101 and 102. A group with
                    // start greater than end adds nothing.
                    ArrayLength[j] = startGlyphId + j - start;
                }
            }
        }

		private void Substring()
        {
            // post layout: italicAngle is at +4 as 16.16 fixed, the underline position at +8, the
            // underline thickness at +10, and isFixedPitch at +12.
            long post = PropertyToOldNew["post"].MatchRegex;
            ToDate = MatchStFld(post + 4);
            Notice = GetSetting1(post + 8);
            LineBottom = GetSetting1(post + 10);
            uint IsFixedPitch = ForwardReply(post + 12);
            // Only bit 0 of isFixedPitch is kept, and it goes in as flag value 1, the PDF
            // FixedPitch bit.
            FIsAggregate |= (int)(IsFixedPitch & 0x1);
        }

        private void SendMail()
        {
            // OS/2 is optional. Without it, the hhea metrics and the flags from the earlier steps
            // stand.
            if (!PropertyToOldNew.TryGetValue("OS/2", out var os2)) return;

            long offset = os2.MatchRegex;
            ushort version = Report2(offset);
            int fsSelectionPos = Report2(offset + 8);
            // True only when the word at offset 8 is exactly 2. Any other value, including 2
            // combined with other bits, gives false.
            DateOfBirthRow = (fsSelectionPos == 2);
            Conflict = GetSetting1(offset + 26);
            ContextKey = GetSetting1(offset + 28);
            // The class is the high byte of the word at +30.
            byte familyClass = (byte)(GetSetting1(offset + 30) >> 8);

            //Family classes 1-7 are all serif fonts. This is not bulletproof, but I don't know of any other way to mark
            //fonts as sans or serif.
			if (familyClass < 8 && familyClass > 0) FIsAggregate |= FlagSerif;

            // Family class 12 adds the symbolic bit, and class 10 adds the script bit, on top of
            // whatever the cmap step set.
            if (familyClass == 12) FIsAggregate |= FlagSymbolic;
            if (familyClass == 10) FIsAggregate |= FlagScript;

            int typoAscender = GetSetting1(offset + 68);
            // Typographic values replace the hhea ones only when they carry the expected sign: the
            // ascender and line gap when positive, the descender when negative. Zero keeps the
            // hhea value.
            if (typoAscender > 0) SourceFile = typoAscender;

            int typoDescender = GetSetting1(offset + 70);
            if (typoDescender < 0) SWITCH = typoDescender;

            int typoLineGap = GetSetting1(offset + 72);
            if (typoLineGap > 0) IsReference = typoLineGap;

            // Versions 0 and 1 are shorter, so the word at 88 is read only for version 2 or later.
            if (version > 1) Background = GetSetting1(offset + 88);
        }

        private void IsNotSet()
        {
            long hmtx = PropertyToOldNew["hmtx"].MatchRegex;

            // Long metrics are 4 bytes, an advance followed by a side bearing. Only the advance is
            // kept, read as a signed word, and glyphs past FormPost get no entry.
            FailOnLoad = new int[FormPost];

            long pos = hmtx;
            for (int i = 0; i < FormPost; i++)
            {
                FailOnLoad[i] = GetSetting1(pos);
                pos += 4;
            }
        }

        private void WithAnnotation()
        {
            if (!PropertyToOldNew.TryGetValue("kern", out var os2)) return;

            long offset = os2.MatchRegex;
            // kern layout: nTables is at +2 and subtables start at +4. Each subtable begins with a
            // version and a length, followed by the two bytes tested below.
            int nTables = Report2(offset + 2);

            long Table = offset + 4;
            for (int i = 0; i < nTables; i++)
            {
                byte coverage = TrueType[Table + 4];
                int format = TrueType[Table + 5];
                int Length = Report2(Table + 2);
                // Only subtables whose byte at +4 is 0 and whose byte at +5 has 1 in its low two
                // bits are read. The others are stepped over by their length.
                if (coverage != 0 || (format & 0x03) != 1)
                {
                    //Non horizontal or non format 0. 
                }
                else
                {
                    OnSourceEvent(Table + 6);
                }
                // A length below the 6-byte subtable header would stall the walk or step it
                // backwards, so the walk stops instead.
                if (Length < 6) break;
                Table += Length;
            }
		}

        private void OnSourceEvent(long Partitions)
        {
			// Format 0 body: nPairs, then three search words that are skipped, then 6-byte records
			// of left glyph, right glyph and signed value. For example, 3 pairs occupy 18 bytes
			// from Partitions + 8.
			int pairCount = Report2(Partitions);
            long pair = Partitions + 8;
            for (int i = 0; i < pairCount; i++)
            {
                AclRead[StoreRequest.MaybeBox(Report2(pair), Report2(pair + 2))] = GetSetting1(pair + 4);
                pair += 6;
            }
		}

		private void PrimitiveInt()
		{
			ScriptPipeline = new SqlDbTypeEx();
			// GSUB and GPOS share the walker and differ only in the per-subtable decoder and the
			// container they fill.
			AddBuilder("GSUB", CreateComplete, ScriptPipeline);
		}

		private void TrimRight()
		{ 
			SmallPrimes = new MvxBindingMode();
			AddBuilder("GPOS", CompareType, SmallPrimes);
		}

		/// <summary>
		/// Accepts header versions 1.0 and 1.1 only; any other version returns and leaves the
		/// container empty. The script list, feature list and lookup list are at 16-bit offsets
		/// from the table start, stored at +4, +6 and +8, and each is parsed into the matching part
		/// of IndexFilePath.
		/// </summary>
		private void AddBuilder(string AsyncAwait, Action<long, int, ObjectId, ushort> CaretBlinkTime, FubuRuntime IndexFilePath)
		{
			if (!PropertyToOldNew.TryGetValue(AsyncAwait, out var os2)) return;

			long offset = os2.MatchRegex;
			ushort majorVersion = Report2(offset);
			if (majorVersion != 1) return;
			int minorVersion = Report2(offset + 2);
			if (minorVersion != 0 && minorVersion != 1) return;

			int scriptListOffset = Report2(offset + 4);
			int featureListOffset = Report2(offset + 6);
			int lookupListOffset = Report2(offset + 8);
                        
			CompileFormat(offset + scriptListOffset, IndexFilePath.AnyCPU);
			MakeConstant(offset + featureListOffset, IndexFilePath.CtorDef);
			UnlockUser(offset + lookupListOffset, IndexFilePath.TopPadding, CaretBlinkTime);
		}

        private void CompileFormat(long DebugModule, UserNullable RetryCount)
        {
            int scriptCount = Report2(DebugModule);
			// ScriptList layout: a count, then 6-byte records of tag and offset. The container is
			// sized first and then filled by index.
			RetryCount.ComputeStart(scriptCount);

			for (int i = 0; i < scriptCount; i++)
			{
				CreateLookupY(DebugModule, 2 + (i * 6), RetryCount[i]);
			}
        }

        private void CreateLookupY(long ReadAs, long MoreBlarg, BindingAuto Business)
        {
			// The tag is stored as a packed uint. The script table offset is relative to the
			// ScriptList start.
			Business.UserCallback = ForwardReply(ReadAs + MoreBlarg);

			ushort scriptOffset = Report2(ReadAs + MoreBlarg + 4);
            VisitRuleSet(ReadAs + scriptOffset, Business);
        }

        private void VisitRuleSet(long OpenWindows, BindingAuto FireTimestamp)
        {
            int defaultLangSysOffset = Report2(OpenWindows);
            // Only the default LangSys is read. When its offset is 0, the script gets no feature
            // indexes at all.
            if (defaultLangSysOffset == 0)
            {
                return;
            }

			long defaultOffset = OpenWindows + defaultLangSysOffset;
            // LangSys layout: lookupOrder and requiredFeatureIndex, both skipped, then the index
            // count at +4 and the indices from +6.
            ushort featureCount = Report2(defaultOffset + 4);

            ushort[] FeatureIndex = new ushort[featureCount];
            for (int i = 0; i < featureCount; i++)
            {
				FeatureIndex[i] = Report2(defaultOffset + 6 + i * 2);
			}

			FireTimestamp.AddBefore(FeatureIndex);
        }

        private void MakeConstant(long Optimization, ChildDto DefaultCharset)
        {
            // FeatureList has the same shape as ScriptList: a count, then 6-byte tag and offset
            // records.
            int featureCount = Report2(Optimization);
			DefaultCharset.ToScalarList(featureCount);

            for (int i = 0; i < featureCount; i++)
            {
                PopOnBigWorks(Optimization, 2 + i * 6, DefaultCharset[i]);
            }
        }

        private void PopOnBigWorks(long NotBetween, long BestFriend, GivenCodeThen IsAbstract)
        {
			IsAbstract.LastCheckin = ForwardReply(NotBetween + BestFriend);

			ushort featOffset = Report2(NotBetween + BestFriend + 4);
			TransferTo(NotBetween + featOffset, IsAbstract);
        }

        private void TransferTo(long IsInt64, GivenCodeThen Relations)
        {
            // Feature table layout: the params offset at +0 is skipped, the lookup index count is
            // at +2, and the indices start at +4.
            ushort lookupCount = Report2(IsInt64 + 2);

            ushort[] LookupListIndex = new ushort[lookupCount];

            for (int i = 0; i < lookupCount; i++)
            {
				LookupListIndex[i] = Report2(IsInt64 + 4 + i * 2);
			}

			Relations.InputTypeIs(LookupListIndex);
        }

        private void UnlockUser(long InitialValue, CtorReader CatchClauses, Action<long, int, ObjectId, ushort> ChunkHeader)
        {
            // LookupList layout: a count, then 16-bit offsets relative to the list start.
            int lookupCount = Report2(InitialValue);
			CatchClauses.CreateJson(lookupCount);
            for (int i = 0; i < lookupCount; i++)
            {
                int lookupOffset = Report2(InitialValue + 2 + i * 2);
                MakeShared(InitialValue + lookupOffset, CatchClauses[i], ChunkHeader);
            }
        }

        private void MakeShared(long ShouldRefresh, ObjectId ImportsClauses, Action<long, int, ObjectId, ushort> Interceptor)
        {
            // Lookup header layout: the type is at +0, the flag at +2 (stored in Schema), the
            // subtable count at +4, and the subtable offsets from +6 relative to the lookup. Each
            // subtable goes to the decoder with its index, the lookup and the type.
            ushort type = Report2(ShouldRefresh);
			ImportsClauses.AcceptRanges = type;
			ImportsClauses.Schema = Report2(ShouldRefresh + 2);
            int count = Report2(ShouldRefresh + 4);
			ImportsClauses.RemoveNode(count);
            for (int i = 0; i < count; i++)
            {
                ushort offset = Report2(ShouldRefresh + 6 + i * 2);
				Interceptor(ShouldRefresh + offset, i, ImportsClauses, type);
            }
        }

        void CreateComplete(long OptionIndex, int UrlCategory, ObjectId BackgroundFill, ushort ExpectedUser)
        {
			// The subtable's first word is its format. Decoders that have more than one format
			// receive it.
			ushort PropertyType = Report2(OptionIndex);
			switch (ExpectedUser)
			{
				case 1:
					CenterViewOn(OptionIndex, UrlCategory, BackgroundFill, PropertyType);
					break;
				case 2:
					ScheduleTimer(OptionIndex, UrlCategory, BackgroundFill);
					break;
				case 4:
					GetResource(OptionIndex, UrlCategory, BackgroundFill);
					break;
				case 5:
					TestFalseTrue(OptionIndex, UrlCategory, BackgroundFill, PropertyType);
					break;
				case 6:
					TryJoin(OptionIndex, UrlCategory, BackgroundFill, PropertyType);
					break;
				case 7:
					MapArea(OptionIndex, UrlCategory, BackgroundFill);
					break;
				case 8:
					ScaleScalar(OptionIndex, UrlCategory, BackgroundFill);
					break;
				// Type 3 subtables get no object, so their slot in the lookup is never filled.
				case 3:
					//GSUB Type 3 Alternate substition table.
					//We'll skip this table.
					break;
			}
        }

        private void CenterViewOn(long SearchTerm, int SocketTimeout, ObjectId IsFooBarred, ushort IsOneInteger)
        {
            // Format 1 has a coverage offset at +2 and a signed glyph delta at +4. Format 2 has a
            // coverage offset, a count at +4 and the substitutes from +6. Any other format adds
            // nothing.
            switch (IsOneInteger)
            {
				case 1:
					ClassWithArray SubstFormat1GSub = new ClassWithArray();
					IsFooBarred.Authenticated(SocketTimeout, SubstFormat1GSub);

					SubstFormat1GSub.SZARRAY = ResolveDbPath(SearchTerm + Report2(SearchTerm + 2));
                    SubstFormat1GSub.DayOfMonth = GetSetting1(SearchTerm + 4);
                    return;
                    
                case 2:
					CommandHandler SubtFormat2GSub = new CommandHandler();
					IsFooBarred.Authenticated(SocketTimeout, SubtFormat2GSub);
                    SubtFormat2GSub.SZARRAY = ResolveDbPath(SearchTerm + Report2(SearchTerm + 2));

                    int GlyphCount = Report2(SearchTerm + 4);
					SubtFormat2GSub.GetCodeBase(GlyphCount);
                    for (int i = 0; i < GlyphCount; i++)
                    {
						SubtFormat2GSub.IsFullyTrusted(i, GetSetting1(SearchTerm + 6 + i * 2));
                    }
                    return;
            }
        }

        private void ScheduleTimer(long Transport, int CurrentRuleSet, ObjectId ILStart)
        {
			// Lookup type 2 layout: coverage at +2, the sequence count at +4, and sequence offsets
			// from +6. Each sequence is a glyph count followed by the glyph ids, and one array is
			// built per coverage index.
			LeafModifier LigatureSubsituteGSub = new LeafModifier();
			ILStart.Authenticated(CurrentRuleSet, LigatureSubsituteGSub);

			LigatureSubsituteGSub.SZARRAY = ResolveDbPath(Transport + Report2(Transport + 2));

        	int ligSetCount = Report2(Transport + 4);
			LigatureSubsituteGSub.VisitRule(ligSetCount);
        	for (int i = 0; i < ligSetCount; i++)
        	{
				int ligSetOffset = Report2(Transport + 6 + i * 2);
        		int ligatureCount = Report2(Transport + ligSetOffset);
				ushort[] glyphId = new ushort[ligatureCount];

				for (int j = 0; j < ligatureCount; j++)
				{
					glyphId[j] = Report2(Transport + ligSetOffset + 2 + j * 2);
				}

				LigatureSubsituteGSub.NumberConst(i, glyphId);
			}
        }

    	private void GetResource(long Transient, int Values4, ObjectId VarianceToken)
        {
			// Lookup type 4 layout: coverage at +2, the set count at +4, and set offsets. Each set
			// holds a ligature count and offsets relative to the set. Each ligature holds its
			// result glyph at +0, a component count at +2, then count minus 1 component ids,
			// because the first component is the covered glyph.
			Sample ContextGPos = new Sample();
			VarianceToken.Authenticated(Values4, ContextGPos);

			ContextGPos.SZARRAY = ResolveDbPath(Transient + Report2(Transient + 2));

        	int posRuleSetCount = Report2(Transient + 4);
			ContextGPos.InEqualityTest(posRuleSetCount);
        	for (int i = 0; i < posRuleSetCount; i++)
        	{
				int posRuleSetOffset = Report2(Transient + 6 + i * 2);
        		int posRuleCount = Report2(Transient + posRuleSetOffset);

				ContextGPos.ConvertBlock(i, posRuleCount);
				for (int j = 0; j < posRuleCount; j++)
				{
					// The rule offset is stored relative to its set, so the set offset is added to
					// make it relative to the subtable.
					int posRuleOffset = Report2(Transient + posRuleSetOffset + 2 + j * 2) + posRuleSetOffset;
					ushort posRecordCount = Report2(Transient + posRuleOffset);
					int glyphCount = Report2(Transient + posRuleOffset + 2);
					// A component count of zero would need an array of length -1, so it is
					// rejected as an invalid font that names the family.
					if (glyphCount == 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, DocumentEnd);
					ushort[] inputGlyphIds = new ushort[glyphCount - 1];

					for (int k = 0; k < glyphCount-1; k++)
					{
						inputGlyphIds[k] = Report2(Transient + posRuleOffset + 4 + k * 2);
					}

					ContextGPos.Substitute14(i, j, inputGlyphIds, posRecordCount);
				}
			}
        }
		private void TestFalseTrue(long AutoHideSize, int RetryToolTip, ObjectId StepOver, ushort DbTransaction)
		{
			// Context subtables (GSUB type 5, GPOS type 7) by format: 1 and 2 share ExportGraph,
			// and 3 goes to TestAllTypes.
			switch (DbTransaction)
			{
				case 1:
					ExportGraph(AutoHideSize, RetryToolTip, StepOver, false);
					break;
				case 2:
					ExportGraph(AutoHideSize, RetryToolTip, StepOver, true);
					break;
				case 3:
					TestAllTypes(AutoHideSize, RetryToolTip, StepOver);
					break;
			}
		}

		private void ExportGraph(long OtherValue, int AuthorCountry, ObjectId PurgingStore, bool WriteCount)
		{
            int ChainOffset = 0; 
			ReifyParser ChainContextPos1Gpos = new ReifyParser();
			PurgingStore.Authenticated(AuthorCountry, ChainContextPos1Gpos);

			ChainContextPos1Gpos.SZARRAY = ResolveDbPath(OtherValue + Report2(OtherValue + 2));
			// Format 2 inserts a class definition offset at +4, which moves the rule set count
			// from +4 to +6.
			if (WriteCount)
			{
				ChainContextPos1Gpos.CountOfOneItem(Compress(OtherValue + Report2(OtherValue + 4)));
                ChainOffset = 2;
			}

	        int chainPosRuleSetCount = Report2(OtherValue + ChainOffset + 4);
			ChainContextPos1Gpos.NewLines(chainPosRuleSetCount);
	        for (int i = 0; i < chainPosRuleSetCount; i++)
	        {
				int chainPosRuleSetOffset = Report2(OtherValue + ChainOffset + 6 + i * 2);
				// A zero rule set offset means no rules for that index, and the index is skipped.
				if (chainPosRuleSetOffset != 0)
				{
					int chainPosRuleCount = Report2(OtherValue + chainPosRuleSetOffset);
					ChainContextPos1Gpos.TwoPartial(i, chainPosRuleCount);
					for (int j = 0; j < chainPosRuleCount; j++)
					{
                        int chainPosRuleOffset = Report2(OtherValue + chainPosRuleSetOffset + 2 + j * 2) + chainPosRuleSetOffset;
			            ushort inputGlyphCount = Report2(OtherValue + chainPosRuleOffset);
			            int posCount = Report2(OtherValue + chainPosRuleOffset + 2);
			            // The input count includes the first glyph, so zero is rejected before
			            // allocating count minus 1 entries.
			            if (inputGlyphCount == 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, DocumentEnd);

			            ushort[] inputGlyphIds = new ushort[inputGlyphCount-1];
	     	            for (int k = 0; k < inputGlyphCount - 1; k++)
			            {
				            inputGlyphIds[k] = Report2(OtherValue + chainPosRuleOffset + 4 + k * 2);
			            }
			            // Lookup records begin after the input list; for example, 3 input glyphs
			            // put them at rule + 4 + 4. Each record is a sequence index and a lookup
			            // list index.
			            long p = OtherValue + chainPosRuleOffset + 4 + (inputGlyphCount - 1) * 2;

			            NewLineType[] posRecordsLookups = new NewLineType[posCount];
			            for (int k = 0; k < posCount; k++)
			            {
				            posRecordsLookups[k].MatcherCache = Report2(p + k * 4);
				            posRecordsLookups[k].MODIFIER = Report2(p + k * 4 + 2);
			            }

				        // Plain context rules have no backtrack or lookahead, so both are passed
				        // as null.
				        ChainContextPos1Gpos.InitConnect(i, j, null, inputGlyphIds, null, posRecordsLookups);
					}
				}
			}
		}

        private void TestAllTypes(long SomeProperty, int AdoUtil, ObjectId Predecessor)
        {
			RotateZoomData ChainContextPos3Gpos = new RotateZoomData();
			Predecessor.Authenticated(AdoUtil, ChainContextPos3Gpos);

	        // Format 3 layout: the word at +2 counts coverage offsets that start at +6, and the
	        // word at +4 counts the lookup records that follow them. For example, 2 coverages put
	        // the records at +10.
	        int backtrackGlyphCount = Report2(SomeProperty + 2);
            ChainContextPos3Gpos.RemoveFolding(backtrackGlyphCount);

	        for (int i = 0; i < backtrackGlyphCount; i++)
	        {
				long BacktrackOffset = Report2(SomeProperty + 6 + i * 2);
				ChainContextPos3Gpos.CheckFindArgs(i,
				                                   ResolveDbPath(SomeProperty + BacktrackOffset));
	        }

			long inputCoverageOffset = SomeProperty + 6 + backtrackGlyphCount * 2;
	        int inputGlyphCount = Report2(SomeProperty + 4);
	        ChainContextPos3Gpos.ResizeCanvas(inputGlyphCount);

	        SetProcedures(ChainContextPos3Gpos.MinAggregate, inputCoverageOffset, inputGlyphCount);
        }

		private void TryJoin(long CultureService, int OriginalBar, ObjectId MaxForwards, ushort RegisterUrl)
		{
			// Chained context subtables (GSUB type 6, GPOS type 8) by format: 1 and 2 share
			// Search1, and 3 goes to IsClsCompliant.
			switch (RegisterUrl)
			{
				case 1:
					Search1(CultureService, OriginalBar, MaxForwards, false);
					break;
				case 2:
					Search1(CultureService, OriginalBar, MaxForwards, true);
					break;
				case 3:
					IsClsCompliant(CultureService, OriginalBar, MaxForwards);
					break;
			}
		}

		private void Search1(long TitlebarHeight, int Conversion, ObjectId RandomBytes, bool IsEnum)
		{
			int ChainOffset = 0;
			ReifyParser ChainContextPos1GSub = new ReifyParser();
			RandomBytes.Authenticated(Conversion, ChainContextPos1GSub);

			ChainContextPos1GSub.SZARRAY = ResolveDbPath(TitlebarHeight + Report2(TitlebarHeight + 2));
			// Format 2 reads backtrack, input and lookahead class definitions at +4, +6 and +8,
			// which moves the rule set count to +10.
			if (IsEnum)
			{
                ChainContextPos1GSub.TestDouble(Compress(TitlebarHeight + Report2(TitlebarHeight + 4)));
                ChainContextPos1GSub.CountOfOneItem(Compress(TitlebarHeight + Report2(TitlebarHeight + 6)));
                ChainContextPos1GSub.Substitute1(Compress(TitlebarHeight + Report2(TitlebarHeight + 8)));
				ChainOffset = 6;
			}

			int chainSubRuleSetCount = Report2(TitlebarHeight + ChainOffset + 4);
			ChainContextPos1GSub.NewLines(chainSubRuleSetCount);
			for (int i = 0; i < chainSubRuleSetCount; i++)
			{
				int chainSubRuleSetOffset = Report2(TitlebarHeight + ChainOffset + 6 + i * 2);
				if (chainSubRuleSetOffset != 0)
				{
					int chainSubRuleCount = Report2(TitlebarHeight + chainSubRuleSetOffset);
					ChainContextPos1GSub.TwoPartial(i, chainSubRuleCount);
					for (int j = 0; j < chainSubRuleCount; j++)
					{
						// Each rule is a run of sections, each starting right after the previous
						// one. For example, with backtrack 1, input 2 and lookahead 0, the input
						// count is at rule+4, the lookahead count at rule+8, the record count at
						// rule+10, and the records start at +12.
						int chainSubRuleOffset = Report2(TitlebarHeight + chainSubRuleSetOffset + 2 + j * 2) + chainSubRuleSetOffset;
						long RuleOffset = TitlebarHeight + chainSubRuleOffset;
						ushort backtrackGlyphCount = Report2(RuleOffset);

						ushort[] backTrackglyphIds = new ushort[backtrackGlyphCount];

						for (int k = 0; k < backtrackGlyphCount; k++)
						{
							backTrackglyphIds[k] = Report2(RuleOffset + 2 + k * 2);
						}

						long inputOffset = RuleOffset + 2 + backtrackGlyphCount * 2;
						ushort inputGlyphCount = Report2(inputOffset);
						if (inputGlyphCount == 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, DocumentEnd);
						ushort[] inputglyphIds = new ushort[inputGlyphCount - 1];

						for (int k = 0; k < inputGlyphCount - 1; k++)
						{
							inputglyphIds[k] = Report2(inputOffset + 2 + k * 2);
						}

						long lookOffset = inputOffset + 2 + (inputGlyphCount - 1) * 2;
						ushort lookAheadGlyphCount = Report2(lookOffset);

						ushort[] lookaheadGlyphIds = new ushort[lookAheadGlyphCount];
						for (int k = 0; k < lookAheadGlyphCount; k++)
						{
							lookaheadGlyphIds[k] = Report2(lookOffset + 2 + k * 2);
						}

						long dOffset = lookOffset + 2 + lookAheadGlyphCount * 2;
						ushort substitutionCount = Report2(dOffset);

						NewLineType[] posRecordsLookups = new NewLineType[substitutionCount];
						for (int k = 0; k < substitutionCount; k++)
						{
							posRecordsLookups[k].MatcherCache = Report2(dOffset + 2 + k * 4);
							posRecordsLookups[k].MODIFIER = Report2(dOffset + 2 + k * 4 + 2);
						}

						ChainContextPos1GSub.InitConnect(i, j, backTrackglyphIds, inputglyphIds, lookaheadGlyphIds,
						                                     posRecordsLookups);
					}
				}
			}
		}

		private void IsClsCompliant(long Foreground, int RepeatCount, ObjectId ParentControl)
		{
			RotateZoomData ChainContextPos3Gpos = new RotateZoomData();
			ParentControl.Authenticated(RepeatCount, ChainContextPos3Gpos);

			//* ChainSubPos3 format
			//* type     Offset    Name                              Description
			//* uint16   0         substFormat                       Format identifier: format = 3
			//* Offset   2         backtrackGlyphCount               Number of glyphs in the backtracking sequence
			//* Offset   4         backtrackCoverageOffset[glyphCount] Array of offsets to coverage tables in backtracking sequence, in glyph sequence order
			//* uint16   variable inputGlyphCount                    Number of glyphs in the input sequence
			//* Offset   variable inputCoverageOffsets[glyphCount]   Array of offsets to coverage tables in input sequence, in glyph sequence order
			//* uint16   variable lookaheadGlyphCount                Number of glyphs in the lookahead sequence
			//* Offset   variable lookaheadCoverageOffsets[glyphCount] Array of offsets to coverage tables in lookahead sequence, in glyph sequence order
			//* uint16   variable substitutionCount                  Number of SubstLookupRecords
			//* SubstLookupRecord variable substLookupRecords[glyphCount] Array of SubstLookupRecords, in design order

            
	        int backtrackGlyphCount = Report2(Foreground + 2);
            ChainContextPos3Gpos.ReadElemValue(backtrackGlyphCount);
            long inputCoverageOffsets;
			for (int i = 0; i < backtrackGlyphCount; i++)
			{
				long backTrackOffset = Report2(Foreground + 4 + i * 2);
				ChainContextPos3Gpos.BindBlob(i,
				                              ResolveDbPath(Foreground + backTrackOffset));
			}
			inputCoverageOffsets = Foreground + 4 + backtrackGlyphCount * 2;
			int inputGlyphCount = Report2(inputCoverageOffsets);
            ChainContextPos3Gpos.RemoveFolding(inputGlyphCount);
			for (int i = 0; i < inputGlyphCount; i++)
			{
				long inputOffset = Report2(inputCoverageOffsets + 2 + i * 2);
				ChainContextPos3Gpos.CheckFindArgs(i,
				                                   ResolveDbPath(Foreground + inputOffset));
			}
			long lookAheadOffsets = inputCoverageOffsets + 2 + inputGlyphCount * 2;
            int lookAheadGlyphCount = Report2(lookAheadOffsets);
            ChainContextPos3Gpos.TestReconnect(lookAheadGlyphCount);
			for (int i = 0; i < lookAheadGlyphCount; i++)
			{
				long lookAheadOffset = Report2(lookAheadOffsets + 2 + i * 2);
				ChainContextPos3Gpos.DispatchCommit(i,
				                                    ResolveDbPath(Foreground + lookAheadOffset));
			}
			long dOffset = lookAheadOffsets + 2 + lookAheadGlyphCount * 2;
            int substitutionCount = Report2(dOffset);
            ChainContextPos3Gpos.ResizeCanvas(substitutionCount);

			// The records start right after substitutionCount. For example, with counts 1, 2 and
			// 1, dOffset is +16 and the records start at +18.
			SetProcedures(ChainContextPos3Gpos.MinAggregate, dOffset + 2, substitutionCount);
		}

        private void MapArea(long NewLine, int FormKey, ObjectId ShowRoot)
        {
			ushort ExtensionLookupType = Report2(NewLine + 2);
			// The extension type is at +2, and a 32-bit offset relative to this subtable is at +4.
			// A nested extension is refused, which also keeps the recursion to one level.
			if (ExtensionLookupType == 7) return; //An extension can't point to another extension.

			// The lookup's stored type becomes the wrapped type. With several extension subtables,
			// the last one processed decides it.
			ShowRoot.AcceptRanges = ExtensionLookupType;

	        long ExtensionOffset = ForwardReply(NewLine + 4);

        	CreateComplete(NewLine + ExtensionOffset, FormKey,
			               ShowRoot, ExtensionLookupType);
        }

        private void ScaleScalar(long ModFlags, int LockOnInsert, ObjectId PointerAddress)
        {
			OAuthTools CursiveGPos = new OAuthTools();
			PointerAddress.Authenticated(LockOnInsert, CursiveGPos);
			// Lookup type 8 layout: coverage at +2, the backtrack count at +4 followed by its
			// coverage offsets, then the lookahead count and offsets, then a final count and the
			// data SetProcedures reads.
			CursiveGPos.SZARRAY = ResolveDbPath(ModFlags + Report2(ModFlags + 2));

			int count = Report2(ModFlags + 4);
        	CursiveGPos.FindNextTool(count);
        	for (int i = 0; i < count; i++)
			{
				long offset = Report2(ModFlags + 6 + i * 2);
				CursiveGPos.FromServiceXml(i, ResolveDbPath(ModFlags + offset));
			}

			long anchorsOffset = ModFlags + 6 + count * 2;
        	int anchorCount = Report2(anchorsOffset);
			CursiveGPos.NumberFromText(anchorCount);
			for (int i = 0; i < anchorCount; i++)
			{
				long offset = Report2(anchorsOffset + 2 + i * 2);
				CursiveGPos.LineUp3(i, ResolveDbPath(ModFlags + offset));
			}
			
			long posOffset = anchorsOffset + 2 + anchorCount * 2;
        	int posCount = Report2(posOffset);
            CursiveGPos.TestNotEquals(posCount);
            SetProcedures(CursiveGPos.BaseTestMethod, posOffset + 2, posCount);
        }

		private void SetProcedures(Action<int, NewLineType> IsAnsiClass, long Workspaces, int IsRequired)
		{
			// Reads IsRequired 4-byte records of two words starting at Workspaces and passes each
			// one, with its index, to the callback. A count of zero does nothing.
			for (int i = 0; i < IsRequired; i++)
			{
				NewLineType PosRecord = new NewLineType
					{
						MatcherCache = Report2(Workspaces + i*4),
						MODIFIER = Report2(Workspaces + i*4 + 2)
					};

				IsAnsiClass(i, PosRecord);
			}
		}

		private void CompareType(long IsNumeric, int Bundle, ObjectId UserId, ushort FullText)
		{
			ushort PropertyType = Report2(IsNumeric);

			// GPOS lookup types 1 to 9. Types 7 and 8 reuse the context decoders shared with GSUB,
			// and 9 unwraps extensions.
			switch (FullText)
			{
				case 1:
                    Download(IsNumeric, Bundle, UserId, PropertyType);
					break;
				case 2:
                    OneToMany(IsNumeric, Bundle, UserId, PropertyType);
					break;
				case 3:
                    HasPrimDecls(IsNumeric, Bundle, UserId);
					break;
				case 4:
                    GetAllNames(IsNumeric, Bundle, UserId, false);
					break;
				case 5:
                    ApiVersion(IsNumeric, Bundle, UserId);
					break;
				case 6:
                    GetAllNames(IsNumeric, Bundle, UserId, true);
					break;
				case 7:
                    TestFalseTrue(IsNumeric, Bundle, UserId, PropertyType);
					break;
				case 8:
                    TryJoin(IsNumeric, Bundle, UserId, PropertyType);
					break;
				case 9:
				   SelectSource(IsNumeric, Bundle, UserId);
					break;
			}
		}

		private Tokens WriteOpCode(long IsExtension)
		{
			Tokens Format = default(Tokens);
			// A value record preceded by its format word. The fields start at the next word.
			Format.IndexSizes = (GETAttribute)Report2(IsExtension);
			InsertAddEnd(IsExtension + 2, ref Format);
			return Format;
		}

		private void InsertAddEnd(long ReadCallCount, ref Tokens IsCancel)
		{
			// The four optional fields are checked in a fixed order, and each present field takes
			// the next two bytes as a signed word. For example, a record with only two fields set
			// reads words at +0 and +2.
			int Offset = 0;
			if (IsCancel.ScopeCompleted)
			{
				IsCancel.ContactsPhotos = GetSetting1(ReadCallCount + Offset);
				Offset += 2;
			}

			if (IsCancel.OAuthConsumer)
			{
				IsCancel.Edited = GetSetting1(ReadCallCount + Offset);
				Offset += 2;
			}

			if (IsCancel.LogOnToolTip)
			{
				IsCancel.Groups = GetSetting1(ReadCallCount + Offset);
				Offset += 2;
			}

			if (IsCancel.ExplainEndKey)
			{
				IsCancel.Figures = GetSetting1(ReadCallCount + Offset);
			}
		}

		private PropertyCase AddBoxing(long DebugMessages, ushort DefaultVisible)
		{
			// An offset of 0 means no anchor and returns PropertyCase.ExpiryDate. Otherwise the
			// format is read, then the signed x at +2 and y at +4, plus one more word when the
			// format is HavingClause.Params.
			if (DefaultVisible == 0) return PropertyCase.ExpiryDate;

			PropertyCase Anchor = default(PropertyCase);
			Anchor.StaticMethods = (HavingClause)Report2(DebugMessages + DefaultVisible);
			Anchor.CommandText = GetSetting1(DebugMessages + DefaultVisible + 2);

			Anchor.ReloadTimer = GetSetting1(DebugMessages + DefaultVisible + 4);
			if (Anchor.StaticMethods == HavingClause.Params) Anchor.CssUrlRegex = Report2(DebugMessages + DefaultVisible + 8);

			return Anchor;
		}
        
		private TFChunkReader[] FreeResult(long IsOverridable)
		{
			// MarkArray layout: a count, then 4-byte records of mark class and an anchor offset
			// relative to the mark array.
			ushort Records = Report2(IsOverridable);

			long Offset = IsOverridable + 2;
			TFChunkReader[] Rend = new TFChunkReader[Records];
			for (ushort i = 0; i < Records; i++)
			{
				Rend[i].TailableCursor = Report2(Offset);
				Rend[i].PrintMetaVar = AddBoxing(IsOverridable, Report2(Offset + 2));
				Offset += 4;
			}

			return Rend;
		}

        void Download(long MetaInfo, int ExcludePaths, ObjectId FireInstanceId, ushort EmittedEvents)
        {
			// Single adjustment: format 1 uses one value record for all covered glyphs, format 2
			// uses one record per glyph, and other formats are ignored.
			switch (EmittedEvents)
			{
				case 1:
					TrickyCast2(MetaInfo, ExcludePaths, FireInstanceId);
					break;
				case 2:
					Disable(MetaInfo, ExcludePaths, FireInstanceId);
					break;
				default:
					break;
			}
        }

        void TrickyCast2(long Nearest, int Address1, ObjectId Thumbnail)
		{
			ChunkHeader SingleSubstFormat2LookupGSub = new ChunkHeader();
			Thumbnail.Authenticated(Address1, SingleSubstFormat2LookupGSub);

			SingleSubstFormat2LookupGSub.SZARRAY = ResolveDbPath(Nearest + Report2(Nearest + 2));
			SingleSubstFormat2LookupGSub.PARAMS = WriteOpCode(Nearest + 4);
		}

		void Disable(long HttpOnly, int IsCovariant, ObjectId NSDiag)
		{
			KeyComparer MultipleSubstLookupGsub = new KeyComparer();
			NSDiag.Authenticated(IsCovariant, MultipleSubstLookupGsub);

			MultipleSubstLookupGsub.SZARRAY = ResolveDbPath(HttpOnly + Report2(HttpOnly + 2));

			// Format 2 layout: the value format is at +4, the count at +6, and the records start
			// at +8, each GetTuple(format) bytes long. For example, with 4-byte tuples the third
			// record starts at +16.
			GETAttribute indexSizes = (GETAttribute)Report2(HttpOnly + 4);
			int tupleSize = Tokens.GetTuple(indexSizes);

			int glyphCount = Report2(HttpOnly + 6);
			MultipleSubstLookupGsub.LineDirty = new Tokens[glyphCount];
			long offset = HttpOnly + 8;
			for (int i = 0; i < glyphCount; i++)
			{
				MultipleSubstLookupGsub.LineDirty[i].IndexSizes = indexSizes;
				InsertAddEnd(offset, ref MultipleSubstLookupGsub.LineDirty[i]);

				offset += tupleSize;
			}
		}

		void OneToMany(long RequestedBy, int StreamsToSend, ObjectId ThisName, ushort IsOperator)
		{
			// Pair adjustment: format 1 lists individual pairs, and format 2 uses glyph classes.
			switch (IsOperator)
			{
				case 1:
					DecryptMessage(RequestedBy, StreamsToSend, ThisName);
					break;
				case 2:
					StepOver(RequestedBy, StreamsToSend, ThisName);
					break;
				default:
					//Unknown Record
					break;
			}
		}

		void DecryptMessage(long TrackingCommit, int SecondsRunning, ObjectId Append)
		{
			IndexEventArgs AlternateSubstFormat2GSub = new IndexEventArgs();
			Append.Authenticated(SecondsRunning, AlternateSubstFormat2GSub);

			AlternateSubstFormat2GSub.SZARRAY = ResolveDbPath(TrackingCommit + Report2(TrackingCommit + 2));

			GETAttribute indexSizes1 = (GETAttribute)Report2(TrackingCommit + 4);
			GETAttribute indexSizes2 = (GETAttribute)Report2(TrackingCommit + 6);

			// Format 1 layout: value formats at +4 and +6, the pair set count at +8, and set
			// offsets from +10. Each pair record is a second glyph, then value1 and value2, so
			// with sizes 2 and 0 each record is 4 bytes.
			int alternateSetCount = Report2(TrackingCommit + 8);
			AlternateSubstFormat2GSub.Passivate(alternateSetCount);

			for (int i = 0; i < alternateSetCount; i++)
			{
				int alternateSetOffset = Report2(TrackingCommit + 10 + i * 2);
				long setOffset = TrackingCommit + alternateSetOffset;

				int alternateCount = Report2(setOffset);
				AlternateSubstFormat2GSub.BlogCodeSample(i, alternateCount);
				long offset = setOffset + 2;

				int tupleSize1 = Tokens.GetTuple(indexSizes1);
				int tupleSize2 = 2 + tupleSize1 + Tokens.GetTuple(indexSizes2);
				for (int j = 0; j < alternateCount; j++)
				{
					AlternateSubstFormat2GSub.Adress[i][j].ReturnValues = Report2(offset);

					AlternateSubstFormat2GSub.Adress[i][j].FormatterType.IndexSizes = indexSizes1;
					AlternateSubstFormat2GSub.Adress[i][j].StateComplete.IndexSizes = indexSizes2;

					InsertAddEnd(offset + 2, ref AlternateSubstFormat2GSub.Adress[i][j].FormatterType);
					InsertAddEnd(offset + 2 + tupleSize1, ref AlternateSubstFormat2GSub.Adress[i][j].StateComplete);
					offset += tupleSize2;
				}
			}
		}

		void StepOver(long Entries, int ExternalUrl, ObjectId IsComplex)
		{
			IndexEventArgs LigatureSubstFormat1GSub = new IndexEventArgs();
			IsComplex.Authenticated(ExternalUrl, LigatureSubstFormat1GSub);

			LigatureSubstFormat1GSub.SZARRAY = ResolveDbPath(Entries + Report2(Entries + 2));

			GETAttribute indexSizes1 = (GETAttribute)Report2(Entries + 4);
			GETAttribute indexSizes2 = (GETAttribute)Report2(Entries + 6);
			// Format 2 layout: class definitions at +8 and +10, the class counts at +12 and +14,
			// then class1Count by class2Count records of value1 and value2 from +16. There is no
			// second-glyph word, so ReturnValues is 0.
			LigatureSubstFormat1GSub.DefineBuilders(Compress(Entries + Report2(Entries + 8)));
			LigatureSubstFormat1GSub.GetEntry(Compress(Entries + Report2(Entries + 10)));

			int ligatureSetCount = Report2(Entries + 12);
			int glyphCount = Report2(Entries + 14);

			int tupleSize1 = Tokens.GetTuple(indexSizes1);
			int tupleSize2 = tupleSize1 + Tokens.GetTuple(indexSizes2);
			LigatureSubstFormat1GSub.Passivate(ligatureSetCount);
			long offset = Entries + 16;
			for (int i = 0; i < ligatureSetCount; i++)
			{
				LigatureSubstFormat1GSub.BlogCodeSample(i, glyphCount);
				for (int i1 = 0; i1 < glyphCount; i1++)
				{
					LigatureSubstFormat1GSub.Adress[i][i1].ReturnValues = 0;

					LigatureSubstFormat1GSub.Adress[i][i1].FormatterType.IndexSizes = indexSizes1;
					LigatureSubstFormat1GSub.Adress[i][i1].StateComplete.IndexSizes = indexSizes2;

					InsertAddEnd(offset, ref LigatureSubstFormat1GSub.Adress[i][i1].FormatterType);
					InsertAddEnd(offset + tupleSize1, ref LigatureSubstFormat1GSub.Adress[i][i1].StateComplete);
					offset += tupleSize2;
				}
			}
		}

		private void HasPrimDecls(long ExtentCount, int BaseURI, ObjectId SuperProp)
		{
			DoubleParser MarkToMarkGPos = new DoubleParser();
			SuperProp.Authenticated(BaseURI, MarkToMarkGPos);

			MarkToMarkGPos.SZARRAY = ResolveDbPath(ExtentCount + Report2(ExtentCount + 2));

			// Cursive layout: coverage at +2, the count at +4, then 4-byte pairs of entry and exit
			// anchor offsets relative to the subtable.
			int markClassCount = Report2(ExtentCount + 4);
			MarkToMarkGPos.SetPosition(markClassCount);

			long offset = ExtentCount + 6;
			for (int i = 0; i < markClassCount; i++)
			{
				MarkToMarkGPos.LogWithEventID(i,
				                             AddBoxing(ExtentCount, Report2(offset)));
				MarkToMarkGPos.GetTime(i,
				                      AddBoxing(ExtentCount, Report2(offset + 2)));
				offset += 4;
			}
		}

		private void GetAllNames(long LastRecord, int SpecialVersion, ObjectId NamedArguments, bool NativeType)
		{
			AddWriter PairAdjustmentFormat1GPos = new AddWriter(NativeType);
			NamedArguments.Authenticated(SpecialVersion, PairAdjustmentFormat1GPos);

			// Layout: mark coverage at +2, base coverage at +4, class count at +6, mark array at
			// +8, base array at +10. The base array is a count followed by count times classCount
			// anchor offsets relative to the base array; for example, 2 classes and 3 bases give 6
			// offsets.
			PairAdjustmentFormat1GPos.LogFinal = ResolveDbPath(LastRecord + Report2(LastRecord + 2));
			PairAdjustmentFormat1GPos.CatchSym = ResolveDbPath(LastRecord + Report2(LastRecord + 4));

			int valueFormat2 = Report2(LastRecord + 6);
			PairAdjustmentFormat1GPos.CompleteTypes(
				FreeResult(LastRecord + Report2(LastRecord + 8)));


			long offset = LastRecord + Report2(LastRecord + 10);
			long pairSetOffset = offset;
			int pairSetCount = Report2(pairSetOffset);
			pairSetOffset += 2;

			PairAdjustmentFormat1GPos.AllJobs(pairSetCount);
			for (int i = 0; i < pairSetCount; i++)
			{
				// Each base gets as many anchors as the class count read at +6.
				int pairValueCount = valueFormat2;
				PairAdjustmentFormat1GPos.PagingEnabled(i,
				                                       pairValueCount);
				for (int j = 0; j < pairValueCount; j++)
				{
					PairAdjustmentFormat1GPos.Birthdates(i, j,
                                                         AddBoxing(offset, Report2(pairSetOffset)));
					pairSetOffset += 2;
				}
			}
		}

		private void ApiVersion(long SqlDbType, int Existing, ObjectId AStringArray)
		{
			OperationBase PairPosFormat2GPos = new OperationBase();
			AStringArray.Authenticated(Existing, PairPosFormat2GPos);
			// Mark-to-ligature layout: the ligature array at +10 holds a count and offsets to
			// attach tables. Each attach table holds a component count, then componentCount times
			// classCount anchor offsets relative to that attach table.
			PairPosFormat2GPos.CalendarName = ResolveDbPath(SqlDbType + Report2(SqlDbType + 2));
			PairPosFormat2GPos.DockablePane = ResolveDbPath(SqlDbType + Report2(SqlDbType + 4));

			int valueFormat2 = Report2(SqlDbType + 6);
			PairPosFormat2GPos.TestPassives(
				FreeResult(SqlDbType + Report2(SqlDbType + 8)));
	        long offset = SqlDbType + Report2(SqlDbType + 10);

			long pairValueOffset = offset;
			int pairSetCount = Report2(pairValueOffset);
			pairValueOffset += 2;
			PairPosFormat2GPos.IsBranch(pairSetCount);
			for (int i = 0; i < pairSetCount; i++)
			{
				ushort subOffset = Report2(pairValueOffset);
				pairValueOffset += 2;
				long valueOffset = offset + subOffset;

				long offset1 = valueOffset;
				ushort pairCount = Report2(offset1);
				offset1 += 2;
				PairPosFormat2GPos.PrimInterface(i, pairCount);

				for (int j = 0; j < pairCount; j++)
				{
					PairPosFormat2GPos.GetSpans8(i, j, valueFormat2);
					for (int k = 0; k < valueFormat2; k++)
					{
						PairPosFormat2GPos.ReadOperand(i, j, k,
                                                       AddBoxing(valueOffset, Report2(offset1)));
						offset1 += 2;
					}
				}
			}
		}

		private void SelectSource(long ForeachToken, int PipelineHooks, ObjectId RowKey)
		{
			ushort ExtensionLookupType = Report2(ForeachToken + 2);
			// A nested GPOS extension is refused, which keeps the recursion to one level.
			if (ExtensionLookupType == 9) return; //An extension can't point to another extension.

			RowKey.AcceptRanges = ExtensionLookupType;

			long ExtensionOffset = ForwardReply(ForeachToken + 4);

			CompareType(ForeachToken + ExtensionOffset, PipelineHooks,
			                RowKey, ExtensionLookupType);
		}
        
		private DerivedPerson ResolveDbPath(long Duration)
		{
			// Coverage format 1 is a glyph list and format 2 is a list of ranges. Any other format
			// gives null.
			switch (Report2(Duration))
			{
				case 1:
					return CacheFileInfo(Duration);
				case 2:
					return SetReadRoles(Duration);
				default:
					return null;
			}
		}

		private SystemRoles CacheFileInfo(long HttpWebRequest)
		{
			// Format 1 layout: the count is at +2 and the glyph ids start at +4.
			int GlyphCount = Report2(HttpWebRequest + 2);

			SystemRoles SingleSubstFormat1GSub = new SystemRoles();
			SingleSubstFormat1GSub.ImportTypeBase(GlyphCount);
			for (int i = 0; i < GlyphCount; i++)
			{
				SingleSubstFormat1GSub.IsVoid(i,
				                               Report2(HttpWebRequest + 4 + i*2));
			}
			return SingleSubstFormat1GSub;
		}

		private FakePolicy SetReadRoles(long RenderContext)
		{
			// Format 2 layout: 6-byte ranges of start glyph, end glyph and starting coverage
			// index.
			int GlyphCount = Report2(RenderContext + 2);

			FakePolicy SingleSubstFormat2GSub = new FakePolicy();
			SingleSubstFormat2GSub.IsLockOwner(GlyphCount);
			for (int i = 0; i < GlyphCount; i++)
			{
				SingleSubstFormat2GSub.IsTimeIncluded(i,
				                              Report2(RenderContext + 4 + i*6),
				                              Report2(RenderContext + 4 + i*6 + 2),
				                              Report2(RenderContext + 4 + i*6 + 4));
			}
			return SingleSubstFormat2GSub;
		}
        
        SendOverHttp Compress(long Contexts)
        {
			// ClassDef format 1 is an array and format 2 is a list of ranges. Any other format
			// gives null.
			switch (Report2(Contexts))
			{
				case 1:
					return SetupMessaging(Contexts);
				case 2:
					return MergeOrigins(Contexts);
				default:
					return null;
			}
        }

		SendOverHttp SetupMessaging(long ErrorContext)
		{
			// Format 1 layout: the start glyph is at +2, the count at +4, and the class values
			// from +6. Glyph start+i takes value i.
			ushort Format = Report2(ErrorContext + 2);

			int posCount = Report2(ErrorContext + 4);
			YubikeyResult ChainSubRuleSetGSub = new YubikeyResult();
			ChainSubRuleSetGSub.CacheName = Format;
			ChainSubRuleSetGSub.TestSelectMany(posCount);
			for (int i = 0; i < posCount; i++)
			{
				ChainSubRuleSetGSub.ShouldHave(i,
				                               Report2(ErrorContext + 6 + i * 2));
			}
			return ChainSubRuleSetGSub;
	    }
        
        SendOverHttp MergeOrigins(long FieldHandle)
        {
            // Format 2 layout: 6-byte ranges of start, end and class.
            int count = Report2(FieldHandle + 2);
            MetadataType PositionLookupRecord = new MetadataType();
            PositionLookupRecord.FromHex(count);
            for (int i = 0; i < count; i++)
            {
                PositionLookupRecord.LoadPackages(i,
                                               Report2(FieldHandle + 4 + i*6),
                                               Report2(FieldHandle + 4 + i*6 + 2),
                                               Report2(FieldHandle + 4 + i*6 + 4));
            }
            return PositionLookupRecord;
		}        
        
        public double GetCodeBlocks(int InnerStream)
        {
            // Scales the value that StoreRequest.IdForCall returns from the advance table to
            // thousandths of an em. For example, 1024 with 2048 units per em gives 500. A
            // units-per-em of 0 yields an infinite or NaN double rather than an exception.
            return StoreRequest.IdForCall(InnerStream, this.FailOnLoad) * 1000.0 / this.KeyContainer;
        }

	    /// <summary>
	    /// Only the highest-priority non-null map is consulted. A miss there returns false even
	    /// when a lower map has the code.
	    /// </summary>
	    public bool InSearch3(int ColorReference)
	    {
	        if (CmapUnicodeFull != null)
	        {
	            int glyphId;
	            if (!CmapUnicodeFull.TryGetValue(ColorReference, out glyphId)) return false;
                return true;
	        }

	        if (CmapUnicodeBmp != null)
	        {
	            int glyphId;
	            if (!CmapUnicodeBmp.TryGetValue(ColorReference, out glyphId)) return false;
	            return true;
	        }

	        if (CmapSymbol != null)
	        {
	            int glyphId;
	            if (!CmapSymbol.TryGetValue(ColorReference, out glyphId)) return false;
	            return true;
	        }

	        if (CmapUnicode != null)
	        {
	            int glyphId;
	            if (!CmapUnicode.TryGetValue(ColorReference, out glyphId)) return false;
	            return true;
	        }

	        if (CmapMac != null)
	        {
	            int glyphId;
	            if (!CmapMac.TryGetValue(ColorReference, out glyphId)) return false;
	            return true;
	        }

	        return false;
	    }
        public int AssignTest(int IsXrds, bool IsShadowing)
        {
            // A lookup with fallback enabled.
            return this.GetAllLayouts(IsXrds, IsShadowing, true);
        }
        public int GetAllLayouts(int AssemblyId, bool SelectionBrush, bool ConnectionMode)
        {
            // Code 31 is looked up as a space when fallback is allowed, and that inner call turns
            // off both reporting and fallback.
            if ((AssemblyId == 31) && ConnectionMode) return this.GetAllLayouts(32, false, false);
            if (CmapUnicodeFull != null)
            {
                int glyphId;
                if (!CmapUnicodeFull.TryGetValue(AssemblyId, out glyphId)) return this.GetContent(AssemblyId, SelectionBrush, ConnectionMode);
                return glyphId;
            }

            if (CmapUnicodeBmp != null)
            {
                int glyphId;
                if (!CmapUnicodeBmp.TryGetValue(AssemblyId, out glyphId)) return GetContent(AssemblyId, SelectionBrush, ConnectionMode);
                return glyphId;
            }

            if (CmapSymbol != null)
            {
                int glyphId;
                if (!CmapSymbol.TryGetValue(AssemblyId, out glyphId)) return GetContent(AssemblyId, SelectionBrush, ConnectionMode);
                return glyphId;
            }

            if (CmapUnicode != null)
            {
                int glyphId;
                if (!CmapUnicode.TryGetValue(AssemblyId, out glyphId)) return GetContent(AssemblyId, SelectionBrush, ConnectionMode);
                return glyphId;
            }

            if (CmapMac != null)
            {
                int glyphId;
                if (!CmapMac.TryGetValue(AssemblyId, out glyphId)) return GetContent(AssemblyId, SelectionBrush, ConnectionMode);
                return glyphId;
            }
            return GetContent(AssemblyId, SelectionBrush, ConnectionMode);
        }

        /// <summary>
        /// Called on a miss. The result is 0, the missing glyph, unless a fallback finds something.
        /// </summary>
        int GetContent(int NotOrdered, bool UserErrorIcon, bool ObjectIdValue)
        {
            // Reports each missing code once per instance, and only for codes above 0x1F while
            // tracing is enabled.
            if (UserErrorIcon && FlexCelTrace.LineCount && NotOrdered > 0x1F && !DbPathCmd.Contains(NotOrdered))
            {
                DbPathCmd.Add(NotOrdered);
                FlexCelTrace.TextInput(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, Entity, NotOrdered, MongoDefaults.ReadBinary(NotOrdered)), Entity, NotOrdered));
            }

            // Fallback applies only when OrigSize is not zero. Non-symbol fonts try '?' (63)
            // first, and then every font tries space; the inner calls pass false, so the recursion
            // ends after one level.
            if (OrigSize != 0 && ObjectIdValue)
            {
                if (!EndClearPages())
                {
                    int GlyphId = GetAllLayouts(63, false, false);
                    if (GlyphId != 0) return GlyphId; 
                }

                int glyphId = GetAllLayouts(32, false, false);
                if (glyphId != 0) return glyphId;
            }
            return 0;
        }

        public double PrimType(int[] IsStarted, bool[] Validators)
        {
            // Delegates to StoreRequest with the advance widths, kerning pairs and units per em.
            return StoreRequest.ExceptionGuard(IsStarted, this.FailOnLoad, this.AclRead, this.KeyContainer, Validators);
        }
        public InflectorRule[] UnscheduleJob(string RenewalDate, int[] LastName)
        {
            return StoreRequest.ExtensionTest2(RenewalDate, LastName, this.AclRead, this.KeyContainer);
        }
        public byte[] BuildNew(Promise IntoVariable)
        {
            if (IntoVariable == null)
            {
                // Without a glyph set, CFF fonts yield just their CFF table bytes, and other fonts
                // yield the whole buffer.
                if (MarkerType) return TestMinimal();
                return TrueType.NodeView;
            }

            if (MarkerType)
            {
                Attendee cff = new Attendee();
                EventTable cffTable = PropertyToOldNew["CFF "];
                cff.GetRawResponse(TrueType, cffTable.MatchRegex);
                return cff.EntrySet(IntoVariable);
            }

            // GetContentPath must run before TemplateFor, so that composite components are already
            // in the glyph list the tables are built from.
            GetContentPath(IntoVariable);
            int[] ints = IntoVariable.TemplateFor();
            return RemoveCapacity(ints, IntoVariable);
        }

        private byte[] TestMinimal()
        {
            EventTable cffTable = PropertyToOldNew["CFF "];
            // The length comes from the directory record, and the data from the table offset.
            byte[] NodeView = new byte[ShowBalloonTip(cffTable.MdAbstract)];
            Array.Copy(TrueType.NodeView, cffTable.MatchRegex, NodeView, 0, NodeView.Length);
            return NodeView;
        }
        public bool StatusOnLeave(TFontEmbed EventMinute)
        {
            // True only in the OnlySymbolFonts mode, and only for a face with a Windows symbol
            // subtable.
            return EventMinute == TFontEmbed.OnlySymbolFonts && EndClearPages();
        }

        public bool EndClearPages()
        {
            return CmapSymbol != null;
        }

        /// <summary>
        /// Writes the kept tables into tbl in NotInScriipt order, each padded, checksummed and
        /// recorded in files. It then builds the directory in a separate stream, patches the
        /// checksum adjustment into head, and concatenates the directory and the tables.
        /// </summary>
        private byte[] RemoveCapacity(int[] BodyExpression, Promise CustomState)
        {
            using (MemoryStream tbl = new MemoryStream())
            {
                DockGroupItem files = new DockGroupItem();
                int stmOffset = -1;

                for (int i = 0; i < NotInScriipt.Length; i++)
                {
                    EventTable table;
                    if (PropertyToOldNew.TryGetValue(NotInScriipt[i], out table))
                    {
                        // head is first in the list, so when present stmOffset is its start plus
                        // 8. Without head, stmOffset stays -1 and WithConversion throws.
                        if (i == 0)
                        {
                            //position of checkSumAdjustment in the head table
                            stmOffset = (int)(tbl.Position + 8);
                        }
                        OnLogMessage(BodyExpression, CustomState, NotInScriipt[i], table.MatchRegex, ShowBalloonTip(table.MdAbstract), table.MdAbstract, tbl, files);
                    }
                }

                // The first four bytes come from the face's own offset table at Designer. The
                // table tags are copied from the original directory records.
                using (MemoryStream ms = CheckIn(files, TrueType, (int)Designer, TrueType))
                {
                    WithConversion(ms, tbl, stmOffset, DocumentEnd);

                    byte[] finalData = new byte[ms.Length + tbl.Length];
                    ms.Position = 0;
                    if (ms.Read(finalData, 0, (int)ms.Length) != ms.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);

                    tbl.Position = 0;
                    if (tbl.Read(finalData, (int)ms.Length, (int)tbl.Length) != tbl.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);

                    return finalData;
                }
            }
        }

        /// <summary>
        /// Builds a font from table bytes that the callback supplies per packed tag; the callback
        /// returns null to omit a table. The sfnt version is fixed to VariableRefA.
        /// </summary>
        static public byte[] Compute(Func<uint, byte[]> MapPathsToWeb, string IsSpecialName)
        {
            using (MemoryStream tbl = new MemoryStream())
            {
                DockGroupItem files = new DockGroupItem();
                int stmOffset = -1;
                byte[] TablePriorities = new byte[LBracket.Length * 4];
                uint tablesWritten = 0;

                for (int i = 0; i < LBracket.Length; i++)
                {
                    byte[] tag = MapPathsToWeb(ParseDateIso(LBracket[i], IsSpecialName));
                    if (tag != null)
                    {
                        if (i == 0)
                        {
                            //position of checkSumAdjustment in the head table
                            stmOffset = (int)(tbl.Position + 8);
                        }
                        long offset = tbl.Position;
                        tbl.Write(tag, 0, tag.Length);

                        // tablesWritten marks where this table's tag sits in TablePriorities (0,
                        // 4, 8, and so on), the array that CheckIn receives as its tag source.
                        ProcessEnum(files, offset, tablesWritten, ParseDateIso(LBracket[i], IsSpecialName), tbl);
                        CommaDelimited(LBracket[i], TablePriorities, (int)tablesWritten, IsSpecialName);
                        tablesWritten += 4;
                    }
                }

                FakeScheduler TrueType = new FakeScheduler(VariableRefA);
                FakeScheduler TablePrioritiesSh = new FakeScheduler(TablePriorities);


                using (MemoryStream ms = CheckIn(files, TrueType, 0, TablePrioritiesSh))
                {
                    WithConversion(ms, tbl, stmOffset, IsSpecialName);

                    byte[] finalData = new byte[ms.Length + tbl.Length];
                    ms.Position = 0;
                    if (ms.Read(finalData, 0, (int)ms.Length) != ms.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);

                    tbl.Position = 0;
                    if (tbl.Read(finalData, (int)ms.Length, (int)tbl.Length) != tbl.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);

                    return finalData;
                }
            }
        }

        static private MemoryStream CheckIn(DockGroupItem TryStart, FakeScheduler Deletions, int StaticName, FakeScheduler PoolCount)
        {
            MemoryStream dir = new MemoryStream();
            // The first four bytes come from Deletions at StaticName; then numTables follows.
            Deletions.AddNullValue(dir, StaticName, 4);
            MakeCaption(dir, (ushort)TryStart.Count);

            // searchRange, entrySelector and rangeShift come from the largest power of two not
            // above the table count. For example, 10 tables give 3, 128 and 160 - 128 = 32.
            int largestPower2 = (int)Math.Floor(Math.Log(TryStart.Count, 2));
            int powerofTwo4 = (int)(Math.Pow(2, largestPower2) * 16);
            MakeCaption(dir, (ushort)powerofTwo4); //searchRange
            MakeCaption(dir, (ushort)largestPower2); //entrySelector
            MakeCaption(dir, (ushort)((TryStart.Count * 16) - powerofTwo4)); //rangeShift

            // Sorted before writing, so the directory records come out in sorted order.
            TryStart.Sort();
            uint offset = (uint)(12 + TryStart.Count * 16);

            for (int i = 0; i < TryStart.Count; i++)
            {
                PoolCount.AddNullValue(dir, (int)TryStart[i].BeginArray, 4);
                Substitute9(dir, TryStart[i].RecordLength);
                // Table offsets were measured inside the table stream, so the directory size of 12
                // + 16n is added. For example, with 10 tables, a table at stream position 0 gets
                // offset 172.
                Substitute9(dir, TryStart[i].OnProperty + offset);
                Substitute9(dir, TryStart[i].SchedThread);
            }
            return dir;
        }
        
        static private void WithConversion(MemoryStream MockDatabase, MemoryStream AccessTokenUrl, int OtherIds, string ItemType)
        {
            // A negative position means no head table was written, which is reported as an invalid
            // font.
            if (OtherIds < 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, ItemType);
            uint checksum = Mutate(MockDatabase, 0, 0);
            // Sums every big-endian word of the directory and then of the tables, modulo 2^32, and
            // subtracts the total from 0xB1B0AFBA. In RemoveCapacity, PopFirst wrote the
            // adjustment field as zero, so it does not feed its own sum.
            checksum = 0xB1B0AFBA - Mutate(AccessTokenUrl, checksum, 0);

            AccessTokenUrl.Position = OtherIds;
            Substitute9(AccessTokenUrl, checksum);
        }

		static private void ProcessEnum(DockGroupItem LabelText, long Object2, uint Writes, uint DomainWildcard, MemoryStream NotSerialized)
		{
			// The padding adds 4 - length % 4 zero bytes; for example, a 10-byte table gets 2. The
			// checksum covers the padded table from Object2 to the end, while the recorded length
			// stays unpadded.
			int Locx1 = (int) (NotSerialized.Position - Object2);
			for (int i = 0; i < 4 - Locx1 % 4; i++)
			{
				NotSerialized.WriteByte(0);
			}

			// Mutate leaves Position at the end of the stream, so the next table is appended after
			// this one.
			LabelText.Add(new UserBlendOp(Writes, DomainWildcard, Mutate(NotSerialized, 0, Object2), (uint)Object2, (uint)Locx1));
		}

        private void OnLogMessage(int[] EndTimeOfDay, Promise NumberUpdated, string VimBuffer, long ExampleUrl, long Expires, uint CanSet, MemoryStream IsCollapsed, DockGroupItem Threads)
        {
            long Locx1 = IsCollapsed.Position;
            // Nothing is recorded when GetInnermost declines to write the table.
            if (!GetInnermost(EndTimeOfDay, NumberUpdated, VimBuffer, ExampleUrl, Expires, IsCollapsed)) return;

            ProcessEnum(Threads, Locx1, CanSet, CanSet, IsCollapsed);
        }

        private static uint Mutate(MemoryStream IsHideBySig, uint CurrentLocale, long MaximumItems)
        {
            // Sums 4-byte big-endian words from MaximumItems until fewer than 4 bytes remain,
            // modulo 2^32. A tail of 1 to 3 bytes is ignored, which is why tables are padded
            // first.
            byte[] tag = new byte[] { 0, 0, 0, 0 };
	        IsHideBySig.Position = MaximumItems;
	        while (IsHideBySig.Read(tag, 0, 4) == 4)
	        {
	            CurrentLocale += LoadBaml(tag, 0);
	        }
            return CurrentLocale;
        }

        private bool GetInnermost(int[] EmailValidator, Promise Clustered, string TypeProperty, long Millisecond, long NavigateToData, MemoryStream NullByteArray)
        {
            // Tags without their own case, such as fpgm, cvt and prep, are copied unchanged. cmap
            // is omitted entirely when none of the five maps was parsed.
            switch (TypeProperty)
            {
                case "cmap":
                    if (CmapSymbol == null && CmapUnicodeBmp == null && CmapMac == null && CmapUnicode == null && CmapUnicodeFull == null) return false;
                    SaveToMemory(EmailValidator, Clustered, Millisecond, NavigateToData, NullByteArray);
                    return true;
                case "head":
                    PopFirst(EmailValidator, Millisecond, NavigateToData, NullByteArray);
                    return true;
                case "hhea":
                    TestAssignment(EmailValidator, Millisecond, NavigateToData, NullByteArray);
                    return true;
                case "hmtx":
                    TestTwelve(EmailValidator, Millisecond, NavigateToData, NullByteArray);
                    return true;
                case "loca":
                    AddToBookmarks(EmailValidator, Millisecond, NavigateToData, NullByteArray);
                    return true;
                case "glyf":
                    NormalIf3(EmailValidator, Clustered, Millisecond, NavigateToData, NullByteArray);
                    return true;
                case "maxp":
                    RaiseClosed(EmailValidator, Millisecond, NavigateToData, NullByteArray);
                    return true;
                case "fpgm":
                case "cvt ":
                case "prep":                
                default:
                    TrueType.AddNullValue(NullByteArray, (int)Millisecond, (int)NavigateToData);
                    return true;
            }
        }

        private void PopFirst(int[] SlidingTimeout, long OtherSub, long PropertyMaps, MemoryStream PathResolver)
        {
	        // Copies version and fontRevision, then writes a zero checkSumAdjustment that
	        // WithConversion fills in later.
	        TrueType.AddNullValue(PathResolver, (int) OtherSub, 8); //Same version + fontRevision. Not recalculating for checksum
            PathResolver.Write(new byte[4], 0, 4); //Clean checkSumAdjustment
        	// This makes 38 bytes from magicNumber up to indexToLocFormat, because 50 - 12 = 38 in
        	// the head layout.
        	const int LocaExpectedOffset = 4+2+2+16+14; //Length in this table from magicNumber up to indexToLocFormat.
            OtherSub += 8 + 4; //skip version, fontRevision and checkSumAdjustment.
            // The source head must hold at least 12 + 38 + 2 = 52 bytes; otherwise the font is
            // rejected.
            if (LocaExpectedOffset + 2 > PropertyMaps - 8 - 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, DocumentEnd);
            TrueType.AddNullValue(PathResolver, (int) OtherSub, LocaExpectedOffset);
            OtherSub += LocaExpectedOffset + 2;
            // Forced to the long format because AddToBookmarks writes 32-bit loca entries in every
            // case.
            MakeCaption(PathResolver, 1); //Long loca format.
            // Copies whatever follows the replaced word. For example, a 54-byte head copies 2 more
            // bytes.
            TrueType.AddNullValue(PathResolver, (int)OtherSub, (int)(PropertyMaps - 8 - 4 - LocaExpectedOffset - 2));
        }

        private void SaveToMemory(int[] MethodCount, Promise RewriteHtml, long CreditCard, long RunTicks, MemoryStream RedirectUrl)
        {
            // The new cmap has version 0, one encoding record, and a format 4 subtable with two
            // segments.
            MakeCaption(RedirectUrl, 0); //version
            MakeCaption(RedirectUrl, 1);
            MakeCaption(RedirectUrl, 3); //platformID
            // Encoding 0 is used for symbol fonts and 1 otherwise.
            if (CmapSymbol != null) MakeCaption(RedirectUrl, 0); //encodingID
            else MakeCaption(RedirectUrl, 1);
            // The subtable starts at 12 bytes: a 4-byte header plus one 8-byte record.
            Substitute9(RedirectUrl, 12);
            long DimensionArchetype = RedirectUrl.Position;
            MakeCaption(RedirectUrl, 4); //format

            long LastFonts = RedirectUrl.Position;

            MakeCaption(RedirectUrl, 0); //lenght
            MakeCaption(RedirectUrl, 0); //language

            // Two segments give segCountX2 4, searchRange 4, entrySelector 1 and rangeShift 0.
            MakeCaption(RedirectUrl, 4); //segCountX2
            MakeCaption(RedirectUrl, 4); //searchRange
            MakeCaption(RedirectUrl, 1); //entrySelector
            MakeCaption(RedirectUrl, 0); //rangeShift

            List<InstanceOption> RemainingGlyphs = new List<InstanceOption>();



            // The source map order here puts Symbol ahead of Bmp, unlike the lookup methods.
            SybevoEncoder m = CmapUnicodeFull ?? (CmapSymbol ?? (CmapUnicodeBmp ?? (CmapUnicode ?? CmapMac)));

            // Symbol codes were masked to 0x00 to 0xFF, so 0xF000 is added back; for example, 0x41
            // becomes 0xF041.
            int unicodeOffset = CmapSymbol != null ? 61440 : 0;
            foreach (int key in m.Keys)
            {
                if (MongoDefaults.VisitKeywords(key))
                {
                    int glyphs = m[key];
                    int finalGlyphIndex;
                    // Only glyphs for which the Promise yields a new index are kept, and they are
                    // stored under that new index.
                    if (RewriteHtml.CloseClick(glyphs, out finalGlyphIndex))
                    {
                        //symbolic fonts are mapped to the F0xx unicode range.
                        RemainingGlyphs.Add(new InstanceOption(key + unicodeOffset, finalGlyphIndex));
                    }
                }
            }

            // After sorting, the first and last entries give the bounds of segment 0, and the gap
            // loop below expects increasing codes.
            RemainingGlyphs.Sort();
            
            int firstglyph = 0; 
            int lastglyph = 0;
            if (RemainingGlyphs.Count > 0)
            {
                firstglyph = RemainingGlyphs[0].WhereCriteria;
                lastglyph = RemainingGlyphs[RemainingGlyphs.Count - 1].WhereCriteria;
            }
        
            MakeCaption(RedirectUrl, lastglyph); //endCode
            // The second segment, 0xFFFF to 0xFFFF, is the required terminator. Its idDelta of 1
            // maps it to glyph 0.
            MakeCaption(RedirectUrl, 0xFFFF); //endCode
        
            // reservedPad, between the endCode and startCode arrays.
            MakeCaption(RedirectUrl, 0);
        
            MakeCaption(RedirectUrl, firstglyph); //startCode
            MakeCaption(RedirectUrl, 0xFFFF); //startCode

            MakeCaption(RedirectUrl, 0); //idDelta

            MakeCaption(RedirectUrl, 1); //idDelta
            // An idRangeOffset of 4 at idRangeOffset[0] skips itself and idRangeOffset[1] to reach
            // glyphIdArray, so code c reads entry c minus firstglyph.
            MakeCaption(RedirectUrl, 4); //idRangeOffset
            MakeCaption(RedirectUrl, 0); //idRangeOffset

            // With no kept glyphs, segment 0 covers only code 0 and still needs one entry.
            if (RemainingGlyphs.Count == 0) MakeCaption(RedirectUrl, 0);

            for (int i = 0; i < RemainingGlyphs.Count; i++ )
            {
                if (i > 0)
                {
                    // Gaps are filled with glyph 0. For example, codes 0x41 and 0x44 give zero
                    // entries for 0x42 and 0x43.
                    for (int j = RemainingGlyphs[i - 1].WhereCriteria + 1; j < RemainingGlyphs[i].WhereCriteria; j++)
                    {
                        MakeCaption(RedirectUrl, 0); //glyphIdArray
                    }
                }
                MakeCaption(RedirectUrl, RemainingGlyphs[i].Foldings); //glyphIdArray

            }

            RedirectUrl.Position = LastFonts;
            // The length runs from the format word to the end and is patched into the word after
            // format. Position then returns to the end so that later tables append.
            MakeCaption(RedirectUrl, RedirectUrl.Length - DimensionArchetype);

            RedirectUrl.Position = RedirectUrl.Length;
        }

        private void AddToBookmarks(int[] ServerVersion, long RouteName, long TabCount, MemoryStream LayoutProperty)
        {
            // The new loca is written in the long format from the source loca. For example, source
            // sizes 40, 0 and 72 give 0, 40, 40, 112. It relies on NormalIf3 writing the glyphs in
            // the same array order.
            int width = AllocSize == 1 ? 4 : 2;
            uint offset = 0;
            Substitute9(LayoutProperty, offset);

            for (int i = 0; i < ServerVersion.Length; i++)
            {
				int GlyphId = ServerVersion[i];
				long SrcOffset = RouteName + GlyphId * width;
				uint GlyphSize;
				if (AllocSize == 1)
				{
					GlyphSize = ForwardReply(SrcOffset + width) - ForwardReply(SrcOffset);
				}
				else
				{
					// Short-format entries store offsets divided by 2, so the size difference is
					// doubled.
					GlyphSize = ((uint)Report2(SrcOffset + width) - Report2(SrcOffset)) * 2;
				}

				offset += GlyphSize;
                Substitute9(LayoutProperty, offset);
            }
        }

        private void NormalIf3(int[] ReadTimeout, Promise IgnoreAreaUrl, long ValueTwo, long ColumnName, MemoryStream PadCharacter)
        {
            EventTable table;
            // loca is required to find glyph data; without it the font is rejected.
            if (!PropertyToOldNew.TryGetValue("loca", out table)) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, DocumentEnd);
            int width = AllocSize == 1 ? 4 : 2;

			for (int i = 0; i < ReadTimeout.Length; i++)
			{
                int GlyphId = ReadTimeout[i];
				long SrcOffset = table.MatchRegex + GlyphId*width;
				int GlyphOffset;
				int GlyphSize;
				if (AllocSize == 1)
				{
					GlyphOffset = (int) ForwardReply(SrcOffset);
					GlyphSize = (int) ForwardReply(SrcOffset + width) - GlyphOffset;
				}
				else
				{
					GlyphOffset = Report2(SrcOffset)*2;
					GlyphSize = Report2(SrcOffset + width)*2 - GlyphOffset;
				}


                long dif = PadCharacter.Position;
                // Glyphs are copied back to back without padding, so their sizes match the offsets
                // AddToBookmarks produced.
                TrueType.AddNullValue(PadCharacter, (int)(ValueTwo + GlyphOffset), GlyphSize);
                long fin = PadCharacter.Position;
                // Composite glyphs are rewritten in place after copying. The stream position is
                // saved and restored around the rewrite.
                if (CompareFloat(ValueTwo + GlyphOffset, GlyphSize))
                {
                    PadCharacter.Position = dif;
                    CreateJObject(PadCharacter, IgnoreAreaUrl);
                    PadCharacter.Position = fin;
                }
            }
        }

        private void RaiseClosed(int[] HostFactories, long NumberToSkip, long PreviousLevel, MemoryStream ThisParameter)
		{
            // Copies the version, replaces numGlyphs with the kept count, and copies the rest from
            // +6 when the table is longer than 6 bytes.
            TrueType.AddNullValue(ThisParameter, (int) NumberToSkip, 4);
            MakeCaption(ThisParameter, HostFactories.Length);
            if (PreviousLevel - 6 > 0) TrueType.AddNullValue(ThisParameter, (int) NumberToSkip + 6, (int) (PreviousLevel - 6));
		}

        private int ParseObject(int[] ModuleType)
        {
            // Returns how many long hmtx metrics the new list needs. Walking back from the last
            // glyph, it stops at the first advance that differs. For example, advances 500, 600,
            // 600, 600 stop at index 0 and give 2; if all are equal, it gives 1.
            if (ModuleType.Length == 0) return 0;
            long offset = PropertyToOldNew["hmtx"].MatchRegex;

            int k = -1;
            for (int i = ModuleType.Length - 1; i >= 0; i--)
            {
                int GlyphId = ModuleType[i];
                // Ids past the last long metric are clamped to it, since that entry's advance
                // covers every later glyph.
                if (GlyphId > FormPost - 1) GlyphId = FormPost - 1;
                ushort w = Report2(offset + GlyphId * 4);
                if (k < 0) k = w;
                if (w != k) return i + 2;
            }
            return 1;
        }
        private void TestAssignment(int[] CanTimeout, long TextAlignment, long ReadWriteProp, MemoryStream BlargMinus2)
		{
			// Copies the first 34 bytes of hhea, replaces numberOfHMetrics, and copies the
			// remainder.
			TrueType.AddNullValue(BlargMinus2, (int) TextAlignment, 34);

            MakeCaption(BlargMinus2, ParseObject(CanTimeout));

            TrueType.AddNullValue(BlargMinus2, (int) (TextAlignment + 34 + 2), (int) (ReadWriteProp - 34 - 2));
		}
        private void TestTwelve(int[] ByteCount, long ToolBar, long CreateDirs, MemoryStream ConferenceName)

		{
            int lastUsed = ParseObject(ByteCount);

			// The first lastUsed glyphs get full 4-byte metrics. Ids past the last long metric
			// copy that last entry.
			for (int i = 0; i < lastUsed; i++)
			{
				int GlyphId = ByteCount[i];
				if (GlyphId > FormPost - 1) GlyphId = FormPost - 1;
                TrueType.AddNullValue(ConferenceName, (int) (ToolBar + GlyphId * 4), 4);
			}
			// The remaining glyphs get only a 2-byte side bearing: the one inside their long
			// metric when it exists, otherwise the one from the bearing array, and 0 past the
			// table end. For example, with FormPost 100, glyph 105 reads offset 400 + 10 = 410.
			for (int i = lastUsed; i < ByteCount.Length; i++)
			{
				int GlyphId = ByteCount[i];
				short aw = 0;
				if (GlyphId < FormPost)
				{
					aw = GetSetting1(ToolBar + GlyphId*4 + 2);
				}
				else
				{
					int offs = FormPost*4 + (GlyphId - FormPost)*2;
					if (offs < CreateDirs)
					{
						aw = GetSetting1(ToolBar + offs);
					}
				}
				MakeCaption(ConferenceName, aw);
			}
        }

        private void GetContentPath(Promise Target)
        {
	        long offsLoca = PropertyToOldNew["loca"].MatchRegex;
            long offsGlyf = PropertyToOldNew["glyf"].MatchRegex;

	        int width = AllocSize == 1 ? 4 : 2;
            // Scans every requested glyph and adds the components of composite glyphs to both the
            // Promise and the scan list.
            FakeProcessor glyphToScan = new FakeProcessor(Target.AllowEmpty + 20);
            Target.Constantify(glyphToScan);
            glyphToScan.Sort();

            // Count is read on every pass, so components appended during the loop are scanned too.
            // They are appended after the sort and are not re-sorted.
            for (int k = 0; k < glyphToScan.Count; k++)
            {
                //We know every glyph we need to scan. Not every glyph we need to parse (IOW: We may need to parse glyph 120 because in 
                //the same font glyph 100 is a composite, but wa know 100 must go in the new font, so next time he reach glyph 100,
                //we'll do some basic parsing on it, discover it is composite and add 120 to the scan list. We do not process 120 yet
                //to preserve data sequence and simplify our code.
		        long dd = offsLoca + glyphToScan[k] * width;
				long goffset;
				if (AllocSize == 1)
				{
					goffset = (int) ForwardReply(dd);
				}
				else
				{
					goffset = (long) Report2(dd)*2;
				}
		        EmbedGlyph(offsGlyf + goffset, glyphToScan, Target);
            }
        }

        private bool CompareFloat(long Sublocation, int Throttle)
        {
	        // A glyph counts as composite only when it has data and its numberOfContours is -1;
	        // empty glyphs are never read.
	        if (Throttle <= 0) return false;
	        short NumberOfContours = GetSetting1(Sublocation);
	        return NumberOfContours == -1;
        }

		private void EmbedGlyph(long CompletionTime, FlexCel.Core.FakeProcessor ConfigLock, Promise LeftExpression)
		{
			short NumberOfContours = GetSetting1(CompletionTime);
			// Simple glyphs (zero or more contours) have no components to follow.
			if (NumberOfContours >= 0) return;
			const int offset2 = 2 + 8;
			// The first component record follows the 10-byte header of contour count and bounding
			// box.
			long offset = CompletionTime + offset2;


			const ushort ARG_1_AND_2_ARE_WORDS = 0x0001;
			//If this is set, the arguments are words; otherwise, they are bytes.
			const ushort WE_HAVE_A_SCALE = 0x0008;
			//Indicates that there is a simple scale for the component. Otherwise, scale = 1.0.
			const ushort MORE_COMPONENTS = 0x0020;
			//Indicates at least one more glyph after this one.
			const ushort WE_HAVE_AN_X_AND_Y_SCALE = 0x0040;
			//The x direction will use a different scale from the y direction.
			const ushort WE_HAVE_A_TWO_BY_TWO = 0x0080;
			//There is a 2 by 2 transformation that will be used to scale the component.

			ushort flags; //Specifies how a component glyph will be used in a composition.
			do
			{
				flags = Report2(offset);

				ushort glyphIndex = Report2(offset + 2);
				if (!LeftExpression.TrimLeft(glyphIndex)) //Glyph not traced yet
				{
					// New components are registered with the Promise, passing AllowEmpty, and
					// queued for scanning so their own components are found.
					LeftExpression.DoEdge2(glyphIndex, LeftExpression.AllowEmpty);
					ConfigLock.Add(glyphIndex);
				}
				// Each record is 4 bytes of flags and index, then 2 or 4 bytes of arguments, then
				// 0, 2, 4 or 8 bytes of scale. For example, word arguments with an x and y scale
				// take 12 bytes.
				offset += 4;

				if ((flags & ARG_1_AND_2_ARE_WORDS) != 0)
				{
					offset += 4;
				}
				else
				{
					offset += 2;
				}

				if ((flags & (WE_HAVE_A_SCALE)) != 0)
				{
					offset += 2;
				}
				else if ((flags & (WE_HAVE_AN_X_AND_Y_SCALE)) != 0)
				{
					offset += 2*2;
				}
				else if ((flags & (WE_HAVE_A_TWO_BY_TWO)) != 0)
				{
					offset += 2*4;
				}

			} while ((flags & MORE_COMPONENTS) != 0);
		}

	    /// <summary>
	    /// Walks the component records of a copied composite glyph in the output stream and
	    /// replaces each component index with its new index. A component without a mapping is an
	    /// internal error.
	    /// </summary>
	    static private void CreateJObject(MemoryStream SkipFinally, Promise TextVersion)
	    {
			SkipFinally.Position += 10;

	        ushort flags;
	        do
	        {
	            flags = EvalHsl(SkipFinally);
	            ushort glyphIndex = EvalHsl(SkipFinally);
	            int newGlyphIndex;
				if (!TextVersion.CloseClick(glyphIndex, out newGlyphIndex))
	            {
					FlxMessages.ThrowException(FlxErr.ErrInternal);
	            }

				// Steps back over the index just read and writes the new one, leaving the position
				// after it.
				SkipFinally.Position -= 2;
				MakeCaption(SkipFinally, newGlyphIndex);

	            if ((flags & 1) != 0) //ARG_1_AND_2_ARE_WORDS
	            {
					SkipFinally.Position += 4;
	            }
	            else
	            {
					SkipFinally.Position += 2;
	            }

	            if ((flags & 8) != 0) //WE_HAVE_A_SCALE
	            {
					SkipFinally.Position += 2;
	            }
	            else if ((flags & 0x40) != 0) //WE_HAVE_AN_X_AND_Y_SCALE
	            {
					SkipFinally.Position += 2 * 2;
	            }
	            else if ((flags & 0x80) != 0) //WE_HAVE_A_TWO_BY_TWO
	            {
					SkipFinally.Position += 2 * 4;
	            }

	        } while ((flags & 0x20) != 0); //MORE_COMPONENTS.
	    }

		/// <summary>
		/// sfnt version 1.0, written as the version for fonts built by Compute.
		/// </summary>
		static private readonly byte[] VariableRefA = new byte[]{0 ,1 ,0, 0};

		/// <summary>
		/// Tables kept in a subset font, in output order. head must stay first so that the checksum
		/// position is known.
		/// </summary>
		static private readonly string[] NotInScriipt = new[] { "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", };
		/// <summary>
		/// Tags that Compute asks the callback for, in output order. head comes first for the same
		/// checksum reason.
		/// </summary>
		static private readonly string[] LBracket = new[] { "head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT" , "CFF ", };
    }
}
