/*
 * Defines one shared singleton per operation, each reached only through its static readonly field
 * because every constructor is private. AQueryClause subclasses supply StartStopwatch, which turns
 * two doubles into a result, and MongoGridFS subclasses supply MatchesCompareResult, which turns
 * an integer comparison result into a bool. DiscardedSym subclasses override TryGetType directly
 * and either return a fixed value, forward to the ChangePassword argument, or gather arguments
 * through MinusEq. Every class reports its kind through IsNotId, and for the arithmetic classes
 * the integer given to the base constructor matches how many operands StartStopwatch reads (1 for
 * DumpingHandler, 2 for the rest).
 */
namespace FlexCel.Core
{
	#region DataBuilder
	internal class DataBuilder: DiscardedSym
	{
		internal static readonly DataBuilder PARAMS = new DataBuilder();
		private DataBuilder() : base(0) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.TextViewImpl;}}
		/// <summary>
		/// Ignores every argument and always yields FoodTypeInfo.BlockCaret.
		/// </summary>
		internal override object TryGetType(ChangePassword OrderBy, DoubleOps IsDefaultPort, MisfireHandler TextBackground, TEvalState Dbtype, CodeTimer Suffix) {return FoodTypeInfo.BlockCaret;}
	}
	#endregion

	#region DumpingHandler
	internal sealed class DumpingHandler: AQueryClause
	{
		internal static readonly DumpingHandler AllToDoItems = new DumpingHandler();
		private DumpingHandler() : base(1) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.KeyValueForm;}}
		/// <summary>
		/// Only the first operand is read, divided by 100, so 50 gives 0.5; the second is ignored.
		/// </summary>
		protected override object StartStopwatch(double Updateable, double IndexSizes) {return Updateable/100.0;}
	}
	#endregion

	#region ConditionAdded
	internal sealed class ConditionAdded: AQueryClause
	{
		internal static readonly ConditionAdded Contacts = new ConditionAdded();
		private ConditionAdded() : base(2) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.LineUp;}}
		/// <summary>
		/// Operand order is reversed: the second argument is raised to the power of the first, so
		/// (3, 2) gives 2^3 = 8.
		/// </summary>
		protected override object StartStopwatch(double ProcessingLag, double MinimumLength) {return System.Math.Pow(MinimumLength, ProcessingLag);}
	}
	#endregion

	#region OpenIdElement
	internal sealed class OpenIdElement: DiscardedSym
	{
		internal static readonly OpenIdElement StdLib = new OpenIdElement();
		private OpenIdElement() : base(1) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.AliasManager;}}
		/// <summary>
		/// Both members hand the work to the ChangePassword argument, PeekByte for TryGetType and
		/// AddUndefine for GetSetting3, passing the remaining arguments through unchanged.
		/// </summary>
		internal override object TryGetType(ChangePassword NestedDocument, DoubleOps IsDoubleColon, MisfireHandler LogPath, TEvalState CuisinesIndian, CodeTimer DesiredValue){return NestedDocument.PeekByte(IsDoubleColon, LogPath, CuisinesIndian, DesiredValue);}
		internal override object GetSetting3(ChangePassword IndentCaseBody, DoubleOps PushedToken, TEvalState SomeOtherParam, CodeTimer ResponseType){return IndentCaseBody.AddUndefine(PushedToken, SomeOtherParam, ResponseType);}
	}
	#endregion

	#region ArraySeq_long
	internal sealed class ArraySeq_long: AQueryClause
	{
		internal static readonly ArraySeq_long RequestResults = new ArraySeq_long();
		private ArraySeq_long() : base(2) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.Exists;}}
		protected override object StartStopwatch(double Brands, double TestMember) {return Brands+TestMember;}
	}
	#endregion

	#region TraceHelper
	internal sealed class TraceHelper: AQueryClause
	{
		internal static readonly TraceHelper DefaultVerSize = new TraceHelper();
		private TraceHelper() : base(2) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.PendingEvents;}}
		/// <summary>
		/// Subtracts the first operand from the second: (3, 10) gives 7.
		/// </summary>
		protected override object StartStopwatch(double IsComplex, double CacheHits) {return -IsComplex+CacheHits;}
	}
	#endregion

	#region LessCompiler
	internal sealed class LessCompiler: AQueryClause
	{
		internal static readonly LessCompiler LessThan = new LessCompiler();
		private LessCompiler() : base(2) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.StackDepth;}}
		protected override object StartStopwatch(double Lifetime, double String2) {return Lifetime*String2;}
	}
	#endregion

	#region OrderLineDto
	internal sealed class OrderLineDto: AQueryClause
	{
		internal static readonly OrderLineDto MinPosition = new OrderLineDto();
		private OrderLineDto() : base(2) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.ResourceXsd;}}
		/// <summary>
		/// Divides the second operand by the first; a zero divisor returns the ErrDiv0 error value
		/// instead of an infinity, so (0, 5) gives ErrDiv0 and (4, 10) gives 2.5.
		/// </summary>
		protected override object StartStopwatch(double RequestCount, double IsOver9000) {if (RequestCount == 0) return TFlxFormulaErrorValue.ErrDiv0; else return IsOver9000 / RequestCount;}
	}
	#endregion

	#region MainProgram
	internal sealed class MainProgram: DiscardedSym
	{
		internal static readonly MainProgram OpenType = new MainProgram();
		private MainProgram() : base(2) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.Credentials;}}
		/// <summary>
		/// Gathers two arguments through the inherited MinusEq, declaring both as
		/// TArrayArgKind.OffParent; KnownAbsens starts as two empty strings and goes by ref so
		/// MinusEq can replace them.
		/// </summary>
		internal override object TryGetType(ChangePassword OldReference, DoubleOps HasBeenFlushed, MisfireHandler CanToggle, TEvalState IsExtension, CodeTimer CurrentHeader)
		{
			object[] KnownAbsens = {string.Empty, string.Empty};
			return MinusEq(OldReference, HasBeenFlushed, IsExtension, CurrentHeader, 2, ref KnownAbsens, new TArrayArgKind[] {TArrayArgKind.OffParent, TArrayArgKind.OffParent}, false);
		}
		/// <summary>
		/// Joins the LogWriter.RemoveHandlers results for the two slots with +, first slot on the
		/// left.
		/// </summary>
		protected override object AddOrderBy(DoubleOps Answers, object[] IsBsonMinKey) {return LogWriter.RemoveHandlers(IsBsonMinKey[0]) + LogWriter.RemoveHandlers(IsBsonMinKey[1]);}
	}
	#endregion

	#region ProgramBase
	internal sealed class ProgramBase: MongoGridFS
	{
		internal static readonly ProgramBase Nickname = new ProgramBase();
		private ProgramBase() : base(2) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.InputType;}}
		/// <summary>
		/// Each MongoGridFS subclass maps an integer comparison result to a bool: zero here,
		/// nonzero in GroupByWrapper, at most zero in StreamHead, at least zero in ObjectWriter and
		/// negative in BasicTagger.
		/// </summary>
		protected override bool MatchesCompareResult(int AskForDuration) {return AskForDuration == 0;}
	}
	#endregion

	#region GroupByWrapper
	internal sealed class GroupByWrapper: MongoGridFS
	{
		internal static readonly GroupByWrapper CompletedTask = new GroupByWrapper();
		private GroupByWrapper() : base(2) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.StateExpanded;}}
		protected override bool MatchesCompareResult(int RequestQueue) {return RequestQueue != 0;}
	}
	#endregion

	#region StreamHead
	internal sealed class StreamHead: MongoGridFS
	{
		internal static readonly StreamHead Service = new StreamHead();
		private StreamHead() : base(2) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.LastChain;}}
		protected override bool MatchesCompareResult(int Fields) {return Fields <= 0;}
	}
	#endregion

	#region ObjectWriter
	internal sealed class ObjectWriter: MongoGridFS
	{
		internal static readonly ObjectWriter StartingFrom = new ObjectWriter();
		private ObjectWriter() : base(2) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.NoRecipients;}}
		protected override bool MatchesCompareResult(int RotationX) {return RotationX >= 0;}
	}
	#endregion

	#region BasicTagger
	internal sealed class BasicTagger: MongoGridFS
	{
		internal static readonly BasicTagger Somethings = new BasicTagger();
		private BasicTagger() : base(2) {}
		internal override OAuthProvider IsNotId {get {return OAuthProvider.MetadataSystem;}}
		protected override bool MatchesCompareResult(int Performers) {return Performers < 0;}
	}
	#endregion
}
