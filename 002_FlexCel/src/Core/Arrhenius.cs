/*
 * Holds the formula tokens for a spreadsheet evaluator: a two-operand concatenating operator,
 * comparison operators that broadcast over arrays, a cell-reference token with stored offsets, an
 * operator that merges reference areas, and a base for one-argument numeric functions applied cell
 * by cell. Comparison tokens take two operands from the token list in order and stop early on an
 * error unless AccessPolicy is set. GeneratedSqlIs then compares scalars or broadcast arrays, and
 * each subclass's IdForCall turns the int result into a bool. Reference operators first resolve
 * both operands to areas with ReadResolution and only then aggregate them through the
 * TRangeAggregator.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	#region Abstract classes
	#region BiOp
	internal sealed class NegativeEnum: TargetWithISet
	{
		#region Constructors
		/// <summary>
		/// The constructor is private, so NewBodyPos is the only instance and the token is shared
		/// by every formula that uses it.
		/// </summary>
		private NegativeEnum(): base(2)
			{}

		internal static readonly NegativeEnum NewBodyPos = new NegativeEnum();
		#endregion 

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.BulkInsertTask;
			}
		}

		internal override object Evaluate(TParsedTokenList TypeKeyword, TFormulaCellContext ParameterCount, TRangeAggregator AlwaysVisible, TEvalState Master, TEvaluationId EmitEnabled)
		{
			// Both slots start as empty strings and go by ref to OrderBy together with the
			// argument count 2 and one InputTarget.INTERFACE per argument.
			object[] Param = new object[2] {string.Empty, string.Empty};
			return OrderBy(TypeKeyword, ParameterCount, Master, EmitEnabled, 2, ref Param, new InputTarget[]{InputTarget.INTERFACE, InputTarget.INTERFACE}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext Acknowledged, object[] ReplyEmails)
		{
			// The result joins the converted first value with the converted second value, in that
			// order.
			return FileInfoHelper.TestOneTwo(ReplyEmails[0]) + FileInfoHelper.TestOneTwo(ReplyEmails[1]);
		}

	}

	/// <summary>
	/// Base for comparison operators: the comparing and broadcasting are shared, and each subclass
	/// only maps the int result to true or false in IdForCall.
	/// </summary>
	internal abstract class MediaFixture: TargetWithISet
	{
		#region Constructors

		protected MediaFixture(int InferredType): base(InferredType){}

		#endregion 

		protected abstract bool IdForCall(int ActualUri);
		
		#region Utility functions
		#region BiOp
		/// <summary>
		/// When neither operand is an array, the result is a single bool or error. Otherwise a
		/// scalar is wrapped as a 1x1 array and dimensions broadcast: 3x1 against 1x4 gives a 3x4
		/// result, while 2x3 against 3x3 gives ErrNA because the row counts differ and neither is
		/// 1.
		/// </summary>
		protected object GeneratedSqlIs(object BlargMinus2, object Exhaust, bool IsOther, bool QueueEndpoint)
		{
			object[,] Arr1 = BlargMinus2 as object[,];
			object[,] Arr2 = Exhaust as object[,];

			if (Arr1 == null && Arr2 == null)
			{
				TFlxFormulaErrorValue Err;

				int r = TParsedToken.AppendFormat(TParsedToken.ReadFile(BlargMinus2, IsOther), TParsedToken.ReadFile(Exhaust, IsOther), QueueEndpoint, out Err);
				// ErrUnknownState works as the no-error marker here, so any other value is
				// returned as the result.
				if (Err != TFlxFormulaErrorValue.ErrUnknownState) return Err;

				return IdForCall(r);
			}

			if (Arr1 == null)
			{
				Arr1 = new object[1, 1]; Arr1[0, 0] = BlargMinus2;
			}

			if (Arr2 == null)
			{
				Arr2 = new object[1, 1]; Arr2[0, 0] = Exhaust;
			}

			if (Arr1.GetLength(0) != Arr2.GetLength(0) && Arr1.GetLength(0) != 1 && Arr2.GetLength(0) != 1) return TFlxFormulaErrorValue.ErrNA;
			if (Arr1.GetLength(1) != Arr2.GetLength(1) && Arr1.GetLength(1) != 1 && Arr2.GetLength(1) != 1) return TFlxFormulaErrorValue.ErrNA;

			int MaxR = Math.Max(Arr1.GetLength(0), Arr2.GetLength(0));
			int MaxC = Math.Max(Arr1.GetLength(1), Arr2.GetLength(1));
			object[,] ret = new object[MaxR, MaxC];
			for (int i = 0; i < MaxR; i++)
			{
				int i1 = 0;
				// A dimension of length 1 always reads index 0, which repeats that row (or column
				// below) across the whole result.
				if (Arr1.GetLength(0) > 1) i1 = i;
				int i2 = 0;
				if (Arr2.GetLength(0) > 1) i2 = i;

				for (int j = 0; j < MaxC; j++)
				{
					int j1 = 0;
					if (Arr1.GetLength(1) > 1) j1 = j;
					int j2 = 0;
					if (Arr2.GetLength(1) > 1) j2 = j;

					TFlxFormulaErrorValue Err;
					int r = TParsedToken.AppendFormat(TParsedToken.ReadFile(Arr1[i1, j1], IsOther), TParsedToken.ReadFile(Arr2[i2, j2], IsOther), QueueEndpoint, out Err);

					// An error in one element is stored in that cell instead of failing the whole
					// array.
					if (Err != TFlxFormulaErrorValue.ErrUnknownState) ret[i,j] = Err;
					else ret[i,j] = IdForCall(r);
				}
			}
			return ret;
		}
		#endregion 
		#endregion

		#region Overrides
		#region BiOp
		internal override object Evaluate(TParsedTokenList DepartureTime, TFormulaCellContext HasContent, TRangeAggregator DeclaredKeys, TEvalState CloseInput, TEvaluationId String2)
		{
			// The aggregator is replaced by ContinueType.NextPos unless BrokerID is set, and
			// CurrentSearch overrides both choices with CallStackPanel.AssemblyLinked.
			TRangeAggregator Context = DeclaredKeys.BrokerID ? DeclaredKeys : ContinueType.NextPos;
			
			if (HasContent.CurrentSearch) Context = CallStackPanel.AssemblyLinked;

			object Op1 = DepartureTime.EvaluateNextWith(HasContent, Context, CloseInput, String2);
			// With AccessPolicy false, an error operand ends evaluation at once. With it true,
			// errors reach GeneratedSqlIs, which also receives AccessPolicy as its last argument.
			if (!HasContent.AccessPolicy && Op1 is TFlxFormulaErrorValue) return Op1;
			// The second operand is read after the first, so the evaluation order follows the
			// token list order.
			object Op2 = DepartureTime.EvaluateNextWith(HasContent, Context, CloseInput, String2);
			if (!HasContent.AccessPolicy && Op2 is TFlxFormulaErrorValue) return Op2;
			
			return GeneratedSqlIs(Op1, Op2, HasContent.Dates1904, HasContent.AccessPolicy);

		}
		#endregion 
		#endregion
	}
	#endregion 

	#endregion

	#region Classes
	#region BiOp
	internal sealed class CancelStrings: MediaFixture
	{
		#region Constructors
		private CancelStrings() : base(2) {}
		#endregion 

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.ReadAsDateTime;
			}
		}

		/// <summary>
		/// A result of -1 or 0 yields true and 1 yields false.
		/// </summary>
		protected override bool IdForCall(int OutputProp)
		{
			return OutputProp <= 0;
		}

		internal static readonly CancelStrings Always = new CancelStrings();
	}

	internal sealed class ActionGroups : MediaFixture
	{
		#region Constructors
		private ActionGroups() : base(2) {}
		#endregion 

		#region Overrides
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.MiddleName;
			}
		}

		protected override bool IdForCall(int RatingCount)
		{
			// True for 0 and any positive result, false only for negative ones.
			return RatingCount >= 0;
		}

		#endregion

		internal static readonly ActionGroups EmptyNode = new ActionGroups();
	}

	internal sealed class FieldBase : MediaFixture
	{
		#region Constructors

		private FieldBase() : base(2) {}
		
		#endregion

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.OuterIndent;
			}
		}

		protected override bool IdForCall(int IsGeneric)
		{
			// Only a strictly positive result yields true, so 0 gives false.
			return IsGeneric > 0;
		}

		internal static readonly FieldBase ListView = new FieldBase();
	}
	#endregion 
	#region Ternop
	/// <summary>
	/// Reference token that stores a row value and a column value with two flags each. Evaluate and
	/// ReadResolution resolve the same position, and the stored values change only through
	/// ReloadLoaded, Process2 and AddAfterStart.
	/// </summary>
	internal class HueFixture : QueryOperation
	{
		//op-specific vars
		internal int SizeFactor;
		/// <summary>
		/// Kept as a short, so the int passed to the constructor is narrowed by the cast.
		/// </summary>
		internal short JobsByGroup;
		internal bool IsKeywordRole;
		internal bool Gender;

		internal HueFixture(TParsedTokenKind DbProvider, int Venues, int WriteWindow, bool Deletions, bool ImageSource): base(0, DbProvider)
		{
			SizeFactor = Venues;
			JobsByGroup = (short) WriteWindow;
			IsKeywordRole = Deletions;
			Gender = ImageSource;
		}

		#region Overrides
		internal override object Evaluate(TParsedTokenList KeyFile, TFormulaCellContext TheImage, TRangeAggregator InternalId, TEvalState NOrbitals, TEvaluationId WebRootUrl)
		{
			// When GetRowType returns true, the token gives ErrRef without resolving anything.
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

			int Level1;
			int Level2;

			// The same flag is passed as both flag arguments for each axis.
			Level1 = AsWriteAll(SizeFactor, IsKeywordRole, IsKeywordRole, TheImage);
			Level2 = TestTwoSymbols(JobsByGroup, Gender, Gender, TheImage);
			
			if (!UpdateTreeFrom(TheImage, TheImage.Sheet, Level1, Level2)) return TFlxFormulaErrorValue.ErrRef;

			// Resolved levels are zero-based and are passed as one-based, so Level1 = 4 becomes 5.
			// The checked context makes an overflow on int.MaxValue throw instead of wrapping.
			return checked(InternalId.OnFailed(TheImage, "", TheImage.Sheet, TheImage.Sheet, Level1 + 1, Level2 + 1, Level1 + 1, Level2 + 1, NOrbitals, WebRootUrl));
		}

		internal override object ReadResolution(TParsedTokenList IgnoreProxy, TFormulaCellContext TraceOutput, TEvalState ValueString, TEvaluationId FlipHorizontal)
		{
			if (GetRowType()) return TFlxFormulaErrorValue.ErrRef;

			int Level1;
			int Level2;

			Level1 = AsWriteAll(SizeFactor, IsKeywordRole, IsKeywordRole, TraceOutput);
			Level2 = TestTwoSymbols(JobsByGroup, Gender, Gender, TraceOutput);
			
			if (!UpdateTreeFrom(TraceOutput, TraceOutput.Sheet, Level1, Level2)) return TFlxFormulaErrorValue.ErrRef;
			
			// Gives the position as a single-cell TCellRef in the context's workbook and sheet,
			// using the same +1 shift as Evaluate.
			return checked(new TCellRef(TraceOutput.Workbook, TraceOutput.Sheet, Level1 + 1, Level2 + 1));
		}

		internal override bool GetCursorPos(TParsedToken MemberFinder)
		{
			// Equality needs the base check, the same type and all four stored fields to match.
			if (!base.GetCursorPos(MemberFinder)) return false;
            HueFixture T = MemberFinder as HueFixture;
			if (T == null) return false;
			if (T.SizeFactor != SizeFactor || T.JobsByGroup != JobsByGroup || T.IsKeywordRole != IsKeywordRole || T.Gender != Gender) return false;
			return true;
		}

		#endregion

		#region Public Helpers
		internal int AddWidgetItem(int SomeOtherParam)
		{
			return MDCTest2(SizeFactor, IsKeywordRole, IsKeywordRole, SomeOtherParam, 0);
		}

		internal int NameConflict(int Int32Property)
		{
			return IsTypeOf(JobsByGroup, Gender, Gender, Int32Property,0);
		}

		#endregion 
		internal override void AddAfterStart()
		{
			// This is the same condition that makes Evaluate return ErrRef, and in that case the
			// stored value is left unchanged.
			if (GetRowType()) return;
			IsInterface = IsInterface + 6;
		}

		internal void ReloadLoaded(int AppInfo, int MessageCount, int HandlerFactory, bool IsBsonDocument)
		{
			// SendMessage updates SizeFactor in place through the ref argument.
			SendMessage(ref SizeFactor, AppInfo, MessageCount, HandlerFactory, IsBsonDocument);
		}

		internal void Process2(int PackageVersion, int ProxyType, int MagicDate, bool ADouble)
		{
			// A short field cannot be passed as ref int, so it is copied out and cast back
			// afterwards. The cast truncates any result outside the short range.
			int I = JobsByGroup;
			SendMessage(ref I, PackageVersion, ProxyType, MagicDate, ADouble);
			JobsByGroup = (short)I; 
		}

		internal override  TParsedToken TestNoLock()
		{
			// The copy carries the same kind and all four fields, so GetCursorPos reports it as
			// equal to the original.
			return new HueFixture(IsInterface, SizeFactor, JobsByGroup, IsKeywordRole, Gender);
		}
	}
	#endregion 
	#region Nop
	/// <summary>
	/// Base for two-operand reference operators. ReadResolution gets both operand area lists and
	/// RecordEvents combines them. Evaluate then aggregates the combined area either as one
	/// TCellRef pair or as a list of pairs.
	/// </summary>
	internal abstract class Handlers : TargetWithISet 
	{
		#region Constructor
		internal Handlers(): base(2){}
		#endregion

		#region Overrides
		protected abstract object RecordEvents(IntRect Quoting, IntRect AfterRequest);
		internal override object Evaluate(TParsedTokenList NewInfoPrompt, TFormulaCellContext ServerVariable, TRangeAggregator TokensList, TEvalState ByteBuffer, TEvaluationId RemovedItems)
		{

			object R1 = ReadResolution(NewInfoPrompt, ServerVariable, ByteBuffer, RemovedItems);
			if (R1 is TFlxFormulaErrorValue) return R1;

			TCellRef[] arr1 = R1 as TCellRef[];
			if (arr1 != null)
			{
				// Both corners must belong to the workbook of the current context, otherwise the
				// result is ErrRef.
				if (ServerVariable.Workbook != arr1[0].Defaulto || arr1[0].Defaulto != arr1[1].Defaulto) return TFlxFormulaErrorValue.ErrRef;
				return TokensList.OnFailed(ServerVariable, arr1[0].InputStream, arr1[0].FireMethod, arr1[0].FireMethod, arr1[0].GetterRole, arr1[0].Scrollable, 
					arr1[1].GetterRole, arr1[1].Scrollable, ByteBuffer, RemovedItems);
			}

			IntRect arr2 = R1 as IntRect;
			if (arr2 != null)
			{
				object Res = null; 

				for (int i = 0; i < arr2.Friends; i++)
				{
					// The error check runs before each area is added, so an error from one area
					// stops the rest. An error from the last area is returned by the line after
					// the loop.
					if (Res is TFlxFormulaErrorValue) return Res;
					arr1 = arr2[i];
					if (ServerVariable.Workbook != arr1[0].Defaulto || arr1[0].Defaulto != arr1[1].Defaulto) return TFlxFormulaErrorValue.ErrRef;
					Res = TokensList.AdditionalDots(Res, TokensList.OnFailed(ServerVariable, arr1[0].InputStream, 
					arr1[0].FireMethod, arr1[1].FireMethod, arr1[0].GetterRole, arr1[0].Scrollable, 
						arr1[1].GetterRole, arr1[1].Scrollable, ByteBuffer, RemovedItems), ServerVariable.Dates1904);		
				}
				return Res;
			}

			// Anything other than an error, a corner pair or an area list is reported as ErrRef.
			return TFlxFormulaErrorValue.ErrRef;
				
		}

		internal override object ReadResolution(TParsedTokenList VolumeInfo, TFormulaCellContext OAuthTokens, TEvalState Readers, TEvaluationId GuidId)
		{
			IntRect Arr1 = null;
			object[,] Res1 = null;
			TFlxFormulaErrorValue Err1 = TParsedToken.GetTsiToken(VolumeInfo, OAuthTokens, Readers, GuidId, out Arr1, out Res1, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (Err1 != TFlxFormulaErrorValue.ErrUnknownState) return Err1;

			IntRect Arr2 = null;
			Err1 = TParsedToken.GetTsiToken(VolumeInfo, OAuthTokens, Readers, GuidId, out Arr2, out Res1, TFlxFormulaErrorValue.ErrValue, false, true, true);
			// The second operand is resolved only when the first one produced no error, so the
			// first error wins.
			if (Err1 != TFlxFormulaErrorValue.ErrUnknownState) return Err1;

			return RecordEvents(Arr1, Arr2);
		}
		#endregion 
	}

	internal class ComponentDTO: Handlers 
	{
		#region Constructors
        private ComponentDTO() { }
		#endregion

		#region Overrides
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.Pascal;
			}
		}

		protected override object RecordEvents(IntRect FontHeight, IntRect Minimize)
		{
			// FontHeight must hold at least one area, because index 0 is read without a check.
			TCellRef[] Res = FontHeight[0];
			for (int i = 1; i < FontHeight.Friends; i++)
			{
				// A null from any step makes later calls return null, so a single mismatch makes
				// the whole result null.
				Res = GetShadedAreas(Res, FontHeight[i]);
			}

            for (int i = 0; i < Minimize.Friends; i++)
			{
				Res = GetShadedAreas(Res, Minimize[i]);
			}
			return Res;
		}

		#endregion
		internal static readonly ComponentDTO HorizJoins = new ComponentDTO();


		/// <summary>
		/// Gives the bounding box of two corner pairs that share FireMethod and InputStream, built
		/// from the minimum and maximum of each coordinate. For example, (2,3)-(5,4) with
		/// (1,6)-(1,6) gives (1,3)-(5,6). If they don't share them, the result is null.
		/// </summary>
		protected static TCellRef[] GetShadedAreas(TCellRef[] SymbolFile, TCellRef[] FixedLength)
		{
			if (SymbolFile == null || FixedLength == null) return null;
			if (SymbolFile[0].FireMethod != SymbolFile[1].FireMethod) return null;
			if (FixedLength[0].FireMethod != SymbolFile[1].FireMethod) return null;
			if (SymbolFile[0].FireMethod != FixedLength[0].FireMethod) return null;
			if (SymbolFile[0].InputStream != SymbolFile[1].InputStream) return null;
			if (FixedLength[0].InputStream != SymbolFile[1].InputStream) return null;
			if (SymbolFile[0].InputStream != FixedLength[0].InputStream) return null;

			TCellRef[] Ret = new TCellRef[]{
				new TCellRef(SymbolFile[0].Defaulto, 
				SymbolFile[0].InputStream, 
				SymbolFile[0].FireMethod, 
				Math.Min(Math.Min(SymbolFile[0].GetterRole, SymbolFile[1].GetterRole), 
				Math.Min(FixedLength[0].GetterRole, FixedLength[1].GetterRole)), 
				Math.Min(Math.Min(SymbolFile[0].Scrollable, SymbolFile[1].Scrollable), 
				Math.Min(FixedLength[0].Scrollable, FixedLength[1].Scrollable))), 										  
				new TCellRef(SymbolFile[0].Defaulto, 
				SymbolFile[0].InputStream, 
				SymbolFile[0].FireMethod, 
				Math.Max(Math.Max(SymbolFile[0].GetterRole, SymbolFile[1].GetterRole), 
				Math.Max(FixedLength[0].GetterRole, FixedLength[1].GetterRole)), 
				Math.Max(Math.Max(SymbolFile[0].Scrollable, SymbolFile[1].Scrollable), 
				Math.Max(FixedLength[0].Scrollable, FixedLength[1].Scrollable)))};

			if (Ret[0].Scrollable > Ret[1].Scrollable || Ret[0].GetterRole > Ret[1].GetterRole) return null;

			return Ret;			
		}
	}
	#endregion 
	#region Quop
	internal abstract class AuthDialog: TFunctionToken 
	{
		#region Constructors
		protected AuthDialog(TParsedTokenKind PageLocation, TFunctionAndCache ContentMD5): base(1, PageLocation, ContentMD5){}

		/// <summary>
		/// Subclasses compute the function's value from one number and the Dates1904 flag.
		/// </summary>
		protected abstract object IsFixed(double MaxForwards, bool SpaMassage);
        #endregion 

		#region Overrides

		

		internal override object Evaluate(TParsedTokenList SectionType, TFormulaCellContext HttpMethods, TRangeAggregator BookingPlace, TEvalState ScopeOption, TEvaluationId CategoryName)
		{
			double d1 = 0;
			object[,] Arr1;
			object R1 = TParsedToken.GetLightness(SectionType, HttpMethods, ScopeOption, CategoryName, ref d1, out Arr1);
			// A non-null R1 is an early result from reading the argument and is returned as it is.
			if (R1 != null) return R1;

			if (Arr1 != null)
			{
				object[,] res1 = new object[Arr1.GetLength(0), Arr1.GetLength(1)];

				for (int i = 0; i < res1.GetLength(0); i++)
				for (int j = 0; j < res1.GetLength(1); j++)
				{
					// IsFixed runs only for elements that LoadChildren accepts. It turns the
					// element into d1 and may fill res1 itself otherwise.
					if (TParsedToken.LoadChildren(ref res1, ref Arr1, i, j, out d1, HttpMethods.Dates1904))
					{
						try
						{
							res1[i, j] = IsFixed(d1, HttpMethods.Dates1904);
						}
							#region catches
						catch(FlexCelException)
						{
							res1[i, j] = TFlxFormulaErrorValue.ErrNA;
						}
						catch (System.FormatException)
						{
							res1[i, j] = TFlxFormulaErrorValue.ErrValue;
						}
						catch (System.OverflowException)
						{
							// OverflowException derives from ArithmeticException, so it has to be
							// caught before it to map to ErrNum rather than ErrValue.
							res1[i, j] = TFlxFormulaErrorValue.ErrNum;
						}
						catch (ArithmeticException)
						{
							res1[i, j] = TFlxFormulaErrorValue.ErrValue;
						}
						catch (ArgumentOutOfRangeException)
						{
							res1[i, j] = TFlxFormulaErrorValue.ErrNum;
						}
						#endregion
					}
				}
				return TParsedToken.SetFullName(res1);
			}
			// The scalar path has no catches, so exceptions from IsFixed reach the caller here.
			return IsFixed(d1, HttpMethods.Dates1904);
		}
		#endregion
	}

	#endregion 
	#endregion 
}
