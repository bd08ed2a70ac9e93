using System;
using System.Collections;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Render;
#if (MONOTOUCH || MONODROID)
using FlxColor = Microsoft.Xna.Framework.Graphics.Color;
using FlxPoint = Microsoft.Xna.Framework.Point;
using FlxSize = Microsoft.Xna.Framework.Size;
using FlxRect = Microsoft.Xna.Framework.Rectangle;
#else
using FlxPoint = System.Drawing.Point;
using FlxColor = System.Drawing.Color;
using FlxRect = System.Drawing.Rectangle;
using FlxSize = System.Drawing.Size;
#endif
using FlexCel.Pdf;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FlexCel.Report;



namespace  FlexCel.Report
{
	internal class LinqExtensions
	{
		private readonly SortedList<int, int> AnyCPU;

		public LinqExtensions(int DefaultFilter)
		{
			AnyCPU = new SortedList<int, int>();
			AnyCPU.Add(DefaultFilter, 0);
		}

		public void GetBodyStream(int InputDateTime, int ResponseLength, int Subdomain)
		{
			if (Subdomain == 0)
				return;

			if (!AnyCPU.ContainsKey(ResponseLength + 1))
			{
				AnyCPU.Add(ResponseLength + 1, 0);
				int Index = AnyCPU.IndexOfKey(ResponseLength + 1);
				if (Index > 0) AnyCPU[ResponseLength + 1] = AnyCPU.Values[Index - 1];
			}

			int rawRecord = 0;
			if (!AnyCPU.TryGetValue(InputDateTime, out rawRecord))
			{
				AnyCPU[InputDateTime] = 0;

				int Index = AnyCPU.IndexOfKey(InputDateTime);
				if (Index > 0) AnyCPU[InputDateTime] = AnyCPU.Values[Index - 1];
			}

			AnyCPU[InputDateTime] = AnyCPU[InputDateTime] + Subdomain;
			for (int i = AnyCPU.IndexOfKey(InputDateTime) + 1; i < AnyCPU.Count; i++)
			{
				if (AnyCPU.Keys[i] > ResponseLength)
					break;

				AnyCPU[AnyCPU.Keys[i]] = AnyCPU[AnyCPU.Keys[i]] + Subdomain;
			}
		}

		public int TestIncInt(int Initializers)
		{
			if (AnyCPU.Count == 0)
				return 0;

			if (AnyCPU.Keys[0] > Initializers)
				return 0;

			int Result = AnyCPU.Values[0];
			for (int i = 1; i < AnyCPU.Count; i++)
			{
				if (AnyCPU.Values[i] > Result && AnyCPU.Keys[i] <= Initializers)
					Result = AnyCPU.Values[i];
			}
			return Result;
		}

		public int InferType(int Int64Value)
		{
			return AnyCPU.Keys[Int64Value];
		}

		public int PreProcess(int CanEvaluate)
		{
			return AnyCPU.Values[CanEvaluate];
		}

		public int PaddingTop
		{
			get
			{
				return AnyCPU.Count;
			}
		}
	}

	internal class UrlStatus
	{
		private readonly FlexCel.Core.ChangePassword VarName;
		private readonly FlexCel.Core.DoubleOps NameOnly;

		internal UrlStatus(string PInvokeInfo, ExcelFile ReplyEmails, PowerSetting InfoMessages, FlexCelReport AsBsonSymbol, FuncUtil ReflectedType)
		{
			if (PInvokeInfo != null && !PInvokeInfo.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal)) PInvokeInfo = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + PInvokeInfo;
			GrantType Translator = new GrantType(ReplyEmails, PInvokeInfo, InfoMessages, AsBsonSymbol, ReflectedType);
			NameOnly = new FlexCel.Core.DoubleOps(ReplyEmails, ReplyEmails.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
			NameOnly.ContentMd5 = true;

			Translator.GetContentNode();
			VarName = Translator.CutToSecond();
		}

