/*
 * Reads a TrueType or OpenType font from the byte source in Greater, or one font out of a "ttcf"
 * collection, and exposes its names, metrics, character-to-glyph maps, kerning and GSUB/GPOS/GDEF
 * layout data; it can also write a subset of the font. Construction runs UpdateAll, which reads
 * the table directory, the name and head tables, and then the hhea, cmap, post, OS/2 and hmtx
 * tables in that order. Kerning and the layout tables are parsed later, only when asked for.
 * Subsetting first adds the components of composite glyphs to the glyph set, then rewrites each
 * kept table into one stream while collecting directory entries, and finally builds the offset
 * table and patches the checksum adjustment. Numeric fields are read big-endian through small
 * helpers that take absolute offsets into Greater.
 */
namespace FlexCel.Pdf
{
	#region Using Directives
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Linq;
	using System.IO;

	#endregion

	/// <summary>
	/// Holds the state of one parsed font. Fields filled by the parse steps are read back through
	/// the public properties and by the subsetting code, so the parse order in UpdateAll and
	/// LoadPTables matters.
	/// </summary>
	internal class MediaRange
	{
	    /// <summary>
	    /// Source bytes of the whole file, indexed by absolute offset. In a collection this covers
	    /// every font, not only the selected one.
	    /// </summary>
	    private readonly HttpMangler Greater;
		/// <summary>
		/// Absolute offset of the current font's offset table. It stays 0 for a single font; for a
		/// collection, Disassemble and UpdateAll set it for each font in turn.
		/// </summary>
		private uint DocumentEnd;
		/// <summary>
		/// Table directory of the current font, keyed by four-character tag. ArrayDecimal rebuilds
		/// it; a tag that appears twice keeps the last record.
		/// </summary>
		private OptionOrigin IsReadOnly;

		private string CloudSetup;
		private string PlusRole;
		/// <summary>
		/// Family names gathered by GetHeading from every nameID 1 record it reads, without
		/// duplicates. UpdateAll matches a requested name against this list.
		/// </summary>
		private string[] ExitCode;
		private string TrueBlock;
		private string TheDescription;
		private string UnicodeClass;
		private string FastSerializer;
		private string MemberRole;
		/// <summary>
		/// Receives the four bounding-box values from the head table in FinalizeType.
		/// </summary>
		private CommandBinder Executed;

		/// <summary>
		/// unitsPerEm from the head table, the divisor that FindDraftOrder uses to scale widths to
		/// 1000 units.
		/// </summary>
		private int RpAssociations;

		/// <summary>
		/// indexToLocFormat from head: 1 means loca holds 32-bit offsets, any other value means
		/// 16-bit offsets that are half the real offset.
		/// </summary>
		private int ModuleRef;
		private double DropData;
		private int DoubleOBjNull;
		private int Overwrite;
		private int ConverterList;
		private int Filter4;
		private int ActualSmtpHost;
		private int ByRefSym;
		private int NodeStartIndex;
		private int QuoteChar;
		/// <summary>
		/// Bit flags built up across the parse: ArrayDecimal resets it to 0, then FinalizeType,
		/// GetHexNumber, ShowErrorBox and PseudoClass each OR in their own bits.
		/// </summary>
		private int FalseExpr;
		/// <summary>
		/// numberOfHMetrics from hhea, which is the number of full advance-plus-bearing records at
		/// the start of hmtx.
		/// </summary>
		private int References;


		/// <summary>
		/// Advance width of each of the first References glyphs, read from hmtx by ImageSections.
		/// </summary>
		private int[] SkipCheck;
		/// <summary>
		/// Kerning pairs, created and filled on the first call to DeleteFold1; it stays null until
		/// then.
		/// </summary>
		internal SuperClass Typename;

		/// <summary>
		/// Five candidate character maps, one per cmap subtable kind. SetupPut fills at most one of
		/// them, and every lookup checks them in the order Window, CtorDef, PrettyPrinter,
		/// PixClose, RcMonitor.
		/// </summary>
		private PluginFinder PixClose;
		private PluginFinder RcMonitor;
		private PluginFinder PrettyPrinter;
		private PluginFinder CtorDef;
		private PluginFinder Window;
		public bool TextName;

		/// <summary>
		/// GPOS data, GSUB data and GDEF glyph classes. Each is created lazily by GetDeepAlias, and
		/// each is created even when its table is absent.
		/// </summary>
		private DoubleLiteral InnerBinder;

		private ChunkedCons SomeUtcTime;
		private RecurExpr Base64LineSize;

		/// <summary>
		/// ExceptionGuard and IgnoreResponse subtract the whole-font sum of 32-bit words from this
		/// constant, and AddHint writes the result into the head table's checksum adjustment slot.
		/// </summary>
		private const uint CheckSumAdjustedConst = 0xB1B0AFBA;

		/// <summary>
		/// The four bytes 't','t','c','f'. When Greater.GetActionGroup matches them, the data is
		/// read as a collection of fonts.
		/// </summary>
		private static readonly byte[] BlobNotFound = new byte[] { (byte)'t', (byte)'t', (byte)'c', (byte)'f' };
		/// <summary>
		/// Tables that ExceptionGuard copies or rewrites into a subset, in this order. "head" must
		/// come first so that the checksum slot position is known.
		/// </summary>
		private static readonly string[] OriginName = new string[] { "head", "hhea", "maxp", "hmtx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf" };
		/// <summary>
		/// ConfigB built from these four bytes is the source for the first four header bytes that
		/// IgnoreResponse writes.
		/// </summary>
		private static readonly byte[] Hashcode = new byte[] { 0x00, 0x01, 0x00, 0x00 };
		/// <summary>
		/// Tag order in which IgnoreResponse asks its callback for table data. "head" is first here
		/// too, for the checksum slot.
		/// </summary>
		private static readonly string[] SyncObject = new string[] { "head", "hhea", "maxp", "OS/2", "hmtx", "LTSH", "VDMX", "hdmx", "cmap", "fpgm", "prep", "cvt ", "loca", "glyf", "kern", "name", "post", "gasp", "PCLT", "CFF ", "GDEF", "GSUB", "GPOS" };

		/// <summary>
		/// A null Postcode skips all parsing, which DeleteAll relies on to read only names.
		/// Otherwise UpdateAll selects and loads the font.
		/// </summary>
		public MediaRange(HttpMangler VimHost, string Postcode)
		{
			Greater = VimHost;
			if (Postcode != null)
			{
				UpdateAll(Postcode);
			}
		}

		public CommandBinder ConsumedData
		{
			get { return Executed; }
		}

		public string BindByName
		{
			get { return CloudSetup; }
		}

		public string OAuthTokens
		{
		    get { return PlusRole; }
		}

		public string NestedSource
		{
			get { return TrueBlock; }
		}

		public string IsInitOnly
		{
			get { return TheDescription; }
		}


		public int Relatives
		{
			get { return RpAssociations; }
		}


		/// <summary>
		/// True when the directory has a "CFF " table. SimplifyMacros and Enqueue then take CFF
		/// paths instead of rebuilding glyf-based tables.
		/// </summary>
		public bool DefaultToken
		{
			get { return IsReadOnly.ContainsKey("CFF "); }
		}

		public bool MinifyOutput
		{
			get { return IsReadOnly.ContainsKey("glyf"); }
		}

		public string OptionalInput
		{
			get { return UnicodeClass; }
		}

		public string MovedItems
		{
			get { return FastSerializer; }
		}

		public string NonceContext
		{
			get { return MemberRole; }
		}

		public double AdditionalInfo 
		{
			get { return DropData; }
		}


		public int SqlServer
		{
			get { return DoubleOBjNull; }
		}

		public int TimesTriggered
		{
			get { return Overwrite; }
		}

		public int ShortName
		{
			get { return ConverterList; }
		}

		public int IsAutoLayout
		{
			get { return Filter4; }
		}

		public int TreeNodes
		{
			get { return ByRefSym; }
		}

		public int Recover
		{
			get { return ActualSmtpHost; }
		}

		public int ConfigManager
		{
			get { return NodeStartIndex; }
		}


		public int HttpBadRequest
		{
			get { return QuoteChar; }
		}

		public int Firstname
		{
			get { return FalseExpr; }
		}


		/// <summary>
		/// Reads an unsigned 16-bit big-endian value: bytes 0x01, 0x02 give 258.
		/// </summary>
		private ushort PrintToConsole(long MyCookie) { return (ushort)((Greater[MyCookie] << 8) + Greater[MyCookie + 1]); }

		/// <summary>
		/// Signed 16-bit version: bytes 0xFF, 0xFE give -2 through the unchecked cast.
		/// </summary>
		private short TestSerialize2(long PaddingTop)
		{
			return unchecked((short)((Greater[PaddingTop] << 8) + Greater[PaddingTop + 1]));
		}


		/// <summary>
		/// Reads an unsigned 32-bit big-endian value; each byte is shifted into place and the parts
		/// are summed.
		/// </summary>
		private uint TurnOffLogging(long Duration) { return (uint)(Greater[Duration] << 24) + (uint)(Greater[Duration + 1] << 16) + (uint)(Greater[Duration + 2] << 8) + Greater[Duration + 3]; }

		/// <summary>
		/// Same big-endian 32-bit read as TurnOffLogging, but over a plain byte array, for
		/// IsListType's checksum buffer.
		/// </summary>
		private static uint TestWriteByte(byte[] Identifiers, long CommandTimeout) { return (uint)(Identifiers[CommandTimeout] << 24) + (uint)(Identifiers[CommandTimeout + 1] << 16) + (uint)(Identifiers[CommandTimeout + 2] << 8) + Identifiers[CommandTimeout + 3]; }


		/// <summary>
		/// Signed version
		/// </summary>
		private int AppendTypeName(long EscapedValue) { return (Greater[EscapedValue] << 24) + (Greater[EscapedValue + 1] << 16) + (Greater[EscapedValue + 2] << 8) + Greater[EscapedValue + 3]; }

		/// <summary>
		/// Converts a 16.16 fixed-point value: a raw 0xFFF40000 is -786432 as a signed int, and
		/// dividing by 65536 gives -12.0.
		/// </summary>
		private double StartListener(long PointerRank) { return AppendTypeName(PointerRank) / 65536.0;}

		/// <summary>
		/// Windows-platform name strings go through Greater.ClusterRecover, unlike Macintosh
		/// strings, which UpdateRotation reads.
		/// </summary>
		private string GetEntry(long SourceProjects, int IsAutoClass)
		{
			return Greater.ClusterRecover(SourceProjects, IsAutoClass);
		}

		/// <summary>
		/// Builds a string with one char per source byte, with no code-page conversion. GetHeading
		/// uses it for Macintosh name records.
		/// </summary>
		private string UpdateRotation(long IfMatch, int ImagePath)
		{
			StringBuilder ProjectDependencies = new StringBuilder(ImagePath);
			for (int i = (int)IfMatch; i < IfMatch + ImagePath; i++)
			{
				ProjectDependencies.Append((char)Greater[i]);
			}
			return ProjectDependencies.ToString();
		}


		/// <summary>
		/// Writes the low 32 bits of MoreData big-endian at the stream's current position.
		/// </summary>
		private static void Inherits(MemoryStream SendFailureIn, long MoreData)
		{
			SendFailureIn.WriteByte((byte)(MoreData >> 24));
			SendFailureIn.WriteByte((byte)(MoreData >> 16));
			SendFailureIn.WriteByte((byte)(MoreData >> 8));
			SendFailureIn.WriteByte((byte)MoreData);
		}

		/// <summary>
		/// Adds ScheduledItems in place to the 32-bit value at the current position. It reads four
		/// bytes, steps back four and rewrites the sum, so the position ends just past the value.
		/// </summary>
		private static void GetHRESULT(MemoryStream MainQueue, uint ScheduledItems)
		{
			uint Displacement = (uint)(MainQueue.ReadByte() << 24);
			Displacement += (uint)(MainQueue.ReadByte() << 16);
			Displacement += (uint)(MainQueue.ReadByte() << 8);
			Displacement += (uint)MainQueue.ReadByte();

			MainQueue.Position -= 4;
			Inherits(MainQueue, Displacement + ScheduledItems);
		}

		/// <summary>
		/// Writes the low 16 bits big-endian: 0x12345 is written as 0x23, 0x45.
		/// </summary>
		private static void TransformNode(MemoryStream RevertToSelf, long LoggedInUser)
		{
			RevertToSelf.WriteByte((byte)(LoggedInUser >> 8));
			RevertToSelf.WriteByte((byte)LoggedInUser);
		}

		/// <summary>
		/// Reads a big-endian 16-bit value from the stream and advances its position by two.
		/// </summary>
		private static ushort WordBoundary5(MemoryStream IsDeferred)
		{
			int high = IsDeferred.ReadByte();
			int low = IsDeferred.ReadByte();

			return (ushort)((high << 8) + low);
		}

		/// <summary>
		/// Returns the names of every font in the data without loading metrics. The instance is
		/// built with a null name so that UpdateAll does not run.
		/// </summary>
		public static FakeProcessor[] DeleteAll(HttpMangler LayoutName)
		{
			MediaRange RichText = new MediaRange(LayoutName, null);
			return RichText.Disassemble();
		}

		/// <summary>
		/// For a single font, returns one FakeProcessor. For a collection, reads each font's
		/// directory and names in turn and returns them in collection order.
		/// </summary>
		private FakeProcessor[] Disassemble()
		{
			if (!Greater.GetActionGroup(BlobNotFound))
			{
				HasDefinedType();
				return new[] { new FakeProcessor(ExitCode, Firstname) };
			}
			else
			{
				// In a collection, the font count is at offset 8 and the 32-bit offsets of each
				// font's offset table start at offset 12, four bytes apart.
				uint ttcCount = CollectionCount();
				int offsetTable = 12;
				FakeProcessor[] Result = new FakeProcessor[ttcCount];
				for (uint i = 0; i < ttcCount; i++)
				{
					DocumentEnd = TurnOffLogging(offsetTable);

					HasDefinedType();

					Result[i] = new FakeProcessor(ExitCode, Firstname);
					offsetTable += 4;
				}
				return Result;
			}
		}

		/// <summary>
		/// Loads the font that will be used. For a collection it stops at the first font whose
		/// family name list contains AppDomainID, compared case-insensitively; if none matches,
		/// only directory, names and head of the last font are read, and the metric fields stay at
		/// their defaults.
		/// </summary>
		private void UpdateAll(string AppDomainID)
		{
			if (!Greater.GetActionGroup(BlobNotFound))
			{
				HasDefinedType();
				LoadPTables();
				return;
			}

			uint ttcCount = CollectionCount();
			int offsetTable = 12;
			for (uint i = 0; i < ttcCount; i++)
			{
				DocumentEnd = TurnOffLogging(offsetTable);
				HasDefinedType();
				foreach(string s in ExitCode)
				{
					if (string.Equals(s, AppDomainID, StringComparison.OrdinalIgnoreCase))
					{
						LoadPTables();
						return;
					}
				}
				offsetTable += 4;
			}
			return;
		}


