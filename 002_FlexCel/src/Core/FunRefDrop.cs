using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class BuffersCursor : List<DestinationDto>
    {
    }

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

		internal override object HashSettings(BaseClass PointerAddress, InsertMarker MagicDate, CastTask SubSomething, StopOption Payload, MyEnum2 SortFly)
		{
			object result = SwapPoints(PointerAddress, MagicDate, Payload, SortFly);
			// Errors from the argument refs propagate unchanged.
			if (result is TFlxFormulaErrorValue) return result;

			if (result is EventQuery[] cas20_1_3)
			{
				// Both corners must lie on the evaluating workbook and the same sheet, otherwise
				// the result is #REF!.
				if (MagicDate.HeadersIndex != cas20_1_3[0].FirstString || cas20_1_3[0].FirstString != cas20_1_3[1].FirstString) return TFlxFormulaErrorValue.ErrRef;

                return SubSomething.TestNear(MagicDate, cas20_1_3[0].IndexDir, cas20_1_3[0].Chunk0, cas20_1_3[0].Chunk0, cas20_1_3[0].BotToUser, cas20_1_3[0].Thumbsup, cas20_1_3[1].BotToUser, cas20_1_3[1].Thumbsup, Payload, SortFly);
			}
			
			LuisEntities cas20_2_1 = result as LuisEntities;
			if (cas20_2_1 != null)
			{
				object resultE = null;
				for (int cas20_2_4 = 0; cas20_2_4 < cas20_2_1.TextView; cas20_2_4++) 
				{
					if (resultE is TFlxFormulaErrorValue) return resultE;
					cas20_1_3 = cas20_2_1[cas20_2_4];
					if (MagicDate.HeadersIndex != cas20_1_3[0].FirstString || cas20_1_3[0].FirstString != cas20_1_3[1].FirstString) return TFlxFormulaErrorValue.ErrRef; //only if there are more than one.
					// Each region is evaluated separately and the results are joined into one
					// value.
					resultE = SubSomething.AddDefinition(resultE, SubSomething.TestNear(MagicDate, cas20_1_3[0].IndexDir, cas20_1_3[0].Chunk0,
						cas20_1_3[1].Chunk0, cas20_1_3[0].BotToUser, cas20_1_3[0].Thumbsup, cas20_1_3[1].BotToUser, cas20_1_3[1].Thumbsup, Payload, SortFly), MagicDate.PageWrite);
				}
				return resultE;
			}

			return TFlxFormulaErrorValue.ErrRef;
		}

		internal override object SwapPoints(BaseClass ContentToShow, InsertMarker JustAInt32, StopOption BodyString, MyEnum2 Easting)
		{
			LuisEntities arg0 = null;
			object[,] scalar = null;
			// Both calls read from the same argument stream, so the first call takes the first ref
			// and the second call the next.
			TFlxFormulaErrorValue stop = CheckIdWindow.GetFlashPolicy(ContentToShow, JustAInt32, BodyString, Easting, out arg0, out scalar, TFlxFormulaErrorValue.ErrValue, false, true, true);
			if (stop != (TFlxFormulaErrorValue)255) return stop;

			LuisEntities arg1 = null;
			stop = CheckIdWindow.GetFlashPolicy(ContentToShow, JustAInt32, BodyString, Easting, out arg1, out scalar, TFlxFormulaErrorValue.ErrValue, false, true, true);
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
		private DebugLogger() { }

		internal override SortHelpers IncludeLinks { get { return SortHelpers.Configs; } }

		internal static readonly DebugLogger Scoped = new DebugLogger();

		protected override object MoveThumb(LuisEntities LBracketToken, LuisEntities ServiceBus)
		{
			List<EventQuery[]> ichunks = new List<EventQuery[]>();
			for (int i = 0; i < LBracketToken.TextView; i ++) 
			{
				for (int j = 0; j < ServiceBus.TextView; j ++) 
				{
					EventQuery[] ichunk = TestDistinctX(LBracketToken[i], ServiceBus[j]);
					if (ichunk != null) ichunks.Add(ichunk);
				}
			}

			// If no pair of areas overlaps, the intersection is empty and gives #NULL!, as the
			// spreadsheet intersection operator does.
			if (ichunks.Count == 0) return TFlxFormulaErrorValue.ErrNull; 
			// A single overlap is returned as one area, not as a list of one.
			if (ichunks.Count == 1) return ichunks[0];
			return new LuisEntities(ichunks);
		}

		protected static EventQuery[] TestDistinctX(EventQuery[] OAuthTokens, EventQuery[] IsReadonly)
		{
			// Areas intersect only on the same sheet and workbook; null means there is no overlap.
			if (OAuthTokens[0].Chunk0 != OAuthTokens[1].Chunk0) return null;
			if (IsReadonly[0].Chunk0 != OAuthTokens[1].Chunk0) return null;
			if (OAuthTokens[0].Chunk0 != IsReadonly[0].Chunk0) return null;

			if (OAuthTokens[0].IndexDir != OAuthTokens[1].IndexDir) return null;
			if (IsReadonly[0].IndexDir != OAuthTokens[1].IndexDir) return null;
			if (OAuthTokens[0].IndexDir != IsReadonly[0].IndexDir) return null;

			EventQuery[] ichunk = new EventQuery[]
				{
					new EventQuery(OAuthTokens[0].FirstString, OAuthTokens[0].IndexDir, OAuthTokens[0].Chunk0,
					Math.Max(Math.Min(OAuthTokens[0].BotToUser, OAuthTokens[1].BotToUser), Math.Min(IsReadonly[0].BotToUser, IsReadonly[1].BotToUser)),
					Math.Max(Math.Min(OAuthTokens[0].Thumbsup, OAuthTokens[1].Thumbsup), Math.Min(IsReadonly[0].Thumbsup, IsReadonly[1].Thumbsup))),
					new EventQuery(OAuthTokens[0].FirstString, OAuthTokens[0].IndexDir, OAuthTokens[0].Chunk0,
					Math.Min(Math.Max(OAuthTokens[0].BotToUser, OAuthTokens[1].BotToUser), Math.Max(IsReadonly[0].BotToUser, IsReadonly[1].BotToUser)),
					Math.Min(Math.Max(OAuthTokens[0].Thumbsup, OAuthTokens[1].Thumbsup), Math.Max(IsReadonly[0].Thumbsup, IsReadonly[1].Thumbsup)))
				};

			// When a minimum exceeds the maximum, the areas do not overlap.
			if (ichunk[0].Thumbsup > ichunk[1].Thumbsup || ichunk[0].BotToUser > ichunk[1].BotToUser) return null;
			return ichunk;
		}
	}

	/// <summary>
	/// A Function that gets 2 refs, gives one result.
	/// </summary>
	internal class OutputNode : Sdfsdf
	{
		private OutputNode() : base(2) { }

		internal override SortHelpers IncludeLinks { get { return SortHelpers.CausedByTag; } }

		internal static readonly OutputNode ScrollMode = new OutputNode();

		internal override object HashSettings(BaseClass CurrentBlock, InsertMarker OptionValues, CastTask IssuedUtc, StopOption ChangeSets, MyEnum2 WriteEncoding)
		{
			object arg0 = CurrentBlock.GetStore(OptionValues, IssuedUtc, ChangeSets, WriteEncoding);
			if (arg0 is TFlxFormulaErrorValue) return arg0;

			object arg1 = CurrentBlock.GetStore(OptionValues, IssuedUtc, ChangeSets, WriteEncoding);
			if (arg1 is TFlxFormulaErrorValue) return arg1;

			// The two values are joined, not intersected.
			return IssuedUtc.AddDefinition(arg0, arg1, OptionValues.PageWrite);
		}

		internal override object SwapPoints(BaseClass Incoming, InsertMarker OnlyInB, StopOption AdoUtil, MyEnum2 ErrorType)
		{
			LuisEntities arg0 = null;
			object[,] scalar = null;
			TFlxFormulaErrorValue stop = CheckIdWindow.InitializeNew(Incoming, OnlyInB, AdoUtil, ErrorType, out arg0, out scalar, false);
			if (stop != (TFlxFormulaErrorValue)255) return stop;

			LuisEntities arg1 = null;
			stop = CheckIdWindow.InitializeNew(Incoming, OnlyInB, AdoUtil, ErrorType, out arg1, out scalar, false);
			if (stop != (TFlxFormulaErrorValue)255) return stop;

			// The second ref's areas are appended to the first, forming the union.
			arg0.OnEndClose(arg1);

			return arg0;
		}
	}

	internal struct ArrayWrapper
	{
		internal EmailAdapter Unknown;

        internal GetHandler IgnoreFinal;

        internal ArrayWrapper(GetHandler Tracks, EmailAdapter CurrentDomain)
		{
			IgnoreFinal = Tracks;
			Unknown = CurrentDomain;
		}
	}

    internal abstract class TypeRankPair : Evaluator
	{

		#region Abstract Methods

		protected TypeRankPair(SortHelpers SubscriptionId, ArrayWrapper WithTheSubject) : base(1, SubscriptionId, WithTheSubject) { }

		internal override object HashSettings(BaseClass Headliner, InsertMarker BirthYear, CastTask CanonicalXri, StopOption HashAlgorithm, MyEnum2 ResultType)
		{
			double scalar0 = 0;
			object stop = CheckIdWindow.AddRepository(Headliner, BirthYear, HashAlgorithm, ResultType, ref scalar0, out object[,] ret);
			if (stop != null) return stop;
			if (ret != null)
			{
				object[,] retE = new object[ret.GetLength(0), ret.GetLength(1)];
				for (int i = 0; i < retE.GetLength(0); i++)
					for (int j = 0; j < retE.GetLength(1); j++)
						if (CheckIdWindow.GetLocations(ref retE, ref ret, i, j, out scalar0, BirthYear.PageWrite))
						{
							try
							{
								retE[i, j] = GetMethodSpec(scalar0, BirthYear.PageWrite);
							}
							catch (FlexCelException) { retE[i, j] = TFlxFormulaErrorValue.ErrNA; }
							catch (FormatException) { retE[i, j] = TFlxFormulaErrorValue.ErrValue; }
							catch (OverflowException) { retE[i, j] = TFlxFormulaErrorValue.ErrNum; }
							catch (ArithmeticException) { retE[i, j] = TFlxFormulaErrorValue.ErrValue; }
							catch (ArgumentOutOfRangeException) { retE[i, j] = TFlxFormulaErrorValue.ErrNum; }
						}
				return CheckIdWindow.ShouldBeEmpty(retE);
			}

			// Scalar input is not wrapped, so exceptions here reach the caller.
			return GetMethodSpec(scalar0, BirthYear.PageWrite);
		}

		protected abstract object GetMethodSpec(double LoadedScripts, bool TestContext);

		#endregion

	}
}
