/*
 * Base for functions that find the n-th delimiter match in a text and return a piece chosen by
 * InsertAfter. Evaluate hands six defaults and argument kinds to DeployElevated, and SetPinvokeMap
 * works on the six prepared values. A positive n scans from the start and a negative n from the
 * end. When no match is found, the sixth value is returned, #N/A by default.
 */
using System;

namespace FlexCel.Core
{
	internal abstract class ParamModel: TFunctionToken
	{
		internal override object Evaluate(TParsedTokenList RemoveDevices, TFormulaCellContext TheBool2, TRangeAggregator Tagline, TEvalState ItemsMoved, TEvaluationId IsExpanded)
		{
			
			// Defaults by position: empty text, empty delimiters, missing instance, two false
			// flags, and #N/A as the not-found value.
			object[] UIHints = new object[6]{string.Empty, string.Empty, TMissingArg.Instance, false, false, TFlxFormulaErrorValue.ErrNA};
			return DeployElevated(RemoveDevices, TheBool2, ItemsMoved, IsExpanded, FArgCount, ref UIHints, new TArrayArgKind[]
			{
				TArrayArgKind.OffParent, TArrayArgKind.Navigators, TArrayArgKind.LoadedState, TArrayArgKind.TokenString,
				TArrayArgKind.TokenString, TArrayArgKind.LoadedState
			}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext IsCompound, object[] PropInt)
		{
			string OnCalculate4 = (string)PropInt[0];
			string[,] JsonFile0 = (string[,])PropInt[1];
			int BorderStyle72 = 1;

			// The instance may be an error, missing (leaving 1), or a value SpecTestSub must turn
			// into an int.
			if (PropInt[2] is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)PropInt[2];
			bool ComplexOptimizations4 = !(PropInt[2] is TMissingArg);
			if (ComplexOptimizations4)
				if (!TParsedToken.SpecTestSub(PropInt[2], out BorderStyle72, out TFlxFormulaErrorValue Active_Directory3_9_2)) return Active_Directory3_9_2;

			bool FirstUpperCase = (bool)PropInt[3];
			bool InArray2 = (bool)PropInt[4];
			object DryRun2 = (PropInt[5] is TFlxFormulaErrorValue) ? PropInt[5] : ReactiveList.ValueToText(PropInt[5]);

			// An instance of 0 can match nothing and gives #VALUE!.
			if (BorderStyle72 == 0) return TFlxFormulaErrorValue.ErrValue;
			
			// An empty delimiter matches at once, with length 0: at the start of the text for
			// positive instances and at its end for negative ones.
			if (TestLength1(JsonFile0))
			{
				int AppDomain9 = (BorderStyle72 > 0) ? 0 : (OnCalculate4.Length);
				return InsertAfter(OnCalculate4, AppDomain9, 0);
			}

			// Only an explicitly given instance is checked: at least one delimiter must satisfy
			// length + |n| ≤ text length + 1. For "abc" and ",", n=3 passes and n=4 gives #VALUE!.
			if (ComplexOptimizations4 && !InvocableRule2(BorderStyle72, OnCalculate4, JsonFile0)) return TFlxFormulaErrorValue.ErrValue;

			// CopyInput gets the negated third flag and whether the scan runs backward.
			// GetAttributes then gives the length of a delimiter match at a position; a value of 0
			// or less means no match.
			var OptimizedTable8 = new CopyInput(JsonFile0, !FirstUpperCase, BorderStyle72 < 0);

			int ListCount0 = 0;
			int KnownMethodsConfiguration12 = 0;

			if (BorderStyle72 > 0)
			{
				int Configuration3 = -1;
				while (Configuration3 + 1 < OnCalculate4.Length)
				{
					Configuration3++;
					ListCount0 = OptimizedTable8.GetAttributes(OnCalculate4, Configuration3);
					if (ListCount0 > 0)
					{
						KnownMethodsConfiguration12++;
						if (KnownMethodsConfiguration12 == BorderStyle72) return InsertAfter(OnCalculate4, Configuration3, ListCount0);
						// Jumping past the match keeps matches from overlapping: in "a--b" with
						// "--", the scan resumes at "b".
						Configuration3 = Configuration3 + (ListCount0 - 1);
					}
				}

				// With the fourth flag set, the end of the text counts as one more match of length
				// 0.
				if (InArray2)
				{
					KnownMethodsConfiguration12++;
					if (KnownMethodsConfiguration12 == BorderStyle72)
						return InsertAfter(OnCalculate4, OnCalculate4.Length, 0);
				}
			}

			if (BorderStyle72 < 0)
			{
				int Configuration9 = OnCalculate4.Length;
				while (Configuration9 > 0)
				{
					Configuration9--;
					ListCount0 = OptimizedTable8.GetAttributes(OnCalculate4, Configuration9);
					if (ListCount0 > 0)
					{
						KnownMethodsConfiguration12++;
						if (KnownMethodsConfiguration12 == (0 - BorderStyle72))
							return InsertAfter(OnCalculate4, Configuration9 - ListCount0 + 1, ListCount0);
						Configuration9 = Configuration9 - (ListCount0 - 1);
					}
				}

				if (InArray2)
				{
					KnownMethodsConfiguration12++;
					if (KnownMethodsConfiguration12 == (0 - BorderStyle72))
						return InsertAfter(OnCalculate4, 0, 0);
				}
			}

			// When no match is found, the sixth argument is returned, as text unless it is an
			// error value.
			return DryRun2;
		}

		private bool TestLength1(string[,] DummyParameter)
		{
			for (int CalendarMetadata = 0; CalendarMetadata < DummyParameter.GetLength(0); CalendarMetadata++)
				for (int ResType0 = 0; ResType0 < DummyParameter.GetLength(1); ResType0++)
				{
					if (string.IsNullOrEmpty(DummyParameter[CalendarMetadata, ResType0])) return true;
				}

			return false;
		}

		private static bool InvocableRule2(int Signum, string MappedType, string[,] SafeMode)
		{
			if (SafeMode == null) return false;
			for (int AssemblyDefinition = 0; AssemblyDefinition < SafeMode.GetLength(0); AssemblyDefinition++)
				for (int UserUrl = 0; UserUrl < SafeMode.GetLength(1); UserUrl++)
				{
					if (SafeMode[AssemblyDefinition, UserUrl].Length + Math.Abs(Signum) <= MappedType.Length + 1) return true;
				}

			return false;
		}

		/// <summary>
		/// Receives the text, the zero-based start of the chosen match and its length, and builds
		/// the result string.
		/// </summary>
		internal abstract string InsertAfter(string MimeType, int OpenConnection, int ContextFactory);

		internal ParamModel(int AdoOptions, TParsedTokenKind UseModalUi, TFunctionAndCache MemberFinder): base(AdoOptions, UseModalUi, MemberFinder)
		{
			
		}
	}
}