		/// <summary>
		/// Checks that the count at offset 8 fits in the data: with NestingLevel 20, (20 - 12) / 4
		/// = 2 is the largest count accepted. It also throws when the data is shorter than 12
		/// bytes.
		/// </summary>
		private uint CollectionCount()
		{
			uint ttcCount = TurnOffLogging(8);
			if (Greater.NestingLevel < 12 || ttcCount > (Greater.NestingLevel - 12) / 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, PlusRole);
			return ttcCount;
		}

		/// <summary>
		/// Rebuilds the table directory for the font at DocumentEnd and clears FalseExpr, so every
		/// flag comes from the font now being read.
		/// </summary>
		private void ArrayDecimal()
		{
			FalseExpr = 0;
			IsReadOnly = new OptionOrigin();
			// Directory records start 12 bytes into the offset table, each 16 bytes long: tag,
			// checksum, offset, length. Each entry stores the record position and the table
			// offset.
			uint offsetTable = DocumentEnd + 12;
			for (int i = 0; i < IsValidType(DocumentEnd); i++)
			{
				IsReadOnly[BindModel(offsetTable)] = new MvxVerbs(offsetTable, ResolveMeta(offsetTable));
				offsetTable += 16;
			}
		}

		/// <summary>
		/// Order matters here: WithInterval sets References, which ImageSections needs to size
		/// SkipCheck, and it sets the hhea vertical metrics, which PseudoClass may override with
		/// OS/2 values.
		/// </summary>
		private void LoadPTables()
		{
			WithInterval();
			GetHexNumber();
			ShowErrorBox();
			PseudoClass();
			ImageSections();
		}

		/// <summary>
		/// Reads what both Disassemble and UpdateAll need: the directory, names and head data.
		/// GetHeading and FinalizeType depend on the directory built by ArrayDecimal.
		/// </summary>
		private void HasDefinedType()
		{
			ArrayDecimal();
			GetHeading();
			FinalizeType();
		}




		/// <summary>
		/// numTables is the 16-bit value 4 bytes into the offset table.
		/// </summary>
		private ushort IsValidType(uint IfNoneMatch)
		{
			return PrintToConsole(IfNoneMatch + 4);
		}



		/// <summary>
		/// These three read the tag (+0), the table offset (+8) and the table length (+12) from a
		/// 16-byte directory record.
		/// </summary>
		private uint EndPeekMessage(uint TablePrefix)
		{
			return TurnOffLogging(TablePrefix);
		}

		private uint ResolveMeta(uint NameTable)
		{
			return TurnOffLogging(NameTable + 8);
		}

		private uint MoveOffsetTo(uint LayoutProperty)
		{
			return TurnOffLogging(LayoutProperty + 12);
		}

