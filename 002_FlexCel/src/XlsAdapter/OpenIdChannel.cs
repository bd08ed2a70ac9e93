/*
 * Copies and forwards calls through a tree of settings objects. OpenIdChannel is the entry point:
 * MoveCaretDown1 builds a new channel by asking each member object for its own copy, and its other
 * methods pass their arguments to the DisableAll held in Misuse. DisableAll fans each call out
 * through ApplyWrappers to the LeafOct and OutlineEffect items it reaches through ExternalIpCmd
 * and RequestBody, and a LeafOct forwards to its EventXml when one is set. Most copy methods
 * create an empty instance, assign value fields directly, copy reference fields through their own
 * copy method only when non-null, and pass the OneExtension field through OneExtension.ToNumber.
 * The CommandRunner, MongoSymbol and BsonDocument subclasses first copy base state through a base
 * helper, then copy their own fields.
 */
using System;

using FlexCel.Core;
 
namespace FlexCel.XlsAdapter
{
	internal class OpenIdChannel: FlexCel.Core.SendOverHttp
	{
		
		public OneExtension Ldvirtftn;
		internal bool IsSingleLine;
		internal string BufferSize;
		internal bool TheSimpleChain;
		internal int NameBytes;
		internal Wrapper2 NextLine;
		internal BooksService SendStream;
		internal HtmlOptions DataChunkBulk;
		internal DisableAll Misuse;
		internal TObjectProperties Undefined;
		internal BindResult MemberRole;
		internal BasicBehavior MdVirtual;
		internal SignInStrings CloseText;
		
