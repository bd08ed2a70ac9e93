using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Schema;

namespace FlexCel.Core
{
	/// <summary>
	/// Conditional branch: with more than two arguments a false branch exists, otherwise a false
	/// condition gives false.
	/// </summary>
	internal sealed class BlockingQueue: Publicize
	{
		internal BlockingQueue(int TypeId, OperationType RatingCount, TableBehaviors PageLocation) : base(TypeId, RatingCount, PageLocation)
		{ }

		internal override object TestDistinctId(ReadAllEvents IsReadOnly, DateTimeUtils Answer, DataDirectory Counter5, ArgModel ParentId, ComplexItem Dbtype)
		{
			// Positions are read from the end, so the false branch comes before the true branch.
			int FalsePos = IsReadOnly.ForceRetry();
			if (ForwardReader > 2 && !IsReadOnly.NotACmd()) return TFlxFormulaErrorValue.ErrNA;

			int TruePos = IsReadOnly.ForceRetry();
			if (!IsReadOnly.NotACmd()) return TFlxFormulaErrorValue.ErrNA;

			object Condition = IsReadOnly.ClearDirtyFlag(Answer, ParentId, Dbtype);
			if (Condition is TFlxFormulaErrorValue) return Condition;

			// An empty condition counts as false.
			if (Condition == null) Condition = false;

			object[,] Arr1;
			// An array condition evaluates both branches once and then picks per cell from the
			// matching branch array.
			if (Logical2(Condition, out Arr1))
			{
				// The DataDirectory is passed as null here, unlike the scalar path, which passes
				// the caller's.
				object t2 = InvokeMethod(true, TruePos, FalsePos, IsReadOnly, Answer, null, ParentId, Dbtype);
				object t3 = InvokeMethod(false, TruePos, FalsePos, IsReadOnly, Answer, null, ParentId, Dbtype);
				object[,] Arr2 = t2 as object[,];
				object[,] Arr3 = t3 as object[,];
				object[,] Result;
				AddKeywords(ref Arr1, ref Arr2, ref Arr3, Condition, t2, t3, out Result);
				for (int R = 0; R < Result.GetLength(0); R++)
					for (int C = 0; C < Result.GetLength(1); C++)
					{
						// A cell that cannot be read as a boolean keeps its error value in place
						// of a branch result.
						Result[R, C] = HttpHeadAsync(UpperCaseTest(Arr1, R, C));
						if (Result[R, C] is bool)
						{
							if ((bool)Result[R, C])
								Result[R, C] = UpperCaseTest(Arr2, R, C);
							else
								Result[R, C] = UpperCaseTest(Arr3, R, C);
						}
					}

				return ConvertEvent(Result);
			}

			object Result1 = HttpHeadAsync(Condition);
			// A condition that is not boolean returns the error from HttpHeadAsync and skips both
			// branches.
			if (!(Result1 is bool)) return Result1;

			return InvokeMethod((bool)Result1, TruePos, FalsePos, IsReadOnly, Answer, Counter5, ParentId, Dbtype);
		}

		internal override object IsDelimiter(ReadAllEvents IsMasterResult, DateTimeUtils ReferenceCount, ArgModel AString, ComplexItem SiteUrl)
		{
			int FalsePos = IsMasterResult.ForceRetry();
			if (ForwardReader > 2 && !IsMasterResult.NotACmd()) return TFlxFormulaErrorValue.ErrNA;

			int TruePos = IsMasterResult.ForceRetry();
			if (!IsMasterResult.NotACmd()) return TFlxFormulaErrorValue.ErrNA;

			object Condition = IsMasterResult.ClearDirtyFlag(ReferenceCount, AString, SiteUrl);
			if (Condition is TFlxFormulaErrorValue) return Condition;

			if (Condition == null) Condition = false;

			object[,] Arr1;
			if (Logical2(Condition, out Arr1))
			{
				object t2 = CreateThunk(true, TruePos, FalsePos, IsMasterResult, ReferenceCount, AString, SiteUrl);
				object t3 = CreateThunk(false, TruePos, FalsePos, IsMasterResult, ReferenceCount, AString, SiteUrl);
				object[,] Arr2 = t2 as object[,];
				object[,] Arr3 = t3 as object[,];
				object[,] Result;
				AddKeywords(ref Arr1, ref Arr2, ref Arr3, Condition, t2, t3, out Result);
				for (int R = 0; R < Result.GetLength(0); R++)
					for (int C = 0; C < Result.GetLength(1); C++)
					{
						Result[R, C] = HttpHeadAsync(UpperCaseTest(Arr1, R, C));
						if (Result[R, C] is bool)
						{
							if ((bool)Result[R, C])
								Result[R, C] = UpperCaseTest(Arr2, R, C);
							else
								Result[R, C] = UpperCaseTest(Arr3, R, C);
						}
					}

				return ConvertEvent(Result);
			}

			object Result1 = HttpHeadAsync(Condition);
			if (!(Result1 is bool)) return Result1;

			return CreateThunk((bool)Result1, TruePos, FalsePos, IsMasterResult, ReferenceCount, AString, SiteUrl);
		}

		/// <summary>
		/// Error values pass through unchanged; anything else not convertible to a boolean becomes
		/// #VALUE!.
		/// </summary>
		internal static object HttpHeadAsync(object IsCached)
		{
			if (IsCached is TFlxFormulaErrorValue) return IsCached;
			bool r;
			if (!CtorNullString(IsCached, out r)) return TFlxFormulaErrorValue.ErrValue;
			return r;
		}

		private object InvokeMethod(bool CancelText, int EventTypes, int Tasklist, ReadAllEvents Length, DateTimeUtils SourceVersion, DataDirectory RogueProperty, ArgModel Secondaries, ComplexItem HasBeenFlushed)
		{
			// After reading the chosen branch, the position is reset to the end so parsing resumes
			// after the whole call.
			int EndPos = Length.ForceRetry();
			if (CancelText)
			{
				Length.ExistsAsync(EventTypes);
				object r = Length.IanaToWindows(SourceVersion, RogueProperty, Secondaries, HasBeenFlushed);
				Length.ExistsAsync(EndPos);
				return r;
			}
			else if (ForwardReader >= 3)
			{
				Length.ExistsAsync(Tasklist);
				object r = Length.IanaToWindows(SourceVersion, RogueProperty, Secondaries, HasBeenFlushed);
				Length.ExistsAsync(EndPos);
				return r;
			}
			// With no false branch given, a false condition yields the boolean false.
			return false;
		}
		private object CreateThunk(bool NumberOfYields, int StartDate, int KeepRule, ReadAllEvents RequestUri, DateTimeUtils GrandChild, ArgModel DisplayFlags, ComplexItem DetailTable)
		{
			int EndPos = RequestUri.ForceRetry();
			if (NumberOfYields)
			{
				RequestUri.ExistsAsync(StartDate);
				object r = RequestUri.IsDotNet(GrandChild, DisplayFlags, DetailTable);
				RequestUri.ExistsAsync(EndPos);
				return r;
			}
			else if (ForwardReader >= 3)
			{
				RequestUri.ExistsAsync(KeepRule);
				object r = RequestUri.IsDotNet(GrandChild, DisplayFlags, DetailTable);
				RequestUri.ExistsAsync(EndPos);
				return r;
			}

			return false;
		}

	}
}
