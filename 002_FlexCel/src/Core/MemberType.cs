/*
 * Overrides two WagePerson hooks, with the base built from 2 and true. ApplyRules maps x to -x²,
 * and OnCreating adds the square of its second value to the first.
 */
namespace FlexCel.Core
{
	internal sealed class MemberType : WagePerson
	{
        internal MemberType(TParsedTokenKind TextBackground, TFunctionAndCache IsDecrement)
            : base(2, TextBackground, IsDecrement, true)
		{
		}

		protected override double ApplyRules(double Exponent)
		{
			return -Exponent * Exponent;
		}

		protected override double OnCreating(double DatabaseSchema, double ColumnTemplate)
		{
			return DatabaseSchema + ColumnTemplate * ColumnTemplate;
		}

	}
}
