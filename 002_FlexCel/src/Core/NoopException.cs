/*
 * Aggregate functions built on PropertyKey. Student works out its own result: TryReadLast adds up
 * the reciprocals of the argument values and Evaluate returns the count divided by that sum, which
 * is the harmonic mean. Most other classes only supply Start4, which folds one value into a
 * running double as a sum, sum of squares, product, minimum or maximum, and pass a fixed
 * TRangeAggregator to base.Evaluate in place of the one they get. ImportsClause, TokenReader and
 * Repeat instead hand WriteEnd a fixed value.
 */
using FlexCel.Core;
#nullable disable

namespace FlexCel.Core 
{
	/// <summary>
	/// For internal use only.
	/// </summary>
	internal  sealed class Student: PropertyKey
	{
		internal Student(int AddressLine1, TParsedTokenKind IsStartTag, TFunctionAndCache Member6):
			base(AddressLine1, IsStartTag, Member6, 0, false, false)
		{
		}

		#region Accessing Values

		internal override object Evaluate (TParsedTokenList MinimumValue, TFormulaCellContext CancelAdjust, TRangeAggregator HasLayout, TEvalState ButtonWidget, TEvaluationId CanonicalXri)
		{
			// Array arguments are reduced with FloatAuto.DocumentType, whatever HasLayout holds.
			object Result = TryReadLast(MinimumValue, CancelAdjust, FloatAuto.DocumentType, ButtonWidget, CanonicalXri);

			if (Result is TFlxFormulaErrorValue)
				return Result;

			TValueAndCount V = Result as TValueAndCount;
			if(V == null)
				return TFlxFormulaErrorValue.ErrNA;

			// A count of 0 means no value was taken, which gives #N/A rather than a division by
			// zero.
			if (V.Count == 0)
				return TFlxFormulaErrorValue.ErrNA;

			// Mean is the average reciprocal: for 1, 2 and 4 the sum is 1.75 over 3 values, Mean
			// is about 0.583 and the result about 1.714.
			double Mean = V.Value/V.Count;
			if (Mean == 0)
				return TFlxFormulaErrorValue.ErrNum;

			return 1.0/Mean;  //already tested for 0.
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Walks the arguments from CurrentTotal up to FArgCount and returns either the first error
		/// met or a TValueAndCount with the sum of reciprocals and how many values were taken.
		/// </summary>
		internal object TryReadLast(TParsedTokenList SmtpPort, TFormulaCellContext FormattedPhone, TRangeAggregator BaseText, TEvalState ChildObject, TEvaluationId UpVotes)
		{
			long N = 0;
			double Sum = 0;

			for (int R = CurrentTotal; R < FArgCount; R++)
			{
				object vv = SmtpPort.EvaluateNextWith(FormattedPhone, BaseText, ChildObject, UpVotes);
				if (vv is TFlxFormulaErrorValue)
					return vv;

				object[,] A  = vv as object[,];
				
				// An array argument is reduced by BaseText, which can yield an error, a
				// TValueAndCount whose totals are merged as they are, or a value handled below.
				if (A != null)
					vv  = BaseText.Test1747Case2(A);
				if (vv is TFlxFormulaErrorValue)
					return vv;

				TValueAndCount V = vv as TValueAndCount;
				if (V != null)
				{
					Sum += V.Value;
					N += V.Count;
					continue;
				}
				
				object o = TParsedToken.ReadFile(vv, FormattedPhone.Dates1904);
				// With TagLine set, true and false become 1 and 0 and any other non-numeric value
				// becomes 0, so false and text then fail the check below with #NUM!. Null stays
				// null and is skipped either way.
				if (TagLine)
				{
					if (o is bool)
						o = ((bool)o)? 1.0 : 0.0;
					else if (o != null && !(o is double))
						o = 0.0;
				}

				double NumVal;
				// A logical value or a number typed as text in the arguments counts as that number
				// (a range leaves them out above); other typed text is #VALUE!.
				if (o is bool)
					o = ((bool)o)? 1.0 : 0.0;
				if (o is string)
				{
					if (!TParsedToken.Whitespace(o, out NumVal, FormattedPhone.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
					o = NumVal;
				}
				if (o is double)
				{
					// A zero or negative value makes the whole result #NUM!, which also keeps the
					// reciprocal below finite.
					if ((double) o <= 0)
						return TFlxFormulaErrorValue.ErrNum;
					Sum += 1/((double) o); //no test, no division by zero here.
					N++;
				}
			}

			return new TValueAndCount(Sum, N);

		}
		#endregion
	}

	internal class StaticContent: PropertyKey
	{
		internal StaticContent(int JobHasFired, TParsedTokenKind NameComparer, TFunctionAndCache TopIntentScore): 
			base(JobHasFired, NameComparer, TopIntentScore, 0, false, true)
		{
		}

		#region Accessing Values

		internal override object Evaluate (TParsedTokenList RuntimeVersion, TFormulaCellContext MatchCase, TRangeAggregator XapFile, TEvalState Exhaust, TEvaluationId GrandParent)
		{
			return base.Evaluate(RuntimeVersion, MatchCase, (TRangeAggregator)CompatMixins.ErrorText, Exhaust, GrandParent);
		}

		/// <summary>
		/// Running sum; the flag and aggregator are not used, so values 2 and 5 add 7.
		/// </summary>
		internal override void Start4 (double ExpirationDate, ref double Constraint, bool Confidence, TRangeAggregator IsCheckable)
		{
			Constraint+=ExpirationDate;
		}
		#endregion
	}

	internal class QiskitExecutor: PropertyKey
	{
		internal QiskitExecutor(int Params, TParsedTokenKind EntireSurface, TFunctionAndCache CallbackHash): 
			base(Params, EntireSurface, CallbackHash, 0, false, true)
		{
		}

		internal override object Evaluate (TParsedTokenList LayoutName, TFormulaCellContext UncheckedToken, TRangeAggregator BehaviorType, TEvalState PrecedingQuery, TEvaluationId Dependency)
		{
			return base.Evaluate(LayoutName, UncheckedToken, (TRangeAggregator)EventCall.Inside, PrecedingQuery, Dependency);
		}

		#region Accessing Values

		internal override void Start4 (double XamlSource, ref double IsDateTime, bool EndOffset, TRangeAggregator Placement)
		{
            // Adds the square of each value, so 3 and 4 add 9 and 16, 25 in all.
            IsDateTime += XamlSource*XamlSource;
		}
		#endregion
	}

	internal class UnboxCast: PropertyKey
	{
		internal UnboxCast(int CanonicalUrl, TParsedTokenKind Fullscreen, TFunctionAndCache Workspaces): 
			base(CanonicalUrl, Fullscreen, Workspaces, 0, false, true)
		{
		}

		#region Accessing Values
		internal override object Evaluate (TParsedTokenList ItemsRemoved, TFormulaCellContext WriteCallCount, TRangeAggregator TimeMinutes, TEvalState RetryToolTip, TEvaluationId Sublocation)
		{
			return base.Evaluate(ItemsRemoved, WriteCallCount, (TRangeAggregator)ClassLayout.MockLog, RetryToolTip, Sublocation);
		}

		/// <summary>
		/// Running product; with ReadMode set the value replaces the total instead, so 2 with
		/// ReadMode and then 3 and 4 without it give 24.
		/// </summary>
		internal override void Start4 (double ExplicitThis, ref double VoiceName, bool ReadMode, TRangeAggregator CharacterClass)
		{
			if (!ReadMode)
				VoiceName *= ExplicitThis;
			else
				VoiceName = ExplicitThis;
		}
		#endregion
	}

	internal class ImportsClause: PropertyKey
	{
		internal ImportsClause(int Anchor, TParsedTokenKind RegisterValue, TFunctionAndCache AmountChanged): 
			base(Anchor, RegisterValue, AmountChanged, 0, false, false)
		{
		}

		#region Accessing Values
		internal override object Evaluate (TParsedTokenList CurrentValue, TFormulaCellContext DispatchIntent, TRangeAggregator DaysOfWeek, TEvalState LineNumber, TEvaluationId Remaining)
		{
			// Skips base.Evaluate and the DaysOfWeek aggregator; WriteEnd gets ArrayPtr.Elemtype
			// and true.
			return WriteEnd(CurrentValue, DispatchIntent, ArrayPtr.Elemtype, LineNumber, Remaining, true);
		}
		#endregion
	}

	internal class TokenReader: PropertyKey
	{
		internal TokenReader(int DotLocation, TParsedTokenKind NewEventStatus, TFunctionAndCache AllowedMethods): 
			base(DotLocation, NewEventStatus, AllowedMethods, 0, true, false)
		{
		}

		#region Accessing Values
		internal override object Evaluate (TParsedTokenList Operands, TFormulaCellContext QualifiedName, TRangeAggregator CatchClauses, TEvalState VirtualMember, TEvaluationId NodeType)
		{
			// Like ImportsClause, but WriteEnd gets GetSubstring.SubstituteGuid and the base
			// constructor flags differ.
			return WriteEnd(Operands, QualifiedName, GetSubstring.SubstituteGuid, VirtualMember, NodeType, true);
		}
		#endregion
	}

	internal class Repeat: PropertyKey
	{
		internal Repeat(int PROMPT, TParsedTokenKind IsValueType, TFunctionAndCache RouteIndex): 
			base(PROMPT, IsValueType, RouteIndex, 0, true, false)
		{
		}

		#region Accessing Values
		internal override object Evaluate (TParsedTokenList MatchLength, TFormulaCellContext Modulo, TRangeAggregator WriteRole, TEvalState TestDataFile, TEvaluationId NumberScanned)
		{
			// Same as TokenReader except that WriteEnd gets GetSubstring.FileExists.
			return WriteEnd(MatchLength, Modulo, GetSubstring.FileExists, TestDataFile, NumberScanned, true);
		}
		#endregion
	}

	internal  sealed class MemberRefTable: PropertyKey
	{
		internal MemberRefTable(int HeadRevision, TParsedTokenKind Intents, TFunctionAndCache DataTypeId):
			base(HeadRevision, Intents, DataTypeId, 0, false, false)
		{
		}

		/// <summary>
		/// Minimum: with RequestDate set the value is stored whatever the total is, otherwise only
		/// a smaller one replaces it, so 5 (flag set), 3, 7 leave 3.
		/// </summary>
		internal override void Start4(double PurgingStorage, ref double KeyString, bool RequestDate, TRangeAggregator Flags64)
		{
			if (RequestDate || PurgingStorage < KeyString)
				KeyString = PurgingStorage;
		}

		internal override object Evaluate(TParsedTokenList PostProperty, TFormulaCellContext IsImport, TRangeAggregator RouteName, TEvalState IdleWaitTime, TEvaluationId KeyMaker)
		{
			return base.Evaluate(PostProperty, IsImport, (TRangeAggregator)ZoomTool.DecimalCtorInt, IdleWaitTime, KeyMaker);
		}

	}

	internal  sealed class FakeSkill: PropertyKey
	{
		internal FakeSkill(int AThing, TParsedTokenKind ElseToken, TFunctionAndCache ReflectedType):
			base(AThing, ElseToken, ReflectedType, 0, true, false)
		{
		}

		/// <summary>
		/// Same minimum rule as MemberRefTable; the base constructor flags and the aggregator
		/// passed on by Evaluate differ.
		/// </summary>
		internal override void Start4(double AdjustContent, ref double RequestOptions, bool DateFormat, TRangeAggregator CanShutdown)
		{
			if (DateFormat || AdjustContent < RequestOptions)
				RequestOptions = AdjustContent;
		}

		internal override object Evaluate(TParsedTokenList GlobalReadLock, TFormulaCellContext PoolSize, TRangeAggregator InterfaceName, TEvalState SomeInt, TEvaluationId ForceLogLevel)
		{
			return base.Evaluate(GlobalReadLock, PoolSize, (TRangeAggregator)ZoomTool.DoNotChange, SomeInt, ForceLogLevel);
		}

	}

	internal  sealed class ResolveVisitor: PropertyKey
	{
		internal ResolveVisitor(int IsAmbiguous, TParsedTokenKind ModifierType, TFunctionAndCache Categories):
			base(IsAmbiguous, ModifierType, Categories, 0, false, false)
		{
		}

		/// <summary>
		/// Maximum: with ResponseLength set the value is stored outright, otherwise only a larger
		/// one replaces it, so 5 (flag set), 3, 7 leave 7.
		/// </summary>
		internal override void Start4(double AppContainer, ref double Something, bool ResponseLength, TRangeAggregator HasPublicKey)
		{
			if (ResponseLength || AppContainer > Something)
				Something = AppContainer;
		}

		internal override object Evaluate(TParsedTokenList CreatedAt, TFormulaCellContext LocationEvent, TRangeAggregator ThreadLocks, TEvalState TextForeground, TEvaluationId DelayStatus)
		{
			return base.Evaluate(CreatedAt, LocationEvent, (TRangeAggregator)LeafDefArg.MinErrDist, TextForeground, DelayStatus);
		}

	}

	internal sealed class WriteFn: PropertyKey
	{
		internal WriteFn(int Employee, TParsedTokenKind LocalFileName, TFunctionAndCache IsBsonArray):
			base(Employee, LocalFileName, IsBsonArray, 0, true, false)
		{
		}

		/// <summary>
		/// Same maximum rule as ResolveVisitor, with other base constructor flags and aggregator.
		/// </summary>
		internal override void Start4(double ReplayFrom, ref double IsResuming, bool AutoScroll, TRangeAggregator Matching)
		{
			if (AutoScroll || ReplayFrom > IsResuming)
				IsResuming = ReplayFrom;
		}

		internal override object Evaluate(TParsedTokenList Contact, TFormulaCellContext StartPosition, TRangeAggregator ViewportHeight, TEvalState Stacktrace, TEvaluationId IsPreserveSig)
		{
			return base.Evaluate(Contact, StartPosition, (TRangeAggregator)LeafDefArg.ReifySym, Stacktrace, IsPreserveSig);
		}
		
	}

}
