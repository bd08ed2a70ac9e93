/*
 * Pairs an unlicensed-font action with a font name that falls back to "Arial" when it is null or
 * empty; CopyFrom gives the Error action and no name.
 */
namespace FlexCel.Pdf
{
	internal struct MemberExpr
	{
		public TUnlicensedFontAction BinDirectory;
		public string OrderBy;

		internal string AccessibleRule()
		{
			if (!string.IsNullOrEmpty(OrderBy)) return OrderBy;
			return "Arial";
		}

		internal static MemberExpr CopyFrom()
		{
			MemberExpr Result = new MemberExpr();
			Result.BinDirectory = TUnlicensedFontAction.Error;
			Result.OrderBy = null;
			return Result;
		}
	}
}