		/// <summary>
		/// Turns a 32-bit tag back into its four characters, high byte first; 0x68656164 gives
		/// "head".
		/// </summary>
		private string BindModel(uint IndexFilePath)
		{
			uint TableVersion = EndPeekMessage(IndexFilePath);

			return ((char)((TableVersion >> 24) & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture) +
				((char)((TableVersion >> 16) & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture) +
				((char)((TableVersion >> 8) & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture) +
				((char)(TableVersion & 0xFF)).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Copies a four-character tag into PrepareRecord at ModulePath as raw bytes. A tag of any
		/// other length raises ErrInvalidFont.
		/// </summary>
		private static void ResetsDefaults(string SourceCount, byte[] PrepareRecord, int ModulePath, string FailCounter)
		{
			if (SourceCount.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, FailCounter);

			for (int i = 0; i < 4; i++)
			{
				PrepareRecord[ModulePath + i] = (byte)SourceCount[i];
			}
		}

		/// <summary>
		/// Packs a four-character tag into a big-endian uint: "head" gives 0x68656164. It throws
		/// for a length other than 4.
		/// </summary>
		public static uint OnSending(string RemovedText, string SomeOtherParam)
		{
			if (RemovedText.Length != 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, SomeOtherParam);

			uint Result = 0;
			for (byte i = 0; i < RemovedText.Length; i++)
			{
				Result |= ((uint)(byte)RemovedText[i] << (24 - i * 8));
			}
			return Result;
		}


		/// <summary>
		/// Parses the name table: count at +2, string storage offset at +4, then 12-byte records of
		/// platform, encoding, language, nameID, length and offset.
		/// </summary>
		private void GetHeading()
		{
			long NameOffset = IsReadOnly["name"].ShowVersionEnv;
			int count = PrintToConsole(NameOffset + 2);
			int stringOffset = PrintToConsole(NameOffset + 4);

			// Every name field starts empty, so a font without a matching record reports an empty
			// string rather than a value left over from an earlier font.
			CloudSetup = string.Empty;
			PlusRole = string.Empty;
			TrueBlock = string.Empty;
			TheDescription = string.Empty;
			UnicodeClass = string.Empty;
			FastSerializer = string.Empty;
			MemberRole = string.Empty;

			// These flags let Windows English (0x409) records win over Macintosh records, and they
			// still apply when a Windows record comes after the Macintosh one, which it then
			// overwrites.
			bool milSet = false;
			bool progSet = false;
			bool licSet = false;

			List<string> LangsList = new List<string>();

			long recordOffset = NameOffset + 6;
			for (int i = 0; i < count; i++)
			{
				int nameID = PrintToConsole(recordOffset + 6);
				if (nameID == 6 || nameID == 1 || nameID == 2 || nameID == 3 || nameID == 0 || nameID == 8 || nameID == 13)
				{
					int platformID = PrintToConsole(recordOffset + 0);
					int encodingID = PrintToConsole(recordOffset + 2);
					int langID = PrintToConsole(recordOffset + 4);
					int len = PrintToConsole(recordOffset + 8);
					int off = PrintToConsole(recordOffset + 10);

					// Windows Unicode records: only language 0x409 sets the single-valued fields,
					// but nameID 1 strings from every language are added to LangsList.
					if (platformID == 3 && encodingID == 1)
					{
						switch (nameID)
						{
							case 6:
								{
									if (langID == 0x409)
									{
										CloudSetup = GetEntry(NameOffset + stringOffset + off, len);
										milSet = true;
									}
								}
								break;
							case 1:
								{
									string k = GetEntry(NameOffset + stringOffset + off, len);
									if (!LangsList.Contains(k)) LangsList.Add(k);

									if (langID == 0x409)
									{
										PlusRole = k;
										// nameID 3 also sets progSet, so once it is read, later
										// Macintosh nameID 1 records no longer reach LangsList.
										progSet = true;
									}
								}
								break;

							case 2:
								{
									if (langID == 0x409)
									{
										TrueBlock = GetEntry(NameOffset + stringOffset + off, len);
										licSet = true;
									}
								}
								break;
							case 3:
								{
									if (langID == 0x409)
									{
										TheDescription = GetEntry(NameOffset + stringOffset + off, len);
										progSet = true;
									}
								}
								break;
							case 0:
								{
									if (langID == 0x409)
									{
										UnicodeClass = GetEntry(NameOffset + stringOffset + off, len);
									}
								}
								break;
							case 8:
								{
									if (langID == 0x409)
									{
										FastSerializer = GetEntry(NameOffset + stringOffset + off, len);
									}
								}
								break;
							case 13:
								{
									if (langID == 0x409)
									{
										MemberRole = GetEntry(NameOffset + stringOffset + off, len);
									}
								}
								break;
						}
					}

					// Macintosh Roman records fill a field only when no Windows 0x409 record has
					// set it yet. For nameIDs 0, 8 and 13 the check is whether the field is still
					// empty.
					if (platformID == 1 && encodingID == 0) //MacIntosh
					{
						if (langID == 0 && !milSet && nameID == 6)
						{
							CloudSetup = UpdateRotation(NameOffset + stringOffset + off, len);
						}
						else if (!progSet && nameID == 1)
						{
							string k = UpdateRotation(NameOffset + stringOffset + off, len);
							if (!LangsList.Contains(k)) LangsList.Add(k);
							
							// Any Macintosh nameID 1 string is added to the family list, but only
							// language 0 replaces PlusRole.
							if (langID == 0) PlusRole = k;							
						}

						if (langID == 0 && !licSet && nameID == 2)
						{
							TrueBlock = UpdateRotation(NameOffset + stringOffset + off, len);
						}
						else if (langID == 0 && !licSet && nameID == 3)
						{
							TheDescription = UpdateRotation(NameOffset + stringOffset + off, len);
						}
			
						if (nameID == 0 && string.IsNullOrEmpty(OptionalInput))
						{
							UnicodeClass = UpdateRotation(NameOffset + stringOffset + off, len);
						}
						
						if (nameID == 8 && string.IsNullOrEmpty(MovedItems))
						{
							FastSerializer = UpdateRotation(NameOffset + stringOffset + off, len);
						}

						if (nameID == 13 && string.IsNullOrEmpty(NonceContext))
						{
							MemberRole = UpdateRotation(NameOffset + stringOffset + off, len);
						}

					}
				}
				recordOffset += 12;
			}

			ExitCode = LangsList.ToArray();
		}

		/// <summary>
		/// Reads from head: unitsPerEm at +18, the bounding box at +36 to +42 as signed values, the
		/// style flags at +44 and indexToLocFormat at +50.
		/// </summary>
		private void FinalizeType()
		{
			long HeadOffset = IsReadOnly["head"].ShowVersionEnv;
			RpAssociations = PrintToConsole(HeadOffset + 18);
#pragma warning disable 612,618
			Executed.FnDo15 = TestSerialize2(HeadOffset + 36);
			Executed.Direct = TestSerialize2(HeadOffset + 38);
			Executed.ExpandPos = TestSerialize2(HeadOffset + 40);
			Executed.InnerIndent = TestSerialize2(HeadOffset + 42);
#pragma warning restore 612,618

			ushort flags = PrintToConsole(HeadOffset + 44);
			// Bit 0 of the style flags sets bit 18 of FalseExpr, and bit 1 sets bit 6.
			if ((flags & 1) != 0) FalseExpr |= (1 << 18);
			if ((flags & 2) != 0) FalseExpr |= (1 << 6);

			ModuleRef = PrintToConsole(HeadOffset + 50);
		}
		
		/// <summary>
		/// Reads hhea: numberOfHMetrics at +34, then ascender, descender and line gap as signed
		/// values. PseudoClass may replace the last three.
		/// </summary>
		private void WithInterval()
		{
			long HheaOffset = IsReadOnly["hhea"].ShowVersionEnv;
			References = PrintToConsole(HheaOffset + 34);
			ActualSmtpHost = TestSerialize2(HheaOffset + 4);
			ByRefSym = TestSerialize2(HheaOffset + 6);
			NodeStartIndex = TestSerialize2(HheaOffset + 8);
		}

		private void GetHexNumber()
		{
			#region cmap

			// Scans every cmap encoding record (platform, encoding, 32-bit offset, 8 bytes each).
			// When a kind appears more than once, the last record of that kind wins.
			long CmapOffset = IsReadOnly["cmap"].ShowVersionEnv;
			int subtableCount = PrintToConsole(CmapOffset + 2);
			long MacOffset = -1;
			long MicrosoftOffset = -1;
			long CustomOffset = -1;
			long MicrosoftSymbolOffset = -1;
			long MicrosoftUCS4Offset = -1;

			long recordOffset = CmapOffset + 4;
			for (int i = 0; i < subtableCount; i++)
			{
				ushort platformID = PrintToConsole(recordOffset + 0);
				int encodingID = PrintToConsole(recordOffset + 2);
				long offset = TurnOffLogging(recordOffset + 4);

				if (platformID == 3 && encodingID == 1) MicrosoftOffset = offset;
				if (platformID == 3 && encodingID == 10) MicrosoftUCS4Offset = offset;
				if (platformID == 3 && encodingID == 0) MicrosoftSymbolOffset = offset;

				if (platformID == 0) CustomOffset = offset;

				if (platformID == 1 && encodingID == 0) MacOffset = offset;

				recordOffset += 8;
			}

			// Only one subtable is parsed; SetupPut picks it by priority. An offset of 0 counts as
			// absent, the same as the initial -1.
			SetupPut(CmapOffset, CustomOffset, MicrosoftOffset, MacOffset, MicrosoftSymbolOffset, MicrosoftUCS4Offset);

			// Bit 2 is set when a platform 3, encoding 0 subtable exists, and bit 5 otherwise.
			if (MicrosoftSymbolOffset > 0)
			{
				FalseExpr |= (1 << 2);
			}
			else
			{
				FalseExpr |= (1 << 5);
			}
			#endregion
		}

		/// <summary>
		/// Parses the first available subtable in this order: platform 3 encoding 10, 3/1, 3/0,
		/// platform 0, then 1/0. The 3/0 table masks keys with 0xFF, so code 0xF041 is stored under
		/// 0x41.
		/// </summary>
		private void SetupPut(long RequestToken, long CompiledType, long VisualElement, long ThisParam, long CompletionList, long Params)
		{
			if (Params > 0)
			{
				Substitute3(ref Window, RequestToken + Params, 0xFFFF);
			}
			else if (VisualElement > 0)
			{
				Substitute3(ref CtorDef, RequestToken + VisualElement, 0xFFFF);
			}
			else if (CompletionList > 0)
			{
				Substitute3(ref PrettyPrinter, RequestToken + CompletionList, 0xFF);
			}
			else if (PixClose == null && CompiledType > 0)
			{
				Substitute3(ref PixClose, RequestToken + CompiledType, 0xFFFF);
			}
			else if (RcMonitor == null && ThisParam > 0)
			{
				Substitute3(ref RcMonitor, RequestToken + ThisParam, 0xFFFF);
			}
		}



		/// <summary>
		/// Chooses the parser by the subtable format at offset 0. For formats other than 0, 4, 6
		/// and 12 the target map stays null, so no map is used.
		/// </summary>
		private void Substitute3(ref PluginFinder HasAutoIncPK, long ColorReference, int TotalTime)
		{
			int format = TestSerialize2(ColorReference);

			switch (format)
			{
				case 0:
					{
						GetProcess(ref HasAutoIncPK, ColorReference);
						break;
					}
				case 4:
					{
						GetStartOfRun(ref HasAutoIncPK, ColorReference, TotalTime);
						break;
					}
				case 6:
					{
						Substitute13(ref HasAutoIncPK, ColorReference);
						break;
					}
				case 12:
					{
						VolatileRead(ref HasAutoIncPK, ColorReference);
						break;
					}
			}
		}

		/// <summary>
		/// Format 0 maps byte codes 0 to 255 to the one-byte glyph ids stored from offset 6.
		/// </summary>
		private void GetProcess(ref PluginFinder TryToken, long CreatesType)
		{
			TryToken = new PluginFinder(256);
			for (int i = 0; i < 256; i++)
			{
				TryToken[i] = Greater[CreatesType + 6 + i];
			}
		}

		/// <summary>
		/// Format 4: segCountX2 is at +6, endCode from +14, startCode after a 2-byte pad at
		/// +16+segCountX2, then idDelta and idRangeOffset arrays. The loop steps by 2 bytes through
		/// all four arrays together.
		/// </summary>
		private void GetStartOfRun(ref PluginFinder CommitStampEnd, long ZoomCollection, int PaddingFactor)
		{
			CommitStampEnd = new PluginFinder(0);
			int segCount2 = PrintToConsole(ZoomCollection + 6);
			for (int i = 0; i < segCount2; i += 2)
			{
				int endCount = PrintToConsole(ZoomCollection + 14 + i);
				int startCount = PrintToConsole(ZoomCollection + segCount2 + 16 + i);
				// r is the absolute position of this segment's idRangeOffset entry; when the
				// offset is non-zero, the glyph address is measured from that entry.
				int r = (int)ZoomCollection + segCount2 + segCount2 + segCount2 + 16 + i;
				int rangeOffset = PrintToConsole(r);
				int idDelta = TestSerialize2(ZoomCollection + segCount2 + segCount2 + 16 + i);

				if (rangeOffset != 0)
				{
					for (int ch = startCount; ch <= endCount; ch++)
					{
						int glyphIdOffset = rangeOffset + (ch - startCount) * 2 + r;
						// A glyph address at or beyond NestingLevel reads as 0 and is treated as
						// unmapped rather than read out of range.
						int id = (glyphIdOffset < Greater.NestingLevel) ? PrintToConsole(glyphIdOffset) : 0;
						if (id > 0)
						{
							// Addition binds tighter than &, so this is (id + idDelta) & 0xFFFF:
							// id 5 with delta -3 gives 2, and the mask wraps results modulo 65536.
							// A result of 0 is not stored.
							int val = id + idDelta & 0xFFFF;
							if (val > 0) 
								CommitStampEnd[ch & PaddingFactor] = val;
						}
					}
				}
				else
				{
					for (int ch = startCount; ch <= endCount; ch++)
					{
						// Without a range offset, the glyph is the code plus idDelta modulo 65536:
						// code 0x41 with delta -29 maps to glyph 36.
						int val = ch + idDelta & 0xFFFF;
						if (val > 0)
							CommitStampEnd[ch & PaddingFactor] = val;
					}
				}
			}
		}

		/// <summary>
		/// Format 6 maps entryCount consecutive codes, starting at firstCode, to the 16-bit glyph
		/// ids stored from offset 10.
		/// </summary>
		private void Substitute13(ref PluginFinder OriginalObject, long CollectionType)
		{
			int firstCode = PrintToConsole(CollectionType + 6);
			int entryCount = PrintToConsole(CollectionType + 8);

			OriginalObject = new PluginFinder(entryCount);
			for (int i = 0; i < entryCount; i++)
			{
				OriginalObject[firstCode + i] = PrintToConsole(CollectionType + 10 + i * 2);
			}
		}

		/// <summary>
		/// Format 12 holds nGroups groups of 12 bytes from offset 16: start code, end code and
		/// start glyph. Every code in a group maps to consecutive glyphs.
		/// </summary>
		private void VolatileRead(ref PluginFinder Distinct, long HasBounds)
		{
			Distinct = new PluginFinder(0);
			uint nGroups = TurnOffLogging(HasBounds + 12);

			if (nGroups == 0)
				return;

			// Rejects a group count that cannot fit between the groups' start and the end of the
			// data.
			if (nGroups > (Greater.NestingLevel - HasBounds - 16) / 12) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, PlusRole);

			for (uint k = 0; k < nGroups; k++)
			{
				int startCharCode = AppendTypeName(HasBounds + 16 + 12 * k);
				int endCharCode = AppendTypeName(HasBounds + 16 + 4 + 12 * k);
				int startGlyphID = AppendTypeName(HasBounds + 16 + 8 + 12 * k);

				// Groups with a negative start or with end before start are skipped. An end above
				// 0x10FFFF is clamped, which bounds the inner loop.
				if (startCharCode < 0 || endCharCode < startCharCode) continue;
				if (endCharCode > 0x10FFFF) endCharCode = 0x10FFFF; //Last Unicode code point.

				for (int j = startCharCode; j <= endCharCode; j++)
				{
					// Example: group 0x41 to 0x43 with start glyph 10 maps 0x41 to 10, 0x42 to 11
					// and 0x43 to 12.
					Distinct[j] = startGlyphID + j - startCharCode;
				}
			}
		}

		/// <summary>
		/// Reads post: italic angle as 16.16 fixed at +4, underline position and thickness at +8
		/// and +10, and bit 0 of the 32-bit value at +12 into bit 0 of FalseExpr.
		/// </summary>
		private void ShowErrorBox()
		{
			long PostOffset = IsReadOnly["post"].ShowVersionEnv;
			DropData = StartListener(PostOffset + 4);
			DoubleOBjNull = TestSerialize2(PostOffset + 8);
			Overwrite = TestSerialize2(PostOffset + 10);
			uint flags = TurnOffLogging(PostOffset + 12);
			FalseExpr |= (byte)(flags & 1u);
		}

		/// <summary>
		/// OS/2 is optional; without it, the fields below keep their hhea or default values.
		/// </summary>
		private void PseudoClass()
		{
			MvxVerbs os2Table;

			if (!IsReadOnly.TryGetValue("OS/2", out os2Table))
				return;

			long os2Offset = os2Table.ShowVersionEnv;

			ushort version = PrintToConsole(os2Offset);
			int fsType = PrintToConsole(os2Offset + 8);

			// TextName is true only when fsType at +8 equals exactly 2.
			TextName = (fsType == 2);

			Filter4 = TestSerialize2(os2Offset + 26);
			ConverterList = TestSerialize2(os2Offset + 28);
			// The high byte of the signed value at +30 picks flags: 1 to 7 sets bit 1, 12 sets bit
			// 2 and 10 sets bit 3. Other values set none.
			byte panoseFlags = (byte)(TestSerialize2(os2Offset + 30) >> 8);

			if (panoseFlags < 8 && panoseFlags > 0) //serif or Sans Serif
				FalseExpr |= (1 << 1);

			if (panoseFlags == 12) //Symbolic too.
				FalseExpr |= (1 << 2);

			if (panoseFlags == 10) //Script
				FalseExpr |= (1 << 3); //Assume cursive.


			// The typo metrics replace the hhea values only when they have the expected sign:
			// ascender and line gap above 0, descender below 0.
			int sTypoAscender = TestSerialize2(os2Offset + 68);
			if (sTypoAscender > 0)
				ActualSmtpHost = sTypoAscender;

			int sTypoDescender = TestSerialize2(os2Offset + 70);
			if (sTypoDescender < 0)
				ByRefSym = sTypoDescender;

			int sTypoLineGap = TestSerialize2(os2Offset + 72);
			if (sTypoLineGap > 0)
				NodeStartIndex = sTypoLineGap;

			// The value at +88 is read only when the OS/2 version is above 1, so QuoteChar stays 0
			// for older tables.
			if (version > 1)
				QuoteChar = TestSerialize2(os2Offset + 88); //sxHeight
		}

		/// <summary>
		/// Stores the signed advance from each of the first References four-byte records in hmtx;
		/// the side bearings are not kept here.
		/// </summary>
		private void ImageSections()
		{
			ulong hMetricsOffset = IsReadOnly["hmtx"].ShowVersionEnv;
			SkipCheck = new int[References];

			long UnicodeOffset = (long)hMetricsOffset;
			for (int i = 0; i < References; i++)
			{
				SkipCheck[i] = TestSerialize2(UnicodeOffset);
				UnicodeOffset += 4;
			}
		}

		/// <summary>
		/// Walks the kern subtables, each starting with its length at +2. Only subtables whose byte
		/// at +4 is zero and whose byte at +5 has low two bits equal to 1 are read; the rest are
		/// skipped by their length.
		/// </summary>
		private void UnscaleSize()
		{
			MvxVerbs kernTable;

			if (!IsReadOnly.TryGetValue("kern", out kernTable))
				return;

			long kernOffset = kernTable.ShowVersionEnv;

			int nTables = PrintToConsole(kernOffset + 2);

			long start = kernOffset + 4;
			for (int i = 0; i < nTables; i++)
			{
				ushort version = Greater[start + 4]; //We drop the version.
				int coverage = Greater[start + 5];

				if (version !=0 || (coverage & 3) != 1) //Horizontal kerning
				{
					int len = PrintToConsole(start + 2);
					start += len;
					continue;
				}

				ReadKerning(start + 6); //Format0
				start += PrintToConsole(start + 2);
			}
		}

		/// <summary>
		/// Loads GDEF before GSUB and GPOS, because ReadFixedArg and IncludeTypes hand the GDEF
		/// data to the objects built here.
		/// </summary>
		internal void GetDeepAlias()
		{
			if (Base64LineSize == null) AddDefaultItem();
			if (SomeUtcTime == null) TestProperty();
			if (InnerBinder == null) IsProtocolUrl();
		}

		/// <summary>
		/// Loads kerning at most once. Typename is created even when there is no kern table, so
		/// later calls do not scan again.
		/// </summary>
		internal void DeleteFold1()
		{
			if (Typename == null)
			{
				Typename = new SuperClass();
				UnscaleSize();
			}
		}


		/// <summary>
		/// Format 0 kerning: nPairs at offset 0, then after three more 16-bit fields the 6-byte
		/// pairs of left glyph, right glyph and signed value, stored under FakeActions.BuildArc of
		/// the two glyph ids.
		/// </summary>
		private void ReadKerning(long PropertyB)
		{
			int count = PrintToConsole(PropertyB);
			long recOffset = PropertyB + 8;
			for (int i = 0; i < count; i++)
			{
				Typename[FakeActions.BuildArc(PrintToConsole(recOffset), PrintToConsole(recOffset + 2))] = TestSerialize2(recOffset + 4);
				recOffset += 6;
			}
		}

		/// <summary>
		/// Base64LineSize is always created, but its glyph classes are filled only for GDEF major
		/// version 1, minor 0 to 3, with a non-zero class definition offset at +4.
		/// </summary>
		private void AddDefaultItem()
		{
			Base64LineSize = new RecurExpr();
			MvxVerbs gdefTable;

			if (!IsReadOnly.TryGetValue("GDEF", out gdefTable))
				return;

			long gdefOffset = gdefTable.ShowVersionEnv;

			if (PrintToConsole(gdefOffset) != 1)
				return;

			int version = PrintToConsole(gdefOffset + 2);
			if (version != 0x0000 && version != 0x0001 && version != 0x0002 && version != 0x0003)
				return;

			int glyphClassOffset = PrintToConsole(gdefOffset + 4);
			if (glyphClassOffset > 0)
				Base64LineSize.Reply = ThirdAction(gdefOffset + glyphClassOffset);
		}

		/// <summary>
		/// SomeUtcTime exists after this call even without a GSUB table, so TestSatAndSun then
		/// returns true.
		/// </summary>
		private void TestProperty()
		{
			SomeUtcTime = new ChunkedCons();
			BuildEvent("GSUB", this.NotAsync, SomeUtcTime);
		}

		private void IsProtocolUrl()
		{
			InnerBinder = new DoubleLiteral();
			BuildEvent("GPOS", this.OnTimerTick, InnerBinder);
		}

		/// <summary>
		/// Shared reader for GSUB and GPOS. It accepts major version 1, minor 0 or 1, and takes the
		/// script, feature and lookup list offsets at +4, +6 and +8, each relative to the table
		/// start. SomeProperty parses each lookup subtable for the table being read.
		/// </summary>
		private void BuildEvent(string EndKey, Action<long, int, Language, ushort> SomeProperty, CollectionInfo InternalName)
		{
			MvxVerbs layoutTable;

			if (!IsReadOnly.TryGetValue(EndKey, out layoutTable))
				return;

			long layoutOffset = layoutTable.ShowVersionEnv;

			if (PrintToConsole(layoutOffset) != 1)
				return;

			int version = PrintToConsole(layoutOffset + 2);
			if (version != 0x0000 && version != 0x0001)
				return;

			int scriptListOffset = PrintToConsole(layoutOffset + 4);
			int featureListOffset = PrintToConsole(layoutOffset + 6);
			int lookupListOffset = PrintToConsole(layoutOffset + 8);

			SmartBind(layoutOffset + scriptListOffset, InternalName.BaseTp);
			TestNewSyntax(layoutOffset + featureListOffset, InternalName.CalendarName);
			AddPostRoute(layoutOffset + lookupListOffset, InternalName.Names, SomeProperty);
		}

		/// <summary>
		/// The script list holds a count and then 6-byte records of tag and offset; the collection
		/// is sized before the records are filled.
		/// </summary>
		private void SmartBind(long CacheDiscovery, Utilities MaxDocuments)
		{
			int scriptCount = PrintToConsole(CacheDiscovery);
			MaxDocuments.TestTwoClauses(scriptCount);
			for (int i = 0; i < scriptCount; i++)
			{
				AsDecimal(CacheDiscovery, 2 + i * 6, MaxDocuments[i]);
			}
		}

		/// <summary>
		/// Reads a 4-byte tag and a 2-byte offset from a list record at RequestCountry + NumParams;
		/// the offset is relative to the list start.
		/// </summary>
		private void AsDecimal(long RequestCountry, long NumParams, IconBarMargin MessageVersion)
		{
			MessageVersion.MinPosition = TurnOffLogging(RequestCountry + NumParams);
			ushort offset = PrintToConsole(RequestCountry + NumParams + 4);
			IsSubClass(RequestCountry + offset, MessageVersion);
		}

		/// <summary>
		/// Only the default LangSys of a script is read, found through the offset at the script
		/// table's start. An offset of 0 means none, and the script's fields are left unset.
		/// </summary>
		private void IsSubClass(long LocalInstance, IconBarMargin Claims)
		{
			int LangSysOffset = PrintToConsole(LocalInstance);
			if (LangSysOffset == 0)
				return;

			long pos = LocalInstance + LangSysOffset;
			Claims.HeadRequest = PrintToConsole(pos + 2);
			ushort count = PrintToConsole(pos + 4);
			ushort[] FeatureIndices = new ushort[count];
			for (int i = 0; i < count; i++)
			{
				FeatureIndices[i] = PrintToConsole(pos + 6 + i * 2);
			}
			Claims.ProcessPackage(FeatureIndices);
		}

		internal bool TestSatAndSun()
		{
			return SomeUtcTime != null;
		}

		/// <summary>
		/// The feature list uses the same count-then-6-byte-record layout as the script list.
		/// </summary>
		private void TestNewSyntax(long UnderlyingName, ListReader PairwiseUnique)
		{
			int featureCount = PrintToConsole(UnderlyingName);
			PairwiseUnique.RemoveDocument(featureCount);
			for (int i = 0; i < featureCount; i++)
			{
				OffsetToString(UnderlyingName, 2 + i * 6, PairwiseUnique[i]);
			}
		}

		/// <summary>
		/// The feature table's first field is skipped; the lookup index count is at +2 and the
		/// indices follow at +4, read by EnsureValue.
		/// </summary>
		private void OffsetToString(long Localities, long ByKeyword, CaptureNode Int16Property)
		{
			Int16Property.FakeDnsDefault = TurnOffLogging(Localities + ByKeyword); 
			ushort offset = PrintToConsole(Localities + ByKeyword + 4);
			EnsureValue(Localities + offset, Int16Property);
		}

		/// <summary>
		/// Without GSUB data the request is passed to AddMethods; otherwise substitutions run with
		/// the GDEF glyph classes.
		/// </summary>
		internal void ReadFixedArg(JsonSchemaNode ImportPaths)
		{
			if (SomeUtcTime == null) { ImportPaths.AddMethods(); return; }
			SomeUtcTime.SetLineLength(ImportPaths, Base64LineSize);
		}

		/// <summary>
		/// Same pattern for GPOS, which also gets the advance widths in SkipCheck.
		/// </summary>
		internal void IncludeTypes(JsonSchemaNode WhileToken)
		{
			if (InnerBinder == null) { WhileToken.AddMethods(); return; }
			InnerBinder.AddOverrides(WhileToken, SkipCheck, 0, Base64LineSize);
		}

		private void EnsureValue(long VisualLength, CaptureNode WithHeader)
		{
			ushort lookupCount = PrintToConsole(VisualLength + 2);
			ushort[] lookups = new ushort[lookupCount];
			for (int i = 0; i < lookupCount; i++)
			{
				lookups[i] = PrintToConsole(VisualLength + 4 + i * 2);
			}
			WithHeader.RenderRect(lookups);
		}

		/// <summary>
		/// The lookup list holds a count and then 16-bit offsets to lookup tables, relative to the
		/// list start.
		/// </summary>
		private void AddPostRoute(long OpenConnection, ArrayAccess JobStoreClass, Action<long, int, Language, ushort> ReferenceList)
		{
			int lookupCount = PrintToConsole(OpenConnection);
			JobStoreClass.GetMemberNames(lookupCount);
			for (int i = 0; i < lookupCount; i++)
			{
				int lookupoffset = PrintToConsole(OpenConnection + 2 + i * 2);
				IsRequired(OpenConnection + lookupoffset, JobStoreClass[i],  ReferenceList);
			}
		}

		/// <summary>
		/// Lookup table: type at +0, flag at +2, subtable count at +4, subtable offsets from +6.
		/// Each subtable is handed to the callback with its index and the lookup type.
		/// </summary>
		private void IsRequired(long ResponseType, Language SourceValue, Action<long, int, Language, ushort> SchedName)
		{
			ushort LookupType = PrintToConsole(ResponseType);
			SourceValue.AppendLink = LookupType;
			SourceValue.Unescaped = PrintToConsole(ResponseType + 2);
			int subTableCount = PrintToConsole(ResponseType + 4);
			SourceValue.PrimInterface(subTableCount);
			for (int j = 0; j < subTableCount; j++)
			{
				ushort subtableoffset = PrintToConsole(ResponseType + 6 + j * 2);
				SchedName(ResponseType + subtableoffset, j, SourceValue, LookupType);
			}
		}

        /// <summary>
        /// GSUB subtable dispatch by lookup type. Types not listed, such as 3, add nothing.
        /// </summary>
        private void NotAsync(long KeyVals, int ManagedType, Language XrdElements, ushort BoolProperty)
        {
            ushort format = PrintToConsole(KeyVals);

            switch (BoolProperty)
           {
           	case 1:
           		ParseEmpty(KeyVals, ManagedType, XrdElements, format);
           	    break;
               case 2:
                    TestEditHue2(KeyVals, ManagedType, XrdElements);
                    break;
                case 4:
                    OnNewRequest(KeyVals, ManagedType, XrdElements);
                    break;
                case 5:
                    Substitute7(KeyVals, ManagedType, XrdElements, format);
                    break;
                case 6:
                    StopTimer(KeyVals, ManagedType, XrdElements, format);
                    break;
                case 7:
                    FuncForWrapper(KeyVals, ManagedType, XrdElements);
                    break;
                case 8:
                    TranslateFlag(KeyVals, ManagedType, XrdElements);
                    break;
           }
        }

        /// <summary>
        /// Single substitution: format 1 stores a coverage and one signed delta at +4; format 2
        /// stores a count at +4 and one value per covered glyph from +6.
        /// </summary>
        private void ParseEmpty(long IntValues, int TargetKeyword, Language OtherSub, ushort ShellVersion)
        {
            switch (ShellVersion)
            {
                case 1:
                    XmlAxisType LookupTypeAlternateSubst = new XmlAxisType();
                    OtherSub.MapWithRemap4(TargetKeyword, LookupTypeAlternateSubst);
                    LookupTypeAlternateSubst.ChangedSubject = CastToString(IntValues + PrintToConsole(IntValues + 2));
                    LookupTypeAlternateSubst.HttpOnlyToken = TestSerialize2(IntValues + 4);
                    break;

               case 2:
                    HtmlStylizer LookupTypeLigatureSubst = new HtmlStylizer();
                    OtherSub.MapWithRemap4(TargetKeyword, LookupTypeLigatureSubst);
                    LookupTypeLigatureSubst.ChangedSubject = CastToString(IntValues + PrintToConsole(IntValues + 2));

                    int LigSetCount = PrintToConsole(IntValues + 4);
                    LookupTypeLigatureSubst.IdsAreNamed(LigSetCount);
                    for (int l = 0; l < LigSetCount; l++)
                    {
                        LookupTypeLigatureSubst.GetILLabel(l, TestSerialize2(IntValues + 6 + l * 2));

                    }
                    break;
            }
        }


        /// <summary>
        /// Sequences: each one has a 16-bit glyph count followed by that many replacement glyph
        /// ids, and is addressed relative to the subtable start.
        /// </summary>
        private void TestEditHue2(long Street, int OffsetWidth, Language IncludeNdc)
        {
            CV_pmtype LookupTypeMultipleSubst = new CV_pmtype();
            IncludeNdc.MapWithRemap4(OffsetWidth, LookupTypeMultipleSubst);
            LookupTypeMultipleSubst.ChangedSubject = CastToString(Street + PrintToConsole(Street + 2));

            int sequenceCount = PrintToConsole(Street + 4);
            LookupTypeMultipleSubst.GetFieldProps(sequenceCount);
            for (int i = 0; i < sequenceCount; i++)
            {
                int seqoffset = PrintToConsole(Street + 6 + i * 2);
                int glyphCount = PrintToConsole(Street + seqoffset);
                ushort[] SubstituteGlyphIDs = new ushort[glyphCount];
                for (int j = 0; j < glyphCount; j++)
                {
                    SubstituteGlyphIDs[j] = PrintToConsole(Street + seqoffset + 2 + j * 2);
                }
                LookupTypeMultipleSubst.LoadLibrary(i, SubstituteGlyphIDs);
            }
        }

        /// <summary>
        /// For each set, reads glyphCount entries. Each entry names one glyph id and a component
        /// count n, followed by n - 1 more glyph ids, since the first component comes from the
        /// coverage.
        /// </summary>
        private void OnNewRequest(long Navigate, int TryEnd, Language UselessOption1)
        {
            Model5 LookupTypeAlternateSubst = new Model5();
            UselessOption1.MapWithRemap4(TryEnd, LookupTypeAlternateSubst);
            LookupTypeAlternateSubst.ChangedSubject = CastToString(Navigate + PrintToConsole(Navigate + 2));

            int alternateSetCount = PrintToConsole(Navigate + 4);
            LookupTypeAlternateSubst.MoveViewLeft(alternateSetCount);
            for (int i = 0; i < alternateSetCount; i++)
            {
                int altoffset = PrintToConsole(Navigate + 6 + i * 2);
                int glyphCount = PrintToConsole(Navigate + altoffset);
                LookupTypeAlternateSubst.HandleWHidden(i, glyphCount);
                for (int j = 0; j < glyphCount; j++)
                {
                    int alternateSetOffset = PrintToConsole(Navigate + altoffset + 2 + j * 2) + altoffset;
                    ushort AlternateGlyphID = PrintToConsole(Navigate + alternateSetOffset);
                    int nAltenate = PrintToConsole(Navigate + alternateSetOffset + 2);
                    ushort[] Alternates = new ushort[nAltenate - 1];
                    for (int k = 0; k < nAltenate - 1; k++)
                    {
                        Alternates[k] = PrintToConsole(Navigate + alternateSetOffset + 4 + k * 2);
                    }

                    LookupTypeAlternateSubst.EnsureNoHoles(i, j, Alternates, AlternateGlyphID);
                }

            }
        }

        /// <summary>
        /// Contextual subtables, shared by GSUB type 5 and GPOS type 7: formats 1 and 2 go to
        /// EnsureType, format 3 to EndOpWithCatch.
        /// </summary>
        private void Substitute7(long Install, int RawDocuments, Language InvalidXri, ushort Steppers)
        {
            switch (Steppers)
            {
                case 1:
                    EnsureType(Install, RawDocuments, InvalidXri, false);
                    break;
                case 2:
                    EnsureType(Install, RawDocuments, InvalidXri, true);
                    break;
                case 3:
                    EndOpWithCatch(Install, RawDocuments, InvalidXri);
                    break;
            }
        }

        /// <summary>
        /// Format 2 has a class definition at +4 before the set count, so every later field moves 2
        /// bytes; extra records this shift. A set offset of 0 leaves that set empty.
        /// </summary>
        private void EnsureType(long SlidingTimeout, int KeepDragging, Language NLogDir, bool DateTimeNull)
        {
            int extra = 0;
            RedVal LookupType = new RedVal(DateTimeNull);
            NLogDir.MapWithRemap4(KeepDragging, LookupType);
            LookupType.ChangedSubject = CastToString(SlidingTimeout + PrintToConsole(SlidingTimeout + 2));
            if (DateTimeNull)
            {
                LookupType.ParsePredicate(ThirdAction(SlidingTimeout + PrintToConsole(SlidingTimeout + 4)));
                extra = 2;
            }

            int chainCount = PrintToConsole(SlidingTimeout + extra + 4);
            LookupType.Modify(chainCount);
            for (int i = 0; i < chainCount; i++)
            {
                int ctoffset = PrintToConsole(SlidingTimeout + extra + 6 + i * 2);
                if (ctoffset != 0)
                {
                    int ruleCount = PrintToConsole(SlidingTimeout + ctoffset);
                    LookupType.ValidateXml(i, ruleCount);
                    for (int j = 0; j < ruleCount; j++)
                    {
                        int rooffset = PrintToConsole(SlidingTimeout + ctoffset + 2 + j * 2) + ctoffset;

                        int g = PrintToConsole(SlidingTimeout + rooffset);
                        int substCount = PrintToConsole(SlidingTimeout + rooffset + 2);
                        // A rule stores g input items but only g - 1 follow, because the first is
                        // implied by the set, and then substCount 4-byte records of sequence index
                        // and lookup index.
                        ushort[] BAKglyphs = new ushort[g - 1];
                        for (int k = 0; k < g - 1; k++)
                        {
                            BAKglyphs[k] = PrintToConsole(SlidingTimeout + rooffset + 4 + k * 2);
                        }

                        long substOffset = SlidingTimeout + rooffset + 4 + (g - 1) * 2;
                        BsonTrieNode[] palr = new BsonTrieNode[substCount];
                        for (int k = 0; k < substCount; k++)
                        {
                            palr[k].TopPadding = PrintToConsole(substOffset + k * 4);
                            palr[k].Offset = PrintToConsole(substOffset + k * 4 + 2);
                        }

                        LookupType.LogFormat(i, j, null, BAKglyphs, null, palr);

                    }
                }
            }
        }

        /// <summary>
        /// Format 3: glyph count at +2, record count at +4, one coverage offset per position from
        /// +6, then the 4-byte lookup records right after the offsets.
        /// </summary>
        private void EndOpWithCatch(long AnyChar, int CompensateId, Language TestStream)
        {
            KeyValueId Lookup = new KeyValueId();
            TestStream.MapWithRemap4(CompensateId, Lookup);

            int Covcount = PrintToConsole(AnyChar + 2);
            Lookup.ApplyConneg(Covcount);
            for (int g = 0; g < Covcount; g++)
            {
                long Covoffset = PrintToConsole(AnyChar + 6 + g * 2);
                Lookup.TestAdd(g,  CastToString(AnyChar + Covoffset));
            }

            long rules = AnyChar + 6 + Covcount * 2;
            int RuleCount = PrintToConsole(AnyChar + 4);
            Lookup.AssertCorrect(RuleCount);
            GetSchema(Lookup.TestRawValues, rules, RuleCount);
        }

        /// <summary>
        /// Chained contextual subtables, shared by GSUB type 6 and GPOS type 8.
        /// </summary>
        private void StopTimer(long IsolationLevel, int RouteUrl, Language TextBackground, ushort CreatedOnUtc)
        {
            switch(CreatedOnUtc)
            {
                case 1:
                    NewPartition(IsolationLevel, RouteUrl, TextBackground, false);
                    break;
                case 2:
                    NewPartition(IsolationLevel, RouteUrl, TextBackground, true);
                    break;
                case 3:
                    UpdateContents(IsolationLevel, RouteUrl, TextBackground);
                    break;
            }
        }

        /// <summary>
        /// Format 2 adds three class definitions at +4, +6 and +8, so later fields move 6 bytes.
        /// </summary>
        private void NewPartition(long WordWrap, int Picture, Language Updates, bool BaseStream)
        {
            int extra = 0;
            RedVal LookupType = new RedVal(BaseStream);
            Updates.MapWithRemap4(Picture, LookupType);
            LookupType.ChangedSubject = CastToString(WordWrap + PrintToConsole(WordWrap + 2));
            if (BaseStream)
            {
                LookupType.GetChunkBytes(ThirdAction(WordWrap + PrintToConsole(WordWrap + 4)));
                LookupType.ParsePredicate(ThirdAction(WordWrap + PrintToConsole(WordWrap + 6)));
                LookupType.SetEnv(ThirdAction(WordWrap + PrintToConsole(WordWrap + 8)));
                extra = 6;
            }

            int chainCount = PrintToConsole(WordWrap + extra + 4);
            LookupType.Modify(chainCount);
            for (int i = 0; i < chainCount; i++)
            {
                int ctoffset = PrintToConsole(WordWrap + extra + 6 + i * 2);
                if (ctoffset != 0)
                {
                    int ruleCount = PrintToConsole(WordWrap + ctoffset);
                    LookupType.ValidateXml(i, ruleCount);
                    for (int j = 0; j < ruleCount; j++)
                    {
                        int rooffset = PrintToConsole(WordWrap + ctoffset + 2 + j * 2) + ctoffset;
                        long ofs = WordWrap + rooffset;

                        // Each rule has three glyph arrays in sequence: the first read with its
                        // full count, the second with count - 1 entries, the third with its full
                        // count. Each array's position depends on the one before it, so they must
                        // be read in this order.
                        ushort bCount = PrintToConsole(ofs);
                        ushort[] BAKglyphs = new ushort[bCount];
                        for (int k = 0; k < bCount; k++)
                        {
                            BAKglyphs[k] = PrintToConsole(ofs + 2 + k * 2);
                        }

                        long ofs4 = ofs + 2 + bCount * 2;
                        ushort aheadCount = PrintToConsole(ofs4);
                        ushort[] aheadGlyphs = new ushort[aheadCount - 1];
                        for (int k = 0; k < aheadCount - 1; k++)
                        {
                            aheadGlyphs[k] = PrintToConsole(ofs4 + 2 + k * 2);
                        }

                        long ofs2 = ofs4 + 2 + (aheadCount - 1) * 2;

                        ushort inputCount = PrintToConsole(ofs2);
                        ushort[] INPUTglyphs = new ushort[inputCount];
                        for (int k = 0; k < inputCount; k++)
                        {
                            INPUTglyphs[k] = PrintToConsole(ofs2 + 2 + k * 2);
                        }

                        long ofs3 = ofs2 + 2 + inputCount * 2;
                        ushort lookCount = PrintToConsole(ofs3);
                        BsonTrieNode[] palr = new BsonTrieNode[lookCount];
                        for (int k = 0; k < lookCount; k++)
                        {
                            palr[k].TopPadding = PrintToConsole(ofs3 + 2 + k * 4);
                            palr[k].Offset = PrintToConsole(ofs3 + 2 + k * 4 + 2);
                        }

                        LookupType.LogFormat(i, j, BAKglyphs, aheadGlyphs, INPUTglyphs, palr);
                    }
                }
            }
        }

        /// <summary>
        /// Format 3 holds three coverage lists in a row, each a count followed by offsets relative
        /// to the subtable start, and then the lookup records.
        /// </summary>
        private void UpdateContents(long ModelBinders, int IsBsonNull, Language Rights)
        {
            KeyValueId Lookup = new KeyValueId();
            Rights.MapWithRemap4(IsBsonNull, Lookup);

            int BacktrackCoverageCount = PrintToConsole(ModelBinders + 2);
            Lookup.ReadGuid(BacktrackCoverageCount);
            for (int g = 0; g < BacktrackCoverageCount; g++)
            {
                long Covoffset = PrintToConsole(ModelBinders + 4 + g * 2);
                Lookup.AsQueryable(g, CastToString(ModelBinders + Covoffset));
            }

            long AheadCoverageCount = ModelBinders + 4 + BacktrackCoverageCount * 2;
            int AheadCov = PrintToConsole(AheadCoverageCount);
            Lookup.ApplyConneg(AheadCov);
            for (int g = 0; g < AheadCov; g++)
            {
                long Covoffset = PrintToConsole(AheadCoverageCount + 2 + g * 2);
                Lookup.TestAdd(g, CastToString(ModelBinders + Covoffset));
            }

            long inputCoverage = AheadCoverageCount + 2 + AheadCov * 2;
            int inputCov = PrintToConsole(inputCoverage);
            Lookup.VisitConstant(inputCov);
            for (int g = 0; g < inputCov; g++)
            {
                long Covoffset = PrintToConsole(inputCoverage + 2 + g * 2);
                Lookup.ToNullableType(g, CastToString(ModelBinders + Covoffset));
            }

            long latCount = inputCoverage + 2 + inputCov * 2;
            int lookCount = PrintToConsole(latCount);
            Lookup.AssertCorrect(lookCount);
            GetSchema(Lookup.TestRawValues, latCount + 2, lookCount);
        }

        /// <summary>
        /// Extension subtable: the real lookup type is at +2 and a 32-bit offset at +4. Type 7 is
        /// ignored, which stops NotAsync from dispatching back into this method; any other type is
        /// re-parsed at the target offset.
        /// </summary>
        private void FuncForWrapper(long Partitions, int IsMetaData, Language IsUnique)
        {
            ushort format = PrintToConsole(Partitions + 2);

            if (format == 7)
            {
                return;
            }
            IsUnique.AppendLink = format;

            long offset = TurnOffLogging(Partitions + 4);
            NotAsync(Partitions + offset, IsMetaData, IsUnique, format);
        }

        /// <summary>
        /// Reverse chained substitution: coverage at +2, then two coverage lists, then a count of
        /// substitute glyph ids.
        /// </summary>
        private void TranslateFlag(long Mapped3, int RootNamespaces, Language OptionalList)
        {
            OAuthElement LookupTypeReverseChainSingleSubst = new OAuthElement();
            OptionalList.MapWithRemap4(RootNamespaces, LookupTypeReverseChainSingleSubst);

            LookupTypeReverseChainSingleSubst.ChangedSubject = CastToString(Mapped3 + PrintToConsole(Mapped3 + 2));
            int BacktrackCoverageCount = PrintToConsole(Mapped3 + 4);
            LookupTypeReverseChainSingleSubst.SetupName(BacktrackCoverageCount);
            for (int g = 0; g < BacktrackCoverageCount; g++)
            {
                long Covoffset = PrintToConsole(Mapped3 + 6 + g * 2); 
                LookupTypeReverseChainSingleSubst.GetBundles(g, CastToString(Mapped3 + Covoffset));
            }

            long LookAheadCoverageCount = Mapped3 + 6 + BacktrackCoverageCount * 2;
            int LookAheadCov = PrintToConsole(LookAheadCoverageCount);
            LookupTypeReverseChainSingleSubst.VeryMagic1(LookAheadCov);
            for (int g = 0; g < LookAheadCov; g++)
            {
                long Covoffset = PrintToConsole(LookAheadCoverageCount + 2 + g * 2);
                LookupTypeReverseChainSingleSubst.IsWhiteSpace(g, CastToString(Mapped3 + Covoffset));
            }

            long rooffset = LookAheadCoverageCount + 2 + LookAheadCov * 2;
            int GlyphCount = PrintToConsole(rooffset);
            LookupTypeReverseChainSingleSubst.TrySettingId(GlyphCount);
            for (int g = 0; g < GlyphCount; g++)
            {
                LookupTypeReverseChainSingleSubst.ReadChars(g, PrintToConsole(rooffset + 2 + g * 2));
            }

        }

        /// <summary>
        /// Reads MyLookup records of 4 bytes, each with a sequence index and a lookup index, and
        /// passes each to the callback with its position.
        /// </summary>
        private void GetSchema(Action<int, BsonTrieNode> CorAppDomain2, long BsonType, int MyLookup)
        {
            for (int j = 0; j < MyLookup; j++)
            {
                BsonTrieNode palr = new BsonTrieNode();
                palr.TopPadding = PrintToConsole(BsonType + j * 4);
                palr.Offset = PrintToConsole(BsonType + j * 4 + 2);
                CorAppDomain2(j, palr);
            }
        }

        /// <summary>
        /// GPOS subtable dispatch by lookup type. Types 4 and 6 share CheckSwitch and differ only
        /// in its flag, and types 7 and 8 reuse the GSUB context parsers.
        /// </summary>
        private void OnTimerTick(long IsFooBarred, int Millisecond, Language HasVariables, ushort LanguageVendor)
        {
            ushort format = PrintToConsole(IsFooBarred);

            switch (LanguageVendor)
            {
                case 1:
                    GetSection(IsFooBarred, Millisecond, HasVariables, format);
                    break;
                case 2:
                    PassesSource(IsFooBarred, Millisecond, HasVariables, format);
                    break;
                case 3:
                    AddRouteInput(IsFooBarred, Millisecond, HasVariables);
                    break;
                case 4:
                    CheckSwitch(IsFooBarred, Millisecond, HasVariables, false);
                    break;
                case 5:
                    Create(IsFooBarred, Millisecond, HasVariables);
                    break;
                case 6:
                    CheckSwitch(IsFooBarred, Millisecond, HasVariables, true);
                    break;
                case 7:
                    Substitute7(IsFooBarred, Millisecond, HasVariables, format);
                    break;
                case 8:
                    StopTimer(IsFooBarred, Millisecond, HasVariables, format);
                    break;
                case 9:
                    GetReturnee(IsFooBarred, Millisecond, HasVariables);
                    break;
            }
        }

        /// <summary>
        /// Reads a value format at offset 0 and the value record that follows it.
        /// </summary>
        private ParseContext SaveChanges(long BackgroundFill)
        {
            ParseContext Result = new ParseContext();

            Result.GlobalMarkC = (ColorsFixture)PrintToConsole(BackgroundFill);
            PostXml(BackgroundFill + 2, ref Result);

            return Result;
        }

        /// <summary>
        /// A value record holds only the fields its format selects, packed in this order. Each
        /// field present takes 2 bytes, so with two of these flags set the reads land at +0 and +2.
        /// </summary>
        private void PostXml(long EmptyGuid, ref ParseContext ModulesFolder)
        {
            int Offset = 0;

            if (ModulesFolder.ShouldBeMapped)
            {
                ModulesFolder.LoggedInName = TestSerialize2(EmptyGuid + Offset);
                Offset += 2;
            }

            if (ModulesFolder.Frames)
            {
                ModulesFolder.DayOfMonth = TestSerialize2(EmptyGuid + Offset);
                Offset += 2;
            }

            if (ModulesFolder.ImportAction)
            {
                ModulesFolder.TraceLevel = TestSerialize2(EmptyGuid + Offset);
                Offset += 2;
            }

            if (ModulesFolder.VersionMinor)
            {
                ModulesFolder.JoinInner = TestSerialize2(EmptyGuid + Offset);
                Offset += 2;
            }
        }

        /// <summary>
        /// Anchor offset 0 means no anchor and returns the shared SavedOrigin.PreviousPoint.
        /// Otherwise it reads format, x and y, plus a 16-bit value at +8 when the format is
        /// SpecialMessage.ParentBundle.
        /// </summary>
        private SavedOrigin MozTransform(long IsWindows, ushort ShouldIgnore)
        {
            if (ShouldIgnore == 0)
                return SavedOrigin.PreviousPoint;
			else
			{
			    SavedOrigin AnchorPoint = new SavedOrigin();
			    AnchorPoint.NewBsonInt32 = (SpecialMessage)PrintToConsole(IsWindows + ShouldIgnore);
			    AnchorPoint.LinePosition = TestSerialize2(IsWindows + ShouldIgnore + 2);
			    AnchorPoint.Buckets = TestSerialize2(IsWindows + ShouldIgnore + 4);
			    if (AnchorPoint.NewBsonInt32 == SpecialMessage.ParentBundle)
			    {
			        AnchorPoint.Isunaligned = PrintToConsole(IsWindows + ShouldIgnore + 8);
			    }
			    return AnchorPoint;
			}
        }

        /// <summary>
        /// Mark array: a count, then 4-byte records of mark class and anchor offset. The anchor
        /// offsets are relative to the array's start.
        /// </summary>
        private TypeAndMethods[] AtSecond(long CurrentSize)
        {
            ushort ResultLength = PrintToConsole(CurrentSize);
            long Pos = CurrentSize + 2;
            TypeAndMethods[] Result = new TypeAndMethods[ResultLength];
            for(int i = 0; i < ResultLength; i++)
            {
                Result[i].Acquired = PrintToConsole(Pos);
                Result[i].FlushCount = MozTransform(CurrentSize, PrintToConsole(Pos + 2));
                Pos += 4;
            }
            return Result;


        }

        private void GetSection(long ExplicitHeight, int AllModes, Language OnKeyword, ushort WindowTitle)
        {
            switch(WindowTitle)
            {
                case 1:
                    GenerateKey(ExplicitHeight, AllModes, OnKeyword);
                    break;
                case 2:
                    GetValueAsLong(ExplicitHeight, AllModes, OnKeyword);
                    break;
            }
        }

        private void GenerateKey(long DebuggerCore, int OptionType, Language HistorySize)
        {
            GcStats LookupType = new GcStats();
            HistorySize.MapWithRemap4(OptionType, LookupType);

            LookupType.ChangedSubject = CastToString(DebuggerCore + PrintToConsole(DebuggerCore + 2));
            LookupType.SuccessMode = SaveChanges(DebuggerCore + 4);
        }

        /// <summary>
        /// Format 2: value format at +4, count at +6, and records from +8, each
        /// ParseContext.AddSingle(format) bytes long.
        /// </summary>
        private void GetValueAsLong(long QualifiedName, int WatermarkColor, Language ReaderId)
        {
            WriteOperation LookupType = new WriteOperation();
            ReaderId.MapWithRemap4(WatermarkColor, LookupType);

            LookupType.ChangedSubject = CastToString(QualifiedName + PrintToConsole(QualifiedName + 2));
            ColorsFixture GlobalMarkC = (ColorsFixture)PrintToConsole(QualifiedName + 4);
            int ScbarPluss = ParseContext.AddSingle(GlobalMarkC);

            int PropertyType = PrintToConsole(QualifiedName + 6);
            LookupType.QueryString = new ParseContext[PropertyType];
            long Pos = QualifiedName + 8;
            for (int i = 0; i < PropertyType; i++)
            {
                LookupType.QueryString[i].GlobalMarkC = GlobalMarkC;
                PostXml(Pos, ref LookupType.QueryString[i]);
                Pos += ScbarPluss;
            }
        }

        private void PassesSource(long CounterHelp, int HasLayoutInfo, Language Version1, ushort SubString)
        {
            switch(SubString)
            {
                case 1:
                    EndRenewLease(CounterHelp, HasLayoutInfo, Version1);
                    break;
                case 2:
                    NancyEngine(CounterHelp, HasLayoutInfo, Version1);
                    break;
            }
        }

        /// <summary>
        /// Pair set tables: each has a pair count and then records of a second glyph followed by
        /// two value records. Delta is the record size; with sizes 2 and 0 it is 4.
        /// </summary>
        private void EndRenewLease(long ShouldValidate, int InnerSteps, Language IsByReference)
        {
            DestinationFoo LookupType = new DestinationFoo();
            IsByReference.MapWithRemap4(InnerSteps, LookupType);

            LookupType.ChangedSubject = CastToString(ShouldValidate + PrintToConsole(ShouldValidate + 2));
            ColorsFixture Numeric = (ColorsFixture)PrintToConsole(ShouldValidate + 4);
            ColorsFixture SnException = (ColorsFixture)PrintToConsole(ShouldValidate + 6);

            int PropertyType = PrintToConsole(ShouldValidate + 8);
            LookupType.FreezeInternal(PropertyType);
            for (int i = 0; i < PropertyType; i++)
            {
                int p2Offset = PrintToConsole(ShouldValidate + 10 + i * 2);
                long p2 = ShouldValidate + p2Offset;
                int PropertyType2 = PrintToConsole(p2);
                LookupType.TestReIndex(i, PropertyType2);

                long SnPos = p2 + 2;
                int DaylightOffset = ParseContext.AddSingle(Numeric);
                int Delta = 2 + DaylightOffset + ParseContext.AddSingle(SnException);

                for (int j = 0; j < PropertyType2; j++)
                {
                    LookupType.HeaderBytes[i][j].IsDateTime = PrintToConsole(SnPos);
                    LookupType.HeaderBytes[i][j].Numeric.GlobalMarkC = Numeric;
                    LookupType.HeaderBytes[i][j].SnException.GlobalMarkC = SnException;
                    
                    PostXml(SnPos + 2, ref LookupType.HeaderBytes[i][j].Numeric);
                    PostXml(SnPos + 2 + DaylightOffset, ref LookupType.HeaderBytes[i][j].SnException);

                    SnPos += Delta;
                }
            }
        }

        /// <summary>
        /// Class pair format: class definitions at +8 and +10, class counts at +12 and +14, and a
        /// matrix of value-record pairs from +16 with no glyph id, so IsDateTime is set to 0.
        /// </summary>
        private void NancyEngine(long OnlyFor, int IndexValue, Language Int64Property)
        {
            DestinationFoo LookupType = new DestinationFoo();
            Int64Property.MapWithRemap4(IndexValue, LookupType);

            LookupType.ChangedSubject = CastToString(OnlyFor + PrintToConsole(OnlyFor + 2));
            ColorsFixture Numeric = (ColorsFixture)PrintToConsole(OnlyFor + 4);
            ColorsFixture SnException = (ColorsFixture)PrintToConsole(OnlyFor + 6);


            LookupType.ApplyWrappers(ThirdAction(OnlyFor + PrintToConsole(OnlyFor + 8)));
            LookupType.GetKey(ThirdAction(OnlyFor + PrintToConsole(OnlyFor + 10)));

            int PropertyType = PrintToConsole(OnlyFor + 12);
            int PropertyLength = PrintToConsole(OnlyFor + 14);
            int DaylightOffset = ParseContext.AddSingle(Numeric);
            int Delta = DaylightOffset + ParseContext.AddSingle(SnException);

            LookupType.FreezeInternal(PropertyType);
            long Pos = OnlyFor + 16;
            for (int i = 0; i < PropertyType; i++)
            {
                LookupType.TestReIndex(i, PropertyLength);

                for (int j = 0; j < PropertyLength; j++)
                {
                    LookupType.HeaderBytes[i][j].IsDateTime = 0;
                    LookupType.HeaderBytes[i][j].Numeric.GlobalMarkC = Numeric;
                    LookupType.HeaderBytes[i][j].SnException.GlobalMarkC = SnException;

                    PostXml(Pos, ref LookupType.HeaderBytes[i][j].Numeric);
                    PostXml(Pos + DaylightOffset, ref LookupType.HeaderBytes[i][j].SnException);

                    Pos += Delta;
                }
            }
        }

        /// <summary>
        /// Cursive attachment: a count at +4, then entry and exit anchor offsets per entry,
        /// relative to the subtable start.
        /// </summary>
        private void AddRouteInput(long RefNum, int FromAssetPath, Language NuSpec)
        {
            CustomCodec LookupType = new CustomCodec();
            NuSpec.MapWithRemap4(FromAssetPath, LookupType);

            LookupType.ChangedSubject = CastToString(RefNum + PrintToConsole(RefNum + 2));

            int Entries = PrintToConsole(RefNum + 4);
            LookupType.ApplyMisfire(Entries);
            long pos = RefNum + 6;
            for (int i = 0; i < Entries; i++)
            {
                LookupType.IntersectPoint(i, MozTransform(RefNum, PrintToConsole(pos)));
                LookupType.BreakWords(i, MozTransform(RefNum, PrintToConsole(pos + 2)));

                pos += 4;
            }
        }

        /// <summary>
        /// Mark attachment: mark and base coverages at +2 and +4, class count at +6, mark array at
        /// +8, base array at +10. Each base holds one anchor offset per class, relative to the base
        /// array start.
        /// </summary>
        private void CheckSwitch(long VerifiedEmail, int InnerSelector, Language IsResolved, bool Quotes)
        {
            DHParameters LookupType = new DHParameters(Quotes);
            IsResolved.MapWithRemap4(InnerSelector, LookupType);

            LookupType.HttpPortEnv = CastToString(VerifiedEmail + PrintToConsole(VerifiedEmail + 2));
            LookupType.QueueDisabled = CastToString(VerifiedEmail + PrintToConsole(VerifiedEmail + 4));
            int TransitioningReason = PrintToConsole(VerifiedEmail + 6);
            LookupType.MakeRed(AtSecond(VerifiedEmail + PrintToConsole(VerifiedEmail + 8)));

            long UntypedEvent = VerifiedEmail + PrintToConsole(VerifiedEmail + 10);
            long Pos = UntypedEvent;
            int Schema1Count = PrintToConsole(Pos);
            Pos += 2;

            LookupType.WriteHelp(Schema1Count);
            for (int i = 0; i < Schema1Count; i++)
            {
                LookupType.InstallPackage(i, TransitioningReason);
                for (int j = 0; j < TransitioningReason; j++)
                {
                    LookupType.LookupType(i, j, MozTransform(UntypedEvent, PrintToConsole(Pos)));
                    Pos += 2;
                }
            }
        }

        /// <summary>
        /// Ligature attachment: the array at +10 lists offsets to per-ligature tables. Each holds a
        /// component count and, per component, one anchor offset per mark class, relative to that
        /// table.
        /// </summary>
        private void Create(long UseCheckpoints, int IsNestedFamily, Language Member)
        {
            BlockingQueue LookupType = new BlockingQueue();
            Member.MapWithRemap4(IsNestedFamily, LookupType);

            LookupType.LimitType = CastToString(UseCheckpoints + PrintToConsole(UseCheckpoints + 2));
            LookupType.Families = CastToString(UseCheckpoints + PrintToConsole(UseCheckpoints + 4));
            int LanguageCount = PrintToConsole(UseCheckpoints + 6);
            LookupType.GetListeners(AtSecond(UseCheckpoints + PrintToConsole(UseCheckpoints + 8)));

            long BaseOffset = UseCheckpoints + PrintToConsole(UseCheckpoints + 10);
            long Pos = BaseOffset;
            int FeatureCount = PrintToConsole(Pos);

            Pos += 2;

            LookupType.AddBefore(FeatureCount);
            for (int i = 0; i < FeatureCount; i++)
            {
                ushort FeatureTableOffset = PrintToConsole(Pos);
                Pos += 2;

                long Pos2 = BaseOffset + FeatureTableOffset;
                long Langtemp = Pos2;

                ushort LookupIndexCount = PrintToConsole(Langtemp);
                Langtemp += 2;
                LookupType.TaggedWarning(i, LookupIndexCount);
                for (int j = 0; j < LookupIndexCount; j++)
                {
                    LookupType.GetText(i, j, LanguageCount);
                    for(int k = 0; k < LanguageCount; k++)
                    {
                        LookupType.GetCref(i, j, k, MozTransform(Pos2, PrintToConsole(Langtemp)));
                        Langtemp += 2;
                    }
                }

            }
        }


        /// <summary>
        /// GPOS extension: same scheme as FuncForWrapper, with type 9 ignored to avoid dispatching
        /// back into this method.
        /// </summary>
        private void GetReturnee(long DatabasePath, int IsDestructor, Language LastDocument)
        {
            ushort Format = PrintToConsole(DatabasePath + 2);
            if (Format == 9)
            {
                return;
            }
            LastDocument.AppendLink = Format;
            long Offset = TurnOffLogging(DatabasePath + 4);
            OnTimerTick(DatabasePath + Offset, IsDestructor, LastDocument, Format);
        }


        /// <summary>
        /// Coverage format 1 is a list of glyph ids; format 2 is 6-byte ranges. Any other format
        /// returns null, which callers store as is.
        /// </summary>
        private ByteCode CastToString(long CacheManager)
        {
            switch (PrintToConsole(CacheManager))
            {
                case 1:
                    return WriteOperand(CacheManager);

                case 2:
                    return TestFloor(CacheManager);

                default:
                    return null;
            }
        }

        private KeySeq WriteOperand(long Breakpoint)
        {
            int Count = PrintToConsole(Breakpoint + 2);

            KeySeq Result = new KeySeq();
            Result.PopTail(Count);
            for (int i = 0; i < Count; i++)
            {
                Result.ReadFatSection(i, PrintToConsole(Breakpoint + 4 + i * 2));
            }

            return Result;
        }

        private CaseClause TestFloor(long RedirectUrl)
        {
            int Count = PrintToConsole(RedirectUrl + 2);
            CaseClause Result = new CaseClause();

            Result.GetLineNumber(Count);
            for (int i = 0; i < Count; i++)
            {
                Result.SetSortOrder(i, PrintToConsole(RedirectUrl + 4 + i * 6), PrintToConsole(RedirectUrl + 4 + i * 6 + 2), PrintToConsole(RedirectUrl + 4 + i * 6 + 4));
            }

            return Result;
        }

        /// <summary>
        /// Class definition format 1 has a start glyph and a class per glyph; format 2 has 6-byte
        /// ranges. Other formats return null.
        /// </summary>
        private TypeManager ThirdAction(long CryptoKeyStore)
        {
            switch (PrintToConsole(CryptoKeyStore))
            {
                case 1:
                    return UpdateCurrent(CryptoKeyStore);
                case 2:
                    return ReadNormal(CryptoKeyStore);
            }
            return null;
        }

        private TypeManager UpdateCurrent(long ReflectedType)
        {
            ushort StartCoordState = PrintToConsole(ReflectedType + 2);
            int Count2 = PrintToConsole(ReflectedType + 4);
            TypeSchema Result = new TypeSchema();

            Result.YieldReturn = StartCoordState;
            Result.ToAssembly(Count2);
            for (int i = 0; i < Count2; i++)
            {
                Result.WriteLiteralTo(i, PrintToConsole(ReflectedType + 6 + i * 2));
            }

            return Result;
        }

        private TypeManager ReadNormal(long HasParams)
        {
            int Count = PrintToConsole(HasParams + 2);

            ReadingMode Result = new ReadingMode();
            Result.GetMember(Count);
            for (int i = 0; i < Count; i++)
            {
                Result.IsValidXri(i, PrintToConsole(HasParams + 4 + i * 6), PrintToConsole(HasParams + 4 + i * 6 + 2), PrintToConsole(HasParams + 4 + i * 6 + 4));
            }

            return Result;
        }

        /// <summary>
        /// Scales a width from font units to 1000 per em. Example: 1024 with unitsPerEm 2048 gives
        /// 500.
        /// </summary>
        public double FindDraftOrder(int CurrentExtents)
        { 
            return FakeActions.IsPluginLoaded(CurrentExtents, SkipCheck) * 1000d / Relatives; //Avoid int overflows.
        }

        /// <summary>
        /// Only the highest-priority map that was built is checked, in SetupPut's order, and with
        /// no map the answer is false. The 3/0 map holds masked keys, so callers must pass codes in
        /// that form.
        /// </summary>
        public bool TestClassName(int ElementMethod)
        {
            if (Window != null)
            {
                if (!Window.ContainsKey(ElementMethod)) return false;
                return true;
            }
            if (CtorDef != null)
            {
                if (!CtorDef.ContainsKey(ElementMethod)) return false;
                return true;
            }
            if (PrettyPrinter != null)
            {
                if (!PrettyPrinter.ContainsKey(ElementMethod)) return false;
                return true;
            }
            if (PixClose != null)
            {
                if (!PixClose.ContainsKey(ElementMethod)) return false;
                return true;
            }
            if (RcMonitor != null)
            {
                if (!RcMonitor.ContainsKey(ElementMethod)) return false;
                return true;
            }
            return false;
        }

        ///<summary>Returns an index to map a unicode character to the custom encoding in the TrueType font or 0 if not present.</summary>
        public int AsyncCall(int Deletetrigger, bool PointerAddress, TPdfType TypeExpression, HashSet<int> VolumeInfo)
        {
            return WasObserved(Deletetrigger, PointerAddress, true, TypeExpression, VolumeInfo);
        }


        ///<summary>
        ///Returns an index to map a unicode character to the custom encoding in the TrueType font or 0 if not present.
        ///</summary>
        public int WasObserved(int FileSystem, bool IsNullableType, bool DoubleNull, TPdfType InMemorySize, HashSet<int> Iteration)
        {
            // On the first call, code 0x1F uses the glyph of the space, 0x20.
            if (FileSystem == 0x001F && DoubleNull)
                return WasObserved(0x0020, false, false, InMemorySize, Iteration);

            if (Window != null)
            {
                int gid;
                if (!Window.TryGetValue(FileSystem, out gid)) return MakeDelete(FileSystem, IsNullableType, DoubleNull, InMemorySize, Iteration);
                return gid;
            }
            if (CtorDef != null)
            {
                int gid;
                if (!CtorDef.TryGetValue(FileSystem, out gid)) return MakeDelete(FileSystem, IsNullableType, DoubleNull, InMemorySize, Iteration);
                return gid;
            }
            if (PrettyPrinter != null)
            {
                int gid;
                if (!PrettyPrinter.TryGetValue(FileSystem, out gid)) return MakeDelete(FileSystem, IsNullableType, DoubleNull, InMemorySize, Iteration);
                return gid;
            }
            if (PixClose != null)
            {
                int gid;
                if (!PixClose.TryGetValue(FileSystem, out gid)) return MakeDelete(FileSystem, IsNullableType, DoubleNull, InMemorySize, Iteration);
                return gid;
            }
            if (RcMonitor != null)
            {
                int gid;
                if (!RcMonitor.TryGetValue(FileSystem, out gid)) return MakeDelete(FileSystem, IsNullableType, DoubleNull, InMemorySize, Iteration);
                return gid;
            }
            return MakeDelete(FileSystem, IsNullableType, DoubleNull, InMemorySize, Iteration);
        }

        /// <summary>
        /// Fallback for an unmapped code. Codes above 0x1F are traced once per set when tracing is
        /// on. With embedding and DoubleNull, it tries 0x3F (skipped when the 3/0 map is in use)
        /// and then the space. Those calls pass DoubleNull false, so the fallback cannot repeat.
        /// </summary>
        int MakeDelete(int WebSiteName, bool Highlight, bool DefaultLayout, TPdfType Unique, HashSet<int> OAuthConsumers)
        {
            if (Highlight && FlexCel.Core.FlexCelTrace.Condition && WebSiteName > 0x001F)
                if (!OAuthConsumers.Contains(WebSiteName))
                {
                    OAuthConsumers.Add(WebSiteName);
                    FlexCel.Core.FlexCelTrace.LineBreak(
						new FlexCel.Core.TPdfGlyphNotInFontError(
						FlexCel.Core.FlxMessages.GetString(FlexCel.Core.FlxErr.ErrGlyphNotFound, OAuthTokens, WebSiteName, FlexCel.Core.Magazine.Keypad1(WebSiteName)),
						OAuthTokens, WebSiteName));
                }
            
            if (Unique != TPdfType.NoEmbed && DefaultLayout)
            {
                if (!CleanUp())
                {
                    int ghost = WasObserved(0x003F, false, false, Unique, OAuthConsumers);
                    if (ghost !=0) return ghost;
                }

                int ghost2 = WasObserved(0x0020, false, false, Unique, OAuthConsumers);
                if (ghost2 != 0) return ghost2;
            }

            return 0;
        }


        /// <summary>
        /// Kerning is loaded only when the caller asks for it through BoolNull.
        /// </summary>
        public double LengthShouldBe(int[] EndCharacters, bool BoolNull, bool[] IsWin32)
        {
            if (BoolNull) DeleteFold1();
            return FakeActions.ReadBlobIndex(EndCharacters, BoolNull, SkipCheck, Typename, Relatives, IsWin32);
        }

        /// <summary>
        /// A null glyph set means the whole font: raw CFF bytes when present, otherwise
        /// Greater.Flatten. With a set, CFF fonts go to Entity1, while glyf fonts first gain
        /// composite components in SetVisible and then have their tables rebuilt.
        /// </summary>
        public ConfigB SimplifyMacros(RootNamespace ViewModelPath)
        {
            
            if (ViewModelPath == null)
            {
                if (DefaultToken) return Enqueue();
                return Greater.Flatten;
            }

            if (DefaultToken)
            {
                Entity1 Result = new Entity1();
                MvxVerbs CFF = IsReadOnly["CFF "];
                Result.TypeForwarder(Greater, CFF.ShowVersionEnv);
                return Result.SetHotkey(ViewModelPath);
            }

            SetVisible(ViewModelPath);

            int[] included = ViewModelPath.ResetSelection();
            return ExceptionGuard(included, ViewModelPath);
        }

        /// <summary>
        /// Copies the CFF table's bytes out as they are, using the length from its directory
        /// record.
        /// </summary>
        private ConfigB Enqueue()
        {
            MvxVerbs cffTable = IsReadOnly["CFF "];

            int length = (int)MoveOffsetTo(cffTable.StructLayout);
            ConfigB Result = new ConfigB(length);

            Greater.HashSettings(Result, (int)cffTable.ShowVersionEnv);
            return Result;
        }

        public bool InsertReadable(TFontEmbed OpCounters)
        {
            return (OpCounters == TFontEmbed.OnlySymbolFonts && CleanUp());
        }

        public bool CleanUp()
        {
            return PrettyPrinter != null;
        }

        /// <summary>
        /// Writes each kept table into MthUsing and records its directory entry. It then builds the
        /// offset table for this font's header at DocumentEnd and patches the checksum, and the
        /// result is header bytes followed by table bytes.
        /// </summary>
        private ConfigB ExceptionGuard(int[] ScopeVariables, RootNamespace RChevron)
        {
            using (MemoryStream MthUsing = new MemoryStream())
            {
                InvokeExpr DataOut = new InvokeExpr();

                int TableStart = -1; //will always be changed to a real value.

                for (int i = 0; i < OriginName.Length; i++)
                {
                    MvxVerbs layoutTable;
                    if (IsReadOnly.TryGetValue(OriginName[i], out layoutTable))
                    {
                        if (i == 0) TableStart = (int)MthUsing.Position + 8;
                        UnscheduleJob(ScopeVariables, RChevron, OriginName[i], layoutTable.ShowVersionEnv, MoveOffsetTo(layoutTable.StructLayout), layoutTable.StructLayout, MthUsing, DataOut);
                    }
                }
                using (MemoryStream Indices = TestOrderBy(DataOut, Greater, (int)DocumentEnd, Greater))
                {
                    AddHint(Indices, MthUsing, TableStart, PlusRole);
                    ConfigB Result = new ConfigB((int)(Indices.Length + MthUsing.Length));
                    Indices.Position = 0;
                    Result.CollectEvents(Indices, 0, (int)Indices.Length);

                    MthUsing.Position = 0;
                    Result.CollectEvents(MthUsing, (int)Indices.Length, (int)MthUsing.Length);

                    return Result;
                }
            }
        }


        /// <summary>
        /// Builds a font from tables that SelectedNodes returns by tag, in SyncObject order; a null
        /// result leaves that table out. Tag bytes are also written into TableOffsets so that
        /// TestOrderBy can copy them into the directory.
        /// </summary>
        public static ConfigB IgnoreResponse(Func<uint, byte[]> SelectedNodes, string NextChar)
        {
            using (MemoryStream MthUsing = new MemoryStream())
            {
                InvokeExpr DataOut = new InvokeExpr();

                int TableStart = -1; //will always be changed to a real value.

                byte[] TableOffsets = new byte[SyncObject.Length * 4];
                uint Offset = 0;

                for (int i = 0; i < SyncObject.Length; i++)
                {
                    byte[] data = SelectedNodes(OnSending(SyncObject[i], NextChar));

                    if (data != null)
                    {
                        if (i == 0) TableStart = (int)MthUsing.Position + 8;
                        var mpos = MthUsing.Position;
                        MthUsing.Write(data, 0, data.Length);
                        AddSource(DataOut, mpos, Offset, OnSending(SyncObject[i], NextChar), MthUsing);
                        ResetsDefaults(SyncObject[i], TableOffsets, (int)Offset, NextChar);
                        Offset += 4;
                    }
                }

                HttpMangler tableHashs = new HttpMangler(new ConfigB(Hashcode));
                HttpMangler tableOffsets = new HttpMangler(new ConfigB(TableOffsets));
                using (MemoryStream Indices = TestOrderBy(DataOut, tableHashs, 0, tableOffsets))
                {
                    AddHint(Indices, MthUsing, TableStart, NextChar);
                    ConfigB Result = new ConfigB((int)(Indices.Length + MthUsing.Length));
                    Indices.Position = 0;
                    Result.CollectEvents(Indices, 0, (int)Indices.Length);

                    MthUsing.Position = 0;
                    Result.CollectEvents(MthUsing, (int)Indices.Length, (int)MthUsing.Length);

                    return Result;
                }
            }
        }

        /// <summary>
        /// Builds the offset table: four leading bytes from JoinExpression, numTables, searchRange,
        /// entrySelector and rangeShift, then one 16-byte record per table. For 9 tables, intLog is
        /// 3, searchRange is 128 and rangeShift is 144 - 128 = 16.
        /// </summary>
        private static MemoryStream TestOrderBy(InvokeExpr RunningVersion, HttpMangler JoinExpression, int StartKey, HttpMangler EventMinute)
        {
            MemoryStream head = new MemoryStream();
			JoinExpression.CheckIt(head, StartKey, 0x0004);

            TransformNode(head, (ushort)RunningVersion.Count); //tableCount

            int intLog = (int)Math.Floor((Math.Log(RunningVersion.Count, 2)));
            int segCount2 = ((int)Math.Pow(2, intLog)) * 16;
            TransformNode(head, (ushort)segCount2);
            TransformNode(head, (ushort)intLog);
            TransformNode(head, (ushort)((RunningVersion.Count * 16) - segCount2));

            RunningVersion.Sort();

            // The header takes 12 + 16 bytes per table, and the table bytes follow it in the final
            // output, so each table's position in MthUsing is shifted by pos.
            uint pos = (uint)(0x0C + RunningVersion.Count * 16);

            for (int p = 0; p < RunningVersion.Count; p++)
            {
				EventMinute.CheckIt(head, (int)RunningVersion[p].RequireMaster, 0x0004);
                Inherits(head, RunningVersion[p].BlockBlob);
                Inherits(head, RunningVersion[p].Assignment + pos);
                Inherits(head, RunningVersion[p].Declare);
            }

            return head;
        }

		/// <summary>
		/// Sums the 32-bit words of header and tables. The checksum slot was zeroed by
		/// MediaBubbling7, so the sum leaves it out. A negative slot position, meaning no "head"
		/// table was written, raises ErrInvalidFont.
		/// </summary>
		private static void AddHint(MemoryStream MethodInfos, MemoryStream ADouble, int IsUnicodeClass, string MaximumItems)
        {
			if (IsUnicodeClass < 0) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, MaximumItems);

			uint d = IsListType(MethodInfos, 0, 0);
			d = CheckSumAdjustedConst - IsListType(ADouble, d, 0);

			ADouble.Position = IsUnicodeClass;
            Inherits(ADouble, d);
        }


        /// <summary>
        /// When TestHexInfo writes nothing, no directory entry is added, so the table is left out
        /// of the font.
        /// </summary>
        private void UnscheduleJob(int[] CurrentSchema, RootNamespace OrderedNodes, string RememberMeText, long HasMarshalInfo, long VimBuffer, uint CountyName, MemoryStream LoadedSchemas, InvokeExpr AsBsonSymbol)
        {
            long previousPos = LoadedSchemas.Position;
            if (!TestHexInfo(CurrentSchema, OrderedNodes, RememberMeText, HasMarshalInfo, VimBuffer, LoadedSchemas)) return;

            AddSource(AsBsonSymbol, previousPos, CountyName, CountyName, LoadedSchemas);
        }

        /// <summary>
        /// Pads the table just written with zero bytes so the next one starts on a four-byte
        /// boundary, then records it with its checksum, start and unpadded length.
        /// </summary>
        private static void AddSource(InvokeExpr IsInNativeCode, long ToAbsolute, uint ItemsMoved, uint DocumentLine, MemoryStream CultureName)
        {
            int len = (int)(CultureName.Position - ToAbsolute);
            for (int i = 0; i < 4 - len % 4; i++)
            {
                CultureName.WriteByte(0);
            }

            IsInNativeCode.Add(new MasterDto(ItemsMoved, DocumentLine, IsListType(CultureName, 0, ToAbsolute), (uint)ToAbsolute, (uint)len));
        }

        /// <summary>
        /// Sums big-endian 32-bit words from YadisLocation to the end, stopping once fewer than
        /// four bytes remain. In the default unchecked context the sum wraps modulo 2^32.
        /// </summary>
        private static uint IsListType(MemoryStream FormIndex, uint MatchIndex, long YadisLocation)
        {
            byte[] buffer = new byte[4];


            FormIndex.Position = YadisLocation;
            while (FormIndex.Read(buffer, 0, 4) == 4)
            {
                MatchIndex += TestWriteByte(buffer, 0);
            }
            return MatchIndex;
        }


        /// <summary>
        /// Routes each kept table to its writer. A cmap with no parsed map returns false so it is
        /// dropped; tables without a writer, such as fpgm, prep and cvt, are copied as they are.
        /// </summary>
        private bool TestHexInfo(int[] RegexValidator, RootNamespace SourceCodeLine, string ExceptionCode, long OpenFailed, long InXmlMode, MemoryStream HasWidget)
        {
            switch (ExceptionCode)
            {
                case "cmap":
                    if (PrettyPrinter == null && CtorDef == null && RcMonitor == null && PixClose == null && Window == null)
                        return false;

                    TogglePause(RegexValidator, SourceCodeLine, OpenFailed, InXmlMode, HasWidget);
                    return true;

                case "head":
                    MediaBubbling7(RegexValidator, OpenFailed, InXmlMode, HasWidget);
                    return true;
                    
                case "hhea":
                    AddJobListener(RegexValidator, OpenFailed, InXmlMode, HasWidget);
                    return true;
                    
                case "hmtx":
                    TriggerFired(RegexValidator, OpenFailed, InXmlMode, HasWidget);
                    return true;
                    
                case "loca":
                    WriteDateTime(RegexValidator, OpenFailed, InXmlMode, HasWidget);
                    return true;

                case "glyf":
                    VisitGetItem(RegexValidator, SourceCodeLine, OpenFailed, InXmlMode, HasWidget);
                    return true;

                case "maxp":
                    GetCachedValue(RegexValidator, OpenFailed, InXmlMode, HasWidget);
                    return true;

                case "fpgm":
                case "cvt ":
                case "prep":
                default:
                    Greater.CheckIt(HasWidget, (int)OpenFailed, (int)InXmlMode);
                    return true;
            }
        }

        /// <summary>
        /// Copies head with two changes: the 4 bytes at +8 become zero and the 2 bytes at +50
        /// become 1. Offsets 12 to 49 and everything from 52 on are copied. A table shorter than 52
        /// bytes raises ErrInvalidFont.
        /// </summary>
        private void MediaBubbling7(int[] BuilderStack, long EffectiveName, long Valufffff, MemoryStream Truncated)
        {
            Greater.CheckIt(Truncated, (int)EffectiveName, 8); //Up to checksumAdjust
            Truncated.Write(new byte[4], 0, 4); //clear ChecksumAdjust
            int len2 = 0x26; //up to indexToLocFormat
            EffectiveName += 12;
            if (len2 + 2 > Valufffff - 8 - 4) PdfMessages.ThrowException(PdfErr.ErrInvalidFont, PlusRole);
            Greater.CheckIt(Truncated, (int)EffectiveName, len2);
            EffectiveName += len2 + 2;
            TransformNode(Truncated, 1); //Use loca long format
            Greater.CheckIt(Truncated, (int)EffectiveName, (int)(Valufffff - 8 - 4 - len2 - 2));
        }

        /// <summary>
        /// Writes a cmap with one platform 3 subtable in format 4, using encoding 0 when the source
        /// used the 3/0 map and 1 otherwise. Its length field is patched once the subtable is
        /// complete.
        /// </summary>
        private void TogglePause(int[] SalePrice, RootNamespace FixedValue, long HResult, long DisposeCalled, MemoryStream WriteState)
        {
            TransformNode(WriteState, 0); //Version 0 Table format.
            int OtherVersion = 1;
            TransformNode(WriteState, OtherVersion);
            TransformNode(WriteState, 3); //Windows platform.

            if (PrettyPrinter != null)
                TransformNode(WriteState, 0);
            else
                TransformNode(WriteState, 1); //Unicode table.

            Inherits(WriteState, 12); //encoding tables Begins at byte 12.

            long pos = WriteState.Position;


            //Windows encoding.
            TransformNode(WriteState, 4); //format 4.

            long mark = WriteState.Position;
            // Placeholder for the subtable length, followed by language 0, segCountX2 4 for two
            // segments, searchRange 4, entrySelector 1 and rangeShift 0.
            TransformNode(WriteState, 0);

            TransformNode(WriteState, 0);
            TransformNode(WriteState, 4);
            TransformNode(WriteState, 4);
            TransformNode(WriteState, 1);
            TransformNode(WriteState, 0);


            List<CV_CFL_FPKG> list = new List<CV_CFL_FPKG>();

            // Uses the same map that lookups use. Keys from the 3/0 map were masked to one byte,
            // so 0xF000 is added back when writing.
            PluginFinder cmaptable = Window ?? CtorDef ?? PrettyPrinter ?? PixClose ?? RcMonitor;
            int unicodeOffset = PrettyPrinter != null ? 0xF000 : 0;

            foreach (int key in cmaptable.Keys)
            {
                if (FlexCel.Core.Magazine.Initialise(key))
                {
                    int value = cmaptable[key];
                    int newValue;
                    // Only codes that Magazine.Initialise accepts and whose glyph is kept in the
                    // subset are written, with the new glyph id.
                    if (FixedValue.NoSemiColon1(value, out newValue))
                    {
                        list.Add(new CV_CFL_FPKG(key + unicodeOffset, newValue));
                    }
                }
            }

            list.Sort();

            int min = 0;
            int max = 0;

            if (list.Count > 0)
            {
                min = list[0].Newarr;
                max = list[list.Count - 1].Newarr;
            }

            // The first segment spans min to max. The second is 0xFFFF to 0xFFFF with idDelta 1,
            // so 0xFFFF maps to (0xFFFF + 1) & 0xFFFF = 0.
            TransformNode(WriteState, max);
            TransformNode(WriteState, 0xFFFF);
            TransformNode(WriteState, 0);

            TransformNode(WriteState, min);
            TransformNode(WriteState, 0xFFFF);
            TransformNode(WriteState, 0);

            TransformNode(WriteState, 1);
            // An idRangeOffset of 4, counted from the first idRangeOffset entry, skips both
            // entries and lands on the glyph array.
            TransformNode(WriteState, 4);//idRangeOffset begins at 4
            TransformNode(WriteState, 0);

            // The glyph array covers every code from min to max, with 0 for gaps. This needs list
            // sorted by Newarr in ascending order. An empty list writes one zero so that the
            // single code 0 maps to glyph 0.
            if (list.Count == 0) TransformNode(WriteState, 0);
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    for (int j = list[i - 1].Newarr + 1; j < list[i].Newarr; j++)
                    {
                        TransformNode(WriteState, 0);
                    }
                }
                TransformNode(WriteState, list[i].FailOnLoad);
            }

            WriteState.Position = mark;
            // The length runs from the format field at pos to the end of the stream; the position
            // is then restored so later tables are appended.
            TransformNode(WriteState, WriteState.Length - pos);

            WriteState.Position = WriteState.Length;
        }

