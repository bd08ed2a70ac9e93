/*
 * Reads a TrueType font or font collection from a byte array and rebuilds subset fonts from it,
 * reading and writing every multi-byte value big-endian. OnGotFocus indexes the table directory of
 * the font whose offset table sits at SaveProperty. The name, head, hhea, cmap, post, OS/2, hmtx
 * and optionally kern tables are then read into fields that the public properties and lookup
 * methods expose. GetFields maps character codes to glyphs, and SetTabLabel and CreateRouteUrl
 * give widths. ParseUndefined writes a font holding only the glyphs an EffectsActions selects,
 * with composite components added and renumbered, while TestInsert assembles a font from tables a
 * callback supplies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Pdf
{
	internal class HintAttribute
	{
		#region Constants
		/// <summary>
		/// Platform IDs compared against name and cmap records; in cmap, platform 0 is accepted
		/// whatever its encoding ID.
		/// </summary>
		private const int PlatformUnicode = 0;
		private const int PlatformMacintosh = 1;
		private const int PlatformMicrosoft = 3;

		/// <summary>
		/// Encoding IDs only mean something together with a platform ID, which is why MacRoman and
		/// MsSymbol can share the value 0.
		/// </summary>
		private const int EncodingMacRoman = 0;
		private const int EncodingMsSymbol = 0;
		private const int EncodingMsUnicodeBmp = 1;
		private const int EncodingMsUcs4 = 10;

		/// <summary>
		/// Only English records become the main strings, though family names in every language
		/// still go into the list of names.
		/// </summary>
		private const int LanguageMacEnglish = 0;
		private const int LanguageMsEnglishUS = 1033;

		/// <summary>
		/// Name IDs of the records SerializeNull keeps; records with any other ID are skipped.
		/// </summary>
		private const int NameIdCopyright = 0;
		private const int NameIdFamily = 1;
		private const int NameIdSubFamily = 2;
		private const int NameIdUniqueId = 3;
		private const int NameIdPostscriptName = 6;
		private const int NameIdManufacturer = 8;
		private const int NameIdLicense = 13;

		/// <summary>
		/// Bit values OR-ed into RemainingSeats, which IsDocumentType exposes; bit 1 for fixed
		/// pitch is set directly from the post table.
		/// </summary>
		private const int FlagSerif = 2;
		private const int FlagSymbolic = 4;
		private const int FlagScript = 8;
		private const int FlagNonSymbolic = 32;
		private const int FlagItalic = 64;
		private const int FlagForceBold = 262144;

		/// <summary>
		/// Flag bits of a composite glyph component record; they decide how many bytes of arguments
		/// and transform follow a component and whether another component follows.
		/// </summary>
		private const int ARG_1_AND_2_ARE_WORDS = 1;
		private const int WE_HAVE_A_SCALE = 8;
		private const int MORE_COMPONENTS = 32;
		private const int WE_HAVE_AN_X_AND_Y_SCALE = 64;
		private const int WE_HAVE_A_TWO_BY_TWO = 128;
		#endregion

		#region Fields
		/// <summary>
		/// The whole font file; every offset the parser uses is an index into this array.
		/// </summary>
		private byte[] OneByteOpCode;
		/// <summary>
		/// Offset of the current font's offset table: 0 for a single font, or a value read from a
		/// collection's list of font offsets.
		/// </summary>
		private uint SaveProperty;
		/// <summary>
		/// Table directory of the current font, keyed by four-character tag.
		/// </summary>
		private SortTypeFlag ModeKindImpl;
		private string KeyServiceName;
		private string Member;
		/// <summary>
		/// Family names of the current font, deduplicated, in the order their name records appear.
		/// </summary>
		private string[] FailureMode;
		private string Consumers;
		private string CurrentToken;
		private string SafeArray;
		private string FrozenBit;
		private string Output;
		private HttpHelper OwinVersion;
		/// <summary>
		/// unitsPerEm from head; the divisor in all width scaling.
		/// </summary>
		private int Units;
		/// <summary>
		/// indexToLocFormat from head: 1 means loca holds 32-bit offsets, anything else 16-bit
		/// offsets stored halved.
		/// </summary>
		private int MeasureTime;
		private double ViewCache;
		private int AddressOfRole;
		/// <summary>
		/// Ascender, descender and line gap from hhea, replaced by the OS/2 typo values when those
		/// look plausible.
		/// </summary>
		private int ConfigsCmd;
		private int TooBig;
		private int WorkerBuses;
		private int Closed;
		/// <summary>
		/// Flag word built from head, cmap, post and OS/2.
		/// </summary>
		private int RemainingSeats;
		/// <summary>
		/// numberOfHMetrics from hhea; the size of Actual and the bound for hmtx lookups.
		/// </summary>
		private int CurrentModule;
		private int[] Actual;
		/// <summary>
		/// Kerning pairs read from the kern table when RidOfField is set.
		/// </summary>
		private MarshalInfo Metadata;
		/// <summary>
		/// cmap subtables: WTimeout from platform 0, Functions from Mac Roman, ZeroTag from (3,0)
		/// with codes masked to the low byte, SignOutCalled from (3,1) and AllowMutiple from
		/// (3,10). Lookups try AllowMutiple, SignOutCalled, ZeroTag, WTimeout, Functions in that
		/// order.
		/// </summary>
		private PhoneNumber WTimeout;
		private PhoneNumber Functions;
		private PhoneNumber ZeroTag;
		private PhoneNumber SignOutCalled;
		private PhoneNumber AllowMutiple;
		public bool ActionIds;
		/// <summary>
		/// Character codes already reported as missing, so each is reported at most once per
		/// instance.
		/// </summary>
		private HashSet<int> ResultExpr;
		/// <summary>
		/// When true the kern table is read during parsing.
		/// </summary>
		private bool RidOfField;
		/// <summary>
		/// When not the default value, GenerateETag falls back to '?' or space for missing
		/// characters.
		/// </summary>
		public TPdfType YieldBreak;

		/// <summary>
		/// Signature compared at offset 0 to tell a font collection from a single font.
		/// </summary>
		private static readonly byte[] SnOmapToSrc = new byte[] { 116, 116, 99, 102 };
		/// <summary>
		/// Tables copied into a subset font, in this order; head must stay first, because index 0
		/// marks where checksumAdjustment is written.
		/// </summary>
		private static readonly string[] Primitive = new string[] { "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf" };
		/// <summary>
		/// Four bytes written as the scaler type of a font built by TestInsert.
		/// </summary>
		private static readonly byte[] AllowPre = new byte[] { 0, 1, 0, 0 };
		/// <summary>
		/// Tags TestInsert asks its callback for; head comes first for the same checksumAdjustment
		/// reason.
		/// </summary>
		private static readonly string[] ShowSpaces = new string[] { "head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT" };
		#endregion

		#region Properties
		/// <summary>
		/// Read-only views of parsed values; they change only when the parse methods run again.
		/// </summary>
		public byte[] FalseStatement { get { return OneByteOpCode; } }
		public HttpHelper IsErrorEnabled { get { return OwinVersion; } }
		public string IsCSSHack { get { return KeyServiceName; } }
		public string MessageLog { get { return Member; } }
		public string RoundingMode { get { return Consumers; } }
		public string BeginLine { get { return CurrentToken; } }
		public int AutoHideDelay { get { return Units; } }
		public string GeneratedCss { get { return SafeArray; } }
		public string LocalSettings { get { return FrozenBit; } }
		public string HasError { get { return Output; } }
		public double PasswordHash { get { return ViewCache; } }
		public int DoNewLine { get { return AddressOfRole; } }
		public int DefaultWidth { get { return TooBig; } }
		public int Repositories { get { return ConfigsCmd; } }
		public int Bookmark { get { return WorkerBuses; } }
		public int HasFixedSize { get { return Closed; } }
		public int IsDocumentType { get { return RemainingSeats; } }
		#endregion

		#region uint16, int16, uint32, fixed32 and string conversions
		/// <summary>
		/// Unsigned 16-bit read; e.g. bytes 0x01 0x02 give 258.
		/// </summary>
		private ushort AsString(long HttpConflict)
		{
			return (ushort)((OneByteOpCode[(int)HttpConflict]<<8) + OneByteOpCode[(int)HttpConflict + 1]);
		}

		/// <summary>
		/// The same two bytes taken as signed, so 0xFF 0xFE gives -2.
		/// </summary>
		private short UpdateAnchors(long NLogDir)
		{
			return (short)((OneByteOpCode[(int)NLogDir]<<8) + OneByteOpCode[(int)(NLogDir + 1)]);
		}

		private uint PrintBlankLine(long PublicKeyToken)
		{
			return 
				(((uint)OneByteOpCode[(int)PublicKeyToken]) << 24) + 
				(((uint)OneByteOpCode[(int)PublicKeyToken + 1]) << 16) +
				(((uint)OneByteOpCode[(int)PublicKeyToken + 2]) << 8) +
				OneByteOpCode[(int)PublicKeyToken + 3];
		}

		/// <summary>
		/// Same as PrintBlankLine but on any array; used to sum four-byte words for checksums.
		/// </summary>
		private static uint IsCorEval(byte[] Updateable, long RouteParam)
		{
			return 
				(((uint)Updateable[(int)RouteParam]) << 24) + 
				(((uint)Updateable[(int)RouteParam + 1]) << 16) +
				(((uint)Updateable[(int)RouteParam + 2]) << 8) +
				Updateable[(int)RouteParam + 3];
		}

		/// <summary>
		/// Signed 32-bit read: the top byte shifted by 24 lands in the sign bit, so 0xFF 0xFF 0xFF
		/// 0xFE gives -2.
		/// </summary>
		private int ParseLineRange(long LogDate)
		{
			return 
				(OneByteOpCode[(int)LogDate] << 24) + 
				(OneByteOpCode[(int)LogDate + 1] << 16) +
				(OneByteOpCode[(int)LogDate + 2] << 8) +
				OneByteOpCode[(int)LogDate + 3];
		}

		/// <summary>
		/// Fixed 16.16 value: the signed 32-bit integer divided by 65536, so 0xFFF40000 gives
		/// -12.0.
		/// </summary>
		private double DeleteBlob(long DisabledMode)
		{
			double Result = ParseLineRange(DisabledMode);
			return Result / 65536.0;
		}

		/// <summary>
		/// Decodes PostProperty bytes as UTF-16 big-endian, as used by platform 3 name records.
		/// </summary>
		private string CommonMethods(long TheGuid1, int PostProperty)
		{
			return Encoding.BigEndianUnicode.GetString(OneByteOpCode, (int)TheGuid1, PostProperty);
		}

		/// <summary>
		/// Turns each byte into the char of the same value, one per byte, for Mac Roman name
		/// records.
		/// </summary>
		private string Important(long FileSuffix, int RuleSet)
		{
			StringBuilder Sb = new StringBuilder(RuleSet);
			for (int i = (int)FileSuffix; i < FileSuffix + RuleSet; i++)
			{
				Sb.Append((char)OneByteOpCode[i]);
			}
			return Sb.ToString();
		}

		private static void TryHandleChar(byte[] Assistant, int RawImage, long Fulltrack)
		{
			Assistant[RawImage + 0] = (byte)(Fulltrack >> 24);
			Assistant[RawImage + 1] = (byte)(Fulltrack >> 16);
			Assistant[RawImage + 2] = (byte)(Fulltrack >> 8);
			Assistant[RawImage + 3] = (byte)(Fulltrack >> 0);
		}

		/// <summary>
		/// Writes the low 32 bits at the stream's current position, advancing it four bytes.
		/// </summary>
		private static void GetThreeArgs(MemoryStream HttpResponse, long PendingInvite)
		{
			HttpResponse.WriteByte((byte)(PendingInvite >> 24));
			HttpResponse.WriteByte((byte)(PendingInvite >> 16));
			HttpResponse.WriteByte((byte)(PendingInvite >> 8));
			HttpResponse.WriteByte((byte)(PendingInvite >> 0));
		}

		/// <summary>
		/// Adds ResultUrl to the 32-bit value at the current position and writes it back in place,
		/// leaving the position just after it.
		/// </summary>
		private static void TestWriteTo(MemoryStream CanSetText, uint ResultUrl)
		{
			uint Value = (uint)CanSetText.ReadByte() << 24;
			Value += (uint)CanSetText.ReadByte() << 16;
			Value += (uint)CanSetText.ReadByte() << 8;
			Value += (uint)CanSetText.ReadByte();

			CanSetText.Position = CanSetText.Position - 4;

			GetThreeArgs(CanSetText, Value + ResultUrl);
		}

		/// <summary>
		/// Writes the low 16 bits only, so 0x12345 is written as 0x2345.
		/// </summary>
		private static void GetActions(MemoryStream SubValue, long InlineElement)
		{
			SubValue.WriteByte((byte)(InlineElement >> 8));
			SubValue.WriteByte((byte)(InlineElement >> 0));
		}

		private static ushort WriteFlags(MemoryStream IsSized)
		{
			int B1 = IsSized.ReadByte();
			int B2 = IsSized.ReadByte();

			return (ushort)((B1 << 8) + B2);
		}
		#endregion

		/// <summary>
		/// Parses every font in the data and returns one MongoIdentity per font, holding its family
		/// names and flags; a single font gives a one-element array.
		/// </summary>
		public static MongoIdentity[] PutBlock(byte[] IndentCaseBody)
		{
			HintAttribute Table = new HintAttribute(IndentCaseBody);
			return Table.GetCorrectPath();
		}

		#region Encode / Parse
		/// <summary>
		/// Shared by both constructors; it only stores the data, and parsing happens in the
		/// callers.
		/// </summary>
		private HintAttribute(byte[] FlushTimeout)
		{
			ResultExpr = new HashSet<int>();
			OneByteOpCode = FlushTimeout;
		}

		/// <summary>
		/// Parses the font named MaxEvents; in a collection the first font with a family name
		/// matching case-insensitively is chosen.
		/// </summary>
		public HintAttribute(byte[] BucketColumn, string MaxEvents, bool IsStartTag, TPdfType LChevronToken): this(BucketColumn)
		{
			RidOfField = IsStartTag;
			YieldBreak = LChevronToken;
			RegisterEffect(MaxEvents);
		}

		/// <summary>
		/// For a collection the font count is at offset 8 and 32-bit offset-table positions start
		/// at 12; the bound check makes sure the whole list lies inside the data before it is read.
		/// </summary>
		private MongoIdentity[] GetCorrectPath()
		{
			if (OneByteOpCode.Length < SnOmapToSrc.Length || !CV_LVARFLAGS.ConvertToBson(SnOmapToSrc, OneByteOpCode, 0))
			{
				// Not a collection: SaveProperty keeps its initial 0, so the offset table is read
				// from the start.
				StartSearch();
				return new MongoIdentity[] 
				{
					new MongoIdentity(FailureMode, IsDocumentType)
				};
			}

			uint NumFonts = PrintBlankLine(8);
			int OffsetTable = 8 + 4;
			if (OffsetTable + 4L * NumFonts > OneByteOpCode.Length) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Member);

			MongoIdentity[] Ret = new MongoIdentity[NumFonts];

			for (uint i = 0; i < NumFonts; i++)
			{
				// Each font only gets the directory, name and head passes of StartSearch, which is
				// enough for its names and flags.
				SaveProperty = PrintBlankLine(OffsetTable);
				StartSearch();

				Ret[i] = new MongoIdentity(FailureMode, IsDocumentType);
				OffsetTable += 4;
			}

			return Ret;
		}

		/// <summary>
		/// Unlike GetCorrectPath, this runs the full GetActionGroup pass, but only for the selected
		/// font.
		/// </summary>
		private void RegisterEffect(string PreviousUrl)
		{
			if (OneByteOpCode.Length < SnOmapToSrc.Length || !CV_LVARFLAGS.ConvertToBson(SnOmapToSrc, OneByteOpCode, 0))
			{
				OnGotFocus();
				SerializeNull();
				GetActionGroup();
				return;
			}

			uint NumFonts = PrintBlankLine(8);
			int OffsetTable = 8 + 4;
			if (OffsetTable + 4L * NumFonts > OneByteOpCode.Length) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, PreviousUrl);

			for (uint i = 0; i < NumFonts; i++)
			{
				SaveProperty = PrintBlankLine(OffsetTable);
				StartSearch();

				// Compared against every collected family name, in any language.
				foreach (string FontName in FailureMode)
				{
					if (String.Equals(FontName, PreviousUrl, StringComparison.OrdinalIgnoreCase))
					{
						GetActionGroup();
						return;
					}
				}
				OffsetTable += 4;
			}
		}
		#endregion

		/// <summary>
		/// numTables is the 16-bit value at SaveProperty+4, and 16-byte records (tag, checksum,
		/// offset, length) start at SaveProperty+12. RemainingSeats is cleared here so the flags of
		/// an earlier font in a collection do not carry over.
		/// </summary>
		private void OnGotFocus()
		{
			RemainingSeats = 0;

			ModeKindImpl = new SortTypeFlag();
			uint Offset = SaveProperty + 12;
			// Checks that all records fit in the data before any is read.
			if ((long)Offset + 16L * ComputeFlags(SaveProperty) > OneByteOpCode.Length) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Member);
			for (int i = 0; i < ComputeFlags(SaveProperty); i++)
			{
				// A repeated tag overwrites the earlier entry.
				ModeKindImpl[GetVisualChild(Offset)] = new CV_ptrtype(Offset, ErrorInImport(Offset));
				Offset += 16;
			}
		}

		/// <summary>
		/// Order matters: OS/2 runs after hhea so its metrics can replace hhea's, and hmtx runs
		/// after hhea because it needs numberOfHMetrics.
		/// </summary>
		private void GetActionGroup()
		{
			Metadata = new MarshalInfo();
			PublishByType();
			FindOneAs();
			DeleteFold2();
			GetFakeUrl();
			TestTableSas();
			GetBoolValue();

			if (RidOfField)
			{
				GetBufferSize();
			}
		}

		/// <summary>
		/// Minimum pass giving names and head flags; used for every font of a collection.
		/// </summary>
		private void StartSearch()
		{
			OnGotFocus();
			SerializeNull();
			PublishByType();
		}

		private ushort ComputeFlags(uint VersionFile)
		{
			return AsString(VersionFile + 4);
		}

		/// <summary>
		/// This and the next two read the tag, table offset and length fields of a 16-byte
		/// directory record.
		/// </summary>
		private uint ShouldRetry(uint CamelCaseText)
		{
			return PrintBlankLine(CamelCaseText);
		}

		private uint ErrorInImport(uint Numbers)
		{
			return PrintBlankLine(Numbers + 8);
		}

		private uint WriteEndObject(uint ColorOutLow)
		{
			return PrintBlankLine(ColorOutLow + 12);
		}
		/// <summary>
		/// Turns the record's tag into a four-character string, one char per byte, so the
		/// dictionary can be indexed by names such as "head".
		/// </summary>
		private string GetVisualChild(uint IsCheckable)
		{
			uint Value = ShouldRetry(IsCheckable);

			return
				((char)((Value >> 24) & 0xff)).ToString(CultureInfo.InvariantCulture) +
				((char)((Value >> 16) & 0xff)).ToString(CultureInfo.InvariantCulture) +
				((char)((Value >> 8) & 0xff)).ToString(CultureInfo.InvariantCulture) +
				((char)(Value & 0xff)).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Copies a four-character tag into an array, one byte per char, for the directory
		/// TestInsert builds.
		/// </summary>
		private static void ForwardChar1(string ZipFileName, byte[] OrderType, int MessageId, string RightOperand)
		{
			if (ZipFileName.Length != 4)
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, RightOperand);
			}
			for (int i = 0; i < 4; i++)
			{
				OrderType[MessageId + i] = (byte)ZipFileName[i];
			}
		}

		/// <summary>
		/// Packs a four-character tag into a big-endian value, so "head" gives 0x68656164; any
		/// other length goes to PdfMessages.ThrowException with Radius as the font name.
		/// </summary>
		public static uint SetTextLength(string FavoriteNumber, string Radius)
		{
			if (FavoriteNumber.Length != 4)
			{
				PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Radius);
			}

			uint Ret = 0;
			for (byte i = 0; i < FavoriteNumber.Length; i++)
			{
				Ret = (Ret | (((uint)(byte)FavoriteNumber[i]) << (24 - i * 8)));
			}
			return Ret;
		}

		// http://www.microsoft.com/typography/otspec/name.htm
		private void SerializeNull()
		{
			// IgnoredType is used as a table's start offset throughout.
			long Desc = ModeKindImpl["name"].IgnoredType; //Desc=Start Name section.

			int Count = AsString(Desc + 2); //Number of name records.
			// StringOffset is relative to the table start and each record's offset is relative to
			// the string area, hence Desc + StringOffset + NameOff below.
			int StringOffset = AsString(Desc + 4);

			// Reset so strings from an earlier font of a collection do not remain.
			KeyServiceName = String.Empty;
			Member = String.Empty;
			Consumers = String.Empty;
			CurrentToken = String.Empty;
			SafeArray = String.Empty;
			FrozenBit = String.Empty;
			Output = String.Empty;
			// These three flags only stop Mac records that come after a matching platform 3
			// English record; a platform 3 record always overwrites, wherever it appears.
			bool HasPSName = false;
			bool HasUniFontName = false;
			bool HasMacFontName = false;
			List<string> Names = new List<string>(); //No need for case here.

			// 12-byte records follow the 6-byte header: platformID, encodingID, languageID,
			// nameID, length, offset.
			long Dbuf = Desc + 6;

			for (int i = 0; i < Count; i++)
			{
				int NameId = AsString(Dbuf + 6);
				if (NameId == NameIdPostscriptName || NameId == NameIdFamily || NameId == NameIdSubFamily ||
					NameId == NameIdUniqueId || NameId == NameIdCopyright || NameId == NameIdManufacturer || 
					NameId == NameIdLicense)
				{
					int PlatformId = AsString(Dbuf + 0);
					int EspecificId = AsString(Dbuf + 2);
					int LanguageId = AsString(Dbuf + 4);
					int NameLength = AsString(Dbuf + 8);
					int NameOff = AsString(Dbuf + 10);

					if (PlatformId == PlatformMicrosoft && EspecificId == EncodingMsUnicodeBmp)
						//Works only in windows
					{
						switch(NameId)
						{
							case NameIdPostscriptName:
								if (LanguageId != LanguageMsEnglishUS) break;
								KeyServiceName = CommonMethods(Desc + StringOffset + NameOff, NameLength);
								HasUniFontName = true;
								break;
							
							// Family names in every language go into Names, but only the English
							// US one becomes Member.
							case NameIdFamily:
								string Nam = CommonMethods(Desc + StringOffset + NameOff, NameLength);
								if (!Names.Contains(Nam))
									Names.Add(Nam);
								if (LanguageId != LanguageMsEnglishUS)break;
								Member = Nam;
								HasMacFontName = true;
								break;

							case NameIdSubFamily:
								if (LanguageId != LanguageMsEnglishUS) break;
								Consumers = CommonMethods(Desc + StringOffset + NameOff, NameLength);
								HasPSName = true;
								break;

							case NameIdUniqueId:
								if (LanguageId != LanguageMsEnglishUS) break;
								CurrentToken = CommonMethods(Desc + StringOffset + NameOff, NameLength);
								HasMacFontName = true;
								break;

							case NameIdCopyright:
								if (LanguageId != LanguageMsEnglishUS) break;
								SafeArray = CommonMethods(Desc + StringOffset + NameOff, NameLength);
								break;

							case NameIdManufacturer:
								if (LanguageId != LanguageMsEnglishUS) break;
								FrozenBit = CommonMethods(Desc + StringOffset + NameOff, NameLength);
								break;

							case NameIdLicense:
								if (LanguageId != LanguageMsEnglishUS) break;
								Output = CommonMethods(Desc + StringOffset + NameOff, NameLength);
								break;
						}
					}
					if (PlatformId == PlatformMacintosh && EspecificId == EncodingMacRoman) //Works in Mac
					{
						if (LanguageId == LanguageMacEnglish && !HasUniFontName && NameId == NameIdPostscriptName)
						{
							KeyServiceName = Important(Desc + StringOffset + NameOff, NameLength);
						}
						else if (!HasMacFontName && NameId == NameIdFamily)
						{
							// A Mac family name in any language is collected unless a platform 3
							// family or unique id record came before it.
							string Nam = Important(Desc + StringOffset + NameOff, NameLength);
							if (!Names.Contains(Nam))
								Names.Add(Nam);
							if (LanguageId == LanguageMacEnglish)
								Member = Nam;
						}
						if (LanguageId == LanguageMacEnglish && !HasPSName && NameId == NameIdSubFamily)
						{
							Consumers = Important(Desc + StringOffset + NameOff, NameLength);
						}
						else if (LanguageId == LanguageMacEnglish && !HasPSName && NameId == NameIdUniqueId)
						{
							CurrentToken = Important(Desc + StringOffset + NameOff, NameLength);
						}
						if (NameId == NameIdCopyright && String.IsNullOrEmpty(GeneratedCss))
						{
							SafeArray = Important(Desc + StringOffset + NameOff, NameLength);
						}
						if (NameId == NameIdManufacturer && String.IsNullOrEmpty(LocalSettings))
						{
							FrozenBit = Important(Desc + StringOffset + NameOff, NameLength);
						}
						if (NameId == NameIdLicense && String.IsNullOrEmpty(HasError))
						{
							Output = Important(Desc + StringOffset + NameOff, NameLength);
						}
					}
				}
				Dbuf += 12;
			}
			// Exposed to callers through MongoIdentity and matched against by RegisterEffect.
			FailureMode = Names.ToArray();
		}

		/// <summary>
		/// head: offsets 36 to 42 hold the bounding box (xMin, yMin, xMax, yMax) and 44 holds
		/// macStyle.
		/// </summary>
		private void PublishByType()
		{
			long Head = ModeKindImpl["head"].IgnoredType;

			#region Read Values
			Units = AsString(Head + 18); //unitsPerEm.
			OwinVersion.Exists = UpdateAnchors(Head + 36);
			OwinVersion.TabSize = UpdateAnchors(Head + 38);
			OwinVersion.CheckRed = UpdateAnchors(Head + 40);
			OwinVersion.HttpErrorMask = UpdateAnchors(Head + 42);

			int MacStyle = AsString(Head + 44);

			// macStyle bit 0 maps to FlagForceBold and bit 1 to FlagItalic, so macStyle 3 sets
			// both.
			if ((MacStyle & 0x01) != 0) RemainingSeats |= FlagForceBold;
			if ((MacStyle & 0x02) != 0) RemainingSeats |= FlagItalic;

			MeasureTime = AsString(Head + 50);//indexToLocFormat
			#endregion
		}

		/// <summary>
		/// hhea: ascender at +4, descender at +6 and line gap at +8, all signed, and
		/// numberOfHMetrics at +34.
		/// </summary>
		private void FindOneAs()
		{
			long Hhea = ModeKindImpl["hhea"].IgnoredType;
			CurrentModule = AsString(Hhea + 34); //numberOfHMetrics

			ConfigsCmd = UpdateAnchors(Hhea + 4);
			TooBig = UpdateAnchors(Hhea + 6);
			WorkerBuses = UpdateAnchors(Hhea + 8);
		}

		private void DeleteFold2()
		{
			//http://www.microsoft.com/typography/OTSPEC/cmap.htm
			long BaseRect = ModeKindImpl["cmap"].IgnoredType;

			int Count = AsString(BaseRect + 2); //Number of encoding records.

			long FormatUnicode = -1;
			long FormatUnicode3 = -1;
			long FormatMac = -1;
			long Format30 = -1;
			long Format31 = -1;
			
			// Encoding records are 8 bytes: platformID, encodingID and a 32-bit subtable offset
			// from the cmap start. When a kind appears twice, the later record wins.
			long Dbuf = BaseRect + 4;

			for (int i = 0; i < Count; i++)
			{
				int PlatformId = AsString(Dbuf + 0);
				int EspecificId = AsString(Dbuf + 2);
				if (PlatformId == PlatformMicrosoft && EspecificId == EncodingMsUnicodeBmp)
				{
					FormatUnicode3 = PrintBlankLine(Dbuf + 4);
				}
				if (PlatformId == PlatformMicrosoft && EspecificId == EncodingMsSymbol)
				{
					Format31 = PrintBlankLine(Dbuf + 4);
				}
				if (PlatformId == PlatformMicrosoft && EspecificId == EncodingMsUcs4)
				{
					Format30 = PrintBlankLine(Dbuf + 4);
				}
				if (PlatformId == PlatformUnicode)
				{
					FormatUnicode = PrintBlankLine(Dbuf + 4);
				}
				if (PlatformId == PlatformMacintosh && EspecificId == EncodingMacRoman)
				{
					FormatMac = PrintBlankLine(Dbuf + 4);
				}

				Dbuf += 8;
			}

			// Both 0 and the initial -1 are skipped. The (3,0) table is masked to 0xFF, so symbol
			// code 0xF041 is stored under 0x41.
			if (FormatUnicode3 > 0)
			{
				GetUnvisited(ref SignOutCalled, BaseRect + FormatUnicode3, 65535);
			} 
			if (Format30 > 0)
			{
				GetUnvisited(ref AllowMutiple, BaseRect + Format30, 65535);
			} 
			if (Format31 > 0)
			{
				GetUnvisited(ref ZeroTag, BaseRect + Format31, 0xFF);
			}


			// The null tests keep a table already loaded in this instance from being replaced.
			if (WTimeout == null && FormatUnicode > 0)
			{
				GetUnvisited(ref WTimeout, BaseRect + FormatUnicode, 65535);
			}

			if (Functions == null && FormatMac > 0)
			{
				GetUnvisited(ref Functions, BaseRect + FormatMac, 65535);
			}
			
			// Marked symbolic exactly when a (3,0) subtable exists; OS/2 may still add the
			// symbolic flag later.
			if (Format31 > 0)
			{
				RemainingSeats |= FlagSymbolic;
			}
			else
			{
				RemainingSeats |= FlagNonSymbolic;
			}
		}

		/// <summary>
		/// The format is the first 16 bits; formats other than 0, 4, 6 and 12 leave the target
		/// unchanged. Deletions is the mask applied to codes, used only by format 4.
		/// </summary>
		private void GetUnvisited(ref PhoneNumber Gender, long CorEval2, int Deletions)
		{
			int Format = UpdateAnchors(CorEval2);

			switch (Format)
			{
				case 0: //Byte encoding table.
					Gender = new PhoneNumber();
					GetColumnsTest(Gender, CorEval2);
					break;

				case 4: //Segment mapping to delta values.
					Gender = new PhoneNumber();
					ApplyRules(Gender, CorEval2, Deletions);
					break;

				case 6: //Trimmed table mapping.
					Gender = new PhoneNumber();
					GetVisible(Gender, CorEval2);
					break;

				case 12: //Segmented coverage.
					Gender = new PhoneNumber();
					DoSend(Gender, CorEval2);
					break;
			}
		}

		/// <summary>
		/// Format 0: a 6-byte header, then 256 bytes where byte i is the glyph of code i.
		/// </summary>
		private void GetColumnsTest(PhoneNumber TokenIssuer, long IsInProgress)
		{
			for (int i = 0; i < 256; i++)
			{
				TokenIssuer[i] = OneByteOpCode[IsInProgress + 6 + i];
			}
		}

		/// <summary>
		/// Format 4 stores parallel arrays of segCountX2 (Len) bytes: endCode at +14, a 2-byte pad,
		/// startCode at +16+Len, idDelta at +16+2Len and idRangeOffset at +16+3Len; j steps through
		/// segments two bytes at a time.
		/// </summary>
		private void ApplyRules(PhoneNumber MaxDocuments, long UseV1MD5, int ThrowError)
		{
			int Len = AsString(UseV1MD5 + 6);
			for (int j = 0; j < Len; j += 2)
			{
				int EndCode = AsString(UseV1MD5 + 14 + j);
				int StartCode = AsString(UseV1MD5 + Len + 16 + j);
				// Delta is the position of this segment's idRangeOffset entry, the base from which
				// the glyph array offset is measured.
				int Delta = (int)UseV1MD5 + Len + Len + Len + 16 + j;
				int IdRangePos = AsString(Delta);
				int idDelta = UpdateAnchors(UseV1MD5 + Len + Len + 16 + j);
				// Non-zero idRangeOffset: the glyph is read at entry position + idRangeOffset +
				// 2*(code - start), and idDelta is added unless that value is 0. Positions beyond
				// the data give 0 and are skipped.
				if (IdRangePos != 0)
				{
					for (int i = StartCode; i <= EndCode; i++)
					{
						int posElement = IdRangePos + ((i - StartCode) * 2) + Delta;
						int GlyphId;
						if (posElement < OneByteOpCode.Length) GlyphId = AsString(posElement);
						else GlyphId = 0;
						if (GlyphId > 0)
						{
							int AdjThisGlyph = (GlyphId + idDelta) & 0xffff;
							if (AdjThisGlyph > 0)
							{
								// Codes are masked before storing, so with mask 0xFF code 0xF041
								// is stored as 0x41.
								MaxDocuments[i & ThrowError] = AdjThisGlyph;
							}
						}
					}

				}
				else
				{
					// Zero idRangeOffset: glyph = (code + idDelta) mod 65536, so segment
					// 0x41..0x43 with idDelta -29 maps 0x41 to 36. A result of 0 is not stored.
					for (int i = StartCode; i <= EndCode; i++)
					{
						int AdjThisGlyph = (i + idDelta) & 0xffff;
						if (AdjThisGlyph > 0)
						{
							MaxDocuments[i & ThrowError] = AdjThisGlyph;
						}
					}
				}
			}
		}

		/// <summary>
		/// Format 6: firstCode at +6, entryCount at +8 and 16-bit glyphs from +10; firstCode 32
		/// with 3 entries fills codes 32 to 34.
		/// </summary>
		private void GetVisible(PhoneNumber OnExpression, long WhenEmpty)
		{
			int Start = AsString(WhenEmpty + 6);
			int End = Start + AsString(WhenEmpty + 8);

			for (int i = Start; i < End; i++)
			{
				OnExpression[i] = AsString(WhenEmpty + 10 + (i - Start) * 2);
			}
		}

		/// <summary>
		/// Format 12: numGroups at +12, then 12-byte groups from +16 (start code, end code, start
		/// glyph); a group 0x10000..0x10002 starting at glyph 50 maps 0x10001 to 51.
		/// </summary>
		private void DoSend(PhoneNumber EndCharacters, long Studio)
		{
			uint NumGroups = PrintBlankLine(Studio + 12);

			if (NumGroups == 0) return;
			// Checks that all groups fit before any is read.
			if (Studio + 16 + 12L * NumGroups > OneByteOpCode.Length) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Member);

			for (uint i = 0; i < NumGroups;i++)
			{
				int StartCode = ParseLineRange(Studio + 16 + 12 * i);
				int EndCode = ParseLineRange(Studio + 16 + 4 + 12 * i);
				int StartGlyphId = ParseLineRange(Studio + 16 + 8 + 12 * i);
				if (StartCode < 0 || EndCode > 0x10FFFF) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Member); //Beyond the Unicode range.

				for (int j = StartCode; j <= EndCode; j++)
				{
					EndCharacters[j] = StartGlyphId + j - StartCode;
				}
			}
		}

		/// <summary>
		/// post: italic angle as Fixed at +4, underline position at +8 and isFixedPitch at +12,
		/// whose bit 0 becomes flag bit 1.
		/// </summary>
		private void GetFakeUrl()
		{
			long Post = ModeKindImpl["post"].IgnoredType;
			ViewCache = DeleteBlob(Post + 4);
			AddressOfRole = UpdateAnchors(Post + 8);

			uint IsFixedPitch = PrintBlankLine(Post + 12);

			RemainingSeats |= (int)(IsFixedPitch & 1);
		}

		/// <summary>
		/// OS/2 is optional; without it the hhea metrics and cmap flags stand.
		/// </summary>
		private void TestTableSas()
		{
			CV_ptrtype OS2Table;
			if (!ModeKindImpl.TryGetValue("OS/2", out OS2Table)) return;

			long OS2 = OS2Table.IgnoredType;
			int Version = AsString(OS2 + 0);
			int FsType = AsString(OS2 + 8);
			// fsType is only compared for equality with 2; other bits are not examined.
			ActionIds = FsType == 2;

			// The high byte of sFamilyClass is the class: 1 to 7 set FlagSerif, 10 sets FlagScript
			// and 12 FlagSymbolic, so 0x0105 gives class 1 and serif.
			int b30 = UpdateAnchors(OS2 + 30);
			byte MarkOffset = (byte)(b30 >> 8);
			if (MarkOffset < 8 && MarkOffset > 0)
			{
				RemainingSeats |= FlagSerif;
			}
			if (MarkOffset == 12)
			{
				RemainingSeats |= FlagSymbolic;
			}
			if (MarkOffset == 10)
			{
				RemainingSeats |= FlagScript;
			}

			// Typo values replace hhea's only when their sign fits: positive ascender and line
			// gap, negative descender.
			int Ascender = UpdateAnchors(OS2 + 68);
			if (Ascender > 0) ConfigsCmd = Ascender;
			
			int Descender = UpdateAnchors(OS2 + 70);
			if (Descender < 0) TooBig = Descender;

			int LineGap = UpdateAnchors(OS2 + 72);
			if (LineGap > 0) WorkerBuses = LineGap;

			// Cap height exists only from OS/2 version 2 on; otherwise Closed keeps its earlier
			// value.
			if (Version > 1)
			{
				Closed = UpdateAnchors(OS2 + 88);
			}
		}

		/// <summary>
		/// Copies the advance width from each 4-byte hMetric record, skipping the side bearing in
		/// each.
		/// </summary>
		private void GetBoolValue()
		{
			long HMtx = ModeKindImpl["hmtx"].IgnoredType;

			Actual = new int[CurrentModule];

			long Hmtx = HMtx;
			for (int i = 0; i < CurrentModule; i++)
			{
				Actual[i] = UpdateAnchors(Hmtx);
				Hmtx += 4;
			}
		}

		/// <summary>
		/// kern version 0: nTables at +2, then subtables, each starting with version and length,
		/// with format and coverage bytes at +4 and +5.
		/// </summary>
		private void GetBufferSize()
		{
			CV_ptrtype KernTable;
			if (!ModeKindImpl.TryGetValue("kern", out KernTable)) return;

			long Kern = KernTable.IgnoredType;
			int Tables = AsString(Kern + 2);

			long CodeBase = Kern + 4;

			for (int i = 0; i < Tables; i++)
			{
				int Format = OneByteOpCode[CodeBase + 4];
				int Converage = OneByteOpCode[CodeBase + 5];

				// Only format 0 with coverage bit 0 set and bit 1 clear is used; other subtables
				// are skipped by their length, and only the first usable one is read.
				if (Format != 0 || (Converage & 0x3) != 1) //only format 0 and Horizontal are supported.
				{
					int Len = AsString(CodeBase + 2);
					CodeBase += Len;
					continue;
				}

				EndScope(CodeBase + 6);
				return;
			}
		}

		/// <summary>
		/// Format 0 body: nPairs and three search fields, then 6-byte pairs of left glyph, right
		/// glyph and signed value, stored under the key SpecialType.GivenCommands builds from the
		/// two glyphs.
		/// </summary>
		private void EndScope(long NotIncluded)
		{
			int Count = AsString(NotIncluded);
			long CodeBase = NotIncluded + 8;

			for (int i = 0; i < Count; i++)
			{
				Metadata[SpecialType.GivenCommands(AsString(CodeBase), AsString(CodeBase + 2))] = UpdateAnchors(CodeBase + 4);
				CodeBase += 6;
			}
		}

		/// <summary>
		/// Scales the SpecialType.Uninstall result to 1000 units per em; 1024 with unitsPerEm 2048
		/// gives 500.
		/// </summary>
		public double SetTabLabel(int StreamId)
		{
			return SpecialType.Uninstall(StreamId, Actual) * 1000.0 / AutoHideDelay;
		}

		/// <summary>
		/// Only the first non-null map in priority order is checked, so a code absent there returns
		/// false even if a later map has it.
		/// </summary>
		public bool WrapPong(int DefaultTag)
		{
			if (AllowMutiple != null)
			{
				int GlyphId;
				if (!AllowMutiple.TryGetValue(DefaultTag, out GlyphId)) return false;
				return true;
			}
			if (SignOutCalled != null)
			{
				int GlyphId;
				if (!SignOutCalled.TryGetValue(DefaultTag, out GlyphId)) return false;
				return true;
			}
			if (ZeroTag != null)
			{
				int GlyphId;
				if (!ZeroTag.TryGetValue(DefaultTag, out GlyphId)) return false;
				return true;
			}
			if (WTimeout != null)
			{
				int GlyphId;
				if (!WTimeout.TryGetValue(DefaultTag, out GlyphId)) return false;
				return true;
			}
			if (Functions != null)
			{
				int GlyphId;
				if (!Functions.TryGetValue(DefaultTag, out GlyphId)) return false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same lookup as GetFields, with the fallback to '?' or space allowed.
		/// </summary>
		public int SaveNewValue(int IsFailed, bool Foreground)
		{
			return GetFields(IsFailed, Foreground, true);
		}

		/// <summary>
		/// Code 31 is looked up as a space when fallback is allowed, with no missing-glyph report.
		/// A miss goes to GenerateETag, which may still return 0.
		/// </summary>
		public int GetFields(int UseSsl, bool Writable, bool ServiceTypes)
		{
			if (UseSsl == 31)
			{
				if (ServiceTypes)
				{
					return GetFields(32, false, false);
				}
			}

			if (AllowMutiple != null)
			{
				int GlyphId;
				if (!AllowMutiple.TryGetValue(UseSsl, out GlyphId)) return GenerateETag(UseSsl, Writable, ServiceTypes);
				return GlyphId;
			}
			if (SignOutCalled != null)
			{
				int GlyphId;
				if (!SignOutCalled.TryGetValue(UseSsl, out GlyphId)) return GenerateETag(UseSsl, Writable, ServiceTypes);
				return GlyphId;
			}
			if (ZeroTag != null)
			{
				int GlyphId;
				if (!ZeroTag.TryGetValue(UseSsl, out GlyphId)) return GenerateETag(UseSsl, Writable, ServiceTypes);
				return GlyphId;
			}
			if (WTimeout != null)
			{
				int GlyphId;
				if (!WTimeout.TryGetValue(UseSsl, out GlyphId)) return GenerateETag(UseSsl, Writable, ServiceTypes);
				return GlyphId;
			}
			if (Functions != null)
			{
				int GlyphId;
				if (!Functions.TryGetValue(UseSsl, out GlyphId)) return GenerateETag(UseSsl, Writable, ServiceTypes);
				return GlyphId;
			}
			return GenerateETag(UseSsl, Writable, ServiceTypes);
		}

		/// <summary>
		/// With reporting requested and FlexCelTrace.Language set, a code above 31 not yet in
		/// ResultExpr gets one trace entry. If YieldBreak is not default and Company is set, '?'
		/// (not for symbol fonts) and then space are tried. The inner calls pass false for both
		/// flags, so they neither report nor recurse further.
		/// </summary>
		private int GenerateETag(int ParentGroup, bool ListItemValue, bool Company)
		{
			if (ListItemValue && FlexCelTrace.Language && ParentGroup > 31 && !ResultExpr.Contains(ParentGroup))
			{
				ResultExpr.Add(ParentGroup);
				FlexCelTrace.IsRedirectable(new TPdfGlyphNotInFontError(FlxMessages.GetString(FlxErr.ErrGlyphNotFound, MessageLog, 
					ParentGroup, MessagePart.AddArguments(ParentGroup)), MessageLog, ParentGroup));
			}

			if (YieldBreak != default(TPdfType))
			{
				if (Company)
				{
					if (!NotExists())
					{
						int GlyphFromQuestion = GetFields(63, false, false); //'?'
						if (GlyphFromQuestion != 0) return GlyphFromQuestion;
					}

					int GlyphFromSpace = GetFields(32, false, false);
					if (GlyphFromSpace != 0) return GlyphFromSpace;
				}
			}

			return 0;
		}
	

		public double CreateRouteUrl(int[] TenantType, bool[] IsModified)
		{
			return SpecialType.SetAll(TenantType, Actual, Metadata, AutoHideDelay, IsModified);
		}

		public PatternHelper[] ReportErrors(string RootDirectory, int[] DrawChart)
		{
			return SpecialType.CanBind(RootDirectory, DrawChart, Metadata, AutoHideDelay); 
		}

		/// <summary>
		/// A null selection returns the original bytes. Otherwise the components of composite
		/// glyphs are added to the selection first, so BadRequest already includes them.
		/// </summary>
		public byte[] ParseUndefined(EffectsActions GuidNull)
		{
			if (GuidNull == null) return FalseStatement;
			SetFloatMode(GuidNull);

			int[] NeededGlyphs = GuidNull.BadRequest();
			return InitializeNew(NeededGlyphs, GuidNull);
		}

		/// <summary>
		/// True only for OnlySymbolFonts with a font that has a (3,0) cmap subtable.
		/// </summary>
		public bool NoArgMethod(TFontEmbed MethodInfos)
		{
			if (MethodInfos != TFontEmbed.OnlySymbolFonts) return false;
			return NotExists();
		}

		public bool NotExists()
		{
			return ZeroTag != null;
		}

		/// <summary>
		/// Writes each kept table, padded, into MsFont and builds a directory with the scaler type
		/// and tags taken from the original font. It returns the directory followed by the tables,
		/// with checksumAdjustment filled once both are known.
		/// </summary>
		private byte[] InitializeNew(int[] Repository, EffectsActions OtherGuid)
		{
			using (MemoryStream MsFont = new MemoryStream())
			{
				MyColumnMapper TableMap = new MyColumnMapper();
				int TablePosition = -1;
				for (int i = 0; i < Primitive.Length; i++)
				{
					CV_ptrtype Entry;
					if (ModeKindImpl.TryGetValue(Primitive[i], out Entry))
					{
						// head is Primitive[0], and checksumAdjustment sits 8 bytes into it.
						if (i == 0)
						{ //checksumAdjustment inside the head table.
							TablePosition = (int)MsFont.Position + 8;
						}
						Substitute8(Repository, OtherGuid, Primitive[i], Entry.IgnoredType, WriteEndObject(Entry.AliasScope), 
							Entry.AliasScope, MsFont, TableMap);
					}
				}

				// The tag bytes are copied from HandlerType, here the original font, at the
				// position each entry holds.
				using (MemoryStream TableDirectory = VerifyMatchIs(TableMap, FalseStatement, (int)SaveProperty, FalseStatement))
				{
					AsCharacter(TableDirectory, MsFont, TablePosition, Member);

					// Both streams are copied into one array; a short read raises an internal
					// error.
					byte[] Result = new byte[TableDirectory.Length + MsFont.Length];
					TableDirectory.Position = 0;
					if (TableDirectory.Read(Result, 0, (int)TableDirectory.Length) != TableDirectory.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
					MsFont.Position = 0;
					if (MsFont.Read(Result, (int)TableDirectory.Length, (int)MsFont.Length) != MsFont.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);

					return Result;
				}
			}
		}

		/// <summary>
		/// A null result from LastSegment omits that table. Tables are written in ShowSpaces order,
		/// and each entry's tag is kept in TableData at the index stored with it.
		/// </summary>
		public static byte[] TestInsert(Func<uint, byte[]> LastSegment, string DarkColor)
		{
			using (MemoryStream MsFont = new MemoryStream())
			{
				MyColumnMapper TableMap = new MyColumnMapper();
				int TablePosition = -1;
				byte[] TableData = new byte[ShowSpaces.Length * 4];
				uint Count = 0;

				for (int i = 0; i < ShowSpaces.Length; i++)
				{
					byte[] Entry = LastSegment(HintAttribute.SetTextLength(ShowSpaces[i], DarkColor));

					if (Entry != null)
					{
						if (i == 0)
						{ //checksumAdjustment inside the head table.
							// Without a head table TablePosition stays -1, and AsCharacter then
							// raises an invalid-font error.
							TablePosition = (int)MsFont.Position + 8;
						}
						long HttpOnly = MsFont.Position;

						MsFont.Write(Entry, 0, Entry.Length);
						TestOneSecond(TableMap, HttpOnly, Count, HintAttribute.SetTextLength(ShowSpaces[i], DarkColor), MsFont);
						ForwardChar1(ShowSpaces[i], TableData, (int)Count, DarkColor);
						Count += 4;
					}
				}

				using (MemoryStream TableDirectory = VerifyMatchIs(TableMap, AllowPre, 0, TableData))
				{
					AsCharacter(TableDirectory, MsFont, TablePosition, DarkColor);

					byte[] Result = new byte[TableDirectory.Length + MsFont.Length];
					TableDirectory.Position = 0;
					if (TableDirectory.Read(Result, 0, (int)TableDirectory.Length) != TableDirectory.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
					MsFont.Position = 0;
					if (MsFont.Read(Result, (int)TableDirectory.Length, (int)MsFont.Length) != MsFont.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);

					return Result;
				}
			}
		}
	

		/// <summary>
		/// For n tables, searchRange is 16 times the largest power of two not above n,
		/// entrySelector is its log2 and rangeShift is 16n minus searchRange; n = 10 gives 128, 3
		/// and 32.
		/// </summary>
		private static MemoryStream VerifyMatchIs(MyColumnMapper RequestCountry, 
			byte[] RouteIterator, int InSendBytes, byte[] HandlerType)
		{
			MemoryStream TableDirectory = new MemoryStream();
			#region Header
			TableDirectory.Write(RouteIterator, InSendBytes, 4); //Read Scaler from TTF.
			GetActions(TableDirectory, (ushort)RequestCountry.Count);
				
			int CountLog2 = (int)Math.Floor(Math.Log(RequestCountry.Count, 2));
			int Pow = (int)Math.Pow(2, CountLog2);
			int SearchRange = Pow << 4;
			GetActions(TableDirectory, (ushort)SearchRange);
			GetActions(TableDirectory, (ushort)CountLog2);
			GetActions(TableDirectory, (ushort)((RequestCountry.Count << 4)-SearchRange));
			#endregion

			#region Tables
			RequestCountry.Sort();

			// HasRepeat is shifted by the directory size (12 + 16n bytes), since the directory
			// precedes the tables in the output.
			uint Offset = (uint)(12 + RequestCountry.Count * 16);

			for (int i = 0; i < RequestCountry.Count; i++)
			{
				// Tag bytes, then the checksum, offset and length slots of the record.
				TableDirectory.Write(HandlerType, (int)RequestCountry[i].Thickness, 4);
				GetThreeArgs(TableDirectory, RequestCountry[i].ReturnVariable);
				GetThreeArgs(TableDirectory, RequestCountry[i].HasRepeat + Offset);
				GetThreeArgs(TableDirectory, RequestCountry[i].Idxtype);
			}
			return TableDirectory;
			#endregion
		}

		/// <summary>
		/// Sums the directory and table words and subtracts the total from the constant. The result
		/// goes to the head's checksumAdjustment position, which Colorize left as zero while
		/// summing.
		/// </summary>
		private static void AsCharacter(MemoryStream AllTypes, MemoryStream Mapped, int NewImageHeight, string Ethnicity)
		{
			if (NewImageHeight < 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Ethnicity);
			uint Checksum = RunTestIn(AllTypes, 0, 0);
			Checksum = 0xB1B0AFBA - RunTestIn(Mapped, Checksum, 0);

			Mapped.Position = (int)NewImageHeight;
			GetThreeArgs(Mapped, Checksum);
		}

		/// <summary>
		/// Records the start and writes the rewritten table; a directory entry is added only if
		/// VerifyAccess wrote it.
		/// </summary>
		private void Substitute8(int[] TargetFolder, EffectsActions WindowTitle, string CaretOffset, long CanWrite, long HttpOnly, uint FaultedReason, 
			MemoryStream IsPublished, MyColumnMapper Accuracy)
		{
			long IndexToLocStart = IsPublished.Position;
			if (!VerifyAccess(TargetFolder, WindowTitle, CaretOffset, CanWrite, HttpOnly, IsPublished)) return;
			TestOneSecond(Accuracy, IndexToLocStart, FaultedReason, FaultedReason, IsPublished);
		}

		/// <summary>
		/// Pads with zero bytes so the next table starts on a four-byte boundary; a 10-byte table
		/// gets 2. The checksum covers the padding, but the recorded length is the unpadded one.
		/// </summary>
		private static void TestOneSecond(MyColumnMapper FunctionToken, long ExpirationTime, uint WasSuccessful, uint Referer, MemoryStream PreferTable)
		{
			int TableLen = (int)(PreferTable.Position - ExpirationTime);
			for (int k = 0; k < 4 - (TableLen % 4); k++)
			{
				PreferTable.WriteByte(0);
			}
			FunctionToken.Add(new ConfigB(WasSuccessful, Referer, RunTestIn(PreferTable, 0, ExpirationTime), (uint)ExpirationTime, 
				(uint)TableLen));
		}

		/// <summary>
		/// Adds every complete word from NodeType to the end onto CastType, wrapping at 32 bits; a
		/// final partial word is not counted, and the stream is left at its end.
		/// </summary>
		private static uint RunTestIn(MemoryStream IsSuccess, uint CastType, long NodeType)
		{
			byte[] ulint = new byte[4];

			IsSuccess.Position = NodeType;
			while (IsSuccess.Read(ulint, 0, ulint.Length) == ulint.Length)
			{
				CastType += IsCorEval(ulint, 0);
			}
			return CastType;
		}

		/// <summary>
		/// The tags listed here are rebuilt for the subset, and any other kept table is copied
		/// verbatim; returning false drops the table.
		/// </summary>
		private bool VerifyAccess(int[] SpecialVersion, EffectsActions MaximumItems, string InnerRule, long QueueId, long Renderers, MemoryStream ConceptId)
		{
			switch (InnerRule)
			{
				case "cmap":
					if (ZeroTag == null && SignOutCalled == null && Functions == null && WTimeout == null && AllowMutiple == null) return false;
					PrintDecimal(SpecialVersion, MaximumItems, QueueId, Renderers, ConceptId); return true; 
				case "head": Colorize(SpecialVersion, QueueId, Renderers, ConceptId); return true; //Modify checksumAdjustment
				case "hhea": TestMin(SpecialVersion, QueueId, Renderers, ConceptId); return true;
				case "hmtx": NotifyClosed(SpecialVersion, QueueId, Renderers, ConceptId); return true;
				case "loca": TryGetResult(SpecialVersion, QueueId, Renderers, ConceptId); return true;
				case "glyf": AddAnnotation(SpecialVersion, MaximumItems, QueueId, Renderers, ConceptId); return true;
				case "maxp": ResolveSetter(SpecialVersion, QueueId, Renderers, ConceptId); return true;
			}

			ConceptId.Write(FalseStatement, (int)QueueId, (int)Renderers);
			return true;
		}

		/// <summary>
		/// Copies head with checksumAdjustment zeroed and indexToLocFormat (the 16-bit value at
		/// byte 50) forced to 1, since TryGetResult always writes 32-bit loca offsets. The table
		/// must be at least 52 bytes.
		/// </summary>
		private void Colorize(int[] CommandMode, long NavPage2, long TagSet, MemoryStream IsNative)
		{
			IsNative.Write(FalseStatement, (int)NavPage2, 8);
			
			IsNative.Write(new byte[4], 0, 4);
			const int OsSpecificSize = 0x26;

			NavPage2 += 4 + 8;

			if (OsSpecificSize + 2 > TagSet - 8 - 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Member); 

			IsNative.Write(FalseStatement, (int)NavPage2, OsSpecificSize);
			NavPage2 += OsSpecificSize + 2;
			
			GetActions(IsNative, 1);
			IsNative.Write(FalseStatement, (int)NavPage2, (int)(TagSet - 4 - 8 - OsSpecificSize - 2));
		}

		/// <summary>
		/// Writes a cmap with one platform 3 subtable (encoding 0 for symbol fonts, 1 otherwise) at
		/// offset 12. It is format 4 with two segments: lowest to highest kept code through a glyph
		/// array, then the closing 0xFFFF segment.
		/// </summary>
		private void PrintDecimal(int[] ForeignKeysSql, EffectsActions CtorInfo, long Browser, long WordNavigator, MemoryStream ImportsClauses)
		{
			GetActions(ImportsClauses, 0); //Version 0.

			const int RoundCord = 1;
			GetActions(ImportsClauses, RoundCord);
			GetActions(ImportsClauses, 3);
			if (ZeroTag != null) //If there is a (3.0) subtable, use it. See http://www.microsoft.com/typography/otspec/cmap.htm
			{
				GetActions(ImportsClauses, 0);
			}
			else
			{
				GetActions(ImportsClauses, 1);
			}

			const int cmapSize = 12;
			GetThreeArgs(ImportsClauses, cmapSize);

			long CommandZone = ImportsClauses.Position;
			GetActions(ImportsClauses, 4); //Format 4.
			long csFormat4DataPos = ImportsClauses.Position;

			GetActions(ImportsClauses, 0); //length, filled at the end.
			GetActions(ImportsClauses, 0); //Language.
			GetActions(ImportsClauses, 4); //segCountX2.
			GetActions(ImportsClauses, 4); //searchRange.
			GetActions(ImportsClauses, 1); //entrySelector.
			GetActions(ImportsClauses, 0); //rangeShift.

			List<QueryBinder> BoardList = new List<QueryBinder>();
			// The source map is picked with ZeroTag ahead of SignOutCalled, an order that differs
			// from GetFields.
			PhoneNumber cmapTable = AllowMutiple;
			if (cmapTable == null) cmapTable = ZeroTag;
			if (cmapTable == null) cmapTable = SignOutCalled;
			if (cmapTable == null) cmapTable = WTimeout;
			if (cmapTable == null) cmapTable = Functions;

			// ZeroTag codes were stored masked to the low byte, so adding 0xF000 turns 0x41 back
			// into 0xF041.
			int CharMask = ZeroTag != null ? 0xf000 : 0;
			foreach (int cmHere in cmapTable.Keys)
			{
				// Codes MessagePart.RegisterMember rejects, and glyphs CreatePing cannot map into
				// the subset, are left out.
				if (!MessagePart.RegisterMember(cmHere)) continue;
				int GlyphId = cmapTable[cmHere];
				int Newpos;
				
				if (!CtorInfo.CreatePing(GlyphId, out Newpos)) continue;
				BoardList.Add(new QueryBinder(cmHere + CharMask, Newpos));
			}
			BoardList.Sort();

			int k, i;
			int first = 0;
			int last = 0;
			if (BoardList.Count > 0)
			{
				first = BoardList[0].NoMatches;
				last = BoardList[BoardList.Count -1].NoMatches;
			}

			GetActions(ImportsClauses, last); //endCode.
			GetActions(ImportsClauses, 0xFFff);

			GetActions(ImportsClauses, 0); //reservedPad.
			GetActions(ImportsClauses, first); //startCode.
			GetActions(ImportsClauses, 0xFFff);

			// idDelta 1 on the 0xFFFF segment wraps 0xFFFF to glyph 0.
			GetActions(ImportsClauses, 0); //idDelta.
			GetActions(ImportsClauses, 1);

			// idRangeOffset 4 points from the first entry past the second one to the glyph array
			// that follows.
			GetActions(ImportsClauses, 4); //idRangeOffset.
			GetActions(ImportsClauses, 0);

			// With no codes, the single segment 0..0 still needs one glyph array entry.
			if (BoardList.Count == 0) GetActions(ImportsClauses, 0);

			// One entry per code from first to last, with gaps filled by glyph 0; codes 65 and 68
			// give entries for 65, 66, 67 and 68.
			for (k = 0; k < BoardList.Count; k++)
			{
				if (k > 0) for (i = BoardList[k-1].NoMatches+1; i < BoardList[k].NoMatches; i++) GetActions(ImportsClauses, 0);
				GetActions(ImportsClauses, BoardList[k].NewSlot);
			}

			// Patches the length, counted from the format field, then returns to the end so later
			// writes append.
			ImportsClauses.Position = csFormat4DataPos;
			GetActions(ImportsClauses, ImportsClauses.Length - CommandZone);
			ImportsClauses.Position = ImportsClauses.Length;
		}

		/// <summary>
		/// Writes a long-format loca: 0, then a running sum of each kept glyph's original length,
		/// giving n+1 offsets for n glyphs. Short-format entries are halved, so entries 10 and 14
		/// give 8 bytes. The sums must match the bytes AddAnnotation writes in the same order.
		/// </summary>
		private void TryGetResult(int[] InterfaceName, long TypeProperty, long TestDatabase, MemoryStream SeatInfo)
		{
			int iLocBytes = MeasureTime == 1 ? 4 : 2;

			uint CurOffset = 0;
			GetThreeArgs(SeatInfo, CurOffset);

			for (int i = 0; i < InterfaceName.Length; i++)
			{
				int RequestNumber = InterfaceName[i];

				long NextEntry = TypeProperty + RequestNumber * iLocBytes;

				uint Length;
				if (MeasureTime == 1)
				{
					Length = PrintBlankLine(NextEntry + iLocBytes) - PrintBlankLine(NextEntry);
				}
				else
				{
					Length = ((uint)AsString(NextEntry + iLocBytes) - (uint)AsString(NextEntry)) * 2;
				}
				CurOffset += Length;
				GetThreeArgs(SeatInfo, CurOffset);
			}
		}

		/// <summary>
		/// Copies each kept glyph's bytes in AmountChanged order; for a composite glyph it then
		/// rewrites the component indices in the copy to their new numbers.
		/// </summary>
		private void AddAnnotation(int[] AmountChanged, EffectsActions HasSymbols, long RChevronToken, long RouteInvoker, MemoryStream NonSerialized)
		{
			CV_ptrtype LocaTable;
			if (!ModeKindImpl.TryGetValue("loca", out LocaTable)) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, Member);

			int iLocBytes = MeasureTime == 1 ? 4 : 2;

			for (int i = 0; i < AmountChanged.Length; i++)
			{
				int RequestNumber = AmountChanged[i];
				long NextEntry = LocaTable.IgnoredType + RequestNumber * iLocBytes;
				int Offset;
				int Length;
                if (MeasureTime == 1)
				{
					Offset = (int)PrintBlankLine(NextEntry);
					Length = (int)PrintBlankLine(NextEntry + iLocBytes) - Offset;
				}
				else
				{
					Offset = AsString(NextEntry) * 2;
					Length = AsString(NextEntry + iLocBytes) * 2 - Offset;
				}

				long Expected = NonSerialized.Position;
				NonSerialized.Write(OneByteOpCode, (int)(RChevronToken + Offset), Length);
				long OriginalPos = NonSerialized.Position;

				if (GetInstruction(RChevronToken + Offset, Length))
				{
					NonSerialized.Position = Expected;
					ClassStart(NonSerialized, HasSymbols);
					NonSerialized.Position = OriginalPos;
				}
			}
		}

		/// <summary>
		/// maxp: keeps the version, sets numGlyphs to the kept count and copies the rest.
		/// </summary>
		private void ResolveSetter(int[] AutoCrop, long PreRequest, long NameStyle, MemoryStream OnOverflow)
		{
			OnOverflow.Write(OneByteOpCode, (int)PreRequest, 4);
			GetActions(OnOverflow, AutoCrop.Length);
			if (NameStyle - 6 > 0)
			{
				OnOverflow.Write(OneByteOpCode, (int)PreRequest + 6, (int)(NameStyle - 6));
			}
		}

		/// <summary>
		/// Gives the new numberOfHMetrics: trailing glyphs that share the last advance need only
		/// side bearings, so advances 500, 600, 600, 600 give 2. Indices past numberOfHMetrics read
		/// the last record, which holds their advance.
		/// </summary>
		private int AliasesAre(int[] IsRootClass)
		{
			if (IsRootClass.Length == 0) return 0;

			long Hmtx = ModeKindImpl["hmtx"].IgnoredType;

			int Prev = -1;
			for (int j = IsRootClass.Length - 1; j >= 0; j--)
			{
				int RequestNumber = IsRootClass[j];
				if (RequestNumber > CurrentModule - 1) RequestNumber = CurrentModule - 1;
				ushort AW = AsString(Hmtx + RequestNumber * 4);
				if (Prev < 0) Prev = AW;
				if (AW != Prev) return j + 2;
			}
			return 1;
		}

		/// <summary>
		/// hhea: copied as is except numberOfHMetrics at +34, which becomes the value AliasesAre
		/// computes.
		/// </summary>
		private void TestMin(int[] CaseLabels, long TabsToSpaces, long Desription, MemoryStream IndentEnumBody)
		{
			IndentEnumBody.Write(OneByteOpCode, (int)TabsToSpaces, 34);
			GetActions(IndentEnumBody, AliasesAre(CaseLabels));
			IndentEnumBody.Write(OneByteOpCode, (int)(TabsToSpaces + 34 + 2), (int)(Desription - 34 - 2));
		}

		/// <summary>
		/// Full 4-byte records for the first Normalized glyphs, only side bearings for the rest. A
		/// glyph past numberOfHMetrics takes its bearing from the array after the records, or 0
		/// when that lies beyond the table length.
		/// </summary>
		private void NotifyClosed(int[] CurrentPC, long IntoVariable, long ValueInt, MemoryStream FullName)
		{
			int Normalized = AliasesAre(CurrentPC);

			for (int j = 0; j < Normalized; j++)
			{
				int RequestNumber = CurrentPC[j];
				if (RequestNumber > CurrentModule - 1) RequestNumber = CurrentModule - 1;
				FullName.Write(OneByteOpCode, (int)(IntoVariable + RequestNumber * 4), 4);
			}
			for (int j = Normalized; j < CurrentPC.Length; j++)
			{
				int RequestNumber = CurrentPC[j];
				short lsb = 0;
				if (RequestNumber < CurrentModule)
				{
					lsb = UpdateAnchors(IntoVariable + RequestNumber * 4 + 2);
				}
				else
				{
					int Offset = CurrentModule * 4 + (RequestNumber - CurrentModule) * 2;
					if (Offset < ValueInt)
					{
						lsb = UpdateAnchors(IntoVariable + Offset);
					}
				}

				GetActions(FullName, (ushort)lsb);
			}
		}

		/// <summary>
		/// CompositeList grows while it is walked, so components of components are visited too;
		/// entries added during the loop stay unsorted.
		/// </summary>
		private void SetFloatMode(EffectsActions ReservationId)
		{
			long Loca = ModeKindImpl["loca"].IgnoredType;
			long Glyf = ModeKindImpl["glyf"].IgnoredType;

			int LocaUnit = MeasureTime == 1 ? 4 : 2;


			// The argument only sizes the list.
			BarCommand CompositeList = new BarCommand(ReservationId.HookFormSubmit + 20);

			ReservationId.OnDismissed(CompositeList);
			CompositeList.Sort();

			for (int i = 0; i < CompositeList.Count; i++)
			{
				long EntryPos = Loca + CompositeList[i] * LocaUnit;
				long EntryLen;

				if (MeasureTime == 1)
				{
					EntryLen = (int)PrintBlankLine(EntryPos);
				}
				else
				{
					EntryLen= AsString(EntryPos) * 2;
				}

				ModifyRoute(Glyf + EntryLen, CompositeList, ReservationId);
			}
		}

		/// <summary>
		/// True only for a non-empty glyph whose numberOfContours is -1, which marks a composite
		/// glyph.
		/// </summary>
		private bool GetInstruction(long SymMethod, int StringProperty)
		{
			//length of 0 is a space, and it won't be displayed.

			//However, we do need to look at numberOfContours.
			if (StringProperty <= 0) return false;
			int ncontours = UpdateAnchors(SymMethod);
			return ncontours == -1;
		}

		/// <summary>
		/// After the 10-byte header, each record holds flags and a glyph index, then 2 or 4 bytes
		/// of arguments and 0, 2, 4 or 8 bytes of transform as the flags say; word arguments with
		/// one scale take 10 bytes. Components not yet selected are registered and appended to
		/// Phones.
		/// </summary>
		private void ModifyRoute(long NaughtyStuff, BarCommand Phones, EffectsActions CancelDelegate)
		{
			int ncontours = UpdateAnchors(NaughtyStuff);

			if (ncontours >= 0)  //we are only checking for compound glyphs, which don't have ncontours >= 0.
			{
				return; 
			}

			long GlyphData = NaughtyStuff + 10;

			ushort Flags = 0;
			do
			{
				Flags = AsString(GlyphData);
				ushort glyphIndex = AsString(GlyphData+2);
				if (!CancelDelegate.TestMovePoint(glyphIndex))
				{
					CancelDelegate.AssertCode(glyphIndex, CancelDelegate.HookFormSubmit);

					Phones.Add(glyphIndex);
				}

				GlyphData += 4;
				if ((Flags & ARG_1_AND_2_ARE_WORDS) != 0)
				{
					GlyphData += 4;
				}
				else
				{
					GlyphData += 2;
				}
				if ((Flags & WE_HAVE_A_SCALE) != 0) //WeHaveAScale
				{
					GlyphData += 2;
				}
				else if ((Flags & WE_HAVE_AN_X_AND_Y_SCALE) != 0) //WeHaveAnXAndYScale
				{
					GlyphData += 4;
				}
				else  if ((Flags & WE_HAVE_A_TWO_BY_TWO) != 0) //WeHaveATwoByTwo
				{
					GlyphData += 8;
				}
			} 
			while ((Flags & MORE_COMPONENTS) != 0);
		}

		/// <summary>
		/// Same walk as ModifyRoute, but over the copied glyph in the output: each component index
		/// is read, the stream steps back 2 bytes and the new index from CreatePing overwrites it.
		/// SetFloatMode added every component, so a failed lookup raises an internal error.
		/// </summary>
		private static void ClassStart(MemoryStream IgnoreFailures, EffectsActions OriginalObject)
		{
			IgnoreFailures.Position += 10;

			ushort Flags = 0;
			do
			{
				Flags = WriteFlags(IgnoreFailures);
				ushort glyphIndex = WriteFlags(IgnoreFailures);
				
				int CompositeMargin;
				if (!OriginalObject.CreatePing(glyphIndex, out CompositeMargin)) FlxMessages.ThrowException(FlxErr.ErrInternal);

				IgnoreFailures.Position -= 2;
				GetActions(IgnoreFailures, CompositeMargin);

				if ((Flags & ARG_1_AND_2_ARE_WORDS) != 0)
				{
					IgnoreFailures.Position += 4;
				}
				else
				{
					IgnoreFailures.Position += 2;
				}
				if ((Flags & WE_HAVE_A_SCALE) != 0) //WeHaveAScale
				{
					IgnoreFailures.Position += 2;
				}
				else if ((Flags & WE_HAVE_AN_X_AND_Y_SCALE) != 0) //WeHaveAnXAndYScale
				{
					IgnoreFailures.Position += 4;
				}
				else  if ((Flags & WE_HAVE_A_TWO_BY_TWO) != 0) //WeHaveATwoByTwo
				{
					IgnoreFailures.Position += 8;
				}
			} 
			while ((Flags & MORE_COMPONENTS) != 0);
		}
	}
}