		internal bool LoadInputFile(int VimBufferData, int IsComplex, int TraceLevel, int IssuedUtc, TextTool Sensors, int SecretColumn)
		{
			NameOnly.Answer = VimBufferData;
			NameOnly.ConstantField = IsComplex;
			NameOnly.CodeWrite = TraceLevel;
			NameOnly.Whitespace = IssuedUtc;
			NameOnly.InheritDemand = Sensors;
			NameOnly.ColumnEndTime = SecretColumn;

			bool vt;
			object vo = VarName.IsInline(NameOnly, new FlexCel.Core.TEvalState(), default(FlexCel.Core.TEvaluationId));
			if (FlxUtils.IsValType(vo, out vt)) return vt;
			if (vo is TFlxFormulaErrorValue || vo is double || vo == null) return false;
			return Convert.ToBoolean(vo, CultureInfo.CurrentCulture);
		}

		[return: Alias("TFormulaValue")]
		internal object ArrayEnum(int Mapped, int UnixEpoch, int TimerService, int BlargPlus3, TextTool Numbers, int SegmentCount)
		{
			NameOnly.Answer = Mapped;
			NameOnly.ConstantField = UnixEpoch;
			NameOnly.CodeWrite = TimerService;
			NameOnly.Whitespace = BlargPlus3;

			NameOnly.ColumnEndTime = SegmentCount;
			NameOnly.InheritDemand = Numbers;

			return VarName.IsInline(NameOnly, new FlexCel.Core.TEvalState(), default(FlexCel.Core.TEvaluationId));
		}

		internal TOneCellValue WriteBytes()
		{
			int chunkBody = VarName.GetCredentials();
			try
			{
				VarName.FindProperty();
				while (!VarName.SimpleRuleTest())
				{
					DTOObject setValue = VarName.ResetImports() as DTOObject;
					if (setValue != null)
					{
						TOneCellValue copyFromHelper = setValue.GuidTest();
						for (int i = 0; i < copyFromHelper.SymbolStream; i++)
						{
							if (copyFromHelper[i].AdtTokenHeader == TValueType.DataSet)
								return copyFromHelper;
						}
					}
				}
			}
			finally
			{
				VarName.WriteLabelList(chunkBody);
			}
			return null;
		}
	}

	internal class DTOObject : FlexCel.Core.NotFound
	{
		private readonly TOneCellValue ReaderType;

		internal DTOObject(TOneCellValue Renderer)
			: base(0)
		{
			ReaderType = Renderer;
		}

		internal override OAuthProvider IsNotId
		{
			get
			{
				return (OAuthProvider)0xFF;
			}
		}

		internal override object TryGetType(FlexCel.Core.ChangePassword UrlPathSegment, FlexCel.Core.DoubleOps KeysAsStrings, FlexCel.Core.MisfireHandler LastExtentSize, FlexCel.Core.TEvalState Relevant, FlexCel.Core.TEvaluationId Rights)
		{
			TimerMessage FindStack = new TimerMessage();
			FindStack.EqualTo = KeysAsStrings.ColumnEndTime;
			FindStack.WcfAccessToken = KeysAsStrings.SocketTimeout;
			FindStack.TimesTriggered = KeysAsStrings.InheritDemand;
			ReaderType.OpenSCManager(KeysAsStrings.Answer, KeysAsStrings.ConstantField, KeysAsStrings.CodeWrite, KeysAsStrings.Whitespace, FindStack);

			return FlexCel.Core.NotFound.BeforeSelf(FindStack.Committed2, KeysAsStrings.TableName);
		}

		internal override bool MyExCommand(FlexCel.Core.NotFound Deletetrigger)
		{
			return false;
		}

		internal override object GetSetting3(FlexCel.Core.ChangePassword OAuthChannel, FlexCel.Core.DoubleOps CacheEnabled, FlexCel.Core.TEvalState RequestedSeats, FlexCel.Core.TEvaluationId InPath)
		{
			TimerMessage FindObject = new TimerMessage();
			FindObject.EqualTo = CacheEnabled.ColumnEndTime;
			FindObject.WcfAccessToken = CacheEnabled.SocketTimeout;
			FindObject.TimesTriggered = CacheEnabled.InheritDemand;
			ReaderType.VerifyMatches(CacheEnabled.Answer, CacheEnabled.ConstantField, CacheEnabled.CodeWrite, CacheEnabled.Whitespace, FindObject);

			TCellAddress ca = FindObject.Committed2 as TCellAddress;
			if (ca != null)
			{
				int sheetIndex = string.IsNullOrEmpty(ca.Sheet) ? CacheEnabled.SocketTimeout.ActiveSheet : CacheEnabled.SocketTimeout.GetSheetIndex(ca.Sheet);
				return new PersistedState(CacheEnabled.SocketTimeout, sheetIndex, ca.Row, ca.Col);
			}
			return TFlxFormulaErrorValue.ErrNA;
		}

