/*
 * Reads a TrueType or OpenType font, or one member of a font collection, from the bytes in
 * MinPosition, and can write a smaller copy that holds only chosen glyphs. The constructor or
 * MakeParameter walks the table directory into ExternalUrl. TryDeserialize then reads the name and
 * head tables, and ClearForUpdate reads hhea, cmap, post, OS/2 and hmtx into fields that the
 * public properties expose. Character-to-glyph lookups use the single cmap subtable that was
 * loaded, while kerning and the GDEF, GSUB and GPOS data are parsed lazily into helper objects on
 * request. WhenPaused builds the output font: it adds composite-glyph components to the glyph set,
 * rewrites head, hhea, hmtx, loca, glyf, maxp and cmap for the new glyph numbering, copies other
 * tables verbatim, then prepends a new directory and fixes the whole-font checksum.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Each instance holds the parsed state of one font; most fields are filled once during
	/// construction and read through the properties below.
	/// </summary>
	internal class CollectionInfo
	{
		/// <summary>
		/// Signature passed to Example2 in WhenCompleteDo and BindToName; when it is rejected, the
		/// data is treated as a single font whose directory starts at offset 0.
		/// </summary>
		private static readonly byte[] SizeOrders = new byte[] { 116, 116, 99, 102 };

		/// <summary>
		/// Tables written by GetEpoch, in this order, when subsetting; tables the source lacks are
		/// skipped. Because "head" comes first, LocaPos is recorded only when a head table exists,
		/// and only then can VerifyProtocol patch the checksum.
		/// </summary>
		private static readonly string[] CONCAT = new string[] {
			"head", "hhea", "maxp", "hmtx", "cmap",
			"fpgm", "prep", "cvt ", "loca", "glyf" };

		/// <summary>
		/// Four bytes that RequestStartup copies as the version field of the header built by
		/// OnReceiving.
		/// </summary>
		private static readonly byte[] EqualsArray = new byte[] { 0, 1, 0, 0 };

		/// <summary>
		/// Tags requested from the callback in OnReceiving, in this order; OperatorPlus packs each
		/// tag before the call.
		/// </summary>
		private static readonly string[] Packaging = new string[] {
			"head", "hhea", "maxp", "OS/2", "hmtx",
			"LTSH", "VDMX", "hdmx", "cmap", "fpgm",
			"prep", "cvt ", "loca", "glyf", "kern",
			"name", "post", "gasp", "PCLT", "CFF " ,
			"GDEF", "GSUB", "GPOS"};

		/// <summary>
		/// Font bytes that every reader in this class indexes with absolute offsets; for a
		/// collection this is the whole collection, so offsets are never relative to one member.
		/// </summary>
		private readonly AlphaFunction MinPosition;

		/// <summary>
		/// Offset of the current font's table directory; it stays 0 for a single font and is set
		/// for each member while a collection is scanned.
		/// </summary>
		private uint FlushLocker;
		/// <summary>
		/// Map from tag to directory entry, rebuilt by UnsetPrimary for each font visited; lookups
		/// through the indexer expect the required tables to be present.
		/// </summary>
		private SourceValue ExternalUrl;

		private string DataReader;
		private string Mapper;
		/// <summary>
		/// Distinct family names found in the name table in any language; BindToName matches
		/// against these.
		/// </summary>
		private string[] LazyColumns;
		private string VerMinor;
		private string StartColor;
		private string TimezoneRow;
		private string FieldMap;    //8
		private string Dictionary;  //13

		private CompilerAssign Typind;
		private int ShiftRight;   //unitsPerEm
		/// <summary>
		/// Set from head; 1 means loca entries are 4-byte offsets, and any other value means 2-byte
		/// offsets that are multiplied by 2.
		/// </summary>
		private int ReadDuration;   //loca format.
		private double AttachToByte;
		private int CurrentLayout;
		private int MiniWeb;

		private int InnerBinder;
		private int ViewLocation;
		private int MaxLoc;
		private int Simple;
		private int Th32ProcessID;
		private int EndRowKey;
		/// <summary>
		/// Flag bits collected from head, cmap, post and OS/2; UnsetPrimary resets them to 0 so
		/// each font starts clean.
		/// </summary>
		private int FromUser;


		/// <summary>
		/// Number of full advance and side-bearing records in hmtx, read from hhea by
		/// EscapeFunction.
		/// </summary>
		private int ChildSections;

		/// <summary>
		/// Advance widths read by Previous, one per full hmtx record; ToProperty and AsUInt64Test
		/// clamp glyph indices past the end to the last record.
		/// </summary>
		private int[] UpdateName;


		/// <summary>
		/// Kerning pairs; null until CheckModifier fills it on first use.
		/// </summary>
		internal ServiceFactory HistogramInput;
		/// <summary>
		/// The five possible character maps; GetSentences1 fills at most one per font, and
		/// IsNested, GetVenueAsync and AlterUrl check them in the same fixed priority order.
		/// </summary>
		private NestedSource DataChunkBulk;
		private NestedSource HttpsProxy;
		private NestedSource RefreshButton;
		private NestedSource ServerInstance;
		private NestedSource NumRounds;

		/// <summary>
		/// Set by IsClass when the OS/2 fsType word is exactly 2; any other value, or a font
		/// without OS/2, leaves it false.
		/// </summary>
		public bool WindCnt;

		/// <summary>
		/// Layout data built on demand by FakePeople; while the matching object is still null,
		/// ForceSpace and AsReadOnly fall back to EnterMode.
		/// </summary>
		private OpcodeCast NullableRoleId;
		private QnADialog ParentContext;
		private PixelOp Qubitization;

		/// <summary>
		/// With a name, BindToName loads the member of that family at once; with null only the byte
		/// source is kept, which MakeParameter then scans member by member through WhenCompleteDo.
		/// </summary>
		public CollectionInfo(AlphaFunction TypeArgument, string IsValidCss)
		{
			MinPosition = TypeArgument;

			if (IsValidCss != null) BindToName(IsValidCss);
		}
		public CompilerAssign SomeBool { get { return Typind; } }
		public string CommitPosition { get { return DataReader; } }
		public string IndentLevel { get { return Mapper; } }
		public string ElementMethod { get { return VerMinor; } }
		public string TenantType { get { return StartColor; } }
		public int Placement { get { return ShiftRight; } }

		/// <summary>
		/// True when the font has "CFF " outlines; WhenPaused then copies or subsets that table
		/// instead of rebuilding glyf and loca.
		/// </summary>
		public bool ResultString { get { return ExternalUrl.ContainsKey("CFF "); } }
		public bool CanUndo { get { return ExternalUrl.ContainsKey("glyf"); } }
		public string Recovering { get { return TimezoneRow; } }
		public string ProviderTypes { get { return FieldMap; } }
		public string HasScopes { get { return Dictionary; } }
		public double IsReuseSlot { get { return AttachToByte; } }
		public int IndentBlocks { get { return CurrentLayout; } }
		public int ReadWindow { get { return MiniWeb; } }
		public int SourceTypeID { get { return InnerBinder; } }
		public int RBraceToken { get { return ViewLocation; } }
		public int OutStream { get { return Simple; } }
		public int Dashes { get { return MaxLoc; } }
		public int PasswordHash { get { return Th32ProcessID; } }
		public int ColorOutHigh { get { return EndRowKey; } }
		public int ToolItem { get { return FromUser; } }

		/// <summary>
		/// Big-endian unsigned 16-bit read: bytes 0x01 0x02 give 258. All font readers below use
		/// these helpers, so every multi-byte value is taken most significant byte first.
		/// </summary>
		private ushort ExecuteSQL(long MeetingLink)
		{
			return (ushort)((MinPosition[MeetingLink] << 8) + MinPosition[MeetingLink + 1]);
		}
		/// <summary>
		/// Reads the same two bytes as ExecuteSQL but casts to short, so 0xFF 0xFE gives -2; used
		/// for signed metrics and values that may be negative.
		/// </summary>
		private short HideWidget(long DebugModule)
		{
			return (short)((MinPosition[DebugModule] << 8) + MinPosition[DebugModule + 1]);
		}
		/// <summary>
		/// Big-endian 32-bit read as uint; used for tags, offsets and lengths.
		/// </summary>
		private uint WithMany(long ReplyEmails)
		{
			return ((uint)MinPosition[ReplyEmails] << 24) + ((uint)MinPosition[ReplyEmails + 1] << 16) + ((uint)MinPosition[ReplyEmails + 2] << 8) + MinPosition[ReplyEmails + 3];
		}
		/// <summary>
		/// The same 32-bit read over a plain array; BuildObject uses it to sum checksum words.
		/// </summary>
		private static uint ForAllMembers(byte[] Optimisation, long SeatType)
		{
			return ((uint)Optimisation[SeatType] << 24) + ((uint)Optimisation[SeatType + 1] << 16) + ((uint)Optimisation[SeatType + 2] << 8) + Optimisation[SeatType + 3];
		}
		/// <summary>
		/// Signed 32-bit read; the top byte shifted by 24 wraps into the sign bit, so 0xFF 0xF4
		/// 0x00 0x00 gives -786432.
		/// </summary>
		private int FromObjectGuid(long IntProperty3)
		{
			return (MinPosition[IntProperty3] << 24) + (MinPosition[IntProperty3 + 1] << 16) + (MinPosition[IntProperty3 + 2] << 8) + MinPosition[IntProperty3 + 3];
		}
		/// <summary>
		/// Converts a 16.16 fixed value: the -786432 above divided by 65536 gives -12.0.
		/// </summary>
		private double GetFake(long InputHint)
		{
			return FromObjectGuid(InputHint) / 65536.0;
		}

		private string GetPluralizer(long UseRegex, int LoggerFactory)
		{
			return MinPosition.AsNumberValue(UseRegex, LoggerFactory);
		}
		/// <summary>
		/// Reads one byte per character, so only single-byte name strings come out right; a length
		/// of 0 gives an empty string.
		/// </summary>
		private string IsBaseOf(long ContentPreview, int ToolToolBar)
		{
			var Bar2 = new System.Text.StringBuilder(ToolToolBar);
			for (int i = (int)ContentPreview; i < ContentPreview + ToolToolBar; i++)
			{
				Bar2.Append((char)MinPosition[i]);
			}
			return Bar2.ToString();
		}
		/// <summary>
		/// Writes the low 32 bits of the value big-endian at the stream's current position and
		/// advances it by 4.
		/// </summary>
		private static void ShouldRetry(MemoryStream Products, long Metrics)
		{
			Products.WriteByte((byte)(Metrics >> 24));
			Products.WriteByte((byte)(Metrics >> 16));
			Products.WriteByte((byte)(Metrics >> 8));
			Products.WriteByte((byte)(Metrics));
		}
		private static void ExpandGitAcl(MemoryStream PadCharacter, uint FirstInWins)
		{
			uint Value = (uint)(PadCharacter.ReadByte() << 24);
			Value += (uint)(PadCharacter.ReadByte() << 16);
			Value += (uint)(PadCharacter.ReadByte() << 8);
			Value += (uint)(PadCharacter.ReadByte());
			PadCharacter.Position -= 4;
			ShouldRetry(PadCharacter, Value + FirstInWins);
		}
		/// <summary>
		/// Writes the low 16 bits big-endian; larger values are truncated, so 0x12345 is written as
		/// 0x2345.
		/// </summary>
		private static void TestFileDoes(MemoryStream TheImage, long LastReading)
		{
			TheImage.WriteByte((byte)(LastReading >> 8));
			TheImage.WriteByte((byte)(LastReading));
		}
		/// <summary>
		/// Reads a big-endian word from the stream and advances by 2; DownloadData uses it to walk
		/// component records.
		/// </summary>
		private static ushort BlockCopyChars(MemoryStream IdeTokenCache)
		{
			int b0 = IdeTokenCache.ReadByte();
			int b1 = IdeTokenCache.ReadByte();

			return (ushort)((b0 << 8) + b1);

		}

		/// <summary>
		/// Lists every font in the data: a collection yields one entry per member, anything else a
		/// single entry.
		/// </summary>
		public static ScrollBox[] MakeParameter(AlphaFunction CaretOpacity)
		{
			CollectionInfo FontProvider = new CollectionInfo(CaretOpacity, null);
			return FontProvider.WhenCompleteDo();
		}
		/// <summary>
		/// Reads only the directory, name and head data for each member; the tables read by
		/// ClearForUpdate are skipped, since only names and style flags are needed here.
		/// </summary>
		private ScrollBox[] WhenCompleteDo()
		{
			if (!MinPosition.Example2(SizeOrders))
			{
				TryDeserialize();
				return new ScrollBox[] { new ScrollBox(LazyColumns, ToolItem) };
			}

			// Collection header: the member count is at offset 8, followed by one 32-bit directory
			// offset per member starting at 12.
			uint nFonts = WithMany(8);
			int offset = 12;
			// The product is taken as long so a huge count cannot overflow before the bound check;
			// for 3 members the offsets need bytes 12 up to 24.
			if (offset + (long)nFonts * 4 > MinPosition.TypeParsers) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Mapper);

			var Result = new ScrollBox[nFonts];
			for (uint i = 0; i < nFonts; i++)
			{
				// Each member's directory offset points into the same byte source, so all later
				// reads stay absolute.
				FlushLocker = WithMany(offset);
				TryDeserialize();
				Result[i] = new ScrollBox(LazyColumns, ToolItem);
				offset += 4;
			}
			return Result;
		}
		/// <summary>
		/// Loads full data for the first member whose family names match, ignoring case; for a
		/// single font the name is not checked at all.
		/// </summary>
		private void BindToName(string BoolProperty)
		{
			if (!MinPosition.Example2(SizeOrders))
			{
				TryDeserialize();
				ClearForUpdate();
				return;
			}

			uint nFonts = WithMany(8);
			int offset = 12;
			if (offset + (long)nFonts * 4 > MinPosition.TypeParsers) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, BoolProperty);

			// If no member matches, ClearForUpdate never runs and the fields keep what the last
			// member's name and head data set.
			for (uint i = 0; i < nFonts; i++)
			{
				FlushLocker = WithMany(offset);
				TryDeserialize();

				foreach (string aName in LazyColumns)
				{
					if (string.Equals(aName, BoolProperty, StringComparison.OrdinalIgnoreCase))
					{
						ClearForUpdate();
						return;
					}
				}
				offset += 4;
			}

		}

		/// <summary>
		/// Parses the table directory at FlushLocker: the table count is the word at +4, and each
		/// 16-byte entry from +12 holds tag, checksum, offset and length. Entries are keyed by
		/// their tag text.
		/// </summary>
		private void UnsetPrimary()
		{
			FromUser = 0;

			ExternalUrl = new SourceValue();

			uint offset = FlushLocker + 12;
			for (int i = 0; i < EndBlock(FlushLocker); i++)
			{
				// A later entry with the same tag replaces an earlier one.
				ExternalUrl[TestTarget(offset)] = new BsonJavaScript(offset, EndGetMessages(offset));
				offset += 16;
			}
		}

		/// <summary>
		/// Order matters: EscapeFunction sets ChildSections, which Previous needs, and IsClass may
		/// overwrite the ascender, descender and line gap that EscapeFunction read from hhea.
		/// </summary>
		private void ClearForUpdate()
		{
			EscapeFunction();
			FindRoot();
			TestMinBson();
			IsClass();
			Previous();
		}

		/// <summary>
		/// The light load used by every path; the directory comes first because name and head are
		/// found through ExternalUrl.
		/// </summary>
		private void TryDeserialize()
		{
			UnsetPrimary();
			TestWTimeout();
			GenericMethod();
		}

		/// <summary>
		/// Table count of the directory at the given offset.
		/// </summary>
		private ushort EndBlock(uint CanSetText)
		{
			return ExecuteSQL(CanSetText + 4);
		}
		private uint RelocateSymURL(uint CurrentField)
		{
			return WithMany(CurrentField);
		}
		/// <summary>
		/// Offset field of a directory entry, 8 bytes into it.
		/// </summary>
		private uint EndGetMessages(uint SalePrice)
		{
			return WithMany(SalePrice + 8);
		}

		/// <summary>
		/// Length field of a directory entry, 12 bytes into it.
		/// </summary>
		private uint AssertNotNull(uint PrivateGetter)
		{
            return this.WithMany(PrivateGetter + 12U);
		}

		/// <summary>
		/// Turns a big-endian tag word back into four characters, one per byte; the inverse of
		/// OperatorPlus.
		/// </summary>
		private string TestTarget(uint BarValue2)
		{
			uint tag = RelocateSymURL(BarValue2);
			return
				((char)((tag >> 24) & 0xFF)).ToString(CultureInfo.InvariantCulture) +   //We don't use "raw" chars here to avoid code pages.
				((char)((tag >> 16) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
				((char)((tag >> 8) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
				((char)(tag & 0xFF)).ToString(CultureInfo.InvariantCulture);
		}

        /// <summary>
        /// Copies a four-character tag into the array at the given index, one byte per character.
        /// </summary>
        private static void AssignTypes(string IsBsonNull, byte[] FilterChain, int DelegateType, string ItemType)
		{
			if (IsBsonNull.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, ItemType);  //Should never happen.
			for (int i = 0; i < 4; i++)
			{
                FilterChain[DelegateType + i] = (byte)IsBsonNull[i];
			}
		}

		/// <summary>
		/// Packs a four-character tag big-endian. The shift count is 24 - Num*8 because subtraction
		/// binds tighter than the shift, so "head" gives 0x68656164.
		/// </summary>
		public static uint OperatorPlus(string XOffset, string AskForAttendee)
		{
			if (XOffset.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, AskForAttendee);  //Should never happen.
			uint res = 0;

            for (byte Num = 0; Num < XOffset.Length; ++Num)
            {
                res |= (uint)((byte)XOffset[(int)Num]) << 24 - Num * 8;
            }

			return res;
		}
		/// <summary>
		/// Reads the name table: the record count is at +2, the string storage offset at +4, and
		/// 12-byte records from +6 hold platform, encoding, language, name ID, length and offset.
		/// Platform 3 encoding 1 records in language 1033 set the strings, and the three flags then
		/// block later single-byte records. Records are taken in file order, so a single-byte value
		/// read first can still be overwritten by a later platform 3 record.
		/// </summary>
		private void TestWTimeout()
		{
			long table = ExternalUrl["name"].AndHasValue;

			int count = ExecuteSQL(table + 2); //number of records.
			int stringbase = ExecuteSQL(table + 4);

			// All strings start empty, so a font without the matching records yields empty values,
			// never null.
			DataReader = string.Empty;
			Mapper = string.Empty;
			VerMinor = string.Empty;
			StartColor = string.Empty;
			TimezoneRow = string.Empty;
			FieldMap = string.Empty;
			Dictionary = string.Empty;
			bool WindowsName = false;
			bool MacName = false;
			bool VersionStrSet = false;

			var t = new List<string>();

			long foffset = (table + 6L);
			for (int i = 0; i < count; i++)
			{
				int Thefield = ExecuteSQL(foffset + 6);
				// Only these name IDs are examined; other records are skipped, but foffset still
				// advances by 12.
				if (Thefield == 6 || Thefield == 1 || Thefield == 2 || Thefield == 3 ||
					Thefield == 0 || Thefield == 0x0008 || Thefield == 0x000D)
				{
					int PlatformI = ExecuteSQL(foffset);
					int Species = ExecuteSQL(foffset + 2);
					int LatinCode = ExecuteSQL(foffset + 4);
					int HowMany = ExecuteSQL(foffset + 8);
					int OffsetWord = ExecuteSQL(foffset + 10);

					if (PlatformI == 3 && Species == 1)  //Unicode
					{
						// Each case keeps only language 1033; other languages break out without
						// touching the field.
						switch (Thefield)
						{
							case 4:	//full name
							case 5:	//Version
							case 7:	//Trademark
								break;
							case 6:	//Postscript Name
								if (LatinCode != 1033)
								{
									break;
								}
								DataReader = GetPluralizer(table + stringbase + OffsetWord, HowMany);
								MacName = true;
								break;
							case 1:	//Family,
										//On ascii, with a dbcs font, Family will be stored in little endian, and FamilyUnicode stored in big endian, but we chose to store always in big endian.
								string FamName = GetPluralizer(table + stringbase + OffsetWord, HowMany);
								// Family names are collected in every language before the language
								// check, so BindToName can match a localized name; duplicates are
								// kept out of the list.
								if (!t.Contains(FamName))
								{
									t.Add(FamName);
								}
								if (LatinCode != 1033)
								{
									break;
								}
								Mapper = FamName;
								// Both the family record and the identifier record set
								// WindowsName, which stops later single-byte family records from
								// replacing Mapper.
								WindowsName = true;
								break;
							case 2:	//Subfamily
								if (LatinCode != 1033)
								{
									break;
								}
								VerMinor = GetPluralizer(table + stringbase + OffsetWord, HowMany);
								VersionStrSet = true;
								break;
							case 3:	//Identifier
								if (LatinCode != 1033)
								{
									break;
								}
								StartColor = GetPluralizer(table + stringbase + OffsetWord, HowMany);
								WindowsName = true;
								break;
							case 0x0000:       //Copyright
								if (LatinCode != 1033)
								{
									break;
								}
								TimezoneRow = GetPluralizer(table + stringbase + OffsetWord, HowMany);
								break;
							case 0x0008:
								if (LatinCode != 1033)
								{
									break;
								}
								FieldMap = GetPluralizer(table + stringbase + OffsetWord, HowMany);
								break;
							case 0x000D:       //License description
								if (LatinCode != 1033)
								{
									break;
								}
								Dictionary = GetPluralizer(table + stringbase + OffsetWord, HowMany);
								break;
						}
					}
					if (PlatformI == 1 && Species == 0)  //Win Ascii
					{
						// Single-byte records fill in a value only while no platform 3 record has
						// claimed it; the PostScript and style strings also require language 0.
						if (LatinCode == 0 && !MacName && Thefield == 6)
						{
							DataReader = IsBaseOf(table + stringbase + OffsetWord, HowMany);
						}
						else if (!WindowsName && Thefield == 1)
						{
							string FamName = IsBaseOf(table + stringbase + OffsetWord, HowMany);
							if (!t.Contains(FamName))
							{
								t.Add(FamName);
							}
							// A single-byte family name always joins the list, but it becomes
							// Mapper only for language 0.
							if (LatinCode == 0) Mapper = FamName;
						}
						if (LatinCode == 0 && !VersionStrSet && Thefield == 2)
						{
							VerMinor = IsBaseOf(table + stringbase + OffsetWord, HowMany);
						}
						else if (LatinCode == 0 && !VersionStrSet && Thefield == 3)
						{
							StartColor = IsBaseOf(table + stringbase + OffsetWord, HowMany);
						}

						if (Thefield == 0 && string.IsNullOrEmpty(Recovering))
						{
							TimezoneRow = IsBaseOf(table + stringbase + OffsetWord, HowMany);
						}
						if (Thefield == 8 && string.IsNullOrEmpty(ProviderTypes))
						{
							FieldMap = IsBaseOf(table + stringbase + OffsetWord, HowMany);
						}
						if (Thefield == 0x000D && string.IsNullOrEmpty(HasScopes))
						{
							Dictionary = IsBaseOf(table + stringbase + OffsetWord, HowMany);
						}
					}
				}
				foffset += 12;
			}

            // The collected names are published in one step after all records are read.
            this.LazyColumns = t.ToArray();
		}
		/// <summary>
		/// Reads head: unitsPerEm at +18, the bounding box words at +36 to +42, the macStyle bits
		/// at +44 and the loca format at +50.
		/// </summary>
		private void GenericMethod()
		{
			long table = ExternalUrl["head"].AndHasValue;
			ShiftRight = ExecuteSQL(table + 18);
			Typind.IntProperty1 = HideWidget(table + 36);
			Typind.LoopSym = HideWidget(table + 38);
			Typind.DecodeOnceOnly = HideWidget(table + 40);
			Typind.SessionAware = HideWidget(table + 42);
			ushort macStyle = ExecuteSQL(table + 44);
			if ((macStyle & 0x01) != 0) FromUser |= 262144; //ForceBold
			if ((macStyle & 0x02) != 0) FromUser |= 64; //Italic
			ReadDuration = ExecuteSQL(table + 50);
		}

		/// <summary>
		/// Reads hhea: the ascender, descender and line gap as signed words at +4, +6 and +8, and
		/// the number of full hmtx records at +34.
		/// </summary>
		private void EscapeFunction()
		{
			long table = ExternalUrl["hhea"].AndHasValue;
			ChildSections = ExecuteSQL(table + 34);
			MaxLoc = HideWidget(table + 4);
			Simple = HideWidget(table + 6);
			Th32ProcessID = HideWidget(table + 8);
		}
		/// <summary>
		/// Scans the cmap encoding records (count at +2, 8-byte records from +4) and remembers the
		/// subtable offset for each recognized platform and encoding; a later record of the same
		/// kind replaces an earlier one.
		/// </summary>
		private void FindRoot()
		{
			long table = ExternalUrl["cmap"].AndHasValue;

            int count = this.ExecuteSQL(table + 2L);

			long MacRoman = -1;
			long WinPost = -1;
			long WinSymbol = -1;
			long WinUnicode = -1;
			long WinUnicode4 = -1;

			long offset = (table + 4);
			for (int i = 0; i < count; i++)
			{
				ushort platform = ExecuteSQL(offset);
				int specific = ExecuteSQL(offset + 2);

				if (platform == 3 && specific == 1)
				{
					WinPost = WithMany(offset + 4);
				}

				if (platform == 3 && specific == 10)
				{
					WinUnicode4 = WithMany(offset + 4);
				}

				if (platform == 3 && specific == 0)
				{
					WinSymbol = WithMany(offset + 4);
				}

				// Any encoding of platform 0 is accepted here.
				if (platform == 0)
				{
					MacRoman = WithMany(offset + 4);
				}

				if (platform == 1 && specific == 0)
				{
					WinUnicode = WithMany(offset + 4);
				}

				offset += 8;
			}

			// Only the highest-priority map found is parsed, as decided in GetSentences1.
			GetSentences1(table, MacRoman, WinPost, WinUnicode, WinSymbol, WinUnicode4);

			// Symbolic when a platform 3 encoding 0 subtable exists, otherwise NonSymbolic;
			// IsClass may still add Symbolic later.
			if (WinSymbol > 0)
			{
				FromUser |= 4; //Symbolic
			}
			else
			{
				FromUser |= 32; //NonSymbolic
			}

		}
		/// <summary>
		/// Picks one subtable in this order and returns after the first one present: platform 3
		/// encoding 10, platform 3 encoding 1, platform 3 encoding 0, platform 0, then platform 1
		/// encoding 0. Offsets are relative to the cmap table, so each is added to its start. The
		/// symbol map is built with mask 0x00FF, which keeps only the low byte of each code.
		/// </summary>
		private void GetSentences1(long Maximumspeed, long EndColor, long IsMultiline, long FirstOne, long PreviousPage, long OperatorToken)
		{
			if (OperatorToken > 0)
			{
				Reset1(ref NumRounds, Maximumspeed + OperatorToken, 0xFFFF);
				return;
			}

			if (IsMultiline > 0)
			{
				Reset1(ref ServerInstance, Maximumspeed + IsMultiline, 0xFFFF);
				return;
			}

			if (PreviousPage > 0)
			{
				Reset1(ref RefreshButton, Maximumspeed + PreviousPage, 0x00FF);
				return;
			}

			if (DataChunkBulk == null && EndColor > 0)
			{
				Reset1(ref DataChunkBulk, Maximumspeed + EndColor, 0xFFFF);
				return;
			}

			if (HttpsProxy == null && FirstOne > 0)
			{
				Reset1(ref HttpsProxy, Maximumspeed + FirstOne, 0xFFFF);
			}
		}
		/// <summary>
		/// Dispatches on the subtable's format word; formats other than 0, 4, 6 and 12 leave the
		/// target null, so no character map is available.
		/// </summary>
		private void Reset1(ref NestedSource CommitStamp, long CanvasSize, int TypeMaps)
		{
            int format = this.HideWidget(CanvasSize);
            switch (format)
            {
                case 0:
                    this.StringTest(out CommitStamp, CanvasSize);
                    break;
                case 4:
                    this.StepOver(out CommitStamp, CanvasSize, TypeMaps);
                    break;
                case 6:
                    this.SetDropDups(out CommitStamp, CanvasSize);
                    break;
                case 12:
                    this.FieldTypeOf(out CommitStamp, CanvasSize);
                    break;
            }
		}
		/// <summary>
		/// Format 0: 256 one-byte glyph indices starting 6 bytes into the subtable, one for each
		/// code from 0 to 255.
		/// </summary>
		private void StringTest(out NestedSource OldReference, long Locale)
		{
			OldReference = new NestedSource(256);
			for (int i = 0; i < 256; i++)
			{
				OldReference[i] = MinPosition[Locale + 6 + i];
			}
		}
		/// <summary>
		/// Format 4: segCountX2 is at +6, so idx moves in steps of 2 through parallel arrays of end
		/// codes (+14), start codes (+16 plus segCountX2, past the pad word), deltas and range
		/// offsets. A code maps either to code plus delta, or, when the range offset is non-zero,
		/// to the glyph-array word at that distance from the range offset's own position, plus
		/// delta. Results wrap to 16 bits, and zero results are not stored.
		/// </summary>
		private void StepOver(out NestedSource OldPlan, long AttemptedValue, int SpaRoom5)
		{
			OldPlan = new NestedSource(0);
			int numSegments = ExecuteSQL(AttemptedValue + 6);

			for (int idx = 0; idx < numSegments; idx += 2)
			{
				int endCode = ExecuteSQL(AttemptedValue + 14 + idx);
				int startCode = ExecuteSQL(AttemptedValue + numSegments + 16 + idx);
				int glyphArrayOffset = (int)AttemptedValue + numSegments + numSegments + numSegments + 16 + idx;
				int glyphOffset = ExecuteSQL(glyphArrayOffset);
				int iDelta = HideWidget(AttemptedValue + numSegments + numSegments + 16 + idx);

				if (glyphOffset != 0)
				{
					for (int j = startCode; j <= endCode; j++)
					{
						// A read past the end of the data gives glyph 0 instead of failing. For
						// code 0x45 in a segment starting at 0x41 with range offset 10, the word
						// read lies 8 + 10 bytes past the range offset entry.
						int glyph = MinPosition.TypeParsers > ((j - startCode) * 2) + glyphOffset + glyphArrayOffset ? ExecuteSQL(((j - startCode) * 2) + glyphOffset + glyphArrayOffset) : 0;
						if (glyph > 0)
						{
							ushort num2 = (ushort)((glyph + iDelta) & 0xFFFF);
							if (num2 > 0)
							{
								// The mask keeps codes within 16 bits, or within one byte for the
								// symbol map, so 0xF041 is stored under 0x41.
								OldPlan[j & SpaRoom5] = num2;
							}
						}
					}
				}
				else
				{
					for (int i = startCode; i <= endCode; i++)
					{
						// With no range offset, the glyph is the code plus delta: code 0x41 with
						// delta -29 gives 36.
						ushort num2 = (ushort)((i + iDelta) & 0xFFFF);

						if (num2 > 0)
						{
							OldPlan[i & SpaRoom5] = num2;
						}
					}
				}
			}
		}
		/// <summary>
		/// Format 6: the first code is at +6, the entry count at +8, then one word per consecutive
		/// code from +10.
		/// </summary>
		private void SetDropDups(out NestedSource Encyclopedia, long SenderFactory)
		{
			int startCode = ExecuteSQL(SenderFactory + 6);
			int endCode = ExecuteSQL(SenderFactory + 8);

			// endCode here holds the entry count and is used as the initial size.
			Encyclopedia = new NestedSource(endCode);

			for (int i = 0; i < endCode; i++)
			{
				Encyclopedia[startCode + i] = ExecuteSQL(SenderFactory + 10L + (i * 2));
			}
		}
		/// <summary>
		/// Format 12: the 32-bit group count is at +12, and 12-byte groups of start code, end code
		/// and first glyph follow from +16.
		/// </summary>
		private void FieldTypeOf(out NestedSource Primitive, long Maximum)
		{
			Primitive = new NestedSource(0);
			uint nGroups = WithMany(Maximum + 12);
			if (nGroups == 0)
			{
				return;
			}
			// The size check is done once up front, so the loop reads groups without further
			// bounds tests.
			if (Maximum + 16 + 12L * nGroups > MinPosition.TypeParsers) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Mapper);
			for (uint i = 0; i < nGroups; i++)
			{
				int iStart = FromObjectGuid(Maximum + 16 + (12 * i));
				int iEnd = FromObjectGuid(Maximum + 16 + 4 + (12 * i));
				int iGIndex = FromObjectGuid(Maximum + 16 + 8 + (12 * i));
				if (iStart < 0 || iEnd > 0x10FFFF) continue; //Outside the Unicode range.
				// A group from 0x41 to 0x43 with first glyph 10 maps 0x41, 0x42 and 0x43 to 10, 11
				// and 12.
				for (int j = iStart; j <= iEnd; j++)
				{
					Primitive[j] = (iGIndex + j) - iStart;
				}
			}
		}
		/// <summary>
		/// Reads post: the italic angle as 16.16 fixed at +4, the underline position and thickness
		/// at +8 and +10, and the fixed-pitch word at +12, whose low bit sets flag 1.
		/// </summary>
		private void TestMinBson()
		{
			long table = ExternalUrl["post"].AndHasValue;

			AttachToByte = GetFake(table + 4);
			CurrentLayout = HideWidget(table + 8);
			MiniWeb = HideWidget(table + 10);
			uint fixedPitch = WithMany(table + 12);

			FromUser |= (int)(fixedPitch & 1); //FixedPitch
		}
		/// <summary>
		/// Reads OS/2 when present: fsType at +8, two signed words at +26 and +28, the family class
		/// at +30 and the typographic metrics at +68 to +72.
		/// </summary>
		private void IsClass()
		{
			BsonJavaScript OS2;

			if (!ExternalUrl.TryGetValue("OS/2", out OS2)) return;
            long start = OS2.AndHasValue;
            ushort os2Version = this.ExecuteSQL(start);
            int fsType = this.ExecuteSQL(start + 8L);
            this.WindCnt = (fsType == 2);
			ViewLocation = HideWidget(start + 26);
			InnerBinder = HideWidget(start + 28);
			// The class is the high byte of the family class word; classes 1 to 7 mark a serif
			// face, 10 a script face and 12 a symbolic one.
			byte serifStyleClass = (byte)(HideWidget(start + 30) >> 8);

            if (serifStyleClass < 8 && serifStyleClass > 0)
			{
				FromUser |= 2; //Serif
			}

			if (serifStyleClass == 12)
			{
				FromUser |= 4; //Symbolic
			}

			if (serifStyleClass == 10)
			{
				FromUser |= 8; //Script
			}

            // Typographic values replace the hhea ones only when they have the expected sign: a
            // positive ascender and line gap, a negative descender. Zero keeps the hhea value.
            int typoAscender = this.HideWidget(start + 68L);
			if (typoAscender > 0)
			{
				MaxLoc = typoAscender;
			}
            int typoDescender = this.HideWidget(start + 70L);

			if (typoDescender < 0)
			{
				Simple = typoDescender;
			}
            int typoLineGap = this.HideWidget(start + 72L);
			if (typoLineGap > 0)
			{
				Th32ProcessID = typoLineGap;
			}
			// The word at +88 is read only from table version 2 on, so versions 0 and 1 leave
			// EndRowKey at 0.
			if (os2Version > 1)
			{
				EndRowKey = HideWidget(start + 88);
			}
		}

		/// <summary>
		/// Reads the advance width of each full hmtx record. Records are 4 bytes (advance, then
		/// side bearing), so 3 records give widths from offsets 0, 4 and 8.
		/// </summary>
		private void Previous()
		{
			uint Offset = ExternalUrl["hmtx"].AndHasValue;

			UpdateName = new int[ChildSections];

			var AString = (long)Offset;
			for (int Index = 0; Index < ChildSections; ++Index)
			{
				UpdateName[Index] = HideWidget(AString);
				AString += 4;
			}
		}
		/// <summary>
		/// Reads the kern table: the count is at +2 and subtables start at +4. Only subtables whose
		/// byte at +4 is 0 and whose byte at +5 has low bits 01 are loaded; the others are skipped
		/// using the length word at +2.
		/// </summary>
		private void IsNullOrBlank()
		{
			BsonJavaScript KernTable;

			if (!ExternalUrl.TryGetValue("kern", out KernTable)) return;

			long start = KernTable.AndHasValue;

            int nTables = this.ExecuteSQL(start + 2L);
            long subtableOffset = start + 4L;
			for (int i = 0; i < nTables; i++)
			{
				byte version = MinPosition[subtableOffset + 4];
				int coverage = MinPosition[subtableOffset + 5];

				if (version != 0 || (coverage & 0x03) != 0x01)
				{
					int sl = ExecuteSQL(subtableOffset + 2);
					subtableOffset += sl;
					continue;
				}

				// Pairs start 6 bytes into the subtable, after its header.
				TestMerge(subtableOffset + 6);
				subtableOffset += ExecuteSQL(subtableOffset + 2);
			}
		}

		/// <summary>
		/// Builds each layout helper once and reuses it on later calls; ForceSpace and AsReadOnly
		/// pass the GDEF result along with the GSUB or GPOS data.
		/// </summary>
		internal void FakePeople()
		{
			if (Qubitization == null) GetAllLayouts();
			if (ParentContext == null) DoRound();
			if (NullableRoleId == null) CreateForTest();
		}

		/// <summary>
		/// Kerning is parsed only once; a font without kern keeps an empty map rather than null, so
		/// the table is not searched again.
		/// </summary>
		internal void CheckModifier()
		{
			if (HistogramInput == null)
			{
				HistogramInput = new ServiceFactory();
				IsNullOrBlank();
			}
		}

		/// <summary>
		/// The pair count is at +0 and the pairs start at +8, past three search words. Each 6-byte
		/// pair holds the left glyph, the right glyph and a signed value, keyed through
		/// OraFormat.ListViews.
		/// </summary>
		private void TestMerge(long ObjectsLoaded)
		{
			int count = ExecuteSQL(ObjectsLoaded);

			long arrayBase = ObjectsLoaded + 8;
			for (int i = 0; i < count; i++)
			{
				int k = ExecuteSQL(arrayBase);
				int k2 = ExecuteSQL(arrayBase + 2);
				HistogramInput[OraFormat.ListViews(k, k2)] = HideWidget(arrayBase + 4);
				arrayBase += 6;
			}
		}

		/// <summary>
		/// The object is created before any check, so a missing or unsupported GDEF still counts as
		/// loaded and is never retried.
		/// </summary>
		private void GetAllLayouts()
		{
			Qubitization = new PixelOp();
			BsonJavaScript gdef;

			if (!ExternalUrl.TryGetValue("GDEF", out gdef)) return;
			long start = gdef.AndHasValue;

			// Header: the major version at +0 must be 1, the minor version at +2 must be 0 to 3,
			// and the glyph class definition offset is at +4, where 0 means absent.
			if (ExecuteSQL(start) != 1) return;

			int majorVersion = ExecuteSQL(start + 2);
			if (majorVersion != 0 && majorVersion != 1 && majorVersion != 2 && majorVersion != 3) return;

			int glyphClassDefOffset = ExecuteSQL(start + 4);
			if (glyphClassDefOffset > 0)
			{
				Qubitization.SelectAny = TestMapSByte(start + glyphClassDefOffset);
			}
		}

		private void DoRound()
		{
			ParentContext = new QnADialog();
			Checkpoint("GSUB", AtomOctal, ParentContext);
		}
		private void CreateForTest()
		{
			NullableRoleId = new OpcodeCast();
			Checkpoint("GPOS", IsWordBorder, NullableRoleId);
		}

		/// <summary>
		/// Shared header parsing for GSUB and GPOS: major version 1, minor version 0 or 1, then
		/// offsets to the script, feature and lookup lists, all relative to the table start. The
		/// callback decodes each lookup subtable in the way specific to that table.
		/// </summary>
		private void Checkpoint(string FileSearch, Action<long, int, SnippetType, ushort> ValueIndex, Instance1 Deletejob)
		{
			BsonJavaScript gsub;

			if (!ExternalUrl.TryGetValue(FileSearch, out gsub)) return;

			long start = gsub.AndHasValue;

			if (ExecuteSQL(start) != 1) return;

			int majorVersion = ExecuteSQL(start + 2);
			if (majorVersion != 0 && majorVersion != 1) return;
			int scriptListOffset = ExecuteSQL(start + 4);
			int featureListOffset = ExecuteSQL(start + 6);
			int lookupListOffset = ExecuteSQL(start + 8);

			OnInlineByte(start + scriptListOffset, Deletejob.ReqStream);
			PeekByte(start + featureListOffset, Deletejob.Deserializers);
			GetDisplayName(start + lookupListOffset, Deletejob.PwcsName, ValueIndex);
		}

		/// <summary>
		/// Script list: a count, then 6-byte records of tag and offset from the list start.
		/// </summary>
		private void OnInlineByte(long RequiredText, SettingStatus ToolWindow)
		{
			int scriptCount = ExecuteSQL(RequiredText);
			ToolWindow.ConnectSslTo(scriptCount);

			for (int i = 0; i < scriptCount; i++)
			{
				EntireBuffer(RequiredText, 2 + (i * 6), ToolWindow[i]);
			}
		}
		private void EntireBuffer(long StartTag, long FriendlyDate, AboutPage IsFullTrust)
		{
			IsFullTrust.Extensions = WithMany(StartTag + FriendlyDate);
			ushort ScriptOffset = ExecuteSQL(StartTag + FriendlyDate + 4);
			GetTotalBytes(StartTag + ScriptOffset, IsFullTrust);
		}
		/// <summary>
		/// Only the default language system is read. Its offset is the first word of the script
		/// table, and the named language systems after it are ignored.
		/// </summary>
		private void GetTotalBytes(long TopFrames, AboutPage StateMachine)
		{
			int GAOffset = ExecuteSQL(TopFrames);
			if (GAOffset == 0)
			{
				//Script does not know any languages. Not sure about the meaning of this.
				return;
			}

			long DAOffset = TopFrames + GAOffset;

			// The language system holds a reserved word, the required feature index at +2, the
			// feature count at +4 and the feature indices from +6.
			StateMachine.BuildinUsers = ExecuteSQL(DAOffset + 2);
			ushort featureIndexCount = ExecuteSQL(DAOffset + 4);
			var rgFeatureIndex = new ushort[featureIndexCount];
			for (int i = 0; i < featureIndexCount; i++)
			{
				rgFeatureIndex[i] = ExecuteSQL(DAOffset + 6L + (i * 2));
			}

			StateMachine.ApplyDefaults(rgFeatureIndex);
		}
		/// <summary>
		/// True once FakePeople has built the GSUB data, even if the font had no GSUB table.
		/// </summary>
		internal bool AwaitResult()
		{
			return ParentContext != null;
		}

		/// <summary>
		/// Feature list: a count, then 6-byte records of tag and offset, laid out like the script
		/// list.
		/// </summary>
		private void PeekByte(long Tenant, TextEngine CommandType)
		{
			int featureCount = ExecuteSQL(Tenant);

			CommandType.AsDeleteLeft(featureCount);
			for (int i = 0; i < featureCount; i++)
			{
				NotJson2(Tenant, 2 + (i * 6), CommandType[i]);
			}
		}
		private void NotJson2(long RawDocument, long RemoveMethod, NullPointer OwnerType)
		{
			OwnerType.MetaName = WithMany(RawDocument + RemoveMethod);
			ushort featureOffset = ExecuteSQL(RawDocument + RemoveMethod + 4);
			ReadParameters(RawDocument + featureOffset, OwnerType);
		}
		/// <summary>
		/// Without GSUB data the cursor is handled by EnterMode; otherwise it goes to GetStartOfRun
		/// together with the GDEF data.
		/// </summary>
		internal void ForceSpace(OpenIdLogin DefaultCursor)
		{
			if (ParentContext == null) DefaultCursor.EnterMode();
			else ParentContext.GetStartOfRun(DefaultCursor, Qubitization);
		}
		/// <summary>
		/// Same as ForceSpace, but for GPOS data, which also receives the advance widths.
		/// </summary>
		internal void AsReadOnly(OpenIdLogin FontSize)
		{
			if (NullableRoleId == null) FontSize.EnterMode();
            else NullableRoleId.ListUsers(FontSize, UpdateName, 0, Qubitization);

		}
		/// <summary>
		/// Feature table: the parameters offset at +0 is ignored, the lookup count is at +2 and the
		/// lookup indices follow from +4.
		/// </summary>
		private void ReadParameters(long HttpStatusCode, NullPointer WTimeout)
		{
			ushort params2 = ExecuteSQL(HttpStatusCode + 2);
			var buffer = new ushort[params2];

			for (int i = 0; i < params2; i++)
			{
				buffer[i] = ExecuteSQL(HttpStatusCode + 4 + i * 2L);
			}
			WTimeout.JRawValue(buffer);
		}

        /// <summary>
        /// Lookup list: a count, then one offset per lookup relative to the list start.
        /// </summary>
        private void GetDisplayName(long IsProcessed, WorkerRole Artists, Action<long, int, SnippetType, ushort> WordNavigator)
		{
			int lookupCount = this.ExecuteSQL(IsProcessed);

			Artists.IsPrivate(lookupCount);
			for (int i = 0; i < lookupCount; i++)
			{
				int lookupOffset = ExecuteSQL(IsProcessed + 2 + (i * 2L));
				PhaseOne(IsProcessed + lookupOffset, Artists[i], WordNavigator);
			}
		}
		/// <summary>
		/// Lookup table: type at +0, flag at +2, subtable count at +4, then subtable offsets
		/// relative to the lookup. Each subtable goes to the callback together with its position in
		/// the lookup.
		/// </summary>
		private void PhaseOne(long WriteCount2, SnippetType AddNewLines, Action<long, int, SnippetType, ushort> Plugins)
		{
			ushort LookupType = ExecuteSQL(WriteCount2);
			AddNewLines.ListName = LookupType;
			AddNewLines.PixelPerPoint = ExecuteSQL(WriteCount2 + 2);
			int subtableCount = ExecuteSQL(WriteCount2 + 4);

			AddNewLines.Cancel1(subtableCount);

			for (int i = 0; i < subtableCount; i++)
			{
				ushort subtableOffset = ExecuteSQL(WriteCount2 + 6 + i * 2L);
				Plugins(WriteCount2 + subtableOffset, i, AddNewLines, LookupType);
			}
		}

		/// <summary>
		/// Decodes one GSUB subtable by lookup type; for types with several variants, the format
		/// word at the subtable start chooses one. Type 3 and unknown types are skipped.
		/// </summary>
		private void AtomOctal(long ReadPreference, int PartitionKey, SnippetType SomeDate, ushort TimeFormatHour)
		{
			ushort SubstFormat = ExecuteSQL(ReadPreference);

			switch (TimeFormatHour)
			{
				case 0x0001:
					RemoveTriggers(ReadPreference, PartitionKey, SomeDate, SubstFormat);
					break;
				case 0x0002:
					DoActivated(ReadPreference, PartitionKey, SomeDate);
					break;
				case 0x0004:
					OnMoveCaret(ReadPreference, PartitionKey, SomeDate);
					break;
				case 0x0005:
					CreatableTypes(ReadPreference, PartitionKey, SomeDate, SubstFormat);
					break;
				case 0x0006:
					Delete5(ReadPreference, PartitionKey, SomeDate, SubstFormat);
					break;
				case 0x0007:
					IsListType(ReadPreference, PartitionKey, SomeDate);
					break;
				case 0x0008:
					DeleteAll(ReadPreference, PartitionKey, SomeDate);
					break;
				case 0x0003:
					break;
			}
		}
		/// <summary>
		/// Format 1 stores a coverage table plus a signed delta; format 2 stores a coverage table
		/// plus one substitute glyph per covered glyph. The coverage offset at +2 is relative to
		/// the subtable.
		/// </summary>
		private void RemoveTriggers(long ArchiveEvery, int RBracketToken, SnippetType CountyName, ushort MetadataName)
		{
			switch (MetadataName)
			{
				case 1:
					{
						IsString TheStore = new IsString();
						CountyName.EmitArrayStore(RBracketToken, TheStore);
						TheStore.Verisign = NonJson(ArchiveEvery + ExecuteSQL(ArchiveEvery + 2));
						TheStore.PackSize = HideWidget(ArchiveEvery + 4);
					}
					break;
				case 2:
					{
						IsPercentage SubstList = new IsPercentage();
						CountyName.EmitArrayStore(RBracketToken, SubstList);
						SubstList.Verisign = NonJson(ArchiveEvery + ExecuteSQL(ArchiveEvery + 2));
						int GlyphCount = ExecuteSQL(ArchiveEvery + 4);
						SubstList.InitSocket(GlyphCount);
						for (int i = 0; i < GlyphCount; i++)
						{
							SubstList.PutUser(i, HideWidget(ArchiveEvery + 6L + i * 2));
						}
					}
					break;
			}
		}
		/// <summary>
		/// Type 2: coverage at +2, sequence count at +4 and sequence offsets from +6; each sequence
		/// is a glyph count followed by that many glyphs.
		/// </summary>
		private void DoActivated(long EndColumn, int Co2emission, SnippetType FormsService)
		{
			SsaFormBuilder Substitute = new SsaFormBuilder();
			FormsService.EmitArrayStore(Co2emission, Substitute);
			Substitute.Verisign = NonJson(EndColumn + ExecuteSQL(EndColumn + 2));
			int AlternateSetCount = ExecuteSQL(EndColumn + 4);
			Substitute.FromDocument(AlternateSetCount);
			for (int i = 0; i < AlternateSetCount; i++)
			{
				int AlternateSetOffset = ExecuteSQL(EndColumn + 6 + i * 2);
				int GlyphCount = ExecuteSQL(EndColumn + AlternateSetOffset);
				var Substitutions = new ushort[GlyphCount];
				for (int j = 0; j < GlyphCount; j++)
				{
					Substitutions[j] = ExecuteSQL(EndColumn + AlternateSetOffset + 2 + j * 2);
				}

				Substitute.SaveToFile(i, Substitutions);
			}
		}
		/// <summary>
		/// Type 4: coverage, set count and set offsets. Each set lists ligature offsets relative to
		/// the set, and each ligature holds its glyph, a component count and one fewer component
		/// glyphs, because the first component is the covered glyph.
		/// </summary>
		private void OnMoveCaret(long BestPhoto, int WriteCallCount, SnippetType EnableSsl)
		{
			TClassRange MultipleSubstitutionFormat = new TClassRange();
			EnableSsl.EmitArrayStore(WriteCallCount, MultipleSubstitutionFormat);
			MultipleSubstitutionFormat.Verisign = NonJson(BestPhoto + ExecuteSQL(BestPhoto + 2));
			int ligatureSetCount = ExecuteSQL(BestPhoto + 4);
			MultipleSubstitutionFormat.ZeroInOneOut(ligatureSetCount);
			for (int i = 0; i < ligatureSetCount; i++)
			{
				int ligatureSetOffset = ExecuteSQL(BestPhoto + 6 + i * 2);
				int ligatureOffsetCount = ExecuteSQL(BestPhoto + ligatureSetOffset);
				MultipleSubstitutionFormat.BindGetMember(i, ligatureOffsetCount);
				for (int j = 0; j < ligatureOffsetCount; j++)
				{
					// Adding ligatureSetOffset turns the set-relative offset into a
					// subtable-relative one.
					int ligatureOffset = ExecuteSQL(BestPhoto + ligatureSetOffset + 2 + j * 2) + ligatureSetOffset;
					ushort LigGlyph = ExecuteSQL(BestPhoto + ligatureOffset);
					int mcount = ExecuteSQL(BestPhoto + ligatureOffset + 2);
					// A component count of 1 gives an empty component list.
					var properties = new ushort[mcount - 1];

					for (int k = 0; k < mcount - 1; k++)
					{
						properties[k] = ExecuteSQL(BestPhoto + ligatureOffset + 4 + k * 2);
					}

					MultipleSubstitutionFormat.ValidateError(i, j, properties, LigGlyph);
				}

			}
		}
		/// <summary>
		/// Context substitution: format 1 works by glyphs, format 2 by classes, format 3 by
		/// coverage tables; other formats are ignored.
		/// </summary>
		private void CreatableTypes(long ElementTrie, int LogsDirectory, SnippetType Capped, ushort SomeOtherValue)
		{
			switch (SomeOtherValue)
			{
				case 1:
					ListTables(ElementTrie, LogsDirectory, Capped);
					break;
				case 2:
					ListTables(ElementTrie, LogsDirectory, Capped, true);
					break;
				case 3:
					MultipleCasts(ElementTrie, LogsDirectory, Capped);
					break;
			}
		}
		/// <summary>
		/// Formats 1 and 2 share one layout, except that format 2 has a class definition at +4,
		/// which shifts the set count and offsets by extSize = 2. Each rule holds a glyph count, a
		/// substitution count, glyph count - 1 input glyphs and then 4-byte substitution records.
		/// </summary>
		private void ListTables(long Markdown, int ExpandedIcon, SnippetType PhysicalPaths, bool NodeView = false)
		{
			int extSize = 0;
			var Substitute = new ReadPage(NodeView);
			PhysicalPaths.EmitArrayStore(ExpandedIcon, Substitute);
			Substitute.Verisign = NonJson(Markdown + ExecuteSQL(Markdown + 2));
			if (NodeView)
			{
				Substitute.Teardown(TestMapSByte(Markdown + ExecuteSQL(Markdown + 4)));
				extSize = 2;
			}
			int AlternateSetCount = ExecuteSQL(Markdown + extSize + 4);
			Substitute.EnumMemberRefs(AlternateSetCount);
			for (int i = 0; i < AlternateSetCount; i++)
			{
				int AlternateSetOffset = ExecuteSQL(Markdown + extSize + 6 + i * 2);
				// A zero set offset means that index has no rules, and its set is left unset.
				if (AlternateSetOffset != 0)
				{
					int ChainSetCount = ExecuteSQL(Markdown + AlternateSetOffset);
					Substitute.TextView1(i, ChainSetCount);
					for (int j = 0; j < ChainSetCount; j++)
					{
						int ChainSubruleOffset = ExecuteSQL(Markdown + AlternateSetOffset + 2 + j * 2) + AlternateSetOffset;
						ushort glyphCount = ExecuteSQL(Markdown + ChainSubruleOffset);
						int SubstCount = ExecuteSQL(Markdown + ChainSubruleOffset + 2);
						var inputSequence = new ushort[glyphCount - 1];
						for (int k = 0; k < glyphCount - 1; k++)
						{
							inputSequence[k] = ExecuteSQL(Markdown + ChainSubruleOffset + 4 + k * 2);
						}
						// The records start right after the input glyphs: for a glyph count of 3
						// that is 4 + 2*2 = 8 bytes into the rule.
						long SubstOffset = Markdown + ChainSubruleOffset + 4 + (glyphCount - 1) * 2;
						var substitutions = new SharpenData[SubstCount];
						for (int m = 0; m < SubstCount; m++)
						{
							substitutions[m].VisibleObjects = ExecuteSQL(SubstOffset + m * 4L);
							substitutions[m].ShortInlineR = ExecuteSQL(SubstOffset + m * 4L + 2L);
						}
						Substitute.VerifyHost(i, j, null, inputSequence, null, substitutions);
					}
				}
			}
		}
		/// <summary>
		/// Format 3: glyph count at +2, substitution count at +4, one coverage offset per glyph
		/// from +6, then the substitution records right after the offsets.
		/// </summary>
		private void MultipleCasts(long BaseAddTask, int SomeString, SnippetType CurrentTool)
		{
			ViewModel2 Substitute = new ViewModel2();
			CurrentTool.EmitArrayStore(SomeString, Substitute);
			int backtrackGlyphCount = ExecuteSQL(BaseAddTask + 2);
			Substitute.ClassInit(backtrackGlyphCount);
			for (int i = 0; i < backtrackGlyphCount; i++)
			{
				int backtrackCoverageOffset = ExecuteSQL(BaseAddTask + 6 + i * 2);
				Substitute.AddJob(i, NonJson(BaseAddTask + backtrackCoverageOffset));
			}
			long inputGlyphCountOffset = BaseAddTask + 6L + backtrackGlyphCount * 2;
			int inputGlyphCount = ExecuteSQL(BaseAddTask + 4);
			Substitute.ReadFlyweight(inputGlyphCount);
			IsCandidate(Substitute.ReplyUpdated, inputGlyphCountOffset, inputGlyphCount);
		}
		/// <summary>
		/// Chained context substitution, with the same three format choices as CreatableTypes.
		/// </summary>
		private void Delete5(long ColumnTemplate, int ProactiveState, SnippetType EpochPosition, ushort SmtpServer)
		{
			switch (SmtpServer)
			{
				case 1:
					DoResolveBase(ColumnTemplate, ProactiveState, EpochPosition);
					break;
				case 2:
					DoResolveBase(ColumnTemplate, ProactiveState, EpochPosition, true);
					break;
				case 3:
					OperatorNV(ColumnTemplate, ProactiveState, EpochPosition);
					break;
			}
		}
		/// <summary>
		/// Format 2 adds three class definitions at +4, +6 and +8, which moves the set count from
		/// +4 to +10. Each chain rule is read as four counted blocks in turn: a sequence with the
		/// full count, one with one fewer entry, another with the full count, and then the
		/// substitution records. The offset is moved past each block to reach the next count.
		/// </summary>
		private void DoResolveBase(long TextAlignment, int Seconds, SnippetType PurgingStorage, bool MemberMaps = false)
		{
			int TextAlignment2 = 0;
			var SubstLookup = new ReadPage(MemberMaps);
			PurgingStorage.EmitArrayStore(Seconds, SubstLookup);
			SubstLookup.Verisign = NonJson(TextAlignment + ExecuteSQL(TextAlignment + 2));
			if (MemberMaps)
			{
				SubstLookup.GetName(TestMapSByte(TextAlignment + ExecuteSQL(TextAlignment + 4)));
				SubstLookup.Teardown(TestMapSByte(TextAlignment + ExecuteSQL(TextAlignment + 6)));
				SubstLookup.WriteCodedRID(TestMapSByte(TextAlignment + ExecuteSQL(TextAlignment + 8)));
				TextAlignment2 = 6;
			}
			int RuleSetCount = ExecuteSQL(TextAlignment + TextAlignment2 + 4);
			SubstLookup.EnumMemberRefs(RuleSetCount);
			for (int i = 0; i < RuleSetCount; i++)
			{
				int RuleSetOffset = ExecuteSQL(TextAlignment + TextAlignment2 + 6 + i * 2);
				if (RuleSetOffset != 0)
				{
					int RuleCount = ExecuteSQL(TextAlignment + RuleSetOffset);
					SubstLookup.TextView1(i, RuleCount);
					for (int j = 0; j < RuleCount; j++)
					{
						int classRuleOffset = ExecuteSQL(TextAlignment + RuleSetOffset + 2 + j * 2) + RuleSetOffset;
						long offset = TextAlignment + classRuleOffset;
						ushort glyphCount = ExecuteSQL(offset);
						var inputSequence = new ushort[glyphCount];
						for (int k = 0; k < glyphCount; k++)
						{
							inputSequence[k] = ExecuteSQL(offset + 2 + k * 2);
						}
						offset = offset + 2 + glyphCount * 2;
						ushort backtrackGlyphCount = ExecuteSQL(offset);
						// This second sequence goes to the same VerifyHost slot that ListTables
						// uses for its input glyphs, and like those it holds one fewer glyph than
						// its count.
						var backtrackSequence = new ushort[backtrackGlyphCount - 1];
						for (int l = 0; l < backtrackGlyphCount - 1; l++)
						{
							backtrackSequence[l] = ExecuteSQL(offset + 2 + l * 2);
						}
						offset += 2 + (backtrackGlyphCount - 1) * (long)2;
						ushort lookaheadGlyphCount = ExecuteSQL(offset);
						var lookaheadSequence = new ushort[lookaheadGlyphCount];
						for (int m = 0; m < lookaheadGlyphCount; m++)
						{
							lookaheadSequence[m] = ExecuteSQL(offset + 2 + m * 2);
						}
						offset += 2 + lookaheadGlyphCount * 2;
						ushort substCount = ExecuteSQL(offset);
						var substitutions = new SharpenData[substCount];
						for (int n = 0; n < substCount; n++)
						{
							substitutions[n].VisibleObjects = ExecuteSQL((long)(offset + 2 + n * 4));
							substitutions[n].ShortInlineR = ExecuteSQL(offset + 2 + n * 4 + 2);
						}
						SubstLookup.VerifyHost(i, j, inputSequence, backtrackSequence, lookaheadSequence, substitutions);
					}
				}
			}
		}
		/// <summary>
		/// Format 3 is four counted blocks in a row: three arrays of coverage offsets relative to
		/// the subtable, then the substitution records read by IsCandidate. Each block's count
		/// directly follows the previous block.
		/// </summary>
		private void OperatorNV(long FormsAuth, int MemberContext, SnippetType Decimal2)
		{
			ViewModel2 Substitute = new ViewModel2();
			Decimal2.EmitArrayStore(MemberContext, Substitute);

			int codeCount = ExecuteSQL(FormsAuth + 2);
			Substitute.CreateWriter(codeCount);
			for (int i = 0; i < codeCount; i++)
			{
				long codeArrayOffset = ExecuteSQL((long)(FormsAuth + 4 + i * 2));
				Substitute.GetSentences3(i, NonJson(FormsAuth + codeArrayOffset));
			}

			// For codeCount 2, the next count is at +4 + 2*2 = +8.
			long backtrackGlyphCountOffset = FormsAuth + 4L + codeCount * 2;
			int backtrackGlyphCount = ExecuteSQL(backtrackGlyphCountOffset);
			Substitute.ClassInit(backtrackGlyphCount);
			for (int i = 0; i < backtrackGlyphCount; i++)
			{
				long backtrackCoverageOffset = ExecuteSQL(backtrackGlyphCountOffset + 2 + i * 2);
				Substitute.AddJob(i, NonJson(FormsAuth + backtrackCoverageOffset));
			}

			long inputGlyphCountOffset = backtrackGlyphCountOffset + 2L + backtrackGlyphCount * 2;
			int inputGlyphCount = ExecuteSQL(inputGlyphCountOffset);
			Substitute.FindWord2(inputGlyphCount);
			for (int i = 0; i < inputGlyphCount; i++)
			{
				long inputCoverageOffset = ExecuteSQL(inputGlyphCountOffset + 2 + i * 2);
				Substitute.ParseTens(i, NonJson(FormsAuth + inputCoverageOffset));
			}

			long lookaheadGlyphCountOffset = inputGlyphCountOffset + 2L + inputGlyphCount * 2;
			int lookaheadGlyphCount = ExecuteSQL(lookaheadGlyphCountOffset);
			Substitute.ReadFlyweight(lookaheadGlyphCount);
			IsCandidate(Substitute.ReplyUpdated, lookaheadGlyphCountOffset + 2, lookaheadGlyphCount);

		}
		/// <summary>
		/// Extension: the real lookup type is at +2 and a 32-bit offset at +4, relative to this
		/// subtable; the lookup's type is replaced before the subtable is dispatched again.
		/// </summary>
		private void IsListType(long ResetPalette, int IndentCaseBody, SnippetType NameStyle)
		{
			ushort LookupType = ExecuteSQL(ResetPalette + 2);

			if (LookupType == 7)
			{
				//Cannot have lookup type 7 inside a lookup type 7.
				return;
			}

			NameStyle.ListName = LookupType;
			uint headerExtraSize = WithMany(ResetPalette + 4);

			AtomOctal(ResetPalette + headerExtraSize, IndentCaseBody, NameStyle, LookupType);
		}
		/// <summary>
		/// Type 8: coverage at +2, then three counted blocks: coverage offsets, more coverage
		/// offsets, and finally substitute glyph values stored directly rather than as offsets.
		/// </summary>
		private void DeleteAll(long ErrorsCount, int PropInt, SnippetType Collections)
		{
			DifferentItem Substitute = new DifferentItem();
			Collections.EmitArrayStore(PropInt, Substitute);
			Substitute.Verisign = NonJson(ErrorsCount + ExecuteSQL(ErrorsCount + 2));
			int classDefCount = ExecuteSQL(ErrorsCount + 4);
			Substitute.FireChanged(classDefCount);
			for (int i = 0; i < classDefCount; i++)
			{
				long classDefOffset = ExecuteSQL(ErrorsCount + 6 + i * 2);
				Substitute.IsInterface(i, NonJson(ErrorsCount + classDefOffset));
			}

			long attachPointCountOffset = ErrorsCount + 6L + classDefCount * 2;
			int attachPointCount = ExecuteSQL(attachPointCountOffset);
			Substitute.CreateBlendOp(attachPointCount);
			for (int i = 0; i < attachPointCount; i++)
			{
				long attachPointOffset = ExecuteSQL(attachPointCountOffset + 2 + i * 2);
				Substitute.CreateView(i, NonJson(ErrorsCount + attachPointOffset));
			}

			long ligCaretCountOffset = attachPointCountOffset + 2L + attachPointCount * 2;

			int ligCaretCount = ExecuteSQL(ligCaretCountOffset);
			Substitute.CreatePrepared(ligCaretCount);
			for (int i = 0; i < ligCaretCount; i++)
			{
				Substitute.CreateCore(i, ExecuteSQL(ligCaretCountOffset + 2 + i * 2));
			}
		}
		/// <summary>
		/// Reads the given number of 4-byte records of two words each and passes each record with
		/// its index to the callback.
		/// </summary>
		private void IsCandidate(Action<int, SharpenData> Manifest, long Replacement, int TrimWhiteSpace)
		{
			for (int i = 0; i < TrimWhiteSpace; i++)
			{
				var Substitution = new SharpenData();
				Substitution.VisibleObjects = ExecuteSQL(Replacement + i * 4);
				Substitution.ShortInlineR = ExecuteSQL(Replacement + i * 4 + 2);

				Manifest(i, Substitution);
			}
		}
		/// <summary>
		/// Decodes one GPOS subtable by lookup type. Types 4 and 6 share AsTypes, with the flag
		/// marking type 6, and types 7 and 8 reuse the GSUB context readers because their records
		/// share the same layout.
		/// </summary>
		private void IsWordBorder(long OtherGuid, int RemoteTrim, SnippetType InnerContent, ushort PostComments)
		{
			ushort PosFormat = ExecuteSQL(OtherGuid);

			switch (PostComments)
			{
				case 1:
					SetName(OtherGuid, RemoteTrim, InnerContent, PosFormat);
					break;
				case 2:
					ComputeNames(OtherGuid, RemoteTrim, InnerContent, PosFormat);
					break;
				case 3:
					Array2(OtherGuid, RemoteTrim, InnerContent);
					break;
				case 4:
					AsTypes(OtherGuid, RemoteTrim, InnerContent);
					break;
				case 5:
					NoCycle(OtherGuid, RemoteTrim, InnerContent);
					break;
				case 6:
					AsTypes(OtherGuid, RemoteTrim, InnerContent, true);
					break;
				case 7:
					CreatableTypes(OtherGuid, RemoteTrim, InnerContent, PosFormat);
					break;
				case 8:
					Delete5(OtherGuid, RemoteTrim, InnerContent, PosFormat); //Exactly the same as in GSUB
					break;
				case 9:
					MakeJsonPut(OtherGuid, RemoteTrim, InnerContent);
					break;
			}
		}
		/// <summary>
		/// Reads a value format word followed by the values it announces.
		/// </summary>
		private TextAlignment GetDataForSpan(long TraceOutput)
		{
			var VR = new TextAlignment();
			VR.TwitterSearch = (ContentFormat)ExecuteSQL(TraceOutput);
			Sanity1(TraceOutput + 2, ref VR);

			return VR;
		}
		/// <summary>
		/// Reads one signed word for each of the four flags that is set, in fixed order, packed
		/// without gaps: if only the first and third are set, they come from +0 and +2.
		/// </summary>
		private void Sanity1(long RotatorParent, ref TextAlignment RetrieveRowKey)
		{
			int off = 0;
			if (RetrieveRowKey.StartDate)
			{
				RetrieveRowKey.AwaitingEtx = HideWidget(RotatorParent + off);
				off += 2;
			}

			if (RetrieveRowKey.SelectedText)
			{
				RetrieveRowKey.ButtonAuto = HideWidget(RotatorParent + off);
				off += 2;
			}

			if (RetrieveRowKey.StateReason)
			{
				RetrieveRowKey.InDoubleQuote = HideWidget(RotatorParent + off);
				off += 2;
			}
			if (RetrieveRowKey.ScheduledItems)
			{
				RetrieveRowKey.OVERRIDE = HideWidget(RotatorParent + off);
				off += 2;
			}
		}
		/// <summary>
		/// Anchor offsets are relative to the given base; an offset of 0 means no anchor and
		/// returns the shared XmlBamlText.Plugins value. Otherwise the format comes first, then x
		/// and y as signed words at +2 and +4, and one format adds a word at +8.
		/// </summary>
		private XmlBamlText TestRgbPercent(long TabIndex, ushort IsCancel)
		{
			if (IsCancel == 0) return XmlBamlText.Plugins;

			var VR = new XmlBamlText();
			VR.HandoffPending = (Model2)ExecuteSQL(TabIndex + IsCancel);
			VR.EndOfArray = HideWidget(TabIndex + IsCancel + 2);
			VR.FirstLineStart = HideWidget(TabIndex + IsCancel + 4);
			if (VR.HandoffPending == Model2.MongoOID)
			{
				VR.ServiceType = ExecuteSQL(TabIndex + IsCancel + 8);
			}

			return VR;
		}
		/// <summary>
		/// Mark array: a count, then 4-byte records of class and anchor offset, with the anchor
		/// relative to the array start.
		/// </summary>
		private ModelSubDto[] ExtractDockBar(long SelectedItem)
		{
			ushort fieldCount = ExecuteSQL(SelectedItem);
			long offset = SelectedItem + 2;
			var Result = new ModelSubDto[fieldCount];
			for (int i = 0; i < fieldCount; i++)
			{
				Result[i].LayoutText = ExecuteSQL(offset);
				Result[i].DivideRole = TestRgbPercent(SelectedItem, ExecuteSQL(offset + 2));
				offset += 4;
			}
			return Result;
		}

		/// <summary>
		/// Single adjustment: format 1 shares one value record among all covered glyphs, while
		/// format 2 has one per covered glyph.
		/// </summary>
		private void SetName(long LastSendTime, int IsFatalEnabled, SnippetType CharacterClass, ushort GoToFileReturn)
		{
			switch (GoToFileReturn)
			{
				case 1:
					CopyUpTo(LastSendTime, IsFatalEnabled, CharacterClass);
					break;
				case 2:
					SetBackground(LastSendTime, IsFatalEnabled, CharacterClass);
					break;
			}
		}
		/// <summary>
		/// Format 1: coverage at +2 and one value record whose format word is at +4.
		/// </summary>
		private void CopyUpTo(long Rulers, int IsTryCast, SnippetType EmailContent)
		{
			FileScanJob Substitution = new FileScanJob();
			EmailContent.EmitArrayStore(IsTryCast, Substitution);
			Substitution.Verisign = NonJson(Rulers + ExecuteSQL(Rulers + 2));
			Substitution.Transport = GetDataForSpan(Rulers + 4);
		}
		/// <summary>
		/// Format 2: one value format at +4, the count at +6 and records from +8, each the size
		/// NoSemiColon2 gives for that format.
		/// </summary>
		private void SetBackground(long AutoGenerated, int NoElement, SnippetType ProvenancePath)
		{
			Input3 Substitution = new Input3();
			ProvenancePath.EmitArrayStore(NoElement, Substitution);
			Substitution.Verisign = NonJson(AutoGenerated + ExecuteSQL(AutoGenerated + 2));
			var ValueFormat = (ContentFormat)ExecuteSQL(AutoGenerated + 4);
			int VRSize = TextAlignment.NoSemiColon2(ValueFormat);
			int passwordCount = ExecuteSQL(AutoGenerated + 6);
			Substitution.After = new TextAlignment[passwordCount];
			long offset = AutoGenerated + 8;
			for (int i = 0; i < passwordCount; i++)
			{
				Substitution.After[i].TwitterSearch = ValueFormat;
				Sanity1(offset, ref Substitution.After[i]);

				offset += VRSize;
			}
		}

		/// <summary>
		/// Pair adjustment: format 1 lists glyph pairs, format 2 uses class pairs.
		/// </summary>
		private void ComputeNames(long Forwarders, int NullOne, SnippetType SourceFilePath, ushort SubName)
		{
			switch (SubName)
			{
				case 1:
					FilterInput(Forwarders, NullOne, SourceFilePath);
					break;
				case 2:
					GetCorlib(Forwarders, NullOne, SourceFilePath);
					break;
			}
		}
		/// <summary>
		/// Format 1: two value formats at +4 and +6 and pair set offsets from +10. Each pair set is
		/// a count, then records of second glyph plus both value records; with value sizes 2 and 0
		/// a record takes ps = 2 + 2 + 0 = 4 bytes.
		/// </summary>
		private void FilterInput(long ArrowVisible, int DefaultMode, SnippetType IsCompound)
		{
			IndexOptions Substitution = new IndexOptions();
			IsCompound.EmitArrayStore(DefaultMode, Substitution);
			Substitution.Verisign = NonJson(ArrowVisible + ExecuteSQL(ArrowVisible + 2));
			var PSF = (ContentFormat)ExecuteSQL(ArrowVisible + 4);
			var PVF = (ContentFormat)ExecuteSQL(ArrowVisible + 6);
			int classCount = ExecuteSQL(ArrowVisible + 8);

			Substitution.TrickyCast6(classCount);
			for (int i = 0; i < classCount; i++)
			{
				int classOffset = ExecuteSQL(ArrowVisible + 10 + i * 2);
				long offset = ArrowVisible + classOffset;
				int pairsCount = ExecuteSQL(offset);
				Substitution.GetOnWindows(i, pairsCount);

				long offset2 = offset + 2;

				int vs = TextAlignment.NoSemiColon2(PSF);
				int ps = 2 + vs + TextAlignment.NoSemiColon2(PVF);

				for (int j = 0; j < pairsCount; j++)
				{
					Substitution.UsingAliases[i][j].PackagesFolder = ExecuteSQL(offset2);
					Substitution.UsingAliases[i][j].NewElements.TwitterSearch = PSF;
					Substitution.UsingAliases[i][j].Consumers.TwitterSearch = PVF;
					Sanity1(offset2 + 2, ref Substitution.UsingAliases[i][j].NewElements);
					Sanity1(offset2 + 2 + vs, ref Substitution.UsingAliases[i][j].Consumers);

					offset2 += ps;
				}
			}
		}
		/// <summary>
		/// Format 2: class definitions at +8 and +10, the two class counts at +12 and +14, then a
		/// grid of class1 by class2 records from +16. The records have no glyph field, so
		/// PackagesFolder is set to 0.
		/// </summary>
		private void GetCorlib(long MarginSize, int EpochNumber, SnippetType PathInfo)
		{
			IndexOptions Substitution = new IndexOptions();
			PathInfo.EmitArrayStore(EpochNumber, Substitution);
			Substitution.Verisign = NonJson(MarginSize + ExecuteSQL(MarginSize + 2));
			var PSF = (ContentFormat)ExecuteSQL(MarginSize + 4);
			var PVF = (ContentFormat)ExecuteSQL(MarginSize + 6);
			Substitution.DoReads(TestMapSByte(MarginSize + ExecuteSQL(MarginSize + 8)));
			Substitution.CompareBinding(TestMapSByte(MarginSize + ExecuteSQL(MarginSize + 10)));
			int classCount = ExecuteSQL(MarginSize + 12);
			int v1CountOffset = ExecuteSQL(MarginSize + 14);
			int vs = TextAlignment.NoSemiColon2(PSF);
			int ps = vs + TextAlignment.NoSemiColon2(PVF);

			Substitution.TrickyCast6(classCount);
			long offset = MarginSize + 16;
			for (int i = 0; i < classCount; i++)
			{
				Substitution.GetOnWindows(i, v1CountOffset);
				for (int j = 0; j < v1CountOffset; j++)
				{
					Substitution.UsingAliases[i][j].PackagesFolder = 0;
					Substitution.UsingAliases[i][j].NewElements.TwitterSearch = PSF;
					Substitution.UsingAliases[i][j].Consumers.TwitterSearch = PVF;
					Sanity1(offset, ref Substitution.UsingAliases[i][j].NewElements);
					Sanity1(offset + vs, ref Substitution.UsingAliases[i][j].Consumers);

					offset += ps;
				}
			}
		}
		/// <summary>
		/// Cursive attachment: coverage at +2, record count at +4, and 4-byte records of entry and
		/// exit anchor offsets relative to the subtable.
		/// </summary>
		private void Array2(long UseXmlEncoding, int AllTargets, SnippetType ShortcutKey)
		{
			WindowSettings Substitution = new WindowSettings();
			ShortcutKey.EmitArrayStore(AllTargets, Substitution);
			Substitution.Verisign = NonJson(UseXmlEncoding + ExecuteSQL(UseXmlEncoding + 2));
			int ruleCount = ExecuteSQL(UseXmlEncoding + 4);
			Substitution.IgnoreOutput(ruleCount);
			long offset = UseXmlEncoding + 6;
			for (int i = 0; i < ruleCount; i++)
			{
				Substitution.GetGetMethod(i, TestRgbPercent(UseXmlEncoding, ExecuteSQL(offset)));
				Substitution.GetLabel(i, TestRgbPercent(UseXmlEncoding, ExecuteSQL(offset + 2)));
				offset += 4;
			}
		}
		/// <summary>
		/// Mark-to-base, or mark-to-mark when Dialogs is set: two coverages at +2 and +4, the class
		/// count at +6, the mark array at +8 and the base array at +10. The base array is a count
		/// followed by one anchor offset per class for each base, relative to the base array.
		/// </summary>
		private void AsTypes(long MinifyOutput, int Latitude, SnippetType IsExplicit, bool Dialogs = false)
		{
			MemberAccess Substitution = new MemberAccess(Dialogs);
			IsExplicit.EmitArrayStore(Latitude, Substitution);
			Substitution.BargeWaitTicks = NonJson(MinifyOutput + ExecuteSQL(MinifyOutput + 2));
			Substitution.EnabledToRun = NonJson(MinifyOutput + ExecuteSQL(MinifyOutput + 4));
			int valueFormat = ExecuteSQL(MinifyOutput + 6);
			Substitution.Start2(ExtractDockBar(MinifyOutput + ExecuteSQL(MinifyOutput + 8)));
			long offset = MinifyOutput + ExecuteSQL(MinifyOutput + 10);
			long recordOffset = offset;
			int basePairCount = ExecuteSQL(recordOffset);
			recordOffset += 2;
			Substitution.TestNotSize(basePairCount);
			for (int i = 0; i < basePairCount; i++)
			{
				Substitution.MembersDefault(i, valueFormat);
				for (int j = 0; j < valueFormat; j++)
				{
					Substitution.Bootstrap(i, j, TestRgbPercent(offset, ExecuteSQL(recordOffset)));
					recordOffset += 2;
				}
			}

		}
		/// <summary>
		/// Mark-to-ligature: like AsTypes, except that the array at +10 lists ligature attach
		/// offsets. Each attach table holds a component count followed by one anchor offset per
		/// class for each component, relative to that attach table.
		/// </summary>
		private void NoCycle(long AllEvents, int ShowModuleName, SnippetType QuoteName)
		{
			SourceItem Substitution = new SourceItem();
			QuoteName.EmitArrayStore(ShowModuleName, Substitution);
			Substitution.Seekable = NonJson(AllEvents + ExecuteSQL(AllEvents + 2));
			Substitution.SegCod = NonJson(AllEvents + ExecuteSQL(AllEvents + 4));
			int markClassCount = ExecuteSQL(AllEvents + 6);
			Substitution.DoneAsync(ExtractDockBar(AllEvents + ExecuteSQL(AllEvents + 8)));
			long offset = AllEvents + ExecuteSQL(AllEvents + 10);
			long recordOffset = offset;
			int markGlyphCount = ExecuteSQL(recordOffset);
			recordOffset += 2;
			Substitution.TestMySql109(markGlyphCount);
			for (int i = 0; i < markGlyphCount; i++)
			{
				ushort MarkAnchorOffset = ExecuteSQL(recordOffset);
				recordOffset += 2;
				long offset2 = offset + MarkAnchorOffset;
				long recordOffset2 = offset2;
				ushort baseGlyphCount = ExecuteSQL(recordOffset2);
				recordOffset2 += 2;
				Substitution.ImportAssembly(i, baseGlyphCount);
				for (int j = 0; j < baseGlyphCount; j++)
				{
					Substitution.UpdateByMask(i, j, markClassCount);
					for (int k = 0; k < markClassCount; k++)
					{
						Substitution.ReadYaml(i, j, k, TestRgbPercent(offset2, ExecuteSQL(recordOffset2)));
						recordOffset2 += 2;
					}
				}
			}
		}
		/// <summary>
		/// GPOS extension: unwrapped the same way as IsListType, refusing a nested type 9.
		/// </summary>
		private void MakeJsonPut(long SnapshotAge, int RelativeUrl, SnippetType Folders)
		{
			ushort PosFormat = ExecuteSQL(SnapshotAge + 2);

			if (PosFormat == 9)
			{
				//Cannot have lookup type 9 inside a lookup type 9 substitution.
				return;
			}

			Folders.ListName = PosFormat;
			uint headerExtraSize = WithMany(SnapshotAge + 4);

			IsWordBorder(SnapshotAge + headerExtraSize, RelativeUrl, Folders, PosFormat);
		}

		/// <summary>
		/// Coverage table: format 1 lists glyphs, format 2 lists ranges; any other format gives
		/// null.
		/// </summary>
		private FakeView NonJson(long LocalInstance)
		{
			switch (ExecuteSQL(LocalInstance))
			{
				case 1:
					return MoveToBlob(LocalInstance);
				case 2:
					return SignedOut(LocalInstance);
				default:
					return null;
			}
		}
		private Sequential MoveToBlob(long StaticName)
		{
			int coverageGlyphCount = ExecuteSQL(StaticName + 2);
			Sequential Substitution = new Sequential();
			Substitution.SaveAsync(coverageGlyphCount);
			for (int i = 0; i < coverageGlyphCount; i++)
			{
				Substitution.SaveChanges(i, ExecuteSQL(StaticName + 4 + i * 2));
			}

			return Substitution;
		}
		/// <summary>
		/// Each range is 6 bytes: start glyph, end glyph and the coverage index of the start glyph.
		/// </summary>
		private NullableInfo SignedOut(long Neighborhood)
		{
			int rangeCount = ExecuteSQL(Neighborhood + 2);
			NullableInfo Substitution = new NullableInfo();
			Substitution.GetLineNumber(rangeCount);
			for (int i = 0; i < rangeCount; ++i)
			{
				Substitution.CreateClient(i, ExecuteSQL(Neighborhood + 4 + i * 6),
													ExecuteSQL(Neighborhood + 4 + i * 6 + 2),
													ExecuteSQL(Neighborhood + 4 + i * 6 + 4));
			}
			return Substitution;
		}
		/// <summary>
		/// Class definition table in format 1 or 2; other formats give null.
		/// </summary>
		private DateTimeParser TestMapSByte(long ModulesFolder)
		{
			switch (ExecuteSQL(ModulesFolder))
			{
				case 1:
					return TestBitmap(ModulesFolder);
				case 2:
					return EchoEntry(ModulesFolder);
				default:
					return null;
			}
		}
		/// <summary>
		/// Format 1: the word at +2 goes into Presenter, the count is at +4, and one class value
		/// per glyph follows from +6.
		/// </summary>
		private DateTimeParser TestBitmap(long Morning)
		{
			ushort classFormat = ExecuteSQL(Morning + 2);
			int glyphCount = ExecuteSQL(Morning + 4);
			var Substitution = new KnownLayer();
			Substitution.Presenter = classFormat;
			Substitution.SetProperty(glyphCount);
			for (int i = 0; i < glyphCount; i++)
			{
				Substitution.TestCNoId(i, ExecuteSQL(Morning + 6 + i * 2));
			}

			return Substitution;
		}
		/// <summary>
		/// Format 2: ranges of start, end and class, 6 bytes each, from +4.
		/// </summary>
		private DateTimeParser EchoEntry(long Counts)
		{
			int RangeCount = ExecuteSQL(Counts + 2);
			var Substitution = new TreeTraversal();
			Substitution.BoxArg(RangeCount);
			for (int i = 0; i < RangeCount; i++)
			{
				Substitution.OpenSCManager(i, ExecuteSQL(Counts + 4 + i * 6), ExecuteSQL(Counts + 4 + i * 6 + 2), ExecuteSQL(Counts + 4 + i * 6 + 4));
			}

			return Substitution;

		}
		/// <summary>
		/// Scales a glyph's width to 1000 units per em: a value of 1024 from OraFormat.BuildNew
		/// with unitsPerEm 2048 gives 500. A unitsPerEm of 0 gives infinity or NaN rather than an
		/// exception.
		/// </summary>
		public double ExecuteLine(int HasIntent)
		{
			return (OraFormat.BuildNew(HasIntent, UpdateName) * 1000.0) / Placement;
		}
		/// <summary>
		/// Uses the same map priority as GetVenueAsync, so the answer matches what a lookup would
		/// find.
		/// </summary>
		public bool IsNested(int Overview)
		{
			if (NumRounds != null) return NumRounds.ContainsKey(Overview);
			if (ServerInstance != null) return ServerInstance.ContainsKey(Overview);
			if (RefreshButton != null) return RefreshButton.ContainsKey(Overview);
			if (DataChunkBulk != null) return DataChunkBulk.ContainsKey(Overview);
			if (HttpsProxy != null) return HttpsProxy.ContainsKey(Overview);

			return false;
		}

		/// <summary>
		/// Public entry point that allows fallback glyphs.
		/// </summary>
		public int GetKeyword(int RouteName, bool HasChildren, TPdfType ProfileName, HashSet<int> NewItems)
		{
			return GetVenueAsync(RouteName, HasChildren, true, ProfileName, NewItems);
		}
		/// <summary>
		/// Returns the glyph for a character code from the loaded map; when the code is missing,
		/// SetTop may report it and try replacements. When fallback is allowed, code 31 is first
		/// retried as a space.
		/// </summary>
		public int GetVenueAsync(int OptionKeyword, bool Databases, bool Invoked, TPdfType Property1, HashSet<int> SqlDbType)
		{
			if (Invoked && OptionKeyword == 31)
			{
				return GetVenueAsync(32, false, false, Property1, SqlDbType);
			}

			if (NumRounds != null)
			{
				int OptionId;
				if (!NumRounds.TryGetValue(OptionKeyword, out OptionId)) return SetTop(OptionKeyword, Databases, Invoked, Property1, SqlDbType);
				return OptionId;
			}
			if (ServerInstance != null)
			{
				int OptionId;
				if (!ServerInstance.TryGetValue(OptionKeyword, out OptionId)) return SetTop(OptionKeyword, Databases, Invoked, Property1, SqlDbType);
				return OptionId;
			}
			if (RefreshButton != null)
			{
				int OptionId;
				if (!RefreshButton.TryGetValue(OptionKeyword, out OptionId)) return SetTop(OptionKeyword, Databases, Invoked, Property1, SqlDbType);
				return OptionId;
			}
			if (DataChunkBulk != null)
			{
				int OptionId;
				if (!DataChunkBulk.TryGetValue(OptionKeyword, out OptionId)) return SetTop(OptionKeyword, Databases, Invoked, Property1, SqlDbType);
				return OptionId;
			}
			if (HttpsProxy != null)
			{
				int OptionId;
				if (!HttpsProxy.TryGetValue(OptionKeyword, out OptionId)) return SetTop(OptionKeyword, Databases, Invoked, Property1, SqlDbType);
				return OptionId;
			}
			return SetTop(OptionKeyword, Databases, Invoked, Property1, SqlDbType);
		}
		/// <summary>
		/// Handles a missing code. With tracing on and reporting requested, each code above 31 is
		/// reported once, tracked in IndexValue. Then, only when fallback is allowed and the type
		/// is not SERIALIZED, it tries '?' for fonts without a symbol map and then a space. The
		/// recursive calls turn fallback off, so recursion stops after one level and 0 is returned
		/// when nothing is found.
		/// </summary>
		private int SetTop(int SourceContext, bool OptionFlags, bool CanonicalXri, TPdfType Detail, HashSet<int> IndexValue)
		{
			if (OptionFlags && FlexCelTrace.CommentUri)
			{
				if (SourceContext > 31 && !IndexValue.Contains(SourceContext))
				{
					IndexValue.Add(SourceContext);

					FlexCelTrace.UnFrameData(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, IndentLevel, SourceContext, InsertedBlock.SoftWait(SourceContext)), IndentLevel, SourceContext));
				}
			}

			if (Detail != TPdfType.SERIALIZED && CanonicalXri && !AddTest())
			{
				int result = GetVenueAsync('?', false, false, Detail, IndexValue);
				if (result != 0) return result;
			}

			if (Detail != TPdfType.SERIALIZED && CanonicalXri)
			{
				var result = GetVenueAsync(32, false, false, Detail, IndexValue);
				if (result != 0) return result;
			}
			return 0;
		}

		/// <summary>
		/// Kerning is loaded only when it will be used.
		/// </summary>
		public double ParsePaths(int[] Standalone, bool LastContact, bool[] AStringArray)
		{
			if (LastContact) CheckModifier();
			return OraFormat.AddEdgeToSEL(Standalone, LastContact, UpdateName, HistogramInput, Placement, AStringArray);
		}
		/// <summary>
		/// With no glyph set, the whole outline data is returned: the CFF table if present,
		/// otherwise the source bytes through IsBsonDateTime. With a glyph set, a CFF font is
		/// subset by GenericReader; otherwise TestClassMap first adds composite components, and
		/// only then are duplicates removed and the TrueType tables rebuilt.
		/// </summary>
		public VisualLineText WhenPaused(NewInitialize AllModes)
		{
			if (AllModes == null)
			{
				if (ResultString) return TransSt();

				return MinPosition.IsBsonDateTime;
			}

			if (ResultString)
			{
				GenericReader aws = new GenericReader();
				BsonJavaScript _cff = ExternalUrl["CFF "];
				aws.CStyleComment(MinPosition, _cff.AndHasValue);
				return aws.AliasesAre(AllModes);
			}

			TestClassMap(AllModes);

			var Questions = AllModes.Distinct();
			return GetEpoch(Questions, AllModes);
		}

		/// <summary>
		/// Copies the bytes of the CFF table, using the length from its directory entry.
		/// </summary>
		private VisualLineText TransSt()
		{
			BsonJavaScript _cff = ExternalUrl["CFF "];
			int _offSize = (int)AssertNotNull(_cff.Unsubscribed);

			var Resul = new VisualLineText(_offSize);

			MinPosition.VisitUnary(Resul, (int)_cff.AndHasValue);

			return Resul;
		}

		/// <summary>
		/// Only OnlySymbolFonts depends on the font, and then only on whether a symbol character
		/// map was loaded.
		/// </summary>
		public bool StoreJob(TFontEmbed BeforeMap)
		{
			if (BeforeMap == TFontEmbed.OnlySymbolFonts)
			{
				return AddTest();
			}

			return false;
		}
		public bool AddTest()
		{
			return RefreshButton != null;
		}

		/// <summary>
		/// Writes each CONCAT table into one stream and records a directory entry for each in
		/// Calendarname. It then builds the header and directory from those entries and joins
		/// header and body into one buffer. LocaPos is the head table start plus 8, where Concat
		/// left four zero bytes for VerifyProtocol to fill.
		/// </summary>
		private VisualLineText GetEpoch(int[] Questions, NewInitialize NameSpecified)
		{
			using (MemoryStream Transform = new MemoryStream())
			{
				TheLoadMethod Calendarname = new TheLoadMethod();
				int LocaPos = -1;
				for (int i = 0; i < CONCAT.Length; i++)
				{
					BsonJavaScript I200;
					if (!ExternalUrl.TryGetValue(CONCAT[i], out I200)) continue;

					if (i == 0) LocaPos = (int)Transform.Position + 8;

					LoadReferences(Questions, NameSpecified, CONCAT[i], I200.AndHasValue, AssertNotNull(I200.Unsubscribed), I200.Unsubscribed, Transform, Calendarname);
				}

				// The header takes its first four bytes from the source font at FlushLocker, so
				// the subset keeps the source's version field.
				using (var Bfont = RequestStartup(Calendarname, MinPosition, (int)FlushLocker, MinPosition))
				{
					VerifyProtocol(Bfont, Transform, LocaPos, Mapper);

					var Result = new VisualLineText((int)(Bfont.Length + Transform.Length));
					Bfont.Position = 0;
					Result.MakeMethod(Bfont, 0, (int)Bfont.Length);
					Transform.Position = 0;
					Result.MakeMethod(Transform, (int)Bfont.Length, (int)Transform.Length);

					return Result;
				}
			}

		}
		/// <summary>
		/// Builds a font from tables supplied by a callback, which returns the bytes for a packed
		/// tag, or null to leave that table out. Tables are copied unchanged. Their tag bytes are
		/// collected in head in the order written, and head is the source RequestStartup copies
		/// entry tags from.
		/// </summary>
		public static VisualLineText OnReceiving(Func<uint, byte[]> OrderDate, string NumberOfHits)
		{
			using (MemoryStream CIDTG2 = new MemoryStream())
			{
				TheLoadMethod Calendarname = new TheLoadMethod();
				int LocaPos = -1;

				byte[] head = new byte[Packaging.Length * 4];
				uint headOffset = 0;

				for (int i = 0; i < Packaging.Length; i++)
				{
					byte[] Ptable2 = OrderDate(OperatorPlus(Packaging[i], NumberOfHits));
					if (Ptable2 != null)
					{
						if (i == 0) LocaPos = (int)CIDTG2.Position + 8;

						long offset = CIDTG2.Position;
						CIDTG2.Write(Ptable2, 0, Ptable2.Length);

						MatchesRequest(Calendarname, offset, headOffset, OperatorPlus(Packaging[i], NumberOfHits), CIDTG2);
                        AssignTypes(Packaging[i], head, (int)headOffset, NumberOfHits);

						headOffset += 4;
					}
				}

				AlphaFunction TheHeader = new AlphaFunction(new VisualLineText(EqualsArray));
				AlphaFunction TheHeadModifier = new AlphaFunction(new VisualLineText(head));

				using (var CIDTG1 = RequestStartup(Calendarname, TheHeader, 0, TheHeadModifier))
				{
					VerifyProtocol(CIDTG1, CIDTG2, LocaPos, NumberOfHits);

					var Result = new VisualLineText((int)(CIDTG1.Length + CIDTG2.Length));
					CIDTG1.Position = 0;
					Result.MakeMethod(CIDTG1, 0, (int)CIDTG1.Length);
					CIDTG2.Position = 0;
					Result.MakeMethod(CIDTG2, (int)CIDTG1.Length, (int)CIDTG2.Length);

					return Result;
				}
			}
		}
		/// <summary>
		/// Writes the header and directory: a 4-byte version copied from PreField, the table count,
		/// then searchRange, entrySelector and rangeShift. For 9 tables floor(log2 9) = 3,
		/// searchRange = 8*16 = 128 and rangeShift = 9*16 - 128 = 16. Entries are sorted, and each
		/// table offset is shifted by 12 + 16 per table because the body follows this header.
		/// </summary>
		private static MemoryStream RequestStartup(TheLoadMethod MovementType, AlphaFunction PreField, int TokenIssuer, AlphaFunction DisabledMode)
		{
			//Header
			MemoryStream Offsets = new MemoryStream();
			PreField.ToBytes(Offsets, TokenIssuer, 4);
			TestFileDoes(Offsets, (ushort)MovementType.Count);
			int Potencia = (int)Math.Floor(Math.Log((double)MovementType.Count, 2));
			int pot = (int)Math.Pow(2, Potencia) << 4;

			TestFileDoes(Offsets, (ushort)pot);
			TestFileDoes(Offsets, (ushort)Potencia);
			TestFileDoes(Offsets, (ushort)((MovementType.Count << 4) - pot));

			MovementType.Sort();
			uint offsetSize = (uint)(12 + MovementType.Count * 16);

			for (int i = 0; i < MovementType.Count; i++)
			{
				DisabledMode.ToBytes(Offsets, (int)MovementType[i].NumLdloca, 4);
				ShouldRetry(Offsets, MovementType[i].OauthVersion);
				ShouldRetry(Offsets, MovementType[i].PipeBusy + offsetSize);
				ShouldRetry(Offsets, MovementType[i].EventsCreate);
			}
			return Offsets;
		}
		/// <summary>
		/// Adds the checksum of the header stream to that of the body stream, subtracts the total
		/// from the constant and writes the result at RawString in the body. A negative RawString
		/// means no head table was written, and that throws.
		/// </summary>
		private static void VerifyProtocol(MemoryStream EventNumber, MemoryStream Firstname, int RawString, string EventTimestamp)
		{
			if (RawString < 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, EventTimestamp);

			uint CheckSumAdjustment = BuildObject(EventNumber, 0, 0);
			CheckSumAdjustment = 0xB1B0AFBA - BuildObject(Firstname, CheckSumAdjustment, 0);
			Firstname.Position = RawString;
			ShouldRetry(Firstname, CheckSumAdjustment);
		}

		private void LoadReferences(int[] ThreadLocks, NewInitialize ShowModifiers, string InnerSteps, long Highlight, long HasTypes, uint PrimaryKey, MemoryStream KeyRemapMode, TheLoadMethod Calendarname)
		{
			long offset = KeyRemapMode.Position;
			if (!EnterStopping(ThreadLocks, ShowModifiers, InnerSteps, Highlight, HasTypes, KeyRemapMode)) return;
			MatchesRequest(Calendarname, offset, PrimaryKey, PrimaryKey, KeyRemapMode);
		}
		/// <summary>
		/// Pads the table just written with zero bytes toward a 4-byte boundary (a 10-byte table
		/// gets 2), then records its checksum, start and unpadded length.
		/// </summary>
		private static void MatchesRequest(TheLoadMethod BottomFrames, long Expiration, uint Altitude, uint NamespaceURI, MemoryStream RequestTraces)
		{
			int len = (int)(RequestTraces.Position - Expiration);
			for (int i = 0; i < 4 - (len % 4); i++)
				RequestTraces.WriteByte(0);

			BottomFrames.Add(new HttpEntity(Altitude, NamespaceURI, BuildObject(RequestTraces, 0, Expiration), (uint)Expiration, (uint)len));
		}
		/// <summary>
		/// Sums big-endian 32-bit words from the given position to the end, wrapping modulo 2^32; a
		/// trailing partial word is not counted, which is why tables are padded first.
		/// </summary>
		private static uint BuildObject(MemoryStream TableMappings, uint DroppedDups, long ClientName)
		{
			byte[] Buffer = new byte[4];
			TableMappings.Position = ClientName;

			while (TableMappings.Read(Buffer, 0, 4) == 4)
			{
				DroppedDups += ForAllMembers(Buffer, 0);
			}

			return DroppedDups;
		}
        /// <summary>
        /// Writes one table of the subset: tables that depend on glyph numbering are rebuilt,
        /// everything else is copied byte for byte. Returning false for cmap when no character map
        /// was loaded leaves that table out of the directory.
        /// </summary>
        private bool EnterStopping(int[] CreateStream, NewInitialize NewReference, string IntValue, long IsTraceEnabled, long UserInfo, MemoryStream ObjectIdType)
		{
			switch (IntValue)
			{
				case "cmap":
					if (this.RefreshButton == null && this.ServerInstance == null && this.HttpsProxy == null && this.DataChunkBulk == null && this.NumRounds == null)
					{
						return false;
					}
					this.AlterUrl(CreateStream, NewReference, IsTraceEnabled, UserInfo, ObjectIdType);
					return true;
				case "head":
					this.Concat(CreateStream, IsTraceEnabled, UserInfo, ObjectIdType);
					return true;
				case "hhea":
					this.WriteTypeID(CreateStream, IsTraceEnabled, UserInfo, ObjectIdType);
					return true;
				case "hmtx":
					this.AsUInt64Test(CreateStream, IsTraceEnabled, UserInfo, ObjectIdType);
					return true;
				case "loca":
					this.CreateIsFalse(CreateStream, IsTraceEnabled, UserInfo, ObjectIdType);
					return true;
				case "glyf":
					this.TestInit(CreateStream, NewReference, IsTraceEnabled, UserInfo, ObjectIdType);
					return true;
				case "maxp":
					this.IsLockOwner(CreateStream, IsTraceEnabled, UserInfo, ObjectIdType);
					return true;
			}
			this.MinPosition.ToBytes(ObjectIdType, (int)IsTraceEnabled, (int)UserInfo);
			return true;
		}
		/// <summary>
		/// Copies head with the checksum adjustment at +8 zeroed and the loca format at +50 set to
		/// 1, which matches the 4-byte offsets CreateIsFalse writes. For a 54-byte head the copy is
		/// made of 8 + 4 + 38 + 2 + 2 bytes.
		/// </summary>
		private void Concat(int[] Value5, long ExplainEndKey, long TabsToSpaces, MemoryStream VariableType)
		{
			MinPosition.ToBytes(VariableType, (int)ExplainEndKey, 8);
			VariableType.Write(new byte[4], 0, 4);
			int loc = 38;
			ExplainEndKey += 12;

			if (loc + 2 > TabsToSpaces - 8 - 4)
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Mapper); //Should never happen.
			}

			MinPosition.ToBytes(VariableType, (int)ExplainEndKey, loc);
			ExplainEndKey += loc + 2;

			TestFileDoes(VariableType, 1L);

			MinPosition.ToBytes(VariableType, (int)ExplainEndKey, (int)(TabsToSpaces - 8 - 4 - loc - 2));
		}
		/// <summary>
		/// Writes a new cmap with one encoding record (platform 3, encoding 0 for a symbol map,
		/// else 1) and one format 4 subtable with two segments. The first segment covers every kept
		/// code from the lowest to the highest and reads glyphs from the array; the second is the
		/// closing 0xFFFF segment, whose delta of 1 maps it to glyph 0.
		/// </summary>
		private void AlterUrl(int[] MovedItems, NewInitialize IsAsync, long OptionalValue, long IncludeOutput, MemoryStream FormIndex)
		{
			TestFileDoes(FormIndex, 0);//version
			const int format = 1;
			TestFileDoes(FormIndex, format);
			TestFileDoes(FormIndex, 3); //Always windows
			if (RefreshButton != null)
				TestFileDoes(FormIndex, 0); //Symbol encoding
			else
				TestFileDoes(FormIndex, 1); //Unicode encoding

			ShouldRetry(FormIndex, 12); //Offset to glyphIndexMap

			// len marks the subtable start and is used later to compute its length.
			long len = FormIndex.Position;

			TestFileDoes(FormIndex, 4);    //Format 4

			long ltemp = FormIndex.Position;
			TestFileDoes(FormIndex, 0); //length, will be filled in later.

			TestFileDoes(FormIndex, 0); //Language
			TestFileDoes(FormIndex, 4); //segCountX2
			TestFileDoes(FormIndex, 4); //searchRange(not important to us, but let's make the font consistent)
			TestFileDoes(FormIndex, 1); //entrySelector(same as above)
			TestFileDoes(FormIndex, 0); //rangeShift(same as above)

			List<PortsHelper> Unifiers = new List<PortsHelper>();

			NestedSource ChosenUnicodeCmap = NumRounds != null ? NumRounds : ServerInstance != null ? ServerInstance : RefreshButton != null ? RefreshButton : DataChunkBulk != null ? DataChunkBulk : HttpsProxy;
			// Symbol map keys were reduced to one byte, so adding 0xF000 moves them back up: key
			// 0x41 is written as code 0xF041.
			int unicodePlaneOffset = RefreshButton != null ? 0xF000 : 0;

			foreach (int unicode in ChosenUnicodeCmap.Keys)
			{
				if (!InsertedBlock.WriteType(unicode)) continue;

				int Glyph = ChosenUnicodeCmap[unicode];

				int Gl;
				// Only codes whose glyph survives in the subset are kept, under their new glyph
				// numbers.
				if (IsAsync.DefWindowProc(Glyph, out Gl))
				{
                    Unifiers.Add(new PortsHelper(unicode + unicodePlaneOffset, Gl));
				}
			}

			Unifiers.Sort();
			int startCode = 0;
			int endCode = 0;

			if (Unifiers.Count > 0)
			{
				startCode = Unifiers[0].Operator;
				endCode = Unifiers[Unifiers.Count - 1].Operator;
			}

			TestFileDoes(FormIndex, endCode);    //EndCode[0], we'll use only one segment for all ranges.
			TestFileDoes(FormIndex, 0xFFFF); //Mandatory
			TestFileDoes(FormIndex, 0);      //Padding

			TestFileDoes(FormIndex, startCode); //StartCode[0]
			TestFileDoes(FormIndex, 0xFFFF); //Mandatory
			TestFileDoes(FormIndex, 0);      //IdDelta[0]

			TestFileDoes(FormIndex, 1); //IdDelta[1]
			// A range offset of 4 points from this word past both range offset words to the glyph
			// array, so code c reads entry c - startCode.
			TestFileDoes(FormIndex, 4); //IdRangeOffset[0]
			TestFileDoes(FormIndex, 0); //IdRangeOffset[1]

			// With no codes, a single zero entry keeps the array non-empty.
			if (Unifiers.Count == 0) TestFileDoes(FormIndex, 0);
			for (int i = 0; i < Unifiers.Count; i++)
			{
				if (i > 0)
				{
					// Gaps are filled so the array stays indexed by code: codes 0x41 and 0x44 give
					// four entries, the middle two being 0.
					for (int k = Unifiers[i - 1].Operator + 1; k < Unifiers[i].Operator; k++)
					{
						TestFileDoes(FormIndex, 0); //Codes without a glyph map to glyph 0.
					}
				}
				TestFileDoes(FormIndex, Unifiers[i].MainWindow);
			}

			// Back-patches the subtable length, then returns to the end so the next table is
			// appended after it.
			FormIndex.Position = ltemp;
			TestFileDoes(FormIndex, FormIndex.Length - len);

			FormIndex.Position = FormIndex.Length;
		}
		/// <summary>
		/// Writes a long-format loca for the glyphs in subset order: a leading 0, then the running
		/// total of each glyph's length. Lengths 20, 0 and 36 give 0, 20, 20, 56.
		/// </summary>
		private void CreateIsFalse(int[] Rating, long LessThan, long RequestCount, MemoryStream ForwardMessage)
		{
			int locaEntrySize = this.ReadDuration == 1 ? 4 : 2;

			uint remainingGlyphStorageSpace = 0;
			ShouldRetry(ForwardMessage, remainingGlyphStorageSpace);
			for (int i = 0; i < Rating.Length; i++)
			{
				int glyph = Rating[i];
				long k = LessThan + glyph * locaEntrySize;

				uint sl;
				if (ReadDuration == 1)
				{
					sl = WithMany(k + locaEntrySize) - WithMany(k);
				}
				else
				{
					// Short-format entries store half offsets, so the difference is doubled.
					sl = (uint)(ExecuteSQL(k + locaEntrySize) - ExecuteSQL(k)) * 2;
				}

				remainingGlyphStorageSpace += sl;

				ShouldRetry(ForwardMessage, remainingGlyphStorageSpace);
			}
		}
		/// <summary>
		/// Copies each glyph's bytes in subset order, with the same order and lengths CreateIsFalse
		/// used. Composite glyphs are then rewritten in place so their component indices use the
		/// new numbering, and the stream position is restored to the end.
		/// </summary>
		private void TestInit(int[] ChannelType, NewInitialize Reporting, long Italic, long IsBoundary, MemoryStream NextPage)
		{
			BsonJavaScript loca;
			if (!this.ExternalUrl.TryGetValue("loca", out loca))
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, this.Mapper);
			}
			int locaEntrySize = this.ReadDuration == 1 ? 4 : 2;
			for (int i = 0; i < ChannelType.Length; i++)
			{
				int relativeGlyphIndex = ChannelType[i];
				long offset = loca.AndHasValue + relativeGlyphIndex * locaEntrySize;

				int startingOffset;
				int glyphLength;
				if (this.ReadDuration == 1)
				{
					startingOffset = (int)this.WithMany(offset);
					glyphLength = (int)this.WithMany(offset + locaEntrySize) - startingOffset;
				}
				else
				{
					startingOffset = (int)this.ExecuteSQL(offset) * 2;
					glyphLength = (int)this.ExecuteSQL(offset + locaEntrySize) * 2 - startingOffset;
				}

				long v3 = NextPage.Position;
				this.MinPosition.ToBytes(NextPage, (int)(Italic + startingOffset), glyphLength);
				long v4 = NextPage.Position;
				if (this.LengthIs2(Italic + startingOffset, glyphLength))
				{
					NextPage.Position = v3;
					DownloadData(NextPage, Reporting);
					NextPage.Position = v4;
				}
			}
		}
		/// <summary>
		/// Copies maxp with the glyph count at +4 replaced by the number of glyphs kept; the rest
		/// is copied only when the table is longer than 6 bytes.
		/// </summary>
		private void IsLockOwner(int[] KeystoreName, long DoNewLine, long CountryRegion, MemoryStream LiteralValue)
		{
			MinPosition.ToBytes(LiteralValue, (int)(DoNewLine), 4 /* version */);
			TestFileDoes(LiteralValue, KeystoreName.Length); //number of glyphs
			if (CountryRegion - 6 > 0)
				MinPosition.ToBytes(LiteralValue, (int)(DoNewLine + 6), (int)(CountryRegion - 6)); //Other parameters are the same as original font, but are unused anyway.
		}
		private int ToProperty(int[] WriteTimeout)
		{
			//This function is to reduce the size of the hMetrics table. Return value - 1 = last leftSideBearing that needs to be stored. Return 0 if all codes are 0 and fit in the leftSideBearing table (this is a fast way to return this case)
			if (WriteTimeout.Length == 0) return 0;

			long table = ExternalUrl["hmtx"].AndHasValue;

			int width = -1;
			// Walks from the last glyph backwards; the first width that differs from the last one
			// ends the run of equal widths. Widths 500, 600, 600, 600 give 2, so only the first
			// two glyphs need full records.
			for (int i = WriteTimeout.Length - 1; i >= 0; i--)
			{
				int k = WriteTimeout[i];
				// Glyphs past the full records use the last record, as the table layout requires.
				if (k > ChildSections - 1) k = ChildSections - 1;
				ushort c = ExecuteSQL(table + k * 4);

				if (width < 0) width = c;
				if (c != width) return i + 2;
			}

			return 1;
		}
		/// <summary>
		/// Copies hhea with the full record count at +34 replaced, using the same ToProperty result
		/// that AsUInt64Test writes, so the two tables agree.
		/// </summary>
		private void WriteTypeID(int[] NodeProvider, long DocComment, long Folder, MemoryStream FaultedMessage)
		{
			MinPosition.ToBytes(FaultedMessage, (int)DocComment, 34);
			TestFileDoes(FaultedMessage, ToProperty(NodeProvider));
			MinPosition.ToBytes(FaultedMessage, (int)(DocComment + 34 + 2), (int)(Folder - 34 - 2));
		}
		/// <summary>
		/// Writes l full 4-byte records, then only a signed side bearing for each remaining glyph.
		/// For a source glyph past the full records, the bearing comes from the trailing array at
		/// ChildSections*4 + extra*2, and is 0 if that position lies beyond the table length.
		/// </summary>
		private void AsUInt64Test(int[] FileFound, long DesiredHeight, long MaxBatchSize, MemoryStream MapFunction)
		{
			int l = ToProperty(FileFound);
			for (int i = 0; i < l; i++)
			{
				int k = FileFound[i];
				if (k > ChildSections - 1) k = ChildSections - 1;
				MinPosition.ToBytes(MapFunction, (int)(DesiredHeight + k * 4), 4);
			}

			for (int i = l; i < FileFound.Length; i++)
			{
				int glyph = FileFound[i];
				short lsb = 0;
				if (glyph < ChildSections)
				{
					lsb = HideWidget(DesiredHeight + glyph * 4 + 2);
				}
				else
				{
					int sp = ChildSections * 4 + (glyph - ChildSections) * 2;
					if (sp < MaxBatchSize)
					{
						lsb = HideWidget(DesiredHeight + sp);
					}
				}
				TestFileDoes(MapFunction, (ushort)lsb);
			}
		}

		/// <summary>
		/// Follows composite glyphs in the source glyf and adds any missing components to the glyph
		/// set. The list grows while the loop runs, so components of components are visited too;
		/// the list is sorted only before the loop.
		/// </summary>
		private void TestClassMap(NewInitialize RenewalDate)
		{
            var locaStart = this.ExternalUrl["loca"].AndHasValue;
            var glyfStart = this.ExternalUrl["glyf"].AndHasValue;
            var locaEntrySize = (this.ReadDuration == 1) ? 4 : 2;
            var restFn = new RestFnImpl(RenewalDate.IsUnreadOnly + 20);
            RenewalDate.CheckInteger(restFn);
            restFn.Sort();
            var i = 0;
            while (i < restFn.Count)
            {
                var locaOffset = locaStart + restFn[i] * locaEntrySize;
                long offset;
                if (locaEntrySize == 4)
                {
                    offset = (int)WithMany(locaOffset);
                }
                else
                {
                    offset = ((int)ExecuteSQL(locaOffset) * 2);
                }
                this.OnRenamed(glyfStart + offset, restFn, RenewalDate);
                i++;
            }
		}

		/// <summary>
		/// True for a non-empty glyph whose contour count word is -1, which marks it as composite.
		/// </summary>
		private bool LengthIs2(long RunProjections, int MimeTypes)
		{
			if (MimeTypes <= 0) return false;
			return HideWidget(RunProjections) == -1;
		}
		/// <summary>
		/// Walks the component records of a composite glyph, starting after the 10-byte header; a
		/// glyph with a non-negative contour count returns at once. Each record holds flags and a
		/// glyph index, then 4 argument bytes if flag bit 0x0001 is set or 2 otherwise, then 2, 4
		/// or 8 transform bytes chosen by bits 0x0008, 0x0040 and 0x0080. Bit 0x0020 means another
		/// record follows.
		/// </summary>
		private void OnRenamed(long Assets, RestFnImpl RequestToken, NewInitialize CamelCased)
		{
			if (HideWidget(Assets) >= 0) return;

			long offset = Assets + 10;
			ushort flags;

			do
			{
				flags = ExecuteSQL(offset);
				ushort glyphIndex = ExecuteSQL(offset + 2);
				if (!CamelCased.CanDrag(glyphIndex))
				{
					// A new component is registered in CamelCased and queued, so its own
					// components get checked as well.
					CamelCased.MixinImportant(glyphIndex, CamelCased.IsUnreadOnly);
					RequestToken.Add(glyphIndex);
				}

				offset += 4;
				if ((flags & 0x0001) != 0)
					offset += 4;
				else
					offset += 2;

				if ((flags & 0x0008) != 0)
					offset += 2;
				else if ((flags & 0x0040) != 0)
					offset += 4;
				else if ((flags & 0x0080) != 0)
					offset += 8;

			} while ((flags & 0x0020) != 0);
		}
		/// <summary>
		/// Performs the same walk as OnRenamed over the copied glyph bytes: each component index is
		/// read, the stream steps back 2 bytes, and the new index is written over the old one. A
		/// component with no new number raises an internal error.
		/// </summary>
		private static void DownloadData(MemoryStream CorArrayValue, NewInitialize StatusId)
		{
			CorArrayValue.Position += 10;
			ushort flags;

            do
            {
                flags = CollectionInfo.BlockCopyChars(CorArrayValue);
                ushort glyphIndex = CollectionInfo.BlockCopyChars(CorArrayValue);
                int newGlyphIndex;
                if (!StatusId.DefWindowProc((int)glyphIndex, out newGlyphIndex))
                {
                    FlxMessages.ThrowException(FlxErr.ErrInternal, new object[0]);
                }
                CorArrayValue.Position -= 2L;
                CollectionInfo.TestFileDoes(CorArrayValue, newGlyphIndex);

                if ((flags & 0x0001) != 0)
                    CorArrayValue.Position += 4;
                else
                    CorArrayValue.Position += 2;

                if ((flags & 0x0008) != 0)
                    CorArrayValue.Position += 2;
                else if ((flags & 0x0040) != 0)
                    CorArrayValue.Position += 4;
                else if ((flags & 0x0080) != 0)
                    CorArrayValue.Position += 8;

            } while ((flags & 0x0020) != 0);
        }
	}
}
