/*
 * Defines formula tokens that a cell context evaluates: constant tokens (boxed number, number,
 * error), an array constant, numeric operators and comparisons that broadcast over 2D arrays, a
 * pass-through token, and cell-reference tokens whose row and column values wrap around sheet
 * limits. Operator tokens pull their operands from the token list in order through EvaluateNext or
 * EvaluateNextWith and combine them. Each class overrides GetCursorPos to compare kind and
 * payload, and TestNoLock to yield either a copy or the same instance. Operators live as single
 * static instances with no per-use state, while reference tokens are mutable and get shifted in
 * place.
 */
using System;
using System.Runtime.Serialization;

using System.Resources;

namespace FlexCel.Core
{
	#region CheckIdWindows
	/// <summary>
	/// Base for stateless tokens: TestNoLock hands back the same instance, so every user shares it.
	/// Subclasses pass the operand count they read (0, 1 or 2 here) to the base constructor.
	/// </summary>
	internal abstract class Sdfsdf: TParsedToken
	{
		protected Sdfsdf(int DeleteRole):base(DeleteRole){}
		internal override TParsedToken TestNoLock() {return this;}
	}
	/// <summary>
	/// Base for constant tokens, which read no operands and so pass 0 to the base.
	/// </summary>
	internal abstract class MapEntry: TParsedToken
	{
		internal MapEntry():base(0){}
	}
	/// <summary>
	/// Number constant kept as one boxed double, so Evaluate returns the same box on every call.
	/// </summary>
	internal sealed class ErrorPipeline: MapEntry
	{
		private readonly object TriggersByKey;
		/// <summary>
		/// The int is widened to double before boxing, so later unboxing casts to double succeed.
		/// </summary>
		internal ErrorPipeline(int SubName)
		{
			this.TriggersByKey = (double)SubName;
		}
		/// <summary>
		/// The object must already be a boxed double; unboxing any other boxed type, such as a
		/// boxed int, throws InvalidCastException.
		/// </summary>
		internal ErrorPipeline(object Libexec)
		{
			this.TriggersByKey = (double)Libexec;
		}
		internal override object Evaluate(TParsedTokenList OtherId, TFormulaCellContext ParentFolder, TRangeAggregator SystemState, TEvalState Confirmed, TEvaluationId OnFirstWrite)
		{
			return TriggersByKey;
		}
		internal override bool GetCursorPos(TParsedToken BucketColumn)
		{
			if (!base.GetCursorPos (BucketColumn))
				return false;

			ErrorPipeline vd = BucketColumn as ErrorPipeline;
			if (vd == null)
				return false;

			// Both sides are unboxed first, because == on two object references would compare
			// identity rather than value.
			return (double)vd.TriggersByKey == (double)TriggersByKey;
		}
		internal override TParsedTokenKind TokenKind
		{ 
			get
			{
				return TParsedTokenKind.IsDropped;
			}
		}
		internal double AddOrOverwrite()
		{
			return (double)TriggersByKey;
		}
		internal override TParsedToken TestNoLock()
		{
			// The object constructor unboxes and re-boxes, so the copy gets its own box holding
			// the same value.
			return new ErrorPipeline(TriggersByKey);
		}
	}
	/// <summary>
	/// Number constant stored unboxed; Evaluate boxes a fresh object on each call.
	/// </summary>
	internal sealed class PropertyCase: MapEntry
	{
		private readonly double MessageBuffer;
		internal PropertyCase(double RegisterValue)
		{
			this.MessageBuffer = RegisterValue;
		}
		internal override object Evaluate(TParsedTokenList ArrayProperty, TFormulaCellContext CustomKeys, TRangeAggregator ApiVersion, TEvalState CartIdReprompt, TEvaluationId PostComments)
		{
			return MessageBuffer;
		}
		internal override bool GetCursorPos(TParsedToken PackingJsFile)
		{
			if (!base.GetCursorPos (PackingJsFile))
				return false;

			PropertyCase page = PackingJsFile as PropertyCase;
			if (page == null)
				return false;

			// Plain double equality, so a NaN constant never matches another token, even a copy of
			// itself.
			return page.MessageBuffer == MessageBuffer;
		}
		internal override TParsedTokenKind TokenKind
		{ 
			get
			{
				return TParsedTokenKind.OriginalAssets;
			}
		}
		internal double ResetMode()
		{
			return MessageBuffer;
		}
		internal override TParsedToken TestNoLock()
		{
			return new PropertyCase(MessageBuffer);
		}
	}
	/// <summary>
	/// Error constant. Both evaluation entry points return the stored error unchanged.
	/// </summary>
	internal sealed class FileReader: MapEntry
	{
		private readonly TFlxFormulaErrorValue ResponseCodec;
		internal FileReader(TFlxFormulaErrorValue Canvas)
		{
			this.ResponseCodec = Canvas;
		}
		internal override object Evaluate(TParsedTokenList ContentMD5, TFormulaCellContext NewListName, TRangeAggregator AccountKey, TEvalState LockTime, TEvaluationId CurrentHeader)
		{
			return ResponseCodec;
		}
		/// <summary>
		/// The entry point without a range aggregator gives the same error, so either path yields
		/// it.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList Claims, TFormulaCellContext GoToFileReturn, TEvalState FnMode, TEvaluationId TypeToValidate)
		{
			return ResponseCodec;
		}
		internal override bool GetCursorPos(TParsedToken LocalBinding)
		{
			if (!base.GetCursorPos (LocalBinding))
				return false;

			FileReader ib = LocalBinding as FileReader;
			if (ib == null)
				return false;

			return ib.ResponseCodec == ResponseCodec;
		}
		internal override TParsedTokenKind TokenKind
		{ 
			get
			{
				return TParsedTokenKind.HandlePadding;
			}
		}
		internal TFlxFormulaErrorValue ConvertToChar()
		{
			return ResponseCodec;
		}
		internal override TParsedToken TestNoLock()
		{
			return new FileReader(ResponseCodec);
		}
	}
	#endregion