		internal TOneCellValue GuidTest()
		{
			return ReaderType;
		}
	}

	internal class GrantType : ScenarioBase
	{
		[Borrower]
		private readonly PowerSetting IsDictionary;

		[Borrower]
		private readonly FlexCelReport AuthKey;

		[Borrower]
		private readonly FuncUtil PrefixLength;

		internal GrantType(ExcelFile BlobContext, string PreviousLevel, PowerSetting ExceptionRef, FlexCelReport ModifierTokens, FuncUtil NumericValue) : base(BlobContext, BlobContext.ActiveSheet, false, PreviousLevel, true)
		{
			UnknownType = 0xFFFF;
			IsDictionary = ExceptionRef;
			AuthKey = ModifierTokens;
			PrefixLength = NumericValue;
		}

		protected override bool CloseSocket(char ModelValidator)
		{
			if (base.CloseSocket(ModelValidator))
				return true;

			string FieldToken = PostField;
			int ActionToken = 0;
			if (FieldToken.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && FieldToken.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
			{
				MockBuilder.ConvertFrom(FieldToken, ref ActionToken, true);
				TOneCellValue Field = MockBuilder.ReadGuid(FieldToken.Substring(0, ActionToken + 1), ZeroTag, PrefixLength, -1, IsDictionary, AuthKey);
				for (int i = 0; i < ActionToken + 1; i++)
					Respond();

				DoEdge2(new DTOObject(Field));
				return true;
			}

			return false;
		}
	}

	[Alias("Object", "TReportValue")]
	internal class TimerMessage
	{
		internal int RequestedType;
		internal EnumeratorSeq DragPos;
		internal EnumeratorSeq PositionInFile;
		internal object Committed2;
		internal TValueType ConvertVisitor;
		internal int EqualTo;
		internal int Floating;
		[Borrower]
		internal TConfigFormatDictionary MdAbstract;
		[Borrower]
		internal ArrayProvider LoopLocals;
		[Borrower]
		internal KubernetesSpec WordSpan;
		internal bool EmptyIndexMap;

		internal bool Prior;

		internal bool RoomTypeName;
		internal JArray VboxInputSpin;
		[Borrower]
		internal CacheHelpers OffThunk;
		[Borrower]
		internal TextTool TimesTriggered;
		internal int Hash2;
		internal int Synchronous;
		[Borrower]
		internal ExcelFile WcfAccessToken;
		[Borrower]
		internal SortByBuilder BinderTarget;
		[Borrower]
		internal ObjectIdTypes IsCaretInside;
		[Borrower]
		internal ObjectIdTypes DependsOn;

		internal TimerMessage()
		{
			TestOneMinKey();
			BinderTarget = null;
			IsCaretInside = null;
			DependsOn = null;
			WcfAccessToken = null;
		}

		internal TimerMessage(TextTool IsCSSHack) : this()
		{
			this.TimesTriggered = IsCSSHack;
		}

		internal void TestOneMinKey()
		{
			Hash2 = -1;
			Synchronous = -1;
			RequestedType = -1;
			DragPos = null;
			PositionInFile = null;
			Committed2 = null;
			ConvertVisitor = TValueType.Comment;
			EqualTo = 0;
			Floating = 0;
			MdAbstract = null;
			RoomTypeName = false;
			VboxInputSpin = JArray.SuperRadix;
		}
	}

	[Alias("Object", "TReportValue")]
	internal class SkipException : IDisposable
	{
		internal TValueType AdtTokenHeader;
		internal string Misuse;
		internal int MdPinvokeImpl;
		internal SkipException(string AspectRatio, TValueType Layers, int RChevronToken)
		{
			Misuse = AspectRatio;
			AdtTokenHeader = Layers;
			MdPinvokeImpl = RChevronToken;
		}

		protected virtual void ExecuteResult(int MaxDepth, int HardwareId, int WebRootUrl, int TooltipText, TimerMessage FloatValue)
		{
			FinalCleanup(FloatValue);
		}