		[FlexCel.Core.Borrower]
		internal NancyViewFile Albatross;
		
/// <summary>
/// Builds a new channel from this one. IncrementValue is passed to both Misuse.ConfirmtName and
/// MdVirtual.AddAfterSelf, and StatsPeriodSec only to CloseText.IsMacro. Misuse and MemberRole are
/// copied without a null check, so Misuse must be set before calling. Albatross is not assigned
/// here, so the new channel starts with it unset.
/// </summary>
internal OpenIdChannel MoveCaretDown1(OperatorCast IncrementValue, SimpleAssign StatsPeriodSec) {
OpenIdChannel TargetCcCc = new OpenIdChannel();
// The bool, string and int fields are plain assignments; the nullable reference fields below each
// go through their own copy method only when present, so a null field stays null in the copy.
TargetCcCc.IsSingleLine = IsSingleLine;
TargetCcCc.BufferSize = BufferSize;
TargetCcCc.TheSimpleChain = TheSimpleChain;
TargetCcCc.NameBytes = NameBytes;

 if (NextLine != null) TargetCcCc.NextLine = NextLine.PostOrder();
 if (SendStream != null) TargetCcCc.SendStream = SendStream.GoToNextNode();
 if (DataChunkBulk != null) TargetCcCc.DataChunkBulk = DataChunkBulk.Flipbit();
TargetCcCc.Misuse = Misuse.ConfirmtName(IncrementValue);
 if (Undefined != null) TargetCcCc.Undefined = (TObjectProperties)Undefined.Clone();
TargetCcCc.MemberRole = MemberRole.Optionals();
 if (MdVirtual != null) TargetCcCc.MdVirtual = MdVirtual.AddAfterSelf(IncrementValue);
 if (CloseText != null) TargetCcCc.CloseText = CloseText.IsMacro(StatsPeriodSec);
// Ldvirtftn is not assigned directly; like the OneExtension field in the other copy methods in
// this file, it goes through OneExtension.ToNumber.
TargetCcCc.Ldvirtftn = OneExtension.ToNumber(Ldvirtftn);
return TargetCcCc;
}internal void SetIsRequired() {
// This and the following methods are one-line forwards to Misuse, so each of them needs Misuse to
// be non-null; DisableAll then passes the call on to every item ApplyWrappers reaches.
Misuse.BuildWebHost();
}internal void AddChunk(int DoToken, int VerticalRuler, OperatorCast FormKey) {
Misuse.SetText(DoToken, VerticalRuler, FormKey);
}internal void OrdinalTest(OperatorCast FriendlyName) {
Misuse.Test1Chunk(FriendlyName);
}internal void TestMySql10(TXlsCellRange IsPublic, int LoadedSchemas, int BuildingEngine, OperatorCast CopyMerged) {
Misuse.AddValidator(IsPublic, LoadedSchemas, BuildingEngine, CopyMerged);
}internal void GetFakePeoples(TXlsCellRange DialogState, int DaysExcluded, int Cusine, OperatorCast IsZeroInteger) {
Misuse.ToBigInt(DialogState, DaysExcluded, Cusine, IsZeroInteger);
}internal void AddEndpoint(string CancelText, string TheGuid1) {
Misuse.GetTypeId(CancelText, TheGuid1);
}internal bool ChangeUserId() {
// Returns true when at least one item reached by DisableAll.ReadModules reports true.
return Misuse.ReadModules();
}
}
 /// <summary>
 /// Holds a string, an int and a OneExtension; its only copy method is a shallow member-wise clone.
 /// </summary>
 internal class BooksService {

internal string IsProtocol;
internal int RemovedIn3;
internal OneExtension AccountId;
internal BooksService GoToNextNode() {
// MemberwiseClone makes a shallow copy, so AccountId is carried over as is instead of through
// OneExtension.ToNumber as in the other copy methods of this file.
return (BooksService)MemberwiseClone();
}
}
 /// <summary>
 /// Holds the objects that receive the calls OpenIdChannel forwards. Its action methods all route
 /// through ApplyWrappers, which picks the targets out of ExternalIpCmd and RequestBody.
 /// </summary>
 internal class DisableAll {

internal ArrayBuilder ExternalIpCmd;
internal bool? CodeRVA;
internal MathUtils Initialised;
internal ProductTypeDto TheThirdChain;
internal ATransientSet NextStepId;
internal ATransientSet ButtonDummy;
internal ATransientSet Syncing;
internal PintaCanvas RequestBody;
internal JumpType RemoveOn;
internal bool OVERRIDE;
internal TPlotEmptyCells MetaRead;
internal bool? RestorePending;

public OneExtension HasPaddingTop;
/// <summary>
/// Copies this object. AnyChar is accepted but not used in the body. The three ATransientSet fields
/// are copied by separate AddContent calls, one for each field.
/// </summary>
internal DisableAll ConfirmtName(OperatorCast AnyChar) {
DisableAll FakeUpdateId = new DisableAll();
 if (ExternalIpCmd != null) FakeUpdateId.ExternalIpCmd = ExternalIpCmd.TestGrayscale();
// CodeRVA, OVERRIDE, MetaRead and RestorePending are assigned as is; the nullable bools keep a
// null as null.
FakeUpdateId.CodeRVA = CodeRVA;
 if (Initialised != null) FakeUpdateId.Initialised = Initialised.EndOfLine4();
 if (TheThirdChain != null) FakeUpdateId.TheThirdChain = TheThirdChain.LoadFullName();
 if (NextStepId != null) FakeUpdateId.NextStepId = NextStepId.AddContent();
 if (ButtonDummy != null) FakeUpdateId.ButtonDummy = ButtonDummy.AddContent();
 if (Syncing != null) FakeUpdateId.Syncing = Syncing.AddContent();
 if (RequestBody != null) FakeUpdateId.RequestBody = RequestBody.ReadFieldType();
 if (RemoveOn != null) FakeUpdateId.RemoveOn = RemoveOn.IsEnum();
FakeUpdateId.OVERRIDE = OVERRIDE;
FakeUpdateId.MetaRead = MetaRead;
FakeUpdateId.RestorePending = RestorePending;

FakeUpdateId.HasPaddingTop = OneExtension.ToNumber(HasPaddingTop);
return FakeUpdateId;
}internal void CreateEdge(Assumes Attendance) {
// Sets HasPaddingTop through OneExtension.SetLineLength, which takes the field by ref so it can
// replace the stored value.
OneExtension.SetLineLength(ref HasPaddingTop, Attendance);
}
/// <summary>
/// Visits the targets in a fixed order: first ExternalIpCmd.NonMethod, then every
/// RequestBody.TypeStack item through RParToken, then for each RequestBody.VarianceRole item its
/// ExplicitLayout.NonMethod and the LeafOct from JobWasExecuted. A null at any step just skips that
/// target. When RequestBody is set, TypeStack and VarianceRole are read without null checks, so
/// both must exist; empty lists visit nothing.
/// </summary>
internal void ApplyWrappers(Action<LeafOct> QnAServices, Action<OutlineEffect> RParToken) {
 if (ExternalIpCmd != null && ExternalIpCmd.NonMethod != null) QnAServices(ExternalIpCmd.NonMethod);
 if (RequestBody != null) { 
for (int i = 0; i < RequestBody.TypeStack.Count; i++)
{
RParToken(RequestBody.TypeStack[i]);
}

for (int i = 0; i < RequestBody.VarianceRole.Count; i++)
{
 if (RequestBody.VarianceRole[i].ExplicitLayout != null && RequestBody.VarianceRole[i].ExplicitLayout.NonMethod != null) QnAServices(RequestBody.VarianceRole[i].ExplicitLayout.NonMethod);
 // JobWasExecuted may return null, and only a non-null result is handed to QnAServices.
 LeafOct FakeCallbacks = RequestBody.VarianceRole[i].JobWasExecuted();
 if (FakeCallbacks != null ) QnAServices(FakeCallbacks);
}; };
}internal void BuildWebHost() {
// Each public action wraps one LeafOct method and one OutlineEffect method into the two delegates,
// so the same traversal in ApplyWrappers serves all of them with different calls.
ApplyWrappers(delegate(LeafOct AddComments) { AddComments.CancelAsync(); }
 ,delegate (OutlineEffect IgnoreProxy) { IgnoreProxy.LogExpected(); });
}internal void SetText(int HasVariables, int Producttitle, OperatorCast ParentProperty) {
ApplyWrappers(delegate(LeafOct RoutePrefixUrl) { RoutePrefixUrl.MDCTest2(HasVariables, Producttitle, ParentProperty); }
 ,delegate (OutlineEffect IsEventBus) { IsEventBus.CommitNext(HasVariables, Producttitle, ParentProperty); });
}internal void Test1Chunk(OperatorCast ContainerType) {
ApplyWrappers(delegate(LeafOct Timezone) { Timezone.OnBeginClose(ContainerType); }
 ,delegate (OutlineEffect CurrentHealth) { CurrentHealth.DoneAsync(ContainerType); });
}internal void AddValidator(TXlsCellRange BytesSent, int SkipReason, int TextLines, OperatorCast PostRequest) {
ApplyWrappers(delegate(LeafOct Performers) { Performers.FakeMyMessages(BytesSent, SkipReason, TextLines, PostRequest); }
 ,delegate (OutlineEffect CompensationId) { CompensationId.ResetVisited(BytesSent, SkipReason, TextLines, PostRequest); });
}internal void ToBigInt(TXlsCellRange FillShape, int IsConfirmed, int MainModule, OperatorCast SomeField2) {
ApplyWrappers(delegate(LeafOct PeopleCustom) { PeopleCustom.ShouldBe(FillShape, IsConfirmed, MainModule, SomeField2); }
 ,delegate (OutlineEffect IsLiteral) { IsLiteral.IsModule(FillShape, IsConfirmed, MainModule, SomeField2); });
}internal void GetTypeId(string ExpectedUser, string AsBsonMaxKey) {
ApplyWrappers(delegate(LeafOct IsUnrealized) { IsUnrealized.LogEventTypes(ExpectedUser, AsBsonMaxKey); }
 ,delegate (OutlineEffect IsSuccess) { IsSuccess.SetOnlyIndexer(ExpectedUser, AsBsonMaxKey); });
}internal bool ReadModules() {
// Starts false and only ever flips to true, so the result is an OR over all visited items. The
// traversal does not stop early: for example, if the first LeafOct returns true, every later item
// is still called.
bool Local_Result = false;
ApplyWrappers(delegate(LeafOct ChildProperty) { if (ChildProperty.OnBufferClosed()) Local_Result = true; }
 ,delegate (OutlineEffect Relations) { if (Relations.TestPolygon2D()) Local_Result = true; });
return Local_Result;
}
}
/// <summary>
/// Forwards each call to EventXml when it is set; when EventXml is null every forward does nothing
/// and OnBufferClosed returns false.
/// </summary>
internal class LeafOct {
internal BindResult DbTransaction;
internal PathIsSlash EventXml;
/// <summary>
/// Copies this item. DbTransaction is copied without a null check, while EventXml is copied only
/// when present.
/// </summary>
internal LeafOct GuidToString() {
LeafOct LineParts = new LeafOct();
LineParts.DbTransaction = DbTransaction.Optionals();
 if (EventXml != null) LineParts.EventXml = EventXml.StackAnalysis();
return LineParts;
}internal void FakeMyMessages(TXlsCellRange ClientApp, int CrossStreet, int HookFormSubmit, OperatorCast UncheckedToken) {
 if (EventXml != null) EventXml.LongStringTest(ClientApp, CrossStreet, HookFormSubmit, UncheckedToken);
}internal void ShouldBe(TXlsCellRange IsNLogPresent, int NullableGuid, int IsAnsiClass, OperatorCast HasMethods) {
 if (EventXml != null) EventXml.Authorize(IsNLogPresent, NullableGuid, IsAnsiClass, HasMethods);
}internal void LogEventTypes(string AllNames, string WhatsNearby) {
 if (EventXml != null) EventXml.NewSet(AllNames, WhatsNearby);
}internal void OnBeginClose(OperatorCast SpaRoom2) {
 if (EventXml != null) EventXml.BehaviorFor(SpaRoom2);
}internal void CancelAsync() {
 if (EventXml != null) EventXml.Precalculate();
}internal void MDCTest2(int Counter6, int FillColor, OperatorCast FullLength) {
 if (EventXml != null) EventXml.UpdateMetadata(Counter6, FillColor, FullLength);
}internal bool OnBufferClosed() {
 // Returns true only when EventXml exists and its WriteJson call returns true.
 if (EventXml != null && EventXml.WriteJson()) return true;
return false;
}
}
 internal class AMB_Settings {

internal UnixUtils CellRenderer;

public OneExtension Recieved;
/// <summary>
/// Copies the settings: CellRenderer through EmitNull when present, and Recieved through
/// OneExtension.ToNumber.
/// </summary>
internal AMB_Settings AsWithEndCount() {
AMB_Settings CancelUI = new AMB_Settings();
 if (CellRenderer != null) CancelUI.CellRenderer = CellRenderer.EmitNull();

CancelUI.Recieved = OneExtension.ToNumber(Recieved);
return CancelUI;
}internal void NotReachable(Assumes PocoChild) {
OneExtension.SetLineLength(ref Recieved, PocoChild);
}public bool AddChain() {
// True only when CellRenderer is set and at least one of its nullable Label3 or SnOmapFromSrc has
// a value; for example, Label3 null and SnOmapFromSrc set gives true, and a null CellRenderer
// gives false without reading either.
return CellRenderer != null && (CellRenderer.Label3.HasValue || CellRenderer.SnOmapFromSrc.HasValue);
}
}
internal class Declarator {
internal long EventLock;
internal TObjectProperties IsInType;
internal BindResult PixAutoHide;
internal MemoryResponse SameAccess;
internal Slink32 RawFilename;

public OneExtension OmitDebugInfo;
/// <summary>
/// Copies the declarator: EventLock by value, IsInType through Clone with a cast back, PixAutoHide
/// through Optionals without a null check, and SameAccess and RawFilename only when present.
/// </summary>
internal Declarator IgnoreOutput() {
Declarator NullPlaceholder = new Declarator();
NullPlaceholder.EventLock = EventLock;
 if (IsInType != null) NullPlaceholder.IsInType = (TObjectProperties)IsInType.Clone();
NullPlaceholder.PixAutoHide = PixAutoHide.Optionals();
 if (SameAccess != null) NullPlaceholder.SameAccess = SameAccess.MatchDelegate();
 if (RawFilename != null) NullPlaceholder.RawFilename = RawFilename.JValueConvert();

NullPlaceholder.OmitDebugInfo = OneExtension.ToNumber(OmitDebugInfo);
return NullPlaceholder;
}internal void RotateImageCCW(Assumes CustomerÆøå) {
OneExtension.SetLineLength(ref OmitDebugInfo, CustomerÆøå);
}
}
 struct AfterPipeline {

internal BsonUtils LocaleEN;
internal TObjectProperties BeginObject;
internal BindResult Hseparator;
internal HandlerImpl PrivateCache;
internal bool? Tparams;
internal bool? ProviderName;
internal bool? ColumnExtract;
internal bool? Softness;
internal bool? ErrorUri;
internal bool? CopyFailed;
internal bool? IsFolded;
    internal string QuoteChar;
/// <summary>
/// Assigning this to a local copies every field of the struct, so the copy starts equal to the
/// original; BeginObject is then replaced by its Clone when present and Hseparator by the result of
/// Optionals.
/// </summary>
internal AfterPipeline IsMacOsX() {
AfterPipeline

 Work6 = this;
Work6.LocaleEN = LocaleEN;
 if (BeginObject != null) Work6.BeginObject = (TObjectProperties)BeginObject.Clone();
Work6.Hseparator = Hseparator.Optionals();
Work6.PrivateCache = PrivateCache;
Work6.Tparams = Tparams;
Work6.ProviderName = ProviderName;
Work6.ColumnExtract = ColumnExtract;
Work6.Softness = Softness;
Work6.ErrorUri = ErrorUri;
Work6.CopyFailed = CopyFailed;
Work6.IsFolded = IsFolded;
Work6.QuoteChar = QuoteChar;
return Work6;
}
}
 struct FakeActions {

internal AfterPipeline HotelTypeName;
internal AMB_Settings StdInStream;
internal LeafOct MultiPoint;
internal bool? ViewedSegment;
/// <summary>
/// ViewedSegment is copied as is, so the copy keeps the same value.
/// </summary>
internal FakeActions QueueRebuild() {
// HotelTypeName is a struct, so it is copied through IsMacOsX without a null check, while the two
// class fields are copied only when non-null.
FakeActions PrintTestData;
PrintTestData = new FakeActions();
PrintTestData.HotelTypeName = HotelTypeName.IsMacOsX();
 if (StdInStream != null) PrintTestData.StdInStream = StdInStream.AsWithEndCount();
 if (MultiPoint != null) PrintTestData.MultiPoint = MultiPoint.GuidToString();
PrintTestData.ViewedSegment = ViewedSegment;
return PrintTestData;
}
}
 struct PixelOp {

internal AfterPipeline HostHeader;
internal bool? HasMeta;
internal TObjectProperties Captures;
/// <summary>
/// Captures is cloned when present, so a null stays null in the copy.
/// </summary>
internal PixelOp AppendIndexer() {
// HostHeader is a struct, so IsMacOsX is called on it without a null check.
return new PixelOp(){HostHeader = HostHeader.IsMacOsX(),HasMeta = HasMeta,Captures = Captures == null ? null : (TObjectProperties)Captures.Clone()
}
;}
}
 /// <summary>
 /// Holds a double, a TObjectProperties, an ActionCallBase and a OneExtension; AddContent is the
 /// copy method DisableAll calls for each of its three ATransientSet fields.
 /// </summary>
 internal class ATransientSet {

internal double HttpForwarder;
internal TObjectProperties ProductFormula;
internal ActionCallBase PrepareCount;

public OneExtension FileSystemRaw;
internal ATransientSet AddContent() {
ATransientSet MachineCount = new ATransientSet();
MachineCount.HttpForwarder = HttpForwarder;
 if (ProductFormula != null) MachineCount.ProductFormula = (TObjectProperties)ProductFormula.Clone();
 // PrepareCount is copied through GenerateItems, which builds a new ActionCallBase with the same
 // field values.
 if (PrepareCount != null) MachineCount.PrepareCount = PrepareCount.GenerateItems();

MachineCount.FileSystemRaw = OneExtension.ToNumber(FileSystemRaw);
return MachineCount;
}internal void EmptyLineLoose(Assumes TestStreamName) {
// Sets FileSystemRaw through OneExtension.SetLineLength, which takes the field by ref.
OneExtension.SetLineLength(ref FileSystemRaw, TestStreamName);
}
}
 class ActionCallBase {

internal bool LengthRequired;
internal bool TextDefault;
internal bool OPERATOR;
internal FetchRequest Serializers;
internal double Intersection;
        
internal ActionCallBase GenerateItems() {
// Every field is assigned directly; Serializers has no copy method of its own here, so it is
// carried over as it stands.
return new ActionCallBase(){LengthRequired = LengthRequired,TextDefault = TextDefault,OPERATOR = OPERATOR,Serializers = Serializers,Intersection = Intersection
}
;}
}
 internal class JumpType {
internal PostUserData[] PromptNow;
internal AMB_Settings LogicOr;
internal bool? LastResponse;
internal TObjectProperties EXTERN;
internal BindResult ResponseBody;

public OneExtension InvalidScope;
/// <summary>
/// A new JumpType starts with Right here; IsEnum then overwrites it with the source value.
/// </summary>
internal TChartLegendPos FinishedTokenQ = TChartLegendPos.Right;
internal JumpType IsEnum() {
JumpType FakeProcessingInstruction = new JumpType();
FakeProcessingInstruction.FinishedTokenQ = FinishedTokenQ;
 // A new array of the same length is filled by calling GetUsedFields on each element, so every
 // element must be non-null; a null PromptNow stays null in the copy.
 if (PromptNow != null) { FakeProcessingInstruction.PromptNow = new PostUserData[PromptNow.Length];
for (int i = 0; i < PromptNow.Length; i++)
 { FakeProcessingInstruction.PromptNow[i] = PromptNow[i].GetUsedFields(); }; };
 if (LogicOr != null) FakeProcessingInstruction.LogicOr = LogicOr.AsWithEndCount();
FakeProcessingInstruction.LastResponse = LastResponse;
 if (EXTERN != null) FakeProcessingInstruction.EXTERN = (TObjectProperties)EXTERN.Clone();
// ResponseBody is copied through Optionals without a null check, matching the other BindResult
// fields in this file.
FakeProcessingInstruction.ResponseBody = ResponseBody.Optionals();

FakeProcessingInstruction.InvalidScope = OneExtension.ToNumber(InvalidScope);
return FakeProcessingInstruction;
}internal void HasClaim(Assumes AspectRatio) {
OneExtension.SetLineLength(ref InvalidScope, AspectRatio);
}
}
 struct HmacComparer {

internal BindResult TypeArgument;
internal HmacComparer GenerateInc() {
// The only field is copied through Optionals, so a copy of this struct carries the result of
// Optionals rather than the original TypeArgument.
return new HmacComparer(){TypeArgument = TypeArgument.Optionals()
}
;}
}
 internal class PostUserData {
internal long TextViewImpl;
internal bool FullVersion;
internal HmacComparer CopyIdMismatch;

public OneExtension InnerContext;
internal PostUserData GetUsedFields() {

// CopyIdMismatch is a struct copied through GenerateInc, and InnerContext goes through
// OneExtension.ToNumber like the other OneExtension fields.
return new PostUserData(){TextViewImpl = TextViewImpl,FullVersion = FullVersion,CopyIdMismatch = CopyIdMismatch.GenerateInc(),InnerContext = OneExtension.ToNumber(InnerContext)
}
;}internal void GetMonthNumber(Assumes DefaultClosed) {
OneExtension.SetLineLength(ref InnerContext, DefaultClosed);
}
}
 class InflectorRule: CommandRunner {

