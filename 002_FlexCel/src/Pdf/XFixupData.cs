/*
 * Reads a TrueType font, or one member of a font collection, from a big-endian byte buffer and
 * writes subset fonts from it. The constructor picks the font (in a collection, by matching a
 * family name) and reads its table directory into KeepAlive. For the chosen font it then reads
 * head, hhea, cmap, post, OS/2, hmtx and, optionally, kern into fields that the public members use
 * for glyph lookup, widths, names and flags. MsgtryPkg takes a map of kept glyphs and adds
 * composite components to it. It then rebuilds head, hhea, hmtx, maxp, loca, glyf and cmap for the
 * new glyph order and writes a fresh directory and checksum adjustment. DoCompare assembles a font
 * from tables supplied by a callback, and CheckLiteral lists the fonts in a file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class XFixupData
	{
		//one table directory for the whole font collecion
		private static readonly byte[] ErrorLabel = new byte[] {0x74, 0x74, 0x63, 0x66}; //ttcf
		/// <summary>
		/// The order here is the order tables are written into a subset; head must stay first
		/// because SetResetPeriod only records the checksum-adjustment position when i is 0.
		/// </summary>
		private static readonly string[] ProjectionRole = new string[] {//Tables that we want in the new font.
			"head","hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf",
		};

		/// <summary>
		/// Written as the sfnt version by DoCompare.
		/// </summary>
		private static readonly byte[] ExtraLow = new byte[]{0x00, 0x01, 0x00, 0x00};//Fix fonts that don't have a version set.
		/// <summary>
		/// The whole font file; every table reader below indexes into it with absolute offsets, and
		/// MsgtryPkg returns it unchanged when no glyph map is given.
		/// </summary>
		byte[] FireOnceNow;

		/// <summary>
		/// Start of the current font's offset table within the buffer: 0 for a single font, and
		/// each collection entry in turn while a collection is searched; directory records begin 12
		/// bytes after it.
		/// </summary>
		uint SutProvider; //font offset.
		/// <summary>
		/// Maps each 4-character tag to its directory record: Cancel holds the table's offset in
		/// the file and FinishButton the record's own position, from which the length at +12 is
		/// read.
		/// </summary>
		DockContainer KeepAlive;
		/// <summary>
		/// Text of name ID 6; likewise Command holds ID 1, IntProperty2 ID 2 and Prompt ID 3, each
		/// empty when no matching record exists.
		/// </summary>
		string ConferenceCode;
		string Command;
		/// <summary>
		/// Every distinct family name found, in any language; GetCallee matches collection members
		/// against these.
		/// </summary>
		string[] SaveId;
		string IntProperty2;
		string Prompt;

		/// <summary>
		/// Receives the head bounding box values xMin, yMin, xMax and yMax in font units.
		/// </summary>
		private TcpService CallConvWinapi;

		/// <summary>
		/// unitsPerEm from head +18; the divisor for every width scaling below.
		/// </summary>
		private int MaxAgeToken;
		/// <summary>
		/// indexToLocFormat from head +50: 1 means loca holds 32-bit offsets, and any other value
		/// means 16-bit offsets stored halved.
		/// </summary>
		private int RemoveFirst;
		/// <summary>
		/// Italic angle from post, converted from 16.16 fixed.
		/// </summary>
		private double UrlSuffix;
		private int TfPos;
		/// <summary>
		/// Ascent from hhea +4, replaced by OS/2 +68 when that value is positive.
		/// </summary>
		private int Mocks;
		/// <summary>
		/// Descent from hhea +6, replaced by OS/2 +70 when that value is negative.
		/// </summary>
		private int ProtocolOn;
		/// <summary>
		/// hhea +8, replaced by OS/2 +72 when that value is positive.
		/// </summary>
		private int FieldOffsets;
		/// <summary>
		/// OS/2 +88, read only for OS/2 version 2 or later; stays 0 otherwise.
		/// </summary>
		private int EmptyTypes;
		/// <summary>
		/// Font flag bits gathered from head, cmap, post and OS/2; IsDotNet resets them so
		/// collection members don't share bits.
		/// </summary>
		private int EndOfFile = 0;

		/// <summary>
		/// numberOfHMetrics from hhea +34; it sizes DivInteger and clamps glyph indices in the hmtx
		/// work.
		/// </summary>
		private int TextBottom;
		/// <summary>
		/// Advance width of each long metric record, indexed by glyph id.
		/// </summary>
		private int[] DivInteger; //hmtx

		/// <summary>
		/// Created empty in LiteralTest and filled only when kerning was requested.
		/// </summary>
		private PosterizePixel Mapper = null; //kern
		/// <summary>
		/// One character-to-glyph map per cmap kind: this one from platform 0, Methods from (1,0),
		/// RefreshButton from (3,0) with keys masked to the low byte, and ImATeapot from (3,1).
		/// </summary>
		StringMapper BaseMockUri = null; //cmap
		StringMapper Methods = null;
		StringMapper RefreshButton = null;
		StringMapper ImATeapot = null;

		/// <summary>
		/// Characters already reported as missing, so each is reported once per instance.
		/// </summary>
		MvxTypeCache MapFunc = new MvxTypeCache();

		/// <summary>
		/// When true, LiteralTest also reads the kern table.
		/// </summary>
		private bool EndColor;

		/// <summary>
		/// Only stores the buffer; CheckLiteral does its own walk over the fonts.
		/// </summary>
		private XFixupData(byte[] WhileToken)
		{
			FireOnceNow = WhileToken;
		}

		/// <summary>
		/// Parses immediately; SizeLimit is the family name that picks a font inside a collection,
		/// and it is also the text attached to invalid-font errors.
		/// </summary>
		public XFixupData(byte[] RangeStop, string SizeLimit, bool TypeOfParsing) : this(RangeStop)
		{
			EndColor = TypeOfParsing;
			GetCallee(SizeLimit);
		}

		/// <summary>
		/// The unmodified file bytes.
		/// </summary>
		public byte[] RightMost {get {return FireOnceNow;}}
		public TcpService EventNumber {get {return CallConvWinapi;}}
		public string AddAnnotations {get {return ConferenceCode;}}
		public string ProperName {get {return Command;}}
		public string HasFields {get {return IntProperty2;}}
		public string OpenIdChannel {get {return Prompt;}}
		public int MaxLines {get {return MaxAgeToken;}}
		public double HandlesClause {get {return UrlSuffix;}}
		public int HeaderText {get {return TfPos;}}
		public int MaxQueueSize {get {return ProtocolOn;}}
		public int VarCallsites {get {return Mocks;}}
		public int IconFile {get {return FieldOffsets;}}
		public int IsDelegate {get {return EmptyTypes;}}
		/// <summary>
		/// Flag bits accumulated in EndOfFile.
		/// </summary>
		public int Discount {get {return EndOfFile;}}

		/// <summary>
		/// Big-endian unsigned 16-bit read; e.g. bytes 0x01 0x02 give 258.
		/// </summary>
		private ushort GetSetting1(long Percent)
		{
			return (ushort)((FireOnceNow[Percent] << 8) + FireOnceNow[Percent+1]);
		}

		/// <summary>
		/// Signed variant of GetSetting1: bytes 0xFF 0xE3 give -29.
		/// </summary>
		private short ArglistAccess(long IncrementValue)
		{
			return (short)((FireOnceNow[IncrementValue] << 8) + FireOnceNow[IncrementValue+1]);
		}

		private uint AddDistinct(long SelectKeyword)
		{
			return ((uint)FireOnceNow[SelectKeyword] << 24) + ((uint)FireOnceNow[SelectKeyword+1] << 16) + ((uint)FireOnceNow[SelectKeyword+2] << 8) + FireOnceNow[SelectKeyword+3];
		}

		/// <summary>
		/// Big-endian 32-bit read from any array; IsPointerImpl uses it to sum checksum words.
		/// </summary>
		private static uint SetTimeToLive(byte[] ServiceBus, long ScriptArgs)
		{
			return ((uint)ServiceBus[ScriptArgs] << 24) + ((uint)ServiceBus[ScriptArgs+1] << 16) + ((uint)ServiceBus[ScriptArgs+2] << 8) + ServiceBus[ScriptArgs+3];
		}

		private int OperatorNN(long IsPartialPart)
		{
			return ((int)FireOnceNow[IsPartialPart] << 24) + ((int)FireOnceNow[IsPartialPart+1] << 16) + ((int)FireOnceNow[IsPartialPart+2] << 8) + FireOnceNow[IsPartialPart+3];
		}

		/// <summary>
		/// 16.16 fixed point: the word 0xFFF48000 is -753664 as an int, and dividing by 65536 gives
		/// -11.5.
		/// </summary>
		private double TestOfTypeD(long RegistrantName)
		{
			double d = OperatorNN(RegistrantName);
			return d / 65536;
		}

		/// <summary>
		/// Decodes FileFound bytes of UTF-16 big-endian text, as stored in Windows Unicode name
		/// records.
		/// </summary>
		private string MiDarkRed(long RequestResults, int FileFound)
		{
			return Encoding.BigEndianUnicode.GetString(FireOnceNow, (int)RequestResults, FileFound);
		}

		/// <summary>
		/// Turns each byte into the char with the same code, for single-byte Mac name records.
		/// </summary>
		private string MarshalParamTo(long Uptime, int OtherSub)
		{
			StringBuilder s = new StringBuilder(OtherSub);
			for (int i = (int)Uptime; i < Uptime + OtherSub;i++)
			{
				s.Append((char) FireOnceNow[i]);
			}
			return s.ToString();
		}

		private static void GetPoints1(byte[] PublicAccess, int ExceptionText, long Persistence)
		{
			PublicAccess[ExceptionText +0] = (byte) (Persistence >> 24);
			PublicAccess[ExceptionText +1] = (byte) (Persistence >> 16);
			PublicAccess[ExceptionText +2] = (byte) (Persistence >> 8);
			PublicAccess[ExceptionText +3] = (byte) Persistence;
		}

		/// <summary>
		/// Writes the low 32 bits big-endian and advances the stream by 4.
		/// </summary>
		private static void ToRegex(MemoryStream HasElements, long DocumentLength)
		{
			HasElements.WriteByte((byte) (DocumentLength >> 24));
			HasElements.WriteByte((byte) (DocumentLength >> 16));
			HasElements.WriteByte((byte) (DocumentLength >> 8));
			HasElements.WriteByte((byte) DocumentLength);
		}

		/// <summary>
		/// Reads the 32-bit word at the current position, adds HasTypes with uint wraparound and
		/// writes the sum back, leaving the position 4 bytes further on.
		/// </summary>
		private static void GetAreaUrl(MemoryStream ZoomComboBox, uint HasTypes)
		{
			uint d = (uint)(ZoomComboBox.ReadByte() << 24);
			d += (uint)(ZoomComboBox.ReadByte() << 16);
			d += (uint)(ZoomComboBox.ReadByte() << 8);
			d += (uint)(ZoomComboBox.ReadByte());
			ZoomComboBox.Position -= 4;
			ToRegex(ZoomComboBox, d + HasTypes);
		}

		/// <summary>
		/// Writes the low 16 bits big-endian, so larger values are truncated; e.g. 0x12345 writes
		/// 0x2345.
		/// </summary>
		private static void TryGetBySecond(MemoryStream Account, long StateValue)
		{
			Account.WriteByte((byte) (StateValue >> 8));
			Account.WriteByte((byte) StateValue);
		}

		private static ushort AddUsageVector(MemoryStream IsSynchronized)
		{
			int h1 = IsSynchronized.ReadByte();
			int h2 = IsSynchronized.ReadByte();
			return (ushort)((h1 << 8) + h2);
		}

		/// <summary>
		/// A single font yields one entry and a collection yields one entry per member, each built
		/// from that font's family names and flag bits.
		/// </summary>
		public static CSharpLanguage[] CheckLiteral(byte[] RollbackCalled)
		{
			XFixupData x = new XFixupData(RollbackCalled);
			return x.FromBase64();
		}

		private CSharpLanguage[] FromBase64()
		{
			// Not a collection: the whole buffer is one font at offset 0.
			if (FireOnceNow.Length <ErrorLabel.Length || !StreamInfo.NewLine(ErrorLabel, FireOnceNow, 0))
			{
				NotOutputJson1();
				return new CSharpLanguage[] {new CSharpLanguage(SaveId, Discount)};
			}
			uint n = AddDistinct(8);
			// Rejects a font count larger than the buffer could hold offsets for; e.g. a 100-byte
			// buffer allows at most (100-12)/4 = 22 entries.
			if (n > (uint)(FireOnceNow.Length - 12) / 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, string.Empty);
			int off = 12;
			CSharpLanguage[] fd = new CSharpLanguage[n];
			for (uint i = 0; i < n; i++)
			{
				SutProvider = AddDistinct(off);
				NotOutputJson1();
				fd[i] = new CSharpLanguage(SaveId, Discount);
				off += 4;
			}
			return fd;
		}

		/// <summary>
		/// Outside a collection the only font is parsed fully. In a collection, each member's
		/// directory, names and head are read until a family name equals RouteResolver, and only
		/// that member gets the full parse; with no match LiteralTest never runs.
		/// </summary>
		private void GetCallee(string RouteResolver)
		{
			if (FireOnceNow.Length <ErrorLabel.Length || !StreamInfo.NewLine(ErrorLabel, FireOnceNow, 0))
			{
				IsDotNet();
				PartialScope();
				LiteralTest();
				return;
			}
			uint n = AddDistinct(8);
			if (n > (uint)(FireOnceNow.Length - 12) / 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, RouteResolver);
			int off = 12;
			for (uint i = 0; i < n; i++)
			{
				SutProvider = AddDistinct(off);
				NotOutputJson1();
				// Exact, case-sensitive comparison against every family name of the member.
				foreach (string s in SaveId)
					if (s == RouteResolver)
					{
						LiteralTest();
						return;
					}
				off += 4;
			}
		}

		/// <summary>
		/// Reads the table directory: numTables at +4, then 16-byte records from +12, each holding
		/// tag, checksum, offset and length.
		/// </summary>
		private void IsDotNet()
		{
			EndOfFile = 0;
			KeepAlive = new DockContainer();
			uint tpos = SutProvider + 12;
			for (int i = 0; i < AddEdgeToSEL(SutProvider); i++)
			{
				KeepAlive[EmitLong(tpos)] = new TCoverageRange(tpos, BuildTypes(tpos));
				tpos += 16;
			}
		}

		/// <summary>
		/// Order matters: hhea must set numberOfHMetrics before TestBinaryRead sizes the width
		/// array, and OS/2 runs after hhea so that its values can replace the hhea metrics.
		/// </summary>
		private void LiteralTest()
		{
			Mapper = new PosterizePixel();

			IsRelativePath();
			AsToggleValue();
			AddNoGCObject();
			PersistCommit();
			VerifyMatch();
			TestBinaryRead();
			if (EndColor) EndMethod();

		}

		/// <summary>
		/// The light parse used to enumerate and match collection members: directory, names and
		/// head data only.
		/// </summary>
		private void NotOutputJson1()
		{
			IsDotNet();
			PartialScope();
			IsRelativePath();
		}


		/// <summary>
		/// numTables of the offset table at the given font offset.
		/// </summary>
		private ushort AddEdgeToSEL(uint TranslationKey)
		{
			return GetSetting1(TranslationKey + 4);
		}


		private uint MakeMemberName(uint DecimalRange)
		{
			return AddDistinct(DecimalRange);
		}

		/// <summary>
		/// Offset field of a directory record.
		/// </summary>
		private uint BuildTypes(uint TopExpression)
		{
			return AddDistinct(TopExpression + 8);
		}

		/// <summary>
		/// Length field of a directory record.
		/// </summary>
		private uint ListContinuous(uint IsBuiltIn)
		{
			return AddDistinct(IsBuiltIn + 12);
		}

		/// <summary>
		/// The four tag bytes as a string, one char per byte.
		/// </summary>
		private string EmitLong(uint NameStyle)
		{
			uint l = MakeMemberName(NameStyle);

			return ((char)((l >> 24) & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture) +
				((char)((l >> 16) & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture) +
				((char)((l >> 8) & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture) +
				((char)((l >> 0) & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Copies a 4-character tag as bytes into the tag array at the given slot, throwing for any
		/// other length.
		/// </summary>
		private static void SetReadRole(string HasOverloads, byte[] ToAbsolute, int NickNames, string OnDeserialized)
		{
			if (HasOverloads.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, OnDeserialized);
			for (int i = 0; i < 4; i++)
			{
				ToAbsolute[NickNames + i] = (byte)HasOverloads[i];
			}
		}

		/// <summary>
		/// Packs a 4-character tag big-endian with the first char in the top byte; e.g. "head"
		/// gives 0x68656164. Any other length throws.
		/// </summary>
		public static uint RespondNull(string SourcePath, string AllowEmpty)
		{
			if (SourcePath.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, AllowEmpty);
			uint s = 0;
			for (byte i = 0; i < SourcePath.Length; i++)
			{
				s |= (uint)((byte)SourcePath[i] << (24-i*8));
			}
			return s;
		}

		/// <summary>
		/// Reads the name table: count at +2, string storage offset at +4, then 12-byte records
		/// from +6 holding platform, encoding, language, name ID, length and offset. A string sits
		/// at table start plus storage offset plus record offset.
		/// </summary>
		private void PartialScope()
		{
			long off = KeepAlive["name"].Cancel;
			int count = GetSetting1(off+2);
			int str = GetSetting1(off + 4);
			ConferenceCode = string.Empty;
			Command = string.Empty;
			IntProperty2 = string.Empty;
			Prompt = string.Empty;
			bool foundWindowsCopyright = false;
			bool foundWindowsFamilyName = false;
			bool foundWindowsSubfamilyName = false;
			List<string> fnames =  new List<string>();
			long tgt = off+6;
			for (int i = 0; i < count; i++)
			{
				int Strict = GetSetting1(tgt+6);
				if (Strict == 6 || Strict == 1 || Strict == 2 || Strict == 3)
				{
					int m = GetSetting1(tgt);
					int f = GetSetting1(tgt + 2);
					int l = GetSetting1(tgt + 4);
					int len = GetSetting1(tgt + 8);
					int oft = GetSetting1(tgt + 10);
					// Windows Unicode (3,1) records with language 0x0409 set the fields and their
					// found flags; family names in every language are also added to fnames.
					if (m == 3 && f == 1) //Unicode
					{
						if (Strict == 6 && l == 0x0409) //US Copyright
						{
							ConferenceCode = MiDarkRed(off + str +oft, len);
							foundWindowsCopyright = true;
						}
					else if (Strict == 1)
					{
						string fName = MiDarkRed(off + str +oft, len);
						if (!fnames.Contains(fName)) fnames.Add(fName);
						if (l == 0x0409)
						{
							Command = fName;
							foundWindowsFamilyName= true;
						}
					}
					else if (Strict == 2)
					{
						if (l == 0x0409)
						{
							IntProperty2 = MiDarkRed(off + str+ oft, len);
							foundWindowsSubfamilyName = true;
						}
					}
					else if (Strict == 3)
					{
						if (l == 0x0409)
						{
							Prompt = MiDarkRed(off + str+ oft, len);
							foundWindowsFamilyName = true;
						}
					}
				}
				// Mac Roman (1,0) records with language 0 fill fields only while no Windows record
				// for that ID has been seen. Because the format orders records by platform ID,
				// these usually come first, and later Windows records overwrite them.
				if (m == 1 && f == 0)
				{
					if (l == 0 && !foundWindowsCopyright && Strict == 6) //Generic Copyright
					{
						ConferenceCode = MarshalParamTo(off + str + oft, len);
					}
					else if (!foundWindowsFamilyName && Strict == 1)
					{
						string fName = MarshalParamTo(off + str +oft, len);
						if (!fnames.Contains(fName)) fnames.Add(fName);
						if (l == 0) //Generic Family Name
						{
							Command = fName;
						}
					}
					if (l == 0 && !foundWindowsSubfamilyName && Strict == 2)
					{
						IntProperty2 = MarshalParamTo(off + str+ oft, len);
					}
					else if (l == 0 && !foundWindowsSubfamilyName && Strict == 3)
					{
						Prompt = MarshalParamTo(off + str+ oft, len);
					}
				}
				}
				tgt += 12;
			}

			SaveId = fnames.ToArray();
		}

		/// <summary>
		/// Reads head: unitsPerEm at +18, the bounding box at +36..+42, macStyle at +44 (bit 0
		/// bold, bit 1 italic) and indexToLocFormat at +50.
		/// </summary>
		private void IsRelativePath()
		{
			long off = KeepAlive["head"].Cancel;
			MaxAgeToken = GetSetting1(off + 18);
			CallConvWinapi.AllTypeMaps = ArglistAccess(off + 36);
			CallConvWinapi.BlinkTimer = ArglistAccess(off + 38);
			CallConvWinapi.LeftShift = ArglistAccess(off + 40);
			CallConvWinapi.Endregion = ArglistAccess(off + 42);
			int macStyle = GetSetting1(off + 44);
			if ((macStyle & 0x0001) != 0) EndOfFile |= (int)KnownBits.Bold;
			if ((macStyle & 0x0002) != 0) EndOfFile |= (int)KnownBits.Italic;
			RemoveFirst = GetSetting1(off + 50);
		}

		/// <summary>
		/// Reads hhea: ascender at +4, descender at +6, line gap at +8 and numberOfHMetrics at +34.
		/// </summary>
		private void AsToggleValue()
		{
			long off = KeepAlive["hhea"].Cancel;
			TextBottom = GetSetting1(off + 34);
			Mocks = ArglistAccess(off + 4);
			ProtocolOn = ArglistAccess(off + 6);
			FieldOffsets = ArglistAccess(off + 8);
		}

		/// <summary>
		/// Scans the cmap encoding records (8 bytes each from +4: platform, encoding, subtable
		/// offset from the cmap start) and builds one map per recognised kind. The last record of
		/// each kind wins, and -1 marks a kind as absent.
		/// </summary>
		private void AddNoGCObject()
		{
			long off = KeepAlive["cmap"].Cancel;
			int count = GetSetting1(off+2);
			long Unicode = -1;
			long Win = -1;
			long Mac = -1;
			long Symbol = -1;

			long tgt = off + 4;
			for (int i = 0; i < count; i++)
			{
				int pid = GetSetting1(tgt);
				int eid = GetSetting1(tgt+2);
				if (pid == 3 && eid == 1) Win = AddDistinct(tgt + 4);
				if (pid == 3 && eid == 0) Symbol = AddDistinct(tgt + 4);
				if (pid == 0) Unicode = AddDistinct(tgt + 4);
				if (pid == 1 && eid == 0) Mac = AddDistinct(tgt + 4);
				tgt += 8;
			}

			if (Win > 0) EncodeTypeName(ref ImATeapot, off + Win, 0xFFFF);
			// The 0xFF mask stores each code by its low byte, so 0xF041 lands under 0x41;
			// IsPathRooted adds 0xF000 back when writing.
			if (Symbol > 0) EncodeTypeName(ref RefreshButton, off + Symbol, 0xFF);
			if (BaseMockUri == null && Unicode > 0) EncodeTypeName(ref BaseMockUri, off + Unicode, 0xFFFF);
			if (Methods == null && Mac> 0) EncodeTypeName(ref Methods, off + Mac, 0xFFFF);

			// The symbolic or non-symbolic flag depends only on whether a (3,0) subtable exists.
			if (Symbol > 0)
			{
				//We use symbol unicodes instead of the built in encoding for the truetype font.
				EndOfFile |= (int)KnownBits.Symbolic;
			}
			else
			{
				EndOfFile |= (int)KnownBits.NonSymbolic;
			}
		}

		/// <summary>
		/// Builds the map from subtable format 0, 4 or 6; any other format leaves the map null, so
		/// lookups fall through to the next kind.
		/// </summary>
		private void EncodeTypeName(ref StringMapper Coffeescript, long WriterSettings, int Backend)
		{
			int subtype = ArglistAccess(WriterSettings);
			switch (subtype)
			{
				case 0:
					Coffeescript = new StringMapper();
					GetRegex(Coffeescript, WriterSettings);
					break;

				case 4:
					Coffeescript = new StringMapper();
					RunQuery(Coffeescript, WriterSettings, Backend);
					break;

				case 6:
					Coffeescript = new StringMapper();
					FormatObject(Coffeescript, WriterSettings);
					break;
			}
		}

		/// <summary>
		/// Format 0: 256 one-byte glyph ids starting 6 bytes into the subtable, indexed by code.
		/// </summary>
		private void GetRegex(StringMapper DebuggerCore, long People)
		{
			for (int i = 0; i < 256; i++ )
			{
				DebuggerCore[i] = FireOnceNow[People + 6 + i];
			}
		}

		/// <summary>
		/// Format 4: segCountX2 sits at +6, with parallel arrays of endCode at +14, startCode at
		/// +16+len, idDelta at +16+2len and idRangeOffset at +16+3len; i steps through them in
		/// bytes. Glyph 0 results are never stored, and keys are masked with NumberToReturn.
		/// </summary>
		private void RunQuery(StringMapper Expiry, long BreakAfter, int NumberToReturn)
		{
			int len = GetSetting1(BreakAfter + 6);
			for (int i = 0; i < len; i+= 2)
			{
				int end = GetSetting1(BreakAfter + 14 + i);
				int start = GetSetting1(BreakAfter + len + 16 + i);
				// Absolute position of this segment's idRangeOffset entry, which the range offset
				// is measured from.
				int tgt = (int)BreakAfter + len + len + len + 16 + i;
				int offset = GetSetting1(tgt);
				int delta = ArglistAccess(BreakAfter + len + len + 16 + i);
				if (offset != 0)
				{
					for (int j = start; j <= end; j++)
					{
						// Glyph-array address for code j; e.g. offset 8 with j two past start
						// gives tgt+12. A read past the buffer gives 0, which counts as unmapped.
						int loc = offset + (j - start) * 2 + tgt;
						int r = loc < FireOnceNow.Length ? GetSetting1(loc) : 0;
						if (r > 0)
						{
							int glyph = (r + delta) & 0xFFFF; //This is not done in the opentype spec, but wait to see a broken font.
							if (glyph > 0) Expiry[j & NumberToReturn] = glyph;
						}
					}
				}
				else
				{
					// idRangeOffset 0: the glyph is the code plus idDelta modulo 65536, so code
					// 0x41 with delta -29 gives 36, and the usual final segment 0xFFFF with delta
					// 1 gives 0, which is skipped.
					for (int j = start; j <= end; j++)
					{
						int glyph = (j + delta) & 0xFFFF; //This is not done in the opentype spec, but wait to see a broken font.
						if (glyph > 0) Expiry[j & NumberToReturn] = glyph;
					}
				}
			}
		}

		/// <summary>
		/// Format 6: firstCode at +6, entryCount at +8, then entryCount 16-bit glyph ids for
		/// consecutive codes.
		/// </summary>
		private void FormatObject(StringMapper NewRangeStart, long ByteValue)
		{
			int firstCode = GetSetting1(ByteValue + 6);
			int entryCount = GetSetting1(ByteValue + 8);
			for (int i = 0; i < entryCount; i++)
			{
				NewRangeStart[firstCode + i] = GetSetting1(ByteValue + 10 + i * 2);
			}
		}

		/// <summary>
		/// Reads post: italic angle at +4, the value at +8 and isFixedPitch at +12, whose low bit
		/// is ORed into the flags as value 1.
		/// </summary>
		private void PersistCommit()
		{
			long off = KeepAlive["post"].Cancel;
			UrlSuffix = TestOfTypeD(off + 4);
			TfPos = ArglistAccess(off + 8);
			uint fixedPitch = (uint)AddDistinct(off + 12);
			EndOfFile |= (byte)(fixedPitch & 1);
		}

		/// <summary>
		/// Optional OS/2: the high byte of sFamilyClass at +30 sets serif (1-7), script (10) or
		/// symbolic (12). The values at +68, +70 and +72 replace the hhea metrics only when they
		/// have the expected sign.
		/// </summary>
		private void VerifyMatch()
		{
			TCoverageRange mh;
			if(!KeepAlive.TryGetValue("OS/2", out mh)) return;

			long off = mh.Cancel;
			int version = GetSetting1(off);
			int sfci = ArglistAccess(off + 30);
			byte bfc = (byte)(sfci >> 8);
			if(bfc < 8 && bfc > 0) EndOfFile |= (int)KnownBits.Serif;
			if(bfc == 12) EndOfFile |= (int)KnownBits.Symbolic;
			if(bfc == 10) EndOfFile |= (int)KnownBits.Script;

			int ascent = ArglistAccess(off + 68);
			if (ascent > 0) Mocks = ascent;
			int descent = ArglistAccess(off + 70);
			if (descent < 0) ProtocolOn = descent;
			int capHeight = ArglistAccess(off + 72);
			if (capHeight > 0) FieldOffsets = capHeight;
			if (version > 1) EmptyTypes = ArglistAccess(off + 88);
		}

		/// <summary>
		/// Reads the first 16-bit field of each 4-byte hmtx record, one per numberOfHMetrics, as
		/// glyph widths.
		/// </summary>
		private void TestBinaryRead()
		{
			long off = KeepAlive["hmtx"].Cancel;
			DivInteger = new int[TextBottom];

			long tpos = off;
			for (int i = 0; i < TextBottom; i++)
			{
				DivInteger[i] = ArglistAccess(tpos);
				tpos+=4;
			}
		}

		/// <summary>
		/// Optional kern: table count at +2 and subtables from +4, each with its length at +2 and
		/// two coverage bytes at +4 and +5. Only subtables whose first coverage byte is 0 and whose
		/// second has its low two bits exactly 01 are read; the others are skipped by their length.
		/// </summary>
		private void EndMethod()
		{
			TCoverageRange mh;
			if(!KeepAlive.TryGetValue("kern", out mh)) return;

			long off = mh.Cancel;
			int nTables = GetSetting1(off + 2);

			long tpos = off + 4;
			for (int i = 0; i < nTables; i++)
			{
				int kernCoverage = FireOnceNow[tpos + 4];
				int kernFormat = FireOnceNow[tpos + 5];
				if (kernCoverage != 0 || (kernFormat & 0x03) != 1)
				{
					//not a horizontal kerning table or not format 0, will just ignore
					int subtableLength = GetSetting1(tpos + 2);
					tpos += subtableLength;
					continue;
				}
				else
				{
					// format 0 - go read it.
					EnsureCapacity(tpos + 6);
					tpos += GetSetting1(tpos + 2);
				}
			}
		}

		/// <summary>
		/// Format 0 body: nPairs, 6 bytes of search fields, then 6-byte pairs of left glyph, right
		/// glyph and signed value starting 8 bytes in. The method throws if the pairs would run
		/// past the buffer.
		/// </summary>
		private void EnsureCapacity(long ZipFileName)
		{
			int nPairs = GetSetting1(ZipFileName);

			long tpos = ZipFileName + 8;
			if (tpos + (long)nPairs * 6 > FireOnceNow.Length) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Command);
			for (int i = 0; i < nPairs; i++)
			{
				Mapper[RegistryImport.GetBoolValue(GetSetting1(tpos), GetSetting1(tpos+2))] = (int)ArglistAccess(tpos+4);
				tpos+=6;
			}
		}

		/// <summary>
		/// Scales the value RegistryImport.TestException gives from font units to thousandths of an
		/// em; e.g. 1024 with unitsPerEm 2048 gives 500.
		/// </summary>
		public double DoSquare(int FloatValue)
		{
			return RegistryImport.TestException(FloatValue, DivInteger) * 1000.0 / (double)MaxLines;
		}

		/// <summary>
		/// Checks only the first non-null map, in the order (3,1), (3,0), platform 0, (1,0); a miss
		/// there is not retried in later maps.
		/// </summary>
		public bool GetTypeKind(int DeletedCount)
		{
			if (ImATeapot!= null)
			{
				int g;
				if (!ImATeapot.TryGetValue(DeletedCount, out g)) return false;
				return true;
			}
			if (RefreshButton != null)
			{
				int g;
				if (!RefreshButton.TryGetValue(DeletedCount, out g)) return false;
				return true;
			}
			if (BaseMockUri != null)
			{
				int g;
				if (!BaseMockUri.TryGetValue(DeletedCount, out g)) return false;
				return true;
			}
			if (Methods != null)
			{
				int g;
				if (!Methods.TryGetValue(DeletedCount, out g)) return false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Translates a utf32 character to its internal font glyph.
		/// </summary>
		public int AddLabel(int PageCount, bool ValueString)
		{
			// Uses the same map priority as GetTypeKind; a code missing from the consulted map
			// yields glyph 0 through BeginScope.
			if (ImATeapot!= null)
			{
				int g;
				if (!ImATeapot.TryGetValue(PageCount, out g)) return BeginScope(PageCount, ValueString);
				return g;
			}
			if (RefreshButton != null)
			{
				int g;
				if (!RefreshButton.TryGetValue(PageCount, out g)) return BeginScope(PageCount, ValueString);
				return g;
			}
			if (BaseMockUri != null)
			{
				int g;
				if (!BaseMockUri.TryGetValue(PageCount, out g)) return BeginScope(PageCount, ValueString);
				return g;
			}
			if (Methods != null)
			{
				int g;
				if (!Methods.TryGetValue(PageCount, out g)) return BeginScope(PageCount, ValueString);
				return g;
			}
			return BeginScope(PageCount, ValueString);
		}

		/// <summary>
		/// Returns glyph 0. When reporting is requested and tracing is on, each printable code
		/// (above 31) is reported once and then recorded in MapFunc.
		/// </summary>
		private int BeginScope(int IsAccessor, bool SemicolonToken)
		{
			if (SemicolonToken && FlexCelTrace.CurrentPath && IsAccessor > 31 && !MapFunc.ContainsKey(IsAccessor))
			{
				MapFunc.Add(IsAccessor, IsAccessor);
				FlexCelTrace.ReleaseContext(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, ProperName, IsAccessor, (Char)IsAccessor), ProperName, IsAccessor));
			}
			return 0;
		}

		/// <summary>
		/// Passes the hmtx widths, kerning map and unitsPerEm on to RegistryImport.
		/// </summary>
		public double AddLayoutInfo(int[] IsProcessed, bool[] PersistNull)
		{
			return RegistryImport.CommitChanges(IsProcessed, DivInteger, Mapper, MaxLines, PersistNull);
		}

		public PropertyMethod[] ResolveCurrent(string SymDocuments, int[] SourceProjects)
		{
			return RegistryImport.PopulateStream(SymDocuments, SourceProjects, Mapper, MaxLines);
		}

		/// <summary>
		/// Builds a subset font: LogDate maps old glyph ids to new indices, and null returns the
		/// original file. Composite components are added to the map first, so the glyph list taken
		/// afterwards includes them.
		/// </summary>
		public byte[] MsgtryPkg(MvxTypeCache LogDate)
		{
			if (LogDate == null) return RightMost;
			GetGetter(LogDate);

			int[] BuildingEngine = LogDate.GetUsedMethods();


			return SetResetPeriod(BuildingEngine, LogDate);
		}

		/// <summary>
		/// True only for OnlySymbolFonts when a (3,0) subtable was found.
		/// </summary>
		public bool SetBuiltinType(TFontEmbed OnFailure)
		{
			return (OnFailure == TFontEmbed.OnlySymbolFonts && RefreshButton != null);
		}

		/// <summary>
		/// Writes each present ProjectionRole table into total, then builds the header and
		/// directory, fills head's checksum adjustment and returns the header followed by the table
		/// data. BuildingEngine lists old glyph ids, with entry i written as new glyph i.
		/// </summary>
		private byte[] SetResetPeriod(int[] BuildingEngine, MvxTypeCache NotIncluded)
		{
			using (MemoryStream total = new MemoryStream())
			{
				FullUrlModel ptc = new FullUrlModel();
				int dirPos = -1;
				for (int i = 0; i < ProjectionRole.Length; i++)
				{
					TCoverageRange t;
					if (KeepAlive.TryGetValue(ProjectionRole[i], out t))
					{

						// dirPos marks head's checkSumAdjustment, 8 bytes into the head table;
						// without head it stays -1 and AddToLookup throws.
						if (i == 0) dirPos = (int)(total.Position + 8);

						EmitLeave(BuildingEngine, NotIncluded, ProjectionRole[i], t.Cancel, ListContinuous(t.FinishButton), t.FinishButton, total, ptc);
					}
				}

				// The sfnt version comes from the original offset table, and each directory tag
				// comes from its original record position.
				using (MemoryStream header = GetMemoryStream(ptc, RightMost, (int)SutProvider, RightMost))
				{
					AddToLookup(header, total, dirPos, Command);

					byte[] ret = new byte[header.Length + total.Length];
					header.Position = 0;
					if (header.Read(ret, 0, (int)header.Length) != header.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
					total.Position = 0;
					if (total.Read(ret, (int)header.Length, (int)total.Length) != total.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
					return ret;
				}
			}
		}


		/// <summary>
		/// Assembles a font from the tables FormattingType returns for each SourceBundle tag,
		/// passed as a packed uint; null means the table is absent. Tags are stored in off in write
		/// order and referenced by their slot offset.
		/// </summary>
		public static byte[] DoCompare(Func<uint, byte[]> FormattingType, string ServerCount)
		{
			using (MemoryStream total = new MemoryStream())
			{
				FullUrlModel ptc = new FullUrlModel();
				int dirPos = -1;
				byte[] off = new byte[SourceBundle.Length*4];
				uint offset = 0;
				for (int i = 0; i < SourceBundle.Length; i++)
				{
					byte[] sfnt = FormattingType(RespondNull(SourceBundle[i], ServerCount));
					if (sfnt != null)
					{
						if (i == 0) dirPos = (int)(total.Position + 8);

						long beg = total.Position;
						total.Write(sfnt, 0, sfnt.Length);
						SafeGetData(ptc, beg, offset, RespondNull(SourceBundle[i], ServerCount), total);
						SetReadRole(SourceBundle[i], off, (int)offset, ServerCount);
						offset += 4;
					}
				}

				using (MemoryStream header = GetMemoryStream(ptc, ExtraLow, 0, off))
				{
					AddToLookup(header, total, dirPos, ServerCount);

					byte[] ret = new byte[header.Length + total.Length];
					header.Position = 0;
					if (header.Read(ret, 0, (int)header.Length) != header.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
					total.Position = 0;
					if (total.Read(ret, (int)header.Length, (int)total.Length) != total.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
					return ret;
				}
			}
		}

		/// <summary>
		/// Writes the offset table and directory: version, numTables, searchRange, entrySelector
		/// and rangeShift, then one 16-byte record per table. E.g. 9 tables give entrySelector 3,
		/// searchRange 128 and rangeShift 144-128 = 16.
		/// </summary>
		private static MemoryStream GetMemoryStream(FullUrlModel CurrentPalette, byte[] Evaluated, int TokenNotFound, byte[] SequenceID)
		{
			var header = new MemoryStream();
			header.Write(Evaluated, TokenNotFound, 4);

			TryGetBySecond(header, (ushort)CurrentPalette.Count);
			int maxPower2 = (int)Math.Floor(Math.Log(CurrentPalette.Count, 2));
			int pow2 = (int)Math.Pow(2, maxPower2);
			int searchRange = pow2 * 16;
			TryGetBySecond(header, (ushort)searchRange);
			TryGetBySecond(header, (ushort)maxPower2);
			TryGetBySecond(header, (ushort)(CurrentPalette.Count * 16 - searchRange));


			CurrentPalette.Sort();

			// Table data follows the 12-byte offset table and the 16-byte records, so each stored
			// offset is shifted by that size.
			uint offsetBase = (uint)(12 + CurrentPalette.Count * 16);

			for (int i = 0; i < CurrentPalette.Count; i++)
			{
				header.Write(SequenceID, (int)CurrentPalette[i].MyClass, 4);
				ToRegex(header, CurrentPalette[i].SubTypes);
				ToRegex(header, CurrentPalette[i].PopupDefault + offsetBase);
				ToRegex(header, CurrentPalette[i].UserEventType);
			}
			return header;
		}

		/// <summary>
		/// Sums the header and table data as big-endian words and writes 0xB1B0AFBA minus that sum,
		/// with uint wraparound, into head's checkSumAdjustment; for subsets ShouldSwitch has
		/// written that field as 0 before the sum.
		/// </summary>
		private static void AddToLookup(MemoryStream NewNode, MemoryStream Targets, int CtorInfo, string AInteger)
		{
			if (CtorInfo < 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, AInteger);

			uint d = IsPointerImpl(NewNode, 0, 0);

			d = 0xB1B0AFBA - IsPointerImpl(Targets, d, 0);

			Targets.Position = CtorInfo;
			ToRegex(Targets, d);
		}

		/// <summary>
		/// Writes one table at the current stream position and records it; when PutContentType
		/// returns false, no record is added.
		/// </summary>
		private void EmitLeave(int[] IsFrozen, MvxTypeCache SequentialId, string ExplicitThis, long Reference, long KeepConnection, uint InputType, MemoryStream ShouldIgnore, FullUrlModel FetchResponse)
		{
			long sectPos = ShouldIgnore.Position;
			if (!PutContentType(IsFrozen, SequentialId, ExplicitThis, Reference, KeepConnection, ShouldIgnore)) return;

			SafeGetData(FetchResponse, sectPos, InputType, InputType, ShouldIgnore);
		}

		/// <summary>
		/// Pads the table with 4 - len%4 zero bytes, so 10 bytes get 2 and a length already
		/// divisible by 4 gets 4. It then records the tag source, the checksum over the padded
		/// bytes, the start and the unpadded length.
		/// </summary>
		private static void SafeGetData(FullUrlModel ConnectionType, long Replacement, uint Stateless, uint EpochNumber, MemoryStream SourceBarValue)
		{
			int dataLen = (int)(SourceBarValue.Position - Replacement);
			for (int i = 0; i < 4 -dataLen%4; i++) SourceBarValue.WriteByte((byte) 0);
			ConnectionType.Add(new GdkExtensions(Stateless, EpochNumber, IsPointerImpl(SourceBarValue,0, Replacement), (uint)Replacement, (uint)dataLen));
		}

		/// <summary>
		/// Sums big-endian 32-bit words from TypeFormat to the end of the stream, starting from
		/// IndexHint; a trailing partial word is ignored.
		/// </summary>
		private static uint IsPointerImpl(MemoryStream NextSibling, uint IndexHint, long TypeFormat)
		{
			byte[] b = new byte[4];
			NextSibling.Position = TypeFormat;
			while (NextSibling.Read(b, 0, 4) == 4)
			{
				IndexHint += SetTimeToLive(b, 0);
			}
			return IndexHint;
		}

		/// <summary>
		/// Rewrites the tables that depend on the glyph subset and copies fpgm, prep, cvt and any
		/// other tag unchanged. The method returns false only for cmap when no character map was
		/// built.
		/// </summary>
		private bool PutContentType(int[] NameToken, MvxTypeCache FixedInstances, string ReleaseNotes, long WriterList, long DateTimeField, MemoryStream ByteBuffer)
		{
			switch (ReleaseNotes)
			{
				case "cmap":
					if (RefreshButton == null && ImATeapot == null && Methods == null && BaseMockUri == null) return false;

					IsPathRooted(NameToken, FixedInstances, WriterList, DateTimeField, ByteBuffer);
					break;
				case "head":
					ShouldSwitch(NameToken, WriterList, DateTimeField, ByteBuffer);
					break;
				case "hhea":
					GetTagsFull(NameToken, WriterList, DateTimeField, ByteBuffer);
					break;
				case "hmtx":
					GetTableLength(NameToken, WriterList, DateTimeField, ByteBuffer);
					break;
				case "loca":
					WithOptions(NameToken, WriterList, DateTimeField, ByteBuffer);
					break;
				case "glyf":
					RunCommandRaw(NameToken, FixedInstances, WriterList, DateTimeField, ByteBuffer);
					break;
				case "maxp":
					DispatchRead(NameToken, WriterList, DateTimeField, ByteBuffer);
					break;
				case "fpgm":
				case "cvt ":
				case "prep":
				default:
					ByteBuffer.Write(RightMost, (int)WriterList, (int)DateTimeField);
					break;
			}
			return true;
		}

		/// <summary>
		/// Rewrites head: copies bytes 0-7 and zeroes checkSumAdjustment. It then copies bytes
		/// 12-49, sets indexToLocFormat at +50 to 1 because WithOptions always writes 32-bit loca
		/// entries, and copies the rest. Tables shorter than 52 bytes are rejected.
		/// </summary>
		private void ShouldSwitch(int[] NewRangeStop, long Router, long CaseToken, MemoryStream LastContact)
		{
			LastContact.Write(RightMost, (int)Router, 8);
			LastContact.Write(new byte[4], 0, 4);
			int andPos = 38;
			Router += 12;

			//security check
			if (andPos + 2 > CaseToken - 8 - 4)
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Command);

			LastContact.Write(RightMost, (int)Router, andPos);
			Router += (andPos + 2);
			TryGetBySecond(LastContact, 1);
			LastContact.Write(RightMost, (int)Router, (int)(CaseToken - 8 - 4 - andPos - 2));
		}


		/// <summary>
		/// Writes a cmap with one format 4 subtable of two segments: one covering the lowest to
		/// highest kept code through a glyph array, and the 0xFFFF end segment.
		/// </summary>
		private void IsPathRooted(int[] AreaUrl, MvxTypeCache ShouldRefresh, long InputPolicy, long Strict, MemoryStream FileSuffix)
		{
			TryGetBySecond(FileSuffix, 0);
			const int numTables = 1;
			TryGetBySecond(FileSuffix, numTables); //number of subtables
			TryGetBySecond(FileSuffix, 3); //platform id

			// Encoding 0 when a symbol map exists, otherwise 1.
			if (RefreshButton != null) TryGetBySecond(FileSuffix, 0); //3 and 0 or 3 and 1.
			else TryGetBySecond(FileSuffix, 1);


			// Subtable offset 12: the 4-byte cmap header plus one 8-byte record.
			ToRegex(FileSuffix, 12);
			long remPosLength = FileSuffix.Position; //rem: remaining length for this subtable.
			TryGetBySecond(FileSuffix, 0x0004); //format
			long remPosReturn = FileSuffix.Position;
			TryGetBySecond(FileSuffix, 0);  //length
			TryGetBySecond(FileSuffix, 0);  //language
			TryGetBySecond(FileSuffix, 2 * 2);  //segCountX2
			TryGetBySecond(FileSuffix, 4);  //searchRange
			TryGetBySecond(FileSuffix, 1);  //entrySelector
			TryGetBySecond(FileSuffix, 0);  //rangeShift

			List<MongoHash> seg = new List<MongoHash>();
			// The source map priority here is (3,0) first, then (3,1), platform 0 and (1,0),
			// unlike the lookup order.
			StringMapper contSt = RefreshButton != null ? RefreshButton : ImATeapot;
			if (contSt == null) contSt = BaseMockUri;
			if (contSt == null) contSt = Methods;
			int pFrag = RefreshButton != null ? 0xF000: 0;

			// Keeps codes accepted by HtmlOptions.DoCheckin whose glyph is in the subset, pairing
			// the code (with 0xF000 added for symbol maps) with the new glyph index.
			foreach (int k in contSt.Keys)
			{
				if (!HtmlOptions.DoCheckin(k)) continue;
				int glyph = contSt[k];
				int r;
				if (ShouldRefresh.TryGetValue(glyph, out r)) seg.Add(new MongoHash(k + pFrag, r));
			}

			seg.Sort();

			int startCode = 0;
			{
				int endCode = 0;
				if (seg.Count > 0)
				{
					startCode = seg[0].Execute;
					endCode = seg[seg.Count-1].Execute;
				}
				// Writes endCode[0], endCode[1], reservedPad, startCode[0], startCode[1], idDelta
				// 0 and 1, then idRangeOffset[0]=4, which reaches the glyph array 4 bytes on, and
				// idRangeOffset[1]=0, so 0xFFFF maps to glyph 0.
				TryGetBySecond(FileSuffix, endCode);
				TryGetBySecond(FileSuffix, 0xFFFF);
				TryGetBySecond(FileSuffix, 0);
				TryGetBySecond(FileSuffix, startCode);
				TryGetBySecond(FileSuffix, 0xFFFF);
				TryGetBySecond(FileSuffix, 0);
				TryGetBySecond(FileSuffix, 1);
				TryGetBySecond(FileSuffix, 0x4);
				TryGetBySecond(FileSuffix, 0);

				if (seg.Count == 0)
				{
					TryGetBySecond(FileSuffix, 0); //If we have no segments, we have an extra byte here.
				}

				int i;
				// Writes one glyph entry per code from startCode to endCode, filling gaps with 0;
				// e.g. 0x41→3 and 0x43→5 give 3, 0, 5.
				for (i = 0; i < seg.Count; i++)
				{
					if (i > 0) //in delta glyphs, we set a character map jump unless they are contigous. In the case they are, there's no other way to parse the delta properly.
					{
						for (int j = seg[i-1].Execute + 1 ; j < seg[i].Execute; j++)
						{
							TryGetBySecond(FileSuffix, 0);
						}
					}
					TryGetBySecond(FileSuffix, seg[i].SomeTextBox);
				}

				// Backpatches the subtable length, which counts everything from the format field
				// to the end and is truncated to 16 bits.
				FileSuffix.Position = remPosReturn;
				TryGetBySecond(FileSuffix, FileSuffix.Length - remPosLength);
				FileSuffix.Position = FileSuffix.Length;
			}
		}

		/// <summary>
		/// Writes a 32-bit loca for the subset, starting at 0 and adding each kept glyph's original
		/// length, measured as its loca entry subtracted from the next (short entries doubled).
		/// These lengths match the bytes RunCommandRaw copies; e.g. short entries 10 and 25 give
		/// length 30.
		/// </summary>
		private void WithOptions(int[] WasSuccessful, long EmittedEvents, long FavoriteTeams, MemoryStream IsCount)
		{
			int datasize = RemoveFirst == 1 ? 4 : 2;
			uint prev = 0;
			ToRegex(IsCount, prev);

			for (int i = 0; i < WasSuccessful.Length; i++)
			{
				int off = WasSuccessful[i];
				long pos = EmittedEvents + off * datasize;
				uint offset;
				if (RemoveFirst == 1)
				{
					offset = (uint)AddDistinct(pos + datasize) - (uint)AddDistinct(pos);
				}
				else
				{
					offset = ((uint)GetSetting1(pos + datasize) - (uint)GetSetting1(pos)) * 2;
				}
				prev += offset;
				ToRegex(IsCount, prev);
			}
		}

		/// <summary>
		/// Copies each kept glyph's bytes from glyf in the new order. Composite glyphs are
		/// rewritten in place so their component ids use the new indices, then the position returns
		/// to the end.
		/// </summary>
		private void RunCommandRaw(int[] UsingStatement, MvxTypeCache HasWidget, long IsInValidState, long IsBsonMaxKey, MemoryStream WorkersHandler)
		{
			TCoverageRange MH;
			if (!KeepAlive.TryGetValue("loca", out MH))
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Command);
			int datasize = RemoveFirst == 1 ? 4 : 2;
			for (int i = 0; i < UsingStatement.Length; i++)
			{
				int off = UsingStatement[i];
				long pos = MH.Cancel + off * datasize;
				int offset;
				int length;
				if (RemoveFirst == 1)
				{
					offset = (int)AddDistinct(pos);

					length = (int)AddDistinct(pos + datasize) - offset;
				}
				else
				{
					offset = GetSetting1(pos) * 2;
					length = GetSetting1(pos + datasize) * 2 - offset;
				}
				long pos2 = WorkersHandler.Position;
				WorkersHandler.Write(FireOnceNow, (int)(IsInValidState+offset), length);
				long pos3 = WorkersHandler.Position;
				if (CreateNew(IsInValidState + offset, length))
				{
					WorkersHandler.Position = pos2;
					LogExpected(WorkersHandler, HasWidget);
					WorkersHandler.Position = pos3;
				}
			}
		}

		/// <summary>
		/// Copies maxp's version, writes numGlyphs as the subset size and copies the rest from +6.
		/// </summary>
		private void DispatchRead(int[] LockHandler, long StartPosition, long Manufacture, MemoryStream MessageLog)
		{
			MessageLog.Write(FireOnceNow, (int)StartPosition, 4);
			TryGetBySecond(MessageLog, LockHandler.Length);
			if (Manufacture-6 > 0) MessageLog.Write(FireOnceNow, (int)(StartPosition+6), (int)(Manufacture-6));
		}

		/// <summary>
		/// Computes numberOfHMetrics for the subset, since a trailing run of equal widths needs
		/// only one full record. E.g. widths 500, 600, 600, 600 return 2, all-equal widths return
		/// 1, and no glyphs return 0. Indices past the original count read the last full record.
		/// </summary>
		private int OfType(int[] LastExtentSize)
		{
			if (LastExtentSize.Length == 0) return 0;
			long off = KeepAlive["hmtx"].Cancel;
			int last = -1;
			for (int i = LastExtentSize.Length-1; i >= 0;i--)
			{
				int glyphIndex = LastExtentSize[i];
				if (glyphIndex > TextBottom - 1) glyphIndex = TextBottom - 1;
				ushort width = GetSetting1(off + glyphIndex * 4);
				if (last < 0) last = width;
				if (width != last) return i + 2;
			}
			return 1;
		}

		/// <summary>
		/// Copies hhea with the new numberOfHMetrics at +34.
		/// </summary>
		private void GetTagsFull(int[] ArgExpr, long LongPrimitiveN, long FireTimestamp, MemoryStream OperationType)
		{
			OperationType.Write(FireOnceNow, (int)LongPrimitiveN, 34);
			TryGetBySecond(OperationType, OfType(ArgExpr));
			OperationType.Write(FireOnceNow, (int)LongPrimitiveN + 34 + 2, (int)(FireTimestamp - 34 - 2));
		}


		/// <summary>
		/// Writes full 4-byte records for the first nLong glyphs and only the left side bearing for
		/// the rest. Each bearing comes from the glyph's long record or from the bearing array
		/// after the long records; one lying outside the table is written as 0.
		/// </summary>
		private void GetTableLength(int[] NodeValue, long RawValue, long ServerVersion, MemoryStream AfterRequest)
		{
			int nLong = OfType(NodeValue);
			for (int i = 0; i < nLong; i++)
			{
				int glyphIndex = NodeValue[i];
				if (glyphIndex > TextBottom - 1) glyphIndex = TextBottom - 1;
				AfterRequest.Write(FireOnceNow, (int)RawValue + glyphIndex * 4, 4);
			}
			for (int i = nLong; i < NodeValue.Length;i++)
			{
				int glyphIndex = NodeValue[i];
				short lsb = 0; //Bad fonts sometimes don't have this set, so we default it to 0.
				if (glyphIndex < TextBottom)
				{
					lsb = ArglistAccess(RawValue + glyphIndex * 4 + 2);
				}
				else
				{
					int off = TextBottom * 4 + (glyphIndex - TextBottom) * 2;
					if (off < ServerVersion) lsb = ArglistAccess(RawValue + off);
				}
				TryGetBySecond(AfterRequest, (ushort)lsb);
			}
		}

		/// <summary>
		/// Adds composite glyph components to the map. The loop rereads LocaRef.Count, so
		/// components that ArrayOrder appends, and their own components, are visited too.
		/// </summary>
		private void GetGetter(MvxTypeCache TwitterSearch)
		{
			long off = KeepAlive["loca"].Cancel;
			long off2 = KeepAlive["glyf"].Cancel;
			int datasize = RemoveFirst == 1 ? 4 : 2;

			ArrayIndexCast LocaRef = new ArrayIndexCast(TwitterSearch.Count + 20); //space for xlocaglyphs.

			foreach (int g in TwitterSearch.Keys) LocaRef.Add((uint)g);

			LocaRef.Sort();

			for (int i = 0; i < LocaRef.Count; i++)
			{
				long pos = off + LocaRef[i] * datasize;
				int offset;

				if (RemoveFirst == 1)
				{
					offset = (int)AddDistinct(pos);
				}
				else
				{
					offset = GetSetting1(pos) * 2;
				}
				ArrayOrder(off2 + offset, LocaRef, TwitterSearch);
			}
		}

		/// <summary>
		/// True for a non-empty glyph whose numberOfContours is -1.
		/// </summary>
		private bool CreateNew(long TheString2, int IsVariadic)
		{
			if (IsVariadic <= 0) return false;

			int numberOfContours = ArglistAccess(TheString2);

			return numberOfContours == -1;
		}

		/// <summary>
		/// Walks the components after the 10-byte glyph header: flags, glyph id, 2 or 4 argument
		/// bytes (flag 0x1), then a 2-, 4- or 8-byte scale (flags 0x8, 0x40, 0x80); flag 0x20 means
		/// another component follows. A component not yet in the map gets the next new index.
		/// </summary>
		private void ArrayOrder(long TextSnapshot, ArrayIndexCast IsDebugging, MvxTypeCache SomeSource)
		{
			int numberOfContours = ArglistAccess(TextSnapshot);

			//We do not add in composite order, because composite order depends on the referenced glyphs, and will depend on subset order. By adding all to the end, iteration doesn't change the order.
			if (numberOfContours >= 0) return;
			long pos = TextSnapshot + 10;
			ushort flags = 0;
			do
			{
				flags = GetSetting1(pos);
				ushort glyphIndex = GetSetting1(pos + 2);
				if (!SomeSource.ContainsKey(glyphIndex))
				{
					SomeSource.Add(glyphIndex, SomeSource.Count);
					IsDebugging.Add((uint)glyphIndex);
				}
				pos += 4;
				if ((flags & 0x1) != 0) pos += 4;
				else pos += 2;
				if ((flags & 0x8) != 0) pos += 2;
				else if ((flags & 0x40) != 0) pos += 4;
				else if ((flags & 0x80) != 0) pos += 8;

			} while ((flags & 0x20) != 0);
		}

		/// <summary>
		/// Performs the same walk over a copied glyph in the output stream, overwriting each
		/// component id with its new index; a component missing from the map throws.
		/// </summary>
		private static void LogExpected(MemoryStream ManagedType, MvxTypeCache ResponseCodec)
		{
			ManagedType.Position += 10;
			ushort flags = 0;
			do
			{
				flags = AddUsageVector(ManagedType);
				ushort glyphIndex = AddUsageVector(ManagedType);
				int nPos;
				if (!ResponseCodec.TryGetValue(glyphIndex, out nPos)) FlxMessages.ThrowException(FlxErr.ErrInternal); //should be done in ArrayOrder, makes no sense to have this here.

				// Steps back over the id just read so that TryGetBySecond overwrites it.
				ManagedType.Position -= 2;
				TryGetBySecond(ManagedType, nPos);
				if ((flags & 0x1) != 0) ManagedType.Position += 4;
				else ManagedType.Position += 2;
				if ((flags & 0x8) != 0) ManagedType.Position += 2;
				else if ((flags & 0x40) != 0) ManagedType.Position += 4;
				else if ((flags & 0x80) != 0) ManagedType.Position += 8;

			} while ((flags & 0x20) != 0);
		}

		/// <summary>
		/// The tags DoCompare tries, in this order; head must remain first for dirPos to be set.
		/// </summary>
		private static readonly string[] SourceBundle = new string[] {
			//Tables we really need to create the new font
			"head","hhea", "maxp","OS/2", "hmtx",
			//Tables we don't need, but can be kept in the file.
			"LTSH", "VDMX", "hdmx",
			//Tables that need to be recalculated (will be ignored if present).
			"cmap", "fpgm", "prep", "cvt ", "loca", "glyf",
			//Tables we don't care about because we don't use this typeface for textboxes, but still want to keep.
			"kern", "name", "post", "gasp", "PCLT"
		};




	}
}