		protected virtual void InitProducers(int ObjectType, int GlobalLock, int IsDefault, int CorAppDomain2, TimerMessage LengthInMeters)
		{
			FinalCleanup(LengthInMeters);
			LengthInMeters.Committed2 = TFlxFormulaErrorValue.ErrNA;
		}

		internal void FinalCleanup(TimerMessage SmtpServer)
		{
			SmtpServer.Committed2 = null;
			SmtpServer.ConvertVisitor = AdtTokenHeader;
		}

		private SelectionMode NotJson2(TimerMessage UseXmlEncoding)
		{
			SelectionMode CorValueType = null;
			if (UseXmlEncoding.TimesTriggered != null)
			{
				CorValueType = UseXmlEncoding.TimesTriggered.ReplaceWith(Misuse, UseXmlEncoding.Committed2);
				UseXmlEncoding.TimesTriggered.GetLocalName();
			}
			return CorValueType;
		}

		internal void NoSemiColon3(int LineNumbers, int ViewBag, int ActualSize, int Conneg, TimerMessage IsArbiter)
		{
			SelectionMode CorValueType = NotJson2(IsArbiter);
			ExecuteResult(LineNumbers, ViewBag, ActualSize, Conneg, IsArbiter);
			if (CorValueType != null)
			{
				CorValueType.RegularLog = IsArbiter.Committed2;
				IsArbiter.TimesTriggered.Detail();
			}
		}

		internal void AsWriteAll(int Octoface, int Variadic, int StreamsToSend, int ContentPreview, TimerMessage IsDeclared)
		{
			SelectionMode CorValueType = NotJson2(IsDeclared);
			InitProducers(Octoface, Variadic, StreamsToSend, ContentPreview, IsDeclared);
			if (CorValueType != null)
			{
				CorValueType.RegularLog = IsDeclared.Committed2;
				IsDeclared.TimesTriggered.Detail();
			}
		}

		internal virtual TOneCellValue AddBuilder(int InToken, int MainModule, int Squirrel, int ByStream, TextTool BaseString, int TravelMode)
		{
			return null;
		}

		internal virtual TOneCellValue MakeMethod()
		{
			return AddBuilder(0, 0, 0, 0, null, 0);
		}

		internal virtual PowerSetting MakeText()
		{
			return null;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool BeepCount)
		{
		}
	}

	internal class QueryOptions : SkipException
	{
		[Alias("TCellValue")]
		internal object DeletedStream;
		internal QueryOptions(TOneCellValue MyAmbrosia, object MaximumLength) : base("Constant", TValueType.Const, -1)
		{
			DeletedStream = MaximumLength;
		}

		protected override void ExecuteResult(int RawValue, int Northing, int AccessorSecond, int MTA2STA, TimerMessage CamelCase)
		{
			CamelCase.Committed2 = DeletedStream;
			CamelCase.ConvertVisitor = AdtTokenHeader;
		}
	}

	internal class FakePolicy4 : SkipException
	{
		internal BsonChunk InIterator;
		internal FakePolicy4(string RoleName, TOneCellValue Databases, BsonChunk Scheduler) : base(RoleName, TValueType.FormatRange, -1)
		{
			InIterator = Scheduler;
		}

		protected override void ExecuteResult(int InQueryString, int IsBsonDocument, int FileChunks, int ReaderId, TimerMessage BuilderStack)
		{
			if (BuilderStack.IsCaretInside != null)
				BuilderStack.IsCaretInside.EmitSideEffect(InIterator);

			base.ExecuteResult(InQueryString, IsBsonDocument, FileChunks, ReaderId, BuilderStack);
		}
	}

	internal class GotoOrigin : SkipException
	{
		internal BsonChunk FieldMap;
		internal GotoOrigin(string MaximumAge, TOneCellValue BlobEndpoint, BsonChunk IsChildContext) : base(MaximumAge, TValueType.FormatCell, -1)
		{
			FieldMap = IsChildContext;
		}

		internal static GotoOrigin CreateObject(string FontFamily, TOneCellValue Memento, BsonChunk NoEncryption)
		{
			return new GotoOrigin(FontFamily, Memento, NoEncryption);
		}

		protected override void ExecuteResult(int MovedItems, int FixedInstances, int ShouldValidate, int TotalIndexSize, TimerMessage ParsedOperator)
		{
			if (ParsedOperator.DependsOn != null)
				ParsedOperator.DependsOn.EmitSideEffect(FieldMap);

			base.ExecuteResult(MovedItems, FixedInstances, ShouldValidate, TotalIndexSize, ParsedOperator);
		}
	}