	/// <summary>
	/// Each instance passes CircleBrush.Initblk to the CommandRunner constructor.
	/// </summary>
	public InflectorRule(): base(CircleBrush.Initblk) {}

	internal bool ReloadCounter;
	internal NullOptimizer HttpsProxy;
	internal double ReadType;
	internal long SourceSpanKey;
	internal long MemorySet;
	internal bool LeadingSpace;


	internal InflectorRule Test2x1x0() {
		InflectorRule result = new InflectorRule();
		// base.CancelDragDrop receives the new instance before its own fields are set, so base
		// state is filled in first and the six fields below follow.
		base.CancelDragDrop(result);
		 
		result.ReloadCounter= this.ReloadCounter;
		result.HttpsProxy= this.HttpsProxy;
		result.ReadType= this.ReadType;
		result.SourceSpanKey= this.SourceSpanKey;
		result.MemorySet= this.MemorySet;
		result.LeadingSpace= this.LeadingSpace;
		return result;
	}
	
	internal override CommandRunner MyTestCleanup()
	{
		// The override returns the result of Test2x1x0, so code that holds a CommandRunner gets an
		// InflectorRule copy.
		return (InflectorRule)this.Test2x1x0();
	}
}

 class JobStoreTX: CommandRunner {
	/// <summary>
	/// Each instance passes CircleBrush.GitBranchName to the CommandRunner constructor.
	/// </summary>
	public JobStoreTX(): base(CircleBrush.GitBranchName) {}

