/*
 * Holds several unrelated pieces of the core. Two formula classes walk a token list through
 * RemoveKey with a fresh accumulator per call: one counts numeric values, the other makes two
 * passes to get a mean and then the squared deviations from it. Token classes compare themselves
 * field by field in GetCursorPos, and two TCoverage subclasses combine two child results. Static
 * helpers read an exact number of bytes from a stream, copy streams and write little-endian
 * integers, and two structs read and write numbers at fixed offsets of a small byte buffer.
 * DoubleLiteral rewrites the bidi codes of a run of positions taken from a UnixNewLine, in a fixed
 * order of passes, and writes the results back.
 */
using System;

using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Core
{
#region BaskKlashs
	/// <summary>
	/// Counts the numeric values met while RemoveKey walks the token list, using a new SkipClause
	/// for each evaluation.
	/// </summary>
	internal sealed class SubKlass: QueryFlags
	{
		internal SubKlass(TParsedTokenKind HttpStatusCode, TFunctionAndCache ElementNames): base(HttpStatusCode, ElementNames)
		{
		}

		/// <summary>
		/// Each double raises IterationCount by one, and every value, error or not, gets null back.
		/// </summary>
		protected override object GuessHintType(object FilterString, SkipClause StateStack)
		{
			if (FilterString is double) StateStack.IterationCount++;

			return null;
		}

		internal override object Evaluate(TParsedTokenList QueryResult, TFormulaCellContext OperatorName, TRangeAggregator NewImageWidth, TEvalState AThing, TEvaluationId Param2)
		{
			SkipClause SC = new SkipClause();
			object Res = RemoveKey(QueryResult, SC, OperatorName, AThing, Param2);
			// A non-null result from RemoveKey is returned unchanged; otherwise the count is the
			// result, so three numbers among the arguments give 3.
			if (Res != null) return Res;

			return SC.IterationCount;
		}
	}

	/// <summary>
	/// Computes a two-pass spread of the numeric values, dividing by the count less Blocked:
	/// Blocked 1 gives the sample form of the variance and 0 the population form.
	/// </summary>
	internal class PatternHelper: QueryFlags
	{
		private int Blocked;

		protected PatternHelper(TParsedTokenKind ParseUseMaster, TFunctionAndCache SomeValuefff, int ProviderTypes): base(ParseUseMaster, SomeValuefff)
		{
			Blocked = ProviderTypes;
		}

		protected override object GuessHintType(object LocationsBag, SkipClause CanRemove)
		{
			if (LocationsBag is TFlxFormulaErrorValue) return LocationsBag; //If it is an error, just return it.
			// CanRemove is read as HmacAlgorithms, and Mocks chooses between the counting branch
			// and the squared-deviation branch.
			HmacAlgorithms O = CanRemove as HmacAlgorithms;

			if (LocationsBag is double)
			{
				if (O.Mocks)
				{
					O.IterationCount++;
					O.Aspect34 += (double)LocationsBag; //no need to use a Kahan sum here.
				}
				else
				{
					// Second-pass branch: the squared distance from the mean held in Lighten is
					// added to Abstract.
					double C = (double)LocationsBag - O.Lighten;
					O.Abstract += C * C;
				}
			}

			return null;
		}

        internal override object Evaluate(TParsedTokenList BindableWidth, TFormulaCellContext InsertedText, TRangeAggregator WideSpaceWidth, TEvalState EndpointFilter, TEvaluationId Departures)
		{
			HmacAlgorithms PL = new HmacAlgorithms();
			// The value from Calculate is handed back to NotSupported before the second RemoveKey
			// call over the same list.
			int WideSpaceWidthHash = BindableWidth.Calculate();

			object Res = RemoveKey(BindableWidth, PL, InsertedText, EndpointFilter, Departures);
			if (Res != null) return Res;

			// Guards the divisor: with Blocked 1 and a single number, 1 - 1 = 0 gives ErrDiv0
			// instead of a division.
			if (PL.IterationCount - Blocked <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			// The mean comes from the first pass; Abstract and Mocks are then reset so the second
			// pass only adds squared deviations.
			PL.Lighten = PL.Aspect34 / PL.IterationCount;

			PL.Abstract = 0;
			PL.Mocks = false;
			BindableWidth.NotSupported(WideSpaceWidthHash);

			Res = RemoveKey(BindableWidth, PL, InsertedText, EndpointFilter, Departures);
			if (Res != null) return Res;

			// Example: values 1, 2 and 3 with Blocked 1 give mean 2, squared deviations 1 + 0 + 1
			// = 2, and 2 / (3 - 1) = 1.
			return PL.Abstract / (PL.IterationCount - Blocked);
		}
	}

	internal class ParserState: ProjectedList
	{
		/// <summary>
		/// The single shared instance, since the constructor is private; TestNoLock returns this
		/// same object.
		/// </summary>
		internal static readonly ParserState VERSIONS = new ParserState();

        private ParserState() : base(0)
        {
        }

		internal override TParsedTokenKind DefaultRadius2 => TParsedTokenKind.JsonData2;

		internal override TParsedToken TestNoLock()
		{
			return this;
		}
	}

	internal class IsKeyword: DateTimeConv
	{
		internal TFlxFormulaErrorValue MasterKey;
		
		internal IsKeyword(TParsedTokenKind FavoriteNumber, TFlxFormulaErrorValue Source, int TileWidth) : base(FavoriteNumber, TileWidth)
		{
			this.MasterKey = Source;
		}

		/// <summary>
		/// Matches only when the base comparison holds, the other token is also an IsKeyword and
		/// both carry the same MasterKey; a token of any other type gives false.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken DelegateToken)
		{
			if (!base.GetCursorPos(DelegateToken)) return false;
		    
		    IsKeyword WithValue = DelegateToken as IsKeyword;
            if (WithValue == null)
                return false;

			if (WithValue.MasterKey != MasterKey) return false;

			return true;
		}
	}

	internal class Indexer: VariableSlot
	{
        internal readonly bool Incoming;
        internal readonly HslFunction CapturedName;
        internal readonly int Match;

		internal Indexer(HslFunction DumbName, int EpochNumber, bool Restarted): base(0)
		{
			CapturedName = DumbName;
			Match = EpochNumber;
			Incoming = Restarted;
		}

		/// <summary>
		/// Equal only if the base comparison passes, the other token is an Indexer, and Incoming,
		/// Match and CapturedName all agree.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken ProjectContent)
		{
			if (!base.GetCursorPos(ProjectContent)) return false;

            Indexer Par1x62 = ProjectContent as Indexer;
            if (Par1x62 == null)
                return false;

			if (Par1x62.Incoming != Incoming || Par1x62.Match != Match || Par1x62.CapturedName != CapturedName) return false;

			return true;
		}

		/// <summary>
		/// Returns itself instead of a new token; all three of its fields are readonly.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{
			return this;
		}
	}

	internal class Dependency: PushNegation
	{
		internal WriteMode TypeReference;

		internal Dependency(WriteMode TokenPosition)
		{
			this.TypeReference = TokenPosition;
		}

		/// <summary>
		/// Copies through base.Overflow, then gives the copy TypeReference.LastIndexOf(); when
		/// TypeReference is null the copy keeps whatever base.Overflow set.
		/// </summary>
		internal override PushNegation Overflow()
		{
			Dependency Res = (Dependency)base.Overflow();
			if (TypeReference != null) Res.TypeReference = TypeReference.LastIndexOf();

			return Res;
		}
	}

	internal class RedFoo: SqlDbTypeEx
	{
		internal Images Count;
		internal Images Parentheses;
		internal Images SystemClass;
		internal Images MappingSource;

		internal RedFoo()
		{
			Textview = ChunkType.DomainLength;
		}

		/// <summary>
		/// Compares the four Images fields with object.Equals, so two nulls count as equal and a
		/// null against a value does not.
		/// </summary>
		public override bool Equals(object SomeMethod)
		{		
			RedFoo V = SomeMethod as RedFoo;
			if (V == null) return false;

			if (!object.Equals(Count, V.Count)) return false;
			if (!object.Equals(Parentheses, V.Parentheses)) return false;
			if (!object.Equals(SystemClass, V.SystemClass)) return false;
			if (!object.Equals(MappingSource, V.MappingSource)) return false;

			return true;
		}

		/// <summary>
		/// Hashes exactly the four fields that Equals compares, so equal objects get equal hash
		/// codes.
		/// </summary>
		public override int GetHashCode()
		{
			return InstanceOption.PopToken(Count, Parentheses, SystemClass, MappingSource);
		}

		/// <summary>
		/// Builds a new RedFoo whose non-null fields each pass through Condition with the same map;
		/// null fields stay null.
		/// </summary>
		public override SqlDbTypeEx SaveState(ClassMap HasStrongName)
		{
			RedFoo Res = new RedFoo();

			if (Count != null) Res.Count = Count.Condition(HasStrongName);
			if (Parentheses != null) Res.Parentheses = Parentheses.Condition(HasStrongName);
			if (SystemClass != null) Res.SystemClass = SystemClass.Condition(HasStrongName);
			if (MappingSource != null) Res.MappingSource = MappingSource.Condition(HasStrongName);

			return Res;
		}
	}

    internal class IndexKeys : TCoverage
    {
        /// <summary>
        /// Takes the larger of the two child results for the same arguments.
        /// </summary>
        protected override double IntField(int IsInstance, TDrawingRelativeRect Called, Guid IsByReference)
        {
            return Math.Max(MinConstraint.GetStackTrace(IsInstance, Called, IsByReference), SelectionMode.GetStackTrace(IsInstance, Called, IsByReference));
        }

        internal override string AddPutRoute()
        {
            return "max";
        }

        public override NodeList DoEncode(ClassMap IsExpando)
        {
            // Hands FilterEndpoint a new instance of the same class together with the map.
            return FilterEndpoint(new IndexKeys(), IsExpando);
        }
    }

    internal class Interface : TCoverage
    {
        protected override double IntField(int ServiceCtor, TDrawingRelativeRect CodeEditor, Guid SegmentsCount)
        {
            // The first child result multiplied by the sine of FormatDocument applied to the
            // second child result.
            return MinConstraint.GetStackTrace(ServiceCtor, CodeEditor, SegmentsCount)*Math.Sin(FormatDocument(SelectionMode.GetStackTrace(ServiceCtor, CodeEditor, SegmentsCount)));
        }

        internal override string AddPutRoute()
        {
            return "sin";
        }

        public override NodeList DoEncode(ClassMap BsonNull)
        {
            return FilterEndpoint(new Interface(), BsonNull);
        }
    }

	internal abstract class TheResource
	{
        internal NotNullAdapter PtMaxPosition;
        internal abstract TheResource TestOneMinute(ClassMap Bucket);
    }
#endregion

	internal static class FileSystem
	{
		/// <summary>
		/// Strict read: passes true, so any short read throws EndOfStreamException.
		/// </summary>
		internal static void ReadEvents(System.IO.Stream UpdateUrl, byte[] IsFriend, int OnMono, int Visible)
		{
			GetArguments(UpdateUrl, IsFriend, OnMono, Visible, true);
		}

		/// <summary>
		/// Loops until Library bytes have landed starting at Origin, because Stream.Read may return
		/// fewer bytes than asked for.
		/// </summary>
		internal static void GetArguments(System.IO.Stream OpenMethods, byte[] TokenAccessKey, int Origin, int Library, bool NonceContext)
		{
			int O = Origin;
			int Len = Library;
			while (Len > 0)
			{
				int Read = OpenMethods.Read(TokenAccessKey, O, Len);
				if (Read <= 0)
				{ 
					// Throws when nothing at all was read, or when NonceContext requires the full
					// count.
					if (Len == Library | NonceContext)
						throw new System.IO.EndOfStreamException(FlxMessages.GetString(FlxErr.ErrEofReached, Len));

					//Even when loading a partial sheet, we MUST zero the remainder of the last record.
					//otherwise data might be wrong.
					for (int i = Library - Len; i < Library; i++)				
						TokenAccessKey[Origin + i] = 0;
					
					// Counts the zeroed remainder as read, so Len reaches 0 and the loop ends.
					// Example: Library 10, a first read of 6, then 0 with NonceContext false
					// zeroes Origin+6 to Origin+9.
					Read = Len;
				}
				O += Read;
				Len -= Read;
			}
		}

		internal static void SetCursor(System.IO.Stream EventParsing, byte[] ModulesFolder, int ChildProperty, int OtherSub)
		{
			EventParsing.Write(ModulesFolder, ChildProperty, OtherSub);
		}

		internal static void OnPostShutdown(System.IO.Stream FireCount, System.IO.Stream SelectionBrush)
		{
			// Copies in 4096-byte chunks until Read returns 0; each write uses only the bytes
			// actually read.
			byte[] Buff = new byte[4096];

			int Read = 0;
			while((Read = FireCount.Read(Buff, 0, 4096)) > 0)
			{
				SelectionBrush.Write(Buff, 0, Read);
			}
		}

	    internal static void TestInstances(System.IO.Stream ItemChanging, uint Partition)
		{
			// Writes Partition little-endian, low byte first: 0x01020304 becomes 04 03 02 01.
			ItemChanging.WriteByte((byte)Partition);
			ItemChanging.WriteByte((byte)(Partition >> 8));
			ItemChanging.WriteByte((byte)(Partition >> 16));
			ItemChanging.WriteByte((byte)(Partition >> 24));
		}

		internal static void InitializeNew(System.IO.Stream Transient, byte ReceiveCalls)
		{
			Transient.WriteByte(ReceiveCalls);
		}
	}

	internal class ImportExpr
	{
		/// <summary>
		/// The single shared instance; the constructor is private.
		/// </summary>
		internal static readonly ImportExpr ViewLocation = new ImportExpr();

		private ImportExpr(){}

		public override string ToString()
		{
			return "";
		}
	}

	/// <summary>
	/// Treats a 6-byte buffer as a uint at offset 0 and a ushort at offset 4. Create instances with
	/// GetWindowText, because default(Runtime) leaves RequestToken null.
	/// </summary>
	internal struct Runtime
	{
		public uint SignReturnTo
		{
			get
			{
				return (uint)QueryBinder.AsWrite(RequestToken, 0);
			}
			set
			{
				QueryBinder.TestAssignment(RequestToken, 0, value);
			}
		}

		public ushort ConsumerId
		{
			get
			{
				return (ushort)QueryBinder.ChainMatches(RequestToken, 4);
			}
			set
			{
				QueryBinder.EvalAssign(RequestToken, 4, value);
			}
		}

		public byte[] RequestToken;
		public const int Multiline = 6;
	
		public static Runtime GetWindowText()
		{
			return new Runtime{RequestToken = new byte[Multiline]};
		}
	}

	/// <summary>
	/// Uses the same scheme over 22 bytes: a uint at 0, ushorts at 4, 6, 8 and 10, uints at 12 and
	/// 16, and a ushort at 20, which together fill the buffer exactly.
	/// </summary>
	internal struct Destructor
	{
		public byte[] EnvPrefix;
		public const int ColorOutLow = 22;
	
		public static Destructor SkipName()
		{
			return new Destructor{EnvPrefix = new byte[ColorOutLow]};
		}

		public uint CustomState
		{
			get
			{
				return (uint)QueryBinder.AsWrite(EnvPrefix, 0);
			}
			set
			{
				QueryBinder.TestAssignment(EnvPrefix, 0, value);
			}
		}
		public ushort MaxLines
		{
			get
			{
				return (ushort)QueryBinder.ChainMatches(EnvPrefix, 4);
			}
			set
			{
				QueryBinder.EvalAssign(EnvPrefix, 4, value);
			}
		}
		public ushort OnlyFor
		{
			get
			{
				return (ushort)QueryBinder.ChainMatches(EnvPrefix, 6);
			}
			set
			{
				QueryBinder.EvalAssign(EnvPrefix, 6, value);
			}
		}
		public ushort Throttle
		{
			get
			{
				return (ushort)QueryBinder.ChainMatches(EnvPrefix, 8);
			}
			set
			{
				QueryBinder.EvalAssign(EnvPrefix, 8, value);
			}
		}
		public ushort ShowWarnings
		{
			get
			{
				return (ushort)QueryBinder.ChainMatches(EnvPrefix, 10);
			}
			set
			{
				QueryBinder.EvalAssign(EnvPrefix, 10, value);
			}
		}
		public uint IsDoubleColon
		{
			get
			{
				return (uint)QueryBinder.AsWrite(EnvPrefix, 12);
			}
			set
			{
				QueryBinder.TestAssignment(EnvPrefix, 12, value);
			}
		}
		public uint MapFunction
		{
			get
			{
				return (uint)QueryBinder.AsWrite(EnvPrefix, 16);
			}
			set
			{
				QueryBinder.TestAssignment(EnvPrefix, 16, value);
			}
		}
		public ushort IsFailed
		{
			get
			{
				return (ushort)QueryBinder.ChainMatches(EnvPrefix, 20);
			}
			set
			{
				QueryBinder.EvalAssign(EnvPrefix, 20, value);
			}
		}
	}

	/// <summary>
	/// Rewrites the bidi codes of the positions listed in StatCount. Calls must go AddAndClause,
	/// AssetRewrite, CreateOutput, then AddRules: each HasInterfaces check accepts only the codes
	/// the step before can leave, and AddRules reads Persisted, which only CreateOutput creates.
	/// </summary>
	internal class DoubleLiteral
	{
		private UnixNewLine NonceLength;
		private int[] StatCount;
		private sbyte[] TypeNames;
		private sbyte[] Persisted;
		private int Create;
		private sbyte NextStatement;
		private sbyte FalseStatement;
		private sbyte Emit2StreamId;

		private void HasSet(UnixNewLine DoubleNull)
		{
			NonceLength = DoubleNull;
		}

		public UnixNewLine VisualLines
		{
			get
			{
				return NonceLength;
			}
		}

		/// <summary>
		/// StatCount needs at least one index, because both its first and its last entries are
		/// read.
		/// </summary>
		public DoubleLiteral(UnixNewLine Valufffff, int[] BlargMinus2)
		{
			HasSet(Valufffff);
			StatCount = BlargMinus2;
			Create = StatCount.Length;
			TypeNames = new sbyte[Create];

			for (int i = 0; i < Create; i++)
			{
				TypeNames[i] = VisualLines.Arglist[StatCount[i]];
			}

			NextStatement = VisualLines.PROTOCOL[StatCount[0]];

			// Walks back past entries that TypeName accepts to find the level before the run; when
			// none is left, Aliases is used.
			int PrevIndex = StatCount[0] - 1;
			while (PrevIndex >= 0 && UnixNewLine.TypeName(VisualLines.StreamSettings[PrevIndex])) PrevIndex--;

			sbyte PrevLevel = PrevIndex >= 0 ? VisualLines.PROTOCOL[PrevIndex] : VisualLines.Aliases;
			// FalseStatement, the code assumed before the run, comes from the higher of that level
			// and the run's own level.
			FalseStatement = UnixNewLine.AllProperties(Math.Max((byte)PrevLevel, (byte)NextStatement));

			sbyte LastType = TypeNames[Create - 1];
			sbyte NextLevel;
			// When the last code is 19, 20 or 21, the level after the run is Aliases, without
			// searching forward.
			if (LastType == 19 || LastType == 20 || LastType == 21)
			{
				NextLevel = VisualLines.Aliases;
			}
			else
			{
				// Otherwise walks forward past entries that TypeName accepts, stopping at
				// Instructions.
				int NextIndex = StatCount[Create - 1] + 1;
				while (NextIndex < VisualLines.Instructions && UnixNewLine.TypeName(VisualLines.StreamSettings[NextIndex])) NextIndex++;

				NextLevel = NextIndex < VisualLines.Instructions ? VisualLines.PROTOCOL[NextIndex] : VisualLines.Aliases;
			}

			Emit2StreamId = UnixNewLine.AllProperties(Math.Max((byte)NextLevel, (byte)NextStatement));
		}

		public void SqlType()
		{
		}

		public void AddAndClause()
		{
			// Any code outside this set throws before anything is changed.
			HasInterfaces(new sbyte[]{0, 3, 4, 8, 9, 10, 11, 12, 15, 16, 17, 18, 13, 19, 20, 21, 22});

			// A 13 takes the code before it, starting from FalseStatement: 3, 13, 13 becomes 3, 3,
			// 3.
			sbyte PrevType = FalseStatement;
			for (int i = 0; i < Create; i++)
			{
				sbyte t = TypeNames[i];
				if (t == 13) TypeNames[i] = PrevType;
				else PrevType = t;
			}

			// An 8 whose nearest preceding 0, 3 or 4 is a 4 becomes 11; this runs before 4s turn
			// into 3, so it still sees them.
			for (int i = 0; i < Create; i++)
			{
				if (TypeNames[i] != 8) continue;

				for (int k = i - 1; k >= 0; k--)
				{
					sbyte t = TypeNames[k];
					if (t == 0 || t == 3 || t == 4)
					{
						if (t == 4) TypeNames[i] = 11;
						break;
					}
				}
			}

			for (int i = 0; i < Create; i++)
			{
				if (TypeNames[i] == 4) TypeNames[i] = 3;
			}

			// A lone 9 or 12 between two 8s becomes 8, and a lone 12 between two 11s becomes 11.
			// The first and last positions are skipped, and because the scan goes left to right, a
			// change can affect the next check.
			for (int i = 1; i < Create - 1; i++)
			{
				if (TypeNames[i] == 9 || TypeNames[i] == 12)
				{
					sbyte PrevSep = TypeNames[i - 1];
					sbyte NextSep = TypeNames[i + 1];
					if (PrevSep == 8 && NextSep == 8)
					{
						TypeNames[i] = 8;
					}
					else if (TypeNames[i] == 12 && PrevSep == 11 && NextSep == 11)
					{
						TypeNames[i] = 11;
					}
				}
			}

			// A run of 10s that touches an 8 on either side becomes all 8s, with FalseStatement
			// and Emit2StreamId standing at the edges: 10, 10, 8 becomes 8, 8, 8.
			for (int i = 0; i < Create; i++)
			{
				if (TypeNames[i] == 10)
				{
					int RunStart = i;
					int RunEnd = ClassCleanup(RunStart, Create, new sbyte[]{10});
					sbyte Around = RunStart == 0 ? FalseStatement : TypeNames[RunStart - 1];
					if (Around != 8)
					{
						Around = RunEnd == Create ? Emit2StreamId : TypeNames[RunEnd];
					}

					if (Around == 8)
					{
						Comeback(RunStart, RunEnd, 8);
					}

					// Jumps to the first code after the run; the loop increment then skips that
					// code, which is not a 10.
					i = RunEnd;
				}
			}

			// Any 9, 10 or 12 still left becomes 18.
			for (int i = 0; i < Create; i++)
			{
				sbyte t = TypeNames[i];
				if (t == 9 || t == 10 || t == 12)
				{
					TypeNames[i] = 18;
				}
			}

			// An 8 becomes 0 when its nearest preceding 0 or 3, or FalseStatement if there is
			// none, is a 0.
			for (int i = 0; i < Create; i++)
			{
				if (TypeNames[i] == 8)
				{
					sbyte StrongType = FalseStatement;
					for (int k = i - 1; k >= 0; k--)
					{
						sbyte t = TypeNames[k];
						if (t == 0 || t == 3)
						{
							StrongType = t;
							break;
						}
					}

					if (StrongType == 0)
					{
						TypeNames[i] = 0;
					}
				}
			}
		}

		public void AssetRewrite()
		{
			// Each run of codes 15 to 22 takes the code on both sides when they agree, otherwise
			// AllProperties(NextStatement). Neighbours 8 and 11 count as 3, but FalseStatement and
			// Emit2StreamId are used as they are, so 3, 18, 18, 8 becomes 3, 3, 3, 8.
			HasInterfaces(new sbyte[]{0, 3, 8, 11, 15, 16, 17, 18, 20, 19, 21, 22});

			for (int i = 0; i < Create; i++)
			{
				sbyte t = TypeNames[i];
				if (t == 17 || t == 18 || t == 15 || t == 16 || t == 20 || t == 19 || t == 21 || t == 22)
				{
					int RunStart = i;
					int RunEnd = ClassCleanup(RunStart, Create, new sbyte[]{15, 16, 17, 18, 20, 19, 21, 22});

					sbyte Leading;
					if (RunStart == 0)
					{
						Leading = FalseStatement;
					}
					else
					{
						Leading = TypeNames[RunStart - 1];
						if (Leading == 11 || Leading == 8) Leading = 3;
					}

					sbyte Trailing;
					if (RunEnd == Create)
					{
						Trailing = Emit2StreamId;
					}
					else
					{
						Trailing = TypeNames[RunEnd];
						if (Trailing == 11 || Trailing == 8) Trailing = 3;
					}

					sbyte Resolved;
					if (Leading == Trailing) Resolved = Leading;
					else Resolved = UnixNewLine.AllProperties(NextStatement);

					Comeback(RunStart, RunEnd, Resolved);
					i = RunEnd;
				}
			}
		}

		public void CreateOutput()
		{
			HasInterfaces(new sbyte[]{0, 3, 8, 11});

			// Persisted gets its starting values from IncludeTypes with NextStatement; the loops
			// below only add to them.
			Persisted = new sbyte[Create];
			VisualLines.IncludeTypes(Persisted, 0, Create, NextStatement);

			// Even NextStatement: a 3 adds 1, an 8 or 11 adds 2, and a 0 stays as it is.
			if ((NextStatement & 1) == 0)
			{
				for (int i = 0; i < Create; i++)
				{
					sbyte t = TypeNames[i];
					if (t == 0) continue;

					if (t == 3) Persisted[i] += 1;
					else Persisted[i] += 2;
				}
				return;
			}

			// Odd NextStatement: every code except 3 adds 1.
			for (int i = 0; i < Create; i++)
			{
				if (TypeNames[i] != 3) Persisted[i] += 1;
			}
		}

		/// <summary>
		/// Writes each code and level back to the index it came from.
		/// </summary>
		public void AddRules()
		{
			for (int i = 0; i < Create; i++)
			{
				int Index = StatCount[i];
				VisualLines.Arglist[Index] = TypeNames[i];
				VisualLines.PROTOCOL[Index] = Persisted[i];
			}
		}

		/// <summary>
		/// Returns the first index from ImExplicit onward whose code is outside Configs, or Expired
		/// if the run reaches the end.
		/// </summary>
		private int ClassCleanup(int ImExplicit, int Expired, sbyte[] Configs)
		{
			while (ImExplicit < Expired)
			{
				if (Array.IndexOf(Configs, TypeNames[ImExplicit]) < 0) return ImExplicit;
				ImExplicit++;
			}

			return Expired;
		}

		/// <summary>
		/// Sets every code in the half-open range from JoinConditions to UsingScope to OnKeyword.
		/// </summary>
		private void Comeback(int JoinConditions, int UsingScope, sbyte OnKeyword)
		{
			for (int i = JoinConditions; i < UsingScope; i++)
			{
				TypeNames[i] = OnKeyword;
			}
		}

		/// <summary>
		/// For the first code outside Dialect, throws with that code's name and its position in the
		/// UnixNewLine.
		/// </summary>
		private void HasInterfaces(sbyte[] Dialect)
		{
			for (int i = 0; i < Create; i++)
			{
				sbyte t = TypeNames[i];
				if (Array.IndexOf(Dialect, t) < 0)
					throw new Exception("invalid bidi code " + UnixNewLine.Credentials[t] + " present in assertOnly at position " + StatCount[i]);
			}
		}
	}

	internal enum AlwaysTrue: int
	{
		Families = 0,
		DataFromFake = 1
	}

}
