/*
 * Writes an Office Open XML package part by part. Callers open a part with HasOverrides or
 * ReadNormal, write its XML through the element, attribute and text helpers, and record
 * relationships that StoredContext serializes. Elements can be pushed as deferred entries on the
 * Regions stack, and a start tag is written only once something is written inside it, so empty
 * optional elements vanish. Binary parts queued with SetVersionInfo are written when the next XML
 * part opens or on Dispose. Part names are kept unique across the package.
 */
using System.Xml;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;
using FlxSy = FlexCel.Core.SY;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System;
using System.Linq;

namespace FlexCel.XlsAdapter
{
#pragma warning disable 1591 //missing comment
	#region MethodInput
	/// <summary>
	/// Holds one current XmlWriter at a time; opening any new part closes the previous writer
	/// first.
	/// </summary>
	internal sealed class MethodInput: FLOAT10, IDisposable
	{
		#region Variables
		/// <summary>
		/// Concatenated before relationship keys in TestTake2 so they form keys of their own.
		/// </summary>
		internal const string MyType = "\0\u0003";
		/// <summary>
		/// Names of every part created so far; Protect and ResolveTypeRef use it to keep names
		/// unique.
		/// </summary>
		private readonly HashSet<string> IsDragging = new HashSet<string>();
		/// <summary>
		/// One relationship set per source part name, created on first use by VisitChoice or
		/// OpenReplica.
		/// </summary>
		private readonly Dictionary<string, Panorama> WorkingSet64 = new Dictionary<string, Panorama>();
		/// <summary>
		/// Prefix passed to every relationship set when it builds ids; chosen in the constructor.
		/// </summary>
		private readonly string PositiveLimit;
		/// <summary>
		/// Writer of the part currently open, or null after a binary part was written or before any
		/// part was opened.
		/// </summary>
		private XmlWriter Resource;
		private readonly FlexCel.Core.DateFormat StoredContext;
		/// <summary>
		/// Entry of the XML part currently open; RotationY reads its name, so relationship helpers
		/// that use it need a part opened by ReadNormal.
		/// </summary>
		private ByteArrayClass AudioGreeting;
		/// <summary>
		/// Stack of elements opened with ToEditSpan. A non-null entry is a start tag not yet
		/// written; null means the tag is already in the output.
		/// </summary>
		private readonly List<SetUpFixture> Regions;
		/// <summary>
		/// Binary parts waiting to be written; ReadData drains them.
		/// </summary>
		private readonly List<EventReader> CreateIndexes;
		/// <summary>
		/// Next number to hand out for each part base path, used by AddArgs.
		/// </summary>
		private readonly Dictionary<string, int> EmitTotal;
		/// <summary>
		/// Prefix used for elements and attributes written by the shorthand helpers.
		/// </summary>
		internal string Example;
		/// <summary>
		/// UTF-8 without a byte order mark, leaving the underlying stream open when the writer
		/// closes.
		/// </summary>
		private readonly XmlWriterSettings DataProperty;
		#endregion

		/// <summary>
		/// The package container is only created when a stream is given, and that stream must be
		/// readable. Every part-creating method relies on the container, so pass a stream before
		/// opening parts.
		/// </summary>
		public MethodInput(Stream SpaRoom11, bool TextLines, bool ConfigLock, MockPipelines IsDouble): base(IsDouble)
		{
			if (SpaRoom11 != null)
			{
				if (!SpaRoom11.CanRead)
					XlsMessages.ThrowException(XlsErr.ErrStreamNeedsReadAccess);

				StoredContext = new FlexCel.Core.DateFormat(SpaRoom11);
			}

			EmitTotal = new Dictionary<string, int>();
			Regions = new List<SetUpFixture>();
			CreateIndexes = new List<EventReader>();
			DataProperty = new XmlWriterSettings();
			DataProperty.Encoding = new UTF8Encoding(false);
			DataProperty.CloseOutput = false;
			
			if (ConfigLock) 
				PositiveLimit = "rId";
			else
				PositiveLimit = "flId";
		}


