namespace FlexCel.Core
{
	internal sealed class OwinResponse : WagePerson
	{
        internal OwinResponse(TParsedTokenKind NameComparer, TFunctionAndCache Complex)
            : base(2, NameComparer, Complex, true)
		{
		}

		/// <summary>
		/// The seed is the first square, so the total is the sum of every square.
		/// </summary>
		protected override double ApplyRules(double RawValues)
		{
			return RawValues * RawValues;
		}

		protected override double OnCreating(double FullNames, double ContextFactory)
		{
			return FullNames + ContextFactory * ContextFactory;
		}


	}
}
