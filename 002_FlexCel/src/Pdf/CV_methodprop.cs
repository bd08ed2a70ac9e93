/*
 * Parses TrueType and OpenType font data, either a single font or one face of a font collection,
 * and builds subset fonts for PDF embedding. The constructor, or the static ReadPIMapping, first
 * reads the table directory into QuartzSchema. Every later reader finds its table through that map
 * and reads big-endian values from the shared TFontDataReader. Metrics, names, PDF descriptor
 * flags and one character-to-glyph map are loaded at construction, while kerning, GDEF, GSUB and
 * GPOS data are loaded on demand through AfterInstall and AddAssemblies. PrepareText and
 * ToUnixTime answer glyph lookups from the loaded map, and TryCacheChunk, MakeCamelCase and
 * GetMappings write a new table directory, the tables and the checksum into a fresh font buffer.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;

namespace FlexCel.Pdf
{
#pragma warning disable 1591
	/// <summary>
	/// Holds the parsed state of one face. The loaders must run in a fixed order: AsPostAsync
	/// builds the directory, then Clear1 and ReadContents, then IsFullTrust. GetFamily needs
	/// Epsilon from Explain, and AnyCpuModule overrides metrics that Explain has set.
	/// </summary>
	internal class CV_methodprop
	{
		/// <summary>
		/// Source font bytes. Every read helper below indexes this reader, and positions are
		/// absolute offsets into the whole buffer, including the whole collection for a collection
		/// file.
		/// </summary>
		private readonly TFontDataReader Indirect;

		/// <summary>
		/// Stays 0 for a single font, so its offset table starts at byte 0. For a collection,
		/// GetValues and SetDisplayName set it to each face's offset before any table is read.
		/// </summary>
		private uint NullCoalescing; //offset of TTC headers.

		/// <summary>
		/// Table directory of the current face, keyed by four-character tag. Required tables are
		/// read through the indexer, while optional ones (OS/2, kern, GDEF, GSUB, GPOS, loca in
		/// CreateKeyInput) go through TryGetValue.
		/// </summary>
		private DockGroup QuartzSchema;


		/// <summary>
		/// PostScript name (name ID 6), returned by SuperClassMap.
		/// </summary>
		private string OneGig;
		/// <summary>
		/// Family name (name ID 1), preferring the Windows US English record. Returned by
		/// Finallyblock and used in error messages.
		/// </summary>
		private string IdLength;
		/// <summary>
		/// Every distinct family name found in any language, in the order first met. It goes into
		/// each FileAsset so that callers can match a face by any of its names.
		/// </summary>
		private string[] ArrayTarget;
		/// <summary>
		/// Subfamily name (name ID 2).
		/// </summary>
		private string NotAnAddress;
		/// <summary>
		/// Unique font identifier (name ID 3).
		/// </summary>
		private string NElectrons;
		private string Initiated;
		/// <summary>
		/// Manufacturer name (name ID 8).
		/// </summary>
		private string CachedLength;
		/// <summary>
		/// License description (name ID 13).
		/// </summary>
		private string NullableOfT;

		/// <summary>
		/// Receives the font bounding box (xMin, yMin, xMax, yMax) from the head table in
		/// ReadContents.
		/// </summary>
		private DisplayModel InputQueue;

		/// <summary>
		/// Units per em from head offset 18. It is the divisor that AsJson and OnCodeChanged use to
		/// scale widths.
		/// </summary>
		private int StartPosition;

		/// <summary>
		/// indexToLocFormat of the source head table. 1 means 32-bit loca entries; any other value
		/// means 16-bit entries that hold half the real byte offset.
		/// </summary>
		private int RelativeUri; //loca

		/// <summary>
		/// Italic angle from post, converted from 16.16 fixed point by DelayNRequests.
		/// </summary>
		private double StopOnEof; //post
		/// <summary>
		/// Underline position from post offset 8.
		/// </summary>
		private int OtherCount;
		/// <summary>
		/// Underline thickness from post offset 10.
		/// </summary>
		private int FallbackBinder;

		/// <summary>
		/// Strikeout position from OS/2 offset 28. Stays 0 when the font has no OS/2 table.
		/// </summary>
		private int MetaInfo; //OS/2

		/// <summary>
		/// Strikeout size from OS/2 offset 26.
		/// </summary>
		private int YyNames; //OS/2

		/// <summary>
		/// Ascender. Set from hhea by Explain, and replaced by the OS/2 typographic ascender in
		/// AnyCpuModule when that value is positive.
		/// </summary>
		private int DomainPassword; //hhea
		/// <summary>
		/// Descender from hhea offset 6.
		/// </summary>
		private int DateRange;
		/// <summary>
		/// Line gap from hhea offset 8. Replaced by a positive OS/2 typographic line gap.
		/// </summary>
		private int CommitsRate;

		/// <summary>
		/// Cap height. It is read only when the OS/2 version is above 1; otherwise it stays 0.
		/// </summary>
		private int CursorZoomIn;
		/// <summary>
		/// PDF font descriptor flag bits. AsPostAsync resets them, then ReadContents, Search1,
		/// OnBeginOpen and AnyCpuModule OR bits in.
		/// </summary>
		private int SelectNone;
		
		/// <summary>
		/// numberOfHMetrics from hhea. It is the length of RxBool and the clamp limit for glyph
		/// indexes into hmtx.
		/// </summary>
		private int Epsilon;
		/// <summary>
		/// Advance widths of the first Epsilon glyphs, in font units. Glyph indexes past the end
		/// share the last width, as the hmtx layout defines.
		/// </summary>
		private int[] RxBool;

		/// <summary>
		/// Kerning pairs from the kern table. Stays null until AfterInstall creates it, and
		/// AfterInstall does so only once.
		/// </summary>
		internal EventStatus UserAction;
		/// <summary>
		/// Map from a platform 0 cmap subtable. MarkErrorLines builds at most one of these five
		/// maps, and lookups try them in the order DtoParent, Compatibles, ExecutingTask,
		/// LoopLocals, TextViewList.
		/// </summary>
		private ActionOption LoopLocals;
		/// <summary>
		/// Map from the platform 1, encoding 0 cmap subtable.
		/// </summary>
		private ActionOption TextViewList;
		/// <summary>
		/// Map from the Windows symbol subtable (3,0). Keys are masked to the low byte, and when
		/// this map is set WhatNext returns true.
		/// </summary>
		private ActionOption ExecutingTask;
		/// <summary>
		/// Map from the Windows Unicode BMP subtable (3,1).
		/// </summary>
		private ActionOption Compatibles;
		/// <summary>
		/// Map from the Windows full Unicode subtable (3,10). It has the highest priority.
		/// </summary>
		private ActionOption DtoParent;
		/// <summary>
		/// True when the OS/2 fsType field equals 2, the restricted-license embedding value in the
		/// OpenType standard.
		/// </summary>
		public bool CurrentChunk;

		/// <summary>
		/// Collection signature tested against the start of the buffer to tell a collection from a
		/// single font.
		/// </summary>
		private static readonly byte[] Endpoints = {0x74, 0x74, 0x63, 0x66};
		/// <summary>
		/// Only tables present in the font are copied. head must stay at index 0, because
		/// MakeCamelCase records where its checkSumAdjustment field lands only when i is 0.
		/// </summary>
		private static readonly string[] AfterTaskAdded = new string[]{"head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf"};  // This is the order of subsetted tables.
		private static readonly byte[] InvalidAclType = new byte[]{0,1,0,0}; //TT Version number 1.0 for version 0 index
		/// <summary>
		/// Output order used by GetMappings when it rebuilds a font from tables supplied one by
		/// one. head is first here too, for the same checksum reason.
		/// </summary>
		private static readonly string[] PlaceInOutput = new string[]{"head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT", "CFF ", "GDEF", "GSUB", "GPOS"};
		/// <summary>
		/// GPOS data, created by WithFullName. It is non-null after AddAssemblies has run, even
		/// when the font has no GPOS table.
		/// </summary>
		private BsonClassMap Framesize;
		/// <summary>
		/// GSUB data, created by ForValue. It is non-null after AddAssemblies has run, even without
		/// a GSUB table.
		/// </summary>
		private FileActions AcceptPoolSize;
		/// <summary>
		/// GDEF data, created by GetStreamQueue before the GSUB and GPOS readers use it.
		/// </summary>
		private NotNullAdapter RoundTrip;

		/// <summary>
		/// With a null name nothing is parsed; ReadPIMapping uses that path and drives parsing
		/// itself. Otherwise SetDisplayName selects and loads a face at once.
		/// </summary>
		public CV_methodprop(TFontDataReader FormKey, string IsHoisted)
		{
			Indirect = FormKey;

			// A non-null name parses the directory, names, head and, for the face that is picked,
			// all metric tables.
			if (IsHoisted != null)
			{
				SetDisplayName(IsHoisted);
			}
		}

		public DisplayModel Center { get { return InputQueue; } }

		public string SuperClassMap { get { return OneGig; } }
		public string Finallyblock { get { return IdLength; } }
		public string Millis { get { return NotAnAddress; } }
		public string YesterdayLower { get { return NElectrons; } }
		/// <summary>
		/// Units per em of the current face.
		/// </summary>
		public int HttpResponse { get { return StartPosition; } }
		/// <summary>
		/// True when the face has CFF outlines. TryCacheChunk then subsets or copies the CFF table
		/// instead of rebuilding a TrueType font.
		/// </summary>
		public bool Descrption { get { return QuartzSchema.ContainsKey("CFF "); } }
		/// <summary>
		/// True when the face has TrueType glyf outlines.
		/// </summary>
		public bool ReplicaSetName { get { return QuartzSchema.ContainsKey("glyf"); } }

		public string CurrentState { get { return Initiated; } }
		public string RawUrl { get { return CachedLength; } }
		public string ShowSelection { get { return NullableOfT; } }

		public double HasPInvokeInfo {get {return StopOnEof; } }
		public int ProcessedItems { get { return OtherCount; } }
		public int BundleState { get { return FallbackBinder; } }

		public int ApiVersion { get { return MetaInfo; } }

		public int AllowDocking { get { return YyNames; } }

		public int TopIntentScore { get { return DateRange; } }
		public int SymDocuments { get { return DomainPassword; } }
		public int IsLarge { get { return CommitsRate; } }

		public int Selectors { get { return CursorZoomIn; } }

		public int IsInMemberBody { get { return SelectNone; } }

		/// <summary>
		/// This variables are semantically Big Endian. Depending on the processor we are running it might be different.
		/// </summary>
		private ushort RepeatForever(long AddAnnotations)
		{
			return checked((ushort)(
				(Indirect[AddAnnotations] << 8) + Indirect[AddAnnotations + 1]));
		}

		/// <summary>
		/// Reads a signed 16-bit big-endian value. The unchecked cast wraps, so bytes 0xFF 0xFF
		/// give -1, which ConvertPath and EditableRoot use to spot composite glyphs.
		/// </summary>
		private short SetFocus(long GroupKeyword)
		{
			return (short)((Indirect[GroupKeyword] << 8) + Indirect[GroupKeyword +1]);
		}

		/// <summary>
		/// Reads an unsigned 32-bit big-endian value from the font, used for offsets, counts and
		/// tags.
		/// </summary>
		private uint TestNewSyntax(long CompensationId)
		{
			return (uint)
				((Indirect[CompensationId] << 24) +
				(Indirect[CompensationId + 1] << 16) +
				(Indirect[CompensationId + 2] << 8) +
				Indirect[CompensationId + 3]);
		}

		/// <summary>
		/// Reads an unsigned 32-bit big-endian value from a byte array. IncludeEvent uses it to sum
		/// checksum words.
		/// </summary>
		private static uint TestMin(byte[] MovementType, long CreatedAt)
		{
			return (uint)((MovementType[CreatedAt] << 24) +
				(MovementType[CreatedAt + 1] << 16) +
				(MovementType[CreatedAt + 2] << 8) +
				MovementType[CreatedAt + 3]);
		}

		/// <summary>
		/// Reads a signed 32-bit big-endian value. A lead byte of 0x80 or more gives a negative
		/// result through int wraparound.
		/// </summary>
		private int ReadNumber(long AddMethod)
		{
			return (Indirect[AddMethod] << 24) +
				(Indirect[AddMethod + 1] << 16) +
				(Indirect[AddMethod + 2] << 8) +
				Indirect[AddMethod + 3];
		}
		
		/// <summary>
		/// Converts a 16.16 fixed-point value. For example, 0xFFF40000 reads as -786432, and
		/// dividing by 65536 gives -12.0 degrees.
		/// </summary>
		private double DelayNRequests(long KeyboardId)
		{
			return ReadNumber(KeyboardId) / 65536.0;
		}
		
		/// <summary>
		/// Reads a name string that the reader decodes as Unicode; the length is in bytes, as
		/// stored in the name record.
		/// </summary>
		private string ReadImageFrom(long ListType, int FormsService)
		{
			return Indirect.GetUnicodeString(ListType, FormsService);
		}

		/// <summary>
		/// Reads a single-byte string in which each byte becomes one char. It is used for platform
		/// 1 name records, which are not UTF-16.
		/// </summary>
		private string GetMaster(long MainWindow, int Images)
		{
			StringBuilder sb = new StringBuilder(Images);
			for (int i = (int)MainWindow; i < MainWindow + Images; i++)
			{
				sb.Append((char)Indirect[i]);
			}
			return sb.ToString();
		}

		#region Write Number
		/// <summary>
		/// Writes the low 32 bits of the value big-endian. Higher bits are dropped.
		/// </summary>
		private static void NoFocusMessage(MemoryStream Int64Value, long FailureReason)
		{
			Int64Value.WriteByte((byte)(FailureReason >> 24));
			Int64Value.WriteByte((byte)(FailureReason >> 16));
			Int64Value.WriteByte((byte)(FailureReason >> 8));
			Int64Value.WriteByte((byte)FailureReason);
		}

		/// <summary>
		/// Writes the low 16 bits of the value big-endian. For example, 0x1FFFF writes 0xFF 0xFF.
		/// </summary>
		private static void ForModel(MemoryStream IsPublicAPI, long TotalTime)
		{
			IsPublicAPI.WriteByte((byte)(TotalTime >> 8));
			IsPublicAPI.WriteByte((byte)(TotalTime));
		}
		#endregion

		#region Write Number At
		/// <summary>
		/// Reads a big-endian 16-bit value back from an output stream. CreateBranch uses it to walk
		/// component records it has just copied.
		/// </summary>
		private static ushort GetAncestors(MemoryStream WithTheSubject)
		{
			checked
			{
				int hi = WithTheSubject.ReadByte();
				int lo = WithTheSubject.ReadByte();
				return (ushort)((hi << 8) + lo);
			}
		}
		#endregion

		/// <summary>
		/// Lists every face in a font or collection without loading full metrics. Each FileAsset
		/// carries the face's family names and the flags set so far.
		/// </summary>
		public static FileAsset[] ReadPIMapping(TFontDataReader StreamRevision)
		{
			CV_methodprop ReadTTCFontEntries = new CV_methodprop(StreamRevision, null);
			return ReadTTCFontEntries.GetValues();
		}
		
		/// <summary>
		/// Collection layout: font count at offset 8, then one 32-bit offset per face starting at
		/// offset 12. Each face goes through the same three loaders as a single font.
		/// </summary>
		private FileAsset[] GetValues()
		{
			if (!Indirect.HasSignature(Endpoints))
			{
				//a simple ttf, not a collection.
				AsPostAsync();
				Clear1();
				ReadContents();
				return new FileAsset[] {new FileAsset(ArrayTarget, IsInMemberBody)};
			}

			// The count is read before it is checked, so a damaged header fails through the bounds
			// test below instead of allocating a huge array.
			uint ttcFontCount = StartUndoGroup(8); //offset to font count.
			uint ttcFontOffset = 12; //position of Ulong array of font offsets.
			// Rejects counts the buffer cannot hold. For example, a 100-byte buffer allows at most
			// (100 - 12) / 4 = 22 face offsets.
			if (ttcFontCount > (Indirect.Length - 12) / 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);
			FileAsset[] tmp = new FileAsset[ttcFontCount];

			for (uint i = 0; i < ttcFontCount; i++)
			{
				// Point the directory readers at this face's offset table. All later reads for the
				// face are relative to it.
				NullCoalescing = StartUndoGroup(ttcFontOffset);

				AsPostAsync();
				Clear1();
				ReadContents();
				tmp[i] = new FileAsset(ArrayTarget, IsInMemberBody);
				// Step to the next 32-bit entry of the face offset array.
				ttcFontOffset += 4;
			}

			return tmp;
		}
		
		/// <summary>
		/// Picks the face to load. A single font is loaded whatever the name. In a collection, the
		/// first face with a family name equal to the argument, ignoring case, is fully loaded.
		/// </summary>
		private void SetDisplayName(string FindCoffeeShop)
		{
			if (!Indirect.HasSignature(Endpoints))
			{
				//a simple ttf, not a collection.
				EndRemoval();
				IsFullTrust();
				return;
			}

			uint ttcFontCount = StartUndoGroup(8); //offset to font count.
			uint ttcFontOffset = 12; //position of Ulong array of font offsets.

			for (uint i = 0; i < ttcFontCount; i++)
			{
				// Each candidate face needs its directory and name table parsed before its family
				// names can be compared.
				NullCoalescing = StartUndoGroup(ttcFontOffset);
				//Read the name first so that we can check if this font is the one we are looking for.
				EndRemoval();

				// ArrayTarget holds every family name of the face, so a match in any language
				// selects it.
				foreach (string s in ArrayTarget)
				{
					if (String.Equals(s, FindCoffeeShop, StringComparison.OrdinalIgnoreCase))
					{
						// Only the matching face reaches the hhea, cmap, post, OS/2 and hmtx
						// readers.
						IsFullTrust();
						return;
					}
				}

				ttcFontOffset += 4;
			}
		}

		/// <summary>
		/// Parses the offset table at NullCoalescing: numTables at +4 and 16-byte records from +12.
		/// Each record stores its directory position and table offset under its tag, and a repeated
		/// tag keeps the later record.
		/// </summary>
		private void AsPostAsync()
		{
			// Flags are cleared here because the later loaders only OR bits in, and a collection
			// reuses this object for each face.
			SelectNone = 0;
			QuartzSchema = new DockGroup();
			// Skips the 12-byte offset table header (version, numTables, searchRange,
			// entrySelector, rangeShift).
			uint OffsetTables = checked((uint)(NullCoalescing + 12));
			for (int i = 0; i < ShowViewModel(NullCoalescing); i++)
			{
				QuartzSchema[QueryOnEmit(OffsetTables)] = new ErrorDialog(OffsetTables, FlushCallback(OffsetTables));
				OffsetTables += 16;
			}
		}

		/// <summary>
		/// Loads the metric tables in a required order: Explain sets Epsilon before GetFamily sizes
		/// RxBool, and AnyCpuModule runs after Explain so its OS/2 values can replace the hhea
		/// ascender and line gap.
		/// </summary>
		private void IsFullTrust()
		{
			Explain();
			Search1();
			OnBeginOpen();
			AnyCpuModule();
			GetFamily();
		}

		/// <summary>
		/// Loads what every face needs for naming and listing: directory, names and head data.
		/// </summary>
		private void EndRemoval()
		{
			AsPostAsync();
			Clear1();
			ReadContents();
		}

		/// <summary>
		/// numTables sits 4 bytes into the offset table.
		/// </summary>
		private ushort ShowViewModel(uint MultipleEntry)
		{
			return RepeatForever(checked(MultipleEntry + 4));
		}

		private uint StartUndoGroup(uint Counter2)
		{
			return TestNewSyntax(Counter2);
		}

		/// <summary>
		/// Table offset field of a directory record.
		/// </summary>
		private uint FlushCallback(uint PixelGrid)
		{
			return TestNewSyntax(checked(PixelGrid + 8)); //8 bytes of the record.
		}

		/// <summary>
		/// Table length field of a directory record. MakeCamelCase and SetShowDiskLoc pass the
		/// record position to read it.
		/// </summary>
		private uint InsertRow(uint BestPhoto)
		{
			return TestNewSyntax(checked(BestPhoto + 12)); //12 bytes of the record.
		}

		/// <summary>
		/// Turns the 32-bit tag at the start of a directory record into a four-character string by
		/// taking one char per byte, high byte first.
		/// </summary>
		private string QueryOnEmit(uint IsCompiling)
		{
			uint name = StartUndoGroup(IsCompiling); //4 bytes of the record. -- FTag
			return
				((char)((name >> 24) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
				((char)((name >> 16) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
				((char)((name >> 8) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
				((char)(name & 0xFF)).ToString(CultureInfo.InvariantCulture);
		}
		
		/// <summary>
		/// Copies a four-character tag into the buffer as bytes at the given position. GetMappings
		/// builds its tag list this way, and a tag of any other length throws ErrInvalidFont.
		/// </summary>
		private static void InsertBatch(string UserStateId, byte[] EscapeChar, int IsAbsoluteUrl, string PageBytes)
		{
			if (UserStateId.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, PageBytes);
			for (int i = 0; i < 4; i++)
			{
				checked
				{
					EscapeChar[IsAbsoluteUrl + i] = (byte)UserStateId[i];
				}
			}
		}
		
		/// <summary>
		/// Packs a four-character tag into a big-endian 32-bit value, first char in the high byte.
		/// For example, "head" gives 'h' &lt;&lt; 24 | 'e' &lt;&lt; 16 | 'a' &lt;&lt; 8 | 'd'.
		/// </summary>
		public static uint PrepareJsonp(string TopMessage, string InlineResults)
		{
			if (TopMessage.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, InlineResults);
			
			uint Result = 0;
			for (byte i = 0; i < TopMessage.Length; i++)
			{
				Result |= ((uint)(byte)TopMessage[i]) << (24-(i * 8));
			}
			return Result;
		}
		

		
		/// <summary>
		/// Reads the name table: record count at +2, string storage offset at +4, then 12-byte
		/// records. Windows Unicode US English strings win. Mac Roman records only fill fields that
		/// are still missing, and family names from both platforms are gathered into ArrayTarget.
		/// </summary>
		private void Clear1()
		{
			long fOffset = QuartzSchema["name"].FakeEngine;
			int nameRecordCount = RepeatForever(fOffset + 2);
			int stringOffset = RepeatForever(fOffset + 4);
			// All name fields are reset first, because in a collection this runs once per face and
			// a face may lack some names.
			OneGig = string.Empty;
			IdLength = string.Empty;
			NotAnAddress = string.Empty;
			NElectrons = string.Empty;
			Initiated = string.Empty;
			CachedLength = string.Empty;
			NullableOfT = string.Empty;
			bool foundFamilyEn = false;
			bool foundMetaInformationEn = false;
			bool foundDescription = false;
			// Keeps family names in first-seen order with no duplicates (the comparison is
			// case-sensitive).
			List<string> familySet = new List<string>();

			// Name records start 6 bytes into the table. Each has platform, encoding, language,
			// name ID, length and offset, 2 bytes each.
			long fPos = checked(fOffset + 6);
			for (int i = 0; i < nameRecordCount; i++)
			{
				int nameID = RepeatForever(checked(fPos + 6));
				if (nameID == 6 ||
					nameID == 1 ||
					nameID == 2 ||
					nameID == 3 ||
					nameID == 0 ||
					nameID == 8 ||
					nameID == 13)
				{
					int platformID = RepeatForever(fPos);
					int encodingID = RepeatForever(checked(fPos + 2));
					int languageID = RepeatForever(checked(fPos + 4));
					int stringLength = RepeatForever(checked(fPos + 8));
					int stringPos = RepeatForever(checked(fPos + 10));

					// Platform 3, encoding 1 is Windows Unicode BMP, and language 1033 is US
					// English, which is the preferred source for every stored name.
					if (platformID == 3 && encodingID == 1)
					{
						switch (nameID)
						{
							case 6:
								if (languageID == 1033)
								{
									OneGig = ReadImageFrom(checked(fOffset + stringOffset + stringPos), stringLength);
									foundDescription = true;
								}
								break;
							// Family names in every language are collected, but only the US
							// English one becomes the primary family name.
							case 1:
								string fNameFC = ReadImageFrom(checked(fOffset + stringOffset + stringPos), stringLength);
								if (!familySet.Contains(fNameFC)) familySet.Add(fNameFC);
								if (languageID == 1033)
								{
									IdLength = fNameFC;
									foundFamilyEn = true;
								}
								break;
							case 2:
								if (languageID == 1033)
								{
									NotAnAddress = ReadImageFrom(checked(fOffset + stringOffset + stringPos), stringLength);
									foundMetaInformationEn = true;
								}
								break;
							case 3:
								if (languageID == 1033)
								{
									NElectrons = ReadImageFrom(checked(fOffset + stringOffset + stringPos), stringLength);
									foundFamilyEn = true;
								}
								break;
							case 0:
								if (languageID == 1033) Initiated = ReadImageFrom(checked(fOffset + stringOffset + stringPos), stringLength);
								break;
							case 8:
								if (languageID == 1033) CachedLength = ReadImageFrom(checked(fOffset + stringOffset + stringPos), stringLength);
								break;
							case 13:
								if (languageID == 1033) NullableOfT = ReadImageFrom(checked(fOffset + stringOffset + stringPos), stringLength);
								break;
						}
					}

					// Because the Windows branch assigns US English values unconditionally while
					// this branch checks the found flags or empty fields, Windows values win
					// whichever record comes first in the table.
					if (platformID == 1 && encodingID == 0)
					{
						//Work around to PDFBox: Some fonts only defines name on platform 1, but PDFBox does not understand them in this platform.
						if (languageID == 0 && !foundDescription && nameID == 6) OneGig = GetMaster(checked(fOffset + stringOffset + stringPos), stringLength);
						else if (!foundFamilyEn && nameID == 1)
						{
							string fNameFC = GetMaster(checked(fOffset + stringOffset + stringPos), stringLength);
							if (!familySet.Contains(fNameFC)) familySet.Add(fNameFC);
							if (languageID == 0) IdLength = fNameFC;
						}

						if (languageID == 0 && !foundMetaInformationEn && nameID == 2) NotAnAddress = GetMaster(checked(fOffset + stringOffset + stringPos), stringLength);
						else if (languageID == 0 && !foundMetaInformationEn && nameID == 3) NElectrons = GetMaster(checked(fOffset + stringOffset + stringPos), stringLength);

						if (nameID == 0 && string.IsNullOrEmpty(CurrentState)) Initiated = GetMaster(checked(fOffset + stringOffset + stringPos), stringLength);
						if (nameID == 8 && string.IsNullOrEmpty(RawUrl)) CachedLength = GetMaster(checked(fOffset + stringOffset + stringPos), stringLength);
						if (nameID == 13 && string.IsNullOrEmpty(ShowSelection)) NullableOfT = GetMaster(checked(fOffset + stringOffset + stringPos), stringLength);
					}
				}
				fPos = checked(fPos + 12);
			}
			// The collected family names become the list handed to FileAsset and searched by
			// SetDisplayName.
			ArrayTarget = familySet.ToArray();
		}

		/// <summary>
		/// Reads the head table: units per em at +18, bounding box at +36 to +42, macStyle at +44
		/// and indexToLocFormat at +50.
		/// </summary>
		private void ReadContents()
		{
			long hOffset=QuartzSchema["head"].FakeEngine;
			// Units per em must be set before AsJson or OnCodeChanged divide by it.
			StartPosition=RepeatForever(checked(hOffset+18));
			
			
			// SetFocus reads these as signed values, since bounding box coordinates can be
			// negative.
			InputQueue.UnprotectThunk=SetFocus(checked(hOffset+36));
			InputQueue.StateDisabled=SetFocus(checked(hOffset+38));
			InputQueue.LastQpcValue=SetFocus(checked(hOffset+40));
			InputQueue.StateData=SetFocus(checked(hOffset+42));

			// macStyle bit 0 is bold and bit 1 is italic. They map to the PDF ForceBold (0x40000)
			// and Italic (64) flags.
			ushort macStyle=RepeatForever(checked(hOffset+44));

			if ((macStyle & 1) != 0) SelectNone |= 0x40000; //Bold;
			if ((macStyle & 2) != 0) SelectNone |= 64; //Italic
			// Needed by Working, CreateKeyInput and ExecuteCommand to read source loca entries in
			// the right width.
			RelativeUri=RepeatForever(checked(hOffset + 50));
		}

		/// <summary>
		/// Reads hhea: ascender, descender and line gap at +4, +6 and +8, and numberOfHMetrics at
		/// +34.
		/// </summary>
		private void Explain()
		{
			long fOffset=QuartzSchema["hhea"].FakeEngine;
			Epsilon=RepeatForever(checked(fOffset + 34));
			
			DomainPassword=SetFocus(checked(fOffset + 4));
			DateRange=SetFocus(checked(fOffset + 6));
			CommitsRate=SetFocus(checked(fOffset + 8));

		}

		/// <summary>
		/// Reads the cmap encoding records (platform, encoding, 32-bit offset; 8 bytes each) and
		/// keeps the last offset seen for each supported pair. MarkErrorLines then builds one map
		/// from the best one. The -1 defaults fail the "&gt; 0" tests, so a missing pair is
		/// skipped.
		/// </summary>
		private void Search1()
		{
			long cmapOffset=QuartzSchema["cmap"].FakeEngine;
		  	int numberOfSubtables=RepeatForever(checked(cmapOffset + 2));
			
			long um=-1; //unicode, macintosh
			long wu=-1; //windows, unicode
			long u0=-1; //unicode, 0 (unicode more than a two bytes font.)
			long w0=-1; //windows symbol
			long w1=-1; //windows, iso-10646-1963 (java name is cp1254)

			long subtableOffset=checked(cmapOffset + 4);
			for (int i=0; i < numberOfSubtables; i++)
			{
				ushort platformID=RepeatForever(subtableOffset);
				int encodingID=RepeatForever(checked(subtableOffset + 2));
				// Offsets are relative to the start of the cmap table; MarkErrorLines adds
				// cmapOffset back.
				if (platformID == 3 && encodingID == 1) wu = TestNewSyntax(checked(subtableOffset + 4));
				if (platformID == 3 && encodingID == 10) w1 = TestNewSyntax(checked(subtableOffset + 4));
				if (platformID == 3 && encodingID == 0) w0 = TestNewSyntax(checked(subtableOffset + 4));
				if (platformID == 0) u0 = TestNewSyntax(checked(subtableOffset + 4));
				if (platformID == 1 && encodingID == 0) um = TestNewSyntax(checked(subtableOffset + 4));

				subtableOffset=checked(subtableOffset + 8);//8: Offset to next Cmap.
			}

			MarkErrorLines(cmapOffset, u0, wu, um, w0, w1);

			// A Windows symbol subtable marks the font Symbolic (4); otherwise it is marked
			// Nonsymbolic (32), following the PDF flag bits.
			if (w0 > 0) SelectNone |= 4; 
			else SelectNone |= 32;

		}


		/// <summary>
		/// Builds the map from the first available subtable in this priority: Windows full Unicode,
		/// Windows Unicode BMP, Windows symbol, platform 0, then platform 1. The last two are built
		/// only when their map field is still null.
		/// </summary>
		private void MarkErrorLines(long Filters, long CrossStreet, long CurrentNode, long SubName, long ViewEngines, long RChevronToken)
		{
			if (RChevronToken > 0)
			{
				ValidatePath(ref DtoParent, checked(Filters + RChevronToken), 0xFFFF);
				return;
			}

			if (CurrentNode > 0)
			{
				ValidatePath(ref Compatibles, checked(Filters + CurrentNode), 0xFFFF);
				return;
			}

			if (ViewEngines > 0)
			{
				// Symbol fonts often map codes in the 0xF000 range; masking with 0xFF stores code
				// 0xF041 under key 0x41.
				ValidatePath(ref ExecutingTask, checked(Filters + ViewEngines), 0xFF);
				return;
			}

			if (LoopLocals == null && CrossStreet > 0)
			{
				ValidatePath(ref LoopLocals, checked(Filters + CrossStreet), 0xFFFF);
				return;
			}

			if (TextViewList == null && SubName > 0)
			{
				ValidatePath(ref TextViewList, checked(Filters + SubName), 0xFFFF);
				return;
			}

		}

		/// <summary>
		/// Dispatches on the subtable format at its first 2 bytes. Formats other than 0, 4, 6 and
		/// 12 leave the referenced map unchanged, so it stays null and later lookups fall through
		/// to the next map.
		/// </summary>
		private void ValidatePath(ref ActionOption IsModifiable, long Confirm, int AdminDistrict2)
		{
			int format=SetFocus(Confirm);
			switch (format)
			{
				case 0: TestBuildInfo(out IsModifiable, Confirm);
					break;
				case 4: CheckBuffer(out IsModifiable, Confirm, AdminDistrict2);
					break;
				case 6: UpdateTrigger(out IsModifiable, Confirm);
					break;
				case 12: MethodTests(out IsModifiable, Confirm);
					break;
			}
		}

		/// <summary>
		/// Format 0 is a 256-byte glyph array right after the 6-byte header. Every code 0 to 255
		/// gets an entry, glyph 0 included.
		/// </summary>
		private void TestBuildInfo(out ActionOption IsSpecialName, long PasswordFormat)
		{
			IsSpecialName=new ActionOption(256);
			for (int i=0; i<256; i++)
				IsSpecialName[i]=Indirect[checked(PasswordFormat + 6 + i)];

		}
		
		/// <summary>
		/// Format 4 holds segCountX2 at +6, then the endCode array at +14, a 2-byte pad, and the
		/// startCode, idDelta and idRangeOffset arrays, each segCountX2 bytes long. The loop steps
		/// g by 2 through all four arrays at once.
		/// </summary>
		private void CheckBuffer(out ActionOption MaxPageSize, long LoggedInUser, int EvalContext)
		{
			MaxPageSize=new ActionOption(0);
			// stPos is segCountX2, the byte length of each parallel array.
			for (int stPos = RepeatForever(checked(LoggedInUser+6)), g = 0; g < stPos; g += 2)
			{
				int endCode = RepeatForever(checked(LoggedInUser + 14 + g));
				int startCode = RepeatForever(checked(LoggedInUser + stPos + 16 + g));
				// Absolute position of this segment's idRangeOffset entry, which is also the base
				// that a non-zero idRangeOffset is added to.
				int offSetPos = (int)LoggedInUser + stPos + stPos + stPos + 16 + g;
				int offSet = RepeatForever(offSetPos);
				int delta = SetFocus(checked(LoggedInUser + stPos + stPos + 16 + g));

				// idRangeOffset 0 means glyph = code + idDelta modulo 65536. For example, codes
				// 0x20 to 0x7E with idDelta -29 map 0x20 to glyph 3.
				if (offSet == 0)
					for (int i = startCode; i <= endCode; i++)
					{
						// The & 0xFFFF gives the modulo-65536 wraparound; a result of 0 (notdef)
						// is not stored.
						int OneGlyph = checked(i + delta) & 0xFFFF;
						if (OneGlyph > 0)
							MaxPageSize[i & EvalContext]=OneGlyph; 
					}
				else
					for (int i = startCode; i <= endCode; i++)
					{
						int OneGlyph;
						// Position in the glyph index array: idRangeOffset plus twice the distance
						// from startCode, counted from the idRangeOffset entry itself.
						int literal = checked(offSet + (i - startCode) * 2 + offSetPos);
						// Reads past the end of the buffer give glyph 0 instead of throwing.
						if (literal >= Indirect.Length) OneGlyph = 0;
						else OneGlyph = RepeatForever(literal); 
						if (OneGlyph > 0)
						{
							OneGlyph = checked(OneGlyph + delta) & 0xFFFF;
							if (OneGlyph > 0)
								MaxPageSize[i & EvalContext] = OneGlyph;
						}
					}
				}

		}

		/// <summary>
		/// Format 6 is a dense array: entryCount glyphs for codes firstCode, firstCode + 1 and so
		/// on.
		/// </summary>
		private void UpdateTrigger(out ActionOption Products, long ColumnType)
		{
			int firstCode=RepeatForever(checked(ColumnType + 6));
			int entryCount=RepeatForever(checked(ColumnType + 8));
			Products=new ActionOption(entryCount);
			for (int i=0; i<entryCount; i++)
			{
				Products[firstCode + i] = RepeatForever(checked(ColumnType + 10 + (i * 2)));
			}
		}

		/// <summary>
		/// Format 12 holds the group count at +12 and 12-byte groups from +16, each with start
		/// code, end code and start glyph. Each code in a group maps to startGlyph + (code -
		/// startCode).
		/// </summary>
		private void MethodTests(out ActionOption RouteResolver, long CaretBlinkTime)
		{
			RouteResolver=new ActionOption(0);
			uint groups=TestNewSyntax(checked(CaretBlinkTime + 12));
			if (groups == 0) return;

			for (uint i=0; i < groups; i++)
			{
				int startCharCode=ReadNumber(checked(CaretBlinkTime + 16 + unchecked((long)(12 * i))));
				// End codes are capped at 0x10FFFF, the highest Unicode code point, which bounds
				// the inner loop.
				int endCharCode=Math.Min(ReadNumber(checked(CaretBlinkTime + 16 + 4 + unchecked((long)(12 * i)))), 0x10FFFF);
				int StartGlyfID=ReadNumber(checked(CaretBlinkTime + 16 + 8 + unchecked((long)(12 * i))));

				// Negative start codes from the signed read are clamped to 0.
				for (int j=Math.Max(startCharCode, 0); j <= endCharCode; j++)
				{
					RouteResolver[j]=checked(StartGlyfID + j - startCharCode);
				}
			}
		}

		/// <summary>
		/// Reads post: italic angle at +4, underline position at +8 and thickness at +10, and
		/// isFixedPitch at +12.
		/// </summary>
		private void OnBeginOpen()
		{
			long PostOffset=QuartzSchema["post"].FakeEngine;
			StopOnEof=DelayNRequests(checked(PostOffset + 4));
			OtherCount=SetFocus(checked(PostOffset + 8));
			FallbackBinder=SetFocus(checked(PostOffset + 10));
			uint fixedPitch=TestNewSyntax(checked(PostOffset + 12));

			// A set low bit of isFixedPitch sets the PDF FixedPitch flag (1).
			SelectNone |= (short)(fixedPitch & 1);
		}

		/// <summary>
		/// Reads optional OS/2 metrics and classification. Without an OS/2 table the hhea metrics
		/// stay and the strikeout, cap height and serif/script flags remain unset.
		/// </summary>
		private void AnyCpuModule()
		{
			ErrorDialog os2tableList;
			if (!QuartzSchema.TryGetValue("OS/2", out os2tableList)) return;

			long os2Offset = os2tableList.FakeEngine;

			ushort version = RepeatForever(os2Offset);
			int fsType = RepeatForever(checked(os2Offset + 8));
			// Only the exact value 2 counts; other fsType bits are not examined.
			CurrentChunk = fsType == 2;
			YyNames = SetFocus(checked(os2Offset + 26));
			MetaInfo = SetFocus(checked(os2Offset + 28));

			// The high byte of sFamilyClass is the class; the subclass in the low byte is ignored.
			byte familyClass = checked((byte)(SetFocus(checked(os2Offset + 30)) >> 8)); //No need to go until OffsetSerif, we know it is in the first byte.

			// Classes 1 to 7 are the serif classes, so they add the PDF Serif flag; class 10 adds
			// Script (8) and class 12 adds Symbolic (4).
			if (familyClass < 8 && familyClass > 0) SelectNone |= 2; //Change defaults only if defined in the font.
			if (familyClass == 12) SelectNone |= 4;
			if (familyClass == 10) SelectNone |= 8;

			// The typographic ascender at +68 replaces the hhea ascender only when it is positive.
			int Letters=SetFocus(checked(os2Offset+68));
			if (Letters > 0) DomainPassword = Letters;
			int StringTable=SetFocus(checked(os2Offset+70));
			if (DateRange > 0) DateRange = StringTable;
			int PluginPath=SetFocus(checked(os2Offset+72));
			// The typographic line gap at +72 replaces the hhea value only when positive.
			if (PluginPath > 0) CommitsRate = PluginPath;

			// Versions 0 and 1 of OS/2 end before the cap height field at +88, so it is read only
			// for later versions.
			if (version > 1) CursorZoomIn = SetFocus(checked(os2Offset+88));
			
		}

		/// <summary>
		/// Fills RxBool with the advance width of each long metric. Entries in hmtx are 4 bytes
		/// (advance, then left side bearing), so the reader steps by 4.
		/// </summary>
		private void GetFamily()
		{
			long hmtxOffset=QuartzSchema["hmtx"].FakeEngine;
			RxBool=new int[Epsilon];
			long HorizInEm=unchecked((long)(hmtxOffset));
			for (int i=0; i < Epsilon; i++)
			{
				RxBool[i]=SetFocus(HorizInEm);
				HorizInEm=checked(HorizInEm + 4);
			}

		}


		/// <summary>
		/// Reads kern table version 0: subtable count at +2, subtables from +4. Only format 0
		/// subtables whose coverage has the horizontal bit set and the minimum bit clear are
		/// loaded; every other subtable is skipped by its length field.
		/// </summary>
		private void TrySetValue1()
		{
			ErrorDialog kerningTable;
			if (!QuartzSchema.TryGetValue("kern", out kerningTable))
				return;

			long subTable = kerningTable.FakeEngine;
			int nTables = RepeatForever(checked(subTable + 2));

			long startSubTable = checked(subTable + 4);
			for (int tableN = 0; tableN < nTables; tableN++)
			{
				// The format sits in the high byte of the coverage word at +4, and the flags sit
				// in its low byte at +5.
				byte format = Indirect[checked(startSubTable + 4)];
				int coverage = Indirect[checked(startSubTable + 5)];
				if (format != 0 || (coverage & 3) != 1)
				{
					//some other type of subtable.
					int length = RepeatForever(checked(startSubTable + 2));
					startSubTable = checked(startSubTable + length);
					continue;
				}
				//1 Condition: Kerning data in a horizontal format with horizontal kerning in the subTable
				WaitForResult(checked(startSubTable + 6));
				// Advances by this subtable's length field to reach the next one.
				startSubTable = checked(startSubTable + RepeatForever(checked(startSubTable + 2)));
			}
		}
		/// <summary>
		/// Loads GDEF, GSUB and GPOS at most once each. GDEF goes first so its data exists when
		/// InitCompleted and EqualKey pass RoundTrip along.
		/// </summary>
		internal void AddAssemblies()
		{
			if (RoundTrip == null) GetStreamQueue();
			if (AcceptPoolSize == null) ForValue();
			if (Framesize == null) WithFullName();

		}

		/// <summary>
		/// Creates the kerning store before reading, so a font without a kern table still counts as
		/// loaded and is not scanned again.
		/// </summary>
		internal void AfterInstall()
		{
			if (UserAction != null) return;
			UserAction = new EventStatus();
			TrySetValue1();
		}

		/// <summary>
		/// Format 0 kerning: nPairs, then 6 bytes of search fields skipped by the +8, then 6-byte
		/// records of left glyph, right glyph and signed value. A repeated pair keeps the later
		/// value.
		/// </summary>
		private void WaitForResult(long NumJobsFired)
		{
			int nPairs = RepeatForever(NumJobsFired);
			long subTableOffset = checked(NumJobsFired + 8);
			for (int pair = 0; pair < nPairs; pair++)
			{
				UserAction[checked(IgeMacMenu.SetPromptTags(RepeatForever(subTableOffset), RepeatForever(checked(subTableOffset + 2))))] = checked(SetFocus(checked(subTableOffset + 4)));
				subTableOffset = checked(subTableOffset + 6);
			}
		}
		/// <summary>
		/// Reads GDEF version 1.0 to 1.3 and, when present, the class definition at the offset
		/// stored at +4. Other versions leave RoundTrip empty but non-null.
		/// </summary>
		private void GetStreamQueue()
		{
			RoundTrip = new NotNullAdapter();
			ErrorDialog gDEFList;
			if (!QuartzSchema.TryGetValue("GDEF", out gDEFList)) return;

            long gDEFOffset = gDEFList.FakeEngine;

			if (RepeatForever(gDEFOffset) != 1) return;
			int minorVersion = RepeatForever(checked(gDEFOffset + 2));

			if (minorVersion != 0 && minorVersion != 1 && minorVersion != 2 && minorVersion != 3) return;

			int offSizeStart = RepeatForever(checked(gDEFOffset + 4));
			// An offset of 0 means no class definition, so ExternalIpEnv is left as it is.
			if (offSizeStart > 0) RoundTrip.ExternalIpEnv = CreateLogger(checked(gDEFOffset + offSizeStart));

		}

		private void ForValue()
		{
			AcceptPoolSize = new FileActions();
			ExceptionTest2("GSUB", this.GetFragment, AcceptPoolSize);
		}

		private void WithFullName()
		{
			Framesize = new BsonClassMap();
			ExceptionTest2("GPOS", this.TestAmbiguous, Framesize);
		}

		/// <summary>
		/// Shared reader for GSUB and GPOS version 1.0 or 1.1: the offsets at +4, +6 and +8 lead to
		/// the script list, the feature list and the lookup list. The table-specific callback
		/// decodes each lookup subtable by type.
		/// </summary>
		private void ExceptionTest2(string EnableSsl, Action<long, int, PowerSetting, ushort> ClassSize, ViewModel3 CountChanged)
		{
			ErrorDialog tList;
			if (!QuartzSchema.TryGetValue(EnableSsl, out tList))
				return;

			long tableOffset = tList.FakeEngine;
			if (RepeatForever(tableOffset) != 1) return;
			int minorVersion = RepeatForever(checked(tableOffset + 2));
			if (minorVersion != 0 && minorVersion != 1) return;

			int lookupListOffset = RepeatForever(checked(tableOffset + 4));
			int featureListOffset = RepeatForever(checked(tableOffset + 6));
			int scriptListOffset = RepeatForever(checked(tableOffset + 8));

			// The list at +4 has 6-byte records (4-byte tag, 2-byte offset), the layout of the
			// OpenType script list.
			this.LocalVariable(checked(tableOffset + lookupListOffset), CountChanged.Disposable);
			// The list at +6 also has 6-byte tagged records, the layout of the feature list.
			this.CreateTestCase(checked(tableOffset + featureListOffset), CountChanged.Friction);
			// The list at +8 holds 2-byte offsets to lookup tables, each decoded through the
			// callback.
			this.StoreKey(checked(tableOffset + scriptListOffset), CountChanged.Scales, ClassSize);
		}

		/// <summary>
		/// Sizes the target from the record count, then decodes each 6-byte record. Records start 2
		/// bytes in, after the count.
		/// </summary>
		private void LocalVariable(long PrimitiveValue, VNodeInfo IsImportant)
		{
			int count = RepeatForever(PrimitiveValue);
			IsImportant.ProcessSetting(count);

			for (int i = 0; i < count; i++)
			{
				this.EmitPrologue(PrimitiveValue, checked(2 + i * 6), IsImportant[i]);
			}
		}

		/// <summary>
		/// Stores the 4-byte tag and follows the 2-byte offset, which is relative to the start of
		/// the list.
		/// </summary>
		private void EmitPrologue(long SkipDbVerify, long AddDupTask, PersonTwo Bodytype)
		{
			Bodytype.Session = TestNewSyntax(checked(SkipDbVerify + AddDupTask));
			ushort offset = RepeatForever(checked(SkipDbVerify + AddDupTask + 4));
			PreProcessName(checked(SkipDbVerify + offset), Bodytype);
		}

		/// <summary>
		/// Reads only the default entry of a script: the first word is its offset, and 0 means
		/// none. In that entry, +2 holds the required index and +4 the count of the 2-byte index
		/// list that follows.
		/// </summary>
		private void PreProcessName(long IsBound, PersonTwo ColumnNumber) 
		{
			int lookupType = RepeatForever(IsBound);
			if (lookupType == 0) return;
 			long subTableOffset=checked(IsBound + lookupType);
			ColumnNumber.SnOmapToSrc = RepeatForever(checked(subTableOffset + 2));
			ushort indexLength = RepeatForever(checked(subTableOffset + 4));
			ushort[] Indexes  = new ushort[indexLength];

			for (int i = 0; i < indexLength; i++) 
			{
				Indexes[i] = RepeatForever(checked(subTableOffset + 6 + (i*2)));	
			}
			ColumnNumber.EndOpWithCatch(Indexes);
		}

		/// <summary>
		/// True once AddAssemblies has run, even if the font has no GSUB table, because ForValue
		/// creates AcceptPoolSize before looking for the table.
		/// </summary>
		internal bool MiLightBlue()
		{
			return AcceptPoolSize != null;
		}

		/// <summary>
		/// Same record walk as LocalVariable, for the feature list.
		/// </summary>
		private void CreateTestCase(long LineId, AXmlParser ExplicitWidth)
		{
			int count = RepeatForever(LineId);
			ExplicitWidth.GetPosts(count);

			for (int i = 0; i < count; i++)
			{
				this.DoMatch(LineId, checked(2 + i * 6), ExplicitWidth[i]);
			}
		}

		/// <summary>
		/// Stores the feature tag and reads the feature table it points to.
		/// </summary>
		private void DoMatch(long CardText, long Comparison, ProdTypeA BaseString)
		{
			BaseString.GrfStateBits = TestNewSyntax(checked(CardText + Comparison));
			ushort offset = RepeatForever(checked(CardText + Comparison + 4));
			WritePrepare(checked(CardText + offset), BaseString);
		}

		/// <summary>
		/// Applies GSUB data when it has been loaded. Otherwise it calls Abandon on the argument.
		/// </summary>
		internal void InitCompleted(RegistryImport MoveLayerDown)
		{
			if (AcceptPoolSize != null)
				AcceptPoolSize.FindUsesLimit(MoveLayerDown, RoundTrip);
			else
				MoveLayerDown.Abandon();
		}

		/// <summary>
		/// Applies GPOS data with the advance widths and GDEF data. Without loaded GPOS data it
		/// calls Abandon on the argument.
		/// </summary>
		internal void EqualKey(RegistryImport ThreadCount)
		{
			if (Framesize != null)
				Framesize.GetFullPath(ThreadCount, RxBool, 0, RoundTrip);
			else
				ThreadCount.Abandon();
		}

		/// <summary>
		/// Reads a feature table: its list count at +2 and the 2-byte lookup indexes from +4.
		/// </summary>
		private void WritePrepare(long LinkMetaData, ProdTypeA CurrentEntries)
		{
			ushort entries = RepeatForever(checked(LinkMetaData + 2));
			ushort[] components = new ushort[entries];
			for (int i = 0; i < entries; i++)
			{
				components[i] = RepeatForever(checked(LinkMetaData + 4 + (i * 2)));
			}
			CurrentEntries.VisitPredicate(components);
		}

		/// <summary>
		/// Reads the lookup list: count, then 2-byte offsets relative to the list start.
		/// </summary>
		private void StoreKey(long BackingField, ArrayForeach RemoteUsername, Action<long, int, PowerSetting, ushort> Strict)
		{
			int recordCount = RepeatForever(BackingField);
			RemoteUsername.GetThreeArgs(recordCount);

			for (int i = 0; i < recordCount; i++)
			{
				int scriptRecordOffset = RepeatForever(checked(BackingField + 2 + (i * 2)));
				this.ShowBubble(checked(BackingField + scriptRecordOffset), RemoteUsername[i], Strict);
			}
		}

		/// <summary>
		/// Reads a lookup table: type at +0, flags at +2, subtable count at +4 and subtable offsets
		/// from +6. Each subtable goes to the callback with the lookup type, which picks the
		/// decoder.
		/// </summary>
		private void ShowBubble(long RollbackCalled, PowerSetting InStream, Action<long, int, PowerSetting, ushort> TheCookie)
		{
			ushort scriptOffset = RepeatForever(RollbackCalled);
			InStream.ActualMailSent = scriptOffset;
			InStream.IsSending = RepeatForever(checked(RollbackCalled + 2));
			int scriptCount = RepeatForever(checked(RollbackCalled + 4));
			InStream.PersistNull(scriptCount);

			for (int i = 0; i < scriptCount; i++)
			{
				ushort feature = RepeatForever(checked(RollbackCalled + 6 + (i * 2)));
				TheCookie(checked(RollbackCalled + feature), i, InStream, scriptOffset);
			}
		}

		/// <summary>
		/// GSUB decoder: dispatches on lookup type (1 single, 2 multiple, 4 ligature, 5 context, 6
		/// chained context, 7 extension, 8 reverse chained). The subtable format is read from the
		/// first word and passed on. Type 3 and unknown types are skipped.
		/// </summary>
		private void GetFragment(long ValueInt, int Expired, PowerSetting ObjectsToParse, ushort SigningHost)
		{
			ushort version = RepeatForever(ValueInt);

			switch (SigningHost)
			{
				case 1:
					this.GetVenueAsync(ValueInt, Expired, ObjectsToParse, version);
					break;
				case 2:
					this.ToResultType(ValueInt, Expired, ObjectsToParse);
					break;
				case 4:
					this.ParseTwoGate(ValueInt, Expired, ObjectsToParse);
					break;
				case 5:
					this.LookupLabel(ValueInt, Expired, ObjectsToParse, version);
					break;
				case 6:
					this.IsDefault(ValueInt, Expired, ObjectsToParse, version);
					break;
				case 7:
					this.WriteDateTime(ValueInt, Expired, ObjectsToParse);
					break;
				case 8:
					this.WithEventType(ValueInt, Expired, ObjectsToParse);
					break;
			}
		}

		/// <summary>
		/// Single substitution. Format 1 stores coverage and one signed glyph delta; format 2
		/// stores coverage and a substitute glyph per covered glyph.
		/// </summary>
		private void GetVenueAsync(long DocComment, int IsExecuting, PowerSetting OnceProperties, ushort SomeField1)
		{
			switch (SomeField1)
			{
				case 1:
					BsonChunk singleParent = new BsonChunk();
					OnceProperties.FindFiles(IsExecuting, singleParent);
					singleParent.Wrapped = this.BuildModQuery(checked(DocComment + RepeatForever(checked(DocComment + 2))));
					singleParent.ColumnCalendar = SetFocus(checked(DocComment + 4));
					break;
				case 2:
					SimpleCommand multipleParents = new SimpleCommand();
					OnceProperties.FindFiles(IsExecuting, multipleParents);
					multipleParents.Wrapped = this.BuildModQuery(checked(DocComment + RepeatForever(checked(DocComment + 2))));
					int numComponents = RepeatForever(checked(DocComment + 4));
					multipleParents.LastCall(numComponents);

					for (int i = 0; i < numComponents; i++)
					{
						multipleParents.TestRename(i, SetFocus(checked(DocComment + 6 + (i * 2))));
					}
					break;
			}
		}
		
		/// <summary>
		/// Type 2 layout: coverage at +2, a count at +4 and offsets from +6. Each offset leads to a
		/// counted list of 16-bit glyph values.
		/// </summary>
		private void ToResultType(long MockDatabase, int VaryByType, PowerSetting ContainerPath)
		{
			OutlookService ligatureSubstitution = new OutlookService();
			ContainerPath.FindFiles(VaryByType, ligatureSubstitution);
			ligatureSubstitution.Wrapped = this.BuildModQuery(checked(MockDatabase + RepeatForever(checked(MockDatabase + 2))));
			int ligSetCount = RepeatForever(checked(MockDatabase + 4));
			ligatureSubstitution.InsertMany(ligSetCount);

			for (int i = 0; i < ligSetCount; i++)
			{
				int ligatureSet = RepeatForever(checked(MockDatabase + 6 + (i * 2)));
				int ligTableCount = RepeatForever(checked(MockDatabase + ligatureSet));
				ushort[] ligatureOffsets = new ushort[ligTableCount];

				for (int n = 0; n < ligTableCount; n++)
				{
					ligatureOffsets[n] = RepeatForever(checked(MockDatabase + ligatureSet + 2 + (n * 2)));
				}

				ligatureSubstitution.DoBothEdges(i, ligatureOffsets);
			}
		}

		/// <summary>
		/// Type 4 layout: coverage, ligature set count and set offsets. Each set lists ligature
		/// offsets relative to the set, and each ligature holds the result glyph, a component count
		/// and the remaining components.
		/// </summary>
		private void ParseTwoGate(long WriteLineImpl, int HasFiles, PowerSetting TestAnswers)
		{
			BackingField markToLigature = new BackingField();
			TestAnswers.FindFiles(HasFiles, markToLigature);
			markToLigature.Wrapped = this.BuildModQuery(checked(WriteLineImpl + RepeatForever(checked(WriteLineImpl + 2))));
			int markClassCount = RepeatForever(checked(WriteLineImpl + 4));
			markToLigature.ReadUnicode(markClassCount);

			for (int i = 0; i < markClassCount; i++)
			{
				int markLigArrayTable = RepeatForever(checked(WriteLineImpl + 6 + (i * 2)));
				int markLigRecCount = RepeatForever(checked(WriteLineImpl + markLigArrayTable));
				markToLigature.ToProper(i, markLigRecCount);

				for (int j = 0; j < markLigRecCount; j++)
				{
					int markLigRec = checked(RepeatForever(WriteLineImpl + markLigArrayTable + 2 + (j * 2)) + markLigArrayTable);
					ushort posClass = RepeatForever(checked(WriteLineImpl + markLigRec));
					int posTableCount = RepeatForever(checked(WriteLineImpl + markLigRec + 2));
					// The component count includes the first glyph, which the coverage already
					// matches, so one fewer glyph follows. For example, a count of 3 reads 2
					// values.
					ushort[] posOffsets = new ushort[checked(posTableCount - 1)];
					for (int k = 0; k < checked(posTableCount - 1); k++)
					{
						posOffsets[k] = RepeatForever(checked(WriteLineImpl + markLigRec + 4 + (k * 2)));
					}

					markToLigature.ClearAllState(i, j, posOffsets, posClass);
				}
			}
		}
		/// <summary>
		/// Context lookup: formats 1 and 2 share DoMaxima, with the flag set for class-based format
		/// 2. Format 3 uses coverage tables.
		/// </summary>
		private void LookupLabel(long IsNewSlot, int UriToNameData, PowerSetting OneTimeMode, ushort TokenResponse)
		{
			switch (TokenResponse)
			{
				case 1:
					this.DoMaxima(IsNewSlot, UriToNameData, OneTimeMode, false);
					break;
				case 2:
					this.DoMaxima(IsNewSlot, UriToNameData, OneTimeMode, true);
					break;
				case 3:
					this.CacheLongTime(IsNewSlot, UriToNameData, OneTimeMode);
					break;
			}
		}

		/// <summary>
		/// Context formats 1 and 2. Format 2 adds a class definition offset at +4, which shifts the
		/// set count and offsets by 2 bytes. Each rule has an input count, the remaining input
		/// values and 4-byte lookup records.
		/// </summary>
		private void DoMaxima(long ExceptionType, int IsOpen, PowerSetting AssetsDir, bool TheString1)
		{

			int posExtra = 0;

			OAuthUtilities singlePos = new OAuthUtilities(TheString1);
			AssetsDir.FindFiles(IsOpen, singlePos);
			singlePos.Wrapped = this.BuildModQuery(checked(ExceptionType + RepeatForever(checked(ExceptionType + 2))));

			// The class definition is stored before the counts, which start 2 bytes later than in
			// format 1.
			if (TheString1)
			{
				singlePos.ValuesFor(this.CreateLogger(checked(ExceptionType + RepeatForever(checked(ExceptionType + 4)))));
				posExtra = 2;
			}

			int valueCount = RepeatForever(checked(((ExceptionType + posExtra) + 4)));
			singlePos.StartedOn(valueCount);

			for (int i = 0; i < valueCount; i++)
			{
				int value = RepeatForever(checked(((ExceptionType + posExtra) + 6) + (i * 2)));
				if (value != 0)
				{
					int count = RepeatForever(checked(ExceptionType + value));
					singlePos.ReadFromString(i, count);

					for (int j = 0; j < count; j++)
					{
						int valueRec = checked(RepeatForever(checked(ExceptionType + value + 2 + (j * 2))) + value);
						ushort format = RepeatForever(checked(ExceptionType + valueRec));
						int anchorCount = RepeatForever(checked(ExceptionType + valueRec + 2));
						// The stored count includes the first input position, which the coverage
						// or class set covers, so count - 1 values follow.
						ushort[] offsets = new ushort[checked(format - 1)];
						for (int k = 0; k < checked(format - 1); k++)
						{
							offsets[k] = RepeatForever(checked(ExceptionType + valueRec + 4 + (k * 2)));
						}

						// Lookup records start right after the input values; each is 4 bytes
						// (sequence index, lookup index).
						long anchorCountLng = checked(ExceptionType + valueRec + 4 + ((format - 1) * 2));
						FixedBufferPtr[] anchors = new FixedBufferPtr[anchorCount];
						for (int k = 0; k < anchorCount; k++)
						{
							anchors[k].DefaultValues = RepeatForever(checked(anchorCountLng + (k * 4)));
							anchors[k].SEMICOLON = RepeatForever(checked(anchorCountLng + (k * 4) + 2));
						}
						singlePos.GenericMethod(i, j, null, offsets, null, anchors);
					}
				}
			}
		}

		/// <summary>
		/// Context format 3: a glyph count at +2, a record count at +4, one coverage offset per
		/// input position from +6, then the 4-byte records.
		/// </summary>
		private void CacheLongTime(long SignUpCommand, int LuisResult, PowerSetting SessionHandle)
		{
			SetupFixture kerningSubTable = new SetupFixture();
			SessionHandle.FindFiles(LuisResult, kerningSubTable);
			int posMetricsCount = RepeatForever(checked(SignUpCommand + 2));
			kerningSubTable.SelectElement(posMetricsCount);

			for (int w = 0; w < posMetricsCount; w++)
			{
				long offset = RepeatForever(checked(SignUpCommand + 6 + (w * 2)));
				kerningSubTable.SetVisualLines(w, this.BuildModQuery(checked(SignUpCommand + offset)));
			}
			long valueFormatOffset = checked(SignUpCommand + 6 + (posMetricsCount * 2));
			int valueCount = RepeatForever(checked(SignUpCommand + 4));
			kerningSubTable.CreateLayer(valueCount);
			ParseOnUnix(kerningSubTable.EmptyLine, valueFormatOffset, valueCount);
		}
		/// <summary>
		/// Chained context lookup: formats 1 and 2 go to DrawGrid, and format 3 to GetFormToken.
		/// </summary>
		private void IsDefault(long Posted, int LoadedJobs, PowerSetting LogsDirectory, ushort DefaultToken)
		{
			switch (DefaultToken)
			{
				case 1:
					this.DrawGrid(Posted, LoadedJobs, LogsDirectory, false);
					break;
				case 2:
					this.DrawGrid(Posted, LoadedJobs, LogsDirectory, true);
					break;
				case 3:
					this.GetFormToken(Posted, LoadedJobs, LogsDirectory);
					break;
			}
		}

		/// <summary>
		/// Chained formats 1 and 2. Each rule holds backtrack, input and lookahead sequences
		/// followed by lookup records, walked one after another because each sequence's length
		/// decides where the next starts.
		/// </summary>
		private void DrawGrid(long MemoSaveFail, int RequestOptions, PowerSetting VersionMinor, bool ShowBaseTypes)
		{

			int posExtra = 0;

			OAuthUtilities posTableTwo = new OAuthUtilities(ShowBaseTypes);
			VersionMinor.FindFiles(RequestOptions, posTableTwo);
			posTableTwo.Wrapped = this.BuildModQuery(checked(MemoSaveFail + RepeatForever(checked(MemoSaveFail + 2))));

			if (ShowBaseTypes)
			{
				posTableTwo.GetIndexName(this.CreateLogger(checked(MemoSaveFail + RepeatForever(checked(MemoSaveFail + 4)))));
				posTableTwo.ValuesFor(this.CreateLogger(checked(MemoSaveFail + RepeatForever(checked(MemoSaveFail + 6)))));
				posTableTwo.ValidateTypes(this.CreateLogger(checked(MemoSaveFail + RepeatForever(checked(MemoSaveFail + 8)))));
				// Format 2 stores three class definition offsets (backtrack, input, lookahead) at
				// +4, +6 and +8, so the set count moves 6 bytes later.
				posExtra = 6;
			}

			int valueCount = RepeatForever(checked(((MemoSaveFail + posExtra) + 4)));
			posTableTwo.StartedOn(valueCount);

			for (int i = 0; i < valueCount; i++)
			{
				int value = RepeatForever(checked(((MemoSaveFail + posExtra) + 6) + (i * 2)));
				if (value != 0)
				{
					int count = RepeatForever(checked(MemoSaveFail + value));
					posTableTwo.ReadFromString(i, count);

					for (int j = 0; j < count; j++)
					{
						int valueRec = checked(RepeatForever(checked(MemoSaveFail + value + 2 + (j * 2))) + value);
						long mark1Offset = checked(MemoSaveFail + valueRec);
						ushort markClass = RepeatForever(checked(mark1Offset));
						ushort[] offsets = new ushort[markClass];
						for (int k = 0; k < markClass; k++)
						{
							offsets[k] = RepeatForever(checked(mark1Offset + 2 + (k * 2)));
						}

						long anchorCountLng = checked(mark1Offset + 2 + (markClass * 2));
						ushort mark2Count = RepeatForever(checked(anchorCountLng));
						// The input count includes the first glyph, so only count - 1 input values
						// follow.
						ushort[] markOffsets = new ushort[checked(mark2Count - 1)];
						for (int k = 0; k < checked(mark2Count - 1); k++)
						{
							markOffsets[k] = RepeatForever(checked(anchorCountLng + 2 + (k * 2)));
						}

						long lookaheadOffset = checked(anchorCountLng + 2 + ((mark2Count - 1) * 2));
						ushort lookaheadCount = RepeatForever(lookaheadOffset);
						ushort[] lookaheadOffsets = new ushort[lookaheadCount];
						for (int k = 0; k < lookaheadCount; k++)
						{
							lookaheadOffsets[k] = RepeatForever(checked(lookaheadOffset + 2 + (k * 2)));
						}

						long markAnchorCount = checked(lookaheadOffset + 2 + (lookaheadCount * 2));
						ushort markAnchors = RepeatForever(checked(markAnchorCount));
						FixedBufferPtr[] markAnchor = new FixedBufferPtr[markAnchors];
						for (int k = 0; k < markAnchors; k++)
						{
							markAnchor[k].DefaultValues = RepeatForever(checked(markAnchorCount + 2 + (k * 4)));
							markAnchor[k].SEMICOLON = RepeatForever(checked(markAnchorCount + 2 + (k * 4) + 2));
						}
						posTableTwo.GenericMethod(i, j, offsets, markOffsets, lookaheadOffsets, markAnchor);
					}
				}
			}
		}

		/// <summary>
		/// Chained format 3: counted coverage offset lists for backtrack, input and lookahead, one
		/// after another, then the counted 4-byte lookup records.
		/// </summary>
		private void GetFormToken(long TestClient, int Whatever, PowerSetting EndLocation)
		{
			SetupFixture kerningSubTable = new SetupFixture();
			EndLocation.FindFiles(Whatever, kerningSubTable);
			int posMetricsCount = RepeatForever(checked(TestClient + 2));
			kerningSubTable.WriteOpCode(posMetricsCount);

			for (int i = 0; i < posMetricsCount; i++)
			{
				long offset = RepeatForever(checked(TestClient + 4 + (i * 2)));
				kerningSubTable.ReadVariables(i, this.BuildModQuery(checked(TestClient + offset)));
			}

			long posMetricsOffset = checked(TestClient + 4 + (posMetricsCount * 2));
			int posSetCount = RepeatForever(posMetricsOffset);
			kerningSubTable.SelectElement(posSetCount);

			for (int j = 0; j < posSetCount; j++)
			{
				long offset = RepeatForever(checked(posMetricsOffset + 2 + (j * 2)));
				kerningSubTable.SetVisualLines(j, this.BuildModQuery(checked(TestClient + offset)));
			}

			long posSetOffset = checked(posMetricsOffset + 2 + (posSetCount * 2));
			int markRecCount = RepeatForever(posSetOffset);
			kerningSubTable.FromObjectRaw(markRecCount);

			for (int j = 0; j < markRecCount; j++)
			{
				long offset = RepeatForever(checked(posSetOffset + 2 + (j * 2)));
				kerningSubTable.TestSafe(j, this.BuildModQuery(checked(TestClient + offset)));
			}

			long markSetOffset = checked(posSetOffset + 2 + (markRecCount * 2));
			int valueCount = RepeatForever(markSetOffset);
			kerningSubTable.CreateLayer(valueCount);
			ParseOnUnix(kerningSubTable.EmptyLine, checked(markSetOffset + 2), valueCount);
		}

		/// <summary>
		/// Extension lookup: the real lookup type sits at +2 and a 32-bit offset to the wrapped
		/// subtable at +4. An extension that wraps another extension is ignored, which stops
		/// endless recursion.
		/// </summary>
		private void WriteDateTime(long UnsafeToken, int FrameIndex, PowerSetting AppSecret)
		{
			ushort format = RepeatForever(checked(UnsafeToken + 2));
			// The real type also overwrites the lookup type stored on the lookup, so users of the
			// data see the wrapped type.
			if (format == 7) return;

			AppSecret.ActualMailSent = format;
			long lookupType = TestNewSyntax(checked(UnsafeToken + 4));
			GetFragment(checked(UnsafeToken + lookupType), FrameIndex, AppSecret, format);
		}

		/// <summary>
		/// Reverse chained single substitution: coverage, counted backtrack and lookahead coverage
		/// lists, then a counted list of substitute glyphs.
		/// </summary>
		private void WithEventType(long UserValidator, int ActionName, PowerSetting ExcludedDates)
		{
			StatMetadata lookupMapping = new StatMetadata();
			ExcludedDates.FindFiles(ActionName, lookupMapping);
			lookupMapping.Wrapped = this.BuildModQuery(checked(UserValidator + RepeatForever(checked(UserValidator + 2))));
			int markClassCount = RepeatForever(checked(UserValidator + 4));
			lookupMapping.TryGetValue(markClassCount);

			for (int i = 0; i < markClassCount; i++)
			{
				long baseSubTable = RepeatForever(checked(UserValidator + 6 + (i * 2)));
				lookupMapping.IsSome(i, this.BuildModQuery(checked(UserValidator + baseSubTable)));
			}

			long markOffset = checked(UserValidator + 6 + (markClassCount * 2));
			int baseCount = RepeatForever(markOffset);
			lookupMapping.GetPacks(baseCount);

			for (int i = 0; i < baseCount; i++)
			{
				long value = RepeatForever(checked(markOffset + 2 + (i * 2)));
				lookupMapping.CountChunks(i, this.BuildModQuery(checked(UserValidator + value)));
			}

			long baseOffset = checked(markOffset + 2 + (baseCount * 2));
			int featureCount = RepeatForever(baseOffset);
			lookupMapping.TestProperty(featureCount);

			for (int i = 0; i < featureCount; i++)
			{
				lookupMapping.BeforeInstall(i, RepeatForever(checked(baseOffset + 2 + (i * 2))));
			}
		}


		/// <summary>
		/// Reads count 4-byte lookup records (sequence index, lookup index) and hands each one to
		/// the callback.
		/// </summary>
		private void ParseOnUnix(Action<int, FixedBufferPtr> SequentialId, long TagSets, int Unread)
		{
			for (int i = 0; i < Unread; i++)
			{
				var value = new FixedBufferPtr();
				value.DefaultValues = RepeatForever(checked(TagSets + i * 4));
				value.SEMICOLON = RepeatForever(checked(TagSets + i * 4 + 2));
				SequentialId(i, value);
			}
		}


		/// <summary>
		/// GPOS decoder: dispatches on lookup type (1 single, 2 pair, 3 cursive, 4 mark-to-base, 5
		/// mark-to-ligature, 6 mark-to-mark, 7 context, 8 chained context, 9 extension). Types 7
		/// and 8 reuse the GSUB context readers because the subtable layout is the same.
		/// </summary>
		private void TestAmbiguous(long CodeValue2, int FilePattern, PowerSetting LoadedTriggers, ushort IsBuiltIn)
		{
			ushort posFormat = RepeatForever(CodeValue2);

			switch (IsBuiltIn)
			{
				case 1:
					this.PingFlood(CodeValue2, FilePattern, LoadedTriggers, posFormat);
					break;
				case 2:
					this.FillList(CodeValue2, FilePattern, LoadedTriggers, posFormat);
					break;
				case 3:
					this.AddKeyToIndex(CodeValue2, FilePattern, LoadedTriggers);
					break;
				case 4:
					this.AppendAction(CodeValue2, FilePattern, LoadedTriggers, false);
					break;
				case 5:
					this.WriteData(CodeValue2, FilePattern, LoadedTriggers);
					break;
				case 6:
					this.AppendAction(CodeValue2, FilePattern, LoadedTriggers, true);
					break;
				case 7:
					this.LookupLabel(CodeValue2, FilePattern, LoadedTriggers, posFormat);
					break;
				case 8:
					this.IsDefault(CodeValue2, FilePattern, LoadedTriggers, posFormat);
					break;
				case 9:
					this.DeleteAllAsync(CodeValue2, FilePattern, LoadedTriggers);
					break;
			}
		}

		/// <summary>
		/// Reads a value format word and the value record right after it.
		/// </summary>
		private SearchAddress SerializeSize(long TabCount)
		{
			SearchAddress value = new SearchAddress();
			value.CredentialBlob = (Reflection)RepeatForever(TabCount);
			this.SetAcl(checked(TabCount + 2), ref value);

			return value;
		}

		/// <summary>
		/// Reads only the fields whose presence flags are set, 2 bytes each in fixed order, so a
		/// format with two fields present reads 4 bytes. Other fields, such as device offsets, are
		/// not read here.
		/// </summary>
		private void SetAcl(long DesiredXPos, ref SearchAddress MyselfConst)
		{
			int posExtra = 0;
			if (MyselfConst.FormatProvider)
			{
				MyselfConst.CodeGen = SetFocus(checked(DesiredXPos + posExtra));
				posExtra = checked(posExtra + 2);
			}
			if (MyselfConst.TryEnd)
			{
				MyselfConst.HboxBottom = SetFocus(checked(DesiredXPos + posExtra));
				posExtra = checked(posExtra + 2);
			}
			if (MyselfConst.LeaseStatus)
			{
				MyselfConst.LessOrEqual = SetFocus(checked(DesiredXPos + posExtra));
				posExtra = checked(posExtra + 2);
			}
			if (MyselfConst.FooDependency)
			{
				MyselfConst.IsoDateFormat = SetFocus(checked(DesiredXPos + posExtra));
				posExtra = checked(posExtra + 2);
			}
		}

		/// <summary>
		/// Reads an anchor table at its offset from the base position: format, then signed x and y.
		/// An offset of 0 means no anchor and returns the shared SETTING value.
		/// </summary>
		private VpathSym32 TraverseChunk(long Schedule, ushort DateTime3)
		{
			if (DateTime3 == 0) return VpathSym32.SETTING;

			VpathSym32 tDeviceTable = new VpathSym32();
			tDeviceTable.WcfAccessToken = (CaptureGui)RepeatForever(checked(Schedule + DateTime3));
			tDeviceTable.CneHasValue = (short)SetFocus(checked(Schedule + DateTime3 + 2));
			tDeviceTable.MaxBlockSize = (short)SetFocus(checked(Schedule + DateTime3 + 4));
			if (tDeviceTable.WcfAccessToken == CaptureGui.Loaded) tDeviceTable.ProbingOnly = RepeatForever(checked(Schedule + DateTime3 + 8));
			return tDeviceTable;
		}

		/// <summary>
		/// Reads a mark array: count, then 4-byte records of mark class and anchor offset. The
		/// anchor offsets are relative to the array start.
		/// </summary>
		private JConstructor[] CompoundTest(long WarningsCount)
		{
			ushort numSets = RepeatForever(WarningsCount);
			long markRecordOffset = checked(WarningsCount + 2);
			JConstructor[] markTouchPoints = new JConstructor[numSets];

			for (int i = 0; i < numSets; i++)
			{	
				markTouchPoints[i].Anchor = RepeatForever(markRecordOffset);   //mark class
				markTouchPoints[i].LinePos = this.TraverseChunk(WarningsCount, RepeatForever(checked(markRecordOffset + 2))); //base anchor
				markRecordOffset = checked(markRecordOffset + 4);
			}
			return markTouchPoints;
		}

		/// <summary>
		/// Single adjustment: format 1 has one value record for every covered glyph, and format 2
		/// has one per glyph.
		/// </summary>
		private void PingFlood(long Tagger, int HasBeenStopped, PowerSetting IsDateTime, ushort ToStringHelper)
		{
			switch (ToStringHelper)
			{
				case 1:
					this.CommitChanges(Tagger, HasBeenStopped, IsDateTime);
					break;
				case 2:
					this.OnToggle(Tagger, HasBeenStopped, IsDateTime);
					break;
			}
		}

		private void CommitChanges(long Details, int FloatRect, PowerSetting ReadWriteProp)
		{
			ScenarioBase value = new ScenarioBase();
			ReadWriteProp.FindFiles(FloatRect, value);
			value.Wrapped = this.BuildModQuery(checked(Details + RepeatForever(checked(Details + 2))));
			value.NoMangle = this.SerializeSize(checked(Details + 4));
		}

		/// <summary>
		/// Format 2 layout: coverage, value format at +4, count at +6, then equally sized records
		/// from +8.
		/// </summary>
		private void OnToggle(long ProvenancePath, int MoveTimeSpan, PowerSetting IsInstance)
		{
			OperatorType extensionPos = new OperatorType();
			IsInstance.FindFiles(MoveTimeSpan, extensionPos);
			extensionPos.Wrapped = this.BuildModQuery(checked(ProvenancePath + RepeatForever(checked(ProvenancePath + 2))));
			Reflection format = (Reflection)RepeatForever(checked(ProvenancePath + 4));
			int sizeOfAnchors = SearchAddress.DrawText(format);
			int extensionCount = RepeatForever(checked(ProvenancePath + 6));
			extensionPos.ReceiveQueue = new SearchAddress[extensionCount];
			long anchorOffset = checked(ProvenancePath + 8);

			for (int i = 0; i < extensionCount; i++)
			{
				extensionPos.ReceiveQueue[i].CredentialBlob = format;
				this.SetAcl(anchorOffset, ref extensionPos.ReceiveQueue[i]);
				// Every record has the same size, which DrawText computes from the shared value
				// format.
				anchorOffset = checked(anchorOffset + sizeOfAnchors);
			}
		}

		/// <summary>
		/// Pair adjustment: format 1 lists glyph pairs, and format 2 uses class pairs.
		/// </summary>
		private void FillList(long AllTypes, int ScopeCompleted, PowerSetting IsDoubleColon, ushort UserHeaders)
		{
			switch (UserHeaders)
			{
				case 1:
					this.BasicQuerying(AllTypes, ScopeCompleted, IsDoubleColon);
					break;
				case 2:
					this.ScrollToEnd(AllTypes, ScopeCompleted, IsDoubleColon);
					break;
			}
		}

		/// <summary>
		/// Format 1 layout: coverage, two value formats, a pair set count and set offsets. Each set
		/// lists records of second glyph, first value record and second value record.
		/// </summary>
		private void BasicQuerying(long BrushWidth, int DefaultLocator, PowerSetting IsCount)
		{
			MvxRestClient posTable1 = new MvxRestClient();
			IsCount.FindFiles(DefaultLocator, posTable1);
			posTable1.Wrapped = this.BuildModQuery(checked(BrushWidth + RepeatForever(checked(BrushWidth + 2))));
			Reflection format = (Reflection)RepeatForever(checked(BrushWidth + 4));
			Reflection printFormat = (Reflection)RepeatForever(checked(BrushWidth + 6));
			int count = RepeatForever(checked(BrushWidth + 8));
			posTable1.MapWithRemap4(count);

			for (int i = 0; i < count; i++)
			{
				int offset = RepeatForever(checked(BrushWidth + 10 + (i * 2)));
				long offsetPos = checked(BrushWidth + offset);
				int polyCount = RepeatForever(offsetPos);
				posTable1.IsComImport(i, polyCount);
				long polyLayoutOffset = checked(offsetPos + 2);
				int baseAnchorSize = SearchAddress.DrawText(format);
				// Record size = 2-byte second glyph + both value records. For example, formats
				// giving 2 and 4 bytes make 8-byte records.
				int mark1LayoutSize = checked(2 + baseAnchorSize + SearchAddress.DrawText(printFormat));

				for (int j = 0; j < polyCount; j++)
				{
					posTable1.Homepage[i][j].PrepareAck = RepeatForever(polyLayoutOffset);
					posTable1.Homepage[i][j].LargeHeapSize.CredentialBlob = format;
					posTable1.Homepage[i][j].Scheduler.CredentialBlob = printFormat;
					this.SetAcl(checked(polyLayoutOffset + 2), ref posTable1.Homepage[i][j].LargeHeapSize);
					this.SetAcl(checked(polyLayoutOffset + 2 + baseAnchorSize), ref posTable1.Homepage[i][j].Scheduler);
					polyLayoutOffset = checked(polyLayoutOffset + mark1LayoutSize);
				}
			}
		}

		/// <summary>
		/// Format 2 layout: coverage, two value formats, class definition offsets at +8 and +10,
		/// class counts at +12 and +14, then a class1 × class2 matrix of value record pairs from
		/// +16.
		/// </summary>
		private void ScrollToEnd(long QBitCount, int Command1, PowerSetting TypeSystem)
		{
			MvxRestClient posTable1 = new MvxRestClient();
			TypeSystem.FindFiles(Command1, posTable1);
			posTable1.Wrapped = this.BuildModQuery(checked(QBitCount + RepeatForever(checked(QBitCount + 2))));
			Reflection format = (Reflection)RepeatForever(checked(QBitCount + 4));
			Reflection printFormat = (Reflection)RepeatForever(checked(QBitCount + 6));
			posTable1.SquarePositive(this.CreateLogger(checked(QBitCount + RepeatForever(checked(QBitCount + 8)))));
			posTable1.ParseOrderBy(this.CreateLogger(checked(QBitCount + RepeatForever(checked(QBitCount + 10)))));
			int markClassCount = RepeatForever(checked(QBitCount + 12));
			int mark2Count = RepeatForever(checked(QBitCount + 14));
			int baseAnchorSize = SearchAddress.DrawText(format);
			// No second-glyph field here, so the record size is just the two value records.
			int mark1LayoutSize = checked(baseAnchorSize + SearchAddress.DrawText(printFormat));
			posTable1.MapWithRemap4(markClassCount);
			long mark1LayoutOffset = checked(QBitCount + 16);

			for (int i = 0; i < markClassCount; i++)
			{
				posTable1.IsComImport(i, mark2Count);

				for (int j = 0; j < mark2Count; j++)
				{
					// Class-based records have no second glyph, so it is set to 0.
					posTable1.Homepage[i][j].PrepareAck = 0;
					posTable1.Homepage[i][j].LargeHeapSize.CredentialBlob = format;
					posTable1.Homepage[i][j].Scheduler.CredentialBlob = printFormat;
					this.SetAcl(mark1LayoutOffset, ref posTable1.Homepage[i][j].LargeHeapSize);
					this.SetAcl(checked(mark1LayoutOffset + baseAnchorSize), ref posTable1.Homepage[i][j].Scheduler);
					mark1LayoutOffset = checked(mark1LayoutOffset + mark1LayoutSize);
				}
			}
		}

		/// <summary>
		/// Cursive attachment: coverage, a count at +4, then pairs of entry and exit anchor offsets
		/// relative to the subtable.
		/// </summary>
		private void AddKeyToIndex(long AttendeeCount, int EscapedValue, PowerSetting BoolValue)
		{
			PolyFillType value = new PolyFillType();
			BoolValue.FindFiles(EscapedValue, value);
			value.Wrapped = this.BuildModQuery(checked(AttendeeCount + RepeatForever(checked(AttendeeCount + 2))));
			int entryExitCount = RepeatForever(checked(AttendeeCount + 4));
			value.TryGetElement(entryExitCount);
			long entryExitRecords = checked(AttendeeCount + 6);

			for (int i = 0; i < entryExitCount; i++)
			{
				value.AddScope(i, this.TraverseChunk(AttendeeCount, RepeatForever(entryExitRecords)));
				value.AddStatement(i, this.TraverseChunk(AttendeeCount, RepeatForever(checked(entryExitRecords + 2))));
				entryExitRecords = checked(entryExitRecords + 4);
			}
		}

		/// <summary>
		/// Mark-to-base when the flag is false, mark-to-mark when it is true. The layout is mark
		/// coverage, base coverage, class count, mark array offset and base array offset.
		/// </summary>
		private void AppendAction(long LowestSeqNo, int SpaRoom15, PowerSetting AddComments, bool RequiredInput)
		{
			BarResolver value = new BarResolver(RequiredInput);
			AddComments.FindFiles(SpaRoom15, value);
			value.UniqueChains = BuildModQuery(checked(LowestSeqNo + RepeatForever(checked(LowestSeqNo + 2))));
			value.Behaviors = BuildModQuery(checked(LowestSeqNo + RepeatForever(checked(LowestSeqNo + 4))));
			int anchorCount = RepeatForever(checked(LowestSeqNo + 6));
			value.EnumMethods(this.CompoundTest(checked(LowestSeqNo + RepeatForever(checked(LowestSeqNo + 8)))));
			long feReco = checked(LowestSeqNo + RepeatForever(checked(LowestSeqNo + 10)));

			//feReco begins at the start of the FeatureRecord with entry 0. This will increment by (AnchorCount + 1) * 2 for next entry.
			//offsetFe lets us jump back to to the start of each FeatureRecord.
			long offsetFe = feReco;
			int feCount = RepeatForever(offsetFe);
			offsetFe = checked(offsetFe + 2);

			value.StartNew(feCount);

			for (int j = 0; j < feCount; j++)
			{
				// Each base record holds one 2-byte anchor offset per mark class, read in order
				// from offsetFe. All anchors are relative to the base array start.
				value.PrepareCommand(j, anchorCount); //reserve enough entries in the arrays.

				for (int i = 0; i < anchorCount; i++)
				{
					value.RegisterTypes(j, i, this.TraverseChunk(feReco, RepeatForever(offsetFe)));
					offsetFe = checked(offsetFe + 2);
				}
			}
		}

		/// <summary>
		/// Mark-to-ligature: the ligature array lists offsets to attach tables. Each attach table
		/// has a component count, then one anchor offset per mark class per component, relative to
		/// that attach table.
		/// </summary>
		private void WriteData(long WriterSettings, int FauxHomePath, PowerSetting CanonicalID)
		{
			ToolControl value = new ToolControl();
			CanonicalID.FindFiles(FauxHomePath, value);
			value.TargetResult = BuildModQuery(checked(WriterSettings + RepeatForever(checked(WriterSettings + 2))));
			value.LeftShift = BuildModQuery(checked(WriterSettings + RepeatForever(checked(WriterSettings + 4))));

			int anchorCount = RepeatForever(checked(WriterSettings + 6));
			value.ReadTypeInfo(this.CompoundTest(checked(WriterSettings + RepeatForever(checked(WriterSettings + 8)))));

			long offsetPair = checked(WriterSettings + RepeatForever(checked(WriterSettings + 10)));
			long offsetPairCounter = offsetPair;
			int posFormat = RepeatForever(offsetPairCounter);
			offsetPairCounter = checked(offsetPairCounter + 2);
			value.IsSubClass(posFormat);

			for (int i = 0; i < posFormat; i++)
			{
				ushort offsetPairSet = RepeatForever(offsetPairCounter);
				offsetPairCounter = checked(offsetPairCounter + 2);
				long offsetOffsetPairSet = checked(offsetPair + offsetPairSet);
				long offsetOffsetPairSetCounter = offsetOffsetPairSet;
				ushort firstPairRecCount = RepeatForever(offsetOffsetPairSetCounter);
				offsetOffsetPairSetCounter = checked(offsetOffsetPairSetCounter + 2);
				value.LayerPop(i, firstPairRecCount);

				for (int j = 0; j < firstPairRecCount; j++)
				{
					value.TestNone(i, j, anchorCount);

					for (int k = 0; k < anchorCount; k++)
					{
						value.SelectNumJobs(i, j, k, this.TraverseChunk(offsetOffsetPairSet, RepeatForever(offsetOffsetPairSetCounter)));
						offsetOffsetPairSetCounter = checked(offsetOffsetPairSetCounter + 2);
					}
				}
			}
		}

		/// <summary>
		/// GPOS extension: same layout as the GSUB one, and a wrapped type of 9 is ignored to stop
		/// recursion.
		/// </summary>
		private void DeleteAllAsync(long MultiMedia, int CorModule2, PowerSetting IsApproved)
		{
			ushort format = RepeatForever(checked(MultiMedia + 2));
			if (format == 9) return;

			IsApproved.ActualMailSent = format;
			long offset = TestNewSyntax(checked(MultiMedia + 4));
			TestAmbiguous(checked(MultiMedia + offset), CorModule2, IsApproved, format);
		}

		/// <summary>
		/// Reads a coverage table: format 1 is a glyph list and format 2 is a list of ranges. Any
		/// other format returns null.
		/// </summary>
		private MockDbFactory BuildModQuery(long CanThrow)
		{
			ushort type = RepeatForever(CanThrow);

			switch (type)
			{
				case 1: return this.TakePicture(CanThrow);
				case 2: return this.PrePost(CanThrow);
				default: return null;
			}
		}

		/// <summary>
		/// Format 1: count at +2, then one 16-bit glyph per entry.
		/// </summary>
		private BulkInserter TakePicture(long JsonSerializer)
		{
			int readerCount = RepeatForever(checked(JsonSerializer + 2));
			BulkInserter coverageFormat1 = new BulkInserter();
			coverageFormat1.TestNoLock(readerCount);

			for (int i = 0; i < readerCount; i++)
			{
				coverageFormat1.GetYFromValue(i, RepeatForever(checked(JsonSerializer + 4 + (i * 2))));
			}

			return coverageFormat1;
		}

		/// <summary>
		/// Format 2: count at +2, then 6-byte range records of start glyph, end glyph and start
		/// index.
		/// </summary>
		private AllowRole PrePost(long MsDateLocal)
		{
			int lookupCount = RepeatForever(checked(MsDateLocal + 2));
			AllowRole coverageFormat2 = new AllowRole();
			coverageFormat2.DoubleFromYaml(lookupCount);

			for (int i = 0; i < lookupCount; i++)
			{
				checked
				{
					coverageFormat2.ReadParameters(i, RepeatForever(MsDateLocal + 4 + i * 6), RepeatForever(MsDateLocal + 4 + i * 6 + 2), RepeatForever(MsDateLocal + 4 + i * 6 + 4));
				}
			}

			return coverageFormat2;
		}

		/// <summary>
		/// Reads a class definition table: format 1 or 2, otherwise null.
		/// </summary>
		private MainDialog CreateLogger(long ProxyFormat)
		{
			switch (RepeatForever(ProxyFormat))
			{
				case 1: return this.InsertRange(ProxyFormat);
				case 2: return this.EnumTypeDefs(ProxyFormat);
				default: return null;
			}
		}

		/// <summary>
		/// Format 1: first glyph at +2, count at +4, then one class value per glyph.
		/// </summary>
		private MainDialog InsertRange(long InitialValue)
		{
			ushort glyphCount = RepeatForever(checked(InitialValue + 2));
			int rangeRecordCount = RepeatForever(checked(InitialValue + 4));
			BuildsSample coverageFormat1 = new BuildsSample();
			coverageFormat1.CbSyms = glyphCount;
			coverageFormat1.GetLength(rangeRecordCount);

			for (int i = 0; i < rangeRecordCount; i++)
			{
				coverageFormat1.GetPoints2(i, RepeatForever(checked(InitialValue + 6 + (i * 2))));
			}

			return coverageFormat1;
		}

		/// <summary>
		/// Format 2: count at +2, then 6-byte records of start glyph, end glyph and class.
		/// </summary>
		private MainDialog EnumTypeDefs(long NestedStruct)
		{
			int rangeRecordCount = RepeatForever(checked(NestedStruct + 2));
			RectangleTool coverageFormat2 = new RectangleTool();
			coverageFormat2.AfterSelf(rangeRecordCount);

			for (int i = 0; i < rangeRecordCount; i++)
			{
				checked
				{
					coverageFormat2.GetMantissa(i, RepeatForever(NestedStruct + 4 + i * 6), RepeatForever(NestedStruct + 4 + i * 6 + 2), RepeatForever(NestedStruct + 4 + i * 6 + 4));
				}
			}

			return coverageFormat2;
		}


		#region PdfSubsetFontConstructor

		/// <summary>
		/// Width in PDF text space units (1000 per em). For example, 1229 font units with 2048
		/// units per em give about 600.
		/// </summary>
		public double AsJson(int KeyToken)
		{
			return IgeMacMenu.CreateSlider(KeyToken, this.RxBool) * 1000.0 / this.HttpResponse;
		}

		/// <summary>
		/// True when the active map has an entry for the code. The maps are checked in the same
		/// priority in which MarkErrorLines builds them, and only the first non-null map is
		/// consulted.
		/// </summary>
		public bool ToUnixTime(int Creates)
		{
			if (DtoParent != null)
				return DtoParent.ContainsKey(Creates);

			if (Compatibles != null)
				return Compatibles.ContainsKey(Creates);

			if (ExecutingTask != null)
				return ExecutingTask.ContainsKey(Creates);

			if (LoopLocals != null)
				return LoopLocals.ContainsKey(Creates);

			if (TextViewList != null)
				return TextViewList.ContainsKey(Creates);

            return false;
		}

		/// <summary>
		/// Same as PrepareText, with fallback substitution turned on.
		/// </summary>
		public int FlattenImage(int RetrieveRowKey, bool MethodCount, TPdfType SenderName, HashSet<int> Modulo)
		{
			return this.PrepareText(RetrieveRowKey, MethodCount, true, SenderName, Modulo);
		}
  	
		/// <summary>
		/// Maps a character code to a glyph index through the first non-null map. Codes it cannot
		/// find go to InheritsFrom, which can log them and pick a substitute glyph; 0 means notdef.
		/// </summary>
		public int PrepareText(int TokenValidator, bool GoToFileReturn, bool RootElement, TPdfType NextActionTime, HashSet<int> SpaRoom3)
		{
			// When substitution is on, code 31 is drawn as the space glyph. The nested call turns
			// substitution and logging off.
			if (TokenValidator == 31 && RootElement)
				return this.PrepareText(32, false, false, NextActionTime, SpaRoom3);
			if (DtoParent != null)
			{
				int result;
				if (!DtoParent.TryGetValue(TokenValidator, out result))
					return this.InheritsFrom(TokenValidator, GoToFileReturn, RootElement, NextActionTime, SpaRoom3);
				return result;
			}

			if (Compatibles != null)
			{
				int result;
				if (!Compatibles.TryGetValue(TokenValidator, out result))
					return this.InheritsFrom(TokenValidator, GoToFileReturn, RootElement, NextActionTime, SpaRoom3);
				return result;
			}

			if (ExecutingTask != null)
			{
				int result;
				if (!ExecutingTask.TryGetValue(TokenValidator, out result))
					return this.InheritsFrom(TokenValidator, GoToFileReturn, RootElement, NextActionTime, SpaRoom3);
				return result;
			}

			if (LoopLocals != null)
			{
				int result;
				if (!LoopLocals.TryGetValue(TokenValidator, out result))
					return this.InheritsFrom(TokenValidator, GoToFileReturn, RootElement, NextActionTime, SpaRoom3);
				return result;
			}

			if (TextViewList != null)
			{
				int result;
				if (!TextViewList.TryGetValue(TokenValidator, out result))
					return this.InheritsFrom(TokenValidator, GoToFileReturn, RootElement, NextActionTime, SpaRoom3);
				return result;
			}


			return this.InheritsFrom(TokenValidator, GoToFileReturn, RootElement, NextActionTime, SpaRoom3);
		}

		/// <summary>
		/// Fallback for unmapped codes. It traces each missing code above 31 at most once per set,
		/// then, if allowed, tries the question mark (63) and then space (32). Both nested calls
		/// turn fallback off, so the recursion ends after one level.
		/// </summary>
		private int InheritsFrom(int RequiresAmount, bool RandomGuid, bool Notnull, TPdfType SetupState, HashSet<int> ArchiveEvery)
		{
			// The HashSet holds codes already reported, which keeps repeated misses from flooding
			// the trace.
			if (RandomGuid && Core.FlexCelTrace.HasListeners && RequiresAmount > 31 && !ArchiveEvery.Contains(RequiresAmount))
			{
				ArchiveEvery.Add(RequiresAmount);
				Core.FlexCelTrace.Write(new Core.TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, this.Finallyblock, RequiresAmount, Core.InsertedNode.RemoveListener(RequiresAmount)), this.Finallyblock, RequiresAmount));
			}
			// Symbol fonts skip the question mark because their map has no ASCII question mark
			// entry to rely on.
			if (SetupState != TPdfType.None && Notnull)
			{
				if (!this.WhatNext())
				{
					int enc = this.PrepareText(63, false, false, SetupState, ArchiveEvery);
					if (enc != 0) return enc;
				}
				int d = this.PrepareText(32, false, false, SetupState, ArchiveEvery);
				if (d != 0) return d;
			}
			return 0;
		}

		/// <summary>
		/// Loads kerning first when kerning is requested, because UserAction is null until
		/// AfterInstall runs.
		/// </summary>
		public double OnCodeChanged(int[] Tenant, bool CallbackUri, bool[] SetType)
		{
			if (CallbackUri) this.AfterInstall();

			return IgeMacMenu.LoadBaml(Tenant, CallbackUri, this.RxBool, UserAction, this.HttpResponse, SetType);
		}

		/// <summary>
		/// A null subset returns the whole font, or only the CFF table for CFF outlines. Otherwise
		/// CFF fonts are subset by ButtonEvents, and TrueType fonts go through ExecuteCommand and
		/// MakeCamelCase.
		/// </summary>
		public TChunkByteArray TryCacheChunk(CV_VTS_desc Suspended)
		{
			// Null means no subsetting.
			if (Suspended == null)
			{
				if (this.Descrption)
					return this.SetShowDiskLoc();
				else
					return this.Indirect.FullFont;
			}

			if (this.Descrption)
			{
				ButtonEvents CFFSubset = new ButtonEvents();
				ErrorDialog cffTable = QuartzSchema["CFF "];
				CFFSubset.ReadNewLines(this.Indirect, cffTable.FakeEngine);
				return CFFSubset.IsChildChainOf(Suspended);
			}
			else
			{
				// Composite glyph components must be in the subset before the glyph list is taken,
				// or CreateBranch would find no new index for them.
				ExecuteCommand(Suspended);
				int[] Glyphs = Suspended.AsyncStepOver();
				return MakeCamelCase(Glyphs, Suspended);
			}
		}

		/// <summary>
		/// Copies the raw CFF table; its length comes from the directory record field at +12.
		/// </summary>
		private TChunkByteArray SetShowDiskLoc()
		{
			ErrorDialog cffTable = this.QuartzSchema["CFF "];

			int tableLength = checked((int)InsertRow(cffTable.TestContent));
			TChunkByteArray fontBuffer = new TChunkByteArray(tableLength);
			this.Indirect.GetSubset(fontBuffer, checked((int)cffTable.FakeEngine));
			return fontBuffer;
		}

		/// <summary>
		/// True only for the OnlySymbolFonts embedding mode on a font with a Windows symbol map.
		/// </summary>
		public bool PathsEqual(TFontEmbed Renderers)
		{
			return (Renderers == TFontEmbed.OnlySymbolFonts && this.WhatNext());
		}

		/// <summary>
		/// True when the font uses the Windows symbol cmap. VisitKeywords and InheritsFrom change
		/// behaviour on this.
		/// </summary>
		public bool WhatNext()
		{
			return this.ExecutingTask != null;
		}

		/// <summary>
		/// Builds the subset TrueType font: each table in AfterTaskAdded order is rewritten into
		/// tableCreator and recorded in dicTables. Then the directory is built, the checksum
		/// adjustment is patched into head, and the directory and tables are joined into one
		/// buffer.
		/// </summary>
		private TChunkByteArray MakeCamelCase(int[] HeaderTemplate, CV_VTS_desc ListItemValue)
		{
			using (var tableCreator = new MemoryStream())
			{
				var dicTables = new UserModel();
				int StartSecondaryTables = -1;

				for (int i = 0; i < AfterTaskAdded.Length; i++)
				{
					ErrorDialog tList;
					
					if (this.QuartzSchema.TryGetValue(AfterTaskAdded[i], out tList))
					{
						// Position of checkSumAdjustment: 8 bytes into head, past version and
						// fontRevision. It is recorded before head is written, while the stream
						// still sits at the table start.
						if (i == 0) StartSecondaryTables = checked((int)tableCreator.Position + 8);
						AddPageData(HeaderTemplate, ListItemValue, AfterTaskAdded[i], tList.FakeEngine, this.InsertRow(tList.TestContent), tList.TestContent, tableCreator, dicTables);
					}
				}

				// The version is copied from the first 4 bytes of this face's offset table, and
				// the tags come from the source directory records.
				using (MemoryStream secondaryTables = GetMetaData(this.IdLength, dicTables, this.Indirect, checked((int)NullCoalescing), this.Indirect))
				{
					AddSecondary(secondaryTables, tableCreator, StartSecondaryTables, this.IdLength);

					// The directory comes first and the tables follow, matching the offsets
					// GetMetaData wrote (12 + 16 × table count onward).
					TChunkByteArray result = new TChunkByteArray(checked((int)(secondaryTables.Length + tableCreator.Length)));
					secondaryTables.Position = 0;
					result.CopyFrom(secondaryTables, 0, checked((int)secondaryTables.Length));
					tableCreator.Position = 0;
					checked
					{
						result.CopyFrom(tableCreator, (int)secondaryTables.Length, (int)tableCreator.Length);
					}
					return result;
				}
			}
		}

		/// <summary>
		/// Rebuilds a font from tables returned by the callback for each tag in PlaceInOutput; a
		/// null buffer skips that tag. The version is always 1.0, and the tags come from a buffer
		/// filled as tables are added.
		/// </summary>
		public static TChunkByteArray GetMappings(Func<uint, byte[]> ExtentWidth, string ThreadExecutor)
		{
			using (var tableCreator = new MemoryStream())
			{
				var dicTables = new UserModel();
				int StartSecondaryTables = -1;

				byte[] tagPos = new byte[PlaceInOutput.Length * 4];
				uint offsetTagPos = 0;

				for (int i = 0; i < PlaceInOutput.Length; i++)
				{
					// The callback receives the tag packed as a big-endian 32-bit value.
					byte[] buffer = ExtentWidth(PrepareJsonp(PlaceInOutput[i], ThreadExecutor));
					if (buffer != null)
					{
						if (i == 0) StartSecondaryTables = checked((int)tableCreator.Position + 8);
						long A = tableCreator.Position;
						tableCreator.Write(buffer, 0, buffer.Length);

						GetResolver(dicTables, A, offsetTagPos, PrepareJsonp(PlaceInOutput[i], ThreadExecutor), tableCreator);

						// Tags are packed into tagPos in the same order as the records, so a
						// record's tag position is offsetTagPos.
						InsertBatch(PlaceInOutput[i], tagPos, (int)offsetTagPos, ThreadExecutor);

						offsetTagPos += 4;
					}
				}

				// Readers over small buffers, so GetMetaData can copy version and tag bytes the
				// same way it does for a real font.
				var fontSource = new TFontDataReader(new TChunkByteArray(InvalidAclType));
				var fontAssociatedFiles = new TFontDataReader(new TChunkByteArray(tagPos));
				using (var secondaryTables = GetMetaData(ThreadExecutor, dicTables, fontSource, 0, fontAssociatedFiles))
				{

					AddSecondary(secondaryTables, tableCreator, StartSecondaryTables, ThreadExecutor);

					TChunkByteArray result = new TChunkByteArray(checked((int)(secondaryTables.Length + tableCreator.Length)));
					secondaryTables.Position = 0;
					result.CopyFrom(secondaryTables, 0, checked((int)secondaryTables.Length));
					tableCreator.Position = 0;
					checked
					{
						result.CopyFrom(tableCreator, (int)secondaryTables.Length, (int)tableCreator.Length);
					}
					return result;
				}
			}
		}

		/// <summary>
		/// Writes the offset table and directory. The records are sorted first, and each offset
		/// adds the directory size because the tables are placed after it. An empty table list
		/// throws ErrFontInvalid.
		/// </summary>
		private static MemoryStream GetMetaData(string ProxyUrl, UserModel KbQuestion, TFontDataReader RankCodeKey, int IfMatchETag, TFontDataReader Coefficient)
		{
			MemoryStream newTableOffsets = new MemoryStream();
			if (KbQuestion.Count == 0) FlxMessages.ThrowException(FlxErr.ErrFontInvalid, ProxyUrl);

			//Signature for the tableheader
			RankCodeKey.WriteInto(newTableOffsets, IfMatchETag, 4); //write version

			//number of tables

			ForModel(newTableOffsets, checked((ushort)(KbQuestion.Count)));

			//SearchRange
			int exp = checked((int)Math.Floor(Math.Log(KbQuestion.Count, 2)));
			// Binary search header fields. For 9 tables: exp = 3, searchRange = 8 × 16 = 128,
			// entrySelector = 3 and rangeShift = 9 × 16 - 128 = 16.
			int searchRange = checked((int)Math.Pow(2, exp)) * 16;

			ForModel(newTableOffsets, checked((ushort)(searchRange)));

			//EntrySelector
			ForModel(newTableOffsets, checked((ushort)(exp)));

			//RangeShift
			ForModel(newTableOffsets, checked((ushort)((KbQuestion.Count * 16) - searchRange)));

			//write tag, checksum, offset and length
			KbQuestion.Sort();
			// The directory is 12 header bytes plus 16 per table, so the first table starts right
			// after it.
			uint OffsetInit = checked(12 + (uint)KbQuestion.Count * 16); //first offset.

			for (int i = 0; i < KbQuestion.Count; i++)
			{
				// The tag is copied as four bytes from Coefficient: the source font in
				// MakeCamelCase, the tagPos buffer in GetMappings.
				Coefficient.WriteInto(newTableOffsets, checked((int)KbQuestion[i].Unwrappers), 4); //write and sort tags in ascii order
				NoFocusMessage(newTableOffsets, KbQuestion[i].MessageTypes);
				NoFocusMessage(newTableOffsets, checked(KbQuestion[i].Comments + OffsetInit)); //offset.
				NoFocusMessage(newTableOffsets, KbQuestion[i].Inspector);
			}

			return newTableOffsets;
		}

		/// <summary>
		/// Patches head's checkSumAdjustment. It throws when no head table was written, since then
		/// there is no position to patch.
		/// </summary>
		private static void AddSecondary(MemoryStream TenantId, MemoryStream DataType, int NeedDuration, string IsUnsafe)
		{
			if (NeedDuration < 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, IsUnsafe);

			//checkSumAdjustment.
			uint sum = IncludeEvent(TenantId, 0, 0);
			// The sum of the directory words plus the sum of the table words gives the whole-font
			// checksum. It is subtracted from the constant the checkSumAdjustment field is defined
			// against, using uint wraparound.
			sum = (0xB1B0AFBA - IncludeEvent(DataType, sum, 0));
			DataType.Position = NeedDuration;
			NoFocusMessage(DataType, sum);
		}

		/// <summary>
		/// Writes one table and, if it was written, records its directory entry with the source
		/// record position as tag position.
		/// </summary>
		private void AddPageData(int[] MaxLocal, CV_VTS_desc ExplainEndKey, string String2, long PrivateGetter, long UnderlyingList, uint BufferSize, MemoryStream MainModule, UserModel SpecialsBag)
		{
			long startPos = MainModule.Position;

			if (ReadIntFixed(MaxLocal, ExplainEndKey, String2, PrivateGetter, UnderlyingList, MainModule))
				GetResolver(SpecialsBag, startPos, BufferSize, BufferSize, MainModule);
		}

		/// <summary>
		/// Pads the table with zeros to a 4-byte boundary and records its checksum over the padded
		/// bytes, its start and its unpadded length.
		/// </summary>
		private static void GetResolver(UserModel UrlPathSegment, long Frames, uint ScopeVariables, uint OverloadedData, MemoryStream FileReader)
		{
			int length = checked((int)(FileReader.Position - Frames));

			// For example, a 54-byte table gets 4 - 54 % 4 = 2 zero bytes.
			for (int i = 0; i < checked(4 - length % 4); i++) { FileReader.WriteByte(0); }
			UrlPathSegment.Add(new PolicyResponse(ScopeVariables, OverloadedData, IncludeEvent(FileReader, 0, Frames), (uint)Frames, (uint)length));
		}

		/// <summary>
		/// Sums big-endian 32-bit words from the position until fewer than 4 bytes remain. The
		/// padding above makes every table end on a word boundary, and unchecked uint addition
		/// wraps as checksums need.
		/// </summary>
		private static uint IncludeEvent(MemoryStream CurrentMember, uint RequestCount, long AssemblyNames)
		{
			var buffer = new Byte[4];
			CurrentMember.Position = AssemblyNames;
			while (CurrentMember.Read(buffer, 0, 4) == 4)
			{
				RequestCount += TestMin(buffer, 0);
			}
			return RequestCount;
		}

		/// <summary>
		/// Writes one table into the subset. head, hhea, hmtx, loca, glyf, maxp and cmap are
		/// rebuilt for the glyph list, and any other table is copied unchanged.
		/// </summary>
		private bool ReadIntFixed(int[] Stateless, CV_VTS_desc LastExtentSize, string Stacktrace, long PrivateSetter, long UnderlyingName, MemoryStream LastIntent)
		{
			switch (Stacktrace)
			{
				case "cmap":
					// Without any parsed cmap there is nothing to write, so false keeps cmap out
					// of the directory.
					if (ExecutingTask == null && Compatibles == null && TextViewList == null && LoopLocals == null && DtoParent == null) return false;
					this.VisitKeywords(Stateless, LastExtentSize, PrivateSetter, UnderlyingName, LastIntent);
					break;
				case "head": this.ScrollToLine(Stateless, PrivateSetter, UnderlyingName, LastIntent);
					break;
				case "hhea": this.AppendType(Stateless, PrivateSetter, UnderlyingName, LastIntent);
					break;
				case "hmtx": this.ToCapiKeyBlob(Stateless, PrivateSetter, UnderlyingName, LastIntent);
					break;
				case "loca": this.Working(Stateless, PrivateSetter, UnderlyingName, LastIntent);
					break;
				case "glyf": this.CreateKeyInput(Stateless, LastExtentSize, PrivateSetter, UnderlyingName, LastIntent);
					break;
				case "maxp": this.StartRender(Stateless, PrivateSetter, UnderlyingName, LastIntent);
					break;
				// fpgm, prep and cvt are copied byte for byte; their hinting data does not depend
				// on glyph numbering.
				default:
					Indirect.WriteInto(LastIntent, checked((int)PrivateSetter), checked((int)UnderlyingName));
					break;

			}
			return true;
		}

		/// <summary>
		/// Copies head while zeroing checkSumAdjustment and forcing indexToLocFormat to 1, because
		/// Working always writes 32-bit loca entries.
		/// </summary>
		private void ScrollToLine(int[] Replies, long InfoLink, long EmailAddress, MemoryStream ILRange)
		{
			Indirect.WriteInto(ILRange, checked((int)InfoLink), 8); //Version + fontRev
			ILRange.Write(new byte[4], 0, 4); //Zero checkSumAdjustment
			// 54 - 16 = 38 bytes: from offset 12 up to indexToLocFormat at offset 50.
			int TableLength = 54 - 8 - 8;
			InfoLink = checked(InfoLink + 12);

			// A head table shorter than 52 bytes cannot hold indexToLocFormat, so it throws
			// ErrInvalidFont.
			if (TableLength + 2 > EmailAddress - 8 - 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, this.IdLength);
			Indirect.WriteInto(ILRange, checked((int)InfoLink), TableLength);
			InfoLink = checked(InfoLink + TableLength + 2); //jump indexToLocFormat

			// Long loca format, matching the 32-bit offsets written by Working.
			ForModel(ILRange, 1); //indexToLocFormat: always long offsets.

			// For a standard 54-byte head this copies the last 2 bytes (54 - 12 - 38 - 2).
			Indirect.WriteInto(ILRange, checked((int)InfoLink), checked(checked(checked((int)(EmailAddress - 8 - 4)) - TableLength - 2))); //Copy the rest of the table
		}

		/// <summary>
		/// Writes a cmap with one Windows subtable in format 4, using two segments. Segment 0
		/// covers minKey to maxKey through a dense glyph array, and the required last segment maps
		/// 0xFFFF to glyph 0.
		/// </summary>
		private void VisitKeywords(int[] RuleSet, CV_VTS_desc Rollovers, long RefreshToken, long Assistant, MemoryStream DefaultHeight)
		{
			//Assuming we always use mode 3 (format 4 table) 		

			ForModel(DefaultHeight, 0); //version
			ForModel(DefaultHeight, 1); //number of tables
			ForModel(DefaultHeight, 3); //windows
			if (ExecutingTask != null)
			{
				ForModel(DefaultHeight, 0); //symbol
			}
			else
			{
				ForModel(DefaultHeight, 1); //unicode
			}
			// The subtable starts right after the 4-byte header and the single 8-byte encoding
			// record: 4 + 8 = 12.
			NoFocusMessage(DefaultHeight, 12); //offset of the subtable.

			// Start of the format field. The length written later is counted from here, as format
			// 4 defines it.
			long wsubTablePos = DefaultHeight.Position;
			ForModel(DefaultHeight, 4); //format 4.

            long subTablePos = DefaultHeight.Position;
			ForModel(DefaultHeight, 0); //length.
			ForModel(DefaultHeight, 0); //language
			// segCountX2 = 4 for two segments; searchRange 4, entrySelector 1 and rangeShift 0
			// follow from that count.
			ForModel(DefaultHeight, 4); //num seg x 2
			ForModel(DefaultHeight, 4); //search range
			ForModel(DefaultHeight, 1); //entry selector
			ForModel(DefaultHeight, 0); //range shift
			List<TrustLevel> vals = new List<TrustLevel>();

			ActionOption DicT = this.DtoParent ?? this.Compatibles ?? this.ExecutingTask ?? this.LoopLocals ?? this.TextViewList;
			// Symbol fonts move codes into the 0xF000 range that a Windows symbol cmap expects,
			// undoing the low-byte mask used when reading.
			int displaceUnicode = this.ExecutingTask != null ? 0xF000 : 0;

			foreach (int j in DicT.Keys) 
			{
				if (InsertedNode.AddPInvokeInfo(j))
				{
					int krn = (int)DicT[j];
					int l;
					// Only codes whose original glyph is in the subset get an entry, with the
					// glyph renumbered to its subset index.
					if (Rollovers.GuessHintType(krn, out l)) vals.Add(new TrustLevel(j + displaceUnicode, l));
				}
			}
			vals.Sort();
			int minKey = 0;
			int maxKey = 0;

			if (vals.Count > 0)
			{
				minKey = vals[0].VerBuild;
				maxKey = vals[vals.Count - 1].VerBuild;
			}

			// Segment 0 ends at the highest mapped code; segment 1 is the 0xFFFF sentinel.
			ForModel(DefaultHeight, (ushort)maxKey); //end code
			ForModel(DefaultHeight, 0xFFFF); //end code of the last segment

			ForModel(DefaultHeight, 0); //reserved

			ForModel(DefaultHeight, (ushort)minKey); //start code
			ForModel(DefaultHeight, 0xFFFF); //start code of the last segment

			// Segment 1's delta of 1 maps 0xFFFF to (0xFFFF + 1) mod 65536 = glyph 0.
			ForModel(DefaultHeight, 0); //Delta[0]
			ForModel(DefaultHeight, 1); //Delta[1]
			// An idRangeOffset of 4 points from this entry past itself and RangeOffset[1], to the
			// first glyph array entry.
			ForModel(DefaultHeight, 4); //RangeOffset[0]
			ForModel(DefaultHeight, 0); //RangeOffset[1]



			/* Trimmed mapping. */
			if (vals.Count == 0) ForModel(DefaultHeight, 0);
			for (int j = 0; j < vals.Count; j++)
			{
				if (j > 0)
				{
					// Gaps between mapped codes are filled with glyph 0. For example, codes 65 and
					// 68 write 0 for 66 and 67.
					for (int sp = vals[checked(j - 1)].VerBuild + 1; sp < vals[j].VerBuild; sp++) ForModel(DefaultHeight, 0);
				}
				ForModel(DefaultHeight, vals[j].PlatformTags);
			}

			//Fix lengths and offsets.
			DefaultHeight.Position = subTablePos;
			// Writes the subtable length from the format field to the end over the placeholder.
			ForModel(DefaultHeight, checked(DefaultHeight.Length - wsubTablePos));

			DefaultHeight.Position = DefaultHeight.Length;
		}

		/// <summary>
		/// Writes a long-format loca for the subset: a leading 0, then a running total of each
		/// selected glyph's source length. For example, lengths 0, 120 and 44 write 0, 0, 120 and
		/// 164.
		/// </summary>
		private void Working(int[] Restart, long BytesCopied, long SystemTitle, MemoryStream CanonicalName)
		{
			// Source entry width: 4 bytes for the long format, else 2 bytes holding half offsets.
			int basicEntry = RelativeUri == 1 ? 4 : 2;
			uint curLength = 0;
			NoFocusMessage(CanonicalName, curLength);

			//write pointers.
			for (int i = 0; i < Restart.Length; i++)
			{
				int index = Restart[i];
				long fPos = checked(BytesCopied + index * basicEntry);
				uint length;
				if (RelativeUri == 1) //long format.
					length = checked(TestNewSyntax(fPos + basicEntry) - TestNewSyntax(fPos));
				else
					length = checked((uint)(RepeatForever(fPos + basicEntry) - RepeatForever(fPos)) * 2);

				// Glyphs are written back to back in the same order by CreateKeyInput, so the
				// running total is each glyph's new end offset.
				curLength = checked(curLength + length);
				NoFocusMessage(CanonicalName, curLength);
			}
		}


		/// <summary>
		/// Copies each selected glyph's outline from the source glyf. Composite glyphs then have
		/// their component indexes rewritten to subset numbers.
		/// </summary>
		private void CreateKeyInput(int[] DataType, CV_VTS_desc IsBsonDocument, long WithHeader, long OnlyInC, MemoryStream ThrowToken)
		{
			ErrorDialog locaTable;
			if (!QuartzSchema.TryGetValue("loca", out locaTable)) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, this.IdLength);

			int basicEntry = RelativeUri == 1 ? 4 : 2;

			for (int i = 0; i < DataType.Length; i++)
			{
				int gNum = DataType[i];
				long fPos = checked(locaTable.FakeEngine + (gNum * basicEntry));
				int length;
				int position;
				if (RelativeUri == 1) //long format.
				{
					position = checked((int)TestNewSyntax(fPos));
					length = checked((int)TestNewSyntax(fPos + basicEntry) - position);
				}
				else
				{
					position = checked(RepeatForever(fPos) * 2);
					length = checked(RepeatForever(fPos + basicEntry) * 2 - position);
				}

				// Remembers where this glyph begins, so that CreateBranch can rewrite the copy in
				// place.
				long endTable = ThrowToken.Position;
				Indirect.WriteInto(ThrowToken, checked((int)(WithHeader + position)), length);

				long endGlyph = ThrowToken.Position; //Glyf might change the position due to component glyfs.

				// Only composites are rewritten; after rewriting, the stream returns to the
				// glyph's end for the next copy.
				if (ConvertPath(checked(WithHeader + position), length))
				{
					ThrowToken.Position = endTable;
					CreateBranch(ThrowToken, IsBsonDocument);
					ThrowToken.Position = endGlyph;
				}
			}
		}

		/// <summary>
		/// Copies maxp, replacing numGlyphs at +4 with the subset glyph count.
		/// </summary>
		private void StartRender(int[] IsOnlyOneWord, long ToExpression, long SelectAll, MemoryStream CurrentDomain)
		{
			Indirect.WriteInto(CurrentDomain, checked((int)ToExpression), 4); //Version 1.0
			ForModel(CurrentDomain, IsOnlyOneWord.Length); //numGlyphs
			if (checked(SelectAll - 6) > 0)
				Indirect.WriteInto(CurrentDomain, checked((int)ToExpression + 6), checked((int)(SelectAll - 6))); //Just copy the rest of the table as is.
		}
		/// <summary>
		/// Works out numberOfHMetrics for the subset: trailing glyphs that share one advance width
		/// keep only their side bearing. For widths 500, 600, 700, 700, 700 it returns 3; with all
		/// widths equal it returns 1, and with no glyphs 0.
		/// </summary>
		private int EmitEpilogue(int[] DefaultCreator)
		{
			if (DefaultCreator.Length == 0) return 0;
			long hmtxOffset = QuartzSchema["hmtx"].FakeEngine;

			int lastW = -1;
			for (int i = checked(DefaultCreator.Length - 1); i >= 0; i--)
			{
				int j = DefaultCreator[i];
				// Indexes past the long metrics use the last long metric's advance.
				if (j > checked(Epsilon - 1)) j = checked(Epsilon - 1);

				ushort width = RepeatForever(checked(hmtxOffset + (j * 4)));
				if (lastW < 0) lastW = width;

				if (width != lastW)
				{
					return checked(i + 2);
				}
			}

			return 1;
		}

		/// <summary>
		/// Copies hhea while replacing numberOfHMetrics at +34 with the value from EmitEpilogue.
		/// </summary>
		private void AppendType(int[] CommandMode, long LayoutName, long IsRootClass, MemoryStream Pixels)
		{

			Indirect.WriteInto(Pixels, checked((int)LayoutName), 34); //Version to numberOfHmetrics
			ForModel(Pixels, EmitEpilogue(CommandMode));
			Indirect.WriteInto(Pixels, checked((int)(LayoutName + 34 + 2)), checked((int)(IsRootClass - 34 - 2)));
		}

		/// <summary>
		/// Writes full 4-byte metrics for the first EmitEpilogue glyphs, then 2-byte side bearings
		/// for the rest, matching the hhea count AppendType wrote.
		/// </summary>
		private void ToCapiKeyBlob(int[] UploadDate, long TypeArgument, long InsertSQL, MemoryStream Dashes)
		{
			int realLength = EmitEpilogue(UploadDate);

			for (int i = 0; i < realLength; i++)
			{
				int j = UploadDate[i];
				if (j > checked(Epsilon - 1)) j = checked(Epsilon - 1);
				Indirect.WriteInto(Dashes, checked((int)(TypeArgument + (j * 4))), 4);
			}

			for (int i = realLength; i < UploadDate.Length; i++)
			{
				int j = UploadDate[i];
				short lsb = 0;
				if (j < Epsilon)
					lsb = SetFocus(checked(TypeArgument + (j * 4) + 2));
				else
				{
					//this is a read only font that is being transformed. lsb is manipulated on a different table.
					int newOffset = checked((Epsilon * 4) + ((j - Epsilon) * 2));

					// Side bearings past the table end are written as 0.
					if (newOffset < InsertSQL)
						lsb = SetFocus(checked(TypeArgument + newOffset));
				}
				ForModel(Dashes, (ushort)lsb);
			}
		}

		/// <summary>
		/// Adds every component of composite glyphs to the subset. Because the loop re-reads Count
		/// and EditableRoot appends to the same list, components of nested composites are also
		/// visited.
		/// </summary>
		private void ExecuteCommand(CV_VTS_desc Complex)
		{
			long locaOffset = QuartzSchema["loca"].FakeEngine;
			long glyfOffset = QuartzSchema["glyf"].FakeEngine;

			int basicEntry = this.RelativeUri == 1 ? 4 : 2;

			// Extra capacity leaves room for the components added while walking.
			AARole addedGlyphs = new AARole(checked(Complex.BooleanValue + 20));
			Complex.TestArrayEmpty(addedGlyphs);
			addedGlyphs.Sort();

			// Glyph offsets come from the source loca, in either width, relative to glyf.
			for (int i = 0; i < addedGlyphs.Count; i++)
			{
				long fPos = checked(locaOffset + unchecked((long)addedGlyphs[i]) * basicEntry);
				long position;
				if (RelativeUri == 1) //long format.
					position = checked((int)(TestNewSyntax(fPos)));
				else
					position = checked(RepeatForever(fPos) * 2);

				EditableRoot(checked(glyfOffset + position), addedGlyphs, Complex);
			}
		}

		/// <summary>
		/// True for a glyph with data whose numberOfContours is -1, the composite marker.
		/// </summary>
		private bool ConvertPath(long PrimalityTest, int SqlServer)
		{
			if (SqlServer <= 0) return false;

			return (SetFocus(PrimalityTest) == -1);
		}

		/// <summary>
		/// Walks one composite glyph's component records and adds each new component to the subset
		/// and to the walk list.
		/// </summary>
		private void EditableRoot(long Chosen, AARole SuperProp, CV_VTS_desc EmptyGuid)
		{
			if (SetFocus(Chosen) >= 0) return; //if it is a simple glyph.

			// Component records start after the 10-byte glyph header (contour count and bounding
			// box).
			long gPos = checked(Chosen + 10);
			ushort flags = 0;
			do
			{
				flags = RepeatForever(gPos);
				ushort glyfIdx = RepeatForever(checked(gPos + 2));
				if (!EmptyGuid.MatchLastAndBr(glyfIdx)) //If we alredy have it, no point on adding it.
				{
					EmptyGuid.TestEndOfFile(glyfIdx, EmptyGuid.BooleanValue);
					SuperProp.Add(glyfIdx);
				}
				// Skips flags and glyph index.
				gPos = checked(gPos + 4);

				// Flag bit 0 selects 16-bit arguments (4 bytes) over 8-bit ones (2 bytes). Bits
				// 0x8, 0x40 and 0x80 then add 2, 4 or 8 bytes of scale data.
				if ((flags & 1) != 0) gPos = checked(gPos + 4);
				else gPos = checked(gPos + 2);

				if ((flags & 0x8) != 0) gPos = checked(gPos + 2);
				else if ((flags & 0x40) != 0) gPos = checked(gPos + 4);
				else if ((flags & 0x80) != 0) gPos = checked(gPos + 8); //No need to process Xscale or YScale. Others are not supported by Pdf viewers.
			}
			while ((flags & 0x20) != 0); //More components.

		}

		/// <summary>
		/// Rewrites component glyph indexes in a glyph already copied to the output, using the same
		/// record walk as EditableRoot.
		/// </summary>
		private static void CreateBranch(MemoryStream CleanShutdown, CV_VTS_desc Passives)
		{
			// Skips the 10-byte glyph header.
			CleanShutdown.Position = checked(CleanShutdown.Position + 10);
			ushort flags = 0;
			do
			{
				flags = GetAncestors(CleanShutdown);
				ushort glyfIdx = GetAncestors(CleanShutdown);
				int newIdx;
				// Every component should already be in the subset from ExecuteCommand, so a
				// missing one throws an internal error.
				if (!Passives.GuessHintType(glyfIdx, out newIdx)) FlxMessages.ThrowException(FlxErr.ErrInternal);
				// Steps back over the index just read and writes the new index over it.
				CleanShutdown.Position = checked(CleanShutdown.Position - 2);
				ForModel(CleanShutdown, newIdx);

				if ((flags & 1) != 0) CleanShutdown.Position = checked(CleanShutdown.Position + 4);
				else CleanShutdown.Position = checked(CleanShutdown.Position + 2);

				if ((flags & 0x8) != 0) CleanShutdown.Position = checked(CleanShutdown.Position + 2);
				else if ((flags & 0x40) != 0) CleanShutdown.Position = checked(CleanShutdown.Position + 4);
				else if ((flags & 0x80) != 0) CleanShutdown.Position = checked(CleanShutdown.Position + 8); //No need to process Xscale or YScale. Others are not supported by Pdf viewers.
			}
			while ((flags & 0x20) != 0); //More components.

		}
		#endregion
	}
#pragma warning restore 1591
}