	internal class AXUtilities : SkipException
	{
		internal TConfigFormatDictionary GenericsOnly;
		private readonly TOneCellValue DbMutex;

		private AXUtilities(string Assistant, TOneCellValue PrefixText, double Translations, double CorFunction, bool ImportFromFile, TOneCellValue DefaultTitle) : base(Assistant, TValueType.ImgSize, -1)
		{
			GenericsOnly = new TConfigFormatDictionary(Translations, CorFunction, ImportFromFile);
			DbMutex = DefaultTitle;
		}

		internal static AXUtilities ScheduleJob(ExcelFile Connections, FuncUtil QueryTimeout, PowerSetting QuotedValue, FlexCelReport RatingCount, TOneCellValue MonthlyToken, TRichString CompensateId, TRichString HandlerEnd)
		{
			bool ImportFromFile = false;
			TOneCellValue CorFunction = null;
			double Translations = 0;
			double WidthScale = 0;

			if (HandlerEnd == null || HandlerEnd.ToString().Trim().Length == 0)
				ImportFromFile = true;
			else
			{
				TRichString[] refVal = new TRichString[2];
				MockBuilder.GetPageDetails(CompensateId, HandlerEnd, refVal);

				int CurrentLine;
				if (FlexCel.Core.KVPair.SetDeleteRole(refVal[0].ToString(), out CurrentLine))
					Translations = CurrentLine;
				else
				{
					int IsSubschema = -1;
					CorFunction = MockBuilder.ReadGuid(MockBuilder.ShowMenu(Connections, refVal[0], ref IsSubschema), Connections, QueryTimeout, IsSubschema, QuotedValue, RatingCount);
				}

				WidthScale = Convert.ToDouble(refVal[1].ToString(), CultureInfo.InvariantCulture);
			}

			return new AXUtilities(CompensateId.ToString(), MonthlyToken, Translations, WidthScale, ImportFromFile, CorFunction);
		}

		protected override void ExecuteResult(int ResponseText, int CrossStreet, int HasIntent, int RunTrotterStep, TimerMessage Permanant)
		{
			if (DbMutex != null)
			{
				TimerMessage FirstDay = new TimerMessage();
				DbMutex.OpenSCManager(ResponseText, CrossStreet, HasIntent, RunTrotterStep, FirstDay);
				Permanant.MdAbstract = new TConfigFormatDictionary(Convert.ToInt32(FirstDay.Committed2, CultureInfo.CurrentCulture), GenericsOnly.LivePreview, GenericsOnly.String2);
			}
			else
				Permanant.MdAbstract = GenericsOnly;

			base.ExecuteResult(ResponseText, CrossStreet, HasIntent, RunTrotterStep, Permanant);
		}
	}

	internal class Generator : SkipException
	{
		internal ArrayProvider LengthRequired;
		private Generator(string Capabilities, TOneCellValue IsPublic, DocumentType Statuses, PluginFixture ShowVersion, TOneCellValue FilteredItems, TOneCellValue SpaFacial):base(Capabilities, TValueType.ImgPos, -1)
		{
			LengthRequired = new ArrayProvider(Statuses, ShowVersion, FilteredItems, SpaFacial);
		}

		internal static Generator OperatorNN(ExcelFile AskForAttendee, FuncUtil LastStatus, PowerSetting InlineCssFiles, FlexCelReport Callstack, TOneCellValue Journal, TRichString NameKey, TRichString Disallow)
		{
			DocumentType Statuses = DocumentType.ClientType;
			PluginFixture ShowVersion = PluginFixture.IteratorRole;
			TOneCellValue CorType = null;
			TOneCellValue FilteredItems = null;

			TRichString[] refVal = new TRichString[4];
			MockBuilder.ClickAndWait(NameKey, Disallow, refVal, true);
			if (refVal[0] != null)
				Statuses = TestDayOfMonth(refVal[0].ToString());

			if (refVal[1] != null)
				ShowVersion = RemovePair(refVal[1].ToString());

			int IsSubschema = -1;
			int OpenChildren = -1;
			if (refVal[2] != null)
				CorType = MockBuilder.ReadGuid(MockBuilder.ShowMenu(AskForAttendee, refVal[2], ref IsSubschema), AskForAttendee, LastStatus, IsSubschema, InlineCssFiles, Callstack);

			if (refVal[3] != null)
				FilteredItems = MockBuilder.ReadGuid(MockBuilder.ShowMenu(AskForAttendee, refVal[3], ref OpenChildren), AskForAttendee, LastStatus, OpenChildren, InlineCssFiles, Callstack);

			return new Generator(NameKey.ToString(), Journal, Statuses, ShowVersion, CorType, FilteredItems);
		}

