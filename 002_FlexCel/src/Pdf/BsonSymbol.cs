/*
 * Parses a TrueType font held in a byte array, or one font picked by family name from a
 * collection. It exposes the font's names and metrics, maps character codes to glyph indices, and
 * writes subset fonts that hold only selected glyphs. Loading walks the table directory into
 * tables, then reads head, hhea, cmap, post, OS/2, hmtx and, when asked, kern; each step fills
 * fields that later steps or the public lookups use. fontFlags gathers bits across these readers
 * and is reset only when a table directory is read. Subsetting first pulls composite-glyph
 * components into the selection, then rewrites head, hhea, maxp, hmtx, cmap, loca and glyf for the
 * new glyph order, copies the other listed tables unchanged, and puts a checksummed table
 * directory in front. EnumWindows builds a font the same way from tables that a callback supplies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Instances are either loaded at once (public constructor) or left bare for Warning, which
	/// reads only names and head data for each font.
	/// </summary>
	internal class BsonSymbol
	{
		/// <summary>
		/// The whole file as given, including every font when it is a collection. All readers index
		/// into it by absolute position, and an unsubsetted request returns it unchanged.
		/// </summary>
		private byte[] fontData;
		/// <summary>
		/// Start of the table directory for the font being read: 0 for a single font, otherwise the
		/// per-font offset from the collection header.
		/// </summary>
		private uint tableDirectoryOffset;
		/// <summary>
		/// Maps a table tag to its directory entry. CurrentStatus is read as the table's data
		/// offset, and TheMedia as the entry's own position, from which GetTableLength reads the
		/// length.
		/// </summary>
		private ItemDto tables;

		private string postScriptName;
		private string familyName;
		/// <summary>
		/// Every distinct family name from Windows Unicode records in any language, plus Mac
		/// records under the rules in ReadName. It is used to pick a font out of a collection.
		/// </summary>
		private string[] familyNames;
		private string subfamilyName;
		private string uniqueName;
		private string copyright;
		private string manufacturer;
		private string licenseDescription;

		private StdScheduler boundingBox;		//HEAD
		private int unitsPerEm;
		private int indexToLocFormat;
		private double italicAngle;						//POST
		private int underlinePosition;
		private int ascender;
		private int descender;
		private int lineGap;
		private int capsHeight;
		/// <summary>
		/// Bit set filled by ReadHead, ReadCmap, ReadPost and ReadOS2 with the bit values their
		/// comments name. ReadTableDirectory resets it to 0.
		/// </summary>
		private int fontFlags;
		/// <summary>
		/// Count of full records (advance plus side bearing) in hmtx, taken from hhea. Glyphs past
		/// it share the last advance.
		/// </summary>
		private int numberOfHMetrics;

		/// <summary>
		/// Advance widths in font units for the first numberOfHMetrics glyphs, indexed by glyph id.
		/// </summary>
		private int[] advanceWidths;							//HMTX
		/// <summary>
		/// Kerning values keyed by PdbFileHeader.PostTaskAsync of a glyph pair. It stays empty
		/// unless kerning was requested at construction.
		/// </summary>
		private MINMAXINFO kerningPairs;						//KERN
		/// <summary>
		/// One character-to-glyph map per kind of cmap subtable found. Each stays null when its
		/// subtable is absent or in an unsupported format, and lookups try them in a fixed priority
		/// order.
		/// </summary>
		private SubSource unicodeCmap;
		private SubSource macRomanCmap;
		private SubSource symbolCmap;
		private SubSource windowsUnicodeCmap;
		private SubSource fullUnicodeCmap;

		/// <summary>
		/// Set by ReadOS2 when the 16-bit value at OS/2 offset 8 equals exactly 2.
		/// </summary>
		public bool ThreadPattern;
		/// <summary>
		/// Codes already reported as missing, so each code is reported at most once per instance.
		/// </summary>
		private HashSet<int> reportedMissingChars;
		private bool loadKerning;

		public TPdfType MetaData;

		/// <summary>
		/// Compared with the first bytes of the data to decide whether it is a collection with
		/// several table directories.
		/// </summary>
		private static readonly byte[] TtcTag = new byte[] { 116, 116, 99, 102 };
		/// <summary>
		/// Tables copied into a subset, in output order. head must stay first, because WriteSubset
		/// takes the checksum adjustment position from the first table it writes.
		/// </summary>
		private static readonly string[] SubsetTables = new string[] { "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf" };
		private static readonly byte[] DefaultVersion = new byte[] { 0, 1, 0, 0 };
		/// <summary>
		/// Tables requested from the callback in EnumWindows, in body order. head is first for the
		/// same checksum reason as in SubsetTables.
		/// </summary>
		private static readonly string[] AllTables = new string[] { "head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT" };

		/// <summary>
		/// Only stores the data and parses nothing, so Warning must call a reader before any field
		/// is used.
		/// </summary>
		private BsonSymbol(byte[] fontFile)
		{
			reportedMissingChars = new HashSet<int>();
			this.fontData = fontFile;

		}


		/// <summary>
		/// Parses the font at once. nameToShow matters only for collections, where it selects the
		/// font by family name. SubsetFont decides whether the kern table is read.
		/// </summary>
		public BsonSymbol(byte[] fontFile, string nameToShow, bool SubsetFont, TPdfType EmbedFonts) : this(fontFile)
		{
			loadKerning = SubsetFont;
			MetaData = EmbedFonts;
			this.LoadFont(nameToShow);
		}


		/// <summary>
		/// Read-only views over fields filled while loading. IsInitialized returns the original
		/// array itself.
		/// </summary>
		public byte[] IsInitialized { get { return fontData; } }
		public StdScheduler MsgTypeId { get { return boundingBox; } }
		public string FirstChild { get { return postScriptName; } }
		public string LeaseId { get { return familyName; } }
		public string Issued { get { return subfamilyName; } }
		public string BuiltInClient { get { return uniqueName; } }
		public int ContextInfo  { get { return unitsPerEm; } }
		public string ImplClassName { get { return copyright; } }
		public string MessageLog { get { return manufacturer; } }
		public string RangeStart { get { return licenseDescription; } }
		public double Product { get { return italicAngle; } }
		public int CurrentHealth { get { return underlinePosition; } }
		public int ServicePath { get { return descender; } }
		public int SkipLockedRows { get { return ascender; } }
		public int WhenExpression { get { return lineGap; } }
		public int SortDirection { get { return capsHeight; } }
		public int JumpOrigins { get { return fontFlags; } }


		/// <summary>
		/// Every reader is big-endian and indexes fontData by absolute position, so a position past
		/// the end throws IndexOutOfRangeException.
		/// </summary>
		private ushort ReadUInt16(long pos)
		{
			return (ushort)((fontData[pos]<<8) + fontData[pos+1]);
		}

		/// <summary>
		/// The cast wraps, so bytes FF FF give -1.
		/// </summary>
		private short ReadInt16(long pos)
		{
			return (short)((fontData[pos]<<8) + fontData[pos+1]);
		}

		private uint ReadUInt32(long pos)
		{
			return (((uint)fontData[pos]) << 24) + (((uint)fontData[pos+1]) << 16) + (((uint)fontData[pos+2]) << 8) + fontData[pos+3];
		}

		private static uint ReadUInt32(byte[] data, long pos)
		{
			return (((uint)data[pos]) << 24) + (((uint)data[pos+1]) << 16) + (((uint)data[pos+2]) << 8) + data[pos+3];
		}

		/// <summary>
		/// Shifting a byte into bit 24 and above can make the sum negative, which is how raw values
		/// above 0x7FFFFFFF come out as signed.
		/// </summary>
		private int ReadInt32(long pos)
		{
			return ((int)fontData[pos] << 24) + ((int)fontData[pos+1] << 16) + ((int)fontData[pos+2] << 8) + fontData[pos+3];
		}

		/// <summary>
		/// Reads 16.16 fixed point: bytes 00 01 80 00 give 98304 / 65536 = 1.5, and a negative raw
		/// value gives a negative result.
		/// </summary>
		private double ReadFixed(long pos)
		{
			double f = ReadInt32(pos);
			return f / 65536.0;
		}

		/// <summary>
		/// length counts bytes, so a 10-byte record yields 5 characters.
		/// </summary>
		private string ReadUnicodeString(long pos, int length)
		{
			return Encoding.BigEndianUnicode.GetString(fontData, (int)pos, length);
		}

		/// <summary>
		/// Each byte becomes the char with the same code, with no code-page translation.
		/// </summary>
		private string ReadAnsiString(long pos, int length)
		{
			StringBuilder sb = new StringBuilder(length);
			for (int i = (int)pos; i < pos + length; i++)
			{
				sb.Append((char)fontData[i]);
			}
			return sb.ToString();
		}

		private static void WriteUInt32(byte[] data, int pos, long value)
		{
			data[pos] = (byte)(value >> 24);
			data[pos + 1] = (byte)(value >> 16);
			data[pos + 2] = (byte)(value >> 8);
			data[pos + 3] = (byte)value;
		}

		private static void WriteUInt32(MemoryStream ms, long value)
		{
			ms.WriteByte((byte)(value >> 24));
			ms.WriteByte((byte)(value >> 16));
			ms.WriteByte((byte)(value >> 8));
			ms.WriteByte((byte)value);
		}

		/// <summary>
		/// Adds offset to the big-endian word at the stream's current position, in place, wrapping
		/// on overflow. The position ends just after that word.
		/// </summary>
		private static void AddUInt32(MemoryStream ms, uint offset)
		{
			uint oldOffset = (uint)(ms.ReadByte() << 24);
			oldOffset += (uint)(ms.ReadByte() << 16);
			oldOffset += (uint)(ms.ReadByte() << 8);
			oldOffset += (uint)ms.ReadByte();
			ms.Position = ms.Position - 4;
			WriteUInt32(ms, oldOffset + offset);
		}

		private static void WriteUInt16(MemoryStream ms, long value)
		{
			ms.WriteByte((byte)(value >> 8));
			ms.WriteByte((byte)value);
		}

		private static ushort ReadUInt16(MemoryStream ms)
		{
			int b1 = ms.ReadByte();
			int b2 = ms.ReadByte();
			return (ushort)((b1<<8) + b2);
		}

		/// <summary>
		/// Lists the fonts in data without loading their glyph tables: one entry for a single font,
		/// or one per font in a collection, each with its family names and flags.
		/// </summary>
		public static IsEvent[] Warning(byte[] data)
		{
			BsonSymbol ft = new BsonSymbol(data);
			return ft.ReadAllFonts();
		}

		private IsEvent[] ReadAllFonts()
		{
			// Data shorter than the tag cannot be a collection; otherwise the tag comparison
			// decides.
			if (fontData.Length < TtcTag.Length || !AssetFinder.BuildEvent(TtcTag, fontData, 0))
			{
				ReadFontSummary();
				return new[] {
					new IsEvent(familyNames, JumpOrigins)
				};
			}
			else
			{
				// Collection layout: the font count at byte 8, then one 4-byte table-directory
				// offset per font starting at byte 12.
				uint N = ReadUInt32(8);
				int offset = 12;
				IsEvent[] result = new IsEvent[N];
				for (uint i = 0; i < N; i++)
				{
					tableDirectoryOffset = ReadUInt32(offset);
					ReadFontSummary();
					// These flags hold only the head bold and italic bits, because ReadFontSummary
					// skips cmap, post and OS/2.
					result[i] = new IsEvent(familyNames, JumpOrigins);
					offset += 4;
				}
				return result;
			}
		}

		private void LoadFont(string Global)
		{
			if (fontData.Length < TtcTag.Length || !AssetFinder.BuildEvent(TtcTag, fontData, 0))
			{
				ReadTableDirectory();
				ReadName();
				ReadFontTables();
			}
			else
			{
				uint N = ReadUInt32(8);
				int offset = 12;
				for (uint i = 0; i < N; i++)
				{
					tableDirectoryOffset = ReadUInt32(offset);
					ReadFontSummary();
					// The first font whose family-name list contains Global wins. If none does, no
					// metrics or cmaps are read and those fields keep their defaults.
					foreach (String f in familyNames)
						if (f == Global)
						{
							ReadFontTables();
							return;
						}
					offset += 4;
				}
			}

		}


		private void ReadTableDirectory()
		{
			// Resetting here keeps bits from an earlier font in a collection out of this one.
			fontFlags = 0;
			tables = new ItemDto();
			// numTables sits at +4 and the 16-byte entries start at +12.
			uint offset = tableDirectoryOffset + 12;
			for (int i = 0; i < GetNumTables(tableDirectoryOffset); i++)
			{
				tables[GetTableName(offset)] = new ColdObservable(offset, GetTableOffset(offset));
				offset += 16;
			}
		}

		/// <summary>
		/// Order matters. ReadHead sets unitsPerEm and indexToLocFormat. ReadHhea sets
		/// numberOfHMetrics before ReadHmtx sizes its array. ReadOS2 runs after ReadHhea so its
		/// typographic values can replace the hhea ones.
		/// </summary>
		private void ReadFontTables()
		{
			// Created even when kerning is skipped, so the width and layout helpers receive an
			// empty map rather than null.
			kerningPairs = new MINMAXINFO();
			ReadHead();
			ReadHhea();
			ReadCmap();
			ReadPost();
			ReadOS2();
			ReadHmtx();
			if (loadKerning)
			{
				ReadKern();
			}

		}


		/// <summary>
		/// Reads just enough to identify the font: its names, plus head for the bold and italic
		/// flags and units per em.
		/// </summary>
		private void ReadFontSummary()
		{
			ReadTableDirectory();
			ReadName();
			ReadHead();
		}



		private ushort GetNumTables(uint tableOffset)
		{
			return ReadUInt16(tableOffset + 4);
		}

		private uint GetTableTag(uint tableOffset)
		{
			return ReadUInt32(tableOffset);
		}

		private uint GetTableOffset(uint tableOffset)
		{
			return ReadUInt32(tableOffset + 8);
		}

		private uint GetTableLength(uint tableOffset)
		{
			return ReadUInt32(tableOffset + 12);
		}

		private string GetTableName(uint tableOffset)
		{
			uint table = GetTableTag(tableOffset);
			return ((char)((table & 0xFF000000)>>24)).ToString(CultureInfo.InvariantCulture) + ((char)((table & 0x00FF0000)>>16)).ToString(CultureInfo.InvariantCulture) + ((char)((table & 0x0000FF00)>>8)).ToString(CultureInfo.InvariantCulture) + ((char)(table & 0x000000FF)).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Any tag that is not exactly 4 characters throws ErrInvalidFont; each char is cut to its
		/// low byte.
		/// </summary>
		private static void WriteTag(string aValue, byte[] data, int pos, string filename)
		{
			if (aValue.Length != 4)
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, filename);
			}

			for (int i = 0; i < 4; i++)
			{
				data[pos + i] = (byte)aValue[i];
			}
		}

		/// <summary>
		/// Packs a 4-character tag big-endian, with the first char in the top byte, the same layout
		/// GetTableTag reads from a directory entry.
		/// </summary>
		public static uint WrapMessage(string aValue, string filename)
		{
			if (aValue.Length != 4)
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, filename);
			}

			uint result = 0;

			for (byte i = 0; i < aValue.Length; i++)
			{
				result = result | (((uint)(byte)aValue[i]) << (8 * (3 - i)));
			}
			return result;
		}

		/// <summary>
		/// Each 12-byte name record holds platform, encoding, language, name id, length and offset.
		/// The string lies at the table start plus stringOffset plus that offset.
		/// </summary>
		private void ReadName()
		{
			long offset = tables["name"].CurrentStatus;
			int count = ReadUInt16(offset + 2);
			int stringOffset = ReadUInt16(offset + 4);

			// Reset so that values from an earlier font in a collection do not carry over.
			postScriptName = String.Empty;
			familyName = String.Empty;
			subfamilyName = String.Empty;
			uniqueName = String.Empty;
			copyright = String.Empty;
			manufacturer = String.Empty;
			licenseDescription = String.Empty;

			bool eventFound = false;
			bool windowsLNameFound = false;
			bool windowsDescFound = false;


			List<String> faces = new List<string>();
			long p = offset + 6;
			for (int i = 0; i < count; i++)
			{
				int nameID = ReadUInt16(p + 6);
				if (nameID == 6 || nameID == 1 || nameID == 2 || nameID == 3 || nameID == 0 || nameID == 8 || nameID == 13)
				{
					int platformID = ReadUInt16(p);
					int encodingID = ReadUInt16(p+2);
					int languageID = ReadUInt16(p+4);
					int nlength = ReadUInt16(p+8);
					int noffset = ReadUInt16(p+10);

					// Windows Unicode strings are UTF-16 big-endian. Only US English (0x409) sets
					// the single-valued fields, but family names from every language go into
					// faces.
					if (platformID == 3 && encodingID == 1) //Windows flat Unicode font.
					{
						switch (nameID)
						{
							case 6:
								if (languageID == 0x409)
								{
									postScriptName = ReadUnicodeString(offset + stringOffset + noffset, nlength);
									eventFound = true;
								}
								break;

							case 1:
								string face1 = ReadUnicodeString(offset + stringOffset + noffset, nlength);
								if (!faces.Contains(face1))
								{
									faces.Add(face1);
								}
								if (languageID == 0x409)
								{
									familyName = face1;
									windowsLNameFound = true;
								}
								break;


							case 2:
								if (languageID == 0x409)
								{
									subfamilyName = ReadUnicodeString(offset + stringOffset + noffset, nlength);
									windowsDescFound = true;
								}
								break;

							case 3:
								if (languageID == 0x409)
								{
									uniqueName = ReadUnicodeString(offset + stringOffset + noffset, nlength);
									windowsLNameFound = true;
								}
								break;

							case 0:
								if (languageID == 0x409)
								{
									copyright = ReadUnicodeString(offset + stringOffset + noffset, nlength);
								}
								break;

							case 8:
								if (languageID == 0x409)
								{
									manufacturer = ReadUnicodeString(offset + stringOffset + noffset, nlength);
								}
								break;

							case 13:
								if (languageID == 0x409)
								{
									licenseDescription = ReadUnicodeString(offset + stringOffset + noffset, nlength);
								}
								break;
						}
					}

					if (platformID == 1 && encodingID == 0)  //Mac.
					{
						if (languageID == 0 && !eventFound && nameID == 6)
						{
							postScriptName = ReadAnsiString(offset + stringOffset + noffset, nlength);
						}
						else if (!windowsLNameFound && nameID == 1)
						{
							string face1 = ReadAnsiString(offset + stringOffset + noffset, nlength);
							if (!faces.Contains(face1))
							{
								faces.Add(face1);
							}
							if (languageID == 0)
							{
								familyName = face1;
							}
						}

						if (languageID == 0 && !windowsDescFound && nameID == 2)
						{
							subfamilyName = ReadAnsiString(offset + stringOffset + noffset, nlength);
						}
						else if (languageID == 0 && !windowsDescFound && nameID == 3)
						{
							uniqueName = ReadAnsiString(offset + stringOffset + noffset, nlength);
						}

						if (nameID == 0 && String.IsNullOrEmpty(ImplClassName))
						{
							copyright = ReadAnsiString(offset + stringOffset + noffset, nlength);
						}
						if (nameID == 8 && String.IsNullOrEmpty(MessageLog))
						{
							manufacturer = ReadAnsiString(offset + stringOffset + noffset, nlength);
						}
						if (nameID == 13 && String.IsNullOrEmpty(RangeStart))
						{
							licenseDescription = ReadAnsiString(offset + stringOffset + noffset, nlength);
						}
					}
				}
				p += 12;
			}

			familyNames = faces.ToArray();
		}



		/// <summary>
		/// Offsets follow the head layout: unitsPerEm at 18, the four bounding-box values at 36 to
		/// 42, macStyle at 44, and indexToLocFormat at 50, where 1 means 32-bit loca offsets.
		/// </summary>
		private void ReadHead()
		{
			long offset = tables["head"].CurrentStatus;

			unitsPerEm = ReadUInt16(offset + 18);
			boundingBox.Unidentified = ReadInt16(offset + 36);
			boundingBox.Dario = ReadInt16(offset + 38);
			boundingBox.Faulted = ReadInt16(offset + 40);
			boundingBox.QueryKeywords = ReadInt16(offset + 42);

			int flags = ReadUInt16(offset + 44);

			if ((flags & 1) != 0) //Bold.
			{
				fontFlags |= 0x40000; //Force bold.
			}
			if ((flags & 2) != 0) //Italic.
			{
				fontFlags |= 0x40; //Italic.
			}

			indexToLocFormat = ReadUInt16(offset + 50);

		}

		/// <summary>
		/// ascender, descender and lineGap sit at 4, 6 and 8, and numberOfHMetrics at 34. ReadOS2
		/// may replace the first three.
		/// </summary>
		private void ReadHhea()
		{
			long offset = tables["hhea"].CurrentStatus;
			numberOfHMetrics = ReadUInt16(offset + 34);
			ascender = ReadInt16(offset + 4);
			descender = ReadInt16(offset + 6);
			lineGap = ReadInt16(offset + 8);
		}


		/// <summary>
		/// Encoding records are 8 bytes: platform, encoding, and a subtable offset relative to the
		/// start of cmap. If a kind appears twice, the later record's offset is used.
		/// </summary>
		private void ReadCmap()
		{
			long offset = tables["cmap"].CurrentStatus;
			int tableCount = ReadUInt16(offset + 2);

			long dataOffset = -1;
			long macTable = -1;
			long macSymbol = -1;
			long WindowsSymbol = -1;
			long WindowsTable = -1;

			long toffsetTable = offset+4;
			for (int i = 0; i < tableCount; i++)
			{
				int platformId = ReadUInt16(toffsetTable);
				int encodingId = ReadUInt16(toffsetTable + 2);
				if (platformId == 3 && encodingId == 1)
				{
					WindowsTable = ReadUInt32(toffsetTable + 4);
				}

				if (platformId == 3 && encodingId == 10)
				{
					macTable = ReadUInt32(toffsetTable + 4);
				}

				if (platformId == 3 && encodingId == 0) //Symbol Table.
				{
					WindowsSymbol = ReadUInt32(toffsetTable + 4);
				}

				if (platformId == 0) //Unicode Table.
				{
					dataOffset = ReadUInt32(toffsetTable + 4);
				}
				if (platformId == 1 && encodingId == 0) //Mac Roman.
				{
					macSymbol = ReadUInt32(toffsetTable + 4);
				}
				toffsetTable += 8;

			}

			// An offset of 0 is treated as absent. Symbol subtables are read with mask 0xFF, so a
			// code such as 0xF041 is stored under 0x41.
			if (WindowsTable > 0)
			{
				ReadCmapSubtable(ref windowsUnicodeCmap, offset + WindowsTable, 0xFFFF);
			}
			if (macTable > 0)
			{
				ReadCmapSubtable(ref fullUnicodeCmap, offset + macTable, 0xFFFF);
			}
			if (WindowsSymbol > 0)
			{
				ReadCmapSubtable(ref symbolCmap, offset + WindowsSymbol, 0xFF);
			}
			if (unicodeCmap == null && dataOffset > 0)
			{
				ReadCmapSubtable(ref unicodeCmap, offset + dataOffset, 0xFFFF);
			}
			if (macRomanCmap == null && macSymbol > 0)
			{
				ReadCmapSubtable(ref macRomanCmap, offset + macSymbol, 0xFFFF);
			}

			if (WindowsSymbol > 0)
			{
				fontFlags |= 4; //Symbol font.
			}
			else
			{
				fontFlags |= 0x20; //Non symbol font.
			}
		}

		/// <summary>
		/// Formats other than 0, 4, 6 and 12 leave the target null, so that map takes no part in
		/// lookups. mask is applied only to format 4.
		/// </summary>
		private void ReadCmapSubtable(ref SubSource typePattern, long offset, int mask)
		{
			int format = ReadInt16(offset);
			switch (format)
			{
				case 0:
					typePattern = new SubSource();
					ReadCmapFormat0(typePattern, offset);
					break;
				case 4:
					typePattern = new SubSource();
					ReadCmapFormat4(typePattern, offset, mask);
					break;
				case 6:
					typePattern = new SubSource();
					ReadCmapFormat6(typePattern, offset);
					break;
				case 12:
					typePattern = new SubSource();
					ReadCmapFormat12(typePattern, offset);
					break;
			}
		}

		/// <summary>
		/// 256 one-byte glyph ids start at +6. Every code from 0 to 255 is stored, including codes
		/// mapped to glyph 0.
		/// </summary>
		private void ReadCmapFormat0(SubSource cmap, long offset)
		{
			for (int i = 0; i < 256; i++)
			{
				cmap[i] = fontData[offset + 6 + i];
			}
		}

		/// <summary>
		/// segCountX is segCountX2, the byte size of each parallel array. endCode sits at +14,
		/// startCode at +16+segCountX after the reserved word, idDelta at +16+2·segCountX, and
		/// idRangeOffset at +16+3·segCountX.
		/// </summary>
		private void ReadCmapFormat4(SubSource cmap, long offset, int mask)
		{
			int segCountX = ReadUInt16(offset + 6);
			int[] endChar = new int[segCountX / 2];
			for (int i = 0; i < endChar.Length; i++)
			{
				endChar[i] = ReadUInt16(offset + 14 + i * 2);
			}

			for (int i = 0; i < endChar.Length; i++)
			{
				int startC = ReadUInt16(offset + segCountX + 16 + i * 2);

				int idOffsetPos = (int)offset + segCountX + segCountX + segCountX + 16 + i * 2;

				int idRo = ReadUInt16(idOffsetPos);

				int glyphId = ReadInt16(offset + segCountX + segCountX + 16 + i * 2);

				// A nonzero idRangeOffset points, relative to its own position, into the glyph id
				// array. A zero read there means no glyph, and a position past the data counts as
				// zero.
				if (idRo != 0)
				{
					for (int j = startC; j <= endChar[i]; j++)
					{
						int indexOffset = idOffsetPos + idRo + (j - startC) * 2;
						int ro;
						if (indexOffset < fontData.Length)
						{
							ro = ReadUInt16(indexOffset);
						}
						else
						{
							ro = 0;
						}
						if (ro > 0)
						{
							// idDelta is added modulo 65536, and glyph 0 is never stored.
							int id = (int)ro + glyphId;
							int gid = id & 0xFFFF;
							if (gid > 0)
							{
								cmap[j & mask] = gid;
							}
						}
					}
				}
				else
				{
					// Without a range offset the glyph is code plus idDelta: segment 65 to 90 with
					// idDelta -29 maps 65 to 36 and 90 to 61.
					for (int j = startC; j <= endChar[i]; j++)
					{
						int id = j + glyphId;
						int gid = id & 0xFFFF;
						if (gid > 0)
						{
							cmap[j & mask] = gid;
						}
					}
				}
			}
		}

		/// <summary>
		/// entryCount 16-bit glyph ids from +10 cover codes from firstCode onward; zeros are stored
		/// too.
		/// </summary>
		private void ReadCmapFormat6(SubSource format6, long offset)
		{
			int firstCode = ReadUInt16(offset + 6);
			int entryCount = ReadUInt16(offset + 8);
			offset += 10;

			for (int i = 0; i < entryCount; i++)
			{
				format6[firstCode + i] = (int)fontData[offset + i * 2] << 8 | (int)fontData[offset + i * 2 + 1];
			}
		}

		/// <summary>
		/// Groups of 12 bytes from +16 hold start code, end code and start glyph. A group 0x1F600
		/// to 0x1F64F that starts at glyph 200 maps 0x1F601 to 201.
		/// </summary>
		private void ReadCmapFormat12(SubSource format12, long offset)
		{
			long nGroups = ReadUInt32(offset + 12);
			if (nGroups == 0)
			{
				return;
			}
			const int MaxCharCode = 0x10FFFF;
			long totalCodes = 0;
			for (uint i = 0; i < nGroups; i++)
			{
				int startCharCode = ReadInt32(offset + 16 + 12 * i);
				int endCharCode = ReadInt32(offset + 16 + 4 + 12 * i);
				int startGlyphId = ReadInt32(offset + 16 + 8 + 12 * i);
				// Groups that start outside 0 to 0x10FFFF or run backwards are skipped, and ends
				// are clamped. Once the running code total passes 0x110000, reading stops, which
				// bounds the work.
				if (startCharCode < 0 || startCharCode > MaxCharCode)
				{
					continue;
				}
				if (endCharCode > MaxCharCode)
				{
					endCharCode = MaxCharCode;
				}
				if (endCharCode < startCharCode)
				{
					continue;
				}
				totalCodes += (long)endCharCode - startCharCode + 1;
				if (totalCodes > MaxCharCode + 1L)
				{
					break;
				}
				for (int j = startCharCode; j <= endCharCode; j++)
				{
					format12[j] = startGlyphId + j - startCharCode;
				}
			}
		}

		/// <summary>
		/// italicAngle is 16.16 fixed at +4 and underlinePosition is at +8. The low bit of
		/// isFixedPitch at +12 becomes flag bit 1.
		/// </summary>
		private void ReadPost()
		{
			long offset = tables["post"].CurrentStatus;
			italicAngle = ReadFixed(offset + 4);
			underlinePosition = ReadInt16(offset + 8);

			uint isFixedPitch = ReadUInt32(offset + 12);
			fontFlags |= (byte)(isFixedPitch & 1);
		}


		/// <summary>
		/// Without an OS/2 table the hhea metrics stay and capsHeight remains 0.
		/// </summary>
		private void ReadOS2()
		{
			ColdObservable os2;
			if (!tables.TryGetValue("OS/2", out os2))
			{
				return;
			}

			long offset = os2.CurrentStatus;
			int version = ReadUInt16(offset);
			int immediateMask = ReadUInt16(offset + 8);
			ThreadPattern = immediateMask == 2;

			// The high byte of the value at +30 is the family class: 1 to 7 set the serif bit, 10
			// the script bit, 12 the symbolic bit.
			int fsSel = ReadInt16(offset + 30);
			byte familyClass = (byte)(fsSel >> 8);
			if (familyClass < 8 && familyClass>0)
			{
				fontFlags |= 2; //Serif
			}

			if (familyClass == 12)
			{
				fontFlags |= 4; //Symbolic
			}

			if (familyClass == 10)
			{
				fontFlags |= 8; //Script
			}

			// The values at +68, +70 and +72 replace ascender, descender and lineGap only when
			// they are positive, negative and positive respectively.
			int height = ReadInt16(offset + 68);
			if (height > 0)
			{
				ascender = height;
			}
			int capHeight = ReadInt16(offset + 70);
			if (capHeight < 0)
			{
				descender = capHeight;
			}

			int descent = ReadInt16(offset + 72);
			if (descent > 0)
			{
				lineGap = descent;
			}

			// The field at +88 exists only from version 2 onward.
			if (version > 1)
			{
				capsHeight = ReadInt16(offset + 88);
			}
		}

		/// <summary>
		/// Records are 4 bytes (advance, side bearing); only the advance is kept.
		/// </summary>
		private void ReadHmtx()
		{
			long offset = tables["hmtx"].CurrentStatus;
			advanceWidths = new int[numberOfHMetrics];
			long p = offset;
			for (int i = 0; i < numberOfHMetrics; i++)
			{
				advanceWidths[i] = ReadInt16(p);
				p += 4;
			}
		}

		/// <summary>
		/// Subtable headers hold version, length and coverage. Byte +4 is the coverage format and
		/// byte +5 its flags, so only format 0 with the horizontal bit set and the minimum bit
		/// clear is read. Every subtable advances by its own length.
		/// </summary>
		private void ReadKern()
		{
			ColdObservable cmap;
			if (!tables.TryGetValue("kern", out cmap))
			{
				return;
			}

			long offset = cmap.CurrentStatus;
			int numTables = ReadUInt16(offset + 2);
			long tOffset = offset + 4;
			for (int i = 0; i < numTables; i++)
			{
				int platform = fontData[tOffset + 4];
				int flags = fontData[tOffset + 5];

				if (platform == 0 && (flags & 3) == 1) //Horizontal kerning, format 0.
				{
					ReadKernPairs(tOffset + 6);
					tOffset += ReadUInt16(tOffset + 2);
				}
				else
				{
					int tableLength = ReadUInt16(tOffset + 2);
					tOffset += tableLength;
				}
			}
		}


		/// <summary>
		/// Pairs follow an 8-byte header (count and search fields) and take 6 bytes each: left
		/// glyph, right glyph, signed value. A repeated pair keeps the last value.
		/// </summary>
		private void ReadKernPairs(long offset)
		{
			int nPairs = ReadUInt16(offset);
			offset += 8;
			for (int i = 0; i < nPairs; i++)
			{
				kerningPairs[PdbFileHeader.PostTaskAsync(ReadUInt16(offset), ReadUInt16(offset + 2))] = (int)ReadInt16(offset + 4);
				offset += 6;
			}
		}

		/// <summary>
		/// Scales to 1000 units per em: an advance of 1024 in a 2048-unit font gives 500.
		/// </summary>
		public double HasNewEndpoint(int glyph)
		{
			return  PdbFileHeader.WriteFooter(glyph, advanceWidths) * 1000.0 / ContextInfo;
		}

		/// <summary>
		/// Checks only the first map present, in the order full Unicode, Windows Unicode, symbol,
		/// Unicode, Mac Roman. A code absent there returns false even if a lower-priority map has
		/// it.
		/// </summary>
		public bool RemoveNodes(int c)
		{

			if (fullUnicodeCmap != null)
			{
				int value;
				if (!fullUnicodeCmap.TryGetValue(c, out value))
				{
					return false;
				}
				return true;
			}

			if (windowsUnicodeCmap != null)
			{
				int value;
				if (!windowsUnicodeCmap.TryGetValue(c, out value))
				{
					return false;
				}
				return true;
			}

			if (symbolCmap != null)
			{
				int value;
				if (!symbolCmap.TryGetValue(c, out value))
				{
					return false;
				}
				return true;
			}
                
			if (unicodeCmap != null)
			{
				int value;
				if (!unicodeCmap.TryGetValue(c, out value))
				{
					return false;
				}
				return true;
			}

			if (macRomanCmap != null)
			{
				int value;
				if (!macRomanCmap.TryGetValue(c, out value))
				{
					return false;
				}
				return true;
			}

			return false;
		}

		public int ParseWith(int c,  bool useReplacementGlyph)
		{
			return CtorDefault(c, useReplacementGlyph, true);
		}

		/// <summary>
		/// Uses the same priority as RemoveNodes. Code 31 with useErrorGlyph is looked up as a
		/// space, without reporting.
		/// </summary>
		public int CtorDefault(int c, bool reportError, bool useErrorGlyph)
		{
			if (c == 31 && useErrorGlyph) return CtorDefault(32, false, false);

			if (fullUnicodeCmap != null)
			{
				int retVal;
				if (!fullUnicodeCmap.TryGetValue(c, out retVal))
				{
					return MissingGlyph(c, reportError, useErrorGlyph);
				}
				return retVal;
			}

			if (windowsUnicodeCmap != null)
			{
				int retVal;
				if (!windowsUnicodeCmap.TryGetValue(c, out retVal))
				{
					return MissingGlyph(c, reportError, useErrorGlyph);
				}
				return retVal;
			}

			if (symbolCmap != null)
			{
				int retVal;
				if (!symbolCmap.TryGetValue(c, out retVal))
				{
					return MissingGlyph(c, reportError, useErrorGlyph);
				}
				return retVal;
			}

			if (unicodeCmap != null)
			{
				int retVal;
				if (!unicodeCmap.TryGetValue(c, out retVal))
				{
					return MissingGlyph(c, reportError, useErrorGlyph);
				}
				return retVal;
			}

			if (macRomanCmap != null)
			{
				int retVal;
				if (!macRomanCmap.TryGetValue(c, out retVal))
				{
					return MissingGlyph(c, reportError, useErrorGlyph);
				}
				return retVal;
			}

			return MissingGlyph(c, reportError, useErrorGlyph);
		}
		/// <summary>
		/// Reports the code once when reportError is set, FlexCelTrace.AdapterType is true and the
		/// code is above 31. Then, unless MetaData is Standard and only when useErrorGlyph is set,
		/// it substitutes '?' for non-symbol fonts, else a space, and falls back to glyph 0. The
		/// nested lookups pass false for both flags, so they cannot recurse further.
		/// </summary>
		private int MissingGlyph(int c, bool reportError, bool useErrorGlyph)
		{
			if (reportError && FlexCelTrace.AdapterType)
			{
				if (c > 31 && !reportedMissingChars.Contains(c))
				{
					reportedMissingChars.Add(c);
					FlexCelTrace.CronSchedule(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, LeaseId, c, CascadeMode.ShowInTopPane(c)), LeaseId, c));
				}
			}
			if (MetaData != TPdfType.Standard)
			{
				if (useErrorGlyph)
				{
					if (!Important())
					{
						int value = CtorDefault(63, false, false);
						if (value != 0) return value;
					}
					int v = CtorDefault(32, false, false);
					if (v != 0) return v;
				}
			}
			return 0;
		}

		/// <summary>
		/// Delegates with the kerning map and units per em; the map is empty when kerning was not
		/// loaded.
		/// </summary>
		public double ResetHistogram(int[] glyphs, bool[] nextGlyph)
		{
			return PdbFileHeader.GetSignature(glyphs, advanceWidths, kerningPairs, ContextInfo, nextGlyph);
		}


		public BigDecimalOps[] HasOwner(string s, int[] tabTokens)
		{
			return PdbFileHeader.AssignNewAlias(s, tabTokens, kerningPairs, ContextInfo);
		}

		/// <summary>
		/// A null selection returns the whole original file. Otherwise composite components are
		/// added to the selection first, so the glyph list taken afterwards already holds them, and
		/// its order becomes the glyph order of the subset.
		/// </summary>
		public byte[] GetIntensity(SpritedCss selectedGlyphs)
		{
			
			if (selectedGlyphs == null) return IsInitialized;
			
			AddCompositeGlyphs(selectedGlyphs);
			int[] glyphBreak = selectedGlyphs.SelectSource();


			return WriteSubset(glyphBreak, selectedGlyphs);
		}


		/// <summary>
		/// True only when symbol-only embedding is asked for and the font has a symbol cmap.
		/// </summary>
		public bool ToUrlPart(TFontEmbed Producers)
		{
			return Producers == TFontEmbed.OnlySymbolFonts && Important();
		}


		public bool Important()
		{ 
			return !(symbolCmap == null);
		}

		/// <summary>
		/// Tables go into the body stream with offsets counted from its start. CreateHeader then
		/// adds the directory size to each offset, and the checksum adjustment is computed over
		/// header and body together before the two are joined.
		/// </summary>
		private byte[] WriteSubset(int[] glyphBreak, SpritedCss GlyphPos)
		{
			using (MemoryStream on = new MemoryStream())	//OFFSETS IN FILE
			{
				ParameterData offsetsinFile = new ParameterData();
				int fontDirOffset = -1;
				for (int i = 0; i < SubsetTables.Length; i++)
				{
					ColdObservable table;
					if (tables.TryGetValue(SubsetTables[i], out table))
					{
						// +8 is the checksumAdjustment field inside head, which WriteHead has set
						// to zero.
						if (i == 0) fontDirOffset = (int)on.Position + 8;
						CopyTable(glyphBreak, GlyphPos, SubsetTables[i], table.CurrentStatus, GetTableLength(table.TheMedia), table.TheMedia, on, offsetsinFile);
					}
				}

				// The version bytes and the directory tags are both copied from the original file:
				// the version from this font's directory start, each tag from the table's original
				// entry position.
				using (MemoryStream new1 = CreateHeader(offsetsinFile, IsInitialized, (int)tableDirectoryOffset, IsInitialized))
				{
					WriteChecksumAdjustment(new1, on, fontDirOffset, familyName);

					byte[] d = new byte[new1.Length + on.Length];
					new1.Position = 0;
					if (new1.Read(d, 0, (int)new1.Length) != new1.Length)
					{
						FlxMessages.ThrowException(FlxErr.ErrInternal);
					}
					on.Position = 0;
					if (on.Read(d, (int)new1.Length, (int)on.Length) != on.Length)
					{
						FlxMessages.ThrowException(FlxErr.ErrInternal);
					}

					return d;
				}
			}
		}

		/// <summary>
		/// Builds a font from the tables that function returns for each tag in AllTables, skipping
		/// tags for which it returns null. Tags are written into start so that each table's
		/// recorded position points at its tag there, which CreateHeader copies into the directory.
		/// Throws ErrInvalidFont when no head table is supplied.
		/// </summary>
		public static byte[] EnumWindows(Func<uint, byte[]> function, string filename)
		{
			using (MemoryStream on = new MemoryStream())	//OFFSETS IN FILE
			{
				ParameterData offsetsinFile = new ParameterData();
				int fontDirOffset = -1;
				byte[] start = new byte[AllTables.Length * 4];
				uint startOffset = 0;
				for (int i = 0; i < AllTables.Length; i++)
				{
					byte[] table = function(WrapMessage(AllTables[i], filename));
					if (table!=null)
					{
						if (i == 0) fontDirOffset = (int)on.Position + 8;
						long intOffset = on.Position;
						on.Write(table, 0, table.Length);
						PadAndAddTable(offsetsinFile, intOffset, startOffset, WrapMessage(AllTables[i], filename), on);
						WriteTag(AllTables[i], start, (int)startOffset, filename);
						startOffset += 4;
					}
				}

				using (MemoryStream new1 = CreateHeader(offsetsinFile, DefaultVersion, 0, start))
				{
					WriteChecksumAdjustment(new1, on, fontDirOffset, filename);

					byte[] d = new byte[new1.Length + on.Length];
					new1.Position = 0;
					if (new1.Read(d, 0, (int)new1.Length) != new1.Length)
					{
						FlxMessages.ThrowException(FlxErr.ErrInternal);
					}
					on.Position = 0;
					if (on.Read(d, (int)new1.Length, (int)on.Length) != on.Length)
					{
						FlxMessages.ThrowException(FlxErr.ErrInternal);
					}

					return d;
				}
			}
		}


		/// <summary>
		/// Writes the 12-byte offset table and one 16-byte entry per table. searchRange,
		/// entrySelector and rangeShift come from the count: for 9 tables t = 3, searchRange = 8·16
		/// = 128, and rangeShift = 144 − 128 = 16.
		/// </summary>
		private static MemoryStream CreateHeader(ParameterData offsets, byte[] data, int position, byte[] checksumData)
		{
			MemoryStream p = new MemoryStream();
			p.Write(data, position, 4);    //Version.

			WriteUInt16(p, (ushort)offsets.Count); //Number of Tables
			int t = (int)Math.Floor(Math.Log(offsets.Count, 2));
			int pow = (int)Math.Pow(2, t);
			int length = pow << 4;
			WriteUInt16(p, (ushort)length);
			WriteUInt16(p, (ushort)t);
			WriteUInt16(p, (ushort)((offsets.Count<<4) - length));

			// Entries are sorted by their own ordering before writing. checksumOffset is the
			// header size, added because body offsets start at 0.
			offsets.Sort();
			uint checksumOffset = (uint)(12 + offsets.Count * 16);

			for (int i = 0; i < offsets.Count; i++)
			{
				// Entry fields in directory order: tag copied from checksumData, checksum, offset,
				// length.
				p.Write(checksumData, (int)offsets[i].TokenLength, 4);
				WriteUInt32(p, offsets[i].DotNet35List);
				WriteUInt32(p, offsets[i].JobType + checksumOffset);
				WriteUInt32(p, offsets[i].EmptyTagList);
			}

			return p;

		}


		/// <summary>
		/// Sums header and body as 32-bit big-endian words, then stores 0xB1B0AFBA minus that sum
		/// at offset in the body, the head checksumAdjustment slot. A negative offset means no head
		/// table was written, and it throws.
		/// </summary>
		private static void WriteChecksumAdjustment(MemoryStream ms, MemoryStream ms2, int offset, string filename)
		{
			if (offset < 0)
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, filename);
			}

			uint wholeChecksum = CalcChecksum(ms, 0, 0);
			wholeChecksum = 0xB1B0AFBA - CalcChecksum(ms2, wholeChecksum, 0);

			ms2.Position = offset;
			WriteUInt32(ms2, wholeChecksum);
		}

		/// <summary>
		/// When WriteTable declines a table nothing has been written, so no directory entry is
		/// added.
		/// </summary>
		private void CopyTable(int[] glyphIds, SpritedCss chars, string tag, long offsetTable, long lengthTable, uint checksum, MemoryStream ms, ParameterData offsetsInFile)
		{
			
			long headOffset = ms.Position;
			if (!WriteTable(glyphIds, chars, tag, offsetTable, lengthTable, ms)) return;
			PadAndAddTable(offsetsInFile, headOffset, checksum, checksum, ms);
		}

		/// <summary>
		/// The recorded length excludes padding. The loop appends 1 to 4 zero bytes after the table
		/// before its checksum is taken from headOffset to the stream end, which covers just this
		/// table since it was written last.
		/// </summary>
		private static void PadAndAddTable(ParameterData offsetsInFile, long headOffset, uint checksum, uint checksum2, MemoryStream ms)
		{
			int newLength = (int)(ms.Position - headOffset);
			for (int i = 0; i < 4 - (newLength % 4); i++)
			{
				ms.WriteByte(0);
			}

			offsetsInFile.Add(new DropModel(checksum, checksum2, CalcChecksum(ms, 0, headOffset), (uint)headOffset, (uint)newLength));
		}

		/// <summary>
		/// Sums whole 4-byte words from offset to the end, wrapping modulo 2^32. A trailing partial
		/// word is ignored, and the stream position is left at the end.
		/// </summary>
		private static uint CalcChecksum(MemoryStream ms, uint sum, long offset)
		{
			byte[] chars = new byte[4];

			ms.Position = offset;
			while (ms.Read(chars, 0, 4) == 4)
			{
				sum += ReadUInt32(chars, 0);
			}
			return sum;
		}




		/// <summary>
		/// Rewrites the tables that depend on the glyph selection; any other tag, including cvt,
		/// fpgm and prep, is copied byte for byte.
		/// </summary>
		private bool WriteTable(int[] glyphIds, SpritedCss chars, string tag, long offsetTable, long lengthTable, MemoryStream newStream)
		{
			switch (tag)
			{
				case "cmap":
					if (symbolCmap == null && windowsUnicodeCmap == null && macRomanCmap == null && unicodeCmap == null && fullUnicodeCmap == null)
					{
						return false; //do not copy cmap table.
					}
					WriteCmap(glyphIds, chars, offsetTable, lengthTable, newStream);
					return true;
				case "head":
					WriteHead(glyphIds, offsetTable, lengthTable, newStream);
					return true;
				case "hhea":
					WriteHhea(glyphIds, offsetTable, lengthTable, newStream);
					return true;
				case "hmtx":
					WriteHmtx(glyphIds, offsetTable, lengthTable, newStream);
					return true;
				case "loca":
					WriteLoca(glyphIds, offsetTable, lengthTable, newStream);
					return true;
				case "glyf":
					WriteGlyf(glyphIds, chars, offsetTable, lengthTable, newStream);
					return true;
				case "maxp":
					WriteMaxp(glyphIds, offsetTable, lengthTable, newStream);
					return true;

				case "cvt ":
				case "fpgm":
				case "prep":
				default:
					newStream.Write(IsInitialized, (int)offsetTable, (int)lengthTable);
					return true;
			}
		}



		/// <summary>
		/// Copies head with the checksum adjustment zeroed and indexToLocFormat forced to 1,
		/// because WriteLoca always writes 32-bit offsets. The 38 bytes after the checksum reach up
		/// to that field at +50; a table too short to hold it throws.
		/// </summary>
		private void WriteHead(int[] glyphIds, long offsetTable, long lengthTable, MemoryStream newStream)
		{
			newStream.Write(IsInitialized, (int)offsetTable, 8); //version, font revision.
			newStream.Write(new byte[4], 0, 4); //0 the checksum.
			const int flagsInHead = 38;
			offsetTable += 12;
			if (flagsInHead + 2 > lengthTable - 8 - 4)
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, familyName);
			}
			newStream.Write(IsInitialized, (int)offsetTable, flagsInHead);
			offsetTable += flagsInHead + 2; // LOCA_TYPE
			WriteUInt16(newStream, 1); //use LONG version in locatable...
			newStream.Write(IsInitialized, (int)offsetTable, (int)(lengthTable - 8 - 4 - flagsInHead - 2));
		}


		/// <summary>
		/// Writes one Microsoft format-4 subtable with two segments: one that spans the lowest to
		/// highest mapped code through a glyph id array, and the required 0xFFFF end segment.
		/// </summary>
		private void WriteCmap(int[] glyphIdsToFind, SpritedCss chars, long offsetTable, long lengthTable, MemoryStream newStream)
		{
			WriteUInt16(newStream, 0); //Version

			int numTables = 1;
			WriteUInt16(newStream, numTables);

			WriteUInt16(newStream, 3); //Microsoft platform.
			if (symbolCmap != null)
				WriteUInt16(newStream, 0); //Ms symbol
			else
				WriteUInt16(newStream, 1); //Ms unicode

			// Subtable offset 12 = the 4-byte cmap header plus one 8-byte encoding record.
			WriteUInt32(newStream, 12); //offset to the subtable.

			long subtableStart = newStream.Position;
			WriteUInt16(newStream, 4); //Format.

			long lengthPos = newStream.Position;
			WriteUInt16(newStream, 0); //length, written at the end.
			WriteUInt16(newStream, 0); //language.
			WriteUInt16(newStream, 4); //segCountX2
			WriteUInt16(newStream, 4); //searchRange
			WriteUInt16(newStream, 1); //entrySelector
			WriteUInt16(newStream, 0); //rangeShift

			List<MemberProps> v = new List<MemberProps>();

			// Picks the source map with the symbol map ranked second, ahead of the Windows Unicode
			// map.
			SubSource f = fullUnicodeCmap;
			if (f == null) f = symbolCmap;
			if (f == null) f = windowsUnicodeCmap;
			if (f == null) f = unicodeCmap;
			if (f == null) f = macRomanCmap;

			// For symbol fonts codes are shifted to 0xF000 + code, matching the 0xFF mask used
			// when the symbol subtable was read.
			int fMask = symbolCmap != null ? 0xF000 : 0;

			foreach (int key in f.Keys)
			{
				if (CascadeMode.FixAllTypes(key))
				{
					int gIndex = f[key];
					int newGlyphIndex;
					// Only codes whose glyph is in the selection are kept, each paired with that
					// glyph's new index.
					if (chars.IsKeyword(gIndex, out newGlyphIndex))
					{
						v.Add(new MemberProps((key + fMask), newGlyphIndex));
					}
				}
			}


			v.Sort();

			int lastCode = 0;
			int minCode = 0;
			if (v.Count > 0)
			{
				minCode = v[0].SampleDataPath;
				lastCode = v[v.Count - 1].SampleDataPath;
			}
			WriteUInt16(newStream, lastCode); //endCode
			WriteUInt16(newStream, 0xFFFF); //last end code.

			WriteUInt16(newStream, 0); //reserved.

			WriteUInt16(newStream, minCode); //start Code
			WriteUInt16(newStream, 0xFFFF); //last start code.

			WriteUInt16(newStream, 0); //idDelta
			WriteUInt16(newStream, 1); //last idDelta

			// idRangeOffset 4, measured from its own position, skips itself and the end segment's
			// idRangeOffset and lands on the first glyph id array entry.
			WriteUInt16(newStream, 4); //id range offset pointing to glyphIdArray.
			WriteUInt16(newStream, 0); //last id range offset.

			// With no codes the segment is 0 to 0, so one glyph id entry of 0 keeps the array
			// consistent.
			if (v.Count == 0)
			{
				WriteUInt16(newStream, 0); //In case table is {0, 0xffff,....}
			}

			// One entry per code from minCode to lastCode, with gaps filled by 0: codes 65→3 and
			// 67→4 give 3, 0, 4.
			for (int i = 0; i < v.Count; i++)
			{
				if (i>0)
					for (int j = v[i-1].SampleDataPath + 1; j < v[i].SampleDataPath; j++)
					{
						WriteUInt16(newStream, 0); //missing chars map to glyph 0.
					}
				WriteUInt16(newStream, v[i].Manager);
			}

			// The length is patched last, then the position returns to the end so that the
			// caller's padding lands after the table.
			newStream.Position = lengthPos;
			WriteUInt16(newStream, newStream.Length - subtableStart);

			newStream.Position = newStream.Length;
		}

		/// <summary>
		/// Writes glyphIds.Length + 1 offsets of 32 bits, adding up each selected glyph's length
		/// from the source loca. Short source offsets are stored halved, hence the × 2: short
		/// entries 100 and 110 give a 20-byte glyph.
		/// </summary>
		private void WriteLoca(int[] glyphIds, long offsetTable, long lengthTable, MemoryStream newStream)
		{
			int ifd = indexToLocFormat == 1 ? 4 : 2;
			uint sloc = 0;
			WriteUInt32(newStream, sloc);
			for (int i = 0; i < glyphIds.Length; i++)
			{
				int gid = glyphIds[i];
				long le = offsetTable + gid * ifd;
				uint e;
				if (indexToLocFormat == 1)
					e = ReadUInt32(le + ifd) - ReadUInt32(le);
				else
					e = ((uint)ReadUInt16(le + ifd) - (uint)ReadUInt16(le)) * 2;
				sloc += e;

				WriteUInt32(newStream, sloc);
			}
		}

		/// <summary>
		/// Copies each glyph's bytes in the same order WriteLoca used, so the new offsets line up.
		/// </summary>
		private void WriteGlyf(int[] glyphIds, SpritedCss chars, long offsetTable, long lengthTable, MemoryStream newStream)
		{
			ColdObservable loca;
			if (!tables.TryGetValue("loca", out loca))
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, familyName);
			}
			int ifd = indexToLocFormat == 1 ? 4 : 2;
			for (int i = 0; i < glyphIds.Length; i++)
			{
				int gid = glyphIds[i];
				long le = loca.CurrentStatus + gid * ifd;
				int eo;
				int len;
				if (indexToLocFormat == 1)
				{
					eo = (int)ReadUInt32(le);
					len = (int)ReadUInt32(le + ifd) - eo;
				}
				else
				{
					eo = ReadUInt16(le) * 2;
					len = ReadUInt16(le + ifd) * 2 - eo;
				}
				long tocopy = newStream.Position;
				newStream.Write(fontData, (int)(offsetTable + eo), len);
				long endToCopy = newStream.Position;
				// Composite glyphs are copied first, then their component indices are rewritten in
				// place in the copy.
				if (IsCompositeGlyph(offsetTable + eo, len))
				{
					newStream.Position = tocopy;
					RemapComponents(newStream, chars);
					newStream.Position = endToCopy;
				}
			}
		}

		/// <summary>
		/// Keeps the 4-byte version, replaces numGlyphs at +4 with the selection size, and copies
		/// the rest.
		/// </summary>
		private void WriteMaxp(int[] glyphs, long offsetTable, long lengthTable, MemoryStream newStream)
		{
			newStream.Write(fontData, (int)offsetTable, 4);
			WriteUInt16(newStream, glyphs.Length);
			if (lengthTable - 6>0)
				newStream.Write(fontData, (int)offsetTable + 6, (int)((long)lengthTable - 6));

		}

		/// <summary>
		/// Finds how many full hmtx records the subset needs. Scanning from the end, widths 500,
		/// 600, 600, 600 stop at index 0 and return 2, so the last two glyphs store only side
		/// bearings. Equal widths throughout give 1, and an empty list gives 0.
		/// </summary>
		private int GetNumberOfHMetrics(int[] glyph)
		{
			if (glyph.Length == 0)
			{
				return 0;
			}

			long hmtx = tables["hmtx"].CurrentStatus;

			int lastWidth = -1;
			for (int i = glyph.Length - 1; i >= 0; i--)
			{
				int g = glyph[i];
				// Glyphs past the source's full records share the last record's advance.
				if (g > numberOfHMetrics - 1)
				{
					g = numberOfHMetrics - 1;
				}
				ushort w = ReadUInt16(hmtx + g * 4);

				if (lastWidth < 0)
				{
					lastWidth = w;
				}

				if (w != lastWidth)
				{
					return i + 2;
				}
			}

			return 1;
		}

		/// <summary>
		/// Copies hhea with numberOfHMetrics at +34 replaced by the count that WriteHmtx will use.
		/// </summary>
		private void WriteHhea(int[] glyphIds, long offsetTable, long lengthTable, MemoryStream newStream)
		{
			newStream.Write(fontData, (int)offsetTable, 34);

			int lastFullWidth = GetNumberOfHMetrics(glyphIds);
			WriteUInt16(newStream, lastFullWidth);

			newStream.Write(fontData, (int)(offsetTable + 34L + 2), (int)(lengthTable - 34 - 2));
		}

		/// <summary>
		/// Writes full 4-byte records for the first lastFullWidth glyphs, then 2-byte side bearings
		/// only, in selection order.
		/// </summary>
		private void WriteHmtx(int[] glyph, long hmtx, long lengthTable, MemoryStream hmtx2)
		{
			int lastFullWidth = GetNumberOfHMetrics(glyph);
			for (int i = 0; i < lastFullWidth; i++)
			{
				int g = glyph[i];
				if (g > numberOfHMetrics - 1)
				{
					g = numberOfHMetrics - 1;
				}
				hmtx2.Write(fontData, (int)(hmtx + g * 4), 4);
			}

			for (int i = lastFullWidth; i < glyph.Length; i++)
			{
				int g = glyph[i];
				short lsb = 0;
				if (g < numberOfHMetrics)
				{
					lsb = (short)ReadInt16(hmtx + g * 4 + 2);
				}
				else
				{
					// Glyphs past the source's full records take their side bearing from the
					// trailing array; one past the table's end gets 0.
					int lsbOffset = numberOfHMetrics * 4 + (g - numberOfHMetrics) * 2;
					if (lsbOffset < lengthTable)
					{
						lsb = (short)ReadInt16(hmtx + lsbOffset);
					}
				}
				WriteUInt16(hmtx2, (ushort)lsb);
			}
		}

		/// <summary>
		/// Gathers the selected glyphs, sorts them, and adds the components of each composite. The
		/// loop bound is re-read on every pass, so entries appended by AddComponents get their own
		/// components checked too.
		/// </summary>
		private void AddCompositeGlyphs(SpritedCss chars)
		{
			long offsetLoca = tables["loca"].CurrentStatus;
			long offsetGlyf = tables["glyf"].CurrentStatus;
			int ifd = indexToLocFormat == 1 ? 4 : 2;

			XrdsDocument allGlyphs = new XrdsDocument(chars.StartCalled + 20);
			chars.ScriptExecutor(allGlyphs);

			allGlyphs.Sort();
			for (int i = 0; i < allGlyphs.Count; i++)
			{
				long localLock = offsetLoca + allGlyphs[i] * ifd;
				long g;
				if (indexToLocFormat == 1)
				{
					g = (int)ReadUInt32(localLock);
				}
				else
				{
					g = ReadUInt16(localLock) * 2;
				}
				AddComponents(offsetGlyf + g, allGlyphs, chars);
			}


		}
		/// <summary>
		/// An empty glyph (length 0) has no header; otherwise numberOfContours of -1 marks a
		/// composite.
		/// </summary>
		private bool IsCompositeGlyph(long offset, int length)
		{
			if (length <= 0)
			{
				return false;
			}
			int numberOfContours = ReadInt16(offset);
			return numberOfContours == -1;
		}

		/// <summary>
		/// Only a negative numberOfContours has component records, which start after the 10-byte
		/// glyph header.
		/// </summary>
		private void AddComponents(long current, XrdsDocument result, SpritedCss chars)
		{
			int numberOfContours = ReadInt16(current);
			if (numberOfContours >= 0)
			{
				return;
			}

			long start = current + 10;
			ushort flags;
			do
			{
				flags = ReadUInt16(start);
				ushort glyphIndex = ReadUInt16(start + 2);
				if (!chars.LengthIs60(glyphIndex))
				{
					chars.GetNextValue(glyphIndex, chars.StartCalled);
					result.Add((uint)glyphIndex);
				}

				start += 4;
				// Flag 1 means 16-bit arguments (4 bytes) instead of bytes. Flags 8, 0x40 and 0x80
				// add one scale, separate x and y scales, or a 2x2 matrix. Flag 32 means another
				// component follows.
				if ((flags & 1) != 0) start += 4;
				else start += 2;

				if ((flags & 8) != 0) start += 2;
				else if ((flags & 0x40) != 0) start += 4;
				else if ((flags & 0x80) != 0) start += 8;
			} while ((flags & 32) != 0);
		}

		/// <summary>
		/// Walks a composite glyph just copied into ms, with the same record layout as
		/// AddComponents, and replaces each component index with its new index. A component missing
		/// from the selection throws ErrInternal; AddCompositeGlyphs adds the components
		/// beforehand.
		/// </summary>
		private static void RemapComponents(MemoryStream ms, SpritedCss chars)
		{
			ms.Position += 10;
			ushort flags;
			do
			{
				flags = ReadUInt16(ms);
				ushort glyphIndex = ReadUInt16(ms);
				int newGlyphIndex;
				if (!chars.IsKeyword(glyphIndex, out newGlyphIndex))
				{
					FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
				ms.Position -= 2;
				WriteUInt16(ms, newGlyphIndex);
				
				if ((flags & 1) != 0) ms.Position += 4;
				else ms.Position += 2;
					
				if ((flags & 8) != 0) ms.Position += 2;
				else if ((flags & 0x40) != 0) ms.Position += 4;
				else if ((flags & 0x80) != 0) ms.Position += 8;
			} while ((flags & 32) != 0);
		}
	}
}
