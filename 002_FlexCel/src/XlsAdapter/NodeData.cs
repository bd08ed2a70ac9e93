using System;
using System.Xml;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;
using System.Security;
#if (MONOTOUCH || MONODROID || XAMARINMAC)
using Math = FlexCel.Core.FlxMath;
#endif

namespace FlexCel.XlsAdapter
{
	internal class NodeData: FLOAT10, IDisposable
	{
		private FlexCel.Core.OAuthHybrid CaretOpacity = null;

		private readonly CustomDateTime NumLdloca;
		private readonly Stack<TExcelFileFormat> SeqNoComparer = new Stack<TExcelFileFormat>();

		private TExcelFileFormat ChunkRecs = TExcelFileFormat.v2007;

		private readonly Stack<string> Version1MD5 = new Stack<string>();

		private readonly string TopMargin;
		private readonly TExcelFileErrorActions Discard;
		private readonly bool Label5;
		private readonly string NullRoleId;

		private static readonly byte[] DwMajor = new byte[] { 0x50, 0x4b, 0x03, 0x04 };

		[Keep]
		private XmlReader xlReader = null;
		private readonly Stack<ManyRegSym> Pdbver2;
		internal bool CallbackSwitch;
		private readonly XmlReaderSettings KeyFinder;
		internal string OldPosition;
		private Stream NotResponded;
		internal GROUP_AFFINITY TheData;

		internal Action<string> Forwarder;
		private int GetAgeButton = 0;


		private NodeData(Stream FolderSize, bool IsXrds)
			: base(MockPipelines.AbstractMethod(IsXrds))
		{
			KeyFinder = new XmlReaderSettings();
			KeyFinder.IgnoreWhitespace = false;
			KeyFinder.CloseInput = false;
			xlReader = XmlReader.Create(FolderSize, KeyFinder);
		}

		internal static NodeData NewObjectId(Stream Object2, bool ExplicitWidth)
		{
			return new NodeData(Object2, ExplicitWidth);
		}

		internal NodeData(Stream DataWorkQ, bool OpenIdChannel,
			GROUP_AFFINITY Briefcase, string BirthDay, TExcelFileErrorActions CanonicalID,
			bool IsPaused, bool HasOperators, ref bool IsDefaultPort)
			: base(MockPipelines.AbstractMethod(false))
		{
			Discard = CanonicalID;
			Label5 = IsPaused;
			TopMargin = BirthDay;
			if (TopMargin == null) TopMargin = string.Empty;

			TheData = Briefcase;
			long PasswordTrack = DataWorkQ.Position;

			Stream MetadataObject = DataWorkQ;
			if (LongLiteral.Deploy(DataWorkQ))
			{
				//An encrypted xlsx file. See MS-OFFCRYPTO
				DataWorkQ.Position = PasswordTrack;
				if (Briefcase == null) XlsMessages.ThrowException(XlsErr.ErrInvalidPassword);
				MetadataObject = LongLiteral.MediaMixin1(DataWorkQ, Briefcase);
				NotResponded = MetadataObject;
				DataWorkQ.Position = PasswordTrack;
				PasswordTrack = 0;
			}

			if (OpenIdChannel) //we don't want to open a xlsx file in xml format.
			{
				byte[] FileHeader = new byte[DwMajor.Length];
				Sh.Read(MetadataObject, FileHeader, 0, FileHeader.Length);
				MetadataObject.Position = PasswordTrack;
				if (!FlexCel.Core.LittleEndian.SameBytes(FileHeader, DwMajor))
				{
					CallbackSwitch = true;
					return;
				}
			}

			NumLdloca = new CustomDateTime(MetadataObject);

			NullRoleId = ScrollUp("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument");
			if (NullRoleId == null)
			{
				NullRoleId = ScrollUp("http://purl.oclc.org/ooxml/officeDocument/relationships/officeDocument");
				if (NullRoleId != null)
				{
					IsDefaultPort = true;
					PreActions = MockPipelines.AbstractMethod(true);
				}
			}
			else IsDefaultPort = false;

			// This has to happen after setting IsDefaultPort.
			if (NullRoleId == null && HasOperators) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			KeyFinder = new XmlReaderSettings();
			KeyFinder.IgnoreWhitespace = false;

			Pdbver2 = new Stack<ManyRegSym>();
		}

		private OAuthHybrid DroppedDups
		{
			get { return CaretOpacity; }
			set
			{
				if (CaretOpacity != null) CaretOpacity.Dispose();
				CaretOpacity = value;
			}
		}

		internal string TestIncLong(string AsDouble)
		{
			return TestOut(DroppedDups.LastRecord, AsDouble);
		}

		private string ScrollUp(string Median)
		{
			string WorkbookXml = NumLdloca.LastLine(Median);
			if (WorkbookXml == null) return null;
			return WorkbookXml;
		}

		internal List<string> MergeTypes(string LocalInfo)
		{
			List<string> R = new List<string>();
			foreach (FlexCel.Core.CorSymVarFlag rel in DroppedDups.NotACmd(LocalInfo))
			{
				R.Add(TestOut(DroppedDups.LastRecord, rel.LiteralInteger));
			}
			return R;
		}