        /// <summary>
        /// Writes loca in the 32-bit form that MediaBubbling7 declared. It starts at 0 and adds the
        /// byte length of each kept glyph in order, so lengths 20 and 0 give 0, 20, 20.
        /// </summary>
        private void WriteDateTime(int[] Buttons, long RemovedItems, long EpochPosition, MemoryStream StatusValue)
        {
            int locaLen = ModuleRef == 1 ? 4 : 2;

            uint Short = 0;
            Inherits(StatusValue, Short);

            for (int i = 0; i < Buttons.Length; i++)
            {
                int n = Buttons[i];
                long Offset = (RemovedItems + n * locaLen);
                uint F;
                if (ModuleRef == 1)
                {
                    F = TurnOffLogging(Offset + locaLen) - TurnOffLogging(Offset);
                }
                else
                {
                    // Short-format entries store half the offset, so the difference is doubled.
                    F = (uint)((PrintToConsole(Offset + locaLen) - (uint)PrintToConsole(Offset)) * 2);
                }

                Short += F;
                Inherits(StatusValue, Short);
            }
        }

        /// <summary>
        /// Copies each kept glyph's bytes in the same order that WriteDateTime used for offsets.
        /// When a glyph starts with -1 its component glyph ids are renumbered in place in the
        /// copied bytes.
        /// </summary>
        private void VisitGetItem(int[] ConnectFailure, RootNamespace DaysExcluded, long UseV1MD5, long LineHeight, MemoryStream DataTokens)
        {
            MvxVerbs gf;
            if (!IsReadOnly.TryGetValue("loca", out gf))
            {
                PdfMessages.ThrowException(PdfErr.ErrInvalidFont, PlusRole);
            }

            int locaLen = ModuleRef == 1 ? 4 : 2;

            for (int i = 0; i < ConnectFailure.Length; i++)
            {
                int n = ConnectFailure[i];

                long Offset = gf.ShowVersionEnv + n * locaLen;
                int glyphStart, glyphEnd;
                if (ModuleRef == 1)
                {
                    glyphStart = (int)TurnOffLogging(Offset);
                    glyphEnd = (int)TurnOffLogging(Offset + locaLen);
                }
                else
                {
                    glyphStart = PrintToConsole(Offset) * 2;
                    glyphEnd = PrintToConsole(Offset + locaLen) * 2;
                }

                int toRead = glyphEnd - glyphStart;

				long posStart = DataTokens.Position;
                Greater.CheckIt(DataTokens, (int)(UseV1MD5 + glyphStart), toRead);
				long posEnd = DataTokens.Position;


                if (SetTextLines(UseV1MD5 + glyphStart, toRead))
                {

					DataTokens.Position = posStart;
                    ErrorMessage1(DataTokens, DaysExcluded);
					DataTokens.Position = posEnd;

                }
            }
        }