	internal bool WasDoubleClick;
	/// <summary>
	/// A new instance starts with CommandCaches at 1; GetInstruction overwrites it with the source
	/// value.
	/// </summary>
	internal Double CommandCaches = 1;
	internal TDateUnits? AndHasValue;
	internal Double AccountName;
	internal TDateUnits? Multiline;
	internal Double PublicKeyWrite;
	internal TDateUnits? TestPass;


	internal JobStoreTX GetInstruction() {
		JobStoreTX result = new JobStoreTX();
		// The base state is copied into the new instance before the own fields, as in
		// InflectorRule.
		base.CancelDragDrop(result);
		 
		result.WasDoubleClick= this.WasDoubleClick;
		result.CommandCaches= this.CommandCaches;
		result.AndHasValue= this.AndHasValue;
		result.AccountName= this.AccountName;
		result.Multiline= this.Multiline;
		result.PublicKeyWrite= this.PublicKeyWrite;
		result.TestPass= this.TestPass;
		return result;
	}
	
	internal override CommandRunner MyTestCleanup()
	{
		// The override returns the result of GetInstruction, so callers holding a CommandRunner
		// get a JobStoreTX copy.
		return (JobStoreTX)this.GetInstruction();
	}
}
/// <summary>
/// Shares the list handling of the MongoSymbol subclasses below, with TaskContentML as the list; it
/// copies into a target passed in rather than creating one.
/// </summary>
internal abstract class CV_ptrtype : MongoSymbol
{
	internal TStackedMode IsControl;
	internal bool LessEqual;
	internal	InstanceOfExpr<MongoAdmin> TaskContentML;
	internal	TObjectProperties ReduceFunc;
	protected CV_ptrtype()
		: base(TChartType.Line)
	{}

