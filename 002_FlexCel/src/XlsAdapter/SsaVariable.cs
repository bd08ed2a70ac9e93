/*
 * Reads a spreadsheet package, a zip archive of XML parts linked by relationships, one part at a
 * time through a forward-only XmlReader. The constructor checks the stream and, if PropertyChain
 * accepts it, transforms it first. It then finds the main document through the package
 * relationships. Each Open-style method closes the current reader and part before opening the next
 * part, found by relationship type, id or path. TestPullTwice and AddUndefine save and restore the
 * current part so a related part can be read inside it. GetUsername walks elements and resolves
 * markup-compatibility AlternateContent blocks, choosing a branch by the format level held on a
 * stack.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using FlexCel.Core;
using System.Xml;
using FlexCel.XlsAdapter.MsExcel;

#pragma warning disable 162 

namespace FlexCel.XlsAdapter
{
	#region SSATED

	/// <summary>
	/// Owns the archive helper, the current reader and part, every saved reader, and any
	/// transformed stream, and releases them all in Dispose.
	/// </summary>
	internal class SsaVariable : SomeEndpoint, IDisposable
	{
		/// <summary>
		/// Current part. Assign it through MaxSideLength so the previous part is disposed.
		/// </summary>
		private ExpandCssUrls DbPathDefault;
		/// <summary>
		/// Archive helper over the package stream. It stays null when the constructor returns early
		/// after a failed signature check.
		/// </summary>
		private ThreadIDHelper ChunkLower;
		/// <summary>
		/// Reader over the current part. Null when no part is open, which NewItems and
		/// TranslateLast treat as already finished.
		/// </summary>
		private XmlReader RootVisualImpl;
		private XmlReaderSettings TfEofPosition;
		/// <summary>
		/// Saved reader, part and default namespace for each nested part opened by ValidateEnd.
		/// Pushed by TestPullTwice and popped by AddUndefine.
		/// </summary>
		private Stack<CategoryDto> OffTarget;
		/// <summary>
		/// Earlier values of UseSsl, pushed by DefineConstant and restored by JsonBody.
		/// </summary>
		private Stack<TExcelFileFormat> BoolObjN = new Stack<TExcelFileFormat>();
		/// <summary>
		/// Name placed in missing-part reports. Set to an empty string when null is passed in.
		/// </summary>
		private string CbLines;

		/// <summary>
		/// Set when the signature check fails. The instance is then left without an archive.
		/// </summary>
		internal bool CantAutoHide;
		/// <summary>
		/// Namespace of the current part. Test2x1x0 drops the namespace from names in it.
		/// </summary>
		internal string LastUpdated;
		/// <summary>
		/// Path of the main document part found through the package relationships.
		/// </summary>
		private string Generic;
		private TExcelFileErrorActions EnvVar2Value;
		private bool FieldPtr;
		/// <summary>
		/// Transformed stream built by the constructor. This instance owns it and disposes it.
		/// </summary>
		private Stream LastCheckin;
		/// <summary>
		/// Format level that decides which AlternateContent Choice namespaces NotifyClosed accepts.
		/// </summary>
		private TExcelFileFormat UseSsl = TExcelFileFormat.v2007;

		internal CV_Line TcpEnvelope;
		/// <summary>
		/// Called with the local name of each node skipped while leaving an AlternateContent block.
		/// </summary>
		internal Action<string> PageBlob;
		/// <summary>
		/// Namespace for each AlternateContent branch entered: an empty string for Fallback, the
		/// Requires namespace for Choice.
		/// </summary>
		private Stack<string> AstNamespaces = new Stack<string>();
		/// <summary>
		/// How many AlternateContent branches are open right now. GetUsername reports the file
		/// invalid beyond 100.
		/// </summary>
		private int OrderByClause;

		/// <summary>
		/// Signature compared with the first bytes of the stream when the constructor is asked to
		/// check it.
		/// </summary>
		private static readonly byte[] UriRegex = new byte[] {0x50, 0x4B, 0x3, 0x4}; //PK34

		/// <summary>
		/// Reads the stream directly as one XML document, with no archive and no main part.
		/// CloseInput is false, so the caller keeps ownership of the stream.
		/// </summary>
		private SsaVariable(Stream GlobalLock, bool AsBsonMaxKey): base(MiscExtensions.UpdateLevels(AsBsonMaxKey))
		{
				TfEofPosition = new XmlReaderSettings();
				TfEofPosition.IgnoreWhitespace = false;
				TfEofPosition.CloseInput = false;
				RootVisualImpl = XmlReader.Create(GlobalLock, TfEofPosition);
		}


		internal static SsaVariable ModulusTest(Stream EntireSurface, bool AssertMessage)
		{
			return new SsaVariable(EntireSurface, AssertMessage);
		}

		/// <summary>
		/// Opens a package. If PropertyChain.PossibleNames accepts the stream, it is rebuilt with
		/// PreProcessLine, which needs IsVerbatim, and the stream is rewound to its starting
		/// position for the caller. With ControllerType set, the first bytes are compared with
		/// UriRegex. A mismatch sets CantAutoHide and returns before the archive and the saved-part
		/// stack exist. With LogDate set, the main part is looked up under the transitional
		/// relationship type and then the strict one. Truncated tells the caller which one matched.
		/// </summary>
		internal SsaVariable(Stream TimeAcquiring, bool ControllerType, CV_Line IsVerbatim, string FirstSegment, TExcelFileErrorActions IsFinal, bool BeginRegexType, bool LogDate, ref bool Truncated): base(MiscExtensions.UpdateLevels(false))
		{
			EnvVar2Value = IsFinal;
			FieldPtr = BeginRegexType;
			CbLines = FirstSegment;
			if (CbLines == null) CbLines = string.Empty;

			TcpEnvelope = IsVerbatim;
			// The transformed stream starts at 0, so OriginalPos is reset there later for the
			// signature rewind.
			long OriginalPos = TimeAcquiring.Position;
			Stream PreProcessedStream = TimeAcquiring;
			if (PropertyChain.PossibleNames(TimeAcquiring))
			{
				TimeAcquiring.Position = OriginalPos;
				if (IsVerbatim == null)
				{
					NancyViewData.TestFind(XlsErr.ErrInvalidPassword);
				}
				PreProcessedStream = PropertyChain.PreProcessLine(TimeAcquiring,  IsVerbatim);
				LastCheckin = PreProcessedStream;
				TimeAcquiring.Position = OriginalPos;
				OriginalPos = 0;
			}
			if (ControllerType)
			{
				byte[] MagicBytes = new byte[UriRegex.Length];
				PreProcessedStream.Read(MagicBytes, 0, MagicBytes.Length);
				// Rewind after the signature read so the archive helper sees the whole stream.
				PreProcessedStream.Position = OriginalPos;
				if (!ReadCacheStats.WhenEqualTest(MagicBytes, UriRegex))
				{
					CantAutoHide = true;
					return;
				}
			}

			ChunkLower = new ThreadIDHelper(PreProcessedStream);

			if (LogDate)
			{
				Generic = BothWays("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument");
				if (Generic == null)
				{
					Generic = BothWays("http://purl.oclc.org/ooxml/officeDocument/relationships/officeDocument");
					if (Generic != null)
					{
						// A strict-only package switches XrdsNamespace to the strict name set for
						// every later lookup.
						Truncated = true;
						XrdsNamespace = MiscExtensions.UpdateLevels(true);
					}
				}
				else Truncated = false;

				// Neither relationship type produced a main part, so the package is reported
				// invalid.
				if (Generic == null) NancyViewData.TestFind(XlsErr.ErrExcelInvalid);

			}
				TfEofPosition = new XmlReaderSettings();
				TfEofPosition.IgnoreWhitespace = false;

			OffTarget = new Stack<CategoryDto>();
		}

		/// <summary>
		/// Setting a new part disposes the old one first. TestPullTwice writes the field directly
		/// so that the saved part stays alive.
		/// </summary>
		private ExpandCssUrls MaxSideLength
		{
			get {return DbPathDefault;}
			set 
			{
				if (DbPathDefault != null)
					((IDisposable)DbPathDefault).Dispose();
				DbPathDefault = value;
			}
		}

		/// <summary>
		/// Path of the package-level relationship target for the given type, or null when there is
		/// none.
		/// </summary>
		private string BothWays(string ContainerName)
		{
			string Service = ChunkLower.ParseUnicode(ContainerName);
			if (Service == null) return null;
			return Service;
		}

		/// <summary>
		/// Resolved target paths of every relationship of the given type from the current part, in
		/// the order IsUTF8 returns them.
		/// </summary>
		internal List<string> ReadAcceptType(string IncludeOutput)
		{
			List<string> Contents = new List<string>();
			foreach (CsrfToken rel in MaxSideLength.IsUTF8(IncludeOutput))
			{
				Contents.Add(CacheMidpoints(MaxSideLength.Second, rel.ConstantsVar));
			}
			return Contents;
		}

		/// <summary>
		/// Opens the main part as the current part with the default namespace. ContainerType is
		/// true for the two macro-enabled content types. Succeeded is true for the two template
		/// content types; the macro-enabled template sets both.
		/// </summary>
		internal void ApplyDefaults(out bool ContainerType, out bool Succeeded)
		{
			MaxSideLength = ChunkLower.TestDeepClone(Generic.ToString());
			ContainerType =   MaxSideLength.ValueTwo == "application/vnd.ms-excel.sheet.macroEnabled.main+xml" || MaxSideLength.ValueTwo ==  "application/vnd.ms-excel.template.macroEnabled.main+xml";
			Succeeded =  MaxSideLength.ValueTwo == "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml" || MaxSideLength.ValueTwo == "application/vnd.ms-excel.template.macroEnabled.main+xml";

			if (RootVisualImpl != null) RootVisualImpl.Close();
				RootVisualImpl = XmlReader.Create(MaxSideLength.WriteConstant(), TfEofPosition);
				LastUpdated = XrdsNamespace.Blogger;
		}

		/// <summary>
		/// Replaces the current part with the first target of the given relationship type from the
		/// main part. If there is none, the reader and part stay null, so NewItems reports true.
		/// </summary>
		private void SerializeUTC(string Secondaries, string ConsumedData)
		{
			if (RootVisualImpl != null) RootVisualImpl.Close ();
			RootVisualImpl = null;
			MaxSideLength = null;
			CsrfToken[] rels = ChunkLower.ApplyCookies(Generic.ToString(), Secondaries);

			foreach (CsrfToken rel in rels)
			{
				string path = CacheMidpoints(Generic.ToString(), rel.ConstantsVar);
				MaxSideLength = ChunkLower.TestDeepClone(path);
                RootVisualImpl = XmlReader.Create(MaxSideLength.WriteConstant(), TfEofPosition);
                LastUpdated = ConsumedData;
                return;
			}
		}

		/// <summary>
		/// True only if the main part has a relationship of this type and the first such target
		/// exists in the archive.
		/// </summary>
		private bool CheckNotNull(string DateTimeN)
		{
			CsrfToken[] rels = ChunkLower.ApplyCookies(Generic.ToString(), DateTimeN);

			foreach (CsrfToken rel in rels)
			{
				string path = CacheMidpoints(Generic.ToString(), rel.ConstantsVar);
				return ChunkLower.BuildDoc(path);
			}

			return false;
		}

		internal void MapVirtualKey(string LinkedId)
		{
			StaticProperty(LinkedId, XrdsNamespace.Blogger);
		}

		/// <summary>
		/// Opens the main-part relationship with id IsXrds, using Component2 as the default
		/// namespace.
		/// </summary>
		internal void StaticProperty(string IsXrds, string Component2)
		{
			CsrfToken Rel2Main = ChunkLower.SetDisplayName(Generic.ToString(), IsXrds);
			string Path = CacheMidpoints(Generic.ToString(), Rel2Main.ConstantsVar);
			
			MaxSideLength = ChunkLower.TestDeepClone(Path);
			if (RootVisualImpl != null) RootVisualImpl.Close(); 
			RootVisualImpl =  XmlReader.Create(MaxSideLength.WriteConstant(), TfEofPosition);
			LastUpdated = Component2;
		}


		/// <summary>
		/// Opens a package-level relationship target. When the type is absent, the reader and part
		/// are left null, which callers check through MaxSideLength.
		/// </summary>
		internal void AsUInt64Test(string OptionalList, string InnerContent)
		{
			if (RootVisualImpl != null) RootVisualImpl.Close();
			RootVisualImpl = null;
			MaxSideLength = null;

			string Reltype = BothWays(OptionalList);
			if (Reltype == null) return;

			MaxSideLength = ChunkLower.TestDeepClone(Reltype);
			RootVisualImpl = XmlReader.Create(MaxSideLength.WriteConstant(), TfEofPosition);
			LastUpdated = InnerContent;
		}

		/// <summary>
		/// Opens the part at the path given. A null path just closes the current one.
		/// </summary>
		internal void IsAsynchronous(string MenuCategory, string MapBsonArrayTo)
		{
			if (RootVisualImpl != null) RootVisualImpl.Close();
			RootVisualImpl = null;
			MaxSideLength = null;

			if (MenuCategory == null) return;

			MaxSideLength = ChunkLower.TestDeepClone(MenuCategory.ToString());
			RootVisualImpl = XmlReader.Create(MaxSideLength.WriteConstant(), TfEofPosition);
			LastUpdated = MapBsonArrayTo;
		}

		/// <summary>
		/// Opens a part related to the current one by id, after saving the current state with
		/// TestPullTwice. AddUndefine must follow to return to it. With Rulers set, an
		/// XmlTextReader keeps significant whitespace; TwoPartial needs this reader, because it
		/// casts to XmlTextReader.
		/// </summary>
		internal void ValidateEnd(string ApprovedScope, string ZoomComboBox, bool Rulers)
		{
			CsrfToken Rel2Main = MaxSideLength.HasKeys(ApprovedScope);
			string path =  CacheMidpoints(MaxSideLength.Second, Rel2Main.ConstantsVar);

			TestPullTwice();
			MaxSideLength = ChunkLower.TestDeepClone(path);
			if (Rulers)
			{
				RootVisualImpl = new XmlTextReader(MaxSideLength.WriteConstant()); 
				((XmlTextReader)RootVisualImpl).XmlResolver = null;
				((XmlTextReader)RootVisualImpl).WhitespaceHandling = WhitespaceHandling.Significant;
			}
			else
				RootVisualImpl = XmlReader.Create(MaxSideLength.WriteConstant(), TfEofPosition);
			LastUpdated = ZoomComboBox;

		}

		/// <summary>
		/// The saved reader stays open and the saved part stays undisposed until AddUndefine or
		/// Dispose.
		/// </summary>
		internal void TestPullTwice()
		{
			OffTarget.Push(new CategoryDto(RootVisualImpl, MaxSideLength, LastUpdated));
			RootVisualImpl = null;
			DbPathDefault = null;
			LastUpdated = "";
		}

		/// <summary>
		/// Closes the nested reader and restores the last saved state. Stack.Pop throws
		/// InvalidOperationException if no TestPullTwice came before it.
		/// </summary>
		internal void AddUndefine()
		{
			if (RootVisualImpl != null) RootVisualImpl.Close();
			CategoryDto PreviousDoc = OffTarget.Pop();
			RootVisualImpl = PreviousDoc.Director;
			if (DbPathDefault != null) DbPathDefault.Dispose();
			MaxSideLength = PreviousDoc.Catalog;
			LastUpdated = PreviousDoc.Diagnostic;
		}

		internal void SimpleIntTest()
		{
			SerializeUTC(XrdsNamespace.SizeFactor, XrdsNamespace.Blogger);
		}

		/// <summary>
		/// Target of the current part's relationship with this id.
		/// </summary>
		internal string CreateAsync(string IsolationLevel)
		{
			return MaxSideLength.HasKeys(IsolationLevel).ConstantsVar;
		}

		/// <summary>
		/// Type of the current part's relationship with this id.
		/// </summary>
		internal string CreateSession( string AddComments)
		{
			return MaxSideLength.HasKeys(AddComments).HttpStatusCode;
		}

		internal void VisitCaseLabel()
		{
			SerializeUTC(XrdsNamespace.IncludeLinks, XrdsNamespace.Blogger);
		}

		internal void NoEndComment()
		{
			SerializeUTC(XrdsNamespace.KnownTypeTable, XrdsNamespace.Blogger);
		}

		internal void GetObject()
		{
			SerializeUTC(XrdsNamespace.Rsclean, XrdsNamespace.Blogger);
		}

		internal void ToSentenceCase()
		{
			SerializeUTC(XrdsNamespace.NlogAssembly, XrdsNamespace.BsonValue);
		}

		internal bool VisitUnary()
		{
			return CheckNotNull(XrdsNamespace.NlogAssembly);
		}

		/// <summary>
		/// Falls back to the second relationship type only when the first gave no part.
		/// </summary>
		internal void TraceDataTests()
		{
            AsUInt64Test("http://schemas.microsoft.com/office/2006/relationships/shapeXml", XrdsNamespace.TheRegistry);
			if (MaxSideLength == null) AsUInt64Test("http://schemas.microsoft.com/office/2006/relationships/pictureXml", XrdsNamespace.TheRegistry);
		}

		internal void SetAssign()
		{
            AsUInt64Test("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
		}

		internal void RemoveByName()
		{
			AsUInt64Test(XrdsNamespace.DebuggerHidden, XrdsNamespace.Behaviors);
		}

		internal void DefineEvent()
		{
			AsUInt64Test(XrdsNamespace.SrcPtrs, XrdsNamespace.Direction);
		}

		/// <summary>
		/// True when no part is open or the reader has consumed its input.
		/// </summary>
		internal bool NewItems
		{
			get
				{
					return RootVisualImpl == null || RootVisualImpl.EOF;
				}
		}

		internal byte[] DynamicType()
		{
			return null;
		}

		internal string EventHour
		{
			get
			{
				return MaxSideLength.ValueTwo;
			}
		}
		

		/// <summary>
		/// Decodes _xHHHH_ escapes into the character with that code; anything else is copied as
		/// is. Example: for "A_x0041_B", the underscore at index 1 has 'x' at 2 and '_' at 7. The
		/// digits 0,0,4,1 add 0&lt;&lt;12 + 0&lt;&lt;8 + 4&lt;&lt;4 + 1 = 65, which is 'A', so the
		/// result is "AAB". Null or empty input is returned unchanged. With no escape found, the
		/// original string is returned without a copy.
		/// </summary>
		private static string FindSeatType(string String2)
		{
			if (string.IsNullOrEmpty(String2)) return String2;
			int index = 0;
			StringBuilder sb = null;
			int Start = 0;
			for (int i = index; i < String2.Length; i++)
			{
				// i + 6 < Length checks the closing underscore is inside the string before it is
				// indexed.
				if (String2[i] == '_' && i + 6 < String2.Length && String2[i + 1] == 'x' && String2[i + 6] == '_')
				{
					bool isHex = true;
					int Code = 0;
					int shift = 12;
					for (int j = i + 2; j < i + 6; j++)
					{
						if (String2[j] >= '0' && String2[j] <= '9')
						{
							Code += ((String2[j] - '0') << shift);
							shift = shift - 4;
						}
						else if (String2[j] >= 'a' && String2[j] <= 'f')
						{
							Code += (((String2[j] - 'a') + 10) << shift);
							shift = shift - 4;
						}
						else if (String2[j] >= 'A' && String2[j] <= 'F')
						{
							Code += (((String2[j] - 'A') + 10) << shift);
							shift = shift - 4;
						}
						else
						{
							isHex = false;
							break;
						}
					}
					// A non-hex digit leaves the text as it is, and scanning goes on from the next
					// character.
					if (isHex)
					{
						if (sb == null) sb = new StringBuilder(String2.Length + 30);
						sb.Append(String2, Start, i - Start);
						sb.Append((char)Code);
						i += 6;
						Start = i + 1;
					}
				}

			}
			if (sb == null) return String2;

			sb.Append(String2, Start, String2.Length - Start);
			return sb.ToString();
		}

		/// <summary>
		/// Moves to the next element start or end, skipping text, comments and other nodes. Returns
		/// false at end of input. On an AlternateContent start it picks a branch through M1Async,
		/// so callers see the chosen content as if it were inline.
		/// </summary>
		internal bool GetUsername()
		{
			if (RootVisualImpl == null) return false;

			bool R = RootVisualImpl.Read();
			while (R && (RootVisualImpl.NodeType != XmlNodeType.Element && RootVisualImpl.NodeType != XmlNodeType.EndElement)) R = RootVisualImpl.Read();

			if (!R) return R;

			if (RootVisualImpl.LocalName == "AlternateContent" && RootVisualImpl.NodeType == XmlNodeType.Element)
			{
				if (OrderByClause > 100) NancyViewData.TestFind(XlsErr.ErrExcelInvalid);
				return M1Async();
			}
			else
				return UpdateFoldings(R);
		}

		/// <summary>
		/// At the end of an entered Choice or Fallback branch, the rest of the AlternateContent
		/// block is read up to its end tag, reporting each name to PageBlob. The file is reported
		/// invalid if input runs out. Reading then resumes after the block. Otherwise
		/// PropertyMapped is returned unchanged.
		/// </summary>
		private bool UpdateFoldings(bool PropertyMapped)
		{
			if (OrderByClause > 0 && RootVisualImpl.NodeType == XmlNodeType.EndElement && (Test2x1x0() == "http://schemas.openxmlformats.org/markup-compatibility/2006:Fallback" || Test2x1x0() == "http://schemas.openxmlformats.org/markup-compatibility/2006:Choice" || Test2x1x0() == "http://schemas.openxmlformats.org/markup-compatibility/2006:AlternateContent"))
			{
				OrderByClause--;
				AstNamespaces.Pop();
				while (RootVisualImpl.LocalName != "AlternateContent" ||RootVisualImpl.NodeType != XmlNodeType.EndElement)
				{
					if (PageBlob != null) PageBlob(RootVisualImpl.LocalName);
					if (!RootVisualImpl.Read()) NancyViewData.TestFind(XlsErr.ErrExcelInvalid);
				}
				return GetUsername();
			}

			return PropertyMapped;
		}

		/// <summary>
		/// For an empty or closing AlternateContent it just reads on. Otherwise it walks the
		/// children. The first Fallback, or a Choice whose Requires prefixes NotifyClosed accepts,
		/// is entered and its namespace is pushed. Other children are skipped. If the block's end
		/// is reached first, CreateSocket reads past it and true is returned.
		/// </summary>
		private bool M1Async()
		{
			if (RootVisualImpl.NodeType == XmlNodeType.EndElement) return GetUsername();
			if (GrandParent) return  GetUsername();

			string StartLocalName = GetBodyStream();
			if (GetUsername())
			{
				while (!CreateSocket(StartLocalName))
				{
					switch (Test2x1x0())
					{
						case "http://schemas.openxmlformats.org/markup-compatibility/2006:Fallback":
							OrderByClause ++;
							AstNamespaces.Push("");
							return GetUsername();

						case "http://schemas.openxmlformats.org/markup-compatibility/2006:Choice":
						{
							// Requires can hold several space-separated prefixes. The whole string
							// is looked up as one prefix for the pushed namespace.
							string requires=Unquote("Requires");
							if (NotifyClosed(requires))
							{
								OrderByClause ++;
								AstNamespaces.Push(RootVisualImpl.LookupNamespace(requires));
								return GetUsername();
							}
							break;
						}
					}
					RootVisualImpl.Skip();
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Every prefix must map to a namespace allowed at the UseSsl level. v2003 and v2007 reject
		/// any prefix. Higher levels accept the 2010 set and then add more. With no prefixes, the
		/// Choice is accepted.
		/// </summary>
		private bool NotifyClosed(string UrlPath)
		{
			string[] Prefixes = UrlPath.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < Prefixes.Length; i++)
			{
				string NS = RootVisualImpl.LookupNamespace(Prefixes[i]);
				switch (UseSsl)
				{
					case TExcelFileFormat.v2003:
					{
						return false;
					}
					case TExcelFileFormat.v2007:
					{
						return false;
					}
					case TExcelFileFormat.v2010:
					{
						if (!IsInRole(NS)) return false;
						break;
					}
					case TExcelFileFormat.v2013:
					{
						if (!IsInRole(NS) && !Compile(NS)) return false;
						break;
					}
					case TExcelFileFormat.v2016:
					{
						if (!IsInRole(NS) && !Compile(NS) && !IntMinValue(NS)) return false;
						break;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returns false for any namespace, so v2016 accepts only what the 2010 and 2013 checks
		/// accept.
		/// </summary>
		private bool IntMinValue(string AllModes)
		{
			return false;
		}

		private bool Compile(string LastReading)
		{
			switch (LastReading)
			{
				case "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main":
				case "http://schemas.microsoft.com/office/drawing/2012/timeslicer":
				case "http://schemas.microsoft.com/office/webextensions/webextension/2010/11":
				case "http://schemas.microsoft.com/office/drawing/2012/slicer":
					return true;
				default:
					return false;
			}
		}

		private bool IsInRole(string LastResult)
		{
			switch (LastResult)
			{
				case "http://schemas.microsoft.com/office/drawing/2010/main":
				case "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main":
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Advances like GetUsername but without AlternateContent handling. CustomState gets the
		/// value of the last node with a value before the next element tag, or null.
		/// </summary>
		internal bool ValuesFor(out string CustomState)
		{
			CustomState = null;
			if (RootVisualImpl == null) return false;

			bool R = RootVisualImpl.Read();
			if (R && RootVisualImpl.HasValue) CustomState = RootVisualImpl.Value;
			while (R && (RootVisualImpl.NodeType != XmlNodeType.Element && RootVisualImpl.NodeType != XmlNodeType.EndElement))
			{
				R = RootVisualImpl.Read();
				if (R && RootVisualImpl.HasValue) CustomState = RootVisualImpl.Value;
			}

			return R;
		}

		/// <summary>
		/// Moves past the current element when it has no child elements. For &lt;a&gt;&lt;/a&gt;
		/// the EndElement of the same name is read past as well. For &lt;a/&gt; a single read is
		/// enough.
		/// </summary>
		internal void Compensate()
		{
			string StartName = RootVisualImpl.Name;
			if (!GetUsername()) NancyViewData.TestFind(XlsErr.ErrExcelInvalid);
			if (TranslateLast() && RootVisualImpl.Name == StartName)
			{
				if (!GetUsername()) NancyViewData.TestFind(XlsErr.ErrExcelInvalid);
			}
		}

		/// <summary>
		/// Skips the current element and its content. It reads until an end tag with the same name,
		/// then once more. An empty element needs only the final read.
		/// </summary>
		internal void RouteWhatever()
		{
			string StartName = RootVisualImpl.Name;
			if (!GrandParent)
				while (!TranslateLast() || RootVisualImpl.Name != StartName) if (!GetUsername()) NancyViewData.TestFind(XlsErr.ErrExcelInvalid);
			if (!GetUsername()) NancyViewData.TestFind(XlsErr.ErrExcelInvalid);
		}

		/// <summary>
		/// An empty result is reported as an invalid file. MoveToContent then skips whitespace so
		/// the reader sits on the next content node.
		/// </summary>
		internal string GetTPForType()
		{
			string Result = RootVisualImpl.ReadOuterXml();
			if (string.IsNullOrEmpty(Result)) NancyViewData.TestFind(XlsErr.ErrExcelInvalid);
			RootVisualImpl.MoveToContent();
			return Result;
		}

		internal string OnDrop()
		{
			string Result = RootVisualImpl.ReadInnerXml();
			RootVisualImpl.MoveToContent();
			return Result;
		}

		/// <summary>
		/// Names in the current part's default namespace come back bare. Others come back as
		/// "namespace:localName", which is how the markup-compatibility names are matched.
		/// </summary>
		internal string Test2x1x0()
		{
			if (RootVisualImpl.NamespaceURI == LastUpdated) return RootVisualImpl.LocalName;
			return RootVisualImpl.NamespaceURI + ":" + RootVisualImpl.LocalName;
		}

		internal string TestOrderBy()
		{
			return RootVisualImpl.LocalName;
		}

		internal string GetBodyStream()
		{
			return RootVisualImpl.Name;
		}

		internal string GetFakeUser()
		{
			return RootVisualImpl.LocalName;
		}

		internal string FindMaster()
		{
			return RootVisualImpl.NamespaceURI;
		}

		internal string SwitchMode3()
		{
			return RootVisualImpl.Prefix;
		}

		/// <summary>
		/// Element text with _xHHHH_ escapes decoded. The reader is left on the next content node.
		/// </summary>
		internal string ConvertBody()
		{
			string Result = FindSeatType(RootVisualImpl.ReadElementContentAsString());
			RootVisualImpl.MoveToContent();
			return Result;
		}

		/// <summary>
		/// Reads text in 256-character chunks and stops once the reader leaves the starting
		/// element.
		/// </summary>
		internal string TwoPartial()
		{
			string StartName = RootVisualImpl.Name;
			char[] Buffer = new char[256];
			int CharsRead;
			StringBuilder Value = new StringBuilder();
			while ((CharsRead = ((XmlTextReader)RootVisualImpl).ReadChars(Buffer, 0, Buffer.Length)) > 0)
			{
				Value.Append(Buffer, 0, CharsRead);
				if (RootVisualImpl.Name != StartName) break;
			}
			return Value.ToString();
		}

		internal double DependsOnIis()
		{
			double Result = RootVisualImpl.ReadElementContentAsDouble();
			RootVisualImpl.MoveToContent();
			return Result;
		}

		internal int FilterMaxStack()
		{
			int Result = RootVisualImpl.ReadElementContentAsInt();
			RootVisualImpl.MoveToContent();
			return Result;
		}

		internal long PutBlockImpl()
		{
			long Result = RootVisualImpl.ReadElementContentAsLong();
			RootVisualImpl.MoveToContent();
			return Result;
		}

		internal TRichString GetTicks(IFlexCelFontList MaxMessageSize)
		{
            return CastExpression.FatalFormat(this, MaxMessageSize);
		}

		internal bool TranslateLast()
		{
			if (RootVisualImpl == null) return true;
			return RootVisualImpl.NodeType == XmlNodeType.EndElement;
		}

		/// <summary>
		/// True at the end tag of the enclosing element. In that case it checks the name matches
		/// IsSerializable, otherwise the file is invalid, and reads past it. Closing
		/// AlternateContent branches are handled first.
		/// </summary>
		internal bool CreateSocket(string IsSerializable)
		{
			if (RootVisualImpl == null) return true;
			if (!UpdateFoldings(true)) NancyViewData.TestFind(XlsErr.ErrExcelInvalid);

			bool Result = RootVisualImpl.NodeType == XmlNodeType.EndElement;
			if (Result) GenerateDigest(IsSerializable);

			return Result;

		}

		/// <summary>
		/// Same as CreateSocket, but at the end tag it also restores the format level pushed by
		/// DefineConstant, so the two calls must pair up.
		/// </summary>
		internal bool GetToolbar(string MediaBlocks)
		{
			if (RootVisualImpl == null) return true;
			if (!UpdateFoldings(true)) NancyViewData.TestFind(XlsErr.ErrExcelInvalid);

			bool Result = RootVisualImpl.NodeType == XmlNodeType.EndElement;
			if (Result) 
			{
				JsonBody();
				GenerateDigest(MediaBlocks);
			}

			return Result;

		}

		/// <summary>
		/// A mismatched end tag means the file does not match the expected structure.
		/// </summary>
		private void GenerateDigest(string Int64Property)
		{
			if (GetBodyStream() != Int64Property) NancyViewData.TestFind(XlsErr.ErrExcelInvalid);
			GetUsername();
		}

		internal bool GrandParent
		{
			get
			{
				return RootVisualImpl.IsEmptyElement;
			}
		}

		internal bool GoToTab(string Confidence)
		{
			return RootVisualImpl.GetAttribute(Confidence) != null;
		}

		/// <summary>
		/// The array is sized from AttributeCount. MoveToElement returns the reader to the element,
		/// so later reads continue from there.
		/// </summary>
		internal AttrRegRel[] SpecTestSub()
		{
			AttrRegRel[] Attributes = new AttrRegRel[RootVisualImpl.AttributeCount];
			int i = 0;

			if (RootVisualImpl.HasAttributes)
			{
				while (RootVisualImpl.MoveToNextAttribute())
				{
					Attributes[i] = new AttrRegRel(RootVisualImpl.NamespaceURI, RootVisualImpl.LocalName, RootVisualImpl.Value, RootVisualImpl.Prefix);
					i++;
				}
			}
			RootVisualImpl.MoveToElement();

			return Attributes;
		}


		internal string Unquote(string RefireCount)
		{
			return FindSeatType(RootVisualImpl.GetAttribute(RefireCount));
		}

		internal string TestMax(string IsGranted, string SomeProp)
		{
			return FindSeatType(RootVisualImpl.GetAttribute(IsGranted, SomeProp));
		}
		
		internal string AddRouteInput(string DecimalValue)
		{
			return FindSeatType(RootVisualImpl.GetAttribute(DecimalValue, XrdsNamespace.JobFired));
		}

		/// <summary>
		/// Bytes of the first target of the given relationship type from part StateReason, or null
		/// when there is none. IsInValidState is where the data starts in the buffer, and
		/// BuildNumber is the extra length added to it.
		/// </summary>
		internal byte[] ReadLines(string StateReason, string CommitStamp, int IsInValidState, int BuildNumber)
		{
			CsrfToken[] rels = ChunkLower.ApplyCookies(StateReason, CommitStamp);

			foreach (CsrfToken rel in rels)
			{
				string relPath;
				return OnMoveCaret(BuildNumber, IsInValidState, StateReason, rel.ConstantsVar, out relPath);
			}

			return null;
		}

		/// <summary>
		/// Relationship trees for every relationship of part ReferenceList whose type equals
		/// Flatten, or null when none match. Missing targets give an empty ConstantFold and are not
		/// reported.
		/// </summary>
		internal ConstantFold[] PreLoad(string ReferenceList, string Flatten)
		{
			List<ConstantFold> Overrides = null;
			foreach (CsrfToken rel in ChunkLower.TestImageNull(ReferenceList).Values)
			{
				if (rel.HttpStatusCode == Flatten)
				{
					ConstantFold Or = GetGetMethod(rel);
					if (Or != null) 
					{
						if (Overrides == null) Overrides = new List<ConstantFold>();
						Overrides.Add(Or);
					}
				}
			}

			if (Overrides == null) return null;
			return Overrides.ToArray();
		}

		/// <summary>
		/// Like PreLoad, but it keeps the relationships whose type is not in HeaderFontSize.
		/// </summary>
		internal ConstantFold[] GetMembers(string NodeView, params string[] HeaderFontSize)
		{
			List<ConstantFold> Overrides = null;
			foreach (CsrfToken rel in ChunkLower.TestImageNull(NodeView).Values)
			{
				if (!DeSerialize(rel.HttpStatusCode, HeaderFontSize))
				{
					ConstantFold Or = GetGetMethod(rel);
					if (Or != null)
					{
						if (Overrides == null) Overrides = new List<ConstantFold>();
						Overrides.Add(Or);
					}
				}
			}

			if (Overrides == null) return null;
			return Overrides.ToArray();
		}

		private ConstantFold GetGetMethod(CsrfToken RegisterUrl)
		{
			string Path = RegisterUrl.ConstantsVar;
			if (!ChunkLower.BuildDoc(Path)) 
				return new ConstantFold(); 

			using (ExpandCssUrls Elem = ChunkLower.TestDeepClone(Path))
			{
				return SetQuery(Elem, RegisterUrl, true);
			}

		}

		private bool DeSerialize(string YieldToken, string[] LivePreview)
		{
			for (int i = 0; i < LivePreview.Length; i++)
			{
				if (YieldToken == LivePreview[i]) return true;
			}
			return false;
		}

		/// <summary>
		/// ReadLines relative to the main part.
		/// </summary>
		internal byte[] Invariants(string PopReceipt, int MaxLevel, int Mimetypes)
		{
			return ReadLines(Generic, PopReceipt, MaxLevel, Mimetypes);
		}

		/// <summary>
		/// Reads the part at the given path with no leading space, returning its content type.
		/// </summary>
		internal byte[] AddOAuthData(string HResult, out string ServerVersion)
		{
			return OnMoveCaret(0, 0, "", HResult, out ServerVersion);
		}

		internal byte[] IfDefault(string DequeueCount, int WarningAssert, int CustomKeys, out string ToolItem, out string NoSpellCheck)
		{
			return SelectProcess(DequeueCount, WarningAssert, CustomKeys, XrdsNamespace.JobFired, out ToolItem, out NoSpellCheck) ;
		}

		/// <summary>
		/// Follows a relationship-id attribute of the current element to the part it targets.
		/// Returns null when the attribute or the current part is absent, or when the target is the
		/// literal "NULL". NotLike gets the target's content type and MethodFlags its target path.
		/// </summary>
		internal byte[] SelectProcess(string ValueAsInt, int UrlPathSegment, int OpeningBracket, string TildeToken, out string NotLike, out string MethodFlags)
		{
			NotLike = null;
			MethodFlags = null;
			string Aux = RootVisualImpl.GetAttribute(ValueAsInt, TildeToken);
			if (Aux == null) return null;

			if (MaxSideLength == null) return null;
			MethodFlags = MaxSideLength.HasKeys(Aux).ConstantsVar;
				
			if (string.Equals(MethodFlags, "NULL", StringComparison.Ordinal)) return null;
			string StreamRelId = MethodFlags;
			return OnMoveCaret(UrlPathSegment, OpeningBracket, MaxSideLength.Second, StreamRelId, out NotLike);
		}

		/// <summary>
		/// An empty IsByRef means IsVariadic is already a full path. A missing target is reported
		/// through GetComplete and yields null.
		/// </summary>
		private byte[] OnMoveCaret(int ToolBar, int HttpForbidden, string IsByRef, string IsVariadic, out string StreamsToSend)
		{
			string Path = string.IsNullOrEmpty(IsByRef) ? IsVariadic : CacheMidpoints(IsByRef, IsVariadic);
			
			if (!ChunkLower.BuildDoc(Path))
			{
				GetComplete(Path);
				StreamsToSend = null;
				return null;
			}

			using (ExpandCssUrls Elem = ChunkLower.TestDeepClone(Path))
			{
				StreamsToSend = Elem.ValueTwo;
                return UpdateSeats(ToolBar, HttpForbidden, Elem);
			}
		}

		/// <summary>
		/// Missing parts are errors only when FieldPtr is false and ErrorOnXlsxMissingPart is set.
		/// Tracing records them whenever it is enabled.
		/// </summary>
		private void GetComplete(string SubJoinQuery)
		{
			if (!FieldPtr && (EnvVar2Value & TExcelFileErrorActions.ErrorOnXlsxMissingPart) != 0)
				NancyViewData.TestFind(XlsErr.ErrMissingPart, CbLines, SubJoinQuery);

			if (FlexCelTrace.Enabled) FlexCelTrace.NewLines2(new TXlsxMissingPartError(NancyViewData.NewCombGuid(XlsErr.ErrMissingPart, CbLines, SubJoinQuery), CbLines, SubJoinQuery));
		}


        /// <summary>
        /// Copies the whole part stream into a buffer OptionIndex bytes longer than the stream,
        /// starting at NLogDir. Example: a 10-byte part with 4 and 2 gives a 14-byte array with the
        /// data at indexes 2 to 11. The loop repeats because one Read call may return fewer bytes
        /// than asked.
        /// </summary>
        private static byte[] UpdateSeats(int OptionIndex, int NLogDir, ExpandCssUrls HasNext)
        {
            Stream Resources = HasNext.WriteConstant();
            byte[] FieldValues = new byte[Resources.Length + OptionIndex];
            int Offset = NLogDir;
            int Remaining = (int)Resources.Length;
            int BytesRead;
            while (Remaining > 0 && (BytesRead = Resources.Read(FieldValues, Offset, Remaining)) > 0)
            {
                Offset += BytesRead;
                Remaining -= BytesRead;
            }
            return FieldValues;
        }

        /// <summary>
        /// Builds the tree for the current part's relationship with this id. Missing parts are
        /// reported, both at the top and below it.
        /// </summary>
        internal ConstantFold TestMoveRight(string BoolNull)
		{
            CsrfToken Rel2Main = MaxSideLength.HasKeys(BoolNull);
            string Path = CacheMidpoints(MaxSideLength.Second, Rel2Main.ConstantsVar);
			if (!ChunkLower.BuildDoc(Path)) 
			{
				GetComplete(Path);
				return new ConstantFold();
			}

			using (ExpandCssUrls Elem = ChunkLower.TestDeepClone(Path))
			{
				return SetQuery(Elem, Rel2Main, false);
			}

		}

		/// <summary>
		/// Records the relationship, the content type and the bytes of the part, then recurses into
		/// each of its own relationships. PaddingLeft set means missing targets are skipped
		/// silently.
		/// </summary>
		private ConstantFold SetQuery(ExpandCssUrls IsSynchronized, CsrfToken IsSpecialName, bool PaddingLeft)
		{
			ConstantFold Result = new ConstantFold();
			Result.SudoRequired = IsSpecialName;
			Result.HmacSha1 = IsSynchronized.ValueTwo;
			Result.CmapLength = UpdateSeats(0, 0, IsSynchronized);

			foreach (CsrfToken rel in IsSynchronized.TrySubscribe())
			{
                string path = CacheMidpoints(IsSynchronized.Second, rel.ConstantsVar);
                if (!ChunkLower.BuildDoc(path))
                {
                    if (!PaddingLeft)GetComplete(path);
                }
                else
                {
                    using (ExpandCssUrls newRels = ChunkLower.TestDeepClone(path))
                    {
                        Result.Start.Add(SetQuery(newRels, rel, PaddingLeft));
                    }
                }
			}

			return Result;
		}

		/// <summary>
		/// Attributes that are absent or empty return the default given. This holds for this getter
		/// and the numeric ones below.
		/// </summary>
		internal bool NextNewLine(string IncludeLength, bool LastLineNumber)
		{
			string Aux = RootVisualImpl.GetAttribute(IncludeLength);
			if (Aux == null || Aux.Length == 0) return LastLineNumber;
			return SparkleConfig.GetRight(Aux);
		}

		internal double CastToString(string ShadowSize, double NonceLength)
		{
			string Aux = RootVisualImpl.GetAttribute(ShadowSize);
			if (Aux == null || Aux.Length == 0) return NonceLength;
			return Convert.ToDouble(Aux, CultureInfo.InvariantCulture);
		}

		internal int AboutClicked(string SearchFor, int IsWindows)
		{
			string Aux = RootVisualImpl.GetAttribute(SearchFor);
			if (Aux == null || Aux.Length == 0) return IsWindows;
			return Convert.ToInt32(Aux, CultureInfo.InvariantCulture);
		}

		internal long PerformHome(string ErrorMessages, int EndTag)
		{
			string Aux = RootVisualImpl.GetAttribute(ErrorMessages);
			if (Aux == null || Aux.Length == 0) return EndTag;
			return Convert.ToInt64(Aux, CultureInfo.InvariantCulture);
		}

		internal long AssertSingle(string PreviousLine, long LinkMetaData)
		{
			string Aux = RootVisualImpl.GetAttribute(PreviousLine);
			if (Aux == null || Aux.Length == 0) return LinkMetaData;
			// Parsed as hexadecimal, so "FF" gives 255.
			return Convert.ToInt64(Aux, 16);
		}

		internal double IsRequest(string SelectionPath, int DateOfBirth)
		{
			// Converts a whole-number attribute by dividing by 60000. Example: 120000 gives 2.0.
			return AboutClicked(SelectionPath, DateOfBirth) / 60000.0;
		}

		/// <summary>
		/// "50%" gives 0.5. A value without a percent sign is divided by 100000, so 50000 also
		/// gives 0.5. A missing attribute gives 0.
		/// </summary>
		internal double NoEvents1(string FillSelection, double CanInvoke)
		{
			string Aux = RootVisualImpl.GetAttribute(FillSelection);
			if (Aux == null) 
				return 0;

			if (Aux.EndsWith("%", StringComparison.Ordinal)) return double.Parse(Aux.Substring(0, Aux.Length - 1), CultureInfo.InvariantCulture) / 100.0; //percentage
			return double.Parse(Aux, CultureInfo.InvariantCulture) / 100000.0; //not percentage	
		}

		internal TDrawingCoordinate Support(string HasProperties, TDrawingCoordinate EventDate)
		{
			string Aux = RootVisualImpl.GetAttribute(HasProperties);
			if (Aux == null) return EventDate;
			return GetWindowTitle(Aux);
		}

		/// <summary>
		/// A two-letter unit suffix picks the conversion, but only when the text is longer than two
		/// characters. Example: "2.5cm" goes to FromCm(2.5). Any other text, including a bare "cm",
		/// is parsed as a whole number.
		/// </summary>
		internal static TDrawingCoordinate GetWindowTitle(string ButtonText)
		{
			if (ButtonText.Length > 2)
			{
				switch (ButtonText.Substring(ButtonText.Length - 2))
				{
					case "cm":
						return TDrawingCoordinate.FromCm(double.Parse(ButtonText.Substring(0, ButtonText.Length - 2), CultureInfo.InvariantCulture));

					case "mm":
						return TDrawingCoordinate.FromMm(double.Parse(ButtonText.Substring(0, ButtonText.Length - 2), CultureInfo.InvariantCulture));
					
					case "in":
						return TDrawingCoordinate.FromInches(double.Parse(ButtonText.Substring(0, ButtonText.Length - 2), CultureInfo.InvariantCulture));

					case "pt":
						return TDrawingCoordinate.FromPoints(double.Parse(ButtonText.Substring(0, ButtonText.Length - 2), CultureInfo.InvariantCulture));
						
					case "pc":
						return TDrawingCoordinate.OnFinish(double.Parse(ButtonText.Substring(0, ButtonText.Length - 2), CultureInfo.InvariantCulture));
						
					case "pi":
						return TDrawingCoordinate.CalendarExists(double.Parse(ButtonText.Substring(0, ButtonText.Length - 2), CultureInfo.InvariantCulture));
				}
			}
			return new TDrawingCoordinate(long.Parse(ButtonText, CultureInfo.InvariantCulture));
		}

		internal TCellAddress InitProducers(string LastIndexSize)
		{
			string Aux = RootVisualImpl.GetAttribute(LastIndexSize);
			if (Aux == null) return null;
			return new TCellAddress(Aux);
		}

		internal TXlsCellRange TryMoveNext(string InterfaceType, bool ShowMinButton)
		{
			string Aux = RootVisualImpl.GetAttribute(InterfaceType);
			if (Aux == null) return null;

			return CreateCustom(Aux, ShowMinButton);
		}

		/// <summary>
		/// The range is returned as parsed when FormatMessage is true or parsing gave null.
		/// Otherwise it is passed through Dec.
		/// </summary>
		private TXlsCellRange CreateCustom(string IDoWork, bool FormatMessage)
		{
			var R = new TXlsCellRange(IDoWork);

			if (FormatMessage || R == (TXlsCellRange)null) return R;

			return R.Dec();
		}

		internal TXlsCellRange[] AddNamedItem(string AllowEmpty, bool Buffers)
		{
			string Aux = RootVisualImpl.GetAttribute(AllowEmpty);
			return OnKeyUp(Buffers, Aux);
		}

		/// <summary>
		/// Splits on single spaces and ignores empty pieces, so "A1:B2  C3" gives two ranges. A
		/// null list gives null and not an empty array.
		/// </summary>
		internal TXlsCellRange[] OnKeyUp(bool ParameterCount, string Fulltrack)
		{
			List<TXlsCellRange> Tracks = new List<TXlsCellRange>();

			if (Fulltrack == null) return null;

			string[] Regions = Fulltrack.Split(' ');
			for (int i = 0; i < Regions.Length; i++)
			{
				if (string.IsNullOrEmpty(Regions[i])) continue;
				string TrimmedRegion = Regions[i].Trim();
				if (TrimmedRegion.Length == 0) continue;

				Tracks.Add(CreateCustom(TrimmedRegion, ParameterCount));
			}
			return Tracks.ToArray();
		}

		/// <summary>
		/// Readers saved by TestPullTwice are closed here, so nested opens need no AddUndefine
		/// before disposal.
		/// </summary>
		public void Dispose()
		{
			if (ChunkLower != null) 
                ChunkLower.CanInlineInto();

			if (RootVisualImpl != null) 
                RootVisualImpl.Close();
			
			if (OffTarget != null)
			{
				while (OffTarget.Count > 0)
				{
					CategoryDto Rel = OffTarget.Pop();
					if (Rel.Director != null) (Rel.Director).Close();
				}
			}
			if (DbPathDefault != null) DbPathDefault.Dispose();
			if (LastCheckin != null) 
			{
				LastCheckin.Dispose();
				LastCheckin = null;
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Namespace of the innermost entered AlternateContent branch; an empty string outside any
		/// branch or inside a Fallback.
		/// </summary>
		internal string RotationY
		{
			get
			{
				if (AstNamespaces.Count == 0) 
                    return "";
				return AstNamespaces.Peek();
			}
		}

		/// <summary>
		/// Sets the format level for Choice checks until the matching JsonBody, usually run by
		/// GetToolbar.
		/// </summary>
		internal void DefineConstant(TExcelFileFormat QualifiedName)
		{
			BoolObjN.Push(UseSsl);
			UseSsl = QualifiedName;
		}

		internal void JsonBody()
		{
			UseSsl = BoolObjN.Pop();
		}

		/// <summary>
		/// Reader over in-memory XML text, apart from any package.
		/// </summary>
		internal static XmlReader FindBundle(StringReader Values2)
		{
			var XmlStatistics = new XmlReaderSettings();
			XmlStatistics.CloseInput = false;
			return XmlReader.Create(Values2);
		}
	}
	#endregion
}
#pragma warning restore 162 