	#region CheckId
	#region Sdfsdf
	/// <summary>
	/// Operand-free token with one shared instance, Always, that evaluates to BlobContext.GoChain.
	/// </summary>
	internal class IndexHelper: Sdfsdf
	{
		private IndexHelper():base(0){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.Milestone;}}
		internal override object Evaluate(TParsedTokenList Evening, TFormulaCellContext DateTimeN, TRangeAggregator LastModified, TEvalState RequestData, TEvaluationId Drawable) {return BlobContext.GoChain;}
		internal static readonly IndexHelper Always = new IndexHelper();
	}
	#endregion
	#region StatsContainer
	/// <summary>
	/// Array constant whose token kind is supplied by the creator rather than fixed by the class.
	/// </summary>
	internal class StatsContainer: TParsedToken
	{
		private readonly TParsedTokenKind StdOut;
		private readonly object[,] TheDisplayName;
		internal StatsContainer(TParsedTokenKind StreetNumber, object[,] LastYYValue):base(0)
		{
			this.StdOut = StreetNumber;
			this.TheDisplayName = LastYYValue;
		}
		internal override TParsedTokenKind TokenKind {get {return StdOut;}}

		/// <summary>
		/// A kind change creates a new token that shares the same array; the array is not
		/// duplicated.
		/// </summary>
		internal override TParsedToken ForController(TParsedTokenKind ExprClassName, TTokenCache QualifiedName)
		{
			if (StdOut == ExprClassName)
				return this;

			return new StatsContainer(ExprClassName, TheDisplayName);
		}
		internal override object Evaluate(TParsedTokenList Conneg, TFormulaCellContext CorEval, TRangeAggregator PublishedDate, TEvalState SymbolStream, TEvaluationId TypeElements)
		{
			// A null or zero-length array evaluates to ErrValue instead of reaching the
			// aggregator.
			if (TheDisplayName == null || TheDisplayName.Length == 0)
				return TFlxFormulaErrorValue.ErrValue;

			// Clone makes a shallow copy, so anything Test1747Case2 does to the array's slots
			// leaves the stored constant unchanged.
			return PublishedDate.Test1747Case2((object[,])TheDisplayName.Clone());
		}
		internal object[,] OnDeserialized
		{ get { return TheDisplayName; } }

		internal override bool GetCursorPos(TParsedToken ProjectionId)
		{
			if (!base.GetCursorPos (ProjectionId))
				return false;

			StatsContainer ar = ProjectionId as StatsContainer;
			if (ar == null)
				return false;

			// Arrays of different shape never match, and the element loop below relies on equal
			// bounds.
			if (ar.TheDisplayName.GetLength(0) != TheDisplayName.GetLength(0) || ar.TheDisplayName.GetLength(1) != TheDisplayName.GetLength(1))
				return false;

			for (int iR = TheDisplayName.GetLength(0)-1; iR >= 0; iR--)
			{
				for (int iC = TheDisplayName.GetLength(1)-1; iC >= 0; iC--)
				{
					// Elements are compared with != on object, which tests references, so equal
					// numbers held in separate boxes count as different.
					if (TheDisplayName[iR, iC] != ar.TheDisplayName[iR, iC])
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the shared instance; copies made here share the array as well.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{
			return this;
		}
	}
	#endregion
	#region ContainsASrc
	/// <summary>
	/// Base for numeric operators. Evaluate handles scalar operands and 2D arrays, and NestedAwait
	/// supplies the per-number operation.
	/// </summary>
	internal abstract class ContainsASrc : Sdfsdf
	{
		/// <summary>
		/// The first argument is the operand read first from the token list and the second is the
		/// one read next; for example, PlacedSurface divides the second by the first.
		/// </summary>
		protected abstract object NestedAwait(double Transient, double Cancel);
		protected ContainsASrc(int IsCompleted):base(IsCompleted){}

		/// <summary>
		/// Applies NestedAwait cell by cell. OwnerEmail holds the first-read operand and Original
		/// the second, so NestedAwait(d2, d1) keeps that order.
		/// </summary>
		private object ListAllAsync(object[,] OwnerEmail, object[,] Original, bool FromPosition)
		{
			int rows1 = OwnerEmail.GetLength(0);
			int rows2 = Original.GetLength(0);
			int cols1 = OwnerEmail.GetLength(1);
			int cols2 = Original.GetLength(1);

			// When TParsedToken.CallMethod accepts the pair, results are written into OwnerEmail
			// in place, and Original is indexed with the same i and j over OwnerEmail's bounds.
			if (TParsedToken.CallMethod(OwnerEmail, Original))
			{
				for (int i = 0; i < rows1; i++)
				{
					for (int j = 0; j < cols1; j++)
					{
						// An error in Original takes priority. An error already in OwnerEmail is
						// left in its slot, because the else-if skips it.
						if (Original[i, j] is TFlxFormulaErrorValue)
						{
							OwnerEmail[i, j] = Original[i, j];
							continue;
						}

						double d1;
						if (!Whitespace(Original[i, j], out d1, FromPosition))
						{
							OwnerEmail[i, j] = TFlxFormulaErrorValue.ErrValue;
						}
						else if (!(OwnerEmail[i, j] is TFlxFormulaErrorValue))
						{
							double d2;
							if (!Whitespace(OwnerEmail[i, j], out d2, FromPosition))
							{
								OwnerEmail[i, j] = TFlxFormulaErrorValue.ErrValue;
							}
							else
							{
								OwnerEmail[i, j] = NestedAwait(d2, d1);
							}
						}
					}
				}
				return OwnerEmail;
			}

			// Broadcasts: a dimension of size 1 repeats across the other array. For example, 1x3
			// with 2x1 gives 2x3, and cell (1,2) uses OwnerEmail[0,2] and Original[1,0].
			int rows = Math.Max(rows1, rows2);
			int cols = Math.Max(cols1, cols2);

			object[,] res = new object[rows, cols];
			for (int i = 0; i < rows; i++)
			{
				int rw1 = 0;
				if (rows1 > 1) rw1 = i;
				int rw2 = 0;
				if (rows2 > 1) rw2 = i;

				for (int j = 0; j < cols; j++)
				{
					int cl1 = 0;
					if (cols1 > 1) cl1 = j;
					int cl2 = 0;
					if (cols2 > 1) cl2 = j;

					// With mismatched sizes and neither side 1, cells past the smaller array get
					// ErrNA. For example, 2x2 with 3x3 gives ErrNA in row 2 and column 2.
					if (rw1 >= rows1 || cl1 >= cols1 || rw2 >= rows2 || cl2 >= cols2)
					{
						res[i, j] = TFlxFormulaErrorValue.ErrNA;
						continue;
					}

					// Same priority as the in-place branch: Original's error first, then its
					// conversion failure, then OwnerEmail's error.
					if (Original[rw2,cl2] is TFlxFormulaErrorValue)
					{
						res[i,j] = Original[rw2,cl2];
						continue;
					}

					double d1;
					if (!Whitespace(Original[rw2,cl2], out d1, FromPosition))
					{
						res[i,j] = TFlxFormulaErrorValue.ErrValue;
					}
					else if (OwnerEmail[rw1,cl1] is TFlxFormulaErrorValue)
					{
						res[i,j] = OwnerEmail[rw1,cl1];
					}
					else
					{
						double d2;
						if (!Whitespace(OwnerEmail[rw1,cl1], out d2, FromPosition))
						{
							res[i,j] = TFlxFormulaErrorValue.ErrValue;
						}
						else
						{
							res[i,j] = NestedAwait(d2, d1);
						}
					}
				}
			}
			return res;
		}

		internal override object Evaluate(TParsedTokenList BaseClassValue, TFormulaCellContext AsToken, TRangeAggregator OriginalPath, TEvalState OnceProp, TEvaluationId IsAbsolute)
		{
			object d1 = BaseClassValue.EvaluateNext(AsToken, OnceProp, IsAbsolute);
			// A one-operand token reads a single value and reuses it as d2, so NestedAwait
			// receives the same number twice.
			object d2 = FArgCount < 2 ? d1 : BaseClassValue.EvaluateNext(AsToken, OnceProp, IsAbsolute);
			// d2's error is checked before d1's, so when both operands are errors, d2's is
			// returned.
			if (d2 is TFlxFormulaErrorValue)
				return d2;

			double d1d, d2d;
			// Fast path: two plain doubles skip all conversion.
			if (d1 is double)
			{
				d1d = (double)d1;
				if (d2 is double)
				{
					d2d = (double)d2;
					return NestedAwait(d1d, d2d);
				}
			}

			if (d1 is TFlxFormulaErrorValue)
				return d1;

			object[,] r1 = d1 as object[,];
			object[,] r2 = d2 as object[,];

			// A scalar beside an array is converted once and wrapped as 1x1, so broadcasting
			// repeats it over every cell.
			if (r1 != null)
			{
				if(r2 == null)
				{
					double d;
					// If that scalar fails to convert, the whole result is a single ErrValue, not
					// an array.
					if (!Whitespace(d2, out d, AsToken.Dates1904))
						return TFlxFormulaErrorValue.ErrValue;
			
					r2 = new object[1, 1];
					r2[0,0] = d;
				}
				return ListAllAsync(r1, r2, AsToken.Dates1904);
			}
			else if (r2 != null)
			{
				double d;
				if (!Whitespace(d1, out d, AsToken.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;
			
				r1 = new object[1, 1];
				r1[0,0] = d;
				return ListAllAsync(r1, r2, AsToken.Dates1904);
			}

			// Both scalars pass through Whitespace, using the context's Dates1904 flag, before the
			// operation runs.
			double d11, d21;
			if (!Whitespace(d1, out d11, AsToken.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;
			
			if (!Whitespace(d2, out d21, AsToken.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;

			return NestedAwait(d11, d21);
		}
	}
	/// <summary>
	/// One-operand token that divides by 100, so 50 gives 0.5.
	/// </summary>
	internal sealed class GrandChild: ContainsASrc
	{
		private GrandChild(): base(1){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.CopyIdMismatch;}}
		protected override object NestedAwait(double PageBytes, double Surface) {return PageBytes / 100;}
		internal static readonly GrandChild Summary = new GrandChild();
	}
	/// <summary>
	/// Raises the second operand to the power of the first. A first-read 3 and a second-read 2 give
	/// 2^3 = 8.
	/// </summary>
	internal sealed class CaretData: ContainsASrc
	{
		private CaretData(): base(2){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.DefaultMod;}}

		protected override object NestedAwait(double Nested, double ADateTime) {return Math.Pow(ADateTime, Nested);}
		internal static readonly CaretData NewPageBlob = new CaretData();
	}
	/// <summary>
	/// One-operand negation; only the first argument is used.
	/// </summary>
	internal sealed class UpdateHelper: ContainsASrc
	{
		private UpdateHelper(): base(1){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.ReplaceWith;}}
		protected override object NestedAwait(double CustomErrors, double Member2) {return -CustomErrors;}
		internal static readonly UpdateHelper MainQueue = new UpdateHelper();
	}
	#endregion
	#region Sdfsdf
	/// <summary>
	/// One-operand token that adds no operation of its own: it returns whatever the next operand
	/// evaluates to, through the aggregator path or through TestMonthShift.
	/// </summary>
	internal sealed class FakeController: Sdfsdf
	{
		private FakeController(): base(1){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.FalseBlock;}}
		internal override object Evaluate(TParsedTokenList CanRead, TFormulaCellContext IsBsonSymbol, TRangeAggregator NumericValue, TEvalState IsMatch, TEvaluationId Columns) {return CanRead.EvaluateNextWith(IsBsonSymbol,NumericValue, IsMatch, Columns);}
		internal override object ReadResolution(TParsedTokenList GrantType, TFormulaCellContext IsUserDefined, TEvalState HasThis, TEvaluationId SpaRoom5) {return GrantType.TestMonthShift(IsUserDefined, HasThis, SpaRoom5);}
		internal static readonly FakeController PipelineItems = new FakeController();
	}
	#endregion
	#region ContainsASrc
	/// <summary>
	/// Sum of the two operands.
	/// </summary>
	internal sealed class PixelOp: ContainsASrc
	{
		private PixelOp(): base(2){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.GoogleBase;}}

		protected override object NestedAwait(double TypeIsArray, double DefaultRadius2) {return TypeIsArray + DefaultRadius2;}
		internal static readonly PixelOp FormPost = new PixelOp();
	}
	/// <summary>
	/// Second operand minus the first, so a first-read 3 and a second-read 10 give 7.
	/// </summary>
	internal sealed class NewsSkillState: ContainsASrc
	{
		private NewsSkillState(): base(2){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.EventMessage;}}

		protected override object NestedAwait(double DesiredHeight, double IsEndTag) {return (-DesiredHeight) + IsEndTag;}
		internal static readonly NewsSkillState Feature = new NewsSkillState();
	}
	/// <summary>
	/// Product of the two operands.
	/// </summary>
	internal sealed class CompileHogan: ContainsASrc
	{
		private CompileHogan(): base(2){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.Field0;}}

		protected override object NestedAwait(double StagedEvents, double ServiceCtor) {return StagedEvents * ServiceCtor;}
		internal static readonly CompileHogan Chunk = new CompileHogan();
	}
	/// <summary>
	/// Second operand divided by the first. A first-read 4 and a second-read 10 give 2.5, and a
	/// first of 0 gives ErrDiv0, which lands in the cell when arrays are involved.
	/// </summary>
	internal sealed class PlacedSurface: ContainsASrc
	{
		private PlacedSurface(): base(2){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.RouteData;}}

		protected override object NestedAwait(double IsOrganizer, double ErrorException) {if (IsOrganizer == 0) return TFlxFormulaErrorValue.ErrDiv0; return ErrorException / IsOrganizer;}
		internal static readonly PlacedSurface AddMore = new PlacedSurface();
	}
	#endregion
	#region GeoJson
	/// <summary>
	/// Base for comparisons. SortAscending yields an int, and SendMsgMessage turns it into the
	/// boolean result.
	/// </summary>
	internal abstract class GeoJson : Sdfsdf
	{
		protected abstract bool SendMsgMessage(int Requires);

		protected GeoJson(int SomeString):base(SomeString){}
		/// <summary>
		/// An error slot of (TFlxFormulaErrorValue)255 marks "no error"; any other value becomes
		/// the result, for the whole call or for that cell.
		/// </summary>
		protected object ToSteps(object AuthType, object IsMandatory, bool WriteCount, bool SourceColumn)
		{
			object[,] r1 = AuthType as object[,];
			object[,] r2 = IsMandatory as object[,];

			if (r1 == null && r2 == null)
			{
				TFlxFormulaErrorValue e;
				int c = TParsedToken.SortAscending(TParsedToken.ReadFile(AuthType,WriteCount),TParsedToken.ReadFile(IsMandatory,WriteCount), SourceColumn, out e);
				if (e != (TFlxFormulaErrorValue)255)
					return e;

				return SendMsgMessage(c);
			}
			// A scalar beside an array is wrapped as 1x1 so the broadcasting loop handles it.
			if (r1 == null) 
			{
				r1 = new object[1, 1];
				r1[0,0] = AuthType;
			}

			if (r2 == null) 
			{
				r2 = new object[1, 1];
				r2[0,0] = IsMandatory;
			}

			// Unlike the numeric operators, incompatible shapes give a single ErrNA for the whole
			// result. After these checks, every index below stays in bounds.
			if (r1.GetLength(0) != r2.GetLength(0) && r1.GetLength(0) != 1 && r2.GetLength(0) != 1)
				return TFlxFormulaErrorValue.ErrNA;

			if (r1.GetLength(1) != r2.GetLength(1) && r1.GetLength(1) != 1 && r2.GetLength(1) != 1)
				return TFlxFormulaErrorValue.ErrNA;

			int rows = Math.Max(r1.GetLength(0), r2.GetLength(0));
			int cols = Math.Max(r1.GetLength(1), r2.GetLength(1));

			object[,] res = new object[rows, cols];
			for (int i = 0; i < rows; i++)
			{
				int rw1 = 0;
				if (r1.GetLength(0) > 1) rw1 = i;
				int rw2 = 0;
				if (r2.GetLength(0) > 1) rw2 = i;

				for (int j = 0; j < cols; j++)
				{
					int cl1 = 0;
					if (r1.GetLength(1) > 1) cl1 = j;
					int cl2 = 0;
					if (r2.GetLength(1) > 1) cl2 = j;

					TFlxFormulaErrorValue e;
					// Each cell pair goes through ReadFile with the Dates1904 flag, then through
					// SortAscending; errors are stored per cell.
					int c = TParsedToken.SortAscending(TParsedToken.ReadFile(r1[rw1,cl1],WriteCount),TParsedToken.ReadFile(r2[rw2,cl2],WriteCount), SourceColumn, out e);
					if (e != (TFlxFormulaErrorValue)255)
					{
						res[i, j] = e;
						continue;
					}

					res[i, j] = SendMsgMessage(c);
				}
			}
			
			return res;
		}

		/// <summary>
		/// Chooses the aggregator: ConfigPath when its SqlDbType is true, otherwise
		/// ContinueType.NextPos. T1CommitPos on the context overrides both with
		/// PositionMode.TheDescription.
		/// </summary>
		internal override object Evaluate(TParsedTokenList JustADouble, TFormulaCellContext Timezone, TRangeAggregator ConfigPath, TEvalState IntentName, TEvaluationId HasChanged)
		{
			TRangeAggregator d1cn = ConfigPath.SqlDbType? ConfigPath : ContinueType.NextPos;

			if (Timezone.T1CommitPos)
				d1cn = PositionMode.TheDescription;

			object d1 = JustADouble.EvaluateNextWith(Timezone, d1cn, IntentName, HasChanged);
			// When AccessPolicy is false, an error operand ends evaluation at once. When it is
			// true, errors flow into SortAscending, which also receives that flag.
			if (!Timezone.AccessPolicy && d1 is TFlxFormulaErrorValue)
				return d1;

			object d2 = JustADouble.EvaluateNextWith(Timezone, d1cn, IntentName, HasChanged);
			if (!Timezone.AccessPolicy && d2 is TFlxFormulaErrorValue)
				return d2;

			return ToSteps(d1, d2, Timezone.Dates1904, Timezone.AccessPolicy);
		}
	}
	/// <summary>
	/// True only when SortAscending returns 0.
	/// </summary>
	internal sealed class TypeInference: GeoJson
	{
		private TypeInference(): base(2){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.InequalityRole;}}
		protected override bool SendMsgMessage(int Value3) {return Value3 == 0;}
		internal static readonly TypeInference ClassLayout = new TypeInference();
	}
	/// <summary>
	/// True when SortAscending returns 0 or a negative value.
	/// </summary>
	internal sealed class AjaxController: GeoJson
	{
		private AjaxController(): base(2){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.ResponseFlags;}}
		protected override bool SendMsgMessage(int NeedDetail) {return NeedDetail <= 0;}
		internal static readonly AjaxController LayoutTurkishF = new AjaxController();
	}
	/// <summary>
	/// True when SortAscending returns 0 or a positive value.
	/// </summary>
	internal sealed class BpRelSym32: GeoJson
	{
		private BpRelSym32(): base(2){}
		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.INTERR;}}
		protected override bool SendMsgMessage(int FacebookName) {return FacebookName >= 0;}
		internal static readonly BpRelSym32 EditorOptions = new BpRelSym32();
	}
	#endregion
	#region MenuAuto
	/// <summary>
	/// Base for reference tokens. The kind in IpRight is mutable, and the static helpers fold row
	/// and column numbers back into sheet limits.
	/// </summary>
	internal abstract class MenuAuto: TParsedToken
	{
		protected TParsedTokenKind IpRight;

		internal abstract void DeleteAsync();

		internal MenuAuto(int OpeningBracket, TParsedTokenKind TodayLower):base(OpeningBracket)
		{
			this.IpRight = TodayLower;
		}

		#region Static Functions
		/// <summary>
		/// Largest row index for a ReaderChain value. Any value other than the two named cases uses
		/// FlxConsts.Max_Rows.
		/// </summary>
		internal static int TestManyPoints(ReaderChain Nullreal)
		{
			switch(Nullreal)
			{
				case ReaderChain.MiniToolStrip:
					return 16383;
				case ReaderChain.SeatTypeId:
					return 65535;
				default:
					return FlxConsts.Max_Rows;
			}
		}

		/// <summary>
		/// Wraps a row into 0..max by adding or subtracting max+1, repeating as needed. With max
		/// 65535, -1 becomes 65535 and 65536 becomes 0.
		/// </summary>
		internal static int UIHasLoaded (int ToolBar, ReaderChain SpaceAsPlus)
		{
			int m_Max_Rows = TestManyPoints(SpaceAsPlus);
			while(ToolBar < 0) ToolBar += m_Max_Rows + 1;
			while(ToolBar > m_Max_Rows) ToolBar -= m_Max_Rows + 1;
			return ToolBar;
		}

		/// <summary>
		/// When Collections is true the value is returned as is. Otherwise it wraps into -k..k-1
		/// with k=(max+1)/2; with max 65535 that is -32768..32767, so 40000 becomes -25536.
		/// </summary>
		internal static int Test1x1x0 (int MasterTable, bool Collections, ReaderChain DayEntryHTML)
		{
			if (Collections) return MasterTable;

			int m_Max_Rows = TestManyPoints(DayEntryHTML);
			int k = (m_Max_Rows + 1)/2;
			int Min = -k;
			int MaxRow = k-1;
			while(MasterTable < Min) MasterTable += m_Max_Rows + 1;
			while(MasterTable > MaxRow) MasterTable -= m_Max_Rows + 1;
			return MasterTable;
		}

		/// <summary>
		/// Column counterpart of UIHasLoaded. The limit is FlxConsts.Max_Columns for RequestID and
		/// 255 otherwise, so with 255, 256 becomes 0.
		/// </summary>
		internal static int Detach(int PresetBorder, ReaderChain CompensateId)
		{
			int m_Max_Columns = CompensateId == ReaderChain.RequestID ? FlxConsts.Max_Columns: 255;
			while(PresetBorder < 0) PresetBorder += m_Max_Columns + 1;
			while(PresetBorder > m_Max_Columns) PresetBorder -= m_Max_Columns + 1;
			return PresetBorder;
		}

		/// <summary>
		/// Column counterpart of Test1x1x0. With limit 255, k is 128 and the range is -128..127, so
		/// 200 becomes -56.
		/// </summary>
		internal static int LoadArgs (int ConnectionType, bool IsExpando, ReaderChain LineItems)
		{
			if (IsExpando) return ConnectionType;
			int m_Max_Columns = LineItems == ReaderChain.RequestID? FlxConsts.Max_Columns: 255;
			int k = (m_Max_Columns + 1)/2;
			int Min = -k;
			int MaxColumn = k-1; 
			while(ConnectionType < Min) ConnectionType += m_Max_Columns + 1;
			while(ConnectionType > MaxColumn) ConnectionType -= m_Max_Columns + 1;
			return ConnectionType;
		}
		#endregion

		/// <summary>
		/// Same signed wrap with the limit given directly. TabSize 255 maps 200 to -56.
		/// </summary>
		internal static int OnAgeChanged(int IsInUpdate, int TabSize)
		{
			int k = (TabSize + 1)/2;
			int Min = -k;
			int MaxOrCol = k-1; 

			while(IsInUpdate < Min) IsInUpdate += TabSize + 1;
			while(IsInUpdate > MaxOrCol) IsInUpdate -= TabSize + 1;
			return IsInUpdate;
		}

		/// <summary>
		/// Sheet numbers are 1-based up to SheetCount. Row and column are 0-based, and each limit
		/// is inclusive.
		/// </summary>
		internal static bool LessThanTest(TFormulaCellContext XapFile, int AsDouble, int IsUnix, int ReadSymbols)
		{
			if (AsDouble < 1 || AsDouble > XapFile.Workbook.SheetCount) return false;
			if (IsUnix < 0 || IsUnix > FlxConsts.Max_Rows || ReadSymbols < 0 || ReadSymbols > FlxConsts.Max_Columns) return false;

			return true;
		}

		internal override TParsedTokenKind TokenKind {get {return IpRight;}}

		/// <summary>
		/// Changes this token's kind in place and returns the same instance, unlike StatsContainer,
		/// which builds a new token.
		/// </summary>
		internal override TParsedToken ForController(TParsedTokenKind WhileToken, TTokenCache UserInfo)
		{
			IpRight = WhileToken;
			return this;
		}

		/// <summary>
		/// Maps the kind through TParsedToken.TryPeek and tests it against four kinds. When true,
		/// evaluation gives ErrRef and DeleteAsync leaves the kind alone.
		/// </summary>
		internal bool GetRowType()
		{
			TParsedTokenKind s = TParsedToken.TryPeek(IpRight);
			return s == TParsedTokenKind.SetterCache || s == TParsedTokenKind.BufferIndex || s == TParsedTokenKind.HeapList || s == TParsedTokenKind.DataSet;  
		}

		internal override bool GetCursorPos(TParsedToken ExtraParsers)
		{
			if (!base.GetCursorPos (ExtraParsers))
				return false;

			MenuAuto af = ExtraParsers as MenuAuto;
			if (af == null)
				return false;

			if (af.IpRight != IpRight)
				return false;

			return true;
		}

		#region Make Functions
		/// <summary>
		/// When ClientId is true, the row is used as stored. Otherwise the base adds only the last
		/// offset; StubAsset overrides this to add both offsets and wrap.
		/// </summary>
		internal virtual int TestDivRem(int OpenRecent, bool MailService, bool ClientId, int NoOptimization, int IsNotNull)
		{
			if (ClientId)
				return OpenRecent;

			return OpenRecent + IsNotNull;
		}

		/// <summary>
		/// Column counterpart of TestDivRem, with HeaderView as the keep-as-stored flag.
		/// </summary>
		internal virtual int AddTerminal(int CurrentSchema, bool LineNumbers, bool HeaderView, int AcceptLanguage, int RangeValidator)
		{
			if (HeaderView)
				return CurrentSchema;

			return CurrentSchema + RangeValidator;
		}

		/// <summary>
		/// Feeds the context's Emails and Committed2 in as the two row offsets.
		/// </summary>
		internal int GoAfter(int NameComparer, bool CurrentTokens, bool SchedName, TFormulaCellContext RealInput)
		{
			return TestDivRem(NameComparer, CurrentTokens, SchedName, RealInput.Emails, RealInput.Committed2);
		}

		/// <summary>
		/// Feeds the context's Serializer and Factory in as the two column offsets.
		/// </summary>
		internal int Intersects(int Preferred, bool CurrentManager, bool Friction, TFormulaCellContext IsProcessed)
		{
			return AddTerminal(Preferred, CurrentManager, Friction, IsProcessed.Serializer, IsProcessed.Factory);
		}
		#endregion

		internal virtual bool AlphaOnly {get {return false;}}		

		/// <summary>
		/// The base reports FlxErr.ErrInternal through FlxMessages.ThrowException; StubAsset
		/// overrides this.
		/// </summary>
		internal virtual MenuAuto InlineAssembly(int HttpConflict, int Postpend, ReaderChain HasWarnings)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return null;
		}

		/// <summary>
		/// The base does nothing; StubAsset overrides this to re-offset its coordinates.
		/// </summary>
		internal virtual void ShowMenu(int TrueBool, int MojeIme, ReaderChain FieldProps)
		{}

		/// <summary>
		/// Shifts BaseType by LeftMost, using long arithmetic so the sum cannot overflow int before
		/// the range test.
		/// </summary>
		internal void GetIntensity(ref int BaseType, int EndExpression, int LeftMost, int ToolLayer, bool Permissions)
		{
			long l = BaseType;

			// With Permissions set and a negative shift, values inside the removed band
			// [EndExpression, EndExpression-LeftMost) call DeleteAsync and keep their value. For
			// EndExpression 10 and LeftMost -3, rows 10–12 hit this branch and row 15 becomes 12.
			if (Permissions && LeftMost < 0 && EndExpression >= 0 && l >= EndExpression && l < EndExpression - LeftMost)
			{
				DeleteAsync();
				return;
			}
			l += LeftMost;

			// A result outside 0..ToolLayer also calls DeleteAsync, and BaseType keeps its old
			// value.
			if (l < 0 || l > ToolLayer)
			{
				DeleteAsync();
				return;
			}
			
			BaseType = (int)l;
		}
	}
	/// <summary>
	/// Reference token holding a row (ViewEngines), a column (ErrorUri), and two flags. When
	/// Counter is true the row is used as stored, and RealTrace does the same for the column.
	/// </summary>
	internal class NulloResponse: MenuAuto
	{
		internal int ViewEngines;
		internal short ErrorUri;
		internal bool Counter;
		internal bool RealTrace;

		internal NulloResponse(TParsedTokenKind AskForLocation, int GuidValue, int RootNamespace, bool VoiceName, bool SerializedType):base(0, AskForLocation)
		{
			this.ViewEngines = GuidValue;
			// The column is narrowed to short, so values outside that range do not survive the
			// cast.
			this.ErrorUri = (short)RootNamespace;
			this.Counter = VoiceName;
			this.RealTrace = SerializedType;
		}
 
		internal override object Evaluate(TParsedTokenList RemovedText, TFormulaCellContext HookFormSubmit, TRangeAggregator BackingField, TEvalState BirthdayDT, TEvaluationId SliceOffset)
		{
			// GetRowType is checked first; such references give ErrRef without any coordinates
			// being computed.
			if (GetRowType())
				return TFlxFormulaErrorValue.ErrRef; 

			int R1 = GoAfter(ViewEngines, Counter, Counter, HookFormSubmit);
			int C1 = Intersects(ErrorUri, RealTrace, RealTrace, HookFormSubmit);

			if (!MenuAuto.LessThanTest(HookFormSubmit, HookFormSubmit.Sheet, R1, C1))
			{
				return TFlxFormulaErrorValue.ErrRef; // the reference is not valid.
			}

			// Stored coordinates are 0-based, as LessThanTest checks, while OnFailed receives
			// 1-based ones, hence the +1 on every row and column.
			return (BackingField.OnFailed(HookFormSubmit, "", HookFormSubmit.Sheet, HookFormSubmit.Sheet, R1 + 1, C1 + 1, R1 + 1, C1 + 1, BirthdayDT, SliceOffset));
		}

		internal override object ReadResolution(TParsedTokenList AggregateType, TFormulaCellContext Servers, TEvalState IsApproved, TEvaluationId IsWarning)
		{
			if (GetRowType())
				return TFlxFormulaErrorValue.ErrRef; 

			int R1 = GoAfter(ViewEngines, Counter, Counter, Servers);
			int C1 = Intersects(ErrorUri, RealTrace, RealTrace, Servers);

			if (!MenuAuto.LessThanTest(Servers, Servers.Sheet, R1, C1))
			{
				return TFlxFormulaErrorValue.ErrRef; // the reference is not valid.
			}

			// Same resolution as Evaluate, but it returns a 1-based TCellRef instead of
			// aggregating.
			return new TCellRef(Servers.Workbook, Servers.Sheet, R1 + 1, C1 + 1);
		}

		internal override bool GetCursorPos(TParsedToken NamedArguments)
		{
			if (!base.GetCursorPos (NamedArguments))
				return false;

			NulloResponse af = NamedArguments as NulloResponse;
			if (af == null)
				return false;

			if (af.ViewEngines != ViewEngines || af.ErrorUri != ErrorUri || af.Counter != Counter || af.RealTrace != RealTrace) return false;

			return true;
		}

		/// <summary>
		/// Row resolved with an explicit first offset and a second offset of 0.
		/// </summary>
		internal int TestCeil(int CanonicalID)
		{
			return TestDivRem(ViewEngines, Counter, Counter, CanonicalID, 0);
		}
		internal int AppendMany(int IsOperator)
		{
			return AddTerminal(ErrorUri, RealTrace, RealTrace, IsOperator, 0);
		}

		/// <summary>
		/// When GetRowType is false, moves the kind six values forward in the enumeration.
		/// </summary>
		internal override void DeleteAsync()
		{
			if (GetRowType()) return ;

			IpRight = (TParsedTokenKind)IpRight + 6;
		}

		/// <summary>
		/// Shifts the row field in place through GetIntensity.
		/// </summary>
		internal void DoDelete(int LastChild, int Config, int IsNested, bool CanInvoke)
		{
			GetIntensity(ref ViewEngines, LastChild, Config, IsNested, CanInvoke);
		}

		internal void GetValueType(int Template, int CygwinPath, int MethodFlags, bool Energy)
		{
			// The short column is copied into an int, because a short field cannot be passed as
			// ref int.
			int aux = ErrorUri;
			
			GetIntensity(ref aux, Template, CygwinPath, MethodFlags, Energy);
			
			ErrorUri = (short)aux; 
		}
		
		internal override TParsedToken TestNoLock()
		{return new NulloResponse(IpRight, ViewEngines, ErrorUri, Counter, RealTrace);}
	}
	/// <summary>
	/// Reference whose stored row and column may be signed offsets. Unless the matching flag is
	/// set, the constructor wraps them into the signed ranges of the given ReaderChain.
	/// </summary>
	internal sealed class StubAsset: NulloResponse
	{
		internal StubAsset(TParsedTokenKind IsNull, int PostField, int Visible, bool KeepDragging, bool SomeProp, ReaderChain Capped)
			:base(IsNull, MenuAuto.Test1x1x0(PostField, KeepDragging, Capped), MenuAuto.LoadArgs(Visible, SomeProp, Capped), KeepDragging, SomeProp)
		{}
		/// <summary>
		/// LoginRequired receives Counter, because GoAfter passes that flag for both booleans. When
		/// it is false, both offsets are added and the result wraps into 0..FlxConsts.Max_Rows.
		/// </summary>
		internal override int TestDivRem(int ContainerPath, bool LoginRequired, bool Schema, int ViewportHeight, int Lexeme)
		{
			if (LoginRequired)
				return base.TestDivRem(ContainerPath, LoginRequired, Schema, ViewportHeight, Lexeme);

			return MenuAuto.UIHasLoaded(ContainerPath + ViewportHeight + Lexeme, ReaderChain.RequestID);
		}
		/// <summary>
		/// When LineHeight is false, the column plus both offsets wraps into
		/// 0..FlxConsts.Max_Columns.
		/// </summary>
		internal override int AddTerminal (int FileFound, bool LineHeight, bool IsFrozen, int ExitFlag, int IsTypeBuilder)
		{
			if (LineHeight)
				return base.AddTerminal(FileFound, LineHeight, IsFrozen, ExitFlag, IsTypeBuilder);

			return MenuAuto.Detach(FileFound + ExitFlag + IsTypeBuilder, ReaderChain.RequestID);
		}

		internal override bool AlphaOnly{get {return true;}}

		/// <summary>
		/// Unlike the base, this moves the kind two values back.
		/// </summary>
		internal override void DeleteAsync()
		{
			if (GetRowType()) return;
			IpRight = (TParsedTokenKind)IpRight - 2;
		}

		/// <summary>
		/// Builds a plain NulloResponse whose kind byte is 8 lower. Each coordinate whose flag is
		/// clear gets the given base added and wrapped, so a row offset of -2 with ClassSize 5
		/// gives row 3.
		/// </summary>
		internal override MenuAuto InlineAssembly(int ClassSize, int Value1, ReaderChain FakeContainer)
		{
			int NewType = (byte)TokenKind + 36 - 44;
			int R1 = Counter? ViewEngines : MenuAuto.UIHasLoaded(ViewEngines + ClassSize, FakeContainer);
			int C1 = RealTrace? ErrorUri : MenuAuto.Detach(ErrorUri + Value1, FakeContainer);
			return new NulloResponse((TParsedTokenKind)NewType, R1, C1 ,Counter, RealTrace);
		}
		/// <summary>
		/// Adds the shifts only to coordinates whose flag is clear, then wraps back into the signed
		/// ranges. Counter and RealTrace are false inside these branches, so the helpers do not
		/// return early.
		/// </summary>
		internal override void ShowMenu(int OperatorName, int ResourceLoader, ReaderChain CharValue)
		{
			if (!Counter)
			{
				ViewEngines = MenuAuto.Test1x1x0(ViewEngines + OperatorName, Counter, CharValue);
			}
			if (!RealTrace)
				ErrorUri = (short)MenuAuto.LoadArgs(ErrorUri + ResourceLoader, RealTrace, CharValue);
		}

		/// <summary>
		/// The constructor wraps again using RequestID limits, and values already inside that range
		/// come through unchanged.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{return new StubAsset(IpRight, ViewEngines, ErrorUri, Counter, RealTrace, ReaderChain.RequestID);}
	}
	#endregion
	#endregion
}
