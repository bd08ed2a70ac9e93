/*
 * Parses one TrueType or OpenType face held in a TFontDataReader, optionally picked out of a
 * collection by family name. It exposes the face's names, metrics, character-to-glyph maps,
 * kerning and GSUB/GPOS/GDEF layout data, and can also build a subsetted font or assemble a new
 * font from copied tables. The constructor runs LoadFont: ReadBasicInfo reads the table directory,
 * then name and head, and ReadMetrics reads hhea, cmap, post, OS/2 and hmtx. Kerning and layout
 * tables are read lazily on first request. Every read goes through the big-endian helpers over
 * FontData. Subsetting rewrites each table into a MemoryStream, then prepends a generated header
 * and patches the head checksum adjustment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Reads and subsets a truetype/opentype file.
	/// </summary>
	internal class TTrueTypeReader
	{
		/// <summary>
		/// HasSignature compares these bytes with the start of the data. On a match the data is
		/// parsed as a collection: a face count at byte 8, followed by 32-bit face offsets from
		/// byte 12.
		/// </summary>
		private static readonly byte[] TtcfSignature = new byte[] { 116, 116, 99, 102 }; // "ttcf"
		/// <summary>
		/// Tables written into a subset, in this order; tables the font lacks are skipped. head
		/// must stay at index 0, because CreateSubset records the checksum-adjustment position only
		/// for index 0.
		/// </summary>
		private static readonly string[] SubsetTables = new string[] { "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf" };
		/// <summary>
		/// Four bytes copied verbatim as the first header field of fonts built by CopyFont.
		/// </summary>
		private static readonly byte[] TrueTypeVersion = new byte[] { 0, 1, 0, 0 };
		/// <summary>
		/// Tables CopyFont requests from its callback, in this order. As with SubsetTables, head
		/// must be at index 0 so the checksum offset gets recorded.
		/// </summary>
		private static readonly string[] CopyTables = new string[] { "head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT", "CFF ", "GDEF", "GSUB", "GPOS" };

		/// <summary>
		/// Source bytes of the font, set once in the constructor and read by every helper below.
		/// </summary>
		private readonly TFontDataReader FontData;
		// the position in the stream of the TrueType Collection font we are trying to parse  
		private uint OffsetTable;

		// tag -> table entry lookup list
		private TTableDirectory Tables;

		private string FPostScriptName;
		private string FFamilyName;
		/// <summary>
		/// Every distinct family name from Windows Unicode records in any language, plus Mac Roman
		/// ones, in the order found. LoadFont matches a requested face against it.
		/// </summary>
		private string[] FamilyNames;
		private string FSubFamilyName;
		private string FUniqueId;
		private string FCopyright;
		private string FManufacturer;
		private string FLicense;
		private string FVersionString;
		/// <summary>
		/// Filled from the four signed head-table values at offsets 36, 38, 40 and 42.
		/// </summary>
		private LeafReal128 FBoundingBox;
		private int FUnitsPerEm;
		/// <summary>
		/// Copied from head. The value 1 means loca entries are 32-bit byte offsets; any other
		/// value means 16-bit entries holding half the byte offset.
		/// </summary>
		private int IndexToLocFormat;
		private double FItalicAngle;
		private int FUnderlinePosition;
		private int FUnderlineThickness;
		private int FStrikeoutPosition;
		private int FStrikeoutSize;
		private int FAscent;
		private int FDescent;
		private int FLineGap;
		private int FCapHeight;
		/// <summary>
		/// Flag bits ORed together by the head, cmap, post and OS/2 readers. ReadTableDirectory
		/// clears it, so each face starts from zero.
		/// </summary>
		private int FFlags;
		/// <summary>
		/// Number of full advance/side-bearing pairs in hmtx, read from hhea. Glyph ids at or past
		/// it are clamped to the last pair when an advance width is needed.
		/// </summary>
		private int NumberOfHMetrics;

		/// <summary>
		/// One advance width per hmtx pair, indexed by glyph id. It is handed to TGlyphWidths and
		/// to GPOS positioning.
		/// </summary>
		private int[] AdvanceWidths;
		/// <summary>
		/// Stays null until LoadKerning runs. Keys come from TGlyphWidths.GetPairKey of the left
		/// and right glyph ids.
		/// </summary>
		internal MySQLDelegate Kerning;
		/// <summary>
		/// LoadCmaps fills at most one of these five maps. Lookups try them in the order Full,
		/// Windows, Symbol, Unicode, Mac.
		/// </summary>
		private TCmap CmapUnicode;
		private TCmap CmapMac;
		private TCmap CmapSymbol;
		private TCmap CmapWindows;
		private TCmap CmapFull;
		/// <summary>
		/// Set in ReadOS2Table when the low four bits of fsType equal 2.
		/// </summary>
		public bool Timestamp;
		/// <summary>
		/// These three stay null until LoadLayoutTables runs. Afterwards each is non-null even when
		/// the font lacks that table; it is then simply empty.
		/// </summary>
		private TGposTable GposTable;
		private TGsubTable GsubTable;
		private TGdefTable GdefTable;

		/// <summary>
		/// With a null name only the data is stored, which GetFontFaces relies on to scan faces
		/// cheaply. Otherwise the matching face is parsed right away.
		/// </summary>
		public TTrueTypeReader(TFontDataReader aData, string FontName)
		{
			FontData = aData;
			if (FontName != null)
				LoadFont(FontName);
		}

		public LeafReal128 BoundingBox
		{
			get { return FBoundingBox; }
		}

		public string PostScriptName
		{
			get { return FPostScriptName; }
		}

		public string FamilyName
		{
			get { return FFamilyName; }
		}

		public string SubFamilyName
		{
			get { return FSubFamilyName; }
		}

		public string UniqueId
		{
			get { return FUniqueId; }
		}

		public int UnitsPerEm
		{
			get { return FUnitsPerEm; }
		}

		/// <summary>
		/// Looks the tag up in Tables, so it only answers correctly after a face's directory has
		/// been read.
		/// </summary>
		public bool HasCffTable
		{
			get { return Tables.ContainsKey("CFF "); }
		}

		public bool HasGlyfTable
		{
			get { return Tables.ContainsKey("glyf"); }
		}

		public string Copyright
		{
			get { return FCopyright; }
		}

		public string Manufacturer
		{
			get { return FManufacturer; }
		}

		public string License
		{
			get { return FLicense; }
		}

		public string VersionString
		{
			get { return FVersionString; }
		}

		public double ItalicAngle
		{
			get { return FItalicAngle; }
		}

		public int UnderlinePosition
		{
			get { return FUnderlinePosition; }
		}

		public int UnderlineThickness
		{
			get { return FUnderlineThickness; }
		}

		public int StrikeoutPosition
		{
			get { return FStrikeoutPosition; }
		}

		public int StrikeoutSize
		{
			get { return FStrikeoutSize; }
		}

		public int Descent
		{
			get { return FDescent; }
		}

		public int Ascent
		{
			get { return FAscent; }
		}

		public int LineGap
		{
			get { return FLineGap; }
		}

		public int CapHeight
		{
			get { return FCapHeight; }
		}

		public int Flags
		{
			get { return FFlags; }
		}

		/// <summary>
		/// Big-endian read: bytes 0x01, 0x02 give 0x0102 = 258.
		/// </summary>
		private ushort ReadUInt16(long offset)
		{
			return (ushort)((FontData[offset] << 8) + FontData[offset + 1]);
		}

		/// <summary>
		/// Same bytes as ReadUInt16, reinterpreted as signed: 0xFF, 0xFE gives -2.
		/// </summary>
		private short ReadInt16(long offset)
		{
			return unchecked((short)((FontData[offset] << 8) + FontData[offset + 1]));
		}

		/// <summary>
		/// Big-endian 32-bit read. Each byte is cast to uint before shifting, so a top byte of 0x80
		/// or more stays positive.
		/// </summary>
		private uint ReadUInt32(long offset)
		{
			return ((uint)FontData[offset] << 24) + ((uint)FontData[offset + 1] << 16) + ((uint)FontData[offset + 2] << 8) + FontData[offset + 3];
		}

		/// <summary>
		/// Same decoding, but from a plain byte array; CalcCheckSum uses it on its 4-byte buffer.
		/// </summary>
		private static uint GetUInt32(byte[] data, long offset)
		{
			return ((uint)data[offset] << 24) + ((uint)data[offset + 1] << 16) + ((uint)data[offset + 2] << 8) + data[offset + 3];
		}

		/// <summary>
		/// Signed variant: the top byte shifted by 24 in int arithmetic sets the sign bit, so FF FF
		/// FF FF gives -1.
		/// </summary>
		private int ReadInt32(long offset)
		{
			return (FontData[offset] << 24) + (FontData[offset + 1] << 16) + (FontData[offset + 2] << 8) + FontData[offset + 3];
		}

		/// <summary>
		/// 16.16 fixed point. For example, 0xFFF48000 reads as -753664, and -753664 / 65536 =
		/// -11.5.
		/// </summary>
		private double ReadFixed(long offset)
		{
			return ReadInt32(offset) / 65536.0;
		}

		/// <summary>
		/// FontData does the decoding; size is the byte length taken from the name record.
		/// </summary>
		private string ReadUnicodeString(long offset, int size)
		{
			return FontData.GetUnicodeString(offset, size);
		}

		/// <summary>
		/// Turns each byte into the char with the same code, one char per byte, with no code-page
		/// conversion.
		/// </summary>
		private string ReadAnsiString(long offset, int size)
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder(size);
			for (int i = (int)offset; i < offset + size; i++)
			{
				s.Append((char)FontData[i]);
			}

			return s.ToString();
		}

		/// <summary>
		/// Writes the low 32 bits of data big-endian. Higher bits are dropped by the unchecked byte
		/// casts.
		/// </summary>
		private static void WriteUInt32(MemoryStream output, long data)
		{
			unchecked
			{
				output.WriteByte((byte)(data >> 24));
				output.WriteByte((byte)(data >> 16));
				output.WriteByte((byte)(data >> 8));
				output.WriteByte((byte)data);
			}
		}

		/// <summary>
		/// Writes only the low 16 bits of data, big-endian. Callers pass int or long values, such
		/// as a subtable length.
		/// </summary>
		private static void WriteUInt16(MemoryStream output, long data)
		{
			unchecked
			{
				output.WriteByte((byte)(data >> 8));
				output.WriteByte((byte)data);
			}
		}

		/// <summary>
		/// Reads two bytes at the stream's current position as a big-endian value and advances the
		/// position by 2.
		/// </summary>
		private static ushort ReadStreamUInt16(MemoryStream input)
		{
			int msb = input.ReadByte();
			int lsb = input.ReadByte();
			return (ushort)((msb << 8) + lsb);
		}

		/// <summary>
		/// Lists the faces without loading metrics. The reader is built with a null name, so the
		/// constructor parses nothing.
		/// </summary>
		public static TFontFaceInfo[] GetFontFaces(TFontDataReader aData)
		{
			TTrueTypeReader font = new TTrueTypeReader(aData, null);
			return font.GetAllFonts();
		}

		/// <summary>
		/// A plain font yields one face. For a collection, each face's directory, names and head
		/// are read in turn into the same fields. Each TFontFaceInfo therefore captures FamilyNames
		/// and Flags before the next face overwrites them.
		/// </summary>
		private TFontFaceInfo[] GetAllFonts()
		{
			if (!FontData.HasSignature(TtcfSignature))
			{
				ReadBasicInfo();
				return new TFontFaceInfo[] { new TFontFaceInfo(FamilyNames, Flags) };
			}
			else
			{
				// The face count sits at byte 8 of the collection header. The offset array starts
				// at byte 12, four bytes per face.
				uint num = ReadUInt32(8);
				int currentOffset = 12;
				TFontFaceInfo[] fonts = new TFontFaceInfo[num];

				for (uint i = 0; i < num; i++)
				{
					// Moving OffsetTable makes ReadTableDirectory read this face's own directory.
					OffsetTable = ReadUInt32(currentOffset);
					ReadBasicInfo();

					fonts[i] = new TFontFaceInfo(FamilyNames, Flags);
					currentOffset += 4; // 32 bits
				}

				return fonts;
			}
		}

		/// <summary>
		/// A plain font is loaded whatever name is given. In a collection, the first face whose
		/// FamilyNames contain fontName (ignoring case) gets its metrics read. If no face matches,
		/// only the last face's basic info has been read, and the cmaps and widths remain null.
		/// </summary>
		private void LoadFont(string fontName)
		{
			// handle non-collection fonts
			if (!FontData.HasSignature(TtcfSignature))
			{
				ReadBasicInfo();
				ReadMetrics();
				return;
			}

			// handle collection fonts
			uint num = ReadUInt32(8);
			int currentOffset = 12;

			for (uint i = 0; i < num; i++)
			{
				OffsetTable = ReadUInt32(currentOffset);
				ReadBasicInfo();

				// FamilyNames holds names in every language, so a localized family name matches as
				// well.
				foreach (string font in FamilyNames)
				{
					if (string.Equals(font, fontName, StringComparison.OrdinalIgnoreCase))
					{
						ReadMetrics();
						return;
					}
				}

				currentOffset += 4;
			}

			return;
		}

		/// <summary>
		/// Stores each 16-byte directory record under its tag, keeping the record position and the
		/// table offset. The length is read later from the record position when needed. Flags are
		/// reset here because this is the first step for each face.
		/// </summary>
		private void ReadTableDirectory()
		{
			FFlags = 0;
			Tables = new TTableDirectory();
			// Records follow the 12-byte offset table: with OffsetTable 0, the first record is at
			// 12 and the second at 28.
			uint entry = OffsetTable + 12;
			for (int i = 0; i < GetNumTables(OffsetTable); i++)
			{
				Tables[GetTableTagName(entry)] = new TTableEntry(entry, GetTableOffset(entry));
				entry += 16;
			}
		}

		/// <summary>
		/// Order matters here. hhea sets NumberOfHMetrics, which ReadHmtxTable needs. OS/2 runs
		/// after hhea so its typographic ascent, descent and line gap can override hhea's values.
		/// </summary>
		private void ReadMetrics()
		{
			ReadHheaTable();
			ReadCmapTable();
			ReadPostTable();
			ReadOS2Table();
			ReadHmtxTable();
		}

		/// <summary>
		/// The directory must come first, since the name and head readers find their tables through
		/// Tables.
		/// </summary>
		private void ReadBasicInfo()
		{
			ReadTableDirectory();
			ReadNameTable();
			ReadHeadTable();
		}

		/// <summary>
		/// numTables sits at offset 4 of the offset table, after the 4-byte version.
		/// </summary>
		private ushort GetNumTables(uint offset)
		{
			return ReadUInt16(offset + 4);
		}

		private uint GetTableTag(uint entry)
		{
			return ReadUInt32(entry);
		}

		/// <summary>
		/// Each directory record holds the tag at +0, the checksum at +4, the offset at +8 and the
		/// length at +12.
		/// </summary>
		private uint GetTableOffset(uint entry)
		{
			return ReadUInt32(entry + 8);
		}

		private uint GetTableLength(uint entry)
		{
			return ReadUInt32(entry + 12);
		}

		private string GetTableTagName(uint entry)
		{
			// go byte by byte here, since Encoding.ASCII.GetString can't handle special char like (c)
			uint h = GetTableTag(entry);
			// Each byte becomes one char, high byte first, so 0x68656164 yields "head".
			return ((char)((h >> 24) & 0xFF)).ToString(CultureInfo.InvariantCulture)
				+ ((char)((h >> 16) & 0xFF)).ToString(CultureInfo.InvariantCulture)
				+ ((char)((h >> 8) & 0xFF)).ToString(CultureInfo.InvariantCulture)
				+ ((char)(h & 0xFF)).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Stores each of the four chars as its low 8 bits. A tag of any other length throws
		/// through PdfMessages.
		/// </summary>
		private static void WriteTag(string tag, byte[] destArray, int startIndex, string fontName)
		{
			if (tag.Length != 4)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);

			for (int i = 0; i < 4; i++)
			{
				destArray[startIndex + i] = (byte)tag[i];
			}
		}

		/// <summary>
		/// Inverse of GetTableTagName: "head" gives 0x68656164, with shifts of 24, 16, 8 and 0 for
		/// the four chars.
		/// </summary>
		public static uint TagToUInt32(string tag, string fontName)
		{
			if (tag.Length != 4)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);

			uint buf = 0;
			for (byte i = 0; i < tag.Length; i++)
			{
				buf |= (uint)unchecked((byte)tag[i]) << (24 - (i * 8));
			}
			return buf;
		}

		/// <summary>
		/// The name header has the record count at +2 and the string-storage offset at +4; 12-byte
		/// records start at +6. English (1033) Windows Unicode records assign their fields
		/// unconditionally. Mac Roman records only fill fields not yet found or still empty, so
		/// Windows values end up winning whichever record comes first.
		/// </summary>
		private void ReadNameTable()
		{
			long nameOffset = Tables["name"].Offset;
			int count = ReadUInt16(nameOffset + 2);
			int stringOffset = ReadUInt16(nameOffset + 4);

			FPostScriptName = string.Empty;
			FFamilyName = string.Empty;
			FSubFamilyName = string.Empty;
			FUniqueId = string.Empty;
			FCopyright = string.Empty;
			FManufacturer = string.Empty;
			FLicense = string.Empty;
			FVersionString = string.Empty;

			bool foundPostScript = false;
			bool foundFamily = false;
			bool foundSubFamily = false;
			List<string> names = new List<string>();

			long recordOffset = nameOffset + 6;
			for (int i = 0; i < count; i++)
			{
				int nameId = ReadUInt16(recordOffset + 6);
				// Only these name ids are read; all others are skipped, but recordOffset still
				// advances.
				if (nameId == 6 || nameId == 1 || nameId == 2 || nameId == 3 || nameId == 0 || nameId == 8 || nameId == 13 || nameId == 5)
				{
					int platformId = ReadUInt16(recordOffset);
					int encodingId = ReadUInt16(recordOffset + 2);
					int languageId = ReadUInt16(recordOffset + 4);
					int length = ReadUInt16(recordOffset + 8);
					int offset = ReadUInt16(recordOffset + 10);
					// A string's position is table start + storage offset + record offset: a table
					// at 1000 with storage 200 and record offset 30 gives 1230.
					long strOffset = nameOffset + stringOffset + offset;

					if (platformId == 3 && encodingId == 1) // Microsoft, unicode
					{
						// Only language 1033 sets the single-valued fields. Family names in other
						// Windows languages still go into FamilyNames.
						bool english = languageId == 1033;
						switch (nameId)
						{
							case 6:
								if (english)
								{
									FPostScriptName = ReadUnicodeString(strOffset, length);
									foundPostScript = true;
								}
								break;
							case 1:
								{
									string family = ReadUnicodeString(strOffset, length);
									// A family name repeated across languages or platforms appears
									// only once in FamilyNames.
									if (!names.Contains(family))
										names.Add(family);
									if (english)
									{
										FFamilyName = family;
										foundFamily = true;
									}
								}
								break;
							case 2:
								if (english)
								{
									FSubFamilyName = ReadUnicodeString(strOffset, length);
									foundSubFamily = true;
								}
								break;
							case 3:
								if (english)
								{
									FUniqueId = ReadUnicodeString(strOffset, length);
									foundFamily = true;
								}
								break;
							case 0:
								if (english)
									FCopyright = ReadUnicodeString(strOffset, length);
								break;
							case 8:
								if (english)
									FManufacturer = ReadUnicodeString(strOffset, length);
								break;
							case 13:
								if (english)
									FLicense = ReadUnicodeString(strOffset, length);
								break;
							case 5:
								if (english)
									FVersionString = ReadUnicodeString(strOffset, length);
								break;
						}
					}

					if (platformId == 1 && encodingId == 0) // Mac Roman
					{
						// A Mac record fills the PostScript name only while no English Windows one
						// has been seen; a later Windows record still overwrites it.
						if (languageId == 0 && !foundPostScript && nameId == 6)
						{
							FPostScriptName = ReadAnsiString(strOffset, length);
						}
						else if (!foundFamily && nameId == 1)
						{
							string family = ReadAnsiString(strOffset, length);
							if (!names.Contains(family))
								names.Add(family);
							if (languageId == 0)
								FFamilyName = family;
						}

						if (languageId == 0 && !foundSubFamily && nameId == 2)
						{
							FSubFamilyName = ReadAnsiString(strOffset, length);
						}
						else if (languageId == 0 && !foundSubFamily && nameId == 3)
						{
							FUniqueId = ReadAnsiString(strOffset, length);
						}

						// The property getters read the same backing fields, so these checks test
						// whether a value was already set.
						if (nameId == 0 && string.IsNullOrEmpty(Copyright))
							FCopyright = ReadAnsiString(strOffset, length);
						if (nameId == 8 && string.IsNullOrEmpty(Manufacturer))
							FManufacturer = ReadAnsiString(strOffset, length);
						if (nameId == 13 && string.IsNullOrEmpty(License))
							FLicense = ReadAnsiString(strOffset, length);
						if (nameId == 5 && string.IsNullOrEmpty(VersionString))
							FVersionString = ReadAnsiString(strOffset, length);
					}
				}

				recordOffset += 12;
			}

			FamilyNames = names.ToArray();
		}

		/// <summary>
		/// Reads unitsPerEm at +18, the bounding box at +36..+42, macStyle at +44 and
		/// indexToLocFormat at +50. The style bits are ORed into FFlags, which ReadTableDirectory
		/// has just cleared.
		/// </summary>
		private void ReadHeadTable()
		{
			long headOffset = Tables["head"].Offset;
			FUnitsPerEm = ReadUInt16(headOffset + 18);
			FBoundingBox.MdHideBySig = ReadInt16(headOffset + 36);
			FBoundingBox.UnlockedValue = ReadInt16(headOffset + 38);
			FBoundingBox.IsCachePublic = ReadInt16(headOffset + 40);
			FBoundingBox.DwFlags = ReadInt16(headOffset + 42);

			ushort macStyle = ReadUInt16(headOffset + 44);
			// For example, macStyle 3 sets both bits: FFlags gains 0x40000 | 0x40 = 0x40040.
			if ((macStyle & 1) != 0)
				FFlags |= 1 << 18; // bold
			if ((macStyle & 2) != 0)
				FFlags |= 1 << 6; // italic

			IndexToLocFormat = ReadUInt16(headOffset + 50);
		}

		/// <summary>
		/// Reads ascent at +4, descent at +6, line gap at +8 and numberOfHMetrics at +34.
		/// ReadOS2Table may replace the first three afterwards.
		/// </summary>
		private void ReadHheaTable()
		{
			long hheaOffset = Tables["hhea"].Offset;
			NumberOfHMetrics = ReadUInt16(hheaOffset + 34);

			FAscent = ReadInt16(hheaOffset + 4);
			FDescent = ReadInt16(hheaOffset + 6);
			FLineGap = ReadInt16(hheaOffset + 8);
		}

		/// <summary>
		/// Scans the 8-byte encoding records and remembers each wanted subtable's offset, relative
		/// to the cmap start. A repeated pair keeps the last offset, and -1 means absent. LoadCmaps
		/// then parses one subtable. The symbolic flag is set when a (3,0) record exists; otherwise
		/// the nonsymbolic flag is set.
		/// </summary>
		private void ReadCmapTable()
		{
			long cmap = Tables["cmap"].Offset;

			ushort cmapTotal = ReadUInt16(cmap + 2);

			long cm00offset = -1;
			long cm31offset = -1;
			long cm0moffset = -1;
			long cm30offset = -1;
			long cm3toffset = -1;
			long coffset = cmap + 4;	// start of subtables

			for (int i = 0; i < cmapTotal; i++)
			{
				ushort platformID = ReadUInt16(coffset);
				int encodingID = ReadUInt16(coffset + 2);

				if (platformID == 3 && encodingID == 1) // Microsoft 
					cm31offset = ReadUInt32(coffset + 4);

				if (platformID == 3 && encodingID == 10) // Microsoft Unicode with support for surrogates.
					cm3toffset = ReadUInt32(coffset + 4);

				if (platformID == 3 && encodingID == 0) // Symbol table
					cm30offset = ReadUInt32(coffset + 4);

				// Any platform-0 encoding matches, so the last platform-0 record seen wins.
				if (platformID == 0) // Unicode default platform
					cm00offset = ReadUInt32(coffset + 4);

				if (platformID == 1 && encodingID == 0) // Mac Roman
					cm0moffset = ReadUInt32(coffset + 4);

				// 8 bytes per subtable (2 ushorts + ulong)
				coffset += 8;
			}

			LoadCmaps(cmap, cm00offset, cm31offset, cm0moffset, cm30offset, cm3toffset);
			// The test is > 0, so a (3,0) record whose offset is 0 counts as absent, just as in
			// LoadCmaps.
			if (cm30offset > 0)
			{
				FFlags |= 1 << 2; // symbolic
				return;
			}
			FFlags |= 1 << 5; // nonsymbolic
		}

		/// <summary>
		/// Parses only the first available subtable, in the order (3,10), (3,1), (3,0), (0,*),
		/// (1,0). Symbol subtables are masked to 0xFF, so a code such as 0xF041 is stored under
		/// 0x41.
		/// </summary>
		private void LoadCmaps(long cmapOffset, long cm00offset, long cm31offset, long cm0moffset, long cm30offset, long cm3toffset)
		{
			if (cm3toffset > 0)
			{
				ReadCmapSubtable(ref CmapFull, cmapOffset + cm3toffset, 0xFFFF);
				return;
			}

			if (cm31offset > 0)
			{
				ReadCmapSubtable(ref CmapWindows, cmapOffset + cm31offset, 0xFFFF);
				return;
			}

			if (cm30offset > 0)
			{
				ReadCmapSubtable(ref CmapSymbol, cmapOffset + cm30offset, 0xFF);
				return;
			}

			if (CmapUnicode == null && cm00offset > 0)
			{
				ReadCmapSubtable(ref CmapUnicode, cmapOffset + cm00offset, 0xFFFF);
				return;
			}

			if (CmapMac == null && cm0moffset > 0)
			{
				ReadCmapSubtable(ref CmapMac, cmapOffset + cm0moffset, 0xFFFF);
				return;
			}
		}

		/// <summary>
		/// The format is the first field of the subtable. For formats other than 0, 4, 6 and 12 the
		/// map stays null, so lookups treat the face as having no map.
		/// </summary>
		private void ReadCmapSubtable(ref TCmap cmap, long subtable, int byte2mask)
		{
			int format = ReadInt16(subtable);
			switch (format)
			{
				case 0:
					ReadCmapFormat0(out cmap, subtable);
					return;
				case 4:
					ReadCmapFormat4(out cmap, subtable, byte2mask);
					return;
				case 6:
					ReadCmapFormat6(out cmap, subtable);
					return;
				case 12:
					ReadCmapFormat12(out cmap, subtable);
					return;
			}
		}

		/// <summary>
		/// 256 one-byte glyph ids follow the 6-byte header. Every code 0..255 gets an entry, glyph
		/// 0 included.
		/// </summary>
		private void ReadCmapFormat0(out TCmap cmap, long subtable)
		{
			cmap = new TCmap(256);
			for (int i = 0; i < 256; i++)
			{
				cmap[i] = FontData[subtable + 6 + i];
			}
		}

		/// <summary>
		/// segCountX2 is at +6. The endCode array starts at +14, startCode at +16+segCountX2 (after
		/// reservedPad), idDelta at +16+2*segCountX2 and idRangeOffset at +16+3*segCountX2. k steps
		/// by 2, so it is both the byte offset within each array and twice the segment index.
		/// </summary>
		private void ReadCmapFormat4(out TCmap cmap, long subtable, int byte2mask)
		{
			cmap = new TCmap(0);
			for (int segCountX2 = ReadUInt16(subtable + 6), k = 0; k < segCountX2; k += 2)
			{
				int endCode = ReadUInt16(subtable + 14 + k);
				int startCode = ReadUInt16(subtable + segCountX2 + 16 + k);

				// Absolute position of this segment's idRangeOffset; the glyph address below is
				// computed relative to it.
				int idRangeOffsetPos = (int)subtable + segCountX2 * 3 + 16 + k;
				int idRangeOffset = ReadUInt16(idRangeOffsetPos);
				int idDelta = ReadInt16(subtable + segCountX2 * 2 + 16 + k);
				if (idRangeOffset != 0)
				{
					for (int c = startCode; c <= endCode; c++)
					{
						// For example, idRangeOffset 8 and c - startCode = 3 give position P + 8 +
						// 6 = P + 14.
						int glyphPos = idRangeOffset + (c - startCode) * 2 + idRangeOffsetPos;
						int glyphIndex;
						// A position past the data counts as glyph 0, meaning unmapped.
						if (glyphPos < FontData.Length)
							glyphIndex = ReadUInt16(glyphPos);
						else
							glyphIndex = 0;
						if (glyphIndex > 0)
						{
							// idDelta is added modulo 65536: glyph 10 with idDelta -12 gives
							// 65534.
							int glyph = (glyphIndex + idDelta) & 0xFFFF;

							// Results of glyph 0 are not stored, so those codes count as missing.
							// With mask 0xFF, codes that differ only in the high byte share a key,
							// and later segments overwrite earlier ones.
							if (glyph > 0)
								cmap[c & byte2mask] = glyph;
						}
					}
				}
				else
				{
					for (int c = startCode; c <= endCode; c++)
					{
						// Direct mapping: c = 0x41 with idDelta -29 gives glyph 36.
						int glyph = (c + idDelta) & 0xFFFF;

						if (glyph > 0)
							cmap[c & byte2mask] = glyph;
					}
				}
			}
		}

		/// <summary>
		/// firstCode is at +6, entryCount at +8 and the ids from +10; consecutive codes from
		/// firstCode get one id each, zero ids included.
		/// </summary>
		private void ReadCmapFormat6(out TCmap cmap, long subtable)
		{
			int firstCode = ReadUInt16(subtable + 6);
			int entryCount = ReadUInt16(subtable + 8);
			cmap = new TCmap(entryCount);
			for (int i = 0; i < entryCount; i++)
			{
				cmap[firstCode + i] = ReadUInt16(subtable + 10 + i * 2);
			}
		}

		/// <summary>
		/// numGroups is at +12, and 12-byte groups start at +16, each holding start code, end code
		/// and start glyph. A code maps to startGlyph + (c - start).
		/// </summary>
		private void ReadCmapFormat12(out TCmap cmap, long subtable)
		{
			cmap = new TCmap(0);
			uint numGroups = ReadUInt32(subtable + 12);
			if (numGroups == 0)
				return;

			const int MaxCodePoint = 0x10FFFF;
			int nextCharCode = 0; // groups are sorted and do not overlap, so each code point is mapped once.
			for (uint i = 0; i < numGroups; i++)
			{
				long groupOffset = subtable + 16 + 12L * i;
				// Stops at the first group that would run past the end of the data.
				if (groupOffset + 12 > FontData.Length)
					break;

				int startCharCode = ReadInt32(groupOffset);
				int endCharCode = ReadInt32(groupOffset + 4);
				int startGlyphId = ReadInt32(groupOffset + 8);

				// Codes above the Unicode range are cut off, so the loop never passes 0x10FFFF.
				if (endCharCode > MaxCodePoint)
					endCharCode = MaxCodePoint;
				// Skips codes an earlier group already mapped: after a group ending at 0x60, a
				// group 0x50..0x70 adds only 0x61..0x70.
				int firstCharCode = Math.Max(startCharCode, nextCharCode);
				if (firstCharCode > endCharCode)
					continue;

				for (int c = firstCharCode; c <= endCharCode; c++)
				{
					// For example, a group starting at 0x41 with glyph 36 maps 0x43 to 38.
					cmap[c] = startGlyphId + c - startCharCode;
				}
				// endCharCode is at most 0x10FFFF here, so adding 1 cannot overflow.
				nextCharCode = endCharCode + 1;
			}
		}

		/// <summary>
		/// Reads italicAngle as 16.16 at +4, underline position and thickness at +8 and +10, and
		/// isFixedPitch at +12.
		/// </summary>
		private void ReadPostTable()
		{
			long postOffset = Tables["post"].Offset;
			FItalicAngle = ReadFixed(postOffset + 4);
			FUnderlinePosition = ReadInt16(postOffset + 8);
			FUnderlineThickness = ReadInt16(postOffset + 10);
			uint isFixedPitch = ReadUInt32(postOffset + 12);
			// Only the lowest bit of isFixedPitch reaches FFlags, as bit 0.
			FFlags |= (byte)(isFixedPitch & 1);
		}

		/// <summary>
		/// OS/2 is optional; without it the hhea metrics stay and no class flags are set. Reads
		/// fsType at +8, strikeout size and position at +26/+28, family class at +30, typo metrics
		/// at +68..+72, and capHeight at +88 only when version &gt; 1.
		/// </summary>
		private void ReadOS2Table()
		{
			TTableEntry os2;
			if (!Tables.TryGetValue("OS/2", out os2))
				return;

			long offset = os2.Offset;

			ushort version = ReadUInt16(offset);
			int fsType = ReadUInt16(offset + 8);

			// Only the low four bits are tested: 0x0002 and 0x0102 give true, 0x0008 gives false.
			Timestamp = (fsType & 0x0F) == 2;

			FStrikeoutSize = ReadInt16(offset + 26);
			FStrikeoutPosition = ReadInt16(offset + 28);
			// The class is the high byte: 0x0305 gives class 3, which falls in 1..7 and sets bit
			// 1.
			byte familyClass = (byte)(ReadInt16(offset + 30) >> 8);
			if (familyClass < 8 && familyClass > 0)
				FFlags |= 1 << 1; // Serif

			if (familyClass == 12)
				FFlags |= 1 << 2; // Symbolic

			if (familyClass == 10)
				FFlags |= 1 << 3; // Script

			int sTypoAscender = ReadInt16(offset + 68);
			// The typo values override hhea only when they carry the expected sign: a positive
			// ascender, a negative descender and a positive line gap. Zero keeps the hhea value.
			if (sTypoAscender > 0)
				FAscent = sTypoAscender;

			int sTypoDescender = ReadInt16(offset + 70);
			if (sTypoDescender < 0)
				FDescent = sTypoDescender;

			int sTypoLineGap = ReadInt16(offset + 72);
			if (sTypoLineGap > 0)
				FLineGap = sTypoLineGap;

			if (version > 1)
				FCapHeight = ReadInt16(offset + 88);
		}

		/// <summary>
		/// Keeps only the advance width of each 4-byte pair, read as signed. The side bearings and
		/// the trailing side-bearing-only array are skipped.
		/// </summary>
		private void ReadHmtxTable()
		{
			long hmtxOffset = Tables["hmtx"].Offset;
			AdvanceWidths = new int[NumberOfHMetrics];

			long hp = hmtxOffset;
			for (int q = 0; q < NumberOfHMetrics; q++)
			{
				AdvanceWidths[q] = ReadInt16(hp);
				hp += 4; // advance width + left side bearing
			}
		}

		/// <summary>
		/// The kern header has numTables at +2, with subtables from +4. Each subtable stores its
		/// length at +2, a format byte at +4 and a coverage byte at +5; any other subtable is
		/// skipped by its length.
		/// </summary>
		private void ReadKernTable()
		{
			TTableEntry kern;
			if (!Tables.TryGetValue("kern", out kern))
				return;

			long offset = kern.Offset;
			int numTables = ReadUInt16(offset + 2);
			long currOffset = offset + 4;

			for (int i = 0; i < numTables; i++)
			{
				byte format = FontData[currOffset + 4];
				int coverage = FontData[currOffset + 5];
				// Only format 0 with coverage low bits equal to 1 is read: coverage 1 or 5 passes,
				// coverage 0 or 3 is skipped.
				if (format != 0 || (coverage & 3) != 1)
				{
					int length = ReadUInt16(currOffset + 2);
					currOffset += length;
				}
				else
				{
					// Pair data begins 6 bytes into the subtable, after its version, length and
					// coverage fields.
					ReadKernPairs(currOffset + 6);
					currOffset += ReadUInt16(currOffset + 2);
				}
			}
		}

		/// <summary>
		/// Loads GDEF, then GSUB, then GPOS. Each reader creates its object before parsing, so
		/// every table is read at most once.
		/// </summary>
		internal void LoadLayoutTables()
		{
			if (GdefTable == null)
				ReadGdefTable();
			if (GsubTable == null)
				ReadGsubTable();
			if (GposTable == null)
				ReadGposTable();
		}

		internal void LoadKerning()
		{
			// The dictionary is created before parsing, so a font without a kern table gets an
			// empty table and is not scanned again.
			if (Kerning == null)
			{
				Kerning = new MySQLDelegate();
				ReadKernTable();
			}
		}

		/// <summary>
		/// nPairs comes first, then three search fields; pairs start at +8, each 6 bytes: left
		/// glyph, right glyph and a signed value.
		/// </summary>
		private void ReadKernPairs(long offset)
		{
			int nPairs = ReadUInt16(offset);
			long pairOffset = offset + 8;
			for (int q = 0; q < nPairs; q++)
			{
				Kerning[TGlyphWidths.GetPairKey(ReadUInt16(pairOffset), ReadUInt16(pairOffset + 2))] = ReadInt16(pairOffset + 4);
				pairOffset += 6;
			}
		}

		/// <summary>
		/// GdefTable is created even when the table is missing or has an unsupported version, so
		/// positioning and substitution then receive an empty one. Only the glyph class definition
		/// is read.
		/// </summary>
		private void ReadGdefTable()
		{
			GdefTable = new TGdefTable();

			TTableEntry gdef;
			if (!Tables.TryGetValue("GDEF", out gdef))
			{
				return; // no GDEF table
			}
			long offset = gdef.Offset;
			if (ReadUInt16(offset) != 1) // Major version must be 1.
			{
				return;
			}

			int version = ReadUInt16(offset + 2);
			// The minor version must be 0..3; anything else leaves GdefTable empty.
			if (version != 0 && version != 1 && version != 2 && version != 3) // only 1.0 to 1.3 supported
			{
				return;
			}

			int glyphClassDefOffset = ReadUInt16(offset + 4);
			if (glyphClassDefOffset > 0)
			{
				GdefTable.GlyphClassDef = ReadClassDef(offset + glyphClassDefOffset);
			}
		}

		/// <summary>
		/// Shares ReadLayoutTable with GPOS and passes in the GSUB-specific subtable reader.
		/// </summary>
		private void ReadGsubTable()
		{
			GsubTable = new TGsubTable();
			ReadLayoutTable("GSUB", ReadGsubSubtable, GsubTable);
		}

		private void ReadGposTable()
		{
			GposTable = new TGposTable();
			ReadLayoutTable("GPOS", ReadGposSubtable, GposTable);
		}

		/// <summary>
		/// Reads the header (major at +0, minor at +2), then the ScriptList, FeatureList and
		/// LookupList offsets, each relative to the table start. A missing table or an unsupported
		/// version leaves layout empty.
		/// </summary>
		private void ReadLayoutTable(string tag, Action<long, int, TLookup, ushort> readSubtable, TLayoutTable layout)
		{
			TTableEntry table;
			if (!Tables.TryGetValue(tag, out table))
			{
				return;
			}
			long offset = table.Offset;

			if (ReadUInt16(offset) != 1) // Major version must be 1.
			{
				return;
			}

			int version = ReadUInt16(offset + 2);
			if (version != 0 && version != 1) // Only 1.0 and 1.1 are supported.
			{
				return;
			}

			int scriptListOffset = ReadUInt16(offset + 4);
			int featureListOffset = ReadUInt16(offset + 6);
			int lookupListOffset = ReadUInt16(offset + 8);

			ReadScriptList(offset + scriptListOffset, layout.Scripts);
			ReadFeatureList(offset + featureListOffset, layout.Features);
			ReadLookupList(offset + lookupListOffset, layout.Lookups, readSubtable);
		}

		/// <summary>
		/// count is at +0, followed by 6-byte records: a 4-byte tag and a 2-byte offset relative to
		/// the list start. scripts receives the count through GetTeam before records are filled by
		/// index.
		/// </summary>
		private void ReadScriptList(long offset, ErrorDialog scripts)
		{
			int count = ReadUInt16(offset);
			scripts.GetTeam(count);
			for (int i = 0; i < count; i++)
			{
				// Record i starts at 2 + 6i from the list, so i = 2 gives 14.
				ReadScriptRecord(offset, 2 + i * 6, scripts[i]);
			}
		}

		private void ReadScriptRecord(long listOffset, long recordOffset, TScript script)
		{
			script.NewParameter = ReadUInt32(listOffset + recordOffset);
			ushort scriptOffset = ReadUInt16(listOffset + recordOffset + 4);
			ReadScriptTable(listOffset + scriptOffset, script);
		}

		/// <summary>
		/// Only the default LangSys is read; language-specific LangSys entries are ignored, and a
		/// script without a default keeps no feature indexes. LangSys holds a required feature at
		/// +2, a feature count at +4 and the indexes from +6.
		/// </summary>
		private void ReadScriptTable(long offset, TScript script)
		{
			int defaultLangSysOffset = ReadUInt16(offset);
			if (defaultLangSysOffset == 0)
				return;

			long langSysOffset = offset + defaultLangSysOffset;
			script.TheArguments = ReadUInt16(langSysOffset + 2);
			ushort featureCount = ReadUInt16(langSysOffset + 4);
			ushort[] featureIndexes = new ushort[featureCount];
			for (int i = 0; i < featureCount; i++)
			{
				featureIndexes[i] = ReadUInt16(langSysOffset + 6 + i * 2);
			}
			script.CreateLogger(featureIndexes);
		}

		/// <summary>
		/// Reports whether LoadLayoutTables has run, not whether the font has a GSUB table.
		/// </summary>
		internal bool HasGsubTable()
		{
			return GsubTable != null;
		}

		/// <summary>
		/// Uses the same 6-byte tag-plus-offset record layout as the script list.
		/// </summary>
		private void ReadFeatureList(long offset, TFeatureList features)
		{
			int count = ReadUInt16(offset);
			features.SetCount(count);
			for (int i = 0; i < count; i++)
			{
				ReadFeatureRecord(offset, 2 + i * 6, features[i]);
			}
		}

		private void ReadFeatureRecord(long listOffset, long recordOffset, TFeature feature)
		{
			feature.Tag = ReadUInt32(listOffset + recordOffset);
			ushort featureOffset = ReadUInt16(listOffset + recordOffset + 4);
			ReadFeatureTable(listOffset + featureOffset, feature);
		}

		/// <summary>
		/// Until LoadLayoutTables has run, the run is only configured. After that, substitution
		/// also gets the GDEF glyph classes, which may be empty.
		/// </summary>
		internal void Substitute(TGlyphRun run)
		{
			if (GsubTable == null)
			{
				run.Configure();
				return;
			}
			GsubTable.Substitute(run, GdefTable);
		}

		internal void Position(TGlyphRun run)
		{
			if (GposTable == null)
			{
				run.Configure();
				return;
			}
			GposTable.Position(run, AdvanceWidths, 0, GdefTable);
		}

		/// <summary>
		/// The featureParams offset at +0 is skipped; the lookup count is at +2 and the indexes
		/// from +4.
		/// </summary>
		private void ReadFeatureTable(long offset, TFeature feature)
		{
			ushort lookupCount = ReadUInt16(offset + 2);
			ushort[] lookupIndexes = new ushort[lookupCount];
			for (int i = 0; i < lookupCount; i++)
			{
				lookupIndexes[i] = ReadUInt16(offset + 4 + i * 2);
			}
			feature.SetLookupIndexes(lookupIndexes);
		}

		/// <summary>
		/// Lookup offsets are relative to the LookupList start.
		/// </summary>
		private void ReadLookupList(long offset, TLookupList lookups, Action<long, int, TLookup, ushort> readSubtable)
		{
			int count = ReadUInt16(offset);
			lookups.SetCount(count);
			for (int i = 0; i < count; i++)
			{
				int lookupOffset = ReadUInt16(offset + 2 + i * 2);
				ReadLookupTable(offset + lookupOffset, lookups[i], readSubtable);
			}
		}

		/// <summary>
		/// Reads type at +0, flag at +2, subtable count at +4, and subtable offsets from +6,
		/// relative to the lookup start. Each subtable reader receives the lookup type so extension
		/// subtables can change it.
		/// </summary>
		private void ReadLookupTable(long offset, TLookup lookup, Action<long, int, TLookup, ushort> readSubtable)
		{
			ushort lookupType = ReadUInt16(offset);
			lookup.LookupType = lookupType;
			lookup.LookupFlag = ReadUInt16(offset + 2);
			int subTableCount = ReadUInt16(offset + 4);
			lookup.SetSubtableCount(subTableCount);
			for (int i = 0; i < subTableCount; i++)
			{
				ushort subTableOffset = ReadUInt16(offset + 6 + i * 2);
				readSubtable(offset + subTableOffset, i, lookup, lookupType);
			}
		}

		/// <summary>
		/// The format word is read once here and passed to the readers that branch on it. Lookup
		/// types not listed return without setting the subtable at this index.
		/// </summary>
		private void ReadGsubSubtable(long offset, int index, TLookup lookup, ushort lookupType)
		{
			ushort format = ReadUInt16(offset);
			switch (lookupType)
			{
				case 1:
					ReadSingleSubst(offset, index, lookup, format);
					return;
				case 2:
					ReadMultipleSubst(offset, index, lookup);
					return;
				case 4:
					ReadLigatureSubst(offset, index, lookup);
					return;
				case 5:
					ReadContextSubst(offset, index, lookup, format);
					return;
				case 6:
					ReadChainContext(offset, index, lookup, format);
					return;
				case 7:
					ReadGsubExtension(offset, index, lookup);
					return;
				case 8:
					ReadReverseChainSubst(offset, index, lookup);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Format 1 stores a single signed delta at +4. Format 2 stores a glyph count at +4 and one
		/// substitute per covered glyph from +6, read as signed.
		/// </summary>
		private void ReadSingleSubst(long offset, int index, TLookup lookup, ushort format)
		{
			switch (format)
			{
				case 1:
					{
						TSingleSubstFormat1 subst = new TSingleSubstFormat1();
						// The subtable is attached to the lookup first and filled afterwards; each
						// reader below follows this pattern.
						lookup.SetSubtable(index, subst);
						subst.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));
						subst.AllowedSchemes = ReadInt16(offset + 4);
						return;
					}
				case 2:
					{
						TSingleSubstFormat2 subst = new TSingleSubstFormat2();
						lookup.SetSubtable(index, subst);
						subst.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));
						int glyphCount = ReadUInt16(offset + 4);
						subst.ShowLineMargin(glyphCount);
						for (int i = 0; i < glyphCount; i++)
						{
							subst.RunEncodeTest(i, ReadInt16(offset + 6 + i * 2));
						}
						return;
					}
			}
		}

		/// <summary>
		/// Sequence offsets are relative to the subtable start. Each sequence holds a count
		/// followed by the replacement glyph ids.
		/// </summary>
		private void ReadMultipleSubst(long offset, int index, TLookup lookup)
		{
			TMultipleSubst subst = new TMultipleSubst();
			lookup.SetSubtable(index, subst);
			subst.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));
			int sequenceCount = ReadUInt16(offset + 4);
			subst.HasKeys(sequenceCount);
			for (int i = 0; i < sequenceCount; i++)
			{
				int sequenceOffset = ReadUInt16(offset + 6 + i * 2);
				int glyphCount = ReadUInt16(offset + sequenceOffset);
				ushort[] glyphs = new ushort[glyphCount];
				for (int k = 0; k < glyphCount; k++)
				{
					glyphs[k] = ReadUInt16(offset + sequenceOffset + 2 + k * 2);
				}
				subst.ParseRule(i, glyphs);
			}
		}

		/// <summary>
		/// LigatureSet offsets are relative to the subtable, while ligature offsets are relative to
		/// their set, so setOffset is added. componentCount includes the covered first glyph, so
		/// only componentCount - 1 ids follow.
		/// </summary>
		private void ReadLigatureSubst(long offset, int index, TLookup lookup)
		{
			TLigatureSubst subst = new TLigatureSubst();
			lookup.SetSubtable(index, subst);
			subst.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));
			int setCount = ReadUInt16(offset + 4);
			subst.CreateStream(setCount);
			for (int i = 0; i < setCount; i++)
			{
				int setOffset = ReadUInt16(offset + 6 + i * 2);
				int ligatureCount = ReadUInt16(offset + setOffset);
				subst.GetPermissions(i, ligatureCount);
				for (int j = 0; j < ligatureCount; j++)
				{
					// For example, a set at 20 with ligature offset 6 puts the ligature at 26 from
					// the subtable start.
					int ligatureOffset = ReadUInt16(offset + setOffset + 2 + j * 2) + setOffset;
					ushort ligatureGlyph = ReadUInt16(offset + ligatureOffset);
					int componentCount = ReadUInt16(offset + ligatureOffset + 2);
					ushort[] components = new ushort[componentCount - 1];
					for (int k = 0; k < componentCount - 1; k++)
					{
						components[k] = ReadUInt16(offset + ligatureOffset + 4 + k * 2);
					}
					subst.CalculateSize(i, j, components, ligatureGlyph);
				}
			}
		}

		/// <summary>
		/// Format 1 rules match glyph ids, format 2 matches classes, and format 3 uses one coverage
		/// per input position.
		/// </summary>
		private void ReadContextSubst(long offset, int index, TLookup lookup, ushort format)
		{
			switch (format)
			{
				case 1:
					ReadContextRules(offset, index, lookup, false);
					return;
				case 2:
					ReadContextRules(offset, index, lookup, true);
					return;
				case 3:
					ReadContextFormat3(offset, index, lookup);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// Shared by formats 1 and 2. The class-based form has a ClassDef offset at +4, which
		/// shifts every later field by 2. Null set offsets are skipped. Each rule holds glyphCount,
		/// substCount, glyphCount - 1 input values, then 4-byte lookup records.
		/// </summary>
		private void ReadContextRules(long offset, int index, TLookup lookup, bool classBased)
		{
			int extraOffset = 0;
			TContextRules rules = new TContextRules(classBased);
			lookup.SetSubtable(index, rules);
			rules.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));
			if (classBased)
			{
				rules.WrapperRefTest(ReadClassDef(offset + ReadUInt16(offset + 4)));
				extraOffset = 2;
			}

			int setCount = ReadUInt16(offset + extraOffset + 4);
			rules.TestClose(setCount);
			for (int i = 0; i < setCount; i++)
			{
				int setOffset = ReadUInt16(offset + extraOffset + 6 + i * 2);
				if (setOffset == 0)
					continue;

				int ruleCount = ReadUInt16(offset + setOffset);
				rules.Because(i, ruleCount);
				for (int j = 0; j < ruleCount; j++)
				{
					int ruleOffset = ReadUInt16(offset + setOffset + 2 + j * 2) + setOffset;
					ushort glyphCount = ReadUInt16(offset + ruleOffset);
					int substCount = ReadUInt16(offset + ruleOffset + 2);
					ushort[] input = new ushort[glyphCount - 1];
					for (int k = 0; k < glyphCount - 1; k++)
					{
						input[k] = ReadUInt16(offset + ruleOffset + 4 + k * 2);
					}

					// For example, glyphCount 3 puts the records at rule + 4 + 4 = rule + 8.
					long recordsOffset = offset + ruleOffset + 4 + (glyphCount - 1) * 2;
					TLookupRecord[] records = new TLookupRecord[substCount];
					for (int k = 0; k < substCount; k++)
					{
						records[k].CloseText = ReadUInt16(recordsOffset + k * 4);
						records[k].Recieved = ReadUInt16(recordsOffset + k * 4 + 2);
					}
					// Plain context rules have no backtrack or lookahead, hence the nulls.
					rules.CollapseText(i, j, null, input, null, records);
				}
			}
		}

		/// <summary>
		/// glyphCount is at +2 and substCount at +4, followed by coverage offsets from +6 (relative
		/// to the subtable) and then the lookup records.
		/// </summary>
		private void ReadContextFormat3(long offset, int index, TLookup lookup)
		{
			TCoverageContextRule rule = new TCoverageContextRule();
			lookup.SetSubtable(index, rule);
			int glyphCount = ReadUInt16(offset + 2);
			rule.DoTiming(glyphCount);
			for (int i = 0; i < glyphCount; i++)
			{
				long coverageOffset = ReadUInt16(offset + 6 + i * 2);
				rule.Acquire(i, ReadCoverage(offset + coverageOffset));
			}

			long recordsOffset = offset + 6 + glyphCount * 2;
			int substCount = ReadUInt16(offset + 4);
			rule.AddActionFor(substCount);
			ReadSubstLookupRecords(rule.OnInlineType, recordsOffset, substCount);
		}

		/// <summary>
		/// The formats mirror the context subtables, with backtrack and lookahead sequences added.
		/// </summary>
		private void ReadChainContext(long offset, int index, TLookup lookup, ushort format)
		{
			switch (format)
			{
				case 1:
					ReadChainRules(offset, index, lookup, false);
					return;
				case 2:
					ReadChainRules(offset, index, lookup, true);
					return;
				case 3:
					ReadChainFormat3(offset, index, lookup);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// In the class-based form, three ClassDefs sit at +4, +6 and +8 for backtrack, input and
		/// lookahead, and the set count moves to +10. Each rule is four counted arrays back to
		/// back, so every position is computed from the end of the previous array.
		/// </summary>
		private void ReadChainRules(long offset, int index, TLookup lookup, bool classBased)
		{
			int extraOffset = 0;
			TContextRules rules = new TContextRules(classBased);
			lookup.SetSubtable(index, rules);
			rules.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));
			if (classBased)
			{
				rules.PagingStep(ReadClassDef(offset + ReadUInt16(offset + 4)));
				rules.WrapperRefTest(ReadClassDef(offset + ReadUInt16(offset + 6)));
				rules.EnumProcesses(ReadClassDef(offset + ReadUInt16(offset + 8)));
				extraOffset = 6;
			}

			int setCount = ReadUInt16(offset + extraOffset + 4);
			rules.TestClose(setCount);
			for (int i = 0; i < setCount; i++)
			{
				int setOffset = ReadUInt16(offset + extraOffset + 6 + i * 2);
				if (setOffset == 0)
					continue;

				int ruleCount = ReadUInt16(offset + setOffset);
				rules.Because(i, ruleCount);
				for (int j = 0; j < ruleCount; j++)
				{
					int ruleOffset = ReadUInt16(offset + setOffset + 2 + j * 2) + setOffset;
					long backtrackPos = offset + ruleOffset;
					ushort backtrackCount = ReadUInt16(backtrackPos);
					ushort[] backtrack = new ushort[backtrackCount];
					for (int k = 0; k < backtrackCount; k++)
					{
						backtrack[k] = ReadUInt16(backtrackPos + 2 + k * 2);
					}

					// For example, backtrackCount 2 puts the input count at rule + 2 + 4 = rule +
					// 6.
					long inputPos = backtrackPos + 2 + backtrackCount * 2;
					ushort inputCount = ReadUInt16(inputPos);
					// The input count includes the first glyph, which the set index already
					// identifies, so one fewer value is stored.
					ushort[] input = new ushort[inputCount - 1];
					for (int k = 0; k < inputCount - 1; k++)
					{
						input[k] = ReadUInt16(inputPos + 2 + k * 2);
					}

					// For example, an input count of 3 puts the lookahead count 2 + 4 = 6 bytes
					// past inputPos.
					long lookaheadPos = inputPos + 2 + (inputCount - 1) * 2;
					ushort lookaheadCount = ReadUInt16(lookaheadPos);
					ushort[] lookahead = new ushort[lookaheadCount];
					for (int k = 0; k < lookaheadCount; k++)
					{
						lookahead[k] = ReadUInt16(lookaheadPos + 2 + k * 2);
					}

					long substPos = lookaheadPos + 2 + lookaheadCount * 2;
					ushort substCount = ReadUInt16(substPos);
					TLookupRecord[] records = new TLookupRecord[substCount];
					for (int k = 0; k < substCount; k++)
					{
						records[k].CloseText = ReadUInt16(substPos + 2 + k * 4);
						records[k].Recieved = ReadUInt16(substPos + 2 + k * 4 + 2);
					}
					rules.CollapseText(i, j, backtrack, input, lookahead, records);
				}
			}
		}

		/// <summary>
		/// Three counted arrays of coverage offsets (backtrack, input, lookahead), all relative to
		/// the subtable start, followed by the lookup records.
		/// </summary>
		private void ReadChainFormat3(long offset, int index, TLookup lookup)
		{
			TCoverageContextRule rule = new TCoverageContextRule();
			lookup.SetSubtable(index, rule);

			int backtrackCount = ReadUInt16(offset + 2);
			rule.TerminatePacks(backtrackCount);
			for (int i = 0; i < backtrackCount; i++)
			{
				long coverageOffset = ReadUInt16(offset + 4 + i * 2);
				rule.AssertMentions(i, ReadCoverage(offset + coverageOffset));
			}

			long inputPos = offset + 4 + backtrackCount * 2;
			int inputCount = ReadUInt16(inputPos);
			rule.DoTiming(inputCount);
			for (int i = 0; i < inputCount; i++)
			{
				long coverageOffset = ReadUInt16(inputPos + 2 + i * 2);
				rule.Acquire(i, ReadCoverage(offset + coverageOffset));
			}

			long lookaheadPos = inputPos + 2 + inputCount * 2;
			int lookaheadCount = ReadUInt16(lookaheadPos);
			rule.IsEmpty(lookaheadCount);
			for (int i = 0; i < lookaheadCount; i++)
			{
				long coverageOffset = ReadUInt16(lookaheadPos + 2 + i * 2);
				rule.NestedLambda2(i, ReadCoverage(offset + coverageOffset));
			}

			long substPos = lookaheadPos + 2 + lookaheadCount * 2;
			int substCount = ReadUInt16(substPos);
			rule.AddActionFor(substCount);
			// The records start after their count, hence +2; in ReadContextFormat3 the count
			// precedes the coverage array instead.
			ReadSubstLookupRecords(rule.OnInlineType, substPos + 2, substCount);
		}

		/// <summary>
		/// Reads the wrapped lookup type at +2 and a 32-bit offset at +4, relative to this
		/// subtable. The lookup takes the wrapped type. An extension wrapping another extension is
		/// dropped, which ends any nesting.
		/// </summary>
		private void ReadGsubExtension(long offset, int index, TLookup lookup)
		{
			ushort extensionType = ReadUInt16(offset + 2);
			if (extensionType == 7)
				return;

			lookup.LookupType = extensionType;
			long extensionOffset = ReadUInt32(offset + 4);
			ReadGsubSubtable(offset + extensionOffset, index, lookup, extensionType);
		}

		/// <summary>
		/// Holds the coverage at +2 and the backtrack count at +4, then the backtrack and lookahead
		/// coverage arrays, then one substitute glyph per covered glyph.
		/// </summary>
		private void ReadReverseChainSubst(long offset, int index, TLookup lookup)
		{
			TReverseChainSubst subst = new TReverseChainSubst();
			lookup.SetSubtable(index, subst);
			subst.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));

			int backtrackCount = ReadUInt16(offset + 4);
			subst.HasChanges(backtrackCount);
			for (int i = 0; i < backtrackCount; i++)
			{
				long coverageOffset = ReadUInt16(offset + 6 + i * 2);
				subst.EvaluateAs(i, ReadCoverage(offset + coverageOffset));
			}

			long lookaheadPos = offset + 6 + backtrackCount * 2;
			int lookaheadCount = ReadUInt16(lookaheadPos);
			subst.RequestRestart(lookaheadCount);
			for (int i = 0; i < lookaheadCount; i++)
			{
				long coverageOffset = ReadUInt16(lookaheadPos + 2 + i * 2);
				subst.ShowLocalFile(i, ReadCoverage(offset + coverageOffset));
			}

			long substitutesPos = lookaheadPos + 2 + lookaheadCount * 2;
			int glyphCount = ReadUInt16(substitutesPos);
			subst.Ruleset(glyphCount);
			for (int i = 0; i < glyphCount; i++)
			{
				subst.GroupContains(i, ReadUInt16(substitutesPos + 2 + i * 2));
			}
		}

		/// <summary>
		/// Each record is 4 bytes, a sequence index then a lookup index, handed to addRecord with
		/// its position.
		/// </summary>
		private void ReadSubstLookupRecords(Action<int, TLookupRecord> addRecord, long offset, int count)
		{
			for (int i = 0; i < count; i++)
			{
				TLookupRecord record = new TLookupRecord();
				record.CloseText = ReadUInt16(offset + i * 4);
				record.Recieved = ReadUInt16(offset + i * 4 + 2);
				addRecord(i, record);
			}
		}

		/// <summary>
		/// Types 7 and 8 reuse the GSUB context readers because the subtable layouts match. Type 9
		/// unwraps extensions, and unlisted types leave the subtable unset.
		/// </summary>
		private void ReadGposSubtable(long offset, int index, TLookup lookup, ushort lookupType)
		{
			ushort format = ReadUInt16(offset);
			switch (lookupType)
			{
				case 1:
					ReadSinglePos(offset, index, lookup, format);
					return;
				case 2:
					ReadPairPos(offset, index, lookup, format);
					return;
				case 3:
					ReadCursivePos(offset, index, lookup);
					return;
				case 4:
					ReadMarkToBasePos(offset, index, lookup, false);
					return;
				case 5:
					ReadMarkToLigaturePos(offset, index, lookup);
					return;
				case 6:
					ReadMarkToBasePos(offset, index, lookup, true);
					return;
				case 7:
					ReadContextSubst(offset, index, lookup, format);
					return;
				case 8:
					ReadChainContext(offset, index, lookup, format);
					return;
				case 9:
					ReadGposExtension(offset, index, lookup);
					return;
				default:
					return;
			}
		}

		/// <summary>
		/// For a ValueRecord preceded by its own format word, as in SinglePos format 1, where the
		/// format is at +4 and the values at +6.
		/// </summary>
		private TValueRecord ReadValueRecord(long offset)
		{
			TValueRecord value = new TValueRecord();
			value.Format = (TValueFormat)ReadUInt16(offset);
			ReadValueRecordValues(offset + 2, ref value);
			return value;
		}

		/// <summary>
		/// Present fields are packed in the order XPlacement, YPlacement, XAdvance, YAdvance, 2
		/// bytes each. A format with only XAdvance therefore reads it at offset + 0. Callers step
		/// between records with TValueRecord.GetSize.
		/// </summary>
		private void ReadValueRecordValues(long offset, ref TValueRecord value)
		{
			int pos = 0;
			if (value.HasXPlacement)
			{
				value.XPlacement = ReadInt16(offset + pos);
				pos += 2;
			}
			if (value.HasYPlacement)
			{
				value.YPlacement = ReadInt16(offset + pos);
				pos += 2;
			}
			if (value.HasXAdvance)
			{
				value.XAdvance = ReadInt16(offset + pos);
				pos += 2;
			}
			if (value.HasYAdvance)
			{
				value.YAdvance = ReadInt16(offset + pos);
				pos += 2;
			}
		}

		/// <summary>
		/// anchorOffset is relative to baseOffset, and 0 returns the shared TAnchor.AssemblyNames.
		/// The format is at +0 and the two signed values at +2 and +4. When the format equals
		/// IndexOptions.OnCompleted, a further value at +8 goes into Permission.
		/// </summary>
		private TAnchor ReadAnchor(long baseOffset, ushort anchorOffset)
		{
			if (anchorOffset == 0)
				return TAnchor.AssemblyNames;

			TAnchor anchor = new TAnchor();
			anchor.SButton = (IndexOptions)ReadUInt16(baseOffset + anchorOffset);
			anchor.QuoteChar = ReadInt16(baseOffset + anchorOffset + 2);
			anchor.ReportErrors = ReadInt16(baseOffset + anchorOffset + 4);
			if (anchor.SButton == IndexOptions.OnCompleted)
			{
				anchor.Permission = ReadUInt16(baseOffset + anchorOffset + 8);
			}
			return anchor;
		}

		/// <summary>
		/// markCount comes first, then 4-byte records: a class, and an anchor offset relative to
		/// the mark array start.
		/// </summary>
		private RouteResponses[] ReadMarkArray(long offset)
		{
			ushort markCount = ReadUInt16(offset);
			long pos = offset + 2;
			RouteResponses[] marks = new RouteResponses[markCount];
			for (int i = 0; i < markCount; i++)
			{
				marks[i].RealNameOffset = ReadUInt16(pos);
				marks[i].HasImage = ReadAnchor(offset, ReadUInt16(pos + 2));
				pos += 4;
			}
			return marks;
		}

		private void ReadSinglePos(long offset, int index, TLookup lookup, ushort format)
		{
			switch (format)
			{
				case 1:
					ReadSinglePosFormat1(offset, index, lookup);
					return;
				case 2:
					ReadSinglePosFormat2(offset, index, lookup);
					return;
			}
		}

		/// <summary>
		/// Format 1 applies one ValueRecord, with its format at +4, to every covered glyph.
		/// </summary>
		private void ReadSinglePosFormat1(long offset, int index, TLookup lookup)
		{
			TSinglePosFormat1 pos = new TSinglePosFormat1();
			lookup.SetSubtable(index, pos);
			pos.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));
			pos.AstNamespaces = ReadValueRecord(offset + 4);
		}

		/// <summary>
		/// Format 2 has one ValueRecord per covered glyph, each valueSize bytes long, all sharing
		/// the format at +4.
		/// </summary>
		private void ReadSinglePosFormat2(long offset, int index, TLookup lookup)
		{
			TSinglePosFormat2 pos = new TSinglePosFormat2();
			lookup.SetSubtable(index, pos);
			pos.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));
			TValueFormat valueFormat = (TValueFormat)ReadUInt16(offset + 4);
			int valueSize = TValueRecord.GetSize(valueFormat);
			int valueCount = ReadUInt16(offset + 6);
			// The array elements are structs, so they are filled in place through ref rather than
			// copies.
			pos.MarkerElement = new TValueRecord[valueCount];
			long valuePos = offset + 8;
			for (int i = 0; i < valueCount; i++)
			{
				pos.MarkerElement[i].Format = valueFormat;
				ReadValueRecordValues(valuePos, ref pos.MarkerElement[i]);
				valuePos += valueSize;
			}
		}

		private void ReadPairPos(long offset, int index, TLookup lookup, ushort format)
		{
			switch (format)
			{
				case 1:
					ReadPairPosFormat1(offset, index, lookup);
					return;
				case 2:
					ReadPairPosFormat2(offset, index, lookup);
					return;
			}
		}

		/// <summary>
		/// One pair set per covered first glyph. Each record is the second glyph (2 bytes) followed
		/// by value1 and value2; with both formats holding only XAdvance, a record is 6 bytes.
		/// </summary>
		private void ReadPairPosFormat1(long offset, int index, TLookup lookup)
		{
			TPairPos pairs = new TPairPos();
			lookup.SetSubtable(index, pairs);
			pairs.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));
			TValueFormat valueFormat1 = (TValueFormat)ReadUInt16(offset + 4);
			TValueFormat valueFormat2 = (TValueFormat)ReadUInt16(offset + 6);
			int pairSetCount = ReadUInt16(offset + 8);
			pairs.OptionalQuery(pairSetCount);
			for (int i = 0; i < pairSetCount; i++)
			{
				int pairSetOffset = ReadUInt16(offset + 10 + i * 2);
				long pairSetPos = offset + pairSetOffset;
				int pairValueCount = ReadUInt16(pairSetPos);
				pairs.NextResult(i, pairValueCount);
				long pos = pairSetPos + 2;
				int value1Size = TValueRecord.GetSize(valueFormat1);
				int recordSize = 2 + value1Size + TValueRecord.GetSize(valueFormat2);
				for (int j = 0; j < pairValueCount; j++)
				{
					pairs.IsFistNonWs[i][j].SecondGlyph = ReadUInt16(pos);
					pairs.IsFistNonWs[i][j].Value1.Format = valueFormat1;
					pairs.IsFistNonWs[i][j].Value2.Format = valueFormat2;
					ReadValueRecordValues(pos + 2, ref pairs.IsFistNonWs[i][j].Value1);
					ReadValueRecordValues(pos + 2 + value1Size, ref pairs.IsFistNonWs[i][j].Value2);
					pos += recordSize;
				}
			}
		}

		/// <summary>
		/// Two ClassDefs are followed by a class1Count by class2Count matrix of value pairs in
		/// row-major order. There is no second-glyph field, so SecondGlyph is 0. For example,
		/// class2Count 3 with 2-byte records puts row 1 six bytes after row 0.
		/// </summary>
		private void ReadPairPosFormat2(long offset, int index, TLookup lookup)
		{
			TPairPos pairs = new TPairPos();
			lookup.SetSubtable(index, pairs);
			pairs.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));
			TValueFormat valueFormat1 = (TValueFormat)ReadUInt16(offset + 4);
			TValueFormat valueFormat2 = (TValueFormat)ReadUInt16(offset + 6);
			pairs.PopLast(ReadClassDef(offset + ReadUInt16(offset + 8)));
			pairs.ParseJsonDate(ReadClassDef(offset + ReadUInt16(offset + 10)));
			int class1Count = ReadUInt16(offset + 12);
			int class2Count = ReadUInt16(offset + 14);
			int value1Size = TValueRecord.GetSize(valueFormat1);
			int recordSize = value1Size + TValueRecord.GetSize(valueFormat2);
			pairs.OptionalQuery(class1Count);
			long pos = offset + 16;
			for (int i = 0; i < class1Count; i++)
			{
				pairs.NextResult(i, class2Count);
				for (int j = 0; j < class2Count; j++)
				{
					pairs.IsFistNonWs[i][j].SecondGlyph = 0;
					pairs.IsFistNonWs[i][j].Value1.Format = valueFormat1;
					pairs.IsFistNonWs[i][j].Value2.Format = valueFormat2;
					ReadValueRecordValues(pos, ref pairs.IsFistNonWs[i][j].Value1);
					ReadValueRecordValues(pos + value1Size, ref pairs.IsFistNonWs[i][j].Value2);
					pos += recordSize;
				}
			}
		}

		/// <summary>
		/// Each EntryExit record holds two anchor offsets, entry then exit, relative to the
		/// subtable start.
		/// </summary>
		private void ReadCursivePos(long offset, int index, TLookup lookup)
		{
			CloudsEffect pos = new CloudsEffect();
			lookup.SetSubtable(index, pos);
			pos.Terminal = ReadCoverage(offset + ReadUInt16(offset + 2));
			int entryExitCount = ReadUInt16(offset + 4);
			pos.DivRem(entryExitCount);
			long recordPos = offset + 6;
			for (int i = 0; i < entryExitCount; i++)
			{
				pos.ProcessExtends(i, ReadAnchor(offset, ReadUInt16(recordPos)));
				pos.AddToNamespace(i, ReadAnchor(offset, ReadUInt16(recordPos + 2)));
				recordPos += 4;
			}
		}

		/// <summary>
		/// Serves mark-to-base and mark-to-mark (type 6), whose layouts match. Mark and base
		/// coverages are at +2 and +4, the class count at +6, the mark array at +8 and the base
		/// array at +10. Base anchors form baseCount by classCount offsets relative to the base
		/// array.
		/// </summary>
		private void ReadMarkToBasePos(long offset, int index, TLookup lookup, bool markToMark)
		{
			TMarkToBasePos pos = new TMarkToBasePos(markToMark);
			lookup.SetSubtable(index, pos);
			pos.TabControl1 = ReadCoverage(offset + ReadUInt16(offset + 2));
			pos.InkOutline = ReadCoverage(offset + ReadUInt16(offset + 4));
			int classCount = ReadUInt16(offset + 6);
			pos.SiteName(ReadMarkArray(offset + ReadUInt16(offset + 8)));

			long baseArrayOffset = offset + ReadUInt16(offset + 10);
			long recordPos = baseArrayOffset;
			int baseCount = ReadUInt16(recordPos);
			recordPos += 2;
			pos.GetHttpClient(baseCount);
			for (int i = 0; i < baseCount; i++)
			{
				pos.FindMethod(i, classCount);
				for (int j = 0; j < classCount; j++)
				{
					pos.BeginProperty(i, j, ReadAnchor(baseArrayOffset, ReadUInt16(recordPos)));
					recordPos += 2;
				}
			}
		}

		/// <summary>
		/// Each ligature has an offset to its attach table, which holds componentCount by
		/// classCount anchor offsets relative to that attach table.
		/// </summary>
		private void ReadMarkToLigaturePos(long offset, int index, TLookup lookup)
		{
			TMarkToLigaturePos pos = new TMarkToLigaturePos();
			lookup.SetSubtable(index, pos);
			pos.JoinInfo = ReadCoverage(offset + ReadUInt16(offset + 2));
			pos.RequestTracing = ReadCoverage(offset + ReadUInt16(offset + 4));
			int classCount = ReadUInt16(offset + 6);
			pos.GDCTest2(ReadMarkArray(offset + ReadUInt16(offset + 8)));

			long ligatureArrayOffset = offset + ReadUInt16(offset + 10);
			long recordPos = ligatureArrayOffset;
			int ligatureCount = ReadUInt16(recordPos);
			recordPos += 2;
			pos.AddDefines(ligatureCount);
			for (int i = 0; i < ligatureCount; i++)
			{
				ushort attachOffset = ReadUInt16(recordPos);
				recordPos += 2;
				long attachPos = ligatureArrayOffset + attachOffset;
				long componentPos = attachPos;
				ushort componentCount = ReadUInt16(componentPos);
				componentPos += 2;
				pos.PullAll(i, componentCount);
				for (int j = 0; j < componentCount; j++)
				{
					pos.AssertName(i, j, classCount);
					for (int k = 0; k < classCount; k++)
					{
						pos.RemapStandard(i, j, k, ReadAnchor(attachPos, ReadUInt16(componentPos)));
						componentPos += 2;
					}
				}
			}
		}

		/// <summary>
		/// Same unwrapping as ReadGsubExtension, with 9 as the extension type.
		/// </summary>
		private void ReadGposExtension(long offset, int index, TLookup lookup)
		{
			ushort extensionType = ReadUInt16(offset + 2);
			if (extensionType == 9)
				return;

			lookup.LookupType = extensionType;
			long extensionOffset = ReadUInt32(offset + 4);
			ReadGposSubtable(offset + extensionOffset, index, lookup, extensionType);
		}

		/// <summary>
		/// Formats other than 1 and 2 yield null.
		/// </summary>
		private TCoverage ReadCoverage(long offset)
		{
			switch (ReadUInt16(offset))
			{
				case 1:
					return ReadCoverageFormat1(offset);
				case 2:
					return ReadCoverageFormat2(offset);
				default:
					return null;
			}
		}

		/// <summary>
		/// Glyph count at +2, then one sorted glyph id per coverage index from +4.
		/// </summary>
		private TCoverageFormat1 ReadCoverageFormat1(long offset)
		{
			int glyphCount = ReadUInt16(offset + 2);
			TCoverageFormat1 coverage = new TCoverageFormat1();
			coverage.SetGlyphCount(glyphCount);
			for (int i = 0; i < glyphCount; i++)
			{
				coverage.SetGlyph(i, ReadUInt16(offset + 4 + i * 2));
			}
			return coverage;
		}

		/// <summary>
		/// Each 6-byte range holds a start glyph, an end glyph and the coverage index of the start.
		/// </summary>
		private TCoverageFormat2 ReadCoverageFormat2(long offset)
		{
			int rangeCount = ReadUInt16(offset + 2);
			TCoverageFormat2 coverage = new TCoverageFormat2();
			coverage.SetRangeCount(rangeCount);
			for (int i = 0; i < rangeCount; i++)
			{
				coverage.SetRange(i, ReadUInt16(offset + 4 + i * 6), ReadUInt16(offset + 4 + i * 6 + 2), ReadUInt16(offset + 4 + i * 6 + 4));
			}
			return coverage;
		}

		/// <summary>
		/// Formats other than 1 and 2 yield null.
		/// </summary>
		private TClassDef ReadClassDef(long offset)
		{
			switch (ReadUInt16(offset))
			{
				case 1:
					return ReadClassDefFormat1(offset);
				case 2:
					return ReadClassDefFormat2(offset);
				default:
					return null;
			}
		}

		/// <summary>
		/// Start glyph at +2 and count at +4, then one class per consecutive glyph from +6.
		/// </summary>
		private TClassDef ReadClassDefFormat1(long offset)
		{
			ushort startGlyph = ReadUInt16(offset + 2);
			int glyphCount = ReadUInt16(offset + 4);
			TClassDefFormat1 classDef = new TClassDefFormat1();
			classDef.StartGlyph = startGlyph;
			classDef.SetGlyphCount(glyphCount);
			for (int i = 0; i < glyphCount; i++)
			{
				classDef.SetClass(i, ReadUInt16(offset + 6 + i * 2));
			}
			return classDef;
		}

		/// <summary>
		/// Each 6-byte range holds a start glyph, an end glyph and the class.
		/// </summary>
		private TClassDef ReadClassDefFormat2(long offset)
		{
			int rangeCount = ReadUInt16(offset + 2);
			TClassDefFormat2 classDef = new TClassDefFormat2();
			classDef.SetRangeCount(rangeCount);
			for (int i = 0; i < rangeCount; i++)
			{
				classDef.SetRange(i, ReadUInt16(offset + 4 + i * 6), ReadUInt16(offset + 4 + i * 6 + 2), ReadUInt16(offset + 4 + i * 6 + 4));
			}
			return classDef;
		}

		/// <summary>
		/// Scales font units to 1000 per em: an advance of 1024 in a 2048-unit font gives 500.
		/// </summary>
		public double GetGlyphWidth(int glyph)
		{
			return TGlyphWidths.GetWidth(glyph, AdvanceWidths) * 1000.0 / UnitsPerEm;
		}

		/// <summary>
		/// Only the first non-null map is consulted, in the same order as GetGlyph.
		/// </summary>
		public bool HasChar(int c)
		{
			if (CmapFull != null)
			{
				return CmapFull.ContainsKey(c);
			}
			if (CmapWindows != null)
			{
				return CmapWindows.ContainsKey(c);
			}
			if (CmapSymbol != null)
			{
				return CmapSymbol.ContainsKey(c);
			}
			if (CmapUnicode != null)
			{
				return CmapUnicode.ContainsKey(c);
			}
			if (CmapMac != null)
			{
				return CmapMac.ContainsKey(c);
			}
			return false;
		}

		public int GetGlyph(int c, bool traceMissing, TPdfType pdfType, HashSet<int> reportedChars)
		{
			return GetGlyph(c, traceMissing, true, pdfType, reportedChars);
		}

		/// <summary>
		/// Locates the glyph for a character in the CMap table.
		/// </summary>
		/// <returns>The glyph. 0 if the character is not found or there is no subtable for it.</returns>
		public int GetGlyph(int c, bool traceMissing, bool useFallback, TPdfType pdfType, HashSet<int> reportedChars)
		{
			// Character 31 takes the glyph of the space character, without tracing or further
			// fallback.
			if (c == 31 && useFallback)
				return GetGlyph(32, false, false, pdfType, reportedChars);

			int result;
			// The first non-null map decides. A miss there goes straight to GlyphNotFound, without
			// trying the other maps.
			if (CmapFull != null)
			{
				if (!CmapFull.TryGetValue(c, out result))
					return GlyphNotFound(c, traceMissing, useFallback, pdfType, reportedChars);
				return result;
			}
			if (CmapWindows != null)
			{
				if (!CmapWindows.TryGetValue(c, out result))
					return GlyphNotFound(c, traceMissing, useFallback, pdfType, reportedChars);
				return result;
			}
			if (CmapSymbol != null)
			{
				if (!CmapSymbol.TryGetValue(c, out result))
					return GlyphNotFound(c, traceMissing, useFallback, pdfType, reportedChars);
				return result;
			}
			if (CmapUnicode != null)
			{
				if (!CmapUnicode.TryGetValue(c, out result))
					return GlyphNotFound(c, traceMissing, useFallback, pdfType, reportedChars);
				return result;
			}
			if (CmapMac != null)
			{
				if (!CmapMac.TryGetValue(c, out result))
					return GlyphNotFound(c, traceMissing, useFallback, pdfType, reportedChars);
				return result;
			}

			return GlyphNotFound(c, traceMissing, useFallback, pdfType, reportedChars);
		}

		/// <summary>
		/// A missing character is traced at most once per reportedChars set, and only for codes
		/// above 31. For non-Standard PDF types with fallback, fonts without a symbol map try '?'
		/// (63) and then space; symbol fonts try only space. The inner calls pass useFallback
		/// false, so they cannot recurse again.
		/// </summary>
		private int GlyphNotFound(int c, bool traceMissing, bool useFallback, TPdfType pdfType, HashSet<int> reportedChars)
		{
			if (traceMissing && FlexCelTrace.HasListeners && c > 31 && !reportedChars.Contains(c))
			{
				reportedChars.Add(c);
				FlexCelTrace.Write(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, FamilyName, c, FlexCel.Core.InsertedNode.RemoveListener(c)), FamilyName, c));
			}

			if (pdfType != TPdfType.Standard && useFallback)
			{
				if (!HasSymbolCmap())
				{
					int questionMark = GetGlyph(63, false, false, pdfType, reportedChars);
					if (questionMark != 0)
						return questionMark;
				}

				int space = GetGlyph(32, false, false, pdfType, reportedChars);
				if (space != 0)
					return space;
			}
			return 0;
		}

		/// <summary>
		/// The kern table is parsed only when kerning is actually requested.
		/// </summary>
		public double GetTextWidth(int[] glyphs, bool useKerning, bool[] kernedGlyphs)
		{
			if (useKerning)
				LoadKerning();

			return TGlyphWidths.GetTextWidth(glyphs, useKerning, AdvanceWidths, Kerning, UnitsPerEm, kernedGlyphs);
		}

		/// <summary>
		/// Without a subset, CFF fonts return only the raw CFF table, and others return the whole
		/// font. With a subset, CFF goes through PdbLines, while glyf fonts first pull in composite
		/// components and then get rebuilt.
		/// </summary>
		public TChunkByteArray GetFontData(TGlyphSubset subset)
		{
			if (subset == null)
			{
				if (HasCffTable)
					return GetCffData();

				return FontData.FullFont;
			}

			int[] glyphs;
			if (HasCffTable)
			{
				PdbLines packer = new PdbLines();
				TTableEntry cffEntry = Tables["CFF "];
				packer.HandleContains(FontData, cffEntry.Offset);
				return packer.MaybeInit(subset);
			}

			// Must run before GetGlyphs so component glyphs get new ids; otherwise
			// RemapCompositeGlyph throws ErrInternal.
			AddCompositeGlyphs(subset);
			glyphs = subset.GetGlyphs();
			return CreateSubset(glyphs, subset);
		}

		/// <summary>
		/// The buffer is sized from the directory length, and GetSubset fills it starting at the
		/// table offset.
		/// </summary>
		private TChunkByteArray GetCffData()
		{
			TTableEntry cffEntry = Tables["CFF "];
			int cffLength = (int)GetTableLength(cffEntry.EntryPos);

			TChunkByteArray buff = new TChunkByteArray(cffLength);
			FontData.GetSubset(buff, (int)cffEntry.Offset);
			return buff;
		}

		public bool EmbedsAsSymbolFont(TFontEmbed embed)
		{
			return embed == TFontEmbed.OnlySymbolFonts && HasSymbolCmap();
		}

		public bool HasSymbolCmap()
		{
			return CmapSymbol != null;
		}

		/// <summary>
		/// Writes tables back to back into output, with offsets relative to output start. It then
		/// builds the header, patches the checksum adjustment inside head, and concatenates header
		/// and output.
		/// </summary>
		private TChunkByteArray CreateSubset(int[] glyphs, TGlyphSubset subset)
		{
			using (MemoryStream output = new MemoryStream())
			{
				TTableRecordList tableEntries = new TTableRecordList();
				int checkSumOffset = -1;
				for (int i = 0; i < SubsetTables.Length; i++)
				{
					TTableEntry entry;
					if (Tables.TryGetValue(SubsetTables[i], out entry))
					{
						if (i == 0)
						{
							// With head written first, output.Position is 0 here, so the slot is
							// at byte 8.
							checkSumOffset = (int)output.Position + 8; // checkSumAdjustment in head
						}

						WriteTable(glyphs, subset, SubsetTables[i], entry.Offset, GetTableLength(entry.EntryPos), entry.EntryPos, output, tableEntries);
					}
				}

				// FontData supplies both the version bytes at OffsetTable and the tags. Each
				// entry's tag position is its directory record position in the source data.
				using (MemoryStream header = CreateFontHeader(FFamilyName, tableEntries, FontData, (int)OffsetTable, FontData))
				{
					UpdateCheckSum(header, output, checkSumOffset, FFamilyName);

					TChunkByteArray result = new TChunkByteArray((int)(header.Length + output.Length));
					header.Position = 0;
					result.CopyFrom(header, 0, (int)header.Length);
					output.Position = 0;
					result.CopyFrom(output, (int)header.Length, (int)output.Length);
					return result;
				}
			}
		}

		/// <summary>
		/// getTable returns null for absent tables. Present tags are packed into a local array, so
		/// CreateFontHeader can copy them by position just as it copies from the source directory.
		/// </summary>
		public static TChunkByteArray CopyFont(Func<uint, byte[]> getTable, string fontName)
		{
			using (MemoryStream output = new MemoryStream())
			{
				TTableRecordList tableEntries = new TTableRecordList();
				int checkSumOffset = -1;
				byte[] tags = new byte[CopyTables.Length * 4];

				uint tagPosition = 0;
				for (int i = 0; i < CopyTables.Length; i++)
				{
					byte[] data = getTable(TagToUInt32(CopyTables[i], fontName));
					if (data != null)
					{
						if (i == 0)
						{
							checkSumOffset = (int)output.Position + 8; // checkSumAdjustment in head
						}
						long start = output.Position;
						output.Write(data, 0, data.Length);

						AddTableEntry(tableEntries, start, tagPosition, TagToUInt32(CopyTables[i], fontName), output);

						// tagPosition advances only for tables that exist, so the tags stay
						// contiguous.
						WriteTag(CopyTables[i], tags, (int)tagPosition, fontName);

						tagPosition += 4;
					}
				}

				TFontDataReader versionData = new TFontDataReader(new TChunkByteArray(TrueTypeVersion));
				TFontDataReader tagData = new TFontDataReader(new TChunkByteArray(tags));
				using (MemoryStream header = CreateFontHeader(fontName, tableEntries, versionData, 0, tagData))
				{
					UpdateCheckSum(header, output, checkSumOffset, fontName);

					TChunkByteArray result = new TChunkByteArray((int)(header.Length + output.Length));
					header.Position = 0;
					result.CopyFrom(header, 0, (int)header.Length);
					output.Position = 0;
					result.CopyFrom(output, (int)header.Length, (int)output.Length);
					return result;
				}
			}
		}

		/// <summary>
		/// Writes four version bytes, numTables, the three binary-search fields, then sorted
		/// 16-byte records. Table offsets, stored relative to the data, are shifted past the
		/// header. An empty table list throws.
		/// </summary>
		private static MemoryStream CreateFontHeader(string fontName, TTableRecordList tableEntries, TFontDataReader versionData, int versionOffset, TFontDataReader tagData)
		{
			MemoryStream header = new MemoryStream();

			if (tableEntries.Count == 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrFontInvalid, fontName);
			}

			//copy of the version of the original ttf file.
			versionData.WriteInto(header, versionOffset, 4);

			// numTables  
			WriteUInt16(header, (ushort)tableEntries.Count);

			// The "search" fields are used in a binary search.
			int log2 = (int)Math.Floor(Math.Log(tableEntries.Count, 2));
			// For example, 9 tables give log2 = 3, searchRange 8 * 16 = 128 and rangeShift 144 -
			// 128 = 16.
			int power = (int)Math.Pow(2, log2) << 4;

			WriteUInt16(header, (ushort)power);         // searchRange  
			WriteUInt16(header, (ushort)log2);          // entrySelector  
			WriteUInt16(header, (ushort)((tableEntries.Count << 4) - power)); // rangeShift

			// Table directory  
			tableEntries.Sort();
			// The header is 12 bytes plus 16 per table: 10 tables put the data at 172.
			uint dataOffset = (uint)(12 + tableEntries.Count * 16);
			for (int i = 0; i < tableEntries.Count; i++)
			{
				tagData.WriteInto(header, (int)tableEntries[i].TagPosition, 4);
				WriteUInt32(header, tableEntries[i].CheckSum);
				WriteUInt32(header, tableEntries[i].Offset + dataOffset);
				WriteUInt32(header, tableEntries[i].Length);
			}

			return header;
		}

		/// <summary>
		/// Sums the header and all table data as big-endian words and subtracts the total from the
		/// constant. The result goes into head's checkSumAdjustment, which was zero while summing.
		/// Throws when head was not written.
		/// </summary>
		private static void UpdateCheckSum(MemoryStream header, MemoryStream output, int checkSumOffset, string fontName)
		{
			//the checksum of the whole font must be B1B0AFBA.
			if (checkSumOffset < 0)
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, fontName);
			}
			// The header is 12 + 16n bytes, a multiple of 4, so CalcCheckSum counts every byte of
			// it.
			uint checkSum = CalcCheckSum(header, 0, 0);
			checkSum = unchecked(0xB1B0AFBA - CalcCheckSum(output, checkSum, 0));

			output.Position = checkSumOffset;
			WriteUInt32(output, checkSum);
		}

		/// <summary>
		/// The table's directory record position serves as both the tag position and the sort key.
		/// WriteTableData returning false skips the entry.
		/// </summary>
		private void WriteTable(int[] glyphs, TGlyphSubset subset, string tag, long tableOffset, long tableLength, uint tableEntry, MemoryStream output, TTableRecordList tableEntries)
		{
			long startPosition = output.Position;
			if (!WriteTableData(glyphs, subset, tag, tableOffset, tableLength, output))
				return;

			AddTableEntry(tableEntries, startPosition, tableEntry, tableEntry, output);
		}

		/// <summary>
		/// The recorded length excludes padding. Padding keeps the next table on a 4-byte boundary,
		/// and the checksum covers this table plus its padding, up to the end of the stream.
		/// </summary>
		private static void AddTableEntry(TTableRecordList tableEntries, long startPosition, uint tagPosition, uint sortKey, MemoryStream output)
		{
			int length = (int)(output.Position - startPosition);
			// For example, length 54 gets 2 zero bytes, ending at 56.
			for (int i = 0; i < 4 - length % 4; i++)
			{
				output.WriteByte(0);
			}

			tableEntries.Add(new TTableRecord(tagPosition, sortKey, CalcCheckSum(output, 0, startPosition), (uint)startPosition, (uint)length));
		}

		/// <summary>
		/// Adds every complete 4-byte word from startPosition to the end of the stream, wrapping
		/// modulo 2^32. A trailing partial word is ignored, and the stream is left at its end.
		/// </summary>
		private static uint CalcCheckSum(MemoryStream data, uint checkSum, long startPosition)
		{
			byte[] buff = new byte[4];
			data.Position = startPosition;
			while (data.Read(buff, 0, 4) == 4)
			{
				checkSum = unchecked(checkSum + GetUInt32(buff, 0));
			}
			return checkSum;
		}

		/// <summary>
		/// Returns false only for cmap when the face parsed no map, which drops cmap from the
		/// subset. Tables with no special writer are copied byte for byte.
		/// </summary>
		private bool WriteTableData(int[] glyphs, TGlyphSubset subset, string tag, long tableOffset, long tableLength, MemoryStream output)
		{
			switch (tag)
			{
				case "cmap":
					if (CmapSymbol == null && CmapWindows == null && CmapMac == null && CmapUnicode == null && CmapFull == null)
						return false;

					WriteCmap(glyphs, subset, tableOffset, tableLength, output);
					return true;
				case "head":
					WriteHead(glyphs, tableOffset, tableLength, output);
					return true;
				case "hhea":
					WriteHhea(glyphs, tableOffset, tableLength, output);
					return true;
				case "hmtx":
					WriteHmtx(glyphs, tableOffset, tableLength, output);
					return true;
				case "loca":
					WriteLoca(glyphs, tableOffset, tableLength, output);
					return true;
				case "glyf":
					WriteGlyf(glyphs, subset, tableOffset, tableLength, output);
					return true;
				case "maxp":
					WriteMaxp(glyphs, tableOffset, tableLength, output);
					return true;
				case "fpgm":
				case "cvt ":
				case "prep":
				default:
					FontData.WriteInto(output, (int)tableOffset, (int)tableLength);
					return true;
			}
		}

		/// <summary>
		/// Copies the first 8 bytes, zeroes checkSumAdjustment, copies 38 bytes, writes 1 in place
		/// of indexToLocFormat, then copies the rest. A 54-byte head splits as 8 + 4 + 38 + 2 + 2;
		/// fewer than 52 bytes throws.
		/// </summary>
		private void WriteHead(int[] glyphs, long tableOffset, long tableLength, MemoryStream output)
		{
			FontData.WriteInto(output, (int)tableOffset, 8);
			output.Write(new byte[4], 0, 4); //checkSumAdjustment: Will update at the end.

			int bytesBeforeLocFormat = 38;
			tableOffset += 12;

			// Both sides leave out the 12 bytes already handled, so at least 40 more must remain.
			if (bytesBeforeLocFormat + 2 > tableLength - 8 - 4)
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, FFamilyName);
			}

			FontData.WriteInto(output, (int)tableOffset, bytesBeforeLocFormat);
			tableOffset += bytesBeforeLocFormat + 2;
			// WriteLoca emits 32-bit offsets regardless of the source format, so the flag has to
			// say so.
			WriteUInt16(output, 1); // indexToLocFormat: we always write long offsets.
			FontData.WriteInto(output, (int)tableOffset, (int)(tableLength - 8 - 4 - bytesBeforeLocFormat - 2));
		}

		/// <summary>
		/// Emits one Windows encoding record, symbol or Unicode, and one format 4 subtable with two
		/// segments. The first spans firstChar..lastChar through the glyph id array; the second is
		/// the 0xFFFF terminator.
		/// </summary>
		private void WriteCmap(int[] glyphs, TGlyphSubset subset, long tableOffset, long tableLength, MemoryStream output)
		{
			WriteUInt16(output, 0); // version
			int numTables = 1;
			WriteUInt16(output, numTables);

			WriteUInt16(output, 3); // platform: windows
			if (CmapSymbol != null)
				WriteUInt16(output, 0); // symbol
			else
				WriteUInt16(output, 1); // unicode

			// 12 = the 4-byte cmap header plus one 8-byte encoding record.
			WriteUInt32(output, 12); // offset of the subtable
			long subtableStart = output.Position;

			WriteUInt16(output, 4); // format
			long lengthPosition = output.Position;
			WriteUInt16(output, 0); // length: will be written at the end.
			WriteUInt16(output, 0); // language

			WriteUInt16(output, 4); // segCountX2
			WriteUInt16(output, 4); // searchRange
			WriteUInt16(output, 1); // entrySelector
			WriteUInt16(output, 0); // rangeShift

			List<TCharGlyph> mappings = new List<TCharGlyph>();
			TCmap cmap = CmapFull;
			if (cmap == null)
				cmap = CmapWindows;
			if (cmap == null)
				cmap = CmapSymbol;
			if (cmap == null)
				cmap = CmapUnicode;
			if (cmap == null)
				cmap = CmapMac;

			// Symbol codes were masked to 0..255 in LoadCmaps, so 0xF000 moves them back up: 0x41
			// becomes 0xF041.
			int charOffset = CmapSymbol != null ? 0xF000 : 0;
			int firstChar, lastChar;
			foreach (int c in cmap.Keys)
			{
				// Only codes accepted by InsertedNode.AddPInvokeInfo whose glyph has a new id in
				// the subset are written.
				if (FlexCel.Core.InsertedNode.AddPInvokeInfo(c))
				{
					int oldGlyph = cmap[c];
					int newGlyph;
					if (subset.TryGetNewId(oldGlyph, out newGlyph))
					{
						mappings.Add(new TCharGlyph(c + charOffset, newGlyph));
					}
				}
			}
			// The first and last entries bound the segment, and the gap filling below assumes
			// ascending Char order.
			mappings.Sort();

			firstChar = 0;
			lastChar = 0;
			if (mappings.Count > 0)
			{
				firstChar = mappings[0].Char;
				lastChar = mappings[mappings.Count - 1].Char;
			}

			// The arrays are stored one after another, one value per segment: endCount, a pad,
			// startCount, idDelta, idRangeOffset.
			WriteUInt16(output, lastChar); // endCount
			WriteUInt16(output, 0xFFFF);
			WriteUInt16(output, 0); // reservedPad
			WriteUInt16(output, firstChar); // startCount
			WriteUInt16(output, 0xFFFF);
			// idDelta is 0 for the first segment and 1 for the terminator, so 0xFFFF + 1 wraps to
			// glyph 0.
			WriteUInt16(output, 0); // idDelta
			WriteUInt16(output, 1);
			// An idRangeOffset of 4 points from the first segment's slot past the terminator's
			// slot, to the glyph id array. Character c is then read at index c - firstChar.
			WriteUInt16(output, 4); // idRangeOffset
			WriteUInt16(output, 0);

			// glyphIdArray
			if (mappings.Count == 0)
				WriteUInt16(output, 0);

			// An empty mapping writes one 0 entry so the glyph id array is not empty. Otherwise
			// entries run consecutively from firstChar.
			for (int i = 0; i < mappings.Count; i++)
			{
				if (i > 0)
				{
					// Gaps are filled with 0 so an entry's index equals c - firstChar. Chars 65
					// and 68 give: glyph of 65, 0, 0, glyph of 68.
					for (int c = mappings[i - 1].Char + 1; c < mappings[i].Char; c++)
					{
						WriteUInt16(output, 0);
					}
				}
				WriteUInt16(output, mappings[i].Glyph);
			}

			// The length is patched last, measured from the subtable start to the end of the
			// stream.
			output.Position = lengthPosition;
			WriteUInt16(output, output.Length - subtableStart);
			output.Position = output.Length;
		}

		/// <summary>
		/// Always writes 32-bit entries: entry 0 is 0, and entry q+1 is the running total of the
		/// first q+1 subset glyph lengths. Short-format sources store half offsets, so 16-bit
		/// entries of 10 and 25 give a length of 30 bytes.
		/// </summary>
		private void WriteLoca(int[] glyphs, long tableOffset, long tableLength, MemoryStream output)
		{
			int size = IndexToLocFormat == 1 ? 4 : 2;
			uint currentPosition = 0;

			WriteUInt32(output, currentPosition);
			for (int q = 0; q < glyphs.Length; q++)
			{
				int glyphID = glyphs[q];

				long offset = tableOffset + glyphID * size;

				uint lgth;
				if (IndexToLocFormat == 1)
				{
					lgth = ReadUInt32(offset + size) - ReadUInt32(offset);
				}
				else
				{
					lgth = (uint)(ReadUInt16(offset + size) - ReadUInt16(offset)) * 2;
				}
				currentPosition += lgth;

				WriteUInt32(output, currentPosition);
			}
		}

		/// <summary>
		/// Copies each glyph's bytes in subset order, which matches the offsets WriteLoca produced.
		/// Composite glyphs are copied first, then their component ids are rewritten in place.
		/// </summary>
		private void WriteGlyf(int[] glyphs, TGlyphSubset subset, long tableOffset, long tableLength, MemoryStream output)
		{
			TTableEntry locaEntry;
			if (!Tables.TryGetValue("loca", out locaEntry))
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, FFamilyName);
			}

			int size = IndexToLocFormat == 1 ? 4 : 2;

			for (int q = 0; q < glyphs.Length; q++)
			{
				int glyphID = glyphs[q];

				long offset = locaEntry.Offset + glyphID * size;

				int glyphOffset;
				int lgth;
				if (IndexToLocFormat == 1)
				{
					glyphOffset = (int)ReadUInt32(offset);
					lgth = (int)ReadUInt32(offset + size) - glyphOffset;
				}
				else
				{
					glyphOffset = ReadUInt16(offset) * 2;
					lgth = ReadUInt16(offset + size) * 2 - glyphOffset;
				}

				long startPosition = output.Position;
				FontData.WriteInto(output, (int)(tableOffset + glyphOffset), lgth);
				long endPosition = output.Position;
				if (IsComposite(tableOffset + glyphOffset, lgth))
				{
					output.Position = startPosition;
					RemapCompositeGlyph(output, subset);
					output.Position = endPosition;
				}
			}
		}

		/// <summary>
		/// Copies the 4-byte version, replaces numGlyphs with the subset count, and copies
		/// everything after byte 6.
		/// </summary>
		private void WriteMaxp(int[] glyphs, long tableOffset, long tableLength, MemoryStream output)
		{
			FontData.WriteInto(output, (int)tableOffset, 4);  //version
			WriteUInt16(output, glyphs.Length); //numGlyphs
			if (tableLength - 6 > 0)
				FontData.WriteInto(output, (int)tableOffset + 6, (int)(tableLength - 6));
		}

		/// <summary>
		/// Counts the long metrics needed: trailing subset glyphs that share the last advance width
		/// can be stored with side bearings only. Widths [500, 600, 600, 600] return 2, and
		/// all-equal widths return 1.
		/// </summary>
		private int GetNumberOfHMetrics(int[] glyphs)
		{
			if (glyphs.Length == 0)
				return 0;

			long hmtxOffset = Tables["hmtx"].Offset;

			int lastValue = -1;
			for (int i = glyphs.Length - 1; i >= 0; i--)
			{
				int num = glyphs[i];
				// Glyph ids past the last long metric share that metric's advance, so they are
				// clamped to it.
				if (num > NumberOfHMetrics - 1)
					num = NumberOfHMetrics - 1;

				ushort advanceWidth = ReadUInt16(hmtxOffset + num * 4);
				if (lastValue < 0)
				{
					lastValue = advanceWidth;
				}
				if (advanceWidth != lastValue)
				{
					return i + 2;
				}
			}

			return 1;
		}

		/// <summary>
		/// Copies hhea unchanged except numberOfHMetrics at +34, which is recomputed for the
		/// subset.
		/// </summary>
		private void WriteHhea(int[] glyphs, long tableOffset, long tableLength, MemoryStream output)
		{
			FontData.WriteInto(output, (int)tableOffset, 34);
			WriteUInt16(output, GetNumberOfHMetrics(glyphs)); // numberOfHMetrics
			FontData.WriteInto(output, (int)(tableOffset + 34 + 2), (int)(tableLength - 34 - 2));
		}

		/// <summary>
		/// The first hmetricsCount glyphs get a full 4-byte pair, clamped to the last pair for high
		/// ids; the rest get only a side bearing. A source glyph past NumberOfHMetrics has its
		/// bearing in the trailing array: N = 100 and id 105 give 400 + 10 = 410. Anything past the
		/// table end writes 0.
		/// </summary>
		private void WriteHmtx(int[] glyphs, long tableOffset, long tableLength, MemoryStream output)
		{
			int hmetricsCount = GetNumberOfHMetrics(glyphs);

			for (int q = 0; q < hmetricsCount; q++)
			{
				int num = glyphs[q];

				if (num > NumberOfHMetrics - 1)
					num = NumberOfHMetrics - 1;

				FontData.WriteInto(output, (int)(tableOffset + num * 4), 4);
			}

			for (int q = hmetricsCount; q < glyphs.Length; q++)
			{
				int idx = glyphs[q];
				short lsb = 0;

				if (idx < NumberOfHMetrics)
					lsb = ReadInt16(tableOffset + idx * 4 + 2);
				else
				{
					int offset = NumberOfHMetrics * 4 + (idx - NumberOfHMetrics) * 2;
					if (offset < tableLength)
						lsb = ReadInt16(tableOffset + offset);
				}
				WriteUInt16(output, unchecked((ushort)lsb));
			}
		}

		/// <summary>
		/// Walks a sorted copy of the subset. Components found are appended and the loop bound is
		/// re-read, so components of nested composites are collected too.
		/// </summary>
		private void AddCompositeGlyphs(TGlyphSubset subset)
		{
			long locaOffset = Tables["loca"].Offset;
			long glyfOffset = Tables["glyf"].Offset;

			int size = IndexToLocFormat == 1 ? 4 : 2;

			FlexCel.Core.InstanceOfExpr glyphs = new FlexCel.Core.InstanceOfExpr(subset.Count + 20);
			subset.CopyGlyphsTo(glyphs);
			glyphs.Sort();

			for (int i = 0; i < glyphs.Count; i++)
			{
				long offset = locaOffset + glyphs[i] * size;
				long glyphOffset;
				if (IndexToLocFormat == 1)
				{
					glyphOffset = (int)ReadUInt32(offset);
				}
				else
				{
					glyphOffset = ReadUInt16(offset) * 2;
				}

				AddCompositeComponents(glyfOffset + glyphOffset, glyphs, subset);
			}
		}

		/// <summary>
		/// A numberOfContours of -1 marks a composite. A zero-length glyph is empty and has no
		/// header to read.
		/// </summary>
		private bool IsComposite(long offset, int length)
		{
			if (length <= 0)
				return false; //empty glyph
			return ReadInt16(offset) == -1;
		}

		/// <summary>
		/// Simple glyphs have numberOfContours &gt;= 0. Component records start after the 10-byte
		/// glyph header, each holding flags, a glyph index, two arguments (words when bit 0 is set,
		/// bytes otherwise) and an optional scale or matrix.
		/// </summary>
		private void AddCompositeComponents(long glyphOffset, FlexCel.Core.InstanceOfExpr glyphs, TGlyphSubset subset)
		{
			if (ReadInt16(glyphOffset) >= 0)
			{
				return; // simple glyph
			}

			long pos = glyphOffset + 10;
			ushort flags = 0;
			do
			{
				flags = ReadUInt16(pos);
				ushort glyphIndex = ReadUInt16(pos + 2);
				if (!subset.Contains(glyphIndex))
				{
					// Each new component gets the next id: in a subset of 5 glyphs, it becomes id
					// 5.
					subset.Add(glyphIndex, subset.Count);
					glyphs.Add(glyphIndex);
				}

				pos += 4;
				if ((flags & 1) != 0)                                    // ARG_1_AND_2_ARE_WORDS
				{
					pos += 4;
				}
				else
				{
					pos += 2;
				}

				if ((flags & (1 << 3)) != 0)                             // WE_HAVE_A_SCALE
				{
					pos += 2;
				}
				else if ((flags & (1 << 6)) != 0)                        // WE_HAVE_AN_X_AND_Y_SCALE
				{
					pos += 4;
				}
				else if ((flags & (1 << 7)) != 0)                        // WE_HAVE_A_TWO_BY_TWO
				{
					pos += 8;
				}
			}
			// MORE_COMPONENTS
			while ((flags & (1 << 5)) != 0);
		}

		/// <summary>
		/// Walks the copied composite just as AddCompositeComponents walks the source. Each glyph
		/// index is overwritten with its subset id, and arguments and transforms are skipped by the
		/// same flag bits (8, 64, 128).
		/// </summary>
		private static void RemapCompositeGlyph(MemoryStream output, TGlyphSubset subset)
		{
			output.Position += 10;
			ushort flags = 0;
			do
			{
				flags = ReadStreamUInt16(output);
				ushort glyphIndex = ReadStreamUInt16(output);

				int newGlyph;
				if (!subset.TryGetNewId(glyphIndex, out newGlyph))
				{
					FlxMessages.ThrowException(FlxErr.ErrInternal);
				}

				// After reading flags and index, the position is 2 bytes past the index; stepping
				// back 2 overwrites exactly the index.
				output.Position -= 2;
				WriteUInt16(output, newGlyph);
				if ((flags & 1) != 0)
				{
					output.Position += 4;
				}
				else
				{
					output.Position += 2;
				}
				if ((flags & 8) != 0)
				{
					output.Position += 2;
				}
				else if ((flags & 64) != 0)
				{
					output.Position += 4;
				}
				else if ((flags & 128) != 0)
				{
					output.Position += 8;
				}
			} while ((flags & (1 << 5)) != 0);
		}
	}
}