	/// <summary>
	/// Copies this object's state into PrimaryAddress: GenTypedArgs handles base state first, then
	/// IsControl and LessEqual by value, and TaskContentML and ReduceFunc through their copy
	/// methods only when present.
	/// </summary>
	public void Permute(CV_ptrtype PrimaryAddress)
	{
		GenTypedArgs(PrimaryAddress);
	PrimaryAddress.IsControl = IsControl;
	PrimaryAddress.LessEqual = LessEqual;
		 if (TaskContentML != null) PrimaryAddress.TaskContentML = TaskContentML.ResolveLValue();
		 if (ReduceFunc != null) PrimaryAddress.ReduceFunc = (TObjectProperties)ReduceFunc.Clone();
	}
	public override int ItemEqual3()
	{
		// A missing list counts as 0 instead of throwing.
		if (TaskContentML == null) return 0;
		return TaskContentML.CultureNames;
	}
	public override void AddToLog()
	{
		// The list is created on first use, so calling this on a fresh object gives it one new
		// MongoAdmin item.
		if (TaskContentML == null) TaskContentML = new InstanceOfExpr<MongoAdmin>();
		this.TaskContentML.AllTriggers(new MongoAdmin());
	}
	public override void ReturnPort(int Models)
	{
		// ParseScript is called only when CultureNames is greater than Models; for example, with
		// CultureNames 5 and Models 3 it runs, but with Models 5 it does not. A null list skips
		// the call.
		if (TaskContentML != null && TaskContentML.CultureNames > Models)
		{
			this.TaskContentML.ParseScript(Models);
		}
	}
	public override TBlackWhiteMode BundleUrl(int VisualLength)
	{
		// Indexes TaskContentML directly, so the list must exist.
		return TaskContentML[VisualLength];
	}
}
 class VNodeInfo: MongoSymbol
{
	internal	InstanceOfExpr<MongoAdmin> AbsoluteRadio;
	internal	TObjectProperties SendingSpeed;
	internal	TObjectProperties ReadShort;
	internal	AddFunction LayoutTurkishF;
	public VNodeInfo()
		: base(TChartType.Stock)
	{ 
	}