		internal void OnDestroyed(out bool Int32Value, out bool SystemTitle)
		{
			DroppedDups = NumLdloca.SetRequisition(NullRoleId);
			if (DroppedDups == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, new object[] { TopMargin, NullRoleId });
			Int32Value = DroppedDups.Succeeded == "application/vnd.ms-excel.sheet.macroEnabled.main+xml" || DroppedDups.Succeeded == "application/vnd.ms-excel.template.macroEnabled.main+xml";
			SystemTitle = DroppedDups.Succeeded == "application/vnd.openxmlformats-officedocument.spreadsheetml.template.main+xml" || DroppedDups.Succeeded == "application/vnd.ms-excel.template.macroEnabled.main+xml";
			if (xlReader != null) xlReader.Close();
			xlReader = XmlReader.Create(DroppedDups.TestInnerEnum(), KeyFinder);
			OldPosition = PreActions.TypeMode;
		}

		private void GenerateMethod(string Fullscreen, string MemberContext)
		{
			if (xlReader != null) xlReader.Close();
			xlReader = null;
			DroppedDups = null;

			foreach (FlexCel.Core.CorSymVarFlag rel in NumLdloca.NamedRegister1(NullRoleId.ToString(), Fullscreen))
			{
				string RelFile = TestOut(NullRoleId.ToString(), rel.LiteralInteger);
				DroppedDups = NumLdloca.SetRequisition(RelFile);
				if (DroppedDups == null) return;
				xlReader = XmlReader.Create(DroppedDups.TestInnerEnum(), KeyFinder);
				OldPosition = MemberContext;
				return;
			}
		}

		private bool TestSerializer(string IsEnum)
		{
			if (NumLdloca == null) return false;
			foreach (FlexCel.Core.CorSymVarFlag rel in NumLdloca.NamedRegister1(NullRoleId.ToString(), IsEnum))
			{
				string RelFile = TestOut(NullRoleId.ToString(), rel.LiteralInteger);
				return NumLdloca.CheckReply(RelFile);
			}
			return false;
		}

		internal void OffsetPolygons(string ResultPath)
		{
			Extend(ResultPath, PreActions.TypeMode);
		}

		internal void Extend(string HistorySize, string IsListening)
		{
			FlexCel.Core.CorSymVarFlag T = NumLdloca.GetUsername(NullRoleId, HistorySize);
			string RelFile = TestOut(NullRoleId, T.LiteralInteger);
			DroppedDups = NumLdloca.SetRequisition(RelFile);
			if (DroppedDups == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, new object[] { TopMargin, RelFile });

			if (xlReader != null) xlReader.Close();
			xlReader = XmlReader.Create(DroppedDups.TestInnerEnum(), KeyFinder);
			OldPosition = IsListening;
		}

		private void CreateTestData(string ShouldBeMapped, string ColumnTemplate)
		{
			if (xlReader != null) xlReader.Close();
			xlReader = null;
			DroppedDups = null;

			string DocFile = ScrollUp(ShouldBeMapped);
			if (DocFile == null) return;
			DroppedDups = NumLdloca.SetRequisition(DocFile);
			if (DroppedDups == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, new object[] { TopMargin, DocFile });

			xlReader = XmlReader.Create(DroppedDups.TestInnerEnum(), KeyFinder);
			OldPosition = ColumnTemplate;
		}

		internal void DefineField(string CanUndo, string BrokerID)
		{
			if (xlReader != null) xlReader.Close();
			xlReader = null;
			DroppedDups = null;

            if (CanUndo == null) return;
			DroppedDups = NumLdloca.SetRequisition(CanUndo.ToString());
            if (DroppedDups == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, new object[] { TopMargin, CanUndo });

            xlReader = XmlReader.Create(DroppedDups.TestInnerEnum(), KeyFinder);
			OldPosition = BrokerID;
		}

		internal void LogEventTypes(string Severity, string OtherSub, bool IsBoundary)
		{
			string URIId = DroppedDups.NotifyExited(Severity).LiteralInteger;
			string RelFile = TestOut(DroppedDups.LastRecord, URIId);

			ReadListRange();
			
			DroppedDups = NumLdloca.SetRequisition(RelFile);
			if (DroppedDups == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, new object[] { TopMargin, RelFile });

			if (IsBoundary)
			{
				xlReader = new XmlTextReader(DroppedDups.TestInnerEnum());
				((XmlTextReader)xlReader).WhitespaceHandling = WhitespaceHandling.Significant;
				((XmlTextReader)xlReader).XmlResolver = null;
			}
			else xlReader = XmlReader.Create(DroppedDups.TestInnerEnum(), KeyFinder);
			OldPosition = OtherSub;
		}

		internal void ReadListRange()
		{
			Pdbver2.Push(new ManyRegSym(xlReader, DroppedDups, OldPosition));
			xlReader = null;
			CaretOpacity = null;
			OldPosition= "";
		}

		internal void PrepareRequest()
		{
			if (xlReader != null) xlReader.Close();
			ManyRegSym tmp = Pdbver2.Pop();
			xlReader = tmp.ActiveEdges;
			if (CaretOpacity != null) CaretOpacity.Dispose();
			DroppedDups = tmp.DiskFull;
			OldPosition = tmp.LogsEnv;
		}

		internal void WriteHeader()
		{
			GenerateMethod(PreActions.WindowState, PreActions.TypeMode);
		}