		private static DocumentType TestDayOfMonth(string CurrentRuleSet)
		{
			if (CurrentRuleSet == null || CurrentRuleSet.Trim().Length == 0) return DocumentType.ClientType;
			if (string.Equals(CurrentRuleSet, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return DocumentType.DefaultHost;
			if (string.Equals(CurrentRuleSet, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return DocumentType.AXSchemaOrg;
			if (string.Equals(CurrentRuleSet, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return DocumentType.PopReceipt;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, CurrentRuleSet, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
			return DocumentType.ClientType;
		}

		private static PluginFixture RemovePair(string IsRecurContext)
		{
			if (IsRecurContext == null || IsRecurContext.Trim().Length == 0) return PluginFixture.IteratorRole;
			if (string.Equals(IsRecurContext, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return PluginFixture.RUNNING;
			if (string.Equals(IsRecurContext, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return PluginFixture.VoidMethod;
			if (string.Equals(IsRecurContext, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return PluginFixture.CorType;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, IsRecurContext, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
			return PluginFixture.IteratorRole;
		}

		protected override void ExecuteResult(int UseConfigLocal, int CanRemove, int RequestedScope, int RoutePattern, TimerMessage ServerHi)
		{
			ServerHi.LoopLocals = LengthRequired;
			base.ExecuteResult(UseConfigLocal, CanRemove, RequestedScope, RoutePattern, ServerHi);
		}
	}

	internal class ServiceBuilder : SkipException
	{
		internal KubernetesSpec Processor;

		private ServiceBuilder(string ThreadExecutor, TOneCellValue BoolProperty, SkillResponses Remote, SkillResponses Boolean1, TOneCellValue String3, TOneCellValue MaxLevel) : base(ThreadExecutor, TValueType.ImgFit, -1)
		{
			Processor = new KubernetesSpec(Remote, Boolean1, String3, MaxLevel);
		}

		internal static ServiceBuilder GenerateKey(ExcelFile Contexts, FuncUtil IsPInvokeImpl, PowerSetting NullableEnum, FlexCelReport IsForwardRef, TOneCellValue Member6, TRichString HttpBadRequest, TRichString ResultType)
		{
			SkillResponses Remote = SkillResponses.Retrieve;
			SkillResponses Boolean1 = SkillResponses.Retrieve;
			TOneCellValue String3 = null;
			TOneCellValue MaxLevel = null;

			TRichString[] refVal = new TRichString[4];
			MockBuilder.ClickAndWait(HttpBadRequest, ResultType, refVal, true);
			if (refVal[0] != null)
				Remote = InstallService(refVal[0].ToString());

			if (refVal[1] != null)
				Boolean1 = GetValue2(refVal[1].ToString());

			int IsSubschema = -1;
			int OpenChildren = -1;
			if (refVal[2] != null)
				String3 = MockBuilder.ReadGuid(MockBuilder.ShowMenu(Contexts, refVal[2], ref IsSubschema), Contexts, IsPInvokeImpl, IsSubschema, NullableEnum, IsForwardRef);

			if (refVal[3] != null)
				MaxLevel = MockBuilder.ReadGuid(MockBuilder.ShowMenu(Contexts, refVal[3], ref OpenChildren), Contexts, IsPInvokeImpl, OpenChildren, NullableEnum, IsForwardRef);

			return new ServiceBuilder(HttpBadRequest.ToString(), Member6, Remote, Boolean1, String3, MaxLevel);
		}

		private static SkillResponses InstallService(string Models)
		{
			if (Models == null || Models.Trim().Length == 0) return SkillResponses.Retrieve;
			if (string.Equals(Models, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase)) return SkillResponses.ServiceManager;
			if (string.Equals(Models, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return SkillResponses.ToolbarTop;
			if (string.Equals(Models, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return SkillResponses.LoggerCache;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, Models, ReportTag.StrInRow);

			return SkillResponses.Retrieve;
		}

		private static SkillResponses GetValue2(string StateReason)
		{
			if (StateReason == null || StateReason.Trim().Length == 0) return SkillResponses.Retrieve;
			if (string.Equals(StateReason, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase)) return SkillResponses.ServiceManager;
			if (string.Equals(StateReason, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) return SkillResponses.ToolbarTop;
			if (string.Equals(StateReason, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) return SkillResponses.LoggerCache;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgFitParameter, StateReason, ReportTag.StrInCol);
			return SkillResponses.Retrieve;
		}

		protected override void ExecuteResult(int UploadScript, int ByStreams, int CssClass, int IsAbsolute, TimerMessage OptAttributes)
		{
			OptAttributes.WordSpan = Processor;
			base.ExecuteResult(UploadScript, ByStreams, CssClass, IsAbsolute, OptAttributes);
		}
	}

	internal class MdbReader : SkipException
	{
		internal MdbReader(string CorAppDomain, TOneCellValue SourceValue) : base(CorAppDomain, TValueType.ImgDelete, -1)
		{
		}

		protected override void ExecuteResult(int IsoDateLocal, int AllDay, int AccessTokenUrl, int OnceOnly, TimerMessage NumParams)
		{
			NumParams.EmptyIndexMap = true;
			base.ExecuteResult(IsoDateLocal, AllDay, AccessTokenUrl, OnceOnly, NumParams);
		}
	}

	internal class MvxSetupState : SkipException
	{
		private readonly VisualLineText LineSeparator;
		internal MvxSetupState(string ComboBox, TOneCellValue AffectedEntity, VisualLineText MasterStatus) : base(ComboBox, TValueType.DeleteRow, -1)
		{
			LineSeparator = MasterStatus;
		}

		protected override void ExecuteResult(int RuntimeVersion, int IsProcessed, int IsAcquired, int SourceFilePath, TimerMessage ReadWriteProp)
		{
			if (ReadWriteProp.BinderTarget != null)
			{
				VisualLineText NewArgs = new VisualLineText(RuntimeVersion + 1, LineSeparator.TypeOfToken, LineSeparator.IsEndOfStream, IsProcessed + 1);
				ReadWriteProp.BinderTarget.FireChanged(NewArgs);
			}
			base.ExecuteResult(RuntimeVersion, IsProcessed, IsAcquired, SourceFilePath, ReadWriteProp);
		}
	}

	internal class ComparerFunc : SkipException
	{
		private readonly ClassWithEnum McNamespace;
		internal ComparerFunc(string DeleteAllTasks, TOneCellValue LuisActionType, ClassWithEnum Closes) : base(DeleteAllTasks, TValueType.DeleteCol, -1)
		{
			McNamespace = Closes;
		}

		protected override void ExecuteResult(int TheGuid2, int NamingStyle, int FormattingMode, int Important, TimerMessage BusyTimeout)
		{
			if (BusyTimeout.BinderTarget != null)
			{
				ClassWithEnum NewArgs = new ClassWithEnum(NamingStyle + 1, McNamespace.LogUsername, McNamespace.MdSpecialName, TheGuid2 + 1);
				BusyTimeout.BinderTarget.FireChanged(NewArgs);
			}
			base.ExecuteResult(TheGuid2, NamingStyle, FormattingMode, Important, BusyTimeout);
		}
	}

	internal class TextMessage : SkipException
	{
		internal FlowBranching DefaultShown;
		internal TextMessage(string IsInitOnly, TOneCellValue MinSize, FlowBranching CorObjectValue) : base(IsInitOnly, TValueType.DeleteRange, -1)
		{
			DefaultShown = CorObjectValue;
		}

		protected override void ExecuteResult(int ExitFlag, int DomainWildcard, int RawImage, int ObjectsToParse, TimerMessage CryptoKeyStore)
		{
			if (CryptoKeyStore.BinderTarget != null)
				CryptoKeyStore.BinderTarget.FireChanged(DefaultShown);
			base.ExecuteResult(ExitFlag, DomainWildcard, RawImage, ObjectsToParse, CryptoKeyStore);
		}
	}
}