	public VNodeInfo RunAction()
	{
		// GenTypedArgs copies base state into the new instance first, then the four fields are
		// copied only when present.
		VNodeInfo result = new VNodeInfo();
		GenTypedArgs(result);
		 if (AbsoluteRadio != null) result.AbsoluteRadio = AbsoluteRadio.ResolveLValue();
		 if (SendingSpeed != null) result.SendingSpeed = (TObjectProperties)SendingSpeed.Clone();
		 if (ReadShort != null) result.ReadShort = (TObjectProperties)ReadShort.Clone();
		 if (LayoutTurkishF != null) result.LayoutTurkishF = LayoutTurkishF.UpdateCurrent();
		return result;
	}
	public override OutlineEffect InSearch3()
	{
		// Returns a fresh copy built by RunAction.
		return RunAction();
	}
	public override int ItemEqual3()
	{
		if (AbsoluteRadio == null) return 0;
		return AbsoluteRadio.CultureNames;
	}
	public override void AddToLog()
	{
		// The list is created lazily, then one new MongoAdmin item is added through AllTriggers.
		if (AbsoluteRadio == null) AbsoluteRadio = new InstanceOfExpr<MongoAdmin>();
		this.AbsoluteRadio.AllTriggers(new MongoAdmin());
	}
	public override void ReturnPort(int IsWin32)
	{
		// As in CV_ptrtype, ParseScript runs only when CultureNames exceeds IsWin32 and the list
		// exists.
		if (AbsoluteRadio != null && AbsoluteRadio.CultureNames > IsWin32)
		{
			this.AbsoluteRadio.ParseScript(IsWin32);
		}
	}
	public override TBlackWhiteMode BundleUrl(int IsDisabled)
	{
		return AbsoluteRadio[IsDisabled];
	}
}
 class RgbColor: MongoSymbol
{
	internal MockNormalMode UNSUPPORTED;
	internal bool Counters;
	internal	InstanceOfExpr<TaskItem> MaxStage;
	public RgbColor()
		: base(TChartType.Radar)
	{ 
	}