		internal string MergeApiFile(string CartSuppliers)
		{
			return DroppedDups.NotifyExited(CartSuppliers).LiteralInteger;
		}

		internal string TestGet(string QuotedName)
		{
			return DroppedDups.NotifyExited(QuotedName).ThisAssembly;
		}

		internal void Pluralize()
		{
			GenerateMethod(PreActions.FileNames, PreActions.TypeMode);
		}

		internal void GetArgArray()
		{
			GenerateMethod(PreActions.WriteCount, PreActions.TypeMode);
		}

		internal void ForEvent()
		{
			GenerateMethod(PreActions.NameEscaped, PreActions.TypeMode);
		}

		internal void VisitAggregate()
		{
			GenerateMethod(PreActions.StartOffsets, PreActions.TypeMode);
		}

		internal void MoveTo()
		{
			GenerateMethod(PreActions.CausedBy, PreActions.TestExpr);
		}

		internal bool GetHTML()
		{
			return TestSerializer(PreActions.CausedBy);
		}

		internal void DoubleValue()
		{
			CreateTestData("http://schemas.microsoft.com/office/2006/relationships/shapeXml", PreActions.LeaveImport);
			if (DroppedDups == null) CreateTestData("http://schemas.microsoft.com/office/2006/relationships/pictureXml", PreActions.LeaveImport);
		}

