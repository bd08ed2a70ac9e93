/*
 * Writes the PDF objects for fonts. DoubleClass, with SimpleType, writes an embedded font with its
 * descriptor, widths, Unicode map, glyph set, font file stream and XMP metadata; AbortException
 * writes a plain standard-font dictionary. GenContext is handed to SimpleType's constructor and
 * keeps the lazily reserved object number of the font file stream, plus an optional Token map that
 * renumbers glyph ids. Text is recorded through OnClick or Get2CDigit, which fill the width
 * collector and the Unicode map. CalculateSizes relies on CastToInt having reserved the object
 * numbers first. Each stream is followed by a separate object that holds its length, measured from
 * the writer's position before and after the data.
 */
using System;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal class GenContext
	{
		/// <summary>
		/// Object number of the font file stream. It is -1 until AddOverload reserves it, and
		/// CreateTagCache writes nothing while it is still -1.
		/// </summary>
		private int Entities;
		/// <summary>
		/// Set once CreateTagCache has written the stream, so later calls return at once and no
		/// object is written twice.
		/// </summary>
		private bool CompilerType;

        /// <summary>
        /// Glyph renumbering map, created only when MasterTable is true. When it is null, TestGet
        /// returns glyph ids unchanged and GetOrdinal cannot be used.
        /// </summary>
        internal ConsoleMain Token;
		internal readonly GenericImpl CharRight;

		internal GenContext(bool MasterTable, GenericImpl RemovedItems)
		{
			Entities = -1;

			if (MasterTable)
			{
				Token = new ConsoleMain();
				// The map gets its entry through SetDefinition(0, 0) before TestGet or
				// GetRequestNull add any others.
				Token.SetDefinition(0, 0);
			}

			CharRight = RemovedItems;
			CompilerType = false;

		}

		/// <summary>
		/// Reserves the number from IsRejected on the first call and returns that same number on
		/// every later call; AtLineStart is not used. ShowNode calls this while writing the
		/// descriptor's font file reference, and that is what later lets CreateTagCache run.
		/// </summary>
		internal int AddOverload(ExitKind AtLineStart, Destructor IsRejected)
		{
			if (Entities == -1)
			{
				Entities = IsRejected.SetStrictMode();
			}

			return Entities;
		}


		/// <summary>
		/// Writes the font file stream at the reserved number, then its length object, then the
		/// metadata through TestOneDouble. EmbeddedStreams is reserved for the length object and
		/// byteToChar for the metadata object, both from NumberToLimit in that order.
		/// </summary>
		internal void CreateTagCache(ExitKind BaseIdentifier, Destructor NumberToLimit, bool TimeDefault, string KnownTypes)
		{
			if (CompilerType || Entities == -1)
			{
				return;
			}

			CompilerType = true;

			int EmbeddedStreams = NumberToLimit.SetStrictMode();
			int byteToChar = NumberToLimit.SetStrictMode();
			RedFixture.InNamespace(NumberToLimit, BaseIdentifier, Entities);
			byte[] TitlesToCut = CharRight.NeedsDummy(Token);

			TPdfToken[] Pars;
			string[] Values;
			// With FinallyBlock set, a Subtype entry naming CIDFontType0C is added. Otherwise only
			// the Length1 and Metadata entries are written.
			if (CharRight.FinallyBlock)
			{
				Pars = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName, TPdfToken.SubtypeName};
				// Length1 is the raw byte count of TitlesToCut, formatted with the invariant
				// culture so no locale-specific characters enter the PDF.
				Values = new string[] { TitlesToCut.Length.ToString(CultureInfo.InvariantCulture), RedFixture.ParsePaths(byteToChar), TPdfTokens.GetString(TPdfToken.CIDFontType0CName) };
			}
			else
			{
				Pars = new TPdfToken[] { TPdfToken.Length1Name, TPdfToken.MetadataName };
                Values = new string[] { TitlesToCut.Length.ToString(CultureInfo.InvariantCulture), RedFixture.ParsePaths(byteToChar) };
            }


			// RenderLink gets the number of the length object rather than a size, because the
			// emitted size is only known after AppendHeader.
			FormatGroup.RenderLink(BaseIdentifier, EmbeddedStreams, TimeDefault, Pars, Values);
			long Previous, Next;

			// The size is measured on the writer instead of taken from the array, so it counts
			// what was actually emitted under the chosen WriteEncoding.
			Previous = BaseIdentifier.OptionValues;

			bool OldWrite;
			OldWrite = BaseIdentifier.WriteEncoding;
			// WriteEncoding is switched only for this data and restored in finally, so an
			// exception cannot leave the writer in the stream's mode.
			try
			{
				BaseIdentifier.WriteEncoding = TimeDefault;
				BaseIdentifier.AppendHeader(TitlesToCut);
			}
			finally
			{
				BaseIdentifier.WriteEncoding = OldWrite;
			}

			Next = BaseIdentifier.OptionValues;
			FormatGroup.WarnException(BaseIdentifier);
			RedFixture.SetToolTip(BaseIdentifier);

			// The length object is written after the stream object closes and holds Next -
			// Previous. For example, Previous 5000 and Next 7345 give "2345".
			RedFixture.InNamespace(NumberToLimit, BaseIdentifier, EmbeddedStreams);
			Vector.GetPattern(BaseIdentifier, (Next - Previous).ToString(CultureInfo.InvariantCulture));
			RedFixture.SetToolTip(BaseIdentifier);

			// The metadata is written last, at byteToChar, the number already referenced by the
			// Metadata entry above.
			TestOneDouble(BaseIdentifier, NumberToLimit, byteToChar, KnownTypes);
		}

		/// <summary>
		/// Writes the XMP metadata stream at Representation with Type Metadata and Subtype XML,
		/// then its length object at a newly reserved number. It follows the same
		/// measure-and-restore steps as CreateTagCache, but with WriteEncoding always false.
		/// </summary>
		private void TestOneDouble(ExitKind ConsumerSecret, Destructor ReferenceCount, int Representation, string TypeElements)
		{
			RedFixture.InNamespace(ReferenceCount, ConsumerSecret, Representation);
			int DortySid = ReferenceCount.SetStrictMode();
            FormatGroup.RenderLink(ConsumerSecret, DortySid, false, new[] { TPdfToken.TypeName, TPdfToken.SubtypeName}, new[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });

            long Previous, Next;

			Previous = ConsumerSecret.OptionValues;

			bool OldWrite;
			OldWrite = ConsumerSecret.WriteEncoding;
			try
			{
				ConsumerSecret.WriteEncoding = false;
				GetReturnee(ConsumerSecret, TypeElements);
			}
			finally
			{
				ConsumerSecret.WriteEncoding = OldWrite;
			}

			Next = ConsumerSecret.OptionValues;
			FormatGroup.WarnException(ConsumerSecret);
			RedFixture.SetToolTip(ConsumerSecret);

			RedFixture.InNamespace(ReferenceCount, ConsumerSecret, DortySid);
            Vector.GetPattern(ConsumerSecret, (Next - Previous).ToString(CultureInfo.InvariantCulture));
            RedFixture.SetToolTip(ConsumerSecret);
		}


		/// <summary>
		/// Emits the XMP body through an XmlWriter over Facility. It writes a dc block with title
		/// from NumberScanned and rights, then an xmpRights block with Marked True, Owner and
		/// UsageTerms taken from CharRight. DeleteTrigger runs only after the using block has
		/// disposed the writer.
		/// </summary>
		private void GetReturnee(ExitKind Facility, string NumberScanned)
		{
			using (System.Xml.XmlWriter xmlm = JsonLists.AfterInstall(Facility))
			{
				JsonLists.GetPropSig(xmlm);
				string pdfSchema = JsonLists.StartOf(xmlm, "dc", "http://purl.org/dc/elements/1.1/");
				JsonLists.DoSomething(NumberScanned, "title", xmlm, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", pdfSchema);
				JsonLists.DoSomething(CharRight.NameToken, "rights", xmlm, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", pdfSchema);
				// Closes the dc element opened by StartOf before the xmpRights element starts.
				xmlm.WriteEndElement();

				string pdfa = JsonLists.StartOf(xmlm, "xmpRights", "http://ns.adobe.com/xap/1.0/rights/");
				xmlm.WriteElementString("Marked", pdfa, "True");
				JsonLists.MethodSpec(CharRight.ShouldRefresh, "Owner", xmlm, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", pdfa);
				JsonLists.DoSomething(CharRight.JobName, "UsageTerms", xmlm, "http://www.w3.org/1999/02/22-rdf-syntax-ns#", pdfa);
				xmlm.WriteEndElement();
				xmlm.WriteEndElement();
				xmlm.WriteEndElement();
			}
			JsonLists.DeleteTrigger(Facility);
		}


		/// <summary>
		/// Looks up the glyph id for code CommitSequence and makes sure the map has an entry for
		/// it, adding one under the current PropertyNotSet value when it is missing. It returns the
		/// glyph id, not its new number. Without a map it returns 0 and records nothing.
		/// </summary>
		internal int GetRequestNull(int CommitSequence)
		{
			if (Token == null)
			{
				return 0;
			}

			int TypeRow = CharRight.StopEditing(CommitSequence, true);

            if (!Token.SetToken(TypeRow))
			{
                Token.AddForwarder(TypeRow, Token.PropertyNotSet, CommitSequence);
			}
			return TypeRow;
		}

		/// <summary>
		/// Returns the output number for glyph TokenId. Without a map that is TokenId itself; if
		/// the glyph is already mapped, it is the stored value. Otherwise it is the current
		/// PropertyNotSet, which is registered together with ConventionPack as the source code.
		/// </summary>
		internal int TestGet(int TokenId, int ConventionPack)
		{
			if (Token == null)
			{
				return TokenId;
			}

            if (Token.OrderAndJoint(TokenId, out int toUnicode))
			{
				return toUnicode;
			}

			int rResult = Token.PropertyNotSet;
			Token.AddForwarder(TokenId, rResult, ConventionPack);
			return rResult;
		}

		/// <summary>
		/// Needs Token, so this is only valid on a context built with MasterTable true.
		/// </summary>
		internal int GetOrdinal()
		{
			return Token.AddSetting();
		}
	}

	/// <summary>
	/// Base for embedded fonts. It reads metrics from the font data in LastRecordType, taken from
	/// the GenContext, and writes the descriptor, the font file (through GenContext) and the glyph
	/// set stream.
	/// </summary>
	internal abstract class SimpleType : MongoUrl
	{
		protected GenericImpl LastRecordType;
		protected GenContext TokenId;
		/// <summary>
		/// Used as the WriteEncoding value for the font file and glyph set streams, and passed to
		/// FormatGroup when those streams are opened.
		/// </summary>
		protected bool GetOnly;
		protected FlexCel.Core.TUIFontStyle Factorys;

		protected SimpleType(FlexCel.Core.TUIFont EndLine, int SpecificName, bool MatchLength, bool SecretColumn, GenContext Dictionary, FlexCel.Core.TUIFontStyle HeaderView, LeafNestType Cancel):
			base(EndLine, SpecificName, SecretColumn, Cancel)
		{
			GetOnly = MatchLength;
			TokenId = Dictionary;
			LastRecordType = Dictionary.CharRight;
			Factorys = HeaderView;
		}

		/// <summary>
		/// True when the font data reports FinallyBlock. It selects the AbGvAaFont3Name key and the
		/// type 0 CID subtype, instead of AbGvAaFont2Name and the type 2 subtype.
		/// </summary>
		public bool ChildRules
		{
			get { return LastRecordType != null && LastRecordType.FinallyBlock; }
		}

		/// <summary>
		/// ShowNode accepts the font only when ChildRules or this property is true.
		/// </summary>
		public bool CornerRadius
		{
			get { return LastRecordType != null && LastRecordType.BlargMinus2;}
		}

		public abstract byte[] FindMethodNode();


		/// <summary>
		/// Builds the name written after a slash: an optional fixed tag prefix, the Configuration
		/// name passed through ApplyWrappers, then a BoldItalic, Italic or Bold suffix from
		/// Factorys. The prefix is added only when both flags are true, and callers pass the subset
		/// flag as the second one. Bold together with Italic gives the single BoldItalic suffix,
		/// not Bold plus Italic.
		/// </summary>
		protected string MoveToRVA(bool StartTags, bool LockStatement)
		{
            var FontName = "/";
            if (LockStatement & StartTags) { FontName += "ABGVAA+"; }
            FontName += RgbFunction.ApplyWrappers(LastRecordType.Configuration);
			if ((Factorys & FlexCel.Core.TUIFontStyle.Italic) != 0)
			{
				if ((Factorys & FlexCel.Core.TUIFontStyle.Bold) != 0) FontName += TPdfTokens.GetString(TPdfToken.BoldItalic);
				else FontName += TPdfTokens.GetString(TPdfToken.Italic);
			}
			else if ((Factorys & FlexCel.Core.TUIFontStyle.Bold) != 0)
				FontName += TPdfTokens.GetString(TPdfToken.Bold);
            return FontName;
		}
		

		#region IFontWidths Members

		/// <summary>
		/// Each of these overrides scales a font-unit value to a 1000-unit em as value * 1000 /
		/// CanGet. For example, 1854 with CanGet 2048 gives about 905.27.
		/// </summary>
		public override double WriteLine()
		{
			return LastRecordType.RouteParam * 1000.0 / LastRecordType.CanGet;
		}

        public override double CreateValue()
		{
			return LastRecordType.HasAutoIncPK * 1000.0 / LastRecordType.CanGet;
		}

		public override double TryReadLast()
		{
			return LastRecordType.Performers * 1000.0 / LastRecordType.CanGet;
		}

		public override double RotateImage180()
		{
			return LastRecordType.AssertMessage * 1000.0 / LastRecordType.CanGet;
		}

		public override double TestHsla()
		{
			return LastRecordType.CommitStamp * 1000.0 / LastRecordType.CanGet;
		}

		public override double ObjectToString()
		{
			return LastRecordType.HasOperators * 1000.0 / LastRecordType.CanGet;
		}
		
		public override double NoSemiColon1()
		{
			return LastRecordType.FetchResponse * 1000.0 / LastRecordType.CanGet;
		}

		#endregion

		/// <summary>
		/// Writes the font descriptor object at DisplayText, then the font file and metadata
		/// through TokenId.CreateTagCache. When both IsDynamic and Latitude are true, it also
		/// writes the glyph set stream at SourceLevel with its length at ByteArray. If neither font
		/// flag is set, it throws ErrFontNotSupported before writing anything.
		/// </summary>
		protected void ShowNode(ExitKind TestLogger, int DisplayText, int SourceLevel, int ByteArray, Destructor HasInterfaces, bool IsDynamic, bool Latitude)
		{
			if (!ChildRules && !CornerRadius) PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, MethodFlags);

			RedFixture.InNamespace(HasInterfaces, TestLogger, DisplayText);

			JsonTextWriter.SetDeleteRoles(TestLogger);

			JsonTextWriter.EnableShutdown(TestLogger, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
			JsonTextWriter.ReadLeb128(TestLogger, TPdfToken.FontNameName, MoveToRVA(IsDynamic, Latitude));

			// The bounding box text comes from UnsafeError, given CanGet, and is wrapped in array
			// brackets.
			string Matrix = TPdfTokens.GetString(TPdfToken.OpenArray)
				+ LastRecordType.InternalTcpIp.UnsafeError(LastRecordType.CanGet)
				+ TPdfTokens.GetString(TPdfToken.CloseArray);
			JsonTextWriter.ReadLeb128(TestLogger, TPdfToken.FontBBoxName, Matrix);
			// Ascent, descent and cap height use the same 1000-unit scaling as the metric
			// overrides, but are rounded to integers. For example, 1854 at CanGet 2048 becomes
			// 905.
			JsonTextWriter.WithUsingScope(TestLogger, TPdfToken.FontAscentName, (int)Math.Round(LastRecordType.HasAutoIncPK * 1000.0 / LastRecordType.CanGet));
			JsonTextWriter.WithUsingScope(TestLogger, TPdfToken.FontDescentName, (int)Math.Round(LastRecordType.Performers * 1000.0 / LastRecordType.CanGet));
			JsonTextWriter.WithUsingScope(TestLogger, TPdfToken.CapHeightName, (int)Math.Round(LastRecordType.Deselect * 1000.0 / LastRecordType.CanGet));

			JsonTextWriter.ReadLeb128(TestLogger, TPdfToken.ItalicAngleName, TableJoin.CreateAllman(LastRecordType.RogueProperty));

			// StemV is written as the fixed value 80, not read from the font data.
			JsonTextWriter.WithUsingScope(TestLogger, TPdfToken.StemVName, 80);
			JsonTextWriter.WithUsingScope(TestLogger, TPdfToken.FlagsName, LastRecordType.Suspended);

			// Only dynamic fonts reference a font file. AddOverload reserves that number here,
			// which is exactly the condition CreateTagCache checks afterwards.
			if (IsDynamic)
			{
                TPdfToken StyleToIndex = ChildRules ? TPdfToken.AbGvAaFont3Name : TPdfToken.AbGvAaFont2Name;
				JsonTextWriter.ReadLeb128(TestLogger, StyleToIndex, RedFixture.ParsePaths(TokenId.AddOverload(TestLogger, HasInterfaces)));
				if (Latitude)
				{
					JsonTextWriter.ReadLeb128(TestLogger, TPdfToken.CIDSetName, RedFixture.ParsePaths(SourceLevel));
				}
			}
			JsonTextWriter.TestFindById(TestLogger);
			RedFixture.SetToolTip(TestLogger);

			// Called even when IsDynamic is false. In that case CreateTagCache returns early
			// unless some earlier AddOverload call on this context reserved the number.
			TokenId.CreateTagCache(TestLogger, HasInterfaces, GetOnly, MoveToRVA(IsDynamic, Latitude));

			if (IsDynamic & Latitude)
			{
				GetStoryboard(TestLogger, HasInterfaces, SourceLevel, ByteArray);
			}
		}


		/// <summary>
		/// Writes the FindMethodNode bit array as a stream at IsRequired and its measured length as
		/// a separate object at IsRendering. WriteEncoding is set to GetOnly for the data and
		/// restored afterwards.
		/// </summary>
		public void GetStoryboard(ExitKind DatabaseName, Destructor IntValues, int IsRequired, int IsRendering)
		{
			byte[] TitlesToCut = FindMethodNode();
			RedFixture.InNamespace(IntValues, DatabaseName, IsRequired);
			FormatGroup.UploadFields(DatabaseName, IsRendering, GetOnly);

			long Previous, Next;

			Previous = DatabaseName.OptionValues;

			bool OldWrite;
			OldWrite = DatabaseName.WriteEncoding;
			try
			{
				DatabaseName.WriteEncoding = GetOnly;
				DatabaseName.AppendHeader(TitlesToCut);
			}
			finally
			{
				DatabaseName.WriteEncoding = OldWrite;
			}

			Next = DatabaseName.OptionValues;
			FormatGroup.WarnException(DatabaseName);
			RedFixture.SetToolTip(DatabaseName);

			RedFixture.InNamespace(IntValues, DatabaseName, IsRendering);
			Vector.GetPattern(DatabaseName, (Next - Previous).ToString(CultureInfo.InvariantCulture));
			RedFixture.SetToolTip(DatabaseName);
		}


		/// <summary>
		/// Finds the font that covers code CallLocation. It returns this font if its data has the
		/// code; otherwise it asks the fallback at level WholeSalePrice, which searches on with the
		/// level raised by one. It returns null when the chain ends without a match.
		/// </summary>
		public override MongoUrl GetMantissa(int CallLocation, int WholeSalePrice)
		{
			if (LastRecordType.GetFooterBytes(CallLocation)) return this;
			MongoUrl f = GetDefinition(WholeSalePrice);
			if (f != null) return f.GetMantissa(CallLocation, WholeSalePrice + 1);
			return null;
		}

	}

	/// <summary>
	/// Embedded font written as a composite font with the Identity-H encoding: a Type0 object, one
	/// descendant font object, a ToUnicode stream and the descriptor from SimpleType. Each glyph in
	/// encoded text takes two bytes.
	/// </summary>
	internal class DoubleClass : SimpleType
	{
		/// <summary>
		/// Unicode mapping that LogProc uses when TokenId has no Token.
		/// </summary>
		private ObjectDef DefaultValue;
		/// <summary>
		/// Object numbers reserved by CastToInt: Builders for the descriptor, Router for the
		/// descendant font, PortCount for the ToUnicode stream and AllVersion for its length.
		/// XapUri and StdOut hold the glyph set stream and its length, for subsets only. A value of
		/// 0 or less means not yet reserved.
		/// </summary>
		private int Builders, Router, PortCount, AllVersion, XapUri, StdOut;
		/// <summary>
		/// Collects the widths of recorded glyphs, written later as DW and W.
		/// </summary>
		private BranchingType VS2010Solution;
		/// <summary>
		/// True for TFontSubset.Subset. It adds the name prefix and the glyph set stream.
		/// </summary>
		private bool File1Contents;

		public DoubleClass(FlexCel.Core.TUIFont EmitEnabled, int DockItem, TFontSubset VisibleFlag, bool Substring, bool ModelResult, GenContext StagedEvents, FlexCel.Core.TUIFontStyle Dynamic, LeafNestType Configurates) 
			:base(EmitEnabled, DockItem, Substring, ModelResult, StagedEvents, Dynamic, Configurates)
		{
			VS2010Solution = new BranchingType();
			DefaultValue = new ObjectDef();
			File1Contents = VisibleFlag == TFontSubset.Subset;
		}

		private static string LoadVimRc2()
		{
            return TPdfTokens.GetString(TPdfToken.IdentityHName);
		}

		/// <summary>
		/// Stores Firstname as two bytes, high byte first, at AsObjectId. For example, 0x1234
		/// becomes 0x12, 0x34. Bits above the low 16 are dropped by the byte casts, and the array
		/// needs room at AsObjectId + 1.
		/// </summary>
		internal static void Substitute5(byte[] AllEvents, int AsObjectId, int Firstname)
		{
			AllEvents[AsObjectId + 1] = (byte)(Firstname);
			AllEvents[AsObjectId] = (byte)(Firstname >> 8);
        }

		/// <summary>
		/// Encodes text as two bytes per glyph, using the number TestGet gives for each glyph id.
		/// The buffer starts at two bytes per char, but a two-char unit reported by LogOnAsync
		/// still yields only two bytes, so the array is trimmed. For example, a 3-char string
		/// holding one such unit allocates 6 bytes, uses 4 and is resized to 4.
		/// </summary>
		internal override byte[] GetIndent(string SwitchToken)
		{
			byte[] np = new byte[2 * SwitchToken.Length];
			int index = 0, point = 0;
			while (index < SwitchToken.Length)
			{
                if (Core.NancyViewData.LogOnAsync(SwitchToken, index))
				{
					int UnicodeChar = Core.NancyViewData.ParseOption(SwitchToken, index);

					int Pos = LastRecordType.StopEditing(UnicodeChar, true);
					Substitute5(np, point, TokenId.TestGet(Pos, UnicodeChar));
					point += 2;
					index += 2;
				}
				else
				{
					int Pos = LastRecordType.StopEditing(SwitchToken[index], true);
					Substitute5(np, point, TokenId.TestGet(Pos, SwitchToken[index]));
					point += 2;
					index++;
				}
			}
			if (point < np.Length) Array.Resize(ref np, point);
			return np;
		}

		/// <summary>
		/// Sums the width of a string. Chars for which CheckNode is true add nothing. Codes that a
		/// different fallback font covers add that font's width for the DoFlush text. The rest are
		/// looked up as glyph ids in this font and measured together by CreateWriter. Consider
		/// marks the indices already handled, whose ids are set to 0.
		/// </summary>
		public override double OnResponse(string Expires)
		{
            double TesterRole = 0;
            var IDList = new int[Expires.Length];
            var Consider = new bool[Expires.Length];

            for (int LogError = 0; LogError < IDList.Length; LogError++)
            {
                Boolean isValidate = FlexCel.Core.NancyViewData.CheckNode(Expires, LogError);
                if (isValidate)
                {
                    Consider[LogError] = true;
                    IDList[LogError] = 0;
                }
                else
                {
                    int GetProtocol = Core.NancyViewData.ParseOption(Expires, LogError);
                    MongoUrl GetProject = GetMantissa(GetProtocol, 0);
                    // A null result, or this font itself, means the glyph id is taken from this
                    // font.
                    if (!ReferenceEquals(GetProject, this) && GetProject != null)
                    {
                        TesterRole += GetProject.OnResponse(Core.NancyViewData.DoFlush(GetProtocol));
                        Consider[LogError] = true;
                        IDList[LogError] = 0;
                    }
                    else
                    {
                        IDList[LogError] = LastRecordType.StopEditing(GetProtocol, true);
                    }
                }
            }

            TesterRole += LastRecordType.CreateWriter(IDList, Consider);
            return TesterRole;
		}

		/// <summary>
		/// Maps each char to a glyph id with the false flag, one id per char with no two-char
		/// handling, and lets MinCapacity build the result.
		/// </summary>
		public override SimpleConstant[] InsertOrMerge(string Identifier)
		{
			int[] ids = new int[Identifier.Length];

			for (int DateTime = 0; DateTime < ids.Length; DateTime++)
			{
				ids[DateTime] = LastRecordType.StopEditing(Identifier[DateTime], false);
			}
			return LastRecordType.MinCapacity(Identifier, ids);
		}

		/// <summary>
		/// Reserves object numbers once, after the base reservation. The order Builders, Router,
		/// PortCount, AllVersion, then XapUri and StdOut for subsets, decides which number each
		/// object gets. Repeat calls keep the first numbers because Builders is then positive.
		/// </summary>
		public override void CastToInt(ExitKind NotAString, Destructor RunCommandFunc)
		{
			base.CastToInt(NotAString, RunCommandFunc);
			if (Builders <= 0)
			{
				Builders = RunCommandFunc.SetStrictMode();
				Router = RunCommandFunc.SetStrictMode();
				PortCount = RunCommandFunc.SetStrictMode();
				AllVersion = RunCommandFunc.SetStrictMode();
				if (File1Contents)
				{
					XapUri = RunCommandFunc.SetStrictMode();
					StdOut = RunCommandFunc.SetStrictMode();
				}
			}
		}

		/// <summary>
		/// Writes the default width DW and the width array W from the collected glyph widths.
		/// </summary>
		private void WindowClosing(ExitKind CartSuppliers)
		{
			JsonTextWriter.WithUsingScope(CartSuppliers, TPdfToken.DWName, VS2010Solution.GetArgArray());
			JsonTextWriter.ReadLeb128(CartSuppliers, TPdfToken.WName, VS2010Solution.ToBigInt());
		}

		/// <summary>
		/// Writes the Type0 font at SubSub, pointing to the descendant at Router and the ToUnicode
		/// stream at PortCount. Next comes the descendant with CIDSystemInfo, CIDToGIDMap, widths
		/// and a descriptor reference at Builders. The ToUnicode stream follows, and finally the
		/// descriptor through ShowNode. This depends on CastToInt having reserved these numbers.
		/// </summary>
		public override void CalculateSizes(ExitKind ModelBinders, Destructor CreatedOnUtc)
		{
			RedFixture.InNamespace(CreatedOnUtc, ModelBinders, SubSub);

			JsonTextWriter.SetDeleteRoles(ModelBinders);

			JsonTextWriter.EnableShutdown(ModelBinders, TPdfToken.TypeName, TPdfToken.FontName);
			JsonTextWriter.EnableShutdown(ModelBinders, TPdfToken.SubtypeName, TPdfToken.Type0Name);
			JsonTextWriter.ReadLeb128(ModelBinders, TPdfToken.BaseFontName, MoveToRVA(true, File1Contents));
			JsonTextWriter.ReadLeb128(ModelBinders, TPdfToken.EncodingName, LoadVimRc2());
			JsonTextWriter.ReadLeb128(ModelBinders, TPdfToken.DescendantFontsName, TPdfTokens.GetString(TPdfToken.OpenArray) + RedFixture.ParsePaths(Router)+ TPdfTokens.GetString(TPdfToken.CloseArray));
			JsonTextWriter.ReadLeb128(ModelBinders, TPdfToken.ToUnicodeName, RedFixture.ParsePaths(PortCount));
			JsonTextWriter.TestFindById(ModelBinders);
			RedFixture.SetToolTip(ModelBinders);

			RedFixture.InNamespace(CreatedOnUtc, ModelBinders, Router);
			JsonTextWriter.SetDeleteRoles(ModelBinders);

			JsonTextWriter.EnableShutdown(ModelBinders, TPdfToken.TypeName, TPdfToken.FontName);
            TPdfToken SubTypeName = ChildRules ? TPdfToken.AbGvAaFontCidFontType0Name : TPdfToken.AbGvAaFontCidFontType2Name;
			JsonTextWriter.EnableShutdown(ModelBinders, TPdfToken.SubtypeName, SubTypeName);
			JsonTextWriter.ReadLeb128(ModelBinders, TPdfToken.BaseFontName, MoveToRVA(true, File1Contents));
			// CIDSystemInfo and CIDToGIDMap are written as preformatted text from TPdfTokens, not
			// through key-value calls.
			Vector.GetPattern(ModelBinders, TPdfTokens.GetString(TPdfToken.CIDSystemInfo));
			Vector.GetPattern(ModelBinders, TPdfTokens.GetString(TPdfToken.CIDToGIDMap));
			WindowClosing(ModelBinders);

			JsonTextWriter.ReadLeb128(ModelBinders, TPdfToken.FontDescriptorName, RedFixture.ParsePaths(Builders));

			JsonTextWriter.TestFindById(ModelBinders);
			RedFixture.SetToolTip(ModelBinders);

			ModelBinders.InPlaceDivRem(CreatedOnUtc);

			TestApply(ModelBinders, CreatedOnUtc);
			// IsDynamic is passed as true, so the descriptor always references a font file; the
			// glyph set follows only for subsets.
			ShowNode(ModelBinders, Builders, XapUri, StdOut, CreatedOnUtc, true, File1Contents);
		}

		/// <summary>
		/// Writes the ToUnicode stream at PortCount with its length at AllVersion, measured over
		/// the bytes LogProc emits.
		/// </summary>
		private void TestApply(ExitKind Schedule, Destructor IsPartialOnly)
		{
			RedFixture.InNamespace(IsPartialOnly, Schedule, PortCount);
			FormatGroup.UploadFields(Schedule, AllVersion, GetOnly);

			long Previous, Next;

			Previous = Schedule.OptionValues;

			bool OldWrite;
			OldWrite = Schedule.WriteEncoding;
			try
			{
				Schedule.WriteEncoding = GetOnly;
				LogProc(Schedule);
			}
			finally
			{
				Schedule.WriteEncoding = OldWrite;
			}

			Next = Schedule.OptionValues;
			FormatGroup.WarnException(Schedule);
			RedFixture.SetToolTip(Schedule);

			RedFixture.InNamespace(IsPartialOnly, Schedule, AllVersion);
			Vector.GetPattern(Schedule, (Next - Previous).ToString(CultureInfo.InvariantCulture));
			RedFixture.SetToolTip(Schedule);
		}

		

		/// <summary>
		/// Writes a fixed header, the mapping body and a fixed trailer. Carriage returns are
		/// removed from both fixed parts, so those parts contain only line feeds. The body comes
		/// from Token when glyphs are renumbered and from DefaultValue otherwise.
		/// </summary>
		private void LogProc(ExitKind ExtraParsers)
		{
			string OutToUnicode = TPdfTokens.GetString(TPdfToken.ToUnicodeData).Replace("\r", "");
			Vector.GetPattern(ExtraParsers, OutToUnicode);
			if (TokenId.Token == null) Vector.GetPattern(ExtraParsers, DefaultValue.AsDeleteRight());
			else Vector.GetPattern(ExtraParsers, TokenId.Token.SetHeaders.AsDeleteRight());
			OutToUnicode = TPdfTokens.GetString(TPdfToken.ToUnicodeData2).Replace("\r", "");
			Vector.GetPattern(ExtraParsers, OutToUnicode);
		}

		/// <summary>
		/// Builds a bit set with the first PropertyNotSet bits on, most significant bit first. For
		/// example, 10 gives two bytes: 255, then 255 &lt;&lt; 6 cast to byte, which is 0xC0, for 8
		/// + 2 bits. A value of 8 gives the single byte 255. This needs TokenId.Token.
		/// </summary>
		public override byte[] FindMethodNode()
		{
			byte[] FontMap = new byte[(TokenId.Token.PropertyNotSet - 1) / 8 + 1];
			for (int i = 0; i < FontMap.Length - 1; i++)
				FontMap[i] = 255;
			int tx = (TokenId.Token.PropertyNotSet - 1) % 8 + 1;
			FontMap[FontMap.Length - 1] = (byte)(255 << (8 - tx));

			return FontMap;
		}

		/// <summary>
		/// Records code FirstChild as used. If this font lacks it, the fallback at level IsLcid is
		/// tried first, and a true result ends the call. Otherwise the top level (IsLcid 0) records
		/// the code in this font anyway, adding its width and mapping, while deeper levels record
		/// only glyphs they have. Returns whether this font itself has the glyph.
		/// </summary>
		public override bool OnClick(int FirstChild, int IsLcid)
		{
			bool WriteByteN = LastRecordType.GetFooterBytes(FirstChild);
			if (!WriteByteN)
			{
				MongoUrl LowSurrogate = GetDefinition(IsLcid);
				if (LowSurrogate != null && LowSurrogate.OnClick(FirstChild, IsLcid + 1)) return true;
			}

			if (WriteByteN || IsLcid == 0)
			{
				int Pos = LastRecordType.StopEditing(FirstChild, true);
				int toUnicode = TokenId.TestGet(Pos, FirstChild);
				// The renumbered glyph is cast to char, so numbers above 0xFFFF keep only their
				// low 16 bits in the width entry.
				VS2010Solution.ProcessType((char)toUnicode, LastRecordType.ArglistCall(Pos));
				DefaultValue.MakePrimitive(toUnicode, FirstChild);
 			}

			return WriteByteN;
		}

		/// <summary>
		/// Records every code of the text at level 0, treating a two-char unit as one code when
		/// LogOnAsync reports it.
		/// </summary>
		public override void Get2CDigit(string LocalTime)
		{
			for (int FontAtom = 0; FontAtom < LocalTime.Length; )
			{
	            if (Core.NancyViewData.LogOnAsync(LocalTime, FontAtom))
	            {
		            OnClick(Core.NancyViewData.ParseOption(LocalTime, FontAtom), 0);
					FontAtom += 2;
	            }
				else
				{
					OnClick(LocalTime[FontAtom], 0);
					FontAtom++;
				}
			}
		}
	}

	/// <summary>
	/// Standard font that is not embedded. The constructor picks one of four families (symbol,
	/// serif, fixed or the default), and the name, metrics and width data all follow from that
	/// choice. Output is a Type1 font with WinAnsiEncoding and no descriptor.
	/// </summary>
	internal class AbortException : MongoUrl
	{
		private ArraySpecifier IsLifted;
		private int[] BeginObject;
		private PausedReason RequestHandler;

		public AbortException(FlexCel.Core.TUIFont SomeOtherParam, int AppGuid, bool ThisParam, LeafNestType EnableRunAs) : base (SomeOtherParam, AppGuid, ThisParam, EnableRunAs)
		{
			// The name is stripped of spaces, uppercased and wrapped in semicolons, so it only
			// matches entries bounded by semicolons. For example, "Times New Roman" is searched as
			// ";TIMESNEWROMAN;".
			string PDFFont = ";" + SomeOtherParam.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";";

			// Checked in order symbol, serif, fixed; a name found in none of them gets the
			// PsHelvetica family.
			if(TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(PDFFont, StringComparison.Ordinal) >= 0)
			{
                InnerBehavior = TPdfTokens.GetString(TPdfToken.PsSymbol);
				IsLifted = ArraySpecifier.CatchingUp;
			}
			else if(TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(PDFFont, StringComparison.Ordinal) >= 0)
			{
                InnerBehavior = TPdfTokens.GetString(TPdfToken.PsTimes);
				IsLifted = ArraySpecifier.StartTimeOfDay;
			}
			else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(PDFFont, StringComparison.Ordinal) >= 0)
			{
                InnerBehavior = TPdfTokens.GetString(TPdfToken.PsCourier);
				IsLifted = ArraySpecifier.MdAbstract;
			}
			else 
			{
                InnerBehavior = TPdfTokens.GetString(TPdfToken.PsHelvetica);
				IsLifted = ArraySpecifier.FindConditions;
			}

			// Per-family data from CV_LVARFLAGS used by OnResponse. RequestHandler is built only
			// when Indices is set and is otherwise left null for the ColorPair calls.
			BeginObject = CV_LVARFLAGS.GetBundles(IsLifted, CloudSetup);

			if (Indices) RequestHandler = CV_LVARFLAGS.CreateFrom(IsLifted, CloudSetup);
		}

		/// <summary>
		/// Fixed metrics for the four families, indexed by (int)IsLifted, so every ArraySpecifier
		/// value chosen above must fall in 0..3. They back the same overrides that SimpleType
		/// computes from font data.
		/// </summary>
		static readonly int[] CchBuffer= new int[]{683, 718, 693, 629};

		static readonly int[] Decrement = new int[]{217, 207, 216, 157};

		static readonly int[] ModifierRole = new int[]{-100, -100, -100, -100};

		static readonly int[] PrepareTimeout = new int[]{50, 50, 50, 50};

		static readonly int[] Matcher = new int[]{150, 150, 150, 150};

		/// <summary>
		/// One byte per char, as encoded by ReadNextNoSeek.
		/// </summary>
		internal override byte[] GetIndent(string IsInt64)
		{
            return FlexCel.Core.NancyViewData.ReadNextNoSeek(IsInt64);
		}

		/// <summary>
		/// Builds the base font name: a slash, the family, then a style suffix. Only the PsTimes
		/// family uses PsItalic, PsBoldItalic and PsRoman for plain text; the others use Oblique
		/// forms and add no suffix when plain. The Compare starts at index 1 to skip the slash, and
		/// it stops at the shorter substring, so the test is InnerBehavior equal to PsTimes under
		/// the current culture.
		/// </summary>
		private string FindTypeMember()
		{
            string toUnicode = "/" + InnerBehavior;

            if (String.Compare(toUnicode, 1, TPdfTokens.GetString(TPdfToken.PsTimes), 0, toUnicode.Length, StringComparison.CurrentCulture) == 0)
			{
				if ((CloudSetup & FlexCel.Core.TUIFontStyle.Italic) != 0)
				{
					if ((CloudSetup & FlexCel.Core.TUIFontStyle.Bold) != 0) toUnicode += TPdfTokens.GetString(TPdfToken.PsBoldItalic);
					else toUnicode += TPdfTokens.GetString(TPdfToken.PsItalic);
				}
				else if ((CloudSetup & FlexCel.Core.TUIFontStyle.Bold) != 0)
					toUnicode += TPdfTokens.GetString(TPdfToken.PsBold);
				else toUnicode += TPdfTokens.GetString(TPdfToken.PsRoman);

			}
			else
			{
				if ((CloudSetup & FlexCel.Core.TUIFontStyle.Italic) != 0)
				{
					if ((CloudSetup & FlexCel.Core.TUIFontStyle.Bold) != 0) toUnicode += TPdfTokens.GetString(TPdfToken.PsBoldOblique);
					else toUnicode += TPdfTokens.GetString(TPdfToken.PsOblique);
				}
				else if ((CloudSetup & FlexCel.Core.TUIFontStyle.Bold) != 0)
					toUnicode += TPdfTokens.GetString(TPdfToken.PsBold);
			}

			return toUnicode;
		}
		
		private static string VeryMagic2()
		{
            return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}


		/// <summary>
		/// Coverage is decided by RenderString on the code alone, not from font data. Uncovered
		/// codes go down the fallback chain as in SimpleType.
		/// </summary>
		public override MongoUrl GetMantissa(int Fragment, int IsComment)
		{
			if (Core.NancyViewData.RenderString(Fragment)) return this;
			MongoUrl f = GetDefinition(IsComment);
			if (f != null) return f.GetMantissa(Fragment, IsComment + 1);
			return null;
		}


		/// <summary>
		/// Encodes the text to single bytes and passes each byte value as a code to ReadOperator,
		/// with 1000 as the scale.
		/// </summary>
		public override SimpleConstant[] InsertOrMerge(string MaximumLength)
		{
            byte[] original = FlexCel.Core.NancyViewData.ReadNextNoSeek(MaximumLength);
			int[] Units = new int[original.Length];
			for (int i = 0; i < MaximumLength.Length; i++)
			{
				Units[i] = original[i];
			}
			return ColorPair.ReadOperator(MaximumLength, Units, RequestHandler, 1000d);
		}

		/// <summary>
		/// Measures the encoded bytes with AsInt64, using BeginObject and RequestHandler. Consider
		/// is passed with every entry false.
		/// </summary>
		public override double OnResponse(string WatermarkText)
		{
            byte[] original = FlexCel.Core.NancyViewData.ReadNextNoSeek(WatermarkText);
			int[] Units = new int[original.Length];
			bool[] Consider = new bool[original.Length];

            for (int i = 0; i < WatermarkText.Length; i++)
            {
                Units[i] = original[i];
            }

			return ColorPair.AsInt64(Units, BeginObject, RequestHandler, 1000d, Consider);
		}

		#region IFontWidths Members

		public override double WriteLine()
		{
			return Matcher[(int)IsLifted];
		}

        public override double CreateValue()
		{
			return CchBuffer[(int)IsLifted];
		}

		public override double TryReadLast()
		{
			return Decrement[(int)IsLifted];
		}

		public override double RotateImage180()
		{
			return ModifierRole[(int)IsLifted];
		}

		public override double TestHsla()
		{
			return PrepareTimeout[(int)IsLifted];
		}

		/// <summary>
		/// The fixed tables have no values for these two slots, so both return 0.
		/// </summary>
		public override double ObjectToString()
		{
			return 0;
		}

		public override double NoSemiColon1()
		{
			return 0;
		}

		#endregion


		/// <summary>
		/// Writes one font object at SubSub holding Type, Subtype Type1, BaseFont and Encoding. No
		/// descriptor, width list or stream is written.
		/// </summary>
		public override void CalculateSizes(ExitKind EventLog, Destructor BaseDirectory)
		{
			RedFixture.InNamespace(BaseDirectory, EventLog, SubSub);

			JsonTextWriter.SetDeleteRoles(EventLog);

			JsonTextWriter.EnableShutdown(EventLog, TPdfToken.TypeName, TPdfToken.FontName);
			JsonTextWriter.EnableShutdown(EventLog, TPdfToken.SubtypeName, TPdfToken.Type1Name);
			JsonTextWriter.ReadLeb128(EventLog, TPdfToken.BaseFontName, FindTypeMember());
			JsonTextWriter.ReadLeb128(EventLog, TPdfToken.EncodingName, VeryMagic2());
			JsonTextWriter.TestFindById(EventLog);
			RedFixture.SetToolTip(EventLog);
		}

		/// <summary>
		/// Nothing is tracked per glyph for this font, so OnClick reports false and Get2CDigit does
		/// nothing.
		/// </summary>
		public override bool OnClick(int Converters, int Person)
		{
			return false;
		}

		public override void Get2CDigit(string Flushes)
		{

		}
	}

	/// <summary>
	/// Base for an object written at one lazily reserved number. LogError reserves the number,
	/// GetSetting1 opens the object and its dictionary, and CompareBinary closes both; subclasses
	/// write the body in GetLastLine1.
	/// </summary>
	internal abstract class JReMatcher: JsonTextWriter
	{
		/// <summary>
		/// Stays -1 until LogError reserves the number; calling GetSetting1 before that would use
		/// -1.
		/// </summary>
		private int Counts = -1;

		internal JReMatcher()
		{ }

		/// <summary>
		/// With RegistrantName true it returns -1 and reserves nothing. Otherwise it reserves a
		/// number once and returns that same number on later calls.
		/// </summary>
		internal virtual int LogError(ExitKind JobHasFired, Destructor CustomMapper, bool RegistrantName)
		{
			if (RegistrantName) return -1;

			if (Counts < 0)
			{
				Counts = CustomMapper.SetStrictMode();
			}

			return Counts;
		}

		internal abstract void GetLastLine1(ExitKind ResponseLength, Destructor BuilderStack, JContainer FirstExtent);

		protected void GetSetting1(ExitKind SampleSize, Destructor StartLocation)
		{
			RedFixture.InNamespace(StartLocation, SampleSize, Counts);
			JsonTextWriter.SetDeleteRoles(SampleSize);
		}

		/// <summary>
		/// ReadState is not used.
		/// </summary>
		protected static void CompareBinary(ExitKind ActiveEvals, Destructor ReadState)
		{
			JsonTextWriter.TestFindById(ActiveEvals);
			RedFixture.SetToolTip(ActiveEvals);
		}

		/// <summary>
		/// Empty by default; subclasses may override it.
		/// </summary>
		internal virtual void SetVersion(ExitKind SeatInfoId)
		{
		}
	}
}
