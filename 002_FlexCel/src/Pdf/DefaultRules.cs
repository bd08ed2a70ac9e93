/*
 * Reads a TrueType or OpenType font, or one face of a font collection, through a TFontDataReader.
 * It extracts names, metrics, the character-to-glyph map, kerning and GSUB/GDEF/GPOS layout data,
 * and can rebuild a subset font holding only the glyphs a PDF needs. Parsing starts from the table
 * directory (GetToolbar), which fills KeepCursor with tag-to-location entries that every later
 * table reader depends on. The name and head tables are read straight after it; the other metric
 * and cmap tables are read only once the wanted face is chosen, and kerning and layout tables load
 * lazily on first request. Subsetting writes the kept tables into one stream, pads and checksums
 * each, then prepends a sorted directory and patches the head checksum adjustment. All multi-byte
 * values are read and written big-endian.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using FlexCel.Core;
using System.Linq;

namespace FlexCel.Pdf
{
	/// <summary>
	/// An instance describes one face: TestHex or AddNullValue picks the face by setting
	/// TargetType, and every later table read goes through the KeepCursor directory built for that
	/// face.
	/// </summary>
	internal class DefaultRules
	{
	#region Private Members
		/// <summary>
		/// Tag compared against the start of the data to tell a font collection from a single font;
		/// a collection stores its face count at offset 8 and a list of 32-bit directory offsets
		/// from offset 12.
		/// </summary>
		private static readonly byte[] Expiry = {(byte)'t', (byte)'t', (byte)'c', (byte)'f'};
		/// <summary>
		/// Source font bytes; every location below is an absolute offset into this reader,
		/// including offsets taken from the table directory.
		/// </summary>
		private readonly TFontDataReader MdStatic;

		/// <summary>
		/// Tables written into a TrueType subset, in this order; any other table is dropped. head
		/// must stay at index 0 because SetMainQueue records the checksum-adjustment slot only when
		/// i is 0, and loca comes before glyf so both walk the same glyph list.
		/// </summary>
		private readonly static string[] Tables = new string[]
   {"head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf"};

		/// <summary>
		/// Four bytes copied as the leading header field when AreNotSame builds a font from loose
		/// tables, since there is then no source font header to copy it from.
		/// </summary>
		private static readonly byte[] TtcHeader = new byte[] {0, 1, 0, 0};
		
		/// <summary>
		/// Tags requested, in this order, from the callback given to AreNotSame; head must stay
		/// first for the same checksum reason as in Tables.
		/// </summary>
		private readonly static string[] RegexGreedy = 
   {"head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", 
		"name", "post", "gasp", "PCLT", "CFF ", "GDEF", "GSUB", "GPOS"
   };

		/// <summary>
		/// Offset of the current face's table directory: 0 for a single font, or the value read
		/// from the collection's offset list for the face being examined.
		/// </summary>
		private uint TargetType;

		/// <summary>
		/// Map from four-character table tag to its directory record, rebuilt by GetToolbar for
		/// every face; an entry's AgentVar is used as the table's file offset and its BuildAccess
		/// as the directory record's own position.
		/// </summary>
		private LinearRetry KeepCursor;
		private string Parse32;
		private string PftNegative;
		private string PropertyAccess;
		private string PackageFolder;
		private string StatePaused;
		/// <summary>
		/// Family names (name ID 1) gathered from every language and platform, without duplicates;
		/// TestHex matches requested names against this list.
		/// </summary>
		private string[] ExitTime;
		private string MinusAssign;
		private string BlockBlob;
		private string OrgAdmin;
		private Shoppers SemErr;
		private int FakeDnsEnv; //Units per em.
		/// <summary>
		/// indexToLocFormat from head offset 50: 1 means loca holds 32-bit byte offsets, any other
		/// value means 16-bit entries that hold half the offset.
		/// </summary>
		private int Responder;
		private double Managed;

		private int DontCare;
		private int Nickname;
		private int TimeRemaining;
		private int TrueBlock;
		private int DieException;
		private int RxNumber;
		private int Properties;

		/// <summary>
		/// Value read from OS/2 offset 88, only when the OS/2 version is above 1; otherwise it
		/// stays 0.
		/// </summary>
		private int CNOTCount;

		///Option flags.
		private int Repositories;
		/// <summary>
		/// numberOfHMetrics from hhea offset 34: the count of full advance-plus-bearing records in
		/// hmtx and the length of RemoteUrl.
		/// </summary>
		private int TypeGen;

		/// <summary>
		/// Advance widths of the first TypeGen glyphs, read from hmtx as signed 16-bit values.
		/// </summary>
		private int[] RemoteUrl;

		/// <summary>
		/// Kerning pairs from the first horizontal format-0 kern subtable; null until GenProtoLight
		/// runs.
		/// </summary>
		internal ProcessRunner SyncUp;
		/// <summary>
		/// The five maps below are character code to glyph id maps built from cmap subtables;
		/// CreateObject's priority order leaves at most one of them non-null.
		/// </summary>
		private ListItem HasHeight;
		private ListItem Allowed;
		private ListItem RequireMaster;
		private ListItem TypeNormalizer;
		private ListItem MotionTimer;
		/// <summary>
		/// True when the OS/2 field at offset 8 has 2 in its low four bits; stays false when the
		/// font has no OS/2 table.
		/// </summary>
		public bool ResponseMock;

		// GSUB and GPOS information
		private FoldingMargin Instance;
		/// <summary>
		/// GDEF data; ReadFile, GetNextElement and GetCountBasic depend on GetKeyNames having
		/// created these three objects.
		/// </summary>
		private ChainsawTarget Tolerence;
		private MvxDebugTrace InlineString;

	#endregion

	#region Constructors
		/// <summary>
		/// A null name leaves everything unparsed, which is how CreateIfNeeded uses it; a name
		/// parses the matching face fully.
		/// </summary>
		public DefaultRules(TFontDataReader AdapterType, string UriElements)
		{
			MdStatic = AdapterType;
			// TestHex leaves the fields of the last face examined in place when no face's family
			// name matches.
			if (UriElements != null)
				TestHex(UriElements);
		}

	#endregion

	#region Destructors

	#endregion

	#region Properties


		public Shoppers Required
		{
			get {return SemErr;}
		}

		public string FooValue
		{
			get {return Parse32;}
		}

		public string Passwd
		{
			get {return PftNegative;}
		}

		public string OtherMethods
		{
			get {return PropertyAccess;}
		}

		public string Extension
		{
			get {return PackageFolder;}
		}

		public int UpdateUrl
		{
			get {return FakeDnsEnv;}
		}

		public bool PropertyMapped
		{
			// True when the font has a CFF table (PostScript outlines); OnesComplement then copies
			// or subsets the CFF data instead of rebuilding TrueType tables.
			get {return KeepCursor.ContainsKey("CFF ");}
		}

		public bool CorStepper
		{
			// True when the font has a glyf table, meaning TrueType outlines.
			get {return KeepCursor.ContainsKey("glyf");}
		}

		public string Discriminator
		{
			get {return StatePaused;}
		}

		public string Tracking
		{
			get {return MinusAssign;}
		}

		public string NewEndDate
		{
			get {return BlockBlob;}
		}

		public string IsExtracted
		{
			get {return OrgAdmin;}
		}

		public double NextSibling
		{
			get {return Managed;}
		}

		public int Boolean2
		{
			get {return DontCare;}
		}

		public int UniqueColumns
		{
			get {return Nickname;}
		}

		public int TimeHours
		{
			get {return TimeRemaining;}
		}

		public int OpenWindows
		{
			get {return TrueBlock;}
		}

		public int HasStrongName
		{
			get {return RxNumber;}
		}

		public int ImportPaths
		{
			get {return DieException;}
		}

		public int OptionIndex
		{
			get {return Properties;}
		}

		public int NotBetween
		{
			get {return CNOTCount;}
		}

		public int NonceStore
		{
			get {return Repositories;}
		}

	#endregion

	#region Internal Methods
		#region Private
		/// <summary>
		/// Big-endian unsigned 16-bit read: bytes 0x01 0x2C give 300.
		/// </summary>
		private ushort AddMatcher(long AsBsonSymbol)
		{
			return unchecked ((ushort)((MdStatic[AsBsonSymbol] << 8) +
				(MdStatic[AsBsonSymbol + 1])));
		}

		/// <summary>
		/// Big-endian signed 16-bit read: bytes 0xFF 0xFE give -2.
		/// </summary>
		private short SetUserAgent(long LastError)
		{
			return unchecked ((short)((MdStatic[LastError] << 8) |
				(MdStatic[LastError + 1])));
		}

		/// <summary>
		/// Big-endian unsigned 32-bit read, used for offsets, lengths and tags.
		/// </summary>
		private uint ParseReplies(long IsSorted)
		{
			return unchecked (((uint)MdStatic[IsSorted] << 24) |
				((uint)MdStatic[IsSorted + 1] << 16) |
				((uint)MdStatic[IsSorted + 2] << 8) |
				(MdStatic[IsSorted + 3]));
		}

		/// <summary>
		/// Same big-endian 32-bit read but on a plain byte array, used by BatchAsync to sum
		/// checksum words.
		/// </summary>
		private static uint DeleteIndex(byte[] SessionType, long ClrNamespace)
		{
			return ((uint)SessionType[ClrNamespace] << 24) |
				((uint)SessionType[ClrNamespace + 1] << 16) |
				((uint)SessionType[ClrNamespace + 2] << 8) |
				(SessionType[ClrNamespace + 3]);
		}

		/// <summary>
		/// Big-endian signed 32-bit read, used for format 12 character codes and glyph ids.
		/// </summary>
		private int ExtensionTest4(long OPIdentifier)
		{
			return unchecked ((MdStatic[OPIdentifier] << 24) |
				(MdStatic[OPIdentifier + 1] << 16) |
				(MdStatic[OPIdentifier + 2] << 8) |
				(MdStatic[OPIdentifier + 3]));
		}

		/// <summary>
		/// Reads a 16.16 fixed-point number: raw 0xFFF40000 is -12 as a signed value, and -12
		/// divided by 0x10000... gives -12.0 after scaling, since the high 16 bits hold the integer
		/// part.
		/// </summary>
		private double TestQuery(long NumParams)
		{
			return (double)(ExtensionTest4(NumParams)) / 0x10000;
		}

		/// <summary>
		/// Decodes a 16-bit Unicode name string through the reader; used only for platform 3
		/// records.
		/// </summary>
		private string LookupToken(long BigNumber, int IsPublished)
		{
			return MdStatic.GetUnicodeString(BigNumber, IsPublished);
		}

		/// <summary>
		/// Decodes a one-byte-per-character string, used for Macintosh Roman name records: each
		/// byte becomes the char with the same code, so bytes above 127 are not remapped.
		/// </summary>
		private string RunAnimateHide(long IsDelegate, int ScopeVariables)
		{
			StringBuilder Result = new StringBuilder(ScopeVariables);
			for (int i = (int)IsDelegate; i < IsDelegate + ScopeVariables; i++)
			{
				Result.Append((char)MdStatic[i]);
			}

			return Result.ToString();
		}

		/// <summary>
		/// Writes the low 32 bits big-endian; 0x12345678 produces bytes 12 34 56 78.
		/// </summary>
		private static void SetAlignment(MemoryStream MainRuleSet, long SmtpUserName)
		{
			unchecked
			{
				MainRuleSet.WriteByte((byte)(SmtpUserName >> 24));
				MainRuleSet.WriteByte((byte)(SmtpUserName >> 16));
				MainRuleSet.WriteByte((byte)(SmtpUserName >> 8));
				MainRuleSet.WriteByte((byte)SmtpUserName);
			}
		}

		/// <summary>
		/// Writes the low 16 bits big-endian; anything above is dropped, so 0x1F041 writes F0 41.
		/// </summary>
		private static void ConvertText(MemoryStream IsNestedFamily, long PurgingStore)
		{
			unchecked
			{
				IsNestedFamily.WriteByte((byte)(PurgingStore >> 8));
				IsNestedFamily.WriteByte((byte)PurgingStore);
			}
		}

		/// <summary>
		/// Reads a big-endian 16-bit value from the output stream; at end of stream ReadByte gives
		/// -1, the sum goes negative and the checked cast throws OverflowException.
		/// </summary>
		private static ushort MapCreator(MemoryStream InstanceType)
		{
			int FlxNumFmtRecordFromFile = InstanceType.ReadByte();
			int MaxColType = InstanceType.ReadByte();

			return checked((ushort)((FlxNumFmtRecordFromFile << 8) +
				MaxColType));
		}

		#endregion

		#region Public Static
		/// <summary>
		/// Lists the faces in a font or collection with their family names and flags, using a
		/// throwaway instance that parses only the directory, name and head of each face.
		/// </summary>
		public static SetupFixture[] CreateIfNeeded(TFontDataReader TokenValue)
		{
			DefaultRules AutoPatch = new DefaultRules(TokenValue, null);
			return AutoPatch.AddNullValue();
		}
		#endregion

		#region Private non static
		/// <summary>
		/// One result per face: a single font yields one entry, a collection yields one per
		/// directory offset listed after its count.
		/// </summary>
		private SetupFixture[] AddNullValue()
		{
			// Without the collection tag the single directory sits at offset 0, which is
			// TargetType's default.
			if (!MdStatic.HasSignature(Expiry))
			{
				PrintMethod();
				return new SetupFixture[]{new SetupFixture(ExitTime, NonceStore)};
			}
			// The 32-bit face count comes after the tag and the 4-byte version.
			uint FontCount = ParseReplies(8);

			int CTableLenCurrentPos = 12;
			SetupFixture[] Result = new SetupFixture[FontCount];
			for (uint i = 0; i < FontCount; i++)
			{
				// Each face has its own directory offset; PrintMethod reparses directory, name and
				// head for it, overwriting the previous face's values.
				TargetType = ParseReplies(CTableLenCurrentPos);
				PrintMethod();
				// NonceStore here carries only the flags PrintMethod sets (the head style bits);
				// serif, symbolic and fixed-pitch bits come from ConvertNodes, which this path
				// never runs.
				Result[i] = new SetupFixture(ExitTime, NonceStore);
				CTableLenCurrentPos += 4;
			}

			return Result;
		}

		/// <summary>
		/// Finds the face whose family name equals the requested one, ignoring case, and fully
		/// parses it; a single font is parsed without any name check.
		/// </summary>
		private void TestHex(string Discard)
		{
			if (!MdStatic.HasSignature(Expiry))
			{
				PrintMethod();
				ConvertNodes();
				return;
			}
			uint FontCount = ParseReplies(8);

			int CTableLenCurrentPos = 12;
			for (uint i = 0; i < FontCount; i++)
			{
				TargetType = ParseReplies(CTableLenCurrentPos);
				PrintMethod();
				// Any collected family name counts, whatever its language or platform, so a
				// localized family name also selects the face.
				foreach (string FontName in ExitTime)
				{
					if (string.Equals(FontName, Discard, StringComparison.OrdinalIgnoreCase))
					{
						ConvertNodes();
						return ;
					}
				}
				CTableLenCurrentPos += 4;
			}

			return;
		}

		/// <summary>
		/// Parses the table directory at TargetType: the table count sits at offset 4, and 16-byte
		/// records (tag, checksum, offset, length) start at offset 12.
		/// </summary>
		private void GetToolbar()
		{
			// Flags are reset per face so bits from an earlier face of a collection do not leak
			// into this one.
			Repositories = 0;
			KeepCursor = new LinearRetry();
			uint CurPos = TargetType + 12;

			int CurTable;
			for (CurTable = 0; CurTable < SetColumns(TargetType); CurTable++)
			{
				// A tag appearing twice keeps the later record, because indexer assignment
				// overwrites.
				KeepCursor[AnchorDeleted(CurPos)] = new PricedOrder(CurPos, DumpOptions(CurPos));
				CurPos += 16;
			}
		}

		/// <summary>
		/// Order matters: hhea must come before OS/2, whose typo metrics may override the hhea
		/// values, and before hmtx, which needs numberOfHMetrics from hhea.
		/// </summary>
		private void ConvertNodes()
		{
			TestCeil();
			CreateObject();
			ToNumber();
			RemoveTest1();
			HavingToWhere();
		}

		/// <summary>
		/// Minimum parse needed to identify a face; the tables these three read (name, head) must
		/// exist or the KeepCursor lookups fail.
		/// </summary>
		private void PrintMethod()
		{
			GetToolbar();
			PushObject();
			OpenScope();
		}

		/// <summary>
		/// Table count of the directory at the given offset.
		/// </summary>
		private ushort SetColumns(uint LuisServiceIds)
		{
			return AddMatcher(LuisServiceIds + 4);
		}

		private uint GetBitArray(uint ResultUrl)
		{
			return ParseReplies(ResultUrl);
		}

		/// <summary>
		/// Record offset 8 holds the table's file offset, after the 4-byte tag and 4-byte checksum.
		/// </summary>
		private uint DumpOptions(uint ErrorUri)
		{
			return ParseReplies(ErrorUri + 8); //+4+4
		}

		/// <summary>
		/// Record offset 12 holds the table length.
		/// </summary>
		private uint GetSchemaTable(uint FooDependency)
		{
			return ParseReplies(FooDependency + 12);
		}

		/// <summary>
		/// Turns the 32-bit tag back into four characters, high byte first, so 0x676C7966 becomes
		/// "glyf".
		/// </summary>
		private string AnchorDeleted(uint HeadRevision)
		{
			uint Tag = GetBitArray(HeadRevision);
			
			return ((char)((Tag >> 24) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
				((char)((Tag >> 16) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
				((char)((Tag >> 8) & 0xFF)).ToString(CultureInfo.InvariantCulture) +
				((char)(Tag & 0xFF)).ToString(CultureInfo.InvariantCulture);
		}	

		/// <summary>
		/// Copies a four-character tag into the tag buffer that AreNotSame's directory reads from;
		/// a tag of any other length is reported as an invalid font.
		/// </summary>
		private static void PostMetadata(string IsExplicit, 
			byte[] DefaultTitle, int CaretBlinkTime, string CurrentRuleSet)
		{
			if (IsExplicit.Length != 4)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, CurrentRuleSet);

			for (int i = 0; i < 4; i++)
			{
				DefaultTitle[CaretBlinkTime + i] = (byte)IsExplicit[i];
			}			
		}

		/// <summary>
		/// Packs a four-character tag into a big-endian integer, first char in the high byte:
		/// "glyf" gives 0x676C7966. Only the low byte of each char is kept.
		/// </summary>
		public static uint DrawSeparators(string KILOMETERS, string ExpirationTime)
		{
			if (KILOMETERS.Length != 4)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, ExpirationTime);

			uint Result = 0;
			for (byte i = 0; i < KILOMETERS.Length; i++)
			{
				Result |= ((uint)unchecked((byte)(KILOMETERS[i])) << (24 - i * 8));
			}
			return Result;
		}

		/// <summary>
		/// Reads the name table: record count at +2, string storage offset at +4, and 12-byte
		/// records from +6 (platform, encoding, language, nameID, length, offset).
		/// </summary>
		private void PushObject()
		{
			long NameLoc = KeepCursor["name"].AgentVar;

			// String offsets in each record are relative to the storage area, so the absolute
			// position is table start + storage offset + record offset.
			int Count = AddMatcher(NameLoc + 2);
			int TrimmedTrailLength = AddMatcher(NameLoc + 4);
			Parse32 = string.Empty;
			PftNegative = string.Empty;
			PropertyAccess = string.Empty;
			PackageFolder = string.Empty;
			StatePaused = string.Empty;
			MinusAssign = string.Empty;
			BlockBlob = string.Empty;
			OrgAdmin = string.Empty;
			bool AltFamilyNameFound = false;
			bool SubFamilyNameFound = false;
			bool UnotymousMinusNameFound = false;

			List<string> Ps = new List<string>();

			long FullFontNameLoc = NameLoc + 6;

			int i;
			for (i = 0; i < Count; i++)
			{
				// Only name IDs 0, 1, 2, 3, 5, 6, 8 and 13 are read; other records are skipped but
				// still advance the 12-byte step.
				int NameId = AddMatcher(FullFontNameLoc + 6);
				if (NameId == 6 || NameId == 1 || NameId == 2 || NameId == 3 || NameId == 0 || NameId == 8 || NameId == 13 || NameId == 5)
				{
					int platformID = AddMatcher(FullFontNameLoc);
					int encodingID = AddMatcher(FullFontNameLoc + 2);
					int languageID = AddMatcher(FullFontNameLoc + 4);
					int StringLength = AddMatcher(FullFontNameLoc + 8);
					int StringOffset = AddMatcher(FullFontNameLoc + 10); 
					
					//microsoft/unicode
					if (platformID == 3 && encodingID == 1)
					{
						switch (NameId)
						{
							case 6:
								// Platform 3 values are kept only for language 1033 and overwrite
								// unconditionally, so a Windows English record always wins over a
								// Macintosh value whatever its position in the table.
								if (languageID != 1033)
									break;
								Parse32 = LookupToken(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
								AltFamilyNameFound = true;
								break;
							case 1:
								// Family names are collected before the language check, so every
								// Windows family name goes into the match list.
								string NewName = LookupToken(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
								if (!Ps.Contains(NewName))
									Ps.Add(NewName);

								if (languageID != 1033)
									break;
								PftNegative = NewName;
								SubFamilyNameFound = true;
								break;
							case 2:
								if (languageID != 1033)
									break;
								PropertyAccess = LookupToken(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
								UnotymousMinusNameFound = true;
								break;
							case 3:
								if (languageID != 1033)
									break;
								PackageFolder = LookupToken(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
								SubFamilyNameFound = true;
								break;
							case 0:
								if (languageID != 1033)
									break;
								StatePaused = LookupToken(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
								break;
							case 8:
								if (languageID != 1033)
									break;
								MinusAssign = LookupToken(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
								break;
							case 13:
								if (languageID != 1033)
									break;
								BlockBlob = LookupToken(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
								break;
							case 5:
								if (languageID != 1033)
									break;
								OrgAdmin = LookupToken(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
								break;
						}
					}

					//macintosh roman
					if (platformID == 1 && encodingID == 0)
					{
						// Macintosh Roman records are a fallback: each field is set only when no
						// Windows English value has set its flag, and mostly only for language 0.
						if (languageID == 0 && !AltFamilyNameFound && NameId == 6)
							Parse32 = RunAnimateHide(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
						else if (!SubFamilyNameFound && NameId == 1)
						{
							string NewName = RunAnimateHide(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
							if (!Ps.Contains(NewName))
								Ps.Add(NewName);

							if (languageID == 0)
								PftNegative = NewName;
						}

						if (languageID == 0 && !UnotymousMinusNameFound && NameId == 2)
							PropertyAccess = RunAnimateHide(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
						else if (languageID == 0 && !UnotymousMinusNameFound && NameId == 3)
							PackageFolder = RunAnimateHide(NameLoc + TrimmedTrailLength + StringOffset, StringLength);

						// These four fields check the current value instead of a flag, so a
						// Macintosh record never replaces a non-empty value.
						if (NameId == 0 && string.IsNullOrEmpty(Discriminator))
							StatePaused = RunAnimateHide(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
						if (NameId == 8 && string.IsNullOrEmpty(Tracking))
							MinusAssign = RunAnimateHide(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
						if (NameId == 13 && string.IsNullOrEmpty(NewEndDate))
							BlockBlob = RunAnimateHide(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
						if (NameId == 5 && string.IsNullOrEmpty(IsExtracted))
							OrgAdmin = RunAnimateHide(NameLoc + TrimmedTrailLength + StringOffset, StringLength);
						
					}
				}

				FullFontNameLoc += 12;
			}

			// Snapshot of the family names for matching in TestHex and for the list CreateIfNeeded
			// returns.
			ExitTime = Ps.ToArray();
		}

		/// <summary>
		/// Reads the head table: unitsPerEm at +18, the bounding box at +36 to +42, macStyle at +44
		/// and indexToLocFormat at +50.
		/// </summary>
		private void OpenScope()
		{
			long HeadLoc = KeepCursor["head"].AgentVar;
			FakeDnsEnv = AddMatcher(HeadLoc + 18);

			SemErr.OrderUpdated = SetUserAgent(HeadLoc + 36);
			SemErr.Hypothesis = SetUserAgent(HeadLoc + 38);
			SemErr.LeasedValue = SetUserAgent(HeadLoc + 40);
			SemErr.CallCancelled = SetUserAgent(HeadLoc + 42);

			// macStyle bit 0 (bold) sets the PDF ForceBold flag bit 0x40000 and bit 1 (italic)
			// sets the Italic flag bit 0x40.
			ushort Flags = AddMatcher(HeadLoc + 44);

			if ((Flags & 0x1) != 0)
				Repositories |= 0x00040000;

			if ((Flags & 0x2) != 0)
				Repositories |= 0x00000040;

			// Later used to choose the loca entry size when computing glyph offsets.
			Responder = AddMatcher(HeadLoc + 50);
		}

		/// <summary>
		/// Reads hhea ascender (+4), descender (+6) and lineGap (+8); RemoveTest1 may replace them
		/// with OS/2 typo values.
		/// </summary>
		private void TestCeil()
		{
			long HheaLoc = KeepCursor["hhea"].AgentVar;
			TypeGen = AddMatcher(HheaLoc + 34);
			DieException = SetUserAgent(HheaLoc + 4);
			RxNumber = SetUserAgent(HheaLoc + 6);
			Properties = SetUserAgent(HheaLoc + 8);
		}

		/// <summary>
		/// Scans the cmap encoding records (8 bytes each from +4: platform, encoding, 32-bit
		/// subtable offset) and remembers the offset of each kind of interest.
		/// </summary>
		private void CreateObject()
		{
			long CmapLoc = KeepCursor["cmap"].AgentVar;

			int headerCount = AddMatcher(CmapLoc + 2);

			long unicode30 = -1;
			long unicode20 = -1;
			long unicode23 = -1;
			long mac30 = -1;
			long unicode21 = -1;

			long SubTables = CmapLoc + 4;
			// With several records of the same kind, the last one's offset is kept.
			for (int i = 0; i < headerCount; i++)
			{
				ushort PlatformID = AddMatcher(SubTables);
				int EncodingID = AddMatcher(SubTables + 2);
				if (PlatformID == 3 && EncodingID == 1)
					unicode20 = ParseReplies(SubTables+4);

				if (PlatformID == 3 && EncodingID == 10)
					unicode23 = ParseReplies(SubTables+4);

				if (PlatformID == 3 && EncodingID == 0)
					mac30 = ParseReplies(SubTables+4);

				// Every platform 0 record matches whatever its encoding id.
				if (PlatformID == 0)
					unicode30 = ParseReplies(SubTables+4);

				if (PlatformID == 1 && EncodingID == 0)
					unicode21 = ParseReplies(SubTables+4);

				SubTables += 8;
			}

			// Arguments go in a different order than they were read, so ReadAllForward's
			// parameters map as: platform 0, (3,1), (1,0), (3,0), (3,10).
			ReadAllForward(CmapLoc, unicode30, unicode20, unicode21, mac30, unicode23);
			// A (3,0) symbol subtable sets the PDF Symbolic bit 4, otherwise Nonsymbolic bit 32,
			// even when another subtable is the one loaded.
			if (mac30 > 0)
				Repositories |= 4;
			else
				Repositories |= 32;
		}

		/// <summary>
		/// Loads exactly one cmap subtable by priority: (3,10), then (3,1), then (3,0), then
		/// platform 0, then (1,0). The null checks on the last two are always true on a fresh
		/// instance.
		/// </summary>
		private void ReadAllForward(long CommitCalled, long ValuePlusTwo, long IsLoaded, long ActualPolicies, long SendQueueSize, long HttpConflict)
		{
			// Offsets in encoding records are relative to the cmap table start, hence the
			// addition.
			if (HttpConflict > 0)
				TestOneMinute(ref MotionTimer, CommitCalled + HttpConflict, 0xFFFF);
			else if (IsLoaded > 0)
				TestOneMinute(ref TypeNormalizer, CommitCalled + IsLoaded, 0xFFFF);
			else if (SendQueueSize > 0)
				TestOneMinute(ref RequireMaster, CommitCalled + SendQueueSize, 0xFF);
			else if (HasHeight == null && ValuePlusTwo > 0)
				TestOneMinute(ref HasHeight, CommitCalled + ValuePlusTwo, 0xFFFF);
			else if (Allowed == null && ActualPolicies > 0)
				TestOneMinute(ref Allowed, CommitCalled + ActualPolicies, 0xFFFF);
		}

		/// <summary>
		/// Dispatches on the subtable format at its first 16 bits; formats other than 0, 4, 6 and
		/// 12 leave the target map null, so the face then acts as if it had no map.
		/// </summary>
		private void TestOneMinute(ref ListItem DocumentLine, long Immediate, int PreComments)
		{
			int FlxGotoTypeFromFile = SetUserAgent(Immediate);

			switch (FlxGotoTypeFromFile)
			{
				case 0:
					InvokeGcm(out DocumentLine, Immediate);
					break;
				case 4:
					HasView(out DocumentLine, Immediate, PreComments);
					break;
				case 6:
					GetCertificate(out DocumentLine, Immediate);
					break;
				case 12:
					RaiseError(out DocumentLine, Immediate);
					break;
			}
		}

		/// <summary>
		/// Format 0: 256 one-byte glyph ids starting at +6, stored for codes 0 to 255, glyph 0
		/// included.
		/// </summary>
		private void InvokeGcm(out ListItem Values6, long IsDoubleColon)
		{
			Values6 = new ListItem(256);

			for (int i = 0; i < 256; i++)
			{
				Values6[i] = MdStatic[IsDoubleColon + 6 + i];
			}
		}

		/// <summary>
		/// Format 4: segCountX2 at +6 gives the byte size of each parallel array; endCode starts at
		/// +14, and startCode, idDelta and idRangeOffset follow in turn, with a 2-byte pad before
		/// startCode.
		/// </summary>
		private void HasView(out ListItem SymbolStream, long IsShuttingDown, int OptionTwo)
		{
			SymbolStream = new ListItem(0);
			// n moves in bytes, two per segment, so it indexes all four arrays at once.
			int Count = AddMatcher(IsShuttingDown + 6);
			for (int n = 0; n < Count; n += 2)
			{
				int endCode = AddMatcher(IsShuttingDown + 14 + n);
				int startCode = AddMatcher((IsShuttingDown + Count) + 16 + n);
				// Absolute position of this segment's idRangeOffset entry, the base that a nonzero
				// idRangeOffset is relative to.
				int Offset = (int)(((IsShuttingDown + Count) + Count + Count) + 16 + n);
				int glyphIndexTableStart = AddMatcher(Offset);
				int idDelta = SetUserAgent((IsShuttingDown + Count) + Count + 16 + n);

				// A nonzero idRangeOffset means glyph ids come from the glyph array at
				// idRangeOffset + 2*(code-startCode) bytes past the entry itself, reading 0 when
				// that position is past the data.
				if (glyphIndexTableStart != 0)
				{
					for (int j = startCode; j <= endCode; j++)
					{
						int Address = (glyphIndexTableStart + ((j - startCode) * 2) + Offset);
						int glyphIndexAddress = Address < MdStatic.Length ? AddMatcher(Address) : 0; 

						if (glyphIndexAddress > 0)
						{
							// idDelta is added modulo 65536, and a resulting glyph of 0 (missing
							// glyph) is not stored.
							int glyphIndex = (glyphIndexAddress + idDelta) & 0xFFFF;

							if (glyphIndex > 0)
								SymbolStream[j & OptionTwo] = glyphIndex;
						}
					}
				}
				else
				{
					// Zero idRangeOffset: glyph = (code + idDelta) & 0xFFFF, so code 65 with
					// idDelta -29 maps to glyph 36.
					for (int j = startCode; j <= endCode; j++)
					{
						int glyphIndex = (j + idDelta) & 0xFFFF;

						if (glyphIndex > 0)
							SymbolStream[j & OptionTwo] = glyphIndex;
					}
				}
			}
		}

		/// <summary>
		/// Format 6: firstCode at +6, entryCount at +8, then entryCount glyph ids for consecutive
		/// codes from firstCode; zero glyph ids are stored too.
		/// </summary>
		private void GetCertificate(out ListItem Cached, long FileNames)
		{
			int FirstCode = AddMatcher(FileNames + 6);
			int EntryCount = AddMatcher(FileNames + 8);
			Cached = new ListItem(EntryCount);

			for (int i = 0; i < EntryCount; i++)
			{
				unchecked
				{
					Cached[FirstCode+i] = (int)AddMatcher(FileNames + 10
						+ (i * 2));
				}
			}
		}

		/// <summary>
		/// Format 12: group count at +12 and 12-byte groups from +16 (start code, end code, start
		/// glyph); each code maps to startGlyph + (code - startCode).
		/// </summary>
		private void RaiseError(out ListItem SampleSize, long Subscription)
		{
			SampleSize = new ListItem(0);
			uint GroupCount = ParseReplies(Subscription + 12);
			if (GroupCount==0)
				return;
			const int MaxCharCode = 0x10FFFF;
			int LastCharCode = -1;
			for (uint i = 0; i < GroupCount; i++)
			{
				// Groups hold signed 32-bit values, so a start code above 0x7FFFFFFF reads as
				// negative.
				int startCharCode= ExtensionTest4(Subscription + 16 + (12*i));
				int endCharCode = ExtensionTest4(Subscription + 16 + 4 + (12*i));
				int startGlyphID = ExtensionTest4(Subscription + 16 + 8 + (12*i));

				if (endCharCode > MaxCharCode)
					endCharCode = MaxCharCode;
				// Codes already covered by an earlier group are skipped, so the first group wins:
				// after 0x20-0x7E, a group 0x70-0x80 only adds 0x7F and 0x80.
				int firstCharCode = Math.Max(startCharCode, LastCharCode + 1);

				for (int j = firstCharCode; j <= endCharCode; j++)
				{
					SampleSize[j] = checked(startGlyphID + j - startCharCode);
				}				

				// LastCharCode only moves forward, so a later group lying inside an earlier one
				// writes nothing.
				if (endCharCode > LastCharCode)
					LastCharCode = endCharCode;
			}
		}

		/// <summary>
		/// Reads post: italic angle as 16.16 at +4, underline position at +8, underline thickness
		/// at +10 and the 32-bit isFixedPitch at +12.
		/// </summary>
		private void ToNumber()
		{
			long postLoc = KeepCursor["post"].AgentVar;
			Managed = TestQuery(postLoc + 4);
			DontCare = SetUserAgent(postLoc + 8);
			Nickname = SetUserAgent(postLoc + 10);

			uint IsFixedPitch = ParseReplies(postLoc + 12);
			// Nonzero low bit sets PDF flag bit 1 (FixedPitch).
			if ((IsFixedPitch & 0x01) != 0) //isFixedPitch != 0
				Repositories |= (byte)(IsFixedPitch & 0x01);
		}

		/// <summary>
		/// OS/2 is optional; without it the hhea metrics and default zeros stay.
		/// </summary>
		private void RemoveTest1()
		{
			PricedOrder OS2;
			if (!KeepCursor.TryGetValue("OS/2", out OS2))
				return;

			long OS2Loc = OS2.AgentVar;
			ushort version = AddMatcher(OS2Loc);
			int fsSelection = AddMatcher(OS2Loc+8);
			ResponseMock = ((fsSelection & 0xF) == 2);
 
			TrueBlock = SetUserAgent(OS2Loc+26);
			TimeRemaining = SetUserAgent(OS2Loc+28);
			

			// High byte of the 16-bit field at offset 30 (the family-class id): 1 to 7 set the
			// serif bit 2, 12 sets bit 4 and 10 sets bit 8.
			byte panosnSerifStyle = unchecked ((byte)(SetUserAgent(OS2Loc + 30) >> 8));
			if (panosnSerifStyle < 8 && panosnSerifStyle > 0)
				Repositories |= 0x00000002; //serif

			if (panosnSerifStyle == 12)
				Repositories |= 0x00000004; //symbolic

			if (panosnSerifStyle == 10)
				Repositories |= 0x00000008; //script

			// Typo ascender, descender and line gap override the hhea values only when they have
			// the expected sign, so zero or wrong-sign entries keep the hhea numbers.
			int sTypoAscender = SetUserAgent(OS2Loc + 68);
			if (sTypoAscender > 0)
				DieException = sTypoAscender;

			int sTypoDescender = SetUserAgent(OS2Loc + 70);
			if (sTypoDescender < 0)
				RxNumber = sTypoDescender;

			int sTypoLineGap = SetUserAgent(OS2Loc + 72);
			if (sTypoLineGap > 0)
				Properties = sTypoLineGap;

			if (version>1)
				CNOTCount = SetUserAgent(OS2Loc+88);
		}

		/// <summary>
		/// Reads the advance of each full hmtx record; records are 4 bytes, advance then left side
		/// bearing, and the bearing is skipped.
		/// </summary>
		private void HavingToWhere()
		{
			ulong Offset = KeepCursor["hmtx"].AgentVar;
			RemoteUrl = new int[TypeGen];
			long hmtxPos = unchecked ((long)Offset);
			for (int i = 0; i < TypeGen; i++)
			{
				RemoteUrl[i] = SetUserAgent(hmtxPos);
				hmtxPos += 4;
			}
		}

		/// <summary>
		/// Loads kern data only from the first subtable whose coverage high byte (format) is 0 and
		/// whose low bits say horizontal and not minimum; any later subtables are ignored.
		/// </summary>
		private void GetArgs()
		{
			if (!KeepCursor.TryGetValue("kern", out var kern))
				return ;

			long kernLoc = kern.AgentVar;
			int nTables = AddMatcher(kernLoc + 2);
			long currPos = kernLoc + 4;
			for (int j = 0; j < nTables; j++)
			{
				byte coverage1 = MdStatic[currPos + 4];
				int coverage2 = MdStatic[currPos + 5];
				if (coverage1 == 0 && (coverage2 & 0x3) == 1) //Horizontal kerning
				{
					EmitReadField(currPos + 6);
					return;
				}
				// Non-matching subtables are skipped by their own length field at +2.
				int length = AddMatcher(currPos + 2);
				currPos += length;
			}
		}

		/// <summary>
		/// Lazy loader for layout data; each part is built at most once, and after this call all
		/// three objects exist even if the font lacks the tables.
		/// </summary>
		internal void GetKeyNames()
		{
			if (Tolerence == null)
				SortChildren();
			if (Instance == null)
				ConnectAsync();
			if (InlineString == null)
				BuildCookie();
		}

		/// <summary>
		/// Creates the kerning map once, even when the font has no kern table, so a later call does
		/// not rescan.
		/// </summary>
		internal void GenProtoLight()
		{
			if (SyncUp == null)
			{
				SyncUp = new ProcessRunner();
				GetArgs();
			}
		}

		/// <summary>
		/// Format 0 kern data: pair count first, then 8 bytes of search fields, then 6-byte pairs
		/// (left glyph, right glyph, signed value).
		/// </summary>
		private void EmitReadField(long ViewState)
		{
			int nPairs = AddMatcher(ViewState);
			long currentPos = ViewState + 8;
			for (int i = 0; i < nPairs; i++)
			{
				unchecked
				{
					// Left and right glyph ids are combined into one key by MapReader.Support; a
					// repeated pair overwrites the earlier value.
					SyncUp[MapReader.Support(AddMatcher(currentPos),
						AddMatcher(currentPos + 2))] = (int)(SetUserAgent(currentPos + 4));
				}
				currentPos += 6;
			}
		}

		/// <summary>
		/// Only major version 1 is accepted; the 16-bit value at +2 must be 0 to 3, and the class
		/// definition at the offset stored at +4 is parsed into LeftWidth.
		/// </summary>
		private void SortChildren()
		{
			Tolerence = new ChainsawTarget();
			PricedOrder GDef;
			if (!KeepCursor.TryGetValue("GDEF", out GDef))
				return;
			long GDefLoc = GDef.AgentVar;
			ushort Version = AddMatcher(GDefLoc);
			if (Version != 1)
				return;
			int GlyphClassDefOffset = AddMatcher(GDefLoc + 2);
			if (GlyphClassDefOffset!=0 && GlyphClassDefOffset != 1 && GlyphClassDefOffset != 2 && GlyphClassDefOffset != 3)
				return;
			ushort MarkAttachClassDefOffset = AddMatcher(GDefLoc + 4);
			if (MarkAttachClassDefOffset > 0)
				Tolerence.LeftWidth = TransformText(GDefLoc + MarkAttachClassDefOffset);
		}

		/// <summary>
		/// Builds the substitution data from GSUB, with OnShiftTab handling each lookup subtable.
		/// </summary>
		private void ConnectAsync()
		{
			Instance = new FoldingMargin();
			CreateInstance("GSUB", OnShiftTab, Instance); 
		}

		/// <summary>
		/// Builds the positioning data from GPOS, with SetRVA handling each lookup subtable.
		/// </summary>
		private void BuildCookie()
		{
			InlineString = new MvxDebugTrace();
			CreateInstance("GPOS", SetRVA, InlineString);
		}

		/// <summary>
		/// Shared GSUB/GPOS header parse: major version 1 and minor 0 or 1 only, then script,
		/// feature and lookup lists at the offsets stored at +4, +6 and +8, each relative to the
		/// table start.
		/// </summary>
		private void CreateInstance(string FoldingManager, 
			Action<long, int, SeqReadResult, ushort> FalseStatement, PredefinedType IsAddOn)
		{
			PricedOrder GAdvSub;
			if (!KeepCursor.TryGetValue(FoldingManager, out GAdvSub))
				return;
			long GAdvSubLoc = GAdvSub.AgentVar;
			ushort Version = AddMatcher(GAdvSubLoc);
			if (Version != 1)
				return;
			int MinorVersion = AddMatcher(GAdvSubLoc + 2);
			if (MinorVersion != 0 && MinorVersion != 1)
				return;
			int ScriptListOffset = AddMatcher(GAdvSubLoc + 4);
			int FeatureListOffset = AddMatcher(GAdvSubLoc + 6);
			int LookupListOffset = AddMatcher(GAdvSubLoc + 8);
			int FeatureVariationsOffset = AddMatcher(GAdvSubLoc + 10);

			SetCount(GAdvSubLoc + ScriptListOffset, IsAddOn.ContentMode);
			ToRavenCommit(GAdvSubLoc + FeatureListOffset, IsAddOn.PipelineItems);
			BuildModule(GAdvSubLoc + LookupListOffset, IsAddOn.ReadInt, FalseStatement);
			//Discard FeatureVariations. It is not needed for PDF support.
		}

		/// <summary>
		/// Script list: count, then 6-byte records of a 32-bit tag and a 16-bit offset relative to
		/// the list start.
		/// </summary>
		private void SetCount(long Segments, BenchEngine ProperName)
		{
			int FileTime = AddMatcher(Segments);
			ProperName.TestMatches(FileTime);
			for (int i = 0; i < FileTime; i++)
			{
				ColumnType(Segments, 2 + (i * 6), ProperName[i]);
			}
		}

		private void ColumnType(long IsCaptured, long LeftMost, NancyFxSection VimHost)
		{
			VimHost.Mobile = ParseReplies(IsCaptured + LeftMost);
			ushort ScriptOffset = AddMatcher(IsCaptured + LeftMost + 4);
			LogsFor(IsCaptured + ScriptOffset, VimHost);
		}

		/// <summary>
		/// Reads only the default language system; script tables without one keep no data, and
		/// their per-language records are never read.
		/// </summary>
		private void LogsFor(long AccountKey, NancyFxSection IsNoMangle)
		{
			int DefaultLanguageSystemOffset = AddMatcher(AccountKey);
			if (DefaultLanguageSystemOffset == 0)
				return;			

			long DefaultLSPos = AccountKey + DefaultLanguageSystemOffset;
			IsNoMangle.RadiusInt = AddMatcher(DefaultLSPos + 2);
			// Language system layout: required feature index at +2, feature index count at +4,
			// indices from +6.
			ushort LangSysCount = AddMatcher(DefaultLSPos + 4);
			ushort[] LSIdx = new ushort[LangSysCount];
			for (int i = 0; i < LangSysCount; i++)
			{
				LSIdx[i] = AddMatcher(DefaultLSPos+6 + (i*2));
			}

			IsNoMangle.OneWay(LSIdx);
		}

		/// <summary>
		/// Reports whether the GSUB object exists, which is true after GetKeyNames even when the
		/// font has no GSUB table.
		/// </summary>
		internal bool ReadFile()
		{
			bool hasGpos = Instance != null;
			return hasGpos;
		}

		/// <summary>
		/// Feature list: count, then 6-byte records (32-bit tag, offset relative to the list
		/// start).
		/// </summary>
		private void ToRavenCommit(long LogOnProvider, XmlPIMapping Humidity)
		{
			int FileTime = AddMatcher(LogOnProvider);
			Humidity.ReadValues(FileTime);

			for (int i = 0; i < FileTime; i++)
			{
				AddQueryInput(LogOnProvider, 2 + (i * 6), Humidity[i]);
			}
		}

		private void AddQueryInput(long Filename, long DefaultCharset, 
			TypeElement CollectionType)
		{
			CollectionType.UserDefined = ParseReplies(Filename + DefaultCharset);
			ushort ScriptOffset = AddMatcher(Filename + DefaultCharset + 4);
			TestToList(Filename + ScriptOffset, CollectionType);
		}

		/// <summary>
		/// Without GSUB data the writer's Initializer is called instead of applying substitutions.
		/// </summary>
		internal void GetNextElement(SymbolWriter DefaultCreator)
		{
			if (Instance == null)
			{
				DefaultCreator.Initializer();
				return;
			}
			Instance.Test1x1x0(DefaultCreator, Tolerence);
		}

		/// <summary>
		/// Positioning also needs the advance widths in RemoteUrl, so it assumes ConvertNodes has
		/// run.
		/// </summary>
		internal void GetCountBasic(SymbolWriter ShippingCode)
		{
			if (InlineString == null)
			{
				ShippingCode.Initializer();
				return;
			}

			InlineString.SendIdle(ShippingCode, RemoteUrl, 0, Tolerence);
		}

		/// <summary>
		/// Feature table: lookup index count at +2 and indices from +4; feature parameters at +0
		/// are ignored.
		/// </summary>
		private void TestToList(long ArchiveEvery, TypeElement Lexeme)
		{
			ushort FeatureIndicesCount = AddMatcher(ArchiveEvery + 2);
			ushort[] FeatureIndices = new ushort[FeatureIndicesCount];
			for (int i = 0; i < FeatureIndicesCount; i++)
			{
				FeatureIndices[i] = AddMatcher(ArchiveEvery + 4 + (i * 2));
			}
			Lexeme.TryRaven(FeatureIndices);
		}

		/// <summary>
		/// Lookup list: count then offsets relative to the list; each lookup's subtables go to the
		/// GSUB or GPOS callback.
		/// </summary>
		private void BuildModule(long Durable, BamlRecordType IsShutdown, Action<long, int, SeqReadResult, ushort> TypeUri)
		{
			int LookupCount = AddMatcher(Durable);
			IsShutdown.SetPrinter(LookupCount);
			for (int i = 0; i < LookupCount; i++)
			{
				int LookupStart = AddMatcher(Durable + 2 + (i * 2));
				NextResult(Durable + LookupStart, IsShutdown[i], TypeUri);
			}
		}

		/// <summary>
		/// Lookup table: type, flag, subtable count, then subtable offsets relative to the lookup;
		/// the type is passed on so the callback can dispatch.
		/// </summary>
		private void NextResult(long Battery, SeqReadResult DisplayName, Action<long, int, SeqReadResult, ushort> IsWin32)
		{
			ushort Type = AddMatcher(Battery);
			DisplayName.ActionMessage = Type;
			DisplayName.DeviceName = AddMatcher(Battery + 2);
			int SubtableCount = AddMatcher(Battery + 4);
			DisplayName.NoColoringTest(SubtableCount);
			for (int i = 0; i < SubtableCount; i++)
			{
				ushort SubtableOffset = AddMatcher(Battery + 6 + (i * 2));
				IsWin32(Battery + SubtableOffset, i, DisplayName, Type);
			}
		}

		/// <summary>
		/// GSUB lookup types: 1 single, 2 multiple, 4 ligature, 5 context, 6 chaining context, 7
		/// extension, 8 reverse chaining; type 3 and unknown types add nothing.
		/// </summary>
		private void OnShiftTab(long ReadMore, int ActiveText, SeqReadResult PagePos, ushort OAuthConsumer)
		{
			ushort SubstFormat = AddMatcher(ReadMore);
			switch (OAuthConsumer)
			{
				case 1:
					DistinctBy(ReadMore, ActiveText, PagePos, SubstFormat);
					break;
				case 2:
					AddAnnotation(ReadMore, ActiveText, PagePos);
					break;
				case 8:
					AddCompilation(ReadMore, ActiveText, PagePos);
					break;
				case 4:
					ReadByName(ReadMore, ActiveText, PagePos);
					break;
				case 5:
					ResizeCanvas(ReadMore, ActiveText, PagePos, SubstFormat);
					break;
				case 6:
					PrintMethods(ReadMore, ActiveText, PagePos, SubstFormat);
					break;
				case 7:
					TestOperator(ReadMore, ActiveText, PagePos);
					break;
			}
		}

		/// <summary>
		/// Single substitution: format 1 stores one signed delta added to every covered glyph,
		/// format 2 an explicit substitute per coverage index.
		/// </summary>
		private void DistinctBy(long UniqueKey, int TypeOfParsing, 
			SeqReadResult SourceTypeID, ushort Confirmed)
		{
			switch (Confirmed)
			{
				case 1:
					AstNode Lookup1 = new AstNode();
					SourceTypeID.GetTokenSecret(TypeOfParsing, Lookup1);
					// Coverage offsets are relative to the subtable start, as are all the other
					// offsets in these parsers.
					Lookup1.BindingModes = HttpPostAsync(UniqueKey + AddMatcher(UniqueKey + 2));
					Lookup1.NotInheritable = SetUserAgent(UniqueKey + 4);
					break;
				case 2:
					TGlyphSubset Lookup2 = new TGlyphSubset();
					SourceTypeID.GetTokenSecret(TypeOfParsing, Lookup2);
					Lookup2.BindingModes = HttpPostAsync(UniqueKey + AddMatcher(UniqueKey + 2));
					int FooBar = AddMatcher(UniqueKey + 4);
					Lookup2.IntConst(FooBar);

					for (int i = 0; i < FooBar; i++)
					{
						Lookup2.SetVersion(i, SetUserAgent(UniqueKey + 6 + (i * 2)));
					}
					break;
			}
		}

		/// <summary>
		/// Multiple substitution: a sequence count at +4, then offsets to sequences that each hold
		/// a glyph count followed by the replacement glyphs.
		/// </summary>
		private void AddAnnotation(long Invoker, int AppSecret, 
			SeqReadResult Members)
		{
			EntityResolver Lookup3 = new EntityResolver();
			Members.GetTokenSecret(AppSecret, Lookup3);
			Lookup3.BindingModes = HttpPostAsync(Invoker + AddMatcher(Invoker + 2));
			int SetCount = AddMatcher(Invoker + 4);
			Lookup3.GetAttributes(SetCount);

			for (int i = 0; i < SetCount; i++)
			{
				int CoverageOffset = AddMatcher(Invoker + 6 + (i * 2));
				int CoverageFormat = AddMatcher(Invoker + CoverageOffset);
				ushort[] Coverages = new ushort[CoverageFormat];
				for (int j = 0; j < CoverageFormat; j++)
				{
					Coverages[j] = AddMatcher(Invoker + CoverageOffset + 2 + (j * 2));
				}
				Lookup3.HeaderExpose(i, Coverages);
			}
		}

		/// <summary>
		/// Ligature substitution: ligature sets per covered glyph, each holding ligatures of the
		/// form ligature glyph, component count, then count-1 components.
		/// </summary>
		private void ReadByName(long FontColor, int IntRange, 
			SeqReadResult ArrayItemCount)
		{
			OptionalOrder Lookup4 = new OptionalOrder();
			ArrayItemCount.GetTokenSecret(IntRange, Lookup4);
			Lookup4.BindingModes = HttpPostAsync(FontColor + AddMatcher(FontColor + 2));
			int ClassValue = AddMatcher(FontColor + 4);
			Lookup4.SetRangeIL(ClassValue);

			for (int i = 0; i < ClassValue; i++)
			{
				int ClassOffset = AddMatcher(FontColor + 6 + (i * 2));
				int PairSet2Count = AddMatcher(FontColor + ClassOffset);
				Lookup4.SetParamProps(i, PairSet2Count);
				for (int j = 0; j < PairSet2Count; j++)
				{
					// Ligature offsets are relative to their ligature set, so ClassOffset is added
					// to make them relative to the subtable.
					int PairValueOffset = AddMatcher(FontColor + ClassOffset + 2 + (j * 2)) + ClassOffset;
					ushort ValueFormat1 = AddMatcher(FontColor + PairValueOffset);
					int ValueFormat2 = AddMatcher(FontColor + PairValueOffset + 2);
					ushort[] Records = new ushort[ValueFormat2 - 1];
					for (int k = 0; k < ValueFormat2 - 1; k++)
					{
						Records[k] = AddMatcher(FontColor + PairValueOffset + 4 + (k * 2));
					}

					Lookup4.AsDeleteLeft(i, j, Records, ValueFormat1);
				}
			}
		}
		
		/// <summary>
		/// Context substitution formats 1 and 2 share one reader, told by the flag whether a class
		/// definition is present; format 3 uses coverages.
		/// </summary>
		private void ResizeCanvas(long CurrentProcess, int ShouldIgnore, 
			SeqReadResult DataSubtype, ushort AnIEnumerable)
		{
			switch (AnIEnumerable)
			{
				case 1:
					BuildEventBus(CurrentProcess, ShouldIgnore, DataSubtype, false);
					break;
				case 2:
					BuildEventBus(CurrentProcess, ShouldIgnore, DataSubtype, true);
					break;
				case 3: 
					NodeEnd(CurrentProcess, ShouldIgnore, DataSubtype);
					break;
			}
		}

		/// <summary>
		/// Format 2 has a class definition offset at +4 that shifts the remaining header by 2
		/// bytes; a zero rule-set offset means no rules for that index.
		/// </summary>
		private void BuildEventBus(long IsEmail, int Manufacture, 
			SeqReadResult JobStoreType, bool Surname)
		{
			int SkipForHeaders = 0;
			ConstantCast SecretStore1 = new ConstantCast(Surname);
			JobStoreType.GetTokenSecret(Manufacture, SecretStore1);
			SecretStore1.BindingModes = HttpPostAsync(IsEmail + AddMatcher(IsEmail + 2));

			if (Surname)
			{
				SecretStore1.InformToken(TransformText(IsEmail + AddMatcher(IsEmail + 4)));
				SkipForHeaders = 2;
			}

			int RuleSetCount = AddMatcher(IsEmail + SkipForHeaders + 4);
			SecretStore1.NextNewLine(RuleSetCount);

			for (int i = 0; i < RuleSetCount; i++)
			{
				int RuleSetOffset = AddMatcher(IsEmail + SkipForHeaders + 6 + (i * 2));
				if (RuleSetOffset != 0)
				{
					int ChainSubRuleCount = AddMatcher(IsEmail + RuleSetOffset);
					SecretStore1.GetCallstack(i, ChainSubRuleCount);
					for (int j = 0; j < ChainSubRuleCount; j++)
					{
						// Rule offsets are relative to their rule set, made subtable-relative by
						// adding RuleSetOffset.
						int ChainSubRuleOffset = AddMatcher(IsEmail + RuleSetOffset + 2 + (j * 2)) + RuleSetOffset;
						ushort InputGlyphCount = AddMatcher(IsEmail + ChainSubRuleOffset);
						int SubstCount = AddMatcher(IsEmail + ChainSubRuleOffset + 2);
						// The first input glyph is given by coverage or class, so only count-1
						// inputs are stored; the substitution records (sequence index, lookup
						// index) follow right after.
						ushort[] InputGlyphs = new ushort[InputGlyphCount - 1];
						for (int k = 0; k < InputGlyphCount - 1; k++)
						{
							InputGlyphs[k] = AddMatcher(IsEmail + ChainSubRuleOffset + 4 + (k * 2));
						}
						long NextOffset = IsEmail + ChainSubRuleOffset + 4 + ((InputGlyphCount - 1) * 2);
						TimerMessage[] SubstLookupRecords = new TimerMessage[SubstCount];
						for (int k = 0; k < SubstCount; k++)
						{
							SubstLookupRecords[k].MyThread = AddMatcher(NextOffset + (k * 4));
							SubstLookupRecords[k].STRINGTABLE = AddMatcher(NextOffset + (k * 4) + 2);
						}
						SecretStore1.ExistsImpl(i, j, null, 					
							InputGlyphs, null, SubstLookupRecords);
					}
				}
			}
		}

		/// <summary>
		/// Context format 3: glyph count at +2, substitution count at +4, glyph count coverage
		/// offsets from +6, then the substitution records.
		/// </summary>
		private void NodeEnd(long TestDataFile, int LongValue, 
			SeqReadResult Component1)
		{
			TLigatureSubst Lookup8 = new TLigatureSubst();
			Component1.GetTokenSecret(LongValue, Lookup8);
			int AssignedCount = AddMatcher(TestDataFile + 2);
			Lookup8.GetGacPath(AssignedCount);

			for (int i = 0; i < AssignedCount; i++)
			{
				long AssignedOffset = AddMatcher(TestDataFile + 6 + (i * 2));
				Lookup8.ResolveBase(i, HttpPostAsync(TestDataFile + AssignedOffset));
			}

			// Substitution records begin right after the coverage offsets, at 6 + 2*glyphCount.
			long NextPos = TestDataFile + 6 + (AssignedCount * 2);
			int BacktrackCount = AddMatcher(TestDataFile + 4);
			Lookup8.TestUnderflow(BacktrackCount);
			TestStrictRead(Lookup8.ConvertItems, NextPos, BacktrackCount);
		}	

		/// <summary>
		/// Chaining context: formats 1 and 2 share one reader, format 3 uses coverages.
		/// </summary>
		private void PrintMethods(long ObjectsToParse, int Checklist, 
			SeqReadResult MaxServerCount, ushort RemovalLength)
		{
			switch (RemovalLength)
			{
				case 1:
					GetHandleType(ObjectsToParse, Checklist, MaxServerCount, false);
					break;
				case 2:
					GetHandleType(ObjectsToParse, Checklist, MaxServerCount, true);
					break;
				case 3:
					GetHttpVerb(ObjectsToParse, Checklist, MaxServerCount);
					break;
			}
		}

		/// <summary>
		/// Format 2 has three class definition offsets at +4, +6 and +8, shifting the rest of the
		/// header by 6 bytes.
		/// </summary>
		private void GetHandleType(long Upsert, int VarianceToken, 
			SeqReadResult IsUnknownBang, bool LastYYValue)
		{
			int SkipForHeaders = 0;
			ConstantCast SecretStore2 = new ConstantCast(LastYYValue);
			IsUnknownBang.GetTokenSecret(VarianceToken, SecretStore2);
			SecretStore2.BindingModes = HttpPostAsync(Upsert + AddMatcher(Upsert + 2));
			if (LastYYValue)
			{
				SecretStore2.PushNewItem(TransformText(Upsert + AddMatcher(Upsert + 4)));
				SecretStore2.InformToken(TransformText(Upsert + AddMatcher(Upsert + 6)));
				SecretStore2.LoadTestModule(TransformText(Upsert + AddMatcher(Upsert + 8)));
				SkipForHeaders = 6;
			}

			int RuleSetCount = AddMatcher(Upsert + SkipForHeaders + 4);
			SecretStore2.NextNewLine(RuleSetCount);

			for (int i = 0; i < RuleSetCount; i++)
			{
				int RuleSetOffset = AddMatcher(Upsert + SkipForHeaders + 6 + (i * 2));
				if (RuleSetOffset != 0)
				{
					int RuleCount = AddMatcher(Upsert + RuleSetOffset);
					SecretStore2.GetCallstack(i, RuleCount);
					for (int j = 0; j < RuleCount; j++)
					{
						int RuleOffset = AddMatcher(Upsert + RuleSetOffset + 2 + (j * 2)) + RuleSetOffset;
						long LookupPtr = Upsert + RuleOffset;
						// Each rule holds four arrays in sequence, each preceded by its own count:
						// glyphs, then count-1 glyphs, then glyphs, then 4-byte records; they are
						// passed to ExistsImpl in that order.
						ushort GlyphCount = AddMatcher(LookupPtr);
						ushort[] InputGlyphs = new ushort[GlyphCount];
						for (int k = 0; k < GlyphCount; k++)
						{
							InputGlyphs[k] = AddMatcher(LookupPtr + 2 + (k * 2));
						}
						// Each array's end sets the next count's position, so a wrong count shifts
						// every following read.
						LookupPtr = LookupPtr + 2 + (GlyphCount * 2);
						ushort SubstCount = AddMatcher(LookupPtr);
						ushort[] SubstLookupRecords = new ushort[SubstCount - 1];
						for (int k = 0; k < SubstCount - 1; k++)
						{
							SubstLookupRecords[k] = AddMatcher(LookupPtr + 2 + (k * 2));
						}
						LookupPtr = LookupPtr + 2 + ((SubstCount - 1) * 2);
						ushort LookaheadGlyphCount = AddMatcher(LookupPtr);
						ushort[] LookaheadGlyphs = new ushort[LookaheadGlyphCount];
						for (int k = 0; k < LookaheadGlyphCount; k++)
						{
							LookaheadGlyphs[k] = AddMatcher(LookupPtr + 2 + (k * 2));
						}
						LookupPtr = LookupPtr + 2 + (LookaheadGlyphCount * 2);
						ushort LookbackGlyphCount = AddMatcher(LookupPtr);
						TimerMessage[] LookbackGlyphs = new TimerMessage[LookbackGlyphCount];
						for (int k = 0; k < LookbackGlyphCount; k++)
						{
							LookbackGlyphs[k].MyThread = AddMatcher(LookupPtr + 2 + (k * 4));
							LookbackGlyphs[k].STRINGTABLE = AddMatcher(LookupPtr + 2 + (k * 4) + 2);
						}

						SecretStore2.ExistsImpl(i, j, InputGlyphs, 
							SubstLookupRecords, LookaheadGlyphs, LookbackGlyphs);
					}
				}
			}
		}

		/// <summary>
		/// Chaining format 3: three coverage lists in sequence (each a count then offsets), then
		/// the substitution records.
		/// </summary>
		private void GetHttpVerb(long Deletions, int CustomMapper, 
			SeqReadResult DebuggerCore)
		{
			TLigatureSubst SimpleSubstCore = new TLigatureSubst();
			DebuggerCore.GetTokenSecret(CustomMapper, SimpleSubstCore);
			int AssignedCount = AddMatcher(Deletions + 2);
			SimpleSubstCore.SetPermissions(AssignedCount);

			for (int i = 0; i < AssignedCount; i++)
			{
				long AssignedGlyphs = AddMatcher(Deletions + 4 + (i * 2));
				SimpleSubstCore.AddWhere(i, HttpPostAsync(Deletions + AssignedGlyphs));
			}

			// Each list starts right after the previous one: 4 + 2*count for the first, then 2 +
			// 2*count for the next.
			long NextPos = Deletions + 4 + (AssignedCount * 2);
			int AssignedCount2 = AddMatcher(NextPos);
			SimpleSubstCore.GetGacPath(AssignedCount2);

			for (int i = 0; i < AssignedCount2; i++)
			{
				long AssignedAlternates = AddMatcher(NextPos + 2 + (i * 2));
				SimpleSubstCore.ResolveBase(i, HttpPostAsync(Deletions + AssignedAlternates));
			}

			NextPos = NextPos + 2 + (AssignedCount2 * 2);
			int BacktrackCount = AddMatcher(NextPos);
			SimpleSubstCore.TestMinBson(BacktrackCount);

			for (int i = 0; i < BacktrackCount; i++)
			{
				long BacktrackGlyphsOffset = AddMatcher(NextPos + 2 + (i * 2));
				SimpleSubstCore.GetBookmarks(i, HttpPostAsync(Deletions + BacktrackGlyphsOffset));
			}

			NextPos = NextPos + 2 + (BacktrackCount * 2);
			int BacktrackCount2 = AddMatcher(NextPos);
			SimpleSubstCore.TestUnderflow(BacktrackCount2);
			TestStrictRead(SimpleSubstCore.ConvertItems, NextPos + 2, BacktrackCount2);
		}

		/// <summary>
		/// Extension substitution: the real lookup type at +2 and a 32-bit offset to the real
		/// subtable at +4; nested extension type 7 is ignored to avoid looping.
		/// </summary>
		private void TestOperator(long HasMethods, int AutoSort, 
			SeqReadResult TheImage)
		{
			ushort SubstSubstFormat = AddMatcher(HasMethods + 2);
			// The lookup's type is replaced by the wrapped type before the nested subtable is
			// parsed.
			if (SubstSubstFormat == 7)
				return;
			TheImage.ActionMessage = SubstSubstFormat;

			long ExtensionOffset = ParseReplies(HasMethods + 4);
			OnShiftTab(HasMethods + ExtensionOffset, AutoSort, TheImage, SubstSubstFormat);
		}

		/// <summary>
		/// Reverse chaining: backtrack coverages, lookahead coverages, then the substitute glyph
		/// list, each preceded by its count.
		/// </summary>
		private void AddCompilation(long EndDateTime, int AsString, SeqReadResult Combiner)
		{
			SlotSym32 SlotCallback = new SlotSym32();
			Combiner.GetTokenSecret(AsString, SlotCallback);
			SlotCallback.BindingModes = HttpPostAsync(EndDateTime + AddMatcher(EndDateTime + 2));

			int SetCount = AddMatcher(EndDateTime + 4);
			SlotCallback.ToUInt32LE(SetCount);

			for (int i = 0; i < SetCount; i++)
			{
				long SetOffset = AddMatcher(EndDateTime + 6 + (i * 2));
				SlotCallback.EmitPrologue(i, HttpPostAsync(EndDateTime + SetOffset));
			}

			long NextPos = EndDateTime + 6 + (SetCount * 2);
			int BacktrackCount2 = AddMatcher(NextPos);
			SlotCallback.GetLinuxPath(BacktrackCount2);

			for (int i = 0; i < BacktrackCount2; i++)
			{
				long BacktrackGlyphsOffset = AddMatcher(NextPos + 2 + (i * 2));
				SlotCallback.PauseJob(i, HttpPostAsync(EndDateTime + BacktrackGlyphsOffset));
			}

			NextPos = NextPos + 2 + (BacktrackCount2 * 2);
			int InputGlyphsCount = AddMatcher(NextPos);
			SlotCallback.InferredType2D(InputGlyphsCount);

			for (int i = 0; i < InputGlyphsCount; i++)
			{
				SlotCallback.CreateContext(i, AddMatcher(NextPos + 2 + (i * 2)));
			}
		}

		/// <summary>
		/// Reads count 4-byte records of two 16-bit values each and hands each to the callback with
		/// its index.
		/// </summary>
		private void TestStrictRead(Action<int, TimerMessage> RunCount, 
			long RestCMD, int HadErrors)
		{
			for (int i = 0; i < HadErrors; i++)
			{
				TimerMessage InputGlyph;
				InputGlyph.MyThread = AddMatcher(RestCMD + (i * 4));
				InputGlyph.STRINGTABLE = AddMatcher(RestCMD + (i * 4) + 2);
				RunCount(i, InputGlyph);
			}	
		}

		/// <summary>
		/// GPOS lookup types: 1 single, 2 pair, 3 cursive, 4 mark-to-base, 5 mark-to-ligature, 6
		/// mark-to-mark, 7 context, 8 chaining, 9 extension; 7 and 8 reuse the GSUB context
		/// readers.
		/// </summary>
		private void SetRVA(long IsMatch, int Template, 
			SeqReadResult WrittenEvents, ushort LoggerFactory)
		{
			ushort PosSubstFormat = AddMatcher(IsMatch);
			switch (LoggerFactory)
			{
				case 1:
					OpenDefault(IsMatch, Template, WrittenEvents, PosSubstFormat);
					break;
				case 2:
					TryRead(IsMatch, Template, WrittenEvents, PosSubstFormat);
					break;
				case 3:
					RunCodeGen(IsMatch, Template, WrittenEvents);
					break;
				case 4:
					ReadToken(IsMatch, Template, WrittenEvents, false);
					break;
				case 5:
					RestartService(IsMatch, Template, WrittenEvents);
					break;
				case 6:
					ReadToken(IsMatch, Template, WrittenEvents, true);
					break;
				case 7:
					ResizeCanvas(IsMatch, Template, WrittenEvents, PosSubstFormat);
					break;
				case 8:
					PrintMethods(IsMatch, Template, WrittenEvents, PosSubstFormat);
					break;
				case 9:
					GetMonthNumber(IsMatch, Template, WrittenEvents);
					break;
			}
		}

		/// <summary>
		/// Value record preceded by its own 16-bit format word.
		/// </summary>
		private BigDecimalOps FormatTimeSpan(long Document)
		{
			BigDecimalOps Anchor = new BigDecimalOps();
			Anchor.InvoicePayment = (WordList)AddMatcher(Document);
			CanSerialize(Document + 2, ref Anchor);
			return Anchor;
		}

		/// <summary>
		/// Reads up to four signed 16-bit fields, each present only when the matching flag on the
		/// value record is set, so the field positions pack together with no gaps.
		/// </summary>
		private void CanSerialize(long Relations, ref BigDecimalOps AutoHideDelay)
		{
			int RelPos = 0;
			if (AutoHideDelay.StatusUrl)
			{
				AutoHideDelay.Verbose = SetUserAgent(Relations + RelPos);
				RelPos += 2;
			}
			if (AutoHideDelay.VisibilityMask)
			{
				AutoHideDelay.LabelPoint = SetUserAgent(Relations + RelPos);
				RelPos += 2;
			}
			if (AutoHideDelay.Detector)
			{
				AutoHideDelay.IMPLICIT = SetUserAgent(Relations + RelPos);
				RelPos += 2;
			}
			if (AutoHideDelay.Counter2)
			{
				AutoHideDelay.TeamWrite = SetUserAgent(Relations + RelPos);
				RelPos += 2;
			}
		}

		/// <summary>
		/// Anchor table at an offset relative to Predecessors; offset 0 means no anchor and returns
		/// the shared OrElse value.
		/// </summary>
		private FieldsDocument TrueAndFalse(long Predecessors, ushort TheProperty)
		{
			// Anchor layout: format at +0, x at +2, y at +4; one format also reads a 16-bit value
			// at +8.
			if (TheProperty == 0)
				return FieldsDocument.OrElse;

			FieldsDocument Anchor = new FieldsDocument();
			Anchor.OauthVersion = (CastExpression)AddMatcher(Predecessors + TheProperty);
			Anchor.FormData = SetUserAgent(Predecessors + TheProperty + 2);
			Anchor.AngleValue = SetUserAgent(Predecessors + TheProperty + 4);

			if (Anchor.OauthVersion == CastExpression.Mention)
				Anchor.SelectMatch = AddMatcher(Predecessors + TheProperty + 8);

			return Anchor;
		}

		/// <summary>
		/// Mark array: count, then 4-byte records of class and anchor offset, with anchors relative
		/// to the mark array start.
		/// </summary>
		private RunningSearch[] CheckTargets(long CleanShutdown)
		{
			ushort GlyphcOunt = AddMatcher(CleanShutdown);
			long Position = CleanShutdown + 2;
			RunningSearch[] Result = new RunningSearch[GlyphcOunt];
			for (int FlxGotoTypeFromFile = 0; FlxGotoTypeFromFile < GlyphcOunt; FlxGotoTypeFromFile++)
			{
				Result[FlxGotoTypeFromFile].Today = AddMatcher(Position);
				Result[FlxGotoTypeFromFile].SecretType = TrueAndFalse(CleanShutdown,
					AddMatcher(Position + 2));
				Position += 4;
			}

			return Result;
		}

		/// <summary>
		/// Single adjustment: format 1 applies one value record to every covered glyph, format 2
		/// stores one per coverage index.
		/// </summary>
		private void OpenDefault(long TheString2, int NotifyChange, 
			SeqReadResult TokenResponse, ushort SpaDeepTissue)
		{
			switch (SpaDeepTissue)
			{
				case 1:
					ActionsFor(TheString2, NotifyChange, TokenResponse);
					break;
				case 2:
					TestIntersect(TheString2, NotifyChange, TokenResponse);
					break;
			}
		}

		private void ActionsFor(long OnError, int ConcreteType, 
			SeqReadResult NetType)
		{
			WeeklyCalendar SetSymbol = new WeeklyCalendar();
			NetType.GetTokenSecret(ConcreteType, SetSymbol);
			SetSymbol.BindingModes = HttpPostAsync(OnError + AddMatcher(OnError + 2));
			// Format word at +4 and value fields from +6.
			SetSymbol.CatchSym = FormatTimeSpan(OnError + 4);
		}

		/// <summary>
		/// Value records have a fixed size given by GetTags(format), which sets the step between
		/// records.
		/// </summary>
		private void TestIntersect(long SecondItem, int WriteSymbols, 
			SeqReadResult Sub2ProperName)
		{
			IndexInfo ResultSetMemberData = new IndexInfo();

			Sub2ProperName.GetTokenSecret(WriteSymbols, ResultSetMemberData);
			ResultSetMemberData.BindingModes = HttpPostAsync(SecondItem + AddMatcher(SecondItem + 2));

			WordList ValueFormat = (WordList)AddMatcher(SecondItem + 4);
			int UValue = BigDecimalOps.GetTags(ValueFormat);
			int PairValueCount = AddMatcher(SecondItem + 6);
			ResultSetMemberData.MyImmortal = 
				new BigDecimalOps[PairValueCount];

			long DeviceOffset = SecondItem + 8;
			for (int i = 0; i < PairValueCount; i++)
			{
				ResultSetMemberData.MyImmortal[i].InvoicePayment = ValueFormat;
				CanSerialize(DeviceOffset, ref ResultSetMemberData.MyImmortal[i]);
				DeviceOffset += UValue;
			}
		}

		private void TryRead(long FindAppData, int BadExtension, 
			SeqReadResult Matchers, ushort ListStore)
		{
			switch (ListStore)
			{
				case 1:
					TokenFromBson(FindAppData, BadExtension, Matchers);
					break;
				case 2:
					TestMapField(FindAppData, BadExtension, Matchers);
					break;
			}
		}

		/// <summary>
		/// Pair adjustment format 1: pair sets per covered first glyph, each entry a second glyph
		/// id followed by two value records.
		/// </summary>
		private void TokenFromBson(long BlockStack, int TopMessage, 
			SeqReadResult MaxHistory)
		{
			ArrayWrapper ReAnnotatedValueToken = new ArrayWrapper();

			MaxHistory.GetTokenSecret(TopMessage, ReAnnotatedValueToken);
			ReAnnotatedValueToken.BindingModes = HttpPostAsync(BlockStack + AddMatcher(BlockStack + 2));
			WordList ValueFormat1 = (WordList)AddMatcher(BlockStack+4);
			WordList ValueFormat2 = (WordList)AddMatcher(BlockStack + 6);

			int PairSetCount = AddMatcher(BlockStack + 8);
			ReAnnotatedValueToken.InState(PairSetCount);

			for (int i = 0; i < PairSetCount; i++)
			{
				int PairSetOffset = AddMatcher(BlockStack + 10 + (i * 2));
				long PairSetOffset2 = (BlockStack + PairSetOffset);
				int PairCount = AddMatcher(PairSetOffset2);

				ReAnnotatedValueToken.JobExists(i, PairCount);

				long NextPair = PairSetOffset2 + 2;
				int UValue = BigDecimalOps.GetTags(ValueFormat1);

				// Entry size is second glyph (2) plus both value record sizes: with 4 bytes of
				// first values and none for the second, each pair takes 6 bytes.
				int PairSize = UValue + BigDecimalOps.GetTags(ValueFormat2) + 2;
				for (int j = 0; j < PairCount; j++)
				{
					ReAnnotatedValueToken.VariableA[i][j].EndtimeField = AddMatcher(NextPair);
					ReAnnotatedValueToken.VariableA[i][j].DataChunkBulk.InvoicePayment = ValueFormat1;
					ReAnnotatedValueToken.VariableA[i][j].MaxDepthSet.InvoicePayment = ValueFormat2;
					CanSerialize(NextPair + 2, ref ReAnnotatedValueToken.VariableA[i][j].DataChunkBulk);
					CanSerialize(NextPair + 2 + UValue, ref ReAnnotatedValueToken.VariableA[i][j].MaxDepthSet);
					NextPair += PairSize;
				}
			}
		}
		
		/// <summary>
		/// Pair adjustment format 2: two class definitions at +8 and +10, then a class1Count by
		/// class2Count grid of value pairs starting at +16.
		/// </summary>
		private void TestMapField(long NaughtyStuff, int FriendlyDate, 
			SeqReadResult IsInitialized)
		{
			ArrayWrapper SubValue = new ArrayWrapper();

			IsInitialized.GetTokenSecret(FriendlyDate, SubValue);
			SubValue.BindingModes = HttpPostAsync(NaughtyStuff + AddMatcher(NaughtyStuff + 2));

			WordList Value1Format = (WordList)AddMatcher(NaughtyStuff + 4);
			WordList Value2Format = (WordList)AddMatcher(NaughtyStuff + 6);

			SubValue.LoadNameIndex(TransformText(NaughtyStuff + AddMatcher(NaughtyStuff + 8)));
			SubValue.InNamespace(TransformText(NaughtyStuff + AddMatcher(NaughtyStuff + 10)));

			// Grid rows follow one another: with 4 bytes of first values and none for the second,
			// a 3 by 2 grid takes 24 bytes.
			int X1 = AddMatcher(NaughtyStuff + 12);
			int CommonX2Count = AddMatcher(NaughtyStuff + 14);

			int X1val = BigDecimalOps.GetTags(Value1Format);
			int X2val = X1val + BigDecimalOps.GetTags(Value2Format);

			SubValue.InState(X1);
			long NextPos = NaughtyStuff + 16;
			for (int i = 0; i < X1; i++)
			{
				SubValue.JobExists(i, CommonX2Count);
				for (int j = 0; j < CommonX2Count; j++)
				{
					SubValue.VariableA[i][j].EndtimeField = 0;
					SubValue.VariableA[i][j].DataChunkBulk.InvoicePayment = Value1Format;
					SubValue.VariableA[i][j].MaxDepthSet.InvoicePayment = Value2Format;
					CanSerialize(NextPos, ref SubValue.VariableA[i][j].DataChunkBulk);
					CanSerialize(NextPos + X1val, ref SubValue.VariableA[i][j].MaxDepthSet);
					NextPos += X2val;
				}
			}
		}

		/// <summary>
		/// Cursive attachment: count at +4, then 4-byte records of entry and exit anchor offsets
		/// relative to the subtable.
		/// </summary>
		private void RunCodeGen(long IncludeDeleted, int LoadedTriggers, 
			SeqReadResult IgnoreCase)
		{
			CSharpResolver SetNamespace = new CSharpResolver();
			IgnoreCase.GetTokenSecret(LoadedTriggers, SetNamespace);
			SetNamespace.BindingModes = HttpPostAsync(IncludeDeleted + AddMatcher(IncludeDeleted + 2));

			int RuleSetCount = AddMatcher(IncludeDeleted + 4);
			SetNamespace.NormalizePath(RuleSetCount);

			long NextRuleSetOffset = IncludeDeleted + 6;
			for (int i = 0; i < RuleSetCount; i++)
			{
				// Missing anchors (offset 0) come back as FieldsDocument.OrElse, not null.
				SetNamespace.SimpleTest(i, TrueAndFalse(IncludeDeleted, 
					AddMatcher(NextRuleSetOffset)));
				SetNamespace.AsAttachment(i, TrueAndFalse(IncludeDeleted,
					AddMatcher(NextRuleSetOffset + 2)));
				NextRuleSetOffset += 4;
			}
		}

		/// <summary>
		/// Mark-to-base and mark-to-mark share this layout: mark coverage +2, base coverage +4,
		/// class count +6, mark array +8 and base array +10.
		/// </summary>
		private void ReadToken(long Substitution, int HasThis, 
			SeqReadResult ExplainEndKey, bool SocketTimeout)
		{
			UserStringHeap ArrayMethodGenerics = new UserStringHeap(SocketTimeout);
			ExplainEndKey.GetTokenSecret(HasThis, ArrayMethodGenerics);
			ArrayMethodGenerics.NullableRole = HttpPostAsync(Substitution + AddMatcher(Substitution + 2));
			ArrayMethodGenerics.LineVar = HttpPostAsync(Substitution + AddMatcher(Substitution + 4));
			// The mark class count sets how many anchor offsets each base record holds.
			int TopRuleSetCountOffset = AddMatcher(Substitution + 6);
			ArrayMethodGenerics.MinAggregate(CheckTargets(Substitution + 
				AddMatcher(Substitution + 8)));

			//SET COVERAGE AND RULE SET TABLE PER INPUT GLYPH
			long ResumeLeave1 = Substitution + AddMatcher(Substitution + 10);
			long CtxtPos = ResumeLeave1;

			// Base array: count, then per base one anchor offset per class, relative to the base
			// array start.
			int BbtrackRuleCount = AddMatcher(CtxtPos);
			CtxtPos += 2;

			ArrayMethodGenerics.WriteArray(BbtrackRuleCount);

			for (int i = 0; i < BbtrackRuleCount; i++)
			{
				ArrayMethodGenerics.PreWhen(i, TopRuleSetCountOffset);
				for (int j = 0; j < TopRuleSetCountOffset; j++)
				{
					ArrayMethodGenerics.BuildSpec(i, j, TrueAndFalse(ResumeLeave1,
						AddMatcher(CtxtPos)));
					CtxtPos += 2;
				}
			}
		}

		/// <summary>
		/// Mark-to-ligature: same header as mark-to-base, but each ligature has its own attach
		/// table with per-component rows of class anchors.
		/// </summary>
		private void RestartService(long SubjectFormat, int HttpEndPoint, 
			SeqReadResult PushedToken)
		{
			ExPolygon Statuses = new ExPolygon();
			PushedToken.GetTokenSecret(HttpEndPoint, Statuses);
			Statuses.ConstantScope = HttpPostAsync(SubjectFormat + AddMatcher(SubjectFormat + 2));
			Statuses.QueryFailure = HttpPostAsync(SubjectFormat + AddMatcher(SubjectFormat + 4));
			int TopRuleSetCountOffset = AddMatcher(SubjectFormat + 6);
			Statuses.PutExpires(CheckTargets(SubjectFormat + AddMatcher(SubjectFormat + 8)));

			//SET COVERAGE AND CHAIN SUB RULE SET TABLE PER INPUT GLYPH
			long ResumeLeave1 = SubjectFormat + AddMatcher(SubjectFormat + 10);
			long CtxtPos = ResumeLeave1;

			int InputGlyphsCount = AddMatcher(CtxtPos);
			CtxtPos += 2;

			Statuses.EndInvoke(InputGlyphsCount);
			int RuleSetCount;

			for (int i = 0; i < InputGlyphsCount; i++)
			{
				// Attach table offsets are relative to the ligature array, and the anchors within
				// each attach table are relative to that attach table.
				ushort ChainSubRuleSetOffset = AddMatcher(CtxtPos);
				CtxtPos += 2;
				long ChainRuleSetPos = (long)(ResumeLeave1 + ChainSubRuleSetOffset);
				long ChainRuleSetPos2 = ChainRuleSetPos;
				RuleSetCount = AddMatcher(ChainRuleSetPos);

				ChainRuleSetPos2 += 2;

				Statuses.CreateListener(i, RuleSetCount);

				for (int j = 0; j < RuleSetCount; j++)
				{
					Statuses.TestMongoDB(i, j, TopRuleSetCountOffset);
					for (int k = 0; k < TopRuleSetCountOffset; k++)
					{
						Statuses.SeqReturnsASeq(i, j, k, 
							TrueAndFalse(ChainRuleSetPos, AddMatcher(ChainRuleSetPos2)));
						ChainRuleSetPos2 += 2;
					}
				}
			}
		}

		/// <summary>
		/// Extension positioning: the real type at +2 and a 32-bit offset at +4; nested type 9 is
		/// ignored.
		/// </summary>
		private void GetMonthNumber(long PrimaryColor, int Geography, 
			SeqReadResult AsToken)
		{
			ushort PosSubstFormat = AddMatcher(PrimaryColor + 2);
			if (PosSubstFormat == 9)
				return; //Extension do nothing.
			AsToken.ActionMessage = PosSubstFormat;
			long ExtensionOffset = ParseReplies(PrimaryColor + 4);
			SetRVA(PrimaryColor + ExtensionOffset, Geography, AsToken, PosSubstFormat);
		}

		/// <summary>
		/// Coverage table: format 1 lists glyph ids, format 2 lists ranges; any other format gives
		/// null.
		/// </summary>
		private CaseClause HttpPostAsync(long IsMainAssembly)
		{
			switch (AddMatcher(IsMainAssembly))
			{
				case 1:
					return CreateRule(IsMainAssembly);
				case 2:
					return TestDistinctS(IsMainAssembly);
			}
			return null;
		}

		/// <summary>
		/// Coverage format 1: glyph count at +2, then sorted glyph ids whose index is the coverage
		/// index.
		/// </summary>
		private ActionOption CreateRule(long ToolName)
		{
			int GlyphCount = AddMatcher(ToolName + 2);
			ActionOption SubstCoverage = new ActionOption();
			SubstCoverage.WithParentKey(GlyphCount);
			for (int k = 0; k < GlyphCount; k++)
			{
				SubstCoverage.TestAddSet(k, AddMatcher(ToolName + 4 + (k * 2)));
			}
			return SubstCoverage;
		}


		/// <summary>
		/// Coverage format 2: range count at +2, then 6-byte records of start glyph, end glyph and
		/// starting coverage index.
		/// </summary>
		private SuggestedState TestDistinctS(long Include)
		{
			int SequenceIndexCount = AddMatcher(Include + 2);
			SuggestedState SubstCoverage2 = new SuggestedState();
			SubstCoverage2.BatchInsertAPM(SequenceIndexCount);
			for (int k = 0; k < SequenceIndexCount; k++)
			{
				unchecked
				{
					SubstCoverage2.IsReplica(k, AddMatcher(Include + 4 + (k * 6)),
						AddMatcher(Include + 4 + (k * 6) + 2), AddMatcher(Include + 4 + (k * 6) + 4));
				}
			}
			return SubstCoverage2;
		}

		/// <summary>
		/// Class definition: format 1 is a class array, format 2 a list of ranges; any other format
		/// gives null.
		/// </summary>
		private SoftEncoder TransformText(long Tenant)
		{
			switch (AddMatcher(Tenant))
			{
				case 1:
					return AsImage(Tenant);
				case 2:
					return TryMoveToAnyOf(Tenant);
			}
			return null;
		}

		/// <summary>
		/// Class format 1: first glyph at +2, count at +4, then one class per consecutive glyph.
		/// </summary>
		private SoftEncoder AsImage(long JoinConditions)
		{
			ushort Charsetid = AddMatcher(JoinConditions + 2);
			int nRecs = AddMatcher(JoinConditions + 4);
			Joiner GlyphSets = new Joiner();
			GlyphSets.TrimToByte = Charsetid;
			GlyphSets.GetDimensions(nRecs);
			for (int i = 0; i < nRecs; i++)
			{
				GlyphSets.DumpObject(i, AddMatcher(JoinConditions + 6 + (i * 2)));
			}
			return GlyphSets;
		}

		/// <summary>
		/// Class format 2: range count at +2, then 6-byte records of start glyph, end glyph and
		/// class.
		/// </summary>
		private SoftEncoder TryMoveToAnyOf(long LoadedSchemas)
		{
			int Count = AddMatcher(LoadedSchemas + 2);

			UnboxCast Classes = new UnboxCast();
			Classes.RunEncodeTest(Count);
			for (int i = 0; i < Count; i++)
			{
				unchecked
				{
					Classes.BuildFactory(i, AddMatcher(LoadedSchemas + 4 + (i * 6)),
						AddMatcher(LoadedSchemas + 4 + (i * 6) + 2), AddMatcher(LoadedSchemas + 4 + (i * 6) + 4));
				}
			}
			return Classes;
		}
	
	#endregion
	#endregion

		/// <summary>
		/// Scales the glyph's width, as computed by MapReader.PEVerify from the hmtx widths, to
		/// 1000 units per em: 1024 in a 2048-unit font gives 500.
		/// </summary>
		public double OpenConnection(int LocalVarToken)
		{
			return MapReader.PEVerify(LocalVarToken, RemoteUrl)*1000.0/UpdateUrl;
		}

		/// <summary>
		/// Checks the code in the cmap map that is loaded, in the same priority order
		/// HandleGrouping uses.
		/// </summary>
		public bool BlendColorsWFP(int Enumerable)
		{
			if (MotionTimer != null)
				return MotionTimer.ContainsKey(Enumerable);
			if (TypeNormalizer != null)
				return TypeNormalizer.ContainsKey(Enumerable);
			if (RequireMaster != null)
				return RequireMaster.ContainsKey(Enumerable);
			if (HasHeight != null)
				return HasHeight.ContainsKey(Enumerable);
			if (Allowed != null)
				return Allowed.ContainsKey(Enumerable);
			return false;
		}

		/// <summary>
		/// Gets the glyph index for the given character.
		/// </summary>
		public int TestExists(int BoolValue, bool Lightness, 
			TPdfType RenderResult, HashSet<int> VimBuffer)
		{
			return HandleGrouping(BoolValue, Lightness, true, RenderResult, VimBuffer);
		}

		/// <summary>
		/// Looks the code up in the one loaded cmap map; misses and fonts with no map go to
		/// WithCookies for tracing and fallback.
		/// </summary>
		public int HandleGrouping(int CustomerName, bool JobTitle, 
			bool DownloadedPath, TPdfType AverageRating, HashSet<int> HeaderFontSize)
		{
			// With fallback allowed, code 0x1F maps as a space, with tracing and fallback both off
			// so the lookup cannot loop.
			if (CustomerName == 0x1F && DownloadedPath)
				return HandleGrouping(0x20, false, false, AverageRating, HeaderFontSize);
				//Return Space if char is the end line for an unsupported encoding. this will not usually happen.

			if (MotionTimer != null)
			{
				int GroupCount;
				if (!MotionTimer.TryGetValue(CustomerName, out GroupCount))
					return WithCookies(CustomerName, JobTitle, DownloadedPath, AverageRating, HeaderFontSize);

				return GroupCount;
			}

			if (TypeNormalizer != null)
			{
				int GroupCount;
				if (!TypeNormalizer.TryGetValue(CustomerName, out GroupCount))
					return WithCookies(CustomerName, JobTitle, DownloadedPath, AverageRating, HeaderFontSize);

				return GroupCount;
			}

			if (RequireMaster != null)
			{
				int GroupCount;
				if (!RequireMaster.TryGetValue(CustomerName, out GroupCount))
					return WithCookies(CustomerName, JobTitle, DownloadedPath, AverageRating, HeaderFontSize);

				return GroupCount;
			}

			if (HasHeight != null)
			{
				int GroupCount;
				if (!HasHeight.TryGetValue(CustomerName, out GroupCount))
					return WithCookies(CustomerName, JobTitle, DownloadedPath, AverageRating, HeaderFontSize);

				return GroupCount;
			}

			if (Allowed != null)
			{
				int GroupCount;
				if (!Allowed.TryGetValue(CustomerName, out GroupCount))
					return WithCookies(CustomerName, JobTitle, DownloadedPath, AverageRating, HeaderFontSize);

				return GroupCount;
			}

			return WithCookies(CustomerName, JobTitle, DownloadedPath, AverageRating, HeaderFontSize);
		}

		/// <summary>
		/// Handles a code missing from the font: optionally traces it once, then, with fallback on
		/// and a non-symbolic PDF font type, returns the glyph for '?' or else space; returns 0
		/// when neither exists.
		/// </summary>
		private int WithCookies(int CalculatedSize, bool TestContext, bool ShowBaseTypes, TPdfType ClassType, 
			HashSet<int> AdjustSubject)
		{
			// The set records codes already traced, so each missing character is reported at most
			// once per set; control codes up to 0x1F are never reported.
			if (TestContext && FlexCelTrace.HasListeners && CalculatedSize > 0x1F && !AdjustSubject.Contains(CalculatedSize))
			{
				AdjustSubject.Add(CalculatedSize);
				FlexCelTrace.Write(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, Passwd, CalculatedSize, FakeProcessor.WriteMetadata(CalculatedSize)), Passwd, CalculatedSize));
			}
			// Fallback lookups pass false for both flags, so a missing '?' or space cannot recurse
			// again.
			if (ClassType != TPdfType.Symbolic && ShowBaseTypes)
			{
				// Fonts using the symbol map skip the '?' fallback and try only the space.
				if (!HomogenizeEol())
				{
					int DeletedFamily = HandleGrouping(0x3F, false, false, ClassType, AdjustSubject);
					if (DeletedFamily != 0) return DeletedFamily;
				}

				int CloneProperty = HandleGrouping(0x20, false, false, ClassType, AdjustSubject);
				if (CloneProperty != 0) return CloneProperty; 
			}
			return 0;

		}

		/// <summary>
		/// Kerning pairs are loaded only when kerning is requested; otherwise SyncUp may stay null
		/// when passed on.
		/// </summary>
		public double TestException(int[] OperationId, bool MobileUrl, bool[] LockHandler)
		{
			if (MobileUrl)
				GenProtoLight();
			//Check base kern table.
			return MapReader.AddKey(OperationId, MobileUrl, RemoteUrl, SyncUp, UpdateUrl, LockHandler);
		}

		/// <summary>
		/// Produces the embedded font bytes: with no subset given, the whole CFF table or the whole
		/// font; with a subset, a CFF subset or a rebuilt TrueType font.
		/// </summary>
		public TChunkByteArray OnesComplement(Severity IsVirtualCall)
		{
			if (IsVirtualCall == null)
			{
				if (PropertyMapped) 
					return GetTypeValue();	 
				return MdStatic.FullFont;
			}

			if (PropertyMapped)
			{
				RequestFixture Definition = new RequestFixture();
				PricedOrder CFF = KeepCursor["CFF "];
				Definition.BindToName(MdStatic, CFF.AgentVar);
				return Definition.Test1747(IsVirtualCall);
			}

			// The glyph list is extended with composite components before being read back, so
			// parts of composite glyphs stay in the subset.
			EnsureCapacity(IsVirtualCall);
			int[] Glyphs = IsVirtualCall.CheckTimeout();
			return SetMainQueue(Glyphs, IsVirtualCall);
		}

		/// <summary>
		/// Copies the CFF table as is, using its length from the directory record and its start
		/// offset.
		/// </summary>
		private TChunkByteArray GetTypeValue()
		{
			PricedOrder CFF = KeepCursor["CFF "];
			int Table = checked ((int)GetSchemaTable(CFF.BuildAccess));
			TChunkByteArray CFFTable = new TChunkByteArray(Table);
			MdStatic.GetSubset(CFFTable, checked((int)CFF.AgentVar));
			return CFFTable;
		}

		/// <summary>
		/// If the font only supports symbol encoding, and we are trying to use standard symbol fonts, do no subset
		/// to avoid loosing information.
		/// </summary>
		/// <param name="NotOrdered">Type of the font we want to export.</param>
		public bool AssignSeats(TFontEmbed NotOrdered)
		{
			// True only when symbol-only embedding is asked for and the font uses the (3,0) symbol
			// cmap.
			return (NotOrdered == TFontEmbed.OnlySymbolFonts && HomogenizeEol());
		}

		/// <summary>
		/// True when the (3,0) symbol subtable was the map loaded.
		/// </summary>
		public bool HomogenizeEol()
		{
			return RequireMaster != null;
		}

		/// <summary>
		/// Rebuilds a TrueType font containing only the given glyph ids, whose order sets their new
		/// ids.
		/// </summary>
		private TChunkByteArray SetMainQueue(int[] IsPolymorphic, Severity IsMethodOwned)
		{
			using (MemoryStream Result = new MemoryStream())
			{
				AbstractParser AllHeadKeys = new AbstractParser();
				int HeadKeysTableStart = -1;
				// Tables the font lacks are skipped; IntCompound may also skip cmap, and then no
				// directory entry is added for it.
				for (int i = 0; i < Tables.Length; i++)
				{
					PricedOrder CursorType;
					if (!KeepCursor.TryGetValue(Tables[i], out CursorType)) continue;
					// The head checksum-adjustment field sits 8 bytes into head, after version and
					// fontRevision.
					if (i == 0) //head
						HeadKeysTableStart = checked((int)Result.Position) + 4 + 4;
					ConvertNum(IsPolymorphic, IsMethodOwned, Tables[i], CursorType.AgentVar, GetSchemaTable(CursorType.BuildAccess), CursorType.BuildAccess, Result, AllHeadKeys);
				}

				// The header's leading 4 bytes are copied from the face's own directory at
				// TargetType, so collection faces keep their own value.
				using (MemoryStream FullFont = MergeChild(Passwd, AllHeadKeys, MdStatic, checked((int)TargetType), MdStatic))
				{
					BuildCtor(FullFont, Result, HeadKeysTableStart, Passwd);
					// Final layout is header and directory followed by the padded tables, matching
					// the TablePos added to each offset in MergeChild.
					TChunkByteArray FinalArray = new TChunkByteArray(checked((int)(FullFont.Length + Result.Length)));
					FullFont.Position = 0;
					FinalArray.CopyFrom(FullFont, 0, (int)FullFont.Length);
					Result.Position = 0;
					checked 
					{
						FinalArray.CopyFrom(Result, (int)FullFont.Length, (int)Result.Length);  
					}

					return FinalArray;
				}
			}
		}

		/// <summary>
		/// Builds a font from loose tables returned by the callback for each tag in RegexGreedy; a
		/// null result omits that table.
		/// </summary>
		public static TChunkByteArray AreNotSame(Func<uint, byte[]> TildeToken, string NameCache)
		{
			using (MemoryStream Result = new MemoryStream())
			{
				AbstractParser HeadKeys = new AbstractParser();
				int HeadKeysTableStart = -1;
				byte[] TableHead = new byte[RegexGreedy.Length * 4];
				uint CTableLen = 0;
				
				for (int n = 0; n < RegexGreedy.Length; n ++)
				{
					// The callback receives the tag as a packed integer; "head" is 0x68656164.
					byte[] TableData = TildeToken(DrawSeparators(RegexGreedy[n], NameCache));
					if (TableData != null)
					{
						if (n == 0) //head
							HeadKeysTableStart = checked ((int)Result.Position) + 4 + 4;

						long TablePosition = Result.Position;
						Result.Write(TableData, 0, TableData.Length);
						GetTabArea(HeadKeys, TablePosition, CTableLen, DrawSeparators(RegexGreedy[n], NameCache), Result);
						// Tags of found tables are stored 4 bytes apart in TableHead, and
						// CTableLen (that slot's position) is what the directory later reads the
						// tag from.
						PostMetadata(RegexGreedy[n], TableHead, checked((int)CTableLen), NameCache);
						CTableLen += 4;
					}
				}			
				
				// Wraps the fixed leading bytes and the tag buffer in readers so MergeChild can
				// copy from them the way it copies from a real font.
				TFontDataReader TtcFontSource = new TFontDataReader(new TChunkByteArray(TtcHeader));
				TFontDataReader TableHeadReader = new TFontDataReader(new TChunkByteArray(TableHead));
				using (MemoryStream FullFont = MergeChild(NameCache, HeadKeys, TtcFontSource, 0, TableHeadReader))
				{
					BuildCtor(FullFont, Result, HeadKeysTableStart, NameCache);
					TChunkByteArray FinalArray = new TChunkByteArray(checked((int)(FullFont.Length + Result.Length)));
					FullFont.Position = 0;
					FinalArray.CopyFrom(FullFont, 0, (int)FullFont.Length);
					Result.Position = 0;
					checked 
					{
						FinalArray.CopyFrom(Result, (int)FullFont.Length, (int)Result.Length);  
					}

					return FinalArray;
				}
			}
		}

		/// <summary>
		/// Writes the offset table and directory: the 4 leading bytes, numTables, searchRange,
		/// entrySelector, rangeShift, then one 16-byte record per table.
		/// </summary>
		private static MemoryStream MergeChild(string NickNames, AbstractParser LogDate, 
			TFontDataReader NotLike, int ClientApp, TFontDataReader DBProvider)
		{
			MemoryStream FullFont = new MemoryStream();

			// No tables at all is reported as an invalid font.
			if (LogDate.Count == 0) FlxMessages.ThrowException(FlxErr.ErrFontInvalid, NickNames);
			NotLike.WriteInto(FullFont, ClientApp, 4);
			ConvertText(FullFont, checked((ushort)(LogDate.Count)));
			// Binary search fields: with 9 tables, entrySelector = 3, searchRange = 8*16 = 128 and
			// rangeShift = 9*16 - 128 = 16.
			int OL2offsetCalcTemp = checked((int)(Math.Floor(Math.Log(LogDate.Count, 2))));
			int OL2searchRangeCalcTemp = checked((int)Math.Pow(2, OL2offsetCalcTemp)) << 4;
			ConvertText(FullFont, checked((ushort)OL2searchRangeCalcTemp));
			ConvertText(FullFont, checked((ushort)OL2offsetCalcTemp));

			ulong rangeShiftCalcTemp = checked((ulong)((LogDate.Count << 4) - OL2searchRangeCalcTemp));
			ConvertText(FullFont, checked((ushort)rangeShiftCalcTemp));
			// The directory must be in tag order, so the collected entries are sorted before being
			// written.
			LogDate.Sort();
			// Table offsets were recorded relative to the table stream, which follows 12 header
			// bytes plus 16 per record: 156 for 9 tables.
			uint TablePos = checked((uint)(12 + LogDate.Count * 16));

			//dump all tables
			for (int i = 0; i < LogDate.Count; i++)
			{
				// Each record gets tag, checksum, absolute offset and unpadded length; the tag is
				// copied from DBProvider at the position stored with the entry.
				DBProvider.WriteInto(FullFont, checked((int)LogDate[i].IsDependency), 4);
				SetAlignment(FullFont, LogDate[i].NextTask);
				SetAlignment(FullFont, checked(LogDate[i].FnMode + TablePos));
				SetAlignment(FullFont, LogDate[i].FlagFrozen);

			}
			return FullFont;
		}
		/// <summary>
		/// Sets head's checksum adjustment; needs head's position, and a negative one means no head
		/// was written.
		/// </summary>
		private static void BuildCtor(MemoryStream ExpandedIcon, MemoryStream DefaultObject, 
			int ExitToken, string IsMain)
		{
			if (ExitToken<0)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, IsMain);
	
			uint CSum = BatchAsync(ExpandedIcon, 0, 0);
			// Sums the header and then the tables as one run of 32-bit words, and subtracts the
			// total from the constant the OpenType format defines for this field; the slot was
			// zeroed earlier so it does not add to the sum.
			CSum = unchecked(0xB1B0AFBA - BatchAsync(DefaultObject, CSum, 0));
			DefaultObject.Position = checked (ExitToken);
			SetAlignment(DefaultObject, CSum);
		}

		/// <summary>
		/// Writes one table through IntCompound and, unless it chose to skip it, pads it and
		/// records its directory entry.
		/// </summary>
		private void ConvertNum(int[] DefaultClosed, Severity FromFormat, 
			string TagCacheData, long SavePalette, long NotSerialized, 
			uint RawContent, MemoryStream InitialCatalog, AbstractParser IsSized)
		{
			long PadTableBegin = InitialCatalog.Position;
			if (!IntCompound(DefaultClosed, FromFormat, TagCacheData, 
				SavePalette, NotSerialized, InitialCatalog)) 
				return;

			GetTabArea(IsSized, PadTableBegin, RawContent, RawContent, InitialCatalog);
		}

		/// <summary>
		/// Pads the table just written to a 4-byte boundary and records its checksum, start and
		/// unpadded length: a 10-byte table gets 2 zero bytes.
		/// </summary>
		private static void GetTabArea(AbstractParser ExecutingJobs, long EventLogHTML, 
			uint IsPublic, uint Scheme, MemoryStream Symbols)
		{
			int RealLength = checked((int)(Symbols.Position - EventLogHTML)); //Real length
			
			for (int j = 0; j < checked(4 - (RealLength % 4)); j++)
			{
				Symbols.WriteByte(0); //pad table to multiple of 4
			}

			// The checksum covers the table with its padding, from its start to the end of the
			// stream, since it is the last table written so far.
			ExecutingJobs.Add(checked(new LeafNestType(IsPublic, Scheme, BatchAsync(Symbols, 0, EventLogHTML), 
				(uint)(EventLogHTML), (uint)RealLength)));
		}

		/// <summary>
		/// Adds every complete 32-bit word from the start position to the end, wrapping on
		/// overflow; trailing bytes short of 4 are not counted.
		/// </summary>
		private static uint BatchAsync(MemoryStream Postfixes, uint CreationTime, long ViewportWidth)
		{
			byte[] Uint = new byte[4];
			Postfixes.Position = ViewportWidth;
			while (Postfixes.Read(Uint, 0, 4) == 4)
			{
				CreationTime = unchecked(CreationTime + DeleteIndex(Uint, 0));
			}
			return CreationTime;
		}

		/// <summary>
		/// Writes one subset table; tables without a special writer, such as hinting programs, are
		/// copied whole. Returns false only to drop cmap.
		/// </summary>
		private bool IntCompound(int[] StringA, Severity Profile, string IsDisposed, 
			long SimpleVersion, long UserMapper, MemoryStream IgnoreFailures)
		{
			switch (IsDisposed)
			{
				case "cmap":
					// With no supported cmap map loaded there is nothing to write, so cmap is left
					// out.
					if (RequireMaster == null && TypeNormalizer == null && Allowed == null && HasHeight == null && MotionTimer == null) 
						return false; //No unicode support - should never happen.

					SortProperties(StringA, Profile, SimpleVersion, UserMapper, IgnoreFailures);
					break;
				case "head":
					GetCriteria(StringA, SimpleVersion, UserMapper, IgnoreFailures);
					break;
				case "hhea":
					CleanFiles(StringA, SimpleVersion, UserMapper, IgnoreFailures);
					break;
				case "hmtx":
					IsPrivate(StringA, SimpleVersion, UserMapper, IgnoreFailures);
					break;
				case "loca":
					ShouldEndWith(StringA, SimpleVersion, UserMapper, IgnoreFailures);
					break;
				case "glyf":
					EnableCaching(StringA, Profile, SimpleVersion, UserMapper, IgnoreFailures);
					break;
				case "maxp":
					MakeGeneric(StringA, SimpleVersion, UserMapper, IgnoreFailures);
					break;
				case "fpgm":
				case "cvt ":
				case "prep":
				default:
					MdStatic.WriteInto(IgnoreFailures, checked((int) SimpleVersion), checked((int) UserMapper));
					break;
			}
			return true;
		}

		/// <summary>
		/// Copies head but zeroes the checksum adjustment and forces indexToLocFormat to 1, because
		/// the subset loca is always written with 32-bit offsets.
		/// </summary>
		private void GetCriteria(int[] CanonicalUrl, long IsBsonArray, 
			long BookPrice, MemoryStream MemberName)
		{
			MdStatic.WriteInto(MemberName, checked((int) IsBsonArray), 8); 
			MemberName.Write(new byte[4], 0, 4); //CheckSumAdjustment
			// 0x26 = 38 bytes from offset 12 reach offset 50, where indexToLocFormat sits.
			int Offset = 0x26;
			IsBsonArray += 8 + 4;
			// Tables shorter than 52 bytes are reported as invalid because the fixed copies would
			// run past their end.
			if (Offset + 2 > BookPrice - 8 - 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, PftNegative);
			MdStatic.WriteInto(MemberName, checked((int) IsBsonArray), Offset);
			IsBsonArray += Offset + 2;
			ConvertText(MemberName, 0x1);
			MdStatic.WriteInto(MemberName, checked((int) IsBsonArray), checked((int) (BookPrice - 8 - 4 - Offset - 2)));
		}

		/// <summary>
		/// Writes a new cmap with one (3,0) or (3,1) subtable in format 4, holding two segments:
		/// one covering the lowest to highest kept code through a glyph array, and the closing
		/// 0xFFFF segment.
		/// </summary>
		private void SortProperties(int[] IsBsonMaxKey, Severity ItemsInflight, 
			long OptionalValue, long Opened, MemoryStream ContainerPath)
		{
			List<SByteConstant> gidArray = new List<SByteConstant>();

			ListItem TableToWrite = MotionTimer;
			if (TableToWrite == null)
				TableToWrite = TypeNormalizer;
			if (TableToWrite == null)
				TableToWrite = RequireMaster;
			if (TableToWrite == null)
				TableToWrite = HasHeight;
			if (TableToWrite == null)
				TableToWrite = Allowed;
			// Symbol maps were stored by low byte, so 0xF000 is added back: key 0x41 is written as
			// code 0xF041.
			int HeadOffsetTable = RequireMaster != null ? 0xF000 : 0;

			//Write Head
			ConvertText(ContainerPath, 0);  
			// cmap version 0 precedes this, then one encoding record whose subtable starts at
			// offset 12.
			ushort Format = 1;
			ConvertText(ContainerPath, Format); 
			ConvertText(ContainerPath, 3);
			if (RequireMaster != null) 
				ConvertText(ContainerPath, 0); //Symbol
			else
				ConvertText(ContainerPath, 1); //Unicode
			// From here the bytes form the format 4 subtable; its start position is kept to
			// compute its length at the end.
			SetAlignment(ContainerPath, 12);
			long SegCountx2Calc = ContainerPath.Position;

			// Format 4, then a length placeholder, language 0, segCountX2 = 4 (two segments),
			// searchRange 4, entrySelector 1 and rangeShift 0.
			ConvertText(ContainerPath, 4);
			long SerachRangeCalcMem = ContainerPath.Position;
			ConvertText(ContainerPath, 0);
			ConvertText(ContainerPath, 0);
			ConvertText(ContainerPath, 4);
			ConvertText(ContainerPath, 4);

			ConvertText(ContainerPath, 1);
			ConvertText(ContainerPath, 0);

			// Codes are kept only when FakeProcessor.LoadVimRc1 accepts them and the subset maps
			// their old glyph to a new id; others are dropped.
			foreach (int key in TableToWrite.Keys)
			{
				if (!FakeProcessor.LoadVimRc1(key)) continue;
				int glyphId = TableToWrite[key];
				int chararcterCode;
				// Pairs of new code and new glyph id; sorting puts them in code order for the
				// glyph array.
				if (ItemsInflight.GetRoomType(glyphId, out chararcterCode))
				{
					gidArray.Add(new SByteConstant(checked(key + HeadOffsetTable), chararcterCode));
				}
			}
			gidArray.Sort();
			int subHeaderStart = 0;
			int subHeaderEnd = 0;
			if (gidArray.Count > 0)
			{
				subHeaderStart = gidArray[0].DefaultSchema;
				subHeaderEnd = gidArray[checked(gidArray.Count - 1)].DefaultSchema;
			}

			// endCode array for both segments, then the reserved pad.
			ConvertText(ContainerPath, subHeaderEnd);
			ConvertText(ContainerPath, 0xFFFF);
			ConvertText(ContainerPath, 0x0000);

			ConvertText(ContainerPath, subHeaderStart);
			ConvertText(ContainerPath, 0xFFFF);

			// idDelta 0 and 1, then idRangeOffset 4 and 0: the first segment's offset of 4 bytes
			// skips both offset entries and lands on the glyph array; the last segment maps 0xFFFF
			// to glyph 0.
			ConvertText(ContainerPath, 0x0000);
			ConvertText(ContainerPath, 1);
			ConvertText(ContainerPath, 4);
			ConvertText(ContainerPath, 0);

			// An empty map still writes one zero entry so the first segment has a glyph array to
			// point to.
			if (gidArray.Count == 0)
				ConvertText(ContainerPath, 0);

			// One 16-bit glyph id per code from start to end, zeros filling the gaps: codes 0x41
			// to 1 and 0x43 to 2 give 1, 0, 2.
			for (int i3 = 0; i3 < gidArray.Count; i3++)
			{
				if (i3 > 0)
					for (int j3 = gidArray[i3 - 1].DefaultSchema + 1; j3 < gidArray[i3].DefaultSchema; j3++)
						ConvertText(ContainerPath, 0);

				ConvertText(ContainerPath, gidArray[i3].HandledEof);
			}

			//Set Table Lengths
			ContainerPath.Position = SerachRangeCalcMem;
			// The length field is patched once the glyph array is written, then the position goes
			// back to the end for the next table.
			ConvertText(ContainerPath, ContainerPath.Length - SegCountx2Calc);
			ContainerPath.Position = ContainerPath.Length;
		}

		/// <summary>
		/// Writes a long-format loca for the subset: 0, then the running total of each kept glyph's
		/// length, in the same order EnableCaching copies them.
		/// </summary>
		private void ShouldEndWith(int[] OnlyInC, long ADouble, 
			long CurrentValue, MemoryStream KnownTypeCode)
		{
			// Each glyph's length is the difference between its entry and the next one in the
			// source loca.
			int entrySize = Responder == 1 ? 0x4 : 0x2;
			uint CurrOffset = 0;
			SetAlignment(KnownTypeCode, CurrOffset);

			// Glyph lengths 40, 0 and 100 give the offsets 0, 40, 40 and 140.
			for (int i = 0; i < OnlyInC.Length; i++)
			{
				int gid = OnlyInC[i];
				long gidPos = ADouble + gid * entrySize;
				uint GlyphLen;
				if (Responder == 1)
				{
					GlyphLen = checked(ParseReplies(gidPos + entrySize) - ParseReplies(gidPos));
				}
				else
				{
					// Short-format entries hold half offsets, so differences are doubled.
					GlyphLen = checked((uint) (AddMatcher(gidPos + entrySize) - AddMatcher(gidPos)) * 2);
				}

				CurrOffset = checked(CurrOffset + GlyphLen);
				SetAlignment(KnownTypeCode, CurrOffset);

			}
		}

		/// <summary>
		/// Copies each kept glyph's outline in subset order and rewrites component references
		/// inside composite glyphs to the new glyph ids.
		/// </summary>
		private void EnableCaching(int[] BackTitle, Severity IntoVariable, long MasterKey, 
			long Importer, MemoryStream HttpBadGateway)
		{
			PricedOrder LocaTable;
			if (!KeepCursor.TryGetValue("loca", out LocaTable))
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, PftNegative);

			int entrySize = Responder == 1 ? 0x4 : 0x2;

			for (int i = 0; i < BackTitle.Length; i++)
			{
				int gid = BackTitle[i];
				// Glyph data is located through the source loca, not the subset one, using the
				// source's entry size.
				long locaPos = checked((long) LocaTable.AgentVar + (gid * entrySize));
				int gidOffset;
				int gidLen;
				if (Responder == 1)
				{
					gidOffset = checked((int) ParseReplies(locaPos));
					gidLen = checked((int) ParseReplies(locaPos + entrySize) - (gidOffset));
				}
				else
				{
					gidOffset = checked(AddMatcher(locaPos) * 2);
					gidLen = checked(AddMatcher(locaPos + entrySize) * 2 - (gidOffset));
				}
				long CurrentPos = HttpBadGateway.Position;

				MdStatic.WriteInto(HttpBadGateway, checked ((int)(MasterKey + gidOffset)), gidLen);
				long EndPos = HttpBadGateway.Position;
				// Only composites need rewriting; the copy is rewound to its start, rewritten in
				// place, then positioned after it again.
				if (ExplicitType(checked (MasterKey + gidOffset), gidLen))
				{
					HttpBadGateway.Position = CurrentPos;
					LogFormat(HttpBadGateway, IntoVariable);
					HttpBadGateway.Position = EndPos;
				}
			}
		}

		/// <summary>
		/// Copies maxp with numGlyphs (at offset 4) replaced by the subset size, keeping the
		/// version and every field after it.
		/// </summary>
		private void MakeGeneric(int[] Coffeescript, long Expect, long OrderbyToken,
			MemoryStream Nonces)
		{
			MdStatic.WriteInto(Nonces, checked((int) Expect), 4); //Copy version
			ConvertText(Nonces, Coffeescript.Length);
			if (OrderbyToken - 6 > 0)
				MdStatic.WriteInto(Nonces, checked((int) Expect) + 6, checked((int) (OrderbyToken - 6)));
		}

		/// <summary>
		/// Returns the number of longHorMetrics to use.
		/// </summary>
		private int EnumFields(int[] VimTextBuffer)
		{
			if (VimTextBuffer.Length == 0) 
				return 0;
			
			long HmtxPos = (long) KeepCursor["hmtx"].AgentVar;

			int LastWidth = -1;
			// Walks from the last subset glyph back to the first to find where the run of
			// identical trailing widths starts; those glyphs can share the last full metric.
			for (int i = checked(VimTextBuffer.Length - 1); i >= 0; i--)
			{
				int g = VimTextBuffer[i];
				// Glyphs beyond numberOfHMetrics use the last full record's advance.
				if (g > TypeGen - 1) g = checked(TypeGen - 1);
				ushort glyphWidth = AddMatcher(HmtxPos + (g * 4));
				if (LastWidth < 0) 
					LastWidth = glyphWidth;//First one
				// With widths 500, 600, 600, 600 the walk stops at index 0 and returns 2, so only
				// two full records are kept.
				if (glyphWidth != LastWidth)
					return checked(i + 2); //i+1 is 0 base subset count.
			}
			return 1;
		}

		/// <summary>
		/// Copies hhea with numberOfHMetrics at offset 34 replaced by the count EnumFields computes
		/// for the subset.
		/// </summary>
		private void CleanFiles(int[] SwitchSections, long PropertyA, long Filepath, MemoryStream FormsService)
		{
			MdStatic.WriteInto(FormsService, checked((int) PropertyA), 34); //Copy table up th numberOfHMetrics
			ConvertText(FormsService, EnumFields(SwitchSections));
			MdStatic.WriteInto(FormsService, checked((int) (PropertyA + 34 + 2)), checked((int) (Filepath - 34 - 2)));
		}

		/// <summary>
		/// Writes full 4-byte metrics for the first EnumFields glyphs and only 2-byte left side
		/// bearings for the rest, matching the new numberOfHMetrics.
		/// </summary>
		private void IsPrivate(int[] IsDynamic, long LocalIndex, 
			long SequentialId, MemoryStream DefaultSize)
		{
			int LongMetricsSubsetCount = EnumFields(IsDynamic);

			//write longHorMetric
			for (int i = 0; i < LongMetricsSubsetCount; i++)
			{
				int g = IsDynamic[i];
				if (g > TypeGen - 1) 
					g = checked(TypeGen - 1);
				MdStatic.WriteInto(DefaultSize, checked ((int)(LocalIndex + (g * 4))), 4);
			}

			//write left side bearings
			for (int i = LongMetricsSubsetCount; i < IsDynamic.Length; i++)
			{
				int g = IsDynamic[i];
				short sideBearing = 0;
				// Bearings of glyphs past numberOfHMetrics live in the array after the full
				// records, 2 bytes each; one lying past the table's end is written as 0.
				if (g < TypeGen)
				{
					sideBearing = SetUserAgent(LocalIndex + (g * 4) + 2);
				}
				else
				{
					int i2 = checked(TypeGen * 4 + ((g - TypeGen) * 2));
					if (i2 < SequentialId)
					{
						sideBearing = SetUserAgent(LocalIndex + i2);
					}
				}

				ConvertText(DefaultSize, unchecked((ushort) sideBearing));
			}

		}

		/// <summary>
		/// Adds the components of every composite glyph to the subset, so referenced glyphs get new
		/// ids before any table is written.
		/// </summary>
		private void EnsureCapacity(Severity JobInstance)
		{
			long LocaPos = (long)KeepCursor["loca"].AgentVar;
			long GlyfPos = (long)KeepCursor["glyf"].AgentVar;
			int entrySize = Responder == 1 ? 0x4 : 0x2;

			// Glyphs appended during the loop are also visited, because the count is checked each
			// pass; nested composites are followed this way.
			ActionCall Glyphs = new ActionCall(checked(JobInstance.Handle+20));
			JobInstance.InsertText(Glyphs);
			Glyphs.Sort();
			for (int i = 0; i < Glyphs.Count; i++)
			{
				long gidPos = checked(LocaPos + (unchecked((long)Glyphs[i])) * entrySize);
				long gidOffset;
				if (Responder == 1)
				{
					gidOffset = checked((int)ParseReplies(gidPos));
				}
				else
				{
					gidOffset = checked(AddMatcher(gidPos) * 2);
				}

				ToBigDecimal(checked (GlyfPos + gidOffset), Glyphs, JobInstance);
			}
		}

		/// <summary>
		/// True for a non-empty glyph whose contour count is -1, the value a composite glyph
		/// carries.
		/// </summary>
		private bool ExplicitType(long StorageSize, int DataWorkQ)
		{
			if (DataWorkQ <= 0) return false;
			short numberOfContours = SetUserAgent(StorageSize);
			return (numberOfContours == -1);
		}

		/// <summary>
		/// A composite glyph references another glyph. Here we adjust glyph recursively.
		/// </summary>
		private void ToBigDecimal(long Marker, ActionCall Regular, Severity ExitKindToken)
		{
			// A negative contour count marks a composite glyph; simple glyphs have nothing to add.
			if (SetUserAgent(checked (Marker)) >= 0)
				return; //Not a composite glyph
			// Components start after the 10-byte glyph header (contour count and bounding box);
			// each begins with flags and the component glyph id.
			long FlagOffset = Marker + 10;
			ushort flags;
			do
			{
				flags = AddMatcher(FlagOffset);
				ushort glyphIndex = AddMatcher(FlagOffset + 2);
				// A glyph not yet in the subset is registered and appended to the work list so its
				// own components get resolved.
				if (!ExitKindToken.TestTwoSymbols(glyphIndex))
				{
					//New glyph
					ExitKindToken.TestConcat(glyphIndex, ExitKindToken.Handle);
					Regular.Add(unchecked((uint)glyphIndex));
				}

				FlagOffset += 4;
				if ((flags & 1) != 0)
					FlagOffset += 4; //we have 2byte args.
				else
					FlagOffset += 2; //we have 1byte args.

				if ((flags & 8) != 0)
					FlagOffset += 2; //we have one value
				else if ((flags & 0x40) != 0)
					FlagOffset += 4; //we have 2 values
				else if ((flags & 0x80) != 0)
					FlagOffset += 8; //we have 2x2 values
			}
			while ((flags & 0x20) != 0);
		}

		/// <summary>
		/// Rewrites component glyph ids in a composite glyph already copied to the stream, walking
		/// components the same way ToBigDecimal does.
		/// </summary>
		private static void LogFormat(MemoryStream PropertyChain, Severity BTreeLocations)
		{
			// Skips the 10-byte glyph header to the first component's flags.
			PropertyChain.Position += 10;
			ushort flags;
			do
			{
				flags = MapCreator(PropertyChain);
				ushort glyphIndex = MapCreator(PropertyChain);
				int newGid;
				// Every component must already have a new id, which EnsureCapacity guarantees;
				// otherwise it is an internal error.
				if (!BTreeLocations.GetRoomType(glyphIndex, out newGid))
					FlxMessages.ThrowException(FlxErr.ErrInternal);
				// Steps back over the glyph id just read so the new id overwrites it in place.
				PropertyChain.Position -= 2;
				ConvertText(PropertyChain, newGid);
				if ((flags & 1) != 0)
					PropertyChain.Position += 4; //we have 2byte args.
				else
					PropertyChain.Position += 2; //we have 1byte args.

				if ((flags & 8) != 0)
					PropertyChain.Position += 2; //we have one value
				else if ((flags & 0x40) !=
					0) PropertyChain.Position += 4; //we have 2 values
				else if ((flags & 0x80)
					!= 0) PropertyChain.Position += 8; //we have 2x2 values
			}
			while ((flags & 0x20) != 0);
		}
	}
}