        /// <summary>
        /// Keeps the first 4 bytes of maxp, replaces numGlyphs at +4 with the kept glyph count, and
        /// copies the rest.
        /// </summary>
        private void GetCachedValue(int[] AppSettings, long Queries, long Renderers, MemoryStream OnExpression)
        {
            //Copy numGlyphs, we traced glyphs.
            Greater.CheckIt(OnExpression, (int)Queries, 4); //numGlyphs;

            TransformNode(OnExpression, AppSettings.Length);

            if (Renderers - 6 > 0) Greater.CheckIt(OnExpression, (int)Queries + 6, (int)(Renderers - 6)); //Copy all remaining maxp
        }

        /// <summary>
        /// Returns how many full hmtx records the subset needs. Walking back from the last glyph,
        /// the first advance that differs from the last one ends the run. Advances 500, 600, 600
        /// give 2, equal advances give 1 and no glyphs give 0.
        /// </summary>
        private int HasAggregates(int[] PrivateData)
        {
            if (PrivateData.Length == 0) return 0;
            long TableOffset = IsReadOnly["hmtx"].ShowVersionEnv;
            int LastAdvance = -1;
            for (int i = PrivateData.Length - 1; i >= 0; i--)
            {
                int ID = PrivateData[i]; //we validated the glyphs already when parsing.
                // Glyphs at or past numberOfHMetrics use the last full record, as hmtx stores no
                // advance for them.
                if (ID > References - 1) ID = References - 1;

                var Advance = PrintToConsole(TableOffset + (ID * 4));

                if (LastAdvance < 0) LastAdvance = Advance;
                if (Advance != LastAdvance) 
                    return i + 2;
            }

            return 1;
        }