	public RgbColor ConvertChar()
	{
		// GenTypedArgs copies base state first; UNSUPPORTED and Counters are assigned directly and
		// MaxStage is copied only when present.
		RgbColor result = new RgbColor();
		GenTypedArgs(result);
		result.UNSUPPORTED = UNSUPPORTED;
		result.Counters = Counters;
		 if (MaxStage != null) result.MaxStage = MaxStage.ResolveLValue();
		return result;
	}
	public override OutlineEffect InSearch3()
	{
		return ConvertChar();
	}
	public override int ItemEqual3()
	{
		if (MaxStage == null) return 0;
		return MaxStage.CultureNames;
	}
	public override void AddToLog()
	{
		// Uses TaskItem as the item type, so the lazily created list receives a new TaskItem
		// instead of a MongoAdmin.
		if (MaxStage == null) MaxStage = new InstanceOfExpr<TaskItem>();
		this.MaxStage.AllTriggers(new TaskItem());
	}
	public override void ReturnPort(int GuidValue)
	{
		// ParseScript runs only when CultureNames exceeds GuidValue and the list exists.
		if (MaxStage != null && MaxStage.CultureNames > GuidValue)
		{
			this.MaxStage.ParseScript(GuidValue);
		}
	}
	public override TBlackWhiteMode BundleUrl(int IsMethodOwned)
	{
		return MaxStage[IsMethodOwned];
	}
}
 class CreateBundles: BsonDocument
{
	internal Int32 Hash1;
	public CreateBundles DrawHandler()
	{
		// RenderZoomIn copies base state into the new instance before Hash1 is set.
		CreateBundles result = new CreateBundles();
		RenderZoomIn(result);
		result.Hash1 = Hash1;
		return result;
	}
	public override OutlineEffect InSearch3()
	{
		return DrawHandler();
	}
}
 class GlobalData: BsonDocument
{
	public GlobalData LogProc()
	{
		// GlobalData has no fields of its own, so RenderZoomIn copying base state is the whole
		// copy.
		GlobalData result = new GlobalData();
		RenderZoomIn(result);
		return result;
	}
	public override OutlineEffect InSearch3()
	{
		return LogProc();
	}
}
}