		internal void TestDistinct()
		{
			CreateTestData("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
		}

		internal void GetPosts()
		{
			CreateTestData(PreActions.Upgrade, PreActions.IdDictionary);
		}

		internal void Unnormalize()
		{
			CreateTestData(PreActions.WitRefName, PreActions.TheCookies);
		}

		internal bool TiltFactor => xlReader == null || xlReader.EOF;

		internal byte[] BuildNodeData() { return null; }

		internal string SmtpPassword => DroppedDups.Succeeded;

		private static string GetStreamQueue(string SomeValuefff)
		{
			if (string.IsNullOrEmpty(SomeValuefff)) return SomeValuefff;

			int StartAt = 0;
			StringBuilder FragmentIdent = null;
			int BIdx = 0;
			for(int i = StartAt; i < SomeValuefff.Length; i++)
			{
				if (SomeValuefff[i] == '_' && i + 6 < SomeValuefff.Length && SomeValuefff[i +1] == 'x' && SomeValuefff[i + 6] == '_')
				{
					bool OnlyHex = true;
					int Result = 0;
					int Shift = 16 - 4; // 3rd hexdigit; shift 3*4 bits

					for (int j = i + 2; j < i + 6; j++)
					{
						char c = SomeValuefff[j];
						if (c >= '0' && c <= '9')
						{
							Result += (c - '0') << Shift;
							Shift -= 4;
						}
						else if (c >= 'a' && c <= 'f')
						{
							Result += (c - ('a' - 10)) << Shift;
							Shift -= 4;
						}
						else if (c >= 'A' && c <= 'F')
						{
							Result += (c - ('A' - 10)) << Shift;
							Shift -= 4;
						}
						else
						{
							OnlyHex = false;
							break;
						}
					}

					if (OnlyHex)
					{
						if (FragmentIdent == null) FragmentIdent = new StringBuilder(SomeValuefff.Length + 30);
						FragmentIdent.Append(SomeValuefff, BIdx, i - BIdx);
						FragmentIdent.Append((char)Result);
						i += 6;
						BIdx = i + 1;
					}
				}
			}
			if (FragmentIdent == null) return SomeValuefff;
			FragmentIdent.Append(SomeValuefff, BIdx, SomeValuefff.Length - BIdx);
			return FragmentIdent.ToString();
		}

		internal bool AddKeyword()
		{
			if (xlReader == null) return false;
			bool InRead = xlReader.Read();
			while(InRead && xlReader.NodeType != XmlNodeType.Element && xlReader.NodeType != XmlNodeType.EndElement)
			{
				InRead = xlReader.Read();
			}
			if (!InRead) return InRead; //even false if we are in an altcontent, as we should have a closing.

			if (xlReader.LocalName == "AlternateContent" && xlReader.NodeType == XmlNodeType.Element)
			{
				if (GetAgeButton > 100) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
				return OnScopeChanged();
			}
			return DeleteIndices(InRead);
		}

		private bool DeleteIndices(bool StateUrl)
		{
			if (GetAgeButton > 0 && xlReader.NodeType == XmlNodeType.EndElement)
			{
				string CompareType = CreateLookupY();
				if (CompareType == "http://schemas.openxmlformats.org/markup-compatibility/2006:Fallback"
					|| CompareType == "http://schemas.openxmlformats.org/markup-compatibility/2006:Choice"
					|| CompareType == "http://schemas.openxmlformats.org/markup-compatibility/2006:AlternateContent")
				{
					GetAgeButton--;
					Version1MD5.Pop();
					while (!(xlReader.LocalName == "AlternateContent" && xlReader.NodeType == XmlNodeType.EndElement))
					{
						if (Forwarder != null) Forwarder(xlReader.LocalName);
						if (!xlReader.Read()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					}
					return AddKeyword();
				}
			}
			return StateUrl;
		}

		private bool OnScopeChanged()
		{
			if (xlReader.NodeType == XmlNodeType.EndElement) return AddKeyword();
			if (ShowSpinner) return AddKeyword();
			string Tag = CtorBadXri();

			if (!AddKeyword()) return false;
			while (!AddMembers(Tag))
			{
				switch (CreateLookupY())
				{
					case "http://schemas.openxmlformats.org/markup-compatibility/2006:Fallback":
						GetAgeButton++;
						Version1MD5.Push("");
						return AddKeyword();
					case "http://schemas.openxmlformats.org/markup-compatibility/2006:Choice":
						string RequiredNamespaces = GetAttribute("Requires");
						if (VisitCaseLabel(RequiredNamespaces))
						{
							GetAgeButton++;
							Version1MD5.Push(xlReader.LookupNamespace(RequiredNamespaces));
							return AddKeyword();
						}
						xlReader.Skip();
						break;
					default:
						xlReader.Skip();
						break;
				}
			}
			return true;
		}

		private bool VisitCaseLabel(string ToDoSynonym)
		{
			string[] Ns = ToDoSynonym.Split((char[])null, StringSplitOptions.RemoveEmptyEntries); //The required namespaces are separated by space.

			foreach (string Prefix in Ns)
			{
				string Uri = xlReader.LookupNamespace(Prefix);

				switch (ChunkRecs)
				{
					case TExcelFileFormat.v2003:
						return false;
					case TExcelFileFormat.v2007:
						return false;
					case TExcelFileFormat.v2010:
						if (!Test2798(Uri)) return false;
						break;
					case TExcelFileFormat.v2013:
						if (!Test2798(Uri) && !AddVirtuals(Uri)) return false;
						break;
					case TExcelFileFormat.v2016:
						if (!Test2798(Uri) && !AddVirtuals(Uri) && !FromXmlString(Uri)) return false;
						break;
					case TExcelFileFormat.v2019:
						if (!Test2798(Uri) && !AddVirtuals(Uri) && !FromXmlString(Uri) && !OnRender(Uri)) return false;
						break;
					case TExcelFileFormat.v2021:
						if (!Test2798(Uri) && !AddVirtuals(Uri) && !FromXmlString(Uri) && !OnRender(Uri) && !FromStream(Uri)) return false;
						break;
					case TExcelFileFormat.v2023:
						if (!Test2798(Uri) && !AddVirtuals(Uri) && !FromXmlString(Uri) && !OnRender(Uri) && !FromStream(Uri) && !AddTypeMembers(Uri)) return false;
						break;
				}
			}
			return true;
		}

		private bool FromXmlString(string PropertyKeys)
		{
			return false;
		}

		private bool OnRender(string FontWeight)
		{
			return false;
		}

		private bool FromStream(string IsLast)
		{
			return false;
		}

		private bool AddTypeMembers(string ShowBaseTypes)
		{
			return false;
		}

		private bool AddVirtuals(string InnerStream)
		{
			//Excel office 2013 does not follow the rules of mc:Optional to ignore unknown namespace extensions.
			//http://social.msdn.microsoft.com/Forums/en-AU/os_standardsprotocols/thread/e50ba1d1-9e90-4a6e-9188-67205744dfa2
			//This is the list of supported namespaces as we have seen them on files on the wild.
			return InnerStream == "http://schemas.microsoft.com/office/spreadsheetml/2010/11/main"
				|| InnerStream == "http://schemas.microsoft.com/office/drawing/2012/timeslicer"
				|| InnerStream == "http://schemas.microsoft.com/office/webextensions/webextension/2010/11"
				|| InnerStream == "http://schemas.microsoft.com/office/drawing/2012/slicer"
				;
		}

		private bool Test2798(string LocalBinding)
		{
			return LocalBinding == "http://schemas.microsoft.com/office/drawing/2010/main"
				|| LocalBinding == "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main"
				|| LocalBinding == "http://schemas.microsoft.com/office/drawing/2007/8/2/chart"
				;
		}

		internal bool GetErrmsg(out string NIndexesWas)
		{
			NIndexesWas = null;
			if (xlReader == null) return false;
			bool InRead = xlReader.Read();
			if (InRead && xlReader.HasValue) NIndexesWas = xlReader.Value;
			while (InRead && xlReader.NodeType != XmlNodeType.Element && xlReader.NodeType != XmlNodeType.EndElement)
			{
				InRead = xlReader.Read();
			}
			return InRead;
		}

		internal void EvenModTwoPow()
		{
			string KeepNameOfThis = xlReader.Name;
			if (!AddKeyword()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			if (Stylize() && xlReader.Name == KeepNameOfThis)
			{
                if (!AddKeyword()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}
		}

		internal void WriteLeb128()
		{
			string KeepNameOfThis = xlReader.Name;

			if (!ShowSpinner)
			{
				while (!Stylize() || xlReader.Name != KeepNameOfThis)
				{
					if (!AddKeyword()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
				}
			}

			if (!AddKeyword()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
		}

		internal string AppendCSS()
		{
			string Ret = xlReader.ReadOuterXml();
			if (string.IsNullOrEmpty(Ret)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			xlReader.MoveToContent();
			return Ret;
		}

		internal string TestSize12()
		{
			string Ret = xlReader.ReadInnerXml();
			xlReader.MoveToContent();
			return Ret;
		}

		internal string CreateLookupY()
		{
			if (xlReader.NamespaceURI == OldPosition) return xlReader.LocalName;
			return xlReader.NamespaceURI + ":" + xlReader.LocalName;
		}

		internal string ResolveTypeId()
		{
			return xlReader.LocalName;
		}

		internal string CtorBadXri()
		{
			return xlReader.Name;
		}

		internal string AddModifiers()
		{
			return xlReader.LocalName;
		}

		internal string HasAggregates()
		{
			return xlReader.NamespaceURI;
		}

		internal string DivideBySize()
		{
			return xlReader.Prefix;
		}


		internal string TestFirst()
		{
			string Ret = GetStreamQueue(xlReader.ReadElementContentAsString());
			xlReader.MoveToContent();
			return Ret;
		}

		internal string GetMagnitude()
		{
			string KeepNameOfThis = xlReader.Name;
			char[] tmp = new char[256];
			int len;
			StringBuilder SB = new StringBuilder();
			while ((len = ((XmlTextReader)xlReader).ReadChars(tmp, 0, tmp.Length)) > 0)
			{
				SB.Append(tmp, 0, len);
				if (xlReader.Name != KeepNameOfThis) break;
			}
			return SB.ToString();
		}

		internal double SetExpandedSql()
		{
			double Ret = xlReader.ReadElementContentAsDouble();
			xlReader.MoveToContent();
			return Ret;
		}

		internal object GetTop()
		{
			string Ret = xlReader.ReadElementContentAsString();
			double Val;
			if (double.TryParse(Ret, NumberStyles.Any, CultureInfo.InvariantCulture, out Val))
			{
				xlReader.MoveToContent();
				return Val;
			}
			xlReader.MoveToContent();
			return TFormulaMessages.ForMember(Ret, true);
		}

		internal int OnToggle()
		{
			int Ret = xlReader.ReadElementContentAsInt();
			xlReader.MoveToContent();
			return Ret;

		}

		internal long IsNamedAssign()
		{
			long Ret = xlReader.ReadElementContentAsLong();
			xlReader.MoveToContent();
			return Ret;
		}

		internal TRichString QueryWithJoin(IFlexCelFontList EventMinute)
		{
			return DataElement.RangeOfNumbers(this, EventMinute);
		}

		internal bool Stylize()
		{
			if (xlReader == null) return true;
			return xlReader.NodeType == XmlNodeType.EndElement;
		}

		internal bool AddMembers(string ExecutingQuery)
		{
			if (xlReader == null) return true;
			if (!DeleteIndices(true)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			bool Ret = xlReader.NodeType == XmlNodeType.EndElement;
			if (Ret) IsGenericType(ExecutingQuery);
			return Ret;
		}

		internal bool SetCairoColor(string ServiceTypes)
		{
			if (xlReader == null) return true;
			if (!DeleteIndices(true)) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			bool Ret = xlReader.NodeType == XmlNodeType.EndElement;
			if (Ret)
			{
				RemoveTopLevel();
				IsGenericType(ServiceTypes);
			}
			return Ret;
		}

		private void IsGenericType(string Strict)
		{
			if (CtorBadXri() != Strict) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			AddKeyword();
		}

		internal bool ShowSpinner => xlReader.IsEmptyElement;

		internal bool HasAttribute(string IsDistinct)
		{
			return xlReader.GetAttribute(IsDistinct) != null;
		}

		internal TXlsxAttribute[] SameSign()
		{
			TXlsxAttribute[] ret = new TXlsxAttribute[xlReader.AttributeCount];
			int i = 0;
			if (xlReader.HasAttributes)
			{
				while (xlReader.MoveToNextAttribute())
				{
					ret[i] = new TXlsxAttribute(xlReader.NamespaceURI, xlReader.LocalName, xlReader.Value, xlReader.Prefix);
					i++;
				}
			}
			xlReader.MoveToElement();
			return ret;
		}

		internal string GetAttribute(string CompensationId)
		{
			return GetStreamQueue(xlReader.GetAttribute(CompensationId));
		}

		internal string GetAttribute(string InnerScheduler, string EncodedName)
		{
			return GetStreamQueue(xlReader.GetAttribute(InnerScheduler, EncodedName));
		}

		internal string CheckNext(string JumpOrigins)
		{
			return GetStreamQueue(xlReader.GetAttribute(JumpOrigins, PreActions.DefaultFilter));
		}

		internal byte[] GetLeaseStatus(string Headliner, string ChildSpaces, int ToolItem, int Between)
		{
			foreach (FlexCel.Core.CorSymVarFlag rel in NumLdloca.NamedRegister1(Headliner, ChildSpaces))
			{
				string RelFile;
				return IsBaseEvent(Between, ToolItem, Headliner, rel.LiteralInteger, out RelFile);
			}
			return null;
		}

		internal string BaseDirectory => NullRoleId;

		internal FlexCel.Core.EditingMode[] ShouldBeFalse(string SendQueueSize, string RouteType)
		{
			List<FlexCel.Core.EditingMode> EditProperties = null;
			foreach (FlexCel.Core.CorSymVarFlag rel in NumLdloca.ProcessGuards(SendQueueSize).Values)
			{
				if (rel.ThisAssembly == RouteType)
				{
					FlexCel.Core.EditingMode R = SetWindowPos(SendQueueSize, rel);
					if (R != null)
					{
						if (EditProperties == null) EditProperties = new List<FlexCel.Core.EditingMode>();
						EditProperties.Add(R);
					}
				}
			}

			if (EditProperties == null) return null;
			return EditProperties.ToArray();
		}

		internal FlexCel.Core.EditingMode[] Test2x2x1(string WasProcessed, params string[] HasArglist)
		{
			List<FlexCel.Core.EditingMode> EditProperties = null;
			foreach (FlexCel.Core.CorSymVarFlag rel in NumLdloca.ProcessGuards(WasProcessed).Values)
			{
				if (!AppendType(rel.ThisAssembly, HasArglist))
				{
					FlexCel.Core.EditingMode R = SetWindowPos(WasProcessed, rel);
					if (R != null)
					{
						if (EditProperties == null) EditProperties = new List<FlexCel.Core.EditingMode>();
						EditProperties.Add(R);
					}
				}
			}

			if (EditProperties == null) return null;
			return EditProperties.ToArray();
		}

		private FlexCel.Core.EditingMode SetWindowPos(string NameCache, FlexCel.Core.CorSymVarFlag IsFamily)
		{
			string URIId = IsFamily.LiteralInteger;
			string RelFile = TestOut(NameCache, URIId);

			if (!NumLdloca.CheckReply(RelFile)) return new FlexCel.Core.EditingMode();

			using (OAuthHybrid RelXml = NumLdloca.SetRequisition(RelFile))
			{
				if (RelXml == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, new object[] { TopMargin, RelFile });
				return Lines1(RelXml, IsFamily, true);
			}
		}

		private bool AppendType(string ImageFormats, string[] NestedSource)
		{
			for (int i = 0; i < NestedSource.Length; i++)
			{
				if (ImageFormats == NestedSource[i]) return true;
			}
			return false;
		}

		internal byte[] AssertPoint(string PrefSize, out string MergeLayerDown)
		{
			return IsBaseEvent(0, 0, string.Empty, PrefSize, out MergeLayerDown);
		}

		internal byte[] Dequeue(string TextMarkers, int IndentCaseBody, int Street, out string IsAllDay, out string Value3)
		{
			return TestGDC(TextMarkers, IndentCaseBody, Street, PreActions.DefaultFilter, out IsAllDay, out Value3);
		}

		internal byte[] TestGDC(string EscChar, int NavigateUri, int IsImported, string Substitution,
			out string EditMode, out string DnsSafeHost)
		{
			string RelFile = xlReader.GetAttribute(EscChar, Substitution);
			FlexCel.Core.CorSymVarFlag RelInfo;
			byte[] R = AsInsert(RelFile, NavigateUri, IsImported, Substitution, out EditMode, out RelInfo);
			DnsSafeHost = RelInfo.LiteralInteger;
			return R;
		}

		internal byte[] AsInsert(string ClientMode, int ErrorStream, int WasDisposed, string HasScopes, out string PathAndQuery,
			out FlexCel.Core.CorSymVarFlag UseExplict)
		{
			UseExplict = default(FlexCel.Core.CorSymVarFlag);
			PathAndQuery = null;

			if (ClientMode == null) return null;
			if (DroppedDups == null) return null;

			if (!DroppedDups.FillNode(ClientMode, out UseExplict)) return null;


			if (string.IsNullOrEmpty(UseExplict.LiteralInteger)) return null;
			if (string.Equals(UseExplict.LiteralInteger, "NULL", StringComparison.Ordinal)) return null;

			string RelFile = UseExplict.LiteralInteger;

			return IsBaseEvent(ErrorStream, WasDisposed, DroppedDups.LastRecord, RelFile, out PathAndQuery);
		}

		private byte[] IsBaseEvent(int Counter6, int IsCacheValid, string InStream, string ImportPaths, out string TypExpression)
		{
			string RelFile = string.IsNullOrEmpty(InStream) ? ImportPaths : TestOut(InStream, ImportPaths);
			if (!NumLdloca.CheckReply(RelFile))
			{
				NodeToEnd(RelFile);
				TypExpression = null;
				return null;
			}

			using (OAuthHybrid RelXml = NumLdloca.SetRequisition(RelFile))
			{
				if (RelXml == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, new object[] { TopMargin, RelFile });
				TypExpression = RelXml.Succeeded;
				return SetAuthor(Counter6, IsCacheValid, RelXml);
			}
		}

		private void NodeToEnd(string WatermarkText)
		{
			if (!Label5 && (Discard & TExcelFileErrorActions.ErrorOnXlsxMissingPart) != 0)
			{
				XlsMessages.ThrowException(XlsErr.ErrMissingPart, new object[] { TopMargin, WatermarkText });
			}
			if (FlexCelTrace.Enabled) FlexCelTrace.Write(new TXlsxMissingPartError(XlsMessages.GetString(XlsErr.ErrMissingPart,
										new object[] { TopMargin, WatermarkText }), TopMargin, WatermarkText));
		}

		private static byte[] SetAuthor(int LastResult, int ImageSize, OAuthHybrid Tracks)
		{
			Stream InStream = Tracks.TestInnerEnum();

			byte[] R = new byte[LastResult + InStream.Length];
			Sh.Read(InStream, R, ImageSize, (int)InStream.Length);

			return R;
		}

		internal FlexCel.Core.EditingMode Activate(string IndentLevel)
		{
			FlexCel.Core.CorSymVarFlag TargetType = DroppedDups.NotifyExited(IndentLevel);
			string URIId = TargetType.LiteralInteger;
			string RelFile = TestOut(DroppedDups.LastRecord, URIId);

			if (!NumLdloca.CheckReply(RelFile))
			{
				NodeToEnd(RelFile);
				return new FlexCel.Core.EditingMode();
			}

			using (OAuthHybrid RelXml = NumLdloca.SetRequisition(RelFile))
			{
				if (RelXml == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, new object[] { TopMargin, RelFile });
				return Lines1(RelXml, TargetType, false);
			}
		}

		private FlexCel.Core.EditingMode Lines1(OAuthHybrid NewReference, FlexCel.Core.CorSymVarFlag ActivityType, bool ColorReference)
		{
			FlexCel.Core.EditingMode R = new FlexCel.Core.EditingMode();

			R.DiskName = ActivityType;
			R.TargetNames = NewReference.Succeeded;
			R.UrlModifier = SetAuthor(0, 0, NewReference);

			foreach (FlexCel.Core.CorSymVarFlag rel in NewReference.TryHandlePaste())
			{
				string RelFile = TestOut(NewReference.LastRecord, rel.LiteralInteger);

				if (!NumLdloca.CheckReply(RelFile))
				{
					if (!ColorReference) NodeToEnd(RelFile);
					continue;
				}

				using (OAuthHybrid RelXml = NumLdloca.SetRequisition(RelFile))
				{
					if (RelXml == null) XlsMessages.ThrowException(XlsErr.ErrMissingPart, new object[] { TopMargin, RelFile });
					R.Subscribers.Add(Lines1(RelXml, rel, ColorReference));
				}
			}

			return R;
		}

		internal bool FromComponents(string NodeType, bool DayEntryHTML)
		{
			string val = xlReader.GetAttribute(NodeType);
			if (val == null || val.Length == 0) return DayEntryHTML;
			return FlexCel.Core.LogWriter.GetArgNames(val);
		}

		internal bool? SetWatermark(string LogOnText)
		{
			string val = xlReader.GetAttribute(LogOnText);
			if (val == null || val.Length == 0) return null;
			return FlexCel.Core.LogWriter.GetArgNames(val);
		}


		internal double TestInit(string TaskQueue, double RangeStart)
		{
			string val = xlReader.GetAttribute(TaskQueue);
			if (val == null || val.Length == 0) return RangeStart;
			return Convert.ToDouble(val, CultureInfo.InvariantCulture);
		}

		internal int AddEvents(string DeleteEmails, int AssertMessage)
		{
			string val = xlReader.GetAttribute(DeleteEmails);
			if (val == null || val.Length == 0) return AssertMessage;
			if (Label5) return ModelDirective(DeleteEmails, AssertMessage);
			return Convert.ToInt32(val, CultureInfo.InvariantCulture);
		}

		internal int ModelDirective(string Unique, int HttpResponse)
		{
			string val = xlReader.GetAttribute(Unique);
			if (val == null || val.Length == 0) return HttpResponse;
			int Ret = 0;
			return int.TryParse(val, NumberStyles.Number, CultureInfo.InvariantCulture, out Ret) ? Ret : HttpResponse;
		}

		internal int? GetExecutor(string RemoteUsername)
		{
			string val = xlReader.GetAttribute(RemoteUsername);
			if (val == null || val.Length == 0) return null;
			return Convert.ToInt32(val, CultureInfo.InvariantCulture);
		}

		internal long CanConvertFrom(string IsRuntime, int IndentEnumBody)
		{
			string val = xlReader.GetAttribute(IsRuntime);
			if (val == null || val.Length == 0) return IndentEnumBody;
			return Convert.ToInt64(val, CultureInfo.InvariantCulture);
		}

		internal long TestValue(string IgnoredIfNull, long CommandMode)
		{
			string val = xlReader.GetAttribute(IgnoredIfNull);
			if (val == null || val.Length == 0) return CommandMode;
			return Convert.ToInt64(val, 16);
		}

		internal double WriteIntPtr(string IndexFilePath, int ToFormat)
		{
			return AddEvents(IndexFilePath, ToFormat) / 60000.0;
		}

		internal double? RunTestIn(string VirtualMember)
		{
			string val = xlReader.GetAttribute(VirtualMember);
			if (val == null) return null;
			return Deferred(val);
		}

		internal double VariadicArgs3b(string MojePrezime, double Mapped3)
		{
			string val = xlReader.GetAttribute(MojePrezime);
			if (val == null) return Mapped3;
			return Deferred(val);

		}

		private double Deferred(string AllStreams)
		{
			if (AllStreams.EndsWith("%" ,StringComparison.Ordinal))
			{
				return BeginAsync(AllStreams.Substring(0, AllStreams.Length-1)) / 100.0;
			}
			else
			{
				return BeginAsync(AllStreams) / 100000.0;
			}
		}


		internal TDrawingCoordinate OnDisconnected(string LogUserName, TDrawingCoordinate PropertyA)
		{
			string val = xlReader.GetAttribute(LogUserName);
			if (val == null) return PropertyA;
			return PrintToConsole(val);
		}

		internal TDrawingCoordinate? TestEditHue(string AllFolders)
		{
			string val = xlReader.GetAttribute(AllFolders);
			if (val == null) return null;
			return PrintToConsole(val);

		}

		internal TDrawingCoordinate PrintToConsole(string ModulePath)
		{
			if (ModulePath.Length > 2)
			{
				switch (ModulePath.Substring(ModulePath.Length - 2))
				{
					case "cm": return TDrawingCoordinate.FromCm(BeginAsync(ModulePath.Substring(0, ModulePath.Length - 2)));
					case "mm": return TDrawingCoordinate.FromMm(BeginAsync(ModulePath.Substring(0, ModulePath.Length - 2)));
					case "in": return TDrawingCoordinate.FromInches(BeginAsync(ModulePath.Substring(0, ModulePath.Length - 2)));
					case "pt": return TDrawingCoordinate.FromPoints(BeginAsync(ModulePath.Substring(0, ModulePath.Length - 2)));
					case "pc": return TDrawingCoordinate.ShouldSwitch(BeginAsync(ModulePath.Substring(0, ModulePath.Length - 2)));
					case "pi": return TDrawingCoordinate.ReIndex(BeginAsync(ModulePath.Substring(0, ModulePath.Length - 2)));
				}
			}

			long Ret;
			if (!long.TryParse(ModulePath, NumberStyles.Integer, CultureInfo.InvariantCulture, out Ret))
			{
				if (Label5) Ret = 0;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "DrawingCoordinate", ModulePath);
			}
			return new TDrawingCoordinate(Ret);
		}

		private double BeginAsync(string IsolationLevel)
		{
			double Ret;
			if (!double.TryParse(IsolationLevel, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Ret))
			{
				if (Label5) return 0;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "DrawingCoordinate", IsolationLevel);
			}
			return Ret;
		}

		internal TCellAddress ReadMemory(string DefaultLabel)
		{
			string val = xlReader.GetAttribute(DefaultLabel);
			if (val == null) return null;
			return new TCellAddress(val);
		}

		internal TXlsCellRange ApplyFilter(string TargetPath, bool Levels)
		{
			string val = xlReader.GetAttribute(TargetPath);
			if (val == null) return null;
			return EndExists(val, Levels);
		}

		private TXlsCellRange EndExists(string MessageVersion, bool BagType)
		{
			TXlsCellRange R = new TXlsCellRange(MessageVersion);
			if (BagType || R == null) return R;
			return R.Dec();
		}

		internal TXlsCellRange[] ResolveTypeOf(string Deletions, bool FieldSelection)
		{
			string val = xlReader.GetAttribute(Deletions);
			return RegisterFrame(FieldSelection, val);
		}

		internal TXlsCellRange[] RegisterFrame(bool TenantType, string EqualsSign)
		{
			List<TXlsCellRange> Ret = new List<TXlsCellRange>();
			if (EqualsSign == null) return null;
			foreach (string s in EqualsSign.Split(' '))
			{
				if (!string.IsNullOrEmpty(s))
				{
					string sTrim = s.Trim();
					if (sTrim.Length == 0) continue;

					Ret.Add(EndExists(sTrim, TenantType));
				}
			}

			return Ret.ToArray();
		}

		public void Dispose()
		{
			if (NumLdloca != null) NumLdloca.TrySetValue1();
			if (xlReader != null) xlReader.Close();

			if (Pdbver2 != null)
			{
				while (Pdbver2.Count > 0)
				{
					ManyRegSym rs = Pdbver2.Pop();
					if (rs.ActiveEdges != null) rs.ActiveEdges.Close();
				}
			}
			if (CaretOpacity != null) CaretOpacity.Dispose();
			if (NotResponded != null) 
			{
				NotResponded.Dispose();
				NotResponded = null;
			}
			GC.SuppressFinalize(this);
		}

		internal string LargeImage
		{
			get 
			{
				if (Version1MD5.Count == 0) return string.Empty;
				return Version1MD5.Peek(); 
			}
		}

		internal void PutBuffer(TExcelFileFormat JoinVariable)
		{
			SeqNoComparer.Push(ChunkRecs);
			ChunkRecs = JoinVariable;
		}

		internal void RemoveTopLevel()
		{
			ChunkRecs = SeqNoComparer.Pop();
		}

		internal static XmlReader AddResumePoint(StringReader HmacProvider)
		{
			XmlReaderSettings Settings = new XmlReaderSettings();
			Settings.ConformanceLevel = ConformanceLevel.Fragment;
			Settings.CloseInput = false;
			return XmlReader.Create(HmacProvider, Settings);
		}

		internal static bool Unprocessed(XmlReader PublicBlobName)
		{
			if (PublicBlobName == null) return false;
			bool Ret = PublicBlobName.Read();
			while (Ret && PublicBlobName.NodeType != XmlNodeType.Element && PublicBlobName.NodeType != XmlNodeType.EndElement)
			{
				Ret = PublicBlobName.Read();
			}
			return Ret;
		}

		public static void CheckCharacter(XmlReader Restarted)
		{
			if (Restarted == null) return;
			if (Restarted.NodeType == XmlNodeType.Element) return;
			bool Ret = Restarted.Read();
			while (Ret && Restarted.NodeType != XmlNodeType.Element && Restarted.NodeType != XmlNodeType.EndElement)
			{
				Ret = Restarted.Read();
			}
		}
	}
}