		#region Functions
		/// <summary>
		/// Picks the next free numbered part path, content type, relationship type and root element
		/// name for a sheet kind. International macro sheets use a separate path and types when
		/// BinaryData is set.
		/// </summary>
		internal RevisionClass SetStaticType(TSheetType Issued, bool BinaryData)
		{
			switch (Issued)
			{
				case TSheetType.Worksheet:
					return new RevisionClass(AddArgs("/xl/worksheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml", PreActions.TcpEndpoint, "worksheet");

				case TSheetType.Chart:
					return new RevisionClass(AddArgs("/xl/chartsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.chartsheet+xml", PreActions.MethodSymbols, "chartsheet");

				case TSheetType.Dialog:
					return new RevisionClass(AddArgs("/xl/dialogsheets/sheet"), "application/vnd.openxmlformats-officedocument.spreadsheetml.dialogsheet+xml", PreActions.ReceiveQueue, "dialogsheet");

				case TSheetType.Macro:
					if (BinaryData)
						return new RevisionClass(AddArgs("/xl/macrosheets/intlsheet"), "application/vnd.ms-excel.intlmacrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet", "macrosheet");

					return new RevisionClass(AddArgs("/xl/macrosheets/sheet"), "application/vnd.ms-excel.macrosheet+xml", "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet", "macrosheet");

				case TSheetType.Other:
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);

					return null;
			}
		}

		/// <summary>
		/// Returns the next numbered file for a base path. The first call for
		/// "/xl/worksheets/sheet" gives "/xl/worksheets/sheet1.xml" and stores 2; the next returns
		/// 2 and stores 3.
		/// </summary>
		private string AddArgs(string AutoFlush)
		{
			if (!EmitTotal.TryGetValue(AutoFlush, out int Count))
			{
				Count = 1;
				EmitTotal[AutoFlush] = 2;
			}
			else
			{
				EmitTotal[AutoFlush]++;
			}

			return FindSection(AutoFlush, Count);
		}

		/// <summary>
		/// Uses invariant culture so numbers never pick up locale digits or separators.
		/// </summary>
		internal static string FindSection(string PrimaryColor, int WebMethod)
		{
			return PrimaryColor + WebMethod.ToString(CultureInfo.InvariantCulture) + ".xml";
		}

		/// <summary>
		/// Opens a new XML part and points the writer at it; ReadNormal closes any previous writer
		/// first.
		/// </summary>
		internal void HasOverrides(string InputHint, string IsWin32)
		{
			var s = ReadNormal(InputHint, IsWin32);
			Resource = XmlWriter.Create(s, DataProperty);
		}

		/// <summary>
		/// Writes to a caller-owned stream with no XML declaration, bypassing the package and
		/// part-name tracking.
		/// </summary>
		internal void InitObj1(Stream Configurates, Encoding TimeType)
		{
			XmlWriterSettings Settings = new XmlWriterSettings();
			Settings.OmitXmlDeclaration = true;
			Settings.CloseOutput = false;
			Settings.Encoding = TimeType;
			Resource = XmlWriter.Create(Configurates, Settings);
		}


		/// <summary>
		/// Order matters: the old writer is closed before queued binary parts are flushed, and the
		/// name is registered before the part is created, so a duplicate name fails instead of
		/// overwriting.
		/// </summary>
		internal Stream ReadNormal(string OrderbyToken, string EmptySubject)
		{
			if (Resource != null)
			{
				Resource.Close();
				Resource = null;
			}

			ReadData();
			Protect(OrderbyToken);
			AudioGreeting = StoredContext.AddCandidate(OrderbyToken, EmptySubject);
			return AudioGreeting.OrTest();
		}

		/// <summary>
		/// Registering the same part name twice raises an internal error.
		/// </summary>
		private void Protect(string HandlerFactory)
		{
			if (IsDragging.Contains(HandlerFactory))
				FlxMessages.ThrowException(FlxErr.ErrInternal);

			IsDragging.Add(HandlerFactory);
		}

		/// <summary>
		/// Returns the name unchanged if it is unused. Otherwise it splits off the extension and up
		/// to five trailing digits and counts upward until a free name appears: with "sheet12.xml"
		/// taken, it tries "sheet13.xml"; with "vbaProject.bin" taken, it tries "vbaProject1.bin".
		/// </summary>
		internal string ResolveTypeRef(string Boolean2)
		{
			if (!IsDragging.Contains(Boolean2)) return Boolean2;

			string Name = Boolean2;
			int Pos = Name.LastIndexOf('.');
			if (Pos < 0) Pos = Name.Length;

			string Ext = Pos < Name.Length ? Name.Substring(Pos) : "";
			int i = Pos - 1;
			for (; i >= 0; i--)
			{
				// Stops at the first non-digit or after five digits, so int.Parse below never
				// overflows.
				if (Name[i] < '0' || Name[i] > '9' || Pos - i >= 6) break;
			}

			string Base = Name.Substring(0, i + 1);

			int Num = 0;
			if (i+1 < Pos)
				Num = int.Parse(Name.Substring(i + 1, Pos - (i + 1)), NumberStyles.Integer);

			do
			{
				// Before the counter could overflow, an "a" is inserted before the extension and
				// counting restarts at 1.
				if (Num > 1073741823)
				{ 
					Ext = "a" + Ext;
					Num = 0;
				}

				Num++;
				Name = Base + Num.ToString(CultureInfo.InvariantCulture) + Ext;
			}
			while (IsDragging.Contains(Name));

			return Name;
		}

		/// <summary>
		/// Writes every queued binary part in queue order, then empties the queue so nothing is
		/// written twice.
		/// </summary>
		private void ReadData()
		{
			foreach (EventReader Cmd in CreateIndexes)
			{
				string Name = Cmd.StateDisabled;
				CheckIndices(Name, Cmd.RETURN, Cmd.Commutes);
			}

			CreateIndexes.Clear();
		}

		internal void CheckIndices(string Tasklist, string HasFields, byte[] AliasToken)
		{
			GetDefaultSize(Tasklist, HasFields, AliasToken, 0);
		}

		/// <summary>
		/// Only queues the part; its bytes are written when the next XML part opens or on Dispose.
		/// </summary>
		internal void SetVersionInfo(string Touched, string AddNewLayer, byte[] ResetEmailSent)
		{
			CreateIndexes.Add(new EventReader(Touched, AddNewLayer, ResetEmailSent));
		}

		/// <summary>
		/// Writes a binary part at once, starting at the given offset in the data. The current
		/// writer is closed and the current entry cleared, so text helpers cannot be used again
		/// until another XML part is opened. Null data creates an empty part.
		/// </summary>
		internal void GetDefaultSize(string AllFoldings, string SubtypeId, byte[] ReadWindow, int SenderFactory)
		{
			if (Resource != null)
			{
				Resource.Close();
				Resource = null;
			}

			AudioGreeting = null;

			Protect(AllFoldings);
			using (Stream MyStream = StoredContext.AddCandidate(AllFoldings, SubtypeId).OrTest())
			{
				if (ReadWindow != null)
					MyStream.Write(ReadWindow, SenderFactory, ReadWindow.Length - SenderFactory);
			}
		}

		/// <summary>
		/// Returns the relationship id for a target from the source's relationship set, creating
		/// that set on first use.
		/// </summary>
		public string VisitChoice(string WindowCommands, string CountChanging, bool ScriptArgs)
		{
			Panorama Pair;
			if (!WorkingSet64.TryGetValue(WindowCommands, out Pair))
			{
				Pair = new Panorama();
				WorkingSet64.Add(WindowCommands, Pair);
			}

			return Pair.HasLayout(PositiveLimit, CountChanging, ScriptArgs);
		}

		/// <summary>
		/// Like VisitChoice but hands a caller-supplied key and id to the relationship set;
		/// EnterStopped checks what id comes back.
		/// </summary>
		public string OpenReplica(string ZoomComboBox, string RequestEmail, string RootElement, bool CustomerÆøå)
		{
			Panorama Pair;
			if (!WorkingSet64.TryGetValue(ZoomComboBox, out Pair))
			{
				Pair = new Panorama();
				WorkingSet64.Add(ZoomComboBox, Pair);
			}

			return Pair.AsyncNewString(PositiveLimit, RequestEmail, RootElement, CustomerÆøå);
		}

		/// <summary>
		/// A null source stands for the package root. The target is the current part, written as a
		/// path relative to the source.
		/// </summary>
		internal void ClearBundles([AllowNull] string UselessOption2, string DebuggerCore)
		{
			if (UselessOption2 == null)
			{
				string Target = Replace6(string.Empty, AudioGreeting.ParamType);
				StoredContext.SerializeList(string.Empty, Target, FlexCel.Core.MockLayout.AllCommands, DebuggerCore, VisitChoice(string.Empty, AudioGreeting.ParamType, true));
			}
			else
			{
				string Original = Replace6(UselessOption2, AudioGreeting.ParamType);
				StoredContext.SerializeList(UselessOption2, Original, FlexCel.Core.MockLayout.AllCommands, DebuggerCore, VisitChoice(UselessOption2, AudioGreeting.ParamType, true));
			}
		}

		/// <summary>
		/// True when the source already has a relationship to this key, which lets callers skip
		/// writing it a second time.
		/// </summary>
		private bool CanProcess(string MinimumItems, string PackingJsFile)
		{
			if (WorkingSet64.TryGetValue(MinimumItems, out Panorama Pair) && Pair.TestCGuidEmpty(PackingJsFile))
				return true;

			return false;
		}

		/// <summary>
		/// Adds a relationship from the current part to the given target unless one already exists.
		/// </summary>
		internal void ProcessCore(string CodeValue1, FlexCel.Core.MockLayout AllModes, string CurrentContext)
		{
			if (CanProcess(RotationY, CodeValue1)) return;
			StoredContext.SerializeList(RotationY, CodeValue1, AllModes, CurrentContext, VisitChoice(RotationY, CodeValue1, true));
		}

		internal void DecompileEvent(string EventEntryHTML, string BufferedEvents, FlexCel.Core.MockLayout FooDependency, string OldPassword)
		{
			if (CanProcess(EventEntryHTML, BufferedEvents)) return;
			StoredContext.SerializeList(EventEntryHTML, BufferedEvents, FooDependency, OldPassword, VisitChoice(EventEntryHTML, BufferedEvents, true));
		}

		/// <summary>
		/// The duplicate check and id lookup use IsImportant as the key, while LBraceToken is what
		/// gets written as the target.
		/// </summary>
		internal void MoveViewLeft(string LayoutNames, string LBraceToken, FlexCel.Core.MockLayout MethodInfos, string EmptyTemplate, string IsImportant)
		{
			if (CanProcess(LayoutNames, IsImportant)) return;

			StoredContext.SerializeList(LayoutNames, LBraceToken, MethodInfos, EmptyTemplate, VisitChoice(LayoutNames, IsImportant, true));
		}

		/// <summary>
		/// Writes the relationship even if the key already exists, and returns the id the
		/// relationship set assigned.
		/// </summary>
		internal string EnterStopped(string Dispatched, string TopIntentScore, FlexCel.Core.MockLayout EventSourcing, string AssignToken, string TagName, string HasLoadError)
		{
			string Default = OpenReplica(Dispatched, TagName, HasLoadError, true);
			StoredContext.SerializeList(Dispatched, TopIntentScore, EventSourcing, AssignToken, Default);
			return Default;
		}

		/// <summary>
		/// Part name of the current XML part; throws if no XML part is open.
		/// </summary>
		internal string RotationY => AudioGreeting.ParamType;

		public Encoding Servers => Resource.Settings.Encoding;
		#endregion

		/// <summary>
		/// Both paths get the same dummy host so Uri can compute a relative path: from
		/// "/xl/workbook.xml" to "/xl/worksheets/sheet1.xml" gives "worksheets/sheet1.xml", and
		/// from the root to "/xl/workbook.xml" gives "xl/workbook.xml".
		/// </summary>
		internal static string Replace6(string IsBsonNull, string IsConstructor)
		{
			Uri FromUri = new Uri("http://root" + IsBsonNull);
			Uri ToUri = new Uri("http://root" + IsConstructor);

			return FromUri.MakeRelativeUri(ToUri).ToString();
		}

		#region I_XlsxTextCreator
		/// <summary>
		/// Escapes characters XML cannot hold as _xHHHH_ and reports in AllEvents1 whether
		/// whitespace would be lost: a leading or trailing space or tab, or two in a row. In
		/// attribute mode (InvokeMethod) newlines break a whitespace run instead of being part of
		/// one. Returns the input object itself when nothing needs escaping.
		/// </summary>
		private static string RemoveEffect(string ContainerPort, bool InvokeMethod, out bool AllEvents1)
		{
			AllEvents1 = false;
			if (string.IsNullOrEmpty(ContainerPort)) return ContainerPort;

			StringBuilder Stream = null;
			int LastPos = 0;
			bool InSpace = true;

			for (int i = 0; i < ContainerPort.Length; i++)
			{
				unchecked
				{
					char c = ContainerPort[i];
					// Space and tab (and newline in text mode) are kept as is. Other control
					// characters and U+FFFE and U+FFFF are escaped, so "\r" becomes "_x000D_".
					if (c > 0xfffd || c <= 0x20)
					{
						if (c == 0x20 || c == '\t' || !InvokeMethod && c == '\n')
						{
							if (InSpace)
								AllEvents1 = true;
							else
								InSpace = true;

							continue;
						}

						InSpace = false;
					}
					else
					{
						InSpace = false;
						// An underscore that begins a literal _xHHHH_ pattern is escaped itself,
						// so "a_x0041_b" becomes "a_x005F_x0041_b" and reads back unchanged.
						if (c != '_' || i + 6 >= ContainerPort.Length || ContainerPort[i + 1] != 'x' || ContainerPort[i + 6] != '_') continue;
						bool IsCaught = true;
						for (int j = i + 2; j < i + 6; j++)
						{
							char d = ContainerPort[j];
							if (d >= '0' && d <= '9') continue;
							if (d >= 'a' && d <= 'f') continue;
							if (d >= 'A' && d <= 'F') continue;

							IsCaught = false; break;
						}

						if (!IsCaught) continue;
					}
				}

				// The builder is created only on the first character that needs escaping, and
				// unchanged runs are copied in one block from LastPos.
				if (Stream == null)
					Stream = new StringBuilder(ContainerPort.Length + 30);

				Stream.Append(ContainerPort, LastPos, i - LastPos);

				switch (ContainerPort[i])
				{
					case '\t': 
						Stream.Append('\t');
						break;

					case '\n':
						Stream.Append('\n');
						break;

					default:
						Stream.Append("_x")
							.Append((((int)ContainerPort[i])).ToString("X4", CultureInfo.InvariantCulture))
							.Append('_');
						break;
				}

				LastPos = i + 1;
			}

			if (InSpace) AllEvents1 = true;
			if (Stream == null) return ContainerPort;

			Stream.Append(ContainerPort, LastPos, ContainerPort.Length - LastPos);
			return Stream.ToString();
		}

		/// <summary>
		/// Must run while the element's start tag is still open, before any content.
		/// </summary>
		private void ParseEmptyText()
		{
			Resource.WriteAttributeString("xml", "space", null, "preserve");
		}

		#endregion

		#region I_XlsxTagCreator

		/// <summary>
		/// Starts a standalone document whose root element uses the main namespace, optionally
		/// declaring the r prefix for relationship ids.
		/// </summary>
		internal void CloseAsync([AllowNull] string SasToken, bool LogPath)
		{
			Resource.WriteStartDocument(true);
			Resource.WriteStartElement(SasToken, PreActions.TypeMode);
			if (LogPath)
				Resource.WriteAttributeString("xmlns", "r", null, PreActions.DefaultFilter);
		}

		internal void TestContains([AllowNull] string ReadOutEvents, string SettingName, string AsBsonArray)
		{
			Resource.WriteStartDocument(true);

			Resource.WriteStartElement(SettingName, ReadOutEvents, AsBsonArray);
		}

		/// <summary>
		/// Closes the root element and the document; pair it with CloseAsync or TestContains.
		/// </summary>
		internal void PrepareCommand()
		{
			Resource.WriteEndElement();
			Resource.WriteEndDocument();
		}

		internal void OpenScope(string Expando)
		{
			TestQueryNin(Expando, true);
		}

		/// <summary>
		/// Pushes a deferred element with the current prefix when MatchCase is true.
		/// </summary>
		internal void TestQueryNin(string DotToken, bool MatchCase)
		{
			GetResults(DotToken, Example, MatchCase);
		}

		internal void GetResults(string IsWriteable, string FixedLength, bool AdapterType)
		{
			ToEditSpan(IsWriteable, FixedLength, AdapterType, null);
		}

		/// <summary>
		/// When AttemptedValue is false, the element and every deferred ancestor are written at
		/// once, which lets attributes follow right after.
		/// </summary>
		internal void ToEditSpan(string InitLocals, string CurrentValue, bool AttemptedValue, [AllowNull] string IsSilhouette)
		{
			Regions.Add(new SetUpFixture(InitLocals, CurrentValue, IsSilhouette));
			if (!AttemptedValue) ClearMessages();
		}

		/// <summary>
		/// Writes pending start tags from the bottom of the stack up so nesting stays correct, then
		/// marks each one as written.
		/// </summary>
		private void ClearMessages()
		{
			for (int i = 0; i < Regions.Count; i++)
			{
				if (Regions[i] != null)
				{
					if (Regions[i].DataFormat != null || Regions[i].CSByte != null)
						Resource.WriteStartElement(Regions[i].DataFormat, Regions[i].XmlnsNamespace, Regions[i].CSByte);
					else
						Resource.WriteStartElement(Regions[i].XmlnsNamespace);
						
					Regions[i] = null;
				}
			}
		}

		/// <summary>
		/// Pops the innermost element. An end tag is written only if its start tag was written; a
		/// deferred element that got no content leaves no trace.
		/// </summary>
		internal void Diagnostics()
		{
			SetUpFixture Nd = Regions[Regions.Count - 1];
			Regions.RemoveAt(Regions.Count - 1);

			if (Nd == null) Resource.WriteEndElement();
		}

		/// <summary>
		/// Called before any output so deferred ancestors are written first; it does nothing when
		/// the innermost element is already written.
		/// </summary>
		private void WriteMemory()
		{
			if (Regions.Count == 0 || (Regions[Regions.Count - 1] == null)) return;
			ClearMessages();
		}

		internal void NaturalPaging(string CtorParams, string CssRule)
		{
			MinusKey1(CtorParams, CssRule, true);
		}
		
		/// <summary>
		/// Writes nothing when both flags are false. When Descrption is false, the element carries
		/// val="0"; when Descrption is true, it carries no val attribute.
		/// </summary>
		internal void GetInterceptor(string SupportedTypes, bool Conferences, bool Descrption)
		{
			if (!Conferences && !Descrption) return;
			WriteMemory();
			Resource.WriteStartElement(Example, SupportedTypes, null);
			if (Conferences && !Descrption) ScanAssemblyOf("val", Descrption);
			Resource.WriteEndElement();
		}

		internal void MinusKey1(string MergePolicy, string IsBsonArray, bool Dialect)
		{
			Exception2(MergePolicy, IsBsonArray, Dialect, Example, null);
		}

		/// <summary>
		/// With ValueProvider set and whitespace that would otherwise be lost, xml:space="preserve"
		/// is added. A null value writes an empty element.
		/// </summary>
		internal void Exception2(string DebugModule, [AllowNull] string Remote, bool ValueProvider, string JsonResponses, [AllowNull] string UselessOption1)
		{
			WriteMemory();
			string Val = RemoveEffect(Remote, false, out bool AllEvents1);

			if (AllEvents1 && ValueProvider)
			{
				Resource.WriteStartElement(JsonResponses, DebugModule, UselessOption1);
				ParseEmptyText();
				Resource.WriteString(Val);
				Resource.WriteEndElement();
				return;
			}

			Resource.WriteElementString(JsonResponses, DebugModule, UselessOption1, Val);
		}

		internal void BinaryGcd(string IsCharSetAuto)
		{
			SetParameter(IsCharSetAuto, true);
		}

		/// <summary>
		/// Writes text into the innermost open element; the preserve attribute is only possible
		/// while that element's start tag is still open.
		/// </summary>
		internal void SetParameter([AllowNull] string AppSettings, bool EqualValidator)
		{
			WriteMemory();
			string Val = RemoveEffect(AppSettings, false, out bool AllEvents1);

			if (AllEvents1 && EqualValidator)
				ParseEmptyText();

			Resource.WriteString(Val);
		}

		internal void VisitSource(string JoinExpression, uint FavoriteTeams)
		{
			WriteMemory();
			Resource.WriteElementString(Example, JoinExpression, null, FavoriteTeams.ToString(CultureInfo.InvariantCulture));
		}

		internal void RunElevated(string SqlServer, bool ElementNames)
		{
			WriteMemory();
			string val = ElementNames ? "1" : "0";
			Resource.WriteElementString(Example, SqlServer, null, val);
		}

		/// <summary>
		/// The "R" format keeps the double exact when it is read back.
		/// </summary>
		internal void TrickyCast6(string Millis, double TheCookie)
		{
			WriteMemory();
			Resource.WriteElementString(Example, Millis, null, TheCookie.ToString("R", CultureInfo.InvariantCulture));
		}

		internal void Substring(string UseRegex, int ControllerType)
		{
			WriteMemory();
			Resource.WriteElementString(Example, UseRegex, null, ControllerType.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Both delegates get this writer and write through its helpers.
		/// </summary>
		internal void Mutate(ESConsts AThing, ExcelFile BearerToken, bool IsUnknownBang)
		{
			SensorData.BuildBsonTrie(BearerToken, this, BearerToken, AThing, IsUnknownBang);
		}

		internal void AddImage(TRichString RefundAmount, ExcelFile ShowSpaces, bool ConsumerId)
		{
			SensorData.TDivIEx(ShowSpaces, this, ShowSpaces, RefundAmount, ConsumerId);
		}

		/// <summary>
		/// Booleans equal to their default are skipped; only a differing value is written as "1" or
		/// "0".
		/// </summary>
		internal void PeekReturnsVal(string WriteWindow, bool SizeOnDisk, bool Renderers)
		{
			if (SizeOnDisk == Renderers) return;

			ScanAssemblyOf(WriteWindow, SizeOnDisk);
		}

		/// <summary>
		/// RemoveMethod forces the attribute even when it equals its default.
		/// </summary>
		internal void PromptForAuth(string CommandTimeout, bool AllowedMethods, bool OnKeyword, bool RemoveMethod)
		{
			if (AllowedMethods == OnKeyword && !RemoveMethod) return;

			ScanAssemblyOf(CommandTimeout, AllowedMethods);
		}

		internal void ScanAssemblyOf(string AutoLoggerName, bool BuiltinType)
		{
			string Val = BuiltinType ? "1" : "0";

			WriteMemory();
			Resource.WriteAttributeString(AutoLoggerName, Val);
		}

		internal void ToDictionary(string MsDateUtc, bool IsInMemberBody)
		{
			string val = IsInMemberBody ? "true" : "false";
			WriteMemory();
			Resource.WriteAttributeString(MsDateUtc, val);
		}


		internal void ClassStart(string ScopeCompleted, int IsApproved)
		{
			string Val = Convert.ToString(IsApproved, CultureInfo.InvariantCulture);
			WriteMemory();
			Resource.WriteAttributeString(ScopeCompleted, Val);
		}

		/// <summary>
		/// Integer attribute skipped when it equals the given default; the long and double variants
		/// below follow the same rule.
		/// </summary>
		internal void GetMembers(string NoCallback, int SQLite, int ShowModifiers)
		{
			if (SQLite == ShowModifiers) return;

			ClassStart(NoCallback, SQLite);
		}

		internal void AddSourceFile(string ParentControl, long VersionFile)
		{
			string Val = Convert.ToString(VersionFile, CultureInfo.InvariantCulture);
			WriteMemory();
			Resource.WriteAttributeString(ParentControl, Val);
		}

		internal void HasView(string ReadBufferFull, long TimeSeconds, long CustomMapper)
		{
			if (TimeSeconds == CustomMapper) return;

			AddSourceFile(ReadBufferFull, TimeSeconds);
		}

		internal void GetTextArea(string IsCompiling, double SaveAll, double IsValueType)
		{
			if (SaveAll == IsValueType) return;

			DoCommute(IsCompiling, SaveAll);
		}

		internal void DoCommute(string ConfigManager, double MyAddress)
		{
			// "G15" rounds to 15 significant digits, so values stored as binary fractions print as
			// their short decimal form.
			string Val = MyAddress.ToString("G15", CultureInfo.InvariantCulture);
			WriteMemory();
			Resource.WriteAttributeString(ConfigManager, Val);
		}

		/// <summary>
		/// Null or empty values write no attribute. Other values go through the attribute-mode
		/// escaping.
		/// </summary>
		internal void CopyTo([AllowNull] string UserInfo, [AllowNull] string ExplainEndKey)
		{
			if (string.IsNullOrEmpty(ExplainEndKey)) return;

			string val = RemoveEffect(ExplainEndKey, true, out bool AllEvents1);
			WriteMemory();
			Resource.WriteAttributeString(UserInfo, val);
		}

		internal void InitObj2([AllowNull] string IsOriginalFile, [AllowNull] string WorkerThreads, [AllowNull] string VersionMinor, [AllowNull] string LoadedJobs)
		{
			WriteMemory();
			Resource.WriteAttributeString(IsOriginalFile, VersionMinor, WorkerThreads, LoadedJobs);                                         
		}

		/// <summary>
		/// With NamespaceToken false an empty value still writes an empty attribute; with it true,
		/// an empty value writes nothing.
		/// </summary>
		internal void CreatePush([AllowNull] string CharValue, [AllowNull] string IsProtected, bool NamespaceToken)
		{
			if (!NamespaceToken && string.IsNullOrEmpty(IsProtected))
			{
				CleanUpName(CharValue);
				return;
			}

			CopyTo(CharValue, IsProtected);
		}

		internal void CleanUpName(string Rulers)
		{
			WriteMemory();
			Resource.WriteAttributeString(Rulers, string.Empty);
		}

		internal void LeftBalance(string MyMessages, string ABoolean, [AllowNull] string ToAbsolute)
		{
			if (string.IsNullOrEmpty(ToAbsolute)) return;

			string val = RemoveEffect(ToAbsolute, true, out bool AllEvents1);
			WriteMemory();
			Resource.WriteAttributeString(MyMessages, ABoolean, val);
		}

		internal void WithParentKey(string NewToken, string NamespaceID, string UrlReferrer, [AllowNull] string Border)
		{
			if (string.IsNullOrEmpty(Border)) return;

			string val = RemoveEffect(Border, true, out bool AllEvents1);
			WriteMemory();
			Resource.WriteAttributeString(NewToken, NamespaceID, UrlReferrer, val);
		}

		/// <summary>
		/// Uppercase hex, zero-padded to the requested width: 255 with width 4 gives "00FF".
		/// </summary>
		internal void WriteObjectId(string MarshalInfo, long ListTypeIds, int Highlight)
		{
			string val = Convert.ToString(ListTypeIds, 16).ToUpperInvariant();
			if (val.Length < Highlight) val = val.PadLeft(Highlight, '0');

			WriteMemory();
			Resource.WriteAttributeString(MarshalInfo, val);
		}

		/// <summary>
		/// Pads to six hex digits. When HttpServer is set a six-digit value gets "FF" in front, so
		/// 0x00FF00 becomes "FF00FF00"; longer values are padded to eight digits.
		/// </summary>
		internal void CreateExpando(string MacKey, long AdjustLocation, bool HttpServer)
		{
			string val = Convert.ToString(AdjustLocation, 16).ToUpperInvariant();
			if (val.Length < 6) val = val.PadLeft(6, '0');

			if (HttpServer)
			{
				if (val.Length == 6)
					val = "FF" + val;
				else
					val = val.PadLeft(8, '0');
			}

			WriteMemory();
			Resource.WriteAttributeString(MacKey, val);
		}

		internal void AddToBounds(string Values5, double FakeContainer, double SensorId)
		{
			if (FakeContainer == SensorId) return;

			GetFileHash(Values5, FakeContainer);
		}

		/// <summary>
		/// Stores the fraction in units of 1/100000, so 0.5 becomes 50000 rounded; when
		/// PreActions.InlineI is set it is shown divided by 1000 with a percent sign, here "50%".
		/// </summary>
		internal void GetFileHash(string RefNum, double ResultUrl)
		{
			string val = PreActions.InlineI ?
				Convert.ToString((int)Math.Round(ResultUrl * 100000) / 1000.0, CultureInfo.InvariantCulture) + "%" :
				Convert.ToString((int)Math.Round(ResultUrl * 100000), CultureInfo.InvariantCulture);

			WriteMemory();
			Resource.WriteAttributeString(RefNum, val);
		}

		/// <summary>
		/// Brings the angle into 0..360 by whole turns: -30 becomes 330 and 720 becomes 360.
		/// </summary>
		internal void HeaderValueFor(string PostProperty, double SelectedThread, double AStringArray)
		{
			double val = SelectedThread;
			for (; val < 0; val += 360) { }
			for (; val > 360; val -= 360) { }

			AddRenderer(PostProperty, val, AStringArray);
		}

		internal void SetFieldValue(string ShortValue, double TrueBool, double ImageId)
		{
			double val = TrueBool;

			if (val < 0) val = 0;
			if (val > 360) val = 360;

			AddRenderer(ShortValue, val, ImageId);
		}

		internal void SplitHelper(string ImageLoader, double TheInt1, double ILRange)
		{
			double val = TheInt1;

			if (val < -90) val = -90;
			if (val > 90) val = 90;

			AddRenderer(ImageLoader, val, ILRange);
		}

		/// <summary>
		/// Angles are written in 60000ths of a degree, the Office Open XML angle unit, so 45
		/// becomes 2700000. Nothing is written when that integer equals the default in Venues.
		/// </summary>
		internal void AddRenderer(string ContentMD5, double SpanColor, double Venues)
		{
			if (Venues == (int)Math.Round(SpanColor * 60000)) return;

			DrawText(ContentMD5, SpanColor);
		}

		internal void DrawText(string AsBsonNull, double MaxPageSize)
		{
			ClassStart(AsBsonNull, (int)Math.Round(MaxPageSize * 60000));
		}

		internal void GetArgs(string IsFatalEnabled, TCellAddress SomeInt)
		{
			if (SomeInt == null) return;
			CopyTo(IsFatalEnabled, SomeInt.CellRef);
		}

		internal void OnValueChanged(string InputItems, TXlsCellRange HasPath, bool PackageVersion)
		{
			if (HasPath == null) return;

			CopyTo(InputItems, EndCreate(HasPath, PackageVersion));
		}

		/// <summary>
		/// When IsObjectId is false the range is taken as zero-based and 1 is added to every edge.
		/// A range whose first and last cell match is written as a single cell reference.
		/// </summary>
		private static string EndCreate(TXlsCellRange IsConstrained, bool IsObjectId)
		{
			int DiskCopy = !IsObjectId ? 1 : 0;

			TCellAddress First = new TCellAddress(IsConstrained.Top + DiskCopy, IsConstrained.Left + DiskCopy);
			TCellAddress Last = new TCellAddress(IsConstrained.Bottom + DiskCopy, IsConstrained.Right + DiskCopy);

			string fc = First.CellRef;
			string lc = Last.CellRef;

			if (fc == lc) return fc;

			return fc + TFormulaMessages.TokenString(TFormulaToken.fmRangeSep) + lc;
		}

		internal void Delete(string CalendarBase, TXlsCellRange[] AdjustTime, bool LastFinished)
		{
			if (AdjustTime == null) return;
			string val = ReadMethodSpec(AdjustTime, LastFinished);
			CopyTo(CalendarBase, val);
		}

		/// <summary>
		/// Joins the ranges with single spaces and skips null entries; a null array gives an empty
		/// string.
		/// </summary>
		internal static string ReadMethodSpec(TXlsCellRange[] UnexpectedType, bool PublicProperty)
		{
			if (UnexpectedType == null) return "";

			StringBuilder Sb = new StringBuilder();
			foreach (TXlsCellRange Arg in UnexpectedType)
			{
				if (Arg == null) continue;

				if (Sb.Length > 0)
					Sb.Append(' ');

				Sb.Append(EndCreate(Arg, PublicProperty));
			}

			return Sb.ToString();
		}

		internal static string MapIdField(TDrawingCoordinate IndentXml)
		{
			return IndentXml.Emu.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Skips a missing coordinate or one whose EMU value equals the default.
		/// </summary>
		public void SetAliases(string HttpCache, TDrawingCoordinate? MaxColor, int CalendarName)
		{
			if (!MaxColor.HasValue) return;
			if (MaxColor.Value.Emu == CalendarName) return;

			CopyTo(HttpCache, MapIdField(MaxColor.Value));
		}

		/// <summary>
		/// Writes an r:id attribute holding the id of the relationship from the given source to the
		/// target, adding that relationship if needed.
		/// </summary>
		internal void SimulateEvents(string IdCodeKey, string OriginalBar, string SignUpCommand)
		{
			string Ref = VisitChoice(OriginalBar, SignUpCommand, false);
			WriteMemory();
			Resource.WriteAttributeString("r", IdCodeKey, PreActions.DefaultFilter, Ref);
		}

		/// <summary>
		/// Writes an XML fragment raw. If the fragment declares the current prefix for a namespace
		/// the writer already maps to that same prefix, that xmlns declaration (including its
		/// closing quote) is removed first so it is not repeated.
		/// </summary>
		internal void Receive(string FeatureArgs)
		{
			WriteMemory();
			if (!string.IsNullOrEmpty(Example))
			{
				var p = " xmlns:" + Example + "=\"";
				var i = FeatureArgs.IndexOf(p, StringComparison.Ordinal);
				if (i > 0)
				{
					var s = FeatureArgs.Substring(i + p.Length);
					var e = s.IndexOf("\"", StringComparison.Ordinal);
					if (e > 0)
					{
						s = s.Substring(0, e);
						var ns = Resource.LookupPrefix(s);
						// Falls back to the namespace form given by TestWithin when the writer has
						// no prefix for the namespace as written.
						if (string.IsNullOrEmpty(ns)) ns = Resource.LookupPrefix(TestWithin(s));
						if (Example == ns)
							FeatureArgs = FeatureArgs.Remove(i, p.Length + s.Length + 1);
					}
				}
			}
			Resource.WriteRaw(FeatureArgs);
		}

		private string TestWithin(string Trigger)
		{
			
			if (PreActions.InlineI) return MockPipelines.AddSameSign(Trigger);
			return MockPipelines.EnterWriteLock(Trigger);
		}

		internal void ScrollIntoView(ThreadScope RootClass)
		{
			GenAssign(RootClass, null, null);
		}

		/// <summary>
		/// Without a name filter every item is written; with one, only the first item whose name
		/// matches (ignoring case) is written. Names in NextTableName are skipped. Items with a
		/// wrapping element get it written at once with its attributes, then closed after the item
		/// writes itself.
		/// </summary>
		internal void GenAssign([AllowNull] ThreadScope FinalValue, [AllowNull] string InvertedList, [AllowNull] string[] NextTableName)
		{
			if (FinalValue == null) return;

			WriteMemory();
			for (int i = 0; i < FinalValue.WriteCount3; i++)
			{
				if (InvertedList == null || string.Equals(FinalValue[i].ToString2(), InvertedList, StringComparison.OrdinalIgnoreCase))
				{
					if (WrapXml(NextTableName, FinalValue[i].ToString2())) continue;
					var tt = FinalValue[i].GetTuple();

					var WithGlazier = tt.Postpend != null;
					if (WithGlazier)
					{
						ToEditSpan(tt.Postpend, tt.HighAscii, false, tt.CanWrite);
						foreach (var jv in tt.ObjectList)
						{
							InitObj2(jv.GetPointer, jv.ReturnVariable, jv.Rotate180, jv.CtorCache);
						}
					}
				
					FinalValue[i].AddScriptlet(this);
					if (WithGlazier) 
						Diagnostics();

					if (InvertedList != null) break;
				}
			}
		}

		private bool WrapXml(string[] Exporter, string ParseUseMaster)
		{
			if (Exporter == null) return false;
			foreach (string name in Exporter)
			{
				if (string.Equals(name, ParseUseMaster, StringComparison.OrdinalIgnoreCase)) return true;
			}
			return false;
		}

		/// <summary>
		/// Written at once, not deferred, so the Choice and Fallback branches that follow can nest
		/// inside it.
		/// </summary>
		internal void ScanForFavIcon()
		{
			ToEditSpan("AlternateContent", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
		}

		/// <summary>
		/// 2003 and 2007 formats get the Fallback branch. 2010 gets a Choice requiring a14 or x14
		/// with that prefix declared; any other format raises an internal error.
		/// </summary>
		internal void ReadHeader(TExcelFileFormat FormKey, bool BodyString)
		{
			switch (FormKey)
			{
				case TExcelFileFormat.v2003:
				case TExcelFileFormat.v2007: 
					ToEditSpan("Fallback", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
					break;

				case TExcelFileFormat.v2010:
					ToEditSpan("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
					if (BodyString)
					{
						WithParentKey("xmlns", "a14", string.Empty, "http://schemas.microsoft.com/office/drawing/2010/main");
						CopyTo("Requires", "a14");
					}
					else
					{
						WithParentKey("xmlns", "x14", string.Empty, "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
						CopyTo("Requires", "x14");
					}
					break;

				case TExcelFileFormat.v2013:
				case TExcelFileFormat.v2019:
				case TExcelFileFormat.v2021:
				case TExcelFileFormat.v2023:
				default:
					XlsMessages.ThrowException(XlsErr.ErrInternal);
					break;
			}
		}

		/// <summary>
		/// Opens a Choice branch that declares the given prefix for the namespace and requires it.
		/// </summary>
		internal void ErrorFormat(string CallbackPath, string FullLength)
		{
			ToEditSpan("Choice", "mc", false, "http://schemas.openxmlformats.org/markup-compatibility/2006");
			WithParentKey("xmlns", CallbackPath, string.Empty, FullLength);
			CopyTo("Requires", CallbackPath);
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Queued binary parts are written before the writer is closed and the container is
		/// finished.
		/// </summary>
		public void Dispose()
		{
			ReadData();
			if (Resource != null) Resource.Close();
			if (StoredContext != null) StoredContext.FromGammaValue();
			GC.SuppressFinalize(this);
		}
		#endregion

		#region I_XlsxVbaCreator
		/// <summary>
		/// Writes a part and then its children recursively, each child using this part as its
		/// source. The name is made unique first. The relationship is either keyed by MyType plus
		/// the entry value and skipped if present, or created with the entry's requested id, and a
		/// different returned id raises an internal error.
		/// </summary>
		internal void TestTake2(string OnSerialized, FlexCel.Core.EditingMode TextEditor, bool SpriteImage)
		{	
			String Name = TestOut(OnSerialized, TextEditor.DiskName.LiteralInteger);
			Name = ResolveTypeRef(Name);

			if (SpriteImage)
				MoveViewLeft(OnSerialized, Name, TextEditor.DiskName.Incoming, TextEditor.DiskName.ThisAssembly, MyType + TextEditor.DiskName.LiteralInteger);
			else
			{
				string Err = EnterStopped(OnSerialized, Name, TextEditor.DiskName.Incoming, TextEditor.DiskName.ThisAssembly, MyType + Name, TextEditor.DiskName.DatabaseOpener);
				if (Err != TextEditor.DiskName.DatabaseOpener) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			// Opening the part closes the current writer, so writing text after this needs a new
			// call to HasOverrides.
			Stream MyStream = ReadNormal(Name, TextEditor.TargetNames);

			if (TextEditor.UrlModifier != null)
				MyStream.Write(TextEditor.UrlModifier, 0, TextEditor.UrlModifier.Length);

			foreach (FlexCel.Core.EditingMode ed in TextEditor.Subscribers)
				TestTake2(Name, ed, false);
		}

		/// <summary>
		/// Flushes buffered output of the current writer without closing it.
		/// </summary>
		internal void ReadEmail()
		{
			Resource.Flush();
		}
		#endregion
	}
	#endregion
}
