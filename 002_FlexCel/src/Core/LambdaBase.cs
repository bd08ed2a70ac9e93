/*
 * Converts text made of digits in a given base to its numeric value. The arguments are collected
 * as a string and an integer, then passed through AddOrderBy to Serialize. Letters count as 10 to
 * 35 in either case. Empty text yields 0.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class LambdaBase : CSDemo
	{
		internal LambdaBase(OAuthProvider ObjectType, TrampolineSym RChevronToken) : base(2, ObjectType, RChevronToken){}

		#region Events
		internal override object TryGetType(ChangePassword MaxBatchSize, DoubleOps OpenMethods, MisfireHandler TypeSystem, TEvalState ShowToDoList, CodeTimer CustomKeys)
		{
			// These slots have the types that AddOrderBy later casts the arguments to: a string
			// and an int.
			object[] Events = new object[] { string.Empty, 1 };
			SuggQuote res = MinusEq(MaxBatchSize, OpenMethods, ShowToDoList, CustomKeys, OldParameter, ref Events, new TArrayArgKind[]{TArrayArgKind.OffParent, TArrayArgKind.TreeNodes}, false);
			return res;
		}


		protected override object AddOrderBy(DoubleOps Queries, object[] ShouldRefresh)
		{
			return Serialize((string)ShouldRefresh[0], (int)ShouldRefresh[1]);
		}

		object Serialize(string LowerCase, int ByNameLookup)
		{
			if (string.IsNullOrEmpty(LowerCase)) return 0;

			double res = 0;
			double d = 1;

			// Digits are read right to left, with d as the place value. "1F" in base 16 gives 15·1
			// + 1·16 = 31.
			for (int i = LowerCase.Length-1; i >= 0; i--)
			{
				int b = VolatileRead(LowerCase[i]);
				// Characters that are neither digits nor letters map to -1. Both those characters
				// and any digit not below the base give #NUM!.
				if (b >= ByNameLookup) return TFlxFormulaErrorValue.ErrNum;
				if (b < 0) return TFlxFormulaErrorValue.ErrNum;
				res += b * d;
				d *= ByNameLookup;
			}

			return res;
		}

		int VolatileRead(char EndKey)
		{
			if (EndKey >= '0' && EndKey <= '9')
				return EndKey - '0';

			if (EndKey >= 'a' && EndKey <= 'z')
				return 10 + EndKey - 'a';

			if (EndKey >= 'A' && EndKey <= 'Z')
				return 10 + EndKey - 'A';

			return -1;
		}

		#endregion

	}
	#endregion
}
