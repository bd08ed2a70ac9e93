/*
 * Turns the base class's overridden hooks into a list of tokens: each hook builds a token object
 * and appends it through NextQueueHash, while GetBySubject and OpenExisting re-tag the most
 * recently appended token as reference, value or array. That class lives in bits 5 and 6 of the
 * byte-valued ExitKind; GetIndent and AddResumePoint set those bits and IndexOfAny reads them.
 * MethodCallTest drives a run: it creates a fresh BaseTool, calls SetNewModifier and
 * InputWithGuid, keeps the result in LoadedJobs for TestMaxKey, and then drops the BaseTool, so
 * the token hooks work only during that call. Constructor flags choose between absolute and
 * offset-adjusted reference tokens, and between throwing and appending a QiskitDriver token when
 * GetInt32 is reached. The three dictionaries at the end differ in key type and comparison, and
 * EnumerateInput adds a lookup that throws on a missing key.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using FlexCel.Shovel.Tokens;

namespace FlexCel.Core
{
	internal class SparkleRepo: Int32ToEnum
	{
		/// <summary>
		/// Token list under construction; it exists only inside MethodCallTest, which sets it back
		/// to null.
		/// </summary>
		protected BaseTool ItemIdPrompt;
		protected MemberBookmark LoadedJobs;

		
		#region Formula parser
		
		private readonly string TestRecipient;

		
		#endregion

		#region Inputs
		/// <summary>
		/// When true, GetInt32 throws instead of appending a QiskitDriver token.
		/// </summary>
		private readonly bool NetModule;
		/// <summary>
		/// Position in ItemIdPrompt of the last appended token whose kind is neither ChunkPool nor
		/// JobsToDelete; -1 until such a token is appended.
		/// </summary>
		private int Addend;
		/// <summary>
		/// When true, the reference hooks hand off to BeforeMethod and Piratize together with the
		/// REMOVE string.
		/// </summary>
		private readonly bool ThenExpr;
		/// <summary>
		/// When true, reference tokens carry values reduced by the offsets from AddedOverload,
		/// unless every one of their flags is set.
		/// </summary>
		private readonly bool ElementName;
		private readonly string REMOVE;
		/// <summary>
		/// Set by GetInt32 and exposed through AutoLoggerName.
		/// </summary>
		private bool IndentString;

		[Borrower]
		private readonly TypeRankPair Upsert;
		#endregion

		#region Constructor

        /// <summary>
        /// Optional collection that PrePost feeds; it is set only through ParseBytes.
        /// </summary>
        [Borrower]
        private ComplexEntity Minutes;

		/// <summary>
		/// Keeps the formula text for error messages and, when an ExcelFile is given, its
		/// InlineElement for building tokens.
		/// </summary>
		public SparkleRepo(ExcelFile ArrayIndex, int HasExited, bool HasAutoIncPK, string Subdomain, bool LastStatus)
			:base(ArrayIndex, HasAutoIncPK, Subdomain, TFmReturnType.Value, false, HasExited)
		{
			TestRecipient = Subdomain;
			NetModule = LastStatus;

			if (ArrayIndex != null) Upsert = ArrayIndex.InlineElement;
		}

		public SparkleRepo(ExcelFile LastExtentSize, int CanDragDrop, bool EventSourcing, string GroupByAlias, bool HasMarshalInfo, bool Facility) 
			: this(LastExtentSize, CanDragDrop, EventSourcing, GroupByAlias, HasMarshalInfo)
		{
			ElementName = Facility;
		}

        /// <summary>
        /// Only this constructor sets ThenExpr, REMOVE and ThisName, and it passes the caller's
        /// return type to the base instead of Value.
        /// </summary>
        public SparkleRepo(
			//We need an additional parameter to avoid collition with other constructors.
			ExcelFile Minute, 
			int ActualName, bool HasPInvokeInfo, string FailCounter, bool Longitude, 
			bool IntProperty3, bool IsFlaged, string IsStatic, TFmReturnType HttpBadRequest, bool IsDoubleColon)
            : base(Minute, HasPInvokeInfo, FailCounter, HttpBadRequest, false, ActualName)
		{
			TestRecipient = FailCounter;
			NetModule = Longitude;
			ThenExpr = IsFlaged;
			REMOVE = IsStatic;
			ThisName = IsDoubleColon;
			ElementName = IntProperty3;

			if (Minute != null) Upsert = Minute.InlineElement;
		}
		
		#endregion
		
		
		/// <summary>
		/// Sets IndentString, then NetModule decides between throwing the given error with the
		/// formula text and appending a QiskitDriver token that holds Overview.
		/// </summary>
		private void GetInt32(FlxErr ItemConverter, int Overview)
		{
			IndentString = true;
			if (NetModule) FlxMessages.ThrowException(ItemConverter, TestRecipient);
			else NextQueueHash(new QiskitDriver(Overview, 0));
		}

		/// <summary>
		/// Offset subtracted from a coordinate: 0 when its flag is set, otherwise the value stored
		/// by AddedOverload.
		/// </summary>
		private int InsertComments(bool EnableSsl)
		{
			return EnableSsl ? 0 : Evaluated;
		}

		private int AppendItem(bool CorStepper)
		{
			return CorStepper ? 0 : PointerRole;
		}
		
		/// <summary>
		/// Stores the offsets that InsertComments and AppendItem subtract and that PrePost records.
		/// </summary>
		public void AddedOverload(int NotLike, int KeepTemp)
		{
			Evaluated = NotLike;
			PointerRole = KeepTemp;
		}

		#region Public methods

		
		/// <summary>
		/// Also sets MutableS, which lets YahooFinance add missing names and is passed to every
		/// EndOfLine4 call.
		/// </summary>
		internal void ParseBytes(ComplexEntity RotationZ)
		{
			MutableS = true;
			RelatedFinder = false;
			Minutes = RotationZ;
		}

		/// <summary>
		/// Makes LoadXshd resolve its index through GrfStateBits.GetOrDefault and FormatLines
		/// instead of building a SentimentScore.
		/// </summary>
		internal void AsyncContinue()
		{
			Unresolved = true;
		}
		internal void FindTreeNode()
		{
			TheoryData = true;
		}
		internal void GetPointer()
		{
			Units = true;
		}
		#endregion

		
		/// <summary>
		/// Needs Addend &gt;= 0.
		/// </summary>
		private ExitKind LineBreak()
		{
			return ItemIdPrompt[Addend].RequestToken;
		}

		/// <summary>
		/// Leaves the token untouched when AddResumePoint reports RequestData; otherwise replaces
		/// it with the re-tagged copy that FlushAll returns.
		/// </summary>
		private void OpenExisting(ExitKind CustomerÆøå, TFmReturnType ReadLocalTime)
		{
		    byte c;
		    if (AddResumePoint(CustomerÆøå, ReadLocalTime, out c)) return;
			ItemIdPrompt[Addend] = ItemIdPrompt[Addend].FlushAll((ExitKind)c, Upsert);
		}


		/// <summary>
		/// When either bit in mask 96 is set, those bits are replaced by 32 for Ref, 64 for Value
		/// or 96 for Array, and kinds with both bits clear stay as they are; for example 0x41 with
		/// Ref becomes 0x21. Returns true only for RequestData, leaving Clients at 0.
		/// </summary>
		internal static bool AddResumePoint(ExitKind ItemsAdded, TFmReturnType OpenWindows, out byte Clients)
		{
		    Clients = 0;
			if (ItemsAdded == ExitKind.RequestData) return true;
		    
            Clients = (byte)ItemsAdded;
			if (((byte)ItemsAdded & 96) != 0)
			{
				switch (OpenWindows)
				{
					case TFmReturnType.Ref:
						Clients = (byte)((Clients & ~96) | 32);
						break;
					case TFmReturnType.Value:
						Clients = (byte)((Clients & ~96) | 64);
						break;
					case TFmReturnType.Array:
						Clients = (byte)(Clients | 96);
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// RequestData, ResultMessage, OpenCurlyBrace and Child count as Ref and the rest as Value;
		/// class bits 32 then force Ref and 96 force Array, while 64 or 0 keep the default, so 0x61
		/// gives Array.
		/// </summary>
		public static TFmReturnType IndexOfAny(ExitKind Endpoint)
		{
			if (Endpoint == ExitKind.RequestData) return TFmReturnType.Ref;

			TFmReturnType Result = TFmReturnType.Value;
			if (Endpoint == ExitKind.ResultMessage || Endpoint == ExitKind.OpenCurlyBrace || Endpoint == ExitKind.Child) 
				Result = TFmReturnType.Ref;
				
			switch ((byte)Endpoint & 96)
			{
				case 32:
					Result = TFmReturnType.Ref;
					break;
				case 96:
					Result = TFmReturnType.Array;
					break;
			}

			return Result;
		}

		/// <summary>
		/// Reads next token always looking for a value.
		/// </summary>
		protected override void  GetBySubject(TFmReturnType Renderers, TrackWrapper IsSharedKey, bool InnerScheduler)
		{
			// With no token to re-tag, this throws ErrUnexpectedChar quoting the character before
			// CaretOpacity, or a space when that position lies outside the text.
			if (Addend < 0)
			{
				char ErrChar = ' ';
				if (CaretOpacity - 1 >= 0 && CaretOpacity - 1 < TestRecipient.Length) ErrChar = TestRecipient[CaretOpacity - 1];
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ErrChar, CaretOpacity, TestRecipient);
			}
			ExitKind t = LineBreak();
			TFmReturnType curType = IndexOfAny(t);
				
			// An Array request always forces Array. A Value request forces Array when ZeroPad is
			// set with a positive DefaultRadius, leaves an Array token alone when InnerScheduler
			// is true, and otherwise forces Value. A Ref request changes only a Value token, to
			// Array, under the same ZeroPad condition.
			switch (Renderers)
			{
				case TFmReturnType.Array:
					OpenExisting(t, TFmReturnType.Array);
					break;

				case TFmReturnType.Value:
					if (IsSharedKey.ZeroPad && IsSharedKey.DefaultRadius > 0) {OpenExisting(t, TFmReturnType.Array); break;}
					else if (InnerScheduler && curType == TFmReturnType.Array) return; //do nothing.

					OpenExisting(t, TFmReturnType.Value);
					break;

				case TFmReturnType.Ref:
					if (IsSharedKey.ZeroPad && IsSharedKey.DefaultRadius > 0 && curType == TFmReturnType.Value) {OpenExisting(t, TFmReturnType.Array); break;}

					break;

			}
		}

		/// <summary>
		/// True when the last token has the Ref class, or when it is a Culture token whose
		/// BeginExecute result has ServiceCtor 255; false when there is no token yet.
		/// </summary>
		protected override bool LoadSchemaSet()
		{
			if (Addend < 0) return false;
			ExitKind t = LineBreak();
			return OnActionRedone(t) || IndexOfAny(t) == TFmReturnType.Ref;
		}

		private bool OnActionRedone(ExitKind DefaultLocator)
		{
			// The cast requires a token of kind Culture to be a BarEvent.
			return LeafUOct.IntRangeTest(DefaultLocator) == ExitKind.Culture && ((BarEvent)ItemIdPrompt[Addend]).BeginExecute().ServiceCtor == 255;
		}

		protected override void  OnPostShutdown()
		{
			ItemIdPrompt[Addend].IsRunning(GetIndent(ExitKind.Culture, TFmReturnType.Ref));
		}

		protected override void  VisitTag(int SpaRoom11)
		{
			NextQueueHash(new FakeReadIndex(SpaRoom11));
		}

		/// <summary>
		/// Whole numbers from 0 to 65535 become integer tokens through VisitTag, so 3.0 goes there,
		/// while 3.5, 70000, negative values and NaN become BaseContext tokens.
		/// </summary>
		protected override void  GetKeyMapping(double TargetForm)
		{
			if (TargetForm >= 0 && TargetForm <= ushort.MaxValue && TargetForm == (ushort)TargetForm)
				VisitTag((ushort)TargetForm);
			else
				NextQueueHash(new BaseContext(TargetForm));
		}


		protected override void  IsInterface(string AskForLocation)
		{
			// The flag is false in recovery mode; otherwise it tells whether
			// ErrorOnFormulaConstantTooLong is among the error actions.
			NextQueueHash(new AMB_Settings(AskForLocation, TestRecipient, GrfStateBits.RecoveryMode ? false : (GrfStateBits.ErrorActions & TExcelFileErrorActions.ErrorOnFormulaConstantTooLong) != 0));
		}

		protected override void Test1760(bool SymDocuments)
		{
			NextQueueHash(new InputState(SymDocuments));
		}

		protected override void FindUser(TFlxFormulaErrorValue CreditCard)
		{
			NextQueueHash(new Parameter(CreditCard));
		}

		/// <summary>
		/// Both branches store the argument plus one, because FormatLines adds one too, so a
		/// Configure of 0 is stored as 1.
		/// </summary>
		protected override void LoadXshd(int Configure)
		{
			if (Unresolved) 
			{
				int Index = GrfStateBits.GetOrDefault(ushort.MaxValue);
				FormatLines(Index, Configure);
			}
			else NextQueueHash(new SentimentScore(GetIndent(ExitKind.Log4netLogger, TFmReturnType.Ref), Configure + 1));
		}

		
		protected override void FormatLines(int TokenNotFound, int IsCLSCompliant)
		{
			NextQueueHash(new TextNode(GetIndent(ExitKind.Counter, TFmReturnType.Ref), TokenNotFound, IsCLSCompliant + 1));
		}

		
		protected override void YahooFinance(string NetType, string Jersey)
		{
			bool Is3D;
			int LastBookIndex;
			// A negative result means the first part did not resolve, and the error message joins
			// both parts with the external-reference text.
			int ExternSheetIndex = GrfStateBits.UseIfValid(NetType,false,MutableS,TheoryData,Units, true,out Is3D, out LastBookIndex);
			if (ExternSheetIndex<0) FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, NetType + Int32ToEnum.AtomHat1(TFormulaToken.fmExternalRef) + Jersey);
			int NameIndex = -1;
			// In the 3D case the name is looked up in book LastBookIndex + 1 and added with
			// AddJoin only when MutableS allows it; otherwise it is matched within
			// ExternSheetIndex.
			if (Is3D) 
			{
				NameIndex = OnTextInput(Jersey, LastBookIndex + 1, true);
				if (MutableS && NameIndex < 0) NameIndex = GrfStateBits.AddJoin(Jersey, LastBookIndex + 1, 12);
			}
			else 
				NameIndex = GrfStateBits.NameMatches(ExternSheetIndex, Jersey);

			if (NameIndex < 0) FlxMessages.ThrowException(FlxErr.ErrInvalidRef2, NetType + Int32ToEnum.AtomHat1(TFormulaToken.fmExternalRef) + Jersey);

			FormatLines(ExternSheetIndex, NameIndex);
		}


		
		protected override void RemapNormal(int RemoveMethod, int Initializers, bool Denominator, bool Cursor)
		{
			// After AddedOverload(5, 2), the arguments (10, 7, false, true) reach LeafList as 10 -
			// 5 = 5 and 7 - 0 = 7; when both flags are set, the ElementName route falls through to
			// an unadjusted VersionCommand.
			if (ThenExpr) BeforeMethod(REMOVE, RemoveMethod, Initializers, Denominator, Cursor);
			else if (ElementName && !AddValue(Denominator, Cursor))
				NextQueueHash(new LeafList(GetIndent(ExitKind.LocalPath, TFmReturnType.Ref), RemoveMethod - InsertComments(Denominator), Initializers - AppendItem(Cursor), Denominator, Cursor, MockHelper.HostServer));
			else
				NextQueueHash(new VersionCommand(GetIndent(ExitKind.Duration, TFmReturnType.Ref), RemoveMethod, Initializers, Denominator, Cursor));
		}


		#region Kernel 

		private bool AddValue(bool LockHandler, bool ColorInLow) 
		{
			return LockHandler && ColorInLow;
		}

		private bool IsBranch(bool Global, bool EndPoint, bool Optimization, bool OptionOne)
		{
			return Global && EndPoint && Optimization && OptionOne;
		}

		protected override void CheckMethod(int TypeSystem, int Ascending, int Exists, int Router, bool Representation, bool Amount, bool TestStream, bool AdoUtil)
		{
			// Same routing with four flags: only when all four are set does the ElementName route
			// fall through to the unadjusted RuntimeOS token.
			if (ThenExpr) Piratize(REMOVE, TypeSystem, Ascending, Exists, Router, Representation, Amount, TestStream, AdoUtil);
			else if (ElementName && !IsBranch(Representation, TestStream, Amount, AdoUtil))
				NextQueueHash(new FieldsBuilder(GetIndent(ExitKind.RealNameOffset, TFmReturnType.Ref), TypeSystem - InsertComments(Representation), Exists - AppendItem(TestStream), Representation, TestStream, Ascending - InsertComments(Amount), Router - AppendItem(AdoUtil), Amount, AdoUtil, MockHelper.HostServer));
			else
				NextQueueHash(new RuntimeOS(GetIndent(ExitKind.UniqueColumns, TFmReturnType.Ref), TypeSystem, Exists, Representation, TestStream, Ascending, Router, Amount, AdoUtil));
		}
		#endregion
		
		protected override void BeforeMethod(string ParentControls, int IsPublicAPI, int HasInterfaces, bool GuidId, bool BodyEnd)
		{
			// Both token forms resolve ParentControls through EndOfLine4, using the mode flags set
			// by ParseBytes, FindTreeNode and GetPointer.
			if (ElementName)
				NextQueueHash(new CodeException(GetIndent(ExitKind.MaxEvents, TFmReturnType.Ref), GrfStateBits.EndOfLine4(ParentControls, MutableS, TheoryData, Units), IsPublicAPI - InsertComments(GuidId), HasInterfaces - AppendItem(BodyEnd), GuidId, BodyEnd, MockHelper.HostServer));
			else
				NextQueueHash(new Output1(GetIndent(ExitKind.MaxEvents, TFmReturnType.Ref), GrfStateBits.EndOfLine4(ParentControls, MutableS, TheoryData, Units), IsPublicAPI, HasInterfaces, GuidId, BodyEnd));
		}

		
		protected override void GetRVA(string EndTimeUtc)
		{
			NextQueueHash(new Output1(GetIndent(ExitKind.OutputSave, TFmReturnType.Ref), GrfStateBits.EndOfLine4(EndTimeUtc, MutableS, TheoryData, Units), 0, 0, false, false));
		}

		protected override void IsAccessibleAs()
		{
			// With ThenExpr the token is built from an empty string, not from REMOVE.
			if (ThenExpr) GetRVA(String.Empty);
			else NextQueueHash(new VersionCommand(GetIndent(ExitKind.AccessPolicy, TFmReturnType.Ref), 0, 0, false, false));
		}

		protected override void Piratize(string NewPassword, int IsEndElement, int InnerValidator, int NotifyChange, int GlobalReadLock, bool RequestUri, bool Behaviors, bool Stacktrace, bool IsMissing)
		{
			if (ElementName) 
				NextQueueHash(new OptsHelper(GetIndent(ExitKind.DefaultVisible, TFmReturnType.Ref), GrfStateBits.EndOfLine4(NewPassword, MutableS, TheoryData, Units), IsEndElement - InsertComments(RequestUri), 
					NotifyChange - AppendItem(Stacktrace), RequestUri, Stacktrace, InnerValidator - InsertComments(Behaviors), GlobalReadLock - AppendItem(IsMissing), Behaviors, IsMissing, 
					MockHelper.HostServer));
			else
				NextQueueHash(new ArraySeq_char(GetIndent(ExitKind.DefaultVisible, TFmReturnType.Ref), GrfStateBits.EndOfLine4(NewPassword, MutableS, TheoryData, Units), IsEndElement, 
					NotifyChange, RequestUri, Stacktrace, InnerValidator, GlobalReadLock, Behaviors, IsMissing));
		}

		protected override void PrePost(int MaximumLength, string MasterName, string SecretType)
		{
			// The token takes the current Status, CaretOpacity and MutableS values along with the
			// arguments.
			ConnectionEx c = new ConnectionEx(GrfStateBits, MaximumLength, MasterName, SecretType, Status, CaretOpacity, MutableS);
			NextQueueHash(c);
			// The entry also keeps the current Indented value and both AddedOverload offsets.
			if (Minutes != null)  Minutes.Add(new RelationType(c, Indented, Evaluated, PointerRole, SecretType));
		}

		protected override void HasErrors(byte AddressFamily, RoleAssignment RequiredInput)
		{
			// Appends through TestRgbPercent alone, so NameStartsWith does not run for this token.
			TestRgbPercent(Upsert.ConstantType(RequiredInput, AddressFamily, false));
		}

		protected override void SetDeleteRoles()
		{
			NextQueueHash(SpecificWriter.MemorySet);
		}

		protected override void UseTestHost(byte Dialect)
		{
			// Only three byte values map to shared token instances; any other value goes to
			// GetInt32 with code 2.
			switch ((ExitKind)Dialect)
			{
				case ExitKind.OpenCurlyBrace:
					NextQueueHash(MathReference.WholeDocument);
					break;
				case ExitKind.Child:
					NextQueueHash(GenericArg.Position2);
					break;
				case ExitKind.ResultMessage:
					NextQueueHash(Subscription.ComparisonMask);
					break;
				default: 
					GetInt32(FlxErr.ErrFormulaInvalid, 2);
					break;
			}
		}
		protected override void GetGenerator(TOperator DefaultHeight)
		{
			// A QiskitDriver from ReadStringInfo is handled like an unknown byte in UseTestHost.
			LeafUOct a = BaseTool.ReadStringInfo(DefaultHeight);
			if (a is QiskitDriver)
				GetInt32(FlxErr.ErrFormulaInvalid, 2);
			else
				NextQueueHash(a);
		}

		protected override void TypeListEquals()
		{
			NextQueueHash(CreateBundles.OriginalValue);
		}

		protected override void GetDefaultWeb(object[,] VenuePage)
		{
			NextQueueHash(new AdalConfig(GetIndent(ExitKind.RequireSuccess, TFmReturnType.Array), VenuePage));
		}

		protected override void CustomMarshal2(NewExpr Func, byte Brands)
		{
			ExitKind c;
			TFmReturnType curType = Func.FnMode;
			// Tokens whose Indexed and IsFriend differ, or that have MethodDef set, get the
			// Culture kind and switch to Ref when ServiceCtor is 255 and LoadSchemaSet is true;
			// the others get the Func kind in the class of FnMode.
			if (Func.Indexed != Func.IsFriend || Func.MethodDef)
			{
				if (Func.ServiceCtor == 255 && LoadSchemaSet()) curType = TFmReturnType.Ref;
				c = GetIndent(ExitKind.Culture, curType);
			}
			else
				c = GetIndent(ExitKind.Func, curType);

			LeafUOct f = BaseTool.GetTimeout(c, Func, Brands, Upsert);
			NextQueueHash(f);
		}

		#region Modify Token Stack 
		protected void NextQueueHash(LeafUOct GoBack)
		{
			// The inherited NameStartsWith hook runs before every append made through this method.
			NameStartsWith();
			TestRgbPercent(GoBack);
		}

		private void TestRgbPercent(LeafUOct Int64Null)
		{
			// ChunkPool and JobsToDelete tokens are appended without moving Addend, so later
			// re-tagging still reaches the token before them.
			if (Int64Null.Optimization != ExitKind.ChunkPool && Int64Null.Optimization != ExitKind.JobsToDelete) Addend = ItemIdPrompt.CurrentRuleSet;
			ItemIdPrompt.CreateTagSpan(Int64Null);
		}
		#endregion
		
		
		protected override NewExpr SetCapacity(string CoreOutput)
		{
			return AstBuilder.GetAndSet(CoreOutput);
		}
		/// <summary>
		/// Ref keeps the base kind; Array adds 64 and every other class adds 32.
		/// </summary>
		public static ExitKind GetIndent(ExitKind Address1, TFmReturnType IsUnsafe)
		{
			switch (IsUnsafe)
			{
				case TFmReturnType.Ref:
					return Address1; 
				case TFmReturnType.Array :
					return (ExitKind)((byte)Address1+64);
				default:
					return (ExitKind)((byte)Address1+32);
			}
		}


		#region SparkleRepo interface


		/// <summary>
		/// Intializes this recognizer 
		/// </summary>
		public virtual void MethodCallTest()
		{
			// Starts the run with no last token and IndentString cleared.
			Addend = -1;
			IndentString = false; 
			ItemIdPrompt = new BaseTool();
			try
			{
				SetNewModifier();
				LoadedJobs = ItemIdPrompt.InputWithGuid();
				// Sets LastMouseXY to the formula's length.
				LoadedJobs.LastMouseXY = TestRecipient.Length;
			}
			finally
			{
				// The list is dropped even when SetNewModifier throws, so a token hook called
				// outside a run finds ItemIdPrompt null.
				ItemIdPrompt = null;
			}
		}

		
		public MemberBookmark TestMaxKey() 
		{
			return LoadedJobs;
		}

		public bool AutoLoggerName{get{return IndentString;}}

		#endregion
	}

	/// <summary>
	/// Same as Hashtable, but case insensitive
	/// </summary>
	internal sealed class EnumerateInput : Dictionary<string, int>
	{
		public EnumerateInput() : base(StringComparer.OrdinalIgnoreCase)
		{
		}
		/// <summary>
		/// Returns the value stored for Comments in any letter case, or throws ErrInvalidFormat
		/// naming the missing key.
		/// </summary>
		public int Inject(string Comments)
		{
			int Enum = 0;
			if (!TryGetValue(Comments, out Enum)) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, Comments);
			return Enum;
		}
	}

	/// <summary>
	/// Keys compare by ordinal value, so "A" and "a" are separate entries.
	/// </summary>
	internal sealed class AnyEnumerable : Dictionary<string, int>
	{
		public AnyEnumerable() : base(StringComparer.Ordinal)
		{
		}
	}
	
	internal sealed class MD5Hash : Dictionary<Int32, string>
	{
		public MD5Hash() : base()
		{
		}	
	}	
}
