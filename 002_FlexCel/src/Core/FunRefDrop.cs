/*
 * Implements formula operators that take two reference arguments, plus a base for one-argument
 * numeric functions applied element by element over arrays. ZeroIdChecker reads two area lists
 * through WarnFormat and leaves combining them to MoveThumb; its Evaluate then aggregates the
 * result, either one corner pair or a LuisEntities list. DebugLogger combines by intersecting
 * every pair of areas, while OutputNode evaluates both arguments and joins them through
 * AddDefinition or OnEndClose. TypeRankPair runs MinusKey1 on each array element and turns
 * exceptions into formula error values.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class BuffersCursor : List<DestinationDto>
    {
    }

    /// <summary>
    /// All five fields are readonly and set once in the constructor.
    /// </summary>
    internal sealed class DestinationDto
    {
        [Borrower] internal readonly LatLng NotJoinMeeting;

        internal readonly int Folder, Pack1, Increment;

        internal readonly string Client;

        internal DestinationDto(LatLng LockOwners, int TimeMinutes, int StartDate, int Detail, string AppliesTo)
        {
            NotJoinMeeting = LockOwners;
            Folder = TimeMinutes;
            Pack1 = StartDate;
            Increment = Detail;
            Client = AppliesTo;
        }
    }

    /// <summary>
    /// A Function that gets 2 refs, gives 2 refs as output.
    /// </summary>
    internal abstract class ZeroIdChecker : Sdfsdf
	{

		#region Abstract Methods

		internal ZeroIdChecker() : base(2) {}

		/// <summary>
		/// An error from ReadResolution is returned unchanged; one corner pair is aggregated
		/// directly, a LuisEntities list area by area, and any other result gives ErrRef.
		/// </summary>
		internal override object Evaluate(TParsedTokenList PointerAddress, TFormulaCellContext MagicDate, TRangeAggregator SubSomething, TEvalState Payload, TEvaluationId SortFly)
		{
			object result = ReadResolution(PointerAddress, MagicDate, Payload, SortFly);
			if (result is TFlxFormulaErrorValue) return result;

			if (result is TCellRef[] cas20_1_3)
			{
				// Both corners must belong to the workbook being evaluated, else ErrRef.
				if (MagicDate.Workbook != cas20_1_3[0].Defaulto || cas20_1_3[0].Defaulto != cas20_1_3[1].Defaulto) return TFlxFormulaErrorValue.ErrRef;

                return SubSomething.OnFailed(MagicDate, cas20_1_3[0].ProgramStart, cas20_1_3[0].FireMethod, cas20_1_3[0].FireMethod, cas20_1_3[0].GetterRole, cas20_1_3[0].Scrollable, cas20_1_3[1].GetterRole, cas20_1_3[1].Scrollable, Payload, SortFly);
			}
			
			LuisEntities cas20_2_1 = result as LuisEntities;
			if (cas20_2_1 != null)
			{
				object resultE = null;
				// Each area's aggregate is folded into resultE with AddDefinition. The error check
				// sits at the top of the next pass, so an error stops the loop before more areas
				// are read. With zero areas the loop is skipped and null is returned.
				for (int cas20_2_4 = 0; cas20_2_4 < cas20_2_1.TextView; cas20_2_4++) 
				{
					if (resultE is TFlxFormulaErrorValue) return resultE;
					cas20_1_3 = cas20_2_1[cas20_2_4];
					if (MagicDate.Workbook != cas20_1_3[0].Defaulto || cas20_1_3[0].Defaulto != cas20_1_3[1].Defaulto) return TFlxFormulaErrorValue.ErrRef; //only if there are more than one.
					resultE = SubSomething.AddDefinition(resultE, SubSomething.OnFailed(MagicDate, cas20_1_3[0].ProgramStart, cas20_1_3[0].FireMethod,
						cas20_1_3[1].FireMethod, cas20_1_3[0].GetterRole, cas20_1_3[0].Scrollable, cas20_1_3[1].GetterRole, cas20_1_3[1].Scrollable, Payload, SortFly), MagicDate.Dates1904);
				}
				return resultE;
			}

			return TFlxFormulaErrorValue.ErrRef;
		}

		/// <summary>
		/// WarnFormat runs twice on the same list, the first call filling arg0 and the second arg1;
		/// a result other than (TFlxFormulaErrorValue)255 from either call is returned as the
		/// error.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList ContentToShow, TFormulaCellContext JustAInt32, TEvalState BodyString, TEvaluationId Easting)
		{
			LuisEntities arg0 = null;
			object[,] scalar = null;
			TFlxFormulaErrorValue stop = TParsedToken.WarnFormat(ContentToShow, JustAInt32, BodyString, Easting, out arg0, out scalar, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (stop != (TFlxFormulaErrorValue)255) return stop;

			LuisEntities arg1 = null;
			stop = TParsedToken.WarnFormat(ContentToShow, JustAInt32, BodyString, Easting, out arg1, out scalar, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (stop != (TFlxFormulaErrorValue)255) return stop;

			return MoveThumb(arg0, arg1);
		}

		protected abstract object MoveThumb(LuisEntities KeyMap, LuisEntities RequestCountry);

		#endregion
	}

	/// <summary>
	/// A Function that gets 2 refs, gives 2 refs as output.
	/// </summary>
	internal class DebugLogger : ZeroIdChecker
	{
		/// <summary>
		/// Private constructor; the instance is reached through Scoped.
		/// </summary>
		private DebugLogger() { }

		internal override TParsedTokenKind TokenKind { get { return TParsedTokenKind.Configs; } }

		internal static readonly DebugLogger Scoped = new DebugLogger();

		/// <summary>
		/// Tests every area of the first list against every area of the second, so 2 areas by 3
		/// areas make 6 tests. No overlap gives ErrNull, exactly one gives that corner pair, and
		/// more are wrapped in a new LuisEntities.
		/// </summary>
		protected override object MoveThumb(LuisEntities LBracketToken, LuisEntities ServiceBus)
		{
			List<TCellRef[]> ichunks = new List<TCellRef[]>();
			for (int i = 0; i < LBracketToken.TextView; i ++) 
			{
				for (int j = 0; j < ServiceBus.TextView; j ++) 
				{
					TCellRef[] ichunk = TestDistinctX(LBracketToken[i], ServiceBus[j]);
					if (ichunk != null) ichunks.Add(ichunk);
				}
			}

			if (ichunks.Count == 0) return TFlxFormulaErrorValue.ErrNull; 
			if (ichunks.Count == 1) return ichunks[0];
			return new LuisEntities(ichunks);
		}

		/// <summary>
		/// Returns the overlap of two areas, or null when the compared corners differ in FireMethod
		/// or ProgramStart. Min and Max accept corners in either order; the overlap runs from the
		/// larger lower bound to the smaller upper bound on each axis. GetterRole 2..5 and 4..9
		/// give 4..5, while 2..5 and 7..9 give start 7 past end 5, so null.
		/// </summary>
		protected static TCellRef[] TestDistinctX(TCellRef[] OAuthTokens, TCellRef[] IsReadonly)
		{
			if (OAuthTokens[0].FireMethod != OAuthTokens[1].FireMethod) return null;
			if (IsReadonly[0].FireMethod != OAuthTokens[1].FireMethod) return null;
			if (OAuthTokens[0].FireMethod != IsReadonly[0].FireMethod) return null;

			if (OAuthTokens[0].ProgramStart != OAuthTokens[1].ProgramStart) return null;
			if (IsReadonly[0].ProgramStart != OAuthTokens[1].ProgramStart) return null;
			if (OAuthTokens[0].ProgramStart != IsReadonly[0].ProgramStart) return null;

			TCellRef[] ichunk = new TCellRef[]
				{
					new TCellRef(OAuthTokens[0].Defaulto, OAuthTokens[0].ProgramStart, OAuthTokens[0].FireMethod,
					Math.Max(Math.Min(OAuthTokens[0].GetterRole, OAuthTokens[1].GetterRole), Math.Min(IsReadonly[0].GetterRole, IsReadonly[1].GetterRole)),
					Math.Max(Math.Min(OAuthTokens[0].Scrollable, OAuthTokens[1].Scrollable), Math.Min(IsReadonly[0].Scrollable, IsReadonly[1].Scrollable))),
					new TCellRef(OAuthTokens[0].Defaulto, OAuthTokens[0].ProgramStart, OAuthTokens[0].FireMethod,
					Math.Min(Math.Max(OAuthTokens[0].GetterRole, OAuthTokens[1].GetterRole), Math.Max(IsReadonly[0].GetterRole, IsReadonly[1].GetterRole)),
					Math.Min(Math.Max(OAuthTokens[0].Scrollable, OAuthTokens[1].Scrollable), Math.Max(IsReadonly[0].Scrollable, IsReadonly[1].Scrollable)))
				};

			if (ichunk[0].Scrollable > ichunk[1].Scrollable || ichunk[0].GetterRole > ichunk[1].GetterRole) return null;
			return ichunk;
		}
	}

	/// <summary>
	/// A Function that gets 2 refs, gives one result.
	/// </summary>
	internal class OutputNode : Sdfsdf
	{
		/// <summary>
		/// Private constructor; the instance is reached through ScrollMode.
		/// </summary>
		private OutputNode() : base(2) { }

		internal override TParsedTokenKind TokenKind { get { return TParsedTokenKind.CausedByTag; } }

		internal static readonly OutputNode ScrollMode = new OutputNode();

		/// <summary>
		/// Evaluates the next two arguments in order, returns the first error met, and joins both
		/// values with AddDefinition under the workbook's 1904 date setting.
		/// </summary>
		internal override object Evaluate(TParsedTokenList CurrentBlock, TFormulaCellContext OptionValues, TRangeAggregator IssuedUtc, TEvalState ChangeSets, TEvaluationId WriteEncoding)
		{
			object arg0 = CurrentBlock.EvaluateNextWith(OptionValues, IssuedUtc, ChangeSets, WriteEncoding);
			if (arg0 is TFlxFormulaErrorValue) return arg0;

			object arg1 = CurrentBlock.EvaluateNextWith(OptionValues, IssuedUtc, ChangeSets, WriteEncoding);
			if (arg1 is TFlxFormulaErrorValue) return arg1;

			return IssuedUtc.AddDefinition(arg0, arg1, OptionValues.Dates1904);
		}

		/// <summary>
		/// Reads two area lists with InitializeNew; arg1 goes to arg0.OnEndClose and arg0 itself is
		/// returned, so the joined result lives in the first list's object.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList Incoming, TFormulaCellContext OnlyInB, TEvalState AdoUtil, TEvaluationId ErrorType)
		{
			LuisEntities arg0 = null;
			object[,] scalar = null;
			TFlxFormulaErrorValue stop = TParsedToken.InitializeNew(Incoming, OnlyInB, AdoUtil, ErrorType, out arg0, out scalar, false);
			if (stop != (TFlxFormulaErrorValue)255) return stop;

			LuisEntities arg1 = null;
			stop = TParsedToken.InitializeNew(Incoming, OnlyInB, AdoUtil, ErrorType, out arg1, out scalar, false);
			if (stop != (TFlxFormulaErrorValue)255) return stop;

			arg0.OnEndClose(arg1);

			return arg0;
		}
	}

	/// <summary>
	/// Pairs a worksheet function description with a token cache.
	/// </summary>
	internal struct ArrayWrapper
	{
		internal TTokenCache Unknown;

        internal TWorksheetFunctionInfo IgnoreFinal;

        internal ArrayWrapper(TWorksheetFunctionInfo Tracks, TTokenCache CurrentDomain)
		{
			IgnoreFinal = Tracks;
			Unknown = CurrentDomain;
		}
	}

    internal abstract class TypeRankPair : TFunctionToken
	{

		#region Abstract Methods

		protected TypeRankPair(TParsedTokenKind SubscriptionId, TFunctionAndCache WithTheSubject) : base(1, SubscriptionId, WithTheSubject) { }

		/// <summary>
		/// AddRepository either returns a stop value, fills scalar0, or hands back an array in ret.
		/// An array is processed cell by cell into a new array of the same size. A scalar goes
		/// straight to MinusKey1 without the exception mapping, so its exceptions reach the caller.
		/// </summary>
		internal override object Evaluate(TParsedTokenList Headliner, TFormulaCellContext BirthYear, TRangeAggregator CanonicalXri, TEvalState HashAlgorithm, TEvaluationId ResultType)
		{
			double scalar0 = 0;
			object stop = TParsedToken.AddRepository(Headliner, BirthYear, HashAlgorithm, ResultType, ref scalar0, out object[,] ret);
			if (stop != null) return stop;
			if (ret != null)
			{
				object[,] retE = new object[ret.GetLength(0), ret.GetLength(1)];
				// Only cells for which GetLocations returns true, yielding scalar0, are computed
				// here; the rest keep whatever GetLocations leaves in retE.
				for (int i = 0; i < retE.GetLength(0); i++)
					for (int j = 0; j < retE.GetLength(1); j++)
						if (TParsedToken.GetLocations(ref retE, ref ret, i, j, out scalar0, BirthYear.Dates1904))
						{
							// Exceptions from MinusKey1 become per-cell errors. OverflowException
							// must be caught before its base ArithmeticException, or overflow
							// would map to ErrValue instead of ErrNum.
							try
							{
								retE[i, j] = MinusKey1(scalar0, BirthYear.Dates1904);
							}
							catch (FlexCelException) { retE[i, j] = TFlxFormulaErrorValue.ErrNA; }
							catch (FormatException) { retE[i, j] = TFlxFormulaErrorValue.ErrValue; }
							catch (OverflowException) { retE[i, j] = TFlxFormulaErrorValue.ErrNum; }
							catch (ArithmeticException) { retE[i, j] = TFlxFormulaErrorValue.ErrValue; }
							catch (ArgumentOutOfRangeException) { retE[i, j] = TFlxFormulaErrorValue.ErrNum; }
						}
				return TParsedToken.SetFullName(retE);
			}

			return MinusKey1(scalar0, BirthYear.Dates1904);
		}

		/// <summary>
		/// Computes the function for one number; the flag carries the workbook's Dates1904 setting.
		/// </summary>
		protected abstract object MinusKey1(double LoadedScripts, bool TestContext);

		#endregion

	}
}