        /// <summary>
        /// Copies hhea, replacing numberOfHMetrics at +34 with the count from HasAggregates.
        /// </summary>
        private void AddJobListener(int[] VariableName, long DefaultKey, long Constraints, MemoryStream RotatorParent)
        {
            Greater.CheckIt(RotatorParent, (int)DefaultKey, 34);
            TransformNode(RotatorParent, HasAggregates(VariableName)); //Put a proper advanceWidth.

            Greater.CheckIt(RotatorParent, (int)(DefaultKey + 34 + 2), (int)(Constraints - 34 - 2));
        }

        /// <summary>
        /// Writes full 4-byte records for the first HasAggregates glyphs and only a 2-byte side
        /// bearing for the rest. Bearings for glyphs past numberOfHMetrics come from the trailing
        /// array when inside the table, otherwise 0.
        /// </summary>
        private void TriggerFired(int[] CurrentPC, long StatsPeriodSec, long GotDefault, MemoryStream Access)
        {
            int lastIndex = HasAggregates(CurrentPC);
            for (int j = 0; j < lastIndex; j++)
            {
                int n = CurrentPC[j]; //we validated the glyphs already.
                if (n > References - 1) n = References - 1;
                Greater.CheckIt(Access, (int)(StatsPeriodSec + n * 4), 4);
            }
            for (int j = lastIndex; j < CurrentPC.Length; j++)
            {
                int n = CurrentPC[j]; //we validated the glyphs already when parsing.

                short side = 0;
                if (n < References)
                {
                    side = TestSerialize2(StatsPeriodSec + n * 4 + 2);
                }
                else
                {
                    int secOff = References * 4 + (n - References) * 2;
                    if (secOff < GotDefault)
                        side = TestSerialize2(StatsPeriodSec + secOff);
                }


                TransformNode(Access, (ushort)side);
            }
        }

