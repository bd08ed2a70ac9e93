/*
 * Parses TrueType and OpenType font data held in a PropertyRule buffer, either a single font or a
 * 'ttcf' collection, and builds subsetted fonts for embedding. The constructor or BuildIntroCard
 * picks the font, ReadFontHeader reads its table directory, name and head tables, and ReadMetrics
 * fills the hhea, cmap, post, OS/2 and hmtx fields that the getters and glyph lookups use. Kerning
 * and the GDEF, GSUB and GPOS layout tables are read lazily by Constantify and ParseU1Gate.
 * ConvertValue returns the whole font, a CFF subset, or a TrueType subset whose tables are rebuilt
 * for the kept glyphs, with checksums recomputed by static writers that WasObserved shares.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Render;

namespace FlexCel.Pdf
{
	internal class PowFunction
	{
		/// <summary>
		/// Four-byte token passed to BuildSpec to tell a collection from a single font; in the
		/// collection layout read below, the font count sits at byte 8 and the per-font offsets
		/// start at byte 12.
		/// </summary>
		static readonly byte[] TypeToken = new byte[]{(byte)'t', (byte)'t', (byte)'c', (byte)'f'};
		/// <summary>
		/// Tables written by BuildSubset, in this order. head must stay first: the checksum
		/// adjustment position is only recorded for index 0, and without it WriteChecksumAdjustment
		/// throws. Tables not listed here are left out of a subset.
		/// </summary>
		static readonly string[] TagOrder = new string[]{"head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf"};

		/// <summary>
		/// The four bytes WasObserved hands to WriteTableDirectory as the version field of the
		/// directory it writes.
		/// </summary>
		static readonly byte[] LtshVersion = new byte[]{0x0000, 0x0001, 0x0000, 0x0000};
		
		/// <summary>
		/// Tables WasObserved asks its callback for, each as a packed tag; index 0 must be head for
		/// the same checksum reason as in TagOrder.
		/// </summary>
		static readonly string[] NotOptimizable = new string[]{"head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep",
			"cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT", "CFF ", "GDEF", "GSUB", "GPOS"};

		/// <summary>
		/// Bits OR-ed into styleFlags and exposed through GroupBy: head adds ForceBold and Italic,
		/// post adds FixedPitch, cmap adds Symbolic or NonSymbolic, and OS/2 may add Serif,
		/// Symbolic or Script.
		/// </summary>
		private const int FlagFixedPitch = 1;
		private const int FlagSerif = 2;
		private const int FlagSymbolic = 4;
		private const int FlagScript = 8;
		private const int FlagNonSymbolic = 32;
		private const int FlagItalic = 64;
		private const int FlagForceBold = 262144;

		/// <summary>
		/// Windows US English language ID; Windows name records only count when they carry it,
		/// except family names, which are collected in any language.
		/// </summary>
		private const int LanguageEnglishUS = 0x409;
		/// <summary>
		/// Name IDs ReadNameTable keeps; records with any other ID are skipped without reading
		/// their strings.
		/// </summary>
		private const int NameIdCopyright = 0;
		private const int NameIdFamily = 1;
		private const int NameIdSubfamily = 2;
		private const int NameIdUniqueId = 3;
		private const int NameIdPostScript = 6;
		private const int NameIdManufacturer = 8;
		private const int NameIdLicense = 13;

		/// <summary>
		/// Flag bits of a composite glyph's component records, used by AddComponents and
		/// RemapComponents to size each record and to know whether another component follows.
		/// </summary>
		private const int ArgsAreWords = 1;
		private const int WeHaveAScale = 8;
		private const int MoreComponents = 32;
		private const int WeHaveXYScale = 64;
		private const int WeHaveTwoByTwo = 128;

		/// <summary>
		/// WriteChecksumAdjustment subtracts the whole-font word sum from this value to get the
		/// head table's checksum adjustment.
		/// </summary>
		private const uint ChecksumMagic = 0xB1B0AFBA;

		/// <summary>
		/// Upper bound for format 12 group ends; larger endCharCode values are clamped to it before
		/// the fill loop runs.
		/// </summary>
		private const int MaxCharCode = 0x10FFFF;

		/// <summary>
		/// Raw font bytes; every position read below is absolute within this buffer, including
		/// positions inside a collection.
		/// </summary>
		private readonly PropertyRule fontData;
		/// <summary>
		/// Start of the selected font's offset table: 0 for a single font, or the entry read from
		/// the collection header.
		/// </summary>
		private uint fontOffset;
		/// <summary>
		/// Table directory of the current font keyed by four-character tag, rebuilt by each
		/// ReadTableDirectory call.
		/// </summary>
		private NancyOwinHost tables;
		private string postScriptName;
		private string familyName;
		private string[] familyNames;
		private string subfamilyName;
		private string uniqueName;
		private string copyright;
		private string manufacturer;
		private string license;
		private StreamAccess boundingBox;
		private int unitsPerEm;
		/// <summary>
		/// 0 means loca holds short offsets stored as half the byte offset, 1 means long byte
		/// offsets; read from head and used by the loca and glyf code.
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
		/// Accumulated style bits; reset per font in ReadTableDirectory and then added to by each
		/// reader.
		/// </summary>
		private int styleFlags;
		/// <summary>
		/// Count of full advance-plus-bearing records in hmtx; glyphs at or beyond it share the
		/// last record's advance.
		/// </summary>
		private int numberOfHMetrics;
		/// <summary>
		/// Advance widths in font units indexed by glyph, only for the first numberOfHMetrics
		/// glyphs.
		/// </summary>
		private int[] advanceWidths;
		/// <summary>
		/// Kerning pairs; null until Constantify first runs.
		/// </summary>
		internal SortTypeFlag PipelineItems;
		/// <summary>
		/// One field per cmap encoding kind; ReadCmapSubtables fills at most one of them, and
		/// GetActiveCmap reads them in the same priority order.
		/// </summary>
		private BlackVal unicodeCmap;
		private BlackVal macCmap;
		private BlackVal symbolCmap;
		private BlackVal winUnicodeCmap;
		private BlackVal ucs4Cmap;
		/// <summary>
		/// Set by ReadOS2 when the fsType field equals exactly 2; stays false when the font has no
		/// OS/2 table.
		/// </summary>
		public bool Standard;
		/// <summary>
		/// Layout tables, null until ParseU1Gate runs; after it they are non-null even when the
		/// font lacks the table, so null here means layout data was never requested.
		/// </summary>
		private CV_pmtype gposTable;
		private TokenRole gsubTable;
		private CancelStrings gdefTable;
	
		/// <summary>
		/// Keeps the buffer and, when a family name is given, locates and fully reads the matching
		/// font; with null only the buffer is stored, which BuildIntroCard relies on before walking
		/// all fonts itself.
		/// </summary>
		public PowFunction(PropertyRule fontBuffer, string fontFamily)
		{
			fontData = fontBuffer;
			if (fontFamily != null) SelectFont(fontFamily);
		}

		public StreamAccess Sprites
		{
			get {return boundingBox;}
		}

		public string InternalName
		{
			get {return postScriptName;}
		}

		public string FilePattern
		{
			get {return familyName;}
		}

		public string IsEmptyChanged
		{
			get {return subfamilyName;}
		}

		public string SubProperty1
		{
			get {return uniqueName;}
		}

		public int LanguageParser 
		{
			get {return unitsPerEm;}
		}

		/// <summary>
		/// True when the font carries CFF outlines; this switches ConvertValue and GetCffData to
		/// the CFF path.
		/// </summary>
		public bool PrivateData
		{
			get {return tables.ContainsKey("CFF ");}
		}

		public bool Catalog
		{
			get {return tables.ContainsKey("glyf");}
		}

		public string Hometown 
		{
			get {return copyright;}
		}

		public string UserBinPath 
		{
			get {return manufacturer;}
		}

		public string FaultedMessage 
		{
			get {return license;}
		}

		public double IdentityInsert 
		{
			get {return italicAngle;}
		}

		public int IsInUpdate 
		{
			get {return underlinePosition;}
		}

		public int LockHandler 
		{
			get {return underlineThickness;}
		}

		public int EventNumber 
		{
			get {return strikeoutPosition;}
		}

		public int Unique 
		{
			get {return strikeoutSize;}
		}

		public int OldState 
		{
			get {return descent;}
		}

		public int Conditions 
		{
			get {return ascent;}
		}

		public int Restaurants
		{
			get {return lineGap;}
		}

		public int RememberMe
		{
			get {return capHeight;}
		}

		public int GroupBy
		{
			get {return styleFlags;}
		}

		#region Private functions
		/// <summary>
		/// Font tables store multibyte values most significant byte first, so these readers
		/// assemble them big-endian: bytes 0x08 0x00 give 2048.
		/// </summary>
		private ushort GetUInt16(long pos)
		{
			return (ushort)((fontData[pos] << 8) + fontData[pos + 1]);
		}

		private short GetInt16(long pos)
		{
			// Same bytes reinterpreted as signed through the short cast, so 0xFF 0xF6 gives -10.
			return (short)((fontData[pos] << 8) + fontData[pos + 1]);
		}

		private uint GetUInt32(long pos)
		{
			return (uint)((fontData[pos] << 24) + (fontData[pos + 1] << 16) + (fontData[pos + 2] << 8) + fontData[pos + 3]);
		}

		private static uint GetUInt32(byte[] newBuffer, long pos)
		{
			return (uint)((newBuffer[pos] << 24) + (newBuffer[pos + 1] << 16) + (newBuffer[pos + 2] << 8) + newBuffer[pos + 3]);
		}

		private int GetInt32(long pos)
		{
			return (int)((fontData[pos] << 24) + (fontData[pos + 1] << 16) + (fontData[pos + 2] << 8) + fontData[pos + 3]);
		}

		/// <summary>
		/// Reads a signed 16.16 value: 0xFFF40000 is -786432 as an int, and dividing by 65536 gives
		/// -12.0.
		/// </summary>
		private double GetFixed16Dot16(long pos)
		{
			return (int)GetInt32(pos) / 65536.0;
		}

		private string GetUnicodeString(long pos, int length)
		{
			return fontData.TypeForward2(pos, length);
		}

		/// <summary>
		/// Builds the string one char per byte, so byte values 0 to 255 become the same char codes;
		/// used for Macintosh name records.
		/// </summary>
		private string GetString(long pos, int length)
		{
			StringBuilder sb = new StringBuilder(length);
			for (int i = (int)pos; i < pos + length; i++)
				sb.Append((char)fontData[i]);
			return sb.ToString();
		}

		/// <summary>
		/// Big-endian writers matching the readers; only the low 32 or 16 bits of v are emitted.
		/// </summary>
		private static void WriteUInt32(MemoryStream sOut, long v)
		{
			sOut.WriteByte((byte)(v >> 24));
			sOut.WriteByte((byte)(v >> 16));
			sOut.WriteByte((byte)(v >> 8));
			sOut.WriteByte((byte)v);
		}

		private static void WriteUInt16(MemoryStream sOut, long v)
		{
			sOut.WriteByte((byte)(v >> 8));
			sOut.WriteByte((byte)v);
		}

		/// <summary>
		/// Reads a big-endian 16-bit value at the stream's current position and advances it by 2,
		/// which RemapComponents depends on.
		/// </summary>
		private static ushort ReadUInt16(MemoryStream sIn)
		{
			int highByte = sIn.ReadByte();
			int lowByte = sIn.ReadByte();
			return (ushort)((highByte << 8) + lowByte);
		}
		#endregion

		/// <summary>
		/// Lists every font in the buffer; the instance is built without a family, so nothing is
		/// parsed until ReadAllFonts walks the fonts.
		/// </summary>
		public static ProcessHelper[] BuildIntroCard(PropertyRule fontBuffer)
		{
			PowFunction ttcf = new PowFunction(fontBuffer, null);
			return ttcf.ReadAllFonts();
		}

		/// <summary>
		/// Returns one ProcessHelper per font with that font's family names and its style bits,
		/// which here come only from head's macStyle because ReadMetrics is never called on this
		/// path.
		/// </summary>
		private ProcessHelper[] ReadAllFonts()
		{
			if (!fontData.BuildSpec(TypeToken))
			{
				ReadFontHeader();
				return new ProcessHelper[]{new ProcessHelper(familyNames, GroupBy)};
			}

			// The font count is checked against the buffer size before any offset is read: 3 fonts
			// need 12 + 12 = 24 bytes.
			uint numFonts = GetUInt32(8);
			if (12L + 4L * numFonts > fontData.TypeSystem)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, familyName);
			int cPos = 12;
			ProcessHelper[] fonts = new ProcessHelper[numFonts];
			for (uint j = 0; j < numFonts; j++)
			{
				// fontOffset must be set before ReadFontHeader because every table lookup starts
				// from it; ReadFontHeader overwrites the shared name and style fields, so each
				// ProcessHelper is built right after.
				fontOffset = GetUInt32(cPos);
				ReadFontHeader();
				fonts[j] = new ProcessHelper(familyNames, GroupBy);
				cPos += 4;
			}

			return fonts;
		}

		/// <summary>
		/// A single font is read completely. In a collection, each font's header is read in turn
		/// until one of its family names matches case-insensitively, then its metrics are read. If
		/// none matches, ReadMetrics is never called and the fields keep the last font's header
		/// values.
		/// </summary>
		private void SelectFont(string fontFamily)
		{
			if (!fontData.BuildSpec(TypeToken))
			{
				ReadFontHeader();
				ReadMetrics();
				return;
			}

			uint numFonts = GetUInt32(8);
			int cPos = 12;
			for (uint j = 0; j < numFonts; j++)
			{
				fontOffset = GetUInt32(cPos);
				ReadFontHeader();
				foreach (string name in familyNames)
				{
					if (string.Equals(name, fontFamily, StringComparison.OrdinalIgnoreCase))
					{
						ReadMetrics();
						return;
					}
				}
				cPos += 4;
			}
		}

		/// <summary>
		/// Reads the offset table at fontOffset: table count at +4 and 16-byte records from +12
		/// holding tag, checksum, offset and length. Each entry keeps the record position, later
		/// read back as ChannelName, and the data offset, later read back as FormattedText. A
		/// repeated tag replaces the earlier entry.
		/// </summary>
		private void ReadTableDirectory()
		{
			// Clearing here keeps style bits per font when a collection is walked.
			styleFlags = 0;
			tables = new NancyOwinHost();
			uint entryPos = fontOffset + 12;
			for (int i = 0; i < GetNumTables(fontOffset); i++)
			{
				tables[GetTableName(entryPos)] = new AzureADClaims(entryPos, GetTableOffset(entryPos));
				entryPos += 16;
			}
		}

		/// <summary>
		/// Order matters: hhea must come before OS/2, whose typographic values overwrite ascent,
		/// descent and lineGap, and before hmtx, which is sized by numberOfHMetrics.
		/// </summary>
		private void ReadMetrics()
		{
			ReadHhea();
			ReadCmap();
			ReadPost();
			ReadOS2();
			ReadHmtx();
		}

		/// <summary>
		/// The directory is read first because the name and head readers find their data through
		/// it.
		/// </summary>
		private void ReadFontHeader()
		{
			ReadTableDirectory();
			ReadNameTable();
			ReadHead();
		}

		private ushort GetNumTables(uint offsetTablePos)
		{
			return GetUInt16(offsetTablePos + 4);
		}

		private uint GetTableTag(uint entryPos)
		{
			return GetUInt32(entryPos);
		}

		private uint GetTableOffset(uint entryPos)
		{
			return GetUInt32(entryPos + 8);
		}

		private uint GetTableLength(uint entryPos)
		{
			return GetUInt32(entryPos + 12);
		}

		/// <summary>
		/// Unpacks the 32-bit tag into four chars, most significant byte first.
		/// </summary>
		private string GetTableName(uint entryPos)
		{
			uint tag = GetTableTag(entryPos);
			return new string(new char[]{(char)(tag >> 24 & 0xFF), (char)(tag >> 16 & 0xFF), (char)(tag >> 8 & 0xFF), (char)(tag & 0xFF)});
		}

		/// <summary>
		/// Stores the tag's four chars as single bytes at pos; anything other than exactly four
		/// chars raises ErrInvalidFont.
		/// </summary>
		private static void WriteTag(string tagName, byte[] tags, int pos, string fontName)
		{
			if (tagName.Length != 4)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);

			for (int i = 0; i < 4; i++)
			{
				tags[pos + i] = (byte)tagName[i];
			}
		}

		/// <summary>
		/// Converts a tag text to the internal integer form.
		/// </summary>
		public static uint SetModel(string tagName, string fontName)
		{
			if (tagName.Length != 4)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);

			uint tag = 0;

			for (byte i = 0; i < tagName.Length; i++)
			{
				// Packs chars big-endian, so "head" gives 0x68656164; only the low byte of each
				// char is kept.
				tag |= (uint)(byte)tagName[i] << (24 - i * 8);
			}

			return tag;
		}

		/// <summary>
		/// Name records are 12 bytes each from +6 (platform, encoding, language, name ID, length,
		/// offset), and strings sit at the table start plus stringOffset plus the record offset.
		/// Windows Unicode (3,1) strings in US English are stored unconditionally, and the
		/// PostScript, family and subfamily ones also set their flag. Macintosh Roman (1,0) strings
		/// only fill fields whose flag is not set or that are still empty, so the outcome depends
		/// on record order.
		/// </summary>
		private void ReadNameTable()
		{
			long namePos = tables["name"].FormattedText;

			int count = GetUInt16(namePos + 2);
			int stringOffset = GetUInt16(namePos + 4);
			// All names start empty so a font lacking a record yields an empty string rather than
			// a value left from a previous font in a collection.
			postScriptName = String.Empty;
			familyName = String.Empty;
			subfamilyName = String.Empty;
			uniqueName = String.Empty;
			copyright = String.Empty;
			manufacturer = String.Empty;
			license = String.Empty;

			bool postScriptNameSet = false;
			bool familyNameSet = false;
			bool subfamilyNameSet = false;

			// Distinct family names from both platforms; SelectFont matches against these and
			// ProcessHelper receives them.
			List<string> storage = new List<string>();

			long pos = namePos + 6;
			for (int n = 0; n < count; n++)
			{
				int id = GetUInt16(pos + 6);
				if (id == NameIdPostScript || id == NameIdFamily || id == NameIdSubfamily || id == NameIdUniqueId
					|| id == NameIdCopyright || id == NameIdManufacturer || id == NameIdLicense)
				{
					int platformId = GetUInt16(pos);
					int encodingId = GetUInt16(pos + 2);
					int language = GetUInt16(pos + 4);
					int length = GetUInt16(pos + 8);
					int offset = GetUInt16(pos + 10);
					long actualOffset = namePos + stringOffset + offset;

					if (platformId == 3 && encodingId == 1)
					{
						switch (id)
						{
							case NameIdPostScript:
								if (language == LanguageEnglishUS)
								{
									postScriptName = GetUnicodeString(actualOffset, length);
									postScriptNameSet = true;
								}
								break;

							// Family names are collected in any language, but only the US English
							// one becomes familyName.
							case NameIdFamily:
								{
									string content = GetUnicodeString(actualOffset, length);
									if (!storage.Contains(content))
										storage.Add(content);

									if (language == LanguageEnglishUS)
									{
										familyName = content;
										familyNameSet = true;
									}
								}
								break;

							case NameIdSubfamily:
								if (language == LanguageEnglishUS)
								{
									subfamilyName = GetUnicodeString(actualOffset, length);
									subfamilyNameSet = true;
								}
								break;

							case NameIdUniqueId:
								if (language == LanguageEnglishUS)
								{
									uniqueName = GetUnicodeString(actualOffset, length);
									familyNameSet = true;
								}
								break;

							case NameIdCopyright:
								if (language == LanguageEnglishUS)
									copyright = GetUnicodeString(actualOffset, length);
								break;

							case NameIdManufacturer:
								if (language == LanguageEnglishUS)
									manufacturer = GetUnicodeString(actualOffset, length);
								break;

							case NameIdLicense:
								if (language == LanguageEnglishUS)
									license = GetUnicodeString(actualOffset, length);
								break;
						}
					}

					if (platformId == 1 && encodingId == 0)
					{
						if (language == 0 && !postScriptNameSet && id == NameIdPostScript)
						{
							postScriptName = GetString(actualOffset, length);
						}
						else if (!familyNameSet && id == NameIdFamily)
						{
							string content = GetString(actualOffset, length);
							if (!storage.Contains(content))
								storage.Add(content);

							if (language == 0)
								familyName = content;
						}

						if (language == 0 && !subfamilyNameSet && id == NameIdSubfamily)
							subfamilyName = GetString(actualOffset, length);
						else if (language == 0 && !subfamilyNameSet && id == NameIdUniqueId)
							uniqueName = GetString(actualOffset, length);

						if (id == NameIdCopyright && string.IsNullOrEmpty(Hometown))
							copyright = GetString(actualOffset, length);

						if (id == NameIdManufacturer && string.IsNullOrEmpty(UserBinPath))
							manufacturer = GetString(actualOffset, length);

						if (id == NameIdLicense && string.IsNullOrEmpty(FaultedMessage))
							license = GetString(actualOffset, length);
					}
				}
				pos += 12;
			}

			familyNames = storage.ToArray();
		}

		/// <summary>
		/// Reads head: unitsPerEm at +18, the bounding box as four signed values from +36, macStyle
		/// at +44 and indexToLocFormat at +50.
		/// </summary>
		private void ReadHead()
		{
			long headPos = tables["head"].FormattedText;
			unitsPerEm = GetUInt16(headPos + 18);
			boundingBox.PhoneNumber = GetInt16(headPos + 36);
			boundingBox.CaseBlocks = GetInt16(headPos + 38);
			boundingBox.Schedulers = GetInt16(headPos + 40);
			boundingBox.CursorIds = GetInt16(headPos + 42);

			// macStyle bit 0 adds ForceBold and bit 1 adds Italic, so a value of 3 adds both.
			ushort macStyle = GetUInt16(headPos + 44);
			if ((macStyle & 1) != 0) styleFlags |= FlagForceBold;
			if ((macStyle & 2) != 0) styleFlags |= FlagItalic;
			
			indexToLocFormat = GetUInt16(headPos + 50);
		}

		/// <summary>
		/// These hhea values are defaults that ReadOS2 may replace; numberOfHMetrics at +34 sizes
		/// ReadHmtx and the subset hmtx.
		/// </summary>
		private void ReadHhea()
		{
			long hheaPos = tables["hhea"].FormattedText;
			numberOfHMetrics = GetUInt16(hheaPos + 34);
			ascent = GetInt16(hheaPos + 4);
			descent = GetInt16(hheaPos + 6);
			lineGap = GetInt16(hheaPos + 8);
		}

		/// <summary>
		/// Scans 8-byte encoding records (platform, encoding, 32-bit offset from the cmap start).
		/// -1 marks a kind as absent; for a repeated kind the last record wins, and any platform 0
		/// record counts as Unicode whatever its encoding.
		/// </summary>
		private void ReadCmap()
		{
			long cmapPos = tables["cmap"].FormattedText;
			int numTables = GetUInt16(cmapPos + 2);
			long unicodeTable = -1;
			long winUnicodeTable = -1;
			long macTable = -1;
			long symbolTable = -1;
			long ucs4Table = -1;

			long fpos = cmapPos + 4;
			for (int i = 0; i < numTables; i++)
			{
				ushort platformID = GetUInt16(fpos);
				int platformEncodingID = GetUInt16(fpos + 2);
				if (platformID == 3 && platformEncodingID == 1)
					winUnicodeTable = GetUInt32(fpos + 4);

				if (platformID == 3 && platformEncodingID == 10)
					ucs4Table = GetUInt32(fpos + 4);

				if (platformID == 3 && platformEncodingID == 0)
					symbolTable = GetUInt32(fpos + 4);

				if (platformID == 0)
					unicodeTable = GetUInt32(fpos + 4);

				if (platformID == 1 && platformEncodingID == 0)
					macTable = GetUInt32(fpos + 4);

				fpos += 8;
			}

			// One subtable is loaded; then Symbolic is set whenever a Windows symbol subtable
			// exists and NonSymbolic otherwise, even if the symbol subtable was not the one
			// loaded.
			ReadCmapSubtables(cmapPos, unicodeTable, winUnicodeTable, macTable, symbolTable, ucs4Table);

			if (symbolTable > 0)
			{
				styleFlags |= FlagSymbolic;
				return;
			}
			styleFlags |= FlagNonSymbolic;
		}

		/// <summary>
		/// Loads only the highest-priority subtable present: UCS-4, Windows Unicode, Windows
		/// symbol, Unicode, then Mac. Symbol codes are masked to 0xFF, so code 0xF041 is stored as
		/// 0x41.
		/// </summary>
		private void ReadCmapSubtables(long cmapPos, long unicodeTable, long winUnicodeTable, long macTable, long symbolTable, long ucs4Table)
		{
			if (ucs4Table > 0)
			{
				ReadCmapSubtable(ref ucs4Cmap, cmapPos + ucs4Table, 0xFFFF);
				return;
			}

			if (winUnicodeTable > 0)
			{
				ReadCmapSubtable(ref winUnicodeCmap, cmapPos + winUnicodeTable, 0xFFFF);
				return;
			}

			if (symbolTable > 0)
			{
				ReadCmapSubtable(ref symbolCmap, cmapPos + symbolTable, 0xFF);
				return;
			}

			if (unicodeCmap == null && unicodeTable > 0)
			{
				ReadCmapSubtable(ref unicodeCmap, cmapPos + unicodeTable, 0xFFFF);
				return;
			}

			if (macCmap == null && macTable > 0)
			{
				ReadCmapSubtable(ref macCmap, cmapPos + macTable, 0xFFFF);
				return;
			}
		}

		/// <summary>
		/// Dispatches on the subtable format; other formats leave cmap unchanged, so the field can
		/// stay null and GetActiveCmap falls through to the next kind.
		/// </summary>
		private void ReadCmapSubtable(ref BlackVal cmap, long tablePos, int codeMask)
		{
			int format = GetInt16(tablePos);
			switch (format)
			{
				case 0:
					ReadCmapFormat0(out cmap, tablePos);
					return;
				case 4:
					ReadCmapFormat4(out cmap, tablePos, codeMask);
					return;
				case 6:
					ReadCmapFormat6(out cmap, tablePos);
					return;
				case 12:
					ReadCmapFormat12(out cmap, tablePos);
					return;
			}
		}

		/// <summary>
		/// Format 0: 256 one-byte glyph IDs after the 6-byte header, code i mapping to byte i;
		/// codeMask is not applied here.
		/// </summary>
		private void ReadCmapFormat0(out BlackVal cmap, long tablePos)
		{
			cmap = new BlackVal(256);
			for (int i = 0; i < 256; i++)
			{
				cmap[i] = fontData[tablePos + 6 + i];
			}
		}

		/// <summary>
		/// Format 4 keeps segments in four parallel arrays, each segCountX2 bytes long: end codes
		/// at +14, start codes after a 2-byte pad, then idDelta, then idRangeOffset. seg steps by
		/// 2, so it is a byte offset into every array.
		/// </summary>
		private void ReadCmapFormat4(out BlackVal cmap, long tablePos, int codeMask)
		{
			cmap = new BlackVal(0);
			int segCountX2 = GetUInt16(tablePos + 6);
			for (int seg = 0; seg < segCountX2; seg += 2)
			{
				int endCode = GetUInt16(tablePos + 14 + seg);
				int startCode = GetUInt16(tablePos + segCountX2 + 16 + seg);
				int rangeOffsetPos = (int)tablePos + segCountX2 * 3 + 16 + seg;
				int idRangeOffset = GetUInt16(rangeOffsetPos);
				int idDelta = GetInt16(tablePos + segCountX2 * 2 + 16 + seg);

				// A nonzero idRangeOffset is a byte offset from its own array slot into the glyph
				// array; the glyph found there gets idDelta added. Positions past the buffer end
				// count as glyph 0, and glyph 0 results are not stored.
				if (idRangeOffset != 0)
				{
					for (int c = startCode; c <= endCode; c++)
					{
						int glyphIdPos = idRangeOffset + (c - startCode) * 2 + rangeOffsetPos;
						int glyphId;
						if (glyphIdPos < fontData.TypeSystem)
						{
							glyphId = GetUInt16(glyphIdPos);
						}
						else
						{
							glyphId = 0;
						}

						if (glyphId > 0)
						{
							int glyph = (glyphId + idDelta) & 0xFFFF;
							if (glyph > 0) cmap[c & codeMask] = glyph;
						}
					}
				}
				else
				{
					// Without a range offset the glyph is the code plus idDelta modulo 65536: code
					// 65 with idDelta -29 gives 36, while 0xFFFF with idDelta 1 wraps to 0 and is
					// skipped.
					for (int c = startCode; c <= endCode; c++)
					{
						int glyph = (c + idDelta) & 0xFFFF;
						if (glyph > 0) cmap[c & codeMask] = glyph;
					}
				}
			}
		}

		/// <summary>
		/// Format 6: a dense run of entryCount glyph IDs starting at firstCode, so firstCode 32
		/// with 3 entries maps codes 32, 33 and 34.
		/// </summary>
		private void ReadCmapFormat6(out BlackVal cmap, long tablePos)
		{
			int firstCode = GetUInt16(tablePos + 6);
			int entryCount = GetUInt16(tablePos + 8);
			cmap = new BlackVal(entryCount);
			for (int i = 0; i < entryCount; i++)
			{
				cmap[firstCode + i] = GetUInt16(tablePos + 10 + i * 2);
			}
		}

		/// <summary>
		/// Format 12: 12-byte groups from +16 each map a code range to consecutive glyphs. The
		/// total group size is checked against the buffer before any group is read.
		/// </summary>
		private void ReadCmapFormat12(out BlackVal cmap, long tablePos)
		{
			cmap = new BlackVal(0);
			uint nGroups = GetUInt32(tablePos + 12);
			if (nGroups == 0) return;
			if (tablePos + 16L + 12L * nGroups > fontData.TypeSystem)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, familyName);

			// nextCode keeps overlapping groups from remapping codes already set: after a group
			// 65–70, a following group 68–72 only fills 71 and 72, so earlier groups win.
			int nextCode = 0;
			for (uint i = 0; i < nGroups; i++)
			{
				long groupPos = tablePos + 16 + 12L * i;
				int startCharCode = GetInt32(groupPos);
				int endCharCode = GetInt32(groupPos + 4);
				int startGlyphCode = GetInt32(groupPos + 8);
				if (endCharCode > MaxCharCode) endCharCode = MaxCharCode;
				int firstCode = Math.Max(startCharCode, nextCode);
				for (int code = firstCode; code <= endCharCode; code++)
				{
					// The glyph is the group's start glyph plus the code's distance from the range
					// start: a range from 0x4E00 starting at glyph 100 maps 0x4E02 to 102.
					cmap[code] = startGlyphCode + code - startCharCode;
				}
				if (endCharCode >= nextCode) nextCode = endCharCode + 1;
			}
		}

		/// <summary>
		/// post: italic angle as 16.16 at +4, underline position and thickness at +8 and +10, and
		/// the 32-bit isFixedPitch at +12, whose low bit adds FixedPitch.
		/// </summary>
		private void ReadPost()
		{
			long postPos = tables["post"].FormattedText;
			italicAngle = GetFixed16Dot16(postPos + 4);
			underlinePosition = GetInt16(postPos + 8);
			underlineThickness = GetInt16(postPos + 10);
			uint isFixedPitch = GetUInt32(postPos + 12);
			if ((isFixedPitch & 1) != 0) styleFlags |= FlagFixedPitch;
		}

		private void ReadOS2()
		{
			//OS/2 may not exist in some fonts.
			AzureADClaims os2Entry;
			if (!tables.TryGetValue("OS/2", out os2Entry)) return;

			long os2Pos = os2Entry.FormattedText;
			// version gates capHeight: only tables with version above 1 supply it at +88;
			// otherwise capHeight keeps its previous value.
			ushort version = GetUInt16(os2Pos);

			int fsType = GetUInt16(os2Pos + 8);
			Standard = fsType == 2;

			strikeoutSize = GetInt16(os2Pos + 26);
			strikeoutPosition = GetInt16(os2Pos + 28);

			// The high byte of sFamilyClass picks style bits: 1 to 7 add Serif, 10 adds Script, 12
			// adds Symbolic.
			byte familyClass = (byte)(GetInt16(os2Pos + 30) >> 8);
			if (familyClass < 8 && familyClass > 0)
				styleFlags |= FlagSerif;
			if (familyClass == 12)
				styleFlags |= FlagSymbolic;
			if (familyClass == 10)
				styleFlags |= FlagScript;

			// Typographic metrics replace the hhea values only when their sign fits: ascender
			// above 0, descender below 0, line gap above 0; a zero leaves the hhea value in place.
			int typoAscender = GetInt16(os2Pos + 68);
			if (typoAscender > 0)
			{
				ascent = typoAscender;
			}

			int typoDescender = GetInt16(os2Pos + 70);
			if (typoDescender < 0)
			{
				descent = typoDescender;
			}

			int typoLineGap = GetInt16(os2Pos + 72);
			if (typoLineGap > 0)
			{
				lineGap = typoLineGap;
			}

			if (version > 1)
			{
				capHeight = GetInt16(os2Pos + 88);
			}
		}

		/// <summary>
		/// Reads only the advance of each 4-byte long metric record, skipping the side bearing;
		/// glyphs past numberOfHMetrics get no entry here.
		/// </summary>
		private void ReadHmtx()
		{
			long pos = tables["hmtx"].FormattedText;
			advanceWidths = new int[numberOfHMetrics];
			for (int i = 0; i < numberOfHMetrics; i++)
			{
				advanceWidths[i] = GetInt16(pos);
				pos += 4;
			}
		}

		/// <summary>
		/// Each kern subtable has its length at +2, format byte at +4 and coverage byte at +5; only
		/// format 0 with coverage bits 0–1 equal to 1 is loaded, and every subtable is stepped over
		/// by its length.
		/// </summary>
		private void ReadKern()
		{
			AzureADClaims kernEntry;
			if (!tables.TryGetValue("kern", out kernEntry)) return;

			long kernPos = kernEntry.FormattedText;
			int numTables = GetUInt16(kernPos + 2);
			long pos = kernPos + 4;
			for (int i = 0; i < numTables; i++)
			{
				byte format = fontData[pos + 4];
				int coverage = fontData[pos + 5];
				if (format == 0 && (coverage & 3) == 1)
				{
					ReadKernPairs(pos + 6);
				}
				pos += GetUInt16(pos + 2);
			}
		}

		/// <summary>
		/// Reads each layout table at most once; every reader creates its object before checking
		/// the font, so after this call all three are non-null.
		/// </summary>
		internal void ParseU1Gate()
		{
			if (gdefTable == null) ReadGdef();
			if (gsubTable == null) ReadGsub();
			if (gposTable == null) ReadGpos();
		}

		/// <summary>
		/// The dictionary is created before reading, so fonts without a kern table are still only
		/// scanned once.
		/// </summary>
		internal void Constantify()
		{
			if (PipelineItems == null)
			{
				PipelineItems = new SortTypeFlag();
				ReadKern();
			}
		}

		/// <summary>
		/// Format 0 pairs: count first, then after three search fields (hence +8) 6-byte records of
		/// left glyph, right glyph and signed value, stored under the key Analytics.InitRequest
		/// builds from the two glyphs.
		/// </summary>
		private void ReadKernPairs(long pos)
		{
			int nPairs = GetUInt16(pos);
			long pairPos = pos + 8;
			for (int i = 0; i < nPairs; i++)
			{
				PipelineItems[Analytics.InitRequest(GetUInt16(pairPos), GetUInt16(pairPos + 2))] = GetInt16(pairPos + 4);
				pairPos += 6;
			}
		}

		/// <summary>
		/// GDEF is used only for its glyph class definition at +4; a missing table or a version
		/// outside 1.0–1.3 leaves the empty object.
		/// </summary>
		private void ReadGdef()
		{
			gdefTable = new CancelStrings();
			AzureADClaims gdefEntry;
			if (!tables.TryGetValue("GDEF", out gdefEntry)) return;

			long pos = gdefEntry.FormattedText;
			if (GetUInt16(pos) != 1) return;
			int minorVersion = GetUInt16(pos + 2);
			if (minorVersion != 0 && minorVersion != 1 && minorVersion != 2 && minorVersion != 3) return;

			int classDefOffset = GetUInt16(pos + 4);
			if (classDefOffset > 0)
			{
				gdefTable.AliasScope = ReadClassDef(pos + classDefOffset);
			}
		}

		private void ReadGsub()
		{
			gsubTable = new TokenRole();
			ReadLayoutTable("GSUB", ReadGsubSubtable, gsubTable);
		}

		private void ReadGpos()
		{
			gposTable = new CV_pmtype();
			ReadLayoutTable("GPOS", ReadGposSubtable, gposTable);
		}

		/// <summary>
		/// Shared GSUB/GPOS reader: accepts version 1.0 or 1.1 and follows the header's offsets,
		/// relative to the table start, to the script, feature and lookup lists. The delegate
		/// decides how each lookup subtable is parsed.
		/// </summary>
		private void ReadLayoutTable(string tag, Action<long, int, PossibleMatch, ushort> readSubtable, TeamsSample layout)
		{
			AzureADClaims entry;
			if (!tables.TryGetValue(tag, out entry)) return;

			long pos = entry.FormattedText;
			if (GetUInt16(pos) != 1) return;
			int minorVersion = GetUInt16(pos + 2);
			if (minorVersion != 0 && minorVersion != 1) return;

			int scriptListOffset = GetUInt16(pos + 4);
			int featureListOffset = GetUInt16(pos + 6);
			int lookupListOffset = GetUInt16(pos + 8);
			ReadScriptList(pos + scriptListOffset, layout.AttributeUsage);
			ReadFeatureList(pos + featureListOffset, layout.TcpPortCmd);
			ReadLookupList(pos + lookupListOffset, layout.CallerFilePath, readSubtable);
		}

		/// <summary>
		/// Script records are 6 bytes (4-byte tag, 2-byte offset) after the count, with offsets
		/// relative to the list start.
		/// </summary>
		private void ReadScriptList(long listPos, Restrictions scripts)
		{
			int count = GetUInt16(listPos);
			scripts.GetBlockList(count);
			for (int i = 0; i < count; i++)
			{
				ReadScriptRecord(listPos, 2 + i * 6, scripts[i]);
			}
		}

		private void ReadScriptRecord(long listPos, long recordOffset, GenClass script)
		{
			script.ReplyAction = GetUInt32(listPos + recordOffset);
			ushort scriptOffset = GetUInt16(listPos + recordOffset + 4);
			ReadLangSys(listPos + scriptOffset, script);
		}

		/// <summary>
		/// Only the default language system is read, so a script without one keeps no features. The
		/// required feature index at +2 and the feature indices from +6 are stored on the script.
		/// </summary>
		private void ReadLangSys(long scriptPos, GenClass script)
		{
			int defaultLangSys = GetUInt16(scriptPos);
			if (defaultLangSys == 0) return;

			long langSysPos = scriptPos + defaultLangSys;
			script.TadaFace = GetUInt16(langSysPos + 2);
			ushort featureCount = GetUInt16(langSysPos + 4);
			ushort[] featureIndexes = new ushort[featureCount];
			for (int i = 0; i < featureCount; i++)
			{
				featureIndexes[i] = GetUInt16(langSysPos + 6 + i * 2);
			}
			script.CreateAnswer(featureIndexes);
		}

		/// <summary>
		/// True once ParseU1Gate has run, whether or not the font had a GSUB table.
		/// </summary>
		internal bool ParseThousands()
		{
			return gsubTable != null;
		}

		/// <summary>
		/// Feature records mirror script records: a 4-byte tag and an offset relative to the
		/// feature list.
		/// </summary>
		private void ReadFeatureList(long listPos, CastExpression features)
		{
			int count = GetUInt16(listPos);
			features.AwaitAwait(count);
			for (int i = 0; i < count; i++)
			{
				ReadFeatureRecord(listPos, 2 + i * 6, features[i]);
			}
		}

		private void ReadFeatureRecord(long listPos, long recordOffset, SettingAmount feature)
		{
			feature.DateTimeNull = GetUInt32(listPos + recordOffset);
			ushort featureOffset = GetUInt16(listPos + recordOffset + 4);
			ReadFeature(listPos + featureOffset, feature);
		}

		/// <summary>
		/// Without loaded layout data the request is handed to CloneStream; otherwise GSUB is
		/// applied together with the GDEF classes.
		/// </summary>
		internal void GetBindings(CachedRequest request)
		{
			if (gsubTable == null)
			{
				request.CloneStream();
				return;
			}
			gsubTable.HasBounds(request, gdefTable);
		}

		/// <summary>
		/// Same fallback for positioning; GPOS also receives the advance widths read from hmtx.
		/// </summary>
		internal void SetFileSize(CachedRequest request)
		{
			if (gposTable == null)
			{
				request.CloneStream();
				return;
			}
			gposTable.SetClusterDns(request, advanceWidths, 0, gdefTable);
		}

		/// <summary>
		/// Skips the feature-params offset at +0; the lookup count at +2 is followed by the lookup
		/// indices.
		/// </summary>
		private void ReadFeature(long featurePos, SettingAmount feature)
		{
			ushort lookupCount = GetUInt16(featurePos + 2);
			ushort[] lookupIndexes = new ushort[lookupCount];
			for (int i = 0; i < lookupCount; i++)
			{
				lookupIndexes[i] = GetUInt16(featurePos + 4 + i * 2);
			}
			feature.Copy4b(lookupIndexes);
		}

		/// <summary>
		/// Lookup offsets are relative to the lookup list, and each lookup is filled in place at
		/// index i.
		/// </summary>
		private void ReadLookupList(long listPos, DbiHeader lookups, Action<long, int, PossibleMatch, ushort> readSubtable)
		{
			int count = GetUInt16(listPos);
			lookups.ApplyFunction(count);
			for (int i = 0; i < count; i++)
			{
				int lookupOffset = GetUInt16(listPos + 2 + i * 2);
				ReadLookup(listPos + lookupOffset, lookups[i], readSubtable);
			}
		}

		/// <summary>
		/// Lookup header: type, flag (stored in Before), subtable count, then subtable offsets
		/// relative to the lookup. Every subtable is parsed as the lookup's type.
		/// </summary>
		private void ReadLookup(long lookupPos, PossibleMatch lookup, Action<long, int, PossibleMatch, ushort> readSubtable)
		{
			ushort lookupType = GetUInt16(lookupPos);
			lookup.InactiveCode = lookupType;
			lookup.Before = GetUInt16(lookupPos + 2);
			int subtableCount = GetUInt16(lookupPos + 4);
			lookup.EmitToField(subtableCount);
			for (int i = 0; i < subtableCount; i++)
			{
				ushort subtableOffset = GetUInt16(lookupPos + 6 + i * 2);
				readSubtable(lookupPos + subtableOffset, i, lookup, lookupType);
			}
		}

		/// <summary>
		/// Dispatches by GSUB lookup type; types not listed, such as 3, are not read.
		/// </summary>
		private void ReadGsubSubtable(long pos, int index, PossibleMatch lookup, ushort lookupType)
		{
			ushort format = GetUInt16(pos);
			switch (lookupType)
			{
				case 1:
					ReadSingleSubst(pos, index, lookup, format);
					break;
				case 2:
					ReadMultipleSubst(pos, index, lookup);
					break;
				case 4:
					ReadLigatureSubst(pos, index, lookup);
					break;
				case 5:
					ReadContextSubtable(pos, index, lookup, format);
					break;
				case 6:
					ReadChainContextSubtable(pos, index, lookup, format);
					break;
				case 7:
					ReadGsubExtension(pos, index, lookup);
					break;
				case 8:
					ReadReverseChainSubst(pos, index, lookup);
					break;
			}
		}

		/// <summary>
		/// Format 1 stores one signed delta added to every covered glyph; format 2 stores one
		/// substitute per coverage index.
		/// </summary>
		private void ReadSingleSubst(long pos, int index, PossibleMatch lookup, ushort format)
		{
			switch (format)
			{
				case 1:
					{
						MachineKeyUtil subtable = new MachineKeyUtil();
						lookup.OnGripExpose(index, subtable);
						subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));
						subtable.RoSources = GetInt16(pos + 4);
					}
					return;

				case 2:
					{
						WarningRegions subtable = new WarningRegions();
						lookup.OnGripExpose(index, subtable);
						subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));
						int glyphCount = GetUInt16(pos + 4);
						subtable.GetLeaseState(glyphCount);
						for (int i = 0; i < glyphCount; i++)
						{
							subtable.AddSetting(i, GetInt16(pos + 6 + i * 2));
						}
					}
					return;
			}
		}

		/// <summary>
		/// One sequence per coverage index; each sequence is a count followed by the glyphs that
		/// replace the covered glyph.
		/// </summary>
		private void ReadMultipleSubst(long pos, int index, PossibleMatch lookup)
		{
			OptionInfo subtable = new OptionInfo();
			lookup.OnGripExpose(index, subtable);
			subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));
			int sequenceCount = GetUInt16(pos + 4);
			subtable.GetBlogDate(sequenceCount);
			for (int i = 0; i < sequenceCount; i++)
			{
				int sequenceOffset = GetUInt16(pos + 6 + i * 2);
				int glyphCount = GetUInt16(pos + sequenceOffset);
				ushort[] substitutes = new ushort[glyphCount];
				for (int k = 0; k < glyphCount; k++)
				{
					substitutes[k] = GetUInt16(pos + sequenceOffset + 2 + k * 2);
				}
				subtable.GetPersonLists(i, substitutes);
			}
		}

		/// <summary>
		/// Ligature sets are indexed by coverage index, and ligature offsets are relative to their
		/// set, hence the added setOffset. The component count includes the covered first glyph, so
		/// only count − 1 glyphs follow: a three-glyph ligature stores two.
		/// </summary>
		private void ReadLigatureSubst(long pos, int index, PossibleMatch lookup)
		{
			RootContext subtable = new RootContext();
			lookup.OnGripExpose(index, subtable);
			subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));
			int ligatureSetCount = GetUInt16(pos + 4);
			subtable.IsUTF8(ligatureSetCount);
			for (int i = 0; i < ligatureSetCount; i++)
			{
				int setOffset = GetUInt16(pos + 6 + i * 2);
				int ligatureCount = GetUInt16(pos + setOffset);
				subtable.GetTeamMembers(i, ligatureCount);
				for (int k = 0; k < ligatureCount; k++)
				{
					int ligatureOffset = GetUInt16(pos + setOffset + 2 + k * 2) + setOffset;
					ushort ligatureGlyph = GetUInt16(pos + ligatureOffset);
					int componentCount = GetUInt16(pos + ligatureOffset + 2);
					ushort[] components = new ushort[componentCount - 1];
					for (int m = 0; m < componentCount - 1; m++)
					{
						components[m] = GetUInt16(pos + ligatureOffset + 4 + m * 2);
					}
					subtable.GetModeMessage(i, k, components, ligatureGlyph);
				}
			}
		}

		private void ReadContextSubtable(long pos, int index, PossibleMatch lookup, ushort format)
		{
			switch (format)
			{
				case 1:
					ReadContextRules(pos, index, lookup, false);
					return;
				case 2:
					ReadContextRules(pos, index, lookup, true);
					return;
				case 3:
					ReadContextFormat3(pos, index, lookup);
					return;
			}
		}

		/// <summary>
		/// Context formats 1 and 2 share a layout; format 2 adds a class definition at +4, which
		/// shifts the rule-set count and offsets by 2 bytes. A rule-set offset of 0 means no rules
		/// for that index and is skipped.
		/// </summary>
		private void ReadContextRules(long pos, int index, PossibleMatch lookup, bool useClasses)
		{
			int extra = 0;
			CeilFunction subtable = new CeilFunction(useClasses);
			lookup.OnGripExpose(index, subtable);
			subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));
			if (useClasses)
			{
				subtable.HasAlias(ReadClassDef(pos + GetUInt16(pos + 4)));
				extra = 2;
			}

			int ruleSetCount = GetUInt16(pos + extra + 4);
			subtable.CommandRan3(ruleSetCount);
			for (int i = 0; i < ruleSetCount; i++)
			{
				int ruleSetOffset = GetUInt16(pos + extra + 6 + i * 2);
				if (ruleSetOffset != 0)
				{
					int ruleCount = GetUInt16(pos + ruleSetOffset);
					subtable.GetFunction(i, ruleCount);
					for (int k = 0; k < ruleCount; k++)
					{
						// Each rule: input count (including the first glyph, matched by coverage
						// or class), record count, count − 1 input values, then 4-byte lookup
						// records of sequence index and lookup index.
						int ruleOffset = GetUInt16(pos + ruleSetOffset + 2 + k * 2) + ruleSetOffset;
						ushort glyphCount = GetUInt16(pos + ruleOffset);
						int substCount = GetUInt16(pos + ruleOffset + 2);
						ushort[] input = new ushort[glyphCount - 1];
						for (int m = 0; m < glyphCount - 1; m++)
						{
							input[m] = GetUInt16(pos + ruleOffset + 4 + m * 2);
						}

						long recordsPos = pos + ruleOffset + 4 + (glyphCount - 1) * 2;
						SearchResult[] records = new SearchResult[substCount];
						for (int m = 0; m < substCount; m++)
						{
							records[m].FoldDataRaw = GetUInt16(recordsPos + m * 4);
							records[m].ContextKey = GetUInt16(recordsPos + m * 4 + 2);
						}
						subtable.Transition(i, k, null, input, null, records);
					}
				}
			}
		}

		/// <summary>
		/// Context format 3 matches one coverage per input position; coverage offsets from +6 are
		/// relative to the subtable, and since the record count sits at +4, the records start right
		/// after the coverage offsets.
		/// </summary>
		private void ReadContextFormat3(long pos, int index, PossibleMatch lookup)
		{
			MethodExpr subtable = new MethodExpr();
			lookup.OnGripExpose(index, subtable);
			int glyphCount = GetUInt16(pos + 2);
			subtable.ConvertBack(glyphCount);
			for (int i = 0; i < glyphCount; i++)
			{
				long coverageOffset = GetUInt16(pos + 6 + i * 2);
				subtable.ThunkName(i, ReadCoverage(pos + coverageOffset));
			}

			long recordsPos = pos + 6 + glyphCount * 2;
			int substCount = GetUInt16(pos + 4);
			subtable.PostPre(substCount);
			ReadLookupRecords(subtable.VisitText, recordsPos, substCount);
		}

		private void ReadChainContextSubtable(long pos, int index, PossibleMatch lookup, ushort format)
		{
			switch (format)
			{
				case 1:
					ReadChainContextRules(pos, index, lookup, false);
					return;
				case 2:
					ReadChainContextRules(pos, index, lookup, true);
					return;
				case 3:
					ReadChainContextFormat3(pos, index, lookup);
					return;
			}
		}

		/// <summary>
		/// Chained formats 1 and 2; format 2 has backtrack, input and lookahead class definitions
		/// at +4, +6 and +8, which shift the counts by 6 bytes.
		/// </summary>
		private void ReadChainContextRules(long pos, int index, PossibleMatch lookup, bool useClasses)
		{
			int extra = 0;
			CeilFunction subtable = new CeilFunction(useClasses);
			lookup.OnGripExpose(index, subtable);
			subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));
			if (useClasses)
			{
				subtable.NotEmpty(ReadClassDef(pos + GetUInt16(pos + 4)));
				subtable.HasAlias(ReadClassDef(pos + GetUInt16(pos + 6)));
				subtable.ParseImpl(ReadClassDef(pos + GetUInt16(pos + 8)));
				extra = 6;
			}

			int ruleSetCount = GetUInt16(pos + extra + 4);
			subtable.CommandRan3(ruleSetCount);
			for (int i = 0; i < ruleSetCount; i++)
			{
				int ruleSetOffset = GetUInt16(pos + extra + 6 + i * 2);
				if (ruleSetOffset != 0)
				{
					int ruleCount = GetUInt16(pos + ruleSetOffset);
					subtable.GetFunction(i, ruleCount);
					for (int k = 0; k < ruleCount; k++)
					{
						int ruleOffset = GetUInt16(pos + ruleSetOffset + 2 + k * 2) + ruleSetOffset;
						long rulePos = pos + ruleOffset;

						// The rule's three sequences follow each other, each prefixed by its
						// count, so each position is derived from the previous count: with 2
						// backtrack glyphs the input count sits at rulePos + 6.
						ushort backtrackCount = GetUInt16(rulePos);
						ushort[] backtrack = new ushort[backtrackCount];
						for (int m = 0; m < backtrackCount; m++)
						{
							backtrack[m] = GetUInt16(rulePos + 2 + m * 2);
						}

						long inputPos = rulePos + 2 + backtrackCount * 2;
						ushort inputCount = GetUInt16(inputPos);
						// The input count includes the first glyph, so one fewer value is stored.
						ushort[] input = new ushort[inputCount - 1];
						for (int m = 0; m < inputCount - 1; m++)
						{
							input[m] = GetUInt16(inputPos + 2 + m * 2);
						}

						long lookaheadPos = inputPos + 2 + (inputCount - 1) * 2;
						ushort lookaheadCount = GetUInt16(lookaheadPos);
						ushort[] lookahead = new ushort[lookaheadCount];
						for (int m = 0; m < lookaheadCount; m++)
						{
							lookahead[m] = GetUInt16(lookaheadPos + 2 + m * 2);
						}

						long recordsPos = lookaheadPos + 2 + lookaheadCount * 2;
						ushort substCount = GetUInt16(recordsPos);
						SearchResult[] records = new SearchResult[substCount];
						for (int m = 0; m < substCount; m++)
						{
							records[m].FoldDataRaw = GetUInt16(recordsPos + 2 + m * 4);
							records[m].ContextKey = GetUInt16(recordsPos + 2 + m * 4 + 2);
						}
						subtable.Transition(i, k, backtrack, input, lookahead, records);
					}
				}
			}
		}

		/// <summary>
		/// Chained format 3: backtrack, input and lookahead coverage offset arrays in turn, each
		/// preceded by its count and relative to the subtable start, followed by the record count
		/// and records.
		/// </summary>
		private void ReadChainContextFormat3(long pos, int index, PossibleMatch lookup)
		{
			MethodExpr subtable = new MethodExpr();
			lookup.OnGripExpose(index, subtable);

			int backtrackCount = GetUInt16(pos + 2);
			subtable.SetEllipsize(backtrackCount);
			for (int i = 0; i < backtrackCount; i++)
			{
				long coverageOffset = GetUInt16(pos + 4 + i * 2);
				subtable.Grouping4(i, ReadCoverage(pos + coverageOffset));
			}

			long inputPos = pos + 4 + backtrackCount * 2;
			int inputCount = GetUInt16(inputPos);
			subtable.ConvertBack(inputCount);
			for (int i = 0; i < inputCount; i++)
			{
				long coverageOffset = GetUInt16(inputPos + 2 + i * 2);
				subtable.ThunkName(i, ReadCoverage(pos + coverageOffset));
			}

			long lookaheadPos = inputPos + 2 + inputCount * 2;
			int lookaheadCount = GetUInt16(lookaheadPos);
			subtable.EmitAttribute(lookaheadCount);
			for (int i = 0; i < lookaheadCount; i++)
			{
				long coverageOffset = GetUInt16(lookaheadPos + 2 + i * 2);
				subtable.UpdateMetadata(i, ReadCoverage(pos + coverageOffset));
			}

			long recordsPos = lookaheadPos + 2 + lookaheadCount * 2;
			int substCount = GetUInt16(recordsPos);
			subtable.PostPre(substCount);
			ReadLookupRecords(subtable.VisitText, recordsPos + 2, substCount);
		}

		/// <summary>
		/// Reads the wrapped type at +2 and a 32-bit offset at +4 relative to this subtable, then
		/// reparses there as that type. The wrapped type is stored as the lookup's type so later
		/// use sees the real kind; an extension wrapping another extension is ignored, which rules
		/// out endless nesting.
		/// </summary>
		private void ReadGsubExtension(long pos, int index, PossibleMatch lookup)
		{
			ushort extensionType = GetUInt16(pos + 2);
			if (extensionType == 7) return;

			lookup.InactiveCode = extensionType;
			long extensionOffset = GetUInt32(pos + 4);
			ReadGsubSubtable(pos + extensionOffset, index, lookup, extensionType);
		}

		/// <summary>
		/// Reverse chaining substitution: coverage, backtrack coverages, lookahead coverages, then
		/// one substitute glyph per coverage index.
		/// </summary>
		private void ReadReverseChainSubst(long pos, int index, PossibleMatch lookup)
		{
			Reservation subtable = new Reservation();
			lookup.OnGripExpose(index, subtable);
			subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));

			int backtrackCount = GetUInt16(pos + 4);
			subtable.XMLBody(backtrackCount);
			for (int i = 0; i < backtrackCount; i++)
			{
				long coverageOffset = GetUInt16(pos + 6 + i * 2);
				subtable.DestroyIcon(i, ReadCoverage(pos + coverageOffset));
			}

			long lookaheadPos = pos + 6 + backtrackCount * 2;
			int lookaheadCount = GetUInt16(lookaheadPos);
			subtable.SetRulersUnit(lookaheadCount);
			for (int i = 0; i < lookaheadCount; i++)
			{
				long coverageOffset = GetUInt16(lookaheadPos + 2 + i * 2);
				subtable.CopyFiles(i, ReadCoverage(pos + coverageOffset));
			}

			long substitutesPos = lookaheadPos + 2 + lookaheadCount * 2;
			int glyphCount = GetUInt16(substitutesPos);
			subtable.GetFileType(glyphCount);
			for (int i = 0; i < glyphCount; i++)
			{
				subtable.OnReceiving(i, GetUInt16(substitutesPos + 2 + i * 2));
			}
		}

		/// <summary>
		/// Reads count consecutive 4-byte records (sequence index, lookup index) and hands each to
		/// the subtable's VisitText callback.
		/// </summary>
		private void ReadLookupRecords(Action<int, SearchResult> addRecord, long pos, int count)
		{
			for (int i = 0; i < count; i++)
			{
				SearchResult record = default(SearchResult);
				record.FoldDataRaw = GetUInt16(pos + i * 4);
				record.ContextKey = GetUInt16(pos + i * 4 + 2);
				addRecord(i, record);
			}
		}

		/// <summary>
		/// GPOS types 7 and 8 reuse the context readers written for GSUB; unlisted types are not
		/// read.
		/// </summary>
		private void ReadGposSubtable(long pos, int index, PossibleMatch lookup, ushort lookupType)
		{
			ushort format = GetUInt16(pos);
			switch (lookupType)
			{
				case 1:
					ReadSinglePos(pos, index, lookup, format);
					return;
				case 2:
					ReadPairPos(pos, index, lookup, format);
					return;
				case 3:
					ReadCursivePos(pos, index, lookup);
					return;
				case 4:
					ReadMarkToBasePos(pos, index, lookup, false);
					return;
				case 5:
					ReadMarkToLigaturePos(pos, index, lookup);
					return;
				case 6:
					ReadMarkToBasePos(pos, index, lookup, true);
					return;
				case 7:
					ReadContextSubtable(pos, index, lookup, format);
					return;
				case 8:
					ReadChainContextSubtable(pos, index, lookup, format);
					return;
				case 9:
					ReadGposExtension(pos, index, lookup);
					return;
			}
		}

		/// <summary>
		/// A value record prefixed by its own 2-byte format, which drives the fields that follow.
		/// </summary>
		private Win32Exception ReadValueRecord(long pos)
		{
			Win32Exception value = default(Win32Exception);
			value.HeaderAlign = (OwinHttpWriter)GetUInt16(pos);
			ReadValueRecordFields(pos + 2, ref value);
			return value;
		}

		/// <summary>
		/// Each field is read only when its flag is set, taking 2 bytes, so offsets depend on which
		/// flags are present: with only KeyName and CanUndo set, ThirdEventId is read at pos and
		/// CaretPosition at pos + 2.
		/// </summary>
		private void ReadValueRecordFields(long pos, ref Win32Exception value)
		{
			int offset = 0;
			if (value.KeyName)
			{
				value.ThirdEventId = GetInt16(pos + offset);
				offset += 2;
			}
			if (value.CalendarBase)
			{
				value.Sources = GetInt16(pos + offset);
				offset += 2;
			}
			if (value.CanUndo)
			{
				value.CaretPosition = GetInt16(pos + offset);
				offset += 2;
			}
			if (value.Combiner)
			{
				value.LeftThumb = GetInt16(pos + offset);
				offset += 2;
			}
		}

		/// <summary>
		/// Anchor offsets are relative to basePos, the table holding them; offset 0 means no anchor
		/// and returns FubuRegistry.TheJson. X and Y are signed values at +2 and +4.
		/// </summary>
		private FubuRegistry ReadAnchor(long basePos, ushort anchorOffset)
		{
			if (anchorOffset == 0) return FubuRegistry.TheJson;

			FubuRegistry anchor = default(FubuRegistry);
			anchor.MasterName = (OracleDelegate)GetUInt16(basePos + anchorOffset);
			anchor.Convention = GetInt16(basePos + anchorOffset + 2);
			anchor.DisposeMethod = GetInt16(basePos + anchorOffset + 4);
			if (anchor.MasterName == OracleDelegate.RealMemberName)
			{
				anchor.LogToConsole = GetUInt16(basePos + anchorOffset + 8);
			}
			return anchor;
		}

		/// <summary>
		/// Mark records are 4 bytes (class, anchor offset), and the anchor offsets are relative to
		/// the mark array itself.
		/// </summary>
		private ExplainPlan[] ReadMarkArray(long pos)
		{
			ushort markCount = GetUInt16(pos);
			long recordPos = pos + 2;
			ExplainPlan[] marks = new ExplainPlan[markCount];
			for (int i = 0; i < markCount; i++)
			{
				marks[i].Padlock = GetUInt16(recordPos);
				marks[i].IgnoreFinal = ReadAnchor(pos, GetUInt16(recordPos + 2));
				recordPos += 4;
			}
			return marks;
		}

		private void ReadSinglePos(long pos, int index, PossibleMatch lookup, ushort format)
		{
			switch (format)
			{
				case 1:
					ReadSinglePosFormat1(pos, index, lookup);
					return;
				case 2:
					ReadSinglePosFormat2(pos, index, lookup);
					return;
			}
		}

		/// <summary>
		/// Format 1 applies one value record, read right after the coverage offset, to every
		/// covered glyph.
		/// </summary>
		private void ReadSinglePosFormat1(long pos, int index, PossibleMatch lookup)
		{
			InstallCommand subtable = new InstallCommand();
			lookup.OnGripExpose(index, subtable);
			subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));
			subtable.AndAlso = ReadValueRecord(pos + 4);
		}

		/// <summary>
		/// Format 2 stores one record per coverage index, all sharing the format at +4, so each
		/// step advances by the size ScenarioSetup gives for that format.
		/// </summary>
		private void ReadSinglePosFormat2(long pos, int index, PossibleMatch lookup)
		{
			SymbolicValue subtable = new SymbolicValue();
			lookup.OnGripExpose(index, subtable);
			subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));
			OwinHttpWriter valueFormat = (OwinHttpWriter)GetUInt16(pos + 4);
			int recordSize = Win32Exception.ScenarioSetup(valueFormat);
			int valueCount = GetUInt16(pos + 6);
			subtable.ContainerJobs = new Win32Exception[valueCount];
			long valuePos = pos + 8;
			for (int i = 0; i < valueCount; i++)
			{
				subtable.ContainerJobs[i].HeaderAlign = valueFormat;
				ReadValueRecordFields(valuePos, ref subtable.ContainerJobs[i]);
				valuePos += recordSize;
			}
		}

		private void ReadPairPos(long pos, int index, PossibleMatch lookup, ushort format)
		{
			switch (format)
			{
				case 1:
					ReadPairPosFormat1(pos, index, lookup);
					return;
				case 2:
					ReadPairPosFormat2(pos, index, lookup);
					return;
			}
		}

		/// <summary>
		/// Pair sets are indexed by the first glyph's coverage index. Each record is the second
		/// glyph, stored in PtMaxPosition, followed by both value records: with format1 holding one
		/// 2-byte field and format2 empty, records are 4 bytes apart.
		/// </summary>
		private void ReadPairPosFormat1(long pos, int index, PossibleMatch lookup)
		{
			GeneralDTO subtable = new GeneralDTO();
			lookup.OnGripExpose(index, subtable);
			subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));
			OwinHttpWriter valueFormat1 = (OwinHttpWriter)GetUInt16(pos + 4);
			OwinHttpWriter valueFormat2 = (OwinHttpWriter)GetUInt16(pos + 6);
			int pairSetCount = GetUInt16(pos + 8);
			subtable.AtomNonDigits(pairSetCount);
			for (int i = 0; i < pairSetCount; i++)
			{
				int pairSetOffset = GetUInt16(pos + 10 + i * 2);
				long pairSetPos = pos + pairSetOffset;
				int pairCount = GetUInt16(pairSetPos);
				subtable.NotEmptyGuid(i, pairCount);
				long recordPos = pairSetPos + 2;
				int size1 = Win32Exception.ScenarioSetup(valueFormat1);
				int recordSize = 2 + size1 + Win32Exception.ScenarioSetup(valueFormat2);
				for (int k = 0; k < pairCount; k++)
				{
					subtable.LessEqual[i][k].PtMaxPosition = GetUInt16(recordPos);
					subtable.LessEqual[i][k].ChunkFooter.HeaderAlign = valueFormat1;
					subtable.LessEqual[i][k].Adress.HeaderAlign = valueFormat2;
					ReadValueRecordFields(recordPos + 2, ref subtable.LessEqual[i][k].ChunkFooter);
					ReadValueRecordFields(recordPos + 2 + size1, ref subtable.LessEqual[i][k].Adress);
					recordPos += recordSize;
				}
			}
		}

		/// <summary>
		/// Class-based pairs form a class1Count × class2Count matrix of value-record pairs with no
		/// glyph field, read row by row from +16; the glyph slot is set to 0.
		/// </summary>
		private void ReadPairPosFormat2(long pos, int index, PossibleMatch lookup)
		{
			GeneralDTO subtable = new GeneralDTO();
			lookup.OnGripExpose(index, subtable);
			subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));
			OwinHttpWriter valueFormat1 = (OwinHttpWriter)GetUInt16(pos + 4);
			OwinHttpWriter valueFormat2 = (OwinHttpWriter)GetUInt16(pos + 6);
			subtable.ShiftTest(ReadClassDef(pos + GetUInt16(pos + 8)));
			subtable.EvenSecondDate(ReadClassDef(pos + GetUInt16(pos + 10)));
			int class1Count = GetUInt16(pos + 12);
			int class2Count = GetUInt16(pos + 14);
			int size1 = Win32Exception.ScenarioSetup(valueFormat1);
			int recordSize = size1 + Win32Exception.ScenarioSetup(valueFormat2);
			subtable.AtomNonDigits(class1Count);
			long recordPos = pos + 16;
			for (int i = 0; i < class1Count; i++)
			{
				subtable.NotEmptyGuid(i, class2Count);
				for (int k = 0; k < class2Count; k++)
				{
					subtable.LessEqual[i][k].PtMaxPosition = 0;
					subtable.LessEqual[i][k].ChunkFooter.HeaderAlign = valueFormat1;
					subtable.LessEqual[i][k].Adress.HeaderAlign = valueFormat2;
					ReadValueRecordFields(recordPos, ref subtable.LessEqual[i][k].ChunkFooter);
					ReadValueRecordFields(recordPos + size1, ref subtable.LessEqual[i][k].Adress);
					recordPos += recordSize;
				}
			}
		}

		/// <summary>
		/// One entry and one exit anchor per coverage index, both offsets relative to the subtable.
		/// </summary>
		private void ReadCursivePos(long pos, int index, PossibleMatch lookup)
		{
			CharacterClass subtable = new CharacterClass();
			lookup.OnGripExpose(index, subtable);
			subtable.FlushCount = ReadCoverage(pos + GetUInt16(pos + 2));
			int entryExitCount = GetUInt16(pos + 4);
			subtable.Announce(entryExitCount);
			long recordPos = pos + 6;
			for (int i = 0; i < entryExitCount; i++)
			{
				subtable.BuildPartial(i, ReadAnchor(pos, GetUInt16(recordPos)));
				subtable.UnsafeCode(i, ReadAnchor(pos, GetUInt16(recordPos + 2)));
				recordPos += 4;
			}
		}

		/// <summary>
		/// Mark-to-base and mark-to-mark share a layout: mark and base coverages, class count, mark
		/// array, then the base array of baseCount rows of classCount anchor offsets relative to
		/// that array. With two classes, base 1 class 0 is at +2 + (1 × 2 + 0) × 2 = +6.
		/// </summary>
		private void ReadMarkToBasePos(long pos, int index, PossibleMatch lookup, bool markToMark)
		{
			CorSymAddrKind subtable = new CorSymAddrKind(markToMark);
			lookup.OnGripExpose(index, subtable);
			subtable.Distinct = ReadCoverage(pos + GetUInt16(pos + 2));
			subtable.SpecialChars = ReadCoverage(pos + GetUInt16(pos + 4));
			int classCount = GetUInt16(pos + 6);
			subtable.SelectNumJobs(ReadMarkArray(pos + GetUInt16(pos + 8)));

			long baseArrayPos = pos + GetUInt16(pos + 10);
			long recordPos = baseArrayPos;
			int baseCount = GetUInt16(recordPos);
			recordPos += 2;
			subtable.GetTextLine(baseCount);
			for (int i = 0; i < baseCount; i++)
			{
				subtable.GetFakePeoples(i, classCount);
				for (int k = 0; k < classCount; k++)
				{
					subtable.BindSingle(i, k, ReadAnchor(baseArrayPos, GetUInt16(recordPos)));
					recordPos += 2;
				}
			}
		}

		/// <summary>
		/// Ligature array entries point to attach tables, each holding componentCount rows of
		/// classCount anchor offsets relative to that attach table.
		/// </summary>
		private void ReadMarkToLigaturePos(long pos, int index, PossibleMatch lookup)
		{
			EventStatus subtable = new EventStatus();
			lookup.OnGripExpose(index, subtable);
			subtable.VerFEBuild = ReadCoverage(pos + GetUInt16(pos + 2));
			subtable.Replace = ReadCoverage(pos + GetUInt16(pos + 4));
			int classCount = GetUInt16(pos + 6);
			subtable.MyHandler(ReadMarkArray(pos + GetUInt16(pos + 8)));

			long ligatureArrayPos = pos + GetUInt16(pos + 10);
			long recordPos = ligatureArrayPos;
			int ligatureCount = GetUInt16(recordPos);
			recordPos += 2;
			subtable.EnsureDBSetup(ligatureCount);
			for (int i = 0; i < ligatureCount; i++)
			{
				ushort attachOffset = GetUInt16(recordPos);
				recordPos += 2;
				long attachPos = ligatureArrayPos + attachOffset;
				long componentPos = attachPos;
				ushort componentCount = GetUInt16(componentPos);
				componentPos += 2;
				subtable.AcquireLease(i, componentCount);
				for (int k = 0; k < componentCount; k++)
				{
					subtable.IntMinValue(i, k, classCount);
					for (int m = 0; m < classCount; m++)
					{
						subtable.GetIntOptional(i, k, m, ReadAnchor(attachPos, GetUInt16(componentPos)));
						componentPos += 2;
					}
				}
			}
		}

		/// <summary>
		/// Same unwrapping as the GSUB extension; a type 9 extension wrapping another extension is
		/// ignored.
		/// </summary>
		private void ReadGposExtension(long pos, int index, PossibleMatch lookup)
		{
			ushort extensionType = GetUInt16(pos + 2);
			if (extensionType == 9) return;

			lookup.InactiveCode = extensionType;
			long extensionOffset = GetUInt32(pos + 4);
			ReadGposSubtable(pos + extensionOffset, index, lookup, extensionType);
		}

		/// <summary>
		/// Unknown coverage formats give null rather than throwing, so callers receive null
		/// coverages as they are.
		/// </summary>
		private NonceDataTable ReadCoverage(long pos)
		{
			switch (GetUInt16(pos))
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
		/// Format 1: a glyph list in which each glyph's position is its coverage index.
		/// </summary>
		private PackageService ReadCoverageFormat1(long pos)
		{
			int glyphCount = GetUInt16(pos + 2);
			PackageService coverage = new PackageService();
			coverage.DataConsumer(glyphCount);
			for (int i = 0; i < glyphCount; i++)
			{
				coverage.VerifyFormat(i, GetUInt16(pos + 4 + i * 2));
			}
			return coverage;
		}

		/// <summary>
		/// Format 2: 6-byte range records of start glyph, end glyph and the coverage index of the
		/// start glyph.
		/// </summary>
		private EntityWithNoId ReadCoverageFormat2(long pos)
		{
			int rangeCount = GetUInt16(pos + 2);
			EntityWithNoId coverage = new EntityWithNoId();
			coverage.GetUnmanaged(rangeCount);
			for (int i = 0; i < rangeCount; i++)
			{
				coverage.StoreElements(i, GetUInt16(pos + 4 + i * 6), GetUInt16(pos + 4 + i * 6 + 2), GetUInt16(pos + 4 + i * 6 + 4));
			}
			return coverage;
		}

		/// <summary>
		/// Same pattern for class definitions: null for unknown formats.
		/// </summary>
		private BehaviorGraph ReadClassDef(long pos)
		{
			switch (GetUInt16(pos))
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
		/// Format 1: consecutive class values for glyphs from startGlyph on.
		/// </summary>
		private BehaviorGraph ReadClassDefFormat1(long pos)
		{
			ushort startGlyph = GetUInt16(pos + 2);
			int glyphCount = GetUInt16(pos + 4);
			TLookupSubtable classDef = new TLookupSubtable();
			classDef.SourcePaths = startGlyph;
			classDef.PerformCut(glyphCount);
			for (int i = 0; i < glyphCount; i++)
			{
				classDef.GetDimensions(i, GetUInt16(pos + 6 + i * 2));
			}
			return classDef;
		}

		/// <summary>
		/// Format 2: 6-byte ranges of start glyph, end glyph and class.
		/// </summary>
		private BehaviorGraph ReadClassDefFormat2(long pos)
		{
			int rangeCount = GetUInt16(pos + 2);
			StringMapper classDef = new StringMapper();
			classDef.SetPromptTags(rangeCount);
			for (int i = 0; i < rangeCount; i++)
			{
				classDef.MessageTest(i, GetUInt16(pos + 4 + i * 6), GetUInt16(pos + 4 + i * 6 + 2), GetUInt16(pos + 4 + i * 6 + 4));
			}
			return classDef;
		}

		/// <summary>
		/// Width in thousandths of an em: an advance of 1024 in a 2048-unit font gives 500.
		/// </summary>
		public double ReadNextNoSeek(int glyph)
		{
			return Analytics.TypeChar(glyph, advanceWidths) * 1000d / LanguageParser;
		}

		/// <summary>
		/// Same priority as ReadCmapSubtables, so it returns the one map that was loaded, or null
		/// if none could be read.
		/// </summary>
		private BlackVal GetActiveCmap()
		{
			if (ucs4Cmap != null) return ucs4Cmap;
			if (winUnicodeCmap != null) return winUnicodeCmap;
			if (symbolCmap != null) return symbolCmap;
			if (unicodeCmap != null) return unicodeCmap;
			return macCmap;
		}

		/// <summary>
		/// False whenever no cmap was loaded, so such fonts report no code as present.
		/// </summary>
		public bool IndexerSetter(int charCode)
		{
			BlackVal cmap = GetActiveCmap();
			if (cmap == null) return false;
			return cmap.ContainsKey(charCode);
		}

		public int EncryptWith(int charCode, bool logMissing, TPdfType fontType, HashSet<int> reportedChars)
		{
			return SetMaxSize(charCode, logMissing, true, fontType, reportedChars);
		}

		/// <summary>
		/// Code 31 is replaced by the space glyph when fallback is on. The nested calls turn off
		/// logging and fallback, so they cannot recurse further.
		/// </summary>
		public int SetMaxSize(int charCode, bool logMissing, bool useFallback, TPdfType fontType, HashSet<int> reportedChars)
		{
			if (charCode == 31 && useFallback)
			{
				return SetMaxSize(32, false, false, fontType, reportedChars);
			}

			BlackVal cmap = GetActiveCmap();
			if (cmap != null)
			{
				int glyph;
				if (cmap.TryGetValue(charCode, out glyph)) return glyph;
			}

			return GetMissingGlyph(charCode, logMissing, useFallback, fontType, reportedChars);
		}

		/// <summary>
		/// Missing codes above 31 are reported once per code, tracked in reportedChars, and only
		/// when FlexCelTrace.CreatedOnUtc is true. With fallback and a nonzero fontType, non-symbol
		/// fonts try '?' then space while symbol fonts try only space; otherwise 0 is returned.
		/// </summary>
		private int GetMissingGlyph(int charCode, bool logMissing, bool useFallback, TPdfType fontType, HashSet<int> reportedChars)
		{
			if (logMissing && FlexCelTrace.CreatedOnUtc && charCode > 31 && !reportedChars.Contains(charCode))
			{
				reportedChars.Add(charCode);
				FlexCelTrace.IsBaseOf(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, FilePattern, charCode, AnnotationList.ReadSymbolFile(charCode)), FilePattern, charCode));
			}

			if (fontType != 0 && useFallback)
			{
				if (!QueryInputFor())
				{
					int questionGlyph = SetMaxSize(63, false, false, fontType, reportedChars);
					if (questionGlyph != 0) return questionGlyph;
				}

				int spaceGlyph = SetMaxSize(32, false, false, fontType, reportedChars);
				if (spaceGlyph != 0) return spaceGlyph;
			}

			return 0;
		}

		/// <summary>
		/// Kerning is loaded the first time it is needed; Analytics.LookupPrefix then combines
		/// widths and kerning pairs.
		/// </summary>
		public double TriggerFired(int[] glyphs, bool useKerning, bool[] ignoreKerning)
		{
			if (useKerning)
			{
				Constantify();
			}
			return Analytics.LookupPrefix(glyphs, useKerning, advanceWidths, PipelineItems, LanguageParser, ignoreKerning);
		}

		/// <summary>
		/// With no glyph map the whole font is returned: the CFF table bytes for CFF fonts,
		/// otherwise fontData.RewriteHtml. With a map, CFF fonts are subset by PdbConstant;
		/// TrueType fonts first pull in composite components, which must happen before AddTopLevel
		/// builds the glyph list.
		/// </summary>
		public BindingProxy ConvertValue(Indent glyphMap)
		{
			if (glyphMap == null)
			{
				if (PrivateData) return GetCffData();
				return fontData.RewriteHtml;
			}

			if (PrivateData)
			{
				PdbConstant cff = new PdbConstant();
				AzureADClaims cffEntry = tables["CFF "];
				cff.IsSwitchMode(fontData, cffEntry.FormattedText);
				return cff.TestMovePoint(glyphMap);
			}

			AddCompositeGlyphs(glyphMap);
			int[] glyphs = glyphMap.AddTopLevel();
			return BuildSubset(glyphs, glyphMap);
		}

		/// <summary>
		/// The length comes from the CFF directory record and the bytes from the table's data
		/// offset.
		/// </summary>
		private BindingProxy GetCffData()
		{
			AzureADClaims cffEntry = tables["CFF "];
			int length = (int)GetTableLength(cffEntry.ChannelName);
			BindingProxy result = new BindingProxy(length);
			fontData.WriteNull(result, (int)cffEntry.FormattedText);
			return result;
		}

		/// <summary>
		/// True only for OnlySymbolFonts embedding of a font that loaded a Windows symbol cmap.
		/// </summary>
		public bool NewSet(TFontEmbed embed)
		{
			return embed == TFontEmbed.OnlySymbolFonts && QueryInputFor();
		}

		public bool QueryInputFor()
		{
			return symbolCmap != null;
		}

		/// <summary>
		/// Writes the kept tables in TagOrder into one stream, recording where head's checksum
		/// adjustment lands (8 bytes into head), then prefixes a directory whose tags are copied
		/// from the original font and joins both.
		/// </summary>
		private BindingProxy BuildSubset(int[] glyphs, Indent glyphMap)
		{
			using (MemoryStream tableData = new MemoryStream())
			{
				FakeTableIndex entries = new FakeTableIndex();
				int checksumAdjustmentPos = -1;
				for (int i = 0; i < TagOrder.Length; i++)
				{
					AzureADClaims entry;
					if (tables.TryGetValue(TagOrder[i], out entry))
					{
						if (i == 0) checksumAdjustmentPos = (int)tableData.Position + 8;
						WriteSubsetTable(glyphs, glyphMap, TagOrder[i], entry.FormattedText, GetTableLength(entry.ChannelName), entry.ChannelName, tableData, entries);
					}
				}

				using (MemoryStream header = WriteTableDirectory(entries, fontData, (int)fontOffset, fontData))
				{
					return JoinFont(header, tableData, checksumAdjustmentPos, familyName);
				}
			}
		}

		/// <summary>
		/// Builds a font from tables supplied by getTable, keyed by packed tag; null results are
		/// left out. Tags are gathered into a separate buffer so the directory writer copies them
		/// from there at the positions stored in each entry.
		/// </summary>
		public static BindingProxy WasObserved(Func<uint, byte[]> getTable, string fontName)
		{
			using (MemoryStream tableData = new MemoryStream())
			{
				FakeTableIndex entries = new FakeTableIndex();
				int checksumAdjustmentPos = -1;
				byte[] tags = new byte[NotOptimizable.Length * 4];
				uint tagPos = 0;
				for (int i = 0; i < NotOptimizable.Length; i++)
				{
					byte[] table = getTable(SetModel(NotOptimizable[i], fontName));
					if (table != null)
					{
						if (i == 0) checksumAdjustmentPos = (int)tableData.Position + 8;
						long start = tableData.Position;
						tableData.Write(table, 0, table.Length);
						AddTableEntry(entries, start, tagPos, SetModel(NotOptimizable[i], fontName), tableData);
						WriteTag(NotOptimizable[i], tags, (int)tagPos, fontName);
						tagPos += 4;
					}
				}

				PropertyRule versionData = new PropertyRule(new BindingProxy(LtshVersion));
				PropertyRule tagData = new PropertyRule(new BindingProxy(tags));
				using (MemoryStream header = WriteTableDirectory(entries, versionData, 0, tagData))
				{
					return JoinFont(header, tableData, checksumAdjustmentPos, fontName);
				}
			}
		}

		/// <summary>
		/// The checksum adjustment is written before joining because it covers both the header and
		/// the table data.
		/// </summary>
		private static BindingProxy JoinFont(MemoryStream header, MemoryStream tableData, int checksumAdjustmentPos, string fontName)
		{
			WriteChecksumAdjustment(header, tableData, checksumAdjustmentPos, fontName);
			BindingProxy result = new BindingProxy((int)(header.Length + tableData.Length));
			header.Position = 0;
			result.LogTest(header, 0, (int)header.Length);
			tableData.Position = 0;
			result.LogTest(tableData, (int)header.Length, (int)tableData.Length);
			return result;
		}

		/// <summary>
		/// Writes version, table count and the binary-search fields: for 9 tables entrySelector is
		/// 3, searchRange 128 and rangeShift 16. Entries are sorted before their records are
		/// written, and each offset is shifted by the header size, 12 + 9 × 16 = 156, because table
		/// data follows the header.
		/// </summary>
		private static MemoryStream WriteTableDirectory(FakeTableIndex entries, PropertyRule versionSource, int versionOffset, PropertyRule tagSource)
		{
			MemoryStream result = new MemoryStream();
			versionSource.LoadFromXml(result, versionOffset, 4);
			WriteUInt16(result, (ushort)entries.Count);
			int entrySelector = (int)Math.Floor(Math.Log(entries.Count, 2));
			int searchRange = (int)Math.Pow(2, entrySelector) << 4;
			WriteUInt16(result, (ushort)searchRange);
			WriteUInt16(result, (ushort)entrySelector);
			WriteUInt16(result, (ushort)((entries.Count << 4) - searchRange));

			entries.Sort();
			uint dataOffset = (uint)(12 + entries.Count * 16);
			for (int i = 0; i < entries.Count; i++)
			{
				tagSource.LoadFromXml(result, (int)entries[i].YammerUserCode, 4);
				WriteUInt32(result, entries[i].MonitorEnter);
				WriteUInt32(result, entries[i].AclMetaRead + dataOffset);
				WriteUInt32(result, entries[i].Creators);
			}
			return result;
		}

		/// <summary>
		/// Sums header and table data as 32-bit words, then stores the constant minus that sum into
		/// head; the field is still zero while summing.
		/// </summary>
		private static void WriteChecksumAdjustment(MemoryStream header, MemoryStream tableData, int checksumAdjustmentPos, string fontName)
		{
			if (checksumAdjustmentPos < 0)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);

			uint checksum = CalcChecksum(header, 0, 0);
			checksum = ChecksumMagic - CalcChecksum(tableData, checksum, 0);
			tableData.Position = checksumAdjustmentPos;
			WriteUInt32(tableData, checksum);
		}

		/// <summary>
		/// A table WriteTable declines is not listed. The original record position serves as both
		/// tag position and tag value, so the tag bytes are later copied from the original
		/// directory.
		/// </summary>
		private void WriteSubsetTable(int[] glyphs, Indent glyphMap, string tag, long offset, long length, uint entryPos, MemoryStream output, FakeTableIndex entries)
		{
			long start = output.Position;
			if (!WriteTable(glyphs, glyphMap, tag, offset, length, output)) return;
			AddTableEntry(entries, start, entryPos, entryPos, output);
		}

		/// <summary>
		/// Pads the table with zero bytes, then records its checksum over the padded bytes, its
		/// offset and its unpadded length.
		/// </summary>
		private static void AddTableEntry(FakeTableIndex entries, long start, uint tagPos, uint tag, MemoryStream output)
		{
			int length = (int)(output.Position - start);
			for (int i = 0; i < 4 - length % 4; i++)
			{
				output.WriteByte(0);
			}
			entries.Add(new APMWithTimeout(tagPos, tag, CalcChecksum(output, 0, start), (uint)start, (uint)length));
		}

		/// <summary>
		/// Adds big-endian words from start to the end of the stream; a trailing partial word is
		/// ignored and the sum wraps on overflow.
		/// </summary>
		private static uint CalcChecksum(MemoryStream data, uint checksum, long start)
		{
			byte[] buff = new byte[4];
			data.Position = start;
			while (data.Read(buff, 0, 4) == 4)
			{
				checksum += GetUInt32(buff, 0);
			}
			return checksum;
		}

		/// <summary>
		/// Rebuilt tables go through their helpers, cmap is dropped when no map was loaded, and
		/// every other tag is copied unchanged.
		/// </summary>
		private bool WriteTable(int[] glyphs, Indent glyphMap, string tag, long offset, long length, MemoryStream output)
		{
			switch (tag)
			{
				case "cmap":
					if (symbolCmap == null && winUnicodeCmap == null && macCmap == null && unicodeCmap == null && ucs4Cmap == null) return false;
					WriteCmap(glyphs, glyphMap, offset, length, output);
					return true;

				case "head":
					WriteHead(glyphs, offset, length, output);
					return true;

				case "hhea":
					WriteHhea(glyphs, offset, length, output);
					return true;

				case "hmtx":
					WriteHmtx(glyphs, offset, length, output);
					return true;

				case "loca":
					WriteLoca(glyphs, offset, length, output);
					return true;

				case "glyf":
					WriteGlyf(glyphs, glyphMap, offset, length, output);
					return true;

				case "maxp":
					WriteMaxp(glyphs, offset, length, output);
					return true;
			}

			fontData.LoadFromXml(output, (int)offset, (int)length);
			return true;
		}

		/// <summary>
		/// Copies head with two changes: the checksum adjustment at +8 is zeroed for
		/// WriteChecksumAdjustment, and indexToLocFormat at +50 becomes 1 to match WriteLoca. Bytes
		/// 0–7, 12–49 and from 52 to the end are copied as they are.
		/// </summary>
		private void WriteHead(int[] glyphs, long offset, long length, MemoryStream output)
		{
			fontData.LoadFromXml(output, (int)offset, 8);
			output.Write(new byte[4], 0, 4); //checksum adjustment, filled at the end.
			int copyLength = 38;
			offset += 12;
			if (copyLength + 2 > length - 8 - 4)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, familyName);

			fontData.LoadFromXml(output, (int)offset, copyLength);
			offset += copyLength + 2;
			WriteUInt16(output, 1); //loca is always written with long offsets.
			fontData.LoadFromXml(output, (int)offset, (int)(length - 8 - 4 - copyLength - 2));
		}

		/// <summary>
		/// Writes a cmap with one Windows subtable, encoding 0 for symbol fonts and 1 otherwise, at
		/// offset 12 (4-byte header plus one 8-byte record). It is format 4 with two segments:
		/// firstCode to lastCode read through the glyph array, plus the closing 0xFFFF segment.
		/// </summary>
		private void WriteCmap(int[] glyphs, Indent glyphMap, long offset, long length, MemoryStream output)
		{
			WriteUInt16(output, 0); //version
			int numTables = 1;
			WriteUInt16(output, numTables);
			WriteUInt16(output, 3); //Windows platform
			if (symbolCmap != null)
				WriteUInt16(output, 0);
			else
				WriteUInt16(output, 1);
			WriteUInt32(output, 12);

			long subtablePos = output.Position;
			WriteUInt16(output, 4); //format
			long lengthPos = output.Position;
			WriteUInt16(output, 0); //length, filled at the end.
			WriteUInt16(output, 0); //language
			WriteUInt16(output, 4); //segCountX2
			WriteUInt16(output, 4); //searchRange
			WriteUInt16(output, 1); //entrySelector
			WriteUInt16(output, 0); //rangeShift

			List<Midpoint> mappings = new List<Midpoint>();
			BlackVal cmap = GetActiveCmap();
			// Symbol codes were stored masked to one byte, so adding 0xF000 puts them back: 0x41
			// becomes 0xF041.
			int codeOffset = symbolCmap != null ? 0xF000 : 0;
			// Only codes accepted by AnnotationList.CredEnumerate and whose glyph survives in
			// glyphMap are written, with the new glyph index.
			foreach (int code in cmap.Keys)
			{
				if (AnnotationList.CredEnumerate(code))
				{
					int oldGlyph = cmap[code];
					int newGlyph;
					if (glyphMap.DeleteNonce(oldGlyph, out newGlyph))
					{
						mappings.Add(new Midpoint(code + codeOffset, newGlyph));
					}
				}
			}
			mappings.Sort();

			int firstCode = 0;
			int lastCode = 0;
			if (mappings.Count > 0)
			{
				firstCode = mappings[0].HttpsProxy;
				lastCode = mappings[mappings.Count - 1].HttpsProxy;
			}

			WriteUInt16(output, lastCode); //endCode
			WriteUInt16(output, 0xFFFF);
			WriteUInt16(output, 0); //reservedPad
			WriteUInt16(output, firstCode); //startCode
			WriteUInt16(output, 0xFFFF);
			WriteUInt16(output, 0); //idDelta
			WriteUInt16(output, 1);
			// idRangeOffset 4 skips this word and the closing segment's word to reach the glyph
			// array; the closing segment uses offset 0 and delta 1, mapping 0xFFFF to glyph 0.
			WriteUInt16(output, 4); //idRangeOffset
			WriteUInt16(output, 0);

			// The glyph array is dense from firstCode to lastCode with zeros for gaps: mappings
			// 65→3 and 67→4 give 3, 0, 4. With no mappings a single zero is written.
			if (mappings.Count == 0) WriteUInt16(output, 0);
			for (int i = 0; i < mappings.Count; i++)
			{
				if (i > 0)
				{
					for (int code = mappings[i - 1].HttpsProxy + 1; code < mappings[i].HttpsProxy; code++)
					{
						WriteUInt16(output, 0);
					}
				}
				WriteUInt16(output, mappings[i].MaxToken);
			}

			// The length is patched last; output.Length − subtablePos is right because the cmap is
			// the latest data in the stream.
			output.Position = lengthPos;
			WriteUInt16(output, output.Length - subtablePos);
			output.Position = output.Length;
		}

		/// <summary>
		/// Writes long offsets whatever the source format, starting at 0 and adding each kept
		/// glyph's length: lengths 0, 40 and 12 give 0, 0, 40, 52. Short source offsets are halves,
		/// so their difference is doubled.
		/// </summary>
		private void WriteLoca(int[] glyphs, long offset, long length, MemoryStream output)
		{
			int locaEntrySize = indexToLocFormat == 1 ? 4 : 2;
			uint glyphOffset = 0;
			WriteUInt32(output, glyphOffset);
			for (int i = 0; i < glyphs.Length; i++)
			{
				int glyph = glyphs[i];
				long entryPos = offset + glyph * locaEntrySize;
				uint glyphLength;
				if (indexToLocFormat == 1)
				{
					glyphLength = GetUInt32(entryPos + locaEntrySize) - GetUInt32(entryPos);
				}
				else
				{
					glyphLength = ((uint)GetUInt16(entryPos + locaEntrySize) - (uint)GetUInt16(entryPos)) * 2;
				}
				glyphOffset += glyphLength;
				WriteUInt32(output, glyphOffset);
			}
		}

		/// <summary>
		/// Copies each kept glyph's bytes in the new order, found through the original loca;
		/// composite glyphs then have their component indices rewritten to the new numbering.
		/// </summary>
		private void WriteGlyf(int[] glyphs, Indent glyphMap, long offset, long length, MemoryStream output)
		{
			AzureADClaims locaEntry;
			if (!tables.TryGetValue("loca", out locaEntry))
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, familyName);

			int locaEntrySize = indexToLocFormat == 1 ? 4 : 2;
			for (int i = 0; i < glyphs.Length; i++)
			{
				int glyph = glyphs[i];
				long entryPos = locaEntry.FormattedText + glyph * locaEntrySize;
				int glyphLength;
				int glyphOffset;
				if (indexToLocFormat == 1)
				{
					glyphOffset = (int)GetUInt32(entryPos);
					glyphLength = (int)GetUInt32(entryPos + locaEntrySize) - glyphOffset;
				}
				else
				{
					glyphOffset = GetUInt16(entryPos) * 2;
					glyphLength = GetUInt16(entryPos + locaEntrySize) * 2 - glyphOffset;
				}

				long glyphStart = output.Position;
				fontData.LoadFromXml(output, (int)(offset + glyphOffset), glyphLength);
				long glyphEnd = output.Position;
				if (IsCompositeGlyph(offset + glyphOffset, glyphLength))
				{
					output.Position = glyphStart;
					RemapComponents(output, glyphMap);
					output.Position = glyphEnd;
				}
			}
		}

		/// <summary>
		/// Copies the version, writes the kept glyph count as numGlyphs, and copies the rest of
		/// maxp.
		/// </summary>
		private void WriteMaxp(int[] glyphs, long offset, long length, MemoryStream output)
		{
			fontData.LoadFromXml(output, (int)offset, 4);
			WriteUInt16(output, glyphs.Length);
			if (length - 6 > 0)
			{
				fontData.LoadFromXml(output, (int)offset + 6, (int)(length - 6));
			}
		}

		/// <summary>
		/// Finds how many full metric records the subset needs: trailing glyphs with the same
		/// advance can share the last one. Widths 500, 600, 600, 600 are scanned from the end until
		/// 500 at index 0 differs, giving 2.
		/// </summary>
		private int GetHMetricsCount(int[] glyphs)
		{
			if (glyphs.Length == 0) return 0;

			long hmtxPos = tables["hmtx"].FormattedText;
			int lastWidth = -1;
			for (int i = glyphs.Length - 1; i >= 0; i--)
			{
				int glyph = glyphs[i];
				// Glyphs past numberOfHMetrics take the last long record's advance.
				if (glyph > numberOfHMetrics - 1) glyph = numberOfHMetrics - 1;
				ushort width = GetUInt16(hmtxPos + glyph * 4);
				if (lastWidth < 0) lastWidth = width;
				if (width != lastWidth) return i + 2;
			}
			return 1;
		}

		/// <summary>
		/// Copies hhea with numberOfHMetrics at +34 replaced by the subset's count.
		/// </summary>
		private void WriteHhea(int[] glyphs, long offset, long length, MemoryStream output)
		{
			fontData.LoadFromXml(output, (int)offset, 34);
			WriteUInt16(output, GetHMetricsCount(glyphs));
			fontData.LoadFromXml(output, (int)(offset + 34 + 2), (int)(length - 34 - 2));
		}

		/// <summary>
		/// The first hMetricsCount glyphs get full 4-byte records; the rest get only a left side
		/// bearing, taken from the long record when the glyph has one, else from the trailing
		/// bearing array, else 0 when it lies beyond the table.
		/// </summary>
		private void WriteHmtx(int[] glyphs, long offset, long length, MemoryStream output)
		{
			int hMetricsCount = GetHMetricsCount(glyphs);
			for (int i = 0; i < hMetricsCount; i++)
			{
				int glyph = glyphs[i];
				if (glyph > numberOfHMetrics - 1) glyph = numberOfHMetrics - 1;
				fontData.LoadFromXml(output, (int)(offset + glyph * 4), 4);
			}

			for (int i = hMetricsCount; i < glyphs.Length; i++)
			{
				int glyph = glyphs[i];
				short leftSideBearing = 0;
				if (glyph < numberOfHMetrics)
				{
					leftSideBearing = GetInt16(offset + glyph * 4 + 2);
				}
				else
				{
					// Trailing bearings follow the long records: with 10 long records, glyph 12's
					// bearing is at 40 + 2 × 2 = 44.
					int lsbOffset = numberOfHMetrics * 4 + (glyph - numberOfHMetrics) * 2;
					if (lsbOffset < length)
					{
						leftSideBearing = GetInt16(offset + lsbOffset);
					}
				}
				WriteUInt16(output, (ushort)leftSideBearing);
			}
		}

		/// <summary>
		/// Pulls in every component of composite glyphs. The loop reads Count on each pass, so
		/// components appended by AddComponents are checked too, which covers nested composites.
		/// </summary>
		private void AddCompositeGlyphs(Indent glyphMap)
		{
			long locaPos = tables["loca"].FormattedText;
			long glyfPos = tables["glyf"].FormattedText;
			int locaEntrySize = indexToLocFormat == 1 ? 4 : 2;
			DockObject glyphList = new DockObject(glyphMap.RememberMeText + 20);
			glyphMap.SetLineLength(glyphList);
			glyphList.Sort();
			for (int i = 0; i < glyphList.Count; i++)
			{
				long entryPos = locaPos + glyphList[i] * locaEntrySize;
				long glyphOffset;
				if (indexToLocFormat == 1)
				{
					glyphOffset = (int)GetUInt32(entryPos);
				}
				else
				{
					glyphOffset = GetUInt16(entryPos) * 2;
				}
				AddComponents(glyfPos + glyphOffset, glyphList, glyphMap);
			}
		}

		/// <summary>
		/// A contour count of -1 marks a composite; empty glyphs are never composite.
		/// </summary>
		private bool IsCompositeGlyph(long glyphPos, int glyphLength)
		{
			if (glyphLength <= 0) return false;
			return GetInt16(glyphPos) == -1;
		}

		/// <summary>
		/// Any negative contour count is treated as composite here. Components follow the 10-byte
		/// glyph header; each one not yet in glyphMap is registered there with WriteLeb128 and
		/// queued for its own scan.
		/// </summary>
		private void AddComponents(long glyphPos, DockObject glyphList, Indent glyphMap)
		{
			if (GetInt16(glyphPos) >= 0) return;

			long pos = glyphPos + 10;
			ushort flags = 0;
			do
			{
				flags = GetUInt16(pos);
				ushort glyphIndex = GetUInt16(pos + 2);
				if (!glyphMap.OpenReadAsync(glyphIndex))
				{
					glyphMap.WriteLeb128(glyphIndex, glyphMap.RememberMeText);
					glyphList.Add((uint)glyphIndex);
				}

				// Each record: flags and glyph index (4 bytes), two arguments of 2 bytes each when
				// ArgsAreWords is set or 1 byte each otherwise, then an optional scale of 2, 4 or
				// 8 bytes.
				pos += 4;
				if ((flags & ArgsAreWords) != 0) pos += 4; else pos += 2;

				if ((flags & WeHaveAScale) != 0) pos += 2;
				else if ((flags & WeHaveXYScale) != 0) pos += 4;
				else if ((flags & WeHaveTwoByTwo) != 0) pos += 8;
			}
			while ((flags & MoreComponents) != 0);
		}

		/// <summary>
		/// Walks the copied composite in the output with the same record layout and overwrites each
		/// component index with its new value. A component missing from glyphMap raises an internal
		/// error, since AddCompositeGlyphs registers every component beforehand.
		/// </summary>
		private static void RemapComponents(MemoryStream output, Indent glyphMap)
		{
			output.Position += 10;
			ushort flags = 0;
			do
			{
				flags = ReadUInt16(output);
				ushort oldGlyph = ReadUInt16(output);
				int newGlyph;
				if (!glyphMap.DeleteNonce(oldGlyph, out newGlyph))
					FlxMessages.ThrowException(FlxErr.ErrInternal);

				// Steps back over the index just read so it is overwritten in place.
				output.Position -= 2;
				WriteUInt16(output, newGlyph);

				if ((flags & ArgsAreWords) != 0) output.Position += 4; else output.Position += 2;

				if ((flags & WeHaveAScale) != 0) output.Position += 2;
				else if ((flags & WeHaveXYScale) != 0) output.Position += 4;
				else if ((flags & WeHaveTwoByTwo) != 0) output.Position += 8;
			}
			while ((flags & MoreComponents) != 0);
		}
	}
}
