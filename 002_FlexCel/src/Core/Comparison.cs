/*
 * Two singleton TextAlignment tokens that differ only in their fixed OptionIndex member and in
 * NextNewLine, which tests the sign of an integer.
 */
namespace FlexCel.Core
{
	internal sealed class WithClause: TextAlignment
	{
		private WithClause(): base(2){}

		internal override MouseLLHook OptionIndex
		{
			get {return MouseLLHook.CommandText;}
		}

		/// <summary>
		/// Zero passes both tests: WithClause accepts zero and below, OneController zero and above.
		/// </summary>
		protected override bool NextNewLine(int Person)
		{
			return Person<= 0;
		}


		internal static readonly WithClause CommitterID = new WithClause();
	}

	internal sealed class OneController: TextAlignment
	{
		private OneController(): base(2){}

		internal override MouseLLHook OptionIndex
		{
			get {return MouseLLHook.Database;}
		}

		protected override bool NextNewLine(int OptionType)
		{
			return OptionType >= 0;
		}


		internal static readonly OneController IntoAttribute = new OneController();
	}
}