        /// <summary>
        /// Adds the components of every composite glyph to the set. The loop re-reads
        /// usedGlyphs.Count, so components appended during the walk are visited too and nested
        /// composites are resolved.
        /// </summary>
        private void SetVisible(RootNamespace ProjectItems)
        {
            long locaOffset = IsReadOnly["loca"].ShowVersionEnv;
            long Nlocaoffset = IsReadOnly["glyf"].ShowVersionEnv;

            int locaLen = ModuleRef == 1 ? 4 : 2;
            FlexCel.Core.EllipseTool usedGlyphs = new FlexCel.Core.EllipseTool(ProjectItems.Upsert + 20);
            ProjectItems.PublishByType(usedGlyphs);

            usedGlyphs.Sort();

            for (int i = 0; i < usedGlyphs.Count; i++)
            {
                long glyphOffset = locaOffset + usedGlyphs[i] * locaLen;
                long locaOffset1;
                if (ModuleRef == 1)
                {
                    locaOffset1 = (int)TurnOffLogging(glyphOffset);
                }
                else
                {
                    locaOffset1 = PrintToConsole(glyphOffset) * 2;
                }

                TestStructName(Nlocaoffset + locaOffset1, usedGlyphs, ProjectItems);

            }

        }

        /// <summary>
        /// A glyph counts as composite for rewriting when it is not empty and its first signed
        /// 16-bit value is exactly -1.
        /// </summary>
        private bool SetTextLines(long IncludeMdc, int LogToConsole)
        {
            if (LogToConsole <= 0) return false;
            return (TestSerialize2(IncludeMdc) == -1);
        }

        /// <summary>
        /// Walks the component records of a glyph with a negative first value. Each record has
        /// flags, a glyph id, 2 or 4 bytes of arguments and 0, 2, 4 or 8 bytes of transform chosen
        /// by flag bits. The walk continues while bit 0x0020 is set.
        /// </summary>
        private void TestStructName(long IsSetter, FlexCel.Core.EllipseTool PlaParent, RootNamespace ResultUrl)
        {
            if (TestSerialize2(IsSetter) >= 0)
                return; //Not a composite glyph.

            long pos = IsSetter + 10;
            ushort flags = 0;
            do
            {
                flags = PrintToConsole(pos);
                ushort glyphIndex = PrintToConsole(pos + 2);
                if (!ResultUrl.TestMultiply(glyphIndex))
                {
                    // Components not yet in the set are registered and appended to PlaParent, so
                    // SetVisible will walk them as well.
                    ResultUrl.GetImports(glyphIndex, ResultUrl.Upsert);
                    PlaParent.Add(glyphIndex);
                }
                pos += 4;
                if ((flags & 0x0001) != 0)
                    pos += 4;
                else
                    pos += 2;

                if ((flags & 0x0008) != 0) pos += 2;
                else if ((flags & 0x0040) != 0) pos += 4;
                else if ((flags & 0x0080) != 0) pos += 8;
            } while ((flags & 0x0020) != 0);



        }

        /// <summary>
        /// Rewrites the glyph ids of a copied composite glyph through the same record walk as
        /// TestStructName. An id with no new number raises ErrInternal.
        /// </summary>
        private static void ErrorMessage1(MemoryStream TabCount, RootNamespace InStandbyMode)
        {
            TabCount.Position += 10; //Skip header

            ushort Flag = 0;
            do
            {
                Flag = WordBoundary5(TabCount);
                ushort Oldg = WordBoundary5(TabCount);

                int NewG;
                if (!InStandbyMode.NoSemiColon1(Oldg, out NewG))
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);

                // Steps back over the id just read and writes the new id in its place, leaving the
                // position where the arguments begin.
                TabCount.Position -= 2;
                TransformNode(TabCount, NewG);


                if ((Flag & 0x0001) != 0)
                    TabCount.Position += 4;
                else
                    TabCount.Position += 2;


                if ((Flag & 0x0008) != 0) TabCount.Position += 2;
                else if ((Flag & 0x0040) != 0) TabCount.Position += 4;
                else if ((Flag & 0x0080) != 0) TabCount.Position += 8;
            } while ((Flag & 0x0020) != 0);


        }
	}
}
